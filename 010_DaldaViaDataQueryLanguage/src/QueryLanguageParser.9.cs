/*
 * Turns a token stream into syntax-tree nodes for three grammar rules: the general expression, a
 * bracketed expression, and a dotted member path. The ANTLR 3 runtime drives parsing through
 * backtracking and memoization. expression reads the first token type and then runs speculative
 * predicate fragments to choose one of ten alternatives, and it hands off to the rule that fits.
 * parenthesizedExpression calls expression again for the inner part. memberAccess gathers
 * identifiers under a MEMBERACCESS root. All three rules share the inherited input stream and the
 * state object, whose backtracking depth turns tree building off and changes how failure is
 * reported. They also share the memo table, where they record results under rule indexes 31, 32
 * and 33. A RecognitionException in any rule is rethrown as an AntlrSyntaxException that carries a
 * message built from resource strings.
 */
#pragma warning disable 168, 219
#pragma warning disable 162

#region Header

// QueryLanguage.g -- ANTLR Grammar for QueryLanguage.
namespace DaldaVia.Data.QueryLanguage
{
	using System;
	using Antlr.Runtime;
	using Antlr.Runtime.Tree;
using Hashtable = System.Collections.Hashtable;

	using DaldaVia.Data.QueryLanguage.Properties;


#endregion Header

