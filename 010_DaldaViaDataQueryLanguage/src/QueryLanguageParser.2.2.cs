/*
 * Parses the FROM and SELECT parts of the query language into ANTLR 3 syntax trees, as three rule
 * methods of the partial QueryLanguageParser. All three read tokens from the shared input stream
 * and build nodes through the shared tree adaptor. Each rule checks its memo entry when
 * speculating, chooses an alternative by lookahead, and matches tokens and sub-rules while
 * collecting them into rewrite streams; it builds the rewritten tree only when not backtracking.
 * Any RecognitionException, a NoViableAltException from an alternative choice included, is
 * rethrown as an AntlrSyntaxException with a readable message. While backtracking, each rule
 * memoizes its outcome under its own rule index (3, 4 or 5).
 */
using System;
using Antlr.Runtime.Tree;
using Antlr.Runtime;

using DaldaVia.Data.QueryLanguage.Properties;

using ConditionalAttribute = System.Diagnostics.ConditionalAttribute;
using DebuggerNonUserCodeAttribute = System.Diagnostics.DebuggerNonUserCodeAttribute;
using TargetInvocationException = System.Reflection.TargetInvocationException;
using MethodInfo = System.Reflection.MethodInfo;
using BindingFlags = System.Reflection.BindingFlags;

