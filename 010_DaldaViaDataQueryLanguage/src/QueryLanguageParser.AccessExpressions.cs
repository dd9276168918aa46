/*
 * Parses the parenthesized, member-access, environment-access, parameter-access and function-name
 * parts of the query grammar, and builds an AST node for each through the shared tree adaptor.
 * Each rule follows one pattern. It notes its start token and index, returns early if backtracking
 * has already memoized the rule at this position, matches tokens, and then sets its Stop token and
 * tree boundaries. When state.backtracking is above zero, no tree is built and mismatches only set
 * state.failed. At top level, a RecognitionException is rethrown as an AntlrSyntaxException that
 * carries a readable message and the rule invocation stack.
 */
namespace DaldaVia.Data.QueryLanguage {
using System;
using Antlr.Runtime;
using Stack = System.Collections.Generic.Stack<object>;
using IList = System.Collections.IList;
using ArrayList = System.Collections.ArrayList;
using Antlr.Runtime.Tree;


public partial class QueryLanguageParser : Parser {

    /// <summary>
    /// Matches LEFTROUNDBR expression RIGHTROUNDBR and returns only the inner expression's tree, so
    /// the parentheses leave no node in the AST.
    /// </summary>
    [GrammarRule("parenthesizedExpression")]
    private AstParserRuleReturnScope<object, IToken> parenthesizedExpression()
    {
    	AstParserRuleReturnScope<object, IToken> retval = new AstParserRuleReturnScope<object, IToken>();
    	retval.Start = input.LT(1);
    	int parenthesizedExpression_StartIndex = input.Index;
    	object root_0 = null;

    	AstParserRuleReturnScope<object, IToken> expression50 = default(AstParserRuleReturnScope<object, IToken>);

    	try 
    	{
    	    // Rule index 32 is the key used by both AlreadyParsedRule and Memoize, so a
    	    // backtracking pass that returns to the same input index reuses the earlier outcome
    	    // instead of parsing again.
    	    if ( (state.backtracking > 0) && AlreadyParsedRule(input, 32) ) 
    	    {
    	    	return retval; 
    	    }
    		{
    		// The nil root is a temporary list node; the matched children are hung under it, and
    		// RulePostProcessing later collapses it.
    		root_0 = (object)adaptor.Nil();

    		// The bracket token is matched without being added to root_0, which is how the
    		// parentheses are dropped from the tree.
    		Match(input,LEFTROUNDBR,Follow._LEFTROUNDBR_in_parenthesizedExpression2612); if (state.failed) return retval;
    		// The follow set is pushed before the call so that error recovery inside expression
    		// knows which tokens may legally come next, and it is popped again once expression
    		// returns.
    		PushFollow(Follow._expression_in_parenthesizedExpression2615);
    		expression50 = expression();
    		PopFollow();
    		if (state.failed) return retval;
    		// Trees are only attached when not backtracking, because speculative passes throw
    		// their results away.
    		if ( state.backtracking == 0 ) adaptor.AddChild(root_0, expression50.Tree);
    		Match(input,RIGHTROUNDBR,Follow._RIGHTROUNDBR_in_parenthesizedExpression2617); if (state.failed) return retval;

    		}

    		// LT(-1) is the last token consumed, so Start through Stop spans the whole
    		// parenthesized text.
    		retval.Stop = input.LT(-1);

    		if ( state.backtracking == 0 )
    		{
    			// With a nil root holding one child, post-processing returns that child itself, so
    			// for "(x)" the result is just the tree of x.
    			retval.Tree = (object)adaptor.RulePostProcessing(root_0);
    			adaptor.SetTokenBoundaries(retval.Tree, retval.Start, retval.Stop);
    	    }
    	}

        catch (RecognitionException exception) {
            // Builds the friendly message from the unexpected token type name, the offending
            // token's type name, its line, its start and stop character indexes and its text. Any
            // type or index that equals -1 is printed as "unknown", which also keeps -1 from being
            // used as an index into tokenNames.
            throw new AntlrSyntaxException(Properties.Resource.QueryLanguage_RecognitionException, exception, input.ToString(), exception.Line, exception.Index,
                string.Format(Properties.Resource.QueryLanguage_RecognitionExceptionFriendly,
                              exception.UnexpectedType != -1 ? QueryLanguageParser.tokenNames[exception.UnexpectedType] : "unknown",
                              exception.Token.Type != -1 ? QueryLanguageParser.tokenNames[exception.Token.Type] : "unknown", exception.Line,
                              ((CommonToken)exception.Token).StartIndex != -1 ? ((CommonToken)exception.Token).StartIndex.ToString() : "unknown",
                              ((CommonToken)exception.Token).StopIndex != -1 ? ((CommonToken)exception.Token).StopIndex.ToString() : "unknown", exception.Token.Text), 
                              BaseRecognizer.GetRuleInvocationStack(new System.Diagnostics.StackTrace(exception)), exception.Token.ToString());
        }
        finally 
    	{
            // The memo is written in finally so that both a successful return and a failed return
            // during backtracking are recorded at the rule's start index.
            if ( state.backtracking > 0 ) 
            {
            	Memoize(input, 32, parenthesizedExpression_StartIndex); 
            }
        }
        return retval;
    }

