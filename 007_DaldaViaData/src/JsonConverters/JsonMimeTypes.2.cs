/*
 * Two shared media-type strings, one for JSON and one for compressed JSON.
 */
namespace DaldaVia.Data.JsonConverters
{
    public static class JsonMimeTypes
    {
        public static readonly string MimeTypeJson = "text/json";
        public static readonly string MimeTypeJsonCompressed = "text/json-compressed";
    }
}
