#pragma warning disable 168, 219
#pragma warning disable 162

using System;
using System.Globalization;
using System.Text;
using System.Diagnostics;
using Antlr.Runtime;

namespace DaldaVia.Data.QueryLanguage {
[System.CodeDom.Compiler.GeneratedCodeAttribute("ANTLR", "3.3.0.7239")]
[System.CLSCompliant(false)]
public class QueryLanguageLexer : Lexer {
    public const int EOF=-1;
    public const int AGGREGATIONFUNCTION=4;
    public const int AND=5;
    public const int ASC=6;
    public const int AVG=7;
    public const int BINARYOPERATOR=8;
    public const int BOOLEANLITERAL=9;
    public const int BY=10;
    public const int COMMENT=11;
    public const int COMPARISON=12;
    public const int CORRELATION=13;
    public const int COUNT=14;
    public const int COUNTDISTINCT=15;
    public const int DATELITERAL=16;
    public const int DATETIMELITERAL=17;
    public const int DATETIMENUM=18;
    public const int DEAD=19;
    public const int DESC=20;
    public const int DIFFERENT=21;
    public const int DIV=22;
    public const int DOT=23;
    public const int DOUBLEQUOTEDSTRING=24;
    public const int ENVIRONMENTACCESS=25;
    public const int EQUAL=26;
    public const int ESC_DOUBLEQUOTE=27;
    public const int ESC_SINGLEQUOTE=28;
    public const int FROM=29;
    public const int FUNCTION=30;
    public const int GREATERTHAN=31;
    public const int GTEQ=32;
    public const int GUIDLITERAL=33;
    public const int GUIDPART=34;
    public const int HASCHANGED=35;
    public const int HASH=36;
    public const int HEX_DIGIT=37;
    public const int IDENTIFIER=38;
    public const int IN=39;
    public const int INCLUDE=40;
    public const int INCLUDEALL=41;
    public const int INCLUDECONDITIONAL=42;
    public const int INLITERALLIST=43;
    public const int LEFTCURLYBR=44;
    public const int LEFTROUNDBR=45;
    public const int LESSTHAN=46;
    public const int LIKE=47;
    public const int LITERALBOOLEAN=48;
    public const int LITERALDATE=49;
    public const int LITERALDATETIME=50;
    public const int LITERALDIV=51;
    public const int LITERALGUID=52;
    public const int LITERALMINUS=53;
    public const int LITERALMOD=54;
    public const int LITERALMULT=55;
    public const int LITERALNULL=56;
    public const int LITERALNUMERIC=57;
    public const int LITERALORDERBY=58;
    public const int LITERALPLUS=59;
    public const int LITERALSTRING=60;
    public const int LITERALTIME=61;
    public const int LOGICALOPERATOR=62;
    public const int LTEQ=63;
    public const int MAX=64;
    public const int MEMBERACCESS=65;
    public const int MEMBERDECLARATOR=66;
    public const int MIN=67;
    public const int MINUS=68;
    public const int MOD=69;
    public const int MULT=70;
    public const int NEW=71;
    public const int NEWLINE=72;
    public const int NEWWITHLITERAL=73;
    public const int NOT=74;
    public const int NOTIN=75;
    public const int NOTLIKE=76;
    public const int NULL=77;
    public const int OR=78;
    public const int ORDER=79;
    public const int ORDERBY=80;
    public const int ORDERBYEXPRESSION=81;
    public const int ORDERBYLEXER=82;
    public const int PARAMETERACCESS=83;
    public const int PLAINDATELITERAL=84;
    public const int PLAINTIMELITERAL=85;
    public const int PLUS=86;
    public const int QUERYOPTION=87;
    public const int RIGHTCURLYBR=88;
    public const int RIGHTROUNDBR=89;
    public const int SELECT=90;
    public const int SELECTLIST=91;
    public const int SET=92;
    public const int SINGLEQUOTEDSTRING=93;
    public const int SKIP=94;
    public const int SOURCE=95;
    public const int STMT=96;
    public const int STRING=97;
    public const int STRINGLITERAL=98;
    public const int SUM=99;
    public const int TAKE=100;
    public const int TIMELITERAL=101;
    public const int Top=102;
    public const int UNSIGNED_FLOAT=103;
    public const int UNSIGNED_INT=104;
    public const int VERSIONINFOONLY=105;
    public const int WHERE=106;
    public const int WHITESPACE=107;
    public const int WITH=108;
    public const int YEARLITERAL=109;
    public const int T__110=110;
    public const int T__111=111;
    public const int T__112=112;

    public QueryLanguageLexer() 
    {
    }
    public QueryLanguageLexer(ICharStream input)
		: this(input, new RecognizerSharedState()) {
    }
    public QueryLanguageLexer(ICharStream input, RecognizerSharedState state)
		: base(input, state) {
    }
    
    override public string GrammarFileName
    {
    	get { return "QueryLanguage.g"; }
    }

    // $ANTLR start "AGGREGATIONFUNCTION"
    [GrammarRule("AGGREGATIONFUNCTION")]
    private void mAGGREGATIONFUNCTION()
    {
    	try
    	{
    	    int _type = AGGREGATIONFUNCTION;
    	    int _channel = DefaultTokenChannel;
    	    // QueryLanguage.g:119:24: ( 'AggregationFunctionLiteral' )
    	    // QueryLanguage.g:119:26: 'AggregationFunctionLiteral'
    	    {
    	    	Match("AggregationFunctionLiteral"); 



    	    }

    	    state.type = _type;
    	    state.channel = _channel;
        }
        finally 
    	{
        }
    }
    // $ANTLR end "AGGREGATIONFUNCTION"

    // $ANTLR start "AND"
    [GrammarRule("AND")]
    private void mAND()
    {
    	try
    	{
    	    int _type = AND;
    	    int _channel = DefaultTokenChannel;
    	    // QueryLanguage.g:121:4: ( 'And' )
    	    // QueryLanguage.g:121:6: 'And'
    	    {
    	    	Match("And"); 



    	    }

    	    state.type = _type;
    	    state.channel = _channel;
        }
        finally 
    	{
        }
    }
    // $ANTLR end "AND"

    // $ANTLR start "ASC"
    [GrammarRule("ASC")]
    private void mASC()
    {
    	try
    	{
    	    int _type = ASC;
    	    int _channel = DefaultTokenChannel;
    	    // QueryLanguage.g:122:5: ( 'Asc' )
    	    // QueryLanguage.g:122:8: 'Asc'
    	    {
    	    	Match("Asc"); 



    	    }

    	    state.type = _type;
    	    state.channel = _channel;
        }
        finally 
    	{
        }
    }
    // $ANTLR end "ASC"

    // $ANTLR start "AVG"
    [GrammarRule("AVG")]
    private void mAVG()
    {
    	try
    	{
    	    int _type = AVG;
    	    int _channel = DefaultTokenChannel;
    	    // QueryLanguage.g:123:5: ( 'Avg' )
    	    // QueryLanguage.g:123:9: 'Avg'
    	    {
    	    	Match("Avg"); 



    	    }

    	    state.type = _type;
    	    state.channel = _channel;
        }
        finally 
    	{
        }
    }
    // $ANTLR end "AVG"

    // $ANTLR start "BINARYOPERATOR"
    [GrammarRule("BINARYOPERATOR")]
    private void mBINARYOPERATOR()
    {
    	try
    	{
    	    int _type = BINARYOPERATOR;
    	    int _channel = DefaultTokenChannel;
    	    // QueryLanguage.g:125:16: ( 'BinaryOperator' )
    	    // QueryLanguage.g:125:19: 'BinaryOperator'
    	    {
    	    	Match("BinaryOperator"); 



    	    }

    	    state.type = _type;
    	    state.channel = _channel;
        }
        finally 
    	{
        }
    }
    // $ANTLR end "BINARYOPERATOR"

    // $ANTLR start "BY"
    [GrammarRule("BY")]
    private void mBY()
    {
    	try
    	{
    	    int _type = BY;
    	    int _channel = DefaultTokenChannel;
    	    // QueryLanguage.g:127:4: ( 'By' )
    	    // QueryLanguage.g:127:7: 'By'
    	    {
    	    	Match("By"); 



    	    }

    	    state.type = _type;
    	    state.channel = _channel;
        }
        finally 
    	{
        }
    }
    // $ANTLR end "BY"

    // $ANTLR start "COMPARISON"
    [GrammarRule("COMPARISON")]
    private void mCOMPARISON()
    {
    	try
    	{
    	    int _type = COMPARISON;
    	    int _channel = DefaultTokenChannel;
    	    // QueryLanguage.g:129:12: ( 'ComparisonOperator' )
    	    // QueryLanguage.g:129:14: 'ComparisonOperator'
    	    {
    	    	Match("ComparisonOperator"); 



    	    }

    	    state.type = _type;
    	    state.channel = _channel;
        }
        finally 
    	{
        }
    }
    // $ANTLR end "COMPARISON"

    // $ANTLR start "CORRELATION"
    [GrammarRule("CORRELATION")]
    private void mCORRELATION()
    {
    	try
    	{
    	    int _type = CORRELATION;
    	    int _channel = DefaultTokenChannel;
    	    // QueryLanguage.g:131:12: ( 'Correlation' )
    	    // QueryLanguage.g:131:16: 'Correlation'
    	    {
    	    	Match("Correlation"); 



    	    }

    	    state.type = _type;
    	    state.channel = _channel;
        }
        finally 
    	{
        }
    }
    // $ANTLR end "CORRELATION"

    // $ANTLR start "COUNT"
    [GrammarRule("COUNT")]
    private void mCOUNT()
    {
    	try
    	{
    	    int _type = COUNT;
    	    int _channel = DefaultTokenChannel;
    	    // QueryLanguage.g:133:7: ( 'Count' )
    	    // QueryLanguage.g:133:12: 'Count'
    	    {
    	    	Match("Count"); 



    	    }

    	    state.type = _type;
    	    state.channel = _channel;
        }
        finally 
    	{
        }
    }
    // $ANTLR end "COUNT"

    // $ANTLR start "COUNTDISTINCT"
    [GrammarRule("COUNTDISTINCT")]
    private void mCOUNTDISTINCT()
    {
    	try
    	{
    	    int _type = COUNTDISTINCT;
    	    int _channel = DefaultTokenChannel;
    	    // QueryLanguage.g:135:14: ( 'CountDistinct' )
    	    // QueryLanguage.g:135:17: 'CountDistinct'
    	    {
    	    	Match("CountDistinct"); 



    	    }

    	    state.type = _type;
    	    state.channel = _channel;
        }
        finally 
    	{
        }
    }
    // $ANTLR end "COUNTDISTINCT"

    // $ANTLR start "DEAD"
    [GrammarRule("DEAD")]
    private void mDEAD()
    {
    	try
    	{
    	    int _type = DEAD;
    	    int _channel = DefaultTokenChannel;
    	    // QueryLanguage.g:137:5: ( 'DeadOf' )
    	    // QueryLanguage.g:137:8: 'DeadOf'
    	    {
    	    	Match("DeadOf"); 



    	    }

    	    state.type = _type;
    	    state.channel = _channel;
        }
        finally 
    	{
        }
    }
    // $ANTLR end "DEAD"

    // $ANTLR start "DESC"
    [GrammarRule("DESC")]
    private void mDESC()
    {
    	try
    	{
    	    int _type = DESC;
    	    int _channel = DefaultTokenChannel;
    	    // QueryLanguage.g:139:6: ( 'Desc' )
    	    // QueryLanguage.g:139:9: 'Desc'
    	    {
    	    	Match("Desc"); 



    	    }

    	    state.type = _type;
    	    state.channel = _channel;
        }
        finally 
    	{
        }
    }
    // $ANTLR end "DESC"

    // $ANTLR start "DIFFERENT"
    [GrammarRule("DIFFERENT")]
    private void mDIFFERENT()
    {
    	try
    	{
    	    int _type = DIFFERENT;
    	    int _channel = DefaultTokenChannel;
    	    // QueryLanguage.g:141:10: ( '<>' )
    	    // QueryLanguage.g:141:12: '<>'
    	    {
    	    	Match("<>"); 



    	    }

    	    state.type = _type;
    	    state.channel = _channel;
        }
        finally 
    	{
        }
    }
    // $ANTLR end "DIFFERENT"

    // $ANTLR start "DIV"
    [GrammarRule("DIV")]
    private void mDIV()
    {
    	try
    	{
    	    int _type = DIV;
    	    int _channel = DefaultTokenChannel;
    	    // QueryLanguage.g:143:5: ( '/' )
    	    // QueryLanguage.g:143:9: '/'
    	    {
    	    	Match('/'); 

    	    }

    	    state.type = _type;
    	    state.channel = _channel;
        }
        finally 
    	{
        }
    }
    // $ANTLR end "DIV"

    // $ANTLR start "DOT"
    [GrammarRule("DOT")]
    private void mDOT()
    {
    	try
    	{
    	    int _type = DOT;
    	    int _channel = DefaultTokenChannel;
    	    // QueryLanguage.g:145:5: ( '.' )
    	    // QueryLanguage.g:145:8: '.'
    	    {
    	    	Match('.'); 

    	    }

    	    state.type = _type;
    	    state.channel = _channel;
        }
        finally 
    	{
        }
    }
    // $ANTLR end "DOT"

    // $ANTLR start "ENVIRONMENTACCESS"
    [GrammarRule("ENVIRONMENTACCESS")]
    private void mENVIRONMENTACCESS()
    {
    	try
    	{
    	    int _type = ENVIRONMENTACCESS;
    	    int _channel = DefaultTokenChannel;
    	    // QueryLanguage.g:147:18: ( 'Environment' )
    	    // QueryLanguage.g:147:21: 'Environment'
    	    {
    	    	Match("Environment"); 



    	    }

    	    state.type = _type;
    	    state.channel = _channel;
        }
        finally 
    	{
        }
    }
    // $ANTLR end "ENVIRONMENTACCESS"

    // $ANTLR start "EQUAL"
    [GrammarRule("EQUAL")]
    private void mEQUAL()
    {
    	try
    	{
    	    int _type = EQUAL;
    	    int _channel = DefaultTokenChannel;
    	    // QueryLanguage.g:149:7: ( '=' )
    	    // QueryLanguage.g:149:10: '='
    	    {
    	    	Match('='); 

    	    }

    	    state.type = _type;
    	    state.channel = _channel;
        }
        finally 
    	{
        }
    }
    // $ANTLR end "EQUAL"

    // $ANTLR start "FROM"
    [GrammarRule("FROM")]
    private void mFROM()
    {
    	try
    	{
    	    int _type = FROM;
    	    int _channel = DefaultTokenChannel;
    	    // QueryLanguage.g:150:6: ( 'From' )
    	    // QueryLanguage.g:150:8: 'From'
    	    {
    	    	Match("From"); 



    	    }

    	    state.type = _type;
    	    state.channel = _channel;
        }
        finally 
    	{
        }
    }
    // $ANTLR end "FROM"

    // $ANTLR start "FUNCTION"
    [GrammarRule("FUNCTION")]
    private void mFUNCTION()
    {
    	try
    	{
    	    int _type = FUNCTION;
    	    int _channel = DefaultTokenChannel;
    	    // QueryLanguage.g:152:9: ( 'FunctionLiteral' )
    	    // QueryLanguage.g:152:11: 'FunctionLiteral'
    	    {
    	    	Match("FunctionLiteral"); 



    	    }

    	    state.type = _type;
    	    state.channel = _channel;
        }
        finally 
    	{
        }
    }
    // $ANTLR end "FUNCTION"

    // $ANTLR start "GREATERTHAN"
    [GrammarRule("GREATERTHAN")]
    private void mGREATERTHAN()
    {
    	try
    	{
    	    int _type = GREATERTHAN;
    	    int _channel = DefaultTokenChannel;
    	    // QueryLanguage.g:154:12: ( '>' )
    	    // QueryLanguage.g:154:14: '>'
    	    {
    	    	Match('>'); 

    	    }

    	    state.type = _type;
    	    state.channel = _channel;
        }
        finally 
    	{
        }
    }
    // $ANTLR end "GREATERTHAN"

    // $ANTLR start "GTEQ"
    [GrammarRule("GTEQ")]
    private void mGTEQ()
    {
    	try
    	{
    	    int _type = GTEQ;
    	    int _channel = DefaultTokenChannel;
    	    // QueryLanguage.g:156:5: ( '>=' )
    	    // QueryLanguage.g:156:7: '>='
    	    {
    	    	Match(">="); 



    	    }

    	    state.type = _type;
    	    state.channel = _channel;
        }
        finally 
    	{
        }
    }
    // $ANTLR end "GTEQ"

    // $ANTLR start "HASCHANGED"
    [GrammarRule("HASCHANGED")]
    private void mHASCHANGED()
    {
    	try
    	{
    	    int _type = HASCHANGED;
    	    int _channel = DefaultTokenChannel;
    	    // QueryLanguage.g:158:11: ( 'HasChanged' )
    	    // QueryLanguage.g:158:14: 'HasChanged'
    	    {
    	    	Match("HasChanged"); 



    	    }

    	    state.type = _type;
    	    state.channel = _channel;
        }
        finally 
    	{
        }
    }
    // $ANTLR end "HASCHANGED"

    // $ANTLR start "HASH"
    [GrammarRule("HASH")]
    private void mHASH()
    {
    	try
    	{
    	    int _type = HASH;
    	    int _channel = DefaultTokenChannel;
    	    // QueryLanguage.g:160:5: ( '#' )
    	    // QueryLanguage.g:160:7: '#'
    	    {
    	    	Match('#'); 

    	    }

    	    state.type = _type;
    	    state.channel = _channel;
        }
        finally 
    	{
        }
    }
    // $ANTLR end "HASH"

    // $ANTLR start "IN"
    [GrammarRule("IN")]
    private void mIN()
    {
    	try
    	{
    	    int _type = IN;
    	    int _channel = DefaultTokenChannel;
    	    // QueryLanguage.g:162:3: ( 'In' )
    	    // QueryLanguage.g:162:5: 'In'
    	    {
    	    	Match("In"); 



    	    }

    	    state.type = _type;
    	    state.channel = _channel;
        }
        finally 
    	{
        }
    }
    // $ANTLR end "IN"

    // $ANTLR start "INCLUDE"
    [GrammarRule("INCLUDE")]
    private void mINCLUDE()
    {
    	try
    	{
    	    int _type = INCLUDE;
    	    int _channel = DefaultTokenChannel;
    	    // QueryLanguage.g:164:8: ( 'Include' )
    	    // QueryLanguage.g:164:11: 'Include'
    	    {
    	    	Match("Include"); 



    	    }

    	    state.type = _type;
    	    state.channel = _channel;
        }
        finally 
    	{
        }
    }
    // $ANTLR end "INCLUDE"

    // $ANTLR start "INCLUDEALL"
    [GrammarRule("INCLUDEALL")]
    private void mINCLUDEALL()
    {
    	try
    	{
    	    int _type = INCLUDEALL;
    	    int _channel = DefaultTokenChannel;
    	    // QueryLanguage.g:166:11: ( 'IncludeAll' )
    	    // QueryLanguage.g:166:13: 'IncludeAll'
    	    {
    	    	Match("IncludeAll"); 



    	    }

    	    state.type = _type;
    	    state.channel = _channel;
        }
        finally 
    	{
        }
    }
    // $ANTLR end "INCLUDEALL"

    // $ANTLR start "INCLUDECONDITIONAL"
    [GrammarRule("INCLUDECONDITIONAL")]
    private void mINCLUDECONDITIONAL()
    {
    	try
    	{
    	    int _type = INCLUDECONDITIONAL;
    	    int _channel = DefaultTokenChannel;
    	    // QueryLanguage.g:168:21: ( 'IncludeConditional' )
    	    // QueryLanguage.g:168:24: 'IncludeConditional'
    	    {
    	    	Match("IncludeConditional"); 



    	    }

    	    state.type = _type;
    	    state.channel = _channel;
        }
        finally 
    	{
        }
    }
    // $ANTLR end "INCLUDECONDITIONAL"

    // $ANTLR start "INLITERALLIST"
    [GrammarRule("INLITERALLIST")]
    private void mINLITERALLIST()
    {
    	try
    	{
    	    int _type = INLITERALLIST;
    	    int _channel = DefaultTokenChannel;
    	    // QueryLanguage.g:170:15: ( 'InLiteralList' )
    	    // QueryLanguage.g:170:17: 'InLiteralList'
    	    {
    	    	Match("InLiteralList"); 



    	    }

    	    state.type = _type;
    	    state.channel = _channel;
        }
        finally 
    	{
        }
    }
    // $ANTLR end "INLITERALLIST"

    // $ANTLR start "LEFTCURLYBR"
    [GrammarRule("LEFTCURLYBR")]
    private void mLEFTCURLYBR()
    {
    	try
    	{
    	    int _type = LEFTCURLYBR;
    	    int _channel = DefaultTokenChannel;
    	    // QueryLanguage.g:172:12: ( '{' )
    	    // QueryLanguage.g:172:14: '{'
    	    {
    	    	Match('{'); 

    	    }

    	    state.type = _type;
    	    state.channel = _channel;
        }
        finally 
    	{
        }
    }
    // $ANTLR end "LEFTCURLYBR"

    // $ANTLR start "LEFTROUNDBR"
    [GrammarRule("LEFTROUNDBR")]
    private void mLEFTROUNDBR()
    {
    	try
    	{
    	    int _type = LEFTROUNDBR;
    	    int _channel = DefaultTokenChannel;
    	    // QueryLanguage.g:174:12: ( '(' )
    	    // QueryLanguage.g:174:15: '('
    	    {
    	    	Match('('); 

    	    }

    	    state.type = _type;
    	    state.channel = _channel;
        }
        finally 
    	{
        }
    }
    // $ANTLR end "LEFTROUNDBR"

    // $ANTLR start "LESSTHAN"
    [GrammarRule("LESSTHAN")]
    private void mLESSTHAN()
    {
    	try
    	{
    	    int _type = LESSTHAN;
    	    int _channel = DefaultTokenChannel;
    	    // QueryLanguage.g:176:9: ( '<' )
    	    // QueryLanguage.g:176:12: '<'
    	    {
    	    	Match('<'); 

    	    }

    	    state.type = _type;
    	    state.channel = _channel;
        }
        finally 
    	{
        }
    }
    // $ANTLR end "LESSTHAN"

    // $ANTLR start "LIKE"
    [GrammarRule("LIKE")]
    private void mLIKE()
    {
    	try
    	{
    	    int _type = LIKE;
    	    int _channel = DefaultTokenChannel;
    	    // QueryLanguage.g:178:6: ( 'Like' )
    	    // QueryLanguage.g:178:8: 'Like'
    	    {
    	    	Match("Like"); 



    	    }

    	    state.type = _type;
    	    state.channel = _channel;
        }
        finally 
    	{
        }
    }
    // $ANTLR end "LIKE"

    // $ANTLR start "LITERALBOOLEAN"
    [GrammarRule("LITERALBOOLEAN")]
    private void mLITERALBOOLEAN()
    {
    	try
    	{
    	    int _type = LITERALBOOLEAN;
    	    int _channel = DefaultTokenChannel;
    	    // QueryLanguage.g:180:16: ( 'BooleanLiteral' )
    	    // QueryLanguage.g:180:18: 'BooleanLiteral'
    	    {
    	    	Match("BooleanLiteral"); 



    	    }

    	    state.type = _type;
    	    state.channel = _channel;
        }
        finally 
    	{
        }
    }
    // $ANTLR end "LITERALBOOLEAN"

    // $ANTLR start "LITERALDATE"
    [GrammarRule("LITERALDATE")]
    private void mLITERALDATE()
    {
    	try
    	{
    	    int _type = LITERALDATE;
    	    int _channel = DefaultTokenChannel;
    	    // QueryLanguage.g:182:12: ( 'DateLiteral' )
    	    // QueryLanguage.g:182:13: 'DateLiteral'
    	    {
    	    	Match("DateLiteral"); 



    	    }

    	    state.type = _type;
    	    state.channel = _channel;
        }
        finally 
    	{
        }
    }
    // $ANTLR end "LITERALDATE"

    // $ANTLR start "LITERALDATETIME"
    [GrammarRule("LITERALDATETIME")]
    private void mLITERALDATETIME()
    {
    	try
    	{
    	    int _type = LITERALDATETIME;
    	    int _channel = DefaultTokenChannel;
    	    // QueryLanguage.g:184:18: ( 'LiteralDateTime' )
    	    // QueryLanguage.g:184:20: 'LiteralDateTime'
    	    {
    	    	Match("LiteralDateTime"); 



    	    }

    	    state.type = _type;
    	    state.channel = _channel;
        }
        finally 
    	{
        }
    }
    // $ANTLR end "LITERALDATETIME"

    // $ANTLR start "LITERALDIV"
    [GrammarRule("LITERALDIV")]
    private void mLITERALDIV()
    {
    	try
    	{
    	    int _type = LITERALDIV;
    	    int _channel = DefaultTokenChannel;
    	    // QueryLanguage.g:186:12: ( 'DivLiteral' )
    	    // QueryLanguage.g:186:14: 'DivLiteral'
    	    {
    	    	Match("DivLiteral"); 



    	    }

    	    state.type = _type;
    	    state.channel = _channel;
        }
        finally 
    	{
        }
    }
    // $ANTLR end "LITERALDIV"

    // $ANTLR start "LITERALGUID"
    [GrammarRule("LITERALGUID")]
    private void mLITERALGUID()
    {
    	try
    	{
    	    int _type = LITERALGUID;
    	    int _channel = DefaultTokenChannel;
    	    // QueryLanguage.g:188:13: ( 'GuidLiteral' )
    	    // QueryLanguage.g:188:15: 'GuidLiteral'
    	    {
    	    	Match("GuidLiteral"); 



    	    }

    	    state.type = _type;
    	    state.channel = _channel;
        }
        finally 
    	{
        }
    }
    // $ANTLR end "LITERALGUID"

    // $ANTLR start "LITERALMINUS"
    [GrammarRule("LITERALMINUS")]
    private void mLITERALMINUS()
    {
    	try
    	{
    	    int _type = LITERALMINUS;
    	    int _channel = DefaultTokenChannel;
    	    // QueryLanguage.g:190:14: ( 'MinusLiteral' )
    	    // QueryLanguage.g:190:16: 'MinusLiteral'
    	    {
    	    	Match("MinusLiteral"); 



    	    }

    	    state.type = _type;
    	    state.channel = _channel;
        }
        finally 
    	{
        }
    }
    // $ANTLR end "LITERALMINUS"

    // $ANTLR start "LITERALMOD"
    [GrammarRule("LITERALMOD")]
    private void mLITERALMOD()
    {
    	try
    	{
    	    int _type = LITERALMOD;
    	    int _channel = DefaultTokenChannel;
    	    // QueryLanguage.g:192:12: ( 'ModLiteral' )
    	    // QueryLanguage.g:192:14: 'ModLiteral'
    	    {
    	    	Match("ModLiteral"); 



    	    }

    	    state.type = _type;
    	    state.channel = _channel;
        }
        finally 
    	{
        }
    }
    // $ANTLR end "LITERALMOD"

    // $ANTLR start "LITERALMULT"
    [GrammarRule("LITERALMULT")]
    private void mLITERALMULT()
    {
    	try
    	{
    	    int _type = LITERALMULT;
    	    int _channel = DefaultTokenChannel;
    	    // QueryLanguage.g:194:13: ( 'MultLiteral' )
    	    // QueryLanguage.g:194:15: 'MultLiteral'
    	    {
    	    	Match("MultLiteral"); 



    	    }

    	    state.type = _type;
    	    state.channel = _channel;
        }
        finally 
    	{
        }
    }
    // $ANTLR end "LITERALMULT"

