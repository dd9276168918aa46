/*
 * The version of the data framework (this assembly), as the VersionGreaterOrEqual function
 * compares it.
 */
using System;

namespace DaldaVia.Data.QueryLanguage.Functions
{
    internal static class CoFXVersion
    {
        /// <summary>
        /// True when this assembly's version is at least the given one, e.g. "1.78" or "1.78.2.0".
        /// </summary>
        internal static bool GreaterOrEqual(string version)
        {
            return typeof(CoFXVersion).Assembly.GetName().Version >= new Version(version);
        }
    }
}
