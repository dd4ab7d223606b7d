using System;
using BBS.TracerX;
using System.Collections.Generic;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers;

namespace Melretro.SharePoint.DiagnosticManager.CoreServices.Service
{
	/// <summary>
	/// When a remote client is able to access our local AppDomain, this MarshalByRefObject will be used to represent
	/// that AppDomain and allow the client to "connect" to our service engine and start using it.
	/// All of it's methods MUST be thread-safe.
	/// </summary>
	public class ServiceEngineRemoteControl: MarshalByRefObject
	{
        private static Logger logX = Logger.GetLogger("Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl");

        /// <summary>
        /// Raw status values of the scheduler; only these two count as started in CheckServer.
        /// </summary>
        private const int SchedulerStatusRunning = 6;
        private const int SchedulerStatusPaused = 7;

        #region Core 
        /// <summary>
        /// Webservice check for the Collection Service
        /// </summary>
        public void CheckServer()
        {
            // A service that has not yet created its scheduler reports this and never reaches the
            // access check.
            if (ServiceEngine.Instance.Scheduler == null)
            {
                throw new Exception("Service Engine Scheduler has not been started yet.");
            }
            // Any status other than running or paused means startup has not finished or has
            // failed; paused still counts as usable.
            if (ServiceEngine.Instance.Scheduler.Status != SchedulerStatusRunning
                && ServiceEngine.Instance.Scheduler.Status != SchedulerStatusPaused)
            {
                // A recorded error takes priority, so a failed startup is reported as a failure
                // and not as still initializing.
                if (ServiceEngine.Instance.Scheduler.LastErrorMessage != null)
                {
                    throw new Exception("Service Engine Scheduler encountered an error during startup:\n\n"
                        + ServiceEngine.Instance.Scheduler.LastErrorMessage);
                }
                throw new Exception("Service Engine Scheduler has not yet finished initializing.  Current status is: "
                    + ServiceEngine.Instance.Scheduler.StatusMessage);
            }
            // The user's permission is tested only once the scheduler is usable, so a caller who
            // lacks access still sees startup errors first.
            CheckUserAccess();
        }

        /// <summary>
        /// Check if the user has access to Melretro SharePoint diagnostic manager
        /// </summary>
        public void CheckUserAccess()
        {
            // Throwing, not returning false, lets the refusal message travel back to the remote
            // client as the exception text.
            if (!Security.DoesUserHaveAccess())
            {
                throw new Exception("You do not have the required permission to access the data collected by this installation of Melretro SharePoint diagnostic manager. Contact the local administrator of this product to request access.");
            }
	    }

	    /// <summary>
	    /// Return the service status as a string
	    /// </summary>
	    /// <returns> The service status as a string.</returns>
	    public string Ping()
	    {
	        string ret;
            using (logX.DebugCall())
	        {
	            try
	            {
	                // Fixed text, not a live status; the same value is reported as the database
	                // and repository version.
	                ret = "Dev - 2012-05-15 02:06";
	            }
	            catch (Exception e)
	            {
	                logX.Error("Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl.Ping", e);
	                throw;
	            }
	        }
	        return ret;
	    }

	    /// <summary>
	    /// Get the Management service information
	    /// </summary>
        /// <param name="serverAssemblyVersion">The version of the server assembly</param>
        /// <param name="databaseVersion">The version of the database</param>
        public void GetManagementServiceInfo(out string serverAssemblyVersion,out string databaseVersion)
	    {
            using (logX.DebugCall())
            {
                try
                {
                    // The version of the assembly holding this class, which is the service-side
                    // assembly, not the client's.
                    serverAssemblyVersion = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
                    databaseVersion = "Dev - 2012-05-15 02:06";
                }
                catch (Exception e)
                {
                    logX.Error("Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl.GetManagementServiceInfo", e);
                    throw;
                }
            }
	    } 

		/// <summary>
		/// Get the state of our <see cref="SchedulingEngine"/> via this <see cref="MarshalByRefObject"/>.
		/// </summary>
        /// <param name="statusMessage">status string out parameter</param>
        /// <param name="lastErrorMessage">last error string out parameter</param>
        /// <returns>The state of our <see cref="SchedulingEngine"/>.</returns>
		public int GetSchedulerState(out string statusMessage, out string lastErrorMessage)
		{
		    int retVal;
			using (logX.DebugCall())
			{
			    if (ServiceEngine.Instance.Scheduler == null)
			    {
			        throw new Exception("Service Engine Scheduler has not been started yet.");
			    }
			    statusMessage = ServiceEngine.Instance.Scheduler.StatusMessage;
			    lastErrorMessage = ServiceEngine.Instance.Scheduler.LastErrorMessage;
			    retVal = ServiceEngine.Instance.Scheduler.Status;
			}
		    return retVal;
		}

        /// <summary>
        /// Get the Collection Server Info information
        /// </summary>
        /// <returns>Dictionary with server info</returns>
        public Dictionary<string, string> GetCollectionServerInfo()
        {
            // Keys are fixed strings the client looks up by name; Add throws on a duplicate key,
            // so each may appear only once.
            Dictionary<string, string> csInfo = new Dictionary<string, string>();
            using (logX.DebugCall())
            {
                try
                {
                    csInfo.Add("ServerHost", System.Net.Dns.GetHostName());
                    csInfo.Add("ServerVersion", System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString());
                    // These are the default ports from CoreGlobals, not ports read from the
                    // running channel.
                    csInfo.Add("ServerPort", CoreGlobals.CollectionService_DefaultTcpPort.ToString());
                    csInfo.Add("ServerPort-Secure", CoreGlobals.CollectionService_DefaultTcpPortSecure.ToString());
                    csInfo.Add("RepositoryVersion", "Dev - 2012-05-15 02:06");
                    csInfo.Add("RepositoryDatabase", CoreGlobals.RepositoryDatabase);
                    csInfo.Add("RepositoryHost", CoreGlobals.RepositoryHost);
                    // The only entry that queries the repository server, so a repository outage
                    // makes the whole call fail.
                    csInfo.Add("RepositoryHostVersion", RepositoryHelper.GetRepositoryHostVersion());
                    System.OperatingSystem csOS = System.Environment.OSVersion;
                    csInfo.Add("ServerOS",csOS.ToString());

                }
                catch (Exception e)
                {
                    logX.Error("Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl.GetCollectionServerInfo", e);
                    throw;
                }
            }
            return csInfo;
        }
		#endregion
	}
}
