/*
 * Hosts this process's message endpoint on a per-user named pipe and calls the matching endpoint
 * of the companion UI process. Each process listens under one pipe base name and calls the other
 * one, depending on whether the entry assembly is DaldaVia.UI. Incoming calls are turned into
 * EventAggregator events or application-settings saves and reloads. StartService must run before
 * the other side can reach this one, and StopService shuts the host down.
 */
using System;
using System.ServiceModel;
using DaldaVia.UI.Common.Events;

namespace DaldaVia.UI.Common
{
    /// <summary>
    /// A single instance serves every incoming call, so the host is given this object itself rather
    /// than a type to construct.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    public class DaldaViaApplicationMessageService : IApplicationMessageService
    {
        /// <summary>
        /// Serializes ExecuteService calls, so at most one outgoing channel factory is open at a
        /// time.
        /// </summary>
        private object lockService = new object();
        private ServiceHost serviceHost;

        public bool IsRunning
        {
            // After StopService the host state is Closed or Faulted, so this turns false even
            // though the field is not cleared.
            get { return serviceHost != null && serviceHost.State == CommunicationState.Opened; }
        }

        /// <summary>
        /// Opens a fresh channel per call, runs the action against the proxy, and closes the
        /// factory afterwards; communication and timeout failures are swallowed after aborting, so
        /// an absent peer does not surface to the caller.
        /// </summary>
        public void ExecuteService(Action<IApplicationMessageService> serviceAction)
        {
            lock (lockService)
            {
                ChannelFactory<IApplicationMessageService> channelFactory = null;
                try
                {
                    // The target name is the opposite of the one StartService listens on: when
                    // this is DaldaVia.UI it calls the SignalTracker.UI pipe, otherwise the UI
                    // pipe.
                    var app = "UI";
                    if (System.Reflection.Assembly.GetEntryAssembly().GetName().Name == "DaldaVia.UI")
                    {
                        app = "SignalTracker.UI";
                    }
                    channelFactory =
                        new ChannelFactory<IApplicationMessageService>(
                            new NetNamedPipeBinding(),
                            new EndpointAddress(IdentifierHelper.CreatePipeName(app, true)));
                    var proxy = channelFactory.CreateChannel();
                    serviceAction(proxy);
                    // Close is reached only when the action returned normally; every failure path
                    // aborts instead.
                    channelFactory.Close();
                }
                catch (CommunicationException)
                {
                    if (channelFactory != null)
                    {
                        channelFactory.Abort();
                    }
                }
                catch (TimeoutException)
                {
                    if (channelFactory != null)
                    {
                        channelFactory.Abort();
                    }
                }
                catch (Exception)
                {
                    // Any other exception still aborts the factory but is rethrown to the caller.
                    if (channelFactory != null)
                    {
                        channelFactory.Abort();
                    }

                    throw;
                }
            }
        }

        public void ShowApplicationMessage(string message)
        {
            // The message reaches listeners as an ApplicationStatus message on the shared
            // StatusMessageEvent; the two sync methods below differ only in the message type.
            EventAggregator.Instance.GetEvent<StatusMessageEvent>().Publish(new StatusMessage(message, StatusMessageType.ApplicationStatus));
        }

        public void ShowSyncMessage(string message)
        {
            EventAggregator.Instance.GetEvent<StatusMessageEvent>().Publish(new StatusMessage(message, StatusMessageType.SyncStatus));
        }

        public void ShowSyncErrorMessage(string message)
        {
            EventAggregator.Instance.GetEvent<StatusMessageEvent>().Publish(new StatusMessage(message, StatusMessageType.SyncErrorStatus));
        }

        public void SyncStatusChanged(bool started)
        {
            // do nothing ...
        }

        public void OnSyncHasFinishedSuccessfully(EntityObjectTypes changedData)
        {
            EventAggregator.Instance.GetEvent<SyncFinishedEvent>().Publish(changedData);
        }

        public void OnCleansingHasFinished(Data.DataModel.Duration duration)
        {
            EventAggregator.Instance.GetEvent<SignalsChangedEvent>().Publish(duration);
        }

        public void OnDataContextUpdated()
        {
            EventAggregator.Instance.GetEvent<ModelUpdatedEvent>().Publish(null);
        }

        public void OnApplicationConfigurationRequired()
        {
            // DaldaVia has changed the configuration, thus we need to save this configuration in AppSettings..
            DaldaViaApplication.Current.ApplicationSettings.Save();
        }

        public void OnApplicationConfigurationChanged()
        {
            // AppSettings have changes, we have to reload them and publish this event for all listeners
            DaldaViaApplication.Current.ApplicationSettings = new DaldaViaApplicationSettings();
            // The settings object is replaced before publishing, so listeners that read the
            // settings on this event see the reloaded values.
            EventAggregator.Instance.GetEvent<ApplicationSettingsChangedEvent>().Publish(null);
        }

        public void StartService()
        {
            var app = "SignalTracker.UI";
            if (System.Reflection.Assembly.GetEntryAssembly().GetName().Name == "DaldaVia.UI")
            {
                app = "UI";
            }
            // The false flag gives a base address ending in "/", and the endpoint below is added
            // relative to it as "Service".
            Uri[] baseAddresses = { new Uri(IdentifierHelper.CreatePipeName(app, false)) };
            serviceHost = new ServiceHost(this, baseAddresses);
            serviceHost.AddServiceEndpoint(typeof(IApplicationMessageService), new NetNamedPipeBinding(), "Service");
            serviceHost.Open();
        }

        public void StopService()
        {
            if (serviceHost == null) return;
            // A host that is Created or Opened is closed gracefully; Faulted or other states can
            // only be aborted.
            if (serviceHost.State == CommunicationState.Created || serviceHost.State == CommunicationState.Opened)
            {
                serviceHost.Close();
            }
            else
            {
                serviceHost.Abort();
            }
        }
    }
}
