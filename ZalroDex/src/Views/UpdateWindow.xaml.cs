using System.Diagnostics;
using System.Windows;

namespace ZalroDex.Views
{
    /// <summary>
    /// Interaction logic for UpdateWindow.xaml: offers the download of a newer menu version.
    /// </summary>
    public partial class UpdateWindow : Window
    {
        public UpdateWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The address of the new version's installer.
        /// </summary>
        public string DownloadUri { get; set; }

        private void ButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            // The installer replaces the running menu, so the menu closes once the download starts.
            Process.Start(DownloadUri);
            Application.Current.Shutdown();
        }
    }
}
