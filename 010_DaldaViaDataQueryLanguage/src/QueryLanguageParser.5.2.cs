/*
 * Parses the boolean, equality, comparison and additive layers of the query language into a syntax
 * tree, with one recursive-descent method per grammar rule. Operator precedence comes from the
 * call chain: conditionalOrExpression calls conditionalAndExpression, which calls
 * equalityExpression, which reaches relationalExpression, which calls additiveExpression, which
 * calls multiplicativeExpression. logicalOperator stands apart and matches a single AND or OR.
 * Every method reads from the shared token stream, builds nodes through the shared tree adaptor,
 * and returns a result holding its start token, stop token and tree. While the parser is
 * backtracking, the methods build no tree, flag failure through state.failed instead of throwing,
 * and memoize each outcome under a fixed rule index; otherwise any RecognitionException leaves as
 * an AntlrSyntaxException.
 */
namespace DaldaVia.Data.QueryLanguage
{
	using System;
	using System.Collections;
	using Antlr.Runtime;
	using Hashtable	= System.Collections.Hashtable;
	
	using Antlr.Runtime.Tree;
	using Resource = DaldaVia.Data.QueryLanguage.Properties.Resource;
	
	/// <summary>Antlr generated class for querylanguage parsing.</summary>
	public partial class QueryLanguageParser : Parser 
	{
		/// <summary>logicalOperator :  (t1= AND |t2= OR ) </summary>
		// QueryLanguage.g:362:1: logicalOperator :  (t1= AND |t2= OR );
		[GrammarRule("logicalOperator")]
		private QueryLanguageParser.logicalOperator_return logicalOperator()
		{
		    // The result object is filled in step by step, and every early return hands it back
		    // only partly filled; callers test state.failed rather than inspecting the object.
		    QueryLanguageParser.logicalOperator_return retval = new QueryLanguageParser.logicalOperator_return();
		    // LT(1) is the next unconsumed token, recorded as the first token of this rule's span
		    // before anything is matched.
		    retval.Start = input.LT(1);
		    // The stream position at entry is the key later passed to Memoize, so it must be read
		    // before any token is consumed.
		    int logicalOperator_StartIndex = input.Index;
		    // root_0 stays null until an alternative is chosen and is then set to a nil list node;
		    // nodes are attached to it only outside backtracking.
		    object root_0 = null;

		    // Keeps whichever operator token gets matched so a tree node can be made from it.
		    IToken t1 = null;
		    IToken t2 = null;

		    object t1_tree=null;
		    object t2_tree=null;

		    try 
		    {
		    	// While backtracking, AlreadyParsedRule looks up rule index 21 at the current
		    	// position; if the rule was already tried here, the stored outcome is reused and
		    	// the method returns without matching again.
		    	if ( (state.backtracking > 0) && AlreadyParsedRule(input, 21) ) 
    	    	{
    	    		return retval; 
    	    	}
		        // Encapsulate anonymous choice rule, as block.
		        int alt25 = 2;
		        try { DebugEnterDecision(25, false);
		        
		        // One token of lookahead decides the alternative: AND selects the first, OR the
		        // second.
		        int LA25_0 = input.LA(1);
		        
		        if ( (LA25_0 == AND) )
		        {
		            alt25 = 1;
		        }
		        else if ( (LA25_0 == OR) )
		        {
		            alt25 = 2;
		        }
		        else 
		        {
		            // Any other token is no match. While backtracking, the failure is only flagged
		            // so the enclosing attempt can try another path; otherwise a
		            // NoViableAltException is raised and turned into an AntlrSyntaxException by
		            // the catch below.
		            if (state.backtracking > 0) {state.failed = true; return retval;}
		            NoViableAltException nvae_d25s0 =
		                new NoViableAltException("", 30, 0, input);
		
		            DebugRecognitionException(nvae_d25s0);
		            throw nvae_d25s0;
		        }
		        } finally { DebugExitDecision(25); }
		        switch (alt25) 
		        {
		            case 1 :
		                // QueryLanguage.g:362:3: t1= AND
		                {
		                	// The nil root is a placeholder list. The matched token is added as
		                	// its only child, and RulePostProcessing later collapses that
		                	// one-child list to the token node, so the input "AND" yields a single
		                	// AND node with no children.
		                	root_0 = (object)adaptor.Nil();
		                	
		                	DebugLocation(362, 7);
		                	// Match consumes the AND token. On a mismatch while backtracking it
		                	// sets state.failed, and the method returns at once; the finally block
		                	// still memoizes that failure.
		                	t1=(IToken)Match(input,AND,Follow._AND_in_logicalOperator2101); if (state.failed) return retval;
		                	// Nodes are created only when not backtracking, so a backtracking pass
		                	// leaves retval.Tree null.
		                	if ( state.backtracking == 0 )
		                	{t1_tree = (object)adaptor.Create(t1);
		                		adaptor.AddChild(root_0, t1_tree);
		                	}

		                }
		                break;
		            case 2 :
		                // QueryLanguage.g:363:5: t2= OR
		                {
		                	root_0 = (object)adaptor.Nil();
		                	
		                	DebugLocation(363, 7);
		                	// Mirrors the AND branch; only the token type matched and the node
		                	// created differ.
		                	t2=(IToken)Match(input,OR,Follow._OR_in_logicalOperator2109); if (state.failed) return retval;
		                	if ( state.backtracking == 0 )
		                	{t2_tree = (object)adaptor.Create(t2);
		                		adaptor.AddChild(root_0, t2_tree);
		                	}

		                }
		                break;
		        
		        }
		        // LT(-1) is the last token consumed, which closes the rule's span; for this
		        // one-token rule Start and Stop are the same token.
		        retval.Stop = input.LT(-1);

		        if ( state.backtracking == 0 )
		        {	DebugLocation(364, 1);
				// RulePostProcessing turns the nil-rooted list into the final tree;
				// SetTokenBoundaries then stores the Start..Stop token range on that tree so later
				// stages can map nodes back to the source text.
				retval.Tree = (object)adaptor.RulePostProcessing(root_0);
				adaptor.SetTokenBoundaries(retval.Tree, retval.Start, retval.Stop);}

		    
		    }
		    
		        catch (RecognitionException re) 
		        {
		        	// Rewraps the failure as an AntlrSyntaxException. It carries the resource
		        	// message, the original exception, the whole input text, line and index, and a
		        	// friendly message. The friendly message names the unexpected token type and
		        	// the offending token's type, gives the line, the start and stop character
		        	// offsets ("unknown" where an offset is -1) and the token text. The rule
		        	// invocation stack from the exception's trace and the token's string form are
		        	// added as well.
		        	throw new AntlrSyntaxException(Properties.Resource.QueryLanguage_RecognitionException, re, input.ToString(), re.Line, re.Index, string.Format(Properties.Resource.QueryLanguage_RecognitionExceptionFriendly, 
						re.UnexpectedType != -1 ? QueryLanguageParser.tokenNames[re.UnexpectedType] : "unknown", 
						re.Token.Type != -1 ? QueryLanguageParser.tokenNames[re.Token.Type] : "unknown",
						re.Line, ((CommonToken) re.Token).StartIndex != -1 ? ((CommonToken) re.Token).StartIndex.ToString() : "unknown",
						((CommonToken) re.Token).StopIndex != -1 ? ((CommonToken) re.Token).StopIndex.ToString() : "unknown",
						re.Token.Text), BaseRecognizer.GetRuleInvocationStack(new System.Diagnostics.StackTrace(re)), re.Token.ToString());
		        }
		        finally 
		    	{
		            // Runs on success, on an early failure return and after the memo shortcut.
		            // Only while backtracking does Memoize record, under rule 21 at the entry
		            // position, whether this attempt failed or where it stopped.
		            if ( state.backtracking > 0 ) 
		            {
		            	Memoize(input, 21, logicalOperator_StartIndex); 
		            }
		    	}
		    
		    DebugLocation(365, 0);
		    
		    	// Outside backtracking a failure has already thrown, so arriving here means
		    	// success or a flagged failure during backtracking.
		    	return retval;

		}

