namespace DaldaVia.Data.QueryLanguage {
#pragma warning disable 3021
  using System.Linq;
  using Antlr.Runtime;
  using System.CodeDom.Compiler;
  using System;
  using System.Linq;

  using Antlr.Runtime.Tree;

  public partial class QueryLanguageParser : Parser {
    public partial class fromClause_return : ParserRuleReturnScope<IToken>, IAstRuleReturnScope<object> {
      public object Tree { get => _tree; set => _tree = value; }
    }
    public class nestedFromClause_return : ParserRuleReturnScope<IToken>, IAstRuleReturnScope<object> {
      private object _tree;
      public object Tree { get => _tree; set => _tree = value; }
    }
    public class selectClause_return : ParserRuleReturnScope<IToken>, IAstRuleReturnScope<object> {
      private object _tree;
      public object Tree { get => _tree; set => _tree = value; }
    }
    public class nestedSelectClause_return : ParserRuleReturnScope<IToken>, IAstRuleReturnScope<object> {
      private object _tree;
      public object Tree { get => _tree; set => _tree = value; }
    }
    public class topClause_return : ParserRuleReturnScope<IToken>, IAstRuleReturnScope<object> {
      private object _tree;
      public object Tree { get => _tree; set => _tree = value; }
    }
    public class skipClause_return : ParserRuleReturnScope<IToken>, IAstRuleReturnScope<object> {
      private object _tree;
      public object Tree { get => _tree; set => _tree = value; }
    }
    public class takeClause_return : ParserRuleReturnScope<IToken>, IAstRuleReturnScope<object> {
      private object _tree;
      public object Tree { get => _tree; set => _tree = value; }
    }
    public class whereClause_return : ParserRuleReturnScope<IToken>, IAstRuleReturnScope<object> {
      private object _tree;
      public object Tree { get => _tree; set => _tree = value; }
    }
    public class withClause_return : ParserRuleReturnScope<IToken>, IAstRuleReturnScope<object> {
      private object _tree;
      public object Tree { get => _tree; set => _tree = value; }
    }
    public class queryOption_return : ParserRuleReturnScope<IToken>, IAstRuleReturnScope<object> {
      private object _tree;
      public object Tree { get => _tree; set => _tree = value; }
    }
    public class source_return : ParserRuleReturnScope<IToken>, IAstRuleReturnScope<object> {
      private object _tree;
      public object Tree { get => _tree; set => _tree = value; }
    }
    public class includeClause_return : ParserRuleReturnScope<IToken>, IAstRuleReturnScope<object> {
      private object _tree;
      public object Tree { get => _tree; set => _tree = value; }
    }
    public class mixedIncludeClause_return : ParserRuleReturnScope<IToken>, IAstRuleReturnScope<object> {
      private object _tree;
      public object Tree { get => _tree; set => _tree = value; }
    }
    public class allIncludeClause_return : ParserRuleReturnScope<IToken>, IAstRuleReturnScope<object> {
      private object _tree;
      public object Tree { get => _tree; set => _tree = value; }
    }
    public class commonIncludeClause_return : ParserRuleReturnScope<IToken>, IAstRuleReturnScope<object> {
      private object _tree;
      public object Tree { get => _tree; set => _tree = value; }
    }
    public class conditionalIncludeClause_return : ParserRuleReturnScope<IToken>, IAstRuleReturnScope<object> {
      private object _tree;
      public object Tree { get => _tree; set => _tree = value; }
    }
    public class searchCondition_return : ParserRuleReturnScope<IToken>, IAstRuleReturnScope<object> {
      private object _tree;
      public object Tree { get => _tree; set => _tree = value; }
    }
    public class subSearchCondition_return : ParserRuleReturnScope<IToken>, IAstRuleReturnScope<object> {
      private object _tree;
      public object Tree { get => _tree; set => _tree = value; }
    }
    public class logicalOperator_return : ParserRuleReturnScope<IToken>, IAstRuleReturnScope<object> {
      private object _tree;
      public object Tree { get => _tree; set => _tree = value; }
    }
    public class conditionalOrExpression_return : ParserRuleReturnScope<IToken>, IAstRuleReturnScope<object> {
      private object _tree;
      public object Tree { get => _tree; set => _tree = value; }
    }
    public class conditionalAndExpression_return : ParserRuleReturnScope<IToken>, IAstRuleReturnScope<object> {
      private object _tree;
      public object Tree { get => _tree; set => _tree = value; }
    }
    public class equalityExpression_return : ParserRuleReturnScope<IToken>, IAstRuleReturnScope<object> {
      private object _tree;
      public object Tree { get => _tree; set => _tree = value; }
    }
    public class relationalExpression_return : ParserRuleReturnScope<IToken>, IAstRuleReturnScope<object> {
      private object _tree;
      public object Tree { get => _tree; set => _tree = value; }
    }
    public class additiveExpression_return : ParserRuleReturnScope<IToken>, IAstRuleReturnScope<object> {
      private object _tree;
      public object Tree { get => _tree; set => _tree = value; }
    }
    public class multiplicativeExpression_return : ParserRuleReturnScope<IToken>, IAstRuleReturnScope<object> {
      private object _tree;
      public object Tree { get => _tree; set => _tree = value; }
    }
    public class unaryExpression_return : ParserRuleReturnScope<IToken>, IAstRuleReturnScope<object> {
      private object _tree;
      public object Tree { get => _tree; set => _tree = value; }
    }
    public class atomicExpression_return : ParserRuleReturnScope<IToken>, IAstRuleReturnScope<object> {
      private object _tree;
      public object Tree { get => _tree; set => _tree = value; }
    }
    public class standAloneExpression_return : ParserRuleReturnScope<IToken>, IAstRuleReturnScope<object> {
      private object _tree;
      public object Tree { get => _tree; set => _tree = value; }
    }
    public class expression_return : ParserRuleReturnScope<IToken>, IAstRuleReturnScope<object> {
      private object _tree;
      public object Tree { get => _tree; set => _tree = value; }
    }
    public class parenthesizedExpression_return : ParserRuleReturnScope<IToken>, IAstRuleReturnScope<object> {
      private object _tree;
      public object Tree { get => _tree; set => _tree = value; }
    }
    public class memberAccess_return : ParserRuleReturnScope<IToken>, IAstRuleReturnScope<object> {
      private object _tree;
      public object Tree { get => _tree; set => _tree = value; }
    }
    public class environmentAccess_return : ParserRuleReturnScope<IToken>, IAstRuleReturnScope<object> {
      private object _tree;
      public object Tree { get => _tree; set => _tree = value; }
    }
    public class parameterAccess_return : ParserRuleReturnScope<IToken>, IAstRuleReturnScope<object> {
      private object _tree;
      public object Tree { get => _tree; set => _tree = value; }
    }
    public class functionNameLiteral_return : ParserRuleReturnScope<IToken>, IAstRuleReturnScope<object> {
      private object _tree;
      public object Tree { get => _tree; set => _tree = value; }
    }
    public class functionCall_return : ParserRuleReturnScope<IToken>, IAstRuleReturnScope<object> {
      private object _tree;
      public object Tree { get => _tree; set => _tree = value; }
    }
    public class aggregationFunctionCall_return : ParserRuleReturnScope<IToken>, IAstRuleReturnScope<object> {
      private object _tree;
      public object Tree { get => _tree; set => _tree = value; }
    }
    public class parameterAggrFunction_return : ParserRuleReturnScope<IToken>, IAstRuleReturnScope<object> {
      private object _tree;
      public object Tree { get => _tree; set => _tree = value; }
    }
    public class parameterLessAggrFunction_return : ParserRuleReturnScope<IToken>, IAstRuleReturnScope<object> {
      private object _tree;
      public object Tree { get => _tree; set => _tree = value; }
    }
    public class set_return : ParserRuleReturnScope<IToken>, IAstRuleReturnScope<object> {
      private object _tree;
      public object Tree { get => _tree; set => _tree = value; }
    }
    public class hasChangedFunction_return : ParserRuleReturnScope<IToken>, IAstRuleReturnScope<object> {
      private object _tree;
      public object Tree { get => _tree; set => _tree = value; }
    }
    public class selectListLiteral_return : ParserRuleReturnScope<IToken>, IAstRuleReturnScope<object> {
      private object _tree;
      public object Tree { get => _tree; set => _tree = value; }
    }
    public class memberDeclaratorLiteral_return : ParserRuleReturnScope<IToken>, IAstRuleReturnScope<object> {
      private object _tree;
      public object Tree { get => _tree; set => _tree = value; }
    }
    public class orderByClause_return : ParserRuleReturnScope<IToken>, IAstRuleReturnScope<object> {
      private object _tree;
      public object Tree { get => _tree; set => _tree = value; }
    }
    public class orderByLiteral_return : ParserRuleReturnScope<IToken>, IAstRuleReturnScope<object> {
      private object _tree;
      public object Tree { get => _tree; set => _tree = value; }
    }
    public class orderByExpression_return : ParserRuleReturnScope<IToken>, IAstRuleReturnScope<object> {
      private object _tree;
      public object Tree { get => _tree; set => _tree = value; }
    }
    public class sortLiteral_return : ParserRuleReturnScope<IToken>, IAstRuleReturnScope<object> {
      private object _tree;
      public object Tree { get => _tree; set => _tree = value; }
    }
    public class inExpression_return : ParserRuleReturnScope<IToken>, IAstRuleReturnScope<object> {
      private object _tree;
      public object Tree { get => _tree; set => _tree = value; }
    }
    public class notInExpression_return : ParserRuleReturnScope<IToken>, IAstRuleReturnScope<object> {
      private object _tree;
      public object Tree { get => _tree; set => _tree = value; }
    }
    public class notInLiteral_return : ParserRuleReturnScope<IToken>, IAstRuleReturnScope<object> {
      private object _tree;
      public object Tree { get => _tree; set => _tree = value; }
    }
    public class likeExpression_return : ParserRuleReturnScope<IToken>, IAstRuleReturnScope<object> {
      private object _tree;
      public object Tree { get => _tree; set => _tree = value; }
    }
    public class notLikeLiteral_return : ParserRuleReturnScope<IToken>, IAstRuleReturnScope<object> {
      private object _tree;
      public object Tree { get => _tree; set => _tree = value; }
    }
    public class number_return : ParserRuleReturnScope<IToken>, IAstRuleReturnScope<object> {
      private object _tree;
      public object Tree { get => _tree; set => _tree = value; }
    }
    public class unary_operator_return : ParserRuleReturnScope<IToken>, IAstRuleReturnScope<object> {
      private object _tree;
      public object Tree { get => _tree; set => _tree = value; }
    }
    public class unsigned_number_return : ParserRuleReturnScope<IToken>, IAstRuleReturnScope<object> {
      private object _tree;
      public object Tree { get => _tree; set => _tree = value; }
    }
    public class literal_return : ParserRuleReturnScope<IToken>, IAstRuleReturnScope<object> {
      private object _tree;
      public object Tree { get => _tree; set => _tree = value; }
    }
    private class DFA16 : DFA {
      public DFA16(BaseRecognizer recognizer) {
        this.recognizer = recognizer;
        decisionNumber = QueryLanguageParser.DATELITERAL;
        eot = DFA16_eot;
        eof = DFA16_eof;
        min = DFA16_min;
        max = DFA16_max;
        accept = DFA16_accept;
        special = DFA16_special;
        transition = DFA16_transition;
      }
      const string DFA16_eotS =
          "\u000b\uffff";
      const string DFA16_eofS =
        "";
      const string DFA16_minS =
        "";
      const string DFA16_maxS =
        "";
      const string DFA16_acceptS =
        "";
      const string DFA16_specialS =
          "\u000b\uffff}>";
      static readonly string[] DFA16_transitionS = {
        "\u0001\u0001",
        "",
        "",
        "\u0001\u0008",
        "",
        "\u0001\u0009",
        "",
        "",
        "",
        "\u0001\u000a",
        "",
      };

