/*
 * Renders query literals as text for StringTemplate, using invariant culture and ignoring any
 * format name. Decimals, date-times, time spans and booleans get fixed formats; any other value
 * uses the literal's own ToString.
 */
namespace DaldaVia.Data.QueryLanguage
{
    using System;
    using System.Globalization;

    internal class AstLiteralRenderer : Antlr3.ST.IAttributeRenderer
    {
        #region IAttributeRenderer Members

        public string ToString(object o, string formatName)
        {
            return ToString(o);
        }

        public string ToString(object o)
        {
            var literal = o as AstLiteral;
            if (literal != null)
            {
                // The literal's Value must be non-null, because its runtime type picks the format.
                var type = literal.Value.GetType();
                if (type == typeof(decimal))
                {
                    return ((decimal)literal.Value).ToString(CultureInfo.InvariantCulture);
                }

                if (type == typeof(DateTime))
                {
                    // Uses the sortable "s" pattern with the T separator replaced by a space.
                    return ((DateTime)literal.Value).ToString("s", CultureInfo.InvariantCulture).Replace('T', ' ');
                }

                if (type == typeof(TimeSpan))
                {
                    return ((TimeSpan)literal.Value).ToString();
                }

                if (type == typeof(bool))
                {
                    // Booleans are always written as "True" or "False", whatever the culture.
                    return (bool)literal.Value ? "True" : "False";
                }

                return literal.ToString();
            }

            // Any argument that is not an AstLiteral is rejected.
            throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Object of type AstLiteral expected, '{0}' was passed", o.GetType()), "o");
        }

        #endregion
    }
}
