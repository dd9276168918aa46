/*
 * Wraps a timesheet entity as a calendar item so the calendar can draw it: begin and end times are
 * read from the entity's members on every access, and selection is answered from the calendar view
 * model's shared selection state instead of being stored on the item.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DaldaVia.Data;
using DaldaVia.Data.DataModel;
using DaldaVia.UI.Common;
using DaldaVia.UI.Common.Commands;
using DaldaVia.UI.Common.Composition;
using Telerik.Windows.Controls;

namespace DaldaVia.UI.Modules.TimesheetCalendar
{
    public class TimesheetContainer : CalendarItemContainer
    {
        public TimesheetContainer(EntityObject timesheet)
        {
            Timesheet = timesheet;
        }

        public EntityObject Timesheet { get; private set; }
        /// <summary>
        /// True when the entity's ObjectUuid is in SelectedTimesheets, or when a selected template
        /// exists whose timesheet has the same ObjectUuid.
        /// </summary>
        public override bool IsSelected
        {
            get
            {
                return TimesheetCalendarViewModel.SelectedTimesheets.Contains(Timesheet.ObjectUuid) ||
                       (TimesheetCalendarViewModel.SelectedTemplateEntityObject != null && TimesheetCalendarViewModel.SelectedTemplateEntityObject.EntityObject.Timesheet.ObjectUuid == Timesheet.ObjectUuid);
            }
        }

        public override DateTime BeginTime
        {
            get
            {
                return (DateTime) Timesheet.GetMember("BeginTime", true);
            }

            set { }
        }

        public override DateTime EndTime
        {
            get
            {
                return (DateTime)Timesheet.GetMember("EndTime", true);
            }

            set { }
        }

        public override Decimal? DurationInHours => throw new NotImplementedException();
    }
}