    // $ANTLR start "LITERALNULL"
    [GrammarRule("LITERALNULL")]
    private void mLITERALNULL()
    {
    	try
    	{
    	    int _type = LITERALNULL;
    	    int _channel = DefaultTokenChannel;
    	    // QueryLanguage.g:196:12: ( 'NullLiteral' )
    	    // QueryLanguage.g:196:14: 'NullLiteral'
    	    {
    	    	Match("NullLiteral"); 



    	    }

    	    state.type = _type;
    	    state.channel = _channel;
        }
        finally 
    	{
        }
    }
    // $ANTLR end "LITERALNULL"

    // $ANTLR start "LITERALNUMERIC"
    [GrammarRule("LITERALNUMERIC")]
    private void mLITERALNUMERIC()
    {
    	try
    	{
    	    int _type = LITERALNUMERIC;
    	    int _channel = DefaultTokenChannel;
    	    // QueryLanguage.g:198:16: ( 'IntegerLiteral' )
    	    // QueryLanguage.g:198:18: 'IntegerLiteral'
    	    {
    	    	Match("IntegerLiteral"); 



    	    }

    	    state.type = _type;
    	    state.channel = _channel;
        }
        finally 
    	{
        }
    }
    // $ANTLR end "LITERALNUMERIC"

    // $ANTLR start "LITERALORDERBY"
    [GrammarRule("LITERALORDERBY")]
    private void mLITERALORDERBY()
    {
    	try
    	{
    	    int _type = LITERALORDERBY;
    	    int _channel = DefaultTokenChannel;
    	    // QueryLanguage.g:200:15: ( 'OrderByLiteral' )
    	    // QueryLanguage.g:200:18: 'OrderByLiteral'
    	    {
    	    	Match("OrderByLiteral"); 



    	    }

    	    state.type = _type;
    	    state.channel = _channel;
        }
        finally 
    	{
        }
    }
    // $ANTLR end "LITERALORDERBY"

    // $ANTLR start "LITERALPLUS"
    [GrammarRule("LITERALPLUS")]
    private void mLITERALPLUS()
    {
    	try
    	{
    	    int _type = LITERALPLUS;
    	    int _channel = DefaultTokenChannel;
    	    // QueryLanguage.g:202:13: ( 'PlusLiteral' )
    	    // QueryLanguage.g:202:15: 'PlusLiteral'
    	    {
    	    	Match("PlusLiteral"); 



    	    }

    	    state.type = _type;
    	    state.channel = _channel;
        }
        finally 
    	{
        }
    }
    // $ANTLR end "LITERALPLUS"

    // $ANTLR start "LITERALSTRING"
    [GrammarRule("LITERALSTRING")]
    private void mLITERALSTRING()
    {
    	try
    	{
    	    int _type = LITERALSTRING;
    	    int _channel = DefaultTokenChannel;
    	    // QueryLanguage.g:204:15: ( 'StringLiteral' )
    	    // QueryLanguage.g:204:17: 'StringLiteral'
    	    {
    	    	Match("StringLiteral"); 



    	    }

    	    state.type = _type;
    	    state.channel = _channel;
        }
        finally 
    	{
        }
    }
    // $ANTLR end "LITERALSTRING"

    // $ANTLR start "LITERALTIME"
    [GrammarRule("LITERALTIME")]
    private void mLITERALTIME()
    {
    	try
    	{
    	    int _type = LITERALTIME;
    	    int _channel = DefaultTokenChannel;
    	    // QueryLanguage.g:206:13: ( 'TimeLiteral' )
    	    // QueryLanguage.g:206:15: 'TimeLiteral'
    	    {
    	    	Match("TimeLiteral"); 



    	    }

    	    state.type = _type;
    	    state.channel = _channel;
        }
        finally 
    	{
        }
    }
    // $ANTLR end "LITERALTIME"

    // $ANTLR start "LOGICALOPERATOR"
    [GrammarRule("LOGICALOPERATOR")]
    private void mLOGICALOPERATOR()
    {
    	try
    	{
    	    int _type = LOGICALOPERATOR;
    	    int _channel = DefaultTokenChannel;
    	    // QueryLanguage.g:208:17: ( 'LogicalOperator' )
    	    // QueryLanguage.g:208:19: 'LogicalOperator'
    	    {
    	    	Match("LogicalOperator"); 



    	    }

    	    state.type = _type;
    	    state.channel = _channel;
        }
        finally 
    	{
        }
    }
    // $ANTLR end "LOGICALOPERATOR"

    // $ANTLR start "LTEQ"
    [GrammarRule("LTEQ")]
    private void mLTEQ()
    {
    	try
    	{
    	    int _type = LTEQ;
    	    int _channel = DefaultTokenChannel;
    	    // QueryLanguage.g:210:5: ( '<=' )
    	    // QueryLanguage.g:210:7: '<='
    	    {
    	    	Match("<="); 



    	    }

    	    state.type = _type;
    	    state.channel = _channel;
        }
        finally 
    	{
        }
    }
    // $ANTLR end "LTEQ"

    // $ANTLR start "MAX"
    [GrammarRule("MAX")]
    private void mMAX()
    {
    	try
    	{
    	    int _type = MAX;
    	    int _channel = DefaultTokenChannel;
    	    // QueryLanguage.g:212:5: ( 'Max' )
    	    // QueryLanguage.g:212:10: 'Max'
    	    {
    	    	Match("Max"); 



    	    }

    	    state.type = _type;
    	    state.channel = _channel;
        }
        finally 
    	{
        }
    }
    // $ANTLR end "MAX"

    // $ANTLR start "MEMBERACCESS"
    [GrammarRule("MEMBERACCESS")]
    private void mMEMBERACCESS()
    {
    	try
    	{
    	    int _type = MEMBERACCESS;
    	    int _channel = DefaultTokenChannel;
    	    // QueryLanguage.g:214:13: ( 'MemberAccess' )
    	    // QueryLanguage.g:214:16: 'MemberAccess'
    	    {
    	    	Match("MemberAccess"); 



    	    }

    	    state.type = _type;
    	    state.channel = _channel;
        }
        finally 
    	{
        }
    }
    // $ANTLR end "MEMBERACCESS"

    // $ANTLR start "MEMBERDECLARATOR"
    [GrammarRule("MEMBERDECLARATOR")]
    private void mMEMBERDECLARATOR()
    {
    	try
    	{
    	    int _type = MEMBERDECLARATOR;
    	    int _channel = DefaultTokenChannel;
    	    // QueryLanguage.g:216:17: ( 'MemberDeclarator' )
    	    // QueryLanguage.g:216:19: 'MemberDeclarator'
    	    {
    	    	Match("MemberDeclarator"); 



    	    }

    	    state.type = _type;
    	    state.channel = _channel;
        }
        finally 
    	{
        }
    }
    // $ANTLR end "MEMBERDECLARATOR"

    // $ANTLR start "MIN"
    [GrammarRule("MIN")]
    private void mMIN()
    {
    	try
    	{
    	    int _type = MIN;
    	    int _channel = DefaultTokenChannel;
    	    // QueryLanguage.g:218:5: ( 'Min' )
    	    // QueryLanguage.g:218:9: 'Min'
    	    {
    	    	Match("Min"); 



    	    }

    	    state.type = _type;
    	    state.channel = _channel;
        }
        finally 
    	{
        }
    }
    // $ANTLR end "MIN"

    // $ANTLR start "MINUS"
    [GrammarRule("MINUS")]
    private void mMINUS()
    {
    	try
    	{
    	    int _type = MINUS;
    	    int _channel = DefaultTokenChannel;
    	    // QueryLanguage.g:220:7: ( '-' )
    	    // QueryLanguage.g:220:10: '-'
    	    {
    	    	Match('-'); 

    	    }

    	    state.type = _type;
    	    state.channel = _channel;
        }
        finally 
    	{
        }
    }
    // $ANTLR end "MINUS"

    // $ANTLR start "MOD"
    [GrammarRule("MOD")]
    private void mMOD()
    {
    	try
    	{
    	    int _type = MOD;
    	    int _channel = DefaultTokenChannel;
    	    // QueryLanguage.g:222:4: ( '%' )
    	    // QueryLanguage.g:222:6: '%'
    	    {
    	    	Match('%'); 

    	    }

    	    state.type = _type;
    	    state.channel = _channel;
        }
        finally 
    	{
        }
    }
    // $ANTLR end "MOD"

    // $ANTLR start "MULT"
    [GrammarRule("MULT")]
    private void mMULT()
    {
    	try
    	{
    	    int _type = MULT;
    	    int _channel = DefaultTokenChannel;
    	    // QueryLanguage.g:224:6: ( '*' )
    	    // QueryLanguage.g:224:8: '*'
    	    {
    	    	Match('*'); 

    	    }

    	    state.type = _type;
    	    state.channel = _channel;
        }
        finally 
    	{
        }
    }
    // $ANTLR end "MULT"

    // $ANTLR start "NEW"
    [GrammarRule("NEW")]
    private void mNEW()
    {
    	try
    	{
    	    int _type = NEW;
    	    int _channel = DefaultTokenChannel;
    	    // QueryLanguage.g:226:4: ( 'New' )
    	    // QueryLanguage.g:226:6: 'New'
    	    {
    	    	Match("New"); 



    	    }

    	    state.type = _type;
    	    state.channel = _channel;
        }
        finally 
    	{
        }
    }
    // $ANTLR end "NEW"

    // $ANTLR start "NOT"
    [GrammarRule("NOT")]
    private void mNOT()
    {
    	try
    	{
    	    int _type = NOT;
    	    int _channel = DefaultTokenChannel;
    	    // QueryLanguage.g:228:4: ( 'Not' )
    	    // QueryLanguage.g:228:8: 'Not'
    	    {
    	    	Match("Not"); 



    	    }

    	    state.type = _type;
    	    state.channel = _channel;
        }
        finally 
    	{
        }
    }
    // $ANTLR end "NOT"

    // $ANTLR start "NOTIN"
    [GrammarRule("NOTIN")]
    private void mNOTIN()
    {
    	try
    	{
    	    int _type = NOTIN;
    	    int _channel = DefaultTokenChannel;
    	    // QueryLanguage.g:230:6: ( 'NotIn' )
    	    // QueryLanguage.g:230:9: 'NotIn'
    	    {
    	    	Match("NotIn"); 



    	    }

    	    state.type = _type;
    	    state.channel = _channel;
        }
        finally 
    	{
        }
    }
    // $ANTLR end "NOTIN"

    // $ANTLR start "NOTLIKE"
    [GrammarRule("NOTLIKE")]
    private void mNOTLIKE()
    {
    	try
    	{
    	    int _type = NOTLIKE;
    	    int _channel = DefaultTokenChannel;
    	    // QueryLanguage.g:232:8: ( 'NotLike' )
    	    // QueryLanguage.g:232:11: 'NotLike'
    	    {
    	    	Match("NotLike"); 



    	    }

    	    state.type = _type;
    	    state.channel = _channel;
        }
        finally 
    	{
        }
    }
    // $ANTLR end "NOTLIKE"

    // $ANTLR start "OR"
    [GrammarRule("OR")]
    private void mOR()
    {
    	try
    	{
    	    int _type = OR;
    	    int _channel = DefaultTokenChannel;
    	    // QueryLanguage.g:234:4: ( 'Or' )
    	    // QueryLanguage.g:234:6: 'Or'
    	    {
    	    	Match("Or"); 



    	    }

    	    state.type = _type;
    	    state.channel = _channel;
        }
        finally 
    	{
        }
    }
    // $ANTLR end "OR"

    // $ANTLR start "ORDER"
    [GrammarRule("ORDER")]
    private void mORDER()
    {
    	try
    	{
    	    int _type = ORDER;
    	    int _channel = DefaultTokenChannel;
    	    // QueryLanguage.g:236:6: ( 'Order' )
    	    // QueryLanguage.g:236:9: 'Order'
    	    {
    	    	Match("Order"); 



    	    }

    	    state.type = _type;
    	    state.channel = _channel;
        }
        finally 
    	{
        }
    }
    // $ANTLR end "ORDER"

    // $ANTLR start "ORDERBY"
    [GrammarRule("ORDERBY")]
    private void mORDERBY()
    {
    	try
    	{
    	    int _type = ORDERBY;
    	    int _channel = DefaultTokenChannel;
    	    // QueryLanguage.g:238:8: ( 'OrderByNode' )
    	    // QueryLanguage.g:238:11: 'OrderByNode'
    	    {
    	    	Match("OrderByNode"); 



    	    }

    	    state.type = _type;
    	    state.channel = _channel;
        }
        finally 
    	{
        }
    }
    // $ANTLR end "ORDERBY"

    // $ANTLR start "ORDERBYEXPRESSION"
    [GrammarRule("ORDERBYEXPRESSION")]
    private void mORDERBYEXPRESSION()
    {
    	try
    	{
    	    int _type = ORDERBYEXPRESSION;
    	    int _channel = DefaultTokenChannel;
    	    // QueryLanguage.g:240:18: ( 'OrderByExpression' )
    	    // QueryLanguage.g:240:20: 'OrderByExpression'
    	    {
    	    	Match("OrderByExpression"); 



    	    }

    	    state.type = _type;
    	    state.channel = _channel;
        }
        finally 
    	{
        }
    }
    // $ANTLR end "ORDERBYEXPRESSION"

    // $ANTLR start "PARAMETERACCESS"
    [GrammarRule("PARAMETERACCESS")]
    private void mPARAMETERACCESS()
    {
    	try
    	{
    	    int _type = PARAMETERACCESS;
    	    int _channel = DefaultTokenChannel;
    	    // QueryLanguage.g:242:16: ( 'ParameterAccess' )
    	    // QueryLanguage.g:242:19: 'ParameterAccess'
    	    {
    	    	Match("ParameterAccess"); 



    	    }

    	    state.type = _type;
    	    state.channel = _channel;
        }
        finally 
    	{
        }
    }
    // $ANTLR end "PARAMETERACCESS"

    // $ANTLR start "PLUS"
    [GrammarRule("PLUS")]
    private void mPLUS()
    {
    	try
    	{
    	    int _type = PLUS;
    	    int _channel = DefaultTokenChannel;
    	    // QueryLanguage.g:244:6: ( '+' )
    	    // QueryLanguage.g:244:8: '+'
    	    {
    	    	Match('+'); 

    	    }

    	    state.type = _type;
    	    state.channel = _channel;
        }
        finally 
    	{
        }
    }
    // $ANTLR end "PLUS"

    // $ANTLR start "QUERYOPTION"
    [GrammarRule("QUERYOPTION")]
    private void mQUERYOPTION()
    {
    	try
    	{
    	    int _type = QUERYOPTION;
    	    int _channel = DefaultTokenChannel;
    	    // QueryLanguage.g:246:12: ( 'QueryOption' )
    	    // QueryLanguage.g:246:14: 'QueryOption'
    	    {
    	    	Match("QueryOption"); 



    	    }

    	    state.type = _type;
    	    state.channel = _channel;
        }
        finally 
    	{
        }
    }
    // $ANTLR end "QUERYOPTION"

    // $ANTLR start "RIGHTCURLYBR"
    [GrammarRule("RIGHTCURLYBR")]
    private void mRIGHTCURLYBR()
    {
    	try
    	{
    	    int _type = RIGHTCURLYBR;
    	    int _channel = DefaultTokenChannel;
    	    // QueryLanguage.g:248:13: ( '}' )
    	    // QueryLanguage.g:248:15: '}'
    	    {
    	    	Match('}'); 

    	    }

    	    state.type = _type;
    	    state.channel = _channel;
        }
        finally 
    	{
        }
    }
    // $ANTLR end "RIGHTCURLYBR"

    // $ANTLR start "RIGHTROUNDBR"
    [GrammarRule("RIGHTROUNDBR")]
    private void mRIGHTROUNDBR()
    {
    	try
    	{
    	    int _type = RIGHTROUNDBR;
    	    int _channel = DefaultTokenChannel;
    	    // QueryLanguage.g:250:13: ( ')' )
    	    // QueryLanguage.g:250:15: ')'
    	    {
    	    	Match(')'); 

    	    }

    	    state.type = _type;
    	    state.channel = _channel;
        }
        finally 
    	{
        }
    }
    // $ANTLR end "RIGHTROUNDBR"

    // $ANTLR start "SELECT"
    [GrammarRule("SELECT")]
    private void mSELECT()
    {
    	try
    	{
    	    int _type = SELECT;
    	    int _channel = DefaultTokenChannel;
    	    // QueryLanguage.g:252:6: ( 'Select' )
    	    // QueryLanguage.g:252:8: 'Select'
    	    {
    	    	Match("Select"); 



    	    }

    	    state.type = _type;
    	    state.channel = _channel;
        }
        finally 
    	{
        }
    }
    // $ANTLR end "SELECT"

    // $ANTLR start "SELECTLIST"
    [GrammarRule("SELECTLIST")]
    private void mSELECTLIST()
    {
    	try
    	{
    	    int _type = SELECTLIST;
    	    int _channel = DefaultTokenChannel;
    	    // QueryLanguage.g:254:10: ( 'SelectList' )
    	    // QueryLanguage.g:254:12: 'SelectList'
    	    {
    	    	Match("SelectList"); 



    	    }

    	    state.type = _type;
    	    state.channel = _channel;
        }
        finally 
    	{
        }
    }
    // $ANTLR end "SELECTLIST"

    // $ANTLR start "SET"
    [GrammarRule("SET")]
    private void mSET()
    {
    	try
    	{
    	    int _type = SET;
    	    int _channel = DefaultTokenChannel;
    	    // QueryLanguage.g:256:4: ( 'Set' )
    	    // QueryLanguage.g:256:6: 'Set'
    	    {
    	    	Match("Set"); 



    	    }

    	    state.type = _type;
    	    state.channel = _channel;
        }
        finally 
    	{
        }
    }
    // $ANTLR end "SET"

    // $ANTLR start "SKIP"
    [GrammarRule("SKIP")]
    private void mSKIP()
    {
    	try
    	{
    	    int _type = SKIP;
    	    int _channel = DefaultTokenChannel;
    	    // QueryLanguage.g:258:5: ( 'Skip' )
    	    // QueryLanguage.g:258:9: 'Skip'
    	    {
    	    	Match("Skip"); 



    	    }

    	    state.type = _type;
    	    state.channel = _channel;
        }
        finally 
    	{
        }
    }
    // $ANTLR end "SKIP"

    // $ANTLR start "SOURCE"
    [GrammarRule("SOURCE")]
    private void mSOURCE()
    {
    	try
    	{
    	    int _type = SOURCE;
    	    int _channel = DefaultTokenChannel;
    	    // QueryLanguage.g:260:7: ( 'Source' )
    	    // QueryLanguage.g:260:11: 'Source'
    	    {
    	    	Match("Source"); 



    	    }

    	    state.type = _type;
    	    state.channel = _channel;
        }
        finally 
    	{
        }
    }
    // $ANTLR end "SOURCE"

    // $ANTLR start "STMT"
    [GrammarRule("STMT")]
    private void mSTMT()
    {
    	try
    	{
    	    int _type = STMT;
    	    int _channel = DefaultTokenChannel;
    	    // QueryLanguage.g:262:6: ( 'Statement' )
    	    // QueryLanguage.g:262:9: 'Statement'
    	    {
    	    	Match("Statement"); 



    	    }

    	    state.type = _type;
    	    state.channel = _channel;
        }
        finally 
    	{
        }
    }
    // $ANTLR end "STMT"

    // $ANTLR start "STRING"
    [GrammarRule("STRING")]
    private void mSTRING()
    {
    	try
    	{
    	    int _type = STRING;
    	    int _channel = DefaultTokenChannel;
    	    // QueryLanguage.g:264:7: ( 'string' )
    	    // QueryLanguage.g:264:9: 'string'
    	    {
    	    	Match("string"); 



    	    }

    	    state.type = _type;
    	    state.channel = _channel;
        }
        finally 
    	{
        }
    }
    // $ANTLR end "STRING"

    // $ANTLR start "SUM"
    [GrammarRule("SUM")]
    private void mSUM()
    {
    	try
    	{
    	    int _type = SUM;
    	    int _channel = DefaultTokenChannel;
    	    // QueryLanguage.g:266:5: ( 'Sum' )
    	    // QueryLanguage.g:266:9: 'Sum'
    	    {
    	    	Match("Sum"); 



    	    }

    	    state.type = _type;
    	    state.channel = _channel;
        }
        finally 
    	{
        }
    }
    // $ANTLR end "SUM"

    // $ANTLR start "TAKE"
    [GrammarRule("TAKE")]
    private void mTAKE()
    {
    	try
    	{
    	    int _type = TAKE;
    	    int _channel = DefaultTokenChannel;
    	    // QueryLanguage.g:268:6: ( 'Take' )
    	    // QueryLanguage.g:268:9: 'Take'
    	    {
    	    	Match("Take"); 



    	    }

    	    state.type = _type;
    	    state.channel = _channel;
        }
        finally 
    	{
        }
    }
    // $ANTLR end "TAKE"

    // $ANTLR start "Top"
    [GrammarRule("Top")]
    private void mTop()
    {
    	try
    	{
    	    int _type = Top;
    	    int _channel = DefaultTokenChannel;
    	    // QueryLanguage.g:270:4: ( 'Top' )
    	    // QueryLanguage.g:270:7: 'Top'
    	    {
    	    	Match("Top"); 



    	    }

    	    state.type = _type;
    	    state.channel = _channel;
        }
        finally 
    	{
        }
    }
    // $ANTLR end "Top"

    // $ANTLR start "VERSIONINFOONLY"
    [GrammarRule("VERSIONINFOONLY")]
    private void mVERSIONINFOONLY()
    {
    	try
    	{
    	    int _type = VERSIONINFOONLY;
    	    int _channel = DefaultTokenChannel;
    	    // QueryLanguage.g:272:17: ( 'VersionInfoOnly' )
    	    // QueryLanguage.g:272:20: 'VersionInfoOnly'
    	    {
    	    	Match("VersionInfoOnly"); 



    	    }

    	    state.type = _type;
    	    state.channel = _channel;
        }
        finally 
    	{
        }
    }
    // $ANTLR end "VERSIONINFOONLY"

    // $ANTLR start "WHERE"
    [GrammarRule("WHERE")]
    private void mWHERE()
    {
    	try
    	{
    	    int _type = WHERE;
    	    int _channel = DefaultTokenChannel;
    	    // QueryLanguage.g:274:6: ( 'Where' )
    	    // QueryLanguage.g:274:8: 'Where'
    	    {
    	    	Match("Where"); 



    	    }

    	    state.type = _type;
    	    state.channel = _channel;
        }
        finally 
    	{
        }
    }
    // $ANTLR end "WHERE"

    // $ANTLR start "WITH"
    [GrammarRule("WITH")]
    private void mWITH()
    {
    	try
    	{
    	    int _type = WITH;
    	    int _channel = DefaultTokenChannel;
    	    // QueryLanguage.g:276:5: ( 'With' )
    	    // QueryLanguage.g:276:8: 'With'
    	    {
    	    	Match("With"); 



    	    }

    	    state.type = _type;
    	    state.channel = _channel;
        }
        finally 
    	{
        }
    }
    // $ANTLR end "WITH"

    // $ANTLR start "T__110"
    [GrammarRule("T__110")]
    private void mT__110()
    {
    	try
    	{
    	    int _type = T__110;
    	    int _channel = DefaultTokenChannel;
    	    // QueryLanguage.g:280:8: ( ',' )
    	    // QueryLanguage.g:280:10: ','
    	    {
    	    	Match(','); 

    	    }

    	    state.type = _type;
    	    state.channel = _channel;
        }
        finally 
    	{
        }
    }
    // $ANTLR end "T__110"

    // $ANTLR start "T__111"
    [GrammarRule("T__111")]
    private void mT__111()
    {
    	try
    	{
    	    int _type = T__111;
    	    int _channel = DefaultTokenChannel;
    	    // QueryLanguage.g:281:8: ( ':' )
    	    // QueryLanguage.g:281:10: ':'
    	    {
    	    	Match(':'); 

    	    }

    	    state.type = _type;
    	    state.channel = _channel;
        }
        finally 
    	{
        }
    }
    // $ANTLR end "T__111"

    // $ANTLR start "T__112"
    [GrammarRule("T__112")]
    private void mT__112()
    {
    	try
    	{
    	    int _type = T__112;
    	    int _channel = DefaultTokenChannel;
    	    // QueryLanguage.g:282:8: ( '@' )
    	    // QueryLanguage.g:282:10: '@'
    	    {
    	    	Match('@'); 

    	    }

    	    state.type = _type;
    	    state.channel = _channel;
        }
        finally 
    	{
        }
    }
    // $ANTLR end "T__112"

    // $ANTLR start "ORDERBYLEXER"
    [GrammarRule("ORDERBYLEXER")]
    private void mORDERBYLEXER()
    {
    	try
    	{
    	    int _type = ORDERBYLEXER;
    	    int _channel = DefaultTokenChannel;
    	    // QueryLanguage.g:285:14: ( ORDER ( NEWLINE | WHITESPACE )+ BY )
    	    // QueryLanguage.g:285:16: ORDER ( NEWLINE | WHITESPACE )+ BY
    	    {
    	    	mORDER(); 
    	    	// QueryLanguage.g:285:25: ( NEWLINE | WHITESPACE )+
    	    	int cnt4 = 0;
    	    	do 
    	    	{
    	    	    int alt4 = 3;
    	    	    switch ( input.LA(1) ) 
    	    	    {
    	    	    case '\n':
    	    	    case '\r':
    	    	    	{
    	    	        alt4 = 1;
    	    	        }
    	    	        break;
    	    	    case '\t':
    	    	    case ' ':
    	    	    	{
    	    	        alt4 = 2;
    	    	        }
    	    	        break;
    	    	    
    	    	    }

    	    	    switch (alt4) 
    	    		{
    	    			case 1 :
    	    			    // QueryLanguage.g:285:26: NEWLINE
    	    			    {
    	    			    	mNEWLINE(); 

    	    			    }
    	    			    break;
    	    			case 2 :
    	    			    // QueryLanguage.g:285:36: WHITESPACE
    	    			    {
    	    			    	mWHITESPACE(); 

    	    			    }
    	    			    break;

    	    			default:
    	    			    if ( cnt4 >= 1 ) goto loop4;
    	    		            EarlyExitException eee4 =
    	    		                new EarlyExitException(1, input);
    	    		            throw eee4;
    	    	    }
    	    	    cnt4++;
    	    	} while (true);

    	    	loop4:
    	    		;	// Stops C# compiler whining that label 'loop4' has no statements

    	    	mBY(); 

    	    }

    	    state.type = _type;
    	    state.channel = _channel;
        }
        finally 
    	{
        }
    }
    // $ANTLR end "ORDERBYLEXER"

