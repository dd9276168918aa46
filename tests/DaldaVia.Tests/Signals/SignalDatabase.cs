/*
 * Builds a throwaway SQL Server Compact database in its own temp folder, extends its model with
 * signal entities, UserDetail and Timesheet, and saves a user account, its user detail, a device
 * and one lineage. Setup runs on a short-lived NotSet context that is disposed before Context, a
 * Client context, is opened; every later helper works on Context. NewSignal only builds a signal
 * for the caller to save, while NewLineage and AddTimesheet save at once.
 */
using System;
using System.IO;
using System.Linq;
using DaldaVia.Common;
using DaldaVia.Data;
using DaldaVia.Data.Database;
using DaldaVia.Data.DataModel;

namespace DaldaVia.Tests.Signals
{
    /// <summary>
    /// A local database with the signal entities the tracker, cleansing and processing use, one device and one
    /// lineage, opened as the tracker opens it: a client context with a blob key.
    /// </summary>
    public sealed class SignalDatabase : IDisposable
    {
        // Entity name, then its time member (BeginTime: a duration, EventTime: a point), then its text members.
        private static readonly string[] SignalEntities =
        {
            "UserActiveSignal BeginTime", "CleansedUserActiveSignal BeginTime", "CleansedComputerActiveSignal BeginTime",
            "CleansedWindowActiveSignal BeginTime WindowTitle ProcessName ProductName", "CleansedPhoneCallSignal BeginTime Direction RemoteParty",
            "CleansedIpConnectSignal BeginTime", "CleansedWifiAvailableSignal BeginTime", "CleansedAttendanceClockSignal EventTime",
            "CleansedFileSystemSignal EventTime FullPath", "CleansedEmailSentSignal EventTime Subject", "CleansedShortMessageSignal EventTime",
            "CleansedWorkItemChangeSignal EventTime", "CleansedChangeSetSignal EventTime", "CleansedUserNoteSignal EventTime Note",
        };

        /// <summary>
        /// The same id creates the database, opens every context and becomes the UserAccount row
        /// that the user detail and the device point to.
        /// </summary>
        private readonly Guid userAccountId = Guid.NewGuid();

        public SignalDatabase()
        {
            this.Folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(this.Folder);
            // The database file sits inside Folder, so the recursive delete in Dispose removes it
            // with everything else there.
            this.ConnectionString = "Data Source=" + Path.Combine(this.Folder, "signals.tic");
            SqlCompactDbClient.CreateDatabase(this.ConnectionString, this.userAccountId);
            using (var setup = this.Open(DataContextType.NotSet))
            {
                // The standard model's entities (APP_) are installed in system mode.
                setup.EnableSystemMode();
                var model = setup.GetWritableModel();
                foreach (var definition in SignalEntities)
                {
                    var names = definition.Split(' ');
                    // The second word picks the time members: BeginTime gives BeginTime, EndTime
                    // and DurationInHours, while EventTime gives EventTime alone, the null end
                    // being skipped in AddEntity.
                    var entity = AddEntity(model, names[0], names[1], names[1] == "BeginTime" ? "EndTime" : null);
                    for (var i = 2; i < names.Length; i++)
                    {
                        entity.Properties.Add(new TextProperty { Name = "APP_" + names[i], MaxStorageSize = 200, IsNullable = true });
                    }

                    // Every signal entity gets a non-nullable Finalized flag and a nullable
                    // Lineage relation; for CleansedPhoneCallSignal the back reference is
                    // APP_CleansedPhoneCallSignals.
                    entity.Properties.Add(new BooleanProperty { Name = "APP_Finalized" });
                    entity.Relations.Add(new Relation { Name = "APP_Lineage", Target = model.Entities["SignalLineage"], BackReferenceName = "APP_" + names[0] + "s", IsNullable = true });
                    entity.AddImplementedInterface(names[1] == "BeginTime" ? "DaldaVia.Data.DataModel.IDuration" : "DaldaVia.Data.DataModel.Signals.IPointSignal");
                }

                // The user's timesheets, which processing books activity against.
                var user = AddEntity(model, "UserDetail");
                user.Properties.Add(new TextProperty { Name = "APP_Username", MaxStorageSize = 100, IsNullable = true });
                user.Relations.Add(new Relation { Name = "APP_UserAccount", Target = model.Entities["UserAccount"], BackReferenceName = "APP_UserDetails", IsNullable = true });
                var timesheet = AddEntity(model, "Timesheet", "BeginTime", "EndTime");
                timesheet.Properties.Add(new BooleanProperty { Name = "APP_IsDurationTimesheet", IsNullable = true });
                timesheet.Relations.Add(new Relation { Name = "APP_UserDetail", Target = user, BackReferenceName = "APP_Timesheets", IsNullable = true });
                // Saving and refreshing before the objects below are created lets setup.Model find
                // UserDetail.
                setup.SaveModel(model);
                setup.RefreshModel();

                // The account object takes the id the database was created with instead of a new
                // one.
                var account = setup.Model.Entities["UserAccount"].CreateEntityObject<EntityObject>(this.userAccountId, null);
                account.MarkAsNew(true);
                setup.SaveObject(account);
                var detail = setup.Model.Entities["UserDetail"].CreateEntityObject<EntityObject>();
                detail.RelationIdentifiers["UserAccount"] = this.userAccountId;
                setup.SaveObject(detail);
            }

            // Context is opened as a Client context, which installs no missing system entities or
            // objects; the setup context installed those.
            this.Context = this.Open(DataContextType.Client);
            this.Device = this.Context.Model.Entities["Device"].CreateEntityObject<EntityObject>();
            this.Device.SetMember("DeviceName", "Notebook");
            this.Device.RelationIdentifiers["UserAccount"] = this.userAccountId;
            this.Context.SaveObject(this.Device);
            // The fixture lineage spans ten hours, from 08:00 to 18:00, and is the lineage
            // NewSignal uses when none is given.
            this.Lineage = this.NewLineage(this.Device, new DateTime(2024, 3, 4, 8, 0, 0), new DateTime(2024, 3, 4, 18, 0, 0));
        }