    /// <summary>
    /// Matches IDENTIFIER followed by one or more DOT IDENTIFIER pairs, so at least two identifiers
    /// are needed. For "a.b.c" it yields a MEMBERACCESS node whose children are a, b and c, in
    /// order.
    /// </summary>
    [GrammarRule("memberAccess")]
    private AstParserRuleReturnScope<object, IToken> memberAccess()
    {
    	AstParserRuleReturnScope<object, IToken> retval = new AstParserRuleReturnScope<object, IToken>();
    	retval.Start = input.LT(1);
    	int memberAccess_StartIndex = input.Index;
    	object root_0 = null;

    	IToken IDENTIFIER52 = null;
    	IToken DOT53 = null;
    	IToken IDENTIFIER54 = null;

    	RewriteRuleTokenStream stream_IDENTIFIER = new RewriteRuleTokenStream(adaptor,"token IDENTIFIER");
    	RewriteRuleTokenStream stream_DOT = new RewriteRuleTokenStream(adaptor,"token DOT");

    	try 
    	{
    	    if ( (state.backtracking > 0) && AlreadyParsedRule(input, 33) ) 
    	    {
    	    	return retval; 
    	    }
    		{
    		// The first identifier is matched unconditionally, and the loop below adds the rest.
    		IDENTIFIER52=(IToken)Match(input,IDENTIFIER,Follow._IDENTIFIER_in_memberAccess2631); if (state.failed) return retval; 
    		if ( state.backtracking == 0 ) stream_IDENTIFIER.Add(IDENTIFIER52);

    		// cnt23 counts the DOT IDENTIFIER pairs matched so far; it decides below whether
    		// leaving the loop is allowed or is an error.
    		int cnt23 = 0;
    		while (true) 
    		{
    		    int alt23 = 2;
    		    int LA23_0 = input.LA(1);

    		    if ( (LA23_0 == DOT) )
    		    {
    		        int LA23_2 = input.LA(2);

    		        // The loop takes another pair only when a DOT is followed by an IDENTIFIER and
    		        // the syntactic predicate succeeds. Otherwise the DOT stays in the input for
    		        // the calling rule.
    		        if ( (LA23_2 == IDENTIFIER) && (EvaluatePredicate(synpred68_QueryLanguage_fragment)) )
    		        {
    		            alt23 = 1;
    		        }

    		    }


    		    if ( alt23 == 1 ) 
    			{
    				    DOT53=(IToken)Match(input,DOT,Follow._DOT_in_memberAccess2635); if (state.failed) return retval; 
    				    if ( state.backtracking == 0 ) stream_DOT.Add(DOT53);

    				    IDENTIFIER54=(IToken)Match(input,IDENTIFIER,Follow._IDENTIFIER_in_memberAccess2637); if (state.failed) return retval; 
    				    if ( state.backtracking == 0 ) stream_IDENTIFIER.Add(IDENTIFIER54);
    			}
    			else
    			{
    				    // Leaving is allowed once at least one pair has been matched. For a lone
    				    // "a" with nothing after it, cnt23 is 0, so the code goes on to fail or
    				    // throw.
    				    if ( cnt23 >= 1 ) break;
    				    // During backtracking the error is reported only through state.failed, so
    				    // the enclosing speculative attempt can try another alternative without an
    				    // exception.
    				    if ( state.backtracking > 0 ) {state.failed = true; return retval;}
                            EarlyExitException eee =
                                new EarlyExitException(45, input);
                            throw eee;
    			}
    			cnt23++;
    		}



    		{
    		// AST REWRITE
    		if ( state.backtracking == 0 ) {
    		retval.Tree = root_0;
    		RewriteRuleSubtreeStream stream_retval = new RewriteRuleSubtreeStream(adaptor, "rule retval", retval!=null ? retval.Tree : null);
    		root_0 = (object)adaptor.Nil();
    		{
    		    {
    		    object root_1 = (object)adaptor.Nil();
    		    // The MEMBERACCESS node becomes the root, and every collected identifier is added
    		    // below it.
    		    root_1 = (object)adaptor.BecomeRoot((object)adaptor.Create(MEMBERACCESS, "MEMBERACCESS"), root_1);

    		    if ( !(stream_IDENTIFIER.HasNext) ) {
    		        throw new RewriteEarlyExitException();
    		    }
    		    // Only the identifier stream is emitted, so the DOT tokens collected in stream_DOT
    		    // never appear in the tree.
    		    while ( stream_IDENTIFIER.HasNext )
    		    {
    		        adaptor.AddChild(root_1, stream_IDENTIFIER.NextNode());

    		    }
    		    stream_IDENTIFIER.Reset();

    		    adaptor.AddChild(root_0, root_1);

    		    }

    		}

    		retval.Tree = root_0;}
    		}

    		}

    		retval.Stop = input.LT(-1);

    		if ( state.backtracking == 0 )
    		{
    			retval.Tree = (object)adaptor.RulePostProcessing(root_0);
    			adaptor.SetTokenBoundaries(retval.Tree, retval.Start, retval.Stop);
    	    }
    	}

        catch (RecognitionException exception) {
            throw new AntlrSyntaxException(Properties.Resource.QueryLanguage_RecognitionException, exception, input.ToString(), exception.Line, exception.Index,
                string.Format(Properties.Resource.QueryLanguage_RecognitionExceptionFriendly,
                              exception.UnexpectedType != -1 ? QueryLanguageParser.tokenNames[exception.UnexpectedType] : "unknown",
                              exception.Token.Type != -1 ? QueryLanguageParser.tokenNames[exception.Token.Type] : "unknown", exception.Line,
                              ((CommonToken)exception.Token).StartIndex != -1 ? ((CommonToken)exception.Token).StartIndex.ToString() : "unknown",
                              ((CommonToken)exception.Token).StopIndex != -1 ? ((CommonToken)exception.Token).StopIndex.ToString() : "unknown", exception.Token.Text), 
                              BaseRecognizer.GetRuleInvocationStack(new System.Diagnostics.StackTrace(exception)), exception.Token.ToString());
        }
        finally 
    	{
            if ( state.backtracking > 0 ) 
            {
            	Memoize(input, 33, memberAccess_StartIndex); 
            }
        }
        return retval;
    }

