/*
 * Builds the markup for a yes/no cell shown as labelled options. The read view is a text block
 * whose BooleanToTextConverter receives the three label texts and DataContextConnectionName as one
 * semicolon-separated parameter. The edit view is a horizontal row of radio buttons, each bound
 * two-way to the same content through BooleanCompareConverter, with the value that button stands
 * for as the parameter.
 */
using System.Text;
using System.Windows.Data;
using DaldaVia.Data.DataModel.View;
using DaldaVia.UI.Common.Converters;

namespace DaldaVia.Windows.Controls.ModelEntityControls
{
    internal class BooleanRadioButtonPropertyCellTemplateBuilder : CellTemplateBuilder
    {
        private readonly BooleanRadioButtonCell booleanRadioButtonCell;

        public BooleanRadioButtonPropertyCellTemplateBuilder(BooleanRadioButtonCell booleanRadioButtonCell)
        {
            this.booleanRadioButtonCell = booleanRadioButtonCell;
        }

        protected override string GetTemplateContent()
        {
            // Each label is encoded separately and then joined in the order true, false, null,
            // connection name, which is the order the converter parameter is built in.
            var trueTextParam = ExpressionConverter.EncodeExpressionParameterString(booleanRadioButtonCell.TrueText);
            var falseTextParam = ExpressionConverter.EncodeExpressionParameterString(booleanRadioButtonCell.FalseText);
            var nullTextParam = ExpressionConverter.EncodeExpressionParameterString(booleanRadioButtonCell.NullText);

            var builder = new StringBuilder();
            builder.Append("<TextBlock");
            builder.Append(BuildDefaultProperties());
            // The binding is one-time, so the text is read once when the template is applied and
            // is not updated afterwards.
            builder.Append(BuildControlProperty("Text", booleanRadioButtonCell.Content, "BooleanToTextConverter", trueTextParam + ";" + falseTextParam + ";" + nullTextParam + ";" + DataContextConnectionName, BindingMode.OneTime));
            builder.Append(" />");

            return builder.ToString();
        }

        protected override string GetEditTemplateContent()
        {
            var builder = new StringBuilder();
            builder.Append("<StackPanel Orientation=\"Horizontal\" VerticalAlignment=\"Center\"");

            builder.Append(BuildDefaultProperties(alignLeft: true));
            builder.Append(">");
            // All buttons of one cell share a group named after this builder's hash code, so
            // checking one clears the others without affecting buttons from builders whose hash
            // codes differ.
            builder.Append("<RadioButton Margin=\"0,0,10,0\" GroupName=\"" + GetHashCode() + "\"");
            builder.Append(BuildControlProperty("Content", booleanRadioButtonCell.TrueText));
            builder.Append(BuildControlProperty("IsChecked", booleanRadioButtonCell.Content, "BooleanCompareConverter", "True", BindingMode.TwoWay));
            builder.Append("/>");
            builder.Append("<RadioButton Margin=\"0,0,10,0\" GroupName=\""+GetHashCode()+"\"");
            builder.Append(BuildControlProperty("Content", booleanRadioButtonCell.FalseText));
            builder.Append(BuildControlProperty("IsChecked", booleanRadioButtonCell.Content, "BooleanCompareConverter", "False", BindingMode.TwoWay));
            builder.Append("/>");
            // Optional cells get a third button whose compare parameter is an empty string and
            // whose label is the null text; mandatory cells offer only true and false.
            if (!Cell.IsMandatory)
            {
                // This last button has no right margin because nothing follows it in the row.
                builder.Append("<RadioButton GroupName=\"" + GetHashCode() + "\"");
                builder.Append(BuildControlProperty("Content", booleanRadioButtonCell.NullText));
                builder.Append(BuildControlProperty("IsChecked", booleanRadioButtonCell.Content, "BooleanCompareConverter", string.Empty, BindingMode.TwoWay));
                builder.Append("/>");
            }

            builder.Append("</StackPanel>");

            return builder.ToString();
        }
    }
}
