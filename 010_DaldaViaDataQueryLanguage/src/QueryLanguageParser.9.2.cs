/*
 * Parses the member-declarator and order-by parts of the query language with the ANTLR runtime,
 * turning tokens into abstract syntax trees. Each method is one grammar rule. It records its start
 * token, may return early from the memo table while backtracking, picks an alternative by peeking
 * at tokens, then matches tokens or calls sub-rules. Finally it rewrites the collected pieces into
 * a tree under an imaginary node such as MEMBERDECLARATOR, ORDERBY or ORDERBYEXPRESSION.
 * orderByClause calls orderByLiteral once and orderByExpression one or more times, and
 * orderByExpression calls expression and, when the next token allows, sortLiteral. All methods
 * share the parser's input stream, adaptor and state: while state.backtracking is above zero they
 * build no trees, report failure through state.failed instead of throwing, and memoize their
 * outcome, and a recognition error that escapes is rethrown as AntlrSyntaxException with a
 * located, readable message.
 */
using System;
using Antlr.Runtime;
using Antlr.Runtime.Tree;

namespace DaldaVia.Data.QueryLanguage
{
    public partial class QueryLanguageParser : Antlr.Runtime.Parser
    {
        // $ANTLR start "memberDeclaratorLiteral"
        // memberDeclaratorLiteral : ( DOT IDENTIFIER EQUAL expression -> ^( MEMBERDECLARATOR ^( EQUAL IDENTIFIER expression ) ) | DOT IDENTIFIER EQUAL IDENTIFIER -> ^( MEMBERDECLARATOR ^( EQUAL IDENTIFIER IDENTIFIER ) ) | memberAccess -> ^( MEMBERDECLARATOR memberAccess ) );
        [GrammarRule("memberDeclaratorLiteral")]
        private QueryLanguageParser.memberDeclaratorLiteral_return memberDeclaratorLiteral()
        {
            // Builds a MEMBERDECLARATOR subtree in one of three forms: a dotted name assigned an
            // expression, a dotted name assigned a bare identifier, or a plain memberAccess. The
            // alternative is fixed before any token is consumed by peeking up to five tokens
            // ahead. The two dotted forms share their first three tokens, so only what follows the
            // fourth token tells them apart.
            QueryLanguageParser.memberDeclaratorLiteral_return retval = new QueryLanguageParser.memberDeclaratorLiteral_return();
            // Start is the first lookahead token and Stop is set after matching; both are later
            // stamped onto the tree as its token range.
            retval.Start = input.LT(1);
            // The stream index where this rule began is the key under which the finally block
            // memoizes the outcome of rule 44.
            int memberDeclaratorLiteral_StartIndex = input.Index;
            object root_0 = null;

            IToken DOT33 = null;
            IToken IDENTIFIER34 = null;
            IToken EQUAL35 = null;
            IToken DOT37 = null;
            IToken IDENTIFIER38 = null;
            IToken EQUAL39 = null;
            IToken IDENTIFIER40 = null;
            QueryLanguageParser.expression_return expression36 = default(QueryLanguageParser.expression_return);
            QueryLanguageParser.memberAccess_return memberAccess41 = default(QueryLanguageParser.memberAccess_return);

            // Matched tokens and sub-rule trees are queued here in match order and dequeued by the
            // rewrite in that same order. The DOT token is queued but never read back, so it does
            // not appear in the tree.
            RewriteRuleTokenStream stream_DOT = new RewriteRuleTokenStream(adaptor, "token DOT");
            RewriteRuleTokenStream stream_IDENTIFIER = new RewriteRuleTokenStream(adaptor, "token IDENTIFIER");
            RewriteRuleTokenStream stream_EQUAL = new RewriteRuleTokenStream(adaptor, "token EQUAL");
            RewriteRuleSubtreeStream stream_expression = new RewriteRuleSubtreeStream(adaptor, "rule expression");
            RewriteRuleSubtreeStream stream_memberAccess = new RewriteRuleSubtreeStream(adaptor, "rule memberAccess");
            try
            {
                // While backtracking, a rule already tried at this position is not parsed again.
                // On a memo hit AlreadyParsedRule either moves the stream past the remembered span
                // or sets state.failed for a remembered failure, and the empty retval is returned.
                if ( (state.backtracking > 0) && AlreadyParsedRule(input, 44) )
                {
                    return retval;
                }
                // A leading DOT commits to one of the two dotted forms and a leading IDENTIFIER to
                // memberAccess; any other first token is a syntax error.
                int alt32 = 3;
                int LA32_0 = input.LA(1);

                if (LA32_0 == DOT)
                {
                    if (input.LA(2) == IDENTIFIER)
                    {
                        if (input.LA(3) == EQUAL)
                        {
                            // The fourth token separates the dotted forms. An IDENTIFIER there
                            // needs a fifth token to decide, while a token from the set tested
                            // below predicts alternative 1 at once.
                            int LA32_4 = input.LA(4);

                            if (LA32_4 == IDENTIFIER)
                            {
                                int LA32_5 = input.LA(5);

                                // A bare identifier is taken as the whole value when end of input
                                // (-1), RIGHTCURLYBR or token type 110 follows it, so . name =
                                // other followed by RIGHTCURLYBR yields alternative 2. A DOT as
                                // fifth token, as in . name = other.part, sends the value to
                                // expression through alternative 1.
                                if (LA32_5 == -1 || LA32_5 == RIGHTCURLYBR || LA32_5 == 110)
                                {
                                    alt32 = 2;
                                }
                                else if (LA32_5 == DOT)
                                {
                                    alt32 = 1;
                                }
                                else
                                {
                                    // Inside a predicate a dead end is reported by setting
                                    // state.failed and returning, so the enclosing backtracking
                                    // attempt can try another path; only a non-backtracking parse
                                    // throws.
                                    if (state.backtracking > 0)
                                    {
                                        state.failed = true;
                                        return retval;
                                    }
                                    // Each NoViableAltException carries the prediction state that
                                    // failed (5 here, then 4, 3, 1 and 0 below), which shows how
                                    // far the lookahead got before the input stopped fitting.
                                    NoViableAltException nvae = new NoViableAltException("", 54, 5, input);
                                    throw nvae;
                                }
                            }
                            else if (LA32_4 == 7 || LA32_4 == 9 || (LA32_4 >= COUNT && LA32_4 <= DATETIMELITERAL) || LA32_4 == 25 || LA32_4 == 33 || LA32_4 == 35 || LA32_4 == LEFTROUNDBR || LA32_4 == 64 || (LA32_4 >= MIN && LA32_4 <= MINUS) || LA32_4 == 77 || LA32_4 == 86 || LA32_4 == 92 || (LA32_4 >= STRINGLITERAL && LA32_4 <= SUM) || LA32_4 == TIMELITERAL || (LA32_4 >= UNSIGNED_FLOAT && LA32_4 <= UNSIGNED_INT) || (LA32_4 >= 111 && LA32_4 <= 112))
                            {
                                // Reached when the fourth token is in the set tested just above.
                                // Range tests such as COUNT to DATETIMELITERAL admit every token
                                // type numbered between those bounds, not only the named ones.
                                alt32 = 1;
                            }
                            else
                            {
                                if (state.backtracking > 0)
                                {
                                    state.failed = true;
                                    return retval;
                                }
                                // The fourth token is neither IDENTIFIER nor in the expression
                                // set, so no dotted form fits.
                                NoViableAltException nvae = new NoViableAltException("", 54, 4, input);
                                throw nvae;
                            }
                        }
                        else
                        {
                            if (state.backtracking > 0)
                            {
                                state.failed = true;
                                return retval;
                            }
                            // A DOT and an IDENTIFIER not followed by EQUAL cannot start any
                            // alternative.
                            NoViableAltException nvae = new NoViableAltException("", 54, 3, input);
                            throw nvae;
                        }
                    }
                    else
                    {
                        if (state.backtracking > 0)
                        {
                            state.failed = true;
                            return retval;
                        }
                        // A DOT must be followed directly by an IDENTIFIER.
                        NoViableAltException nvae = new NoViableAltException("", 54, 1, input);
                        throw nvae;
                    }
                }
                else if (LA32_0 == IDENTIFIER)
                {
                    // No leading DOT means the whole member is handed to memberAccess with no
                    // further check here.
                    alt32 = 3;
                }
                else
                {
                    if (state.backtracking > 0)
                    {
                        state.failed = true;
                        return retval;
                    }
                    NoViableAltException nvae = new NoViableAltException("", 54, 0, input);
                    throw nvae;
                }

                switch (alt32)
                {
                    case 1 :
                        // DOT IDENTIFIER EQUAL expression
                        {
                            // Match consumes the expected token. On a mismatch while backtracking
                            // it sets state.failed, which is why every Match and sub-rule call is
                            // followed by a check that returns early.
                            DOT33 = (IToken)Match(input, DOT, Follow._DOT_in_memberDeclaratorLiteral3334);
                            if (state.failed)
                            {
                                return retval;
                            }
                            // Tokens are queued for the rewrite only outside backtracking, since
                            // no tree is built during a predicate.
                            if (state.backtracking == 0)
                            {
                                stream_DOT.Add(DOT33);
                            }
                            IDENTIFIER34 = (IToken)Match(input, IDENTIFIER, Follow._IDENTIFIER_in_memberDeclaratorLiteral3336);
                            if (state.failed)
                            {
                                return retval;
                            }
                            if (state.backtracking == 0)
                            {
                                stream_IDENTIFIER.Add(IDENTIFIER34);
                            }
                            EQUAL35 = (IToken)Match(input, EQUAL, Follow._EQUAL_in_memberDeclaratorLiteral3338);
                            if (state.failed)
                            {
                                return retval;
                            }
                            if (state.backtracking == 0)
                            {
                                stream_EQUAL.Add(EQUAL35);
                            }
                            // PushFollow and PopFollow bracket the sub-rule call so its follow set
                            // is on the stack for error recovery while expression runs.
                            PushFollow(Follow._expression_in_memberDeclaratorLiteral3340);
                            expression36 = expression();
                            PopFollow();
                            if (state.failed)
                            {
                                return retval;
                            }
                            if (state.backtracking == 0)
                            {
                                stream_expression.Add(expression36.Tree);
                            }

                            // AST REWRITE
                            if (state.backtracking == 0)
                            {
                                retval.Tree = root_0;
                                RewriteRuleSubtreeStream stream_retval = new RewriteRuleSubtreeStream(adaptor, "rule retval", retval != null ? retval.Tree : null);

                                // The rewrite starts from a fresh nil node in root_0 rather than
                                // from anything built while matching.
                                root_0 = (object)adaptor.Nil();
                                // -> ^( MEMBERDECLARATOR ^( EQUAL IDENTIFIER expression ) )
                                {
                                    object root_1 = (object)adaptor.Nil();
                                    // BecomeRoot makes the new MEMBERDECLARATOR node the parent of
                                    // the nil node, so root_1 becomes that node and children are
                                    // added under it.
                                    root_1 = (object)adaptor.BecomeRoot((object)adaptor.Create(MEMBERDECLARATOR, "MEMBERDECLARATOR"), root_1);

                                    // ^( EQUAL IDENTIFIER expression )
                                    {
                                        object root_2 = (object)adaptor.Nil();
                                        // The matched EQUAL token becomes the root of the inner
                                        // pair, with the member name as first child and the value
                                        // tree as second, giving ^(MEMBERDECLARATOR ^(EQUAL name
                                        // value)).
                                        root_2 = (object)adaptor.BecomeRoot(stream_EQUAL.NextNode(), root_2);

                                        adaptor.AddChild(root_2, stream_IDENTIFIER.NextNode());
                                        adaptor.AddChild(root_2, stream_expression.NextTree());

                                        adaptor.AddChild(root_1, root_2);
                                    }

                                    adaptor.AddChild(root_0, root_1);
                                }

                                retval.Tree = root_0;
                            }
                        }
                        break;
                    case 2 :
                        // DOT IDENTIFIER EQUAL IDENTIFIER
                        {
                            // Same token sequence as alternative 1, except that the value is a
                            // single IDENTIFIER matched as a token instead of parsed as an
                            // expression.
                            DOT37 = (IToken)Match(input, DOT, Follow._DOT_in_memberDeclaratorLiteral3384);
                            if (state.failed)
                            {
                                return retval;
                            }
                            if (state.backtracking == 0)
                            {
                                stream_DOT.Add(DOT37);
                            }
                            IDENTIFIER38 = (IToken)Match(input, IDENTIFIER, Follow._IDENTIFIER_in_memberDeclaratorLiteral3386);
                            if (state.failed)
                            {
                                return retval;
                            }
                            if (state.backtracking == 0)
                            {
                                stream_IDENTIFIER.Add(IDENTIFIER38);
                            }
                            EQUAL39 = (IToken)Match(input, EQUAL, Follow._EQUAL_in_memberDeclaratorLiteral3388);
                            if (state.failed)
                            {
                                return retval;
                            }
                            if (state.backtracking == 0)
                            {
                                stream_EQUAL.Add(EQUAL39);
                            }
                            // The second IDENTIFIER goes into the same stream as the first, after
                            // it.
                            IDENTIFIER40 = (IToken)Match(input, IDENTIFIER, Follow._IDENTIFIER_in_memberDeclaratorLiteral3390);
                            if (state.failed)
                            {
                                return retval;
                            }
                            if (state.backtracking == 0)
                            {
                                stream_IDENTIFIER.Add(IDENTIFIER40);
                            }

                            // AST REWRITE
                            if (state.backtracking == 0)
                            {
                                retval.Tree = root_0;
                                RewriteRuleSubtreeStream stream_retval = new RewriteRuleSubtreeStream(adaptor, "rule retval", retval != null ? retval.Tree : null);

                                root_0 = (object)adaptor.Nil();
                                // -> ^( MEMBERDECLARATOR ^( EQUAL IDENTIFIER IDENTIFIER ) )
                                {
                                    object root_1 = (object)adaptor.Nil();
                                    root_1 = (object)adaptor.BecomeRoot((object)adaptor.Create(MEMBERDECLARATOR, "MEMBERDECLARATOR"), root_1);

                                    // ^( EQUAL IDENTIFIER IDENTIFIER )
                                    {
                                        object root_2 = (object)adaptor.Nil();
                                        root_2 = (object)adaptor.BecomeRoot(stream_EQUAL.NextNode(), root_2);

                                        // Both identifiers come from one stream, so the first
                                        // NextNode returns the member name and the second the
                                        // assigned identifier. Reordering the matches would swap
                                        // them in the tree.
                                        adaptor.AddChild(root_2, stream_IDENTIFIER.NextNode());
                                        adaptor.AddChild(root_2, stream_IDENTIFIER.NextNode());

                                        adaptor.AddChild(root_1, root_2);
                                    }

                                    adaptor.AddChild(root_0, root_1);
                                }

                                retval.Tree = root_0;
                            }
                        }
                        break;
                    case 3 :
                        // memberAccess
                        {
                            PushFollow(Follow._memberAccess_in_memberDeclaratorLiteral3434);
                            // memberAccess consumes the whole member, including the IDENTIFIER
                            // that the prediction only peeked at.
                            memberAccess41 = memberAccess();
                            PopFollow();
                            if (state.failed)
                            {
                                return retval;
                            }
                            if (state.backtracking == 0)
                            {
                                stream_memberAccess.Add(memberAccess41.Tree);
                            }

                            // AST REWRITE
                            if (state.backtracking == 0)
                            {
                                retval.Tree = root_0;
                                RewriteRuleSubtreeStream stream_retval = new RewriteRuleSubtreeStream(adaptor, "rule retval", retval != null ? retval.Tree : null);

                                root_0 = (object)adaptor.Nil();
                                // -> ^( MEMBERDECLARATOR memberAccess )
                                {
                                    object root_1 = (object)adaptor.Nil();
                                    root_1 = (object)adaptor.BecomeRoot((object)adaptor.Create(MEMBERDECLARATOR, "MEMBERDECLARATOR"), root_1);

                                    // The memberAccess tree becomes the only child of
                                    // MEMBERDECLARATOR; this form has no EQUAL node.
                                    adaptor.AddChild(root_1, stream_memberAccess.NextTree());

                                    adaptor.AddChild(root_0, root_1);
                                }

                                retval.Tree = root_0;
                            }
                        }
                        break;
                }
                // LT(-1) is the last token consumed, so Stop marks the end of whichever
                // alternative matched.
                retval.Stop = input.LT(-1);

                if ( state.backtracking == 0 )
                {
                    // RulePostProcessing reduces the nil root_0 holding one subtree to that
                    // subtree, and SetTokenBoundaries records the Start to Stop token range on it.
                    retval.Tree = adaptor.RulePostProcessing(root_0);
                    adaptor.SetTokenBoundaries(retval.Tree, retval.Start, retval.Stop);
                }
            }
            catch (RecognitionException re)
            {
                // Any recognition error is rethrown as AntlrSyntaxException carrying the raw
                // exception, the input text, line and index, a formatted friendly message and the
                // rule invocation stack. Each EndOfFile comparison puts unknown in place of a
                // value equal to the end-of-file marker, so tokenNames is never indexed with it.
                throw new AntlrSyntaxException(Properties.Resource.QueryLanguage_RecognitionException, re, input.ToString(), re.Line, re.Index, String.Format(Properties.Resource.QueryLanguage_RecognitionExceptionFriendly, (re.UnexpectedType != (int)CharStreamConstants.EndOfFile ? tokenNames[re.UnexpectedType] : "unknown"), (re.Token.Type != (int)CharStreamConstants.EndOfFile ? tokenNames[re.Token.Type] : "unknown"), re.Line, ((CommonToken)re.Token).StartIndex != (int)CharStreamConstants.EndOfFile ? ((CommonToken)re.Token).StartIndex.ToString() : "unknown", ((CommonToken)re.Token).StopIndex != (int)CharStreamConstants.EndOfFile ? ((CommonToken)re.Token).StopIndex.ToString() : "unknown", re.Token.Text), BaseRecognizer.GetRuleInvocationStack(new System.Diagnostics.StackTrace(re)), re.Token.ToString());
            }
            finally
            {
                // Running in finally means every exit, including the early returns on
                // state.failed, stores the outcome of rule 44 at the start index; outside
                // backtracking nothing is memoized.
                if (state.backtracking > 0)
                {
                    Memoize(input, 44, memberDeclaratorLiteral_StartIndex);
                }
            }
            return retval;
        }

