/*
 * Presents one timesheet entity as a calendar item. Begin and end times are read live from the
 * entity, and the selection state is worked out on each read from the selection data held by
 * TimesheetCalendarViewModel rather than stored on the container.
 */
using System;
using DaldaVia.Data;
using DaldaVia.UI.Modules;

namespace DaldaVia.UI.Modules.TimesheetCalendar
{
    public class TimesheetContainer : CalendarItemContainer
    {
        public TimesheetContainer(EntityObject timesheet)
        {
            Timesheet = timesheet;
        }

        public EntityObject Timesheet { get; private set; }
        public override Boolean IsSelected
        {
            get
            {
                // True when the timesheet's UUID is among the selected timesheets, or when the
                // selected template's timesheet has the same UUID; a null template skips the
                // second test.
                return TimesheetCalendarViewModel.SelectedTimesheets.Contains(Timesheet.ObjectUuid) ||
                       (TimesheetCalendarViewModel.SelectedTemplateEntityObject != null &&
                        TimesheetCalendarViewModel.SelectedTemplateEntityObject.EntityObject.Timesheet.ObjectUuid == Timesheet.ObjectUuid);
            }
        }

        /// <summary>
        /// Readonly, just an accessor to inner EntityObject. Cannot be set.
        /// </summary>
        public override DateTime BeginTime
        {
            get { return (DateTime)Timesheet.GetMember("BeginTime", true); }
            set { }
        }

        /// <summary>
        /// Readonly, just an accessor to inner EntityObject. Cannot be set.
        /// </summary>
        public override DateTime EndTime
        {
            get { return (DateTime)Timesheet.GetMember("EndTime", true); }
            set { }
        }
    }
}
