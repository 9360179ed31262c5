using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;
using ZalroDex.LocalState;
using ZalroDex.Utility;

namespace ZalroDex.Converters
{
    public class BottlesLeftColorConverter : IValueConverter
    {
        private CurrentLocalState _currentLocalState;

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            _currentLocalState = CurrentLocalState.GetCurrentLocalState();

            // A null count gives a transparent brush, so no colour is shown.
            if (value == null)
                return new SolidColorBrush(Colors.Transparent);

            double upperBottleLimit = 24;

            // The parameter must be a boxed double, as must the bound value; any other type makes
            // the cast throw.
            if(parameter!= null)
                upperBottleLimit = (double)parameter;

            // Worked example with the default limit: 6 bottles gives ratio 0.25, so red is 511 ×
            // 0.75 clamped to 255 and green is 127; 24 or more caps the ratio at 1, giving red 0
            // and green 255.
            double ratio = Math.Min(1, (double) value/upperBottleLimit);

            byte r = (byte)Math.Max(0, Math.Min(255, 511 * (1-ratio)));
            byte g = (byte)Math.Max(0, Math.Min(255, 511 * (ratio)));
            byte b = 40;

            double luminance = _currentLocalState.KegLevelBrightness;
            var hsl = ColorCreator.RgbToHsl(r, g, b);
            var h = hsl.Item1;
            var s = hsl.Item2;
            var l = hsl.Item3;

            // Only lightness is scaled, so hue and saturation stay; a brightness of 1 keeps the
            // colour and 0 gives black.
            l *= luminance;

            var rgb = ColorCreator.HslToRgb(h, s, l);

            r = rgb.Item1;
            g = rgb.Item2;
            b = rgb.Item3;
 
            return new SolidColorBrush(Color.FromRgb(r, g, b));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
