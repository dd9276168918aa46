using System;
using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading;
using DaldaVia.Data;
using DaldaVia.Data.DataModel;
using DaldaVia.SignalTracker;
using DaldaVia.SignalTracker.Core.Network;
using DaldaVia.SignalTracker.PhoneCsv;
using DaldaVia.SignalStorage;
using DaldaVia.Tests.Programmability;
using DaldaVia.UI.Common.Composition;
using Xunit;

namespace DaldaVia.Tests.SignalTracker
{
    /// <summary>
    /// The trackers, run by the manager as the program runs them, recording signals into the local database through
    /// the write queue or directly; the manager's clock check; the cleansing of what the network tracker wrote.
    /// </summary>
    [Collection("DaldaViaApplication")] // the composition catalog the manager finds its trackers in is the application's
    public class SignalTrackerTests
    {
        static SignalTrackerTests()
        {
            // The trackers' settings override members typed with WPF classes and the manager has a member typed with a
            // WPF enum, which Mono lacks: the test assembly answers for PresentationFramework and PresentationCore with
            // the types in Wpf.cs.
            AppDomain.CurrentDomain.AssemblyResolve += (s, e) => e.Name.StartsWith("PresentationFramework,") || e.Name.StartsWith("PresentationCore,") ? typeof(SignalTrackerTests).Assembly : null;
        }

        private static readonly DateTime Day = new DateTime(2024, 3, 4);

        [Fact]
        public void ConnectionsBecomePeriodsClosedByTheirDisconnectOrTheLineageEnd()
        {
            using (var db = new TrackerDatabase())
            {
                var ended = db.NewLineage(Day.AddHours(8), Day.AddHours(12));
                var running = db.NewLineage(Day.AddHours(13), Day.AddHours(15));
                SaveSignal(db, "IpConnectSignal", ended, 9, "eth0");
                SaveSignal(db, "IpConnectSignal", ended, 9.5, "eth0");
                SaveSignal(db, "IpDisconnectSignal", ended, 10, "eth0");
                SaveSignal(db, "IpConnectSignal", ended, 11, "eth0");
                SaveSignal(db, "IpConnectSignal", running, 14, "wlan0");

                var periods = new NetworkSignalProvider().FetchSignals(db.Context, 100).OrderBy(s => s.GetMember("BeginTime")).ToList();

                // A repeated connect adds nothing; a period of an ended run is closed at its end and finalized, one of
                // the running run stays open and keeps its raw connect for the next cleansing.
                Assert.Equal(
                    new[] { "eth0 9 10 True", "eth0 11 12 True", "wlan0 14 15 False" },
                    periods.Select(s => $"{s.GetMember("InterfaceName")} {((DateTime)s.GetMember("BeginTime")).Hour} {((DateTime)s.GetMember("EndTime")).Hour} {s.GetMember("Finalized")}"));
                Assert.Equal("wlan0", db.Context.Select("From S In IpConnectSignal Select S").Single().GetMember("InterfaceName"));
                Assert.Empty(db.Context.Select("From S In IpDisconnectSignal Select S"));
            }
        }

        [Fact]
        public void AConnectAtTheBeginOfItsLineageOpensAPeriod()
        {
            using (var db = new TrackerDatabase())
            {
                // The tracker records the connected interfaces at its start, the instant its lineage begins; one run
                // ends at the instant the next begins.
                var ended = db.NewLineage(Day.AddHours(8), Day.AddHours(12));
                var running = db.NewLineage(Day.AddHours(12), Day.AddHours(15));
                SaveSignal(db, "IpConnectSignal", ended, 8, "eth0");
                SaveSignal(db, "IpConnectSignal", running, 12, "eth0");

                var periods = new NetworkSignalProvider().FetchSignals(db.Context, 100).OrderBy(s => s.GetMember("BeginTime")).ToList();

                Assert.Equal(
                    new[] { "eth0 8 12 True", "eth0 12 15 False" },
                    periods.Select(s => $"{s.GetMember("InterfaceName")} {((DateTime)s.GetMember("BeginTime")).Hour} {((DateTime)s.GetMember("EndTime")).Hour} {s.GetMember("Finalized")}"));
            }
        }

        [Fact]
        public void QueuedSignalsOfEachTrackerAreSaved()
        {
            using (var db = new TrackerDatabase())
            {
                var queue = new SignalWriteQueue(db.Context);
                var trackers = new ISignalTracker[] { new NetworkSignalTracker(), new PhoneCsvSignalTracker() };
                for (var i = 0; i < 4; i++)
                {
                    var signal = db.Context.Model.Entities["IpDisconnectSignal"].CreateEntityObject<EntityObject>();
                    signal.SetMember("InterfaceName", "eth" + i);
                    signal.SetMember("EventTime", new DateTime(2024, 3, 1, 8, i, 0));
                    signal.SetMember("Finalized", true);
                    queue.Enqueue(trackers[i % 2], signal);
                }

                queue.FinishWork();

                Assert.Equal(new[] { "eth0", "eth1", "eth2", "eth3" }, db.Context.Select("From S In IpDisconnectSignal Order By S.EventTime Select S").Select(s => s.GetMember("InterfaceName")));
            }
        }

