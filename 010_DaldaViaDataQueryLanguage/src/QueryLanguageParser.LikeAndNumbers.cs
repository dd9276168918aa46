// The variable 'variable' is assigned but its value is never used.
#pragma warning disable 219
// Unreachable code detected.
#pragma warning disable 162


#pragma warning disable 168, 219
#pragma warning disable 162

using System;
using System.Diagnostics;
using Antlr.Runtime;
using BitSet = Antlr.Runtime.BitSet;

using Antlr.Runtime.Tree;
using ITree = Antlr.Runtime.Tree.ITree;

using System.Linq;


namespace  DaldaVia.Data.QueryLanguage 
{
public partial class QueryLanguageParser : Parser
{
	#region Rules
    // $ANTLR start "likeExpression"
    [GrammarRule("likeExpression")]
    private AstParserRuleReturnScope<object, IToken> likeExpression()
    {
        AstParserRuleReturnScope<object, IToken> retval = new AstParserRuleReturnScope<object, IToken>();
        retval.Start = input.LT(1);
        // The token index where the rule starts, which the finally block passes to Memoize so that
        // a later speculative attempt at the same position can reuse this outcome.
        int likeExpression_StartIndex = input.Index;
        object root_0 = null;

        IToken LIKE19 = null;
        AstParserRuleReturnScope<object, IToken> atomicExpression18 = null;
        AstParserRuleReturnScope<object, IToken> atomicExpression20 = null;
        AstParserRuleReturnScope<object, IToken> atomicExpression21 = null;
        AstParserRuleReturnScope<object, IToken> notLikeLiteral22 = null;
        AstParserRuleReturnScope<object, IToken> atomicExpression23 = null;

        // The rewrite streams collect matched tokens and subtrees in the order they are matched,
        // and the AST rewrite below pulls them out again in that order, so the first NextTree is
        // the left operand and the second is the right.
        RewriteRuleTokenStream stream_LIKE = new RewriteRuleTokenStream(adaptor, "token LIKE");
        RewriteRuleSubtreeStream stream_atomicExpression = new RewriteRuleSubtreeStream(adaptor, "rule atomicExpression");
        RewriteRuleSubtreeStream stream_notLikeLiteral = new RewriteRuleSubtreeStream(adaptor, "rule notLikeLiteral");
        try 
    	{
    	    // While backtracking, a rule already tried at this input position under memo key 52 is
    	    // not parsed again: AlreadyParsedRule moves the input past the earlier match, or marks
    	    // the attempt failed, and the rule returns with no tree.
    	    if ( (state.backtracking > 0) && AlreadyParsedRule(input, 52) ) 
    	    {
    	    	return retval; 
    	    }
            // The alternative defaults to 2 (NOT LIKE) and becomes 1 (LIKE) only when the
            // speculative predicate below succeeds.
            int alt28 = 2;
            try 
            {
            	int LA28_1 = input.LA(1);

            	// Both alternatives begin with an atomicExpression, so a single lookahead token
            	// cannot separate them; every token that can start an atomicExpression goes to the
            	// predicate check, and any other token fails at once.
            	switch ( LA28_1 )
            	{
            	case 7:
            	case 9:
            	case 14:
            	case 15:
            	case 16:
            	case 17:
            	case 25:
            	case 33:
            	case 35:
            	case 38:
            	case 45:
            	case 64:
            	case 67:
            	case MINUS:
            	case 77:
            	case PLUS:
            	case 92:
            	case 98:
            	case 99:
            	case 101:
            	case UNSIGNED_FLOAT:
            	case UNSIGNED_INT:
            	case 111:
            	case 112:
            	    {
            	    	input.LA(2);
            	    	// The predicate speculatively parses ahead without building trees; success
            	    	// chooses the plain LIKE form, and failure falls back to NOT LIKE, which
            	    	// is then parsed for real and raises errors if it does not match either.
            	    	if ( (EvaluatePredicate(synpred98_QueryLanguage_fragment)) )
            	    	{
            	    	    alt28 = 1;
            	    	}
            	    	else
            	    	{
            	    	    alt28 = 2;
            	    	}
            	    }
            	    break;
            	default:
            	    // While speculating, a mismatch is signalled through state.failed so the
            	    // enclosing attempt can try something else; only in a real parse is an
            	    // exception thrown.
            	    if (state.backtracking > 0) {state.failed = true; return retval;}
            	    NoViableAltException nvae_d28s1 =
            	        new NoViableAltException("", 61, 0, input, 1);

            	    throw nvae_d28s1;
            	}
            }
            catch (NoViableAltException nvae_d28s0) 
            {
                // NoViableAltException is a RecognitionException, so rethrowing it here lets the
                // outer catch turn it into an AntlrSyntaxException with a friendly message.
                throw;
            }
            switch (alt28) 
            {
            	case 1 :
            	    {
            	    	// PushFollow records which tokens may follow the subrule so error recovery
            	    	// inside it knows where to resync; the decrement after each call keeps
            	    	// that follow stack balanced.
            	    	PushFollow(Follow._atomicExpression_in_likeExpression3982);
            	    	atomicExpression18 = atomicExpression();
            	    	state._fsp--;
            	    	if (state.failed) return retval;
            	    	// Subtrees are only collected outside backtracking, because speculative
            	    	// passes build no trees and their results are thrown away.
            	    	if ( state.backtracking == 0 ) stream_atomicExpression.Add(atomicExpression18.Tree);
            	    	// Match consumes the LIKE token or, when it is missing, throws (real
            	    	// parse) or sets state.failed (speculation), which the next check turns
            	    	// into an early return.
            	    	LIKE19 = (IToken)Match(input, LIKE, Follow._LIKE_in_likeExpression3984); if (state.failed) return retval; 
            	    	if ( state.backtracking == 0 ) stream_LIKE.Add(LIKE19);

            	    	PushFollow(Follow._atomicExpression_in_likeExpression3986);
            	    	atomicExpression20 = atomicExpression();
            	    	state._fsp--;
            	    	if (state.failed) return retval;
            	    	if ( state.backtracking == 0 ) stream_atomicExpression.Add(atomicExpression20.Tree);


            	    	// AST REWRITE
            	    	// elements:          atomicExpression, atomicExpression, LIKE
            	    	// token labels:      
            	    	// rule labels:       retval
            	    	// token list labels: 
            	    	// rule list labels:  
            	    	// wildcard labels: 
            	    	if ( state.backtracking == 0 ) {
            	    	// The rewrite discards the flat list of matched pieces and builds a new
            	    	// tree in root_0, which is skipped entirely while backtracking.
            	    	retval.Tree = root_0;
            	    	RewriteRuleSubtreeStream stream_retval = new RewriteRuleSubtreeStream(adaptor, "rule retval", retval!=null ? retval.Tree : null);

            	    	root_0 = (object)adaptor.Nil();
            	    	{
            	    	    {
            	    	    object root_1 = (object)adaptor.Nil();
            	    	    // The LIKE token becomes the root, so the result is shaped as (LIKE
            	    	    // left right); for an input such as name LIKE pattern, the two
            	    	    // operands become its children in source order.
            	    	    root_1 = (object)adaptor.BecomeRoot(stream_LIKE.NextNode(), root_1);

            	    	    // The first NextTree returns atomicExpression18 and the second
            	    	    // atomicExpression20, because the stream hands back subtrees in the
            	    	    // order they were added.
            	    	    adaptor.AddChild(root_1, stream_atomicExpression.NextTree());
            	    	    adaptor.AddChild(root_1, stream_atomicExpression.NextTree());

            	    	    adaptor.AddChild(root_0, root_1);
            	    	    }

            	    	}

            	    	retval.Tree = root_0;}
            	    }
            	    break;
            	case 2 :
            	    {
            	    	// The NOT LIKE form is operand, then the two-token operator handled by
            	    	// notLikeLiteral, then operand.
            	    	PushFollow(Follow._atomicExpression_in_likeExpression4016);
            	    	atomicExpression21 = atomicExpression();
            	    	state._fsp--;
            	    	if (state.failed) return retval;
            	    	if ( state.backtracking == 0 ) stream_atomicExpression.Add(atomicExpression21.Tree);
            	    	PushFollow(Follow._notLikeLiteral_in_likeExpression4018);
            	    	notLikeLiteral22 = notLikeLiteral();
            	    	state._fsp--;
            	    	if (state.failed) return retval;
            	    	if ( state.backtracking == 0 ) stream_notLikeLiteral.Add(notLikeLiteral22.Tree);
            	    	PushFollow(Follow._atomicExpression_in_likeExpression4020);
            	    	atomicExpression23 = atomicExpression();
            	    	state._fsp--;
            	    	if (state.failed) return retval;
            	    	if ( state.backtracking == 0 ) stream_atomicExpression.Add(atomicExpression23.Tree);


            	    	// AST REWRITE
            	    	// elements:          notLikeLiteral, atomicExpression, atomicExpression
            	    	// token labels:      
            	    	// rule labels:       retval
            	    	// token list labels: 
            	    	// rule list labels:  
            	    	// wildcard labels: 
            	    	if ( state.backtracking == 0 ) {
            	    	retval.Tree = root_0;
            	    	RewriteRuleSubtreeStream stream_retval = new RewriteRuleSubtreeStream(adaptor, "rule retval", retval!=null ? retval.Tree : null);

            	    	root_0 = (object)adaptor.Nil();
            	    	{
            	    	    {
            	    	    object root_1 = (object)adaptor.Nil();
            	    	    // The single NOTLIKE node returned by notLikeLiteral becomes the root,
            	    	    // giving (NOTLIKE left right), the same shape as the LIKE form, so
            	    	    // consumers can treat both alike apart from the root type.
            	    	    root_1 = (object)adaptor.BecomeRoot(stream_notLikeLiteral.NextNode(), root_1);

            	    	    adaptor.AddChild(root_1, stream_atomicExpression.NextTree());
            	    	    adaptor.AddChild(root_1, stream_atomicExpression.NextTree());

            	    	    adaptor.AddChild(root_0, root_1);
            	    	    }

            	    	}

            	    	retval.Tree = root_0;}
            	    }
            	    break;

            }
            // LT(-1) is the last token consumed, so Start and Stop bracket exactly the tokens this
            // rule matched.
            retval.Stop = input.LT(-1);

            if ( (state.backtracking == 0) )
            {
            	// RulePostProcessing collapses the nil wrapper around a single child into that
            	// child, and SetTokenBoundaries stamps the resulting tree with the token range
            	// recorded in retval.
            	retval.Tree = (object)adaptor.RulePostProcessing(root_0);
            	adaptor.SetTokenBoundaries(retval.Tree, retval.Start, retval.Stop);
            }

        }
        catch (RecognitionException re) 
    	{
            // The plain message and the friendly message both come from the resource file, so
            // their wording follows the current culture.
            string msg = Properties.Resource.QueryLanguage_RecognitionException;
            RecognitionException e = re;
            string input = this.input.ToString();
            int line = re.Line;
            int position = re.Index;
            // The friendly message gets the unexpected token's name, the found token's type name,
            // the line, the start and stop character offsets and the token text; any value
            // reported as -1 is shown as "unknown" rather than used as an array index or printed
            // as a number.
            string friendlyMessage = string.Format(Properties.Resource.QueryLanguage_RecognitionExceptionFriendly,
                re.UnexpectedType != -1 ? tokenNames[re.UnexpectedType] : "unknown",
                re.Token.Type != -1 ? tokenNames[re.Token.Type] : "unknown",
                re.Line,
                ((CommonToken)re.Token).StartIndex != -1 ? ((CommonToken)re.Token).StartIndex.ToString() : "unknown",
                ((CommonToken)re.Token).StopIndex != -1 ? ((CommonToken)re.Token).StopIndex.ToString() : "unknown",
                re.Token.Text);
            // The rule invocation stack is taken from the stack trace of the caught exception, so
            // it lists the grammar rules active when the error arose rather than those active at
            // this catch.
            var internalStackTrace = GetRuleInvocationStack(new StackTrace(re));
            string internalStackTraceFriendly = re.Token.ToString();

    	    // Every syntax error leaves the parser as an AntlrSyntaxException carrying the full
    	    // input text and position, so callers never see a bare RecognitionException.
    	    throw new AntlrSyntaxException(msg, e, input, line, position, friendlyMessage, internalStackTrace, internalStackTraceFriendly);
    	} 
        finally 
    	{
            // The outcome is memoized only during speculation, so a second attempt at the same
            // start index under key 52 returns at once instead of reparsing.
            if ( state.backtracking > 0 ) 
            {
            	Memoize(input, 52, likeExpression_StartIndex); 
            }
        }
        return retval;
    }

