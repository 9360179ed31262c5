/*
 * Chart report window that animates the first series after data binding, shows a selected point's
 * classifier in SelectedItemName, and on the export click passes beveragePerformanceChartGrid to a
 * new ExportPdf. The current culture's currency symbol is captured when the window is built.
 */
namespace ZalroDex.Operation.Views.Reports
{
    using ZalroDex.Operation.Models;

    using ExportUIElement;

    using System;
    using System.Threading;
    using System.Windows;

    using Telerik.Windows.Controls.ChartView;

    public partial class BeveragePerformanceReportWindow
    {
        #region Instance Variables

        private readonly string _currencySymbol;
        #endregion Instance Variables

        #region Event Handlers

        private void ChartSeries_OnDataBindingComplete(object sender, EventArgs e)
        {
            this.RadChart.Series[0].PlayPointAnimations();
        }

        private void ChartSelectionBehavior_OnSelectionChanged(object sender, ChartSelectionChangedEventArgs e)
        {
            // Reacts only to newly added points; clearing the selection leaves the last shown name
            // in place.
            if (e.AddedPoints.Count > 0)
            {
                var point = e.AddedPoints[0];
                // Uses just the first added point and expects its DataItem to be a ReportItem.
                this.SelectedItemName.Text = ((ReportItem)point.DataItem).Classifier;
            }
        }

        private void ExportChart_OnClick(object sender, RoutedEventArgs e)
        {
            var images = new ExportPdf();
            images.Export(this.beveragePerformanceChartGrid);
        }

        #endregion Event Handlers

        #region Initialization

        public BeveragePerformanceReportWindow()
        {
            this._currencySymbol = Thread.CurrentThread.CurrentCulture.NumberFormat.CurrencySymbol;
            this.InitializeComponent();
        }
        #endregion Initialization
    }
}
