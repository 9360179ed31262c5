// Stand-in for the vendor's cartesian chart (Telerik.Windows.Controls.ChartView.RadCartesianChart and
// its ChartSeriesProvider, series descriptors and ChartSelectionBehavior). Charts are renderers and
// are not rebuilt: the chart keeps its series, axes, behaviors and provider, creates the provider's
// series, maps a point of its area to a (category, value) pair and selects a clicked category's
// points; it draws nothing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Markup;
using Telerik.Charting;

namespace Telerik.Windows.Controls.ChartView
{
    public class ChartSeriesCreatedEventArgs : EventArgs
    {
        public ChartSeriesCreatedEventArgs(ChartSeries series, object context)
        {
            Series = series;
            Context = context;
        }

        /// <summary>The series made for <see cref="Context"/>.</summary>
        public ChartSeries Series { get; private set; }

        /// <summary>The provider's source item the series was made for.</summary>
        public object Context { get; private set; }
    }

    public class ChartSelectionChangedEventArgs : EventArgs
    {
        public ChartSelectionChangedEventArgs(IList<DataPoint> addedPoints, IList<DataPoint> removedPoints)
        {
            AddedPoints = addedPoints;
            RemovedPoints = removedPoints;
        }

        public IList<DataPoint> AddedPoints { get; private set; }

        public IList<DataPoint> RemovedPoints { get; private set; }
    }

    public abstract class ChartBehavior : DependencyObject
    {
    }

    /// <summary>
    /// Point selection: a click on the chart selects the points of the category under it.
    /// </summary>
    public class ChartSelectionBehavior : ChartBehavior
    {
        private IList<DataPoint> _selectedPoints = new List<DataPoint>();

        public event EventHandler<ChartSelectionChangedEventArgs> SelectionChanged;

        internal void Select(IList<DataPoint> points)
        {
            var removed = _selectedPoints;
            _selectedPoints = points;
            SelectionChanged?.Invoke(this, new ChartSelectionChangedEventArgs(points, removed));
        }
    }

    public abstract class ChartSeriesDescriptor
    {
        /// <summary>The member of the source item holding the series' items.</summary>
        public string ItemsSourcePath { get; set; }

        internal abstract ChartSeries CreateSeries(object context);

        internal static object GetPathValue(object item, string path)
        {
            return string.IsNullOrEmpty(path) ? item : new PropertyNameDataPointBinding(path).GetValue(item);
        }
    }

    public class CategoricalSeriesDescriptor : ChartSeriesDescriptor
    {
        public string CategoryPath { get; set; }

        public string ValuePath { get; set; }

        /// <summary>The series class to make (LineSeries when unset).</summary>
        public Type SeriesType { get; set; }

        internal override ChartSeries CreateSeries(object context)
        {
            var series = (CategoricalSeries)Activator.CreateInstance(SeriesType ?? typeof(LineSeries));
            series.CategoryBinding = new PropertyNameDataPointBinding(CategoryPath);
            series.ValueBinding = new PropertyNameDataPointBinding(ValuePath);
            series.ItemsSource = GetPathValue(context, ItemsSourcePath) as IEnumerable;
            return series;
        }
    }

    /// <summary>
    /// Makes a series per item of Source and descriptor, and adds it to its chart.
    /// </summary>
    [ContentProperty("SeriesDescriptors")]
    public class ChartSeriesProvider : FrameworkElement
    {
        public static readonly DependencyProperty SourceProperty = DependencyProperty.Register(
            "Source", typeof(IEnumerable), typeof(ChartSeriesProvider), new PropertyMetadata(null, OnSourceChanged));

        internal RadCartesianChart Chart;

        public IEnumerable Source
        {
            get { return (IEnumerable)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }

        public Collection<ChartSeriesDescriptor> SeriesDescriptors { get; } = new Collection<ChartSeriesDescriptor>();

        /// <summary>Raised for each series made, before it is added to the chart.</summary>
        public event EventHandler<ChartSeriesCreatedEventArgs> SeriesCreated;

        internal void OnSeriesCreated(ChartSeries series, object context)
        {
            SeriesCreated?.Invoke(this, new ChartSeriesCreatedEventArgs(series, context));
        }

        private static void OnSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var provider = (ChartSeriesProvider)d;
            if (e.OldValue is INotifyCollectionChanged oldCollection) oldCollection.CollectionChanged -= provider.SourceItemsChanged;
            if (e.NewValue is INotifyCollectionChanged newCollection) newCollection.CollectionChanged += provider.SourceItemsChanged;
            provider.Chart?.CreateProviderSeries();
        }

