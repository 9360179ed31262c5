/*
 * The RadGridView counterpart of the DataGrid scroll behavior. On a selection change it queues a
 * layout update and a scroll to the selected item, swallowing any exceptions.
 */
using System;
using Telerik.Windows.Controls;
using System.Windows.Interactivity;
using System.Windows.Threading;
using System.Linq;
using Telerik.Windows.Controls.GridView;

namespace ZalroDex.Operation.Utilities
{
  public class ScrollIntoViewBehavior : Behavior<RadGridView>
  {
    protected override void OnAttached()
    {
      base.OnAttached();
      base.AssociatedObject.SelectionChanged += AssociatedObject_SelectionChanged;
    }

    private void AssociatedObject_SelectionChanged(object sender, SelectionChangeEventArgs e)
    {
      try
      {
        if (sender is RadGridView)
        {
          var grid = sender as RadGridView;
          // Scrolls only when no row in the grid's visual tree currently holds the selected item.
          // If that item's row is already generated, nothing is queued.
          if (grid.SelectedItem != null && grid.ChildrenOfType<GridViewRow>().ToList().All(gr => gr.Item != grid.SelectedItem))
          {
            grid.Dispatcher.BeginInvoke(DispatcherPriority.Normal, (ScrollViewDelegate)(() =>
            {
              try
              {
                grid.UpdateLayout();
                grid.ScrollIntoView(grid.SelectedItem);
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
      // Removes the handler added in OnAttached.
      base.AssociatedObject.SelectionChanged -= AssociatedObject_SelectionChanged;
    }
  }
}