    /// <summary>
    /// Matches ENVIRONMENTACCESS followed by one or more DOT memberAccess groups and rewrites them
    /// into an ENVIRONMENTACCESS node whose children are the MEMBERACCESS subtrees. Because
    /// memberAccess needs two identifiers, "ENVIRONMENTACCESS . a . b" gives
    /// ENVIRONMENTACCESS(MEMBERACCESS(a, b)).
    /// </summary>
    [GrammarRule("environmentAccess")]
    private AstParserRuleReturnScope<object, IToken> environmentAccess()
    {
    	AstParserRuleReturnScope<object, IToken> retval = new AstParserRuleReturnScope<object, IToken>();
    	retval.Start = input.LT(1);
    	int environmentAccess_StartIndex = input.Index;
    	object root_0 = null;

    	IToken ENVIRONMENTACCESS55 = null;
    	IToken DOT56 = null;
    	AstParserRuleReturnScope<object, IToken> memberAccess57 = default(AstParserRuleReturnScope<object, IToken>);


    	RewriteRuleTokenStream stream_ENVIRONMENTACCESS = new RewriteRuleTokenStream(adaptor,"token ENVIRONMENTACCESS");
    	RewriteRuleTokenStream stream_DOT = new RewriteRuleTokenStream(adaptor,"token DOT");
    	RewriteRuleSubtreeStream stream_memberAccess = new RewriteRuleSubtreeStream(adaptor,"rule memberAccess");
    	try 
    	{
    	    if ( (state.backtracking > 0) && AlreadyParsedRule(input, 34) ) 
    	    {
    	    	return retval; 
    	    }
    		{
    		ENVIRONMENTACCESS55=(IToken)Match(input,ENVIRONMENTACCESS,Follow._ENVIRONMENTACCESS_in_environmentAccess2694); if (state.failed) return retval; 
    		if ( state.backtracking == 0 ) stream_ENVIRONMENTACCESS.Add(ENVIRONMENTACCESS55);

    		int cnt24 = 0;
    		while (true) 
    		{
    		    int alt24 = 2;
    		    int LA24_0 = input.LA(1);

    		    // Unlike memberAccess, there is no predicate here: any DOT commits to another
    		    // memberAccess, which must then begin with IDENTIFIER DOT IDENTIFIER.
    		    if ( (LA24_0 == DOT) )
    		    {
    		        alt24 = 1;
    		    }


    		    if ( alt24 == 1 ) 
    			{
    				    DOT56=(IToken)Match(input,DOT,Follow._DOT_in_environmentAccess2698); if (state.failed) return retval; 
    				    if ( state.backtracking == 0 ) stream_DOT.Add(DOT56);

    				    PushFollow(Follow._memberAccess_in_environmentAccess2700);
    				    memberAccess57 = memberAccess();
    				    PopFollow();
    				    if (state.failed) return retval;
    				    if ( state.backtracking == 0 ) stream_memberAccess.Add(memberAccess57.Tree);
    			}
    			else
    			{
    				    // At least one DOT memberAccess group is required; if none is found,
    				    // parsing fails while backtracking or throws EarlyExitException otherwise.
    				    if ( cnt24 >= 1 ) break;
    				    if ( state.backtracking > 0 ) {state.failed = true; return retval;}
                            EarlyExitException eee =
                                new EarlyExitException(46, input);
                            throw eee;
    			}
    			cnt24++;
    		}



    		{
    		// AST REWRITE
    		if ( state.backtracking == 0 ) {
    		retval.Tree = root_0;
    		RewriteRuleSubtreeStream stream_retval = new RewriteRuleSubtreeStream(adaptor, "rule retval", retval!=null ? retval.Tree : null);
    		root_0 = (object)adaptor.Nil();
    		{
    		    {
    		    object root_1 = (object)adaptor.Nil();
    		    // The leading ENVIRONMENTACCESS token is not reused; a fresh node with the same
    		    // type becomes the root.
    		    root_1 = (object)adaptor.BecomeRoot((object)adaptor.Create(ENVIRONMENTACCESS, "ENVIRONMENTACCESS"), root_1);

    		    if ( !(stream_memberAccess.HasNext) ) {
    		        throw new RewriteEarlyExitException();
    		    }
    		    // Each memberAccess subtree is added in input order, and the DOT tokens are left
    		    // out.
    		    while ( stream_memberAccess.HasNext )
    		    {
    		        adaptor.AddChild(root_1, stream_memberAccess.NextTree());

    		    }
    		    stream_memberAccess.Reset();

    		    adaptor.AddChild(root_0, root_1);

    		    }

    		}

    		retval.Tree = root_0;}
    		}

    		}

    		retval.Stop = input.LT(-1);

    		if ( state.backtracking == 0 )
    		{
    			retval.Tree = (object)adaptor.RulePostProcessing(root_0);
    			adaptor.SetTokenBoundaries(retval.Tree, retval.Start, retval.Stop);
    	    }
    	}

        catch (RecognitionException exception) {
            throw new AntlrSyntaxException(Properties.Resource.QueryLanguage_RecognitionException, exception, input.ToString(), exception.Line, exception.Index,
                string.Format(Properties.Resource.QueryLanguage_RecognitionExceptionFriendly,
                              exception.UnexpectedType != -1 ? QueryLanguageParser.tokenNames[exception.UnexpectedType] : "unknown",
                              exception.Token.Type != -1 ? QueryLanguageParser.tokenNames[exception.Token.Type] : "unknown", exception.Line,
                              ((CommonToken)exception.Token).StartIndex != -1 ? ((CommonToken)exception.Token).StartIndex.ToString() : "unknown",
                              ((CommonToken)exception.Token).StopIndex != -1 ? ((CommonToken)exception.Token).StopIndex.ToString() : "unknown", exception.Token.Text), 
                              BaseRecognizer.GetRuleInvocationStack(new System.Diagnostics.StackTrace(exception)), exception.Token.ToString());
        }
        finally 
    	{
            if ( state.backtracking > 0 ) 
            {
            	Memoize(input, 34, environmentAccess_StartIndex); 
            }
        }
        return retval;
    }

