/*
 * Parser rules for the nested select, top, skip, take and where clauses of the query language.
 * Each rule method checks the next tokens of `input`, consumes them with Match or by calling a
 * sub-rule, and stores the matched tokens and subtrees in rewrite streams. It then builds its AST
 * through `adaptor`. nestedSelectClause calls topClause and selectListLiteral, and whereClause
 * calls searchCondition. While `state.backtracking` is above zero, failures set `state.failed` and
 * return instead of throwing, and no trees are built. Each result is memoized under a fixed rule
 * index from 6 to 10. Any RecognitionException is wrapped in an AntlrSyntaxException that carries
 * a readable message.
 */
namespace DaldaVia.Data.QueryLanguage {
    using System;
    using Antlr.Runtime;
    using IList 		= System.Collections.IList;
    using ArrayList 	= System.Collections.ArrayList;

    using IDictionary	= System.Collections.IDictionary;
    using Hashtable 	= System.Collections.Hashtable;


    using Antlr.Runtime.Tree;

public partial class QueryLanguageParser : Parser {

    /// <summary>
    /// Parses SELECT, an optional top clause, then either a single IDENTIFIER or a
    /// selectListLiteral. It returns ^(SELECT IDENTIFIER topClause?) or ^(SELECT selectListLiteral
    /// topClause?), so the top clause always ends up as the last child.
    /// </summary>
    [GrammarRule("nestedSelectClause")]
    private QueryLanguageParser.nestedSelectClause_return nestedSelectClause()
    {
    	QueryLanguageParser.nestedSelectClause_return retval = new QueryLanguageParser.nestedSelectClause_return();
    	// Start is the first token the rule will consume. It is used with Stop to set the token
    	// boundaries of the tree.
    	retval.Start = input.LT(1);
    	// The index before anything is consumed is the key under which Memoize stores this rule's
    	// outcome.
    	int nestedSelectClause_StartIndex = input.Index;
    	object root_0 = null;

    	IToken SELECT73 = null;
    	IToken SELECT76 = null;
    	IToken IDENTIFIER77 = null;
    	QueryLanguageParser.topClause_return topClause74 = default(QueryLanguageParser.topClause_return);

    	QueryLanguageParser.topClause_return topClause75 = default(QueryLanguageParser.topClause_return);

    	QueryLanguageParser.selectListLiteral_return selectListLiteral78 = default(QueryLanguageParser.selectListLiteral_return);


    	// The rewrite streams collect matched elements so the tree rewrite can rearrange them.
    	// They are only filled when not backtracking.
    	RewriteRuleTokenStream stream_SELECT = new RewriteRuleTokenStream(adaptor,"token SELECT");
    	RewriteRuleTokenStream stream_IDENTIFIER = new RewriteRuleTokenStream(adaptor,"token IDENTIFIER");
    	RewriteRuleSubtreeStream stream_topClause = new RewriteRuleSubtreeStream(adaptor,"rule topClause");
    	RewriteRuleSubtreeStream stream_selectListLiteral = new RewriteRuleSubtreeStream(adaptor,"rule selectListLiteral");
    	try
    	{
    	    // When a backtracking pass has already tried rule 6 at this position, the memoized
    	    // result is reused and no tokens are rechecked.
    	    if ( (state.backtracking > 0) && AlreadyParsedRule(input, 6) ) 
    	    {
    	    	return retval; 
    	    }
    	    // ( SELECT ( topClause )? IDENTIFIER -> ^( SELECT IDENTIFIER ( topClause )? ) | SELECT ( topClause )? selectListLiteral -> ^( SELECT selectListLiteral ( topClause )? ) )
    	    int alt8 = 2;
    	    // Both alternatives start with SELECT and an optional topClause, so they can only be
    	    // told apart by the token after the top clause. That token is up to five tokens past
    	    // SELECT.
    	    int LA8_0 = input.LA(1);
    	    
    	    if ( (LA8_0 == SELECT) )
    	    {
    	        // With no top clause, the second token decides the alternative: IDENTIFIER selects
    	        // alternative 1 and NEWWITHLITERAL selects alternative 2.
    	        switch ( input.LA(2) )
    	        {
    	        case IDENTIFIER:
    	        	{
    	            alt8 = 1;
    	            }
    	            break;
    	        case NEWWITHLITERAL:
    	        	{
    	            alt8 = 2;
    	            }
    	            break;
    	        // A top clause is either Top ( n ), which is four tokens, or Top n, which is two
    	        // tokens. For "SELECT Top ( 5 ) name", LA(6) is IDENTIFIER, which gives
    	        // alternative 1.
    	        case Top:
    	        	{
    	            int LA8_3 = input.LA(3);
    	            
    	            // The bracketed form needs LA(4) to be UNSIGNED_INT and LA(5) to be
    	            // RIGHTROUNDBR before LA(6) can decide.
    	            if ( (LA8_3 == LEFTROUNDBR) )
    	            {
    	                int LA8_6 = input.LA(4);
    	                
    	                if ( (LA8_6 == UNSIGNED_INT) )
    	                {
    	                    int LA8_8 = input.LA(5);
    	                    
    	                    if ( (LA8_8 == RIGHTROUNDBR) )
    	                    {
    	                        int LA8_10 = input.LA(6);
    	                        
    	                        if ( (LA8_10 == IDENTIFIER) )
    	                        {
    	                            alt8 = 1;
    	                        }
    	                        else if ( (LA8_10 == NEWWITHLITERAL) )
    	                        {
    	                            alt8 = 2;
    	                        }
    	                        else 
    	                        {
    	                            // While backtracking, a dead end only marks the attempt as
    	                            // failed, so the enclosing predicate can try another path.
    	                            // Outside backtracking the exception is thrown.
    	                            if ( state.backtracking > 0 ) {state.failed = true; return retval;}
    	                            NoViableAltException nvae_d19s8 =
    	                                new NoViableAltException("", 19, 8, input);
    	                        
    	                            // The thrown NoViableAltException is a RecognitionException,
    	                            // so the catch block at the end of this method turns it into
    	                            // an AntlrSyntaxException.
    	                            throw nvae_d19s8;
    	                        }
    	                    }
    	                    else 
    	                    {
    	                        if ( state.backtracking > 0 ) {state.failed = true; return retval;}
    	                        NoViableAltException nvae_d19s7 =
    	                            new NoViableAltException("", 19, 7, input);
    	                    
    	                        throw nvae_d19s7;
    	                    }
    	                }
    	                else 
    	                {
    	                    if ( state.backtracking > 0 ) {state.failed = true; return retval;}
    	                    NoViableAltException nvae_d19s5 =
    	                        new NoViableAltException("", 19, 5, input);
    	                
    	                    throw nvae_d19s5;
    	                }
    	            }
    	            else if ( (LA8_3 == UNSIGNED_INT) )
    	            {
    	                int LA8_7 = input.LA(4);
    	                
    	                if ( (LA8_7 == IDENTIFIER) )
    	                {
    	                    alt8 = 1;
    	                }
    	                else if ( (LA8_7 == NEWWITHLITERAL) )
    	                {
    	                    alt8 = 2;
    	                }
    	                else 
    	                {
    	                    if ( state.backtracking > 0 ) {state.failed = true; return retval;}
    	                    NoViableAltException nvae_d19s6 =
    	                        new NoViableAltException("", 19, 6, input);
    	                
    	                    throw nvae_d19s6;
    	                }
    	            }
    	            else 
    	            {
    	                if ( state.backtracking > 0 ) {state.failed = true; return retval;}
    	                NoViableAltException nvae_d19s2 =
    	                    new NoViableAltException("", 19, 2, input);
    	            
    	                throw nvae_d19s2;
    	            }
    	            }
    	            break;
    	        // Any second token other than IDENTIFIER, NEWWITHLITERAL or Top cannot start
    	        // either alternative.
    	        default:
    	        	{
    	            if ( state.backtracking > 0 ) {state.failed = true; return retval;}
    	            NoViableAltException nvae_d19s1 =
    	                new NoViableAltException("", 19, 1, input);
    	        
    	            throw nvae_d19s1;
    	            }
    	        }
    	    
    	    }
    	    else 
    	    {
    	        if ( state.backtracking > 0 ) {state.failed = true; return retval;}
    	        NoViableAltException nvae_d19s0 =
    	            new NoViableAltException("", 19, 0, input);
    	    
    	        throw nvae_d19s0;
    	    }
    	    // The decision above only peeked at tokens. The matching and consuming of tokens
    	    // happens here.
    	    switch (alt8) 
    	    {
    	    case 1 :
    	        // SELECT ( topClause )? IDENTIFIER
    	        {
    	        	// After each Match or sub-rule call, a set `state.failed` means the rule gives
    	        	// up at once and returns the partial retval.
    	        	SELECT73=(IToken)Match(input,SELECT,Follow._SELECT_in_nestedSelectClause1321); if (state.failed) return retval; 
    	        	if ( state.backtracking == 0 ) stream_SELECT.Add(SELECT73);

    	        	// ( topClause )?
    	        	int alt2 = 2;
    	        	int LA2_0 = input.LA(1);
    	        	
    	        	// The optional top clause is entered only when the next token is Top.
    	        	// Otherwise the rule goes straight to IDENTIFIER.
    	        	if ( (LA2_0 == Top) )
    	        	{
    	        	    alt2 = 1;
    	        	}
    	        	switch (alt2) 
    	        	{
    	        	    case 1 :
    	        	        // topClause
    	        	        {
    	        	        	// PushFollow and PopFollow bracket the sub-rule call so the
    	        	        	// follow-set stack matches the current rule nesting.
    	        	        	PushFollow(Follow._topClause_in_nestedSelectClause1323);
    	        	        	topClause74 = topClause();
    	        	        	PopFollow();
    	        	        	if (state.failed) return retval;
    	        	        	// The subtree is stored only when not backtracking, because no
    	        	        	// trees are built in a backtracking pass.
    	        	        	if ( state.backtracking == 0 ) stream_topClause.Add(topClause74.Tree);

    	        	        }
    	        	        break;
    	        	
    	        	}

    	        	IDENTIFIER77=(IToken)Match(input,IDENTIFIER,Follow._IDENTIFIER_in_nestedSelectClause1326); if (state.failed) return retval; 
    	        	if ( state.backtracking == 0 ) stream_IDENTIFIER.Add(IDENTIFIER77);



    	        	// AST REWRITE
    	        	// elements:          SELECT, topClause, IDENTIFIER
    	        	if ( state.backtracking == 0 ) {
    	        	retval.Tree = root_0;
    	        	RewriteRuleSubtreeStream stream_retval = new RewriteRuleSubtreeStream(adaptor, "rule retval", retval!=null ? retval.Tree : null);

    	        	// root_0 starts as a nil list node, and root_1 gets the SELECT token as its
    	        	// real root. The IDENTIFIER is added before the optional top clause, so
    	        	// "SELECT Top 5 x" gives (SELECT x (Top 5)).
    	        	root_0 = (object)adaptor.Nil();
    	        	// -> ^( SELECT IDENTIFIER ( topClause )? )
    	        	{
    	        	    object root_1 = (object)adaptor.Nil();
    	        	    root_1 = (object)adaptor.BecomeRoot(stream_SELECT.NextNode(), root_1);

    	        	    adaptor.AddChild(root_1, stream_IDENTIFIER.NextNode());
    	        	    // ( topClause )?
    	        	    if (stream_topClause.HasNext)
    	        	    {
    	        	        adaptor.AddChild(root_1, stream_topClause.NextTree());

    	        	    }
    	        	    // Resetting rewinds the stream's cursor after the optional element has
    	        	    // been used.
    	        	    stream_topClause.Reset();

    	        	    // The nil root_0 holds the single SELECT subtree. RulePostProcessing later
    	        	    // replaces a nil root that has one child with that child.
    	        	    adaptor.AddChild(root_0, root_1);
    	        	}

    	        	retval.Tree = root_0;}
    	        }
    	        break;
    	    // Same steps as alternative 1, but a selectListLiteral follows the optional top clause
    	    // instead of an IDENTIFIER.
    	    case 2 :
    	        // SELECT ( topClause )? selectListLiteral
    	        {
    	        	SELECT76=(IToken)Match(input,SELECT,Follow._SELECT_in_nestedSelectClause1369); if (state.failed) return retval; 
    	        	if ( state.backtracking == 0 ) stream_SELECT.Add(SELECT76);

    	        	// ( topClause )?
    	        	int alt3 = 2;
    	        	int LA3_0 = input.LA(1);
    	        	
    	        	if ( (LA3_0 == Top) )
    	        	{
    	        	    alt3 = 1;
    	        	}
    	        	switch (alt3) 
    	        	{
    	        	    case 1 :
    	        	        // topClause
    	        	        {
    	        	        	PushFollow(Follow._topClause_in_nestedSelectClause1371);
    	        	        	topClause75 = topClause();
    	        	        	PopFollow();
    	        	        	if (state.failed) return retval;
    	        	        	if ( state.backtracking == 0 ) stream_topClause.Add(topClause75.Tree);

    	        	        }
    	        	        break;
    	        	
    	        	}

    	        	PushFollow(Follow._selectListLiteral_in_nestedSelectClause1374);
    	        	selectListLiteral78 = selectListLiteral();
    	        	PopFollow();
    	        	if (state.failed) return retval;
    	        	if ( state.backtracking == 0 ) stream_selectListLiteral.Add(selectListLiteral78.Tree);


    	        	// AST REWRITE
    	        	// elements:          SELECT, topClause, selectListLiteral
    	        	if ( state.backtracking == 0 ) {
    	        	retval.Tree = root_0;
    	        	RewriteRuleSubtreeStream stream_retval = new RewriteRuleSubtreeStream(adaptor, "rule retval", retval!=null ? retval.Tree : null);

    	        	root_0 = (object)adaptor.Nil();
    	        	// -> ^( SELECT selectListLiteral ( topClause )? )
    	        	{
    	        	    object root_1 = (object)adaptor.Nil();
    	        	    root_1 = (object)adaptor.BecomeRoot(stream_SELECT.NextNode(), root_1);

    	        	    // The select list becomes the first child, and any top clause is added
    	        	    // after it.
    	        	    adaptor.AddChild(root_1, stream_selectListLiteral.NextTree());
    	        	    // ( topClause )?
    	        	    if (stream_topClause.HasNext)
    	        	    {
    	        	        adaptor.AddChild(root_1, stream_topClause.NextTree());

    	        	    }
    	        	    stream_topClause.Reset();

    	        	    adaptor.AddChild(root_0, root_1);
    	        	}

    	        	retval.Tree = root_0;}
    	        }
    	        break;
    	    
    	    }
    	    // Stop is the last consumed token, found by looking one token back.
    	    retval.Stop = input.LT(-1);

    		// Post-processing and boundaries apply only to a real tree, so they are skipped while
    		// backtracking.
    		if ( state.backtracking == 0 )
    		{	retval.Tree = (object)adaptor.RulePostProcessing(root_0);
    			adaptor.SetTokenBoundaries(retval.Tree, (IToken) retval.Start, (IToken) retval.Stop);}
        }
    	
    	catch (RecognitionException e) 
    	{
    	    // Errors are not recovered from here. Every recognition error leaves the rule as an
    	    // AntlrSyntaxException. The friendly message shows the unexpected and actual token
    	    // names, or "unknown" for a type of -1. It also gives the line, the start and stop
    	    // indexes (with "unknown" for -1) and the token text. The rule invocation stack is
    	    // taken from the exception's stack trace.
    	    throw new AntlrSyntaxException(DaldaVia.Data.QueryLanguage.Properties.Resource.QueryLanguage_RecognitionException, e, input.ToString(), e.Line, e.Index, string.Format(DaldaVia.Data.QueryLanguage.Properties.Resource.QueryLanguage_RecognitionExceptionFriendly, 
    	        (e.UnexpectedType == -1 ? "unknown" : tokenNames[e.UnexpectedType]), 
    	        (e.Token.Type == -1 ? "unknown" : tokenNames[e.Token.Type]), 
    	        e.Line, (((CommonToken)e.Token).StartIndex == -1 ? "unknown" : ((CommonToken)e.Token).StartIndex.ToString()), 
    	        (((CommonToken)e.Token).StopIndex == -1 ? "unknown" : ((CommonToken)e.Token).StopIndex.ToString()), 
    	        e.Token.Text), BaseRecognizer.GetRuleInvocationStack(new System.Diagnostics.StackTrace(e)), e.Token.ToString());
        }
        finally 
    	{
            // Memoizing in finally records the result whether the rule returned normally or
            // failed. A later AlreadyParsedRule call at the same start index can then skip the
            // work.
            if ( state.backtracking > 0 ) 
            {
            	Memoize(input, 6, nestedSelectClause_StartIndex); 
            }
        }
        return retval;
    }
    /// <summary>
    /// Accepts Top ( n ) or Top n and rewrites both to ^(Top UNSIGNED_INT). For example, "Top(10)"
    /// and "Top 10" both give (Top 10).
    /// </summary>
    [GrammarRule("topClause")]
    private QueryLanguageParser.topClause_return topClause()
    {
    	QueryLanguageParser.topClause_return retval = new QueryLanguageParser.topClause_return();
    	retval.Start = input.LT(1);
    	int topClause_StartIndex = input.Index;
    	object root_0 = null;

    	IToken Top79 = null;
    	IToken LEFTROUNDBR80 = null;
    	IToken UNSIGNED_INT81 = null;
    	IToken RIGHTROUNDBR82 = null;
    	IToken Top83 = null;
    	IToken UNSIGNED_INT84 = null;

    	RewriteRuleTokenStream stream_Top = new RewriteRuleTokenStream(adaptor,"token Top");
    	RewriteRuleTokenStream stream_LEFTROUNDBR = new RewriteRuleTokenStream(adaptor,"token LEFTROUNDBR");
    	RewriteRuleTokenStream stream_UNSIGNED_INT = new RewriteRuleTokenStream(adaptor,"token UNSIGNED_INT");
    	RewriteRuleTokenStream stream_RIGHTROUNDBR = new RewriteRuleTokenStream(adaptor,"token RIGHTROUNDBR");

    	try 
    	{
    	    // Same memo check as the other rules, under rule index 7.
    	    if ( (state.backtracking > 0) && AlreadyParsedRule(input, 7) ) 
    	    {
    	    	return retval; 
    	    }
    	    // ( Top LEFTROUNDBR UNSIGNED_INT RIGHTROUNDBR -> ^( Top UNSIGNED_INT ) | Top UNSIGNED_INT -> ^( Top UNSIGNED_INT ) )
    	    int alt9 = 2;
    	    int LA9_0 = input.LA(1);
    	    
    	    if ( (LA9_0 == Top) )
    	    {
    	        // The token after Top chooses the form: LEFTROUNDBR means the bracketed form, and
    	        // UNSIGNED_INT means the bare form. Anything else is a syntax error.
    	        int LA9_1 = input.LA(2);
    	        
    	        if ( (LA9_1 == LEFTROUNDBR) )
    	        {
    	            alt9 = 1;
    	        }
    	        else if ( (LA9_1 == UNSIGNED_INT) )
    	        {
    	            alt9 = 2;
    	        }
    	        else 
    	        {
    	            if ( state.backtracking > 0 ) {state.failed = true; return retval;}
    	            NoViableAltException nvae_d20s1 =
    	                new NoViableAltException("", 20, 1, input);
    	        
    	            throw nvae_d20s1;
    	        }
    	    }
    	    else 
    	    {
    	        if ( state.backtracking > 0 ) {state.failed = true; return retval;}
    	        NoViableAltException nvae_d20s0 =
    	            new NoViableAltException("", 20, 0, input);
    	    
    	        throw nvae_d20s0;
    	    }
    	    switch (alt9) 
    	    {
    	    case 1 :
    	        // Top LEFTROUNDBR UNSIGNED_INT RIGHTROUNDBR
    	        {
    	        	// All four tokens are consumed, but the rewrite below only uses Top and the
    	        	// number, so the brackets do not appear in the tree.
    	        	Top79=(IToken)Match(input,Top,Follow._Top_in_topClause1419); if (state.failed) return retval; 
    	        	if ( state.backtracking == 0 ) stream_Top.Add(Top79);

    	        	LEFTROUNDBR80=(IToken)Match(input,LEFTROUNDBR,Follow._LEFTROUNDBR_in_topClause1421); if (state.failed) return retval; 
    	        	if ( state.backtracking == 0 ) stream_LEFTROUNDBR.Add(LEFTROUNDBR80);

    	        	UNSIGNED_INT81=(IToken)Match(input,UNSIGNED_INT,Follow._UNSIGNED_INT_in_topClause1423); if (state.failed) return retval; 
    	        	if ( state.backtracking == 0 ) stream_UNSIGNED_INT.Add(UNSIGNED_INT81);

    	        	RIGHTROUNDBR82=(IToken)Match(input,RIGHTROUNDBR,Follow._RIGHTROUNDBR_in_topClause1425); if (state.failed) return retval; 
    	        	if ( state.backtracking == 0 ) stream_RIGHTROUNDBR.Add(RIGHTROUNDBR82);



    	        	// AST REWRITE
    	        	// elements:          Top, UNSIGNED_INT
    	        	if ( state.backtracking == 0 ) {
    	        	retval.Tree = root_0;
    	        	RewriteRuleSubtreeStream stream_retval = new RewriteRuleSubtreeStream(adaptor, "rule retval", retval!=null ? retval.Tree : null);

    	        	root_0 = (object)adaptor.Nil();
    	        	// -> ^( Top UNSIGNED_INT )
    	        	{
    	        	    object root_1 = (object)adaptor.Nil();
    	        	    // Top becomes the root and the number its only child.
    	        	    root_1 = (object)adaptor.BecomeRoot(stream_Top.NextNode(), root_1);

    	        	    adaptor.AddChild(root_1, stream_UNSIGNED_INT.NextNode());

    	        	    adaptor.AddChild(root_0, root_1);
    	        	}

    	        	retval.Tree = root_0;}
    	        }
    	        break;
    	    case 2 :
    	        // Top UNSIGNED_INT
    	        {
    	        	// The bare form consumes just Top and the number, and builds the same tree
    	        	// shape as the bracketed form.
    	        	Top83=(IToken)Match(input,Top,Follow._Top_in_topClause1461); if (state.failed) return retval; 
    	        	if ( state.backtracking == 0 ) stream_Top.Add(Top83);

    	        	UNSIGNED_INT84=(IToken)Match(input,UNSIGNED_INT,Follow._UNSIGNED_INT_in_topClause1463); if (state.failed) return retval; 
    	        	if ( state.backtracking == 0 ) stream_UNSIGNED_INT.Add(UNSIGNED_INT84);



    	        	// AST REWRITE
    	        	// elements:          Top, UNSIGNED_INT
    	        	if ( state.backtracking == 0 ) {
    	        	retval.Tree = root_0;
    	        	RewriteRuleSubtreeStream stream_retval = new RewriteRuleSubtreeStream(adaptor, "rule retval", retval!=null ? retval.Tree : null);

    	        	root_0 = (object)adaptor.Nil();
    	        	// -> ^( Top UNSIGNED_INT )
    	        	{
    	        	    object root_1 = (object)adaptor.Nil();
    	        	    root_1 = (object)adaptor.BecomeRoot(stream_Top.NextNode(), root_1);

    	        	    adaptor.AddChild(root_1, stream_UNSIGNED_INT.NextNode());

    	        	    adaptor.AddChild(root_0, root_1);
    	        	}

    	        	retval.Tree = root_0;}
    	        }
    	        break;
    	    
    	    }
    	    // Stop is the last consumed token: the closing bracket in the first form, or the
    	    // number in the second.
    	    retval.Stop = input.LT(-1);

    		if ( state.backtracking == 0 )
    		{	retval.Tree = (object)adaptor.RulePostProcessing(root_0);
    			adaptor.SetTokenBoundaries(retval.Tree, (IToken) retval.Start, (IToken) retval.Stop);}
        }
    	
    	catch (RecognitionException e) 
    	{
    	    // The same wrapping into AntlrSyntaxException as in nestedSelectClause, including the
    	    // "unknown" fallbacks for a type or index of -1.
    	    throw new AntlrSyntaxException(DaldaVia.Data.QueryLanguage.Properties.Resource.QueryLanguage_RecognitionException, e, input.ToString(), e.Line, e.Index, string.Format(DaldaVia.Data.QueryLanguage.Properties.Resource.QueryLanguage_RecognitionExceptionFriendly, 
    	        (e.UnexpectedType == -1 ? "unknown" : tokenNames[e.UnexpectedType]), 
    	        (e.Token.Type == -1 ? "unknown" : tokenNames[e.Token.Type]), 
    	        e.Line, (((CommonToken)e.Token).StartIndex == -1 ? "unknown" : ((CommonToken)e.Token).StartIndex.ToString()), 
    	        (((CommonToken)e.Token).StopIndex == -1 ? "unknown" : ((CommonToken)e.Token).StopIndex.ToString()), 
    	        e.Token.Text), BaseRecognizer.GetRuleInvocationStack(new System.Diagnostics.StackTrace(e)), e.Token.ToString());
        }
        finally 
    	{
            // Stores the outcome under rule index 7 for later backtracking passes.
            if ( state.backtracking > 0 ) 
            {
            	Memoize(input, 7, topClause_StartIndex); 
            }
        }
        return retval;
    }
    /// <summary>
    /// Parses SKIP followed by an unsigned integer and returns ^(SKIP UNSIGNED_INT). For example,
    /// "SKIP 20" gives (SKIP 20).
    /// </summary>
    [GrammarRule("skipClause")]
    private QueryLanguageParser.skipClause_return skipClause()
    {
    	QueryLanguageParser.skipClause_return retval = new QueryLanguageParser.skipClause_return();
    	retval.Start = input.LT(1);
    	int skipClause_StartIndex = input.Index;
    	object root_0 = null;

    	IToken SKIP85 = null;
    	IToken UNSIGNED_INT86 = null;

    	RewriteRuleTokenStream stream_SKIP = new RewriteRuleTokenStream(adaptor,"token SKIP");
    	RewriteRuleTokenStream stream_UNSIGNED_INT = new RewriteRuleTokenStream(adaptor,"token UNSIGNED_INT");

    	try 
    	{
    	    // Memo check under rule index 8.
    	    if ( (state.backtracking > 0) && AlreadyParsedRule(input, 8) ) 
    	    {
    	    	return retval; 
    	    }
    	    // SKIP UNSIGNED_INT
    	    {
    	    	// There is only one alternative, so there is no lookahead decision. A mismatch
    	    	// either fails the backtracking attempt or throws.
    	    	SKIP85=(IToken)Match(input,SKIP,Follow._SKIP_in_skipClause1509); if (state.failed) return retval; 
    	    	if ( state.backtracking == 0 ) stream_SKIP.Add(SKIP85);

    	    	UNSIGNED_INT86=(IToken)Match(input,UNSIGNED_INT,Follow._UNSIGNED_INT_in_skipClause1511); if (state.failed) return retval; 
    	    	if ( state.backtracking == 0 ) stream_UNSIGNED_INT.Add(UNSIGNED_INT86);



    	    	// AST REWRITE
    	    	// elements:          SKIP, UNSIGNED_INT
    	    	if ( state.backtracking == 0 ) {
    	    	retval.Tree = root_0;
    	    	RewriteRuleSubtreeStream stream_retval = new RewriteRuleSubtreeStream(adaptor, "rule retval", retval!=null ? retval.Tree : null);

    	    	root_0 = (object)adaptor.Nil();
    	    	// -> ^( SKIP UNSIGNED_INT )
    	    	{
    	    	    object root_1 = (object)adaptor.Nil();
    	    	    // SKIP becomes the root, and the count becomes its only child.
    	    	    root_1 = (object)adaptor.BecomeRoot(stream_SKIP.NextNode(), root_1);

    	    	    adaptor.AddChild(root_1, stream_UNSIGNED_INT.NextNode());

    	    	    adaptor.AddChild(root_0, root_1);
    	    	}

    	    	retval.Tree = root_0;}
    	    }

    	    retval.Stop = input.LT(-1);

    		if ( state.backtracking == 0 )
    		{	retval.Tree = (object)adaptor.RulePostProcessing(root_0);
    			adaptor.SetTokenBoundaries(retval.Tree, (IToken) retval.Start, (IToken) retval.Stop);}
        }
    	
    	catch (RecognitionException e) 
    	{
    	    // Recognition errors are wrapped the same way as in the other rules.
    	    throw new AntlrSyntaxException(DaldaVia.Data.QueryLanguage.Properties.Resource.QueryLanguage_RecognitionException, e, input.ToString(), e.Line, e.Index, string.Format(DaldaVia.Data.QueryLanguage.Properties.Resource.QueryLanguage_RecognitionExceptionFriendly, 
    	        (e.UnexpectedType == -1 ? "unknown" : tokenNames[e.UnexpectedType]), 
    	        (e.Token.Type == -1 ? "unknown" : tokenNames[e.Token.Type]), 
    	        e.Line, (((CommonToken)e.Token).StartIndex == -1 ? "unknown" : ((CommonToken)e.Token).StartIndex.ToString()), 
    	        (((CommonToken)e.Token).StopIndex == -1 ? "unknown" : ((CommonToken)e.Token).StopIndex.ToString()), 
    	        e.Token.Text), BaseRecognizer.GetRuleInvocationStack(new System.Diagnostics.StackTrace(e)), e.Token.ToString());
        }
        finally 
    	{
            // Stores the outcome under rule index 8.
            if ( state.backtracking > 0 ) 
            {
            	Memoize(input, 8, skipClause_StartIndex); 
            }
        }
        return retval;
    }
    /// <summary>
    /// Parses TAKE followed by an unsigned integer and returns ^(TAKE UNSIGNED_INT). For example,
    /// "TAKE 10" gives (TAKE 10).
    /// </summary>
    [GrammarRule("takeClause")]
    private QueryLanguageParser.takeClause_return takeClause()
    {
    	QueryLanguageParser.takeClause_return retval = new QueryLanguageParser.takeClause_return();
    	retval.Start = input.LT(1);
    	int takeClause_StartIndex = input.Index;
    	object root_0 = null;

    	IToken TAKE87 = null;
    	IToken UNSIGNED_INT88 = null;

    	RewriteRuleTokenStream stream_TAKE = new RewriteRuleTokenStream(adaptor,"token TAKE");
    	RewriteRuleTokenStream stream_UNSIGNED_INT = new RewriteRuleTokenStream(adaptor,"token UNSIGNED_INT");

    	try 
    	{
    	    // Memo check under rule index 9.
    	    if ( (state.backtracking > 0) && AlreadyParsedRule(input, 9) ) 
    	    {
    	    	return retval; 
    	    }
    	    // TAKE UNSIGNED_INT
    	    {
    	    	// There is only one alternative. Both tokens must follow in this order, or the
    	    	// rule fails.
    	    	TAKE87=(IToken)Match(input,TAKE,Follow._TAKE_in_takeClause1557); if (state.failed) return retval; 
    	    	if ( state.backtracking == 0 ) stream_TAKE.Add(TAKE87);

    	    	UNSIGNED_INT88=(IToken)Match(input,UNSIGNED_INT,Follow._UNSIGNED_INT_in_takeClause1559); if (state.failed) return retval; 
    	    	if ( state.backtracking == 0 ) stream_UNSIGNED_INT.Add(UNSIGNED_INT88);



    	    	// AST REWRITE
    	    	// elements:          UNSIGNED_INT, TAKE
    	    	if ( state.backtracking == 0 ) {
    	    	retval.Tree = root_0;
    	    	RewriteRuleSubtreeStream stream_retval = new RewriteRuleSubtreeStream(adaptor, "rule retval", retval!=null ? retval.Tree : null);

    	    	root_0 = (object)adaptor.Nil();
    	    	// -> ^( TAKE UNSIGNED_INT )
    	    	{
    	    	    object root_1 = (object)adaptor.Nil();
    	    	    // TAKE becomes the root, and the count becomes its only child, no matter which
    	    	    // order the elements comment lists.
    	    	    root_1 = (object)adaptor.BecomeRoot(stream_TAKE.NextNode(), root_1);

    	    	    adaptor.AddChild(root_1, stream_UNSIGNED_INT.NextNode());

    	    	    adaptor.AddChild(root_0, root_1);
    	    	}

    	    	retval.Tree = root_0;}
    	    }

    	    retval.Stop = input.LT(-1);

    		if ( state.backtracking == 0 )
    		{	retval.Tree = (object)adaptor.RulePostProcessing(root_0);
    			adaptor.SetTokenBoundaries(retval.Tree, (IToken) retval.Start, (IToken) retval.Stop);}
        }
    	
    	catch (RecognitionException e) 
    	{
    	    // Recognition errors are wrapped the same way as in the other rules.
    	    throw new AntlrSyntaxException(DaldaVia.Data.QueryLanguage.Properties.Resource.QueryLanguage_RecognitionException, e, input.ToString(), e.Line, e.Index, string.Format(DaldaVia.Data.QueryLanguage.Properties.Resource.QueryLanguage_RecognitionExceptionFriendly, 
    	        (e.UnexpectedType == -1 ? "unknown" : tokenNames[e.UnexpectedType]), 
    	        (e.Token.Type == -1 ? "unknown" : tokenNames[e.Token.Type]), 
    	        e.Line, (((CommonToken)e.Token).StartIndex == -1 ? "unknown" : ((CommonToken)e.Token).StartIndex.ToString()), 
    	        (((CommonToken)e.Token).StopIndex == -1 ? "unknown" : ((CommonToken)e.Token).StopIndex.ToString()), 
    	        e.Token.Text), BaseRecognizer.GetRuleInvocationStack(new System.Diagnostics.StackTrace(e)), e.Token.ToString());
        }
        finally 
    	{
            // Stores the outcome under rule index 9.
            if ( state.backtracking > 0 ) 
            {
            	Memoize(input, 9, takeClause_StartIndex); 
            }
        }
        return retval;
    }
    /// <summary>
    /// Parses WHERE followed by a searchCondition and returns ^(WHERE searchCondition), with the
    /// condition's whole subtree as the single child.
    /// </summary>
    [GrammarRule("whereClause")]
    private QueryLanguageParser.whereClause_return whereClause()
    {
    	QueryLanguageParser.whereClause_return retval = new QueryLanguageParser.whereClause_return();
    	retval.Start = input.LT(1);
    	int whereClause_StartIndex = input.Index;
    	object root_0 = null;

    	IToken WHERE96 = null;
    	QueryLanguageParser.searchCondition_return searchCondition97 = default(QueryLanguageParser.searchCondition_return);


    	RewriteRuleTokenStream stream_WHERE = new RewriteRuleTokenStream(adaptor,"token WHERE");
    	RewriteRuleSubtreeStream stream_searchCondition = new RewriteRuleSubtreeStream(adaptor,"rule searchCondition");
    	try 
    	{
    	    // Memo check under rule index 10.
    	    if ( (state.backtracking > 0) && AlreadyParsedRule(input, 10) ) 
    	    {
    	    	return retval; 
    	    }
    	    // WHERE searchCondition
    	    {
    	    	WHERE96=(IToken)Match(input,WHERE,Follow._WHERE_in_whereClause1605); if (state.failed) return retval; 
    	    	if ( state.backtracking == 0 ) stream_WHERE.Add(WHERE96);

    	    	// The search condition is parsed by its own rule. If that rule fails while
    	    	// backtracking, this rule fails too.
    	    	PushFollow(Follow._searchCondition_in_whereClause1607);
    	    	searchCondition97 = searchCondition();
    	    	PopFollow();
    	    	if (state.failed) return retval;
    	    	// The condition subtree is kept only outside backtracking, like every other stored
    	    	// subtree here.
    	    	if ( state.backtracking == 0 ) stream_searchCondition.Add(searchCondition97.Tree);


    	    	// AST REWRITE
    	    	// elements:          WHERE, searchCondition
    	    	if ( state.backtracking == 0 ) {
    	    	retval.Tree = root_0;
    	    	RewriteRuleSubtreeStream stream_retval = new RewriteRuleSubtreeStream(adaptor, "rule retval", retval!=null ? retval.Tree : null);

    	    	root_0 = (object)adaptor.Nil();
    	    	// -> ^( WHERE searchCondition )
    	    	{
    	    	    object root_1 = (object)adaptor.Nil();
    	    	    // WHERE becomes the root above the condition tree.
    	    	    root_1 = (object)adaptor.BecomeRoot(stream_WHERE.NextNode(), root_1);

    	    	    adaptor.AddChild(root_1, stream_searchCondition.NextTree());

    	    	    adaptor.AddChild(root_0, root_1);
    	    	}

    	    	retval.Tree = root_0;}
    	    }

    	    retval.Stop = input.LT(-1);

    		if ( state.backtracking == 0 )
    		{	retval.Tree = (object)adaptor.RulePostProcessing(root_0);
    			adaptor.SetTokenBoundaries(retval.Tree, (IToken) retval.Start, (IToken) retval.Stop);}
        }
    	
    	catch (RecognitionException e) 
    	{
    	    // Recognition errors from this rule are wrapped the same way. Errors raised inside
    	    // searchCondition are assumed to arrive here already wrapped only if that rule does
    	    // the same.
    	    throw new AntlrSyntaxException(DaldaVia.Data.QueryLanguage.Properties.Resource.QueryLanguage_RecognitionException, e, input.ToString(), e.Line, e.Index, string.Format(DaldaVia.Data.QueryLanguage.Properties.Resource.QueryLanguage_RecognitionExceptionFriendly, 
    	        (e.UnexpectedType == -1 ? "unknown" : tokenNames[e.UnexpectedType]), 
    	        (e.Token.Type == -1 ? "unknown" : tokenNames[e.Token.Type]), 
    	        e.Line, (((CommonToken)e.Token).StartIndex == -1 ? "unknown" : ((CommonToken)e.Token).StartIndex.ToString()), 
    	        (((CommonToken)e.Token).StopIndex == -1 ? "unknown" : ((CommonToken)e.Token).StopIndex.ToString()), 
    	        e.Token.Text), BaseRecognizer.GetRuleInvocationStack(new System.Diagnostics.StackTrace(e)), e.Token.ToString());
        }
        finally 
    	{
            // Stores the outcome under rule index 10.
            if ( state.backtracking > 0 ) 
            {
            	Memoize(input, 10, whereClause_StartIndex); 
            }
        }
        return retval;
    }
}
}
