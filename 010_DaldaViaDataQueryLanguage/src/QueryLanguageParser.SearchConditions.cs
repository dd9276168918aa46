// $ANTLR 3.5.2-rc1 QueryLanguage.g

// The variable 'variable' is assigned but its value is never used.
#pragma warning disable 168, 219
// Unreachable code detected.
#pragma warning disable 162

using System;
using Antlr.Runtime;
using IList 		= System.Collections.IList;
using ArrayList 	= System.Collections.ArrayList;

using IDictionary	= System.Collections.IDictionary;
using Hashtable 	= System.Collections.Hashtable;

using Antlr.Runtime.Misc;
using Antlr.Runtime.Tree;
using DaldaVia.Data.QueryLanguage.Properties;


namespace DaldaVia.Data.QueryLanguage
{

public partial class QueryLanguageParser : Parser
{
    #region Rules
    /// <summary>
    /// Parses a chain of subconditions joined by AND or OR: one subSearchCondition, then zero or
    /// more operator/subcondition pairs. Each operator becomes the new root above everything parsed
    /// so far. Both operators sit on one level, so the chain is left-associative with no precedence
    /// between them. "a AND b OR c" gives OR(AND(a, b), c), and "a OR b AND c" gives AND(OR(a, b),
    /// c). Brackets, handled by subSearchCondition, are the only way to group differently.
    /// </summary>
    [GrammarRule("searchCondition")]
    private AstParserRuleReturnScope<object, IToken> searchCondition()
    {
        // The first lookahead token is kept as the start boundary. It is paired with Stop below to
        // record which span of tokens the finished tree covers.
        AstParserRuleReturnScope<object, IToken> retval = new AstParserRuleReturnScope<object, IToken>();
        retval.Start = input.LT(1);
        // Token index where this rule begins; the finally block memoizes the outcome under this
        // key while backtracking.
        int searchCondition_StartIndex = input.Index;
        object root_0 = null;

        AstParserRuleReturnScope<object, IToken> subSearchCondition57 = default(AstParserRuleReturnScope<object, IToken>);
        AstParserRuleReturnScope<object, IToken> logicalOperator58 = default(AstParserRuleReturnScope<object, IToken>);
        AstParserRuleReturnScope<object, IToken> subSearchCondition59 = default(AstParserRuleReturnScope<object, IToken>);


        try
        {
            // During a speculative parse only, a stored outcome for rule index 19 at this position
            // is reused instead of parsing again. The runtime then skips past the earlier match or
            // flags failure. The index must equal the one passed to Memoize below, or the memo
            // table would answer for the wrong rule.
            if (state.backtracking > 0 && AlreadyParsedRule(input, 19))
            {
                return retval;
            }
            // DaldaVia.Data.QueryLanguage/QueryLanguage.g:65:5: ( subSearchCondition ( logicalOperator subSearchCondition )* )
            // DaldaVia.Data.QueryLanguage/QueryLanguage.g:65:7: subSearchCondition ( logicalOperator subSearchCondition )*
            {
            	// A nil node acts as a flat list holder: children added to it are later lifted
            	// into whichever node becomes root.
            	root_0 = (object)adaptor.Nil();

            	PushFollow(Follow._subSearchCondition_in_searchCondition2057);
            	subSearchCondition57 = subSearchCondition();
            	PopFollow();

            	// state.failed is set only while backtracking, where matching errors are signalled
            	// by this flag instead of by exceptions. Returning at once lets the enclosing
            	// predicate see the failure.
            	if (state.failed) return retval;
            	// Trees are built only on the real pass; speculative passes, with backtracking
            	// above zero, consume tokens but create no nodes.
            	if (state.backtracking == 0) adaptor.AddChild(root_0, subSearchCondition57.Tree);
            	// DaldaVia.Data.QueryLanguage/QueryLanguage.g:65:27: ( logicalOperator subSearchCondition )*
            	do
            	{
            	    // Defaults to 2, which leaves the loop, so any token that is not an operator
            	    // ends the chain.
            	    int alt1 = 2;
            	    try
            	    {
            	    	int LA1_0 = input.LA(1);

            	    	// One token of lookahead decides. Token type 5, which logicalOperator
            	    	// matches as AND, or OR continues the loop. A closing bracket, end of
            	    	// input or anything else stops it and is left for the caller.
            	    	if ((LA1_0 == 5 || LA1_0 == OR))
            	    	{
            	    	    alt1 = 1;
            	    	}


            	    }
            		finally
            		{
            	    	DebugExitSubRule(1);
            		}

            	    switch (alt1)
            		{
            			case 1 :
            			    // DaldaVia.Data.QueryLanguage/QueryLanguage.g:65:28: logicalOperator subSearchCondition
            			    {
            			    	PushFollow(Follow._logicalOperator_in_searchCondition2061);
            			    	logicalOperator58 = logicalOperator();
            			    	PopFollow();

            			    	if (state.failed) return retval;
            			    	// The operator node becomes the parent of the tree built so far.
            			    	// Trace for "a AND b OR c": the root holds a, and AND turns it
            			    	// into AND(a). Then b is added to give AND(a, b), OR wraps that as
            			    	// OR(AND(a, b)), and c is added.
            			    	if (state.backtracking == 0) root_0 = (object)adaptor.BecomeRoot(logicalOperator58.Tree, root_0);
            			    	PushFollow(Follow._subSearchCondition_in_searchCondition2064);
            			    	subSearchCondition59 = subSearchCondition();
            			    	PopFollow();

            			    	if (state.failed) return retval;
            			    	if (state.backtracking == 0) adaptor.AddChild(root_0, subSearchCondition59.Tree);

            			    }
            			    break;

            			default:
            			    // Jumps out of the otherwise endless do/while once lookahead shows no
            			    // further operator.
            			    goto loop1;
            	    }
            	} while (true);

            	loop1:
            		;	// Stops C# compiler whining that label 'loop1' has no statements



                // LT(-1) is the last token consumed by this rule, closing the span opened at
                // Start.
                retval.Stop = input.LT(-1);

                if (state.backtracking == 0)
                {
                	// Post-processing collapses a nil root with a single child into that child. A
                	// lone comparison is therefore returned as its own node rather than wrapped in
                	// an empty list node.
                	retval.Tree = (object)adaptor.RulePostProcessing(root_0);
                	// Stores the token span on the tree so later stages can relate a node back to
                	// its place in the query text.
                	adaptor.SetTokenBoundaries(retval.Tree, (IToken) retval.Start, (IToken) retval.Stop);
                }

            }

        }
        catch (RecognitionException e)
        {
            // Every recognition error becomes an AntlrSyntaxException carrying the raw input, the
            // line and the index. It also carries a formatted message naming the unexpected and
            // actual tokens, with the line and the character start and stop. The end-of-file type
            // cannot index tokenNames, so it is shown as "unknown", as are character indexes of
            // -1. The rule invocation stack is recovered from the exception's stack trace. Nothing
            // recovers here, so parsing stops at the first error.
            throw new AntlrSyntaxException(DaldaVia.Data.QueryLanguage.Properties.Resource.QueryLanguage_RecognitionException, e, input.ToString(), e.Line, e.Index, 
            	string.Format(DaldaVia.Data.QueryLanguage.Properties.Resource.QueryLanguage_RecognitionExceptionFriendly,
            		e.UnexpectedType != TokenTypes.EndOfFile ? tokenNames[e.UnexpectedType] : "unknown",
            		e.Token.Type != TokenTypes.EndOfFile ? tokenNames[e.Token.Type] : "unknown",
            		e.Line,
            		((CommonToken)e.Token).StartIndex != -1 ? ((CommonToken)e.Token).StartIndex.ToString() : "unknown", 
            		((CommonToken)e.Token).StopIndex != -1 ? ((CommonToken)e.Token).StopIndex.ToString() : "unknown", 
            		e.Token.Text), GetRuleInvocationStack(new System.Diagnostics.StackTrace(e)), e.Token.ToString());
        }
        finally
        {
            // Memoizing happens only while backtracking, so a later attempt at the same start
            // index can reuse the outcome through AlreadyParsedRule.
            if (state.backtracking > 0)
            {
            	Memoize(input, 19, searchCondition_StartIndex);
            }
        }
        return retval;

    }