    // $ANTLR start "notLikeLiteral"
    [GrammarRule("notLikeLiteral")]
    private AstParserRuleReturnScope<object, IToken> notLikeLiteral()
    {
        // Matches the two-token sequence NOT LIKE and turns it into one NOTLIKE node that
        // likeExpression uses as the root of the comparison.
        AstParserRuleReturnScope<object, IToken> retval = new AstParserRuleReturnScope<object, IToken>();
        retval.Start = input.LT(1);
        int notLikeLiteral_StartIndex = input.Index;
        object root_0 = null;

        IToken NOT24 = null;
        IToken LIKE25 = null;

        RewriteRuleTokenStream stream_NOT = new RewriteRuleTokenStream(adaptor, "token NOT");
        RewriteRuleTokenStream stream_LIKE = new RewriteRuleTokenStream(adaptor, "token LIKE");

        try 
    	{
    	    // Memo key 53 is the one this rule also passes to Memoize in its finally block, so
    	    // lookups and stores refer to the same entry.
    	    if ( (state.backtracking > 0) && AlreadyParsedRule(input, 53) ) 
    	    {
    	    	return retval; 
    	    }
            {
            	// NOT must come first and LIKE right after; any other order fails here or at the
            	// next Match.
            	NOT24 = (IToken)Match(input, NOT, Follow._NOT_in_notLikeLiteral4063); if (state.failed) return retval; 
            	if ( state.backtracking == 0 ) stream_NOT.Add(NOT24);

            	LIKE25 = (IToken)Match(input, LIKE, Follow._LIKE_in_notLikeLiteral4065); if (state.failed) return retval; 
            	if ( state.backtracking == 0 ) stream_LIKE.Add(LIKE25);



            	// AST REWRITE
            	// elements:          
            	// token labels:      
            	// rule labels:       retval
            	// token list labels: 
            	// rule list labels:  
            	// wildcard labels: 
            	if ( state.backtracking == 0 ) {
            	retval.Tree = root_0;
            	RewriteRuleSubtreeStream stream_retval = new RewriteRuleSubtreeStream(adaptor, "rule retval", retval!=null ? retval.Tree : null);

            	root_0 = (object)adaptor.Nil();
            	{
            	    object root_1 = (object)adaptor.Nil();
            	    // Neither matched token enters the tree; an imaginary NOTLIKE token with the
            	    // text "NOTLIKE" is created instead, so the result is a childless NOTLIKE node
            	    // whose token boundaries still span both source tokens.
            	    root_1 = (object)adaptor.BecomeRoot((object)adaptor.Create(NOTLIKE, "NOTLIKE"), root_1);

            	    adaptor.AddChild(root_0, root_1);
            	}

            	retval.Tree = root_0;}
            }

            retval.Stop = input.LT(-1);

            if ( (state.backtracking == 0) )
            {
            	retval.Tree = (object)adaptor.RulePostProcessing(root_0);
            	adaptor.SetTokenBoundaries(retval.Tree, retval.Start, retval.Stop);
            }

        }
        catch (RecognitionException re) 
    	{
    	    // The same wrapping into AntlrSyntaxException as in likeExpression, with the same
    	    // "unknown" substitution for -1 values.
    	    throw new AntlrSyntaxException(Properties.Resource.QueryLanguage_RecognitionException, re, this.input.ToString(), re.Line, re.Index, 
    	        string.Format(Properties.Resource.QueryLanguage_RecognitionExceptionFriendly, re.UnexpectedType != -1 ? tokenNames[re.UnexpectedType] : "unknown", re.Token.Type != -1 ? tokenNames[re.Token.Type] : "unknown", re.Line, ((CommonToken)re.Token).StartIndex != -1 ? ((CommonToken)re.Token).StartIndex.ToString() : "unknown",
                ((CommonToken)re.Token).StopIndex != -1 ? ((CommonToken)re.Token).StopIndex.ToString() : "unknown", re.Token.Text), GetRuleInvocationStack(new StackTrace(re)), re.Token.ToString()); 
    	} 
        finally 
    	{
            if ( state.backtracking > 0 ) 
            {
            	// Records this attempt under key 53 at its start index so that repeated
            	// speculation does not rescan NOT LIKE.
            	Memoize(input, 53, notLikeLiteral_StartIndex); 
            }
        }
        return retval;
    }

