/*
 * Parses the multiplication tier and the operand tier of the query language into an AST. It covers
 * chains of *, / and %, single operands, general expressions, and whole-input expressions that
 * must end at EOF. Each rule method reads tokens from the shared input stream, asks the shared
 * tree adaptor to build nodes, and returns a scope holding its start token, stop token and tree.
 * Control runs from standAloneExpression down to expression or atomicExpression, and from
 * multiplicativeExpression through unaryExpression to atomicExpression, which can recurse into
 * conditionalOrExpression for bracketed input. While state.backtracking is positive the rules
 * build no trees, report failure through state.failed instead of throwing, and memoize each
 * outcome by rule index and start position. Otherwise any RecognitionException is rethrown as
 * AntlrSyntaxException with a readable message.
 */
namespace DaldaVia.Data.QueryLanguage 
{
	using System;
	using Antlr.Runtime;
	using Antlr.Runtime.Tree;
	using DaldaVia.Data.QueryLanguage.Properties;

	public partial class QueryLanguageParser : Parser 
	{
		#region Rules
		// $ANTLR start "multiplicativeExpression"
		// Grammar/QueryLanguage.g:130:1: multiplicativeExpression : unaryExpression (( MULT | DIV | MOD ) ^ unaryExpression )* ;
		[GrammarRule("multiplicativeExpression")]
		private AstParserRuleReturnScope<object, IToken> multiplicativeExpression() 
		{
			// Parses one unary operand followed by any number of (operator, operand) pairs, where
			// the operator is MULT, DIV or MOD, and builds a left-nested tree. For a * b / c the
			// tree grows as (* a), then (* a b), then (/ (* a b) c). Each new operator becomes
			// root over everything built so far, so earlier operations end up deeper and are
			// evaluated first.
			AstParserRuleReturnScope<object, IToken> retval = new AstParserRuleReturnScope<object, IToken>();
			retval.Start = input.LT(1);
			// The token index where this rule starts; the finally block uses it to key the memo
			// entry for rule 27 at this position.
			int multiplicativeExpression_StartIndex = input.Index;
			object root_0 = null;

			IToken MULT3 = null;
			IToken DIV4 = null;
			IToken MOD5 = null;
			AstParserRuleReturnScope<object, IToken> unaryExpression2 = default(AstParserRuleReturnScope<object, IToken>);

			AstParserRuleReturnScope<object, IToken> unaryExpression6 = default(AstParserRuleReturnScope<object, IToken>);


			object MULT3_tree=null;
			object DIV4_tree=null;
			object MOD5_tree=null;

			try 
	    	{
		    	// When speculating, a rule already tried at this token index is not run again.
		    	// AlreadyParsedRule looks up the memo for rule 27 and either marks the attempt as
		    	// failed or skips past the tokens matched before.
		    	if ( state.backtracking > 0 && AlreadyParsedRule(input, 27) ) 
		    	{
		    		return retval; 
		    	}
			    	// Grammar/QueryLanguage.g:131:4: ( unaryExpression (( MULT | DIV | MOD ) ^ unaryExpression )* )
			    	// Grammar/QueryLanguage.g:131:5: unaryExpression (( MULT | DIV | MOD ) ^ unaryExpression )*
			    	{
			    		// A nil root serves as a list holder: the first operand is added under it,
			    		// and the first operator then becomes root and takes over that child.
			    		root_0 = (object)adaptor.Nil();

			    		// PushFollow and PopFollow bracket every sub-rule call so that the
			    		// follow-set stack used for error recovery stays balanced, including when
			    		// the call fails.
			    		PushFollow(Follow._unaryExpression_in_multiplicativeExpression2290);
			    		unaryExpression2 = unaryExpression();
			    		PopFollow();
			    		// A failed speculative sub-parse returns at once without a tree; the
			    		// finally block still records the failure in the memo.
			    		if (state.failed) return retval;
			    		// Nodes are only built on the real pass (backtracking == 0), so
			    		// speculative attempts allocate no trees.
			    		if ( state.backtracking == 0 )
			    		{
			    		 adaptor.AddChild(root_0, unaryExpression2.Tree); 
			    		}
			    		// Grammar/QueryLanguage.g:131:20: (( MULT | DIV | MOD ) ^ unaryExpression )*
			    		do 
			    		{
			    		    // alt45 starts at 2, which exits the loop; it changes to 1 only when
			    		    // the lookahead token can start another operator pair.
			    		    int alt45 = 2;
			    		    int LA45_0 = input.LA(1);

			    		    // The test compares token type numbers. Any type numbered between MOD
			    		    // and MULT also enters the loop, and the switch below then accepts
			    		    // only DIV, MOD or MULT and rejects any other type.
			    		    if ( (LA45_0 == DIV || (LA45_0 >= MOD && LA45_0 <= MULT)) )
			    		    {
			    		        alt45 = 1;
			    		    }


			    		    switch (alt45) 
			    			{
			    				case 1 :
			    				    // Grammar/QueryLanguage.g:131:22: ( MULT | DIV | MOD ) ^ unaryExpression
			    				    {
			    				    	// Grammar/QueryLanguage.g:131:22: ( MULT | DIV | MOD )
			    				    	int alt44 = 3;
			    				    	// Maps the lookahead to the operator alternative: 1 is
			    				    	// MULT, 2 is DIV, 3 is MOD, in the order the alternatives
			    				    	// appear in the rule.
			    				    	switch ( input.LA(1) ) 
			    				    	{
			    				    	case DIV:
			    				    		{
			    				    	    alt44 = 2;
			    				    	    }
			    				    	    break;
			    				    	case MOD:
			    				    		{
			    				    	    alt44 = 3;
			    				    	    }
			    				    	    break;
			    				    	case MULT:
			    				    		{
			    				    	    alt44 = 1;
			    				    	    }
			    				    	    break;
			    				    		default:
			    				    		    // While speculating, a mismatch is reported through
			    				    		    // state.failed so the caller can try another path.
			    				    		    // On the real pass it throws NoViableAltException,
			    				    		    // which the catch block converts into
			    				    		    // AntlrSyntaxException.
			    				    		    if ( state.backtracking > 0 ) {state.failed = true; return retval;}
			    				    		    NoViableAltException nvae_d44s0 =
			    				    		        new NoViableAltException("", 40, 0, input);

			    				    		    throw nvae_d44s0;
			    				    	}

			    				    	switch (alt44) 
			    				    	{
			    				    	    case 1 :
			    				    	        // Grammar/QueryLanguage.g:131:23: MULT
			    				    	        {
			    				    	        	// Match consumes MULT. During backtracking a
			    				    	        	// mismatch sets state.failed instead of throwing,
			    				    	        	// which is why the flag is checked right after.
			    				    	        	MULT3=(IToken)Match(input,MULT,Follow._MULT_in_multiplicativeExpression2295); 
			    				    	        		if (state.failed) return retval;
			    				    	        		if ( state.backtracking == 0 )
			    				    	        		{MULT3_tree = (object)adaptor.Create(MULT3);
			    				    	        			// BecomeRoot places the operator node above the tree
			    				    	        			// accumulated so far, making chains
			    				    	        			// left-associative.
			    				    	        			root_0 = (object)adaptor.BecomeRoot(MULT3_tree, root_0);
			    				    	        		}

			    				    	        }
			    				    	        break;
			    				    	    case 2 :
			    				    	        // Grammar/QueryLanguage.g:131:33: DIV
			    				    	        {
			    				    	        	DIV4=(IToken)Match(input,DIV,Follow._DIV_in_multiplicativeExpression2300); 
			    				    	        		if (state.failed) return retval;
			    				    	        		if ( state.backtracking == 0 )
			    				    	        		{DIV4_tree = (object)adaptor.Create(DIV4);
			    				    	        			// As in the MULT case: the DIV node becomes root
			    				    	        			// over the accumulated left operand.
			    				    	        			root_0 = (object)adaptor.BecomeRoot(DIV4_tree, root_0);
			    				    	        		}

			    				    	        }
			    				    	        break;
			    				    	    case 3 :
			    				    	        // Grammar/QueryLanguage.g:131:41: MOD
			    				    	        {
			    				    	        	MOD5=(IToken)Match(input,MOD,Follow._MOD_in_multiplicativeExpression2305); 
			    				    	        		if (state.failed) return retval;
			    				    	        		if ( state.backtracking == 0 )
			    				    	        		{MOD5_tree = (object)adaptor.Create(MOD5);
			    				    	        			// The MOD node becomes root over the accumulated
			    				    	        			// left operand in the same way.
			    				    	        			root_0 = (object)adaptor.BecomeRoot(MOD5_tree, root_0);
			    				    	        		}

			    				    	        }
			    				    	        break;

			    				    	}

			    				    	// Parses the right operand of the operator just matched;
			    				    	// it becomes that operator's second child.
			    				    	PushFollow(Follow._unaryExpression_in_multiplicativeExpression2310);
			    				    	unaryExpression6 = unaryExpression();
			    				    	PopFollow();
			    				    	if (state.failed) return retval;
			    				    	if ( state.backtracking == 0 )
			    				    	{
			    				    	 adaptor.AddChild(root_0, unaryExpression6.Tree); 
			    				    	}

			    				    }
			    				    break;

			    				default:
			    				    // The lookahead does not start another operator pair, so the
			    				    // chain ends and the loop is left through this label.
			    				    goto loop45;
			    		    }
			    		} while (true);

			    		loop45:
			    			;	// Stops C# compiler whinging that label 'loop45' has no statements

			    	}

			    	// Stop is the last token this rule consumed; LT(-1) looks one token behind the
			    	// current position.
			    	retval.Stop = input.LT(-1);

			    	if ( (state.backtracking == 0) )
			    	{
			    		// RulePostProcessing unwraps a nil root that has one child. A lone operand
			    		// with no operator therefore returns the operand's own tree and not a
			    		// wrapper.
			    		retval.Tree = (object)adaptor.RulePostProcessing(root_0);
			    		// Stores the start and stop token indices on the resulting tree.
			    		adaptor.SetTokenBoundaries(retval.Tree, retval.Start, retval.Stop);
			    	}
		    }

			catch (RecognitionException e)
			{
			  	// Wraps the runtime exception with the full input text, line, index, a formatted
			  	// message, the rule invocation stack taken from the exception's stack trace, and
			  	// the token's string form. In the message, token names come from tokenNames except
			  	// for EOF, which prints as "unknown"; a character StartIndex or StopIndex of -1
			  	// also prints as "unknown".
			  	throw new AntlrSyntaxException(
			  		Resource.QueryLanguage_RecognitionException, 
			  		e,
			  		input.ToString(),
			  		e.Line, 
			  		e.Index, 
			  		string.Format(
			  			Resource.QueryLanguage_RecognitionExceptionFriendly, 
			  			e.UnexpectedType!=TokenTypes.EndOfFile ? tokenNames[e.UnexpectedType] : "unknown",
			  			e.Token.Type!=TokenTypes.EndOfFile ? tokenNames[e.Token.Type] : "unknown",
			  			e.Line,
			  			((CommonToken)e.Token).StartIndex != -1 ? ((CommonToken)e.Token).StartIndex.ToString() : "unknown",
			  			((CommonToken)e.Token).StopIndex  != -1 ? ((CommonToken)e.Token).StopIndex.ToString()  : "unknown",
			  			e.Token.Text
			  		),
			  		BaseRecognizer.GetRuleInvocationStack(new System.Diagnostics.StackTrace(e)),
			  		e.Token.ToString()
			  	); 
			}			finally 
	    	{
		    	// Memoization only happens while backtracking. It records whether rule 27
		    	// succeeded from multiplicativeExpression_StartIndex, so speculation that returns
		    	// to the same position can reuse the outcome.
		    	if ( state.backtracking > 0 ) 
		    	{
		    		Memoize(input, 27, multiplicativeExpression_StartIndex); 
		    	}
		    }
			// After a speculative failure the scope comes back with no tree and state.failed set;
			// callers check the flag before using the result.
			return retval;
		}
		// $ANTLR end "multiplicativeExpression"