namespace  DaldaVia.Data.QueryLanguage 
{
	/// <summary>
	/// QueryLanguageParser implements parsing routines of Antlr 3
	/// using C# as implementation language.
	/// </summary>
	public partial class QueryLanguageParser : Parser
	{
		#region Rules
		// $ANTLR start "fromClause"
		// QueryLanguage.g:84:1: fromClause : ( FROM IDENTIFIER IN source -> ^( FROM IDENTIFIER source ) | FROM IDENTIFIER IN DEAD LEFTROUNDBR source RIGHTROUNDBR -> ^( FROM IDENTIFIER DEAD source ) );
		[GrammarRule("fromClause")]
		private QueryLanguageParser.fromClause_return fromClause()
		{
			// The return scope carries the start token, stop token and finished tree back to the
			// caller; Start is the first unconsumed token, taken before anything is matched.
			QueryLanguageParser.fromClause_return retval = new QueryLanguageParser.fromClause_return();
			retval.Start = input.LT(1);
			// The token index at entry is the key under which the finally block memoizes this
			// attempt when backtracking.
			int fromClause_StartIndex = input.Index;
			object root_0 = null;

			IToken FROM1 = null;
			IToken IDENTIFIER2 = null;
			IToken IN3 = null;
			IToken FROM5 = null;
			IToken IDENTIFIER6 = null;
			IToken IN7 = null;
			IToken DEAD8 = null;
			IToken LEFTROUNDBR9 = null;
			IToken RIGHTROUNDBR10 = null;
			QueryLanguageParser.source_return source4 = default(QueryLanguageParser.source_return);
			QueryLanguageParser.source_return source11 = default(QueryLanguageParser.source_return);

			// Rewrite streams gather matched tokens and sub-trees in match order; the rewrite step
			// later pulls them out in that order to assemble the tree, so nothing is added to them
			// while speculating.
			RewriteRuleTokenStream stream_FROM = new RewriteRuleTokenStream(adaptor,"token FROM");
			RewriteRuleTokenStream stream_IDENTIFIER = new RewriteRuleTokenStream(adaptor,"token IDENTIFIER");
			RewriteRuleTokenStream stream_IN = new RewriteRuleTokenStream(adaptor,"token IN");
			RewriteRuleTokenStream stream_DEAD = new RewriteRuleTokenStream(adaptor,"token DEAD");
			RewriteRuleTokenStream stream_LEFTROUNDBR = new RewriteRuleTokenStream(adaptor,"token LEFTROUNDBR");
			RewriteRuleTokenStream stream_RIGHTROUNDBR = new RewriteRuleTokenStream(adaptor,"token RIGHTROUNDBR");
			RewriteRuleSubtreeStream stream_source = new RewriteRuleSubtreeStream(adaptor,"rule source");
		try 
    	{
    	    // When speculating, a previous attempt of rule 3 at this same input index is reused: a
    	    // recorded success skips ahead, a recorded failure sets state.failed, and the rule
    	    // returns at once without building a tree.
    	    if ( (state.backtracking > 0) && AlreadyParsedRule(input, 3) ) 
    	    {
    	    	return retval; 
    	    }
			// QueryLanguage.g:85:5: ( FROM IDENTIFIER IN source -> ^( FROM IDENTIFIER source ) | FROM IDENTIFIER IN DEAD LEFTROUNDBR source RIGHTROUNDBR -> ^( FROM IDENTIFIER DEAD source ) )
			int alt2=2;
			try 
			{
				// Both alternatives begin FROM IDENTIFIER IN, so the choice needs four tokens of
				// lookahead; only the fourth token tells them apart.
				int LA2_0 = input.LA(1);

				if ( (LA2_0 == FROM) )
				{
					int LA2_1 = input.LA(2);

					if ( (LA2_1 == IDENTIFIER) )
					{
						int LA2_2 = input.LA(3);

						if ( (LA2_2 == IN) )
						{
							int LA2_3 = input.LA(4);

							// Example: "from c in dead(items)" gives LA(4) == DEAD and selects the
							// parenthesized second alternative, while "from c in items" gives
							// LA(4) == IDENTIFIER and selects the first.
							if ( (LA2_3 == DEAD) )
							{
								alt2 = 2;
							}
							else if ( (LA2_3 == IDENTIFIER) )
							{
								alt2 = 1;
							}
							else
							{
								// Under backtracking a mismatch is reported by setting
								// state.failed and returning, so the speculating caller can try
								// something else; otherwise the NoViableAltException names
								// decision 11 and state 3, the number of lookahead tokens that
								// matched before the choice failed.
								if ( state.backtracking > 0 ) { state.failed = true; return retval; }
								NoViableAltException nvae = new NoViableAltException("", 11, 3, input);
								throw nvae;
							}
						}
						else
						{
							// The third token was not IN; handled as above and recorded at state
							// 2.
							if ( state.backtracking > 0 ) { state.failed = true; return retval; }
							NoViableAltException nvae = new NoViableAltException("", 11, 2, input);
							throw nvae;
						}
					}
					else
					{
						// The token after FROM was not an identifier; recorded at state 1.
						if ( state.backtracking > 0 ) { state.failed = true; return retval; }
						NoViableAltException nvae = new NoViableAltException("", 11, 1, input);
						throw nvae;
					}
				}
				else
				{
					// The rule was entered without FROM as the next token; recorded at state 0.
					if ( state.backtracking > 0 ) { state.failed = true; return retval; }
					NoViableAltException nvae = new NoViableAltException("", 11, 0, input);
					throw nvae;
				}
			}
			finally 
			{
			}
			switch (alt2) 
			{
            case 1:
				// QueryLanguage.g:86:6: FROM IDENTIFIER IN source
				{
					// Match consumes the expected token; on a mismatch while backtracking it sets
					// state.failed instead of throwing, so each match is followed by a failed
					// check that abandons the rule.
					FROM1=(IToken)Match(input,FROM,Follow._FROM_in_fromClause1011); 
					if ( state.failed ) return retval;
					if ( state.backtracking == 0 ) stream_FROM.Add(FROM1);

					IDENTIFIER2=(IToken)Match(input,IDENTIFIER,Follow._IDENTIFIER_in_fromClause1013); 
					if ( state.failed ) return retval;
					if ( state.backtracking == 0 ) stream_IDENTIFIER.Add(IDENTIFIER2);

					IN3=(IToken)Match(input,IN,Follow._IN_in_fromClause1015); 
					if ( state.failed ) return retval;
					if ( state.backtracking == 0 ) stream_IN.Add(IN3);

					// The follow set is pushed around the sub-rule call so error recovery inside
					// source knows which tokens may come next; each PushFollow is paired with a
					// PopFollow.
					PushFollow(Follow._source_in_fromClause1017);
					source4 = source();
					PopFollow();
					if ( state.failed ) return retval;
					if ( state.backtracking == 0 ) stream_source.Add(source4.Tree);

					// AST REWRITE
					// elements:          IDENTIFIER, source, FROM
					// token labels:      
					// rule labels:       retval
					// token list labels: 
					// rule list labels:  
					// wildcard labels: 
					if ( state.backtracking == 0 )
					{
					retval.Tree = root_0;
					RewriteRuleSubtreeStream stream_retval = new RewriteRuleSubtreeStream(adaptor, "rule retval", retval!=null ? retval.Tree : null);

					// The nil root acts as a list holder for the rule's result, and BecomeRoot
					// makes the FROM token the root of the new subtree.
					root_0 = adaptor.Nil();
					// 87:5: -> ^( FROM IDENTIFIER source )
					{
						// QueryLanguage.g:87:8: ^( FROM IDENTIFIER source )
						{
						object root_1 = adaptor.Nil();
						root_1 = adaptor.BecomeRoot(stream_FROM.NextNode(), root_1);

						// The result is ^(FROM variable source): the IN token is matched but left
						// out of the tree. For "from c in items", FROM gets the children c and the
						// source subtree.
						adaptor.AddChild(root_1, stream_IDENTIFIER.NextNode());
						adaptor.AddChild(root_1, stream_source.NextTree());

						adaptor.AddChild(root_0, root_1);
						}

					}

					retval.Tree = root_0;}
				}
				break;
			case 2:
				// QueryLanguage.g:88:6: FROM IDENTIFIER IN DEAD LEFTROUNDBR source RIGHTROUNDBR
				{
					// The second alternative wraps the source in parentheses after DEAD; the
					// parentheses and IN are dropped from the tree while DEAD is kept as a marker
					// child.
					FROM5=(IToken)Match(input,FROM,Follow._FROM_in_fromClause1058); 
					if ( state.failed ) return retval;
					if ( state.backtracking == 0 ) stream_FROM.Add(FROM5);

					IDENTIFIER6=(IToken)Match(input,IDENTIFIER,Follow._IDENTIFIER_in_fromClause1060); 
					if ( state.failed ) return retval;
					if ( state.backtracking == 0 ) stream_IDENTIFIER.Add(IDENTIFIER6);

					IN7=(IToken)Match(input,IN,Follow._IN_in_fromClause1062); 
					if ( state.failed ) return retval;
					if ( state.backtracking == 0 ) stream_IN.Add(IN7);

					DEAD8=(IToken)Match(input,DEAD,Follow._DEAD_in_fromClause1064); 
					if ( state.failed ) return retval;
					if ( state.backtracking == 0 ) stream_DEAD.Add(DEAD8);

					LEFTROUNDBR9=(IToken)Match(input,LEFTROUNDBR,Follow._LEFTROUNDBR_in_fromClause1066); 
					if ( state.failed ) return retval;
					if ( state.backtracking == 0 ) stream_LEFTROUNDBR.Add(LEFTROUNDBR9);

					PushFollow(Follow._source_in_fromClause1068);
					source11 = source();
					PopFollow();
					if ( state.failed ) return retval;
					if ( state.backtracking == 0 ) stream_source.Add(source11.Tree);
					RIGHTROUNDBR10=(IToken)Match(input,RIGHTROUNDBR,Follow._RIGHTROUNDBR_in_fromClause1070); 
					if ( state.failed ) return retval;
					if ( state.backtracking == 0 ) stream_RIGHTROUNDBR.Add(RIGHTROUNDBR10);

					// AST REWRITE
					// elements:          FROM, IDENTIFIER, source, DEAD
					// token labels:      
					// rule labels:       retval
					// token list labels: 
					// rule list labels:  
					// wildcard labels: 
					if ( state.backtracking == 0 )
					{
					retval.Tree = root_0;
					RewriteRuleSubtreeStream stream_retval = new RewriteRuleSubtreeStream(adaptor, "rule retval", retval!=null ? retval.Tree : null);

					root_0 = adaptor.Nil();
					// 89:5: -> ^( FROM IDENTIFIER DEAD source )
					{
						// QueryLanguage.g:89:8: ^( FROM IDENTIFIER DEAD source )
						{
						object root_1 = adaptor.Nil();
						root_1 = adaptor.BecomeRoot(stream_FROM.NextNode(), root_1);

						adaptor.AddChild(root_1, stream_IDENTIFIER.NextNode());
						// For "from c in dead(items)" the tree is ^(FROM c DEAD source), so
						// consumers can tell this form from the first by the extra child between
						// the identifier and the source.
						adaptor.AddChild(root_1, stream_DEAD.NextNode());
						adaptor.AddChild(root_1, stream_source.NextTree());

						adaptor.AddChild(root_0, root_1);
						}

					}

					retval.Tree = root_0;}
				}
				break;

			}
			// Stop is the last consumed token, which together with Start gives the token range
			// this rule covered.
			retval.Stop = input.LT(-1);

		    if ( state.backtracking == 0 )
		    {
				// RulePostProcessing turns a nil root holding a single child into that child, and
				// SetTokenBoundaries records the covered token span on the resulting node.
				retval.Tree = adaptor.RulePostProcessing(root_0);
				adaptor.SetTokenBoundaries(retval.Tree, retval.Start, retval.Stop);
			}
        }
		catch (RecognitionException rex)
		{
		    // The error is wrapped with the input text, line and index plus a friendly message;
		    // token type names come from tokenNames with EOF shown as "unknown", start and stop
		    // character indexes of -1 also become "unknown", and the rule invocation stack is
		    // recovered from the exception's stack trace.
		    throw new AntlrSyntaxException(
		        Resource.QueryLanguage_RecognitionException,
		        rex,
		        input.ToString(),
		       rex.Line,
		        rex.Index,
		        string.Format(
		            Resource.QueryLanguage_RecognitionExceptionFriendly,
		            rex.UnexpectedType != EOF ? QueryLanguageParser.tokenNames[rex.UnexpectedType] : "unknown",
		            rex.Token.Type != EOF ? QueryLanguageParser.tokenNames[rex.Token.Type] : "unknown",
		            rex.Line,
		            ((Antlr.Runtime.CommonToken)(rex.Token)).StartIndex != -1 ? ((Antlr.Runtime.CommonToken)(rex.Token)).StartIndex.ToString(): "unknown",
		            ((Antlr.Runtime.CommonToken)(rex.Token)).StopIndex != -1 ? ((Antlr.Runtime.CommonToken)(rex.Token)).StopIndex.ToString(): "unknown",  
		            rex.Token.Text),
		        BaseRecognizer.GetRuleInvocationStack(new System.Diagnostics.StackTrace(rex)),
		        rex.Token.ToString()
		        );
		}
		finally 	
    	{
            // Memoizing only while speculating lets AlreadyParsedRule short-circuit a repeat
            // attempt at the same index; being in finally, it also records attempts that returned
            // early with state.failed.
            if ( state.backtracking > 0 ) 
            {
            	Memoize(input, 3, fromClause_StartIndex); 
            }
        }
        return retval;
    }
	// $ANTLR end "fromClause"
	// $ANTLR start "nestedFromClause"
	// QueryLanguage.g:93:1: nestedFromClause : FROM IDENTIFIER IN IDENTIFIER ( DOT IDENTIFIER )* -> ^( FROM IDENTIFIER ^( CORRELATION IDENTIFIER ( IDENTIFIER )* ) ) ;
	[GrammarRule("nestedFromClause")]
	private QueryLanguageParser.nestedFromClause_return nestedFromClause()
	{
		// The return scope carries start and stop tokens and the rewritten FROM subtree for this
		// nested form.
		QueryLanguageParser.nestedFromClause_return retval = new QueryLanguageParser.nestedFromClause_return();
		retval.Start = input.LT(1);
		int nestedFromClause_StartIndex = input.Index;
		object root_0 = null;

		IToken FROM12 = null;
		IToken IDENTIFIER13 = null;
		IToken IN14 = null;
		IToken IDENTIFIER15 = null;
		IToken DOT16 = null;
		IToken IDENTIFIER17 = null;

		RewriteRuleTokenStream stream_FROM = new RewriteRuleTokenStream(adaptor,"token FROM");
		RewriteRuleTokenStream stream_IDENTIFIER = new RewriteRuleTokenStream(adaptor,"token IDENTIFIER");
		RewriteRuleTokenStream stream_IN = new RewriteRuleTokenStream(adaptor,"token IN");
		RewriteRuleTokenStream stream_DOT = new RewriteRuleTokenStream(adaptor,"token DOT");

		try 
    	{
    	    // Same memo check as fromClause, keyed by rule index 4.
    	    if ( (state.backtracking > 0) && AlreadyParsedRule(input, 4) ) 
    	    {
    	    	return retval; 
    	    }
			// QueryLanguage.g:94:5: ( FROM IDENTIFIER IN IDENTIFIER ( DOT IDENTIFIER )* -> ^( FROM IDENTIFIER ^( CORRELATION IDENTIFIER ( IDENTIFIER )* ) ) )
			// QueryLanguage.g:95:6: FROM IDENTIFIER IN IDENTIFIER ( DOT IDENTIFIER )*
			{
				// There is a single alternative, so no prediction is needed: the input must begin
				// FROM IDENTIFIER IN IDENTIFIER, optionally followed by a dotted path.
				FROM12=(IToken)Match(input,FROM,Follow._FROM_in_nestedFromClause1113); 
				if ( state.failed ) return retval;
				if ( state.backtracking == 0 ) stream_FROM.Add(FROM12);

				IDENTIFIER13=(IToken)Match(input,IDENTIFIER,Follow._IDENTIFIER_in_nestedFromClause1115); 
				if ( state.failed ) return retval;
				if ( state.backtracking == 0 ) stream_IDENTIFIER.Add(IDENTIFIER13);

				IN14=(IToken)Match(input,IN,Follow._IN_in_nestedFromClause1117); 
				if ( state.failed ) return retval;
				if ( state.backtracking == 0 ) stream_IN.Add(IN14);

				// Both identifiers go into the same stream; the rewrite relies on that order, with
				// the range variable first and the path head second.
				IDENTIFIER15=(IToken)Match(input,IDENTIFIER,Follow._IDENTIFIER_in_nestedFromClause1119); 
				if ( state.failed ) return retval;
				if ( state.backtracking == 0 ) stream_IDENTIFIER.Add(IDENTIFIER15);

				// QueryLanguage.g:95:36: ( DOT IDENTIFIER )*
				while (true)
				{
				    // The loop continues only while the next token is DOT; any other token, end of
				    // input included, ends the path, so a path of one identifier is accepted.
				    int alt3=2;
				    try 
				    {
				        int LA3_0 = input.LA(1);

				        if ( (LA3_0 == DOT) )
				        {
				            alt3 = 1;
				        }


				    }
					finally 
					{
				    }
				    if ( alt3 != 1 )
				    {
				        break;
				    }

				    // QueryLanguage.g:95:37: DOT IDENTIFIER
				    {
				        // Each DOT must be followed by an identifier; a trailing dot fails at the
				        // next match.
				        DOT16=(IToken)Match(input,DOT,Follow._DOT_in_nestedFromClause1122); 
				        if ( state.failed ) return retval; 
				        if ( (state.backtracking == 0) ) stream_DOT.Add(DOT16);

				        IDENTIFIER17=(IToken)Match(input,IDENTIFIER,Follow._IDENTIFIER_in_nestedFromClause1123); 
				        if ( state.failed ) return retval; 
				        if ( (state.backtracking == 0) ) stream_IDENTIFIER.Add(IDENTIFIER17);


				    }
				}



				// AST REWRITE
				// elements:          FROM, IDENTIFIER, IDENTIFIER
				// token labels:      
				// rule labels:       retval
				// token list labels: 
				// rule list labels:  
				// wildcard labels: 
				if ( state.backtracking == 0 )
				{
				retval.Tree = root_0;
				RewriteRuleSubtreeStream stream_retval = new RewriteRuleSubtreeStream(adaptor, "rule retval", retval!=null ? retval.Tree : null);

				root_0 = adaptor.Nil();
				// 96:5: -> ^( FROM IDENTIFIER ^( CORRELATION IDENTIFIER ( IDENTIFIER )* ) )
				{
					// QueryLanguage.g:96:8: ^( FROM IDENTIFIER ^( CORRELATION IDENTIFIER ( IDENTIFIER )* ) )
					{
					// Builds ^(FROM var ^(CORRELATION head rest...)). For "from o in
					// c.Orders.Lines" the stream holds o, c, Orders, Lines: o becomes FROM's first
					// child and CORRELATION gets c, Orders and Lines, while the DOT tokens are
					// dropped.
					object root_1 = adaptor.Nil();
					root_1 = adaptor.BecomeRoot(stream_FROM.NextNode(), root_1);

					adaptor.AddChild(root_1, stream_IDENTIFIER.NextNode());
					// QueryLanguage.g:97:11: ^( CORRELATION IDENTIFIER ( IDENTIFIER )* )
					{
					object root_2 = adaptor.Nil();
					// The CORRELATION node is created from a token type rather than taken from the
					// input, so it has no source position of its own.
					root_2 = adaptor.BecomeRoot((object)adaptor.Create(CORRELATION, "CORRELATION"), root_2);

					adaptor.AddChild(root_2, stream_IDENTIFIER.NextNode());
					// QueryLanguage.g:97:36: ( IDENTIFIER )*
					while ( stream_IDENTIFIER.HasNext )
					{
						adaptor.AddChild(root_2, stream_IDENTIFIER.NextNode());

					}
					// The stream is rewound after the repeated element, as the rewrite machinery
					// expects for a (...)* element.
					stream_IDENTIFIER.Reset();

					adaptor.AddChild(root_1, root_2);
					}

					adaptor.AddChild(root_0, root_1);
					}

				}

				retval.Tree = root_0;}
			}

			retval.Stop = input.LT(-1);

		    if ( state.backtracking == 0 )
		    {
				retval.Tree = adaptor.RulePostProcessing(root_0);
				adaptor.SetTokenBoundaries(retval.Tree, retval.Start, retval.Stop);
			}
        }
		catch (RecognitionException rex)
		{
		    throw new AntlrSyntaxException(
		        Resource.QueryLanguage_RecognitionException,
		        rex,
		        input.ToString(),
		        rex.Line,
		        rex.Index,
		        string.Format(
		            Resource.QueryLanguage_RecognitionExceptionFriendly,
		            rex.UnexpectedType != EOF ? QueryLanguageParser.tokenNames[rex.UnexpectedType] : "unknown",
		            rex.Token.Type != EOF ? QueryLanguageParser.tokenNames[rex.Token.Type] : "unknown",
		            rex.Line,
		            ((Antlr.Runtime.CommonToken)(rex.Token)).StartIndex != -1 ? ((Antlr.Runtime.CommonToken)(rex.Token)).StartIndex.ToString(): "unknown",
		            ((Antlr.Runtime.CommonToken)(rex.Token)).StopIndex != -1 ? ((Antlr.Runtime.CommonToken)(rex.Token)).StopIndex.ToString(): "unknown",  
		            rex.Token.Text),
		        BaseRecognizer.GetRuleInvocationStack(new System.Diagnostics.StackTrace(rex)),
		        rex.Token.ToString()
		        );
		}
		finally 	
    	{
            if ( state.backtracking > 0 ) 
            {
            	// Records the outcome of rule 4 at its start index when speculating.
            	Memoize(input, 4, nestedFromClause_StartIndex); 
            }
        }
        return retval;

    }
	// $ANTLR end "nestedFromClause"
	// $ANTLR start "selectClause"
	// QueryLanguage.g:100:1: selectClause : ( SELECT ( topClause )? IDENTIFIER EOF -> ^( SELECT IDENTIFIER ( topClause )? ) | SELECT ( topClause )? selectListLiteral EOF -> ^( SELECT selectListLiteral ( topClause )? ) | SELECT ( topClause )? IDENTIFIER withClause EOF -> ^( SELECT IDENTIFIER withClause ( topClause )? ) );
	[GrammarRule("selectClause")]
	private QueryLanguageParser.selectClause_return selectClause()
	{
		// The return scope carries the SELECT subtree; every alternative ends by matching EOF, so
		// this rule consumes the rest of the input.
		QueryLanguageParser.selectClause_return retval = new QueryLanguageParser.selectClause_return();
		retval.Start = input.LT(1);
		int selectClause_StartIndex = input.Index;
		object root_0 = null;

		IToken SELECT18 = null;
		IToken IDENTIFIER20 = null;
		IToken EOF21 = null;
		IToken SELECT22 = null;
		IToken EOF24 = null;
		IToken SELECT25 = null;
		IToken IDENTIFIER27 = null;
		IToken EOF29 = null;
		QueryLanguageParser.topClause_return topClause19 = default(QueryLanguageParser.topClause_return);
		QueryLanguageParser.topClause_return topClause23 = default(QueryLanguageParser.topClause_return);
		QueryLanguageParser.selectListLiteral_return selectListLiteral26 = default(QueryLanguageParser.selectListLiteral_return);
		QueryLanguageParser.topClause_return topClause28 = default(QueryLanguageParser.topClause_return);
		QueryLanguageParser.withClause_return withClause30 = default(QueryLanguageParser.withClause_return);

		RewriteRuleTokenStream stream_SELECT = new RewriteRuleTokenStream(adaptor,"token SELECT");
		RewriteRuleTokenStream stream_IDENTIFIER = new RewriteRuleTokenStream(adaptor,"token IDENTIFIER");
		RewriteRuleTokenStream stream_EOF = new RewriteRuleTokenStream(adaptor,"token EOF");
		RewriteRuleSubtreeStream stream_topClause = new RewriteRuleSubtreeStream(adaptor,"rule topClause");
		RewriteRuleSubtreeStream stream_selectListLiteral = new RewriteRuleSubtreeStream(adaptor,"rule selectListLiteral");
		RewriteRuleSubtreeStream stream_withClause = new RewriteRuleSubtreeStream(adaptor,"rule withClause");
		try 
    	{
    	    // Memo check for rule index 5.
    	    if ( (state.backtracking > 0) && AlreadyParsedRule(input, 5) ) 
    	    {
    	    	return retval; 
    	    }
			// QueryLanguage.g:101:5: ( SELECT ( topClause )? IDENTIFIER EOF -> ^( SELECT IDENTIFIER ( topClause )? ) | SELECT ( topClause )? selectListLiteral EOF -> ^( SELECT selectListLiteral ( topClause )? ) | SELECT ( topClause )? IDENTIFIER withClause EOF -> ^( SELECT IDENTIFIER withClause ( topClause )? ) )
			int alt7=3;
			try 
			{
				// The three alternatives share SELECT, an optional topClause and, in two of them,
				// an IDENTIFIER, so the prediction is delegated to dfa16, which returns 1, 2 or 3;
				// a NoViableAltException it throws is rethrown unchanged and converted by the
				// outer catch.
				alt7 = dfa16.Predict(input);
			}
			catch (NoViableAltException) 
			{
				throw;
			}
			switch (alt7) 
			{
            case 1:
				// QueryLanguage.g:102:6: SELECT ( topClause )? IDENTIFIER EOF
				{
					// Alternative 1 is SELECT, an optional top part and a single name, then end of
					// input.
					SELECT18=(IToken)Match(input,SELECT,Follow._SELECT_in_selectClause1174); 
					if ( state.failed ) return retval;
					if ( state.backtracking == 0 ) stream_SELECT.Add(SELECT18);

					// QueryLanguage.g:102:13: ( topClause )?
					int alt4=2;
					try 
					{
					    // topClause is entered only when the token after SELECT is Top; otherwise
					    // the optional part is skipped and stream_topClause stays empty.
					    int LA4_0 = input.LA(1);

					    if ( (LA4_0 == Top) )
					    {
					        alt4 = 1;
					    }
					}
					finally 
					{
					}
					switch (alt4) 
					{
					    case 1 :
					        // QueryLanguage.g:0:0: topClause
					        {
					            PushFollow(Follow._topClause_in_selectClause1176);
					            topClause19 = topClause();
					            PopFollow();
					            if ( state.failed ) return retval;
					            if ( state.backtracking == 0 ) stream_topClause.Add(topClause19.Tree);

					        }
					        break;

					}


					IDENTIFIER20=(IToken)Match(input,IDENTIFIER,Follow._IDENTIFIER_in_selectClause1179); 
					if ( state.failed ) return retval;
					if ( state.backtracking == 0 ) stream_IDENTIFIER.Add(IDENTIFIER20);

					// Requiring EOF makes the select clause the last thing in the input; any
					// trailing token fails this match, and the EOF token is not placed in the
					// tree.
					EOF21=(IToken)Match(input,EOF,Follow._EOF_in_selectClause1181); 
					if ( state.failed ) return retval;
					if ( state.backtracking == 0 ) stream_EOF.Add(EOF21);


					// AST REWRITE
					// elements:          topClause, SELECT, IDENTIFIER
					// token labels:      
					// rule labels:       retval
					// token list labels: 
					// rule list labels:  
					// wildcard labels: 
					if ( state.backtracking == 0 )
					{
					retval.Tree = root_0;
					RewriteRuleSubtreeStream stream_retval = new RewriteRuleSubtreeStream(adaptor, "rule retval", retval!=null ? retval.Tree : null);

					root_0 = adaptor.Nil();
					// 103:5: -> ^( SELECT IDENTIFIER ( topClause )? )
					{
						// QueryLanguage.g:103:8: ^( SELECT IDENTIFIER ( topClause )? )
						{
						object root_1 = adaptor.Nil();
						root_1 = adaptor.BecomeRoot(stream_SELECT.NextNode(), root_1);

						// The tree is ^(SELECT name topClause?), with the top subtree placed after
						// the name even though it is written before it. A select with a top part
						// and name x gives SELECT with children x and then the topClause subtree.
						adaptor.AddChild(root_1, stream_IDENTIFIER.NextNode());
						// QueryLanguage.g:103:29: ( topClause )?
						if ( stream_topClause.HasNext )
						{
							adaptor.AddChild(root_1, stream_topClause.NextTree());

						}
						// Rewinding after the optional element keeps the stream in the state the
						// rewrite machinery expects.
						stream_topClause.Reset();

						adaptor.AddChild(root_0, root_1);
						}

					}

					retval.Tree = root_0;}
				}
				break;
			case 2:
				// QueryLanguage.g:104:6: SELECT ( topClause )? selectListLiteral EOF
				{
					// Alternative 2 replaces the single name with a select list literal parsed by
					// its own rule.
					SELECT22=(IToken)Match(input,SELECT,Follow._SELECT_in_selectClause1222); 
					if ( state.failed ) return retval;
					if ( state.backtracking == 0 ) stream_SELECT.Add(SELECT22);

					// QueryLanguage.g:104:13: ( topClause )?
					int alt5=2;
					try 
					{
					    int LA5_0 = input.LA(1);

					    if ( (LA5_0 == Top) )
					    {
					        alt5 = 1;
					    }
					}
					finally 
					{
					}
					switch (alt5) 
					{
					    case 1 :
					        // QueryLanguage.g:0:0: topClause
					        {
					            PushFollow(Follow._topClause_in_selectClause1224);
					            topClause23 = topClause();
					            PopFollow();
					            if ( state.failed ) return retval;
					            if ( state.backtracking == 0 ) stream_topClause.Add(topClause23.Tree);

					        }
					        break;

					}


					PushFollow(Follow._selectListLiteral_in_selectClause1227);
					selectListLiteral26 = selectListLiteral();
					PopFollow();
					if ( state.failed ) return retval;
					if ( state.backtracking == 0 ) stream_selectListLiteral.Add(selectListLiteral26.Tree);
					EOF24=(IToken)Match(input,EOF,Follow._EOF_in_selectClause1229); 
					if ( state.failed ) return retval;
					if ( state.backtracking == 0 ) stream_EOF.Add(EOF24);

					// AST REWRITE
					// elements:          SELECT, selectListLiteral, topClause
					// token labels:      
					// rule labels:       retval
					// token list labels: 
					// rule list labels:  
					// wildcard labels: 
					if ( state.backtracking == 0 )
					{
					retval.Tree = root_0;
					RewriteRuleSubtreeStream stream_retval = new RewriteRuleSubtreeStream(adaptor, "rule retval", retval!=null ? retval.Tree : null);

					root_0 = adaptor.Nil();
					// 105:5: -> ^( SELECT selectListLiteral ( topClause )? )
					{
						// QueryLanguage.g:105:8: ^( SELECT selectListLiteral ( topClause )? )
						{
						object root_1 = adaptor.Nil();
						root_1 = adaptor.BecomeRoot(stream_SELECT.NextNode(), root_1);

						// The tree is ^(SELECT list topClause?), again with the top part moved to
						// the end.
						adaptor.AddChild(root_1, stream_selectListLiteral.NextTree());
						// QueryLanguage.g:105:35: ( topClause )?
						if ( stream_topClause.HasNext )
						{
							adaptor.AddChild(root_1, stream_topClause.NextTree());

						}
						stream_topClause.Reset();

						adaptor.AddChild(root_0, root_1);
						}

					}

					retval.Tree = root_0;}
				}
				break;
			case 3:
				// QueryLanguage.g:106:6: SELECT ( topClause )? IDENTIFIER withClause EOF
				{
					// Alternative 3 follows the name with a withClause before end of input.
					SELECT25=(IToken)Match(input,SELECT,Follow._SELECT_in_selectClause1268); 
					if ( state.failed ) return retval;
					if ( state.backtracking == 0 ) stream_SELECT.Add(SELECT25);

					// QueryLanguage.g:106:13: ( topClause )?
					int alt6=2;
					try 
					{
					    int LA6_0 = input.LA(1);

					    if ( (LA6_0 == Top) )
					    {
					        alt6 = 1;
					    }
					}
					finally 
					{
					}
					switch (alt6) 
					{
					    case 1 :
					        // QueryLanguage.g:0:0: topClause
					        {
					            PushFollow(Follow._topClause_in_selectClause1270);
					            topClause28 = topClause();
					            PopFollow();
					            if ( state.failed ) return retval;
					            if ( state.backtracking == 0 ) stream_topClause.Add(topClause28.Tree);

					        }
					        break;

					}


					IDENTIFIER27=(IToken)Match(input,IDENTIFIER,Follow._IDENTIFIER_in_selectClause1273); 
					if ( state.failed ) return retval;
					if ( state.backtracking == 0 ) stream_IDENTIFIER.Add(IDENTIFIER27);

					PushFollow(Follow._withClause_in_selectClause1275);
					withClause30 = withClause();
					PopFollow();
					if ( state.failed ) return retval;
					if ( state.backtracking == 0 ) stream_withClause.Add(withClause30.Tree);
					EOF29=(IToken)Match(input,EOF,Follow._EOF_in_selectClause1277); 
					if ( state.failed ) return retval;
					if ( state.backtracking == 0 ) stream_EOF.Add(EOF29);

					// AST REWRITE
					// elements:          SELECT, topClause, IDENTIFIER, withClause
					// token labels:      
					// rule labels:       retval
					// token list labels: 
					// rule list labels:  
					// wildcard labels: 
					if ( state.backtracking == 0 )
					{
					retval.Tree = root_0;
					RewriteRuleSubtreeStream stream_retval = new RewriteRuleSubtreeStream(adaptor, "rule retval", retval!=null ? retval.Tree : null);

					root_0 = adaptor.Nil();
					// 107:5: -> ^( SELECT IDENTIFIER withClause ( topClause )? )
					{
						// QueryLanguage.g:107:8: ^( SELECT IDENTIFIER withClause ( topClause )? )
						{
						object root_1 = adaptor.Nil();
						root_1 = adaptor.BecomeRoot(stream_SELECT.NextNode(), root_1);

						// The children come in the order name, with-clause subtree, then the
						// optional top subtree.
						adaptor.AddChild(root_1, stream_IDENTIFIER.NextNode());
						adaptor.AddChild(root_1, stream_withClause.NextTree());
						// QueryLanguage.g:107:39: ( topClause )?
						if ( stream_topClause.HasNext )
						{
							adaptor.AddChild(root_1, stream_topClause.NextTree());

						}
						stream_topClause.Reset();

						adaptor.AddChild(root_0, root_1);
						}

					}

					retval.Tree = root_0;}
				}
				break;

			}
			// Records the last consumed token, which for a successful parse is the EOF token.
			retval.Stop = input.LT(-1);

		    if ( state.backtracking == 0 )
		    {
				retval.Tree = adaptor.RulePostProcessing(root_0);
				adaptor.SetTokenBoundaries(retval.Tree, retval.Start, retval.Stop);
			}
        }
		catch (RecognitionException rex)
		{
		    // Same conversion as in the other rules, including the prediction failure from dfa16.
		    throw new AntlrSyntaxException(
		        Resource.QueryLanguage_RecognitionException,
		        rex, 
		        input.ToString(),
		        rex.Line, 
		        rex.Index,
				string.Format(
		            Resource.QueryLanguage_RecognitionExceptionFriendly,
		            rex.UnexpectedType != EOF ? QueryLanguageParser.tokenNames[rex.UnexpectedType] : "unknown",
		            rex.Token.Type != EOF ? QueryLanguageParser.tokenNames[rex.Token.Type] : "unknown",
		            rex.Line,
		            ((Antlr.Runtime.CommonToken)(rex.Token)).StartIndex != -1 ? ((Antlr.Runtime.CommonToken)(rex.Token)).StartIndex.ToString(): "unknown",
		            ((Antlr.Runtime.CommonToken)(rex.Token)).StopIndex != -1 ? ((Antlr.Runtime.CommonToken)(rex.Token)).StopIndex.ToString(): "unknown",  
		            rex.Token.Text), 
		        BaseRecognizer.GetRuleInvocationStack(new System.Diagnostics.StackTrace(rex)),
		        rex.Token.ToString()
		        );
		}
		finally 	
    	{
            if ( state.backtracking > 0 ) 
            {
            	// Records the outcome of rule 5 at its start index when speculating.
            	Memoize(input, 5, selectClause_StartIndex); 
            }
        }
        return retval;
    }
	// $ANTLR end "selectClause"
		#endregion Rules
	}

}
