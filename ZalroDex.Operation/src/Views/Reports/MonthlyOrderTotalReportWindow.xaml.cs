/*
 * Chart report window that captures the culture's currency symbol on construction, animates the
 * first series of monthlyOrderTotalChart after data binding, and on the export click passes the
 * monthlyOrderTotal element to a new ExportPdf.
 */
namespace ZalroDex.Operation.Views.Reports
{
    using ZalroDex.Operation.Models;

    using ExportUIElement;

    using System;
    using System.Threading;
    using System.Windows;

    using Telerik.Charting;
    using Telerik.Windows.Controls.ChartView;

    public partial class MonthlyOrderTotalReportWindow
    {
        #region Instance Variables
        
        private readonly string _currencySymbol;
        #endregion Instance Variables

        #region Initialization

        public MonthlyOrderTotalReportWindow()
        {
            this._currencySymbol = Thread.CurrentThread.CurrentCulture.NumberFormat.CurrencySymbol;
            this.InitializeComponent();
        }

        #endregion Initialization


        private void ChartSeries_OnDataBindingComplete(object sender, EventArgs e)
        {
            // Animates Series[0] alone and requires the chart to hold at least one series.
            this.monthlyOrderTotalChart.Series[0].PlayPointAnimations();
        }

        private void ExportChart_OnClick(object sender, RoutedEventArgs e)
        {
            var images = new ExportPdf();
            images.Export(this.monthlyOrderTotal);
        }
    }
}
