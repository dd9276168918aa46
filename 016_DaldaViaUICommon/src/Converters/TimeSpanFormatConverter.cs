using System;
using System.Windows.Data;
using System.Threading;

namespace DaldaVia.UI.Common.Converters
{
   /// <summary>
   /// This converter converts a TimeSpan to a formatted string and back.
   /// </summary>
   public class TimeSpanFormatConverter : IValueConverter
   {
      #region IValueConverter Members

      /// <summary>
      /// Converts a TimeSpan into a string by formatting it with the specified format
      /// </summary>
      /// <param name="value">The value produced by the binding source.</param>
      /// <param name="targetType">The type of the binding target property.</param>
      /// <param name="parameter">TimeSpan formatting parameter.</param>
      /// <param name="culture">The culture to use in the converter.</param>
      /// <returns>
      /// A converted value. If the method returns null, the valid null value is used.
      /// </returns>
      public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
      {
         // Only a TimeSpan yields a value here; any other type, including null, ends in an empty
         // string before the format is checked.
         TimeSpan? ts = value as TimeSpan?;
         string expression = parameter as string;

         if (!ts.HasValue)
         {
            return string.Empty;
         }

         if (expression == null)
         {
            throw new ArgumentException("The provided parameter is not of type string.", "parameter");
         }

         try
         {
            // do not return days for timespans less than 24 hours
            if (ts.Value.TotalHours < 0)
            {
               // A negative span keeps only its hours, minutes, seconds and milliseconds, so
               // -1.02:30 becomes -02:30 and the day part is dropped.
               ts = new TimeSpan(0, ts.Value.Hours, ts.Value.Minutes, ts.Value.Seconds, ts.Value.Milliseconds);
               // DateTime cannot hold negative ticks, so the span is made positive and the sign is
               // added back as a prefix.
               ts = new TimeSpan(ts.Value.Ticks * -1);
               return "-" + new DateTime(ts.Value.Ticks).ToString(expression, Thread.CurrentThread.CurrentUICulture.DateTimeFormat);
            }

            // The whole days are removed so that the formatted time of day shows only the part
            // below 24 hours, e.g. 1.02:30 formats as 02:30.
            ts = ts.Value.Subtract(new TimeSpan(ts.Value.Days, 0, 0, 0));
            return new DateTime(ts.Value.Ticks).ToString(expression, Thread.CurrentThread.CurrentUICulture.DateTimeFormat);
         }
         catch
         {
            // Any formatting failure, such as a bad format string, is reported with the original
            // value.
            throw new InvalidOperationException(string.Format("The TimeSpan object {0} could not be formatted into the specified format.", value.ToString()));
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

         try
         {
            // The first attempt reads the input as a date/time and keeps only its time of day, so
            // "14:30" gives 14:30 and any date part is ignored.
            var ts = DateTime.Parse(stringValue).TimeOfDay;
            if (ts.TotalHours < 0)
            {
               ts = ts.Duration();
            }
            if (ts.TotalDays >= 1)
            {

               ts = ts.Subtract(new TimeSpan(ts.Days, 0, 0, 0));
            }
            return ts;
         }
         catch
         {
            // The fallback parsing runs only when a format parameter is given, even though the
            // format itself is never applied.
            if (stringValue != null && format != null)
            {

               // normalize string
               // "000" -> "00:00"
               // "0000" -> "00:00"
               if (!stringValue.Contains(":"))
               {
                  if (stringValue.Length == 3)
                  {
                     // Three digits are read as h:mm and padded to hh:mm, so "930" becomes
                     // "09:30".
                     stringValue = "0" + stringValue.Substring(0, 1) + ":" + stringValue.Substring(1, 2);
                  }
                  else if (stringValue.Length == 4)
                  {
                     // Four digits are read as hh:mm, so "0930" becomes "09:30".
                     stringValue = stringValue.Substring(0, 2) + ":" + stringValue.Substring(2, 2);
                  }
               }


               // Only exactly five characters (hh:mm) or eight characters (hh:mm:ss) are tried as
               // TimeSpan text.
               if (stringValue.Length == 5)
               {
                  // hh:mm
                  try
                  {
                     var ts = TimeSpan.Parse(stringValue);
                     if (ts.TotalHours < 0)
                     {
                        ts = ts.Duration();
                     }
                     if (ts.TotalDays >= 1)
                     {

                        // Whole days are dropped here as well, so the result always stays below 24
                        // hours.
                        ts = ts.Subtract(new TimeSpan(ts.Days, 0, 0, 0));
                     }

                     return ts;
                  }
                  catch
                  {
                  }
               }
               if (stringValue.Length == 8)
               {
                  // hh:mm:ss
                  try
                  {
                     var ts = TimeSpan.Parse(stringValue);
                     if (ts.TotalHours < 0)
                     {
                        ts = ts.Duration();
                     }
                     if (ts.TotalDays >= 1)
                     {

                        ts = ts.Subtract(new TimeSpan(ts.Days, 0, 0, 0));
                     }

                     return ts;
                  }
                  catch
                  {
                  }
               }
            }
         }

         // If nothing could be parsed, the unchanged string goes back to the binding, where it
         // fails to convert.
         return stringValue;
      }

      #endregion
   }
}
