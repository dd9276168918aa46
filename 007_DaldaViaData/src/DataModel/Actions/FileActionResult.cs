/*
 * A plain action result that holds a file's bytes, its content type, its download name and an
 * Inline flag.
 */
namespace DaldaVia.Data.DataModel.Actions
{
    public class FileActionResult : IActionResult
    {
        public string ContentType { get; set; }
        public bool Inline { get; set; }
        public string FileDownloadName { get; set; }
        public byte[] FileContents { get; set; }
    }
}
