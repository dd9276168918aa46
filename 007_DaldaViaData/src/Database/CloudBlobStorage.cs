/*
 * Stores and reads blobs in Azure Blob Storage as the cloud implementation of BlobStorage, with
 * the container name taken from the base class's CurrentContainer. One Create factory builds the
 * CloudBlobClient from an account key, a shared access key or a token credential. Every other
 * member reaches the service through that client. Blobs are block blobs named "category/name"
 * inside a container. The synchronous operations have Task-based versions built over the library's
 * Begin/End calls.
 */
using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.Auth;
using Microsoft.WindowsAzure.Storage.Blob;

namespace DaldaVia.Data.Database
{
    public sealed class CloudBlobStorage : BlobStorage
    {
        /// <summary>
        /// Set only by the Create factories; every operation dereferences it, so an instance must
        /// come from Create.
        /// </summary>
        private CloudBlobClient cloudBlobClient;

        /// <summary>
        /// Runs once per type: when the system policy allows only FIPS algorithms, it switches the
        /// storage library off its V1 MD5 implementation.
        /// </summary>
        static CloudBlobStorage()
        {
            if(CryptoConfig.AllowOnlyFipsAlgorithms)
            {
                CloudStorageAccount.UseV1MD5 = false;
            }
        }

        /// <summary>
        /// Private, so instances come only from the Create factories, which fill in the client
        /// afterwards.
        /// </summary>
        private CloudBlobStorage(Guid clientReplicaId)
            : base(clientReplicaId)
        {
        }

        internal CloudBlobClient CloudBlobClient
        {
            get { return this.cloudBlobClient; }
        }

        /// <summary>
        /// The access type picks how the key is read: Default pairs it with the account name as an
        /// account key over HTTPS, and SharedAccessKey treats it as a SAS token on the account's
        /// blob endpoint. For any other access type the client stays null.
        /// </summary>
        public static CloudBlobStorage Create(string azureBlobStorageAccountName, string azureAccessKey, BlobStorageAccessType accessType, Guid clientReplicaId)
        {
            var blobStorage = new CloudBlobStorage(clientReplicaId);

            switch(accessType)
            {
                case BlobStorageAccessType.Default:
                    var storageAccount = new CloudStorageAccount(new StorageCredentials(azureBlobStorageAccountName, azureAccessKey), true);
                    blobStorage.cloudBlobClient = storageAccount.CreateCloudBlobClient();
                    break;

                case BlobStorageAccessType.SharedAccessKey:
                    var cloudBlobUri = String.Format(CultureInfo.InvariantCulture, "https://{0}.blob.core.windows.net/", azureBlobStorageAccountName);
                    blobStorage.cloudBlobClient = new CloudBlobClient(new Uri(cloudBlobUri), new StorageCredentials(azureAccessKey));
                    break;
            }
            
            return blobStorage;
        }

        /// <summary>
        /// Creates a blob storage that authenticates with a bearer token of the given credential.
        /// </summary>
        public static CloudBlobStorage Create(string azureBlobStorageAccountName, Azure.Core.TokenCredential credential, Guid clientReplicaId)
        {
            // The token is fetched once, synchronously, for the storage scope and passed as a
            // plain string with no renewal callback.
            var token = credential.GetToken(new Azure.Core.TokenRequestContext(new[] { "https://storage.azure.com/.default" }), System.Threading.CancellationToken.None);
            var cloudBlobUri = String.Format(CultureInfo.InvariantCulture, "https://{0}.blob.core.windows.net/", azureBlobStorageAccountName);
            return new CloudBlobStorage(clientReplicaId) { cloudBlobClient = new CloudBlobClient(new Uri(cloudBlobUri), new StorageCredentials(new TokenCredential(token.Token))) };
        }

        public override void OpenOrCreateCurrentContainer()
        {
            // CreateContainer only creates the container when it is absent, so repeated calls are
            // harmless.
            this.CreateContainer(this.CurrentContainer);
        }

        public override void OpenCurrentContainer()
        {
            // GetContainerReference makes no request to the service, so this neither checks nor
            // creates the container, and the reference is not kept.
            this.cloudBlobClient.GetContainerReference(this.CurrentContainer);
        }

        #region BlobStorage Overrides

        protected override void CreateContainer(string containerName)
        {
            var cloudBlobContainer = this.cloudBlobClient.GetContainerReference(containerName);

            // The Exists request runs first, and CreateIfNotExists is sent only when the container
            // is absent.
            if(!this.ContainerExists(containerName))
            {
                cloudBlobContainer.CreateIfNotExists();
            }
        }

