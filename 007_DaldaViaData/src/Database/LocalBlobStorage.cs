namespace DaldaVia.Data.Database
{
    using System;
    using System.IO;
    using System.Threading.Tasks;

    /// <summary>
    /// A blob storage on this computer.
    /// It is used when working offline and when synchronizing.
    /// When working online, the blobs are saved in a blob storage in Windows Azure.
    /// </summary>
    public sealed class LocalBlobStorage : BlobStorage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LocalBlobStorage" /> class.
        /// </summary>
        /// <param name="blobStoragePath">The blob storage path.</param>
        /// <param name="clientReplicaId">The clients replica id.</param>
        public LocalBlobStorage(string blobStoragePath, Guid clientReplicaId)
            : base(clientReplicaId)
        {
            // The path is stored before the directory check, because every other member builds its
            // paths from this property.
            this.BlobStoragePath = blobStoragePath;

            // The readme is written only when the folder is created here, so an existing folder
            // keeps its files untouched.
            if (!Directory.Exists(this.BlobStoragePath))
            {
                Directory.CreateDirectory(this.BlobStoragePath);
                using (StreamWriter sw = File.CreateText(Path.Combine(this.BlobStoragePath, "readme.txt")))
                {
                    sw.WriteLine("This directory contains the blob storage for the product daldavia.");
                    sw.WriteLine("DO NOT DELETE, MOVE OR RENAME THIS FOLDER OR FILES/DIRECTORIES IN THIS FOLDER because this will stop daldavia from working and you maybe lose data.\n");
                    sw.WriteLine("Dieses Verzeichnis enthaelt den Blob Storage fuer das Produkt daldavia.");
                    sw.WriteLine("LOESCHEN ODER VERSCHIEBEN SIE DAS VERZEICHNIS NICHT, BENENNEN SIE ES NICHT UM UND VERAENDERN SIE KEINE DATEIEN DARIN, da ansonsten daldavia möglicherweise nicht mehr funktioniert und/oder Sie sogar Daten verlieren koennen.");
                }
            }
        }

        #region BlobStorage abstraction methods
        /// <summary>
        /// Gets or sets the local blob storage path.
        /// </summary>
        /// <value>The blob storage path.</value>
        public string BlobStoragePath { get; private set; }

        /// <summary>
        /// Opens or creates the current container.
        /// </summary>
        public override void OpenOrCreateCurrentContainer()
        {
            // Directory methods throw on a null or empty path, so this check reports the cause
            // with a clearer message first.
            if (string.IsNullOrEmpty(this.BlobStoragePath))
            {
                throw new InvalidOperationException("BlobStoragePath must not be empty. Make sure to set this property before calling this method.");
            }

            if (!Directory.Exists(this.BlobStoragePath))
            {
                Directory.CreateDirectory(this.BlobStoragePath);
            }

            // Checking only the container directory lets repeated calls succeed without recreating
            // anything.
            if (!Directory.Exists(Path.Combine(this.BlobStoragePath, this.CurrentContainer)))
            {
                this.CreateContainer(this.CurrentContainer);
            }
        }

        /// <summary>
        /// Opens the current container.
        /// </summary>
        public override void OpenCurrentContainer()
        {
        }

        /// <summary>
        /// Creates a container with the given name.
        /// </summary>
        /// <param name="containerName">Name of the container.</param>
        protected override void CreateContainer(string containerName)
        {
            Directory.CreateDirectory(Path.Combine(this.BlobStoragePath, containerName));
        }

        /// <summary>
        /// Creates a blob with the given name in the current container
        /// </summary>
        /// <param name="containerName">Name of the container.</param>
        /// <param name="blobName">Name of the blob.</param>
        /// <param name="categoryName">Name of the category.</param>
        /// <param name="blobContent">Content of the blob.</param>
        protected override void CreateBlob(string containerName, string blobName, string categoryName, byte[] blobContent)
        {
            // containerName is rebased onto the storage root here, so from this point on it is a
            // full path and not a bare name.
            containerName = Path.Combine(this.BlobStoragePath, containerName);

            if (!Directory.Exists(containerName))
            {
                // containerName is already rooted, so Path.Combine inside CreateContainer returns
                // it unchanged and no nested copy of the root is created.
                this.CreateContainer(containerName);
            }

            string categoryPath = Path.Combine(containerName, categoryName);

            if (!Directory.Exists(categoryPath))
            {
                Directory.CreateDirectory(categoryPath);
            }

            // Create truncates an existing file, so no tail of an older, longer file remains.
            // WriteThrough asks the OS to write to disk before the
            // call returns.
            using (var fileStream = new FileStream(Path.Combine(categoryPath, blobName), FileMode.Create, FileAccess.Write, FileShare.None, 4096, FileOptions.WriteThrough))
            {
                fileStream.Write(blobContent, 0, blobContent.Length);
            }
        }

        /// <summary>
        /// Creates the blob asynchronously.
        /// </summary>
        /// <remarks>A warning to anyone who wants to replace this code with async/await:
        /// this has been tried and it didn't work.
        /// </remarks>
        /// <param name="containerName">Name of the container</param>
        /// <param name="blobName">Name of the blob</param>
        /// <param name="categoryName">Name of the category</param>
        /// <param name="blobContent">Content of the blob</param>
        protected override Task CreateBlobAsync(string containerName, string blobName, string categoryName, byte[] blobContent)
        {
            // containerName is rebased onto the storage root, as in CreateBlob; the same rooting
            // rule applies to CreateContainer.
            containerName = Path.Combine(BlobStoragePath, containerName);

            if (!Directory.Exists(containerName))
            {
                CreateContainer(containerName);
            }

            string categoryPath = Path.Combine(containerName, categoryName);

            if (!Directory.Exists(categoryPath))
            {
                Directory.CreateDirectory(categoryPath);
            }

            var filePath = Path.Combine(categoryPath, blobName);

#pragma warning disable SA1305 // FieldNamesMustNotUseHungarianNotation
            // The stream is not in a using block; the write callback closes it, because it must
            // stay open until the asynchronous write completes.
            var fileStream = new FileStream(filePath, FileMode.Create, FileAccess.Write, FileShare.None, 4096, FileOptions.WriteThrough);
#pragma warning restore SA1305 // FieldNamesMustNotUseHungarianNotation 

            // FromAsync wraps an already started BeginWrite; the returned task completes when
            // EndWrite runs. If the write fails, EndWrite throws and the task faults.
            var task = Task.Factory.FromAsync(
                fileStream.BeginWrite(
                    blobContent,
                    0,
                    blobContent.Length,
                    (ar) =>
                    {
                        // Dispose the Stream opened in the anonymous function
                        // Note that this will only be called after the underlying FileStream has finished writing
                        fileStream.Close();
                        fileStream.Dispose();
                    },
                    null),
                fileStream.EndWrite);

            return task;
        }

        /// <summary>
        /// Deletes the BLOB with the name <paramref name="blobName"/> from the container with <paramref name="containerName"/>.
        /// </summary>
        /// <param name="containerName">Name of the container.</param>
        /// <param name="blobName">Name of the BLOB.</param>
        /// <param name="categoryName">Name of the category.</param>
        protected override void DeleteBlob(string containerName, string blobName, string categoryName)
        {
            // Nested Combine builds root, container, category and blob, in that order.
            var filePath = Path.Combine(Path.Combine(Path.Combine(this.BlobStoragePath, containerName), categoryName), blobName);
            try
            {
                // File.Delete does not throw when the file is missing, so this catch seldom runs.
                // A missing directory raises DirectoryNotFoundException, which is ignored alike.
                File.Delete(filePath);
            }
            catch (Exception ex) when (ex is FileNotFoundException || ex is DirectoryNotFoundException)
            {
                // file does not exist, ignore
            }
        }

        /// <summary>
        /// Gets the BLOB's content..
        /// </summary>
        /// <param name="containerName">Name of the container.</param>
        /// <param name="blobName">Name of the BLOB.</param>
        /// <param name="categoryName">Name of the category.</param>
        /// <returns>byte array.</returns>
        protected override byte[] GetBlobContent(string containerName, string blobName, string categoryName)
        {
            // A missing file or folder returns null instead of throwing, so callers must treat null
            // as "no blob", not as empty content.
            var blobPath = Path.Combine(this.BlobStoragePath, containerName, categoryName, blobName);
            try
            {
                return File.ReadAllBytes(blobPath);
            }
            catch (Exception ex) when (ex is FileNotFoundException || ex is DirectoryNotFoundException)
            {
                return null;
            }
        }

        /// <summary>
        /// Gets the BLOB's content asynchronously.
        /// </summary>
        /// <param name="containerName">Name of the container.</param>
        /// <param name="blobName">Name of the BLOB.</param>
        /// <param name="categoryName">Name of the category.</param>
        /// <returns>byte array.</returns>
        protected override Task<byte[]> GetBlobContentAsync(string containerName, string blobName, string categoryName)
        {
            // The result comes from the completion source, which is set by the reader callback or
            // by the catch below.
            var blobPath = Path.Combine(this.BlobStoragePath, containerName, categoryName, blobName);
            var completionSource = new TaskCompletionSource<byte[]>();
            try
            {
                var reader = new AsyncStreamReader(blobPath, completionSource);
                reader.BeginRead();
            }
            catch (Exception ex) when (ex is FileNotFoundException || ex is DirectoryNotFoundException)
            {
                // The FileStream constructor throws synchronously for a missing file, so this
                // catch matches the null result of GetBlobContent.
                completionSource.SetResult(null);
            }

            return completionSource.Task;
        }
        #endregion

        /// <summary>
        /// Reads a file in 4096-byte chunks by chaining BeginRead calls and sets the completion
        /// source once, at end of file or on error.
        /// </summary>
        private class AsyncStreamReader
        {
            // Read 4k chunks at a time.
            private byte[] buffer = new byte[4096];

            #pragma warning disable SA1305 // FieldNamesMustNotUseHungarianNotation
            private FileStream input;
            private MemoryStream output;
            #pragma warning restore SA1305 // FieldNamesMustNotUseHungarianNotation
            private TaskCompletionSource<byte[]> completionSource;

            public AsyncStreamReader(string fileName, TaskCompletionSource<byte[]> tcs)
            {
                // FileShare.None blocks other readers and writers until the read completes and the
                // stream is disposed.
                input = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.None, 4096);
                output = new MemoryStream();
                completionSource = tcs;
            }

            public void BeginRead()
            {
                this.input.BeginRead(this.buffer, 0, this.buffer.Length, new AsyncCallback(this.ReadCompleted), null);
            }

            private void ReadCompleted(IAsyncResult ar)
            {
                try
                {
                    int bytesRead = this.input.EndRead(ar);
                    // A read of zero bytes marks end of file. The result is set before the streams
                    // are disposed, because ToArray copies the data out first.
                    if (bytesRead == 0)
                    {
                        // the stream has now been fully read.
                        this.completionSource.SetResult(this.output.ToArray());
                        this.input.Dispose();
                        this.output.Dispose();
                    }
                    else
                    {
                        this.output.Write(this.buffer, 0, bytesRead);
                        // Each completed chunk starts the next read, so only one read is
                        // outstanding at any time.
                        this.BeginRead();
                    }
                }
                catch (FileNotFoundException)
                {
                    this.completionSource.SetResult(null);
                    this.input.Dispose();
                    this.output.Dispose();
                }
                catch (Exception ex)
                {
                    // Any other failure faults the task so that awaiting code sees the exception,
                    // and both streams are still released.
                    this.completionSource.SetException(ex);
                    this.input.Dispose();
                    this.output.Dispose();
                }
            }
        }
    }
}
