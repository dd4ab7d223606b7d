/*
 * Remote-control entry points let a client manage monitored pages, license keys, repository
 * settings, stored connection credentials and the grooming log. Each public method follows the
 * same frame: it opens a debug call trace, calls CheckServerStateAndUserAccess, and then runs the
 * work inside an impersonation of the service identity. Errors are logged with the method's label
 * and rethrown unchanged, and the trace is closed in a finally block. Most methods pass straight
 * through to RepositoryHelper or LicenseHelper. AddPage and TestSPConnectionInfo do the most work
 * themselves: AddPage saves a page and may start its jobs, and TestSPConnectionInfo runs a chain
 * of credential checks and reports each result.
 */
using System;
using System.Security;
using System.Security.Permissions;
using System.Runtime.CompilerServices;
using System.Security.Principal;
using System.Security.AccessControl;
using System.Threading;
using BBS.TracerX;
using System.Data.SqlClient;
using System.Security.Cryptography;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Jobs;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Objects;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Service.License;
using Melretro.SharePoint.DiagnosticManager.CoreServices.SharePoint;
using System.Collections;
using System.Collections.Generic;
using System.Web.Services;

namespace Melretro.SharePoint.DiagnosticManager.CoreServices.Service
{
    public partial class ServiceEngineRemoteControl2 : MarshalByRefObject
    {
        /// <summary>
        /// Creates a monitored page for the given farm and returns it. The page is validated,
        /// linked to its parent web application and site, checked against existing pages, saved,
        /// given blank threshold records and bound to its servers. If RunJobsNow is set, its
        /// load-time jobs are started. Any failure after the page has an ID removes it again, so a
        /// half-built page is not left behind.
        /// </summary>
        protected SPMonitoredPage AddPage(
            Int32 SPFarmID,
            String URL,
            String Name,
            Boolean DoLoadTime,
            Boolean DoComponentLoadTime,
            Boolean RunAgainstAllWFEs,
            Boolean OnlyUseURLServer,
            Int32 LoadSchedulingGroup,
            Int32 ComponentSchedulingGroup,
            List<Int32> specificServers,
            Boolean RunJobsInline,
            Boolean RunJobsNow
        )
        {
            // The call trace is opened before the access check, so even a rejected caller gets a
            // traced call that the outer finally closes.
            Logger.CallEnder logCall = logX.DebugCall();
            try
            {
                CheckServerStateAndUserAccess();

                // All repository and job work below runs under the service identity rather than
                // the remote caller's identity. The using block ends the impersonation on every
                // exit path, including a thrown exception.
                using (Impersonate imp = new Impersonate(ServiceEngine.Instance.serviceIdentity))
                {
                    // Declared outside the try so the catch block can see how far creation got and
                    // clean up.
                    SPMonitoredPage newPage = null;
                    try
                    {
                        newPage = new SPMonitoredPage();
                        newPage.Active = true;
                        newPage.DoComponentLoadTime = DoComponentLoadTime;
                        newPage.DoLoadTime = DoLoadTime;
                        newPage.MonitorAllWFEs = RunAgainstAllWFEs;
                        newPage.OnlyUseURLServer = OnlyUseURLServer;
                        newPage.PageTitle = Name;
                        newPage.PageURL = URL;
                        newPage.PageLoadSchedulingGroup = LoadSchedulingGroup;
                        newPage.ComponentAnalysisSchedulingGroup = ComponentSchedulingGroup;

                        // VerifyMembers runs before CreateWebAppSiteParents, so a page that fails
                        // validation is never linked to a farm.
                        newPage.VerifyMembers();
                        newPage.CreateWebAppSiteParents(SPFarmID);

                        // The duplicate lookup reads newPage.SPSiteID and only runs after
                        // CreateWebAppSiteParents has been called with the farm ID. Uniqueness is
                        // checked per site and URL, and a match aborts the add before anything is
                        // saved.
                        SPMonitoredPage existingPage = RepositoryHelper.GetSPMonitoredPage_bySiteURL(newPage.SPSiteID, newPage.PageURL);
                        if (existingPage != null) { throw new Exception("A Page with this URL already exists in this farm."); }

                        // Saves the page. The threshold records and server bindings that follow
                        // use newPage.SPMonitoredPageID, so they come after this call.
                        RepositoryHelper.AddSPMonitoredPage(newPage);

                        // blank out thresholds for pages.
                        Jobs.GatherTopology.CreateInitialPageThresholdRecords(newPage.SPMonitoredPageID);

                        // Binds the page to the caller's specificServers list. EditPage, by
                        // contrast, passes null here.
                        newPage.SetupServers(specificServers);

                        if (RunJobsNow)
                        {
                            // Stays null unless the page monitors all WFEs. In that case the jobs
                            // receive null for their server list instead of the farm's servers.
                            List<SPMonitoredServer> allServers = null;
                            if (newPage.MonitorAllWFEs) { allServers = RepositoryHelper.GetSPMonitoredServer_bySPFarmID(SPFarmID); }

                            // Each job is created only when the matching flag was set on the page.
                            // With both flags false, RunJobsNow does nothing.
                            if (newPage.DoLoadTime)
                            {
                                Jobs.GatherOnePageLoadTime job = new Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Jobs.GatherOnePageLoadTime(SPFarmID, allServers, newPage);
                                // Inline jobs run on this thread before the method returns, so an
                                // exception from Perform reaches the catch below and deletes the
                                // page that was just saved. Out-of-bounds jobs are handed to the
                                // service engine, and their failures do not affect this call.
                                if (RunJobsInline) { job.Perform(); }
                                else{ ServiceEngine.Instance.RunJobOutOfBounds(job); }
                            }

                            if (newPage.DoComponentLoadTime)
                            {
                                Jobs.GatherOnePageDetailLoadTime job = new Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Jobs.GatherOnePageDetailLoadTime(SPFarmID, allServers, newPage);
                                if (RunJobsInline) { job.Perform(); }
                                else{ ServiceEngine.Instance.RunJobOutOfBounds(job); }                        
                            }
                        }
                        // The returned object is the same instance that was saved, so it carries
                        // the ID the repository gave it.
                        return newPage;
                    }
                    catch (Exception ex)
                    {
                        logX.Error("Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl.AddPage", ex);
                        // The delete is tried only when the page exists and its ID is nonzero. A
                        // page whose ID is still 0 is left alone. For example, failing the
                        // duplicate-URL check happens before AddSPMonitoredPage, so it skips the
                        // delete.
                        if (newPage != null && newPage.SPMonitoredPageID != 0)
                        {
                            // Errors from the cleanup delete are swallowed on purpose, so the
                            // original exception is the one rethrown.
                            try { RepositoryHelper.DeleteSPMonitoredPage(newPage); }
                            catch (Exception) { }
                        }
                        // A bare throw keeps the original exception and its stack trace for the
                        // remote caller.
                        throw;
                    }
                }
            }
            finally
            {
                // Closes the debug call trace whether the method returned or threw.
                if (logCall != null) { logCall.Dispose(); }
            }
        }
        /// <summary>
        /// Saves changes to an existing page, then reapplies its server bindings and its disabled
        /// alert records.
        /// </summary>
        public void EditPage(SPMonitoredPage page)
        {
            Logger.CallEnder logCall = logX.DebugCall();

            try
            {
                CheckServerStateAndUserAccess();
                using (Impersonate imp = new Impersonate(ServiceEngine.Instance.serviceIdentity))
                {
                    try
                    {
                        // A page must have a way to pick its servers. Either OnlyUseURLServer or
                        // MonitorAllWFEs is set, or monitoredServers holds at least one entry. A
                        // null list and an empty list are both rejected.
                        if (!page.OnlyUseURLServer && !page.MonitorAllWFEs)
                        {
                            if (page.monitoredServers == null || page.monitoredServers.Count == 0)
                            {
                                throw new Exception("If Monitor All WFE's is false, there must be a list of monitored servers provided.");
                            }
                        }

                        page.VerifyMembers();
                        // The same repository call that AddPage uses for inserting is used here to
                        // store the edited page. There is no duplicate-URL check on this path.
                        RepositoryHelper.AddSPMonitoredPage(page);
                        // Passes null rather than a separate list, as AddPage does. Server binding
                        // therefore depends on the state already held in the page object.
                        page.SetupServers(null);
                        // Runs after the save and the server setup, so it works against the stored
                        // page and its current servers.
                        page.CreateDisabledAlerts();
                    }
                    catch (Exception ex)
                    {
                        logX.Error("Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl.EditPage", ex);
                        throw;
                    }
                }
            }
            finally
            {
                if (logCall != null) { logCall.Dispose(); }
            }
        }
        /// <summary>
        /// Removes the page through the repository under the service identity. No existence check
        /// is made here.
        /// </summary>
        public void DeletePage(SPMonitoredPage page)
        {
            Logger.CallEnder logCall = logX.DebugCall();

            try
            {
                CheckServerStateAndUserAccess();
                using (Impersonate imp = new Impersonate(ServiceEngine.Instance.serviceIdentity))
                {
                    try
                    {
                        RepositoryHelper.DeleteSPMonitoredPage(page);
                    }
                    catch (Exception ex)
                    {
                        logX.Error("Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl.DeletePage", ex);
                        throw;
                    }
                }
            }
            finally
            {
                if (logCall != null) { logCall.Dispose(); }
            }

        }
        /// <summary>
        /// Returns every stored license key and fills the out parameters from the stored license
        /// counts. CheckLicense(true) runs first, so a license problem it raises stops the call
        /// before any keys are read.
        /// </summary>
        public List<SPLicenseKey> GetLicenseKeys(out Int32 serverCount, out Int32 farmCount, out String instanceName)
        {
            Logger.CallEnder logCall = logX.DebugCall();

            try
            {
                CheckServerStateAndUserAccess();
                using (Impersonate imp = new Impersonate(ServiceEngine.Instance.serviceIdentity))
                {
                    try
                    {
                        LicenseHelper.CheckLicense(true);
                        List<SPLicenseKey> SPLicenseKeys = RepositoryHelper.GetSPLicenseKeys();
                        SPLicenseCounts SPLicenseCounts = RepositoryHelper.GetSPLicenseCounts();

                        // The out parameters are assigned only on this success path. If anything
                        // above throws, the caller gets the exception instead of values.
                        serverCount = SPLicenseCounts.ServerCount;
                        farmCount = SPLicenseCounts.FarmCount;
                        instanceName = SPLicenseCounts.InstanceName;

                        return SPLicenseKeys;
                    }
                    catch (Exception ex)
                    {
                        logX.Error("Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl.GetLicenseKeys", ex);
                        throw;
                    }
                }
            }
            finally
            {
                if (logCall != null) { logCall.Dispose(); }
            }
        }

