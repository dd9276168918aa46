/*
 * Builds the XAML text for a relation cell that is edited through a TreeViewComboBox, which also
 * receives the cell's ParentRelation and IconProperty. Display shows the content in a TextBlock.
 * Editing binds the selected entity two-way, takes options from a named list or from the target
 * entity sorted by the cell's direction, and derives Dependencies from a condition starting with
 * =.
 */
using System;
using System.Text;

using DaldaVia.Data.DataModel;
using DaldaVia.Data.DataModel.View;
using System.Linq;

namespace DaldaVia.Windows.Controls.ModelEntityControls {
	internal class TreeViewRelationCellTemplateBuilder : CellTemplateBuilder {
		private TreeViewRelationCell relationCell;

		public TreeViewRelationCellTemplateBuilder(TreeViewRelationCell relationCell) {
			this.relationCell = relationCell;
			// AutoLoadValues starts off, so the edit template writes AutoLoad="False" unless the
			// value changes before the template is built.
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

			stringBuilder.Append("<controls:TreeViewComboBox");
			if (!this.AutoLoadValues) {
				stringBuilder.Append(" AutoLoad=\"False\"");
			}

			stringBuilder.Append(this.BuildDefaultProperties(false));

			if (!string.IsNullOrEmpty(this.relationCell.Condition)) {
				stringBuilder.Append(this.BuildControlProperty("Condition", this.relationCell.Condition));

				// The leading = marks an expression and is stripped before GetParticipatingMembers
				// reads it. Me is dropped, so a condition that reads only Me adds no Dependencies.
				if (this.relationCell.Condition.StartsWith("=")) {
					var participatingMembers = ExpressionCompiler.GetParticipatingMembers(this.relationCell.Condition.Substring(1));
					if (participatingMembers.Contains("Me")) {
						participatingMembers.Remove("Me");
                    }
					// The Any check is required because Aggregate without a seed throws on an
					// empty sequence. Two remaining members with unprefixed names A and B give
					// A,B.
					if (participatingMembers.Any()) {
						// Each member is unprefixed with GetUnprefixedName, and Aggregate joins
						// the resulting names with commas.
						stringBuilder.Append(
							this.BuildControlProperty(
								"Dependencies",
								participatingMembers.Select(member => member.GetUnprefixedName()).Aggregate((member, next) => member + "," + next)));
					}
				}
			}

			var bindingPath = GetBindingPath(this.relationCell.Content);

			// The Tag carries the related entity's Uuid one way. For binding path Order and target
			// Customer it reads {Binding Path=Order.CustomerUuid, Mode=OneWay}.
			stringBuilder.Append(this.BuildControlProperty("Tag", string.Format("{{Binding Path={0}.{1}Uuid, Mode=OneWay}}", bindingPath, this.relationCell.Relation.Target.Name)));

			string listName = null;
			// listName is set only from the cell's List or the target's DefaultRelationListName.
			// When both are empty it stays null, and the target entity name with sort direction is
			// used instead.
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

			// ParentRelation and IconProperty are passed without the empty checks used for the
			// other optional cell values.
			stringBuilder.Append(this.BuildControlProperty("ParentRelation", this.relationCell.ParentRelation));
			stringBuilder.Append(this.BuildControlProperty("IconProperty", this.relationCell.IconProperty));

			stringBuilder.Append(this.BuildControlProperty("SelectedEntityObject", string.Format("{{Binding Path={0}, Mode=TwoWay, ValidatesOnDataErrors=True, ValidatesOnExceptions=True, NotifyOnValidationError=True}}", bindingPath)));
			stringBuilder.Append(this.BuildControlProperty("DataContextConnection", "{Binding RelativeSource={RelativeSource TemplatedParent}, Converter={StaticResource ApplicationPartDataContextConverter}}"));
			stringBuilder.Append(this.BuildControlProperty("SelectedItem", string.Format("{{Binding Path={0}, Mode=TwoWay, ValidatesOnDataErrors=True, ValidatesOnExceptions=True, NotifyOnValidationError=True}}", bindingPath)));

			// SelectFirst binds to EntityObject.IsNew only when SelectFirstIfNew is true.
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
				if (string.IsNullOrEmpty(listName)) {
					// otherwise determine the best display property for the target model entity 
					var displayProperty = this.relationCell.Relation.Target.DefaultDisplayPropertyName;
					// When listName is empty, the target's default display property is used unless
					// it is empty or a BinaryProperty, in which case the target name plus Uuid is
					// shown. The empty test runs first, so the Properties lookup never uses an
					// empty name.
					if (string.IsNullOrEmpty(displayProperty) || this.relationCell.Relation.Target.Properties[this.relationCell.Relation.Target.DefaultDisplayPropertyName] is BinaryProperty) {
						displayProperty = this.relationCell.Relation.Target.Name + "Uuid";
					}

					stringBuilder.Append(this.BuildControlProperty("DisplayMemberPath", displayProperty));
				}
			}

			stringBuilder.Append(">");
			stringBuilder.Append("</controls:TreeViewComboBox>");

			return stringBuilder.ToString();
		}
	}
}
