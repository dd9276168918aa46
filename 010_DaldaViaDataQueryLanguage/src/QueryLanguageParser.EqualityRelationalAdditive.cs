/*
 * Recognizes the middle layers of the query language's expression precedence. equalityExpression
 * either hands off to an in, not-in or like check, or builds a chain of EQUAL/DIFFERENT
 * comparisons whose sides are relationalExpressions. relationalExpression chains LESSTHAN, LTEQ,
 * GREATERTHAN and GTEQ over additiveExpression, which in turn chains PLUS and MINUS over
 * multiplicativeExpression. All three share the parser's input stream, tree adaptor and
 * backtracking state, and each returns a scope with its start and stop tokens and, on the real
 * pass, its tree, where every operator becomes root over what came before so chains group to the
 * left. While speculating they signal failure through state.failed and memoize by start position;
 * otherwise any RecognitionException is rewrapped as an AntlrSyntaxException carrying position,
 * token names and the rule stack.
 */
#pragma warning disable 168, 219
#pragma warning disable 162

using System;
using System.Diagnostics;
using Antlr.Runtime;
using Hashtable = System.Collections.Hashtable;


using DaldaVia.Data.QueryLanguage;


namespace DaldaVia.Data.QueryLanguage
{
public partial class QueryLanguageParser : Parser {

