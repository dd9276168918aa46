/*
 * Resolves two parser decisions that the lookahead tables cannot settle alone, and holds the rule
 * return-scope types and the token-name table. Each SpecialStateTransition method receives a DFA
 * and a state number from 0 to 17, runs one or more syntactic predicates from a fixed stream
 * position, and returns a token-type value as the next state. The stream position is saved and
 * restored around the predicates, so deciding never consumes tokens. If no state matches, the
 * method either flags failure (while backtracking) or throws a NoViableAltException. tokenNames
 * maps token types to display names for TokenNames and for the syntax-error messages the parser
 * builds.
 */
using System.Linq;
using System.Collections;
using Antlr.Runtime;
using Antlr.Runtime.Tree;
using Hashtable = System.Collections.Hashtable;
namespace DaldaVia.Data.QueryLanguage{
public partial class QueryLanguageParser
	: Parser
{

	/// <summary>
	/// Resolves decision 60: every known state runs the same three-predicate chain and yields one
	/// of the values of DEAD, DESC, DIFFERENT or DIV (19 to 22) as the next state.
	/// </summary>
	private int SpecialStateTransition60(DFA dfa, int s, IIntStream _input)
	{
		// The cast fails with InvalidCastException if the DFA passes a stream that is not a token
		// stream.
		ITokenStream input = (ITokenStream) _input;
		// The incoming state is kept in _s because s is overwritten with -1 and then the chosen
		// value, and the error path must report the state that was asked about.
		int _s = s;
		// States 0 to 17 run identical code, so the state number only decides whether a case
		// matches at all.
		switch (s)
		{
		case 0:
			int LA70_14 = input.LA(1);
			 
			// The current position is saved so it can be restored after the predicates have run.
			int index70_14 = input.Index;
			// Rewind moves the stream back to its most recent mark, so the predicates test the
			// input from the start of the decision rather than from wherever the DFA stopped.
			input.Rewind();
			// -1 marks "no alternative chosen"; it only survives if no branch below assigns s.
			s = -1;
			// Predicates are tried in order and the first success wins. Example: if synpred93
			// fails and synpred94 succeeds, s becomes DESC (20); if all three fail, the
			// unconditional branch gives DIV (22).
			if ( (EvaluatePredicate(synpred93_QueryLanguage_fragment)) ) { s = DEAD; }
			else if ( (EvaluatePredicate(synpred94_QueryLanguage_fragment)) ) { s = DESC; }
			else if ( (EvaluatePredicate(synpred96_QueryLanguage_fragment)) ) { s = DIFFERENT; }
			else if ( (true) ) { s = DIV; }

			 
			// Restoring the saved index leaves the stream where the DFA expects it, whatever the
			// predicates consumed.
			input.Seek(index70_14);
			// Because the last branch is unconditional, s is always 19 to 22 here, so every case
			// in 0 to 17 returns.
			if ( s >= 0 ) return s;
			break;

		// Same chain as state 0; only the local names differ.
		case 1:
			int LA70_15 = input.LA(1);
			 
			int index70_15 = input.Index;
			input.Rewind();
			s = -1;
			if ( (EvaluatePredicate(synpred93_QueryLanguage_fragment)) ) { s = DEAD; }
			else if ( (EvaluatePredicate(synpred94_QueryLanguage_fragment)) ) { s = DESC; }
			else if ( (EvaluatePredicate(synpred96_QueryLanguage_fragment)) ) { s = DIFFERENT; }
			else if ( (true) ) { s = DIV; }

			 
			input.Seek(index70_15);
			if ( s >= 0 ) return s;
			break;

		case 2:
			int LA70_16 = input.LA(1);
			 
			int index70_16 = input.Index;
			input.Rewind();
			s = -1;
			if ( (EvaluatePredicate(synpred93_QueryLanguage_fragment)) ) { s = DEAD; }
			else if ( (EvaluatePredicate(synpred94_QueryLanguage_fragment)) ) { s = DESC; }
			else if ( (EvaluatePredicate(synpred96_QueryLanguage_fragment)) ) { s = DIFFERENT; }
			else if ( (true) ) { s = DIV; }

			 
			input.Seek(index70_16);
			if ( s >= 0 ) return s;
			break;

		case 3:
			int LA70_17 = input.LA(1);
			 
			int index70_17 = input.Index;
			input.Rewind();
			s = -1;
			if ( (EvaluatePredicate(synpred93_QueryLanguage_fragment)) ) { s = DEAD; }
			else if ( (EvaluatePredicate(synpred94_QueryLanguage_fragment)) ) { s = DESC; }
			else if ( (EvaluatePredicate(synpred96_QueryLanguage_fragment)) ) { s = DIFFERENT; }
			else if ( (true) ) { s = DIV; }

			 
			input.Seek(index70_17);
			if ( s >= 0 ) return s;
			break;

		case 4:
			int LA70_18 = input.LA(1);
			 
			int index70_18 = input.Index;
			input.Rewind();
			s = -1;
			if ( (EvaluatePredicate(synpred93_QueryLanguage_fragment)) ) { s = DEAD; }
			else if ( (EvaluatePredicate(synpred94_QueryLanguage_fragment)) ) { s = DESC; }
			else if ( (EvaluatePredicate(synpred96_QueryLanguage_fragment)) ) { s = DIFFERENT; }
			else if ( (true) ) { s = DIV; }

			 
			input.Seek(index70_18);
			if ( s >= 0 ) return s;
			break;

		// Same chain as state 0: synpred93, then synpred94, then synpred96, else DIV.
		case 5:
			int LA70_19 = input.LA(1);
			 
			int index70_19 = input.Index;
			input.Rewind();
			s = -1;
			if ( (EvaluatePredicate(synpred93_QueryLanguage_fragment)) ) { s = DEAD; }
			else if ( (EvaluatePredicate(synpred94_QueryLanguage_fragment)) ) { s = DESC; }
			else if ( (EvaluatePredicate(synpred96_QueryLanguage_fragment)) ) { s = DIFFERENT; }
			else if ( (true) ) { s = DIV; }

			 
			input.Seek(index70_19);
			if ( s >= 0 ) return s;
			break;

		case 6:
			int LA70_20 = input.LA(1);
			 
			int index70_20 = input.Index;
			input.Rewind();
			s = -1;
			if ( (EvaluatePredicate(synpred93_QueryLanguage_fragment)) ) { s = DEAD; }
			else if ( (EvaluatePredicate(synpred94_QueryLanguage_fragment)) ) { s = DESC; }
			else if ( (EvaluatePredicate(synpred96_QueryLanguage_fragment)) ) { s = DIFFERENT; }
			else if ( (true) ) { s = DIV; }

			 
			input.Seek(index70_20);
			if ( s >= 0 ) return s;
			break;

		case 7:
			int LA70_21 = input.LA(1);
			 
			int index70_21 = input.Index;
			input.Rewind();
			s = -1;
			if ( (EvaluatePredicate(synpred93_QueryLanguage_fragment)) ) { s = DEAD; }
			else if ( (EvaluatePredicate(synpred94_QueryLanguage_fragment)) ) { s = DESC; }
			else if ( (EvaluatePredicate(synpred96_QueryLanguage_fragment)) ) { s = DIFFERENT; }
			else if ( (true) ) { s = DIV; }

			 
			input.Seek(index70_21);
			if ( s >= 0 ) return s;
			break;

		case 8:
			int LA70_22 = input.LA(1);
			 
			int index70_22 = input.Index;
			input.Rewind();
			s = -1;
			if ( (EvaluatePredicate(synpred93_QueryLanguage_fragment)) ) { s = DEAD; }
			else if ( (EvaluatePredicate(synpred94_QueryLanguage_fragment)) ) { s = DESC; }
			else if ( (EvaluatePredicate(synpred96_QueryLanguage_fragment)) ) { s = DIFFERENT; }
			else if ( (true) ) { s = DIV; }

			 
			input.Seek(index70_22);
			if ( s >= 0 ) return s;
			break;

		case 9:
			int LA70_23 = input.LA(1);
			 
			int index70_23 = input.Index;
			input.Rewind();
			s = -1;
			if ( (EvaluatePredicate(synpred93_QueryLanguage_fragment)) ) { s = DEAD; }
			else if ( (EvaluatePredicate(synpred94_QueryLanguage_fragment)) ) { s = DESC; }
			else if ( (EvaluatePredicate(synpred96_QueryLanguage_fragment)) ) { s = DIFFERENT; }
			else if ( (true) ) { s = DIV; }

			 
			input.Seek(index70_23);
			if ( s >= 0 ) return s;
			break;

		// Same chain as state 0, with the same save, rewind and restore of the stream position.
		case 10:
			int LA70_24 = input.LA(1);
			 
			int index70_24 = input.Index;
			input.Rewind();
			s = -1;
			if ( (EvaluatePredicate(synpred93_QueryLanguage_fragment)) ) { s = DEAD; }
			else if ( (EvaluatePredicate(synpred94_QueryLanguage_fragment)) ) { s = DESC; }
			else if ( (EvaluatePredicate(synpred96_QueryLanguage_fragment)) ) { s = DIFFERENT; }
			else if ( (true) ) { s = DIV; }

			 
			input.Seek(index70_24);
			if ( s >= 0 ) return s;
			break;

		case 11:
			int LA70_25 = input.LA(1);
			 
			int index70_25 = input.Index;
			input.Rewind();
			s = -1;
			if ( (EvaluatePredicate(synpred93_QueryLanguage_fragment)) ) { s = DEAD; }
			else if ( (EvaluatePredicate(synpred94_QueryLanguage_fragment)) ) { s = DESC; }
			else if ( (EvaluatePredicate(synpred96_QueryLanguage_fragment)) ) { s = DIFFERENT; }
			else if ( (true) ) { s = DIV; }

			 
			input.Seek(index70_25);
			if ( s >= 0 ) return s;
			break;

		case 12:
			int LA70_26 = input.LA(1);
			 
			int index70_26 = input.Index;
			input.Rewind();
			s = -1;
			if ( (EvaluatePredicate(synpred93_QueryLanguage_fragment)) ) { s = DEAD; }
			else if ( (EvaluatePredicate(synpred94_QueryLanguage_fragment)) ) { s = DESC; }
			else if ( (EvaluatePredicate(synpred96_QueryLanguage_fragment)) ) { s = DIFFERENT; }
			else if ( (true) ) { s = DIV; }

			 
			input.Seek(index70_26);
			if ( s >= 0 ) return s;
			break;

		case 13:
			int LA70_27 = input.LA(1);
			 
			int index70_27 = input.Index;
			input.Rewind();
			s = -1;
			if ( (EvaluatePredicate(synpred93_QueryLanguage_fragment)) ) { s = DEAD; }
			else if ( (EvaluatePredicate(synpred94_QueryLanguage_fragment)) ) { s = DESC; }
			else if ( (EvaluatePredicate(synpred96_QueryLanguage_fragment)) ) { s = DIFFERENT; }
			else if ( (true) ) { s = DIV; }

			 
			input.Seek(index70_27);
			if ( s >= 0 ) return s;
			break;

		case 14:
			int LA70_28 = input.LA(1);
			 
			int index70_28 = input.Index;
			input.Rewind();
			s = -1;
			if ( (EvaluatePredicate(synpred93_QueryLanguage_fragment)) ) { s = DEAD; }
			else if ( (EvaluatePredicate(synpred94_QueryLanguage_fragment)) ) { s = DESC; }
			else if ( (EvaluatePredicate(synpred96_QueryLanguage_fragment)) ) { s = DIFFERENT; }
			else if ( (true) ) { s = DIV; }

			 
			input.Seek(index70_28);
			if ( s >= 0 ) return s;
			break;

		// Same chain as state 0; any change to the predicate order must be made in all eighteen
		// cases to keep the decision consistent.
		case 15:
			int LA70_29 = input.LA(1);
			 
			int index70_29 = input.Index;
			input.Rewind();
			s = -1;
			if ( (EvaluatePredicate(synpred93_QueryLanguage_fragment)) ) { s = DEAD; }
			else if ( (EvaluatePredicate(synpred94_QueryLanguage_fragment)) ) { s = DESC; }
			else if ( (EvaluatePredicate(synpred96_QueryLanguage_fragment)) ) { s = DIFFERENT; }
			else if ( (true) ) { s = DIV; }

			 
			input.Seek(index70_29);
			if ( s >= 0 ) return s;
			break;

		case 16:
			int LA70_30 = input.LA(1);
			 
			int index70_30 = input.Index;
			input.Rewind();
			s = -1;
			if ( (EvaluatePredicate(synpred93_QueryLanguage_fragment)) ) { s = DEAD; }
			else if ( (EvaluatePredicate(synpred94_QueryLanguage_fragment)) ) { s = DESC; }
			else if ( (EvaluatePredicate(synpred96_QueryLanguage_fragment)) ) { s = DIFFERENT; }
			else if ( (true) ) { s = DIV; }

			 
			input.Seek(index70_30);
			if ( s >= 0 ) return s;
			break;

		// State 17 is the last one handled; any higher or negative state number falls through to
		// the error path below.
		case 17:
			int LA70_31 = input.LA(1);
			 
			int index70_31 = input.Index;
			input.Rewind();
			s = -1;
			if ( (EvaluatePredicate(synpred93_QueryLanguage_fragment)) ) { s = DEAD; }
			else if ( (EvaluatePredicate(synpred94_QueryLanguage_fragment)) ) { s = DESC; }
			else if ( (EvaluatePredicate(synpred96_QueryLanguage_fragment)) ) { s = DIFFERENT; }
			else if ( (true) ) { s = DIV; }

			 
			input.Seek(index70_31);
			if ( s >= 0 ) return s;
			break;

		}
		// While backtracking, a failed decision only sets the failed flag and returns -1, so an
		// enclosing speculative parse can try another alternative instead of aborting.
		if (state.backtracking > 0) {state.failed = true; return -1;}
		// The exception carries the DFA description, decision number 60 and the original state in
		// _s.
		NoViableAltException nvae =
			new NoViableAltException(dfa.Description, 60, _s, input);
		// The DFA is given the exception to report before it is thrown to the caller.
		dfa.Error(nvae);
		throw nvae;
	}

	/// <summary>
	/// Resolves decision 61 with a single predicate: synpred98 succeeding yields DEAD (19),
	/// otherwise DESC (20), for every state from 0 to 17.
	/// </summary>
	private int SpecialStateTransition61(DFA dfa, int s, IIntStream _input) //throws NoViableAltException
	{
			// As in decision 60, the stream must be a token stream or the cast throws.
			ITokenStream input = (ITokenStream)_input;
		int _s = s;
		// All eighteen states share the same two-way test, so the state number only decides
		// whether a case exists.
		switch (s)
		{
		// Example: in state 0, if synpred98 matches from the rewound position the result is 19; if
		// not, the unconditional branch gives 20.
		case 0:
			int LA72_79 = input.LA(1);
			 
			// Saved so that the stream can be put back after the predicate runs.
			int index72_79 = input.Index;
			// Rewinding to the last mark makes the predicate start at the beginning of the
			// decision.
			input.Rewind();
			s = -1;
			if ( (EvaluatePredicate(synpred98_QueryLanguage_fragment)) ) { s = DEAD; }
			else if ( (true) ) { s = DESC; }

			 
			// Restores the position, so evaluating the predicate consumes no tokens.
			input.Seek(index72_79);
			// Always returns here, because the unconditional branch guarantees that s is 19 or 20.
			if ( s >= 0 ) return s;
			break;

		case 1:
			int LA72_80 = input.LA(1);
			 
			int index72_80 = input.Index;
			input.Rewind();
			s = -1;
			if ( (EvaluatePredicate(synpred98_QueryLanguage_fragment)) ) { s = DEAD; }
			else if ( (true) ) { s = DESC; }

			 
			input.Seek(index72_80);
			if ( s >= 0 ) return s;
			break;

		case 2:
			int LA72_81 = input.LA(1);
			 
			int index72_81 = input.Index;
			input.Rewind();
			s = -1;
			if ( (EvaluatePredicate(synpred98_QueryLanguage_fragment)) ) { s = DEAD; }
			else if ( (true) ) { s = DESC; }

			 
			input.Seek(index72_81);
			if ( s >= 0 ) return s;
			break;

		case 3:
			int LA72_82 = input.LA(1);
			 
			int index72_82 = input.Index;
			input.Rewind();
			s = -1;
			if ( (EvaluatePredicate(synpred98_QueryLanguage_fragment)) ) { s = DEAD; }
			else if ( (true) ) { s = DESC; }

			 
			input.Seek(index72_82);
			if ( s >= 0 ) return s;
			break;

		case 4:
			int LA72_83 = input.LA(1);
			 
			int index72_83 = input.Index;
			input.Rewind();
			s = -1;
			if ( (EvaluatePredicate(synpred98_QueryLanguage_fragment)) ) { s = DEAD; }
			else if ( (true) ) { s = DESC; }

			 
			input.Seek(index72_83);
			if ( s >= 0 ) return s;
			break;

		case 5:
			int LA72_84 = input.LA(1);
			 
			int index72_84 = input.Index;
			input.Rewind();
			s = -1;
			if ( (EvaluatePredicate(synpred98_QueryLanguage_fragment)) ) { s = DEAD; }
			else if ( (true) ) { s = DESC; }

			 
			input.Seek(index72_84);
			if ( s >= 0 ) return s;
			break;

		case 6:
			int LA72_85 = input.LA(1);
			 
			int index72_85 = input.Index;
			input.Rewind();
			s = -1;
			if ( (EvaluatePredicate(synpred98_QueryLanguage_fragment)) ) { s = DEAD; }
			else if ( (true) ) { s = DESC; }

			 
			input.Seek(index72_85);
			if ( s >= 0 ) return s;
			break;

		// Same two-way test as state 0.
		case 7:
			int LA72_86 = input.LA(1);
			 
			int index72_86 = input.Index;
			input.Rewind();
			s = -1;
			if ( (EvaluatePredicate(synpred98_QueryLanguage_fragment)) ) { s = DEAD; }
			else if ( (true) ) { s = DESC; }

			 
			input.Seek(index72_86);
			if ( s >= 0 ) return s;
			break;

		case 8:
			int LA72_87 = input.LA(1);
			 
			int index72_87 = input.Index;
			input.Rewind();
			s = -1;
			if ( (EvaluatePredicate(synpred98_QueryLanguage_fragment)) ) { s = DEAD; }
			else if ( (true) ) { s = DESC; }

			 
			input.Seek(index72_87);
			if ( s >= 0 ) return s;
			break;

		case 9:
			int LA72_88 = input.LA(1);
			 
			int index72_88 = input.Index;
			input.Rewind();
			s = -1;
			if ( (EvaluatePredicate(synpred98_QueryLanguage_fragment)) ) { s = DEAD; }
			else if ( (true) ) { s = DESC; }

			 
			input.Seek(index72_88);
			if ( s >= 0 ) return s;
			break;

		case 10:
			int LA72_89 = input.LA(1);
			 
			int index72_89 = input.Index;
			input.Rewind();
			s = -1;
			if ( (EvaluatePredicate(synpred98_QueryLanguage_fragment)) ) { s = DEAD; }
			else if ( (true) ) { s = DESC; }

			 
			input.Seek(index72_89);
			if ( s >= 0 ) return s;
			break;

		case 11:
			int LA72_90 = input.LA(1);
			 
			int index72_90 = input.Index;
			input.Rewind();
			s = -1;
			if ( (EvaluatePredicate(synpred98_QueryLanguage_fragment)) ) { s = DEAD; }
			else if ( (true) ) { s = DESC; }

			 
			input.Seek(index72_90);
			if ( s >= 0 ) return s;
			break;

		case 12:
			int LA72_91 = input.LA(1);
			 
			int index72_91 = input.Index;
			input.Rewind();
			s = -1;
			if ( (EvaluatePredicate(synpred98_QueryLanguage_fragment)) ) { s = DEAD; }
			else if ( (true) ) { s = DESC; }

			 
			input.Seek(index72_91);
			if ( s >= 0 ) return s;
			break;

		case 13:
			int LA72_92 = input.LA(1);
			 
			int index72_92 = input.Index;
			input.Rewind();
			s = -1;
			if ( (EvaluatePredicate(synpred98_QueryLanguage_fragment)) ) { s = DEAD; }
			else if ( (true) ) { s = DESC; }

			 
			input.Seek(index72_92);
			if ( s >= 0 ) return s;
			break;

		case 14:
			int LA72_93 = input.LA(1);
			 
			int index72_93 = input.Index;
			input.Rewind();
			s = -1;
			if ( (EvaluatePredicate(synpred98_QueryLanguage_fragment)) ) { s = DEAD; }
			else if ( (true) ) { s = DESC; }

			 
			input.Seek(index72_93);
			if ( s >= 0 ) return s;
			break;

		case 15:
			int LA72_94 = input.LA(1);
			 
			int index72_94 = input.Index;
			input.Rewind();
			s = -1;
			if ( (EvaluatePredicate(synpred98_QueryLanguage_fragment)) ) { s = DEAD; }
			else if ( (true) ) { s = DESC; }

			 
			input.Seek(index72_94);
			if ( s >= 0 ) return s;
			break;

		case 16:
			int LA72_95 = input.LA(1);
			 
			int index72_95 = input.Index;
			input.Rewind();
			s = -1;
			if ( (EvaluatePredicate(synpred98_QueryLanguage_fragment)) ) { s = DEAD; }
			else if ( (true) ) { s = DESC; }

			 
			input.Seek(index72_95);
			if ( s >= 0 ) return s;
			break;

		// Last state handled; any state outside 0 to 17 reaches the error path below.
		case 17:
			int LA72_96 = input.LA(1);
			 
			int index72_96 = input.Index;
			input.Rewind();
			s = -1;
			if ( (EvaluatePredicate(synpred98_QueryLanguage_fragment)) ) { s = DEAD; }
			else if ( (true) ) { s = DESC; }

			 
			input.Seek(index72_96);
			if ( s >= 0 ) return s;
			break;

		}
		// During backtracking the failure is recorded in state.failed and -1 returned, so no
		// exception escapes a speculative attempt.
		if (state.backtracking > 0) {state.failed = true; return -1;}
		// Reports decision 61 and the original state number kept in _s.
		NoViableAltException nvae =
			new NoViableAltException(dfa.Description, 61, _s, input);
		dfa.Error(nvae);
		// Outside backtracking an unknown state is a hard syntax error for the caller.
		throw nvae;
	}

    /// <summary>
    /// Return scope for a statement match: the base type carries the start and stop tokens, and
    /// Tree carries the AST node built for the match.
    /// </summary>
    public class statement_return : ParserRuleReturnScope<IToken>, IAstRuleReturnScope<object>
    {
    	/// <summary>
    	/// Holds the AST root; it stays null until a rule assigns Tree.
    	/// </summary>
    	private object _tree;
    	public object Tree
    	{
    	    get { return _tree; }
    	    set { _tree = value; }
    	}
    }

    /// <summary>
    /// Same shape as statement_return, for a nested statement match.
    /// </summary>
    public class nestedStatement_return : ParserRuleReturnScope<IToken>, IAstRuleReturnScope<object>
    {
    	private object _tree;
    	public object Tree
    	{
    	    get { return _tree; }
    	    set { _tree = value; }
    	}
    }

    public partial class fromClause_return : ParserRuleReturnScope<IToken>, IAstRuleReturnScope<object>
    {
          /// <summary>
          /// This partial declaration adds only the tree slot; it exposes no Tree accessor of its
          /// own.
          /// </summary>
          private object _tree;
    	
    }



        /// <summary>
        /// Indexed by token type, so each position must match the constant with that value. For
        /// example, "DEAD" sits at index 19, matching DEAD = 19. Indices 0 to 3 are runtime
        /// placeholders, and the three quoted literals sit at 110 to 112, matching T__110 to
        /// T__112. The error builders index this array with the unexpected and actual token types,
        /// guarding EOF (-1) with "unknown", so inserting or reordering an entry silently mislabels
        /// tokens in messages.
        /// </summary>
        internal static readonly string[] tokenNames = new string[] 
        {
        	"<invalid>", 
		"<EOR>", 
		"<DOWN>", 
		"<UP>", 
		"AGGREGATIONFUNCTION", 
		"AND", 
		"ASC", 
		"AVG", 
		"BINARYOPERATOR", 
		"BOOLEANLITERAL", 
		"BY", 
		"COMMENT", 
		"COMPARISON", 
		"CORRELATION", 
		"COUNT", 
		"COUNTDISTINCT", 
		"DATELITERAL", 
		"DATETIMELITERAL", 
		"DATETIMENUM", 
		"DEAD", 
		"DESC", 
		"DIFFERENT", 
		"DIV", 
		"DOT", 
		"DOUBLEQUOTEDSTRING", 
		"ENVIRONMENTACCESS", 
		"EQUAL", 
		"ESC_DOUBLEQUOTE", 
		"ESC_SINGLEQUOTE", 
		"FROM", 
		"FUNCTION", 
		"GREATERTHAN", 
		"GTEQ", 
		"GUIDLITERAL", 
		"GUIDPART", 
		"HASCHANGED", 
		"HASH", 
		"HEX_DIGIT", 
		"IDENTIFIER", 
		"IN", 
		"INCLUDE", 
		"INCLUDEALL", 
		"INCLUDECONDITIONAL", 
		"INLITERALLIST", 
		"LEFTCURLYBR", 
		"LEFTROUNDBR", 
		"LESSTHAN", 
		"LIKE", 
		"LITERALBOOLEAN", 
		"LITERALDATE", 
		"LITERALDATETIME", 
		"LITERALDIV", 
		"LITERALGUID", 
		"LITERALMINUS", 
		"LITERALMOD", 
		"LITERALMULT", 
		"LITERALNULL", 
		"LITERALNUMERIC", 
		"LITERALORDERBY", 
		"LITERALPLUS", 
		"LITERALSTRING", 
		"LITERALTIME", 
		"LOGICALOPERATOR", 
		"LTEQ", 
		"MAX", 
		"MEMBERACCESS", 
		"MEMBERDECLARATOR", 
		"MIN", 
		"MINUS", 
		"MOD", 
		"MULT", 
		"NEW", 
		"NEWLINE", 
		"NEWWITHLITERAL", 
		"NOT", 
		"NOTIN", 
		"NOTLIKE", 
		"NULL", 
		"OR", 
		"ORDER", 
		"ORDERBY", 
		"ORDERBYEXPRESSION", 
		"ORDERBYLEXER", 
		"PARAMETERACCESS", 
		"PLAINDATELITERAL", 
		"PLAINTIMELITERAL", 
		"PLUS", 
		"QUERYOPTION", 
		"RIGHTCURLYBR", 
		"RIGHTROUNDBR", 
		"SELECT", 
		"SELECTLIST", 
		"SET", 
		"SINGLEQUOTEDSTRING", 
		"SKIP", 
		"SOURCE", 
		"STMT", 
		"STRING", 
		"STRINGLITERAL", 
		"SUM", 
		"TAKE", 
		"TIMELITERAL", 
		"Top", 
		"UNSIGNED_FLOAT", 
		"UNSIGNED_INT", 
		"VERSIONINFOONLY", 
		"WHERE", 
		"WHITESPACE", 
		"WITH", 
		"YEARLITERAL", 
		"','", 
		"':'", 
		"'@'"
        };

        /// <summary>
        /// A zero-length array, so it records no per-decision backtracking flags.
        /// </summary>
        private static readonly bool[] decisionCanBacktrack = new bool[0];

}
}
