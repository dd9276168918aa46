using System;
using System.Linq;
using DaldaVia.Data;
using DaldaVia.SignalTracker;
using DaldaVia.SignalTracker.Core.Network;
using DaldaVia.SignalTracker.PhoneCsv;
using Xunit;

namespace DaldaVia.Tests.SignalTracker
{
    /// <summary>
    /// The signal tracker's writing of signals into the local database, and the cleansing of what the network tracker
    /// wrote. (The trackers themselves do not load under Mono: their settings classes override members typed with WPF
    /// classes, and the manager has a field typed with a WPF enum.)
    /// </summary>
    public class SignalTrackerTests
    {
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
