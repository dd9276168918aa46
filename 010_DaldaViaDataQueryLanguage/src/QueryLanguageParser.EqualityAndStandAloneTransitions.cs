/*
 * Resolves two parser prediction decisions, numbered 35 and 43, where the choice between
 * alternatives cannot be made from the next token alone. Each method takes a DFA special-state
 * number s. It moves the token stream back, tries syntactic predicate fragments in a fixed order,
 * and returns the DFA state tied to the first one that succeeds. The stream position is saved
 * before the trials and restored after them, so choosing a state never moves the parse forward.
 * When no state results, the method either flags failure for an enclosing backtrack through the
 * shared state object, or reports and throws a NoViableAltException.
 */
using System;
using Antlr.Runtime;


using System.Collections.Generic;
using Stack = System.Collections.Generic.Stack<object>;
using List = System.Collections.IList;
using ArrayList = System.Collections.Generic.List<object>;


namespace  DaldaVia.Data.QueryLanguage 
{
public partial class QueryLanguageParser : Parser
{
    /// <summary>
    /// Maps special state s of decision 35 to its next DFA state. For every s from 0 to 17 it
    /// returns 19, 20 or 21 when predicate 34, 35 or 36 succeeds first, and 22 when none does, so
    /// those inputs always return normally. Only an s outside 0–17 reaches the failure code after
    /// the switch.
    /// </summary>
    private int SpecialStateTransition35(DFA dfa, int s, IIntStream _input) //throws NoViableAltException
    {
    	// The cast requires the incoming stream to be a token stream; any other IIntStream raises
    	// InvalidCastException here, before any state is examined.
    	ITokenStream input = (ITokenStream)_input;
    	// Inside the cases s is overwritten with -1 before a target is chosen, so the entry state
    	// number is kept here for the NoViableAltException built after the switch.
    	int _s = s;
        // Only states 0 through 17 are handled; any other s skips every case and goes straight to
        // the failure code below.
        switch ( s )
        {
               	// State 0. The other seventeen cases repeat the same steps with the same
               	// predicates in the same order and the same target states, so a change to the
               	// order or targets has to be made in every case to keep them in agreement.
               	case 0 : 
                   	int LA35_30 = input.LA(1);
                   	 
                   	// Records the token position before any trial parse, so it can be put back
                   	// once the predicates have run, however many tokens they consumed.
                   	int index35_30 = input.Index;
                   	// Moves the stream back to its most recently marked position, so the
                   	// predicates are tried from where the decision began rather than from wherever
                   	// lookahead left it.
                   	input.Rewind();
                   	// -1 means that no alternative has been chosen yet; a non-negative value after
                   	// the branches is a real DFA state.
                   	s = -1;
                   	// Predicates are tried in this order and the first success wins: if both 34
                   	// and 35 would match, state 19 is taken. Reordering the branches changes which
                   	// alternative the parser commits to.
                   	if ( (EvaluatePredicate(synpred34_QueryLanguage_fragment)) ) { s = 19; }

                   	else if ( (EvaluatePredicate(synpred35_QueryLanguage_fragment)) ) { s = 20; }


                   	else if ( (EvaluatePredicate(synpred36_QueryLanguage_fragment)) ) { s = 21; }

                   	else if ( (true) ) { s = 22; }

                   	 
                   	// Restores the position saved above, so the trial parses leave no tokens
                   	// consumed and the caller sees the stream where it was before the prediction
                   	// step.
                   	input.Seek(index35_30);
                   	// Always true in this case, because the last branch assigns 22. For example,
                   	// all three predicates failing still returns 22 rather than reaching the error
                   	// code.
                   	if ( s >= 0 ) return s;
                   	break;

               	// State 1 gives the same mapping as state 0: 34→19, 35→20, 36→21, otherwise 22.
               	case 1 : 
                   	int LA35_31 = input.LA(1);
                   	 
                   	int index35_31 = input.Index;
                   	input.Rewind();
                   	s = -1;
                   	if ( (EvaluatePredicate(synpred34_QueryLanguage_fragment)) ) { s = 19; }

                   	else if ( (EvaluatePredicate(synpred35_QueryLanguage_fragment)) ) { s = 20; }


                   	else if ( (EvaluatePredicate(synpred36_QueryLanguage_fragment)) ) { s = 21; }

                   	else if ( (true) ) { s = 22; }

                   	 
                   	input.Seek(index35_31);
                   	if ( s >= 0 ) return s;
                   	break;

               	// The position saved in index35_32 is the one Seek restores at the end of this
               	// case. Mixing up the saved indexes between cases would leave the stream at the
               	// wrong token.
               	case 2 : 
                   	int LA35_32 = input.LA(1);
                   	 
                   	int index35_32 = input.Index;
                   	input.Rewind();
                   	s = -1;
                   	if ( (EvaluatePredicate(synpred34_QueryLanguage_fragment)) ) { s = 19; }

                   	else if ( (EvaluatePredicate(synpred35_QueryLanguage_fragment)) ) { s = 20; }


                   	else if ( (EvaluatePredicate(synpred36_QueryLanguage_fragment)) ) { s = 21; }

                   	else if ( (true) ) { s = 22; }

                   	 
                   	input.Seek(index35_32);
                   	if ( s >= 0 ) return s;
                   	break;

               	case 3 : 
                   	int LA35_33 = input.LA(1);
                   	 
                   	int index35_33 = input.Index;
                   	input.Rewind();
                   	s = -1;
                   	if ( (EvaluatePredicate(synpred34_QueryLanguage_fragment)) ) { s = 19; }

                   	else if ( (EvaluatePredicate(synpred35_QueryLanguage_fragment)) ) { s = 20; }


                   	else if ( (EvaluatePredicate(synpred36_QueryLanguage_fragment)) ) { s = 21; }

                   	else if ( (true) ) { s = 22; }

                   	 
                   	input.Seek(index35_33);
                   	if ( s >= 0 ) return s;
                   	break;

               	case 4 : 
                   	int LA35_34 = input.LA(1);
                   	 
                   	int index35_34 = input.Index;
                   	input.Rewind();
                   	s = -1;
                   	if ( (EvaluatePredicate(synpred34_QueryLanguage_fragment)) ) { s = 19; }

                   	else if ( (EvaluatePredicate(synpred35_QueryLanguage_fragment)) ) { s = 20; }


                   	else if ( (EvaluatePredicate(synpred36_QueryLanguage_fragment)) ) { s = 21; }

                   	else if ( (true) ) { s = 22; }

                   	 
                   	input.Seek(index35_34);
                   	if ( s >= 0 ) return s;
                   	break;

               	// State 5: the same ordered trial; a later predicate is evaluated only after every
               	// earlier one has failed.
               	case 5 : 
                   	int LA35_35 = input.LA(1);
                   	 
                   	int index35_35 = input.Index;
                   	input.Rewind();
                   	s = -1;
                   	if ( (EvaluatePredicate(synpred34_QueryLanguage_fragment)) ) { s = 19; }

                   	else if ( (EvaluatePredicate(synpred35_QueryLanguage_fragment)) ) { s = 20; }


                   	else if ( (EvaluatePredicate(synpred36_QueryLanguage_fragment)) ) { s = 21; }

                   	else if ( (true) ) { s = 22; }

                   	 
                   	input.Seek(index35_35);
                   	if ( s >= 0 ) return s;
                   	break;

               	// State 6: up to three trial parses run here before the fallback applies, each
               	// starting from the rewound position.
               	case 6 : 
                   	int LA35_36 = input.LA(1);
                   	 
                   	int index35_36 = input.Index;
                   	input.Rewind();
                   	s = -1;
                   	if ( (EvaluatePredicate(synpred34_QueryLanguage_fragment)) ) { s = 19; }

                   	else if ( (EvaluatePredicate(synpred35_QueryLanguage_fragment)) ) { s = 20; }


                   	else if ( (EvaluatePredicate(synpred36_QueryLanguage_fragment)) ) { s = 21; }

                   	else if ( (true) ) { s = 22; }

                   	 
                   	input.Seek(index35_36);
                   	if ( s >= 0 ) return s;
                   	break;

               	case 7 : 
                   	int LA35_37 = input.LA(1);
                   	 
                   	int index35_37 = input.Index;
                   	input.Rewind();
                   	s = -1;
                   	if ( (EvaluatePredicate(synpred34_QueryLanguage_fragment)) ) { s = 19; }

                   	else if ( (EvaluatePredicate(synpred35_QueryLanguage_fragment)) ) { s = 20; }


                   	else if ( (EvaluatePredicate(synpred36_QueryLanguage_fragment)) ) { s = 21; }

                   	else if ( (true) ) { s = 22; }

                   	 
                   	input.Seek(index35_37);
                   	if ( s >= 0 ) return s;
                   	break;

               	case 8 : 
                   	int LA35_38 = input.LA(1);
                   	 
                   	int index35_38 = input.Index;
                   	input.Rewind();
                   	s = -1;
                   	if ( (EvaluatePredicate(synpred34_QueryLanguage_fragment)) ) { s = 19; }

                   	else if ( (EvaluatePredicate(synpred35_QueryLanguage_fragment)) ) { s = 20; }


                   	else if ( (EvaluatePredicate(synpred36_QueryLanguage_fragment)) ) { s = 21; }

                   	else if ( (true) ) { s = 22; }

                   	 
                   	input.Seek(index35_38);
                   	if ( s >= 0 ) return s;
                   	break;

               	case 9 : 
                   	int LA35_39 = input.LA(1);
                   	 
                   	int index35_39 = input.Index;
                   	input.Rewind();
                   	s = -1;
                   	if ( (EvaluatePredicate(synpred34_QueryLanguage_fragment)) ) { s = 19; }

                   	else if ( (EvaluatePredicate(synpred35_QueryLanguage_fragment)) ) { s = 20; }


                   	else if ( (EvaluatePredicate(synpred36_QueryLanguage_fragment)) ) { s = 21; }

                   	else if ( (true) ) { s = 22; }

                   	 
                   	input.Seek(index35_39);
                   	if ( s >= 0 ) return s;
                   	break;

               	// State 10: identical targets; the entry state only decides which case runs, not
               	// which states can come out.
               	case 10 : 
                   	int LA35_40 = input.LA(1);
                   	 
                   	int index35_40 = input.Index;
                   	input.Rewind();
                   	s = -1;
                   	if ( (EvaluatePredicate(synpred34_QueryLanguage_fragment)) ) { s = 19; }

                   	else if ( (EvaluatePredicate(synpred35_QueryLanguage_fragment)) ) { s = 20; }


                   	else if ( (EvaluatePredicate(synpred36_QueryLanguage_fragment)) ) { s = 21; }

                   	else if ( (true) ) { s = 22; }

                   	 
                   	input.Seek(index35_40);
                   	if ( s >= 0 ) return s;
                   	break;

               	case 11 : 
                   	int LA35_41 = input.LA(1);
                   	 
                   	int index35_41 = input.Index;
                   	input.Rewind();
                   	s = -1;
                   	if ( (EvaluatePredicate(synpred34_QueryLanguage_fragment)) ) { s = 19; }

                   	else if ( (EvaluatePredicate(synpred35_QueryLanguage_fragment)) ) { s = 20; }


                   	else if ( (EvaluatePredicate(synpred36_QueryLanguage_fragment)) ) { s = 21; }

                   	else if ( (true) ) { s = 22; }

                   	 
                   	input.Seek(index35_41);
                   	if ( s >= 0 ) return s;
                   	break;

               	case 12 : 
                   	int LA35_42 = input.LA(1);
                   	 
                   	int index35_42 = input.Index;
                   	input.Rewind();
                   	s = -1;
                   	if ( (EvaluatePredicate(synpred34_QueryLanguage_fragment)) ) { s = 19; }

                   	else if ( (EvaluatePredicate(synpred35_QueryLanguage_fragment)) ) { s = 20; }


                   	else if ( (EvaluatePredicate(synpred36_QueryLanguage_fragment)) ) { s = 21; }

                   	else if ( (true) ) { s = 22; }

                   	 
                   	input.Seek(index35_42);
                   	if ( s >= 0 ) return s;
                   	break;

               	case 13 : 
                   	int LA35_43 = input.LA(1);
                   	 
                   	int index35_43 = input.Index;
                   	input.Rewind();
                   	s = -1;
                   	if ( (EvaluatePredicate(synpred34_QueryLanguage_fragment)) ) { s = 19; }

                   	else if ( (EvaluatePredicate(synpred35_QueryLanguage_fragment)) ) { s = 20; }


                   	else if ( (EvaluatePredicate(synpred36_QueryLanguage_fragment)) ) { s = 21; }

                   	else if ( (true) ) { s = 22; }

                   	 
                   	input.Seek(index35_43);
                   	if ( s >= 0 ) return s;
                   	break;

               	// State 14: as in every case of this method, the fallback branch keeps the result
               	// non-negative.
               	case 14 : 
                   	int LA35_44 = input.LA(1);
                   	 
                   	int index35_44 = input.Index;
                   	input.Rewind();
                   	s = -1;
                   	if ( (EvaluatePredicate(synpred34_QueryLanguage_fragment)) ) { s = 19; }

                   	else if ( (EvaluatePredicate(synpred35_QueryLanguage_fragment)) ) { s = 20; }


                   	else if ( (EvaluatePredicate(synpred36_QueryLanguage_fragment)) ) { s = 21; }

                   	else if ( (true) ) { s = 22; }

                   	 
                   	input.Seek(index35_44);
                   	if ( s >= 0 ) return s;
                   	break;

               	case 15 : 
                   	int LA35_45 = input.LA(1);
                   	 
                   	int index35_45 = input.Index;
                   	input.Rewind();
                   	s = -1;
                   	if ( (EvaluatePredicate(synpred34_QueryLanguage_fragment)) ) { s = 19; }

                   	else if ( (EvaluatePredicate(synpred35_QueryLanguage_fragment)) ) { s = 20; }


                   	else if ( (EvaluatePredicate(synpred36_QueryLanguage_fragment)) ) { s = 21; }

                   	else if ( (true) ) { s = 22; }

                   	 
                   	input.Seek(index35_45);
                   	if ( s >= 0 ) return s;
                   	break;

               	case 16 : 
                   	int LA35_46 = input.LA(1);
                   	 
                   	int index35_46 = input.Index;
                   	input.Rewind();
                   	s = -1;
                   	if ( (EvaluatePredicate(synpred34_QueryLanguage_fragment)) ) { s = 19; }

                   	else if ( (EvaluatePredicate(synpred35_QueryLanguage_fragment)) ) { s = 20; }


                   	else if ( (EvaluatePredicate(synpred36_QueryLanguage_fragment)) ) { s = 21; }

                   	else if ( (true) ) { s = 22; }

                   	 
                   	input.Seek(index35_46);
                   	if ( s >= 0 ) return s;
                   	break;

               	// State 17 is the highest state handled; state 18 or above would fall to the
               	// failure code after the switch.
               	case 17 : 
                   	int LA35_47 = input.LA(1);
                   	 
                   	int index35_47 = input.Index;
                   	input.Rewind();
                   	s = -1;
                   	if ( (EvaluatePredicate(synpred34_QueryLanguage_fragment)) ) { s = 19; }

                   	else if ( (EvaluatePredicate(synpred35_QueryLanguage_fragment)) ) { s = 20; }


                   	else if ( (EvaluatePredicate(synpred36_QueryLanguage_fragment)) ) { s = 21; }

                   	else if ( (true) ) { s = 22; }

                   	 
                   	input.Seek(index35_47);
                   	if ( s >= 0 ) return s;
                   	break;
        }
        // Inside a backtracking trial (backtracking > 0), failure is signalled through
        // state.failed and a -1 return instead of an exception, so the enclosing predicate
        // evaluation can unwind and try its next option.
        if (state.backtracking > 0) {state.failed = true; return -1;}
        // Built from the DFA's description, decision number 35 and the entry state kept in _s, so
        // the exception identifies which decision and which state had no viable alternative.
        NoViableAltException nvae35 =
            new NoViableAltException(dfa.Description, 35, _s, input);
        // Lets the DFA report the error first; the exception is still thrown right after.
        dfa.Error(nvae35);
        // Reached only when not backtracking; from here the caller's recognition-error handling
        // takes over.
        throw nvae35;
    }