    // $ANTLR start "equalityExpression"
    // src/QueryLanguage/QueryLanguage.g:
	// 	1058:1: equalityExpression : ( inExpression -> inExpression | notInExpression -> notInExpression | likeExpression -> likeExpression | relationalExpression ( ( ( EQUAL ^| DIFFERENT ^) relationalExpression )* ) );
    [GrammarRule("equalityExpression")]
    private AstParserRuleReturnScope<object, IToken> equalityExpression() {
    	// The scope handed back to the caller. Start is taken from the first lookahead token
    	// before anything is consumed, so that together with Stop it marks the exact span this
    	// rule matched.
    	AstParserRuleReturnScope<object, IToken> retval = new AstParserRuleReturnScope<object, IToken>();
    	retval.Start = input.LT(1);
    	// Input position on entry. The finally block memoizes this rule's outcome under this
    	// index, so it must be read before any token is consumed.
    	int equalityExpression_StartIndex = input.Index;

    	// Root of the tree being built. Each alternative resets it to an empty nil root, and in
    	// the comparison chain EQUAL or DIFFERENT is later promoted above it.
    	object root_0 = null;


    	// Operator tokens, set only in the chained-comparison alternative when EQUAL or DIFFERENT
    	// is matched.
    	IToken char_literal94 = null;
    	IToken char_literal96 = null;
    	// Sub-rule results. Only the ones for the chosen alternative are filled, and
    	// relationalExpression98 is overwritten on every loop pass because its tree is attached
    	// right away.
    	AstParserRuleReturnScope<object, IToken> inExpression92 = null;
    	AstParserRuleReturnScope<object, IToken> notInExpression93 = null;
    	AstParserRuleReturnScope<object, IToken> likeExpression95 = null;
    	AstParserRuleReturnScope<object, IToken> relationalExpression97 = null;
    	AstParserRuleReturnScope<object, IToken> relationalExpression98 = null;

    	// Tree nodes for the operator tokens; they are created only on the real pass, never while
    	// backtracking.
    	object char_literal94_tree=null;
    	object char_literal96_tree=null;

    	try {
    	    // During speculation, a rule already tried at this position (memo slot 24) is not run
    	    // again. The runtime either skips ahead past the earlier match or reports the earlier
    	    // failure. The empty scope is enough here because no trees are built while
    	    // backtracking.
    	    if ( state.backtracking > 0 && AlreadyParsedRule(input, 24) ) 
    	    {
    	    	return retval; 
    	    }
    	    // src/QueryLanguage/QueryLanguage.g:1058:21: ( inExpression -> inExpression | notInExpression -> notInExpression | likeExpression -> likeExpression | relationalExpression ( ( ( EQUAL ^| DIFFERENT ^) relationalExpression )* ) )
    	    int alt39 = 4;
    	    // Chooses among the four alternatives by the first token. For every token that can
    	    // start an operand, the same syntactic predicates are tried in a fixed order:
    	    // inExpression, then notInExpression, then likeExpression. relationalExpression is
    	    // used when none of them parses. The order matters because the operand that begins an
    	    // in, not-in or like check would also begin a plain comparison.
    	    switch ( input.LA(1) ) 
    	    {
    	    case 45:
    	    	{
    	    	int LA39_1 = input.LA(2);

    	    	// EvaluatePredicate runs the fragment speculatively with backtracking raised and
    	    	// rewinds the input afterwards. Testing the in, not-in and like forms therefore
    	    	// consumes no tokens, and the first form that succeeds wins.
    	    	if ( (EvaluatePredicate(synpred34_QueryLanguage_fragment)) ) 
    	    	{
    	    	    alt39 = 1;
    	    	}
    	    	else if ( (EvaluatePredicate(synpred35_QueryLanguage_fragment)) ) 
    	    	{
    	    	    alt39 = 2;
    	    	}
    	    	else if ( (EvaluatePredicate(synpred36_QueryLanguage_fragment)) ) 
    	    	{
    	    	    alt39 = 3;
    	    	}
    	    	else 
    	    	{
    	    	    // Fallback when none of the three special forms parses. The operand then
    	    	    // starts a plain comparison chain, which also covers a lone operand with no
    	    	    // operator at all.
    	    	    alt39 = 4;
    	    	}
    	    	}
    	        break;
    	    // Every following case repeats the same three-predicate test. The cases differ only in
    	    // which start token led to them, so a change to the predicate order must be made in
    	    // each case alike.
    	    case 111:
    	    	{
    	    	int LA39_2 = input.LA(2);

    	    	if ( (EvaluatePredicate(synpred34_QueryLanguage_fragment)) ) 
    	    	{
    	    	    alt39 = 1;
    	    	}
    	    	else if ( (EvaluatePredicate(synpred35_QueryLanguage_fragment)) ) 
    	    	{
    	    	    alt39 = 2;
    	    	}
    	    	else if ( (EvaluatePredicate(synpred36_QueryLanguage_fragment)) ) 
    	    	{
    	    	    alt39 = 3;
    	    	}
    	    	else 
    	    	{
    	    	    alt39 = 4;
    	    	}
    	    	}
    	        break;
    	    // Identifiers begin operands too. For example, an identifier followed by an EQUAL
    	    // fails all three predicates and takes alternative 4.
    	    case IDENTIFIER:
    	    	{
    	    	int LA39_3 = input.LA(2);

    	    	if ( (EvaluatePredicate(synpred34_QueryLanguage_fragment)) ) 
    	    	{
    	    	    alt39 = 1;
    	    	}
    	    	else if ( (EvaluatePredicate(synpred35_QueryLanguage_fragment)) ) 
    	    	{
    	    	    alt39 = 2;
    	    	}
    	    	else if ( (EvaluatePredicate(synpred36_QueryLanguage_fragment)) ) 
    	    	{
    	    	    alt39 = 3;
    	    	}
    	    	else 
    	    	{
    	    	    alt39 = 4;
    	    	}
    	    	}
    	        break;
    	    case 77:
    	    	{
    	    	int LA39_4 = input.LA(2);

    	    	if ( (EvaluatePredicate(synpred34_QueryLanguage_fragment)) ) 
    	    	{
    	    	    alt39 = 1;
    	    	}
    	    	else if ( (EvaluatePredicate(synpred35_QueryLanguage_fragment)) ) 
    	    	{
    	    	    alt39 = 2;
    	    	}
    	    	else if ( (EvaluatePredicate(synpred36_QueryLanguage_fragment)) ) 
    	    	{
    	    	    alt39 = 3;
    	    	}
    	    	else 
    	    	{
    	    	    alt39 = 4;
    	    	}
    	    	}
    	        break;
    	    case GUIDLITERAL:
    	    	{
    	    	int LA39_5 = input.LA(2);

    	    	if ( (EvaluatePredicate(synpred34_QueryLanguage_fragment)) ) 
    	    	{
    	    	    alt39 = 1;
    	    	}
    	    	else if ( (EvaluatePredicate(synpred35_QueryLanguage_fragment)) ) 
    	    	{
    	    	    alt39 = 2;
    	    	}
    	    	else if ( (EvaluatePredicate(synpred36_QueryLanguage_fragment)) ) 
    	    	{
    	    	    alt39 = 3;
    	    	}
    	    	else 
    	    	{
    	    	    alt39 = 4;
    	    	}
    	    	}
    	        break;
    	    case 98:
    	    	{
    	    	int LA39_6 = input.LA(2);

    	    	if ( (EvaluatePredicate(synpred34_QueryLanguage_fragment)) ) 
    	    	{
    	    	    alt39 = 1;
    	    	}
    	    	else if ( (EvaluatePredicate(synpred35_QueryLanguage_fragment)) ) 
    	    	{
    	    	    alt39 = 2;
    	    	}
    	    	else if ( (EvaluatePredicate(synpred36_QueryLanguage_fragment)) ) 
    	    	{
    	    	    alt39 = 3;
    	    	}
    	    	else 
    	    	{
    	    	    alt39 = 4;
    	    	}
    	    	}
    	        break;
    	    case 9:
    	    	{
    	    	int LA39_7 = input.LA(2);

    	    	if ( (EvaluatePredicate(synpred34_QueryLanguage_fragment)) ) 
    	    	{
    	    	    alt39 = 1;
    	    	}
    	    	else if ( (EvaluatePredicate(synpred35_QueryLanguage_fragment)) ) 
    	    	{
    	    	    alt39 = 2;
    	    	}
    	    	else if ( (EvaluatePredicate(synpred36_QueryLanguage_fragment)) ) 
    	    	{
    	    	    alt39 = 3;
    	    	}
    	    	else 
    	    	{
    	    	    alt39 = 4;
    	    	}
    	    	}
    	        break;
    	    // A leading MINUS or PLUS can begin a signed operand, so these tokens go through the
    	    // same predicate test as any other start token.
    	    case MINUS:
    	    case PLUS:
    	    	{
    	    	int LA39_8 = input.LA(2);

    	    	if ( (EvaluatePredicate(synpred34_QueryLanguage_fragment)) ) 
    	    	{
    	    	    alt39 = 1;
    	    	}
    	    	else if ( (EvaluatePredicate(synpred35_QueryLanguage_fragment)) ) 
    	    	{
    	    	    alt39 = 2;
    	    	}
    	    	else if ( (EvaluatePredicate(synpred36_QueryLanguage_fragment)) ) 
    	    	{
    	    	    alt39 = 3;
    	    	}
    	    	else 
    	    	{
    	    	    alt39 = 4;
    	    	}
    	    	}
    	        break;
    	    case 103:
    	    case 104:
    	    	{
    	    	int LA39_9 = input.LA(2);

    	    	if ( (EvaluatePredicate(synpred34_QueryLanguage_fragment)) ) 
    	    	{
    	    	    alt39 = 1;
    	    	}
    	    	else if ( (EvaluatePredicate(synpred35_QueryLanguage_fragment)) ) 
    	    	{
    	    	    alt39 = 2;
    	    	}
    	    	else if ( (EvaluatePredicate(synpred36_QueryLanguage_fragment)) ) 
    	    	{
    	    	    alt39 = 3;
    	    	}
    	    	else 
    	    	{
    	    	    alt39 = 4;
    	    	}
    	    	}
    	        break;
    	    case 17:
    	    	{
    	    	int LA39_10 = input.LA(2);

    	    	if ( (EvaluatePredicate(synpred34_QueryLanguage_fragment)) ) 
    	    	{
    	    	    alt39 = 1;
    	    	}
    	    	else if ( (EvaluatePredicate(synpred35_QueryLanguage_fragment)) ) 
    	    	{
    	    	    alt39 = 2;
    	    	}
    	    	else if ( (EvaluatePredicate(synpred36_QueryLanguage_fragment)) ) 
    	    	{
    	    	    alt39 = 3;
    	    	}
    	    	else 
    	    	{
    	    	    alt39 = 4;
    	    	}
    	    	}
    	        break;
    	    case 16:
    	    	{
    	    	int LA39_11 = input.LA(2);

    	    	if ( (EvaluatePredicate(synpred34_QueryLanguage_fragment)) ) 
    	    	{
    	    	    alt39 = 1;
    	    	}
    	    	else if ( (EvaluatePredicate(synpred35_QueryLanguage_fragment)) ) 
    	    	{
    	    	    alt39 = 2;
    	    	}
    	    	else if ( (EvaluatePredicate(synpred36_QueryLanguage_fragment)) ) 
    	    	{
    	    	    alt39 = 3;
    	    	}
    	    	else 
    	    	{
    	    	    alt39 = 4;
    	    	}
    	    	}
    	        break;
    	    case 101:
    	    	{
    	    	int LA39_12 = input.LA(2);

    	    	if ( (EvaluatePredicate(synpred34_QueryLanguage_fragment)) ) 
    	    	{
    	    	    alt39 = 1;
    	    	}
    	    	else if ( (EvaluatePredicate(synpred35_QueryLanguage_fragment)) ) 
    	    	{
    	    	    alt39 = 2;
    	    	}
    	    	else if ( (EvaluatePredicate(synpred36_QueryLanguage_fragment)) ) 
    	    	{
    	    	    alt39 = 3;
    	    	}
    	    	else 
    	    	{
    	    	    alt39 = 4;
    	    	}
    	    	}
    	        break;
    	    case 7:
    	    case 15:
    	    case 64:
    	    case 67:
    	    case 99:
    	    	{
    	    	int LA39_13 = input.LA(2);

    	    	if ( (EvaluatePredicate(synpred34_QueryLanguage_fragment)) ) 
    	    	{
    	    	    alt39 = 1;
    	    	}
    	    	else if ( (EvaluatePredicate(synpred35_QueryLanguage_fragment)) ) 
    	    	{
    	    	    alt39 = 2;
    	    	}
    	    	else if ( (EvaluatePredicate(synpred36_QueryLanguage_fragment)) ) 
    	    	{
    	    	    alt39 = 3;
    	    	}
    	    	else 
    	    	{
    	    	    alt39 = 4;
    	    	}
    	    	}
    	        break;
    	    case 14:
    	    	{
    	    	int LA39_14 = input.LA(2);

    	    	if ( (EvaluatePredicate(synpred34_QueryLanguage_fragment)) ) 
    	    	{
    	    	    alt39 = 1;
    	    	}
    	    	else if ( (EvaluatePredicate(synpred35_QueryLanguage_fragment)) ) 
    	    	{
    	    	    alt39 = 2;
    	    	}
    	    	else if ( (EvaluatePredicate(synpred36_QueryLanguage_fragment)) ) 
    	    	{
    	    	    alt39 = 3;
    	    	}
    	    	else 
    	    	{
    	    	    alt39 = 4;
    	    	}
    	    	}
    	        break;
    	    case ENVIRONMENTACCESS:
    	    	{
    	    	int LA39_15 = input.LA(2);

    	    	if ( (EvaluatePredicate(synpred34_QueryLanguage_fragment)) ) 
    	    	{
    	    	    alt39 = 1;
    	    	}
    	    	else if ( (EvaluatePredicate(synpred35_QueryLanguage_fragment)) ) 
    	    	{
    	    	    alt39 = 2;
    	    	}
    	    	else if ( (EvaluatePredicate(synpred36_QueryLanguage_fragment)) ) 
    	    	{
    	    	    alt39 = 3;
    	    	}
    	    	else 
    	    	{
    	    	    alt39 = 4;
    	    	}
    	    	}
    	        break;
    	    case 112:
    	    	{
    	    	int LA39_16 = input.LA(2);

    	    	if ( (EvaluatePredicate(synpred34_QueryLanguage_fragment)) ) 
    	    	{
    	    	    alt39 = 1;
    	    	}
    	    	else if ( (EvaluatePredicate(synpred35_QueryLanguage_fragment)) ) 
    	    	{
    	    	    alt39 = 2;
    	    	}
    	    	else if ( (EvaluatePredicate(synpred36_QueryLanguage_fragment)) ) 
    	    	{
    	    	    alt39 = 3;
    	    	}
    	    	else 
    	    	{
    	    	    alt39 = 4;
    	    	}
    	    	}
    	        break;
    	    case HASCHANGED:
    	    	{
    	    	int LA39_17 = input.LA(2);

    	    	if ( (EvaluatePredicate(synpred34_QueryLanguage_fragment)) ) 
    	    	{
    	    	    alt39 = 1;
    	    	}
    	    	else if ( (EvaluatePredicate(synpred35_QueryLanguage_fragment)) ) 
    	    	{
    	    	    alt39 = 2;
    	    	}
    	    	else if ( (EvaluatePredicate(synpred36_QueryLanguage_fragment)) ) 
    	    	{
    	    	    alt39 = 3;
    	    	}
    	    	else 
    	    	{
    	    	    alt39 = 4;
    	    	}
    	    	}
    	        break;
    	    case 92:
    	    	{
    	    	int LA39_18 = input.LA(2);

    	    	if ( (EvaluatePredicate(synpred34_QueryLanguage_fragment)) ) 
    	    	{
    	    	    alt39 = 1;
    	    	}
    	    	else if ( (EvaluatePredicate(synpred35_QueryLanguage_fragment)) ) 
    	    	{
    	    	    alt39 = 2;
    	    	}
    	    	else if ( (EvaluatePredicate(synpred36_QueryLanguage_fragment)) ) 
    	    	{
    	    	    alt39 = 3;
    	    	}
    	    	else 
    	    	{
    	    	    alt39 = 4;
    	    	}
    	    	}
    	        break;
    	    // The first token cannot start any operand. While speculating, this sets state.failed
    	    // so the enclosing predicate just reports false. Otherwise a NoViableAltException is
    	    // thrown, and the catch block below turns it into an AntlrSyntaxException.
    	    default:
    	        if (state.backtracking > 0) {state.failed = true; return retval;}
    	        NoViableAltException nvae_d39s0 =
    	            new NoViableAltException("", 35, 0, input, 1);

    	        throw nvae_d39s0;
    	    }

    	    // Runs the chosen alternative. The first three only wrap one sub-rule result in a nil
    	    // root, which post-processing collapses to that sub-rule's own tree.
    	    switch (alt39) 
    	    {
    	        case 1 :
    	            // src/QueryLanguage/QueryLanguage.g:1059:5: inExpression
    	            {
    	            	// The nil root is a placeholder list node. With a single child,
    	            	// RulePostProcessing returns that child, so the inExpression tree is
    	            	// passed up unchanged.
    	            	root_0 = (object)adaptor.Nil();

    	            	// Pushes the follow set that inExpression uses for error recovery. It is
    	            	// popped right after the call, which keeps the follow stack balanced
    	            	// across nested rules.
    	            	PushFollow(Follow._inExpression_in_equalityExpression2165);
    	            	inExpression92 = inExpression();
    	            	PopFollow();

    	            	// A failed speculative call unwinds at once and leaves the tree untouched.
    	            	if (state.failed) return retval;
    	            	// Trees are attached only on the real pass, because speculative passes
    	            	// build none.
    	            	if ( state.backtracking == 0 ) 
    	            	adaptor.AddChild(root_0, inExpression92.Tree);

    	            }
    	            break;
    	        case 2 :
    	            // src/QueryLanguage/QueryLanguage.g:1060:4: notInExpression
    	            {
    	            	root_0 = (object)adaptor.Nil();

    	            	PushFollow(Follow._notInExpression_in_equalityExpression2171);
    	            	notInExpression93 = notInExpression();
    	            	PopFollow();

    	            	if (state.failed) return retval;
    	            	if ( state.backtracking == 0 ) 
    	            	adaptor.AddChild(root_0, notInExpression93.Tree);

    	            }
    	            break;
    	        case 3 :
    	            // src/QueryLanguage/QueryLanguage.g:1061:4: likeExpression
    	            {
    	            	root_0 = (object)adaptor.Nil();

    	            	PushFollow(Follow._likeExpression_in_equalityExpression2177);
    	            	likeExpression95 = likeExpression();
    	            	PopFollow();

    	            	if (state.failed) return retval;
    	            	if ( state.backtracking == 0 ) 
    	            	adaptor.AddChild(root_0, likeExpression95.Tree);

    	            }
    	            break;
    	        case 4 :
    	            // src/QueryLanguage/QueryLanguage.g:1062:5: relationalExpression ( ( ( EQUAL ^| DIFFERENT ^) relationalExpression )* )
    	            {
    	            	// Alternative 4 parses a first operand, then any number of EQUAL or
    	            	// DIFFERENT operators, each followed by another relational operand.
    	            	root_0 = (object)adaptor.Nil();

    	            	PushFollow(Follow._relationalExpression_in_equalityExpression2183);
    	            	relationalExpression97 = relationalExpression();
    	            	PopFollow();

    	            	if (state.failed) return retval;
    	            	if ( state.backtracking == 0 ) 
    	            	adaptor.AddChild(root_0, relationalExpression97.Tree);
    	            	// src/QueryLanguage/QueryLanguage.g:1062:26: ( ( ( EQUAL ^| DIFFERENT ^) relationalExpression )* )
    	            	// src/QueryLanguage/QueryLanguage.g:1062:27: ( ( EQUAL ^| DIFFERENT ^) relationalExpression )*
    	            	{
    	            		// src/QueryLanguage/QueryLanguage.g:1062:27: ( ( EQUAL ^| DIFFERENT ^) relationalExpression )*
    	            		try { DebugEnterSubRule(38);
    	            		// Loops while the next token is EQUAL or DIFFERENT. Any other token
    	            		// ends the chain without being consumed and is left for the caller.
    	            		// Zero repetitions is valid, so a single relational expression passes
    	            		// through on its own.
    	            		while (true)
    	            		{
    	            			int alt38 = 2;
    	            			try { DebugEnterDecision(38, false);
    	            			int LA38_1 = input.LA(1);

    	            			if ( (LA38_1 == DIFFERENT || LA38_1 == EQUAL) )
    	            			{
    	            				alt38 = 1;
    	            			}


    	            			} finally { DebugExitDecision(38); }
    	            			// The only exit from the loop, reached as soon as the lookahead is
    	            			// neither comparison operator.
    	            			if ( alt38 != 1 ) break;
    	            			switch ( alt38 ) 
    	            			{
    	            			case 1 :
    	            				// src/QueryLanguage/QueryLanguage.g:1062:29: ( EQUAL ^| DIFFERENT ^) relationalExpression
    	            				{
    	            					// src/QueryLanguage/QueryLanguage.g:1062:29: ( EQUAL ^| DIFFERENT ^)
    	            					int alt37 = 2;
    	            					// The loop test already required EQUAL or DIFFERENT, so
    	            					// this step only picks which of the two to match.
    	            					try { DebugEnterSubRule(37);
    	            					try { DebugEnterDecision(37, false);
    	            					int LA37_1 = input.LA(1);

    	            					if ( (LA37_1 == EQUAL) )
    	            					{
    	            						alt37 = 1;
    	            					}
    	            					else if ( (LA37_1 == DIFFERENT) )
    	            					{
    	            						alt37 = 2;
    	            					}
    	            					else 
    	            					{
    	            						// While speculating, the mismatch is reported through
    	            						// state.failed instead of an exception.
    	            						if (state.backtracking > 0) {state.failed = true; return retval;}
    	            						NoViableAltException nvae_d37s1 =
    	            							new NoViableAltException("", 33, 0, input, 1);

    	            						throw nvae_d37s1;
    	            					}
    	            					} finally { DebugExitDecision(37); }
    	            					switch (alt37) 
    	            					{
    	            					    case 1 :
    	            					        // src/QueryLanguage/QueryLanguage.g:1062:30: EQUAL ^
    	            					        {
    	            					        	// Match consumes EQUAL. If the token differs while
    	            					        	// speculating, it sets state.failed and the rule
    	            					        	// returns.
    	            					        	char_literal94=(IToken)Match(input,EQUAL,Follow._EQUAL_in_equalityExpression2188); if (state.failed) return retval;
    	            					        	if ( state.backtracking == 0 )
    	            					        	{char_literal94_tree = (object)adaptor.Create(char_literal94);
    	            					        	// BecomeRoot puts EQUAL above everything built so
    	            					        	// far. For a EQUAL b DIFFERENT c, the tree after b
    	            					        	// is (EQUAL a b). DIFFERENT then becomes root over
    	            					        	// it, and c completes (DIFFERENT (EQUAL a b) c), so
    	            					        	// the chain groups to the left.
    	            					        	root_0 = (object)adaptor.BecomeRoot(char_literal94_tree, root_0);
    	            					        	}

    	            					        }
    	            					        break;
    	            					    case 2 :
    	            					        // src/QueryLanguage/QueryLanguage.g:1062:38: DIFFERENT ^
    	            					        {
    	            					        	char_literal96=(IToken)Match(input,DIFFERENT,Follow._DIFFERENT_in_equalityExpression2193); if (state.failed) return retval;
    	            					        	if ( state.backtracking == 0 )
    	            					        	{char_literal96_tree = (object)adaptor.Create(char_literal96);
    	            					        	// Same promotion as for EQUAL, with DIFFERENT as the
    	            					        	// new root over the tree so far.
    	            					        	root_0 = (object)adaptor.BecomeRoot(char_literal96_tree, root_0);
    	            					        	}

    	            					        }
    	            					        break;

    	            					}
    	            					} finally { DebugExitSubRule(37); }

    	            					// Right operand of the comparison. Its tree is added as
    	            					// the second child of the operator that was just promoted.
    	            					PushFollow(Follow._relationalExpression_in_equalityExpression2197);
    	            					relationalExpression98 = relationalExpression();
    	            					PopFollow();

    	            					if (state.failed) return retval;
    	            					if ( state.backtracking == 0 ) 
    	            					adaptor.AddChild(root_0, relationalExpression98.Tree);

    	            				}
    	            				break;
    	            			}
    	            		}

    	            		} finally { DebugExitSubRule(38); }


    	            	}


    	            }
    	            break;

    	    }
    	    // Stop is the last token consumed, LT(-1), which is the one just before the current
    	    // position. Together with Start it gives the source span of the rule.
    	    retval.Stop = input.LT(-1);

    	    // Only on the real pass. RulePostProcessing turns a nil root with one child into that
    	    // child, and the token boundaries let later code map the node back to its place in the
    	    // input.
    	    if ( state.backtracking == 0 )
    	    {	retval.Tree = (object)adaptor.RulePostProcessing(root_0);
    	    	adaptor.SetTokenBoundaries(retval.Tree, (IToken) retval.Start, (IToken) retval.Stop);}

    	}

    	catch (RecognitionException ex)
    	{
    	    // The RecognitionException is rewrapped with the general resource message, the
    	    // original exception as inner, the whole input text, line and index, and a friendly
    	    // message. That message is filled with the unexpected type name, the offending token's
    	    // type name, the line, its start and stop indexes and its text. End-of-file types and
    	    // -1 indexes show as unknown, which also keeps -1 out of the tokenNames lookup. The
    	    // wrapper also carries the rule invocation stack and the token's text form.
    	    throw new Data.QueryLanguage.AntlrSyntaxException
    			(DaldaVia.Data.QueryLanguage.Properties.Resource.QueryLanguage_RecognitionException,
    			(System.Exception)ex,
    			this.input.ToString(),
    			ex.Line, ex.Index,
    			String.Format(
    				DaldaVia.Data.QueryLanguage.Properties.Resource.QueryLanguage_RecognitionExceptionFriendly,
    				new object[]{ex.UnexpectedType != CharStreamConstants.EndOfFile ? tokenNames[ex.UnexpectedType] : "unknown",
    					  ex.Token.Type != CharStreamConstants.EndOfFile ? tokenNames[ex.Token.Type] : "unknown",
    					  ex.Line,
    				((CommonToken)ex.Token).StartIndex != -1 ? ((CommonToken)ex.Token).StartIndex.ToString() : "unknown",
    				((CommonToken)ex.Token).StopIndex != -1 ? ((CommonToken)ex.Token).StopIndex.ToString() : "unknown",
    					  ex.Token.Text
    					  }),
    			this.GetRuleInvocationStack(new StackTrace((System.Exception)ex)),
    			ex.Token.ToString());
    	}
    	finally
    	{
    	    // While speculating, records success or failure under memo slot 24 at the entry index,
    	    // so later predicates that try this rule at the same position reuse the result. It
    	    // sits in finally so the record is kept even when the rule returns early on failure.
    	    if ( state.backtracking > 0 ) { Memoize(input, 24, equalityExpression_StartIndex); }
    	}

    	// After a speculative failure the caller checks state.failed and discards this scope, so
    	// its empty Tree is never used.
    	return retval;
    }

