/*
 * Looks up a name under the SYS, APP and USR prefixes. A name that already starts with a known
 * prefix and an underscore is passed straight to the lookup. Any other name is tried as
 * "SYS_name", "APP_name" and then "USR_name", or in the reverse order, stopping at the first hit.
 */
using System;
using System.Linq;
using System.Text;

namespace DaldaVia.Data.DataModel
{
	/// <summary>
	///     Represents the database prefixes and lookups of names across them.
	/// </summary>
	public static class Prefixes
	{
		public static readonly string[] DatabasePrefixes = new[] { "SYS", "APP", "USR" };

		public static readonly string[] DatabasePrefixesReverseOrder = new[] { "USR", "APP", "SYS" };

		internal delegate bool TryGetDelegate<T>(string name, out T result);

		internal static bool PerformTryGet<T>(string name, TryGetDelegate<T> tryGet, out T result)
		{
			return PerformTryGetInOrder(name, tryGet, DatabasePrefixes, out result);
		}

		internal static bool PerformTryGetInReverseLookupOrder<T>(string name, TryGetDelegate<T> tryGet, out T result)
		{
			// Tries USR first, then APP, then SYS, so a USR entry is found before an APP or SYS
			// entry of the same name.
			return PerformTryGetInOrder(name, tryGet, DatabasePrefixes.Reverse().ToArray(), out result);
		}

		internal static bool PerformCheck(string name, Func<string, bool> check)
		{
			// A name counts as prefixed only if its underscore is at index 3. For example, "XYZ_a"
			// is not prefixed, so it is tried as "SYS_XYZ_a" and so on.
			if (name.Length >= 4 && name[3] == '_')
			{
				for (var i = 0; i < DatabasePrefixes.Length; i++)
				{
					if (name.StartsWith(DatabasePrefixes[i]))
					{
						return check(name);
					}
				}
			}
			for (var i = 0; i < DatabasePrefixes.Length; i++)
			{
				// The capacity covers the three-letter prefix plus the underscore.
				var builder = new StringBuilder(DatabasePrefixes[i], name.Length + 4);
				builder.Append('_');
				builder.Append(name);
				if (check(builder.ToString()))
				{
					return true;
				}
			}
			return false;
		}

		private static bool PerformTryGetInOrder<T>(string name, TryGetDelegate<T> tryGet, string[] prefixes, out T result)
		{
			if (name.Length >= 4 && name[3] == '_')
			{
				for (var i = 0; i < prefixes.Length; i++)
				{
					if (name.StartsWith(prefixes[i]))
					{
						return tryGet.Invoke(name, out result);
					}
				}
			}
			for (var i = 0; i < prefixes.Length; i++)
			{
				var builder = new StringBuilder(prefixes[i], name.Length + 4);
				builder.Append('_');
				builder.Append(name);
				if (tryGet(builder.ToString(), out result))
				{
					return true;
				}
			}
			// The out parameter must be assigned even when no prefix matches.
			result = default(T);
			return false;
		}
	}
}
