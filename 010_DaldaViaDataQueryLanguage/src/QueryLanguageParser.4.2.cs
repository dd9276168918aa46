/*
 * Parses the WITH option list, a single query option, a data source name and the include clauses
 * that can follow that name, and turns each into an AST node through the shared tree adaptor.
 * Every rule records its first token, matches tokens or calls sub-rules, and on success stores a
 * tree with token boundaries in its return object. While backtracking (state.backtracking > 0) the
 * rules attach no trees, signal mismatch through state.failed, and memoize their outcome by rule
 * index and start position so a repeated speculative attempt returns at once. Outside backtracking
 * a RecognitionException is rethrown as an AntlrSyntaxException with a readable message. source
 * calls includeClause, which calls mixedIncludeClause, and withClause calls queryOption, so trees
 * are assembled bottom up.
 */
using System.Collections.Generic;
using System.Linq;
using System;

using Antlr.Runtime;
using IList 		= System.Collections.IList;
using ArrayList 	= System.Collections.ArrayList;

using IDictionary	= System.Collections.IDictionary;
using Hashtable 	= System.Collections.Hashtable;

using Antlr.Runtime.Tree;
using System.Text.RegularExpressions;

namespace  DaldaVia.Data.QueryLanguage 
{
public partial class QueryLanguageParser : Parser 
{
    // $ANTLR start "withClause"
    // C:\\Repository\\Online\\DaldaVia\\Main\\DaldaVia.Data.QueryLanguage\\QueryLanguageParser.g:207:1: withClause : WITH LEFTROUNDBR queryOption ( ',' queryOption )* RIGHTROUNDBR -> ^( WITH queryOption+ ) ;
    [GrammarRule("withClause")]
    private QueryLanguageParser.withClause_return withClause()
    {
    	// withClause matches WITH, LEFTROUNDBR, one or more queryOption separated by token 110,
    	// then RIGHTROUNDBR. It rewrites them to a tree whose root is the WITH token and whose
    	// children are the option subtrees in source order. Brackets and separators are matched
    	// but left out of the tree, so WITH ( VERSIONINFOONLY ) yields ^(WITH ^(QUERYOPTION
    	// VERSIONINFOONLY)).
    	QueryLanguageParser.withClause_return retval = new QueryLanguageParser.withClause_return();
    	// The start token is captured before anything is consumed, so SetTokenBoundaries at the
    	// end can span the whole rule.
    	retval.Start = input.LT(1);
    	// Token index where the rule began; the finally block uses it as the memo key for rule 11.
    	int withClause_StartIndex = input.Index;
    	object root_0 = null;

    	IToken WITH20 = null;
    	IToken LEFTROUNDBR21 = null;
    	IToken char_literal23 = null;
    	IToken RIGHTROUNDBR25 = null;
    	QueryLanguageParser.queryOption_return queryOption22 = default(QueryLanguageParser.queryOption_return);
    	QueryLanguageParser.queryOption_return queryOption24 = default(QueryLanguageParser.queryOption_return);
    
    	// The rewrite streams collect matched tokens and subtrees only when not backtracking; the
    	// AST rewrite below pulls nodes from them in the order they were added.
    	RewriteRuleTokenStream stream_WITH = new RewriteRuleTokenStream(adaptor,"token WITH");
    	RewriteRuleTokenStream stream_LEFTROUNDBR = new RewriteRuleTokenStream(adaptor,"token LEFTROUNDBR");
    	// Holds the separator tokens (token 110); the rewrite never reads this stream, so
    	// separators do not appear in the tree.
    	RewriteRuleTokenStream stream_110 = new RewriteRuleTokenStream(adaptor,"token 110");
    	RewriteRuleTokenStream stream_RIGHTROUNDBR = new RewriteRuleTokenStream(adaptor,"token RIGHTROUNDBR");
    	RewriteRuleSubtreeStream stream_queryOption = new RewriteRuleSubtreeStream(adaptor,"rule queryOption");
    	try 
    	{
    	    // While backtracking, a rule already tried at this input position is not parsed again.
    	    // AlreadyParsedRule consults the memo table, sets state.failed for a remembered
    	    // failure, or moves the input past a remembered success.
    	    if ( (state.backtracking > 0) && AlreadyParsedRule(input, 11) ) 
    	    {
    	    	return retval; 
    	    }
    		// C:\\Repository\\Online\\DaldaVia\\Main\\DaldaVia.Data.QueryLanguage\\QueryLanguageParser.g:207:11: ( WITH LEFTROUNDBR queryOption ( ',' queryOption )* RIGHTROUNDBR -> ^( WITH queryOption+ ) )
    		// C:\\Repository\\Online\\DaldaVia\\Main\\DaldaVia.Data.QueryLanguage\\QueryLanguageParser.g:207:13: WITH LEFTROUNDBR queryOption ( ',' queryOption )* RIGHTROUNDBR
    		{
    			// Each match is followed by a state.failed check. Under backtracking a mismatch
    			// sets the flag, the partial retval is returned, and every caller propagates it
    			// upward the same way.
    			WITH20=(IToken)Match(input,WITH,Follow._WITH_in_withClause1652); if (state.failed) return retval; 
    			if ( (state.backtracking==0) ) stream_WITH.Add(WITH20);

    			LEFTROUNDBR21=(IToken)Match(input,LEFTROUNDBR,Follow._LEFTROUNDBR_in_withClause1654); if (state.failed) return retval; 
    			if ( (state.backtracking==0) ) stream_LEFTROUNDBR.Add(LEFTROUNDBR21);

    			// PushFollow records what may follow queryOption at this point, for error recovery
    			// inside the call; PopFollow must balance it before the failed check returns.
    			PushFollow(Follow._queryOption_in_withClause1656);
    			queryOption22 = queryOption();
    			PopFollow();
    			if (state.failed) return retval;
    			if ( (state.backtracking==0) ) stream_queryOption.Add(queryOption22.Tree);
    			// C:\\Repository\\Online\\DaldaVia\\Main\\DaldaVia.Data.QueryLanguage\\QueryLanguageParser.g:207:42: ( ',' queryOption )*
    			do 
    			{
    			    // Loop decision with one token of lookahead. Token 110 (written ',' in the
    			    // rule's grammar comment) means another option follows. Any other token ends
    			    // the list, and control goes on to expect RIGHTROUNDBR.
    			    int alt5 = 2;
    			    try 
    			    {
    			    	int LA5_0 = input.LA(1);

    			    	if ( (LA5_0 == 110) )
    			    	{
    			    	    alt5 = 1;
    			    	}


    			    }
    				finally 	
    				{
    				}
    				if (alt5 != 1)
    				{
    				    break;
    				}
    				// C:\\Repository\\Online\\DaldaVia\\Main\\DaldaVia.Data.QueryLanguage\\QueryLanguageParser.g:207:43: ',' queryOption
    				{
    				    char_literal23=(IToken)Match(input,110,Follow._110_in_withClause1660); if (state.failed) return retval; 
    				    if ( (state.backtracking==0) ) stream_110.Add(char_literal23);

    				    PushFollow(Follow._queryOption_in_withClause1662);
    				    queryOption24 = queryOption();
    				    PopFollow();
    				    if (state.failed) return retval;
    				    // Every further option subtree is appended to the same stream as the
    				    // first, so the rewrite sees all options in source order.
    				    if ( (state.backtracking==0) ) stream_queryOption.Add(queryOption24.Tree);

    				}
    			} while (true);

    			// The closing bracket must follow the last option; any other token is a
    			// recognition error, or sets state.failed while backtracking.
    			RIGHTROUNDBR25=(IToken)Match(input,RIGHTROUNDBR,Follow._RIGHTROUNDBR_in_withClause1667); if (state.failed) return retval; 
    			if ( (state.backtracking==0) ) stream_RIGHTROUNDBR.Add(RIGHTROUNDBR25);



    			// AST REWRITE
    			// elements:          queryOption, WITH
    			// token labels:      
    			// rule labels:       retval
    			// token list labels: 
    			// rule list labels:  
    			// wildcard labels: 
    			if ( (state.backtracking==0) ) {
    			// The rewrite runs only when not backtracking, because the streams stay empty
    			// during speculative parsing.
    			retval.Tree = root_0;
    			RewriteRuleSubtreeStream stream_retval = new RewriteRuleSubtreeStream(adaptor, "rule retval", retval!=null ? retval.Tree : null);

    			root_0 = (object)adaptor.Nil();
    			// 207:69: -> ^( WITH queryOption+ )
    			{
    			    // C:\\Repository\\Online\\DaldaVia\\Main\\DaldaVia.Data.QueryLanguage\\QueryLanguageParser.g:207:72: ^( WITH queryOption+ )
    			    {
    			    // A nil node becomes a real root once the WITH token node is promoted with
    			    // BecomeRoot; the option subtrees are then added beneath it.
    			    object root_1 = (object)adaptor.Nil();
    			    root_1 = (object)adaptor.BecomeRoot(stream_WITH.NextNode(), root_1);

    			    // The '+' in the rewrite needs at least one option subtree. Outside
    			    // backtracking the first queryOption is added before this point, so the stream
    			    // is non-empty here.
    			    if ( !(stream_queryOption.HasNext) ) {
    			        throw new RewriteEarlyExitException();
    			    }
    			    while ( stream_queryOption.HasNext ) {
    			        adaptor.AddChild(root_1, stream_queryOption.NextTree());

    			    }
    			    stream_queryOption.Reset();

    			    adaptor.AddChild(root_0, root_1);
    			    }

    			}

    			retval.Tree = root_0;retval.Tree = root_0;}
    		}

    		// Stop is the last consumed token (LT(-1)), which is the closing bracket for this
    		// rule.
    		retval.Stop = input.LT(-1);

    		if ( (state.backtracking==0) )
    		{	retval.Tree = (object)adaptor.RulePostProcessing(root_0);
    			adaptor.SetTokenBoundaries(retval.Tree, retval.Start, retval.Stop);}
        }
        catch (RecognitionException re) 
    	{
    	    
    	    // Converts any recognition error into an AntlrSyntaxException. It carries the raw
    	    // input text, line and index, plus a friendly message built from the unexpected and
    	    // actual token type names, the line, the start and stop character indices and the
    	    // token text. A type or index of -1 is shown as "unknown". The rule invocation stack
    	    // is taken from the exception's own stack trace.
    	    throw new AntlrSyntaxException(Properties.Resource.QueryLanguage_RecognitionException, re, input.ToString(), re.Line, re.Index, string.Format(Properties.Resource.QueryLanguage_RecognitionExceptionFriendly, (re.UnexpectedType != -1 ? tokenNames[re.UnexpectedType] : "unknown"), (re.Token.Type != -1 ? tokenNames[re.Token.Type] : "unknown"), re.Line, ((CommonToken)re.Token).StartIndex != -1 ? ((CommonToken)re.Token).StartIndex.ToString() : "unknown", ((CommonToken)re.Token).StopIndex != -1 ? ((CommonToken)re.Token).StopIndex.ToString() : "unknown", re.Token.Text), GetRuleInvocationStack(new System.Diagnostics.StackTrace(re)), re.Token.ToString());

    	}
    	finally 
    	{
            // Memoizing in finally records both success and failure at this start index for rule
            // 11, but only while backtracking.
            if ( state.backtracking > 0 ) 
            {
            	Memoize(input, 11, withClause_StartIndex); 
            }
        }
        return retval;
    }