    // $ANTLR start "NEWWITHLITERAL"
    [GrammarRule("NEWWITHLITERAL")]
    private void mNEWWITHLITERAL()
    {
    	try
    	{
    	    int _type = NEWWITHLITERAL;
    	    int _channel = DefaultTokenChannel;
    	    CommonToken id = null;
    	    // QueryLanguage.g:378:6: ( NEW ( NEWLINE | WHITESPACE )+ id= IDENTIFIER ( NEWLINE | WHITESPACE )+ WITH ( NEWLINE | WHITESPACE )* LEFTCURLYBR | NEW ( NEWLINE | WHITESPACE )+ WITH ( NEWLINE | WHITESPACE )* LEFTCURLYBR )
    	    int alt11 = 2;
    	    alt11 = dfa7.Predict(input);
    	    switch (alt11) 
    	    {
    	        case 1 :
    	            // QueryLanguage.g:378:8: NEW ( NEWLINE | WHITESPACE )+ id= IDENTIFIER ( NEWLINE | WHITESPACE )+ WITH ( NEWLINE | WHITESPACE )* LEFTCURLYBR
    	            {
    	            	mNEW(); 
    	            	// QueryLanguage.g:378:14: ( NEWLINE | WHITESPACE )+
    	            	int cnt5 = 0;
    	            	do 
    	            	{
    	            	    int alt5 = 3;
    	            	    switch ( input.LA(1) ) 
    	            	    {
    	            	    case '\n':
    	            	    case '\r':
    	            	    	{
    	            	        alt5 = 1;
    	            	        }
    	            	        break;
    	            	    case '\t':
    	            	    case ' ':
    	            	    	{
    	            	        alt5 = 2;
    	            	        }
    	            	        break;
    	            	    
    	            	    }

    	            	    switch (alt5) 
    	            		{
    	            			case 1 :
    	            			    // QueryLanguage.g:378:15: NEWLINE
    	            			    {
    	            			    	mNEWLINE(); 

    	            			    }
    	            			    break;
    	            			case 2 :
    	            			    // QueryLanguage.g:378:25: WHITESPACE
    	            			    {
    	            			    	mWHITESPACE(); 

    	            			    }
    	            			    break;

    	            			default:
    	            			    if ( cnt5 >= 1 ) goto loop5;
    	            		            EarlyExitException eee5 =
    	            		                new EarlyExitException(2, input);
    	            		            throw eee5;
    	            	    }
    	            	    cnt5++;
    	            	} while (true);

    	            	loop5:
    	            		;	// Stops C# compiler whining that label 'loop5' has no statements

    	            	int id_StartIndex7 = CharIndex;
    	            	int id_StartLine7 = Line;
    	            	int id_StartCharPositionInLine7 = CharPositionInLine;
    	            	mIDENTIFIER(); 
    	            	id = new CommonToken(input, TokenTypes.Invalid, TokenChannels.Default, id_StartIndex7, CharIndex - 1);
    	            	id.Line = id_StartLine7;
    	            	id.CharPositionInLine = id_StartCharPositionInLine7;
    	            	// QueryLanguage.g:378:34: ( NEWLINE | WHITESPACE )+
    	            	int cnt6 = 0;
    	            	do 
    	            	{
    	            	    int alt6 = 3;
    	            	    switch ( input.LA(1) ) 
    	            	    {
    	            	    case '\n':
    	            	    case '\r':
    	            	    	{
    	            	        alt6 = 1;
    	            	        }
    	            	        break;
    	            	    case '\t':
    	            	    case ' ':
    	            	    	{
    	            	        alt6 = 2;
    	            	        }
    	            	        break;
    	            	    
    	            	    }

    	            	    switch (alt6) 
    	            		{
    	            			case 1 :
    	            			    // QueryLanguage.g:378:35: NEWLINE
    	            			    {
    	            			    	mNEWLINE(); 

    	            			    }
    	            			    break;
    	            			case 2 :
    	            			    // QueryLanguage.g:378:45: WHITESPACE
    	            			    {
    	            			    	mWHITESPACE(); 

    	            			    }
    	            			    break;

    	            			default:
    	            			    if ( cnt6 >= 1 ) goto loop6;
    	            		            EarlyExitException eee6 =
    	            		                new EarlyExitException(3, input);
    	            		            throw eee6;
    	            	    }
    	            	    cnt6++;
    	            	} while (true);

    	            	loop6:
    	            		;	// Stops C# compiler whining that label 'loop6' has no statements

    	            	mWITH(); 
    	            	// QueryLanguage.g:378:58: ( NEWLINE | WHITESPACE )*
    	            	do 
    	            	{
    	            	    int alt7 = 3;
    	            	    switch ( input.LA(1) ) 
    	            	    {
    	            	    case '\n':
    	            	    case '\r':
    	            	    	{
    	            	        alt7 = 1;
    	            	        }
    	            	        break;
    	            	    case '\t':
    	            	    case ' ':
    	            	    	{
    	            	        alt7 = 2;
    	            	        }
    	            	        break;
    	            	    
    	            	    }

    	            	    switch (alt7) 
    	            		{
    	            			case 1 :
    	            			    // QueryLanguage.g:378:59: NEWLINE
    	            			    {
    	            			    	mNEWLINE(); 

    	            			    }
    	            			    break;
    	            			case 2 :
    	            			    // QueryLanguage.g:378:69: WHITESPACE
    	            			    {
    	            			    	mWHITESPACE(); 

    	            			    }
    	            			    break;

    	            			default:
    	            			    goto loop7;
    	            	    }
    	            	} while (true);

    	            	loop7:
    	            		;	// Stops C# compiler whining that label 'loop7' has no statements

    	            	mLEFTCURLYBR(); 
    	            	 base.Text = id.Text; 

    	            }
    	            break;
    	        case 2 :
    	            // QueryLanguage.g:386:16: NEW ( NEWLINE | WHITESPACE )+ WITH ( NEWLINE | WHITESPACE )* LEFTCURLYBR
    	            {
    	            	mNEW(); 
    	            	// QueryLanguage.g:386:22: ( NEWLINE | WHITESPACE )+
    	            	int cnt8 = 0;
    	            	do 
    	            	{
    	            	    int alt8 = 3;
    	            	    switch ( input.LA(1) ) 
    	            	    {
    	            	    case '\n':
    	            	    case '\r':
    	            	    	{
    	            	        alt8 = 1;
    	            	        }
    	            	        break;
    	            	    case '\t':
    	            	    case ' ':
    	            	    	{
    	            	        alt8 = 2;
    	            	        }
    	            	        break;
    	            	    
    	            	    }

    	            	    switch (alt8) 
    	            		{
    	            			case 1 :
    	            			    // QueryLanguage.g:386:23: NEWLINE
    	            			    {
    	            			    	mNEWLINE(); 

    	            			    }
    	            			    break;
    	            			case 2 :
    	            			    // QueryLanguage.g:386:33: WHITESPACE
    	            			    {
    	            			    	mWHITESPACE(); 

    	            			    }
    	            			    break;

    	            			default:
    	            			    if ( cnt8 >= 1 ) goto loop8;
    	            		            EarlyExitException eee8 =
    	            		                new EarlyExitException(5, input);
    	            		            throw eee8;
    	            	    }
    	            	    cnt8++;
    	            	} while (true);

    	            	loop8:
    	            		;	// Stops C# compiler whining that label 'loop8' has no statements

    	            	mWITH(); 
    	            	// QueryLanguage.g:386:46: ( NEWLINE | WHITESPACE )*
    	            	do 
    	            	{
    	            	    int alt9 = 3;
    	            	    switch ( input.LA(1) ) 
    	            	    {
    	            	    case '\n':
    	            	    case '\r':
    	            	    	{
    	            	        alt9 = 1;
    	            	        }
    	            	        break;
    	            	    case '\t':
    	            	    case ' ':
    	            	    	{
    	            	        alt9 = 2;
    	            	        }
    	            	        break;
    	            	    
    	            	    }

    	            	    switch (alt9) 
    	            		{
    	            			case 1 :
    	            			    // QueryLanguage.g:386:47: NEWLINE
    	            			    {
    	            			    	mNEWLINE(); 

    	            			    }
    	            			    break;
    	            			case 2 :
    	            			    // QueryLanguage.g:386:57: WHITESPACE
    	            			    {
    	            			    	mWHITESPACE(); 

    	            			    }
    	            			    break;

    	            			default:
    	            			    goto loop9;
    	            	    }
    	            	} while (true);

    	            	loop9:
    	            		;	// Stops C# compiler whining that label 'loop9' has no statements

    	            	mLEFTCURLYBR(); 
    	            	 base.Text = "";

    	            }
    	            break;

    	    }
    	    state.type = _type;
    	    state.channel = _channel;
        }
        finally 
    	{
        }
    }
    // $ANTLR end "NEWWITHLITERAL"

    // $ANTLR start "BOOLEANLITERAL"
    [GrammarRule("BOOLEANLITERAL")]
    private void mBOOLEANLITERAL()
    {
    	try
    	{
    	    int _type = BOOLEANLITERAL;
    	    int _channel = DefaultTokenChannel;
    	    // QueryLanguage.g:391:7: ( 'True' | 'False' )
    	    int alt12 = 2;
    	    int LA12_0 = input.LA(1);

    	    if ( (LA12_0 == 'T') )
    	    {
    	        alt12 = 1;
    	    }
    	    else if ( (LA12_0 == 'F') )
    	    {
    	        alt12 = 2;
    	    }
    	    else 
    	    {
    	        NoViableAltException nvae_d12s0 =
    	            new NoViableAltException("", 8, 0, input);

    	        throw nvae_d12s0;
    	    }
    	    switch (alt12) 
    	    {
    	        case 1 :
    	            // QueryLanguage.g:391:9: 'True'
    	            {
    	            	Match("True"); 


    	            }
    	            break;
    	        case 2 :
    	            // QueryLanguage.g:392:5: 'False'
    	            {
    	            	Match("False"); 


    	            }
    	            break;

    	    }
    	    state.type = _type;
    	    state.channel = _channel;
        }
        finally 
    	{
        }
    }
    // $ANTLR end "BOOLEANLITERAL"

    // $ANTLR start "GUIDLITERAL"
    [GrammarRule("GUIDLITERAL")]
    private void mGUIDLITERAL()
    {
    	try
    	{
    	    int _type = GUIDLITERAL;
    	    int _channel = DefaultTokenChannel;
    	    CommonToken part1 = null;
    	    CommonToken part2 = null;
    	    CommonToken part3 = null;
    	    CommonToken part4 = null;
    	    CommonToken part5 = null;
    	    // QueryLanguage.g:395:11: ( LEFTCURLYBR part1= GUIDPART '-' part2= GUIDPART '-' part3= GUIDPART '-' part4= GUIDPART '-' part5= GUIDPART RIGHTCURLYBR )
    	    // QueryLanguage.g:395:13: LEFTCURLYBR part1= GUIDPART '-' part2= GUIDPART '-' part3= GUIDPART '-' part4= GUIDPART '-' part5= GUIDPART RIGHTCURLYBR
    	    {
    	    	mLEFTCURLYBR(); 
    	    	int part1_StartIndex27 = CharIndex;
    	    	int part1_StartLine27 = Line;
    	    	int part1_StartCharPositionInLine27 = CharPositionInLine;
    	    	mGUIDPART(); 
    	    	part1 = new CommonToken(input, TokenTypes.Invalid, TokenChannels.Default, part1_StartIndex27, CharIndex - 1);
    	    	part1.Line = part1_StartLine27;
    	    	part1.CharPositionInLine = part1_StartCharPositionInLine27;
    	    	Match('-'); 
    	    	int part2_StartIndex32 = CharIndex;
    	    	int part2_StartLine32 = Line;
    	    	int part2_StartCharPositionInLine32 = CharPositionInLine;
    	    	mGUIDPART(); 
    	    	part2 = new CommonToken(input, TokenTypes.Invalid, TokenChannels.Default, part2_StartIndex32, CharIndex - 1);
    	    	part2.Line = part2_StartLine32;
    	    	part2.CharPositionInLine = part2_StartCharPositionInLine32;
    	    	Match('-'); 
    	    	int part3_StartIndex37 = CharIndex;
    	    	int part3_StartLine37 = Line;
    	    	int part3_StartCharPositionInLine37 = CharPositionInLine;
    	    	mGUIDPART(); 
    	    	part3 = new CommonToken(input, TokenTypes.Invalid, TokenChannels.Default, part3_StartIndex37, CharIndex - 1);
    	    	part3.Line = part3_StartLine37;
    	    	part3.CharPositionInLine = part3_StartCharPositionInLine37;
    	    	Match('-'); 
    	    	int part4_StartIndex42 = CharIndex;
    	    	int part4_StartLine42 = Line;
    	    	int part4_StartCharPositionInLine42 = CharPositionInLine;
    	    	mGUIDPART(); 
    	    	part4 = new CommonToken(input, TokenTypes.Invalid, TokenChannels.Default, part4_StartIndex42, CharIndex - 1);
    	    	part4.Line = part4_StartLine42;
    	    	part4.CharPositionInLine = part4_StartCharPositionInLine42;
    	    	Match('-'); 
    	    	int part5_StartIndex47 = CharIndex;
    	    	int part5_StartLine47 = Line;
    	    	int part5_StartCharPositionInLine47 = CharPositionInLine;
    	    	mGUIDPART(); 
    	    	part5 = new CommonToken(input, TokenTypes.Invalid, TokenChannels.Default, part5_StartIndex47, CharIndex - 1);
    	    	part5.Line = part5_StartLine47;
    	    	part5.CharPositionInLine = part5_StartCharPositionInLine47;
    	    	mRIGHTCURLYBR(); 
    	    	 base.Text = part1.Text + "-" + part2.Text + "-" + part3.Text + "-" + part4.Text + "-" + part5.Text; 

    	    }

    	    state.type = _type;
    	    state.channel = _channel;
        }
        finally 
    	{
        }
    }
    // $ANTLR end "GUIDLITERAL"

    // $ANTLR start "STRINGLITERAL"
    [GrammarRule("STRINGLITERAL")]
    private void mSTRINGLITERAL()
    {
    	try
    	{
    	    int _type = STRINGLITERAL;
    	    int _channel = DefaultTokenChannel;
    	    // QueryLanguage.g:399:11: ( '\\\"' DOUBLEQUOTEDSTRING '\\\"' | '\\'' SINGLEQUOTEDSTRING '\\'' )
    	    int alt13 = 2;
    	    int LA13_0 = input.LA(1);

    	    if ( (LA13_0 == '\"') )
    	    {
    	        alt13 = 1;
    	    }
    	    else if ( (LA13_0 == '\'') )
    	    {
    	        alt13 = 2;
    	    }
    	    else 
    	    {
    	        NoViableAltException nvae_d13s0 =
    	            new NoViableAltException("", 9, 0, input);

    	        throw nvae_d13s0;
    	    }
    	    switch (alt13) 
    	    {
    	        case 1 :
    	            // QueryLanguage.g:399:13: '\\\"' DOUBLEQUOTEDSTRING '\\\"'
    	            {
    	            	Match('\"'); 
    	            	mDOUBLEQUOTEDSTRING(); 
    	            	Match('\"'); 
    	            	 base.Text = base.Text; 

    	            }
    	            break;
    	        case 2 :
    	            // QueryLanguage.g:409:16: '\\'' SINGLEQUOTEDSTRING '\\''
    	            {
    	            	Match('\''); 
    	            	mSINGLEQUOTEDSTRING(); 
    	            	Match('\''); 
    	            	 base.Text = base.Text; 

    	            }
    	            break;

    	    }
    	    state.type = _type;
    	    state.channel = _channel;
        }
        finally 
    	{
        }
    }
    // $ANTLR end "STRINGLITERAL"

    // $ANTLR start "HEX_DIGIT"
    [GrammarRule("HEX_DIGIT")]
    private void mHEX_DIGIT()
    {
    	try
    	{
    	    if ( (input.LA(1) >= '0' && input.LA(1) <= '9') || (input.LA(1) >= 'A' && input.LA(1) <= 'F') || (input.LA(1) >= 'a' && input.LA(1) <= 'f') ) 
    	    {
    	        input.Consume();
    	    }
    	    else 
    	    {
    	        MismatchedSetException mse = new MismatchedSetException(null,input);
    	        Recover(mse);
    	        throw mse;}


    	}
    	finally 
    	{
    	}
    }
    // $ANTLR end "HEX_DIGIT"

    // $ANTLR start "DOUBLEQUOTEDSTRING"
    [GrammarRule("DOUBLEQUOTEDSTRING")]
    private void mDOUBLEQUOTEDSTRING()
    {
    	try
    	{
    	    System.Text.StringBuilder sb = new System.Text.StringBuilder();
    	    int realChar = 0;
    	    CommonToken escChar = null;


    	    // QueryLanguage.g:543:8: ( ESC_DOUBLEQUOTE | realChar=~ ( '\\\"' | '\\\\' ) )*
    	    do 
    	    {
    	        int alt14 = 3;
    	        int LA14_0 = input.LA(1);

    	        if ( (LA14_0 == '\\') )
    	        {
    	            alt14 = 1;
    	        }
    	        else if ( ((LA14_0 >= 0 && LA14_0 <= '!') || (LA14_0 >= '#' && LA14_0 <= '[') || (LA14_0 >= ']' && LA14_0 <= 65535)) )
    	        {
    	            alt14 = 2;
    	        }


    	        switch (alt14) 
    	    	{
    	    		case 1 :
    	    		    // QueryLanguage.g:543:10: ESC_DOUBLEQUOTE
    	    		    {
    	    		    	int escChar_StartIndex165 = CharIndex;
    	    		    	int escChar_StartLine165 = Line;
    	    		    	int escChar_StartCharPositionInLine165 = CharPositionInLine;
    	    		    	mESC_DOUBLEQUOTE(); 
    	    		    	escChar = new CommonToken(input, TokenTypes.Invalid, TokenChannels.Default, escChar_StartIndex165, CharIndex - 1);
    	    		    	escChar.Line = escChar_StartLine165;
    	    		    	escChar.CharPositionInLine = escChar_StartCharPositionInLine165;
    	    		    	 sb.Append( base.Text ); 

    	    		    }
    	    		    break;
    	    		case 2 :
    	    		    // QueryLanguage.g:544:10: realChar=~ ( '\\\"' | '\\\\' )
    	    		    {
    	    		    	realChar = input.LA(1);
    	    		    	input.Consume();
    	    		    	 sb.Append(Convert.ToChar( realChar )); 

    	    		    }
    	    		    break;

    	    		default:
    	    		    goto loop14;
    	        }
    	    } while (true);

    	    loop14:
    	    		;	// Stops C# compiler whining that label 'loop14' has no statements

    	    	 base.Text = sb.ToString(); 

    	}
    	finally 
    	{
    	}
    }
    // $ANTLR end "DOUBLEQUOTEDSTRING"

    // $ANTLR start "ESC_DOUBLEQUOTE"
    [GrammarRule("ESC_DOUBLEQUOTE")]
    private void mESC_DOUBLEQUOTE()
    {
    	try
    	{
    	    CommonToken a=null;
    	    CommonToken b=null;
    	    CommonToken c=null;
    	    CommonToken d=null;

    	    // QueryLanguage.g:551:5: ( '\\\\' (n= 'n' | r= 'r' | t= 't' | b= 'b' | f= 'f' | q= '\\\"' | s= '\\'' | '/' | '\\\\' | ( 'u' )+ a= HEX_DIGIT b= HEX_DIGIT c= HEX_DIGIT d= HEX_DIGIT ) )
    	    // QueryLanguage.g:551:9: '\\\\' (n= 'n' | r= 'r' | t= 't' | b= 'b' | f= 'f' | q= '\\\"' | s= '\\'' | '/' | '\\\\' | ( 'u' )+ a= HEX_DIGIT b= HEX_DIGIT c= HEX_DIGIT d= HEX_DIGIT )
    	    {
    	    	Match('\\'); 
    	    	// QueryLanguage.g:552:8: (n= 'n' | r= 'r' | t= 't' | b= 'b' | f= 'f' | q= '\\\"' | s= '\\'' | '/' | '\\\\' | ( 'u' )+ a= HEX_DIGIT b= HEX_DIGIT c= HEX_DIGIT d= HEX_DIGIT )
    	    	int alt16 = 10;
    	    	switch ( input.LA(1) ) 
    	    	{
    	    	case 'n':
    	    		{
    	    	    alt16 = 1;
    	    	    }
    	    	    break;
    	    	case 'r':
    	    		{
    	    	    alt16 = 2;
    	    	    }
    	    	    break;
    	    	case 't':
    	    		{
    	    	    alt16 = 3;
    	    	    }
    	    	    break;
    	    	case 'b':
    	    		{
    	    	    alt16 = 4;
    	    	    }
    	    	    break;
    	    	case 'f':
    	    		{
    	    	    alt16 = 5;
    	    	    }
    	    	    break;
    	    	case '\"':
    	    		{
    	    	    alt16 = 6;
    	    	    }
    	    	    break;
    	    	case '\'':
    	    		{
    	    	    alt16 = 7;
    	    	    }
    	    	    break;
    	    	case '/':
    	    		{
    	    	    alt16 = 8;
    	    	    }
    	    	    break;
    	    	case '\\':
    	    		{
    	    	    alt16 = 9;
    	    	    }
    	    	    break;
    	    	case 'u':
    	    		{
    	    	    alt16 = 10;
    	    	    }
    	    	    break;
    	    		default:
    	    		    NoViableAltException nvae_d16s0 =
    	    		        new NoViableAltException("", 12, 0, input);

    	    		    throw nvae_d16s0;
    	    	}

    	    	switch (alt16) 
    	    	{
    	    	    case 1 :
    	    	        // QueryLanguage.g:552:10: n= 'n'
    	    	        {
    	    	        	int n = input.LA(1);
    	    	        	input.Consume();
    	    	        	 base.Text = "\n"; 

    	    	        }
    	    	        break;
    	    	    case 2 :
    	    	        // QueryLanguage.g:553:10: r= 'r'
    	    	        {
    	    	        	int r = input.LA(1);
    	    	        	input.Consume();
    	    	        	 base.Text = "\r"; 

    	    	        }
    	    	        break;
    	    	    case 3 :
    	    	        // QueryLanguage.g:555:10: t= 't'
    	    	        {
    	    	        	int t = input.LA(1);
    	    	        	input.Consume();
    	    	        	 base.Text = "\t"; 

    	    	        }
    	    	        break;
    	    	    case 4 :
    	    	        // QueryLanguage.g:557:10: b= 'b'
    	    	        {
    	    	        	Match('b'); 
    	    	        	 base.Text = "\b"; 

    	    	        }
    	    	        break;
    	    	    case 5 :
    	    	        // QueryLanguage.g:558:10: f= 'f'
    	    	        {
    	    	        	int f = input.LA(1);
    	    	        	input.Consume();
    	    	        	 base.Text = "\f"; 

    	    	        }
    	    	        break;
    	    	    case 6 :
    	    	        // QueryLanguage.g:560:7: q= '\\\"'
    	    	        {
    	    	        	int q = input.LA(1);
    	    	        	input.Consume();
    	    	        	 base.Text = "\""; 

    	    	        }
    	    	        break;
    	    	    case 7 :
    	    	        // QueryLanguage.g:562:7: s= '\\''
    	    	        {
    	    	        	int s = input.LA(1);
    	    	        	input.Consume();
    	    	        	 base.Text = "'"; 

    	    	        }
    	    	        break;
    	    	    case 8 :
    	    	        // QueryLanguage.g:563:7: '/'
    	    	        {
    	    	        	Match('/'); 
    	    	        	 base.Text = "/"; 

    	    	        }
    	    	        break;
    	    	    case 9 :
    	    	        // QueryLanguage.g:564:7: '\\\\'
    	    	        {
    	    	        	Match('\\'); 
    	    	        	 base.Text = "\\"; 

    	    	        }
    	    	        break;
    	    	    case 10 :
    	    	        // QueryLanguage.g:565:9: ( 'u' )+ a= HEX_DIGIT b= HEX_DIGIT c= HEX_DIGIT d= HEX_DIGIT
    	    	        {
    	    	        	// QueryLanguage.g:565:9: ( 'u' )+
    	    	        	int cnt15 = 0;
    	    	        	do 
    	    	        	{
    	    	        	    int alt15 = 2;
    	    	        	    int LA15_0 = input.LA(1);

    	    	        	    if ( (LA15_0 == 'u') )
    	    	        	    {
    	    	        	        alt15 = 1;
    	    	        	    }


    	    	        	    switch (alt15) 
    	    	        		{
    	    	        			case 1 :
    	    	        			    // QueryLanguage.g:565:9: 'u'
    	    	        			    {
    	    	        			    	Match('u'); 

    	    	        			    }
    	    	        			    break;

    	    	        			default:
    	    	        			    if ( cnt15 >= 1 ) goto loop15;
    	    	        		            EarlyExitException eee15 =
    	    	        		                new EarlyExitException(11, input);
    	    	        		            throw eee15;
    	    	        	    }
    	    	        	    cnt15++;
    	    	        	} while (true);

    	    	        	loop15:
    	    	        		;	// Stops C# compiler whining that label 'loop15' has no statements

    	    	        	int a_StartIndex209 = CharIndex;
    	    	        	int a_StartLine209 = Line;
    	    	        	int a_StartCharPositionInLine209 = CharPositionInLine;
    	    	        	mHEX_DIGIT(); 
    	    	        	a = new CommonToken(input, TokenTypes.Invalid, TokenChannels.Default, a_StartIndex209, CharIndex - 1);
    	    	        	a.Line = a_StartLine209;
    	    	        	a.CharPositionInLine = a_StartCharPositionInLine209;
    	    	        	int b_StartIndex213 = CharIndex;
    	    	        	int b_StartLine213 = Line;
    	    	        	int b_StartCharPositionInLine213 = CharPositionInLine;
    	    	        	mHEX_DIGIT(); 
    	    	        	b = new CommonToken(input, TokenTypes.Invalid, TokenChannels.Default, b_StartIndex213, CharIndex - 1);
    	    	        	b.Line = b_StartLine213;
    	    	        	b.CharPositionInLine = b_StartCharPositionInLine213;
    	    	        	int c_StartIndex217 = CharIndex;
    	    	        	int c_StartLine217 = Line;
    	    	        	int c_StartCharPositionInLine217 = CharPositionInLine;
    	    	        	mHEX_DIGIT(); 
    	    	        	c = new CommonToken(input, TokenTypes.Invalid, TokenChannels.Default, c_StartIndex217, CharIndex - 1);
    	    	        	c.Line = c_StartLine217;
    	    	        	c.CharPositionInLine = c_StartCharPositionInLine217;
    	    	        	int d_StartIndex221 = CharIndex;
    	    	        	int d_StartLine221 = Line;
    	    	        	int d_StartCharPositionInLine221 = CharPositionInLine;
    	    	        	mHEX_DIGIT(); 
    	    	        	d = new CommonToken(input, TokenTypes.Invalid, TokenChannels.Default, d_StartIndex221, CharIndex - 1);
    	    	        	d.Line = d_StartLine221;
    	    	        	d.CharPositionInLine = d_StartCharPositionInLine221;
    	    	        	base.Text = Char.ToString( (char)int.Parse(a.Text + b.Text + c.Text + d.Text, NumberStyles.HexNumber) );

    	    	        }
    	    	        break;

    	    	}


    	    }

    	}
    	finally 
    	{
    	}
    }
    // $ANTLR end "ESC_DOUBLEQUOTE"

