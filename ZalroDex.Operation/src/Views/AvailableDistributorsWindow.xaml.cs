/*
 * Shows a distributors window whose hyperlinks open outside it.
 */
using System.Diagnostics;
using System.Windows;
using System.Windows.Navigation;

namespace ZalroDex.Operation.Views
{
    /// <summary>
    /// Interaction logic for AvailableDistributorsWindow.xaml
    /// </summary>
    public partial class AvailableDistributorsWindow : Window
    {
        public AvailableDistributorsWindow()
        {
            InitializeComponent();
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // Passes the link's absolute URI to Process.Start, then marks the event handled so WPF
            // routes it no further.
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
            e.Handled = true;
        }
    }
}
