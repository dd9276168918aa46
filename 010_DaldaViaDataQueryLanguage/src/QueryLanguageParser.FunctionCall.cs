/*
 * Recognises a function call in the query language and builds a FUNCTION tree node for it.
 * functionCall first looks up to five tokens ahead to pick one of five alternatives. It then
 * consumes tokens through the functionNameLiteral, expression, memberAccess and literal rules and
 * Match, collecting their results into rewrite streams. Once the chosen alternative's input is
 * consumed, the streams are drained into a tree rooted at FUNCTION. While the parser is
 * backtracking, failures set state.failed instead of throwing, no trees are built, and the outcome
 * is memoized under rule index 37; otherwise recognition errors are rethrown as
 * AntlrSyntaxException with a readable message.
 */
using System;
using Antlr.Runtime;
using Antlr.Runtime.Tree;

namespace DaldaVia.Data.QueryLanguage
{
	using System.Diagnostics;

#pragma warning disable 168, 219
#pragma warning disable 162

	public partial class QueryLanguageParser : Parser
	{
		/// <summary>
		/// Parses one function call at the current token and returns its tree, with Start and Stop
		/// set to the first and last tokens consumed. While backtracking, a mismatch returns early
		/// with state.failed set instead of throwing, so callers must check that flag after the
		/// call.
		/// </summary>
		[GrammarRuleAttribute("functionCall")]
		private AstParserRuleReturnScope<object, IToken> functionCall()
		{
			// Start is captured before any token is consumed; it is used at the end to set the
			// tree's token boundaries.
			var retval = new AstParserRuleReturnScope<object, IToken>();
			retval.Start = input.LT(1);
			// Token position at entry, used as the memoization key in the finally block.
			int functionCall_StartIndex = input.Index;
			// Root of the tree under construction; it stays null until an alternative's rewrite
			// step runs, and that step runs only outside backtracking.
			object root_0 = null;

			// One local per token or sub-rule position in the grammar; what each holds is passed
			// on to the rewrite streams below.
			IToken char_literal1841=null;
			IToken char_literal1842=null;
			IToken char_literal1844=null;
			IToken IDENTIFIER1845=null;
			IToken char_literal1846=null;
			IToken char_literal1848=null;
			IToken char_literal1850=null;
			IToken char_literal1852=null;
			IToken char_literal1855=null;
			IToken char_literal1857=null;
			IToken char_literal1859=null;
			IToken char_literal1862=null;
			IToken char_literal1864=null;
			IToken char_literal1866=null;
			AstParserRuleReturnScope<object, IToken> functionNameLiteral1840 = null;
			AstParserRuleReturnScope<object, IToken> functionNameLiteral1843 = null;
			AstParserRuleReturnScope<object, IToken> functionNameLiteral1847 = null;
			AstParserRuleReturnScope<object, IToken> expression1849 = null;
			AstParserRuleReturnScope<object, IToken> expression1851 = null;
			AstParserRuleReturnScope<object, IToken> memberAccess1853 = null;
			AstParserRuleReturnScope<object, IToken> functionNameLiteral1854 = null;
			AstParserRuleReturnScope<object, IToken> expression1856 = null;
			AstParserRuleReturnScope<object, IToken> expression1858 = null;
			AstParserRuleReturnScope<object, IToken> literal1860 = null;
			AstParserRuleReturnScope<object, IToken> functionNameLiteral1861 = null;
			AstParserRuleReturnScope<object, IToken> expression1863 = null;
			AstParserRuleReturnScope<object, IToken> expression1865 = null;

			// The rewrite streams collect what each alternative matches so the rewrite step can
			// rearrange it. stream_110 holds the comma separators, which are recorded but never
			// read when the tree is built.
			RewriteRuleTokenStream stream_LEFTROUNDBR = new RewriteRuleTokenStream(adaptor,"token LEFTROUNDBR");
			RewriteRuleTokenStream stream_RIGHTROUNDBR = new RewriteRuleTokenStream(adaptor,"token RIGHTROUNDBR");
			RewriteRuleTokenStream stream_IDENTIFIER = new RewriteRuleTokenStream(adaptor,"token IDENTIFIER");
			RewriteRuleTokenStream stream_110 = new RewriteRuleTokenStream(adaptor,"token 110");
			RewriteRuleSubtreeStream stream_functionNameLiteral = new RewriteRuleSubtreeStream(adaptor,"rule functionNameLiteral");
			RewriteRuleSubtreeStream stream_expression = new RewriteRuleSubtreeStream(adaptor,"rule expression");
			RewriteRuleSubtreeStream stream_memberAccess = new RewriteRuleSubtreeStream(adaptor,"rule memberAccess");
			RewriteRuleSubtreeStream stream_literal = new RewriteRuleSubtreeStream(adaptor,"rule literal");
			try
			{
				// During backtracking, an earlier memoized result for rule 37 at this position is
				// returned at once instead of parsing again.
				if ( (state.backtracking > 0) && AlreadyParsedRule(input, 37) )
				{
					return retval;
				}

				// ( functionNameLiteral LEFTROUNDBR RIGHTROUNDBR -> ^( FUNCTION functionNameLiteral ) | functionNameLiteral LEFTROUNDBR IDENTIFIER RIGHTROUNDBR -> ^( FUNCTION functionNameLiteral IDENTIFIER ) | functionNameLiteral LEFTROUNDBR expression ( ',' expression )* RIGHTROUNDBR -> ^( FUNCTION functionNameLiteral ( expression )+ ) | memberAccess functionNameLiteral LEFTROUNDBR expression ( ',' expression )* RIGHTROUNDBR -> ^( FUNCTION functionNameLiteral memberAccess ( expression )+ ) | literal functionNameLiteral LEFTROUNDBR expression ( ',' expression )* RIGHTROUNDBR -> ^( FUNCTION functionNameLiteral literal ( expression )+ ) )
				int alt50 = 5;
				// The first token alone decides alternative 4 (IDENTIFIER, the start of
				// memberAccess) and alternative 5 (the listed token types, the start of literal).
				// Token type 111 needs up to four more tokens of lookahead to choose among the
				// three plain-call forms.
				switch ( input.LA(1) )
				{
				case 111:
					{
					// Alternatives 1–3 all require token 111, IDENTIFIER and LEFTROUNDBR as their
					// first three tokens. Any break in that prefix is a no-viable-alternative
					// error at the depth where it occurred.
					int LA50_1 = input.LA(2);
					if ( (LA50_1 == IDENTIFIER) )
					{
						int LA50_4 = input.LA(3);
						if ( (LA50_4 == LEFTROUNDBR) )
						{
							switch ( input.LA(4) )
							{
							// A RIGHTROUNDBR directly after the opening bracket selects the
							// empty-argument form 1.
							case RIGHTROUNDBR:
								alt50 = 1;
								break;
							case IDENTIFIER:
								{
								// An IDENTIFIER argument stays ambiguous until the fifth token.
								// RIGHTROUNDBR selects the bare-name form 2, DOT sends it to the
								// expression form 3, and any other token is rejected here.
								int LA50_7 = input.LA(5);
								if ( (LA50_7 == RIGHTROUNDBR) )
								{
									alt50 = 2;
								}
								else if ( (LA50_7 == DOT) )
								{
									alt50 = 3;
								}
								else
								{
									// Inside a speculative parse the failure is only flagged, so
									// the enclosing rule can try something else. Outside it, a
									// NoViableAltException records decision 50, the prediction
									// state and the lookahead depth.
									if (state.backtracking > 0) {state.failed = true; return retval;}
									NoViableAltException nvae_d50s7 =
										new NoViableAltException("", 50, 7, input, 5);

									throw nvae_d50s7;
								}
								}
								break;
							// These tokens in fourth position send the call straight to form 3
							// without further lookahead.
							case 7:
							case 9:
							case 14:
							case 15:
							case 16:
							case 17:
							case 25:
							case 33:
							case 35:
							case 45:
							case 64:
							case 67:
							case 68:
							case 77:
							case 86:
							case 92:
							case 98:
							case 99:
							case 101:
							case 103:
							case 104:
							case 111:
							case 112:
								{
								alt50 = 3;
								}
								break;
							default:
								if (state.backtracking > 0) {state.failed = true; return retval;}
								NoViableAltException nvae_d50s5 =
									new NoViableAltException("", 50, 5, input, 4);

								throw nvae_d50s5;
							}
						}
						else
						{
							if (state.backtracking > 0) {state.failed = true; return retval;}
							NoViableAltException nvae_d50s4 =
								new NoViableAltException("", 50, 4, input, 3);

							throw nvae_d50s4;
						}
					}
					else
					{
						if (state.backtracking > 0) {state.failed = true; return retval;}
						NoViableAltException nvae_d50s1 =
							new NoViableAltException("", 50, 1, input, 2);

						throw nvae_d50s1;
					}
					}
					break;
				case IDENTIFIER:
					{
					// An IDENTIFIER in first position always chooses form 4; no deeper lookahead
					// checks here that a memberAccess actually follows.
					alt50 = 4;
					}
					break;
				case 9:
				case 16:
				case 17:
				case 33:
				case 68:
				case 77:
				case 86:
				case 98:
				case 101:
				case 103:
				case 104:
					{
					// These first tokens select form 5, whose receiver is parsed by the literal
					// rule.
					alt50 = 5;
					}
					break;
				default:
					if (state.backtracking > 0) {state.failed = true; return retval;}
					NoViableAltException nvae_d50s0 =
						new NoViableAltException("", 50, 0, input, 1);

					throw nvae_d50s0;
				}
				// Each case consumes the tokens the prediction above chose. If a sub-rule still
				// fails during backtracking, the state.failed checks return before anything more
				// is added to the streams.
				switch (alt50) 
				{
				case 1 :
					// functionNameLiteral LEFTROUNDBR RIGHTROUNDBR
					{
					// PushFollow and PopFollow bracket each sub-rule call so that error recovery
					// inside it knows which tokens may follow.
					PushFollow(Follow._functionNameLiteral_in_functionCall2831);
					functionNameLiteral1840 = functionNameLiteral();
					PopFollow();
					if (state.failed) return retval;
					// Results go into the streams only when not backtracking, so speculative runs
					// build no tree.
					if ( (state.backtracking == 0) ) stream_functionNameLiteral.Add(functionNameLiteral1840.Tree);
					char_literal1841=(IToken)Match(input,LEFTROUNDBR,Follow._LEFTROUNDBR_in_functionCall2833); if (state.failed) return retval; 
					if ( (state.backtracking == 0) ) stream_LEFTROUNDBR.Add(char_literal1841);

					char_literal1842=(IToken)Match(input,RIGHTROUNDBR,Follow._RIGHTROUNDBR_in_functionCall2835); if (state.failed) return retval; 
					if ( (state.backtracking == 0) ) stream_RIGHTROUNDBR.Add(char_literal1842);


					// AST REWRITE
					// elements:          functionNameLiteral
					if ( (state.backtracking == 0) ) {
					retval.Tree = root_0;
					RewriteRuleSubtreeStream stream_retval = new RewriteRuleSubtreeStream(adaptor, "rule retval", retval!=null ? retval.Tree : null);

					// The rewrite starts from a fresh nil root, so only the FUNCTION subtree built
					// here is returned, not the sub-rules' trees as they were matched.
					root_0 = (object)adaptor.Nil();
					// -> ^( FUNCTION functionNameLiteral )
					{
						// ^( FUNCTION functionNameLiteral )
						{
						object root_1 = (object)adaptor.Nil();
						// BecomeRoot makes a new FUNCTION node the parent. For a name subtree N,
						// the result is FUNCTION with the single child N.
						root_1 = (object)adaptor.BecomeRoot((object)adaptor.Create(FUNCTION, "FUNCTION"), root_1);

						adaptor.AddChild(root_1, stream_functionNameLiteral.NextTree());

						adaptor.AddChild(root_0, root_1);
						}

					}


					retval.Tree = root_0;
					}
					}
					break;
				case 2 :
					// functionNameLiteral LEFTROUNDBR IDENTIFIER RIGHTROUNDBR
					{
					PushFollow(Follow._functionNameLiteral_in_functionCall2872);
					functionNameLiteral1843 = functionNameLiteral();
					PopFollow();
					if (state.failed) return retval;
					if ( (state.backtracking == 0) ) stream_functionNameLiteral.Add(functionNameLiteral1843.Tree);
					char_literal1844=(IToken)Match(input,LEFTROUNDBR,Follow._LEFTROUNDBR_in_functionCall2874); if (state.failed) return retval; 
					if ( (state.backtracking == 0) ) stream_LEFTROUNDBR.Add(char_literal1844);

					IDENTIFIER1845=(IToken)Match(input,IDENTIFIER,Follow._IDENTIFIER_in_functionCall2876); if (state.failed) return retval; 
					if ( (state.backtracking == 0) ) stream_IDENTIFIER.Add(IDENTIFIER1845);

					char_literal1846=(IToken)Match(input,RIGHTROUNDBR,Follow._RIGHTROUNDBR_in_functionCall2878); if (state.failed) return retval; 
					if ( (state.backtracking == 0) ) stream_RIGHTROUNDBR.Add(char_literal1846);


					// AST REWRITE
					// elements:          functionNameLiteral, IDENTIFIER
					if ( (state.backtracking == 0) ) {
					retval.Tree = root_0;
					RewriteRuleSubtreeStream stream_retval = new RewriteRuleSubtreeStream(adaptor, "rule retval", retval!=null ? retval.Tree : null);

					root_0 = (object)adaptor.Nil();
					// -> ^( FUNCTION functionNameLiteral IDENTIFIER )
					{
						// ^( FUNCTION functionNameLiteral IDENTIFIER )
						{
						object root_1 = (object)adaptor.Nil();
						root_1 = (object)adaptor.BecomeRoot((object)adaptor.Create(FUNCTION, "FUNCTION"), root_1);

						adaptor.AddChild(root_1, stream_functionNameLiteral.NextTree());
						// The argument identifier is added as a plain token node after the name,
						// giving FUNCTION with children N and that IDENTIFIER.
						adaptor.AddChild(root_1, stream_IDENTIFIER.NextNode());

						adaptor.AddChild(root_0, root_1);
						}

					}


					retval.Tree = root_0;
					}
					}
					break;
				case 3 :
					// functionNameLiteral LEFTROUNDBR expression ( ',' expression )* RIGHTROUNDBR
					{
					PushFollow(Follow._functionNameLiteral_in_functionCall2915);
					functionNameLiteral1847 = functionNameLiteral();
					PopFollow();
					if (state.failed) return retval;
					if ( (state.backtracking == 0) ) stream_functionNameLiteral.Add(functionNameLiteral1847.Tree);
					char_literal1848=(IToken)Match(input,LEFTROUNDBR,Follow._LEFTROUNDBR_in_functionCall2917); if (state.failed) return retval; 
					if ( (state.backtracking == 0) ) stream_LEFTROUNDBR.Add(char_literal1848);

					PushFollow(Follow._expression_in_functionCall2919);
					expression1849 = expression();
					PopFollow();
					if (state.failed) return retval;
					if ( (state.backtracking == 0) ) stream_expression.Add(expression1849.Tree);
					// ( ',' expression )*
					for ( ; ; )
					{
						// Loops over further arguments while the next token is the comma T__110,
						// and stops on anything else. The closing RIGHTROUNDBR is left for the
						// Match after the loop.
						int alt1 = 2;
						int LA1_0 = input.LA(1);
						if ( (LA1_0 == T__110) )
						{
							alt1 = 1;
						}

						if ( alt1 != 1 )
						{
							break;
						}

						// ',' expression
						char_literal1850=(IToken)Match(input,T__110,Follow._110_in_functionCall2922); if (state.failed) return retval; 
						if ( (state.backtracking == 0) ) stream_110.Add(char_literal1850);

						PushFollow(Follow._expression_in_functionCall2924);
						expression1851 = expression();
						PopFollow();
						if (state.failed) return retval;
						if ( (state.backtracking == 0) ) stream_expression.Add(expression1851.Tree);
					}

					// A missing closing bracket fails here, after all arguments have been parsed.
					char_literal1852=(IToken)Match(input,RIGHTROUNDBR,Follow._RIGHTROUNDBR_in_functionCall2928); if (state.failed) return retval; 
					if ( (state.backtracking == 0) ) stream_RIGHTROUNDBR.Add(char_literal1852);


					// AST REWRITE
					// elements:          expression, functionNameLiteral
					if ( (state.backtracking == 0) ) {
					retval.Tree = root_0;
					RewriteRuleSubtreeStream stream_retval = new RewriteRuleSubtreeStream(adaptor, "rule retval", retval!=null ? retval.Tree : null);

					root_0 = (object)adaptor.Nil();
					// -> ^( FUNCTION functionNameLiteral ( expression )+ )
					{
						// ^( FUNCTION functionNameLiteral ( expression )+ )
						{
						object root_1 = (object)adaptor.Nil();
						root_1 = (object)adaptor.BecomeRoot((object)adaptor.Create(FUNCTION, "FUNCTION"), root_1);

						adaptor.AddChild(root_1, stream_functionNameLiteral.NextTree());
						// The first NextTree takes the mandatory first argument, and the while
						// loop appends the rest in input order. For arguments A, B and C the node
						// is FUNCTION with children N, A, B, C.
						adaptor.AddChild(root_1, stream_expression.NextTree());
						while ( stream_expression.HasNext )
						{
							adaptor.AddChild(root_1, stream_expression.NextTree());
						}
						// Rewinds the argument stream's cursor once all its subtrees have been
						// added.
						stream_expression.Reset();

						adaptor.AddChild(root_0, root_1);
						}

					}


					retval.Tree = root_0;
					}
					}
					break;
				case 4 :
					// memberAccess functionNameLiteral LEFTROUNDBR expression ( ',' expression )* RIGHTROUNDBR
					{
					// The receiver is parsed before the name, in input order, but the rewrite
					// below places it after the name.
					PushFollow(Follow._memberAccess_in_functionCall2963);
					memberAccess1853 = memberAccess();
					PopFollow();
					if (state.failed) return retval;
					if ( (state.backtracking == 0) ) stream_memberAccess.Add(memberAccess1853.Tree);
					PushFollow(Follow._functionNameLiteral_in_functionCall2966);
					functionNameLiteral1854 = functionNameLiteral();
					PopFollow();
					if (state.failed) return retval;
					if ( (state.backtracking == 0) ) stream_functionNameLiteral.Add(functionNameLiteral1854.Tree);
					char_literal1855=(IToken)Match(input,LEFTROUNDBR,Follow._LEFTROUNDBR_in_functionCall2968); if (state.failed) return retval; 
					if ( (state.backtracking == 0) ) stream_LEFTROUNDBR.Add(char_literal1855);

					PushFollow(Follow._expression_in_functionCall2970);
					expression1856 = expression();
					PopFollow();
					if (state.failed) return retval;
					if ( (state.backtracking == 0) ) stream_expression.Add(expression1856.Tree);
					// ( ',' expression )*
					for ( ; ; )
					{
						int alt2 = 2;
						int LA2_0 = input.LA(1);
						if ( (LA2_0 == T__110) )
						{
							alt2 = 1;
						}

						if ( alt2 != 1 )
						{
							break;
						}

						// ',' expression
						char_literal1857=(IToken)Match(input,T__110,Follow._110_in_functionCall2973); if (state.failed) return retval; 
						if ( (state.backtracking == 0) ) stream_110.Add(char_literal1857);

						PushFollow(Follow._expression_in_functionCall2975);
						expression1858 = expression();
						PopFollow();
						if (state.failed) return retval;
						if ( (state.backtracking == 0) ) stream_expression.Add(expression1858.Tree);
					}

					char_literal1859=(IToken)Match(input,RIGHTROUNDBR,Follow._RIGHTROUNDBR_in_functionCall2979); if (state.failed) return retval; 
					if ( (state.backtracking == 0) ) stream_RIGHTROUNDBR.Add(char_literal1859);


					// AST REWRITE
					// elements:          functionNameLiteral, expression, memberAccess
					if ( (state.backtracking == 0) ) {
					retval.Tree = root_0;
					RewriteRuleSubtreeStream stream_retval = new RewriteRuleSubtreeStream(adaptor, "rule retval", retval!=null ? retval.Tree : null);

					root_0 = (object)adaptor.Nil();
					// -> ^( FUNCTION functionNameLiteral memberAccess ( expression )+ )
					{
						// ^( FUNCTION functionNameLiteral memberAccess ( expression )+ )
						{
						object root_1 = (object)adaptor.Nil();
						root_1 = (object)adaptor.BecomeRoot((object)adaptor.Create(FUNCTION, "FUNCTION"), root_1);

						adaptor.AddChild(root_1, stream_functionNameLiteral.NextTree());
						// The receiver becomes the second child. For receiver R, name N and
						// arguments A and B, the node is FUNCTION with children N, R, A, B.
						adaptor.AddChild(root_1, stream_memberAccess.NextTree());
						adaptor.AddChild(root_1, stream_expression.NextTree());
						while ( stream_expression.HasNext )
						{
							adaptor.AddChild(root_1, stream_expression.NextTree());
						}
						stream_expression.Reset();

						adaptor.AddChild(root_0, root_1);
						}

					}


					retval.Tree = root_0;
					}
					}
					break;
				case 5 :
					// literal functionNameLiteral LEFTROUNDBR expression ( ',' expression )* RIGHTROUNDBR
					{
					// Same steps as form 4, with a literal as the receiver instead of a member
					// access.
					PushFollow(Follow._literal_in_functionCall3013);
					literal1860 = literal();
					PopFollow();
					if (state.failed) return retval;
					if ( (state.backtracking == 0) ) stream_literal.Add(literal1860.Tree);
					PushFollow(Follow._functionNameLiteral_in_functionCall3016);
					functionNameLiteral1861 = functionNameLiteral();
					PopFollow();
					if (state.failed) return retval;
					if ( (state.backtracking == 0) ) stream_functionNameLiteral.Add(functionNameLiteral1861.Tree);
					char_literal1862=(IToken)Match(input,LEFTROUNDBR,Follow._LEFTROUNDBR_in_functionCall3018); if (state.failed) return retval; 
					if ( (state.backtracking == 0) ) stream_LEFTROUNDBR.Add(char_literal1862);

					PushFollow(Follow._expression_in_functionCall3020);
					expression1863 = expression();
					PopFollow();
					if (state.failed) return retval;
					if ( (state.backtracking == 0) ) stream_expression.Add(expression1863.Tree);
					// ( ',' expression )*
					for ( ; ; )
					{
						int alt3 = 2;
						int LA3_0 = input.LA(1);
						if ( (LA3_0 == T__110) )
						{
							alt3 = 1;
						}

						if ( alt3 != 1 )
						{
							break;
						}

						// ',' expression
						char_literal1864=(IToken)Match(input,T__110,Follow._110_in_functionCall3023); if (state.failed) return retval; 
						if ( (state.backtracking == 0) ) stream_110.Add(char_literal1864);

						PushFollow(Follow._expression_in_functionCall3025);
						expression1865 = expression();
						PopFollow();
						if (state.failed) return retval;
						if ( (state.backtracking == 0) ) stream_expression.Add(expression1865.Tree);
					}

					char_literal1866=(IToken)Match(input,RIGHTROUNDBR,Follow._RIGHTROUNDBR_in_functionCall3029); if (state.failed) return retval; 
					if ( (state.backtracking == 0) ) stream_RIGHTROUNDBR.Add(char_literal1866);


					// AST REWRITE
					// elements:          functionNameLiteral, literal, expression
					if ( (state.backtracking == 0) ) {
					retval.Tree = root_0;
					RewriteRuleSubtreeStream stream_retval = new RewriteRuleSubtreeStream(adaptor, "rule retval", retval!=null ? retval.Tree : null);

					root_0 = (object)adaptor.Nil();
					// -> ^( FUNCTION functionNameLiteral literal ( expression )+ )
					{
						// ^( FUNCTION functionNameLiteral literal ( expression )+ )
						{
						object root_1 = (object)adaptor.Nil();
						root_1 = (object)adaptor.BecomeRoot((object)adaptor.Create(FUNCTION, "FUNCTION"), root_1);

						adaptor.AddChild(root_1, stream_functionNameLiteral.NextTree());
						// The literal takes the second child slot, as the member access does in
						// form 4, so both receiver forms put the name first and the receiver
						// second.
						adaptor.AddChild(root_1, stream_literal.NextTree());
						adaptor.AddChild(root_1, stream_expression.NextTree());
						while ( stream_expression.HasNext )
						{
							adaptor.AddChild(root_1, stream_expression.NextTree());
						}
						stream_expression.Reset();

						adaptor.AddChild(root_0, root_1);
						}

					}


					retval.Tree = root_0;
					}
					}
					break;

				}
				// Stop is the last token consumed, which is the closing RIGHTROUNDBR whichever
				// alternative ran.
				retval.Stop = input.LT(-1);
				if ( (state.backtracking == 0) )
				{
				// RulePostProcessing collapses a nil root holding one FUNCTION child into that
				// child. SetTokenBoundaries then records which token range the tree covers.
				retval.Tree = (object)adaptor.RulePostProcessing(root_0);
				adaptor.SetTokenBoundaries(retval.Tree, retval.Start, retval.Stop);
				}
			}
	        catch (RecognitionException re) 
	    	{
				// Each throw site above first returns with state.failed while backtracking, so
				// those exceptions reach this handler only from a non-speculative parse. It
				// rethrows with both the plain resource message and a friendly formatted one.
				string message = DaldaVia.Data.QueryLanguage.Properties.Resource.QueryLanguage_RecognitionException;
				// The friendly message fills in the token names for re.UnexpectedType and the
				// offending token's type, using "unknown" for end of file. It adds the line, the
				// token's character start and stop offsets (read through a CommonToken cast,
				// "unknown" when -1) and the token text. The rule invocation stack comes from the
				// exception's stack trace.
				throw new AntlrSyntaxException(message, re, input.ToString(), re.Line, re.Index, 
					String.Format(DaldaVia.Data.QueryLanguage.Properties.Resource.QueryLanguage_RecognitionExceptionFriendly,
					re.UnexpectedType != TokenTypes.EndOfFile ? tokenNames[re.UnexpectedType] : "unknown",
					re.Token.Type != TokenTypes.EndOfFile ? tokenNames[re.Token.Type] : "unknown",
					re.Line,
					((CommonToken)re.Token).StartIndex == -1 ? "unknown" : ((CommonToken)re.Token).StartIndex.ToString(),
					((CommonToken)re.Token).StopIndex == -1 ? "unknown" : ((CommonToken)re.Token).StopIndex.ToString(),
					re.Token.Text), GetRuleInvocationStack(new StackTrace(re)), re.Token.ToString());
			}
			finally 
			{
				// Memoizing in finally records both successes and failures at this start index. A
				// repeated speculative attempt at the same position is then answered by the check
				// at the top instead of a reparse.
				if ( state.backtracking > 0 ) 
				{
					Memoize(input, 37, functionCall_StartIndex); 
				}
			}
			// Outside backtracking a returned retval carries the FUNCTION tree; inside it, callers
			// must read state.failed to know whether the call matched.
			return retval;
		}
	}
}
