/*
 * Exposes the collection service to remote callers over .NET remoting: as a MarshalByRefObject,
 * calls from a client run inside the service process against the shared ServiceEngine.Instance
 * singleton. Nearly every method follows the same pattern. It opens a logX.DebugCall scope,
 * usually impersonates ServiceEngine.Instance.serviceIdentity for the real work, and logs then
 * rethrows any exception so the caller receives it. The topology, page and job methods all call
 * CheckServerStateAndUserAccess first, while the info and status methods skip that gate. Jobs
 * either run inline through Perform or are handed to ServiceEngine.RunJobOutOfBounds while the
 * scheduler is Started.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using Melretro.SharePoint.DiagnosticManager.CoreServices;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Objects;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers;
using BBS.TracerX;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Jobs;
using System.Net;
using System.Xml; 
using Melretro.SharePoint.DiagnosticManager.CoreServices.Service.License;
using System.Reflection;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Service;
using Melretro.SharePoint.DiagnosticManager.CoreServices.SQL;

namespace Melretro.SharePoint.DiagnosticManager.CoreServices.Service
{
	/// <summary>
	/// The Melretro.SharePoint diagnostic manager Collection Service is only useful if it talks to 
	/// something.  This is the object that things will talk to when it wants to make configuration changes,
	/// request immediate performance, etc.
	/// </summary>
	public partial class ServiceEngineRemoteControl2 : MarshalByRefObject
	{
        /// <summary>
        /// Gate for the topology, page and job methods. It passes only when the scheduler exists,
        /// its status is Started or Finished, and the current user has access. For any other status
        /// it prefers LastErrorMessage when one is set, so a failed startup shows its cause rather
        /// than a progress message.
        /// </summary>
        public void CheckServerStateAndUserAccess()
        {
            // Tested first so the Status, LastErrorMessage and StatusMessage reads below never
            // dereference a null scheduler.
            if (ServiceEngine.Instance.Scheduler == null)
            {
                throw new Exception("Service Engine Scheduler has not been started yet.");
            }

            if (ServiceEngine.Instance.Scheduler.Status != SchedulerStates.Started &&
                ServiceEngine.Instance.Scheduler.Status != SchedulerStates.Finished)
            {
                // probably an error.
                // report the last error message if there is one.
                if (null != ServiceEngine.Instance.Scheduler.LastErrorMessage)
                {
                    throw new Exception("Service Engine Scheduler encountered an error during startup:\n\n" + ServiceEngine.Instance.Scheduler.LastErrorMessage);
                }

                throw new Exception("Service Engine Scheduler has not yet finished initializing.  Current status is: " + ServiceEngine.Instance.Scheduler.StatusMessage);
            }

            // Runs after the state checks, so a caller with no access still sees the not-started
            // or initializing message first. Callers invoke this before entering Impersonate, so
            // the access check runs under the identity current at that point, not the service
            // identity.
            CheckUserAccess();
        }

        /// <summary>
        /// Security.DoesUserHaveAccess takes no arguments, so its answer depends only on the thread
        /// context at the time of the call.
        /// </summary>
        public void CheckUserAccess()
        {
            if (Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers.Security.DoesUserHaveAccess() == false)
            {
                throw new Exception("You do not have the required permission to access the data collected by this installation of Melretro SharePoint diagnostic manager. Contact the local administrator of this product to request access.");
            }
        }

        /// <summary>
        /// We need a way to find out if the remote object is actually accessible.  Calling this method is how you
        /// trigger the TCP socket code to see if you can get a connection to the dotnet service.
        /// </summary>
        /// <returns>Pong</returns>
        public string Ping()
        {
            // No state or access check here, so Ping succeeds as soon as the remoting channel
            // reaches the service, even while the scheduler is still starting.
            using (logX.DebugCall())
            {
                try
                {
                    // The same fixed string is returned as databaseVersion by
                    // GetManagementServiceInfo and as RepositoryVersion by
                    // GetCollectionServerInfo.
                    return "Dev - 2012-05-15 02:06";
                }
                catch (Exception x)
                {
                    logX.Error("Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl.Ping", x);
                    throw;
                }
            }
        }

        /// <summary>
        /// Both out values are assigned only inside the try. On failure the exception is rethrown,
        /// so the caller never reads unassigned output.
        /// </summary>
        public void GetManagementServiceInfo(out string serverAssemblyVersion, out string databaseVersion)
        {
            using (logX.DebugCall())
            {
                using (new Impersonate(ServiceEngine.Instance.serviceIdentity))
                {
                    try
                    {
                        
                        // GetExecutingAssembly is the assembly containing this class, so this
                        // reports the service build's version, not the client's.
                        serverAssemblyVersion = Assembly.GetExecutingAssembly().
                            GetName().Version.ToString();


                        databaseVersion = "Dev - 2012-05-15 02:06";
                    }
                    catch (Exception x)
                    {
                        logX.Error("Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl.GetManagementServiceInfo", x);
                        throw;
                    }
                }
            }
        }

		/// <summary>
		/// Async method in the scheduler has its own event, this one doesn't.  So call this if you want to poll the scheduler for its current
		/// status.
		/// </summary>
		/// <returns>the current status of the scheduler.</returns>
		public int GetSchedulerState(out string statusMessage, out string lastErrorMessage)
		{
			using (logX.DebugCall())
			{
				using (new Impersonate(ServiceEngine.Instance.serviceIdentity))
				{
					// These three reads are not taken together, so the message, the error and the
					// status can come from different moments if the scheduler changes state in
					// between. There is no access check here, unlike the methods that call
					// CheckServerStateAndUserAccess.
					if (ServiceEngine.Instance.Scheduler == null)
					{
						throw new Exception("Service Engine Scheduler has not been started yet.");
					}
					statusMessage = ServiceEngine.Instance.Scheduler.StatusMessage;
					lastErrorMessage = ServiceEngine.Instance.Scheduler.LastErrorMessage;
					return ServiceEngine.Instance.Scheduler.Status;
				}
			}
		}

        /// <summary>
        /// Returns the CoreGlobals value as it stands, with no state check, access check or
        /// impersonation.
        /// </summary>
        public string GetCSInstAndServerNameMatch()
        {
            string result;
            using (logX.DebugCall())
            {
                result = CoreGlobals.InstAndServerNameMatch;
            }
            return result;
        }

		/// <summary>
		/// Builds a flat key/value summary for display. The keys are fixed and distinct, so Add
		/// cannot hit a duplicate key. If any lookup throws, the partial dictionary is discarded
		/// and the exception is rethrown.
		/// </summary>
		public Dictionary<string, string> GetCollectionServerInfo()
		{
            Dictionary<string, string> result = new Dictionary<string, string>();
			using (logX.DebugCall())
			{
				using (new Impersonate(ServiceEngine.Instance.serviceIdentity))
				{
					try
					{   
                        OperatingSystem os;

                        result.Add("ServerHost", Dns.GetHostName());
						result.Add("ServerVersion", Assembly.GetExecutingAssembly().
                            GetName().Version.ToString());

                        // These are the CoreGlobals default port constants, not values read back
                        // from the registered remoting channels.
                        result.Add("ServerPort", CoreGlobals.CollectionService_DefaultTcpPort.ToString());
                        result.Add("ServerPort-Secure", CoreGlobals.CollectionService_DefaultTcpPortSecure.ToString());
						result.Add("RepositoryVersion", "Dev - 2012-05-15 02:06");
						result.Add("RepositoryDatabase", CoreGlobals.RepositoryDatabase);
						result.Add("RepositoryHost", CoreGlobals.RepositoryHost);
                        // Unlike the other entries, this goes through RepositoryHelper. A failure
                        // reaching the repository host therefore fails the whole call.
                        result.Add("RepositoryHostVersion", RepositoryHelper.GetRepositoryHostVersion());

                        os = Environment.OSVersion;
                        result.Add("ServerOS", os.ToString());
					}
					catch (Exception x)
					{
                        logX.Error("Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl.GetCollectionServerInfo", x);
						throw;
					}
				}
			}
            return result;
		}


		#region Manage Server Topology
		/// <summary>
		/// Returns every monitored farm, enriching each one in place before returning it. An empty
		/// repository yields an empty list.
		/// </summary>
		public List<SPMonitoredFarm> GetFarms()
		{
			using (logX.DebugCall())
			{
				try
				{
                    CheckServerStateAndUserAccess();
                    using (new Impersonate(ServiceEngine.Instance.serviceIdentity))
					{
						List<SPMonitoredFarm> result = RepositoryHelper.GetSPMonitoredFarms();

						// in order to display the WFECount per farm (since the database doesn't know it in its data schema), we're going to have to populate this list
						foreach (SPMonitoredFarm farm in result)
						{
							// One extra repository call per farm, so three farms cost one list
							// query plus three count queries.
							farm.WFECount = RepositoryHelper.GetSPMonitoredFarms_WFECount(farm.SPFarmID);
                            farm.CheckContentSummaryStats();
						}

						return result;
					}
				}
				catch (Exception x)
				{
                    logX.Error("Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl.GetFarms", x);
					throw;
				}
			}
		}

		/// <summary>
		/// The farm is returned straight from the repository lookup after CheckContentSummaryStats
		/// runs on it.
		/// </summary>
		public SPMonitoredFarm GetFarm(int SPFarmID)
		{
			using (logX.DebugCall())
			{
				try
				{
                    CheckServerStateAndUserAccess();
                    using (new Impersonate(ServiceEngine.Instance.serviceIdentity))
					{
						SPMonitoredFarm result = RepositoryHelper.GetSPMonitoredFarm_byID(SPFarmID);
                        result.CheckContentSummaryStats();

						return result;
					}
				}
				catch (Exception x)
				{
					logX.Error("Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl.GetFarm", x);
					throw;
				}
			}
		}

		public SPMonitoredFarm GetFarmByPageID(int SPMonitoredPageID)
		{
			using (logX.DebugCall())
			{
				try
				{
                    CheckServerStateAndUserAccess();
                    using (new Impersonate(ServiceEngine.Instance.serviceIdentity))
					{
						SPMonitoredFarm result = RepositoryHelper.GetSPMonitoredFarm_byPageID(SPMonitoredPageID);
                        result.CheckContentSummaryStats();

						return result;
					}
				}
				catch (Exception x)
				{
					logX.Error("Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl.GetFarmByPageID", x);
					throw;
				}
			}
		}

		/// <summary>
		/// Order matters here. It validates the farm, rejects a duplicate name, discovers system
		/// info, stores the server, then builds thresholds and metric groups, and finally checks
		/// the license and queues a perf-metric job. If a step after AddSPMonitoredServer throws,
		/// the stored server, thresholds and metric groups stay in place, because nothing here
		/// removes them.
		/// </summary>
		public SPMonitoredServer AddServerToFarm(int SPFarmID, string serverName)
		{
			using (logX.DebugCall())
			{
				try
				{
                    CheckServerStateAndUserAccess();
                    using (new Impersonate(ServiceEngine.Instance.serviceIdentity))
					{
						SPMonitoredFarm farm = RepositoryHelper.GetSPMonitoredFarm_byID(SPFarmID);
						if (null == farm)
						{
							throw new Exception("Unknown FarmID " + SPFarmID);
						}


                        List<SPMonitoredServer> servers = RepositoryHelper.GetSPMonitoredServer_bySPFarmID(SPFarmID);
						foreach (SPMonitoredServer server in servers)
						{
							// Statics.HostsMatch decides equality rather than a plain string
							// compare. Adding "web01" when a matching name is already in the farm
							// throws before anything is written.
							if (Statics.HostsMatch(server.ServerName, serverName))
							{
								throw new Exception("A server named '" + serverName + "' already exists in the farm.");
							}
						}

                        // A token is built only when the farm's connection info exists. Otherwise
                        // DiscoverServerConfiguration is called with null.
                        AuthToken token = null;
                        SPConnectionInfo spconninfo = RepositoryHelper.GetSPConnectionInfo(farm.wmiciid);
                        if (spconninfo != null)
                            token = new AuthToken(spconninfo.option1, spconninfo.option2);

						SPMonitoredServer newServer = new SPMonitoredServer();
						newServer.ServerName = serverName;
						newServer.SPFarmID = SPFarmID;
						newServer.ManuallyAdded = true;

                        //do a server configuration review to update system info (cpu count and os version)
                        newServer.DiscoverServerConfiguration(token);
						
                        // Discovery runs before this insert, so the CPU count and OS details it
                        // gathers are part of the stored row.
                        RepositoryHelper.AddSPMonitoredServer(newServer);

                        //create threshold records for new server id
                        Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Jobs.GatherTopology.CreateInitialThresholdRecords(newServer.SPServerID);

						// create metric group configuration
						newServer.SetupMetricGroups();

						// Runs only after the server is stored, so the license check sees the new
						// server count, and a license failure leaves the server saved.
						LicenseHelper.CheckLicense(true);
						// Run Job_GatherServerPerfMetrics
						try
						{
							// The perf-metric job is scoped to the whole farm, not just the new
							// server. It is queued through RunJobOutOfBounds rather than run
							// inline, unlike RunJob_GatherServerPerfMetrics.
							GatherServerPerfMetrics job_GatherServerPerfMetrics = new GatherServerPerfMetrics(SPFarmID);
							ServiceEngine.Instance.RunJobOutOfBounds(job_GatherServerPerfMetrics);
						}
						catch (Exception x1)
						{
							logX.Error("Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl.RunJob_GatherServerPerfMetrics", x1);
							// A failure here is logged under the RunJob_GatherServerPerfMetrics
							// tag and then again by the outer catch below, giving two log entries.
							throw;
						}

						return newServer;
					}
				}
				catch (Exception x)
				{
					logX.Error("Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl.AddServerToFarm", x);
					throw;
				}
			}
		}

		/// <summary>
		/// Only servers flagged ManuallyAdded can be removed. The flag is read from the object the
		/// caller passes in, not reloaded from the repository.
		/// </summary>
		public void RemoveServerFromFarm(SPMonitoredServer server)
		{
			using (logX.DebugCall())
			{
				try
				{
                    CheckServerStateAndUserAccess();
                    using (new Impersonate(ServiceEngine.Instance.serviceIdentity))
					{
						if (false == server.ManuallyAdded)
						{
							throw new Exception("Only servers that have been manually added may be removed from a farm.");
						}

						RepositoryHelper.DeleteSPMonitoredServer(server);
					}
				}
				catch (Exception x)
				{
					logX.Error("Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl.RemoveServerFromFarm", x);
					throw;
				}
			}
		}

        /// <summary>
        /// A farm ID of -1 selects every monitored server across all farms. Any other value filters
        /// to that farm.
        /// </summary>
        public List<SPMonitoredServer> GetServers(int SPFarmID)
        {
            using (logX.DebugCall())
            {
                try
                {
                    CheckServerStateAndUserAccess(); //farmID is not dependant on a specific Server
                    using (new Impersonate(ServiceEngine.Instance.serviceIdentity))
                    {
                        if (SPFarmID == -1)
                        {
                            return RepositoryHelper.GetSPMonitoredServers();
                        }
                        return RepositoryHelper.GetSPMonitoredServer_bySPFarmID(SPFarmID);
                    }
                }
                catch (Exception x)
                {
                    logX.Error("Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl.GetServers", x);
                    throw;
                }
            }
        }
		#endregion

		#region Pages and Web Parts
		/// <summary>
		/// A farm ID of -1 switches to the unfiltered GetSPMonitoredPages call. Any other ID goes
		/// through the per-farm query.
		/// </summary>
		public List<SPMonitoredPage> GetPagesForFarm(int SPFarmID)
		{
			using (logX.DebugCall())
			{
				try
				{
                    CheckServerStateAndUserAccess();
                    using (new Impersonate(ServiceEngine.Instance.serviceIdentity))
					{
                        if (SPFarmID == -1)
                        {
                            return RepositoryHelper.GetSPMonitoredPages();
                        }
                        return RepositoryHelper.GetSPMonitoredPages_byFarmID_withAlerts(SPFarmID);
					}
				}
				catch (Exception x)
				{
					logX.Error("Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl.GetPagesForFarm", x);
					throw;
				}
			}
		}

        public List<SPMonitoredPage> GetPagesForWebApp(string WebAppID)
        {
            using (logX.DebugCall())
            {
                try
                {
                    CheckServerStateAndUserAccess();
                    using (new Impersonate(ServiceEngine.Instance.serviceIdentity))
                    {
                        return RepositoryHelper.GetSPMonitoredPages_byWebApp_withAlerts(WebAppID);
                    }
                }
                catch (Exception x)
                {
                    logX.Error("Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl.GetPagesForWebApp", x);
                    throw;
                }
            }
        }

        /// <summary>
        /// Same pattern as GetPagesForWebApp, keyed by site collection ID instead of web
        /// application ID.
        /// </summary>
        public List<SPMonitoredPage> GetPagesForSiteCollection(int SCID)
        {
            using (logX.DebugCall())
            {
                try
                {
                    CheckServerStateAndUserAccess();
                    using (new Impersonate(ServiceEngine.Instance.serviceIdentity))
                    {
                        return RepositoryHelper.GetSPMonitoredPages_bySiteCollection_withAlerts(SCID);
                    }
                }
                catch (Exception x)
                {
                    logX.Error("Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl.GetPagesForFarm", x);
                    throw;
                }
            }
        }

		/// <summary>
		/// Asks the farm's Central Admin site for its site home pages and flattens the XML into a
		/// URL map. Each SPSite maps its SiteURL to itself, and each ListURL child maps its url to
		/// its title. An unknown farm ID throws before any request is made.
		/// </summary>
		public Dictionary<string, string> GetPagesFromSharePoint(int SPFarmID)
		{
			using (logX.DebugCall())
			{
				try
				{
                    CheckServerStateAndUserAccess();
                    using (new Impersonate(ServiceEngine.Instance.serviceIdentity))
					{
						Dictionary<string, string> foundPages = new Dictionary<string, string>();

						// get the farm

						SPMonitoredFarm farm = RepositoryHelper.GetSPMonitoredFarm_byID(SPFarmID);
						if (null == farm)
						{
							throw new Exception("Unknown SharePoint FarmID: " + SPFarmID);
						}

						// connect to the central admin url
						string CAURL = farm.CentralAdminURL;

						try
						{
							XmlDocument spfarm = Melretro.SharePoint.DiagnosticManager.CoreServices.SharePoint.WebsiteHelper.GetSharePointSiteHomePages(CAURL);
							// A root element other than SPFarm is treated as an error reply. Its
							// XML is logged as a warning and a plain Exception is thrown, which
							// the XmlException handler below does not translate.
							if (0 != spfarm.DocumentElement.Name.CompareTo("SPFarm"))
							{
								// error condition
								logX.WarnFormat("Error executing SharePoint page scan:\n{0}", spfarm.OuterXml.ToString());
								throw new Exception("Error executing SharePoint page scan.");
							}

							// it better be an SPFarm
							foreach (XmlElement eWebApp in XmlHelpers.FindChildrenWithName(spfarm.DocumentElement, "SPWebApplication"))
							{
								foreach (XmlElement eSite in XmlHelpers.FindChildrenWithName(eWebApp, "SPSite"))
								{
									// Dictionary.Add throws ArgumentException when a URL repeats,
									// for example a site URL that also appears as a list URL. That
									// exception is not an XmlException, so it reaches the outer
									// catch unchanged.
									foundPages.Add(eSite.GetAttribute("SiteURL"), eSite.GetAttribute("SiteURL"));

									foreach (XmlElement eList in XmlHelpers.FindChildrenWithName(eSite, "ListURL"))
									{
										foundPages.Add(eList.GetAttribute("url"), eList.GetAttribute("title"));
									}
								}
							}
						}
						catch (XmlException)
						{
							// throw a more appropriate exception.
							throw new Exception("Melretro SharePoint Web Part not installed.");
						}

						return foundPages;
					}
				}
				catch (Exception x)
				{
					logX.Error("Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl.GetPagesForFarm", x);
					throw;
				}
			}
		}
		#endregion

		#region Manualy Run Job
		/// <summary>
		/// Runs the topology job inline on the remoting call's thread whatever the scheduler is
		/// doing, so the caller waits until the job finishes.
		/// </summary>
		public void RunJob_GatherTopology(int SPFarmID)
		{
			using (logX.DebugCall())
			{
				try
				{
                    CheckServerStateAndUserAccess();
                    using (new Impersonate(ServiceEngine.Instance.serviceIdentity))
					{
						GatherTopologyRemotely job_GatherTopology = new GatherTopologyRemotely(SPFarmID);
						job_GatherTopology.Perform();
					}
				}
				catch (Exception x)
				{
					logX.Error("Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl.RunJob_GatherTopology", x);
					throw;
				}
			}
		}

		/// <summary>
		/// Also runs inline, blocking the caller for the length of the item-count scan.
		/// </summary>
		public void RunJob_GatherSPItemCounts(int SPFarmID)
		{
			using (logX.DebugCall())
			{
				try
				{
                    CheckServerStateAndUserAccess();
                    using (new Impersonate(ServiceEngine.Instance.serviceIdentity))
					{
						GatherSPItemCounts job_GatherSPItemCounts = new GatherSPItemCounts(SPFarmID);
						job_GatherSPItemCounts.Perform();
					}
				}
				catch (Exception x)
				{
					logX.Error("Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl.RunJob_GatherSPItemCounts", x);
					throw;
				}
			}
		}

        /// <summary>
        /// CheckServerStateAndUserAccess has already limited the status to Started or Finished. So
        /// when Started, the job is queued through the engine, and when Finished, it runs
        /// synchronously here.
        /// </summary>
        public void RunJob_GatherSiteData(int SPFarmID)
        {
            using (logX.DebugCall())
            {
                try
                {
                    CheckServerStateAndUserAccess();
                    using (new Impersonate(ServiceEngine.Instance.serviceIdentity))
                    {
                        GatherSiteData job_GatherSiteData = new GatherSiteData(SPFarmID);
                        if (ServiceEngine.Instance.Scheduler.Status == SchedulerStates.Started)
                        {
                            ServiceEngine.Instance.RunJobOutOfBounds(job_GatherSiteData);
                        }
                        else
                        {
                            job_GatherSiteData.Perform();
                        }
                    }
                }
                catch (Exception x)
                {
                    logX.Error("Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl.RunJob_GatherSiteData", x);
                    throw;
                }
            }
        }

        /// <summary>
        /// Allows one fragmentation job per farm while the scheduler runs. The duplicate check only
        /// applies on the queued path, because the inline path runs when the scheduler is Finished.
        /// </summary>
        public void RunJob_GatherDatabaseFragmentation(int SPFarmID)
        {
            using (logX.DebugCall())
            {
                try
                {
                    CheckServerStateAndUserAccess();
                    using (new Impersonate(ServiceEngine.Instance.serviceIdentity))
                    {
                        GatherDatabaseFragmentation job_GatherDatabaseFragmentation = new GatherDatabaseFragmentation(SPFarmID);
                        if (ServiceEngine.Instance.Scheduler.Status == SchedulerStates.Started)
                        {
                            // Asks the scheduler whether an equivalent job is already running. It
                            // is called before RunJobOutOfBounds so a second request is rejected
                            // rather than queued.
                            if (ServiceEngine.Instance.Scheduler.IsJobRunning(job_GatherDatabaseFragmentation))
                            {
                                throw new Exception("Only one request to gather database fragmentation per farm may be made at a time. Retry your request once the current request has completed.");
                            }

                            ServiceEngine.Instance.RunJobOutOfBounds(job_GatherDatabaseFragmentation);
                        }
                        else
                        {
                            job_GatherDatabaseFragmentation.Perform();
                        }
                    }
                }
                catch (Exception x)
                {
                    logX.Error("Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl.RunJob_GatherDatabaseFragmentation", x);
                    throw;
                }
            }
        }

        /// <summary>
        /// Same flow as the farm-wide overload, but the job is limited to the databases passed in.
        /// Its duplicate-job rejection uses a different message.
        /// </summary>
        public void RunJob_GatherDatabaseFragmentation(int SPFarmID, List<SPSQLInstanceDB> justTheseDBs)
        {
            using (logX.DebugCall())
            {
                try
                {
                    CheckServerStateAndUserAccess();
                    using (new Impersonate(ServiceEngine.Instance.serviceIdentity))
                    {
                        GatherDatabaseFragmentation job_GatherDatabaseFragmentation = new GatherDatabaseFragmentation(SPFarmID);
                        // Assigned before IsJobRunning and before Perform, so both the duplicate
                        // check and the run see the restricted database list.
                        job_GatherDatabaseFragmentation.CustomDBList = justTheseDBs;
                        if (ServiceEngine.Instance.Scheduler.Status == SchedulerStates.Started)
                        {
                            if (ServiceEngine.Instance.Scheduler.IsJobRunning(job_GatherDatabaseFragmentation))
                            {
                                throw new Exception("You are already running a Gather Fragmentation job on databases in this farm.  A second job may not be submitted until the first job finishes.");
                            }

                            ServiceEngine.Instance.RunJobOutOfBounds(job_GatherDatabaseFragmentation);
                        }
                        else
                        {
                            job_GatherDatabaseFragmentation.Perform();
                        }
                    }
                }
                catch (Exception x)
                {
                    logX.Error("Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl.RunJob_GatherDatabaseFragmentation", x);
                    throw;
                }
            }
        }

        /// <summary>
        /// Runs inline on the caller's thread, while AddServerToFarm queues the same job type
        /// through RunJobOutOfBounds.
        /// </summary>
        public void RunJob_GatherServerPerfMetrics(int SPFarmID)
        {
            using (logX.DebugCall())
            {
                try
                {
                    CheckServerStateAndUserAccess();
                    using (new Impersonate(ServiceEngine.Instance.serviceIdentity))
                    {
                        GatherServerPerfMetrics job_GatherServerPerfMetrics = new GatherServerPerfMetrics(SPFarmID);
                        job_GatherServerPerfMetrics.Perform();
                    }
                }
                catch (Exception x)
                {
                    logX.Error("Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl.RunJob_GatherServerPerfMetrics", x);
                    throw;
                }
            }
        }
		#endregion
	}
}
