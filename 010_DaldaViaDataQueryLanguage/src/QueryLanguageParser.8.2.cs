/*
 * Recognizes five small constructs of the query grammar from the token stream and turns each into
 * a syntax-tree fragment: a one-token aggregate name, COUNT with empty brackets, SET with one or
 * two string literals, HASCHANGED with an identifier and three expressions, and a NEWWITHLITERAL
 * member list. Every rule method records its first token and returns early when speculative
 * parsing has already memoized it. It builds tree nodes only when state.backtracking is zero, then
 * stores its last consumed token and finished tree in its return object. The rules share the
 * parser's input, state and adaptor, and call expression and memberDeclaratorLiteral for nested
 * parts. A mismatch outside speculation surfaces as an AntlrSyntaxException, and during
 * speculation each rule writes a memo entry in its finally block.
 */
namespace DaldaVia.Data.QueryLanguage {


using System;
using Antlr.Runtime;
using IList 		= System.Collections.IList;
using ArrayList 	= System.Collections.ArrayList;
using Stack 		= Antlr.Runtime.Collections.StackList;

using IDictionary	= System.Collections.IDictionary;
using Hashtable 	= System.Collections.Hashtable;


public partial class QueryLanguageParser : Parser {

        	
    /// <summary>
    /// Accepts exactly one token whose type is in a fixed set of five and returns it as a single
    /// tree node; no nested rule is called.
    /// </summary>
    [Antlr.Runtime.GrammarRuleAttribute("parameterAggrFunction")]
    private QueryLanguageParser.parameterAggrFunction_return parameterAggrFunction() {   
        QueryLanguageParser.parameterAggrFunction_return retval = new QueryLanguageParser.parameterAggrFunction_return();
        // Start is the first lookahead token; together with Stop it later bounds the source span
        // recorded on the tree.
        retval.Start = input.LT(1);
        // The stream index must be read before anything is consumed, because the finally block
        // memoizes the outcome against this starting position.
        int parameterAggrFunction_StartIndex = input.Index;
        object root_0 = null;

        Antlr.Runtime.IToken set37 = null;

        object set37_tree=null;

        try {
            // Slot 39 is this rule's memo entry. While speculating, an earlier attempt at the same
            // position is reused instead of matching again; outside speculation memos are neither
            // read nor written here.
            if ( (state.backtracking > 0) && AlreadyParsedRule(input, 39) ) {
            	return retval; 
            }
            {
            	// A nil root collects the children; RulePostProcessing later removes it when it
            	// holds exactly one node.
            	root_0 = (object)adaptor.Nil();

            	set37 = (Antlr.Runtime.IToken)input.LT(1);
            	// One token of lookahead decides. Any of the five listed types is consumed as a
            	// single node, and any other type fails the rule without consuming anything.
            	if ( input.LA(1) == 7 || input.LA(1) == 15 || input.LA(1) == 64 || input.LA(1) == 67 || input.LA(1) == 99 ) {
            	    input.Consume();
            	    if ( state.backtracking == 0 ) adaptor.AddChild(root_0, (object)adaptor.Create(set37));
            	    // A successful match ends error-recovery mode and clears a failure flag left
            	    // by an earlier speculative attempt.
            	    state.errorRecovery = false;
            	    state.failed = false;
            	}
            	else {
            	    // While speculating, a mismatch is reported only through state.failed so the
            	    // caller can try another alternative; only a real parse throws.
            	    if ( state.backtracking > 0 ) {state.failed = true; return retval;}
            	    MismatchedSetException mse = new MismatchedSetException(null,input);
            	    throw mse;
            	}


            }

            // LT(-1) is the last consumed token, so Start to Stop covers exactly the tokens this
            // rule matched.
            retval.Stop = input.LT(-1);

            if ( (state.backtracking == 0) ) {
            	// With a single child under the nil root, post-processing hands back that child,
            	// so the result is just the token node.
            	retval.Tree = (object)adaptor.RulePostProcessing(root_0);
            	adaptor.SetTokenBoundaries(retval.Tree, retval.Start, retval.Stop);
            }
        }
        		catch (RecognitionException re) {
        		    // Turns any recognition error into AntlrSyntaxException with the whole input
        		    // text, line, index, rule invocation stack and a friendly message. Token types
        		    // of -1 and token positions of -1 are shown as unknown instead of being used
        		    // to index tokenNames or printed. Every rule in this class repeats the same
        		    // conversion, so a change to the message has to be made in each of them.
        		    throw new AntlrSyntaxException(Properties.Resource.QueryLanguage_RecognitionException, re, input.ToString(), re.Line, re.Index, String.Format(Properties.Resource.QueryLanguage_RecognitionExceptionFriendly, re.UnexpectedType != -1 ? tokenNames[re.UnexpectedType] : "unknown", re.Token.Type != -1 ? tokenNames[re.Token.Type] : "unknown", re.Line, ((CommonToken)re.Token).StartIndex != -1 ? ((CommonToken)re.Token).StartIndex.ToString() : "unknown", ((CommonToken)re.Token).StopIndex != -1 ? ((CommonToken)re.Token).StopIndex.ToString() : "unknown", re.Token.Text), BaseRecognizer.GetRuleInvocationStack(new System.Diagnostics.StackTrace(re)), re.Token.ToString());
        		}
        finally {
            // Memoizing in finally records success and failure alike at the start index, so a
            // later speculative retry of this rule at the same spot gets the known outcome at
            // once.
            if ( state.backtracking > 0 ) {
                Memoize(input, 39, parameterAggrFunction_StartIndex); 
            }
        }
        // After a speculative run Tree stays null, because trees are built only when backtracking
        // is zero.
        return retval;
    }


