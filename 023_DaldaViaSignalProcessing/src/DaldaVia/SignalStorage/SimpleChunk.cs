using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using DaldaVia.Common;
using DaldaVia.Data.DataModel;
using DaldaVia.SignalProcessing.Cache;
using DaldaVia.SignalProcessing.SignalTypes;

namespace DaldaVia.SignalStorage
{
    /// <summary>
    /// A chunk in the server database that contains a serialized, compressed set of signals belonging to a unique time range, device and enitiy.
    /// </summary>
    [JsonObject(MemberSerialization.OptOut)]
    public class SimpleChunk
    {
        /// <summary>
        /// Start time of the chunk.
        /// </summary>
        [JsonProperty]
        [JsonConverter(typeof(Newtonsoft.Json.Converters.IsoDateTimeConverter))]
        public DateTime BeginTime { get; set; }

        /// <summary>
        /// End time of the chunk.
        /// </summary>
        [JsonProperty]
        [JsonConverter(typeof(Newtonsoft.Json.Converters.IsoDateTimeConverter))]
        public DateTime EndTime { get; set; }

        /// <summary>
        /// The device the chunk contents was recorded on.
        /// </summary>
        [JsonProperty]
        public Guid DeviceUuid { get; set; }

        /// <summary>
        /// The entity the chunk contents was recorded about.
        /// </summary>
        [JsonProperty]
        public Guid EntityUuid { get; set; }

        /// <summary>
        /// The unique name of the blob containing the data on the server.
        /// </summary>
        [JsonProperty]
        public Guid ContentUuid { get; set; }

        /// <summary>
        /// Set once the first caller starts the load, so later callers only queue their handler and
        /// never start a second fetch for the same chunk.
        /// </summary>
        public bool LoadTriggered { get; private set; }

        /// <summary>
        /// The deserialized and decompressed content of the chunk, may be null.
        /// </summary>
        public SignalBase[] Content { get; private set; }

        /// <summary>
        /// Handlers waiting for the content. It is set to null once the content is
        /// delivered, so it only exists while a load is pending.
        /// </summary>
        private List<Action<SignalBase[]>> AvailableNotificationHandlers { get; set; }

        private readonly object contentLock = new object();