        /// <summary>
        /// Adds, removes or replaces keys according to operation. The whole job is handed to
        /// LicenseHelper, and its summary is returned unchanged.
        /// </summary>
        public LicenseSummary SetLicenseKeys(LicenseKeyOperation operation, IEnumerable<String> keyList)
        {
            Logger.CallEnder logCall = logX.DebugCall();

            try
            {
                CheckServerStateAndUserAccess();
                using (Impersonate imp = new Impersonate(ServiceEngine.Instance.serviceIdentity))
                {
                    try
                    {
                        return LicenseHelper.SetLicenseKeys(operation, keyList);
                    }
                    catch (Exception ex)
                    {
                        logX.Error("Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl.SetLicenseKeys", ex);
                        throw;
                    }
                }
            }
            finally
            {
                if (logCall != null) { logCall.Dispose(); }
            }
        }

        /// <summary>
        /// Returns all stored name/value settings, read under the service identity.
        /// </summary>
        public List<SPRepositoryInfo> GetSPRepositoryInfo()
        {
            Logger.CallEnder logCall = logX.DebugCall();

            try
            {
                CheckServerStateAndUserAccess();
                using (Impersonate imp = new Impersonate(ServiceEngine.Instance.serviceIdentity))
                {
                    try
                    {
                        return RepositoryHelper.GetSPRepositoryInfo();
                    }
                    catch (Exception ex)
                    {
                        logX.Error("Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl.GetRepositoryInfo", ex);
                        throw;
                    }
                }
            }
            finally
            {
                if (logCall != null) { logCall.Dispose(); }
            }
        }
        /// <summary>
        /// Looks up one setting by name. What comes back for an unknown name is whatever
        /// RepositoryHelper returns.
        /// </summary>
        public SPRepositoryInfo GetSPRepositoryInfo_byName(String Name)
        {
            Logger.CallEnder logCall = logX.DebugCall();

            try
            {
                CheckServerStateAndUserAccess();
                using (Impersonate imp = new Impersonate(ServiceEngine.Instance.serviceIdentity))
                {
                    try
                    {
                        return RepositoryHelper.GetSPRepositoryInfo_byName(Name);
                    }
                    catch (Exception ex)
                    {
                        logX.Error("Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl.GetRepositoryInfo", ex);
                        throw;
                    }
                }
            }
            finally
            {
                if (logCall != null) { logCall.Dispose(); }
            }
        }
        /// <summary>
        /// Wraps the name and value in a new SPRepositoryInfo and stores it. Any further handling
        /// of the record is up to RepositoryHelper.
        /// </summary>
        public void AddSPRepositoryInfo(String Name, String Value)
        {
            Logger.CallEnder logCall = logX.DebugCall();

            try
            {
                CheckServerStateAndUserAccess();
                using (Impersonate imp = new Impersonate(ServiceEngine.Instance.serviceIdentity))
                {
                    try
                    {
                        RepositoryHelper.AddSPRepositoryInfo(new SPRepositoryInfo() { Name = Name, Value = Value });
                    }
                    catch (Exception ex)
                    {
                        logX.Error("Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl.GetRepositoryInfo", ex);
                        throw;
                    }
                }
            }
            finally
            {
                if (logCall != null) { logCall.Dispose(); }
            }
        }
        /// <summary>
        /// Stores one setting. If that setting is the global server status, the security settings
        /// are reloaded so the new status takes effect.
        /// </summary>
        public void UpdateSPRepositoryInfo(SPRepositoryInfo info)
        {
            Logger.CallEnder logCall = logX.DebugCall();

            try
            {
                CheckServerStateAndUserAccess();
                using (Impersonate imp = new Impersonate(ServiceEngine.Instance.serviceIdentity))
                {
                    try
                    {
                        RepositoryHelper.AddSPRepositoryInfo(info);
                        // The reload comes after the save, so LoadSecuritySettings(true) can read
                        // the new value. For any other name, nothing is reloaded.
                        if (info.Name == "ISPDM.Global.ServerStatus") { Security.LoadSecuritySettings(true); }
                    }
                    catch (Exception ex)
                    {
                        logX.Error("Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl.GetRepositoryInfo", ex);
                        throw;
                    }
                }
            }
            finally
            {
                if (logCall != null) { logCall.Dispose(); }
            }
        }
        /// <summary>
        /// Batch form of the update. All records are saved first, and the security settings are
        /// reloaded at most once, even if the server status appears several times in the list.
        /// </summary>
        public void UpdateSPRepositoryInfo(List<SPRepositoryInfo> infoList)
        {
            Logger.CallEnder logCall = logX.DebugCall();

            try
            {
                CheckServerStateAndUserAccess();
                using (Impersonate imp = new Impersonate(ServiceEngine.Instance.serviceIdentity))
                {
                    try
                    {
                        Boolean gotNewServerStatus = false;
                        foreach(SPRepositoryInfo info in infoList)
                        {
                            // The records are saved one by one with no transaction. If the third
                            // of five throws, the first two stay saved, and no reload happens even
                            // if one of them was the server status.
                            RepositoryHelper.AddSPRepositoryInfo(info);
                            if (info.Name == "ISPDM.Global.ServerStatus") { gotNewServerStatus = true; }
                        }
                        if (gotNewServerStatus) { Security.LoadSecuritySettings(true); }
                    }
                    catch (Exception ex)
                    {
                        logX.Error("Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl.GetRepositoryInfo", ex);
                        throw;
                    }
                }
            }
            finally
            {
                if (logCall != null) { logCall.Dispose(); }
            }
        }

