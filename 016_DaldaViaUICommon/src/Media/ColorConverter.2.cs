/*
 * Converts colors to and from hex strings. ConvertFromString reads "RRGGBB" or "AARRGGBB", with or
 * without '#', and ConvertToString always writes "#AARRGGBB". Any string ConvertToString produces
 * parses back to the same color. Strings shorter than six hex digits make Substring throw
 * ArgumentOutOfRangeException, and non-hex digits make Byte.Parse throw FormatException.
 */
using System;

using System.Windows.Media;

namespace DaldaVia.UI.Common.Media
{
    public static class ColorConverter
    {
        public static Color ConvertFromString(String value)
        {
            // Removes every '#', not only a leading one, before counting the length.
            value = value.Replace("#", String.Empty);

            // Alpha stays 255 unless eight digits are given. The red, green and blue starting
            // values are always overwritten below.
            byte a = 255;
            byte r = 255;
            byte g = 255;
            byte b = 255;
            int start = 0;
            // An alpha byte is read only at exactly eight characters, and the offset then shifts
            // by 2. For "#80FF0000", a=128, r=255, g=0, b=0. For "FF8800", a=255, r=255, g=136,
            // b=0. Any other length reads just the first six characters as RGB.
            if (value.Length == 8)
            {
                a = Byte.Parse(value.Substring(0, 2), System.Globalization.NumberStyles.HexNumber);
                start = 2;
            }
            r = Byte.Parse(value.Substring(start + 0, 2), System.Globalization.NumberStyles.HexNumber);
            g = Byte.Parse(value.Substring(start + 2, 2), System.Globalization.NumberStyles.HexNumber);
            b = Byte.Parse(value.Substring(start + 4, 2), System.Globalization.NumberStyles.HexNumber);

            return Color.FromArgb(a, r, g, b);
        }

        public static String ConvertToString(Color color)
        {
            // X2 pads each channel to two uppercase digits. For example, A=255, R=255, G=0, B=0
            // gives "#FFFF0000".
            return String.Format("#{0:X2}{1:X2}{2:X2}{3:X2}", color.A, color.R, color.G, color.B);
        }
    }
}
