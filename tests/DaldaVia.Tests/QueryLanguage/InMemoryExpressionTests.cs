/*
 * Tests that compile query-language expressions against the shared test model and evaluate them
 * directly on in-memory entity objects, with no database involved. Each test builds the model,
 * creates an entity object with the needed members set, compiles the expression for that entity
 * and calls the compiled function or `Evaluate`. The cases cover arithmetic, text and date
 * functions, relation paths, environment access, null propagation from empty fields, and one
 * compile-time rejection.
 */
using System;
using DaldaVia.Data;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.QueryLanguage;
using DaldaVia.Tests.QueryLanguage.Sql;
using Xunit;

namespace DaldaVia.Tests.QueryLanguage
{
    /// <summary>
    /// TCQL expressions compiled and evaluated on entity objects, without a database.
    /// </summary>
    public class InMemoryExpressionTests
    {
        /// <summary>
        /// Every row runs against the customer from `Customer`: Name "Smith", Amount 12.5m, Created
        /// 2021-03-04. For example, 12.5 * 2 + 1 keeps the decimal scale and prints "26.0", and
        /// :Year gives 2021 plus :Round(12.5 / 3, 2) = 4.17, which prints "2025.17". In the
        /// :FormatNumber row the format string is itself computed ('D' + '3'), and the amount comes
        /// out as a three-digit integer.
        /// </summary>
        [Theory]
        [InlineData("Current.Amount * 2 + 1", "26.0")]
        [InlineData("Current.Name = 'Smith' And Current.Amount >= 12.5", "True")]
        [InlineData(":Iif(Current.Amount > 100, 'big', Current.Name + '!')", "Smith!")]
        [InlineData(":ToUpper(Current.Name) + :Substring(Current.Name, 1, 2)", "SMITHSm")]
        [InlineData(":Year(Current.Created) + :Round(Current.Amount / 3, 2)", "2025.17")]
        [InlineData(":AddDays(Current.Created, 3)", "2021-03-07")]
        // LIKE matches regex characters in the pattern literally
        [InlineData("Current.Name Like 'Sm.th'", "False")]
        [InlineData("Current.Name Like 'Smith (%' Or Current.Name Like 'Smith'", "True")]
        [InlineData(":FormatNumber(Current.Amount, 'D' + '3')", "012")]
        public void Expressions_evaluate_on_an_entity_object(string expression, string expected)
        {
            var model = SqlCompactSelectTests.CreateModel();
            var customer = Customer(model);

            // The expression is compiled for `USR_Customer`, so `Current` refers to that entity's
            // members by their short names, such as Name for USR_Name.
            var result = ExpressionCompiler.CompileExpression<object>(expression, model.Entities["USR_Customer"]).Function(customer);

            // Dates are compared as yyyy-MM-dd and other results through the invariant culture, so
            // the decimal point does not depend on the machine's culture.
            Assert.Equal(expected, result is DateTime ? ((DateTime)result).ToString("yyyy-MM-dd") : Convert.ToString(result, System.Globalization.CultureInfo.InvariantCulture));
        }

        [Fact]
        public void Relation_paths_and_the_environment_are_read()
        {
            var model = SqlCompactSelectTests.CreateModel();
            // A fresh invoice has no related customer, which the first assertion relies on.
            var invoice = model.Entities["USR_Invoice"].CreateEntityObject<EntityObject>();
            var environment = SqlCompactSelectTests.CreateEnvironment(model);
            const string expression = "Environment.CurrentUser.Name + '/' + Current.Customer.Name";

            // No customer yet: the path gives null instead of failing.
            Assert.Equal("Jones/", ExpressionCompiler.Evaluate<string>(expression, environment, invoice));
            // Setting the `USR_Customer` member is what lets the `Current.Customer` path resolve.
            // "Jones" comes from the current user in the test environment.
            invoice.SetMember("USR_Customer", Customer(model));
            Assert.Equal("Jones/Smith", ExpressionCompiler.Evaluate<string>(expression, environment, invoice));
        }

        [Theory]
        [InlineData("USR_Customer", ":Quarter(Current.Created)")]
        [InlineData("USR_Customer", ":Round(Current.Amount, 2)")]
        [InlineData("USR_Customer", ":FormatNumber(Current.Amount, 'N2')")]
        [InlineData("USR_Invoice", ":Replace(Current.Number, 'a', 'b')")]
        [InlineData("USR_Customer", ":LastOfInterval(Current.Created, 'Month')")]
        public void Functions_of_an_empty_field_give_null(string entity, string expression)
        {
            var model = SqlCompactSelectTests.CreateModel();
            var current = model.Entities[entity].CreateEntityObject<EntityObject>();

            // A newly created object has none of its fields set, so each function receives null
            // and must return null instead of throwing.
            Assert.Null(ExpressionCompiler.CompileExpression<object>(expression, model.Entities[entity]).Function(current));
        }

        [Fact]
        public void A_computed_time_flag_of_FormatDateCanonical_is_refused()
        {
            var model = SqlCompactSelectTests.CreateModel();

            // The rejection happens at compile time, before any object is evaluated, because the
            // time flag is an expression rather than a constant.
            Assert.Throws<SemanticException>(() => ExpressionCompiler.CompileExpression<object>(":FormatDateCanonical(Current.Created, Current.Amount > 100)", model.Entities["USR_Customer"]));
        }

        [Fact]
        public void IndexOf_in_an_empty_text_gives_zero()
        {
            var model = SqlCompactSelectTests.CreateModel();
            var invoice = model.Entities["USR_Invoice"].CreateEntityObject<EntityObject>();

            // Unlike the functions in the null-propagation theory, :IndexOf on an unset text gives
            // 0 as a decimal, not null.
            Assert.Equal(0m, ExpressionCompiler.CompileExpression<object>(":IndexOf(Current.Number, 'a')", model.Entities["USR_Invoice"]).Function(invoice));
        }

        private static EntityObject Customer(Model model)
        {
            var customer = model.Entities["USR_Customer"].CreateEntityObject<EntityObject>();
            customer.SetMember("USR_Name", "Smith");
            customer.SetMember("USR_Amount", 12.5m);
            customer.SetMember("USR_Created", new DateTime(2021, 3, 4));
            return customer;
        }
    }
}