    /// <summary>
    /// Matches COUNT followed by an empty bracket pair. Only COUNT becomes a node, so the brackets
    /// leave no trace in the returned tree.
    /// </summary>
    [Antlr.Runtime.GrammarRuleAttribute("parameterLessAggrFunction")]
    private QueryLanguageParser.parameterLessAggrFunction_return parameterLessAggrFunction() {   
        QueryLanguageParser.parameterLessAggrFunction_return retval = new QueryLanguageParser.parameterLessAggrFunction_return();
        retval.Start = input.LT(1);
        int parameterLessAggrFunction_StartIndex = input.Index;
        object root_0 = null;

        Antlr.Runtime.IToken COUNT38 = null;
        Antlr.Runtime.IToken LEFTROUNDBR39 = null;
        Antlr.Runtime.IToken RIGHTROUNDBR40 = null;

        object COUNT38_tree=null;
        object LEFTROUNDBR39_tree=null;
        object RIGHTROUNDBR40_tree=null;

        try {
            // Slot 40 is this rule's memo entry.
            if ( (state.backtracking > 0) && AlreadyParsedRule(input, 40) ) {
            	return retval; 
            }
            // QueryLanguage.g:361:28: ( COUNT LEFTROUNDBR RIGHTROUNDBR )
            {
            	root_0 = (object)adaptor.Nil();

            	// Match consumes the token when its type agrees. On a mismatch it either sets
            	// state.failed while speculating or throws, so each Match is followed by a failed
            	// check that abandons the rule.
            	COUNT38=(Antlr.Runtime.IToken)Match(input,COUNT,Follow._COUNT_in_parameterLessAggrFunction3184); if (state.failed) return retval;
            	if ( state.backtracking == 0 ) {
            	COUNT38_tree = (object)adaptor.Create(COUNT38);
            	adaptor.AddChild(root_0, COUNT38_tree);
            	}
            	// Both bracket tokens are checked for syntax only and are never added to root_0.
            	LEFTROUNDBR39=(Antlr.Runtime.IToken)Match(input,LEFTROUNDBR,Follow._LEFTROUNDBR_in_parameterLessAggrFunction3186); if (state.failed) return retval;
            	RIGHTROUNDBR40=(Antlr.Runtime.IToken)Match(input,RIGHTROUNDBR,Follow._RIGHTROUNDBR_in_parameterLessAggrFunction3189); if (state.failed) return retval;

            }

            retval.Stop = input.LT(-1);

            if ( (state.backtracking == 0) ) {
            	// Example: COUNT ( ) yields a tree that is just the COUNT node, because the nil
            	// root has one child.
            	retval.Tree = (object)adaptor.RulePostProcessing(root_0);
            	adaptor.SetTokenBoundaries(retval.Tree, retval.Start, retval.Stop);
            }
        }
        		catch (RecognitionException re) {
        		    throw new AntlrSyntaxException(Properties.Resource.QueryLanguage_RecognitionException, re, input.ToString(), re.Line, re.Index, String.Format(Properties.Resource.QueryLanguage_RecognitionExceptionFriendly, re.UnexpectedType != -1 ? tokenNames[re.UnexpectedType] : "unknown", re.Token.Type != -1 ? tokenNames[re.Token.Type] : "unknown", re.Line, ((CommonToken)re.Token).StartIndex != -1 ? ((CommonToken)re.Token).StartIndex.ToString() : "unknown", ((CommonToken)re.Token).StopIndex != -1 ? ((CommonToken)re.Token).StopIndex.ToString() : "unknown", re.Token.Text), BaseRecognizer.GetRuleInvocationStack(new System.Diagnostics.StackTrace(re)), re.Token.ToString());
        		}
        finally {
            if ( state.backtracking > 0 ) {
                Memoize(input, 40, parameterLessAggrFunction_StartIndex); 
            }
        }
        return retval;
    }


