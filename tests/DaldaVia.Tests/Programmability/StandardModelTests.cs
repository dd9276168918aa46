/*
 * Installs the standard data model onto a fresh local database once per test class, through the
 * InstalledDatabase fixture. The fixture composes the program's providers, gathers and installs
 * the features, gives the account an admin user, and reopens the database. Every test then works
 * in system mode on that one shared context. Helpers save objects, reload them by their Uuid, run
 * model actions with a parameter object, and check that a save fails with a localized trigger
 * message. Since the database is shared, objects saved by one test are still there in later tests,
 * and a test that leaves system mode restores it in a finally block.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using ClosedXML.Excel;
using DaldaVia.Data;
using DaldaVia.Data.Database;
using DaldaVia.Data.Database.Install;
using DaldaVia.Data.Install;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.DataModel.Actions;
using DaldaVia.Data.DataModel.Signals;
using DaldaVia.Data.DataModel.View;
using DaldaVia.Data.Export.Excel;
using DaldaVia.Data.Import;
using DaldaVia.Data.QueryLanguage;
using DaldaVia.Data.Security;
using DaldaVia.Programmability;
using DaldaVia.Programmability.DataModel.EntityViews;
using DaldaVia.Programmability.Functions;
using DaldaVia.SignalProcessing.Cache;
using DaldaVia.SignalProcessing.SignalTypes;
using DaldaVia.UI.Common.Composition;
using DaldaVia.UI.Common.Version;
using DaldaVia.Windows.Controls.ModelEntityControls;
using Newtonsoft.Json;
using Xunit;

namespace DaldaVia.Tests.Programmability
{
    /// <summary>
    /// The standard data model installed on a new local database as the account wizard does it, then its views,
    /// actions, triggers and timesheet functions at work on objects the tests create.
    /// </summary>
    [Collection("DaldaViaApplication")] // the composition catalog is the application's, shared with the application tests
    public class StandardModelTests : IClassFixture<StandardModelTests.InstalledDatabase>
    {
        /// <summary>
        /// These three come from the class fixture and are shared by every test in the class.
        /// </summary>
        private readonly DataContext context;
        private readonly Feature[] features;
        private readonly DataContextSettings settings;

        public StandardModelTests(InstalledDatabase database)
        {
            this.context = database.Context;
            this.features = database.Features;
            this.settings = database.Settings;
            // Each test starts in system mode; a test that turns it off turns it back on before it
            // ends, since the next test gets the same context.
            this.context.EnableSystemMode();
        }

        /// <summary>The features the update coordinator gathers from the providers, installed in order.</summary>
        public sealed class InstalledDatabase : IDisposable
        {
            private readonly LocalDatabase database;

            public InstalledDatabase()
            {
                // The English model; TheGermanModelInstallsToo installs a second, German database
                // through the same Install method.
                this.database = Install("en", out var features);
                this.Features = features;
            }

            public DataContext Context => this.database.Context;

            public DataContextSettings Settings => this.database.Settings;

            /// <summary>The features the update coordinator gathered, in their order.</summary>
            public Feature[] Features { get; }

            /// <summary>
            /// Builds the database in a fixed order: compose the providers, gather the features,
            /// clear the catalog, install the features, then create the admin user with its account
            /// and role, and reopen. CompositionCatalog.Current is global, and this method sets it
            /// twice, so every call changes it for all code in the process.
            /// </summary>
            internal static LocalDatabase Install(string language, out Feature[] features)
            {
                // The module is constructed and discarded; only its constructor runs.
                new DaldaViaModule();
                // The providers of Programmability as the application composes them; the error report handler is left out:
                // its signature names the controls' (WPF) error dialog, which Mono does not load.
                CompositionCatalog.Current = new CompositionContainer(new TypeCatalog(typeof(DaldaViaModule).Assembly.GetTypes().Where(t => t != typeof(ErrorReportHandler))));
                var database = new LocalDatabase();
                database.Context.EnableSystemMode();
                // The features are gathered while the catalog still holds the providers.
                features = UpdateCoordinator.GetFeatures(language).ToArray();
                // The catalog is replaced with an empty container as soon as the features are
                // gathered, and the installation below runs with that empty container.
                CompositionCatalog.Current = new CompositionContainer();
                InstallationManager.Create(database.Context, null, language).ActivateAndInstallFeatures(features);

                // The account's user, an admin, as the first synchronization brings it to a new database.
                var context = database.Context;
                var user = context.Model.Entities["APP_UserDetail"].CreateEntityObject<EntityObject>(context.Environment);
                user.SetMember("APP_Username", "admin");
                user.SetMember("APP_IsTenantAdmin", true);
                // The account row may already exist under the id the file was created with; it is
                // created and marked new only when the query finds nothing.
                var account = context.SelectSingle("From A In SYS_UserAccount Where A.SYS_UserAccountUuid = @Id Select A", new[] { new QueryParameter("@Id", database.UserAccountId) });
                if (account == null)
                {
                    account = context.Model.Entities["SYS_UserAccount"].CreateEntityObject<EntityObject>(database.UserAccountId);
                    account.MarkAsNew(true);
                    context.SaveObject(account);
                }

                user.SetMember("APP_UserAccount", account);
                context.SaveObject(user);
                var role = context.Model.Entities["APP_UserDetailRole"].CreateEntityObject<EntityObject>(context.Environment);
                role.SetMember("APP_UserDetail", user);
                // The role is found by its code, APP_Code 'Admin', among the rows the installation
                // wrote.
                role.SetMember("APP_UserRole", context.SelectSingle("From R In APP_UserRole Where R.APP_Code = 'Admin' Select R"));
                context.SaveObject(role);
                // Reopen disposes the old context and opens a new one, so from here on only
                // database.Context is used; the local variable context still refers to the
                // disposed context.
                database.Reopen();
                // System mode is a setting of the context, so the new context needs it switched on
                // again.
                database.Context.EnableSystemMode();
                // Shows that the reopened environment picked up the user saved above as its
                // current user.
                Assert.Equal(user.ObjectUuid, database.Context.Environment.CurrentUser.ObjectUuid);
                return database;
            }

            public void Dispose() => this.database.Dispose();
        }

        /// <summary>
        /// Members are set in the order given, and null values are set too (Timesheet passes a null
        /// project or task). The object is saved at once, so any exception a trigger throws reaches
        /// the caller; Fails relies on that.
        /// </summary>
        private EntityObject Save(string entity, params (string Name, object Value)[] members)
        {
            var entityObject = this.context.Model.Entities[entity].CreateEntityObject<EntityObject>(this.context.Environment);
            foreach (var member in members)
            {
                entityObject.SetMember(member.Name, member.Value);
            }

            this.context.SaveObject(entityObject);
            return entityObject;
        }

        private EntityObject Reload(EntityObject entityObject) =>
            this.context.SelectSingle(string.Format("From X In {0} Where X.{0}Uuid = @Id Select X", entityObject.Entity.Name), new[] { new QueryParameter("@Id", entityObject.ObjectUuid) });

        /// <summary>
        /// The end time is the begin time plus the hours, e.g. 13:00 with 4.5 hours ends at 17:30;
        /// zero hours makes the end equal to the begin.
        /// </summary>
        private EntityObject Timesheet(EntityObject user, DateTime begin, double hours, EntityObject project = null, EntityObject task = null) =>
            this.Save("APP_Timesheet", ("APP_UserDetail", user), ("APP_BeginTime", begin), ("APP_EndTime", begin.AddHours(hours)), ("APP_Project", project), ("APP_Task", task));

        /// <summary>
        /// A parameter object is built only when the action declares a parameter entity; otherwise
        /// the name/value pairs are ignored. The first input's entity is passed as the entity, or
        /// null when the input set is empty, as for APP_SetInvoiceNumberAction.
        /// </summary>
        private ActionResult Execute(string action, EntityObject[] inputSet, params (string Name, object Value)[] parameter)
        {
            var modelAction = this.context.Model.Actions[action];
            EntityObject parameterObject = null;
            if (modelAction.Parameter?.ModelEntity != null)
            {
                parameterObject = modelAction.Parameter.ModelEntity.CreateEntityObject<EntityObject>(this.context.Environment);
                foreach (var member in parameter)
                {
                    parameterObject.SetMember(member.Name, member.Value);
                }
            }

            return this.context.ExecuteAction(modelAction, inputSet, inputSet.FirstOrDefault()?.Entity, parameterObject);
        }

        /// <summary>The save fails with the message under the key (its text in the current language).</summary>
        private void Fails(Action save, string key)
        {
            // ThrowsAny accepts any exception type, and ToString includes inner exceptions, so the
            // text is still found when it is wrapped in another exception.
            var message = Assert.ThrowsAny<Exception>(save).ToString();
            Assert.True(message.Contains(this.context.Localizer.GetLocalizedText(key, System.Globalization.CultureInfo.CurrentUICulture, key)), key + ": " + message);
        }

        [Fact]
        public void EveryFeatureIsInstalledAndTheViewsOfTheModelLoad()
        {
            var manager = InstallationManager.Create(this.context);
            // Each gathered feature must report Installed on a fresh installation manager.
            Assert.All(this.features, f => Assert.Equal(FeatureStatus.Installed, manager.GetFeatureStatus(f)));
            Assert.Contains("APP_InvoiceDetail", this.context.Model.Entities.Select(e => e.Name));
            // Exactly 10 IronPython actions with the APP_ prefix are expected, not counting
            // APP_CancelImportAction.
            Assert.Equal(10, this.context.Model.Actions.Count(a => a.Binding is IronPythonBinding && a.Name.StartsWith("APP_") && a.Name != "APP_CancelImportAction"));

            // Every embedded markup loads through the view types; all but the signal tracker's note form (its entity comes with
            // the tracker) are the model's views, each on an entity of the model.
            var prefix = "DaldaVia.Programmability.DataModel.EntityViews.";
            // Strips the prefix and the five-character ".xaml" suffix, e.g.
            // "DaldaVia.Programmability.DataModel.EntityViews.APP_UserNoteForm.xaml" becomes
            // "APP_UserNoteForm"; every resource under the prefix has to end in ".xaml" for the
            // length arithmetic to hold.
            var names = typeof(DaldaViaModule).Assembly.GetManifestResourceNames().Where(n => n.StartsWith(prefix)).Select(n => n.Substring(prefix.Length, n.Length - prefix.Length - ".xaml".Length)).ToList();
            // The count is fixed, so adding or removing an embedded view changes this number.
            Assert.Equal(81, names.Count);
            Assert.All(names, n => Assert.NotNull(new EntityView { ConfigurationMarkup = EntityViewDefinitions.GetDefinition(n) }.Configuration));
            Assert.All(names.Where(n => n != "APP_UserNoteForm"), n => Assert.True(this.context.Model.EntityViews.Contains(n) && this.context.Model.EntityViews[n].ConfigurationMarkup != null, n));
            var views = this.context.Model.EntityViews.Where(v => v.ConfigurationMarkup != null).ToList();
            // Checks the reverse direction: every view in the model that has markup names an
            // entity that exists in the model.
            Assert.All(views, v => Assert.True(this.context.Model.Entities.Contains(v.Configuration.ModelEntityName), v.Name));
        }

        [Fact]
        public void TheGermanModelInstallsToo()
        {
            // A second, separate database; using disposes it. Install also resets
            // CompositionCatalog.Current again.
            using (var database = InstalledDatabase.Install("de", out _))
            {
                var localizer = database.Context.Localizer;
                // Localizations are prepared before any friendly name is read.
                localizer.PrepareLocalizations(database.Context);
                Assert.Equal("Kunde", localizer.GetLocalizedFriendlyName(database.Context.Model.Entities["APP_Customer"], new System.Globalization.CultureInfo("de")));
                Assert.NotNull(database.Context.SelectSingle("From W In APP_WorkingTimeLimit Where W.APP_Code = 'DefaultGermany' Select W"));
            }
        }

        [Fact]
        public void TimesheetFunctionsComputeInQueries()
        {
            var user = this.Save("APP_UserDetail", ("APP_Username", "worker"));
            this.Save("APP_WeeklyHoursOfWork", ("APP_UserDetail", user), ("APP_ValidFrom", new DateTime(2024, 1, 1)), ("APP_ValidUntil", new DateTime(2024, 12, 31)),
                ("APP_HoursMonday", 8m), ("APP_HoursTuesday", 8m), ("APP_HoursWednesday", 8m), ("APP_HoursThursday", 8m), ("APP_HoursFriday", 8m), ("APP_HoursSaturday", 0m), ("APP_HoursSunday", 0m));
            this.Timesheet(user, new DateTime(2024, 1, 8, 8, 0, 0), 4);
            this.Timesheet(user, new DateTime(2024, 1, 8, 13, 0, 0), 4.5);
            this.Timesheet(user, new DateTime(2024, 1, 9, 8, 0, 0), 8);
            var vacation = this.Save("APP_Vacation", ("APP_UserDetail", user), ("APP_BeginTime", new DateTime(2024, 1, 10)), ("APP_EndTime", new DateTime(2024, 1, 10)), ("APP_IsWholeDay", true));
            var sickLeave = this.Save("APP_SickLeave", ("APP_UserDetail", user), ("APP_BeginTime", new DateTime(2024, 1, 11)), ("APP_EndTime", new DateTime(2024, 1, 12)), ("APP_IsWholeDay", true));
            this.Save("APP_VacationEntitlement", ("APP_UserDetail", user), ("APP_VacationEntitlementDate", new DateTime(2024, 1, 1)), ("APP_NumberOfWeeks", 5m));
            this.Save("APP_OvertimeCorrection", ("APP_UserDetail", user), ("APP_EffectiveDate", new DateTime(2023, 12, 31)), ("APP_OvertimeInHours", 2m));

            var parameters = new[] { new QueryParameter("@Id", user.ObjectUuid), new QueryParameter("@Begin", new DateTime(2024, 1, 8)), new QueryParameter("@End", new DateTime(2024, 1, 12)) };
            // Names starting with a colon are the model's functions, called from inside the query;
            // @Begin to @End spans Monday 8 to Friday 12 January 2024.
            var hours = this.context.SelectSingle(
                "From U In APP_UserDetail Where U.APP_UserDetailUuid = @Id Select New With { .Actual = :ActualHoursOfWork(U.APP_UserDetailUuid, @Begin, @End, False), " +
                ".Planned = :PlannedHoursOfWork(U.APP_UserDetailUuid, @Begin, @End, False), .Overtime = :Overtime(U.APP_UserDetailUuid, @End, False, False), " +
                ".Remaining = :RemainingVacationWeeks(U.APP_UserDetailUuid, @End), .Average = :AverageHoursOfWorkPerDay(U.APP_UserDetailUuid, @Begin) }", parameters);
            // The expected values match the saved data: Actual 16.5 = 4 + 4.5 on Monday plus 8 on
            // Tuesday. Planned 16 = 40 weekday hours less 8 for the vacation day and 16 for the
            // two sick days. Remaining 4.8 = the 5-week entitlement less the 0.2-week vacation.
            // Average 8 = 40 hours over 5 days. Overtime −37.5 = 16.5 worked plus the 2-hour
            // correction less 56 planned hours since 1 January (40 plus 16). The name array is in
            // a different order from the query and is matched by position.
            Assert.Equal(new[] { 16.5m, 16m, 4.8m, 8m, -37.5m }, new[] { "Actual", "Planned", "Remaining", "Average", "Overtime" }.Select(n => Convert.ToDecimal(hours.GetMember(n))));

            // The in-memory variants over the loaded rows, and the leaves of a user in an interval.
            var inMemory = this.context.SelectSingle(
                "From U In APP_UserDetail Where U.APP_UserDetailUuid = @Id Select New With { U.UserDetailUuid, .Actual = :ActualHoursOfWork2(U.UserDetailUuid, @Begin, @End, False), " +
                ".Planned = :PlannedHoursOfWork2(U.UserDetailUuid, @Begin, @End, False), .Overtime = :Overtime2(U.UserDetailUuid, @End, False, False), " +
                ".Remaining = :RemainingVacationWeeks2(U.UserDetailUuid, @End), .Vacation = :VacationDurationInIntervalInHours(@Begin, @End, U.UserDetailUuid), .SickLeave = :SickLeaveDurationInIntervalInWeeks(@Begin, @End, U.UserDetailUuid) }", parameters);
            // Expects the same four figures as the query above, plus 8 vacation hours (one whole
            // day) and 0.4 sick-leave weeks (16 of 40 weekly hours) in the interval.
            Assert.Equal(new[] { 16.5m, 16m, 4.8m, -37.5m, 8m, 0.4m }, new[] { "Actual", "Planned", "Remaining", "Overtime", "Vacation", "SickLeave" }.Select(n => Convert.ToDecimal(inMemory.GetMember(n))));

            var leaves = new[] { new QueryParameter("@Vacation", vacation.ObjectUuid), new QueryParameter("@SickLeave", sickLeave.ObjectUuid) };
            var vacationDuration = this.context.SelectSingle("From V In APP_Vacation Where V.APP_VacationUuid = @Vacation Select New With { V.VacationUuid, .Hours = :VacationDurationInHours(V.APP_VacationUuid), .Weeks = :VacationDurationInWeeks(V.APP_VacationUuid), .InMemory = :VacationDurationInWeeks2(V.VacationUuid) }", leaves);
            var sickLeaveDuration = this.context.SelectSingle("From S In APP_SickLeave Where S.APP_SickLeaveUuid = @SickLeave Select New With { .Hours = :SickLeaveDurationInHours(S.APP_SickLeaveUuid), .Weeks = :SickLeaveDurationInWeeks(S.APP_SickLeaveUuid) }", leaves);
            // Vacation: 8 hours, and 0.2 weeks both from the query and in memory (8 of 40 weekly
            // hours); sick leave: 16 hours over two days, i.e. 0.4 weeks.
            Assert.Equal(new[] { 8m, 0.2m, 0.2m, 16m, 0.4m }, new[] { vacationDuration.GetMember("Hours"), vacationDuration.GetMember("Weeks"), vacationDuration.GetMember("InMemory"), sickLeaveDuration.GetMember("Hours"), sickLeaveDuration.GetMember("Weeks") }.Select(Convert.ToDecimal));
        }

        [Fact]
        public void ATimesheetThatEndsWhereItBeginsAddsNoHours()
        {
            var user = this.Save("APP_UserDetail", ("APP_Username", "stopper"));
            // Zero hours makes a timesheet that starts and ends at 10:00.
            this.Timesheet(user, new DateTime(2024, 5, 6, 10, 0, 0), 0);
            this.Timesheet(user, new DateTime(2024, 5, 6, 13, 0, 0), 2);

            var parameters = new[] { new QueryParameter("@Id", user.ObjectUuid), new QueryParameter("@Day", new DateTime(2024, 5, 6)) };
            // Using @Day as both ends of the interval covers just that one day.
            var hours = this.context.SelectSingle("From U In APP_UserDetail Where U.APP_UserDetailUuid = @Id Select New With { .Actual = :ActualHoursOfWork(U.APP_UserDetailUuid, @Day, @Day, False) }", parameters);
            // Only the 13:00 timesheet counts, so 2 rather than 2 plus anything from the
            // zero-length one.
            Assert.Equal(2m, Convert.ToDecimal(hours.GetMember("Actual")));
        }

        [Fact]
        public void TimesheetsAndSignalsAreDurationsOrPointsInTime()
        {
            // The working time validation reads a day's time sheets as durations: the gap between them is the break.
            var user = this.Save("APP_UserDetail", ("APP_Username", "walker"));
            // 08:00–12:00 and 12:30–17:00: 4 + 4.5 = 8.5 hours of work, and the gap from 12:00 to
            // 12:30 is 0.5 hours of break.
            var day = WorkingTimeValidation.GetBreakInformationSingleDay(new[] { this.Timesheet(user, new DateTime(2024, 3, 4, 8, 0, 0), 4), this.Timesheet(user, new DateTime(2024, 3, 4, 12, 30, 0), 4.5) });
            Assert.Equal(new[] { 8.5, 0.5 }, new[] { day.Work.TotalTime.TotalHours, day.Breaks.TotalTime.TotalHours });

            // Signal storage files each cleansed signal by its begin and end time or by its event time; the entities hold the
            // members their interfaces ask for, so the model validates.
            var signals = this.context.Model.Entities.Where(e => e.Name.StartsWith("APP_Cleansed")).Select(e => e.CreateEntityObject<EntityObject>(this.context.Environment)).ToList();
            // The model is expected to hold 13 entities whose names start with APP_Cleansed.
            Assert.Equal(13, signals.Count);
            // The != works as an exclusive or: each object must implement exactly one of IDuration
            // and IPointSignal.
            Assert.All(signals, s => Assert.True((s is IDuration) != (s is IPointSignal), s.Entity.Name));
            IList<PropertyValidationMessage> messages = new List<PropertyValidationMessage>();
            foreach (var entity in this.context.Model.Entities)
            {
                // Validation adds its findings to the shared list through ref, across all
                // entities.
                entity.Validate(ref messages, false);
            }

            // Only messages about ImplementedInterfaces are checked; other validation messages are
            // not.
            Assert.DoesNotContain(messages, m => m.PropertyName == "ImplementedInterfaces");
        }

        [Fact]
        public void InvoiceActionsBillTimesheetsNumberSortPrintAndDeleteInvoices()
        {
            var austria = this.context.SelectSingle("From C In APP_Country Where C.APP_IsoCode = 'AT' Select C");
            this.Save("APP_Company", ("APP_CompanyName", "Own Company"), ("APP_Country", austria));
            var user = this.Save("APP_UserDetail", ("APP_Username", "consultant"), ("APP_Firstname", "Ann"), ("APP_Lastname", "Smith"));
            var customer = this.Save("APP_Customer", ("APP_Code", "C1"), ("APP_CompanyName", "Customer One"), ("APP_HourlyRate", 100m), ("APP_Country", austria));
            var project = this.Save("APP_Project", ("APP_Code", "P1"), ("APP_ProjectName", "Project One"), ("APP_Customer", customer), ("APP_Billable", true));
            var other = this.Save("APP_Project", ("APP_Code", "P2"), ("APP_Customer", customer), ("APP_Billable", true));
            var task = this.Save("APP_Task", ("APP_Code", "T1"), ("APP_Description", "Design"), ("APP_Project", project));
            // 3 hours on the Design task, and 2 hours the next day with a 50 km journey, both on
            // P1 at the customer's hourly rate of 100.
            var design = this.Timesheet(user, new DateTime(2024, 2, 5, 9, 0, 0), 3, project, task);
            var travel = this.Timesheet(user, new DateTime(2024, 2, 6, 9, 0, 0), 2, project);
            travel.SetMember("APP_JourneyDistance", 50m);
            this.context.SaveObject(travel);

            // The two timesheets belong to P1 and P2. The action returns its error in the result
            // rather than throwing it.
            var mixed = this.Execute("APP_CreateInvoiceAction", new[] { design, this.Timesheet(user, new DateTime(2024, 2, 7, 9, 0, 0), 1, other) });
            Assert.Contains(this.context.Localizer.GetLocalizedText("Action.APP_CreateInvoiceAction.ProjectsNotEqual", System.Globalization.CultureInfo.CurrentUICulture), mixed.Exception.ToString());

            var created = this.Execute("APP_CreateInvoiceAction", new[] { design, travel }, ("APP_InvoiceDate", new DateTime(2024, 2, 29)), ("APP_InvoiceNumber", "R-1"), ("APP_InvoiceNumberIsSet", true));
            Assert.True(created.Succeeded(), created.Exception?.ToString());
            var invoice = this.context.SelectSingle("From I In APP_Invoice Where I.APP_InvoiceNumber = 'R-1' Select I");
            // 520 is the net revenue across 3 invoice details, and 624 = 520 × 1.2.
            Assert.Equal(new object[] { 520m, 624m, 3m }, new[] { invoice.GetMember("APP_Revenue"), invoice.GetMember("APP_GrossRevenue"), invoice.GetMember("APP_InvoiceDetailCount") });
            // The relation is read under the key "Invoice", not the APP_ name.
            Assert.Equal(invoice.ObjectUuid, this.Reload(travel).RelationIdentifiers["Invoice"]);
            Assert.Equal(100m, this.Reload(travel).GetMember("APP_HourlyRateBilled"));

            var details = this.context.Select("From D In APP_InvoiceDetail Where D.APP_Invoice = @Id Order By D.APP_InvoiceDetailPosition Select D", new[] { new QueryParameter("@Id", invoice.ObjectUuid) }).ToList();
            // Details are ordered by position, so details[0] is the first one.
            Assert.Equal(new object[] { 1m, 2m, 3m }, details.Select(d => d.GetMember("APP_InvoiceDetailPosition")));
            Assert.True(this.Execute("APP_SortInvoiceDetailDownAction", new[] { details[0] }).Succeeded());
            // Moving the first detail down takes it to position 2, and moving it up again brings
            // it back to 1.
            Assert.Equal(2m, this.Reload(details[0]).GetMember("APP_InvoiceDetailPosition"));
            Assert.True(this.Execute("APP_SortInvoiceDetailUpAction", new[] { details[0] }).Succeeded());
            Assert.Equal(1m, this.Reload(details[0]).GetMember("APP_InvoiceDetailPosition"));

            var service = this.context.SelectSingle("From A In APP_Article Where A.APP_Code = 'serviceTime' Select A");
            Assert.True(this.Execute("APP_SetArticleToInvoiceDetailAction", new[] { details[2] }, ("APP_Article", service)).Succeeded());
            // Giving the third detail the serviceTime article brings the revenue from 520 down to
            // 500.
            Assert.Equal(500m, this.Reload(invoice).GetMember("APP_Revenue"));

            var late = this.Timesheet(user, new DateTime(2024, 2, 8, 9, 0, 0), 1, project);
            Assert.True(this.Execute("APP_AssignTimesheetToInvoiceAction", new[] { late }, ("APP_Invoice", invoice)).Succeeded());
            Assert.Equal(invoice.ObjectUuid, this.Reload(late).RelationIdentifiers["Invoice"]);

            var report = this.Execute("APP_CreateInvoiceReportAction", new[] { invoice });
            // A PDF file starts with the ASCII bytes "%PDF".
            Assert.StartsWith("%PDF", System.Text.Encoding.ASCII.GetString(((FileActionResult)report.Result).FileContents, 0, 4));
            var timeReport = this.Execute("APP_PrintTimeReportAction", new[] { user }, ("APP_StartDate", new DateTime(2024, 2, 1)), ("APP_EndDate", new DateTime(2024, 2, 29)), ("APP_IsPdf", true));
            Assert.Equal("TimeReport.pdf", ((FileActionResult)timeReport.Result).FileDownloadName);

            // No invoice number is given, so the invoice is saved with APP_InvoiceNumberIsSet
            // false.
            var unnumbered = this.Execute("APP_CreateInvoiceAction", new[] { this.Timesheet(user, new DateTime(2024, 2, 9, 9, 0, 0), 1, project) }, ("APP_InvoiceDate", new DateTime(2024, 2, 29)));
            Assert.True(unnumbered.Succeeded(), unnumbered.Exception?.ToString());
            // No other test in this class saves an invoice without a set number, so this query
            // finds the one just created.
            var automatic = this.context.SelectSingle("From I In APP_Invoice Where I.APP_InvoiceNumberIsSet = False Select I");
            Assert.True(this.Execute("APP_SetInvoiceNumberAction", new EntityObject[0], ("APP_InvoiceNumberPrefix", "2024-02-"), ("APP_InvoiceSequence", 10m)).Succeeded());
            Assert.True(this.Execute("APP_SetInvoiceNumberAutomaticAction", new[] { automatic }).Succeeded());
            // The expected number is the prefix followed by 11, one past the sequence of 10,
            // written with three digits.
            Assert.Equal("2024-02-011", this.Reload(automatic).GetMember("APP_InvoiceNumber"));

            Assert.True(this.Execute("APP_DeleteInvoiceAction", new[] { invoice }).Succeeded());
            Assert.Null(this.Reload(invoice));
            // Deleting the invoice removes it and clears the invoice relation of its timesheets.
            Assert.Null(this.Reload(design).RelationIdentifiers["Invoice"]);
        }

        [Fact]
        public void TheAdminHoldsTheRoleAndAClerkIsRefusedTheSettings()
        {
            // A new account row under a random id, for the clerk to impersonate.
            var account = this.context.Model.Entities["SYS_UserAccount"].CreateEntityObject<EntityObject>(Guid.NewGuid());
            account.MarkAsNew(true);
            this.context.SaveObject(account);
            var clerk = this.Save("APP_UserDetail", ("APP_Username", "clerk"), ("APP_UserAccount", account));
            this.Save("APP_UserDetailRole", ("APP_UserDetail", clerk), ("APP_UserRole", this.context.SelectSingle("From R In APP_UserRole Where R.APP_Code = 'User' Select R")));

            // Permissions are checked only outside system mode, so it is turned off until the
            // finally block.
            this.context.DisableSystemMode();
            try
            {
                Assert.True(this.context.UserHasAdminRole());
                // As the admin from the fixture, saving the model succeeds.
                this.context.SaveModel(this.context.GetWritableModel(true));
                // From here on the context acts as the clerk, whose only role is 'User'.
                this.context.BeginImpersonateUser(account.ObjectUuid);
                Assert.False(this.context.UserHasAdminRole());
                Assert.Equal("User does not have administrator permissions.", Assert.Throws<SecurityException>(() => this.context.SaveModel(this.context.GetWritableModel(true))).Message);

                var settings = this.context.SelectSingle("From G In APP_GlobalSettings Select G");
                // Setting a member on the settings throws at once, before any save.
                Assert.Throws<SecurityException>(() => settings.SetMember("APP_AllowDurationTimesheets", false));
                // Exactly one unsatisfied permission is expected, and it carries this exact text.
                Assert.Equal("Only administrators are allowed to modify settings.", Assert.Single(PermissionEvaluator.GetUnsatisfiedEntityCrudPermissions(settings, this.context.Environment)).Message);
            }
            finally
            {
                // The impersonation ends before system mode is restored, so the next test gets the
                // admin back in system mode.
                this.context.EndImpersonateUser();
                this.context.EnableSystemMode();
            }
        }

        [Fact]
        public void TriggersGuardWhatTheirMessagesSay()
        {
            var user = this.Save("APP_UserDetail", ("APP_Username", "planner"));
            this.Save("APP_WeeklyHoursOfWork", ("APP_UserDetail", user), ("APP_ValidFrom", new DateTime(2024, 1, 1)), ("APP_ValidUntil", new DateTime(2024, 6, 30)));
            // The first record runs 1 January to 30 June and the second starts 1 June, so the two
            // overlap in June.
            Fails(() => this.Save("APP_WeeklyHoursOfWork", ("APP_UserDetail", user), ("APP_ValidFrom", new DateTime(2024, 6, 1)), ("APP_ValidUntil", new DateTime(2024, 12, 31))), "Trigger.APP_WeeklyHoursOfWork.APP_PreventOverlapping");

            var profile = this.Save("APP_FormattingProfile", ("APP_Name", "Plain"), ("APP_KeyFigureExpression", null), ("APP_KeyFigureFormatPattern", "0.0"), ("APP_ShowKeyFigureInPercent", true));
            // Without a key figure expression, the save clears the format pattern and sets the
            // percent flag to false; the reload shows what was stored.
            Assert.Null(this.Reload(profile).GetMember("APP_KeyFigureFormatPattern"));
            Assert.Equal(false, this.Reload(profile).GetMember("APP_ShowKeyFigureInPercent"));

            var travelCosts = this.context.SelectSingle("From A In APP_Article Where A.APP_Code = 'travelCosts' Select A");
            Fails(() => this.context.DeleteObject(travelCosts), "Trigger.APP_Article.APP_PreventChangeDeleteDefault.DeleteNotAllowed");
            // Reloaded after the refused delete, so the change of code starts from the stored row.
            travelCosts = this.Reload(travelCosts);
            travelCosts.SetMember("APP_Code", "journey");
            Fails(() => this.context.SaveObject(travelCosts), "Trigger.APP_Article.APP_PreventChangeDeleteDefault.ChangeOfCodeNotAllowed");

            // An earlier test may already have saved the company, and only one is allowed, so it
            // is created only when none exists.
            if (this.context.SelectSingle("From C In APP_Company Select C") == null)
            {
                this.Save("APP_Company", ("APP_CompanyName", "First"), ("APP_Country", this.context.SelectSingle("From C In APP_Country Select C")));
            }

            Fails(() => this.Save("APP_Company", ("APP_CompanyName", "Second")), "Trigger.APP_CompanyOnInsertBeforeSaveTrigger.OnlyOneEntryPossible");

            var settings = this.context.SelectSingle("From G In APP_GlobalSettings Select G");
            // The expression has no closing parenthesis, and the save trigger rejects it.
            settings.SetMember("APP_InvoiceNumberPrefixStructure", ":FormatDate(@InvoiceDate, ");
            Fails(() => this.context.SaveObject(settings), "Trigger.APP_GlobalSettingsBeforeSave.InvoiceNumberPrefixStructureIsIncorrect");

            this.Save("APP_Invoice", ("APP_InvoiceNumber", "I-1"), ("APP_InvoiceNumberIsSet", true));
            // The second I-1 has the same number as the first, which is refused even in system
            // mode.
            Fails(() => this.Save("APP_Invoice", ("APP_InvoiceNumber", "I-1"), ("APP_InvoiceNumberIsSet", true)), "Trigger.APP_Invoice.APP_InsertUpdateBeforeSaveTrigger.InvoiceNumberNotUnique");
            // A deviating revenue together with a detail count is rejected before the number is
            // checked further.
            Fails(() => this.Save("APP_Invoice", ("APP_InvoiceNumber", "I-2"), ("APP_DeviatingRevenue", 10m), ("APP_InvoiceDetailCount", 1m)), "Trigger.APP_Invoice.APP_InsertUpdateBeforeSaveTrigger.NoCombinationOfDeviatingRevenueAndGrossRevenueAllowed");
            this.context.DisableSystemMode();
            try
            {
                // Outside system mode, saving any invoice is refused with OnlyServerAllowed.
                Fails(() => this.Save("APP_Invoice", ("APP_InvoiceNumber", "I-3")), "Trigger.APP_Invoice.APP_InsertUpdateBeforeSaveTrigger.OnlyServerAllowed");
            }
            finally
            {
                this.context.EnableSystemMode();
            }
        }

        [Fact]
        public void AnImportOnAStoredDefinitionReportsItsResultAsTheImportDialogReadsIt()
        {
            // The definition editor stores the definition as UTF-8 bytes, which the import dialog reads back.
            var sheet = new ImportSheetDefinition { SourceWorksheetName = "default", TargetModelEntityName = "APP_Customer" };
            // Code is the key column that rows are matched on.
            sheet.Columns.Add(new ImportColumnDefinition { SourceColumnName = "Code", TargetPropertyName = "APP_Code", IsKey = true });
            sheet.Columns.Add(new ImportColumnDefinition { SourceColumnName = "Name", TargetPropertyName = "APP_CompanyName" });
            var book = new ImportBookDefinition { SourceProvider = "csv" };
            book.Sheets.Add(sheet);
            // The definition is stored as the UTF-8 bytes of its XML document.
            var definition = this.Save("APP_ImportDefinition", ("APP_ImportDefinitionName", "Customers"), ("APP_Definition", Encoding.UTF8.GetBytes(new XDocument(book.WriteXML()).ToString())));
            // The definition is read back through the entity name ImportDefinition and the member
            // Definition, as written here.
            var stored = (byte[])this.context.SelectSingle("From I In ImportDefinition Where I.ImportDefinitionUuid = @DefId Select I", new[] { new QueryParameter("DefId", definition.ObjectUuid) }).GetMember("Definition");

            var state = this.Save("APP_ImportTaskState");
            // The CSV holds a header line and one row, separated by semicolons; Wait blocks until
            // the import has finished, so the task state holds its result when it is read below.
            ImportServiceClientFactory.Create(this.context, this.settings.CloneForFork(this.context))
                .Import(Encoding.UTF8.GetString(stored), Encoding.UTF8.GetBytes("Code;Name\nI1;Imported One\n"), "customers.csv", true, state.ObjectUuid, definition.ObjectUuid, "Customers", null, null).Wait();

            // On completion the dialog reads the task state's result, JSON as bytes.
            var result = (byte[])this.context.SelectSingleAsync(new EntityObjectProxy(state.ObjectUuid, state.Entity.Name)).Wait().GetMember("APP_ImportResult");
            using (var reader = new JsonTextReader(new StreamReader(new MemoryStream(result))))
            {
                // "default" is the sheet's SourceWorksheetName; one row was imported, so one
                // object is counted as created.
                Assert.Equal(1, ImportResult.FromJSON(reader, this.context.Model).CreatedCounts["default"]);
            }
        }

        [Fact]
        public void AListIsExportedWithoutATemplateAsItsRowsValuesUnderTheirHeaders()
        {
            var austria = this.context.SelectSingle("From C In APP_Country Where C.APP_IsoCode = 'AT' Select C");
            this.Save("APP_Customer", ("APP_Code", "X1"), ("APP_CompanyName", "Export One"), ("APP_Town", "Graz"), ("APP_Country", austria), ("APP_HourlyRate", 90m));
            // The domain has the same setup as the current one and is unloaded in finally even
            // when an assertion fails.
            var domain = AppDomain.CreateDomain("ListExport", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                // A list naming only its entity is queried with all its relations, as the grid does.
                var export = (ListExport)domain.CreateInstanceAndUnwrap(typeof(ListExport).Assembly.FullName, typeof(ListExport).FullName);
                // Only strings and a Guid cross into the other domain; ListExport opens its own
                // context from them.
                var rows = export.Run(this.settings.DbClientSettings.ConnectionString, this.settings.DbClientSettings.UserAccountId, "APP_DefaultCustomerList", "From C In APP_Customer.Include(*) Where C.APP_Code = 'X1' Select C");
                // Each row's cells are joined with "|"; the country relation shows as the
                // country's name.
                Assert.Equal(new[] { "Customer Code|Company Name|Town|Country|Hourly Rate", "X1|Export One|Graz|Austria|90" }, rows);
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }

        [Fact]
        public void ProcessingBooksTheUsersTimesheetsButNotItsDurations()
        {
            var day = new DateTime(2024, 4, 2);
            // Both timesheets belong to the current user, the admin from the fixture.
            this.Timesheet(this.context.Environment.CurrentUser, day.AddHours(9), 2);
            var duration = this.Timesheet(this.context.Environment.CurrentUser, day.AddHours(13), 1);
            // Only this 13:00 timesheet is marked as a duration timesheet.
            duration.SetMember("APP_IsDurationTimesheet", true);
            this.context.SaveObject(duration);

            DurationSignal[] booked = null;
            using (var done = new ManualResetEventSlim())
            {
                // The interval covers the whole day; the callback stores the timesheets and sets
                // the event so the test can continue.
                new TimesheetDurationCache(this.context).LoadAsync(new MultiDuration(day, day.AddDays(1)), t =>
                {
                    booked = t;
                    done.Set();
                });
                // The 30-second wait keeps the test from hanging if the callback never runs.
                Assert.True(done.Wait(TimeSpan.FromSeconds(30)), "The timesheets did not answer.");
            }

            // Only the 9:00 timesheet comes back; the duration timesheet at 13:00 is left out.
            Assert.Equal(new[] { day.AddHours(9) }, booked.Select(t => t.BeginTime));
        }

        /// <summary>
        /// A list of the model in its grid and exported, in an application domain of its own: the controls' assembly,
        /// which prepares the grid's columns, stops Mono's XAML reader once loaded (see ReportDefinitionTests).
        /// </summary>
        public class ListExport : MarshalByRefObject
        {
            public string[] Run(string connectionString, Guid userAccountId, string listName, string query)
            {
                // A client context on the same file, without a version check, opened inside this
                // domain.
                var settings = new DataContextSettings { DataContextType = DataContextType.Client, PerformVersionCheck = false };
                settings.DbClientSettings = new DbClientSettings { ProviderName = "System.Data.SqlServerCe.4.0", ConnectionString = connectionString, UserAccountId = userAccountId };
                using (var context = DataContext.Create(settings))
                {
                    context.EnableSystemMode();
                    // The view's configuration is cast to a List, so listName must name a list
                    // view.
                    var list = (List)context.Model.EntityViews[listName].Configuration;
                    // Only bound cells are exported; other column types are skipped.
                    var columns = list.Columns.OfType<BoundCell>().ToList();
                    var data = Export(context, list.ModelEntityName, columns, context.Select(query).ToList());
                    using (var workbook = new XLWorkbook(new MemoryStream(data)))
                    {
                        // Each row used in the first worksheet is read across its first
                        // columns.Count cells, e.g. "X1|Export One|Graz|Austria|90".
                        return workbook.Worksheets.First().RowsUsed().Select(r => string.Join("|", r.Cells(1, columns.Count).Select(c => c.GetString()))).ToArray();
                    }
                }
            }

            /// <summary>
            /// The grid's columns prepared from the members their content names (CellTemplateBuilder.Create), then the
            /// list exported without a template. Compiled only when called, after the model and the list are read.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            private static byte[] Export(DataContext context, string entityName, List<BoundCell> columns, List<EntityObject> items)
            {
                foreach (var cell in columns)
                {
                    // A cell is prepared only when its content names a property or relation of the
                    // entity; cells that match nothing stay as they are.
                    if (CellTemplateBuilder.FindPropertyOrRelation(context.Model.Entities[entityName], cell.Content, out var entity, out var property, out var relation))
                    {
                        CellTemplateBuilder.PrepareCell(cell, entity, property, relation, context.Localizer);
                    }
                }

                // The null first argument means no template is used, so the exporter writes a
                // header row and then one row per item.
                return XlsxExporter2.Export(null, items, columns, null, CancellationToken.None);
            }
        }
    }
}
