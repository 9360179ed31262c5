// Stand-in for the vendor's chart data types (Telerik.Charting: DataTuple, DataPoint,
// CategoricalDataPoint): plain holders of the values a chart is handed.
namespace Telerik.Charting
{
    /// <summary>
    /// A pair of chart values, e.g. (category, value) under a point of the plot.
    /// </summary>
    public class DataTuple
    {
        public DataTuple(object firstValue, object secondValue)
        {
            FirstValue = firstValue;
            SecondValue = secondValue;
        }

        public object FirstValue { get; set; }

        public object SecondValue { get; set; }
    }

    /// <summary>
    /// One plotted point and the item it was made from.
    /// </summary>
    public class DataPoint
    {
        public object DataItem { get; set; }
    }

    /// <summary>
    /// A point of a categorical series.
    /// </summary>
    public class CategoricalDataPoint : DataPoint
    {
        public object Category { get; set; }

        public double? Value { get; set; }
    }
}