        [Fact]
        public void EachPhoneExportInTheFolderIsImportedIntoSignals()
        {
            using (var db = new TrackerDatabase())
            {
                var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
                var exports = new[]
                {
                    // Symbian (calls and messages), Windows, Android, then the probed formats: some Apple export,
                    // iExplorer, iExplorer 2, iMazing 2 (no header), iMazing 2.6.
                    "log-1.csv", "Date,Time,Type,RemoteParty,Direction,DurationType,Duration,Status,Subject,Number,SentData,RecvData,MsgType,MsgTotalPart,MsgTotalSent,MsgTotalDelivered,MsgTotalFailed,MsgTotalReceived\n"
                        + "2024-03-04,08:00:00,Voice call,Anna,Outgoing,,65,,,+4910,,,,,,,,\n2024-03-04,08:10:00,Short message,Anna,Incoming,,,,Hello,+4910,,,,,,,,\n",
                    "callhistory.tsv", "I\t+4920\tBen\tmobile\t2024.03.04 9:00.00\t120\n",
                    "calls-phone-1.xml", "<calls><call number=\"+4930\" duration=\"30\" date=\"1709546400000\" type=\"3\" contact_name=\"Cleo\" /></calls>",
                    "a.csv", "Number,Date,Duration,Call Type\n+4940,2024-03-04 11:00:00,0:01:00,Outgoing\n",
                    "b.csv", "Contact,Number,When,Duration,Type\nDora,+4950,2024-03-04 12:00:00,2:30,Incoming\n",
                    "c.csv", "Contact,Number,Date,Duration,Call Type\nEmil,+4960,2024-03-04 13:00:00,1:02:03,Outgoing\n",
                    "d.txt", "Incoming,04/03/24 14:30,00:00:45,+4970,Fritz\n",
                    "e.csv", "Call type,Date,Duration,Number,Contact,FaceTime\nOutgoing FaceTime,2024-03-04 15:00:00,5:00,+4980,Gina,Yes\n",
                };
                for (var i = 0; i < exports.Length; i += 2)
                {
                    File.WriteAllText(Path.Combine(folder, exports[i]), exports[i + 1]);
                }

                // The tracker is installed at the program's start (it does not start by itself), then set to the folder
                // and started from the signal tracker module; it reads the folder when it starts.
                CompositionCatalog.Current = new CompositionContainer(new TypeCatalog(typeof(PhoneCsvSignalTracker)));
                using (var manager = new SignalTrackerManager(true, false, db.Context, db.Context, db.Device.ObjectUuid))
                {
                    var name = manager.SignalTrackers.Single().Name;
                    manager.StartAllSignalTrackers(true);
                    manager.SetConfiguration(name, new PhoneCsvSignalTrackerConfig { Path = folder, IsLocalTime = true });
                    manager.Start(name);
                    for (var i = 0; i < 300 && !Directory.GetFiles(folder).All(f => f.EndsWith(".imported")); i++)
                    {
                        Thread.Sleep(100);
                    }
                }

                Directory.Delete(folder, true);

                Assert.Equal(
                    new[]
                    {
                        "08:00:00 08:01:05 Outgoing +4910 Anna", "09:00:00 09:02:00 Incoming +4920 Ben", "10:00:00 10:00:30 Missed call +4930 Cleo",
                        "11:00:00 11:01:00 Outgoing  +4940", "12:00:00 12:02:30 Incoming +4950 Dora", "13:00:00 14:02:03 Outgoing +4960 Emil",
                        "14:30:00 14:30:45 Incoming +4970 Fritz", "15:00:00 15:05:00 Outgoing +4980 Gina",
                    },
                    db.Context.Select("From S In PhoneCallSignal Order By S.BeginTime Select S").Select(s =>
                        $"{s.GetMember("BeginTime"):HH:mm:ss} {s.GetMember("EndTime"):HH:mm:ss} {s.GetMember("Direction")} {s.GetMember("PhoneNumber")} {s.GetMember("RemoteParty")}"));
                var message = db.Context.Select("From S In ShortMessageSignal Select S").Single();
                Assert.Equal("Hello Incoming", $"{message.GetMember("Subject")} {message.GetMember("Direction")}");

                // The watermark is the latest entry imported: files read again import nothing twice.
                Assert.Equal(Day.AddHours(15), db.Context.SelectSingle("From S In PhoneCsvSignalTrackerState Select S").GetMember("FetchedUntil"));
            }
        }