      static readonly short[] DFA16_eot = DFA.UnpackEncodedString(DFA16_eotS);
      static readonly short[] DFA16_eof = DFA.UnpackEncodedString(DFA16_eofS);
      static readonly char[] DFA16_min = DFA.UnpackEncodedStringToUnsignedChars(DFA16_minS);
      static readonly char[] DFA16_max = DFA.UnpackEncodedStringToUnsignedChars(DFA16_maxS);
      static readonly short[] DFA16_accept = DFA.UnpackEncodedString(DFA16_acceptS);
      static readonly short[] DFA16_special = DFA.UnpackEncodedString(DFA16_specialS);
      static readonly short[][] DFA16_transition = DFA16_transitionS.Select(s => DFA.UnpackEncodedString(s)).ToArray();

      public override string Description => "133:1: selectClause : ( SELECT ( topClause )? IDENTIFIER EOF -> ^( SELECT IDENTIFIER ( topClause )? ) | SELECT ( topClause )? selectListLiteral EOF -> ^( SELECT selectListLiteral ( topClause )? ) | SELECT ( topClause )? IDENTIFIER withClause EOF -> ^( SELECT IDENTIFIER withClause ( topClause )? ) );";

      public override void Error(NoViableAltException nvae) {
      }
    }
    private class DFA29 : DFA {
      public DFA29(BaseRecognizer recognizer, SpecialStateTransitionHandler specialStateTransition)
          : base(specialStateTransition) {
        this.recognizer = recognizer;
        decisionNumber = QueryLanguageParser.FROM;
        eot = DFA29_eot;
        eof = DFA29_eof;
        min = DFA29_min;
        max = DFA29_max;
        accept = DFA29_accept;
        special = DFA29_special;
        transition = DFA29_transition;
      }
      const string DFA29_eotS =
          "\u0014\uffff";
      const string DFA29_eofS =
          "\u0014\uffff";
      const string DFA29_minS =
        "";
      const string DFA29_maxS =
        "";
      const string DFA29_acceptS =
        "";
      const string DFA29_specialS =
        "";
      static readonly string[] DFA29_transitionS = {
        "",
        "\u0001\uffff",
        "",
        "",
        "",
        "",
        "",
        "",
        "",
        "",
        "",
        "",
        "",
        "",
        "",
        "",
        "",
        "",
        "",
        "",
      };

