/*
 * Parses the sort section with four cooperating rules. orderByClause calls orderByLiteral once,
 * then orderByExpression for the first key and again after each separator token. orderByExpression
 * calls sortLiteral only when one token of lookahead is type 6 or DESC. Each rule buffers its
 * children's trees in rewrite streams and, only when not backtracking, assembles them under an
 * ORDERBY root with one ORDERBYEXPRESSION child per key. All rules share the parser's input and
 * state: while state.backtracking is above zero they build no trees, signal failure through
 * state.failed instead of throwing, and memoize their outcome per start position.
 */
using System;
namespace  DaldaVia.Data.QueryLanguage 
{

using System.Text.RegularExpressions;


using Antlr.Runtime;
using IList 		= System.Collections.IList;
using ArrayList 	= System.Collections.ArrayList;

using IDictionary	= System.Collections.IDictionary;
using Hashtable 	= System.Collections.Hashtable;


using Antlr.Runtime.Tree;
					

public partial class QueryLanguageParser : Parser
{
    // $ANTLR start orderByClause
    // QueryLanguage.g:556:1: orderByClause : orderByLiteral orderByExpression ( ',' orderByExpression )* ;
    [GrammarRule("orderByClause")]
    private AstParserRuleReturnScope<object, IToken> orderByClause()
    {
        // Start holds the first lookahead token so SetTokenBoundaries can later span the whole
        // clause.
        var retval = new AstParserRuleReturnScope<object, IToken>();
        retval.Start = input.LT(1);
        // The start index is the key under which Memoize records this rule's outcome during
        // speculative parsing.
        int orderByClause_StartIndex = input.Index;
        object root_0 = null;

        IToken char_literal94 = null;
        AstParserRuleReturnScope<object, IToken> orderByLiteral92 = default(AstParserRuleReturnScope<object, IToken>);
        AstParserRuleReturnScope<object, IToken> orderByExpression93 = default(AstParserRuleReturnScope<object, IToken>);
        AstParserRuleReturnScope<object, IToken> orderByExpression95 = default(AstParserRuleReturnScope<object, IToken>);

        
        // Each stream buffers the tokens or subtrees matched below so the rewrite can rearrange
        // them. stream_110 collects the separators, but the rewrite never reads it, so separators
        // never appear in the tree.
        RewriteRuleTokenStream stream_110 = new RewriteRuleTokenStream(adaptor,"token 110");
        RewriteRuleSubtreeStream stream_orderByLiteral = new RewriteRuleSubtreeStream(adaptor,"rule orderByLiteral");
        RewriteRuleSubtreeStream stream_orderByExpression = new RewriteRuleSubtreeStream(adaptor,"rule orderByExpression");
        try
        {
        try 
    	{
    	    // Only speculative runs consult the memo for rule 45 at this position.
    	    // AlreadyParsedRule returns true when an entry exists: after an earlier success it
    	    // moves the input past that match, and after an earlier failure it sets state.failed.
    	    if ( (state.backtracking > 0) && AlreadyParsedRule(input, 45) ) 
    	    {
    	    	return retval; 
    	    }
            // QueryLanguage.g:557:2: ( orderByLiteral orderByExpression ( ',' orderByExpression )* -> ^( orderByLiteral orderByExpression ( orderByExpression )* ) )
            // QueryLanguage.g:557:4: orderByLiteral orderByExpression ( ',' orderByExpression )*
            {
            	// The pushed follow set tells recovery code inside the called rule which tokens
            	// may come next. PopFollow runs before the failure check so the stack stays
            	// balanced even on an early return.
            	PushFollow(QueryLanguageParser.Follow._orderByLiteral_in_orderByClause3481);
            	orderByLiteral92 = orderByLiteral();
            	PopFollow();
            	// A failed speculative match ends the rule at once with no tree, and the caller
            	// checks state.failed in turn.
            	if (state.failed) return retval;
            	// Subtrees are collected only outside backtracking, because speculative runs build
            	// no trees.
            	if (state.backtracking == 0) stream_orderByLiteral.Add(orderByLiteral92.Tree);
            	PushFollow(QueryLanguageParser.Follow._orderByExpression_in_orderByClause3483);
            	orderByExpression93 = orderByExpression();
            	PopFollow();
            	if (state.failed) return retval;
            	if (state.backtracking == 0) stream_orderByExpression.Add(orderByExpression93.Tree);
            	// QueryLanguage.g:557:37: ( ',' orderByExpression )*
            	try
            	{
            	    DebugEnterSubRule(1);
            	    while (true)
            	    {
            	        // alt1 stays 2, meaning exit, unless the next token is type 110. The loop
            	        // runs zero or more times: for x , y it runs once, and for x followed by
            	        // anything else it stops and leaves that token to the calling rule.
            	        int alt1 = 2;
            	   	 	int LA1_0 = input.LA(1);
            	   	 	
            	   	 	if ( (LA1_0 == 110) )
            	   	 	{
            	   	 	    alt1 = 1;
            	   	 	}
            	   	 	
            	        if (alt1 != 1) break;

            			DebugLocation(557, 38);
            			// Consumes the separator. If the token after it cannot start an
            			// expression, the orderByExpression call below reports the error, so x , ,
            			// y fails at the second separator.
            			char_literal94 = (IToken)Match(input,110,QueryLanguageParser.Follow._110_in_orderByClause3486); if (state.failed) return retval; 
            			if ( (state.backtracking == 0) ) stream_110.Add(char_literal94);
            			
            			
            			DebugLocation(557, 42);
            			PushFollow(QueryLanguageParser.Follow._orderByExpression_in_orderByClause3488);
            			orderByExpression95 = orderByExpression();
            			PopFollow();
            			if (state.failed) return retval;
            			if ( (state.backtracking == 0) ) stream_orderByExpression.Add(orderByExpression95.Tree);
            	    }
            	}
            	finally 
            	{
            	    DebugExitSubRule(1);
            	}

            	DebugLocation(557, 65);
            	// AST REWRITE
            	// elements          : orderByExpression, orderByLiteral, orderByExpression
            	// token labels      : 
            	// rule labels       : retval
            	// token list labels : 
            	// rule list labels  : 
            	// wildcard labels : 
            	if ( (state.backtracking == 0) ) {
            	// The rewrite starts over from a fresh nil root and drops the flat tree collected
            	// during matching.
            	retval.Tree = root_0;
            	RewriteRuleSubtreeStream stream_retval = new RewriteRuleSubtreeStream(adaptor, "rule retval", retval!=null ? retval.Tree : null);
            	
            	root_0 = (object)adaptor.Nil();
            	// 558:3: -> ^( orderByLiteral orderByExpression ( orderByExpression )* )
            	{
            	    DebugLocation(558, 6);
            	    // QueryLanguage.g:558:6: ^( orderByLiteral orderByExpression ( orderByExpression )* )
            	    {
            	    object root_1 = (object)adaptor.Nil();
            	    DebugLocation(558, 8);
            	    // NextNode takes the ORDERBY node built by orderByLiteral and makes it the
            	    // parent of every key. For the tokens ORDERBYLEXER x , y DESC the result is
            	    // ^(ORDERBY ^(ORDERBYEXPRESSION x) ^(ORDERBYEXPRESSION y DESC)).
            	    root_1 = (object)adaptor.BecomeRoot(stream_orderByLiteral.NextNode(), root_1);
            	    
            	    DebugLocation(558, 25);
            	    	// The first expression is always present because the grammar demands one.
            	    	// The loop below appends the rest in source order.
            	    	adaptor.AddChild(root_1, stream_orderByExpression.NextTree());
            	    DebugLocation(558, 42);
            	    // QueryLanguage.g:558:42: ( orderByExpression )*
            	    while ( stream_orderByExpression.HasNext )
            	    {
            	    	DebugLocation(558, 43);
            	    	adaptor.AddChild(root_1, stream_orderByExpression.NextTree());
            	    
            	    }
            	    // Rewinds the stream after use so its cursor does not carry over.
            	    stream_orderByExpression.Reset();
            	    
            	    
            	    // root_1 becomes the only child of the nil root_0. RulePostProcessing below
            	    // collapses that nil root, so the rule returns the ORDERBY node itself.
            	    adaptor.AddChild(root_0, root_1);
            	    }
            	
            	}

            	retval.Tree = root_0;retval.Tree = root_0;}
            }

            // LT(-1) is the last consumed token, which closes the clause's token range.
            retval.Stop = input.LT(-1);

            if ( (state.backtracking == 0) )
            {	retval.Tree = (object)adaptor.RulePostProcessing(root_0);
            	// The recorded token range lets later code map the tree back to the exact span of
            	// input it came from.
            	adaptor.SetTokenBoundaries(retval.Tree, (IToken) retval.Start, (IToken) retval.Stop);}

        }

        catch (RecognitionException e) 
    	{
    		// Wraps the recognition error with the whole input text, line and index. Token types
    		// equal to end of file have no entry in tokenNames, so "unknown" is printed instead. A
    		// start or stop index of -1 means the token carries no character position, which is
    		// also shown as "unknown". GetRuleInvocationStack turns the exception's stack trace
    		// into the chain of active rules.
    		throw new AntlrSyntaxException(Properties.Resource.QueryLanguage_RecognitionException, e,
			input.ToString(), e.Line, e.Index, 
			string.Format(Properties.Resource.QueryLanguage_RecognitionExceptionFriendly, 
                    e.UnexpectedType != CharStreamConstants.EndOfFile ? QueryLanguageParser.tokenNames[e.UnexpectedType] : "unknown",
                    e.Token.Type != CharStreamConstants.EndOfFile ? QueryLanguageParser.tokenNames[e.Token.Type] : "unknown", 
                    e.Line,
                    ((CommonToken)e.Token).StartIndex != -1 ? ((CommonToken)e.Token).StartIndex.ToString() : "unknown", 
                    ((CommonToken)e.Token).StopIndex != -1 ? ((CommonToken)e.Token).StopIndex.ToString() : "unknown", 
                    e.Token.Text)
             , GetRuleInvocationStack(new System.Diagnostics.StackTrace(e)), e.Token.ToString());
        }
        finally 
    	{
            // The outcome is memoized in finally so both success and failure are recorded, but
            // only for speculative runs; a normal parse never writes the memo.
            if ( state.backtracking > 0 ) 
            {
            	Memoize(input, 45, orderByClause_StartIndex); 
            }
        }
        DebugLocation(559, 5);
        }
        finally 
    	{
            // Runs on every exit path, including the early returns above, so debug enter and exit
            // events stay paired.
            DebugExitRule(GrammarFileName, "orderByClause");
        }
        return retval;

    }
    // $ANTLR end orderByClause


