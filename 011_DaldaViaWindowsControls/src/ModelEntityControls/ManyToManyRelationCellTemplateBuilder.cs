/*
 * Builds the XAML text of a table cell template that shows a many-to-many relation as a
 * MultiSelectLookupComboBox, copying the cell's settings into control attributes. When the cell
 * names no list or display property, it follows the back reference to its parent entity and then
 * the named relation to its target entity, and uses that target's defaults. The edit template
 * reuses the same markup, so viewing and editing show one control.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Antlr.Runtime.Misc;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.DataModel.View;

namespace DaldaVia.Windows.Controls.ModelEntityControls
{
    class ManyToManyRelationCellTemplateBuilder : CellTemplateBuilder
    {
        /// <summary>
        /// Cell description whose settings become the combo box attributes; it is also the source
        /// of the back reference and relation names used to find the target entity.
        /// </summary>
        ManyToManyRelationCell manyToManyRelationCell;

        private ModelEntityBase modelEntity;

        /// <summary>
        /// Turns AutoLoadValues off and stretches the control horizontally; the model entity is
        /// stored in the ModelEntity property so GetTemplateContent can resolve relation defaults
        /// from it.
        /// </summary>
        public ManyToManyRelationCellTemplateBuilder(ManyToManyRelationCell relationManyToManyCell, ModelEntityBase modelEntity)
        {
            this.manyToManyRelationCell = relationManyToManyCell;
            this.HorizontalAlignment = "Stretch";
            this.AutoLoadValues = false;
            this.ModelEntity = modelEntity;
        }

        protected override string GetTemplateContent()
        {
            StringBuilder sb = new StringBuilder();

            sb.Append("<controls:MultiSelectLookupComboBox");

            sb.Append(this.BuildControlProperty("BackReference", manyToManyRelationCell.BackReference));
            sb.Append(this.BuildControlProperty("Relation", manyToManyRelationCell.Relation));

            string listName = null;

            // An explicit list name wins; otherwise it is derived from the relation. For example,
            // with BackReference "B" and Relation "R", the relation found by "B" gives its parent
            // entity, whose relation "R" points to a target entity, and that target's
            // DefaultRelationListName becomes ListName. With neither set, no ListName attribute is
            // written.
            if (!string.IsNullOrEmpty(manyToManyRelationCell.List))
            {
                listName = manyToManyRelationCell.List;
                sb.Append(this.BuildControlProperty("ListName", listName));
            }
            else if (!string.IsNullOrEmpty(manyToManyRelationCell.Relation))
            {
                listName = ((ModelEntity)this.ModelEntity.FindRelationByBackReference(manyToManyRelationCell.BackReference).Parent).Relations[manyToManyRelationCell.Relation].Target.DefaultRelationListName;
                sb.Append(this.BuildControlProperty("ListName", listName));
            }

            sb.Append(this.BuildControlProperty("Condition", manyToManyRelationCell.Condition));
            sb.Append(this.BuildControlProperty("SelectedItemsDisplayExpression", manyToManyRelationCell.SelectedItemsDisplayExpression));
            // These two values are binding markup passed as text, so they are resolved only when
            // the template is instantiated: the connection comes from the templated parent through
            // the converter resource, and the row's EntityObject becomes the back-reference item.
            sb.Append(this.BuildControlProperty("DataContextConnection", "{Binding RelativeSource={RelativeSource TemplatedParent}, Converter={StaticResource ApplicationPartDataContextConverter}}"));
            sb.Append(this.BuildControlProperty("BackReferenceItem", "{Binding Path=EntityObject}"));

            sb.Append(this.BuildControlProperty("AssignmentCondition", manyToManyRelationCell.AssignmentCondition));

            sb.Append(this.BuildControlProperty("GroupBy", manyToManyRelationCell.GroupBy));
            sb.Append(this.BuildControlProperty("AssignmentGroupByExpression", manyToManyRelationCell.AssignmentGroupByExpression));
            sb.Append(this.BuildControlProperty("EmptyGroupHeader", manyToManyRelationCell.EmptyGroupHeader));

            // The display path falls back only when no list is named: the target entity's
            // DefaultDisplayPropertyName, or, if that is empty, the entity name plus "Uuid", so an
            // entity named Order shows OrderUuid. A named list without a display property writes
            // no DisplayMemberPath.
            if (!string.IsNullOrEmpty(manyToManyRelationCell.DisplayProperty))
            {
                sb.Append(this.BuildControlProperty("DisplayMemberPath", manyToManyRelationCell.DisplayProperty));
            }
            else if (string.IsNullOrEmpty(manyToManyRelationCell.List))
            {
                ModelEntityBase entity = (ModelEntity)this.ModelEntity.FindRelationByBackReference(manyToManyRelationCell.BackReference).Parent;
                entity = entity.Relations[manyToManyRelationCell.Relation].Target;

                string displayMemberPath = entity.DefaultDisplayPropertyName;

                if (string.IsNullOrEmpty(displayMemberPath))
                {
                    displayMemberPath = entity.Name + "Uuid";
                }

                sb.Append(this.BuildControlProperty("DisplayMemberPath", displayMemberPath));
            }

            sb.Append(">");
            sb.Append("</controls:MultiSelectLookupComboBox>");

            return sb.ToString();
        }

        /// <summary>
        /// Editing uses exactly the same control and settings as display.
        /// </summary>
        protected override string GetEditTemplateContent()
        {
            return this.GetTemplateContent();
        }
    }
}
