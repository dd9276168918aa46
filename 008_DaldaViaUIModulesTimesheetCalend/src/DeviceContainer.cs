/*
 * View model that groups signal group containers by string key under a single day.
 */
using System.Collections.Generic;
using DaldaVia.UI.Common.Modularity;

namespace DaldaVia.UI.Modules.TimesheetCalendar
{
    public class DeviceContainer : ViewModel
    {
        Dictionary<string, SignalGroupContainer> signalGroups;
        public DeviceContainer(Day day)
        {
            Day = day;
            SignalGroups = new Dictionary<string, SignalGroupContainer>();
        }
        public Day Day { get; private set; }

        public Dictionary<string, SignalGroupContainer> SignalGroups
        {
            get { return signalGroups; }
            // Only replacing the whole dictionary raises a change event; adding or removing
            // entries inside it does not.
            set { signalGroups = value;  OnPropertyChanged("SignalGroups"); }
        }
    }
}
