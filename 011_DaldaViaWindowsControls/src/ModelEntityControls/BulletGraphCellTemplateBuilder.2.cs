/*
 * Builds the XAML text of a Telerik horizontal bullet graph for a cell. The cell's value,
 * projected value, comparative value and colours map onto the graph, and a formatted numeric
 * tooltip is added. Missing bounds fall back to 0 and 100, an empty value shows as 0, and an empty
 * format pattern becomes #,##0. Editing reuses the same markup, and the footer template adds a
 * labelled axis over the range.
 */
using System.Text;
using DaldaVia.Data.DataModel.View;

namespace DaldaVia.Windows.Controls.ModelEntityControls {
	internal class BulletGraphCellTemplateBuilder : CellTemplateBuilder {
		private BulletGraphCell bulletGraphCell;

		public BulletGraphCellTemplateBuilder(BulletGraphCell bulletGraphCell) {
			this.bulletGraphCell = bulletGraphCell;
		}

		protected override string GetTemplateContent() {
			var stringBuilder = new StringBuilder();

			stringBuilder.Append("<telerik:RadHorizontalBulletGraph");
			stringBuilder.Append(" Margin=\"5,0\"");
			stringBuilder.Append(this.BuildDefaultProperties(false));

			// Each optional attribute is written only when the cell supplies text. Value maps to
			// FeaturedMeasure and BackgroundColor maps to FeaturedMeasureBrush.
			if (!string.IsNullOrEmpty(this.bulletGraphCell.Value)) {
				stringBuilder.Append(this.BuildControlProperty("FeaturedMeasure", this.bulletGraphCell.Value));
			}

			if (!string.IsNullOrEmpty(this.bulletGraphCell.ProjectedValue)) {
				stringBuilder.Append(this.BuildControlProperty("ProjectedValue", this.bulletGraphCell.ProjectedValue));
			}

			if (!string.IsNullOrEmpty(this.bulletGraphCell.ComparativeValue)) {
				stringBuilder.Append(this.BuildControlProperty("ComparativeMeasure", this.bulletGraphCell.ComparativeValue));
			}

			if (!string.IsNullOrEmpty(this.bulletGraphCell.ProjectedValueBackgroundColor)) {
				stringBuilder.Append(this.BuildControlProperty("ProjectedValueBrush", this.bulletGraphCell.ProjectedValueBackgroundColor));
			}

			if (!string.IsNullOrEmpty(this.bulletGraphCell.BackgroundColor)) {
				stringBuilder.Append(this.BuildControlProperty("FeaturedMeasureBrush", this.bulletGraphCell.BackgroundColor));
			}

			// Unlike the optional attributes, both bounds are written in every case: an empty
			// Maximum becomes 100 and an empty Minimum becomes 0.
			if (!string.IsNullOrEmpty(this.bulletGraphCell.Maximum)) {
				stringBuilder.Append(this.BuildControlProperty("Maximum", this.bulletGraphCell.Maximum));
			}
			else {
				stringBuilder.Append(this.BuildControlProperty("Maximum", "100"));
			}

			if (!string.IsNullOrEmpty(this.bulletGraphCell.Minimum)) {
				stringBuilder.Append(this.BuildControlProperty("Minimum", this.bulletGraphCell.Minimum));
			}
			else {
				stringBuilder.Append(this.BuildControlProperty("Minimum", "0"));
			}

			stringBuilder.Append(">");
			stringBuilder.Append("<telerik:RadDataBar.ToolTip>");
			stringBuilder.Append("<controls:NumericTextBlock HorizontalAlignment=\"Left\"");
			// The tooltip repeats the graph's value and falls back to 0 when none is given.
			if (!string.IsNullOrEmpty(this.bulletGraphCell.Value)) {
				stringBuilder.Append(this.BuildControlProperty("Value", this.bulletGraphCell.Value));
			}
			else {
				stringBuilder.Append(this.BuildControlProperty("Value", "0"));
			}
			if (!string.IsNullOrEmpty(this.bulletGraphCell.NumberFormatPattern)) {
				stringBuilder.Append(this.BuildControlProperty("FormatPattern", this.bulletGraphCell.NumberFormatPattern));
			}
			else {
				stringBuilder.Append(this.BuildControlProperty("FormatPattern", "#,##0"));
			}
			stringBuilder.Append("/>");
			stringBuilder.Append("</telerik:RadDataBar.ToolTip>");

			stringBuilder.Append("</telerik:RadHorizontalBulletGraph>");

			return stringBuilder.ToString();
		}

		protected override string GetEditTemplateContent() {
			return this.GetTemplateContent();
		}

		protected override string GetFooterTemplateContent() {
			decimal minimum, maximum;
			// An axis is built when either bound is null or empty, or when both bounds parse as
			// decimals under the current culture. For example, Minimum "5" with Maximum "x" fails
			// the parse and returns null, so there is no footer. A null bound is written as 0 or
			// 100 through the ?? fallback.
			if (string.IsNullOrEmpty(this.bulletGraphCell.Minimum) ||
				string.IsNullOrEmpty(this.bulletGraphCell.Maximum) ||
				decimal.TryParse(this.bulletGraphCell.Minimum, out minimum) && decimal.TryParse(this.bulletGraphCell.Maximum, out maximum)) {
				var stringBuilder = new StringBuilder();

				stringBuilder.Append(string.Format("<telerik:RadHorizontalDataAxis Margin=\"5,0\" Minimum=\"{0}\" Maximum=\"{1}\" LabelsVisibility=\"All\" />", this.bulletGraphCell.Minimum ?? "0", this.bulletGraphCell.Maximum ?? "100"));
				return stringBuilder.ToString();
			}

			return null;
		}
    }
}
