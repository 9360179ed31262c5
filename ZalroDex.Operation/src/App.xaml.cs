using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace ZalroDex.Operation
{
    /// <summary>
    /// Interaction logic for App: the program starts on the sign-in window.
    /// </summary>
    public partial class App
    {
        /// <summary>
        /// Makes the executable's folder the working directory, so relative paths such as the
        /// log4net config file resolve beside the exe wherever it was launched from.
        /// </summary>
        public App()
        {
            string dir = Directory.GetParent(System.Reflection.Assembly.GetExecutingAssembly().Location).FullName;
            Directory.SetCurrentDirectory(dir);

            // Enter on a window's default button leaves the focus in the text box being typed in;
            // its text reaches the view model before the button's command runs, as on a click.
            EventManager.RegisterClassHandler(typeof(Button), ButtonBase.ClickEvent, new RoutedEventHandler((sender, e) =>
                (Keyboard.FocusedElement as TextBox)?.GetBindingExpression(TextBox.TextProperty)?.UpdateSource()));
        }
    }
}
