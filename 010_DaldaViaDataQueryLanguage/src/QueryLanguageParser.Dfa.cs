/*
 * Keeps, in static fields, the packed tables that the parser's prediction walks for several rule
 * decisions. Each nested class unpacks its strings once per type, in field initializers and a
 * static constructor. Each instance constructor only points the base DFA fields at those shared
 * arrays and records the recognizer and the decision number. The rule methods call Predict on an
 * instance, which starts at state 0 and follows transitions by upcoming token types until it
 * reaches a state that names an alternative. Instances built with a special-state handler pass
 * some states to that handler instead of the tables.
 */
namespace DaldaVia.Data.QueryLanguage
{
using Antlr.Runtime;

/// <summary>
/// The prediction tables of the decisions that look further ahead than one token: atomicExpression (42),
/// standAloneExpression (43), expression (44), functionCall (50) and inExpression (58), and the tables of
/// notInExpression (60). States reached on a first token whose alternatives share that token are special
/// states, resolved by the matching SpecialStateTransition method through the syntactic predicates.
/// </summary>
public partial class QueryLanguageParser
{
	/// <summary>
	/// Predicts which of atomicExpression's ten alternatives applies. Of its twenty states, only
	/// the first seven have non-empty transition rows, and the remaining thirteen rows are empty,
	/// so the walk stops in those states.
	/// </summary>
	private class DFA42 : DFA
	{
		const string DFA42_eotS =
			"\u0014\uffff";
		/// <summary>
		/// When the lookahead is end of input and a state has an entry here, prediction returns the
		/// alternative accepted by the state that entry names, rather than failing.
		/// </summary>
		const string DFA42_eofS =
			"\u0001\uffff\u0001\u000a\u0003\uffff\u0001\u000f\u0001\u000e\u000d\uffff";
		/// <summary>
		/// For each state, the lowest and highest token type covered by its transition row. A token
		/// outside that range skips the row and falls back on the eot and eof tables, or ends in no
		/// viable alternative.
		/// </summary>
		const string DFA42_minS =
			"\u0001\u0007\u0001\u0000\u0001\u0017\u0001\u0026\u0001\u0067\u000f\u0000";
		const string DFA42_maxS =
			"\u0002\u0070\u0001\u0017\u0001\u0026\u0001\u0068\u0002\u0070\u000d\u0000";
		/// <summary>
		/// For each state, the alternative it predicts, or a negative entry for a state that needs
		/// more lookahead.
		/// </summary>
		const string DFA42_acceptS =
			"\u000a\uffff\u0001\u0001\u0001\u0002\u0001\u0003\u0001\u0004\u0001\u0005\u0001\u0006\u0001\u0007\u0001\u0008\u0001\u0009\u0001\u000a";
		const string DFA42_specialS =
			"\u0014\uffff}>";
		/// <summary>
		/// Holds one packed row per state, indexed by the token type minus that state's min entry.
		/// An empty row gives the state no outgoing transitions.
		/// </summary>
		static readonly string[] DFA42_transitionS =
			{
				"\u0001\u000d\u0001\uffff\u0001\u0005\u0004\uffff\u0002\u000d\u0002\u0005\u0007\uffff\u0001\u0010\u0007\uffff\u0001\u0005\u0001\uffff\u0001\u0012\u0002\uffff\u0001\u0002\u0006\uffff\u0001\u0001\u0012\uffff\u0001\u000d\u0002\uffff\u0001\u000d\u0001\u0004\u0008\uffff\u0001\u0005\u0008\uffff\u0001\u0004\u0005\uffff\u0001\u0013\u0005\uffff\u0001\u0005\u0001\u000d\u0001\uffff\u0001\u0005\u0001\uffff\u0002\u0005\u0006\uffff\u0001\u000c\u0001\u0011",
				"\u001d\u000a\u0001\u000b\u0053\u000a",
				"\u0001\u0003",
				"\u0001\u0006",
				"\u0002\u0005",
				"\u006f\u000f\u0001\u000c\u0001\u000f",
				"\u0017\u000e\u0001\u0003\u0057\u000e\u0001\u000c\u0001\u000e",
				"",
				"",
				"",
				"",
				"",
				"",
				"",
				"",
				"",
				"",
				"",
				"",
				""
			};

