/*
 * Converts filter values for bindings, mostly by passing values through, parsing strings, or
 * falling back to an empty string or the current time. Convert picks a case from the value's
 * runtime type and the target type, and ConvertBack runs the same logic.
 */
namespace DaldaVia.Windows.Controls.ModelEntityControls
{
    using System;
    using System.Globalization;
    using System.Windows.Data;

    public class FilterConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null value becomes DateTime.Now for a DateTime? target and an empty string for any
            // other target.
            if (value == null)
            {
                if (targetType == typeof(String))
                {
                    return String.Empty;
                }

                if (targetType == typeof(DateTime?))
                {
                    return DateTime.Now;
                }

                return String.Empty;
            }

            // A boxed DateTime? reports DateTime from GetType, so this check never matches a
            // DateTime? target; the DateTime case below handles it.
            if (value.GetType() == targetType)
                return value;

            if (value.GetType() == typeof(DateTime))
            {
                if (targetType == typeof(DateTime) || targetType == typeof(DateTime?))
                {
                    return value;
                }

                if (targetType == typeof(String))
                {
                    // Uses ToString with the current culture, not the culture argument.
                    return value.ToString();
                }
            }

            // For an Object target, the parameter picks a parse: "Numeric" to decimal, "Boolean"
            // to bool, "DateTime" to DateTime. Example: "12" with "Numeric" returns 12m. A failed
            // parse or any other parameter returns the value unchanged.
            if (targetType == typeof(Object))
            {
                if (parameter != null)
                {
                    if (parameter.Equals("Numeric"))
                    {
                        Decimal d;

                        if (Decimal.TryParse(value.ToString(), out d))
                            return d;
                    }
                    else
                    {
                        if (parameter.Equals("Boolean"))
                        {
                            Boolean b;

                            if (Boolean.TryParse(value.ToString(), out b))
                                return b;
                        }
                        else
                        {
                            DateTime d;
                            if (parameter.Equals("DateTime"))
                            {
                                if (DateTime.TryParse(value.ToString(), out d))
                                    return d;
                            }
                        }
                    }
                }

                return value;
            }


            // A string that cannot be parsed gives DateTime.Now rather than failing.
            if (value.GetType() == typeof(String) && targetType == typeof(DateTime?))
            {
                DateTime dateTimeValue = default(DateTime);

                if (DateTime.TryParse((String)value, out dateTimeValue))
                    return dateTimeValue;

                return DateTime.Now;
            }


            ModelEntityFilterProperty propertyValue = value as ModelEntityFilterProperty;

            if (propertyValue != null)
            {
                if (targetType == typeof(String))
                {
                    // A filter property is shown as its invariant friendly path.
                    return propertyValue.InvariantFriendlyPath;
                }

                if (targetType == typeof(DateTime?))
                {
                    return DateTime.Now;
                }
            }

            if (targetType == typeof(String))
            {
                return value.ToString();
            }

            if (targetType == typeof(DateTime?))
            {
                return DateTime.Now;
            }

            // Reached for any other target type; for example, an int value with a decimal target
            // throws here.
            throw new NotSupportedException();
        }

        /// <summary>
        /// Reuses Convert, so converting back follows the same rules with the target type that WPF
        /// supplies for the source.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return this.Convert(value, targetType, parameter, culture);
        }
    }
}
