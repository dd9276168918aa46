using Antlr.Runtime;
using Antlr.Runtime.Tree;
using System.Collections.Generic;

namespace DaldaVia.Data.QueryLanguage {
	[System.CodeDom.Compiler.GeneratedCodeAttribute("ANTLR", "3.3.0.7239")]
	[System.CLSCompliant(false)]
	public partial class QueryLanguageParser : Antlr.Runtime.Parser {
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

		private QueryLanguageParser.DFA16 dfa16;
		private QueryLanguageParser.DFA29 dfa29;
		private QueryLanguageParser.DFA35 dfa35;
		private QueryLanguageParser.DFA42 dfa42;
		private QueryLanguageParser.DFA43 dfa43;
		private QueryLanguageParser.DFA44 dfa44;
		private QueryLanguageParser.DFA50 dfa50;
		private QueryLanguageParser.DFA58 dfa58;
		private QueryLanguageParser.DFA60 dfa60;
		private QueryLanguageParser.DFA61 dfa61;

		public QueryLanguageParser(Antlr.Runtime.ITokenStream input)
			: this(input, new Antlr.Runtime.RecognizerSharedState()) {}

		public QueryLanguageParser(Antlr.Runtime.ITokenStream input, Antlr.Runtime.RecognizerSharedState state)
			: base(input, state) {

			this.state.ruleMemo = new System.Collections.Generic.Dictionary<int, int>[166+1];

			this.TreeAdaptor = new Antlr.Runtime.Tree.CommonTreeAdaptor();
		}

		private Antlr.Runtime.Tree.ITreeAdaptor adaptor;
		public Antlr.Runtime.Tree.ITreeAdaptor TreeAdaptor {
			get { return this.adaptor; }
			set { this.adaptor = value; }
		}

	    override public string[] TokenNames {
			get { return QueryLanguageParser.tokenNames; }
	    }

	    override public string GrammarFileName {
			get { return "QueryLanguage.g"; }
		}

		#region StatementManagement

		#region statement

		public class statement_return : ParserRuleReturnScope<IToken>, IAstRuleReturnScope<object> {
			private object _tree;
			public object Tree { get { return this._tree; } set { this._tree = value; } }
		}

