/*
 * Backs the timesheet ribbon tab as one shared view model wrapping TimesheetCalendarViewModel.
 * Whenever the calendar's CalendarViewMode changes, it re-raises change notifications for four
 * view-mode flags so the ribbon toggles follow the calendar. UpdateActionItems syncs a menu item
 * collection with the actions of a data context's model, keyed by action name, and targets each
 * item's command at the calendar control taken from the composition catalog.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using DaldaVia.Data;
using DaldaVia.Data.DataModel.Actions;
using DaldaVia.UI.Common;
using DaldaVia.UI.Common.Commands;
using DaldaVia.UI.Common.Composition;
using DaldaVia.UI.Common.Controls;
using DaldaVia.UI.Common.Localization;
using Telerik.Windows.Controls;
using System.Collections.Generic;
using DaldaVia.UI.Common.Modularity;

namespace DaldaVia.UI.Modules.TimesheetCalendar
{
    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class TimesheetRibbonTabViewModel : RibbonViewModel
    {
        private TimesheetCalendarViewModel model;

        [ImportingConstructor()]
        public TimesheetRibbonTabViewModel(TimesheetCalendarViewModel model)
        {
            Model = model;
            // Only a CalendarViewMode change republishes the flags; the call after the
            // subscription covers the mode already set.
            Model.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == "CalendarViewMode")
                {
                    SetViewMode();
                }
            };
            SetViewMode();
        }

        /// <summary>
        /// Setters ignore writes, so a two-way bound toggle cannot change the mode; each flag is
        /// only a comparison with the model's current mode.
        /// </summary>
        public Boolean DayViewModeIsActive { get { return Model.CalendarViewMode == CalendarViewMode.Day; } set { } }
        public Boolean WorkWeekViewModeIsActive { get { return Model.CalendarViewMode == CalendarViewMode.WorkWeek; } set { } }
        public Boolean WeekViewModeIsActive { get { return Model.CalendarViewMode == CalendarViewMode.Week; } set { } }
        public Boolean MonthViewModeIsActive { get { return Model.CalendarViewMode == CalendarViewMode.Month; } set { } }

        public UIElement CommandTarget { get { return CompositionCatalog.Current.GetExportedValue<TimesheetCalendar>(); } }

        public TimesheetCalendarViewModel Model
        {
            get { return model; }
            private set
            {
                model = value;
                this.OnPropertyChanged("Model");
            }
        }

        public ObservableCollection<RadMenuItem> Actions { get { return actionItems; } }
        ObservableCollection<RadMenuItem> actionItems = new ObservableCollection<RadMenuItem>();
        /// <summary>
        /// Static, so one converter instance serves the visibility bindings of every menu item.
        /// </summary>
        static BooleanToVisibilityConverter booleanToVisibilityConverter = new BooleanToVisibilityConverter();

        /// <summary>
        /// Example: items tagged A and B with model actions B and C keep B, remove A and append a
        /// new item for C; new items follow localized-name order after the kept ones.
        /// </summary>
        public void UpdateActionItems(IDataContext dataContext)
        {
            // hide all existing actions
            foreach (var item in actionItems)
            {
                item.Visibility = Visibility.Collapsed;
            }

            // remove actions that are no longer available for the model 
            (from ai in actionItems
             where !dataContext.Model.Actions.Any(a => ai.Tag != null && ai.Tag.Equals(a.Name))
             select ai).ToList().ForEach(tr => actionItems.Remove(tr));

            // add missing or update existing actions
            foreach (ModelAction ac in dataContext.Model.Actions.OrderBy(a => dataContext.Localizer.GetLocalizedFriendlyName(a, CultureInfo.CurrentUICulture)))
            {
                var mia = actionItems.SingleOrDefault(ai => ai.Tag.Equals(ac.Name));
                if (mia == null)
                {
                    mia = new RadMenuItem { Tag = ac.Name, Command = DaldaViaCommands.ExecuteAction, CommandParameter = ac.Name, Header = dataContext.Localizer.GetLocalizedFriendlyName(ac, CultureInfo.CurrentUICulture) };
                    mia.CommandTarget = CompositionCatalog.Current.GetExportedValue<TimesheetCalendar>().Calendar;
                    actionItems.Add(mia);
                }
                // Applied to new and kept items alike; the binding replaces the Collapsed value
                // set above, so each item shows only while it is enabled.
                mia.SetBinding(RadMenuItem.VisibilityProperty, new Binding("IsEnabled") { RelativeSource = new RelativeSource(RelativeSourceMode.Self), Converter = booleanToVisibilityConverter });
            }
        }

        public void SetViewMode()
        {
            this.OnPropertyChanged("DayViewModeIsActive");
            this.OnPropertyChanged("WorkWeekViewModeIsActive");
            this.OnPropertyChanged("WeekViewModeIsActive");
            this.OnPropertyChanged("MonthViewModeIsActive");
        }
    }
}
