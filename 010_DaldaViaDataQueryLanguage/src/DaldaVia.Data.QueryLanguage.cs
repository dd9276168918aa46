/*
 * Builds syntax-tree nodes for literal values and runs trial parses that let the query parser
 * choose between grammar alternatives. literal() looks at one token, matches it and, when not
 * backtracking, wraps it in a node typed by its literal kind, or hands signed and unsigned numbers
 * to number(). The synpred fragments match a candidate clause or condition without building trees
 * and report only through state.failed. EvaluatePredicate runs one fragment with the backtracking
 * depth raised, then rewinds the input and clears the flag. Outside backtracking, recognition
 * errors in literal() are rethrown as AntlrSyntaxException, with token names taken from tokenNames
 * plus line and character positions.
 */
using System;
using System.Diagnostics;
using Antlr.Runtime;
using Antlr.Runtime.Tree;

namespace DaldaVia.Data.QueryLanguage
{
	public partial class QueryLanguageParser : Parser
	{
		// $ANTLR start "literal"
		// Grammar lines: 1166:1: literal : ( NULL -> ^( LITERALNULL NULL ) | GUIDLITERAL -> ^( LITERALGUID GUIDLITERAL ) | STRINGLITERAL -> ^( LITERALSTRING STRINGLITERAL ) | BOOLEANLITERAL -> ^( LITERALBOOLEAN BOOLEANLITERAL ) | number -> ^( number ) | DATETIMELITERAL -> ^( LITERALDATETIME DATETIMELITERAL ) | DATELITERAL -> ^( LITERALDATE DATELITERAL ) | TIMELITERAL -> ^( LITERALTIME TIMELITERAL ) );
		[GrammarRule("literal")]
		private AstParserRuleReturnScope<object, IToken> literal()
		{
			// The first lookahead token is the rule's start token, which SetTokenBoundaries uses
			// at the end to tie the finished tree to its source range.
			AstParserRuleReturnScope<object, IToken> retval = new AstParserRuleReturnScope<object, IToken>();
			retval.Start = input.LT(1);
			// The token index where the rule begins is the memo key position; the finally block
			// records the outcome at this index so a later attempt at the same spot can skip the
			// work.
			int literal_StartIndex = input.Index;
			// root_0 stays null until a branch builds its tree; during backtracking no branch
			// assigns it, so retval.Tree is left unset.
			object root_0 = null;

			// One holder per literal token kind; only the one for the chosen alternative is filled
			// by Match.
			IToken NULL126 = default(IToken);
			IToken GUIDLITERAL127 = default(IToken);
			IToken STRINGLITERAL128 = default(IToken);
			IToken BOOLEANLITERAL129 = default(IToken);
			IToken DATETIMELITERAL131 = default(IToken);
			IToken DATELITERAL132 = default(IToken);
			IToken TIMELITERAL133 = default(IToken);
			AstParserRuleReturnScope<object, IToken> number130 = default(AstParserRuleReturnScope<object, IToken>);

			// These streams collect a matched token only when backtracking is zero; the rewrite
			// blocks below build their nodes straight from the token variables.
			RewriteRuleTokenStream stream_NULL = new RewriteRuleTokenStream(adaptor, "token NULL");
			RewriteRuleTokenStream stream_GUIDLITERAL = new RewriteRuleTokenStream(adaptor, "token GUIDLITERAL");
			RewriteRuleTokenStream stream_STRINGLITERAL = new RewriteRuleTokenStream(adaptor, "token STRINGLITERAL");
			RewriteRuleTokenStream stream_BOOLEANLITERAL = new RewriteRuleTokenStream(adaptor, "token BOOLEANLITERAL");
			RewriteRuleTokenStream stream_DATETIMELITERAL = new RewriteRuleTokenStream(adaptor, "token DATETIMELITERAL");
			RewriteRuleTokenStream stream_DATELITERAL = new RewriteRuleTokenStream(adaptor, "token DATELITERAL");
			RewriteRuleTokenStream stream_TIMELITERAL = new RewriteRuleTokenStream(adaptor, "token TIMELITERAL");

			try
			{
			// During a trial parse, a rule already tried at this input index returns at once,
			// reusing the memoized outcome instead of matching again; 57 must be the same key that
			// Memoize uses in the finally block.
			if ( (state.backtracking > 0) && AlreadyParsedRule(input, 57) ) { return retval; }
			// 1167:1: ( NULL -> ^( LITERALNULL NULL ) | GUIDLITERAL -> ^( LITERALGUID GUIDLITERAL ) | STRINGLITERAL -> ^( LITERALSTRING STRINGLITERAL ) | BOOLEANLITERAL -> ^( LITERALBOOLEAN BOOLEANLITERAL ) | number -> ^( number ) | DATETIMELITERAL -> ^( LITERALDATETIME DATETIMELITERAL ) | DATELITERAL -> ^( LITERALDATE DATELITERAL ) | TIMELITERAL -> ^( LITERALTIME TIMELITERAL ) )
			int alt25=8;
			// A single token of lookahead is enough to pick the branch because every literal kind
			// starts with its own token type; for example, a STRINGLITERAL token selects
			// alternative 3.
			switch (input.LA(1))
			{
			case NULL:
				{
				alt25=1;
				}
				break;
			case GUIDLITERAL:
				{
				alt25=2;
				}
				break;
			case STRINGLITERAL:
				{
				alt25=3;
				}
				break;
			case BOOLEANLITERAL:
				{
				alt25=4;
				}
				break;
			// Four token types lead to number(), so signed values are accepted here: for "-5" the
			// lookahead is MINUS and alternative 5 is chosen, leaving the sign handling to
			// number().
			case MINUS:
			case PLUS:
			case UNSIGNED_FLOAT:
			case UNSIGNED_INT:
				{
				alt25=5;
				}
				break;
			case DATETIMELITERAL:
				{
				alt25=6;
				}
				break;
			case DATELITERAL:
				{
				alt25=7;
				}
				break;
			case TIMELITERAL:
				{
				alt25=8;
				}
				break;
			default:
				{
					// While backtracking, a token that cannot start a literal only sets the failed
					// flag and returns, so a trial parse can fall back to another alternative
					// without an exception.
					if (state.backtracking > 0) {state.failed = true; return retval;}
					// Outside backtracking the exception goes to the catch block below, which
					// turns it into an AntlrSyntaxException with position details.
					NoViableAltException nvae_d25s0 =
						new NoViableAltException("", 63, 0, input);

					throw nvae_d25s0;
				}
			}

			// Runs the branch picked by the lookahead; each branch first matches its token, and
			// builds a tree only when not backtracking.
			switch (alt25) 
			{
			case 1:
				// DaldaVia.Data.QueryLanguage.g:1167:3: NULL
				{
				// Match consumes the NULL token; if it does not match during backtracking it sets
				// state.failed, and the early return leaves the caller to see the failure.
				NULL126=(IToken)Match(input,NULL,QueryLanguageParser.Follow._NULL_in_literal4206); if (state.failed) return retval; 
				if ( (state.backtracking==0) ) stream_NULL.Add(NULL126);



				// AST REWRITE
				// elements:          
				// token labels:      
				// rule labels:       retval
				// token list labels: 
				// rule list labels:  
				// wildcard labels: 
				if ( (state.backtracking==0) )
				{
				// The rewrite starts from whatever tree the rule has so far, which is still null
				// in this branch.
				retval.Tree = root_0;
				RewriteRuleSubtreeStream stream_retval=new RewriteRuleSubtreeStream(adaptor, "rule retval", retval!=null ? retval.Tree : null);

				// A fresh nil root gathers the rewritten node; RulePostProcessing at the end of
				// the rule unwraps it when it has a single child.
				root_0 = (object)adaptor.Nil();
				// 1167:8: -> ^( LITERALNULL NULL )
				{
					// DaldaVia.Data.QueryLanguage.g:1167:11: ^( LITERALNULL NULL )
					{
					object root_1 = (object)adaptor.Nil();
					// The node takes the type LITERALNULL and is built from the matched NULL
					// token, so it carries that token's text and position rather than the raw NULL
					// type.
					root_1 = (object)adaptor.BecomeRoot((object)adaptor.Create(LITERALNULL, NULL126), root_1);

					// Attaches the single typed node to the nil root, giving the branch exactly
					// one child.
					adaptor.AddChild(root_0, root_1);
					}

				}

				// Stores the rewritten tree; the common tail after the switch post-processes it
				// and sets its token boundaries.
				retval.Tree = root_0;
				}
				}
				break;
			case 2:
				// DaldaVia.Data.QueryLanguage.g:1168:5: GUIDLITERAL
				{
				// A GUIDLITERAL token is consumed here; the exact GUID text is kept on the token,
				// and the node built below is derived from it.
				GUIDLITERAL127=(IToken)Match(input,GUIDLITERAL,QueryLanguageParser.Follow._GUIDLITERAL_in_literal4243); if (state.failed) return retval; 
				if ( (state.backtracking==0) ) stream_GUIDLITERAL.Add(GUIDLITERAL127);



				// AST REWRITE
				// elements:          GUIDLITERAL
				// token labels:      
				// rule labels:       retval
				// token list labels: 
				// rule list labels:  
				// wildcard labels: 
				if ( (state.backtracking==0) )
				{
				retval.Tree = root_0;
				RewriteRuleSubtreeStream stream_retval=new RewriteRuleSubtreeStream(adaptor, "rule retval", retval!=null ? retval.Tree : null);

				root_0 = (object)adaptor.Nil();
				// 1168:17: -> ^( LITERALGUID GUIDLITERAL )
				{
					// DaldaVia.Data.QueryLanguage.g:1168:20: ^( LITERALGUID GUIDLITERAL )
					{
					object root_1 = (object)adaptor.Nil();
					// Same shape as the NULL branch: the result is one node of type LITERALGUID
					// created from the matched GUID token.
					root_1 = (object)adaptor.BecomeRoot((object)adaptor.Create(LITERALGUID, GUIDLITERAL127), root_1);

					adaptor.AddChild(root_0, root_1);
					}

				}

				retval.Tree = root_0;
				}
				}
				break;
			case 3:
				// DaldaVia.Data.QueryLanguage.g:1169:3: STRINGLITERAL
				{
				// A quoted text token is matched here; the node below keeps the matched token, so
				// the literal's text is available from the resulting node.
				STRINGLITERAL128=(IToken)Match(input,STRINGLITERAL,QueryLanguageParser.Follow._STRINGLITERAL_in_literal4279); if (state.failed) return retval; 
				if ( (state.backtracking==0) ) stream_STRINGLITERAL.Add(STRINGLITERAL128);



				// AST REWRITE
				// elements:          STRINGLITERAL
				// token labels:      
				// rule labels:       retval
				// token list labels: 
				// rule list labels:  
				// wildcard labels: 
				if ( (state.backtracking==0) )
				{
				retval.Tree = root_0;
				RewriteRuleSubtreeStream stream_retval=new RewriteRuleSubtreeStream(adaptor, "rule retval", retval!=null ? retval.Tree : null);

				root_0 = (object)adaptor.Nil();
				// 1169:17: -> ^( LITERALSTRING STRINGLITERAL )
				{
					// DaldaVia.Data.QueryLanguage.g:1169:20: ^( LITERALSTRING STRINGLITERAL )
					{
					object root_1 = (object)adaptor.Nil();
					// Builds one LITERALSTRING node from the matched string token and attaches it
					// to the nil root.
					root_1 = (object)adaptor.BecomeRoot((object)adaptor.Create(LITERALSTRING, STRINGLITERAL128), root_1);

					adaptor.AddChild(root_0, root_1);
					}

				}

				retval.Tree = root_0;
				}
				}
				break;
			case 4:
				// DaldaVia.Data.QueryLanguage.g:1170:5: BOOLEANLITERAL
				{
				// A yes/no token is consumed; which of the two values it is stays in the token's
				// text, not in the node type.
				BOOLEANLITERAL129=(IToken)Match(input,BOOLEANLITERAL,QueryLanguageParser.Follow._BOOLEANLITERAL_in_literal4314); if (state.failed) return retval; 
				if ( (state.backtracking==0) ) stream_BOOLEANLITERAL.Add(BOOLEANLITERAL129);



				// AST REWRITE
				// elements:          BOOLEANLITERAL
				// token labels:      
				// rule labels:       retval
				// token list labels: 
				// rule list labels:  
				// wildcard labels: 
				if ( (state.backtracking==0) )
				{
				retval.Tree = root_0;
				RewriteRuleSubtreeStream stream_retval=new RewriteRuleSubtreeStream(adaptor, "rule retval", retval!=null ? retval.Tree : null);

				root_0 = (object)adaptor.Nil();
				// 1170:20: -> ^( LITERALBOOLEAN BOOLEANLITERAL )
				{
					// DaldaVia.Data.QueryLanguage.g:1170:23: ^( LITERALBOOLEAN BOOLEANLITERAL )
					{
					object root_1 = (object)adaptor.Nil();
					// The resulting node is typed LITERALBOOLEAN and built from the matched
					// boolean token.
					root_1 = (object)adaptor.BecomeRoot((object)adaptor.Create(LITERALBOOLEAN, BOOLEANLITERAL129), root_1);

					adaptor.AddChild(root_0, root_1);
					}

				}

				retval.Tree = root_0;
				}
				}
				break;
			case 5:
				// DaldaVia.Data.QueryLanguage.g:1171:5: number
				{
				// Unlike the other branches there is no rewrite: number() builds its own tree,
				// which is added under a nil root and unwrapped by RulePostProcessing.
				root_0 = (object)adaptor.Nil();

				// The follow set is pushed around the nested call so error recovery inside
				// number() knows which tokens may come after a literal.
				PushFollow(QueryLanguageParser.Follow._number_in_literal4347);
				number130 = number();
				PopFollow();
				// A failure inside number() during backtracking is passed up unchanged by
				// returning with state.failed still set.
				if (state.failed) return retval;
				// The child tree is attached only when trees are being built; during a trial parse
				// number130.Tree is not used.
				if ( (state.backtracking==0) ) adaptor.AddChild(root_0, number130.Tree);

				}
				break;
			case 6:
				// DaldaVia.Data.QueryLanguage.g:1172:5: DATETIMELITERAL
				{
				// Date-time, date and time literals are separate token types, so the lexer has
				// already decided which kind this is before this branch runs.
				DATETIMELITERAL131=(IToken)Match(input,DATETIMELITERAL,QueryLanguageParser.Follow._DATETIMELITERAL_in_literal4355); if (state.failed) return retval; 
				if ( (state.backtracking==0) ) stream_DATETIMELITERAL.Add(DATETIMELITERAL131);



				// AST REWRITE
				// elements:          DATETIMELITERAL
				// token labels:      
				// rule labels:       retval
				// token list labels: 
				// rule list labels:  
				// wildcard labels: 
				if ( (state.backtracking==0) )
				{
				retval.Tree = root_0;
				RewriteRuleSubtreeStream stream_retval=new RewriteRuleSubtreeStream(adaptor, "rule retval", retval!=null ? retval.Tree : null);

				root_0 = (object)adaptor.Nil();
				// 1172:21: -> ^( LITERALDATETIME DATETIMELITERAL )
				{
					// DaldaVia.Data.QueryLanguage.g:1172:24: ^( LITERALDATETIME DATETIMELITERAL )
					{
					object root_1 = (object)adaptor.Nil();
					// Builds one LITERALDATETIME node from the matched token, keeping the
					// date-time text on the node.
					root_1 = (object)adaptor.BecomeRoot((object)adaptor.Create(LITERALDATETIME, DATETIMELITERAL131), root_1);

					adaptor.AddChild(root_0, root_1);
					}

				}

				retval.Tree = root_0;
				}
				}
				break;
			case 7:
				// DaldaVia.Data.QueryLanguage.g:1173:5: DATELITERAL
				{
				DATELITERAL132=(IToken)Match(input,DATELITERAL,QueryLanguageParser.Follow._DATELITERAL_in_literal4389); if (state.failed) return retval; 
				if ( (state.backtracking==0) ) stream_DATELITERAL.Add(DATELITERAL132);



				// AST REWRITE
				// elements:          DATELITERAL
				// token labels:      
				// rule labels:       retval
				// token list labels: 
				// rule list labels:  
				// wildcard labels: 
				if ( (state.backtracking==0) )
				{
				retval.Tree = root_0;
				RewriteRuleSubtreeStream stream_retval=new RewriteRuleSubtreeStream(adaptor, "rule retval", retval!=null ? retval.Tree : null);

				root_0 = (object)adaptor.Nil();
				// 1173:17: -> ^( LITERALDATE DATELITERAL )
				{
					// DaldaVia.Data.QueryLanguage.g:1173:20: ^( LITERALDATE DATELITERAL )
					{
					object root_1 = (object)adaptor.Nil();
					// Builds one LITERALDATE node from the matched date token.
					root_1 = (object)adaptor.BecomeRoot((object)adaptor.Create(LITERALDATE, DATELITERAL132), root_1);

					adaptor.AddChild(root_0, root_1);
					}

				}

				retval.Tree = root_0;
				}
				}
				break;
			case 8:
				// DaldaVia.Data.QueryLanguage.g:1174:5: TIMELITERAL
				{
				TIMELITERAL133=(IToken)Match(input,TIMELITERAL,QueryLanguageParser.Follow._TIMELITERAL_in_literal4424); if (state.failed) return retval; 
				if ( (state.backtracking==0) ) stream_TIMELITERAL.Add(TIMELITERAL133);



				// AST REWRITE
				// elements:          TIMELITERAL
				// token labels:      
				// rule labels:       retval
				// token list labels: 
				// rule list labels:  
				// wildcard labels: 
				if ( (state.backtracking==0) )
				{
				retval.Tree = root_0;
				RewriteRuleSubtreeStream stream_retval=new RewriteRuleSubtreeStream(adaptor, "rule retval", retval!=null ? retval.Tree : null);

				root_0 = (object)adaptor.Nil();
				// 1174:17: -> ^( LITERALTIME TIMELITERAL )
				{
					// DaldaVia.Data.QueryLanguage.g:1174:20: ^( LITERALTIME TIMELITERAL )
					{
					object root_1 = (object)adaptor.Nil();
					// Builds one LITERALTIME node from the matched time token.
					root_1 = (object)adaptor.BecomeRoot((object)adaptor.Create(LITERALTIME, TIMELITERAL133), root_1);

					adaptor.AddChild(root_0, root_1);
					}

				}

				retval.Tree = root_0;
				}
				}
				break;

			}
			// LT(-1) is the last consumed token, so Start and Stop together span the whole
			// literal; for a signed number it spans the sign and the digits.
			retval.Stop = input.LT(-1);

			// Tree finishing is skipped during backtracking because no tree was built.
			if ( (state.backtracking==0) )
			{
			// RulePostProcessing turns a nil root with one child into that child, so callers
			// receive a plain literal node instead of a list wrapper.
			retval.Tree = (object)adaptor.RulePostProcessing(root_0);
			adaptor.SetTokenBoundaries(retval.Tree, retval.Start, retval.Stop);
			}
			}

			catch (RecognitionException ex)
			{

				// The plain error text comes from the assembly's resource strings; the friendly
				// text below is a format string filled with six values.
				string errorMsg = DaldaVia.Data.QueryLanguage.Properties.Resource.QueryLanguage_RecognitionException;
				// The arguments are, in order, the unexpected token's name, the current token's
				// name, the line, the start and stop character offsets and the token text; a type
				// or offset of -1 is shown as "unknown" instead of indexing tokenNames with -1.
				string friendlyMsg = string.Format(DaldaVia.Data.QueryLanguage.Properties.Resource.QueryLanguage_RecognitionExceptionFriendly,
													(ex.UnexpectedType != -1 ? tokenNames[ex.UnexpectedType] : "unknown"),
													(ex.Token.Type != -1 ? tokenNames[ex.Token.Type] : "unknown"),
													ex.Line,
													(((CommonToken)ex.Token).StartIndex == -1 ? "unknown" : ((CommonToken)ex.Token).StartIndex.ToString()),
													(((CommonToken)ex.Token).StopIndex == -1 ? "unknown" : ((CommonToken)ex.Token).StopIndex.ToString()),
													ex.Token.Text);
				// The whole input text is passed along so the error can be shown against the query
				// it came from.
				string inputString = input.ToString();
				int errorLine = ex.Line;
				int errorIndex = ex.Index;
				// The stack trace of the caught exception is handed to GetRuleInvocationStack to
				// recover which grammar rules were active when the error occurred.
				StackTrace stackTrace = new StackTrace(ex);
				string currentToken = ex.Token.ToString();
				var ruleInvocationStack = GetRuleInvocationStack(stackTrace);

				// The original RecognitionException is kept as the inner exception, so nothing
				// about it is lost while the friendlier details are added.
				throw new AntlrSyntaxException(errorMsg, ex, inputString, errorLine, errorIndex, friendlyMsg, ruleInvocationStack, currentToken);

			}

			finally
			{
				// Runs on success, failure and exceptions alike, so during a trial parse both good
				// and bad outcomes at this start index are remembered under key 57.
				if (state.backtracking > 0) { Memoize(input, 57, literal_StartIndex); }
			}
			// Outside backtracking retval holds the finished tree; during a trial parse the caller
			// looks only at state.failed.
			return retval;
		}

