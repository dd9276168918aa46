/*
 * Recognises one complete standalone expression and returns its syntax tree, rejecting input that
 * leaves tokens after the expression. A two-step decision first picks one of three alternatives:
 * full expression, atomic expression or parenthesised expression. For most first tokens, two
 * syntactic predicates are tried in that order. The chosen sub-rule is then invoked, followed by a
 * mandatory end-of-input match. The sub-rule's tree becomes this rule's tree. While the parser is
 * backtracking, failures are signalled through the shared state flag instead of exceptions, and
 * results are memoised per start index. Outside backtracking, any recognition error is rethrown as
 * an AntlrSyntaxException that carries position and token details.
 */
namespace DaldaVia.Data.QueryLanguage {
	using System;
	using System.Collections;
	using Antlr.Runtime;
	using Antlr.Runtime.Tree;
	using Stack = System.Collections.Stack;

	using IList       	= System.Collections.IList;
	using ArrayList   	= System.Collections.ArrayList;
	using Hashtable   	= System.Collections.Hashtable;
	using StringBuilder	= System.Text.StringBuilder;

	#pragma warning disable 168, 219
	#pragma warning disable 162
	
	
	public partial class QueryLanguageParser : Parser {

		// $ANTLR start "standAloneExpression"
		[GrammarRule("standAloneExpression")]
		private AstParserRuleReturnScope<object, IToken> standAloneExpression() {
			// The return scope records the first lookahead token as the start boundary; its tree
			// and stop token are filled in only on success.
			AstParserRuleReturnScope<object, IToken> retval = new AstParserRuleReturnScope<object, IToken>();
			retval.Start = input.LT(1);
			// The start index is kept so the finally block can memoise this attempt under the
			// position where it began, not where it stopped.
			int standAloneExpression_StartIndex = input.Index;
			object root_0 = null;

			IToken EOF3 = null;
			IToken EOF5 = null;
			IToken EOF7 = null;
			AstParserRuleReturnScope<object, IToken> expression2 = default(AstParserRuleReturnScope<object, IToken>);
			AstParserRuleReturnScope<object, IToken> atomicExpression4 = default(AstParserRuleReturnScope<object, IToken>);
			AstParserRuleReturnScope<object, IToken> parenthesizedExpression6 = default(AstParserRuleReturnScope<object, IToken>);

			// These rewrite streams collect the sub-rule trees and the end token so the rewrite
			// below can pull the chosen subtree back out with NextNode.
			RewriteRuleTokenStream stream_EOF = new RewriteRuleTokenStream(adaptor, "token EOF");
			RewriteRuleSubtreeStream stream_expression = new RewriteRuleSubtreeStream(adaptor, "rule expression");
			RewriteRuleSubtreeStream stream_atomicExpression = new RewriteRuleSubtreeStream(adaptor, "rule atomicExpression");
			RewriteRuleSubtreeStream stream_parenthesizedExpression = new RewriteRuleSubtreeStream(adaptor, "rule parenthesizedExpression");
			try {
				// When this rule has already been attempted at the current index during
				// backtracking, the memoised outcome is reused and the empty scope is returned at
				// once.
				if (state.backtracking > 0 && AlreadyParsedRule(input, 30)) { return retval; }
				// Defaulting to alternative 3 matters for the first case below, which has no error
				// branch: a leading token 45 that fails both predicates falls through to the
				// parenthesised form.
				int alt4 = 3;
				// Only the first token type is switched on; the real choice comes from the
				// predicates, which speculatively try to parse a full expression and then an
				// atomic expression.
				switch (input.LA(1)) {
				// Unlike every other case, this one never raises NoViableAltException, so any
				// mismatch surfaces later inside parenthesizedExpression.
				case 45:
					{
						int LA4_1 = input.LA(2);

						if ((EvaluatePredicate(synpred57_QueryLanguage_fragment))) {
							alt4 = 1;
						} else if ((EvaluatePredicate(synpred58_QueryLanguage_fragment))) {
							alt4 = 2;
						} else {
							alt4 = 3;
						}
					}
					break;
				// If both predicates fail here, alternative 3 is not a fallback; the input is
				// reported as having no viable alternative for decision 43.
				case 111:
					{
						int LA4_2 = input.LA(2);

						if ((EvaluatePredicate(synpred57_QueryLanguage_fragment))) {
							alt4 = 1;
						} else if ((EvaluatePredicate(synpred58_QueryLanguage_fragment))) {
							alt4 = 2;
						} else {
							if (state.backtracking > 0) {
								state.failed = true;
								return retval;
							}
							// The third argument identifies which switch branch gave up. Token
							// 111, for example, yields state 2, and token 92 yields state 18.
							NoViableAltException nvae_d4s2 = new NoViableAltException("", 43, 2, input, 2);

							throw nvae_d4s2;
						}
					}
					break;
				case 38:
					{
						int LA4_3 = input.LA(2);

						if ((EvaluatePredicate(synpred57_QueryLanguage_fragment))) {
							alt4 = 1;
						} else if ((EvaluatePredicate(synpred58_QueryLanguage_fragment))) {
							alt4 = 2;
						} else {
							if (state.backtracking > 0) {
								state.failed = true;
								return retval;
							}
							NoViableAltException nvae_d4s3 = new NoViableAltException("", 43, 3, input, 2);

							throw nvae_d4s3;
						}
					}
					break;
				case 77:
					{
						int LA4_4 = input.LA(2);

						if ((EvaluatePredicate(synpred57_QueryLanguage_fragment))) {
							alt4 = 1;
						} else if ((EvaluatePredicate(synpred58_QueryLanguage_fragment))) {
							alt4 = 2;
						} else {
							if (state.backtracking > 0) {
								state.failed = true;
								return retval;
							}
							NoViableAltException nvae_d4s4 = new NoViableAltException("", 43, 4, input, 2);

							throw nvae_d4s4;
						}
					}
					break;
				case 33:
					{
						int LA4_5 = input.LA(2);

						if ((EvaluatePredicate(synpred57_QueryLanguage_fragment))) {
							alt4 = 1;
						} else if ((EvaluatePredicate(synpred58_QueryLanguage_fragment))) {
							alt4 = 2;
						} else {
							if (state.backtracking > 0) {
								state.failed = true;
								return retval;
							}
							NoViableAltException nvae_d4s5 = new NoViableAltException("", 43, 5, input, 2);

							throw nvae_d4s5;
						}
					}
					break;
				case 98:
					{
						int LA4_6 = input.LA(2);

						if ((EvaluatePredicate(synpred57_QueryLanguage_fragment))) {
							alt4 = 1;
						} else if ((EvaluatePredicate(synpred58_QueryLanguage_fragment))) {
							alt4 = 2;
						} else {
							if (state.backtracking > 0) {
								state.failed = true;
								return retval;
							}
							NoViableAltException nvae_d4s6 = new NoViableAltException("", 43, 6, input, 2);

							throw nvae_d4s6;
						}
					}
					break;
				case 9:
					{
						int LA4_7 = input.LA(2);

						if ((EvaluatePredicate(synpred57_QueryLanguage_fragment))) {
							alt4 = 1;
						} else if ((EvaluatePredicate(synpred58_QueryLanguage_fragment))) {
							alt4 = 2;
						} else {
							if (state.backtracking > 0) {
								state.failed = true;
								return retval;
							}
							NoViableAltException nvae_d4s7 = new NoViableAltException("", 43, 7, input, 2);

							throw nvae_d4s7;
						}
					}
					break;
				// Two token types share one decision state, so they are treated identically; the
				// same holds for 103/104 and for the five-way group further down.
				case 68:
				case 86:
					{
						int LA4_8 = input.LA(2);

						if ((EvaluatePredicate(synpred57_QueryLanguage_fragment))) {
							alt4 = 1;
						} else if ((EvaluatePredicate(synpred58_QueryLanguage_fragment))) {
							alt4 = 2;
						} else {
							if (state.backtracking > 0) {
								state.failed = true;
								return retval;
							}
							NoViableAltException nvae_d4s8 = new NoViableAltException("", 43, 8, input, 2);

							throw nvae_d4s8;
						}
					}
					break;
				case 103:
				case 104:
					{
						int LA4_9 = input.LA(2);

						if ((EvaluatePredicate(synpred57_QueryLanguage_fragment))) {
							alt4 = 1;
						} else if ((EvaluatePredicate(synpred58_QueryLanguage_fragment))) {
							alt4 = 2;
						} else {
							if (state.backtracking > 0) {
								state.failed = true;
								return retval;
							}
							NoViableAltException nvae_d4s9 = new NoViableAltException("", 43, 9, input, 2);

							throw nvae_d4s9;
						}
					}
					break;
				// The date-time and date literal cases follow the same two-predicate pattern as
				// the numbered token types.
				case DATETIMELITERAL:
					{
						int LA4_10 = input.LA(2);

						if ((EvaluatePredicate(synpred57_QueryLanguage_fragment))) {
							alt4 = 1;
						} else if ((EvaluatePredicate(synpred58_QueryLanguage_fragment))) {
							alt4 = 2;
						} else {
							if (state.backtracking > 0) {
								state.failed = true;
								return retval;
							}
							NoViableAltException nvae_d4s10 = new NoViableAltException("", 43, 10, input, 2);

							throw nvae_d4s10;
						}
					}
					break;
				case DATELITERAL:
					{
						int LA4_11 = input.LA(2);

						if ((EvaluatePredicate(synpred57_QueryLanguage_fragment))) {
							alt4 = 1;
						} else if ((EvaluatePredicate(synpred58_QueryLanguage_fragment))) {
							alt4 = 2;
						} else {
							if (state.backtracking > 0) {
								state.failed = true;
								return retval;
							}
							NoViableAltException nvae_d4s11 = new NoViableAltException("", 43, 11, input, 2);

							throw nvae_d4s11;
						}
					}
					break;
				case 101:
					{
						int LA4_12 = input.LA(2);

						if ((EvaluatePredicate(synpred57_QueryLanguage_fragment))) {
							alt4 = 1;
						} else if ((EvaluatePredicate(synpred58_QueryLanguage_fragment))) {
							alt4 = 2;
						} else {
							if (state.backtracking > 0) {
								state.failed = true;
								return retval;
							}
							NoViableAltException nvae_d4s12 = new NoViableAltException("", 43, 12, input, 2);

							throw nvae_d4s12;
						}
					}
					break;
				case 7:
				case COUNTDISTINCT:
				case 64:
				case 67:
				case 99:
					{
						int LA4_13 = input.LA(2);

						if ((EvaluatePredicate(synpred57_QueryLanguage_fragment))) {
							alt4 = 1;
						} else if ((EvaluatePredicate(synpred58_QueryLanguage_fragment))) {
							alt4 = 2;
						} else {
							if (state.backtracking > 0) {
								state.failed = true;
								return retval;
							}
							NoViableAltException nvae_d4s13 = new NoViableAltException("", 43, 13, input, 2);

							throw nvae_d4s13;
						}
					}
					break;
				case COUNT:
					{
						int LA4_14 = input.LA(2);

						if ((EvaluatePredicate(synpred57_QueryLanguage_fragment))) {
							alt4 = 1;
						} else if ((EvaluatePredicate(synpred58_QueryLanguage_fragment))) {
							alt4 = 2;
						} else {
							if (state.backtracking > 0) {
								state.failed = true;
								return retval;
							}
							NoViableAltException nvae_d4s14 = new NoViableAltException("", 43, 14, input, 2);

							throw nvae_d4s14;
						}
					}
					break;
				case 25:
					{
						int LA4_15 = input.LA(2);

						if ((EvaluatePredicate(synpred57_QueryLanguage_fragment))) {
							alt4 = 1;
						} else if ((EvaluatePredicate(synpred58_QueryLanguage_fragment))) {
							alt4 = 2;
						} else {
							if (state.backtracking > 0) {
								state.failed = true;
								return retval;
							}
							NoViableAltException nvae_d4s15 = new NoViableAltException("", 43, 15, input, 2);

							throw nvae_d4s15;
						}
					}
					break;
				case 112:
					{
						int LA4_16 = input.LA(2);

						if ((EvaluatePredicate(synpred57_QueryLanguage_fragment))) {
							alt4 = 1;
						} else if ((EvaluatePredicate(synpred58_QueryLanguage_fragment))) {
							alt4 = 2;
						} else {
							if (state.backtracking > 0) {
								state.failed = true;
								return retval;
							}
							NoViableAltException nvae_d4s16 = new NoViableAltException("", 43, 16, input, 2);

							throw nvae_d4s16;
						}
					}
					break;
				case 35:
					{
						int LA4_17 = input.LA(2);

						if ((EvaluatePredicate(synpred57_QueryLanguage_fragment))) {
							alt4 = 1;
						} else if ((EvaluatePredicate(synpred58_QueryLanguage_fragment))) {
							alt4 = 2;
						} else {
							if (state.backtracking > 0) {
								state.failed = true;
								return retval;
							}
							NoViableAltException nvae_d4s17 = new NoViableAltException("", 43, 17, input, 2);

							throw nvae_d4s17;
						}
					}
					break;
				case 92:
					{
						int LA4_18 = input.LA(2);

						if ((EvaluatePredicate(synpred57_QueryLanguage_fragment))) {
							alt4 = 1;
						} else if ((EvaluatePredicate(synpred58_QueryLanguage_fragment))) {
							alt4 = 2;
						} else {
							if (state.backtracking > 0) {
								state.failed = true;
								return retval;
							}
							NoViableAltException nvae_d4s18 = new NoViableAltException("", 43, 18, input, 2);

							throw nvae_d4s18;
						}
					}
					break;
				// A first token outside every listed case cannot start any of the three
				// alternatives. During backtracking this only marks the attempt as failed;
				// otherwise it throws.
				default:
					{
						if (state.backtracking > 0) {
							state.failed = true;
							return retval;
						}
						// State 0 marks failure before any predicate was evaluated, unlike the
						// other branches.
						NoViableAltException nvae_d4s0 = new NoViableAltException("", 43, 0, input, 1);

						throw nvae_d4s0;
					}
				}

				// Each branch parses its sub-rule and then requires EOF. Input such as an
				// expression followed by stray tokens therefore fails even when the prefix is
				// valid.
				switch (alt4) {
				case 1:
					{
						// The follow set is pushed around the sub-rule call so that error recovery
						// inside it knows which tokens may come next, and it is popped straight
						// after.
						PushFollow(Follow._expression_in_standAloneExpression2412);
						expression2 = expression();
						PopFollow();
						if (state.failed) return retval;
						// Trees are collected only when not backtracking, because speculative
						// parses must not build or keep AST nodes.
						if (state.backtracking == 0) stream_expression.Add(expression2.Tree);
						// Matching EOF is what forces the expression to span the whole input; a
						// failed match returns early with state.failed set.
						EOF3 = (IToken)Match(input, EOF, Follow._EOF_in_standAloneExpression2414);
						if (state.failed) return retval;
						if (state.backtracking == 0) stream_EOF.Add(EOF3);

						// AST REWRITE
						// elements:         expression
						// rule labels:      retval
						if (state.backtracking == 0) {
							// The tree is reset before the rewrite so that it is rebuilt solely
							// from the collected subtree.
							retval.Tree = root_0;
							RewriteRuleSubtreeStream stream_retval = new RewriteRuleSubtreeStream(adaptor, "rule retval", retval != null ? retval.Tree : null);

							// A nil root acts as a temporary list holder. BecomeRoot makes the
							// sub-rule's subtree the real root, and the EOF token is left out of
							// the result.
							root_0 = (object)adaptor.Nil();
							{
								{
									object root_1 = (object)adaptor.Nil();
									// NextNode takes the single subtree added above; this
									// alternative's stream receives exactly one element per
									// successful parse.
									root_1 = (object)adaptor.BecomeRoot(stream_expression.NextNode(), root_1);

									// The new root is attached to the nil holder.
									// RulePostProcessing later collapses a nil node with one child
									// into that child.
									adaptor.AddChild(root_0, root_1);
								}

							}

							// The rewritten tree is stored here, but it may still be a nil wrapper
							// until post-processing runs after the switch.
							retval.Tree = root_0;
						}
					}
					break;
				// This branch mirrors alternative 1, using atomicExpression as the sub-rule whose
				// tree becomes the result.
				case 2:
					{
						PushFollow(Follow._atomicExpression_in_standAloneExpression2456);
						atomicExpression4 = atomicExpression();
						PopFollow();
						if (state.failed) return retval;
						if (state.backtracking == 0) stream_atomicExpression.Add(atomicExpression4.Tree);
						EOF5 = (IToken)Match(input, EOF, Follow._EOF_in_standAloneExpression2458);
						if (state.failed) return retval;
						if (state.backtracking == 0) stream_EOF.Add(EOF5);

						// AST REWRITE
						// elements:         atomicExpression
						// rule labels:      retval
						if (state.backtracking == 0) {
							retval.Tree = root_0;
							RewriteRuleSubtreeStream stream_retval = new RewriteRuleSubtreeStream(adaptor, "rule retval", retval != null ? retval.Tree : null);

							root_0 = (object)adaptor.Nil();
							{
								{
									object root_1 = (object)adaptor.Nil();
									root_1 = (object)adaptor.BecomeRoot(stream_atomicExpression.NextNode(), root_1);

									adaptor.AddChild(root_0, root_1);
								}

							}

							retval.Tree = root_0;
						}
					}
					break;
				// This branch mirrors alternative 1, using parenthesizedExpression, and is also
				// reached by the no-error fall-through for token 45.
				case 3:
					{
						PushFollow(Follow._parenthesizedExpression_in_standAloneExpression2499);
						parenthesizedExpression6 = parenthesizedExpression();
						PopFollow();
						if (state.failed) return retval;
						if (state.backtracking == 0) stream_parenthesizedExpression.Add(parenthesizedExpression6.Tree);
						EOF7 = (IToken)Match(input, EOF, Follow._EOF_in_standAloneExpression2501);
						if (state.failed) return retval;
						if (state.backtracking == 0) stream_EOF.Add(EOF7);

						// AST REWRITE
						// elements:         parenthesizedExpression
						// rule labels:      retval
						if (state.backtracking == 0) {
							retval.Tree = root_0;
							RewriteRuleSubtreeStream stream_retval = new RewriteRuleSubtreeStream(adaptor, "rule retval", retval != null ? retval.Tree : null);

							root_0 = (object)adaptor.Nil();
							{
								{
									object root_1 = (object)adaptor.Nil();
									root_1 = (object)adaptor.BecomeRoot(stream_parenthesizedExpression.NextNode(), root_1);

									adaptor.AddChild(root_0, root_1);
								}

							}

							retval.Tree = root_0;
						}
					}
					break;

				}
				// The stop boundary is the most recently consumed token, read through a negative
				// lookahead offset.
				retval.Stop = input.LT(-1);

				// Post-processing and token boundaries apply only to real parses; during
				// backtracking no tree exists to finish.
				if (state.backtracking == 0) {
					retval.Tree = (object)adaptor.RulePostProcessing(root_0);
					adaptor.SetTokenBoundaries(retval.Tree, (IToken)retval.Start, (IToken)retval.Stop);
				}
			} catch (RecognitionException re) {
				// Every recognition failure that reaches here, whether from the decision or from a
				// sub-rule, is converted into one exception type carrying both a technical and a
				// friendly message.
				string message = DaldaVia.Data.QueryLanguage.Properties.Resource.QueryLanguage_RecognitionException;
				Exception exception = re;
				// The input stream's string form is passed as the file argument, so the exception
				// carries the parsed text rather than a path.
				string file = input.ToString();
				int line = re.Line;
				int position = re.Index;
				string source = DaldaVia.Data.QueryLanguage.Properties.Resource.QueryLanguage_RecognitionExceptionFriendly;
				// The six positional format arguments are: the unexpected token type name, the
				// actual token type name, the line, the start and stop character indexes, and the
				// token text. An EOF type, or an index of -1, becomes "unknown".
				object[] args = new object[] { (re.UnexpectedType != EOF) ? tokenNames[re.UnexpectedType] : "unknown", (re.Token.Type != EOF) ? tokenNames[re.Token.Type] : "unknown", re.Line, (((CommonToken)re.Token).StartIndex != -1) ? ((CommonToken)re.Token).StartIndex.ToString() : "unknown", (((CommonToken)re.Token).StopIndex != -1) ? ((CommonToken)re.Token).StopIndex.ToString() : "unknown", re.Token.Text };
				// The rule invocation stack is derived from the exception's own stack trace, so it
				// shows the grammar rules that were active at the point of failure.
				string stack = GetRuleInvocationStack(new System.Diagnostics.StackTrace(re));
				string token = re.Token.ToString();
				// The original RecognitionException is kept as the inner exception, and the
				// friendly text is formatted here from the resource pattern and args.
				throw new AntlrSyntaxException(message, exception, file, line, position, string.Format(source, args), stack, token);

			} finally {
				// Memoising only during backtracking records success or failure for rule 30 at the
				// start index. A later speculative attempt at the same position is then answered
				// by AlreadyParsedRule without reparsing.
				if (state.backtracking > 0) {
					Memoize(input, 30, standAloneExpression_StartIndex);
				}
			}
			return retval;
		}
	}
}
