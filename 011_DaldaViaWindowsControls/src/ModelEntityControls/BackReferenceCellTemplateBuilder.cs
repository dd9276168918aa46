/*
 * Builds the markup for a cell that shows, inside a border, a list of the records that point back
 * to the current entity through a named back reference. The back reference name goes into the
 * list's Tag, and the list takes its data context from the templated parent through a converter.
 * The list is chosen either by a list name set on the cell or by the entity on the other side of
 * the relation that the model entity finds for the back reference. Display and edit views are the
 * same.
 */
using System.Text;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.DataModel.View;

namespace DaldaVia.Windows.Controls.ModelEntityControls
{
    internal class BackReferenceCellTemplateBuilder : CellTemplateBuilder
    {
        private readonly BackReferenceCell backReferenceCell;
        private ModelEntityBase modelEntity;

        public BackReferenceCellTemplateBuilder(BackReferenceCell backReferenceCell, ModelEntityBase modelEntity)
        {
            this.backReferenceCell = backReferenceCell;
            this.modelEntity = modelEntity;
            // Sets the base builder's alignment to centered for this cell kind before any template
            // is built.
            HorizontalAlignment = "Center";
        }

        protected override string GetTemplateContent()
        {
            var builder = new StringBuilder();
            builder.Append("<Border><controls:NamedList ShowFilter=\"False\" DoNotLoadReportViews=\"True\" Tag=\"" + backReferenceCell.BackReference + "\" ");
            
            builder.Append(BuildDefaultProperties());
            builder.Append(BuildControlProperty("ShowGroupPanel", backReferenceCell.ShowGroupPanel));
            builder.Append(BuildControlProperty("ShowViewActions", backReferenceCell.ShowViewActions));
            builder.Append(BuildControlProperty("ShowToolbar", backReferenceCell.ShowToolbar));
            builder.Append(BuildControlProperty("DataContextConnection", "{Binding RelativeSource={RelativeSource TemplatedParent}, Converter={StaticResource ApplicationPartDataContextConverter}}"));

            // Without a MaxHeight on the cell, the list is capped at 250; a given value is passed
            // through as text unchanged.
            if (string.IsNullOrEmpty(backReferenceCell.MaxHeight))
            {
                builder.Append(BuildControlProperty("MaxHeight", "250"));
            }
            else
            {
                builder.Append(BuildControlProperty("MaxHeight", backReferenceCell.MaxHeight));
            }

            // The relation found for the back reference supplies, through its Parent, the entity
            // whose records the list shows when the cell names no list.
            var backreference = modelEntity.FindRelationByBackReference(backReferenceCell.BackReference);
            // A named list takes precedence, so exactly one of ListName and ModelEntityName is
            // written.
            if (string.IsNullOrEmpty(backReferenceCell.List))
            {
                builder.Append(BuildControlProperty("ModelEntityName", backreference.Parent.Name));
            }
            else
            {
                builder.Append(BuildControlProperty("ListName", backReferenceCell.List));
            }

            builder.Append("/></Border>");

            return builder.ToString();
        }

        protected override string GetEditTemplateContent()
        {
            return GetTemplateContent();
        }
    }
}
