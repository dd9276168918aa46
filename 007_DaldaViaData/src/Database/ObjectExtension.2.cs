namespace DaldaVia.Data.Database
{
    using System.Data.Common;
    using System.Diagnostics.CodeAnalysis;

    /// <summary>
    /// Extension methods for objects.
    /// </summary>
    internal static class ObjectExtension
    {
        /// <summary>
        /// The add as parameter value.
        /// </summary>
        /// <param name="value">
        /// The value.
        /// </param>
        /// <param name="parameter">
        /// The parameter.
        /// </param>
        /// <param name="alternateValue">
        /// The alternate value.
        /// </param>
        /// <param name="prediacte">
        /// The predicate.
        /// </param>
        internal static void AddAsParameterValue(this object value, DbParameter parameter, object alternateValue, System.Func<bool> prediacte)
        {
            // With no predicate the value is always used; the alternate value is used only when a
            // predicate is given and returns false.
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
