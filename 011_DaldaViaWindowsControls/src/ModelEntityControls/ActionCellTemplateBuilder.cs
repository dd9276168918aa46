/*
 * Builds the markup for an action cell: a hyperlink button that runs the ExecuteActionCell command
 * and hands it an ActionCellParameter carrying the cell's action name and entity object. Display
 * and edit views use the same markup, so an action stays clickable in both.
 */
using System.Text;
using DaldaVia.Data.DataModel.View;

namespace DaldaVia.Windows.Controls.ModelEntityControls
{
    internal class ActionCellTemplateBuilder : CellTemplateBuilder
    {
        private readonly ActionCell actionCell;

        public ActionCellTemplateBuilder(ActionCell actionCell)
        {
            this.actionCell = actionCell;
        }

        protected override string GetTemplateContent()
        {
            var builder = new StringBuilder();

            builder.Append("<controls:HyperlinkButton Command=\"command:DaldaViaCommands.ExecuteActionCell\"");
            builder.Append(BuildControlProperty("Content", actionCell.Content));

            // The shared hyperlink color is used only when the cell sets no Foreground; when the
            // cell sets one, this method adds no Foreground attribute.
            if(string.IsNullOrEmpty(actionCell.Foreground))
            {
                builder.Append(" Foreground=\"{StaticResource HyperlinkForegroundColor}\"");
            }

            // IsEnabled is written only when the cell sets it, so otherwise the button keeps its
            // default enabled state.
            if (actionCell.IsEnabled != null)
            {
                builder.Append(BuildControlProperty("IsEnabled", actionCell.IsEnabled.ToString()));
            }

            builder.Append(BuildDefaultProperties());
            // The opening tag has to be closed here because the command parameter follows as a
            // property element inside the button.
            builder.Append(">");
            
            builder.Append("<controls:HyperlinkButton.CommandParameter>");
            builder.Append("<controls:ActionCellParameter");
            builder.Append(BuildControlProperty("ActionName", actionCell.Action));
            builder.Append(BuildControlProperty("EntityObject", actionCell.EntityObject));
            builder.Append(" />");
            builder.Append("</controls:HyperlinkButton.CommandParameter>");

            builder.Append("</controls:HyperlinkButton>");

            return builder.ToString();
        }

        /// <summary>
        /// Action cells have no separate edit view, so editing shows the same button.
        /// </summary>
        protected override string GetEditTemplateContent()
        {
            return GetTemplateContent();
        }
    }
}
