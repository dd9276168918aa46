/*
 * Stores signals through SignalStorageManager into a fresh SignalDatabase and checks the results
 * at several levels: the Chunk rows, the blob files on disk, loading by time range and device,
 * refusal of a repeated store, removal of a time range and removal of all signal data for the user
 * account. Each test opens its own database, so chunk and blob counts start from zero.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.DataModel.Signals;
using DaldaVia.SignalStorage;
using Xunit;

namespace DaldaVia.Tests.Signals
{
    /// <summary>
    /// Signals stored into hourly chunks of the local database and read back.
    /// </summary>
    public class SignalStorageTests
    {
        /// <summary>
        /// Fixed day all stored times are offsets of.
        /// </summary>
        private static readonly DateTime Day = new DateTime(2024, 3, 4);

        [Fact]
        public void SignalsAreStoredInHourlyEncryptedChunksAndLoadedBack()
        {
            using (var db = new SignalDatabase())
            {
                var storage = new SignalStorageManager(db.Context);
                storage.Store(new[]
                {
                    db.NewSignal("CleansedWindowActiveSignal", Day.AddHours(9.1), Day.AddHours(9.5), members: new[] { "WindowTitle", "Report.docx" }),
                    db.NewSignal("CleansedWindowActiveSignal", Day.AddHours(9.8), Day.AddHours(10.2), members: new[] { "WindowTitle", "Mail" }),
                    db.NewSignal("CleansedWindowActiveSignal", Day.AddHours(11), Day.AddHours(11.5), false, members: new[] { "WindowTitle", "Open" }),
                });

                // A chunk per hour in which signals end, and the open chunk for signals not yet finalized.
                var chunks = db.Context.Select("From C In Chunk Select C").Cast<IChunk>().OrderBy(c => c.LogicalBeginTime).ToList();
                // The chunk for hour 10 holds the signal ending at 10:12, and the unfinished
                // signal lands in the chunk whose logical begin is SignalDateMaxValue.
                Assert.Equal(new[] { Day.AddHours(9), Day.AddHours(10), SignalStorageManager.SignalDateMaxValue }, chunks.Select(c => c.LogicalBeginTime));
                // A chunk's BeginTime follows its earliest signal, 09:48, and so can lie before
                // its logical hour.
                Assert.Equal(Day.AddHours(9.8), chunks[1].BeginTime);

                // The content blobs carry the header of compressed and encrypted content, and no plain text.
                var chunkFolder = db.Context.Model.Entities["Chunk"].ElementGuid.ToString();
                // Blob files sit in folders named after the Chunk entity's ElementGuid anywhere
                // below the blob storage path.
                var blobs = Directory.GetDirectories(db.BlobStoragePath, chunkFolder, SearchOption.AllDirectories).SelectMany(Directory.GetFiles).Select(File.ReadAllBytes).ToList();
                // One blob per chunk: two hourly chunks plus the open one.
                Assert.Equal(3, blobs.Count);
                // Compares only the first seven bytes of each blob, read as ASCII.
                Assert.All(blobs, b => Assert.Equal("TICAwAA", Encoding.ASCII.GetString(b, 0, 7)));
                // The window title text must not appear when the whole blob is read as UTF-8.
                Assert.All(blobs, b => Assert.DoesNotContain("Report", Encoding.UTF8.GetString(b)));

                // From 09:36 to 12:00 the "Report.docx" signal, ending at 09:30, is left out,
                // while the signal crossing 10:00 and the unfinished one are returned.
                var loaded = storage.Load(new MultiDuration(Day.AddHours(9.6), Day.AddHours(12)), "CleansedWindowActiveSignal", db.Device.ObjectUuid);
                Assert.Equal(new[] { "Mail", "Open" }, loaded.Select(s => (string)s.GetMember("WindowTitle")).OrderBy(t => t));
            }
        }

        [Fact]
        public void ASignalStoredAgainIsRefusedAndReadBackOnce()
        {
            using (var db = new SignalDatabase())
            {
                var storage = new SignalStorageManager(db.Context);
                var signals = new[] { db.NewSignal("CleansedUserActiveSignal", Day.AddHours(9), Day.AddHours(9.5)) };
                storage.Store(signals);

                // The chunk's signals are read back as new objects: a stored signal is known by its id.
                Assert.Throws<ArgumentException>(() => storage.Store(signals));
                // The refused second store added nothing, so the range still yields one signal.
                Assert.Single(storage.Load(new MultiDuration(Day.AddHours(8), Day.AddHours(10)), "CleansedUserActiveSignal", db.Device.ObjectUuid));
            }
        }

        [Fact]
        public void RemovingARangeKeepsSignalsReachingOutsideItAndRemovingAllDataClearsTheAccount()
        {
            using (var db = new SignalDatabase())
            {
                var storage = new SignalStorageManager(db.Context);
                storage.Store(new[]
                {
                    db.NewSignal("CleansedUserActiveSignal", Day.AddHours(9.25), Day.AddHours(9.5)),
                    db.NewSignal("CleansedUserActiveSignal", Day.AddHours(9.75), Day.AddHours(10.25)),
                    db.NewSignal("CleansedUserActiveSignal", Day.AddHours(12), Day.AddHours(12.5)),
                });
                var entityUuid = db.Context.Model.Entities["CleansedUserActiveSignal"].ElementGuid;

                // Removes 09:00-10:00 for the device and entity: 09:15-09:30 lies inside and goes,
                // 09:45-10:15 reaches past 10:00 and stays.
                storage.RemoveSignalsWithinRange(Day.AddHours(9), Day.AddHours(10), db.Device.ObjectUuid, entityUuid);
                // Loaded without a device argument.
                var left = storage.Load(new MultiDuration(Day, Day.AddDays(1)), "CleansedUserActiveSignal");
                Assert.Equal(new object[] { Day.AddHours(9.75), Day.AddHours(12) }, left.Select(s => s.GetMember("BeginTime")).OrderBy(t => t));

                var progress = new List<int>();
                // The callback records only each report's total.
                SignalStorageManager.RemoveAllSignalData(db.Context, db.Context.DbClient.UserAccountId, (done, total) => progress.Add(total));
                Assert.Empty(db.Context.Select("From C In Chunk Select C"));
                Assert.Equal(2, progress.First());
                // Removal also clears the account's BlobEncryptionKey to null.
                Assert.Null(db.Context.SelectSingle("From U In UserAccount Select U").GetMember("BlobEncryptionKey"));
            }
        }
    }
}