    // $ANTLR start "SINGLEQUOTEDSTRING"
    [GrammarRule("SINGLEQUOTEDSTRING")]
    private void mSINGLEQUOTEDSTRING()
    {
    	try
    	{
    	    System.Text.StringBuilder sb = new System.Text.StringBuilder();
    	    int realChar = 0;
    	    CommonToken escChar = null;


    	    // QueryLanguage.g:789:8: ( ESC_SINGLEQUOTE | realChar=~ ( '\\'' | '\\\\' ) )*
    	    do 
    	    {
    	        int alt17 = 3;
    	        int LA17_0 = input.LA(1);

    	        if ( (LA17_0 == '\\') )
    	        {
    	            alt17 = 1;
    	        }
    	        else if ( ((LA17_0 >= 0 && LA17_0 <= '&') || (LA17_0 >= '(' && LA17_0 <= '[') || (LA17_0 >= ']' && LA17_0 <= 65535)) )
    	        {
    	            alt17 = 2;
    	        }


    	        switch (alt17) 
    	    	{
    	    		case 1 :
    	    		    // QueryLanguage.g:789:10: ESC_SINGLEQUOTE
    	    		    {
    	    		    	int escChar_StartIndex255 = CharIndex;
    	    		    	int escChar_StartLine255 = Line;
    	    		    	int escChar_StartCharPositionInLine255 = CharPositionInLine;
    	    		    	mESC_SINGLEQUOTE(); 
    	    		    	escChar = new CommonToken(input, TokenTypes.Invalid, TokenChannels.Default, escChar_StartIndex255, CharIndex - 1);
    	    		    	escChar.Line = escChar_StartLine255;
    	    		    	escChar.CharPositionInLine = escChar_StartCharPositionInLine255;
    	    		    	 sb.Append( base.Text ); 

    	    		    }
    	    		    break;
    	    		case 2 :
    	    		    // QueryLanguage.g:790:10: realChar=~ ( '\\'' | '\\\\' )
    	    		    {
    	    		    	realChar = input.LA(1);
    	    		    	input.Consume();
    	    		    	 sb.Append(Convert.ToChar( realChar )); 

    	    		    }
    	    		    break;

    	    		default:
    	    		    goto loop17;
    	        }
    	    } while (true);

    	    loop17:
    	    		;	// Stops C# compiler whining that label 'loop17' has no statements

    	    	 base.Text = sb.ToString(); 

    	}
    	finally 
    	{
    	}
    }
    // $ANTLR end "SINGLEQUOTEDSTRING"

    // $ANTLR start "ESC_SINGLEQUOTE"
    [GrammarRule("ESC_SINGLEQUOTE")]
    private void mESC_SINGLEQUOTE()
    {
    	try
    	{
    	    CommonToken a=null;
    	    CommonToken b=null;
    	    CommonToken c=null;
    	    CommonToken d=null;

    	    // QueryLanguage.g:797:5: ( '\\\\' (n= 'n' | r= 'r' | t= 't' | b= 'b' | f= 'f' | q= '\\'' | s= '\\\"' | '/' | '\\\\' | ( 'u' )+ a= HEX_DIGIT b= HEX_DIGIT c= HEX_DIGIT d= HEX_DIGIT ) )
    	    // QueryLanguage.g:797:9: '\\\\' (n= 'n' | r= 'r' | t= 't' | b= 'b' | f= 'f' | q= '\\'' | s= '\\\"' | '/' | '\\\\' | ( 'u' )+ a= HEX_DIGIT b= HEX_DIGIT c= HEX_DIGIT d= HEX_DIGIT )
    	    {
    	    	Match('\\'); 
    	    	// QueryLanguage.g:798:8: (n= 'n' | r= 'r' | t= 't' | b= 'b' | f= 'f' | q= '\\'' | s= '\\\"' | '/' | '\\\\' | ( 'u' )+ a= HEX_DIGIT b= HEX_DIGIT c= HEX_DIGIT d= HEX_DIGIT )
    	    	int alt19 = 10;
    	    	switch ( input.LA(1) ) 
    	    	{
    	    	case 'n':
    	    		{
    	    	    alt19 = 1;
    	    	    }
    	    	    break;
    	    	case 'r':
    	    		{
    	    	    alt19 = 2;
    	    	    }
    	    	    break;
    	    	case 't':
    	    		{
    	    	    alt19 = 3;
    	    	    }
    	    	    break;
    	    	case 'b':
    	    		{
    	    	    alt19 = 4;
    	    	    }
    	    	    break;
    	    	case 'f':
    	    		{
    	    	    alt19 = 5;
    	    	    }
    	    	    break;
    	    	case '\'':
    	    		{
    	    	    alt19 = 6;
    	    	    }
    	    	    break;
    	    	case '\"':
    	    		{
    	    	    alt19 = 7;
    	    	    }
    	    	    break;
    	    	case '/':
    	    		{
    	    	    alt19 = 8;
    	    	    }
    	    	    break;
    	    	case '\\':
    	    		{
    	    	    alt19 = 9;
    	    	    }
    	    	    break;
    	    	case 'u':
    	    		{
    	    	    alt19 = 10;
    	    	    }
    	    	    break;
    	    		default:
    	    		    NoViableAltException nvae_d19s0 =
    	    		        new NoViableAltException("", 15, 0, input);

    	    		    throw nvae_d19s0;
    	    	}

    	    	switch (alt19) 
    	    	{
    	    	    case 1 :
    	    	        // QueryLanguage.g:798:10: n= 'n'
    	    	        {
    	    	        	int n = input.LA(1);
    	    	        	input.Consume();
    	    	        	 base.Text = "\n"; 

    	    	        }
    	    	        break;
    	    	    case 2 :
    	    	        // QueryLanguage.g:799:10: r= 'r'
    	    	        {
    	    	        	int r = input.LA(1);
    	    	        	input.Consume();
    	    	        	 base.Text = "\r"; 

    	    	        }
    	    	        break;
    	    	    case 3 :
    	    	        // QueryLanguage.g:801:10: t= 't'
    	    	        {
    	    	        	int t = input.LA(1);
    	    	        	input.Consume();
    	    	        	 base.Text = "\t"; 

    	    	        }
    	    	        break;
    	    	    case 4 :
    	    	        // QueryLanguage.g:803:10: b= 'b'
    	    	        {
    	    	        	Match('b'); 
    	    	        	 base.Text = "\b"; 

    	    	        }
    	    	        break;
    	    	    case 5 :
    	    	        // QueryLanguage.g:804:10: f= 'f'
    	    	        {
    	    	        	int f = input.LA(1);
    	    	        	input.Consume();
    	    	        	 base.Text = "\f"; 

    	    	        }
    	    	        break;
    	    	    case 6 :
    	    	        // QueryLanguage.g:806:7: q= '\\''
    	    	        {
    	    	        	int q = input.LA(1);
    	    	        	input.Consume();
    	    	        	 base.Text = "'"; 

    	    	        }
    	    	        break;
    	    	    case 7 :
    	    	        // QueryLanguage.g:808:7: s= '\\\"'
    	    	        {
    	    	        	int s = input.LA(1);
    	    	        	input.Consume();
    	    	        	 base.Text = "\""; 

    	    	        }
    	    	        break;
    	    	    case 8 :
    	    	        // QueryLanguage.g:809:7: '/'
    	    	        {
    	    	        	Match('/'); 
    	    	        	 base.Text = "/"; 

    	    	        }
    	    	        break;
    	    	    case 9 :
    	    	        // QueryLanguage.g:810:7: '\\\\'
    	    	        {
    	    	        	Match('\\'); 
    	    	        	 base.Text = "\\"; 

    	    	        }
    	    	        break;
    	    	    case 10 :
    	    	        // QueryLanguage.g:811:9: ( 'u' )+ a= HEX_DIGIT b= HEX_DIGIT c= HEX_DIGIT d= HEX_DIGIT
    	    	        {
    	    	        	// QueryLanguage.g:811:9: ( 'u' )+
    	    	        	int cnt18 = 0;
    	    	        	do 
    	    	        	{
    	    	        	    int alt18 = 2;
    	    	        	    int LA18_0 = input.LA(1);

    	    	        	    if ( (LA18_0 == 'u') )
    	    	        	    {
    	    	        	        alt18 = 1;
    	    	        	    }


    	    	        	    switch (alt18) 
    	    	        		{
    	    	        			case 1 :
    	    	        			    // QueryLanguage.g:811:9: 'u'
    	    	        			    {
    	    	        			    	Match('u'); 

    	    	        			    }
    	    	        			    break;

    	    	        			default:
    	    	        			    if ( cnt18 >= 1 ) goto loop18;
    	    	        		            EarlyExitException eee18 =
    	    	        		                new EarlyExitException(14, input);
    	    	        		            throw eee18;
    	    	        	    }
    	    	        	    cnt18++;
    	    	        	} while (true);

    	    	        	loop18:
    	    	        		;	// Stops C# compiler whining that label 'loop18' has no statements

    	    	        	int a_StartIndex299 = CharIndex;
    	    	        	int a_StartLine299 = Line;
    	    	        	int a_StartCharPositionInLine299 = CharPositionInLine;
    	    	        	mHEX_DIGIT(); 
    	    	        	a = new CommonToken(input, TokenTypes.Invalid, TokenChannels.Default, a_StartIndex299, CharIndex - 1);
    	    	        	a.Line = a_StartLine299;
    	    	        	a.CharPositionInLine = a_StartCharPositionInLine299;
    	    	        	int b_StartIndex303 = CharIndex;
    	    	        	int b_StartLine303 = Line;
    	    	        	int b_StartCharPositionInLine303 = CharPositionInLine;
    	    	        	mHEX_DIGIT(); 
    	    	        	b = new CommonToken(input, TokenTypes.Invalid, TokenChannels.Default, b_StartIndex303, CharIndex - 1);
    	    	        	b.Line = b_StartLine303;
    	    	        	b.CharPositionInLine = b_StartCharPositionInLine303;
    	    	        	int c_StartIndex307 = CharIndex;
    	    	        	int c_StartLine307 = Line;
    	    	        	int c_StartCharPositionInLine307 = CharPositionInLine;
    	    	        	mHEX_DIGIT(); 
    	    	        	c = new CommonToken(input, TokenTypes.Invalid, TokenChannels.Default, c_StartIndex307, CharIndex - 1);
    	    	        	c.Line = c_StartLine307;
    	    	        	c.CharPositionInLine = c_StartCharPositionInLine307;
    	    	        	int d_StartIndex311 = CharIndex;
    	    	        	int d_StartLine311 = Line;
    	    	        	int d_StartCharPositionInLine311 = CharPositionInLine;
    	    	        	mHEX_DIGIT(); 
    	    	        	d = new CommonToken(input, TokenTypes.Invalid, TokenChannels.Default, d_StartIndex311, CharIndex - 1);
    	    	        	d.Line = d_StartLine311;
    	    	        	d.CharPositionInLine = d_StartCharPositionInLine311;
    	    	        	base.Text = Char.ToString( (char)int.Parse(a.Text + b.Text + c.Text + d.Text, NumberStyles.HexNumber) );

    	    	        }
    	    	        break;

    	    	}


    	    }

    	}
    	finally 
    	{
    	}
    }
    // $ANTLR end "ESC_SINGLEQUOTE"

    // $ANTLR start "GUIDPART"
    [GrammarRule("GUIDPART")]
    private void mGUIDPART()
    {
    	try
    	{
    	    // QueryLanguage.g:953:16: ( HEX_DIGIT )*
    	    {
    	    	do 
    	    	{
    	    	    int alt20 = 2;
    	    	    int LA20_0 = input.LA(1);

    	    	    if ( ((LA20_0 >= '0' && LA20_0 <= '9') || (LA20_0 >= 'A' && LA20_0 <= 'F') || (LA20_0 >= 'a' && LA20_0 <= 'f')) )
    	    	    {
    	    	        alt20 = 1;
    	    	    }


    	    	    switch (alt20) 
    	    		{
    	    			case 1 :
    	    			    // QueryLanguage.g:953:16: HEX_DIGIT
    	    			    {
    	    			    	mHEX_DIGIT(); 

    	    			    }
    	    			    break;

    	    			default:
    	    			    goto loop20;
    	    	    }
    	    	} while (true);

    	    	loop20:
    	    		;	// Stops C# compiler whining that label 'loop20' has no statements

    	    }

    	}
    	finally 
    	{
    	}
    }
    // $ANTLR end "GUIDPART"

    // $ANTLR start "DATETIMELITERAL"
    [GrammarRule("DATETIMELITERAL")]
    private void mDATETIMELITERAL()
    {
    	try
    	{
    	    int _type = DATETIMELITERAL;
    	    int _channel = DefaultTokenChannel;
    	    CommonToken dateValue = null;
    	    CommonToken timeValue = null;

    	    // QueryLanguage.g:965:4: ( HASH dateValue= PLAINDATELITERAL WHITESPACE timeValue= PLAINTIMELITERAL HASH )
    	    // QueryLanguage.g:965:6: HASH dateValue= PLAINDATELITERAL WHITESPACE timeValue= PLAINTIMELITERAL HASH
    	    {
    	    	mHASH(); 
    	    	int dateValue_StartIndex353 = CharIndex;
    	    	int dateValue_StartLine353 = Line;
    	    	int dateValue_StartCharPositionInLine353 = CharPositionInLine;
    	    	mPLAINDATELITERAL(); 
    	    	dateValue = new CommonToken(input, TokenTypes.Invalid, TokenChannels.Default, dateValue_StartIndex353, CharIndex - 1);
    	    	dateValue.Line = dateValue_StartLine353;
    	    	dateValue.CharPositionInLine = dateValue_StartCharPositionInLine353;
    	    	mWHITESPACE(); 
    	    	int timeValue_StartIndex361 = CharIndex;
    	    	int timeValue_StartLine361 = Line;
    	    	int timeValue_StartCharPositionInLine361 = CharPositionInLine;
    	    	mPLAINTIMELITERAL(); 
    	    	timeValue = new CommonToken(input, TokenTypes.Invalid, TokenChannels.Default, timeValue_StartIndex361, CharIndex - 1);
    	    	timeValue.Line = timeValue_StartLine361;
    	    	timeValue.CharPositionInLine = timeValue_StartCharPositionInLine361;
    	    	mHASH(); 
    	    	base.Text = dateValue.Text + " " + timeValue.Text;

    	    }

    	    state.type = _type;
    	    state.channel = _channel;
        }
        finally 
    	{
        }
    }
    // $ANTLR end "DATETIMELITERAL"

    // $ANTLR start "DATELITERAL"
    [GrammarRule("DATELITERAL")]
    private void mDATELITERAL()
    {
    	try
    	{
    	    int _type = DATELITERAL;
    	    int _channel = DefaultTokenChannel;
    	    CommonToken value = null;

    	    // QueryLanguage.g:970:4: ( HASH value= PLAINDATELITERAL HASH )
    	    // QueryLanguage.g:970:8: HASH value= PLAINDATELITERAL HASH
    	    {
    	    	mHASH(); 
    	    	int value_StartIndex374 = CharIndex;
    	    	int value_StartLine374 = Line;
    	    	int value_StartCharPositionInLine374 = CharPositionInLine;
    	    	mPLAINDATELITERAL(); 
    	    	value = new CommonToken(input, TokenTypes.Invalid, TokenChannels.Default, value_StartIndex374, CharIndex - 1);
    	    	value.Line = value_StartLine374;
    	    	value.CharPositionInLine = value_StartCharPositionInLine374;
    	    	mHASH(); 
    	    	base.Text = value.Text;

    	    }

    	    state.type = _type;
    	    state.channel = _channel;
        }
        finally 
    	{
        }
    }
    // $ANTLR end "DATELITERAL"

    // $ANTLR start "PLAINDATELITERAL"
    [GrammarRule("PLAINDATELITERAL")]
    private void mPLAINDATELITERAL()
    {
    	try
    	{
    	    // QueryLanguage.g:975:8: ( YEARLITERAL MINUS DATETIMENUM MINUS DATETIMENUM )
    	    // QueryLanguage.g:975:10: YEARLITERAL MINUS DATETIMENUM MINUS DATETIMENUM
    	    {
    	    	mYEARLITERAL(); 
    	    	mMINUS(); 
    	    	mDATETIMENUM(); 
    	    	mMINUS(); 
    	    	mDATETIMENUM(); 

    	    }

    	}
    	finally 
    	{
    	}
    }
    // $ANTLR end "PLAINDATELITERAL"

    // $ANTLR start "YEARLITERAL"
    [GrammarRule("YEARLITERAL")]
    private void mYEARLITERAL()
    {
    	try
    	{
    	    // QueryLanguage.g:978:5: ( UNSIGNED_INT )
    	    // QueryLanguage.g:979:5: UNSIGNED_INT
    	    {
    	    	int num1_StartIndex386 = CharIndex;
    	    	int num1_StartLine386 = Line;
    	    	int num1_StartCharPositionInLine386 = CharPositionInLine;
    	    	mUNSIGNED_INT(); 
    	    	CommonToken num1 = new CommonToken(input, TokenTypes.Invalid, TokenChannels.Default, num1_StartIndex386, CharIndex - 1);
    	    	num1.Line = num1_StartLine386;
    	    	num1.CharPositionInLine = num1_StartCharPositionInLine386;
    	    	if ( !( num1.Text.Length == 4 ) )
    	    	    throw new FailedPredicateException(input, "YEARLITERAL", " num1.Text.Length == 4 ");

    	    }

    	}
    	finally 
    	{
    	}
    }
    // $ANTLR end "YEARLITERAL"

    // $ANTLR start "TIMELITERAL"
    [GrammarRule("TIMELITERAL")]
    private void mTIMELITERAL()
    {
    	try
    	{
    	    int _type = TIMELITERAL;
    	    int _channel = DefaultTokenChannel;
    	    CommonToken value = null;

    	    // QueryLanguage.g:984:4: ( HASH value= PLAINTIMELITERAL HASH )
    	    // QueryLanguage.g:984:6: HASH value= PLAINTIMELITERAL HASH
    	    {
    	    	mHASH(); 
    	    	int value_StartIndex405 = CharIndex;
    	    	int value_StartLine405 = Line;
    	    	int value_StartCharPositionInLine405 = CharPositionInLine;
    	    	mPLAINTIMELITERAL(); 
    	    	value = new CommonToken(input, TokenTypes.Invalid, TokenChannels.Default, value_StartIndex405, CharIndex - 1);
    	    	value.Line = value_StartLine405;
    	    	value.CharPositionInLine = value_StartCharPositionInLine405;
    	    	mHASH(); 
    	    	base.Text = value.Text;

    	    }

    	    state.type = _type;
    	    state.channel = _channel;
        }
        finally 
    	{
        }
    }
    // $ANTLR end "TIMELITERAL"

    // $ANTLR start "PLAINTIMELITERAL"
    [GrammarRule("PLAINTIMELITERAL")]
    private void mPLAINTIMELITERAL()
    {
    	try
    	{
    	    // QueryLanguage.g:989:8: ( DATETIMENUM ':' DATETIMENUM ':' DATETIMENUM )
    	    // QueryLanguage.g:989:10: DATETIMENUM ':' DATETIMENUM ':' DATETIMENUM
    	    {
    	    	mDATETIMENUM(); 
    	    	Match(':'); 
    	    	mDATETIMENUM(); 
    	    	Match(':'); 
    	    	mDATETIMENUM(); 

    	    }

    	}
    	finally 
    	{
    	}
    }
    // $ANTLR end "PLAINTIMELITERAL"

    // $ANTLR start "DATETIMENUM"
    [GrammarRule("DATETIMENUM")]
    private void mDATETIMENUM()
    {
    	try
    	{
    	    CommonToken num1=null;

    	    // QueryLanguage.g:992:12: ( '0' '1' .. '9' | num1= UNSIGNED_FLOAT )
    	    int alt21 = 2;
    	    int LA21_0 = input.LA(1);

    	    if ( (LA21_0 == '.' || (LA21_0 >= '1' && LA21_0 <= '9')) )
    	    {
    	        alt21 = 2;
    	    }
    	    else if ( (LA21_0 == '0') )
    	    {
    	        int LA21_2 = input.LA(2);

    	        if ( ((LA21_2 >= '1' && LA21_2 <= '9')) )
    	        {
    	            alt21 = 1;
    	        }
    	        else 
    	        {
    	            alt21 = 2;}
    	    }
    	    else 
    	    {
    	        NoViableAltException nvae_d21s0 =
    	            new NoViableAltException("", 17, 0, input);

    	        throw nvae_d21s0;
    	    }
    	    switch (alt21) 
    	    {
    	        case 1 :
    	            // QueryLanguage.g:992:13: '0' '1' .. '9'
    	            {
    	            	Match('0'); 
    	            	MatchRange('1','9'); 

    	            }
    	            break;
    	        case 2 :
    	            // QueryLanguage.g:993:7: num1= UNSIGNED_FLOAT
    	            {
    	            	int num1_StartIndex463 = CharIndex;
    	            	int num1_StartLine463 = Line;
    	            	int num1_StartCharPositionInLine463 = CharPositionInLine;
    	            	mUNSIGNED_FLOAT(); 
    	            	num1 = new CommonToken(input, TokenTypes.Invalid, TokenChannels.Default, num1_StartIndex463, CharIndex - 1);
    	            	num1.Line = num1_StartLine463;
    	            	num1.CharPositionInLine = num1_StartCharPositionInLine463;
    	            	if ( !( num1.Text.Length < 3 && num1.Text.Length > 0 ) )
    	            	    throw new FailedPredicateException(input, "DATETIMENUM", " num1.Text.Length < 3 && num1.Text.Length > 0 ");

    	            }
    	            break;

    	    }
    	}
    	finally 
    	{
    	}
    }
    // $ANTLR end "DATETIMENUM"

    // $ANTLR start "NULL"
    [GrammarRule("NULL")]
    private void mNULL()
    {
    	try
    	{
    	    int _type = NULL;
    	    int _channel = DefaultTokenChannel;
    	    // QueryLanguage.g:996:6: ( 'Null' )
    	    // QueryLanguage.g:996:8: 'Null'
    	    {
    	    	Match("Null"); 



    	    }

    	    state.type = _type;
    	    state.channel = _channel;
        }
        finally 
    	{
        }
    }
    // $ANTLR end "NULL"

    // $ANTLR start "UNSIGNED_INT"
    [GrammarRule("UNSIGNED_INT")]
    private void mUNSIGNED_INT()
    {
    	try
    	{
    	    int _type = UNSIGNED_INT;
    	    int _channel = DefaultTokenChannel;
    	    // QueryLanguage.g:998:13: ( '0' | '1' .. '9' ( '0' .. '9' )* )
    	    int alt23 = 2;
    	    int LA23_0 = input.LA(1);

    	    if ( (LA23_0 == '0') )
    	    {
    	        alt23 = 1;
    	    }
    	    else if ( ((LA23_0 >= '1' && LA23_0 <= '9')) )
    	    {
    	        alt23 = 2;
    	    }
    	    else {
    	        NoViableAltException nvae_d23s0 =
    	            new NoViableAltException("", 19, 0, input);

    	        throw nvae_d23s0;
    	    }
    	    switch (alt23) 
    	    {
    	        case 1 :
    	            // QueryLanguage.g:999:6: '0'
    	            {
    	            	Match('0'); 

    	            }
    	            break;
    	        case 2 :
    	            // QueryLanguage.g:1000:7: '1' .. '9' ( '0' .. '9' )*
    	            {
    	            	MatchRange('1','9'); 
    	            	// QueryLanguage.g:1000:20: ( '0' .. '9' )*
    	            	do 
    	            	{
    	            	    int alt22 = 2;
    	            	    int LA22_0 = input.LA(1);

    	            	    if ( ((LA22_0 >= '0' && LA22_0 <= '9')) )
    	            	    {
    	            	        alt22 = 1;
    	            	    }


    	            	    switch (alt22) 
    	            		{
    	            			case 1 :
    	            			    // QueryLanguage.g:1000:21: '0' .. '9'
    	            			    {
    	            			    	input.Consume();

    	            			    }
    	            			    break;

    	            			default:
    	            			    goto loop22;
    	            	    }
    	            	} while (true);

    	            	loop22:
    	            		;	// Stops C# compiler whining that label 'loop22' has no statements


    	            }
    	            break;

    	    }
    	    state.type = _type;
    	    state.channel = _channel;
        }
        finally 
    	{
        }
    }
    // $ANTLR end "UNSIGNED_INT"

    // $ANTLR start "UNSIGNED_FLOAT"
    [GrammarRule("UNSIGNED_FLOAT")]
    private void mUNSIGNED_FLOAT()
    {
    	try
    	{
    	    int _type = UNSIGNED_FLOAT;
    	    int _channel = DefaultTokenChannel;
    	    // QueryLanguage.g:1002:5: ( ( '0' .. '9' )+ '.' ( '0' .. '9' )* | '.' ( '0' .. '9' )+ | ( '0' .. '9' )+ )
    	    int alt26 = 3;
    	    alt26 = dfa24.Predict(input);
    	    switch (alt26) 
    	    {
    	        case 1 :
    	            // QueryLanguage.g:1002:8: ( '0' .. '9' )+ '.' ( '0' .. '9' )*
    	            {
    	            	// QueryLanguage.g:1002:8: ( '0' .. '9' )+
    	            	int cnt24 = 0;
    	            	do 
    	            	{
    	            	    int alt24 = 2;
    	            	    int LA24_0 = input.LA(1);

    	            	    if ( ((LA24_0 >= '0' && LA24_0 <= '9')) )
    	            	    {
    	            	        alt24 = 1;
    	            	    }


    	            	    switch (alt24) 
    	            		{
    	            			case 1 :
    	            			    {
    	            			    	input.Consume();

    	            			    }
    	            			    break;

    	            			default:
    	            			    if ( cnt24 >= 1 ) goto loop24;
    	            		            EarlyExitException eee24 =
    	            		                new EarlyExitException(20, input);
    	            		            throw eee24;
    	            	    }
    	            	    cnt24++;
    	            	} while (true);

    	            	loop24:
    	            		;	// Stops C# compiler whining that label 'loop24' has no statements

    	            	Match('.'); 
    	            	// QueryLanguage.g:1002:41: ( '0' .. '9' )*
    	            	do 
    	            	{
    	            	    int alt25 = 2;
    	            	    int LA25_0 = input.LA(1);

    	            	    if ( ((LA25_0 >= '0' && LA25_0 <= '9')) )
    	            	    {
    	            	        alt25 = 1;
    	            	    }


    	            	    switch (alt25) 
    	            		{
    	            			case 1 :
    	            			    {
    	            			    	input.Consume();

    	            			    }
    	            			    break;

    	            			default:
    	            			    goto loop25;
    	            	    }
    	            	} while (true);

    	            	loop25:
    	            		;	// Stops C# compiler whining that label 'loop25' has no statements


    	            }
    	            break;
    	        case 2 :
    	            // QueryLanguage.g:1003:7: '.' ( '0' .. '9' )+
    	            {
    	            	Match('.'); 
    	            	// QueryLanguage.g:1003:17: ( '0' .. '9' )+
    	            	int cnt27 = 0;
    	            	do 
    	            	{
    	            	    int alt27 = 2;
    	            	    int LA27_0 = input.LA(1);

    	            	    if ( ((LA27_0 >= '0' && LA27_0 <= '9')) )
    	            	    {
    	            	        alt27 = 1;
    	            	    }


    	            	    switch (alt27) 
    	            		{
    	            			case 1 :
    	            			    {
    	            			    	input.Consume();

    	            			    }
    	            			    break;

    	            			default:
    	            			    if ( cnt27 >= 1 ) goto loop27;
    	            		            EarlyExitException eee27 =
    	            		                new EarlyExitException(22, input);
    	            		            throw eee27;
    	            	    }
    	            	    cnt27++;
    	            	} while (true);

    	            	loop27:
    	            		;	// Stops C# compiler whining that label 'loop27' has no statements


    	            }
    	            break;
    	        case 3 :
    	            // QueryLanguage.g:1004:7: ( '0' .. '9' )+
    	            {
    	            	// QueryLanguage.g:1004:7: ( '0' .. '9' )+
    	            	int cnt28 = 0;
    	            	do 
    	            	{
    	            	    int alt28 = 2;
    	            	    int LA28_0 = input.LA(1);

    	            	    if ( ((LA28_0 >= '0' && LA28_0 <= '9')) )
    	            	    {
    	            	        alt28 = 1;
    	            	    }


    	            	    switch (alt28) 
    	            		{
    	            			case 1 :
    	            			    {
    	            			    	input.Consume();

    	            			    }
    	            			    break;

    	            			default:
    	            			    if ( cnt28 >= 1 ) goto loop28;
    	            		            EarlyExitException eee28 =
    	            		                new EarlyExitException(23, input);
    	            		            throw eee28;
    	            	    }
    	            	    cnt28++;
    	            	} while (true);

    	            	loop28:
    	            		;	// Stops C# compiler whining that label 'loop28' has no statements


    	            }
    	            break;

    	    }
    	    state.type = _type;
    	    state.channel = _channel;
        }
        finally 
    	{
        }
    }
    // $ANTLR end "UNSIGNED_FLOAT"

