/*
 * Generates the XAML for a check box cell bound to a boolean value: a display form that only shows
 * the value and an edit form that writes it back. Both strings are built from the base builder's
 * default attributes and BuildControlProperty output, then wrapped and parsed by the base template
 * methods.
 */
using System;
using System.Linq;
using System.Text;

using System.Windows.Data;

using DaldaVia.Data.DataModel;
using DaldaVia.Data.DataModel.View;

using DaldaVia.UI.Common.Converters;

namespace DaldaVia.Windows.Controls.ModelEntityControls {
    class BooleanPropertyCellTemplateBuilder : CellTemplateBuilder {

        private readonly BooleanCell booleanCell;

        public BooleanPropertyCellTemplateBuilder(BooleanCell booleanCell) {
            this.booleanCell = booleanCell;
            // Centering only takes effect when Create also sets SetHorizontalAlignment, because
            // the base builder emits this attribute only under that flag.
            HorizontalAlignment = "Center";
        }

        protected override string GetTemplateContent() {
            var sbBooleanDataTemplate = new StringBuilder();

            string controlName = "CheckBox";
            sbBooleanDataTemplate.Append(String.Format("<{0}", controlName));
            // With hit testing and enabling turned off, clicks and keys cannot toggle the display
            // check box, so its state only follows the one-way IsChecked binding.
            sbBooleanDataTemplate.Append(" IsHitTestVisible=\"False\"");
            sbBooleanDataTemplate.Append(" IsEnabled=\"False\"");
            sbBooleanDataTemplate.Append(BuildDefaultProperties());

            sbBooleanDataTemplate.Append(BuildControlProperty("IsChecked", booleanCell.Content));

            // Close
            sbBooleanDataTemplate.Append(" />");
            return sbBooleanDataTemplate.ToString();
        }

        protected override string GetEditTemplateContent() {
            var sbBooleanDataTemplate = new StringBuilder();

            string controlName = "CheckBox";
            sbBooleanDataTemplate.Append(String.Format("<{0}", controlName));
            sbBooleanDataTemplate.Append(BuildDefaultProperties());

            sbBooleanDataTemplate.Append(BuildControlProperty("IsChecked", booleanCell.Content, BindingMode.TwoWay));

            // Optional values get a third, indeterminate state so null can be shown and entered;
            // mandatory ones keep two states.
            if (!Cell.IsMandatory) {
                sbBooleanDataTemplate.Append(BuildControlProperty("IsThreeState", "True"));
            }

            // Close
            sbBooleanDataTemplate.Append(" />");
            return sbBooleanDataTemplate.ToString();
        }

    }
}
