/*
 * Attached to a DataGrid, this behavior scrolls the selected item into view after each selection
 * change. The scroll is queued on the dispatcher, so it runs after the selection handler returns
 * and follows a layout pass. A null selection queues nothing, and exceptions in either step are
 * swallowed.
 */
using System;
using System.Windows.Controls;
using System.Windows.Interactivity;
using System.Windows.Threading;

namespace ZalroDex.Operation.Utilities
{
  public class ScrollDgIntoViewBehavior : Behavior<DataGrid>
  {
    protected override void OnAttached()
    {
      base.OnAttached();
      base.AssociatedObject.SelectionChanged += AssociatedObject_SelectionChanged;
    }

    private void AssociatedObject_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      try
      {
        if (sender is DataGrid)
        {
          var grid = sender as DataGrid;
          if (grid.SelectedItem != null)
          {
            grid.Dispatcher.BeginInvoke(DispatcherPriority.Normal, (ScrollViewDelegate)(() =>
            {
              try
              {
                grid.UpdateLayout();
                grid.ScrollIntoView(grid.SelectedItem, null);
              }
              catch (Exception)
              {
              }
            }));
          }
        }
      }
      catch (Exception) { }
    }

    public delegate void ScrollViewDelegate();

    protected override void OnDetaching()
    {
      base.OnDetaching();
      // Unsubscribing here pairs with OnAttached, so the grid holds no handler after detach.
      base.AssociatedObject.SelectionChanged -= AssociatedObject_SelectionChanged;
    }
  }
}
