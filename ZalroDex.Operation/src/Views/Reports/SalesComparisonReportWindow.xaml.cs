/*
 * Code-behind for a sales comparison chart window. Weather data and a color-mode flag reach it by
 * binding to the DataContext's WeatherStatus and BeverageColorMode. When weather data arrives, a
 * high-temperature line series on its own right-hand axis is added to the chart. Area series made
 * by the chart's series provider get a beverage name, an optional fill and mouse handlers.
 * Hovering over one of them shows a floating tooltip with the data point nearest the pointer. A
 * button exports the chart grid to PDF.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using ZalroDex.Common.Models;
using ZalroDex.Common.Models.Reporting;
using ZalroDex.Operation.Utilities;
using ZalroDex.Utility;
using ExportUIElement;
using Telerik.Charting;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.ChartView;

namespace ZalroDex.Operation.Views.Reports
{
    /// <summary>
    ///     Interaction logic for SalesComparisonReportWindow.xaml
    /// </summary>
    public partial class SalesComparisonReportWindow
    {
        private static string _currencySymbol;

        public ObservableCollection<WeatherStatus> WeatherStatus
        {
            get { return (ObservableCollection<WeatherStatus>) GetValue(WeatherStatusProperty); }
            set { SetValue(WeatherStatusProperty, value); }
        }

        public static readonly DependencyProperty WeatherStatusProperty =
            DependencyProperty.Register("WeatherStatus", typeof (ObservableCollection<WeatherStatus>),
                typeof (SalesComparisonReportWindow), new PropertyMetadata(null, OnWeatherStatusChanged));

        public bool BeverageColorMode
        {
            get { return (bool)GetValue(BeverageColorModeProperty); }
            set { SetValue(BeverageColorModeProperty, value); }
        }

        public static readonly DependencyProperty BeverageColorModeProperty =
            DependencyProperty.Register("BeverageColorMode", typeof(bool),
                typeof(SalesComparisonReportWindow), new PropertyMetadata(false));

        private static void OnWeatherStatusChanged(DependencyObject dependencyObject,
            DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            // Each non-null assignment adds one more series, and none is removed here; a null
            // value adds nothing.
            if (dependencyPropertyChangedEventArgs.NewValue != null)
            {
                var theWindow = (SalesComparisonReportWindow) dependencyObject;

                // A separate LinearAxis on the right keeps temperatures off the scale of the other
                // series. Points are read by property name from each WeatherStatus item, with
                // ObservationDate as the category and HighTemperature as the value.
                var series = new LineSeries
                {
                    Stroke = new SolidColorBrush(Colors.Blue),
                    StrokeThickness = 2.0,
                    VerticalAxis = new LinearAxis {HorizontalLocation = AxisHorizontalLocation.Right},
                    ShowLabels = true,
                    Style = new Style
                    {
                        BasedOn = (Style)theWindow.FindResource("LineSeriesStyle"),
                        TargetType = typeof(LineSeries)
                    },
                    ItemsSource = theWindow.WeatherStatus,
                    CategoryBinding = new PropertyNameDataPointBinding("ObservationDate"),
                    ValueBinding = new PropertyNameDataPointBinding("HighTemperature"),
                    ZIndex = 200
                };

                // The temperature labels show one decimal with a
                // degree sign, so 23.46 becomes "23.5°".
                var labelDefinition = new ChartSeriesLabelDefinition();
                labelDefinition.Format = "{0:##0.0°}";

                series.LabelDefinitions.Add(labelDefinition);
                theWindow.RadChart.Series.Add(series);
            }
        }



        /// <summary>
        /// The area series the pointer last entered. It stays set after the pointer leaves, so
        /// mouse moves keep updating the tooltip's content and position while it is closed.
        /// </summary>
        private CategoricalSeries _currentSeries;

        private readonly RadToolTip _toolTip = new RadToolTip();

        public SalesComparisonReportWindow()
        {
            _currencySymbol =
                System.Threading.Thread.CurrentThread.CurrentCulture.NumberFormat.CurrencySymbol;

            InitializeComponent();

            // Initialize the ToolTip to be floating
            _toolTip.Placement = PlacementMode.Relative;
            // Offsets are relative to the chart, the same element that mouse positions are read
            // against.
            _toolTip.PlacementTarget = RadChart;
            _toolTip.ContentTemplate = (DataTemplate) Resources["TooltipTemplate"];

            RadChart.MouseMove += RadChart_MouseMove;

            // Bind to our view model
            var weatherBinding = new Binding("WeatherStatus");
            // A Binding with only a path reads from this window's DataContext, so the view model's
            // WeatherStatus fills the dependency property and fires OnWeatherStatusChanged.
            SetBinding(WeatherStatusProperty, weatherBinding);

            var beverageColorModeBinding = new Binding("BeverageColorMode");
            SetBinding(BeverageColorModeProperty, beverageColorModeBinding);
        }

        private void RadChart_MouseMove(object sender, MouseEventArgs e)
        {
            var chart = (RadCartesianChart) sender;
            if (_currentSeries != null)
            {
                var point = e.GetPosition(chart);
                _toolTip.Content = GetNearestDataPoint(_currentSeries, point);
                UpdateToolTipPosition(point);
            }
        }

        private void series_MouseLeave(object sender, MouseEventArgs e)
        {
            _toolTip.IsOpen = false;
        }

        private void series_MouseEnter(object sender, MouseEventArgs e)
        {
            if (sender is AreaSeries)
            {
                _currentSeries = (CategoricalSeries) sender;
                _toolTip.IsOpen = true;
                var point = e.GetPosition(RadChart);
                UpdateToolTipPosition(point);
                _toolTip.Content = GetNearestDataPoint(_currentSeries, point);
            }
        }

        private void UpdateToolTipPosition(Point mousePosition)
        {
            // Offsetting 10 pixels right and down keeps the tooltip from sitting under the cursor:
            // a mouse at (120, 40) puts it at (130, 50).
            _toolTip.HorizontalOffset = mousePosition.X + 10;
            _toolTip.VerticalOffset = mousePosition.Y + 10;
        }

        /// <summary>
        /// Converts the pointer to chart data, then keeps the series points whose category equals
        /// that date exactly. With several matches, the point whose value is closest to the
        /// pointer's value wins: for a pointer value of 52 and matches 40 and 55, it returns 55. No
        /// match or any exception returns null.
        /// </summary>
        private object GetNearestDataPoint(CategoricalSeries series, Point mousePosition)
        {
            if (series is AreaSeries)
            {
                try
                {
                    DataTuple valueFromPoint = RadChart.ConvertPointToData(mousePosition);
                    var xValue = (DateTime) valueFromPoint.FirstValue;
                    var yValue = (double) valueFromPoint.SecondValue;

                    var points = series.DataPoints.OfType<CategoricalDataPoint>().ToList();
                    var pointsWithTheSameCategory =
                        points.Where(x => x.Category.Equals(xValue));

                    if (pointsWithTheSameCategory.Count() > 1)
                        return
                            pointsWithTheSameCategory.OrderBy(n => Math.Abs(yValue - n.Value.Value))
                                .FirstOrDefault();

                    return pointsWithTheSameCategory.FirstOrDefault();
                }
                catch (Exception)
                {
                }
            }
            return null;
        }

        /// <summary>
        /// Runs for each series the provider creates. e.Context is the source item and must be a
        /// SalesComparisonReportItem, or the cast throws.
        /// </summary>
        private void ChartSeriesProvider_OnSeriesCreated(object sender, ChartSeriesCreatedEventArgs e)
        {
            if (e.Series is AreaSeries)
            {
                e.Series.MouseEnter += series_MouseEnter;
                e.Series.MouseLeave += series_MouseLeave;
                e.Series.DisplayName = ((SalesComparisonReportItem) e.Context).BeverageName;
                // BeverageColorMode is read only when a series is created. In color mode the fill
                // comes from ColorCreator.GenerateColor on the item's color; otherwise Fill is set
                // to null.
                var beverageColor = ((SalesComparisonReportItem) e.Context).BeverageColor;
                ((AreaSeries) e.Series).Fill = BeverageColorMode ? new SolidColorBrush(ColorCreator.GenerateColor(beverageColor)) : null;
            }
        }

        private void ExportChart_OnClick(object sender, RoutedEventArgs e)
        {
            // Exports the whole salesComparisonChartGrid element, not just the chart.
            var exp = new ExportPdf();
            exp.Export(salesComparisonChartGrid);
        }
    }
}