		// $ANTLR start "unaryExpression"
		// Grammar/QueryLanguage.g:135:1: unaryExpression : atomicExpression ;
		[GrammarRule("unaryExpression")]
		private AstParserRuleReturnScope<object, IToken> unaryExpression() 
		{
			// Parses exactly one atomicExpression and returns its tree unchanged.
			// RulePostProcessing lifts the single child out of the nil root, so no extra node is
			// added.
			AstParserRuleReturnScope<object, IToken> retval = new AstParserRuleReturnScope<object, IToken>();
			retval.Start = input.LT(1);
			// Start position for the memo entry of rule 28.
			int unaryExpression_StartIndex = input.Index;
			object root_0 = null;

			AstParserRuleReturnScope<object, IToken> atomicExpression7 = default(AstParserRuleReturnScope<object, IToken>);



			try 
	    	{
		    	// Memo slot 28 belongs to this rule; repeated speculation at the same index reuses
		    	// the stored outcome.
		    	if ( state.backtracking > 0 && AlreadyParsedRule(input, 28) ) 
		    	{
		    		return retval; 
		    	}
			    	// Grammar/QueryLanguage.g:136:4: ( atomicExpression )
			    	// Grammar/QueryLanguage.g:136:5: atomicExpression
			    	{
			    		root_0 = (object)adaptor.Nil();

			    		PushFollow(Follow._atomicExpression_in_unaryExpression2324);
			    		// The only step of the rule; its failure makes this rule fail too.
			    		atomicExpression7 = atomicExpression();
			    		PopFollow();
			    		if (state.failed) return retval;
			    		if ( state.backtracking == 0 )
			    		{
			    		 // The operand tree becomes the single child of the nil root.
			    		 adaptor.AddChild(root_0, atomicExpression7.Tree); 
			    		}

			    	}

			    	retval.Stop = input.LT(-1);

			    	if ( (state.backtracking == 0) )
			    	{
			    		// With one child under the nil root, post-processing returns the
			    		// atomicExpression tree itself.
			    		retval.Tree = (object)adaptor.RulePostProcessing(root_0);
			    		adaptor.SetTokenBoundaries(retval.Tree, retval.Start, retval.Stop);
			    	}
		    }

			catch (RecognitionException e)
			{
			  	throw new AntlrSyntaxException(
			  		Resource.QueryLanguage_RecognitionException, 
			  		e,
			  		input.ToString(),
			  		e.Line, 
			  		e.Index, 
			  		string.Format(
			  			Resource.QueryLanguage_RecognitionExceptionFriendly, 
			  			e.UnexpectedType!=TokenTypes.EndOfFile ? tokenNames[e.UnexpectedType] : "unknown",
			  			e.Token.Type!=TokenTypes.EndOfFile ? tokenNames[e.Token.Type] : "unknown",
			  			e.Line,
			  			((CommonToken)e.Token).StartIndex != -1 ? ((CommonToken)e.Token).StartIndex.ToString() : "unknown",
			  			((CommonToken)e.Token).StopIndex  != -1 ? ((CommonToken)e.Token).StopIndex.ToString()  : "unknown",
			  			e.Token.Text
			  		),
			  		BaseRecognizer.GetRuleInvocationStack(new System.Diagnostics.StackTrace(e)),
			  		e.Token.ToString()
			  	); 
			}			finally 
	    	{
		    	// Records the outcome of rule 28 at unaryExpression_StartIndex, but only during
		    	// speculation.
		    	if ( state.backtracking > 0 ) 
		    	{
		    		Memoize(input, 28, unaryExpression_StartIndex); 
		    	}
		    }
			return retval;
		}
		// $ANTLR end "unaryExpression"


