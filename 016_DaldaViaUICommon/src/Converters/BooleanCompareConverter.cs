/*
 * Maps a bound boolean to whether it matches the converter parameter, and back, so several
 * controls such as radio buttons can share one boolean property, each with its own parameter. Both
 * directions first turn value and parameter into nullable booleans through GetValues, then compare
 * them or hand back the parameter.
 */
using System;
using System.Windows.Data;

namespace DaldaVia.UI.Common.Converters
{
    public class BooleanCompareConverter : IValueConverter
    {
        #region IValueConverter Members
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            bool? boolValue;
            bool? paramValue;

            GetValues(value, parameter, out boolValue, out paramValue);

            // Both missing counts as a match; if only one is null, the Equals call below yields
            // false.
            if (boolValue == null && paramValue == null)
                return true;

            return boolValue.Equals(paramValue);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            bool? boolValue;
            bool? paramValue;

            GetValues(value, parameter, out boolValue, out paramValue);

            if (boolValue == null && paramValue == null)
                return null;

            // Only a checked (true) control writes its parameter back; an unchecked one returns
            // Binding.DoNothing so the source keeps the value another control set.
            if (boolValue.HasValue && boolValue.Value)
                    return paramValue;
            
            return Binding.DoNothing;
        }

        private static void GetValues(object value, object parameter, out Nullable<bool> bindingValue, out Nullable<bool> compareValue)
        {
            // A null input stays null; any other non-boolean goes through bool.TryParse on its
            // text, so "True" becomes true while unparsable text like "yes" becomes false, not
            // null.
            bindingValue = null;
            compareValue = null;

            if (value != null)
            {
                if (value is Boolean)
                    bindingValue = new Nullable<bool>((bool)value);
                else
                {
                    bool x;
                    bool.TryParse(value.ToString(), out x);
                    bindingValue = new Nullable<bool>(x);
                }
            }

            if (parameter != null)
            {
                if (parameter is Boolean)
                    compareValue = new Nullable<bool>((bool)parameter);
                else
                {
                    bool x;
                    bool.TryParse(parameter.ToString(), out x);
                    compareValue = new Nullable<bool>(x);
                }
            }
        }
        #endregion
    }
}
