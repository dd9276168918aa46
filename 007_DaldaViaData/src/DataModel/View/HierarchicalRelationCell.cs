/*
 * A bound cell that presents a hierarchical relation as string data and keeps the relation
 * internally.
 */
namespace DaldaVia.Data.DataModel.View
{
using System.Runtime.Serialization;

[DataContract]
public class HierarchicalRelationCell : BoundCell
{
    public HierarchicalRelationCell()
    {
        DataType = typeof(string);
    }

    internal HierarchicalRelation HierarchicalRelation { get; set; }
}
}
