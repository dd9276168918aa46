/*
 * Recognizes four rules of a query language with the ANTLR runtime and builds syntax trees for
 * them: LIKE and NOT LIKE comparisons between two atomic expressions, and numeric literals with an
 * optional leading plus or minus sign. likeExpression calls atomicExpression and notLikeLiteral.
 * number calls unary_operator and unsigned_number and merges their text into one LITERALNUMERIC
 * node. Each rule reads from the shared token stream and checks the shared state.failed flag after
 * every sub-call. Trees are built only when state.backtracking is zero; during speculative parsing
 * each rule just recognizes input and records its outcome with Memoize, so AlreadyParsedRule can
 * skip a repeat attempt at the same position. Any RecognitionException is rethrown as
 * AntlrSyntaxException, which carries the input text, position and a readable message.
 */
namespace DaldaVia.Data.QueryLanguage
{
using Antlr.Runtime;
using Exception = System.Exception;

    public partial class QueryLanguageParser : Antlr.Runtime.Parser
    {
        #region Rules

        /// <summary>
        /// Parses a LIKE or NOT LIKE comparison and returns a tree rooted at a LIKE or NOTLIKE
        /// node, with the left and right atomic operands as its children. Both alternatives start
        /// with atomicExpression, so the next token cannot pick the branch; the dfa61 prediction
        /// looks past the left operand to decide. Memoization for this rule uses slot 52.
        /// </summary>
        [GrammarRule("likeExpression")]
        private likeExpression_return likeExpression()
        {
            // Start holds the first token of the rule so SetTokenBoundaries can later span the
            // tree over every consumed token; memoize_start is the index that Memoize stores the
            // outcome against.
            var return_value = new likeExpression_return();
            return_value.Start = input.LT(1);
            var memoize_start = input.Index;

            // root_0 stays null unless a rewrite runs, and a rewrite only runs when not
            // backtracking, so a speculative pass returns with no Tree.
            object root_0 = null;

            Antlr.Runtime.IToken LIKE1 = null;
            atomicExpression_return atomicExpression2 = null;

            atomicExpression_return atomicExpression3 = null;

            atomicExpression_return atomicExpression4 = null;

            notLikeLiteral_return notLikeLiteral5 = null;

            atomicExpression_return atomicExpression6 = null;

            // The rewrite streams collect matched tokens and subtrees in the order they were
            // parsed, and the rewrite reads them back in that same order with NextNode and
            // NextTree.
            var stream_LIKE = new Antlr.Runtime.Tree.RewriteRuleTokenStream(adaptor, "token LIKE");
            var stream_atomicExpression = new Antlr.Runtime.Tree.RewriteRuleSubtreeStream(adaptor, "rule atomicExpression");
            var stream_notLikeLiteral = new Antlr.Runtime.Tree.RewriteRuleSubtreeStream(adaptor, "rule notLikeLiteral");
            try
            {
                {
                    // During speculation, a previous attempt at rule 52 from this exact input
                    // position is reused; the runtime either marks the attempt as failed or moves
                    // the input past the text the rule matched before, then the method returns
                    // early.
                    if (state.backtracking > 0 && AlreadyParsedRule(input, 52))
                    {
                        return return_value;
                    }
                    // The default of 2 is always replaced by Predict, which throws
                    // NoViableAltException when neither alternative fits the upcoming tokens.
                    int alt61 = 2;
                    try
                    {
                        // The DFA scans ahead through the whole left operand to see whether LIKE
                        // or NOT follows it; for example name LIKE 'a%' predicts 1, and name NOT
                        // LIKE 'a%' predicts 2.
                        alt61 = dfa61.Predict(input);
                    }
                    catch (NoViableAltException)
                    {
                        // The exception is rethrown unchanged; because it is a
                        // RecognitionException, the outer catch turns it into an
                        // AntlrSyntaxException.
                        throw;
                    }
                    finally
                    {
                    }
                    switch (alt61)
                    {
                        // Alternative 1 makes the matched LIKE token the root and puts the two
                        // operands under it.
                        case 1:
                            // atomicExpression LIKE atomicExpression -> ^( LIKE atomicExpression atomicExpression )
                            {
                                // PushFollow and PopFollow surround every sub-rule call so the
                                // runtime knows which tokens may follow at this grammar position,
                                // which it uses for error reporting and recovery.
                                PushFollow(Follow._atomicExpression_in_likeExpression3982);
                                atomicExpression2 = atomicExpression();
                                PopFollow();
                                // state.failed is set instead of throwing only while backtracking,
                                // so returning here hands back a result with no Tree, and the
                                // caller sees the same flag and stops as well.
                                if (state.failed)
                                {
                                    return return_value;
                                }
                                // Subtrees are gathered only on a real parse; speculative passes
                                // check the input and discard it.
                                if (state.backtracking == 0)
                                {
                                    stream_atomicExpression.Add(atomicExpression2.Tree);
                                }
                                // Match consumes the LIKE token; if the token is not LIKE, it sets
                                // state.failed while backtracking and throws otherwise.
                                LIKE1 = (Antlr.Runtime.IToken)Match(input, LIKE, Follow._LIKE_in_likeExpression3984);
                                if (state.failed)
                                {
                                    return return_value;
                                }
                                if (state.backtracking == 0)
                                {
                                    stream_LIKE.Add(LIKE1);
                                }
                                PushFollow(Follow._atomicExpression_in_likeExpression3986);
                                atomicExpression3 = atomicExpression();
                                PopFollow();
                                if (state.failed)
                                {
                                    return return_value;
                                }
                                if (state.backtracking == 0)
                                {
                                    stream_atomicExpression.Add(atomicExpression3.Tree);
                                }
                                if (state.backtracking == 0)
                                {
                                    // The rewrite builds ^(LIKE left right): a fresh nil root_0
                                    // holds one subtree whose root is the LIKE node.
                                    return_value.Tree = root_0;
                                    var stream_retval = new Antlr.Runtime.Tree.RewriteRuleSubtreeStream(adaptor, "rule retval", return_value != null ? return_value.Tree : null);
                                    root_0 = (object)adaptor.Nil();
                                    {
                                        object root_1 = (object)adaptor.Nil();
                                        // BecomeRoot makes the LIKE node the parent of the empty
                                        // nil root_1, so the operands added next become its
                                        // children.
                                        root_1 = (object)adaptor.BecomeRoot(stream_LIKE.NextNode(), root_1);

                                        // The first NextTree returns the left operand
                                        // (atomicExpression2) and the second returns the right
                                        // (atomicExpression3); changing the order of the Add calls
                                        // above would swap the operands in the tree.
                                        adaptor.AddChild(root_1, stream_atomicExpression.NextTree());
                                        adaptor.AddChild(root_1, stream_atomicExpression.NextTree());
                                        // root_0 is a nil list with a single child;
                                        // RulePostProcessing unwraps it later so the rule's tree
                                        // is the LIKE node itself.
                                        adaptor.AddChild(root_0, root_1);
                                    }
                                    return_value.Tree = root_0;
                                }
                                break;
                            }
                        // Alternative 2 takes its root from notLikeLiteral, which produces one
                        // NOTLIKE node for the NOT LIKE token pair.
                        case 2:
                            // atomicExpression ( notLikeLiteral atomicExpression -> ^( NOTLIKE atomicExpression atomicExpression ) )
                            {
                                PushFollow(Follow._atomicExpression_in_likeExpression4016);
                                atomicExpression4 = atomicExpression();
                                PopFollow();
                                if (state.failed)
                                {
                                    return return_value;
                                }
                                if (state.backtracking == 0)
                                {
                                    stream_atomicExpression.Add(atomicExpression4.Tree);
                                }
                                // notLikeLiteral must consume both NOT and LIKE; NOT followed by
                                // anything else fails here.
                                PushFollow(Follow._notLikeLiteral_in_likeExpression4018);
                                notLikeLiteral5 = notLikeLiteral();
                                PopFollow();
                                if (state.failed)
                                {
                                    return return_value;
                                }
                                if (state.backtracking == 0)
                                {
                                    stream_notLikeLiteral.Add(notLikeLiteral5.Tree);
                                }
                                PushFollow(Follow._atomicExpression_in_likeExpression4020);
                                atomicExpression6 = atomicExpression();
                                PopFollow();
                                if (state.failed)
                                {
                                    return return_value;
                                }
                                if (state.backtracking == 0)
                                {
                                    stream_atomicExpression.Add(atomicExpression6.Tree);
                                }
                                if (state.backtracking == 0)
                                {
                                    return_value.Tree = root_0;
                                    var stream_retval = new Antlr.Runtime.Tree.RewriteRuleSubtreeStream(adaptor, "rule retval", return_value != null ? return_value.Tree : null);
                                    root_0 = (object)adaptor.Nil();
                                    {
                                        object root_1 = (object)adaptor.Nil();
                                        // The NOTLIKE node from notLikeLiteral becomes the root,
                                        // so the result is ^(NOTLIKE left right) and holds no
                                        // separate NOT or LIKE nodes.
                                        root_1 = (object)adaptor.BecomeRoot(stream_notLikeLiteral.NextNode(), root_1);

                                        // As in alternative 1, the left operand comes first and
                                        // the right operand second, in the order they were added
                                        // to the stream.
                                        adaptor.AddChild(root_1, stream_atomicExpression.NextTree());
                                        adaptor.AddChild(root_1, stream_atomicExpression.NextTree());
                                        adaptor.AddChild(root_0, root_1);
                                    }
                                    return_value.Tree = root_0;
                                }
                                break;
                            }
                    }
                }

                // Stop is the last consumed token (LT(-1)); it is recorded even while
                // backtracking, although only a real parse uses it.
                return_value.Stop = input.LT(-1);

                if (state.backtracking == 0)
                {
                    // RulePostProcessing collapses the nil wrapper around the single subtree, and
                    // SetTokenBoundaries stores the start and stop token indexes on the resulting
                    // tree.
                    return_value.Tree = this.adaptor.RulePostProcessing(root_0);
                    this.adaptor.SetTokenBoundaries(return_value.Tree, (Antlr.Runtime.IToken)return_value.Start, (Antlr.Runtime.IToken)return_value.Stop);
                }
            }
            catch (RecognitionException re_rr)
            {
                // Converts the failure into AntlrSyntaxException with the localized message, the
                // whole input text, line and index, and a formatted friendly message. The friendly
                // message lists the expected and actual token names, the line, the start and stop
                // character positions and the token text, and shows "unknown" wherever a value is
                // -1. The rule invocation stack is read from the exception's stack trace.
                throw new AntlrSyntaxException(DaldaVia.Data.QueryLanguage.Properties.Resource.QueryLanguage_RecognitionException, re_rr, this.input.ToString(), re_rr.Line, re_rr.Index, string.Format(DaldaVia.Data.QueryLanguage.Properties.Resource.QueryLanguage_RecognitionExceptionFriendly, re_rr.UnexpectedType != -1 ? QueryLanguageParser.tokenNames[re_rr.UnexpectedType] : "unknown", re_rr.Token.Type != -1 ? QueryLanguageParser.tokenNames[re_rr.Token.Type] : "unknown", re_rr.Line, ((Antlr.Runtime.CommonToken)re_rr.Token).StartIndex != -1 ? ((Antlr.Runtime.CommonToken)re_rr.Token).StartIndex.ToString() : "unknown", ((Antlr.Runtime.CommonToken)re_rr.Token).StopIndex != -1 ? ((Antlr.Runtime.CommonToken)re_rr.Token).StopIndex.ToString() : "unknown", re_rr.Token.Text), Antlr.Runtime.BaseRecognizer.GetRuleInvocationStack(new System.Diagnostics.StackTrace(re_rr)), re_rr.Token.ToString());
            }
            finally
            {
                // Because this is in finally, the outcome of rule 52 at memoize_start is recorded
                // during speculation whether the rule succeeded, failed or returned early, which
                // lets a later AlreadyParsedRule check skip the work.
                if (state.backtracking > 0)
                {
                    Memoize(input, 52, memoize_start);
                }
            }
            // On a real parse, Tree holds the LIKE or NOTLIKE subtree; after a speculative pass it
            // stays null.
            return return_value;
        }

