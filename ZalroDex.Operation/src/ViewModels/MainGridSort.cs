using System;
using System.Collections.Generic;
using System.Linq;
using ZalroDex.Common.Models;

namespace ZalroDex.Operation.ViewModels
{
    /// <summary>
    /// The order of the main window's tap, keg queue and bottle grids. The columns that the grid
    /// cannot sort by itself (MainWindow.Grids_OnSorting) are sorted ascending here, items without
    /// the value last; any other column, or the state "None", gives the grid's own default order.
    /// </summary>
    public static class MainGridSort
    {
        /// <summary>
        /// The grids' names in MainWindow.xaml, with their default order.
        /// </summary>
        public const string TapGrid = "TapGrid";
        public const string KegQueueGrid = "KegQueueGrid";
        public const string BottleGrid = "BottleGrid";
        public const string BottleQueueGrid = "BottleQueueGrid";

        public static IEnumerable<MenuItem> Sort(string gridName, IEnumerable<MenuItem> items, string columnUniqueName, string sortState)
        {
            if (items == null)
            {
                return null;
            }

            var key = ColumnValue(columnUniqueName);
            if (key != null && sortState == "Ascending")
            {
                return items.OrderBy(mi => key(mi) == null).ThenBy(key, Comparer<object>.Default).ToList();
            }

            return DefaultOrder(gridName, items);
        }

        /// <summary>
        /// Taps in their display order, queued kegs oldest first, bottles by name.
        /// </summary>
        public static IEnumerable<MenuItem> DefaultOrder(string gridName, IEnumerable<MenuItem> items)
        {
            switch (gridName)
            {
                case TapGrid:
                    return items.OrderBy(mi => mi.MenuItemDisplayDetail?.DisplayOrder ?? int.MaxValue).ToList();
                case KegQueueGrid:
                    return items.OrderBy(mi => mi.DatePutOn).ToList();
                default:
                    return items.OrderBy(mi => mi.MenuItemProductDetail?.FullBeverageName).ToList();
            }
        }

        private static Func<MenuItem, object> ColumnValue(string columnUniqueName)
        {
            switch (columnUniqueName)
            {
                case "MenuItemProductDetail.Beverage.Abv":
                    return mi => mi.MenuItemProductDetail?.Beverage?.Abv;
                case "MenuItemProductDetail.KegType":
                    return mi => (mi.MenuItemProductDetail as Keg)?.KegType;
                case "MenuItemProductDetail.Coupler":
                    return mi => (mi.MenuItemProductDetail as Keg)?.Coupler;
                case "MenuItemProductDetail.KegSize":
                    return mi => (mi.MenuItemProductDetail as Keg)?.KegSize;
                case "MenuItemProductDetail.PercentFull":
                    return mi => mi.MenuItemProductDetail?.PercentFull;
                case "MenuItemProductDetail.EstimatedOzLeft":
                    return mi => (mi.MenuItemProductDetail as Keg)?.EstimatedOzLeft;
                case "MenuItemProductDetail.EstimatedKegLeftDuration":
                    return mi => (mi.MenuItemProductDetail as Keg)?.EstimatedKegLeftDuration;
                case "MenuItemProductDetail.Inventory":
                    return mi => (mi.MenuItemProductDetail as BottleSupply)?.Inventory;
                case "MenuItemProductDetail.ContainerType":
                    return mi => (mi.MenuItemProductDetail as BottleSupply)?.ContainerType;
                default:
                    return null;
            }
        }
    }
}
