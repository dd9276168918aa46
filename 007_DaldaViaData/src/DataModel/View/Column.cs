using System.Runtime.Serialization;

namespace DaldaVia.Data.DataModel.View
{
    /// <summary>
    /// A plain list column.
    /// </summary>
    [DataContract]
    public class Column : ColumnBase
    {
    }
}
