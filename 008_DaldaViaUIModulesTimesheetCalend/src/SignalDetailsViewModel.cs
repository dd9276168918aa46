using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading;
using DaldaVia.Data.DataModel;
using DaldaVia.SignalProcessing;
using DaldaVia.SignalProcessing.Details;
using DaldaVia.UI.Common.Modularity;
using DaldaVia.UI.Modules.TimesheetCalendar.Controls;
using DaldaVia.UI.Modules.TimesheetCalendar.Options;

namespace DaldaVia.UI.Modules.TimesheetCalendar
{
    /// <summary>
    /// The signal details of the calendar: the details selected per detail type (the SignalType of the detail
    /// controls), and the signals of the selected day and device that hold the selected details.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class SignalDetailsViewModel : ViewModel
    {
        /// <summary>
        /// The detail types of the signal details view.
        /// </summary>
        public static readonly string[] DetailTypes = { "Applications", "Files", "Windows", "Keywords", "LAN", "WLAN" };

        private CancellationTokenSource detailCancellation;
        private CancellationTokenSource lookupCancellation;
        private List<SignalContainer> lookupSignals;

        [ImportingConstructor]
        public SignalDetailsViewModel(TimesheetCalendarViewModel timesheetCalendarViewModel)
        {
            this.TimesheetCalendarViewModel = timesheetCalendarViewModel;
            this.SelectedSignalDetailsPerType = DetailTypes.ToDictionary(t => t, t => new List<object>());
            this.SignalDetailsPerType = DetailTypes.ToDictionary(t => t, t => new SignalDetailGroupContainer());
            timesheetCalendarViewModel.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == "SelectedDay" || e.PropertyName == "SelectedDevice")
                {
                    this.LoadSignalDetails();
                }
            };
        }

        public TimesheetCalendarViewModel TimesheetCalendarViewModel { get; private set; }

        /// <summary>
        /// Gets the selected details (ranked words, ranking tree nodes) per detail type.
        /// </summary>
        public Dictionary<string, List<object>> SelectedSignalDetailsPerType { get; private set; }

        /// <summary>
        /// Gets the details (word rankings, the file tree) of the selected day and device per detail type.
        /// </summary>
        public Dictionary<string, SignalDetailGroupContainer> SignalDetailsPerType { get; private set; }

        public IEnumerable<object> SelectedSignalDetails
        {
            get { return this.SelectedSignalDetailsPerType.Values.SelectMany(v => v); }
        }

        /// <summary>
        /// Gets the signals of the selected day and device that hold the selected details.
        /// </summary>
        public List<SignalContainer> LookupSignals
        {
            get
            {
                return this.lookupSignals;
            }

            private set
            {
                this.lookupSignals = value;
                this.OnPropertyChanged("LookupSignals");
            }
        }

        /// <summary>
        /// Requests the details of every detail type for the selected day of the selected device.
        /// </summary>
        public void LoadSignalDetails()
        {
            if (this.detailCancellation != null)
            {
                this.detailCancellation.Cancel();
            }

            foreach (var container in this.SignalDetailsPerType.Values)
            {
                container.Signals = null;
            }

            var calendar = this.TimesheetCalendarViewModel;
            if (calendar.ProcessingManager == null || calendar.SelectedDevice == null)
            {
                return;
            }

            this.detailCancellation = new CancellationTokenSource();
            var token = this.detailCancellation.Token;
            var request = new SignalDetailRequest(
                DetailTypes,
                new MultiDuration(calendar.SelectedDay, calendar.SelectedDay.AddDays(1).AddTicks(-1)),
                calendar.SelectedDevice.ObjectUuid,
                Priority.High,
                token,
                (name, detail) => this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (!token.IsCancellationRequested)
                    {
                        this.SignalDetailsPerType[name].Signals = detail;
                    }
                })));

            calendar.ProcessingManager.Request(new ProcessingRequest(new SignalTrackRequest[0], new[] { request }, new SignalLookupRequest[0], calendar.Devices.Select(d => d.ObjectUuid).ToArray(), ProcessingConfigurationProvider.GetConfiguration()));
        }

        /// <summary>
        /// Looks up the signals holding the selected details of the type (of every type with a selection when
        /// several are selected) on the selected day of the selected device.
        /// </summary>
        public void LoadSignalLookup(string type, bool multiSelection)
        {
            if (this.lookupCancellation != null)
            {
                this.lookupCancellation.Cancel();
            }

            var calendar = this.TimesheetCalendarViewModel;
            var types = multiSelection ? this.SelectedSignalDetailsPerType.Where(p => p.Value.Count > 0).Select(p => p.Key).ToArray() : new[] { type };
            var requests = types.Where(t => this.SelectedSignalDetailsPerType[t].Count > 0).ToArray();
            var signals = new List<SignalContainer>();
            this.LookupSignals = signals;
            if (requests.Length == 0 || calendar.ProcessingManager == null || calendar.SelectedDevice == null)
            {
                return;
            }

            this.lookupCancellation = new CancellationTokenSource();
            var token = this.lookupCancellation.Token;
            var duration = new MultiDuration(calendar.SelectedDay, calendar.SelectedDay.AddDays(1).AddTicks(-1));
            var lookupRequests = requests.Select(t => new SignalLookupRequest(
                t,
                this.SelectedSignalDetailsPerType[t].Select(GetKey).ToArray(),
                duration,
                calendar.SelectedDevice.ObjectUuid,
                Priority.High,
                token,
                result => this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (!token.IsCancellationRequested)
                    {
                        signals.AddRange(result.Select(s => new SignalContainer(s)));
                        this.OnPropertyChanged("LookupSignals");
                    }
                })))).ToArray();

            calendar.ProcessingManager.Request(new ProcessingRequest(new SignalTrackRequest[0], new SignalDetailRequest[0], lookupRequests, calendar.Devices.Select(d => d.ObjectUuid).ToArray(), ProcessingConfigurationProvider.GetConfiguration()));
        }

        private static string GetKey(object detail)
        {
            var word = detail as RankedWord;
            if (word != null)
            {
                return word.Word;
            }

            var tree = detail as RankingTree;
            return tree != null ? tree.Key : detail.ToString();
        }
    }
}