		/// <summary>
		/// These are unpacked once when the type is initialized and shared by every instance, so no
		/// instance may write into them.
		/// </summary>
		static readonly short[] DFA42_eot = DFA.UnpackEncodedString(DFA42_eotS);
		static readonly short[] DFA42_eof = DFA.UnpackEncodedString(DFA42_eofS);
		static readonly char[] DFA42_min = DFA.UnpackEncodedStringToUnsignedChars(DFA42_minS);
		static readonly char[] DFA42_max = DFA.UnpackEncodedStringToUnsignedChars(DFA42_maxS);
		static readonly short[] DFA42_accept = DFA.UnpackEncodedString(DFA42_acceptS);
		static readonly short[] DFA42_special = DFA.UnpackEncodedString(DFA42_specialS);
		/// <summary>
		/// This field is filled by the static constructor rather than an initializer, because each
		/// row has to be unpacked on its own.
		/// </summary>
		static readonly short[][] DFA42_transition;

		static DFA42()
		{
			// The number of rows fixes the number of states. transitionS must therefore keep
			// exactly one entry per state, in the same order as the other per-state tables.
			int numStates = DFA42_transitionS.Length;
			DFA42_transition = new short[numStates][];
			for ( int i=0; i < numStates; i++ )
			{
				// UnpackEncodedString expands the run-length packed row into a flat array with one
				// entry per covered token type.
				DFA42_transition[i] = DFA.UnpackEncodedString(DFA42_transitionS[i]);
			}
		}

		/// <summary>
		/// No special-state handler is passed here, so this decision is settled from the
		/// transition, accept, eot and eof tables alone.
		/// </summary>
		public DFA42( BaseRecognizer recognizer )
		{
			this.recognizer = recognizer;
			// The decision number travels with the NoViableAltException raised when no alternative
			// fits, and that is how such a failure points back to this decision.
			this.decisionNumber = 42;
			this.eot = DFA42_eot;
			this.eof = DFA42_eof;
			this.min = DFA42_min;
			this.max = DFA42_max;
			this.accept = DFA42_accept;
			this.special = DFA42_special;
			this.transition = DFA42_transition;
		}
		/// <summary>
		/// This text identifies the decision when a prediction fails. It plays no part in which
		/// alternative is chosen.
		/// </summary>
		public override string Description { get { return "140:1: atomicExpression : ( LEFTROUNDBR conditionalOrExpression RIGHTROUNDBR -> conditionalOrExpression | nestedStatement | functionCall | aggregationFunctionCall | memberAccess | literal | environmentAccess | parameterAccess | hasChangedFunction | set );"; } }
		/// <summary>
		/// The empty override adds no handling of its own when prediction finds no viable
		/// alternative.
		/// </summary>
		public override void Error(NoViableAltException nvae)
		{
		}
	}