	public partial class QueryLanguageParser : Parser
	{
    // $ANTLR start "expression"
    // D:\\Visual Studio 2008 Projects\\DaldaVia Components\\DaldaViaDataLayer\\QueryLanguage\\QueryLanguage.g:121:1: expression : ( conditionalOrExpression | nestedStatement | functionCall | aggregationFunctionCall | parenthesizedExpression | memberAccess | literal | environmentAccess | parameterAccess | set );
    [GrammarRule("expression")]
    private AstParserRuleReturnScope<object, IToken> expression()
    {
    	// retval carries Start, Stop and Tree back to the caller. Start is taken from LT(1) before
    	// anything is consumed, so the token boundaries set at the end cover the whole rule.
    	AstParserRuleReturnScope<object, IToken> retval = new AstParserRuleReturnScope<object, IToken>();
    	retval.Start = input.LT(1);
    	// This is the token index where this attempt began. The finally block stores the outcome
    	// under it, so a later speculative attempt at the same position can reuse that outcome.
    	int expression_StartIndex = input.Index;
    	// root_0 stays null until an alternative is chosen. Each alternative starts it as an empty
    	// nil list node.
    	object root_0 = null;

    	// There is one result slot per alternative. Only the slot of the alternative that runs is
    	// assigned, and its Tree is the one added to root_0.
    	AstParserRuleReturnScope<object, IToken> conditionalOrExpression77 = default(AstParserRuleReturnScope<object, IToken>);
    	AstParserRuleReturnScope<object, IToken> nestedStatement78 = default(AstParserRuleReturnScope<object, IToken>);
    	AstParserRuleReturnScope<object, IToken> functionCall79 = default(AstParserRuleReturnScope<object, IToken>);
    	AstParserRuleReturnScope<object, IToken> aggregationFunctionCall80 = default(AstParserRuleReturnScope<object, IToken>);
    	AstParserRuleReturnScope<object, IToken> parenthesizedExpression81 = default(AstParserRuleReturnScope<object, IToken>);
    	AstParserRuleReturnScope<object, IToken> memberAccess82 = default(AstParserRuleReturnScope<object, IToken>);
    	AstParserRuleReturnScope<object, IToken> literal83 = default(AstParserRuleReturnScope<object, IToken>);
    	AstParserRuleReturnScope<object, IToken> environmentAccess84 = default(AstParserRuleReturnScope<object, IToken>);
    	AstParserRuleReturnScope<object, IToken> parameterAccess85 = default(AstParserRuleReturnScope<object, IToken>);
    	AstParserRuleReturnScope<object, IToken> set86 = default(AstParserRuleReturnScope<object, IToken>);

    	try 
    	{
    	    // This check applies only inside a speculative parse. If rule 31 was already tried at
    	    // this index, the runtime reuses the recorded outcome instead of parsing again: on a
    	    // recorded success it skips the input past the rule, and on a recorded failure it sets
    	    // state.failed.
    	    if ( (state.backtracking > 0) && AlreadyParsedRule(input, 31) ) 
    	    {
    	    	 // Nothing else is filled in on this early return. That is harmless because trees
    	    	 // are not built while backtracking.
    	    	 return retval; 
    	    }
    	    // D:\\Visual Studio 2008 Projects\\DaldaVia Components\\DaldaViaDataLayer\\QueryLanguage\\QueryLanguage.g:122:2: ( conditionalOrExpression | nestedStatement | functionCall | aggregationFunctionCall | parenthesizedExpression | memberAccess | literal | environmentAccess | parameterAccess | set )
    	    int alt32 = 10;
    	    // The first token narrows the candidates. Within each case the predicates run in a
    	    // fixed order and the first one that succeeds wins. synpred59
    	    // (conditionalOrExpression) is always checked first, so alternative 1 takes precedence
    	    // whenever it can parse the input at this point.
    	    switch ( input.LA(1) ) 
    	    {
    	    case 45:
    	    	{
    	        int LA32_1 = input.LA(2);

    	        // EvaluatePredicate runs the fragment as a trial parse with backtracking raised,
    	        // rewinds the input afterwards, and returns only whether the fragment matched. No
    	        // tokens are consumed by the check.
    	        if ( (EvaluatePredicate(synpred59_QueryLanguage_fragment)) )
    	        {
    	            alt32 = 1;
    	        }
    	        else if ( (EvaluatePredicate(synpred60_QueryLanguage_fragment)) )
    	        {
    	            alt32 = 2;
    	        }
    	        else if ( (EvaluatePredicate(synpred63_QueryLanguage_fragment)) )
    	        {
    	            alt32 = 5;
    	        }
    	        else 
    	        {
    	            // When no predicate matches, two things can happen. Inside an outer
    	            // speculative parse the failure is reported through state.failed and an early
    	            // return, so the caller can try its next option. At the top level a
    	            // NoViableAltException is thrown, and the catch below converts it.
    	            if (state.backtracking > 0) {state.failed = true; return retval;}
    	            // The numeric arguments identify the decision and the state where no
    	            // alternative fit, and they are carried for diagnostics. The final argument of
    	            // 2 marks that the decision had already looked past the first token.
    	            NoViableAltException nvae_d32s1 =
    	                new NoViableAltException("", 44, 1, input, 2);

    	            throw nvae_d32s1;
    	        }
    	        }
    	        break;
    	    // For this token type only conditionalOrExpression and functionCall are candidates,
    	    // tried in that order.
    	    case 111:
    	    	{
    	        int LA32_2 = input.LA(2);

    	        if ( (EvaluatePredicate(synpred59_QueryLanguage_fragment)) )
    	        {
    	            alt32 = 1;
    	        }
    	        else if ( (EvaluatePredicate(synpred61_QueryLanguage_fragment)) )
    	        {
    	            alt32 = 3;
    	        }
    	        else 
    	        {
    	            if (state.backtracking > 0) {state.failed = true; return retval;}
    	            NoViableAltException nvae_d32s2 =
    	                new NoViableAltException("", 44, 2, input, 2);

    	            throw nvae_d32s2;
    	        }
    	        }
    	        break;
    	    // An identifier can start three alternatives. memberAccess is checked last, so it is
    	    // chosen only when neither conditionalOrExpression nor functionCall can parse from
    	    // here.
    	    case IDENTIFIER:
    	    	{
    	        int LA32_3 = input.LA(2);

    	        if ( (EvaluatePredicate(synpred59_QueryLanguage_fragment)) )
    	        {
    	            alt32 = 1;
    	        }
    	        else if ( (EvaluatePredicate(synpred61_QueryLanguage_fragment)) )
    	        {
    	            alt32 = 3;
    	        }
    	        else if ( (EvaluatePredicate(synpred64_QueryLanguage_fragment)) )
    	        {
    	            alt32 = 6;
    	        }
    	        else 
    	        {
    	            if (state.backtracking > 0) {state.failed = true; return retval;}
    	            NoViableAltException nvae_d32s3 =
    	                new NoViableAltException("", 44, 3, input, 2);

    	            throw nvae_d32s3;
    	        }
    	        }
    	        break;
    	    // This token type and the ones handled by the next several cases all use the same
    	    // order: conditionalOrExpression, then functionCall, then literal as the last resort.
    	    case 77:
    	    	{
    	        int LA32_4 = input.LA(2);

    	        if ( (EvaluatePredicate(synpred59_QueryLanguage_fragment)) )
    	        {
    	            alt32 = 1;
    	        }
    	        else if ( (EvaluatePredicate(synpred61_QueryLanguage_fragment)) )
    	        {
    	            alt32 = 3;
    	        }
    	        else if ( (EvaluatePredicate(synpred65_QueryLanguage_fragment)) )
    	        {
    	            alt32 = 7;
    	        }
    	        else 
    	        {
    	            if (state.backtracking > 0) {state.failed = true; return retval;}
    	            NoViableAltException nvae_d32s4 =
    	                new NoViableAltException("", 44, 4, input, 2);

    	            throw nvae_d32s4;
    	        }
    	        }
    	        break;
    	    case GUIDLITERAL:
    	    	{
    	        int LA32_5 = input.LA(2);

    	        if ( (EvaluatePredicate(synpred59_QueryLanguage_fragment)) )
    	        {
    	            alt32 = 1;
    	        }
    	        else if ( (EvaluatePredicate(synpred61_QueryLanguage_fragment)) )
    	        {
    	            alt32 = 3;
    	        }
    	        else if ( (EvaluatePredicate(synpred65_QueryLanguage_fragment)) )
    	        {
    	            alt32 = 7;
    	        }
    	        else 
    	        {
    	            if (state.backtracking > 0) {state.failed = true; return retval;}
    	            NoViableAltException nvae_d32s5 =
    	                new NoViableAltException("", 44, 5, input, 2);

    	            throw nvae_d32s5;
    	        }
    	        }
    	        break;
    	    case 98:
    	    	{
    	        int LA32_6 = input.LA(2);

    	        if ( (EvaluatePredicate(synpred59_QueryLanguage_fragment)) )
    	        {
    	            alt32 = 1;
    	        }
    	        else if ( (EvaluatePredicate(synpred61_QueryLanguage_fragment)) )
    	        {
    	            alt32 = 3;
    	        }
    	        else if ( (EvaluatePredicate(synpred65_QueryLanguage_fragment)) )
    	        {
    	            alt32 = 7;
    	        }
    	        else 
    	        {
    	            if (state.backtracking > 0) {state.failed = true; return retval;}
    	            NoViableAltException nvae_d32s6 =
    	                new NoViableAltException("", 44, 6, input, 2);

    	            throw nvae_d32s6;
    	        }
    	        }
    	        break;
    	    case 9:
    	    	{
    	        int LA32_7 = input.LA(2);

    	        if ( (EvaluatePredicate(synpred59_QueryLanguage_fragment)) )
    	        {
    	            alt32 = 1;
    	        }
    	        else if ( (EvaluatePredicate(synpred61_QueryLanguage_fragment)) )
    	        {
    	            alt32 = 3;
    	        }
    	        else if ( (EvaluatePredicate(synpred65_QueryLanguage_fragment)) )
    	        {
    	            alt32 = 7;
    	        }
    	        else 
    	        {
    	            if (state.backtracking > 0) {state.failed = true; return retval;}
    	            NoViableAltException nvae_d32s7 =
    	                new NoViableAltException("", 44, 7, input, 2);

    	            throw nvae_d32s7;
    	        }
    	        }
    	        break;
    	    case 68:
    	    case 86:
    	    	{
    	        int LA32_8 = input.LA(2);

    	        if ( (EvaluatePredicate(synpred59_QueryLanguage_fragment)) )
    	        {
    	            alt32 = 1;
    	        }
    	        else if ( (EvaluatePredicate(synpred61_QueryLanguage_fragment)) )
    	        {
    	            alt32 = 3;
    	        }
    	        else if ( (EvaluatePredicate(synpred65_QueryLanguage_fragment)) )
    	        {
    	            alt32 = 7;
    	        }
    	        else 
    	        {
    	            if (state.backtracking > 0) {state.failed = true; return retval;}
    	            NoViableAltException nvae_d32s8 =
    	                new NoViableAltException("", 44, 8, input, 2);

    	            throw nvae_d32s8;
    	        }
    	        }
    	        break;
    	    case 103:
    	    case 104:
    	    	{
    	        int LA32_9 = input.LA(2);

    	        if ( (EvaluatePredicate(synpred59_QueryLanguage_fragment)) )
    	        {
    	            alt32 = 1;
    	        }
    	        else if ( (EvaluatePredicate(synpred61_QueryLanguage_fragment)) )
    	        {
    	            alt32 = 3;
    	        }
    	        else if ( (EvaluatePredicate(synpred65_QueryLanguage_fragment)) )
    	        {
    	            alt32 = 7;
    	        }
    	        else 
    	        {
    	            if (state.backtracking > 0) {state.failed = true; return retval;}
    	            NoViableAltException nvae_d32s9 =
    	                new NoViableAltException("", 44, 9, input, 2);

    	            throw nvae_d32s9;
    	        }
    	        }
    	        break;
    	    case 17:
    	    	{
    	        int LA32_10 = input.LA(2);

    	        if ( (EvaluatePredicate(synpred59_QueryLanguage_fragment)) )
    	        {
    	            alt32 = 1;
    	        }
    	        else if ( (EvaluatePredicate(synpred61_QueryLanguage_fragment)) )
    	        {
    	            alt32 = 3;
    	        }
    	        else if ( (EvaluatePredicate(synpred65_QueryLanguage_fragment)) )
    	        {
    	            alt32 = 7;
    	        }
    	        else 
    	        {
    	            if (state.backtracking > 0) {state.failed = true; return retval;}
    	            NoViableAltException nvae_d32s10 =
    	                new NoViableAltException("", 44, 10, input, 2);

    	            throw nvae_d32s10;
    	        }
    	        }
    	        break;
    	    case 16:
    	    	{
    	        int LA32_11 = input.LA(2);

    	        if ( (EvaluatePredicate(synpred59_QueryLanguage_fragment)) )
    	        {
    	            alt32 = 1;
    	        }
    	        else if ( (EvaluatePredicate(synpred61_QueryLanguage_fragment)) )
    	        {
    	            alt32 = 3;
    	        }
    	        else if ( (EvaluatePredicate(synpred65_QueryLanguage_fragment)) )
    	        {
    	            alt32 = 7;
    	        }
    	        else 
    	        {
    	            if (state.backtracking > 0) {state.failed = true; return retval;}
    	            NoViableAltException nvae_d32s11 =
    	                new NoViableAltException("", 44, 11, input, 2);

    	            throw nvae_d32s11;
    	        }
    	        }
    	        break;
    	    case 101:
    	    	{
    	        int LA32_12 = input.LA(2);

    	        if ( (EvaluatePredicate(synpred59_QueryLanguage_fragment)) )
    	        {
    	            alt32 = 1;
    	        }
    	        else if ( (EvaluatePredicate(synpred61_QueryLanguage_fragment)) )
    	        {
    	            alt32 = 3;
    	        }
    	        else if ( (EvaluatePredicate(synpred65_QueryLanguage_fragment)) )
    	        {
    	            alt32 = 7;
    	        }
    	        else 
    	        {
    	            if (state.backtracking > 0) {state.failed = true; return retval;}
    	            NoViableAltException nvae_d32s12 =
    	                new NoViableAltException("", 44, 12, input, 2);

    	            throw nvae_d32s12;
    	        }
    	        }
    	        break;
    	    // These five token types can start an aggregationFunctionCall, which is tried only
    	    // after conditionalOrExpression fails.
    	    case 7:
    	    case 15:
    	    case 64:
    	    case 67:
    	    case 99:
    	    	{
    	        int LA32_13 = input.LA(2);

    	        if ( (EvaluatePredicate(synpred59_QueryLanguage_fragment)) )
    	        {
    	            alt32 = 1;
    	        }
    	        else if ( (EvaluatePredicate(synpred62_QueryLanguage_fragment)) )
    	        {
    	            alt32 = 4;
    	        }
    	        else 
    	        {
    	            if (state.backtracking > 0) {state.failed = true; return retval;}
    	            NoViableAltException nvae_d32s13 =
    	                new NoViableAltException("", 44, 13, input, 2);

    	            throw nvae_d32s13;
    	        }
    	        }
    	        break;
    	    // COUNT gets the same two-way choice as the five token types above, resolved in the
    	    // same order.
    	    case COUNT:
    	    	{
    	        int LA32_14 = input.LA(2);

    	        if ( (EvaluatePredicate(synpred59_QueryLanguage_fragment)) )
    	        {
    	            alt32 = 1;
    	        }
    	        else if ( (EvaluatePredicate(synpred62_QueryLanguage_fragment)) )
    	        {
    	            alt32 = 4;
    	        }
    	        else 
    	        {
    	            if (state.backtracking > 0) {state.failed = true; return retval;}
    	            NoViableAltException nvae_d32s14 =
    	                new NoViableAltException("", 44, 14, input, 2);

    	            throw nvae_d32s14;
    	        }
    	        }
    	        break;
    	    // For this token type the only fallback after conditionalOrExpression is
    	    // environmentAccess.
    	    case 25:
    	    	{
    	        int LA32_15 = input.LA(2);

    	        if ( (EvaluatePredicate(synpred59_QueryLanguage_fragment)) )
    	        {
    	            alt32 = 1;
    	        }
    	        else if ( (EvaluatePredicate(synpred66_QueryLanguage_fragment)) )
    	        {
    	            alt32 = 8;
    	        }
    	        else 
    	        {
    	            if (state.backtracking > 0) {state.failed = true; return retval;}
    	            NoViableAltException nvae_d32s15 =
    	                new NoViableAltException("", 44, 15, input, 2);

    	            throw nvae_d32s15;
    	        }
    	        }
    	        break;
    	    // For this token type the only fallback after conditionalOrExpression is
    	    // parameterAccess.
    	    case 112:
    	    	{
    	        int LA32_16 = input.LA(2);

    	        if ( (EvaluatePredicate(synpred59_QueryLanguage_fragment)) )
    	        {
    	            alt32 = 1;
    	        }
    	        else if ( (EvaluatePredicate(synpred67_QueryLanguage_fragment)) )
    	        {
    	            alt32 = 9;
    	        }
    	        else 
    	        {
    	            if (state.backtracking > 0) {state.failed = true; return retval;}
    	            NoViableAltException nvae_d32s16 =
    	                new NoViableAltException("", 44, 16, input, 2);

    	            throw nvae_d32s16;
    	        }
    	        }
    	        break;
    	    // No other alternative can start with this token type, so conditionalOrExpression is
    	    // chosen directly without running a predicate.
    	    case 35:
    	    	{
    	        alt32 = 1;
    	        }
    	        break;
    	    // This case has no error branch. If the conditionalOrExpression predicate fails, set
    	    // is chosen unconditionally, and any mismatch is then reported from inside set().
    	    case 92:
    	    	{
    	        int LA32_18 = input.LA(2);

    	        if ( (EvaluatePredicate(synpred59_QueryLanguage_fragment)) )
    	        {
    	            alt32 = 1;
    	        }
    	        else 
    	        {
    	            alt32 = 10;
    	        }
    	        }
    	        break;
    		// Any other first token starts none of the ten alternatives. The error is raised after
    		// looking at only one token, which is why the last argument below is 1.
    		default:
    		    if (state.backtracking > 0) {state.failed = true; return retval;}
    		    NoViableAltException nvae_d32s0 =
    		        new NoViableAltException("", 44, 0, input, 1);

    		    throw nvae_d32s0;
    	    }

    	    // The chosen alternative now runs for real. Every alternative follows the same pattern
    	    // of calling one subrule and adding that subrule's tree as the only child.
    	    switch (alt32) 
    	    {
    	        case 1 :
    	            // D:\\Visual Studio 2008 Projects\\DaldaVia Components\\DaldaViaDataLayer\\QueryLanguage\\QueryLanguage.g:122:4: conditionalOrExpression
    	            {
    	            	// Nil creates an empty list node. Because it ends up with exactly one
    	            	// child, RulePostProcessing collapses it to that child, so expression adds
    	            	// no node of its own to the tree.
    	            	root_0 = (object)adaptor.Nil();

    	            	// PushFollow records which tokens may follow the subrule so the runtime
    	            	// can use them in error recovery. PopFollow removes the entry once the
    	            	// subrule returns normally.
    	            	PushFollow(Follow._conditionalOrExpression_in_expression2547);
    	            	conditionalOrExpression77 = conditionalOrExpression();
    	            	PopFollow();
    	            	// The state is checked right after the call because, inside a speculative
    	            	// parse, the subrule signals failure only through this flag and not
    	            	// through an exception.
    	            	if (state.failed) return retval;
    	            	// Trees are attached only when not backtracking. During a speculative
    	            	// parse the subrule builds no tree, so there would be nothing to add.
    	            	if ( state.backtracking == 0 )
    	            	adaptor.AddChild(root_0, conditionalOrExpression77.Tree);

    	            }
    	            break;
    	        case 2 :
    	            // D:\\Visual Studio 2008 Projects\\DaldaVia Components\\DaldaViaDataLayer\\QueryLanguage\\QueryLanguage.g:123:4: nestedStatement
    	            {
    	            	root_0 = (object)adaptor.Nil();

    	            	PushFollow(Follow._nestedStatement_in_expression2553);
    	            	nestedStatement78 = nestedStatement();
    	            	PopFollow();
    	            	if (state.failed) return retval;
    	            	if ( state.backtracking == 0 )
    	            	adaptor.AddChild(root_0, nestedStatement78.Tree);

    	            }
    	            break;
    	        case 3 :
    	            // D:\\Visual Studio 2008 Projects\\DaldaVia Components\\DaldaViaDataLayer\\QueryLanguage\\QueryLanguage.g:124:4: functionCall
    	            {
    	            	root_0 = (object)adaptor.Nil();

    	            	PushFollow(Follow._functionCall_in_expression2559);
    	            	functionCall79 = functionCall();
    	            	PopFollow();
    	            	if (state.failed) return retval;
    	            	if ( state.backtracking == 0 )
    	            	adaptor.AddChild(root_0, functionCall79.Tree);

    	            }
    	            break;
    	        case 4 :
    	            // D:\\Visual Studio 2008 Projects\\DaldaVia Components\\DaldaViaDataLayer\\QueryLanguage\\QueryLanguage.g:125:4: aggregationFunctionCall
    	            {
    	            	root_0 = (object)adaptor.Nil();

    	            	PushFollow(Follow._aggregationFunctionCall_in_expression2565);
    	            	aggregationFunctionCall80 = aggregationFunctionCall();
    	            	PopFollow();
    	            	if (state.failed) return retval;
    	            	if ( state.backtracking == 0 )
    	            	adaptor.AddChild(root_0, aggregationFunctionCall80.Tree);

    	            }
    	            break;
    	        case 5 :
    	            // D:\\Visual Studio 2008 Projects\\DaldaVia Components\\DaldaViaDataLayer\\QueryLanguage\\QueryLanguage.g:126:4: parenthesizedExpression
    	            {
    	            	root_0 = (object)adaptor.Nil();

    	            	PushFollow(Follow._parenthesizedExpression_in_expression2571);
    	            	parenthesizedExpression81 = parenthesizedExpression();
    	            	PopFollow();
    	            	if (state.failed) return retval;
    	            	if ( state.backtracking == 0 )
    	            	adaptor.AddChild(root_0, parenthesizedExpression81.Tree);

    	            }
    	            break;
    	        case 6 :
    	            // D:\\Visual Studio 2008 Projects\\DaldaVia Components\\DaldaViaDataLayer\\QueryLanguage\\QueryLanguage.g:127:4: memberAccess
    	            {
    	            	root_0 = (object)adaptor.Nil();

    	            	PushFollow(Follow._memberAccess_in_expression2577);
    	            	memberAccess82 = memberAccess();
    	            	PopFollow();
    	            	if (state.failed) return retval;
    	            	if ( state.backtracking == 0 )
    	            	adaptor.AddChild(root_0, memberAccess82.Tree);

    	            }
    	            break;
    	        case 7 :
    	            // D:\\Visual Studio 2008 Projects\\DaldaVia Components\\DaldaViaDataLayer\\QueryLanguage\\QueryLanguage.g:128:4: literal
    	            {
    	            	root_0 = (object)adaptor.Nil();

    	            	PushFollow(Follow._literal_in_expression2583);
    	            	literal83 = literal();
    	            	PopFollow();
    	            	if (state.failed) return retval;
    	            	if ( state.backtracking == 0 )
    	            	adaptor.AddChild(root_0, literal83.Tree);

    	            }
    	            break;
    	        case 8 :
    	            // D:\\Visual Studio 2008 Projects\\DaldaVia Components\\DaldaViaDataLayer\\QueryLanguage\\QueryLanguage.g:129:4: environmentAccess
    	            {
    	            	root_0 = (object)adaptor.Nil();

    	            	PushFollow(Follow._environmentAccess_in_expression2589);
    	            	environmentAccess84 = environmentAccess();
    	            	PopFollow();
    	            	if (state.failed) return retval;
    	            	if ( state.backtracking == 0 )
    	            	adaptor.AddChild(root_0, environmentAccess84.Tree);

    	            }
    	            break;
    	        case 9 :
    	            // D:\\Visual Studio 2008 Projects\\DaldaVia Components\\DaldaViaDataLayer\\QueryLanguage\\QueryLanguage.g:130:4: parameterAccess
    	            {
    	            	root_0 = (object)adaptor.Nil();

    	            	PushFollow(Follow._parameterAccess_in_expression2595);
    	            	parameterAccess85 = parameterAccess();
    	            	PopFollow();
    	            	if (state.failed) return retval;
    	            	if ( state.backtracking == 0 )
    	            	adaptor.AddChild(root_0, parameterAccess85.Tree);

    	            }
    	            break;
    	        case 10 :
    	            // D:\\Visual Studio 2008 Projects\\DaldaVia Components\\DaldaViaDataLayer\\QueryLanguage\\QueryLanguage.g:131:4: set
    	            {
    	            	root_0 = (object)adaptor.Nil();

    	            	PushFollow(Follow._set_in_expression2601);
    	            	set86 = set();
    	            	PopFollow();
    	            	if (state.failed) return retval;
    	            	if ( state.backtracking == 0 )
    	            	adaptor.AddChild(root_0, set86.Tree);

    	            }
    	            break;

    	    }
    	    // Stop is the last token consumed by the chosen alternative, which is LT(-1) after the
    	    // subrule returns.
    	    retval.Stop = input.LT(-1);

    	    // The rule's tree is finished only in a real parse. SetTokenBoundaries stores the
    	    // Start-to-Stop token range on the node so later stages can map it back to source
    	    // positions.
    	    if ( state.backtracking == 0 )
    	    {	retval.Tree = (object)adaptor.RulePostProcessing(root_0);
    	    	adaptor.SetTokenBoundaries(retval.Tree, (IToken) retval.Start, (IToken) retval.Stop);}
    	    }
    	    catch (RecognitionException re) 
    	    {
    	 
    	       // The catch replaces the RecognitionException with an AntlrSyntaxException. That
    	       // exception carries a general message from the resources, the original exception,
    	       // the input text, the line and index, a readable message, the chain of grammar
    	       // rules that were active, and the offending token.
    	       string exceptionMessage = global::DaldaVia.Data.QueryLanguage.Properties.Resource.QueryLanguage_RecognitionException;
    	       RecognitionException exceptionArgument = re;
    	       // ToString on the token stream gives the text of the input, so the exception can
    	       // show the whole query next to the position of the error.
    	       string exceptionMessageInput = input.ToString();
    	       int exceptionMessageLine = re.Line;
    	       int exceptionMessageIndex = re.Index;
    	       // This format string receives six arguments in this order: the name of the
    	       // unexpected type, the name of the type of the offending token, the line, the start
    	       // character index, the stop character index, and the token text.
    	       string exceptionMessageFormat = global::DaldaVia.Data.QueryLanguage.Properties.Resource.QueryLanguage_RecognitionExceptionFriendly;
    	       object[] exceptionMessageArguments = new object[6] { re.UnexpectedType != -1 ? tokenNames[re.UnexpectedType] : "unknown", 
    	        re.Token.Type != -1 ? tokenNames[re.Token.Type] : "unknown", 
    	        re.Line, 
    	        ((CommonToken)re.Token).StartIndex != -1 ? ((CommonToken)re.Token).StartIndex.ToString() : "unknown", 
    	        ((CommonToken)re.Token).StopIndex != -1 ? ((CommonToken)re.Token).StopIndex.ToString() : "unknown", 
    	        re.Token.Text };
    	       // GetRuleInvocationStack walks a stack trace taken from the exception and picks out
    	       // the methods marked with GrammarRule. This yields the chain of grammar rules that
    	       // were active when the error occurred, for example expression inside
    	       // parenthesizedExpression.
    	       string exceptionMessageRuleStack = GetRuleInvocationStack(new System.Diagnostics.StackTrace(re));
    	       string exceptionMessageToken = re.Token.ToString();

    	       // The readable message is formatted here, after all six arguments have been
    	       // collected. Callers therefore receive AntlrSyntaxException rather than the
    	       // runtime's own exception types.
    	       throw new AntlrSyntaxException(exceptionMessage, exceptionArgument, exceptionMessageInput, exceptionMessageLine, exceptionMessageIndex, string.Format(exceptionMessageFormat, exceptionMessageArguments), exceptionMessageRuleStack, exceptionMessageToken);
    	    }
    	    finally 
    	    {
    	    	// The outcome is recorded only during a speculative parse. Because this runs in
    	    	// finally, failed attempts are recorded under rule 31 as well as successful ones,
    	    	// and each later attempt at the same start index is answered from the memo.
    	    	if ( state.backtracking > 0 ) 
    	    	{ 
    	    	    Memoize(input, 31, expression_StartIndex); 
    	    	}
    	    }
    	    // After a successful real parse, retval holds the single child tree of the chosen
    	    // alternative. After a speculative parse it holds only the Start and Stop tokens.
    	    return retval;
    }


