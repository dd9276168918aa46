using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Security.Permissions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;
using DaldaVia.Common;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.DataModel.View;
using DaldaVia.UI.Common.Events;
using DaldaVia.UI.Modules.Timesheet.Events.Presentation;

namespace DaldaVia.UI.Common.Modularity
{
    /// <summary>
    /// Base of the parts the shell opens in a document pane or a window (lists, forms, report
    /// viewers, web pages): the data context connection they work on, the configuration they are
    /// loaded with, a header, the busy state of their running jobs, and the close handshake
    /// (OnClosing, then OnClosed). A part is told when the data model of its connection changes.
    /// </summary>
    public class ApplicationPart : ContentControl
    {
        public static readonly DependencyProperty DataContextConnectionProperty =
            DependencyProperty.Register("DataContextConnection", typeof(DataContextConnection), typeof(ApplicationPart), new PropertyMetadata(null, OnDataContextConnectionPropertyChanged));

        public static readonly DependencyProperty HeaderProperty =
            DependencyProperty.Register("Header", typeof(object), typeof(ApplicationPart), new PropertyMetadata(null, OnHeaderPropertyChanged));

        public static readonly DependencyProperty IsBusyProperty =
            DependencyProperty.Register("IsBusy", typeof(bool), typeof(ApplicationPart), new PropertyMetadata(false));

        public static readonly DependencyProperty BusyReasonProperty =
            DependencyProperty.Register("BusyReason", typeof(string), typeof(ApplicationPart), new PropertyMetadata(string.Empty));

        public static readonly DependencyProperty BusyContentProperty =
            DependencyProperty.Register("BusyContent", typeof(object), typeof(ApplicationPart), new PropertyMetadata(null));

        private readonly List<string> jobList = new List<string>();

        private readonly object busyLock = new object();

        public ApplicationPart()
        {
            this.DefaultDockPosition = DockPosition.Document;
            EventAggregator.Instance.GetEvent<ModelUpdatedEvent>().Subscribe(this.ModelUpdated, ThreadOption.UIThread);
        }

        public event EventHandler<EventArgs> DataContextConnectionChanged;

        public event EventHandler<EventArgs> IsBusyChanged;

        public DataContextConnection DataContextConnection
        {
            get { return (DataContextConnection)GetValue(DataContextConnectionProperty); }
            set { SetValue(DataContextConnectionProperty, value); }
        }

        public object Header
        {
            get { return GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }

        public bool IsBusy
        {
            get { return (bool)GetValue(IsBusyProperty); }
            private set { SetValue(IsBusyProperty, value); }
        }

        public string BusyReason
        {
            get { return (string)GetValue(BusyReasonProperty); }
            private set { SetValue(BusyReasonProperty, value); }
        }

        /// <summary>
        /// What the part shows while it is busy, when the job that runs gave one (null otherwise).
        /// </summary>
        public object BusyContent
        {
            get { return GetValue(BusyContentProperty); }
            private set { SetValue(BusyContentProperty, value); }
        }

        /// <summary>
        /// Where the part opens when the caller names no dock position.
        /// </summary>
        public DockPosition DefaultDockPosition { get; set; }

        public virtual void LoadConfiguration(ConfigurationViewModel configuration)
        {
        }

        /// <summary>
        /// The size of the window the part opens in; NaN leaves the window's own size.
        /// </summary>
        public virtual Size GetDefaultWindowSize()
        {
            return new Size(double.NaN, double.NaN);
        }

        /// <summary>
        /// Asked before the part is closed; false keeps it open.
        /// </summary>
        public virtual bool OnClosing()
        {
            return true;
        }

        public virtual void OnClosed()
        {
            this.UnsubscribeEvents();
        }

        public virtual void UnsubscribeEvents()
        {
            EventAggregator.Instance.GetEvent<ModelUpdatedEvent>().Unsubscribe(this.ModelUpdated);
        }

        /// <summary>
        /// A job without a name: the part only counts it.
        /// </summary>
        public void AddJob()
        {
            this.AddJob(string.Empty);
        }

        /// <summary>
        /// A named job whose busy content (a text block "Saving", say) the part shows while it runs.
        /// </summary>
        public void AddJob(string name, object busyContent)
        {
            this.BusyContent = busyContent;
            this.AddJob(name);
        }

        public void AddJob(string name)
        {
            lock (this.busyLock)
            {
                if (this.jobList.Count == 0)
                {
                    this.BusyReason = name;
                }

                this.jobList.Add(name);

                if (!this.IsBusy)
                {
                    this.IsBusy = true;
                    this.OnIsBusyChanged();
                }
            }
        }

        public void RemoveJob()
        {
            this.RemoveJob(string.Empty);
        }

        public void RemoveJob(string name)
        {
            lock (this.busyLock)
            {
                if (this.jobList.Remove(name))
                {
                    if (this.jobList.Count == 0)
                    {
                        this.BusyReason = string.Empty;
                        this.BusyContent = null;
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
                    Logger.Write(LogLevel.Error, () => string.Format("Item {0} could not be removed from job list.\r\n{1}", name, new StackTrace(true)));
                }
            }
        }

        /// <summary>
        /// The data model has changed (published as ModelUpdatedEvent).
        /// </summary>
        protected virtual void OnModelHasChanged()
        {
        }

        protected virtual void OnHeaderChanged(DependencyPropertyChangedEventArgs e)
        {
        }

        protected virtual void OnDataContextConnectionChanged()
        {
            var handler = this.DataContextConnectionChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        protected virtual void OnIsBusyChanged()
        {
            var handler = this.IsBusyChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
                this.DoEvents();
            }
        }

        /// <summary>
        /// True when Return (or F5) should save the part: not for a key already handled, a text box
        /// that takes new lines, or a button, where the key keeps its own meaning.
        /// </summary>
        protected bool HandleEnterKey(object sender, KeyEventArgs e)
        {
            if (e.Handled)
            {
                return false;
            }

            if (e.Key == Key.F5)
            {
                return true;
            }

            if (e.Key != Key.Return)
            {
                return false;
            }

            var textBox = e.OriginalSource as TextBoxBase;
            if (textBox != null && textBox.AcceptsReturn)
            {
                return false;
            }

            return !(e.OriginalSource is ButtonBase);
        }

        /// <summary>
        /// Gives the focus back to a control that lost it by being disabled while the part was busy,
        /// once it is enabled again; the handler then removes itself.
        /// </summary>
        protected void FocusedElement_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var element = (UIElement)sender;
            if (element.IsEnabled)
            {
                element.IsEnabledChanged -= this.FocusedElement_IsEnabledChanged;
                element.Focus();
            }
        }

        [SecurityPermission(SecurityAction.Demand, Flags = SecurityPermissionFlag.UnmanagedCode)]
        protected void DoEvents()
        {
            try
            {
                DispatcherFrame frame = new DispatcherFrame();
                Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background, new DispatcherOperationCallback(f =>
                {
                    ((DispatcherFrame)f).Continue = false;
                    return null;
                }), frame);
                Dispatcher.PushFrame(frame);
            }
            catch
            {
            }
        }

        private void ModelUpdated(Model model)
        {
            this.OnModelHasChanged();
        }

        private static void OnDataContextConnectionPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ApplicationPart)d).OnDataContextConnectionChanged();
        }

        private static void OnHeaderPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ApplicationPart)d).OnHeaderChanged(e);
        }
    }
}
