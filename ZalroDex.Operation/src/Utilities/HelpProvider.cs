using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;

namespace ZalroDex.Operation.Utilities
{
  public class HelpProvider
  {
    public static readonly DependencyProperty HelpTopicProperty =
      DependencyProperty.RegisterAttached("HelpTopic", typeof(string), typeof(HelpProvider));

    static HelpProvider()
    {
      // Register our handler, this will make the binding show/execute when the associated key is pressed.
      CommandManager.RegisterClassCommandBinding(
        typeof(FrameworkElement),
        new CommandBinding(ApplicationCommands.Help, ShowHelpExecuted, ShowHelpCanExecute));
    }

    ///<summary>
    /// Getter for our HelpTopic attached DP.
    ///</summary>
    public static string GetHelpTopic(DependencyObject obj)
    {
      return (string)obj.GetValue(HelpTopicProperty);
    }

    ///<summary>
    /// Setter for our HelpTopic attached DP.
    ///</summary>
    public static void SetHelpTopic(DependencyObject obj, string value)
    {
      obj.SetValue(HelpTopicProperty, value);
    }

    public static void ShowHelpTableOfContents()
    {
      System.Windows.Forms.Help.ShowHelp(null, "Help/EvdevioProcess.chm", HelpNavigator.TableOfContents);
    }
    
    public static void ShowHelpTopic(string helpTopic)
    {
      if (helpTopic.IndexOf(".") == (helpTopic.Length - 1))
        helpTopic = helpTopic.Substring(0, (helpTopic.Length - 1));

      helpTopic = helpTopic.Replace(" ", "_").Replace("\\", "_").Replace("/", "_").Replace(":", "_").Replace("*", "_").Replace("?", "_").Replace("\"", "_").Replace(">", "_").Replace("<", "_").Replace("|", "_") + (helpTopic.IndexOf(".htm") == -1 ? ".htm" : "");
      
      System.Windows.Forms.Help.ShowHelp(null, "Help/SelnoNia_Operations_Help.chm", HelpNavigator.Topic, helpTopic);
    }

    private static void ShowHelpCanExecute(object sender, CanExecuteRoutedEventArgs e)
    {
      // If the sender has the Id set, we can show the help.
      var ctrl = sender as FrameworkElement;
      if (GetHelpTopic(ctrl) != null)
        e.CanExecute = true;
    }

    private static void ShowHelpExecuted(object sender, ExecutedRoutedEventArgs e)
    {
      ShowHelpTopic(GetHelpTopic(sender as FrameworkElement));
    }
  }
}