    // $ANTLR start "relationalExpression"
    // src/QueryLanguage/QueryLanguage.g:1101:1: relationalExpression : additiveExpression ( ( ( LESSTHAN ^| LTEQ ^| GREATERTHAN ^| GTEQ ^) additiveExpression )* ) ;
    [GrammarRule("relationalExpression")]
    private AstParserRuleReturnScope<object, IToken> relationalExpression() {
    	// Same scope setup as equalityExpression. Start is the first token, and the entry index
    	// keys the memo under slot 25.
    	AstParserRuleReturnScope<object, IToken> retval = new AstParserRuleReturnScope<object, IToken>();
    	retval.Start = input.LT(1);
    	int relationalExpression_StartIndex = input.Index;

    	object root_0 = null;


    	IToken char_literal100 = null;
    	IToken char_literal101 = null;
    	IToken char_literal102 = null;
    	IToken char_literal103 = null;
    	AstParserRuleReturnScope<object, IToken> additiveExpression99 = null;
    	AstParserRuleReturnScope<object, IToken> additiveExpression104 = null;

    	object char_literal100_tree=null;
    	object char_literal101_tree=null;
    	object char_literal102_tree=null;
    	object char_literal103_tree=null;

    	try {
    	    // During speculation, skips re-parsing if slot 25 already holds a result for this
    	    // position.
    	    if ( state.backtracking > 0 && AlreadyParsedRule(input, 25) ) 
    	    {
    	    	return retval; 
    	    }
    	    // src/QueryLanguage/QueryLanguage.g:1101:22: ( additiveExpression ( ( ( LESSTHAN ^| LTEQ ^| GREATERTHAN ^| GTEQ ^) additiveExpression )* ) )
    	    // src/QueryLanguage/QueryLanguage.g:1102:2: additiveExpression ( ( ( LESSTHAN ^| LTEQ ^| GREATERTHAN ^| GTEQ ^) additiveExpression )* )
    	    {
    	    	// The nil root gets the first additive operand as its only child. If no comparison
    	    	// follows, post-processing returns that operand's tree unchanged.
    	    	root_0 = (object)adaptor.Nil();

    	    	PushFollow(Follow._additiveExpression_in_relationalExpression2211);
    	    	additiveExpression99 = additiveExpression();
    	    	PopFollow();

    	    	if (state.failed) return retval;
    	    	if ( state.backtracking == 0 ) 
    	    	adaptor.AddChild(root_0, additiveExpression99.Tree);
    	    	// src/QueryLanguage/QueryLanguage.g:1102:21: ( ( ( LESSTHAN ^| LTEQ ^| GREATERTHAN ^| GTEQ ^) additiveExpression )* )
    	    	// src/QueryLanguage/QueryLanguage.g:1102:22: ( ( LESSTHAN ^| LTEQ ^| GREATERTHAN ^| GTEQ ^) additiveExpression )*
    	    	{
    	    		// src/QueryLanguage/QueryLanguage.g:1102:22: ( ( LESSTHAN ^| LTEQ ^| GREATERTHAN ^| GTEQ ^) additiveExpression )*
    	    		try { DebugEnterSubRule(40);
    	    		// Consumes comparison operators for as long as one comes next; zero operators
    	    		// is allowed.
    	    		while (true)
    	    		{
    	    			int alt40 = 2;
    	    			try { DebugEnterDecision(40, false);
    	    			int LA40_1 = input.LA(1);

    	    			// The test covers token numbers GREATERTHAN through GTEQ, plus LESSTHAN
    	    			// and LTEQ. The switch below then picks exactly which operator it is, and
    	    			// its default branch handles any other number inside that range.
    	    			if ( ((LA40_1 >= GREATERTHAN && LA40_1 <= GTEQ) || LA40_1 == LESSTHAN || LA40_1 == LTEQ) )
    	    			{
    	    				alt40 = 1;
    	    			}


    	    			} finally { DebugExitDecision(40); }
    	    			// Any other token ends the chain unconsumed. For example, an EQUAL after a
    	    			// comparison is left for equalityExpression's loop, which is why
    	    			// relational operators bind tighter than equality.
    	    			if ( alt40 != 1 ) break;
    	    			switch ( alt40 ) 
    	    			{
    	    			case 1 :
    	    				// src/QueryLanguage/QueryLanguage.g:1102:24: ( LESSTHAN ^| LTEQ ^| GREATERTHAN ^| GTEQ ^) additiveExpression
    	    				{
    	    					// src/QueryLanguage/QueryLanguage.g:1102:24: ( LESSTHAN ^| LTEQ ^| GREATERTHAN ^| GTEQ ^)
    	    					int alt39 = 4;
    	    					try { DebugEnterSubRule(39);
    	    					try { DebugEnterDecision(39, false);
    	    					// Maps the operator token to its branch. Each branch matches the
    	    					// token and promotes it to root.
    	    					switch ( input.LA(1) ) 
    	    					{
    	    					case LESSTHAN:
    	    						{
    	    						alt39 = 1;
    	    						}
    	    						break;
    	    					case LTEQ:
    	    						{
    	    						alt39 = 2;
    	    						}
    	    						break;
    	    					case GREATERTHAN:
    	    						{
    	    						alt39 = 3;
    	    						}
    	    						break;
    	    					case GTEQ:
    	    						{
    	    						alt39 = 4;
    	    						}
    	    						break;
    	    					default:
    	    						{
    	    						// A token that passed the range test but is none of the four
    	    						// operators fails here. While speculating the failure goes
    	    						// through state.failed; otherwise it is thrown.
    	    						if (state.backtracking > 0) {state.failed = true; return retval;}
    	    						NoViableAltException nvae_d39s1 =
    	    							new NoViableAltException("", 36, 0, input, 1);

    	    						throw nvae_d39s1;
    	    					}
    	    					}

    	    					} finally { DebugExitDecision(39); }
    	    					switch (alt39) 
    	    					{
    	    					    case 1 :
    	    					        // src/QueryLanguage/QueryLanguage.g:1102:25: LESSTHAN ^
    	    					        {
    	    					        	char_literal100=(IToken)Match(input,LESSTHAN,Follow._LESSTHAN_in_relationalExpression2216); if (state.failed) return retval;
    	    					        	if ( state.backtracking == 0 )
    	    					        	{char_literal100_tree = (object)adaptor.Create(char_literal100);
    	    					        	// Promotes LESSTHAN over the tree so far. For a
    	    					        	// LESSTHAN b GTEQ c the result is (GTEQ (LESSTHAN a b)
    	    					        	// c), the same left grouping as the equality chain.
    	    					        	root_0 = (object)adaptor.BecomeRoot(char_literal100_tree, root_0);
    	    					        	}

    	    					        }
    	    					        break;
    	    					    case 2 :
    	    					        // src/QueryLanguage/QueryLanguage.g:1102:35: LTEQ ^
    	    					        {
    	    					        	char_literal101=(IToken)Match(input,LTEQ,Follow._LTEQ_in_relationalExpression2221); if (state.failed) return retval;
    	    					        	if ( state.backtracking == 0 )
    	    					        	{char_literal101_tree = (object)adaptor.Create(char_literal101);
    	    					        	// LTEQ becomes root over the left operand built so
    	    					        	// far, exactly as LESSTHAN does.
    	    					        	root_0 = (object)adaptor.BecomeRoot(char_literal101_tree, root_0);
    	    					        	}

    	    					        }
    	    					        break;
    	    					    case 3 :
    	    					        // src/QueryLanguage/QueryLanguage.g:1102:43: GREATERTHAN ^
    	    					        {
    	    					        	char_literal102=(IToken)Match(input,GREATERTHAN,Follow._GREATERTHAN_in_relationalExpression2226); if (state.failed) return retval;
    	    					        	if ( state.backtracking == 0 )
    	    					        	{char_literal102_tree = (object)adaptor.Create(char_literal102);
    	    					        	// GREATERTHAN is promoted the same way, with the
    	    					        	// earlier operand or chain as its first child.
    	    					        	root_0 = (object)adaptor.BecomeRoot(char_literal102_tree, root_0);
    	    					        	}

    	    					        }
    	    					        break;
    	    					    case 4 :
    	    					        // src/QueryLanguage/QueryLanguage.g:1102:56: GTEQ ^
    	    					        {
    	    					        	char_literal103=(IToken)Match(input,GTEQ,Follow._GTEQ_in_relationalExpression2231); if (state.failed) return retval;
    	    					        	if ( state.backtracking == 0 )
    	    					        	{char_literal103_tree = (object)adaptor.Create(char_literal103);
    	    					        	// GTEQ is promoted the same way, with the earlier
    	    					        	// operand or chain as its first child.
    	    					        	root_0 = (object)adaptor.BecomeRoot(char_literal103_tree, root_0);
    	    					        	}

    	    					        }
    	    					        break;

    	    					}
    	    					} finally { DebugExitSubRule(39); }

    	    					// Right operand, added as the second child of the comparison
    	    					// operator just promoted.
    	    					PushFollow(Follow._additiveExpression_in_relationalExpression2235);
    	    					additiveExpression104 = additiveExpression();
    	    					PopFollow();

    	    					if (state.failed) return retval;
    	    					if ( state.backtracking == 0 ) 
    	    					adaptor.AddChild(root_0, additiveExpression104.Tree);

    	    				}
    	    				break;
    	    			}
    	    		}

    	    		} finally { DebugExitSubRule(40); }


    	    	}


    	    }
    	    // Stop is the last consumed token, so the span runs from the first additive operand to
    	    // the end of the last one.
    	    retval.Stop = input.LT(-1);

    	    // As in equalityExpression, a single-operand result collapses to that operand's tree,
    	    // and boundaries are recorded only on the real pass.
    	    if ( state.backtracking == 0 )
    	    {	retval.Tree = (object)adaptor.RulePostProcessing(root_0);
    	    	adaptor.SetTokenBoundaries(retval.Tree, (IToken) retval.Start, (IToken) retval.Stop);}

    	}

    	catch (RecognitionException ex)
    	{
    	    // Same rewrapping as in equalityExpression. The position and token describe where
    	    // recognition failed, which may lie inside a nested additive or multiplicative
    	    // operand.
    	    throw new Data.QueryLanguage.AntlrSyntaxException
    			(DaldaVia.Data.QueryLanguage.Properties.Resource.QueryLanguage_RecognitionException,
    			(System.Exception)ex,
    			this.input.ToString(),
    			ex.Line, ex.Index,
    			String.Format(
    				DaldaVia.Data.QueryLanguage.Properties.Resource.QueryLanguage_RecognitionExceptionFriendly,
    				new object[]{ex.UnexpectedType != CharStreamConstants.EndOfFile ? tokenNames[ex.UnexpectedType] : "unknown",
    					  ex.Token.Type != CharStreamConstants.EndOfFile ? tokenNames[ex.Token.Type] : "unknown",
    					  ex.Line,
    				((CommonToken)ex.Token).StartIndex != -1 ? ((CommonToken)ex.Token).StartIndex.ToString() : "unknown",
    				((CommonToken)ex.Token).StopIndex != -1 ? ((CommonToken)ex.Token).StopIndex.ToString() : "unknown",
    					  ex.Token.Text
    					  }),
    			this.GetRuleInvocationStack(new StackTrace((System.Exception)ex)),
    			ex.Token.ToString());
    	}
    	finally
    	{
    	    // Memoizes this rule's speculative result under slot 25 at the entry index, even on an
    	    // early return.
    	    if ( state.backtracking > 0 ) { Memoize(input, 25, relationalExpression_StartIndex); }
    	}

    	// Returns the scope. Its Tree is null after speculation, and after a successful real pass
    	// it is an operand or a left-grouped comparison chain.
    	return retval;
    }

