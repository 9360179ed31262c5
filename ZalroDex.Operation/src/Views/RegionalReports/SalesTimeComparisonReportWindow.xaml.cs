/*
 * Report window code-behind that records the current culture's currency symbol and loads its
 * markup. After the chart has bound its data, the handler replays the point animations of every
 * series in RadChart.
 */
using ZalroDex.Common;
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;

namespace ZalroDex.Operation.Views.RegionalReports
{
    /// <summary>
    /// Interaction logic for SalesTimeComparisonReportWindow.xaml
    /// </summary>
    public partial class SalesTimeComparisonReportWindow : Window
    {
        /// <summary>
        /// Static, so all instances share one value, and the most recently constructed window sets
        /// it.
        /// </summary>
        private static string _currencySymbol;

        public SalesTimeComparisonReportWindow()
        {
            _currencySymbol = System.Threading.Thread.CurrentThread.CurrentCulture.NumberFormat.CurrencySymbol;

            InitializeComponent();
        }

        private void ChartSeries_OnDataBindingComplete(object sender, EventArgs e)
        {
            // Runs after each data-binding pass, so every series in RadChart plays its point
            // animations again whenever its data is rebound.
            foreach (var series in RadChart.Series)
            {
                series.PlayPointAnimations();
            }
        }
    }
}