        private void SourceItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Chart?.CreateProviderSeries();
        }
    }

    public class CartesianSeriesCollection : ObservableCollection<CartesianSeries>
    {
    }

    public class ChartBehaviorCollection : ObservableCollection<ChartBehavior>
    {
    }

    [ContentProperty("Series")]
    public class RadCartesianChart : Control
    {
        private readonly List<CartesianSeries> _providerSeries = new List<CartesianSeries>();
        private ChartSeriesProvider _seriesProvider;

        public RadCartesianChart()
        {
            Series.CollectionChanged += (s, e) =>
            {
                if (e.OldItems != null) foreach (var item in e.OldItems) RemoveLogicalChild(item);
                if (e.NewItems != null) foreach (var item in e.NewItems) AddLogicalChild(item);
            };
        }

        public CartesianSeriesCollection Series { get; } = new CartesianSeriesCollection();

        public ChartBehaviorCollection Behaviors { get; } = new ChartBehaviorCollection();

        public CartesianAxis HorizontalAxis { get; set; }

        public CartesianAxis VerticalAxis { get; set; }

        public ChartSeriesProvider SeriesProvider
        {
            get { return _seriesProvider; }
            set
            {
                if (_seriesProvider != null)
                {
                    RemoveLogicalChild(_seriesProvider);
                    _seriesProvider.Chart = null;
                }
                _seriesProvider = value;
                if (value != null)
                {
                    AddLogicalChild(value);
                    value.Chart = this;
                }
                CreateProviderSeries();
            }
        }

        protected override IEnumerator LogicalChildren
        {
            get
            {
                var children = Series.Cast<object>().ToList();
                if (_seriesProvider != null) children.Add(_seriesProvider);
                return children.GetEnumerator();
            }
        }

        /// <summary>
        /// Replaces the series made earlier by the provider with one per source item and descriptor.
        /// </summary>
        internal void CreateProviderSeries()
        {
            foreach (var old in _providerSeries) Series.Remove(old);
            _providerSeries.Clear();
            if (_seriesProvider?.Source == null) return;
            foreach (var context in _seriesProvider.Source.Cast<object>().ToList())
            {
                foreach (var descriptor in _seriesProvider.SeriesDescriptors)
                {
                    var series = descriptor.CreateSeries(context);
                    _seriesProvider.OnSeriesCreated(series, context);
                    if (series is CartesianSeries cartesian)
                    {
                        _providerSeries.Add(cartesian);
                        Series.Add(cartesian);
                    }
                }
            }
        }

        /// <summary>
        /// The chart's whole area takes clicks, though nothing is drawn on it.
        /// </summary>
        protected override HitTestResult HitTestCore(PointHitTestParameters hitTestParameters)
        {
            return new PointHitTestResult(this, hitTestParameters.HitPoint);
        }

        /// <summary>
        /// A click selects, in each selection behavior, the points of the category under it.
        /// </summary>
        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            var category = ConvertPointToData(e.GetPosition(this)).FirstValue;
            if (category == null) return;
            var points = Series.OfType<CategoricalSeries>().SelectMany(s => s.DataPoints)
                .Where(p => Equals(p.Category, category)).Cast<DataPoint>().ToList();
            foreach (var behavior in Behaviors.OfType<ChartSelectionBehavior>()) behavior.Select(points);
        }

        /// <summary>
        /// The (category, value) under a point of the chart's area: the categories of the points are
        /// spread evenly across the width, values from the lowest (or 0) to the highest up the height.
        /// </summary>
        public DataTuple ConvertPointToData(Point point)
        {
            var points = Series.OfType<CategoricalSeries>().SelectMany(s => s.DataPoints).ToList();
            var categories = points.Select(p => p.Category).Distinct().ToList();
            var values = points.Where(p => p.Value.HasValue).Select(p => p.Value.Value).ToList();
            if (categories.Count == 0 || ActualWidth <= 0 || ActualHeight <= 0) return new DataTuple(null, null);

            int index = (int)Math.Floor(point.X / ActualWidth * categories.Count);
            var category = categories[Math.Max(0, Math.Min(categories.Count - 1, index))];
            double min = values.Count == 0 ? 0 : Math.Min(0, values.Min());
            double max = values.Count == 0 ? 0 : values.Max();
            double value = max - point.Y / ActualHeight * (max - min);
            return new DataTuple(category, value);
        }
    }
}