		// $ANTLR start "atomicExpression"
		// Grammar/QueryLanguage.g:140:1: atomicExpression : ( LEFTROUNDBR conditionalOrExpression RIGHTROUNDBR -> conditionalOrExpression | nestedStatement | functionCall | aggregationFunctionCall | memberAccess | literal | environmentAccess | parameterAccess | hasChangedFunction | set );
		[GrammarRule("atomicExpression")]
		private AstParserRuleReturnScope<object, IToken> atomicExpression() 
		{
			// Parses one operand. The choice among the ten alternatives is made up front by
			// dfa42's prediction from the lookahead, not by trying each alternative in turn.
			AstParserRuleReturnScope<object, IToken> retval = new AstParserRuleReturnScope<object, IToken>();
			retval.Start = input.LT(1);
			int atomicExpression_StartIndex = input.Index;
			object root_0 = null;

			IToken LEFTROUNDBR8 = null;
			IToken RIGHTROUNDBR10 = null;
			AstParserRuleReturnScope<object, IToken> conditionalOrExpression9 = default(AstParserRuleReturnScope<object, IToken>);

			AstParserRuleReturnScope<object, IToken> nestedStatement11 = default(AstParserRuleReturnScope<object, IToken>);

			AstParserRuleReturnScope<object, IToken> functionCall12 = default(AstParserRuleReturnScope<object, IToken>);

			AstParserRuleReturnScope<object, IToken> aggregationFunctionCall13 = default(AstParserRuleReturnScope<object, IToken>);

			AstParserRuleReturnScope<object, IToken> memberAccess14 = default(AstParserRuleReturnScope<object, IToken>);

			AstParserRuleReturnScope<object, IToken> literal15 = default(AstParserRuleReturnScope<object, IToken>);

			AstParserRuleReturnScope<object, IToken> environmentAccess16 = default(AstParserRuleReturnScope<object, IToken>);

			AstParserRuleReturnScope<object, IToken> parameterAccess17 = default(AstParserRuleReturnScope<object, IToken>);

			AstParserRuleReturnScope<object, IToken> hasChangedFunction18 = default(AstParserRuleReturnScope<object, IToken>);

			AstParserRuleReturnScope<object, IToken> set19 = default(AstParserRuleReturnScope<object, IToken>);


			object LEFTROUNDBR8_tree=null;
			object RIGHTROUNDBR10_tree=null;

			try 
	    	{
		    	// Memo slot 29 belongs to this rule.
		    	if ( state.backtracking > 0 && AlreadyParsedRule(input, 29) ) 
		    	{
		    		return retval; 
		    	}
			    	// Grammar/QueryLanguage.g:141:4: ( LEFTROUNDBR conditionalOrExpression RIGHTROUNDBR -> conditionalOrExpression | nestedStatement | functionCall | aggregationFunctionCall | memberAccess | literal | environmentAccess | parameterAccess | hasChangedFunction | set )
			    	int alt46 = 10;
			    	// Predict inspects lookahead tokens without consuming them and returns 1 to
			    	// 10, matching the case labels below.
			    	alt46 = dfa42.Predict(input);
			    	switch (alt46) 
			    	{
			    	    case 1 :
			    	        // Grammar/QueryLanguage.g:142:10: LEFTROUNDBR conditionalOrExpression RIGHTROUNDBR
			    	        {
			    	        	// Each alternative starts from its own nil root, and later steps
			    	        	// hang the chosen sub-rule's tree under it.
			    	        	root_0 = (object)adaptor.Nil();

			    	        	// The round brackets are matched but no nodes are created for
			    	        	// them. For (a + b) the result is just the tree of a + b, and
			    	        	// grouping survives only through the shape of that tree.
			    	        	LEFTROUNDBR8=(IToken)Match(input,LEFTROUNDBR,Follow._LEFTROUNDBR_in_atomicExpression2334); 
			    	        		if (state.failed) return retval;
			    	        	PushFollow(Follow._conditionalOrExpression_in_atomicExpression2337);
			    	        	conditionalOrExpression9 = conditionalOrExpression();
			    	        	PopFollow();
			    	        	if (state.failed) return retval;
			    	        	if ( state.backtracking == 0 )
			    	        	{
			    	        	 // The inner expression's tree is the only child kept for this
			    	        	 // alternative.
			    	        	 adaptor.AddChild(root_0, conditionalOrExpression9.Tree); 
			    	        	}
			    	        	// A missing closing bracket fails here, after the inner expression
			    	        	// has already been consumed.
			    	        	RIGHTROUNDBR10=(IToken)Match(input,RIGHTROUNDBR,Follow._RIGHTROUNDBR_in_atomicExpression2339); 
			    	        		if (state.failed) return retval;

			    	        }
			    	        break;
			    	    case 2 :
			    	        // Grammar/QueryLanguage.g:143:10: nestedStatement
			    	        {
			    	        	// From here on, each alternative delegates to one rule and keeps
			    	        	// that rule's tree as the sole child of the nil root, which
			    	        	// RulePostProcessing later unwraps.
			    	        	root_0 = (object)adaptor.Nil();

			    	        	PushFollow(Follow._nestedStatement_in_atomicExpression2346);
			    	        	nestedStatement11 = nestedStatement();
			    	        	PopFollow();
			    	        	if (state.failed) return retval;
			    	        	if ( state.backtracking == 0 )
			    	        	{
			    	        	 adaptor.AddChild(root_0, nestedStatement11.Tree); 
			    	        	}

			    	        }
			    	        break;
			    	    case 3 :
			    	        // Grammar/QueryLanguage.g:144:10: functionCall
			    	        {
			    	        	// Function calls are handled by their own rule; their tree is
			    	        	// passed through unchanged.
			    	        	root_0 = (object)adaptor.Nil();

			    	        	PushFollow(Follow._functionCall_in_atomicExpression2352);
			    	        	functionCall12 = functionCall();
			    	        	PopFollow();
			    	        	if (state.failed) return retval;
			    	        	if ( state.backtracking == 0 )
			    	        	{
			    	        	 adaptor.AddChild(root_0, functionCall12.Tree); 
			    	        	}

			    	        }
			    	        break;
			    	    case 4 :
			    	        // Grammar/QueryLanguage.g:145:10: aggregationFunctionCall
			    	        {
			    	        	// Aggregation calls are passed through in the same way.
			    	        	root_0 = (object)adaptor.Nil();

			    	        	PushFollow(Follow._aggregationFunctionCall_in_atomicExpression2358);
			    	        	aggregationFunctionCall13 = aggregationFunctionCall();
			    	        	PopFollow();
			    	        	if (state.failed) return retval;
			    	        	if ( state.backtracking == 0 )
			    	        	{
			    	        	 adaptor.AddChild(root_0, aggregationFunctionCall13.Tree); 
			    	        	}

			    	        }
			    	        break;
			    	    case 5 :
			    	        // Grammar/QueryLanguage.g:146:9: memberAccess
			    	        {
			    	        	// Member access result becomes the sole child and is unwrapped
			    	        	// after the switch.
			    	        	root_0 = (object)adaptor.Nil();

			    	        	PushFollow(Follow._memberAccess_in_atomicExpression2364);
			    	        	memberAccess14 = memberAccess();
			    	        	PopFollow();
			    	        	if (state.failed) return retval;
			    	        	if ( state.backtracking == 0 )
			    	        	{
			    	        	 adaptor.AddChild(root_0, memberAccess14.Tree); 
			    	        	}

			    	        }
			    	        break;
			    	    case 6 :
			    	        // Grammar/QueryLanguage.g:147:9: literal
			    	        {
			    	        	// Literal tree is passed through unchanged.
			    	        	root_0 = (object)adaptor.Nil();

			    	        	PushFollow(Follow._literal_in_atomicExpression2370);
			    	        	literal15 = literal();
			    	        	PopFollow();
			    	        	if (state.failed) return retval;
			    	        	if ( state.backtracking == 0 )
			    	        	{
			    	        	 adaptor.AddChild(root_0, literal15.Tree); 
			    	        	}

			    	        }
			    	        break;
			    	    case 7 :
			    	        // Grammar/QueryLanguage.g:148:9: environmentAccess
			    	        {
			    	        	// Environment access tree is passed through unchanged.
			    	        	root_0 = (object)adaptor.Nil();

			    	        	PushFollow(Follow._environmentAccess_in_atomicExpression2376);
			    	        	environmentAccess16 = environmentAccess();
			    	        	PopFollow();
			    	        	if (state.failed) return retval;
			    	        	if ( state.backtracking == 0 )
			    	        	{
			    	        	 adaptor.AddChild(root_0, environmentAccess16.Tree); 
			    	        	}

			    	        }
			    	        break;
			    	    case 8 :
			    	        // Grammar/QueryLanguage.g:149:9: parameterAccess
			    	        {
			    	        	// Parameter access tree is passed through unchanged.
			    	        	root_0 = (object)adaptor.Nil();

			    	        	PushFollow(Follow._parameterAccess_in_atomicExpression2382);
			    	        	parameterAccess17 = parameterAccess();
			    	        	PopFollow();
			    	        	if (state.failed) return retval;
			    	        	if ( state.backtracking == 0 )
			    	        	{
			    	        	 adaptor.AddChild(root_0, parameterAccess17.Tree); 
			    	        	}

			    	        }
			    	        break;
			    	    case 9 :
			    	        // Grammar/QueryLanguage.g:150:9: hasChangedFunction
			    	        {
			    	        	// The hasChangedFunction alternative is available here but not
			    	        	// among the alternatives of expression.
			    	        	root_0 = (object)adaptor.Nil();

			    	        	PushFollow(Follow._hasChangedFunction_in_atomicExpression2396);
			    	        	hasChangedFunction18 = hasChangedFunction();
			    	        	PopFollow();
			    	        	if (state.failed) return retval;
			    	        	if ( state.backtracking == 0 )
			    	        	{
			    	        	 adaptor.AddChild(root_0, hasChangedFunction18.Tree); 
			    	        	}

			    	        }
			    	        break;
			    	    case 10 :
			    	        // Grammar/QueryLanguage.g:151:9: set
			    	        {
			    	        	// Set tree is passed through unchanged.
			    	        	root_0 = (object)adaptor.Nil();

			    	        	PushFollow(Follow._set_in_atomicExpression2402);
			    	        	set19 = set();
			    	        	PopFollow();
			    	        	if (state.failed) return retval;
			    	        	if ( state.backtracking == 0 )
			    	        	{
			    	        	 adaptor.AddChild(root_0, set19.Tree); 
			    	        	}

			    	        }
			    	        break;

			    	}
			    	// Stop marks the last token consumed by whichever alternative ran.
			    	retval.Stop = input.LT(-1);

			    	if ( (state.backtracking == 0) )
			    	{
			    		// Unwraps the single child, so the caller receives the chosen sub-rule's
			    		// tree directly.
			    		retval.Tree = (object)adaptor.RulePostProcessing(root_0);
			    		adaptor.SetTokenBoundaries(retval.Tree, retval.Start, retval.Stop);
			    	}
		    }

			catch (RecognitionException e)
			{
			  	throw new AntlrSyntaxException(
			  		Resource.QueryLanguage_RecognitionException, 
			  		e,
			  		input.ToString(),
			  		e.Line, 
			  		e.Index, 
			  		string.Format(
			  			Resource.QueryLanguage_RecognitionExceptionFriendly, 
			  			e.UnexpectedType!=TokenTypes.EndOfFile ? tokenNames[e.UnexpectedType] : "unknown",
			  			e.Token.Type!=TokenTypes.EndOfFile ? tokenNames[e.Token.Type] : "unknown",
			  			e.Line,
			  			((CommonToken)e.Token).StartIndex != -1 ? ((CommonToken)e.Token).StartIndex.ToString() : "unknown",
			  			((CommonToken)e.Token).StopIndex  != -1 ? ((CommonToken)e.Token).StopIndex.ToString()  : "unknown",
			  			e.Token.Text
			  		),
			  		BaseRecognizer.GetRuleInvocationStack(new System.Diagnostics.StackTrace(e)),
			  		e.Token.ToString()
			  	); 
			}			finally 
	    	{
		    	// Records the outcome of rule 29 at atomicExpression_StartIndex during
		    	// speculation.
		    	if ( state.backtracking > 0 ) 
		    	{
		    		Memoize(input, 29, atomicExpression_StartIndex); 
		    	}
		    }
			return retval;
		}
		// $ANTLR end "atomicExpression"


