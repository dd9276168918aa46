/*
 * Recognises aggregate calls and small string sets in the query-language parser and turns each
 * into a syntax-tree node. aggregationFunctionCall reads one token to choose its form. An
 * argument-taking function goes through parameterAggrFunction, followed by a bracketed expression.
 * The bare count goes through parameterLessAggrFunction. Either result is wrapped in an
 * AGGREGATIONFUNCTION node, and set rebuilds one or two string literals under a SET node. All four
 * methods share the parser's input stream, state and tree adaptor. While state.backtracking is
 * above zero they build no trees, report failure through state.failed instead of throwing, and
 * memoize each attempt by start index; otherwise a RecognitionException is rewrapped as an
 * AntlrSyntaxException with a readable message.
 */
namespace  DaldaVia.Data.QueryLanguage 
{
	#pragma warning disable 168, 219
	#pragma warning disable 162

	using System;
	using System.Diagnostics;
  using System.Text.RegularExpressions;
	         using Antlr.Runtime;
	using Antlr.Runtime.Tree;
	
	using Tree = Antlr.Runtime.Tree.ITree;
	using TreeAdaptor = Antlr.Runtime.Tree.ITreeAdaptor;
	using CommonTreeAdaptor = Antlr.Runtime.Tree.CommonTreeAdaptor;
	using CommonTree = Antlr.Runtime.Tree.CommonTree;

	public partial class QueryLanguageParser : Parser 
	{
		// $ANTLR start "aggregationFunctionCall"