        /// <summary>
        /// Stores a new connection record from the two options and returns the object
        /// RepositoryHelper gives back. That object replaces the local one, so any values the
        /// repository fills in reach the caller.
        /// </summary>
        public SPConnectionInfo AddSPConnectionInfo(String option1, String option2)
        {
            Logger.CallEnder logCall = logX.DebugCall();
            try
            {
                CheckServerStateAndUserAccess();
                using (Impersonate imp = new Impersonate(ServiceEngine.Instance.serviceIdentity))
                {
                    try
                    {
                        SPConnectionInfo ci = new SPConnectionInfo();
                        ci.option1 = option1;
                        ci.option2 = option2;
                        ci = RepositoryHelper.AddSPConnectionInfo(ci);
                        return ci;
                    }
                    catch (Exception ex)
                    {
                        logX.Error("Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl.AddSPConnectionInfo", ex);
                        throw;
                    }
                }
            }
            finally
            {
                if (logCall != null) { logCall.Dispose(); }
            }
        }
        /// <summary>
        /// Returns every stored connection record. Before return, option2 on each record is
        /// replaced by its EncryptWithSalt form, so the stored value is not sent as it is. The
        /// objects are changed in place.
        /// </summary>
        public List<SPConnectionInfo> GetSPConnectionInfo()
        {
            Logger.CallEnder logCall = logX.DebugCall();
            try
            {
                CheckServerStateAndUserAccess();
                using (Impersonate imp = new Impersonate(ServiceEngine.Instance.serviceIdentity))
                {
                    try
                    {
                        List<SPConnectionInfo> list = RepositoryHelper.GetSPConnectionInfo_all();
                        foreach (SPConnectionInfo ci in list) { ci.option2 = SPConnectionInfo.EncryptWithSalt(ci.option2); }
                        return list;
                    }
                    catch (Exception ex)
                    {
                        logX.Error("Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl.GetConnectionInfo", ex);
                        throw;
                    }
                }
            }
            finally
            {
                if (logCall != null) { logCall.Dispose(); }
            }
        }
        /// <summary>
        /// Single-record form of the read above. A null lookup result is passed through as null
        /// without error. Otherwise option2 goes through EncryptWithSalt, the same as in the list
        /// form.
        /// </summary>
        public SPConnectionInfo GetSPConnectionInfo(Int32 ciid)
        {
            Logger.CallEnder logCall = logX.DebugCall();
            try
            {
                CheckServerStateAndUserAccess();
                using (Impersonate imp = new Impersonate(ServiceEngine.Instance.serviceIdentity))
                {
                    try
                    {
                        SPConnectionInfo ci = RepositoryHelper.GetSPConnectionInfo(ciid);
                        if (ci != null) { ci.option2 = SPConnectionInfo.EncryptWithSalt(ci.option2); }
                        return ci;
                    }
                    catch (Exception ex)
                    {
                        logX.Error("Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl.GetConnectionInfo", ex);
                        throw;
                    }
                }
            }
            finally
            {
                if (logCall != null) { logCall.Dispose(); }
            }
        }

