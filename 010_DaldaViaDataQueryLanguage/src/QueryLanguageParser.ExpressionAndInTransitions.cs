/*
 * Resolves two prediction decisions of the query language parser, numbered 44 and 58, in automaton
 * states that the next token alone cannot settle. Given a state number, each method returns the
 * stream to its most recent mark and tries syntactic predicates in a fixed order. It answers with
 * the next automaton state and leaves the stream where it found it. Both methods read and set the
 * parser's shared backtracking state: during a speculative parse an unresolved state sets the
 * failure flag and returns -1. Outside backtracking it becomes a NoViableAltException, which is
 * reported through the automaton and then thrown.
 */
namespace DaldaVia.Data.QueryLanguage 
{

using System;
using Antlr.Runtime;
using IList 		= System.Collections.IList;
using ArrayList 	= System.Collections.ArrayList;

using IDictionary	= System.Collections.IDictionary;
using Hashtable 	= System.Collections.Hashtable;

using List       = System.Collections.Generic.List<object>;
public partial class QueryLanguageParser : Parser
{
    /// <summary>
    /// Maps a special state of decision 44 (case labels 0 to 16) to the next automaton state by
    /// running predicates, and the first predicate that succeeds wins. In every case synpred59 is
    /// tried first and leads to 17, so it outranks the other alternatives. Cases 0 to 15 can end
    /// with every predicate false, which falls through to the error handling below. Case 16 cannot,
    /// because its last branch goes to 27 without a test.
    /// </summary>
    private int SpecialStateTransition44(DFA dfa, int s, IIntStream _input) //throws NoViableAltException
    {
    	// The stream is cast to a token stream here; a stream that does not implement ITokenStream
    	// makes this cast throw InvalidCastException before any state is examined.
    	ITokenStream input = (ITokenStream)_input;
    	// Each case overwrites s with -1 or a target state, so the entry state is kept here for
    	// the exception built after the switch.
    	int _s = s;
        // A state number outside 0 to 16 matches no case and goes straight to the failure path
        // after the switch.
        switch ( s )
        {
               	case 0 : 
                   	int LA44_56 = input.LA(1);
                   	 
                   	// The current position is saved before the rewind, so that both the rewind and
                   	// whatever the predicates consume can be undone by the Seek below.
                   	int index44_56 = input.Index;
                   	// Rewind moves the stream back to its most recently set mark, so the
                   	// predicates are judged from that marked position rather than from how far the
                   	// automaton has already read.
                   	input.Rewind();
                   	// -1 means no alternative has been chosen; it stays -1 only if every predicate
                   	// in the case fails.
                   	s = -1;
                   	// Predicates run top to bottom and stop at the first success. For example, if
                   	// synpred59 fails and synpred60 succeeds, state 19 is chosen and synpred63
                   	// never runs.
                   	if ( (EvaluatePredicate(synpred59_QueryLanguage_fragment)) ) { s = 17; }

                   	else if ( (EvaluatePredicate(synpred60_QueryLanguage_fragment)) ) { s = 19; }

                   	else if ( (EvaluatePredicate(synpred63_QueryLanguage_fragment)) ) { s = 20; }

                   	 
                   	// Seeking to the saved index puts the stream back at its entry position
                   	// whether or not a state was chosen, so later lookahead is not shifted by the
                   	// rewind or by the predicates.
                   	input.Seek(index44_56);
                   	// A chosen state is returned at once; a -1 result breaks out of the switch
                   	// into the failure path.
                   	if ( s >= 0 ) return s;
                   	break;

               	// Unlike case 0, this state offers only synpred61, leading to 21, as the
               	// alternative to synpred59.
               	case 1 : 
                   	int LA44_59 = input.LA(1);
                   	 
                   	int index44_59 = input.Index;
                   	input.Rewind();
                   	s = -1;
                   	if ( (EvaluatePredicate(synpred59_QueryLanguage_fragment)) ) { s = 17; }

                   	else if ( (EvaluatePredicate(synpred61_QueryLanguage_fragment)) ) { s = 21; }

                   	 
                   	input.Seek(index44_59);
                   	if ( s >= 0 ) return s;
                   	break;

               	// Adds synpred64, leading to 22, as a third choice after synpred59 and synpred61.
               	case 2 : 
                   	int LA44_60 = input.LA(1);
                   	 
                   	int index44_60 = input.Index;
                   	input.Rewind();
                   	s = -1;
                   	if ( (EvaluatePredicate(synpred59_QueryLanguage_fragment)) ) { s = 17; }

                   	else if ( (EvaluatePredicate(synpred61_QueryLanguage_fragment)) ) { s = 21; }

                   	else if ( (EvaluatePredicate(synpred64_QueryLanguage_fragment)) ) { s = 22; }

                   	 
                   	input.Seek(index44_60);
                   	if ( s >= 0 ) return s;
                   	break;

               	// Cases 3 to 11 all run the same list: synpred59, synpred61 and synpred65 in that
               	// order, choosing 17, 21 or 23. For example, if only synpred65 holds, the result
               	// is 23.
               	case 3 : 
                   	int LA44_61 = input.LA(1);
                   	 
                   	int index44_61 = input.Index;
                   	input.Rewind();
                   	s = -1;
                   	if ( (EvaluatePredicate(synpred59_QueryLanguage_fragment)) ) { s = 17; }

                   	else if ( (EvaluatePredicate(synpred61_QueryLanguage_fragment)) ) { s = 21; }

                   	else if ( (EvaluatePredicate(synpred65_QueryLanguage_fragment)) ) { s = 23; }

                   	 
                   	input.Seek(index44_61);
                   	if ( s >= 0 ) return s;
                   	break;

               	case 4 : 
                   	int LA44_62 = input.LA(1);
                   	 
                   	int index44_62 = input.Index;
                   	input.Rewind();
                   	s = -1;
                   	if ( (EvaluatePredicate(synpred59_QueryLanguage_fragment)) ) { s = 17; }

                   	else if ( (EvaluatePredicate(synpred61_QueryLanguage_fragment)) ) { s = 21; }

                   	else if ( (EvaluatePredicate(synpred65_QueryLanguage_fragment)) ) { s = 23; }

                   	 
                   	input.Seek(index44_62);
                   	if ( s >= 0 ) return s;
                   	break;

               	case 5 : 
                   	int LA44_65 = input.LA(1);
                   	 
                   	int index44_65 = input.Index;
                   	input.Rewind();
                   	s = -1;
                   	if ( (EvaluatePredicate(synpred59_QueryLanguage_fragment)) ) { s = 17; }

                   	else if ( (EvaluatePredicate(synpred61_QueryLanguage_fragment)) ) { s = 21; }

                   	else if ( (EvaluatePredicate(synpred65_QueryLanguage_fragment)) ) { s = 23; }

                   	 
                   	input.Seek(index44_65);
                   	if ( s >= 0 ) return s;
                   	break;

               	case 6 : 
                   	int LA44_66 = input.LA(1);
                   	 
                   	int index44_66 = input.Index;
                   	input.Rewind();
                   	s = -1;
                   	if ( (EvaluatePredicate(synpred59_QueryLanguage_fragment)) ) { s = 17; }

                   	else if ( (EvaluatePredicate(synpred61_QueryLanguage_fragment)) ) { s = 21; }

                   	else if ( (EvaluatePredicate(synpred65_QueryLanguage_fragment)) ) { s = 23; }

                   	 
                   	input.Seek(index44_66);
                   	if ( s >= 0 ) return s;
                   	break;

               	case 7 : 
                   	int LA44_67 = input.LA(1);
                   	 
                   	int index44_67 = input.Index;
                   	input.Rewind();
                   	s = -1;
                   	if ( (EvaluatePredicate(synpred59_QueryLanguage_fragment)) ) { s = 17; }

                   	else if ( (EvaluatePredicate(synpred61_QueryLanguage_fragment)) ) { s = 21; }

                   	else if ( (EvaluatePredicate(synpred65_QueryLanguage_fragment)) ) { s = 23; }

                   	 
                   	input.Seek(index44_67);
                   	if ( s >= 0 ) return s;
                   	break;

               	case 8 : 
                   	int LA44_68 = input.LA(1);
                   	 
                   	int index44_68 = input.Index;
                   	input.Rewind();
                   	s = -1;
                   	if ( (EvaluatePredicate(synpred59_QueryLanguage_fragment)) ) { s = 17; }

                   	else if ( (EvaluatePredicate(synpred61_QueryLanguage_fragment)) ) { s = 21; }

                   	else if ( (EvaluatePredicate(synpred65_QueryLanguage_fragment)) ) { s = 23; }

                   	 
                   	input.Seek(index44_68);
                   	if ( s >= 0 ) return s;
                   	break;

               	case 9 : 
                   	int LA44_69 = input.LA(1);
                   	 
                   	int index44_69 = input.Index;
                   	input.Rewind();
                   	s = -1;
                   	if ( (EvaluatePredicate(synpred59_QueryLanguage_fragment)) ) { s = 17; }

                   	else if ( (EvaluatePredicate(synpred61_QueryLanguage_fragment)) ) { s = 21; }

                   	else if ( (EvaluatePredicate(synpred65_QueryLanguage_fragment)) ) { s = 23; }

                   	 
                   	input.Seek(index44_69);
                   	if ( s >= 0 ) return s;
                   	break;

               	case 10 : 
                   	int LA44_70 = input.LA(1);
                   	 
                   	int index44_70 = input.Index;
                   	input.Rewind();
                   	s = -1;
                   	if ( (EvaluatePredicate(synpred59_QueryLanguage_fragment)) ) { s = 17; }

                   	else if ( (EvaluatePredicate(synpred61_QueryLanguage_fragment)) ) { s = 21; }

                   	else if ( (EvaluatePredicate(synpred65_QueryLanguage_fragment)) ) { s = 23; }

                   	 
                   	input.Seek(index44_70);
                   	if ( s >= 0 ) return s;
                   	break;

               	case 11 : 
                   	int LA44_71 = input.LA(1);
                   	 
                   	int index44_71 = input.Index;
                   	input.Rewind();
                   	s = -1;
                   	if ( (EvaluatePredicate(synpred59_QueryLanguage_fragment)) ) { s = 17; }

                   	else if ( (EvaluatePredicate(synpred61_QueryLanguage_fragment)) ) { s = 21; }

                   	else if ( (EvaluatePredicate(synpred65_QueryLanguage_fragment)) ) { s = 23; }

                   	 
                   	input.Seek(index44_71);
                   	if ( s >= 0 ) return s;
                   	break;

               	// Cases 12 and 13 offer only synpred62, leading to 24, as the alternative to
               	// synpred59.
               	case 12 : 
                   	int LA44_73 = input.LA(1);
                   	 
                   	int index44_73 = input.Index;
                   	input.Rewind();
                   	s = -1;
                   	if ( (EvaluatePredicate(synpred59_QueryLanguage_fragment)) ) { s = 17; }

                   	else if ( (EvaluatePredicate(synpred62_QueryLanguage_fragment)) ) { s = 24; }

                   	 
                   	input.Seek(index44_73);
                   	if ( s >= 0 ) return s;
                   	break;

               	case 13 : 
                   	int LA44_74 = input.LA(1);
                   	 
                   	int index44_74 = input.Index;
                   	input.Rewind();
                   	s = -1;
                   	if ( (EvaluatePredicate(synpred59_QueryLanguage_fragment)) ) { s = 17; }

                   	else if ( (EvaluatePredicate(synpred62_QueryLanguage_fragment)) ) { s = 24; }

                   	 
                   	input.Seek(index44_74);
                   	if ( s >= 0 ) return s;
                   	break;

               	// This state pairs synpred59 with synpred66, which leads to 25.
               	case 14 : 
                   	int LA44_75 = input.LA(1);
                   	 
                   	int index44_75 = input.Index;
                   	input.Rewind();
                   	s = -1;
                   	if ( (EvaluatePredicate(synpred59_QueryLanguage_fragment)) ) { s = 17; }

                   	else if ( (EvaluatePredicate(synpred66_QueryLanguage_fragment)) ) { s = 25; }

                   	 
                   	input.Seek(index44_75);
                   	if ( s >= 0 ) return s;
                   	break;

               	// This state pairs synpred59 with synpred67, which leads to 26.
               	case 15 : 
                   	int LA44_104 = input.LA(1);
                   	 
                   	int index44_104 = input.Index;
                   	input.Rewind();
                   	s = -1;
                   	if ( (EvaluatePredicate(synpred59_QueryLanguage_fragment)) ) { s = 17; }

                   	else if ( (EvaluatePredicate(synpred67_QueryLanguage_fragment)) ) { s = 26; }

                   	 
                   	input.Seek(index44_104);
                   	if ( s >= 0 ) return s;
                   	break;

               	case 16 : 
                   	int LA44_106 = input.LA(1);
                   	 
                   	int index44_106 = input.Index;
                   	input.Rewind();
                   	s = -1;
                   	// The unconditional else makes this the only case of decision 44 that always
                   	// yields a state: 17 if synpred59 holds, 27 otherwise.
                   	if ( (EvaluatePredicate(synpred59_QueryLanguage_fragment)) ) { s = 17; }

                   	else  { s = 27; }

                   	 
                   	input.Seek(index44_106);
                   	if ( s >= 0 ) return s;
                   	break;
        }
        // While backtracking, failure is signalled through the shared state.failed flag and a -1
        // result, so the enclosing speculative parse can report false without unwinding. Only a
        // non-speculative parse reaches the exception.
        if (state.backtracking > 0) {state.failed = true; return -1;}
        // The exception carries the automaton's description, decision number 44 and the entry
        // state saved in _s, not the -1 left in s.
        NoViableAltException nvae20 =
            new NoViableAltException(dfa.Description, 44, _s, input);
        // The automaton is told of the error before the throw, so its error handling runs even if
        // a caller later catches the exception.
        dfa.Error(nvae20);
        // No state is returned on this path; the exception ends the prediction.
        throw nvae20;
    }

