using System.Globalization;
using System.Threading;

namespace DaldaVia.Data.QueryLanguage
{
    /// <summary>
    /// A helper class which serves to create unique aliases for result entities.
    /// </summary>
    internal static class QueryAliasGenerator
    {
        /// <summary>
        /// Process-wide and never reset, so aliases stay unique across all queries and threads.
        /// </summary>
        private static long aliasCounter = 0;

        /// <summary>
        /// Returns a alias starting with letter T.
        /// </summary>
        public static string GetNextAlias()
        {
            // Atomic increment keeps concurrent callers from receiving the same number; the first
            // alias is "T1".
            long value = Interlocked.Increment(ref aliasCounter);
            return string.Format(CultureInfo.InvariantCulture, "T{0}", value);
        }
    }
}