    /// <summary>
    /// Parses one operand of a search condition: either an equalityExpression, or a complete
    /// searchCondition enclosed in round brackets. The brackets add no node of their own, so
    /// grouping shows only in the shape of the tree; "(a OR b) AND c" yields AND(OR(a, b), c). The
    /// equalityExpression alternative may itself begin with a left bracket, so that token alone
    /// cannot decide, and a syntactic predicate is tried first.
    /// </summary>
    [GrammarRule("subSearchCondition")]
    private AstParserRuleReturnScope<object, IToken> subSearchCondition()
    {
        AstParserRuleReturnScope<object, IToken> retval = new AstParserRuleReturnScope<object, IToken>();
        retval.Start = input.LT(1);
        int subSearchCondition_StartIndex = input.Index;
        object root_0 = null;

        object LEFTROUNDBR61 = default(object);
        object RIGHTROUNDBR63 = default(object);
        AstParserRuleReturnScope<object, IToken> equalityExpression60 = default(AstParserRuleReturnScope<object, IToken>);
        AstParserRuleReturnScope<object, IToken> searchCondition62 = default(AstParserRuleReturnScope<object, IToken>);


        try
        {
            // Same memo shortcut as in searchCondition, keyed by rule index 20 to match the
            // Memoize call below.
            if (state.backtracking > 0 && AlreadyParsedRule(input, 20))
            {
                return retval;
            }
            // DaldaVia.Data.QueryLanguage/QueryLanguage.g:67:5: ( equalityExpression | LEFTROUNDBR searchCondition RIGHTROUNDBR )
            int alt2 = 2;
            try
            {
            	int LA2_0 = input.LA(1);

            	// A left bracket may open either alternative, so one token of lookahead is not
            	// enough here.
            	if ((LA2_0 == LEFTROUNDBR))
            	{
            	    int LA2_1 = input.LA(2);

            	    // The predicate speculatively parses the input as the equalityExpression
            	    // fragment, with backtracking raised, and then rewinds. If that parse
            	    // succeeds, the equalityExpression alternative wins. A bracket is therefore
            	    // treated as grouping a search condition only when its contents cannot be read
            	    // as an equalityExpression.
            	    if ((EvaluatePredicate(synpred30_QueryLanguage_fragment)))
            	    {
            	        alt2 = 1;
            	    }
            	    else
            	    {
            	        alt2 = 2;
            	    }
            	}
            	else if ((LA2_0 == 7 || LA2_0 == 9 || (LA2_0 >= COUNT && LA2_0 <= DATETIMELITERAL) || LA2_0 == 25 || LA2_0 == 33 || LA2_0 == 35 || LA2_0 == 38 || LA2_0 == 64 || (LA2_0 >= MIN && LA2_0 <= MINUS) || LA2_0 == 77 || LA2_0 == 86 || LA2_0 == 92 || (LA2_0 >= STRINGLITERAL && LA2_0 <= SUM) || LA2_0 == TIMELITERAL || (LA2_0 >= UNSIGNED_FLOAT && LA2_0 <= UNSIGNED_INT) || (LA2_0 >= T__111 && LA2_0 <= T__112)))
            	{
            	    // The listed token types can open only the equalityExpression alternative, so
            	    // no predicate is needed for them.
            	    alt2 = 1;
            	}
            	else
            	{
            	    // While speculating, a token that fits neither alternative just marks failure.
            	    // The enclosing predicate can then return false without an exception.
            	    if ( state.backtracking > 0 ) {state.failed = true; return retval;}
            	    // On the real pass the mismatch raises NoViableAltException for decision 29,
            	    // which the catch below converts into AntlrSyntaxException.
            	    NoViableAltException nvae = new NoViableAltException("", 29, 0, input, 1);

            	    DebugRecognitionException(nvae);
            	    throw nvae;
            	}
            }
            finally
            {
            	DebugExitDecision(29);
            }
            switch (alt2)
            {
            	case 1 :
            	    // DaldaVia.Data.QueryLanguage/QueryLanguage.g:67:7: equalityExpression
            	    {
            	    	root_0 = (object)adaptor.Nil();

            	    	PushFollow(Follow._equalityExpression_in_subSearchCondition2077);
            	    	equalityExpression60 = equalityExpression();
            	    	PopFollow();

            	    	if (state.failed) return retval;
            	    	if (state.backtracking == 0) adaptor.AddChild(root_0, equalityExpression60.Tree);

            	    }
            	    break;
            	case 2 :
            	    // DaldaVia.Data.QueryLanguage/QueryLanguage.g:68:7: LEFTROUNDBR searchCondition RIGHTROUNDBR
            	    {
            	    	root_0 = (object)adaptor.Nil();

            	    	// The left bracket is matched and consumed but never turned into a node,
            	    	// so it leaves no trace in the tree.
            	    	LEFTROUNDBR61=(object)Match(input,LEFTROUNDBR,Follow._LEFTROUNDBR_in_subSearchCondition2083); if (state.failed) return retval;
            	    	PushFollow(Follow._searchCondition_in_subSearchCondition2086);
            	    	// Recursion into searchCondition lets brackets nest to any depth, with
            	    	// each level returning its own subtree.
            	    	searchCondition62 = searchCondition();
            	    	PopFollow();

            	    	if (state.failed) return retval;
            	    	// The inner tree is added as a single child, so a whole bracketed chain
            	    	// acts as one operand of the outer operator.
            	    	if (state.backtracking == 0) adaptor.AddChild(root_0, searchCondition62.Tree);
            	    	// The closing bracket is required; if it is missing on the real pass,
            	    	// Match throws a mismatch error that is reported through the catch below.
            	    	RIGHTROUNDBR63=(object)Match(input,RIGHTROUNDBR,Follow._RIGHTROUNDBR_in_subSearchCondition2088); if (state.failed) return retval;

            	    }
            	    break;

            }
            retval.Stop = input.LT(-1);

            if (state.backtracking == 0)
            {
            	retval.Tree = (object)adaptor.RulePostProcessing(root_0);
            	adaptor.SetTokenBoundaries(retval.Tree, (IToken) retval.Start, (IToken) retval.Stop);
            }

        }
        catch (RecognitionException e)
        {
            throw new AntlrSyntaxException(DaldaVia.Data.QueryLanguage.Properties.Resource.QueryLanguage_RecognitionException, e, input.ToString(), e.Line, e.Index, 
            	string.Format(DaldaVia.Data.QueryLanguage.Properties.Resource.QueryLanguage_RecognitionExceptionFriendly,
            		e.UnexpectedType != TokenTypes.EndOfFile ? tokenNames[e.UnexpectedType] : "unknown",
            		e.Token.Type != TokenTypes.EndOfFile ? tokenNames[e.Token.Type] : "unknown",
            		e.Line,
            		((CommonToken)e.Token).StartIndex != -1 ? ((CommonToken)e.Token).StartIndex.ToString() : "unknown", 
            		((CommonToken)e.Token).StopIndex != -1 ? ((CommonToken)e.Token).StopIndex.ToString() : "unknown", 
            		e.Token.Text), GetRuleInvocationStack(new System.Diagnostics.StackTrace(e)), e.Token.ToString());
        }
        finally
        {
            if (state.backtracking > 0)
            {
            	// Stores the outcome under rule index 20, the same index checked at the start of
            	// the method.
            	Memoize(input, 20, subSearchCondition_StartIndex);
            }
        }
        return retval;

    }

