using System;
using System.ComponentModel.Composition.Hosting;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using DaldaVia.Data;
using DaldaVia.Data.QueryLanguage;
using DaldaVia.UI.Common;
using DaldaVia.UI.Common.Composition;
using DaldaVia.UI.Modules.TimesheetCalendar;
using DaldaVia.UI.Modules.TimesheetCalendar.Converters;
using Xunit;

namespace DaldaVia.Tests.Calendar
{
    /// <summary>
    /// The calendar's month of a user on a local database: its working time, the selection, and timesheets
    /// created and moved through the calendar's view model. Planned: 8 hours Monday to Friday, Friday 8 March 2024
    /// a legal holiday; booked: Tuesday 7.5 hours, Wednesday 2, Thursday a 4-hour duration timesheet.
    /// The calendar runs in an application domain of its own: its view models load WindowsBase, after which Mono's
    /// System.Xaml reads no XAML, which the other tests (and the database's creation) need.
    /// </summary>
    [Collection("DaldaViaApplication")]
    public class CalendarTests : IDisposable
    {
        private readonly AppDomain domain = AppDomain.CreateDomain("Calendar", null, AppDomain.CurrentDomain.SetupInformation);
        private readonly CalendarScenario scenario;

        public CalendarTests()
        {
            this.scenario = (CalendarScenario)this.domain.CreateInstanceAndUnwrap(typeof(CalendarScenario).Assembly.FullName, typeof(CalendarScenario).FullName);
        }

        public void Dispose()
        {
            this.scenario.Dispose();
            AppDomain.Unload(this.domain);
        }

        [Fact]
        public void TheMonthsWorkingTimeIsBookedAgainstThePlannedHours() => this.scenario.Run("TheMonthsWorkingTimeIsBookedAgainstThePlannedHours");

        [Fact]
        public void TheWorkingTimeConvertersShowTheDeviationOrTheBookedAndPlannedHours() => this.scenario.Run("TheWorkingTimeConvertersShowTheDeviationOrTheBookedAndPlannedHours");

        [Fact]
        public void SelectedTimesheetsAreAddedWithControlAndAnotherDaysTimesheetSelectsItsDay() => this.scenario.Run("SelectedTimesheetsAreAddedWithControlAndAnotherDaysTimesheetSelectsItsDay");

        [Fact]
        public void AMovedTimesheetIsSavedOnItsNewDay() => this.scenario.Run("AMovedTimesheetIsSavedOnItsNewDay");

        [Fact]
        public void ANewTimesheetIsSavedForTheSelectedUser() => this.scenario.Run("ANewTimesheetIsSavedForTheSelectedUser");

        [Fact]
        public void ANewTimesheetTakesTheSelectedTemplatesMembersButNotItsTimes() => this.scenario.Run("ANewTimesheetTakesTheSelectedTemplatesMembersButNotItsTimes");

        [Fact]
        public void WithoutFormattingProfilesNoneIsShownAndNoneIsStored() => this.scenario.Run("WithoutFormattingProfilesNoneIsShownAndNoneIsStored");
    }

    /// <summary>
    /// Runs the calendar tests in the calendar's application domain: the database is made there first, then the
    /// calendar is composed (its types, and so WindowsBase, load only then).
    /// </summary>
    public class CalendarScenario : MarshalByRefObject, IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        private readonly CalendarDatabase db;
        private object session;

