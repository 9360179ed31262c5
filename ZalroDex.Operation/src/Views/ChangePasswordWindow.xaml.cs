/*
 * Backs a change-password dialog. Each PasswordBox's handler copies its password into a paired
 * text box and pushes that box's binding to its source. The dialog closes with a true result once
 * txtCloseWindow reads "True".
 */
using System.Windows;
using System.Windows.Controls;

namespace ZalroDex.Operation.Views
{
    /// <summary>
    /// Interaction logic for ChangePasswordWindow.xaml
    /// </summary>
    public partial class ChangePasswordWindow : Window
    {
        public ChangePasswordWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// PasswordBox.Password is not a dependency property and can't be bound, so the text box
        /// carries the value instead. UpdateSource pushes it at once, and the null-conditional
        /// skips a box that has no Text binding.
        /// </summary>
        private void OldPasswordChanged(object sender, RoutedEventArgs e)
        {
            txtOldPassword.Text = oldPassword.Password;
            txtOldPassword.GetBindingExpression(TextBox.TextProperty)?.UpdateSource();
        }

        private void NewPasswordChanged(object sender, RoutedEventArgs e)
        {
            txtNewPassword.Text = newPassword.Password;
            txtNewPassword.GetBindingExpression(TextBox.TextProperty)?.UpdateSource();
        }

        private void ConfirmPasswordChanged(object sender, RoutedEventArgs e)
        {
            txtConfirmPassword.Text = confirmPassword.Password;
            txtConfirmPassword.GetBindingExpression(TextBox.TextProperty)?.UpdateSource();
        }

        private void CloseWindowTextChanged(object sender, TextChangedEventArgs e)
        {
            // Setting DialogResult closes the dialog once the password has been changed.
            if (txtCloseWindow.Text == "True" && !DialogResult.HasValue)
                DialogResult = true;
        }
    }
}
