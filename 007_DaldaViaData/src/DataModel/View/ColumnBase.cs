using System.Runtime.Serialization;

namespace DaldaVia.Data.DataModel.View
{
    /// <summary>
    /// Base of the list columns that are not bound to a member.
    /// </summary>
    [DataContract]
    public class ColumnBase : Cell
    {
    }
}