    // $ANTLR start "IDENTIFIER"
    [GrammarRule("IDENTIFIER")]
    private void mIDENTIFIER()
    {
    	try
    	{
    	    int _type = IDENTIFIER;
    	    int _channel = DefaultTokenChannel;
    	    // QueryLanguage.g:1007:12: ( ( 'a' .. 'z' | 'A' .. 'Z' | '_' ) ( 'a' .. 'z' | 'A' .. 'Z' | '_' | UNSIGNED_INT )* )
    	    // QueryLanguage.g:1008:7: ( 'a' .. 'z' | 'A' .. 'Z' | '_' ) ( 'a' .. 'z' | 'A' .. 'Z' | '_' | UNSIGNED_INT )*
    	    {
    	    	if ( (input.LA(1) >= 'A' && input.LA(1) <= 'Z') || input.LA(1) == '_' || (input.LA(1) >= 'a' && input.LA(1) <= 'z') ) 
    	    	{
    	    	    input.Consume();
    	    	}
    	    	else 
    	    	{
    	    	    MismatchedSetException mse = new MismatchedSetException(null,input);
    	    	    Recover(mse);
    	    	    throw mse;}

    	    	// QueryLanguage.g:1012:10: ( 'a' .. 'z' | 'A' .. 'Z' | '_' | UNSIGNED_INT )*
    	    	do 
    	    	{
    	    	    int alt29 = 5;
    	    	    switch ( input.LA(1) ) 
    	    	    {
    	    	    case 'a':
    	    	    case 'b':
    	    	    case 'c':
    	    	    case 'd':
    	    	    case 'e':
    	    	    case 'f':
    	    	    case 'g':
    	    	    case 'h':
    	    	    case 'i':
    	    	    case 'j':
    	    	    case 'k':
    	    	    case 'l':
    	    	    case 'm':
    	    	    case 'n':
    	    	    case 'o':
    	    	    case 'p':
    	    	    case 'q':
    	    	    case 'r':
    	    	    case 's':
    	    	    case 't':
    	    	    case 'u':
    	    	    case 'v':
    	    	    case 'w':
    	    	    case 'x':
    	    	    case 'y':
    	    	    case 'z':
    	    	    	{
    	    	        alt29 = 1;
    	    	        }
    	    	        break;
    	    	    case 'A':
    	    	    case 'B':
    	    	    case 'C':
    	    	    case 'D':
    	    	    case 'E':
    	    	    case 'F':
    	    	    case 'G':
    	    	    case 'H':
    	    	    case 'I':
    	    	    case 'J':
    	    	    case 'K':
    	    	    case 'L':
    	    	    case 'M':
    	    	    case 'N':
    	    	    case 'O':
    	    	    case 'P':
    	    	    case 'Q':
    	    	    case 'R':
    	    	    case 'S':
    	    	    case 'T':
    	    	    case 'U':
    	    	    case 'V':
    	    	    case 'W':
    	    	    case 'X':
    	    	    case 'Y':
    	    	    case 'Z':
    	    	    	{
    	    	        alt29 = 2;
    	    	        }
    	    	        break;
    	    	    case '_':
    	    	    	{
    	    	        alt29 = 3;
    	    	        }
    	    	        break;
    	    	    case '0':
    	    	    case '1':
    	    	    case '2':
    	    	    case '3':
    	    	    case '4':
    	    	    case '5':
    	    	    case '6':
    	    	    case '7':
    	    	    case '8':
    	    	    case '9':
    	    	    	{
    	    	        alt29 = 4;
    	    	        }
    	    	        break;
    	    	    
    	    	    }

    	    	    switch (alt29) 
    	    		{
    	    			case 1 :
    	    			    // QueryLanguage.g:1012:12: 'a' .. 'z'
    	    			    {
    	    			    	MatchRange('a','z'); 

    	    			    }
    	    			    break;
    	    			case 2 :
    	    			    // QueryLanguage.g:1013:7: 'A' .. 'Z'
    	    			    {
    	    			    	MatchRange('A','Z'); 

    	    			    }
    	    			    break;
    	    			case 3 :
    	    			    // QueryLanguage.g:1014:7: '_'
    	    			    {
    	    			    	Match('_'); 

    	    			    }
    	    			    break;
    	    			case 4 :
    	    			    // QueryLanguage.g:1015:7: UNSIGNED_INT
    	    			    {
    	    			    	mUNSIGNED_INT(); 

    	    			    }
    	    			    break;

    	    			default:
    	    			    goto loop29;
    	    	    }
    	    	} while (true);

    	    	loop29:
    	    		;	// Stops C# compiler whining that label 'loop29' has no statements


    	    }

    	    state.type = _type;
    	    state.channel = _channel;
        }
        finally 
    	{
        }
    }
    // $ANTLR end "IDENTIFIER"

    // $ANTLR start "NEWLINE"
    [GrammarRule("NEWLINE")]
    private void mNEWLINE()
    {
    	try
    	{
    	    int _type = NEWLINE;
    	    int _channel = DefaultTokenChannel;
    	    // QueryLanguage.g:1018:8: ( ( ( '\\r' )? '\\n' )+ )
    	    // QueryLanguage.g:1018:10: ( ( '\\r' )? '\\n' )+
    	    {
    	    	// QueryLanguage.g:1018:10: ( ( '\\r' )? '\\n' )+
    	    	int cnt31 = 0;
    	    	do 
    	    	{
    	    	    int alt31 = 2;
    	    	    int LA31_0 = input.LA(1);

    	    	    if ( (LA31_0 == '\n' || LA31_0 == '\r') )
    	    	    {
    	    	        alt31 = 1;
    	    	    }


    	    	    switch (alt31) 
    	    		{
    	    			case 1 :
    	    			    // QueryLanguage.g:1018:11: ( '\\r' )? '\\n'
    	    			    {
    	    			    	// QueryLanguage.g:1018:11: ( '\\r' )?
    	    			    	int alt30 = 2;
    	    			    	int LA30_0 = input.LA(1);

    	    			    	if ( (LA30_0 == '\r') )
    	    			    	{
    	    			    	    alt30 = 1;
    	    			    	}
    	    			    	switch (alt30) 
    	    			    	{
    	    			    	    case 1 :
    	    			    	        // QueryLanguage.g:1018:11: '\\r'
    	    			    	        {
    	    			    	        	Match('\r'); 

    	    			    	        }
    	    			    	        break;

    	    			    	}

    	    			    	Match('\n'); 

    	    			    }
    	    			    break;

    	    			default:
    	    			    if ( cnt31 >= 1 ) goto loop31;
    	    		            EarlyExitException eee31 =
    	    		                new EarlyExitException(27, input);
    	    		            throw eee31;
    	    	    }
    	    	    cnt31++;
    	    	} while (true);

    	    	loop31:
    	    		;	// Stops C# compiler whining that label 'loop31' has no statements

    	    	_channel = Hidden;

    	    }

    	    state.type = _type;
    	    state.channel = _channel;
        }
        finally 
    	{
        }
    }
    // $ANTLR end "NEWLINE"

    // $ANTLR start "WHITESPACE"
    [GrammarRule("WHITESPACE")]
    private void mWHITESPACE()
    {
    	try
    	{
    	    int _type = WHITESPACE;
    	    int _channel = DefaultTokenChannel;
    	    // QueryLanguage.g:1022:12: ( ( '\\t' | ' ' )+ )
    	    // QueryLanguage.g:1022:14: ( '\\t' | ' ' )+
    	    {
    	    	// QueryLanguage.g:1022:14: ( '\\t' | ' ' )+
    	    	int cnt32 = 0;
    	    	do 
    	    	{
    	    	    int alt32 = 2;
    	    	    int LA32_0 = input.LA(1);

    	    	    if ( (LA32_0 == '\t' || LA32_0 == ' ') )
    	    	    {
    	    	        alt32 = 1;
    	    	    }


    	    	    switch (alt32) 
    	    		{
    	    			case 1 :
    	    			    {
    	    			    	input.Consume();

    	    			    }
    	    			    break;

    	    			default:
    	    			    if ( cnt32 >= 1 ) goto loop32;
    	    		            EarlyExitException eee32 =
    	    		                new EarlyExitException(28, input);
    	    		            throw eee32;
    	    	    }
    	    	    cnt32++;
    	    	} while (true);

    	    	loop32:
    	    		;	// Stops C# compiler whining that label 'loop32' has no statements

    	    	_channel = Hidden;

    	    }

    	    state.type = _type;
    	    state.channel = _channel;
        }
        finally 
    	{
        }
    }
    // $ANTLR end "WHITESPACE"

    // $ANTLR start "COMMENT"
    [GrammarRule("COMMENT")]
    private void mCOMMENT()
    {
    	try
    	{
    	    int _type = COMMENT;
    	    int _channel = DefaultTokenChannel;
    	    // QueryLanguage.g:1025:8: ( '//' (~ ( '\\n' | '\\r' ) )* ( '\\r' )? '\\n' | '/*' ( options {greedy=false; } : . )* '*/' )
    	    int alt35 = 2;
    	    int LA35_0 = input.LA(1);

    	    if ( (LA35_0 == '/') )
    	    {
    	        int LA35_1 = input.LA(2);

    	        if ( (LA35_1 == '/') )
    	        {
    	            alt35 = 1;
    	        }
    	        else if ( (LA35_1 == '*') )
    	        {
    	            alt35 = 2;
    	        }
    	        else 
    	        {
    	            NoViableAltException nvae_d35s1 =
    	                new NoViableAltException("", 32, 1, input);

    	            throw nvae_d35s1;
    	        }
    	    }
    	    else 
    	    {
    	        NoViableAltException nvae_d35s0 =
    	            new NoViableAltException("", 32, 0, input);

    	        throw nvae_d35s0;
    	    }
    	    switch (alt35) 
    	    {
    	        case 1 :
    	            // QueryLanguage.g:1025:10: '//' (~ ( '\\n' | '\\r' ) )* ( '\\r' )? '\\n'
    	            {
    	            	Match("//"); 

    	            	// QueryLanguage.g:1025:15: (~ ( '\\n' | '\\r' ) )*
    	            	do 
    	            	{
    	            	    int alt33 = 2;
    	            	    int LA33_0 = input.LA(1);

    	            	    if ( ((LA33_0 >= 0 && LA33_0 <= '\t') || (LA33_0 >= '\u000B' && LA33_0 <= '\f') || (LA33_0 >= '\u000E' && LA33_0 <= 65535)) )
    	            	    {
    	            	        alt33 = 1;
    	            	    }


    	            	    switch (alt33) 
    	            		{
    	            			case 1 :
    	            			    // QueryLanguage.g:1025:16: ~ ( '\\n' | '\\r' )
    	            			    {
    	            			    	input.Consume();

    	            			    }
    	            			    break;

    	            			default:
    	            			    goto loop33;
    	            	    }
    	            	} while (true);

    	            	loop33:
    	            		;	// Stops C# compiler whining that label 'loop33' has no statements

    	            	// QueryLanguage.g:1025:41: ( '\\r' )?
    	            	int alt34 = 2;
    	            	int LA34_0 = input.LA(1);

    	            	if ( (LA34_0 == '\r') )
    	            	{
    	            	    alt34 = 1;
    	            	}
    	            	switch (alt34) 
    	            	{
    	            	    case 1 :
    	            	        // QueryLanguage.g:1025:41: '\\r'
    	            	        {
    	            	        	Match('\r'); 

    	            	        }
    	            	        break;

    	            	}

    	            	Match('\n'); 
    	            	_channel = Hidden;

    	            }
    	            break;
    	        case 2 :
    	            // QueryLanguage.g:1026:10: '/*' ( options {greedy=false; } : . )* '*/'
    	            {
    	            	Match("/*"); 

    	            	// QueryLanguage.g:1026:15: ( options {greedy=false; } : . )*
    	            	do 
    	            	{
    	            	    int alt36 = 2;
    	            	    int LA36_0 = input.LA(1);

    	            	    if ( (LA36_0 == '*') )
    	            	    {
    	            	        int LA36_1 = input.LA(2);

    	            	        if ( (LA36_1 == '/') )
    	            	        {
    	            	            alt36 = 2;
    	            	        }
    	            	        else if ( ((LA36_1 >= 0 && LA36_1 <= '.') || (LA36_1 >= '0' && LA36_1 <= 65535)) )
    	            	        {
    	            	            alt36 = 1;
    	            	        }


    	            	    }
    	            	    else if ( ((LA36_0 >= 0 && LA36_0 <= ')') || (LA36_0 >= '+' && LA36_0 <= 65535)) )
    	            	    {
    	            	        alt36 = 1;
    	            	    }


    	            	    switch (alt36) 
    	            		{
    	            			case 1 :
    	            			    // QueryLanguage.g:1026:43: .
    	            			    {
    	            			    	MatchAny(); 

    	            			    }
    	            			    break;

    	            			default:
    	            			    goto loop36;
    	            	    }
    	            	} while (true);

    	            	loop36:
    	            		;	// Stops C# compiler whining that label 'loop36' has no statements

    	            	Match("*/"); 
    	            	_channel = Hidden;

    	            }
    	            break;

    	    }
    	    state.type = _type;
    	    state.channel = _channel;
        }
        finally 
    	{
        }
    }
    // $ANTLR end "COMMENT"

    override public void mTokens()
    {
        // QueryLanguage.g:1:8: ( AGGREGATIONFUNCTION | AND | ASC | AVG | BINARYOPERATOR | BY | COMPARISON | CORRELATION | COUNT | COUNTDISTINCT | DEAD | DESC | DIFFERENT | DIV | DOT | ENVIRONMENTACCESS | EQUAL | FROM | FUNCTION | GREATERTHAN | GTEQ | HASCHANGED | HASH | IN | INCLUDE | INCLUDEALL | INCLUDECONDITIONAL | INLITERALLIST | LEFTCURLYBR | LEFTROUNDBR | LESSTHAN | LIKE | LITERALBOOLEAN | LITERALDATE | LITERALDATETIME | LITERALDIV | LITERALGUID | LITERALMINUS | LITERALMOD | LITERALMULT | LITERALNULL | LITERALNUMERIC | LITERALORDERBY | LITERALPLUS | LITERALSTRING | LITERALTIME | LOGICALOPERATOR | LTEQ | MAX | MEMBERACCESS | MEMBERDECLARATOR | MIN | MINUS | MOD | MULT | NEW | NOT | NOTIN | NOTLIKE | OR | ORDER | ORDERBY | ORDERBYEXPRESSION | PARAMETERACCESS | PLUS | QUERYOPTION | RIGHTCURLYBR | RIGHTROUNDBR | SELECT | SELECTLIST | SET | SKIP | SOURCE | STMT | STRING | SUM | TAKE | Top | VERSIONINFOONLY | WHERE | WITH | T__110 | T__111 | T__112 | ORDERBYLEXER | NEWWITHLITERAL | BOOLEANLITERAL | GUIDLITERAL | STRINGLITERAL | DATETIMELITERAL | DATELITERAL | TIMELITERAL | NULL | UNSIGNED_INT | UNSIGNED_FLOAT | IDENTIFIER | NEWLINE | WHITESPACE | COMMENT )
        int alt37 = 99;
        alt37 = dfa33.Predict(input);
        switch (alt37) 
        {
            case 1 :
                // QueryLanguage.g:1:10: AGGREGATIONFUNCTION
                {
                	mAGGREGATIONFUNCTION(); 

                }
                break;
            case 2 :
                // QueryLanguage.g:1:30: AND
                {
                	mAND(); 

                }
                break;
            case 3 :
                // QueryLanguage.g:1:34: ASC
                {
                	mASC(); 

                }
                break;
            case 4 :
                // QueryLanguage.g:1:38: AVG
                {
                	mAVG(); 

                }
                break;
            case 5 :
                // QueryLanguage.g:1:42: BINARYOPERATOR
                {
                	mBINARYOPERATOR(); 

                }
                break;
            case 6 :
                // QueryLanguage.g:1:57: BY
                {
                	mBY(); 

                }
                break;
            case 7 :
                // QueryLanguage.g:1:60: COMPARISON
                {
                	mCOMPARISON(); 

                }
                break;
            case 8 :
                // QueryLanguage.g:1:71: CORRELATION
                {
                	mCORRELATION(); 

                }
                break;
            case 9 :
                // QueryLanguage.g:1:83: COUNT
                {
                	mCOUNT(); 

                }
                break;
            case 10 :
                // QueryLanguage.g:1:89: COUNTDISTINCT
                {
                	mCOUNTDISTINCT(); 

                }
                break;
            case 11 :
                // QueryLanguage.g:1:103: DEAD
                {
                	mDEAD(); 

                }
                break;
            case 12 :
                // QueryLanguage.g:1:108: DESC
                {
                	mDESC(); 

                }
                break;
            case 13 :
                // QueryLanguage.g:1:113: DIFFERENT
                {
                	mDIFFERENT(); 

                }
                break;
            case 14 :
                // QueryLanguage.g:1:123: DIV
                {
                	mDIV(); 

                }
                break;
            case 15 :
                // QueryLanguage.g:1:127: DOT
                {
                	mDOT(); 

                }
                break;
            case 16 :
                // QueryLanguage.g:1:131: ENVIRONMENTACCESS
                {
                	mENVIRONMENTACCESS(); 

                }
                break;
            case 17 :
                // QueryLanguage.g:1:149: EQUAL
                {
                	mEQUAL(); 

                }
                break;
            case 18 :
                // QueryLanguage.g:1:155: FROM
                {
                	mFROM(); 

                }
                break;
            case 19 :
                // QueryLanguage.g:1:160: FUNCTION
                {
                	mFUNCTION(); 

                }
                break;
            case 20 :
                // QueryLanguage.g:1:169: GREATERTHAN
                {
                	mGREATERTHAN(); 

                }
                break;
            case 21 :
                // QueryLanguage.g:1:181: GTEQ
                {
                	mGTEQ(); 

                }
                break;
            case 22 :
                // QueryLanguage.g:1:186: HASCHANGED
                {
                	mHASCHANGED(); 

                }
                break;
            case 23 :
                // QueryLanguage.g:1:197: HASH
                {
                	mHASH(); 

                }
                break;
            case 24 :
                // QueryLanguage.g:1:202: IN
                {
                	mIN(); 

                }
                break;
            case 25 :
                // QueryLanguage.g:1:205: INCLUDE
                {
                	mINCLUDE(); 

                }
                break;
            case 26 :
                // QueryLanguage.g:1:213: INCLUDEALL
                {
                	mINCLUDEALL(); 

                }
                break;
            case 27 :
                // QueryLanguage.g:1:224: INCLUDECONDITIONAL
                {
                	mINCLUDECONDITIONAL(); 

                }
                break;
            case 28 :
                // QueryLanguage.g:1:243: INLITERALLIST
                {
                	mINLITERALLIST(); 

                }
                break;
            case 29 :
                // QueryLanguage.g:1:257: LEFTCURLYBR
                {
                	mLEFTCURLYBR(); 

                }
                break;
            case 30 :
                // QueryLanguage.g:1:269: LEFTROUNDBR
                {
                	mLEFTROUNDBR(); 

                }
                break;
            case 31 :
                // QueryLanguage.g:1:281: LESSTHAN
                {
                	mLESSTHAN(); 

                }
                break;
            case 32 :
                // QueryLanguage.g:1:290: LIKE
                {
                	mLIKE(); 

                }
                break;
            case 33 :
                // QueryLanguage.g:1:295: LITERALBOOLEAN
                {
                	mLITERALBOOLEAN(); 

                }
                break;
            case 34 :
                // QueryLanguage.g:1:310: LITERALDATE
                {
                	mLITERALDATE(); 

                }
                break;
            case 35 :
                // QueryLanguage.g:1:322: LITERALDATETIME
                {
                	mLITERALDATETIME(); 

                }
                break;
            case 36 :
                // QueryLanguage.g:1:338: LITERALDIV
                {
                	mLITERALDIV(); 

                }
                break;
            case 37 :
                // QueryLanguage.g:1:349: LITERALGUID
                {
                	mLITERALGUID(); 

                }
                break;
            case 38 :
                // QueryLanguage.g:1:361: LITERALMINUS
                {
                	mLITERALMINUS(); 

                }
                break;
            case 39 :
                // QueryLanguage.g:1:374: LITERALMOD
                {
                	mLITERALMOD(); 

                }
                break;
            case 40 :
                // QueryLanguage.g:1:385: LITERALMULT
                {
                	mLITERALMULT(); 

                }
                break;
            case 41 :
                // QueryLanguage.g:1:397: LITERALNULL
                {
                	mLITERALNULL(); 

                }
                break;
            case 42 :
                // QueryLanguage.g:1:409: LITERALNUMERIC
                {
                	mLITERALNUMERIC(); 

                }
                break;
            case 43 :
                // QueryLanguage.g:1:424: LITERALORDERBY
                {
                	mLITERALORDERBY(); 

                }
                break;
            case 44 :
                // QueryLanguage.g:1:439: LITERALPLUS
                {
                	mLITERALPLUS(); 

                }
                break;
            case 45 :
                // QueryLanguage.g:1:451: LITERALSTRING
                {
                	mLITERALSTRING(); 

                }
                break;
            case 46 :
                // QueryLanguage.g:1:465: LITERALTIME
                {
                	mLITERALTIME(); 

                }
                break;
            case 47 :
                // QueryLanguage.g:1:477: LOGICALOPERATOR
                {
                	mLOGICALOPERATOR(); 

                }
                break;
            case 48 :
                // QueryLanguage.g:1:493: LTEQ
                {
                	mLTEQ(); 

                }
                break;
            case 49 :
                // QueryLanguage.g:1:498: MAX
                {
                	mMAX(); 

                }
                break;
            case 50 :
                // QueryLanguage.g:1:502: MEMBERACCESS
                {
                	mMEMBERACCESS(); 

                }
                break;
            case 51 :
                // QueryLanguage.g:1:515: MEMBERDECLARATOR
                {
                	mMEMBERDECLARATOR(); 

                }
                break;
            case 52 :
                // QueryLanguage.g:1:532: MIN
                {
                	mMIN(); 

                }
                break;
            case 53 :
                // QueryLanguage.g:1:536: MINUS
                {
                	mMINUS(); 

                }
                break;
            case 54 :
                // QueryLanguage.g:1:542: MOD
                {
                	mMOD(); 

                }
                break;
            case 55 :
                // QueryLanguage.g:1:546: MULT
                {
                	mMULT(); 

                }
                break;
            case 56 :
                // QueryLanguage.g:1:551: NEW
                {
                	mNEW(); 

                }
                break;
            case 57 :
                // QueryLanguage.g:1:555: NOT
                {
                	mNOT(); 

                }
                break;
            case 58 :
                // QueryLanguage.g:1:559: NOTIN
                {
                	mNOTIN(); 

                }
                break;
            case 59 :
                // QueryLanguage.g:1:565: NOTLIKE
                {
                	mNOTLIKE(); 

                }
                break;
            case 60 :
                // QueryLanguage.g:1:573: OR
                {
                	mOR(); 

                }
                break;
            case 61 :
                // QueryLanguage.g:1:576: ORDER
                {
                	mORDER(); 

                }
                break;
            case 62 :
                // QueryLanguage.g:1:582: ORDERBY
                {
                	mORDERBY(); 

                }
                break;
            case 63 :
                // QueryLanguage.g:1:590: ORDERBYEXPRESSION
                {
                	mORDERBYEXPRESSION(); 

                }
                break;
            case 64 :
                // QueryLanguage.g:1:608: PARAMETERACCESS
                {
                	mPARAMETERACCESS(); 

                }
                break;
            case 65 :
                // QueryLanguage.g:1:624: PLUS
                {
                	mPLUS(); 

                }
                break;
            case 66 :
                // QueryLanguage.g:1:629: QUERYOPTION
                {
                	mQUERYOPTION(); 

                }
                break;
            case 67 :
                // QueryLanguage.g:1:641: RIGHTCURLYBR
                {
                	mRIGHTCURLYBR(); 

                }
                break;
            case 68 :
                // QueryLanguage.g:1:654: RIGHTROUNDBR
                {
                	mRIGHTROUNDBR(); 

                }
                break;
            case 69 :
                // QueryLanguage.g:1:667: SELECT
                {
                	mSELECT(); 

                }
                break;
            case 70 :
                // QueryLanguage.g:1:674: SELECTLIST
                {
                	mSELECTLIST(); 

                }
                break;
            case 71 :
                // QueryLanguage.g:1:685: SET
                {
                	mSET(); 

                }
                break;
            case 72 :
                // QueryLanguage.g:1:689: SKIP
                {
                	mSKIP(); 

                }
                break;
            case 73 :
                // QueryLanguage.g:1:694: SOURCE
                {
                	mSOURCE(); 

                }
                break;
            case 74 :
                // QueryLanguage.g:1:701: STMT
                {
                	mSTMT(); 

                }
                break;
            case 75 :
                // QueryLanguage.g:1:706: STRING
                {
                	mSTRING(); 

                }
                break;
            case 76 :
                // QueryLanguage.g:1:713: SUM
                {
                	mSUM(); 

                }
                break;
            case 77 :
                // QueryLanguage.g:1:717: TAKE
                {
                	mTAKE(); 

                }
                break;
            case 78 :
                // QueryLanguage.g:1:722: Top
                {
                	mTop(); 

                }
                break;
            case 79 :
                // QueryLanguage.g:1:726: VERSIONINFOONLY
                {
                	mVERSIONINFOONLY(); 

                }
                break;
            case 80 :
                // QueryLanguage.g:1:742: WHERE
                {
                	mWHERE(); 

                }
                break;
            case 81 :
                // QueryLanguage.g:1:748: WITH
                {
                	mWITH(); 

                }
                break;
            case 82 :
                // QueryLanguage.g:1:753: T__110
                {
                	mT__110(); 

                }
                break;
            case 83 :
                // QueryLanguage.g:1:760: T__111
                {
                	mT__111(); 

                }
                break;
            case 84 :
                // QueryLanguage.g:1:767: T__112
                {
                	mT__112(); 

                }
                break;
            case 85 :
                // QueryLanguage.g:1:774: ORDERBYLEXER
                {
                	mORDERBYLEXER(); 

                }
                break;
            case 86 :
                // QueryLanguage.g:1:787: NEWWITHLITERAL
                {
                	mNEWWITHLITERAL(); 

                }
                break;
            case 87 :
                // QueryLanguage.g:1:802: BOOLEANLITERAL
                {
                	mBOOLEANLITERAL(); 

                }
                break;
            case 88 :
                // QueryLanguage.g:1:817: GUIDLITERAL
                {
                	mGUIDLITERAL(); 

                }
                break;
            case 89 :
                // QueryLanguage.g:1:829: STRINGLITERAL
                {
                	mSTRINGLITERAL(); 

                }
                break;
            case 90 :
                // QueryLanguage.g:1:843: DATETIMELITERAL
                {
                	mDATETIMELITERAL(); 

                }
                break;
            case 91 :
                // QueryLanguage.g:1:859: DATELITERAL
                {
                	mDATELITERAL(); 

                }
                break;
            case 92 :
                // QueryLanguage.g:1:871: TIMELITERAL
                {
                	mTIMELITERAL(); 

                }
                break;
            case 93 :
                // QueryLanguage.g:1:883: NULL
                {
                	mNULL(); 

                }
                break;
            case 94 :
                // QueryLanguage.g:1:888: UNSIGNED_INT
                {
                	mUNSIGNED_INT(); 

                }
                break;
            case 95 :
                // QueryLanguage.g:1:901: UNSIGNED_FLOAT
                {
                	mUNSIGNED_FLOAT(); 

                }
                break;
            case 96 :
                // QueryLanguage.g:1:916: IDENTIFIER
                {
                	mIDENTIFIER(); 

                }
                break;
            case 97 :
                // QueryLanguage.g:1:927: NEWLINE
                {
                	mNEWLINE(); 

                }
                break;
            case 98 :
                // QueryLanguage.g:1:935: WHITESPACE
                {
                	mWHITESPACE(); 

                }
                break;
            case 99 :
                // QueryLanguage.g:1:946: COMMENT
                {
                	mCOMMENT(); 

                }
                break;

        }
    }