        /// <summary>
        /// Matches the token pair NOT LIKE and replaces it with one NOTLIKE node, so likeExpression
        /// can use it directly as the root of its rewrite. Memoization for this rule uses slot 53.
        /// </summary>
        [GrammarRule("notLikeLiteral")]
        private notLikeLiteral_return notLikeLiteral()
        {
            var return_value = new notLikeLiteral_return();
            return_value.Start = input.LT(1);
            var memoize_start = input.Index;

            object root_0 = null;

            Antlr.Runtime.IToken NOT7 = null;
            Antlr.Runtime.IToken LIKE8 = null;

            var stream_LIKE = new Antlr.Runtime.Tree.RewriteRuleTokenStream(adaptor, "token LIKE");
            var stream_NOT = new Antlr.Runtime.Tree.RewriteRuleTokenStream(adaptor, "token NOT");
            try
            {
                {
                    // Reuses an earlier speculative attempt at this position in the same way as
                    // likeExpression, here with slot 53.
                    if (state.backtracking > 0 && AlreadyParsedRule(input, 53))
                    {
                        return return_value;
                    }
                    // NOT LIKE -> NOTLIKE
                    NOT7 = (Antlr.Runtime.IToken)Match(input, NOT, Follow._NOT_in_notLikeLiteral4063);
                    // A missing NOT sets failed only while backtracking; otherwise Match throws
                    // and the catch below wraps the error.
                    if (state.failed)
                    {
                        return return_value;
                    }
                    if (state.backtracking == 0)
                    {
                        stream_NOT.Add(NOT7);
                    }
                    // LIKE must immediately follow NOT; any other token ends the rule with a
                    // mismatch.
                    LIKE8 = (Antlr.Runtime.IToken)Match(input, LIKE, Follow._LIKE_in_notLikeLiteral4065);
                    if (state.failed)
                    {
                        return return_value;
                    }
                    if (state.backtracking == 0)
                    {
                        stream_LIKE.Add(LIKE8);
                    }
                    if (state.backtracking == 0)
                    {
                        // The rewrite does not read the NOT and LIKE tokens collected above, so
                        // neither appears in the tree.
                        return_value.Tree = root_0;
                        {
                            var stream_retval = new Antlr.Runtime.Tree.RewriteRuleSubtreeStream(adaptor, "rule retval", return_value != null ? return_value.Tree : null);

                            root_0 = (object)adaptor.Nil();
                            {
                                // Create builds a NOTLIKE node with the text "NOTLIKE" that
                                // matches no input token; BecomeRoot over an empty nil leaves it
                                // as a leaf under root_0.
                                adaptor.AddChild(root_0, (object)adaptor.BecomeRoot((object)adaptor.Create(NOTLIKE, "NOTLIKE"), (object)adaptor.Nil()));

                            }
                            return_value.Tree = root_0;
                        }
                    }

                    // Stop is the LIKE token just consumed, so the tree's boundaries span both
                    // words.
                    return_value.Stop = input.LT(-1);

                    if (state.backtracking == 0)
                    {
                        // Unwrapping the nil root_0 gives back the NOTLIKE node itself, which
                        // likeExpression then pulls with NextNode.
                        return_value.Tree = this.adaptor.RulePostProcessing(root_0);
                        this.adaptor.SetTokenBoundaries(return_value.Tree, (Antlr.Runtime.IToken)return_value.Start, (Antlr.Runtime.IToken)return_value.Stop);
                    }
                }
            }
            catch (RecognitionException re_rr)
            {
                throw new AntlrSyntaxException(DaldaVia.Data.QueryLanguage.Properties.Resource.QueryLanguage_RecognitionException, re_rr, this.input.ToString(), re_rr.Line, re_rr.Index, string.Format(DaldaVia.Data.QueryLanguage.Properties.Resource.QueryLanguage_RecognitionExceptionFriendly, re_rr.UnexpectedType != -1 ? QueryLanguageParser.tokenNames[re_rr.UnexpectedType] : "unknown", re_rr.Token.Type != -1 ? QueryLanguageParser.tokenNames[re_rr.Token.Type] : "unknown", re_rr.Line, ((Antlr.Runtime.CommonToken)re_rr.Token).StartIndex != -1 ? ((Antlr.Runtime.CommonToken)re_rr.Token).StartIndex.ToString() : "unknown", ((Antlr.Runtime.CommonToken)re_rr.Token).StopIndex != -1 ? ((Antlr.Runtime.CommonToken)re_rr.Token).StopIndex.ToString() : "unknown", re_rr.Token.Text), Antlr.Runtime.BaseRecognizer.GetRuleInvocationStack(new System.Diagnostics.StackTrace(re_rr)), re_rr.Token.ToString());
            }
            finally
            {
                if (state.backtracking > 0)
                {
                    Memoize(input, 53, memoize_start);
                }
            }
            return return_value;
        }

