/*
 * Chooses a tap colour resource for a menu item from the application's first merged resource
 * dictionary, using "DefaultTapColor" when no more specific key exists. Beverage category
 * overrides keg type or beverage type whenever a key for it is present.
 */
using ZalroDex.Common.Models;
using System;
using System.Globalization;
using System.Linq;
using System.Security.Policy;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace ZalroDex.Converters
{
    public class TapColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
                return new SolidColorBrush(Colors.Transparent);

            // Relies on the tap colour keys being in the first merged dictionary; other
            // dictionaries are not searched.
            var dictionary = Application.Current.Resources.MergedDictionaries[0];
            var colorKey = "DefaultTapColor";

            // A non-MenuItem value makes the cast throw.
            var menuItem = (MenuItem)value;
            if (menuItem != null && menuItem.MenuItemProductDetail != null)
            {
                var beverageType = menuItem.MenuItemProductDetail.BeverageType;
                var beverageCategory = menuItem.MenuItemProductDetail.BeverageCategory ?? "";
                var kegType = "";

                // If it is a keg, search for a color corresponding to the keg type first
                if (menuItem.MenuItemProductDetail is Keg)
                {
                    kegType = ((Keg)menuItem.MenuItemProductDetail).KegType;
                }
                // Keg type keys apply only to beer kegs whose type is not "CO2". Example: a beer
                // keg of type "Cask" uses "CaskTapColor" if it exists, and otherwise
                // "BeerTapColor".
                if (kegType != "CO2" && beverageType == "Beer" && dictionary.Contains(kegType + "TapColor"))
                {
                    colorKey = kegType + "TapColor";
                }
                // Check for Style color, then Beverage or Type
                else if (dictionary.Contains(beverageType + "TapColor"))
                {
                    colorKey = beverageType + "TapColor";
                }

                // Checked after the type keys, so a matching category key, such as
                // "StoutTapColor", replaces whichever key was chosen above.
                if (dictionary.Contains(beverageCategory + "TapColor"))
                {
                    colorKey = beverageCategory + "TapColor";
                }
            }

            // The ResourceDictionary indexer returns null for a key it lacks.
            return dictionary[colorKey];
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
