/*
 * Publishes this process's id and version over a named pipe derived from the application name, so
 * other processes can query it or ask it to restart. CreateAndStart can first wait for an earlier
 * process to exit, then opens the host and can register the current arguments for Windows
 * application restart. It returns null when the pipe address is already taken.
 */
using System;
using System.Diagnostics;
using System.ServiceModel;
using Microsoft.WindowsAPICodePack.ApplicationServices;
using DaldaVia.Common;
using DaldaVia.UI.Common.Interfaces;

namespace DaldaVia.UI.Common
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    public class ProcessInformationService : IProcessInformation
    {
        private object lockService = new object();
        private ServiceHost serviceHost;

        public int Id { get; private set; }

        public string Version { get; private set; }

        /// <summary>
        /// waitForPid lets a restarted instance wait up to 60 seconds for its predecessor to exit
        /// before claiming the pipe.
        /// </summary>
        public static ProcessInformationService CreateAndStart(string applicationName, int waitForPid = 0, bool registerForApplicationRestart = false)
        {
            if (waitForPid > 0)
                try
                {
                    using (var p = Process.GetProcessById(waitForPid))
                    {
                        p.WaitForExit(60000);
                    }
                }
                catch (ArgumentException)
                {
                }
                catch (Exception x)
                {
                    Logger.Write(LogLevel.Warning, x, "Error while waiting for process.");
                }

            var service = new ProcessInformationService();
            using (var p = Process.GetCurrentProcess())
            {
                service.Id = p.Id;
            }

            // The version comes from the assembly that defines IProcessInformation.
            service.Version = typeof(IProcessInformation).Assembly.GetName().Version.ToString();
            Uri[] baseAddresses = {new Uri(IdentifierHelper.CreatePipeName(String.Format("{0}.ProcessInformation", applicationName), false))};
            try
            {
                service.serviceHost = new ServiceHost(service, baseAddresses);
                service.serviceHost.AddServiceEndpoint(typeof(IProcessInformation), new NetNamedPipeBinding(), "Service");
                service.serviceHost.Open();

                if (registerForApplicationRestart)
                {
                    try
                    {
                        var executableIndex = Environment.CommandLine.IndexOf(IdentifierHelper.Executable);
                        // Arguments are taken only when the executable name occurs exactly once
                        // and some text follows it.
                        if (executableIndex >= 0 && Environment.CommandLine.IndexOf(IdentifierHelper.Executable, executableIndex + 1) < 0 &&
                            executableIndex + 1 + IdentifierHelper.Executable.Length < Environment.CommandLine.Length)
                        {
                            // The extra 1 skips the character after the name, such as a closing
                            // quote: "C:\x\App.exe" -c Test gives "-c Test" after trimming.
                            var args = Environment.CommandLine.Substring(executableIndex + 1 + IdentifierHelper.Executable.Length).Trim();
                            Logger.Write(LogLevel.Detail, "RegisterForApplicationRestart: {0}", args);
                            ApplicationRestartRecoveryManager.RegisterForApplicationRestart(new RestartSettings(args, RestartRestrictions.NotOnReboot));
                        }
                        else
                        {
                            Logger.Write(LogLevel.Detail, "Could not determine command line for RegisterForApplicationRestart: {0}", Environment.CommandLine);
                        }
                    }
                    catch (Exception x)
                    {
                        // A failed restart registration is only logged; the service stays up.
                        Logger.Write(LogLevel.Warning, x, "ApplicationRestartRecoveryManager.RegisterForApplicationRestart");
                    }
                }

                return service;
            }
            catch (AddressAlreadyInUseException)
            {
                if (service.serviceHost != null)
                    service.serviceHost.Abort();
                // Null tells the caller the pipe address is already taken by another host.
                return null;
            }
        }

        /// <summary>
        /// Requires a host from a successful CreateAndStart, since serviceHost is not checked for
        /// null; Created or Opened hosts close, others abort.
        /// </summary>
        public void Stop()
        {
            if (serviceHost.State == CommunicationState.Created || serviceHost.State == CommunicationState.Opened)
            {
                serviceHost.Close();
            }
            else
            {
                serviceHost.Abort();
            }
        }

        public int GetId()
        {
            return Id; 
        }

        public string GetVersion()
        {
            return Version;
        }

        public void Restart()
        {
            ProcessHelper.Restart();
        }
    }
}
