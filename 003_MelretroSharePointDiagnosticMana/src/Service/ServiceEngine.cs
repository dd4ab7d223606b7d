/*
 * Runs the collection service as one process-wide instance: Start opens an unsecured and a secured
 * .NET Remoting TCP channel, exposes two remote-control types, then starts the scheduler and HTTP
 * listener threads. Stop unregisters the channels and stops both threads. Start and Stop share one
 * lock, and the aborting flag lets a Stop that arrives before Start takes the lock cancel startup.
 * When requireLocalAdmin is set and the account is not an administrator, only the channels come
 * up, with an error message held by an unstarted scheduler. Any startup failure writes to the
 * event log and kills the process.
 */
using System;
using System.ServiceProcess;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using BBS.TracerX;
using System.Security.Principal;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Service;

namespace Melretro.SharePoint.DiagnosticManager.CoreServices.Service
{
    // Core business object of the collection service: remoting, scheduling and the HTTP listener.
    public class ServiceEngine
    {
        // Logging
        static BBS.TracerX.Logger logX = BBS.TracerX.Logger.GetLogger("Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngine");

        /// <summary>
        /// Channel on serverPort, registered without security; Stop unregisters it.
        /// </summary>
        private TcpServerChannel tcpChannel;
        /// <summary>
        /// Channel on serverPortSecure, left null when secure registration is refused, which is why
        /// Stop tests it before unregistering.
        /// </summary>
        private TcpServerChannel tcpChannelSecure;
        /// <summary>
        /// Serialises Start and Stop so one cannot run while the other is half done.
        /// </summary>
        private object startStopLock = new object();
        /// <summary>
        /// Null until Start or SetupForTests creates it; the scheduler wrappers below test for
        /// null.
        /// </summary>
        private Scheduler _scheduler;
        private ServiceEngineHTTPListener _httpListener;
        /// <summary>
        /// Both ports start from CoreGlobals defaults and are read only by RegisterRemoteObjects.
        /// </summary>
        private int serverPort = CoreGlobals.CollectionService_DefaultTcpPort;
        private int serverPortSecure = CoreGlobals.CollectionService_DefaultTcpPortSecure;
        /// <summary>
        /// Filled by Start after the privilege check, so it stays null on the non-admin path.
        /// </summary>
        public System.Security.Principal.WindowsIdentity serviceIdentity;
        /// <summary>
        /// Set by Stop before it waits for the lock, and by Start's failure handler before the
        /// process is killed.
        /// </summary>
        public bool aborting;
        /// <summary>
        /// Defaults to false, in which case IsLocalAdmin reports true and the privilege check is
        /// skipped.
        /// </summary>
        public bool requireLocalAdmin;

        /// <summary>
        /// Returns null before Start or SetupForTests has run.
        /// </summary>
        public Scheduler Scheduler
        {
            get { return _scheduler; }
        }

        #region Constructors

        //Singlton
        static ServiceEngine()
        {
            // Runs once, on first use of the type, so every caller of Instance shares this object.
            instance = new ServiceEngine();
        }

        private static ServiceEngine instance;
        public static ServiceEngine Instance
        {
            get
            {
                return instance;
            }
        }

        // Use singleton pattern
        private ServiceEngine()
        {
        }

        #endregion


        #region Start

