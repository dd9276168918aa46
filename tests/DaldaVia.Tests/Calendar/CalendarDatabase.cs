/*
 * Builds a throwaway SQL Server Compact database in a fresh temp folder for the calendar tests. A
 * setup context installs the missing system entities, adds the calendar's entities to the writable
 * model, and saves the model. It then saves a user account with the generated id, a user detail
 * linked to it, and the global settings. A client context opened on the same file afterwards
 * serves the tests through Save and AddTimesheet. Dispose closes that context, then deletes the
 * folder.
 */
using System;
using System.IO;
using DaldaVia.Data;
using DaldaVia.Data.Database;
using DaldaVia.Data.DataModel;

namespace DaldaVia.Tests.Calendar
{
    /// <summary>
    /// A local database with the entities the timesheet calendar reads (timesheets, weekly hours of work, legal
    /// holidays, vacations, sick leaves, template queries, global settings) and a current user, opened as a client.
    /// </summary>
    public sealed class CalendarDatabase : IDisposable
    {
        /// <summary>
        /// One id per instance ties together the database creation, every opened context's
        /// UserAccountId and the saved UserAccount object.
        /// </summary>
        private readonly Guid userAccountId = Guid.NewGuid();

        public CalendarDatabase()
        {
            // A new GUID folder for each instance keeps repeated or concurrent databases apart;
            // Dispose removes it recursively.
            this.Folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(this.Folder);
            this.ConnectionString = "Data Source=" + Path.Combine(this.Folder, "calendar.tic");
            SqlCompactDbClient.CreateDatabase(this.ConnectionString, this.userAccountId);
            // NotSet makes Open install missing system entities and objects. The setup context is
            // disposed before the client context opens on the same file.
            using (var setup = this.Open(DataContextType.NotSet))
            {
                setup.EnableSystemMode();
                var model = setup.GetWritableModel();
                // AddEntity prefixes "APP_", yet the code below looks entities and members up
                // without it, as with "UserDetail" and "IncludeDurationTimesheetsInHoursOfWork".
                var calendar = AddEntity(model, "LegalHolidayCalendar");
                var user = AddEntity(model, "UserDetail");
                user.Properties.Add(new TextProperty { Name = "APP_Username", MaxStorageSize = 100, IsNullable = true });
                // "UserAccount" is an entity already in the model, not one added here.
                user.Relations.Add(new Relation { Name = "APP_UserAccount", Target = model.Entities["UserAccount"], BackReferenceName = "APP_UserDetails", IsNullable = true });
                user.Relations.Add(new Relation { Name = "APP_LegalHolidayCalendar", Target = calendar, BackReferenceName = "APP_UserDetails", IsNullable = true });
                var holiday = AddEntity(model, "LegalHoliday", "LegalHolidayDate");
                holiday.Relations.Add(new Relation { Name = "APP_LegalHolidayCalendar", Target = calendar, BackReferenceName = "APP_LegalHolidays", IsNullable = true });
                // Vacation and sick leave get the same shape: begin and end times, a whole-day
                // flag, a duration and a user relation. Their back references become
                // "APP_Vacations" and "APP_SickLeaves".
                foreach (var leave in new[] { "Vacation", "SickLeave" })
                {
                    var entity = AddEntity(model, leave, "BeginTime", "EndTime");
                    entity.Properties.Add(new BooleanProperty { Name = "APP_IsWholeDay", IsNullable = true });
                    entity.Properties.Add(new NumericProperty { Name = "APP_DurationInHours", Precision = 18, Scale = 2, IsNullable = true });
                    entity.Relations.Add(new Relation { Name = "APP_UserDetail", Target = user, BackReferenceName = "APP_" + leave + "s", IsNullable = true });
                }

                var weekly = AddEntity(model, "WeeklyHoursOfWork", "ValidFrom", "ValidUntil");
                // Seven weekday hour counts plus a monthly lump sum, all decimals with two places.
                foreach (var name in new[] { "HoursMonday", "HoursTuesday", "HoursWednesday", "HoursThursday", "HoursFriday", "HoursSaturday", "HoursSunday", "LumpSumOvertimePerMonth" })
                {
                    weekly.Properties.Add(new NumericProperty { Name = "APP_" + name, Precision = 18, Scale = 2, IsNullable = true });
                }

                weekly.Relations.Add(new Relation { Name = "APP_UserDetail", Target = user, BackReferenceName = "APP_WeeklyHoursOfWork", IsNullable = true });
                var weight = AddEntity(model, "WorkingTimeWeight");
                weight.Properties.Add(new NumericProperty { Name = "APP_Weight", Precision = 18, Scale = 2, IsNullable = true });
                weight.Properties.Add(new BooleanProperty { Name = "APP_IsBreak", IsNullable = true });
                var timesheet = AddEntity(model, "Timesheet", "BeginTime", "EndTime");
                timesheet.Properties.Add(new BooleanProperty { Name = "APP_IsDurationTimesheet", IsNullable = true });
                timesheet.Relations.Add(new Relation { Name = "APP_UserDetail", Target = user, BackReferenceName = "APP_Timesheets", IsNullable = true });
                timesheet.Relations.Add(new Relation { Name = "APP_WorkingTimeWeight", Target = weight, BackReferenceName = "APP_Timesheets", IsNullable = true });
                var templateQuery = AddEntity(model, "TemplateQuery");
                templateQuery.Properties.Add(new TextProperty { Name = "APP_TemplateQueryName", MaxStorageSize = 100, IsNullable = true });
                templateQuery.Properties.Add(new TextProperty { Name = "APP_Query", MaxStorageSize = 4000, IsNullable = true });
                // Scale 0 makes the sort order a whole number.
                templateQuery.Properties.Add(new NumericProperty { Name = "APP_SortOrder", Precision = 18, Scale = 0, IsNullable = true });
                var settings = AddEntity(model, "GlobalSettings");
                settings.Properties.Add(new BooleanProperty { Name = "APP_IncludeDurationTimesheetsInHoursOfWork", IsNullable = true });
                settings.Properties.Add(new BooleanProperty { Name = "APP_ShowAbsoluteWorkingTimeInCalendar", IsNullable = true });
                setup.SaveModel(model);
                // The objects below are created from setup.Model, so it is refreshed after the
                // save to include the new entities.
                setup.RefreshModel();

                // The account gets the fixed id and is marked new, so the save creates it under
                // that id.
                var account = setup.Model.Entities["UserAccount"].CreateEntityObject<EntityObject>(this.userAccountId, null);
                account.MarkAsNew(true);
                setup.SaveObject(account);
                var detail = setup.Model.Entities["UserDetail"].CreateEntityObject<EntityObject>();
                // The detail links to the account only through the relation's stored id.
                detail.RelationIdentifiers["UserAccount"] = this.userAccountId;
                setup.SaveObject(detail);
                var globalSettings = setup.Model.Entities["GlobalSettings"].CreateEntityObject<EntityObject>();
                // Duration timesheets count toward hours of work, and the calendar shows
                // deviations rather than absolute times.
                globalSettings.SetMember("IncludeDurationTimesheetsInHoursOfWork", true);
                globalSettings.SetMember("ShowAbsoluteWorkingTimeInCalendar", false);
                setup.SaveObject(globalSettings);
            }

            // The client context stays open for the tests' lifetime and is disposed in Dispose.
            this.Context = this.Open(DataContextType.Client);
        }