    // $ANTLR start "parenthesizedExpression"
    // D:\\Visual Studio 2008 Projects\\DaldaVia Components\\DaldaViaDataLayer\\QueryLanguage\\QueryLanguage.g:408:1: parenthesizedExpression : LEFTROUNDBR expression RIGHTROUNDBR ;
    [GrammarRule("parenthesizedExpression")]
    private AstParserRuleReturnScope<object, IToken> parenthesizedExpression()
    {
    	// The result scope follows the same pattern as in expression. Start is captured before the
    	// opening bracket is consumed, so the boundaries include both brackets.
    	AstParserRuleReturnScope<object, IToken> retval = new AstParserRuleReturnScope<object, IToken>();
    	retval.Start = input.LT(1);
    	int parenthesizedExpression_StartIndex = input.Index;
    	object root_0 = null;

    	IToken LEFTROUNDBR308 = default(IToken);
    	IToken RIGHTROUNDBR310 = default(IToken);
    	AstParserRuleReturnScope<object, IToken> expression309 = default(AstParserRuleReturnScope<object, IToken>);

    	try 
    	{
    	    // The memo for this rule is kept under index 32. It lets repeated speculative checks
    	    // at the same start index reuse the earlier outcome.
    	    if ( (state.backtracking > 0) && AlreadyParsedRule(input, 32) ) 
    	    {
    	    	 return retval; 
    	    }
    	    // D:\\Visual Studio 2008 Projects\\DaldaVia Components\\DaldaViaDataLayer\\QueryLanguage\\QueryLanguage.g:409:3: ( LEFTROUNDBR expression RIGHTROUNDBR )
    	    // D:\\Visual Studio 2008 Projects\\DaldaVia Components\\DaldaViaDataLayer\\QueryLanguage\\QueryLanguage.g:409:5: LEFTROUNDBR expression RIGHTROUNDBR
    	    {
    	    	// Only the inner expression is added under this nil root, and the two bracket
    	    	// tokens are never added. For "(x)" the result is therefore just the tree for x,
    	    	// and the grouping shows only in the tree's shape.
    	    	root_0 = (object)adaptor.Nil();

    	    	// Match consumes the next token if it has the expected type. On a mismatch during
    	    	// backtracking it only sets state.failed, and the check on the same line turns
    	    	// that into an early return.
    	    	LEFTROUNDBR308=(IToken)Match(input,LEFTROUNDBR,Follow._LEFTROUNDBR_in_parenthesizedExpression2612); if (state.failed) return retval;
    	    	PushFollow(Follow._expression_in_parenthesizedExpression2615);
    	    	// This recursive call into expression is what allows nesting. For example, "((1))"
    	    	// passes through this rule twice before expression reaches the literal.
    	    	expression309 = expression();
    	    	PopFollow();
    	    	if (state.failed) return retval;
    	    	if ( state.backtracking == 0 )
    	    	adaptor.AddChild(root_0, expression309.Tree);
    	    	// The closing bracket must come right after the inner expression ends. If
    	    	// expression stops before reaching it, the mismatch is reported here.
    	    	RIGHTROUNDBR310=(IToken)Match(input,RIGHTROUNDBR,Follow._RIGHTROUNDBR_in_parenthesizedExpression2617); if (state.failed) return retval;

    	    }
    	    // Stop is the closing bracket just matched, so the token range of the result spans
    	    // from the opening bracket to the closing one.
    	    retval.Stop = input.LT(-1);

    	    if ( state.backtracking == 0 )
    	    {	retval.Tree = (object)adaptor.RulePostProcessing(root_0);
    	    	adaptor.SetTokenBoundaries(retval.Tree, (IToken) retval.Start, (IToken) retval.Stop);}
    	    }
    	    catch (RecognitionException re) 
    	    {
    	 
    	       // The error handling is the same as in expression. Its rule stack will include
    	       // parenthesizedExpression as well as the expression call that led to it.
    	       string exceptionMessage = global::DaldaVia.Data.QueryLanguage.Properties.Resource.QueryLanguage_RecognitionException;
    	       RecognitionException exceptionArgument = re;
    	       string exceptionMessageInput = input.ToString();
    	       int exceptionMessageLine = re.Line;
    	       int exceptionMessageIndex = re.Index;
    	       string exceptionMessageFormat = global::DaldaVia.Data.QueryLanguage.Properties.Resource.QueryLanguage_RecognitionExceptionFriendly;
    	       object[] exceptionMessageArguments = new object[6] { re.UnexpectedType != -1 ? tokenNames[re.UnexpectedType] : "unknown", 
    	        re.Token.Type != -1 ? tokenNames[re.Token.Type] : "unknown", 
    	        re.Line, 
    	        ((CommonToken)re.Token).StartIndex != -1 ? ((CommonToken)re.Token).StartIndex.ToString() : "unknown", 
    	        ((CommonToken)re.Token).StopIndex != -1 ? ((CommonToken)re.Token).StopIndex.ToString() : "unknown", 
    	        re.Token.Text };
    	       string exceptionMessageRuleStack = GetRuleInvocationStack(new System.Diagnostics.StackTrace(re));
    	       string exceptionMessageToken = re.Token.ToString();

    	       throw new AntlrSyntaxException(exceptionMessage, exceptionArgument, exceptionMessageInput, exceptionMessageLine, exceptionMessageIndex, string.Format(exceptionMessageFormat, exceptionMessageArguments), exceptionMessageRuleStack, exceptionMessageToken);
    	    }
    	    finally 
    	    {
    	    	// The outcome of a speculative attempt is stored under rule 32 and the bracket's
    	    	// start index.
    	    	if ( state.backtracking > 0 ) 
    	    	{ 
    	    	    Memoize(input, 32, parenthesizedExpression_StartIndex); 
    	    	}
    	    }
    	    return retval;
    }