    // $ANTLR start "number"
    [GrammarRule("number")]
    private AstParserRuleReturnScope<object, IToken> number()
    {
        // Parses an optionally signed numeric literal and always yields one LITERALNUMERIC node
        // whose text holds the whole number, sign included.
        AstParserRuleReturnScope<object, IToken> retval = new AstParserRuleReturnScope<object, IToken>();
        retval.Start = input.LT(1);
        int number_StartIndex = input.Index;
        object root_0 = null;

        AstParserRuleReturnScope<object, IToken> op = null;
        AstParserRuleReturnScope<object, IToken> n = null;

        RewriteRuleSubtreeStream stream_unary_operator = new RewriteRuleSubtreeStream(adaptor, "rule unary_operator");
        RewriteRuleSubtreeStream stream_unsigned_number = new RewriteRuleSubtreeStream(adaptor, "rule unsigned_number");
        try 
    	{
    	    if ( (state.backtracking > 0) && AlreadyParsedRule(input, 54) ) 
    	    {
    	    	return retval; 
    	    }
            int alt29 = 2;
            try 
            {
            	int LA29_0 = input.LA(1);

            	// One lookahead token is enough here: a sign selects the signed form, an unsigned
            	// numeric token selects the plain form, and anything else fails.
            	if ( (LA29_0 == MINUS || LA29_0 == PLUS) )
            	{
            	    alt29 = 1;
            	}
            	else if ( ((LA29_0 >= UNSIGNED_FLOAT && LA29_0 <= UNSIGNED_INT)) )
            	{
            	    // The test accepts every token type from UNSIGNED_FLOAT through UNSIGNED_INT
            	    // inclusive, the same range that unsigned_number checks.
            	    alt29 = 2;
            	}
            	else 
            	{
            	    // As in the other rules, speculation fails quietly through state.failed, while
            	    // a real parse throws NoViableAltException, which the outer catch wraps.
            	    if (state.backtracking > 0) {state.failed = true; return retval;}
            	    NoViableAltException nvae_d29s0 =
            	        new NoViableAltException("", 62, 0, input, 1);

            	    throw nvae_d29s0;
            	}
            }
            catch (NoViableAltException nvae_d29s0) 
            {
                throw;
            }
            switch (alt29) 
            {
            	case 1 :
            	    {
            	    	// The sign is parsed first into op and the digits into n; both labels are
            	    	// read by the rewrite below to build the node text.
            	    	PushFollow(Follow._unary_operator_in_number4102);
            	    	op = unary_operator();
            	    	state._fsp--;
            	    	if (state.failed) return retval;
            	    	if ( state.backtracking == 0 ) stream_unary_operator.Add(op.Tree);
            	    	PushFollow(Follow._unsigned_number_in_number4104);
            	    	n = unsigned_number();
            	    	state._fsp--;
            	    	if (state.failed) return retval;
            	    	if ( state.backtracking == 0 ) stream_unsigned_number.Add(n.Tree);


            	    	// AST REWRITE
            	    	// elements:          unsigned_number, unary_operator
            	    	// token labels:      
            	    	// rule labels:       retval
            	    	// token list labels: 
            	    	// rule list labels:  
            	    	// wildcard labels: 
            	    	if ( state.backtracking == 0 ) {
            	    	retval.Tree = root_0;
            	    	RewriteRuleSubtreeStream stream_retval = new RewriteRuleSubtreeStream(adaptor, "rule retval", retval!=null ? retval.Tree : null);

            	    	root_0 = (object)adaptor.Nil();
            	    	{
            	    	    {
            	    	    object root_1 = (object)adaptor.Nil();
            	    	    // The sign and number subtrees are not kept as children; their string
            	    	    // forms are joined into the text of a new LITERALNUMERIC node, so when
            	    	    // each tree prints as its token text, the tokens - and 12 give a
            	    	    // single node with text "-12".
            	    	    root_1 = (object)adaptor.BecomeRoot((object)adaptor.Create(LITERALNUMERIC, (op!=null?((object)op.Tree):default(object)).ToString() + (n!=null?((object)n.Tree):default(object)).ToString()), root_1);

            	    	    adaptor.AddChild(root_0, root_1);
            	    	    }

            	    	}

            	    	retval.Tree = root_0;}
            	    }
            	    break;
            	case 2 :
            	    {
            	    	// Without a sign, the node text is just the number's string form, for
            	    	// example "3.5" for an unsigned float token.
            	    	PushFollow(Follow._unsigned_number_in_number4133);
            	    	n = unsigned_number();
            	    	state._fsp--;
            	    	if (state.failed) return retval;
            	    	if ( state.backtracking == 0 ) stream_unsigned_number.Add(n.Tree);


            	    	// AST REWRITE
            	    	// elements:          unsigned_number
            	    	// token labels:      
            	    	// rule labels:       retval
            	    	// token list labels: 
            	    	// rule list labels:  
            	    	// wildcard labels: 
            	    	if ( state.backtracking == 0 ) {
            	    	retval.Tree = root_0;
            	    	RewriteRuleSubtreeStream stream_retval = new RewriteRuleSubtreeStream(adaptor, "rule retval", retval!=null ? retval.Tree : null);

            	    	root_0 = (object)adaptor.Nil();
            	    	{
            	    	    {
            	    	    object root_1 = (object)adaptor.Nil();
            	    	    root_1 = (object)adaptor.BecomeRoot((object)adaptor.Create(LITERALNUMERIC, (n!=null?((object)n.Tree):default(object)).ToString()), root_1);

            	    	    adaptor.AddChild(root_0, root_1);
            	    	    }

            	    	}

            	    	retval.Tree = root_0;}
            	    }
            	    break;

            }
            retval.Stop = input.LT(-1);

            if ( (state.backtracking == 0) )
            {
            	retval.Tree = (object)adaptor.RulePostProcessing(root_0);
            	adaptor.SetTokenBoundaries(retval.Tree, retval.Start, retval.Stop);
            }

        }
        catch (RecognitionException re) 
    	{
    	    // Errors in number are reported with the same friendly message format as the other
    	    // rules.
    	    throw new AntlrSyntaxException(Properties.Resource.QueryLanguage_RecognitionException, re, this.input.ToString(), re.Line, re.Index, 
    	        string.Format(Properties.Resource.QueryLanguage_RecognitionExceptionFriendly, re.UnexpectedType != -1 ? tokenNames[re.UnexpectedType] : "unknown", re.Token.Type != -1 ? tokenNames[re.Token.Type] : "unknown", re.Line, ((CommonToken)re.Token).StartIndex != -1 ? ((CommonToken)re.Token).StartIndex.ToString() : "unknown",
                ((CommonToken)re.Token).StopIndex != -1 ? ((CommonToken)re.Token).StopIndex.ToString() : "unknown", re.Token.Text), GetRuleInvocationStack(new StackTrace(re)), re.Token.ToString()); 
    	} 
        finally 
    	{
            if ( state.backtracking > 0 ) 
            {
            	// Key 54 stores the result of this rule for reuse during later backtracking at the
            	// same index.
            	Memoize(input, 54, number_StartIndex); 
            }
        }
        return retval;
    }

