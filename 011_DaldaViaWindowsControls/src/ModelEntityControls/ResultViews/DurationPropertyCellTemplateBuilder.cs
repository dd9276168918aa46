/*
 * Builds the XAML for a duration column's cells. The read-only view is a right-aligned TextBlock
 * that shows only the begin time. The edit view is a DurationSelector that binds begin and end
 * time two-way and gets its data context connection through a converter on the templated parent.
 */
namespace DaldaVia.Windows.Controls.ModelEntityControls.ResultViews
{
    using System.Text;
    using System.Windows.Controls;
    using System.Windows.Data;
    using DaldaVia.Data;
    using DaldaVia.Data.DataModel.View;

    internal class DurationPropertyCellTemplateBuilder : CellTemplateBuilder
    {
        /// <summary>
        /// Supplies the bound begin and end time paths and the EditDuration setting used by both
        /// templates.
        /// </summary>
        private DurationCell durationCell;

        public DurationPropertyCellTemplateBuilder(DurationCell durationCell)
        {
            this.durationCell = durationCell;
            // Set in the constructor so both templates pick it up through BuildDefaultProperties.
            this.HorizontalAlignment = "Right";
        }

        protected override string GetTemplateContent()
        {
            var template = new StringBuilder();
            template.Append("<TextBlock");
            template.Append(this.BuildDefaultProperties(false));
            // Bound one-way because the display template never writes back; the end time is not
            // shown here.
            template.Append(this.BuildControlProperty("Text", this.durationCell.BeginTime, BindingMode.OneWay));
            template.Append(" />");

            return template.ToString();
        }

        protected override string GetEditTemplateContent()
        {
            var template = new StringBuilder();
            template.Append("<controls:DurationSelector");
            // DataContextConnection is bound before the other properties.
            template.Append(this.BuildControlProperty("DataContextConnection", "{Binding RelativeSource={RelativeSource TemplatedParent}, Converter={StaticResource ApplicationPartDataContextConverter}}"));
            template.Append(this.BuildDefaultProperties(false));
            template.Append(this.BuildControlProperty("BeginDateTime", this.durationCell.BeginTime, BindingMode.TwoWay));
            template.Append(this.BuildControlProperty("EndDateTime", this.durationCell.EndTime, BindingMode.TwoWay));
            template.Append(this.BuildControlProperty("EditDuration", this.durationCell.EditDuration));
            template.Append(" />");

            return template.ToString();
        }
    }
}
