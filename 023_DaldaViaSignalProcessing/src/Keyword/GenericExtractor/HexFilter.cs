/*
 * Drops strings that look hexadecimal: an even number of characters, each a lowercase a–f or a
 * char.IsDigit digit.
 */
using System.Collections.Generic;
using System.Linq;

namespace DaldaVia.SignalProcessing.Keyword.GenericExtractor
{
	public class HexFilter : StringListProcessor
	{
		public static IEnumerable<string> TransformStatic(IEnumerable<string> source)
		{
			return from s in source
			where !HexFilter.IsHex(s)
			select s;
		}

		public override IEnumerable<string> Transform(IEnumerable<string> source)
		{
			return HexFilter.TransformStatic(source);
		}

		private static bool IsHex(string s)
		{
			char[] chars = s.ToCharArray();
			for (int i = 0; i < chars.Length; i++)
			{
				char c = chars[i];
				if ((c < 'a' || c > 'f') && !char.IsDigit(c))
				{
					return false;
				}
			}
			// Uppercase letters make IsHex false, so "BEEF" is kept. An empty string counts as hex
			// and is dropped, and "abc" is kept because its length is odd.
			return chars.Length % 2 == 0;
		}
	}
}
