/*
 * Splits each string at camel-case boundaries and flattens every piece into one sequence;
 * Transform simply delegates to TransformStatic.
 */
using System.Collections.Generic;
using System.Linq;

namespace DaldaVia.SignalProcessing.Keyword.GenericExtractor
{
	public class CamelCaseSplitter : StringListProcessor
	{
		public static IEnumerable<string> TransformStatic(IEnumerable<string> source)
		{
			return from s in source
			from w in CamelCaseSplitter.ProcessItem(s)
			select w;
		}

		public override IEnumerable<string> Transform(IEnumerable<string> source)
		{
			return CamelCaseSplitter.TransformStatic(source);
		}

		/// <summary>
		/// A part starts at an uppercase letter that follows a lowercase one or precedes one:
		/// "camelCase" gives "camel" and "Case", and "XMLParser" gives "XML" and "Parser".
		/// </summary>
		private static IEnumerable<string> ProcessItem(string item)
		{
			if (item.Length < 3)
			{
				return new string[]
				{
					item
				};
			}
			List<string> parts = new List<string>();
			int partStart = 0;
			// The first and last characters never start a part, so no part is empty.
			for (int i = 1; i < item.Length - 1; i++)
			{
				if (char.IsUpper(item[i]) && (char.IsLower(item[i - 1]) || char.IsLower(item[i + 1])))
				{
					parts.Add(item.Substring(partStart, i - partStart));
					partStart = i;
				}
			}
			parts.Add(item.Substring(partStart));
			return parts;
		}
	}
}