	/// <summary>
	/// Predicts which of standAloneExpression's three alternatives applies. Its table has
	/// twenty-two states, and the last three rows are empty, so the walk stops there.
	/// </summary>
	private class DFA43 : DFA
	{
		const string DFA43_eotS =
			"\u0016\uffff";
		const string DFA43_eofS =
			"\u0016\uffff";
		const string DFA43_minS =
			"\u0001\u0007\u0015\u0000";
		const string DFA43_maxS =
			"\u0001\u0070\u0015\u0000";
		const string DFA43_acceptS =
			"\u0013\uffff\u0001\u0001\u0001\u0002\u0001\u0003";
		/// <summary>
		/// Maps states to case numbers in the special-state handler. Editing this string without
		/// matching the handler's switch would send states to the wrong predicate checks.
		/// </summary>
		const string DFA43_specialS =
			"\u0001\uffff\u0001\u0000\u0001\u0001\u0001\u0002\u0001\u0003\u0001\u0004\u0001\u0005\u0001\u0006\u0001\u0007\u0001\u0008\u0001\u0009\u0001\u000a\u0001\u000b\u0001\u000c\u0001\u000d\u0001\u000e\u0001\u000f\u0001\u0010\u0001\u0011\u0003\uffff}>";
		/// <summary>
		/// This first row is identical to row 0 of DFA44 and DFA58. These decisions branch alike on
		/// the first token and differ in their later states and accept tables.
		/// </summary>
		static readonly string[] DFA43_transitionS =
			{
				"\u0001\u000d\u0001\uffff\u0001\u0007\u0004\uffff\u0001\u000e\u0001\u000d\u0001\u000b\u0001\u000a\u0007\uffff\u0001\u000f\u0007\uffff\u0001\u0005\u0001\uffff\u0001\u0011\u0002\uffff\u0001\u0003\u0006\uffff\u0001\u0001\u0012\uffff\u0001\u000d\u0002\uffff\u0001\u000d\u0001\u0008\u0008\uffff\u0001\u0004\u0008\uffff\u0001\u0008\u0005\uffff\u0001\u0012\u0005\uffff\u0001\u0006\u0001\u000d\u0001\uffff\u0001\u000c\u0001\uffff\u0002\u0009\u0006\uffff\u0001\u0002\u0001\u0010",
				"\u0001\uffff",
				"\u0001\uffff",
				"\u0001\uffff",
				"\u0001\uffff",
				"\u0001\uffff",
				"\u0001\uffff",
				"\u0001\uffff",
				"\u0001\uffff",
				"\u0001\uffff",
				"\u0001\uffff",
				"\u0001\uffff",
				"\u0001\uffff",
				"\u0001\uffff",
				"\u0001\uffff",
				"\u0001\uffff",
				"\u0001\uffff",
				"\u0001\uffff",
				"\u0001\uffff",
				"",
				"",
				""
			};

		/// <summary>
		/// As in DFA42, the unpacked arrays are per type and are shared by every DFA43 instance.
		/// </summary>
		static readonly short[] DFA43_eot = DFA.UnpackEncodedString(DFA43_eotS);
		static readonly short[] DFA43_eof = DFA.UnpackEncodedString(DFA43_eofS);
		static readonly char[] DFA43_min = DFA.UnpackEncodedStringToUnsignedChars(DFA43_minS);
		static readonly char[] DFA43_max = DFA.UnpackEncodedStringToUnsignedChars(DFA43_maxS);
		static readonly short[] DFA43_accept = DFA.UnpackEncodedString(DFA43_acceptS);
		static readonly short[] DFA43_special = DFA.UnpackEncodedString(DFA43_specialS);
		static readonly short[][] DFA43_transition;

		static DFA43()
		{
			int numStates = DFA43_transitionS.Length;
			DFA43_transition = new short[numStates][];
			for ( int i=0; i < numStates; i++ )
			{
				DFA43_transition[i] = DFA.UnpackEncodedString(DFA43_transitionS[i]);
			}
		}

		/// <summary>
		/// The parser's special-state handler is handed to the base constructor, because some
		/// states here cannot be settled by the tables and are resolved by calling it.
		/// </summary>
		public DFA43( BaseRecognizer recognizer, SpecialStateTransitionHandler specialStateTransition )
			: base(specialStateTransition)
		{
			this.recognizer = recognizer;
			// Decision 43 is the one used by standAloneExpression through dfa43.Predict.
			this.decisionNumber = 43;
			this.eot = DFA43_eot;
			this.eof = DFA43_eof;
			this.min = DFA43_min;
			this.max = DFA43_max;
			this.accept = DFA43_accept;
			this.special = DFA43_special;
			this.transition = DFA43_transition;
		}
		public override string Description { get { return "155:1: standAloneExpression : ( expression EOF -> ^( expression ) | atomicExpression EOF -> ^( atomicExpression ) | parenthesizedExpression EOF -> ^( parenthesizedExpression ) );"; } }
		public override void Error(NoViableAltException nvae)
		{
		}
	}