        // $ANTLR end "memberDeclaratorLiteral"

        // $ANTLR start "orderByClause"
        // orderByClause : orderByLiteral orderByExpression ( ',' orderByExpression )* -> ^( orderByLiteral ( orderByExpression )+ ) ;
        [GrammarRule("orderByClause")]
        private QueryLanguageParser.orderByClause_return orderByClause()
        {
            // Builds an ORDERBY tree with one ORDERBYEXPRESSION child per sort key. It calls
            // orderByLiteral for the keyword, calls orderByExpression once, then calls it again
            // after each separator token of type 110. For keys a, separator, b desc the result is
            // ^(ORDERBY ^(ORDERBYEXPRESSION a) ^(ORDERBYEXPRESSION b desc)).
            QueryLanguageParser.orderByClause_return retval = new QueryLanguageParser.orderByClause_return();
            retval.Start = input.LT(1);
            // Memo key for rule 45, used by the finally block.
            int orderByClause_StartIndex = input.Index;
            object root_0 = null;

            IToken char_Literal43 = null;
            QueryLanguageParser.orderByLiteral_return orderByLiteral42 = default(QueryLanguageParser.orderByLiteral_return);
            QueryLanguageParser.orderByExpression_return orderByExpression44 = default(QueryLanguageParser.orderByExpression_return);
            QueryLanguageParser.orderByExpression_return orderByExpression45 = default(QueryLanguageParser.orderByExpression_return);

            // The separator token is queued in stream_110, but the rewrite never reads it, so
            // separators are dropped from the tree.
            RewriteRuleTokenStream stream_110 = new RewriteRuleTokenStream(adaptor, "token 110");
            RewriteRuleSubtreeStream stream_orderByLiteral = new RewriteRuleSubtreeStream(adaptor, "rule orderByLiteral");
            RewriteRuleSubtreeStream stream_orderByExpression = new RewriteRuleSubtreeStream(adaptor, "rule orderByExpression");
            try
            {
                // Same memo shortcut as in memberDeclaratorLiteral, for rule 45.
                if ( (state.backtracking > 0) && AlreadyParsedRule(input, 45) )
                {
                    return retval;
                }
                // orderByLiteral orderByExpression ( ',' orderByExpression )*
                {
                    // The keyword must parse first; its one-node tree becomes the root of the
                    // whole clause in the rewrite.
                    PushFollow(Follow._orderByLiteral_in_orderByClause3481);
                    orderByLiteral42 = orderByLiteral();
                    PopFollow();
                    if (state.failed)
                    {
                        return retval;
                    }
                    if (state.backtracking == 0)
                    {
                        stream_orderByLiteral.Add(orderByLiteral42.Tree);
                    }
                    // At least one sort key is required; an empty key list fails here.
                    PushFollow(Follow._orderByExpression_in_orderByClause3483);
                    orderByExpression44 = orderByExpression();
                    PopFollow();
                    if (state.failed)
                    {
                        return retval;
                    }
                    if (state.backtracking == 0)
                    {
                        stream_orderByExpression.Add(orderByExpression44.Tree);
                    }
                    // ( ',' orderByExpression )*
                    while (true)
                    {
                        // Only one token of lookahead is used: the loop continues while the next
                        // token is the separator and stops at the first other token without
                        // consuming it.
                        int alt33 = 2;
                        int LA33_0 = input.LA(1);

                        if ( (LA33_0 == 110) )
                        {
                            alt33 = 1;
                        }

                        if (alt33 != 1)
                        {
                            break;
                        }

                        // ',' orderByExpression
                        char_Literal43 = (IToken)Match(input, 110, Follow._110_in_orderByClause3486);
                        if (state.failed)
                        {
                            return retval;
                        }
                        if (state.backtracking == 0)
                        {
                            stream_110.Add(char_Literal43);
                        }
                        // Each further key is queued after the earlier ones, so tree order follows
                        // source order.
                        PushFollow(Follow._orderByExpression_in_orderByClause3488);
                        orderByExpression45 = orderByExpression();
                        PopFollow();
                        if (state.failed)
                        {
                            return retval;
                        }
                        if (state.backtracking == 0)
                        {
                            stream_orderByExpression.Add(orderByExpression45.Tree);
                        }
                    }

                    // AST REWRITE
                    if (state.backtracking == 0)
                    {
                        retval.Tree = root_0;
                        RewriteRuleSubtreeStream stream_retval = new RewriteRuleSubtreeStream(adaptor, "rule retval", retval != null ? retval.Tree : null);

                        // The rewrite rebuilds from a fresh nil root, discarding the flat list of
                        // matched parts.
                        root_0 = (object)adaptor.Nil();
                        // -> ^( orderByLiteral ( orderByExpression )+ )
                        {
                            object root_1 = (object)adaptor.Nil();
                            // NextNode takes the orderByLiteral tree as a single node, so the
                            // ORDERBY node becomes root_1 and the keys hang beneath it.
                            root_1 = (object)adaptor.BecomeRoot(stream_orderByLiteral.NextNode(), root_1);

                            // A do-while fits because the stream holds at least one tree here: the
                            // first orderByExpression had to succeed to reach this point.
                            do
                            {
                                adaptor.AddChild(root_1, stream_orderByExpression.NextTree());
                            }
                            while ( stream_orderByExpression.HasNext );
                            // Reset rewinds the stream cursor once every key has been copied under
                            // the root.
                            stream_orderByExpression.Reset();

                            adaptor.AddChild(root_0, root_1);
                        }

                        retval.Tree = root_0;
                    }
                }
                // Stop is the last token of the final sort key.
                retval.Stop = input.LT(-1);

                if ( state.backtracking == 0 )
                {
                    // The nil root with its single ORDERBY child reduces to that child.
                    retval.Tree = adaptor.RulePostProcessing(root_0);
                    adaptor.SetTokenBoundaries(retval.Tree, retval.Start, retval.Stop);
                }
            }
            catch (RecognitionException re)
            {
                // Same conversion of recognition errors as in memberDeclaratorLiteral.
                throw new AntlrSyntaxException(Properties.Resource.QueryLanguage_RecognitionException, re, input.ToString(), re.Line, re.Index, String.Format(Properties.Resource.QueryLanguage_RecognitionExceptionFriendly, (re.UnexpectedType != (int)CharStreamConstants.EndOfFile ? tokenNames[re.UnexpectedType] : "unknown"), (re.Token.Type != (int)CharStreamConstants.EndOfFile ? tokenNames[re.Token.Type] : "unknown"), re.Line, ((CommonToken)re.Token).StartIndex != (int)CharStreamConstants.EndOfFile ? ((CommonToken)re.Token).StartIndex.ToString() : "unknown", ((CommonToken)re.Token).StopIndex != (int)CharStreamConstants.EndOfFile ? ((CommonToken)re.Token).StopIndex.ToString() : "unknown", re.Token.Text), BaseRecognizer.GetRuleInvocationStack(new System.Diagnostics.StackTrace(re)), re.Token.ToString());
            }
            finally
            {
                if (state.backtracking > 0)
                {
                    // Memoizes rule 45 on every exit while backtracking.
                    Memoize(input, 45, orderByClause_StartIndex);
                }
            }
            return retval;
        }

