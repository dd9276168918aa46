/*
 * Parses three rules from the shared token stream `input` and builds trees for them through the
 * shared `adaptor`. The first is a change-check call made of an identifier and three expressions.
 * The second is a select list whose entries are each parsed by the third rule,
 * memberDeclaratorLiteral. Each rule records its first token, then matches tokens or calls
 * sub-rules in order, and builds tree nodes only when state.backtracking is zero. While
 * speculating, a rule reports failure through state.failed and memoizes its outcome by start
 * position. Outside speculation, every rule turns a RecognitionException into an
 * AntlrSyntaxException that carries the line, character range and rule stack.
 */
namespace DaldaVia.Data.QueryLanguage
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using Antlr.Runtime;
	using Hashtable = System.Collections.Hashtable;
	using IDictionary = System.Collections.IDictionary;
	using DictionaryEntry = System.Collections.DictionaryEntry;

	using Antlr.Runtime.Tree;

public partial class QueryLanguageParser : Parser
{
	// $ANTLR start "hasChangedFunction"
	// C:\\src\\daldaVia\\Data\\QueryLanguage\\QueryLanguage.g:1101:1: hasChangedFunction : HASCHANGED LEFTROUNDBR IDENTIFIER ',' expression ',' expression ',' expression RIGHTROUNDBR -> ^( HASCHANGED IDENTIFIER expression expression expression ) ;