        /// <summary>
        /// Parses a numeric literal with an optional leading sign and returns a single
        /// LITERALNUMERIC leaf whose text is the sign text followed by the number text. Memoization
        /// for this rule uses slot 54.
        /// </summary>
        [GrammarRule("number")]
        private number_return number()
        {
            var return_value = new number_return();
            return_value.Start = input.LT(1);
            var memoize_start = input.Index;

            object root_0 = null;

            unary_operator_return unary_operator9 = null;

            unsigned_number_return unsigned_number10 = null;

            unsigned_number_return unsigned_number11 = null;

            var stream_unary_operator = new Antlr.Runtime.Tree.RewriteRuleSubtreeStream(adaptor, "rule unary_operator");
            var stream_unsigned_number = new Antlr.Runtime.Tree.RewriteRuleSubtreeStream(adaptor, "rule unsigned_number");
            try
            {
                {
                    if (state.backtracking > 0 && AlreadyParsedRule(input, 54))
                    {
                        return return_value;
                    }
                    // The default of 2 is always replaced or the rule exits, because the lookahead
                    // below either picks an alternative or fails.
                    int alt62 = 2;
                    try
                    {
                        // One token of lookahead is enough here: MINUS or PLUS selects the signed
                        // form, and any token type from UNSIGNED_FLOAT through UNSIGNED_INT
                        // inclusive selects the unsigned form.
                        int LA62_0 = input.LA(1);

                        if ((LA62_0 == MINUS || LA62_0 == PLUS))
                        {
                            alt62 = 1;
                        }
                        else if (((LA62_0 >= UNSIGNED_FLOAT && LA62_0 <= UNSIGNED_INT)))
                        {
                            alt62 = 2;
                        }
                        else
                        {
                            // While speculating, a token that cannot start a number only sets
                            // failed, so the caller can try another alternative.
                            if (state.backtracking > 0)
                            {
                                state.failed = true; return return_value;
                            }

                            // On a real parse the error names decision 62 at state 0, and the
                            // outer catch rethrows it as AntlrSyntaxException.
                            NoViableAltException nvae_d62s0 =
                                                            new NoViableAltException("", 62, 0, input);

                            throw nvae_d62s0;
                        }
                    }
                    finally
                    {
                    }
                    switch (alt62)
                    {
                        case 1:
                            // unary_operator unsigned_number -> ^( LITERALNUMERIC unary_operator unsigned_number )
                            PushFollow(Follow._unary_operator_in_number4102);
                            // unary_operator consumes exactly one sign token.
                            unary_operator9 = unary_operator();
                            PopFollow();
                            if (state.failed)
                            {
                                return return_value;
                            }
                            if (state.backtracking == 0)
                            {
                                stream_unary_operator.Add(unary_operator9.Tree);
                            }
                            PushFollow(Follow._unsigned_number_in_number4104);
                            // A sign must be followed by an unsigned number; a second sign or any
                            // other token fails in unsigned_number.
                            unsigned_number10 = unsigned_number();
                            PopFollow();
                            if (state.failed)
                            {
                                return return_value;
                            }
                            if (state.backtracking == 0)
                            {
                                stream_unsigned_number.Add(unsigned_number10.Tree);
                            }
                            if (state.backtracking == 0)
                            {
                                return_value.Tree = root_0;
                                var stream_retval = new Antlr.Runtime.Tree.RewriteRuleSubtreeStream(adaptor, "rule retval", return_value != null ? return_value.Tree : null);
                                root_0 = (object)adaptor.Nil();
                                {
                                    object root_1 = (object)adaptor.Nil();
                                    // The LITERALNUMERIC node is a leaf whose text joins the
                                    // ToString of the sign tree and the ToString of the number
                                    // tree. When ToString gives the token text, the tokens "-" and
                                    // "12" become "-12", and any spacing between them in the input
                                    // is lost. The sign and number nodes are not kept as children.
                                    root_1 = (object)adaptor.BecomeRoot(
                                    adaptor.Create(LITERALNUMERIC, (unary_operator9 != null ? unary_operator9.Tree : null).ToString() + (unsigned_number10 != null ? unsigned_number10.Tree : null).ToString())
                                    , root_1)

                                    ;

                                    adaptor.AddChild(root_0, root_1);
                                }
                                return_value.Tree = root_0;
                            }
                            break;

                        case 2:
                            // unsigned_number -> ^( LITERALNUMERIC unsigned_number )
                            PushFollow(Follow._unsigned_number_in_number4133);
                            unsigned_number11 = unsigned_number();
                            PopFollow();
                            if (state.failed)
                            {
                                return return_value;
                            }
                            if (state.backtracking == 0)
                            {
                                stream_unsigned_number.Add(unsigned_number11.Tree);
                            }
                            if (state.backtracking == 0)
                            {
                                return_value.Tree = root_0;
                                var stream_retval = new Antlr.Runtime.Tree.RewriteRuleSubtreeStream(adaptor, "rule retval", return_value != null ? return_value.Tree : null);
                                root_0 = (object)adaptor.Nil();
                                {
                                    object root_1 = (object)adaptor.Nil();
                                    // Without a sign, the leaf's text is just the number's text;
                                    // for example "3.5" gives LITERALNUMERIC "3.5".
                                    root_1 = (object)adaptor.BecomeRoot(
                                    adaptor.Create(LITERALNUMERIC, (unsigned_number11 != null ? unsigned_number11.Tree : null).ToString())
                                    , root_1)

                                    ;
                                    adaptor.AddChild(root_0, root_1);
                                }
                                return_value.Tree = root_0;
                            }
                            break;
                    }
                }

                return_value.Stop = input.LT(-1);

                if (state.backtracking == 0)
                {
                    // Unwraps the nil root_0 so the rule returns the LITERALNUMERIC leaf itself.
                    return_value.Tree = this.adaptor.RulePostProcessing(root_0);
                    this.adaptor.SetTokenBoundaries(return_value.Tree, (Antlr.Runtime.IToken)return_value.Start, (Antlr.Runtime.IToken)return_value.Stop);
                }
            }
            catch (RecognitionException re_rr)
            {
                // Reports number errors, including the NoViableAltException above, in the same
                // format as the other rules.
                throw new AntlrSyntaxException(DaldaVia.Data.QueryLanguage.Properties.Resource.QueryLanguage_RecognitionException, re_rr, this.input.ToString(), re_rr.Line, re_rr.Index, string.Format(DaldaVia.Data.QueryLanguage.Properties.Resource.QueryLanguage_RecognitionExceptionFriendly, re_rr.UnexpectedType != -1 ? QueryLanguageParser.tokenNames[re_rr.UnexpectedType] : "unknown", re_rr.Token.Type != -1 ? QueryLanguageParser.tokenNames[re_rr.Token.Type] : "unknown", re_rr.Line, ((Antlr.Runtime.CommonToken)re_rr.Token).StartIndex != -1 ? ((Antlr.Runtime.CommonToken)re_rr.Token).StartIndex.ToString() : "unknown", ((Antlr.Runtime.CommonToken)re_rr.Token).StopIndex != -1 ? ((Antlr.Runtime.CommonToken)re_rr.Token).StopIndex.ToString() : "unknown", re_rr.Token.Text), Antlr.Runtime.BaseRecognizer.GetRuleInvocationStack(new System.Diagnostics.StackTrace(re_rr)), re_rr.Token.ToString());
            }
            finally
            {
                if (state.backtracking > 0)
                {
                    // Records the outcome of slot 54 for this start index while backtracking.
                    Memoize(input, 54, memoize_start);
                }
            }
            return return_value;
        }