        [Fact]
        public void TheNetworkTrackerRecordsEachInterfaceConnectedAtItsStartAndDisconnectedAtItsStop()
        {
            using (var db = new TrackerDatabase())
            using (var queueContext = db.OpenContext())
            {
                var interfaces = NetworkInterface.GetAllNetworkInterfaces().Where(n => n.NetworkInterfaceType != NetworkInterfaceType.Loopback && n.NetworkInterfaceType != NetworkInterfaceType.Tunnel).ToList();
                var up = interfaces.Where(n => n.OperationalStatus == OperationalStatus.Up).Select(n => n.Name).OrderBy(n => n).ToList();

                // The network tracker starts with the program and reads the interfaces at once; at its stop each known
                // interface is recorded disconnected. The write queue saves on a context of its own, as the program's.
                CompositionCatalog.Current = new CompositionContainer(new TypeCatalog(typeof(NetworkSignalTracker)));
                using (var manager = new SignalTrackerManager(true, false, db.Context, queueContext, db.Device.ObjectUuid))
                {
                    manager.StartAllSignalTrackers(true);
                    Assert.Equal(manager.SignalTrackers.Select(t => t.Name), manager.Running);
                    for (var i = 0; i < 600 && db.Context.Select("From S In IpConnectSignal Select S").Count() + db.Context.Select("From S In IpDisconnectSignal Select S").Count() < interfaces.Count; i++)
                    {
                        Thread.Sleep(100);
                    }
                }

                Assert.Equal(up, db.Context.Select("From S In IpConnectSignal Select S").Select(s => (string)s.GetMember("InterfaceName")).OrderBy(n => n));
                Assert.Equal(
                    interfaces.Select(n => n.Name).Concat(interfaces.Select(n => n.Name).Except(up)).OrderBy(n => n),
                    db.Context.Select("From S In IpDisconnectSignal Select S").Select(s => (string)s.GetMember("InterfaceName")).OrderBy(n => n));
            }
        }

        [Fact]
        public void AClockBehindTheRecordedSignalsStopsTheRecording()
        {
            using (var db = new TrackerDatabase())
            using (var client = db.OpenContext(DataContextType.Client))
            {
                // A cleansed period of this device ends after the present: the clock was set back.
                var period = client.Model.Entities["CleansedIpConnectSignal"].CreateEntityObject<EntityObject>();
                period.SetMember("BeginTime", DateTime.Now);
                period.SetMember("EndTime", DateTime.Now.AddHours(2));
                period.SetMember("InterfaceName", "eth0");
                period.SetMember("Finalized", true);
                period.SetMember("Lineage", db.NewLineage(DateTime.Now, DateTime.Now.AddHours(2)));
                new SignalStorageManager(client).Store(new[] { period });

                var errors = new List<string>();
                CompositionCatalog.Current = new CompositionContainer(new TypeCatalog(typeof(NetworkSignalTracker)));
                using (var manager = new SignalTrackerManager(true, true, db.Context, db.Context, db.Device.ObjectUuid, (title, message, wrapping) => errors.Add(title)))
                {
                    manager.StartAllSignalTrackers(true);
                    manager.Paused = false;

                    // No tracker is kept, no run recorded, and the pause cannot be lifted.
                    Assert.Empty(manager.SignalTrackers);
                    Assert.True(manager.Paused);
                }

                Assert.Single(errors);
                Assert.Single(db.Context.Select("From L In SignalLineage Select L"));
            }
        }

        [Fact]
        public void OnAServerDatabaseWithTheStandardModelTheManagerGivesEachSignalEntityItsBaseMembers()
        {
            using (var db = StandardModelTests.InstalledDatabase.Install("en", out _))
            using (var server = db.Open(DataContextType.Server))
            {
                // An installation in system mode: a tracker's own signal entity, as its install script adds it, lacks the
                // members the standard model's have; the manager runs the base signal script on server contexts.
                server.EnableSystemMode();
                var model = server.GetWritableModel();
                model.Entities.Add(new ModelEntity { Name = "APP_KeyboardSignal" });
                server.SaveModel(model);
                server.RefreshModel();
                new SignalTrackerManager(false, false, server, server, Guid.NewGuid()).Dispose();

                server.RefreshModel();
                var signalEntities = server.Model.Entities.Where(e => e.Name.StartsWith("APP_") && e.Name.EndsWith("Signal")).ToList();
                Assert.Equal(29, signalEntities.Count);
                Assert.All(signalEntities, e => Assert.True(e.Properties.Contains("APP_Finalized") && e.Relations.Contains("APP_Lineage"), e.Name));
            }
        }

        private static void SaveSignal(TrackerDatabase db, string entityName, EntityObject lineage, double hour, string interfaceName)
        {
            var signal = db.Context.Model.Entities[entityName].CreateEntityObject<EntityObject>();
            signal.SetMember("EventTime", Day.AddHours(hour));
            signal.SetMember("InterfaceName", interfaceName);
            signal.SetMember("Finalized", true);
            signal.SetMember("Lineage", lineage);
            db.Context.SaveObject(signal);
        }
    }
}