        protected override void CreateBlob(string containerName, string blobName, string categoryName, Byte[] blobContent)
        {
            var blobContainer = this.cloudBlobClient.GetContainerReference(containerName);

            // Categories act as virtual folders, e.g. category "images" and blob "a1" give
            // "images/a1" inside the container.
            var blobReference = String.Format(CultureInfo.InvariantCulture, "{0}/{1}", categoryName, blobName);

            var blob = blobContainer.GetBlockBlobReference(blobReference);

            using(var memoryStream = new MemoryStream(blobContent))
            {
                // Uploading to an existing name replaces that blob's content.
                blob.UploadFromStream(memoryStream);
            }
        }

        protected override Task CreateBlobAsync(string containerName, string blobName, string categoryName, Byte[] blobContent)
        {
            var blobContainer = this.cloudBlobClient.GetContainerReference(containerName);

            var blobReference = String.Format(CultureInfo.InvariantCulture, "{0}/{1}", categoryName, blobName);

            var blob = blobContainer.GetBlockBlobReference(blobReference);

            // Bridges the Begin/End upload to a Task; the non-generic result is modeled as Object
            // and completed with null.
            var tcs = new TaskCompletionSource<Object>();
            
            // The stream must stay open until the callback runs, so it is not wrapped in a using
            // block.
            var memoryStream = new MemoryStream(blobContent);

            blob.BeginUploadFromStream(memoryStream, ar =>
            {
                try
                {
                    blob.EndUploadFromStream(ar);
                    tcs.SetResult(null);
                }
                catch(Exception exception)
                {
                    // Failures from EndUploadFromStream fault the returned task instead of
                    // throwing on the callback thread.
                    tcs.SetException(exception);
                }
            }, null);

            return tcs.Task;
        }

        protected override void DeleteBlob(string containerName, string blobName, string categoryName)
        {
            var blobContainer = this.cloudBlobClient.GetContainerReference(containerName);

            var blobReference = String.Format(CultureInfo.InvariantCulture, "{0}/{1}", categoryName, blobName);

            var blob = blobContainer.GetBlockBlobReference(blobReference);

            // A blob that is already gone raises no error.
            blob.DeleteIfExists();
        }

        protected override Byte[] GetBlobContent(string containerName, string blobName, string categoryName)
        {
            var blobContainer = this.cloudBlobClient.GetContainerReference(containerName);

            var blobReference = String.Format(CultureInfo.InvariantCulture, "{0}/{1}", categoryName, blobName);

            var blob = blobContainer.GetBlockBlobReference(blobReference);

            Byte[] blobContent = null;

            // A missing blob yields null instead of an exception; other storage failures are thrown.
            // Callers must treat null as "no content".
            try
            {
                using(var memoryStream = new MemoryStream())
                {
                    blob.DownloadToStream(memoryStream);
                    blobContent = memoryStream.ToArray();
                }
            }
            catch(StorageException exception)
            {
                //No exception if blob doesn't exist
                if(exception.RequestInformation == null || exception.RequestInformation.HttpStatusCode != (int)HttpStatusCode.NotFound)
                {
                    throw;
                }
            }

            return blobContent;
        }

        /// <summary>
        /// Unlike the synchronous version, a missing blob does not yield null here: the NotFound
        /// StorageException faults the task.
        /// </summary>
        protected override Task<Byte[]> GetBlobContentAsync(string containerName, string blobName, string categoryName)
        {
            var blobContainer = this.cloudBlobClient.GetContainerReference(containerName);

            var blobReference = String.Format(CultureInfo.InvariantCulture, "{0}/{1}", categoryName, blobName);

            var blob = blobContainer.GetBlockBlobReference(blobReference);

            var tcs = new TaskCompletionSource<Byte[]>();

            
            var ms = new MemoryStream();
            blob.BeginDownloadToStream(ms, ar =>
            {
                try
                {
                    blob.EndDownloadToStream(ar);
                    // ToArray copies only the bytes written, so the result matches the blob's
                    // length.
                    var bytes = ms.ToArray();
                    tcs.SetResult(bytes);
                }
                catch(Exception exception)
                {
                    tcs.SetException(exception);
                }
            }, null);

            return tcs.Task;
        }

        #endregion

        #region Private Code

        /// <summary>
        /// Makes one request to the service and reports whether the container exists there.
        /// </summary>
        private bool ContainerExists(string containerName)
        {
            var containerReferene = this.cloudBlobClient.GetContainerReference(containerName);

            return containerReferene.Exists();
        }

        #endregion
    }
}
