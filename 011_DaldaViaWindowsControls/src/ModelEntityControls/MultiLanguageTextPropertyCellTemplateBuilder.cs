/*
 * Builds the XAML text for a multi-language text cell. Display uses a left-aligned TextBlock bound
 * to the cell content. Editing uses a MultiLanguageTextBox whose Text binding is two-way, so edits
 * flow back to the bound property.
 */
using System.Text;

using DaldaVia.Data.DataModel.View;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace DaldaVia.Windows.Controls.ModelEntityControls {
	internal class MultiLanguageTextPropertyCellTemplateBuilder : CellTemplateBuilder {
		private MultiLanguageTextCell textCell;

		public MultiLanguageTextPropertyCellTemplateBuilder(MultiLanguageTextCell textCell) {
			this.textCell = textCell;
		}

		protected override string GetTemplateContent() {
			var stringBuilder = new StringBuilder();

			stringBuilder.Append("<TextBlock HorizontalAlignment=\"Left\" VerticalAlignment=\"Center\"");
			stringBuilder.Append(this.BuildDefaultProperties(false));
			stringBuilder.Append(this.BuildControlProperty("Text", this.textCell.Content));
			stringBuilder.Append(" />");

			return stringBuilder.ToString();
		}

		protected override string GetEditTemplateContent() {
			var stringBuilder = new StringBuilder();

			stringBuilder.Append("<controls:MultiLanguageTextBox HorizontalAlignment=\"Stretch\"");
			stringBuilder.Append(this.BuildDefaultProperties(false));
			stringBuilder.Append(this.BuildControlProperty("Text", this.textCell.Content, BindingMode.TwoWay));

			// A height that is set and nonzero turns the editor into a top-aligned multi-line box
			// with scrollbars and wrapping, where Enter is accepted as a new line. A null or zero
			// height writes none of these attributes, including Height.
			if (this.textCell.Height.HasValue) {
				if (this.textCell.Height.Value != 0) {
					stringBuilder.Append(this.BuildControlProperty("VerticalContentAlignment", "Top"));
					stringBuilder.Append(this.BuildControlProperty("VerticalScrollBarVisibility", "Auto"));
					stringBuilder.Append(this.BuildControlProperty("HorizontalScrollBarVisibility", "Auto"));
					stringBuilder.Append(this.BuildControlProperty("Height", this.textCell.Height.ToString()));
					stringBuilder.Append(this.BuildControlProperty("TextWrapping", TextWrapping.Wrap.ToString()));
					stringBuilder.Append(this.BuildControlProperty("AcceptsReturn", true.ToString()));
				}
			}

			// MaxLength is written only when set; otherwise the editor keeps its own default.
			if (this.textCell.MaxLength.HasValue) {
				stringBuilder.Append(this.BuildControlProperty("MaxLength", this.textCell.MaxLength.Value.ToString()));
			}

			stringBuilder.Append(" />");

			return stringBuilder.ToString();
		}
	}
}
