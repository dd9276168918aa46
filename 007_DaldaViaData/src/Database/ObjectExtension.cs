/*
 * Assigns a value to a DbParameter, switching to an alternate value when a supplied condition
 * fails.
 */
using System;
using System.Data.Common;

namespace DaldaVia.Data.Database
{
    /// <summary>
    /// Object extension methods.
    /// </summary>
    internal static class ObjectExtension
    {
        /// <summary>
        /// Sets the value as the parameter value, or the alternate value if the predicate is not fulfilled.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="parameter">The parameter.</param>
        /// <param name="alternateValue">The alternate value.</param>
        /// <param name="prediacte">The prediacte.</param>
        internal static void AddAsParameterValue(this object value, DbParameter parameter, object alternateValue, Func<bool> prediacte)
        {
            // A null predicate counts as fulfilled, so value is used; only a predicate returning
            // false selects alternateValue, e.g. a predicate () => count > 0 with count 0 stores
            // alternateValue.
            if (prediacte != null && !prediacte.Invoke())

            {
                parameter.Value = alternateValue;
            }
            else
            {
                parameter.Value = value;
            }
        }
    }
}
