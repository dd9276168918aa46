/*
 * Cleans each string by dropping characters that are not letters, digits, punctuation or
 * whitespace, and turning punctuation into spaces. Two lookup tables indexed by char value are
 * filled once in the static constructor, so each per-character check is an array read. Output is
 * lazy, with one string per input string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using DaldaVia.Common;
using DaldaVia.Data;
using DaldaVia.SignalProcessing.Details;
using DaldaVia.SignalProcessing.SignalTypes;

namespace DaldaVia.SignalProcessing.Keyword.GenericExtractor
{
	public class SpecialCharacterRemover : StringListProcessor
	{
		static readonly bool[] KeepChar = new bool[char.MaxValue + 1];
		static readonly bool[] BlankChar = new bool[char.MaxValue + 1];

		static SpecialCharacterRemover()
		{
			// The loop stops before char.MaxValue, so U+FFFF keeps false in both tables and is
			// dropped.
			for (char i = char.MinValue; i < char.MaxValue; i++)
			{
				KeepChar[i] = char.IsLetterOrDigit(i) || char.IsPunctuation(i) || char.IsWhiteSpace(i);
				BlankChar[i] = char.IsPunctuation(i);
			}
		}

		public static IEnumerable<string> TransformStatic(IEnumerable<string> source)
		{
			return source.Select(s =>
			{
				var chars = new char[s.Length];
				var j = 0;
				foreach (var c in s)
				{
					if (KeepChar[c])
					{
						if (BlankChar[c])
						{
							chars[j] = ' ';
						}
						else
						{
							chars[j] = c;
						}
						j++;
					}
				}

				return new string(chars, 0, j);
			});
		}

		public override IEnumerable<string> Transform(IEnumerable<string> source)
		{
			return TransformStatic(source);
		}
	}
}