        // $ANTLR end "orderByClause"

        // $ANTLR start "orderByLiteral"
        // orderByLiteral : 'order by' -> ^( ORDERBY ) ;
        [GrammarRule("orderByLiteral")]
        private QueryLanguageParser.orderByLiteral_return orderByLiteral()
        {
            // Matches the single ORDERBYLEXER token and replaces it with an imaginary ORDERBY node
            // that has no children. The keyword token is not kept in the tree, but its position is
            // still recorded through the token boundaries.
            QueryLanguageParser.orderByLiteral_return retval = new QueryLanguageParser.orderByLiteral_return();
            retval.Start = input.LT(1);
            int orderByLiteral_StartIndex = input.Index;
            object root_0 = null;

            IToken string_literal46 = null;

            RewriteRuleTokenStream stream_ORDERBYLEXER = new RewriteRuleTokenStream(adaptor, "token ORDERBYLEXER");
            try
            {
                // Memo shortcut for rule 46.
                if ( (state.backtracking > 0) && AlreadyParsedRule(input, 46) )
                {
                    return retval;
                }
                // 'order by'
                {
                    // The keyword is the only token this rule consumes.
                    string_literal46 = (IToken)Match(input, ORDERBYLEXER, Follow._ORDERBYLEXER_in_orderByLiteral3532);
                    if (state.failed)
                    {
                        return retval;
                    }
                    if (state.backtracking == 0)
                    {
                        stream_ORDERBYLEXER.Add(string_literal46);
                    }

                    // AST REWRITE
                    if (state.backtracking == 0)
                    {
                        retval.Tree = root_0;
                        RewriteRuleSubtreeStream stream_retval = new RewriteRuleSubtreeStream(adaptor, "rule retval", retval != null ? retval.Tree : null);

                        root_0 = (object)adaptor.Nil();
                        // -> ^( ORDERBY )
                        {
                            object root_1 = (object)adaptor.Nil();
                            // Create with a type and text makes a fresh node not tied to the
                            // matched token; SetTokenBoundaries later ties it to the keyword's
                            // position.
                            root_1 = (object)adaptor.BecomeRoot((object)adaptor.Create(ORDERBY, "ORDERBY"), root_1);

                            adaptor.AddChild(root_0, root_1);
                        }

                        retval.Tree = root_0;
                    }
                }
                retval.Stop = input.LT(-1);

                if ( state.backtracking == 0 )
                {
                    // The nil root with one ORDERBY child reduces to that node, which
                    // orderByClause then uses as its root.
                    retval.Tree = adaptor.RulePostProcessing(root_0);
                    adaptor.SetTokenBoundaries(retval.Tree, retval.Start, retval.Stop);
                }
            }
            catch (RecognitionException re)
            {
                // Same conversion of recognition errors as above.
                throw new AntlrSyntaxException(Properties.Resource.QueryLanguage_RecognitionException, re, input.ToString(), re.Line, re.Index, String.Format(Properties.Resource.QueryLanguage_RecognitionExceptionFriendly, (re.UnexpectedType != (int)CharStreamConstants.EndOfFile ? tokenNames[re.UnexpectedType] : "unknown"), (re.Token.Type != (int)CharStreamConstants.EndOfFile ? tokenNames[re.Token.Type] : "unknown"), re.Line, ((CommonToken)re.Token).StartIndex != (int)CharStreamConstants.EndOfFile ? ((CommonToken)re.Token).StartIndex.ToString() : "unknown", ((CommonToken)re.Token).StopIndex != (int)CharStreamConstants.EndOfFile ? ((CommonToken)re.Token).StopIndex.ToString() : "unknown", re.Token.Text), BaseRecognizer.GetRuleInvocationStack(new System.Diagnostics.StackTrace(re)), re.Token.ToString());
            }
            finally
            {
                if (state.backtracking > 0)
                {
                    // Memoizes rule 46 while backtracking.
                    Memoize(input, 46, orderByLiteral_StartIndex);
                }
            }
            return retval;
        }

