/*
 * Builds a throwaway SQL Server Compact database in the temp folder, adds six APP_ entities from
 * compact text definitions in system mode, runs the base signal script from the SignalTracker
 * assembly and saves one Device. The constructor keeps a fixed order: create the file, open
 * Context, extend, save and refresh the model, leave system mode, run the script, then save the
 * device. OpenContext hands out further contexts on the same file, account and blob key, and
 * NewLineage saves lineages tied to the device.
 */
using System;
using System.IO;
using DaldaVia.Common;
using DaldaVia.Data;
using DaldaVia.Data.Database;
using DaldaVia.Data.DataModel;
using DaldaVia.SignalTracker;

namespace DaldaVia.Tests.SignalTracker
{
    /// <summary>
    /// A local database with the entities the trackers and their signal providers write, completed by the base signal
    /// script as a server installation is, and one device.
    /// </summary>
    public sealed class TrackerDatabase : IDisposable
    {
        // Entity name, then its members (T: date and time, G: Guid, else text).
        private static readonly string[] Entities =
        {
            "IpConnectSignal EventTime:T InterfaceName HostName DHCPServerName DNSSuffix GatewayName NetworkName NetworkId:G",
            "IpDisconnectSignal EventTime:T InterfaceName",
            "CleansedIpConnectSignal BeginTime:T EndTime:T InterfaceName HostName DHCPServerName DNSSuffix GatewayName NetworkName NetworkId:G",
            "PhoneCallSignal BeginTime:T EndTime:T Direction PhoneNumber NumberType RemoteParty",
            "ShortMessageSignal EventTime:T Direction PhoneNumber NumberType RemoteParty Subject",
            "PhoneCsvSignalTrackerState FetchedUntil:T Configuration",
        };

        /// <summary>
        /// A fresh Guid for each instance keeps fixtures apart; Dispose removes every file in the
        /// temp folder whose name begins with this file name.
        /// </summary>
        private readonly string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".tic");
        private readonly Guid userAccountId = Guid.NewGuid();
        /// <summary>
        /// Generated once and passed to every context OpenContext creates, so all of them share one
        /// blob key.
        /// </summary>
        private readonly byte[] blobKey = EncryptionHelper.GenerateKey();

        public TrackerDatabase()
        {
            SqlCompactDbClient.CreateDatabase("Data Source=" + this.path, this.userAccountId);
            this.Context = this.OpenContext();

            this.Context.EnableSystemMode();
            var model = this.Context.GetWritableModel();
            foreach (var definition in Entities)
            {
                var names = definition.Split(' ');
                var entity = new ModelEntity { Name = "APP_" + names[0] };
                // Only definitions whose first member is BeginTime:T implement IDuration: of the
                // six, CleansedIpConnectSignal and PhoneCallSignal.
                if (names[1] == "BeginTime:T")
                {
                    entity.AddImplementedInterface("DaldaVia.Data.DataModel.IDuration");
                }

                for (var i = 1; i < names.Length; i++)
                {
                    var member = names[i].Split(':');
                    var name = "APP_" + member[0];
                    // A member with no type suffix becomes a nullable text of at most 200, :T a
                    // nullable date and time, and any other suffix a nullable Guid; NetworkId:G,
                    // for example, becomes the GuidProperty APP_NetworkId.
                    entity.Properties.Add(member.Length == 1 ? new TextProperty { Name = name, MaxStorageSize = 200, IsNullable = true }
                        : member[1] == "T" ? new DateTimeProperty { Name = name, IsNullable = true } : (ModelProperty)new GuidProperty { Name = name, IsNullable = true });
                }

                model.Entities.Add(entity);
            }

            this.Context.SaveModel(model);
            // Refreshing after the save makes Context.Model include the new entities before the
            // script runs and the device is created.
            this.Context.RefreshModel();
            this.Context.DisableSystemMode();
            this.Context.ExecuteScriptFromResource(typeof(SignalWriteQueue).Assembly, "DaldaVia.SignalTracker.Scripts.BaseSignals.py");

            this.Device = this.Context.Model.Entities["Device"].CreateEntityObject<EntityObject>();
            this.Device.SetMember("DeviceName", "Notebook");
            this.Context.SaveObject(this.Device);
        }

        public DataContext Context { get; }

        /// <summary>A context on the database, opened as the program's connections open theirs.</summary>
        public DataContext OpenContext(DataContextType type = DataContextType.NotSet)
        {
            // Each call builds a new context on the same file, account id and blob key, which the
            // caller owns, since Dispose closes only Context; Context itself comes from here, so
            // its script run happens with unsigned scripts allowed.
            return DataContext.Create(new DataContextSettings
            {
                DataContextType = type,
                InstallMissingSystemEntities = true,
                AllowUnsignedScripts = true,
                DbClientSettings = new DbClientSettings
                {
                    ProviderName = "System.Data.SqlServerCe.4.0",
                    ConnectionString = "Data Source=" + this.path,
                    UserAccountId = this.userAccountId,
                    InstallMissingSystemObjects = true,
                    BlobEncryptionKey = this.blobKey,
                },
            });
        }

        public EntityObject Device { get; }

        /// <summary>A recording run of the device, as the manager records one.</summary>
        public EntityObject NewLineage(DateTime beginTime, DateTime endTime)
        {
            // The lineage entity is looked up by its SYS_ name and saved at once, so the returned
            // object is already stored.
            var lineage = this.Context.Model.Entities["SYS_SignalLineage"].CreateEntityObject<EntityObject>();
            lineage.SetMember("BeginTime", beginTime);
            lineage.SetMember("EndTime", endTime);
            lineage.SetMember("Device", this.Device.ObjectUuid);
            this.Context.SaveObject(lineage);
            return lineage;
        }

        public void Dispose()
        {
            // Context is closed before the files are deleted; contexts from OpenContext are not
            // closed here.
            this.Context.Dispose();
            foreach (var file in Directory.GetFiles(Path.GetDirectoryName(this.path), Path.GetFileName(this.path) + "*"))
            {
                File.Delete(file);
            }
        }
    }
}
