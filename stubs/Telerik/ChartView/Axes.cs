// Stand-in for the vendor's chart axes (CartesianAxis, LinearAxis, CategoricalAxis,
// AxisHorizontalLocation): plain holders of their settings; the chart does not draw them.
using System.Windows;

namespace Telerik.Windows.Controls.ChartView
{
    public enum AxisHorizontalLocation
    {
        Left,
        Right
    }

    public abstract class CartesianAxis : FrameworkElement
    {
        public AxisHorizontalLocation HorizontalLocation { get; set; }
    }

    public class LinearAxis : CartesianAxis
    {
    }

    public class CategoricalAxis : CartesianAxis
    {
    }
}