		/// <summary>conditionalOrExpression : conditionalAndExpression ( OR ^ conditionalAndExpression )* </summary>
		// QueryLanguage.g:367:3: public conditionalOrExpression : conditionalAndExpression ( OR ^ conditionalAndExpression )* ;
		// $ANTLR start "conditionalOrExpression"
		[GrammarRule("conditionalOrExpression")]
		private QueryLanguageParser.conditionalOrExpression_return conditionalOrExpression()
		{
		   	// Same result pattern as logicalOperator: Start, Stop and Tree, with Tree set only
		   	// outside backtracking.
		   	QueryLanguageParser.conditionalOrExpression_return retval = new QueryLanguageParser.conditionalOrExpression_return();
		    retval.Start = input.LT(1);
		    // Entry position, used as the memo key in the finally block.
		    int conditionalOrExpression_StartIndex = input.Index;
		    object root_0 = null;

		    IToken OR30 = null;
		    QueryLanguageParser.conditionalAndExpression_return conditionalAndExpression29 = default(QueryLanguageParser.conditionalAndExpression_return);

		    QueryLanguageParser.conditionalAndExpression_return conditionalAndExpression31 = default(QueryLanguageParser.conditionalAndExpression_return);


		    object OR30_tree=null;

		    try 
		    {
		    	// Memo lookup under rule index 22; a stored result at this position lets
		    	// backtracking skip the whole OR chain.
		    	if ( (state.backtracking > 0) && AlreadyParsedRule(input, 22) ) 
    	    	{
    	    		return retval; 
    	    	}
		        // QueryLanguage.g:368:6: ( conditionalAndExpression ( OR ^ conditionalAndExpression )* )
		        DebugEnterAlt(1);
		        // QueryLanguage.g:368:8: conditionalAndExpression ( OR ^ conditionalAndExpression )*
		        {
		        	// root_0 starts as a nil list that will hold the first operand; each OR in the
		        	// loop below then becomes the new root above everything built so far.
		        	root_0 = (object)adaptor.Nil();
		        	
		        	DebugLocation(368, 8);
		        	// PushFollow records which tokens may legally follow this call site so error
		        	// recovery inside the nested rule can use them; PopFollow removes that entry
		        	// once the call returns.
		        	PushFollow(Follow._conditionalAndExpression_in_conditionalOrExpression2125);
		        	conditionalAndExpression29 = conditionalAndExpression();
		        	PopFollow();
		        	// A failed operand during backtracking aborts the whole rule, and the caller
		        	// sees state.failed still set.
		        	if (state.failed) return retval;
		        	if ( state.backtracking == 0 ) adaptor.AddChild(root_0, conditionalAndExpression29.Tree);
		        	DebugLocation(368, 34);
		        	// QueryLanguage.g:368:34: ( OR ^ conditionalAndExpression )*
		        	try { DebugEnterSubRule(26);
		        	// Repeats while the next token is OR. Any other token, including end of input,
		        	// ends the loop without error, so a lone operand with no OR is valid and
		        	// post-processing reduces the result to that operand's tree.
		        	while (true)
		        	{
		        	    int alt26 = 2;
		        	    try { DebugEnterDecision(26, false);
		        	    
		        	    int LA26_0 = input.LA(1);
		        	    
		        	    if ( (LA26_0 == OR) )
		        	    {
		        	        alt26 = 1;
		        	    }
		        	    
		        	    
		        	    } finally { DebugExitDecision(26); }
		        	    if (alt26 != 1)
		        	        break;

		        	    DebugEnterAlt(1);
		        	    // QueryLanguage.g:368:36: OR ^ conditionalAndExpression
		        	    {
		        	    	DebugLocation(368, 38);
		        	    	// Consumes the OR token; on a mismatch while backtracking the rule
		        	    	// returns with state.failed set.
		        	    	OR30=(IToken)Match(input,OR,Follow._OR_in_conditionalOrExpression2129); if (state.failed) return retval;
		        	    	if ( state.backtracking == 0 )
		        	    	{OR30_tree = (object)adaptor.Create(OR30);
		        	    		// BecomeRoot puts the OR node above the current root_0, which
		        	    		// makes OR group to the left. Trace for "a OR b OR c": after a the
		        	    		// root is nil{a}; the first OR gives OR(a); adding b gives OR(a
		        	    		// b); the second OR gives OR(OR(a b)); adding c gives OR(OR(a b)
		        	    		// c).
		        	    		root_0 = (object)adaptor.BecomeRoot(OR30_tree, root_0);
		        	    	}
		        	    	DebugLocation(368, 40);
		        	    	PushFollow(Follow._conditionalAndExpression_in_conditionalOrExpression2132);
		        	    	// The right operand also comes from conditionalAndExpression, so AND
		        	    	// binds tighter than OR: "a OR b AND c" becomes OR(a AND(b c)).
		        	    	conditionalAndExpression31 = conditionalAndExpression();
		        	    	PopFollow();
		        	    	if (state.failed) return retval;
		        	    	// Adds the right operand under the OR node that is the current root.
		        	    	if ( state.backtracking == 0 ) adaptor.AddChild(root_0, conditionalAndExpression31.Tree);

		        	    }
		        	}

		        	} finally { DebugExitSubRule(26); }


		        }
		        // Stop is whatever token was consumed last, which is the end of the last operand.
		        retval.Stop = input.LT(-1);

		        if ( state.backtracking == 0 )
		        {	DebugLocation(368, 70);
				// For a lone operand this collapses the nil list to the operand's own tree; with
				// one or more ORs the top OR node is returned.
				retval.Tree = (object)adaptor.RulePostProcessing(root_0);
				adaptor.SetTokenBoundaries(retval.Tree, retval.Start, retval.Stop);}

		    }
		    
		        catch (RecognitionException re) 
		        {
		        	throw new AntlrSyntaxException(Properties.Resource.QueryLanguage_RecognitionException, re, input.ToString(), re.Line, re.Index, string.Format(Properties.Resource.QueryLanguage_RecognitionExceptionFriendly, 
						re.UnexpectedType != -1 ? QueryLanguageParser.tokenNames[re.UnexpectedType] : "unknown", 
						re.Token.Type != -1 ? QueryLanguageParser.tokenNames[re.Token.Type] : "unknown",
						re.Line, ((CommonToken) re.Token).StartIndex != -1 ? ((CommonToken) re.Token).StartIndex.ToString() : "unknown",
						((CommonToken) re.Token).StopIndex != -1 ? ((CommonToken) re.Token).StopIndex.ToString() : "unknown",
						re.Token.Text), BaseRecognizer.GetRuleInvocationStack(new System.Diagnostics.StackTrace(re)), re.Token.ToString());
		        }
		        finally 
		    	{
		            if ( state.backtracking > 0 ) 
		            {
		            	// Records the outcome under rule index 22, the same index the lookup at
		            	// entry uses; the two must stay in step.
		            	Memoize(input, 22, conditionalOrExpression_StartIndex); 
		            }
		        }
		        
		    
		    DebugLocation(369, 3);
		    
		    	return retval;

		}
				
