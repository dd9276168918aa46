using System.ComponentModel;
using System.Runtime.Serialization;

namespace DaldaVia.Data.DataModel.View
{
    /// <summary>
    /// A field showing a Guid.
    /// </summary>
    [DataContract]
    public class GuidCell : BoundCell
    {
        public GuidCell() => DataType = typeof(System.Guid);

    }
}
