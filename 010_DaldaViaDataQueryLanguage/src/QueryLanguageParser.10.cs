/*
 * Three parser rules turn token sequences into tree nodes: an ENVIRONMENTACCESS token followed by
 * one or more DOT memberAccess pairs becomes an ENVIRONMENTACCESS node whose children are the
 * member subtrees; '${' plus IDENTIFIER becomes a PARAMETERACCESS node; and '#' plus IDENTIFIER
 * yields only the identifier node. All three share the parser's input stream, tree adaptor and
 * backtracking state. While backtracking they build no trees, reuse and record memoized outcomes,
 * and report failure through state.failed instead of throwing. Otherwise recognition errors are
 * rethrown as AntlrSyntaxException, with a message naming the expected and found tokens, the line
 * and the character range.
 */
namespace  DaldaVia.Data.QueryLanguage 
{
	using System;
	using System.Linq;
	using System.Collections;
	using System.Diagnostics.CodeAnalysis;
	using Antlr.Runtime;
	using Hashtable = System.Collections.Hashtable;
	using Antlr.Runtime.Tree;
	

public partial class QueryLanguageParser : Parser {

	// $ANTLR start "environmentAccess"
	[GrammarRuleAttribute("environmentAccess")]
	private AstParserRuleReturnScope<object,IToken> environmentAccess() {
		AstParserRuleReturnScope<object, IToken> retval = new AstParserRuleReturnScope<object,IToken>();
		// Start is the first lookahead token and Stop is the last consumed one (LT(-1)); together
		// they set the token boundaries of the finished tree.
		retval.Start = (IToken)input.LT(1);
		// Kept so the finally block memoizes the outcome at the position where this rule began,
		// not where it stopped.
		int environmentAccess_StartIndex = input.Index;
		object root_0 = null;

		IToken g = null;
		IToken DOT546 = null;
		AstParserRuleReturnScope<object,IToken> memberAccess547 =null;
		// Matched tokens and subtrees are gathered here, and the rewrite step builds the tree from
		// these streams.
		RewriteRuleTokenStream stream_ENVIRONMENTACCESS = new RewriteRuleTokenStream(adaptor,"token ENVIRONMENTACCESS");
		RewriteRuleTokenStream stream_DOT = new RewriteRuleTokenStream(adaptor,"token DOT");
		RewriteRuleSubtreeStream stream_memberAccess = new RewriteRuleSubtreeStream(adaptor,"rule memberAccess");

		try 
		{
		    // During speculation, a rule already tried at this position is not parsed again; the
		    // 34 must match the index passed to Memoize below.
		    if ( (state.backtracking > 0) && AlreadyParsedRule(input, 34) )
		    {
			    return retval;
		    }
			// g= ENVIRONMENTACCESS ( DOT memberAccess )+
			{
			g=(IToken)Match(input,ENVIRONMENTACCESS,Follow._ENVIRONMENTACCESS_in_environmentAccess2694); if (state.failed) return retval; 
			// Tokens are collected only when not backtracking, because trees are built only in
			// that mode.
			if ( state.backtracking == 0 ) stream_ENVIRONMENTACCESS.Add(g);

			// ( DOT memberAccess )+
			int cnt103 = 0;
			// This loop makes the group one-or-more: each pass looks at the next token for DOT,
			// and cnt103 counts the completed DOT memberAccess pairs.
			while (true)
			{
				int alt103 = 2;
				try { DebugEnterDecision(103, false);
				int LA103_0 = input.LA(1);

				if ( (LA103_0 == DOT) )
				{
					alt103 = 1;
				}


				} finally { DebugExitDecision(103); }
				// The next token is not DOT. After at least one pair the loop ends; with none the
				// rule fails, quietly while backtracking and otherwise through EarlyExitException,
				// which the catch below turns into AntlrSyntaxException.
				if ( alt103 != 1 )
				{
					if ( cnt103 >= 1 )
						break;

					if ( state.backtracking > 0 ) { state.failed = true; return retval; }
					throw new EarlyExitException( 46, input );
				}

				DebugEnterAlt(1);
				// DOT memberAccess
				{
				DOT546=(IToken)Match(input,DOT,Follow._DOT_in_environmentAccess2698); if (state.failed) return retval; 
				if ( state.backtracking == 0 ) stream_DOT.Add(DOT546);

				// The follow set tells the nested rule's error recovery which tokens may come
				// next; PopFollow must run once it returns.
				PushFollow(Follow._memberAccess_in_environmentAccess2700);
				memberAccess547 = memberAccess();
				PopFollow();
				// A failed speculative memberAccess aborts this rule too, before its Tree is read.
				if (state.failed) return retval;
				if ( state.backtracking == 0 ) stream_memberAccess.Add(memberAccess547.Tree);

				}

				cnt103++;
			}

			{
			// AST REWRITE
			// elements:          memberAccess
			// rule labels:       retval
			if ( state.backtracking == 0 ) {
			retval.Tree = root_0;
			RewriteRuleSubtreeStream stream_retval = new RewriteRuleSubtreeStream(adaptor, "rule retval", retval!=null ? retval.Tree : null);

			// A fresh ENVIRONMENTACCESS node becomes the root, and every memberAccess subtree is
			// attached in order; the DOT tokens are dropped, so two DOT memberAccess pairs give a
			// root with two children.
			root_0 = (object)adaptor.Nil();
			// -> ^( ENVIRONMENTACCESS ( memberAccess )+ )
			{
				{
				object root_1 = (object)adaptor.Nil();
				root_1 = (object)adaptor.BecomeRoot(
				(object)adaptor.Create(ENVIRONMENTACCESS, "ENVIRONMENTACCESS")
				, root_1);

				// The + in the rewrite demands at least one subtree; when not backtracking, the
				// loop above has already ensured one.
				if ( !(stream_memberAccess.HasNext) ) {
					throw new  RewriteEarlyExitException();
				}
				while ( stream_memberAccess.HasNext )
				{
					adaptor.AddChild(root_1, stream_memberAccess.NextTree());

				}
				stream_memberAccess.Reset();

				adaptor.AddChild(root_0, root_1);
				}

			}

			retval.Tree = root_0;
			}}

			}

			retval.Stop = (IToken)input.LT(-1);

			if ( state.backtracking == 0 )
			{
				// RulePostProcessing unwraps the nil root, so the caller receives the
				// ENVIRONMENTACCESS node itself.
				retval.Tree = (object)adaptor.RulePostProcessing(root_0);
				adaptor.SetTokenBoundaries(retval.Tree, (IToken) retval.Start, (IToken) retval.Stop);
			}
		}

		catch (RecognitionException ex)
		{
			// Token types index tokenNames unless they are -1, and start or stop indexes of -1 are
			// shown as "unknown"; GetRuleInvocationStack adds the chain of rules active when the
			// error occurred.
			throw new AntlrSyntaxException(Properties.Resource.QueryLanguage_RecognitionException, ex, input.ToString(), ex.Line, ex.Index, string.Format(Properties.Resource.QueryLanguage_RecognitionExceptionFriendly, ex.UnexpectedType != -1 ? tokenNames[ex.UnexpectedType] : "unknown", ex.Token.Type != -1 ? tokenNames[ex.Token.Type] : "unknown", ex.Line, (((CommonToken)ex.Token).StartIndex != -1) ? ((CommonToken)ex.Token).StartIndex.ToString() : "unknown", (((CommonToken)ex.Token).StopIndex != -1) ? ((CommonToken)ex.Token).StopIndex.ToString() : "unknown", ex.Token.Text), GetRuleInvocationStack(new System.Diagnostics.StackTrace(ex)), ex.Token.ToString());
		}finally 
    	{
        	// Only speculative runs are memoized, whether they succeeded or failed, keyed by rule
        	// index and start position.
        	if ( state.backtracking > 0 ) 
        	{
            	Memoize(input, 34, environmentAccess_StartIndex); 
        	}
        }
        return retval;

	}
	// $ANTLR end "environmentAccess"