    /// <summary>
    /// Matches the literal token T__112 followed by an IDENTIFIER. It yields one PARAMETERACCESS
    /// node with no children.
    /// </summary>
    [GrammarRule("parameterAccess")]
    private AstParserRuleReturnScope<object, IToken> parameterAccess()
    {
    	AstParserRuleReturnScope<object, IToken> retval = new AstParserRuleReturnScope<object, IToken>();
    	retval.Start = input.LT(1);
    	int parameterAccess_StartIndex = input.Index;
    	object root_0 = null;

    	IToken PARAMETER58 = null;
    	IToken IDENTIFIER59 = null;

    	RewriteRuleTokenStream stream_PARAMETER = new RewriteRuleTokenStream(adaptor,"token 112");
    	RewriteRuleTokenStream stream_IDENTIFIER = new RewriteRuleTokenStream(adaptor,"token IDENTIFIER");

    	try 
    	{
    	    if ( (state.backtracking > 0) && AlreadyParsedRule(input, 35) ) 
    	    {
    	    	return retval; 
    	    }
    		{
    		// The T__112 token is collected but is not used in the rewrite, so the tree keeps only
    		// the identifier.
    		PARAMETER58=(IToken)Match(input,T__112,Follow._112_in_parameterAccess2758); if (state.failed) return retval; 
    		if ( state.backtracking == 0 ) stream_PARAMETER.Add(PARAMETER58);

    		IDENTIFIER59=(IToken)Match(input,IDENTIFIER,Follow._IDENTIFIER_in_parameterAccess2762); if (state.failed) return retval; 
    		if ( state.backtracking == 0 ) stream_IDENTIFIER.Add(IDENTIFIER59);



    		{
    		// AST REWRITE
    		if ( state.backtracking == 0 ) {
    		retval.Tree = root_0;
    		RewriteRuleSubtreeStream stream_retval = new RewriteRuleSubtreeStream(adaptor, "rule retval", retval!=null ? retval.Tree : null);
    		root_0 = (object)adaptor.Nil();
    		{
    		    {
    		    object root_1 = (object)adaptor.Nil();
    		    // The node is created from the identifier token with the type PARAMETERACCESS, so
    		    // it carries the parameter name as its text rather than holding the identifier as
    		    // a child.
    		    root_1 = (object)adaptor.BecomeRoot((object)adaptor.Create(PARAMETERACCESS, IDENTIFIER59), root_1);

    		    adaptor.AddChild(root_0, root_1);
    		    }

    		}

    		retval.Tree = root_0;}
    		}

    		}

    		retval.Stop = input.LT(-1);

    		if ( state.backtracking == 0 )
    		{
    			retval.Tree = (object)adaptor.RulePostProcessing(root_0);
    			adaptor.SetTokenBoundaries(retval.Tree, retval.Start, retval.Stop);
    	    }
    	}

        catch (RecognitionException exception) {
            throw new AntlrSyntaxException(Properties.Resource.QueryLanguage_RecognitionException, exception, input.ToString(), exception.Line, exception.Index,
                string.Format(Properties.Resource.QueryLanguage_RecognitionExceptionFriendly,
                              exception.UnexpectedType != -1 ? QueryLanguageParser.tokenNames[exception.UnexpectedType] : "unknown",
                              exception.Token.Type != -1 ? QueryLanguageParser.tokenNames[exception.Token.Type] : "unknown", exception.Line,
                              ((CommonToken)exception.Token).StartIndex != -1 ? ((CommonToken)exception.Token).StartIndex.ToString() : "unknown",
                              ((CommonToken)exception.Token).StopIndex != -1 ? ((CommonToken)exception.Token).StopIndex.ToString() : "unknown", exception.Token.Text), 
                              BaseRecognizer.GetRuleInvocationStack(new System.Diagnostics.StackTrace(exception)), exception.Token.ToString());
        }
        finally 
    	{
            if ( state.backtracking > 0 ) 
            {
            	Memoize(input, 35, parameterAccess_StartIndex); 
            }
        }
        return retval;
    }