		/// <summary>conditionalAndExpression : equalityExpression ( AND ^ equalityExpression )* </summary>
		// QueryLanguage.g:371:3: public conditionalAndExpression : equalityExpression ( AND ^ equalityExpression )* ;
		// $ANTLR start "conditionalAndExpression"
		[GrammarRule("conditionalAndExpression")]
		private QueryLanguageParser.conditionalAndExpression_return conditionalAndExpression()
		{
		   	// Result of the AND layer: Start, Stop and Tree.
		   	QueryLanguageParser.conditionalAndExpression_return retval = new QueryLanguageParser.conditionalAndExpression_return();
		    retval.Start = input.LT(1);
		    int conditionalAndExpression_StartIndex = input.Index;
		    object root_0 = null;

		    IToken AND33 = null;
		    QueryLanguageParser.equalityExpression_return equalityExpression32 = default(QueryLanguageParser.equalityExpression_return);

		    QueryLanguageParser.equalityExpression_return equalityExpression34 = default(QueryLanguageParser.equalityExpression_return);


		    object AND33_tree=null;

		    try 
		    {
		    	// Memo lookup under rule index 23.
		    	if ( (state.backtracking > 0) && AlreadyParsedRule(input, 23) ) 
    	    	{
    	    		return retval; 
    	    	}
		        // QueryLanguage.g:372:6: ( equalityExpression ( AND ^ equalityExpression )* )
		        DebugEnterAlt(1);
		        // QueryLanguage.g:372:8: equalityExpression ( AND ^ equalityExpression )*
		        {
		        	// As in the OR layer, the nil root first holds one operand, and each AND found
		        	// later is lifted above it.
		        	root_0 = (object)adaptor.Nil();
		        	
		        	DebugLocation(372, 8);
		        	// Operands come from equalityExpression, so comparisons are grouped before AND
		        	// joins them: "a = 1 AND b = 2" becomes AND(EQUAL(a 1) EQUAL(b 2)).
		        	PushFollow(Follow._equalityExpression_in_conditionalAndExpression2145);
		        	equalityExpression32 = equalityExpression();
		        	PopFollow();
		        	if (state.failed) return retval;
		        	if ( state.backtracking == 0 ) adaptor.AddChild(root_0, equalityExpression32.Tree);
		        	DebugLocation(372, 28);
		        	// QueryLanguage.g:372:28: ( AND ^ equalityExpression )*
		        	try { DebugEnterSubRule(27);
		        	// Repeats while the next token is AND; on an OR or any other token the loop
		        	// stops and leaves that token for the caller, which is how
		        	// conditionalOrExpression gets to see its own operator.
		        	while (true)
		        	{
		        	    int alt27 = 2;
		        	    try { DebugEnterDecision(27, false);
		        	    
		        	    int LA27_0 = input.LA(1);
		        	    
		        	    if ( (LA27_0 == AND) )
		        	    {
		        	        alt27 = 1;
		        	    }
		        	    
		        	    
		        	    } finally { DebugExitDecision(27); }
		        	    if (alt27 != 1)
		        	        break;

		        	    DebugEnterAlt(1);
		        	    // QueryLanguage.g:372:30: AND ^ equalityExpression
		        	    {
		        	    	DebugLocation(372, 33);
		        	    	// Consumes the AND token, or flags failure while backtracking.
		        	    	AND33=(IToken)Match(input,AND,Follow._AND_in_conditionalAndExpression2149); if (state.failed) return retval;
		        	    	if ( state.backtracking == 0 )
		        	    	{AND33_tree = (object)adaptor.Create(AND33);
		        	    		// Lifting each AND above the current root makes AND group to the
		        	    		// left: "x AND y AND z" becomes AND(AND(x y) z).
		        	    		root_0 = (object)adaptor.BecomeRoot(AND33_tree, root_0);
		        	    	}
		        	    	DebugLocation(372, 35);
		        	    	PushFollow(Follow._equalityExpression_in_conditionalAndExpression2152);
		        	    	equalityExpression34 = equalityExpression();
		        	    	PopFollow();
		        	    	if (state.failed) return retval;
		        	    	// The right operand becomes the second child of the newest AND node.
		        	    	if ( state.backtracking == 0 ) adaptor.AddChild(root_0, equalityExpression34.Tree);

		        	    }
		        	}

		        	} finally { DebugExitSubRule(27); }


		        }
		        retval.Stop = input.LT(-1);

		        if ( state.backtracking == 0 )
		        {	DebugLocation(372, 64);
				// Finalizes the tree and records its token span as in the other rules.
				retval.Tree = (object)adaptor.RulePostProcessing(root_0);
				adaptor.SetTokenBoundaries(retval.Tree, retval.Start, retval.Stop);}

		    }
		    
		        catch (RecognitionException re) 
		        {
		        	throw new AntlrSyntaxException(Properties.Resource.QueryLanguage_RecognitionException, re, input.ToString(), re.Line, re.Index, string.Format(Properties.Resource.QueryLanguage_RecognitionExceptionFriendly, 
						re.UnexpectedType != -1 ? QueryLanguageParser.tokenNames[re.UnexpectedType] : "unknown", 
						re.Token.Type != -1 ? QueryLanguageParser.tokenNames[re.Token.Type] : "unknown",
						re.Line, ((CommonToken) re.Token).StartIndex != -1 ? ((CommonToken) re.Token).StartIndex.ToString() : "unknown",
						((CommonToken) re.Token).StopIndex != -1 ? ((CommonToken) re.Token).StopIndex.ToString() : "unknown",
						re.Token.Text), BaseRecognizer.GetRuleInvocationStack(new System.Diagnostics.StackTrace(re)), re.Token.ToString());
		        }
		        finally 
		    	{
		            if ( state.backtracking > 0 ) 
		            {
		            	// Records the outcome under rule index 23 when backtracking.
		            	Memoize(input, 23, conditionalAndExpression_StartIndex); 
		            }
		        }
		        
		    
		    DebugLocation(373, 3);
		    
		    	return retval;

		}
				
