/*
 * Contract that chooses how a grid cell is built, returning a CellTemplateBuilder from the cell,
 * entity, property, relation and data context.
 */
using System.Windows;
using System.Windows.Controls;
using DaldaVia.Data;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.DataModel.View;

namespace DaldaVia.Windows.Controls.ModelEntityControls
{
	public interface ICellTemplateMapping
	{
		CellTemplateBuilder CreateCellTemplateBuilder(Cell cell, ModelEntityBase modelEntity, ModelProperty modelProperty, RelationBase relation, IDataContext dataContext);
	}
}
