/*
 * Builds the XAML for a left-aligned hyperlink button whose command is
 * DaldaViaCommands.RefreshModel and whose content comes from the cell. The markup uses the
 * controls and command namespace prefixes, so the XAML that parses it needs those prefixes mapped.
 * The edit template is the same as the display template.
 */
using System.Linq;
using System.Text;
using DaldaVia.Data;
using DaldaVia.Data.DataModel.View;

namespace DaldaVia.Windows.Controls.ModelEntityControls
{
    class RefreshModelCellTemplateBuilder : CellTemplateBuilder
    {
        private RefreshModelCell refreshModelCell;

        public RefreshModelCellTemplateBuilder(RefreshModelCell refreshModelCell)
        {
            this.refreshModelCell = refreshModelCell;
        }

        protected override string GetTemplateContent()
        {
            var content = new StringBuilder();

            content.Append("<controls:HyperlinkButton HorizontalAlignment=\"Left\" Foreground=\"{StaticResource HyperlinkForegroundColor}\"");

            content.Append(" Command=\"{x:Static command:DaldaViaCommands.RefreshModel}\"");

            content.Append(BuildDefaultProperties(false));
            content.Append(BuildControlProperty("Content", refreshModelCell.Content));
            content.Append(" />");

            return content.ToString();
        }

        protected override string GetEditTemplateContent()
        {
            // Reuses the display markup, so the link behaves the same while the row is being
            // edited.
            return GetTemplateContent();
        }
    }
}