		// $ANTLR start "statement"
		// QueryLanguage.g:163:1: statement : ( fromClause ( whereClause )? orderByClause ( skipClause )? ( takeClause )? selectClause -> ^( STMT fromClause ( whereClause )? orderByClause ( skipClause )? ( takeClause )? selectClause ) | fromClause ( whereClause )? ( skipClause )? ( takeClause )? selectClause -> ^( STMT fromClause ( whereClause )? ( skipClause )? ( takeClause )? selectClause ) );
		[GrammarRule("statement")]
		private QueryLanguageParser.statement_return statement() {
			QueryLanguageParser.statement_return retval = new QueryLanguageParser.statement_return();
			retval.Start = input.LT(1);
			int statement_StartIndex = input.Index;
			object root_0 = null;

			QueryLanguageParser.fromClause_return fromClause91 = default(QueryLanguageParser.fromClause_return);

			QueryLanguageParser.whereClause_return whereClause92 = default(QueryLanguageParser.whereClause_return);

			QueryLanguageParser.orderByClause_return orderByClause93 = default(QueryLanguageParser.orderByClause_return);

			QueryLanguageParser.skipClause_return skipClause94 = default(QueryLanguageParser.skipClause_return);

			QueryLanguageParser.takeClause_return takeClause95 = default(QueryLanguageParser.takeClause_return);

			QueryLanguageParser.selectClause_return selectClause96 = default(QueryLanguageParser.selectClause_return);

			QueryLanguageParser.fromClause_return fromClause97 = default(QueryLanguageParser.fromClause_return);

			QueryLanguageParser.whereClause_return whereClause98 = default(QueryLanguageParser.whereClause_return);

			QueryLanguageParser.skipClause_return skipClause99 = default(QueryLanguageParser.skipClause_return);

			QueryLanguageParser.takeClause_return takeClause100 = default(QueryLanguageParser.takeClause_return);

			QueryLanguageParser.selectClause_return selectClause101 = default(QueryLanguageParser.selectClause_return);


			RewriteRuleSubtreeStream stream_fromClause = new RewriteRuleSubtreeStream(this.adaptor,"rule fromClause");
			RewriteRuleSubtreeStream stream_whereClause = new RewriteRuleSubtreeStream(this.adaptor,"rule whereClause");
			RewriteRuleSubtreeStream stream_orderByClause = new RewriteRuleSubtreeStream(this.adaptor,"rule orderByClause");
			RewriteRuleSubtreeStream stream_skipClause = new RewriteRuleSubtreeStream(this.adaptor,"rule skipClause");
			RewriteRuleSubtreeStream stream_takeClause = new RewriteRuleSubtreeStream(this.adaptor,"rule takeClause");
			RewriteRuleSubtreeStream stream_selectClause = new RewriteRuleSubtreeStream(this.adaptor,"rule selectClause");
			try {
				if(state.backtracking > 0 && AlreadyParsedRule(input, 1)) return retval;

				// QueryLanguage.g:164:2: ( fromClause ( whereClause )? orderByClause ( skipClause )? ( takeClause )? selectClause -> ^( STMT fromClause ( whereClause )? orderByClause ( skipClause )? ( takeClause )? selectClause ) | fromClause ( whereClause )? ( skipClause )? ( takeClause )? selectClause -> ^( STMT fromClause ( whereClause )? ( skipClause )? ( takeClause )? selectClause ) )
				int alt7 = 2;
				int LA7_0 = input.LA(1);

				if((LA7_0==FROM)) {
					int LA7_1 = input.LA(2);

					if((EvaluatePredicate(synpred4_QueryLanguage_fragment))) {
						alt7 = 1;
					} else {
						alt7 = 2;
					}
				} else {
					if(state.backtracking > 0) {state.failed = true; return retval;}
					NoViableAltException nvae_d7s0 =
						new NoViableAltException("", 7, 0, input);

					throw nvae_d7s0;
				}
				switch(alt7) {
				case 1 :
					// QueryLanguage.g:164:11: fromClause ( whereClause )? orderByClause ( skipClause )? ( takeClause )? selectClause
					{
					PushFollow(Follow._fromClause_in_statement808);
					fromClause91 = fromClause();
					PopFollow();
					if(state.failed) return retval;
					if(state.backtracking == 0) stream_fromClause.Add(fromClause91.Tree);
					// QueryLanguage.g:164:22: ( whereClause )?
					int alt2 = 2;
					int LA2_0 = input.LA(1);

					if((LA2_0==WHERE)) {
						alt2 = 1;
					}
					switch (alt2) 
					{
					    case 1 :
					        // QueryLanguage.g:0:0: whereClause
					        {
					        PushFollow(Follow._whereClause_in_statement810);
					        whereClause92 = whereClause();
					        PopFollow();
					        if(state.failed) return retval;
					        if(state.backtracking == 0) stream_whereClause.Add(whereClause92.Tree);

					        }
					        break;

					}

					PushFollow(Follow._orderByClause_in_statement813);
					orderByClause93 = orderByClause();
					PopFollow();
					if(state.failed) return retval;
					if(state.backtracking == 0) stream_orderByClause.Add(orderByClause93.Tree);
					// QueryLanguage.g:164:49: ( skipClause )?
					int alt3 = 2;
					int LA3_0 = input.LA(1);

					if((LA3_0==SKIP)) {
						alt3 = 1;
					}
					switch (alt3) 
					{
					    case 1 :
					        // QueryLanguage.g:0:0: skipClause
					        {
					        PushFollow(Follow._skipClause_in_statement815);
					        skipClause94 = skipClause();
					        PopFollow();
					        if(state.failed) return retval;
					        if(state.backtracking == 0) stream_skipClause.Add(skipClause94.Tree);

					        }
					        break;

					}

					// QueryLanguage.g:164:61: ( takeClause )?
					int alt4 = 2;
					int LA4_0 = input.LA(1);

					if((LA4_0==TAKE)) {
						alt4 = 1;
					}
					switch (alt4) 
					{
					    case 1 :
					        // QueryLanguage.g:0:0: takeClause
					        {
					        PushFollow(Follow._takeClause_in_statement818);
					        takeClause95 = takeClause();
					        PopFollow();
					        if(state.failed) return retval;
					        if(state.backtracking == 0) stream_takeClause.Add(takeClause95.Tree);

					        }
					        break;

					}

					PushFollow(Follow._selectClause_in_statement821);
					selectClause96 = selectClause();
					PopFollow();
					if(state.failed) return retval;
					if(state.backtracking == 0) stream_selectClause.Add(selectClause96.Tree);

					// AST REWRITE
					// elements:          skipClause, orderByClause, whereClause, takeClause, selectClause, fromClause
					// rule labels:       retval
					if(state.backtracking == 0) {
					retval.Tree = root_0;
					RewriteRuleSubtreeStream stream_retval = new RewriteRuleSubtreeStream(adaptor, "rule retval", retval!=null ? retval.Tree : null);

					root_0 = (object)adaptor.Nil();
					// 165:2: -> ^( STMT fromClause ( whereClause )? orderByClause ( skipClause )? ( takeClause )? selectClause )
					{
						// QueryLanguage.g:165:5: ^( STMT fromClause ( whereClause )? orderByClause ( skipClause )? ( takeClause )? selectClause )
						{
						object root_1 = (object)adaptor.Nil();
						root_1 = (object)adaptor.BecomeRoot((object)adaptor.Create(STMT, "STMT"), root_1);

						adaptor.AddChild(root_1, stream_fromClause.NextTree());
						// QueryLanguage.g:165:23: ( whereClause )?
						if(stream_whereClause.HasNext) {
							adaptor.AddChild(root_1, stream_whereClause.NextTree());

						}
						stream_whereClause.Reset();
						adaptor.AddChild(root_1, stream_orderByClause.NextTree());
						// QueryLanguage.g:165:46: ( skipClause )?
						if(stream_skipClause.HasNext) {
							adaptor.AddChild(root_1, stream_skipClause.NextTree());

						}
						stream_skipClause.Reset();
						// QueryLanguage.g:165:58: ( takeClause )?
						if(stream_takeClause.HasNext) {
							adaptor.AddChild(root_1, stream_takeClause.NextTree());

						}
						stream_takeClause.Reset();
						adaptor.AddChild(root_1, stream_selectClause.NextTree());

						adaptor.AddChild(root_0, root_1);
						}

					}

					retval.Tree = root_0;}
					}
					break;
				case 2 :
					// QueryLanguage.g:166:4: fromClause ( whereClause )? ( skipClause )? ( takeClause )? selectClause
					{
					PushFollow(Follow._fromClause_in_statement862);
					fromClause97 = fromClause();
					PopFollow();
					if(state.failed) return retval;
					if(state.backtracking == 0) stream_fromClause.Add(fromClause97.Tree);
					// QueryLanguage.g:166:15: ( whereClause )?
					int alt5 = 2;
					int LA5_0 = input.LA(1);

					if((LA5_0==WHERE)) {
						alt5 = 1;
					}
					switch (alt5) 
					{
					    case 1 :
					        // QueryLanguage.g:0:0: whereClause
					        {
					        PushFollow(Follow._whereClause_in_statement864);
					        whereClause98 = whereClause();
					        PopFollow();
					        if(state.failed) return retval;
					        if(state.backtracking == 0) stream_whereClause.Add(whereClause98.Tree);

					        }
					        break;

					}

					// QueryLanguage.g:166:27: ( skipClause )?
					int alt6 = 2;
					int LA6_0 = input.LA(1);

					if((LA6_0==SKIP)) {
						alt6 = 1;
					}
					switch (alt6) 
					{
					    case 1 :
					        // QueryLanguage.g:0:0: skipClause
					        {
					        PushFollow(Follow._skipClause_in_statement867);
					        skipClause99 = skipClause();
					        PopFollow();
					        if(state.failed) return retval;
					        if(state.backtracking == 0) stream_skipClause.Add(skipClause99.Tree);

					        }
					        break;

					}

					// QueryLanguage.g:166:39: ( takeClause )?
					int alt1 = 2;
					int LA1_0 = input.LA(1);

					if((LA1_0==TAKE)) {
						alt1 = 1;
					}
					switch (alt1) 
					{
					    case 1 :
					        // QueryLanguage.g:0:0: takeClause
					        {
					        PushFollow(Follow._takeClause_in_statement870);
					        takeClause100 = takeClause();
					        PopFollow();
					        if(state.failed) return retval;
					        if(state.backtracking == 0) stream_takeClause.Add(takeClause100.Tree);

					        }
					        break;

					}

					PushFollow(Follow._selectClause_in_statement873);
					selectClause101 = selectClause();
					PopFollow();
					if(state.failed) return retval;
					if(state.backtracking == 0) stream_selectClause.Add(selectClause101.Tree);

					// AST REWRITE
					// elements:          whereClause, selectClause, skipClause, fromClause, takeClause
					// rule labels:       retval
					if(state.backtracking == 0) {
					retval.Tree = root_0;
					RewriteRuleSubtreeStream stream_retval = new RewriteRuleSubtreeStream(adaptor, "rule retval", retval!=null ? retval.Tree : null);

					root_0 = (object)adaptor.Nil();
					// 167:3: -> ^( STMT fromClause ( whereClause )? ( skipClause )? ( takeClause )? selectClause )
					{
						// QueryLanguage.g:167:6: ^( STMT fromClause ( whereClause )? ( skipClause )? ( takeClause )? selectClause )
						{
						object root_1 = (object)adaptor.Nil();
						root_1 = (object)adaptor.BecomeRoot((object)adaptor.Create(STMT, "STMT"), root_1);

						adaptor.AddChild(root_1, stream_fromClause.NextTree());
						// QueryLanguage.g:167:24: ( whereClause )?
						if(stream_whereClause.HasNext) {
							adaptor.AddChild(root_1, stream_whereClause.NextTree());

						}
						stream_whereClause.Reset();
						// QueryLanguage.g:167:37: ( skipClause )?
						if(stream_skipClause.HasNext) {
							adaptor.AddChild(root_1, stream_skipClause.NextTree());

						}
						stream_skipClause.Reset();
						// QueryLanguage.g:167:49: ( takeClause )?
						if(stream_takeClause.HasNext) {
							adaptor.AddChild(root_1, stream_takeClause.NextTree());

						}
						stream_takeClause.Reset();
						adaptor.AddChild(root_1, stream_selectClause.NextTree());

						adaptor.AddChild(root_0, root_1);
						}

					}

					retval.Tree = root_0;}
					}
					break;

				}
				retval.Stop = input.LT(-1);

				if(state.backtracking == 0)
				{	retval.Tree = (object)adaptor.RulePostProcessing(root_0);
					adaptor.SetTokenBoundaries(retval.Tree, (IToken) retval.Start, (IToken) retval.Stop);}
			}

			catch (Antlr.Runtime.RecognitionException ex) {
				throw new 
				AntlrSyntaxException(DaldaVia.Data.QueryLanguage.Properties.Resource.QueryLanguage_RecognitionException,ex,input.ToString(), ex.Line, ex.Index, 
				string.Format(DaldaVia.Data.QueryLanguage.Properties.Resource.QueryLanguage_RecognitionExceptionFriendly, ex.UnexpectedType != -1 ? tokenNames[ex.UnexpectedType] : "unknown", ex.Token.Type != -1 ? tokenNames[ex.Token.Type] : "unknown", ex.Line, ((Antlr.Runtime.CommonToken)ex.Token).StartIndex != -1 ? ((Antlr.Runtime.CommonToken)ex.Token).StartIndex.ToString() : "unknown", ((Antlr.Runtime.CommonToken)ex.Token).StopIndex != -1 ? ((Antlr.Runtime.CommonToken)ex.Token).StopIndex.ToString() : "unknown", ex.Token.Text), GetRuleInvocationStack(new System.Diagnostics.StackTrace(ex)), ex.Token.ToString());
				}
			finally {
				if(state.backtracking > 0) { Memoize(input, 1, statement_StartIndex); }
			}
			return retval;
		
		}
		// $ANTLR end "statement"
		#endregion

