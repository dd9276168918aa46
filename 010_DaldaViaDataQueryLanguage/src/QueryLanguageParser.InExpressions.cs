/*
 * Parses the membership forms of the query language, `operand IN rhs` and `operand NOT IN rhs`,
 * and turns the matched tokens into AST nodes through the shared tree adaptor. inExpression and
 * notInExpression each ask a DFA (dfa58, dfa60) to choose one of four right-hand sides: a
 * parameter access, a set, a bracketed list of expressions, or a function call. The DFA is needed
 * because all four sides begin with the same atomicExpression prefix. notInExpression calls
 * notInLiteral to consume the two keywords NOT IN and get a single NOTIN node back. All three
 * rules share the parser's state: while state.backtracking is above zero they build no trees,
 * report failure through state.failed and memoize their outcome, and every RecognitionException
 * leaves them as an AntlrSyntaxException.
 */
namespace DaldaVia.Data.QueryLanguage
{
    using System;
using System.Diagnostics;
    using System.Linq;
    using Antlr.Runtime;
    using Antlr.Runtime.Tree;
    
    public partial class QueryLanguageParser : Parser
    {
        /// <summary>
        /// Recognises atomicExpression IN rhs. It returns a scope whose Tree is rooted at an IN
        /// node, with the left operand as first child and the right side as second child. Each of
        /// the four alternatives parses atomicExpression again from the beginning, because the
        /// alternative is chosen by lookahead before any token is consumed.
        /// </summary>
        [GrammarRule("inExpression")]
        private AstParserRuleReturnScope<object, IToken> inExpression() {
            AstParserRuleReturnScope<object, IToken> retval = new AstParserRuleReturnScope<object, IToken>();
            // Start is taken before anything is consumed, so SetTokenBoundaries at the end can
            // span every token of the rule.
            retval.Start = input.LT(1);
            // The entry index is the key under which the finally block memoizes this attempt, and
            // AlreadyParsedRule looks up the same key.
            int inExpression_StartIndex = input.Index;
            // root_0 stays null until an alternative assigns it. Alternative 1 grows it directly,
            // and alternatives 2 to 4 rebuild it in their rewrite blocks.
            object root_0 = null;

            Antlr.Runtime.IToken IN7 = null;
            Antlr.Runtime.IToken IN8 = null;
            Antlr.Runtime.IToken IN12 = null;
            Antlr.Runtime.IToken LEFTROUNDBR13 = null;
            Antlr.Runtime.IToken char_literal9 = null;
            Antlr.Runtime.IToken RIGHTROUNDBR16 = null;
            Antlr.Runtime.IToken IN18 = null;
            AstParserRuleReturnScope<object, IToken> atomicExpression5 = null;
            AstParserRuleReturnScope<object, IToken> parameterAccess6 = null;
            AstParserRuleReturnScope<object, IToken> atomicExpression7 = null;
            AstParserRuleReturnScope<object, IToken> set9 = null;
            AstParserRuleReturnScope<object, IToken> atomicExpression10 = null;
            AstParserRuleReturnScope<object, IToken> expression14 = null;
            AstParserRuleReturnScope<object, IToken> expression15 = null;
            AstParserRuleReturnScope<object, IToken> atomicExpression17 = null;
            AstParserRuleReturnScope<object, IToken> functionCall19 = null;

            // Only alternative 1 builds its tree without a rewrite, so only it needs a tree node
            // made from its own IN token.
            object IN7_tree=null;
            // The rewrite streams gather the tokens and subtrees matched by alternatives 2 to 4,
            // so the -> rewrites can rebuild them in a new shape. They are filled only when
            // backtracking is zero.
            RewriteRuleTokenStream stream_IN = new RewriteRuleTokenStream(adaptor,"token IN");
            RewriteRuleTokenStream stream_LEFTROUNDBR = new RewriteRuleTokenStream(adaptor,"token LEFTROUNDBR");
            RewriteRuleTokenStream stream_110 = new RewriteRuleTokenStream(adaptor,"token 110");
            RewriteRuleTokenStream stream_RIGHTROUNDBR = new RewriteRuleTokenStream(adaptor,"token RIGHTROUNDBR");
            RewriteRuleSubtreeStream stream_atomicExpression = new RewriteRuleSubtreeStream(adaptor,"rule atomicExpression");
            RewriteRuleSubtreeStream stream_set = new RewriteRuleSubtreeStream(adaptor,"rule set");
            RewriteRuleSubtreeStream stream_expression = new RewriteRuleSubtreeStream(adaptor,"rule expression");
            RewriteRuleSubtreeStream stream_functionCall = new RewriteRuleSubtreeStream(adaptor,"rule functionCall");
            try 
            {
            	// While speculating, a memo entry for rule 49 at this index lets the rule skip
            	// re-parsing. The runtime either moves the input past the earlier match or marks
            	// failure, and the empty retval is returned.
            	if ( (state.backtracking > 0) && AlreadyParsedRule(input, 49) ) 
            	{
            	    return retval; 
            	}
            	// DaldaVia.Data.QueryLanguage/QueryLanguageParserGrammar.g:3:1: ( atomicExpression IN parameterAccess -> ^( IN atomicExpression parameterAccess ) | atomicExpression IN set -> ^( IN atomicExpression set ) | atomicExpression IN LEFTROUNDBR expression ( ',' expression )* RIGHTROUNDBR -> ^( IN atomicExpression ^( INLITERALLIST ( expression )+ ) ) | atomicExpression IN functionCall -> ^( IN atomicExpression functionCall ) )
            	int alt26 = 4;
            	try 
            	{
            	    // The DFA looks ahead past the shared atomicExpression IN prefix to tell the
            	    // four alternatives apart. It returns the alternative number and consumes no
            	    // tokens.
            	    alt26 = dfa58.Predict(input);
            	}
            	catch (NoViableAltException) 
            	{
            		// NoViableAltException is itself a RecognitionException, so the rethrow is
            		// caught by the outer catch and wrapped like any other syntax error.
            		throw;
            	}
            	switch (alt26) 
            	{
            	    case 1 : 
            	        // DaldaVia.Data.QueryLanguage/QueryLanguageParserGrammar.g:3:7: atomicExpression IN parameterAccess
            	        {
            	        	// Alternative 1 builds its tree without a rewrite. A nil root first
            	        	// collects the operand, and then IN is promoted over it.
            	        	root_0 = (object)adaptor.Nil();

            	        	// PushFollow records which tokens may follow this call, for the
            	        	// runtime's error handling. PopFollow removes that record as soon as
            	        	// the sub-rule returns.
            	        	PushFollow(Follow._atomicExpression_in_inExpression3645);
            	        	atomicExpression5 = atomicExpression();
            	        	PopFollow();
            	        	// A sub-rule that fails while backtracking sets state.failed instead
            	        	// of throwing, so every step checks the flag and unwinds at once.
            	        	if (state.failed) return retval;
            	        	// Trees are built only when not speculating, because results from a
            	        	// backtracking attempt are thrown away.
            	        	if ( state.backtracking == 0 ) 
            	        	adaptor.AddChild(root_0, atomicExpression5.Tree);
            	        	// Match consumes the next token only if it is IN. Otherwise it sets
            	        	// state.failed when backtracking, or throws a RecognitionException
            	        	// that the outer catch wraps.
            	        	IN7=(Antlr.Runtime.IToken)Match(input,IN,Follow._IN_in_inExpression3647); if (state.failed) return retval;
            	        	if ( state.backtracking == 0 ) {
            	        	IN7_tree = (object)adaptor.Create(IN7);
            	        	// BecomeRoot makes the IN node the parent of whatever root_0 holds.
            	        	// For a left operand a, the tree is now ^(IN a), and the AddChild
            	        	// after parameterAccess completes it as ^(IN a parameterAccess).
            	        	root_0 = (object)adaptor.BecomeRoot(IN7_tree, root_0);
            	        	}
            	        	PushFollow(Follow._parameterAccess_in_inExpression3650);
            	        	parameterAccess6 = parameterAccess();
            	        	PopFollow();
            	        	if (state.failed) return retval;
            	        	if ( state.backtracking == 0 ) 
            	        	adaptor.AddChild(root_0, parameterAccess6.Tree);

            	        	}
            	        	break;
            	    case 2 : 
            	        // DaldaVia.Data.QueryLanguage/QueryLanguageParserGrammar.g:4:4: atomicExpression IN set
            	        {
            	        	// Alternatives 2 to 4 place each matched piece in a rewrite stream
            	        	// instead of a tree, and their AST REWRITE block then assembles the
            	        	// final shape from those streams.
            	        	PushFollow(Follow._atomicExpression_in_inExpression3656);
            	        	atomicExpression7 = atomicExpression();
            	        	PopFollow();
            	        	if (state.failed) return retval;
            	        	if ( state.backtracking == 0 ) stream_atomicExpression.Add(atomicExpression7.Tree);
            	        	IN8=(Antlr.Runtime.IToken)Match(input,IN,Follow._IN_in_inExpression3658); if (state.failed) return retval; 
            	        	// The IN token is saved so that the rewrite can turn it into the root
            	        	// node instead of making a new one.
            	        	if ( state.backtracking == 0 ) stream_IN.Add(IN8);

            	        	// The set sub-rule parses the right-hand side, and its tree is queued
            	        	// in stream_set for the rewrite.
            	        	PushFollow(Follow._set_in_inExpression3660);
            	        	set9 = set();
            	        	PopFollow();
            	        	if (state.failed) return retval;
            	        	if ( state.backtracking == 0 ) stream_set.Add(set9.Tree);


            	        	// AST REWRITE
            	        	// elements:          atomicExpression, set, IN
            	        	if ( state.backtracking == 0 ) {
            	        	// The partial tree is stored in retval first. root_0 is then reset to
            	        	// nil, so the rewrite starts from an empty list.
            	        	retval.Tree = root_0;
            	        	RewriteRuleSubtreeStream stream_retval = new RewriteRuleSubtreeStream(adaptor, "rule retval", retval!=null ? retval.Tree : null);

            	        	root_0 = (object)adaptor.Nil();
            	        	// 5:7: -> ^( IN atomicExpression set )
            	        	{
            	        	    // DaldaVia.Data.QueryLanguage/QueryLanguageParserGrammar.g:5:10: ^( IN atomicExpression set )
            	        	    {
            	        	    object root_1 = (object)adaptor.Nil();
            	        	    // Promoting the node built from the saved IN token over a nil
            	        	    // root_1 makes that node the root of the new subtree.
            	        	    root_1 = (object)adaptor.BecomeRoot(stream_IN.NextNode(), root_1);

            	        	    // NextTree hands back the whole atomicExpression subtree, which
            	        	    // becomes the first child of IN.
            	        	    adaptor.AddChild(root_1, stream_atomicExpression.NextTree());
            	        	    object root_2 = (object)adaptor.Nil();
            	        	    // The node taken from stream_set is made the root of root_2, which
            	        	    // is then attached as IN's second child, giving ^(IN
            	        	    // atomicExpression set).
            	        	    root_2 = (object)adaptor.BecomeRoot(stream_set.NextNode(), root_2);

            	        	    adaptor.AddChild(root_1, root_2);

            	        	    // The finished IN subtree becomes the only child of nil root_0.
            	        	    // RulePostProcessing at the end of the rule removes that nil
            	        	    // wrapper.
            	        	    adaptor.AddChild(root_0, root_1);
            	        	    }

            	        	}

            	        	retval.Tree = root_0;}
            	        	}
            	        	break;
            	    case 3 : 
            	        // DaldaVia.Data.QueryLanguage/QueryLanguageParserGrammar.g:6:4: atomicExpression IN LEFTROUNDBR expression ( ',' expression )* RIGHTROUNDBR
            	        {
            	        	// Alternative 3 handles a bracketed list written inline after IN, such
            	        	// as `x IN (1, 2, 3)`.
            	        	PushFollow(Follow._atomicExpression_in_inExpression3700);
            	        	atomicExpression10 = atomicExpression();
            	        	PopFollow();
            	        	if (state.failed) return retval;
            	        	if ( state.backtracking == 0 ) stream_atomicExpression.Add(atomicExpression10.Tree);
            	        	IN12=(Antlr.Runtime.IToken)Match(input,IN,Follow._IN_in_inExpression3702); if (state.failed) return retval; 
            	        	if ( state.backtracking == 0 ) stream_IN.Add(IN12);

            	        	// The list must open with LEFTROUNDBR, and the first expression after
            	        	// it is required. So `x IN ()` fails when expression is called.
            	        	LEFTROUNDBR13=(Antlr.Runtime.IToken)Match(input,LEFTROUNDBR,Follow._LEFTROUNDBR_in_inExpression3704); if (state.failed) return retval; 
            	        	if ( state.backtracking == 0 ) stream_LEFTROUNDBR.Add(LEFTROUNDBR13);

            	        	PushFollow(Follow._expression_in_inExpression3706);
            	        	// The first element's tree is queued in stream_expression. The repeat
            	        	// below appends each later element to the same stream.
            	        	expression14 = expression();
            	        	PopFollow();
            	        	if (state.failed) return retval;
            	        	if ( state.backtracking == 0 ) stream_expression.Add(expression14.Tree);
            	        	// DaldaVia.Data.QueryLanguage/QueryLanguageParserGrammar.g:6:47: ( ',' expression )*
            	        	do 
            	        	{
            	        	    // alt24 defaults to 2, which ends the repeat. It becomes 1 only
            	        	    // when the next token has type 110, the separator that is matched
            	        	    // before each further expression.
            	        	    int alt24 = 2;
            	        	    try 
            	        	    {
            	        	        // LA(1) reads the type of the next token without consuming it,
            	        	        // so leaving the loop leaves that token in place for the
            	        	        // RIGHTROUNDBR match.
            	        	        int LA24_0 = input.LA(1);

            	        	        if ( (LA24_0 == 110) )
            	        	        {
            	        	            alt24 = 1;
            	        	        }


            	        	    }
            	        	    finally 
            	        		{
            	        			// Do nothing
            	        		}
            	        	    // Any token other than type 110 ends the repeat, and RIGHTROUNDBR
            	        	    // must come next. For example, `x IN (1, 2` fails at that match.
            	        	    if (alt24 != 1) break;

            	        	    // DaldaVia.Data.QueryLanguage/QueryLanguageParserGrammar.g:6:48: ',' expression
            	        	    char_literal9=(Antlr.Runtime.IToken)Match(input,110,Follow._110_in_inExpression3710); if (state.failed) return retval; 
            	        	    if ( state.backtracking == 0 ) stream_110.Add(char_literal9);

            	        	    // Every further expression is appended in source order. After `x
            	        	    // IN (1, 2, 3)` the stream holds three trees.
            	        	    PushFollow(Follow._expression_in_inExpression3712);
            	        	    expression15 = expression();
            	        	    PopFollow();
            	        	    if (state.failed) return retval;
            	        	    if ( state.backtracking == 0 ) stream_expression.Add(expression15.Tree);
            	        	} while (true);

            	        	// The closing bracket must come straight after the last expression.
            	        	RIGHTROUNDBR16=(Antlr.Runtime.IToken)Match(input,RIGHTROUNDBR,Follow._RIGHTROUNDBR_in_inExpression3717); if (state.failed) return retval; 
            	        	if ( state.backtracking == 0 ) stream_RIGHTROUNDBR.Add(RIGHTROUNDBR16);


            	        	// AST REWRITE
            	        	// elements:          atomicExpression, IN, expression
            	        	if ( state.backtracking == 0 ) {
            	        	// As in alternative 2, the partial tree is saved and root_0 is cleared
            	        	// before the rewrite builds the new shape.
            	        	retval.Tree = root_0;
            	        	RewriteRuleSubtreeStream stream_retval = new RewriteRuleSubtreeStream(adaptor, "rule retval", retval!=null ? retval.Tree : null);

            	        	root_0 = (object)adaptor.Nil();
            	        	// 7:7: -> ^( IN atomicExpression ^( INLITERALLIST ( expression )+ ) )
            	        	{
            	        	    // DaldaVia.Data.QueryLanguage/QueryLanguageParserGrammar.g:7:10: ^( IN atomicExpression ^( INLITERALLIST ( expression )+ ) )
            	        	    {
            	        	    object root_1 = (object)adaptor.Nil();
            	        	    // The saved IN token again becomes the root node. The left operand
            	        	    // and the list subtree hang beneath it.
            	        	    root_1 = (object)adaptor.BecomeRoot(stream_IN.NextNode(), root_1);

            	        	    // The left operand is IN's first child, taken as a whole subtree.
            	        	    adaptor.AddChild(root_1, stream_atomicExpression.NextTree());
            	        	    // DaldaVia.Data.QueryLanguage/QueryLanguageParserGrammar.g:7:32: ^( INLITERALLIST ( expression )+ )
            	        	    {
            	        	    object root_2 = (object)adaptor.Nil();
            	        	    // INLITERALLIST is an imaginary token. adaptor.Create makes a node
            	        	    // for it, with its own name as text, because no input token stands
            	        	    // behind it.
            	        	    root_2 = (object)adaptor.BecomeRoot((object)adaptor.Create(INLITERALLIST, "INLITERALLIST"), root_2);

            	        	    // The ( expression )+ rewrite needs at least one element and
            	        	    // throws RewriteEarlyExitException if there is none. The required
            	        	    // first expression means the stream always holds one when not
            	        	    // backtracking.
            	        	    if ( !(stream_expression.HasNext) ) {
            	        	        throw new RewriteEarlyExitException();
            	        	    }
            	        	    // Every queued expression is drained in order, so `x IN (1, 2, 3)`
            	        	    // yields ^(IN x ^(INLITERALLIST 1 2 3)).
            	        	    while ( stream_expression.HasNext ) {
            	        	        adaptor.AddChild(root_2, stream_expression.NextTree());

            	        	    }
            	        	    // Reset moves the stream's cursor back to its first element, so
            	        	    // that its contents could be read again.
            	        	    stream_expression.Reset();

            	        	    // The list subtree is attached as IN's second child, after the
            	        	    // left operand.
            	        	    adaptor.AddChild(root_1, root_2);
            	        	    }

            	        	    // As in the other rewrites, the finished subtree sits under nil
            	        	    // root_0 until RulePostProcessing unwraps it.
            	        	    adaptor.AddChild(root_0, root_1);
            	        	    }

            	        	}

            	        	retval.Tree = root_0;}
            	        	}
            	        	break;
            	    case 4 : 
            	        // DaldaVia.Data.QueryLanguage/QueryLanguageParserGrammar.g:8:4: atomicExpression IN functionCall
            	        {
            	        	// Alternative 4 takes a function call as the right-hand side, after
            	        	// the same operand and IN prefix.
            	        	PushFollow(Follow._atomicExpression_in_inExpression3746);
            	        	atomicExpression17 = atomicExpression();
            	        	PopFollow();
            	        	if (state.failed) return retval;
            	        	if ( state.backtracking == 0 ) stream_atomicExpression.Add(atomicExpression17.Tree);
            	        	IN18=(Antlr.Runtime.IToken)Match(input,IN,Follow._IN_in_inExpression3748); if (state.failed) return retval; 
            	        	if ( state.backtracking == 0 ) stream_IN.Add(IN18);

            	        	PushFollow(Follow._functionCall_in_inExpression3750);
            	        	// The functionCall tree is queued so that the rewrite can place it
            	        	// second under IN.
            	        	functionCall19 = functionCall();
            	        	PopFollow();
            	        	if (state.failed) return retval;
            	        	if ( state.backtracking == 0 ) stream_functionCall.Add(functionCall19.Tree);


            	        	// AST REWRITE
            	        	// elements:          functionCall, IN, atomicExpression
            	        	if ( state.backtracking == 0 ) {
            	        	// The partial tree is saved and root_0 is cleared, matching the other
            	        	// rewrite alternatives.
            	        	retval.Tree = root_0;
            	        	RewriteRuleSubtreeStream stream_retval = new RewriteRuleSubtreeStream(adaptor, "rule retval", retval!=null ? retval.Tree : null);

            	        	root_0 = (object)adaptor.Nil();
            	        	// 9:7: -> ^( IN atomicExpression functionCall )
            	        	{
            	        	    // DaldaVia.Data.QueryLanguage/QueryLanguageParserGrammar.g:9:10: ^( IN atomicExpression functionCall )
            	        	    {
            	        	    object root_1 = (object)adaptor.Nil();
            	        	    // The saved IN token is made the root once more.
            	        	    root_1 = (object)adaptor.BecomeRoot(stream_IN.NextNode(), root_1);

            	        	    adaptor.AddChild(root_1, stream_atomicExpression.NextTree());
            	        	    object root_2 = (object)adaptor.Nil();
            	        	    // The node taken from stream_functionCall is made the root of
            	        	    // root_2 and attached as IN's second child, giving ^(IN
            	        	    // atomicExpression functionCall).
            	        	    root_2 = (object)adaptor.BecomeRoot(stream_functionCall.NextNode(), root_2);

            	        	    adaptor.AddChild(root_1, root_2);

            	        	    adaptor.AddChild(root_0, root_1);
            	        	    }

            	        	}

            	        	retval.Tree = root_0;}
            	        	}
            	        	break;

            	}
            	// LT(-1) is the last token consumed. It is read after the chosen alternative
            	// finishes, so it marks the rule's end.
            	retval.Stop = input.LT(-1);

            	if ( state.backtracking == 0 )
            	{
            		// RulePostProcessing collapses a nil root with a single child into that child.
            		// Callers therefore get the IN node itself rather than the nil wrapper.
            		retval.Tree = (object)adaptor.RulePostProcessing(root_0);
            		// The token boundaries tie the finished tree to the range of tokens from Start
            		// to Stop.
            		adaptor.SetTokenBoundaries(retval.Tree, retval.Start, retval.Stop);
            	}
            }

            catch (RecognitionException ex)
            {

            	// Every recognition error in this rule, including one from the DFA, leaves it as
            	// an AntlrSyntaxException, so no recovery is tried and parsing stops here. The
            	// friendly message is filled with the names of the unexpected and actual token
            	// types, the line, and the token's start and stop character indexes, with
            	// "unknown" in place of any -1. The rule invocation stack is rebuilt from the
            	// exception's stack trace.
            	throw new AntlrSyntaxException(
            	                               DaldaVia.Data.QueryLanguage.Properties.Resource.QueryLanguage_RecognitionException,
            	                               ex,
            	                               input.ToString(),
            	                               ex.Line,
            	                               ex.Index,
            	                               String.Format(DaldaVia.Data.QueryLanguage.Properties.Resource.QueryLanguage_RecognitionExceptionFriendly,
            	                               ex.UnexpectedType != -1 ? tokenNames[ex.UnexpectedType] : "unknown",
            	                               ex.Token.Type != -1 ? tokenNames[ex.Token.Type] : "unknown",
            	                               ex.Line,
            	                               ((CommonToken)ex.Token).StartIndex != -1 ? ((CommonToken)ex.Token).StartIndex.ToString() : "unknown",
            	                               ((CommonToken)ex.Token).StopIndex != -1 ? ((CommonToken)ex.Token).StopIndex.ToString() : "unknown",
            	                               ex.Token.Text),
            	                               BaseRecognizer.GetRuleInvocationStack(new System.Diagnostics.StackTrace(ex)),
            	                               ex.Token.ToString());
            }
            finally 
            {
            	// Memoize sits in the finally block so that early returns also reach it. While
            	// speculating, it records the outcome for rule 49 at the entry index, the key that
            	// AlreadyParsedRule checks on the next attempt.
            	if (state.backtracking > 0) 
            	{
            	    Memoize(input, 49, inExpression_StartIndex); 
            	}
            }
            return retval;
        }