    // $ANTLR start "queryOption"
    // C:\\Repository\\Online\\DaldaVia\\Main\\DaldaVia.Data.QueryLanguage\\QueryLanguageParser.g:283:1: queryOption : VERSIONINFOONLY -> ^( QUERYOPTION VERSIONINFOONLY ) ;
    [GrammarRule("queryOption")]
    private QueryLanguageParser.queryOption_return queryOption()
    {
    	// queryOption accepts exactly one VERSIONINFOONLY token and wraps it as ^(QUERYOPTION
    	// VERSIONINFOONLY). Any other token is a recognition error, or sets state.failed while
    	// backtracking.
    	QueryLanguageParser.queryOption_return retval = new QueryLanguageParser.queryOption_return();
    	retval.Start = input.LT(1);
    	int queryOption_StartIndex = input.Index;
    	object root_0 = null;

    	IToken VERSIONINFOONLY26 = null;

    	RewriteRuleTokenStream stream_VERSIONINFOONLY = new RewriteRuleTokenStream(adaptor,"token VERSIONINFOONLY");
    	try 
    	{
    	    // Memo lookup for rule 12 at the current position, done only during backtracking.
    	    if ( (state.backtracking > 0) && AlreadyParsedRule(input, 12) ) 
    	    {
    	    	return retval; 
    	    }
    		// C:\\Repository\\Online\\DaldaVia\\Main\\DaldaVia.Data.QueryLanguage\\QueryLanguageParser.g:283:12: ( VERSIONINFOONLY -> ^( QUERYOPTION VERSIONINFOONLY ) )
    		// C:\\Repository\\Online\\DaldaVia\\Main\\DaldaVia.Data.QueryLanguage\\QueryLanguageParser.g:283:14: VERSIONINFOONLY
    		{
    			// The single token this rule consumes, so Start and Stop both end up on it.
    			VERSIONINFOONLY26=(IToken)Match(input,VERSIONINFOONLY,Follow._VERSIONINFOONLY_in_queryOption1704); if (state.failed) return retval; 
    			if ( (state.backtracking==0) ) stream_VERSIONINFOONLY.Add(VERSIONINFOONLY26);



    			// AST REWRITE
    			// elements:          VERSIONINFOONLY
    			// token labels:      
    			// rule labels:       retval
    			// token list labels: 
    			// rule list labels:  
    			// wildcard labels: 
    			if ( (state.backtracking==0) ) {
    			retval.Tree = root_0;
    			RewriteRuleSubtreeStream stream_retval = new RewriteRuleSubtreeStream(adaptor, "rule retval", retval!=null ? retval.Tree : null);

    			root_0 = (object)adaptor.Nil();
    			// 283:30: -> ^( QUERYOPTION VERSIONINFOONLY )
    			{
    			    // C:\\Repository\\Online\\DaldaVia\\Main\\DaldaVia.Data.QueryLanguage\\QueryLanguageParser.g:283:33: ^( QUERYOPTION VERSIONINFOONLY )
    			    {
    			    object root_1 = (object)adaptor.Nil();
    			    // The QUERYOPTION root node is created from the matched VERSIONINFOONLY token
    			    // with its type set to QUERYOPTION. The token itself is then added again from
    			    // the stream as the only child.
    			    root_1 = (object)adaptor.BecomeRoot((object)adaptor.Create(QUERYOPTION, VERSIONINFOONLY26), root_1);

    			    adaptor.AddChild(root_1, stream_VERSIONINFOONLY.NextNode());

    			    adaptor.AddChild(root_0, root_1);
    			    }

    			}

    			retval.Tree = root_0;retval.Tree = root_0;}
    		}

    		retval.Stop = input.LT(-1);

    		if ( (state.backtracking==0) )
    		{	retval.Tree = (object)adaptor.RulePostProcessing(root_0);
    			adaptor.SetTokenBoundaries(retval.Tree, retval.Start, retval.Stop);}
        }
        catch (RecognitionException re) 
    	{
    	    
    	    throw new AntlrSyntaxException(Properties.Resource.QueryLanguage_RecognitionException, re, input.ToString(), re.Line, re.Index, string.Format(Properties.Resource.QueryLanguage_RecognitionExceptionFriendly, (re.UnexpectedType != -1 ? tokenNames[re.UnexpectedType] : "unknown"), (re.Token.Type != -1 ? tokenNames[re.Token.Type] : "unknown"), re.Line, ((CommonToken)re.Token).StartIndex != -1 ? ((CommonToken)re.Token).StartIndex.ToString() : "unknown", ((CommonToken)re.Token).StopIndex != -1 ? ((CommonToken)re.Token).StopIndex.ToString() : "unknown", re.Token.Text), GetRuleInvocationStack(new System.Diagnostics.StackTrace(re)), re.Token.ToString());

    	}
    	finally 
    	{
            if ( state.backtracking > 0 ) 
            {
            	// Records rule 12's outcome at its start index while backtracking, whether it
            	// succeeded or failed.
            	Memoize(input, 12, queryOption_StartIndex); 
            }
        }
        return retval;
    }

