/*
 * Formats the time-of-day part of a TimeSpan with a DateTime format string, and parses typed text
 * back into a TimeSpan under one day. Both directions use the current UI culture rather than the
 * binding's culture argument. Convert drops whole days and writes negative spans with a leading
 * minus. ConvertBack accepts DateTime text, colon-separated times and short digit-only entries,
 * and returns the text itself when none of these parse.
 */
using System;
using System.Windows.Data;
using DaldaVia.UI.Common.Properties;
using System.Globalization;
using System.Threading;

namespace DaldaVia.UI.Common.Converters
{
    public class TimePartTimeSpanFormatConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType,
            object parameter, CultureInfo culture)
        {
            TimeSpan? ts = value as TimeSpan?;
            string format = parameter as string;

            // A value that is not a TimeSpan shows as empty text; a missing format string is an
            // error.
            if (!ts.HasValue)
            {
                return string.Empty;
            }
            if (format == null)
            {
                throw new ArgumentException("The provided parameter is not of type string.", "parameter");
            }

            try
            {
                if (ts.Value.TotalHours >= 0)
                {
                    // Whole days are removed so that only the time of day is formatted. For
                    // example, 1.02:30:00 with "HH:mm" gives "02:30".
                    ts = ts.Value.Subtract(new TimeSpan(ts.Value.Days, 0, 0, 0));
                    DateTime tempDate = DateTime.MinValue;
                    tempDate = tempDate.Add(ts.Value);
                    return tempDate.ToString(format, Thread.CurrentThread.CurrentUICulture.DateTimeFormat);
                }
                else
                {
                    // For a negative span, the components are all negative and the days are
                    // dropped. The span is then negated to a positive time and prefixed with "-".
                    // For example, -01:15 with "HH:mm" gives "-01:15".
                    ts = new TimeSpan(0, ts.Value.Hours, ts.Value.Minutes, ts.Value.Seconds, ts.Value.Milliseconds);
                    ts = new TimeSpan(ts.Value.Ticks * -1);
                    return "-" + DateTime.MinValue.Add(ts.Value).ToString(format, Thread.CurrentThread.CurrentUICulture.DateTimeFormat);
                }
            }
            catch
            {
                // Any formatting failure, such as an invalid format string, is reported as
                // InvalidOperationException.
                throw new InvalidOperationException(string.Format("The TimeSpan object {0} could not be formatted into the specified format.", value.ToString()));
            }

        }

        public object ConvertBack(object value, Type targetType,
            object parameter, CultureInfo culture)
        {
            string converted = value as string;
            string format = parameter as string;

            if (string.IsNullOrEmpty(converted))
            {
                return null;
            }

            DateTime date;
            // Text that parses as a DateTime in the current culture contributes only its time of
            // day, which is already within one day.
            if (DateTime.TryParse(converted, out date))
            {
                TimeSpan span = date.TimeOfDay;
                if (span.TotalHours < 0)
                    span = span.Duration();
                if (span.TotalDays >= 1)
                    span = span.Subtract(new TimeSpan(span.Days, 0, 0, 0));
                return span;
            }

            // Fallback parsing requires a format parameter, although the format itself is not used
            // to parse.
            if (converted != null && format != null)
            {
                if (!converted.Contains(":"))
                {
                    // Digit-only entries are widened into h:mm or hh:mm: "9" becomes "900" and
                    // then "9:00", "12" becomes "12:00", "930" becomes "9:30", and "1230" becomes
                    // "12:30".
                    if (converted.Length <= 2)
                    {
                        converted = converted + "00";
                    }
                    if (converted.Length == 3)
                    {
                        converted = converted.Substring(0, 1) + ":" + converted.Substring(1, 2);
                    }
                    else if (converted.Length == 4)
                    {
                        converted = converted.Substring(0, 2) + ":" + converted.Substring(2, 2);
                    }
                }

                try
                {
                    TimeSpan span = TimeSpan.Parse(converted);
                    // Negative spans become positive, and whole days are removed. For example,
                    // "1.02:00" gives 02:00.
                    if (span.TotalHours < 0)
                        span = span.Duration();
                    if (span.TotalDays >= 1)
                        span = span.Subtract(new TimeSpan(span.Days, 0, 0, 0));
                    return span;
                }
                catch
                {
                }
            }
            // Unparsable text is returned as a string, possibly after the digit reformatting
            // above.
            return converted;
        }

        #endregion
    }
}