	[GrammarRule("hasChangedFunction")]
	private AstParserRuleReturnScope<object, IToken> hasChangedFunction()
	{
		// retval carries the rule's tree and its first and last tokens. Start is read before
		// anything is consumed, so the token boundaries set at the end cover the whole call.
		AstParserRuleReturnScope<object, IToken> retval = new AstParserRuleReturnScope<object, IToken>();
		retval.Start = (IToken)input.LT(1);
		// This is the token index where the rule began. The finally block memoizes under this
		// index, so a later speculative attempt at the same position can jump straight to the
		// recorded outcome.
		int hasChangedFunction_StartIndex = input.Index;

		object root_0 = null;

		IToken HASCHANGED260 = null;
		IToken LEFTROUNDBR261 = null;
		IToken IDENTIFIER262 = null;
		IToken char_literal263 = null;
		IToken char_literal265 = null;
		IToken char_literal267 = null;
		IToken RIGHTROUNDBR269 = null;
		AstParserRuleReturnScope<object, IToken> expression264 = default(AstParserRuleReturnScope<object, IToken>);
		AstParserRuleReturnScope<object, IToken> expression266 = default(AstParserRuleReturnScope<object, IToken>);
		AstParserRuleReturnScope<object, IToken> expression268 = default(AstParserRuleReturnScope<object, IToken>);

		object HASCHANGED260_tree=null;
		object LEFTROUNDBR261_tree=null;
		object IDENTIFIER262_tree=null;
		object char_literal263_tree=null;
		object char_literal265_tree=null;
		object char_literal267_tree=null;
		object RIGHTROUNDBR269_tree=null;
		// Rewrite streams collect matched tokens and sub-trees so the rewrite below can rebuild
		// them in a new shape. NextNode and NextTree hand items back in the order they were added.
		RewriteRuleTokenStream stream_HASCHANGED = new RewriteRuleTokenStream(adaptor,"token HASCHANGED");
		RewriteRuleTokenStream stream_LEFTROUNDBR = new RewriteRuleTokenStream(adaptor,"token LEFTROUNDBR");
		RewriteRuleTokenStream stream_IDENTIFIER = new RewriteRuleTokenStream(adaptor,"token IDENTIFIER");
		// The 110, LEFTROUNDBR and RIGHTROUNDBR streams are filled but never read by the rewrite,
		// so brackets and separators leave no node in the tree.
		RewriteRuleTokenStream stream_110 = new RewriteRuleTokenStream(adaptor,"token 110");
		RewriteRuleTokenStream stream_RIGHTROUNDBR = new RewriteRuleTokenStream(adaptor,"token RIGHTROUNDBR");
		RewriteRuleSubtreeStream stream_expression = new RewriteRuleSubtreeStream(adaptor,"rule expression");
		try 
    	{
    	    // While speculating, a memo entry for rule 42 at this index means the attempt was
    	    // already made. AlreadyParsedRule then moves input past the earlier match, or marks
    	    // failure, and the rule returns without building anything.
    	    if ( state.backtracking > 0 && AlreadyParsedRule(input, 42) )
    	    {
    	    	return retval;
    	    }
			// C:\\src\\daldaVia\\Data\\QueryLanguage\\QueryLanguage.g:1102:2: ( HASCHANGED LEFTROUNDBR IDENTIFIER ',' expression ',' expression ',' expression RIGHTROUNDBR -> ^( HASCHANGED IDENTIFIER expression expression expression ) )
			// C:\\src\\daldaVia\\Data\\QueryLanguage\\QueryLanguage.g:1103:2: HASCHANGED LEFTROUNDBR IDENTIFIER ',' expression ',' expression ',' expression RIGHTROUNDBR
			{
			// Each Match consumes the expected token or flags a mismatch. While backtracking, a
			// mismatch only sets state.failed, so every step checks it and returns early instead
			// of continuing on a bad prefix.
			HASCHANGED260=(IToken)Match(input,HASCHANGED,Follow._HASCHANGED_in_hasChangedFunction3255); if (state.failed) return retval; 
			// Tokens are recorded for tree building only outside speculation, so predicate trials
			// never allocate nodes.
			if ( state.backtracking == 0 ) stream_HASCHANGED.Add(HASCHANGED260);

			LEFTROUNDBR261=(IToken)Match(input,LEFTROUNDBR,Follow._LEFTROUNDBR_in_hasChangedFunction3257); if (state.failed) return retval; 
			if ( state.backtracking == 0 ) stream_LEFTROUNDBR.Add(LEFTROUNDBR261);

			IDENTIFIER262=(IToken)Match(input,IDENTIFIER,Follow._IDENTIFIER_in_hasChangedFunction3259); if (state.failed) return retval; 
			if ( state.backtracking == 0 ) stream_IDENTIFIER.Add(IDENTIFIER262);

			char_literal263=(IToken)Match(input,110,Follow._110_in_hasChangedFunction3261); if (state.failed) return retval; 
			if ( state.backtracking == 0 ) stream_110.Add(char_literal263);

			// PushFollow registers what may follow this expression, so error recovery inside
			// expression() knows where the call can resume. PopFollow comes before the failure
			// check, which keeps the follow stack balanced even on an early return.
			PushFollow(Follow._expression_in_hasChangedFunction3263);
			expression264 = expression();
			PopFollow();
			if (state.failed) return retval;
			// stream_expression keeps insertion order, so the three expression trees reach the
			// result in source order.
			if ( state.backtracking == 0 ) stream_expression.Add(expression264.Tree);
			char_literal265=(IToken)Match(input,110,Follow._110_in_hasChangedFunction3265); if (state.failed) return retval; 
			if ( state.backtracking == 0 ) stream_110.Add(char_literal265);

			PushFollow(Follow._expression_in_hasChangedFunction3267);
			expression266 = expression();
			PopFollow();
			if (state.failed) return retval;
			if ( state.backtracking == 0 ) stream_expression.Add(expression266.Tree);
			char_literal267=(IToken)Match(input,110,Follow._110_in_hasChangedFunction3269); if (state.failed) return retval; 
			if ( state.backtracking == 0 ) stream_110.Add(char_literal267);

			PushFollow(Follow._expression_in_hasChangedFunction3271);
			expression268 = expression();
			PopFollow();
			if (state.failed) return retval;
			if ( state.backtracking == 0 ) stream_expression.Add(expression268.Tree);
			RIGHTROUNDBR269=(IToken)Match(input,RIGHTROUNDBR,Follow._RIGHTROUNDBR_in_hasChangedFunction3273); if (state.failed) return retval; 
			if ( state.backtracking == 0 ) stream_RIGHTROUNDBR.Add(RIGHTROUNDBR269);


			// AST REWRITE
			// elements:          IDENTIFIER, expression, HASCHANGED, expression, expression
			// token labels:      
			// rule labels:       retval
			// token list labels: 
			// rule list labels:  
			// wildcard labels: 
			if ( state.backtracking == 0 ) {
			// The flat root built so far is discarded and replaced by a fresh nil root that will
			// hold exactly one subtree.
			retval.Tree = root_0;
			RewriteRuleSubtreeStream stream_retval = new RewriteRuleSubtreeStream(adaptor, "rule retval", retval!=null ? retval.Tree : null);

			root_0 = (object)adaptor.Nil();
			// 1104:3: -> ^( HASCHANGED IDENTIFIER expression expression expression )
			{
				// C:\\src\\daldaVia\\Data\\QueryLanguage\\QueryLanguage.g:1105:4: ^( HASCHANGED IDENTIFIER expression expression expression )
				{
				object root_1 = (object)adaptor.Nil();
				// BecomeRoot makes a new HASCHANGED node the parent. For a call with identifier x
				// and expressions a, b and c, the result is ^(HASCHANGED x a b c): the identifier
				// first, then the expressions as matched.
				root_1 = (object)adaptor.BecomeRoot(stream_HASCHANGED.NextNode(), root_1);

				adaptor.AddChild(root_1, stream_IDENTIFIER.NextNode());
				adaptor.AddChild(root_1, stream_expression.NextTree());
				adaptor.AddChild(root_1, stream_expression.NextTree());
				adaptor.AddChild(root_1, stream_expression.NextTree());

				adaptor.AddChild(root_0, root_1);
				}

			}

			retval.Tree = root_0;retval.Tree = root_0;}
			}

			// LT(-1) is the last token consumed, here RIGHTROUNDBR, so Start..Stop spans the full
			// call.
			retval.Stop = input.LT(-1);

			// RulePostProcessing collapses the nil root to its single HASCHANGED child.
			// SetTokenBoundaries then stamps the token range on that node, which gives it its
			// source position.
			if ( state.backtracking == 0 )
			{	retval.Tree = adaptor.RulePostProcessing(root_0);
				adaptor.SetTokenBoundaries(retval.Tree, (IToken) retval.Start, (IToken) retval.Stop);}
        }

        	  catch (RecognitionException e)
          {
				// A RecognitionException raised outside speculation is rethrown as
				// AntlrSyntaxException with the input text, line, index and a formatted message. A
				// token type or character offset of -1 is printed as "unknown", so it is never
				// used to index tokenNames. The rule stack is read from the exception's stack
				// trace, where the [GrammarRule] attribute marks each rule method.
				throw new AntlrSyntaxException(
					QueryLanguage.Properties.Resource.QueryLanguage_RecognitionException,
					e,
					input.ToString(),
					e.Line,
                    e.Index,
					string.Format(
						QueryLanguage.Properties.Resource.QueryLanguage_RecognitionExceptionFriendly,
						e.UnexpectedType != -1 ? tokenNames[(int)e.UnexpectedType] : "unknown",
						e.Token.Type != -1 ? tokenNames[(int)e.Token.Type] : "unknown",
						e.Line,
						((CommonToken) e.Token).StartIndex != -1 ? ((CommonToken) e.Token).StartIndex.ToString() : "unknown",
						((CommonToken) e.Token).StopIndex != -1 ? ((CommonToken) e.Token).StopIndex.ToString() : "unknown",
						e.Token.Text),
					GetRuleInvocationStack(new System.Diagnostics.StackTrace(e)),
					e.Token.ToString());
            }
        	finally
    		{
            // Memoize runs in finally, so every exit during speculation records for rule 42
            // whether it succeeded at the start index and where it stopped. This includes early
            // returns on state.failed.
            if ( state.backtracking > 0 )
            {
            	Memoize(input, 42, hasChangedFunction_StartIndex);
            }
        }
        return retval;
    }
    // $ANTLR end "hasChangedFunction"