		// $ANTLR start "standAloneExpression"
		// Grammar/QueryLanguage.g:155:1: standAloneExpression : ( expression EOF -> ^( expression ) | atomicExpression EOF -> ^( atomicExpression ) | parenthesizedExpression EOF -> ^( parenthesizedExpression ) );
		[GrammarRule("standAloneExpression")]
		private AstParserRuleReturnScope<object, IToken> standAloneExpression() 
		{
			// Parses an expression that must be followed by EOF, so the whole input has to be
			// consumed; trailing tokens make the EOF match fail. The three alternatives differ
			// only in which sub-rule parses the body.
			AstParserRuleReturnScope<object, IToken> retval = new AstParserRuleReturnScope<object, IToken>();
			retval.Start = input.LT(1);
			int standAloneExpression_StartIndex = input.Index;
			object root_0 = null;

			IToken EOF21 = null;
			IToken EOF23 = null;
			IToken EOF25 = null;
			AstParserRuleReturnScope<object, IToken> expression20 = default(AstParserRuleReturnScope<object, IToken>);

			AstParserRuleReturnScope<object, IToken> atomicExpression22 = default(AstParserRuleReturnScope<object, IToken>);

			AstParserRuleReturnScope<object, IToken> parenthesizedExpression24 = default(AstParserRuleReturnScope<object, IToken>);


			object EOF21_tree=null;
			object EOF23_tree=null;
			object EOF25_tree=null;
			// Rewrite streams collect the tokens and subtrees matched by each alternative, so the
			// rewrite step can rebuild the result from them and not from root_0.
			RewriteRuleTokenStream stream_EOF = new RewriteRuleTokenStream(adaptor,"token EOF");
			RewriteRuleSubtreeStream stream_expression = new RewriteRuleSubtreeStream(adaptor,"rule expression");
			RewriteRuleSubtreeStream stream_atomicExpression = new RewriteRuleSubtreeStream(adaptor,"rule atomicExpression");
			RewriteRuleSubtreeStream stream_parenthesizedExpression = new RewriteRuleSubtreeStream(adaptor,"rule parenthesizedExpression");
			try 
	    	{
		    	if ( state.backtracking > 0 && AlreadyParsedRule(input, 30) ) 
		    	{
		    		return retval; 
		    	}
			    	// Grammar/QueryLanguage.g:156:4: ( expression EOF -> ^( expression ) | atomicExpression EOF -> ^( atomicExpression ) | parenthesizedExpression EOF -> ^( parenthesizedExpression ) )
			    	int alt47 = 3;
			    	// dfa43 predicts 1, 2 or 3 from the lookahead, selecting expression,
			    	// atomicExpression or parenthesizedExpression as the body.
			    	alt47 = dfa43.Predict(input);
			    	switch (alt47) 
			    	{
			    	    case 1 :
			    	        // Grammar/QueryLanguage.g:157:10: expression EOF
			    	        {
			    	        	PushFollow(Follow._expression_in_standAloneExpression2412);
			    	        	expression20 = expression();
			    	        	PopFollow();
			    	        	if (state.failed) return retval; 
			    	        	// The body's tree goes into its rewrite stream and not straight
			    	        	// under a root.
			    	        	if ( state.backtracking == 0 ) stream_expression.Add(expression20.Tree);
			    	        	// EOF is matched and added to stream_EOF, but the rewrite below
			    	        	// reads only the body stream, so no EOF node appears in the
			    	        	// result.
			    	        	EOF21=(IToken)Match(input,EOF,Follow._EOF_in_standAloneExpression2414); 
			    	        		if (state.failed) return retval; 
			    	        	if ( state.backtracking == 0 ) stream_EOF.Add(EOF21);



			    	        	// AST REWRITE
			    	        	// elements:          expression
			    	        	// token labels:      
			    	        	// rule labels:       retval
			    	        	// token list labels: 
			    	        	// rule list labels:  
			    	        	// wildcard labels: 
			    	        	if ( (state.backtracking == 0) ) {
			    	        	retval.Tree = root_0;
			    	        	RewriteRuleSubtreeStream stream_retval = new RewriteRuleSubtreeStream(adaptor, "rule retval", retval!=null ? retval.Tree : null);

			    	        	// Rebuilds the result: ^( expression ) has no children, so
			    	        	// BecomeRoot makes the expression subtree itself the root, and
			    	        	// that root is added as the only child of the fresh nil root_0.
			    	        	root_0 = (object)adaptor.Nil();
			    	        	// 158:9: -> ^( expression )
			    	        	{
			    	        	    // Grammar/QueryLanguage.g:158:12: ^( expression )
			    	        	    {
			    	        	    object root_1 = (object)adaptor.Nil();
			    	        	    // NextNode takes the one tree added to stream_expression on
			    	        	    // this path.
			    	        	    root_1 = (object)adaptor.BecomeRoot(stream_expression.NextNode(), root_1);

			    	        	    adaptor.AddChild(root_0, root_1);
			    	        	    }

			    	        	}

			    	        	// The rebuilt tree replaces whatever root_0 held before the
			    	        	// rewrite.
			    	        	retval.Tree = root_0;
			    	        	}
			    	        }
			    	        break;
			    	    case 2 :
			    	        // Grammar/QueryLanguage.g:160:10: atomicExpression EOF
			    	        {
			    	        	// Same pattern as the first alternative, with atomicExpression as
			    	        	// the body.
			    	        	PushFollow(Follow._atomicExpression_in_standAloneExpression2456);
			    	        	atomicExpression22 = atomicExpression();
			    	        	PopFollow();
			    	        	if (state.failed) return retval; 
			    	        	if ( state.backtracking == 0 ) stream_atomicExpression.Add(atomicExpression22.Tree);
			    	        	// The end of input is required here as well; its token is dropped
			    	        	// by the rewrite.
			    	        	EOF23=(IToken)Match(input,EOF,Follow._EOF_in_standAloneExpression2458); 
			    	        		if (state.failed) return retval; 
			    	        	if ( state.backtracking == 0 ) stream_EOF.Add(EOF23);



			    	        	// AST REWRITE
			    	        	// elements:          atomicExpression
			    	        	// token labels:      
			    	        	// rule labels:       retval
			    	        	// token list labels: 
			    	        	// rule list labels:  
			    	        	// wildcard labels: 
			    	        	if ( (state.backtracking == 0) ) {
			    	        	retval.Tree = root_0;
			    	        	RewriteRuleSubtreeStream stream_retval = new RewriteRuleSubtreeStream(adaptor, "rule retval", retval!=null ? retval.Tree : null);

			    	        	root_0 = (object)adaptor.Nil();
			    	        	// 161:9: -> ^( atomicExpression )
			    	        	{
			    	        	    // Grammar/QueryLanguage.g:161:12: ^( atomicExpression )
			    	        	    {
			    	        	    object root_1 = (object)adaptor.Nil();
			    	        	    // The atomicExpression subtree becomes the root of the
			    	        	    // rewritten result.
			    	        	    root_1 = (object)adaptor.BecomeRoot(stream_atomicExpression.NextNode(), root_1);

			    	        	    adaptor.AddChild(root_0, root_1);
			    	        	    }

			    	        	}

			    	        	retval.Tree = root_0;
			    	        	}
			    	        }
			    	        break;
			    	    case 3 :
			    	        // Grammar/QueryLanguage.g:163:10: parenthesizedExpression EOF
			    	        {
			    	        	// Third alternative: a parenthesizedExpression body followed by
			    	        	// EOF.
			    	        	PushFollow(Follow._parenthesizedExpression_in_standAloneExpression2499);
			    	        	parenthesizedExpression24 = parenthesizedExpression();
			    	        	PopFollow();
			    	        	if (state.failed) return retval; 
			    	        	if ( state.backtracking == 0 ) stream_parenthesizedExpression.Add(parenthesizedExpression24.Tree);
			    	        	// The EOF match enforces full consumption of the input for this
			    	        	// alternative too.
			    	        	EOF25=(IToken)Match(input,EOF,Follow._EOF_in_standAloneExpression2501); 
			    	        		if (state.failed) return retval; 
			    	        	if ( state.backtracking == 0 ) stream_EOF.Add(EOF25);



			    	        	// AST REWRITE
			    	        	// elements:          parenthesizedExpression
			    	        	// token labels:      
			    	        	// rule labels:       retval
			    	        	// token list labels: 
			    	        	// rule list labels:  
			    	        	// wildcard labels: 
			    	        	if ( (state.backtracking == 0) ) {
			    	        	retval.Tree = root_0;
			    	        	RewriteRuleSubtreeStream stream_retval = new RewriteRuleSubtreeStream(adaptor, "rule retval", retval!=null ? retval.Tree : null);

			    	        	root_0 = (object)adaptor.Nil();
			    	        	// 164:9: -> ^( parenthesizedExpression )
			    	        	{
			    	        	    // Grammar/QueryLanguage.g:164:12: ^( parenthesizedExpression )
			    	        	    {
			    	        	    object root_1 = (object)adaptor.Nil();
			    	        	    // The parenthesizedExpression subtree becomes the root of the
			    	        	    // rewritten result.
			    	        	    root_1 = (object)adaptor.BecomeRoot(stream_parenthesizedExpression.NextNode(), root_1);

			    	        	    adaptor.AddChild(root_0, root_1);
			    	        	    }

			    	        	}

			    	        	retval.Tree = root_0;
			    	        	}
			    	        }
			    	        break;

			    	}
			    	// Stop is the EOF token consumed last, since every alternative ends by
			    	// matching EOF.
			    	retval.Stop = input.LT(-1);

			    	if ( (state.backtracking == 0) )
			    	{
			    		// Lifts the single rewritten child out of the nil root, so the caller
			    		// receives the body's tree without any wrapper.
			    		retval.Tree = (object)adaptor.RulePostProcessing(root_0);
			    		adaptor.SetTokenBoundaries(retval.Tree, retval.Start, retval.Stop);
			    	}
		    }

			catch (RecognitionException e)
			{
			  	throw new AntlrSyntaxException(
			  		Resource.QueryLanguage_RecognitionException, 
			  		e,
			  		input.ToString(),
			  		e.Line, 
			  		e.Index, 
			  		string.Format(
			  			Resource.QueryLanguage_RecognitionExceptionFriendly, 
			  			e.UnexpectedType!=TokenTypes.EndOfFile ? tokenNames[e.UnexpectedType] : "unknown",
			  			e.Token.Type!=TokenTypes.EndOfFile ? tokenNames[e.Token.Type] : "unknown",
			  			e.Line,
			  			((CommonToken)e.Token).StartIndex != -1 ? ((CommonToken)e.Token).StartIndex.ToString() : "unknown",
			  			((CommonToken)e.Token).StopIndex  != -1 ? ((CommonToken)e.Token).StopIndex.ToString()  : "unknown",
			  			e.Token.Text
			  		),
			  		BaseRecognizer.GetRuleInvocationStack(new System.Diagnostics.StackTrace(e)),
			  		e.Token.ToString()
			  	); 
			}			finally 
	    	{
		    	// Records the outcome of rule 30 at standAloneExpression_StartIndex during
		    	// speculation.
		    	if ( state.backtracking > 0 ) 
		    	{
		    		Memoize(input, 30, standAloneExpression_StartIndex); 
		    	}
		    }
			return retval;
		}
		// $ANTLR end "standAloneExpression"


