/*
 * Implements BlobStorage with no backing store and passes Guid.Empty to the base constructor.
 * Container calls do nothing. Every blob create, read or delete goes through FailOperation, which
 * logs the call and throws NotSupportedException unless the category equals IgnoreCategoryName.
 */
#region

using System;
using System.Data.SqlClient;
using System.Threading.Tasks;
using DaldaVia.Common;

#endregion

namespace DaldaVia.Data.Database
{
    internal sealed class NoneBlobStorage : BlobStorage
    {
        #region Private static  Fields

        /// <summary>
        /// Category whose blob calls are logged at Debug level and return without throwing; any
        /// other category makes FailOperation throw.
        /// </summary>
        private static readonly string IgnoreCategoryName = "dbf541bb-3403-44de-aa04-9b0735c2e5f3";

        #endregion

        public NoneBlobStorage()
            : base(Guid.Empty)
        {
        }

        /// <summary>
        /// Container operations are no-ops, so opening or creating a container never fails here.
        /// </summary>
        public override void OpenOrCreateCurrentContainer()
        {
        }

        public override void OpenCurrentContainer()
        {
        }

        protected override void CreateContainer(string containerName)
        {
        }

        protected override void CreateBlob(string containerName, string blobName, string categoryName,
            byte[] blobContent)
        {
            FailOperation(containerName, blobName, categoryName);
        }

        protected override Task CreateBlobAsync(string containerName, string blobName, string categoryName, byte[] blobContent)
        {
            FailOperation(containerName, blobName, categoryName);
            // Reached only for the ignored category, which gets an already completed task.
            return Task.FromResult(0);
        }

        protected override void DeleteBlob(string containerName, string blobName, string categoryName)
        {
            FailOperation(containerName, blobName, categoryName);
        }

        protected override byte[] GetBlobContent(string containerName, string blobName, string categoryName)
        {
            FailOperation(containerName, blobName, categoryName);
            // Reached only for the ignored category, which gets an empty array instead of content.
            return new byte[0];
        }

        protected override Task<byte[]> GetBlobContentAsync(string containerName, string blobName, string categoryName)
        {
            FailOperation(containerName, blobName, categoryName);
            return Task.FromResult(new byte[0]);
        }

        private static void FailOperation(string containerName, string blobName, string categoryName)
        {
            // True for every category except IgnoreCategoryName, including a null category.
            var failOperation = IgnoreCategoryName != categoryName;
            // Logs the container, blob and category with the current stack trace, at Warning when
            // the call is about to throw and at Debug otherwise.
            Logger.Write(failOperation ? LogLevel.Warning : LogLevel.Debug,
                "Blob storage has been configured as None/not available.\r\n{1}\t{2}\t{3}\r\n{0}",
                (object) new System.Diagnostics.StackTrace(true).ToString(), (object) containerName, (object) blobName,
                (object) categoryName);
            if (failOperation)
                throw new NotSupportedException("Blob storage has been configured as None/not available.");
        }
    }
}
