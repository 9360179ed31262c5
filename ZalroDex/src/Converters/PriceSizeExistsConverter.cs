/*
 * Reports whether a menu item's product detail has a price with the id given as the parameter.
 * While event pricing is active, it checks the event prices instead of the regular ones.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using ZalroDex.Common.Models;

namespace ZalroDex.Converters
{
    [ValueConversion(typeof(MenuItemProductDetail), typeof(bool))]
    public class PriceSizeExistsConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // With no parameter, the id stays empty, so only a price whose Id is empty can match.
            string priceItemId = string.Empty;

            if (parameter != null)
                priceItemId = parameter.ToString();

            // Any failure gives false: a null value, a value of another type, or a null price
            // list.
            try
            {
                var menuItemProductDetail = (MenuItemProductDetail) value;
                var prices = menuItemProductDetail.EventPricesActive ? menuItemProductDetail.EventPrices : menuItemProductDetail.Prices;

                return prices.Any(fp => fp.Id == priceItemId);
            }
            catch (Exception)
            {
                return false;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
