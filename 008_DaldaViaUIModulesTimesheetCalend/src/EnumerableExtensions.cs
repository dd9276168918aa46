/*
 * Selects an element by key through a full sort, which costs O(n log n). The stable sort keeps the
 * first of several equal keys, and an empty source throws from First.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DaldaVia.UI.Modules.TimesheetCalendar
{
    /// <summary>
    /// The first element with the largest or smallest key.
    /// </summary>
    internal static class EnumerableExtensions
    {
        public static TSource MaxBy<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> keySelector)
        {
            return source.OrderByDescending(keySelector).First();
        }

        public static TSource MinBy<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> keySelector)
        {
            return source.OrderBy(keySelector).First();
        }
    }
}