    /// <summary>
    /// Consumes exactly one logical operator, AND or OR. It returns a tree that, after
    /// post-processing, is just that token's node, ready for searchCondition to place above its
    /// left operand.
    /// </summary>
    [GrammarRule("logicalOperator")]
    private AstParserRuleReturnScope<object, IToken> logicalOperator()
    {
        AstParserRuleReturnScope<object, IToken> retval = new AstParserRuleReturnScope<object, IToken>();
        retval.Start = input.LT(1);
        int logicalOperator_StartIndex = input.Index;
        object root_0 = null;

        IToken char_literal64 = default(IToken);
        IToken OR65 = default(IToken);

        object char_literal64_tree=null;
        object OR65_tree=null;

        try
        {
            // Memo shortcut keyed by rule index 21, matching the Memoize call in the finally
            // block.
            if (state.backtracking > 0 && AlreadyParsedRule(input, 21))
            {
                return retval;
            }
            // DaldaVia.Data.QueryLanguage/QueryLanguage.g:70:5: ( AND | OR )
            int alt3 = 2;
            try
            {
            	int LA3_0 = input.LA(1);

            	// Token type 5 is the type this rule matches in its AND alternative, whose follow
            	// set is named for AND.
            	if ((LA3_0 == 5))
            	{
            	    alt3 = 1;
            	}
            	else if ((LA3_0 == OR))
            	{
            	    alt3 = 2;
            	}
            	else
            	{
            	    // During backtracking an unexpected token only sets the failed flag; on the
            	    // real pass it raises NoViableAltException for decision 30.
            	    if ( state.backtracking > 0 ) {state.failed = true; return retval;}
            	    NoViableAltException nvae = new NoViableAltException("", 30, 0, input, 1);

            	    DebugRecognitionException(nvae);
            	    throw nvae;
            	}
            }
            finally
            {
            	DebugExitDecision(30);
            }
            switch (alt3)
            {
            	case 1 :
            	    // DaldaVia.Data.QueryLanguage/QueryLanguage.g:70:7: AND
            	    {
            	    	root_0 = (object)adaptor.Nil();

            	    	char_literal64=(IToken)Match(input,5,Follow._AND_in_logicalOperator2101); if (state.failed) return retval;
            	    	if (state.backtracking == 0)
            	    	{char_literal64_tree = (object)adaptor.Create(char_literal64);
            	    		// The token node is added to the nil root, and RulePostProcessing
            	    		// later lifts this single child out as the returned tree.
            	    		adaptor.AddChild(root_0, char_literal64_tree);
            	    		}

            	    }
            	    break;
            	case 2 :
            	    // DaldaVia.Data.QueryLanguage/QueryLanguage.g:71:7: OR
            	    {
            	    	root_0 = (object)adaptor.Nil();

            	    	OR65=(IToken)Match(input,OR,Follow._OR_in_logicalOperator2109); if (state.failed) return retval;
            	    	if (state.backtracking == 0)
            	    	{OR65_tree = (object)adaptor.Create(OR65);
            	    		adaptor.AddChild(root_0, OR65_tree);
            	    		}

            	    }
            	    break;

            }
            retval.Stop = input.LT(-1);

            if (state.backtracking == 0)
            {
            	// With exactly one child under the nil root, the returned tree is the operator
            	// node itself, which is what searchCondition's BecomeRoot expects.
            	retval.Tree = (object)adaptor.RulePostProcessing(root_0);
            	adaptor.SetTokenBoundaries(retval.Tree, (IToken) retval.Start, (IToken) retval.Stop);
            }

        }
        catch (RecognitionException e)
        {
            throw new AntlrSyntaxException(DaldaVia.Data.QueryLanguage.Properties.Resource.QueryLanguage_RecognitionException, e, input.ToString(), e.Line, e.Index, 
            	string.Format(DaldaVia.Data.QueryLanguage.Properties.Resource.QueryLanguage_RecognitionExceptionFriendly,
            		e.UnexpectedType != TokenTypes.EndOfFile ? tokenNames[e.UnexpectedType] : "unknown",
            		e.Token.Type != TokenTypes.EndOfFile ? tokenNames[e.Token.Type] : "unknown",
            		e.Line,
            		((CommonToken)e.Token).StartIndex != -1 ? ((CommonToken)e.Token).StartIndex.ToString() : "unknown", 
            		((CommonToken)e.Token).StopIndex != -1 ? ((CommonToken)e.Token).StopIndex.ToString() : "unknown", 
            		e.Token.Text), GetRuleInvocationStack(new System.Diagnostics.StackTrace(e)), e.Token.ToString());
        }
        finally
        {
            if (state.backtracking > 0)
            {
            	// Stores the outcome under rule index 21.
            	Memoize(input, 21, logicalOperator_StartIndex);
            }
        }
        return retval;

    }

