/*
 * Holds two ANTLR lookahead DFAs for the query-language parser. One picks an alternative of the
 * notInExpression rule (decision 60) and the other an alternative of the likeExpression rule
 * (decision 61). Each class keeps its tables as packed strings and unpacks them once into static
 * arrays. Each instance then points the base DFA's fields at those shared arrays. The ANTLR base
 * class walks the tables over the token stream, calling the supplied special-state handler where a
 * table needs it, to predict which alternative applies.
 */
namespace  DaldaVia.Data.QueryLanguage 
{

#pragma warning disable 168, 219
#pragma warning disable 162

using System.Collections.Generic;
using Antlr.Runtime;
using Antlr.Runtime.Tree;

using IList 		= System.Collections.IList;
using ArrayList 	= System.Collections.ArrayList;

using IDictionary	= System.Collections.IDictionary;
using Hashtable 	= System.Collections.Hashtable;

using System.Collections;

public partial class QueryLanguageParser : Parser
{
	private partial class DFA60 : DFA
	{
		/// <summary>
		/// Runs once per type before first use; it fills every static table here instead of through
		/// field initializers.
		/// </summary>
		static DFA60()
		{
			// One packed row per state, in state order: row i becomes the transitions of state i.
			DFA60_transitionS = new string[]
			{
				"\u0001\u000d\u0001\uffff\u0001\u0007\u0004\uffff\u0001\u000e\u0001\u000d\u0001\u000b\u0001\u000a\u0007\uffff\u0001\u000f\u0007\uffff\u0001\u0005\u0001\uffff\u0001\u0011\u0002\uffff\u0001\u0003\u0006\uffff\u0001\u0001\u0012\uffff\u0001\u000d\u0002\uffff\u0001\u000d\u0001\u0008\u0008\uffff\u0001\u0004\u0008\uffff\u0001\u0008\u0005\uffff\u0001\u0012\u0005\uffff\u0001\u0006\u0001\u000d\u0001\uffff\u0001\u000c\u0001\uffff\u0002\u0009\u0006\uffff\u0001\u0002\u0001\u0010",
				"\x1\uffff", "\x1\uffff", "\x1\uffff", "\x1\uffff",
				"\x1\uffff", "\x1\uffff", "\x1\uffff", "\x1\uffff", "\x1\uffff",
				"\x1\uffff", "\x1\uffff", "\x1\uffff", "\x1\uffff", "\x1\uffff",
				"\x1\uffff", "\x1\uffff", "\x1\uffff", "\x1\uffff", "",
				"", "", ""
			};
			// The packed tables are turned into short or char arrays by the library helpers; the
			// transition rows must be unpacked separately because each row is its own string.
			DFA60_eot = DFA.UnpackEncodedString("\x17\uffff");
			DFA60_eof = DFA.UnpackEncodedString("\x17\uffff");
			DFA60_min = DFA.UnpackEncodedStringToUnsignedChars(DFA60_minS);
			DFA60_max = DFA.UnpackEncodedStringToUnsignedChars(DFA60_maxS);
			DFA60_accept = DFA.UnpackEncodedString(DFA60_acceptS);
			DFA60_special = DFA.UnpackEncodedString(DFA60_specialS);
			// The state count comes from the number of transition rows, so that array and the
			// other tables must describe the same states.
			int numStates = DFA60_transitionS.Length;
			DFA60_transition = new short[numStates][];
			for ( int i=0; i < numStates; i++ )
			{
				DFA60_transition[i] = DFA.UnpackEncodedString(DFA60_transitionS[i]);
			}
		}

		/// <summary>
		/// The shared static arrays are assigned by reference, so all instances read the same
		/// tables and none should modify them.
		/// </summary>
		public DFA60( BaseRecognizer recognizer, SpecialStateTransitionHandler specialStateTransition )
			: base(specialStateTransition)
		{
			this.recognizer = recognizer;
			// Identifies this decision to the base class, which uses it when reporting a
			// prediction.
			this.decisionNumber = 60;
			this.eot = DFA60_eot;
			this.eof = DFA60_eof;
			this.min = DFA60_min;
			this.max = DFA60_max;
			this.accept = DFA60_accept;
			this.special = DFA60_special;
			this.transition = DFA60_transition;
		}
		/// <summary>
		/// Grammar text for this decision: every alternative begins with atomicExpression followed
		/// by notInLiteral, so the choice cannot be made from the first token alone.
		/// </summary>
		public override string Description { get { return "336:1: notInExpression : ( atomicExpression notInLiteral parameterAccess | atomicExpression notInLiteral set -> ^( NOTIN atomicExpression ^( set ) ) | atomicExpression notInLiteral LEFTROUNDBR expression ( ',' expression )* RIGHTROUNDBR -> ^( NOTIN atomicExpression ^( INLITERALLIST ( expression )+ ) ) | atomicExpression notInLiteral functionCall -> ^( NOTIN atomicExpression ^( functionCall ) ) );"; } }
		/// <summary>
		/// Overrides the base hook with an empty body, so this DFA adds no reporting of its own.
		/// </summary>
		public override void Error(NoViableAltException nvae)
		{
		}
	}

