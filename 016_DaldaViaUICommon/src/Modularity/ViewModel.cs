/*
 * Serves as the base view model, built on Freezable so it can hold dependency properties. It
 * raises PropertyChanged, implements IDataErrorInfo through the overridable Validate, and captures
 * the dispatcher of the thread that constructs it. Busy state is a list of named jobs: AddJob,
 * RemoveJob and RemoveAllJobs, under one lock, keep IsBusy true while the list is non-empty and
 * BusyReason set to a job name. IsBusyChanged fires when IsBusy flips and, if it has handlers, is
 * followed by a nested dispatcher pump, so the UI can repaint the busy state before the caller
 * continues.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Runtime.Serialization;
using System.Security.Permissions;
using System.Windows;
using System.Windows.Threading;
using DaldaVia.Common;

namespace DaldaVia.UI.Common.Modularity
{
    /// <summary>
    /// Serves as a base class for ViewModels
    /// Class is marked as serializable so it can be saved when using ClickOnce technology to deploy the client application
    /// </summary>
    [DataContract]
    public abstract class ViewModel : Freezable, INotifyPropertyChanged, IDataErrorInfo
    {
        public event EventHandler<EventArgs> IsBusyChanged;

        public event PropertyChangedEventHandler PropertyChanged;

        public static readonly DependencyProperty IsBusyProperty =
            DependencyProperty.Register("IsBusy", typeof(bool), typeof(ViewModel), new PropertyMetadata(false));

        public static readonly DependencyProperty BusyReasonProperty =
            DependencyProperty.Register("BusyReason", typeof(string), typeof(ViewModel), new PropertyMetadata(string.Empty));

        /// <summary>
        /// Names may repeat; each AddJob appends one entry, so the list acts as a counter per name.
        /// </summary>
        private List<string> jobList = new List<string>();

        /// <summary>
        /// Guards jobList together with IsBusy and BusyReason, so count checks and flag changes
        /// happen as one step.
        /// </summary>
        private object busyLock = new object();

        /// <summary>
        /// Queued callback that ends the nested frame pushed by DoEvents.
        /// </summary>
        private object ExitFrame(object f)
        {
            ((DispatcherFrame)f).Continue = false;
            return null;
        }

        [SecurityPermission(SecurityAction.Demand, Flags = SecurityPermissionFlag.UnmanagedCode)]
        protected void DoEvents()
        {
            try
            {
                DispatcherFrame frame = new DispatcherFrame();
                // Background priority is below input and render, so PushFrame first processes that
                // pending work and then the queued ExitFrame stops the frame and returns. Any
                // exception is swallowed.
                Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background, new DispatcherOperationCallback(ExitFrame), frame);
                Dispatcher.PushFrame(frame);
            }
            catch
            {
            }
        }

        public ViewModel()
        {
            // Records the dispatcher of the constructing thread for subclasses.
            this.Dispatcher = Dispatcher.CurrentDispatcher;
        }

        public bool IsBusy
        {
            get
            {
                return (bool)GetValue(IsBusyProperty);
            }

            private set
            {
                SetValue(IsBusyProperty, value);
            }
        }

        public string BusyReason
        {
            get
            {
                return (string)GetValue(BusyReasonProperty);
            }

            private set
            {
                SetValue(BusyReasonProperty, value);
            }
        }

        public void AddJob(string name)
        {
            lock (this.busyLock)
            {
                // Only the first job sets BusyReason. For example, AddJob("Load") then
                // AddJob("Save") shows "Load"; after RemoveJob("Load") the last remaining job,
                // "Save", is shown.
                if (jobList.Count == 0)
                {
                    this.BusyReason = name;
                }

                jobList.Add(name);

                // The event fires only on the false-to-true change, not for every added job.
                if (!IsBusy)
                {
                    this.IsBusy = true;
                    this.OnIsBusyChanged();
                }
            }
        }

        public void RemoveJob(string name)
        {
            lock (this.busyLock)
            {
                // List.Remove drops only the first matching entry, so a name added twice needs two
                // RemoveJob calls before IsBusy clears. Removing an unknown name only logs an
                // error with a stack trace.
                if (jobList.Contains(name))
                {
                    jobList.Remove(name);

                    if (jobList.Count == 0)
                    {
                        this.BusyReason = string.Empty;

                        this.IsBusy = false;
                        this.OnIsBusyChanged();
                    }
                    else
                    {
                        this.BusyReason = jobList.Last();
                    }
                }
                else
                {
                    Logger.Write(LogLevel.Error, () => { return string.Format("Item {0} could not be removed from job list.\r\n{1}", name, new StackTrace(true)); });
                }
            }
        }

        public void RemoveAllJobs(string name)
        {
            lock (busyLock)
            {
                if (this.jobList.Contains(name))
                {
                    // Removes every occurrence of the name, unlike RemoveJob, and then applies the
                    // same empty-list or last-job rule.
                    jobList.Remove(name);

                    while (jobList.Contains(name))
                    {
                        jobList.Remove(name);
                    }

                    if (jobList.Count == 0)
                    {
                        this.BusyReason = string.Empty;

                        this.IsBusy = false;
                        this.OnIsBusyChanged();
                    }
                    else
                    {
                        this.BusyReason = jobList.Last();
                    }
                }
                else
                {
                    Logger.Write(LogLevel.Error, () => { return string.Format("Item {0} could not be removed from job list.\r\n{1}", name, new StackTrace(true)); });
                }
            }
        }

        protected internal virtual void OnActivated()
        {
        }

        protected internal virtual void OnDeactivated()
        {
        }

        /// <summary>
        /// Overrides return an empty string (or null) for a valid property; the property is null
        /// when the error for the whole object is requested.
        /// </summary>
        protected virtual string Validate(string property) { return string.Empty; }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        protected virtual void OnIsBusyChanged()
        {
            if (IsBusyChanged != null)
            {
                IsBusyChanged(this, new EventArgs());
                // Pumps the dispatcher only when there are subscribers, after they have run.
                this.DoEvents();
            }
        }

        protected override Freezable CreateInstanceCore()
        {
            return null;
        }

        string IDataErrorInfo.this[string property]
        {
            get
            {
                // Each time bindings ask for a property's error, Error and IsValid are announced
                // as changed, so controls bound to them re-read the new state.
                this.OnPropertyChanged("Error");
                this.OnPropertyChanged("IsValid");

                return this.Validate(property);
            }
        }

        public virtual string Error
        {
            get
            {
                return this.Validate(null);
            }
        }

        public bool IsValid
        {
            get
            {
                // True when Validate(null) returns null or an empty string.
                return string.IsNullOrEmpty(this.Error);
            }
        }

        protected Dispatcher Dispatcher { get; private set; }
    }
}
