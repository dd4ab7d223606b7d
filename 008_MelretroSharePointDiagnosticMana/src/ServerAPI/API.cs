using System;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Service;

namespace Melretro.SharePoint.DiagnosticManager.ManagementConsole.ServerAPI
{
    /// <summary>
    /// The console's connection to the collection service: a remoting proxy to the service's
    /// ServiceEngineRemoteControl2 over TCP, at the host and port in Globals (from the settings).
    /// </summary>
    public static class API
    {
        private static ServiceEngineRemoteControl2 remoteControl;
        private static string connectedUrl;

        /// <summary>The URL of the service's remote control object at a host and port.</summary>
        public static string GetUrl(string host, int port)
        {
            return string.Format("tcp://{0}:{1}/{2}", host, port, typeof(ServiceEngineRemoteControl2).Name);
        }

        /// <summary>
        /// The proxy for the current host and port. Making it does not reach the service: an absent
        /// service fails at the first call, with the remoting error.
        /// </summary>
        public static ServiceEngineRemoteControl2 RemoteControl
        {
            get
            {
                string url = GetUrl(Globals.collectionServiceHost, Globals.collectionServicePort);
                if (remoteControl == null || url != connectedUrl)
                {
                    if (ChannelServices.GetChannel("tcp") == null)
                        ChannelServices.RegisterChannel(new TcpClientChannel(), false);
                    remoteControl = (ServiceEngineRemoteControl2)Activator.GetObject(typeof(ServiceEngineRemoteControl2), url);
                    connectedUrl = url;
                }
                return remoteControl;
            }
        }
    }
}
