using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using ZalroDex.Operation.ViewModels;
using ZalroDex.Common.Models;
using log4net;
using log4net.Config;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.ChartView;
using Telerik.Windows.Controls.GridView;
using MenuItem = ZalroDex.Common.Models.MenuItem;

namespace ZalroDex.Operation.Views
{
    /// <summary>
    /// Interaction logic for MultipleKegView.
    /// </summary>
    public partial class MultipleKegView : Window
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(MultipleKegView));

        public MultipleKegView()
        {
            // Runs on every construction, so each new window reloads log4net settings. The
            // relative file name resolves against the current working directory, not the
            // executable's folder.
            XmlConfigurator.Configure(new System.IO.FileInfo("ZalroDex.Operation.exe.log4net"));
            InitializeComponent();
        }

        /// <summary>
        /// Resets the grid's DataContext to the window's DataContext.
        /// </summary>
        private void CurrentKegs_Initialized(object sender, EventArgs e)
        {
            RadGridView radgrid = (RadGridView)sender;
            // Clearing first makes the reassignment a real change even when the grid already
            // inherits the same object, so its bindings are evaluated again.
            radgrid.DataContext = null;
            radgrid.DataContext = this.DataContext;
        }

        /// <summary>
        /// The Grids_OnSorting is a custom sort handler for the keg columns.
        /// Columns without a custom sort only have their sorting state cleared.
        /// For keg columns the grid's own sort is cancelled and the items source is replaced by the sorted items.
        /// </summary>
        private void Grids_OnSorting(object sender, GridViewSortingEventArgs e)
        {
            try
            {
                // These seven names must match the cases in both sort methods; any other column
                // falls through to the grid's own sorting.
                if (e.Column.UniqueName != "MenuItemProductDetail.Beverage.Abv" &&
                    e.Column.UniqueName != "MenuItemProductDetail.KegType" &&
                    e.Column.UniqueName != "MenuItemProductDetail.Coupler" &&
                    e.Column.UniqueName != "MenuItemProductDetail.KegSize" &&
                    e.Column.UniqueName != "MenuItemProductDetail.PercentFull" &&
                    e.Column.UniqueName != "MenuItemProductDetail.EstimatedOzLeft" &&
                    e.Column.UniqueName != "MenuItemProductDetail.EstimatedKegLeftDuration")
                {
                    // A column already sorted either way is reset to unsorted, so a second click
                    // clears the sort instead of moving to the next direction.
                    if (e.OldSortingState == SortingState.Descending || e.OldSortingState == SortingState.Ascending)
                    {
                        e.NewSortingState = SortingState.None;
                    }
                    return;
                }

                IEnumerable<MenuItem> items = e.DataControl.ItemsSource as IEnumerable<MenuItem>;
                // If the source is not a sequence of MenuItem, the click is cancelled and the row
                // order stays as it is.
                if (items == null)
                {
                    e.Cancel = true;
                    return;
                }

                // As in PutKegOnWindow, the header shows the order the rows are put in.
                if (e.OldSortingState == SortingState.None || e.OldSortingState == SortingState.Descending)
                {
                    e.NewSortingState = SortingState.Ascending;
                    items = SortAscendingByColumnUniqueName(e.Column.UniqueName, items);
                }
                else if (e.OldSortingState == SortingState.Ascending)
                {
                    e.NewSortingState = SortingState.Descending;
                    items = SortDescendingByColumnUniqueName(e.Column.UniqueName, items);

                }

                // Old descriptors would sort the replaced source again on top of the custom order.
                e.DataControl.SortDescriptors.Clear();
                // The assigned value is a deferred LINQ query, and the next click sorts this
                // query. OrderBy is stable, so rows that tie keep the order from the previous
                // click.
                e.DataControl.ItemsSource = items;
                // Cancelling stops the grid's built-in sort, which would override the order just
                // assigned.
                e.Cancel = true;
            }
            catch (Exception ex)
            {
                Log.Error("Error Performing Custom Sort on Multiple Keg Windows", ex);
                // Rethrown after logging so the failure still reaches the caller.
                throw;
            }
        }

        /// <summary>
        /// The SortAscendingByColumnUniqueName sorts the items ascending by the given column.
        /// Items without a value are placed last.
        /// sorts the string properties KegType and Coupler
        /// sorts the double properties Abv, KegSize, PercentFull and EstimatedOzLeft numerically
        /// sorts the TimeSpan property EstimatedKegLeftDuration by duration
        /// </summary>
        public IEnumerable<MenuItem> SortAscendingByColumnUniqueName(string name,IEnumerable<MenuItem> items)
        {
            switch (name)
            {
                case "MenuItemProductDetail.Beverage.Abv":
                    // A missing value becomes MaxValue, so those rows sort last. A real value
                    // equal to MaxValue ties with them.
                    return items.OrderBy(x => x.MenuItemProductDetail?.Beverage?.Abv ?? double.MaxValue);
                case "MenuItemProductDetail.KegType":
                    // The cast throws if a detail is present but is not a Keg. A missing string
                    // sorts as "zz", so it lands after "abc" but before "zzz".
                    return items.OrderBy(x => ((Keg) x.MenuItemProductDetail)?.KegType??"zz");
                case "MenuItemProductDetail.Coupler":
                    return items.OrderBy(x => ((Keg)x.MenuItemProductDetail)?.Coupler ?? "zz");
                case "MenuItemProductDetail.KegSize":
                    return items.OrderBy(x => ((Keg)x.MenuItemProductDetail)?.KegSize ?? int.MaxValue);
                case "MenuItemProductDetail.PercentFull":
                    return items.OrderBy(x => ((Keg)x.MenuItemProductDetail)?.PercentFull ?? double.MaxValue);
                case "MenuItemProductDetail.EstimatedOzLeft":
                    return items.OrderBy(x => ((Keg)x.MenuItemProductDetail)?.EstimatedOzLeft ?? double.MaxValue);
                case "MenuItemProductDetail.EstimatedKegLeftDuration":
                    return items.OrderBy(x => ((Keg)x.MenuItemProductDetail)?.EstimatedKegLeftDuration ?? TimeSpan.MaxValue);
            }

            // An unknown column name returns the items in their current order.
            return items;
        }

        /// <summary>
        /// The SortDescendingByColumnUniqueName sorts the items descending by the given column.
        /// sorts the string properties KegType and Coupler
        /// sorts the double properties Abv, KegSize, PercentFull and EstimatedOzLeft numerically
        /// sorts the TimeSpan property EstimatedKegLeftDuration by duration
        /// </summary>
        public IEnumerable<MenuItem> SortDescendingByColumnUniqueName(string name, IEnumerable<MenuItem> items)
        {
            switch (name)
            {
                case "MenuItemProductDetail.Beverage.Abv":
                    // No fallback is needed here: the default comparer treats null as smaller than
                    // any value, so descending order also puts missing values last.
                    return items.OrderByDescending(x => x.MenuItemProductDetail?.Beverage?.Abv);
                case "MenuItemProductDetail.KegType":
                    // Like the ascending sort, this throws for a detail that is not a Keg.
                    return items.OrderByDescending(x => ((Keg) x.MenuItemProductDetail)?.KegType);
                case "MenuItemProductDetail.Coupler":
                    return items.OrderByDescending(x => ((Keg) x.MenuItemProductDetail)?.Coupler);
                case "MenuItemProductDetail.KegSize":
                    return items.OrderByDescending(x => ((Keg) x.MenuItemProductDetail)?.KegSize);
                case "MenuItemProductDetail.PercentFull":
                    return items.OrderByDescending(x => ((Keg)x.MenuItemProductDetail)?.PercentFull);
                case "MenuItemProductDetail.EstimatedOzLeft":
                    return items.OrderByDescending(x => ((Keg)x.MenuItemProductDetail)?.EstimatedOzLeft);
                case "MenuItemProductDetail.EstimatedKegLeftDuration":
                    return items.OrderByDescending(x => ((Keg)x.MenuItemProductDetail)?.EstimatedKegLeftDuration);
            }

            return items;
        }
    }
}
