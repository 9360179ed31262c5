using System.Windows;
using Telerik.Windows.Controls.ChartView;

namespace ZalroDex.Operation.Utilities
{
  /// <summary>
  /// The measure a report chart's series shows: the name of the row property its values come from.
  /// Telerik's ValueBinding is not a bindable property, so a series that binds
  /// ChartMeasure.Value to its view model's measure is handed that property each time it changes
  /// (a null measure keeps the series' values).
  /// </summary>
  public class ChartMeasure
  {
    public static readonly DependencyProperty ValueProperty =
      DependencyProperty.RegisterAttached("Value", typeof(string), typeof(ChartMeasure), new PropertyMetadata(null, OnValueChanged));

    public static string GetValue(DependencyObject obj)
    {
      return (string)obj.GetValue(ValueProperty);
    }

    public static void SetValue(DependencyObject obj, string value)
    {
      obj.SetValue(ValueProperty, value);
    }

    private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      if (e.NewValue != null)
      {
        ((CategoricalSeries)d).ValueBinding = new PropertyNameDataPointBinding((string)e.NewValue);
      }
    }
  }
}