    /// <summary>
    /// Matches the literal token T__111 followed by an IDENTIFIER, and returns the identifier as a
    /// plain node with no wrapping node type.
    /// </summary>
    [GrammarRule("functionNameLiteral")]
    private AstParserRuleReturnScope<object, IToken> functionNameLiteral()
    {
    	AstParserRuleReturnScope<object, IToken> retval = new AstParserRuleReturnScope<object, IToken>();
    	retval.Start = input.LT(1);
    	int functionNameLiteral_StartIndex = input.Index;
    	object root_0 = null;

    	IToken IDENTIFIER60 = null;

    	object IDENTIFIER60_tree=null;

    	try 
    	{
    	    if ( (state.backtracking > 0) && AlreadyParsedRule(input, 36) ) 
    	    {
    	    	return retval; 
    	    }
    		{
    		root_0 = (object)adaptor.Nil();

    		// The T__111 token is matched but never added to root_0, so only the name remains in
    		// the tree.
    		Match(input,T__111,Follow._111_in_functionNameLiteral2815); if (state.failed) return retval;
    		IDENTIFIER60=(IToken)Match(input,IDENTIFIER,Follow._IDENTIFIER_in_functionNameLiteral2818); if (state.failed) return retval;
    		// The identifier node is created and attached only outside backtracking, like the
    		// other trees built in this rule set.
    		if ( state.backtracking == 0 )
    		{IDENTIFIER60_tree = (object)adaptor.Create(IDENTIFIER60);
    			adaptor.AddChild(root_0, IDENTIFIER60_tree);
    		}

    		}

    		retval.Stop = input.LT(-1);

    		if ( state.backtracking == 0 )
    		{
    			// The nil root has exactly one child here, so post-processing returns the
    			// IDENTIFIER node itself as the rule's tree.
    			retval.Tree = (object)adaptor.RulePostProcessing(root_0);
    			adaptor.SetTokenBoundaries(retval.Tree, retval.Start, retval.Stop);
    	    }
    	}

        catch (RecognitionException exception) {
            throw new AntlrSyntaxException(Properties.Resource.QueryLanguage_RecognitionException, exception, input.ToString(), exception.Line, exception.Index,
                string.Format(Properties.Resource.QueryLanguage_RecognitionExceptionFriendly,
                              exception.UnexpectedType != -1 ? QueryLanguageParser.tokenNames[exception.UnexpectedType] : "unknown",
                              exception.Token.Type != -1 ? QueryLanguageParser.tokenNames[exception.Token.Type] : "unknown", exception.Line,
                              ((CommonToken)exception.Token).StartIndex != -1 ? ((CommonToken)exception.Token).StartIndex.ToString() : "unknown",
                              ((CommonToken)exception.Token).StopIndex != -1 ? ((CommonToken)exception.Token).StopIndex.ToString() : "unknown", exception.Token.Text), 
                              BaseRecognizer.GetRuleInvocationStack(new System.Diagnostics.StackTrace(exception)), exception.Token.ToString());
        }
        finally 
    	{
            if ( state.backtracking > 0 ) 
            {
            	Memoize(input, 36, functionNameLiteral_StartIndex); 
            }
        }
        return retval;
    }
}
}
