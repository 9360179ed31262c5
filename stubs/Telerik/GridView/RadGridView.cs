// Stand-in for the Telerik data grid (Telerik.Windows.Controls.RadGridView): a WPF DataGrid that keeps
// its own Columns collection of GridViewColumn (synced into DataGrid.Columns), raises Sorting with
// GridViewSortingEventArgs and honours Cancel once the column has the new sort state, raises
// SelectionChanged and ColumnReordered with the Telerik argument types, generates GridViewRow rows
// and exports the visible columns to CSV or PDF.
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Telerik.Windows.Controls.GridView;

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// The columns of a <see cref="RadGridView"/>.
    /// </summary>
    public class GridViewColumnCollection : ObservableCollection<GridViewColumn>
    {
    }

    /// <summary>
    /// A DataGrid with the grid members the project uses.
    /// </summary>
    public class RadGridView : DataGrid
    {
        private bool _syncingColumns;

        public RadGridView()
        {
            Columns.CollectionChanged += OwnColumnsChanged;
            base.Columns.CollectionChanged += BaseColumnsChanged;
        }

        /// <summary>
        /// The grid's columns. Adding or removing here adds or removes the column in DataGrid.Columns;
        /// auto-generated columns appear here too.
        /// </summary>
        public new GridViewColumnCollection Columns { get; } = new GridViewColumnCollection();

        /// <summary>
        /// The sort of the grid's items; Clear() removes the grid's own sort.
        /// </summary>
        public SortDescriptionCollection SortDescriptors
        {
            get { return Items.SortDescriptions; }
        }

        /// <summary>
        /// Raised when a column header is clicked, before the grid sorts.
        /// </summary>
        public new event EventHandler<GridViewSortingEventArgs> Sorting;

        /// <summary>
        /// Raised after the selection changed.
        /// </summary>
        public new event EventHandler<SelectionChangeEventArgs> SelectionChanged;

        /// <summary>
        /// Raised after the user dragged a column to another position.
        /// </summary>
        public new event EventHandler<GridViewColumnEventArgs> ColumnReordered;

        private void OwnColumnsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (_syncingColumns) return;
            _syncingColumns = true;
            try
            {
                foreach (var column in base.Columns.OfType<GridViewColumn>().Where(c => !Columns.Contains(c)).ToList())
                    base.Columns.Remove(column);
                foreach (var column in Columns.Where(c => !base.Columns.Contains(c)))
                    base.Columns.Add(column);
            }
            finally
            {
                _syncingColumns = false;
            }
        }

        private void BaseColumnsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (_syncingColumns) return;
            _syncingColumns = true;
            try
            {
                foreach (var column in Columns.Where(c => !base.Columns.Contains(c)).ToList())
                    Columns.Remove(column);
                foreach (var column in base.Columns.OfType<GridViewColumn>().Where(c => !Columns.Contains(c)))
                    Columns.Add(column);
            }
            finally
            {
                _syncingColumns = false;
            }
        }

        /// <summary>
        /// Generated text columns become GridViewDataColumns named after their property.
        /// </summary>
        protected override void OnAutoGeneratingColumn(DataGridAutoGeneratingColumnEventArgs e)
        {
            base.OnAutoGeneratingColumn(e);
            if (!e.Cancel && e.Column.GetType() == typeof(DataGridTextColumn))
            {
                var generated = (DataGridTextColumn)e.Column;
                e.Column = new GridViewDataColumn
                {
                    Header = generated.Header,
                    UniqueName = e.PropertyName,
                    DataMemberBinding = generated.Binding,
                    SortMemberPath = generated.SortMemberPath,
                    IsReadOnly = generated.IsReadOnly
                };
            }
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new GridViewRow();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is GridViewRow;
        }

        /// <summary>
        /// Raises <see cref="Sorting"/>, gives the column the state the handlers left and, unless
        /// cancelled, sorts by it (None removes the sort). Clicks cycle None, Ascending, Descending.
        /// </summary>
        protected override void OnSorting(DataGridSortingEventArgs eventArgs)
        {
            var column = eventArgs.Column as GridViewColumn;
            if (column == null)
            {
                base.OnSorting(eventArgs);
                return;
            }
            eventArgs.Handled = true;

            var oldState = column.SortingState;
            var newState = oldState == SortingState.None ? SortingState.Ascending
                : oldState == SortingState.Ascending ? SortingState.Descending : SortingState.None;
            var args = new GridViewSortingEventArgs(this, column, oldState, newState);
            Sorting?.Invoke(this, args);
            // The column takes the state the handlers left even when they cancel, as the vendor's
            // grid does: a handler that sorts the items itself cancels and cycles the state this way.
            column.SortingState = args.NewSortingState;
            if (args.Cancel) return;

            foreach (var other in base.Columns.Where(c => c != column))
                other.SortDirection = null;

            var path = string.IsNullOrEmpty(column.SortMemberPath) ? column.UniqueName : column.SortMemberPath;
            using (Items.DeferRefresh())
            {
                Items.SortDescriptions.Clear();
                if (args.NewSortingState != SortingState.None && !string.IsNullOrEmpty(path))
                {
                    Items.SortDescriptions.Add(new SortDescription(path,
                        args.NewSortingState == SortingState.Ascending ? ListSortDirection.Ascending : ListSortDirection.Descending));
                }
            }
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            SelectionChanged?.Invoke(this, new SelectionChangeEventArgs(e.AddedItems, e.RemovedItems));
        }

        protected override void OnColumnReordered(DataGridColumnEventArgs e)
        {
            base.OnColumnReordered(e);
            var column = e.Column as GridViewColumn;
            if (column != null) ColumnReordered?.Invoke(this, new GridViewColumnEventArgs(column));
        }

        /// <summary>
        /// Writes the visible columns (in display order) and the rows as the grid shows them.
        /// </summary>
        public void Export(Stream stream, GridViewExportOptions options)
        {
            var table = GridViewExport.GetTable(this, options.ShowColumnHeaders);
            GridViewExport.WriteCsv(stream, table);
        }

        /// <summary>
        /// Writes the visible columns and rows as text lines of a PDF document.
        /// </summary>
        public void ExportToPdf(Stream stream, GridViewPdfExportOptions options)
        {
            var table = GridViewExport.GetTable(this, options.ShowColumnHeaders);
            GridViewExport.WritePdf(stream, table, options.PageOrientation == Documents.Model.PageOrientation.Landscape);
        }
    }
}
