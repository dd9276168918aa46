namespace DaldaVia.Data
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Helps to parse <see cref="MemberStatus"/>es from their string representaion.
    /// </summary>
    public class MemberStatusHelper
    {
        /// <summary>
        /// Filled once in the static constructor and only read afterwards.
        /// </summary>
        private static Dictionary<string, MemberStatus> enumTable;

        /// <summary>
        /// Initializes static members of the <see cref="MemberStatusHelper"/> class.
        /// </summary>
        static MemberStatusHelper()
        {
            enumTable = new Dictionary<string, MemberStatus>();
            enumTable.Add("NotInitialized", MemberStatus.NotInitialized);
            enumTable.Add("Initialized", MemberStatus.Initialized);
            enumTable.Add("Changed", MemberStatus.Changed);
        }

        /// <summary>
        /// Returns the enum value for the given string value
        /// </summary>
        /// <param name="value">The string value that identifies the enum</param>
        /// <returns>An enum value</returns>
        public static MemberStatus Parse(string value)
        {
            MemberStatus result;
            // Matching is exact and case-sensitive. A null value throws ArgumentNullException from
            // the dictionary lookup, and any other unknown text throws ArgumentException.
            if (enumTable.TryGetValue(value, out result))
            {
                return result;
            }

            throw new ArgumentException(string.Format("{0} is not a valid MemberStatus", value));
        }
    }
}