    // $ANTLR start orderByLiteral
    // QueryLanguage.g:561:1: orderByLiteral : ORDERBYLEXER -> ^( ORDERBY ) ;
    [GrammarRule("orderByLiteral")]
    private AstParserRuleReturnScope<object, IToken> orderByLiteral()
    {
        var retval = new AstParserRuleReturnScope<object, IToken>();
        // Same frame as the clause rule: the start token marks the span and the start index keys
        // the memo.
        retval.Start = input.LT(1);
        int orderByLiteral_StartIndex = input.Index;
        object root_0 = null;

        IToken ORDERBYLEXER96 = null;

        RewriteRuleTokenStream stream_ORDERBYLEXER = new RewriteRuleTokenStream(adaptor,"token ORDERBYLEXER");
        try
        {
        try 
    	{
    	    // Memo lookup for rule 46, used only while backtracking.
    	    if ( (state.backtracking > 0) && AlreadyParsedRule(input, 46) ) 
    	    {
    	    	return retval; 
    	    }
            // QueryLanguage.g:562:2: ( ORDERBYLEXER -> ^( ORDERBY ) )
            
            {
            	DebugLocation(562, 4);
            	// The rule requires exactly one ORDERBYLEXER token. A mismatch while backtracking
            	// sets state.failed, and the check on this line returns.
            	ORDERBYLEXER96 = (IToken)Match(input,ORDERBYLEXER,QueryLanguageParser.Follow._ORDERBYLEXER_in_orderByLiteral3532); if (state.failed) return retval; 
            	if ( (state.backtracking == 0) ) stream_ORDERBYLEXER.Add(ORDERBYLEXER96);
            	
            	
            	// AST REWRITE
            	// elements          : 
            	// token labels      : 
            	// rule labels       : retval
            	// token list labels : 
            	// rule list labels  : 
            	// wildcard labels : 
            	if ( (state.backtracking == 0) ) {
            	retval.Tree = root_0;
            	RewriteRuleSubtreeStream stream_retval = new RewriteRuleSubtreeStream(adaptor, "rule retval", retval!=null ? retval.Tree : null);
            	
            	root_0 = (object)adaptor.Nil();
            	// 563:3: -> ^( ORDERBY )
            	{
            	    DebugLocation(563, 6);
            	    // QueryLanguage.g:563:6: ^( ORDERBY )
            	    {
            	    object root_1 = (object)adaptor.Nil();
            	    DebugLocation(563, 8);
            	    // The keyword token is not placed in the tree. The rewrite creates a new
            	    // ORDERBY node with fixed text, so consumers see the node type rather than the
            	    // keyword as typed.
            	    root_1 = (object)adaptor.BecomeRoot((object)adaptor.Create(ORDERBY, "ORDERBY"), root_1);
            	    
            	    
            	    
            	    	adaptor.AddChild(root_0, root_1);
            	    }
            	
            	}

            	// Outside backtracking, the tree handed to post-processing is the nil root holding
            	// the ORDERBY node.
            	retval.Tree = root_0;retval.Tree = root_0;}
            }

            retval.Stop = input.LT(-1);

            if ( (state.backtracking == 0) )
            {	retval.Tree = (object)adaptor.RulePostProcessing(root_0);
            	adaptor.SetTokenBoundaries(retval.Tree, (IToken) retval.Start, (IToken) retval.Stop);}

        }

        catch (RecognitionException e) 
    	{
    		throw new AntlrSyntaxException(Properties.Resource.QueryLanguage_RecognitionException, e,
			input.ToString(), e.Line, e.Index, 
			string.Format(Properties.Resource.QueryLanguage_RecognitionExceptionFriendly, 
                    e.UnexpectedType != CharStreamConstants.EndOfFile ? QueryLanguageParser.tokenNames[e.UnexpectedType] : "unknown",
                    e.Token.Type != CharStreamConstants.EndOfFile ? QueryLanguageParser.tokenNames[e.Token.Type] : "unknown", 
                    e.Line,
                    ((CommonToken)e.Token).StartIndex != -1 ? ((CommonToken)e.Token).StartIndex.ToString() : "unknown", 
                    ((CommonToken)e.Token).StopIndex != -1 ? ((CommonToken)e.Token).StopIndex.ToString() : "unknown", 
                    e.Token.Text)
             , GetRuleInvocationStack(new System.Diagnostics.StackTrace(e)), e.Token.ToString());
        }
        finally 
    	{
            if ( state.backtracking > 0 ) 
            {
            	// Memo entry for rule 46, keyed by this rule's start index.
            	Memoize(input, 46, orderByLiteral_StartIndex); 
            }
        }
        DebugLocation(564, 5);
        }
        finally 
    	{
            DebugExitRule(GrammarFileName, "orderByLiteral");
        }
        return retval;

    }
    // $ANTLR end orderByLiteral