        // $ANTLR end "inExpression"

        // $ANTLR start "notInExpression"
        // DaldaVia.Data.QueryLanguage/QueryLanguageParserGrammar.g:11:1: notInExpression : ( atomicExpression notInLiteral parameterAccess -> ^( notInLiteral atomicExpression parameterAccess ) | atomicExpression notInLiteral set -> ^( NOTIN atomicExpression set ) | atomicExpression notInLiteral LEFTROUNDBR expression ( ',' expression )* RIGHTROUNDBR -> ^( NOTIN atomicExpression ^( INLITERALLIST ( expression )+ ) ) | atomicExpression notInLiteral functionCall -> ^( NOTIN atomicExpression functionCall ) );
        [GrammarRule("notInExpression")]
        private AstParserRuleReturnScope<object, IToken> notInExpression() {
            // Recognises atomicExpression NOT IN rhs with the same four right-hand sides as
            // inExpression, but notInLiteral consumes the keywords here. The result is rooted at a
            // NOTIN node whose children are the left operand and the right side.
            AstParserRuleReturnScope<object, IToken> retval = new AstParserRuleReturnScope<object, IToken>();
            retval.Start = input.LT(1);
            // The entry index keys this rule's memo entry under rule 50. The check below and the
            // finally block both use it.
            int notInExpression_StartIndex = input.Index;
            object root_0 = null;

            Antlr.Runtime.IToken LEFTROUNDBR28 = null;
            Antlr.Runtime.IToken char_literal25 = null;
            Antlr.Runtime.IToken RIGHTROUNDBR31 = null;
            AstParserRuleReturnScope<object, IToken> atomicExpression20 = null;
            AstParserRuleReturnScope<object, IToken> notInLiteral21 = null;
            AstParserRuleReturnScope<object, IToken> parameterAccess22 = null;
            AstParserRuleReturnScope<object, IToken> atomicExpression23 = null;
            AstParserRuleReturnScope<object, IToken> notInLiteral24 = null;
            AstParserRuleReturnScope<object, IToken> set25 = null;
            AstParserRuleReturnScope<object, IToken> atomicExpression26 = null;
            AstParserRuleReturnScope<object, IToken> notInLiteral27 = null;
            AstParserRuleReturnScope<object, IToken> expression29 = null;
            AstParserRuleReturnScope<object, IToken> expression30 = null;
            AstParserRuleReturnScope<object, IToken> atomicExpression32 = null;
            AstParserRuleReturnScope<object, IToken> notInLiteral33 = null;
            AstParserRuleReturnScope<object, IToken> functionCall34 = null;

            // These streams gather matched pieces for the rewrite alternatives 2 to 4. They are
            // filled only when backtracking is zero.
            RewriteRuleTokenStream stream_LEFTROUNDBR = new RewriteRuleTokenStream(adaptor,"token LEFTROUNDBR");
            RewriteRuleTokenStream stream_110 = new RewriteRuleTokenStream(adaptor,"token 110");
            RewriteRuleTokenStream stream_RIGHTROUNDBR = new RewriteRuleTokenStream(adaptor,"token RIGHTROUNDBR");
            RewriteRuleSubtreeStream stream_atomicExpression = new RewriteRuleSubtreeStream(adaptor,"rule atomicExpression");
            RewriteRuleSubtreeStream stream_notInLiteral = new RewriteRuleSubtreeStream(adaptor,"rule notInLiteral");
            RewriteRuleSubtreeStream stream_set = new RewriteRuleSubtreeStream(adaptor,"rule set");
            RewriteRuleSubtreeStream stream_expression = new RewriteRuleSubtreeStream(adaptor,"rule expression");
            RewriteRuleSubtreeStream stream_functionCall = new RewriteRuleSubtreeStream(adaptor,"rule functionCall");
            try 
            {
            	// While backtracking, a memo entry for rule 50 at this index skips the re-parse
            	// and returns at once.
            	if ( (state.backtracking > 0) && AlreadyParsedRule(input, 50) ) 
            	{
            	    return retval; 
            	}
            	// DaldaVia.Data.QueryLanguage/QueryLanguageParserGrammar.g:12:3: ( atomicExpression notInLiteral parameterAccess -> ^( notInLiteral atomicExpression parameterAccess ) | atomicExpression notInLiteral set -> ^( NOTIN atomicExpression set ) | atomicExpression notInLiteral LEFTROUNDBR expression ( ',' expression )* RIGHTROUNDBR -> ^( NOTIN atomicExpression ^( INLITERALLIST ( expression )+ ) ) | atomicExpression notInLiteral functionCall -> ^( NOTIN atomicExpression functionCall ) )
            	int alt28 = 4;
            	try 
            	{
            	    // dfa60 looks past the shared atomicExpression NOT IN prefix to choose among
            	    // the four alternatives, and it consumes no tokens.
            	    alt28 = dfa60.Predict(input);
            	}
            	catch (NoViableAltException) 
            	{
            		// The rethrown exception is a RecognitionException, so the outer catch wraps
            		// it as an AntlrSyntaxException.
            		throw;
            	}
            	switch (alt28) 
            	{
            	    case 1 : 
            	        // DaldaVia.Data.QueryLanguage/QueryLanguageParserGrammar.g:12:7: atomicExpression notInLiteral parameterAccess
            	        {
            	        	// Alternative 1 grows its tree directly, like alternative 1 of
            	        	// inExpression, but the root comes from the notInLiteral subtree
            	        	// instead of a token.
            	        	root_0 = (object)adaptor.Nil();

            	        	PushFollow(Follow._atomicExpression_in_notInExpression3794);
            	        	atomicExpression20 = atomicExpression();
            	        	PopFollow();
            	        	if (state.failed) return retval;
            	        	if ( state.backtracking == 0 ) 
            	        	adaptor.AddChild(root_0, atomicExpression20.Tree);
            	        	PushFollow(Follow._notInLiteral_in_notInExpression3796);
            	        	// notInLiteral consumes NOT and IN and returns a tree that its own
            	        	// post-processing has reduced to a single NOTIN node.
            	        	notInLiteral21 = notInLiteral();
            	        	PopFollow();
            	        	if (state.failed) return retval;
            	        	if ( state.backtracking == 0 ) {
            	        	// That NOTIN node is promoted over the left operand. Once
            	        	// parameterAccess is added, the tree is ^(NOTIN operand
            	        	// parameterAccess), the same shape the rewrite alternatives build.
            	        	root_0 = (object)adaptor.BecomeRoot(notInLiteral21.Tree, root_0);
            	        	}
            	        	PushFollow(Follow._parameterAccess_in_notInExpression3799);
            	        	parameterAccess22 = parameterAccess();
            	        	PopFollow();
            	        	if (state.failed) return retval;
            	        	if ( state.backtracking == 0 ) 
            	        	adaptor.AddChild(root_0, parameterAccess22.Tree);

            	        	}
            	        	break;
            	    case 2 : 
            	        // DaldaVia.Data.QueryLanguage/QueryLanguageParserGrammar.g:13:7: atomicExpression notInLiteral set
            	        {
            	        	// Alternative 2 queues the operand, the NOT IN tree and the set in
            	        	// rewrite streams, and its rewrite then assembles the result.
            	        	PushFollow(Follow._atomicExpression_in_notInExpression3805);
            	        	atomicExpression23 = atomicExpression();
            	        	PopFollow();
            	        	if (state.failed) return retval;
            	        	if ( state.backtracking == 0 ) stream_atomicExpression.Add(atomicExpression23.Tree);
            	        	PushFollow(Follow._notInLiteral_in_notInExpression3807);
            	        	notInLiteral24 = notInLiteral();
            	        	PopFollow();
            	        	if (state.failed) return retval;
            	        	if ( state.backtracking == 0 ) stream_notInLiteral.Add(notInLiteral24.Tree);
            	        	PushFollow(Follow._set_in_notInExpression3809);
            	        	// The set sub-rule parses the right-hand side, and its tree goes to
            	        	// stream_set.
            	        	set25 = set();
            	        	PopFollow();
            	        	if (state.failed) return retval;
            	        	if ( state.backtracking == 0 ) stream_set.Add(set25.Tree);


            	        	// AST REWRITE
            	        	// elements:          set, atomicExpression
            	        	if ( state.backtracking == 0 ) {
            	        	// The partial tree is saved and root_0 is reset to nil, so the rewrite
            	        	// builds from an empty list.
            	        	retval.Tree = root_0;
            	        	RewriteRuleSubtreeStream stream_retval = new RewriteRuleSubtreeStream(adaptor, "rule retval", retval!=null ? retval.Tree : null);

            	        	root_0 = (object)adaptor.Nil();
            	        	// 15:7: -> ^( NOTIN atomicExpression set )
            	        	{
            	        	    // DaldaVia.Data.QueryLanguage/QueryLanguageParserGrammar.g:15:11: ^( NOTIN atomicExpression set )
            	        	    {
            	        	    object root_1 = (object)adaptor.Nil();
            	        	    // The root here is a fresh NOTIN node made by adaptor.Create, with
            	        	    // its name as text, rather than a node taken from the input.
            	        	    root_1 = (object)adaptor.BecomeRoot((object)adaptor.Create(NOTIN, "NOTIN"), root_1);

            	        	    // The left operand subtree becomes NOTIN's first child.
            	        	    adaptor.AddChild(root_1, stream_atomicExpression.NextTree());
            	        	    object root_2 = (object)adaptor.Nil();
            	        	    // The set node becomes the root of root_2, which is attached as
            	        	    // the second child, giving ^(NOTIN atomicExpression set).
            	        	    root_2 = (object)adaptor.BecomeRoot(stream_set.NextNode(), root_2);

            	        	    adaptor.AddChild(root_1, root_2);

            	        	    // The NOTIN subtree is the only child of nil root_0 until
            	        	    // post-processing unwraps it.
            	        	    adaptor.AddChild(root_0, root_1);
            	        	    }

            	        	}

            	        	retval.Tree = root_0;}
            	        	}
            	        	break;
            	    case 3 : 
            	        // DaldaVia.Data.QueryLanguage/QueryLanguageParserGrammar.g:16:4: atomicExpression notInLiteral LEFTROUNDBR expression ( ',' expression )* RIGHTROUNDBR
            	        {
            	        	// Alternative 3 handles an inline list such as `x NOT IN (1, 2)`.
            	        	PushFollow(Follow._atomicExpression_in_notInExpression3847);
            	        	atomicExpression26 = atomicExpression();
            	        	PopFollow();
            	        	if (state.failed) return retval;
            	        	if ( state.backtracking == 0 ) stream_atomicExpression.Add(atomicExpression26.Tree);
            	        	PushFollow(Follow._notInLiteral_in_notInExpression3849);
            	        	notInLiteral27 = notInLiteral();
            	        	PopFollow();
            	        	if (state.failed) return retval;
            	        	if ( state.backtracking == 0 ) stream_notInLiteral.Add(notInLiteral27.Tree);
            	        	// After the two keywords, the list must open with LEFTROUNDBR.
            	        	LEFTROUNDBR28=(Antlr.Runtime.IToken)Match(input,LEFTROUNDBR,Follow._LEFTROUNDBR_in_notInExpression3851); if (state.failed) return retval; 
            	        	if ( state.backtracking == 0 ) stream_LEFTROUNDBR.Add(LEFTROUNDBR28);

            	        	PushFollow(Follow._expression_in_notInExpression3853);
            	        	// The first list element is required, so `x NOT IN ()` fails here.
            	        	expression29 = expression();
            	        	PopFollow();
            	        	if (state.failed) return retval;
            	        	if ( state.backtracking == 0 ) stream_expression.Add(expression29.Tree);
            	        	// DaldaVia.Data.QueryLanguage/QueryLanguageParserGrammar.g:16:55: ( ',' expression )*
            	        	do 
            	        	{
            	        	    // alt27 starts at 2, which stops the loop, and becomes 1 only when
            	        	    // the next token has type 110, the same separator test as in
            	        	    // inExpression.
            	        	    int alt27 = 2;
            	        	    try 
            	        	    {
            	        	        // LA(1) peeks at the next token's type without consuming it.
            	        	        int LA27_0 = input.LA(1);

            	        	        if ( (LA27_0 == 110) )
            	        	        {
            	        	            alt27 = 1;
            	        	        }


            	        	    }
            	        	    finally 
            	        		{
            	        			// Do nothing
            	        		}
            	        	    // Any token other than type 110 ends the repeat, and RIGHTROUNDBR
            	        	    // must follow.
            	        	    if (alt27 != 1) break;

            	        	    // DaldaVia.Data.QueryLanguage/QueryLanguageParserGrammar.g:16:56: ',' expression
            	        	    char_literal25=(Antlr.Runtime.IToken)Match(input,110,Follow._110_in_notInExpression3857); if (state.failed) return retval; 
            	        	    if ( state.backtracking == 0 ) stream_110.Add(char_literal25);

            	        	    // Each further expression is appended to stream_expression in
            	        	    // source order.
            	        	    PushFollow(Follow._expression_in_notInExpression3859);
            	        	    expression30 = expression();
            	        	    PopFollow();
            	        	    if (state.failed) return retval;
            	        	    if ( state.backtracking == 0 ) stream_expression.Add(expression30.Tree);
            	        	} while (true);

            	        	// The closing bracket must come straight after the last element.
            	        	RIGHTROUNDBR31=(Antlr.Runtime.IToken)Match(input,RIGHTROUNDBR,Follow._RIGHTROUNDBR_in_notInExpression3864); if (state.failed) return retval; 
            	        	if ( state.backtracking == 0 ) stream_RIGHTROUNDBR.Add(RIGHTROUNDBR31);


            	        	// AST REWRITE
            	        	// elements:          atomicExpression, expression
            	        	if ( state.backtracking == 0 ) {
            	        	// The partial tree is saved and root_0 is cleared before the rewrite.
            	        	retval.Tree = root_0;
            	        	RewriteRuleSubtreeStream stream_retval = new RewriteRuleSubtreeStream(adaptor, "rule retval", retval!=null ? retval.Tree : null);

            	        	root_0 = (object)adaptor.Nil();
            	        	// 17:7: -> ^( NOTIN atomicExpression ^( INLITERALLIST ( expression )+ ) )
            	        	{
            	        	    // DaldaVia.Data.QueryLanguage/QueryLanguageParserGrammar.g:17:11: ^( NOTIN atomicExpression ^( INLITERALLIST ( expression )+ ) )
            	        	    {
            	        	    object root_1 = (object)adaptor.Nil();
            	        	    // A new NOTIN node is created as root, as in alternative 2.
            	        	    root_1 = (object)adaptor.BecomeRoot((object)adaptor.Create(NOTIN, "NOTIN"), root_1);

            	        	    adaptor.AddChild(root_1, stream_atomicExpression.NextTree());
            	        	    // DaldaVia.Data.QueryLanguage/QueryLanguageParserGrammar.g:17:34: ^( INLITERALLIST ( expression )+ )
            	        	    {
            	        	    object root_2 = (object)adaptor.Nil();
            	        	    // The list subtree has the same INLITERALLIST shape as in
            	        	    // inExpression, so only the root tells the two forms apart.
            	        	    root_2 = (object)adaptor.BecomeRoot((object)adaptor.Create(INLITERALLIST, "INLITERALLIST"), root_2);

            	        	    // At least one expression is required by the + rewrite. The
            	        	    // mandatory first element makes sure the stream is never empty
            	        	    // outside backtracking.
            	        	    if ( !(stream_expression.HasNext) ) {
            	        	        throw new RewriteEarlyExitException();
            	        	    }
            	        	    // Every queued element is added in order, so `x NOT IN (1, 2)`
            	        	    // yields ^(NOTIN x ^(INLITERALLIST 1 2)).
            	        	    while ( stream_expression.HasNext ) {
            	        	        adaptor.AddChild(root_2, stream_expression.NextTree());

            	        	    }
            	        	    // Reset moves the expression stream's cursor back to its first
            	        	    // element.
            	        	    stream_expression.Reset();

            	        	    adaptor.AddChild(root_1, root_2);
            	        	    }

            	        	    // The finished NOTIN subtree is the only child of nil root_0.
            	        	    adaptor.AddChild(root_0, root_1);
            	        	    }

            	        	}

            	        	retval.Tree = root_0;}
            	        	}
            	        	break;
            	    case 4 : 
            	        // DaldaVia.Data.QueryLanguage/QueryLanguageParserGrammar.g:18:4: atomicExpression notInLiteral functionCall
            	        {
            	        	// Alternative 4 takes a function call as the right-hand side.
            	        	PushFollow(Follow._atomicExpression_in_notInExpression3891);
            	        	atomicExpression32 = atomicExpression();
            	        	PopFollow();
            	        	if (state.failed) return retval;
            	        	if ( state.backtracking == 0 ) stream_atomicExpression.Add(atomicExpression32.Tree);
            	        	PushFollow(Follow._notInLiteral_in_notInExpression3893);
            	        	notInLiteral33 = notInLiteral();
            	        	PopFollow();
            	        	if (state.failed) return retval;
            	        	if ( state.backtracking == 0 ) stream_notInLiteral.Add(notInLiteral33.Tree);
            	        	PushFollow(Follow._functionCall_in_notInExpression3895);
            	        	// The functionCall tree is queued for the rewrite.
            	        	functionCall34 = functionCall();
            	        	PopFollow();
            	        	if (state.failed) return retval;
            	        	if ( state.backtracking == 0 ) stream_functionCall.Add(functionCall34.Tree);


            	        	// AST REWRITE
            	        	// elements:          atomicExpression, functionCall
            	        	if ( state.backtracking == 0 ) {
            	        	// The partial tree is saved and root_0 is cleared before rebuilding.
            	        	retval.Tree = root_0;
            	        	RewriteRuleSubtreeStream stream_retval = new RewriteRuleSubtreeStream(adaptor, "rule retval", retval!=null ? retval.Tree : null);

            	        	root_0 = (object)adaptor.Nil();
            	        	// 19:7: -> ^( NOTIN atomicExpression functionCall )
            	        	{
            	        	    // DaldaVia.Data.QueryLanguage/QueryLanguageParserGrammar.g:19:11: ^( NOTIN atomicExpression functionCall )
            	        	    {
            	        	    object root_1 = (object)adaptor.Nil();
            	        	    // A fresh NOTIN node becomes the root.
            	        	    root_1 = (object)adaptor.BecomeRoot((object)adaptor.Create(NOTIN, "NOTIN"), root_1);

            	        	    adaptor.AddChild(root_1, stream_atomicExpression.NextTree());
            	        	    object root_2 = (object)adaptor.Nil();
            	        	    // The function call node becomes the root of root_2 and is
            	        	    // attached second, giving ^(NOTIN atomicExpression functionCall).
            	        	    root_2 = (object)adaptor.BecomeRoot(stream_functionCall.NextNode(), root_2);

            	        	    adaptor.AddChild(root_1, root_2);

            	        	    adaptor.AddChild(root_0, root_1);
            	        	    }

            	        	}

            	        	retval.Tree = root_0;}
            	        	}
            	        	break;

            	}
            	// Stop is the last consumed token, read once the chosen alternative completes.
            	retval.Stop = input.LT(-1);

            	if ( state.backtracking == 0 )
            	{
            		// Post-processing unwraps the nil root, so the caller receives the NOTIN node
            		// directly.
            		retval.Tree = (object)adaptor.RulePostProcessing(root_0);
            		adaptor.SetTokenBoundaries(retval.Tree, retval.Start, retval.Stop);
            	}
            }

            catch (RecognitionException ex)
            {

            	// As in inExpression, any recognition error is wrapped with token names, the line
            	// and character positions, with "unknown" for -1, and the rule invocation stack,
            	// and parsing does not recover.
            	throw new AntlrSyntaxException(
            	                               DaldaVia.Data.QueryLanguage.Properties.Resource.QueryLanguage_RecognitionException,
            	                               ex,
            	                               input.ToString(),
            	                               ex.Line,
            	                               ex.Index,
            	                               String.Format(DaldaVia.Data.QueryLanguage.Properties.Resource.QueryLanguage_RecognitionExceptionFriendly,
            	                               ex.UnexpectedType != -1 ? tokenNames[ex.UnexpectedType] : "unknown",
            	                               ex.Token.Type != -1 ? tokenNames[ex.Token.Type] : "unknown",
            	                               ex.Line,
            	                               ((CommonToken)ex.Token).StartIndex != -1 ? ((CommonToken)ex.Token).StartIndex.ToString() : "unknown",
            	                               ((CommonToken)ex.Token).StopIndex != -1 ? ((CommonToken)ex.Token).StopIndex.ToString() : "unknown",
            	                               ex.Token.Text),
            	                               BaseRecognizer.GetRuleInvocationStack(new System.Diagnostics.StackTrace(ex)),
            	                               ex.Token.ToString());
            }
            finally 
            {
            	// In the finally block, even early returns memoize the result for rule 50 while
            	// speculating.
            	if (state.backtracking > 0) 
            	{
            	    Memoize(input, 50, notInExpression_StartIndex); 
            	}
            }
            return retval;
        }

