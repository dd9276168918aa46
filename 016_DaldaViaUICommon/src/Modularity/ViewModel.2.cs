/*
 * Base view model that joins WPF dependency properties with INotifyPropertyChanged and
 * IDataErrorInfo. It also tracks named background jobs through a busy flag. AddJob and the two
 * RemoveJob methods keep a job list under a lock, and the list drives IsBusy and BusyReason.
 * IsBusyChanged is raised only when the list goes from empty to non-empty or back. When anyone
 * handles IsBusyChanged, the dispatcher queue is pumped so the busy state can render at once. All
 * validation passes through the overridable Validate method: Error calls it with null, the indexer
 * calls it with a property name, and IsValid is true when Error is null or empty.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using DaldaVia.Common;

using System.Windows;
using System.Windows.Threading;
using System.Security.Permissions;


namespace DaldaVia.UI.Common.Modularity
{
    /// <summary>
    /// Base class for all view models. Does notify views of changes and provides help manage 
    /// background jobs and simple validation features.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute()]
    public abstract class ViewModel : Freezable, INotifyPropertyChanged, IDataErrorInfo
    {
        /// <summary>
        /// Captures the dispatcher of the creating thread for subclasses. DoEvents below uses the
        /// current thread's dispatcher instead.
        /// </summary>
        public ViewModel()
        {
            this.Dispatcher = Dispatcher.CurrentDispatcher;
        }

        /// <summary>
        /// The setter is private, so IsBusy and BusyReason change only through the job methods.
        /// Both are dependency properties, so those methods must run on the thread that created the
        /// view model.
        /// </summary>
        public bool IsBusy
        {
            get
            {
                return (bool)this.GetValue(IsBusyProperty);
            }
            private set
            {
                this.SetValue(IsBusyProperty, value);
            }
        }
        
        public static readonly DependencyProperty IsBusyProperty =
            DependencyProperty.Register("IsBusy", typeof(bool), typeof(ViewModel), new PropertyMetadata(false));
        
        public event EventHandler<EventArgs> IsBusyChanged;
        
        public string BusyReason
        {
            get
            {
                return (string)this.GetValue(BusyReasonProperty);
            }
            private set
            {
                this.SetValue(BusyReasonProperty, value);
            }
        }

        public static readonly DependencyProperty BusyReasonProperty =
            DependencyProperty.Register("BusyReason", typeof(string), typeof(ViewModel), new PropertyMetadata(string.Empty));

        /// <summary>
        /// May hold the same name more than once. The lock below guards it.
        /// </summary>
        private List<String> jobList = new List<string>();
        
        private object busyLock = new object();

        public void AddJob(string name)
        {
            lock (this.busyLock)
            {
                // BusyReason is set only for the first job. Later jobs leave it unchanged until a
                // removal happens.
                if (this.jobList.Count == 0)
                {
                    this.BusyReason = name;
                }
                this.jobList.Add(name);
                
                // The event fires only on the change from not busy to busy, not for each job
                // added.
                if (!this.IsBusy)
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
                // List.Remove drops only the first matching entry. After AddJob("A"), AddJob("B"),
                // AddJob("A"), RemoveJob("A") leaves [B, A] with BusyReason "A".
                if (this.jobList.Contains(name))
                {
                    this.jobList.Remove(name);
                    if (this.jobList.Count == 0)
                    {
                        this.BusyReason = string.Empty;
                        this.IsBusy = false;
                        this.OnIsBusyChanged();
                    }
                    else
                    {
                        // The reason becomes the most recently added job that remains. It is not
                        // restored to the one shown before.
                        this.BusyReason = this.jobList.Last();
                    }
                }
                else
                {
                    // Removing an unknown name changes no state and only logs a warning.
                    Logger.Write(LogLevel.Warning, "Item {0} could not be removed from job list.", name);
                }
            }
        }

        /// <summary>
        /// Removes every occurrence of name. For [A, B, A], RemoveAllJobs("A") leaves [B] with
        /// BusyReason "B".
        /// </summary>
        public void RemoveAllJobs(string name)
        {
            lock (this.busyLock)
            {
                if (this.jobList.Contains(name))
                {
                    this.jobList.Remove(name);
                    while (this.jobList.Contains(name))
                    {
                        this.jobList.Remove(name);
                    }
                    if (this.jobList.Count == 0)
                    {
                        this.BusyReason = string.Empty;
                        this.IsBusy = false;
                        this.OnIsBusyChanged();
                    }
                    else
                    {
                        this.BusyReason = this.jobList.Last();
                    }
                }
                else
                {
                    Logger.Write(LogLevel.Warning, "Item {0} could not be removed from job list.", name);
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
        /// Overrides return an error message for property, or for the whole object when property is
        /// null. Null or empty means valid.
        /// </summary>
        protected virtual string Validate(string property)
        {
            return string.Empty;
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
                return string.IsNullOrEmpty(this.Error);
            }
        }

        /// <summary>
        /// Each query raises change notices for Error and IsValid first, so bound indicators are
        /// read again whenever a binding validates a property.
        /// </summary>
        string System.ComponentModel.IDataErrorInfo.this[string property]
        {
            get 
            {
                // validation has changed, refresh dependent properties
                this.OnPropertyChanged("Error");
                this.OnPropertyChanged("IsValid");

                // defer the actual work to the property implementation
                return this.Validate(property);
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// The message pump runs only when there are subscribers. It runs while the job lock is
        /// still held, so posted work may reenter these methods on the same thread.
        /// </summary>
        protected virtual void OnIsBusyChanged()
        {
            if (this.IsBusyChanged != null)
            {
                this.IsBusyChanged.Invoke(this, new EventArgs());

                this.DoEvents();
            }
        }

        /// <summary>
        /// This method processes all Windows messages currently in the message queue.  
        /// </summary>
        [SecurityPermission(SecurityAction.Demand, Flags = SecurityPermissionFlag.UnmanagedCode)]
        protected void DoEvents()
        {
            try
            {
                // A Background-priority callback clears the frame's Continue flag. PushFrame
                // therefore returns only after all higher-priority queued work, such as layout and
                // rendering, has run.
                DispatcherFrame frame = new DispatcherFrame();
                Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background,
                      new DispatcherOperationCallback(ExitFrame), frame);
                
                // Any exception raised during the nested loop is swallowed.
                Dispatcher.PushFrame(frame);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Ends the nested frame started by DoEvents.
        /// </summary>
        private object ExitFrame(object f)
        {
            ((DispatcherFrame)f).Continue = false;
            return null;
        }

        protected Dispatcher Dispatcher { get; private set; }

        /// <summary>
        /// Freezable requires this override. It returns no new instance.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return null;
        }
    }
}
