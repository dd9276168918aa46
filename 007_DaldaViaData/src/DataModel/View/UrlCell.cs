using System.Runtime.Serialization;

namespace DaldaVia.Data.DataModel.View
{
    /// <summary>
    /// A text field holding a link.
    /// </summary>
    [DataContract]
    public class UrlCell : TextCell
    {
    }
}
