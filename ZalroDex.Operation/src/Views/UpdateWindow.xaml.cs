/*
 * Offers an update download, then exits the application once the download link is opened through
 * the system's default handler.
 */
using System.Diagnostics;
using System.Windows;
using System.Windows.Documents;

namespace ZalroDex.Operation.Views
{
    /// <summary>
    /// Interaction logic for UpdateWindow.xaml
    /// </summary>
    public partial class UpdateWindow
    {
        public UpdateWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Must be set by the caller before the button is clicked, because ButtonBase_OnClick
        /// passes it to Process.Start unchanged.
        /// </summary>
        public string DownloadUri { get; set; }

        private void HyperlinkClick(object sender, RoutedEventArgs e)
        {
            var link = sender as Hyperlink;
            if (link != null)
            {
                Process.Start(link.NavigateUri.ToString());
                // Shutting down right after launching the link lets the application exit while the
                // download proceeds.
                Application.Current.Shutdown();
            }
        }

        private void ButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            Process.Start(DownloadUri);
            Application.Current.Shutdown();
        }
    }
}
