/*
 * Turns a fill fraction into a brush that runs from red through yellow to green. The brush is
 * darker for lower sections of the keg graphic, and its lightness is then scaled by the local
 * state's KegLevelBrightness.
 */
using System;
using System.Windows.Data;
using System.Windows.Media;
using ZalroDex.LocalState;
using ZalroDex.Utility;

namespace ZalroDex.Converters
{
    public class KegLeftColorConverter : IValueConverter
    {
        private CurrentLocalState _currentLocalState;

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            _currentLocalState = CurrentLocalState.GetCurrentLocalState();
            if (value == null)
                return new SolidColorBrush(Colors.Transparent);
            int r, g, b;
            var bucket = 0;
            // Each lower section subtracts more from all channels. Any parameter other than the
            // three names keeps the offset at 0.
            switch (parameter.ToString())
            {
                case "Top":
                    {
                        bucket = 0;
                        break;
                    }
                case "Middle":
                    {
                        bucket = -20;
                        break;
                    }
                case "Bottom":
                    {
                        bucket = -40;
                        break;
                    }
            }
            // The value must be a boxed double, and anything above 1 is treated as full.
            var val = Math.Min(1.0, (double)value);
            // Red falls as the level rises. At 0.25, red clamps to 255 and green is 511 × 0.25 =
            // 127.75, which truncates to 127. At 0.5, both channels reach 255, giving yellow.
            r = (byte)Math.Max(0, Math.Min(255, 511.0 * (1.0 - val) + bucket));
            g = (byte)Math.Max(0, Math.Min(255, 511.0 * val + bucket));
            // Blue is 40 for Top, 20 for Middle and 0 for Bottom.
            b = (byte)(40 + bucket);

            //Darker lighting

            var kegLevelBrightness = _currentLocalState.KegLevelBrightness;
            var (h, s, l) = ColorCreator.RgbToHsl((byte)r, (byte)g, (byte)b);
            // Only the lightness is scaled, so the hue and saturation of the level color are kept.
            l *= kegLevelBrightness;
            var rgb = ColorCreator.HslToRgb(h, s, l);
            r = rgb.Item1; g = rgb.Item2; b = rgb.Item3;

            return new SolidColorBrush(Color.FromRgb((byte)r, (byte)g, (byte)b));
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
