/*
 * Converts between DateTime and TimeSpan in both binding directions; ConvertBack simply reruns
 * Convert. A DateTime becomes its time of day. A TimeSpan becomes that time on today's date, with
 * negative spans clamped to zero. Pairs of value and target type that are not handled throw
 * ArgumentException.
 */
using System;
using System.Windows.Data;
using DaldaVia.UI.Common.Properties;
using System.Globalization;

namespace DaldaVia.UI.Common.Converters
{
    public class DateTimeTimeSpanConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
            {
                // Only a non-nullable DateTime or TimeSpan target gets a default for a null value;
                // nullable and other targets get null.
                if (targetType == typeof(DateTime))
                    return new DateTime(1, 1, 1, 0, 0, 10);

                if (targetType == typeof(TimeSpan))
                    return new TimeSpan();
                return null;
            }

            Type valueType = value.GetType();

            if (valueType == typeof(DateTime))
            {
                if (targetType == typeof(DateTime) || targetType == typeof(DateTime?))
                    return value;
                if (targetType == typeof(TimeSpan) || targetType == typeof(TimeSpan?))
                {
                    DateTime date = (DateTime)value;
                    // The date part is dropped, so a value at 14:30 on any day gives 14:30:00.
                    return date.TimeOfDay;
                }
                if (targetType == typeof(object))
                    return value;
            }
            else if (valueType == typeof(TimeSpan))
            {
                // Negative spans are clamped to zero before either conversion.
                if ((TimeSpan)value < new TimeSpan(0))
                    value = new TimeSpan(0);
                if (targetType == typeof(DateTime) || targetType == typeof(DateTime?))
                    return DateTime.Today.Date + (TimeSpan)value;
                if (targetType == typeof(TimeSpan) || targetType == typeof(TimeSpan?))
                    return value;
                if (targetType == typeof(object))
                    return value;
            }

            // This is reached for any value that is neither DateTime nor TimeSpan, and for targets
            // other than DateTime, TimeSpan, their nullables or object.
            throw new ArgumentException("value: " + value + " with type: " + value.GetType() + " conversion to type: " +
                            targetType + " is not supported by this converter");
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return Convert(value, targetType, parameter, culture);
        }
        #endregion
    }
}
