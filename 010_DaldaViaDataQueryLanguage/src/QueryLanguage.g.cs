using System;
using System.Text.RegularExpressions;
using Antlr.Runtime.Tree;
using Antlr.Runtime;
using DaldaVia.Data.QueryLanguage.Properties;
using ITokenStream = Antlr.Runtime.ITokenStream;
using BitSet = Antlr.Runtime.BitSet;

#pragma warning disable 219
#pragma warning disable 168
namespace DaldaVia.Data.QueryLanguage{
using System;


using DaldaVia.Data.QueryLanguage;
using DaldaVia.Data.QueryLanguage.Properties;

public partial class QueryLanguageParser : Parser
{
    // $ANTLR start "allIncludeClause"
    // allIncludeClause : DOT INCLUDE LEFTROUNDBR MULT RIGHTROUNDBR -> ^( INCLUDEALL ) ;
    [GrammarRule("allIncludeClause")]
    private QueryLanguageParser.allIncludeClause_return allIncludeClause()
    {
    	allIncludeClause_return retval = new allIncludeClause_return();
    	retval.Start = input.LT(1);
    	int allIncludeClause_StartIndex = input.Index;
    	object root_0 = null;

    	IToken DOT83 = null;
    	IToken INCLUDE84 = null;
    	IToken LEFTROUNDBR85 = null;
    	IToken MULT86 = null;
    	IToken RIGHTROUNDBR87 = null;

    	RewriteRuleTokenStream stream_DOT = new RewriteRuleTokenStream(adaptor,"token DOT");
    	RewriteRuleTokenStream stream_INCLUDE = new RewriteRuleTokenStream(adaptor,"token INCLUDE");
    	RewriteRuleTokenStream stream_LEFTROUNDBR = new RewriteRuleTokenStream(adaptor,"token LEFTROUNDBR");
    	RewriteRuleTokenStream stream_MULT = new RewriteRuleTokenStream(adaptor,"token MULT");
    	RewriteRuleTokenStream stream_RIGHTROUNDBR = new RewriteRuleTokenStream(adaptor,"token RIGHTROUNDBR");

    	try 
    	{
    	    if ( state.backtracking > 0 && AlreadyParsedRule(input, 16) ) 
    	    {
    	    	return retval; 
    	    }
    		// DOT INCLUDE LEFTROUNDBR MULT RIGHTROUNDBR
    		{
    			DOT83=(IToken)Match(input,DOT,Follow._DOT_in_allIncludeClause1895); if (state.failed) return retval; 
    			if ( (state.backtracking==0) ) stream_DOT.Add(DOT83);

    			INCLUDE84=(IToken)Match(input,INCLUDE,Follow._INCLUDE_in_allIncludeClause1897); if (state.failed) return retval; 
    			if ( (state.backtracking==0) ) stream_INCLUDE.Add(INCLUDE84);

    			LEFTROUNDBR85=(IToken)Match(input,LEFTROUNDBR,Follow._LEFTROUNDBR_in_allIncludeClause1899); if (state.failed) return retval; 
    			if ( (state.backtracking==0) ) stream_LEFTROUNDBR.Add(LEFTROUNDBR85);

    			MULT86=(IToken)Match(input,MULT,Follow._MULT_in_allIncludeClause1901); if (state.failed) return retval; 
    			if ( (state.backtracking==0) ) stream_MULT.Add(MULT86);

    			RIGHTROUNDBR87=(IToken)Match(input,RIGHTROUNDBR,Follow._RIGHTROUNDBR_in_allIncludeClause1903); if (state.failed) return retval; 
    			if ( (state.backtracking==0) ) stream_RIGHTROUNDBR.Add(RIGHTROUNDBR87);



    			// AST REWRITE
    			if ( state.backtracking == 0 ) 
    			{
    			retval.Tree = root_0;
    			RewriteRuleSubtreeStream stream_retval = new RewriteRuleSubtreeStream(adaptor, "rule retval", retval!=null ? retval.Tree : null);

    			root_0 = (object)adaptor.Nil();
    			// -> ^( INCLUDEALL )
    			{
    			    // ^( INCLUDEALL )
    			    {
    			    object root_1 = (object)adaptor.Nil();
    			    root_1 = (object)adaptor.BecomeRoot((object)
    			    adaptor.Create(INCLUDEALL, "INCLUDEALL")
    			    , root_1);

    			    adaptor.AddChild(root_0, root_1);
    			    }

    			}

    			retval.Tree = root_0;retval.Tree = root_0;}
    		}

    		retval.Stop = input.LT(-1);

    		if ( state.backtracking == 0 )
    		{	retval.Tree = (object)adaptor.RulePostProcessing(root_0);
    			adaptor.SetTokenBoundaries(retval.Tree, retval.Start, retval.Stop);
    		}
    	}
    	        catch (RecognitionException re)
    	{
    		throw new AntlrSyntaxException(
 Resource.QueryLanguage_RecognitionException,
 re,
 input.ToString(),
 re.Line,
 re.Index, 
 string.Format(
 Resource.QueryLanguage_RecognitionExceptionFriendly,
 (re.UnexpectedType !=  (int) CharStreamConstants.EndOfFile ? tokenNames[re.UnexpectedType] : "unknown"), 
 (re.Token.Type !=  (int) CharStreamConstants.EndOfFile ? tokenNames[re.Token.Type] : "unknown"), 
 re.Line,
 (re.Token as CommonToken).StartIndex != -1 ? (re.Token as CommonToken).StartIndex.ToString() : "unknown" , 
 (re.Token as CommonToken).StopIndex != -1 ? (re.Token as CommonToken).StopIndex.ToString() : "unknown",
 re.Token.Text) ,
 GetRuleInvocationStack(new System.Diagnostics.StackTrace(re)),
 re.Token.ToString()
 );
    	}
    	finally 
    	{
            if ( state.backtracking > 0 ) 
            {
                Memoize(input, 16, allIncludeClause_StartIndex); 
            }
    	}
    	return retval;
    }
    // $ANTLR end "allIncludeClause"
    // $ANTLR start "conditionalIncludeClause"
    // conditionalIncludeClause : DOT INCLUDE LEFTROUNDBR IDENTIFIER '=' IDENTIFIER '=' searchCondition ( '=' STRINGLITERAL )? RIGHTROUNDBR -> ^( INCLUDECONDITIONAL IDENTIFIER IDENTIFIER searchCondition ( STRINGLITERAL )? ) ;
    [GrammarRule("conditionalIncludeClause")]
    private QueryLanguageParser.conditionalIncludeClause_return conditionalIncludeClause()
    {
    	conditionalIncludeClause_return retval = new conditionalIncludeClause_return();
    	retval.Start = input.LT(1);
    	int conditionalIncludeClause_StartIndex = input.Index;
    	object root_0 = null;

    	IToken DOT88 = null;
    	IToken INCLUDE89 = null;
    	IToken LEFTROUNDBR90 = null;
    	IToken IDENTIFIER91 = null;
    	IToken char_literal92 = null;
    	IToken IDENTIFIER93 = null;
    	IToken char_literal94 = null;
    	IToken char_literal96 = null;
    	IToken STRINGLITERAL97 = null;
    	IToken RIGHTROUNDBR98 = null;
    	searchCondition_return searchCondition95 = default(searchCondition_return);


    	RewriteRuleTokenStream stream_DOT = new RewriteRuleTokenStream(adaptor,"token DOT");
    	RewriteRuleTokenStream stream_INCLUDE = new RewriteRuleTokenStream(adaptor,"token INCLUDE");
    	RewriteRuleTokenStream stream_LEFTROUNDBR = new RewriteRuleTokenStream(adaptor,"token LEFTROUNDBR");
    	RewriteRuleTokenStream stream_IDENTIFIER = new RewriteRuleTokenStream(adaptor,"token IDENTIFIER");
    	RewriteRuleTokenStream stream_110 = new RewriteRuleTokenStream(adaptor,"token 110");
    	RewriteRuleTokenStream stream_STRINGLITERAL = new RewriteRuleTokenStream(adaptor,"token STRINGLITERAL");
    	RewriteRuleTokenStream stream_RIGHTROUNDBR = new RewriteRuleTokenStream(adaptor,"token RIGHTROUNDBR");
    	RewriteRuleSubtreeStream stream_searchCondition = new RewriteRuleSubtreeStream(adaptor,"rule searchCondition");
    	try 
    	{
    	    if ( state.backtracking > 0 && AlreadyParsedRule(input, 18) ) 
    	    {
    	    	return retval; 
    	    }
    		// DOT INCLUDE LEFTROUNDBR IDENTIFIER '=' IDENTIFIER '=' searchCondition ( '=' STRINGLITERAL )? RIGHTROUNDBR
    		{
    			DOT88=(IToken)Match(input,DOT,Follow._DOT_in_conditionalIncludeClause1993); if (state.failed) return retval; 
    			if ( (state.backtracking==0) ) stream_DOT.Add(DOT88);

    			INCLUDE89=(IToken)Match(input,INCLUDE,Follow._INCLUDE_in_conditionalIncludeClause1995); if (state.failed) return retval; 
    			if ( (state.backtracking==0) ) stream_INCLUDE.Add(INCLUDE89);

    			LEFTROUNDBR90=(IToken)Match(input,LEFTROUNDBR,Follow._LEFTROUNDBR_in_conditionalIncludeClause1997); if (state.failed) return retval; 
    			if ( (state.backtracking==0) ) stream_LEFTROUNDBR.Add(LEFTROUNDBR90);

    			IDENTIFIER91=(IToken)Match(input,IDENTIFIER,Follow._IDENTIFIER_in_conditionalIncludeClause2000); if (state.failed) return retval; 
    			if ( (state.backtracking==0) ) stream_IDENTIFIER.Add(IDENTIFIER91);

    			char_literal92=(IToken)Match(input,110,Follow._110_in_conditionalIncludeClause2002); if (state.failed) return retval; 
    			if ( (state.backtracking==0) ) stream_110.Add(char_literal92);

    			IDENTIFIER93=(IToken)Match(input,IDENTIFIER,Follow._IDENTIFIER_in_conditionalIncludeClause2004); if (state.failed) return retval; 
    			if ( (state.backtracking==0) ) stream_IDENTIFIER.Add(IDENTIFIER93);

    			char_literal94=(IToken)Match(input,110,Follow._110_in_conditionalIncludeClause2006); if (state.failed) return retval; 
    			if ( (state.backtracking==0) ) stream_110.Add(char_literal94);

    			PushFollow(Follow._searchCondition_in_conditionalIncludeClause2008);
    			searchCondition95 = searchCondition();
    			state._fsp--;
    			if (state.failed) return retval;
    			if ( (state.backtracking==0) ) stream_searchCondition.Add(searchCondition95.Tree);
    			// ( '=' STRINGLITERAL )?
    			int alt31 = 2;
    			{
    				int LA31_0 = input.LA(1);

    				if ( (LA31_0 == 110) )
    				{
    				    alt31 = 1;
    				}
    			}
    			switch (alt31) 
    			{
    			    case 1:
    			        // '=' STRINGLITERAL
    			        {
    			        	char_literal96=(IToken)Match(input,110,Follow._110_in_conditionalIncludeClause2011); if (state.failed) return retval; 
    			        	if ( (state.backtracking==0) ) stream_110.Add(char_literal96);

    			        	STRINGLITERAL97=(IToken)Match(input,STRINGLITERAL,Follow._STRINGLITERAL_in_conditionalIncludeClause2013); if (state.failed) return retval; 
    			        	if ( (state.backtracking==0) ) stream_STRINGLITERAL.Add(STRINGLITERAL97);


    			        }
    			        break;

    			}



    			RIGHTROUNDBR98=(IToken)Match(input,RIGHTROUNDBR,Follow._RIGHTROUNDBR_in_conditionalIncludeClause2018); if (state.failed) return retval; 
    			if ( (state.backtracking==0) ) stream_RIGHTROUNDBR.Add(RIGHTROUNDBR98);



    			// AST REWRITE
    			// elements:         IDENTIFIER, IDENTIFIER, searchCondition, STRINGLITERAL
    			if ( state.backtracking == 0 ) 
    			{
    			retval.Tree = root_0;
    			RewriteRuleSubtreeStream stream_retval = new RewriteRuleSubtreeStream(adaptor, "rule retval", retval!=null ? retval.Tree : null);

    			root_0 = (object)adaptor.Nil();
    			// -> ^( INCLUDECONDITIONAL IDENTIFIER IDENTIFIER searchCondition ( STRINGLITERAL )? )
    			{
    			    // ^( INCLUDECONDITIONAL IDENTIFIER IDENTIFIER searchCondition ( STRINGLITERAL )? )
    			    {
    			    object root_1 = (object)adaptor.Nil();
    			    root_1 = (object)adaptor.BecomeRoot((object)
    			    adaptor.Create(INCLUDECONDITIONAL, "INCLUDECONDITIONAL")
    			    , root_1);

    			    adaptor.AddChild(root_1, 
    			    stream_IDENTIFIER.NextNode()
    			    );
    			    adaptor.AddChild(root_1, 
    			    stream_IDENTIFIER.NextNode()
    			    );
    			    adaptor.AddChild(root_1, stream_searchCondition.NextTree());
    			    // ( STRINGLITERAL )?
    			    if ( stream_STRINGLITERAL.HasNext )
    			    {
    			        adaptor.AddChild(root_1, 
    			        stream_STRINGLITERAL.NextNode()
    			        );

    			    }
    			    stream_STRINGLITERAL.Reset();

    			    adaptor.AddChild(root_0, root_1);
    			    }

    			}

    			retval.Tree = root_0;retval.Tree = root_0;}
    		}

    		retval.Stop = input.LT(-1);

    		if ( state.backtracking == 0 )
    		{	retval.Tree = (object)adaptor.RulePostProcessing(root_0);
    			adaptor.SetTokenBoundaries(retval.Tree, retval.Start, retval.Stop);
    		}
    	}
    	        catch (RecognitionException re)
    	{
    		throw new AntlrSyntaxException(
 Resource.QueryLanguage_RecognitionException,
 re,
 input.ToString(),
 re.Line,
 re.Index, 
 string.Format(
 Resource.QueryLanguage_RecognitionExceptionFriendly,
 (re.UnexpectedType !=  (int) CharStreamConstants.EndOfFile ? tokenNames[re.UnexpectedType] : "unknown"), 
 (re.Token.Type !=  (int) CharStreamConstants.EndOfFile ? tokenNames[re.Token.Type] : "unknown"), 
 re.Line,
 (re.Token as CommonToken).StartIndex != -1 ? (re.Token as CommonToken).StartIndex.ToString() : "unknown" , 
 (re.Token as CommonToken).StopIndex != -1 ? (re.Token as CommonToken).StopIndex.ToString() : "unknown",
 re.Token.Text) ,
 GetRuleInvocationStack(new System.Diagnostics.StackTrace(re)),
 re.Token.ToString()
 );
    	}
    	finally 
    	{
            if ( state.backtracking > 0 ) 
            {
                Memoize(input, 18, conditionalIncludeClause_StartIndex); 
            }
    	}
    	return retval;
    }
    // $ANTLR end "conditionalIncludeClause"
    // $ANTLR start "commonIncludeClause"
    // commonIncludeClause : DOT INCLUDE LEFTROUNDBR literal RIGHTROUNDBR -> ^( INCLUDE ( literal )+ ) ;
    [GrammarRule("commonIncludeClause")]
    private QueryLanguageParser.commonIncludeClause_return commonIncludeClause()
    {
    	commonIncludeClause_return retval = new commonIncludeClause_return();
    	retval.Start = input.LT(1);
    	int commonIncludeClause_StartIndex = input.Index;
    	object root_0 = null;

    	IToken DOT99 = null;
    	IToken INCLUDE100 = null;
    	IToken LEFTROUNDBR101 = null;
    	IToken RIGHTROUNDBR105 = null;
    	literal_return literal102 = default(literal_return);


    	RewriteRuleTokenStream stream_DOT = new RewriteRuleTokenStream(adaptor,"token DOT");
    	RewriteRuleTokenStream stream_INCLUDE = new RewriteRuleTokenStream(adaptor,"token INCLUDE");
    	RewriteRuleTokenStream stream_LEFTROUNDBR = new RewriteRuleTokenStream(adaptor,"token LEFTROUNDBR");
    	RewriteRuleTokenStream stream_RIGHTROUNDBR = new RewriteRuleTokenStream(adaptor,"token RIGHTROUNDBR");
    	RewriteRuleSubtreeStream stream_literal = new RewriteRuleSubtreeStream(adaptor,"rule literal");
    	try 
    	{
    	    if ( state.backtracking > 0 && AlreadyParsedRule(input, 17) ) 
    	    {
    	    	return retval; 
    	    }
    		// DOT INCLUDE LEFTROUNDBR literal RIGHTROUNDBR
    		{
    			DOT99=(IToken)Match(input,DOT,Follow._DOT_in_commonIncludeClause1943); if (state.failed) return retval; 
    			if ( (state.backtracking==0) ) stream_DOT.Add(DOT99);

    			INCLUDE100=(IToken)Match(input,INCLUDE,Follow._INCLUDE_in_commonIncludeClause1945); if (state.failed) return retval; 
    			if ( (state.backtracking==0) ) stream_INCLUDE.Add(INCLUDE100);

    			LEFTROUNDBR101=(IToken)Match(input,LEFTROUNDBR,Follow._LEFTROUNDBR_in_commonIncludeClause1947); if (state.failed) return retval; 
    			if ( (state.backtracking==0) ) stream_LEFTROUNDBR.Add(LEFTROUNDBR101);

    			PushFollow(Follow._literal_in_commonIncludeClause1949);
    			literal102 = literal();
    			state._fsp--;
    			if (state.failed) return retval;
    			if ( (state.backtracking==0) ) stream_literal.Add(literal102.Tree);



    			RIGHTROUNDBR105=(IToken)Match(input,RIGHTROUNDBR,Follow._RIGHTROUNDBR_in_commonIncludeClause1951); if (state.failed) return retval; 
    			if ( (state.backtracking==0) ) stream_RIGHTROUNDBR.Add(RIGHTROUNDBR105);



    			// AST REWRITE
    			// elements:         INCLUDE, literal
    			if ( state.backtracking == 0 ) 
    			{
    			retval.Tree = root_0;
    			RewriteRuleSubtreeStream stream_retval = new RewriteRuleSubtreeStream(adaptor, "rule retval", retval!=null ? retval.Tree : null);

    			root_0 = (object)adaptor.Nil();
    			// -> ^( INCLUDE ( literal )+ )
    			{
    			    // ^( INCLUDE ( literal )+ )
    			    {
    			    object root_1 = (object)adaptor.Nil();
    			    root_1 = (object)adaptor.BecomeRoot(
    			    stream_INCLUDE.NextNode()
    			    , root_1);

    			    if ( !(stream_literal.HasNext) )
    			    {
    			        throw new RewriteEarlyExitException();
    			    }
    			    while ( stream_literal.HasNext )
    			    {
    			        adaptor.AddChild(root_1, stream_literal.NextTree());

    			    }
    			    stream_literal.Reset();

    			    adaptor.AddChild(root_0, root_1);
    			    }

    			}

    			retval.Tree = root_0;retval.Tree = root_0;}
    		}

    		retval.Stop = input.LT(-1);

    		if ( state.backtracking == 0 )
    		{	retval.Tree = (object)adaptor.RulePostProcessing(root_0);
    			adaptor.SetTokenBoundaries(retval.Tree, retval.Start, retval.Stop);
    		}
    	}
    	        catch (RecognitionException re)
    	{
    		throw new AntlrSyntaxException(
 Resource.QueryLanguage_RecognitionException,
 re,
 input.ToString(),
 re.Line,
 re.Index, 
 string.Format(
 Resource.QueryLanguage_RecognitionExceptionFriendly,
 (re.UnexpectedType !=  (int) CharStreamConstants.EndOfFile ? tokenNames[re.UnexpectedType] : "unknown"), 
 (re.Token.Type !=  (int) CharStreamConstants.EndOfFile ? tokenNames[re.Token.Type] : "unknown"), 
 re.Line,
 (re.Token as CommonToken).StartIndex != -1 ? (re.Token as CommonToken).StartIndex.ToString() : "unknown" , 
 (re.Token as CommonToken).StopIndex != -1 ? (re.Token as CommonToken).StopIndex.ToString() : "unknown",
 re.Token.Text) ,
 GetRuleInvocationStack(new System.Diagnostics.StackTrace(re)),
 re.Token.ToString()
 );
    	}
    	finally 
    	{
            if ( state.backtracking > 0 ) 
            {
                Memoize(input, 17, commonIncludeClause_StartIndex); 
            }
    	}
    	return retval;
    }
    // $ANTLR end "commonIncludeClause"
    // $ANTLR start "searchCondition"
    // searchCondition : subSearchCondition ( logicalOperator subSearchCondition )* ;
    [GrammarRule("searchCondition")]
    private QueryLanguageParser.searchCondition_return searchCondition()
    {
    	searchCondition_return retval = new searchCondition_return();
    	retval.Start = input.LT(1);
    	int searchCondition_StartIndex = input.Index;
    	object root_0 = null;

    	subSearchCondition_return subSearchCondition106 = default(subSearchCondition_return);

    	logicalOperator_return logicalOperator107 = default(logicalOperator_return);

    	subSearchCondition_return subSearchCondition108 = default(subSearchCondition_return);



    	try 
    	{
    	    if ( state.backtracking > 0 && AlreadyParsedRule(input, 19) ) 
    	    {
    	    	return retval; 
    	    }
    		// subSearchCondition ( logicalOperator subSearchCondition )*
    		{
    			root_0 = (object)adaptor.Nil();

    			PushFollow(Follow._subSearchCondition_in_searchCondition2057);
    			subSearchCondition106 = subSearchCondition();
    			state._fsp--;
    			if (state.failed) return retval;
    			if ( state.backtracking == 0 ) adaptor.AddChild(root_0, subSearchCondition106.Tree);
    			// ( logicalOperator subSearchCondition )*
    			while (true) 
    			{
    			    int alt33 = 2;
    			    {
    			    	int LA33_0 = input.LA(1);

    			    	if ( (LA33_0 == 5 || LA33_0 == OR) )
    			    	{
    			    	    alt33 = 1;
    			    	}


    			    }
    			    if (alt33 != 1)
    			    {
    			        break;
    			    }
    			    // logicalOperator subSearchCondition
    			    {
    			    	PushFollow(Follow._logicalOperator_in_searchCondition2061);
    			    	logicalOperator107 = logicalOperator();
    			    	state._fsp--;
    			    	if (state.failed) return retval;
    			    	if ( state.backtracking == 0 ) root_0 = (object)adaptor.BecomeRoot(logicalOperator107.Tree, root_0);
    			    	PushFollow(Follow._subSearchCondition_in_searchCondition2064);
    			    	subSearchCondition108 = subSearchCondition();
    			    	state._fsp--;
    			    	if (state.failed) return retval;
    			    	if ( state.backtracking == 0 ) adaptor.AddChild(root_0, subSearchCondition108.Tree);

    			    }
    			}


    		}

    		retval.Stop = input.LT(-1);

    		if ( state.backtracking == 0 )
    		{	retval.Tree = (object)adaptor.RulePostProcessing(root_0);
    			adaptor.SetTokenBoundaries(retval.Tree, retval.Start, retval.Stop);
    		}
    	}
    	        catch (RecognitionException re)
    	{
    		throw new AntlrSyntaxException(
 Resource.QueryLanguage_RecognitionException,
 re,
 input.ToString(),
 re.Line,
 re.Index, 
 string.Format(
 Resource.QueryLanguage_RecognitionExceptionFriendly,
 (re.UnexpectedType !=  (int) CharStreamConstants.EndOfFile ? tokenNames[re.UnexpectedType] : "unknown"), 
 (re.Token.Type !=  (int) CharStreamConstants.EndOfFile ? tokenNames[re.Token.Type] : "unknown"), 
 re.Line,
 (re.Token as CommonToken).StartIndex != -1 ? (re.Token as CommonToken).StartIndex.ToString() : "unknown" , 
 (re.Token as CommonToken).StopIndex != -1 ? (re.Token as CommonToken).StopIndex.ToString() : "unknown",
 re.Token.Text) ,
 GetRuleInvocationStack(new System.Diagnostics.StackTrace(re)),
 re.Token.ToString()
 );
    	}
    	finally 
    	{
            if ( state.backtracking > 0 ) 
            {
                Memoize(input, 19, searchCondition_StartIndex); 
            }
    	}
    	return retval;
    }
    // $ANTLR end "searchCondition"
    // $ANTLR start "subSearchCondition"
    // subSearchCondition : ( equalityExpression | LEFTROUNDBR searchCondition RIGHTROUNDBR );
    [GrammarRule("subSearchCondition")]
    private QueryLanguageParser.subSearchCondition_return subSearchCondition()
    {
    	subSearchCondition_return retval = new subSearchCondition_return();
    	retval.Start = input.LT(1);
    	int subSearchCondition_StartIndex = input.Index;
    	object root_0 = null;

    	IToken LEFTROUNDBR111 = null;
    	IToken RIGHTROUNDBR113 = null;
    	equalityExpression_return equalityExpression109 = default(equalityExpression_return);

    	searchCondition_return searchCondition112 = default(searchCondition_return);



    	try 
    	{
    	    if ( state.backtracking > 0 && AlreadyParsedRule(input, 20) ) 
    	    {
    	    	return retval; 
    	    }
    		// ( equalityExpression | LEFTROUNDBR searchCondition RIGHTROUNDBR )
    		int alt34 = 2;
    		try 
    		{
    		    alt34 = dfa29.Predict(input);
    		}
    		catch (NoViableAltException nvae) 
    		{
    		    throw;
    		}
    		switch (alt34) 
    		{
    		    case 1:
    		        // equalityExpression
    		        {
    		        	root_0 = (object)adaptor.Nil();

    		        	PushFollow(Follow._equalityExpression_in_subSearchCondition2077);
    		        	equalityExpression109 = equalityExpression();
    		        	state._fsp--;
    		        	if (state.failed) return retval;
    		        	if ( state.backtracking == 0 ) adaptor.AddChild(root_0, equalityExpression109.Tree);

    		        }
    		        break;
    		    case 2:
    		        // LEFTROUNDBR searchCondition RIGHTROUNDBR
    		        {
    		        	root_0 = (object)adaptor.Nil();

    		        	LEFTROUNDBR111=(IToken)Match(input,LEFTROUNDBR,Follow._LEFTROUNDBR_in_subSearchCondition2083); if (state.failed) return retval;
    		        	PushFollow(Follow._searchCondition_in_subSearchCondition2086);
    		        	searchCondition112 = searchCondition();
    		        	state._fsp--;
    		        	if (state.failed) return retval;
    		        	if ( state.backtracking == 0 ) adaptor.AddChild(root_0, searchCondition112.Tree);
    		        	RIGHTROUNDBR113=(IToken)Match(input,RIGHTROUNDBR,Follow._RIGHTROUNDBR_in_subSearchCondition2088); if (state.failed) return retval;

    		        }
    		        break;

    		}
    		retval.Stop = input.LT(-1);

    		if ( state.backtracking == 0 )
    		{	retval.Tree = (object)adaptor.RulePostProcessing(root_0);
    			adaptor.SetTokenBoundaries(retval.Tree, retval.Start, retval.Stop);
    		}
    	}
    	        catch (RecognitionException re)
    	{
    		throw new AntlrSyntaxException(
 Resource.QueryLanguage_RecognitionException,
 re,
 input.ToString(),
 re.Line,
 re.Index, 
 string.Format(
 Resource.QueryLanguage_RecognitionExceptionFriendly,
 (re.UnexpectedType !=  (int) CharStreamConstants.EndOfFile ? tokenNames[re.UnexpectedType] : "unknown"), 
 (re.Token.Type !=  (int) CharStreamConstants.EndOfFile ? tokenNames[re.Token.Type] : "unknown"), 
 re.Line,
 (re.Token as CommonToken).StartIndex != -1 ? (re.Token as CommonToken).StartIndex.ToString() : "unknown" , 
 (re.Token as CommonToken).StopIndex != -1 ? (re.Token as CommonToken).StopIndex.ToString() : "unknown",
 re.Token.Text) ,
 GetRuleInvocationStack(new System.Diagnostics.StackTrace(re)),
 re.Token.ToString()
 );
    	}
    	finally 
    	{
            if ( state.backtracking > 0 ) 
            {
                Memoize(input, 20, subSearchCondition_StartIndex); 
            }
    	}
    	return retval;
    }
    // $ANTLR end "subSearchCondition"
}
}

#pragma warning restore 168
#pragma warning restore 219
