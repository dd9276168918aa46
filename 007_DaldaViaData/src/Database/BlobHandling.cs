namespace DaldaVia.Data.Database
{
    /// <summary>
    /// How a select treats binary properties stored in the blob storage.
    /// </summary>
    public enum BlobHandling
    {
        /// <summary>The blob content is read from the blob storage.</summary>
        ReadBlobs,

        /// <summary>The member holds the blob id instead of its content.</summary>
        DoNotReadBlobs,

        /// <summary>The blob is not kept.</summary>
        Discard,

        /// <summary>The blob is left as it is.</summary>
        Ignore
    }
}