		// $ANTLR start synpred4_QueryLanguage
		private void synpred4_QueryLanguage_fragment() {
			// DaldaVia.Data.QueryLanguage.g:92:5: ( fromClause ( whereClause )? orderByClause ( skipClause )? ( takeClause )? selectClause )
			// DaldaVia.Data.QueryLanguage.g:92:5: fromClause ( whereClause )? orderByClause ( skipClause )? ( takeClause )? selectClause
			{
			// The fragment succeeds only if fromClause, an optional where clause, a required
			// order-by clause, optional skip and take clauses and a select clause follow in that
			// exact order, with nothing skipped.
			PushFollow(QueryLanguageParser.Follow._fromClause_in_synpred4_QueryLanguage808);
			fromClause();
			PopFollow();
			// Each step returns at the first failure and leaves state.failed set, which is the
			// only result the fragment reports.
			if (state.failed) return;
			// DaldaVia.Data.QueryLanguage.g:92:16: ( whereClause )?
			int alt56=2;
			try 
			{
			int LA56_0 = input.LA(1);

			// One token of lookahead decides the optional part: where clause parsing is tried only
			// when the next token is WHERE, otherwise the fragment moves straight to the order-by
			// clause.
			if ((LA56_0==WHERE))
			{
				alt56=1;
			}
			} finally {DebugExitSubRule(56);}
			switch (alt56) 
			{
			case 1:
				// DaldaVia.Data.QueryLanguage.g:0:0: whereClause
				{
				PushFollow(QueryLanguageParser.Follow._whereClause_in_synpred4_QueryLanguage810);
				whereClause();
				PopFollow();
				if (state.failed) return;
				}
				break;

			}


			// orderByClause is not optional here, so input without an order-by clause makes this
			// trial fail and lets the caller choose a different alternative.
			PushFollow(QueryLanguageParser.Follow._orderByClause_in_synpred4_QueryLanguage813);
			orderByClause();
			PopFollow();
			if (state.failed) return;
			// DaldaVia.Data.QueryLanguage.g:92:29: ( skipClause )?
			int alt57=2;
			try 
			{
			int LA57_0 = input.LA(1);

			// A skip clause is attempted only when the next token is SKIP; the take clause below
			// follows the same pattern with TAKE.
			if ((LA57_0==SKIP))
			{
				alt57=1;
			}
			} finally {DebugExitSubRule(57);}
			switch (alt57) 
			{
			case 1:
				// DaldaVia.Data.QueryLanguage.g:0:0: skipClause
				{
				PushFollow(QueryLanguageParser.Follow._skipClause_in_synpred4_QueryLanguage815);
				skipClause();
				PopFollow();
				if (state.failed) return;
				}
				break;

			}


			// DaldaVia.Data.QueryLanguage.g:92:41: ( takeClause )?
			int alt58=2;
			try 
			{
			int LA58_0 = input.LA(1);

			if ((LA58_0==TAKE))
			{
				alt58=1;
			}
			} finally {DebugExitSubRule(58);}
			switch (alt58) 
			{
			case 1:
				// DaldaVia.Data.QueryLanguage.g:0:0: takeClause
				{
				PushFollow(QueryLanguageParser.Follow._takeClause_in_synpred4_QueryLanguage818);
				takeClause();
				PopFollow();
				if (state.failed) return;
				}
				break;

			}


			// The select clause must come last; for example from, where, order by, take and select
			// succeeds, while take placed before skip does not, because skip is checked only once,
			// before take.
			PushFollow(QueryLanguageParser.Follow._selectClause_in_synpred4_QueryLanguage821);
			selectClause();
			PopFollow();
			if (state.failed) return;
			}

		}
		// $ANTLR end synpred4_QueryLanguage