	/// <summary>
	/// Predicts which of expression's ten alternatives applies, over twenty-eight states. Row 17 is
	/// empty while row 18 is not, so the states without transitions are not all at the end.
	/// </summary>
	private class DFA44 : DFA
	{
		const string DFA44_eotS =
			"\u001c\uffff";
		const string DFA44_eofS =
			"\u001c\uffff";
		const string DFA44_minS =
			"\u0001\u0007\u001b\u0000";
		const string DFA44_maxS =
			"\u0001\u0070\u001b\u0000";
		const string DFA44_acceptS =
			"\u0011\uffff\u0001\u0001\u0001\uffff\u0001\u0002\u0001\u0005\u0001\u0003\u0001\u0006\u0001\u0007\u0001\u0004\u0001\u0008\u0001\u0009\u0001\u000a";
		/// <summary>
		/// Like DFA43, this string routes most of the states reached from state 0 to the
		/// special-state handler, by case number.
		/// </summary>
		const string DFA44_specialS =
			"\u0001\uffff\u0001\u0000\u0001\u0001\u0001\u0002\u0001\u0003\u0001\u0004\u0001\u0005\u0001\u0006\u0001\u0007\u0001\u0008\u0001\u0009\u0001\u000a\u0001\u000b\u0001\u000c\u0001\u000d\u0001\u000e\u0001\u000f\u0001\uffff\u0001\u0010\u0009\uffff}>";
		static readonly string[] DFA44_transitionS =
			{
				"\u0001\u000d\u0001\uffff\u0001\u0007\u0004\uffff\u0001\u000e\u0001\u000d\u0001\u000b\u0001\u000a\u0007\uffff\u0001\u000f\u0007\uffff\u0001\u0005\u0001\uffff\u0001\u0011\u0002\uffff\u0001\u0003\u0006\uffff\u0001\u0001\u0012\uffff\u0001\u000d\u0002\uffff\u0001\u000d\u0001\u0008\u0008\uffff\u0001\u0004\u0008\uffff\u0001\u0008\u0005\uffff\u0001\u0012\u0005\uffff\u0001\u0006\u0001\u000d\u0001\uffff\u0001\u000c\u0001\uffff\u0002\u0009\u0006\uffff\u0001\u0002\u0001\u0010",
				"\u0001\uffff",
				"\u0001\uffff",
				"\u0001\uffff",
				"\u0001\uffff",
				"\u0001\uffff",
				"\u0001\uffff",
				"\u0001\uffff",
				"\u0001\uffff",
				"\u0001\uffff",
				"\u0001\uffff",
				"\u0001\uffff",
				"\u0001\uffff",
				"\u0001\uffff",
				"\u0001\uffff",
				"\u0001\uffff",
				"\u0001\uffff",
				"",
				"\u0001\uffff",
				"",
				"",
				"",
				"",
				"",
				"",
				"",
				"",
				""
			};

		/// <summary>
		/// These tables are unpacked once per type and are shared by every instance built through
		/// the constructor below.
		/// </summary>
		static readonly short[] DFA44_eot = DFA.UnpackEncodedString(DFA44_eotS);
		static readonly short[] DFA44_eof = DFA.UnpackEncodedString(DFA44_eofS);
		static readonly char[] DFA44_min = DFA.UnpackEncodedStringToUnsignedChars(DFA44_minS);
		static readonly char[] DFA44_max = DFA.UnpackEncodedStringToUnsignedChars(DFA44_maxS);
		static readonly short[] DFA44_accept = DFA.UnpackEncodedString(DFA44_acceptS);
		static readonly short[] DFA44_special = DFA.UnpackEncodedString(DFA44_specialS);
		static readonly short[][] DFA44_transition;

		static DFA44()
		{
			int numStates = DFA44_transitionS.Length;
			DFA44_transition = new short[numStates][];
			for ( int i=0; i < numStates; i++ )
			{
				DFA44_transition[i] = DFA.UnpackEncodedString(DFA44_transitionS[i]);
			}
		}

