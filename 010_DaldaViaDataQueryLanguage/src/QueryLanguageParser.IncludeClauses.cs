/*
 * Parses the include clauses that can follow a query and turns them into tree nodes. Each clause
 * is DOT, INCLUDE and LEFTROUNDBR, then a body, then RIGHTROUNDBR; a MULT body gives an INCLUDEALL
 * node, a literal gives an INCLUDE node over that literal, and two identifiers plus a search
 * condition give an INCLUDECONDITIONAL node. mixedIncludeClause looks up to four tokens ahead to
 * choose between the literal and conditional forms, calls that rule and puts its tree under its
 * own root. All rules share the parser's input stream, tree adaptor and backtracking state: while
 * backtracking is above zero, a failure sets state.failed and returns instead of throwing, no tree
 * is built, and each rule's outcome is memoized by rule index and start position. Outside
 * backtracking, a RecognitionException is rethrown as an AntlrSyntaxException that carries the
 * query text, the position and a readable message.
 */
#pragma warning disable 168, 219
#pragma warning disable 162

using System;
using System.Collections;
using Antlr.Runtime;

namespace DaldaVia.Data.QueryLanguage
{

using System;
using Antlr.Runtime;
using Hashtable = System.Collections.Hashtable;


using Antlr.Runtime.Tree;

public partial class QueryLanguageParser : Parser
{
    // $ANTLR start "mixedIncludeClause"
    // /path/to/file/QueryLanguage.g:195:1: mixedIncludeClause : ( commonIncludeClause | conditionalIncludeClause );
    [GrammarRule("mixedIncludeClause")]
    private AstParserRuleReturnScope<object, IToken> mixedIncludeClause()
    {
        // The return scope records the first and last token the rule covered and, outside
        // backtracking, the tree it built; callers read Tree from it.
        AstParserRuleReturnScope<object, IToken> retval = new AstParserRuleReturnScope<object, IToken>();
        retval.Start = input.LT(1);
        // The start index keys the memo entry written in the finally block, so it must be taken
        // before any token is consumed.
        int mixedIncludeClause_StartIndex = input.Index;
        object root_0 = null;

        AstParserRuleReturnScope<object, IToken> commonIncludeClause16 = default(AstParserRuleReturnScope<object, IToken>);
        AstParserRuleReturnScope<object, IToken> conditionalIncludeClause17 = default(AstParserRuleReturnScope<object, IToken>);

        try
        {
            // While backtracking, a rule already tried at this input position returns at once,
            // using the memoized outcome under rule index 15, instead of parsing again.
            if (state.backtracking > 0 && AlreadyParsedRule(input, 15))
            {
                return retval;
            }
            // path/to/file/QueryLanguage.g:196:2: ( commonIncludeClause | conditionalIncludeClause )
            int alt13 = 2;
            // The decision reads tokens with LA only and consumes nothing, so the chosen
            // alternative's rule starts matching again from DOT.
            try
            {
                {
                    int LA13_1 = input.LA(1);

                    // Both alternatives begin with DOT, INCLUDE and LEFTROUNDBR, so the first
                    // three tokens only confirm the clause shape and the fourth token decides.
                    if ((LA13_1 == DOT))
                    {
                        int LA13_2 = input.LA(2);

                        if ((LA13_2 == INCLUDE))
                        {
                            int LA13_3 = input.LA(3);

                            if ((LA13_3 == LEFTROUNDBR))
                            {
                                int LA13_4 = input.LA(4);

                                // Any token type listed here selects the literal form (alternative
                                // 1). For example DOT INCLUDE LEFTROUNDBR UNSIGNED_INT picks
                                // commonIncludeClause, while DOT INCLUDE LEFTROUNDBR IDENTIFIER
                                // picks conditionalIncludeClause.
                                if ((LA13_4 == 9 || (LA13_4 >= DATELITERAL && LA13_4 <= DATETIMELITERAL) || LA13_4 == 33 || LA13_4 == 68 || LA13_4 == 77 || LA13_4 == 86 || LA13_4 == 98 || LA13_4 == 101 || (LA13_4 >= UNSIGNED_FLOAT && LA13_4 <= UNSIGNED_INT)))
                                {
                                    alt13 = 1;
                                }
                                else if ((LA13_4 == IDENTIFIER))
                                {
                                    alt13 = 2;
                                }
                                else
                                {
                                    // Any other fourth token makes neither alternative viable;
                                    // while backtracking this is reported through state.failed so
                                    // the enclosing attempt can try something else.
                                    if (state.backtracking > 0) { state.failed = true; return retval; }
                                    NoViableAltException nvae =
                                        new NoViableAltException("", 26, 3, input, 4);

                                    // Outside backtracking the exception leaves this block and is
                                    // converted to an AntlrSyntaxException by the catch below.
                                    throw nvae;
                                }
                            }
                            else
                            {
                                // A third token that is not LEFTROUNDBR fails the same way as a
                                // bad fourth token, one lookahead step earlier.
                                if (state.backtracking > 0) { state.failed = true; return retval; }
                                NoViableAltException nvae =
                                    new NoViableAltException("", 26, 2, input, 3);

                                throw nvae;
                            }
                        }
                        else
                        {
                            // A second token other than INCLUDE fails here.
                            if (state.backtracking > 0) { state.failed = true; return retval; }
                            NoViableAltException nvae =
                                new NoViableAltException("", 26, 1, input, 2);

                            throw nvae;
                        }
                    }
                    else
                    {
                        // A first token other than DOT means no include clause starts here at all.
                        if (state.backtracking > 0) { state.failed = true; return retval; }
                        NoViableAltException nvae =
                            new NoViableAltException("", 26, 0, input, 1);

                        throw nvae;
                    }
                }

            }
            finally
            {
            }
            switch (alt13)
            {
                case 1:
                    // path/to/file/QueryLanguage.g:196:4: commonIncludeClause
                    {
                        // A nil root only collects the child rule's tree; RulePostProcessing later
                        // collapses a nil node with a single child into that child, so the caller
                        // gets the INCLUDE subtree itself.
                        root_0 = (object)adaptor.Nil();

                        // The follow set is pushed for the duration of the nested rule call and
                        // popped right after, so the follow stack stays balanced on every path
                        // that returns normally.
                        PushFollow(Follow._commonIncludeClause_in_mixedIncludeClause1877);
                        commonIncludeClause16 = commonIncludeClause();
                        PopFollow();

                        // A nested failure during backtracking is passed straight up; the child
                        // result is not used because it carries no tree.
                        if (state.failed) return retval;
                        // The child tree is only attached when not backtracking, because
                        // speculative parses build no trees.
                        if (state.backtracking == 0) adaptor.AddChild(root_0, commonIncludeClause16.Tree);

                    }
                    break;
                case 2:
                    // path/to/file/QueryLanguage.g:197:4: conditionalIncludeClause
                    {
                        // Same as alternative 1, but the nested rule builds an INCLUDECONDITIONAL
                        // subtree.
                        root_0 = (object)adaptor.Nil();

                        PushFollow(Follow._conditionalIncludeClause_in_mixedIncludeClause1883);
                        conditionalIncludeClause17 = conditionalIncludeClause();
                        PopFollow();

                        // Nested failures are passed up unchanged, as in alternative 1.
                        if (state.failed) return retval;
                        if (state.backtracking == 0) adaptor.AddChild(root_0, conditionalIncludeClause17.Tree);

                    }
                    break;
            }
            // LT(-1) is the last token consumed, so Start and Stop together span the whole clause.
            retval.Stop = input.LT(-1);

            if (state.backtracking == 0)
            {
                // Tree work is skipped while backtracking, which leaves retval.Tree null for
                // speculative parses.
                retval.Tree = (object)adaptor.RulePostProcessing(root_0);
                // Setting token boundaries lets later stages map the node back to its start and
                // stop tokens in the query text.
                adaptor.SetTokenBoundaries((object)retval.Tree, (IToken)retval.Start, (IToken)retval.Stop);
            }
        }
        catch (RecognitionException e)
        {
            // Token type, start index or stop index equal to -1 is printed as "unknown"; the
            // friendly message lists the unexpected type name, the offending token's type name,
            // its line, start and stop index, and its text, together with the raw query text and
            // the rule invocation stack.
            throw new AntlrSyntaxException(DaldaVia.Data.QueryLanguage.Properties.Resource.QueryLanguage_RecognitionException, e, input.ToString(), e.Line, e.Index, string.Format(DaldaVia.Data.QueryLanguage.Properties.Resource.QueryLanguage_RecognitionExceptionFriendly, (e.UnexpectedType != -1 ? tokenNames[e.UnexpectedType] : "unknown"), (e.Token.Type != -1 ? tokenNames[e.Token.Type] : "unknown"), e.Line, (((CommonToken)e.Token).StartIndex != -1 ? ((CommonToken)e.Token).StartIndex.ToString() : "unknown"), (((CommonToken)e.Token).StopIndex != -1 ? ((CommonToken)e.Token).StopIndex.ToString() : "unknown"), e.Token.Text), GetRuleInvocationStack(new System.Diagnostics.StackTrace(e)), e.Token.ToString());
        }
        finally
        {
            // Recording the result under rule index 15 at the saved start position is what lets
            // AlreadyParsedRule skip a repeated attempt; each rule in this class uses its own
            // index (15 to 18), which must stay distinct.
            if (state.backtracking > 0) { Memoize(input, 15, mixedIncludeClause_StartIndex); }
        }
        return retval;
    }
    // $ANTLR end "mixedIncludeClause"

