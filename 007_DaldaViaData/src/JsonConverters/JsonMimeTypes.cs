namespace DaldaVia.Data.JsonConverters
{
    /// <summary>
    /// Mime-types recognized by WCF service.
    /// </summary>
    public static class JsonMimeTypes
    {
        /// <summary>
        /// The MIME type json
        /// </summary>
        public static readonly string MimeTypeJson = "text/json";
        /// <summary>
        /// The MIME type json compressed
        /// </summary>
        public static readonly string MimeTypeJsonCompressed = "text/json-compressed";
    }
}
