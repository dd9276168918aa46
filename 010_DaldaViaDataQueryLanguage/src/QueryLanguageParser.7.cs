/*
 * Turns a token stream into syntax trees for the multiplicative level of an expression and for its
 * basic operands, using three rules of a recursive-descent parser. multiplicativeExpression reads
 * one or more unaryExpression operands separated by MULT, DIV or MOD and nests them left to right
 * under operator nodes. unaryExpression passes straight through to atomicExpression.
 * atomicExpression predicts one of ten operand forms and calls that rule, re-entering
 * conditionalOrExpression for bracketed input. All three share the parser's input, adaptor and
 * state: trees are built only outside backtracking, results are memoized while backtracking, and
 * any RecognitionException is rethrown as an AntlrSyntaxException with a readable message.
 */
namespace DaldaVia.Data.QueryLanguage {
	using System;
	using System.Runtime.CompilerServices;
	using System.Text.RegularExpressions;
	using System.Collections;
	using Antlr.Runtime;
	using IList 		= System.Collections.IList;
	using ArrayList 	= System.Collections.ArrayList;
	
	using IDictionary	= System.Collections.IDictionary;
	using Hashtable 	= System.Collections.Hashtable;
	using System.CodeDom.Compiler;

	using Antlr.Runtime.Tree;

public partial class QueryLanguageParser : Antlr.Runtime.Parser
{
    // $ANTLR start "multiplicativeExpression"
    // Data/QueryLanguage/QueryLanguage.g:297:1: multiplicativeExpression : ( unaryExpression ( ( MULT | DIV | MOD ) unaryExpression )* );
    [GrammarRule("multiplicativeExpression")]
    private AstParserRuleReturnScope<object, IToken> multiplicativeExpression()
    {
        // retval carries the start token, stop token and built tree back to the caller; Start is
        // the first lookahead token, taken before anything is consumed.
        AstParserRuleReturnScope<object, IToken> retval = new AstParserRuleReturnScope<object, IToken>();
        retval.Start = input.LT(1);
        // This start index is the memo key that Memoize uses in the finally block, so it must be
        // read before any token is consumed.
        int multiplicativeExpression_StartIndex = input.Index;
        object root_0 = null;

        IToken MULT80 = null;
        IToken DIV81 = null;
        IToken MOD82 = null;
        AstParserRuleReturnScope<object, IToken> unaryExpression79 = default(AstParserRuleReturnScope<object, IToken>);
        AstParserRuleReturnScope<object, IToken> unaryExpression83 = default(AstParserRuleReturnScope<object, IToken>);

        object MULT80_tree=null;
        object DIV81_tree=null;
        object MOD82_tree=null;

        try 
    	{
    	    // While backtracking, a rule already tried at this input position (rule index 27) is
    	    // not parsed again: AlreadyParsedRule either skips the input past the earlier match or
    	    // marks the attempt failed. The empty retval carries no tree, which is harmless
    	    // because no trees are built during backtracking.
    	    if ( (state.backtracking > 0) && AlreadyParsedRule(input, 27) ) 
    	    {
    	    	return retval; 
    	    }
            // Data/QueryLanguage/QueryLanguage.g:298:3: ( unaryExpression ( ( MULT | DIV | MOD ) unaryExpression )* )
            // Data/QueryLanguage/QueryLanguage.g:298:7: unaryExpression ( ( MULT | DIV | MOD ) unaryExpression )*
            {
            	// Nil creates an empty placeholder root; the first operand is added under it, and
            	// RulePostProcessing later drops the placeholder when it holds a single child.
            	root_0 = (object)adaptor.Nil();

            	// The follow set pushed around each subrule call tells error handling which tokens
            	// may come next; it is popped as soon as the call returns.
            	PushFollow(Follow._unaryExpression_in_multiplicativeExpression2290);
            	unaryExpression79 = unaryExpression();
            	PopFollow();
            	// A failed speculative match sets state.failed instead of throwing, so the rule
            	// returns at once and its caller unwinds the same way.
            	if (state.failed) return retval;
            	// The operand tree is attached only in the real parse; speculative passes build
            	// nothing.
            	if (state.backtracking == 0) adaptor.AddChild(root_0, unaryExpression79.Tree);
            	// Data/QueryLanguage/QueryLanguage.g:298:23: ( ( MULT | DIV | MOD ) unaryExpression )*
            	try 
            	{
            	    while (true)
            	    {
            	        // The value 2 means no further operator, so the loop ends unless the
            	        // lookahead test below selects 1.
            	        int alt41 = 2;
            	        try 
            	    	{
            	    		int LA41_0 = input.LA(1);

            	    		// The range test accepts every token type numbered from MOD through
            	    		// MULT, so it depends on how the token type constants are ordered; DIV
            	    		// is tested separately.
            	    		if ( (LA41_0 == DIV || (LA41_0 >= MOD && LA41_0 <= MULT)) )
            	    		{
            	    		    alt41 = 1;
            	    		}


            	        }
            	    	finally 
            	    	{
            	    	}
            	        // Any other token ends the loop and is left for the calling rule. For "a *
            	        // b + c", the loop stops at PLUS after consuming "a * b".
            	        if (alt41 != 1) break;

            			    // Data/QueryLanguage/QueryLanguage.g:298:26: ( MULT | DIV | MOD ) unaryExpression
            			    {
            			    	// Data/QueryLanguage/QueryLanguage.g:298:26: ( MULT | DIV | MOD )
            			    	int alt40 = 3;
            			    	try 
            			    	{
            			    		int LA40_0 = input.LA(1);

            			    		if ( (LA40_0 == MULT) )
            			    		{
            			    		    alt40 = 1;
            			    		}
            			    		else if ( (LA40_0 == DIV) )
            			    		{
            			    		    alt40 = 2;
            			    		}
            			    		else if ( (LA40_0 == MOD) )
            			    		{
            			    		    alt40 = 3;
            			    		}
            			    		else 
            			    		{
            			    		    // Under backtracking a mismatch only flags failure so the
            			    		    // speculative path can be abandoned; otherwise the
            			    		    // NoViableAltException thrown next is caught below and
            			    		    // reported as a syntax error.
            			    		    if (state.backtracking > 0) {state.failed = true; return retval;}
            			    		    NoViableAltException nvae_d40s0 =
            			    		        new NoViableAltException("", 40, 0, input, 1);

            			    		    throw nvae_d40s0;

            			    		}
            			    	}
            			    	finally 
            			    	{
            			    	}

            			    	// Each case matches exactly one operator token and promotes it to
            			    	// root; the three cases differ only in token type and follow set.
            			    	switch (alt40) 
            			    	{
            			    	    case 1 :
            			    	        // Data/QueryLanguage/QueryLanguage.g:298:28: MULT
            			    	        {
            			    	        	MULT80=(IToken)Match(input,MULT,Follow._MULT_in_multiplicativeExpression2295); if (state.failed) return retval;
            			    	        	if ( state.backtracking == 0 )
            			    	        	{MULT80_tree = (object)adaptor.Create(MULT80);
            			    	        		// BecomeRoot makes the operator the new root, with
            			    	        		// everything parsed so far as its first child, so
            			    	        		// operators nest left-associatively. For "a * b /
            			    	        		// c", the root is a, then MULT gives (* a), b makes
            			    	        		// (* a b), DIV gives (/ (* a b)), and c completes (/
            			    	        		// (* a b) c).
            			    	        		root_0 = (object)adaptor.BecomeRoot(MULT80_tree, root_0);
            			    	        	}

            			    	        }
            			    	        break;
            			    	    case 2 :
            			    	        // Data/QueryLanguage/QueryLanguage.g:299:7: DIV
            			    	        {
            			    	        	DIV81=(IToken)Match(input,DIV,Follow._DIV_in_multiplicativeExpression2300); if (state.failed) return retval;
            			    	        	if ( state.backtracking == 0 )
            			    	        	{DIV81_tree = (object)adaptor.Create(DIV81);
            			    	        		root_0 = (object)adaptor.BecomeRoot(DIV81_tree, root_0);
            			    	        	}

            			    	        }
            			    	        break;
            			    	    case 3 :
            			    	        // Data/QueryLanguage/QueryLanguage.g:300:7: MOD
            			    	        {
            			    	        	MOD82=(IToken)Match(input,MOD,Follow._MOD_in_multiplicativeExpression2305); if (state.failed) return retval;
            			    	        	if ( state.backtracking == 0 )
            			    	        	{MOD82_tree = (object)adaptor.Create(MOD82);
            			    	        		root_0 = (object)adaptor.BecomeRoot(MOD82_tree, root_0);
            			    	        	}

            			    	        }
            			    	        break;

            			    	}

            			    	// The right operand is parsed after the operator and becomes the
            			    	// second child of the operator just promoted.
            			    	PushFollow(Follow._unaryExpression_in_multiplicativeExpression2310);
            			    	unaryExpression83 = unaryExpression();
            			    	PopFollow();
            			    	if (state.failed) return retval;
            			    	if (state.backtracking == 0) adaptor.AddChild(root_0, unaryExpression83.Tree);

            			    }
            	    }

            	}
            	finally 
            	{
            	}


            }

            	// LT(-1) is the last token the rule consumed, so Start through Stop spans the
            	// whole matched text.
            	retval.Stop = input.LT(-1);

            	// RulePostProcessing removes the nil placeholder when it holds a single child;
            	// this happens only in the real parse.
            	if ( state.backtracking == 0 )
            	{	retval.Tree = (object)adaptor.RulePostProcessing(root_0);
            		// The token span is recorded on the tree node so later stages can map the node
            		// back to its source tokens.
            		adaptor.SetTokenBoundaries(retval.Tree, (IToken)retval.Start, (IToken)retval.Stop);}
        }

	    catch (RecognitionException exc)
	    {
	    	// Every recognition error, including a NoViableAltException from the operator choice,
	    	// is wrapped with the resource message, the full input text, and the line and index. A
	    	// friendly message is formatted from the unexpected and actual token names, with
	    	// "unknown" when a type is -1, plus the token's start and stop character indexes and
	    	// its text. The rule invocation stack comes from the exception's stack trace. The
	    	// token must be a CommonToken for the index casts.
	    	throw new AntlrSyntaxException(DaldaVia.Data.QueryLanguage.Properties.Resource.QueryLanguage_RecognitionException, exc, input.ToString(), exc.Line, exc.Index, string.Format(DaldaVia.Data.QueryLanguage.Properties.Resource.QueryLanguage_RecognitionExceptionFriendly, exc.UnexpectedType != -1 ? tokenNames[exc.UnexpectedType] : "unknown", exc.Token.Type != -1 ? tokenNames[exc.Token.Type] : "unknown", exc.Line, ((CommonToken)exc.Token).StartIndex != -1 ? ((CommonToken)exc.Token).StartIndex.ToString() : "unknown", ((CommonToken)exc.Token).StopIndex != -1 ? ((CommonToken)exc.Token).StopIndex.ToString() : "unknown", exc.Token.Text), this.GetRuleInvocationStack(new System.Diagnostics.StackTrace(exc)), exc.Token.ToString());
	    }

        finally 
    	{
            if ( state.backtracking > 0 ) 
            {
            	// Memoize runs in finally, so the outcome at this start index, success or failure,
            	// is stored for any later attempt at the same position while backtracking.
            	Memoize(input, 27, multiplicativeExpression_StartIndex); 
            }
        }
        return retval;
    }
    // $ANTLR end "multiplicativeExpression"


