/*
 * Builds a square matrix over a sequence of relations. The cell in row i and column j always holds
 * column relation j. It holds a value only when i <= j, so cells below the diagonal are null.
 * Example: with three relations, row 1 has values in columns 1 and 2, and column 0 is null.
 */
namespace DaldaVia.Data.DataModel
{
using System;
using System.Collections.Generic;
using System.Linq;

public sealed class HierarchyRelationMatrixTemplate
{
    public IEnumerable<HierarchyRelationMatrixRow> Rows { get; private set; }

    public HierarchyRelationMatrixTemplate(IEnumerable<Relation> relations)
    {
        List<HierarchyRelationMatrixRow> rowsList = new List<HierarchyRelationMatrixRow>();

        int i = 0;
        foreach (Relation rowRelation in relations)
        {
            var cells = new List<HierarchyRelationMatrixCell>();

            // The sequence is re-enumerated by Count and Skip for every cell, so it must yield the
            // same order on each pass.
            for (int j = 0; j < relations.Count(); j++)
            {
                var cell = new HierarchyRelationMatrixCell() { ColumnRelationIndex = relations.Skip(j).First(), CellRelationValue = i <= j ? relations.Skip(j).First() : null, IsOnDiagonal = i == j };
                cells.Add(cell);
            }

            rowsList.Add(new HierarchyRelationMatrixRow() { RowRelationIndex = rowRelation, Cells = cells });

            i++;
        }

        Rows = rowsList;
    }
}
}