	// $ANTLR start "selectListLiteral"
	// C:\\src\\daldaVia\\Data\\QueryLanguage\\QueryLanguage.g:1365:1: selectListLiteral : NEWWITHLITERAL memberDeclaratorLiteral ( ',' memberDeclaratorLiteral )* RIGHTCURLYBR ;

	[GrammarRule("selectListLiteral")]
	private AstParserRuleReturnScope<object, IToken> selectListLiteral()
	{
		AstParserRuleReturnScope<object, IToken> retval = new AstParserRuleReturnScope<object, IToken>();
		retval.Start = (IToken)input.LT(1);
		// This start index keys the memo entries for rule 43, both in the check below and in the
		// finally block.
		int selectListLiteral_StartIndex = input.Index;

		object root_0 = null;

		IToken NEWWITHLITERAL330 = null;
		IToken char_literal332 = null;
		IToken RIGHTCURLYBR334 = null;
		AstParserRuleReturnScope<object, IToken> memberDeclaratorLiteral331 = default(AstParserRuleReturnScope<object, IToken>);
		AstParserRuleReturnScope<object, IToken> memberDeclaratorLiteral333 = default(AstParserRuleReturnScope<object, IToken>);

		object NEWWITHLITERAL330_tree=null;
		object char_literal332_tree=null;
		object RIGHTCURLYBR334_tree=null;

		try 
    	{
    	    if ( state.backtracking > 0 && AlreadyParsedRule(input, 43) )
    	    {
    	    	return retval;
    	    }
			// C:\\src\\daldaVia\\Data\\QueryLanguage\\QueryLanguage.g:1366:1: ( NEWWITHLITERAL memberDeclaratorLiteral ( ',' memberDeclaratorLiteral )* RIGHTCURLYBR )
			// C:\\src\\daldaVia\\Data\\QueryLanguage\\QueryLanguage.g:1366:4: NEWWITHLITERAL memberDeclaratorLiteral ( ',' memberDeclaratorLiteral )* RIGHTCURLYBR
			{
			// There is no rewrite here. Nodes are added straight under a nil root, so the result
			// is a flat list of siblings: the NEWWITHLITERAL node followed by one tree per member
			// declaration, not a subtree headed by NEWWITHLITERAL.
			root_0 = (object)adaptor.Nil();

			NEWWITHLITERAL330=(IToken)Match(input,NEWWITHLITERAL,Follow._NEWWITHLITERAL_in_selectListLiteral3309); if (state.failed) return retval;
			if ( state.backtracking == 0 )
			{NEWWITHLITERAL330_tree = (object)adaptor.Create(NEWWITHLITERAL330);
				adaptor.AddChild(root_0, NEWWITHLITERAL330_tree);
			}
			// At least one member declaration is required before the optional repetitions.
			PushFollow(Follow._memberDeclaratorLiteral_in_selectListLiteral3311);
			memberDeclaratorLiteral331 = memberDeclaratorLiteral();
			PopFollow();
			if (state.failed) return retval;
			if (state.backtracking == 0) adaptor.AddChild(root_0, memberDeclaratorLiteral331.Tree);
			// C:\\src\\daldaVia\\Data\\QueryLanguage\\QueryLanguage.g:1366:44: ( ',' memberDeclaratorLiteral )*
			while (true) 
			{
				// One token of lookahead decides: token 110 means another entry follows (alt 1),
				// and anything else ends the list. For the opening token, entry m1, 110, entry m2,
				// RIGHTCURLYBR, the loop body runs once and the loop exits on RIGHTCURLYBR.
				int alt31 = 2;
				int LA31_0 = input.LA(1);

				if ( (LA31_0 == 110) )
				{
					alt31 = 1;
				}

				if (alt31 != 1)
				{
					break;
				}

				// C:\\src\\daldaVia\\Data\\QueryLanguage\\QueryLanguage.g:1366:45: ',' memberDeclaratorLiteral
				char_literal332=(IToken)Match(input,110,Follow._110_in_selectListLiteral3314); if (state.failed) return retval;
				// The separator matched just above is never added to the tree; only the
				// declaration after it is.
				PushFollow(Follow._memberDeclaratorLiteral_in_selectListLiteral3317);
				memberDeclaratorLiteral333 = memberDeclaratorLiteral();
				PopFollow();
				if (state.failed) return retval;
				if (state.backtracking == 0) adaptor.AddChild(root_0, memberDeclaratorLiteral333.Tree);
			}

			// The closing RIGHTCURLYBR must follow the last entry. It is matched but left out of
			// the tree. Any other token fails here: while backtracking this only sets
			// state.failed, and otherwise the error reaches the catch below.
			RIGHTCURLYBR334=(IToken)Match(input,RIGHTCURLYBR,Follow._RIGHTCURLYBR_in_selectListLiteral3321); if (state.failed) return retval;
			}

			// Stop is the closing RIGHTCURLYBR, so the boundaries span the whole list even though
			// that token has no node.
			retval.Stop = input.LT(-1);

			// The nil root always has at least two children here, so RulePostProcessing keeps it
			// and callers receive the flat list.
			if ( state.backtracking == 0 )
			{	retval.Tree = adaptor.RulePostProcessing(root_0);
				adaptor.SetTokenBoundaries(retval.Tree, (IToken) retval.Start, (IToken) retval.Stop);}
        }

        	  catch (RecognitionException e)
          {
				// This applies the same error conversion as hasChangedFunction.
				throw new AntlrSyntaxException(
					QueryLanguage.Properties.Resource.QueryLanguage_RecognitionException,
					e,
					input.ToString(),
					e.Line,
                    e.Index,
					string.Format(
						QueryLanguage.Properties.Resource.QueryLanguage_RecognitionExceptionFriendly,
						e.UnexpectedType != -1 ? tokenNames[(int)e.UnexpectedType] : "unknown",
						e.Token.Type != -1 ? tokenNames[(int)e.Token.Type] : "unknown",
						e.Line,
						((CommonToken) e.Token).StartIndex != -1 ? ((CommonToken) e.Token).StartIndex.ToString() : "unknown",
						((CommonToken) e.Token).StopIndex != -1 ? ((CommonToken) e.Token).StopIndex.ToString() : "unknown",
						e.Token.Text),
					GetRuleInvocationStack(new System.Diagnostics.StackTrace(e)),
					e.Token.ToString());
            }
        	finally
    		{
            // Memoizes the outcome of rule 43 at its start index on every exit during speculation.
            if ( state.backtracking > 0 )
            {
            	Memoize(input, 43, selectListLiteral_StartIndex);
            }
        }
        return retval;
    }
    // $ANTLR end "selectListLiteral"

