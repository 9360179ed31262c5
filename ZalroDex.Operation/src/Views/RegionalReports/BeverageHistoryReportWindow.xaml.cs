/*
 * Code-behind for a chart report window that starts a point animation once the chart's data
 * binding completes.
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
    /// Interaction logic for BeverageHistoryReportWindow.xaml
    /// </summary>
    public partial class BeverageHistoryReportWindow
    {
        /// <summary>
        /// Read once, before the XAML loads, from the culture of the thread that builds the window.
        /// </summary>
        private readonly string _currencySymbol;        

        public BeverageHistoryReportWindow()
        {
            _currencySymbol = Thread.CurrentThread.CurrentCulture.NumberFormat.CurrencySymbol;

            InitializeComponent();
        }

        private void ChartSeries_OnDataBindingComplete(object sender, System.EventArgs e)
        {
            // Only the first series is animated; this assumes the chart holds at least one series
            // when binding completes.
            RadChart.Series[0].PlayPointAnimations();
        }

    }
}
