// Stand-in for the vendor's chart series (ChartSeries, CartesianSeries, CategoricalSeries, LineSeries,
// AreaSeries, BarSeries, ChartSeriesLabelDefinition). A renderer is not rebuilt: a series keeps what
// it is handed and turns its ItemsSource into DataPoints through CategoryBinding/ValueBinding.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Telerik.Charting;

namespace Telerik.Windows.Controls.ChartView
{
    /// <summary>
    /// The format of a series' point labels.
    /// </summary>
    public class ChartSeriesLabelDefinition
    {
        public string Format { get; set; }
    }

    public abstract class ChartSeries : Control
    {
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(
            "ItemsSource", typeof(IEnumerable), typeof(ChartSeries), new PropertyMetadata(null, OnItemsSourceChanged));

        public static readonly DependencyProperty DisplayNameProperty = DependencyProperty.Register(
            "DisplayName", typeof(string), typeof(ChartSeries), new PropertyMetadata(null));

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public string DisplayName
        {
            get { return (string)GetValue(DisplayNameProperty); }
            set { SetValue(DisplayNameProperty, value); }
        }

        public bool ShowLabels { get; set; }

        public int ZIndex { get; set; }

        /// <summary>Starts with one definition, whose Format callers set.</summary>
        public Collection<ChartSeriesLabelDefinition> LabelDefinitions { get; } =
            new Collection<ChartSeriesLabelDefinition> { new ChartSeriesLabelDefinition() };

        /// <summary>
        /// Raised each time the points have been rebuilt from ItemsSource.
        /// </summary>
        public event EventHandler DataBindingComplete;

        /// <summary>
        /// Plays the points' entry animation. Nothing is drawn by this stand-in, so there is none.
        /// </summary>
        public void PlayPointAnimations()
        {
        }

        private static void OnItemsSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var series = (ChartSeries)d;
            if (e.OldValue is INotifyCollectionChanged oldCollection) oldCollection.CollectionChanged -= series.ItemsChanged;
            if (e.NewValue is INotifyCollectionChanged newCollection) newCollection.CollectionChanged += series.ItemsChanged;
            series.Rebind();
        }

        private void ItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Rebind();
        }

        /// <summary>
        /// Rebuilds the points from ItemsSource and, when there is one, raises DataBindingComplete.
        /// </summary>
        protected void Rebind()
        {
            BuildPoints(ItemsSource?.Cast<object>() ?? Enumerable.Empty<object>());
            if (ItemsSource != null) DataBindingComplete?.Invoke(this, EventArgs.Empty);
        }

        protected abstract void BuildPoints(IEnumerable<object> items);
    }

    public abstract class CartesianSeries : ChartSeries
    {
        public CartesianAxis HorizontalAxis { get; set; }

        public CartesianAxis VerticalAxis { get; set; }
    }

    /// <summary>
    /// A series of (category, value) points.
    /// </summary>
    public abstract class CategoricalSeries : CartesianSeries
    {
        private DataPointBinding _categoryBinding;
        private DataPointBinding _valueBinding;

        public ObservableCollection<CategoricalDataPoint> DataPoints { get; } = new ObservableCollection<CategoricalDataPoint>();

        public DataPointBinding CategoryBinding
        {
            get { return _categoryBinding; }
            set { _categoryBinding = value; Rebind(); }
        }

        public DataPointBinding ValueBinding
        {
            get { return _valueBinding; }
            set { _valueBinding = value; Rebind(); }
        }

        protected override void BuildPoints(IEnumerable<object> items)
        {
            DataPoints.Clear();
            foreach (var item in items)
            {
                var value = ValueBinding?.GetValue(item);
                DataPoints.Add(new CategoricalDataPoint
                {
                    DataItem = item,
                    Category = CategoryBinding?.GetValue(item),
                    Value = value == null ? (double?)null : Convert.ToDouble(value)
                });
            }
        }
    }

    public class LineSeries : CategoricalSeries
    {
        public Brush Stroke { get; set; }

        public double StrokeThickness { get; set; }
    }

    public class AreaSeries : LineSeries
    {
        public Brush Fill { get; set; }
    }

    public class BarSeries : CategoricalSeries
    {
    }
}