        public string Folder { get; }

        public string ConnectionString { get; }

        public byte[] BlobKey { get; } = EncryptionHelper.GenerateKey();

        public DataContext Context { get; }

        public EntityObject Device { get; }

        public EntityObject Lineage { get; }

        /// <summary>
        /// Lies inside Folder, so Dispose deletes it as well.
        /// </summary>
        public string BlobStoragePath => Path.Combine(this.Folder, "daldavia blob store");

        /// <summary>A timesheet of the current user.</summary>
        public void AddTimesheet(DateTime beginTime, DateTime endTime)
        {
            var timesheet = this.Context.Model.Entities["Timesheet"].CreateEntityObject<EntityObject>();
            timesheet.SetMember("BeginTime", beginTime);
            timesheet.SetMember("EndTime", endTime);
            // The timesheet is linked to the context's current user by that user's ObjectUuid and
            // saved at once.
            timesheet.RelationIdentifiers["UserDetail"] = this.Context.Environment.CurrentUser.ObjectUuid;
            this.Context.SaveObject(timesheet);
        }

        public EntityObject NewLineage(EntityObject device, DateTime beginTime, DateTime endTime)
        {
            // The device is set through RelationIdentifiers, not as a member, and the lineage is
            // saved before it is returned.
            var lineage = this.Context.Model.Entities["SignalLineage"].CreateEntityObject<EntityObject>();
            lineage.SetMember("BeginTime", beginTime);
            lineage.SetMember("EndTime", endTime);
            lineage.RelationIdentifiers["Device"] = device.ObjectUuid;
            this.Context.SaveObject(lineage);
            return lineage;
        }

        /// <summary>A signal as trackers and providers make it: times, members, the finalized flag and the lineage.</summary>
        public EntityObject NewSignal(string entityName, DateTime time, DateTime? endTime = null, bool finalized = true, EntityObject lineage = null, params string[] members)
        {
            var signal = this.Context.Model.Entities[entityName].CreateEntityObject<EntityObject>();
            // An end time makes a duration signal with BeginTime and EndTime; without one only
            // EventTime is set, so the entity must be one of the point entities.
            signal.SetMember(endTime.HasValue ? "BeginTime" : "EventTime", time);
            if (endTime.HasValue)
            {
                signal.SetMember("EndTime", endTime.Value);
            }

            // members holds name and value pairs: "Subject", "Weekly" sets Subject to Weekly; an
            // odd count makes members[i + 1] run past the array and throw.
            for (var i = 0; i < members.Length; i += 2)
            {
                signal.SetMember(members[i], members[i + 1]);
            }

            signal.SetMember("Finalized", finalized);
            // With no lineage given the signal joins the fixture lineage; the signal is returned
            // unsaved.
            signal.RelationIdentifiers["Lineage"] = (lineage ?? this.Lineage).ObjectUuid;
            return signal;
        }

        public void Dispose()
        {
            this.Context.Dispose();
            // The recursive delete after closing Context removes the database file, the blob store
            // path and anything else written to Folder.
            Directory.Delete(this.Folder, true);
        }

        private static ModelEntity AddEntity(Model model, string name, params string[] times)
        {
            var entity = new ModelEntity { Name = "APP_" + name };
            // Null entries are skipped, so a point entity passes null for its end and gets only
            // its one time member.
            foreach (var time in times.Where(t => t != null))
            {
                entity.Properties.Add(new DateTimeProperty { Name = "APP_" + time, IsNullable = true });
            }

            if (times.Contains("EndTime"))
            {
                // Only entities with an end time get the calculated hours; the difference is
                // multiplied by 24, so a difference of 0.5 yields 12.
                entity.Properties.Add(new CalculatedProperty { Name = "APP_DurationInHours", Formula = "(Current.EndTime - Current.BeginTime) * 24" });
            }

            model.Entities.Add(entity);
            return entity;
        }

        private DataContext Open(DataContextType type)
        {
            // Only a NotSet context installs missing system entities and objects; both types share
            // the connection string, account id and blob key.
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
                    BlobEncryptionKey = this.BlobKey,
                },
            });
        }
    }
}