        /// <summary>
        /// Runs the credential checks in order and returns one label/result pair per check, with
        /// "Success" or the error message. Most failures are recorded and the remaining checks
        /// still run. A failed or empty Central Admin URL lookup ends the run early. Each option2
        /// password is expected in the form EncryptWithSalt produces.
        /// </summary>
        public List<KeyValuePair<String, String>> TestSPConnectionInfo(String farmName, String topoServerName, String option1, String option2, String dbOption1, String dbOption2, String webOption1, String webOption2)
        {
            Logger.CallEnder logCall = logX.DebugCall();

            try
            {
                CheckServerStateAndUserAccess();
                using (Impersonate imp = new Impersonate(ServiceEngine.Instance.serviceIdentity))
                {
                    try
                    {
                        List<KeyValuePair<String, String>> list = new List<KeyValuePair<string, string>>();

                        // A token is built only when its user name is non-empty. The password is
                        // decrypted just before use. With option1 empty, authToken stays null and
                        // option2 is never decrypted.
                        AuthToken authToken = null;
                        if (!String.IsNullOrEmpty(option1))
                        {
                            option2 = SPConnectionInfo.DecryptWithSalt(option2);
                            authToken = new AuthToken(option1, option2);
                        }
                        AuthToken dbToken = null;
                        if (!String.IsNullOrEmpty(dbOption1))
                        {
                            dbOption2 = SPConnectionInfo.DecryptWithSalt(dbOption2);
                            dbToken = new AuthToken(dbOption1, dbOption2);
                        }
                        AuthToken webToken = null;
                        if (!String.IsNullOrEmpty(webOption1))
                        {
                            webOption2 = SPConnectionInfo.DecryptWithSalt(webOption2);
                            webToken = new AuthToken(webOption1, webOption2);
                        }

                        // Server Performance - Service Account Credentials

                        String connectionString = "";
                        try
                        {
                            // If this fails, connectionString stays empty. The empty value is
                            // still passed to QueryDBListFromConfigDatabase below, so the topology
                            // check then runs without it.
                            connectionString = GatherTopologyRemotely.GetConnectionStringFromConfigDatabase(topoServerName, authToken);
                            list.Add(new KeyValuePair<String, String>("Topology Server Registry Access - Server Performance Credentials", "Success"));
                        }
                        catch (Exception ex)
                        {
                            list.Add(new KeyValuePair<String, String>("Topology Server Registry Access - Server Performance Credentials", ex.Message));
                        }

                        // SharePoint Farm Topology - Farm Topology Credentials

                        List<SPSQLInstanceDB> foundDBs = null;
                        try
                        {
                            // The server list returned here is discarded. The call only tests that
                            // the topology can be read with these tokens, and a throw skips the
                            // database query that follows.
                            GatherTopologyRemotely.GetServersFromConfigDatabase(topoServerName, authToken, dbToken);
                            foundDBs = GatherTopologyRemotely.QueryDBListFromConfigDatabase(connectionString, topoServerName, dbToken, authToken);
                            list.Add(new KeyValuePair<String, String>("SharePoint Topology Access - Farm Topology Credentials", "Success"));
                        }
                        catch (Exception ex)
                        {
                            String msg;
                            // For SQL login errors, the text from "Login failed" onward is kept,
                            // and an HTML hint is appended for display. For example, "Cannot open
                            // database. Login failed for user 'x'." becomes "Login failed for user
                            // 'x'." followed by the line break and the hint.
                            if (ex.Message.IndexOf("Login failed") != -1)
                            {
                                msg = ex.Message.Substring(ex.Message.IndexOf("Login failed")) + "<br/>&nbsp;&nbsp;&nbsp;&nbsp;Double-check that the database allows \"SQL Server Authentication\" connections for this user.";
                            } 
                            else
                            {
                                msg = ex.Message;
                            }
                            list.Add(new KeyValuePair<String, String>("SharePoint Topology Access - Farm Topology Credentials", msg));
                        }
                        // The SQL instance test needs at least one database from the topology
                        // step, so it is skipped when that step failed or found nothing. Its pairs
                        // are appended as they come.
                        if (foundDBs != null && foundDBs.Count > 0) 
                        {
                            try
                            {
                                List<KeyValuePair<String, String>> result = GatherTopologyRemotely.TestSQLServerInstances(topoServerName, authToken, dbToken, foundDBs);
                                list.AddRange(result);
                            }
                            catch (Exception ex)
                            {
                                list.Add(new KeyValuePair<String, String>("SharePoint Topology Access - SQL Server Instances Test", ex.Message));
                            }
                        }
                        
                        
                        // Get the central admin address
                        String caURL = "";
                        try 
                        { 
                            // The Central Admin lookup uses the server-performance token, not the
                            // web token.
                            caURL = GatherTopologyViaWebPart.GetSharePointAdminURL(topoServerName, authToken);
                            list.Add(new KeyValuePair<String, String>("SharePoint Central Admin URL Lookup - Server Performance Credentials", "Success"));
                        }
                        catch (Exception ex)
                        {
                            list.Add(new KeyValuePair<String, String>("SharePoint Central Admin URL Lookup - Server Performance Credentials", ex.Message));
                            // Without a Central Admin URL there is nothing for the
                            // page-performance check to request, so the list built so far is
                            // returned at once.
                            return list;
                        }

                        // A lookup that returns no URL without throwing is reported as an error,
                        // and the method stops in the same way.
                        if (String.IsNullOrEmpty(caURL)) 
                        {
                            String resultStr = "Error: Unable to retrieve the URL for Central Administration.";
                            list.Add(new KeyValuePair<String, String>("SharePoint Central Admin URL Lookup - Server Performance Credentials", resultStr));
                            return list;
                        }
                    

                        // Page Performance - Page Performance Credentials

                        Boolean responseOk;
                        try
                        {
                            // Only whether the request throws is recorded. The returned time and
                            // responseOk are not checked, so a completed request counts as
                            // "Success".
                            Int64 dummy = Melretro.SharePoint.DiagnosticManager.CoreServices.SharePoint.WebsiteHelper.GetUrlResponseTime(caURL, webToken, out responseOk);
                            list.Add(new KeyValuePair<String, String>("Accessing Central Admin URL - Page Performance Credentials", "Success"));
                        }
                        catch (Exception ex)
                        {
                            list.Add(new KeyValuePair<String, String>("Accessing Central Admin URL - Page Performance Credentials", ex.Message));
                        }

                        return list;
                    }
                    catch (Exception ex)
                    {
                        // Only errors outside the per-check try blocks get here, such as a failure
                        // in DecryptWithSalt or an AuthToken constructor. These fail the whole
                        // call instead of adding a result pair.
                        logX.Error("Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl.TestSPConnectionInfo", ex);
                        throw;
                    }
                }
            }
            finally
            {
                if (logCall != null) { logCall.Dispose(); }
            }
        }
        /// <summary>
        /// Overload that tests stored credentials by record ID. ciid1 supplies the
        /// server-performance account, ciid2 the database account and ciid3 the web account. The
        /// stored passwords are put into salted encrypted form before they reach the string
        /// overload, which runs DecryptWithSalt on them.
        /// </summary>
        public List<KeyValuePair<String, String>> TestSPConnectionInfo(String farmName, String topoServerName, Int32 ciid1, Int32 ciid2, Int32 ciid3)
        {
            Logger.CallEnder logCall = logX.DebugCall();

            try
            {
                CheckServerStateAndUserAccess();
                using (Impersonate imp = new Impersonate(ServiceEngine.Instance.serviceIdentity))
                {
                    try
                    {
                        // Each ID must resolve to a stored record. The first one missing stops the
                        // test with an exception that names that ID, and no checks run.
                        SPConnectionInfo ci1 = RepositoryHelper.GetSPConnectionInfo(ciid1);
                        if (ci1 == null) { throw new Exception("Unknown ConnectionInfo record " + ciid1); }
                        SPConnectionInfo ci2 = RepositoryHelper.GetSPConnectionInfo(ciid2);
                        if (ci2 == null) { throw new Exception("Unknown ConnectionInfo record " + ciid2); }
                        SPConnectionInfo ci3 = RepositoryHelper.GetSPConnectionInfo(ciid3);
                        if (ci3 == null) { throw new Exception("Unknown ConnectionInfo record " + ciid3); }

                        // This nested call does its own access check, impersonation and logging
                        // inside this method's. An error inside it is therefore logged twice under
                        // the same label, once by each catch, before it reaches the caller.
                        return TestSPConnectionInfo(farmName, topoServerName,
                            ci1.option1, SPConnectionInfo.EncryptWithSalt(ci1.option2), ci2.option1, SPConnectionInfo.EncryptWithSalt(ci2.option2), ci3.option1, SPConnectionInfo.EncryptWithSalt(ci3.option2));
                    }
                    catch (Exception ex)
                    {
                        logX.Error("Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl.TestSPConnectionInfo", ex);
                        throw;
                    }
                }
            }
            finally
            {
                if (logCall != null) { logCall.Dispose(); }
            }
        }

        /// <summary>
        /// Returns the grooming log entries from the repository, under the service identity. The
        /// same access check and logging frame apply as elsewhere.
        /// </summary>
        public List<SPGroomingLog> GetSPGroomingLog()
        {
            Logger.CallEnder logCall = logX.DebugCall();

            try
            {
                CheckServerStateAndUserAccess();
                using (Impersonate imp = new Impersonate(ServiceEngine.Instance.serviceIdentity))
                {
                    try
                    {
                        return RepositoryHelper.GetSPGroomingLog();
                    }
                    catch (Exception ex)
                    {
                        logX.Error("Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl.GetSPGroomingLog", ex);
                        throw;
                    }
                }
            }
            finally
            {
                if (logCall != null) { logCall.Dispose(); }
            }
        }

	}
}