	private DFA7 dfa7;
	private DFA24 dfa24;
	private DFA33 dfa33;

	protected override void InitDFAs()
	{
		base.InitDFAs();
		dfa7 = new DFA7(this);
		dfa24 = new DFA24(this);
		dfa33 = new DFA33(this);
	}

	private static readonly bool[] decisionCanBacktrack = new bool[0];

    private class DFA7 : DFA
    {
		private const string DFA7_eotS =
			"\u0028\uffff";
		private const string DFA7_eofS =
			"\u0028\uffff";
		private const string DFA7_minS =
			"\u0001\u004e\u0001\u0065\u0001\u0077\u0003\u0009\u0001\u000a\u0002\u0009\u0001\u000a\u0001\u0000\u0006\u0009\u0001\u000a\u0001\u0000\u0002\u0009\u0001\u000a\u0003\u0009\u0001\u000a\u0002\u0009\u0001\u000a\u0001\u0009\u0001\u000a\u0003\u0009\u0001\u000a\u0002\u0009\u0001\u000a\u0001\u0009\u0001\u000a";
		private const string DFA7_maxS =
			"\u0001\u004e\u0001\u0065\u0001\u0077\u0001\u0020\u0002\u007a\u0001\u000a\u0002\u007a\u0001\u000a\u0001\u0000\u0003\u007a\u0003\u007b\u0001\u000a\u0001\u0000\u0002\u007b\u0001\u000a\u0003\u007b\u0001\u000a\u0002\u007b\u0001\u000a\u0001\u007b\u0001\u000a\u0003\u007a\u0001\u000a\u0002\u007a\u0001\u000a\u0001\u007a\u0001\u000a";
		private const string DFA7_acceptS =
			"\u000a\uffff\u0001\u0001\u0007\uffff\u0001\u0002\u0015\uffff";
		private const string DFA7_specialS =
			"\u0028\uffff}>";
		private static readonly string[] DFA7_transitionS =
			{
				"\u0001\u0001",
				"\u0001\u0002",
				"\u0001\u0003",
				"\u0001\u0004\u0001\u0005\u0002\uffff\u0001\u0006\u0012\uffff\u0001\u0004",
				"\u0001\u0007\u0001\u0008\u0002\uffff\u0001\u0009\u0012\uffff\u0001\u0007\u0020\uffff\u0016\u000a\u0001\u000b\u0003\u000a\u0004\uffff\u0001\u000a\u0001\uffff\u001a\u000a",
				"\u0001\u0020\u0001\u0024\u0002\uffff\u0001\u0025\u0012\uffff\u0001\u0020\u0020\uffff\u0016\u000a\u0001\u000b\u0003\u000a\u0004\uffff\u0001\u000a\u0001\uffff\u001a\u000a",
				"\u0001\u0005",
				"\u0001\u001f\u0001\u0008\u0002\uffff\u0001\u0009\u0012\uffff\u0001\u001f\u0020\uffff\u0016\u000a\u0001\u000b\u0003\u000a\u0004\uffff\u0001\u000a\u0001\uffff\u001a\u000a",
				"\u0001\u0020\u0001\u0021\u0002\uffff\u0001\u0022\u0012\uffff\u0001\u0020\u0020\uffff\u0016\u000a\u0001\u000b\u0003\u000a\u0004\uffff\u0001\u000a\u0001\uffff\u001a\u000a",
				"\u0001\u0008",
				"",
				"\u0002\u000a\u0002\uffff\u0001\u000a\u0012\uffff\u0001\u000a\u000f\uffff\u000a\u000a\u0007\uffff\u001a\u000a\u0004\uffff\u0001\u000a\u0001\uffff\u0008\u000a\u0001\u000c\u0011\u000a",
				"\u0002\u000a\u0002\uffff\u0001\u000a\u0012\uffff\u0001\u000a\u000f\uffff\u000a\u000a\u0007\uffff\u001a\u000a\u0004\uffff\u0001\u000a\u0001\uffff\u0013\u000a\u0001\u000d\u0006\u000a",
				"\u0002\u000a\u0002\uffff\u0001\u000a\u0012\uffff\u0001\u000a\u000f\uffff\u000a\u000a\u0007\uffff\u001a\u000a\u0004\uffff\u0001\u000a\u0001\uffff\u0007\u000a\u0001\u000e\u0012\u000a",
				"\u0001\u000f\u0001\u0010\u0002\uffff\u0001\u0011\u0012\uffff\u0001\u000f\u000f\uffff\u000a\u000a\u0007\uffff\u001a\u000a\u0004\uffff\u0001\u000a\u0001\uffff\u001a\u000a\u0001\u0012",
				"\u0001\u0013\u0001\u0014\u0002\uffff\u0001\u0015\u0012\uffff\u0001\u0013\u0036\uffff\u0001\u000a\u0023\uffff\u0001\u0012",
				"\u0001\u0017\u0001\u001b\u0002\uffff\u0001\u001c\u0012\uffff\u0001\u0017\u0036\uffff\u0001\u000a\u0023\uffff\u0001\u0012",
				"\u0001\u0010",
				"",
				"\u0001\u0016\u0001\u0014\u0002\uffff\u0001\u0015\u0012\uffff\u0001\u0016\u0036\uffff\u0001\u000a\u0023\uffff\u0001\u0012",
				"\u0001\u0017\u0001\u0018\u0002\uffff\u0001\u0019\u0012\uffff\u0001\u0017\u0036\uffff\u0001\u000a\u0023\uffff\u0001\u0012",
				"\u0001\u0014",
				"\u0001\u0016\u0001\u0014\u0002\uffff\u0001\u0015\u0012\uffff\u0001\u0016\u0036\uffff\u0001\u000a\u0023\uffff\u0001\u0012",
				"\u0001\u001a\u0001\u0014\u0002\uffff\u0001\u0015\u0012\uffff\u0001\u001a\u0036\uffff\u0001\u000a\u0023\uffff\u0001\u0012",
				"\u0001\u0017\u0001\u0018\u0002\uffff\u0001\u0019\u0012\uffff\u0001\u0017\u0036\uffff\u0001\u000a\u0023\uffff\u0001\u0012",
				"\u0001\u0018",
				"\u0001\u001a\u0001\u0014\u0002\uffff\u0001\u0015\u0012\uffff\u0001\u001a\u0036\uffff\u0001\u000a\u0023\uffff\u0001\u0012",
				"\u0001\u0017\u0001\u001d\u0002\uffff\u0001\u001e\u0012\uffff\u0001\u0017\u0036\uffff\u0001\u000a\u0023\uffff\u0001\u0012",
				"\u0001\u001b",
				"\u0001\u0017\u0001\u001d\u0002\uffff\u0001\u001e\u0012\uffff\u0001\u0017\u0036\uffff\u0001\u000a\u0023\uffff\u0001\u0012",
				"\u0001\u001d",
				"\u0001\u001f\u0001\u0008\u0002\uffff\u0001\u0009\u0012\uffff\u0001\u001f\u0020\uffff\u0016\u000a\u0001\u000b\u0003\u000a\u0004\uffff\u0001\u000a\u0001\uffff\u001a\u000a",
				"\u0001\u0023\u0001\u0008\u0002\uffff\u0001\u0009\u0012\uffff\u0001\u0023\u0020\uffff\u0016\u000a\u0001\u000b\u0003\u000a\u0004\uffff\u0001\u000a\u0001\uffff\u001a\u000a",
				"\u0001\u0020\u0001\u0021\u0002\uffff\u0001\u0022\u0012\uffff\u0001\u0020\u0020\uffff\u0016\u000a\u0001\u000b\u0003\u000a\u0004\uffff\u0001\u000a\u0001\uffff\u001a\u000a",
				"\u0001\u0021",
				"\u0001\u0023\u0001\u0008\u0002\uffff\u0001\u0009\u0012\uffff\u0001\u0023\u0020\uffff\u0016\u000a\u0001\u000b\u0003\u000a\u0004\uffff\u0001\u000a\u0001\uffff\u001a\u000a",
				"\u0001\u0020\u0001\u0026\u0002\uffff\u0001\u0027\u0012\uffff\u0001\u0020\u0020\uffff\u0016\u000a\u0001\u000b\u0003\u000a\u0004\uffff\u0001\u000a\u0001\uffff\u001a\u000a",
				"\u0001\u0024",
				"\u0001\u0020\u0001\u0026\u0002\uffff\u0001\u0027\u0012\uffff\u0001\u0020\u0020\uffff\u0016\u000a\u0001\u000b\u0003\u000a\u0004\uffff\u0001\u000a\u0001\uffff\u001a\u000a",
				"\u0001\u0026"
			};

		private static readonly short[] DFA7_eot = DFA.UnpackEncodedString(DFA7_eotS);
		private static readonly short[] DFA7_eof = DFA.UnpackEncodedString(DFA7_eofS);
		private static readonly char[] DFA7_min = DFA.UnpackEncodedStringToUnsignedChars(DFA7_minS);
		private static readonly char[] DFA7_max = DFA.UnpackEncodedStringToUnsignedChars(DFA7_maxS);
		private static readonly short[] DFA7_accept = DFA.UnpackEncodedString(DFA7_acceptS);
		private static readonly short[] DFA7_special = DFA.UnpackEncodedString(DFA7_specialS);
		private static readonly short[][] DFA7_transition;

		static DFA7()
		{
			int numStates = DFA7_transitionS.Length;
			DFA7_transition = new short[numStates][];
			for ( int i=0; i < numStates; i++ )
			{
				DFA7_transition[i] = DFA.UnpackEncodedString(DFA7_transitionS[i]);
			}
		}

		public DFA7(BaseRecognizer recognizer)
		{
			this.recognizer = recognizer;
			this.decisionNumber = 7;
			this.eot = DFA7_eot;
			this.eof = DFA7_eof;
			this.min = DFA7_min;
			this.max = DFA7_max;
			this.accept = DFA7_accept;
			this.special = DFA7_special;
			this.transition = DFA7_transition;
		}

		public override string Description
		{
			get { return "377:1: NEWWITHLITERAL : ( NEW ( NEWLINE | WHITESPACE )+ id= IDENTIFIER ( NEWLINE | WHITESPACE )+ WITH ( NEWLINE | WHITESPACE )* LEFTCURLYBR | NEW ( NEWLINE | WHITESPACE )+ WITH ( NEWLINE | WHITESPACE )* LEFTCURLYBR );"; }
		}

		public override void Error(NoViableAltException nvae)
		{
		}
	}


    private class DFA24 : DFA
    {
		private const string DFA24_eotS =
			"\u0002\uffff\u0001\u0005\u0001\uffff\u0001\u0005\u0001\uffff";
		private const string DFA24_eofS =
			"\u0006\uffff";
		private const string DFA24_minS =
			"\u0001\u002e\u0001\u0000\u0001\u002e\u0001\u0000\u0001\u002e\u0001\u0000";
		private const string DFA24_maxS =
			"\u0001\u0039\u0001\u0000\u0001\u0039\u0001\u0000\u0001\u0039\u0001\u0000";
		private const string DFA24_acceptS =
			"\u0001\uffff\u0001\u0002\u0001\uffff\u0001\u0001\u0001\uffff\u0001\u0003";
		private const string DFA24_specialS =
			"\u0006\uffff}>";
		private static readonly string[] DFA24_transitionS =
			{
				"\u0001\u0001\u0001\uffff\u000a\u0002",
				"",
				"\u0001\u0003\u0001\uffff\u000a\u0004",
				"",
				"\u0001\u0003\u0001\uffff\u000a\u0004",
				""
			};

		private static readonly short[] DFA24_eot = DFA.UnpackEncodedString(DFA24_eotS);
		private static readonly short[] DFA24_eof = DFA.UnpackEncodedString(DFA24_eofS);
		private static readonly char[] DFA24_min = DFA.UnpackEncodedStringToUnsignedChars(DFA24_minS);
		private static readonly char[] DFA24_max = DFA.UnpackEncodedStringToUnsignedChars(DFA24_maxS);
		private static readonly short[] DFA24_accept = DFA.UnpackEncodedString(DFA24_acceptS);
		private static readonly short[] DFA24_special = DFA.UnpackEncodedString(DFA24_specialS);
		private static readonly short[][] DFA24_transition;

		static DFA24()
		{
			int numStates = DFA24_transitionS.Length;
			DFA24_transition = new short[numStates][];
			for ( int i=0; i < numStates; i++ )
			{
				DFA24_transition[i] = DFA.UnpackEncodedString(DFA24_transitionS[i]);
			}
		}

		public DFA24(BaseRecognizer recognizer)
		{
			this.recognizer = recognizer;
			this.decisionNumber = 24;
			this.eot = DFA24_eot;
			this.eof = DFA24_eof;
			this.min = DFA24_min;
			this.max = DFA24_max;
			this.accept = DFA24_accept;
			this.special = DFA24_special;
			this.transition = DFA24_transition;
		}

		public override string Description
		{
			get { return "487:1: UNSIGNED_FLOAT : ( ( '0' .. '9' )+ '.' ( '0' .. '9' )* | '.' ( '0' .. '9' )+ | ( '0' .. '9' )+ );"; }
		}

		public override void Error(NoViableAltException nvae)
		{
		}
	}


