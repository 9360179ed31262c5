using System.Windows;

namespace ZalroDex.Operation.Views
{
    /// <summary>
    /// The company's report regions (opened from MasterStatus with "getreportregion"), listed
    /// through the region report selector's view model, which loads them.
    /// </summary>
    public partial class ReportRegionsWindow : Window
    {
        public ReportRegionsWindow()
        {
            InitializeComponent();
        }
    }
}
