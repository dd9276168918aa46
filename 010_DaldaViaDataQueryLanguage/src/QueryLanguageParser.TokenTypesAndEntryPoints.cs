namespace 
	DaldaVia.Data.QueryLanguage
{
	using System;
	using System.Diagnostics;
	using System.Collections.Generic;

	using Antlr.Runtime;
	using Antlr.Runtime.Tree;
using System.CodeDom.Compiler;
using AntlrRecognitionException = Antlr.Runtime.RecognitionException;

    [GeneratedCode("ANTLR", "3.5.2-rc1")]
	[System.CLSCompliant(false)]
	public partial class QueryLanguageParser : Parser
	{
		public const int EOF = -1;
		public const int AGGREGATIONFUNCTION = 4;
		public const int AND = 5;
		public const int ASC = 6;
		public const int AVG = 7;
		public const int BINARYOPERATOR = 8;
		public const int BOOLEANLITERAL = 9;
		public const int BY = 10;
		public const int COMMENT = 11;
		public const int COMPARISON = 12;
		public const int CORRELATION = 13;
		public const int COUNT = 14;
		public const int COUNTDISTINCT = 15;
		public const int DATELITERAL = 16;
		public const int DATETIMELITERAL = 17;
		public const int DATETIMENUM = 18;
		public const int DEAD = 19;
		public const int DESC = 20;
		public const int DIFFERENT = 21;
		public const int DIV = 22;
		public const int DOT = 23;
		public const int DOUBLEQUOTEDSTRING = 24;
		public const int ENVIRONMENTACCESS = 25;
		public const int EQUAL = 26;
		public const int ESC_DOUBLEQUOTE = 27;
		public const int ESC_SINGLEQUOTE = 28;
		public const int FROM = 29;
		public const int FUNCTION = 30;
		public const int GREATERTHAN = 31;
		public const int GTEQ = 32;
		public const int GUIDLITERAL = 33;
		public const int GUIDPART = 34;
		public const int HASCHANGED = 35;
		public const int HASH = 36;
		public const int HEX_DIGIT = 37;
		public const int IDENTIFIER = 38;
		public const int IN = 39;
		public const int INCLUDE = 40;
		public const int INCLUDEALL = 41;
		public const int INCLUDECONDITIONAL = 42;
		public const int INLITERALLIST = 43;
		public const int LEFTCURLYBR = 44;
		public const int LEFTROUNDBR = 45;
		public const int LESSTHAN = 46;
		public const int LIKE = 47;
		public const int LITERALBOOLEAN = 48;
		public const int LITERALDATE = 49;
		public const int LITERALDATETIME = 50;
		public const int LITERALDIV = 51;
		public const int LITERALGUID = 52;
		public const int LITERALMINUS = 53;
		public const int LITERALMOD = 54;
		public const int LITERALMULT = 55;
		public const int LITERALNULL = 56;
		public const int LITERALNUMERIC = 57;
		public const int LITERALORDERBY = 58;
		public const int LITERALPLUS = 59;
		public const int LITERALSTRING = 60;
		public const int LITERALTIME = 61;
		public const int LOGICALOPERATOR = 62;
		public const int LTEQ = 63;
		public const int MAX = 64;
		public const int MEMBERACCESS = 65;
		public const int MEMBERDECLARATOR = 66;
		public const int MIN = 67;
		public const int MINUS = 68;
		public const int MOD = 69;
		public const int MULT = 70;
		public const int NEW = 71;
		public const int NEWLINE = 72;
		public const int NEWWITHLITERAL = 73;
		public const int NOT = 74;
		public const int NOTIN = 75;
		public const int NOTLIKE = 76;
		public const int NULL = 77;
		public const int OR = 78;
		public const int ORDER = 79;
		public const int ORDERBY = 80;
		public const int ORDERBYEXPRESSION = 81;
		public const int ORDERBYLEXER = 82;
		public const int PARAMETERACCESS = 83;
		public const int PLAINDATELITERAL = 84;
		public const int PLAINTIMELITERAL = 85;
		public const int PLUS = 86;
		public const int QUERYOPTION = 87;
		public const int RIGHTCURLYBR = 88;
		public const int RIGHTROUNDBR = 89;
		public const int SELECT = 90;
		public const int SELECTLIST = 91;
		public const int SET = 92;
		public const int SINGLEQUOTEDSTRING = 93;
		public const int SKIP = 94;
		public const int SOURCE = 95;
		public const int STMT = 96;
		public const int STRING = 97;
		public const int STRINGLITERAL = 98;
		public const int SUM = 99;
		public const int TAKE = 100;
		public const int TIMELITERAL = 101;
		public const int Top = 102;
		public const int UNSIGNED_FLOAT = 103;
		public const int UNSIGNED_INT = 104;
		public const int VERSIONINFOONLY = 105;
		public const int WHERE = 106;
		public const int WHITESPACE = 107;
		public const int WITH = 108;
		public const int YEARLITERAL = 109;
		public const int T__110 = 110;
		public const int T__111 = 111;
		public const int T__112 = 112;

		private DFA16 dfa16;
		private DFA29 dfa29;
		private DFA35 dfa35;
		private DFA42 dfa42;
		private DFA43 dfa43;
		private DFA44 dfa44;
		private DFA50 dfa50;
		private DFA58 dfa58;
		private DFA60 dfa60;
		private DFA61 dfa61;

		#region Constructors
	
        public QueryLanguageParser(ITokenStream input)
			: this(input, new RecognizerSharedState())
		{
		}
		public QueryLanguageParser(ITokenStream input, RecognizerSharedState state)
			: base(input, state)
		{
			this.state.ruleMemo = new Dictionary<int, int>[167];
			
			TreeAdaptor = adaptor ?? new CommonTreeAdaptor();
		}
		#endregion

        #region TreeAdaptor
		private ITreeAdaptor adaptor = null;
		public ITreeAdaptor TreeAdaptor
		{
			get { return adaptor; }
			set { adaptor = value; }
		}
		#endregion

		public override string[] TokenNames { get { return QueryLanguageParser.tokenNames; } }
		public override string GrammarFileName { get { return "QueryLanguage.g"; } }

		private IList<string> GetRuleInvocationStack(StackTrace stackTrace)
		{
		    if (stackTrace == null)
		    {
		        throw new ArgumentNullException("stackTrace");
		    }
		
		    List<string> ruleInvocationStack = new List<string>();
		    StackFrame[] frames = stackTrace.GetFrames();
			if (frames == null)
		    {
		        frames = new StackFrame[0];
		    };
		    for (int i = frames.Length - 1; i >= 0; i--)
		    {
		        GrammarRuleAttribute[] attributes = frames[i].GetMethod().GetCustomAttributes(typeof(GrammarRuleAttribute), true) as GrammarRuleAttribute[];
		        if (attributes == null || attributes.Length == 0)
		            continue;
		
		        ruleInvocationStack.Add(attributes[0].Name);
		    }
		
		    return ruleInvocationStack;
		}
		public override object RecoverFromMismatchedSet(IIntStream input, RecognitionException e, BitSet follow)
		{
			throw new AntlrSyntaxException(e.Message, e, input.ToString(), e.Line, e.Index, string.Format("Encountered a syntax error in {0} in line {2} between the characters {3} and {4} ({5})", e.UnexpectedType != -1 ? tokenNames[e.UnexpectedType] : "unknown", e.Token.Type != -1 ? tokenNames[e.Token.Type] : "unknown", e.Line, ((CommonToken)e.Token).StartIndex != -1 ? ((CommonToken)e.Token).StartIndex.ToString() : "unknown", ((CommonToken)e.Token).StopIndex != -1 ? ((CommonToken)e.Token).StopIndex.ToString() : "unknown", e.Token.Text), GetRuleInvocationStack(new StackTrace(e)), e.Token.ToString());
		}
		protected override object RecoverFromMismatchedToken(IIntStream input, int ttype, BitSet follow)
		{
			AntlrRecognitionException mte = new AntlrRecognitionException(input);
			throw new AntlrSyntaxException(mte.Message, mte, input.ToString(), mte.Line, mte.Index, string.Format("Encountered a syntax error in {0} in line {2} between the characters {3} and {4} ({5})", mte.UnexpectedType != -1 ? tokenNames[mte.UnexpectedType] : "unknown", mte.Token.Type != -1 ? tokenNames[mte.Token.Type] : "unknown", mte.Line, ((CommonToken)mte.Token).StartIndex != -1 ? ((CommonToken)mte.Token).StartIndex.ToString() : "unknown", ((CommonToken)mte.Token).StopIndex != -1 ? ((CommonToken)mte.Token).StopIndex.ToString() : "unknown", mte.Token.Text), GetRuleInvocationStack(new StackTrace(mte)), mte.Token.ToString());
		}
		public override void Recover(IIntStream input, RecognitionException re)
		{
			throw new AntlrSyntaxException(re.Message, re, input.ToString(), re.Line, re.Index, string.Format("Encountered a syntax error in {0} in line {2} between the characters {3} and {4} ({5})", re.UnexpectedType != -1 ? tokenNames[re.UnexpectedType] : "unknown", re.Token.Type != -1 ? tokenNames[re.Token.Type] : "unknown", re.Line, ((CommonToken)re.Token).StartIndex != -1 ? ((CommonToken)re.Token).StartIndex.ToString() : "unknown", ((CommonToken)re.Token).StopIndex != -1 ? ((CommonToken)re.Token).StopIndex.ToString() : "unknown", re.Token.Text), GetRuleInvocationStack(new StackTrace(re)), re.Token.ToString());
		}


	    public AstParserRuleReturnScope<object, IToken> StandAloneExpression()
	    {
	        return standAloneExpression();
	    }

	    public AstParserRuleReturnScope<object, IToken> Expression()
	    {
	        return expression();
	    }
	    public AstParserRuleReturnScope<object, IToken> Statement()
	    {
	        return statement();
	    }
	    public AstParserRuleReturnScope<object, IToken> NestedStatement()
	    {
	        return nestedStatement();
	    }
	    public AstParserRuleReturnScope<object, IToken> SearchCondition()
	    {
	        return searchCondition();
	    }
	    public AstParserRuleReturnScope<object, IToken> EqualityExpression()
	    {
	        return equalityExpression();
	    }

	    [GrammarRule("statement")]
	    private AstParserRuleReturnScope<object, IToken> statement()
	    {
	        AstParserRuleReturnScope<object, IToken> retval = new AstParserRuleReturnScope<object, IToken>();
	        retval.Start = input.LT(1);
	        int statement_StartIndex = input.Index;
	        object root_0 = null;

	        AstParserRuleReturnScope<object, IToken> fromClause7 = default(AstParserRuleReturnScope<object, IToken>);
	        AstParserRuleReturnScope<object, IToken> whereClause8 = default(AstParserRuleReturnScope<object, IToken>);
	        AstParserRuleReturnScope<object, IToken> orderByClause9 = default(AstParserRuleReturnScope<object, IToken>);
	        AstParserRuleReturnScope<object, IToken> skipClause10 = default(AstParserRuleReturnScope<object, IToken>);
	        AstParserRuleReturnScope<object, IToken> takeClause11 = default(AstParserRuleReturnScope<object, IToken>);
	        AstParserRuleReturnScope<object, IToken> selectClause12 = default(AstParserRuleReturnScope<object, IToken>);
	        AstParserRuleReturnScope<object, IToken> fromClause13 = default(AstParserRuleReturnScope<object, IToken>);
	        AstParserRuleReturnScope<object, IToken> whereClause14 = default(AstParserRuleReturnScope<object, IToken>);
	        AstParserRuleReturnScope<object, IToken> skipClause15 = default(AstParserRuleReturnScope<object, IToken>);
	        AstParserRuleReturnScope<object, IToken> takeClause16 = default(AstParserRuleReturnScope<object, IToken>);
	        AstParserRuleReturnScope<object, IToken> selectClause17 = default(AstParserRuleReturnScope<object, IToken>);

	        RewriteRuleSubtreeStream stream_fromClause = new RewriteRuleSubtreeStream(adaptor, "rule fromClause");
	        RewriteRuleSubtreeStream stream_whereClause = new RewriteRuleSubtreeStream(adaptor, "rule whereClause");
	        RewriteRuleSubtreeStream stream_orderByClause = new RewriteRuleSubtreeStream(adaptor, "rule orderByClause");
	        RewriteRuleSubtreeStream stream_skipClause = new RewriteRuleSubtreeStream(adaptor, "rule skipClause");
	        RewriteRuleSubtreeStream stream_takeClause = new RewriteRuleSubtreeStream(adaptor, "rule takeClause");
	        RewriteRuleSubtreeStream stream_selectClause = new RewriteRuleSubtreeStream(adaptor, "rule selectClause");
	        try
	        {
	            if (state.backtracking > 0 && AlreadyParsedRule(input, 1)) 
	            {
	                return retval;
	            }
	            int alt1 = 2;
	            try
	            {
	                int LA1_0 = input.LA(1);
	                if (LA1_0 == FROM)
	                {
	                    int LA1_2 = input.LA(2);
	                    if (EvaluatePredicate(synpred4_QueryLanguage_fragment)) 
	                    {
	                        alt1 = 1;
	                    }
	                    else
	                    {
	                        alt1 = 2;
	                    }
	                }
	                else 
	                {
	                    if (state.backtracking > 0) {state.failed = true; return retval;}
	                    NoViableAltException nvae = new NoViableAltException("", 7, 0, input, 1);
	                    throw nvae;
	                }
	            }
	            finally 
	            {
	            }
	            switch (alt1)
	            {
	                case 1:
	                    {
	                    	PushFollow(Follow._fromClause_in_statement808);
	                    	fromClause7=fromClause();
	                    	state._fsp--;
	                    	if (state.failed) return retval;
	                    	if (state.backtracking == 0) stream_fromClause.Add(fromClause7.Tree);
	                    	int alt2 = 2;
	                    	try 
	                    	{
	                    	    int LA2_0 = input.LA(1);
	                    	    if (LA2_0 == WHERE)
	                    	    {
	                    	        alt2 = 1;
	                    	    }
	                    	}
	                    	finally 
	                    	{
	                    	}
	                    	switch (alt2)
	                    	{
	                    	    case 1:
	                    	        {
	                    	        	PushFollow(Follow._whereClause_in_statement810);
	                    	        	whereClause8=whereClause();
	                    	        	state._fsp--;
	                    	        	if (state.failed) return retval;
	                    	        	if (state.backtracking == 0) stream_whereClause.Add(whereClause8.Tree);

	                    	        }
	                    	        break;

	                    	}

	                    	PushFollow(Follow._orderByClause_in_statement813);
	                    	orderByClause9=orderByClause();
	                    	state._fsp--;
	                    	if (state.failed) return retval;
	                    	if (state.backtracking == 0) stream_orderByClause.Add(orderByClause9.Tree);
	                    	int alt3 = 2;
	                    	try 
	                    	{
	                    	    int LA3_0 = input.LA(1);
	                    	    if (LA3_0 == SKIP)
	                    	    {
	                    	        alt3 = 1;
	                    	    }
	                    	}
	                    	finally 
	                    	{
	                    	}
	                    	switch (alt3)
	                    	{
	                    	    case 1:
	                    	        {
	                    	        	PushFollow(Follow._skipClause_in_statement815);
	                    	        	skipClause10=skipClause();
	                    	        	state._fsp--;
	                    	        	if (state.failed) return retval;
	                    	        	if (state.backtracking == 0) stream_skipClause.Add(skipClause10.Tree);

	                    	        }
	                    	        break;

	                    	}

	                    	int alt4 = 2;
	                    	try 
	                    	{
	                    	    int LA4_0 = input.LA(1);
	                    	    if (LA4_0 == TAKE)
	                    	    {
	                    	        alt4 = 1;
	                    	    }
	                    	}
	                    	finally 
	                    	{
	                    	}
	                    	switch (alt4)
	                    	{
	                    	    case 1:
	                    	        {
	                    	        	PushFollow(Follow._takeClause_in_statement818);
	                    	        	takeClause11=takeClause();
	                    	        	state._fsp--;
	                    	        	if (state.failed) return retval;
	                    	        	if (state.backtracking == 0) stream_takeClause.Add(takeClause11.Tree);

	                    	        }
	                    	        break;

	                    	}

	                    	PushFollow(Follow._selectClause_in_statement821);
	                    	selectClause12=selectClause();
	                    	state._fsp--;
	                    	if (state.failed) return retval;
	                    	if (state.backtracking == 0) stream_selectClause.Add(selectClause12.Tree);


	                    	// AST REWRITE
	                    	if (state.backtracking == 0)
	                    	{
	                    	retval.Tree = root_0;
	                    	RewriteRuleSubtreeStream stream_retval = new RewriteRuleSubtreeStream(adaptor, "rule retval", retval!=null ? retval.Tree : null);

	                    	root_0 = (object)adaptor.Nil();
	                    	// -> ^( STMT fromClause ( whereClause )? orderByClause ( skipClause )? ( takeClause )? selectClause )
	                    	{
	                    	    {
	                    	    object root_1 = (object)adaptor.Nil();
	                    	    root_1 = (object)adaptor.BecomeRoot((object)adaptor.Create(STMT, "STMT"), root_1);

	                    	    adaptor.AddChild(root_1, stream_fromClause.NextTree());
	                    	    if (stream_whereClause.HasNext)
	                    	    {
	                    	        adaptor.AddChild(root_1, stream_whereClause.NextTree());

	                    	    }
	                    	    stream_whereClause.Reset();
	                    	    adaptor.AddChild(root_1, stream_orderByClause.NextTree());
	                    	    if (stream_skipClause.HasNext)
	                    	    {
	                    	        adaptor.AddChild(root_1, stream_skipClause.NextTree());

	                    	    }
	                    	    stream_skipClause.Reset();
	                    	    if (stream_takeClause.HasNext)
	                    	    {
	                    	        adaptor.AddChild(root_1, stream_takeClause.NextTree());

	                    	    }
	                    	    stream_takeClause.Reset();
	                    	    adaptor.AddChild(root_1, stream_selectClause.NextTree());

	                    	    adaptor.AddChild(root_0, root_1);
	                    	    }

	                    	}

	                    	retval.Tree = root_0;
	                    	}
	                    }
	                    break;
	                case 2:
	                    {
	                    	PushFollow(Follow._fromClause_in_statement862);
	                    	fromClause13=fromClause();
	                    	state._fsp--;
	                    	if (state.failed) return retval;
	                    	if (state.backtracking == 0) stream_fromClause.Add(fromClause13.Tree);
	                    	int alt5 = 2;
	                    	try 
	                    	{
	                    	    int LA5_0 = input.LA(1);
	                    	    if (LA5_0 == WHERE)
	                    	    {
	                    	        alt5 = 1;
	                    	    }
	                    	}
	                    	finally 
	                    	{
	                    	}
	                    	switch (alt5)
	                    	{
	                    	    case 1:
	                    	        {
	                    	        	PushFollow(Follow._whereClause_in_statement864);
	                    	        	whereClause14=whereClause();
	                    	        	state._fsp--;
	                    	        	if (state.failed) return retval;
	                    	        	if (state.backtracking == 0) stream_whereClause.Add(whereClause14.Tree);

	                    	        }
	                    	        break;

	                    	}

	                    	int alt6 = 2;
	                    	try 
	                    	{
	                    	    int LA6_0 = input.LA(1);
	                    	    if (LA6_0 == SKIP)
	                    	    {
	                    	        alt6 = 1;
	                    	    }
	                    	}
	                    	finally 
	                    	{
	                    	}
	                    	switch (alt6)
	                    	{
	                    	    case 1:
	                    	        {
	                    	        	PushFollow(Follow._skipClause_in_statement867);
	                    	        	skipClause15=skipClause();
	                    	        	state._fsp--;
	                    	        	if (state.failed) return retval;
	                    	        	if (state.backtracking == 0) stream_skipClause.Add(skipClause15.Tree);

	                    	        }
	                    	        break;

	                    	}

	                    	int alt7 = 2;
	                    	try 
	                    	{
	                    	    int LA7_0 = input.LA(1);
	                    	    if (LA7_0 == TAKE)
	                    	    {
	                    	        alt7 = 1;
	                    	    }
	                    	}
	                    	finally 
	                    	{
	                    	}
	                    	switch (alt7)
	                    	{
	                    	    case 1:
	                    	        {
	                    	        	PushFollow(Follow._takeClause_in_statement870);
	                    	        	takeClause16=takeClause();
	                    	        	state._fsp--;
	                    	        	if (state.failed) return retval;
	                    	        	if (state.backtracking == 0) stream_takeClause.Add(takeClause16.Tree);

	                    	        }
	                    	        break;

	                    	}

	                    	PushFollow(Follow._selectClause_in_statement873);
	                    	selectClause17=selectClause();
	                    	state._fsp--;
	                    	if (state.failed) return retval;
	                    	if (state.backtracking == 0) stream_selectClause.Add(selectClause17.Tree);


	                    	// AST REWRITE
	                    	if (state.backtracking == 0)
	                    	{
	                    	retval.Tree = root_0;
	                    	RewriteRuleSubtreeStream stream_retval = new RewriteRuleSubtreeStream(adaptor, "rule retval", retval!=null ? retval.Tree : null);

	                    	root_0 = (object)adaptor.Nil();
	                    	// -> ^( STMT fromClause ( whereClause )? ( skipClause )? ( takeClause )? selectClause )
	                    	{
	                    	    {
	                    	    object root_1 = (object)adaptor.Nil();
	                    	    root_1 = (object)adaptor.BecomeRoot((object)adaptor.Create(STMT, "STMT"), root_1);

	                    	    adaptor.AddChild(root_1, stream_fromClause.NextTree());
	                    	    if (stream_whereClause.HasNext)
	                    	    {
	                    	        adaptor.AddChild(root_1, stream_whereClause.NextTree());

	                    	    }
	                    	    stream_whereClause.Reset();
	                    	    if (stream_skipClause.HasNext)
	                    	    {
	                    	        adaptor.AddChild(root_1, stream_skipClause.NextTree());

	                    	    }
	                    	    stream_skipClause.Reset();
	                    	    if (stream_takeClause.HasNext)
	                    	    {
	                    	        adaptor.AddChild(root_1, stream_takeClause.NextTree());

	                    	    }
	                    	    stream_takeClause.Reset();
	                    	    adaptor.AddChild(root_1, stream_selectClause.NextTree());

	                    	    adaptor.AddChild(root_0, root_1);
	                    	    }

	                    	}

	                    	retval.Tree = root_0;
	                    	}
	                    }
	                    break;

	            }
	            retval.Stop = input.LT(-1);

	            if (state.backtracking == 0)
	            {
	            retval.Tree = (object)adaptor.RulePostProcessing(root_0);
	            adaptor.SetTokenBoundaries(retval.Tree, (IToken) retval.Start, (IToken) retval.Stop);
	            }
	        }
	        catch (AntlrRecognitionException re) 
	        {
	        	throw new AntlrSyntaxException(global::DaldaVia.Data.QueryLanguage.Properties.Resource.QueryLanguage_RecognitionException, re, input.ToString(), re.Line, re.Index, string.Format(global::DaldaVia.Data.QueryLanguage.Properties.Resource.QueryLanguage_RecognitionExceptionFriendly, re.UnexpectedType != -1 ? tokenNames[re.UnexpectedType] : "unknown", re.Token.Type != -1 ? tokenNames[re.Token.Type] : "unknown", re.Line, ((CommonToken)re.Token).StartIndex != -1 ? ((CommonToken)re.Token).StartIndex.ToString() : "unknown", ((CommonToken)re.Token).StopIndex != -1 ? ((CommonToken)re.Token).StopIndex.ToString() : "unknown", re.Token.Text), GetRuleInvocationStack(new StackTrace(re)), re.Token.ToString());
	        }
	        finally 
	        {
	            if (state.backtracking > 0) 
	            {
	            	Memoize(input, 1, statement_StartIndex); 
	            }
	        }
	        return retval;
	    }
	}
}