		/// <summary>equalityExpression: (inExpression | notInExpression | likeExpression | relationalExpression ( (EQUAL^|DIFFERENT^) relationalExpression )*) </summary>
		// QueryLanguage.g:375:3: public equalityExpression : (t1= inExpression |t2= notInExpression |t3= likeExpression |t= relationalExpression ( ( EQUAL ^| DIFFERENT ^)t= relationalExpression )* ) ;
		// $ANTLR start equalityExpression
		[GrammarRule("equalityExpression")]
		private QueryLanguageParser.equalityExpression_return equalityExpression()
		{
		   	// Result of the equality layer, which also covers the in, not-in and like forms.
		   	QueryLanguageParser.equalityExpression_return retval = new QueryLanguageParser.equalityExpression_return();
		    retval.Start = input.LT(1);
		    int equalityExpression_StartIndex = input.Index;
		    object root_0 = null;

		    IToken EQUAL35 = null;
		    IToken DIFFERENT36 = null;
		    // Each of t1, t2, t3 and t is set only on the alternative it belongs to; the rest stay
		    // at their defaults.
		    QueryLanguageParser.inExpression_return t1 = default(QueryLanguageParser.inExpression_return);

		    QueryLanguageParser.notInExpression_return t2 = default(QueryLanguageParser.notInExpression_return);

		    QueryLanguageParser.likeExpression_return t3 = default(QueryLanguageParser.likeExpression_return);

		    QueryLanguageParser.relationalExpression_return t = default(QueryLanguageParser.relationalExpression_return);


		    object EQUAL35_tree=null;
		    object DIFFERENT36_tree=null;

		    try 
		    {
		    	// Memo lookup under rule index 24.
		    	if ( (state.backtracking > 0) && AlreadyParsedRule(input, 24) ) 
    	    	{
    	    		return retval; 
    	    	}
		        // QueryLanguage.g:376:6: ( (t1= inExpression |t2= notInExpression |t3= likeExpression |t= relationalExpression ( ( EQUAL ^| DIFFERENT ^)t= relationalExpression )* ) )
		        DebugEnterAlt(1);
		        // QueryLanguage.g:376:8: (t1= inExpression |t2= notInExpression |t3= likeExpression |t= relationalExpression ( ( EQUAL ^| DIFFERENT ^)t= relationalExpression )* )
		        {
		        	// Nil root shared by all four alternatives; each one adds its subtree to it.
		        	root_0 = (object)adaptor.Nil();
		        	
		        	DebugLocation(376, 8);
		        	// QueryLanguage.g:376:8: (t1= inExpression |t2= notInExpression |t3= likeExpression |t= relationalExpression ( ( EQUAL ^| DIFFERENT ^)t= relationalExpression )* )
		        	int alt30 = 4;
		        	try { DebugEnterSubRule(30);
		        	try { DebugEnterDecision(30, false);
		        	try 
		        	{
		        	    // Unlike the single-token tests elsewhere, the choice among the four
		        	    // alternatives is handed to dfa35.Predict, which returns 1 to 4 for the
		        	    // alternative to take.
		        	    alt30 = dfa35.Predict(input);
		        	}
		        	catch (NoViableAltException nvae_d35s0) 
		        	{
		        	    // The prediction failure is reported to the debug listener and rethrown
		        	    // unchanged; the outer catch converts it.
		        	    DebugRecognitionException(nvae_d35s0);
		        	    throw;
		        	}
		        	} finally { DebugExitDecision(30); }
		        	switch (alt30) 
		        	{
		        	    case 1 :
		        	        DebugEnterAlt(1);
		        	        // QueryLanguage.g:376:10: t1= inExpression
		        	        {
		        	        	DebugLocation(376, 12);
		        	        	PushFollow(Follow._inExpression_in_equalityExpression2165);
		        	        	// Alternatives 1 to 3 each add one subtree to the nil root, and no
		        	        	// EQUAL or DIFFERENT chain follows them, so the result is that
		        	        	// subtree by itself after post-processing.
		        	        	t1 = inExpression();
		        	        	PopFollow();
		        	        	if (state.failed) return retval;
		        	        	if ( state.backtracking == 0 ) adaptor.AddChild(root_0, t1.Tree);

		        	        }
		        	        break;
		        	    case 2 :
		        	        DebugEnterAlt(2);
		        	        // QueryLanguage.g:377:7: t2= notInExpression
		        	        {
		        	        	DebugLocation(377, 9);
		        	        	PushFollow(Follow._notInExpression_in_equalityExpression2171);
		        	        	t2 = notInExpression();
		        	        	PopFollow();
		        	        	if (state.failed) return retval;
		        	        	if ( state.backtracking == 0 ) adaptor.AddChild(root_0, t2.Tree);

		        	        }
		        	        break;
		        	    case 3 :
		        	        DebugEnterAlt(3);
		        	        // QueryLanguage.g:378:7: t3= likeExpression
		        	        {
		        	        	DebugLocation(378, 9);
		        	        	PushFollow(Follow._likeExpression_in_equalityExpression2177);
		        	        	t3 = likeExpression();
		        	        	PopFollow();
		        	        	if (state.failed) return retval;
		        	        	if ( state.backtracking == 0 ) adaptor.AddChild(root_0, t3.Tree);

		        	        }
		        	        break;
		        	    case 4 :
		        	        DebugEnterAlt(4);
		        	        // QueryLanguage.g:379:7: t= relationalExpression ( ( EQUAL ^| DIFFERENT ^)t= relationalExpression )*
		        	        {
		        	        	DebugLocation(379, 9);
		        	        	PushFollow(Follow._relationalExpression_in_equalityExpression2183);
		        	        	// Only the fourth alternative allows a chain of equality operators
		        	        	// after its first operand.
		        	        	t = relationalExpression();
		        	        	PopFollow();
		        	        	if (state.failed) return retval;
		        	        	if ( state.backtracking == 0 ) adaptor.AddChild(root_0, t.Tree);
		        	        	DebugLocation(379, 34);
		        	        	// QueryLanguage.g:379:34: ( ( EQUAL ^| DIFFERENT ^)t= relationalExpression )*
		        	        	try { DebugEnterSubRule(29);
		        	        	// Repeats while the next token is EQUAL or DIFFERENT; with
		        	        	// neither, the first operand stands alone.
		        	        	while (true)
		        	        	{
		        	        	    int alt29 = 2;
		        	        	    try { DebugEnterDecision(29, false);
		        	        	    
		        	        	    int LA29_0 = input.LA(1);
		        	        	    
		        	        	    if ( (LA29_0 == DIFFERENT || LA29_0 == EQUAL) )
		        	        	    {
		        	        	        alt29 = 1;
		        	        	    }
		        	        	    
		        	        	    
		        	        	    } finally { DebugExitDecision(29); }
		        	        	    if (alt29 != 1)
		        	        	        break;

		        	        	    DebugEnterAlt(1);
		        	        	    // QueryLanguage.g:379:36: ( EQUAL ^| DIFFERENT ^)t= relationalExpression
		        	        	    {
		        	        	    	DebugLocation(379, 36);
		        	        	    	// QueryLanguage.g:379:36: ( EQUAL ^| DIFFERENT ^)
		        	        	    	int alt28 = 2;
		        	        	    	try { DebugEnterSubRule(28);
		        	        	    	try { DebugEnterDecision(28, false);
		        	        	    	
		        	        	    	int LA28_0 = input.LA(1);
		        	        	    	
		        	        	    	if ( (LA28_0 == EQUAL) )
		        	        	    	{
		        	        	    	    alt28 = 1;
		        	        	    	}
		        	        	    	else if ( (LA28_0 == DIFFERENT) )
		        	        	    	{
		        	        	    	    alt28 = 2;
		        	        	    	}
		        	        	    	else 
		        	        	    	{
		        	        	    	    if (state.backtracking > 0) {state.failed = true; return retval;}
		        	        	    	    NoViableAltException nvae_d28s0 =
		        	        	    	        new NoViableAltException("", 33, 0, input);
		        	        	    	
		        	        	    	    DebugRecognitionException(nvae_d28s0);
		        	        	    	    throw nvae_d28s0;
		        	        	    	}
		        	        	    	} finally { DebugExitDecision(28); }
		        	        	    	switch (alt28) 
		        	        	    	{
		        	        	    	    case 1 :
		        	        	    	        DebugEnterAlt(1);
		        	        	    	        // QueryLanguage.g:379:38: EQUAL ^
		        	        	    	        {
		        	        	    	        	DebugLocation(379, 38);
		        	        	    	        	EQUAL35=(IToken)Match(input,EQUAL,Follow._EQUAL_in_equalityExpression2188); if (state.failed) return retval;
		        	        	    	        	if ( state.backtracking == 0 )
		        	        	    	        	{EQUAL35_tree = (object)adaptor.Create(EQUAL35);
		        	        	    	        		// Lifting each operator above the current root
		        	        	    	        		// groups the chain to the left: "x = 1 <> 2" becomes
		        	        	    	        		// DIFFERENT(EQUAL(x 1) 2).
		        	        	    	        		root_0 = (object)adaptor.BecomeRoot(EQUAL35_tree, root_0);
		        	        	    	        	}

		        	        	    	        }
		        	        	    	        break;
		        	        	    	    case 2 :
		        	        	    	        DebugEnterAlt(2);
		        	        	    	        // QueryLanguage.g:379:46: DIFFERENT ^
		        	        	    	        {
		        	        	    	        	DebugLocation(379, 46);
		        	        	    	        	DIFFERENT36=(IToken)Match(input,DIFFERENT,Follow._DIFFERENT_in_equalityExpression2193); if (state.failed) return retval;
		        	        	    	        	if ( state.backtracking == 0 )
		        	        	    	        	{DIFFERENT36_tree = (object)adaptor.Create(DIFFERENT36);
		        	        	    	        		// Same lifting for DIFFERENT, so EQUAL and DIFFERENT
		        	        	    	        		// share one precedence level and are grouped purely
		        	        	    	        		// by position.
		        	        	    	        		root_0 = (object)adaptor.BecomeRoot(DIFFERENT36_tree, root_0);
		        	        	    	        	}

		        	        	    	        }
		        	        	    	        break;
		        	        	    	
		        	        	    	}
		        	        	    	} finally { DebugExitSubRule(28); }

		        	        	    	DebugLocation(379, 58);
		        	        	    	PushFollow(Follow._relationalExpression_in_equalityExpression2197);
		        	        	    	// t is reused for each right operand; its tree has already
		        	        	    	// been attached by the time the variable is overwritten,
		        	        	    	// so nothing is lost.
		        	        	    	t = relationalExpression();
		        	        	    	PopFollow();
		        	        	    	if (state.failed) return retval;
		        	        	    	if ( state.backtracking == 0 ) adaptor.AddChild(root_0, t.Tree);

		        	        	    }
		        	        	}

		        	        	} finally { DebugExitSubRule(29); }


		        	        }
		        	        break;
		        	
		        	}
		        	} finally { DebugExitSubRule(30); }


		        }
		        retval.Stop = input.LT(-1);

		        if ( state.backtracking == 0 )
		        {	DebugLocation(380, 1);
				// For alternatives 1 to 3 this returns the single subtree; for alternative 4 it
				// returns the top operator node, or the lone operand if there was no operator.
				retval.Tree = (object)adaptor.RulePostProcessing(root_0);
				adaptor.SetTokenBoundaries(retval.Tree, retval.Start, retval.Stop);}

		    }
		    
		        catch (RecognitionException re) 
		        {
		        	throw new AntlrSyntaxException(Properties.Resource.QueryLanguage_RecognitionException, re, input.ToString(), re.Line, re.Index, string.Format(Properties.Resource.QueryLanguage_RecognitionExceptionFriendly, 
						re.UnexpectedType != -1 ? QueryLanguageParser.tokenNames[re.UnexpectedType] : "unknown", 
						re.Token.Type != -1 ? QueryLanguageParser.tokenNames[re.Token.Type] : "unknown",
						re.Line, ((CommonToken) re.Token).StartIndex != -1 ? ((CommonToken) re.Token).StartIndex.ToString() : "unknown",
						((CommonToken) re.Token).StopIndex != -1 ? ((CommonToken) re.Token).StopIndex.ToString() : "unknown",
						re.Token.Text), BaseRecognizer.GetRuleInvocationStack(new System.Diagnostics.StackTrace(re)), re.Token.ToString());
		        }
		        finally 
		    	{
		            if ( state.backtracking > 0 ) 
		            {
		            	// Records the outcome under rule index 24 when backtracking.
		            	Memoize(input, 24, equalityExpression_StartIndex); 
		            }
		        }
		        
		    
		    DebugLocation(381, 3);
		    
		    	return retval;

		}
				
