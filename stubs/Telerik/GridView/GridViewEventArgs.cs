// Stand-in for the Telerik grid's event arguments (sorting, selection change, column reorder).
using System;
using System.Collections;
using System.ComponentModel;
using Telerik.Windows.Controls.GridView;

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// Raised before a column is sorted. A handler may change <see cref="NewSortingState"/>, or set
    /// Cancel to leave the order and the column's state as they are.
    /// </summary>
    public class GridViewSortingEventArgs : CancelEventArgs
    {
        public GridViewSortingEventArgs(RadGridView dataControl, GridViewColumn column, SortingState oldSortingState, SortingState newSortingState)
        {
            DataControl = dataControl;
            Column = column;
            OldSortingState = oldSortingState;
            NewSortingState = newSortingState;
        }

        /// <summary>The grid being sorted (its ItemsSource and SortDescriptors).</summary>
        public RadGridView DataControl { get; private set; }

        public GridViewColumn Column { get; private set; }

        public SortingState OldSortingState { get; private set; }

        public SortingState NewSortingState { get; set; }
    }

    /// <summary>
    /// Raised after the grid's selection changed.
    /// </summary>
    public class SelectionChangeEventArgs : EventArgs
    {
        public SelectionChangeEventArgs(IList addedItems, IList removedItems)
        {
            AddedItems = addedItems;
            RemovedItems = removedItems;
        }

        public IList AddedItems { get; private set; }

        public IList RemovedItems { get; private set; }
    }
}

namespace Telerik.Windows.Controls.GridView
{
    /// <summary>
    /// Names the column an event is about (ColumnReordered).
    /// </summary>
    public class GridViewColumnEventArgs : EventArgs
    {
        public GridViewColumnEventArgs(GridViewColumn column)
        {
            Column = column;
        }

        public GridViewColumn Column { get; private set; }
    }
}