		// $ANTLR start synpred9_QueryLanguage
		private void synpred9_QueryLanguage_fragment()
		 {
			// DaldaVia.Data.QueryLanguage.g:95:5: ( LEFTROUNDBR fromClause ( whereClause )? nestedSelectClause RIGHTROUNDBR )
			// DaldaVia.Data.QueryLanguage.g:95:5: LEFTROUNDBR fromClause ( whereClause )? nestedSelectClause RIGHTROUNDBR
			{
			// Tests for a nested query in round brackets: opening bracket, from clause, optional
			// where clause, nested select clause and closing bracket.
			Match(input,LEFTROUNDBR,QueryLanguageParser.Follow._LEFTROUNDBR_in_synpred9_QueryLanguage922); if (state.failed) return;
			PushFollow(QueryLanguageParser.Follow._fromClause_in_synpred9_QueryLanguage924);
			fromClause();
			PopFollow();
			if (state.failed) return;
			// DaldaVia.Data.QueryLanguage.g:95:27: ( whereClause )?
			int alt61=2;
			try 
			{
			int LA61_0 = input.LA(1);

			if ((LA61_0==WHERE))
			{
				alt61=1;
			}
			} finally {DebugExitSubRule(61);}
			switch (alt61) 
			{
			case 1:
				// DaldaVia.Data.QueryLanguage.g:0:0: whereClause
				{
				PushFollow(QueryLanguageParser.Follow._whereClause_in_synpred9_QueryLanguage926);
				whereClause();
				PopFollow();
				if (state.failed) return;
				}
				break;

			}


			PushFollow(QueryLanguageParser.Follow._nestedSelectClause_in_synpred9_QueryLanguage929);
			nestedSelectClause();
			PopFollow();
			if (state.failed) return;
			// The closing bracket must directly follow the nested select clause; any extra token
			// before it makes the trial fail.
			Match(input,RIGHTROUNDBR,QueryLanguageParser.Follow._RIGHTROUNDBR_in_synpred9_QueryLanguage931); if (state.failed) return;
			}

		}
		// $ANTLR end synpred9_QueryLanguage