    // $ANTLR start "source"
    // C:\\Repository\\Online\\DaldaVia\\Main\\DaldaVia.Data.QueryLanguage\\QueryLanguageParser.g:322:1: source : IDENTIFIER ( includeClause )? -> ^( 'SOURCE' IDENTIFIER ( includeClause )? ) ;
    [GrammarRule("source")]
    private QueryLanguageParser.source_return source()
    {
    	// source matches an IDENTIFIER and, when the next token is DOT, an includeClause. The
    	// result is ^(SOURCE IDENTIFIER includeClause?). For example, an identifier followed by
    	// DOT INCLUDE ... gives the SOURCE node two children, while an identifier alone gives it
    	// one.
    	QueryLanguageParser.source_return retval = new QueryLanguageParser.source_return();
    	retval.Start = input.LT(1);
    	int source_StartIndex = input.Index;
    	object root_0 = null;

    	IToken IDENTIFIER27 = null;
    	QueryLanguageParser.includeClause_return includeClause28 = default(QueryLanguageParser.includeClause_return);
    
    	RewriteRuleTokenStream stream_IDENTIFIER = new RewriteRuleTokenStream(adaptor,"token IDENTIFIER");
    	RewriteRuleSubtreeStream stream_includeClause = new RewriteRuleSubtreeStream(adaptor,"rule includeClause");
    	try 
    	{
    	    // Memo lookup for rule 13 while backtracking.
    	    if ( (state.backtracking > 0) && AlreadyParsedRule(input, 13) ) 
    	    {
    	    	return retval; 
    	    }
    		// C:\\Repository\\Online\\DaldaVia\\Main\\DaldaVia.Data.QueryLanguage\\QueryLanguageParser.g:322:9: ( IDENTIFIER ( includeClause )? -> ^( 'SOURCE' IDENTIFIER ( includeClause )? ) )
    		// C:\\Repository\\Online\\DaldaVia\\Main\\DaldaVia.Data.QueryLanguage\\QueryLanguageParser.g:322:11: IDENTIFIER ( includeClause )?
    		{
    			// The identifier is mandatory and must be the first token of the rule.
    			IDENTIFIER27=(IToken)Match(input,IDENTIFIER,Follow._IDENTIFIER_in_source1751); if (state.failed) return retval; 
    			if ( (state.backtracking==0) ) stream_IDENTIFIER.Add(IDENTIFIER27);

    			// C:\\Repository\\Online\\DaldaVia\\Main\\DaldaVia.Data.QueryLanguage\\QueryLanguageParser.g:322:22: ( includeClause )?
    			int alt23 = 2;
    			try 
    			{
    			    int LA23_0 = input.LA(1);

    			    // Only a DOT directly after the identifier starts an includeClause. Any other
    			    // token leaves the include part out, and the rule ends after the identifier.
    			    if ( (LA23_0 == DOT) )
    			    {
    			        alt23 = 1;
    			    }
    			}
    			finally 	
    			{
    			}
    			switch (alt23) 
    			{
    			    case 1 :
    			        // C:\\Repository\\Online\\DaldaVia\\Main\\DaldaVia.Data.QueryLanguage\\QueryLanguageParser.g:0:0: includeClause
    			        {
    			        	// The include clause is parsed with the tokens that may follow it
    			        	// recorded for recovery. Its tree is stored only when not
    			        	// backtracking.
    			        	PushFollow(Follow._includeClause_in_source1753);
    			        	includeClause28 = includeClause();
    			        	PopFollow();
    			        	if (state.failed) return retval;
    			        	if ( (state.backtracking==0) ) stream_includeClause.Add(includeClause28.Tree);

    			        }
    			        break;

    			}



    			// AST REWRITE
    			// elements:          IDENTIFIER, includeClause, 'SOURCE'
    			// token labels:      
    			// rule labels:       retval
    			// token list labels: 
    			// rule list labels:  
    			// wildcard labels: 
    			if ( (state.backtracking==0) ) {
    			retval.Tree = root_0;
    			RewriteRuleSubtreeStream stream_retval = new RewriteRuleSubtreeStream(adaptor, "rule retval", retval!=null ? retval.Tree : null);

    			root_0 = (object)adaptor.Nil();
    			// 322:36: -> ^( 'SOURCE' IDENTIFIER ( includeClause )? )
    			{
    			    // C:\\Repository\\Online\\DaldaVia\\Main\\DaldaVia.Data.QueryLanguage\\QueryLanguageParser.g:322:39: ^( 'SOURCE' IDENTIFIER ( includeClause )? )
    			    {
    			    object root_1 = (object)adaptor.Nil();
    			    // The SOURCE root is created from the token type SOURCE and the literal text
    			    // "SOURCE", since no input token stands for it.
    			    root_1 = (object)adaptor.BecomeRoot((object)adaptor.Create(SOURCE, "SOURCE"), root_1);

    			    adaptor.AddChild(root_1, stream_IDENTIFIER.NextNode());
    			    // C:\\Repository\\Online\\DaldaVia\\Main\\DaldaVia.Data.QueryLanguage\\QueryLanguageParser.g:322:61: ( includeClause )?
    			    if ( stream_includeClause.HasNext )
    			    {
    			        // Added only when includeClause was parsed; the stream is empty otherwise,
    			        // leaving the identifier as the sole child.
    			        adaptor.AddChild(root_1, stream_includeClause.NextTree());

    			    }
    			    stream_includeClause.Reset();

    			    // The finished SOURCE subtree becomes the only child of the nil root_0, which
    			    // RulePostProcessing later reduces to the SOURCE node.
    			    adaptor.AddChild(root_0, root_1);
    			    }

    			}

    			retval.Tree = root_0;retval.Tree = root_0;}
    		}

    		retval.Stop = input.LT(-1);

    		if ( (state.backtracking==0) )
    		{	retval.Tree = (object)adaptor.RulePostProcessing(root_0);
    			adaptor.SetTokenBoundaries(retval.Tree, retval.Start, retval.Stop);}
        }
        catch (RecognitionException re) 
    	{
    	    
    	    throw new AntlrSyntaxException(Properties.Resource.QueryLanguage_RecognitionException, re, input.ToString(), re.Line, re.Index, string.Format(Properties.Resource.QueryLanguage_RecognitionExceptionFriendly, (re.UnexpectedType != -1 ? tokenNames[re.UnexpectedType] : "unknown"), (re.Token.Type != -1 ? tokenNames[re.Token.Type] : "unknown"), re.Line, ((CommonToken)re.Token).StartIndex != -1 ? ((CommonToken)re.Token).StartIndex.ToString() : "unknown", ((CommonToken)re.Token).StopIndex != -1 ? ((CommonToken)re.Token).StopIndex.ToString() : "unknown", re.Token.Text), GetRuleInvocationStack(new System.Diagnostics.StackTrace(re)), re.Token.ToString());

    	}
    	finally 
    	{
            if ( state.backtracking > 0 ) 
            {
            	// Records rule 13's outcome at its start index while backtracking.
            	Memoize(input, 13, source_StartIndex); 
            }
        }
        return retval;
    }