		// C:\\DEV\\Worktime_v6\\Source\\DaldaVia\\ExpressionLanguage\\QueryLanguage.g:304:1: aggregationFunctionCall : (f= parameterAggrFunction LEFTROUNDBR expression RIGHTROUNDBR -> ^( AGGREGATIONFUNCTION $f expression ) |p= parameterLessAggrFunction -> ^( AGGREGATIONFUNCTION $p) );
		[GrammarRule("aggregationFunctionCall")]
		private AstParserRuleReturnScope<object, IToken> aggregationFunctionCall()
		{   
		    	// The return scope carries the start token, the stop token and the finished tree
		    	// back to the caller. Start is taken from the lookahead before anything is
		    	// consumed.
		    	AstParserRuleReturnScope<object, IToken> retval = new AstParserRuleReturnScope<object, IToken>();
		    	retval.Start = (IToken)input.LT(1);
		    	// The stream index at entry is the key under which the finally block memoizes this
		    	// attempt, so it must be read before any token is consumed.
		    	int aggregationFunctionCall_StartIndex = input.Index;

		    	object root_0 = null;

		    	IToken LEFTROUNDBR21 = null;
		    	IToken RIGHTROUNDBR23 = null;
		    	AstParserRuleReturnScope<object, IToken> f = default(AstParserRuleReturnScope<object, IToken>);
		    	AstParserRuleReturnScope<object, IToken> p = default(AstParserRuleReturnScope<object, IToken>);
		    	AstParserRuleReturnScope<object, IToken> expression22 = default(AstParserRuleReturnScope<object, IToken>);

		    	// These rewrite streams gather matched tokens and subtrees so the rewrite step can
		    	// pull them out again in order. They are filled only when not backtracking, which
		    	// is the only time a rewrite runs.
		    	RewriteRuleTokenStream stream_LEFTROUNDBR = new RewriteRuleTokenStream(adaptor, "token LEFTROUNDBR");
		    	RewriteRuleTokenStream stream_RIGHTROUNDBR = new RewriteRuleTokenStream(adaptor, "token RIGHTROUNDBR");
		    	RewriteRuleSubtreeStream stream_parameterAggrFunction = new RewriteRuleSubtreeStream(adaptor, "rule parameterAggrFunction");
		    	RewriteRuleSubtreeStream stream_expression = new RewriteRuleSubtreeStream(adaptor, "rule expression");
		    	RewriteRuleSubtreeStream stream_parameterLessAggrFunction = new RewriteRuleSubtreeStream(adaptor, "rule parameterLessAggrFunction");
		    	try 
		    	{
		    	    // While backtracking, a rule already tried at this position is answered from
		    	    // the memo for rule index 38. AlreadyParsedRule either flags the earlier
		    	    // failure or skips the input past the earlier match, and the method returns at
		    	    // once.
		    	    if ( (state.backtracking > 0) && AlreadyParsedRule(input, 38) ) { return retval; }

		    	    int alt8 = 2;
		    	    try 
		    	    {
		    	    	// One token of lookahead decides the form: any of the five argument-taking
		    	    	// function types picks alternative 1 and COUNT picks alternative 2, so
		    	    	// SUM(x) takes the first branch and COUNT() the second.
		    	    	switch (input.LA(1)) 
		    	    	{
		    	    		case MIN:
		    	    		case SUM:
		    	    		// Token types 7 and 15 belong to the same set. parameterAggrFunction
		    	    		// accepts exactly these five types, so the two lists must change
		    	    		// together.
		    	    		case 7:
		    	    		case 15:
		    	    		case MAX:
		    	    			{
		    	    			alt8 = 1;
		    	    			}
		    	    			break;
		    	    		case COUNT:
		    	    			{
		    	    			alt8 = 2;
		    	    			}
		    	    			break;
		    	    	default:
		    	    	    // Any other token has no matching form. While backtracking this is
		    	    	    // only flagged so the enclosing attempt can try something else;
		    	    	    // otherwise the thrown NoViableAltException is rewrapped by the catch
		    	    	    // below.
		    	    	    if ( (state.backtracking > 0) ) {state.failed = true; return retval;}
		    	    	    NoViableAltException nvae_d8s0 =
		    	    	        new NoViableAltException("", 51, 0, input, 1);

		    	    	    throw nvae_d8s0;
		    	    	}
		    	    }
		    	    finally { }


		    	    switch (alt8) 
		    	    {
		    	    	case 1 :
		    	    	    // C:\\DEV\\Worktime_v6\\Source\\DaldaVia\\ExpressionLanguage\\QueryLanguage.g:311:2: f= parameterAggrFunction LEFTROUNDBR expression RIGHTROUNDBR
		    	    	    {
		    	    	    	// The pushed follow set tells error recovery inside the called
		    	    	    	// rule which tokens may come next. Every PushFollow is balanced by
		    	    	    	// a PopFollow before the next step.
		    	    	    	PushFollow(Follow._parameterAggrFunction_in_aggregationFunctionCall3070);
		    	    	    	f = parameterAggrFunction();
		    	    	    	PopFollow();
		    	    	    	// Each step returns at once if it failed while backtracking,
		    	    	    	// leaving retval without a tree.
		    	    	    	if (state.failed) return retval;
		    	    	    	// Only the function-name and expression subtrees are used by the
		    	    	    	// rewrite. The bracket tokens are collected as well but are not
		    	    	    	// placed in the result.
		    	    	    	if (state.backtracking == 0) stream_parameterAggrFunction.Add(f.Tree);
		    	    	    	LEFTROUNDBR21 = (IToken)Match(input,LEFTROUNDBR,Follow._LEFTROUNDBR_in_aggregationFunctionCall3072); if (state.failed) return retval; 
		    	    	    	if (state.backtracking == 0) stream_LEFTROUNDBR.Add(LEFTROUNDBR21);

		    	    	    	PushFollow(Follow._expression_in_aggregationFunctionCall3074);
		    	    	    	expression22 = expression();
		    	    	    	PopFollow();
		    	    	    	if (state.failed) return retval;
		    	    	    	if (state.backtracking == 0) stream_expression.Add(expression22.Tree);
		    	    	    	RIGHTROUNDBR23 = (IToken)Match(input,RIGHTROUNDBR,Follow._RIGHTROUNDBR_in_aggregationFunctionCall3076); if (state.failed) return retval; 
		    	    	    	if (state.backtracking == 0) stream_RIGHTROUNDBR.Add(RIGHTROUNDBR23);



		    	    	    	// AST REWRITE
		    	    	    	// elements:          parameterAggrFunction, expression
		    	    	    	// token labels:      
		    	    	    	// rule labels:       retval
		    	    	    	// token list labels: 
		    	    	    	// rule list labels:  
		    	    	    	// wildcard labels: 
		    	    	    	if (state.backtracking == 0) 
		    	    	    	{
		    	    	    	// The rewrite drops whatever tree was built so far and starts from
		    	    	    	// a fresh nil root, which will hold just the new
		    	    	    	// AGGREGATIONFUNCTION subtree.
		    	    	    	retval.Tree = root_0;
		    	    	    	RewriteRuleSubtreeStream stream_retval = new RewriteRuleSubtreeStream(adaptor, "rule retval", retval!=null ? retval.Tree : null);

		    	    	    	root_0 = (object)adaptor.Nil();
		    	    	    	// 311:59: -> ^( AGGREGATIONFUNCTION $f expression )
		    	    	    	{
		    	    	    	    // C:\\DEV\\Worktime_v6\\Source\\DaldaVia\\ExpressionLanguage\\QueryLanguage.g:311:62: ^( AGGREGATIONFUNCTION $f expression )
		    	    	    	    {
		    	    	    	    object root_1 = (object)adaptor.Nil();
		    	    	    	    // BecomeRoot makes AGGREGATIONFUNCTION the parent, and the
		    	    	    	    // children are added in grammar order. SUM(x) thus becomes a
		    	    	    	    // node whose first child is SUM and whose second child is the
		    	    	    	    // tree for x.
		    	    	    	    root_1 = (object)adaptor.BecomeRoot(
		    	    	    	    (object)adaptor.Create(AGGREGATIONFUNCTION, "AGGREGATIONFUNCTION"), root_1);

		    	    	    	    adaptor.AddChild(root_1, stream_parameterAggrFunction.NextTree());
		    	    	    	    adaptor.AddChild(root_1, stream_expression.NextTree());

		    	    	    	    adaptor.AddChild(root_0, root_1);
		    	    	    	    }

		    	    	    	}

		    	    	    	retval.Tree = root_0;}
		    	    	    }
		    	    	    break;
		    	    	case 2 :
		    	    	    // C:\\DEV\\Worktime_v6\\Source\\DaldaVia\\ExpressionLanguage\\QueryLanguage.g:315:5: p= parameterLessAggrFunction
		    	    	    {
		    	    	    	// COUNT takes no argument, so the whole call, brackets included,
		    	    	    	// is consumed by parameterLessAggrFunction, which returns only the
		    	    	    	// COUNT node.
		    	    	    	PushFollow(Follow._parameterLessAggrFunction_in_aggregationFunctionCall3110);
		    	    	    	p = parameterLessAggrFunction();
		    	    	    	PopFollow();
		    	    	    	if (state.failed) return retval;
		    	    	    	if (state.backtracking == 0) stream_parameterLessAggrFunction.Add(p.Tree);


		    	    	    	// AST REWRITE
		    	    	    	// elements:          parameterLessAggrFunction
		    	    	    	// token labels:      
		    	    	    	// rule labels:       retval
		    	    	    	// token list labels: 
		    	    	    	// rule list labels:  
		    	    	    	// wildcard labels: 
		    	    	    	if (state.backtracking == 0) 
		    	    	    	{
		    	    	    	retval.Tree = root_0;
		    	    	    	RewriteRuleSubtreeStream stream_retval = new RewriteRuleSubtreeStream(adaptor, "rule retval", retval!=null ? retval.Tree : null);

		    	    	    	root_0 = (object)adaptor.Nil();
		    	    	    	// 315:58: -> ^( AGGREGATIONFUNCTION $p)
		    	    	    	{
		    	    	    	    // C:\\DEV\\Worktime_v6\\Source\\DaldaVia\\ExpressionLanguage\\QueryLanguage.g:315:61: ^( AGGREGATIONFUNCTION $p)
		    	    	    	    {
		    	    	    	    object root_1 = (object)adaptor.Nil();
		    	    	    	    // The result is AGGREGATIONFUNCTION with a single COUNT child.
		    	    	    	    // The two forms therefore differ by child count: two children
		    	    	    	    // when there is an argument, one when there is none.
		    	    	    	    root_1 = (object)adaptor.BecomeRoot(
		    	    	    	    (object)adaptor.Create(AGGREGATIONFUNCTION, "AGGREGATIONFUNCTION"), root_1);

		    	    	    	    adaptor.AddChild(root_1, stream_parameterLessAggrFunction.NextTree());

		    	    	    	    adaptor.AddChild(root_0, root_1);
		    	    	    	    }

		    	    	    	}

		    	    	    	retval.Tree = root_0;}
		    	    	    }
		    	    	    break;

		    	    }

		    	    // Stop is the last token consumed, read after all matching, so the recorded
		    	    // boundaries span the whole call up to the closing bracket.
		    	    retval.Stop = input.LT(-1);

		    	    if ( (state.backtracking == 0) )
		    	    {
		    	    	// RulePostProcessing reduces a nil root holding one child to that child,
		    	    	// so the caller receives the AGGREGATIONFUNCTION node itself.
		    	    	// SetTokenBoundaries then records the start and stop tokens on it.
		    	    	retval.Tree = (object)adaptor.RulePostProcessing(root_0);
		    	    	adaptor.SetTokenBoundaries(retval.Tree, retval.Start, retval.Stop);
		    	    }
		    	}
		    	catch (RecognitionException re) 
		    	{
		    	    // The error is rewrapped with the raw input text, its line and index, and a
		    	    // friendly message. A token type or character position of -1 is shown as
		    	    // unknown rather than looked up. The rule stack is rebuilt from the
		    	    // exception's own stack trace, and the offending token's text is added.
		    	    throw new AntlrSyntaxException(Properties.Resource.QueryLanguage_RecognitionException, re, input==null ? "n/a" : input.ToString(), re.Line, re.Index, String.Format(
		    	    	Properties.Resource.QueryLanguage_RecognitionExceptionFriendly,
		    	    	re.UnexpectedType != -1 ? tokenNames[re.UnexpectedType] : "unknown",
		    	    	re.Token.Type != -1 ? tokenNames[re.Token.Type] : "unknown",
		    	    	re.Line,
		    	    	((CommonToken)(re.Token)).StartIndex != -1 ? ((CommonToken)(re.Token)).StartIndex.ToString() : "unknown",
		    	    	((CommonToken)(re.Token)).StopIndex != -1 ? ((CommonToken)(re.Token)).StopIndex.ToString() : "unknown",
		    	    	re.Token.Text), GetRuleInvocationStack(new StackTrace(re)), re.Token.ToString());
		    	}
		    	finally 
		    	{
		    	    // Only attempts made while backtracking are memoized, whether they succeed or
		    	    // fail, so a later attempt at the same start index is answered without
		    	    // reparsing.
		    	    if (state.backtracking > 0) 
		    	    {
		    	        Memoize(input, 38, aggregationFunctionCall_StartIndex); 
		    	    }
		    	}
		    	return retval;

		}
		// $ANTLR end "aggregationFunctionCall"