    // $ANTLR start "allIncludeClause"
    // /path/to/file/QueryLanguage.g:201:1: allIncludeClause : DOT INCLUDE LEFTROUNDBR MULT RIGHTROUNDBR -> ^( INCLUDEALL ) ;
    [GrammarRule("allIncludeClause")]
    private AstParserRuleReturnScope<object, IToken> allIncludeClause()
    {
        // Matches the five-token form with MULT inside the brackets and produces a single
        // INCLUDEALL node.
        AstParserRuleReturnScope<object, IToken> retval = new AstParserRuleReturnScope<object, IToken>();
        retval.Start = input.LT(1);
        int allIncludeClause_StartIndex = input.Index;
        object root_0 = null;

        IToken DOT18 = null;
        IToken INCLUDE19 = null;
        IToken LEFTROUNDBR20 = null;
        IToken MULT21 = null;
        IToken RIGHTROUNDBR22 = null;

        // Each matched token is also pushed into its own rewrite stream while not backtracking;
        // the rewrite below takes the result tree from these streams and from created nodes.
        RewriteRuleTokenStream stream_DOT = new RewriteRuleTokenStream(adaptor, "token DOT");
        RewriteRuleTokenStream stream_INCLUDE = new RewriteRuleTokenStream(adaptor, "token INCLUDE");
        RewriteRuleTokenStream stream_LEFTROUNDBR = new RewriteRuleTokenStream(adaptor, "token LEFTROUNDBR");
        RewriteRuleTokenStream stream_MULT = new RewriteRuleTokenStream(adaptor, "token MULT");
        RewriteRuleTokenStream stream_RIGHTROUNDBR = new RewriteRuleTokenStream(adaptor, "token RIGHTROUNDBR");

        try
        {
            // Memoized outcomes for this rule are stored under rule index 16.
            if (state.backtracking > 0 && AlreadyParsedRule(input, 16))
            {
                return retval;
            }
            // path/to/file/QueryLanguage.g:202:2: ( DOT INCLUDE LEFTROUNDBR MULT RIGHTROUNDBR -> ^( INCLUDEALL ) )
            // path/to/file/QueryLanguage.g:203:2: DOT INCLUDE LEFTROUNDBR MULT RIGHTROUNDBR
            {
                // Match consumes the expected token. On a mismatch it either sets state.failed
                // while backtracking, or ends in a RecognitionException that the catch below
                // converts.
                DOT18 = (IToken)Match(input, DOT, Follow._DOT_in_allIncludeClause1895);
                // Each step checks state.failed before going on, so a speculative mismatch stops
                // the rule at the first wrong token without consuming more.
                if (state.failed) return retval;
                if (state.backtracking == 0) stream_DOT.Add(DOT18);


                INCLUDE19 = (IToken)Match(input, INCLUDE, Follow._INCLUDE_in_allIncludeClause1897);
                if (state.failed) return retval;
                if (state.backtracking == 0) stream_INCLUDE.Add(INCLUDE19);


                LEFTROUNDBR20 = (IToken)Match(input, LEFTROUNDBR, Follow._LEFTROUNDBR_in_allIncludeClause1899);
                if (state.failed) return retval;
                if (state.backtracking == 0) stream_LEFTROUNDBR.Add(LEFTROUNDBR20);


                // MULT is the only body this rule accepts; mixedIncludeClause never routes here,
                // so callers choose this rule on their own.
                MULT21 = (IToken)Match(input, MULT, Follow._MULT_in_allIncludeClause1901);
                if (state.failed) return retval;
                if (state.backtracking == 0) stream_MULT.Add(MULT21);


                RIGHTROUNDBR22 = (IToken)Match(input, RIGHTROUNDBR, Follow._RIGHTROUNDBR_in_allIncludeClause1903);
                if (state.failed) return retval;
                if (state.backtracking == 0) stream_RIGHTROUNDBR.Add(RIGHTROUNDBR22);



                // AST REWRITE
                // rule labels:       retval
                if (state.backtracking == 0) { retval.Tree = root_0; RewriteRuleSubtreeStream stream_retval = new RewriteRuleSubtreeStream(adaptor, "rule retval", retval != null ? retval.Tree : null);

                // The rewrite replaces whatever the matching steps produced with a fresh tree, so
                // root_0 is reset to a nil node first.
                root_0 = (object)adaptor.Nil();
                // 204:2: -> ^( INCLUDEALL )
                {
                    // path/to/file/QueryLanguage.g:205:3: ^( INCLUDEALL )
                    {
                        object root_1 = (object)adaptor.Nil();
                        // The root is created from the INCLUDEALL token type with fixed text. None
                        // of the matched tokens appear in the result, so the node's text is always
                        // INCLUDEALL.
                        root_1 = (object)adaptor.BecomeRoot((object)adaptor.Create(INCLUDEALL, "INCLUDEALL")
                        , root_1);

                        // The one-node subtree becomes the only child of the nil root, which
                        // RulePostProcessing then collapses to the INCLUDEALL node.
                        adaptor.AddChild(root_0, root_1);
                    }

                }

                retval.Tree = root_0; }
            }

            // Stop is set on every path that reaches here, including backtracking, so Start and
            // Stop mark the consumed span even without a tree.
            retval.Stop = input.LT(-1);

            if (state.backtracking == 0)
            {
                retval.Tree = (object)adaptor.RulePostProcessing(root_0);
                adaptor.SetTokenBoundaries((object)retval.Tree, (IToken)retval.Start, (IToken)retval.Stop);
            }
        }
        catch (RecognitionException e)
        {
            // Errors are reported with the same message layout as mixedIncludeClause.
            throw new AntlrSyntaxException(DaldaVia.Data.QueryLanguage.Properties.Resource.QueryLanguage_RecognitionException, e, input.ToString(), e.Line, e.Index, string.Format(DaldaVia.Data.QueryLanguage.Properties.Resource.QueryLanguage_RecognitionExceptionFriendly, (e.UnexpectedType != -1 ? tokenNames[e.UnexpectedType] : "unknown"), (e.Token.Type != -1 ? tokenNames[e.Token.Type] : "unknown"), e.Line, (((CommonToken)e.Token).StartIndex != -1 ? ((CommonToken)e.Token).StartIndex.ToString() : "unknown"), (((CommonToken)e.Token).StopIndex != -1 ? ((CommonToken)e.Token).StopIndex.ToString() : "unknown"), e.Token.Text), GetRuleInvocationStack(new System.Diagnostics.StackTrace(e)), e.Token.ToString());
        }
        finally
        {
            // Memoizes under rule index 16 at this rule's start index.
            if (state.backtracking > 0) { Memoize(input, 16, allIncludeClause_StartIndex); }
        }
        return retval;
    }
    // $ANTLR end "allIncludeClause"