		// $ANTLR start synpred30_QueryLanguage
		private void synpred30_QueryLanguage_fragment() {
			// DaldaVia.Data.QueryLanguage.g:663:4: ( equalityExpression )
			// DaldaVia.Data.QueryLanguage.g:663:4: equalityExpression
			{
			// Tests only whether an equality expression can be parsed at the current position; no
			// trees are built and the input is rewound by the caller.
			PushFollow(QueryLanguageParser.Follow._equalityExpression_in_synpred30_QueryLanguage2077);
			equalityExpression();
			PopFollow();
			if (state.failed) return;
			}

		}
		// $ANTLR end synpred30_QueryLanguage

		// $ANTLR start synpred34_QueryLanguage
		private void synpred34_QueryLanguage_fragment() {
			// DaldaVia.Data.QueryLanguage.g:670:4: ( inExpression )
			// DaldaVia.Data.QueryLanguage.g:670:4: inExpression
			{
			// Succeeds when an IN expression can be parsed here.
			PushFollow(QueryLanguageParser.Follow._inExpression_in_synpred34_QueryLanguage2165);
			inExpression();
			PopFollow();
			if (state.failed) return;
			}

		}
		// $ANTLR end synpred34_QueryLanguage

		// $ANTLR start synpred35_QueryLanguage
		private void synpred35_QueryLanguage_fragment() {
			// DaldaVia.Data.QueryLanguage.g:671:4: ( notInExpression )
			// DaldaVia.Data.QueryLanguage.g:671:4: notInExpression
			{
			// Succeeds when a NOT IN expression can be parsed here; it is tested separately from
			// the IN form because it starts with the same atomic expression.
			PushFollow(QueryLanguageParser.Follow._notInExpression_in_synpred35_QueryLanguage2171);
			notInExpression();
			PopFollow();
			if (state.failed) return;
			}

		}
		// $ANTLR end synpred35_QueryLanguage