	// $ANTLR start "parameterAccess"
	[GrammarRuleAttribute("parameterAccess")]
	private AstParserRuleReturnScope<object,IToken> parameterAccess() {
		AstParserRuleReturnScope<object, IToken> retval = new AstParserRuleReturnScope<object,IToken>();
		retval.Start = (IToken)input.LT(1);
		int parameterAccess_StartIndex = input.Index;
		object root_0 = null;

		IToken g = null;
		IToken IDENTIFIER548 = null;

		RewriteRuleTokenStream stream_112 = new RewriteRuleTokenStream(adaptor,"token 112");
		RewriteRuleTokenStream stream_IDENTIFIER = new RewriteRuleTokenStream(adaptor,"token IDENTIFIER");

		try 
		{
		    if ( (state.backtracking > 0) && AlreadyParsedRule(input, 35) )
		    {
			    return retval;
		    }
			// g= '${' IDENTIFIER
			{
			// The '${' token is collected, but the rewrite below uses only the identifier.
			g=(IToken)Match(input,112,Follow._112_in_parameterAccess2758); if (state.failed) return retval; 
			if ( state.backtracking == 0 ) stream_112.Add(g);

			IDENTIFIER548=(IToken)Match(input,IDENTIFIER,Follow._IDENTIFIER_in_parameterAccess2762); if (state.failed) return retval; 
			if ( state.backtracking == 0 ) stream_IDENTIFIER.Add(IDENTIFIER548);

			{
			// AST REWRITE
			// elements:          IDENTIFIER
			// rule labels:       retval
			if ( state.backtracking == 0 ) {
			retval.Tree = root_0;
			RewriteRuleSubtreeStream stream_retval = new RewriteRuleSubtreeStream(adaptor, "rule retval", retval!=null ? retval.Tree : null);

			root_0 = (object)adaptor.Nil();
			// -> ^( PARAMETERACCESS IDENTIFIER )
			{
				{
				object root_1 = (object)adaptor.Nil();
				// Creating PARAMETERACCESS from IDENTIFIER548 gives the new node the identifier's
				// text and position, so the name lives on that node, which has no children.
				root_1 = (object)adaptor.BecomeRoot(
				(object)adaptor.Create(PARAMETERACCESS, IDENTIFIER548)
				, root_1);

				adaptor.AddChild(root_0, root_1);
				}

			}

			retval.Tree = root_0;
			}}

			}

			retval.Stop = (IToken)input.LT(-1);

			if ( state.backtracking == 0 )
			{
				retval.Tree = (object)adaptor.RulePostProcessing(root_0);
				adaptor.SetTokenBoundaries(retval.Tree, (IToken) retval.Start, (IToken) retval.Stop);
			}
		}

		catch (RecognitionException ex)
		{
			throw new AntlrSyntaxException(Properties.Resource.QueryLanguage_RecognitionException, ex, input.ToString(), ex.Line, ex.Index, string.Format(Properties.Resource.QueryLanguage_RecognitionExceptionFriendly, ex.UnexpectedType != -1 ? tokenNames[ex.UnexpectedType] : "unknown", ex.Token.Type != -1 ? tokenNames[ex.Token.Type] : "unknown", ex.Line, (((CommonToken)ex.Token).StartIndex != -1) ? ((CommonToken)ex.Token).StartIndex.ToString() : "unknown", (((CommonToken)ex.Token).StopIndex != -1) ? ((CommonToken)ex.Token).StopIndex.ToString() : "unknown", ex.Token.Text), GetRuleInvocationStack(new System.Diagnostics.StackTrace(ex)), ex.Token.ToString());
		}finally 
    	{
        	if ( state.backtracking > 0 ) 
        	{
            	Memoize(input, 35, parameterAccess_StartIndex); 
        	}
        }
        return retval;

	}
	// $ANTLR end "parameterAccess"