	// $ANTLR start "memberDeclaratorLiteral"
	// C:\\src\\daldaVia\\Data\\QueryLanguage\\QueryLanguage.g:1374:1: memberDeclaratorLiteral : ( '.' IDENTIFIER EQUAL expression -> ^( MEMBERDECLARATOR ^( EQUAL IDENTIFIER expression ) ) | '.' IDENTIFIER EQUAL IDENTIFIER -> ^( MEMBERDECLARATOR ^( EQUAL IDENTIFIER IDENTIFIER ) ) | memberAccess -> ^( MEMBERDECLARATOR memberAccess ) );
	[GrammarRule("memberDeclaratorLiteral")]
	private AstParserRuleReturnScope<object, IToken> memberDeclaratorLiteral()
	{
		AstParserRuleReturnScope<object, IToken> retval = new AstParserRuleReturnScope<object, IToken>();
		retval.Start = (IToken)input.LT(1);
		// This start index keys the memo entries for rule 44.
		int memberDeclaratorLiteral_StartIndex = input.Index;

		object root_0 = null;

		IToken DOT335 = null;
		IToken IDENTIFIER336 = null;
		IToken EQUAL337 = null;
		IToken DOT339 = null;
		IToken IDENTIFIER340 = null;
		IToken EQUAL341 = null;
		IToken IDENTIFIER342 = null;
		AstParserRuleReturnScope<object, IToken> expression338 = default(AstParserRuleReturnScope<object, IToken>);
		AstParserRuleReturnScope<object, IToken> memberAccess343 = default(AstParserRuleReturnScope<object, IToken>);

		object DOT335_tree=null;
		object IDENTIFIER336_tree=null;
		object EQUAL337_tree=null;
		object DOT339_tree=null;
		object IDENTIFIER340_tree=null;
		object EQUAL341_tree=null;
		object IDENTIFIER342_tree=null;
		// Streams for all three alternatives are created up front; only the chosen alternative
		// fills and drains its own streams.
		RewriteRuleTokenStream stream_DOT = new RewriteRuleTokenStream(adaptor,"token DOT");
		RewriteRuleTokenStream stream_IDENTIFIER = new RewriteRuleTokenStream(adaptor,"token IDENTIFIER");
		RewriteRuleTokenStream stream_EQUAL = new RewriteRuleTokenStream(adaptor,"token EQUAL");
		RewriteRuleSubtreeStream stream_expression = new RewriteRuleSubtreeStream(adaptor,"rule expression");
		RewriteRuleSubtreeStream stream_memberAccess = new RewriteRuleSubtreeStream(adaptor,"rule memberAccess");
		try 
    	{
    	    if ( state.backtracking > 0 && AlreadyParsedRule(input, 44) )
    	    {
    	    	return retval;
    	    }
			// C:\\src\\daldaVia\\Data\\QueryLanguage\\QueryLanguage.g:1375:2: ( '.' IDENTIFIER EQUAL expression -> ^( MEMBERDECLARATOR ^( EQUAL IDENTIFIER expression ) ) | '.' IDENTIFIER EQUAL IDENTIFIER -> ^( MEMBERDECLARATOR ^( EQUAL IDENTIFIER IDENTIFIER ) ) | memberAccess -> ^( MEMBERDECLARATOR memberAccess ) )
			int alt32 = 3;
			// A leading IDENTIFIER selects memberAccess (alt 3). A leading DOT needs up to five
			// tokens of lookahead, because both DOT alternatives begin DOT IDENTIFIER EQUAL and
			// differ only in what comes next. Any other first token has no viable alternative.
			switch ( input.LA(1) ) 
			{
			case DOT:
				{
				switch ( input.LA(2) ) 
				{
				case IDENTIFIER:
					{
					switch ( input.LA(3) ) 
					{
					case EQUAL:
						{
						// A fourth token from the list below selects the expression alternative
						// (alt 1). An IDENTIFIER as the fourth token needs one more token to
						// decide.
						switch ( input.LA(4) ) 
						{
						case IDENTIFIER:
							{
							// End of input (-1), RIGHTCURLYBR or token 110 means the identifier
							// stands alone (alt 2), while DOT means it continues into an
							// expression (alt 1). So .Name = Customer followed by RIGHTCURLYBR
							// picks alt 2, and .Name = Customer.Title picks alt 1. Any other fifth
							// token fails the decision.
							switch ( input.LA(5) ) 
							{
							case -1:
							case RIGHTCURLYBR:
							case 110:
								{
								alt32 = 2;
								}
								break;
							case DOT:
								{
								alt32 = 1;
								}
								break;
							default:
								{
								// While speculating, having no viable alternative only sets
								// state.failed, so the enclosing attempt can try something else.
								// Otherwise a NoViableAltException is thrown and the catch below
								// converts it.
								if (state.backtracking > 0) {state.failed = true; return retval;}
								NoViableAltException nvae_d54s5 =
									new NoViableAltException("", 54, 5, input, 5);

								throw nvae_d54s5;
							}
							}

							}
							break;
						case 7:
						case 9:
						case COUNT:
						case 15:
						case 16:
						case DATETIMELITERAL:
						case 25:
						case 33:
						case HASCHANGED:
						case LEFTROUNDBR:
						case 64:
						case MIN:
						case MINUS:
						case 77:
						case 86:
						case 92:
						case STRINGLITERAL:
						case SUM:
						case TIMELITERAL:
						case UNSIGNED_FLOAT:
						case UNSIGNED_INT:
						case 111:
						case 112:
							{
							alt32 = 1;
							}
							break;
						default:
							{
							if (state.backtracking > 0) {state.failed = true; return retval;}
							NoViableAltException nvae_d54s4 =
								new NoViableAltException("", 54, 4, input, 4);

							throw nvae_d54s4;
						}
						}

						}
						break;
					default:
						{
						if (state.backtracking > 0) {state.failed = true; return retval;}
						NoViableAltException nvae_d54s3 =
							new NoViableAltException("", 54, 3, input, 3);

						throw nvae_d54s3;
					}
					}

					}
					break;
				default:
					{
					if (state.backtracking > 0) {state.failed = true; return retval;}
					NoViableAltException nvae_d54s1 =
						new NoViableAltException("", 54, 1, input, 2);

					throw nvae_d54s1;
				}
				}

				}
				break;
			case IDENTIFIER:
				{
				alt32 = 3;
				}
				break;
			default:
				{
				if (state.backtracking > 0) {state.failed = true; return retval;}
				NoViableAltException nvae_d54s0 =
					new NoViableAltException("", 54, 0, input, 1);

				throw nvae_d54s0;
			}
			}

			// Parses the chosen alternative. The decision has already inspected its first tokens,
			// but Match still verifies each one as it consumes it.
			switch (alt32) 
			{
			case 1 :
				// C:\\src\\daldaVia\\Data\\QueryLanguage\\QueryLanguage.g:1375:4: '.' IDENTIFIER EQUAL expression
				{
				DOT335=(IToken)Match(input,DOT,Follow._DOT_in_memberDeclaratorLiteral3334); if (state.failed) return retval; 
				if ( state.backtracking == 0 ) stream_DOT.Add(DOT335);

				IDENTIFIER336=(IToken)Match(input,IDENTIFIER,Follow._IDENTIFIER_in_memberDeclaratorLiteral3336); if (state.failed) return retval; 
				if ( state.backtracking == 0 ) stream_IDENTIFIER.Add(IDENTIFIER336);

				EQUAL337=(IToken)Match(input,EQUAL,Follow._EQUAL_in_memberDeclaratorLiteral3338); if (state.failed) return retval; 
				if ( state.backtracking == 0 ) stream_EQUAL.Add(EQUAL337);

				PushFollow(Follow._expression_in_memberDeclaratorLiteral3340);
				expression338 = expression();
				PopFollow();
				if (state.failed) return retval;
				if ( state.backtracking == 0 ) stream_expression.Add(expression338.Tree);

				// AST REWRITE
				// elements:          expression, IDENTIFIER, EQUAL
				// token labels:      
				// rule labels:       retval
				// token list labels: 
				// rule list labels:  
				// wildcard labels: 
				if ( state.backtracking == 0 ) {
				// The rewrite for alt 1 produces ^(MEMBERDECLARATOR ^(EQUAL name value)) and drops
				// the DOT. The member name becomes the first child of EQUAL and the expression
				// tree the second.
				retval.Tree = root_0;
				RewriteRuleSubtreeStream stream_retval = new RewriteRuleSubtreeStream(adaptor, "rule retval", retval!=null ? retval.Tree : null);

				root_0 = (object)adaptor.Nil();
				// 1376:3: -> ^( MEMBERDECLARATOR ^( EQUAL IDENTIFIER expression ) )
				{
					// C:\\src\\daldaVia\\Data\\QueryLanguage\\QueryLanguage.g:1377:4: ^( MEMBERDECLARATOR ^( EQUAL IDENTIFIER expression ) )
					{
					object root_1 = (object)adaptor.Nil();
					// MEMBERDECLARATOR is created from the token type alone, not from any matched
					// token.
					root_1 = (object)adaptor.BecomeRoot((object)adaptor.Create(MEMBERDECLARATOR, "MEMBERDECLARATOR"), root_1);

					// C:\\src\\daldaVia\\Data\\QueryLanguage\\QueryLanguage.g:1378:5: ^( EQUAL IDENTIFIER expression )
					{
					object root_2 = (object)adaptor.Nil();
					root_2 = (object)adaptor.BecomeRoot(stream_EQUAL.NextNode(), root_2);

					adaptor.AddChild(root_2, stream_IDENTIFIER.NextNode());
					adaptor.AddChild(root_2, stream_expression.NextTree());

					adaptor.AddChild(root_1, root_2);
					}

					adaptor.AddChild(root_0, root_1);
					}

				}

				retval.Tree = root_0;retval.Tree = root_0;}
				}
				break;
			case 2 :
				// C:\\src\\daldaVia\\Data\\QueryLanguage\\QueryLanguage.g:1382:4: '.' IDENTIFIER EQUAL IDENTIFIER
				{
				DOT339=(IToken)Match(input,DOT,Follow._DOT_in_memberDeclaratorLiteral3384); if (state.failed) return retval; 
				if ( state.backtracking == 0 ) stream_DOT.Add(DOT339);

				IDENTIFIER340=(IToken)Match(input,IDENTIFIER,Follow._IDENTIFIER_in_memberDeclaratorLiteral3386); if (state.failed) return retval; 
				if ( state.backtracking == 0 ) stream_IDENTIFIER.Add(IDENTIFIER340);

				EQUAL341=(IToken)Match(input,EQUAL,Follow._EQUAL_in_memberDeclaratorLiteral3388); if (state.failed) return retval; 
				if ( state.backtracking == 0 ) stream_EQUAL.Add(EQUAL341);

				// The second identifier goes into the same stream as the member name, so the order
				// of NextNode calls below decides which is which.
				IDENTIFIER342=(IToken)Match(input,IDENTIFIER,Follow._IDENTIFIER_in_memberDeclaratorLiteral3390); if (state.failed) return retval; 
				if ( state.backtracking == 0 ) stream_IDENTIFIER.Add(IDENTIFIER342);



				{
				// AST REWRITE
				// elements:          IDENTIFIER, IDENTIFIER, EQUAL
				// token labels:      
				// rule labels:       retval
				// token list labels: 
				// rule list labels:  
				// wildcard labels: 
				if ( state.backtracking == 0 ) {
				retval.Tree = root_0;
				RewriteRuleSubtreeStream stream_retval = new RewriteRuleSubtreeStream(adaptor, "rule retval", retval!=null ? retval.Tree : null);

				root_0 = (object)adaptor.Nil();
				// 1383:3: -> ^( MEMBERDECLARATOR ^( EQUAL IDENTIFIER IDENTIFIER ) )
				{
					// C:\\src\\daldaVia\\Data\\QueryLanguage\\QueryLanguage.g:1384:4: ^( MEMBERDECLARATOR ^( EQUAL IDENTIFIER IDENTIFIER ) )
					{
					object root_1 = (object)adaptor.Nil();
					root_1 = (object)adaptor.BecomeRoot((object)adaptor.Create(MEMBERDECLARATOR, "MEMBERDECLARATOR"), root_1);

					// C:\\src\\daldaVia\\Data\\QueryLanguage\\QueryLanguage.g:1385:5: ^( EQUAL IDENTIFIER IDENTIFIER )
					{
					object root_2 = (object)adaptor.Nil();
					root_2 = (object)adaptor.BecomeRoot(stream_EQUAL.NextNode(), root_2);

					// The first NextNode yields the member name and the second the assigned
					// identifier, giving ^(MEMBERDECLARATOR ^(EQUAL Name Customer)) for .Name =
					// Customer.
					adaptor.AddChild(root_2, stream_IDENTIFIER.NextNode());
					adaptor.AddChild(root_2, stream_IDENTIFIER.NextNode());

					adaptor.AddChild(root_1, root_2);
					}

					adaptor.AddChild(root_0, root_1);
					}

				}

				retval.Tree = root_0;retval.Tree = root_0;}
				}
				}
				break;
			case 3 :
				// C:\\src\\daldaVia\\Data\\QueryLanguage\\QueryLanguage.g:1389:4: memberAccess
				{
				// Alt 3 has no leading DOT. Its member access is wrapped as ^(MEMBERDECLARATOR
				// memberAccess), so all three forms share the same root type.
				PushFollow(Follow._memberAccess_in_memberDeclaratorLiteral3434);
				memberAccess343 = memberAccess();
				PopFollow();
				if (state.failed) return retval;
				if ( state.backtracking == 0 ) stream_memberAccess.Add(memberAccess343.Tree);

				// AST REWRITE
				// elements:          memberAccess
				// token labels:      
				// rule labels:       retval
				// token list labels: 
				// rule list labels:  
				// wildcard labels: 
				if ( state.backtracking == 0 ) {
				retval.Tree = root_0;
				RewriteRuleSubtreeStream stream_retval = new RewriteRuleSubtreeStream(adaptor, "rule retval", retval!=null ? retval.Tree : null);

				root_0 = (object)adaptor.Nil();
				// 1390:3: -> ^( MEMBERDECLARATOR memberAccess )
				{
					// C:\\src\\daldaVia\\Data\\QueryLanguage\\QueryLanguage.g:1391:4: ^( MEMBERDECLARATOR memberAccess )
					{
					object root_1 = (object)adaptor.Nil();
					root_1 = (object)adaptor.BecomeRoot((object)adaptor.Create(MEMBERDECLARATOR, "MEMBERDECLARATOR"), root_1);

					adaptor.AddChild(root_1, stream_memberAccess.NextTree());

					adaptor.AddChild(root_0, root_1);
					}

				}

				retval.Tree = root_0;retval.Tree = root_0;}
				}
				break;

			}
			// Each alternative leaves one MEMBERDECLARATOR subtree under the nil root.
			// RulePostProcessing unwraps the root to that subtree, which selectListLiteral then
			// adds as one sibling in its list.
			retval.Stop = input.LT(-1);

			if ( state.backtracking == 0 )
			{	retval.Tree = adaptor.RulePostProcessing(root_0);
				adaptor.SetTokenBoundaries(retval.Tree, (IToken) retval.Start, (IToken) retval.Stop);}
        }

        	  catch (RecognitionException e)
          {
				// This applies the same error conversion as the other two rules.
				throw new AntlrSyntaxException(
					QueryLanguage.Properties.Resource.QueryLanguage_RecognitionException,
					e,
					input.ToString(),
					e.Line,
                    e.Index,
					string.Format(
						QueryLanguage.Properties.Resource.QueryLanguage_RecognitionExceptionFriendly,
						e.UnexpectedType != -1 ? tokenNames[(int)e.UnexpectedType] : "unknown",
						e.Token.Type != -1 ? tokenNames[(int)e.Token.Type] : "unknown",
						e.Line,
						((CommonToken) e.Token).StartIndex != -1 ? ((CommonToken) e.Token).StartIndex.ToString() : "unknown",
						((CommonToken) e.Token).StopIndex != -1 ? ((CommonToken) e.Token).StopIndex.ToString() : "unknown",
						e.Token.Text),
					GetRuleInvocationStack(new System.Diagnostics.StackTrace(e)),
					e.Token.ToString());
            }
        	finally
    		{
            // Memoizes the outcome of rule 44 at its start index on every exit during speculation,
            // including early returns from a failed decision.
            if ( state.backtracking > 0 )
            {
            	Memoize(input, 44, memberDeclaratorLiteral_StartIndex);
            }
        }
        return retval;
    }
    // $ANTLR end "memberDeclaratorLiteral"
}
}
