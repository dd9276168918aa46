/*
 * Chooses the template for each calendar button. Date buttons whose date is in the enclosing
 * DateSelector's HighlightDates get HighlightTemplate, and Saturday or Sunday dates get
 * WeekendTemplate. Every other case, including buttons that are not dates, falls back to
 * DefaultTemplate.
 */
using System;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Calendar;
using System.Windows;
using System.Windows.Controls;

namespace DaldaVia.Windows.Controls
{
    public class DateSelectorTemplateSelector : DataTemplateSelector
    {
        public DataTemplate DefaultTemplate { get; set; }
        public DataTemplate WeekendTemplate { get; set; }
        public DataTemplate HighlightTemplate { get; set; }
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item is CalendarButtonContent)
            {
                var content = item as CalendarButtonContent;

                if (content.ButtonType == CalendarButtonType.Date)
                {

                    var isHighlightDate = false;

                    // The owning DateSelector is found by walking up from the container. If none
                    // is found, the date counts as not highlighted, so only the weekend rule can
                    // apply.
                    var dateSelector = container.ParentOfType<DateSelector>();
                    if (dateSelector != null)
                    {
                        isHighlightDate = dateSelector.HighlightDates.Contains(content.Date);
                    }

                    // Highlight wins over weekend, so a highlighted Saturday gets
                    // HighlightTemplate. If HighlightTemplate is null, a highlighted date falls
                    // through to the weekend check.
                    if (HighlightTemplate != null && isHighlightDate)
                    {
                        return HighlightTemplate;
                    }
                    else if (WeekendTemplate != null)
                    {
                        if (content.Date.DayOfWeek == DayOfWeek.Saturday || content.Date.DayOfWeek == DayOfWeek.Sunday)
                        {
                            return WeekendTemplate;
                        }
                    }
                }
            }

            // Also reached when WeekendTemplate is null or the date is a weekday, and
            // DefaultTemplate may itself be null.
            return DefaultTemplate;
        }
    }
}