	// $ANTLR start "functionNameLiteral"
	[GrammarRuleAttribute("functionNameLiteral")]
	private AstParserRuleReturnScope<object,IToken> functionNameLiteral() {
		AstParserRuleReturnScope<object, IToken> retval = new AstParserRuleReturnScope<object,IToken>();
		retval.Start = (IToken)input.LT(1);
		int functionNameLiteral_StartIndex = input.Index;
		object root_0 = null;

		IToken IDENTIFIER550 = null;

		object IDENTIFIER550_tree=null;

		try 
		{
		    if ( (state.backtracking > 0) && AlreadyParsedRule(input, 36) )
		    {
			    return retval;
		    }
			// ( '#' IDENTIFIER )
			{
			// This rule has no rewrite; the tree is built directly by adding children to a nil
			// root.
			root_0 = (object)adaptor.Nil();

			DebugEnterAlt(1);
			// '#' IDENTIFIER
			{
			// '#' is matched without keeping its token, so only the identifier enters the tree.
			Match(input,111,Follow._111_in_functionNameLiteral2815); if (state.failed) return retval;
			IDENTIFIER550=(IToken)Match(input,IDENTIFIER,Follow._IDENTIFIER_in_functionNameLiteral2818); if (state.failed) return retval;
			if ( state.backtracking == 0 )
			{IDENTIFIER550_tree = (object)adaptor.Create(IDENTIFIER550)
			;
			adaptor.AddChild(root_0, IDENTIFIER550_tree);
			}

			}

			}

			retval.Stop = (IToken)input.LT(-1);

			if ( state.backtracking == 0 )
			{
				// With a single child under the nil root, post-processing returns that IDENTIFIER
				// node, so the rule's result is the bare identifier.
				retval.Tree = (object)adaptor.RulePostProcessing(root_0);
				adaptor.SetTokenBoundaries(retval.Tree, (IToken) retval.Start, (IToken) retval.Stop);
			}
		}

		catch (RecognitionException ex)
		{
			throw new AntlrSyntaxException(Properties.Resource.QueryLanguage_RecognitionException, ex, input.ToString(), ex.Line, ex.Index, string.Format(Properties.Resource.QueryLanguage_RecognitionExceptionFriendly, ex.UnexpectedType != -1 ? tokenNames[ex.UnexpectedType] : "unknown", ex.Token.Type != -1 ? tokenNames[ex.Token.Type] : "unknown", ex.Line, (((CommonToken)ex.Token).StartIndex != -1) ? ((CommonToken)ex.Token).StartIndex.ToString() : "unknown", (((CommonToken)ex.Token).StopIndex != -1) ? ((CommonToken)ex.Token).StopIndex.ToString() : "unknown", ex.Token.Text), GetRuleInvocationStack(new System.Diagnostics.StackTrace(ex)), ex.Token.ToString());
		}finally 
    	{
        	if ( state.backtracking > 0 ) 
        	{
            	Memoize(input, 36, functionNameLiteral_StartIndex); 
        	}
        }
        return retval;

	}
	// $ANTLR end "functionNameLiteral"


}
}
