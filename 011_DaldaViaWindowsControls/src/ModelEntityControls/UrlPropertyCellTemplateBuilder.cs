/*
 * Builds XAML markup strings for a grid cell holding a URL. GetTemplateContent emits a
 * UrlTextBlock for display, and GetEditTemplateContent emits a UrlTextBox for editing. Both use
 * the base class's default properties and take their Url from the cell's Content.
 */
using System.Text;
using System.Windows;
using System.Windows.Data;
using DaldaVia.Data.DataModel.View;

namespace DaldaVia.Windows.Controls.ModelEntityControls
{
    internal class UrlPropertyCellTemplateBuilder : CellTemplateBuilder
    {
        private UrlCell urlCell;

        public UrlPropertyCellTemplateBuilder(UrlCell urlCell)
        {
            this.urlCell = urlCell;
            // URL content is aligned to the left of the cell.
            this.HorizontalAlignment = "Left";
        }

        protected override string GetTemplateContent()
        {
            StringBuilder builder = new StringBuilder();
            builder.Append("<controls:UrlTextBlock");
            builder.Append(this.BuildDefaultProperties(false));
            builder.Append(this.BuildControlProperty("Url", this.urlCell.Content));
            builder.Append(" />");
            return builder.ToString();
        }

        protected override string GetEditTemplateContent()
        {
            StringBuilder builder = new StringBuilder();
            builder.Append("<controls:UrlTextBox");
            builder.Append(this.BuildDefaultProperties(false));
            // The edit template passes TwoWay so that text typed in the box flows back to the
            // Content member.
            builder.Append(this.BuildControlProperty("Url", this.urlCell.Content, BindingMode.TwoWay));
            // A null or zero Height keeps a single-line box. Any other height makes it multi-line
            // with scroll bars, wrapping and Enter accepted; for example, Height 60 gives a
            // 60-unit scrolling box.
            if (urlCell.Height != null && urlCell.Height != 0)
            {
                builder.Append(this.BuildControlProperty("VerticalScrollBarVisibility", "Auto"));
                builder.Append(this.BuildControlProperty("HorizontalScrollBarVisibility", "Auto"));
                builder.Append(this.BuildControlProperty("Height", urlCell.Height.ToString()));
                builder.Append(this.BuildControlProperty("TextWrapping", TextWrapping.Wrap.ToString()));
                builder.Append(this.BuildControlProperty("AcceptsReturn", true.ToString()));
            }

            // MaxLength is emitted only when the cell defines one; otherwise the box has no length
            // attribute.
            if (urlCell.MaxLength != null)
            {
                builder.Append(this.BuildControlProperty("MaxLength", urlCell.MaxLength.Value.ToString()));
            }

            builder.Append(" />");
            return builder.ToString();
        }
    }
}
