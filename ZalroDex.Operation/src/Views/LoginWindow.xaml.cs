/*
 * Code-behind for the login window. It focuses the user name box on open and copies the password
 * into a bound text box. It closes itself when a bound flag text reads True, and on F2 it swaps
 * the login fields for first-run company and location fields.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ZalroDex.Operation.Views
{
    public partial class LoginWindow
    {
        public LoginWindow()
        {
            InitializeComponent();
            txtUserName.Focus();
        }

        private void PasswordChanged(object sender, RoutedEventArgs e)
        {
            // PasswordBox.Password is not a dependency property, so the value is copied into a
            // text box whose Text binding carries it onward, and the source is pushed at once
            // instead of waiting for the binding's own trigger.
            txtPassword.Text = pwdPassword.Password;
            txtPassword.GetBindingExpression(TextBox.TextProperty)?.UpdateSource();
        }

        private void CloseWindowTextChanged(object sender, TextChangedEventArgs e)
        {
            // A binding sets this text, and only the exact string True closes the window.
            if(txtCloseWindow.Text == "True")
            {
                Close();
            }
        }

        private void LoginWindow_OnKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.F2)
            {
                // The states stand on the grid itself, not in a control template.
                VisualStateManager.GoToElementState(mainGrid, "FirstRun", false);
                lblUserName.Visibility = Visibility.Collapsed;
                lblPassword.Visibility = Visibility.Collapsed;
                txtUserName.Visibility = Visibility.Collapsed;
                pwdPassword.Visibility = Visibility.Collapsed;
                LoginOKButton.Visibility = Visibility.Collapsed;
                LoginCancelButton.Visibility = Visibility.Collapsed;
                lblCompany.Visibility = Visibility.Visible;
                lblLocation.Visibility = Visibility.Visible;
                txtCompanyId.Visibility = Visibility.Visible;
                txtLocation.Visibility = Visibility.Visible;
                FirstTimeOKButton.Visibility = Visibility.Visible;
                FirstTimeCancelButton.Visibility = Visibility.Visible;
            }
        }
    }
}
