/*
 * Two user-started maintenance checks run over the local blob store, a folder tree two directory
 * levels deep whose files are named by blob Guid. CheckBlobs loads every Chunk with its Content
 * Guid and matches each one to a file. A chunk is marked bad if its file is missing, has no known
 * header, or fails to load through the blob storage or on reselect. After the user confirms,
 * DeleteChunks logs those chunks and removes them. FindUnreferencedBlobs works the other way and
 * deletes files that no chunk's Content points at. Each step waits on a confirmation dialog whose
 * Closed callback sets a local flag read right after.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.IO;
using DaldaVia.Data.Database;
using DaldaVia.Data;
using DaldaVia.UI.Shell.Properties;

namespace DaldaVia.UI.Shell.Blob
{
    using Telerik.Windows.Controls;

    public class BlobCleanup
    {
        /// <summary>
        /// Nothing is checked unless the user confirms first, and chunks whose Content is null are
        /// never inspected or counted as bad.
        /// </summary>
        public static void CheckBlobs(DaldaVia.Data.DataContext dc)
        {
            var confirmed = false;
            // The early return below relies on the Closed callback having set confirmed by the
            // time Confirm returns; a cancelled or dismissed dialog gives a false or null
            // DialogResult, and both read as no.
            RadWindow.Confirm(new DialogParameters
            {
                Header = Resources.BlobCleanup_CheckBlobsTitle,
                Content = Resources.BlobCleanup_CheckBlobsDescription,
                Closed = (s, e) => { confirmed = e.DialogResult.HasValue && e.DialogResult.Value; }
            });
            if (!confirmed) { return; }

            // Maps a bare blob file name to its path; it is filled from disk and then looked up by
            // Guid string.
            var blobInfo = new Dictionary<string, string>();

            // enumerate local blobstorage
            var selectSettings = new SelectSettings();
            // Discard keeps blob data out of the query, so Content comes back as the blob's Guid,
            // which the cast below depends on.
            selectSettings.BlobHandling = DaldaVia.Data.Database.BlobHandling.Discard;
            selectSettings.Environment = dc.Environment;
            var allChunks = dc.DbClient.Select("From C In Chunk Select C", dc.Model, selectSettings);

            // The loops below expect root, then a first-level folder, then a second-level folder
            // holding the blob files; files sitting in the top two levels are not listed.
            string channelRepository = (dc.DbClient.BlobStorage as DaldaVia.Data.Database.LocalBlobStorage).BlobStoragePath;
            foreach (var guid1Directory in Directory.EnumerateDirectories(channelRepository))
            {
                // EnumerateDirectories yields full paths, so combining with the root returns
                // guid1Directory unchanged; the same holds for file in the Add below.
                string combined1 = Path.Combine(channelRepository, guid1Directory);

                foreach (var guid2Directory in Directory.EnumerateDirectories(combined1))
                {
                    var blobFiles = Directory.EnumerateFiles(Path.Combine(combined1, guid2Directory));
                    foreach (var file in blobFiles)
                    {
                        // Keys are bare file names, so Add throws ArgumentException if two folders
                        // hold files with the same name, and that ends the whole check.
                        blobInfo.Add(Path.GetFileName(file), Path.Combine(combined1, file));
                    }
                }
            }

            // Every valid blob starts with one of these headers (one per processing flag value); the
            // length argument is 0 because only the leading bytes are compared.
            var possibleBlobHeaders = new[] {
                DaldaVia.Data.DataModel.BinaryProperty.BuildHeader(DaldaVia.Data.DataModel.ContentProcessing.None, 0),
                DaldaVia.Data.DataModel.BinaryProperty.BuildHeader(DaldaVia.Data.DataModel.ContentProcessing.CompressAndEncrypt, 0),
                DaldaVia.Data.DataModel.BinaryProperty.BuildHeader(DaldaVia.Data.DataModel.ContentProcessing.Compress, 0),
                DaldaVia.Data.DataModel.BinaryProperty.BuildHeader(DaldaVia.Data.DataModel.ContentProcessing.Encrypt, 0)
            };

            // Collects chunks that fail any of the four tests; each chunk is added at most once
            // because every failing branch either continues or ends the iteration.
            var badChunks = new List<EntityObject>();
            foreach (EntityObject chunkEO in allChunks)
            {
                var blobIdO = chunkEO.GetMember("Content");
                if (blobIdO != null)
                {
                    var blobId = (Guid)blobIdO;
                    // Guid.ToString() gives the lowercase, hyphenated 36-character form, and the
                    // dictionary compares keys case-sensitively, so only files named in exactly
                    // that form match.
                    string filename = blobId.ToString();
                    if (blobInfo.ContainsKey(filename))
                    {
                        // The whole file is read into memory; only its prefix is compared, but the
                        // full bytes are logged if the chunk fails.
                        byte[] fileData = File.ReadAllBytes(blobInfo[blobId.ToString()]);
                        bool header_valid = false;
                        // A file passes if its leading bytes equal any one header; a file shorter
                        // than a header cannot match that header, so an empty file fails whenever
                        // every header has at least one byte.
                        foreach (byte[] header in possibleBlobHeaders)
                        {
                            if (header.Length > fileData.Length)
                            {
                                continue;
                            }
                            bool valid_header_test_succesful = true;
                            for (int i = 0; i < header.Length; i++)
                            {
                                if (header[i] != fileData[i])
                                {
                                    valid_header_test_succesful = false;
                                    break;
                                }
                            }

                            if (valid_header_test_succesful)
                            {
                                // valid header
                                header_valid = true;
                            }
                        }

                        if (!header_valid)
                        {
                            // The bytes are decoded as UTF-8 only for the log text, so compressed
                            // or encrypted content may appear garbled.
                            DaldaVia.Common.Logger.Write(DaldaVia.Common.LogLevel.Warning, "Chunk with Id: {0} references local blob with Id: {1}. The header of the data in the local file is not a valid header. File Content\r\n=====================\r\n{2}\r\n=====================\r\n", chunkEO.ObjectUuid, blobId, Encoding.UTF8.GetString(fileData));
                            badChunks.Add(chunkEO);
                            continue;
                        }

                        try
                        {
                            // The returned content is not used; the call only tests that the
                            // storage can read the blob, and any exception marks the chunk bad.
                            var blobContent = dc.DbClient.BlobStorage.GetBlobContent(blobId, chunkEO.Entity.ElementGuid, chunkEO.Entity.Properties["Content"].ElementGuid);
                        }
                        catch (Exception ex)
                        {
                            DaldaVia.Common.Logger.Write(DaldaVia.Common.LogLevel.Warning, "GetBlogContent failed for Chunk with Id: {0} exception: {1} ", chunkEO.ObjectUuid, ex);
                            badChunks.Add(chunkEO);
                            continue;
                        }
                        try
                        {
                            // Reselecting the chunk through the data context and reading Content
                            // tests whether the stored content deserializes; the values are
                            // discarded.
                            var reloadedChunk = dc.SelectSingle(chunkEO);
                            var reloadedContent = reloadedChunk.GetMember("Content");
                        }
                        catch (Exception ex)
                        {
                            DaldaVia.Common.Logger.Write(DaldaVia.Common.LogLevel.Warning, "Chunk with Id: {0} failed to deserialize chunk content. exception: {1}\r\nFile Content\r\n=====================\r\n{2}\r\n=====================\r\n", chunkEO.ObjectUuid, ex, Encoding.UTF8.GetString(fileData));
                            badChunks.Add(chunkEO);
                            continue;
                        }
                    }
                    else
                    {
                        DaldaVia.Common.Logger.Write(DaldaVia.Common.LogLevel.Warning, "Chunk with Id: {0} references local blob with Id: {1} but local file does not exist", chunkEO.ObjectUuid, blobId);
                        badChunks.Add(chunkEO);
                    }
                }
            }

            // Deletion needs a second confirmation that shows the bad count, and declining leaves
            // every chunk in place; with no bad chunks the user only gets a message.
            if (badChunks.Count > 0)
            {
                // Reset so the first dialog's answer is not reused for this one.
                confirmed = false;
                RadWindow.Confirm(new DialogParameters
                {
                    Header = Resources.BlobCleanup_ConfirmDeleteTitle,
                    Content = string.Format(Resources.BlobCleanup_ConfirmDeleteDescription, badChunks.Count),
                    Closed = (s, e) => { confirmed = e.DialogResult.HasValue && e.DialogResult.Value; }
                });

                if (confirmed)
                {
                    DeleteChunks(dc, badChunks);
                }
            }
            else
            {
                RadWindow.Alert(Resources.BlobCleanup_BlobsAreValid);
            }
        }

        /// <summary>
        /// Shows the same opening dialog text as CheckBlobs. Files are listed first, then every
        /// referenced Guid is removed, so what remains are files no chunk points at; Remove on an
        /// absent key simply returns false.
        /// </summary>
        public static void FindUnreferencedBlobs(DaldaVia.Data.DataContext dc)
        {
            var confirmed = false;
            RadWindow.Confirm(new DialogParameters
            {
                Header = Resources.BlobCleanup_CheckBlobsTitle,
                Content = Resources.BlobCleanup_CheckBlobsDescription,
                Closed = (s, e) => { confirmed = e.DialogResult.HasValue && e.DialogResult.Value; }
            });
            if (!confirmed) { return; }

            var blobInfo = new Dictionary<string, string>();

            string channelRepository = (dc.DbClient.BlobStorage as DaldaVia.Data.Database.LocalBlobStorage).BlobStoragePath;
            foreach (var guid1Directory in Directory.EnumerateDirectories(channelRepository))
            {
                string combined1 = Path.Combine(channelRepository, guid1Directory);

                foreach (var guid2Directory in Directory.EnumerateDirectories(combined1))
                {
                    var blobFiles = Directory.EnumerateFiles(Path.Combine(combined1, guid2Directory));
                    foreach (var file in blobFiles)
                    {
                        blobInfo.Add(Path.GetFileName(file), Path.Combine(combined1, file));
                    }
                }
            }

            var selectSettings = new SelectSettings();
            selectSettings.BlobHandling = DaldaVia.Data.Database.BlobHandling.Discard;
            var allChunks = dc.DbClient.Select("From C In Chunk Select C", dc.Model, selectSettings);
            foreach (EntityObject chunkEO in allChunks)
            {
                if (chunkEO.GetMember("Content") != null)
                {
                    Guid guid = (Guid)chunkEO.GetMember("Content");
                    blobInfo.Remove(guid.ToString());
                }
            }
            // Example: three files on disk and chunks referencing two of them leave one entry, so
            // the confirmation shows a count of 1.
            if (blobInfo.Count == 0)
            {
                RadWindow.Alert(Resources.BlobCleanup_NoUnreferencedBlobs);
            }
            else
            {
                confirmed = false;
                RadWindow.Confirm(new DialogParameters
                {
                    Header = Resources.BlobCleanup_ConfirmDeleteUnreferencedTitle,
                    Content = string.Format(Resources.BlobCleanup_ConfirmDeleteUnreferencedDescription, blobInfo.Count),
                    Closed = (s, e) => { confirmed = e.DialogResult.HasValue && e.DialogResult.Value; }
                });
                if (confirmed)
                {
                    // Only the files are removed; their Guid folders are left on disk.
                    foreach (KeyValuePair<string,string> keyValuePair in blobInfo)
                    {
                        File.Delete(keyValuePair.Value);
                    }
                }
            }
        }

        /// <summary>
        /// Each chunk's XML is captured before deletion so the final warning keeps a record of what
        /// was removed. A serialization failure is logged but the chunk is still deleted, and a
        /// failed delete is logged without stopping the loop.
        /// </summary>
        private static void DeleteChunks(DaldaVia.Data.DataContext dc, IEnumerable<EntityObject> badChunks)
        {
            var sb = new StringBuilder();
            foreach (var chunk in badChunks)
            {
                byte[] chunkXML = null;
                try
                {
                    using (var ms = new MemoryStream())
                    {
                        var xmlWriter = System.Xml.XmlWriter.Create(ms);
                        chunk.Serialize(xmlWriter, false);
                        // Closing the writer flushes its buffered output into the stream; reading
                        // ms before this could give incomplete XML.
                        xmlWriter.Close();
                        chunkXML = ms.ToArray();
                    }
                    sb.Append(Encoding.UTF8.GetString(chunkXML));
                    sb.Append("\r\n==================\r\n");
                }
                catch (Exception e)
                {
                    DaldaVia.Common.Logger.Write(DaldaVia.Common.LogLevel.Warning, e, "Could not serialize broken chunk {0}.", chunk.ObjectUuid);
                }
                try
                {
                    dc.DeleteObject(chunk);
                }
                catch (Exception ex)
                {
                    DaldaVia.Common.Logger.Write(DaldaVia.Common.LogLevel.Warning, ex, "Could not delete broken chunk {0}.", chunk.ObjectUuid);
                }
            }
            // All serialized chunks are logged as one warning, separated by rule lines; if every
            // serialization failed, the body is empty.
            DaldaVia.Common.Logger.Write(DaldaVia.Common.LogLevel.Warning, "broken, now deleted, chunks:\r\n{0}", sb.ToString());
        }
    }
}
