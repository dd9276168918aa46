/*
 * Builds the XAML markup for a cell that shows a related entity. A TextBlock displays the value,
 * and a LookupComboBox selects the related record. The edit template is assembled from the
 * RelationCell and its Relation.Target entity. It wires in filtering conditions, dependencies
 * taken from an "=" expression, the Uuid bindings, the list or entity the lookup draws from, and
 * the display member. The order of the fallbacks decides which attributes appear.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Data;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.DataModel.View;
using System.Text.RegularExpressions;

namespace DaldaVia.Windows.Controls.ModelEntityControls
{
	class RelationCellTemplateBuilder : CellTemplateBuilder
	{
		RelationCell relationCell;

		public RelationCellTemplateBuilder(RelationCell relationCell)
		{
			this.relationCell = relationCell;

			this.HorizontalAlignment = "Stretch";
			// Because this is false, the edit template emits AutoLoad="False" unless the value is
			// changed before GetEditTemplateContent runs.
			this.AutoLoadValues = false;
		}

		protected override string GetTemplateContent()
		{
			var sb = new StringBuilder();
			
			sb.Append("<TextBlock");

			sb.Append(BuildDefaultProperties(false));

			sb.Append(BuildControlProperty("Text", relationCell.Content));

			sb.Append(" />");

			return sb.ToString();
		}

		protected override string GetEditTemplateContent()
		{
			var sb = new StringBuilder();

			sb.Append("<controls:LookupComboBox");

            if (!AutoLoadValues)
            {
                sb.Append(" AutoLoad=\"False\"");
            }

			sb.Append(BuildDefaultProperties(false));

			if (!String.IsNullOrEmpty(relationCell.Condition))
			{
				sb.Append(BuildControlProperty("Condition", relationCell.Condition));

				// A condition starting with "=" is an expression. The "=" is cut off before its
				// members are collected. "Me" is removed, so any remaining members become the
				// combo's Dependencies list, and none is written if nothing is left.
				if (relationCell.Condition.StartsWith("="))
				{
					var dependencies = ExpressionCompiler.GetParticipatingMembers(relationCell.Condition.Substring(1));
                    if (dependencies.Contains("Me"))
                    {
					    dependencies.Remove("Me");
                    }
					if (dependencies.Any())
					{
						// The prefix is stripped from every member,
						// e.g. members a, b, c give "a',b',c'" where ' marks an unprefixed name.
						sb.Append(BuildControlProperty("Dependencies", dependencies.Select((string member) => member.GetUnprefixedName()).Aggregate((string member, string next) => member + "," + next)));
					}
				}
			}
			
            if (!String.IsNullOrEmpty(relationCell.LookupCondition))
			{
				sb.Append(BuildControlProperty("LookupCondition", relationCell.LookupCondition));
			}

            string uuidBinding = this.GetBindingPath(relationCell.Content);

            // Doubled braces are literal braces in String.Format. For example, path "Order" with
            // target "Customer" gives {Binding Path=Order.CustomerUuid, Mode=OneWay}.
            sb.Append(BuildControlProperty("Tag", String.Format("{{Binding Path={0}.{1}Uuid, Mode=OneWay}}", uuidBinding, relationCell.Relation.Target.Name)));

            // Matches content ending in "=Current" plus one or more ".word" segments, for example
            // "=Current.Customer". Removing "=Current." leaves "Customer", which is unprefixed and
            // used as Target.
            if (Regex.IsMatch(relationCell.Content, @"(" + Regex.Escape("=Current") + @"(\.(\w)+)+)\z"))
            {
                sb.Append(BuildControlProperty("Target", relationCell.Content.Replace("=Current.", String.Empty).GetUnprefixedName()));
            }

		    string currentListName = null;
            // The list source follows this precedence: the cell's List, then the target's
            // DefaultRelationListName, and otherwise the combo queries the target entity directly
            // by name with the cell's sort direction. currentListName records which of these
            // applied for the display-member choice below.
            if (!string.IsNullOrEmpty(relationCell.List))
            {
                currentListName = relationCell.List;
                sb.Append(BuildControlProperty("ListName", currentListName));
            }
            else if (!string.IsNullOrEmpty(relationCell.Relation.Target.DefaultRelationListName))
            {
                currentListName = relationCell.Relation.Target.DefaultRelationListName;
                sb.Append(BuildControlProperty("ListName", currentListName));
            }
            else
            {
                sb.Append(BuildControlProperty("SortDescending", (relationCell.SortDirection == SortDirection.Descending).ToString()));
                sb.Append(BuildControlProperty("ModelEntityName", relationCell.Relation.Target.Name));
            }

            sb.Append(BuildControlProperty("SelectedEntityObject", String.Format("{{Binding Path={0}, Mode=TwoWay, ValidatesOnDataErrors=True, ValidatesOnExceptions=True, NotifyOnValidationError=True}}", uuidBinding)));

			sb.Append(BuildControlProperty("DataContextConnection", @"{Binding RelativeSource={RelativeSource TemplatedParent}, Converter={StaticResource ApplicationPartDataContextConverter}}"));

            // SelectFirst is bound to EntityObject.IsNew only when the flag is explicitly true.
            // Null and false emit nothing.
            if (relationCell.SelectFirstIfNew.HasValue == true)
            {
                if (relationCell.SelectFirstIfNew.Value == true)
                {
                    sb.Append(BuildControlProperty("SelectFirst", @"{Binding Path=EntityObject.IsNew}"));
                }
            }

            if (!String.IsNullOrEmpty(relationCell.ShowListAllowed))
            {
                sb.Append(BuildControlProperty("ShowListAllowed", relationCell.ShowListAllowed));
            }

			// An explicit DisplayProperty always wins. With no list, the target's default display
			// property is used unless it is empty or binary, in which case the fallback is the
			// Uuid column, for example "CustomerUuid" for target "Customer". With a list and no
			// DisplayProperty, no DisplayMemberPath is written.
			if (!String.IsNullOrEmpty(relationCell.DisplayProperty))
			{
				sb.Append(BuildControlProperty("DisplayMemberPath", relationCell.DisplayProperty));
			}
			else if (string.IsNullOrEmpty(currentListName))
			{
				string membe = relationCell.Relation.Target.DefaultDisplayPropertyName;
				if (String.IsNullOrEmpty(membe) || relationCell.Relation.Target.Properties[relationCell.Relation.Target.DefaultDisplayPropertyName] is BinaryProperty)
				{
                    membe = relationCell.Relation.Target.Name + "Uuid";
				}
				sb.Append(BuildControlProperty("DisplayMemberPath", membe));
			}


			// The start tag is closed and then ended by a separate closing tag, with no child
			// content between them.
			sb.Append(">");


			sb.Append("</controls:LookupComboBox>");

			return sb.ToString();
		}
	}
}