        /// <summary>
        /// Matches one MINUS or PLUS token and returns it as a single node. number reads this
        /// node's text to build its literal. Memoization for this rule uses slot 55.
        /// </summary>
        [GrammarRule("unary_operator")]
        private unary_operator_return unary_operator()
        {
            var return_value = new unary_operator_return();
            return_value.Start = input.LT(1);
            var memoize_start = input.Index;

            object root_0 = null;

            Antlr.Runtime.IToken set12 = null;

            try
            {
                {
                    if (state.backtracking > 0 && AlreadyParsedRule(input, 55))
                    {
                        return return_value;
                    }
                    // Set matching adds the matched token directly under a nil root;
                    // RulePostProcessing later unwraps that single child.
                    root_0 = (object)adaptor.Nil();
                    // The token is read before Consume so the node is built from the sign that is
                    // about to be consumed.
                    set12 = (Antlr.Runtime.IToken)input.LT(1);
                    if ((input.LA(1) == MINUS) || (input.LA(1) == PLUS)) {
                        input.Consume();
                        // The node is created only on a real parse; a speculative pass just
                        // consumes the token.
                        if (state.backtracking == 0) {
                            adaptor.AddChild(root_0, (object)adaptor.Create(set12));
                        }
                        // A successful match ends any error-recovery mode and clears the failure
                        // flag.
                        state.errorRecovery = false;
                        state.failed = false;
                    } else {
                        // Any other token fails quietly while backtracking; otherwise a
                        // MismatchedSetException is thrown and wrapped below.
                        if (state.backtracking > 0) {
                            state.failed = true; return return_value;
                        }
                        MismatchedSetException mse = new MismatchedSetException(null, input);
                        throw mse;
                    }

                    return_value.Stop = input.LT(-1);

                    if (state.backtracking == 0)
                    {
                        return_value.Tree = this.adaptor.RulePostProcessing(root_0);
                        this.adaptor.SetTokenBoundaries(return_value.Tree, (Antlr.Runtime.IToken)return_value.Start, (Antlr.Runtime.IToken)return_value.Stop);
                    }
                }
            }
            catch (RecognitionException re_rr)
            {
                throw new AntlrSyntaxException(DaldaVia.Data.QueryLanguage.Properties.Resource.QueryLanguage_RecognitionException, re_rr, this.input.ToString(), re_rr.Line, re_rr.Index, string.Format(DaldaVia.Data.QueryLanguage.Properties.Resource.QueryLanguage_RecognitionExceptionFriendly, re_rr.UnexpectedType != -1 ? QueryLanguageParser.tokenNames[re_rr.UnexpectedType] : "unknown", re_rr.Token.Type != -1 ? QueryLanguageParser.tokenNames[re_rr.Token.Type] : "unknown", re_rr.Line, ((Antlr.Runtime.CommonToken)re_rr.Token).StartIndex != -1 ? ((Antlr.Runtime.CommonToken)re_rr.Token).StartIndex.ToString() : "unknown", ((Antlr.Runtime.CommonToken)re_rr.Token).StopIndex != -1 ? ((Antlr.Runtime.CommonToken)re_rr.Token).StopIndex.ToString() : "unknown", re_rr.Token.Text), Antlr.Runtime.BaseRecognizer.GetRuleInvocationStack(new System.Diagnostics.StackTrace(re_rr)), re_rr.Token.ToString());
            }
            finally
            {
                if (state.backtracking > 0)
                {
                    // Records the outcome of slot 55 for this start index while backtracking.
                    Memoize(input, 55, memoize_start);
                }
            }
            return return_value;
        }

