// Stand-in for the Telerik grid columns (GridViewColumn, GridViewDataColumn): DataGrid text columns
// with the members the project reads (UniqueName, IsVisible, SortingState, IsCustomSortingEnabled,
// DataMemberBinding); Header and DisplayIndex come from DataGridColumn.
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// A column of <see cref="RadGridView"/>.
    /// </summary>
    public class GridViewColumn : DataGridTextColumn
    {
        private string _uniqueName;

        /// <summary>
        /// The name the views' Sorting handlers compare; defaults to the bound member's path.
        /// </summary>
        public string UniqueName
        {
            get { return _uniqueName ?? (Binding as Binding)?.Path?.Path; }
            set { _uniqueName = value; }
        }

        /// <summary>
        /// Shown or collapsed; the saved column configuration writes it back.
        /// </summary>
        public bool IsVisible
        {
            get { return Visibility == Visibility.Visible; }
            set { Visibility = value ? Visibility.Visible : Visibility.Collapsed; }
        }

        /// <summary>
        /// The column's sort state, kept in DataGridColumn.SortDirection so the header shows it.
        /// </summary>
        public SortingState SortingState
        {
            get
            {
                if (SortDirection == null) return SortingState.None;
                return SortDirection == ListSortDirection.Ascending ? SortingState.Ascending : SortingState.Descending;
            }
            set
            {
                if (value == SortingState.None) SortDirection = null;
                else SortDirection = value == SortingState.Ascending ? ListSortDirection.Ascending : ListSortDirection.Descending;
            }
        }

        /// <summary>
        /// Marks a column whose order the application computes itself in its Sorting handler.
        /// </summary>
        public bool IsCustomSortingEnabled { get; set; }
    }

    /// <summary>
    /// A column bound to a member of the row item.
    /// </summary>
    public class GridViewDataColumn : GridViewColumn
    {
        /// <summary>
        /// The binding of the cell to the item's member (the DataGrid column's Binding).
        /// </summary>
        public BindingBase DataMemberBinding
        {
            get { return Binding; }
            set { Binding = value; }
        }
    }
}
