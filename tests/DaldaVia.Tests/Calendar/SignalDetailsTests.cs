/*
 * Stores three window-active signals for one day, loads the processing definitions from their
 * embedded XAML resource, and runs one processing request. That request carries a detail request
 * for six detail names and a lookup request for the "Word" application. Both callbacks write into
 * state shared with the test, a concurrent dictionary and a captured array, and each callback
 * counts down one shared event. The test waits for that event, then for the manager to finish,
 * before it checks the rankings and the looked-up intervals.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using System.Xaml;
using DaldaVia.Data.DataModel;
using DaldaVia.SignalProcessing;
using DaldaVia.SignalProcessing.Definitions;
using DaldaVia.SignalProcessing.Details;
using DaldaVia.SignalProcessing.SignalTypes;
using DaldaVia.SignalStorage;
using DaldaVia.Tests.Signals;
using Xunit;

namespace DaldaVia.Tests.Calendar
{
    /// <summary>
    /// The calendar's signal details view: its detail requests (every detail type for the selected day and device)
    /// and a lookup of the signals holding a detail, processed over stored signals with the shipped definitions.
    /// The calendar's own types stay out of this domain (see CalendarTests), so the detail types are named here.
    /// </summary>
    public class SignalDetailsTests
    {
        private static readonly DateTime Day = new DateTime(2024, 3, 4);

        [Fact]
        public void TheDayIsRankedPerApplicationAndWindowAndAnApplicationsSignalsAreLookedUp()
        {
            using (var db = new SignalDatabase())
            {
                // The three windows cover 2 hours: WINWORD has 1 h plus 0.5 h, so Word's share is
                // 1.5 / 2 = 0.75 and Outlook's is 0.5 / 2 = 0.25, as the ranking check below
                // expects.
                new SignalStorageManager(db.Context).Store(new[]
                {
                    db.NewSignal("CleansedWindowActiveSignal", Day.AddHours(9), Day.AddHours(10), members: new[] { "WindowTitle", "Offer.docx", "ProcessName", "WINWORD", "ProductName", "Word" }),
                    db.NewSignal("CleansedWindowActiveSignal", Day.AddHours(10), Day.AddHours(10.5), members: new[] { "WindowTitle", "Inbox", "ProcessName", "OUTLOOK", "ProductName", "Outlook" }),
                    db.NewSignal("CleansedWindowActiveSignal", Day.AddHours(10.5), Day.AddHours(11), members: new[] { "WindowTitle", "Invoice.docx", "ProcessName", "WINWORD", "ProductName", "Word" }),
                });
                Processing definitions;
                using (var stream = typeof(Processing).Assembly.GetManifestResourceStream("DaldaVia.SignalProcessing.Definitions.Processing.xaml"))
                {
                    definitions = (Processing)XamlServices.Load(stream);
                }

                var manager = new ProcessingManager(definitions, db.Context, db.Context, db.ConnectionString, db.BlobStoragePath);
                // The range ends one tick before the next midnight, so it holds the whole day and
                // nothing of the next one.
                var duration = new MultiDuration(Day, Day.AddDays(1).AddTicks(-1));
                var device = db.Device.ObjectUuid;
                var details = new ConcurrentDictionary<string, DaldaVia.SignalProcessing.Details.Detail>();
                SignalBase[] lookup = null;
                var names = new[] { "Applications", "Files", "Windows", "Keywords", "LAN", "WLAN" };
                // The count is 6 detail names plus 1 lookup, so 7; the wait succeeds only after
                // every callback has signalled once.
                using (var done = new CountdownEvent(names.Length + 1))
                {
                    // The callback is keyed by detail name; the indexer stores each result under
                    // its name for the checks after the wait.
                    var detailRequest = new SignalDetailRequest(names, duration, device, Priority.High, CancellationToken.None, (name, detail) =>
                    {
                        details[name] = detail;
                        done.Signal();
                    });
                    var lookupRequest = new SignalLookupRequest("Applications", new[] { "Word" }, duration, device, Priority.High, CancellationToken.None, signals =>
                    {
                        lookup = signals;
                        done.Signal();
                    });
                    manager.Request(new ProcessingRequest(new SignalTrackRequest[0], new[] { detailRequest }, new[] { lookupRequest }, new[] { device }, new ProcessingConfiguration()));
                    // On timeout, the message lists the names whose callback never arrived, by
                    // subtracting the received keys from the requested names.
                    Assert.True(done.Wait(TimeSpan.FromSeconds(30)), "Details not finished: " + string.Join(", ", names.Except(details.Keys)));
                    // The result of SpinUntil is not asserted, so a manager that is still busy
                    // after 30 seconds falls through to the checks.
                    SpinWait.SpinUntil(() => manager.IsFinished, TimeSpan.FromSeconds(30));
                }

                // Applications by their product name, ranked by their share of the window time.
                Assert.Equal(new[] { "Outlook 0.25", "Word 0.75" }, ((WordRankingData)details["Applications"]).Select(w => w.Word + " " + w.Ranking.ToString("0.00")).OrderBy(w => w));
                Assert.Equal(new[] { "Inbox", "Invoice.docx", "Offer.docx" }, ((WordRankingData)details["Windows"]).Select(w => w.Word).OrderBy(w => w));
                // WLAN still has a callback and a key, because the wait counted it, but none of
                // the stored signals feeds it, so its ranking is empty.
                Assert.Empty((WordRankingData)details["WLAN"]);
                // The lookup for "Word" returns the two WINWORD signals; sorting by begin time
                // makes the order fixed for the comparison.
                Assert.Equal(new[] { "09:00-10:00", "10:30-11:00" }, lookup.Cast<DurationSignal>().OrderBy(s => s.BeginTime).Select(s => s.BeginTime.ToString("HH:mm") + "-" + s.EndTime.ToString("HH:mm")));
            }
        }
    }
}