		/// <summary>
		/// This constructor takes the special-state handler, for the same reason as DFA43.
		/// </summary>
		public DFA44( BaseRecognizer recognizer, SpecialStateTransitionHandler specialStateTransition )
			: base(specialStateTransition)
		{
			this.recognizer = recognizer;
			this.decisionNumber = 44;
			this.eot = DFA44_eot;
			this.eof = DFA44_eof;
			this.min = DFA44_min;
			this.max = DFA44_max;
			this.accept = DFA44_accept;
			this.special = DFA44_special;
			this.transition = DFA44_transition;
		}
		public override string Description { get { return "207:1: expression : ( conditionalOrExpression | nestedStatement | functionCall | aggregationFunctionCall | parenthesizedExpression | memberAccess | literal | environmentAccess | parameterAccess | set );"; } }
		public override void Error(NoViableAltException nvae)
		{
		}
	}

	/// <summary>
	/// Predicts which of functionCall's five alternatives applies, over ten states. Rows 0 to 4
	/// carry transitions and rows 5 to 9 are empty.
	/// </summary>
	private class DFA50 : DFA
	{
		const string DFA50_eotS =
			"\u000a\uffff";
		const string DFA50_eofS =
			"\u000a\uffff";
		const string DFA50_minS =
			"\u0001\u0009\u0001\u0026\u0001\u002d\u0001\u0007\u0001\u0017\u0005\u0000";
		/// <summary>
		/// The max entries of the first five states differ from their min entries, so several token
		/// types can advance from those states.
		/// </summary>
		const string DFA50_maxS =
			"\u0001\u006f\u0001\u0026\u0001\u002d\u0001\u0070\u0001\u0059\u0005\u0000";
		const string DFA50_acceptS =
			"\u0005\uffff\u0001\u0001\u0001\u0002\u0001\u0003\u0001\u0004\u0001\u0005";
		const string DFA50_specialS =
			"\u000a\uffff}>";
		static readonly string[] DFA50_transitionS =
			{
				"\u0001\u0009\u0006\uffff\u0002\u0009\u000f\uffff\u0001\u0009\u0004\uffff\u0001\u0008\u001d\uffff\u0001\u0009\u0008\uffff\u0001\u0009\u0008\uffff\u0001\u0009\u000b\uffff\u0001\u0009\u0002\uffff\u0001\u0009\u0001\uffff\u0002\u0009\u0006\uffff\u0001\u0001",
				"\u0001\u0002",
				"\u0001\u0003",
				"\u0001\u0007\u0001\uffff\u0001\u0007\u0004\uffff\u0004\u0007\u0007\uffff\u0001\u0007\u0007\uffff\u0001\u0007\u0001\uffff\u0001\u0007\u0002\uffff\u0001\u0004\u0006\uffff\u0001\u0007\u0012\uffff\u0001\u0007\u0002\uffff\u0002\u0007\u0008\uffff\u0001\u0007\u0008\uffff\u0001\u0007\u0002\uffff\u0001\u0005\u0002\uffff\u0001\u0007\u0005\uffff\u0002\u0007\u0001\uffff\u0001\u0007\u0001\uffff\u0002\u0007\u0006\uffff\u0002\u0007",
				"\u0001\u0007\u0041\uffff\u0001\u0006",
				"",
				"",
				"",
				"",
				""
			};

		static readonly short[] DFA50_eot = DFA.UnpackEncodedString(DFA50_eotS);
		static readonly short[] DFA50_eof = DFA.UnpackEncodedString(DFA50_eofS);
		static readonly char[] DFA50_min = DFA.UnpackEncodedStringToUnsignedChars(DFA50_minS);
		static readonly char[] DFA50_max = DFA.UnpackEncodedStringToUnsignedChars(DFA50_maxS);
		static readonly short[] DFA50_accept = DFA.UnpackEncodedString(DFA50_acceptS);
		static readonly short[] DFA50_special = DFA.UnpackEncodedString(DFA50_specialS);
		static readonly short[][] DFA50_transition;

		static DFA50()
		{
			int numStates = DFA50_transitionS.Length;
			DFA50_transition = new short[numStates][];
			for ( int i=0; i < numStates; i++ )
			{
				DFA50_transition[i] = DFA.UnpackEncodedString(DFA50_transitionS[i]);
			}
		}

