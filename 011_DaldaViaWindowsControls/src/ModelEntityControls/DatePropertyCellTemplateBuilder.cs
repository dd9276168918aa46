/*
 * Produces the XAML markup strings that a date cell uses in a grid: a read-only template built
 * around a DateTimeTextBlock and an edit template built around a DateSelector. Both strings start
 * from the base class's default properties and add date-specific attributes taken from the wrapped
 * DateCell. GetFormat supplies the display format the base class works with.
 */
using System.Text;
using System.Windows.Data;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.DataModel.View;

namespace DaldaVia.Windows.Controls.ModelEntityControls
{
    internal class DatePropertyCellTemplateBuilder : CellTemplateBuilder
    {
        /// <summary>
        /// Source of every value written into the markup; it is read each time a template string is
        /// built.
        /// </summary>
        private readonly DateCell dateCell;

        public DatePropertyCellTemplateBuilder(DateCell dateCell)
        {
            this.dateCell = dateCell;
            // Dates are right-aligned by default; callers can still override this after
            // construction, as the filter value control does by switching it to "Left".
            this.HorizontalAlignment = "Right";
        }

        /// <summary>
        /// Falls back to the standard .NET short date pattern "d" when the cell has no pattern, so
        /// a null or empty pattern never reaches formatting.
        /// </summary>
        public override string GetFormat()
        {
            if (string.IsNullOrEmpty(this.dateCell.DateTimeFormatPattern))
                return "d";
            else
                return this.dateCell.DateTimeFormatPattern;
        }

        protected override string GetTemplateContent()
        {
            StringBuilder templateContent = new StringBuilder();

            templateContent.Append("<controls:DateTimeTextBlock");

            templateContent.Append(this.BuildDefaultProperties(false));

            templateContent.Append(this.BuildControlProperty("DateTime", this.dateCell.Content));
            // The raw pattern is emitted here, not the "d" fallback from GetFormat, so an empty
            // pattern is passed through to the control as it is.
            templateContent.Append(this.BuildControlProperty("DateTimeFormatPattern", this.dateCell.DateTimeFormatPattern));
            templateContent.Append("/>");

            return templateContent.ToString();
        }

        protected override string GetEditTemplateContent()
        {
            StringBuilder templateContent = new StringBuilder();

            templateContent.Append("<controls:DateSelector");

            // Links the selector to the data context of the templated parent through the converter
            // resource, which must be available wherever this markup is loaded.
            templateContent.Append(this.BuildControlProperty("DataContextConnection", "{Binding RelativeSource={RelativeSource TemplatedParent}, Converter={StaticResource ApplicationPartDataContextConverter}}"));
            // Each optional attribute is appended only when its source value is non-null, so unset
            // options leave the control's own defaults in place.
            if (this.dateCell.DefaultDate != null)
            { templateContent.Append(this.BuildControlProperty("DefaultDate", this.dateCell.DefaultDate.ToString())); }
            if (this.dateCell.List != null)
            {
                templateContent.Append(this.BuildControlProperty("ListName", this.dateCell.List.ToString()));
                // Condition and ListDateProperty are emitted only together with ListName; without
                // a list they are ignored even when set.
                if (this.dateCell.Condition != null)
                {
                    templateContent.Append(this.BuildControlProperty("Condition", this.dateCell.Condition.ToString()));
                }
                if (this.dateCell.ListDateProperty != null)
                {
                    templateContent.Append(this.BuildControlProperty("ListDateProperty", this.dateCell.ListDateProperty.ToString()));
                }
            }
            templateContent.Append(this.BuildDefaultProperties(false));
            // Two-way binding lets a date picked in the selector be written back to the bound
            // content, unlike the one-way display in the read-only template.
            templateContent.Append(this.BuildControlProperty("Date", this.dateCell.Content, BindingMode.TwoWay));
            templateContent.Append(this.BuildControlProperty("DateSelectionMode", this.dateCell.DateSelectionMode.ToString()));
            templateContent.Append(this.BuildControlProperty("DateTimeFormatPattern", this.dateCell.DateTimeFormatPattern));
            templateContent.Append(" />");

            return templateContent.ToString();
        }
    }
}
