/*
 * Customizes column sorting for a RadGridView of MenuItem rows. Grids_OnSorting sorts seven keg
 * and beverage columns itself: it orders the current items source with one of the two public
 * helpers, sets the result as the new source and cancels the grid's own sort. Other columns keep
 * the grid's sort, except that clicking a column already sorted either way resets it to unsorted.
 * Errors raised in the handler are logged and rethrown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using ZalroDex.Common.Models;
using log4net;
using Telerik.Windows.Controls;

namespace ZalroDex.Operation.Views;

public partial class EventAssociatedBeveragesWindow
{
    private static readonly ILog Log = LogManager.GetLogger(typeof(EventAssociatedBeveragesWindow));

    public EventAssociatedBeveragesWindow()
    {
        // Reads log4net settings from a file path relative to the current working directory, and
        // does so again each time this window is built.
        log4net.Config.XmlConfigurator.Configure(new FileInfo("ZalroDex.Operation.exe.log4net"));
        InitializeComponent();
    }


    private void Grids_OnSorting(object sender, GridViewSortingEventArgs e)
    {
        try
        {
            // Columns outside the custom set return without cancelling, so the grid sorts them
            // using the state set here.
            if ((e.Column.UniqueName != "MenuItemProductDetail.Beverage.Abv") &&
                (e.Column.UniqueName != "MenuItemProductDetail.KegType") &&
                (e.Column.UniqueName != "MenuItemProductDetail.Coupler") &&
                (e.Column.UniqueName != "MenuItemProductDetail.KegSize") &&
                (e.Column.UniqueName != "MenuItemProductDetail.PercentFull") &&
                (e.Column.UniqueName != "MenuItemProductDetail.EstimatedOzLeft") &&
                (e.Column.UniqueName != "MenuItemProductDetail.EstimatedKegLeftDuration"))
            {
                if (e.OldSortingState == SortingState.Ascending || e.OldSortingState == SortingState.Descending)
                {
                    {
                        e.NewSortingState = SortingState.None;
                    }
                }

                return;
            }


            // Without a MenuItem sequence the helpers cannot run, so the click is cancelled and
            // the column keeps its state.
            if (e.DataControl.ItemsSource is not IEnumerable<MenuItem> items)
            {
                e.Cancel = true;
                return;
            }


            // As in PutKegOnWindow, the header shows the order the rows are put in.
            if (e.OldSortingState == SortingState.None || e.OldSortingState == SortingState.Descending)
            {
                {
                    // Custom columns only alternate between ascending and descending, because
                    // unsorted and descending both move to ascending.
                    e.NewSortingState = SortingState.Ascending;
                    // The helpers return deferred LINQ queries, so the key selectors, including
                    // the Keg casts, run when the grid enumerates the new source, outside this try
                    // block.
                    items = SortAscendingByColumnUniqueName(e.Column.UniqueName, items);
                }
            }
            else if (e.OldSortingState == SortingState.Ascending)
            {
                {
                    e.NewSortingState = SortingState.Descending;
                    items = SortDescendingByColumnUniqueName(e.Column.UniqueName, items);
                }
            }

            // Removes any sort descriptor left on the grid so it does not reorder the list
            // assigned next.
            e.DataControl.SortDescriptors.Clear();

            //rearange the items source in the RadGridView by using the new list
            e.DataControl.ItemsSource = items;


            //don't let the RadGridView sort the data, since it does not manipulate the array,
            //but creates a view that is without the knowledge of your new reordered list

            e.Cancel = true;
        }
        catch (Exception exception)
        {
            Log.Error("Error Performing Custom Sort on Event Associated Beverage Window", exception);
            // Rethrows the original exception so the failure still propagates after it is logged.
            throw;
        }
    }

    /// <summary>
    /// Puts missing values last by replacing a null key with a maximum value or "zz"; for example,
    /// Abv 5.2, null, 4.0 sorts to 4.0, 5.2, null. Any other name returns the sequence unchanged.
    /// </summary>
    public IEnumerable<MenuItem> SortAscendingByColumnUniqueName(string name, IEnumerable<MenuItem> items)
    {
        switch (name)
        {
            case "MenuItemProductDetail.Beverage.Abv":
                return items.OrderBy(x => x.MenuItemProductDetail?.Beverage?.Abv ?? double.MaxValue);

            case "MenuItemProductDetail.KegType":
                // The cast to Keg throws for a product detail of another type, while a null detail
                // gives a null key.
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
    /// Keeps nullable keys with no fallback; the default comparer ranks null lowest, so descending
    /// order also puts missing values last, for example 5.2, 4.0, null.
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
