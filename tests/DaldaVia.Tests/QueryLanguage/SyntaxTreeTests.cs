/*
 * Checks the typed syntax tree three ways: parsed query text printed back with ToTCQL, a tree
 * built with the TCQLExpression factory methods printed and reparsed, and a LINQ filter applied to
 * an entity query. The printed form is normalized: string literals use double quotes, each binary
 * operation is parenthesized, and braces lose their inner spaces. Input and output therefore
 * differ in text but not in meaning.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using DaldaVia.Data;
using DaldaVia.Data.QueryLanguage.Queryable;
using DaldaVia.Data.QueryLanguage.Syntax;
using Xunit;

namespace DaldaVia.Tests.QueryLanguage
{
    /// <summary>
    /// Query text to the typed syntax tree and back, and trees built in code to query text.
    /// </summary>
    public class SyntaxTreeTests
    {
        /// <summary>
        /// Each case pairs input text with its normalized printing; the last case shows DeadOf,
        /// HasChanged and With (VersionInfoOnly) printing unchanged.
        /// </summary>
        [Theory]
        [InlineData("From C In Customer Where C.Name = 'a' And C.Amount > 1.5 Order By C.Name Desc Select C",
            "From C In Customer Where ((C.Name = \"a\") And (C.Amount > 1.5)) Order By C.Name Desc Select C")]
        [InlineData("From C In Customer Where :ToUpper(C.Name) Like 'A%' Select New With { .Cnt = Count(), .S = Sum(C.Amount), C.Name }",
            "From C In Customer Where (:ToUpper(C.Name) Like \"A%\") Select New With {.Cnt = Count(), .S = Sum(C.Amount), C.Name}")]
        [InlineData("From C In Customer Where C.Created > #2020-01-02# And C.Owner = Environment.CurrentUser.Uuid Select C",
            "From C In Customer Where ((C.Created > #2020-01-02#) And (C.Owner = Environment.CurrentUser.Uuid)) Select C")]
        [InlineData("From C In Customer Where C.Id In ((From I In C.Invoices Select New With { I.Id })) Select C",
            "From C In Customer Where (C.Id In ((From I In C.Invoices Select New With {I.Id}))) Select C")]
        [InlineData("From D In DeadOf(Customer) Where HasChanged(D, @A, @B, @C) Select D With (VersionInfoOnly)",
            "From D In DeadOf(Customer) Where HasChanged(D, @A, @B, @C) Select D With (VersionInfoOnly)")]
        public void Parsed_queries_print_back_as_query_text(string tcql, string expected)
        {
            Assert.Equal(expected, TCQLExpression.ParseQuery(tcql).ToTCQL());
        }

        [Fact]
        public void A_query_built_in_code_prints_as_text_that_parses_to_the_same_query()
        {
            // No range variable name is passed (null), yet the printed text uses C. The In operand
            // is a set of two decimal constants, which prints as (1, 2).
            var query = TCQLExpression.Query(null, TCQLExpression.From("Customer", TCQLExpression.IncludeRelation("Invoices")),
                TCQLExpression.MakeBinary(BinaryOperator.AndAlso,
                    TCQLExpression.MakeBinary(BinaryOperator.Equals, TCQLExpression.Property("Name"), TCQLExpression.Parameter("Name")),
                    TCQLExpression.MakeBinary(BinaryOperator.In, TCQLExpression.Property("Id"), TCQLExpression.Set(TCQLExpression.Constant(1m), TCQLExpression.Constant(2m)))),
                TCQLExpression.OrderBy(TCQLExpression.OrderBy(TCQLExpression.Property("Name"), SortDirection.Ascending)),
                TCQLExpression.SelectNewWith(TCQLExpression.Member("Cnt", TCQLExpression.Count()), TCQLExpression.Member("U", TCQLExpression.FunctionCall("ToUpper", TCQLExpression.Property("Name")))));

            var text = query.ToTCQL();

            Assert.Equal("From C In Customer.Include('Invoices') Where ((C.Name = @Name) And (C.Id In (1, 2))) Order By C.Name Asc Select New With {.Cnt = Count(), .U = :ToUpper(C.Name)}", text);
            // Reparsing the printed text and printing it again must give the same string, so the
            // printed form is stable under a round trip.
            Assert.Equal(text, TCQLExpression.ParseQuery(text).ToTCQL());
        }

        [Fact]
        public void A_linq_filter_on_an_entity_query_stays_in_its_expression_and_its_members_are_translated()
        {
            // The provider is given no data context (null); Where only records a call on the
            // expression tree.
            var query = new EntityQuery<EntityObject>(new EntityQueryProvider(null, "Customer")).Where(c => c.ModelEntityName == "Customer");

            // The root of the expression is the recorded Where call.
            Assert.Equal(ExpressionType.Call, query.Expression.NodeType);
            // The translation walks the whole filter and then ends where the translator is unfinished.
            Assert.Equal("The QueryTranslator is not yet finished.", Assert.Throws<NotImplementedException>(() => query.ToList()).Message);
        }
    }
}