	private class DFA61 : DFA
	{
		/// <summary>
		/// Packed tables, unpacked below into the static fields the constructor hands to the base
		/// class.
		/// </summary>
		const string DFA61_eotS =
			"\u0015\uffff";
		const string DFA61_eofS =
			"\u0015\uffff";
		const string DFA61_minS =
			"\u0001\u0007\u0014\u0000";
		const string DFA61_maxS =
			"\u0001\u0070\u0014\u0000";
		const string DFA61_acceptS =
			"\u0013\uffff\u0001\u0001\u0001\u0002";
		const string DFA61_specialS =
			"\u0001\uffff\u0001\u0000\u0001\u0001\u0001\u0002\u0001\u0003\u0001\u0004\u0001\u0005\u0001\u0006\u0001\u0007\u0001\u0008\u0001\u0009\u0001\u000a\u0001\u000b\u0001\u000c\u0001\u000d\u0001\u000e\u0001\u000f\u0001\u0010\u0001\u0011\u0002\uffff}>";
		static readonly string[] DFA61_transitionS =
			{
				"\u0001\u000d\u0001\uffff\u0001\u0007\u0004\uffff\u0001\u000e\u0001\u000d\u0001\u000b\u0001\u000a\u0007\uffff\u0001\u000f\u0007\uffff\u0001\u0005\u0001\uffff\u0001\u0011\u0002\uffff\u0001\u0003\u0006\uffff\u0001\u0001\u0012\uffff\u0001\u000d\u0002\uffff\u0001\u000d\u0001\u0008\u0008\uffff\u0001\u0004\u0008\uffff\u0001\u0008\u0005\uffff\u0001\u0012\u0005\uffff\u0001\u0006\u0001\u000d\u0001\uffff\u0001\u000c\u0001\uffff\u0002\u0009\u0006\uffff\u0001\u0002\u0001\u0010",
				"\u0001\uffff", "\u0001\uffff", "\u0001\uffff", "\u0001\uffff", "\u0001\uffff",
				"\u0001\uffff", "\u0001\uffff", "\u0001\uffff", "\u0001\uffff", "\u0001\uffff",
				"\u0001\uffff", "\u0001\uffff", "\u0001\uffff", "\u0001\uffff", "\u0001\uffff",
				"\u0001\uffff", "\u0001\uffff", "\u0001\uffff", "", ""
			};

		/// <summary>
		/// Static initializers run in textual order before the static constructor body, so these
		/// arrays and DFA61_transitionS exist before the transition loop reads them.
		/// </summary>
		static readonly short[] DFA61_eot = DFA.UnpackEncodedString(DFA61_eotS);
		static readonly short[] DFA61_eof = DFA.UnpackEncodedString(DFA61_eofS);
		static readonly char[] DFA61_min = DFA.UnpackEncodedStringToUnsignedChars(DFA61_minS);
		static readonly char[] DFA61_max = DFA.UnpackEncodedStringToUnsignedChars(DFA61_maxS);
		static readonly short[] DFA61_accept = DFA.UnpackEncodedString(DFA61_acceptS);
		static readonly short[] DFA61_special = DFA.UnpackEncodedString(DFA61_specialS);
		static readonly short[][] DFA61_transition;

		/// <summary>
		/// Unpacks each transition row into its own array; the result is shared by every instance.
		/// </summary>
		static DFA61()
		{
			int numStates = DFA61_transitionS.Length;
			DFA61_transition = new short[numStates][];
			for ( int i=0; i < numStates; i++ )
			{
				DFA61_transition[i] = DFA.UnpackEncodedString(DFA61_transitionS[i]);
			}
		}

		/// <summary>
		/// Wires the shared tables into the base DFA; the special-state handler is kept by the base
		/// class for states the tables mark as special.
		/// </summary>
		public DFA61( BaseRecognizer recognizer, SpecialStateTransitionHandler specialStateTransition )
			: base(specialStateTransition)
		{
			this.recognizer = recognizer;
			this.decisionNumber = 61;
			this.eot = DFA61_eot;
			this.eof = DFA61_eof;
			this.min = DFA61_min;
			this.max = DFA61_max;
			this.accept = DFA61_accept;
			this.special = DFA61_special;
			this.transition = DFA61_transition;
		}
		/// <summary>
		/// Both alternatives start with atomicExpression, so the decision depends on what follows
		/// it.
		/// </summary>
		public override string Description { get { return "345:1: likeExpression : ( atomicExpression LIKE atomicExpression -> ^( LIKE atomicExpression atomicExpression ) | atomicExpression notLikeLiteral atomicExpression -> ^( notLikeLiteral atomicExpression atomicExpression ) );"; } }
		/// <summary>
		/// Empty override, matching DFA60: no extra handling when no alternative fits.
		/// </summary>
		public override void Error(NoViableAltException nvae)
		{
		}
	}
}

} // namespace