    // $ANTLR start orderByExpression
    // QueryLanguage.g:566:1: orderByExpression : expression ( sortLiteral )? -> ^( ORDERBYEXPRESSION expression ( sortLiteral )? ) ;
    [GrammarRule("orderByExpression")]
    private AstParserRuleReturnScope<object, IToken> orderByExpression()
    {
        var retval = new AstParserRuleReturnScope<object, IToken>();
        retval.Start = input.LT(1);
        int orderByExpression_StartIndex = input.Index;
        object root_0 = null;

        AstParserRuleReturnScope<object, IToken> expression97 = default(AstParserRuleReturnScope<object, IToken>);
        AstParserRuleReturnScope<object, IToken> sortLiteral98 = default(AstParserRuleReturnScope<object, IToken>);

        
        RewriteRuleSubtreeStream stream_expression = new RewriteRuleSubtreeStream(adaptor,"rule expression");
        RewriteRuleSubtreeStream stream_sortLiteral = new RewriteRuleSubtreeStream(adaptor,"rule sortLiteral");
        try
        {
        try 
    	{
    	    // Memo lookup for rule 47, used only while backtracking.
    	    if ( (state.backtracking > 0) && AlreadyParsedRule(input, 47) ) 
    	    {
    	    	return retval; 
    	    }
            // QueryLanguage.g:567:2: ( expression ( sortLiteral )? -> ^( ORDERBYEXPRESSION expression ( sortLiteral )? ) )
            // QueryLanguage.g:567:4: expression ( sortLiteral )?
            {
            	PushFollow(QueryLanguageParser.Follow._expression_in_orderByExpression3579);
            	// Each key begins with a full expression. Its subtree becomes the first child of
            	// the ORDERBYEXPRESSION node built below.
            	expression97 = expression();
            	PopFollow();
            	if (state.failed) return retval;
            	if ( (state.backtracking == 0) ) stream_expression.Add(expression97.Tree);
            	// QueryLanguage.g:567:15: ( sortLiteral )?
            	int alt2 = 2;
            	try 
            	{
            	    DebugEnterSubRule(2);
            	   	int LA2_0 = input.LA(1);
            	   	
            	   	// Only token type 6 or DESC selects the sort marker. Any other token, such as
            	   	// a separator or end of input, leaves alt2 at 2, the switch does nothing, and
            	   	// no direction is recorded.
            	   	if ( (LA2_0 == 6 || LA2_0 == DESC) )
            	   	{
            	   	    alt2 = 1;
            	   	}
            	   	
            	    switch (alt2) 
            	    {
            	        case 1 :
            	            DebugEnterAlt(1);
            	            // QueryLanguage.g:567:15: sortLiteral
            	            {
            	            	DebugLocation(567, 15);
            	            	PushFollow(QueryLanguageParser.Follow._sortLiteral_in_orderByExpression3581);
            	            	sortLiteral98 = sortLiteral();
            	            	PopFollow();
            	            	if (state.failed) return retval;
            	            	if ( (state.backtracking == 0) ) stream_sortLiteral.Add(sortLiteral98.Tree);
            	            
            	            }
            	            break;
            	    
            	    }
            	}
            	finally 
            	{
            	    DebugExitSubRule(2);
            	}
            	
            	DebugLocation(567, 27);
            	// AST REWRITE
            	// elements          : sortLiteral, expression
            	// token labels      : 
            	// rule labels       : retval
            	// token list labels : 
            	// rule list labels  : 
            	// wildcard labels : 
            	if ( (state.backtracking == 0) ) {
            	retval.Tree = root_0;
            	RewriteRuleSubtreeStream stream_retval = new RewriteRuleSubtreeStream(adaptor, "rule retval", retval!=null ? retval.Tree : null);
            	
            	root_0 = (object)adaptor.Nil();
            	// 568:3: -> ^( ORDERBYEXPRESSION expression ( sortLiteral )? )
            	{
            	    DebugLocation(568, 6);
            	    // QueryLanguage.g:568:6: ^( ORDERBYEXPRESSION expression ( sortLiteral )? )
            	    {
            	    object root_1 = (object)adaptor.Nil();
            	    DebugLocation(568, 8);
            	    // An ORDERBYEXPRESSION node wraps each key. For x DESC the result is
            	    // ^(ORDERBYEXPRESSION x DESC); for plain x it is ^(ORDERBYEXPRESSION x), so a
            	    // missing second child means no direction was written.
            	    root_1 = (object)adaptor.BecomeRoot((object)adaptor.Create(ORDERBYEXPRESSION, "ORDERBYEXPRESSION"), root_1);
            	    
            	    DebugLocation(569, 3);
            	    	adaptor.AddChild(root_1, stream_expression.NextTree());
            	    DebugLocation(569, 14);
            	    // QueryLanguage.g:569:14: ( sortLiteral )?
            	    if ( stream_sortLiteral.HasNext )
            	    {
            	    	DebugLocation(569, 15);
            	    	adaptor.AddChild(root_1, stream_sortLiteral.NextTree());
            	    
            	    }
            	    // Rewinds the sort stream after the optional child is taken.
            	    stream_sortLiteral.Reset();
            	    
            	    
            	    adaptor.AddChild(root_0, root_1);
            	    }
            	
            	}

            	retval.Tree = root_0;retval.Tree = root_0;}
            }

            // The stop token is the expression's last token, or the direction token if one was
            // present.
            retval.Stop = input.LT(-1);

            if ( (state.backtracking == 0) )
            {	retval.Tree = (object)adaptor.RulePostProcessing(root_0);
            	adaptor.SetTokenBoundaries(retval.Tree, (IToken) retval.Start, (IToken) retval.Stop);}

        }

        catch (RecognitionException e) 
    	{
    		throw new AntlrSyntaxException(Properties.Resource.QueryLanguage_RecognitionException, e,
			input.ToString(), e.Line, e.Index, 
			string.Format(Properties.Resource.QueryLanguage_RecognitionExceptionFriendly, 
                    e.UnexpectedType != CharStreamConstants.EndOfFile ? QueryLanguageParser.tokenNames[e.UnexpectedType] : "unknown",
                    e.Token.Type != CharStreamConstants.EndOfFile ? QueryLanguageParser.tokenNames[e.Token.Type] : "unknown", 
                    e.Line,
                    ((CommonToken)e.Token).StartIndex != -1 ? ((CommonToken)e.Token).StartIndex.ToString() : "unknown", 
                    ((CommonToken)e.Token).StopIndex != -1 ? ((CommonToken)e.Token).StopIndex.ToString() : "unknown", 
                    e.Token.Text)
             , GetRuleInvocationStack(new System.Diagnostics.StackTrace(e)), e.Token.ToString());
        }
        finally 
    	{
            if ( state.backtracking > 0 ) 
            {
            	// Memo entry for rule 47, keyed by this rule's start index.
            	Memoize(input, 47, orderByExpression_StartIndex); 
            }
        }
        DebugLocation(571, 5);
        }
        finally 
    	{
            DebugExitRule(GrammarFileName, "orderByExpression");
        }
        return retval;

    }
    // $ANTLR end orderByExpression


