using System.Windows;

namespace ZalroDex.Operation.Views.Reports
{
    /// <summary>
    /// The cider style report.
    /// </summary>
    public partial class CiderStyleReportWindow : Window
    {
        public CiderStyleReportWindow()
        {
            InitializeComponent();
        }
    }
}
