/*
 * Turns a binary cell into XAML markup strings for a grid cell. The display template is a
 * read-only TextBlock and the edit template is a scrollable, multi-line TextBox. Both bind Text to
 * the cell's Content through BinaryConverter, and both rely on the base CellTemplateBuilder for
 * the shared attributes and the attribute formatting.
 */
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Data;

using DaldaVia.Data;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.DataModel.View;
using DaldaVia.Data.QueryLanguage;


namespace DaldaVia.Windows.Controls.ModelEntityControls
{
    class BinaryPropertyCellTemplateBuilder : CellTemplateBuilder
    {

        private readonly BinaryCell binaryCell;

        public BinaryPropertyCellTemplateBuilder(BinaryCell binaryCell)
        {
            this.binaryCell = binaryCell;
        }


        protected override string GetTemplateContent()
        {
            var content = new StringBuilder();

            content.Append("<TextBlock");

            content.Append(BuildDefaultProperties(false));
            // Display binding is one-way and passes "100" as the extra converter argument.
            content.Append(BuildControlProperty("Text", binaryCell.Content, "BinaryConverter", "100", BindingMode.OneWay));
            content.Append(" />");

            return content.ToString();
        }

        protected override string GetEditTemplateContent()
        {
            var content = new StringBuilder();

            content.Append("<TextBox");

            content.Append(BuildDefaultProperties(false));
            // Edit binding is two-way so text typed by the user flows back through
            // BinaryConverter, and it passes an empty string where the display template passes
            // "100".
            content.Append(BuildControlProperty("Text", binaryCell.Content, "BinaryConverter", string.Empty, BindingMode.TwoWay));
            content.Append(BuildControlProperty("VerticalScrollBarVisibility", "Auto"));
            content.Append(BuildControlProperty("HorizontalScrollBarVisibility", "Auto"));
            content.Append(BuildControlProperty("TextWrapping", TextWrapping.NoWrap.ToString()));
            // AcceptsReturn and AcceptsTab let Enter and Tab be typed into the text instead of
            // moving focus, which suits multi-line content.
            content.Append(BuildControlProperty("AcceptsReturn", true.ToString()));
            content.Append(BuildControlProperty("AcceptsTab", true.ToString()));

            // A missing or zero cell height falls back to 300, so a cell with Height 0 still gets
            // a usable editor.
            if (binaryCell.Height != null && binaryCell.Height != 0)
                content.Append(BuildControlProperty("Height", binaryCell.Height.ToString()));
            else
                content.Append(BuildControlProperty("Height", "300"));

            content.Append(" />");

            return content.ToString();
        }
    }
}
