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
		static DFA60()
		{
			DFA60_transitionS = new string[]
			{
				"", "\x1\uffff", "\x1\uffff", "\x1\uffff", "\x1\uffff",
				"\x1\uffff", "\x1\uffff", "\x1\uffff", "\x1\uffff", "\x1\uffff",
				"\x1\uffff", "\x1\uffff", "\x1\uffff", "\x1\uffff", "\x1\uffff",
				"\x1\uffff", "\x1\uffff", "\x1\uffff", "\x1\uffff", "",
				"", "", ""
			};
			DFA60_eot = DFA.UnpackEncodedString("\x17\uffff");
			DFA60_eof = DFA.UnpackEncodedString("\x17\uffff");
			DFA60_min = DFA.UnpackEncodedStringToUnsignedChars(DFA60_minS);
			DFA60_max = DFA.UnpackEncodedStringToUnsignedChars(DFA60_maxS);
			DFA60_accept = DFA.UnpackEncodedString(DFA60_acceptS);
			DFA60_special = DFA.UnpackEncodedString(DFA60_specialS);
			int numStates = DFA60_transitionS.Length;
			DFA60_transition = new short[numStates][];
			for ( int i=0; i < numStates; i++ )
			{
				DFA60_transition[i] = DFA.UnpackEncodedString(DFA60_transitionS[i]);
			}
		}

		public DFA60( BaseRecognizer recognizer, SpecialStateTransitionHandler specialStateTransition )
			: base(specialStateTransition)
		{
			this.recognizer = recognizer;
			this.decisionNumber = 60;
			this.eot = DFA60_eot;
			this.eof = DFA60_eof;
			this.min = DFA60_min;
			this.max = DFA60_max;
			this.accept = DFA60_accept;
			this.special = DFA60_special;
			this.transition = DFA60_transition;
		}
		public override string Description { get { return "336:1: notInExpression : ( atomicExpression notInLiteral parameterAccess | atomicExpression notInLiteral set -> ^( NOTIN atomicExpression ^( set ) ) | atomicExpression notInLiteral LEFTROUNDBR expression ( ',' expression )* RIGHTROUNDBR -> ^( NOTIN atomicExpression ^( INLITERALLIST ( expression )+ ) ) | atomicExpression notInLiteral functionCall -> ^( NOTIN atomicExpression ^( functionCall ) ) );"; } }
		public override void Error(NoViableAltException nvae)
		{
		}
	}

	private class DFA61 : DFA
	{
		const string DFA61_eotS =
			"\x15\uffff";
		const string DFA61_eofS =
			"\x15\uffff";
		const string DFA61_minS =
			"\x1\x8e\x3\uffff\x11\x0\x2\uffff";
		const string DFA61_maxS =
			"\x1\u00cd\x3\uffff\x11\x0\x2\uffff";
		const string DFA61_acceptS =
			"\x1\uffff\x1\x1\x1\uffff\x1\x1\x11\uffff\x1\x2\x1\x3";
		const string DFA61_specialS =
			"\x1\uffff\x3\uffff\x1\x0\x1\x1\x1\x2\x1\x3\x1\x4\x1\x5\x1\x6\x1"+
			"\x7\x1\x8\x1\x9\x1\xa\x1\xb\x1\xc\x1\xd\x1\xe\x1\xf\x2\uffff}>";
		static readonly string[] DFA61_transitionS =
			{
				"\x1\x1\x18\uffff\x1\x4\x1\x5\x1\x6\x1\x7\x1\x8\x1\x9\x1\xa"+
				"\x1\xb\x1\uffff\x1\xc\x1\xd\x1\xe\x1\uffff\x1\x17\x21\uffff"+
				"\x1\xf\x1\x10\x1\x11\x29\uffff\x1\x12\x1\x13\x1\x14&2\uffff"+
				"\x1\x15\x2\uffff\x1\x16\x1\x2\x1\x3",
				"\x1\uffff", "\x1\uffff", "\x1\uffff", "\x1\uffff", "\x1\uffff",
				"\x1\uffff", "\x1\uffff", "\x1\uffff", "\x1\uffff", "\x1\uffff",
				"\x1\uffff", "\x1\uffff", "\x1\uffff", "\x1\uffff", "\x1\uffff",
				"\x1\uffff", "\x1\uffff", "\x1\uffff", "", ""
			};

		static readonly short[] DFA61_eot = DFA.UnpackEncodedString(DFA61_eotS);
		static readonly short[] DFA61_eof = DFA.UnpackEncodedString(DFA61_eofS);
		static readonly char[] DFA61_min = DFA.UnpackEncodedStringToUnsignedChars(DFA61_minS);
		static readonly char[] DFA61_max = DFA.UnpackEncodedStringToUnsignedChars(DFA61_maxS);
		static readonly short[] DFA61_accept = DFA.UnpackEncodedString(DFA61_acceptS);
		static readonly short[] DFA61_special = DFA.UnpackEncodedString(DFA61_specialS);
		static readonly short[][] DFA61_transition;

		static DFA61()
		{
			int numStates = DFA61_transitionS.Length;
			DFA61_transition = new short[numStates][];
			for ( int i=0; i < numStates; i++ )
			{
				DFA61_transition[i] = DFA.UnpackEncodedString(DFA61_transitionS[i]);
			}
		}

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
		public override string Description { get { return "345:1: likeExpression : ( atomicExpression LIKE atomicExpression -> ^( LIKE atomicExpression atomicExpression ) | atomicExpression notLikeLiteral atomicExpression -> ^( notLikeLiteral atomicExpression atomicExpression ) );"; } }
		public override void Error(NoViableAltException nvae)
		{
		}
	}
}

} // namespace
