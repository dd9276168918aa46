/*
 * Builds small signal sets in a SignalDatabase, runs the processing definitions through
 * ProcessingManager and checks the calendar tracks that come back; two tests drive a merge
 * operation and a keyword combiner directly instead. Request loads the embedded Processing.xaml,
 * posts one track request covering the whole day, and blocks until every named track has been
 * delivered to its callback. Spans turns duration results into sorted "HH:mm-HH:mm" strings, so
 * expectations read as clock times. Each test opens its own database, and the timesheet test also
 * initializes and disposes the application's settings before it asks.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xaml;
using DaldaVia.Data;
using DaldaVia.Data.DataModel;
using DaldaVia.SignalProcessing;
using DaldaVia.SignalProcessing.Definitions;
using DaldaVia.SignalProcessing.Keyword.GenericExtractor;
using DaldaVia.SignalProcessing.Operations;
using DaldaVia.SignalProcessing.SignalTypes;
using DaldaVia.SignalStorage;
using DaldaVia.UI.Common;
using DaldaVia.UI.Modules.TimesheetCalendar.Options;
using Xunit;
using ProcessingConfiguration = DaldaVia.SignalProcessing.ProcessingConfiguration;

namespace DaldaVia.Tests.Signals
{
    /// <summary>
    /// The calendar's track requests processed over stored signals with the shipped definitions.
    /// </summary>
    public class SignalProcessingTests
    {
        /// <summary>
        /// Fixed day all test times hang off, so the expected strings depend only on the hour
        /// offsets passed to At.
        /// </summary>
        private static readonly DateTime Day = new DateTime(2024, 3, 4);

        /// <summary>
        /// Fractional hours give minutes: At(9.5) is 09:30 and At(9 + 10 / 60.0) is 09:10 on Day.
        /// </summary>
        private static DateTime At(double hours) => Day.AddHours(hours);

        /// <summary>
        /// Returns the delivered signals per track name and fails the test if any name is still
        /// missing after 30 seconds; device is the one the track is asked for, while allDevices is
        /// handed to the ProcessingRequest as the device list.
        /// </summary>
        private static IDictionary<string, SignalBase[]> Request(SignalDatabase db, Guid device, Guid[] allDevices, ProcessingConfiguration configuration, params string[] names)
        {
            Processing definitions;
            // The definitions are read fresh from the embedded resource on every call, so no
            // loaded definition object is shared between tests.
            using (var stream = typeof(Processing).Assembly.GetManifestResourceStream("DaldaVia.SignalProcessing.Definitions.Processing.xaml"))
            {
                definitions = (Processing)XamlServices.Load(stream);
            }

            var manager = new ProcessingManager(definitions, db.Context, db.Context, db.ConnectionString, db.BlobStoragePath);
            // TryAdd counts only the first delivery of a name, so a repeated callback for the same
            // track cannot signal the countdown twice and make Wait return early.
            var results = new ConcurrentDictionary<string, SignalBase[]>();
            // The countdown starts at the number of names and reaches zero only once each name has
            // been delivered once.
            using (var done = new CountdownEvent(names.Length))
            {
                // The range runs from midnight to one tick before the next midnight, so the
                // request covers exactly one calendar day.
                var track = new SignalTrackRequest(names, new MultiDuration(Day, Day.AddDays(1).AddTicks(-1)), device, Priority.High, CancellationToken.None, (name, signals) =>
                {
                    if (results.TryAdd(name, signals))
                    {
                        done.Signal();
                    }
                });
                // Only track requests are made; the detail and lookup request arrays are left
                // empty.
                manager.Request(new ProcessingRequest(new[] { track }, new SignalDetailRequest[0], new SignalLookupRequest[0], allDevices, configuration));
                // On a timeout the message lists the names that never arrived.
                Assert.True(done.Wait(TimeSpan.FromSeconds(30)), "Tracks not finished: " + string.Join(", ", names.Except(results.Keys)));
            }

            return results;
        }

        private static string[] Spans(SignalBase[] signals)
        {
            // Every signal is cast to DurationSignal, so a track returning another signal type
            // makes this throw InvalidCastException rather than compare.
            return signals.Cast<DurationSignal>().OrderBy(s => s.BeginTime).Select(s => s.BeginTime.ToString("HH:mm") + "-" + s.EndTime.ToString("HH:mm")).ToArray();
        }

        [Fact]
        public void UserActivityIsBlurredOverBreaksAndComputerActivityFlattenedOutsideIt()
        {
            using (var db = new SignalDatabase())
            {
                new SignalStorageManager(db.Context).Store(new[]
                {
                    db.NewSignal("CleansedUserActiveSignal", At(9), At(9.5)),
                    db.NewSignal("CleansedUserActiveSignal", At(9 + 10 / 60.0), At(9 + 20 / 60.0)),
                    db.NewSignal("CleansedUserActiveSignal", At(9 + 35 / 60.0), At(10)),
                    db.NewSignal("CleansedUserActiveSignal", At(11), At(11 + 20 / 60.0)),
                    db.NewSignal("CleansedComputerActiveSignal", At(8.5), At(10.5)),
                    db.NewSignal("CleansedComputerActiveSignal", At(10), At(11.5)),
                });

                // UserActive: 09:00-09:30 absorbs 09:10-09:20, the 5-minute gap to 09:35-10:00 is
                // bridged into 09:00-10:00, and the 60-minute gap before 11:00 is not.
                var result = Request(db, db.Device.ObjectUuid, new[] { db.Device.ObjectUuid }, new ProcessingConfiguration(), "UserActive", "ComputerActiveOnly");

                // Breaks up to the configured 10 minutes are bridged; a signal inside another one keeps its end.
                Assert.Equal(new[] { "09:00-10:00", "11:00-11:20" }, Spans(result["UserActive"]));
                // Computer activity unites to 08:30-11:30; removing the user spans 09:00-10:00 and
                // 11:00-11:20 leaves the three pieces expected.
                Assert.Equal(new[] { "08:30-09:00", "10:00-11:00", "11:20-11:30" }, Spans(result["ComputerActiveOnly"]));
            }
        }

        [Fact]
        public void ActivityOfAllDevicesIsBookedAgainstTheUsersTimesheets()
        {
            using (var db = new SignalDatabase())
            {
                // The second device is a bare Device entity, saved so it has an ObjectUuid to
                // request with.
                var phone = db.Context.Model.Entities["Device"].CreateEntityObject<EntityObject>();
                db.Context.SaveObject(phone);
                // Signals stored with this lineage belong to the phone between 07:00 and 20:00.
                var phoneLineage = db.NewLineage(phone, At(7), At(20));
                new SignalStorageManager(db.Context).Store(new[]
                {
                    db.NewSignal("CleansedUserActiveSignal", At(9), At(10)),
                    db.NewSignal("CleansedUserActiveSignal", At(9.5), At(11), lineage: phoneLineage),
                });
                // The timesheet covers 10:00-12:00, one hour of it after all activity has ended.
                db.AddTimesheet(At(10), At(12));

                // Every track the calendar asks for the selected device comes back, asked with the processing
                // configuration of the application's settings, here new ones.
                System.Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(db.Folder, "data"));
                IdentifierHelper.CommandLineConfigurationName = "Test";
                // Settings are initialized before the provider is asked, and the application is
                // disposed in finally even when GetConfiguration throws.
                DaldaViaApplication.Current.InitializeSettings();
                ProcessingConfiguration configuration;
                try
                {
                    configuration = ProcessingConfigurationProvider.GetConfiguration();
                }
                finally
                {
                    DaldaViaApplication.Current.Dispose();
                }

                // Only the desktop is asked for, but the phone is listed among all devices, and
                // the twelve track names are requested together.
                var result = Request(db, db.Device.ObjectUuid, new[] { db.Device.ObjectUuid, phone.ObjectUuid }, configuration, "UnbookedActivity", "BookedActivity", "OtherBooked", "OtherComputerActivity",
                    "PhoneCalls", "ShortMessages", "WorkItemChanges", "ChangeSets", "Email", "UserNotes", "NonAllDayOutlookAppointments", "AllDayOutlookAppointments");

                // The union of activity on both devices is 09:00-11:00; the part before the
                // 10:00-12:00 timesheet stays unbooked.
                Assert.Equal(new[] { "09:00-10:00" }, Spans(result["UnbookedActivity"]));
                // The overlap of activity and timesheet, 10:00-11:00, is booked.
                Assert.Equal(new[] { "10:00-11:00" }, Spans(result["BookedActivity"]));
                // The timesheet hour with no activity left, 11:00-12:00, comes back as other
                // booked time.
                Assert.Equal(new[] { "11:00-12:00" }, Spans(result["OtherBooked"]));
            }
        }

        [Fact]
        public void PhoneCallsAndMailsOfAllDevicesAreFilteredAndUnited()
        {
            using (var db = new SignalDatabase())
            {
                var phone = db.Context.Model.Entities["Device"].CreateEntityObject<EntityObject>();
                db.Context.SaveObject(phone);
                var phoneLineage = db.NewLineage(phone, At(7), At(20));
                new SignalStorageManager(db.Context).Store(new[]
                {
                    db.NewSignal("CleansedPhoneCallSignal", At(9), At(9.25), members: new[] { "Direction", "Incoming", "RemoteParty", "Smith" }),
                    db.NewSignal("CleansedPhoneCallSignal", At(10), At(10), lineage: phoneLineage, members: new[] { "Direction", "Missed call", "RemoteParty", "Jones" }),
                    db.NewSignal("CleansedPhoneCallSignal", At(11), At(11.5), lineage: phoneLineage, members: new[] { "Direction", "Forwarded", "RemoteParty", "Miller" }),
                    db.NewSignal("CleansedEmailSentSignal", At(9), members: new[] { "Subject", "Offer" }),
                    db.NewSignal("CleansedEmailSentSignal", At(9), lineage: phoneLineage, members: new[] { "Subject", "Offer" }),
                    db.NewSignal("CleansedEmailSentSignal", At(9), lineage: phoneLineage, members: new[] { "Subject", "Invoice" }),
                });

                // The desktop is asked for while calls and mails also come from the phone's
                // lineage; the forwarded call and the repeated "Offer" mail are what the
                // assertions expect to vanish.
                var result = Request(db, db.Device.ObjectUuid, new[] { db.Device.ObjectUuid, phone.ObjectUuid }, new ProcessingConfiguration(), "PhoneCalls", "Email", "NonAllDayOutlookAppointments");

                // Calls of known directions from both devices; one mail per content.
                Assert.Equal(new[] { "Jones", "Smith" }, result["PhoneCalls"].Cast<PhoneCallSignal>().Select(c => c.RemoteParty).OrderBy(p => p));
                Assert.Equal(new[] { "Invoice", "Offer" }, result["Email"].Cast<EmailSentSignal>().Select(m => m.Subject).OrderBy(s => s));
                // With no appointments stored the track is still delivered, as an empty array,
                // since Request only returns once every name has arrived.
                Assert.Empty(result["NonAllDayOutlookAppointments"]);
            }
        }

        [Fact]
        public void AMergedGroupShorterThanTheMinimumIsDroppedAlsoAtTheEnd()
        {
            // Set by the Target callback, which runs before done is set, so reading it after Wait
            // sees the result.
            SignalBase[] merged = null;
            using (var done = new ManualResetEventSlim())
            {
                // The two TimeSpans are 10 and 30 minutes; the Target lambda keeps the merged
                // signals and releases the wait.
                var merge = new DurationMergeOperation(Priority.High, CancellationToken.None, TimeSpan.FromMinutes(10), TimeSpan.FromMinutes(30)) { Target = (operation, signals) => { merged = signals; done.Set(); } };
                // The operation is fed directly with a null source; the groups are 09:00-10:00 and
                // 11:00-11:15, 60 minutes apart.
                merge.SourceReady(null, new SignalBase[] { new DurationSignal(At(9), At(10)), new DurationSignal(At(11), At(11.25)) });
                Assert.True(done.Wait(TimeSpan.FromSeconds(30)));
            }

            // The 15-minute group at the end is dropped while the hour-long group is kept.
            Assert.Equal(new[] { "09:00-10:00" }, Spans(merged));
        }

        [Fact]
        public void KeywordsOfTheGoodFieldsLoseEveryBadString()
        {
            // Folder has no strings at all, so naming it as bad takes nothing away.
            var fields = new Dictionary<string, IEnumerable<string>> { { "Subject", new[] { "ProjectAlpha", "Beta" } }, { "Sender", new[] { "Project", "Alpha" } }, { "Folder", new string[0] } };

            // With Sender bad, its strings "Project" and "Alpha" cost Subject its "ProjectAlpha",
            // leaving only "Beta".
            Assert.Equal(new[] { "Beta" }, new GoodBadStringRemove { Good = { "Subject" }, Bad = { "Sender" } }.Combine(fields));
            // The combined keywords come in no asserted order, hence the OrderBy before comparing.
            Assert.Equal(new[] { "Beta", "ProjectAlpha" }, new GoodBadStringRemove { Good = { "Subject" }, Bad = { "Folder" } }.Combine(fields).OrderBy(k => k));
        }
    }
}