    // $ANTLR start "unary_operator"
    [GrammarRule("unary_operator")]
    private AstParserRuleReturnScope<object, IToken> unary_operator()
    {
        // Accepts exactly one MINUS or PLUS token and returns it as a single node, which number
        // reads back through ToString.
        AstParserRuleReturnScope<object, IToken> retval = new AstParserRuleReturnScope<object, IToken>();
        retval.Start = input.LT(1);
        int unary_operator_StartIndex = input.Index;
        object root_0 = null;

        IToken set26 = null;

        try 
    	{
    	    if ( (state.backtracking > 0) && AlreadyParsedRule(input, 55) ) 
    	    {
    	    	return retval; 
    	    }
            {
            	// The matched token is added under a nil root, and RulePostProcessing later lifts
            	// it out, so the result is the bare token node.
            	root_0 = (object)adaptor.Nil();

            	set26 = (IToken)input.LT(1);
            	// The set match only peeks at the next token, and input is consumed only when that
            	// token is MINUS or PLUS.
            	if ( input.LA(1) == MINUS || input.LA(1) == PLUS )
            	{
            	    input.Consume();
            	    if ( state.backtracking == 0 ) adaptor.AddChild(root_0, (object)adaptor.Create(set26));
            	    // A successful set match clears errorRecovery and failed, so a recovery state
            	    // from an earlier error does not suppress the next error report.
            	    state.errorRecovery = false;
            	    state.failed = false;
            	}
            	else 
            	{
            	    // A token outside the set fails quietly while backtracking, and otherwise
            	    // raises a MismatchedSetException that the catch below wraps.
            	    if (state.backtracking > 0) {state.failed = true; return retval;}
            	    MismatchedSetException mse = new MismatchedSetException(null, input);
            	    throw mse;
            	}
            }

            retval.Stop = input.LT(-1);

            if ( (state.backtracking == 0) )
            {
            	retval.Tree = (object)adaptor.RulePostProcessing(root_0);
            	adaptor.SetTokenBoundaries(retval.Tree, retval.Start, retval.Stop);
            }

        }
        catch (RecognitionException re) 
    	{
    	    throw new AntlrSyntaxException(Properties.Resource.QueryLanguage_RecognitionException, re, this.input.ToString(), re.Line, re.Index, 
    	        string.Format(Properties.Resource.QueryLanguage_RecognitionExceptionFriendly, re.UnexpectedType != -1 ? tokenNames[re.UnexpectedType] : "unknown", re.Token.Type != -1 ? tokenNames[re.Token.Type] : "unknown", re.Line, ((CommonToken)re.Token).StartIndex != -1 ? ((CommonToken)re.Token).StartIndex.ToString() : "unknown",
                ((CommonToken)re.Token).StopIndex != -1 ? ((CommonToken)re.Token).StopIndex.ToString() : "unknown", re.Token.Text), GetRuleInvocationStack(new StackTrace(re)), re.Token.ToString()); 
    	} 
        finally 
    	{
            if ( state.backtracking > 0 ) 
            {
            	Memoize(input, 55, unary_operator_StartIndex); 
            }
        }
        return retval;
    }