		/// <summary>relationalExpression: additiveExpression ((LESSTHAN^|LTEQ^|GREATERTHAN^|GTEQ^) additiveExpression)*</summary>
		// QueryLanguage.g:383:3: public relationalExpression : additiveExpression ( ( LESSTHAN ^| LTEQ ^| GREATERTHAN ^| GTEQ ^) additiveExpression )* ;
		// $ANTLR start relationalExpression
		[GrammarRule("relationalExpression")]
		private QueryLanguageParser.relationalExpression_return relationalExpression()
		{
		   	// Result of the comparison layer.
		   	QueryLanguageParser.relationalExpression_return retval = new QueryLanguageParser.relationalExpression_return();
		    retval.Start = input.LT(1);
		    int relationalExpression_StartIndex = input.Index;
		    object root_0 = null;

		    IToken LESSTHAN38 = null;
		    IToken LTEQ39 = null;
		    IToken GREATERTHAN40 = null;
		    IToken GTEQ41 = null;
		    QueryLanguageParser.additiveExpression_return additiveExpression37 = default(QueryLanguageParser.additiveExpression_return);

		    QueryLanguageParser.additiveExpression_return additiveExpression42 = default(QueryLanguageParser.additiveExpression_return);


		    object LESSTHAN38_tree=null;
		    object LTEQ39_tree=null;
		    object GREATERTHAN40_tree=null;
		    object GTEQ41_tree=null;

		    try 
		    {
		    	// Memo lookup under rule index 25.
		    	if ( (state.backtracking > 0) && AlreadyParsedRule(input, 25) ) 
    	    	{
    	    		return retval; 
    	    	}
		        // QueryLanguage.g:384:6: ( additiveExpression ( ( LESSTHAN ^| LTEQ ^| GREATERTHAN ^| GTEQ ^) additiveExpression )* )
		        DebugEnterAlt(1);
		        // QueryLanguage.g:384:8: additiveExpression ( ( LESSTHAN ^| LTEQ ^| GREATERTHAN ^| GTEQ ^) additiveExpression )*
		        {
		        	// The nil root holds the first additive operand, and each comparison operator
		        	// found later is lifted above it.
		        	root_0 = (object)adaptor.Nil();
		        	
		        	DebugLocation(384, 8);
		        	// Operands come from additiveExpression, so arithmetic is grouped before
		        	// comparing: "a < b + 1" becomes LESSTHAN(a PLUS(b 1)).
		        	PushFollow(Follow._additiveExpression_in_relationalExpression2211);
		        	additiveExpression37 = additiveExpression();
		        	PopFollow();
		        	if (state.failed) return retval;
		        	if ( state.backtracking == 0 ) adaptor.AddChild(root_0, additiveExpression37.Tree);
		        	DebugLocation(384, 27);
		        	// QueryLanguage.g:384:27: ( ( LESSTHAN ^| LTEQ ^| GREATERTHAN ^| GTEQ ^) additiveExpression )*
		        	try { DebugEnterSubRule(32);
		        	// Repeats while the next token is a comparison operator; with none, the single
		        	// additive operand is the result.
		        	while (true)
		        	{
		        	    int alt32 = 2;
		        	    try { DebugEnterDecision(32, false);
		        	    
		        	    int LA32_0 = input.LA(1);
		        	    
		        	    // Accepts the four comparison tokens: a range test from GREATERTHAN to
		        	    // GTEQ plus checks for LESSTHAN and LTEQ. The range form depends on how
		        	    // the token type numbers are assigned.
		        	    if ( ((LA32_0 >= GREATERTHAN && LA32_0 <= GTEQ) || LA32_0 == LESSTHAN || LA32_0 == LTEQ) )
		        	    {
		        	        alt32 = 1;
		        	    }
		        	    
		        	    
		        	    } finally { DebugExitDecision(32); }
		        	    if (alt32 != 1)
		        	        break;

		        	    DebugEnterAlt(1);
		        	    // QueryLanguage.g:384:29: ( LESSTHAN ^| LTEQ ^| GREATERTHAN ^| GTEQ ^) additiveExpression
		        	    {
		        	    	DebugLocation(384, 29);
		        	    	// QueryLanguage.g:384:29: ( LESSTHAN ^| LTEQ ^| GREATERTHAN ^| GTEQ ^)
		        	    	int alt31 = 4;
		        	    	try { DebugEnterSubRule(31);
		        	    	try { DebugEnterDecision(31, false);
		        	    	
		        	    	// Maps the current token to its alternative: LESSTHAN 1, LTEQ 2,
		        	    	// GREATERTHAN 3, GTEQ 4.
		        	    	switch (input.LA(1)) 
		        	    	{
		        	    	case LESSTHAN:
		        	    		{
		        	    	    alt31 = 1;
		        	    	    }
		        	    	    break;
		        	    	case LTEQ:
		        	    		{
		        	    	    alt31 = 2;
		        	    	    }
		        	    	    break;
		        	    	case GREATERTHAN:
		        	    		{
		        	    	    alt31 = 3;
		        	    	    }
		        	    	    break;
		        	    	case GTEQ:
		        	    		{
		        	    	    alt31 = 4;
		        	    	    }
		        	    	    break;
		        	    		default:
		        	    		    // For a token the switch does not list, backtracking only
		        	    		    // flags failure; otherwise a NoViableAltException is thrown
		        	    		    // and converted by the catch below.
		        	    		    if (state.backtracking > 0) {state.failed = true; return retval;}
		        	    		    NoViableAltException nvae_d31s0 =
		        	    		        new NoViableAltException("", 36, 0, input);
		        	    	
		        	    		    DebugRecognitionException(nvae_d31s0);
		        	    		    throw nvae_d31s0;
		        	    	}
		        	    	
		        	    	} finally { DebugExitDecision(31); }
		        	    	switch (alt31) 
		        	    	{
		        	    	    case 1 :
		        	    	        DebugEnterAlt(1);
		        	    	        // QueryLanguage.g:384:31: LESSTHAN ^
		        	    	        {
		        	    	        	DebugLocation(384, 31);
		        	    	        	LESSTHAN38=(IToken)Match(input,LESSTHAN,Follow._LESSTHAN_in_relationalExpression2216); if (state.failed) return retval;
		        	    	        	if ( state.backtracking == 0 )
		        	    	        	{LESSTHAN38_tree = (object)adaptor.Create(LESSTHAN38);
		        	    	        		// Lifting each operator above the current root groups
		        	    	        		// comparisons to the left: "a < b <= c" becomes
		        	    	        		// LTEQ(LESSTHAN(a b) c).
		        	    	        		root_0 = (object)adaptor.BecomeRoot(LESSTHAN38_tree, root_0);
		        	    	        	}

		        	    	        }
		        	    	        break;
		        	    	    case 2 :
		        	    	        DebugEnterAlt(2);
		        	    	        // QueryLanguage.g:384:43: LTEQ ^
		        	    	        {
		        	    	        	DebugLocation(384, 43);
		        	    	        	LTEQ39=(IToken)Match(input,LTEQ,Follow._LTEQ_in_relationalExpression2221); if (state.failed) return retval;
		        	    	        	if ( state.backtracking == 0 )
		        	    	        	{LTEQ39_tree = (object)adaptor.Create(LTEQ39);
		        	    	        		root_0 = (object)adaptor.BecomeRoot(LTEQ39_tree, root_0);
		        	    	        	}

		        	    	        }
		        	    	        break;
		        	    	    case 3 :
		        	    	        DebugEnterAlt(3);
		        	    	        // QueryLanguage.g:384:51: GREATERTHAN ^
		        	    	        {
		        	    	        	DebugLocation(384, 51);
		        	    	        	GREATERTHAN40=(IToken)Match(input,GREATERTHAN,Follow._GREATERTHAN_in_relationalExpression2226); if (state.failed) return retval;
		        	    	        	if ( state.backtracking == 0 )
		        	    	        	{GREATERTHAN40_tree = (object)adaptor.Create(GREATERTHAN40);
		        	    	        		root_0 = (object)adaptor.BecomeRoot(GREATERTHAN40_tree, root_0);
		        	    	        	}

		        	    	        }
		        	    	        break;
		        	    	    case 4 :
		        	    	        DebugEnterAlt(4);
		        	    	        // QueryLanguage.g:384:66: GTEQ ^
		        	    	        {
		        	    	        	DebugLocation(384, 66);
		        	    	        	GTEQ41=(IToken)Match(input,GTEQ,Follow._GTEQ_in_relationalExpression2231); if (state.failed) return retval;
		        	    	        	if ( state.backtracking == 0 )
		        	    	        	{GTEQ41_tree = (object)adaptor.Create(GTEQ41);
		        	    	        		root_0 = (object)adaptor.BecomeRoot(GTEQ41_tree, root_0);
		        	    	        	}

		        	    	        }
		        	    	        break;
		        	    	
		        	    	}
		        	    	} finally { DebugExitSubRule(31); }

		        	    	DebugLocation(384, 74);
		        	    	PushFollow(Follow._additiveExpression_in_relationalExpression2235);
		        	    	// Parses the right operand of the comparison just matched.
		        	    	additiveExpression42 = additiveExpression();
		        	    	PopFollow();
		        	    	if (state.failed) return retval;
		        	    	// The operand becomes the second child of the newest comparison node.
		        	    	if ( state.backtracking == 0 ) adaptor.AddChild(root_0, additiveExpression42.Tree);

		        	    }
		        	}

		        	} finally { DebugExitSubRule(32); }


		        }
		        retval.Stop = input.LT(-1);

		        if ( state.backtracking == 0 )
		        {	DebugLocation(385, 3);
				// Finalizes the tree, collapsing a lone operand, and records the token span.
				retval.Tree = (object)adaptor.RulePostProcessing(root_0);
				adaptor.SetTokenBoundaries(retval.Tree, retval.Start, retval.Stop);}

		    }
		    
		        catch (RecognitionException re) 
		        {
		        	throw new AntlrSyntaxException(Properties.Resource.QueryLanguage_RecognitionException, re, input.ToString(), re.Line, re.Index, string.Format(Properties.Resource.QueryLanguage_RecognitionExceptionFriendly, 
						re.UnexpectedType != -1 ? QueryLanguageParser.tokenNames[re.UnexpectedType] : "unknown", 
						re.Token.Type != -1 ? QueryLanguageParser.tokenNames[re.Token.Type] : "unknown",
						re.Line, ((CommonToken) re.Token).StartIndex != -1 ? ((CommonToken) re.Token).StartIndex.ToString() : "unknown",
						((CommonToken) re.Token).StopIndex != -1 ? ((CommonToken) re.Token).StopIndex.ToString() : "unknown",
						re.Token.Text), BaseRecognizer.GetRuleInvocationStack(new System.Diagnostics.StackTrace(re)), re.Token.ToString());
		        }
		        finally 
		    	{
		            if ( state.backtracking > 0 ) 
		            {
		            	// Records the outcome under rule index 25 when backtracking.
		            	Memoize(input, 25, relationalExpression_StartIndex); 
		            }
		        }
		        
		    
		    DebugLocation(386, 3);
		    
		    	return retval;

		}
				
