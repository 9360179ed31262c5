/*
 * Code-behind for the settings window, which opens a help topic and launches clicked hyperlinks
 * outside the application.
 */
using System.Diagnostics;
using System.Windows;
using System.Windows.Navigation;
using ZalroDex.Operation.Utilities;

namespace ZalroDex.Operation.Views
{
    public partial class SettingsWindow
    {
        public SettingsWindow()
        {
            InitializeComponent();
        }

        private void BeverageCategoryHelp_OnClick(object sender, RoutedEventArgs e)
        {
            HelpProvider.ShowHelpTopic("Beverage Categories");
        }

        private void Hyperlink_OnRequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // The URI is passed to the operating system, and marking the event handled stops WPF
            // from handling the navigation itself.
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
            e.Handled = true;
        }
    }
}