    // $ANTLR start "additiveExpression"
    // src/QueryLanguage/QueryLanguage.g:1108:1: additiveExpression : multiplicativeExpression ( ( ( PLUS ^| MINUS ^) multiplicativeExpression )* ) ;
    [GrammarRule("additiveExpression")]
    private AstParserRuleReturnScope<object, IToken> additiveExpression() {
    	// Scope for this rule. Start and the entry index are read before any input is consumed,
    	// and the index keys memo slot 26.
    	AstParserRuleReturnScope<object, IToken> retval = new AstParserRuleReturnScope<object, IToken>();
    	retval.Start = input.LT(1);
    	int additiveExpression_StartIndex = input.Index;

    	object root_0 = null;


    	IToken char_literal106 = null;
    	IToken char_literal107 = null;
    	AstParserRuleReturnScope<object, IToken> multiplicativeExpression105 = null;
    	AstParserRuleReturnScope<object, IToken> multiplicativeExpression108 = null;

    	object char_literal106_tree=null;
    	object char_literal107_tree=null;

    	try {
    	    // During speculation, reuses an earlier result for this rule at this position from
    	    // slot 26 instead of parsing again.
    	    if ( state.backtracking > 0 && AlreadyParsedRule(input, 26) ) 
    	    {
    	    	return retval; 
    	    }
    	    // src/QueryLanguage/QueryLanguage.g:1108:19: ( multiplicativeExpression ( ( ( PLUS ^| MINUS ^) multiplicativeExpression )* ) )
    	    // src/QueryLanguage/QueryLanguage.g:1109:2: multiplicativeExpression ( ( ( PLUS ^| MINUS ^) multiplicativeExpression )* )
    	    {
    	    	// The nil root holds the first multiplicative operand. If no PLUS or MINUS
    	    	// follows, that operand's tree is returned as is.
    	    	root_0 = (object)adaptor.Nil();

    	    	PushFollow(Follow._multiplicativeExpression_in_additiveExpression2247);
    	    	multiplicativeExpression105 = multiplicativeExpression();
    	    	PopFollow();

    	    	if (state.failed) return retval;
    	    	if ( state.backtracking == 0 ) 
    	    	adaptor.AddChild(root_0, multiplicativeExpression105.Tree);
    	    	// src/QueryLanguage/QueryLanguage.g:1109:27: ( ( ( PLUS ^| MINUS ^) multiplicativeExpression )* )
    	    	// src/QueryLanguage/QueryLanguage.g:1109:28: ( ( PLUS ^| MINUS ^) multiplicativeExpression )*
    	    	{
    	    		// src/QueryLanguage/QueryLanguage.g:1109:28: ( ( PLUS ^| MINUS ^) multiplicativeExpression )*
    	    		try { DebugEnterSubRule(42);
    	    		// Loops over PLUS and MINUS for as long as either comes next, attaching one
    	    		// more operand each time.
    	    		while (true)
    	    		{
    	    			int alt42 = 2;
    	    			try { DebugEnterDecision(42, false);
    	    			int LA42_1 = input.LA(1);

    	    			// A PLUS or MINUS right after an operand is always taken here as a binary
    	    			// operator. It never reaches an outer rule, even though equalityExpression
    	    			// also accepts both as the start of a signed operand.
    	    			if ( (LA42_1 == MINUS || LA42_1 == PLUS) )
    	    			{
    	    				alt42 = 1;
    	    			}


    	    			} finally { DebugExitDecision(42); }
    	    			if ( alt42 != 1 ) break;
    	    			switch ( alt42 ) 
    	    			{
    	    			case 1 :
    	    				// src/QueryLanguage/QueryLanguage.g:1109:30: ( PLUS ^| MINUS ^) multiplicativeExpression
    	    				{
    	    					// src/QueryLanguage/QueryLanguage.g:1109:30: ( PLUS ^| MINUS ^)
    	    					int alt41 = 2;
    	    					try { DebugEnterSubRule(41);
    	    					try { DebugEnterDecision(41, false);
    	    					// The loop test already required PLUS or MINUS; this step only
    	    					// picks which one to match.
    	    					int LA41_1 = input.LA(1);

    	    					if ( (LA41_1 == PLUS) )
    	    					{
    	    						alt41 = 1;
    	    					}
    	    					else if ( (LA41_1 == MINUS) )
    	    					{
    	    						alt41 = 2;
    	    					}
    	    					else 
    	    					{
    	    						// While speculating, the mismatch is reported through
    	    						// state.failed instead of being thrown.
    	    						if (state.backtracking > 0) {state.failed = true; return retval;}
    	    						NoViableAltException nvae_d41s1 =
    	    							new NoViableAltException("", 38, 0, input, 1);

    	    						throw nvae_d41s1;
    	    					}
    	    					} finally { DebugExitDecision(41); }
    	    					switch (alt41) 
    	    					{
    	    					    case 1 :
    	    					        // src/QueryLanguage/QueryLanguage.g:1109:31: PLUS ^
    	    					        {
    	    					        	char_literal106=(IToken)Match(input,PLUS,Follow._PLUS_in_additiveExpression2251); if (state.failed) return retval;
    	    					        	if ( state.backtracking == 0 )
    	    					        	{char_literal106_tree = (object)adaptor.Create(char_literal106);
    	    					        	// Promotes PLUS above the tree so far, so the earlier
    	    					        	// operand or chain becomes its left child.
    	    					        	root_0 = (object)adaptor.BecomeRoot(char_literal106_tree, root_0);
    	    					        	}

    	    					        }
    	    					        break;
    	    					    case 2 :
    	    					        // src/QueryLanguage/QueryLanguage.g:1109:38: MINUS ^
    	    					        {
    	    					        	char_literal107=(IToken)Match(input,MINUS,Follow._MINUS_in_additiveExpression2256); if (state.failed) return retval;
    	    					        	if ( state.backtracking == 0 )
    	    					        	{char_literal107_tree = (object)adaptor.Create(char_literal107);
    	    					        	// Promotes MINUS the same way. For 5 MINUS 2 MINUS 1,
    	    					        	// the second MINUS becomes root over (MINUS 5 2),
    	    					        	// giving (MINUS (MINUS 5 2) 1). That is the grouping
    	    					        	// (5 − 2) − 1 = 2, not 5 − (2 − 1) = 4.
    	    					        	root_0 = (object)adaptor.BecomeRoot(char_literal107_tree, root_0);
    	    					        	}

    	    					        }
    	    					        break;

    	    					}
    	    					} finally { DebugExitSubRule(41); }

    	    					// Right operand. Its tree becomes the second child of the PLUS or
    	    					// MINUS just promoted.
    	    					PushFollow(Follow._multiplicativeExpression_in_additiveExpression2260);
    	    					multiplicativeExpression108 = multiplicativeExpression();
    	    					PopFollow();

    	    					// A failed speculative operand unwinds at once, and the memo in
    	    					// the finally block records the failure.
    	    					if (state.failed) return retval;
    	    					if ( state.backtracking == 0 ) 
    	    					adaptor.AddChild(root_0, multiplicativeExpression108.Tree);

    	    				}
    	    				break;
    	    			}
    	    		}

    	    		} finally { DebugExitSubRule(42); }


    	    	}


    	    }
    	    // Stop marks the last consumed token, closing the span that runs from the first
    	    // operand to the last.
    	    retval.Stop = input.LT(-1);

    	    // Collapses a lone operand to its own tree and records token boundaries, on the real
    	    // pass only.
    	    if ( state.backtracking == 0 )
    	    {	retval.Tree = (object)adaptor.RulePostProcessing(root_0);
    	    	adaptor.SetTokenBoundaries(retval.Tree, (IToken) retval.Start, (IToken) retval.Stop);}

    	}

    	catch (RecognitionException ex)
    	{
    	    // Same rewrapping as in the other rules, so a syntax error raised here or in a nested
    	    // operand reaches callers as an AntlrSyntaxException with position and token details.
    	    throw new Data.QueryLanguage.AntlrSyntaxException
    			(DaldaVia.Data.QueryLanguage.Properties.Resource.QueryLanguage_RecognitionException,
    			(System.Exception)ex,
    			this.input.ToString(),
    			ex.Line, ex.Index,
    			String.Format(
    				DaldaVia.Data.QueryLanguage.Properties.Resource.QueryLanguage_RecognitionExceptionFriendly,
    				new object[]{ex.UnexpectedType != CharStreamConstants.EndOfFile ? tokenNames[ex.UnexpectedType] : "unknown",
    					  ex.Token.Type != CharStreamConstants.EndOfFile ? tokenNames[ex.Token.Type] : "unknown",
    					  ex.Line,
    				((CommonToken)ex.Token).StartIndex != -1 ? ((CommonToken)ex.Token).StartIndex.ToString() : "unknown",
    				((CommonToken)ex.Token).StopIndex != -1 ? ((CommonToken)ex.Token).StopIndex.ToString() : "unknown",
    					  ex.Token.Text
    					  }),
    			this.GetRuleInvocationStack(new StackTrace((System.Exception)ex)),
    			ex.Token.ToString());
    	}
    	finally
    	{
    	    // Memoizes the speculative outcome under slot 26 at the entry index, even when the
    	    // rule returned early.
    	    if ( state.backtracking > 0 ) { Memoize(input, 26, additiveExpression_StartIndex); }
    	}

    	// Returns the scope to relationalExpression, which adds its Tree as an operand child.
    	return retval;
    }

}
}
#pragma warning restore 168, 219
#pragma warning restore 162
