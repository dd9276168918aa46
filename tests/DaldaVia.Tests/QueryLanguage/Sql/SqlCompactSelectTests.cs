/*
 * Checks how query-language statements against a small in-memory model come out as T-SQL text, and
 * which parameters, result properties and semantic errors preparation produces. CreateModel and
 * CreateEnvironment give each call a fresh model and a current user. The Sql helper parses the
 * text, prepares the tree against that model and environment, runs the in-memory tasks, then
 * builds the select statement with whitespace collapsed. Tests either look for fragments of that
 * text or inspect the prepared tree's parameters and result model.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using DaldaVia.Data;
using DaldaVia.Data.Database;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.QueryLanguage;
using Xunit;

namespace DaldaVia.Tests.QueryLanguage.Sql
{
    /// <summary>
    /// TCQL statements rendered to T-SQL for the local database, the way DbClient.Select renders them.
    /// </summary>
    public class SqlCompactSelectTests
    {
        /// <summary>
        /// Customer has three plain properties. Invoice points to Customer through a nullable
        /// relation, and its back-reference Invoices lets a customer query its invoices as a
        /// subquery. UserDetail serves as the environment's current user. The expected SQL shows
        /// the user-owned names rendered with a USR_ prefix, e.g. Customer as USR_Customer and Name
        /// as T1.USR_Name.
        /// </summary>
        internal static Model CreateModel()
        {
            var model = new Model();
            var customer = new ModelEntity { Name = "Customer", Ownership = Ownership.User };
            customer.Properties.Add(new TextProperty { Name = "Name", MaxStorageSize = 50, IsNullable = false });
            customer.Properties.Add(new NumericProperty { Name = "Amount", Precision = 10, Scale = 2, IsNullable = true });
            customer.Properties.Add(new DateTimeProperty { Name = "Created", IsNullable = true });
            model.Entities.Add(customer);
            var invoice = new ModelEntity { Name = "Invoice", Ownership = Ownership.User };
            invoice.Properties.Add(new TextProperty { Name = "Number", MaxStorageSize = 20, IsNullable = true });
            invoice.Properties.Add(new NumericProperty { Name = "Total", Precision = 10, Scale = 2, IsNullable = true });
            invoice.Relations.Add(new Relation { Name = "Customer", Target = customer, BackReferenceName = "Invoices", IsNullable = true });
            model.Entities.Add(invoice);
            // This application-specific entity is looked up later as APP_UserDetail, and its
            // property is declared with that prefix already.
            var user = new ModelEntity { Name = "UserDetail", Ownership = Ownership.ApplicationSpecific };
            user.Properties.Add(new TextProperty { Name = "APP_Name", MaxStorageSize = 50, IsNullable = true });
            model.Entities.Add(user);
            return model;
        }

        internal static DaldaVia.Data.Environment CreateEnvironment(Model model)
        {
            // The current user is an in-memory object, not a stored row; its APP_Name is the value
            // Environment.CurrentUser.Name resolves to in the parameter test.
            var currentUser = model.Entities["APP_UserDetail"].CreateEntityObject<EntityObject>();
            currentUser.SetMember("APP_Name", "Jones");
            return new DaldaVia.Data.Environment(null, currentUser);
        }

        private static string Sql(string tcql, out AstStatement ast, params QueryParameter[] parameters)
        {
            var model = CreateModel();
            // Sql only builds statement text with this client and never executes it, so a fresh
            // random account id is enough.
            var client = new SqlCompactDbClient(new DbClientSettings { ConnectionString = "Data Source=query.tic", UserAccountId = Guid.NewGuid() }, null);
            ast = DbClient.ParseQuery(tcql);
            // Names are bound to the model here, so statements that name unknown members are
            // expected to make Sql throw SemanticException, as the last theory checks.
            client.PrepareAstStatement(ast, parameters, model, new SelectSettings { Environment = CreateEnvironment(model), SkipEveryQuerySetEvaluation = true });
            // Runs between preparation and building: a call with only literal arguments is
            // computed here, so :AddDays on a date literal and 3 reaches the SQL as a fixed
            // datetime three days later.
            client.RunInMemoryTasks(ast).Wait();
            // The builder's line breaks and indentation are collapsed to single spaces, so
            // expected fragments can be written on one line.
            return Regex.Replace(client.BuildSelectStatement(ast, null, false, null), @"\s+", " ");
        }

        private static string Sql(string tcql)
        {
            AstStatement ast;
            return Sql(tcql, out ast);
        }

        /// <summary>
        /// The first argument is the query and the rest are fragments that must each occur in the
        /// generated SQL. Alias numbers such as T1, T2 and the include alias iT1 are part of what
        /// is checked.
        /// </summary>
        [Theory]
        // filters, includes and relation paths, order, top / skip / take
        [InlineData("From C In Customer Where C.Name = 'Smith' And C.Amount > 10 And C.Name In ('a', 'b') Select C",
            "FROM USR_Customer T1 WHERE (( ( ( ( (T1.USR_Name = N'Smith') ) AND ( (T1.USR_Amount > 10) ) ) ) AND ( (T1.USR_Name IN ( N'a', N'b' ) ) ) ))")]
        [InlineData("From I In Invoice.Include('Customer') Where I.Customer.Name Like 'A%' Order By I.Number Desc Select I",
            "iT1.USR_CustomerUuid as iT1_USR_CustomerUuid",
            "FROM USR_Invoice T2 LEFT JOIN USR_Customer iT1 ON iT1.USR_CustomerUuid = T2.Relation_USR_Customer WHERE (iT1.USR_Name Like N'A%') ORDER BY T2.USR_Number Desc")]
        [InlineData("From C In Customer Order By C.Name Skip 10 Take 5 Select Top 3 C",
            "SELECT TOP (3) T1.USR_CustomerUuid as T1_USR_CustomerUuid,", "ORDER BY T1.USR_Name Asc OFFSET 10 ROWS FETCH NEXT 5 ROWS ONLY")]
        // aggregates with their grouping, and a back-reference subquery
        [InlineData("From I In Invoice Where I.Total <> 3 Select New With { .Cnt = Count(), .Total = Sum(I.Total), I.Number }",
            "((Count(*))) as T1_USR_Cnt, ((Sum(T1.USR_Total))) as T1_USR_Total, (T1.USR_Number) as T1_USR_Number FROM USR_Invoice T1 WHERE ((T1.USR_Total <> 3)) GROUP BY (T1.USR_Number)")]
        [InlineData("From C In Customer Where (From I In C.Invoices Select New With { .T = Sum(I.Total) }) > 3 Select C",
            "LEFT JOIN ( SELECT T3.Relation_USR_Customer,((Sum(T3.USR_Total))) as T3_USR_T FROM USR_Invoice T3 GROUP BY T3.Relation_USR_Customer ) T1 ON T2.USR_CustomerUuid = T1.Relation_USR_Customer WHERE ((T1.[T3_USR_T] > 3))")]
        // functions rendered by the function templates; literal arguments evaluated in memory
        [InlineData("From C In Customer Where :Year(C.Created) = 2020 And :ToUpper(C.Name) = 'X' And :Round(C.Amount, 1) = 2.5 Select C",
            "WHERE (( ( ( ( (DATEPART(yyyy, T1.USR_Created) = 2020) ) AND ( (UPPER(T1.USR_Name) = N'X') ) ) ) AND ( (ROUND(T1.USR_Amount, 1) = 2.5) ) ))")]
        [InlineData("From C In Customer Where C.Created >= :AddDays(#2020-01-01#, 3) And C.Created < :LastOfMonth(C.Created) Select C",
            "WHERE (( ( (T1.USR_Created >= CONVERT(datetime,'2020-01-04 00:00:00',120)) ) AND ( (T1.USR_Created < (DATEADD(mm, DATEDIFF(mm,0,T1.USR_Created) + 1, -1))) ) ))")]
        [InlineData("From C In Customer Select New With { .N = :Iif(C.Amount > 1, 'a', 'b'), .D = :Date(C.Created), .H = :SecondsToHours(C.Amount) }",
            "newid() as [T1_ObjectUuid],(CASE WHEN (T1.USR_Amount > 1) THEN N'a' ELSE N'b' END ) as T1_USR_N, (DATEADD(dd, 0, DATEDIFF(dd, 0, T1.USR_Created))) as T1_USR_D, ((T1.USR_Amount / CAST(3600 AS DECIMAL(38)))) as T1_USR_H")]
        public void Statements_render_for_the_local_database(string tcql, params string[] expected)
        {
            var sql = Sql(tcql);
            foreach (var part in expected)
            {
                // Only containment is checked, so the order of the fragments and the text between
                // them are not asserted.
                Assert.Contains(part, sql);
            }
        }

        [Fact]
        public void Parameters_and_environment_values_become_sql_parameters()
        {
            AstStatement ast;
            // @Name comes from the caller and the other value from the environment's current user;
            // both must become SQL parameters rather than inlined literals.
            var sql = Sql("From C In Customer Where C.Name = @Name Or C.Name = Environment.CurrentUser.Name Select C", out ast, new QueryParameter("Name", "Smith"));

            Assert.Contains("WHERE (( ( (T1.USR_Name = @_Name) ) OR ( (T1.USR_Name = @CurrentUser_APP_Name) ) ))", sql);
            // Caller parameters get a leading underscore; environment values are named after their
            // path, as the WHERE text above shows.
            Assert.Equal("Smith", ast.Parameters.Single(p => p.FullName == "_Name").Value);
            Assert.Equal("Jones", ast.Parameters.Single(p => p.FullName == "CurrentUser_APP_Name").Value);
        }

        [Fact]
        public void Environment_paths_that_repeat_a_relation_keep_their_own_value()
        {
            var model = CreateModel();
            var user = model.Entities["APP_UserDetail"];
            // A self-relation on the user entity, so an environment path can repeat it: me, then
            // boss, then top.
            user.Relations.Add(new Relation { Name = "APP_Boss", Target = user, BackReferenceName = "APP_Staff", IsNullable = true });
            var me = user.CreateEntityObject<EntityObject>();
            var boss = user.CreateEntityObject<EntityObject>();
            var top = user.CreateEntityObject<EntityObject>();
            boss.SetMember("APP_Name", "Boss");
            top.SetMember("APP_Name", "Top");
            me.SetMember("APP_Boss", boss);
            boss.SetMember("APP_Boss", top);
            var client = new SqlCompactDbClient(new DbClientSettings { ConnectionString = "Data Source=query.tic", UserAccountId = Guid.NewGuid() }, null);
            // Boss.Name and Boss.Boss.Name share a prefix, and each must become its own parameter
            // named after its full path.
            var ast = DbClient.ParseQuery("From C In Customer Where C.Name = Environment.CurrentUser.Boss.Name Or C.Name = Environment.CurrentUser.Boss.Boss.Name Select C");
            // Preparation alone fills ast.Parameters; no SQL is built in this test.
            client.PrepareAstStatement(ast, new QueryParameter[0], model, new SelectSettings { Environment = new DaldaVia.Data.Environment(null, me), SkipEveryQuerySetEvaluation = true });

            // Boss.Name takes one hop and Boss.Boss.Name takes two, so the two values must differ.
            Assert.Equal("Boss", ast.Parameters.Single(p => p.FullName == "CurrentUser_APP_Boss_APP_Name").Value);
            Assert.Equal("Top", ast.Parameters.Single(p => p.FullName == "CurrentUser_APP_Boss_APP_Boss_APP_Name").Value);
        }

        [Fact]
        public void A_computed_decimal_keeps_the_scale_of_its_only_part()
        {
            AstStatement ast;
            Sql("From C In Customer Select New With { .X = 1.2345 }", out ast);

            // The literal 1.2345 has four decimal places, so the result property USR_X is expected
            // to have scale 4.
            Assert.Equal(4, ((NumericProperty)ast.SelectClause.ResultModelEntity.Properties["USR_X"]).Scale);
        }

        [Fact]
        public void Hidden_conditions_become_a_condition_text()
        {
            var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            // This culture uses a decimal comma, so the expected 12.5 shows that the condition
            // text does not follow the thread culture.
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            try
            {
                var conditions = new System.Collections.Generic.Dictionary<string, object> { { "USR_Amount", 12.5m }, { "USR_Created", null }, { "USR_Name", null } };

                // USR_Created is null like USR_Name but is absent from the expected text, while
                // USR_Name appears as = Null; the parts are prefixed with Current. and joined with
                // And.
                Assert.Equal("Current.USR_Amount = 12.5 And Current.USR_Name = Null", ConditionBuilder.BuildCondition(conditions, CreateModel().Entities["USR_Customer"]));
            }
            finally
            {
                // Restored even when the assertion fails, so later tests on this thread see the
                // original culture.
                System.Threading.Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Theory]
        [InlineData("From C In Customer Where C.Nothing = 1 Select C")]
        [InlineData("From C In Customer Where X.Name = 'a' Select C")]
        [InlineData("From C In Nothing Select C")]
        [InlineData("From I In Invoice Select New With { .X = I.Total + Sum(I.Total) }")]
        public void Statements_that_do_not_fit_the_model_are_refused(string tcql)
        {
            // The cases are an unknown property, an unknown range variable, an unknown entity, and
            // a column added to an aggregate of itself in one expression.
            Assert.Throws<SemanticException>(() => Sql(tcql));
        }
    }
}
