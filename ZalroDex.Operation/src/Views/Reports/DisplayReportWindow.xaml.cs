namespace ZalroDex.Operation.Views.Reports
{
    using System.Windows;

    /// <summary>
    /// Interaction logic for DisplayReportWindow.xaml
    /// </summary>
    public partial class DisplayReportWindow : Window
    {
        /// <summary>
        /// InitializeComponent builds the window from its markup, and nothing else happens here.
        /// </summary>
        public DisplayReportWindow()
        {
            this.InitializeComponent();
        }
    }
}
