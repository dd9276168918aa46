/*
 * Turns literal tokens into single-node syntax trees and supplies the speculative checks the
 * parser runs to choose between grammar alternatives. literal() reads one token of lookahead,
 * matches it, and either wraps it in an imaginary literal node or hands off to number(). The
 * synpred fragments call other rules in sequence and leave state.failed set on the first mismatch.
 * EvaluatePredicate runs one fragment with state.backtracking raised, rewinds the token stream and
 * clears the flag afterwards. SpecialStateTransition29 is registered in InitDFAs and uses such a
 * predicate during prediction. All of these share the parser's token stream position, the
 * backtracking depth, the failed flag and the memo table for rule index 57.
 */
namespace DaldaVia.Data.QueryLanguage
{
    using Antlr.Runtime;
    using Antlr.Runtime.Tree;
    using System;
    using System.CodeDom.Compiler;
    using Stack = System.Collections.Generic.Stack<object>;
    using System.Linq;
    using System.Diagnostics;

    using DaldaVia.Data.QueryLanguage.Properties;


    public partial class QueryLanguageParser : Parser
    {
        /// <summary>
        /// Picks one of eight alternatives from a single token of lookahead. Each token-style
        /// literal becomes a one-node tree: an imaginary node of the matching LITERAL type is
        /// created from the matched token, so the node keeps that token's text and position.
        /// Numbers are handed to number() and keep whatever tree it builds. When state.backtracking
        /// is above zero, no tree is built and failure is reported through state.failed. Outside
        /// backtracking, failure is reported as an AntlrSyntaxException.
        /// </summary>
        [GrammarRule("literal")]
        private AstParserRuleReturnScope<object, IToken> literal()
        {
            AstParserRuleReturnScope<object, IToken> retval = new AstParserRuleReturnScope<object, IToken>();
            // The first token is recorded before anything is consumed, so SetTokenBoundaries can
            // later span the whole rule.
            retval.Start = (IToken) input.LT(1);
            // The stream index where the rule began is the key that Memoize in the finally block
            // stores the outcome under.
            int literal_StartIndex = input.Index;
            object root_0 = null;
            IToken NULL11 = null;
            IToken GUIDLITERAL13 = null;
            IToken STRINGLITERAL15 = null;
            IToken BOOLEANLITERAL17 = null;
            IToken DATETIMELITERAL19 = null;
            IToken DATELITERAL21 = null;
            IToken TIMELITERAL23 = null;
            AstParserRuleReturnScope<object, IToken> number22 = null;
            RewriteRuleTokenStream stream_NULL = new RewriteRuleTokenStream(this.adaptor, "token NULL");
            RewriteRuleTokenStream stream_GUIDLITERAL = new RewriteRuleTokenStream(this.adaptor, "token GUIDLITERAL");
            RewriteRuleTokenStream stream_STRINGLITERAL = new RewriteRuleTokenStream(this.adaptor, "token STRINGLITERAL");
            RewriteRuleTokenStream stream_BOOLEANLITERAL = new RewriteRuleTokenStream(this.adaptor, "token BOOLEANLITERAL");
            RewriteRuleTokenStream stream_DATETIMELITERAL = new RewriteRuleTokenStream(this.adaptor, "token DATETIMELITERAL");
            RewriteRuleTokenStream stream_DATELITERAL = new RewriteRuleTokenStream(this.adaptor, "token DATELITERAL");
            RewriteRuleTokenStream stream_TIMELITERAL = new RewriteRuleTokenStream(this.adaptor, "token TIMELITERAL");
            // This default is overwritten on every path that reaches the switch; every other path
            // returns or throws first.
            int alt8 = 8;
            try
            {
                // While speculating, the base class checks the memo table for rule 57 at this
                // index. If it finds an earlier attempt, it applies that outcome and the rule
                // returns at once instead of parsing the same tokens again.
                if (((state.backtracking > 0) && base.AlreadyParsedRule(input, 57)))
                {
                    return retval;
                }
                // One token of lookahead decides the alternative; the tests below run in order and
                // the first hit wins.
                int LA8_0 = input.LA(1);
                if (LA8_0 == NULL)
                {
                    alt8 = 1;
                }
                else
                {
                    if (LA8_0 == GUIDLITERAL)
                    {
                        alt8 = 2;
                    }
                    else
                    {
                        if (LA8_0 == STRINGLITERAL)
                        {
                            alt8 = 3;
                        }
                        else
                        {
                            if (LA8_0 == BOOLEANLITERAL)
                            {
                                alt8 = 4;
                            }
                            else
                            {
                                // Any of the token types 68, 86, 103 or 104 selects the number
                                // alternative. This test comes after the four single-token literal
                                // kinds and before the date and time kinds.
                                if (((LA8_0 == 68) || (LA8_0 == 86)) || ((LA8_0 >= 103) && (LA8_0 <= 104)))
                                {
                                    alt8 = 5;
                                }
                                else
                                {
                                    if (LA8_0 == DATETIMELITERAL)
                                    {
                                        alt8 = 6;
                                    }
                                    else
                                    {
                                        if (LA8_0 == DATELITERAL)
                                        {
                                            alt8 = 7;
                                        }
                                        else
                                        {
                                            if (LA8_0 == TIMELITERAL)
                                            {
                                                alt8 = 8;
                                            }
                                            else
                                            {
                                                // While speculating, no viable alternative is
                                                // reported only through the failed flag, so the
                                                // calling predicate sees false instead of an
                                                // exception.
                                                if (state.backtracking > 0)
                                                {
                                                    state.failed = true;
                                                    return retval;
                                                }
                                                // Outside backtracking, decision 63 raises
                                                // NoViableAltException, which the catch below turns
                                                // into an AntlrSyntaxException.
                                                throw new NoViableAltException("", 63, 0, this.input);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                switch (alt8)
                {
                    case 1:
                        // Match consumes the expected token type 0x4d and returns it. On a
                        // mismatch it sets state.failed while backtracking, or throws otherwise,
                        // which is why state.failed is checked right after.
                        NULL11 = (IToken) this.Match(this.input, 0x4d, Follow._NULL_in_literal4206);
                        if (state.failed)
                        {
                            return retval;
                        }
                        // The matched token is queued for rewriting only when real trees are being
                        // built.
                        if (state.backtracking == 0)
                        {
                            stream_NULL.Add(NULL11);
                        }
                        if (state.backtracking == 0)
                        {
                            // A nil root_0 collects the result. The new LITERALNULL node becomes
                            // the root of an empty nil list and is then added as the only child of
                            // root_0, giving a one-node tree.
                            retval.Tree = root_0;
                            new RewriteRuleSubtreeStream(adaptor, "rule retval", retval != null ? retval.Tree : null);
                            root_0 = (object) this.adaptor.Nil();
                            object root_1 = (object) this.adaptor.Nil();
                            root_1 = (object) this.adaptor.BecomeRoot((object) this.adaptor.Create(LITERALNULL, NULL11), root_1);
                            this.adaptor.AddChild(root_0, root_1);
                            retval.Tree = root_0;
                        }
                        break;

                    case 2:
                        // Same shape as the null case: match the token, then wrap it in a
                        // LITERALGUID node built from that token.
                        GUIDLITERAL13 = (IToken) this.Match(this.input, GUIDLITERAL, Follow._GUIDLITERAL_in_literal4243);
                        if (state.failed)
                        {
                            return retval;
                        }
                        if (state.backtracking == 0)
                        {
                            stream_GUIDLITERAL.Add(GUIDLITERAL13);
                        }
                        if (state.backtracking == 0)
                        {
                            retval.Tree = root_0;
                            new RewriteRuleSubtreeStream(adaptor, "rule retval", retval != null ? retval.Tree : null);
                            root_0 = (object) this.adaptor.Nil();
                            object root_2 = (object) this.adaptor.Nil();
                            root_2 = (object) this.adaptor.BecomeRoot((object) this.adaptor.Create(LITERALGUID, GUIDLITERAL13), root_2);
                            this.adaptor.AddChild(root_0, root_2);
                            retval.Tree = root_0;
                        }
                        break;

                    case 3:
                        // String tokens become LITERALSTRING nodes; the token itself supplies the
                        // node's text, so no unquoting happens here.
                        STRINGLITERAL15 = (IToken) this.Match(this.input, STRINGLITERAL, Follow._STRINGLITERAL_in_literal4279);
                        if (state.failed)
                        {
                            return retval;
                        }
                        if (state.backtracking == 0)
                        {
                            stream_STRINGLITERAL.Add(STRINGLITERAL15);
                        }
                        if (state.backtracking == 0)
                        {
                            retval.Tree = root_0;
                            new RewriteRuleSubtreeStream(adaptor, "rule retval", retval != null ? retval.Tree : null);
                            root_0 = (object) this.adaptor.Nil();
                            object root_3 = (object) this.adaptor.Nil();
                            root_3 = (object) this.adaptor.BecomeRoot((object) this.adaptor.Create(LITERALSTRING, STRINGLITERAL15), root_3);
                            this.adaptor.AddChild(root_0, root_3);
                            retval.Tree = root_0;
                        }
                        break;

                    case 4:
                        // Boolean tokens become LITERALBOOLEAN nodes built from the matched token.
                        BOOLEANLITERAL17 = (IToken) this.Match(this.input, BOOLEANLITERAL, Follow._BOOLEANLITERAL_in_literal4314);
                        if (state.failed)
                        {
                            return retval;
                        }
                        if (state.backtracking == 0)
                        {
                            stream_BOOLEANLITERAL.Add(BOOLEANLITERAL17);
                        }
                        if (state.backtracking == 0)
                        {
                            retval.Tree = root_0;
                            new RewriteRuleSubtreeStream(adaptor, "rule retval", retval != null ? retval.Tree : null);
                            root_0 = (object) this.adaptor.Nil();
                            object root_4 = (object) this.adaptor.Nil();
                            root_4 = (object) this.adaptor.BecomeRoot((object) this.adaptor.Create(LITERALBOOLEAN, BOOLEANLITERAL17), root_4);
                            this.adaptor.AddChild(root_0, root_4);
                            retval.Tree = root_0;
                        }
                        break;

                    case 5:
                        // There is no rewrite for numbers. The nil root just receives number()'s
                        // tree unchanged, so whatever node types number() produces reach the
                        // caller as they are.
                        root_0 = (object) this.adaptor.Nil();
                        // PushFollow records the follow set for error recovery inside number().
                        // The matching PopFollow must run before the failed check, or the follow
                        // stack would grow on every failed attempt.
                        this.PushFollow(Follow._number_in_literal4347);
                        number22 = this.number();
                        this.PopFollow();
                        if (state.failed)
                        {
                            return retval;
                        }
                        if (state.backtracking == 0)
                        {
                            // Trees are added only when not speculating; during backtracking
                            // number22.Tree is not used.
                            this.adaptor.AddChild(root_0, number22.Tree);
                        }
                        break;

                    case 6:
                        // Date-time tokens become LITERALDATETIME nodes built from the matched
                        // token.
                        DATETIMELITERAL19 = (IToken) this.Match(this.input, DATETIMELITERAL, Follow._DATETIMELITERAL_in_literal4355);
                        if (state.failed)
                        {
                            return retval;
                        }
                        if (state.backtracking == 0)
                        {
                            stream_DATETIMELITERAL.Add(DATETIMELITERAL19);
                        }
                        if (state.backtracking == 0)
                        {
                            retval.Tree = root_0;
                            new RewriteRuleSubtreeStream(adaptor, "rule retval", retval != null ? retval.Tree : null);
                            root_0 = (object) this.adaptor.Nil();
                            object root_5 = (object) this.adaptor.Nil();
                            root_5 = (object) this.adaptor.BecomeRoot((object) this.adaptor.Create(LITERALDATETIME, DATETIMELITERAL19), root_5);
                            this.adaptor.AddChild(root_0, root_5);
                            retval.Tree = root_0;
                        }
                        break;

                    case 7:
                        // Date tokens become LITERALDATE nodes built from the matched token.
                        DATELITERAL21 = (IToken) this.Match(this.input, DATELITERAL, Follow._DATELITERAL_in_literal4389);
                        if (state.failed)
                        {
                            return retval;
                        }
                        if (state.backtracking == 0)
                        {
                            stream_DATELITERAL.Add(DATELITERAL21);
                        }
                        if (state.backtracking == 0)
                        {
                            retval.Tree = root_0;
                            new RewriteRuleSubtreeStream(adaptor, "rule retval", retval != null ? retval.Tree : null);
                            root_0 = (object) this.adaptor.Nil();
                            object root_6 = (object) this.adaptor.Nil();
                            root_6 = (object) this.adaptor.BecomeRoot((object) this.adaptor.Create(LITERALDATE, DATELITERAL21), root_6);
                            this.adaptor.AddChild(root_0, root_6);
                            retval.Tree = root_0;
                        }
                        break;

                    case 8:
                        // Time tokens become LITERALTIME nodes built from the matched token.
                        TIMELITERAL23 = (IToken) this.Match(this.input, TIMELITERAL, Follow._TIMELITERAL_in_literal4424);
                        if (state.failed)
                        {
                            return retval;
                        }
                        if (state.backtracking == 0)
                        {
                            stream_TIMELITERAL.Add(TIMELITERAL23);
                        }
                        if (state.backtracking == 0)
                        {
                            retval.Tree = root_0;
                            new RewriteRuleSubtreeStream(adaptor, "rule retval", retval != null ? retval.Tree : null);
                            root_0 = (object) this.adaptor.Nil();
                            object root_7 = (object) this.adaptor.Nil();
                            root_7 = (object) this.adaptor.BecomeRoot((object) this.adaptor.Create(LITERALTIME, TIMELITERAL23), root_7);
                            this.adaptor.AddChild(root_0, root_7);
                            retval.Tree = root_0;
                        }
                        break;
                }
                // LT(-1) is the last token consumed, which closes the span that began at Start.
                retval.Stop = this.input.LT(-1);
                if (state.backtracking == 0)
                {
                    // RulePostProcessing collapses a nil root with a single child into that child,
                    // so callers receive the literal node itself rather than a list wrapper.
                    retval.Tree = this.adaptor.RulePostProcessing(root_0);
                    this.adaptor.SetTokenBoundaries(retval.Tree, (IToken) retval.Start, (IToken) retval.Stop);
                }
            }
            catch (RecognitionException e)
            {
                // Rewraps the recognition error with a readable message. The message holds the
                // expected and actual token names, the line, the character start and stop indexes,
                // and the token text. A token type or index of -1 prints as "unknown". The message
                // also carries the input text and the rule invocation stack recovered from the
                // exception's stack trace.
                throw new AntlrSyntaxException(Properties.Resource.QueryLanguage_RecognitionException, e, this.input.ToString(), e.Line, e.Index, string.Format(Properties.Resource.QueryLanguage_RecognitionExceptionFriendly, (e.UnexpectedType != -1) ? tokenNames[e.UnexpectedType] : "unknown", (e.Token.Type != -1) ? tokenNames[e.Token.Type] : "unknown", e.Line, ((CommonToken)e.Token).StartIndex == -1 ? "unknown" : ((CommonToken)e.Token).StartIndex.ToString(), ((CommonToken)e.Token).StopIndex == -1 ? "unknown" : ((CommonToken)e.Token).StopIndex.ToString(), e.Token.Text), Antlr.Runtime.BaseRecognizer.GetRuleInvocationStack(new StackTrace(e)), e.Token.ToString());
            }
            finally
            {
                // Only speculative runs are memoized, and the finally block records the outcome
                // even when the rule returned early on failure. A later AlreadyParsedRule check at
                // the same start index can then skip straight to that result.
                if (state.backtracking > 0)
                {
                    this.Memoize(this.input, 57, literal_StartIndex);
                }
            }
            return retval;
        }

        /// <summary>
        /// Checks whether the input, from the current position, reads as a full query in this
        /// order: fromClause, then an optional whereClause, a required orderByClause, an optional
        /// skipClause, an optional takeClause, and finally selectClause. It stops at the first
        /// failing part and leaves state.failed set for EvaluatePredicate to read.
        /// </summary>
        public void synpred4_QueryLanguage_fragment()
        {
            try
            {
                // Full rules are called here. Because EvaluatePredicate has raised the
                // backtracking depth, they only check and consume tokens and build no trees.
                this.PushFollow(Follow._fromClause_in_synpred4_QueryLanguage808);
                this.fromClause();
                this.PopFollow();
                if (state.failed)
                {
                    return;
                }
                int alt2 = 2;
                try
                {
                    int LA2_0 = this.input.LA(1);
                    // The whereClause is attempted only when the next token type is 0x6a; any
                    // other token skips it.
                    if (LA2_0 == 0x6a)
                    {
                        alt2 = 1;
                    }
                }
                finally
                {
                }
                if (alt2 == 1)
                {
                    this.PushFollow(Follow._whereClause_in_synpred4_QueryLanguage810);
                    this.whereClause();
                    this.PopFollow();
                    if (state.failed)
                    {
                        return;
                    }
                }
                // orderByClause has no lookahead guard, so input without one fails this predicate
                // at this point.
                this.PushFollow(Follow._orderByClause_in_synpred4_QueryLanguage813);
                this.orderByClause();
                this.PopFollow();
                if (state.failed)
                {
                    return;
                }
                int alt3 = 2;
                try
                {
                    int LA3_0 = this.input.LA(1);
                    // skipClause is optional and is entered only when the next token type is 0x5e.
                    if (LA3_0 == 0x5e)
                    {
                        alt3 = 1;
                    }
                }
                finally
                {
                }
                if (alt3 == 1)
                {
                    this.PushFollow(Follow._skipClause_in_synpred4_QueryLanguage815);
                    this.skipClause();
                    this.PopFollow();
                    if (state.failed)
                    {
                        return;
                    }
                }
                int alt4 = 2;
                try
                {
                    int LA4_0 = this.input.LA(1);
                    // takeClause is optional and is entered only when the next token type is 100.
                    // It is checked after skipClause, so the two can only appear in that order.
                    if (LA4_0 == 100)
                    {
                        alt4 = 1;
                    }
                }
                finally
                {
                }
                if (alt4 == 1)
                {
                    this.PushFollow(Follow._takeClause_in_synpred4_QueryLanguage818);
                    this.takeClause();
                    this.PopFollow();
                    if (state.failed)
                    {
                        return;
                    }
                }
                // The result of selectClause is not checked here because the method ends; any
                // failure stays in state.failed for the caller.
                this.PushFollow(Follow._selectClause_in_synpred4_QueryLanguage821);
                this.selectClause();
                this.PopFollow();
            }
            finally
            {
                // UnusedFinally
                ;
            }
        }

        /// <summary>
        /// Checks for a bracketed nested query: token type 0x2d, fromClause, an optional
        /// whereClause when the next token type is 0x6a, nestedSelectClause, and then token type
        /// 0x59. It fails at the first part that does not match.
        /// </summary>
        public void synpred9_QueryLanguage_fragment()
        {
            try
            {
                this.Match(this.input, 0x2d, Follow._LEFTROUNDBR_in_synpred9_QueryLanguage922);
                if (state.failed)
                {
                    return;
                }
                this.PushFollow(Follow._fromClause_in_synpred9_QueryLanguage924);
                this.fromClause();
                this.PopFollow();
                if (state.failed)
                {
                    return;
                }
                int alt4 = 2;
                try
                {
                    int LA4_0 = this.input.LA(1);
                    // The same one-token guard as in synpred4 decides whether a whereClause is
                    // attempted.
                    if (LA4_0 == 0x6a)
                    {
                        alt4 = 1;
                    }
                }
                finally
                {
                }
                if (alt4 == 1)
                {
                    this.PushFollow(Follow._whereClause_in_synpred9_QueryLanguage926);
                    this.whereClause();
                    this.PopFollow();
                    if (state.failed)
                    {
                        return;
                    }
                }
                this.PushFollow(Follow._nestedSelectClause_in_synpred9_QueryLanguage929);
                this.nestedSelectClause();
                this.PopFollow();
                if (state.failed)
                {
                    return;
                }
                // The closing token must follow nestedSelectClause directly; any other token
                // leaves state.failed set.
                this.Match(this.input, 0x59, Follow._RIGHTROUNDBR_in_synpred9_QueryLanguage931);
            }
            finally
            {
                // UnusedFinally
                ;
            }
        }

        /// <summary>
        /// Succeeds when an equalityExpression can be parsed from the current position; nothing
        /// after it is checked. SpecialStateTransition29 evaluates this fragment.
        /// </summary>
        public void synpred30_QueryLanguage_fragment()
        {
            try
            {
                this.PushFollow(Follow._equalityExpression_in_synpred30_QueryLanguage2077);
                this.equalityExpression();
                this.PopFollow();
            }
            finally
            {
                // UnusedFinally
                ;
            }
        }

        /// <summary>
        /// Succeeds when inExpression parses from here; only a prefix of the remaining input needs
        /// to match.
        /// </summary>
        public void synpred34_QueryLanguage_fragment()
        {
            try
            {
                this.PushFollow(Follow._inExpression_in_synpred34_QueryLanguage2165);
                this.inExpression();
                this.PopFollow();
            }
            finally
            {
                // UnusedFinally
                ;
            }
        }

        /// <summary>
        /// Succeeds when notInExpression parses from here.
        /// </summary>
        public void synpred35_QueryLanguage_fragment()
        {
            try
            {
                this.PushFollow(Follow._notInExpression_in_synpred35_QueryLanguage2171);
                this.notInExpression();
                this.PopFollow();
            }
            finally
            {
                // UnusedFinally
                ;
            }
        }

        /// <summary>
        /// Succeeds when likeExpression parses from here.
        /// </summary>
        public void synpred36_QueryLanguage_fragment()
        {
            try
            {
                this.PushFollow(Follow._likeExpression_in_synpred36_QueryLanguage2177);
                this.likeExpression();
                this.PopFollow();
            }
            finally
            {
                // UnusedFinally
                ;
            }
        }

        /// <summary>
        /// Requires one expression followed by end of input (token type -1). A valid expression
        /// that is followed by more tokens fails this check.
        /// </summary>
        public void synpred57_QueryLanguage_fragment()
        {
            try
            {
                this.PushFollow(Follow._expression_in_synpred57_QueryLanguage2412);
                this.expression();
                this.PopFollow();
                if (state.failed)
                {
                    return;
                }
                // Token type -1 stands for end of input, so the match succeeds only if no tokens
                // remain.
                this.Match(this.input, -1, Follow._EOF_in_synpred57_QueryLanguage2414);
            }
            finally
            {
                // UnusedFinally
                ;
            }
        }

        /// <summary>
        /// Like synpred57 but narrower: one atomicExpression must cover everything up to end of
        /// input.
        /// </summary>
        public void synpred58_QueryLanguage_fragment()
        {
            try
            {
                this.PushFollow(Follow._atomicExpression_in_synpred58_QueryLanguage2456);
                this.atomicExpression();
                this.PopFollow();
                if (state.failed)
                {
                    return;
                }
                this.Match(this.input, -1, Follow._EOF_in_synpred58_QueryLanguage2458);
            }
            finally
            {
                // UnusedFinally
                ;
            }
        }

        /// <summary>
        /// Succeeds when conditionalOrExpression parses from here.
        /// </summary>
        public void synpred59_QueryLanguage_fragment()
        {
            try
            {
                this.PushFollow(Follow._conditionalOrExpression_in_synpred59_QueryLanguage2547);
                this.conditionalOrExpression();
                this.PopFollow();
            }
            finally
            {
                // UnusedFinally
                ;
            }
        }

        /// <summary>
        /// Succeeds when nestedStatement parses from here.
        /// </summary>
        public void synpred60_QueryLanguage_fragment()
        {
            try
            {
                this.PushFollow(Follow._nestedStatement_in_synpred60_QueryLanguage2553);
                this.nestedStatement();
                this.PopFollow();
            }
            finally
            {
                // UnusedFinally
                ;
            }
        }

        /// <summary>
        /// Succeeds when functionCall parses from here.
        /// </summary>
        public void synpred61_QueryLanguage_fragment()
        {
            try
            {
                this.PushFollow(Follow._functionCall_in_synpred61_QueryLanguage2559);
                this.functionCall();
                this.PopFollow();
            }
            finally
            {
                // UnusedFinally
                ;
            }
        }

        /// <summary>
        /// Succeeds when aggregationFunctionCall parses from here.
        /// </summary>
        public void synpred62_QueryLanguage_fragment()
        {
            try
            {
                this.PushFollow(Follow._aggregationFunctionCall_in_synpred62_QueryLanguage2565);
                this.aggregationFunctionCall();
                this.PopFollow();
            }
            finally
            {
                // UnusedFinally
                ;
            }
        }

        /// <summary>
        /// Succeeds when parenthesizedExpression parses from here.
        /// </summary>
        public void synpred63_QueryLanguage_fragment()
        {
            try
            {
                this.PushFollow(Follow._parenthesizedExpression_in_synpred63_QueryLanguage2571);
                this.parenthesizedExpression();
                this.PopFollow();
            }
            finally
            {
                // UnusedFinally
                ;
            }
        }

        /// <summary>
        /// Succeeds when memberAccess parses from here.
        /// </summary>
        public void synpred64_QueryLanguage_fragment()
        {
            try
            {
                this.PushFollow(Follow._memberAccess_in_synpred64_QueryLanguage2577);
                this.memberAccess();
                this.PopFollow();
            }
            finally
            {
                // UnusedFinally
                ;
            }
        }

        /// <summary>
        /// Runs literal() while speculating. That call also records its outcome in the memo table
        /// for rule 57, so a later real or speculative call at the same index can reuse it.
        /// </summary>
        public void synpred65_QueryLanguage_fragment()
        {
            try
            {
                this.PushFollow(Follow._literal_in_synpred65_QueryLanguage2583);
                this.literal();
                this.PopFollow();
            }
            finally
            {
                // UnusedFinally
                ;
            }
        }

        /// <summary>
        /// Succeeds when environmentAccess parses from here.
        /// </summary>
        public void synpred66_QueryLanguage_fragment()
        {
            try
            {
                this.PushFollow(Follow._environmentAccess_in_synpred66_QueryLanguage2589);
                this.environmentAccess();
                this.PopFollow();
            }
            finally
            {
                // UnusedFinally
                ;
            }
        }

        /// <summary>
        /// Succeeds when parameterAccess parses from here.
        /// </summary>
        public void synpred67_QueryLanguage_fragment()
        {
            try
            {
                this.PushFollow(Follow._parameterAccess_in_synpred67_QueryLanguage2595);
                this.parameterAccess();
                this.PopFollow();
            }
            finally
            {
                // UnusedFinally
                ;
            }
        }

        /// <summary>
        /// A pure two-token check with no rule calls: token type 0x17 must be followed directly by
        /// token type 0x26.
        /// </summary>
        public void synpred68_QueryLanguage_fragment()
        {
            try
            {
                this.Match(this.input, 0x17, Follow._DOT_in_synpred68_QueryLanguage2635);
                if (state.failed)
                {
                    return;
                }
                this.Match(this.input, 0x26, Follow._IDENTIFIER_in_synpred68_QueryLanguage2637);
            }
            finally
            {
                // UnusedFinally
                ;
            }
        }

        /// <summary>
        /// Checks for atomicExpression, then token type 0x27, then parameterAccess, with the
        /// right-hand side being a parameter.
        /// </summary>
        public void synpred89_QueryLanguage_fragment()
        {
            try
            {
                this.PushFollow(Follow._atomicExpression_in_synpred89_QueryLanguage3645);
                this.atomicExpression();
                this.PopFollow();
                if (state.failed)
                {
                    return;
                }
                this.Match(this.input, 0x27, Follow._IN_in_synpred89_QueryLanguage3647);
                if (state.failed)
                {
                    return;
                }
                this.PushFollow(Follow._parameterAccess_in_synpred89_QueryLanguage3650);
                this.parameterAccess();
                this.PopFollow();
            }
            finally
            {
                // UnusedFinally
                ;
            }
        }

        /// <summary>
        /// Has the same prefix as synpred89, but the right-hand side must parse as set.
        /// </summary>
        public void synpred90_QueryLanguage_fragment()
        {
            try
            {
                this.PushFollow(Follow._atomicExpression_in_synpred90_QueryLanguage3656);
                this.atomicExpression();
                this.PopFollow();
                if (state.failed)
                {
                    return;
                }
                this.Match(this.input, 0x27, Follow._IN_in_synpred90_QueryLanguage3658);
                if (state.failed)
                {
                    return;
                }
                this.PushFollow(Follow._set_in_synpred90_QueryLanguage3660);
                this.set();
                this.PopFollow();
            }
            finally
            {
                // UnusedFinally
                ;
            }
        }

        /// <summary>
        /// Checks for atomicExpression, token type 0x27, token type 0x2d, at least one expression,
        /// any number of further expressions each preceded by token type 110, and then token type
        /// 0x59. For example, a list of three expressions runs the loop twice before the closing
        /// token is matched.
        /// </summary>
        public void synpred92_QueryLanguage_fragment()
        {
            try
            {
                this.PushFollow(Follow._atomicExpression_in_synpred92_QueryLanguage3700);
                this.atomicExpression();
                this.PopFollow();
                if (state.failed)
                {
                    return;
                }
                this.Match(this.input, 0x27, Follow._IN_in_synpred92_QueryLanguage3702);
                if (state.failed)
                {
                    return;
                }
                this.Match(this.input, 0x2d, Follow._LEFTROUNDBR_in_synpred92_QueryLanguage3704);
                if (state.failed)
                {
                    return;
                }
                this.PushFollow(Follow._expression_in_synpred92_QueryLanguage3706);
                this.expression();
                this.PopFollow();
                if (state.failed)
                {
                    return;
                }
                try
                {
                    // Repeats while the next token type is 110. Each pass must match that token
                    // and then an expression, so a trailing 110 with no expression after it fails
                    // the predicate.
                    while (true)
                    {
                        int alt10 = 2;
                        try
                        {
                            int LA10_0 = this.input.LA(1);
                            if (LA10_0 == 110)
                            {
                                alt10 = 1;
                            }
                        }
                        finally
                        {
                        }
                        if (alt10 != 1)
                        {
                            break;
                        }
                        this.Match(this.input, 110, Follow._110_in_synpred92_QueryLanguage3710);
                        if (state.failed)
                        {
                            return;
                        }
                        this.PushFollow(Follow._expression_in_synpred92_QueryLanguage3712);
                        this.expression();
                        this.PopFollow();
                        if (state.failed)
                        {
                            return;
                        }
                    }
                }
                finally
                {
                    // UnusedFinally
                    ;
                }
                // The closing token is required only after the loop sees a token other than type
                // 110.
                this.Match(this.input, 0x59, Follow._RIGHTROUNDBR_in_synpred92_QueryLanguage3717);
            }
            finally
            {
                // UnusedFinally
                ;
            }
        }

        /// <summary>
        /// Checks for atomicExpression, then whatever the notInLiteral rule accepts, then
        /// parameterAccess.
        /// </summary>
        public void synpred93_QueryLanguage_fragment()
        {
            try
            {
                this.PushFollow(Follow._atomicExpression_in_synpred93_QueryLanguage3794);
                this.atomicExpression();
                this.PopFollow();
                if (state.failed)
                {
                    return;
                }
                this.PushFollow(Follow._notInLiteral_in_synpred93_QueryLanguage3796);
                this.notInLiteral();
                this.PopFollow();
                if (state.failed)
                {
                    return;
                }
                this.PushFollow(Follow._parameterAccess_in_synpred93_QueryLanguage3799);
                this.parameterAccess();
                this.PopFollow();
            }
            finally
            {
                // UnusedFinally
                ;
            }
        }

        /// <summary>
        /// Has the same prefix as synpred93, but ends with set instead of parameterAccess.
        /// </summary>
        public void synpred94_QueryLanguage_fragment()
        {
            try
            {
                this.PushFollow(Follow._atomicExpression_in_synpred94_QueryLanguage3805);
                this.atomicExpression();
                this.PopFollow();
                if (state.failed)
                {
                    return;
                }
                this.PushFollow(Follow._notInLiteral_in_synpred94_QueryLanguage3807);
                this.notInLiteral();
                this.PopFollow();
                if (state.failed)
                {
                    return;
                }
                this.PushFollow(Follow._set_in_synpred94_QueryLanguage3809);
                this.set();
                this.PopFollow();
            }
            finally
            {
                // UnusedFinally
                ;
            }
        }

        /// <summary>
        /// Has the same prefix as synpred93, followed by the bracketed list form used in synpred92:
        /// token type 0x2d, expressions separated by token type 110, and then token type 0x59.
        /// </summary>
        public void synpred96_QueryLanguage_fragment()
        {
            try
            {
                this.PushFollow(Follow._atomicExpression_in_synpred96_QueryLanguage3847);
                this.atomicExpression();
                this.PopFollow();
                if (state.failed)
                {
                    return;
                }
                this.PushFollow(Follow._notInLiteral_in_synpred96_QueryLanguage3849);
                this.notInLiteral();
                this.PopFollow();
                if (state.failed)
                {
                    return;
                }
                this.Match(this.input, 0x2d, Follow._LEFTROUNDBR_in_synpred96_QueryLanguage3851);
                if (state.failed)
                {
                    return;
                }
                this.PushFollow(Follow._expression_in_synpred96_QueryLanguage3853);
                this.expression();
                this.PopFollow();
                if (state.failed)
                {
                    return;
                }
                try
                {
                    while (true)
                    {
                        int alt12 = 2;
                        try
                        {
                            int LA12_0 = this.input.LA(1);
                            if (LA12_0 == 110)
                            {
                                alt12 = 1;
                            }
                        }
                        finally
                        {
                        }
                        if (alt12 != 1)
                        {
                            break;
                        }
                        this.Match(this.input, 110, Follow._110_in_synpred96_QueryLanguage3857);
                        if (state.failed)
                        {
                            return;
                        }
                        this.PushFollow(Follow._expression_in_synpred96_QueryLanguage3859);
                        this.expression();
                        this.PopFollow();
                        if (state.failed)
                        {
                            return;
                        }
                    }
                }
                finally
                {
                    // UnusedFinally
                    ;
                }
                this.Match(this.input, 0x59, Follow._RIGHTROUNDBR_in_synpred96_QueryLanguage3864);
            }
            finally
            {
                // UnusedFinally
                ;
            }
        }

        /// <summary>
        /// Checks for two atomicExpressions joined by token type 0x2f. The second operand is parsed
        /// with the same rule as the first.
        /// </summary>
        public void synpred98_QueryLanguage_fragment()
        {
            try
            {
                this.PushFollow(Follow._atomicExpression_in_synpred98_QueryLanguage3982);
                this.atomicExpression();
                this.PopFollow();
                if (state.failed)
                {
                    return;
                }
                this.Match(this.input, 0x2f, Follow._LIKE_in_synpred98_QueryLanguage3984);
                if (state.failed)
                {
                    return;
                }
                this.PushFollow(Follow._atomicExpression_in_synpred98_QueryLanguage3986);
                this.atomicExpression();
                this.PopFollow();
            }
            finally
            {
                // UnusedFinally
                ;
            }
        }

        /// <summary>
        /// Runs a fragment speculatively and reports whether it matched, leaving the input position
        /// where it was. The result is true exactly when the fragment finished without setting
        /// state.failed.
        /// </summary>
        private bool EvaluatePredicate(System.Action fragment)
        {
            bool result = false;
            // Raising the depth before the fragment runs puts every rule it calls into checking
            // mode, where no trees are built and mismatches set state.failed instead of throwing.
            // Nested predicates raise it further, for example from 1 to 2.
            this.state.backtracking++;
            try
            {
                // The mark is taken before any token is consumed, so Rewind below can undo
                // whatever the fragment read.
                int start = this.input.Mark();
                try
                {
                    fragment();
                }
                catch (RecognitionException re)
                {
                    // While backtracking, rules report failure through the flag, so an exception
                    // here is only logged. The result still comes from state.failed.
                    Console.Error.WriteLine("impossible: " + re);
                }
                result = !state.failed;
                // Rewinding after both success and failure means a predicate never consumes input;
                // the real parse then starts from the same token.
                this.input.Rewind(start);
            }
            finally
            {
                // UnusedFinally
                ;
            }
            // The depth is restored and the flag cleared so the outer parse continues cleanly.
            // Without the reset, rules after a rejected alternative would see the stale failure
            // and return early.
            this.state.backtracking--;
            state.failed = false;
            return result;
        }

        /// <summary>
        /// Creates the ten prediction DFAs after the base setup. Seven of them (29, 35, 43, 44, 58,
        /// 60 and 61) get a handler for states that need a predicate or extra logic; 16, 42 and 50
        /// are built without one.
        /// </summary>
        protected override void InitDFAs()
        {
            base.InitDFAs();
            this.dfa16 = new DFA16(this);
            this.dfa29 = new DFA29(this, new SpecialStateTransitionHandler(this.SpecialStateTransition29));
            this.dfa35 = new DFA35(this, new SpecialStateTransitionHandler(this.SpecialStateTransition35));
            this.dfa42 = new DFA42(this);
            this.dfa43 = new DFA43(this, new SpecialStateTransitionHandler(this.SpecialStateTransition43));
            this.dfa44 = new DFA44(this, new SpecialStateTransitionHandler(this.SpecialStateTransition44));
            this.dfa50 = new DFA50(this);
            this.dfa58 = new DFA58(this, new SpecialStateTransitionHandler(this.SpecialStateTransition58));
            this.dfa60 = new DFA60(this, new SpecialStateTransitionHandler(this.SpecialStateTransition60));
            this.dfa61 = new DFA61(this, new SpecialStateTransitionHandler(this.SpecialStateTransition61));
        }

        /// <summary>
        /// Called by DFA29 when prediction reaches a state that the transition tables cannot
        /// resolve. Only state 0 is handled: it picks state 2 if synpred30 succeeds, or DEAD if it
        /// does not. Any state with no case, and any result that is not zero or above, falls
        /// through to the error path at the bottom.
        /// </summary>
        private int SpecialStateTransition29(DFA dfa, int s, IIntStream _input)
        {
            ITokenStream input = (ITokenStream) _input;
            int _s = s;
            switch (s)
            {
                case 0:
                    {
                        int LA29_1 = input.LA(1);
                        // The current index is saved before rewinding, so Seek can return the DFA
                        // to its lookahead position after the predicate runs.
                        int index29_1 = input.Index;
                        // Rewind with no argument returns to the most recent mark, so the
                        // predicate is evaluated from where prediction began rather than from the
                        // DFA's current lookahead token.
                        input.Rewind();
                        s = -1;
                        if (this.EvaluatePredicate(new System.Action(this.synpred30_QueryLanguage_fragment)))
                        {
                            s = 2;
                        }
                        else
                        {
                            s = DEAD;
                        }
                        // Restores the DFA's lookahead position whatever the predicate decided,
                        // since EvaluatePredicate only undoes its own consumption.
                        input.Seek(index29_1);
                        if (s >= 0)
                        {
                            return s;
                        }
                        break;
                    }
            }
            // While speculating, an unresolvable state is reported through the failed flag with
            // -1, so the enclosing predicate simply fails.
            if (this.state.backtracking > 0)
            {
                this.state.failed = true;
                return -1;
            }
            // Outside backtracking, the DFA's Error hook is given the exception, with decision
            // 0x1d and the entry state, before it is thrown to the calling rule.
            NoViableAltException nvae = new NoViableAltException(dfa.Description, 0x1d, _s, input);
            dfa.Error(nvae);
            throw nvae;
        }

    }
}
