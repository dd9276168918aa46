/*
 * Runs one action against a WCF client or channel, ensures the communication object ends up closed
 * or aborted, and configures the process-wide web proxy.
 */
using System;
using System.Net;
using System.ServiceModel;

namespace DaldaVia.UI.Common.WCF
{
    public static class WCFHelper
    {
        /// <summary>
        /// Opens the client, runs the action and closes it. If Open, the action or Close throws,
        /// the finally aborts the client because it is not Closed, and the exception still
        /// propagates. Abort is used because Close on a faulted object throws again.
        /// </summary>
        public static void Using<TClient>(TClient client, Action<TClient> action)
            where TClient : ICommunicationObject
        {
            if (client == null)
            {
                throw new ArgumentNullException("client");
            }

            if (action == null)
            {
                throw new ArgumentNullException("action");
            }

            try
            {
                client.Open();
                action(client);
                client.Close();
            }
            finally
            {
                if (client.State != CommunicationState.Closed)
                {
                    client.Abort();
                }
            }
        }

        public static void Using<TChannel>(ChannelFactory<TChannel> channelFactory, Action<TChannel> action)
            where TChannel : class
        {
            if (channelFactory == null)
            {
                throw new ArgumentNullException("channelFactory");
            }

            if (action == null)
            {
                throw new ArgumentNullException("action");
            }

            var client = channelFactory.CreateChannel();

            try
            {
                // Only a factory still in Created is opened. Either way it is closed afterward,
                // and a closed communication object cannot be reopened, so the factory is unusable
                // after this call.
                if (channelFactory.State == CommunicationState.Created)
                {
                    channelFactory.Open();
                }
                    
                action(client);
                channelFactory.Close();
            }
            finally
            {
                if (channelFactory.State != CommunicationState.Closed)
                {
                    channelFactory.Abort();
                }

                client = null;
            }

            }

        /// <summary>
        /// Globally sets a proxy to use for all requests via WebRequest.
        /// Has to use proxy username/password for authentication on proxy server
        /// </summary>
        public static void SetProxy(string uri, int port, string username, string password)
        {
            // Affects every later WebRequest in the process. The address is uri and port joined
            // with a colon, so uri "proxyhost" and port 8080 give "proxyhost:8080".
            WebRequest.DefaultWebProxy = new WebProxy(string.Format("{0}:{1}", uri, port))
            {
                Credentials = new NetworkCredential(username, password)
            };
        }

        public static void SetSecurityPolicies()
        {
        }
    }
}
