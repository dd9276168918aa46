/*
 * Parses a condition of the form "operand IN target". The operand is an atomic expression; the
 * target is a parameter access, a set, a bracketed list of one or more expressions, or a function
 * call. All four forms start with the same operand and IN, so the first token is used only to
 * reject input that cannot begin the condition, and syntactic predicates then try the forms in a
 * fixed order. Each form yields a tree rooted at the IN token, with the operand as first child and
 * the target as second. While backtracking, no tree is built and outcomes are memoized; in normal
 * parsing, recognition errors are rethrown as AntlrSyntaxException with a readable message.
 */
namespace DaldaVia.Data.QueryLanguage
{
    #pragma warning disable 168, 219
    #pragma warning disable 162

    using System;

    using Antlr.Runtime;
    using Antlr.Runtime.Tree;

    public partial class QueryLanguageParser : global::Antlr.Runtime.Parser
    {
        // $ANTLR start "inExpression"
        [Antlr.Runtime.GrammarRule("inExpression")]
        private AstParserRuleReturnScope<object, IToken> inExpression()
        {
            // Result handed back to the caller: the start and stop tokens and, outside
            // backtracking, the built tree.
            var retval = new AstParserRuleReturnScope<object, IToken>();
            // LT(1) is the next unconsumed token, so Start is the first token of the condition and
            // later marks the tree's start boundary.
            retval.Start = input.LT(1);
            // The stream position at entry is the key under which the finally block memoizes this
            // rule's outcome during backtracking.
            int inExpression_StartIndex = input.Index;
            // Tree under construction. Alternative 1 fills it directly, while alternatives 2 to 4
            // replace it with a fresh nil root in their rewrite step.
            object root_0 = null;

            // Matched tokens and sub-rule results per alternative; each alternative fills only its
            // own variables and the rest stay null.
            IToken IN95 = null;
            IToken IN98 = null;
            IToken IN101 = null;
            IToken LEFTROUNDBR102 = null;
            IToken char_literal104 = null;
            IToken RIGHTROUNDBR106 = null;
            IToken IN108 = null;
            // Sub-rule results keep their trees so they can be attached directly (alternative 1)
            // or pushed into rewrite streams (alternatives 2 to 4).
            AstParserRuleReturnScope<object, IToken> atomicExpression94 = null;
            AstParserRuleReturnScope<object, IToken> parameterAccess96 = null;
            AstParserRuleReturnScope<object, IToken> atomicExpression97 = null;
            AstParserRuleReturnScope<object, IToken> set99 = null;
            AstParserRuleReturnScope<object, IToken> atomicExpression100 = null;
            AstParserRuleReturnScope<object, IToken> expression103 = null;
            AstParserRuleReturnScope<object, IToken> expression105 = null;
            AstParserRuleReturnScope<object, IToken> atomicExpression107 = null;
            AstParserRuleReturnScope<object, IToken> functionCall109 = null;

            // Only alternative 1 builds its tree by hand, so only its IN token needs a separately
            // created tree node.
            object IN95_tree = null;
            // Rewrite streams collect matched tokens and subtrees so alternatives 2 to 4 can
            // rearrange them into the output shape after matching; they are filled only when not
            // backtracking.
            RewriteRuleTokenStream stream_IN = new RewriteRuleTokenStream(adaptor, "token IN");
            RewriteRuleTokenStream stream_LEFTROUNDBR = new RewriteRuleTokenStream(adaptor, "token LEFTROUNDBR");
            RewriteRuleTokenStream stream_110 = new RewriteRuleTokenStream(adaptor, "token 110");
            RewriteRuleTokenStream stream_RIGHTROUNDBR = new RewriteRuleTokenStream(adaptor, "token RIGHTROUNDBR");
            // Subtree streams hold the trees returned by sub-rules, consumed in the order they
            // were added when the rewrite runs.
            RewriteRuleSubtreeStream stream_atomicExpression = new RewriteRuleSubtreeStream(adaptor, "rule atomicExpression");
            RewriteRuleSubtreeStream stream_set = new RewriteRuleSubtreeStream(adaptor, "rule set");
            RewriteRuleSubtreeStream stream_expression = new RewriteRuleSubtreeStream(adaptor, "rule expression");
            RewriteRuleSubtreeStream stream_functionCall = new RewriteRuleSubtreeStream(adaptor, "rule functionCall");
            try
            {
                // While backtracking, a rule already tried at this position returns at once.
                // AlreadyParsedRule either moves the input past the remembered end or sets
                // state.failed if the earlier try failed, so the predicates do not reparse the
                // same text.
                if (state.backtracking > 0 && AlreadyParsedRule(input, (int)LITERALDATE)) 
                {
                    return retval; 
                }

                // Alternative 4, the function call, is the fallback used when none of the three
                // predicates succeeds.
                int alt4 = 4;
                // The first token only filters input: every listed token type runs the same
                // predicate chain, and any other type cannot start the condition.
                switch (input.LA(1))
                {
                    case LEFTROUNDBR:
                        {
                        int LA4_1 = input.LA(2);

                        // All four forms begin with atomicExpression IN, so fixed lookahead cannot
                        // separate them. Each predicate speculatively parses one form and rewinds,
                        // and the first that succeeds wins. The order (parameter access, set,
                        // bracketed list) decides the result when input fits more than one form.
                        if ((EvaluatePredicate(synpred89_QueryLanguage_fragment)))
                        {
                            alt4 = 1;
                        }
                        else if ((EvaluatePredicate(synpred90_QueryLanguage_fragment)))
                        {
                            alt4 = 2;
                        }
                        else if ((EvaluatePredicate(synpred92_QueryLanguage_fragment)))
                        {
                            alt4 = 3;
                        }
                        else 
                        {
                            // No predicate matched, so the function-call form is chosen without a
                            // check; a mismatch then appears as an error while parsing that
                            // alternative.
                            alt4 = 4;}
                        }
                        break;
                    case 111:
                        {
                        int LA4_2 = input.LA(2);

                        if ((EvaluatePredicate(synpred89_QueryLanguage_fragment)))
                        {
                            alt4 = 1;
                        }
                        else if ((EvaluatePredicate(synpred90_QueryLanguage_fragment)))
                        {
                            alt4 = 2;
                        }
                        else if ((EvaluatePredicate(synpred92_QueryLanguage_fragment)))
                        {
                            alt4 = 3;
                        }
                        else 
                        {
                            alt4 = 4;}
                        }
                        break;
                    case 38:
                        {
                        int LA4_3 = input.LA(2);

                        if ((EvaluatePredicate(synpred89_QueryLanguage_fragment)))
                        {
                            alt4 = 1;
                        }
                        else if ((EvaluatePredicate(synpred90_QueryLanguage_fragment)))
                        {
                            alt4 = 2;
                        }
                        else if ((EvaluatePredicate(synpred92_QueryLanguage_fragment)))
                        {
                            alt4 = 3;
                        }
                        else 
                        {
                            alt4 = 4;}
                        }
                        break;
                    case 77:
                        {
                        int LA4_4 = input.LA(2);

                        if ((EvaluatePredicate(synpred89_QueryLanguage_fragment)))
                        {
                            alt4 = 1;
                        }
                        else if ((EvaluatePredicate(synpred90_QueryLanguage_fragment)))
                        {
                            alt4 = 2;
                        }
                        else if ((EvaluatePredicate(synpred92_QueryLanguage_fragment)))
                        {
                            alt4 = 3;
                        }
                        else 
                        {
                            alt4 = 4;}
                        }
                        break;
                    case 33:
                        {
                        int LA4_5 = input.LA(2);

                        if ((EvaluatePredicate(synpred89_QueryLanguage_fragment)))
                        {
                            alt4 = 1;
                        }
                        else if ((EvaluatePredicate(synpred90_QueryLanguage_fragment)))
                        {
                            alt4 = 2;
                        }
                        else if ((EvaluatePredicate(synpred92_QueryLanguage_fragment)))
                        {
                            alt4 = 3;
                        }
                        else 
                        {
                            alt4 = 4;}
                        }
                        break;
                    case 98:
                        {
                        int LA4_6 = input.LA(2);

                        if ((EvaluatePredicate(synpred89_QueryLanguage_fragment)))
                        {
                            alt4 = 1;
                        }
                        else if ((EvaluatePredicate(synpred90_QueryLanguage_fragment)))
                        {
                            alt4 = 2;
                        }
                        else if ((EvaluatePredicate(synpred92_QueryLanguage_fragment)))
                        {
                            alt4 = 3;
                        }
                        else 
                        {
                            alt4 = 4;}
                        }
                        break;
                    case 9:
                        {
                        int LA4_7 = input.LA(2);

                        if ((EvaluatePredicate(synpred89_QueryLanguage_fragment)))
                        {
                            alt4 = 1;
                        }
                        else if ((EvaluatePredicate(synpred90_QueryLanguage_fragment)))
                        {
                            alt4 = 2;
                        }
                        else if ((EvaluatePredicate(synpred92_QueryLanguage_fragment)))
                        {
                            alt4 = 3;
                        }
                        else 
                        {
                            alt4 = 4;}
                        }
                        break;
                    // Token types that share a case run the same predicate chain, so grouping them
                    // does not change which alternative is picked.
                    case 68:
                    case 86:
                        {
                        int LA4_8 = input.LA(2);

                        if ((EvaluatePredicate(synpred89_QueryLanguage_fragment)))
                        {
                            alt4 = 1;
                        }
                        else if ((EvaluatePredicate(synpred90_QueryLanguage_fragment)))
                        {
                            alt4 = 2;
                        }
                        else if ((EvaluatePredicate(synpred92_QueryLanguage_fragment)))
                        {
                            alt4 = 3;
                        }
                        else 
                        {
                            alt4 = 4;}
                        }
                        break;
                    case 103:
                    case 104:
                        {
                        int LA4_9 = input.LA(2);

                        if ((EvaluatePredicate(synpred89_QueryLanguage_fragment)))
                        {
                            alt4 = 1;
                        }
                        else if ((EvaluatePredicate(synpred90_QueryLanguage_fragment)))
                        {
                            alt4 = 2;
                        }
                        else if ((EvaluatePredicate(synpred92_QueryLanguage_fragment)))
                        {
                            alt4 = 3;
                        }
                        else 
                        {
                            alt4 = 4;}
                        }
                        break;
                    case 17:
                        {
                        int LA4_10 = input.LA(2);

                        if ((EvaluatePredicate(synpred89_QueryLanguage_fragment)))
                        {
                            alt4 = 1;
                        }
                        else if ((EvaluatePredicate(synpred90_QueryLanguage_fragment)))
                        {
                            alt4 = 2;
                        }
                        else if ((EvaluatePredicate(synpred92_QueryLanguage_fragment)))
                        {
                            alt4 = 3;
                        }
                        else 
                        {
                            alt4 = 4;}
                        }
                        break;
                    case 16:
                        {
                        int LA4_11 = input.LA(2);

                        if ((EvaluatePredicate(synpred89_QueryLanguage_fragment)))
                        {
                            alt4 = 1;
                        }
                        else if ((EvaluatePredicate(synpred90_QueryLanguage_fragment)))
                        {
                            alt4 = 2;
                        }
                        else if ((EvaluatePredicate(synpred92_QueryLanguage_fragment)))
                        {
                            alt4 = 3;
                        }
                        else 
                        {
                            alt4 = 4;}
                        }
                        break;
                    case 101:
                        {
                        int LA4_12 = input.LA(2);

                        if ((EvaluatePredicate(synpred89_QueryLanguage_fragment)))
                        {
                            alt4 = 1;
                        }
                        else if ((EvaluatePredicate(synpred90_QueryLanguage_fragment)))
                        {
                            alt4 = 2;
                        }
                        else if ((EvaluatePredicate(synpred92_QueryLanguage_fragment)))
                        {
                            alt4 = 3;
                        }
                        else 
                        {
                            alt4 = 4;}
                        }
                        break;
                    case 7:
                    case 15:
                    case 64:
                    case 67:
                    case 99:
                        {
                        int LA4_13 = input.LA(2);

                        if ((EvaluatePredicate(synpred89_QueryLanguage_fragment)))
                        {
                            alt4 = 1;
                        }
                        else if ((EvaluatePredicate(synpred90_QueryLanguage_fragment)))
                        {
                            alt4 = 2;
                        }
                        else if ((EvaluatePredicate(synpred92_QueryLanguage_fragment)))
                        {
                            alt4 = 3;
                        }
                        else 
                        {
                            alt4 = 4;}
                        }
                        break;
                    case 14:
                        {
                        int LA4_14 = input.LA(2);

                        if ((EvaluatePredicate(synpred89_QueryLanguage_fragment)))
                        {
                            alt4 = 1;
                        }
                        else if ((EvaluatePredicate(synpred90_QueryLanguage_fragment)))
                        {
                            alt4 = 2;
                        }
                        else if ((EvaluatePredicate(synpred92_QueryLanguage_fragment)))
                        {
                            alt4 = 3;
                        }
                        else 
                        {
                            alt4 = 4;}
                        }
                        break;
                    case 25:
                        {
                        int LA4_15 = input.LA(2);

                        if ((EvaluatePredicate(synpred89_QueryLanguage_fragment)))
                        {
                            alt4 = 1;
                        }
                        else if ((EvaluatePredicate(synpred90_QueryLanguage_fragment)))
                        {
                            alt4 = 2;
                        }
                        else if ((EvaluatePredicate(synpred92_QueryLanguage_fragment)))
                        {
                            alt4 = 3;
                        }
                        else 
                        {
                            alt4 = 4;}
                        }
                        break;
                    case 112:
                        {
                        int LA4_16 = input.LA(2);

                        if ((EvaluatePredicate(synpred89_QueryLanguage_fragment)))
                        {
                            alt4 = 1;
                        }
                        else if ((EvaluatePredicate(synpred90_QueryLanguage_fragment)))
                        {
                            alt4 = 2;
                        }
                        else if ((EvaluatePredicate(synpred92_QueryLanguage_fragment)))
                        {
                            alt4 = 3;
                        }
                        else 
                        {
                            alt4 = 4;}
                        }
                        break;
                    case 35:
                        {
                        int LA4_17 = input.LA(2);

                        if ((EvaluatePredicate(synpred89_QueryLanguage_fragment)))
                        {
                            alt4 = 1;
                        }
                        else if ((EvaluatePredicate(synpred90_QueryLanguage_fragment)))
                        {
                            alt4 = 2;
                        }
                        else if ((EvaluatePredicate(synpred92_QueryLanguage_fragment)))
                        {
                            alt4 = 3;
                        }
                        else 
                        {
                            alt4 = 4;}
                        }
                        break;
                    case 92:
                        {
                        int LA4_18 = input.LA(2);

                        if ((EvaluatePredicate(synpred89_QueryLanguage_fragment)))
                        {
                            alt4 = 1;
                        }
                        else if ((EvaluatePredicate(synpred90_QueryLanguage_fragment)))
                        {
                            alt4 = 2;
                        }
                        else if ((EvaluatePredicate(synpred92_QueryLanguage_fragment)))
                        {
                            alt4 = 3;
                        }
                        else 
                        {
                            alt4 = 4;}
                        }
                        break;
                    // The first token cannot begin any of the four forms.
                    default:
                        // Inside a predicate, failure is signalled through state.failed so the
                        // enclosing trial can move on to its next option instead of unwinding
                        // through an exception.
                        if (state.backtracking > 0) {state.failed = true; return retval;}
                        // Outside backtracking, the no-viable-alternative error is thrown and then
                        // converted into a readable syntax error by the catch block below.
                        NoViableAltException nvae_d4s0 =
                            new NoViableAltException("", 58, 0, input, 1);

                        throw nvae_d4s0;
                }

                // Only the chosen alternative is parsed for real; every branch re-parses the
                // operand from the position the predicates rewound to.
                switch (alt4) 
                {
                case 1 :
                    // atomicExpression IN parameterAccess
                    {
                    // The nil root temporarily holds the operand until IN becomes the real root.
                    root_0 = (object)adaptor.Nil();

                    PushFollow(Follow._atomicExpression_in_inExpression3645);
                    // PushFollow and PopFollow bracket each sub-rule call with the set of tokens
                    // that may follow it, which the runtime uses when reporting errors.
                    atomicExpression94 = atomicExpression();
                    PopFollow();
                    // state.failed is only set while backtracking; the rule stops at once and
                    // leaves the enclosing trial to discard the attempt.
                    if (state.failed) return retval;
                    // Trees are built only in real parsing; speculative runs skip all tree work so
                    // that rewinding leaves nothing behind.
                    if (state.backtracking == 0)
                    {
                    	adaptor.AddChild(root_0, atomicExpression94.Tree);
                    }
                    // IN must follow the operand in every form; Match consumes it or reports the
                    // mismatch.
                    IN95=(IToken)Match(input,IN,Follow._IN_in_inExpression3647); if (state.failed) return retval;
                    if (state.backtracking == 0) {
                    IN95_tree = (object)adaptor.Create(IN95);
                    // BecomeRoot makes IN the parent of what root_0 already holds, so the operand
                    // is its first child and the parameter access added next is the second: ^(IN
                    // operand parameterAccess).
                    root_0 = (object)adaptor.BecomeRoot(IN95_tree, root_0);
                    }
                    // The parameter access is the last piece of this form, and its tree becomes
                    // the second child of IN.
                    PushFollow(Follow._parameterAccess_in_inExpression3650);
                    parameterAccess96 = parameterAccess();
                    PopFollow();
                    if (state.failed) return retval;
                    if (state.backtracking == 0)
                    {
                    	adaptor.AddChild(root_0, parameterAccess96.Tree);
                    }

                    }
                    break;
                case 2 :
                    // atomicExpression IN set
                    {
                    PushFollow(Follow._atomicExpression_in_inExpression3656);
                    atomicExpression97 = atomicExpression();
                    PopFollow();
                    if (state.failed) return retval;
                    // Here sub-results go into rewrite streams rather than the tree, so the
                    // rewrite below can place them.
                    if (state.backtracking == 0) stream_atomicExpression.Add(atomicExpression97.Tree);
                    IN98=(IToken)Match(input,IN,Follow._IN_in_inExpression3658); if (state.failed) return retval;
                    if (state.backtracking == 0) stream_IN.Add(IN98);

                    PushFollow(Follow._set_in_inExpression3660);
                    // @set escapes the contextual keyword so the generated rule method can be
                    // named set.
                    set99 = @set();
                    PopFollow();
                    if (state.failed) return retval;
                    if (state.backtracking == 0) stream_set.Add(set99.Tree);


                    // AST REWRITE
                    // elements:          atomicExpression, IN, set
                    if (state.backtracking == 0) {
                    retval.Tree = root_0;
                    RewriteRuleSubtreeStream stream_retval = new RewriteRuleSubtreeStream(adaptor, "rule retval", retval!=null ? retval.Tree : null);

                    // The rewrite starts from a fresh nil root; the streams, not the earlier
                    // root_0, supply all the pieces.
                    root_0 = (object)adaptor.Nil();
                    // -> ^( IN atomicExpression ^( set ) )
                    {
                        {
                        object root_1 = (object)adaptor.Nil();
                        // NextNode takes the collected IN token as a single node so it can serve
                        // as the root.
                        root_1 = (object)adaptor.BecomeRoot(stream_IN.NextNode(), root_1);

                        adaptor.AddChild(root_1, stream_atomicExpression.NextTree());
                        // ^( set )
                        {
                        object root_2 = (object)adaptor.Nil();
                        // The set result is taken with NextNode, which yields a single node usable
                        // as a root, instead of NextTree, which yields the whole subtree.
                        root_2 = (object)adaptor.BecomeRoot(stream_set.NextNode(), root_2);

                        adaptor.AddChild(root_1, root_2);
                        }

                        // The finished ^(IN operand ^(set)) tree hangs under the nil root;
                        // RulePostProcessing later removes that single-child wrapper.
                        adaptor.AddChild(root_0, root_1);
                        }

                    }

                    retval.Tree = root_0;retval.Tree = root_0;}


                    }
                    break;
                // Chosen when the third predicate succeeds, meaning a bracketed list follows IN.
                case 3 :
                    // atomicExpression IN LEFTROUNDBR expression ( T__110 expression )* RIGHTROUNDBR
                    {
                    PushFollow(Follow._atomicExpression_in_inExpression3700);
                    atomicExpression100 = atomicExpression();
                    PopFollow();
                    if (state.failed) return retval;
                    if (state.backtracking == 0) stream_atomicExpression.Add(atomicExpression100.Tree);
                    IN101=(IToken)Match(input,IN,Follow._IN_in_inExpression3702); if (state.failed) return retval;
                    if (state.backtracking == 0) stream_IN.Add(IN101);

                    // The brackets and separators are matched and collected, but the rewrite
                    // leaves them out of the tree.
                    LEFTROUNDBR102=(IToken)Match(input,LEFTROUNDBR,Follow._LEFTROUNDBR_in_inExpression3704); if (state.failed) return retval;
                    if (state.backtracking == 0) stream_LEFTROUNDBR.Add(LEFTROUNDBR102);

                    PushFollow(Follow._expression_in_inExpression3706);
                    // The first item is parsed before the loop, so the list always holds at least
                    // one expression.
                    expression103 = expression();
                    PopFollow();
                    if (state.failed) return retval;
                    if (state.backtracking == 0) stream_expression.Add(expression103.Tree);
                    // ( T__110 expression )*
                    while (true)
                    {
                        int alt3 = 2;
                        int LA3_0 = input.LA(1);

                        // The loop runs only while the next token is the T__110 separator; any
                        // other token ends the list, and RIGHTROUNDBR must then match.
                        if ((LA3_0 == T__110))
                        {
                            alt3 = 1;
                        }

                        if (alt3 != 1)
                        {
                            break;
                        }

                        char_literal104=(IToken)Match(input,T__110,Follow._110_in_inExpression3710); if (state.failed) return retval;
                        if (state.backtracking == 0) stream_110.Add(char_literal104);

                        PushFollow(Follow._expression_in_inExpression3712);
                        // Each further item follows a separator and is appended to the same
                        // stream, which keeps the source order.
                        expression105 = expression();
                        PopFollow();
                        if (state.failed) return retval;
                        if (state.backtracking == 0) stream_expression.Add(expression105.Tree);
                    }

                    // If the list is not closed here, Match reports the mismatch, or sets
                    // state.failed while backtracking.
                    RIGHTROUNDBR106=(IToken)Match(input,RIGHTROUNDBR,Follow._RIGHTROUNDBR_in_inExpression3717); if (state.failed) return retval;
                    if (state.backtracking == 0) stream_RIGHTROUNDBR.Add(RIGHTROUNDBR106);



                    // AST REWRITE
                    // elements:          atomicExpression, IN, expression
                    if (state.backtracking == 0) {
                    retval.Tree = root_0;
                    RewriteRuleSubtreeStream stream_retval = new RewriteRuleSubtreeStream(adaptor, "rule retval", retval!=null ? retval.Tree : null);

                    root_0 = (object)adaptor.Nil();
                    // -> ^( IN atomicExpression ^( INLITERALLIST ( expression )+ ) )
                    {
                        {
                        object root_1 = (object)adaptor.Nil();
                        root_1 = (object)adaptor.BecomeRoot(stream_IN.NextNode(), root_1);

                        adaptor.AddChild(root_1, stream_atomicExpression.NextTree());
                        // ^( INLITERALLIST ( expression )+ )
                        {
                        object root_2 = (object)adaptor.Nil();
                        // INLITERALLIST is an imaginary node created from a token type rather than
                        // from input, and it groups the list items. For the three items a, b, c
                        // the result is ^(IN operand ^(INLITERALLIST a b c)).
                        root_2 = (object)adaptor.BecomeRoot((object)adaptor.Create(INLITERALLIST, "INLITERALLIST"), root_2);

                        // Guard for the one-or-more rewrite; because one expression is always
                        // matched before the loop, the stream is not empty when this runs.
                        if ( !(stream_expression.HasNext) ) {
                            throw new RewriteEarlyExitException();
                        }
                        while ( stream_expression.HasNext )
                        {
                            // Every collected expression becomes a child of INLITERALLIST in the
                            // order it was parsed.
                            adaptor.AddChild(root_2, stream_expression.NextTree());

                        }
                        // Reset rewinds the stream once all expressions have been consumed.
                        stream_expression.Reset();

                        adaptor.AddChild(root_1, root_2);
                        }

                        adaptor.AddChild(root_0, root_1);
                        }

                    }

                    retval.Tree = root_0;retval.Tree = root_0;}


                    }
                    break;
                // Reached as the fallback whenever none of the three predicates matched.
                case 4 :
                    // atomicExpression IN functionCall
                    {
                    PushFollow(Follow._atomicExpression_in_inExpression3746);
                    atomicExpression107 = atomicExpression();
                    PopFollow();
                    if (state.failed) return retval;
                    if (state.backtracking == 0) stream_atomicExpression.Add(atomicExpression107.Tree);
                    IN108=(IToken)Match(input,IN,Follow._IN_in_inExpression3748); if (state.failed) return retval;
                    if (state.backtracking == 0) stream_IN.Add(IN108);

                    PushFollow(Follow._functionCall_in_inExpression3750);
                    // The function call is parsed without a prior predicate, so in normal parsing
                    // a failure here surfaces as the syntax error for the whole condition.
                    functionCall109 = functionCall();
                    PopFollow();
                    if (state.failed) return retval;
                    if (state.backtracking == 0) stream_functionCall.Add(functionCall109.Tree);


                    // AST REWRITE
                    // elements:          functionCall, IN, atomicExpression
                    if (state.backtracking == 0) {
                    retval.Tree = root_0;
                    RewriteRuleSubtreeStream stream_retval = new RewriteRuleSubtreeStream(adaptor, "rule retval", retval!=null ? retval.Tree : null);

                    root_0 = (object)adaptor.Nil();
                    // -> ^( IN atomicExpression ^( functionCall ) )
                    {
                        {
                        object root_1 = (object)adaptor.Nil();
                        root_1 = (object)adaptor.BecomeRoot(stream_IN.NextNode(), root_1);

                        adaptor.AddChild(root_1, stream_atomicExpression.NextTree());
                        // ^( functionCall )
                        {
                        object root_2 = (object)adaptor.Nil();
                        // As with the set, the call result is taken with NextNode to serve as a
                        // root, giving ^(IN operand ^(functionCall)).
                        root_2 = (object)adaptor.BecomeRoot(stream_functionCall.NextNode(), root_2);

                        adaptor.AddChild(root_1, root_2);
                        }

                        adaptor.AddChild(root_0, root_1);
                        }

                    }

                    retval.Tree = root_0;retval.Tree = root_0;}


                    }
                    break;

                }
                // LT(-1) is the last consumed token and closes the span of the condition.
                retval.Stop = input.LT(-1);

                // RulePostProcessing collapses the nil holder around the single IN tree, and
                // SetTokenBoundaries records the Start and Stop tokens on that tree.
                if (state.backtracking == 0)
                {	retval.Tree = (object)adaptor.RulePostProcessing(root_0);
                	adaptor.SetTokenBoundaries(retval.Tree, (IToken) retval.Start, (IToken) retval.Stop);}
            }
            catch (RecognitionException e) {

                // Every recognition error leaves the rule as an AntlrSyntaxException; no recovery
                // or resynchronisation happens in this rule.
                string optimizedMessage = DaldaVia.Data.QueryLanguage.Properties.Resource.QueryLanguage_RecognitionException;
        		// The friendly message receives the names of UnexpectedType and of the offending
        		// token's type, the line, the start and stop character indexes and the token text.
        		// End-of-file types and index -1 print as "unknown", so tokenNames is never
        		// indexed with the end-of-file value.
        		string friendlyMessage = String.Format(DaldaVia.Data.QueryLanguage.Properties.Resource.QueryLanguage_RecognitionExceptionFriendly, 
        				                                       (e.UnexpectedType!=CharStreamConstants.EndOfFile) ? tokenNames[e.UnexpectedType] : "unknown",
        				                                       (e.Token.Type!=CharStreamConstants.EndOfFile) ? tokenNames[e.Token.Type] : "unknown",
        				                                       e.Line,
        				                                       (((CommonToken)e.Token).StartIndex == -1) ? "unknown" : ((CommonToken)e.Token).StartIndex.ToString(),
        				                                       (((CommonToken)e.Token).StopIndex == -1) ? "unknown" : ((CommonToken)e.Token).StopIndex.ToString(),
        						                               (e.Token.Text));
        		// The exception's stack trace is passed to GetRuleInvocationStack, and its result
        		// travels with the syntax error.
        		System.Diagnostics.StackTrace st = new System.Diagnostics.StackTrace(e);
        		var ruleInvocationStack = GetRuleInvocationStack(st);
        		// The whole input text, line, index, offending token and both messages are passed
        		// along with the original RecognitionException.
        		throw new AntlrSyntaxException(optimizedMessage, e, input.ToString(), e.Line, e.Index, friendlyMessage, ruleInvocationStack, e.Token.ToString());
            }
            finally 
            {
                // Outcomes are memoized only during speculative parsing, where several predicates
                // can retry the same rule at the same start position.
                if (state.backtracking > 0) 
                {
                    // Memoize records whether this try failed or where it stopped, keyed by the
                    // start index saved at entry; the check at the top of the rule reads the same
                    // key.
                    Memoize(input, (int)LITERALDATE, inExpression_StartIndex); 
                }

            }
            // This point is reached on success and after a backtracking run; callers check
            // state.failed to tell the two apart.
            return retval;
        }
    }
}
