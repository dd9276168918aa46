/*
 * One matrix row: the relation it stands for and one cell per relation.
 */
namespace DaldaVia.Data.DataModel
{
using System.Collections.Generic;

public sealed class HierarchyRelationMatrixRow
{
    public Relation RowRelationIndex { get; set; }
    public IEnumerable<HierarchyRelationMatrixCell> Cells { get; set; }


    public HierarchyRelationMatrixRow()
	{
	}
}
}