    // $ANTLR start "includeClause"
    // C:\\Repository\\Online\\DaldaVia\\Main\\DaldaVia.Data.QueryLanguage\\QueryLanguageParser.g:332:1: includeClause : ( allIncludeClause ( conditionalIncludeClause )* | mixedIncludeClause ( mixedIncludeClause )* );
    [GrammarRule("includeClause")]
    private QueryLanguageParser.includeClause_return includeClause()
    {
    	// includeClause chooses between two forms by looking four tokens ahead. When the fourth
    	// token is MULT, one allIncludeClause comes first and any number of
    	// conditionalIncludeClause may follow. Otherwise one or more mixedIncludeClause are
    	// parsed. No rewrite is applied, so the sub-rule trees are attached side by side under a
    	// nil root.
    	QueryLanguageParser.includeClause_return retval = new QueryLanguageParser.includeClause_return();
    	retval.Start = input.LT(1);
    	int includeClause_StartIndex = input.Index;
    	object root_0 = null;

    	QueryLanguageParser.allIncludeClause_return allIncludeClause29 = default(QueryLanguageParser.allIncludeClause_return);
    	QueryLanguageParser.conditionalIncludeClause_return conditionalIncludeClause30 = default(QueryLanguageParser.conditionalIncludeClause_return);
    	QueryLanguageParser.mixedIncludeClause_return mixedIncludeClause31 = default(QueryLanguageParser.mixedIncludeClause_return);
    	QueryLanguageParser.mixedIncludeClause_return mixedIncludeClause32 = default(QueryLanguageParser.mixedIncludeClause_return);


    	try 
    	{
    	    if ( (state.backtracking > 0) && AlreadyParsedRule(input, 14) ) 
    	    {
    	    	return retval; 
    	    }
    		// C:\\Repository\\Online\\DaldaVia\\Main\\DaldaVia.Data.QueryLanguage\\QueryLanguageParser.g:332:16: ( allIncludeClause ( conditionalIncludeClause )* | mixedIncludeClause ( mixedIncludeClause )* )
    		int alt26 = 2;
    		try 
    		{
    		    // Tokens 1 to 3 must be DOT, INCLUDE and LEFTROUNDBR in that order, and token 4
    		    // selects the alternative. For example, DOT INCLUDE LEFTROUNDBR MULT picks
    		    // alternative 1. DOT INCLUDE LEFTROUNDBR IDENTIFIER, or the same prefix followed
    		    // by UNSIGNED_INT, picks alternative 2.
    		    int LA26_0 = input.LA(1);

    		    if ( (LA26_0 == DOT) )
    		    {
    		        int LA26_1 = input.LA(2);

    		        if ( (LA26_1 == INCLUDE) )
    		        {
    		            int LA26_2 = input.LA(3);

    		            if ( (LA26_2 == LEFTROUNDBR) )
    		            {
    		                int LA26_3 = input.LA(4);

    		                if ( (LA26_3 == MULT) )
    		                {
    		                    alt26 = 1;
    		                }
    		                else if ( (LA26_3 == 9 || (LA26_3 >= DATELITERAL && LA26_3 <= DATETIMELITERAL) || LA26_3 == 33 || LA26_3 == IDENTIFIER || LA26_3 == 68 || LA26_3 == 77 || LA26_3 == 86 || LA26_3 == 98 || LA26_3 == 101 || (LA26_3 >= UNSIGNED_FLOAT && LA26_3 <= UNSIGNED_INT)) )
    		                {
    		                    // This fourth-token set is exactly the union of the two sets
    		                    // mixedIncludeClause tests at the same position. Anything accepted
    		                    // here is therefore routed there.
    		                    alt26 = 2;
    		                }
    		                else 
    		                {
    		                    // Each failing branch of the lookahead either sets state.failed
    		                    // and returns (while backtracking) or throws a
    		                    // NoViableAltException. The exception is tagged with decision 25
    		                    // and the state, 0 to 3, at which the expected prefix broke.
    		                    if ( state.backtracking > 0 ) {state.failed = true; return retval;}
    		                    NoViableAltException nvae_d26s3 =
    		                        new NoViableAltException("", 25, 3, input);

    		                    throw nvae_d26s3;
    		                }
    		            }
    		            else 
    		            {
    		                if ( state.backtracking > 0 ) {state.failed = true; return retval;}
    		                NoViableAltException nvae_d26s2 =
    		                    new NoViableAltException("", 25, 2, input);

    		                throw nvae_d26s2;
    		            }
    		        }
    		        else 
    		        {
    		            if ( state.backtracking > 0 ) {state.failed = true; return retval;}
    		            NoViableAltException nvae_d26s1 =
    		                new NoViableAltException("", 25, 1, input);

    		            throw nvae_d26s1;
    		        }
    		    }
    		    else 
    		    {
    		        // Reached when the first token is not DOT at all; the rule needs a DOT to
    		        // begin.
    		        if ( state.backtracking > 0 ) {state.failed = true; return retval;}
    		        NoViableAltException nvae_d26s0 =
    		            new NoViableAltException("", 25, 0, input);

    		        throw nvae_d26s0;
    		    }
    		}
    		finally 
    		{
    		}
    		switch (alt26) 
    		{
    		    case 1 :
    		        // C:\\Repository\\Online\\DaldaVia\\Main\\DaldaVia.Data.QueryLanguage\\QueryLanguageParser.g:332:19: allIncludeClause ( conditionalIncludeClause )*
    		        {
    		        	// root_0 starts as a nil node and receives each sub-rule tree directly as
    		        	// a child, forming a flat list of clauses.
    		        	root_0 = (object)adaptor.Nil();

    		        	PushFollow(Follow._allIncludeClause_in_includeClause1847);
    		        	allIncludeClause29 = allIncludeClause();
    		        	PopFollow();
    		        	if (state.failed) return retval;
    		        	if ( state.backtracking == 0 ) adaptor.AddChild(root_0, allIncludeClause29.Tree);
    		        	// C:\\Repository\\Online\\DaldaVia\\Main\\DaldaVia.Data.QueryLanguage\\QueryLanguageParser.g:332:36: ( conditionalIncludeClause )*
    		        	do 
    		        	{
    		        	    int alt24 = 2;
    		        	    try 
    		        	    {
    		        	    	int LA24_0 = input.LA(1);

    		        	    	// The loop takes another conditionalIncludeClause whenever the
    		        	    	// next token is DOT, using one token of lookahead only. A DOT is
    		        	    	// handed to conditionalIncludeClause even if the tokens after it
    		        	    	// do not match that form.
    		        	    	if ( (LA24_0 == DOT) )
    		        	    	{
    		        	    	    alt24 = 1;
    		        	    	}


    		        	    }
    		        		finally 	
    		        		{
    		        		}
    		        		if (alt24 != 1)
    		        		{
    		        		    break;
    		        		}
    		        		// C:\\Repository\\Online\\DaldaVia\\Main\\DaldaVia.Data.QueryLanguage\\QueryLanguageParser.g:332:39: conditionalIncludeClause
    		        		{
    		        		    PushFollow(Follow._conditionalIncludeClause_in_includeClause1851);
    		        		    conditionalIncludeClause30 = conditionalIncludeClause();
    		        		    PopFollow();
    		        		    if (state.failed) return retval;
    		        		    if ( state.backtracking == 0 ) adaptor.AddChild(root_0, conditionalIncludeClause30.Tree);

    		        		}
    		        	} while (true);


    		        }
    		        break;
    		    case 2 :
    		        // C:\\Repository\\Online\\DaldaVia\\Main\\DaldaVia.Data.QueryLanguage\\QueryLanguageParser.g:333:19: mixedIncludeClause ( mixedIncludeClause )*
    		        {
    		        	// Alternative 2 has no MULT form, so every clause, the first included,
    		        	// goes through mixedIncludeClause.
    		        	root_0 = (object)adaptor.Nil();

    		        	PushFollow(Follow._mixedIncludeClause_in_includeClause1860);
    		        	mixedIncludeClause31 = mixedIncludeClause();
    		        	PopFollow();
    		        	if (state.failed) return retval;
    		        	if ( state.backtracking == 0 ) adaptor.AddChild(root_0, mixedIncludeClause31.Tree);
    		        	// C:\\Repository\\Online\\DaldaVia\\Main\\DaldaVia.Data.QueryLanguage\\QueryLanguageParser.g:333:38: ( mixedIncludeClause )*
    		        	do 
    		        	{
    		        	    int alt25 = 2;
    		        	    try 
    		        	    {
    		        	    	int LA25_0 = input.LA(1);

    		        	    	// Same single-DOT lookahead as in alternative 1 decides whether
    		        	    	// another mixed clause follows.
    		        	    	if ( (LA25_0 == DOT) )
    		        	    	{
    		        	    	    alt25 = 1;
    		        	    	}


    		        	    }
    		        		finally 	
    		        		{
    		        		}
    		        		if (alt25 != 1)
    		        		{
    		        		    break;
    		        		}
    		        		// C:\\Repository\\Online\\DaldaVia\\Main\\DaldaVia.Data.QueryLanguage\\QueryLanguageParser.g:333:39: mixedIncludeClause
    		        		{
    		        		    PushFollow(Follow._mixedIncludeClause_in_includeClause1864);
    		        		    mixedIncludeClause32 = mixedIncludeClause();
    		        		    PopFollow();
    		        		    if (state.failed) return retval;
    		        		    if ( state.backtracking == 0 ) adaptor.AddChild(root_0, mixedIncludeClause32.Tree);

    		        		}
    		        	} while (true);


    		        }
    		        break;

    		}
    		// Stop is the last token consumed by the final sub-rule.
    		retval.Stop = input.LT(-1);

    		if ( (state.backtracking==0) )
    		{	retval.Tree = (object)adaptor.RulePostProcessing(root_0);
    			adaptor.SetTokenBoundaries(retval.Tree, retval.Start, retval.Stop);}
        }
        catch (RecognitionException re) 
    	{
    	    
    	    throw new AntlrSyntaxException(Properties.Resource.QueryLanguage_RecognitionException, re, input.ToString(), re.Line, re.Index, string.Format(Properties.Resource.QueryLanguage_RecognitionExceptionFriendly, (re.UnexpectedType != -1 ? tokenNames[re.UnexpectedType] : "unknown"), (re.Token.Type != -1 ? tokenNames[re.Token.Type] : "unknown"), re.Line, ((CommonToken)re.Token).StartIndex != -1 ? ((CommonToken)re.Token).StartIndex.ToString() : "unknown", ((CommonToken)re.Token).StopIndex != -1 ? ((CommonToken)re.Token).StopIndex.ToString() : "unknown", re.Token.Text), GetRuleInvocationStack(new System.Diagnostics.StackTrace(re)), re.Token.ToString());

    	}
    	finally 
    	{
            if ( state.backtracking > 0 ) 
            {
            	// Records rule 14's outcome at its start index while backtracking.
            	Memoize(input, 14, includeClause_StartIndex); 
            }
        }
        return retval;
    }

