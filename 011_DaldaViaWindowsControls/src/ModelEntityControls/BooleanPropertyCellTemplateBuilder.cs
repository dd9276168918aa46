/*
 * Builds the markup for a yes/no cell as a centered check box. The display version cannot be
 * clicked or focused and only shows the bound content. The edit version binds two-way and, for
 * optional cells, allows a third, undetermined state so the value can be left unset.
 */
using System.Text;
using System.Windows.Data;
using DaldaVia.Data.DataModel.View;

namespace DaldaVia.Windows.Controls.ModelEntityControls
{
    internal class BooleanPropertyCellTemplateBuilder : CellTemplateBuilder
    {
        private readonly BooleanCell booleanCell;

        public BooleanPropertyCellTemplateBuilder(BooleanCell booleanCell)
        {
            this.booleanCell = booleanCell;
            HorizontalAlignment = "Center";
        }

        protected override string GetTemplateContent()
        {
            var builder = new StringBuilder();
            // IsHitTestVisible False blocks the mouse and IsEnabled False blocks the keyboard, so
            // the read view can't change the value.
            builder.Append("<CheckBox IsHitTestVisible=\"False\" IsEnabled=\"False\"");

            builder.Append(BuildDefaultProperties());
            builder.Append(BuildControlProperty("IsChecked", booleanCell.Content));
            builder.Append(" />");

            return builder.ToString();
        }

        protected override string GetEditTemplateContent()
        {
            var builder = new StringBuilder();
            builder.Append("<CheckBox");

            builder.Append(BuildDefaultProperties());
            builder.Append(BuildControlProperty("IsChecked", booleanCell.Content, BindingMode.TwoWay));

            // Mandatory cells get a plain two-state box, because they always need true or false.
            if (!Cell.IsMandatory)
            {
                builder.Append(BuildControlProperty("IsThreeState", "True"));
            }

            builder.Append(" />");

            return builder.ToString();
        }
    }
}