        // $ANTLR end "notInExpression"

        // $ANTLR start "notInLiteral"
        // DaldaVia.Data.QueryLanguage/QueryLanguageParserGrammar.g:21:1: notInLiteral : NOT IN -> ^( NOTIN ) ;
        [GrammarRule("notInLiteral")]
        private AstParserRuleReturnScope<object, IToken> notInLiteral() {
            // Matches NOT directly followed by IN and replaces the pair with one NOTIN node that
            // has no children. Neither keyword token appears in the tree.
            AstParserRuleReturnScope<object, IToken> retval = new AstParserRuleReturnScope<object, IToken>();
            retval.Start = input.LT(1);
            // The entry index keys this rule's memo entry under rule 51.
            int notInLiteral_StartIndex = input.Index;
            object root_0 = null;

            Antlr.Runtime.IToken NOT35 = null;
            Antlr.Runtime.IToken IN36 = null;

            RewriteRuleTokenStream stream_NOT = new RewriteRuleTokenStream(adaptor,"token NOT");
            RewriteRuleTokenStream stream_IN = new RewriteRuleTokenStream(adaptor,"token IN");

            try 
            {
            	// While backtracking, a memo entry for rule 51 at this index skips the re-parse.
            	if ( (state.backtracking > 0) && AlreadyParsedRule(input, 51) ) 
            	{
            	    return retval; 
            	}
            	// DaldaVia.Data.QueryLanguage/QueryLanguageParserGrammar.g:22:3: ( NOT IN -> ^( NOTIN ) )
            	// DaldaVia.Data.QueryLanguage/QueryLanguageParserGrammar.g:22:5: NOT IN
            	{
            		// NOT must come first. Any other token throws, or sets state.failed when
            		// backtracking.
            		NOT35=(Antlr.Runtime.IToken)Match(input,NOT,Follow._NOT_in_notInLiteral3943); if (state.failed) return retval; 
            		if ( state.backtracking == 0 ) stream_NOT.Add(NOT35);

            		// IN must come right after NOT, so NOT followed by any other token is rejected
            		// here.
            		IN36=(Antlr.Runtime.IToken)Match(input,IN,Follow._IN_in_notInLiteral3945); if (state.failed) return retval; 
            		if ( state.backtracking == 0 ) stream_IN.Add(IN36);



            		// AST REWRITE
            		if ( state.backtracking == 0 ) {
            		// The saved tree is replaced by the rewrite below, which starts again from an
            		// empty nil root.
            		retval.Tree = root_0;
            		RewriteRuleSubtreeStream stream_retval = new RewriteRuleSubtreeStream(adaptor, "rule retval", retval!=null ? retval.Tree : null);

            		root_0 = (object)adaptor.Nil();
            		// 23:7: -> ^( NOTIN )
            		{
            		    // DaldaVia.Data.QueryLanguage/QueryLanguageParserGrammar.g:23:11: ^( NOTIN )
            		    {
            		    object root_1 = (object)adaptor.Nil();
            		    // A new NOTIN node is promoted over a nil root_1, which leaves the NOTIN
            		    // node alone.
            		    root_1 = (object)adaptor.BecomeRoot((object)adaptor.Create(NOTIN, "NOTIN"), root_1);

            		    // The lone NOTIN node is the only child of nil root_0. RulePostProcessing
            		    // below unwraps it, which is why alternative 1 of notInExpression can use
            		    // the returned tree directly as a root.
            		    adaptor.AddChild(root_0, root_1);
            		    }

            		retval.Tree = root_0;}
            		}
            		// Stop is the IN token just matched, so the boundaries cover both keywords.
            		retval.Stop = input.LT(-1);

            			if ( state.backtracking == 0 )
            			{
            				// After this step the returned Tree is the bare NOTIN node rather than
            				// its nil wrapper.
            				retval.Tree = (object)adaptor.RulePostProcessing(root_0);
            				adaptor.SetTokenBoundaries(retval.Tree, retval.Start, retval.Stop);
            			}
            	}

            }

            catch (RecognitionException ex)
            {

            	// Errors are wrapped in the same AntlrSyntaxException format as the other rules,
            	// with "unknown" for any -1 position or type.
            	throw new AntlrSyntaxException(
            	                               DaldaVia.Data.QueryLanguage.Properties.Resource.QueryLanguage_RecognitionException,
            	                               ex,
            	                               input.ToString(),
            	                               ex.Line,
            	                               ex.Index,
            	                               String.Format(DaldaVia.Data.QueryLanguage.Properties.Resource.QueryLanguage_RecognitionExceptionFriendly,
            	                               ex.UnexpectedType != -1 ? tokenNames[ex.UnexpectedType] : "unknown",
            	                               ex.Token.Type != -1 ? tokenNames[ex.Token.Type] : "unknown",
            	                               ex.Line,
            	                               ((CommonToken)ex.Token).StartIndex != -1 ? ((CommonToken)ex.Token).StartIndex.ToString() : "unknown",
            	                               ((CommonToken)ex.Token).StopIndex != -1 ? ((CommonToken)ex.Token).StopIndex.ToString() : "unknown",
            	                               ex.Token.Text),
            	                               BaseRecognizer.GetRuleInvocationStack(new System.Diagnostics.StackTrace(ex)),
            	                               ex.Token.ToString());
            }
            finally 
            {
            	// While speculating, the outcome is memoized for rule 51 at the entry index.
            	if (state.backtracking > 0) 
            	{
            	    Memoize(input, 51, notInLiteral_StartIndex); 
            	}
            }
            return retval;
        }
    }
}
