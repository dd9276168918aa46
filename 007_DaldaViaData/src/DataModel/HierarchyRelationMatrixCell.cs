/*
 * One matrix cell: its column relation, its value unless below the diagonal, and diagonal flag.
 */
namespace DaldaVia.Data.DataModel
{
public class HierarchyRelationMatrixCell
{
    public Relation ColumnRelationIndex { get; set; }
    public Relation CellRelationValue { get; set; }

    public bool IsOnDiagonal { get; set; }

    public HierarchyRelationMatrixCell()
	{
	}
}
}
