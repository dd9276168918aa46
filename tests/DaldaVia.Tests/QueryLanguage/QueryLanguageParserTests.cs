/*
 * Tests of the query-language grammar that run the lexer and parser over literal text and compare
 * the printed tree with an expected string. `Parser` chains an ANTLR string stream, the lexer, a
 * token stream and the parser for each call. `Tree` renders the returned tree in nested (root
 * child ...) form. The tests call the entry rules `Statement`, `Expression`,
 * `StandAloneExpression`, `NestedStatement` and `SearchCondition`. Malformed input is expected to
 * raise the exception type that carries a friendly message and a line number.
 */
using Antlr.Runtime;
using Antlr.Runtime.Tree;
using DaldaVia.Data.QueryLanguage;
using Xunit;

namespace DaldaVia.Tests.QueryLanguage
{
    public class QueryLanguageParserTests
    {
        /// <summary>
        /// Each call builds a new parser because a parser consumes its token stream once.
        /// </summary>
        private static QueryLanguageParser Parser(string text)
        {
            return new QueryLanguageParser(new CommonTokenStream(new QueryLanguageLexer(new ANTLRStringStream(text))));
        }

        private static string Tree(IAstRuleReturnScope result)
        {
            return ((ITree)result.Tree).ToStringTree();
        }

        /// <summary>
        /// The expected trees show And binding tighter than Or and both nesting to the left, as in
        /// (Or (And ...) ...). Some rows also show what the printed tree leaves out. For In
        /// Set('Roles', 'Code') only Set appears, and for :Ids() only FUNCTION appears, without the
        /// arguments. Select New With prints "(Select  (" because the node under Select has empty
        /// text. A nested statement used with In is wrapped in INLITERALLIST, and a source written
        /// as a member of an outer variable (C.Projects) becomes CORRELATION instead of SOURCE.
        /// </summary>
        [Theory]
        // from / where / order by / select, parameters, literals
        [InlineData("From C In Person Where C.Age > 10 And C.Name = 'A' Order By C.Name Desc, C.Age Select C",
            "(STMT (From C (SOURCE Person)) (Where (And (> (MEMBERACCESS C Age) 10) (= (MEMBERACCESS C Name) A))) (ORDERBY (ORDERBYEXPRESSION (MEMBERACCESS C Name) Desc) (ORDERBYEXPRESSION (MEMBERACCESS C Age))) (Select C))")]
        [InlineData("From C In Chunk Where C.Device = @Device And C.EndTime < #3000-01-01# Or C.Uuid <> {6f9619ff-8b86-d011-b42d-00c04fc964ff} Select C",
            "(STMT (From C (SOURCE Chunk)) (Where (Or (And (= (MEMBERACCESS C Device) Device) (< (MEMBERACCESS C EndTime) 3000-01-01)) (<> (MEMBERACCESS C Uuid) 6f9619ff-8b86-d011-b42d-00c04fc964ff))) (Select C))")]
        [InlineData("From D In DeadOf(Device) Where HasChanged(D, @MinTs, @MaxTs, @Replica) Select D With (VersionInfoOnly)",
            "(STMT (From D DeadOf (SOURCE Device)) (Where (HasChanged D MinTs MaxTs Replica)) (Select D (With VersionInfoOnly)))")]
        // the include forms
        [InlineData("From C In Culture.Include(*) Select C", "(STMT (From C (SOURCE Culture INCLUDEALL)) (Select C))")]
        [InlineData("From C In Command.Include('Section').Include(P, Projects, P.Active = True, 'Left') Select C",
            "(STMT (From C (SOURCE Command (Include Section) (INCLUDECONDITIONAL P Projects (= (MEMBERACCESS P Active) True) Left))) (Select C))")]
        // top / skip / take, select new with and aggregates
        [InlineData("From C In Person Where C.Age > 10 Order By C.Name Skip 10 Take 5 Select Top 3 C",
            "(STMT (From C (SOURCE Person)) (Where (> (MEMBERACCESS C Age) 10)) (ORDERBY (ORDERBYEXPRESSION (MEMBERACCESS C Name))) (Skip 10) (Take 5) (Select C (Top 3)))")]
        [InlineData("From C In Chunk Select New With { .Cnt = Count(), .Total = Sum(C.Amount) / CountDistinct(C.Id), C.Name }",
            "(STMT (From C (SOURCE Chunk)) (Select  (MEMBERDECLARATOR (= Cnt (AGGREGATIONFUNCTION Count))) (MEMBERDECLARATOR (= Total (/ (AGGREGATIONFUNCTION Sum (MEMBERACCESS C Amount)) (AGGREGATIONFUNCTION CountDistinct (MEMBERACCESS C Id))))) (MEMBERDECLARATOR (MEMBERACCESS C Name))))")]
        // in / not in in all four forms, like / not like, environment access, nested select
        [InlineData("From C In P Where C.Id In (1, 2) And C.Id In @Ids And 'Admin' In Set('Roles', 'Code') And C.Id In :Ids() Select C",
            "(STMT (From C (SOURCE P)) (Where (And (And (And (In (MEMBERACCESS C Id) (INLITERALLIST 1 2)) (In (MEMBERACCESS C Id) Ids)) (In Admin Set)) (In (MEMBERACCESS C Id) FUNCTION))) (Select C))")]
        [InlineData("From C In P Where C.Id Not In (1) Or C.Id Not In @Ids Or C.Id Not In Set('a') Or C.Id Not In :Ids(1) Select C",
            "(STMT (From C (SOURCE P)) (Where (Or (Or (Or (NOTIN (MEMBERACCESS C Id) (INLITERALLIST 1)) (NOTIN (MEMBERACCESS C Id) Ids)) (NOTIN (MEMBERACCESS C Id) Set)) (NOTIN (MEMBERACCESS C Id) FUNCTION))) (Select C))")]
        [InlineData("From C In P Where C.Name Like 'A%' And C.Name Not Like 'B%' And C.Owner = Environment.CurrentUser.Uuid Select C",
            "(STMT (From C (SOURCE P)) (Where (And (And (Like (MEMBERACCESS C Name) A%) (NOTLIKE (MEMBERACCESS C Name) B%)) (= (MEMBERACCESS C Owner) (ENVIRONMENTACCESS (MEMBERACCESS CurrentUser Uuid))))) (Select C))")]
        [InlineData("From C In P Where C.Id In ((From Q In C.Projects Where Q.Active = True Select New With { Q.Id })) Select C",
            "(STMT (From C (SOURCE P)) (Where (In (MEMBERACCESS C Id) (INLITERALLIST (STMT (From Q (CORRELATION C Projects)) (Where (= (MEMBERACCESS Q Active) True)) (Select  (MEMBERDECLARATOR (MEMBERACCESS Q Id))))))) (Select C))")]
        public void Statement_parses_every_clause_into_its_tree(string text, string expected)
        {
            // `Statement` is the entry rule for a complete From ... Select query.
            Assert.Equal(expected, Tree(Parser(text).Statement()));
        }