		/// <summary>
		/// As with DFA42, no special-state handler is passed, so prediction for functionCall relies
		/// on the tables alone.
		/// </summary>
		public DFA50( BaseRecognizer recognizer )
		{
			this.recognizer = recognizer;
			this.decisionNumber = 50;
			this.eot = DFA50_eot;
			this.eof = DFA50_eof;
			this.min = DFA50_min;
			this.max = DFA50_max;
			this.accept = DFA50_accept;
			this.special = DFA50_special;
			this.transition = DFA50_transition;
		}
		/// <summary>
		/// This description carries no line prefix, unlike those of DFA42, DFA43 and DFA44.
		/// </summary>
		public override string Description { get { return "functionCall : ( functionNameLiteral LEFTROUNDBR RIGHTROUNDBR -> ^( FUNCTION functionNameLiteral ) | functionNameLiteral LEFTROUNDBR IDENTIFIER RIGHTROUNDBR -> ^( FUNCTION functionNameLiteral IDENTIFIER ) | functionNameLiteral LEFTROUNDBR expression ( ',' expression )* RIGHTROUNDBR -> ^( FUNCTION functionNameLiteral ( expression )+ ) | memberAccess functionNameLiteral LEFTROUNDBR expression ( ',' expression )* RIGHTROUNDBR -> ^( FUNCTION functionNameLiteral memberAccess ( expression )+ ) | literal functionNameLiteral LEFTROUNDBR expression ( ',' expression )* RIGHTROUNDBR -> ^( FUNCTION functionNameLiteral literal ( expression )+ ) );"; } }
		public override void Error(NoViableAltException nvae)
		{
		}
	}

	/// <summary>
	/// Predicts which of inExpression's four alternatives applies, over twenty-three states. The
	/// last four rows are empty.
	/// </summary>
	private class DFA58 : DFA
	{
		const string DFA58_eotS =
			"\u0017\uffff";
		const string DFA58_eofS =
			"\u0017\uffff";
		const string DFA58_minS =
			"\u0001\u0007\u0016\u0000";
		const string DFA58_maxS =
			"\u0001\u0070\u0016\u0000";
		const string DFA58_acceptS =
			"\u0013\uffff\u0001\u0001\u0001\u0002\u0001\u0003\u0001\u0004";
		/// <summary>
		/// Each case number in this string selects a branch of the special-state handler that this
		/// instance receives. The case numbers must stay in step with that handler.
		/// </summary>
		const string DFA58_specialS =
			"\u0001\uffff\u0001\u0000\u0001\u0001\u0001\u0002\u0001\u0003\u0001\u0004\u0001\u0005\u0001\u0006\u0001\u0007\u0001\u0008\u0001\u0009\u0001\u000a\u0001\u000b\u0001\u000c\u0001\u000d\u0001\u000e\u0001\u000f\u0001\u0010\u0001\u0011\u0004\uffff}>";
		static readonly string[] DFA58_transitionS =
			{
				"\u0001\u000d\u0001\uffff\u0001\u0007\u0004\uffff\u0001\u000e\u0001\u000d\u0001\u000b\u0001\u000a\u0007\uffff\u0001\u000f\u0007\uffff\u0001\u0005\u0001\uffff\u0001\u0011\u0002\uffff\u0001\u0003\u0006\uffff\u0001\u0001\u0012\uffff\u0001\u000d\u0002\uffff\u0001\u000d\u0001\u0008\u0008\uffff\u0001\u0004\u0008\uffff\u0001\u0008\u0005\uffff\u0001\u0012\u0005\uffff\u0001\u0006\u0001\u000d\u0001\uffff\u0001\u000c\u0001\uffff\u0002\u0009\u0006\uffff\u0001\u0002\u0001\u0010",
				"\u0001\uffff",
				"\u0001\uffff",
				"\u0001\uffff",
				"\u0001\uffff",
				"\u0001\uffff",
				"\u0001\uffff",
				"\u0001\uffff",
				"\u0001\uffff",
				"\u0001\uffff",
				"\u0001\uffff",
				"\u0001\uffff",
				"\u0001\uffff",
				"\u0001\uffff",
				"\u0001\uffff",
				"\u0001\uffff",
				"\u0001\uffff",
				"\u0001\uffff",
				"\u0001\uffff",
				"",
				"",
				"",
				""
			};