    // $ANTLR start sortLiteral
    // QueryLanguage.g:573:1: sortLiteral : ( ASC | DESC );
    [GrammarRule("sortLiteral")]
    private AstParserRuleReturnScope<object, IToken> sortLiteral()
    {
        var retval = new AstParserRuleReturnScope<object, IToken>();
        retval.Start = input.LT(1);
        int sortLiteral_StartIndex = input.Index;
        object root_0 = null;

        IToken set99 = null;

        try
        {
        try 
    	{
    	    // Memo lookup for rule 48, used only while backtracking.
    	    if ( (state.backtracking > 0) && AlreadyParsedRule(input, 48) ) 
    	    {
    	    	return retval; 
    	    }
            // QueryLanguage.g:574:2: ( ASC | DESC )
            // QueryLanguage.g:
            {
            	// This rule builds its tree directly, without a rewrite: the matched token is
            	// added under a nil root.
            	root_0 = (object)adaptor.Nil();
            	
            	
            	DebugLocation(574, 4);
            	// The lookahead token is captured before Consume so the node can be created from
            	// it.
            	set99 = (IToken)input.LT(1);
            	if ( input.LA(1) == 6 || input.LA(1) == DESC ) 
            	{
            	    input.Consume();
            	    // Create(set99) keeps the matched token's own type and text, unlike the
            	    // imaginary ORDERBY and ORDERBYEXPRESSION nodes.
            	    if ( (state.backtracking == 0) ) adaptor.AddChild(root_0, adaptor.Create(set99));
            	    // After a successful match, any error-recovery mode and the failure flag are
            	    // cleared.
            	    state.errorRecovery = false;state.failed = false;
            	}
            	else 
            	{
            	    // While backtracking, a mismatch only sets the failure flag and returns, so
            	    // the caller can try another path without an exception.
            	    if ( state.backtracking > 0 ) {state.failed = true; return retval;}
            	    // Outside backtracking, the mismatch is thrown and the catch below turns it
            	    // into an AntlrSyntaxException.
            	    MismatchedSetException mse = new MismatchedSetException(null,input);
            	    DebugRecognitionException(mse);
            	    throw mse;
            	}
            	
            	
            }

            retval.Stop = input.LT(-1);

            if ( (state.backtracking == 0) )
            {	retval.Tree = (object)adaptor.RulePostProcessing(root_0);
            	adaptor.SetTokenBoundaries(retval.Tree, (IToken) retval.Start, (IToken) retval.Stop);}

        }

        catch (RecognitionException e) 
    	{
    		throw new AntlrSyntaxException(Properties.Resource.QueryLanguage_RecognitionException, e,
			input.ToString(), e.Line, e.Index, 
			string.Format(Properties.Resource.QueryLanguage_RecognitionExceptionFriendly, 
                    e.UnexpectedType != CharStreamConstants.EndOfFile ? QueryLanguageParser.tokenNames[e.UnexpectedType] : "unknown",
                    e.Token.Type != CharStreamConstants.EndOfFile ? QueryLanguageParser.tokenNames[e.Token.Type] : "unknown", 
                    e.Line,
                    ((CommonToken)e.Token).StartIndex != -1 ? ((CommonToken)e.Token).StartIndex.ToString() : "unknown", 
                    ((CommonToken)e.Token).StopIndex != -1 ? ((CommonToken)e.Token).StopIndex.ToString() : "unknown", 
                    e.Token.Text)
             , GetRuleInvocationStack(new System.Diagnostics.StackTrace(e)), e.Token.ToString());
        }
        finally 
    	{
            if ( state.backtracking > 0 ) 
            {
            	// Memo entry for rule 48, keyed by this rule's start index.
            	Memoize(input, 48, sortLiteral_StartIndex); 
            }
        }
        DebugLocation(576, 5);
        }
        finally 
    	{
            DebugExitRule(GrammarFileName, "sortLiteral");
        }
        return retval;

    }
    // $ANTLR end sortLiteral

}
}