		// $ANTLR start "parameterAggrFunction"

		// C:\\DEV\\Worktime_v6\\Source\\DaldaVia\\ExpressionLanguage\\QueryLanguage.g:318:1: parameterAggrFunction : ( MIN | MAX | SUM | COUNTDISTINCT | 'AVG' );
		[GrammarRule("parameterAggrFunction")]
		private AstParserRuleReturnScope<object, IToken> parameterAggrFunction()
		{   
		    	AstParserRuleReturnScope<object, IToken> retval = new AstParserRuleReturnScope<object, IToken>();
		    	retval.Start = (IToken)input.LT(1);
		    	// Memo key for rule index 39, used in the same way as in the caller.
		    	int parameterAggrFunction_StartIndex = input.Index;

		    	object root_0 = null;

		    	IToken set24 = null;

		    	try 
		    	{
		    	    if ( (state.backtracking > 0) && AlreadyParsedRule(input, 39) ) { return retval; }

		    	    // C:\\DEV\\Worktime_v6\\Source\\DaldaVia\\ExpressionLanguage\\QueryLanguage.g:326:2: ( MIN | MAX | SUM | COUNTDISTINCT | 'AVG' )
		    	    // C:\\DEV\\Worktime_v6\\Source\\DaldaVia\\ExpressionLanguage\\QueryLanguage.g:
		    	    {
		    	    	// The nil root collects the single token node, and post-processing below
		    	    	// reduces it to that node alone.
		    	    	root_0 = (object)adaptor.Nil();

		    	    	set24 = (IToken)input.LT(1);
		    	    	// The token is accepted when it is any of the five argument-taking types
		    	    	// the caller switches on. For MAX, for example, the result is a lone MAX
		    	    	// node.
		    	    	if ( input.LA(1) == MIN || input.LA(1) == SUM || input.LA(1) == 7 || input.LA(1) == 15 || input.LA(1) == MAX ) 
		    	    	{
		    	    	    // The token is consumed directly rather than through Match, so the
		    	    	    // flags are reset by hand. errorRecovery is cleared so later errors
		    	    	    // are reported again, and failed is cleared because this match
		    	    	    // succeeded.
		    	    	    input.Consume();
		    	    	    if ( state.backtracking == 0 ) adaptor.AddChild(root_0, (object)adaptor.Create(set24));
		    	    	    state.errorRecovery = false;state.failed = false;
		    	    	}
		    	    	else 
		    	    	{
		    	    	    // A token outside the set is flagged while backtracking; otherwise a
		    	    	    // MismatchedSetException goes to the catch below.
		    	    	    if ( state.backtracking > 0 ) {state.failed = true; return retval;}
		    	    	    MismatchedSetException mse = new MismatchedSetException(null,input);
		    	    	    throw mse;
		    	    	}


		    	    }

		    	    retval.Stop = input.LT(-1);

		    	    if ( (state.backtracking == 0) )
		    	    {
		    	    	retval.Tree = (object)adaptor.RulePostProcessing(root_0);
		    	    	adaptor.SetTokenBoundaries(retval.Tree, retval.Start, retval.Stop);
		    	    }
		    	}
		    	catch (RecognitionException re) 
		    	{
		    	    throw new AntlrSyntaxException(Properties.Resource.QueryLanguage_RecognitionException, re, input==null ? "n/a" : input.ToString(), re.Line, re.Index, String.Format(
		    	    	Properties.Resource.QueryLanguage_RecognitionExceptionFriendly,
		    	    	re.UnexpectedType != -1 ? tokenNames[re.UnexpectedType] : "unknown",
		    	    	re.Token.Type != -1 ? tokenNames[re.Token.Type] : "unknown",
		    	    	re.Line,
		    	    	((CommonToken)(re.Token)).StartIndex != -1 ? ((CommonToken)(re.Token)).StartIndex.ToString() : "unknown",
		    	    	((CommonToken)(re.Token)).StopIndex != -1 ? ((CommonToken)(re.Token)).StopIndex.ToString() : "unknown",
		    	    	re.Token.Text), GetRuleInvocationStack(new StackTrace(re)), re.Token.ToString());
		    	}
		    	finally 
			{
		    	    if (state.backtracking > 0) 
		    	    {
		    	        Memoize(input, 39, parameterAggrFunction_StartIndex); 
		    	    }
		    	}
		    	return retval;

		}
		// $ANTLR end "parameterAggrFunction"