    /// <summary>
    /// Parses SET with one or two bracketed string literals and rewrites the match into a tree
    /// rooted at the SET node, with the literals as children in source order.
    /// </summary>
    [Antlr.Runtime.GrammarRuleAttribute("set")]
    private QueryLanguageParser.set_return set() {   
        QueryLanguageParser.set_return retval = new QueryLanguageParser.set_return();
        retval.Start = input.LT(1);
        int set_StartIndex = input.Index;
        object root_0 = null;

        Antlr.Runtime.IToken SET41 = null;
        Antlr.Runtime.IToken LEFTROUNDBR42 = null;
        Antlr.Runtime.IToken STRINGLITERAL43 = null;
        Antlr.Runtime.IToken char_literal44 = null;
        Antlr.Runtime.IToken STRINGLITERAL45 = null;
        Antlr.Runtime.IToken RIGHTROUNDBR46 = null;

        object SET41_tree=null;
        object LEFTROUNDBR42_tree=null;
        object STRINGLITERAL43_tree=null;
        object char_literal44_tree=null;
        object STRINGLITERAL45_tree=null;
        object RIGHTROUNDBR46_tree=null;
        // Rewrite streams buffer the matched tokens during a real parse so the rewrite below can
        // take them out in order. They are filled only when backtracking is zero.
        Antlr.Runtime.Tree.RewriteRuleTokenStream stream_SET = new Antlr.Runtime.Tree.RewriteRuleTokenStream(adaptor,"token SET");
        Antlr.Runtime.Tree.RewriteRuleTokenStream stream_LEFTROUNDBR = new Antlr.Runtime.Tree.RewriteRuleTokenStream(adaptor,"token LEFTROUNDBR");
        Antlr.Runtime.Tree.RewriteRuleTokenStream stream_STRINGLITERAL = new Antlr.Runtime.Tree.RewriteRuleTokenStream(adaptor,"token STRINGLITERAL");
        Antlr.Runtime.Tree.RewriteRuleTokenStream stream_110 = new Antlr.Runtime.Tree.RewriteRuleTokenStream(adaptor,"token 110");
        Antlr.Runtime.Tree.RewriteRuleTokenStream stream_RIGHTROUNDBR = new Antlr.Runtime.Tree.RewriteRuleTokenStream(adaptor,"token RIGHTROUNDBR");
        try {
            // Slot 41 is this rule's memo entry.
            if ( (state.backtracking > 0) && AlreadyParsedRule(input, 41) ) {
            	return retval; 
            }
            // QueryLanguage.g:362:16: ( SET LEFTROUNDBR STRINGLITERAL ( T__110 STRINGLITERAL )? RIGHTROUNDBR -> ^( SET STRINGLITERAL ( STRINGLITERAL )? ) )
            // QueryLanguage.g:362:16: SET LEFTROUNDBR STRINGLITERAL ( T__110 STRINGLITERAL )? RIGHTROUNDBR
            {
            	SET41=(Antlr.Runtime.IToken)Match(input,SET,Follow._SET_in_set3201); if (state.failed) return retval; 
            	if ( (state.backtracking==0) ) stream_SET.Add(SET41);

            	LEFTROUNDBR42=(Antlr.Runtime.IToken)Match(input,LEFTROUNDBR,Follow._LEFTROUNDBR_in_set3203); if (state.failed) return retval; 
            	if ( (state.backtracking==0) ) stream_LEFTROUNDBR.Add(LEFTROUNDBR42);

            	STRINGLITERAL43=(Antlr.Runtime.IToken)Match(input,STRINGLITERAL,Follow._STRINGLITERAL_in_set3205); if (state.failed) return retval; 
            	if ( (state.backtracking==0) ) stream_STRINGLITERAL.Add(STRINGLITERAL43);

            	// QueryLanguage.g:364:143: ( T__110 STRINGLITERAL )?
            	int alt18 = 2;
            	// One token of lookahead picks the optional part. T__110 next means a second
            	// literal follows; anything else leaves alt18 at 2 and goes straight to the
            	// closing bracket.
            	int LA18_0 = input.LA(1);

            	if ( (LA18_0 == T__110) ) {
            	    alt18 = 1;
            	}
            	switch (alt18) 
            	{
            	    case 1 :
            	        // QueryLanguage.g:364:145: T__110 STRINGLITERAL
            	        {
            	        	// Once T__110 has been taken, a STRINGLITERAL must follow. A missing
            	        	// literal fails the whole rule rather than backing out of the option.
            	        	char_literal44=(Antlr.Runtime.IToken)Match(input,T__110,Follow._110_in_set3208); if (state.failed) return retval; 
            	        	if ( (state.backtracking==0) ) stream_110.Add(char_literal44);

            	        	STRINGLITERAL45=(Antlr.Runtime.IToken)Match(input,STRINGLITERAL,Follow._STRINGLITERAL_in_set3210); if (state.failed) return retval; 
            	        	// The second literal goes into the same stream as the first, which now
            	        	// holds two entries in source order.
            	        	if ( (state.backtracking==0) ) stream_STRINGLITERAL.Add(STRINGLITERAL45);


            	        }
            	        break;

            	}

            	// The closing bracket is required on both paths.
            	RIGHTROUNDBR46=(Antlr.Runtime.IToken)Match(input,RIGHTROUNDBR,Follow._RIGHTROUNDBR_in_set3214); if (state.failed) return retval; 
            	if ( (state.backtracking==0) ) stream_RIGHTROUNDBR.Add(RIGHTROUNDBR46);



            	// AST REWRITE
            	// elements:          STRINGLITERAL, STRINGLITERAL, SET
            	// rule labels:       retval
            	if ( (state.backtracking==0) ) {
            	// The rewrite starts again from a fresh nil root, so the tree built so far is
            	// replaced, not extended.
            	retval.Tree = root_0;
            	Antlr.Runtime.Tree.RewriteRuleSubtreeStream stream_retval = new Antlr.Runtime.Tree.RewriteRuleSubtreeStream(adaptor, "rule retval", retval!=null ? retval.Tree : null);

            	root_0 = (object)adaptor.Nil();
            	// 365:11: -> ^( SET STRINGLITERAL ( STRINGLITERAL )? )
            	{
            	    // QueryLanguage.g:365:14: ^( SET STRINGLITERAL ( STRINGLITERAL )? )
            	    {
            	    object root_1 = (object)adaptor.Nil();
            	    // The SET root is a node made from the matched SET token.
            	    root_1 = (object)adaptor.BecomeRoot(stream_SET.NextNode(), root_1);

            	    // The first NextNode yields the first literal, which the grammar requires to
            	    // be present.
            	    adaptor.AddChild(root_1, stream_STRINGLITERAL.NextNode());
            	    // QueryLanguage.g:365:34: ( STRINGLITERAL )?
            	    if ( stream_STRINGLITERAL.HasNext ) {
            	        // HasNext is true only when the optional second literal was matched.
            	        // Example: SET ( 'a' T__110 'b' ) gives SET with children 'a' and 'b',
            	        // while SET ( 'a' ) gives SET with the single child 'a'.
            	        adaptor.AddChild(root_1, stream_STRINGLITERAL.NextNode());

            	    }
            	    // Reset rewinds the stream cursor once the rewrite has taken what it needs.
            	    stream_STRINGLITERAL.Reset();

            	    adaptor.AddChild(root_0, root_1);
            	    }

            	}

            	// root_0 now wraps the single rewritten SET subtree, and the post-processing below
            	// strips that nil wrapper.
            	retval.Tree = root_0;}
            }

            retval.Stop = input.LT(-1);

            if ( (state.backtracking == 0) ) {
            	retval.Tree = (object)adaptor.RulePostProcessing(root_0);
            	adaptor.SetTokenBoundaries(retval.Tree, retval.Start, retval.Stop);
            }
        }
        		catch (RecognitionException re) {
        		    throw new AntlrSyntaxException(Properties.Resource.QueryLanguage_RecognitionException, re, input.ToString(), re.Line, re.Index, String.Format(Properties.Resource.QueryLanguage_RecognitionExceptionFriendly, re.UnexpectedType != -1 ? tokenNames[re.UnexpectedType] : "unknown", re.Token.Type != -1 ? tokenNames[re.Token.Type] : "unknown", re.Line, ((CommonToken)re.Token).StartIndex != -1 ? ((CommonToken)re.Token).StartIndex.ToString() : "unknown", ((CommonToken)re.Token).StopIndex != -1 ? ((CommonToken)re.Token).StopIndex.ToString() : "unknown", re.Token.Text), BaseRecognizer.GetRuleInvocationStack(new System.Diagnostics.StackTrace(re)), re.Token.ToString());
        		}
        finally {
            if ( state.backtracking > 0 ) {
                Memoize(input, 41, set_StartIndex); 
            }
        }
        return retval;
    }


