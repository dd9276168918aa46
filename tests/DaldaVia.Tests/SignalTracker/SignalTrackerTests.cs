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
    /// The signal tracker's writing of signals into the local database.
    /// </summary>
    public class SignalTrackerTests
    {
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
    }
}
