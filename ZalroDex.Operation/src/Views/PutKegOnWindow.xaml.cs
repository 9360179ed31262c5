/*
 * Code-behind for the window that lists menu items with keg details in Telerik grids. It
 * configures log4net and places the window near the top of the screen. It closes through
 * DialogResult when a bound flag text becomes True. For seven keg and beverage columns, the grid's
 * built-in sort is cancelled and replaced by a LINQ ordering of the MenuItem sequence, which is
 * then assigned back as the grid's ItemsSource. Ascending and descending orderings are chosen by
 * the column's UniqueName.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalroDex.Common.Models;
using log4net;
using log4net.Config;
using Telerik.Windows.Controls;

namespace ZalroDex.Operation.Views
{
    public partial class PutKegOnWindow
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof (PutKegOnWindow));

        public PutKegOnWindow()
        {
            // The relative path resolves against the current working directory, and log4net is
            // configured again each time this window is constructed.
            XmlConfigurator.Configure(new System.IO.FileInfo("ZalroDex.Operation.exe.log4net"));
            try
            {
                InitializeComponent();
                Top = 10;
            }
            catch (Exception ex)
            {
                // The exception is only logged, so the window is still returned to the caller even
                // if its layout failed to load.
                Log.Error("Error initializing Put on Keg Window", ex);
            }
        }

        private void CloseWindowTextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            // Setting DialogResult closes a window shown as a dialog, and the HasValue check makes
            // sure it is set only the first time the flag reads True.
            if (txtCloseWindow.Text == "True" && !DialogResult.HasValue)
            {
                DialogResult = true;
            }
        }

        private void Grids_OnSorting(object sender, GridViewSortingEventArgs e)
        {
            try
            {
                // These column names must match the case labels in both sort methods; a name
                // listed here but missing there returns the items unsorted.
                if (e.Column.UniqueName == "MenuItemProductDetail.Beverage.Abv" ||
                    e.Column.UniqueName == "MenuItemProductDetail.KegType" ||
                    e.Column.UniqueName == "MenuItemProductDetail.Coupler" ||
                    e.Column.UniqueName == "MenuItemProductDetail.KegSize" ||
                    e.Column.UniqueName == "MenuItemProductDetail.PercentFull" ||
                    e.Column.UniqueName == "MenuItemProductDetail.EstimatedOzLeft" ||
                    e.Column.UniqueName == "MenuItemProductDetail.EstimatedKegLeftDuration"
                )
                {
                    var grid = e.DataControl;

                    var items = grid.ItemsSource as IEnumerable<MenuItem>;
                    // If the source is not a sequence of MenuItem, the sort is cancelled and the
                    // grid keeps its current order.
                    if (items == null)
                    {
                        e.Cancel = true;
                        return;
                    }
                    // The state toggles in a fixed order. A first click (None) or a click after
                    // Descending gives Ascending, and a click after Ascending gives Descending.
                    // For example, a first click on the Abv header orders the items by Abv.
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
                    // The sort descriptors are cleared so the grid does not apply its own sort on
                    // top of the replaced ItemsSource. Later sorts start from this already ordered
                    // sequence.
                    e.DataControl.SortDescriptors.Clear();
                    grid.ItemsSource = items;
                    e.Cancel = true; //bypass normal sorting...we've already sorted now..
                    return;
                }
                else
                {
                    // For all other columns, only the None and Descending cases are forced to
                    // Ascending. After Ascending, the grid's proposed state is left as it is.
                    if (e.OldSortingState == SortingState.None || e.OldSortingState == SortingState.Descending)
                    {
                        e.NewSortingState = SortingState.Ascending;
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed, so the event ends with whatever sort state was
                // set before the failure.
                Log.Error("Error Performing Custom Sort on Put Keg on Window", ex);
            }
        }

        /// <summary>
        /// Missing values get a key at the top of the range (MaxValue, or "zz" for text), so items
        /// without a keg value sort after most others. For example, a null Abv is ordered as
        /// double.MaxValue, after 5.2 and 9.0.
        /// </summary>
        public IEnumerable<MenuItem> SortAscendingByColumnUniqueName(string name, IEnumerable<MenuItem> items)
        {
            switch (name)
            {
                case "MenuItemProductDetail.Beverage.Abv":
                    return items.OrderBy(x => x.MenuItemProductDetail?.Beverage?.Abv ?? double.MaxValue);
                case "MenuItemProductDetail.KegType":
                    return items.OrderBy(x => ((Keg)x.MenuItemProductDetail)?.KegType ?? "zz");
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

            return items;
        }

        /// <summary>
        /// The keys here are nullable, and the default comparer treats null as lowest. In
        /// descending order, items without a value therefore also end up last.
        /// </summary>
        public IEnumerable<MenuItem> SortDescendingByColumnUniqueName(string name, IEnumerable<MenuItem> items)
        {
            switch (name)
            {
                case "MenuItemProductDetail.Beverage.Abv":
                    return items.OrderByDescending(x => x.MenuItemProductDetail?.Beverage?.Abv);
                case "MenuItemProductDetail.KegType":
                    return items.OrderByDescending(x => ((Keg)x.MenuItemProductDetail)?.KegType);
                case "MenuItemProductDetail.Coupler":
                    return items.OrderByDescending(x => ((Keg)x.MenuItemProductDetail)?.Coupler);
                case "MenuItemProductDetail.KegSize":
                    return items.OrderByDescending(x => ((Keg)x.MenuItemProductDetail)?.KegSize);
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
