/*
 * Recognizes four clauses of the query language and turns each into a small syntax tree: a nested
 * SELECT that names either one identifier or a literal select list, with an optional Top clause;
 * the Top clause itself in a bracketed and a bare form; and the SKIP and TAKE counts.
 * nestedSelectClause looks ahead up to six tokens to choose its branch, then calls topClause and
 * selectListLiteral as sub-rules and rewrites their trees under a SELECT root. All four methods
 * share the parser's token stream, tree adaptor and backtracking state. While backtracking they
 * only test the input: they report failure through state.failed instead of throwing, skip tree
 * building, and memoize their outcome by rule number and start position. Outside backtracking, any
 * recognition error is wrapped in an AntlrSyntaxException that carries the query text, line,
 * character offsets, token names and rule call stack.
 */
using System;
using System.Diagnostics;
using System.Linq;
using Antlr.Runtime;
using Antlr.Runtime.Tree;

namespace	DaldaVia.Data.QueryLanguage  {
public partial class QueryLanguageParser : Parser
{
    #region Production parsers

    #region Parser Rules

        /**
         * 
         * nestedSelectClause
         * This rule is used in the nested select clause, it's different than the normal select clause
         * because it doesn't contain any FROM or WHERE definition, this is why we couldn't use the 
         * selectClause rule in this production.
         * 
         */
        [GrammarRule("nestedSelectClause")]
        private AstParserRuleReturnScope<object, IToken> nestedSelectClause()
        {
        	// Returns a tree rooted at the SELECT token. Its first child is either the IDENTIFIER
        	// or the select-list tree, and its second child, when present, is the Top clause tree;
        	// both Top forms are accepted in front of either target. Prediction runs first and
        	// consumes nothing, then the chosen branch matches tokens and builds the tree.
        	var retval = new AstParserRuleReturnScope<object, IToken>();
        	// Start is the clause's first token, taken before anything is consumed; together with
        	// Stop it later bounds the tree's token span.
        	retval.Start = input.LT(1);
        	// The memo key position used in the finally block, so it must be read before any token
        	// is consumed.
        	int nestedSelectClause_StartIndex = input.Index;
        	object root_0 = null;
        	IToken SELECT81 = null;
        	IToken IDENTIFIER82 = null;
        	IToken SELECT84 = null;
        	AstParserRuleReturnScope<object, IToken> topClause83 = null;
        	AstParserRuleReturnScope<object, IToken> topClause85 = null;
        	AstParserRuleReturnScope<object, IToken> selectListLiteral86 = null;

        	// The rewrite streams collect matched tokens and sub-trees in order so the rewrite
        	// step can pull them out again. They stay empty while backtracking, because every Add
        	// is guarded by backtracking == 0.
        	var stream_SELECT = new RewriteRuleTokenStream(adaptor,"token SELECT");
        	var stream_IDENTIFIER = new RewriteRuleTokenStream(adaptor,"token IDENTIFIER");
        	var stream_topClause = new RewriteRuleSubtreeStream(adaptor,"rule topClause");
        	var stream_selectListLiteral = new RewriteRuleSubtreeStream(adaptor,"rule selectListLiteral");
        	try
        	{
        	// While backtracking, a rule already tried at this input position (rule number 6)
        	// returns at once: the memo either moves the input past the earlier match or marks
        	// failure, so a span is never re-parsed.
        	if ( (state.backtracking > 0) && AlreadyParsedRule(input, 6) ) 
        	{
        		return retval; 
        	}
        	// QueryLanguage.g:108:5: ( SELECT ( topClause )? IDENTIFIER -> ^( SELECT IDENTIFIER ( topClause )? ) | SELECT ( topClause )? selectListLiteral -> ^( SELECT selectListLiteral ( topClause )? ) )
        	int alt5 = 2;
        	try 
        	{
        	    // Both branches start with SELECT and an optional Top clause, so one token can't
        	    // decide; the decision walks past the Top clause to the target's first token.
        	    // Example: SELECT Top LEFTROUNDBR UNSIGNED_INT RIGHTROUNDBR IDENTIFIER reaches
        	    // LA(6) = IDENTIFIER and picks branch 1, while SELECT Top UNSIGNED_INT
        	    // NEWWITHLITERAL stops at LA(4) and picks branch 2.
        	    int LA5_0 = input.LA(1);

        	    if ( (LA5_0 == SELECT) )
        	    {
        	        int LA5_1 = input.LA(2);

        	        // Without a Top clause the second token decides: IDENTIFIER selects the
        	        // single-name branch and NEWWITHLITERAL the select-list branch.
        	        if ( (LA5_1 == IDENTIFIER) )
        	        {
        	            alt5 = 1;
        	        }
        	        else if ( (LA5_1 == NEWWITHLITERAL) )
        	        {
        	            alt5 = 2;
        	        }
        	        else if ( (LA5_1 == Top) )
        	        {
        	            // After Top the third token tells which Top form follows. LEFTROUNDBR
        	            // means the bracketed form, so the target sits at LA(6); UNSIGNED_INT
        	            // means the bare form, so the target sits at LA(4).
        	            int LA5_2 = input.LA(3);

        	            if ( (LA5_2 == LEFTROUNDBR) )
        	            {
        	                int LA5_4 = input.LA(4);

        	                if ( (LA5_4 == UNSIGNED_INT) )
        	                {
        	                    int LA5_7 = input.LA(5);

        	                    if ( (LA5_7 == RIGHTROUNDBR) )
        	                    {
        	                        int LA5_8 = input.LA(6);

        	                        if ( (LA5_8 == IDENTIFIER) )
        	                        {
        	                            alt5 = 1;
        	                        }
        	                        else if ( (LA5_8 == NEWWITHLITERAL) )
        	                        {
        	                            alt5 = 2;
        	                        }
        	                        else 
        	                        {
        	                            // A sequence that fits neither branch fails here. While
        	                            // backtracking the rule only marks failure and returns
        	                            // retval without a tree; otherwise the
        	                            // NoViableAltException is caught at the end of the method
        	                            // and rethrown as an AntlrSyntaxException.
        	                            if ( state.backtracking > 0 ) {state.failed = true; return retval;}
        	                            var nvae = new NoViableAltException("", DEAD, 8, input, 6);

        	                            throw nvae;
        	                        }
        	                    }
        	                    else 
        	                    {
        	                        if ( state.backtracking > 0 ) {state.failed = true; return retval;}
        	                        // Prediction has consumed nothing, so the token held by each
        	                        // of these exceptions is still the SELECT at the current
        	                        // position rather than the deeper token that broke the match.
        	                        // The friendly message therefore reports that SELECT's line
        	                        // and offsets.
        	                        var nvae = new NoViableAltException("", DEAD, 7, input, 5);

        	                        throw nvae;
        	                    }
        	                }
        	                else 
        	                {
        	                    if ( state.backtracking > 0 ) {state.failed = true; return retval;}
        	                    var nvae = new NoViableAltException("", DEAD, 5, input, 4);

        	                    throw nvae;
        	                }
        	            }
        	            else if ( (LA5_2 == UNSIGNED_INT) )
        	            {
        	                int LA5_5 = input.LA(4);

        	                if ( (LA5_5 == IDENTIFIER) )
        	                {
        	                    alt5 = 1;
        	                }
        	                else if ( (LA5_5 == NEWWITHLITERAL) )
        	                {
        	                    alt5 = 2;
        	                }
        	                else 
        	                {
        	                    if ( state.backtracking > 0 ) {state.failed = true; return retval;}
        	                    var nvae = new NoViableAltException("", DEAD, 6, input, 4);

        	                    throw nvae;
        	                }
        	            }
        	            else 
        	            {
        	                if ( state.backtracking > 0 ) {state.failed = true; return retval;}
        	                var nvae = new NoViableAltException("", DEAD, 2, input, 3);

        	                throw nvae;
        	            }
        	        }
        	        else 
        	        {
        	            if ( state.backtracking > 0 ) {state.failed = true; return retval;}
        	            var nvae = new NoViableAltException("", DEAD, 1, input, 2);

        	            throw nvae;
        	        }
        	    }
        	    else 
        	    {
        	        if ( state.backtracking > 0 ) {state.failed = true; return retval;}
        	        // The clause must begin with SELECT; any other first token fails before
        	        // anything is consumed.
        	        var nvae = new NoViableAltException("", DEAD, 0, input, 1);

        	        throw nvae;
        	    }
        	}
        	finally 
        	{
        	}

        	// The two branches consume the same SELECT and optional Top prefix. They differ only
        	// in the target that follows and in which sub-tree becomes the first child.
        	switch (alt5) 
        	{
        	    case 1 :
        	        // QueryLanguage.g:108:5: SELECT ( topClause )? IDENTIFIER
        	        {
        	        	// Match consumes SELECT. If it fails while backtracking, it sets
        	        	// state.failed and the rule returns at once with no tree.
        	        	SELECT81=(IToken)Match(input,SELECT,Follow._SELECT_in_nestedSelectClause1321); if (state.failed) return retval; 
        	        	if ( (state.backtracking==0) ) stream_SELECT.Add(SELECT81);

        	        	// QueryLanguage.g:108:12: ( topClause )?
        	        	int alt1 = 2;
        	        	try 
        	        	{
        	        	    // The Top clause is parsed only when the next token is Top. Otherwise
        	        	    // alt1 keeps its default of 2, which no case handles, so the clause is
        	        	    // skipped.
        	        	    int LA1_0 = input.LA(1);

        	        	    if ( (LA1_0 == Top) )
        	        	    {
        	        	        alt1 = 1;
        	        	    }
        	        	}
        	        	finally 
        	        	{
        	        	}
        	        	switch (alt1) 
        	        	{
        	        	    case 1 :
        	        	        // QueryLanguage.g:108:13: topClause
        	        	        {
        	        	        	// PushFollow records which tokens may follow the sub-rule, so
        	        	        	// error recovery inside topClause knows where this rule
        	        	        	// resumes; PopFollow removes that record again.
        	        	        	PushFollow(Follow._topClause_in_nestedSelectClause1323);
        	        	        	topClause83 = topClause();
        	        	        	PopFollow();
        	        	        	// A sub-rule that fails while backtracking makes this rule
        	        	        	// fail too, before anything reaches the stream.
        	        	        	if (state.failed) return retval;
        	        	        	if ( (state.backtracking == 0) ) stream_topClause.Add(topClause83.Tree);

        	        	        }
        	        	        break;

        	        	}

        	        	// The IDENTIFIER is the whole target of this branch, and prediction has
        	        	// already seen it at this position.
        	        	IDENTIFIER82=(IToken)Match(input,IDENTIFIER,Follow._IDENTIFIER_in_nestedSelectClause1326); if (state.failed) return retval; 
        	        	if ( (state.backtracking==0) ) stream_IDENTIFIER.Add(IDENTIFIER82);


        	        	// AST REWRITE
        	        	// elements:          IDENTIFIER, topClause, SELECT
        	        	// token labels:      
        	        	// rule labels:       retval
        	        	// token list labels: 
        	        	// rule list labels:  
        	        	// wildcard labels: 
        	        	if ( (state.backtracking==0) ) {
        	        	// The rewrite runs only outside backtracking, where real trees are wanted;
        	        	// while backtracking retval.Tree stays null.
        	        	retval.Tree = root_0;
        	        	var stream_retval = new RewriteRuleSubtreeStream(adaptor, "rule retval", retval!=null ? retval.Tree : null);

        	        	// The rewrite starts from a fresh nil list and makes SELECT the parent.
        	        	// The children then follow the order written below rather than the input
        	        	// order, in which Top came first. For SELECT Top LEFTROUNDBR UNSIGNED_INT
        	        	// RIGHTROUNDBR IDENTIFIER the result is (SELECT IDENTIFIER (Top
        	        	// UNSIGNED_INT)).
        	        	root_0 = (object)adaptor.Nil();
        	        	// 109:7: -> ^( SELECT IDENTIFIER ( topClause )? )
        	        	{
        	        	    // QueryLanguage.g:109:9: ^( SELECT IDENTIFIER ( topClause )? )
        	        	    {
        	        	    object root_1 = (object)adaptor.Nil();
        	        	    root_1 = (object)adaptor.BecomeRoot(stream_SELECT.NextNode(), root_1);

        	        	    adaptor.AddChild(root_1, stream_IDENTIFIER.NextNode());
        	        	    // ( topClause )?
        	        	    if ( stream_topClause.HasNext )
        	        	    {
        	        	        // The Top sub-tree is added only if one was parsed, so a nested
        	        	        // select without Top yields a SELECT node with a single child.
        	        	        adaptor.AddChild(root_1, stream_topClause.NextTree());

        	        	    }
        	        	    // Reset rewinds the stream's cursor once the optional element has been
        	        	    // used.
        	        	    stream_topClause.Reset();

        	        	    adaptor.AddChild(root_0, root_1);
        	        	    }

        	        	}

        	        	retval.Tree = root_0;
        	        }
        	        }
        	        break;
        	    case 2 :
        	        // QueryLanguage.g:111:5: SELECT ( topClause )? selectListLiteral
        	        {
        	        	// Same prefix as branch 1, but the target is parsed by selectListLiteral,
        	        	// which prediction expects to begin with NEWWITHLITERAL.
        	        	SELECT84=(IToken)Match(input,SELECT,Follow._SELECT_in_nestedSelectClause1369); if (state.failed) return retval; 
        	        	if ( (state.backtracking==0) ) stream_SELECT.Add(SELECT84);

        	        	// QueryLanguage.g:111:12: ( topClause )?
        	        	int alt2 = 2;
        	        	try 
        	        	{
        	        	    int LA2_0 = input.LA(1);

        	        	    if ( (LA2_0 == Top) )
        	        	    {
        	        	        alt2 = 1;
        	        	    }
        	        	}
        	        	finally 
        	        	{
        	        	}
        	        	switch (alt2) 
        	        	{
        	        	    case 1 :
        	        	        // QueryLanguage.g:111:13: topClause
        	        	        {
        	        	        	PushFollow(Follow._topClause_in_nestedSelectClause1371);
        	        	        	topClause85 = topClause();
        	        	        	PopFollow();
        	        	        	if (state.failed) return retval;
        	        	        	if ( (state.backtracking == 0) ) stream_topClause.Add(topClause85.Tree);

        	        	        }
        	        	        break;

        	        	}

        	        	// The select list is a full sub-rule; its tree is later moved under
        	        	// SELECT, not copied token by token.
        	        	PushFollow(Follow._selectListLiteral_in_nestedSelectClause1374);
        	        	selectListLiteral86 = selectListLiteral();
        	        	PopFollow();
        	        	if (state.failed) return retval;
        	        	if ( (state.backtracking == 0) ) stream_selectListLiteral.Add(selectListLiteral86.Tree);

        	        	// AST REWRITE
        	        	// elements:          selectListLiteral, SELECT, topClause
        	        	// token labels:      
        	        	// rule labels:       retval
        	        	// token list labels: 
        	        	// rule list labels:  
        	        	// wildcard labels: 
        	        	if ( (state.backtracking==0) ) {
        	        	retval.Tree = root_0;
        	        	var stream_retval = new RewriteRuleSubtreeStream(adaptor, "rule retval", retval!=null ? retval.Tree : null);

        	        	root_0 = (object)adaptor.Nil();
        	        	// 112:7: -> ^( SELECT selectListLiteral ( topClause )? )
        	        	{
        	        	    // QueryLanguage.g:112:9: ^( SELECT selectListLiteral ( topClause )? )
        	        	    {
        	        	    object root_1 = (object)adaptor.Nil();
        	        	    root_1 = (object)adaptor.BecomeRoot(stream_SELECT.NextNode(), root_1);

        	        	    // The select-list tree is the first child here, just as IDENTIFIER is
        	        	    // in branch 1. Tree consumers therefore find the target at child 0 and
        	        	    // any Top clause at child 1 in both shapes.
        	        	    adaptor.AddChild(root_1, stream_selectListLiteral.NextTree());
        	        	    // QueryLanguage.g:112:36: ( topClause )?
        	        	    if ( stream_topClause.HasNext )
        	        	    {
        	        	        adaptor.AddChild(root_1, stream_topClause.NextTree());

        	        	    }
        	        	    stream_topClause.Reset();

        	        	    adaptor.AddChild(root_0, root_1);
        	        	    }

        	        	}

        	        	retval.Tree = root_0;
        	        }
        	        }
        	        break;

        	}
        	// LT(-1) is the last token consumed, so Start through Stop spans the whole clause,
        	// including the Top clause and its brackets.
        	retval.Stop = input.LT(-1);

        	if ( (state.backtracking == 0) )
        	{	retval.Tree = (object)adaptor.RulePostProcessing(root_0);
        		adaptor.SetTokenBoundaries(retval.Tree, retval.Start, retval.Stop);
        	}
        	}

        	catch (RecognitionException e) 
        	{
        		// Outside backtracking, any RecognitionException from prediction, Match or a
        		// sub-rule ends here and is rethrown as an AntlrSyntaxException. It carries a
        		// resource message, the cause, the full input text, the line and index, and a
        		// friendly message filled with the unexpected and actual token names, the line,
        		// the start and stop character offsets and the token text. It also carries the
        		// rule invocation stack built from the exception's stack trace. A token type or
        		// offset of -1 is shown as unknown.
        		throw new AntlrSyntaxException(DaldaVia.Data.QueryLanguage.Properties.Resource.QueryLanguage_RecognitionException, e, input.ToString(), e.Line, e.Index,
        		string.Format(DaldaVia.Data.QueryLanguage.Properties.Resource.QueryLanguage_RecognitionExceptionFriendly,
        		e.UnexpectedType != -1 ? tokenNames[e.UnexpectedType]: "unknown",
        		e.Token.Type != -1 ? tokenNames[e.Token.Type] : "unknown", e.Line,
        		((CommonToken)e.Token).StartIndex != -1 ? ((CommonToken)e.Token).StartIndex.ToString() : "unknown", 
        		((CommonToken)e.Token).StopIndex != -1 ? ((CommonToken)e.Token).StopIndex.ToString() : "unknown",
        		e.Token.Text), GetRuleInvocationStack(new StackTrace(e)), e.Token.ToString());
        	}
        	finally 
        	{
        	    // The finally block also runs on the early returns above, so a failed attempt is
        	    // memoized too. Outside backtracking nothing is stored.
        	    if ( state.backtracking > 0 ) 
        	    {
        	    	Memoize(input, 6, nestedSelectClause_StartIndex); 
        	    }
        	}
        	// While backtracking, the caller uses only state.failed and the input position; the
        	// tree matters only on a normal return outside backtracking.
        	return retval;
        }



