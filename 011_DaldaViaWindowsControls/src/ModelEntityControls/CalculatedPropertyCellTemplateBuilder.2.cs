/*
 * Reuses the text cell builder for a calculated value but hands back the display markup for
 * editing as well, so the edit form shows the same content.
 */
using DaldaVia.Data.DataModel.View;

namespace DaldaVia.Windows.Controls.ModelEntityControls {
    class CalculatedPropertyCellTemplateBuilder: TextPropertyCellTemplateBuilder {

        private TextCell textCell;

        public CalculatedPropertyCellTemplateBuilder(TextCell textCell)
            : base(textCell) {
                this.textCell = textCell;
        }

        protected override string GetEditTemplateContent() {
            return GetTemplateContent();
        }
    }
}
