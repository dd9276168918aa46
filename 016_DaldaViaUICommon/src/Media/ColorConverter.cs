using System.Globalization;
using System.Windows.Media;

namespace DaldaVia.UI.Common.Media
{
    /// <summary>
    /// Converts a System.Windows.Media.Color to & from a string
    /// </summary>
    public static class ColorConverter
    {
        /// <summary>
        /// Converts a string representation of a color to a Color.
        /// </summary>
        /// <param name="value">A string which can be parsed as a color.</param>
        /// <returns>The color value.</returns>
        public static Color ConvertFromString(string value)
        {
            value = value.Replace("#", string.Empty);

            byte alpha = 255;
            byte red = 255;
            byte green = 255;
            byte blue = 255;
            int pos = 0;

            if (value.Length == 8)
            {
                alpha = byte.Parse(value.Substring(0, 2), NumberStyles.HexNumber);
                pos = 2;
            }

            red = byte.Parse(value.Substring(pos, 2), NumberStyles.HexNumber);
            green = byte.Parse(value.Substring(pos + 2, 2), NumberStyles.HexNumber);
            blue = byte.Parse(value.Substring(pos + 4, 2), NumberStyles.HexNumber);

            return Color.FromArgb(alpha, red, green, blue);
        }

        /// <summary>
        /// Converts a Color to a strings.
        /// </summary>
        /// <param name="color">The color.</param>
        /// <returns>The string format of the color.</returns>
        public static string ConvertToString(Color color)
        {
            return string.Format("#{0:X2}{1:X2}{2:X2}{3:X2}", color.A, color.R, color.G, color.B);
        }
    }
}