        /// <summary>
        /// In the third row, % binds tighter than + and -. The suffix form C.Name:Left(3) becomes a
        /// FUNCTION whose first argument is the member, the same tree as the prefix call. A
        /// negative number such as -2.5 prints as a single literal rather than as a unary minus
        /// node.
        /// </summary>
        [Theory]
        // every form of an atomic expression, and function calls on members and literals
        [InlineData("(C.A + 1) * -2.5", "(* (+ (MEMBERACCESS C A) 1) -2.5)")]
        [InlineData(":Iif(:IsNullOrEmpty(C.Name) = True, C.Code, C.Code + ' | ' + C.Name)",
            "(FUNCTION Iif (= (FUNCTION IsNullOrEmpty (MEMBERACCESS C Name)) True) (MEMBERACCESS C Code) (+ (+ (MEMBERACCESS C Code)  | ) (MEMBERACCESS C Name)))")]
        [InlineData(":F() + :F(x) + C.Name:Left(3) + 'abc':Left(1) % Max(C.A) - Avg(C.B)",
            "(- (+ (+ (+ (FUNCTION F) (FUNCTION F x)) (FUNCTION Left (MEMBERACCESS C Name) 3)) (% (FUNCTION Left abc 1) (AGGREGATIONFUNCTION Max (MEMBERACCESS C A)))) (AGGREGATIONFUNCTION Avg (MEMBERACCESS C B)))")]
        [InlineData("@P * #10:30:00#", "(* P 10:30:00)")]
        [InlineData("(From P In Project Select P)", "(STMT (From P (SOURCE Project)) (Select P))")]
        public void Expression_parses_every_operand_form(string text, string expected)
        {
            Assert.Equal(expected, Tree(Parser(text).Expression()));
        }

        [Theory]
        [InlineData("C.A + 1", "+")]
        [InlineData("HasChanged(C, @A, @B, @C)", "HasChanged")]
        [InlineData("(From P In Project Select P)", "STMT")]
        public void StandAloneExpression_takes_the_whole_input(string text, string root)
        {
            // Only the root text is compared. It shows that an operator, a HasChanged call and a
            // parenthesised query are each accepted as the whole input.
            Assert.Equal(root, Tree(Parser(text).StandAloneExpression()));
        }

        [Fact]
        public void NestedStatement_and_SearchCondition_parse_their_parts()
        {
            // The source is the outer variable's member C.Projects, so the tree holds CORRELATION
            // C Projects.
            Assert.Equal("(STMT (From P (CORRELATION C Projects)) (Select P))", Tree(Parser("(From P In C.Projects Select P)").NestedStatement()));
            // The parentheses keep the Or under the And. Without them the And would bind first.
            Assert.Equal("(And (Or (= (MEMBERACCESS C A) 1) (= (MEMBERACCESS C B) 2)) (Like (MEMBERACCESS C C) x%))",
                Tree(Parser("(C.A = 1 Or C.B = 2) And C.C Like 'x%'").SearchCondition()));
        }

        /// <summary>
        /// Character positions in the message are zero-based and inclusive. "From x " is 7
        /// characters, so Person spans 7 to 12. "From x In Person Where " is 23 characters, so
        /// Select spans 23 to 28. The token type is named in capitals before the position.
        /// </summary>
        [Theory]
        [InlineData("From x Person Select x", "Encountered a syntax error in IDENTIFIER in line 1 between the characters 7 and 12 (Person)")]
        [InlineData("From x In Person Where Select x", "Encountered a syntax error in SELECT in line 1 between the characters 23 and 28 (Select)")]
        public void A_malformed_statement_raises_the_friendly_syntax_error(string text, string friendly)
        {
            // The error escapes from `Statement` itself, so it is raised during parsing rather
            // than reported afterwards.
            var error = Assert.Throws<AntlrSyntaxException>(() => Parser(text).Statement());
            Assert.Equal(friendly, error.FriendlyMessge);
            Assert.Equal(1, error.LineNumber);
            // This assertion checks that the exception is also of the abstract syntax-exception
            // type, so code that catches that type handles it too.
            Assert.IsAssignableFrom<AbstractSyntaxException>(error);
        }
    }
}