        private SignalCacheManager Manager { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="SimpleChunk"/> class.
        /// </summary>
        /// <param name="manager">The cache manager used to cache the result of deserialization.</param>
        public SimpleChunk(SignalCacheManager manager)
        {
            Manager = manager;
            AvailableNotificationHandlers = new List<Action<SignalBase[]>>();
            LoadTriggered = false;
        }

        /// <summary>
        /// Notify the given handler when the chunk content is available. If the content is not available yet, triggers the deserialization process.
        /// </summary>
        /// <param name="handler">The handler to notify.</param>
        /// <param name="deserializer">The signal deserializer.</param>
        /// <returns><c>true</c>, if no there were previously any threads waiting for this signal chunk, <c>false</c> otherwise.</returns>
        public bool NotifyWhenAvailable(Action<SignalBase[]> handler, Func<XDocument, SignalBase[]> deserializer)
        {
            // Fast path without the lock. Once Content is set it never changes back, so a non-null
            // read here can be handed out directly.
            if (Content == null)
            {
                lock (contentLock)
                {
                    // check that there haven't been any notifications since the previous check
                    if (Content != null)
                    {
                        // Content arrived between the unlocked check and taking the lock. The list
                        // may already be null here, so the handler must be called directly instead
                        // of added.
                        handler(Content);
                        return false;
                    }
                    AvailableNotificationHandlers.Add(handler);
                    if (!LoadTriggered)
                    {
                        // Called while holding the lock. A synchronous completion (for example a
                        // missing local file) re-enters SetContent on the same thread, which works
                        // because Monitor locks are reentrant. In that case the flag below is set
                        // only after the list has been cleared.
                        LoadContent(deserializer);
                        LoadTriggered = true;
                        return true;
                    }
                    return false;
                }
            }
            handler(Content);
            return false;
        }

        /// <summary>
        /// Sets the content bytes available and triggers the post-processing to prepare the <see cref="Content"/> property.
        /// </summary>
        /// <param name="content">Content.</param>
        /// <param name="deserializer">The signal deserializer.</param>
        public void SetContentBytesAvailable(byte[] content, Func<XDocument, SignalBase[]> deserializer)
        {
            // A null payload (missing blob or failed read) still releases every waiting handler,
            // with an empty signal array instead of nothing.
            if (content == null)
            {
                SetContent(SignalBase.EmptyArray);
            }
            else
            {
                DeserializeAndSetContent(content, deserializer);
            }
        }

        /// <summary>
        /// Inflates a raw deflate stream, not gzip or zlib, in 4096-byte reads. The output buffer
        /// starts at twice the input size and grows as needed, so large ratios still work.
        /// </summary>
        internal static byte[] Decompress(byte[] source)
        {
            using (var msSource = new MemoryStream(source, false))
            using (var deflateStream = new System.IO.Compression.DeflateStream(msSource, System.IO.Compression.CompressionMode.Decompress))
            using (MemoryStream stream = new MemoryStream((int)msSource.Length * 2)) // guess that a signal can decompress with fsctor 2
            {
                try
                {
                    int bytesRead;
                    byte[] uncprsBytes = new byte[4096];
                    while ((bytesRead = deflateStream.Read(uncprsBytes, 0, uncprsBytes.Length)) != 0)
                    {
                        stream.Write(uncprsBytes, 0, bytesRead);
                    }
                    stream.Flush();
                    stream.Seek(0, System.IO.SeekOrigin.Begin);
                    byte[] decompressedBytes = new byte[stream.Length];
                    stream.Read(decompressedBytes, 0, decompressedBytes.Length);
                    return decompressedBytes;
                }
                finally
                {
                    stream.Close();
                    stream.Dispose();
                }
            }
        }

        private static byte[] GetContent(byte[] content, byte[] blobEncryptionKey)
        {
            // The flags are fixed to both bits set, so every chunk is decrypted first and then
            // inflated. Reversing this order would try to inflate ciphertext.
            const int CompressCryptZip = 3;     // both bit1 and bit2
            int header = CompressCryptZip;
            var len = 7;
            // The first seven bytes must match a fixed header, and anything shorter is rejected.
            // The payload starts right after it, so a 107-byte blob gives 100 bytes to decrypt.
            if (content.Length < 7 || content[0] != 84 || content[1] != 73 || content[2] != 67 || content[3] != 65 || content[4] != 119 || content[5] != 65 || content[6] != 65)
            {
                throw new BlobFormatException("invalid chunk header");
            }
            var realContent = new byte[content.Length - len];
            Array.ConstrainedCopy(content, len, realContent, 0, content.Length - len);
            if ((header & 2) == 2)
            {
                realContent = EncryptionHelper.Decrypt(realContent, blobEncryptionKey);
            }
            if ((header & 1) == 1)
            {
                realContent = Decompress(realContent);
            }
            return realContent;
        }

        private static void GetLocalBlobContentAsync(string blobStoragePath, string containerName, string categoryName, string blobName, Action<byte[]> completed)
        {
            string blobFileName = Path.Combine(blobStoragePath, containerName, categoryName, blobName);
            if (File.Exists(blobFileName))
            {
                // A failed read is logged and reported with null. Faults from the callback itself
                // are only logged.
                GetBlobContentAsync(blobFileName)
                    .ContinueWith(t =>
                    {
                        if (t.IsFaulted)
                        {
                            Logger.Write(LogLevel.Information, t.Exception, () => $"Could not {nameof(GetBlobContentAsync)} for '{blobFileName}'.");
                        }
                        completed(t.Status == TaskStatus.RanToCompletion ? t.Result : null);
                    })
                    .ContinueWith(x => Logger.Write(LogLevel.Information, x.Exception, () => $"Could not {nameof(GetBlobContentAsync)} for '{blobFileName}'."), TaskContinuationOptions.OnlyOnFaulted);
            }
            else
            {
                Logger.Write(LogLevel.Warning, $"could not find chunk with contentUuid {blobName}");
                // A missing file is reported synchronously with null, which
                // SetContentBytesAvailable turns into an empty result.
                completed(null);
            }
        }

        private static async Task<byte[]> GetBlobContentAsync(string blobFileName)
        {
            const int bufferSize = 4096;
            List<byte[]> results = new List<byte[]>();
            byte[] buffer = new byte[bufferSize];

            int bytesRead = 0;
            using (FileStream fs = new FileStream(blobFileName, FileMode.Open, FileAccess.Read, FileShare.Read, bufferSize, true))
            {
                while ((bytesRead = await fs.ReadAsync(buffer, 0, buffer.Length)) != 0)
                {
                    // Each read is copied out because the shared buffer is reused on the next
                    // iteration.
                    var read = new byte[bytesRead];
                    Array.Copy(buffer, read, bytesRead);
                    results.Add(read);
                }
            };

            // Joins the pieces into one array of exact length. An empty file gives a zero-length
            // array, not null.
            var result = new byte[results.Sum(a => a.Length)];
            int idx = 0;
            foreach (byte[] r in results)
            {
                r.CopyTo(result, idx);
                idx += r.Length;
            }
            return result;
        }

        private void SetContent(SignalBase[] content)
        {
            lock (contentLock)
            {
                Content = content;
                // Handlers run inside the lock, so a slow handler blocks other callers of
                // NotifyWhenAvailable for this chunk.
                AvailableNotificationHandlers.ForEach(x => x(Content));
                AvailableNotificationHandlers = null;
            }
        }

        private void LoadContent(Func<XDocument, SignalBase[]> deserializer)
        {
            // Service mode reads the blob through the database client. Otherwise it reads a file
            // at BlobStoragePath/container/category/ContentUuid.
            if (Manager.ServiceMode)
            {
                Manager.DataContext.DbClient.BlobStorage.GetBlobContentAsync(ContentUuid, Manager.ChunkEntityUuid, Manager.ContentPropertyUuid)
                    .ContinueWith(t =>
                    {
                        if (t.IsFaulted)
                        {
                            Logger.Write(LogLevel.Information, t.Exception, () => $"Could not get blob content for '{ContentUuid}'.");
                        }
                        SetContentBytesAvailable(t.Status == TaskStatus.RanToCompletion ? t.Result : null, deserializer);
                    })
                    .DebugWriteExceptions();
            }
            else
            {
                GetLocalBlobContentAsync(Manager.BlobStoragePath, Manager.BlobContainerName, Manager.BlobCategoryName, ContentUuid.ToString(),
                    bytes => SetContentBytesAvailable(bytes, deserializer));
            }
        }

        private void DeserializeAndSetContent(byte[] compressedAndCryptedBytes, Func<XDocument, SignalBase[]> deserializer)
        {
            // The decoded bytes are parsed as XML text. StreamReader detects the encoding from a
            // byte-order mark, or falls back to UTF-8.
            SignalBase[] plainContent;
            try
            {
                using (MemoryStream ms = new MemoryStream(GetContent(compressedAndCryptedBytes, Manager.BlobEncryptionKey)))
                using (StreamReader sr = new StreamReader(ms))
                {
                    var doc = XDocument.Load(sr);
                    plainContent = deserializer(doc);
                }
            }
            catch (Exception ex)
            {
                Logger.Write(LogLevel.Warning, ex, () => $"Could not deserialize chunk with contentUuid {ContentUuid}.");
                plainContent = SignalBase.EmptyArray;
            }
            SetContent(plainContent);
        }
    }
}
