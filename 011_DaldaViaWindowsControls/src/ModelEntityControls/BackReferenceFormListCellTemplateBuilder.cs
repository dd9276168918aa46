/*
 * Builds the markup for a cell that embeds, inside a border, a form-style list of the records
 * linked to the current entity through a named back reference, with the footer hidden. The list's
 * entity is always the Parent of the relation that the model entity finds for that back reference.
 * Form, sort order, condition and insert position are passed as text only when the cell sets them,
 * so otherwise the list keeps its own defaults. Display and edit views are the same.
 */
using System.Text;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.DataModel.View;

namespace DaldaVia.Windows.Controls.ModelEntityControls
{
    internal class BackReferenceFormListCellTemplateBuilder : CellTemplateBuilder
    {
        private readonly BackReferenceFormListCell backReferenceFormListCell;
        private ModelEntityBase modelEntity;

        public BackReferenceFormListCellTemplateBuilder(BackReferenceFormListCell backReferenceFormListCell, ModelEntityBase modelEntity)
        {
            this.backReferenceFormListCell = backReferenceFormListCell;
            this.modelEntity = modelEntity;
            HorizontalAlignment = "Center";
        }

        protected override string GetTemplateContent()
        {
            var builder = new StringBuilder();
            builder.Append("<Border><controls:NamedFormList Tag=\"" + backReferenceFormListCell.BackReference + "\" ShowFooter=\"False\" ");

            builder.Append(BuildDefaultProperties());
            builder.Append(BuildControlProperty("DataContextConnection", "{Binding RelativeSource={RelativeSource TemplatedParent}, Converter={StaticResource ApplicationPartDataContextConverter}}"));

            // There is no list-name alternative here, so the lookup always runs, and Parent is
            // read from its result without a check; the back reference has to resolve on the model
            // entity.
            var backreference = modelEntity.FindRelationByBackReference(backReferenceFormListCell.BackReference);
            builder.Append(BuildControlProperty("ModelEntityName", backreference.Parent.Name));

            // Each optional setting is written only when non-empty, so an empty string is treated
            // the same as an unset one.
            if (!string.IsNullOrEmpty(backReferenceFormListCell.Form))
            {
                builder.Append(BuildControlProperty("FormName", backReferenceFormListCell.Form));
            }
            if (!string.IsNullOrEmpty(backReferenceFormListCell.SortOrder))
            {
                builder.Append(BuildControlProperty("SortOrder", backReferenceFormListCell.SortOrder));
            }
            if (!string.IsNullOrEmpty(backReferenceFormListCell.Condition))
            {
                builder.Append(BuildControlProperty("Condition", backReferenceFormListCell.Condition));
            }
            // InsertNewItemAtTop stays text and is passed through unchanged; it is not parsed as a
            // boolean here.
            if (!string.IsNullOrEmpty(backReferenceFormListCell.InsertNewItemAtTop))
            {
                builder.Append(BuildControlProperty("InsertNewItemAtTop", backReferenceFormListCell.InsertNewItemAtTop));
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