        public string Folder { get; }

        public string ConnectionString { get; }

        public DataContext Context { get; }

        /// <summary>
        /// Read from the client context's environment on each access, not cached.
        /// </summary>
        public EntityObject User => this.Context.Environment.CurrentUser;

        /// <summary>An object of the entity with the members given as name and value pairs, saved.</summary>
        public EntityObject Save(string entityName, params object[] members)
        {
            var entityObject = this.Context.Model.Entities[entityName].CreateEntityObject<EntityObject>();
            // Arguments alternate name and value, for example ("BeginTime", t1, "EndTime", t2)
            // gives two SetMember calls. An odd count throws IndexOutOfRangeException, and a name
            // that is not a string throws InvalidCastException.
            for (var i = 0; i < members.Length; i += 2)
            {
                entityObject.SetMember((string)members[i], members[i + 1]);
            }

            this.Context.SaveObject(entityObject);
            return entityObject;
        }

        public EntityObject AddTimesheet(DateTime beginTime, DateTime endTime, bool isDuration = false)
        {
            // Each timesheet made here is related to the current user.
            return this.Save("Timesheet", "BeginTime", beginTime, "EndTime", endTime, "IsDurationTimesheet", isDuration, "UserDetail", this.User);
        }

        public void Dispose()
        {
            // The context is disposed first because the database file lies inside the folder
            // deleted next.
            this.Context.Dispose();
            Directory.Delete(this.Folder, true);
        }

        private static ModelEntity AddEntity(Model model, string name, params string[] times)
        {
            // Each extra name becomes a nullable date-time property, for example AddEntity(model,
            // "WeeklyHoursOfWork", "ValidFrom", "ValidUntil") adds APP_ValidFrom and
            // APP_ValidUntil.
            var entity = new ModelEntity { Name = "APP_" + name };
            foreach (var time in times)
            {
                entity.Properties.Add(new DateTimeProperty { Name = "APP_" + time, IsNullable = true });
            }

            model.Entities.Add(entity);
            return entity;
        }

        private DataContext Open(DataContextType type)
        {
            // Both install flags are set only for the NotSet setup context; a Client context opens
            // the same file without installing anything.
            return DataContext.Create(new DataContextSettings
            {
                DataContextType = type,
                InstallMissingSystemEntities = type == DataContextType.NotSet,
                DbClientSettings = new DbClientSettings
                {
                    ProviderName = "System.Data.SqlServerCe.4.0",
                    ConnectionString = this.ConnectionString,
                    UserAccountId = this.userAccountId,
                    InstallMissingSystemObjects = type == DataContextType.NotSet,
                },
            });
        }
    }
}
