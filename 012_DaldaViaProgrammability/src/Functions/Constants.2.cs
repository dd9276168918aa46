using System;

namespace DaldaVia.Programmability.Functions
{
    /// <summary>
    /// Constant values used in functions
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// Epoch date (01.01.1970)
        /// </summary>
        /// <example> 
        /// DateValue('01.01.1970') or [AbsenceCalendar].<see cref="Epoch"/>
        /// </example>
        public static DateTime Epoch { get { return epoch; } }

        /// <summary>
        /// Unspecified kind keeps comparisons with database dates free of any UTC or local
        /// conversion.
        /// </summary>
        private static DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Unspecified);
    }
}