    // $ANTLR start "mixedIncludeClause"
    // C:\\Repository\\Online\\DaldaVia\\Main\\DaldaVia.Data.QueryLanguage\\QueryLanguageParser.g:338:1: mixedIncludeClause : ( commonIncludeClause | conditionalIncludeClause );
    [GrammarRule("mixedIncludeClause")]
    private QueryLanguageParser.mixedIncludeClause_return mixedIncludeClause()
    {
    	// mixedIncludeClause picks one of two clause forms using the same four-token prefix test
    	// as includeClause. If the fourth token is IDENTIFIER it parses a
    	// conditionalIncludeClause. If it is a date or number literal type, or one of the token
    	// types given here by number, it parses a commonIncludeClause. MULT or anything else is
    	// rejected, so the MULT form is reachable only through includeClause's first alternative.
    	QueryLanguageParser.mixedIncludeClause_return retval = new QueryLanguageParser.mixedIncludeClause_return();
    	retval.Start = input.LT(1);
    	int mixedIncludeClause_StartIndex = input.Index;
    	object root_0 = null;

    	QueryLanguageParser.commonIncludeClause_return commonIncludeClause33 = default(QueryLanguageParser.commonIncludeClause_return);
    	QueryLanguageParser.conditionalIncludeClause_return conditionalIncludeClause34 = default(QueryLanguageParser.conditionalIncludeClause_return);


    	try 
    	{
    	    if ( (state.backtracking > 0) && AlreadyParsedRule(input, 15) ) 
    	    {
    	    	return retval; 
    	    }
    		// C:\\Repository\\Online\\DaldaVia\\Main\\DaldaVia.Data.QueryLanguage\\QueryLanguageParser.g:338:19: ( commonIncludeClause | conditionalIncludeClause )
    		int alt27 = 2;
    		try 
    		{
    		    int LA27_0 = input.LA(1);

    		    if ( (LA27_0 == DOT) )
    		    {
    		        int LA27_1 = input.LA(2);

    		        if ( (LA27_1 == INCLUDE) )
    		        {
    		            int LA27_2 = input.LA(3);

    		            if ( (LA27_2 == LEFTROUNDBR) )
    		            {
    		                int LA27_3 = input.LA(4);

    		                // Example: DOT INCLUDE LEFTROUNDBR DATELITERAL selects
    		                // commonIncludeClause, while the same prefix with IDENTIFIER in fourth
    		                // place selects conditionalIncludeClause.
    		                if ( (LA27_3 == 9 || (LA27_3 >= DATELITERAL && LA27_3 <= DATETIMELITERAL) || LA27_3 == 33 || LA27_3 == 68 || LA27_3 == 77 || LA27_3 == 86 || LA27_3 == 98 || LA27_3 == 101 || (LA27_3 >= UNSIGNED_FLOAT && LA27_3 <= UNSIGNED_INT)) )
    		                {
    		                    alt27 = 1;
    		                }
    		                else if ( (LA27_3 == IDENTIFIER) )
    		                {
    		                    alt27 = 2;
    		                }
    		                else 
    		                {
    		                    // Failures here report decision 26, with states 0 to 3 marking
    		                    // which lookahead position broke the prefix.
    		                    if ( state.backtracking > 0 ) {state.failed = true; return retval;}
    		                    NoViableAltException nvae_d27s3 =
    		                        new NoViableAltException("", 26, 3, input);

    		                    throw nvae_d27s3;
    		                }
    		            }
    		            else 
    		            {
    		                if ( state.backtracking > 0 ) {state.failed = true; return retval;}
    		                NoViableAltException nvae_d27s2 =
    		                    new NoViableAltException("", 26, 2, input);

    		                throw nvae_d27s2;
    		            }
    		        }
    		        else 
    		        {
    		            if ( state.backtracking > 0 ) {state.failed = true; return retval;}
    		            NoViableAltException nvae_d27s1 =
    		                new NoViableAltException("", 26, 1, input);

    		            throw nvae_d27s1;
    		        }
    		    }
    		    else 
    		    {
    		        if ( state.backtracking > 0 ) {state.failed = true; return retval;}
    		        NoViableAltException nvae_d27s0 =
    		            new NoViableAltException("", 26, 0, input);

    		        throw nvae_d27s0;
    		    }
    		}
    		finally 
    		{
    		}
    		switch (alt27) 
    		{
    		    case 1 :
    		        // C:\\Repository\\Online\\DaldaVia\\Main\\DaldaVia.Data.QueryLanguage\\QueryLanguageParser.g:338:21: commonIncludeClause
    		        {
    		        	// Whichever form is chosen, its tree is the single child of a nil root,
    		        	// which RulePostProcessing then reduces to that child.
    		        	root_0 = (object)adaptor.Nil();

    		        	PushFollow(Follow._commonIncludeClause_in_mixedIncludeClause1877);
    		        	commonIncludeClause33 = commonIncludeClause();
    		        	PopFollow();
    		        	if (state.failed) return retval;
    		        	if ( state.backtracking == 0 ) adaptor.AddChild(root_0, commonIncludeClause33.Tree);

    		        }
    		        break;
    		    case 2 :
    		        // C:\\Repository\\Online\\DaldaVia\\Main\\DaldaVia.Data.QueryLanguage\\QueryLanguageParser.g:338:44: conditionalIncludeClause
    		        {
    		        	root_0 = (object)adaptor.Nil();

    		        	PushFollow(Follow._conditionalIncludeClause_in_mixedIncludeClause1883);
    		        	conditionalIncludeClause34 = conditionalIncludeClause();
    		        	PopFollow();
    		        	if (state.failed) return retval;
    		        	if ( state.backtracking == 0 ) adaptor.AddChild(root_0, conditionalIncludeClause34.Tree);

    		        }
    		        break;

    		}
    		// Stop is the last token consumed by the chosen sub-rule.
    		retval.Stop = input.LT(-1);

    		if ( (state.backtracking==0) )
    		{	retval.Tree = (object)adaptor.RulePostProcessing(root_0);
    			adaptor.SetTokenBoundaries(retval.Tree, retval.Start, retval.Stop);}
        }
        catch (RecognitionException re) 
    	{
    	    
    	    throw new AntlrSyntaxException(Properties.Resource.QueryLanguage_RecognitionException, re, input.ToString(), re.Line, re.Index, string.Format(Properties.Resource.QueryLanguage_RecognitionExceptionFriendly, (re.UnexpectedType != -1 ? tokenNames[re.UnexpectedType] : "unknown"), (re.Token.Type != -1 ? tokenNames[re.Token.Type] : "unknown"), re.Line, ((CommonToken)re.Token).StartIndex != -1 ? ((CommonToken)re.Token).StartIndex.ToString() : "unknown", ((CommonToken)re.Token).StopIndex != -1 ? ((CommonToken)re.Token).StopIndex.ToString() : "unknown", re.Token.Text), GetRuleInvocationStack(new System.Diagnostics.StackTrace(re)), re.Token.ToString());

    	}
    	finally 
    	{
            if ( state.backtracking > 0 ) 
            {
            	// Records rule 15's outcome at its start index while backtracking, so
            	// includeClause's repeated calls at the same position can reuse it.
            	Memoize(input, 15, mixedIncludeClause_StartIndex); 
            }
        }
        return retval;
    }

} // End partial class

} // End namespace