    // $ANTLR start "commonIncludeClause"
    // /path/to/file/QueryLanguage.g:208:1: commonIncludeClause : DOT INCLUDE LEFTROUNDBR literal RIGHTROUNDBR -> ^( INCLUDE literal ) ;
    [GrammarRule("commonIncludeClause")]
    private AstParserRuleReturnScope<object, IToken> commonIncludeClause()
    {
        // Matches DOT INCLUDE LEFTROUNDBR, a literal and RIGHTROUNDBR, and builds a tree rooted at
        // the matched INCLUDE token with the literal's tree as its child.
        AstParserRuleReturnScope<object, IToken> retval = new AstParserRuleReturnScope<object, IToken>();
        retval.Start = input.LT(1);
        int commonIncludeClause_StartIndex = input.Index;
        object root_0 = null;

        IToken DOT23 = null;
        IToken INCLUDE24 = null;
        IToken LEFTROUNDBR25 = null;
        IToken RIGHTROUNDBR27 = null;
        AstParserRuleReturnScope<object, IToken> literal26 = default(AstParserRuleReturnScope<object, IToken>);

        RewriteRuleTokenStream stream_DOT = new RewriteRuleTokenStream(adaptor, "token DOT");
        RewriteRuleTokenStream stream_INCLUDE = new RewriteRuleTokenStream(adaptor, "token INCLUDE");
        RewriteRuleTokenStream stream_LEFTROUNDBR = new RewriteRuleTokenStream(adaptor, "token LEFTROUNDBR");
        RewriteRuleTokenStream stream_RIGHTROUNDBR = new RewriteRuleTokenStream(adaptor, "token RIGHTROUNDBR");
        // The literal's tree comes from a nested rule, so it is collected as a subtree stream
        // rather than a token stream.
        RewriteRuleSubtreeStream stream_literal = new RewriteRuleSubtreeStream(adaptor, "rule literal");
        try
        {
            // Memoized outcomes for this rule are stored under rule index 17.
            if (state.backtracking > 0 && AlreadyParsedRule(input, 17))
            {
                return retval;
            }
            // path/to/file/QueryLanguage.g:209:2: ( DOT INCLUDE LEFTROUNDBR literal RIGHTROUNDBR -> ^( INCLUDE literal ) )
            // path/to/file/QueryLanguage.g:210:2: DOT INCLUDE LEFTROUNDBR literal RIGHTROUNDBR
            {
                DOT23 = (IToken)Match(input, DOT, Follow._DOT_in_commonIncludeClause1943);
                if (state.failed) return retval;
                if (state.backtracking == 0) stream_DOT.Add(DOT23);


                INCLUDE24 = (IToken)Match(input, INCLUDE, Follow._INCLUDE_in_commonIncludeClause1945);
                if (state.failed) return retval;
                if (state.backtracking == 0) stream_INCLUDE.Add(INCLUDE24);


                LEFTROUNDBR25 = (IToken)Match(input, LEFTROUNDBR, Follow._LEFTROUNDBR_in_commonIncludeClause1947);
                if (state.failed) return retval;
                if (state.backtracking == 0) stream_LEFTROUNDBR.Add(LEFTROUNDBR25);


                // The literal rule consumes however many tokens a literal needs; its follow set is
                // pushed around the call as elsewhere.
                PushFollow(Follow._literal_in_commonIncludeClause1949);
                literal26 = literal();
                PopFollow();

                // A failed literal while backtracking returns before RIGHTROUNDBR is tried.
                if (state.failed) return retval;
                if (state.backtracking == 0) stream_literal.Add(literal26.Tree);

                // The closing bracket must come straight after the literal; any other token is a
                // syntax error.
                RIGHTROUNDBR27 = (IToken)Match(input, RIGHTROUNDBR, Follow._RIGHTROUNDBR_in_commonIncludeClause1951);
                if (state.failed) return retval;
                if (state.backtracking == 0) stream_RIGHTROUNDBR.Add(RIGHTROUNDBR27);



                // AST REWRITE
                // elements:          literal, INCLUDE
                // rule labels:       retval
                if (state.backtracking == 0) { retval.Tree = root_0; RewriteRuleSubtreeStream stream_retval = new RewriteRuleSubtreeStream(adaptor, "rule retval", retval != null ? retval.Tree : null);

                // The rewrite starts again from a nil root, replacing the tree gathered during
                // matching.
                root_0 = (object)adaptor.Nil();
                // 211:2: -> ^( INCLUDE literal )
                {
                    // path/to/file/QueryLanguage.g:212:3: ^( INCLUDE literal )
                    {
                        object root_1 = (object)adaptor.Nil();
                        // Making the matched INCLUDE token the root keeps its text, line and
                        // position on the node. This differs from allIncludeClause, which creates
                        // a new node.
                        root_1 = (object)adaptor.BecomeRoot(stream_INCLUDE.NextNode(), root_1);

                        // An empty literal stream would give an INCLUDE node with no children, so
                        // the rewrite refuses it; after a successful literal match the stream
                        // holds exactly one tree.
                        if (!(stream_literal.HasNext))
                        {
                            throw new RewriteEarlyExitException();
                        }
                        // Every collected literal tree is added as a child in match order; with
                        // one literal this loop runs once.
                        while (stream_literal.HasNext)
                        {
                            adaptor.AddChild(root_1, stream_literal.NextTree());

                        }
                        // Resetting the stream returns its cursor to the start, so the stream can
                        // be read again from the beginning.
                        stream_literal.Reset();

                        // The INCLUDE subtree becomes the single child of the nil root and is
                        // collapsed into the result by RulePostProcessing.
                        adaptor.AddChild(root_0, root_1);
                    }

                }

                retval.Tree = root_0; }
            }

            // Stop marks the last token consumed, the closing bracket.
            retval.Stop = input.LT(-1);

            if (state.backtracking == 0)
            {
                retval.Tree = (object)adaptor.RulePostProcessing(root_0);
                adaptor.SetTokenBoundaries((object)retval.Tree, (IToken)retval.Start, (IToken)retval.Stop);
            }
        }
        catch (RecognitionException e)
        {
            // Errors are reported with the same message layout as the other include rules.
            throw new AntlrSyntaxException(DaldaVia.Data.QueryLanguage.Properties.Resource.QueryLanguage_RecognitionException, e, input.ToString(), e.Line, e.Index, string.Format(DaldaVia.Data.QueryLanguage.Properties.Resource.QueryLanguage_RecognitionExceptionFriendly, (e.UnexpectedType != -1 ? tokenNames[e.UnexpectedType] : "unknown"), (e.Token.Type != -1 ? tokenNames[e.Token.Type] : "unknown"), e.Line, (((CommonToken)e.Token).StartIndex != -1 ? ((CommonToken)e.Token).StartIndex.ToString() : "unknown"), (((CommonToken)e.Token).StopIndex != -1 ? ((CommonToken)e.Token).StopIndex.ToString() : "unknown"), e.Token.Text), GetRuleInvocationStack(new System.Diagnostics.StackTrace(e)), e.Token.ToString());
        }
        finally
        {
            // Memoizes under rule index 17 at this rule's start index.
            if (state.backtracking > 0) { Memoize(input, 17, commonIncludeClause_StartIndex); }
        }
        return retval;
    }
    // $ANTLR end "commonIncludeClause"