		// $ANTLR start synpred36_QueryLanguage
		private void synpred36_QueryLanguage_fragment() {
			// DaldaVia.Data.QueryLanguage.g:672:4: ( likeExpression )
			// DaldaVia.Data.QueryLanguage.g:672:4: likeExpression
			{
			// Succeeds when a LIKE expression can be parsed here.
			PushFollow(QueryLanguageParser.Follow._likeExpression_in_synpred36_QueryLanguage2177);
			likeExpression();
			PopFollow();
			if (state.failed) return;
			}

		}
		// $ANTLR end synpred36_QueryLanguage

		// $ANTLR start synpred57_QueryLanguage
		private void synpred57_QueryLanguage_fragment() {
			// DaldaVia.Data.QueryLanguage.g:1031:4: ( expression EOF )
			// DaldaVia.Data.QueryLanguage.g:1031:4: expression EOF
			{
			// Requiring EOF right after the expression means the trial succeeds only when the
			// expression uses up all remaining input; with a stray token after it, the EOF match
			// fails.
			PushFollow(QueryLanguageParser.Follow._expression_in_synpred57_QueryLanguage2412);
			expression();
			PopFollow();
			if (state.failed) return;
			Match(input,EOF,QueryLanguageParser.Follow._EOF_in_synpred57_QueryLanguage2414); if (state.failed) return;
			}

		}
		// $ANTLR end synpred57_QueryLanguage

		// $ANTLR start synpred58_QueryLanguage
		private void synpred58_QueryLanguage_fragment() {
			// DaldaVia.Data.QueryLanguage.g:1034:4: ( atomicExpression EOF )
			// DaldaVia.Data.QueryLanguage.g:1034:4: atomicExpression EOF
			{
			// Same as the previous test, but for a single atomic expression followed by the end of
			// input.
			PushFollow(QueryLanguageParser.Follow._atomicExpression_in_synpred58_QueryLanguage2456);
			atomicExpression();
			PopFollow();
			if (state.failed) return;
			Match(input,EOF,QueryLanguageParser.Follow._EOF_in_synpred58_QueryLanguage2458); if (state.failed) return;
			}

		}
		// $ANTLR end synpred58_QueryLanguage

		// $ANTLR start synpred59_QueryLanguage
		private void synpred59_QueryLanguage_fragment() {
			// DaldaVia.Data.QueryLanguage.g:1094:4: ( conditionalOrExpression )
			// DaldaVia.Data.QueryLanguage.g:1094:4: conditionalOrExpression
			{
			// This and the following single-rule tests each try one kind of expression at the
			// current position: or-condition, nested statement, function call, aggregation call,
			// bracketed expression, member access, literal, environment access and parameter
			// access.
			PushFollow(QueryLanguageParser.Follow._conditionalOrExpression_in_synpred59_QueryLanguage2547);
			conditionalOrExpression();
			PopFollow();
			if (state.failed) return;
			}

		}
		// $ANTLR end synpred59_QueryLanguage

