/*
 * Holds the state of the three-page signal cleanup wizard and carries the cleanup out. The
 * constructor seeds devices, dates and device from the shared calendar view model. Setting
 * SelectedDevice queries that device's chunks to fill SignalTypes and SignalTypeNames. Validate
 * sets Error for the current page. Cleanup turns the chosen range option into begin and end times
 * and asks the SignalTracker's named-pipe service to remove signals per signal entity. It retires
 * the device through the full data context only when the range is everything and DeleteDevice is
 * set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using DaldaVia.Data;
using DaldaVia.Data.QueryLanguage;
using DaldaVia.SignalStorage;
using DaldaVia.UI.Common;
using DaldaVia.UI.Common.Composition;
using DaldaVia.UI.Common.Interfaces;
using DaldaVia.UI.Common.WCF;
using DaldaVia.UI.Modules.TimesheetCalendar.Properties;
using DaldaVia.Windows.Controls.Wizard;

namespace DaldaVia.UI.Modules.TimesheetCalendar.SignalCleanup
{
    /// <summary>
    /// The signal cleanup wizard (device, range, confirmation): the signals of the chosen device and range are
    /// removed by the signal tracker, which owns the signal data, and the device is retired when asked for.
    /// </summary>
    public class SignalCleanupViewModel : WizardContentViewModel
    {
        private string error;
        private EntityObject selectedDevice;

        public SignalCleanupViewModel()
        {
            // This is the shared calendar view model, and its selected day seeds every date field,
            // so each range option starts on the day shown in the calendar.
            this.Calendar = CompositionCatalog.Current.GetExportedValue<TimesheetCalendarViewModel>();
            this.Devices = this.Calendar.Devices;
            this.BeginTime = this.Calendar.SelectedDay;
            // The default range is the whole selected day: day D at 00:00 to D+1 at 00:00, which
            // passes the range check in Validate.
            this.EndTime = this.Calendar.SelectedDay.AddDays(1);
            this.OlderThan = this.Calendar.SelectedDay;
            this.NewerThan = this.Calendar.SelectedDay;
            // The time range is the preset option, and the other three range flags start false.
            this.IsTimeRange = true;
            // This is set last and through the property, so LoadSignalTypes runs with Calendar
            // already assigned.
            this.SelectedDevice = this.Calendar.SelectedDevice;
        }

        public TimesheetCalendarViewModel Calendar { get; private set; }

        public List<EntityObject> Devices { get; private set; }

        public EntityObject SelectedDevice
        {
            get
            {
                return this.selectedDevice;
            }

            set
            {
                this.selectedDevice = value;
                this.OnPropertyChanged("SelectedDevice");
                // Every device change reloads the signal types, so they match the selected device;
                // a null device leaves both lists empty.
                this.LoadSignalTypes();
            }
        }

        /// <summary>
        /// Gets the signal entities the selected device has signals of.
        /// </summary>
        public List<Guid> SignalTypes { get; private set; }

        public List<string> SignalTypeNames { get; private set; }

        /// <summary>
        /// Cleanup checks IsTimeRange first, then IsNewerThan for the begin and IsOlderThan for the
        /// end; whatever is not chosen falls back to the storage's minimum or maximum signal date.
        /// </summary>
        public bool IsTimeRange { get; set; }

        public bool IsOlderThan { get; set; }

        public bool IsNewerThan { get; set; }

        public bool IsEverything { get; set; }

        public DateTime BeginTime { get; set; }

        public DateTime EndTime { get; set; }

        public DateTime OlderThan { get; set; }

        public DateTime NewerThan { get; set; }

        /// <summary>
        /// This only has an effect together with IsEverything (see Cleanup).
        /// </summary>
        public bool DeleteDevice { get; set; }

        public override string Error
        {
            get
            {
                return this.error;
            }

            set
            {
                this.error = value;
                this.OnPropertyChanged("Error");
            }
        }

        /// <summary>
        /// This always returns null, so no single property reports its own error; Validate sets the
        /// wizard-wide Error instead.
        /// </summary>
        public override string this[string columnName]
        {
            get { return null; }
        }

        /// <summary>
        /// The range must end after it begins; the signal tracker must run to remove signals.
        /// </summary>
        public override void Validate(Type type)
        {
            // Only the time-range option is checked, and an end equal to the begin counts as
            // invalid. Any other page type, or a passing check, clears the error left by an
            // earlier page.
            if (type == typeof(RangeSelection) && this.IsTimeRange && this.EndTime <= this.BeginTime)
            {
                this.Error = Resources.SignalCleanupRangeSelection_EndDateMustBeGreaterThanStartDate;
            }
            else if (type == typeof(Confirmation) && !ProcessHelper.IsApplicationAvailable("SignalTracker"))
            {
                // This is checked on the confirmation page because Cleanup sends its removal calls
                // to that process.
                this.Error = Resources.SignalCleanupConfirmation_SignalTrackerNotRunning;
            }
            else
            {
                this.Error = null;
            }
        }

        /// <summary>
        /// Removes the signals of every signal type of the device in the chosen range.
        /// </summary>
        public void Cleanup()
        {
            // For example, IsNewerThan with NewerThan = day D gives begin D and, with IsOlderThan
            // false, end SignalDateMaxValue; IsEverything leaves both ends at the storage limits.
            var beginTime = this.IsTimeRange ? this.BeginTime : this.IsNewerThan ? this.NewerThan : SignalStorageManager.SignalDateMinValue;
            var endTime = this.IsTimeRange ? this.EndTime : this.IsOlderThan ? this.OlderThan : SignalStorageManager.SignalDateMaxValue;
            // The pipe name is built from the tracker's service name; NetNamedPipeBinding only
            // reaches services on the local machine.
            var factory = new ChannelFactory<ISyncCleansingOrchestrator>(new NetNamedPipeBinding(), new EndpointAddress(IdentifierHelper.CreatePipeName("SignalTracker.SyncCleansingOrchestrator", true)));
            // One removal call is made per signal entity of the device, all through one client
            // inside WCFHelper.Using. An empty SignalTypes sends no call.
            WCFHelper.Using(factory, client => this.SignalTypes.ForEach(entity => client.RemoveSignalsWithinRange(beginTime, endTime, this.SelectedDevice.ObjectUuid, entity)));
            // This is only reached after every removal call returned, so a failing call leaves the
            // device as it is.
            if (this.DeleteDevice && this.IsEverything)
            {
                this.Calendar.SelectedDataContextConnection.FullDataContext.DbClient.DeprecateDevice(this.SelectedDevice.ObjectUuid);
            }
        }

        private void LoadSignalTypes()
        {
            // A fresh list is made each time, so a null device leaves no types from the previous
            // device.
            this.SignalTypes = new List<Guid>();
            if (this.SelectedDevice != null)
            {
                var dataContext = this.Calendar.SelectedDataContextConnection.DataContext;
                // Only each chunk's Entity relation identifier is used: chunks without one are
                // dropped, and an entity spread over many chunks is kept once.
                this.SignalTypes = dataContext.Select("From C In Chunk Where C.Device.DeviceUuid = @DeviceUuid Select C With (VersionInfoOnly)", new[] { new QueryParameter("@DeviceUuid", this.SelectedDevice.ObjectUuid) })
                    .Select(c => c.RelationIdentifiers["Entity"]).Where(e => e.HasValue).Select(e => e.Value).Distinct().ToList();
            }

            // Names come from the model by element guid and are sorted alphabetically; an entity
            // missing from the model gets no name, so this list can be shorter than SignalTypes.
            this.SignalTypeNames = this.Calendar.SelectedDataContextConnection.DataContext.Model.Entities.Where(e => this.SignalTypes.Contains(e.ElementGuid)).Select(e => e.Name).OrderBy(n => n).ToList();
            // Only the names are announced; SignalTypes raises no change notice of its own.
            this.OnPropertyChanged("SignalTypeNames");
        }
    }
}
