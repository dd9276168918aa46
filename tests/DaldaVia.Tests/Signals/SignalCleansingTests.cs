using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using System.Threading;
using DaldaVia.Data;
using DaldaVia.Data.DataModel;
using DaldaVia.SignalCleansing;
using DaldaVia.SignalStorage;
using DaldaVia.UI.Common.Composition;
using Xunit;

namespace DaldaVia.Tests.Signals
{
    /// <summary>
    /// Raw signals cleansed by the cleansing manager through a signal provider into stored chunks.
    /// </summary>
    public class SignalCleansingTests
    {
        private static readonly DateTime Day = new DateTime(2024, 3, 4);

        [Fact]
        public void RawSignalsAreCleansedIntoChunksAndFinalizedOnesRemoved()
        {
            using (var db = new SignalDatabase())
            {
                // The fixture's lineage (08:00-18:00) is an earlier session; the newest lineage is the running one.
                var running = db.NewLineage(db.Device, Day.AddHours(19), Day.AddHours(23));
                db.Context.SaveObject(db.NewSignal("UserActiveSignal", Day.AddHours(9), Day.AddHours(9.5), false));
                db.Context.SaveObject(db.NewSignal("UserActiveSignal", Day.AddHours(17.5), Day.AddHours(18.5)));
                db.Context.SaveObject(db.NewSignal("UserActiveSignal", Day.AddHours(19.5), Day.AddHours(20), false, running));
                CompositionCatalog.Current = new CompositionContainer(new TypeCatalog(typeof(UserActiveSignalProvider)));

                // The closing notice goes to the UI process over a WCF named pipe, which Mono does not open.
                var notice = Record.Exception(() => new CleansingManager(db.Context).DoCleansing());
                Assert.True(notice == null || notice.StackTrace.Contains("DaldaViaApplicationMessageService"), notice?.ToString());

                // Signals of ended sessions are finalized and clamped to their lineage; the running one stays raw.
                var raw = db.Context.Select("From S In UserActiveSignal Select S").Single();
                Assert.Equal(Day.AddHours(19.5), raw.GetMember("BeginTime"));
                var cleansed = new SignalStorageManager(db.Context).Load(new MultiDuration(Day, Day.AddDays(1)), "CleansedUserActiveSignal")
                    .OrderBy(s => s.GetMember("BeginTime")).ToList();
                Assert.Equal(new object[] { Day.AddHours(9.5), Day.AddHours(18), Day.AddHours(20) }, cleansed.Select(s => s.GetMember("EndTime")));
                Assert.Equal(new object[] { true, true, false }, cleansed.Select(s => s.GetMember("Finalized")));
            }
        }

        [Fact]
        public void ACleansingAskedForAfterCancellationIsNotLeftInProgress()
        {
            using (var db = new SignalDatabase())
            {
                CompositionCatalog.Current = new CompositionContainer(new TypeCatalog(typeof(UserActiveSignalProvider)));
                var manager = new CleansingManager(db.Context);

                // On shutdown the orchestrator cancels and waits; a cleansing asked for afterwards does nothing.
                manager.CancelAndWait();
                manager.DoCleansingAsync();
                for (var i = 0; i < 100 && manager.CleansingInProgress; i++)
                {
                    Thread.Sleep(50);
                }

                Assert.False(manager.CleansingInProgress);
            }
        }

        /// <summary>A provider as the trackers export them: raw user activity copied into its cleansed entity.</summary>
        [Export(typeof(SignalProvider))]
        public class UserActiveSignalProvider : SignalProvider
        {
            public override bool IsInstalled(DataContext dc)
            {
                return true;
            }

            public override IEnumerable<EntityObject> FetchSignals(DataContext dc, int maxSignals)
            {
                return this.FetchSignals(dc, maxSignals, "UserActiveSignal", true, true, true, (context, signal) =>
                {
                    var result = context.Model.Entities["CleansedUserActiveSignal"].CreateEntityObject<EntityObject>();
                    foreach (var member in new[] { "BeginTime", "EndTime", "Finalized", "Lineage" })
                    {
                        result.SetMember(member, signal.GetMember(member));
                    }

                    return result;
                });
            }
        }
    }
}
