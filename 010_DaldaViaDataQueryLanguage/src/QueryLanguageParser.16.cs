/*
 * Recognises a "value NOT IN something" condition and builds its syntax tree, using the ANTLR 3
 * runtime's backtracking parser. notInExpression handles four right-hand sides: a parameter, a
 * set, a bracketed comma-separated list of expressions, or a function call. Each alternative first
 * reads atomicExpression, then calls notInLiteral, which consumes NOT IN and yields a single NOTIN
 * node. The outcome is always a NOTIN tree whose first child is the tested value and whose second
 * child is the right-hand side. Both rules skip tree building while state.backtracking is above
 * zero. They memoize their results under that condition, so speculative passes stay cheap.
 * Recognition errors are rethrown as AntlrSyntaxException carrying a readable message.
 */
using System;
using System.Diagnostics;
using Antlr.Runtime;
using Antlr.Runtime.Tree;
using DaldaVia.Data.QueryLanguage.Properties;
using System.CodeDom.Compiler;


namespace  DaldaVia.Data.QueryLanguage 
{
	#pragma warning disable 168, 219
	#pragma warning disable 162

	public partial class QueryLanguageParser : Parser
	{
		#region Private functions Rule Functions

		// $ANTLR start "notInExpression"
		// QueryLanguage.g:619:1: notInExpression : ( atomicExpression notInLiteral^ parameterAccess | atomicExpression notInLiteral set -> ^( NOTIN atomicExpression set ) | atomicExpression notInLiteral LEFTROUNDBR expression ( ',' expression )* RIGHTROUNDBR -> ^( NOTIN atomicExpression ^( INLITERALLIST ( expression )+ ) ) | atomicExpression notInLiteral functionCall -> ^( NOTIN atomicExpression functionCall ) );
		[GrammarRule("notInExpression")]
		private AstParserRuleReturnScope<object, IToken> notInExpression()
		{
		
			// Result scope handed back to the caller; its Tree stays empty on every early return
			// caused by a failed match during speculation.
			AstParserRuleReturnScope<object, IToken> retval = new AstParserRuleReturnScope<object, IToken>();
			// The first token of the rule is recorded here so that SetTokenBoundaries can later
			// stamp the tree with the exact token span.
			retval.Start = input.LT(1);
			// Stream position on entry, used as the memoization key in the finally block so a
			// later speculative pass at the same position can skip the work.
			int notInExpression_StartIndex = input.Index;

			// Working tree root; alternatives 2 to 4 leave it null until their rewrite block
			// replaces it, and alternative 1 builds it directly.
			object root_0 = null;
			IToken char_literal57 = null;
			IToken char_literal60 = null;
			AstParserRuleReturnScope<object, IToken> atomicExpression54 = default(AstParserRuleReturnScope<object, IToken>);
			AstParserRuleReturnScope<object, IToken> notInLiteral55 = default(AstParserRuleReturnScope<object, IToken>);
			AstParserRuleReturnScope<object, IToken> parameterAccess56 = default(AstParserRuleReturnScope<object, IToken>);
			AstParserRuleReturnScope<object, IToken> atomicExpression58 = default(AstParserRuleReturnScope<object, IToken>);
			AstParserRuleReturnScope<object, IToken> notInLiteral59 = default(AstParserRuleReturnScope<object, IToken>);
			AstParserRuleReturnScope<object, IToken> set61 = default(AstParserRuleReturnScope<object, IToken>);
			AstParserRuleReturnScope<object, IToken> atomicExpression62 = default(AstParserRuleReturnScope<object, IToken>);
			AstParserRuleReturnScope<object, IToken> notInLiteral63 = default(AstParserRuleReturnScope<object, IToken>);
			AstParserRuleReturnScope<object, IToken> expression64 = default(AstParserRuleReturnScope<object, IToken>);
			AstParserRuleReturnScope<object, IToken> expression65 = default(AstParserRuleReturnScope<object, IToken>);
			AstParserRuleReturnScope<object, IToken> atomicExpression66 = default(AstParserRuleReturnScope<object, IToken>);
			AstParserRuleReturnScope<object, IToken> notInLiteral67 = default(AstParserRuleReturnScope<object, IToken>);
			AstParserRuleReturnScope<object, IToken> functionCall68 = default(AstParserRuleReturnScope<object, IToken>);

			object char_literal57_tree=null;
			object char_literal60_tree=null;
			// These streams collect the pieces each alternative matches so the rewrite blocks can
			// reassemble them into the NOTIN shape; they are filled only outside speculation.
			RewriteRuleTokenStream stream_LEFTROUNDBR=new RewriteRuleTokenStream(adaptor,"token LEFTROUNDBR");
			RewriteRuleTokenStream stream_110=new RewriteRuleTokenStream(adaptor,"token 110");
			RewriteRuleTokenStream stream_RIGHTROUNDBR=new RewriteRuleTokenStream(adaptor,"token RIGHTROUNDBR");
			RewriteRuleSubtreeStream stream_atomicExpression=new RewriteRuleSubtreeStream(adaptor,"rule atomicExpression");
			RewriteRuleSubtreeStream stream_notInLiteral=new RewriteRuleSubtreeStream(adaptor,"rule notInLiteral");
			RewriteRuleSubtreeStream stream_set=new RewriteRuleSubtreeStream(adaptor,"rule set");
			RewriteRuleSubtreeStream stream_expression=new RewriteRuleSubtreeStream(adaptor,"rule expression");
			RewriteRuleSubtreeStream stream_functionCall=new RewriteRuleSubtreeStream(adaptor,"rule functionCall");

			try 
			{
				// During a speculative pass, a rule already tried at this position returns at
				// once; AlreadyParsedRule also flags failure if that earlier attempt failed.
				if ( (state.backtracking > 0) && AlreadyParsedRule(input, 50) ) 
				{
					return retval; 
				}

				// All four alternatives begin with atomicExpression NOT IN, so one token cannot
				// tell them apart; each case below runs whole speculative parses to decide, and 4
				// is the default.
				int alt52 = 4;
				switch ( input.LA(1) ) 
				{
				// Every accepted first token gets the same test; the switch only rejects tokens
				// that cannot start atomicExpression.
				case LEFTROUNDBR:
					{
					int LA52_1 = input.LA(2);
					// Predicates are tried in order and the first success wins, so input that fits
					// two alternatives becomes the earlier one; reordering these checks changes
					// the resulting tree.
					if ( (EvaluatePredicate(synpred93_QueryLanguage_fragment)) )
					{
						alt52 = 1;
					}
					else if ( (EvaluatePredicate(synpred94_QueryLanguage_fragment)) )
					{
						alt52 = 2;
					}
					else if ( (EvaluatePredicate(synpred96_QueryLanguage_fragment)) )
					{
						alt52 = 3;
					}
					else 
					{
						// The function-call alternative is taken without a predicate, so input
						// matching nothing fails inside alternative 4 and produces a real error
						// pointing at the bad token.
						alt52 = 4;
					}
					}
					break;
				case 111:
					{
					int LA52_2 = input.LA(2);
					if ( (EvaluatePredicate(synpred93_QueryLanguage_fragment)) )
					{
						alt52 = 1;
					}
					else if ( (EvaluatePredicate(synpred94_QueryLanguage_fragment)) )
					{
						alt52 = 2;
					}
					else if ( (EvaluatePredicate(synpred96_QueryLanguage_fragment)) )
					{
						alt52 = 3;
					}
					else 
					{
						alt52 = 4;
					}
					}
					break;
				case 38:
					{
					int LA52_3 = input.LA(2);
					if ( (EvaluatePredicate(synpred93_QueryLanguage_fragment)) )
					{
						alt52 = 1;
					}
					else if ( (EvaluatePredicate(synpred94_QueryLanguage_fragment)) )
					{
						alt52 = 2;
					}
					else if ( (EvaluatePredicate(synpred96_QueryLanguage_fragment)) )
					{
						alt52 = 3;
					}
					else 
					{
						alt52 = 4;
					}
					}
					break;
				case 77:
					{
					int LA52_4 = input.LA(2);
					if ( (EvaluatePredicate(synpred93_QueryLanguage_fragment)) )
					{
						alt52 = 1;
					}
					else if ( (EvaluatePredicate(synpred94_QueryLanguage_fragment)) )
					{
						alt52 = 2;
					}
					else if ( (EvaluatePredicate(synpred96_QueryLanguage_fragment)) )
					{
						alt52 = 3;
					}
					else 
					{
						alt52 = 4;
					}
					}
					break;
				case 33:
					{
					int LA52_5 = input.LA(2);
					if ( (EvaluatePredicate(synpred93_QueryLanguage_fragment)) )
					{
						alt52 = 1;
					}
					else if ( (EvaluatePredicate(synpred94_QueryLanguage_fragment)) )
					{
						alt52 = 2;
					}
					else if ( (EvaluatePredicate(synpred96_QueryLanguage_fragment)) )
					{
						alt52 = 3;
					}
					else 
					{
						alt52 = 4;
					}
					}
					break;
				case 98:
					{
					int LA52_6 = input.LA(2);
					if ( (EvaluatePredicate(synpred93_QueryLanguage_fragment)) )
					{
						alt52 = 1;
					}
					else if ( (EvaluatePredicate(synpred94_QueryLanguage_fragment)) )
					{
						alt52 = 2;
					}
					else if ( (EvaluatePredicate(synpred96_QueryLanguage_fragment)) )
					{
						alt52 = 3;
					}
					else 
					{
						alt52 = 4;
					}
					}
					break;
				case 9:
					{
					int LA52_7 = input.LA(2);
					if ( (EvaluatePredicate(synpred93_QueryLanguage_fragment)) )
					{
						alt52 = 1;
					}
					else if ( (EvaluatePredicate(synpred94_QueryLanguage_fragment)) )
					{
						alt52 = 2;
					}
					else if ( (EvaluatePredicate(synpred96_QueryLanguage_fragment)) )
					{
						alt52 = 3;
					}
					else 
					{
						alt52 = 4;
					}
					}
					break;
				case 68:
				case 86:
					{
					int LA52_8 = input.LA(2);
					if ( (EvaluatePredicate(synpred93_QueryLanguage_fragment)) )
					{
						alt52 = 1;
					}
					else if ( (EvaluatePredicate(synpred94_QueryLanguage_fragment)) )
					{
						alt52 = 2;
					}
					else if ( (EvaluatePredicate(synpred96_QueryLanguage_fragment)) )
					{
						alt52 = 3;
					}
					else 
					{
						alt52 = 4;
					}
					}
					break;
				case 103:
				case 104:
					{
					int LA52_9 = input.LA(2);
					if ( (EvaluatePredicate(synpred93_QueryLanguage_fragment)) )
					{
						alt52 = 1;
					}
					else if ( (EvaluatePredicate(synpred94_QueryLanguage_fragment)) )
					{
						alt52 = 2;
					}
					else if ( (EvaluatePredicate(synpred96_QueryLanguage_fragment)) )
					{
						alt52 = 3;
					}
					else 
					{
						alt52 = 4;
					}
					}
					break;
				case 17:
					{
					int LA52_10 = input.LA(2);
					if ( (EvaluatePredicate(synpred93_QueryLanguage_fragment)) )
					{
						alt52 = 1;
					}
					else if ( (EvaluatePredicate(synpred94_QueryLanguage_fragment)) )
					{
						alt52 = 2;
					}
					else if ( (EvaluatePredicate(synpred96_QueryLanguage_fragment)) )
					{
						alt52 = 3;
					}
					else 
					{
						alt52 = 4;
					}
					}
					break;
				case 16:
					{
					int LA52_11 = input.LA(2);
					if ( (EvaluatePredicate(synpred93_QueryLanguage_fragment)) )
					{
						alt52 = 1;
					}
					else if ( (EvaluatePredicate(synpred94_QueryLanguage_fragment)) )
					{
						alt52 = 2;
					}
					else if ( (EvaluatePredicate(synpred96_QueryLanguage_fragment)) )
					{
						alt52 = 3;
					}
					else 
					{
						alt52 = 4;
					}
					}
					break;
				case 101:
					{
					int LA52_12 = input.LA(2);
					if ( (EvaluatePredicate(synpred93_QueryLanguage_fragment)) )
					{
						alt52 = 1;
					}
					else if ( (EvaluatePredicate(synpred94_QueryLanguage_fragment)) )
					{
						alt52 = 2;
					}
					else if ( (EvaluatePredicate(synpred96_QueryLanguage_fragment)) )
					{
						alt52 = 3;
					}
					else 
					{
						alt52 = 4;
					}
					}
					break;
				case 7:
				case 15:
				case 64:
				case 67:
				case 99:
					{
					int LA52_13 = input.LA(2);
					if ( (EvaluatePredicate(synpred93_QueryLanguage_fragment)) )
					{
						alt52 = 1;
					}
					else if ( (EvaluatePredicate(synpred94_QueryLanguage_fragment)) )
					{
						alt52 = 2;
					}
					else if ( (EvaluatePredicate(synpred96_QueryLanguage_fragment)) )
					{
						alt52 = 3;
					}
					else 
					{
						alt52 = 4;
					}
					}
					break;
				case 14:
					{
					int LA52_14 = input.LA(2);
					if ( (EvaluatePredicate(synpred93_QueryLanguage_fragment)) )
					{
						alt52 = 1;
					}
					else if ( (EvaluatePredicate(synpred94_QueryLanguage_fragment)) )
					{
						alt52 = 2;
					}
					else if ( (EvaluatePredicate(synpred96_QueryLanguage_fragment)) )
					{
						alt52 = 3;
					}
					else 
					{
						alt52 = 4;
					}
					}
					break;
				case 25:
					{
					int LA52_15 = input.LA(2);
					if ( (EvaluatePredicate(synpred93_QueryLanguage_fragment)) )
					{
						alt52 = 1;
					}
					else if ( (EvaluatePredicate(synpred94_QueryLanguage_fragment)) )
					{
						alt52 = 2;
					}
					else if ( (EvaluatePredicate(synpred96_QueryLanguage_fragment)) )
					{
						alt52 = 3;
					}
					else 
					{
						alt52 = 4;
					}
					}
					break;
				case 112:
					{
					int LA52_16 = input.LA(2);
					if ( (EvaluatePredicate(synpred93_QueryLanguage_fragment)) )
					{
						alt52 = 1;
					}
					else if ( (EvaluatePredicate(synpred94_QueryLanguage_fragment)) )
					{
						alt52 = 2;
					}
					else if ( (EvaluatePredicate(synpred96_QueryLanguage_fragment)) )
					{
						alt52 = 3;
					}
					else 
					{
						alt52 = 4;
					}
					}
					break;
				case 35:
					{
					int LA52_17 = input.LA(2);
					if ( (EvaluatePredicate(synpred93_QueryLanguage_fragment)) )
					{
						alt52 = 1;
					}
					else if ( (EvaluatePredicate(synpred94_QueryLanguage_fragment)) )
					{
						alt52 = 2;
					}
					else if ( (EvaluatePredicate(synpred96_QueryLanguage_fragment)) )
					{
						alt52 = 3;
					}
					else 
					{
						alt52 = 4;
					}
					}
					break;
				case 92:
					{
					int LA52_18 = input.LA(2);
					if ( (EvaluatePredicate(synpred93_QueryLanguage_fragment)) )
					{
						alt52 = 1;
					}
					else if ( (EvaluatePredicate(synpred94_QueryLanguage_fragment)) )
					{
						alt52 = 2;
					}
					else if ( (EvaluatePredicate(synpred96_QueryLanguage_fragment)) )
					{
						alt52 = 3;
					}
					else 
					{
						alt52 = 4;
					}
					}
					break;
				default:
					// While speculating, failure is signalled through state.failed instead of an
					// exception, letting the enclosing predicate simply report false.
					if (state.backtracking > 0) {state.failed = true; return retval;}
					// Thrown inside the try, so the catch below turns it into an
					// AntlrSyntaxException like any other recognition error.
					NoViableAltException nvae = new NoViableAltException("", 60, 0, input, 1);
					throw nvae;
				}

				switch ( alt52 ) 
				{
				// Alternative 1 builds its tree directly with the root operator rather than a
				// rewrite: for "a NOT IN @p" it yields NOTIN(a, @p).
				case 1 :
					// QueryLanguage.g:620:11: atomicExpression notInLiteral parameterAccess
					{
					// A nil root acts as a temporary list holder until notInLiteral's node takes
					// over as the real root.
					root_0 = (object)adaptor.Nil();

					PushFollow(Follow._atomicExpression_in_notInExpression3794);
					atomicExpression54 = atomicExpression();
					PopFollow();
					if (state.failed) 
					{
						return retval;
					}
					if ( state.backtracking == 0 ) 
					{
					 	
						// The tested value becomes the first child of the nil holder.
						adaptor.AddChild(root_0, atomicExpression54.Tree);
					}
					PushFollow(Follow._notInLiteral_in_notInExpression3796);
					notInLiteral55 = notInLiteral();
					PopFollow();
					if (state.failed) 
					{
						return retval;
					}
					if ( state.backtracking == 0 ) 
					{
						// The NOTIN node returned by notInLiteral becomes the root, adopting the
						// already added atomicExpression as its first child.
						root_0 = (object)adaptor.BecomeRoot(notInLiteral55.Tree, root_0);
					}
					PushFollow(Follow._parameterAccess_in_notInExpression3799);
					parameterAccess56 = parameterAccess();
					PopFollow();
					if (state.failed) 
					{
						return retval;
					}
					if ( state.backtracking == 0 ) 
					{
						 	
						// The parameter is appended as the second child after NOTIN.
						adaptor.AddChild(root_0, parameterAccess56.Tree);
					}

					}
					break;
				// Alternative 2 matches a set on the right side and creates a fresh NOTIN node in
				// its rewrite, so the node returned by notInLiteral is collected but never placed
				// in the tree.
				case 2 :
					// QueryLanguage.g:621:11: atomicExpression notInLiteral set
					{
					PushFollow(Follow._atomicExpression_in_notInExpression3805);
					atomicExpression58 = atomicExpression();
					PopFollow();
					if (state.failed) 
					{
						return retval;
					}
					if ( state.backtracking == 0 ) 
					{
					 	
						// Trees are queued only outside speculation; during a predicate run the
						// streams stay empty and the rewrite below is skipped too.
						stream_atomicExpression.Add(atomicExpression58.Tree);
					}
					PushFollow(Follow._notInLiteral_in_notInExpression3807);
					notInLiteral59 = notInLiteral();
					PopFollow();
					if (state.failed) 
					{
						return retval;
					}
					if ( state.backtracking == 0 ) 
					{
					 	
						stream_notInLiteral.Add(notInLiteral59.Tree);
					}
					PushFollow(Follow._set_in_notInExpression3809);
					set61 = set();
					PopFollow();
					if (state.failed) 
					{
						return retval;
					}
					if ( state.backtracking == 0 ) 
					{
					 	
						stream_set.Add(set61.Tree);
					}

					// AST REWRITE
					// elements:          atomicExpression, set
					// rule labels:       retval
					if ( state.backtracking == 0 ) 
					{
						retval.Tree = root_0;
						RewriteRuleSubtreeStream stream_retval=new RewriteRuleSubtreeStream(adaptor, "rule retval", retval!=null ? (object)retval.Tree : null);

						// The rewrite discards whatever root_0 held and starts a new nil root for
						// the rebuilt tree.
						root_0 = (object)adaptor.Nil();
						// 622:11: -> ^( NOTIN atomicExpression set )
						{
							// QueryLanguage.g:622:14: ^( NOTIN atomicExpression set )
							{
							object root_1 = (object)adaptor.Nil();
							// A new NOTIN node is made the root of the result; it is a fresh node,
							// not the one from notInLiteral.
							root_1 = (object)adaptor.BecomeRoot((object)adaptor.Create(NOTIN, "NOTIN"), root_1);

							// The tested value is the first child.
							adaptor.AddChild(root_1, stream_atomicExpression.NextTree());
							object root_2 = (object)adaptor.Nil();
							// The set element is taken as a single node and made root of its own
							// subtree, which is attached as NOTIN's second child.
							root_2 = (object)adaptor.BecomeRoot(stream_set.NextNode(), root_2);

							adaptor.AddChild(root_1, root_2);

							// RulePostProcessing later unwraps this single-child nil root, so the
							// caller receives the NOTIN node itself.
							adaptor.AddChild(root_0, root_1);
							}

						}

						retval.Tree = root_0;
					}
					}
					break;
				// Alternative 3 handles a bracketed list: "x NOT IN (1, 2, 3)" becomes NOTIN(x,
				// INLITERALLIST(1, 2, 3)), with the brackets and commas left out of the tree.
				case 3 :
					// QueryLanguage.g:623:11: atomicExpression notInLiteral LEFTROUNDBR expression ( ',' expression )* RIGHTROUNDBR
					{
					PushFollow(Follow._atomicExpression_in_notInExpression3847);
					atomicExpression62 = atomicExpression();
					PopFollow();
					if (state.failed) 
					{
						return retval;
					}
					if ( state.backtracking == 0 ) 
					{
					 	
						stream_atomicExpression.Add(atomicExpression62.Tree);
					}
					PushFollow(Follow._notInLiteral_in_notInExpression3849);
					notInLiteral63 = notInLiteral();
					PopFollow();
					if (state.failed) 
					{
						return retval;
					}
					if ( state.backtracking == 0 ) 
					{
					 	
						stream_notInLiteral.Add(notInLiteral63.Tree);
					}
					// The opening bracket is matched and queued only for bookkeeping; the rewrite
					// never emits it.
					char_literal57=(IToken)Match(input, LEFTROUNDBR, Follow._LEFTROUNDBR_in_notInExpression3851); if (state.failed) return retval; 
					if ( state.backtracking == 0 ) 
					{
					 	
						stream_LEFTROUNDBR.Add(char_literal57);
					}
					// The first expression is required, so a list always holds at least one
					// element.
					PushFollow(Follow._expression_in_notInExpression3853);
					expression64 = expression();
					PopFollow();
					if (state.failed) 
					{
						return retval;
					}
					if ( state.backtracking == 0 ) 
					{
					 	
						stream_expression.Add(expression64.Tree);
					}
					// QueryLanguage.g:623:59: ( ',' expression )*
					while (true)
					{
						// Each pass looks at one token; a comma means another element follows, and
						// anything else ends the list.
						int alt53 = 2;
						int LA53_0 = input.LA(1);
						if ((LA53_0==T__110))
						{
							alt53 = 1;
						}

						if (alt53 != 1)
						{
							// Leaving the loop on a non-comma token hands control to the closing
							// bracket match, which reports any stray token as an error.
							break;
						}

						// QueryLanguage.g:623:60: ',' expression
						char_literal60=(IToken)Match(input,T__110,Follow._110_in_notInExpression3857); if (state.failed) return retval; 
						if ( state.backtracking == 0 ) 
						{
						 	
							stream_110.Add(char_literal60);
						}
						PushFollow(Follow._expression_in_notInExpression3859);
						expression65 = expression();
						PopFollow();
						if (state.failed) 
						{
							return retval;
						}
						if ( state.backtracking == 0 ) 
						{
						 	
							stream_expression.Add(expression65.Tree);
						}
					}

					// The closing bracket reuses the same token variable as the opening one; only
					// its presence matters here.
					char_literal57=(IToken)Match(input, RIGHTROUNDBR, Follow._RIGHTROUNDBR_in_notInExpression3864); if (state.failed) return retval; 
					if ( state.backtracking == 0 ) 
					{
					 	
						stream_RIGHTROUNDBR.Add(char_literal57);
					}


					// AST REWRITE
					// elements:          atomicExpression, expression
					// rule labels:       retval
					if ( state.backtracking == 0 ) 
					{
						retval.Tree = root_0;
						RewriteRuleSubtreeStream stream_retval=new RewriteRuleSubtreeStream(adaptor, "rule retval", retval!=null ? (object)retval.Tree : null);

						// The rewrite replaces the matched tokens with the synthesized NOTIN and
						// INLITERALLIST structure.
						root_0 = (object)adaptor.Nil();
						// 624:11: -> ^( NOTIN atomicExpression ^( INLITERALLIST ( expression )+ ) )
						{
							// QueryLanguage.g:624:14: ^( NOTIN atomicExpression ^( INLITERALLIST ( expression )+ ) )
							{
							object root_1 = (object)adaptor.Nil();
							root_1 = (object)adaptor.BecomeRoot((object)adaptor.Create(NOTIN, "NOTIN"), root_1);

							adaptor.AddChild(root_1, stream_atomicExpression.NextTree());
							// QueryLanguage.g:625:14: ^( INLITERALLIST ( expression )+ )
							{
							object root_2 = (object)adaptor.Nil();
							// INLITERALLIST is an imaginary node made to group the list elements
							// under NOTIN.
							root_2 = (object)adaptor.BecomeRoot((object)adaptor.Create(INLITERALLIST, "INLITERALLIST"), root_2);

							// The rewrite needs at least one expression; since parsing already
							// required one, this exception would only surface if the stream were
							// empty.
							if ( !(stream_expression.HasNext) ) {
								throw new RewriteEarlyExitException();
							}
							// Every collected expression is appended in source order, so the list
							// children keep the order written in the query.
							while ( stream_expression.HasNext )
							{
								adaptor.AddChild(root_2, stream_expression.NextTree());

							}
							// The stream is rewound after it has been drained.
							stream_expression.Reset();

							// The list subtree becomes NOTIN's second child.
							adaptor.AddChild(root_1, root_2);
							}

							adaptor.AddChild(root_0, root_1);
							}

						}

						retval.Tree = root_0;
					}
					}
					break;
				// Alternative 4, for a function call on the right side, is rebuilt into
				// NOTIN(value, call) the same way alternative 2 builds its tree.
				case 4 :
					// QueryLanguage.g:647:11: atomicExpression notInLiteral functionCall
					{
					PushFollow(Follow._atomicExpression_in_notInExpression3891);
					atomicExpression66 = atomicExpression();
					PopFollow();
					if (state.failed) 
					{
						return retval;
					}
					if ( state.backtracking == 0 ) 
					{
					 	
						stream_atomicExpression.Add(atomicExpression66.Tree);
					}
					PushFollow(Follow._notInLiteral_in_notInExpression3893);
					notInLiteral67 = notInLiteral();
					PopFollow();
					if (state.failed) 
					{
						return retval;
					}
					if ( state.backtracking == 0 ) 
					{
					 	
						stream_notInLiteral.Add(notInLiteral67.Tree);
					}
					PushFollow(Follow._functionCall_in_notInExpression3895);
					functionCall68 = functionCall();
					PopFollow();
					if (state.failed) 
					{
						return retval;
					}
					if ( state.backtracking == 0 ) 
					{
					 	
						stream_functionCall.Add(functionCall68.Tree);
					}

					// AST REWRITE
					// elements:          functionCall, atomicExpression
					// rule labels:       retval
					if ( state.backtracking == 0 ) 
					{
						retval.Tree = root_0;
						RewriteRuleSubtreeStream stream_retval=new RewriteRuleSubtreeStream(adaptor, "rule retval", retval!=null ? (object)retval.Tree : null);

						root_0 = (object)adaptor.Nil();
						// 648:14: -> ^( NOTIN atomicExpression functionCall )
						{
							// QueryLanguage.g:648:17: ^( NOTIN atomicExpression functionCall )
							{
							object root_1 = (object)adaptor.Nil();
							// A fresh NOTIN node is used here as well; the notInLiteral tree
							// gathered above is not placed in the result.
							root_1 = (object)adaptor.BecomeRoot((object)adaptor.Create(NOTIN, "NOTIN"), root_1);

							adaptor.AddChild(root_1, stream_atomicExpression.NextTree());
							object root_2 = (object)adaptor.Nil();
							// The function call node is placed under its own root and added as
							// NOTIN's second child.
							root_2 = (object)adaptor.BecomeRoot(stream_functionCall.NextNode(), root_2);

							adaptor.AddChild(root_1, root_2);

							adaptor.AddChild(root_0, root_1);
							}

						}

						retval.Tree = root_0;
					}
					}
					break;
				}
				// LT(-1) is the last token consumed, closing the span that began at retval.Start.
				retval.Stop = input.LT(-1);

				if ( state.backtracking == 0 ) 
				{
					// RulePostProcessing collapses the outer nil root, so callers receive a
					// NOTIN-rooted tree and not a list wrapper.
					retval.Tree = (object)adaptor.RulePostProcessing(root_0);
					// Token boundaries let later error reporting or source mapping find where this
					// condition sits in the query text.
					adaptor.SetTokenBoundaries(retval.Tree, (IToken) retval.Start, (IToken) retval.Stop);}
			}

			catch (RecognitionException re)
			{
				// Every RecognitionException, including the NoViableAltException above, is wrapped
				// with the full input, line and index, and a message built from the unexpected and
				// found token names. A -1 type or position is shown as "unknown". The rule
				// invocation stack is taken from the exception's trace.
				throw new AntlrSyntaxException(Resource.QueryLanguage_RecognitionException, re, input.ToString(), re.Line, re.Index, String.Format(Resource.QueryLanguage_RecognitionExceptionFriendly, re.UnexpectedType == -1 ? "unknown" : tokenNames[re.UnexpectedType], re.Token.Type == -1 ? "unknown" : tokenNames[re.Token.Type], re.Line, ((CommonToken)re.Token).StartIndex == -1 ? "unknown" : ((CommonToken)re.Token).StartIndex.ToString(), ((CommonToken)re.Token).StopIndex == -1 ? "unknown" : ((CommonToken)re.Token).StopIndex.ToString(), re.Token.Text), GetRuleInvocationStack(new StackTrace(re)), re.Token.ToString()); 
			}
			finally 
			{
				// Memoization runs only while speculating, matching the AlreadyParsedRule check at
				// the top; in a normal pass the result is not recorded.
				if ( state.backtracking > 0 ) 
				{
					Memoize(input, 50, notInExpression_StartIndex); 
				}
			}
			return retval;
		}