        /**
         * 
         * topClause
         * We need this topClause production in order to add 
         * a specific literal that will indicate the maximum 
         * number of results to be returned from a query
         * 
         */
        [GrammarRule("topClause")]
        private AstParserRuleReturnScope<object, IToken> topClause()
        {
        	// Both spellings, Top LEFTROUNDBR UNSIGNED_INT RIGHTROUNDBR and Top UNSIGNED_INT,
        	// produce the same tree: a Top node whose only child is the UNSIGNED_INT token. The
        	// brackets are dropped, so later stages can't tell the two forms apart. The count
        	// stays as token text, and no numeric range is checked here.
        	var retval = new AstParserRuleReturnScope<object, IToken>();
        	retval.Start = input.LT(1);
        	int topClause_StartIndex = input.Index;
        	object root_0 = null;
        	IToken Top87 = null;
        	IToken LEFTROUNDBR88 = null;
        	IToken UNSIGNED_INT89 = null;
        	IToken RIGHTROUNDBR90 = null;
        	IToken Top91 = null;
        	IToken UNSIGNED_INT92 = null;

        	var stream_Top = new RewriteRuleTokenStream(adaptor,"token Top");
        	var stream_LEFTROUNDBR = new RewriteRuleTokenStream(adaptor,"token LEFTROUNDBR");
        	var stream_UNSIGNED_INT = new RewriteRuleTokenStream(adaptor,"token UNSIGNED_INT");
        	var stream_RIGHTROUNDBR = new RewriteRuleTokenStream(adaptor,"token RIGHTROUNDBR");
        	try
        	{
        	// Memo key 7 keeps this rule's entries apart from other rules tried at the same
        	// position.
        	if ( (state.backtracking > 0) && AlreadyParsedRule(input, 7) ) 
        	{
        		return retval; 
        	}
        	// QueryLanguage.g:117:5: ( Top LEFTROUNDBR UNSIGNED_INT RIGHTROUNDBR -> ^( Top UNSIGNED_INT ) | Top UNSIGNED_INT -> ^( Top UNSIGNED_INT ) )
        	int alt6 = 2;
        	try 
        	{
        	    int LA6_0 = input.LA(1);

        	    if ( (LA6_0 == Top) )
        	    {
        	        // One token after Top decides the form: LEFTROUNDBR selects the bracketed
        	        // branch and UNSIGNED_INT the bare one. Anything else, such as Top followed
        	        // directly by an IDENTIFIER, fails.
        	        int LA6_1 = input.LA(2);

        	        if ( (LA6_1 == LEFTROUNDBR) )
        	        {
        	            alt6 = 1;
        	        }
        	        else if ( (LA6_1 == UNSIGNED_INT) )
        	        {
        	            alt6 = 2;
        	        }
        	        else 
        	        {
        	            // Failure follows the same pattern as in nestedSelectClause: mark and
        	            // return while backtracking, otherwise throw and let the catch below wrap
        	            // the exception.
        	            if ( state.backtracking > 0 ) {state.failed = true; return retval;}
        	            var nvae = new NoViableAltException("", DESC, 1, input, 2);

        	            throw nvae;
        	        }
        	    }
        	    else 
        	    {
        	        if ( state.backtracking > 0 ) {state.failed = true; return retval;}
        	        var nvae = new NoViableAltException("", DESC, 0, input, 1);

        	        throw nvae;
        	    }
        	}
        	finally 
        	{
        	}

        	switch (alt6) 
        	{
        	    case 1 :
        	        // QueryLanguage.g:117:5: Top LEFTROUNDBR UNSIGNED_INT RIGHTROUNDBR
        	        {
        	        	// The bracketed form matches four tokens in a fixed order. The brackets
        	        	// are checked for syntax only and are kept out of the tree.
        	        	Top87=(IToken)Match(input,Top,Follow._Top_in_topClause1419); if (state.failed) return retval; 
        	        	if ( (state.backtracking==0) ) stream_Top.Add(Top87);

        	        	LEFTROUNDBR88=(IToken)Match(input,LEFTROUNDBR,Follow._LEFTROUNDBR_in_topClause1421); if (state.failed) return retval; 
        	        	if ( (state.backtracking==0) ) stream_LEFTROUNDBR.Add(LEFTROUNDBR88);

        	        	UNSIGNED_INT89=(IToken)Match(input,UNSIGNED_INT,Follow._UNSIGNED_INT_in_topClause1423); if (state.failed) return retval; 
        	        	if ( (state.backtracking==0) ) stream_UNSIGNED_INT.Add(UNSIGNED_INT89);

        	        	RIGHTROUNDBR90=(IToken)Match(input,RIGHTROUNDBR,Follow._RIGHTROUNDBR_in_topClause1425); if (state.failed) return retval; 
        	        	if ( (state.backtracking==0) ) stream_RIGHTROUNDBR.Add(RIGHTROUNDBR90);


        	        	// AST REWRITE
        	        	// elements:          UNSIGNED_INT, Top
        	        	// token labels:      
        	        	// rule labels:       retval
        	        	// token list labels: 
        	        	// rule list labels:  
        	        	// wildcard labels: 
        	        	if ( (state.backtracking==0) ) {
        	        	retval.Tree = root_0;
        	        	var stream_retval = new RewriteRuleSubtreeStream(adaptor, "rule retval", retval!=null ? retval.Tree : null);

        	        	root_0 = (object)adaptor.Nil();
        	        	// 118:7: -> ^( Top UNSIGNED_INT )
        	        	{
        	        	    // QueryLanguage.g:118:9: ^( Top UNSIGNED_INT )
        	        	    {
        	        	    object root_1 = (object)adaptor.Nil();
        	        	    // Top becomes the parent and the count its only child, exactly as in
        	        	    // the bare form below.
        	        	    root_1 = (object)adaptor.BecomeRoot(stream_Top.NextNode(), root_1);

        	        	    adaptor.AddChild(root_1, stream_UNSIGNED_INT.NextNode());

        	        	    adaptor.AddChild(root_0, root_1);
        	        	    }

        	        	}

        	        	retval.Tree = root_0;
        	        }
        	        }
        	        break;
        	    case 2 :
        	        // QueryLanguage.g:119:5: Top UNSIGNED_INT
        	        {
        	        	// The bare form matches only Top and the count, with nothing between them.
        	        	Top91=(IToken)Match(input,Top,Follow._Top_in_topClause1461); if (state.failed) return retval; 
        	        	if ( (state.backtracking==0) ) stream_Top.Add(Top91);

        	        	UNSIGNED_INT92=(IToken)Match(input,UNSIGNED_INT,Follow._UNSIGNED_INT_in_topClause1463); if (state.failed) return retval; 
        	        	if ( (state.backtracking==0) ) stream_UNSIGNED_INT.Add(UNSIGNED_INT92);


        	        	// AST REWRITE
        	        	// elements:          Top, UNSIGNED_INT
        	        	// token labels:      
        	        	// rule labels:       retval
        	        	// token list labels: 
        	        	// rule list labels:  
        	        	// wildcard labels: 
        	        	if ( (state.backtracking==0) ) {
        	        	retval.Tree = root_0;
        	        	var stream_retval = new RewriteRuleSubtreeStream(adaptor, "rule retval", retval!=null ? retval.Tree : null);

        	        	root_0 = (object)adaptor.Nil();
        	        	// 120:7: -> ^( Top UNSIGNED_INT )
        	        	{
        	        	    // QueryLanguage.g:120:9: ^( Top UNSIGNED_INT )
        	        	    {
        	        	    object root_1 = (object)adaptor.Nil();
        	        	    root_1 = (object)adaptor.BecomeRoot(stream_Top.NextNode(), root_1);

        	        	    adaptor.AddChild(root_1, stream_UNSIGNED_INT.NextNode());

        	        	    adaptor.AddChild(root_0, root_1);
        	        	    }

        	        	}

        	        	retval.Tree = root_0;
        	        }
        	        }
        	        break;

        	}
        	// Stop is the last token consumed: RIGHTROUNDBR in the bracketed form and UNSIGNED_INT
        	// in the bare form. The recorded span therefore covers the brackets even though the
        	// tree drops them.
        	retval.Stop = input.LT(-1);

        	if ( (state.backtracking == 0) )
        	{	retval.Tree = (object)adaptor.RulePostProcessing(root_0);
        		adaptor.SetTokenBoundaries(retval.Tree, retval.Start, retval.Stop);
        	}
        	}

        	catch (RecognitionException e) 
        	{
        		// The error is wrapped the same way as in nestedSelectClause.
        		throw new AntlrSyntaxException(DaldaVia.Data.QueryLanguage.Properties.Resource.QueryLanguage_RecognitionException, e, input.ToString(), e.Line, e.Index,
        		string.Format(DaldaVia.Data.QueryLanguage.Properties.Resource.QueryLanguage_RecognitionExceptionFriendly,
        		e.UnexpectedType != -1 ? tokenNames[e.UnexpectedType]: "unknown",
        		e.Token.Type != -1 ? tokenNames[e.Token.Type] : "unknown", e.Line,
        		((CommonToken)e.Token).StartIndex != -1 ? ((CommonToken)e.Token).StartIndex.ToString() : "unknown", 
        		((CommonToken)e.Token).StopIndex != -1 ? ((CommonToken)e.Token).StopIndex.ToString() : "unknown",
        		e.Token.Text), GetRuleInvocationStack(new StackTrace(e)), e.Token.ToString());
        	}
        	finally 
        	{
        	    if ( state.backtracking > 0 ) 
        	    {
        	    	// The entry is stored under key 7 at the position read before matching began.
        	    	Memoize(input, 7, topClause_StartIndex); 
        	    }
        	}
        	return retval;
        }



