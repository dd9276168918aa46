/*
 * Connects the UI to the signal tracker's manager service over a WCF named pipe and forwards the
 * ISignalTrackerManager members through ExecuteCall. ExecuteCall returns a fallback value while
 * disconnected and reconnects after channel errors. Connect, AssertConnection, Disconnect and
 * ExecuteCall share pipeFactory, signalTrackerManager and the connection flag under a lock on this
 * instance. Connect and AssertConnection call each other, which works because the monitor is
 * reentrant. The tracker Process, found at construction or started on request, queues Disconnect
 * on the dispatcher when it exits.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Windows.Threading;

using DaldaVia.SignalTracker;
using DaldaVia.UI.Common;
using DaldaVia.Common;

namespace DaldaVia.UI.Modules.SignalTracker
{
    [Export]
    public class SignalTrackerManagerClient : ISignalTrackerManager
    {
        /// <summary>
        /// Null whenever there is no connection attempt in progress or alive; replaced as a whole
        /// by Connect.
        /// </summary>
        private ChannelFactory<ISignalTrackerManager> pipeFactory;
        private bool connected;
        /// <summary>
        /// Channel proxy created from pipeFactory; it is only usable while pipeFactory is open, so
        /// both are reset together.
        /// </summary>
        private ISignalTrackerManager signalTrackerManager;
        private Process signalTrackerProcess;

        public event PropertyChangedEventHandler PropertyChanged;

        public Process SignalTrackerProcess
        {
            get
            {
                return signalTrackerProcess;
            }
            private set
            {
                signalTrackerProcess = value;
                OnPropertyChanged("SignalTrackerProcess");
                OnPropertyChanged("SignalTrackerProcessStarted");
            }
        }
        /// <summary>
        /// Derived from the process field, so every SignalTrackerProcess assignment also raises a
        /// change for this property.
        /// </summary>
        public bool SignalTrackerProcessStarted
        {
            get
            {
                return signalTrackerProcess != null;
            }
        }
        public bool Connected
        {
            get
            {
                return connected;
            }
            set
            {
                connected = value;
                // Losing the connection also forgets the process, which clears
                // SignalTrackerProcessStarted as well.
                if (!connected)
                    SignalTrackerProcess = null;
                OnPropertyChanged("Connected");
            }
        }
        public string[] Installed
        {
            get
            {
                // While disconnected this returns an empty array, so callers such as Contains
                // checks simply see no trackers.
                return ExecuteCall(stm => stm.Installed, new string[0]);
            }
        }
        public string[] Running
        {
            get
            {
                return ExecuteCall(stm => stm.Running, new string[0]);
            }
        }
        public bool Paused
        {
            get
            {
                return ExecuteCall(stm => stm.Paused, false);
            }
            set
            {
                // The lambda returns a dummy bool only to fit ExecuteCall; PropertyChanged is
                // raised even if the call was skipped because there was no connection.
                ExecuteCall(stm => { stm.Paused = value; return true; }, false);
                OnPropertyChanged("Paused");
            }
        }
        protected Dispatcher Dispatcher { get; private set; }

        public SignalTrackerManagerClient()
        {
            // Captures the constructing thread's dispatcher; SignalTrackerProcessExited later uses
            // it to run Disconnect on that thread.
            Dispatcher = Dispatcher.CurrentDispatcher;
            SignalTrackerProcess = ProcessHelper.GetApplicationProcess("SignalTracker");

            if (SignalTrackerProcess != null)
            {
                SignalTrackerProcess.EnableRaisingEvents = true;
                SignalTrackerProcess.Exited += SignalTrackerProcessExited;
                // Connects immediately only when a tracker process already exists; otherwise
                // Connected stays false and every proxied call returns its fallback.
                AssertConnection();
            }
            else
                Logger.Write(LogLevel.Verbose, "No signal tracker process found when creating SignalTrackerManagerClient.");
        }

        public SignalTrackerBaseConfig GetConfiguration(string signalTrackerName)
        {
            return ExecuteCall(stm => stm.GetConfiguration(signalTrackerName), null);
        }

        public SignalTrackerBaseConfig GetDefaultConfiguration(string signalTrackerName)
        {
            return ExecuteCall(stm => stm.GetDefaultConfiguration(signalTrackerName), null);
        }

        public void SetConfiguration(string signalTrackerName, SignalTrackerBaseConfig config)
        {
            // Unlike Start and Stop, the fallback here is true; the void method discards the
            // result either way.
            ExecuteCall(stm => { stm.SetConfiguration(signalTrackerName, config); return true; }, true);
        }

        public void Start(string signalTrackerName)
        {
            ExecuteCall(stm => { stm.Start(signalTrackerName); return true; }, false);
        }

        public void Stop(string signalTrackerName)
        {
            ExecuteCall(stm => { stm.Stop(signalTrackerName); return true; }, false);
        }

        /// <summary>
        /// Tears down the channel state regardless of which state the factory is in: an opened
        /// factory is closed gracefully, and it is aborted if closing throws; any other state is
        /// aborted directly.
        /// </summary>
        public void Disconnect()
        {
            lock (this)
            {
                try
                {
                    if (pipeFactory != null)
                    {
                        if (pipeFactory.State == CommunicationState.Opened)
                        {
                            try
                            {
                                pipeFactory.Close();
                            }
                            catch (Exception)
                            {
                                pipeFactory.Abort();
                            }
                        }
                        else
                            pipeFactory.Abort();
                    }
                }
                catch (Exception catched)
                {
                    Logger.Write(LogLevel.Warning, "Got exception while disconnecting: " + catched);
                }
                // Fields are cleared even when shutting down the factory failed, so the next
                // AssertConnection builds a fresh factory.
                pipeFactory = null;
                signalTrackerManager = null;
                signalTrackerProcess = null;
                // Raises PropertyChanged for Connected and, through its setter, for the process
                // properties.
                Connected = false;
            }
        }

        public bool StartSignalTrackerProcess()
        {
            // Reuses a process that is already known and only starts a new one if none is tracked.
            if(SignalTrackerProcess == null)
                SignalTrackerProcess = ProcessHelper.StartSignalTrackerProcess();
            // Only subscribes to Exited so that Disconnect runs when the process ends; it does not
            // connect, so a later AssertConnection is needed.
            if(SignalTrackerProcess != null)
            {
                SignalTrackerProcess.EnableRaisingEvents = true;
                SignalTrackerProcess.Exited += SignalTrackerProcessExited;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns true only after a real round trip succeeds. It builds a connection when none
        /// exists and rebuilds a factory that is faulted or closed.
        /// </summary>
        public bool AssertConnection()
        {
            lock (this)
            {
                // Connect creates both objects and then calls back here, so this branch is skipped
                // on that nested call.
                if (pipeFactory == null || signalTrackerManager == null)
                    return Connect();
                if (pipeFactory.State == CommunicationState.Faulted || pipeFactory.State == CommunicationState.Closed)
                {
                    pipeFactory.Abort();
                    pipeFactory = null;
                    signalTrackerManager = null;
                    return Connect();
                }
                try
                {
                    // Reading Paused is a cheap probe call; the value is discarded, and only
                    // whether the call succeeds matters.
                    bool ignore = signalTrackerManager.Paused;
                }
                catch (Exception)
                {
                    // A failed probe clears the channel state without reconnecting, so callers
                    // must call again to retry.
                    Connected = false;
                    if (pipeFactory != null)
                        pipeFactory.Abort();
                    pipeFactory = null;
                    signalTrackerManager = null;
                    return false;
                }
                Connected = true;
                return true;
            }
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        private bool Connect()
        {
            lock (this)
            {
                // The pipe address comes from IdentifierHelper with the
                // "SignalTracker.SignalTrackerManager" identifier; the same helper builds the
                // module's own endpoint address.
                pipeFactory = new ChannelFactory<ISignalTrackerManager>(new NetNamedPipeBinding(), new EndpointAddress(IdentifierHelper.CreatePipeName("SignalTracker.SignalTrackerManager", true)));
                // When the factory faults, the handler aborts it; it clears the fields only if
                // that factory is still the current one, so a newer factory created meanwhile is
                // left intact.
                pipeFactory.Faulted += (s, e) =>
                    {
                        lock (this)
                        {
                            var faultedFactory = (ChannelFactory<ISignalTrackerManager>)s;
                            faultedFactory.Abort();
                            if (pipeFactory == faultedFactory)
                            {
                                pipeFactory = null;
                                signalTrackerManager = null;
                            }
                        }
                    };
                // Creating the channel does not contact the service; AssertConnection's probe
                // performs the first real call.
                signalTrackerManager = pipeFactory.CreateChannel();
                return AssertConnection();
            }
        }

        /// <summary>
        /// Raised when the tracker process exits. It unsubscribes under the lock and then queues
        /// Disconnect on the captured dispatcher so that the property notifications come from that
        /// thread.
        /// </summary>
        private void SignalTrackerProcessExited(object sender, EventArgs e)
        {
            lock (this)
            {
                if (signalTrackerProcess != null)
                    SignalTrackerProcess.Exited -= SignalTrackerProcessExited;
            }
            Dispatcher.BeginInvoke((Action)(() => Disconnect()));
        }

        /// <summary>
        /// Runs func on the current channel. If it throws, the factory is aborted, a reconnect is
        /// attempted, and on success the whole call is retried. On a failed reconnect,
        /// communication and timeout errors return failover; any other exception is rethrown.
        /// A fault returned by the service keeps the channel and returns failover without retrying.
        /// </summary>
        private TResult ExecuteCall<TResult>(Func<ISignalTrackerManager, TResult> func, TResult failover)
        {
            // When not connected nothing is attempted; for example, GetConfiguration returns null
            // and Paused returns false.
            if (Connected)
            {
                lock (this)
                {
                    try
                    {
                        return func(signalTrackerManager);
                    }
                    catch (FaultException)
                    {
                        // FaultException is caught before CommunicationException, from which it
                        // derives; otherwise service-side faults would trigger a reconnect.
                        return failover;
                    }
                    catch (CommunicationException)
                    {
                        // Only the factory is dropped here; Connect replaces signalTrackerManager
                        // with a new channel anyway.
                        if (pipeFactory != null)
                        {
                            pipeFactory.Abort();
                            pipeFactory = null;
                        }
                        // After a successful reconnect the whole call is repeated, using the new
                        // channel.
                        if (Connect())
                            return ExecuteCall(func, failover);
                        Connected = false;
                        return failover;
                    }
                    catch (TimeoutException)
                    {
                        if (pipeFactory != null)
                        {
                            pipeFactory.Abort();
                            pipeFactory = null;
                        }
                        // The timed-out channel is dropped explicitly before reconnecting.
                        signalTrackerManager = null;
                        if (Connect())
                            return ExecuteCall(func, failover);
                        Connected = false;
                        return failover;
                    }
                    catch (Exception)
                    {
                        if (pipeFactory != null)
                        {
                            pipeFactory.Abort();
                            pipeFactory = null;
                        }
                        signalTrackerManager = null;
                        if (Connect())
                            return ExecuteCall(func, failover);
                        Connected = false;
                        // Unexpected exceptions propagate to the caller only if the reconnect also
                        // failed, after Connected has been cleared.
                        throw;
                    }
                }
            }
            return failover;
        }
    };
}
