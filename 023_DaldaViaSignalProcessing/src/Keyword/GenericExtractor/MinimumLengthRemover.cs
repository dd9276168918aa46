/*
 * Keeps a string when it is at least MinimumLength long and contains an ASCII letter. If enabled,
 * it also keeps all-caps abbreviations and four-digit numbers. The defaults are 4, true and true.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace DaldaVia.SignalProcessing.Keyword.GenericExtractor
{
	public class MinimumLengthRemover : StringListProcessor
	{
		public MinimumLengthRemover()
		{
			this.MinimumLength = 4;
			this.KeepAbbreviations = true;
			this.KeepSpecialNumbers = true;
		}

		public int MinimumLength { get; set; }

		public bool KeepAbbreviations { get; set; }

		public bool KeepSpecialNumbers { get; set; }

		public static IEnumerable<string> TransformStatic(IEnumerable<string> source, int minimumLength, bool keepAbbreviations, bool keepSpecialNumbers)
		{
			// With defaults, "abc" and "12345" are dropped, while "ABC" (two to four capitals) and
			// "1234" (exactly four digits) are kept.
			return from s in source
			where (s.Length >= minimumLength && MinimumLengthRemover.HasCharacters.IsMatch(s)) || (keepAbbreviations && MinimumLengthRemover.IsAbbreviation.IsMatch(s)) || (keepSpecialNumbers && MinimumLengthRemover.IsSpecialNumber.IsMatch(s))
			select s;
		}

		public override IEnumerable<string> Transform(IEnumerable<string> source)
		{
			return MinimumLengthRemover.TransformStatic(source, this.MinimumLength, this.KeepAbbreviations, this.KeepSpecialNumbers);
		}

		/// <summary>
		/// Searches the whole string, so a single letter anywhere is enough.
		/// </summary>
		private static readonly Regex HasCharacters = new Regex("[a-zA-Z]+", RegexOptions.Compiled);

		private static readonly Regex IsAbbreviation = new Regex("^([A-Z]{2,4})$", RegexOptions.Compiled);

		private static readonly Regex IsSpecialNumber = new Regex("^([0-9]{4})$", RegexOptions.Compiled);
	}
}