    /// <summary>
    /// Resolves the special states of decision 58 the same way. Every case from 0 to 17 tries
    /// synpred89, synpred90 and synpred92 in that order for states 19, 20 and 21, and otherwise
    /// falls back to 22. Because of that fallback, no case can leave s at -1. The failure path
    /// below is reached only for a state number outside 0 to 17.
    /// </summary>
    private int SpecialStateTransition58(DFA dfa, int s, IIntStream _input) //throws NoViableAltException
    {
    	ITokenStream input = (ITokenStream)_input;
    	// Kept for the exception, since each case replaces s before leaving the switch.
    	int _s = s;
        switch ( s )
        {
               	// For example, if synpred89 and synpred90 fail and synpred92 succeeds, the result
               	// is 21; if all three fail, the result is 22.
               	case 0 : 
                   	int LA58_57 = input.LA(1);
                   	 
                   	// Saved so that the Seek below can undo both the rewind and anything the
                   	// predicates consume.
                   	int index58_57 = input.Index;
                   	// As in decision 44, the predicates are judged from the stream's most recent
                   	// mark, not from the automaton's current read position.
                   	input.Rewind();
                   	s = -1;
                   	// The order matters when more than one predicate would hold: synpred89
                   	// outranks synpred90, which outranks synpred92.
                   	if ( (EvaluatePredicate(synpred89_QueryLanguage_fragment)) ) { s = 19; }

                   	else if ( (EvaluatePredicate(synpred90_QueryLanguage_fragment)) ) { s = 20; }

                   	else if ( (EvaluatePredicate(synpred92_QueryLanguage_fragment)) ) { s = 21; }

                   	else  { s = 22; }

                   	 
                   	// The entry position is restored after the predicates have run, whichever
                   	// state was picked.
                   	input.Seek(index58_57);
                   	// Inside this decision the test always passes, because the else branch above
                   	// guarantees a target state.
                   	if ( s >= 0 ) return s;
                   	break;

               	case 1 : 
                   	int LA58_59 = input.LA(1);
                   	 
                   	int index58_59 = input.Index;
                   	input.Rewind();
                   	s = -1;
                   	if ( (EvaluatePredicate(synpred89_QueryLanguage_fragment)) ) { s = 19; }

                   	else if ( (EvaluatePredicate(synpred90_QueryLanguage_fragment)) ) { s = 20; }

                   	else if ( (EvaluatePredicate(synpred92_QueryLanguage_fragment)) ) { s = 21; }

                   	else  { s = 22; }

                   	 
                   	input.Seek(index58_59);
                   	if ( s >= 0 ) return s;
                   	break;

               	case 2 : 
                   	int LA58_61 = input.LA(1);
                   	 
                   	int index58_61 = input.Index;
                   	input.Rewind();
                   	s = -1;
                   	if ( (EvaluatePredicate(synpred89_QueryLanguage_fragment)) ) { s = 19; }

                   	else if ( (EvaluatePredicate(synpred90_QueryLanguage_fragment)) ) { s = 20; }

                   	else if ( (EvaluatePredicate(synpred92_QueryLanguage_fragment)) ) { s = 21; }

                   	else  { s = 22; }

                   	 
                   	input.Seek(index58_61);
                   	if ( s >= 0 ) return s;
                   	break;

               	case 3 : 
                   	int LA58_63 = input.LA(1);
                   	 
                   	int index58_63 = input.Index;
                   	input.Rewind();
                   	s = -1;
                   	if ( (EvaluatePredicate(synpred89_QueryLanguage_fragment)) ) { s = 19; }

                   	else if ( (EvaluatePredicate(synpred90_QueryLanguage_fragment)) ) { s = 20; }

                   	else if ( (EvaluatePredicate(synpred92_QueryLanguage_fragment)) ) { s = 21; }

                   	else  { s = 22; }

                   	 
                   	input.Seek(index58_63);
                   	if ( s >= 0 ) return s;
                   	break;

               	case 4 : 
                   	int LA58_64 = input.LA(1);
                   	 
                   	int index58_64 = input.Index;
                   	input.Rewind();
                   	s = -1;
                   	if ( (EvaluatePredicate(synpred89_QueryLanguage_fragment)) ) { s = 19; }

                   	else if ( (EvaluatePredicate(synpred90_QueryLanguage_fragment)) ) { s = 20; }

                   	else if ( (EvaluatePredicate(synpred92_QueryLanguage_fragment)) ) { s = 21; }

                   	else  { s = 22; }

                   	 
                   	input.Seek(index58_64);
                   	if ( s >= 0 ) return s;
                   	break;

               	case 5 : 
                   	int LA58_65 = input.LA(1);
                   	 
                   	int index58_65 = input.Index;
                   	input.Rewind();
                   	s = -1;
                   	if ( (EvaluatePredicate(synpred89_QueryLanguage_fragment)) ) { s = 19; }

                   	else if ( (EvaluatePredicate(synpred90_QueryLanguage_fragment)) ) { s = 20; }

                   	else if ( (EvaluatePredicate(synpred92_QueryLanguage_fragment)) ) { s = 21; }

                   	else  { s = 22; }

                   	 
                   	input.Seek(index58_65);
                   	if ( s >= 0 ) return s;
                   	break;

               	case 6 : 
                   	int LA58_66 = input.LA(1);
                   	 
                   	int index58_66 = input.Index;
                   	input.Rewind();
                   	s = -1;
                   	if ( (EvaluatePredicate(synpred89_QueryLanguage_fragment)) ) { s = 19; }

                   	else if ( (EvaluatePredicate(synpred90_QueryLanguage_fragment)) ) { s = 20; }

                   	else if ( (EvaluatePredicate(synpred92_QueryLanguage_fragment)) ) { s = 21; }

                   	else  { s = 22; }

                   	 
                   	input.Seek(index58_66);
                   	if ( s >= 0 ) return s;
                   	break;

               	case 7 : 
                   	int LA58_68 = input.LA(1);
                   	 
                   	int index58_68 = input.Index;
                   	input.Rewind();
                   	s = -1;
                   	if ( (EvaluatePredicate(synpred89_QueryLanguage_fragment)) ) { s = 19; }

                   	else if ( (EvaluatePredicate(synpred90_QueryLanguage_fragment)) ) { s = 20; }

                   	else if ( (EvaluatePredicate(synpred92_QueryLanguage_fragment)) ) { s = 21; }

                   	else  { s = 22; }

                   	 
                   	input.Seek(index58_68);
                   	if ( s >= 0 ) return s;
                   	break;

               	case 8 : 
                   	int LA58_69 = input.LA(1);
                   	 
                   	int index58_69 = input.Index;
                   	input.Rewind();
                   	s = -1;
                   	if ( (EvaluatePredicate(synpred89_QueryLanguage_fragment)) ) { s = 19; }

                   	else if ( (EvaluatePredicate(synpred90_QueryLanguage_fragment)) ) { s = 20; }

                   	else if ( (EvaluatePredicate(synpred92_QueryLanguage_fragment)) ) { s = 21; }

                   	else  { s = 22; }

                   	 
                   	input.Seek(index58_69);
                   	if ( s >= 0 ) return s;
                   	break;

               	case 9 : 
                   	int LA58_70 = input.LA(1);
                   	 
                   	int index58_70 = input.Index;
                   	input.Rewind();
                   	s = -1;
                   	if ( (EvaluatePredicate(synpred89_QueryLanguage_fragment)) ) { s = 19; }

                   	else if ( (EvaluatePredicate(synpred90_QueryLanguage_fragment)) ) { s = 20; }

                   	else if ( (EvaluatePredicate(synpred92_QueryLanguage_fragment)) ) { s = 21; }

                   	else  { s = 22; }

                   	 
                   	input.Seek(index58_70);
                   	if ( s >= 0 ) return s;
                   	break;

               	case 10 : 
                   	int LA58_71 = input.LA(1);
                   	 
                   	int index58_71 = input.Index;
                   	input.Rewind();
                   	s = -1;
                   	if ( (EvaluatePredicate(synpred89_QueryLanguage_fragment)) ) { s = 19; }

                   	else if ( (EvaluatePredicate(synpred90_QueryLanguage_fragment)) ) { s = 20; }

                   	else if ( (EvaluatePredicate(synpred92_QueryLanguage_fragment)) ) { s = 21; }

                   	else  { s = 22; }

                   	 
                   	input.Seek(index58_71);
                   	if ( s >= 0 ) return s;
                   	break;

               	case 11 : 
                   	int LA58_72 = input.LA(1);
                   	 
                   	int index58_72 = input.Index;
                   	input.Rewind();
                   	s = -1;
                   	if ( (EvaluatePredicate(synpred89_QueryLanguage_fragment)) ) { s = 19; }

                   	else if ( (EvaluatePredicate(synpred90_QueryLanguage_fragment)) ) { s = 20; }

                   	else if ( (EvaluatePredicate(synpred92_QueryLanguage_fragment)) ) { s = 21; }

                   	else  { s = 22; }

                   	 
                   	input.Seek(index58_72);
                   	if ( s >= 0 ) return s;
                   	break;

               	case 12 : 
                   	int LA58_74 = input.LA(1);
                   	 
                   	int index58_74 = input.Index;
                   	input.Rewind();
                   	s = -1;
                   	if ( (EvaluatePredicate(synpred89_QueryLanguage_fragment)) ) { s = 19; }

                   	else if ( (EvaluatePredicate(synpred90_QueryLanguage_fragment)) ) { s = 20; }

                   	else if ( (EvaluatePredicate(synpred92_QueryLanguage_fragment)) ) { s = 21; }

                   	else  { s = 22; }

                   	 
                   	input.Seek(index58_74);
                   	if ( s >= 0 ) return s;
                   	break;

               	case 13 : 
                   	int LA58_75 = input.LA(1);
                   	 
                   	int index58_75 = input.Index;
                   	input.Rewind();
                   	s = -1;
                   	if ( (EvaluatePredicate(synpred89_QueryLanguage_fragment)) ) { s = 19; }

                   	else if ( (EvaluatePredicate(synpred90_QueryLanguage_fragment)) ) { s = 20; }

                   	else if ( (EvaluatePredicate(synpred92_QueryLanguage_fragment)) ) { s = 21; }

                   	else  { s = 22; }

                   	 
                   	input.Seek(index58_75);
                   	if ( s >= 0 ) return s;
                   	break;

               	case 14 : 
                   	int LA58_78 = input.LA(1);
                   	 
                   	int index58_78 = input.Index;
                   	input.Rewind();
                   	s = -1;
                   	if ( (EvaluatePredicate(synpred89_QueryLanguage_fragment)) ) { s = 19; }

                   	else if ( (EvaluatePredicate(synpred90_QueryLanguage_fragment)) ) { s = 20; }

                   	else if ( (EvaluatePredicate(synpred92_QueryLanguage_fragment)) ) { s = 21; }

                   	else  { s = 22; }

                   	 
                   	input.Seek(index58_78);
                   	if ( s >= 0 ) return s;
                   	break;

               	case 15 : 
                   	int LA58_80 = input.LA(1);
                   	 
                   	int index58_80 = input.Index;
                   	input.Rewind();
                   	s = -1;
                   	if ( (EvaluatePredicate(synpred89_QueryLanguage_fragment)) ) { s = 19; }

                   	else if ( (EvaluatePredicate(synpred90_QueryLanguage_fragment)) ) { s = 20; }

                   	else if ( (EvaluatePredicate(synpred92_QueryLanguage_fragment)) ) { s = 21; }

                   	else  { s = 22; }

                   	 
                   	input.Seek(index58_80);
                   	if ( s >= 0 ) return s;
                   	break;

               	case 16 : 
                   	int LA58_81 = input.LA(1);
                   	 
                   	int index58_81 = input.Index;
                   	input.Rewind();
                   	s = -1;
                   	if ( (EvaluatePredicate(synpred89_QueryLanguage_fragment)) ) { s = 19; }

                   	else if ( (EvaluatePredicate(synpred90_QueryLanguage_fragment)) ) { s = 20; }

                   	else if ( (EvaluatePredicate(synpred92_QueryLanguage_fragment)) ) { s = 21; }

                   	else  { s = 22; }

                   	 
                   	input.Seek(index58_81);
                   	if ( s >= 0 ) return s;
                   	break;

               	// This is the highest special state of decision 58; any s above 17 or below 0
               	// skips the switch entirely.
               	case 17 : 
                   	int LA58_101 = input.LA(1);
                   	 
                   	int index58_101 = input.Index;
                   	input.Rewind();
                   	s = -1;
                   	if ( (EvaluatePredicate(synpred89_QueryLanguage_fragment)) ) { s = 19; }

                   	else if ( (EvaluatePredicate(synpred90_QueryLanguage_fragment)) ) { s = 20; }

                   	else if ( (EvaluatePredicate(synpred92_QueryLanguage_fragment)) ) { s = 21; }

                   	else  { s = 22; }

                   	 
                   	input.Seek(index58_101);
                   	if ( s >= 0 ) return s;
                   	break;
        }
        // The same backtracking rule as decision 44 applies: set the shared failure flag and
        // return -1 instead of throwing.
        if (state.backtracking > 0) {state.failed = true; return -1;}
        // Reports decision 58 and the original state kept in _s.
        NoViableAltException nvae24 =
            new NoViableAltException(dfa.Description, 58, _s, input);
        // The automaton records the error first, and the same exception object is then thrown.
        dfa.Error(nvae24);
        throw nvae24;
    }
}
}
