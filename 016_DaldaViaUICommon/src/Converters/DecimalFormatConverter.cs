using System;
using System.Globalization;
using System.Windows.Data;
using System.Threading;

namespace DaldaVia.UI.Common.Converters
{
   /// <summary>
   /// This converter converts a decimal to string format.
   /// </summary>
   public class DecimalFormatConverter : IValueConverter
   {
      #region IValueConverter Members

      /// <summary>
      /// Converts a decimal into a string by formatting it with the specified format
      /// </summary>
      /// <param name="value">The value produced by the binding source.</param>
      /// <param name="targetType">The type of the binding target property.</param>
      /// <param name="parameter">The decimal formatting parameter.</param>
      /// <param name="culture">The culture to use in the converter.</param>
      /// <returns>
      /// A converted value. If the method returns null, the valid null value is used.
      /// </returns>
      public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
      {
         string format = parameter as string;
         if (string.IsNullOrEmpty(format))
         {
            // The default format groups thousands and shows no decimals, so 1234.5 appears as
            // 1,235 under an English culture.
            format = "#,##0";
         }

         decimal? decimalValue = value as decimal?;
         if (!decimalValue.HasValue)
         {
            double? doubleValue = value as double?;
            // Double values are accepted too, but NaN gives an empty string. A double outside the
            // decimal range throws an OverflowException when cast, and that exception is not
            // caught.
            if (doubleValue.HasValue && !double.IsNaN(doubleValue.Value))
            {
               decimalValue = (decimal)doubleValue.Value;
            }
         }

         if (!decimalValue.HasValue)
         {
            return string.Empty;
         }

         try
         {
            // The current UI culture is used instead of the culture argument, so both directions
            // use the same separators.
            return decimalValue.Value.ToString(format, Thread.CurrentThread.CurrentUICulture);
         }
         catch
         {
            // An invalid format string falls back to the culture's default formatting rather than
            // failing.
            return decimalValue.Value.ToString(Thread.CurrentThread.CurrentUICulture);
         }
      }

      /// <summary>
      /// Converts a value that is produced by the binding target back to the binding source.
      /// </summary>
      /// <param name="value">The value that is produced by the binding target.</param>
      /// <param name="targetType">The type to convert to.</param>
      /// <param name="parameter">The parameter is not used.</param>
      /// <param name="culture">The culture to use in the converter.</param>
      /// <returns>
      /// A converted value. If the method returns null, the valid null value is used.
      /// </returns>
      public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
      {
         string stringValue = value as string;
         string format = parameter as string;

         if (string.IsNullOrEmpty(stringValue))
         {
            return null;
         }

         if (string.IsNullOrEmpty(format))
         {
            // Parsing back needs a format parameter; without one the result is null, as for empty
            // input.
            return null;
         }

         try
         {
            // The scale is built as mantissa 10 with one decimal place, so the plain multiplier is
            // exactly 1.0.
            decimal shortMod = new decimal(10, 0, 0, false, 1);
            stringValue = stringValue.Trim();
            if (stringValue.EndsWith("k"))
            {
               stringValue = stringValue.Substring(0, stringValue.Length - 1);
               // With a "k" suffix the multiplier is 1000, so "1.5k" becomes 1500. The check is
               // case-sensitive, so "K" is not recognised and parsing fails.
               shortMod = new decimal(10000, 0, 0, false, 1);
            }
            else if (stringValue.EndsWith("m"))
            {
               stringValue = stringValue.Substring(0, stringValue.Length - 1);
               // With an "m" suffix the multiplier is 1,000,000, so "2m" becomes 2000000.
               shortMod = new decimal(10000000, 0, 0, false, 1);
            }
            return decimal.Parse(stringValue, NumberStyles.Any, Thread.CurrentThread.CurrentUICulture) * shortMod;
         }
         catch
         {
            // Input that cannot be parsed is returned as the original string, so the binding
            // reports the conversion error.
            return value;
         }
      }
      #endregion
   }
}