        /**
         * 
         *     
         * skipClause
         * This rule is used to allow the SKIP clause in the select statement
         * SKIP [INTEGER] will tell the SQL server how many result lines to skip
         * before to start processing
         *    
         */
        [GrammarRule("skipClause")]
        private AstParserRuleReturnScope<object, IToken> skipClause()
        {
        	// SKIP followed by UNSIGNED_INT is the only sequence accepted, so no prediction is
        	// needed. The result is a SKIP node whose only child is the count token, left as text.
        	var retval = new AstParserRuleReturnScope<object, IToken>();
        	retval.Start = input.LT(1);
        	int skipClause_StartIndex = input.Index;
        	object root_0 = null;
        	IToken SKIP93 = null;
        	IToken UNSIGNED_INT94 = null;

        	var stream_SKIP = new RewriteRuleTokenStream(adaptor,"token SKIP");
        	var stream_UNSIGNED_INT = new RewriteRuleTokenStream(adaptor,"token UNSIGNED_INT");
        	try
        	{
        	// Memo key 8 keeps this rule's entries apart from the other rules at the same input
        	// position.
        	if ( (state.backtracking > 0) && AlreadyParsedRule(input, 8) ) 
        	{
        		return retval; 
        	}
        	// QueryLanguage.g:128:5: ( SKIP UNSIGNED_INT -> ^( SKIP UNSIGNED_INT ) )
        	// QueryLanguage.g:128:5: SKIP UNSIGNED_INT
        	{
        		// Both tokens are required. A SKIP with no UNSIGNED_INT after it fails at the
        		// second Match: while backtracking it sets state.failed, and otherwise its
        		// recognition error is wrapped by the catch below.
        		SKIP93=(IToken)Match(input,SKIP,Follow._SKIP_in_skipClause1509); if (state.failed) return retval; 
        		if ( (state.backtracking==0) ) stream_SKIP.Add(SKIP93);

        		UNSIGNED_INT94=(IToken)Match(input,UNSIGNED_INT,Follow._UNSIGNED_INT_in_skipClause1511); if (state.failed) return retval; 
        		if ( (state.backtracking==0) ) stream_UNSIGNED_INT.Add(UNSIGNED_INT94);


        		// AST REWRITE
        		// elements:          UNSIGNED_INT, SKIP
        		// token labels:      
        		// rule labels:       retval
        		// token list labels: 
        		// rule list labels:  
        		// wildcard labels: 
        		if ( (state.backtracking==0) ) {
        		retval.Tree = root_0;
        		var stream_retval = new RewriteRuleSubtreeStream(adaptor, "rule retval", retval!=null ? retval.Tree : null);

        		root_0 = (object)adaptor.Nil();
        		// 129:7: -> ^( SKIP UNSIGNED_INT )
        		{
        		    // QueryLanguage.g:129:9: ^( SKIP UNSIGNED_INT )
        		    {
        		    object root_1 = (object)adaptor.Nil();
        		    // The tree is (SKIP UNSIGNED_INT), with the count as SKIP's only child.
        		    root_1 = (object)adaptor.BecomeRoot(stream_SKIP.NextNode(), root_1);

        		    adaptor.AddChild(root_1, stream_UNSIGNED_INT.NextNode());

        		    adaptor.AddChild(root_0, root_1);
        		    }

        		}

        		retval.Tree = root_0;
        	}
        	}

        	// The span runs from SKIP to the count, always exactly two tokens.
        	retval.Stop = input.LT(-1);

        	if ( (state.backtracking == 0) )
        	{	retval.Tree = (object)adaptor.RulePostProcessing(root_0);
        		adaptor.SetTokenBoundaries(retval.Tree, retval.Start, retval.Stop);
        	}
        	}

        	catch (RecognitionException e) 
        	{
        		// The error is wrapped the same way as in nestedSelectClause, so syntax errors
        		// from every clause reach callers in one format.
        		throw new AntlrSyntaxException(DaldaVia.Data.QueryLanguage.Properties.Resource.QueryLanguage_RecognitionException, e, input.ToString(), e.Line, e.Index,
        		string.Format(DaldaVia.Data.QueryLanguage.Properties.Resource.QueryLanguage_RecognitionExceptionFriendly,
        		e.UnexpectedType != -1 ? tokenNames[e.UnexpectedType]: "unknown",
        		e.Token.Type != -1 ? tokenNames[e.Token.Type] : "unknown", e.Line,
        		((CommonToken)e.Token).StartIndex != -1 ? ((CommonToken)e.Token).StartIndex.ToString() : "unknown", 
        		((CommonToken)e.Token).StopIndex != -1 ? ((CommonToken)e.Token).StopIndex.ToString() : "unknown",
        		e.Token.Text), GetRuleInvocationStack(new StackTrace(e)), e.Token.ToString());
        	}
        	finally 
        	{
        	    if ( state.backtracking > 0 ) 
        	    {
        	    	// The entry is stored under key 8 only while backtracking.
        	    	Memoize(input, 8, skipClause_StartIndex); 
        	    }
        	}
        	return retval;
        }



