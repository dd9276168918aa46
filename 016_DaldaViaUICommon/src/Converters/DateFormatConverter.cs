using System;
using System.Windows.Data;
using System.Threading;

namespace DaldaVia.UI.Common.Converters
{
   /// <summary>
   /// This converter converts a DateTime to string format.
   /// </summary>
   public class DateFormatConverter : IValueConverter
   {
      #region IValueConverter Members

      /// <summary>
      /// Converts a DateTime into a string by formatting it with the specified format
      /// </summary>
      /// <param name="value">The value produced by the binding source.</param>
      /// <param name="targetType">The type of the binding target property.</param>
      /// <param name="parameter">The DateFormat formatting parameter.</param>
      /// <param name="culture">The culture to use in the converter.</param>
      /// <returns>
      /// A converted value. If the method returns null, the valid null value is used.
      /// </returns>
      public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
      {
         DateTime? date = value as DateTime?;
         string format = parameter as string;

         if (!date.HasValue)
         {
            return string.Empty;
         }

         if (string.IsNullOrEmpty(format))
         {
            // Without a format, the short date pattern of the UI culture is used.
            format = "d";
         }

         try
         {
            return date.Value.ToString(format, Thread.CurrentThread.CurrentUICulture);
         }
         catch
         {
            throw new InvalidOperationException("The DateTime object could not be formatted into the specified format.");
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

         if (stringValue == null)
         {
            // Input that is not a string, or that has no format parameter, is returned unchanged.
            return value;
         }

         if (format == null)
         {
            return value;
         }
         try
         {
            // The parameter is only required to be present; parsing ignores it and uses the
            // culture's usual patterns.
            return DateTime.Parse(stringValue, Thread.CurrentThread.CurrentUICulture);
         }
         catch
         {
            // Text that cannot be parsed is returned unchanged, so the binding reports a
            // conversion error.
            return value;
         }
      }
      #endregion
   }
}
