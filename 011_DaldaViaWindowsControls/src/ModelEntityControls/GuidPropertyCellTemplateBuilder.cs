/*
 * Produces the XAML for a GUID column: a TextBlock bound to the cell's content path for display,
 * and a TextBox bound two-way through a converter resource named GuidConverter for editing.
 */
namespace DaldaVia.Windows.Controls.ModelEntityControls
{
    using System.Text;
    using System.Windows.Data;
    using DaldaVia.Data.DataModel.View;

    internal class GuidPropertyCellTemplateBuilder : CellTemplateBuilder
    {
        #region Fields

        private GuidCell guidCell;

        #endregion

        #region Ctors

        public GuidPropertyCellTemplateBuilder(GuidCell guidCell)
        {
            this.guidCell = guidCell;
        }

        #endregion

        #region Overrides

        protected override string GetTemplateContent()
        {
            StringBuilder xamlStringBuilder = new StringBuilder();

            xamlStringBuilder.Append("<TextBlock");
            xamlStringBuilder.Append(BuildDefaultProperties());
            xamlStringBuilder.Append(BuildControlProperty("Text", this.guidCell.Content));
            xamlStringBuilder.Append(" />");

            return xamlStringBuilder.ToString();
        }

        protected override string GetEditTemplateContent()
        {
            StringBuilder xamlStringBuilder = new StringBuilder();

            xamlStringBuilder.Append("<TextBox");
            xamlStringBuilder.Append(BuildDefaultProperties());
            // The edit snippet needs a resource named GuidConverter in scope wherever this XAML is
            // parsed.
            xamlStringBuilder.Append(BuildControlProperty("Text", this.guidCell.Content, "GuidConverter", string.Empty, BindingMode.TwoWay));
            xamlStringBuilder.Append(" />");

            return xamlStringBuilder.ToString();
        }

        #endregion
    }
}