		/// <summary>additiveExpression  : multiplicativeExpression ( (PLUS^ | MINUS^) multiplicativeExpression)*</summary>
		// QueryLanguage.g:388:3: public additiveExpression : multiplicativeExpression ( ( PLUS ^| MINUS ^) multiplicativeExpression )* ;
		// $ANTLR start "additiveExpression"
		[GrammarRule("additiveExpression")]
		private QueryLanguageParser.additiveExpression_return additiveExpression()
		{
		   	// Result of the additive layer.
		   	QueryLanguageParser.additiveExpression_return retval = new QueryLanguageParser.additiveExpression_return();
		    retval.Start = input.LT(1);
		    int additiveExpression_StartIndex = input.Index;
		    object root_0 = null;

		    IToken PLUS44 = null;
		    IToken MINUS45 = null;
		    QueryLanguageParser.multiplicativeExpression_return multiplicativeExpression43 = default(QueryLanguageParser.multiplicativeExpression_return);

		    QueryLanguageParser.multiplicativeExpression_return multiplicativeExpression46 = default(QueryLanguageParser.multiplicativeExpression_return);


		    object PLUS44_tree=null;
		    object MINUS45_tree=null;

		    try 
		    {
		    	// Memo lookup under rule index 26.
		    	if ( (state.backtracking > 0) && AlreadyParsedRule(input, 26) ) 
    	    	{
    	    		return retval; 
    	    	}
		        // QueryLanguage.g:389:6: ( multiplicativeExpression ( ( PLUS ^| MINUS ^) multiplicativeExpression )* )
		        DebugEnterAlt(1);
		        // QueryLanguage.g:389:8: multiplicativeExpression ( ( PLUS ^| MINUS ^) multiplicativeExpression )*
		        {
		        	// The nil root holds the first multiplicative operand; PLUS and MINUS nodes
		        	// are lifted above it in turn.
		        	root_0 = (object)adaptor.Nil();
		        	
		        	DebugLocation(389, 8);
		        	// Operands come from multiplicativeExpression, so whatever that rule combines
		        	// binds tighter than plus and minus.
		        	PushFollow(Follow._multiplicativeExpression_in_additiveExpression2247);
		        	multiplicativeExpression43 = multiplicativeExpression();
		        	PopFollow();
		        	if (state.failed) return retval;
		        	if ( state.backtracking == 0 ) adaptor.AddChild(root_0, multiplicativeExpression43.Tree);
		        	DebugLocation(389, 31);
		        	// QueryLanguage.g:389:31: ( ( PLUS ^| MINUS ^) multiplicativeExpression )*
		        	try { DebugEnterSubRule(34);
		        	// Repeats while the next token is PLUS or MINUS; any other token ends the sum
		        	// and is left for the comparison layer.
		        	while (true)
		        	{
		        	    int alt34 = 2;
		        	    try { DebugEnterDecision(34, false);
		        	    
		        	    int LA34_0 = input.LA(1);
		        	    
		        	    if ( (LA34_0 == MINUS || LA34_0 == PLUS) )
		        	    {
		        	        alt34 = 1;
		        	    }
		        	    
		        	    
		        	    } finally { DebugExitDecision(34); }
		        	    if (alt34 != 1)
		        	        break;

		        	    DebugEnterAlt(1);
		        	    // QueryLanguage.g:389:33: ( PLUS ^| MINUS ^) multiplicativeExpression
		        	    {
		        	    	DebugLocation(389, 33);
		        	    	// QueryLanguage.g:389:33: ( PLUS ^| MINUS ^)
		        	    	int alt33 = 2;
		        	    	try { DebugEnterSubRule(33);
		        	    	try { DebugEnterDecision(33, false);
		        	    	
		        	    	int LA33_0 = input.LA(1);
		        	    	
		        	    	// PLUS selects the first alternative and MINUS the second; the loop
		        	    	// test above already limited the token to these two.
		        	    	if ( (LA33_0 == PLUS) )
		        	    	{
		        	    	    alt33 = 1;
		        	    	}
		        	    	else if ( (LA33_0 == MINUS) )
		        	    	{
		        	    	    alt33 = 2;
		        	    	}
		        	    	else 
		        	    	{
		        	    	    if (state.backtracking > 0) {state.failed = true; return retval;}
		        	    	    NoViableAltException nvae_d33s0 =
		        	    	        new NoViableAltException("", 38, 0, input);
		        	    	
		        	    	    DebugRecognitionException(nvae_d33s0);
		        	    	    throw nvae_d33s0;
		        	    	}
		        	    	} finally { DebugExitDecision(33); }
		        	    	switch (alt33) 
		        	    	{
		        	    	    case 1 :
		        	    	        DebugEnterAlt(1);
		        	    	        // QueryLanguage.g:389:35: PLUS ^
		        	    	        {
		        	    	        	DebugLocation(389, 35);
		        	    	        	PLUS44=(IToken)Match(input,PLUS,Follow._PLUS_in_additiveExpression2251); if (state.failed) return retval;
		        	    	        	if ( state.backtracking == 0 )
		        	    	        	{PLUS44_tree = (object)adaptor.Create(PLUS44);
		        	    	        		// Lifting each operator above the current root groups
		        	    	        		// terms to the left: "a - b + c" becomes PLUS(MINUS(a
		        	    	        		// b) c), so a subtraction followed by an addition
		        	    	        		// evaluates in the usual order.
		        	    	        		root_0 = (object)adaptor.BecomeRoot(PLUS44_tree, root_0);
		        	    	        	}

		        	    	        }
		        	    	        break;
		        	    	    case 2 :
		        	    	        DebugEnterAlt(2);
		        	    	        // QueryLanguage.g:389:43: MINUS ^
		        	    	        {
		        	    	        	DebugLocation(389, 43);
		        	    	        	MINUS45=(IToken)Match(input,MINUS,Follow._MINUS_in_additiveExpression2256); if (state.failed) return retval;
		        	    	        	if ( state.backtracking == 0 )
		        	    	        	{MINUS45_tree = (object)adaptor.Create(MINUS45);
		        	    	        		// MINUS is lifted the same way, so PLUS and MINUS
		        	    	        		// share one precedence level.
		        	    	        		root_0 = (object)adaptor.BecomeRoot(MINUS45_tree, root_0);
		        	    	        	}

		        	    	        }
		        	    	        break;
		        	    	
		        	    	}
		        	    	} finally { DebugExitSubRule(33); }

		        	    	DebugLocation(389, 53);
		        	    	PushFollow(Follow._multiplicativeExpression_in_additiveExpression2260);
		        	    	// Parses the right operand of the operator just matched.
		        	    	multiplicativeExpression46 = multiplicativeExpression();
		        	    	PopFollow();
		        	    	if (state.failed) return retval;
		        	    	// The operand becomes the second child of the newest PLUS or MINUS
		        	    	// node.
		        	    	if ( state.backtracking == 0 ) adaptor.AddChild(root_0, multiplicativeExpression46.Tree);

		        	    }
		        	}

		        	} finally { DebugExitSubRule(34); }


		        }
		        retval.Stop = input.LT(-1);

		        if ( state.backtracking == 0 )
		        {	DebugLocation(390, 1);
				// Finalizes the tree, collapsing a lone operand to its own tree, and records the
				// token span.
				retval.Tree = (object)adaptor.RulePostProcessing(root_0);
				adaptor.SetTokenBoundaries(retval.Tree, retval.Start, retval.Stop);}

		    }
		    
		        catch (RecognitionException re) 
		        {
		        	throw new AntlrSyntaxException(Properties.Resource.QueryLanguage_RecognitionException, re, input.ToString(), re.Line, re.Index, string.Format(Properties.Resource.QueryLanguage_RecognitionExceptionFriendly, 
						re.UnexpectedType != -1 ? QueryLanguageParser.tokenNames[re.UnexpectedType] : "unknown", 
						re.Token.Type != -1 ? QueryLanguageParser.tokenNames[re.Token.Type] : "unknown",
						re.Line, ((CommonToken) re.Token).StartIndex != -1 ? ((CommonToken) re.Token).StartIndex.ToString() : "unknown",
						((CommonToken) re.Token).StopIndex != -1 ? ((CommonToken) re.Token).StopIndex.ToString() : "unknown",
						re.Token.Text), BaseRecognizer.GetRuleInvocationStack(new System.Diagnostics.StackTrace(re)), re.Token.ToString());
		        }
		        finally 
		    	{
		            if ( state.backtracking > 0 ) 
		            {
		            	// Records the outcome under rule index 26 when backtracking, the same
		            	// index used for the lookup at entry.
		            	Memoize(input, 26, additiveExpression_StartIndex); 
		            }
		        }
		        
		    
		    DebugLocation(399, 0);
		    
		    	return retval;

		}

	}
}
