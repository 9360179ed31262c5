/*
 * Runs the same test as PriceSizeExistsConverter, checking the event prices while event pricing is
 * active and the regular prices otherwise, but returns Visible when a price with the parameter's
 * id exists and Collapsed when it does not.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using ZalroDex.Common.Models;

namespace ZalroDex.Converters
{
    [ValueConversion(typeof (MenuItemProductDetail), typeof (bool))]
    public class PriceSizeExistsVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // With no parameter, the id stays empty, so only a price whose Id is empty counts as
            // present.
            string priceItemId = string.Empty;

            if (parameter != null)
                priceItemId = parameter.ToString();

            try
            {
                var menuItemProductDetail = (MenuItemProductDetail)value;
                var prices = menuItemProductDetail.EventPricesActive ? menuItemProductDetail.EventPrices : menuItemProductDetail.Prices;

                return prices.Any(fp => fp.Id == priceItemId) ? Visibility.Visible : Visibility.Collapsed;
            }
            catch (Exception)
            {
                // A null value, a value of another type or a null price list all give Collapsed,
                // so the element is hidden.
                return Visibility.Collapsed;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