    // $ANTLR start "memberAccess"
    // D:\\Visual Studio 2008 Projects\\DaldaVia Components\\DaldaViaDataLayer\\QueryLanguage\\QueryLanguage.g:412:1: memberAccess : IDENTIFIER ( DOT IDENTIFIER )+ -> ^( MEMBERACCESS ( IDENTIFIER )+ ) ;
    [GrammarRule("memberAccess")]
    private AstParserRuleReturnScope<object, IToken> memberAccess()
    {
    	// Start is the first identifier, and Stop will be the last identifier of the dotted path.
    	AstParserRuleReturnScope<object, IToken> retval = new AstParserRuleReturnScope<object, IToken>();
    	retval.Start = input.LT(1);
    	int memberAccess_StartIndex = input.Index;
    	object root_0 = null;

    	IToken IDENTIFIER311 = default(IToken);
    	IToken DOT312 = default(IToken);
    	IToken IDENTIFIER313 = default(IToken);

    	// Matched tokens are collected in these streams so the rewrite step can rebuild them into
    	// a new tree. The rewrite only takes from the IDENTIFIER stream, so the dots do not appear
    	// in the result.
    	RewriteRuleTokenStream stream_DOT = new RewriteRuleTokenStream(adaptor,"token DOT");
    	RewriteRuleTokenStream stream_IDENTIFIER = new RewriteRuleTokenStream(adaptor,"token IDENTIFIER");

    	try 
    	{
    	    // The memo for this rule is kept under index 33, and it is checked only while
    	    // backtracking.
    	    if ( (state.backtracking > 0) && AlreadyParsedRule(input, 33) ) 
    	    {
    	    	 return retval; 
    	    }
    	    // D:\\Visual Studio 2008 Projects\\DaldaVia Components\\DaldaViaDataLayer\\QueryLanguage\\QueryLanguage.g:413:3: ( IDENTIFIER ( DOT IDENTIFIER )+ -> ^( MEMBERACCESS ( IDENTIFIER )+ ) )
    	    // D:\\Visual Studio 2008 Projects\\DaldaVia Components\\DaldaViaDataLayer\\QueryLanguage\\QueryLanguage.g:413:3: IDENTIFIER ( DOT IDENTIFIER )+
    	    {
    	    	// The path must begin with an identifier. Anything else fails here before the loop
    	    	// is reached.
    	    	IDENTIFIER311=(IToken)Match(input,IDENTIFIER,Follow._IDENTIFIER_in_memberAccess2631); if (state.failed) return retval; 
    	    	if ( (state.backtracking==0) ) 
    	    	{
    	    	 	// Tokens are collected only in a real parse, because the rewrite that uses
    	    	 	// them also runs only then.
    	    	 	stream_IDENTIFIER.Add(IDENTIFIER311);

    	    	}

    	    	// D:\\Visual Studio 2008 Projects\\DaldaVia Components\\DaldaViaDataLayer\\QueryLanguage\\QueryLanguage.g:414:3: ( DOT IDENTIFIER )+
    	    	int cnt33 = 0;
    	    	// The loop matches one or more pairs of a dot followed by an identifier. cnt33
    	    	// counts how many pairs have been matched so far.
    	    	try
    	    	{
    	    	    	while ( true )
    	    	    	{
    	    	    	    int alt33 = 2;
    	    	    	    int LA33_0 = input.LA(1);

    	    	    	    // Another pair is taken only when the next two tokens are a dot and an
    	    	    	    // identifier and synpred68 also succeeds. Otherwise the loop stops and
    	    	    	    // leaves the dot for the caller to consume.
    	    	    	    if ( (LA33_0 == DOT) )
    	    	    	    {
    	    	    	        int LA33_1 = input.LA(2);

    	    	    	        if ( (LA33_1 == IDENTIFIER) )
    	    	    	        {
    	    	    	            int LA33_3 = input.LA(3);

    	    	    	            if ( (EvaluatePredicate(synpred68_QueryLanguage_fragment)) )
    	    	    	            {
    	    	    	                alt33 = 1;
    	    	    	            }

    	    	    	        }

    	    	    	    }


    	    	    	    // For "a.b.c" this branch runs twice, for ".b" and then ".c". On the
    	    	    	    // third pass the next token is not a dot, so alt33 remains 2.
    	    	    	    if ( alt33 == 1 )
    	    	    	    {
    	    	    	        // D:\\Visual Studio 2008 Projects\\DaldaVia Components\\DaldaViaDataLayer\\QueryLanguage\\QueryLanguage.g:414:4: DOT IDENTIFIER
    	    	    	        DOT312=(IToken)Match(input,DOT,Follow._DOT_in_memberAccess2635); if (state.failed) return retval; 
    	    	    	        if ( (state.backtracking==0) ) 
    	    	    	        {
    	    	    	         	stream_DOT.Add(DOT312);

    	    	    	        }

    	    	    	        IDENTIFIER313=(IToken)Match(input,IDENTIFIER,Follow._IDENTIFIER_in_memberAccess2637); if (state.failed) return retval; 
    	    	    	        if ( (state.backtracking==0) ) 
    	    	    	        {
    	    	    	         	stream_IDENTIFIER.Add(IDENTIFIER313);

    	    	    	        }
    	    	    	    }
    	    	    	    else
    	    	    	    {
    	    	    	        // Once at least one pair has been matched, stopping is the normal
    	    	    	        // way out of the loop.
    	    	    	        if (cnt33 >= 1)
    	    	    	        {
    	    	    	            break;
    	    	    	        }
    	    	    	        // With no pair at all, as for a bare "a", the rule fails: it
    	    	    	        // returns with state.failed during backtracking and throws
    	    	    	        // EarlyExitException otherwise. A lone identifier is therefore
    	    	    	        // never a memberAccess.
    	    	    	        if (state.backtracking > 0) {state.failed = true; return retval;}
    	    	    	        EarlyExitException eee =
    	    	    	            new EarlyExitException(45, input);
    	    	    	        throw eee;
    	    	    	    }
    	    	    	    cnt33++;
    	    	    	}

    	    	}
    	    	finally 
    	    	{
    	    	}



    	    	// AST REWRITE
    	    	// elements:          IDENTIFIER
    	    	// token labels:      
    	    	// rule labels:       retval
    	    	// token list labels: 
    	    	// rule list labels:  
    	    	// wildcard labels: 
    	    	if ( (state.backtracking==0) ) {
    	    	retval.Tree = root_0;
    	    	RewriteRuleSubtreeStream stream_retval = new RewriteRuleSubtreeStream(adaptor, "rule retval", retval!=null ? retval.Tree : null);

    	    	// The rewrite builds its output under a fresh nil root. The plain token list
    	    	// matched above is not used as the tree.
    	    	root_0 = (object)adaptor.Nil();
    	    	// 415:3: -> ^( MEMBERACCESS ( IDENTIFIER )+ )
    	    	{
    	    	    // D:\\Visual Studio 2008 Projects\\DaldaVia Components\\DaldaViaDataLayer\\QueryLanguage\\QueryLanguage.g:416:4: ^( MEMBERACCESS ( IDENTIFIER )+ )
    	    	    {
    	    	    object root_1 = (object)adaptor.Nil();
    	    	    // BecomeRoot makes a new MEMBERACCESS node, which has no source token of its
    	    	    // own, the parent of whatever is added to root_1.
    	    	    root_1 = (object)adaptor.BecomeRoot((object)adaptor.Create(MEMBERACCESS, "MEMBERACCESS"), root_1);

    	    	    // A successful match has added at least two identifiers by this point. The
    	    	    // check only stops a MEMBERACCESS node from being built without any children.
    	    	    if ( !(stream_IDENTIFIER.HasNext) ) {
    	    	        throw new RewriteEarlyExitException();
    	    	    }
    	    	    while ( stream_IDENTIFIER.HasNext )
    	    	    {
    	    	        // Each identifier becomes a child in source order. For example, "a.b.c"
    	    	        // yields ^(MEMBERACCESS a b c).
    	    	        adaptor.AddChild(root_1, stream_IDENTIFIER.NextNode());

    	    	    }
    	    	    // Reset rewinds the stream's read position, so the collected identifiers could
    	    	    // be read again if the rewrite needed them a second time.
    	    	    stream_IDENTIFIER.Reset();

    	    	    // The MEMBERACCESS subtree is the only child of root_0, so post-processing
    	    	    // below returns that subtree itself.
    	    	    adaptor.AddChild(root_0, root_1);
    	    	    }

    	    	}

    	    		retval.Tree = root_0;}
    	    }

    	    retval.Stop = input.LT(-1);

    	    // RulePostProcessing collapses the nil root that holds a single child into the
    	    // MEMBERACCESS node. SetTokenBoundaries then gives that node the range from the first
    	    // identifier to the last.
    	    if ( state.backtracking == 0 )
    	    {	retval.Tree = (object)adaptor.RulePostProcessing(root_0);
    	    	adaptor.SetTokenBoundaries(retval.Tree, (IToken) retval.Start, (IToken) retval.Stop);}
    	    }
    	    catch (RecognitionException re) 
    	    {
    	 
    	       // The error conversion matches the other rules. A missing identifier after a dot,
    	       // as in "a.", is reported from this catch.
    	       string exceptionMessage = global::DaldaVia.Data.QueryLanguage.Properties.Resource.QueryLanguage_RecognitionException;
    	       RecognitionException exceptionArgument = re;
    	       string exceptionMessageInput = input.ToString();
    	       int exceptionMessageLine = re.Line;
    	       int exceptionMessageIndex = re.Index;
    	       string exceptionMessageFormat = global::DaldaVia.Data.QueryLanguage.Properties.Resource.QueryLanguage_RecognitionExceptionFriendly;
    	       object[] exceptionMessageArguments = new object[6] { re.UnexpectedType != -1 ? tokenNames[re.UnexpectedType] : "unknown", 
    	        re.Token.Type != -1 ? tokenNames[re.Token.Type] : "unknown", 
    	        re.Line, 
    	        ((CommonToken)re.Token).StartIndex != -1 ? ((CommonToken)re.Token).StartIndex.ToString() : "unknown", 
    	        ((CommonToken)re.Token).StopIndex != -1 ? ((CommonToken)re.Token).StopIndex.ToString() : "unknown", 
    	        re.Token.Text };
    	       string exceptionMessageRuleStack = GetRuleInvocationStack(new System.Diagnostics.StackTrace(re));
    	       string exceptionMessageToken = re.Token.ToString();

    	       throw new AntlrSyntaxException(exceptionMessage, exceptionArgument, exceptionMessageInput, exceptionMessageLine, exceptionMessageIndex, string.Format(exceptionMessageFormat, exceptionMessageArguments), exceptionMessageRuleStack, exceptionMessageToken);
    	    }
    	    finally 
    	    {
    	    	// The outcome of a speculative attempt is stored under rule 33. This lets the
    	    	// predicate in expression and the loop's own predicate reuse the result at the
    	    	// same start index.
    	    	if ( state.backtracking > 0 ) 
    	    	{ 
    	    	    Memoize(input, 33, memberAccess_StartIndex); 
    	    	}
    	    }
    	    // In a real parse, retval holds the MEMBERACCESS tree. In a speculative parse it holds
    	    // only the token range that was matched.
    	    return retval;
    }
	}
}
