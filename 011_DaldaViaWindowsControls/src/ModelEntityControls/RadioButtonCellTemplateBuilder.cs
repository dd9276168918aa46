/*
 * Builds the XAML text for a relation cell that is edited as a RadioButtonList. Display shows the
 * content in a TextBlock, while editing binds the selected entity two-way. Options come from a
 * named list when the cell or the target entity gives one, and otherwise from the target entity in
 * the cell's sort direction. A condition starting with = supplies the list's Dependencies.
 */
using System;
using System.Text;

using DaldaVia.Data.DataModel.View;
using System.Collections.Generic;
using System.Linq;
using DaldaVia.Data.DataModel;

namespace DaldaVia.Windows.Controls.ModelEntityControls {
	internal class RadioButtonCellTemplateBuilder : CellTemplateBuilder {
		private RadioButtonCell relationCell;

		public RadioButtonCellTemplateBuilder(RadioButtonCell relationCell) {
			this.relationCell = relationCell;
			// Relation cells stretch across the cell and start with AutoLoadValues off, which the
			// edit template writes as AutoLoad="False".
			HorizontalAlignment = "Stretch";
			AutoLoadValues = false;
		}

		protected override string GetTemplateContent() {
			var stringBuilder = new StringBuilder();
			
			stringBuilder.Append("<TextBlock");
			stringBuilder.Append(this.BuildDefaultProperties(false));
			stringBuilder.Append(base.BuildControlProperty("Text", this.relationCell.Content));
			stringBuilder.Append(" />");

			return stringBuilder.ToString();
		}

		protected override string GetEditTemplateContent() {
            var stringBuilder = new StringBuilder();

            stringBuilder.Append("<controls:RadioButtonList");
            if (!this.AutoLoadValues) {
				stringBuilder.Append(" AutoLoad=\"False\"");
            }

            stringBuilder.Append(this.BuildDefaultProperties(false));

            if (!string.IsNullOrEmpty(this.relationCell.Condition)) {
                stringBuilder.Append(this.BuildControlProperty("Condition", this.relationCell.Condition));

                // Only a condition beginning with = is read as an expression, and the = is
                // stripped before parsing. Me is removed, so for members Me and Country only
                // Country's unprefixed name is listed. If only Me is found, no Dependencies
                // attribute is written.
                if (this.relationCell.Condition.StartsWith("=")) {
                    var participatingMembers = ExpressionCompiler.GetParticipatingMembers(this.relationCell.Condition.Substring(1));
                    if (participatingMembers.Contains("Me")) {
                        participatingMembers.Remove("Me");
                    }
                    if (participatingMembers.Any()) {
                        stringBuilder.Append(
                            this.BuildControlProperty(
                                "Dependencies",
                                string.Join(",", participatingMembers.Select(member => member.GetUnprefixedName()).ToArray())));
                    }
                }
            }

            var bindingPath = GetBindingPath(this.relationCell.Content);
            // The doubled braces emit literal braces. For example, binding path Customer on target
            // Customer gives {Binding Path=Customer.CustomerUuid, Mode=OneWay}.
            stringBuilder.Append(this.BuildControlProperty("Tag", string.Format("{{Binding Path={0}.{1}Uuid, Mode=OneWay}}", bindingPath, this.relationCell.Relation.Target.Name)));

            string listName = null;
            // The list source is chosen in this order: the cell's List, then the target's
            // DefaultRelationListName, and only then the target entity name with sort direction.
            // In that last case listName stays null, which the display-member step below relies
            // on.
            if (!string.IsNullOrEmpty(this.relationCell.List)) {
                listName = this.relationCell.List;
                stringBuilder.Append(BuildControlProperty("ListName", listName));
            }
            else if (!string.IsNullOrEmpty(this.relationCell.Relation.Target.DefaultRelationListName)) {
                listName = this.relationCell.Relation.Target.DefaultRelationListName;
                stringBuilder.Append(BuildControlProperty("ListName", listName));
            }
            else {
                stringBuilder.Append(this.BuildControlProperty("SortDescending", (this.relationCell.SortDirection == SortDirection.Descending).ToString()));
                stringBuilder.Append(this.BuildControlProperty("ModelEntityName", this.relationCell.Relation.Target.Name));
            }
            stringBuilder.Append(this.BuildControlProperty("SelectedEntityObject", string.Format("{{Binding Path={0}, Mode=TwoWay, ValidatesOnDataErrors=True, ValidatesOnExceptions=True, NotifyOnValidationError=True}}", bindingPath)));
            stringBuilder.Append(this.BuildControlProperty("DataContextConnection", "{Binding RelativeSource={RelativeSource TemplatedParent}, Converter={StaticResource ApplicationPartDataContextConverter}}"));
            stringBuilder.Append(this.BuildControlProperty("SelectedItem", string.Format("{{Binding Path={0}, Mode=TwoWay, ValidatesOnDataErrors=True, ValidatesOnExceptions=True, NotifyOnValidationError=True}}", bindingPath)));

            // SelectFirst binds to IsNew only when SelectFirstIfNew is true; null and false both
            // write nothing.
            if (this.relationCell.SelectFirstIfNew.HasValue) {
                if (this.relationCell.SelectFirstIfNew.Value) {
                    stringBuilder.Append(this.BuildControlProperty("SelectFirst", "{Binding Path=EntityObject.IsNew}"));
                }
            }
            // if DisplayProperty is set then use that
            if (!string.IsNullOrEmpty(this.relationCell.DisplayProperty)) {
                stringBuilder.Append(this.BuildControlProperty("DisplayMemberPath", this.relationCell.DisplayProperty));
            }
            else {
                // With a named list and no DisplayProperty, no DisplayMemberPath is written.
                if (string.IsNullOrEmpty(listName)) {
                    // otherwise determine the best display property for the target model entity 
                    var displayProperty = this.relationCell.Relation.Target.DefaultDisplayPropertyName;
                    // The empty test comes first, so the Properties lookup is skipped when there
                    // is no default name. A binary default falls back to the target name plus
                    // Uuid.
                    if (string.IsNullOrEmpty(displayProperty) || this.relationCell.Relation.Target.Properties[this.relationCell.Relation.Target.DefaultDisplayPropertyName] is BinaryProperty) {
                        displayProperty = this.relationCell.Relation.Target.Name + "Uuid";
                    }

                    stringBuilder.Append(this.BuildControlProperty("DisplayMemberPath", displayProperty));
                }
            }

            stringBuilder.Append(">");
            stringBuilder.Append("</controls:RadioButtonList>");

            return stringBuilder.ToString();
		}
	}
}
