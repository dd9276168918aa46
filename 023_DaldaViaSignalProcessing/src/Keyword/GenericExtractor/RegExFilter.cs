/*
 * Drops each string in which the RemoveIf pattern matches anywhere; setting RemoveIf compiles the
 * pattern.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace DaldaVia.SignalProcessing.Keyword.GenericExtractor
{
	public class RegExFilter : StringListProcessor
	{
		public string RemoveIf
		{
			get
			{
				return this.removeIf;
			}
			set
			{
				this.removeIf = value;
				this.removeIfRegex = new Regex(this.removeIf, RegexOptions.Compiled);
			}
		}

		public override IEnumerable<string> Transform(IEnumerable<string> source)
		{
			// The query reads the regex field only when it is enumerated. RemoveIf must therefore
			// be set first, and a later change affects results not yet enumerated.
			return from s in source
			where !this.removeIfRegex.IsMatch(s)
			select s;
		}

		private Regex removeIfRegex;

		private string removeIf;
	}
}