		// $ANTLR start synpred60_QueryLanguage
		private void synpred60_QueryLanguage_fragment() {
			// DaldaVia.Data.QueryLanguage.g:1095:4: ( nestedStatement )
			// DaldaVia.Data.QueryLanguage.g:1095:4: nestedStatement
			{
			PushFollow(QueryLanguageParser.Follow._nestedStatement_in_synpred60_QueryLanguage2553);
			nestedStatement();
			PopFollow();
			if (state.failed) return;
			}

		}
		// $ANTLR end synpred60_QueryLanguage

		// $ANTLR start synpred61_QueryLanguage
		private void synpred61_QueryLanguage_fragment() {
			// DaldaVia.Data.QueryLanguage.g:1096:4: ( functionCall )
			// DaldaVia.Data.QueryLanguage.g:1096:4: functionCall
			{
			PushFollow(QueryLanguageParser.Follow._functionCall_in_synpred61_QueryLanguage2559);
			functionCall();
			PopFollow();
			if (state.failed) return;
			}

		}
		// $ANTLR end synpred61_QueryLanguage

		// $ANTLR start synpred62_QueryLanguage
		private void synpred62_QueryLanguage_fragment() {
			// DaldaVia.Data.QueryLanguage.g:1097:4: ( aggregationFunctionCall )
			// DaldaVia.Data.QueryLanguage.g:1097:4: aggregationFunctionCall
			{
			PushFollow(QueryLanguageParser.Follow._aggregationFunctionCall_in_synpred62_QueryLanguage2565);
			aggregationFunctionCall();
			PopFollow();
			if (state.failed) return;
			}

		}
		// $ANTLR end synpred62_QueryLanguage

		// $ANTLR start synpred63_QueryLanguage
		private void synpred63_QueryLanguage_fragment() {
			// DaldaVia.Data.QueryLanguage.g:1098:4: ( parenthesizedExpression )
			// DaldaVia.Data.QueryLanguage.g:1098:4: parenthesizedExpression
			{
			PushFollow(QueryLanguageParser.Follow._parenthesizedExpression_in_synpred63_QueryLanguage2571);
			parenthesizedExpression();
			PopFollow();
			if (state.failed) return;
			}

		}
		// $ANTLR end synpred63_QueryLanguage

		// $ANTLR start synpred64_QueryLanguage
		private void synpred64_QueryLanguage_fragment() {
			// DaldaVia.Data.QueryLanguage.g:1099:4: ( memberAccess )
			// DaldaVia.Data.QueryLanguage.g:1099:4: memberAccess
			{
			PushFollow(QueryLanguageParser.Follow._memberAccess_in_synpred64_QueryLanguage2577);
			memberAccess();
			PopFollow();
			if (state.failed) return;
			}

		}
		// $ANTLR end synpred64_QueryLanguage

		// $ANTLR start synpred65_QueryLanguage
		private void synpred65_QueryLanguage_fragment() {
			// DaldaVia.Data.QueryLanguage.g:1100:4: ( literal )
			// DaldaVia.Data.QueryLanguage.g:1100:4: literal
			{
			// Runs literal() in trial mode; there literal() neither throws nor builds nodes, and
			// its memoized outcome at this index is reused if the real parse tries it again.
			PushFollow(QueryLanguageParser.Follow._literal_in_synpred65_QueryLanguage2583);
			literal();
			PopFollow();
			if (state.failed) return;
			}

		}
		// $ANTLR end synpred65_QueryLanguage

		// $ANTLR start synpred66_QueryLanguage
		private void synpred66_QueryLanguage_fragment() {
			// DaldaVia.Data.QueryLanguage.g:1101:4: ( environmentAccess )
			// DaldaVia.Data.QueryLanguage.g:1101:4: environmentAccess
			{
			PushFollow(QueryLanguageParser.Follow._environmentAccess_in_synpred66_QueryLanguage2589);
			environmentAccess();
			PopFollow();
			if (state.failed) return;
			}

		}
		// $ANTLR end synpred66_QueryLanguage

		// $ANTLR start synpred67_QueryLanguage
		private void synpred67_QueryLanguage_fragment() {
			// DaldaVia.Data.QueryLanguage.g:1102:4: ( parameterAccess )
			// DaldaVia.Data.QueryLanguage.g:1102:4: parameterAccess
			{
			PushFollow(QueryLanguageParser.Follow._parameterAccess_in_synpred67_QueryLanguage2595);
			parameterAccess();
			PopFollow();
			if (state.failed) return;
			}

		}
		// $ANTLR end synpred67_QueryLanguage

		// $ANTLR start synpred68_QueryLanguage
		private void synpred68_QueryLanguage_fragment() {
			// DaldaVia.Data.QueryLanguage.g:1112:4: ( DOT IDENTIFIER )
			// DaldaVia.Data.QueryLanguage.g:1112:4: DOT IDENTIFIER
			{
			// Tests whether the input continues with a dot followed by a name, so a member access
			// can decide whether to take one more step.
			Match(input,DOT,QueryLanguageParser.Follow._DOT_in_synpred68_QueryLanguage2635); if (state.failed) return;
			Match(input,IDENTIFIER,QueryLanguageParser.Follow._IDENTIFIER_in_synpred68_QueryLanguage2637); if (state.failed) return;
			}

		}
		// $ANTLR end synpred68_QueryLanguage

		// $ANTLR start synpred89_QueryLanguage
		private void synpred89_QueryLanguage_fragment() {
			// DaldaVia.Data.QueryLanguage.g:1239:4: ( atomicExpression IN parameterAccess )
			// DaldaVia.Data.QueryLanguage.g:1239:4: atomicExpression IN parameterAccess
			{
			// Tests the IN form whose right side is a parameter access.
			PushFollow(QueryLanguageParser.Follow._atomicExpression_in_synpred89_QueryLanguage3645);
			atomicExpression();
			PopFollow();
			if (state.failed) return;
			Match(input,IN,QueryLanguageParser.Follow._IN_in_synpred89_QueryLanguage3647); if (state.failed) return;
			PushFollow(QueryLanguageParser.Follow._parameterAccess_in_synpred89_QueryLanguage3650);
			parameterAccess();
			PopFollow();
			if (state.failed) return;
			}

		}
		// $ANTLR end synpred89_QueryLanguage

