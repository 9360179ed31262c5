/*
 * Decides whether a status image is shown for a menu item. Taps are sorted into JustTappedKeg or
 * Keg by how long ago they were put on. Other items are sorted into BrandNewCase, SoldOutCase or
 * Bottle by their age and how much is left. The image shows when the parameter names that status,
 * or names the item's general kind.
 */
using ZalroDex.Common.Models;
using ZalroDex.LocalState;
using System;
using System.Windows;
using System.Windows.Data;

namespace ZalroDex.Converters
{
    public class StatusImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
                return Visibility.Collapsed;
            string desiredType = parameter.ToString();
            MenuItem mi = (MenuItem)value;
            string menuItemType;
            bool isKeg = mi.MenuItemDisplayDetail.ItemType == "Tap";
            if (isKeg)
            {
                var localSetting = CurrentLocalState.GetCurrentLocalState();
                int newTapFadeOutHours = localSetting.MenuSettings.NewTapFadeOutHours;
                // With NewTapFadeOutHours set to 12, a tap put on 5 hours ago is JustTappedKeg,
                // and one put on 13 hours ago is Keg.
                menuItemType = mi.DatePutOn > DateTime.UtcNow.AddHours(-1 * newTapFadeOutHours) ? "JustTappedKeg" : "Keg";
            }
            else
            {
                var bs = mi.MenuItemProductDetail as BottleSupply;
                // A product that isn't a BottleSupply counts as 0 left, so it is treated as
                // SoldOutCase.
                var percentLeft = bs == null ? 0 : bs.PercentLeft;
                // A brand-new case has to be both under 24 hours old and more than 85% full.
                if (mi.DatePutOn > DateTime.UtcNow.AddHours(-24) && percentLeft > 0.85)
                    menuItemType = "BrandNewCase";
                else if (percentLeft <= 0)
                    menuItemType = "SoldOutCase";
                else
                    menuItemType = "Bottle";
            }
            // "Keg" matches every tap and "Bottle" matches every non-tap, including brand-new and
            // sold-out cases.
            return menuItemType == desiredType || (isKeg && desiredType == "Keg") || (!isKeg && desiredType == "Bottle") ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
