/*
 * Builds the XAML markup for a text cell. A left-aligned TextBlock displays the text, and a
 * stretched TextBox with a TwoWay Text binding edits it. The editor becomes multi-line when the
 * cell has a height and is length-limited when it has a MaxLength.
 */
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.DataModel.View;

namespace DaldaVia.Windows.Controls.ModelEntityControls
{
	class TextPropertyCellTemplateBuilder : CellTemplateBuilder
	{
		TextCell textCell;

		public TextPropertyCellTemplateBuilder(TextCell textCell)
		{
			this.textCell = textCell;
		}

		protected override string GetTemplateContent()
		{
			var sb = new StringBuilder();

			sb.Append("<TextBlock HorizontalAlignment=\"Left\" VerticalAlignment=\"Center\"");

			sb.Append(BuildDefaultProperties(false));

			sb.Append(BuildControlProperty("Text", textCell.Content));

			sb.Append(" />");

			return sb.ToString();
		}

		protected override string GetEditTemplateContent()
		{
			var sb = new StringBuilder();

			sb.Append("<TextBox HorizontalAlignment=\"Stretch\"");

			sb.Append(BuildDefaultProperties(false));

			sb.Append(BuildControlProperty("Text", textCell.Content, BindingMode.TwoWay));

            // A null or zero Height keeps a single-line box. Any other height, for example 80,
            // writes Height="80" and turns on top alignment, automatic scrollbars, wrapping and
            // Enter for new lines.
            if (textCell.Height.HasValue == true && textCell.Height.Value != 0)
		    {
                sb.Append(BuildControlProperty("VerticalContentAlignment", "Top"));
                sb.Append(BuildControlProperty("VerticalScrollBarVisibility", "Auto"));
                sb.Append(BuildControlProperty("HorizontalScrollBarVisibility", "Auto"));
                sb.Append(BuildControlProperty("Height", textCell.Height.ToString()));
                sb.Append(BuildControlProperty("TextWrapping", TextWrapping.Wrap.ToString()));
                sb.Append(BuildControlProperty("AcceptsReturn", true.ToString()));
		    }

			// MaxLength is emitted only when the cell sets it. Otherwise the TextBox keeps its own
			// default.
			if (textCell.MaxLength != null)
			{
				sb.Append(BuildControlProperty("MaxLength", textCell.MaxLength.Value.ToString()));
			}

			sb.Append(" />");

			return sb.ToString();
		}
	}
}
