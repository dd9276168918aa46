/*
 * Holds the built-in choice of template builder for each cell type, used by the creation logic
 * when no exported mapping returns a builder. It tests the cell against known cell types in a
 * fixed order and constructs the matching builder. Back-reference and many-to-many builders also
 * receive the entity, and relation-based builders get the resolved relation stored on their cell
 * first.
 */
using DaldaVia.Data;
using DaldaVia.Data.DataModel.View;
using DaldaVia.Windows.Controls.ModelEntityControls.ResultViews;

namespace DaldaVia.Windows.Controls.ModelEntityControls
{
    public class CellTemplateMapping : ICellTemplateMapping
    {
        #region ICellTemplateMapping

        /// <summary>
        /// The first successful type test wins. A cell type that derives from another listed type
        /// is therefore only mapped to its own builder when it is tested earlier in the chain.
        /// modelProperty and dataContext are not used here.
        /// </summary>
        public CellTemplateBuilder CreateCellTemplateBuilder(Cell cell, DaldaVia.Data.DataModel.ModelEntityBase modelEntity, DaldaVia.Data.DataModel.ModelProperty modelProperty, DaldaVia.Data.DataModel.RelationBase relation, IDataContext dataContext)
        {
            CellTemplateBuilder cellTemplateBuilder = null;

            // Back-reference, back-reference form list and many-to-many builders are the only ones
            // given modelEntity, which they need to resolve the relation from the owning entity.
            if (cell is BackReferenceCell)
            {
                cellTemplateBuilder = new BackReferenceCellTemplateBuilder((BackReferenceCell)cell, modelEntity);
            }
            else if (cell is BackReferenceFormListCell)
            {
                cellTemplateBuilder = new BackReferenceFormListCellTemplateBuilder((BackReferenceFormListCell)cell, modelEntity);
            }
            else if (cell is MultiLanguageTextCell)
            {
                cellTemplateBuilder = new MultiLanguageTextPropertyCellTemplateBuilder((MultiLanguageTextCell)cell);
            }
            else if (cell is TextCell)
            {
                cellTemplateBuilder = new TextPropertyCellTemplateBuilder((TextCell)cell);
            }
            else if (cell is UrlCell)
            {
                cellTemplateBuilder = new UrlPropertyCellTemplateBuilder((UrlCell)cell);
            }
            else if (cell is RefreshModelCell)
            {
                cellTemplateBuilder = new RefreshModelCellTemplateBuilder((RefreshModelCell)cell);
            } 
            else if (cell is NumericCell)
            {
                cellTemplateBuilder = new NumericPropertyCellTemplateBuilder((NumericCell)cell);
            }
            else if (cell is DateTimeCell)
            {
                cellTemplateBuilder = new DateTimePropertyCellTemplateBuilder((DateTimeCell)cell);
            }
            else if (cell is DateCell)
            {
                cellTemplateBuilder = new DatePropertyCellTemplateBuilder((DateCell)cell);
            }
            else if (cell is DurationCell)
            {
                cellTemplateBuilder = new DurationPropertyCellTemplateBuilder((DurationCell)cell);
            }
            else if (cell is BooleanRadioButtonCell)
            {
                cellTemplateBuilder = new BooleanRadioButtonPropertyCellTemplateBuilder((BooleanRadioButtonCell)cell);
            }
            else if (cell is BooleanCell)
            {
                cellTemplateBuilder = new BooleanPropertyCellTemplateBuilder((BooleanCell)cell);
            }
            else if (cell is GuidCell)
            {
                cellTemplateBuilder = new GuidPropertyCellTemplateBuilder((GuidCell)cell);
            }
            else if (cell is RelationCell)
            {
                ((RelationCell)cell).Relation = relation;
                // The resolved relation is stored on the cell before the builder is created.
                // Radio-button and tree-view relation cells do the same, so these builders read it
                // from the cell, not from a parameter.
                cellTemplateBuilder = new RelationCellTemplateBuilder((RelationCell)cell);
            }
            else if (cell is ManyToManyRelationCell)
            {
                cellTemplateBuilder = new ManyToManyRelationCellTemplateBuilder((ManyToManyRelationCell)cell, modelEntity);
            }
            else if (cell is RadioButtonCell)
            {
                ((RadioButtonCell)cell).Relation = relation;
                cellTemplateBuilder = new RadioButtonCellTemplateBuilder((RadioButtonCell)cell);
            }
            else if (cell is TreeViewRelationCell)
            {
                ((TreeViewRelationCell)cell).Relation = relation;
                cellTemplateBuilder = new TreeViewRelationCellTemplateBuilder((TreeViewRelationCell)cell);
            }
            else if (cell is FileCell)
            {
                cellTemplateBuilder = new FilePropertyCellTemplateBuilder((FileCell)cell);
            }
            else if (cell is ImageCell)
            {
                cellTemplateBuilder = new ImageCellTemplateBuilder((ImageCell)cell);
            }
            else if (cell is BinaryCell)
            {
                cellTemplateBuilder = new BinaryPropertyCellTemplateBuilder((BinaryCell)cell);
            }
            else if (cell is ActionCell)
            {
                cellTemplateBuilder = new ActionCellTemplateBuilder((ActionCell)cell);
            }
            else if (cell is DataBarCell)
            {
                cellTemplateBuilder = new DataBarCellTemplateBuilder((DataBarCell)cell);
            }
            else if (cell is BulletGraphCell)
            {
                cellTemplateBuilder = new BulletGraphCellTemplateBuilder((BulletGraphCell)cell);
            }

            // Cells of an unlisted type yield null.
            return cellTemplateBuilder;
        }

        #endregion
    }
}
