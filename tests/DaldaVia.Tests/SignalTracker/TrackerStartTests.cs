using System;
using System.ComponentModel.Composition.Hosting;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading;
using DaldaVia.Common;
using DaldaVia.Data;
using DaldaVia.Data.DataModel;
using DaldaVia.SignalCleansing;
using DaldaVia.SignalStorage;
using DaldaVia.SignalTracker;
using DaldaVia.SignalTracker.Core.Network;
using DaldaVia.Tests.Programmability;
using DaldaVia.UI.Common;
using DaldaVia.UI.Common.Composition;
using Xunit;

namespace DaldaVia.Tests.SignalTracker
{
    /// <summary>
    /// The signal tracker program's start (026 App.OnStartup) up to its cleansing, in an application domain with the
    /// program's app.config, as the Start-menu shortcut starts it: without -c, on the local database the first run left.
    /// Under Mono it stops short of WPF: the container holds the network tracker only (the program's folder holds WPF
    /// parts, and MEF loads their types), and the sync manager and the orchestrator are not made: the sync manager is a
    /// WPF Freezable, and once WindowsBase is loaded Mono's XAML reader fails, which its constructor needs to open the
    /// local database again.
    /// </summary>
    [Collection("DaldaViaApplication")]
    public class TrackerStartTests
    {
        [Fact]
        public void TheStartOpensTheSyncManagersConnectionsAndItsTrackersRecordWhatCleansingStores()
        {
            var program = Path.Combine(AppDomain.CurrentDomain.BaseDirectory.Replace(Path.Combine("tests", "DaldaVia.Tests"), "026_DaldaVia"), "DaldaVia.SignalTracker.UI.exe.config");
            var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
            var domain = AppDomain.CreateDomain("SignalTracker", null, new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory, ConfigurationFile = program });
            try
            {
                var start = (TrackerStart)domain.CreateInstanceAndUnwrap(typeof(TrackerStart).Assembly.FullName, typeof(TrackerStart).FullName);
                var up = NetworkInterface.GetAllNetworkInterfaces().Where(n => n.OperationalStatus == OperationalStatus.Up && n.NetworkInterfaceType != NetworkInterfaceType.Loopback && n.NetworkInterfaceType != NetworkInterfaceType.Tunnel);

                // The server contexts' provider is configured; the sync manager's connections are there: the local one is the
                // tracker's and open, the server one waits for the sync. Each interface up is recorded connected in the
                // device's running run, then cleansed into an open period and stored.
                Assert.Equal(new[] { "Microsoft.Data.SqlClient.SqlClientFactory", "True True True False" }
                    .Concat(up.Select(n => n.Name + " False True").OrderBy(n => n)), start.Run(folder));
            }
            finally
            {
                AppDomain.Unload(domain);
                Directory.Delete(folder, true);
            }
        }

        /// <summary>The steps of the start in the program's domain.</summary>
        public class TrackerStart : MarshalByRefObject
        {
            static TrackerStart()
            {
                // The manager's signature names WPF types: answered as in SignalTrackerTests.
                AppDomain.CurrentDomain.AssemblyResolve += (s, e) => e.Name.StartsWith("PresentationFramework,") || e.Name.StartsWith("PresentationCore,") ? typeof(TrackerStart).Assembly : null;
            }

            public string[] Run(string folder)
            {
                // As the first run leaves it: the settings, and the local database with the standard model, the account's
                // user, its blob key (encrypted with the settings' key) and the device.
                System.Environment.SetEnvironmentVariable("XDG_DATA_HOME", folder);
                using (var database = StandardModelTests.InstalledDatabase.Install("en", out _))
                {
                    var protectionKey = EncryptionHelper.GenerateKey();
                    var account = (EntityObject)database.Context.Environment.CurrentUser.GetMember("UserAccount");
                    account.SetMember("BlobEncryptionKey", EncryptionHelper.Encrypt(EncryptionHelper.GenerateKey(), protectionKey));
                    database.Context.SaveObject(account);
                    var device = database.Context.Model.Entities["Device"].CreateEntityObject<EntityObject>();
                    device.SetMember("DeviceName", "Notebook");
                    database.Context.SaveObject(device);
                    new DaldaViaApplicationSettings { ClientDatabaseFilename = database.FileName, UserAccountId = database.UserAccountId, DeviceId = device.ObjectUuid, BlobEncryptionKeyProtectionKey = protectionKey }.Save();

                    // The start: log and settings (no -c), the local database and the manager with its trackers.
                    CompositionCatalog.Current = new CompositionContainer(new TypeCatalog(typeof(NetworkSignalTracker), typeof(NetworkSignalProvider)), true);
                    Logger.Initialize(IdentifierHelper.CreateLogFileName("SignalTracker"), LogLevel.Informational);
                    DaldaViaApplication.Current.InitializeSettings();
                    var opened = DaldaViaApplication.Current.InitializeDataContext(true, new[] { ConnectionType.SignalTracker, ConnectionType.ApplicationServer }, new[] { ConnectionType.SignalTracker }, false);
                    var result = new[]
                    {
                        DbProviderFactories.GetFactory("Microsoft.Data.SqlClient").GetType().FullName,
                        $"{opened} {DataContextConnections.ApplicationClient == DataContextConnections.Default} {DataContextConnections.Default.Initialized} {DataContextConnections.ApplicationServer.Initialized}",
                    }.ToList();
                    var connection = DataContextConnections.Current.Single(dcc => dcc.ConnectionType == ConnectionType.SignalTracker).Clone();
                    connection.InitializeOrThrow(false, false);
                    using (var manager = new SignalTrackerManager(true, true, DataContextConnections.Default.FullDataContext, connection.FullDataContext, DaldaViaApplication.Current.ApplicationSettings.DeviceId))
                    {
                        // The trackers record at their start; the run's lineage reaches past that at its first update.
                        manager.StartAllSignalTrackers(true);
                        for (var i = 0; i < 300 && manager.DataContext.SelectSingle("From L In SignalLineage Where L.EndTime > L.BeginTime Select L") == null; i++)
                        {
                            Thread.Sleep(100);
                        }

                        // The orchestrator's cleansing (its closing notice to the UI goes over a WCF pipe, which Mono does not open).
                        var cleansingManager = new CleansingManager(manager.DataContext);
                        cleansingManager.DoCleansingAsync();
                        for (var i = 0; i < 300 && cleansingManager.CleansingInProgress; i++)
                        {
                            Thread.Sleep(100);
                        }

                        var signals = new SignalStorageManager(manager.DataContext).Load(new MultiDuration(DateTime.Today.AddDays(-1), DateTime.Today.AddDays(2)), "CleansedIpConnectSignal");
                        result.AddRange(signals.Select(s => $"{s.GetMember("InterfaceName")} {s.GetMember("Finalized")} {s.RelationIdentifiers["Lineage"] != null}").OrderBy(n => n));
                    }

                    DaldaViaApplication.Current.Dispose();
                    return result.ToArray();
                }
            }
        }
    }
}
