/*
 * Shared sentinel dates. GetBookingCompletionDate and LastOvertimeCorrectionDate fall back to
 * Epoch when they have no value, so callers can compare results against it.
 */
using System;

namespace DaldaVia.Programmability.Functions
{
	public static class Constants
	{
		static DateTime epoch = new DateTime(1970, 1, 1);
		static DateTime inTheYear3000 = new DateTime(3000, 12, 31);

		/// <summary>
		/// It represents first day of 1970 year which is used
		/// as a default value to indicate that values was not provided.
		/// </summary>
		public static DateTime Epoch { get { return epoch; } }

		/// <summary>
		/// It represents last day of 3000 year which is used
		/// as a default value to indicate that the entity is still valid.
		/// </summary>
		public static DateTime InTheYear3000 { get { return inTheYear3000; } }
	}

}
