namespace ZalroDex.Operation.Views.Reports
{
    using System;
    using System.Threading;
    using System.Windows;
    using System.Windows.Data;

    using ZalroDex.Operation.Models;

    using Telerik.Windows.Controls.ChartView;

    public partial class BeverageHistoryReportWindow
    {
        #region Instance Variables

        private readonly string _currencySymbol;
        #endregion Instance Variables

        /// <summary>
        /// The measure the view model shows (ReportYValue). Telerik's ValueBinding is not a
        /// bindable property, so the chart's series is handed the measure's property each time it
        /// changes; a sort by date before any measure is chosen (null) keeps the chart's measure.
        /// </summary>
        public static readonly DependencyProperty ReportYValueProperty = DependencyProperty.Register(
            "ReportYValue", typeof(string), typeof(BeverageHistoryReportWindow), new PropertyMetadata(null, OnReportYValueChanged));

        private static void OnReportYValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue != null)
            {
                ((CategoricalSeries)((BeverageHistoryReportWindow)d).RadChart.Series[0]).ValueBinding = new PropertyNameDataPointBinding((string)e.NewValue);
            }
        }
  
        #region Initialization

        public BeverageHistoryReportWindow()
        {
            // The currency symbol reflects the creating thread's culture and does not follow later
            // culture changes.
            this._currencySymbol = Thread.CurrentThread.CurrentCulture.NumberFormat.CurrencySymbol;
            this.InitializeComponent();
            this.SetBinding(ReportYValueProperty, new Binding("ReportYValue"));
        }

        #endregion Initialization
        /// <summary>
        /// Assumes the chart has at least one series; only that first one animates.
        /// </summary>
        private void ChartSeries_OnDataBindingComplete(object sender, EventArgs e)
        {
            this.RadChart.Series[0].PlayPointAnimations();
        }
    }
}
