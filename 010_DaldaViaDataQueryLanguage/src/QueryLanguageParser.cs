/*
 * Parses bracketed sub-statements and their from-clauses into trees, using the surrounding
 * parser's shared token stream, tree adaptor and backtracking state. nestedStatement makes a
 * speculative trial to decide whether the brackets open with fromClause or nestedFromClause. It
 * then parses an optional whereClause and a required nestedSelectClause and places everything
 * under one STMT node. While backtracking, the rules build no trees, report failure through
 * state.failed, and memoize their outcome per start position so a repeated attempt is answered
 * from the cache. Outside backtracking, any RecognitionException leaving a rule is rethrown as an
 * AntlrSyntaxException carrying token names, line and character range.
 */
using System;
using Antlr.Runtime;
using Antlr.Runtime.Tree;

#pragma warning disable 168, 219
#pragma warning disable 162

using IList = System.Collections.IList;
using ArrayList = System.Collections.ArrayList;

using IDictionary = System.Collections.IDictionary;
using Hashtable = System.Collections.Hashtable;

using DaldaVia.Data.QueryLanguage.Properties;
using System.Diagnostics;

namespace  DaldaVia.Data.QueryLanguage 
{
public partial class QueryLanguageParser : Parser
{
    // $ANTLR start "nestedStatement"
    // QueryLanguage.g:225:1: nestedStatement : ( LEFTROUNDBR fromClause ( whereClause )? nestedSelectClause RIGHTROUNDBR -> ^( STMT fromClause ( whereClause )? nestedSelectClause ) | LEFTROUNDBR nestedFromClause ( whereClause )? nestedSelectClause RIGHTROUNDBR -> ^( STMT nestedFromClause ( whereClause )? nestedSelectClause ) );
    [GrammarRule("nestedStatement")]
    private AstParserRuleReturnScope<object, IToken> nestedStatement()
    {
        // Parses "( fromClause [whereClause] nestedSelectClause )", or the same with
        // nestedFromClause in place of fromClause. It returns a STMT tree whose children are the
        // clause trees in that order. The brackets are matched but left out of the tree; retval's
        // Start and Stop still cover them.
        AstParserRuleReturnScope<object, IToken> retval = new AstParserRuleReturnScope<object, IToken>();
        retval.Start = input.LT(1);
        // This token index is the key under which the rule's outcome is looked up by
        // AlreadyParsedRule on entry and stored by Memoize in the finally block.
        int nestedStatement_StartIndex = input.Index;
        object root_0 = null;

        // Each alternative has its own set of locals; only those of the alternative actually taken
        // are assigned.
        IToken LEFTROUNDBR55 = null;
        IToken RIGHTROUNDBR59 = null;
        IToken LEFTROUNDBR60 = null;
        IToken RIGHTROUNDBR64 = null;
        AstParserRuleReturnScope<object, IToken> fromClause56 = null;
        AstParserRuleReturnScope<object, IToken> whereClause57 = null;
        AstParserRuleReturnScope<object, IToken> nestedSelectClause58 = null;
        AstParserRuleReturnScope<object, IToken> nestedFromClause61 = null;
        AstParserRuleReturnScope<object, IToken> whereClause62 = null;
        AstParserRuleReturnScope<object, IToken> nestedSelectClause63 = null;

        // Each rewrite stream collects matched tokens or subtrees of one kind so the rewrite below
        // can take them out in the order the tree needs. The description string names the element
        // in the error the runtime raises when a stream is read past its end.
        RewriteRuleTokenStream stream_LEFTROUNDBR = new RewriteRuleTokenStream(adaptor, "token LEFTROUNDBR");
        RewriteRuleTokenStream stream_RIGHTROUNDBR = new RewriteRuleTokenStream(adaptor, "token RIGHTROUNDBR");
        RewriteRuleSubtreeStream stream_fromClause = new RewriteRuleSubtreeStream(adaptor, "rule fromClause");
        RewriteRuleSubtreeStream stream_whereClause = new RewriteRuleSubtreeStream(adaptor, "rule whereClause");
        RewriteRuleSubtreeStream stream_nestedSelectClause = new RewriteRuleSubtreeStream(adaptor, "rule nestedSelectClause");
        RewriteRuleSubtreeStream stream_nestedFromClause = new RewriteRuleSubtreeStream(adaptor, "rule nestedFromClause");
        try 
    	{
    	    // During a speculative parse, a rule already tried at this token index is not parsed
    	    // again. AlreadyParsedRule finds the result stored for rule 2 at this position and
    	    // either skips the input past the earlier match or flags failure, so the caller sees
    	    // the same outcome as the first attempt.
    	    if ( (state.backtracking > 0) && AlreadyParsedRule(input, 2) ) 
    	    {
    	    	return retval; 
    	    }
            // QueryLanguage.g:226:5: ( LEFTROUNDBR fromClause ( whereClause )? nestedSelectClause RIGHTROUNDBR -> ^( STMT fromClause ( whereClause )? nestedSelectClause ) | LEFTROUNDBR nestedFromClause ( whereClause )? nestedSelectClause RIGHTROUNDBR -> ^( STMT nestedFromClause ( whereClause )? nestedSelectClause ) )
            int alt2 = 2;
            // Both alternatives begin with LEFTROUNDBR, so one token of lookahead cannot separate
            // them; the decision only checks that a bracket is present and leaves the choice to
            // the predicate.
            try { DebugEnterDecision(2, false);
            int LA2_1 = input.LA(1);

            if ( (LA2_1 == LEFTROUNDBR) )
            {
                int LA2_2 = input.LA(2);

                // The predicate fragment is run as a speculative parse from the current position.
                // Success selects the fromClause form; any failure falls to alternative 2, so a
                // statement that fits neither form gets its error from the nestedFromClause
                // branch.
                if ( (EvaluatePredicate(synpred9_QueryLanguage_fragment)) )
                {
                    alt2 = 1;
                }
                else 
                {
                    alt2 = 2;
                }
            }
            else 
            {
                // No opening bracket at all. While backtracking the rule only flags failure and
                // returns, so the enclosing trial can move on; otherwise a NoViableAltException is
                // raised and turned into an AntlrSyntaxException by the catch below.
                if (state.backtracking > 0) {state.failed = true; return retval;}
                NoViableAltException nvae_d2s1 =
                    new NoViableAltException("", 10, 0, input, 1);

                DebugRecognitionException(nvae_d2s1);
                throw nvae_d2s1;
            }
            } finally { DebugExitDecision(2); }
            switch (alt2) 
            {
                case 1 :
                    // Alternative 1: the bracket is followed by the plain or deleted-record
                    // from-clause.
                    DebugEnterAlt(1);
                    // QueryLanguage.g:227:2: LEFTROUNDBR fromClause ( whereClause )? nestedSelectClause RIGHTROUNDBR
                    {
                    	// While backtracking, Match reports a mismatch by setting state.failed
                    	// instead of throwing, so each step checks the flag and returns at once.
                    	// Tokens and subtrees go into the rewrite streams only at backtracking
                    	// level 0, because no tree is built during a trial.
                    	LEFTROUNDBR55=(IToken)Match(input,LEFTROUNDBR,Follow._LEFTROUNDBR_in_nestedStatement922); if (state.failed) return retval; 
                    	if ( state.backtracking == 0 ) stream_LEFTROUNDBR.Add(LEFTROUNDBR55);

                    	// PushFollow records which tokens may follow the sub-rule, so the runtime
                    	// can judge the next token if the sub-rule's match goes wrong; PopFollow
                    	// removes the entry once the sub-rule returns.
                    	PushFollow(Follow._fromClause_in_nestedStatement924);
                    	fromClause56 = fromClause();
                    	PopFollow();
                    	if (state.failed) return retval;
                    	if ( (state.backtracking == 0) ) stream_fromClause.Add(fromClause56.Tree);
                    	// QueryLanguage.g:228:2: ( whereClause )?
                    	int alt1 = 2;
                    	try { DebugEnterSubRule(1);
                    	try { DebugEnterDecision(1, false);
                    	// The where-clause is entered only when the next token is WHERE. Any other
                    	// token leaves alt1 at 2 and skips it, so a missing where-clause is not an
                    	// error here.
                    	int LA1_1 = input.LA(1);

                    	if ( (LA1_1 == WHERE) )
                    	{
                    	    alt1 = 1;
                    	}
                    	} finally { DebugExitDecision(1); }
                    	switch (alt1) 
                    	{
                    	    case 1 :
                    	        DebugEnterAlt(1);
                    	        // QueryLanguage.g:228:3: whereClause
                    	        {
                    	        	PushFollow(Follow._whereClause_in_nestedStatement926);
                    	        	whereClause57 = whereClause();
                    	        	PopFollow();
                    	        	if (state.failed) return retval;
                    	        	if ( (state.backtracking == 0) ) stream_whereClause.Add(whereClause57.Tree);

                    	        }
                    	        break;

                    	}
                    	} finally { DebugExitSubRule(1); }

                    	// The select clause and the closing bracket are required in both
                    	// alternatives; nothing between WHERE and the select clause is optional
                    	// beyond the single where-clause.
                    	PushFollow(Follow._nestedSelectClause_in_nestedStatement929);
                    	nestedSelectClause58 = nestedSelectClause();
                    	PopFollow();
                    	if (state.failed) return retval;
                    	if ( (state.backtracking == 0) ) stream_nestedSelectClause.Add(nestedSelectClause58.Tree);
                    	RIGHTROUNDBR59=(IToken)Match(input,RIGHTROUNDBR,Follow._RIGHTROUNDBR_in_nestedStatement931); if (state.failed) return retval; 
                    	if ( state.backtracking == 0 ) stream_RIGHTROUNDBR.Add(RIGHTROUNDBR59);



                    	// AST REWRITE
                    	// elements:          whereClause, fromClause, nestedSelectClause
                    	// rule labels:       retval
                    	if ( (state.backtracking == 0) )
                    	{
                    	// The rewrite starts a fresh nil list in root_0. root_1 becomes a new STMT
                    	// node made from the token type rather than from an input token, so STMT
                    	// gets its source span only from SetTokenBoundaries at the end of the
                    	// rule.
                    	retval.Tree = root_0;
                    	RewriteRuleSubtreeStream stream_retval = new RewriteRuleSubtreeStream(adaptor, "rule retval", retval!=null ? retval.Tree : null);

                    	root_0 = (object)adaptor.Nil();
                    	// 231:3: -> ^( STMT fromClause ( whereClause )? nestedSelectClause )
                    	{
                    	    // QueryLanguage.g:231:6: ^( STMT fromClause ( whereClause )? nestedSelectClause )
                    	    {
                    	    object root_1 = (object)adaptor.Nil();
                    	    root_1 = (object)adaptor.BecomeRoot(
                    	    (object)adaptor.Create(STMT, "STMT")
                    	    , root_1);

                    	    // Children are added in a fixed order: from-clause, where-clause if
                    	    // one was parsed, then select clause. With WHERE present STMT has
                    	    // three children; without it, two, and the select clause moves to the
                    	    // second position.
                    	    adaptor.AddChild(root_1, stream_fromClause.NextTree());
                    	    // QueryLanguage.g:231:24: ( whereClause )?
                    	    if ( stream_whereClause.HasNext )
                    	    {
                    	        adaptor.AddChild(root_1, stream_whereClause.NextTree());

                    	    }
                    	    // Reset only rewinds the stream's read position; the subtree already
                    	    // added to STMT stays in place.
                    	    stream_whereClause.Reset();
                    	    adaptor.AddChild(root_1, stream_nestedSelectClause.NextTree());

                    	    // STMT is hung under the nil root_0, so RulePostProcessing can later
                    	    // hand back STMT itself as the rule's tree.
                    	    adaptor.AddChild(root_0, root_1);
                    	    }

                    	}

                    	retval.Tree = root_0;retval.Tree = root_0;}
                    }
                    break;
                case 2 :
                    // Alternative 2 is taken whenever the predicate failed; it mirrors alternative
                    // 1 with the correlated from-clause.
                    DebugEnterAlt(2);
                    // QueryLanguage.g:233:2: LEFTROUNDBR nestedFromClause ( whereClause )? nestedSelectClause RIGHTROUNDBR
                    {
                    	LEFTROUNDBR60=(IToken)Match(input,LEFTROUNDBR,Follow._LEFTROUNDBR_in_nestedStatement965); if (state.failed) return retval; 
                    	if ( state.backtracking == 0 ) stream_LEFTROUNDBR.Add(LEFTROUNDBR60);

                    	// nestedFromClause takes the place of fromClause. The optional WHERE test,
                    	// the required select clause and the closing bracket that follow repeat
                    	// alternative 1 exactly.
                    	PushFollow(Follow._nestedFromClause_in_nestedStatement967);
                    	nestedFromClause61 = nestedFromClause();
                    	PopFollow();
                    	if (state.failed) return retval;
                    	if ( (state.backtracking == 0) ) stream_nestedFromClause.Add(nestedFromClause61.Tree);
                    	// QueryLanguage.g:234:2: ( whereClause )?
                    	int alt3 = 2;
                    	try { DebugEnterSubRule(3);
                    	try { DebugEnterDecision(3, false);
                    	int LA3_1 = input.LA(1);

                    	if ( (LA3_1 == WHERE) )
                    	{
                    	    alt3 = 1;
                    	}
                    	} finally { DebugExitDecision(3); }
                    	switch (alt3) 
                    	{
                    	    case 1 :
                    	        DebugEnterAlt(1);
                    	        // QueryLanguage.g:234:3: whereClause
                    	        {
                    	        	PushFollow(Follow._whereClause_in_nestedStatement969);
                    	        	whereClause62 = whereClause();
                    	        	PopFollow();
                    	        	if (state.failed) return retval;
                    	        	if ( (state.backtracking == 0) ) stream_whereClause.Add(whereClause62.Tree);

                    	        }
                    	        break;

                    	}
                    	} finally { DebugExitSubRule(3); }

                    	PushFollow(Follow._nestedSelectClause_in_nestedStatement972);
                    	nestedSelectClause63 = nestedSelectClause();
                    	PopFollow();
                    	if (state.failed) return retval;
                    	if ( (state.backtracking == 0) ) stream_nestedSelectClause.Add(nestedSelectClause63.Tree);
                    	RIGHTROUNDBR64=(IToken)Match(input,RIGHTROUNDBR,Follow._RIGHTROUNDBR_in_nestedStatement974); if (state.failed) return retval; 
                    	if ( state.backtracking == 0 ) stream_RIGHTROUNDBR.Add(RIGHTROUNDBR64);



                    	// AST REWRITE
                    	// elements:          nestedSelectClause, whereClause, nestedFromClause
                    	// rule labels:       retval
                    	if ( (state.backtracking == 0) )
                    	{
                    	retval.Tree = root_0;
                    	RewriteRuleSubtreeStream stream_retval = new RewriteRuleSubtreeStream(adaptor, "rule retval", retval!=null ? retval.Tree : null);

                    	// Same shape as alternative 1, only the first child differs: ^(STMT
                    	// nestedFromClause [whereClause] nestedSelectClause).
                    	root_0 = (object)adaptor.Nil();
                    	// 237:3: -> ^( STMT nestedFromClause ( whereClause )? nestedSelectClause )
                    	{
                    	    // QueryLanguage.g:237:6: ^( STMT nestedFromClause ( whereClause )? nestedSelectClause )
                    	    {
                    	    object root_1 = (object)adaptor.Nil();
                    	    root_1 = (object)adaptor.BecomeRoot(
                    	    (object)adaptor.Create(STMT, "STMT")
                    	    , root_1);

                    	    adaptor.AddChild(root_1, stream_nestedFromClause.NextTree());
                    	    // QueryLanguage.g:237:30: ( whereClause )?
                    	    if ( stream_whereClause.HasNext )
                    	    {
                    	        adaptor.AddChild(root_1, stream_whereClause.NextTree());

                    	    }
                    	    stream_whereClause.Reset();
                    	    adaptor.AddChild(root_1, stream_nestedSelectClause.NextTree());

                    	    adaptor.AddChild(root_0, root_1);
                    	    }

                    	}

                    	retval.Tree = root_0;retval.Tree = root_0;}
                    }
                    break;

            }
            // LT(-1) is the last token consumed, so Start..Stop spans the whole bracketed
            // statement, both brackets included.
            retval.Stop = input.LT(-1);

            // RulePostProcessing returns the single child of a nil root, here the STMT node.
            // SetTokenBoundaries stores the token range on it so later stages can map the node
            // back to the input. Both are skipped while backtracking, when no tree exists.
            if ( (state.backtracking == 0) )
            {	retval.Tree = (object)adaptor.RulePostProcessing(root_0);
            	adaptor.SetTokenBoundaries(retval.Tree, (IToken) retval.Start, (IToken) retval.Stop);}
        }

        catch (RecognitionException re)
        {
        	throw new AntlrSyntaxException(Resource.QueryLanguage_RecognitionException, re, input.ToString(), re.Line, re.Index, String.Format(Resource.QueryLanguage_RecognitionExceptionFriendly, re.UnexpectedType != -1 ? tokenNames[re.UnexpectedType] : "unknown", re.Token.Type != -1 ? tokenNames[re.Token.Type] : "unknown", re.Line, ((CommonToken)re.Token).StartIndex != -1 ? ((CommonToken)re.Token).StartIndex.ToString() : "unknown", ((CommonToken)re.Token).StopIndex != -1 ? ((CommonToken)re.Token).StopIndex.ToString() : "unknown", re.Token.Text), GetRuleInvocationStack(new StackTrace(re)), re.Token.ToString());
        }
        finally 
    	{
            // Only while backtracking, Memoize stores under rule index 2 whether the rule failed
            // or where it stopped, keyed by the start index saved on entry. Because it runs in
            // finally, early returns on failure are cached too.
            if ( state.backtracking > 0 ) 
            {
            	Memoize(input, 2, nestedStatement_StartIndex);
            }
        }
        return retval;
    }