		// $ANTLR start "parameterLessAggrFunction"

		// C:\\DEV\\Worktime_v6\\Source\\DaldaVia\\ExpressionLanguage\\QueryLanguage.g:329:1: parameterLessAggrFunction : COUNT LEFTROUNDBR RIGHTROUNDBR ;
		[GrammarRule("parameterLessAggrFunction")]
		private AstParserRuleReturnScope<object, IToken> parameterLessAggrFunction()
		{   
		    	AstParserRuleReturnScope<object, IToken> retval = new AstParserRuleReturnScope<object, IToken>();
		    	retval.Start = (IToken)input.LT(1);
		    	int parameterLessAggrFunction_StartIndex = input.Index;

		    	object root_0 = null;

		    	IToken COUNT25 = null;
		    	IToken LEFTROUNDBR26 = null;
		    	IToken RIGHTROUNDBR27 = null;

		    	object COUNT25_tree=null;

		    	try 
		    	{
		    	    // Memo lookup for rule index 40. Its result is written at the start index in
		    	    // the finally block.
		    	    if ( (state.backtracking > 0) && AlreadyParsedRule(input, 40) ) { return retval; }

		    	    // C:\\DEV\\Worktime_v6\\Source\\DaldaVia\\ExpressionLanguage\\QueryLanguage.g:329:27: ( COUNT LEFTROUNDBR RIGHTROUNDBR )
		    	    // C:\\DEV\\Worktime_v6\\Source\\DaldaVia\\ExpressionLanguage\\QueryLanguage.g:329:29: COUNT LEFTROUNDBR RIGHTROUNDBR
		    	    {
		    	    	root_0 = (object)adaptor.Nil();

		    	    	// Only the COUNT token becomes a node, so COUNT() yields a single COUNT
		    	    	// node.
		    	    	COUNT25=(IToken)Match(input,COUNT,Follow._COUNT_in_parameterLessAggrFunction3184); if (state.failed) return retval;
		    	    	if ( state.backtracking == 0 )
		    	    	{COUNT25_tree = (object)adaptor.Create(COUNT25);
		    	    		adaptor.AddChild(root_0, COUNT25_tree);
		    	    	}
		    	    	// Both brackets are required, and the closing one must follow the opening
		    	    	// one directly. Neither is added to the tree.
		    	    	LEFTROUNDBR26=(IToken)Match(input,LEFTROUNDBR,Follow._LEFTROUNDBR_in_parameterLessAggrFunction3186); if (state.failed) return retval;
		    	    	RIGHTROUNDBR27=(IToken)Match(input,RIGHTROUNDBR,Follow._RIGHTROUNDBR_in_parameterLessAggrFunction3189); if (state.failed) return retval;

		    	    }

		    	    retval.Stop = input.LT(-1);

		    	    if ( (state.backtracking == 0) )
		    	    {
		    	    	// With just the COUNT node under the nil root, post-processing hands back
		    	    	// that node spanning from COUNT to the closing bracket.
		    	    	retval.Tree = (object)adaptor.RulePostProcessing(root_0);
		    	    	adaptor.SetTokenBoundaries(retval.Tree, retval.Start, retval.Stop);
		    	    }
		    	}
		    	catch (RecognitionException re) 
		    	{
		    	    throw new AntlrSyntaxException(Properties.Resource.QueryLanguage_RecognitionException, re, input==null ? "n/a" : input.ToString(), re.Line, re.Index, String.Format(
		    	    	Properties.Resource.QueryLanguage_RecognitionExceptionFriendly,
		    	    	re.UnexpectedType != -1 ? tokenNames[re.UnexpectedType] : "unknown",
		    	    	re.Token.Type != -1 ? tokenNames[re.Token.Type] : "unknown",
		    	    	re.Line,
		    	    	((CommonToken)(re.Token)).StartIndex != -1 ? ((CommonToken)(re.Token)).StartIndex.ToString() : "unknown",
		    	    	((CommonToken)(re.Token)).StopIndex != -1 ? ((CommonToken)(re.Token)).StopIndex.ToString() : "unknown",
		    	    	re.Token.Text), GetRuleInvocationStack(new StackTrace(re)), re.Token.ToString());
		    	}
		    	finally 
			{
		    	    if (state.backtracking > 0) 
		    	    {
		    	        // Backtracking attempts are memoized under rule index 40 at their start
		    	        // index.
		    	        Memoize(input, 40, parameterLessAggrFunction_StartIndex); 
		    	    }
		    	}
		    	return retval;

		}
		// $ANTLR end "parameterLessAggrFunction"

