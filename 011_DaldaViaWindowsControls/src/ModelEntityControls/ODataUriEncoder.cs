/*
 * Builds an OData request path of the form OData.svc/listName?name=value&..., turning each
 * non-null parameter value into an OData literal. The ToString overload is chosen by the value's
 * exact runtime type, and unmatched types fall back to their own ToString.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using DaldaVia.Data.QueryLanguage;

namespace DaldaVia.Windows.Controls.ModelEntityControls
{
    public static class ODataUriEncoder
    {

        public static string BuildQueryString(string listName, IEnumerable<QueryParameter> parameters)
        {
            var uri = new StringBuilder();

            uri.Append("OData.svc/");
            uri.Append(listName);
            uri.Append("?");

            // Parameters with null values are left out entirely. Names are used as given, so a
            // name carrying an @ prefix keeps it, and values are not percent-encoded.
            var queryParameters = parameters
                .Where(p => p.Value != null)
                .Select(p => p.Name + "=" + ToString(p.Value));

            uri.Append(String.Join("&", queryParameters));

            return uri.ToString();
        }


        private static string ToString(object value)
        {
            // The tests compare exact types, so a boxed nullable matches its underlying type, and
            // types such as decimal or double reach the default branch.
            if (value.GetType() == typeof(Boolean))
            {
                return ToString((Boolean)value);
            }
            else if (value.GetType() == typeof(long))
            {
                return ToString((long)value);
            }
            else if (value.GetType() == typeof(float))
            {
                return ToString((float)value);
            }
            else if (value.GetType() == typeof(string))
            {
                return ToString((String)value);
            }
            else if (value.GetType() == typeof(Byte[]))
            {
                return ToString((Byte[])value);
            }
            else if (value.GetType() == typeof(DateTime))
            {
                return ToString((DateTime)value);
            }
            else if (value.GetType() == typeof(int))
            {
                return ToString((int)value);
            }
            else if (value.GetType() == typeof(Guid))
            {
                return ToString((Guid)value);
            }

            // Default
            return value.ToString();
        }


        private static string ToString(bool value)
        {
            return value ? "true" : "false";
        }

        private static string ToString(long value)
        {
            // Long literals carry an L suffix, so 5 becomes 5L.
            return string.Format("{0}L", value);
        }

        private static string ToString(float value)
        {
            // Invariant culture keeps the decimal point fixed, so 1.5 becomes 1.5F.
            return string.Format(CultureInfo.InvariantCulture, "{0}F", value);
        }

        private static string ToString(string value)
        {
            // Doubles single quotes and encloses in single quotes: O'Neil becomes 'O''Neil'.
            return "'" + value.Replace("'", "''") + "'";
        }

        private static string ToString(Byte[] value)
        {
            // The bytes are written as hex pairs without separators, so 0x0A, 0xFF becomes
            // X'0AFF'.
            return string.Format("X'{0}'", BitConverter.ToString(value).Replace("-", string.Empty));
        }

        private static string ToString(DateTime value)
        {
            // The date and time are written to seven fractional-second digits, with no time zone
            // suffix.
            return string.Format("datetime'{0}'", value.ToString("yyyy-MM-ddTHH:mm:ss.fffffff"));
        }

        private static string ToString(Guid value)
        {
            // The D format gives 32 hex digits in hyphen-separated groups.
            return "guid'" + value.ToString("D") + "'";
        }

        private static string ToString(int value)
        {
            return value.ToString();
        }
    }
}
