/*
 * Report window that exposes two dependency properties, WeatherStatus and BeverageColorMode, so
 * its markup can use them. The constructor binds each one to the same-named path on the window's
 * DataContext, which makes the window mirror those values from whatever object is set as its data
 * context. Before loading its markup, it also records the current culture's currency symbol in a
 * field shared by all instances.
 */
using ZalroDex.Common;
using ZalroDex.Common.Models;
using System;
using System.Collections.ObjectModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.ChartView;

namespace ZalroDex.Operation.Views.RegionalReports
{
    /// <summary>
    /// Interaction logic for SalesComparisonReportWindow.xaml
    /// </summary>
    public partial class SalesComparisonReportWindow : Window
    {
        /// <summary>
        /// The change callback fires only when a different collection instance is assigned, for
        /// example when the data context's WeatherStatus is replaced. Adding or removing items
        /// inside the same ObservableCollection does not trigger it.
        /// </summary>
        public static readonly DependencyProperty WeatherStatusProperty = DependencyProperty.Register("WeatherStatus", typeof(ObservableCollection<WeatherStatus>), typeof(SalesComparisonReportWindow), new PropertyMetadata(null, OnSalesReportItemChanged));
        public ObservableCollection<WeatherStatus> WeatherStatus
        {
            get { return (ObservableCollection<WeatherStatus>)this.GetValue(WeatherStatusProperty); }
            set { this.SetValue(WeatherStatusProperty, value); }
        }
        /// <summary>
        /// Stays false until the constructor's binding supplies a value. If the data context has no
        /// BeverageColorMode property, the binding fails and the default false remains.
        /// </summary>
        public static readonly DependencyProperty BeverageColorModeProperty = DependencyProperty.Register("BeverageColorMode", typeof(bool), typeof(SalesComparisonReportWindow), new PropertyMetadata(false, OnSalesReportItemChanged));
        public bool BeverageColorMode
        {
            get { return (bool)this.GetValue(BeverageColorModeProperty); }
            set { this.SetValue(BeverageColorModeProperty, value); }
        }
        /// <summary>
        /// Static, so every instance shares one value, and each newly constructed window overwrites
        /// it with the culture of the thread that built it.
        /// </summary>
        private static string _currencySymbol;

        private static void OnSalesReportItemChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
        }

        public SalesComparisonReportWindow()
        {
            // Uses CurrentCulture rather than CurrentUICulture, so the symbol follows the thread's
            // formatting culture, for example "€" under a German culture.
            _currencySymbol = System.Threading.Thread.CurrentThread.CurrentCulture.NumberFormat.CurrencySymbol;

            InitializeComponent();

            // A Binding with only a path and no Source resolves against the window's own
            // DataContext, so this tracks DataContext.WeatherStatus and follows the data context
            // when it changes.
            var weatherStatusBinding = new Binding("WeatherStatus");
            this.SetBinding(WeatherStatusProperty, weatherStatusBinding);

            // Binds the same way; the dependency property's metadata does not request two-way
            // binding, so this binding is one-way and changes flow from the data context to the
            // window only.
            var beverageColorModeBinding = new Binding("BeverageColorMode");
            this.SetBinding(BeverageColorModeProperty, beverageColorModeBinding);
        }

        private void ChartSeries_OnDataBindingComplete(object sender, EventArgs e)
        {
        }

        private void ChartSeriesProvider_OnSeriesCreated(object sender, ChartSeriesCreatedEventArgs e)
        {
        }
    }
}