		// $ANTLR start "set"

		// C:\\DEV\\Worktime_v6\\Source\\DaldaVia\\ExpressionLanguage\\QueryLanguage.g:332:1: set : SET LEFTROUNDBR STRINGLITERAL ( ',' STRINGLITERAL )? RIGHTROUNDBR -> ^( SET STRINGLITERAL ( STRINGLITERAL )? ) ;
		[GrammarRule("set")]
		private AstParserRuleReturnScope<object, IToken> set()
		{   
		    	AstParserRuleReturnScope<object, IToken> retval = new AstParserRuleReturnScope<object, IToken>();
		    	retval.Start = (IToken)input.LT(1);
		    	// Start index for the memo under rule index 41.
		    	int set_StartIndex = input.Index;

		    	object root_0 = null;

		    	IToken SET28 = null;
		    	IToken LEFTROUNDBR29 = null;
		    	IToken STRINGLITERAL30 = null;
		    	IToken char_literal31 = null;
		    	IToken STRINGLITERAL32 = null;
		    	IToken RIGHTROUNDBR33 = null;

		    	RewriteRuleTokenStream stream_SET = new RewriteRuleTokenStream(adaptor, "token SET");
		    	RewriteRuleTokenStream stream_LEFTROUNDBR = new RewriteRuleTokenStream(adaptor, "token LEFTROUNDBR");
		    	RewriteRuleTokenStream stream_STRINGLITERAL = new RewriteRuleTokenStream(adaptor, "token STRINGLITERAL");
		    	// This stream collects the separator token of type 110 for the rewrite, which
		    	// leaves it out of the tree.
		    	RewriteRuleTokenStream stream_110 = new RewriteRuleTokenStream(adaptor, "token 110");
		    	RewriteRuleTokenStream stream_RIGHTROUNDBR = new RewriteRuleTokenStream(adaptor, "token RIGHTROUNDBR");
		    	try 
		    	{
		    	    if ( (state.backtracking > 0) && AlreadyParsedRule(input, 41) ) { return retval; }

		    	    // C:\\DEV\\Worktime_v6\\Source\\DaldaVia\\ExpressionLanguage\\QueryLanguage.g:336:2: ( SET LEFTROUNDBR STRINGLITERAL ( ',' STRINGLITERAL )? RIGHTROUNDBR -> ^( SET STRINGLITERAL ( STRINGLITERAL )? ) )
		    	    // C:\\DEV\\Worktime_v6\\Source\\DaldaVia\\ExpressionLanguage\\QueryLanguage.g:341:3: SET LEFTROUNDBR STRINGLITERAL ( ',' STRINGLITERAL )? RIGHTROUNDBR
		    	    {
		    	    	// A set must begin with the SET token and an opening bracket, and at least
		    	    	// one string literal must follow.
		    	    	SET28=(IToken)Match(input,SET,Follow._SET_in_set3201); if (state.failed) return retval; 
		    	    	if (state.backtracking == 0) stream_SET.Add(SET28);

		    	    	LEFTROUNDBR29=(IToken)Match(input,LEFTROUNDBR,Follow._LEFTROUNDBR_in_set3203); if (state.failed) return retval; 
		    	    	if (state.backtracking == 0) stream_LEFTROUNDBR.Add(LEFTROUNDBR29);

		    	    	STRINGLITERAL30=(IToken)Match(input,STRINGLITERAL,Follow._STRINGLITERAL_in_set3205); if (state.failed) return retval; 
		    	    	// Both literals go into the same stream, first then second, which is the
		    	    	// order the rewrite reads them back.
		    	    	if (state.backtracking == 0) stream_STRINGLITERAL.Add(STRINGLITERAL30);

		    	    	// C:\\DEV\\Worktime_v6\\Source\\DaldaVia\\ExpressionLanguage\\QueryLanguage.g:341:33: ( ',' STRINGLITERAL )?
		    	    	int alt9 = 2;
		    	    	try 
		    	    	{
		    	    	    try 
		    	    	    {
		    	    	    	// One lookahead decides the optional part. Only a token of type
		    	    	    	// 110 after the first literal starts a second item; anything else
		    	    	    	// leaves alt9 at 2 and goes straight to the closing bracket.
		    	    	    	int LA9_0 = input.LA(1);

		    	    	    	if ( (LA9_0 == 110) )
		    	    	    	{
		    	    	    	    alt9 = 1;
		    	    	    	}


		    	    	    }
		    	    	    finally { }


		    	    	    switch (alt9) 
		    	    		{
		    	    			case 1 :
		    	    			    // C:\\DEV\\Worktime_v6\\Source\\DaldaVia\\ExpressionLanguage\\QueryLanguage.g:341:34: ',' STRINGLITERAL
		    	    			    {
		    	    			    	// After the separator a second literal is mandatory. There
		    	    			    	// is no loop, so at most two literals are read before the
		    	    			    	// closing bracket is expected.
		    	    			    	char_literal31=(IToken)Match(input,110,Follow._110_in_set3208); if (state.failed) return retval; 
		    	    			    	if (state.backtracking == 0) stream_110.Add(char_literal31);

		    	    			    	STRINGLITERAL32=(IToken)Match(input,STRINGLITERAL,Follow._STRINGLITERAL_in_set3210); if (state.failed) return retval; 
		    	    			    	if (state.backtracking == 0) stream_STRINGLITERAL.Add(STRINGLITERAL32);


		    	    			    }
		    	    			    break;
		    	    	    }
		    	    	}
		    	    	finally { }

		    	    	RIGHTROUNDBR33=(IToken)Match(input,RIGHTROUNDBR,Follow._RIGHTROUNDBR_in_set3214); if (state.failed) return retval; 
		    	    	if (state.backtracking == 0) stream_RIGHTROUNDBR.Add(RIGHTROUNDBR33);



		    	    	// AST REWRITE
		    	    	// elements:          SET, STRINGLITERAL
		    	    	// token labels:      
		    	    	// rule labels:       retval
		    	    	// token list labels: 
		    	    	// rule list labels:  
		    	    	// wildcard labels: 
		    	    	if (state.backtracking == 0) 
		    	    	{
		    	    	retval.Tree = root_0;
		    	    	RewriteRuleSubtreeStream stream_retval = new RewriteRuleSubtreeStream(adaptor, "rule retval", retval!=null ? retval.Tree : null);

		    	    	// The rewrite discards the matched tokens' default tree and builds a SET
		    	    	// node with the literals as its children, dropping the brackets and
		    	    	// separator.
		    	    	root_0 = (object)adaptor.Nil();
		    	    	// 342:3: -> ^( SET STRINGLITERAL ( STRINGLITERAL )? )
		    	    	{
		    	    	    // C:\\DEV\\Worktime_v6\\Source\\DaldaVia\\ExpressionLanguage\\QueryLanguage.g:342:6: ^( SET STRINGLITERAL ( STRINGLITERAL )? )
		    	    	    {
		    	    	    object root_1 = (object)adaptor.Nil();
		    	    	    root_1 = (object)adaptor.BecomeRoot(
		    	    	    stream_SET.NextNode()
		    	    	    , root_1);

		    	    	    // The first literal is always present, and the second is added only if
		    	    	    // the stream still holds one. A set of literals a and b becomes SET
		    	    	    // with children a and b; a set of a alone becomes SET with the single
		    	    	    // child a.
		    	    	    adaptor.AddChild(root_1, 
		    	    	    stream_STRINGLITERAL.NextNode()
		    	    	    );
		    	    	    if ( stream_STRINGLITERAL.HasNext )
		    	    	    {
		    	    	        adaptor.AddChild(root_1, 
		    	    	        stream_STRINGLITERAL.NextNode()
		    	    	        );

		    	    	    }
		    	    	    // Reset returns the literal stream's cursor to its first element once
		    	    	    // the optional child has been read.
		    	    	    stream_STRINGLITERAL.Reset();

		    	    	    adaptor.AddChild(root_0, root_1);
		    	    	    }

		    	    	}

		    	    	retval.Tree = root_0;}
		    	    }

		    	    retval.Stop = input.LT(-1);

		    	    if ( (state.backtracking == 0) )
		    	    {
		    	    	// With only the SET node under the nil root, post-processing returns that
		    	    	// node, and its boundaries run from SET to the closing bracket.
		    	    	retval.Tree = (object)adaptor.RulePostProcessing(root_0);
		    	    	adaptor.SetTokenBoundaries(retval.Tree, retval.Start, retval.Stop);
		    	    }
		    	}
		    	catch (RecognitionException re) 
		    	{
		    	    throw new AntlrSyntaxException(Properties.Resource.QueryLanguage_RecognitionException, re, input==null ? "n/a" : input.ToString(), re.Line, re.Index, String.Format(
		    	    	Properties.Resource.QueryLanguage_RecognitionExceptionFriendly,
		    	    	re.UnexpectedType != -1 ? tokenNames[re.UnexpectedType] : "unknown",
		    	    	re.Token.Type != -1 ? tokenNames[re.Token.Type] : "unknown",
		    	    	re.Line,
		    	    	((CommonToken)(re.Token)).StartIndex != -1 ? ((CommonToken)(re.Token)).StartIndex.ToString() : "unknown",
		    	    	((CommonToken)(re.Token)).StopIndex != -1 ? ((CommonToken)(re.Token)).StopIndex.ToString() : "unknown",
		    	    	re.Token.Text), GetRuleInvocationStack(new StackTrace(re)), re.Token.ToString());
		    	}
		    	finally 
			{
		    	    if (state.backtracking > 0) 
		    	    {
		    	        // Backtracking attempts at this start index are recorded under rule index
		    	        // 41, so repeated attempts skip reparsing.
		    	        Memoize(input, 41, set_StartIndex); 
		    	    }
		    	}
		    	return retval;

		}
		// $ANTLR end "set"
	}

}
