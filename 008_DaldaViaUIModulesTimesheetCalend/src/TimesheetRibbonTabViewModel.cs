/*
 * Keeps the timesheet ribbon tab in step with the shared calendar view model. Four view-mode flags
 * are derived from its CalendarViewMode and refreshed together whenever the model reports that
 * property changed. UpdateActionItems reconciles the action menu items against a data context's
 * model actions: it reuses items found by Tag, creates the missing ones, and lets each item's
 * enabled state decide whether it shows.
 */
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using DaldaVia.Data;
using DaldaVia.UI.Common;
using DaldaVia.UI.Common.Commands;
using DaldaVia.UI.Common.Composition;
using DaldaVia.UI.Common.Modularity;
using Telerik.Windows.Controls;

namespace DaldaVia.UI.Modules.TimesheetCalendar
{
    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class TimesheetRibbonTabViewModel : RibbonViewModel
    {
        /// <summary>
        /// A single converter instance is shared by every action item's visibility binding.
        /// </summary>
        private static BooleanToVisibilityConverter booleanToVisibilityConverter = new BooleanToVisibilityConverter();
        [ImportingConstructor]
        public TimesheetRibbonTabViewModel(TimesheetCalendarViewModel model)
        {
            Model = model;
            // Only CalendarViewMode changes matter here, and each one re-raises all four flag
            // properties.
            Model.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == "CalendarViewMode")
                {
                    SetViewMode();
                }
            };

            SetViewMode();
        }

        private TimesheetCalendarViewModel model;

        private ObservableCollection<RadMenuItem> actionItems = new ObservableCollection<RadMenuItem>();

        /// <summary>
        /// The value always comes from Model.CalendarViewMode, and the setter discards whatever a
        /// binding writes back.
        /// </summary>
        public bool DayViewModeIsActive
        {
            get { return Model.CalendarViewMode == CalendarViewMode.Day; }
            set { }
        }

        public bool WorkWeekViewModeIsActive
        {
            get { return Model.CalendarViewMode == CalendarViewMode.WorkWeek; }
            set { }
        }

        public bool WeekViewModeIsActive
        {
            get { return Model.CalendarViewMode == CalendarViewMode.Week; }
            set { }
        }

        public bool MonthViewModeIsActive
        {
            get { return Model.CalendarViewMode == CalendarViewMode.Month; }
            set { }
        }

        public UIElement CommandTarget => CompositionCatalog.Current.GetExportedValue<TimesheetCalendar>();

        public TimesheetCalendarViewModel Model
        {
            get { return model; }
            private set
            {
                model = value;
                OnPropertyChanged("Model");
            }
        }
        public ObservableCollection<RadMenuItem> Actions => actionItems;

        public void UpdateActionItems(IDataContext dataContext)
        {
            // Every item starts collapsed, and only the binding set below can show it again.
            foreach (RadMenuItem item in actionItems)
            {
                item.Visibility = Visibility.Collapsed;
            }

            // Drops items whose Tag matches no model action; ToList copies the matches first so
            // the collection is not changed while it is enumerated.
            actionItems.Where(ai => !dataContext.Model.Actions.Any(a => ai.Tag.Equals(a.Name))).ToList().ForEach(tr => actionItems.Remove(tr));
            // Actions are visited in order of their localized friendly name for the current UI
            // culture, so new items are appended in that order after the items already kept.
            foreach (var item in dataContext.Model.Actions.OrderBy(a => dataContext.Localizer.GetLocalizedFriendlyName(a, System.Globalization.CultureInfo.CurrentUICulture)))
            {
                // SingleOrDefault throws if two items carry the same Tag.
                var ai = actionItems.SingleOrDefault(a => a.Tag.Equals(item.Name));
                if (ai == null)
                {
                    ai = new RadMenuItem
                    {
                        Tag = item.Name,
                        Command = DaldaViaCommands.ExecuteAction,
                        CommandParameter = item.Name,
                        Header = dataContext.Localizer.GetLocalizedFriendlyName(item, System.Globalization.CultureInfo.CurrentUICulture),
                    };
                    // Targets the calendar, so ExecuteAction is routed and its CanExecute
                    // evaluated from the calendar, not from the ribbon.
                    ai.CommandTarget = CompositionCatalog.Current.GetExportedValue<TimesheetCalendar>().Calendar;
                    actionItems.Add(ai);
                }

                // Visibility follows the item's own IsEnabled, which WPF derives from the
                // command's CanExecute, so an action shows only while it can run; this replaces
                // the Collapsed value set above.
                ai.SetBinding(UIElement.VisibilityProperty, new Binding("IsEnabled")
                {
                    RelativeSource = new RelativeSource(RelativeSourceMode.Self),
                    Converter = booleanToVisibilityConverter
                });
            }
        }
        public void SetViewMode()
        {
            OnPropertyChanged("DayViewModeIsActive");
            OnPropertyChanged("WorkWeekViewModeIsActive");
            OnPropertyChanged("WeekViewModeIsActive");
            OnPropertyChanged("MonthViewModeIsActive");
        }
    }
}