    /// <summary>
    /// Parses conditions joined by OR at the lowest precedence: conditionalAndExpression operands
    /// separated by OR. Each OR becomes the root over everything parsed before it. AND chains are
    /// gathered inside each operand, so AND binds tighter; "a OR b AND c" yields OR(a, AND(b, c)).
    /// This differs from searchCondition, where both operators share one level.
    /// </summary>
    [GrammarRule("conditionalOrExpression")]
    private AstParserRuleReturnScope<object, IToken> conditionalOrExpression()
    {
        AstParserRuleReturnScope<object, IToken> retval = new AstParserRuleReturnScope<object, IToken>();
        retval.Start = input.LT(1);
        int conditionalOrExpression_StartIndex = input.Index;
        object root_0 = null;

        IToken OR66 = default(IToken);
        AstParserRuleReturnScope<object, IToken> conditionalAndExpression67 = default(AstParserRuleReturnScope<object, IToken>);
        AstParserRuleReturnScope<object, IToken> conditionalAndExpression68 = default(AstParserRuleReturnScope<object, IToken>);

        object OR66_tree=null;

        try
        {
            // Memo shortcut keyed by rule index 22.
            if (state.backtracking > 0 && AlreadyParsedRule(input, 22))
            {
                return retval;
            }
            // DaldaVia.Data.QueryLanguage/QueryLanguage.g:74:5: ( conditionalAndExpression ( OR conditionalAndExpression )* )
            // DaldaVia.Data.QueryLanguage/QueryLanguage.g:74:7: conditionalAndExpression ( OR conditionalAndExpression )*
            {
            	root_0 = (object)adaptor.Nil();

            	PushFollow(Follow._conditionalAndExpression_in_conditionalOrExpression2125);
            	conditionalAndExpression67 = conditionalAndExpression();
            	PopFollow();

            	if (state.failed) return retval;
            	if (state.backtracking == 0) adaptor.AddChild(root_0, conditionalAndExpression67.Tree);
            	// DaldaVia.Data.QueryLanguage/QueryLanguage.g:74:33: ( OR conditionalAndExpression )*
            	do
            	{
            	    int alt4 = 2;
            	    try
            	    {
            	    	int LA4_0 = input.LA(1);

            	    	// Only OR continues this loop. Any AND has already been taken by the
            	    	// conditionalAndExpression operand, and any other token ends the chain.
            	    	if ((LA4_0 == OR))
            	    	{
            	    	    alt4 = 1;
            	    	}


            	    }
            		finally
            		{
            	    	DebugExitSubRule(4);
            		}

            	    switch (alt4)
            		{
            			case 1 :
            			    // DaldaVia.Data.QueryLanguage/QueryLanguage.g:74:34: OR conditionalAndExpression
            			    {
            			    	OR66=(IToken)Match(input,OR,Follow._OR_in_conditionalOrExpression2129); if (state.failed) return retval;
            			    	if (state.backtracking == 0)
            			    	{OR66_tree = (object)adaptor.Create(OR66);
            			    		// The new OR node becomes parent of the tree so far, which
            			    		// gives left associativity: "a OR b OR c" becomes OR(OR(a, b),
            			    		// c).
            			    		root_0 = (object)adaptor.BecomeRoot(OR66_tree, root_0);
            			    		}
            			    	PushFollow(Follow._conditionalAndExpression_in_conditionalOrExpression2132);
            			    	conditionalAndExpression68 = conditionalAndExpression();
            			    	PopFollow();

            			    	if (state.failed) return retval;
            			    	if (state.backtracking == 0) adaptor.AddChild(root_0, conditionalAndExpression68.Tree);

            			    }
            			    break;

            			default:
            			    goto loop4;
            	    }
            	} while (true);

            	loop4:
            		;	// Stops C# compiler whining that label 'loop4' has no statements



                retval.Stop = input.LT(-1);

                if (state.backtracking == 0)
                {
                	retval.Tree = (object)adaptor.RulePostProcessing(root_0);
                	adaptor.SetTokenBoundaries(retval.Tree, (IToken) retval.Start, (IToken) retval.Stop);
                }

            }

        }
        catch (RecognitionException e)
        {
            throw new AntlrSyntaxException(DaldaVia.Data.QueryLanguage.Properties.Resource.QueryLanguage_RecognitionException, e, input.ToString(), e.Line, e.Index, 
            	string.Format(DaldaVia.Data.QueryLanguage.Properties.Resource.QueryLanguage_RecognitionExceptionFriendly,
            		e.UnexpectedType != TokenTypes.EndOfFile ? tokenNames[e.UnexpectedType] : "unknown",
            		e.Token.Type != TokenTypes.EndOfFile ? tokenNames[e.Token.Type] : "unknown",
            		e.Line,
            		((CommonToken)e.Token).StartIndex != -1 ? ((CommonToken)e.Token).StartIndex.ToString() : "unknown", 
            		((CommonToken)e.Token).StopIndex != -1 ? ((CommonToken)e.Token).StopIndex.ToString() : "unknown", 
            		e.Token.Text), GetRuleInvocationStack(new System.Diagnostics.StackTrace(e)), e.Token.ToString());
        }
        finally
        {
            if (state.backtracking > 0)
            {
            	// Stores the outcome under rule index 22.
            	Memoize(input, 22, conditionalOrExpression_StartIndex);
            }
        }
        return retval;

    }