    private class DFA33 : DFA
    {
		private const string DFA33_eotS =
			"\u0004\uffff\u0001\u02a4\u0007\uffff\u0001\u02a0\u0001\u029f\u0002\u029d\u0001\uffff\u0001\u029a\u0001\uffff\u0001\u0297\u0001\uffff\u0009\u001e\u0001\uffff\u000b\u001e\u0001\u002e\u0001\uffff\u0002\u002e\u0001\uffff\u0007\u002e\u0001\uffff\u0004\u001e\u0001\u003c\u0001\uffff\u0003\u001e\u0001\u0041\u0001\uffff\u0002\u001e\u0001\u0045\u0001\uffff\u000d\u001e\u0001\u0054\u0001\uffff\u0005\u001e\u0001\u005b\u0001\uffff\u0001\u005d\u0001\uffff\u0008\u001e\u0001\u0067\u0001\uffff\u0001\u001e\u0001\u006a\u0001\uffff\u0005\u001e\u0001\u0071\u0001\uffff\u000b\u001e\u0001\u007e\u0001\uffff\u0005\u001e\u0001\u0085\u0001\uffff\u0003\u001e\u0001\u008a\u0001\uffff\u0001\u001e\u0001\u008d\u0001\uffff\u0001\u001e\u0001\u0090\u0001\uffff\u0002\u001e\u0001\u0095\u0001\u001e\u0001\uffff\u0002\u001e\u0001\u0099\u0001\uffff\u0009\u001e\u0001\u00a4\u0001\uffff\u000a\u001e\u0001\u00b0\u0001\uffff\u000c\u001e\u0001\u00be\u0001\uffff\u0001\u00c1\u0001\u001e\u0001\uffff\u0001\u001e\u0004\u00c8\u0001\u001e\u0001\uffff\u0006\u001e\u0001\u00d0\u0001\uffff\u0005\u001e\u0001\u00d7\u0001\uffff\u0008\u001e\u0001\u00e1\u0001\uffff\u0004\u00c8\u0001\uffff\u0009\u00c8\u0004\u001e\u0001\u00f6\u0001\u001e\u0001\uffff\u0005\u001e\u0001\u00fd\u0001\uffff\u0001\u0101\u0002\u001e\u0001\uffff\u0002\u001e\u0001\u0105\u0001\uffff\u0001\u0107\u0001\uffff\u0004\u010c\u0001\uffff\u0014\u010c\u0001\uffff\u0027\u010c\u000d\u001e\u0001\u0157\u0001\uffff\u0007\u001e\u0001\u0160\u0001\uffff\u0001\u0163\u0001\u001e\u0001\uffff\u0007\u001e\u0001\u016c\u0001\uffff\u000e\u001e\u0001\u017c\u0001\uffff\u0004\u001e\u0001\u0182\u0001\uffff\u0001\u0184\u0001\uffff\u000e\u001e\u0001\u0194\u0001\uffff\u000d\u001e\u0001\u01a3\u0001\uffff\u0001\u01a5\u0001\uffff\u0001\u01aa\u0003\u001e\u0001\uffff\u000a\u001e\u0001\u01b6\u0001\uffff\u0003\u001e\u0001\u01bd\u0002\u001e\u0001\uffff\u0009\u001e\u0001\u01c8\u0001\uffff\u0001\u001e\u0001\u01cb\u0001\uffff\u0009\u001e\u0001\u01d6\u0001\uffff\u0008\u001e\u0001\u01e0\u0001\uffff\u0009\u001e\u0001\u01eb\u0001\uffff\u000f\u001e\u0001\u01fc\u0001\uffff\u0001\u001e\u0001\u01ff\u0001\uffff\u0002\u001e\u0001\u005b\u0009\u001e\u0001\u020d\u0001\uffff\u000a\u001e\u0001\u0219\u0001\uffff\u0002\u001e\u0001\u021d\u0001\uffff\u0002\u001e\u0001\u0221\u0001\uffff\u0008\u001e\u0001\u022b\u0001\uffff\u0005\u001e\u0001\u0233\u0001\u001e\u0001\uffff\u0006\u001e\u0001\u023b\u0001\uffff\u0007\u001e\u0001\u0244\u0001\uffff\u000e\u001e\u0001\u0254\u0001\uffff\u0002\u001e\u0001\u0258\u0001\uffff\u000b\u001e\u0001\u0265\u0001\uffff\u000b\u001e\u0001\u0272\u0001\uffff\u0004\u001e\u0001\u0278\u0001\uffff\u0001\u027a\u0001\uffff\u0001\u027c\u0001\uffff\u0017\u001e\u0001\u0295\u0007\uffff\u0001\u029d\u0004\uffff\u0003\u02a4\u0001\uffff\u000d\u02a4\u0001\uffff\u0011\u02a4\u0001\uffff\u0012\u02a4\u0001\uffff\u000f\u02a4";
		private const string DFA33_eofS =
			"\u02e7\uffff";
		private const string DFA33_minS =
			"\u0001\u0009\u0003\u0000\u0001\u002e\u0007\u0000\u0001\u0030\u0001\u002a\u0002\u002e\u0001\u0000\u0001\u003d\u0001\u0000\u0001\u003d\u0001\u0000\u0009\u0030\u0001\u0000\u000b\u0030\u0001\u002d\u0001\u0000\u0002\u002d\u0001\u0000\u0004\u002d\u0001\u0030\u0001\u002d\u0001\u0030\u0001\u0000\u0005\u0030\u0001\u0000\u0004\u0030\u0001\u0000\u0003\u0030\u0001\u0000\u000e\u0030\u0001\u0000\u0006\u0030\u0001\u0000\u0001\u0030\u0001\u0000\u0009\u0030\u0001\u0000\u0002\u0030\u0001\u0000\u0006\u0030\u0001\u0000\u000c\u0030\u0001\u0000\u0006\u0030\u0001\u0000\u0004\u0030\u0001\u0000\u0002\u0030\u0001\u0000\u0002\u0030\u0001\u0000\u0004\u0030\u0001\u0000\u0003\u0030\u0001\u0000\u000a\u0030\u0001\u0000\u000b\u0030\u0001\u0000\u000d\u0030\u0001\u0000\u0002\u0030\u0001\u0000\u0001\u0030\u0003\u0009\u0001\u000a\u0001\u0030\u0001\u0000\u0007\u0030\u0001\u0000\u0006\u0030\u0001\u0000\u0009\u0030\u0001\u0000\u0002\u0009\u0001\u000a\u0001\u0079\u0001\u0000\u0003\u0009\u0001\u000a\u0002\u0009\u0001\u000a\u0001\u0009\u0001\u000a\u0006\u0030\u0001\u0000\u0006\u0030\u0001\u0000\u0003\u0030\u0001\u0000\u0003\u0030\u0001\u0000\u0001\u0030\u0001\u0000\u0003\u0009\u0001\u000a\u0001\u0000\u0002\u0009\u0001\u000a\u0004\u0009\u0001\u000a\u0004\u0009\u0001\u000a\u0001\u0069\u0001\u0074\u0001\u0068\u0003\u0009\u0001\u000a\u0001\u0000\u0002\u0009\u0001\u000a\u0003\u0009\u0001\u000a\u0002\u0009\u0001\u000a\u0001\u0009\u0001\u000a\u0005\u0009\u0001\u000a\u0002\u0009\u0001\u000a\u0003\u0009\u0001\u000a\u0002\u0009\u0001\u000a\u0001\u0009\u0001\u000a\u0003\u0009\u0001\u000a\u0002\u0009\u0001\u000a\u0001\u0009\u0001\u000a\u000e\u0030\u0001\u0000\u0008\u0030\u0001\u0000\u0002\u0030\u0001\u0000\u0008\u0030\u0001\u0000\u000f\u0030\u0001\u0000\u0005\u0030\u0001\u0000\u0001\u0030\u0001\u0000\u000f\u0030\u0001\u0000\u000e\u0030\u0001\u0000\u0001\u0030\u0001\u0000\u0004\u0030\u0001\u0000\u000b\u0030\u0001\u0000\u0006\u0030\u0001\u0000\u000a\u0030\u0001\u0000\u0002\u0030\u0001\u0000\u000a\u0030\u0001\u0000\u0009\u0030\u0001\u0000\u000a\u0030\u0001\u0000\u0010\u0030\u0001\u0000\u0002\u0030\u0001\u0000\u000d\u0030\u0001\u0000\u000b\u0030\u0001\u0000\u0003\u0030\u0001\u0000\u0003\u0030\u0001\u0000\u0009\u0030\u0001\u0000\u0007\u0030\u0001\u0000\u0007\u0030\u0001\u0000\u0008\u0030\u0001\u0000\u000f\u0030\u0001\u0000\u0003\u0030\u0001\u0000\u000c\u0030\u0001\u0000\u000c\u0030\u0001\u0000\u0005\u0030\u0001\u0000\u0001\u0030\u0001\u0000\u0001\u0030\u0001\u0000\u0018\u0030\u0007\u0000\u0001\u002e\u0004\u0000\u0001\u0030\u0002\u002d\u0001\u0000\u0001\u002e\u0001\u003a\u0001\u002d\u0001\u002e\u0001\u0030\u0002\u002e\u0002\u003a\u0001\u002e\u0001\u0030\u0002\u0023\u0001\u0000\u0004\u0023\u0002\u003a\u0001\u002d\u0001\u0030\u0002\u002d\u0001\u002e\u0002\u002d\u0001\u0030\u0003\u0009\u0001\u0000\u0003\u0009\u0001\u0030\u0002\u002e\u0002\u003a\u0001\u002e\u0001\u0030\u0002\u002e\u0002\u003a\u0001\u002e\u0001\u0030\u0002\u0023\u0001\u0000\u0004\u0023\u0004\u003a\u0002\u0009\u0002\u002d\u0003\u003a";
		private const string DFA33_maxS =
			"\u0001\u007d\u0003\u0000\u0001\u0039\u0007\u0000\u0001\u0039\u0001\u002f\u0002\u0039\u0001\u0000\u0001\u003e\u0001\u0000\u0001\u003d\u0001\u0000\u0009\u007a\u0001\u0000\u000b\u007a\u0001\u0066\u0001\u0000\u0002\u0066\u0001\u0000\u0004\u0066\u0001\u007d\u0001\u0066\u0001\u007d\u0001\u0000\u0005\u007a\u0001\u0000\u0004\u007a\u0001\u0000\u0003\u007a\u0001\u0000\u000e\u007a\u0001\u0000\u0006\u007a\u0001\u0000\u0001\u007a\u0001\u0000\u0009\u007a\u0001\u0000\u0002\u007a\u0001\u0000\u0006\u007a\u0001\u0000\u000c\u007a\u0001\u0000\u0006\u007a\u0001\u0000\u0004\u007a\u0001\u0000\u0002\u007a\u0001\u0000\u0002\u007a\u0001\u0000\u0004\u007a\u0001\u0000\u0003\u007a\u0001\u0000\u000a\u007a\u0001\u0000\u000b\u007a\u0001\u0000\u000d\u007a\u0001\u0000\u0002\u007a\u0001\u0000\u0002\u007a\u0002\u0042\u0001\u000a\u0001\u007a\u0001\u0000\u0007\u007a\u0001\u0000\u0006\u007a\u0001\u0000\u0009\u007a\u0001\u0000\u0002\u0042\u0001\u000a\u0001\u0079\u0001\u0000\u0003\u0042\u0001\u000a\u0002\u0042\u0001\u000a\u0001\u0042\u0001\u000a\u0006\u007a\u0001\u0000\u0006\u007a\u0001\u0000\u0003\u007a\u0001\u0000\u0003\u007a\u0001\u0000\u0001\u007a\u0001\u0000\u0003\u007a\u0001\u000a\u0001\u0000\u0002\u007a\u0001\u000a\u0002\u007a\u0002\u0057\u0001\u000a\u0002\u007a\u0002\u0057\u0001\u000a\u0001\u0069\u0001\u0074\u0001\u0068\u0003\u007b\u0001\u000a\u0001\u0000\u0002\u007b\u0001\u000a\u0003\u0057\u0001\u000a\u0002\u0057\u0001\u000a\u0001\u0057\u0001\u000a\u0002\u007a\u0003\u007b\u0001\u000a\u0002\u007b\u0001\u000a\u0003\u007b\u0001\u000a\u0002\u007b\u0001\u000a\u0001\u007b\u0001\u000a\u0003\u007a\u0001\u000a\u0002\u007a\u0001\u000a\u0001\u007a\u0001\u000a\u000e\u007a\u0001\u0000\u0008\u007a\u0001\u0000\u0002\u007a\u0001\u0000\u0008\u007a\u0001\u0000\u000f\u007a\u0001\u0000\u0005\u007a\u0001\u0000\u0001\u007a\u0001\u0000\u000f\u007a\u0001\u0000\u000e\u007a\u0001\u0000\u0001\u007a\u0001\u0000\u0004\u007a\u0001\u0000\u000b\u007a\u0001\u0000\u0006\u007a\u0001\u0000\u000a\u007a\u0001\u0000\u0002\u007a\u0001\u0000\u000a\u007a\u0001\u0000\u0009\u007a\u0001\u0000\u000a\u007a\u0001\u0000\u0010\u007a\u0001\u0000\u0002\u007a\u0001\u0000\u000d\u007a\u0001\u0000\u000b\u007a\u0001\u0000\u0003\u007a\u0001\u0000\u0003\u007a\u0001\u0000\u0009\u007a\u0001\u0000\u0007\u007a\u0001\u0000\u0007\u007a\u0001\u0000\u0008\u007a\u0001\u0000\u000f\u007a\u0001\u0000\u0003\u007a\u0001\u0000\u000c\u007a\u0001\u0000\u000c\u007a\u0001\u0000\u0005\u007a\u0001\u0000\u0001\u007a\u0001\u0000\u0001\u007a\u0001\u0000\u0018\u007a\u0007\u0000\u0001\u0039\u0004\u0000\u0001\u0039\u0002\u003a\u0001\u0000\u0001\u0039\u0002\u003a\u0002\u0039\u0004\u003a\u0004\u0039\u0001\u0000\u0004\u0023\u0002\u003a\u0005\u0039\u0002\u002d\u0004\u0039\u0001\u0000\u0002\u0023\u0002\u0039\u0004\u003a\u0002\u0039\u0004\u003a\u0004\u0039\u0001\u0000\u0004\u0023\u0004\u003a\u0002\u0023\u0002\u002d\u0003\u003a";
		private const string DFA33_acceptS =
			"\u0001\uffff\u0001\u0062\u0001\u0061\u0001\u0059\u0001\uffff\u0001\u0036\u0001\u001e\u0001\u0044\u0001\u0037\u0001\u0041\u0001\u0052\u0001\u0035\u0004\uffff\u0001\u0053\u0001\uffff\u0001\u0011\u0001\uffff\u0001\u0054\u0009\uffff\u0001\u0060\u000c\uffff\u0001\u0043\u0002\uffff\u0001\u001d\u0007\uffff\u0001\u0058\u0005\uffff\u0001\u004b\u0004\uffff\u0001\u0051\u0003\uffff\u0001\u0050\u000e\uffff\u0001\u004f\u0006\uffff\u0001\u0057\u0001\uffff\u0001\u004e\u0009\uffff\u0001\u002e\u0002\uffff\u0001\u004d\u0006\uffff\u0001\u004c\u000c\uffff\u0001\u002d\u0006\uffff\u0001\u004a\u0004\uffff\u0001\u0049\u0002\uffff\u0001\u0048\u0002\uffff\u0001\u0047\u0004\uffff\u0001\u0045\u0003\uffff\u0001\u0046\u000a\uffff\u0001\u0042\u000b\uffff\u0001\u002c\u000d\uffff\u0001\u0040\u0002\uffff\u0001\u003c\u0006\uffff\u0001\u003d\u0007\uffff\u0001\u003e\u0006\uffff\u0001\u002b\u0009\uffff\u0001\u003f\u0004\uffff\u0001\u0055\u000f\uffff\u0001\u005d\u0006\uffff\u0001\u0029\u0003\uffff\u0001\u0039\u0003\uffff\u0001\u003b\u0001\uffff\u0001\u003a\u0004\uffff\u0001\u0038\u0014\uffff\u0001\u0056\u0035\uffff\u0001\u0028\u0008\uffff\u0001\u0027\u0002\uffff\u0001\u0034\u0008\uffff\u0001\u0026\u000f\uffff\u0001\u0033\u0005\uffff\u0001\u0032\u0001\uffff\u0001\u0031\u000f\uffff\u0001\u002f\u000e\uffff\u0001\u0023\u0001\uffff\u0001\u0020\u0004\uffff\u0001\u0018\u000b\uffff\u0001\u002a\u0006\uffff\u0001\u0019\u000a\uffff\u0001\u001b\u0002\uffff\u0001\u001a\u000a\uffff\u0001\u001c\u0009\uffff\u0001\u0016\u000a\uffff\u0001\u0025\u0010\uffff\u0001\u0013\u0002\uffff\u0001\u0012\u000d\uffff\u0001\u0010\u000b\uffff\u0001\u0024\u0003\uffff\u0001\u000c\u0003\uffff\u0001\u000b\u0009\uffff\u0001\u0022\u0007\uffff\u0001\u0009\u0007\uffff\u0001\u000a\u0008\uffff\u0001\u0008\u000f\uffff\u0001\u0007\u0003\uffff\u0001\u0006\u000c\uffff\u0001\u0021\u000c\uffff\u0001\u0005\u0005\uffff\u0001\u0004\u0001\uffff\u0001\u0003\u0001\uffff\u0001\u0002\u0018\uffff\u0001\u0001\u0001\u0015\u0001\u0014\u0001\u0030\u0001\u000d\u0001\u001f\u0001\u005f\u0001\uffff\u0001\u005e\u0001\u0063\u0001\u000e\u0001\u000f\u0003\uffff\u0001\u0017\u000d\uffff\u0001\u005c\u0011\uffff\u0001\u005b\u0012\uffff\u0001\u005a\u000f\uffff";
		private const string DFA33_specialS =
			"\u02e7\uffff}>";
		private static readonly string[] DFA33_transitionS =
			{
				"\u0001\u0001\u0001\u0002\u0002\uffff\u0001\u0002\u0012\uffff\u0001\u0001\u0001\uffff\u0001\u0003\u0001\u0004\u0001\uffff\u0001\u0005\u0001\uffff\u0001\u0003\u0001\u0006\u0001\u0007\u0001\u0008\u0001\u0009\u0001\u000a\u0001\u000b\u0001\u000c\u0001\u000d\u0001\u000e\u0009\u000f\u0001\u0010\u0001\uffff\u0001\u0011\u0001\u0012\u0001\u0013\u0001\uffff\u0001\u0014\u0001\u0015\u0001\u0016\u0001\u0017\u0001\u0018\u0001\u0019\u0001\u001a\u0001\u001b\u0001\u001c\u0001\u001d\u0002\u001e\u0001\u001f\u0001\u0020\u0001\u0021\u0001\u0022\u0001\u0023\u0001\u0024\u0001\u001e\u0001\u0025\u0001\u0026\u0001\u001e\u0001\u0027\u0001\u0028\u0003\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0012\u001e\u0001\u0029\u0007\u001e\u0001\u002a\u0001\uffff\u0001\u002b",
				"",
				"",
				"",
				"\u0001\u02a1\u0001\uffff\u0001\u02a2\u0009\u02a3",
				"",
				"",
				"",
				"",
				"",
				"",
				"",
				"\u000a\u029b",
				"\u0001\u029e\u0004\uffff\u0001\u029e",
				"\u0001\u029b\u0001\uffff\u000a\u029b",
				"\u0001\u029b\u0001\uffff\u000a\u029c",
				"",
				"\u0001\u0298\u0001\u0299",
				"",
				"\u0001\u0296",
				"",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0006\u001e\u0001\u0273\u0006\u001e\u0001\u0274\u0004\u001e\u0001\u0275\u0002\u001e\u0001\u0276\u0004\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0008\u001e\u0001\u0255\u0005\u001e\u0001\u0256\u0009\u001e\u0001\u0257\u0001\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u000e\u001e\u0001\u022c\u000b\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0001\u020e\u0003\u001e\u0001\u020f\u0003\u001e\u0001\u0210\u0011\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u000d\u001e\u0001\u0203\u000c\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0001\u01ec\u0010\u001e\u0001\u01ed\u0002\u001e\u0001\u01ee\u0005\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0014\u001e\u0001\u01e1\u0005\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0001\u01d7\u0019\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u000d\u001e\u0001\u01a6\u000c\u001e",
				"",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0008\u001e\u0001\u0185\u0005\u001e\u0001\u0186\u000b\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0001\u0149\u0003\u001e\u0001\u014a\u0003\u001e\u0001\u014b\u0005\u001e\u0001\u014c\u0005\u001e\u0001\u014d\u0005\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0004\u001e\u0001\u00f0\u0009\u001e\u0001\u00f1\u0005\u001e\u0001\u00f2\u0005\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0011\u001e\u0001\u00bf\u0008\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0001\u00a5\u000a\u001e\u0001\u00a6\u000e\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0014\u001e\u0001\u009a\u0005\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0004\u001e\u0001\u006b\u0005\u001e\u0001\u006c\u0003\u001e\u0001\u006d\u0004\u001e\u0001\u006e\u0001\u006f\u0005\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0001\u0055\u0007\u001e\u0001\u0056\u0005\u001e\u0001\u0057\u0002\u001e\u0001\u0058\u0008\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0004\u001e\u0001\u0046\u0015\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0007\u001e\u0001\u003d\u0001\u003e\u0011\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0013\u001e\u0001\u0037\u0006\u001e",
				"\u0001\u002c\u0002\uffff\u000a\u002d\u0007\uffff\u0006\u002d\u001a\uffff\u0006\u002d",
				"",
				"\u0001\u002f\u0002\uffff\u000a\u0030\u0007\uffff\u0006\u0030\u001a\uffff\u0006\u0030",
				"\u0001\u002c\u0002\uffff\u000a\u002d\u0007\uffff\u0006\u002d\u001a\uffff\u0006\u002d",
				"",
				"\u0001\u0031\u0002\uffff\u000a\u0032\u0007\uffff\u0006\u0032\u001a\uffff\u0006\u0032",
				"\u0001\u002f\u0002\uffff\u000a\u0030\u0007\uffff\u0006\u0030\u001a\uffff\u0006\u0030",
				"\u0001\u0033\u0002\uffff\u000a\u0034\u0007\uffff\u0006\u0034\u001a\uffff\u0006\u0034",
				"\u0001\u0031\u0002\uffff\u000a\u0032\u0007\uffff\u0006\u0032\u001a\uffff\u0006\u0032",
				"\u000a\u0035\u0007\uffff\u0006\u0035\u001a\uffff\u0006\u0035\u0016\uffff\u0001\u0036",
				"\u0001\u0033\u0002\uffff\u000a\u0034\u0007\uffff\u0006\u0034\u001a\uffff\u0006\u0034",
				"\u000a\u0035\u0007\uffff\u0006\u0035\u001a\uffff\u0006\u0035\u0016\uffff\u0001\u0036",
				"",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0011\u001e\u0001\u0038\u0008\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0008\u001e\u0001\u0039\u0011\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u000d\u001e\u0001\u003a\u000c\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0006\u001e\u0001\u003b\u0013\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u001a\u001e",
				"",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0004\u001e\u0001\u0042\u0015\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0013\u001e\u0001\u003f\u0006\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0007\u001e\u0001\u0040\u0012\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u001a\u001e",
				"",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0011\u001e\u0001\u0043\u0008\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0004\u001e\u0001\u0044\u0015\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u001a\u001e",
				"",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0011\u001e\u0001\u0047\u0008\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0012\u001e\u0001\u0048\u0007\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0008\u001e\u0001\u0049\u0011\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u000e\u001e\u0001\u004a\u000b\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u000d\u001e\u0001\u004b\u000c\u001e",
				"\u000a\u001e\u0007\uffff\u0008\u001e\u0001\u004c\u0011\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u001a\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u000d\u001e\u0001\u004d\u000c\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0005\u001e\u0001\u004e\u0014\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u000e\u001e\u0001\u004f\u000b\u001e",
				"\u000a\u001e\u0007\uffff\u000e\u001e\u0001\u0050\u000b\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u001a\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u000d\u001e\u0001\u0051\u000c\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u000b\u001e\u0001\u0052\u000e\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0018\u001e\u0001\u0053\u0001\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u001a\u001e",
				"",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u000a\u001e\u0001\u0068\u000f\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u000c\u001e\u0001\u005e\u000d\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u000f\u001e\u0001\u005c\u000a\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0014\u001e\u0001\u0059\u0005\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0004\u001e\u0001\u005a\u0015\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u001a\u001e",
				"",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u001a\u001e",
				"",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0004\u001e\u0001\u005f\u0015\u001e",
				"\u000a\u001e\u0007\uffff\u000b\u001e\u0001\u0060\u000e\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u001a\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0008\u001e\u0001\u0061\u0011\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0013\u001e\u0001\u0062\u0006\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0004\u001e\u0001\u0063\u0015\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0011\u001e\u0001\u0064\u0008\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0001\u0065\u0019\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u000b\u001e\u0001\u0066\u000e\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u001a\u001e",
				"",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0004\u001e\u0001\u0069\u0015\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u001a\u001e",
				"",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u000b\u001e\u0001\u008e\u0007\u001e\u0001\u008f\u0006\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0008\u001e\u0001\u008b\u0011\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0014\u001e\u0001\u0086\u0005\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0001\u0072\u0010\u001e\u0001\u0073\u0008\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u000c\u001e\u0001\u0070\u000d\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u001a\u001e",
				"",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0013\u001e\u0001\u007f\u0006\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0008\u001e\u0001\u0074\u0011\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u000d\u001e\u0001\u0075\u000c\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0006\u001e\u0001\u0076\u0013\u001e",
				"\u000a\u001e\u0007\uffff\u000b\u001e\u0001\u0077\u000e\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u001a\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0008\u001e\u0001\u0078\u0011\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0013\u001e\u0001\u0079\u0006\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0004\u001e\u0001\u007a\u0015\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0011\u001e\u0001\u007b\u0008\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0001\u007c\u0019\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u000b\u001e\u0001\u007d\u000e\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u001a\u001e",
				"",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0004\u001e\u0001\u0080\u0015\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u000c\u001e\u0001\u0081\u000d\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0004\u001e\u0001\u0082\u0015\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u000d\u001e\u0001\u0083\u000c\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0013\u001e\u0001\u0084\u0006\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u001a\u001e",
				"",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0011\u001e\u0001\u0087\u0008\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0002\u001e\u0001\u0088\u0017\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0004\u001e\u0001\u0089\u0015\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u001a\u001e",
				"",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u000f\u001e\u0001\u008c\u000a\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u001a\u001e",
				"",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0004\u001e\u0001\u0091\u0015\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u001a\u001e",
				"",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0002\u001e\u0001\u0092\u0017\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0013\u001e\u0001\u0093\u0006\u001e",
				"\u000a\u001e\u0007\uffff\u000b\u001e\u0001\u0094\u000e\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u001a\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0008\u001e\u0001\u0096\u0011\u001e",
				"",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0012\u001e\u0001\u0097\u0007\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0013\u001e\u0001\u0098\u0006\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u001a\u001e",
				"",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0004\u001e\u0001\u009b\u0015\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0011\u001e\u0001\u009c\u0008\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0018\u001e\u0001\u009d\u0001\u001e",
				"\u000a\u001e\u0007\uffff\u000e\u001e\u0001\u009e\u000b\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u001a\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u000f\u001e\u0001\u009f\u000a\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0013\u001e\u0001\u00a0\u0006\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0008\u001e\u0001\u00a1\u0011\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u000e\u001e\u0001\u00a2\u000b\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u000d\u001e\u0001\u00a3\u000c\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u001a\u001e",
				"",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0011\u001e\u0001\u00b1\u0008\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0014\u001e\u0001\u00a7\u0005\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0012\u001e\u0001\u00a8\u0007\u001e",
				"\u000a\u001e\u0007\uffff\u000b\u001e\u0001\u00a9\u000e\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u001a\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0008\u001e\u0001\u00aa\u0011\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0013\u001e\u0001\u00ab\u0006\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0004\u001e\u0001\u00ac\u0015\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0011\u001e\u0001\u00ad\u0008\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0001\u00ae\u0019\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u000b\u001e\u0001\u00af\u000e\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u001a\u001e",
				"",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0001\u00b2\u0019\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u000c\u001e\u0001\u00b3\u000d\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0004\u001e\u0001\u00b4\u0015\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0013\u001e\u0001\u00b5\u0006\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0004\u001e\u0001\u00b6\u0015\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0011\u001e\u0001\u00b7\u0008\u001e",
				"\u000a\u001e\u0007\uffff\u0001\u00b8\u0019\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u001a\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0002\u001e\u0001\u00b9\u0017\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0002\u001e\u0001\u00ba\u0017\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0004\u001e\u0001\u00bb\u0015\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0012\u001e\u0001\u00bc\u0007\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0012\u001e\u0001\u00bd\u0007\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u001a\u001e",
				"",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0003\u001e\u0001\u00c0\u0016\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0004\u001e\u0001\u00c2\u0015\u001e",
				"",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0011\u001e\u0001\u00c3\u0008\u001e",
				"\u0001\u00c4\u0001\u00c5\u0002\uffff\u0001\u00c6\u0012\uffff\u0001\u00c4\u000f\uffff\u000a\u001e\u0007\uffff\u0001\u001e\u0001\u00c7\u0018\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u001a\u001e",
				"\u0001\u00e2\u0001\u00e3\u0002\uffff\u0001\u00e4\u0012\uffff\u0001\u00e2\u0021\uffff\u0001\u00e5",
				"\u0001\u00e8\u0001\u00ec\u0002\uffff\u0001\u00ed\u0012\uffff\u0001\u00e8\u0021\uffff\u0001\u00e5",
				"\u0001\u00c5",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0018\u001e\u0001\u00c9\u0001\u001e",
				"",
				"\u000a\u001e\u0007\uffff\u0004\u001e\u0001\u00ca\u0006\u001e\u0001\u00cb\u0001\u001e\u0001\u00cc\u000c\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u001a\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0017\u001e\u0001\u00d8\u0002\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0008\u001e\u0001\u00d1\u0011\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u000e\u001e\u0001\u00cd\u000b\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0003\u001e\u0001\u00ce\u0016\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0004\u001e\u0001\u00cf\u0015\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u001a\u001e",
				"",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0013\u001e\u0001\u00d2\u0006\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0004\u001e\u0001\u00d3\u0015\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0011\u001e\u0001\u00d4\u0008\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0001\u00d5\u0019\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u000b\u001e\u0001\u00d6\u000e\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u001a\u001e",
				"",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u000f\u001e\u0001\u00d9\u000a\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0011\u001e\u0001\u00da\u0008\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0004\u001e\u0001\u00db\u0015\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0012\u001e\u0001\u00dc\u0007\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0012\u001e\u0001\u00dd\u0007\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0008\u001e\u0001\u00de\u0011\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u000e\u001e\u0001\u00df\u000b\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u000d\u001e\u0001\u00e0\u000c\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u001a\u001e",
				"",
				"\u0001\u00e7\u0001\u00e3\u0002\uffff\u0001\u00e4\u0012\uffff\u0001\u00e7\u0021\uffff\u0001\u00e5",
				"\u0001\u00e8\u0001\u00e9\u0002\uffff\u0001\u00ea\u0012\uffff\u0001\u00e8\u0021\uffff\u0001\u00e5",
				"\u0001\u00e3",
				"\u0001\u00e6",
				"",
				"\u0001\u00e7\u0001\u00e3\u0002\uffff\u0001\u00e4\u0012\uffff\u0001\u00e7\u0021\uffff\u0001\u00e5",
				"\u0001\u00eb\u0001\u00e3\u0002\uffff\u0001\u00e4\u0012\uffff\u0001\u00eb\u0021\uffff\u0001\u00e5",
				"\u0001\u00e8\u0001\u00e9\u0002\uffff\u0001\u00ea\u0012\uffff\u0001\u00e8\u0021\uffff\u0001\u00e5",
				"\u0001\u00e9",
				"\u0001\u00eb\u0001\u00e3\u0002\uffff\u0001\u00e4\u0012\uffff\u0001\u00eb\u0021\uffff\u0001\u00e5",
				"\u0001\u00e8\u0001\u00ee\u0002\uffff\u0001\u00ef\u0012\uffff\u0001\u00e8\u0021\uffff\u0001\u00e5",
				"\u0001\u00ec",
				"\u0001\u00e8\u0001\u00ee\u0002\uffff\u0001\u00ef\u0012\uffff\u0001\u00e8\u0021\uffff\u0001\u00e5",
				"\u0001\u00ee",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0016\u001e\u0001\u0108\u0003\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0013\u001e\u0001\u00fe\u0006\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u000b\u001e\u0001\u00f3\u000e\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u000b\u001e\u0001\u00f4\u000e\u001e",
				"\u000a\u001e\u0007\uffff\u000b\u001e\u0001\u00f5\u000e\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u001a\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0008\u001e\u0001\u00f7\u0011\u001e",
				"",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0013\u001e\u0001\u00f8\u0006\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0004\u001e\u0001\u00f9\u0015\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0011\u001e\u0001\u00fa\u0008\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0001\u00fb\u0019\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u000b\u001e\u0001\u00fc\u000e\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u001a\u001e",
				"",
				"\u000a\u001e\u0007\uffff\u0008\u001e\u0001\u00ff\u0002\u001e\u0001\u0100\u000e\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u001a\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u000d\u001e\u0001\u0106\u000c\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0008\u001e\u0001\u0102\u0011\u001e",
				"",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u000a\u001e\u0001\u0103\u000f\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0004\u001e\u0001\u0104\u0015\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u001a\u001e",
				"",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u001a\u001e",
				"",
				"\u0001\u0109\u0001\u010a\u0002\uffff\u0001\u010b\u0012\uffff\u0001\u0109\u000f\uffff\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u001a\u001e",
				"\u0001\u010d\u0001\u010e\u0002\uffff\u0001\u010f\u0012\uffff\u0001\u010d\u0020\uffff\u0016\u0110\u0001\u0111\u0003\u0110\u0004\uffff\u0001\u0110\u0001\uffff\u001a\u0110",
				"\u0001\u0141\u0001\u0145\u0002\uffff\u0001\u0146\u0012\uffff\u0001\u0141\u0020\uffff\u0016\u0110\u0001\u0111\u0003\u0110\u0004\uffff\u0001\u0110\u0001\uffff\u001a\u0110",
				"\u0001\u010a",
				"",
				"\u0001\u0140\u0001\u010e\u0002\uffff\u0001\u010f\u0012\uffff\u0001\u0140\u0020\uffff\u0016\u0110\u0001\u0111\u0003\u0110\u0004\uffff\u0001\u0110\u0001\uffff\u001a\u0110",
				"\u0001\u0141\u0001\u0142\u0002\uffff\u0001\u0143\u0012\uffff\u0001\u0141\u0020\uffff\u0016\u0110\u0001\u0111\u0003\u0110\u0004\uffff\u0001\u0110\u0001\uffff\u001a\u0110",
				"\u0001\u010e",
				"\u0001\u0112\u0001\u0113\u0002\uffff\u0001\u0114\u0012\uffff\u0001\u0112\u000f\uffff\u000a\u0115\u0007\uffff\u001a\u0116\u0004\uffff\u0001\u0116\u0001\uffff\u001a\u0116",
				"\u0001\u0112\u0001\u0113\u0002\uffff\u0001\u0114\u0012\uffff\u0001\u0112\u000f\uffff\u000a\u0115\u0007\uffff\u001a\u0116\u0004\uffff\u0001\u0116\u0001\uffff\u0008\u0116\u0001\u012e\u0011\u0116",
				"\u0001\u0117\u0001\u0118\u0002\uffff\u0001\u0119\u0012\uffff\u0001\u0117\u0036\uffff\u0001\u011a",
				"\u0001\u0126\u0001\u012a\u0002\uffff\u0001\u012b\u0012\uffff\u0001\u0126\u0036\uffff\u0001\u011a",
				"\u0001\u0113",
				"\u0001\u0112\u0001\u0113\u0002\uffff\u0001\u0114\u0012\uffff\u0001\u0112\u000f\uffff\u000a\u0115\u0007\uffff\u001a\u0116\u0004\uffff\u0001\u0116\u0001\uffff\u001a\u0116",
				"\u0001\u0112\u0001\u0113\u0002\uffff\u0001\u0114\u0012\uffff\u0001\u0112\u000f\uffff\u000a\u0115\u0007\uffff\u001a\u0116\u0004\uffff\u0001\u0116\u0001\uffff\u001a\u0116",
				"\u0001\u0125\u0001\u0118\u0002\uffff\u0001\u0119\u0012\uffff\u0001\u0125\u0036\uffff\u0001\u011a",
				"\u0001\u0126\u0001\u0127\u0002\uffff\u0001\u0128\u0012\uffff\u0001\u0126\u0036\uffff\u0001\u011a",
				"\u0001\u0118",
				"\u0001\u011b",
				"\u0001\u011c",
				"\u0001\u011d",
				"\u0001\u011e\u0001\u011f\u0002\uffff\u0001\u0120\u0012\uffff\u0001\u011e\u005a\uffff\u0001\u0121",
				"\u0001\u0122\u0001\u011f\u0002\uffff\u0001\u0120\u0012\uffff\u0001\u0122\u005a\uffff\u0001\u0121",
				"\u0001\u011e\u0001\u0123\u0002\uffff\u0001\u0124\u0012\uffff\u0001\u011e\u005a\uffff\u0001\u0121",
				"\u0001\u011f",
				"",
				"\u0001\u0122\u0001\u011f\u0002\uffff\u0001\u0120\u0012\uffff\u0001\u0122\u005a\uffff\u0001\u0121",
				"\u0001\u011e\u0001\u0123\u0002\uffff\u0001\u0124\u0012\uffff\u0001\u011e\u005a\uffff\u0001\u0121",
				"\u0001\u0123",
				"\u0001\u0125\u0001\u0118\u0002\uffff\u0001\u0119\u0012\uffff\u0001\u0125\u0036\uffff\u0001\u011a",
				"\u0001\u0129\u0001\u0118\u0002\uffff\u0001\u0119\u0012\uffff\u0001\u0129\u0036\uffff\u0001\u011a",
				"\u0001\u0126\u0001\u0127\u0002\uffff\u0001\u0128\u0012\uffff\u0001\u0126\u0036\uffff\u0001\u011a",
				"\u0001\u0127",
				"\u0001\u0129\u0001\u0118\u0002\uffff\u0001\u0119\u0012\uffff\u0001\u0129\u0036\uffff\u0001\u011a",
				"\u0001\u0126\u0001\u012c\u0002\uffff\u0001\u012d\u0012\uffff\u0001\u0126\u0036\uffff\u0001\u011a",
				"\u0001\u012a",
				"\u0001\u0126\u0001\u012c\u0002\uffff\u0001\u012d\u0012\uffff\u0001\u0126\u0036\uffff\u0001\u011a",
				"\u0001\u012c",
				"\u0001\u0112\u0001\u0113\u0002\uffff\u0001\u0114\u0012\uffff\u0001\u0112\u000f\uffff\u000a\u0115\u0007\uffff\u001a\u0116\u0004\uffff\u0001\u0116\u0001\uffff\u0013\u0116\u0001\u012f\u0006\u0116",
				"\u0001\u0112\u0001\u0113\u0002\uffff\u0001\u0114\u0012\uffff\u0001\u0112\u000f\uffff\u000a\u0115\u0007\uffff\u001a\u0116\u0004\uffff\u0001\u0116\u0001\uffff\u0007\u0116\u0001\u0130\u0012\u0116",
				"\u0001\u0131\u0001\u0132\u0002\uffff\u0001\u0133\u0012\uffff\u0001\u0131\u000f\uffff\u000a\u0115\u0007\uffff\u001a\u0116\u0004\uffff\u0001\u0116\u0001\uffff\u001a\u0116\u0001\u0121",
				"\u0001\u0134\u0001\u0135\u0002\uffff\u0001\u0136\u0012\uffff\u0001\u0134\u0036\uffff\u0001\u011a\u0023\uffff\u0001\u0121",
				"\u0001\u0138\u0001\u013c\u0002\uffff\u0001\u013d\u0012\uffff\u0001\u0138\u0036\uffff\u0001\u011a\u0023\uffff\u0001\u0121",
				"\u0001\u0132",
				"\u0001\u0137\u0001\u0135\u0002\uffff\u0001\u0136\u0012\uffff\u0001\u0137\u0036\uffff\u0001\u011a\u0023\uffff\u0001\u0121",
				"\u0001\u0138\u0001\u0139\u0002\uffff\u0001\u013a\u0012\uffff\u0001\u0138\u0036\uffff\u0001\u011a\u0023\uffff\u0001\u0121",
				"\u0001\u0135",
				"\u0001\u0137\u0001\u0135\u0002\uffff\u0001\u0136\u0012\uffff\u0001\u0137\u0036\uffff\u0001\u011a\u0023\uffff\u0001\u0121",
				"\u0001\u013b\u0001\u0135\u0002\uffff\u0001\u0136\u0012\uffff\u0001\u013b\u0036\uffff\u0001\u011a\u0023\uffff\u0001\u0121",
				"\u0001\u0138\u0001\u0139\u0002\uffff\u0001\u013a\u0012\uffff\u0001\u0138\u0036\uffff\u0001\u011a\u0023\uffff\u0001\u0121",
				"\u0001\u0139",
				"\u0001\u013b\u0001\u0135\u0002\uffff\u0001\u0136\u0012\uffff\u0001\u013b\u0036\uffff\u0001\u011a\u0023\uffff\u0001\u0121",
				"\u0001\u0138\u0001\u013e\u0002\uffff\u0001\u013f\u0012\uffff\u0001\u0138\u0036\uffff\u0001\u011a\u0023\uffff\u0001\u0121",
				"\u0001\u013c",
				"\u0001\u0138\u0001\u013e\u0002\uffff\u0001\u013f\u0012\uffff\u0001\u0138\u0036\uffff\u0001\u011a\u0023\uffff\u0001\u0121",
				"\u0001\u013e",
				"\u0001\u0140\u0001\u010e\u0002\uffff\u0001\u010f\u0012\uffff\u0001\u0140\u0020\uffff\u0016\u0110\u0001\u0111\u0003\u0110\u0004\uffff\u0001\u0110\u0001\uffff\u001a\u0110",
				"\u0001\u0144\u0001\u010e\u0002\uffff\u0001\u010f\u0012\uffff\u0001\u0144\u0020\uffff\u0016\u0110\u0001\u0111\u0003\u0110\u0004\uffff\u0001\u0110\u0001\uffff\u001a\u0110",
				"\u0001\u0141\u0001\u0142\u0002\uffff\u0001\u0143\u0012\uffff\u0001\u0141\u0020\uffff\u0016\u0110\u0001\u0111\u0003\u0110\u0004\uffff\u0001\u0110\u0001\uffff\u001a\u0110",
				"\u0001\u0142",
				"\u0001\u0144\u0001\u010e\u0002\uffff\u0001\u010f\u0012\uffff\u0001\u0144\u0020\uffff\u0016\u0110\u0001\u0111\u0003\u0110\u0004\uffff\u0001\u0110\u0001\uffff\u001a\u0110",
				"\u0001\u0141\u0001\u0147\u0002\uffff\u0001\u0148\u0012\uffff\u0001\u0141\u0020\uffff\u0016\u0110\u0001\u0111\u0003\u0110\u0004\uffff\u0001\u0110\u0001\uffff\u001a\u0110",
				"\u0001\u0145",
				"\u0001\u0141\u0001\u0147\u0002\uffff\u0001\u0148\u0012\uffff\u0001\u0141\u0020\uffff\u0016\u0110\u0001\u0111\u0003\u0110\u0004\uffff\u0001\u0110\u0001\uffff\u001a\u0110",
				"\u0001\u0147",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0017\u001e\u0001\u0183\u0002\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u000c\u001e\u0001\u016d\u000d\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u000d\u001e\u0001\u0161\u000c\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0003\u001e\u0001\u0158\u0016\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u000b\u001e\u0001\u014e\u000e\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0013\u001e\u0001\u014f\u0006\u001e",
				"\u000a\u001e\u0007\uffff\u000b\u001e\u0001\u0150\u000e\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u001a\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0008\u001e\u0001\u0151\u0011\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0013\u001e\u0001\u0152\u0006\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0004\u001e\u0001\u0153\u0015\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0011\u001e\u0001\u0154\u0008\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0001\u0155\u0019\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u000b\u001e\u0001\u0156\u000e\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u001a\u001e",
				"",
				"\u000a\u001e\u0007\uffff\u000b\u001e\u0001\u0159\u000e\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u001a\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0008\u001e\u0001\u015a\u0011\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0013\u001e\u0001\u015b\u0006\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0004\u001e\u0001\u015c\u0015\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0011\u001e\u0001\u015d\u0008\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0001\u015e\u0019\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u000b\u001e\u0001\u015f\u000e\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u001a\u001e",
				"",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0014\u001e\u0001\u0162\u0005\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0012\u001e\u0001\u0164\u0007\u001e",
				"",
				"\u000a\u001e\u0007\uffff\u000b\u001e\u0001\u0165\u000e\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u001a\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0008\u001e\u0001\u0166\u0011\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0013\u001e\u0001\u0167\u0006\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0004\u001e\u0001\u0168\u0015\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0011\u001e\u0001\u0169\u0008\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0001\u016a\u0019\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u000b\u001e\u0001\u016b\u000e\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u001a\u001e",
				"",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0001\u001e\u0001\u016e\u0018\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0004\u001e\u0001\u016f\u0015\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0011\u001e\u0001\u0170\u0008\u001e",
				"\u000a\u001e\u0007\uffff\u0001\u0171\u0002\u001e\u0001\u0172\u0016\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u001a\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0002\u001e\u0001\u017d\u0017\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0004\u001e\u0001\u0173\u0015\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0002\u001e\u0001\u0174\u0017\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u000b\u001e\u0001\u0175\u000e\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0001\u0176\u0019\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0011\u001e\u0001\u0177\u0008\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0001\u0178\u0019\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0013\u001e\u0001\u0179\u0006\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u000e\u001e\u0001\u017a\u000b\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0011\u001e\u0001\u017b\u0008\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u001a\u001e",
				"",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0002\u001e\u0001\u017e\u0017\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0004\u001e\u0001\u017f\u0015\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0012\u001e\u0001\u0180\u0007\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0012\u001e\u0001\u0181\u0007\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u001a\u001e",
				"",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u001a\u001e",
				"",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u000a\u001e\u0001\u0195\u0008\u001e\u0001\u0196\u0006\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0006\u001e\u0001\u0187\u0013\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0008\u001e\u0001\u0188\u0011\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0002\u001e\u0001\u0189\u0017\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0001\u018a\u0019\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u000b\u001e\u0001\u018b\u000e\u001e",
				"\u000a\u001e\u0007\uffff\u000e\u001e\u0001\u018c\u000b\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u001a\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u000f\u001e\u0001\u018d\u000a\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0004\u001e\u0001\u018e\u0015\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0011\u001e\u0001\u018f\u0008\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0001\u0190\u0019\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0013\u001e\u0001\u0191\u0006\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u000e\u001e\u0001\u0192\u000b\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0011\u001e\u0001\u0193\u0008\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u001a\u001e",
				"",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0004\u001e\u0001\u01a4\u0015\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0004\u001e\u0001\u0197\u0015\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0011\u001e\u0001\u0198\u0008\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0001\u0199\u0019\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u000b\u001e\u0001\u019a\u000e\u001e",
				"\u000a\u001e\u0007\uffff\u0003\u001e\u0001\u019b\u0016\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u001a\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0001\u019c\u0019\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0013\u001e\u0001\u019d\u0006\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0004\u001e\u0001\u019e\u0015\u001e",
				"\u000a\u001e\u0007\uffff\u0013\u001e\u0001\u019f\u0006\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u001a\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0008\u001e\u0001\u01a0\u0011\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u000c\u001e\u0001\u01a1\u000d\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0004\u001e\u0001\u01a2\u0015\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u001a\u001e",
				"",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u001a\u001e",
				"",
				"\u000a\u001e\u0007\uffff\u000b\u001e\u0001\u01a7\u000e\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0002\u001e\u0001\u01a8\u0010\u001e\u0001\u01a9\u0006\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0008\u001e\u0001\u01cc\u0011\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u000b\u001e\u0001\u01b7\u000e\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0004\u001e\u0001\u01ab\u0015\u001e",
				"",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0006\u001e\u0001\u01ac\u0013\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0004\u001e\u0001\u01ad\u0015\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0011\u001e\u0001\u01ae\u0008\u001e",
				"\u000a\u001e\u0007\uffff\u000b\u001e\u0001\u01af\u000e\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u001a\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0008\u001e\u0001\u01b0\u0011\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0013\u001e\u0001\u01b1\u0006\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0004\u001e\u0001\u01b2\u0015\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0011\u001e\u0001\u01b3\u0008\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0001\u01b4\u0019\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u000b\u001e\u0001\u01b5\u000e\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u001a\u001e",
				"",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0014\u001e\u0001\u01b8\u0005\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0003\u001e\u0001\u01b9\u0016\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0004\u001e\u0001\u01ba\u0015\u001e",
				"\u000a\u001e\u0007\uffff\u0001\u01bb\u0001\u001e\u0001\u01bc\u0017\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u001a\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u000b\u001e\u0001\u01c9\u000e\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u000e\u001e\u0001\u01be\u000b\u001e",
				"",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u000d\u001e\u0001\u01bf\u000c\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0003\u001e\u0001\u01c0\u0016\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0008\u001e\u0001\u01c1\u0011\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0013\u001e\u0001\u01c2\u0006\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0008\u001e\u0001\u01c3\u0011\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u000e\u001e\u0001\u01c4\u000b\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u000d\u001e\u0001\u01c5\u000c\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0001\u01c6\u0019\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u000b\u001e\u0001\u01c7\u000e\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u001a\u001e",
				"",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u000b\u001e\u0001\u01ca\u000e\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u001a\u001e",
				"",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0013\u001e\u0001\u01cd\u0006\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0004\u001e\u0001\u01ce\u0015\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0011\u001e\u0001\u01cf\u0008\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0001\u01d0\u0019\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u000b\u001e\u0001\u01d1\u000e\u001e",
				"\u000a\u001e\u0007\uffff\u000b\u001e\u0001\u01d2\u000e\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u001a\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0008\u001e\u0001\u01d3\u0011\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0012\u001e\u0001\u01d4\u0007\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0013\u001e\u0001\u01d5\u0006\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u001a\u001e",
				"",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0012\u001e\u0001\u01d8\u0007\u001e",
				"\u000a\u001e\u0007\uffff\u0002\u001e\u0001\u01d9\u0017\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u001a\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0007\u001e\u0001\u01da\u0012\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0001\u01db\u0019\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u000d\u001e\u0001\u01dc\u000c\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0006\u001e\u0001\u01dd\u0013\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0004\u001e\u0001\u01de\u0015\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0003\u001e\u0001\u01df\u0016\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u001a\u001e",
				"",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0008\u001e\u0001\u01e2\u0011\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0003\u001e\u0001\u01e3\u0016\u001e",
				"\u000a\u001e\u0007\uffff\u000b\u001e\u0001\u01e4\u000e\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u001a\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0008\u001e\u0001\u01e5\u0011\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0013\u001e\u0001\u01e6\u0006\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0004\u001e\u0001\u01e7\u0015\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0011\u001e\u0001\u01e8\u0008\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0001\u01e9\u0019\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u000b\u001e\u0001\u01ea\u000e\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u001a\u001e",
				"",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u000b\u001e\u0001\u0200\u000e\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u000e\u001e\u0001\u01fd\u000b\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u000d\u001e\u0001\u01ef\u000c\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0002\u001e\u0001\u01f0\u0017\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0013\u001e\u0001\u01f1\u0006\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0008\u001e\u0001\u01f2\u0011\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u000e\u001e\u0001\u01f3\u000b\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u000d\u001e\u0001\u01f4\u000c\u001e",
				"\u000a\u001e\u0007\uffff\u000b\u001e\u0001\u01f5\u000e\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u001a\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0008\u001e\u0001\u01f6\u0011\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0013\u001e\u0001\u01f7\u0006\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0004\u001e\u0001\u01f8\u0015\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0011\u001e\u0001\u01f9\u0008\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0001\u01fa\u0019\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u000b\u001e\u0001\u01fb\u000e\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u001a\u001e",
				"",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u000c\u001e\u0001\u01fe\u000d\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u001a\u001e",
				"",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0012\u001e\u0001\u0201\u0007\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0004\u001e\u0001\u0202\u0015\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u001a\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0015\u001e\u0001\u0204\u0004\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0008\u001e\u0001\u0205\u0011\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0011\u001e\u0001\u0206\u0008\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u000e\u001e\u0001\u0207\u000b\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u000d\u001e\u0001\u0208\u000c\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u000c\u001e\u0001\u0209\u000d\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0004\u001e\u0001\u020a\u0015\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u000d\u001e\u0001\u020b\u000c\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0013\u001e\u0001\u020c\u0006\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u001a\u001e",
				"",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0013\u001e\u0001\u0222\u0006\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0001\u021a\u0011\u001e\u0001\u021b\u0007\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0015\u001e\u0001\u0211\u0004\u001e",
				"\u000a\u001e\u0007\uffff\u000b\u001e\u0001\u0212\u000e\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u001a\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0008\u001e\u0001\u0213\u0011\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0013\u001e\u0001\u0214\u0006\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0004\u001e\u0001\u0215\u0015\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0011\u001e\u0001\u0216\u0008\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0001\u0217\u0019\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u000b\u001e\u0001\u0218\u000e\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u001a\u001e",
				"",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0003\u001e\u0001\u021e\u0016\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0002\u001e\u0001\u021c\u0017\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u001a\u001e",
				"",
				"\u000a\u001e\u0007\uffff\u000e\u001e\u0001\u021f\u000b\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u001a\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0005\u001e\u0001\u0220\u0014\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u001a\u001e",
				"",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0004\u001e\u0001\u0223\u0015\u001e",
				"\u000a\u001e\u0007\uffff\u000b\u001e\u0001\u0224\u000e\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u001a\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0008\u001e\u0001\u0225\u0011\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0013\u001e\u0001\u0226\u0006\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0004\u001e\u0001\u0227\u0015\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0011\u001e\u0001\u0228\u0008\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0001\u0229\u0019\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u000b\u001e\u0001\u022a\u000e\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u001a\u001e",
				"",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u000c\u001e\u0001\u022d\u0004\u001e\u0001\u022e\u0002\u001e\u0001\u022f\u0005\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u000f\u001e\u0001\u0245\u000a\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0011\u001e\u0001\u023c\u0008\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u000d\u001e\u0001\u0230\u000c\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0013\u001e\u0001\u0231\u0006\u001e",
				"\u000a\u001e\u0007\uffff\u0003\u001e\u0001\u0232\u0016\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u001a\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0008\u001e\u0001\u0234\u0011\u001e",
				"",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0012\u001e\u0001\u0235\u0007\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0013\u001e\u0001\u0236\u0006\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0008\u001e\u0001\u0237\u0011\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u000d\u001e\u0001\u0238\u000c\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0002\u001e\u0001\u0239\u0017\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0013\u001e\u0001\u023a\u0006\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u001a\u001e",
				"",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0004\u001e\u0001\u023d\u0015\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u000b\u001e\u0001\u023e\u000e\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0001\u023f\u0019\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0013\u001e\u0001\u0240\u0006\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0008\u001e\u0001\u0241\u0011\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u000e\u001e\u0001\u0242\u000b\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u000d\u001e\u0001\u0243\u000c\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u001a\u001e",
				"",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0001\u0246\u0019\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0011\u001e\u0001\u0247\u0008\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0008\u001e\u0001\u0248\u0011\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0012\u001e\u0001\u0249\u0007\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u000e\u001e\u0001\u024a\u000b\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u000d\u001e\u0001\u024b\u000c\u001e",
				"\u000a\u001e\u0007\uffff\u000e\u001e\u0001\u024c\u000b\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u001a\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u000f\u001e\u0001\u024d\u000a\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0004\u001e\u0001\u024e\u0015\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0011\u001e\u0001\u024f\u0008\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0001\u0250\u0019\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0013\u001e\u0001\u0251\u0006\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u000e\u001e\u0001\u0252\u000b\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0011\u001e\u0001\u0253\u0008\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u001a\u001e",
				"",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u000d\u001e\u0001\u0266\u000c\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u000e\u001e\u0001\u0259\u000b\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u001a\u001e",
				"",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u000b\u001e\u0001\u025a\u000e\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0004\u001e\u0001\u025b\u0015\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0001\u025c\u0019\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u000d\u001e\u0001\u025d\u000c\u001e",
				"\u000a\u001e\u0007\uffff\u000b\u001e\u0001\u025e\u000e\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u001a\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0008\u001e\u0001\u025f\u0011\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0013\u001e\u0001\u0260\u0006\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0004\u001e\u0001\u0261\u0015\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0011\u001e\u0001\u0262\u0008\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0001\u0263\u0019\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u000b\u001e\u0001\u0264\u000e\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u001a\u001e",
				"",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0001\u0267\u0019\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0011\u001e\u0001\u0268\u0008\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0018\u001e\u0001\u0269\u0001\u001e",
				"\u000a\u001e\u0007\uffff\u000e\u001e\u0001\u026a\u000b\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u001a\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u000f\u001e\u0001\u026b\u000a\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0004\u001e\u0001\u026c\u0015\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0011\u001e\u0001\u026d\u0008\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0001\u026e\u0019\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0013\u001e\u0001\u026f\u0006\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u000e\u001e\u0001\u0270\u000b\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0011\u001e\u0001\u0271\u0008\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u001a\u001e",
				"",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0006\u001e\u0001\u027d\u0013\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0003\u001e\u0001\u027b\u0016\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0002\u001e\u0001\u0279\u0017\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0006\u001e\u0001\u0277\u0013\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u001a\u001e",
				"",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u001a\u001e",
				"",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u001a\u001e",
				"",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0011\u001e\u0001\u027e\u0008\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0004\u001e\u0001\u027f\u0015\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0006\u001e\u0001\u0280\u0013\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0001\u0281\u0019\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0013\u001e\u0001\u0282\u0006\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0008\u001e\u0001\u0283\u0011\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u000e\u001e\u0001\u0284\u000b\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u000d\u001e\u0001\u0285\u000c\u001e",
				"\u000a\u001e\u0007\uffff\u0005\u001e\u0001\u0286\u0014\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u001a\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0014\u001e\u0001\u0287\u0005\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u000d\u001e\u0001\u0288\u000c\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0002\u001e\u0001\u0289\u0017\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0013\u001e\u0001\u028a\u0006\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0008\u001e\u0001\u028b\u0011\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u000e\u001e\u0001\u028c\u000b\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u000d\u001e\u0001\u028d\u000c\u001e",
				"\u000a\u001e\u0007\uffff\u000b\u001e\u0001\u028e\u000e\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u001a\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0008\u001e\u0001\u028f\u0011\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0013\u001e\u0001\u0290\u0006\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0004\u001e\u0001\u0291\u0015\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0011\u001e\u0001\u0292\u0008\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u0001\u0293\u0019\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u000b\u001e\u0001\u0294\u000e\u001e",
				"\u000a\u001e\u0007\uffff\u001a\u001e\u0004\uffff\u0001\u001e\u0001\uffff\u001a\u001e",
				"",
				"",
				"",
				"",
				"",
				"",
				"",
				"\u0001\u029b\u0001\uffff\u000a\u029c",
				"",
				"",
				"",
				"",
				"\u000a\u02e6",
				"\u0001\u02a5\u0001\u02a6\u0001\uffff\u0001\u02e4\u0009\u02e5\u0001\u02a8",
				"\u0001\u02a5\u0001\u02a6\u0001\uffff\u000a\u02a7\u0001\u02a8",
				"",
				"\u0001\u02ba\u0001\uffff\u0001\u02bb\u0009\u02bc",
				"\u0001\u02a8",
				"\u0001\u02a5\u0002\uffff\u000a\u02b9\u0001\u02a8",
				"\u0001\u02a9\u0001\uffff\u0001\u02aa\u0009\u02ab",
				"\u000a\u02b8",
				"\u0001\u02ac\u0001\uffff\u0001\u02ad\u0009\u02b7\u0001\u02ae",
				"\u0001\u02ac\u0001\uffff\u000a\u02ad\u0001\u02ae",
				"\u0001\u02ae",
				"\u0001\u02ae",
				"\u0001\u02af\u0001\uffff\u0001\u02b0\u0009\u02b1",
				"\u000a\u02b6",
				"\u0001\u02b2\u000a\uffff\u0001\u02b3\u0001\uffff\u0001\u02b4\u0009\u02b5",
				"\u0001\u02b2\u000a\uffff\u0001\u02b3\u0001\uffff\u000a\u02b4",
				"",
				"\u0001\u02b2",
				"\u0001\u02b2",
				"\u0001\u02b2",
				"\u0001\u02b2",
				"\u0001\u02ae",
				"\u0001\u02ae",
				"\u0001\u02a5\u0002\uffff\u000a\u02b9",
				"\u000a\u02e3",
				"\u0001\u02bd\u0001\u02be\u0001\uffff\u0001\u02bf\u0009\u02e2",
				"\u0001\u02bd\u0001\u02be\u0001\uffff\u000a\u02bf",
				"\u0001\u02c0\u0001\uffff\u0001\u02c1\u0009\u02c2",
				"\u0001\u02bd",
				"\u0001\u02bd",
				"\u000a\u02e1",
				"\u0001\u02c3\u0016\uffff\u0001\u02c3\u0002\uffff\u0001\u02c4\u000a\uffff\u0001\u02c5\u0001\uffff\u0001\u02c6\u0009\u02e0",
				"\u0001\u02c3\u0016\uffff\u0001\u02c3\u0002\uffff\u0001\u02c4\u000a\uffff\u0001\u02c5\u0001\uffff\u000a\u02c6",
				"\u0001\u02c7\u0016\uffff\u0001\u02c7\u000d\uffff\u0001\u02c8\u0001\uffff\u0001\u02c9\u0009\u02ca",
				"",
				"\u0001\u02c3\u0016\uffff\u0001\u02c3\u0002\uffff\u0001\u02c4",
				"\u0001\u02c3\u0016\uffff\u0001\u02c3\u0002\uffff\u0001\u02c4",
				"\u0001\u02c7\u0016\uffff\u0001\u02c7\u000d\uffff\u0001\u02c8\u0001\uffff\u0001\u02c9\u0009\u02ca",
				"\u000a\u02df",
				"\u0001\u02cb\u0001\uffff\u0001\u02cc\u0009\u02de\u0001\u02cd",
				"\u0001\u02cb\u0001\uffff\u000a\u02cc\u0001\u02cd",
				"\u0001\u02cd",
				"\u0001\u02cd",
				"\u0001\u02ce\u0001\uffff\u0001\u02cf\u0009\u02d0",
				"\u000a\u02dd",
				"\u0001\u02d1\u0001\uffff\u0001\u02d2\u0009\u02dc\u0001\u02d3",
				"\u0001\u02d1\u0001\uffff\u000a\u02d2\u0001\u02d3",
				"\u0001\u02d3",
				"\u0001\u02d3",
				"\u0001\u02d4\u0001\uffff\u0001\u02d5\u0009\u02d6",
				"\u000a\u02db",
				"\u0001\u02d7\u000a\uffff\u0001\u02d8\u0001\uffff\u0001\u02d9\u0009\u02da",
				"\u0001\u02d7\u000a\uffff\u0001\u02d8\u0001\uffff\u000a\u02d9",
				"",
				"\u0001\u02d7",
				"\u0001\u02d7",
				"\u0001\u02d7",
				"\u0001\u02d7",
				"\u0001\u02d3",
				"\u0001\u02d3",
				"\u0001\u02cd",
				"\u0001\u02cd",
				"\u0001\u02c3\u0016\uffff\u0001\u02c3\u0002\uffff\u0001\u02c4",
				"\u0001\u02c3\u0016\uffff\u0001\u02c3\u0002\uffff\u0001\u02c4",
				"\u0001\u02bd",
				"\u0001\u02bd",
				"\u0001\u02a8",
				"\u0001\u02a8",
				"\u0001\u02a8"
			};

