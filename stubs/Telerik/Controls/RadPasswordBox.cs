// Stand-in for the vendor's password box (Telerik.Windows.Controls.RadPasswordBox). PasswordBox is
// sealed, so this control hosts one and exposes its Password and its PasswordChanged routed event.
using System.Windows;
using System.Windows.Controls;

namespace Telerik.Windows.Controls
{
    public class RadPasswordBox : ContentControl
    {
        /// <summary>
        /// The inner box's PasswordChanged, which bubbles to this control's handlers.
        /// </summary>
        public static readonly RoutedEvent PasswordChangedEvent =
            PasswordBox.PasswordChangedEvent.AddOwner(typeof(RadPasswordBox));

        private readonly PasswordBox _passwordBox = new PasswordBox();

        public RadPasswordBox()
        {
            Content = _passwordBox;
            IsTabStop = false;
            Focusable = false;
        }

        public event RoutedEventHandler PasswordChanged
        {
            add { AddHandler(PasswordChangedEvent, value); }
            remove { RemoveHandler(PasswordChangedEvent, value); }
        }

        /// <summary>
        /// The typed password.
        /// </summary>
        public string Password
        {
            get { return _passwordBox.Password; }
            set { _passwordBox.Password = value; }
        }
    }
}