		// $ANTLR start synpred90_QueryLanguage
		private void synpred90_QueryLanguage_fragment() {
			// DaldaVia.Data.QueryLanguage.g:1242:4: ( atomicExpression IN set )
			// DaldaVia.Data.QueryLanguage.g:1242:4: atomicExpression IN set
			{
			// Tests the IN form whose right side is parsed by set().
			PushFollow(QueryLanguageParser.Follow._atomicExpression_in_synpred90_QueryLanguage3656);
			atomicExpression();
			PopFollow();
			if (state.failed) return;
			Match(input,IN,QueryLanguageParser.Follow._IN_in_synpred90_QueryLanguage3658); if (state.failed) return;
			PushFollow(QueryLanguageParser.Follow._set_in_synpred90_QueryLanguage3660);
			set();
			PopFollow();
			if (state.failed) return;
			}

		}
		// $ANTLR end synpred90_QueryLanguage

		// $ANTLR start synpred92_QueryLanguage
		private void synpred92_QueryLanguage_fragment() {
			// DaldaVia.Data.QueryLanguage.g:1245:4: ( atomicExpression IN LEFTROUNDBR expression ( ',' expression )* RIGHTROUNDBR )
			// DaldaVia.Data.QueryLanguage.g:1245:4: atomicExpression IN LEFTROUNDBR expression ( ',' expression )* RIGHTROUNDBR
			{
			// Tests the IN form with a bracketed list of one or more expressions, separated by
			// commas.
			PushFollow(QueryLanguageParser.Follow._atomicExpression_in_synpred92_QueryLanguage3700);
			atomicExpression();
			PopFollow();
			if (state.failed) return;
			Match(input,IN,QueryLanguageParser.Follow._IN_in_synpred92_QueryLanguage3702); if (state.failed) return;
			Match(input,LEFTROUNDBR,QueryLanguageParser.Follow._LEFTROUNDBR_in_synpred92_QueryLanguage3704); if (state.failed) return;
			PushFollow(QueryLanguageParser.Follow._expression_in_synpred92_QueryLanguage3706);
			expression();
			PopFollow();
			if (state.failed) return;
			try
			{

			    bool loop87 = true;
			    while (loop87)
			    {
			        int alt87 = 2;
			        try 
			        {
			        int LA87_0 = input.LA(1);

			        // Token type 110 is the "','" entry in tokenNames; each comma found adds one
			        // more expression, so "x IN (1, 2, 3)" runs the loop twice and then stops at
			        // the closing bracket.
			        if ((LA87_0==110))
			        {
			            alt87 = 1;
			        }


			        } finally {DebugExitSubRule(87);}
			        switch (alt87)
			    	{
			    	case 1:
			    	    // DaldaVia.Data.QueryLanguage.g:1245:48: ',' expression
			    	    {
			    	    Match(input,110,QueryLanguageParser.Follow._110_in_synpred92_QueryLanguage3710); if (state.failed) return;
			    	    PushFollow(QueryLanguageParser.Follow._expression_in_synpred92_QueryLanguage3712);
			    	    expression();
			    	    PopFollow();
			    	    if (state.failed) return;

			    	    }
			    	    break;

			    	// Any token other than a comma ends the list; a missing closing bracket is
			    	// then caught by the RIGHTROUNDBR match that follows.
			    	default:
			    	    loop87 = false;
			    	    break;
			        }
			    }


			} finally {DebugExitSubRule(87);}

			Match(input,RIGHTROUNDBR,QueryLanguageParser.Follow._RIGHTROUNDBR_in_synpred92_QueryLanguage3717); if (state.failed) return;
			}

		}
		// $ANTLR end synpred92_QueryLanguage

		// $ANTLR start synpred93_QueryLanguage
		private void synpred93_QueryLanguage_fragment() {
			// DaldaVia.Data.QueryLanguage.g:1256:4: ( atomicExpression notInLiteral parameterAccess )
			// DaldaVia.Data.QueryLanguage.g:1256:4: atomicExpression notInLiteral parameterAccess
			{
			// The NOT IN tests mirror the three IN forms, with notInLiteral in place of the IN
			// token.
			PushFollow(QueryLanguageParser.Follow._atomicExpression_in_synpred93_QueryLanguage3794);
			atomicExpression();
			PopFollow();
			if (state.failed) return;
			PushFollow(QueryLanguageParser.Follow._notInLiteral_in_synpred93_QueryLanguage3796);
			notInLiteral();
			PopFollow();
			if (state.failed) return;
			PushFollow(QueryLanguageParser.Follow._parameterAccess_in_synpred93_QueryLanguage3799);
			parameterAccess();
			PopFollow();
			if (state.failed) return;
			}

		}
		// $ANTLR end synpred93_QueryLanguage

		// $ANTLR start synpred94_QueryLanguage
		private void synpred94_QueryLanguage_fragment() {
			// DaldaVia.Data.QueryLanguage.g:1259:4: ( atomicExpression notInLiteral set )
			// DaldaVia.Data.QueryLanguage.g:1259:4: atomicExpression notInLiteral set
			{
			PushFollow(QueryLanguageParser.Follow._atomicExpression_in_synpred94_QueryLanguage3805);
			atomicExpression();
			PopFollow();
			if (state.failed) return;
			PushFollow(QueryLanguageParser.Follow._notInLiteral_in_synpred94_QueryLanguage3807);
			notInLiteral();
			PopFollow();
			if (state.failed) return;
			PushFollow(QueryLanguageParser.Follow._set_in_synpred94_QueryLanguage3809);
			set();
			PopFollow();
			if (state.failed) return;
			}

		}
		// $ANTLR end synpred94_QueryLanguage

		// $ANTLR start synpred96_QueryLanguage
		private void synpred96_QueryLanguage_fragment() {
			// DaldaVia.Data.QueryLanguage.g:1262:4: ( atomicExpression notInLiteral LEFTROUNDBR expression ( ',' expression )* RIGHTROUNDBR )
			// DaldaVia.Data.QueryLanguage.g:1262:4: atomicExpression notInLiteral LEFTROUNDBR expression ( ',' expression )* RIGHTROUNDBR
			{
			PushFollow(QueryLanguageParser.Follow._atomicExpression_in_synpred96_QueryLanguage3847);
			atomicExpression();
			PopFollow();
			if (state.failed) return;
			PushFollow(QueryLanguageParser.Follow._notInLiteral_in_synpred96_QueryLanguage3849);
			notInLiteral();
			PopFollow();
			if (state.failed) return;
			Match(input,LEFTROUNDBR,QueryLanguageParser.Follow._LEFTROUNDBR_in_synpred96_QueryLanguage3851); if (state.failed) return;
			PushFollow(QueryLanguageParser.Follow._expression_in_synpred96_QueryLanguage3853);
			expression();
			PopFollow();
			if (state.failed) return;
			try
			{

			    bool loop88 = true;
			    while (loop88)
			    {
			        int alt88 = 2;
			        try 
			        {
			        int LA88_0 = input.LA(1);

			        // Same comma test as in the IN list: type 110 is the "','" entry, and any
			        // other token ends the loop.
			        if ((LA88_0==110))
			        {
			            alt88 = 1;
			        }


			        } finally {DebugExitSubRule(88);}
			        switch (alt88)
			    	{
			    	case 1:
			    	    // DaldaVia.Data.QueryLanguage.g:1262:61: ',' expression
			    	    {
			    	    Match(input,110,QueryLanguageParser.Follow._110_in_synpred96_QueryLanguage3857); if (state.failed) return;
			    	    PushFollow(QueryLanguageParser.Follow._expression_in_synpred96_QueryLanguage3859);
			    	    expression();
			    	    PopFollow();
			    	    if (state.failed) return;

			    	    }
			    	    break;

			    	default:
			    	    loop88 = false;
			    	    break;
			        }
			    }


			} finally {DebugExitSubRule(88);}

			Match(input,RIGHTROUNDBR,QueryLanguageParser.Follow._RIGHTROUNDBR_in_synpred96_QueryLanguage3864); if (state.failed) return;
			}

		}
		// $ANTLR end synpred96_QueryLanguage

