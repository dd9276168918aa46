/*
 * Builds the XAML markup for a date/time grid cell from a DateTimeCell. A read-only
 * DateTimeTextBlock shows the value, and a DateTimeSelector edits it. Each template is built by
 * appending attribute fragments from the base builder's BuildDefaultProperties and
 * BuildControlProperty helpers to a StringBuilder, then closing the tag. Optional cell settings
 * become attributes only when they are set.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Data;
using DaldaVia.Data.DataModel.View;

namespace DaldaVia.Windows.Controls.ModelEntityControls
{
	class DateTimePropertyCellTemplateBuilder : CellTemplateBuilder
	{
		readonly DateTimeCell dateTimeCell;

		public DateTimePropertyCellTemplateBuilder(DateTimeCell dateTimeCell)
		{
			this.dateTimeCell = dateTimeCell;

			this.HorizontalAlignment = "Right";
		}

		/// <summary>
		/// Falls back to the standard "g" pattern (general date, short time) when the cell's
		/// pattern is null or empty. Otherwise it returns the cell's own pattern unchanged.
		/// </summary>
		public override string GetFormat()
		{
			if(String.IsNullOrEmpty(dateTimeCell.DateTimeFormatPattern))
			{
				return @"g";
			}

			return dateTimeCell.DateTimeFormatPattern;
		}

		/// <summary>
		/// Binds DateTime with the helper's default mode, since the display template never writes
		/// back to the source.
		/// </summary>
		protected override string GetTemplateContent()
		{
			var sb = new StringBuilder();

			sb.Append("<controls:DateTimeTextBlock");

			sb.Append(BuildDefaultProperties(false));

			sb.Append(BuildControlProperty("DateTime", dateTimeCell.Content));
			sb.Append(BuildControlProperty("DateTimeFormatPattern", dateTimeCell.DateTimeFormatPattern));

			sb.Append("/>");

			return sb.ToString();
		}

		/// <summary>
		/// Builds the editor. Its DateTime binding is TwoWay, so a date picked in the selector
		/// flows back to the bound property.
		/// </summary>
		protected override string GetEditTemplateContent()
		{
			var sb = new StringBuilder();

			sb.Append("<controls:DateTimeSelector");

			sb.Append(BuildControlProperty("DataContextConnection", @"{Binding RelativeSource={RelativeSource TemplatedParent}, Converter={StaticResource ApplicationPartDataContextConverter}}"));

            if (dateTimeCell.DefaultDate != null)
            {
                sb.Append(BuildControlProperty("DefaultDate", dateTimeCell.DefaultDate.ToString()));
            }

            // Condition and ListDateProperty are written only when a list is set. Without List
            // they are dropped even if the cell has them.
            if (dateTimeCell.List != null)
            {
                sb.Append(BuildControlProperty("ListName", dateTimeCell.List.ToString()));

                if(dateTimeCell.Condition != null)
                {
                    sb.Append(BuildControlProperty("Condition", dateTimeCell.Condition.ToString()));
                }

                if (dateTimeCell.ListDateProperty != null)
                {
                    sb.Append(BuildControlProperty("ListDateProperty", dateTimeCell.ListDateProperty.ToString()));
                }
            }

			sb.Append(BuildDefaultProperties(false));

			sb.Append(BuildControlProperty("DateTime", dateTimeCell.Content, BindingMode.TwoWay));

			if (dateTimeCell.ShowTime != null)
			{
				sb.Append(BuildControlProperty("ShowTime", dateTimeCell.ShowTime.ToString()));
			}

			// Inverts IsMandatory. For example, a mandatory cell gives AllowNullValue="False", so
			// the selector cannot be cleared.
			sb.Append(BuildControlProperty("AllowNullValue", (!dateTimeCell.IsMandatory).ToString()));

			sb.Append(BuildControlProperty("DateSelectionMode", dateTimeCell.DateSelectionMode.ToString()));


			sb.Append(" />");

			return sb.ToString();
		}
	}
}
