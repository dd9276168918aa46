/*
 * Disables blob storage. Container operations do nothing. Every blob create, read or delete goes
 * to FailOperation, which logs the call with its stack trace and throws NotSupportedException. The
 * one exception is a call whose category equals IgnoreCategoryName: it is logged at debug level
 * and the operation returns normally, with an empty byte array for reads.
 */
using System;
using System.Diagnostics;
using DaldaVia.Common;
#pragma warning disable S2696 // Instance members should not write to "static" fields
namespace DaldaVia.Data.Database
{
	// Dirty implementation which is currently required 
	// since merging scripts accesses the category content. 
	// ReSharper disable once InconsistentNaming
	internal sealed class NoneBlobStorage: BlobStorage
	{
		/// <summary>
		/// The only category name whose blob operations are tolerated instead of rejected;
		/// FailOperation compares it with ordinal string equality.
		/// </summary>
		private static readonly string IgnoreCategoryName = "dbf541bb-3403-44de-aa04-9b0735c2e5f3";

		/// <summary>
		/// Initializes a new instance of the <see cref="NoneBlobStorage"/> class.
		/// </summary>
		public NoneBlobStorage()
			: base(Guid.Empty)
		{
		}

		/// <summary>
		/// Open or create the container.
		/// </summary>
		public override void OpenOrCreateCurrentContainer()
		{
			// no operation
		}

		/// <summary>
		/// Open the container.
		/// </summary>
		public override void OpenCurrentContainer()
		{
			// no operation
		}

		/// <inheritdoc />
		protected override void CreateContainer(string containerName)
		{
			// no operation
		}

		/// <inheritdoc />
		protected override void CreateBlob(string containerName, string blobName, string categoryName, byte[] blobContent)
		{
			FailOperation(containerName, blobName, categoryName);
		}

		/// <inheritdoc />
		protected override System.Threading.Tasks.Task CreateBlobAsync(string containerName, string blobName, string categoryName, byte[] blobContent)
		{
			FailOperation(containerName, blobName, categoryName);
			// Reached only for the ignored category, since FailOperation throws for every other
			// one.
			return System.Threading.Tasks.Task.FromResult(0);
		}

		/// <inheritdoc />
		protected override void DeleteBlob(string containerName, string blobName, string categoryName)
		{
			FailOperation(containerName, blobName, categoryName);
		}

		/// <inheritdoc />
		protected override byte[] GetBlobContent(string containerName, string blobName, string categoryName)
		{
			FailOperation(containerName, blobName, categoryName);
			// Readers in the ignored category get an empty array instead of content.
			return new byte[0];
		}

		protected override System.Threading.Tasks.Task<byte[]> GetBlobContentAsync(string containerName, string blobName, string categoryName)
		{
			FailOperation(containerName, blobName, categoryName);
			return System.Threading.Tasks.Task.FromResult(new byte[0]);
		}

		private static void FailOperation(string containerName, string blobName, string categoryName)
		{
			// True for every category other than IgnoreCategoryName, including a null category; it
			// selects both the Error log level and the throw below.
			bool ignoreOnReadOnly = !IgnoreCategoryName.Equals(categoryName);

			// The stack trace fills placeholder {0} and is written last, after the container, blob
			// and category names.
			Logger.Write(
				(ignoreOnReadOnly) ? LogLevel.Error : LogLevel.Debug,
				"Blob storage has been configured as None/not available.\r\n{1}\t{2}\t{3}\r\n{0}",
				new System.Diagnostics.StackTrace(true).ToString(),
				containerName,
				blobName,
				categoryName);

			if (ignoreOnReadOnly)
			{
				throw new NotSupportedException("Blob storage has been configured as None/not available.");
			}
		}
	}
}