        // $ANTLR end "orderByLiteral"

        // $ANTLR start "orderByExpression"
        // orderByExpression : expression ( sortLiteral )? -> ^( ORDERBYEXPRESSION expression ( sortLiteral )? ) ;
        [GrammarRule("orderByExpression")]
        private QueryLanguageParser.orderByExpression_return orderByExpression()
        {
            // Wraps one sort key as ORDERBYEXPRESSION over an expression and an optional
            // direction. It takes a direction only when the next token is DESC or type 6, the same
            // two types sortLiteral accepts, so the optional part is never entered when
            // sortLiteral would reject it.
            QueryLanguageParser.orderByExpression_return retval = new QueryLanguageParser.orderByExpression_return();
            retval.Start = input.LT(1);
            int orderByExpression_StartIndex = input.Index;
            object root_0 = null;

            QueryLanguageParser.expression_return expression47 = default(QueryLanguageParser.expression_return);
            QueryLanguageParser.sortLiteral_return sortLiteral48 = default(QueryLanguageParser.sortLiteral_return);

            RewriteRuleSubtreeStream stream_expression = new RewriteRuleSubtreeStream(adaptor, "rule expression");
            RewriteRuleSubtreeStream stream_sortLiteral = new RewriteRuleSubtreeStream(adaptor, "rule sortLiteral");
            try
            {
                // Memo shortcut for rule 47.
                if ( (state.backtracking > 0) && AlreadyParsedRule(input, 47) )
                {
                    return retval;
                }
                // expression ( sortLiteral )?
                {
                    // The key itself can be any expression; its tree is queued as the first child.
                    PushFollow(Follow._expression_in_orderByExpression3579);
                    expression47 = expression();
                    PopFollow();
                    if (state.failed)
                    {
                        return retval;
                    }
                    if (state.backtracking == 0)
                    {
                        stream_expression.Add(expression47.Tree);
                    }
                    // ( sortLiteral )?
                    int alt34 = 2;
                    int LA34_0 = input.LA(1);

                    // Any other next token leaves alt34 at 2, the switch does nothing, and the
                    // key's tree has the expression as its only child.
                    if ( (LA34_0 == DESC || LA34_0 == 6) )
                    {
                        alt34 = 1;
                    }

                    switch (alt34)
                    {
                        case 1 :
                            // sortLiteral
                            {
                                PushFollow(Follow._sortLiteral_in_orderByExpression3581);
                                sortLiteral48 = sortLiteral();
                                PopFollow();
                                if (state.failed)
                                {
                                    return retval;
                                }
                                if (state.backtracking == 0)
                                {
                                    stream_sortLiteral.Add(sortLiteral48.Tree);
                                }
                            }
                            break;
                    }

                    // AST REWRITE
                    if (state.backtracking == 0)
                    {
                        retval.Tree = root_0;
                        RewriteRuleSubtreeStream stream_retval = new RewriteRuleSubtreeStream(adaptor, "rule retval", retval != null ? retval.Tree : null);

                        root_0 = (object)adaptor.Nil();
                        // -> ^( ORDERBYEXPRESSION expression ( sortLiteral )? )
                        {
                            object root_1 = (object)adaptor.Nil();
                            // ORDERBYEXPRESSION is a fresh imaginary node whose children are the
                            // key and, when present, the direction.
                            root_1 = (object)adaptor.BecomeRoot((object)adaptor.Create(ORDERBYEXPRESSION, "ORDERBYEXPRESSION"), root_1);

                            adaptor.AddChild(root_1, stream_expression.NextTree());
                            // ( sortLiteral )?
                            if (stream_sortLiteral.HasNext)
                            {
                                adaptor.AddChild(root_1, stream_sortLiteral.NextTree());
                            }
                            // Reset rewinds the optional stream once its one possible element has
                            // been used.
                            stream_sortLiteral.Reset();

                            adaptor.AddChild(root_0, root_1);
                        }

                        retval.Tree = root_0;
                    }
                }
                // Stop is the direction token when one was taken, otherwise the last token of the
                // expression.
                retval.Stop = input.LT(-1);

                if ( state.backtracking == 0 )
                {
                    // The nil root with its single ORDERBYEXPRESSION child reduces to that child.
                    retval.Tree = adaptor.RulePostProcessing(root_0);
                    adaptor.SetTokenBoundaries(retval.Tree, retval.Start, retval.Stop);
                }
            }
            catch (RecognitionException re)
            {
                // Same conversion of recognition errors as above.
                throw new AntlrSyntaxException(Properties.Resource.QueryLanguage_RecognitionException, re, input.ToString(), re.Line, re.Index, String.Format(Properties.Resource.QueryLanguage_RecognitionExceptionFriendly, (re.UnexpectedType != (int)CharStreamConstants.EndOfFile ? tokenNames[re.UnexpectedType] : "unknown"), (re.Token.Type != (int)CharStreamConstants.EndOfFile ? tokenNames[re.Token.Type] : "unknown"), re.Line, ((CommonToken)re.Token).StartIndex != (int)CharStreamConstants.EndOfFile ? ((CommonToken)re.Token).StartIndex.ToString() : "unknown", ((CommonToken)re.Token).StopIndex != (int)CharStreamConstants.EndOfFile ? ((CommonToken)re.Token).StopIndex.ToString() : "unknown", re.Token.Text), BaseRecognizer.GetRuleInvocationStack(new System.Diagnostics.StackTrace(re)), re.Token.ToString());
            }
            finally
            {
                if (state.backtracking > 0)
                {
                    // Memoizes rule 47 while backtracking.
                    Memoize(input, 47, orderByExpression_StartIndex);
                }
            }
            return retval;
        }

