using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace DaldaVia.UI.Modules.Administration.LocalizationGrid
{
    /// <summary>
    /// Class used to convert booleans to fontstyles
    /// </summary>
    public class FontFamilyConverter : IValueConverter
    {
        /// <summary>
        /// Gets or sets the <see cref="System.Windows.FontStyle"/> to use for positive boolean values.
        /// </summary>
        public FontStyle TrueFontFamily { get; set; }

        /// <summary>
        /// Gets or sets the <see cref="System.Windows.FontStyle"/> to use for negative boolean values.
        /// </summary>
        public FontStyle FalseFontFamily { get; set; }

        /// <summary>
        /// Converts a value. 
        /// </summary>
        /// <returns>
        /// A converted value. If the method returns null, the valid null value is used.
        /// </returns>
        /// <param name="value">The value produced by the binding source.</param><param name="targetType">The type of the binding target property.</param><param name="parameter">The converter parameter to use.</param><param name="culture">The culture to use in the converter.</param>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only a boxed true gives TrueFontFamily; false, null and any non-boolean value give
            // FalseFontFamily.
            if (value is bool? && ((bool?)value).Value)
            {
                return this.TrueFontFamily;
            }

            return this.FalseFontFamily;
        }

        /// <summary>
        /// Converting back is not supported.
        /// </summary>
        /// <param name="value">The value that is produced by the binding target.</param><param name="targetType">The type to convert to.</param><param name="parameter">The converter parameter to use.</param><param name="culture">The culture to use in the converter.</param>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The converter is one-way only; a TwoWay binding that writes back will throw here.
            throw new NotSupportedException();
        }
    }
}