    /// <summary>
    /// Parses equalityExpression operands joined by AND. Each AND becomes the root over the tree
    /// built so far, so chains nest to the left. It is the tighter-binding level beneath
    /// conditionalOrExpression. It stops at the first token that is not AND, leaving OR to its
    /// caller.
    /// </summary>
    [GrammarRule("conditionalAndExpression")]
    private AstParserRuleReturnScope<object, IToken> conditionalAndExpression()
    {
        AstParserRuleReturnScope<object, IToken> retval = new AstParserRuleReturnScope<object, IToken>();
        retval.Start = input.LT(1);
        int conditionalAndExpression_StartIndex = input.Index;
        object root_0 = null;

        IToken AND69 = default(IToken);
        AstParserRuleReturnScope<object, IToken> equalityExpression70 = default(AstParserRuleReturnScope<object, IToken>);
        AstParserRuleReturnScope<object, IToken> equalityExpression71 = default(AstParserRuleReturnScope<object, IToken>);

        object AND69_tree=null;

        try
        {
            // Memo shortcut keyed by rule index 23.
            if (state.backtracking > 0 && AlreadyParsedRule(input, 23))
            {
                return retval;
            }
            // DaldaVia.Data.QueryLanguage/QueryLanguage.g:75:5: ( equalityExpression ( AND equalityExpression )* )
            // DaldaVia.Data.QueryLanguage/QueryLanguage.g:75:7: equalityExpression ( AND equalityExpression )*
            {
            	root_0 = (object)adaptor.Nil();

            	PushFollow(Follow._equalityExpression_in_conditionalAndExpression2145);
            	equalityExpression70 = equalityExpression();
            	PopFollow();

            	if (state.failed) return retval;
            	if (state.backtracking == 0) adaptor.AddChild(root_0, equalityExpression70.Tree);
            	// DaldaVia.Data.QueryLanguage/QueryLanguage.g:75:26: ( AND equalityExpression )*
            	do
            	{
            	    int alt5 = 2;
            	    try
            	    {
            	    	int LA5_0 = input.LA(1);

            	    	// Token type 5 is the type matched below as AND, so the loop continues
            	    	// only on AND.
            	    	if ((LA5_0 == 5))
            	    	{
            	    	    alt5 = 1;
            	    	}


            	    }
            		finally
            		{
            	    	DebugExitSubRule(5);
            		}

            	    switch (alt5)
            		{
            			case 1 :
            			    // DaldaVia.Data.QueryLanguage/QueryLanguage.g:75:27: AND equalityExpression
            			    {
            			    	AND69=(IToken)Match(input,5,Follow._AND_in_conditionalAndExpression2149); if (state.failed) return retval;
            			    	if (state.backtracking == 0)
            			    	{AND69_tree = (object)adaptor.Create(AND69);
            			    		// Trace for "a AND b AND c": the root holds a, the first AND
            			    		// gives AND(a), and b is added. The second AND then wraps that
            			    		// tree and c is added, producing AND(AND(a, b), c).
            			    		root_0 = (object)adaptor.BecomeRoot(AND69_tree, root_0);
            			    		}
            			    	PushFollow(Follow._equalityExpression_in_conditionalAndExpression2152);
            			    	equalityExpression71 = equalityExpression();
            			    	PopFollow();

            			    	if (state.failed) return retval;
            			    	if (state.backtracking == 0) adaptor.AddChild(root_0, equalityExpression71.Tree);

            			    }
            			    break;

            			default:
            			    goto loop5;
            	    }
            	} while (true);

            	loop5:
            		;	// Stops C# compiler whining that label 'loop5' has no statements



                retval.Stop = input.LT(-1);

                if (state.backtracking == 0)
                {
                	retval.Tree = (object)adaptor.RulePostProcessing(root_0);
                	adaptor.SetTokenBoundaries(retval.Tree, (IToken) retval.Start, (IToken) retval.Stop);
                }

            }

        }
        catch (RecognitionException e)
        {
            throw new AntlrSyntaxException(DaldaVia.Data.QueryLanguage.Properties.Resource.QueryLanguage_RecognitionException, e, input.ToString(), e.Line, e.Index, 
            	string.Format(DaldaVia.Data.QueryLanguage.Properties.Resource.QueryLanguage_RecognitionExceptionFriendly,
            		e.UnexpectedType != TokenTypes.EndOfFile ? tokenNames[e.UnexpectedType] : "unknown",
            		e.Token.Type != TokenTypes.EndOfFile ? tokenNames[e.Token.Type] : "unknown",
            		e.Line,
            		((CommonToken)e.Token).StartIndex != -1 ? ((CommonToken)e.Token).StartIndex.ToString() : "unknown", 
            		((CommonToken)e.Token).StopIndex != -1 ? ((CommonToken)e.Token).StopIndex.ToString() : "unknown", 
            		e.Token.Text), GetRuleInvocationStack(new System.Diagnostics.StackTrace(e)), e.Token.ToString());
        }
        finally
        {
            if (state.backtracking > 0)
            {
            	// Stores the outcome under rule index 23, the same index checked at the start of
            	// the method.
            	Memoize(input, 23, conditionalAndExpression_StartIndex);
            }
        }
        return retval;

    }
    #endregion

}// classs QueryLanguageParser

}
