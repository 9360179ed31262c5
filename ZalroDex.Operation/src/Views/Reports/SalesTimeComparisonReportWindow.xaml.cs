/*
 * Chart report window that, after data binding, animates every series in RadChart rather than just
 * the first, and exports salesTimeComparisonGrid through a new ExportPdf on click.
 */
namespace ZalroDex.Operation.Views.Reports
{
    using System;
    using System.Windows;

    using ZalroDex.Operation.Models;

    using ExportUIElement;

    using Telerik.Charting;
    using Telerik.Windows.Controls.ChartView;

    public partial class SalesTimeComparisonReportWindow : Window
    {

        public SalesTimeComparisonReportWindow()
        {
            this.InitializeComponent();
        }

        private void ChartSeries_OnDataBindingComplete(object sender, EventArgs e)
        {
            // Loops over all series, so an empty series collection simply does nothing.
            foreach (var cartesianSeries in this.RadChart.Series)
            {
                cartesianSeries.PlayPointAnimations();
            }
        }

        private void ExportChart_OnClick(object sender, RoutedEventArgs e)
        {
            var images = new ExportPdf();
            images.Export(this.salesTimeComparisonGrid);
        }
    }
}