    // $ANTLR start "unaryExpression"
    // Data/QueryLanguage/QueryLanguage.g:303:1: unaryExpression : atomicExpression ;
    [GrammarRule("unaryExpression")]
    private AstParserRuleReturnScope<object, IToken> unaryExpression()
    {
        // Same return-scope setup as the multiplicative rule, memoized under rule index 28.
        AstParserRuleReturnScope<object, IToken> retval = new AstParserRuleReturnScope<object, IToken>();
        retval.Start = input.LT(1);
        int unaryExpression_StartIndex = input.Index;
        object root_0 = null;

        AstParserRuleReturnScope<object, IToken> atomicExpression84 = default(AstParserRuleReturnScope<object, IToken>);


        try 
    	{
    	    // This rule is not re-parsed if it was already tried at this position during
    	    // backtracking.
    	    if ( (state.backtracking > 0) && AlreadyParsedRule(input, 28) ) 
    	    {
    	    	return retval; 
    	    }
            // Data/QueryLanguage/QueryLanguage.g:304:3: ( atomicExpression )
            // Data/QueryLanguage/QueryLanguage.g:304:7: atomicExpression
            {
            	// The nil root gets exactly one child, which RulePostProcessing promotes, so this
            	// rule returns the atomic tree itself without adding a node.
            	root_0 = (object)adaptor.Nil();

            	PushFollow(Follow._atomicExpression_in_unaryExpression2324);
            	atomicExpression84 = atomicExpression();
            	PopFollow();
            	if (state.failed) return retval;
            	// Only the real parse attaches the atomic subtree; speculative calls return no
            	// tree.
            	if (state.backtracking == 0) adaptor.AddChild(root_0, atomicExpression84.Tree);

            }

            	retval.Stop = input.LT(-1);

            	if ( state.backtracking == 0 )
            	{	retval.Tree = (object)adaptor.RulePostProcessing(root_0);
            		// The token span stored here matches that of the atomic expression, because
            		// this rule consumes nothing else.
            		adaptor.SetTokenBoundaries(retval.Tree, (IToken)retval.Start, (IToken)retval.Stop);}
        }

	    catch (RecognitionException exc)
	    {
	    	throw new AntlrSyntaxException(DaldaVia.Data.QueryLanguage.Properties.Resource.QueryLanguage_RecognitionException, exc, input.ToString(), exc.Line, exc.Index, string.Format(DaldaVia.Data.QueryLanguage.Properties.Resource.QueryLanguage_RecognitionExceptionFriendly, exc.UnexpectedType != -1 ? tokenNames[exc.UnexpectedType] : "unknown", exc.Token.Type != -1 ? tokenNames[exc.Token.Type] : "unknown", exc.Line, ((CommonToken)exc.Token).StartIndex != -1 ? ((CommonToken)exc.Token).StartIndex.ToString() : "unknown", ((CommonToken)exc.Token).StopIndex != -1 ? ((CommonToken)exc.Token).StopIndex.ToString() : "unknown", exc.Token.Text), this.GetRuleInvocationStack(new System.Diagnostics.StackTrace(exc)), exc.Token.ToString());
	    }

        finally 
    	{
            if ( state.backtracking > 0 ) 
            {
            	// The outcome is stored under rule index 28 so a repeated speculative attempt at
            	// this position is skipped.
            	Memoize(input, 28, unaryExpression_StartIndex); 
            }
        }
        return retval;
    }
    // $ANTLR end "unaryExpression"