        /// <summary>
        /// Matches one unsigned numeric token and returns it as a single node. The accepted token
        /// types are those numbered from UNSIGNED_FLOAT through UNSIGNED_INT inclusive, so the set
        /// depends on the order of the token-type constants. Memoization for this rule uses slot
        /// 56.
        /// </summary>
        [GrammarRule("unsigned_number")]
        private unsigned_number_return unsigned_number()
        {
            var return_value = new unsigned_number_return();
            return_value.Start = input.LT(1);
            var memoize_start = input.Index;

            object root_0 = null;

            Antlr.Runtime.IToken set13 = null;

            try
            {
                {
                    if (state.backtracking > 0 && AlreadyParsedRule(input, 56))
                    {
                        return return_value;
                    }
                    root_0 = (object)adaptor.Nil();
                    set13 = (Antlr.Runtime.IToken)input.LT(1);
                    // Uses the same inclusive range test as the lookahead in number, so any token
                    // that number routes to alternative 2 is accepted here.
                    if (((input.LA(1) >= UNSIGNED_FLOAT) && (input.LA(1) <= UNSIGNED_INT))) {
                        input.Consume();
                        if (state.backtracking == 0) {
                            // The node keeps the token's own text, which number later copies into
                            // its LITERALNUMERIC leaf.
                            adaptor.AddChild(root_0, (object)adaptor.Create(set13));
                        }
                        state.errorRecovery = false;
                        state.failed = false;
                    } else {
                        if (state.backtracking > 0) {
                            state.failed = true; return return_value;
                        }
                        // A token outside the range produces a MismatchedSetException on a real
                        // parse; the catch below wraps it as AntlrSyntaxException.
                        MismatchedSetException mse = new MismatchedSetException(null, input);
                        throw mse;
                    }

                    return_value.Stop = input.LT(-1);

                    if (state.backtracking == 0)
                    {
                        return_value.Tree = this.adaptor.RulePostProcessing(root_0);
                        this.adaptor.SetTokenBoundaries(return_value.Tree, (Antlr.Runtime.IToken)return_value.Start, (Antlr.Runtime.IToken)return_value.Stop);
                    }
                }
            }
            catch (RecognitionException re_rr)
            {
                throw new AntlrSyntaxException(DaldaVia.Data.QueryLanguage.Properties.Resource.QueryLanguage_RecognitionException, re_rr, this.input.ToString(), re_rr.Line, re_rr.Index, string.Format(DaldaVia.Data.QueryLanguage.Properties.Resource.QueryLanguage_RecognitionExceptionFriendly, re_rr.UnexpectedType != -1 ? QueryLanguageParser.tokenNames[re_rr.UnexpectedType] : "unknown", re_rr.Token.Type != -1 ? QueryLanguageParser.tokenNames[re_rr.Token.Type] : "unknown", re_rr.Line, ((Antlr.Runtime.CommonToken)re_rr.Token).StartIndex != -1 ? ((Antlr.Runtime.CommonToken)re_rr.Token).StartIndex.ToString() : "unknown", ((Antlr.Runtime.CommonToken)re_rr.Token).StopIndex != -1 ? ((Antlr.Runtime.CommonToken)re_rr.Token).StopIndex.ToString() : "unknown", re_rr.Token.Text), Antlr.Runtime.BaseRecognizer.GetRuleInvocationStack(new System.Diagnostics.StackTrace(re_rr)), re_rr.Token.ToString());
            }
            finally
            {
                if (state.backtracking > 0)
                {
                    // Records the outcome of slot 56 for this start index while backtracking.
                    Memoize(input, 56, memoize_start);
                }
            }
            return return_value;
        }

        #endregion
    }
}
