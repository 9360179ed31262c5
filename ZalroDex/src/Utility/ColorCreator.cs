using System;
using System.Windows.Media;

namespace ZalroDex.Utility
{
    /// <summary>
    /// Converts a number into a color
    /// </summary>
    public static class ColorCreator
    {
        /// <summary>
        /// Generates the color.
        /// </summary>
        /// <param name="input">The input.</param>
        /// <returns></returns>
        public static Color GenerateColor(int input)
        {
            // Reinterpreting as uint keeps the bit pattern, so negative ints still give a high
            // alpha byte instead of a negative quotient.
            var unsignedInput = (uint)input;
            // Convert to Hexidecimal 65538 = 00 01 00 02
            // Take the remainder of 65538 / 16777216
            long remainder3;
            // Splits the 32-bit value into bytes from the top down: alpha, red, green, blue. For
            // example, 65538 (0x00010002) gives A=0, R=1, G=0, B=2.
            var first = (byte)Math.DivRem(unsignedInput, (long)Math.Pow(2, 24), out remainder3);
            long remainder2;
            var second = (byte)Math.DivRem(remainder3, (long)Math.Pow(2, 16), out remainder2);
            long remainder1;
            var third = (byte)Math.DivRem(remainder2, (long)Math.Pow(2, 8), out remainder1);
            var fourth = (byte)(remainder1 % (long)Math.Pow(2, 8));

            // Return
            return Color.FromArgb(first, second, third, fourth);
        }

        /// <summary>
        /// Converts a packed RGB value to an RGB Bradient
        /// </summary>
        /// <param name="input">
        ///     The packed RGB value.  Note that's this long because we want to treat it as a uint
        /// </param>
        /// <param name="lighter">
        ///     Whether or not we should create the lighter color.  
        ///     If not then create a darker color (the gradient fade color)
        /// </param>
        /// <returns>The corresponding Color</returns>
        public static Color GenerateBeverageColor(long input, bool lighter)
        {
            // The alpha value is never used below; both branches return an opaque colour from
            // FromRgb.
            var alpha = (byte)(lighter ? 190 : 100);
            long remainder2;
            // The input is treated as packed 0xRRGGBB. For example, 0x336699 gives R=0x33, G=0x66,
            // B=0x99. The byte cast keeps only the low 8 bits of a larger quotient.
            var first = (byte)Math.DivRem(input, (long)Math.Pow(2, 16), out remainder2);
            long remainder1;
            var second = (byte)Math.DivRem(remainder2, (long)Math.Pow(2, 8), out remainder1);
            var third = (byte)(remainder1 % 256);

            // For light colors, return the RGB values, but for dark colors darken the colors by an 
            // arbitratry amount.  Using a set alpha (the 3rd parameter) would probably be cleaner
            // but doesn't actually change the colors the same way darkening does, especially in very
            // light colors
            if (lighter) return Color.FromRgb(first, second, third);

            var hsl = RgbToHsl(first, second, third);
            double h = hsl.Item1, s = hsl.Item2; var l = hsl.Item3;
            // RgbToHsl returns l between 0 and 1, so the 95 is scaled from the 0 to 255 range
            // before it is subtracted.
            l = Math.Max(l - 95 / 255.0, 0);    // Decrease lumens by 95
            var rgb = HslToRgb(h, s, l);
            first = rgb.Item1;
            second = rgb.Item2;
            third = rgb.Item3;
            return Color.FromRgb(first, second, third);
        }

        /// <summary>
        /// Converts a RGB Color Space to a HSL Color Space
        /// </summary>
        /// <param name="r">Red Value</param>
        /// <param name="g">Green Value</param>
        /// <param name="b">Blue Value</param>
        /// <returns>A Hue, Saturation and Luminance value (each between 0 and 1)</returns>
        public static Tuple<double, double, double> RgbToHsl(byte r, byte g, byte b)
        {
            var rd = r / 255.0;
            var gd = g / 255.0;
            var bd = b / 255.0;
            var max = Math.Max(rd, Math.Max(gd, bd));
            var min = Math.Min(rd, Math.Min(gd, bd));
            double h, s;
            var l = (max + min) / 2;

            // Exact equality is used because max and min come from the same three divided values,
            // so a grey input compares exactly equal.
            if (max.Equals(min))
            {
                h = s = 0; // achromatic
            }
            else
            {
                var d = max - min;
                // For example, pure red (1,0,0) gives l=0.5 and d=1, so s = 1/(1+0) = 1.
                s = l > 0.5 ? d / (2 - max - min) : d / (max + min);
                if (max.Equals(rd))
                {
                    // Adding 6 when green is below blue keeps hue non-negative before it is scaled
                    // into the range 0 to 1 by the division by 6.
                    h = (gd - bd) / d + (gd < bd ? 6 : 0);
                }
                else if (max.Equals(gd))
                {
                    h = (bd - rd) / d + 2;
                }
                else
                {
                    h = (rd - gd) / d + 4;
                }

                h /= 6;
            }

            return new Tuple<double, double, double>(h, s, l);
        }

        /// <summary>
        /// Converts a HSL Color Space to an RGB
        /// </summary>
        /// <param name="h">Hue</param>
        /// <param name="s">Saturation</param>
        /// <param name="l">Luminence</param>
        /// <returns>The corresponding RGB Value</returns>
        public static Tuple<byte, byte, byte> HslToRgb(double h, double s, double l)
        {
            double r, g, b;

            if (s.Equals(0))
            {
                r = g = b = l; // achromatic
            }
            else
            {
                var q = l < 0.5 ? l * (1 + s) : l + s - l * s;
                var p = 2 * l - q;

                r = Hue2rgb(p, q, h + 1.0 / 3.0);
                g = Hue2rgb(p, q, h);
                b = Hue2rgb(p, q, h - 1.0 / 3.0);
            }

            // The byte casts assume r, g and b stay within 0 to 1. A larger l, as passed by
            // GenerateBeverageColor's input, would wrap around.
            return new Tuple<byte, byte, byte>((byte)Math.Round(r * 255), (byte)Math.Round(g * 255),
                (byte)Math.Round(b * 255));
        }

        /// <summary>
        /// Hues to RGB.  Used to convert HSL to RGB Color Space.
        /// </summary>
        /// <param name="p">P Color Component</param>
        /// <param name="q">Q Color Component</param>
        /// <param name="t">T Color Component</param>
        /// <returns>Corresponding RGB Value</returns>
        private static double Hue2rgb(double p, double q, double t)
        {
            // Wraps t back into 0 to 1, because the callers pass h plus or minus 1/3.
            if (t < 0) t++;
            if (t > 1) t--;
            if (t < 1.0 / 6) return p + (q - p) * 6 * t;
            if (t < 1.0 / 2) return q;
            if (t < 2.0 / 3) return p + (q - p) * (2.0 / 3 - t) * 6;
            return p;
        }

        /// <summary>
        /// RGBs to gray.
        /// </summary>
        /// <param name="input">The input.</param>
        /// <returns></returns>
        public static double RGBToGray(long input)
        {
            long remainder;
            var first = (byte)Math.DivRem(input, (long)Math.Pow(2, 16), out remainder);
            var second = (byte)Math.DivRem(remainder, (long)Math.Pow(2, 8), out remainder);
            var third = (byte)(remainder % (long)Math.Pow(2, 8));

            // These are the standard luma weights for red, green and blue. For example, white
            // (0xFFFFFF) gives 255.
            return 0.299 * first + 0.587 * second + 0.114 * third;
        }
    }
}