    /// <summary>
    /// Parses HASCHANGED with an identifier and three expressions, separated by T__110 tokens
    /// inside brackets, and rewrites the match into a HASCHANGED node with four children: the
    /// identifier, then the three expression trees in source order.
    /// </summary>
    [Antlr.Runtime.GrammarRuleAttribute("hasChangedFunction")]
    private QueryLanguageParser.hasChangedFunction_return hasChangedFunction() {   
        QueryLanguageParser.hasChangedFunction_return retval = new QueryLanguageParser.hasChangedFunction_return();
        retval.Start = input.LT(1);
        int hasChangedFunction_StartIndex = input.Index;
        object root_0 = null;

        Antlr.Runtime.IToken HASCHANGED47 = null;
        Antlr.Runtime.IToken LEFTROUNDBR48 = null;
        Antlr.Runtime.IToken IDENTIFIER49 = null;
        Antlr.Runtime.IToken char_literal50 = null;
        Antlr.Runtime.IToken char_literal52 = null;
        Antlr.Runtime.IToken char_literal54 = null;
        Antlr.Runtime.IToken RIGHTROUNDBR56 = null;
        QueryLanguageParser.expression_return expression51 = default(QueryLanguageParser.expression_return);

        QueryLanguageParser.expression_return expression53 = default(QueryLanguageParser.expression_return);

        QueryLanguageParser.expression_return expression55 = default(QueryLanguageParser.expression_return);


        object HASCHANGED47_tree=null;
        object LEFTROUNDBR48_tree=null;
        object IDENTIFIER49_tree=null;
        object char_literal50_tree=null;
        object char_literal52_tree=null;
        object char_literal54_tree=null;
        object RIGHTROUNDBR56_tree=null;
        Antlr.Runtime.Tree.RewriteRuleTokenStream stream_HASCHANGED = new Antlr.Runtime.Tree.RewriteRuleTokenStream(adaptor,"token HASCHANGED");
        Antlr.Runtime.Tree.RewriteRuleTokenStream stream_LEFTROUNDBR = new Antlr.Runtime.Tree.RewriteRuleTokenStream(adaptor,"token LEFTROUNDBR");
        Antlr.Runtime.Tree.RewriteRuleTokenStream stream_IDENTIFIER = new Antlr.Runtime.Tree.RewriteRuleTokenStream(adaptor,"token IDENTIFIER");
        Antlr.Runtime.Tree.RewriteRuleTokenStream stream_110 = new Antlr.Runtime.Tree.RewriteRuleTokenStream(adaptor,"token 110");
        Antlr.Runtime.Tree.RewriteRuleTokenStream stream_RIGHTROUNDBR = new Antlr.Runtime.Tree.RewriteRuleTokenStream(adaptor,"token RIGHTROUNDBR");
        // Expression subtrees returned by the nested rule are queued here, and the rewrite takes
        // them out with NextTree in the order they were added.
        Antlr.Runtime.Tree.RewriteRuleSubtreeStream stream_expression = new Antlr.Runtime.Tree.RewriteRuleSubtreeStream(adaptor,"rule expression");
        try {
            // Slot 42 is this rule's memo entry.
            if ( (state.backtracking > 0) && AlreadyParsedRule(input, 42) ) {
            	return retval; 
            }
            // QueryLanguage.g:368:28: ( HASCHANGED LEFTROUNDBR IDENTIFIER T__110 expression T__110 expression T__110 expression RIGHTROUNDBR -> ^( HASCHANGED IDENTIFIER expression expression expression ) )
            // QueryLanguage.g:368:28: HASCHANGED LEFTROUNDBR IDENTIFIER T__110 expression T__110 expression T__110 expression RIGHTROUNDBR
            {
            	HASCHANGED47=(Antlr.Runtime.IToken)Match(input,HASCHANGED,Follow._HASCHANGED_in_hasChangedFunction3255); if (state.failed) return retval; 
            	if ( (state.backtracking==0) ) stream_HASCHANGED.Add(HASCHANGED47);

            	LEFTROUNDBR48=(Antlr.Runtime.IToken)Match(input,LEFTROUNDBR,Follow._LEFTROUNDBR_in_hasChangedFunction3257); if (state.failed) return retval; 
            	if ( (state.backtracking==0) ) stream_LEFTROUNDBR.Add(LEFTROUNDBR48);

            	IDENTIFIER49=(Antlr.Runtime.IToken)Match(input,IDENTIFIER,Follow._IDENTIFIER_in_hasChangedFunction3259); if (state.failed) return retval; 
            	if ( (state.backtracking==0) ) stream_IDENTIFIER.Add(IDENTIFIER49);

            	char_literal50=(Antlr.Runtime.IToken)Match(input,T__110,Follow._110_in_hasChangedFunction3261); if (state.failed) return retval; 
            	if ( (state.backtracking==0) ) stream_110.Add(char_literal50);

            	// PushFollow records what may follow the nested expression, for error recovery.
            	// The pointer is dropped right after the call so the follow stack stays balanced
            	// around every nested rule call.
            	PushFollow(Follow._expression_in_hasChangedFunction3263);
            	// expression consumes one full nested expression and returns its tree. If it fails
            	// while speculating, the failed check on the next lines stops this rule.
            	expression51 = expression();
            	state.followingStackPointer--;
            	if (state.failed) return retval;
            	if ( (state.backtracking==0) ) stream_expression.Add(expression51.Tree);
            	// Exactly three expressions are required; a missing separator or expression fails
            	// the rule, and no shorter form exists.
            	char_literal52=(Antlr.Runtime.IToken)Match(input,T__110,Follow._110_in_hasChangedFunction3265); if (state.failed) return retval; 
            	if ( (state.backtracking==0) ) stream_110.Add(char_literal52);

            	PushFollow(Follow._expression_in_hasChangedFunction3267);
            	expression53 = expression();
            	state.followingStackPointer--;
            	if (state.failed) return retval;
            	if ( (state.backtracking==0) ) stream_expression.Add(expression53.Tree);
            	char_literal54=(Antlr.Runtime.IToken)Match(input,T__110,Follow._110_in_hasChangedFunction3269); if (state.failed) return retval; 
            	if ( (state.backtracking==0) ) stream_110.Add(char_literal54);

            	PushFollow(Follow._expression_in_hasChangedFunction3271);
            	expression55 = expression();
            	state.followingStackPointer--;
            	if (state.failed) return retval;
            	if ( (state.backtracking==0) ) stream_expression.Add(expression55.Tree);
            	RIGHTROUNDBR56=(Antlr.Runtime.IToken)Match(input,RIGHTROUNDBR,Follow._RIGHTROUNDBR_in_hasChangedFunction3273); if (state.failed) return retval; 
            	if ( (state.backtracking==0) ) stream_RIGHTROUNDBR.Add(RIGHTROUNDBR56);



            	// AST REWRITE
            	// elements:          expression, expression, expression, HASCHANGED, IDENTIFIER
            	// rule labels:       retval
            	if ( (state.backtracking==0) ) {
            	retval.Tree = root_0;
            	Antlr.Runtime.Tree.RewriteRuleSubtreeStream stream_retval = new Antlr.Runtime.Tree.RewriteRuleSubtreeStream(adaptor, "rule retval", retval!=null ? retval.Tree : null);

            	// A fresh nil root replaces the flat tree before the rewrite is built.
            	root_0 = (object)adaptor.Nil();
            	// 369:11: -> ^( HASCHANGED IDENTIFIER expression expression expression )
            	{
            	    // QueryLanguage.g:369:13: ^( HASCHANGED IDENTIFIER expression expression expression )
            	    {
            	    object root_1 = (object)adaptor.Nil();
            	    // HASCHANGED becomes the root, so the identifier is child 0 and the
            	    // expressions are children 1 to 3.
            	    root_1 = (object)adaptor.BecomeRoot(stream_HASCHANGED.NextNode(), root_1);

            	    adaptor.AddChild(root_1, stream_IDENTIFIER.NextNode());
            	    // Each NextTree returns the next queued expression, and these three calls pair
            	    // with the three Add calls above, which keeps the argument order.
            	    adaptor.AddChild(root_1, stream_expression.NextTree());
            	    adaptor.AddChild(root_1, stream_expression.NextTree());
            	    adaptor.AddChild(root_1, stream_expression.NextTree());

            	    adaptor.AddChild(root_0, root_1);
            	    }

            	}

            	retval.Tree = root_0;}
            }

            retval.Stop = input.LT(-1);

            if ( (state.backtracking == 0) ) {
            	retval.Tree = (object)adaptor.RulePostProcessing(root_0);
            	adaptor.SetTokenBoundaries(retval.Tree, retval.Start, retval.Stop);
            }
        }
        		catch (RecognitionException re) {
        		    throw new AntlrSyntaxException(Properties.Resource.QueryLanguage_RecognitionException, re, input.ToString(), re.Line, re.Index, String.Format(Properties.Resource.QueryLanguage_RecognitionExceptionFriendly, re.UnexpectedType != -1 ? tokenNames[re.UnexpectedType] : "unknown", re.Token.Type != -1 ? tokenNames[re.Token.Type] : "unknown", re.Line, ((CommonToken)re.Token).StartIndex != -1 ? ((CommonToken)re.Token).StartIndex.ToString() : "unknown", ((CommonToken)re.Token).StopIndex != -1 ? ((CommonToken)re.Token).StopIndex.ToString() : "unknown", re.Token.Text), BaseRecognizer.GetRuleInvocationStack(new System.Diagnostics.StackTrace(re)), re.Token.ToString());
        		}
        finally {
            if ( state.backtracking > 0 ) {
                Memoize(input, 42, hasChangedFunction_StartIndex); 
            }
        }
        return retval;
    }