      static readonly short[] DFA29_eot = DFA.UnpackEncodedString(DFA29_eotS);
      static readonly short[] DFA29_eof = DFA.UnpackEncodedString(DFA29_eofS);
      static readonly char[] DFA29_min = DFA.UnpackEncodedStringToUnsignedChars(DFA29_minS);
      static readonly char[] DFA29_max = DFA.UnpackEncodedStringToUnsignedChars(DFA29_maxS);
      static readonly short[] DFA29_accept = DFA.UnpackEncodedString(DFA29_acceptS);
      static readonly short[] DFA29_special = DFA.UnpackEncodedString(DFA29_specialS);
      static readonly short[][] DFA29_transition = DFA29_transitionS.Select(s => DFA.UnpackEncodedString(s)).ToArray();

      public override string Description => "191:1: subSearchCondition : ( equalityExpression | LEFTROUNDBR searchCondition RIGHTROUNDBR );";

      public override void Error(NoViableAltException nvae) {
      }
    }
    private class DFA35 : DFA {
      public DFA35(BaseRecognizer recognizer, SpecialStateTransitionHandler specialStateTransition)
          : base(specialStateTransition) {
        this.recognizer = recognizer;
        decisionNumber = QueryLanguageParser.HASCHANGED;
        eot = DFA35_eot;
        eof = DFA35_eof;
        min = DFA35_min;
        max = DFA35_max;
        accept = DFA35_accept;
        special = DFA35_special;
        transition = DFA35_transition;
      }
      const string DFA35_eotS =
          "\u0017\uffff";
      const string DFA35_eofS =
          "\u0017\uffff";
      const string DFA35_minS =
        "";
      const string DFA35_maxS =
        "";
      const string DFA35_acceptS =
        "";
      const string DFA35_specialS =
        "";
      static readonly string[] DFA35_transitionS = {
        "",
        "\u0001\uffff",
        "\u0001\uffff",
        "\u0001\uffff",
        "\u0001\uffff",
        "\u0001\uffff",
        "\u0001\uffff",
        "\u0001\uffff",
        "\u0001\uffff",
        "\u0001\uffff",
        "\u0001\uffff",
        "\u0001\uffff",
        "\u0001\uffff",
        "\u0001\uffff",
        "\u0001\uffff",
        "\u0001\uffff",
        "\u0001\uffff",
        "\u0001\uffff",
        "\u0001\uffff",
        "",
        "",
        "",
        "",
      };

      static readonly short[] DFA35_eot = DFA.UnpackEncodedString(DFA35_eotS);
      static readonly short[] DFA35_eof = DFA.UnpackEncodedString(DFA35_eofS);
      static readonly char[] DFA35_min = DFA.UnpackEncodedStringToUnsignedChars(DFA35_minS);
      static readonly char[] DFA35_max = DFA.UnpackEncodedStringToUnsignedChars(DFA35_maxS);
      static readonly short[] DFA35_accept = DFA.UnpackEncodedString(DFA35_acceptS);
      static readonly short[] DFA35_special = DFA.UnpackEncodedString(DFA35_specialS);
      static readonly short[][] DFA35_transition = DFA35_transitionS.Select(s => DFA.UnpackEncodedString(s)).ToArray();

      public override string Description => "206:1: equalityExpression : ( inExpression | notInExpression | likeExpression | relationalExpression ( ( EQUAL | DIFFERENT ) relationalExpression )* );";

      public override void Error(NoViableAltException nvae) {
      }
    }
  }
} // namespace DaldaVia.Data.QueryLanguage
