/*
 * Code-behind for a chart report window that animates its first series after binding. When a point
 * is selected, it copies that point's classifier into the SelectedItemName text block.
 */
using System.Threading;
using System.Windows;
using ZalroDex.Common.Models;
using ZalroDex.Operation.Models;
using ZalroDex.Operation.ViewModels;
using Telerik.Windows.Controls.ChartView;

namespace ZalroDex.Operation.Views.RegionalReports
{
    /// <summary>
    /// Interaction logic for BeveragePerformanceReportWindow.xaml
    /// </summary>
    public partial class BeveragePerformanceReportWindow
    {
        /// <summary>
        /// Taken from the current thread's culture when the window is built, before
        /// InitializeComponent runs.
        /// </summary>
        private readonly string _currencySymbol;        

        public BeveragePerformanceReportWindow()
        {
            _currencySymbol = Thread.CurrentThread.CurrentCulture.NumberFormat.CurrencySymbol;

            InitializeComponent();
        }

        private void ChartSeries_OnDataBindingComplete(object sender, System.EventArgs e)
        {
            // Series[0] assumes at least one series exists by the time binding completes.
            RadChart.Series[0].PlayPointAnimations();
        }

        private void ChartSelectionBehavior_OnSelectionChanged(object sender, ChartSelectionChangedEventArgs e)
        {
            // A change that only removes points leaves the label unchanged, and with several added
            // points only the first is shown.
            if (e.AddedPoints.Count > 0)
            {
                var point = e.AddedPoints[0];
                // The cast requires every bound data item to be a ReportItem.
                SelectedItemName.Text = ((ReportItem)point.DataItem).Classifier;
            }
        }       
    }
}