    // $ANTLR end "hasChangedFunction"

    // $ANTLR start "selectListLiteral"
    // QueryLanguage.g:371:1: selectListLiteral : NEWWITHLITERAL memberDeclaratorLiteral ( T__110 memberDeclaratorLiteral )* RIGHTCURLYBR ;

	[Antlr.Runtime.GrammarRuleAttribute("selectListLiteral")]
    private QueryLanguageParser.selectListLiteral_return selectListLiteral() {   
        // Builds a flat list rather than a rewritten tree: the NEWWITHLITERAL node followed by one
        // subtree for each memberDeclaratorLiteral, with the separators and the closing brace
        // dropped.
        QueryLanguageParser.selectListLiteral_return retval = new QueryLanguageParser.selectListLiteral_return();
        retval.Start = input.LT(1);
        int selectListLiteral_StartIndex = input.Index;
        object root_0 = null;

        Antlr.Runtime.IToken NEWWITHLITERAL57 = null;
        Antlr.Runtime.IToken char_literal59 = null;
        Antlr.Runtime.IToken RIGHTCURLYBR61 = null;
        QueryLanguageParser.memberDeclaratorLiteral_return memberDeclaratorLiteral58 = default(QueryLanguageParser.memberDeclaratorLiteral_return);

        QueryLanguageParser.memberDeclaratorLiteral_return memberDeclaratorLiteral60 = default(QueryLanguageParser.memberDeclaratorLiteral_return);


        object NEWWITHLITERAL57_tree=null;
        object char_literal59_tree=null;
        object RIGHTCURLYBR61_tree=null;

        try {
            // Slot 43 is this rule's memo entry.
            if ( (state.backtracking > 0) && AlreadyParsedRule(input, 43) ) {
            	return retval; 
            }
            // QueryLanguage.g:371:19: ( NEWWITHLITERAL memberDeclaratorLiteral ( T__110 memberDeclaratorLiteral )* RIGHTCURLYBR )
            // QueryLanguage.g:371:19: NEWWITHLITERAL memberDeclaratorLiteral ( T__110 memberDeclaratorLiteral )* RIGHTCURLYBR
            {
            	// With two or more children the nil root survives post-processing, so callers
            	// receive a list node whose children are the NEWWITHLITERAL node and every member
            	// subtree.
            	root_0 = (object)adaptor.Nil();

            	NEWWITHLITERAL57=(Antlr.Runtime.IToken)Match(input,NEWWITHLITERAL,Follow._NEWWITHLITERAL_in_selectListLiteral3309); if (state.failed) return retval;
            	if ( state.backtracking == 0 ) {
            	NEWWITHLITERAL57_tree = (object)adaptor.Create(NEWWITHLITERAL57);
            	adaptor.AddChild(root_0, NEWWITHLITERAL57_tree);
            	}
            	PushFollow(Follow._memberDeclaratorLiteral_in_selectListLiteral3311);
            	// At least one member is required before the loop can start.
            	memberDeclaratorLiteral58 = memberDeclaratorLiteral();
            	state.followingStackPointer--;
            	if (state.failed) return retval;
            	if ( state.backtracking == 0 ) adaptor.AddChild(root_0, memberDeclaratorLiteral58.Tree);
            	// QueryLanguage.g:371:58: ( T__110 memberDeclaratorLiteral )*
            	do 
            	{
            	    int alt19 = 2;
            	    // Each pass looks at one token: T__110 continues the list, and anything else
            	    // ends it, after which the closing brace must come next.
            	    int LA19_0 = input.LA(1);

            	    if ( (LA19_0 == T__110) ) {
            	        alt19 = 1;
            	    }

            	    if ( alt19 != 1 ) break;

            	    // QueryLanguage.g:371:60: T__110 memberDeclaratorLiteral
            	    {
            	    	// The separator is consumed but not added to the tree.
            	    	char_literal59=(Antlr.Runtime.IToken)Match(input,T__110,Follow._110_in_selectListLiteral3314); if (state.failed) return retval;
            	    	PushFollow(Follow._memberDeclaratorLiteral_in_selectListLiteral3317);
            	    	memberDeclaratorLiteral60 = memberDeclaratorLiteral();
            	    	state.followingStackPointer--;
            	    	if (state.failed) return retval;
            	    	// Example: NEWWITHLITERAL a T__110 b T__110 c RIGHTCURLYBR parses a before
            	    	// the loop. The loop then runs twice for b and c, and breaks on the third
            	    	// pass at RIGHTCURLYBR, leaving four children under the root.
            	    	if ( state.backtracking == 0 ) adaptor.AddChild(root_0, memberDeclaratorLiteral60.Tree);

            	    }
            	} while (true);

            	// RIGHTCURLYBR is required, so a list left open fails here.
            	RIGHTCURLYBR61=(Antlr.Runtime.IToken)Match(input,RIGHTCURLYBR,Follow._RIGHTCURLYBR_in_selectListLiteral3321); if (state.failed) return retval;

            }

            retval.Stop = input.LT(-1);

            if ( (state.backtracking == 0) ) {
            	retval.Tree = (object)adaptor.RulePostProcessing(root_0);
            	adaptor.SetTokenBoundaries(retval.Tree, retval.Start, retval.Stop);
            }
        }
        		catch (RecognitionException re) {
        		    throw new AntlrSyntaxException(Properties.Resource.QueryLanguage_RecognitionException, re, input.ToString(), re.Line, re.Index, String.Format(Properties.Resource.QueryLanguage_RecognitionExceptionFriendly, re.UnexpectedType != -1 ? tokenNames[re.UnexpectedType] : "unknown", re.Token.Type != -1 ? tokenNames[re.Token.Type] : "unknown", re.Line, ((CommonToken)re.Token).StartIndex != -1 ? ((CommonToken)re.Token).StartIndex.ToString() : "unknown", ((CommonToken)re.Token).StopIndex != -1 ? ((CommonToken)re.Token).StopIndex.ToString() : "unknown", re.Token.Text), BaseRecognizer.GetRuleInvocationStack(new System.Diagnostics.StackTrace(re)), re.Token.ToString());
        		}
        finally {
            // Memoizes slot 43 against the start index, on success or failure, during speculation
            // only.
            if ( state.backtracking > 0 ) {
                Memoize(input, 43, selectListLiteral_StartIndex); 
            }
        }
        return retval;
    }

}
}
