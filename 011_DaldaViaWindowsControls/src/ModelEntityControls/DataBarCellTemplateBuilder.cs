/*
 * Builds the XAML text of a Telerik data bar for a numeric cell. The range and value come from the
 * cell text and default to 0 to 100 with a value of 0. A tooltip repeats the value through a
 * NumericTextBlock, using the cell's format pattern or #,##0 when none is set. Editing reuses the
 * display markup, and the footer template draws a matching axis.
 */
using System.Text;
using DaldaVia.Data.DataModel.View;

namespace DaldaVia.Windows.Controls.ModelEntityControls {
	internal class DataBarCellTemplateBuilder : CellTemplateBuilder {
		private DataBarCell dataBarCell;

		public DataBarCellTemplateBuilder(DataBarCell dataBarCell) {
			this.dataBarCell = dataBarCell;
		}

		protected override string GetTemplateContent() {
			var stringBuilder = new StringBuilder();

			stringBuilder.Append("<telerik:RadDataBar Margin=\"5,0\"");
			// The bar's own label is hidden, so the value is read through the tooltip instead.
			stringBuilder.Append(" LabelVisibility=\"Collapsed\"");

			stringBuilder.Append(this.BuildDefaultProperties(false));

			// Range and value are written in every case. For example, Minimum "" and Maximum "250"
			// give Minimum="0" Maximum="250".
			if (!string.IsNullOrEmpty(this.dataBarCell.Minimum)) {
				stringBuilder.Append(this.BuildControlProperty("Minimum", this.dataBarCell.Minimum));
			}
			else {
				stringBuilder.Append(this.BuildControlProperty("Minimum", "0"));
			}
			if (!string.IsNullOrEmpty(this.dataBarCell.Maximum)) {
				stringBuilder.Append(this.BuildControlProperty("Maximum", this.dataBarCell.Maximum));
			}
			else {
				stringBuilder.Append(this.BuildControlProperty("Maximum", "100"));
			}
			if (!string.IsNullOrEmpty(this.dataBarCell.Value)) {
				stringBuilder.Append(this.BuildControlProperty("Value", this.dataBarCell.Value));
			}
			else {
				stringBuilder.Append(this.BuildControlProperty("Value", "0"));
			}

			// Both brushes are optional and each is written only when given:
			// NegativeValueBackgroundColor maps to NegativeValueBrush, and BackgroundColor maps to
			// ValueBrush.
			if (!string.IsNullOrEmpty(this.dataBarCell.NegativeValueBackgroundColor)) {
				stringBuilder.Append(this.BuildControlProperty("NegativeValueBrush", this.dataBarCell.NegativeValueBackgroundColor));
			}

			if (!string.IsNullOrEmpty(this.dataBarCell.BackgroundColor)) {
				stringBuilder.Append(this.BuildControlProperty("ValueBrush", this.dataBarCell.BackgroundColor));
			}

			stringBuilder.Append(">");
			stringBuilder.Append("<telerik:RadDataBar.ToolTip>");
			stringBuilder.Append("<controls:NumericTextBlock HorizontalAlignment=\"Left\"");
			if (!string.IsNullOrEmpty(this.dataBarCell.Value)) {
				stringBuilder.Append(this.BuildControlProperty("Value", this.dataBarCell.Value));
			}
			else {
				stringBuilder.Append(this.BuildControlProperty("Value", "0"));
			}

			if (!string.IsNullOrEmpty(this.dataBarCell.NumberFormatPattern)) {
				stringBuilder.Append(this.BuildControlProperty("FormatPattern", this.dataBarCell.NumberFormatPattern));
			}
			else {
				stringBuilder.Append(this.BuildControlProperty("FormatPattern", "#,##0"));
			}
			stringBuilder.Append("/>");
			stringBuilder.Append("</telerik:RadDataBar.ToolTip>");
			stringBuilder.Append("</telerik:RadDataBar>");

			return stringBuilder.ToString();
		}

		protected override string GetEditTemplateContent() {
			return this.GetTemplateContent();
		}

		/// <summary>
		/// Returns an axis for the bar's range, or null when a given bound is not a decimal.
		/// </summary>
		protected override string GetFooterTemplateContent() {
			decimal minimum, maximum;
			// The fallbacks are applied before parsing, so only non-empty text that is not a
			// decimal under the current culture can fail. With Maximum "250" the axis spans 0 to
			// 250, while Maximum "abc" fails TryParse and the method returns null.
			string minimumText = string.IsNullOrEmpty(this.dataBarCell.Minimum) ? "0" : this.dataBarCell.Minimum;
			string maximumText = string.IsNullOrEmpty(this.dataBarCell.Maximum) ? "100" : this.dataBarCell.Maximum;
			if (decimal.TryParse(minimumText, out minimum) && decimal.TryParse(maximumText, out maximum)) {
				var stringBuilder = new StringBuilder();

				// Empty bounds fall back to 0 and 100, matching the bar's own range.
				stringBuilder.Append(string.Format("<telerik:RadHorizontalDataAxis Margin=\"5,0\" Minimum=\"{0}\" Maximum=\"{1}\" LabelsVisibility=\"All\" />", minimumText, maximumText));
				return stringBuilder.ToString();
			}

			return null;
		}
    }
}