		#region nestedStatement

		public class nestedStatement_return : ParserRuleReturnScope<IToken>, IAstRuleReturnScope<object> {
			private object _tree;
			public object Tree { get { return this._tree; } set { this._tree = value; } }
		}

		// $ANTLR start "nestedStatement"
		// QueryLanguage.g:171:1: nestedStatement : ( LEFTROUNDBR fromClause ( whereClause )? nestedSelectClause RIGHTROUNDBR -> ^( STMT fromClause ( whereClause )? nestedSelectClause ) | LEFTROUNDBR nestedFromClause ( whereClause )? nestedSelectClause RIGHTROUNDBR -> ^( STMT nestedFromClause ( whereClause )? nestedSelectClause ) );
		[GrammarRule("nestedStatement")]
		private QueryLanguageParser.nestedStatement_return nestedStatement() {
			QueryLanguageParser.nestedStatement_return retval = new QueryLanguageParser.nestedStatement_return();
			retval.Start = input.LT(1);
			int nestedStatement_StartIndex = input.Index;
			object root_0 = null;

			IToken LEFTROUNDBR102 = default(IToken);
			IToken RIGHTROUNDBR105 = default(IToken);
			IToken LEFTROUNDBR106 = default(IToken);
			IToken RIGHTROUNDBR109 = default(IToken);
			QueryLanguageParser.fromClause_return fromClause103 = default(QueryLanguageParser.fromClause_return);

			QueryLanguageParser.whereClause_return whereClause104 = default(QueryLanguageParser.whereClause_return);

			QueryLanguageParser.nestedSelectClause_return nestedSelectClause107 = default(QueryLanguageParser.nestedSelectClause_return);

			QueryLanguageParser.nestedFromClause_return nestedFromClause108 = default(QueryLanguageParser.nestedFromClause_return);

			QueryLanguageParser.whereClause_return whereClause110 = default(QueryLanguageParser.whereClause_return);

			QueryLanguageParser.nestedSelectClause_return nestedSelectClause111 = default(QueryLanguageParser.nestedSelectClause_return);


			RewriteRuleTokenStream stream_LEFTROUNDBR = new RewriteRuleTokenStream(adaptor,"token LEFTROUNDBR");
			RewriteRuleTokenStream stream_RIGHTROUNDBR = new RewriteRuleTokenStream(adaptor,"token RIGHTROUNDBR");
			RewriteRuleSubtreeStream stream_fromClause = new RewriteRuleSubtreeStream(this.adaptor,"rule fromClause");
			RewriteRuleSubtreeStream stream_whereClause = new RewriteRuleSubtreeStream(this.adaptor,"rule whereClause");
			RewriteRuleSubtreeStream stream_nestedSelectClause = new RewriteRuleSubtreeStream(this.adaptor,"rule nestedSelectClause");
			RewriteRuleSubtreeStream stream_nestedFromClause = new RewriteRuleSubtreeStream(this.adaptor,"rule nestedFromClause");
			try {
				if(state.backtracking > 0 && AlreadyParsedRule(input, 2)) return retval;

				// QueryLanguage.g:172:2: ( LEFTROUNDBR fromClause ( whereClause )? nestedSelectClause RIGHTROUNDBR -> ^( STMT fromClause ( whereClause )? nestedSelectClause ) | LEFTROUNDBR nestedFromClause ( whereClause )? nestedSelectClause RIGHTROUNDBR -> ^( STMT nestedFromClause ( whereClause )? nestedSelectClause ) )
				int alt10 = 2;
				int LA10_0 = input.LA(1);

				if((LA10_0==LEFTROUNDBR)) {
					int LA10_1 = input.LA(2);

					if((EvaluatePredicate(synpred9_QueryLanguage_fragment))) {
						alt10 = 1;
					} else {
						alt10 = 2;
					}
				} else {
					if(state.backtracking > 0) {state.failed = true; return retval;}
					NoViableAltException nvae_d10s0 =
						new NoViableAltException("", 10, 0, input);

					throw nvae_d10s0;
				}
				switch(alt10) {
				case 1 :
					// QueryLanguage.g:172:11: LEFTROUNDBR fromClause ( whereClause )? nestedSelectClause RIGHTROUNDBR
					{
					LEFTROUNDBR102 = (IToken)Match(input,LEFTROUNDBR,Follow._LEFTROUNDBR_in_nestedStatement922); if (state.failed) return retval; 
					if(state.backtracking == 0) stream_LEFTROUNDBR.Add(LEFTROUNDBR102);

					PushFollow(Follow._fromClause_in_nestedStatement924);
					fromClause103 = fromClause();
					PopFollow();
					if(state.failed) return retval;
					if(state.backtracking == 0) stream_fromClause.Add(fromClause103.Tree);
					// QueryLanguage.g:172:34: ( whereClause )?
					int alt8 = 2;
					int LA8_0 = input.LA(1);

					if((LA8_0==WHERE)) {
						alt8 = 1;
					}
					switch (alt8) 
					{
					    case 1 :
					        // QueryLanguage.g:0:0: whereClause
					        {
					        PushFollow(Follow._whereClause_in_nestedStatement926);
					        whereClause104 = whereClause();
					        PopFollow();
					        if(state.failed) return retval;
					        if(state.backtracking == 0) stream_whereClause.Add(whereClause104.Tree);

					        }
					        break;

					}

					PushFollow(Follow._nestedSelectClause_in_nestedStatement929);
					nestedSelectClause107 = nestedSelectClause();
					PopFollow();
					if(state.failed) return retval;
					if(state.backtracking == 0) stream_nestedSelectClause.Add(nestedSelectClause107.Tree);

					RIGHTROUNDBR105 = (IToken)Match(input,RIGHTROUNDBR,Follow._RIGHTROUNDBR_in_nestedStatement931); if (state.failed) return retval; 
					if(state.backtracking == 0) stream_RIGHTROUNDBR.Add(RIGHTROUNDBR105);


					// AST REWRITE
					// elements:          whereClause, nestedSelectClause, fromClause
					// rule labels:       retval
					if(state.backtracking == 0) {
					retval.Tree = root_0;
					RewriteRuleSubtreeStream stream_retval = new RewriteRuleSubtreeStream(adaptor, "rule retval", retval!=null ? retval.Tree : null);

					root_0 = (object)adaptor.Nil();
					// 173:2: -> ^( STMT fromClause ( whereClause )? nestedSelectClause )
					{
						// QueryLanguage.g:173:5: ^( STMT fromClause ( whereClause )? nestedSelectClause )
						{
						object root_1 = (object)adaptor.Nil();
						root_1 = (object)adaptor.BecomeRoot((object)adaptor.Create(STMT, "STMT"), root_1);

						adaptor.AddChild(root_1, stream_fromClause.NextTree());
						// QueryLanguage.g:173:23: ( whereClause )?
						if(stream_whereClause.HasNext) {
							adaptor.AddChild(root_1, stream_whereClause.NextTree());

						}
						stream_whereClause.Reset();
						adaptor.AddChild(root_1, stream_nestedSelectClause.NextTree());

						adaptor.AddChild(root_0, root_1);
						}

					}

					retval.Tree = root_0;}
					}
					break;
				case 2 :
					// QueryLanguage.g:174:4: LEFTROUNDBR nestedFromClause ( whereClause )? nestedSelectClause RIGHTROUNDBR
					{
					LEFTROUNDBR106 = (IToken)Match(input,LEFTROUNDBR,Follow._LEFTROUNDBR_in_nestedStatement965); if (state.failed) return retval; 
					if(state.backtracking == 0) stream_LEFTROUNDBR.Add(LEFTROUNDBR106);

					PushFollow(Follow._nestedFromClause_in_nestedStatement967);
					nestedFromClause108 = nestedFromClause();
					PopFollow();
					if(state.failed) return retval;
					if(state.backtracking == 0) stream_nestedFromClause.Add(nestedFromClause108.Tree);
					// QueryLanguage.g:174:32: ( whereClause )?
					int alt9 = 2;
					int LA9_0 = input.LA(1);

					if((LA9_0==WHERE)) {
						alt9 = 1;
					}
					switch (alt9) 
					{
					    case 1 :
					        // QueryLanguage.g:0:0: whereClause
					        {
					        PushFollow(Follow._whereClause_in_nestedStatement969);
					        whereClause110 = whereClause();
					        PopFollow();
					        if(state.failed) return retval;
					        if(state.backtracking == 0) stream_whereClause.Add(whereClause110.Tree);

					        }
					        break;

					}

					PushFollow(Follow._nestedSelectClause_in_nestedStatement972);
					nestedSelectClause111 = nestedSelectClause();
					PopFollow();
					if(state.failed) return retval;
					if(state.backtracking == 0) stream_nestedSelectClause.Add(nestedSelectClause111.Tree);

					RIGHTROUNDBR109 = (IToken)Match(input,RIGHTROUNDBR,Follow._RIGHTROUNDBR_in_nestedStatement974); if (state.failed) return retval; 
					if(state.backtracking == 0) stream_RIGHTROUNDBR.Add(RIGHTROUNDBR109);


					// AST REWRITE
					// elements:          whereClause, nestedSelectClause, nestedFromClause
					// rule labels:       retval
					if(state.backtracking == 0) {
					retval.Tree = root_0;
					RewriteRuleSubtreeStream stream_retval = new RewriteRuleSubtreeStream(adaptor, "rule retval", retval!=null ? retval.Tree : null);

					root_0 = (object)adaptor.Nil();
					// 175:2: -> ^( STMT nestedFromClause ( whereClause )? nestedSelectClause )
					{
						// QueryLanguage.g:175:5: ^( STMT nestedFromClause ( whereClause )? nestedSelectClause )
						{
						object root_1 = (object)adaptor.Nil();
						root_1 = (object)adaptor.BecomeRoot((object)adaptor.Create(STMT, "STMT"), root_1);

						adaptor.AddChild(root_1, stream_nestedFromClause.NextTree());
						// QueryLanguage.g:175:29: ( whereClause )?
						if(stream_whereClause.HasNext) {
							adaptor.AddChild(root_1, stream_whereClause.NextTree());

						}
						stream_whereClause.Reset();
						adaptor.AddChild(root_1, stream_nestedSelectClause.NextTree());

						adaptor.AddChild(root_0, root_1);
						}

					}

					retval.Tree = root_0;}
					}
					break;

				}
				retval.Stop = input.LT(-1);

				if(state.backtracking == 0)
				{	retval.Tree = (object)adaptor.RulePostProcessing(root_0);
					adaptor.SetTokenBoundaries(retval.Tree, (IToken) retval.Start, (IToken) retval.Stop);}
			}

			catch (Antlr.Runtime.RecognitionException ex) {
				throw new 
				AntlrSyntaxException(DaldaVia.Data.QueryLanguage.Properties.Resource.QueryLanguage_RecognitionException,ex,input.ToString(), ex.Line, ex.Index, 
				string.Format(DaldaVia.Data.QueryLanguage.Properties.Resource.QueryLanguage_RecognitionExceptionFriendly, ex.UnexpectedType != -1 ? tokenNames[ex.UnexpectedType] : "unknown", ex.Token.Type != -1 ? tokenNames[ex.Token.Type] : "unknown", ex.Line, ((Antlr.Runtime.CommonToken)ex.Token).StartIndex != -1 ? ((Antlr.Runtime.CommonToken)ex.Token).StartIndex.ToString() : "unknown", ((Antlr.Runtime.CommonToken)ex.Token).StopIndex != -1 ? ((Antlr.Runtime.CommonToken)ex.Token).StopIndex.ToString() : "unknown", ex.Token.Text), GetRuleInvocationStack(new System.Diagnostics.StackTrace(ex)), ex.Token.ToString());
				}
			finally {
				if(state.backtracking > 0) { Memoize(input, 2, nestedStatement_StartIndex); }
			}
			return retval;
		
		}
		// $ANTLR end "nestedStatement"
		#endregion


		#endregion StatementManagement
	}
}
