using System.Runtime.Serialization;

namespace DaldaVia.Data.DataModel.View
{
    /// <summary>
    /// A bound field of a form section.
    /// </summary>
    [DataContract]
    public class Field : BoundCell
    {
    }
}
