/*
 * Chart report window that captures the current culture's currency symbol when built and animates
 * the first RadChart series once its data binding completes.
 */
namespace ZalroDex.Operation.Views.Reports
{
    using System;
    using System.Threading;
    using System.Windows;

    using ZalroDex.Operation.Models;

    using Telerik.Windows.Controls.ChartView;

    public partial class BeverageHistoryReportWindow
    {
        #region Instance Variables

        private readonly string _currencySymbol;
        #endregion Instance Variables
  
        #region Initialization

        public BeverageHistoryReportWindow()
        {
            // Taken before InitializeComponent; an en-US culture, for example, gives "$".
            this._currencySymbol = Thread.CurrentThread.CurrentCulture.NumberFormat.CurrencySymbol;
            this.InitializeComponent();
        }

        #endregion Initialization
        private void ChartSeries_OnDataBindingComplete(object sender, EventArgs e)
        {
            // Only Series[0] is animated, and the chart must hold at least one series.
            this.RadChart.Series[0].PlayPointAnimations();
        }
    }
}