		// $ANTLR start synpred98_QueryLanguage
		private void synpred98_QueryLanguage_fragment() {
			// DaldaVia.Data.QueryLanguage.g:1274:4: ( atomicExpression LIKE atomicExpression )
			// DaldaVia.Data.QueryLanguage.g:1274:4: atomicExpression LIKE atomicExpression
			{
			// Tests atomicExpression LIKE atomicExpression; both sides must be atomic, so a
			// composite left side makes this trial fail.
			PushFollow(QueryLanguageParser.Follow._atomicExpression_in_synpred98_QueryLanguage3982);
			atomicExpression();
			PopFollow();
			if (state.failed) return;
			Match(input,LIKE,QueryLanguageParser.Follow._LIKE_in_synpred98_QueryLanguage3984); if (state.failed) return;
			PushFollow(QueryLanguageParser.Follow._atomicExpression_in_synpred98_QueryLanguage3986);
			atomicExpression();
			PopFollow();
			if (state.failed) return;
			}

		}
		// $ANTLR end synpred98_QueryLanguage

		#region Fragment predicate helper methods
		private bool EvaluatePredicate(System.Action fragment)
		{
			// Runs a fragment as a trial parse and reports whether it matched, always leaving the
			// input position and backtracking state as they were before the call.
			bool success = false;
			// Raising the backtracking depth makes the called rules set state.failed instead of
			// throwing and skip all tree building.
			state.backtracking++;
			// The mark records the current input position so the rewind below undoes every token
			// the fragment consumed.
			int start = input.Mark();
			try
			{
				fragment();
			}
			catch (RecognitionException e)
			{
				// A recognition exception thrown during a trial is written to standard error and
				// not rethrown; the result is then read from state.failed alone.
				System.Console.Error.WriteLine("impossible: " + e);
			}
			// The outcome is read before the flag is cleared; for example, if the fragment stopped
			// on a missing closing bracket, state.failed is true and the result is false.
			success = !state.failed;
			input.Rewind(start);
			state.backtracking--;
			// The flag is cleared so the outcome of the trial does not leak into the real parse
			// that follows.
			state.failed = false;
			return success;
		}
		#endregion

		/// <summary>
		/// Sets up the parser's prediction tables: the base set-up runs first, then dfa42 is
		/// created bound to this parser instance.
		/// </summary>
		protected override void InitDFAs()
		{
			base.InitDFAs();
			dfa42 = new QueryLanguageParser.DFA42(this);
		}

		/// <summary>
		/// A token type number is its index in this array, so the error message prints type 110 as
		/// "','". The first four entries are runtime markers, and quoted entries are literal tokens
		/// from the grammar.
		/// </summary>
		internal static readonly string[] tokenNames = new string[]
		{
			"<invalid>", "<EOR>", "<DOWN>", "<UP>", "AGGREGATIONFUNCTION", "AND", "ASC", "AVG", "BINARYOPERATOR", "BOOLEANLITERAL",
			"BY", "COMMENT", "COMPARISON", "CORRELATION", "COUNT", "COUNTDISTINCT", "DATELITERAL", "DATETIMELITERAL", "DATETIMENUM", "DEAD",
			"DESC", "DIFFERENT", "DIV", "DOT", "DOUBLEQUOTEDSTRING", "ENVIRONMENTACCESS", "EQUAL", "ESC_DOUBLEQUOTE", "ESC_SINGLEQUOTE", "FROM",
			"FUNCTION", "GREATERTHAN", "GTEQ", "GUIDLITERAL", "GUIDPART", "HASCHANGED", "HASH", "HEX_DIGIT", "IDENTIFIER", "IN",
			"INCLUDE", "INCLUDEALL", "INCLUDECONDITIONAL", "INLITERALLIST", "LEFTCURLYBR", "LEFTROUNDBR", "LESSTHAN", "LIKE", "LITERALBOOLEAN", "LITERALDATE",
			"LITERALDATETIME", "LITERALDIV", "LITERALGUID", "LITERALMINUS", "LITERALMOD", "LITERALMULT", "LITERALNULL", "LITERALNUMERIC", "LITERALORDERBY", "LITERALPLUS",
			"LITERALSTRING", "LITERALTIME", "LOGICALOPERATOR", "LTEQ", "MAX", "MEMBERACCESS", "MEMBERDECLARATOR", "MIN", "MINUS", "MOD",
			"MULT", "NEW", "NEWLINE", "NEWWITHLITERAL", "NOT", "NOTIN", "NOTLIKE", "NULL", "OR", "ORDER",
			"ORDERBY", "ORDERBYEXPRESSION", "ORDERBYLEXER", "PARAMETERACCESS", "PLAINDATELITERAL", "PLAINTIMELITERAL", "PLUS", "QUERYOPTION", "RIGHTCURLYBR", "RIGHTROUNDBR",
			"SELECT", "SELECTLIST", "SET", "SINGLEQUOTEDSTRING", "SKIP", "SOURCE", "STMT", "STRING", "STRINGLITERAL", "SUM",
			"TAKE", "TIMELITERAL", "Top", "UNSIGNED_FLOAT", "UNSIGNED_INT", "VERSIONINFOONLY", "WHERE", "WHITESPACE", "WITH", "YEARLITERAL",
			"','", "':'", "'@'"
		};
	}
}
