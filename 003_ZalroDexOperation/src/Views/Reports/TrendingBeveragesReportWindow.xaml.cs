namespace ZalroDex.Operation.Views.Reports
{
    using System.Threading;
    using System.Windows;
    using System.Windows.Data;

    using Telerik.Windows.Controls.ChartView;

    public partial class TrendingBeveragesReportWindow : Window
    {
        #region Instance Variables

        private static string _currencySymbol;

        #endregion Instance Variables

        /// <summary>
        /// The view model's measure. Telerik's ValueBinding is not a bindable property, so the
        /// chart's series is handed the measure's property each time it changes.
        /// </summary>
        public static readonly DependencyProperty ReportModeProperty = DependencyProperty.Register(
            "ReportMode", typeof(string), typeof(TrendingBeveragesReportWindow), new PropertyMetadata(null, OnReportModeChanged));

        private static void OnReportModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((CategoricalSeries)((TrendingBeveragesReportWindow)d).RadChart.Series[0]).ValueBinding = new PropertyNameDataPointBinding((string)e.NewValue);
        }

        #region Constructor

        public TrendingBeveragesReportWindow()
        {
            // The field is static, so every new window overwrites it and all instances share the
            // latest culture's symbol.
            _currencySymbol = Thread.CurrentThread.CurrentCulture.NumberFormat.CurrencySymbol;
            this.InitializeComponent();
            this.SetBinding(ReportModeProperty, new Binding("ReportMode"));
        }
        #endregion Constructor
    }
}
