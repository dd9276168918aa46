/*
 * A SignalDetailItem with no logic of its own: hover, selection and click handling come from the
 * base class. The static constructor points the default style key at TagCloudItem, so its own
 * style and template apply.
 */
using System.Windows;
using System.Windows.Controls;

namespace DaldaVia.UI.Modules.TimesheetCalendar.Controls
{
    [TemplateVisualState(GroupName = "CommonStates", Name = "Normal")]
    [TemplateVisualState(GroupName = "CommonStates", Name = "MouseOver")]
    [TemplateVisualState(GroupName = "SelectionStates", Name = "Selected")]
    [TemplateVisualState(GroupName = "SelectionStates", Name = "Unselected")]
    public class TagCloudItem : SignalDetailItem
    {
        static TagCloudItem()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(TagCloudItem), new FrameworkPropertyMetadata(typeof(TagCloudItem)));
        }

        public TagCloudItem()
        {
        }
    }
}
