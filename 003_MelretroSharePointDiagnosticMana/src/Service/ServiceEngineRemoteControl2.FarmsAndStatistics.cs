/*
 * Exposes remote-callable operations that read and change monitoring data for SharePoint farms:
 * site collections, monitored pages, OS, IIS and page statistics, and farm add, edit and remove.
 * Every public method that does its own work follows one pattern: open a debug trace scope, call
 * CheckServerStateAndUserAccess, impersonate ServiceEngine.Instance.serviceIdentity, call into
 * Helpers.RepositoryHelper, and on failure log the error and rethrow it. AddFarm is the largest
 * path: it runs connection checks, inserts the farm and its records, and gathers the topology, all
 * inside a timed delegate. It then triggers the scheduled tasks and a data-gathering job outside
 * the timer. If anything fails after the farm row exists, the partly added farm is deleted.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Web;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security;


using BBS.TracerX;

using Ionic.Zip;


namespace Melretro.SharePoint.DiagnosticManager.CoreServices.Service
{
    public partial class ServiceEngineRemoteControl2 : MarshalByRefObject
    {
        #region Database
        /// <summary>
        /// Returns the site collections stored for one web application, with
        /// CheckContentSummaryStats run on each object before the list goes back to the caller.
        /// </summary>
        public List<Objects.SPSiteCollection> GetSiteCollectionsForWebApp(string WebAppID)
        {
            // The trace scope wraps the whole call, so the access check and impersonation are
            // traced too. Every method below nests them in this same order.
            using (logX.DebugCall())
            {
                // Runs before impersonation, so the state and access check runs under the caller's
                // identity, not under the service account.
                CheckServerStateAndUserAccess();
                // Repository access runs as the service identity. Disposing the Impersonate object
                // at the end of the using block ends the impersonation, even when an exception
                // escapes.
                using (Helpers.Impersonate i = new Helpers.Impersonate(ServiceEngine.Instance.serviceIdentity))
                {
                    try
                    {
                        var ret = Helpers.RepositoryHelper.GetSPSiteCollections(WebAppID);

                        // Post-processing runs while impersonation is still active, so any
                        // repository access inside CheckContentSummaryStats also uses the service
                        // identity.
                        foreach (var s in ret)
                            s.CheckContentSummaryStats();

                        return ret;
                    }
                    catch (Exception ex)
                    {
                        logX.Error("Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl.GetSiteCollectionsForWebApp", ex);
                        throw;
                    }
                }
            }
        }

        #region Pages
        /// <summary>
        /// Convenience overload that evaluates pages as of the current UTC time.
        /// </summary>
        public List<Objects.SPMonitoredPage> GetServerPages(int SPServerID)
        {
            return GetServerPages(SPServerID, DateTime.UtcNow);
        }

        /// <summary>
        /// Returns the pages monitored on one server as of AsOfUTC, with each page's
        /// pageDetailStatus.State raised according to its control counts at that time.
        /// </summary>
        public List<Objects.SPMonitoredPage> GetServerPages(int SPServerID, DateTime AsOfUTC)
        {
            using (logX.DebugCall())
            {
                CheckServerStateAndUserAccess();
                using (Helpers.Impersonate i = new Helpers.Impersonate(ServiceEngine.Instance.serviceIdentity))
                {
                    try
                    {
                        // Base page list with alerts already attached, filtered to the given
                        // server and point in time.
                        var ret = Helpers.RepositoryHelper.GetSPMonitoredPage_byServer_withAlerts(SPServerID, AsOfUTC);

                        //Set the pageDetailStatus based on the page's active controls counts.
                        foreach (var pg in ret)
                        {
                            // A fresh overview object is filled per page. This means one extra
                            // repository query per page, so the cost grows with the page count.
                            var counts = new Objects.SPServerPageOverview();
                            Helpers.RepositoryHelper.GetControlCounts_bySPServerIDPageID(SPServerID, pg.SPMonitoredPageID, AsOfUTC, counts);

                            // Critical takes precedence over warning. For example,
                            // criticalWebParts = 1 with warningHtmlControls = 3 gives Critical,
                            // and all critical counts 0 with warningWebControls = 2 gives Warning.
                            // When all six counts are 0, the State loaded from the repository is
                            // left unchanged.
                            if (counts.criticalHtmlControls > 0 || counts.criticalWebControls > 0 || counts.criticalWebParts > 0)
                                pg.pageDetailStatus.State = CoreGlobals.MonitoredStateFlags.Critical;
                            else if (counts.warningHtmlControls > 0 || counts.warningWebControls > 0 || counts.warningWebParts > 0)
                                pg.pageDetailStatus.State = CoreGlobals.MonitoredStateFlags.Warning;
                        }

                        return ret;
                    }
                    catch (Exception ex)
                    {
                        logX.Error("Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl.GetServerPages", ex);
                        throw;
                    }
                }
            }
        }
        #endregion

        #region Statistics
        /// <summary>
        /// Returns OS statistics rows for a server. statCount is passed unchanged to the repository
        /// query.
        /// </summary>
        public List<Objects.SPOSStatistics> GetOSStatsForServer(int SPServerID, int statCount)
        {
            using (logX.DebugCall())
            {
                CheckServerStateAndUserAccess();
                using (Helpers.Impersonate i = new Helpers.Impersonate(ServiceEngine.Instance.serviceIdentity))
                {
                    try
                    {
                        return Helpers.RepositoryHelper.GetSPOSStatistics_bySPServerID_wMax(SPServerID, statCount);
                    }
                    catch (Exception ex)
                    {
                        logX.Error("Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl.GetOSStatsForServer", ex);
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// IIS counterpart of GetOSStatsForServer, with the same access, impersonation and error
        /// handling.
        /// </summary>
        public List<Objects.SPIISStatistics> GetIISStatsForServer(int SPServerID, int statCount)
        {
            using (logX.DebugCall())
            {
                CheckServerStateAndUserAccess();
                using (Helpers.Impersonate i = new Helpers.Impersonate(ServiceEngine.Instance.serviceIdentity))
                {
                    try
                    {
                        return Helpers.RepositoryHelper.GetSPIISStatistics_bySPServerID_wMax(SPServerID, statCount);
                    }
                    catch (Exception ex)
                    {
                        logX.Error("Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl.GetIISStatsForServer", ex);
                        throw;
                    }
                }
            }
        }
        #endregion

        #region Farms

        /// <summary>
        /// Adds a farm without any stored credentials: all six credential arguments are null, so
        /// all three connection ids end up as 0.
        /// </summary>
        public Objects.SPMonitoredFarm AddFarm(string farmName, string serverName)
        {
            return AddFarm(farmName, serverName, null, null, null, null, null, null);
        }

        /// <summary>
        /// Creates a new monitored farm from its topology server and returns the saved farm.
        /// Passwords arrive encrypted and are decrypted with SPConnectionInfo.DecryptWithSalt
        /// before use. For each of the WMI, database and web credential pairs, a non-empty user
        /// name stores a connection info record, and an empty one leaves the matching id at 0.
        /// </summary>
        public Objects.SPMonitoredFarm AddFarm(string farmName, string serverName, string wmiUser, string wmiPass, string dbUser, string dbPass, string webUser, string webPass)
        {
            using (logX.DebugCall())
            {
                CheckServerStateAndUserAccess();
                using (Helpers.Impersonate i = new Helpers.Impersonate(ServiceEngine.Instance.serviceIdentity))
                {
                    // Declared outside the try and the delegate so the catch block can see
                    // whatever the delegate assigned. A non-zero SPFarmID there means the farm row
                    // was saved and must be removed on failure.
                    Objects.SPMonitoredFarm farm = null;
                    try
                    {

                        // All topology and database work goes into this delegate so that
                        // Scheduler.RunWithTimeout can bound it with the add-farm timeout.
                        Scheduler.RunWithTimeoutMethod method = null;

                        #region get topology server data
                        method = () =>
                        {
                            logX.DebugFormat("Getting info about server: {0}", serverName);

                            AuthToken authToken = null;
                            // With no WMI user, authToken stays null and the gatherer is called
                            // without explicit credentials.
                            if (!string.IsNullOrEmpty(wmiUser))
                            {
                                // wmiPass is replaced by its decrypted value. That same decrypted
                                // value is used both for the token here and later for the stored
                                // WMI connection info.
                                wmiPass = Objects.SPConnectionInfo.DecryptWithSalt(wmiPass);
                                authToken = new AuthToken(wmiUser, wmiPass);
                            }

                            // First contact with the topology server. Its failure stops the add
                            // before anything is written to the database.
                            var computerData = SharePoint.Gatherer.GetComputerData(serverName, false, authToken);

                            // The gatherer reports failure through gatherFailed and errorMessage
                            // rather than by throwing, so the code turns that result into an
                            // exception here.
                            if (computerData.gatherFailed)
                            {
                                string msg = string.Format("Unable to connect to the topology server for the new farm: {0}\n{1}",
                                                            serverName,
                                                            computerData.errorMessage);
                                logX.ErrorFormat(msg);
                                throw new Exception(msg);
                            }

                            string product = "";
                            string version = "";
                            string build = "";

                            // A non-empty return string signals a lookup problem. It is only
                            // logged, and the farm is still created with whatever product, version
                            // and build values came back.
                            string versionLookupMsg =
                                                SharePoint.Gatherer.GetSharePointVersionInformation(serverName, authToken,
                                                                                                    out product,
                                                                                                    out version,
                                                                                                    out build);
                            if (versionLookupMsg != "")
                            {
                                logX.ErrorFormat(versionLookupMsg);
                            }

                            // Rejects a duplicate farm name before any insert.
                            farm = Helpers.RepositoryHelper.GetSPMonitoredFarm_byName(farmName);
                            if (farm != null)
                            {
                                string msg = string.Format("A farm already exists with the given name: {0}",
                                                            farmName);
                                logX.ErrorFormat(msg);
                                // Cleared before throwing so the catch block, seeing a null farm,
                                // does not delete the existing farm that has the same name.
                                farm = null;
                                throw new Exception(msg);
                            }
                            // FarmName and FarmNameFriendly both start as the given name. EditFarm
                            // later refuses to change FarmName.
                            farm = new Objects.SPMonitoredFarm();
                            farm.FarmName = farmName;
                            farm.FarmNameFriendly = farmName;
                            farm.TopoServerName = serverName;
                            farm.SPProduct = product;
                            farm.SPVersion = version;
                            farm.SPBuild = build;
                            // Uses the name reported by the gathered computer data, which can
                            // differ from the serverName the caller typed.
                            farm.CentralAdminURL = Jobs.GatherTopologyViaWebPart.GetSharePointAdminURL(computerData.name, authToken);
                            farm.Active = true;

                            // Unlike the database and web branches, this one stores wmiPass
                            // directly, because it was already decrypted above.
                            if (!string.IsNullOrEmpty(wmiUser))
                            {
                                var wmiConnInfo = new Objects.SPConnectionInfo();
                                wmiConnInfo.option1 = wmiUser;
                                wmiConnInfo.option2 = wmiPass;
                                // The returned object carries the new ciid, which becomes the
                                // farm's reference to these credentials.
                                wmiConnInfo = Helpers.RepositoryHelper.AddSPConnectionInfo(wmiConnInfo);
                                farm.wmiciid = wmiConnInfo.ciid;
                            }
                            else
                            {
                                farm.wmiciid = 0;
                            }

                            // The database and web credentials are decrypted only here, since they
                            // are not needed to reach the topology server.
                            if (!string.IsNullOrEmpty(dbUser))
                            {
                                var dbConnInfo = new Objects.SPConnectionInfo();
                                dbConnInfo.option1 = dbUser;
                                dbConnInfo.option2 = Objects.SPConnectionInfo.DecryptWithSalt(dbPass);
                                dbConnInfo = Helpers.RepositoryHelper.AddSPConnectionInfo(dbConnInfo);
                                farm.dbciid = dbConnInfo.ciid;
                            }
                            else
                            {
                                farm.dbciid = 0;
                            }
                            if (!string.IsNullOrEmpty(webUser))
                            {
                                var webConnInfo = new Objects.SPConnectionInfo();
                                webConnInfo.option1 = webUser;
                                webConnInfo.option2 = Objects.SPConnectionInfo.DecryptWithSalt(webPass);
                                webConnInfo = Helpers.RepositoryHelper.AddSPConnectionInfo(webConnInfo);
                                farm.webciid = webConnInfo.ciid;
                            }
                            else
                            {
                                farm.webciid = 0;
                            }

                            // After this insert the code relies on farm.SPFarmID being set. The
                            // threshold records, the topology job and the cleanup in the catch
                            // block all use that id.
                            Helpers.RepositoryHelper.AddSPMonitoredFarm(farm);

                            // Threshold records are created before topology gathering, while
                            // schedule records wait until gathering has succeeded.
                            Jobs.GatherTopology.CreateInitialFarmThresholdRecords(farm.SPFarmID);

                            // Runs synchronously inside the timed delegate, so a slow topology
                            // server counts against the add-farm timeout.
                            Jobs.GatherTopologyRemotely job_gatherTopo = new Jobs.GatherTopologyRemotely(farm.SPFarmID);
                            job_gatherTopo.Perform();

                            // The job reports failure through JobSucceeded and FailedWith rather
                            // than by throwing, so failure is turned into an exception here. This
                            // sends control to the catch block, which deletes the partly added
                            // farm.
                            if (!job_gatherTopo.JobSucceeded)
                            {
                                if (job_gatherTopo.FailedWith != null)
                                {
                                    // A primary key violation on the web application table while
                                    // gathering topology is read as this SharePoint farm already
                                    // being monitored under another record, and the caller gets a
                                    // readable message instead.
                                    if (job_gatherTopo.FailedWith.Message.Contains("Violation of PRIMARY KEY constraint 'PKSPWebApplication"))
                                    {
                                        throw new Exception("This farm has already been added to your Collection Service.  A SharePoint Farm may only be added once to the Collection Service.");
                                    }
                                    else
                                    {
                                        throw job_gatherTopo.FailedWith;
                                    }
                                }
                                else
                                {
                                    throw new Exception("Error gathering farm topology.  Please check the logs.");
                                }
                            }

                            // Reached only when topology gathering succeeded.
                            Jobs.GatherTopology.CreateInitialScheduleRecords(farm.SPFarmID);

                            //Automatically add the Central Administration page to our monitored pages.
                            UriBuilder centralAdminURI = new UriBuilder(farm.CentralAdminURL);
                            // Matches the host part of CentralAdminURL against the servers just
                            // gathered for this farm.
                            List<Objects.SPMonitoredServer> CAServers = Helpers.RepositoryHelper.GetSPMonitoredServer_byName(farm.SPFarmID, centralAdminURI.Host);
                            if (CAServers.Count > 0) //Should pretty much always be true.
                            {
                                List<int> caServerList = new List<int>();
                                caServerList.Add(CAServers[0].SPServerID);

                                // When the hosting server is known, the page is tied to the first
                                // matching server only.
                                AddPage(farm.SPFarmID, centralAdminURI.ToString(), "Central Administration", true, true, false, false, 2, 2, caServerList, false, false);
                            }
                            else
                            {
                                logX.WarnFormat("Couldn't find Central Admin Server {0} in database", centralAdminURI.Host);

                                // Fallback when the host is not found among the farm's servers:
                                // the third boolean flag becomes true and no server list is given.
                                AddPage(farm.SPFarmID, centralAdminURI.ToString(), "Central Administration", true, true, true, false, 2, 2, null, false, false);
                            }
                        };

                        string timerName = "AddFarm";
                        // CoreGlobals.CollectionService_AddFarmTimeout is read as a number of
                        // seconds, for example 120 gives a 2-minute limit for the whole delegate.
                        TimeSpan maxWait = new TimeSpan(0, 0, CoreGlobals.CollectionService_AddFarmTimeout);

                        // Returns only after the delegate completes or the limit is hit. A timeout
                        // surfaces as an exception that the catch block recognises by its message
                        // text.
                        Scheduler.RunWithTimeout(timerName, maxWait, method);
                        #endregion

                        //Do this separately so a timeout here doesn't cause permanent errors on what is a function that
                        //we can always try once again if it fails the first time.
                        ServiceEngine.Instance.RunScheduledTasks();

                        //Have the service run the "GatherData" job immediately so the data for the new farm becomes available sooner.
                        Jobs.GatherSiteData job_gatherData = new Jobs.GatherSiteData(farm.SPFarmID);
                        // Starts the job through the engine with the newly created farm's id.
                        // Because farm is non-null here, the delegate finished and the id was
                        // assigned.
                        ServiceEngine.Instance.RunJobOutOfBounds(job_gatherData);

                        // The returned farm carries the new SPFarmID and connection ids set during
                        // the add.
                        return farm;
                    }
                    catch (Exception ex)
                    {
                        // Cleanup and message translation follow. Any exception raised here,
                        // including from the calls after the timer, leads to deleting the farm.
                        logX.Error("Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl.AddFarm", ex);

                        //If we actually added any of the farm, get rid of it.
                        if (farm != null && farm.SPFarmID != 0)
                        {
                            logX.Warn("Removing any part of the farm that did get added.");

                            // Errors during cleanup are swallowed so the original failure is the
                            // one handled below.
                            try { Helpers.RepositoryHelper.DeleteSPMonitoredFarm(farm); }
                            catch (Exception) { }
                        }

                        // Exceptions are told apart only by their message text. A message
                        // containing "RunWithTimeout" is replaced by a generic message about
                        // reaching the topology server.
                        if (ex.Message.Contains("RunWithTimeout"))
                        {
                            throw new Exception("The Collection Service was unable to connect to the topology server to get the farm servers in a reasonable amount of time. The operation was aborted.");
                        }

                        // The second timeout form is replaced by a message that reports the
                        // configured limit in seconds.
                        if (ex.Message.Contains("request was cancelled because it took longer"))
                        {
                            throw new Exception("The Add Farm timeout of " + CoreGlobals.CollectionService_AddFarmTimeout + " seconds was exceeded while trying to add this farm.");
                        }

                        // Any other exception, including the duplicate-name and already-added
                        // messages built above, is rethrown unchanged.
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Replaces the farm's three credential references and then saves the farm through
        /// EditFarm(farm). Each non-empty user name stores a new connection info record with a
        /// decrypted password and points the farm at it. An empty user name sets the matching id to
        /// 0, which drops that credential from the farm.
        /// </summary>
        public void EditFarm(Objects.SPMonitoredFarm farm, string wmiUser, string wmiPass, string dbUser, string dbPass, string webUser, string webPass)
        {
            using (logX.DebugCall())
            {
                CheckServerStateAndUserAccess();
                using (Helpers.Impersonate i = new Helpers.Impersonate(ServiceEngine.Instance.serviceIdentity))
                {
                    try
                    {

                        // Unlike AddFarm, this method decrypts wmiPass only at the point of
                        // storing it, since no WMI connection is made here.
                        if (!string.IsNullOrEmpty(wmiUser))
                        {
                            var wmiConnInfo = new Objects.SPConnectionInfo();
                            wmiConnInfo.option1 = wmiUser;
                            wmiConnInfo.option2 = Objects.SPConnectionInfo.DecryptWithSalt(wmiPass);
                            wmiConnInfo = Helpers.RepositoryHelper.AddSPConnectionInfo(wmiConnInfo);
                            farm.wmiciid = wmiConnInfo.ciid;
                        }
                        else
                        {
                            farm.wmiciid = 0;
                        }

                        if (!string.IsNullOrEmpty(dbUser))
                        {
                            var dbConnInfo = new Objects.SPConnectionInfo();
                            dbConnInfo.option1 = dbUser;
                            dbConnInfo.option2 = Objects.SPConnectionInfo.DecryptWithSalt(dbPass);
                            dbConnInfo = Helpers.RepositoryHelper.AddSPConnectionInfo(dbConnInfo);
                            farm.dbciid = dbConnInfo.ciid;
                        }
                        else
                        {
                            farm.dbciid = 0;
                        }
                        if (!string.IsNullOrEmpty(webUser))
                        {
                            var webConnInfo = new Objects.SPConnectionInfo();
                            webConnInfo.option1 = webUser;
                            webConnInfo.option2 = Objects.SPConnectionInfo.DecryptWithSalt(webPass);
                            webConnInfo = Helpers.RepositoryHelper.AddSPConnectionInfo(webConnInfo);
                            farm.webciid = webConnInfo.ciid;
                        }
                        else
                        {
                            farm.webciid = 0;
                        }


                        // The overload repeats the access check and opens a second, nested
                        // impersonation before validating and saving.
                        EditFarm(farm);

                    }
                    catch (Exception ex)
                    {
                        logX.Error("Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl.EditFarm", ex);
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Saves changes to an existing farm. It allows the topology server name to change only
        /// when both servers report the same SharePoint farm identity, and it always keeps the
        /// stored FarmName.
        /// </summary>
        public void EditFarm(Objects.SPMonitoredFarm farm)
        {
            using (logX.DebugCall())
            {
                CheckServerStateAndUserAccess();
                using (Helpers.Impersonate i = new Helpers.Impersonate(ServiceEngine.Instance.serviceIdentity))
                {
                    try
                    {

                        // The farm is looked up by SPFarmID, so an id of 0 or an unknown id ends
                        // in the exception below.
                        var existingFarm = Helpers.RepositoryHelper.GetSPMonitoredFarm_byID(farm.SPFarmID);

                        if (existingFarm == null)
                            throw new Exception("Given farm does not exist in the database.");

                        //Ensure that we're using the same SharePoint farm, just a possibly new host name.
                        if (existingFarm.TopoServerName.CompareTo(farm.TopoServerName) != 0)
                        {
                            // Only called when the name differs. Both lookups pass a null auth
                            // token rather than the farm's stored WMI credentials.
                            string existingGUID = Jobs.GatherTopologyViaWebPart.GetSharePointGUID(existingFarm.TopoServerName, null);
                            string newGUID = Jobs.GatherTopologyViaWebPart.GetSharePointGUID(farm.TopoServerName, null);

                            // Different identities mean the new host belongs to another SharePoint
                            // farm, and the update is refused before anything is written.
                            if (existingGUID.CompareTo(newGUID) != 0)
                                throw new Exception("You are attempting to switch the topology server of this farm to point to a different SharePoint farm.  This is not allowed.");
                        }


                        //Force the farm name, set the name to itself.  If we updated the farm name, sharepoint would fail to match the existing farm and think this is a new farm.
                        farm.FarmName = existingFarm.FarmName;
                        // Everything else on the passed object, including FarmNameFriendly and the
                        // connection ids, is written as given.
                        Helpers.RepositoryHelper.UpdateSPMonitoredFarm(farm);
                    }
                    catch (Exception ex)
                    {
                        logX.Error("Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl.EditFarm", ex);
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Deletes a farm by id and sets CoreGlobals.logNoFarmsFirstTime back to true.
        /// </summary>
        public void RemoveFarm(int SPFarmID)
        {
            using (logX.DebugCall())
            {
                CheckServerStateAndUserAccess();
                using (Helpers.Impersonate i = new Helpers.Impersonate(ServiceEngine.Instance.serviceIdentity))
                {
                    try
                    {
                        // A new object holding only the id is enough for the delete. The same call
                        // is used for cleanup in AddFarm.
                        Helpers.RepositoryHelper.DeleteSPMonitoredFarm(new Objects.SPMonitoredFarm() { SPFarmID = SPFarmID });

                        // Reached only when the delete does not throw.
                        CoreGlobals.logNoFarmsFirstTime = true;
                    }
                    catch (Exception ex)
                    {
                        logX.Error("Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl.RemoveFarm", ex);
                        throw;
                    }
                }
            }
        }
        #endregion

        #region Page Stats
        /// <summary>
        /// Returns page statistics for one page on one server. statCount is passed straight to the
        /// repository query.
        /// </summary>
        public List<Objects.SPPageStatistic> GetPageStatsForServer(int SPServerID, int SPMonitoredPageID, int statCount)
        {
            using (logX.DebugCall())
            {
                CheckServerStateAndUserAccess();
                using (Helpers.Impersonate i = new Helpers.Impersonate(ServiceEngine.Instance.serviceIdentity))
                {
                    try
                    {
                        return Helpers.RepositoryHelper.GetSPPageStatistics_bySPServerIDPageID_wMax(SPServerID, SPMonitoredPageID, statCount);
                    }
                    catch (Exception ex)
                    {
                        logX.Error("Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl.GetPageStatsForServer", ex);
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Returns statistics for a page over a date range across servers, with no server filter.
        /// The dates are passed as given, and this method does no UTC conversion.
        /// </summary>
        public List<Objects.SPPageStatistic> GetPageStatsOverTime(int SPMonitoredPageID, DateTime startDate, DateTime endDate)
        {
            using (logX.DebugCall())
            {
                CheckServerStateAndUserAccess();
                using (Helpers.Impersonate i = new Helpers.Impersonate(ServiceEngine.Instance.serviceIdentity))
                {
                    try
                    {
                        return Helpers.RepositoryHelper.GetSPPageStatistics_byPageID_overRange(SPMonitoredPageID, startDate, endDate);
                    }
                    catch (Exception ex)
                    {
                        logX.Error("Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl.GetPageStatsOverTime", ex);
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Same range query limited to one server. Note the argument order: the page id comes first
        /// here but second in the repository call.
        /// </summary>
        public List<Objects.SPPageStatistic> GetPageStatsOverTime(int SPMonitoredPageID, int SPServerID, DateTime startDate, DateTime endDate)
        {
            using (logX.DebugCall())
            {
                CheckServerStateAndUserAccess();
                using (Helpers.Impersonate i = new Helpers.Impersonate(ServiceEngine.Instance.serviceIdentity))
                {
                    try
                    {
                        return Helpers.RepositoryHelper.GetSPPageStatistics_bySPServerIDPageID_OverRange(SPServerID, SPMonitoredPageID, startDate, endDate);
                    }
                    catch (Exception ex)
                    {
                        logX.Error("Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl.GetPageStatsOverTime", ex);
                        throw;
                    }
                }
            }
        }

        #endregion

        #region Page Detail Stats

        /// <summary>
        /// Returns detail statistics for a page on a server, each with its HTML controls, web
        /// controls and web parts loaded.
        /// </summary>
        public List<Objects.SPPageDetailStats> GetPageDetailStatsForServer(int SPServerID, int SPMonitoredPageID, int statCount)
        {
            using (logX.DebugCall())
            {
                CheckServerStateAndUserAccess();
                using (Helpers.Impersonate i = new Helpers.Impersonate(ServiceEngine.Instance.serviceIdentity))
                {
                    try
                    {
                        // Header rows only. The per-control lists are filled in the loop below.
                        var ret = Helpers.RepositoryHelper.GetSPPageDetailStats_bySPServerIDPageID_wMax(SPServerID, SPMonitoredPageID, statCount);

                        // Three extra repository calls per row, keyed by SPDetailStatsID. For
                        // example, statCount rows of 10 cause 30 further queries.
                        foreach (var detailStat in ret)
                        {
                            detailStat.htmlControls = Helpers.RepositoryHelper.GetSPPageDetailHTMLControl(detailStat.SPDetailStatsID);
                            detailStat.webControls = Helpers.RepositoryHelper.GetSPPageDetailWebControl(detailStat.SPDetailStatsID);
                            detailStat.webParts = Helpers.RepositoryHelper.GetSPPageDetailWebPart(detailStat.SPDetailStatsID);
                        }

                        return ret;
                    }
                    catch (Exception ex)
                    {
                        logX.Error("Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl.GetPageDetailStatsForServer", ex);
                        throw;
                    }
                }
            }
        }

        #endregion
        #endregion
    }
}
