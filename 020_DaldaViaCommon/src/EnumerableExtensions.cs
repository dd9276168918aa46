/*
 * Adds an IsEmpty test to sequences that is true when the sequence yields no element.
 */
using System.Collections.Generic;
using System.Linq;

namespace DaldaVia.Common
{
    public static class EnumerableExtensions
    {
        public static bool IsEmpty<T>(this IEnumerable<T> source)
        {
            return !source.Any();
        }
    }
}