    // $ANTLR start "conditionalIncludeClause"
    // /path/to/file/QueryLanguage.g:215:1: conditionalIncludeClause : DOT INCLUDE LEFTROUNDBR IDENTIFIER '.' IDENTIFIER '=' searchCondition ( '=' STRINGLITERAL )? RIGHTROUNDBR -> ^( INCLUDECONDITIONAL IDENTIFIER IDENTIFIER searchCondition ( STRINGLITERAL )? ) ;
    [GrammarRule("conditionalIncludeClause")]
    private AstParserRuleReturnScope<object, IToken> conditionalIncludeClause()
    {
        // Matches DOT INCLUDE LEFTROUNDBR, an IDENTIFIER, a T__110 token, another IDENTIFIER,
        // another T__110, a search condition, an optional T__110 plus STRINGLITERAL, and
        // RIGHTROUNDBR, then builds an INCLUDECONDITIONAL node from the identifiers, the condition
        // and the optional string.
        AstParserRuleReturnScope<object, IToken> retval = new AstParserRuleReturnScope<object, IToken>();
        retval.Start = input.LT(1);
        int conditionalIncludeClause_StartIndex = input.Index;
        object root_0 = null;

        IToken DOT28 = null;
        IToken INCLUDE29 = null;
        IToken LEFTROUNDBR30 = null;
        IToken IDENTIFIER31 = null;
        IToken char_literal32 = null;
        IToken IDENTIFIER33 = null;
        IToken char_literal34 = null;
        IToken char_literal36 = null;
        IToken STRINGLITERAL37 = null;
        IToken RIGHTROUNDBR38 = null;
        AstParserRuleReturnScope<object, IToken> searchCondition35 = default(AstParserRuleReturnScope<object, IToken>);

        RewriteRuleTokenStream stream_DOT = new RewriteRuleTokenStream(adaptor, "token DOT");
        RewriteRuleTokenStream stream_INCLUDE = new RewriteRuleTokenStream(adaptor, "token INCLUDE");
        RewriteRuleTokenStream stream_LEFTROUNDBR = new RewriteRuleTokenStream(adaptor, "token LEFTROUNDBR");
        // Both identifiers go into this one stream in the order they are matched, and the rewrite
        // reads them back in that same order.
        RewriteRuleTokenStream stream_IDENTIFIER = new RewriteRuleTokenStream(adaptor, "token IDENTIFIER");
        // Every T__110 token matched by this rule is collected here; the rewrite does not read
        // this stream, so these tokens do not appear in the tree.
        RewriteRuleTokenStream stream_110 = new RewriteRuleTokenStream(adaptor, "token 110");
        RewriteRuleTokenStream stream_STRINGLITERAL = new RewriteRuleTokenStream(adaptor, "token STRINGLITERAL");
        RewriteRuleTokenStream stream_RIGHTROUNDBR = new RewriteRuleTokenStream(adaptor, "token RIGHTROUNDBR");
        RewriteRuleSubtreeStream stream_searchCondition = new RewriteRuleSubtreeStream(adaptor, "rule searchCondition");
        try
        {
            // Memoized outcomes for this rule are stored under rule index 18.
            if (state.backtracking > 0 && AlreadyParsedRule(input, 18))
            {
                return retval;
            }
            // path/to/file/QueryLanguage.g:216:2: ( DOT INCLUDE LEFTROUNDBR IDENTIFIER '.' IDENTIFIER '=' searchCondition ( '=' STRINGLITERAL )? RIGHTROUNDBR -> ^( INCLUDECONDITIONAL IDENTIFIER IDENTIFIER searchCondition ( STRINGLITERAL )? ) )
            // path/to/file/QueryLanguage.g:217:2: DOT INCLUDE LEFTROUNDBR IDENTIFIER '.' IDENTIFIER '=' searchCondition ( '=' STRINGLITERAL )? RIGHTROUNDBR
            {
                DOT28 = (IToken)Match(input, DOT, Follow._DOT_in_conditionalIncludeClause1993);
                if (state.failed) return retval;
                if (state.backtracking == 0) stream_DOT.Add(DOT28);


                INCLUDE29 = (IToken)Match(input, INCLUDE, Follow._INCLUDE_in_conditionalIncludeClause1995);
                if (state.failed) return retval;
                if (state.backtracking == 0) stream_INCLUDE.Add(INCLUDE29);


                LEFTROUNDBR30 = (IToken)Match(input, LEFTROUNDBR, Follow._LEFTROUNDBR_in_conditionalIncludeClause1997);
                if (state.failed) return retval;
                if (state.backtracking == 0) stream_LEFTROUNDBR.Add(LEFTROUNDBR30);


                // The first identifier is required immediately after the bracket;
                // mixedIncludeClause picks this rule only when it sees IDENTIFIER as the fourth
                // token.
                IDENTIFIER31 = (IToken)Match(input, IDENTIFIER, Follow._IDENTIFIER_in_conditionalIncludeClause2000);
                if (state.failed) return retval;
                if (state.backtracking == 0) stream_IDENTIFIER.Add(IDENTIFIER31);


                // The token between the two identifiers must be of type T__110.
                char_literal32 = (IToken)Match(input, T__110, Follow._110_in_conditionalIncludeClause2002);
                if (state.failed) return retval;
                if (state.backtracking == 0) stream_110.Add(char_literal32);


                // The second identifier becomes the tree's second child.
                IDENTIFIER33 = (IToken)Match(input, IDENTIFIER, Follow._IDENTIFIER_in_conditionalIncludeClause2004);
                if (state.failed) return retval;
                if (state.backtracking == 0) stream_IDENTIFIER.Add(IDENTIFIER33);


                char_literal34 = (IToken)Match(input, T__110, Follow._110_in_conditionalIncludeClause2006);
                if (state.failed) return retval;
                if (state.backtracking == 0) stream_110.Add(char_literal34);


                // The search condition is parsed by its own rule, which decides how many tokens it
                // takes before control returns here.
                PushFollow(Follow._searchCondition_in_conditionalIncludeClause2008);
                searchCondition35 = searchCondition();
                PopFollow();

                if (state.failed) return retval;
                if (state.backtracking == 0) stream_searchCondition.Add(searchCondition35.Tree);
                // After the condition, one token of lookahead decides the optional part. A T__110
                // next means a string follows; anything else leaves alt14 at 2, and RIGHTROUNDBR
                // is matched directly.
                int alt14 = 2;
                try
                {
                    int LA14_1 = input.LA(1);

                    if ((LA14_1 == T__110))
                    {
                        alt14 = 1;
                    }
                }
                finally
                {
                }
                // For example, after the condition the tokens T__110 STRINGLITERAL RIGHTROUNDBR
                // take case 1 and match all three. RIGHTROUNDBR alone skips the switch, and any
                // other token fails at the RIGHTROUNDBR match.
                switch (alt14)
                {
                    case 1:
                        // path/to/file/QueryLanguage.g:217:71: '=' STRINGLITERAL
                        {
                            char_literal36 = (IToken)Match(input, T__110, Follow._110_in_conditionalIncludeClause2011);
                            if (state.failed) return retval;
                            if (state.backtracking == 0) stream_110.Add(char_literal36);


                            // Once a T__110 is seen here, a STRINGLITERAL must follow; there is no
                            // path back to the shorter form.
                            STRINGLITERAL37 = (IToken)Match(input, STRINGLITERAL, Follow._STRINGLITERAL_in_conditionalIncludeClause2013);
                            if (state.failed) return retval;
                            if (state.backtracking == 0) stream_STRINGLITERAL.Add(STRINGLITERAL37);


                        }
                        break;

                }

                // The closing bracket ends the clause whether or not the optional string was
                // present.
                RIGHTROUNDBR38 = (IToken)Match(input, RIGHTROUNDBR, Follow._RIGHTROUNDBR_in_conditionalIncludeClause2018);
                if (state.failed) return retval;
                if (state.backtracking == 0) stream_RIGHTROUNDBR.Add(RIGHTROUNDBR38);



                // AST REWRITE
                // elements:          STRINGLITERAL, searchCondition, IDENTIFIER, IDENTIFIER
                // rule labels:       retval
                if (state.backtracking == 0) { retval.Tree = root_0; RewriteRuleSubtreeStream stream_retval = new RewriteRuleSubtreeStream(adaptor, "rule retval", retval != null ? retval.Tree : null);

                // The rewrite builds a new tree from the collected streams, replacing the one
                // gathered during matching.
                root_0 = (object)adaptor.Nil();
                // 218:2: -> ^( INCLUDECONDITIONAL IDENTIFIER IDENTIFIER searchCondition ( STRINGLITERAL )? )
                {
                    // path/to/file/QueryLanguage.g:219:3: ^( INCLUDECONDITIONAL IDENTIFIER IDENTIFIER searchCondition ( STRINGLITERAL )? )
                    {
                        object root_1 = (object)adaptor.Nil();
                        // The root is a new INCLUDECONDITIONAL node made from the token type, not
                        // from any matched token.
                        root_1 = (object)adaptor.BecomeRoot((object)adaptor.Create(INCLUDECONDITIONAL, "INCLUDECONDITIONAL")
                        , root_1);

                        // Children are in a fixed order: first identifier, second identifier,
                        // search condition, then the string literal when present. Code reading
                        // this node relies on these positions.
                        adaptor.AddChild(root_1, stream_IDENTIFIER.NextNode());
                        adaptor.AddChild(root_1, stream_IDENTIFIER.NextNode());
                        // The condition's subtree is attached whole as the third child.
                        adaptor.AddChild(root_1, stream_searchCondition.NextTree());
                        // path/to/file/QueryLanguage.g:219:107: ( STRINGLITERAL )?
                        if (stream_STRINGLITERAL.HasNext)
                        {
                            // The fourth child exists only when the optional part was matched, so
                            // the node has either three or four children.
                            adaptor.AddChild(root_1, stream_STRINGLITERAL.NextNode());

                        }
                        // Reset returns the string stream's cursor to its start whether or not an
                        // element was read.
                        stream_STRINGLITERAL.Reset();

                        // The finished INCLUDECONDITIONAL subtree becomes the single child of the
                        // nil root and is collapsed into the result by RulePostProcessing.
                        adaptor.AddChild(root_0, root_1);
                    }

                }

                retval.Tree = root_0; }
            }

            // Stop marks the closing bracket as the last token of the clause.
            retval.Stop = input.LT(-1);

            if (state.backtracking == 0)
            {
                retval.Tree = (object)adaptor.RulePostProcessing(root_0);
                adaptor.SetTokenBoundaries((object)retval.Tree, (IToken)retval.Start, (IToken)retval.Stop);
            }
        }
        catch (RecognitionException e)
        {
            // Errors are reported with the same message layout as the other include rules.
            throw new AntlrSyntaxException(DaldaVia.Data.QueryLanguage.Properties.Resource.QueryLanguage_RecognitionException, e, input.ToString(), e.Line, e.Index, string.Format(DaldaVia.Data.QueryLanguage.Properties.Resource.QueryLanguage_RecognitionExceptionFriendly, (e.UnexpectedType != -1 ? tokenNames[e.UnexpectedType] : "unknown"), (e.Token.Type != -1 ? tokenNames[e.Token.Type] : "unknown"), e.Line, (((CommonToken)e.Token).StartIndex != -1 ? ((CommonToken)e.Token).StartIndex.ToString() : "unknown"), (((CommonToken)e.Token).StopIndex != -1 ? ((CommonToken)e.Token).StopIndex.ToString() : "unknown"), e.Token.Text), GetRuleInvocationStack(new System.Diagnostics.StackTrace(e)), e.Token.ToString());
        }
        finally
        {
            // Memoizes under rule index 18 at this rule's start index, so repeated speculative
            // attempts here are answered from the memo.
            if (state.backtracking > 0) { Memoize(input, 18, conditionalIncludeClause_StartIndex); }
        }
        return retval;
    }
    // $ANTLR end "conditionalIncludeClause"
}
}
#pragma warning restore 168, 219
#pragma warning restore 162
