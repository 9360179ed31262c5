/*
 * Builds the list of prices to show for a menu item's product detail. It uses event prices while
 * they are active and keeps only prices marked for the menu whose Id passes the keg or bottle
 * filter. Each kept price is copied into a new ItemPrice with calories worked out and, if the
 * store says so, the price with sales tax added. The result is sorted by size; null input or any
 * exception while building it gives null.
 */
using System;
using System.Linq;
using System.Windows.Data;
using ZalroDex.Common.Models;
using ZalroDex.LocalState;

namespace ZalroDex.Converters
{
    public class PriceFilterConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var includeSalesTax = false;
            double salesTax = 0;
            if (value == null)
                return null;
            var selectionMethod = parameter == null ? null : parameter.ToString();
            CurrentLocalState localState = CurrentLocalState.GetCurrentLocalState();
            var sl = localState.StoreLocation;
            if( sl != null)
            {
                includeSalesTax = sl.IncludeSalesTaxWithDisplayedPrice;
                // This turns the SalesTax percentage into a multiplier. For example, 8.25 becomes
                // 1.0825, so a 5.00 price becomes 5.4125, which rounds to 5.41.
                salesTax = (sl.SalesTax / 100) + 1;
            }
            try
            {
                MenuItemProductDetail mipd = (MenuItemProductDetail)value;
                // Keg details use PriceIdFilter and all others use BottlePriceIdFilter. An empty
                // filter lets every Id through; otherwise the filter is a comma-separated list of
                // exact Ids.
                var priceIdFilter = mipd is Keg ? localState.MenuSettings.PriceIdFilter : localState.MenuSettings.BottlePriceIdFilter;
                 
                    // The query is lazy, so the filtering and copying run each time the binding
                    // enumerates the result.
                    var prices = (mipd.EventPricesActive ? mipd.EventPrices : mipd.Prices)
                        .Where(ip => ip.DisplayOnMenu && (string.IsNullOrEmpty(priceIdFilter) || priceIdFilter.Split(',').Contains(ip.Id)))
                        .Select(ip => new ItemPrice()
                        {
                            Size = ip.Size,
                            DisplayName = ip.DisplayName,
                            DisplayOnMenu = ip.DisplayOnMenu,
                            EmployeePrice = ip.EmployeePrice,
                            Glassware = ip.Glassware,
                            PosModifier = ip.PosModifier,
                            UPCCode = ip.UPCCode,
                            Calories = ip.DisplaySize * mipd.Beverage.CaloriesPerOz.GetValueOrDefault(),
                            Price = includeSalesTax && ip.Price.HasValue ? Math.Round(ip.Price.Value * salesTax, 2, MidpointRounding.AwayFromZero) : ip.Price //EventPrices defaults to Prices if no event prices are set, include tax if that's the setting.
                        });
                // Any parameter other than "SmallToLarge", including none, lists the largest size
                // first.
                return selectionMethod != "SmallToLarge" ? prices.OrderByDescending(ip => ip.Size) : prices.OrderBy(ip => ip.Size);
            }
            catch (Exception)
            {
                return null;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

       
    }
}