    /// <summary>
    /// Applies the same scheme to decision 43 with two predicates, 57 and 58, mapped to states 19
    /// and 20. State 0 also falls back to 21. In states 1–17, if neither predicate succeeds, s
    /// stays -1, nothing is returned from the switch, and execution continues to the backtracking
    /// or error code after it.
    /// </summary>
    private int SpecialStateTransition43(DFA dfa, int s, IIntStream _input) //throws NoViableAltException
    {
    	ITokenStream input = (ITokenStream)_input;
    	// For example, entering with s = 7 when both predicates fail leaves s at -1 but _s at 7,
    	// so the exception reports state 7.
    	int _s = s;
        switch ( s )
        {
               	case 0 : 
                   	int LA43_30 = input.LA(1);
                   	 
                   	int index43_30 = input.Index;
                   	input.Rewind();
                   	s = -1;
                   	// Predicate 57 is tried first, so when both would succeed the parser goes to
                   	// state 19.
                   	if ( (EvaluatePredicate(synpred57_QueryLanguage_fragment)) ) { s = 19; }

                   	else if ( (EvaluatePredicate(synpred58_QueryLanguage_fragment)) ) { s = 20; }


                   	else if ( (true) ) { s = 21; }

                   	 
                   	// Seek runs before the return check, so the position is restored whether or
                   	// not a state was found.
                   	input.Seek(index43_30);
                   	// Always true in state 0, because the last branch assigns 21 when both
                   	// predicates fail.
                   	if ( s >= 0 ) return s;
                   	break;

               	// From state 1 onward a case has only two outcomes that return: 19 if predicate 57
               	// succeeds, 20 if only 58 succeeds.
               	case 1 : 
                   	int LA43_31 = input.LA(1);
                   	 
                   	int index43_31 = input.Index;
                   	input.Rewind();
                   	s = -1;
                   	if ( (EvaluatePredicate(synpred57_QueryLanguage_fragment)) ) { s = 19; }

                   	else if ( (EvaluatePredicate(synpred58_QueryLanguage_fragment)) ) { s = 20; }


                   	 
                   	// For example, if predicate 57 fails and 58 succeeds, s becomes 20, the stream
                   	// goes back to index43_31, and 20 is returned.
                   	input.Seek(index43_31);
                   	// When s is still -1 this check is false, break follows, and control moves to
                   	// the code after the switch with the stream already restored.
                   	if ( s >= 0 ) return s;
                   	break;

               	case 2 : 
                   	int LA43_32 = input.LA(1);
                   	 
                   	int index43_32 = input.Index;
                   	input.Rewind();
                   	s = -1;
                   	if ( (EvaluatePredicate(synpred57_QueryLanguage_fragment)) ) { s = 19; }

                   	else if ( (EvaluatePredicate(synpred58_QueryLanguage_fragment)) ) { s = 20; }


                   	 
                   	input.Seek(index43_32);
                   	if ( s >= 0 ) return s;
                   	break;

               	case 3 : 
                   	int LA43_33 = input.LA(1);
                   	 
                   	int index43_33 = input.Index;
                   	input.Rewind();
                   	s = -1;
                   	if ( (EvaluatePredicate(synpred57_QueryLanguage_fragment)) ) { s = 19; }

                   	else if ( (EvaluatePredicate(synpred58_QueryLanguage_fragment)) ) { s = 20; }


                   	 
                   	input.Seek(index43_33);
                   	if ( s >= 0 ) return s;
                   	break;

               	case 4 : 
                   	int LA43_34 = input.LA(1);
                   	 
                   	int index43_34 = input.Index;
                   	input.Rewind();
                   	s = -1;
                   	if ( (EvaluatePredicate(synpred57_QueryLanguage_fragment)) ) { s = 19; }

                   	else if ( (EvaluatePredicate(synpred58_QueryLanguage_fragment)) ) { s = 20; }


                   	 
                   	input.Seek(index43_34);
                   	if ( s >= 0 ) return s;
                   	break;

               	// State 5 follows the same two-predicate order; only a success from 57 or 58
               	// produces a return from this case.
               	case 5 : 
                   	int LA43_35 = input.LA(1);
                   	 
                   	int index43_35 = input.Index;
                   	input.Rewind();
                   	s = -1;
                   	if ( (EvaluatePredicate(synpred57_QueryLanguage_fragment)) ) { s = 19; }

                   	else if ( (EvaluatePredicate(synpred58_QueryLanguage_fragment)) ) { s = 20; }


                   	 
                   	input.Seek(index43_35);
                   	if ( s >= 0 ) return s;
                   	break;

               	case 6 : 
                   	int LA43_36 = input.LA(1);
                   	 
                   	int index43_36 = input.Index;
                   	input.Rewind();
                   	s = -1;
                   	if ( (EvaluatePredicate(synpred57_QueryLanguage_fragment)) ) { s = 19; }

                   	else if ( (EvaluatePredicate(synpred58_QueryLanguage_fragment)) ) { s = 20; }


                   	 
                   	input.Seek(index43_36);
                   	if ( s >= 0 ) return s;
                   	break;

               	case 7 : 
                   	int LA43_37 = input.LA(1);
                   	 
                   	int index43_37 = input.Index;
                   	input.Rewind();
                   	s = -1;
                   	if ( (EvaluatePredicate(synpred57_QueryLanguage_fragment)) ) { s = 19; }

                   	else if ( (EvaluatePredicate(synpred58_QueryLanguage_fragment)) ) { s = 20; }


                   	 
                   	input.Seek(index43_37);
                   	if ( s >= 0 ) return s;
                   	break;

               	case 8 : 
                   	int LA43_38 = input.LA(1);
                   	 
                   	int index43_38 = input.Index;
                   	input.Rewind();
                   	s = -1;
                   	if ( (EvaluatePredicate(synpred57_QueryLanguage_fragment)) ) { s = 19; }

                   	else if ( (EvaluatePredicate(synpred58_QueryLanguage_fragment)) ) { s = 20; }


                   	 
                   	input.Seek(index43_38);
                   	if ( s >= 0 ) return s;
                   	break;

               	case 9 : 
                   	int LA43_39 = input.LA(1);
                   	 
                   	int index43_39 = input.Index;
                   	input.Rewind();
                   	s = -1;
                   	if ( (EvaluatePredicate(synpred57_QueryLanguage_fragment)) ) { s = 19; }

                   	else if ( (EvaluatePredicate(synpred58_QueryLanguage_fragment)) ) { s = 20; }


                   	 
                   	input.Seek(index43_39);
                   	if ( s >= 0 ) return s;
                   	break;

               	// State 10: a failure of both predicates here ends in the exception below, or in a
               	// -1 return while backtracking.
               	case 10 : 
                   	int LA43_40 = input.LA(1);
                   	 
                   	int index43_40 = input.Index;
                   	input.Rewind();
                   	s = -1;
                   	if ( (EvaluatePredicate(synpred57_QueryLanguage_fragment)) ) { s = 19; }

                   	else if ( (EvaluatePredicate(synpred58_QueryLanguage_fragment)) ) { s = 20; }


                   	 
                   	input.Seek(index43_40);
                   	if ( s >= 0 ) return s;
                   	break;

               	case 11 : 
                   	int LA43_41 = input.LA(1);
                   	 
                   	int index43_41 = input.Index;
                   	input.Rewind();
                   	s = -1;
                   	if ( (EvaluatePredicate(synpred57_QueryLanguage_fragment)) ) { s = 19; }

                   	else if ( (EvaluatePredicate(synpred58_QueryLanguage_fragment)) ) { s = 20; }


                   	 
                   	input.Seek(index43_41);
                   	if ( s >= 0 ) return s;
                   	break;

               	case 12 : 
                   	int LA43_42 = input.LA(1);
                   	 
                   	int index43_42 = input.Index;
                   	input.Rewind();
                   	s = -1;
                   	if ( (EvaluatePredicate(synpred57_QueryLanguage_fragment)) ) { s = 19; }

                   	else if ( (EvaluatePredicate(synpred58_QueryLanguage_fragment)) ) { s = 20; }


                   	 
                   	input.Seek(index43_42);
                   	if ( s >= 0 ) return s;
                   	break;

               	case 13 : 
                   	int LA43_43 = input.LA(1);
                   	 
                   	int index43_43 = input.Index;
                   	input.Rewind();
                   	s = -1;
                   	if ( (EvaluatePredicate(synpred57_QueryLanguage_fragment)) ) { s = 19; }

                   	else if ( (EvaluatePredicate(synpred58_QueryLanguage_fragment)) ) { s = 20; }


                   	 
                   	input.Seek(index43_43);
                   	if ( s >= 0 ) return s;
                   	break;

               	case 14 : 
                   	int LA43_44 = input.LA(1);
                   	 
                   	int index43_44 = input.Index;
                   	input.Rewind();
                   	s = -1;
                   	if ( (EvaluatePredicate(synpred57_QueryLanguage_fragment)) ) { s = 19; }

                   	else if ( (EvaluatePredicate(synpred58_QueryLanguage_fragment)) ) { s = 20; }


                   	 
                   	input.Seek(index43_44);
                   	if ( s >= 0 ) return s;
                   	break;

               	case 15 : 
                   	int LA43_45 = input.LA(1);
                   	 
                   	int index43_45 = input.Index;
                   	input.Rewind();
                   	s = -1;
                   	if ( (EvaluatePredicate(synpred57_QueryLanguage_fragment)) ) { s = 19; }

                   	else if ( (EvaluatePredicate(synpred58_QueryLanguage_fragment)) ) { s = 20; }


                   	 
                   	input.Seek(index43_45);
                   	if ( s >= 0 ) return s;
                   	break;

               	case 16 : 
                   	int LA43_46 = input.LA(1);
                   	 
                   	int index43_46 = input.Index;
                   	input.Rewind();
                   	s = -1;
                   	if ( (EvaluatePredicate(synpred57_QueryLanguage_fragment)) ) { s = 19; }

                   	else if ( (EvaluatePredicate(synpred58_QueryLanguage_fragment)) ) { s = 20; }


                   	 
                   	input.Seek(index43_46);
                   	if ( s >= 0 ) return s;
                   	break;

               	// State 17, the last case handled for decision 43; any larger s goes straight to
               	// the code after the switch.
               	case 17 : 
                   	int LA43_47 = input.LA(1);
                   	 
                   	int index43_47 = input.Index;
                   	input.Rewind();
                   	s = -1;
                   	if ( (EvaluatePredicate(synpred57_QueryLanguage_fragment)) ) { s = 19; }

                   	else if ( (EvaluatePredicate(synpred58_QueryLanguage_fragment)) ) { s = 20; }


                   	 
                   	input.Seek(index43_47);
                   	if ( s >= 0 ) return s;
                   	break;
        }
        // During a backtracking trial, a case with no matching predicate becomes a -1 return with
        // state.failed set, which the enclosing trial treats as a failed predicate rather than an
        // error.
        if (state.backtracking > 0) {state.failed = true; return -1;}
        // Decision number 43 and the saved entry state _s identify where prediction stopped, not
        // the -1 that s holds at this point.
        NoViableAltException nvae43 =
            new NoViableAltException(dfa.Description, 43, _s, input);
        // The DFA reports the error before it is thrown, as in decision 35.
        dfa.Error(nvae43);
        // The exception ends this prediction; no state is returned to the DFA for this input.
        throw nvae43;
    }
}
} // namespace QueryLanguage
