/*
 * Builds the markup for a bullet graph cell: a horizontal bullet graph whose featured, projected
 * and comparative measures, brushes and range come from the cell's text settings, plus a tooltip
 * that shows the featured value as a formatted number. The same graph is used for display and
 * editing. A footer template adds a horizontal axis with labels over the same range, which can sit
 * under a column of these graphs.
 */
using System.Text;
using DaldaVia.Data.DataModel.View;

namespace DaldaVia.Windows.Controls.ModelEntityControls
{
    internal class BulletGraphCellTemplateBuilder : CellTemplateBuilder
    {
        private BulletGraphCell bulletGraphCell;

        public BulletGraphCellTemplateBuilder(BulletGraphCell bulletGraphCell)
        {
            this.bulletGraphCell = bulletGraphCell;
        }

        protected override string GetTemplateContent()
        {
            var builder = new StringBuilder();
            builder.Append("<telerik:RadHorizontalBulletGraph Margin=\"5,0\"");
            builder.Append(BuildDefaultProperties());

            // Measures and brushes are written only when set, and the graph's own defaults apply
            // otherwise; the values are passed through as text unchanged.
            if (!string.IsNullOrEmpty(bulletGraphCell.Value))
            {
                builder.Append(BuildControlProperty("FeaturedMeasure", bulletGraphCell.Value));
            }

            if (!string.IsNullOrEmpty(bulletGraphCell.ProjectedValue))
            {
                builder.Append(BuildControlProperty("ProjectedValue", bulletGraphCell.ProjectedValue));
            }

            if (!string.IsNullOrEmpty(bulletGraphCell.ComparativeValue))
            {
                builder.Append(BuildControlProperty("ComparativeMeasure", bulletGraphCell.ComparativeValue));
            }

            if (!string.IsNullOrEmpty(bulletGraphCell.ProjectedValueBackgroundColor))
            {
                builder.Append(BuildControlProperty("ProjectedValueBrush", bulletGraphCell.ProjectedValueBackgroundColor));
            }

            if (!string.IsNullOrEmpty(bulletGraphCell.BackgroundColor))
            {
                builder.Append(BuildControlProperty("FeaturedMeasureBrush", bulletGraphCell.BackgroundColor));
            }

            //// Set Maximum
            if (!string.IsNullOrEmpty(bulletGraphCell.Maximum))
            {
                builder.Append(BuildControlProperty("Maximum", bulletGraphCell.Maximum));
            }
            else
            {
                // Without a set maximum the graph tops out at 100, and without a set minimum it
                // starts at 0, giving a default range of 0 to 100.
                builder.Append(BuildControlProperty("Maximum", "100"));
            }

            //// Set Minimum
            if (!string.IsNullOrEmpty(bulletGraphCell.Minimum))
            {
                builder.Append(BuildControlProperty("Minimum", bulletGraphCell.Minimum));
            }
            else
            {
                builder.Append(BuildControlProperty("Minimum", "0"));
            }

            builder.Append(">");

            // The tooltip repeats the featured value, falling back to 0 when none is set, and
            // formats it with the cell's pattern, or #,##0 when the cell has none.
            builder.Append("<telerik:RadDataBar.ToolTip>");
            builder.Append("<controls:NumericTextBlock HorizontalAlignment=\"Left\"");
            if (!string.IsNullOrEmpty(bulletGraphCell.Value))
            {
                builder.Append(BuildControlProperty("Value", bulletGraphCell.Value));
            }
            else
            {
                builder.Append(BuildControlProperty("Value", "0"));
            }

            if (!string.IsNullOrEmpty(bulletGraphCell.NumberFormatPattern))
            {
                builder.Append(BuildControlProperty("FormatPattern", bulletGraphCell.NumberFormatPattern));
            }
            else
            {
                builder.Append(BuildControlProperty("FormatPattern", "#,##0"));
            }

            builder.Append("/>");
            builder.Append("</telerik:RadDataBar.ToolTip>");

            builder.Append("</telerik:RadHorizontalBulletGraph>");
            return builder.ToString();
        }

        /// <summary>
        /// The graph is read-only by nature, so editing shows the same markup.
        /// </summary>
        protected override string GetEditTemplateContent()
        {
            return GetTemplateContent();
        }

        protected override string GetFooterTemplateContent()
        {
            decimal minValue, maxValue;

            // The axis is built when either bound is unset or when both parse as decimals; for
            // example, Minimum "10" with Maximum "50" gives an axis from 10 to 50, while Minimum
            // "10" with Maximum "high" makes the method return null and produce no axis markup.
            if (string.IsNullOrEmpty(bulletGraphCell.Minimum) || string.IsNullOrEmpty(bulletGraphCell.Maximum) || 
                (decimal.TryParse(bulletGraphCell.Minimum, out minValue) && decimal.TryParse(bulletGraphCell.Maximum, out maxValue)))
            {
                var builder = new StringBuilder();
                // An unset bound is written as 0 or 100, the same default range the graph itself
                // uses.
                builder.Append(string.Format("<telerik:RadHorizontalDataAxis Margin=\"5,0\" Minimum=\"{0}\" Maximum=\"{1}\" LabelsVisibility=\"All\" />", string.IsNullOrEmpty(bulletGraphCell.Minimum) ? "0" : bulletGraphCell.Minimum, string.IsNullOrEmpty(bulletGraphCell.Maximum) ? "100" : bulletGraphCell.Maximum));

                return builder.ToString();
            }

            return null;
        }
    }
}