		// $ANTLR start "expression"
		// Grammar/QueryLanguage.g:207:1: expression : ( conditionalOrExpression | nestedStatement | functionCall | aggregationFunctionCall | parenthesizedExpression | memberAccess | literal | environmentAccess | parameterAccess | set );
		[GrammarRule("expression")]
		private AstParserRuleReturnScope<object, IToken> expression() 
		{
			// Picks one of ten expression forms through dfa44's prediction and returns that form's
			// tree unchanged. Unlike atomicExpression, bracketed input here goes to the
			// parenthesizedExpression rule instead of being matched inline.
			AstParserRuleReturnScope<object, IToken> retval = new AstParserRuleReturnScope<object, IToken>();
			retval.Start = input.LT(1);
			int expression_StartIndex = input.Index;
			object root_0 = null;

			AstParserRuleReturnScope<object, IToken> conditionalOrExpression26 = default(AstParserRuleReturnScope<object, IToken>);

			AstParserRuleReturnScope<object, IToken> nestedStatement27 = default(AstParserRuleReturnScope<object, IToken>);

			AstParserRuleReturnScope<object, IToken> functionCall28 = default(AstParserRuleReturnScope<object, IToken>);

			AstParserRuleReturnScope<object, IToken> aggregationFunctionCall29 = default(AstParserRuleReturnScope<object, IToken>);

			AstParserRuleReturnScope<object, IToken> parenthesizedExpression30 = default(AstParserRuleReturnScope<object, IToken>);

			AstParserRuleReturnScope<object, IToken> memberAccess31 = default(AstParserRuleReturnScope<object, IToken>);

			AstParserRuleReturnScope<object, IToken> literal32 = default(AstParserRuleReturnScope<object, IToken>);

			AstParserRuleReturnScope<object, IToken> environmentAccess33 = default(AstParserRuleReturnScope<object, IToken>);

			AstParserRuleReturnScope<object, IToken> parameterAccess34 = default(AstParserRuleReturnScope<object, IToken>);

			AstParserRuleReturnScope<object, IToken> set35 = default(AstParserRuleReturnScope<object, IToken>);



			try 
	    	{
		    	// Memo slot 31 belongs to this rule.
		    	if ( state.backtracking > 0 && AlreadyParsedRule(input, 31) ) 
		    	{
		    		return retval; 
		    	}
			    	// Grammar/QueryLanguage.g:208:4: ( conditionalOrExpression | nestedStatement | functionCall | aggregationFunctionCall | parenthesizedExpression | memberAccess | literal | environmentAccess | parameterAccess | set )
			    	int alt48 = 10;
			    	// dfa44 returns 1 to 10 in the order of the case labels; alternative 1,
			    	// conditionalOrExpression, is the entry into operator expressions.
			    	alt48 = dfa44.Predict(input);
			    	switch (alt48) 
			    	{
			    	    case 1 :
			    	        // Grammar/QueryLanguage.g:209:9: conditionalOrExpression
			    	        {
			    	        	root_0 = (object)adaptor.Nil();

			    	        	// Operator expressions are parsed through conditionalOrExpression
			    	        	// and kept as the sole child of the nil root.
			    	        	PushFollow(Follow._conditionalOrExpression_in_expression2547);
			    	        	conditionalOrExpression26 = conditionalOrExpression();
			    	        	PopFollow();
			    	        	if (state.failed) return retval;
			    	        	if ( state.backtracking == 0 )
			    	        	{
			    	        	 adaptor.AddChild(root_0, conditionalOrExpression26.Tree); 
			    	        	}

			    	        }
			    	        break;
			    	    case 2 :
			    	        // Grammar/QueryLanguage.g:210:9: nestedStatement
			    	        {
			    	        	// Each remaining case delegates to one rule and keeps its tree as
			    	        	// the sole child, just as the first case does.
			    	        	root_0 = (object)adaptor.Nil();

			    	        	PushFollow(Follow._nestedStatement_in_expression2553);
			    	        	nestedStatement27 = nestedStatement();
			    	        	PopFollow();
			    	        	if (state.failed) return retval;
			    	        	if ( state.backtracking == 0 )
			    	        	{
			    	        	 adaptor.AddChild(root_0, nestedStatement27.Tree); 
			    	        	}

			    	        }
			    	        break;
			    	    case 3 :
			    	        // Grammar/QueryLanguage.g:211:9: functionCall
			    	        {
			    	        	root_0 = (object)adaptor.Nil();

			    	        	PushFollow(Follow._functionCall_in_expression2559);
			    	        	functionCall28 = functionCall();
			    	        	PopFollow();
			    	        	if (state.failed) return retval;
			    	        	if ( state.backtracking == 0 )
			    	        	{
			    	        	 adaptor.AddChild(root_0, functionCall28.Tree); 
			    	        	}

			    	        }
			    	        break;
			    	    case 4 :
			    	        // Grammar/QueryLanguage.g:212:9: aggregationFunctionCall
			    	        {
			    	        	root_0 = (object)adaptor.Nil();

			    	        	PushFollow(Follow._aggregationFunctionCall_in_expression2565);
			    	        	aggregationFunctionCall29 = aggregationFunctionCall();
			    	        	PopFollow();
			    	        	if (state.failed) return retval;
			    	        	if ( state.backtracking == 0 )
			    	        	{
			    	        	 adaptor.AddChild(root_0, aggregationFunctionCall29.Tree); 
			    	        	}

			    	        }
			    	        break;
			    	    case 5 :
			    	        // Grammar/QueryLanguage.g:213:9: parenthesizedExpression
			    	        {
			    	        	// Bracketed expressions use their own rule in this context.
			    	        	root_0 = (object)adaptor.Nil();

			    	        	PushFollow(Follow._parenthesizedExpression_in_expression2571);
			    	        	parenthesizedExpression30 = parenthesizedExpression();
			    	        	PopFollow();
			    	        	if (state.failed) return retval;
			    	        	if ( state.backtracking == 0 )
			    	        	{
			    	        	 adaptor.AddChild(root_0, parenthesizedExpression30.Tree); 
			    	        	}

			    	        }
			    	        break;
			    	    case 6 :
			    	        // Grammar/QueryLanguage.g:214:9: memberAccess
			    	        {
			    	        	root_0 = (object)adaptor.Nil();

			    	        	PushFollow(Follow._memberAccess_in_expression2577);
			    	        	memberAccess31 = memberAccess();
			    	        	PopFollow();
			    	        	if (state.failed) return retval;
			    	        	if ( state.backtracking == 0 )
			    	        	{
			    	        	 adaptor.AddChild(root_0, memberAccess31.Tree); 
			    	        	}

			    	        }
			    	        break;
			    	    case 7 :
			    	        // Grammar/QueryLanguage.g:215:9: literal
			    	        {
			    	        	root_0 = (object)adaptor.Nil();

			    	        	PushFollow(Follow._literal_in_expression2583);
			    	        	literal32 = literal();
			    	        	PopFollow();
			    	        	if (state.failed) return retval;
			    	        	if ( state.backtracking == 0 )
			    	        	{
			    	        	 adaptor.AddChild(root_0, literal32.Tree); 
			    	        	}

			    	        }
			    	        break;
			    	    case 8 :
			    	        // Grammar/QueryLanguage.g:216:9: environmentAccess
			    	        {
			    	        	root_0 = (object)adaptor.Nil();

			    	        	PushFollow(Follow._environmentAccess_in_expression2589);
			    	        	environmentAccess33 = environmentAccess();
			    	        	PopFollow();
			    	        	if (state.failed) return retval;
			    	        	if ( state.backtracking == 0 )
			    	        	{
			    	        	 adaptor.AddChild(root_0, environmentAccess33.Tree); 
			    	        	}

			    	        }
			    	        break;
			    	    case 9 :
			    	        // Grammar/QueryLanguage.g:217:9: parameterAccess
			    	        {
			    	        	root_0 = (object)adaptor.Nil();

			    	        	PushFollow(Follow._parameterAccess_in_expression2595);
			    	        	parameterAccess34 = parameterAccess();
			    	        	PopFollow();
			    	        	if (state.failed) return retval;
			    	        	if ( state.backtracking == 0 )
			    	        	{
			    	        	 adaptor.AddChild(root_0, parameterAccess34.Tree); 
			    	        	}

			    	        }
			    	        break;
			    	    case 10 :
			    	        // Grammar/QueryLanguage.g:218:9: set
			    	        {
			    	        	root_0 = (object)adaptor.Nil();

			    	        	PushFollow(Follow._set_in_expression2601);
			    	        	set35 = set();
			    	        	PopFollow();
			    	        	if (state.failed) return retval;
			    	        	if ( state.backtracking == 0 )
			    	        	{
			    	        	 adaptor.AddChild(root_0, set35.Tree); 
			    	        	}

			    	        }
			    	        break;

			    	}
			    	// Stop marks the last token consumed by the chosen alternative.
			    	retval.Stop = input.LT(-1);

			    	if ( (state.backtracking == 0) )
			    	{
			    		// Unwraps the single child, so expression adds no node of its own to the
			    		// tree.
			    		retval.Tree = (object)adaptor.RulePostProcessing(root_0);
			    		adaptor.SetTokenBoundaries(retval.Tree, retval.Start, retval.Stop);
			    	}
		    }

			catch (RecognitionException e)
			{
			  	// Same conversion as in the other rules: the RecognitionException is wrapped with
			  	// the input text, line, index, friendly message and rule stack.
			  	throw new AntlrSyntaxException(
			  		Resource.QueryLanguage_RecognitionException, 
			  		e,
			  		input.ToString(),
			  		e.Line, 
			  		e.Index, 
			  		string.Format(
			  			Resource.QueryLanguage_RecognitionExceptionFriendly, 
			  			e.UnexpectedType!=TokenTypes.EndOfFile ? tokenNames[e.UnexpectedType] : "unknown",
			  			e.Token.Type!=TokenTypes.EndOfFile ? tokenNames[e.Token.Type] : "unknown",
			  			e.Line,
			  			((CommonToken)e.Token).StartIndex != -1 ? ((CommonToken)e.Token).StartIndex.ToString() : "unknown",
			  			((CommonToken)e.Token).StopIndex  != -1 ? ((CommonToken)e.Token).StopIndex.ToString()  : "unknown",
			  			e.Token.Text
			  		),
			  		BaseRecognizer.GetRuleInvocationStack(new System.Diagnostics.StackTrace(e)),
			  		e.Token.ToString()
			  	); 
			}			finally 
	    	{
		    	// Records the outcome of rule 31 at expression_StartIndex during speculation.
		    	if ( state.backtracking > 0 ) 
		    	{
		    		Memoize(input, 31, expression_StartIndex); 
		    	}
		    }
			// The returned scope carries the tree only when parsing was not speculative.
			return retval;
		}
		// $ANTLR end "expression"
		#endregion Rules

	}

}