		// $ANTLR start "notInLiteral"
		// QueryLanguage.g:671:1: notInLiteral : NOT IN -> ^( NOTIN ) ;
		[GrammarRule("notInLiteral")]
		private AstParserRuleReturnScope<object, IToken> notInLiteral()
		{
		
			// Consumes the two tokens NOT then IN and returns one NOTIN node; alternative 1 of
			// notInExpression uses it as a root, while the other alternatives throw it away.
			AstParserRuleReturnScope<object, IToken> retval = new AstParserRuleReturnScope<object, IToken>();
			retval.Start = input.LT(1);
			int notInLiteral_StartIndex = input.Index;

			object root_0 = null;
			IToken NOT69 = null;
			IToken IN70 = null;

			RewriteRuleTokenStream stream_NOT=new RewriteRuleTokenStream(adaptor,"token NOT");
			RewriteRuleTokenStream stream_IN=new RewriteRuleTokenStream(adaptor,"token IN");

			try 
			{
				// Same memo shortcut as in notInExpression, under its own rule index so the two
				// rules' entries do not collide.
				if ( (state.backtracking > 0) && AlreadyParsedRule(input, 51) ) 
				{
					return retval; 
				}

				// QueryLanguage.g:673:8: NOT IN
				{
				// NOT must come first; any other token raises a mismatch, or sets state.failed
				// during speculation.
				NOT69=(IToken)Match(input,NOT,Follow._NOT_in_notInLiteral3943); if (state.failed) return retval; 
				if ( state.backtracking == 0 ) 
				{
				 	
					stream_NOT.Add(NOT69);
				}
				// IN must follow NOT directly, so "NOT x IN" is rejected.
				IN70=(IToken)Match(input,IN,Follow._IN_in_notInLiteral3945); if (state.failed) return retval; 
				if ( state.backtracking == 0 ) 
				{
				 	
					stream_IN.Add(IN70);
				}


				// AST REWRITE
				// rule labels:       retval
				if ( state.backtracking == 0 ) 
				{
					retval.Tree = root_0;
					RewriteRuleSubtreeStream stream_retval=new RewriteRuleSubtreeStream(adaptor, "rule retval", retval!=null ? (object)retval.Tree : null);

					// The matched NOT and IN tokens are dropped, and only the imaginary NOTIN node
					// is built.
					root_0 = (object)adaptor.Nil();
					// 674:11: -> ^( NOTIN )
					{
						// QueryLanguage.g:674:14: ^( NOTIN )
						{
						object root_1 = (object)adaptor.Nil();
						// A childless NOTIN root is created, so BecomeRoot in notInExpression can
						// attach the operands to it later.
						root_1 = (object)adaptor.BecomeRoot((object)adaptor.Create(NOTIN, "NOTIN"), root_1);

						adaptor.AddChild(root_0, root_1);
						}

					}

					retval.Tree = root_0;
				}
				}
				// The span covers both the NOT and IN tokens.
				retval.Stop = input.LT(-1);

				if ( state.backtracking == 0 ) 
				{
					// Unwrapping the single-child nil root makes the returned tree the bare NOTIN
					// node itself, which BecomeRoot in alternative 1 depends on.
					retval.Tree = (object)adaptor.RulePostProcessing(root_0);
					adaptor.SetTokenBoundaries(retval.Tree, (IToken) retval.Start, (IToken) retval.Stop);}
			}

			catch (RecognitionException re)
			{
				// Errors are converted the same way as in notInExpression, so a missing IN gives a
				// readable message naming the token that was found instead.
				throw new AntlrSyntaxException(Resource.QueryLanguage_RecognitionException, re, input.ToString(), re.Line, re.Index, String.Format(Resource.QueryLanguage_RecognitionExceptionFriendly, re.UnexpectedType == -1 ? "unknown" : tokenNames[re.UnexpectedType], re.Token.Type == -1 ? "unknown" : tokenNames[re.Token.Type], re.Line, ((CommonToken)re.Token).StartIndex == -1 ? "unknown" : ((CommonToken)re.Token).StartIndex.ToString(), ((CommonToken)re.Token).StopIndex == -1 ? "unknown" : ((CommonToken)re.Token).StopIndex.ToString(), re.Token.Text), GetRuleInvocationStack(new StackTrace(re)), re.Token.ToString()); 
			}
			finally 
			{
				if ( state.backtracking > 0 ) 
				{
					// The result is stored under this rule's index and the position on entry, for
					// reuse by later speculative passes.
					Memoize(input, 51, notInLiteral_StartIndex); 
				}
			}
			return retval;
		}

		#endregion Private functions Rule Functions
	}
}
