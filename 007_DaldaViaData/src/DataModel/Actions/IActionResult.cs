namespace DaldaVia.Data.DataModel.Actions
{
    /// <summary>
    /// A result an action hands back besides its output, e.g. a file to download.
    /// </summary>
    public interface IActionResult
    {
    }
}
