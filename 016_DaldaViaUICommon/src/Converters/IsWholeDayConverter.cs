/*
 * Reports whether a bound duration spans whole days, meaning it both begins and ends exactly at
 * midnight. The check is a public static method, so code can use the same rule directly without
 * going through a binding.
 */
using System;
using System.Windows.Data;
using System.Globalization;
using DaldaVia.Data.DataModel;

namespace DaldaVia.UI.Common.Converters
{
    public class IsWholeDayConverter : IValueConverter
    {
        #region IValueConverter Members

        public static bool IsWholeDay(IDuration duration)
        {
            if (duration != null)
            {
                // Both times must fall exactly at 00:00:00. A duration from midnight to the next
                // midnight counts, but one ending at 23:59:59 does not.
                if (duration.BeginTime.TimeOfDay == new TimeSpan(0, 0, 0))
                {
                    if (duration.EndTime.TimeOfDay == new TimeSpan(0, 0, 0))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A value that is not an IDuration, null included, converts to false.
            return IsWholeDay(value as IDuration);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
        #endregion
    }
}
