/*
 * Builds the markup for a binary value cell: a read-only text block and an editable multi-line
 * text box, both bound to the cell's content through BinaryConverter. The display binding is
 * one-way and passes 100 as the converter parameter, while the edit binding is two-way with an
 * empty parameter.
 */
using System.Text;
using System.Windows;
using System.Windows.Data;
using DaldaVia.Data.DataModel.View;

namespace DaldaVia.Windows.Controls.ModelEntityControls
{
    internal class BinaryPropertyCellTemplateBuilder : CellTemplateBuilder
    {
        private readonly BinaryCell binaryCell;

        public BinaryPropertyCellTemplateBuilder(BinaryCell binaryCell)
        {
            this.binaryCell = binaryCell;
        }

        protected override string GetTemplateContent()
        {
            var builder = new StringBuilder();

            builder.Append("<TextBlock");
            builder.Append(BuildDefaultProperties());
            builder.Append(BuildControlProperty("Text", binaryCell.Content, "BinaryConverter", "100", BindingMode.OneWay));
            builder.Append(" />");

            return builder.ToString();
        }

        protected override string GetEditTemplateContent()
        {
            var builder = new StringBuilder();

            builder.Append("<TextBox");
            builder.Append(BuildDefaultProperties());
            builder.Append(BuildControlProperty("Text", binaryCell.Content, "BinaryConverter", string.Empty, BindingMode.TwoWay));
            // Scroll bars, no wrapping, and accepting Return and Tab let the box hold long,
            // multi-line text exactly as typed.
            builder.Append(BuildControlProperty("VerticalScrollBarVisibility", "Auto"));
            builder.Append(BuildControlProperty("HorizontalScrollBarVisibility", "Auto"));
            builder.Append(BuildControlProperty("TextWrapping", TextWrapping.NoWrap.ToString()));
            builder.Append(BuildControlProperty("AcceptsReturn", true.ToString()));
            builder.Append(BuildControlProperty("AcceptsTab", true.ToString()));

            // A missing height and a height of zero both fall back to 300; for example, Height 120
            // writes Height="120", while Height 0 writes Height="300".
            if (binaryCell.Height != null && binaryCell.Height != 0)
            {
                builder.Append(BuildControlProperty("Height", binaryCell.Height.ToString()));
            }
            else
            {
                builder.Append(BuildControlProperty("Height", "300"));
            }

            builder.Append(" />");

            return builder.ToString();
        }
    }
}