    // $ANTLR start "atomicExpression"
    // Data/QueryLanguage/QueryLanguage.g:313:1: atomicExpression : ( LEFTROUNDBR conditionalOrExpression RIGHTROUNDBR | nestedStatement | functionCall | aggregationFunctionCall | memberAccess | literal | environmentAccess | parameterAccess | hasChangedFunction | @set );
    [GrammarRule("atomicExpression")]
    private AstParserRuleReturnScope<object, IToken> atomicExpression()
    {
        // One return scope holds whichever of the ten alternatives is chosen; the other result
        // variables stay unset.
        AstParserRuleReturnScope<object, IToken> retval = new AstParserRuleReturnScope<object, IToken>();
        retval.Start = input.LT(1);
        int atomicExpression_StartIndex = input.Index;
        object root_0 = null;

        IToken LEFTROUNDBR85 = null;
        IToken RIGHTROUNDBR87 = null;
        AstParserRuleReturnScope<object, IToken> conditionalOrExpression86 = default(AstParserRuleReturnScope<object, IToken>);
        AstParserRuleReturnScope<object, IToken> nestedStatement88 = default(AstParserRuleReturnScope<object, IToken>);
        AstParserRuleReturnScope<object, IToken> functionCall89 = default(AstParserRuleReturnScope<object, IToken>);
        AstParserRuleReturnScope<object, IToken> aggregationFunctionCall90 = default(AstParserRuleReturnScope<object, IToken>);
        AstParserRuleReturnScope<object, IToken> memberAccess91 = default(AstParserRuleReturnScope<object, IToken>);
        AstParserRuleReturnScope<object, IToken> literal92 = default(AstParserRuleReturnScope<object, IToken>);
        AstParserRuleReturnScope<object, IToken> environmentAccess93 = default(AstParserRuleReturnScope<object, IToken>);
        AstParserRuleReturnScope<object, IToken> parameterAccess94 = default(AstParserRuleReturnScope<object, IToken>);
        AstParserRuleReturnScope<object, IToken> hasChangedFunction95 = default(AstParserRuleReturnScope<object, IToken>);
        AstParserRuleReturnScope<object, IToken> @set96 = default(AstParserRuleReturnScope<object, IToken>);

        try 
    	{
    	    // Memoized results for rule index 29 let backtracking skip a position already tried.
    	    if ( (state.backtracking > 0) && AlreadyParsedRule(input, 29) ) 
    	    {
    	    	return retval; 
    	    }
            // Data/QueryLanguage/QueryLanguage.g:314:3: ( LEFTROUNDBR conditionalOrExpression RIGHTROUNDBR | nestedStatement | functionCall | aggregationFunctionCall | memberAccess | literal | environmentAccess | parameterAccess | hasChangedFunction | @set )
            int alt42 = 10;
            try 
        	{
        		// dfa42 looks ahead as many tokens as needed to tell the ten forms apart and
        		// returns 1 to 10, matching the switch cases below.
        		alt42 = dfa42.Predict(input);
            }
            catch (NoViableAltException) 
        	{
        		// A failed prediction is rethrown unchanged and then converted by the
        		// RecognitionException handler at the end of this method.
        		throw;
            }
            switch (alt42) 
            {
            	case 1 :
            	    // Data/QueryLanguage/QueryLanguage.g:314:7: LEFTROUNDBR conditionalOrExpression RIGHTROUNDBR
            	    {
            	    	root_0 = (object)adaptor.Nil();

            	    	// The bracket tokens are matched but never given tree nodes, so "(a + b) *
            	    	// c" yields (* (+ a b) c): grouping survives only in the shape of the
            	    	// tree.
            	    	LEFTROUNDBR85=(IToken)Match(input,LEFTROUNDBR,Follow._LEFTROUNDBR_in_atomicExpression2334); if (state.failed) return retval;
            	    	PushFollow(Follow._conditionalOrExpression_in_atomicExpression2337);
            	    	// The inner expression re-enters the top of the expression grammar, so
            	    	// brackets can hold any full condition, nested to any depth.
            	    	conditionalOrExpression86 = conditionalOrExpression();
            	    	PopFollow();
            	    	if (state.failed) return retval;
            	    	if (state.backtracking == 0) adaptor.AddChild(root_0, conditionalOrExpression86.Tree);
            	    	// The closing bracket must directly follow the inner expression; while
            	    	// backtracking a mismatch only sets state.failed and the rule returns.
            	    	RIGHTROUNDBR87=(IToken)Match(input,RIGHTROUNDBR,Follow._RIGHTROUNDBR_in_atomicExpression2339); if (state.failed) return retval;

            	    }
            	    break;
            	case 2 :
            	    // Data/QueryLanguage/QueryLanguage.g:315:5: nestedStatement
            	    {
            	    	// Cases 2 to 10 differ only in the subrule called; each hangs that
            	    	// subrule's tree under a nil root, which post-processing then removes.
            	    	root_0 = (object)adaptor.Nil();

            	    	PushFollow(Follow._nestedStatement_in_atomicExpression2346);
            	    	nestedStatement88 = nestedStatement();
            	    	PopFollow();
            	    	if (state.failed) return retval;
            	    	if (state.backtracking == 0) adaptor.AddChild(root_0, nestedStatement88.Tree);

            	    }
            	    break;
            	case 3 :
            	    // Data/QueryLanguage/QueryLanguage.g:316:5: functionCall
            	    {
            	    	root_0 = (object)adaptor.Nil();

            	    	PushFollow(Follow._functionCall_in_atomicExpression2352);
            	    	functionCall89 = functionCall();
            	    	PopFollow();
            	    	if (state.failed) return retval;
            	    	if (state.backtracking == 0) adaptor.AddChild(root_0, functionCall89.Tree);

            	    }
            	    break;
            	case 4 :
            	    // Data/QueryLanguage/QueryLanguage.g:317:5: aggregationFunctionCall
            	    {
            	    	root_0 = (object)adaptor.Nil();

            	    	PushFollow(Follow._aggregationFunctionCall_in_atomicExpression2358);
            	    	aggregationFunctionCall90 = aggregationFunctionCall();
            	    	PopFollow();
            	    	if (state.failed) return retval;
            	    	if (state.backtracking == 0) adaptor.AddChild(root_0, aggregationFunctionCall90.Tree);

            	    }
            	    break;
            	case 5 :
            	    // Data/QueryLanguage/QueryLanguage.g:318:5: memberAccess
            	    {
            	    	root_0 = (object)adaptor.Nil();

            	    	PushFollow(Follow._memberAccess_in_atomicExpression2364);
            	    	memberAccess91 = memberAccess();
            	    	PopFollow();
            	    	if (state.failed) return retval;
            	    	if (state.backtracking == 0) adaptor.AddChild(root_0, memberAccess91.Tree);

            	    }
            	    break;
            	case 6 :
            	    // Data/QueryLanguage/QueryLanguage.g:319:5: literal
            	    {
            	    	root_0 = (object)adaptor.Nil();

            	    	PushFollow(Follow._literal_in_atomicExpression2370);
            	    	literal92 = literal();
            	    	PopFollow();
            	    	if (state.failed) return retval;
            	    	if (state.backtracking == 0) adaptor.AddChild(root_0, literal92.Tree);

            	    }
            	    break;
            	case 7 :
            	    // Data/QueryLanguage/QueryLanguage.g:320:5: environmentAccess
            	    {
            	    	root_0 = (object)adaptor.Nil();

            	    	PushFollow(Follow._environmentAccess_in_atomicExpression2376);
            	    	environmentAccess93 = environmentAccess();
            	    	PopFollow();
            	    	if (state.failed) return retval;
            	    	if (state.backtracking == 0) adaptor.AddChild(root_0, environmentAccess93.Tree);

            	    }
            	    break;
            	case 8 :
            	    // Data/QueryLanguage/QueryLanguage.g:321:5: parameterAccess
            	    {
            	    	root_0 = (object)adaptor.Nil();

            	    	PushFollow(Follow._parameterAccess_in_atomicExpression2382);
            	    	parameterAccess94 = parameterAccess();
            	    	PopFollow();
            	    	if (state.failed) return retval;
            	    	if (state.backtracking == 0) adaptor.AddChild(root_0, parameterAccess94.Tree);

            	    }
            	    break;
            	case 9 :
            	    // Data/QueryLanguage/QueryLanguage.g:323:5: hasChangedFunction
            	    {
            	    	root_0 = (object)adaptor.Nil();

            	    	PushFollow(Follow._hasChangedFunction_in_atomicExpression2396);
            	    	hasChangedFunction95 = hasChangedFunction();
            	    	PopFollow();
            	    	if (state.failed) return retval;
            	    	if (state.backtracking == 0) adaptor.AddChild(root_0, hasChangedFunction95.Tree);

            	    }
            	    break;
            	case 10 :
            	    // Data/QueryLanguage/QueryLanguage.g:325:5: @set
            	    {
            	    	root_0 = (object)adaptor.Nil();

            	    	PushFollow(Follow._set_in_atomicExpression2402);
            	    	@set96 = @set();
            	    	PopFollow();
            	    	if (state.failed) return retval;
            	    	if (state.backtracking == 0) adaptor.AddChild(root_0, @set96.Tree);

            	    }
            	    break;

            }

            	// Stop is the last consumed token of whichever alternative ran, including the
            	// closing bracket in case 1.
            	retval.Stop = input.LT(-1);

            	if ( state.backtracking == 0 )
            	{	retval.Tree = (object)adaptor.RulePostProcessing(root_0);
            		adaptor.SetTokenBoundaries(retval.Tree, (IToken)retval.Start, (IToken)retval.Stop);}
        }

	    catch (RecognitionException exc)
	    {
	    	// Errors from the chosen alternative, or from prediction itself, are wrapped with the
	    	// same detailed and friendly message as in the other rules.
	    	throw new AntlrSyntaxException(DaldaVia.Data.QueryLanguage.Properties.Resource.QueryLanguage_RecognitionException, exc, input.ToString(), exc.Line, exc.Index, string.Format(DaldaVia.Data.QueryLanguage.Properties.Resource.QueryLanguage_RecognitionExceptionFriendly, exc.UnexpectedType != -1 ? tokenNames[exc.UnexpectedType] : "unknown", exc.Token.Type != -1 ? tokenNames[exc.Token.Type] : "unknown", exc.Line, ((CommonToken)exc.Token).StartIndex != -1 ? ((CommonToken)exc.Token).StartIndex.ToString() : "unknown", ((CommonToken)exc.Token).StopIndex != -1 ? ((CommonToken)exc.Token).StopIndex.ToString() : "unknown", exc.Token.Text), this.GetRuleInvocationStack(new System.Diagnostics.StackTrace(exc)), exc.Token.ToString());
	    }

        finally 
    	{
            if ( state.backtracking > 0 ) 
            {
            	// The outcome is stored under rule index 29 for later backtracking attempts at the
            	// same start index.
            	Memoize(input, 29, atomicExpression_StartIndex); 
            }
        }
        return retval;
    }
    // $ANTLR end "atomicExpression"

}
}