    // $ANTLR start "fromClause"
    // QueryLanguage.g:240:1: fromClause : ( FROM IDENTIFIER IN source -> ^( FROM IDENTIFIER source ) | FROM IDENTIFIER IN DEAD LEFTROUNDBR source RIGHTROUNDBR -> ^( FROM IDENTIFIER DEAD source ) );
    [GrammarRule("fromClause")]
    private AstParserRuleReturnScope<object, IToken> fromClause()
    {
        // Parses "FROM IDENTIFIER IN source" into ^(FROM IDENTIFIER source), or "FROM IDENTIFIER
        // IN DEAD ( source )" into ^(FROM IDENTIFIER DEAD source). IN and the brackets are
        // dropped, and the matched FROM token itself is the root.
        AstParserRuleReturnScope<object, IToken> retval = new AstParserRuleReturnScope<object, IToken>();
        retval.Start = input.LT(1);
        int fromClause_StartIndex = input.Index;
        object root_0 = null;

        IToken FROM65 = null;
        IToken IDENTIFIER66 = null;
        IToken IN67 = null;
        IToken FROM69 = null;
        IToken IDENTIFIER70 = null;
        IToken IN71 = null;
        IToken DEAD72 = null;
        IToken LEFTROUNDBR73 = null;
        IToken RIGHTROUNDBR75 = null;
        AstParserRuleReturnScope<object, IToken> source68 = null;
        AstParserRuleReturnScope<object, IToken> source74 = null;

        RewriteRuleTokenStream stream_FROM = new RewriteRuleTokenStream(adaptor, "token FROM");
        RewriteRuleTokenStream stream_IDENTIFIER = new RewriteRuleTokenStream(adaptor, "token IDENTIFIER");
        RewriteRuleTokenStream stream_IN = new RewriteRuleTokenStream(adaptor, "token IN");
        RewriteRuleTokenStream stream_DEAD = new RewriteRuleTokenStream(adaptor, "token DEAD");
        RewriteRuleTokenStream stream_LEFTROUNDBR = new RewriteRuleTokenStream(adaptor, "token LEFTROUNDBR");
        RewriteRuleTokenStream stream_RIGHTROUNDBR = new RewriteRuleTokenStream(adaptor, "token RIGHTROUNDBR");
        RewriteRuleSubtreeStream stream_source = new RewriteRuleSubtreeStream(adaptor, "rule source");
        try 
    	{
    	    // Same memo lookup as in nestedStatement, under rule index 3 so entries of different
    	    // rules at one position stay apart.
    	    if ( (state.backtracking > 0) && AlreadyParsedRule(input, 3) ) 
    	    {
    	    	return retval; 
    	    }
            // QueryLanguage.g:241:5: ( FROM IDENTIFIER IN source -> ^( FROM IDENTIFIER source ) | FROM IDENTIFIER IN DEAD LEFTROUNDBR source RIGHTROUNDBR -> ^( FROM IDENTIFIER DEAD source ) )
            int alt4 = 2;
            try { DebugEnterDecision(4, false);
            // The two forms share their first three tokens, so the decision reads up to four
            // ahead: FROM, IDENTIFIER, IN, then DEAD picks the deleted-record form and IDENTIFIER
            // the plain one. For example, "from t in dead ( X )" has LA(4) = DEAD and gives
            // alternative 2; "from t in X" has LA(4) = IDENTIFIER and gives alternative 1.
            int LA4_1 = input.LA(1);

            if ( (LA4_1 == FROM) )
            {
                int LA4_2 = input.LA(2);

                if ( (LA4_2 == IDENTIFIER) )
                {
                    int LA4_3 = input.LA(3);

                    if ( (LA4_3 == IN) )
                    {
                        int LA4_4 = input.LA(4);

                        if ( (LA4_4 == DEAD) )
                        {
                            alt4 = 2;
                        }
                        else if ( (LA4_4 == IDENTIFIER) )
                        {
                            alt4 = 1;
                        }
                        else 
                        {
                            // A fourth token that is neither DEAD nor IDENTIFIER, as in "from t in
                            // (", matches neither form. While backtracking only failure is
                            // flagged; otherwise the exception reaches the catch below.
                            if (state.backtracking > 0) {state.failed = true; return retval;}
                            NoViableAltException nvae_d4s4 =
                                new NoViableAltException("", 11, 3, input, 4);

                            DebugRecognitionException(nvae_d4s4);
                            throw nvae_d4s4;
                        }
                    }
                    else 
                    {
                        // The outer else branches do the same for a missing IN, a missing alias
                        // identifier and a missing FROM. Each fails at the depth where the first
                        // wrong token appears.
                        if (state.backtracking > 0) {state.failed = true; return retval;}
                        NoViableAltException nvae_d4s3 =
                            new NoViableAltException("", 11, 2, input, 3);

                        DebugRecognitionException(nvae_d4s3);
                        throw nvae_d4s3;
                    }
                }
                else 
                {
                    if (state.backtracking > 0) {state.failed = true; return retval;}
                    NoViableAltException nvae_d4s2 =
                        new NoViableAltException("", 11, 1, input, 2);

                    DebugRecognitionException(nvae_d4s2);
                    throw nvae_d4s2;
                }
            }
            else 
            {
                if (state.backtracking > 0) {state.failed = true; return retval;}
                NoViableAltException nvae_d4s1 =
                    new NoViableAltException("", 11, 0, input, 1);

                DebugRecognitionException(nvae_d4s1);
                throw nvae_d4s1;
            }
            } finally { DebugExitDecision(4); }
            switch (alt4) 
            {
                case 1 :
                    DebugEnterAlt(1);
                    // QueryLanguage.g:242:2: FROM IDENTIFIER IN source
                    {
                    	// The lookahead has already confirmed FROM, IDENTIFIER and IN, so these
                    	// three matches succeed here. Of this alternative, only source can still
                    	// fail.
                    	FROM65=(IToken)Match(input,FROM,Follow._FROM_in_fromClause1011); if (state.failed) return retval; 
                    	if ( state.backtracking == 0 ) stream_FROM.Add(FROM65);

                    	IDENTIFIER66=(IToken)Match(input,IDENTIFIER,Follow._IDENTIFIER_in_fromClause1013); if (state.failed) return retval; 
                    	if ( state.backtracking == 0 ) stream_IDENTIFIER.Add(IDENTIFIER66);

                    	IN67=(IToken)Match(input,IN,Follow._IN_in_fromClause1015); if (state.failed) return retval; 
                    	if ( state.backtracking == 0 ) stream_IN.Add(IN67);

                    	PushFollow(Follow._source_in_fromClause1017);
                    	source68 = source();
                    	PopFollow();
                    	if (state.failed) return retval;
                    	if ( (state.backtracking == 0) ) stream_source.Add(source68.Tree);


                    	// AST REWRITE
                    	// elements:          source, FROM, IDENTIFIER
                    	// rule labels:       retval
                    	if ( (state.backtracking == 0) )
                    	{
                    	retval.Tree = root_0;
                    	RewriteRuleSubtreeStream stream_retval = new RewriteRuleSubtreeStream(adaptor, "rule retval", retval!=null ? retval.Tree : null);

                    	root_0 = (object)adaptor.Nil();
                    	// 243:3: -> ^( FROM IDENTIFIER source )
                    	{
                    	    // QueryLanguage.g:243:6: ^( FROM IDENTIFIER source )
                    	    {
                    	    // The root is the FROM token taken from the stream, so the node keeps
                    	    // the keyword's text and position, unlike the STMT node built by
                    	    // nestedStatement.
                    	    object root_1 = (object)adaptor.Nil();
                    	    root_1 = (object)adaptor.BecomeRoot(
                    	    stream_FROM.NextNode()
                    	    , root_1);

                    	    // The alias comes first, then the source subtree; "from t in X" gives
                    	    // ^(FROM t X...) with exactly two children.
                    	    adaptor.AddChild(root_1, 
                    	    stream_IDENTIFIER.NextNode()
                    	    );
                    	    adaptor.AddChild(root_1, stream_source.NextTree());

                    	    adaptor.AddChild(root_0, root_1);
                    	    }

                    	}

                    	retval.Tree = root_0;retval.Tree = root_0;}
                    }
                    break;
                case 2 :
                    DebugEnterAlt(2);
                    // QueryLanguage.g:245:2: FROM IDENTIFIER IN DEAD LEFTROUNDBR source RIGHTROUNDBR
                    {
                    	// Deleted-record form: FROM, IDENTIFIER, IN and DEAD were checked ahead,
                    	// but the brackets around source were not.
                    	FROM69=(IToken)Match(input,FROM,Follow._FROM_in_fromClause1058); if (state.failed) return retval; 
                    	if ( state.backtracking == 0 ) stream_FROM.Add(FROM69);

                    	IDENTIFIER70=(IToken)Match(input,IDENTIFIER,Follow._IDENTIFIER_in_fromClause1060); if (state.failed) return retval; 
                    	if ( state.backtracking == 0 ) stream_IDENTIFIER.Add(IDENTIFIER70);

                    	IN71=(IToken)Match(input,IN,Follow._IN_in_fromClause1062); if (state.failed) return retval; 
                    	if ( state.backtracking == 0 ) stream_IN.Add(IN71);

                    	DEAD72=(IToken)Match(input,DEAD,Follow._DEAD_in_fromClause1064); if (state.failed) return retval; 
                    	if ( state.backtracking == 0 ) stream_DEAD.Add(DEAD72);

                    	// The opening and closing brackets around source must both match; they
                    	// guard source only and do not enter the tree.
                    	LEFTROUNDBR73=(IToken)Match(input,LEFTROUNDBR,Follow._LEFTROUNDBR_in_fromClause1066); if (state.failed) return retval; 
                    	if ( state.backtracking == 0 ) stream_LEFTROUNDBR.Add(LEFTROUNDBR73);

                    	PushFollow(Follow._source_in_fromClause1068);
                    	source74 = source();
                    	PopFollow();
                    	if (state.failed) return retval;
                    	if ( (state.backtracking == 0) ) stream_source.Add(source74.Tree);
                    	RIGHTROUNDBR75=(IToken)Match(input,RIGHTROUNDBR,Follow._RIGHTROUNDBR_in_fromClause1070); if (state.failed) return retval; 
                    	if ( state.backtracking == 0 ) stream_RIGHTROUNDBR.Add(RIGHTROUNDBR75);



                    	// AST REWRITE
                    	// elements:          DEAD, source, IDENTIFIER, FROM
                    	// rule labels:       retval
                    	if ( (state.backtracking == 0) )
                    	{
                    	retval.Tree = root_0;
                    	RewriteRuleSubtreeStream stream_retval = new RewriteRuleSubtreeStream(adaptor, "rule retval", retval!=null ? retval.Tree : null);

                    	root_0 = (object)adaptor.Nil();
                    	// 246:3: -> ^( FROM IDENTIFIER DEAD source )
                    	{
                    	    // QueryLanguage.g:246:6: ^( FROM IDENTIFIER DEAD source )
                    	    {
                    	    object root_1 = (object)adaptor.Nil();
                    	    root_1 = (object)adaptor.BecomeRoot(
                    	    stream_FROM.NextNode()
                    	    , root_1);

                    	    adaptor.AddChild(root_1, 
                    	    stream_IDENTIFIER.NextNode()
                    	    );
                    	    // DEAD sits between alias and source. Consumers can tell the forms
                    	    // apart by it: ^(FROM t X) has two children, while ^(FROM t DEAD X)
                    	    // has three.
                    	    adaptor.AddChild(root_1, 
                    	    stream_DEAD.NextNode()
                    	    );
                    	    adaptor.AddChild(root_1, stream_source.NextTree());

                    	    adaptor.AddChild(root_0, root_1);
                    	    }

                    	}

                    	retval.Tree = root_0;retval.Tree = root_0;}
                    }
                    break;

            }
            // Same span, post-processing and boundary steps as in nestedStatement; the tree
            // returned is the FROM node.
            retval.Stop = input.LT(-1);

            if ( (state.backtracking == 0) )
            {	retval.Tree = (object)adaptor.RulePostProcessing(root_0);
            	adaptor.SetTokenBoundaries(retval.Tree, (IToken) retval.Start, (IToken) retval.Stop);}
        }

        catch (RecognitionException re)
        {
        	// Same conversion to AntlrSyntaxException as in nestedStatement, so the two rules
        	// report errors in the same format.
        	throw new AntlrSyntaxException(Resource.QueryLanguage_RecognitionException, re, input.ToString(), re.Line, re.Index, String.Format(Resource.QueryLanguage_RecognitionExceptionFriendly, re.UnexpectedType != -1 ? tokenNames[re.UnexpectedType] : "unknown", re.Token.Type != -1 ? tokenNames[re.Token.Type] : "unknown", re.Line, ((CommonToken)re.Token).StartIndex != -1 ? ((CommonToken)re.Token).StartIndex.ToString() : "unknown", ((CommonToken)re.Token).StopIndex != -1 ? ((CommonToken)re.Token).StopIndex.ToString() : "unknown", re.Token.Text), GetRuleInvocationStack(new StackTrace(re)), re.Token.ToString());
        }
        finally 
    	{
            if ( state.backtracking > 0 ) 
            {
            	// Stores the outcome under rule index 3 at this rule's start position.
            	Memoize(input, 3, fromClause_StartIndex);
            }
        }
        return retval;
    }