        /**
         * 
         *     
         * takeClause
         * This rule is used to allow the TAKE clause in the select statement
         * TAKE [INTEGER] will tell the SQL server how many result lines to return
         *    
         */
        [GrammarRule("takeClause")]
        private AstParserRuleReturnScope<object, IToken> takeClause()
        {
        	// Mirrors skipClause with the TAKE token: it accepts exactly TAKE then UNSIGNED_INT
        	// and rewrites them to a TAKE node whose only child is the count token.
        	var retval = new AstParserRuleReturnScope<object, IToken>();
        	retval.Start = input.LT(1);
        	int takeClause_StartIndex = input.Index;
        	object root_0 = null;
        	IToken TAKE95 = null;
        	IToken UNSIGNED_INT96 = null;

        	var stream_TAKE = new RewriteRuleTokenStream(adaptor,"token TAKE");
        	var stream_UNSIGNED_INT = new RewriteRuleTokenStream(adaptor,"token UNSIGNED_INT");
        	try
        	{
        	// Memo key 9 is this rule's slot in the memo.
        	if ( (state.backtracking > 0) && AlreadyParsedRule(input, 9) ) 
        	{
        		return retval; 
        	}
        	// QueryLanguage.g:138:5: ( TAKE UNSIGNED_INT -> ^( TAKE UNSIGNED_INT ) )
        	// QueryLanguage.g:138:5: TAKE UNSIGNED_INT
        	{
        		// TAKE must come first, then the count with no other token between them.
        		TAKE95=(IToken)Match(input,TAKE,Follow._TAKE_in_takeClause1557); if (state.failed) return retval; 
        		if ( (state.backtracking==0) ) stream_TAKE.Add(TAKE95);

        		UNSIGNED_INT96=(IToken)Match(input,UNSIGNED_INT,Follow._UNSIGNED_INT_in_takeClause1559); if (state.failed) return retval; 
        		if ( (state.backtracking==0) ) stream_UNSIGNED_INT.Add(UNSIGNED_INT96);


        		// AST REWRITE
        		// elements:          TAKE, UNSIGNED_INT
        		// token labels:      
        		// rule labels:       retval
        		// token list labels: 
        		// rule list labels:  
        		// wildcard labels: 
        		if ( (state.backtracking==0) ) {
        		retval.Tree = root_0;
        		var stream_retval = new RewriteRuleSubtreeStream(adaptor, "rule retval", retval!=null ? retval.Tree : null);

        		root_0 = (object)adaptor.Nil();
        		// 139:7: -> ^( TAKE UNSIGNED_INT )
        		{
        		    // QueryLanguage.g:139:9: ^( TAKE UNSIGNED_INT )
        		    {
        		    object root_1 = (object)adaptor.Nil();
        		    // The tree is (TAKE UNSIGNED_INT), the same shape as the SKIP tree apart from
        		    // the root token.
        		    root_1 = (object)adaptor.BecomeRoot(stream_TAKE.NextNode(), root_1);

        		    adaptor.AddChild(root_1, stream_UNSIGNED_INT.NextNode());

        		    adaptor.AddChild(root_0, root_1);
        		    }

        		}

        		retval.Tree = root_0;
        	}
        	}

        	// The span covers exactly the two matched tokens.
        	retval.Stop = input.LT(-1);

        	if ( (state.backtracking == 0) )
        	{	retval.Tree = (object)adaptor.RulePostProcessing(root_0);
        		adaptor.SetTokenBoundaries(retval.Tree, retval.Start, retval.Stop);
        	}
        	}

        	catch (RecognitionException e) 
        	{
        		// The error is wrapped the same way as in the other three rules.
        		throw new AntlrSyntaxException(DaldaVia.Data.QueryLanguage.Properties.Resource.QueryLanguage_RecognitionException, e, input.ToString(), e.Line, e.Index,
        		string.Format(DaldaVia.Data.QueryLanguage.Properties.Resource.QueryLanguage_RecognitionExceptionFriendly,
        		e.UnexpectedType != -1 ? tokenNames[e.UnexpectedType]: "unknown",
        		e.Token.Type != -1 ? tokenNames[e.Token.Type] : "unknown", e.Line,
        		((CommonToken)e.Token).StartIndex != -1 ? ((CommonToken)e.Token).StartIndex.ToString() : "unknown", 
        		((CommonToken)e.Token).StopIndex != -1 ? ((CommonToken)e.Token).StopIndex.ToString() : "unknown",
        		e.Token.Text), GetRuleInvocationStack(new StackTrace(e)), e.Token.ToString());
        	}
        	finally 
        	{
        	    if ( state.backtracking > 0 ) 
        	    {
        	    	// The entry is stored under key 9 at the position read before TAKE was
        	    	// matched.
        	    	Memoize(input, 9, takeClause_StartIndex); 
        	    }
        	}
        	// While backtracking, the returned tree is null and only state.failed tells the caller
        	// whether TAKE and its count matched.
        	return retval;
        }

    #endregion


    #endregion
}
}
