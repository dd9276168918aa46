/*
 * Exercises sync between two SQL Server Compact databases, each in its own temporary folder. One
 * is opened as the server and holds a Customer entity with a text Name and a blob-stored Photo;
 * the other is opened as the client. The tests write objects through the static helpers Save,
 * Rename and Find, then run the Sync helper, which calls DataContext.Sync on the client with the
 * server context. They then check names, photos, model properties, and the steps and batch sizes
 * that were recorded. Those records are shared fields that every Sync clears first, so assertions
 * only see the latest run. The last test drives ParallelBlobTransfer directly against
 * MemoryBlobStorage, whose reads fail a set number of times.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DaldaVia.Data;
using DaldaVia.Data.Database;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.QueryLanguage;
using DaldaVia.Data.Sync;
using Microsoft.Synchronization;
using Xunit;

namespace DaldaVia.Tests.Sync
{
    /// <summary>
    /// Sync between two local databases through the project's providers: a server database
    /// (DataContextType.Server, holding the model) and a client database.
    /// </summary>
    public class LocalSyncTests : IDisposable
    {
        /// <summary>
        /// Filled by Create, one folder per database; Dispose deletes them recursively once both
        /// contexts are disposed.
        /// </summary>
        private readonly List<string> folders = new List<string>();
        /// <summary>
        /// One id per test instance, passed to every Sync, so repeated syncs in a test report the
        /// same device.
        /// </summary>
        private readonly Guid deviceId = Guid.NewGuid();
        /// <summary>
        /// Every step reported by DaldaViaProgressEventHandler, in order and with repeats; the
        /// download test collapses them with Distinct.
        /// </summary>
        private readonly List<SyncStep> steps = new List<SyncStep>();
        private readonly List<uint> batchSizes = new List<uint>();
        /// <summary>
        /// Running CompletedWork from the last progress event; OnProgress subtracts it to turn the
        /// cumulative figure into a per-event size.
        /// </summary>
        private uint completedWork;
        private readonly DataContext server;
        private readonly DataContext client;

        /// <summary>
        /// Returning null for any other name leaves that assembly to the normal resolution.
        /// </summary>
        static LocalSyncTests()
        {
            // SyncSession.Create reads its queries with WPF's XamlReader, which Mono lacks: the test
            // assembly answers for PresentationFramework with the XamlReader below.
            AppDomain.CurrentDomain.AssemblyResolve += (s, e) => e.Name.StartsWith("PresentationFramework,") ? typeof(LocalSyncTests).Assembly : null;
        }

        /// <summary>
        /// The Customer entity is added to the server model only, so the client can get it only
        /// through sync; the download test sees this as the Model step.
        /// </summary>
        public LocalSyncTests()
        {
            this.server = this.Create(DataContextType.Server);
            this.client = this.Create(DataContextType.Client);
            var model = this.server.GetWritableModel();
            var customer = new ModelEntity { Name = "Customer", Ownership = Ownership.User, SyncBehavior = SyncContent.ModelAndData };
            customer.Properties.Add(new TextProperty { Name = "Name", MaxStorageSize = 100, IsNullable = true });
            customer.Properties.Add(new BinaryProperty { Name = "Photo", StorageType = StorageType.BlobStore, IsNullable = true });
            model.Entities.Add(customer);
            this.server.SaveModel(model);
            // Save reads context.Model, so the server's model is refreshed after saving it for
            // Customer to be found there.
            this.server.RefreshModel();
        }

        /// <summary>
        /// The contexts are disposed before the folders holding their database files are deleted.
        /// </summary>
        public void Dispose()
        {
            this.client.Dispose();
            this.server.Dispose();
            this.folders.ForEach(f => Directory.Delete(f, true));
        }

        /// <summary>
        /// Each call gets a fresh folder, user account id and local.tic database, so server and
        /// client share nothing but what Sync moves between them.
        /// </summary>
        private DataContext Create(DataContextType type)
        {
            var folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(folder);
            this.folders.Add(folder);
            var userAccountId = Guid.NewGuid();
            var connectionString = "Data Source=" + Path.Combine(folder, "local.tic");
            SqlCompactDbClient.CreateDatabase(connectionString, userAccountId);
            return DataContext.Create(new DataContextSettings
            {
                DataContextType = type,
                InstallMissingSystemEntities = true,
                DbClientSettings = new DbClientSettings { ProviderName = "System.Data.SqlServerCe.4.0", ConnectionString = connectionString, UserAccountId = userAccountId, InstallMissingSystemObjects = true },
            });
        }

        private static void Save(DataContext context, string name, byte[] photo = null)
        {
            // On the client this needs the Customer entity, which exists there only after a
            // download has brought the model.
            var customer = context.Model.Entities["Customer"].CreateEntityObject<EntityObject>();
            customer.SetMember("Name", name);
            // A null photo is accepted because Photo is declared nullable.
            customer.SetMember("Photo", photo);
            context.SaveObject(customer);
        }

        private static EntityObject Find(DataContext context, string name)
        {
            // Matches on Name alone, so the tests keep names unique within a database.
            return context.SelectSingle("From X In Customer Where X.Name = @Name Select X", new[] { new QueryParameter("Name", name) });
        }

        private static void Rename(DataContext context, string name, string newName)
        {
            var customer = Find(context, name);
            customer.SetMember("Name", newName);
            context.SaveObject(customer);
        }

        private static string[] Names(DataContext context)
        {
            // Sorted so that assertions do not depend on storage order; for example, Brown comes
            // before Smith (server).
            return context.Select("From X In Customer Select X").Select(c => (string)c.GetMember("Name")).OrderBy(n => n).ToArray();
        }

        /// <summary>
        /// Runs a sync as the program does (DataContext.Sync), noting the steps and the size of each batch.
        /// </summary>
        private void Sync(SyncDirectionOrder order)
        {
            // Cleared before each run so that a second Sync in a test checks only its own batches
            // and steps.
            this.steps.Clear();
            this.batchSizes.Clear();
            this.completedWork = 0;
            // Always started on the client with the server as ServerContext; Order alone decides
            // whether changes go down, up or both.
            this.client.Sync(new SyncSettings
            {
                ServerContext = this.server,
                CurrentDeviceId = this.deviceId,
                Order = order,
                DaldaViaProgressEventHandler = (o, e) => this.steps.Add(e.SyncStep),
                ProgressEventHandler = this.OnProgress,
            });
        }

        private void OnProgress(object sender, SyncStagedProgressEventArgs e)
        {
            // For cumulative values 1000 and then 1001, this records 1000 and then 1.
            this.batchSizes.Add(e.CompletedWork - this.completedWork);
            this.completedWork = e.CompletedWork;
        }

        [Fact]
        public void DownloadBringsTheModelTheObjectsAndTheirBlobsAndCommitsThem()
        {
            Save(this.server, "Smith", new byte[] { 1, 2, 3 });

            this.Sync(SyncDirectionOrder.Download);

            Assert.Equal(new byte[] { 1, 2, 3 }, Find(this.client, "Smith").GetMember("Photo"));
            // No transaction is left open on the client once the sync has returned.
            Assert.Equal(0, this.client.DbClient.TransactionCount);
            // Distinct keeps each step at its first appearance, so this checks the order in which
            // steps first occur.
            Assert.Equal(
                new[] { SyncStep.Model, SyncStep.DataUpdate, SyncStep.DataDelete, SyncStep.DeadCleanupClient, SyncStep.DeadCleanupServer, SyncStep.Blobs, SyncStep.BlobCleanupServer, SyncStep.BlobCleanupClient },
                this.steps.Distinct().ToArray());

            // What the client received is known to it: the next sync moves nothing.
            this.Sync(SyncDirectionOrder.Download);
            // Also holds if no progress event was raised at all.
            Assert.All(this.batchSizes, size => Assert.Equal(0u, size));
        }

        [Fact]
        public void ServerUpdatesCreatesAndDeletesFollowAndAConflictGoesToTheSource()
        {
            Save(this.server, "Smith");
            Save(this.server, "Jones");
            this.Sync(SyncDirectionOrder.Download);

            // The server and the client both change Smith before the next download, which makes a
            // conflict.
            Rename(this.server, "Smith", "Smith (server)");
            Rename(this.client, "Smith", "Smith (client)");
            // Jones is deleted and Brown is created on the server only, so the download must
            // remove one object and add the other.
            this.server.DeleteObject(Find(this.server, "Jones"));
            Save(this.server, "Brown");
            this.Sync(SyncDirectionOrder.Download);

            // Both sides changed Smith: the providers set SourceWins, so the server's change is kept.
            Assert.Equal(new[] { "Brown", "Smith (server)" }, Names(this.client));

            // A client change to an object the server did not change is no conflict: it stays.
            Rename(this.client, "Brown", "Brown (client)");
            this.Sync(SyncDirectionOrder.Download);
            Assert.Equal(new[] { "Brown (client)", "Smith (server)" }, Names(this.client));
        }

        [Fact]
        public void APropertyAddedAndRemovedOnTheServerIsAddedAndRemovedOnTheClient()
        {
            var model = this.server.GetWritableModel();
            model.Entities["Customer"].Properties.Add(new TextProperty { Name = "Note", MaxStorageSize = 100, IsNullable = true });
            this.server.SaveModel(model);
            this.Sync(SyncDirectionOrder.Download);
            Assert.True(this.client.Model.Entities["Customer"].Properties.Contains("Note"));

            model = this.server.GetWritableModel();
            // The property added as Note is removed through the key USR_Note.
            model.Entities["Customer"].Properties.Remove("USR_Note");
            this.server.SaveModel(model);
            this.Sync(SyncDirectionOrder.Download);
            Assert.False(this.client.Model.Entities["Customer"].Properties.Contains("Note"));
        }

        [Fact]
        public void MoreThanAThousandChangesOfAnEntityTravelInBatchesOfAThousand()
        {
            // 1001 objects: one more than a full batch.
            for (int i = 0; i < 1001; i++)
            {
                Save(this.server, "Customer " + i);
            }

            this.Sync(SyncDirectionOrder.Download);

            Assert.Equal(1001, Names(this.client).Length);
            // SkipWhile passes over earlier progress events up to the first batch of 1000; the
            // batch after it must carry the single remaining change.
            Assert.Equal(new uint[] { 1000, 1 }, this.batchSizes.SkipWhile(size => size != 1000).Take(2));
        }

        [Fact]
        public void ClientCreatesUpdatesAndDeletesReachTheServerWithTheirBlobsOnce()
        {
            Save(this.server, "Smith");
            Save(this.server, "Jones");
            this.Sync(SyncDirectionOrder.Download);

            // Three kinds of client change (rename, delete and create with a photo) go up in one
            // upload.
            Rename(this.client, "Smith", "Smith (client)");
            this.client.DeleteObject(Find(this.client, "Jones"));
            Save(this.client, "Brown", new byte[] { 4, 5 });
            this.Sync(SyncDirectionOrder.Upload);

            Assert.Equal(new[] { "Brown", "Smith (client)" }, Names(this.server));
            Assert.Equal(new byte[] { 4, 5 }, Find(this.server, "Brown").GetMember("Photo"));

            // The client stored what the server took: the next upload moves nothing.
            this.Sync(SyncDirectionOrder.Upload);
            Assert.All(this.batchSizes, size => Assert.Equal(0u, size));
        }

        [Fact]
        public void ABlobThatFailsOnceIsTransferredAndFinishedOnceAfterItsRetry()
        {
            // The blob named once has content and one failure queued. The blob named always has no
            // content and int.MaxValue failures, so every read of it throws.
            var source = new MemoryBlobStorage();
            var target = new MemoryBlobStorage();
            BlobIdentification once = new BlobIdentification { BlobId = Guid.NewGuid() }, always = new BlobIdentification { BlobId = Guid.NewGuid() };
            source.Blobs[once.BlobId.ToString()] = new byte[] { 1 };
            source.Failures[once.BlobId.ToString()] = 1;
            source.Failures[always.BlobId.ToString()] = int.MaxValue;

            // Two blobs are queued on a transfer from source to target, and WaitToFinish then
            // blocks until the transfer has ended.
            var transfer = new ParallelBlobTransfer(source, target, null);
            transfer.Enqueue(once);
            transfer.Enqueue(always);
            transfer.WaitToFinish();

            // Only the blob whose read succeeded on retry is finished, and Writes of 1 shows that
            // it was written to the target exactly once.
            Assert.Equal(new[] { once }, transfer.FinishedBlobs);
            Assert.Equal(1, target.Writes);
        }

        /// <summary>
        /// Blobs in memory; a read of a blob with failures left fails.
        /// </summary>
        private sealed class MemoryBlobStorage : BlobStorage
        {
            /// <summary>
            /// Keyed by blob name; the test uses the BlobId string as the name.
            /// </summary>
            public readonly Dictionary<string, byte[]> Blobs = new Dictionary<string, byte[]>();
            /// <summary>
            /// Failures left per blob name; each read that finds a positive count uses one up and
            /// throws.
            /// </summary>
            public readonly Dictionary<string, int> Failures = new Dictionary<string, int>();
            /// <summary>
            /// Count of CreateBlob calls, read by the test to check that nothing was written twice.
            /// </summary>
            public int Writes;

            public MemoryBlobStorage() : base(Guid.NewGuid())
            {
            }

            public override void OpenOrCreateCurrentContainer()
            {
            }

            public override void OpenCurrentContainer()
            {
            }

            protected override void CreateContainer(string containerName)
            {
            }

            protected override void CreateBlob(string containerName, string blobName, string categoryName, byte[] blobContent)
            {
                // The async overrides run CreateBlob and GetBlobContent on thread-pool tasks, so
                // both lock the instance around the dictionaries and the counter.
                lock (this)
                {
                    this.Blobs[blobName] = blobContent;
                    this.Writes++;
                }
            }

            protected override System.Threading.Tasks.Task CreateBlobAsync(string containerName, string blobName, string categoryName, byte[] blobContent)
            {
                return System.Threading.Tasks.Task.Run(() => this.CreateBlob(containerName, blobName, categoryName, blobContent));
            }

            protected override void DeleteBlob(string containerName, string blobName, string categoryName)
            {
            }

            protected override byte[] GetBlobContent(string containerName, string blobName, string categoryName)
            {
                lock (this)
                {
                    int failures;
                    // With Failures at 1, the first read sets it to 0 and throws an IOException,
                    // and the second read returns the content.
                    if (this.Failures.TryGetValue(blobName, out failures) && failures > 0)
                    {
                        this.Failures[blobName] = failures - 1;
                        throw new IOException("read failed");
                    }

                    // Reached only with no failures left; a name that was never stored throws from
                    // the dictionary indexer.
                    return this.Blobs[blobName];
                }
            }

            protected override System.Threading.Tasks.Task<byte[]> GetBlobContentAsync(string containerName, string blobName, string categoryName)
            {
                return System.Threading.Tasks.Task.Run(() => this.GetBlobContent(containerName, blobName, categoryName));
            }
        }
    }
}

namespace System.Windows.Markup
{
    /// <summary>
    /// Test stand-in for WPF's XamlReader (see LocalSyncTests): reads the markup with System.Xaml.
    /// </summary>
    public static class XamlReader
    {
        /// <summary>
        /// Parses the XAML in the stream with System.Xaml and returns the resulting object graph.
        /// </summary>
        public static object Load(IO.Stream stream)
        {
            return System.Xaml.XamlServices.Load(stream);
        }
    }
}
