using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Navigation;
using Telerik.Windows.Controls;
using ZalroDex.Operation.Controls;

namespace ZalroDex.Operation.Views
{
    /// <summary>
    /// Interaction logic for UserWindow.xaml
    /// </summary>
    public partial class UserWindow 
    {
        public UserWindow()
        {
            InitializeComponent();
        }

        private void Hyperlink_OnRequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // Opens the link through the shell in the default browser.
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
            // Marked handled so the event is not routed further.
            e.Handled = true;
        }

        private void CloseWindowTextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            // Setting DialogResult closes the dialog; the settings window reloads its users on true.
            if (txtCloseWindow.Text == "True" && !DialogResult.HasValue)
                DialogResult = true;
        }
    }
}
