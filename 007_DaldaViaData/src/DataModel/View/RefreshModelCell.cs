using System.Runtime.Serialization;

namespace DaldaVia.Data.DataModel.View
{
    /// <summary>
    /// A field that refreshes the model of the data context when used.
    /// </summary>
    [DataContract]
    public class RefreshModelCell : BoundCell
    {
    }
}