        /// <summary>
        /// Blocks while Stop holds the lock. The order is privilege check, remoting channels,
        /// scheduler thread, HTTP listener, then the event-log message, so remote clients can
        /// connect before collection starts.
        /// </summary>
        public void Start()
        {
            // Only allow one thread at a time to do this!
            lock (startStopLock)
            {
                logX.Info("Melretro.SharePoint.DiagnosticManager.Core.ServiceEngine.Start");

                // Start Windows Event log integration 

                EventLogger.Instance.LogToEventLog = true;
                EventLogger.Instance.EventLogSource = EventLogger.Instance.EventLogSource;

                using (logX.InfoCall())
                {
                    try
                    {
                        // check for local admin requirement.
                        if (!IsLocalAdmin()) // if service doesn't have sufficient privileges, only register the remoting listener.
                        {
                            // This scheduler is never started; it only carries LastErrorMessage,
                            // and being non-null lets the scheduler wrappers below reach it.
                            _scheduler = new Scheduler();
                            // exception with permissions.
                            _scheduler.LastErrorMessage = "The collection service account does not have sufficient privileges.  " +
                                "The service will not start without sufficient permissions and has aborted the service startup." +
                                "\n\nRequired Permissions:" +
                                "\nThe collection service account must be a member of BUILTIN\\Administrators." +
                                "\n\n";
                            // A failure to register here is also handled by the catch below, which
                            // kills the process.
                            this.RegisterRemoteObjects();
                            // we want to register the listener to give a chance to the console to see something... 
                            return;      
                        }

                        
                        // see if we caught the service on its way out
                        if (aborting)
                            return;
                        

                        // Server Root objects don't usually throw when the client calls a method.  Setting this property to true forces
                        // the CLR to serialize an exception object and send it back to the client.
                        // See http://support.microsoft.com/kb/820699/en-us
                        Statics.TurnOffCustomRemotingErrors();


                        // Establish credentials for NT Authentication.
                        this.serviceIdentity = Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers.AuthenticationHelper.GetCurrentIdentity(null, null);
                        
                        // Start remote components.
                        this.RegisterRemoteObjects();

                        logX.Info("Melretro.SharePoint.DiagnosticManager.CoreServices.Service.ServiceEngine.Start: Melretro SharePoint Diagnostic Manager Collection Server service started successfully.");

                        // Start collection scheduler thread.
                        _scheduler = new Scheduler();
                        // Built again here, so the error-carrying instance from the non-admin path
                        // is never reused.
                        _scheduler.StartOnThread();

                        // Start the HTTP listener
                        _httpListener = new ServiceEngineHTTPListener();
                        _httpListener.StartOnThread();

                        // Write welcome message to the event log.
                        EventLogger.Instance.Write(string.Format("{0} Collection Service Version {1} started successfully.",
                            "Melretro SharePoint diagnostic manager", System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString()));


                    }
                    catch (System.Exception ex)
                    {
                        // Every startup failure ends here, including the exception rethrown by
                        // RegisterRemoteObjects, whose text becomes ex.Message.
                        string startupError = "The Melretro SharePoint diagnostic manager Collection Service is shutting down because of problems found during service startup.";
                        EventLogger.Instance.Write(string.Format("{0}\n\n{1}", startupError, ex.Message), EventLogger.Severity.Error);
                        logX.Error(string.Format("ServiceEngine.Start: {0}", startupError), ex);
                        this.aborting = true;
                        System.Diagnostics.Process p = System.Diagnostics.Process.GetCurrentProcess();
                        // Killing the process ends it without running Stop, so channels and
                        // threads are not cleaned up one by one.
                        p.Kill(); // make sure the service isn't half running, exit hard;
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Returns true at once when requireLocalAdmin is false; otherwise true only if the
        /// thread's principal is in the built-in Administrators role.
        /// </summary>
        private bool IsLocalAdmin()
        {
            bool result = false;
            if (!this.requireLocalAdmin) return true;
            try
            {
                AppDomain ad = AppDomain.CurrentDomain;
                // With this policy, Thread.CurrentPrincipal yields a WindowsPrincipal for the
                // process account, which the cast on the next line relies on.
                ad.SetPrincipalPolicy(System.Security.Principal.PrincipalPolicy.WindowsPrincipal);
                WindowsPrincipal user = (WindowsPrincipal)System.Threading.Thread.CurrentPrincipal;
                WindowsIdentity wi = (WindowsIdentity)user.Identity;
                result = user.IsInRole(WindowsBuiltInRole.Administrator);

            }
            catch { }
            // Any exception from the policy call or the casts is swallowed and leaves result
            // false, which Start treats as missing privileges.
            return result;
        }

        #region Stop

        // Stop as soon as we can, no pause.
        public void Stop()
        {
            // Set before taking the lock: if Start has not yet taken it, Start sees the flag once
            // it passes the privilege check and returns without registering anything.
            this.aborting = true;
            lock (startStopLock)
            {
                // clean up remoting channels.
                try
                {
                    // All four cleanup calls share one try, so the first that throws skips the
                    // rest and the exception is discarded.
                    ChannelServices.UnregisterChannel(tcpChannel);
                    if (tcpChannelSecure != null)
                        ChannelServices.UnregisterChannel(tcpChannelSecure);

                    // This is null when Start took the non-admin path, and the exception is
                    // swallowed by the catch below.
                    this._httpListener.Stop();

                    // Stop scheduler thread.
                    _scheduler.Stop();
                }
                catch { };
                try
                {
                    // Kept in its own try so an event-log failure cannot escape from Stop.
                    EventLogger.Instance.Write("Melretro SharePoint Collection Service stopped.");
                }
                catch
                { }
            }
        }
        #endregion //stop


        #region Scheduler

        /// <summary>
        /// Does nothing when no scheduler exists; the same holds for ResumeAllCollection.
        /// </summary>
        public void SuspendAllCollection()
        {
            if (_scheduler != null)
            {
                _scheduler.SuspendAllCollection();
            }
        }

        public void ResumeAllCollection()
        {
            if (_scheduler != null)
            {
                _scheduler.ResumeAllCollection();
            }
        }

        /// <summary>
        /// Unlike the other wrappers, this one logs when no scheduler exists.
        /// </summary>
        public void RunScheduledTasks()
        {
            if (_scheduler != null)
            {
                _scheduler.RunScheduledTasks();
            }
            else
            {
                logX.ErrorFormat("Scheduler is null and someone called RunScheduledTasks.");
            }
        }

        /// <summary>
        /// Silently ignores a null job or a missing scheduler.
        /// </summary>
        public void RunJobOutOfBounds(Jobs.JobParent job)
        {
            if (job != null && _scheduler != null)
                _scheduler.RunJobOutOfBounds(job);
        }

        #endregion


        /// <summary>
        /// Replaces any existing scheduler with a fresh one prepared by the scheduler's own
        /// SetupForTests, without opening channels or starting threads.
        /// </summary>
        public void SetupForTests()
        {
            this._scheduler = new Scheduler();
            this._scheduler.SetupForTests();
        }

        /// <summary>
        /// Polls the machine's active TCP listeners until none uses the port, giving up after 500
        /// busy checks, each followed by a 500 ms sleep.
        /// </summary>
        private bool CheckAvailableServerPort(int port)
        {
            logX.DebugFormat("Check port {0} for availability", port);

            bool portIsAvailable = false;
            int count = 0;

            // Example: a port busy for three polls and then freed sleeps three times, about 1.5 s,
            // and logs count 3. A port that stays busy fails after 500 checks and about 250 s.
            while (!portIsAvailable && count < 500)
            {
                portIsAvailable = true;
                System.Net.NetworkInformation.IPGlobalProperties ipGlobalProperties
                    = System.Net.NetworkInformation.IPGlobalProperties.GetIPGlobalProperties();
                // The listener table is fetched again on every pass so a released port is noticed.
                System.Net.IPEndPoint[] ipActiveTcp = ipGlobalProperties.GetActiveTcpListeners();

                foreach (System.Net.IPEndPoint ipEndPoint in ipActiveTcp)
                {
                    if (ipEndPoint.Port == port)
                    {
                        logX.DebugFormat("Port {0} is in use.", port);
                        portIsAvailable = false;
                        break;

                    }
                }
                if (!portIsAvailable)
                {
                    count++;
                    System.Threading.Thread.Sleep(500);
                }
            }


            if (portIsAvailable)
            {
                logX.InfoFormat("Port {0} is available, looped {1} times with a wait of 500 ms.", port, count);
            }
            else
            {
                logX.InfoFormat("Port {0} is not available, looped {1} times with a wait of 500 ms.", port, count);

            }
            return portIsAvailable;

        }

        /// <summary>
        /// register open and secure channels here for the Collection Service in the diagnostic manager
        /// </summary>

        private void RegisterRemoteObjects()
        {
            // Any failure below, including an in-use port, is caught at the end and rethrown as a
            // single exception with a startup message.
            try
            {
                System.Collections.Hashtable properties = null;

                
                logX.Info("Creating open port");

                // The open port is required; if it stays busy the method throws before the secure
                // channel is tried.
                if (this.CheckAvailableServerPort(serverPort))
                {
                    // create open port
                    properties = new System.Collections.Hashtable();
                    properties["machineName"] = System.Environment.MachineName;
                    properties["name"] = typeof(ServiceEngine).Name + "Open";
                    properties["port"] = serverPort;
                    // No sink provider is passed, so the channel's default server sinks are used.
                    tcpChannel = new TcpServerChannel(properties, null);

                    // Registered with ensureSecurity false, so this channel carries
                    // unauthenticated traffic.
                    ChannelServices.RegisterChannel(tcpChannel, false);
                    logX.Info("Open port created");
                }
                else
                {
                    string openErrorMessage = string.Format("Open port {0} is in use.", serverPort);

                    throw new System.Exception(openErrorMessage);
                }


                logX.Info("Creating secure port");
                
                int portSecure = serverPortSecure;
                if (this.CheckAvailableServerPort(portSecure))
                {
                    // create secure port now
                    properties = new System.Collections.Hashtable();
                    properties["machineName"] = System.Environment.MachineName;
                    properties["name"] = typeof(ServiceEngine).Name + "Secure";
                    properties["port"] = portSecure;
                    // Clients of this channel must authenticate, and messages are encrypted and
                    // signed; impersonate false keeps calls running under the service account.
                    properties["secure"] = true;
                    properties["protectionLevel"] = System.Net.Security.ProtectionLevel.EncryptAndSign;
                    properties["impersonate"] = false;

                    tcpChannelSecure = new TcpServerChannel(properties, null);
                    try
                    {
                        // Registered with ensureSecurity true; a RemotingException here is
                        // tolerated, but an in-use port is not.
                        ChannelServices.RegisterChannel(tcpChannelSecure, true);
                        logX.Info("Secure port created");
                    }
                    catch (RemotingException secureError)
                    {
                        // Mono's TCP channel has no Windows authentication; the open port still serves.
                        logX.Warn("Secure port not available: ", secureError.Message);
                        // The channel's constructor has already begun listening, so it is stopped
                        // before the reference is dropped.
                        tcpChannelSecure.StopListening(null);
                        tcpChannelSecure = null;
                    }
                }
                else
                {
                    string secureErrorMessage = string.Format("Secure port {0} is in use.", portSecure);
                    throw new System.Exception(secureErrorMessage);
                }
                
                // Register remoting objects.
                RemotingConfiguration.RegisterWellKnownServiceType(typeof(ServiceEngineRemoteControl), typeof(ServiceEngineRemoteControl).Name, System.Runtime.Remoting.WellKnownObjectMode.SingleCall);
                // SingleCall creates a new server object for every remote call, so neither type
                // keeps state between calls; both are served on each registered channel.
                RemotingConfiguration.RegisterWellKnownServiceType(typeof(ServiceEngineRemoteControl2), typeof(ServiceEngineRemoteControl2).Name, System.Runtime.Remoting.WellKnownObjectMode.SingleCall);


                logX.Info("Registered the service remote objects");

            }
            catch (System.Exception ex)
            {
                string startupError = string.Format("\n\nThe service could not establish remoting channels to allow remote communications between {0} Management Consoles and the Collection Service. The service cannot start while this problem is present.\n\nError:\n{1}",
                    "Melretro SharePoint diagnostic manager", ex.Message);
                
                logX.Error(string.Format("Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngine.RegisterRemoteObjects: {0}\n{1}\n{2}", startupError, ex.StackTrace,ex.Source));
                // Only the message is rethrown; the stack trace and source are written to the log
                // on the line above.
                throw new System.Exception(startupError);

            }
        }

    }

}