        public CalendarScenario()
        {
            Directory.CreateDirectory(this.folder);
            System.Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(this.folder, "data"));
            this.db = new CalendarDatabase();
            this.Compose();
        }

        /// <summary>
        /// Runs a test of the session; a failure crosses the application domains as its text (xunit's exceptions
        /// do not serialize).
        /// </summary>
        public void Run(string test)
        {
            try
            {
                typeof(CalendarSession).GetMethod(test).Invoke(this.session, null);
            }
            catch (System.Reflection.TargetInvocationException ex)
            {
                throw new InvalidOperationException(ex.InnerException.ToString());
            }
        }

        public void Dispose()
        {
            CalendarSession.Close();
            try
            {
                this.db.Dispose();
                Directory.Delete(this.folder, true);
            }
            catch (IOException)
            {
                // A load of the month still running in the background may write beside the database: the temporary
                // folders are left behind then.
            }
        }

        /// <summary>
        /// Compiled only when called, after the database is made.
        /// </summary>
        private void Compose()
        {
            this.session = CalendarSession.Create(this.db);
        }
    }

    /// <summary>
    /// The calendar and its settings pane on the database, composed as the module does before a user is chosen.
    /// Internal, so that test discovery (in the tests' own domain) does not load the calendar's types.
    /// </summary>
    internal class CalendarSession
    {
        private static readonly DateTime Tuesday = new DateTime(2024, 3, 5);

        private readonly CalendarDatabase db;
        private readonly TimesheetCalendarViewModel calendar;

        private CalendarSession(CalendarDatabase db)
        {
            this.db = db;
            db.Save("WeeklyHoursOfWork", "ValidFrom", new DateTime(2024, 1, 1), "ValidUntil", new DateTime(2024, 12, 31), "HoursMonday", 8m, "HoursTuesday", 8m,
                "HoursWednesday", 8m, "HoursThursday", 8m, "HoursFriday", 8m, "HoursSaturday", 0m, "HoursSunday", 0m, "UserDetail", db.User);
            db.Save("LegalHoliday", "LegalHolidayDate", new DateTime(2024, 3, 8));
            db.AddTimesheet(Tuesday.AddHours(9), Tuesday.AddHours(12));
            db.AddTimesheet(Tuesday.AddHours(13), Tuesday.AddHours(17.5));
            db.AddTimesheet(Tuesday.AddDays(1).AddHours(9), Tuesday.AddDays(1).AddHours(11));
            db.AddTimesheet(Tuesday.AddDays(2), Tuesday.AddDays(2).AddHours(4), true);
            db.AddTimesheet(new DateTime(2024, 2, 28, 9, 0, 0), new DateTime(2024, 2, 28, 17, 0, 0));

            IdentifierHelper.CommandLineConfigurationName = "Test";
            DaldaViaApplication.Current.InitializeSettings();
            CompositionCatalog.Current = new CompositionContainer(new TypeCatalog(typeof(TimesheetCalendarViewModel), typeof(CalendarSettingsViewModel)));
            this.calendar = CompositionCatalog.Current.GetExportedValue<TimesheetCalendarViewModel>();
            CompositionCatalog.Current.GetExportedValue<CalendarSettingsViewModel>();
            this.calendar.SelectedDataContextConnection = new DataContextConnection { Name = "Client", DataContext = db.Context };
        }

        public static object Create(CalendarDatabase db)
        {
            // The working-time converters implement WPF's IValueConverter and the formatting values hold a WPF Brush,
            // which Mono lacks: the test assembly answers for PresentationFramework and PresentationCore with the
            // types below.
            AppDomain.CurrentDomain.AssemblyResolve += (s, e) => e.Name.StartsWith("PresentationFramework,") || e.Name.StartsWith("PresentationCore,") ? typeof(CalendarSession).Assembly : null;
            return new CalendarSession(db);
        }

        public static void Close()
        {
            CompositionCatalog.Current = null;
            DaldaViaApplication.Current.Dispose();
        }

        public void TheMonthsWorkingTimeIsBookedAgainstThePlannedHours()
        {
            var month = this.OpenMonth();

            Assert.Equal(new[] { 7.5m, 13.5m, 13.5m }, new[] { month.TimesheetEntriesDay, month.TimesheetEntriesWeek, month.TimesheetEntriesMonth });
            Assert.Equal(new[] { 8m, 32m, 160m }, new[] { month.HoursPerDay, month.HoursPerWeek, month.HoursPerMonth });
            Assert.Equal(new[] { -0.5m, -18.5m, -146.5m }, new[] { month.DeviationHoursPerDay, month.DeviationHoursPerWeek, month.DeviationHoursPerMonth });
            Assert.Equal(2, month.Days.Single(d => d.BeginTime == Tuesday).TimesheetsDay.Count());
            Assert.Single(month.Days.Single(d => d.BeginTime == Tuesday.AddDays(2)).DurationTimesheets);
        }

        public void TheWorkingTimeConvertersShowTheDeviationOrTheBookedAndPlannedHours()
        {
            var month = this.OpenMonth();

            Assert.Equal("-0.50 h", Convert<SelectedMonthToDayWorkingTimeConverter>(month));
            Assert.Equal("-18.50 h", Convert<SelectedMonthToWeekWorkingTimeConverter>(month));
            Assert.Equal("-146.50 h", Convert<SelectedMonthToMonthWorkingTimeConverter>(month));
            Assert.Equal(string.Empty, Convert<SelectedMonthToMonthWorkingTimeConverter>(null));

            this.db.Context.Environment.GlobalSettings.SetMember("ShowAbsoluteWorkingTimeInCalendar", true);
            Assert.Equal("7.50 / 8.00", Convert<SelectedMonthToDayWorkingTimeConverter>(month));
            Assert.Equal("13.50 / 160.00", Convert<SelectedMonthToMonthWorkingTimeConverter>(month));
        }

        public void SelectedTimesheetsAreAddedWithControlAndAnotherDaysTimesheetSelectsItsDay()
        {
            var month = this.OpenMonth();
            var morning = month.Timesheets.Single(t => t.BeginTime == Tuesday.AddHours(9));
            var afternoon = month.Timesheets.Single(t => t.BeginTime == Tuesday.AddHours(13));
            var wednesday = month.Timesheets.Single(t => t.BeginTime == Tuesday.AddDays(1).AddHours(9));

            this.calendar.SelectTimesheet(morning.Timesheet.ObjectUuid, false, Tuesday, true);
            this.calendar.SelectTimesheet(afternoon.Timesheet.ObjectUuid, true, Tuesday, true);
            Assert.True(morning.IsSelected && afternoon.IsSelected);
            Assert.Equal(7.5m, this.calendar.SelectedItemsDuration);

            this.calendar.SelectTimesheet(afternoon.Timesheet.ObjectUuid, true, Tuesday, true);
            Assert.False(afternoon.IsSelected);

            this.calendar.SelectTimesheet(wednesday.Timesheet.ObjectUuid, false, Tuesday.AddDays(1), true);
            Assert.False(morning.IsSelected);
            Assert.Equal(Tuesday.AddDays(1), this.calendar.SelectedDay);
            Assert.Equal(2m, month.TimesheetEntriesDay);
        }

        public void AMovedTimesheetIsSavedOnItsNewDay()
        {
            var month = this.OpenMonth();
            var timesheet = month.Timesheets.Single(t => t.BeginTime == Tuesday.AddDays(1).AddHours(9)).Timesheet;

            timesheet.SetMember("BeginTime", Tuesday.AddDays(2).AddHours(14));
            timesheet.SetMember("EndTime", Tuesday.AddDays(2).AddHours(16));
            this.calendar.SaveTimesheet(timesheet, Tuesday.AddDays(1), Tuesday.AddDays(2));

            var saved = this.db.Context.SelectSingle("From T In Timesheet Where T.TimesheetUuid = @Id Select T", new[] { new QueryParameter("@Id", timesheet.ObjectUuid) });
            Assert.Equal(Tuesday.AddDays(2).AddHours(14), saved.GetMember("BeginTime"));
        }

        public void ANewTimesheetIsSavedForTheSelectedUser()
        {
            this.OpenMonth();
            var monday = Tuesday.AddDays(-1);

            var timesheet = this.calendar.CreateNewTimesheet().Wait();
            timesheet.SetMember("BeginTime", monday.AddHours(10));
            timesheet.SetMember("EndTime", monday.AddHours(11));
            this.calendar.SaveTimesheet(timesheet, monday);

            var saved = this.db.Context.Select("From T In Timesheet Where T.BeginTime = @Begin Select T", new[] { new QueryParameter("@Begin", monday.AddHours(10)) }).Single();
            Assert.Equal(this.db.User.ObjectUuid, saved.RelationIdentifiers["UserDetail"]);
        }

        public void ANewTimesheetTakesTheSelectedTemplatesMembersButNotItsTimes()
        {
            var weight = this.db.Save("WorkingTimeWeight", "Weight", 0.5m);
            var template = this.db.Save("Timesheet", "BeginTime", Tuesday.AddHours(18), "EndTime", Tuesday.AddHours(19), "WorkingTimeWeight", weight, "UserDetail", this.db.User);
            this.db.Save("TemplateQuery", "TemplateQueryName", "Weighted", "SortOrder", 1m,
                "Query", "From T In APP_Timesheet Where T.APP_UserDetail.APP_UserDetailUuid = @UserDetailUuid And T.APP_WorkingTimeWeight <> Null Select T");
            this.OpenMonth();

            this.calendar.LoadTemplateTimesheets(true, true);
            this.calendar.SelectedTemplateEntityObject = this.calendar.TemplateQueries.Single().TemplateObjects.Single();
            var timesheet = this.calendar.CreateNewTimesheet().Wait();

            Assert.Equal(template.ObjectUuid, this.calendar.SelectedTemplateEntityObject.EntityObject.Timesheet.ObjectUuid);
            Assert.Equal(weight.ObjectUuid, timesheet.RelationIdentifiers["WorkingTimeWeight"]);
            Assert.Equal(this.db.User.ObjectUuid, timesheet.RelationIdentifiers["UserDetail"]);
            Assert.Null(timesheet.GetMember("BeginTime"));
            Assert.NotEqual(template.ObjectUuid, timesheet.ObjectUuid);
        }

        public void WithoutFormattingProfilesNoneIsShownAndNoneIsStored()
        {
            var settings = CompositionCatalog.Current.GetExportedValue<CalendarSettingsViewModel>();
            DaldaViaApplication.Current.ApplicationSettings.VisibleFormattingProfiles = null;

            typeof(CalendarSettingsViewModel).GetProperty("FormattingProfiles").SetValue(settings, new System.Collections.Generic.List<FormattingProfileContainer>());

            Assert.Empty(settings.VisibleFormattingProfiles);
            Assert.Null(DaldaViaApplication.Current.ApplicationSettings.VisibleFormattingProfiles);
        }

        private static string Convert<TConverter>(Month month)
        {
            return (string)typeof(TConverter).GetMethod("Convert").Invoke(Activator.CreateInstance(typeof(TConverter)), new object[] { month, typeof(string), null, CultureInfo.InvariantCulture });
        }

        /// <summary>
        /// Tuesday 5 March 2024 selected before the user is chosen; choosing the user makes the month. The month's
        /// loads report back through WPF's dispatcher, whose BeginInvoke Mono does not implement: the month is given
        /// the database's timesheets and planning data here, then works out its key figures.
        /// </summary>
        private Month OpenMonth()
        {
            this.calendar.SelectDay(Tuesday, Tuesday);
            this.calendar.SelectedUser = this.db.User;
            var month = this.calendar.SelectedMonth;
            Assert.Equal(new DateTime(2024, 3, 1), month.BeginTime);
            month.SetTimesheets(this.db.Context.Select("From T In Timesheet Select T").Select(t => new TimesheetContainer(t)).ToList());
            foreach (var data in new[] { "LegalHoliday", "Vacation", "SickLeave", "WeeklyHoursOfWork" })
            {
                typeof(Month).GetProperty(data == "WeeklyHoursOfWork" ? data : data + "s").SetValue(month, this.db.Context.Select("From X In " + data + " Select X").ToList());
            }

            month.UpdateTimesheetEntryKeyFigures();
            return month;
        }
    }
}

namespace System.Windows.Data
{
    /// <summary>
    /// Test stand-in for WPF's IValueConverter (see CalendarSession.Create).
    /// </summary>
    public interface IValueConverter
    {
        object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture);

        object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture);
    }
}

namespace System.Windows.Media
{
    /// <summary>
    /// Test stand-in for WPF's Brush, the type of a formatting value's brush (see CalendarSession.Create).
    /// </summary>
    public class Brush
    {
    }
}
