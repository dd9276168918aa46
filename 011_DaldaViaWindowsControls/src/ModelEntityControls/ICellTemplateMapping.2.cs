using System;
using DaldaVia.Data;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.DataModel.View;

namespace DaldaVia.Windows.Controls.ModelEntityControls
{
    /// <summary>
    /// Object to create cell template builder
    /// </summary>
    public interface ICellTemplateMapping
    {
        /// <summary>
        /// Create cell template builder
        /// </summary>
        CellTemplateBuilder CreateCellTemplateBuilder(Cell cell, ModelEntityBase modelEntity, ModelProperty modelProperty, RelationBase relation, IDataContext dataContext);
    }
}