    // $ANTLR start "unsigned_number"
    [GrammarRule("unsigned_number")]
    private AstParserRuleReturnScope<object, IToken> unsigned_number()
    {
        // Accepts a single numeric token in the inclusive range UNSIGNED_FLOAT to UNSIGNED_INT and
        // returns it as a node; the sign is handled separately by unary_operator.
        AstParserRuleReturnScope<object, IToken> retval = new AstParserRuleReturnScope<object, IToken>();
        retval.Start = input.LT(1);
        int unsigned_number_StartIndex = input.Index;
        object root_0 = null;

        IToken set27 = null;

        try 
    	{
    	    if ( (state.backtracking > 0) && AlreadyParsedRule(input, 56) ) 
    	    {
    	    	return retval; 
    	    }
            {
            	root_0 = (object)adaptor.Nil();

            	set27 = (IToken)input.LT(1);
            	// The check compares against both ends of the range, so number's lookahead and
            	// this match accept the same tokens.
            	if ( input.LA(1) >= UNSIGNED_FLOAT && input.LA(1) <= UNSIGNED_INT )
            	{
            	    input.Consume();
            	    if ( state.backtracking == 0 ) adaptor.AddChild(root_0, (object)adaptor.Create(set27));
            	    state.errorRecovery = false;
            	    state.failed = false;
            	}
            	else 
            	{
            	    // A non-numeric token fails quietly during speculation, and in a real parse it
            	    // raises a MismatchedSetException that becomes an AntlrSyntaxException.
            	    if (state.backtracking > 0) {state.failed = true; return retval;}
            	    MismatchedSetException mse = new MismatchedSetException(null, input);
            	    throw mse;
            	}
            }

            retval.Stop = input.LT(-1);

            if ( (state.backtracking == 0) )
            {
            	retval.Tree = (object)adaptor.RulePostProcessing(root_0);
            	adaptor.SetTokenBoundaries(retval.Tree, retval.Start, retval.Stop);
            }

        }
        catch (RecognitionException re) 
    	{
    	    throw new AntlrSyntaxException(Properties.Resource.QueryLanguage_RecognitionException, re, this.input.ToString(), re.Line, re.Index, 
    	        string.Format(Properties.Resource.QueryLanguage_RecognitionExceptionFriendly, re.UnexpectedType != -1 ? tokenNames[re.UnexpectedType] : "unknown", re.Token.Type != -1 ? tokenNames[re.Token.Type] : "unknown", re.Line, ((CommonToken)re.Token).StartIndex != -1 ? ((CommonToken)re.Token).StartIndex.ToString() : "unknown",
                ((CommonToken)re.Token).StopIndex != -1 ? ((CommonToken)re.Token).StopIndex.ToString() : "unknown", re.Token.Text), GetRuleInvocationStack(new StackTrace(re)), re.Token.ToString()); 
    	} 
        finally 
    	{
            if ( state.backtracking > 0 ) 
            {
            	// Memoizes under key 56 so that backtracking over number does not reparse the same
            	// numeric token.
            	Memoize(input, 56, unsigned_number_StartIndex); 
            }
        }
        return retval;
    }

	#endregion Rules
}
} // namespace  DaldaVia.Data.QueryLanguage 