    // $ANTLR start "nestedFromClause"
    // QueryLanguage.g:249:1: nestedFromClause : FROM IDENTIFIER IN IDENTIFIER ( DOT IDENTIFIER )* -> ^( FROM IDENTIFIER ^( CORRELATION ( IDENTIFIER )+ ) ) ;
    [GrammarRule("nestedFromClause")]
    private AstParserRuleReturnScope<object, IToken> nestedFromClause()
    {
        // Parses "FROM alias IN first(.next)*" into ^(FROM alias ^(CORRELATION first next ...)).
        // There is one alternative, so no decision is made up front, and the DOT tokens are
        // dropped from the tree.
        AstParserRuleReturnScope<object, IToken> retval = new AstParserRuleReturnScope<object, IToken>();
        retval.Start = input.LT(1);
        int nestedFromClause_StartIndex = input.Index;
        object root_0 = null;

        IToken FROM76 = null;
        IToken IDENTIFIER77 = null;
        IToken IN78 = null;
        IToken IDENTIFIER79 = null;
        IToken DOT80 = null;
        IToken IDENTIFIER81 = null;

        RewriteRuleTokenStream stream_FROM = new RewriteRuleTokenStream(adaptor, "token FROM");
        // One stream holds every IDENTIFIER of the clause in input order, alias first; the rewrite
        // depends on that order to split the alias from the path.
        RewriteRuleTokenStream stream_IDENTIFIER = new RewriteRuleTokenStream(adaptor, "token IDENTIFIER");
        RewriteRuleTokenStream stream_IN = new RewriteRuleTokenStream(adaptor, "token IN");
        RewriteRuleTokenStream stream_DOT = new RewriteRuleTokenStream(adaptor, "token DOT");

        try 
    	{
    	    // Memo lookup under rule index 4, used only while backtracking.
    	    if ( (state.backtracking > 0) && AlreadyParsedRule(input, 4) ) 
    	    {
    	    	return retval; 
    	    }
            // QueryLanguage.g:250:5: ( FROM IDENTIFIER IN IDENTIFIER ( DOT IDENTIFIER )* -> ^( FROM IDENTIFIER ^( CORRELATION ( IDENTIFIER )+ ) ) )
            DebugEnterAlt(1);
            // QueryLanguage.g:251:2: FROM IDENTIFIER IN IDENTIFIER ( DOT IDENTIFIER )*
            {
            	// The four leading tokens are all required; this rule has no lookahead of its own,
            	// so a wrong first token is found here by Match.
            	FROM76=(IToken)Match(input,FROM,Follow._FROM_in_nestedFromClause1113); if (state.failed) return retval; 
            	if ( state.backtracking == 0 ) stream_FROM.Add(FROM76);

            	IDENTIFIER77=(IToken)Match(input,IDENTIFIER,Follow._IDENTIFIER_in_nestedFromClause1115); if (state.failed) return retval; 
            	if ( state.backtracking == 0 ) stream_IDENTIFIER.Add(IDENTIFIER77);

            	IN78=(IToken)Match(input,IN,Follow._IN_in_nestedFromClause1117); if (state.failed) return retval; 
            	if ( state.backtracking == 0 ) stream_IN.Add(IN78);

            	IDENTIFIER79=(IToken)Match(input,IDENTIFIER,Follow._IDENTIFIER_in_nestedFromClause1119); if (state.failed) return retval; 
            	if ( state.backtracking == 0 ) stream_IDENTIFIER.Add(IDENTIFIER79);

            	// QueryLanguage.g:252:2: ( DOT IDENTIFIER )*
            	try { DebugEnterSubRule(5);
            	// The loop runs once per DOT. For "t.Project.Customer" it runs twice, for
            	// ".Project" and ".Customer", and stops at the next token that is not DOT. Each
            	// DOT must be followed by an IDENTIFIER.
            	while (true)
            	{
            	    int alt5 = 2;
            	    try { DebugEnterDecision(5, false);
            	    int LA5_1 = input.LA(1);

            	    if ( (LA5_1 == DOT) )
            	    {
            	        alt5 = 1;
            	    }


            	    } finally { DebugExitDecision(5); }
            	    // Anything other than DOT ends the path, including end of input, so a path
            	    // with no dots is valid.
            	    if ( alt5 != 1 )
            	    {
            	        break;
            	    }

            	    DebugEnterAlt(1);
            	    // QueryLanguage.g:252:3: DOT IDENTIFIER
            	    {
            	    	DOT80=(IToken)Match(input,DOT,Follow._DOT_in_nestedFromClause1122); if (state.failed) return retval; 
            	    	if ( state.backtracking == 0 ) stream_DOT.Add(DOT80);

            	    	IDENTIFIER81=(IToken)Match(input,IDENTIFIER,Follow._IDENTIFIER_in_nestedFromClause1123); if (state.failed) return retval; 
            	    	if ( state.backtracking == 0 ) stream_IDENTIFIER.Add(IDENTIFIER81);


            	    }
            	}

            	} finally { DebugExitSubRule(5); }



            	// AST REWRITE
            	// elements:          FROM, IDENTIFIER, IDENTIFIER
            	// rule labels:       retval
            	if ( (state.backtracking == 0) )
            	{
            	retval.Tree = root_0;
            	RewriteRuleSubtreeStream stream_retval = new RewriteRuleSubtreeStream(adaptor, "rule retval", retval!=null ? retval.Tree : null);

            	// Rewrite into a FROM root that reuses the input FROM token, with a nested
            	// CORRELATION subtree.
            	root_0 = (object)adaptor.Nil();
            	// 253:3: -> ^( FROM IDENTIFIER ^( CORRELATION ( IDENTIFIER )+ ) )
            	{
            	    // QueryLanguage.g:253:6: ^( FROM IDENTIFIER ^( CORRELATION ( IDENTIFIER )+ ) )
            	    {
            	    object root_1 = (object)adaptor.Nil();
            	    root_1 = (object)adaptor.BecomeRoot(
            	    stream_FROM.NextNode()
            	    , root_1);

            	    // The first NextNode yields the alias, the identifier before IN.
            	    adaptor.AddChild(root_1, 
            	    stream_IDENTIFIER.NextNode()
            	    );
            	    // QueryLanguage.g:253:24: ^( CORRELATION ( IDENTIFIER )+ )
            	    {
            	    object root_2 = (object)adaptor.Nil();
            	    // CORRELATION is made from the token type alone, like STMT in nestedStatement.
            	    root_2 = (object)adaptor.BecomeRoot(
            	    (object)adaptor.Create(CORRELATION, "CORRELATION")
            	    , root_2);

            	    // QueryLanguage.g:253:38: ( IDENTIFIER )+
            	    do
            	    {
            	        // The do-while drains the remaining identifiers in order. Its first read
            	        // never meets an empty stream, because the identifier after IN was always
            	        // added. For example, "from p in t.Project.Customer" fills the stream with
            	        // p, t, Project, Customer and yields ^(FROM p ^(CORRELATION t Project
            	        // Customer)); "from p in t" yields ^(FROM p ^(CORRELATION t)).
            	        adaptor.AddChild(root_2, 
            	        stream_IDENTIFIER.NextNode()
            	        );

            	    }
            	    while ( stream_IDENTIFIER.HasNext );
            	    // Rewinds the drained stream's cursor; the nodes already added stay in the
            	    // tree.
            	    stream_IDENTIFIER.Reset();

            	    adaptor.AddChild(root_1, root_2);
            	    }

            	    adaptor.AddChild(root_0, root_1);
            	    }

            	}

            	retval.Tree = root_0;retval.Tree = root_0;}
            }

            // Stop is the last path identifier consumed, so the span runs from FROM to the end of
            // the dotted path.
            retval.Stop = input.LT(-1);

            if ( (state.backtracking == 0) )
            {	retval.Tree = (object)adaptor.RulePostProcessing(root_0);
            	// The FROM node returned here becomes the first child of STMT in nestedStatement's
            	// second alternative.
            	adaptor.SetTokenBoundaries(retval.Tree, (IToken) retval.Start, (IToken) retval.Stop);}
        }

        catch (RecognitionException re)
        {
        	// Same conversion to AntlrSyntaxException as in the other two rules.
        	throw new AntlrSyntaxException(Resource.QueryLanguage_RecognitionException, re, input.ToString(), re.Line, re.Index, String.Format(Resource.QueryLanguage_RecognitionExceptionFriendly, re.UnexpectedType != -1 ? tokenNames[re.UnexpectedType] : "unknown", re.Token.Type != -1 ? tokenNames[re.Token.Type] : "unknown", re.Line, ((CommonToken)re.Token).StartIndex != -1 ? ((CommonToken)re.Token).StartIndex.ToString() : "unknown", ((CommonToken)re.Token).StopIndex != -1 ? ((CommonToken)re.Token).StopIndex.ToString() : "unknown", re.Token.Text), GetRuleInvocationStack(new StackTrace(re)), re.Token.ToString());
        }
        finally 
    	{
            if ( state.backtracking > 0 ) 
            {
            	// Stores the outcome under rule index 4, so nestedStatement's trial and a later
            	// real parse at this position share the result.
            	Memoize(input, 4, nestedFromClause_StartIndex);
            }
        }
        return retval;
    }
}
}
