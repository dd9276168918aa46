/*
 * Builds the XAML markup for a numeric grid cell from a NumericCell. A right-aligned
 * NumericTextBlock shows the value, and an editable NumericTextBox with a TwoWay Value binding
 * edits it. Both templates pass the cell's format pattern through when it is set.
 */
using System.Linq;
using System.Text;
using System.Windows.Data;
using DaldaVia.Data.DataModel.View;

namespace DaldaVia.Windows.Controls.ModelEntityControls
{
	class NumericPropertyCellTemplateBuilder : CellTemplateBuilder
	{
		NumericCell numericCell;

		public NumericPropertyCellTemplateBuilder(NumericCell numericCell)
		{
			this.numericCell = numericCell;
		}

		public string NumberFormatPattern
		{
			get
			{
				return numericCell.NumberFormatPattern;
			}
		}

		/// <summary>
		/// Returns "#,##0.00" when the pattern is null or empty, which gives group separators and
		/// two decimals: 1234.5 shows as "1,234.50" under a culture that uses comma grouping.
		/// </summary>
		public override string GetFormat()
		{
			if(string.IsNullOrEmpty(numericCell.NumberFormatPattern))
			{
				return "#,##0.00";
			}

			return numericCell.NumberFormatPattern;
		}

		protected override string GetTemplateContent()
		{
			var sb = new StringBuilder();

			sb.Append("<controls:NumericTextBlock TextAlignment=\"Right\" VerticalAlignment=\"Center\"");

			sb.Append(BuildDefaultProperties(false));

			// Only null is skipped here. An empty pattern is still emitted as FormatPattern,
			// unlike GetFormat, which treats empty like null.
			if (NumberFormatPattern != null)
			{
				sb.Append(BuildControlProperty("FormatPattern", NumberFormatPattern));
			}

			sb.Append(BuildControlProperty("Value", numericCell.Content, BindingMode.OneWay));

			sb.Append(" />");

			return sb.ToString();
		}

		protected override string GetEditTemplateContent()
		{
			var sb = new StringBuilder();

			sb.Append("<controls:NumericTextBox");

			sb.Append(BuildDefaultProperties(false));
					
			if (NumberFormatPattern != null)
			{
				sb.Append(BuildControlProperty("FormatPattern", NumberFormatPattern));
			}

        sb.Append(BuildControlProperty("IsEditable", "True"));
			sb.Append(BuildControlProperty("Value", numericCell.Content, BindingMode.TwoWay));

			sb.Append(" />");

			return sb.ToString();
		}
	}
}
