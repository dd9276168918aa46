/*
 * Parses a whole select query into a tree rooted at the SELECT token. It picks one of three shapes
 * by looking ahead up to seven tokens before consuming anything: an entity name alone, a list
 * literal, or an entity name followed by a with-clause, each optionally preceded by a row limit.
 * The chosen branch matches tokens and calls the topClause, selectListLiteral and withClause
 * rules, collecting their results in rewrite streams that are then assembled into one SELECT
 * subtree. Shared parser state controls behavior: while backtracking, failures set a flag and
 * return rather than throw, no tree is built, and the outcome is memoized per start position.
 * Recognition errors are rethrown as an AntlrSyntaxException with readable token names and
 * positions.
 */
using System;
using Antlr.Runtime.Tree;
using Antlr.Runtime;
using System.Diagnostics.CodeAnalysis;

#pragma warning disable 168, 219
#pragma warning disable 162


namespace DaldaVia.Data.QueryLanguage {
/// <summary>
/// Class that represents the parser for a select query. 
/// </summary>
public partial class QueryLanguageParser : Parser {
		/// <summary>
		/// Returns a scope whose Tree is the SELECT subtree, with Start and Stop spanning the
		/// consumed tokens; every branch must end on end of file, so the whole input belongs to
		/// this rule.
		/// </summary>
		[GrammarRule("selectClause")]
		private AstParserRuleReturnScope<object, IToken> selectClause()
		{
			
			AstParserRuleReturnScope<object, IToken> retval = new AstParserRuleReturnScope<object, IToken>();
			// Start is captured before any token is consumed so that the tree's token boundaries
			// include the SELECT keyword.
			retval.Start = (IToken)input.LT(1);
			// The start index keys the memo entry written in the finally block.
			int selectClause_StartIndex = input.Index;
			
			object root_0 = null;
			
			// Each branch has its own numbered token and subrule locals, so the three alternatives
			// never share matched values.
			IToken SELECT31 = null;
			IToken IDENTIFIER32 = null;
			IToken EOF36 = null;
			IToken SELECT37 = null;
			IToken EOF40 = null;
			IToken SELECT41 = null;
			IToken IDENTIFIER42 = null;
			IToken EOF45 = null;
			AstParserRuleReturnScope<object, IToken> topClause33 = null;
			AstParserRuleReturnScope<object, IToken> topClause38 = null;
			AstParserRuleReturnScope<object, IToken> selectListLiteral39 = null;
			AstParserRuleReturnScope<object, IToken> topClause43 = null;
			AstParserRuleReturnScope<object, IToken> withClause44 = null;
			
			// Rewrite streams collect matched tokens and subtrees during matching; the rewrite
			// later pulls from them in its own order, not source order.
			RewriteRuleTokenStream stream_SELECT = new RewriteRuleTokenStream(adaptor,"token SELECT");
			RewriteRuleTokenStream stream_IDENTIFIER = new RewriteRuleTokenStream(adaptor,"token IDENTIFIER");
			RewriteRuleTokenStream stream_EOF = new RewriteRuleTokenStream(adaptor,"token EOF");
			RewriteRuleSubtreeStream stream_topClause = new RewriteRuleSubtreeStream(adaptor,"rule topClause");
			RewriteRuleSubtreeStream stream_selectListLiteral = new RewriteRuleSubtreeStream(adaptor,"rule selectListLiteral");
			RewriteRuleSubtreeStream stream_withClause = new RewriteRuleSubtreeStream(adaptor,"rule withClause");
			try 
			{
				// While backtracking, the rule is skipped when its outcome at this input position
				// was already recorded under this rule's memo slot.
				if ( (state.backtracking > 0) && AlreadyParsedRule(input, 5) ) 
				{
					return retval; 
				}
				// alt8 picks the branch: 1 for an entity name, 2 for a list literal, 3 for an
				// entity name with a with-clause. All three start with SELECT and an optional
				// limit, so the choice must be made by peeking ahead before matching.
				int alt8 = 3;
				int LA8_1 = input.LA(1);
				
				if ( (LA8_1 == SELECT) )
				{
					int LA8_2 = input.LA(2);
					
					// The second token must be the entity name, the list-literal start, or Top;
					// any other token is a syntax error at this depth.
					switch ( LA8_2 )
					{
					case IDENTIFIER:
						{
						int LA8_6 = input.LA(3);
						
						// After SELECT IDENTIFIER only end of file or WITH may follow; for
						// example, SELECT IDENTIFIER WITH selects alt 3.
						if ( (LA8_6 == EOF) )
						{
							alt8 = 1;
						}
						else if ( (LA8_6 == WITH) )
						{
							alt8 = 3;
						}
						else 
						{
							// While backtracking, a mismatch only flags failure so the caller can
							// try another path; outside backtracking it throws, and the catch
							// below converts the exception.
							if (state.backtracking > 0) {state.failed = true; return retval;}
							NoViableAltException nvae_d8s6 =
								new NoViableAltException("", 16, 3, input, 3);
							throw nvae_d8s6;
						}
						}
						break;
					case NEWWITHLITERAL:
						{
						alt8 = 2;
						}
						break;
					// A row limit has two accepted forms, parenthesised Top ( n ) and bare Top n,
					// which shifts the position of the entity name by two tokens.
					case Top:
						{
						int LA8_8 = input.LA(3);
						
						if ( (LA8_8 == LEFTROUNDBR) )
						{
							int LA8_10 = input.LA(4);
							
							if ( (LA8_10 == UNSIGNED_INT) )
							{
								int LA8_11 = input.LA(5);
								
								if ( (LA8_11 == RIGHTROUNDBR) )
								{
									int LA8_13 = input.LA(6);
									
									if ( (LA8_13 == IDENTIFIER) )
									{
										int LA8_14 = input.LA(7);
										
										// Example: SELECT Top ( 10 ) IDENTIFIER WITH puts WITH at
										// the seventh lookahead, selecting alt 3.
										if ( (LA8_14 == EOF) )
										{
											alt8 = 1;
										}
										else if ( (LA8_14 == WITH) )
										{
											alt8 = 3;
										}
										else 
										{
											if (state.backtracking > 0) {state.failed = true; return retval;}
											NoViableAltException nvae_d8s14 =
												new NoViableAltException("", 16, 3, input, 7);
											throw nvae_d8s14;
										}
									}
									else if ( (LA8_13 == NEWWITHLITERAL) )
									{
										alt8 = 2;
									}
									else 
									{
										if (state.backtracking > 0) {state.failed = true; return retval;}
										NoViableAltException nvae_d8s13 =
											new NoViableAltException("", 16, 10, input, 6);
										throw nvae_d8s13;
									}
								}
								else 
								{
									if (state.backtracking > 0) {state.failed = true; return retval;}
									NoViableAltException nvae_d8s11 =
										new NoViableAltException("", 16, 9, input, 5);
									throw nvae_d8s11;
								}
							}
							else 
							{
								if (state.backtracking > 0) {state.failed = true; return retval;}
								NoViableAltException nvae_d8s10 =
									new NoViableAltException("", 16, 5, input, 4);
								throw nvae_d8s10;
							}
						}
						else if ( (LA8_8 == UNSIGNED_INT) )
						{
							int LA8_12 = input.LA(4);
							
							if ( (LA8_12 == IDENTIFIER) )
							{
								int LA8_14 = input.LA(5);
								
								if ( (LA8_14 == EOF) )
								{
									alt8 = 1;
								}
								else if ( (LA8_14 == WITH) )
								{
									alt8 = 3;
								}
								else 
								{
									if (state.backtracking > 0) {state.failed = true; return retval;}
									NoViableAltException nvae_d8s14 =
										new NoViableAltException("", 16, 3, input, 5);
									throw nvae_d8s14;
								}
							}
							else if ( (LA8_12 == NEWWITHLITERAL) )
							{
								alt8 = 2;
							}
							else 
							{
								if (state.backtracking > 0) {state.failed = true; return retval;}
								NoViableAltException nvae_d8s12 =
									new NoViableAltException("", 16, 6, input, 4);
								throw nvae_d8s12;
							}
						}
						else 
						{
							if (state.backtracking > 0) {state.failed = true; return retval;}
							NoViableAltException nvae_d8s8 =
								new NoViableAltException("", 16, 2, input, 3);
							throw nvae_d8s8;
						}
						}
						break;
					default:
						{
							if (state.backtracking > 0) {state.failed = true; return retval;}
							NoViableAltException nvae_d8s2 =
								new NoViableAltException("", 16, 1, input, 2);
							throw nvae_d8s2;
						}
					}
					
				}
				else 
				{
					if (state.backtracking > 0) {state.failed = true; return retval;}
					NoViableAltException nvae_d8s0 =
						new NoViableAltException("", 16, 0, input, 1);
					throw nvae_d8s0;
				}
				
				// Each branch re-reads SELECT and the optional limit from the start, because the
				// lookahead above only peeked and consumed nothing.
				switch (alt8) 
				{
				case 1 :
					// SELECT ( topClause )? IDENTIFIER EOF
					{
					SELECT31 = (IToken)Match(input,SELECT,QueryLanguageParser.Follow._SELECT_in_selectClause1174);  
					if (state.failed) return retval;
					if ( state.backtracking == 0 ) stream_SELECT.Add(SELECT31) ;
					
					// ( topClause )?
					int alt6 = 2;
					int LA6_1 = input.LA(1);
					
					// A Top token here means the limit is present, and its shape was already
					// checked by the lookahead; without it the branch goes straight to the entity
					// name.
					if ( (LA6_1 == Top) )
					{
						alt6 = 1;
					}
					
					switch (alt6) 
					{
					case 1 :
						// topClause
						{
						PushFollow(QueryLanguageParser.Follow._topClause_in_selectClause1176);
						topClause33 = topClause();
						PopFollow();
						if (state.failed) return retval;
						// Subtrees and tokens are recorded only when not backtracking, since
						// speculative parses build no tree.
						if ( state.backtracking == 0 ) stream_topClause.Add(topClause33.Tree);
						
						}
						break;
					
					}
					
					IDENTIFIER32 = (IToken)Match(input,IDENTIFIER,QueryLanguageParser.Follow._IDENTIFIER_in_selectClause1179);  
					if (state.failed) return retval;
					if ( state.backtracking == 0 ) stream_IDENTIFIER.Add(IDENTIFIER32) ;
					
					// Type -1 is the end-of-file token, so any tokens trailing the entity name
					// make the rule fail.
					EOF36 = (IToken)Match(input,-1,QueryLanguageParser.Follow._EOF_in_selectClause1181);  
					if (state.failed) return retval;
					if ( state.backtracking == 0 ) stream_EOF.Add(EOF36) ;
					
					
					// AST REWRITE
					// elements:          IDENTIFIER, SELECT, topClause
					// rule labels:       retval
					if ( state.backtracking == 0 )
					{
						retval.Tree = root_0;
						RewriteRuleSubtreeStream stream_retval = new RewriteRuleSubtreeStream(adaptor, "rule retval", retval!=null ? retval.Tree : null);
						
						// The rewrite builds ^(SELECT IDENTIFIER topClause?) with the row limit as
						// the last child, not first as in the text, so consumers must look for it
						// after the name.
						root_0 = (object)adaptor.Nil();
						// -> ^( SELECT ( topClause )? IDENTIFIER )
						{
							{
							object root_1 = (object)adaptor.Nil();
							root_1 = (object)adaptor.BecomeRoot(stream_SELECT.NextNode(), root_1);
							
							adaptor.AddChild(root_1, stream_IDENTIFIER.NextNode());
							// ( topClause )?
							if ( stream_topClause.HasNext )
							{
								adaptor.AddChild(root_1, stream_topClause.NextTree());
							}
							stream_topClause.Reset();
							
							// root_0 stays a nil node holding the single SELECT subtree until
							// post-processing below.
							adaptor.AddChild(root_0, root_1);
							}
							
						}
						
						retval.Tree = root_0;
					}
					}
					break;
				case 2 :
					// SELECT ( topClause )? selectListLiteral EOF
					{
					SELECT37 = (IToken)Match(input,SELECT,QueryLanguageParser.Follow._SELECT_in_selectClause1222);  
					if (state.failed) return retval;
					if ( state.backtracking == 0 ) stream_SELECT.Add(SELECT37) ;
					
					// ( topClause )?
					int alt7 = 2;
					int LA7_1 = input.LA(1);
					
					if ( (LA7_1 == Top) )
					{
						alt7 = 1;
					}
					
					switch (alt7) 
					{
					case 1 :
						// topClause
						{
						PushFollow(QueryLanguageParser.Follow._topClause_in_selectClause1224);
						topClause38 = topClause();
						PopFollow();
						if (state.failed) return retval;
						if ( state.backtracking == 0 ) stream_topClause.Add(topClause38.Tree);
						
						}
						break;
					
					}
					
					PushFollow(QueryLanguageParser.Follow._selectListLiteral_in_selectClause1227);
					selectListLiteral39 = selectListLiteral();
					PopFollow();
					if (state.failed) return retval;
					if ( state.backtracking == 0 ) stream_selectListLiteral.Add(selectListLiteral39.Tree);
					 
					EOF40 = (IToken)Match(input,-1,QueryLanguageParser.Follow._EOF_in_selectClause1229);  
					if (state.failed) return retval;
					if ( state.backtracking == 0 ) stream_EOF.Add(EOF40) ;
					
					
					// AST REWRITE
					// elements:          topClause, SELECT, selectListLiteral
					// rule labels:       retval
					if ( state.backtracking == 0 )
					{
						retval.Tree = root_0;
						RewriteRuleSubtreeStream stream_retval = new RewriteRuleSubtreeStream(adaptor, "rule retval", retval!=null ? retval.Tree : null);
						
						root_0 = (object)adaptor.Nil();
						// -> ^( SELECT ( topClause )? selectListLiteral )
						{
							{
							object root_1 = (object)adaptor.Nil();
							root_1 = (object)adaptor.BecomeRoot(stream_SELECT.NextNode(), root_1);
							
							// For a list literal, the literal's subtree is the first child and the
							// optional limit follows it, giving ^(SELECT selectListLiteral
							// topClause?).
							adaptor.AddChild(root_1, stream_selectListLiteral.NextTree());
							// ( topClause )?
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
				case 3 :
					// SELECT ( topClause )? IDENTIFIER withClause EOF
					{
					SELECT41 = (IToken)Match(input,SELECT,QueryLanguageParser.Follow._SELECT_in_selectClause1268);  
					if (state.failed) return retval;
					if ( state.backtracking == 0 ) stream_SELECT.Add(SELECT41) ;
					
					// ( topClause )?
					int alt9 = 2;
					int LA9_1 = input.LA(1);
					
					if ( (LA9_1 == Top) )
					{
						alt9 = 1;
					}
					
					switch (alt9) 
					{
					case 1 :
						// topClause
						{
						PushFollow(QueryLanguageParser.Follow._topClause_in_selectClause1270);
						topClause43 = topClause();
						PopFollow();
						if (state.failed) return retval;
						if ( state.backtracking == 0 ) stream_topClause.Add(topClause43.Tree);
						
						}
						break;
					
					}
					
					IDENTIFIER42 = (IToken)Match(input,IDENTIFIER,QueryLanguageParser.Follow._IDENTIFIER_in_selectClause1273);  
					if (state.failed) return retval;
					if ( state.backtracking == 0 ) stream_IDENTIFIER.Add(IDENTIFIER42) ;
					
					// withClause is parsed after the entity name; its tree is placed second,
					// before the optional limit, giving ^(SELECT IDENTIFIER withClause
					// topClause?).
					PushFollow(QueryLanguageParser.Follow._withClause_in_selectClause1275);
					withClause44 = withClause();
					PopFollow();
					if (state.failed) return retval;
					if ( state.backtracking == 0 ) stream_withClause.Add(withClause44.Tree);
					 
					EOF45 = (IToken)Match(input,-1,QueryLanguageParser.Follow._EOF_in_selectClause1277);  
					if (state.failed) return retval;
					if ( state.backtracking == 0 ) stream_EOF.Add(EOF45) ;
					
					
					// AST REWRITE
					// elements:          IDENTIFIER, withClause, topClause, SELECT
					// rule labels:       retval
					if ( state.backtracking == 0 )
					{
						retval.Tree = root_0;
						RewriteRuleSubtreeStream stream_retval = new RewriteRuleSubtreeStream(adaptor, "rule retval", retval!=null ? retval.Tree : null);
						
						root_0 = (object)adaptor.Nil();
						// -> ^( SELECT ( topClause )? IDENTIFIER withClause )
						{
							{
							object root_1 = (object)adaptor.Nil();
							root_1 = (object)adaptor.BecomeRoot(stream_SELECT.NextNode(), root_1);
							
							adaptor.AddChild(root_1, stream_IDENTIFIER.NextNode());
							adaptor.AddChild(root_1, stream_withClause.NextTree());
							// ( topClause )?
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
				// LT(-1) is the last token consumed, which together with Start bounds the tree.
				retval.Stop = (IToken)input.LT(-1);
				
				if ( state.backtracking == 0 )
				{
				// RulePostProcessing turns a nil root with a single child into that child, so
				// callers receive the SELECT node itself rather than a nil wrapper.
				retval.Tree = (object)adaptor.RulePostProcessing(root_0);
				adaptor.SetTokenBoundaries(retval.Tree, (IToken) retval.Start, (IToken) retval.Stop);
				}
			}

			catch (RecognitionException re) 
			{
				// The exception is wrapped with the raw input text, line and index, plus a
				// friendly message built from the expected and actual token names, the line, and
				// the token's start and stop offsets and text.
				throw new AntlrSyntaxException(Properties.Resource.QueryLanguage_RecognitionException,
												re,
												input.ToString(), 
												re.Line,
												re.Index,
												string.Format(Properties.Resource.QueryLanguage_RecognitionExceptionFriendly, 
														(re.UnexpectedType != TokenTypes.EndOfFile ? tokenNames[ re.UnexpectedType ] : "unknown"), 
														(re.Token.Type != TokenTypes.EndOfFile ? tokenNames[ re.Token.Type ] : "unknown"), 
														re.Line, 
														(((CommonToken)re.Token).StartIndex == -1 ? "unknown" : ((CommonToken)re.Token).StartIndex.ToString()),
														(((CommonToken)re.Token).StopIndex == -1 ? "unknown" : ((CommonToken)re.Token).StopIndex.ToString()),
														re.Token.Text),
												GetRuleInvocationStack(new System.Diagnostics.StackTrace(re)),
												re.Token.ToString());

			}
				finally 
			{
				// The outcome is memoized only while backtracking, recording success or failure
				// for this start index so that later speculative attempts at the same position
				// skip reparsing.
				if ( state.backtracking > 0 ) 
				{
					Memoize(input, 5, selectClause_StartIndex); 
				}
				
			}
			
			return retval;
		}
	}
}
