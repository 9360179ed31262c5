using System.Windows;
using System.Windows.Controls;

namespace ZalroDex.Operation.Utilities
{
  public class DataGridContextHelper
  {
    static DataGridContextHelper()
    {
      // Columns are not in the visual tree, so they get their own DataContext to receive the
      // grid's.
      FrameworkElement.DataContextProperty.AddOwner(typeof(DataGridColumn));

      // This overrides DataGrid's DataContext metadata once, when the class is first touched.
      // Grids get no column DataContext until then.
      FrameworkElement.DataContextProperty.OverrideMetadata(
          typeof(DataGrid),
          new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits,
                                        OnDataContextChanged));
    }

    // Event callback on DataGrid
    public static void OnDataContextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      // If target is the DataGrid, pass it's DataContext on the the collection of DataGridColumns
      var dataGrid = d as DataGrid;
      if (dataGrid != null)
      {
        // Only columns present at the time of the change are updated; columns added later wait for
        // the next DataContext change.
        foreach (DataGridColumn subObject in dataGrid.Columns)
        {
          subObject.SetValue(FrameworkElement.DataContextProperty, e.NewValue);
        }
      }
    }
  }
}
