/*
 * Shows a calculated text value with the text cell's display markup in edit mode too, so the edit
 * view always looks exactly like the read view.
 */
using DaldaVia.Data.DataModel.View;

namespace DaldaVia.Windows.Controls.ModelEntityControls
{
    internal class CalculatedPropertyCellTemplateBuilder : TextPropertyCellTemplateBuilder
    {
        private TextCell textCell;

        public CalculatedPropertyCellTemplateBuilder(TextCell textCell)
            : base(textCell)
        {
            this.textCell = textCell;
        }

        protected override string GetEditTemplateContent()
        {
            return GetTemplateContent();
        }
    }
}