        // $ANTLR end "orderByExpression"

        // $ANTLR start "sortLiteral"
        // sortLiteral : ( 'desc' | 'asc' );
        [GrammarRule("sortLiteral")]
        private QueryLanguageParser.sortLiteral_return sortLiteral()
        {
            // Accepts one token of type 6 or DESC and returns a node made directly from that
            // token, with no rewrite, so the node keeps the token's own type and text.
            QueryLanguageParser.sortLiteral_return retval = new QueryLanguageParser.sortLiteral_return();
            retval.Start = input.LT(1);
            int sortLiteral_StartIndex = input.Index;
            object root_0 = null;

            IToken set49 = null;

            try
            {
                // Memo shortcut for rule 48.
                if ( (state.backtracking > 0) && AlreadyParsedRule(input, 48) )
                {
                    return retval;
                }
                // ( 'desc' | 'asc' )
                {
                    // root_0 is made nil before the test so the matched token's node can be added
                    // beneath it.
                    root_0 = (object)adaptor.Nil();
                    set49 = input.LT(1);
                    // Both types are tested before consuming; on success Consume advances one
                    // token and the node is built from set49, the token read before consuming.
                    if (input.LA(1) == 6 || input.LA(1) == DESC)
                    {
                        input.Consume();
                        if (state.backtracking == 0)
                            adaptor.AddChild(root_0, (object)adaptor.Create(set49));
                        // Clearing errorRecovery and failed after a good match ends any recovery
                        // mode left by an earlier error, as Match does after matching a single
                        // token.
                        state.errorRecovery = false;
                        state.failed = false;
                    }
                    else
                    {
                        // Same backtracking rule as elsewhere: report failure through state.failed
                        // instead of throwing.
                        if (state.backtracking > 0)
                        {
                            state.failed = true;
                            return retval;
                        }
                        // Outside backtracking, any other token type raises
                        // MismatchedSetException, which the catch below turns into
                        // AntlrSyntaxException.
                        MismatchedSetException mse =
                            new MismatchedSetException(null, input);
                        throw mse;
                    }
                }
                retval.Stop = input.LT(-1);

                if ( state.backtracking == 0 )
                {
                    // RulePostProcessing turns the nil root holding the token node into that node.
                    // While backtracking nothing was added and no tree is set.
                    retval.Tree = (object)adaptor.RulePostProcessing(root_0);
                    adaptor.SetTokenBoundaries(retval.Tree, retval.Start, retval.Stop);
                }
            }
            catch (RecognitionException re)
            {
                // Same conversion of recognition errors as above.
                throw new AntlrSyntaxException(Properties.Resource.QueryLanguage_RecognitionException, re, input.ToString(), re.Line, re.Index, String.Format(Properties.Resource.QueryLanguage_RecognitionExceptionFriendly, (re.UnexpectedType != (int)CharStreamConstants.EndOfFile ? tokenNames[re.UnexpectedType] : "unknown"), (re.Token.Type != (int)CharStreamConstants.EndOfFile ? tokenNames[re.Token.Type] : "unknown"), re.Line, ((CommonToken)re.Token).StartIndex != (int)CharStreamConstants.EndOfFile ? ((CommonToken)re.Token).StartIndex.ToString() : "unknown", ((CommonToken)re.Token).StopIndex != (int)CharStreamConstants.EndOfFile ? ((CommonToken)re.Token).StopIndex.ToString() : "unknown", re.Token.Text), BaseRecognizer.GetRuleInvocationStack(new System.Diagnostics.StackTrace(re)), re.Token.ToString());
            }
            finally
            {
                if (state.backtracking > 0)
                {
                    // Memoizes rule 48 while backtracking.
                    Memoize(input, 48, sortLiteral_StartIndex);
                }
            }
            return retval;
        }

        // $ANTLR end "sortLiteral"
    }
}
