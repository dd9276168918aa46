/*
 * A Field subclass that adds no members and is marked as a data contract.
 */
using System.Runtime.Serialization;

namespace DaldaVia.Data.DataModel.View
{
    [DataContract]
    public class RelationField : Field
    {
    }
}
