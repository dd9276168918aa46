using System.Globalization;

namespace DaldaVia.Common
{
    public static class CultureInfoHelper
    {
        /// <summary>
        /// The culture of the machine, kept by the programs at start before they set their own.
        /// </summary>
        public static CultureInfo OriginalDefaultCulture { get; set; }
    }
}
