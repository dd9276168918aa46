/*
 * Returns default(T), except for DateTime, which yields today at midnight with Unspecified kind
 * rather than DateTime.MinValue.
 */
using System;

namespace DaldaVia.Data.DataModel
{
    public static class Default
    {
        public static object GetValue<T>()
        {
            if (typeof(T) == typeof(DateTime))
            {
                return DateTime.SpecifyKind(DateTime.Today, DateTimeKind.Unspecified);
            }

            return default(T);
        }
    }
}