		static readonly short[] DFA58_eot = DFA.UnpackEncodedString(DFA58_eotS);
		static readonly short[] DFA58_eof = DFA.UnpackEncodedString(DFA58_eofS);
		static readonly char[] DFA58_min = DFA.UnpackEncodedStringToUnsignedChars(DFA58_minS);
		static readonly char[] DFA58_max = DFA.UnpackEncodedStringToUnsignedChars(DFA58_maxS);
		static readonly short[] DFA58_accept = DFA.UnpackEncodedString(DFA58_acceptS);
		static readonly short[] DFA58_special = DFA.UnpackEncodedString(DFA58_specialS);
		static readonly short[][] DFA58_transition;

		static DFA58()
		{
			int numStates = DFA58_transitionS.Length;
			DFA58_transition = new short[numStates][];
			for ( int i=0; i < numStates; i++ )
			{
				DFA58_transition[i] = DFA.UnpackEncodedString(DFA58_transitionS[i]);
			}
		}

		/// <summary>
		/// This constructor takes the special-state handler, because the four inExpression
		/// alternatives all begin with atomicExpression and the tables alone cannot tell them
		/// apart.
		/// </summary>
		public DFA58( BaseRecognizer recognizer, SpecialStateTransitionHandler specialStateTransition )
			: base(specialStateTransition)
		{
			this.recognizer = recognizer;
			this.decisionNumber = 58;
			this.eot = DFA58_eot;
			this.eof = DFA58_eof;
			this.min = DFA58_min;
			this.max = DFA58_max;
			this.accept = DFA58_accept;
			this.special = DFA58_special;
			this.transition = DFA58_transition;
		}
		public override string Description { get { return "inExpression : ( atomicExpression IN parameterAccess -> ^( IN atomicExpression parameterAccess ) | atomicExpression IN set -> ^( IN atomicExpression set ) | atomicExpression IN LEFTROUNDBR expression ( ',' expression )* RIGHTROUNDBR -> ^( IN atomicExpression ^( INLITERALLIST ( expression )+ ) ) | atomicExpression IN functionCall -> ^( IN atomicExpression functionCall ) );"; } }
		public override void Error(NoViableAltException nvae)
		{
		}
	}

	private partial class DFA60 : DFA
	{
		/// <summary>
		/// These min, max, accept and special strings are identical, character for character, to
		/// those of DFA58.
		/// </summary>
		const string DFA60_minS =
			"\u0001\u0007\u0016\u0000";
		const string DFA60_maxS =
			"\u0001\u0070\u0016\u0000";
		const string DFA60_acceptS =
			"\u0013\uffff\u0001\u0001\u0001\u0002\u0001\u0003\u0001\u0004";
		const string DFA60_specialS =
			"\u0001\uffff\u0001\u0000\u0001\u0001\u0001\u0002\u0001\u0003\u0001\u0004\u0001\u0005\u0001\u0006\u0001\u0007\u0001\u0008\u0001\u0009\u0001\u000a\u0001\u000b\u0001\u000c\u0001\u000d\u0001\u000e\u0001\u000f\u0001\u0010\u0001\u0011\u0004\uffff}>";
		/// <summary>
		/// These fields are static readonly, so they can be set only during this type's
		/// initialization, after which every instance shares them.
		/// </summary>
		static readonly string[] DFA60_transitionS;
		static readonly short[] DFA60_eot;
		static readonly short[] DFA60_eof;
		static readonly char[] DFA60_min;
		static readonly char[] DFA60_max;
		static readonly short[] DFA60_accept;
		static readonly short[] DFA60_special;
		static readonly short[][] DFA60_transition;
	}
}
}