		private static readonly short[] DFA33_eot = DFA.UnpackEncodedString(DFA33_eotS);
		private static readonly short[] DFA33_eof = DFA.UnpackEncodedString(DFA33_eofS);
		private static readonly char[] DFA33_min = DFA.UnpackEncodedStringToUnsignedChars(DFA33_minS);
		private static readonly char[] DFA33_max = DFA.UnpackEncodedStringToUnsignedChars(DFA33_maxS);
		private static readonly short[] DFA33_accept = DFA.UnpackEncodedString(DFA33_acceptS);
		private static readonly short[] DFA33_special = DFA.UnpackEncodedString(DFA33_specialS);
		private static readonly short[][] DFA33_transition;

		static DFA33()
		{
			int numStates = DFA33_transitionS.Length;
			DFA33_transition = new short[numStates][];
			for ( int i=0; i < numStates; i++ )
			{
				DFA33_transition[i] = DFA.UnpackEncodedString(DFA33_transitionS[i]);
			}
		}

		public DFA33(BaseRecognizer recognizer)
		{
			this.recognizer = recognizer;
			this.decisionNumber = 33;
			this.eot = DFA33_eot;
			this.eof = DFA33_eof;
			this.min = DFA33_min;
			this.max = DFA33_max;
			this.accept = DFA33_accept;
			this.special = DFA33_special;
			this.transition = DFA33_transition;
		}

		public override string Description
		{
			get { return "1:1: Tokens : ( AGGREGATIONFUNCTION | AND | ASC | AVG | BINARYOPERATOR | BY | COMPARISON | CORRELATION | COUNT | COUNTDISTINCT | DEAD | DESC | DIFFERENT | DIV | DOT | ENVIRONMENTACCESS | EQUAL | FROM | FUNCTION | GREATERTHAN | GTEQ | HASCHANGED | HASH | IN | INCLUDE | INCLUDEALL | INCLUDECONDITIONAL | INLITERALLIST | LEFTCURLYBR | LEFTROUNDBR | LESSTHAN | LIKE | LITERALBOOLEAN | LITERALDATE | LITERALDATETIME | LITERALDIV | LITERALGUID | LITERALMINUS | LITERALMOD | LITERALMULT | LITERALNULL | LITERALNUMERIC | LITERALORDERBY | LITERALPLUS | LITERALSTRING | LITERALTIME | LOGICALOPERATOR | LTEQ | MAX | MEMBERACCESS | MEMBERDECLARATOR | MIN | MINUS | MOD | MULT | NEW | NOT | NOTIN | NOTLIKE | OR | ORDER | ORDERBY | ORDERBYEXPRESSION | PARAMETERACCESS | PLUS | QUERYOPTION | RIGHTCURLYBR | RIGHTROUNDBR | SELECT | SELECTLIST | SET | SKIP | SOURCE | STMT | STRING | SUM | TAKE | Top | VERSIONINFOONLY | WHERE | WITH | T__110 | T__111 | T__112 | ORDERBYLEXER | NEWWITHLITERAL | BOOLEANLITERAL | GUIDLITERAL | STRINGLITERAL | DATETIMELITERAL | DATELITERAL | TIMELITERAL | NULL | UNSIGNED_INT | UNSIGNED_FLOAT | IDENTIFIER | NEWLINE | WHITESPACE | COMMENT );"; }
		}

		public override void Error(NoViableAltException nvae)
		{
		}
	}
	#pragma warning restore 168, 219
	#pragma warning restore 162
	

	public override void ReportError(RecognitionException e)
	{
		throw new AntlrSyntaxException(e.Message, e, base.input.ToString(), e.Line, e.Index, "", BaseRecognizer.GetRuleInvocationStack(new System.Diagnostics.StackTrace(e)), "");
	}
}
}
