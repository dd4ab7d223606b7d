/*
 * Exposes remote operations for applying metric threshold templates to monitored pages, servers
 * and farms, for managing alert responses, for sending test email and SNMP messages, for packaging
 * diagnostic files into a zip, and for running reporting queries that return DataSets. Every
 * public method follows the same shape: it opens a debug call scope, checks server state and user
 * access, and then does its work inside an impersonation scope for the service identity. Alert
 * response writes reload AlertResponseCache right after the repository change. Report methods
 * replace a failure with a new Exception that carries the combined exception text, while the other
 * methods log the failure and rethrow the original exception.
 */
using System;
using System.Collections.Generic;
using System.Security.Principal;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Objects;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers;
using BBS.TracerX;
using System.Data;
using System.IO;
using Ionic.Zip;

namespace Melretro.SharePoint.DiagnosticManager.CoreServices.Service
{
    public partial class ServiceEngineRemoteControl2 : MarshalByRefObject
    {
        /// <summary>
        /// Loads the template's thresholds once, then pairs them with each page's existing
        /// thresholds through ApplySPMetricTemplateThresholds. The loop stops at the first
        /// exception, so pages after the failing one are not processed. An empty pages list does
        /// nothing beyond the template check.
        /// </summary>
        public void ApplySPMetricTemplateToPages(SPMetricTemplate template, List<SPMonitoredPage> pages)
        {
            // The CallEnder returned by DebugCall marks the traced call, and it is disposed when
            // the using block exits, whether the method returns normally or throws.
            using (Logger.CallEnder chx = logX.DebugCall())
            {
                // The access check runs before the impersonation scope opens. A refused caller
                // therefore never reaches the repository calls.
                this.CheckServerStateAndUserAccess();
                // The repository reads and the threshold updates below run inside this scope as
                // the service's configured identity, not as the remote caller.
                using (Impersonate imp = new Impersonate(ServiceEngine.Instance.serviceIdentity))
                {
                    try
                    {
                        // Fetched outside the loop because the same template list is applied to
                        // every page.
                        List<SPMetricTemplateThreshold> templateThresholds = RepositoryHelper.GetSPMetricTemplateThresholds(template.TemplateID);
                        // Rejects an empty template before any page's thresholds are read, so
                        // applying an empty template never touches any target.
                        if (templateThresholds.Count == 0)
                        {
                            throw new Exception("There are no thresholds in the given template to apply.");
                        }
                        foreach (SPMonitoredPage page in pages)
                        {
                            // Each page's current thresholds are the targets that the template
                            // values are applied to.
                            List<SPMetricThreshold> thresholds = RepositoryHelper.GetSPMetricThreshold_byPage(page.SPMonitoredPageID);
                            this.ApplySPMetricTemplateThresholds(templateThresholds, thresholds);
                        }
                    }
                    catch (Exception ex)
                    {
                        logX.Error("Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl.ApplySPMetricTemplateToPages", ex);
                        // A bare throw keeps the original exception type and stack trace for the
                        // remote caller after logging.
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Same flow as the page variant, but each target threshold list is looked up by the
        /// server's SPServerID.
        /// </summary>
        public void ApplySPMetricTemplateToServers(SPMetricTemplate template, List<SPMonitoredServer> servers)
        {
            using (Logger.CallEnder chx = logX.DebugCall())
            {
                this.CheckServerStateAndUserAccess();
                using (Impersonate imp = new Impersonate(ServiceEngine.Instance.serviceIdentity))
                {
                    try
                    {
                        List<SPMetricTemplateThreshold> templateThresholds = RepositoryHelper.GetSPMetricTemplateThresholds(template.TemplateID);
                        if (templateThresholds.Count == 0)
                        {
                            throw new Exception("There are no thresholds in the given template to apply.");
                        }
                        foreach (SPMonitoredServer server in servers)
                        {
                            // Thresholds are keyed by SPServerID here, not by the monitored-server
                            // object's own identity.
                            List<SPMetricThreshold> thresholds = RepositoryHelper.GetSPMetricThreshold_byServer(server.SPServerID);
                            this.ApplySPMetricTemplateThresholds(templateThresholds, thresholds);
                        }
                    }
                    catch (Exception ex)
                    {
                        logX.Error("Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl.ApplySPMetricTemplateToServers", ex);
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Same flow as the page and server variants, with each target threshold list keyed by
        /// SPFarmID.
        /// </summary>
        public void ApplySPMetricTemplateToFarms(SPMetricTemplate template, List<SPMonitoredFarm> farms)
        {
            using (Logger.CallEnder chx = logX.DebugCall())
            {
                this.CheckServerStateAndUserAccess();
                using (Impersonate imp = new Impersonate(ServiceEngine.Instance.serviceIdentity))
                {
                    try
                    {
                        List<SPMetricTemplateThreshold> templateThresholds = RepositoryHelper.GetSPMetricTemplateThresholds(template.TemplateID);
                        if (templateThresholds.Count == 0)
                        {
                            throw new Exception("There are no thresholds in the given template to apply.");
                        }
                        foreach (SPMonitoredFarm farm in farms)
                        {
                            List<SPMetricThreshold> thresholds = RepositoryHelper.GetSPMetricThreshold_byFarm(farm.SPFarmID);
                            this.ApplySPMetricTemplateThresholds(templateThresholds, thresholds);
                        }
                    }
                    catch (Exception ex)
                    {
                        logX.Error("Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl.ApplySPMetricTemplateToFarms", ex);
                        throw;
                    }
                }
            }
        }
        // Alerts

        public List<SPAlertResponse> GetSPAlertResponse()
        {
            // Returns every stored alert response, as produced by
            // SPAlertResponse.GetSPAlertResponse, under the same access check and impersonation as
            // the write methods.
            using (Logger.CallEnder chx = logX.DebugCall())
            {
                this.CheckServerStateAndUserAccess();
                using (Impersonate imp = new Impersonate(ServiceEngine.Instance.serviceIdentity))
                {
                    try
                    {
                        return SPAlertResponse.GetSPAlertResponse();
                    }
                    catch (Exception ex)
                    {
                        logX.Error("Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl.GetSPAlertResponse", ex);
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// The ID overload returns whatever the lookup by ResponseID yields. This method adds no
        /// check for a missing record.
        /// </summary>
        public SPAlertResponse GetSPAlertResponse(int ResponseID)
        {
            using (Logger.CallEnder chx = logX.DebugCall())
            {
                this.CheckServerStateAndUserAccess();
                using (Impersonate imp = new Impersonate(ServiceEngine.Instance.serviceIdentity))
                {
                    try
                    {
                        return SPAlertResponse.GetSPAlertResponse_byResponseID(ResponseID);
                    }
                    catch (Exception ex)
                    {
                        logX.Error("Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl.GetSPAlertResponse", ex);
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Inserts a new alert response only if no stored response already has the same name. It
        /// returns the same object that was passed in after the insert.
        /// </summary>
        public SPAlertResponse AddSPAlertResponse(SPAlertResponse response)
        {
            using (Logger.CallEnder chx = logX.DebugCall())
            {
                this.CheckServerStateAndUserAccess();
                using (Impersonate imp = new Impersonate(ServiceEngine.Instance.serviceIdentity))
                {
                    try
                    {
                        // Name uniqueness is checked by a lookup before the insert. Any non-null
                        // match, whatever its ID, blocks the add.
                        SPAlertResponse old = SPAlertResponse.GetSPAlertResponse_byName(response.Name);
                        if (old != null)
                        {
                            throw new Exception("An alert response with the name '" + response.Name + "' already exists.");
                        }

                        response.AddSPAlertResponse();
                        // The cache is reloaded only after a successful write. If the insert
                        // throws, the cache keeps its previous contents.
                        AlertResponseCache.Instance.Reload();
                        return response;
                    }
                    catch (Exception ex)
                    {
                        logX.Error("Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl.AddSPAlertResponse", ex);
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Saves changes to an existing alert response. A response may keep its own name but may
        /// not take a name that another response already owns.
        /// </summary>
        public SPAlertResponse UpdateSPAlertResponse(SPAlertResponse response)
        {
            using( Logger.CallEnder chx = logX.DebugCall() )
            {
                this.CheckServerStateAndUserAccess();
                using (Impersonate imp = new Impersonate(ServiceEngine.Instance.serviceIdentity))
                {
                    try
                    {
                        // An ID of 0 is rejected because this path handles only responses that
                        // already carry a repository ID.
                        if (response.ResponseID == 0)
                        {
                            throw new Exception("Internal Error: Cannot update an alert response with ID = 0");
                        }

                        SPAlertResponse old = SPAlertResponse.GetSPAlertResponse_byName(response.Name);

                        // A name match is allowed only when it is this same record. For example,
                        // saving ID 5 under its current name finds old.ResponseID == 5 and passes.
                        // Renaming ID 5 to a name held by ID 7 throws.
                        if (old != null && old.ResponseID != response.ResponseID)
                        {
                            throw new Exception("An alert response with the name '" + response.Name + "' already exists.");
                        }

                        // The save goes through the same AddSPAlertResponse call that the add path
                        // uses, and the cache reload follows it.
                        response.AddSPAlertResponse();
                        AlertResponseCache.Instance.Reload();
                        return response;
                    }
                    catch (Exception ex)
                    {
                        logX.Error("Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl.UpdateSPAlertResponse", ex);
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Removes an alert response by its ID and then reloads the cache so the deleted response
        /// is dropped from it.
        /// </summary>
        public void DeleteSPAlertResponse(SPAlertResponse response)
        {
            using( Logger.CallEnder chx = logX.DebugCall() )
            {
                this.CheckServerStateAndUserAccess();
                using (Impersonate imp = new Impersonate(ServiceEngine.Instance.serviceIdentity))
                {
                    try
                    {
                        // An ID of 0 is refused before any delete is attempted.
                        if (response.ResponseID == 0)
                        {
                            throw new Exception("Internal Error: Cannot delete an alert response with ID = 0");
                        }

                        response.DeleteSPAlertResponse_byResponseID();
                        AlertResponseCache.Instance.Reload();
                    }
                    catch (Exception ex)
                    {
                        logX.Error("Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl.DeleteSPAlertResponse", ex);
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Builds an EMailHelper from name/value settings supplied by the caller, not from stored
        /// settings, and sends one fixed test message. Settings can therefore be tried before they
        /// are saved.
        /// </summary>
        public void SendTestEMail(List<SPRepositoryInfo> emailParms)
        {
            using( Logger.CallEnder chx = logX.DebugCall() )
            {
                this.CheckServerStateAndUserAccess();
                using (Impersonate imp = new Impersonate(ServiceEngine.Instance.serviceIdentity))
                {
                    try
                    {
                        // The settings list is flattened into a dictionary keyed by name. If a
                        // name appears twice, the later value replaces the earlier one.
                        Dictionary<string, string> dictParms = new Dictionary<string, string>();
                        foreach (SPRepositoryInfo info in emailParms)
                        {
                            dictParms[info.Name] = info.Value;
                        }

                        // Every key read here must be present in the supplied list. A missing key
                        // makes the dictionary indexer throw KeyNotFoundException, which the catch
                        // below logs and rethrows.
                        EMailHelper eMail = new EMailHelper(
                            dictParms["ISPDM.EMail.SMTPServerName"],
                            dictParms["ISPDM.EMail.SMTPPortNumber"],
                            dictParms["ISPDM.EMail.UseSSL"],
                            dictParms["ISPDM.EMail.UserName"],
                            dictParms["ISPDM.EMail.UserOther"],    // UserOther = password
                            dictParms["ISPDM.EMail.FromAddr"],
                            dictParms["ISPDM.EMail.ReplyToAddr"],  // ReplyTo
                            dictParms["ISPDM.EMail.ToList"],
                            "", // no alert
                            dictParms["ISPDM.EMail.Footer"]
                            );

                        // The subject and body are fixed text. The recipients, sender and SMTP
                        // connection all come from the supplied settings.
                        eMail.SendEMail("SharePoint diagnostic manager Test Email", "This is an email generated by Melretro SharePoint diagnostic manager to test the configured email settings. If you received this email, your email settings are correct.");

                    }
                    catch (Exception ex)
                    {
                        logX.Error("Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl.SendTestEMail", ex);
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Flattens the supplied SNMP settings the same way as the email test and sends through a
        /// provider built only from the server name, port and community values.
        /// </summary>
        public void SendTestSNMP(List<SPRepositoryInfo> SNMPParms)
        {
            using( Logger.CallEnder chx = logX.DebugCall() )
            {
                this.CheckServerStateAndUserAccess();
                using (Impersonate imp = new Impersonate(ServiceEngine.Instance.serviceIdentity))
                {
                    try
                    {
                        Dictionary<string, string> dictParms = new Dictionary<string, string>();
                        foreach (SPRepositoryInfo info in SNMPParms)
                        {
                            // Later duplicates overwrite earlier entries, as in SendTestEMail.
                            dictParms[info.Name] = info.Value;
                        }

                        // Each of the three keys must be present, otherwise the indexer throws
                        // before any provider is created.
                        SnmpNotificationProvider provider = new SnmpNotificationProvider(
                            dictParms["ISPDM.SNMP.ServerName"],
                            dictParms["ISPDM.SNMP.PortNumber"],
                            dictParms["ISPDM.SNMP.Community"]);
                        // Send is given null rather than an alert object for this test send.
                        provider.Send(null);

                    }
                    catch (Exception ex)
                    {
                        logX.Error("Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl.SendTestSNMP", ex);
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Collects an environment dump, the service's current log file and, if present, the
        /// console's log file into a temporary folder, then zips that folder to targetFileName.
        /// </summary>
        public void GatherDiagnostics(string targetFileName)
        {
            using (Logger.CallEnder chx = logX.DebugCall())
            {
                this.CheckServerStateAndUserAccess();
                using (Impersonate imp = new Impersonate(ServiceEngine.Instance.serviceIdentity))
                {
                    try
                    {
                        // Create the temp folder.
                        string tempFolder = Path.GetTempFileName();
                        // GetTempFileName creates a uniquely named empty file. Deleting it frees
                        // the name so it can be reused as a folder. For example, a temp path
                        // ending in tmp1A2.tmp becomes the folder tmp1A2.tmp containing
                        // MelretroSPdmDiagnostics.
                        File.Delete(tempFolder);
                        tempFolder += Path.DirectorySeparatorChar + "MelretroSPdmDiagnostics";
                        // CreateDirectory also creates the missing tmp1A2.tmp parent. The cleanup
                        // step relies on this and deletes that parent, which removes the whole
                        // tree.
                        Directory.CreateDirectory(tempFolder);

                        // Get the environment
                        string envFileName = tempFolder + Path.DirectorySeparatorChar + "CurrentEnv.txt";
                        // The environment text goes into CurrentEnv.txt inside the working folder
                        // so it ends up in the archive.
                        Statics.WriteEnvironmentToFile(envFileName);

                        // Get the logs
                        File.Copy(Logger.FileLogging.FullPath, tempFolder + Path.DirectorySeparatorChar + "CollectionService.tx1");

                        // See if we can see the ManagementConsole.tx1 file.
                        string pathMC = Directory.GetParent(Logger.FileLogging.FullPath).FullName + Path.DirectorySeparatorChar + "ManagementConsole.tx1";
                        // The console log is copied only when it sits in the same folder as the
                        // service's own log file. Otherwise the archive simply lacks it.
                        if (File.Exists(pathMC))
                        {
                            File.Copy(pathMC, tempFolder + Path.DirectorySeparatorChar + "ManagementConsole.tx1");
                        }

                        // Zip it up
                        if (File.Exists(targetFileName))
                        {
                            // An existing target is deleted first because the DotNetZip
                            // constructor reads an existing file at that path. Without the delete,
                            // the entries would be added to the old archive.
                            File.Delete(targetFileName);
                        }
                        using (ZipFile zip = new ZipFile(targetFileName))
                        {
                            // AddDirectory adds the folder's files, and Save then writes the
                            // archive to targetFileName.
                            zip.AddDirectory(tempFolder);
                            zip.Save();
                        }

                        // Cleanup
                        // Strip off the MelretroSPdmDiagnostics and target back up one level
                        Directory.GetParent(tempFolder).Delete(true);
                    }
                    catch (Exception ex)
                    {
                        logX.Error("Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl.GatherDiagnostics", ex);
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Returns active, current alerts for one farm. Here alertType picks which object ID filter
        /// and which metric family flag are set on SPAlertFilter.
        /// </summary>
        public DataSet Report_ActiveAlerts(int farmID, int objectID, int alertType)
        {
            DataSet ds = null;
            using( Logger.CallEnder chx = logX.DebugCall() )
            {
                this.CheckServerStateAndUserAccess();
                using (Impersonate imp = new Impersonate(ServiceEngine.Instance.serviceIdentity))
                {
                    try
                    {
                        // All three "All...Metrics" flags start false, and at most one of them is
                        // turned on by the branch below.
                        SPAlertFilter filter = new SPAlertFilter();
                        filter.ShowOnlyActive = true;
                        filter.ShowCurrentAlerts = true;
                        filter.SPFarmID = farmID;
                        filter.AllPageMetrics = false;
                        filter.AllServerMetrics = false;
                        filter.AllContentSummaryMetrics = false;

                        // Type 0 filters by server only, with no metric family flag set.
                        if (alertType == 0)
                        {
                            filter.SPServerID = objectID;
                        }
                        else if (alertType == 1)
                        {
                            filter.SPServerID = objectID;
                            filter.AllServerMetrics = true;
                        }
                        else if (alertType == 2)
                        {
                            filter.SPMonitoredPageID = objectID;
                            filter.AllPageMetrics = true;
                        }
                        else
                        {
                            filter.AllContentSummaryMetrics = true;
                        }
                        ds = RepositoryHelper.Reporting_GetSPAlerts_byFilter(filter);
                        // DataSetDateTime.Unspecified is the mode under which DataColumn DateTime
                        // values are not shifted between time zones when a DataSet is serialized.
                        // This matters here because the DataSet is returned to a remote caller.
                        SetAllDataSetDateTime(ds, DataSetDateTime.Unspecified);
                    }
                    catch (Exception ex)
                    {
                        // Unlike the non-report methods, the original exception is replaced. The
                        // caller receives a plain Exception whose message is the combined text,
                        // and the original type and stack trace are lost.
                        string error = Statics.GetCombinedExceptionText(ex);
                        logX.Error("Query Failed: " + error);
                        throw new Exception(error);
                    }
                    // The return happens inside the impersonation scope. The later report methods
                    // return after it closes, and the DataSet returned is the same in both cases.
                    return ds;
                }
            }
        }

        /// <summary>
        /// Farm-wide active alerts. The filter matches the one Report_ActiveAlerts builds, but
        /// without an object ID or any metric family flag, and it is sent to the by-farm query.
        /// </summary>
        public DataSet Report_ActiveAlertsFarm(int farmID)
        {
            DataSet ds = null;
            using( Logger.CallEnder chx = logX.DebugCall() )
            {
                this.CheckServerStateAndUserAccess();
                using (Impersonate imp = new Impersonate(ServiceEngine.Instance.serviceIdentity))
                {
                    try
                    {
                        ds = RepositoryHelper.Reporting_GetSPAlerts_byFarm(new SPAlertFilter() { ShowOnlyActive = true, ShowCurrentAlerts = true, SPFarmID = farmID, AllPageMetrics = false, AllServerMetrics = false, AllContentSummaryMetrics = false });
                        // The same DateTime mode adjustment as in Report_ActiveAlerts, applied
                        // before the DataSet leaves the service.
                        SetAllDataSetDateTime(ds, DataSetDateTime.Unspecified);
                    }
                    catch (Exception ex)
                    {
                        string error = Statics.GetCombinedExceptionText(ex);
                        logX.Error("Query Failed: " + error);
                        throw new Exception(error);
                    }
                }
            }
            return ds;
        }
        /// <summary>
        /// Content summary for one farm as of the given UTC date. The DataSet is returned exactly
        /// as the repository produced it, without the DateTime mode adjustment that the alert
        /// reports apply.
        /// </summary>
        public DataSet Report_FarmContentSummary(int farmID, DateTime currentUTCDate)
        {
            DataSet ds = null;
            using( Logger.CallEnder chx = logX.DebugCall() )
            {
                this.CheckServerStateAndUserAccess();
                using (Impersonate imp = new Impersonate(ServiceEngine.Instance.serviceIdentity))
                {
                    try
                    {
                        // The date is passed straight through, so the caller must supply a UTC
                        // value as the parameter name indicates.
                        ds = RepositoryHelper.Reporting_GetFarmContentSummary(farmID, currentUTCDate);
                    }
                    catch (Exception ex)
                    {
                        string error = Statics.GetCombinedExceptionText(ex);
                        logX.Error("Query Failed: " + error);
                        throw new Exception(error);
                    }
                }
            }
            return ds;
        }
        /// <summary>
        /// Summary for one web application within a farm, where the web application ID is passed as
        /// a string, at the given UTC date.
        /// </summary>
        public DataSet Report_WebApplicationSummary(int farmID, string webAppID, DateTime currentUTCDate)
        {
            DataSet ds = null;
            using( Logger.CallEnder chx = logX.DebugCall() )
            {
                this.CheckServerStateAndUserAccess();
                using (Impersonate imp = new Impersonate(ServiceEngine.Instance.serviceIdentity))
                {
                    try
                    {
                        ds = RepositoryHelper.Reporting_GetWebApplicationSummary(farmID, webAppID, currentUTCDate);
                    }
                    catch (Exception ex)
                    {
                        string error = Statics.GetCombinedExceptionText(ex);
                        logX.Error("Query Failed: " + error);
                        throw new Exception(error);
                    }
                }
            }
            return ds;
        }

        /// <summary>
        /// Time series for one web application between two UTC bounds, for graphing. No ordering
        /// check is made between the start and end dates here.
        /// </summary>
        public DataSet Report_WebApplicationSummaryGraph(string webAppID, DateTime uTCStartDate, DateTime uTCEndDate)
        {
            DataSet ds = null;
            using( Logger.CallEnder chx = logX.DebugCall() )
            {
                this.CheckServerStateAndUserAccess();
                using (Impersonate imp = new Impersonate(ServiceEngine.Instance.serviceIdentity))
                {
                    try
                    {
                        ds = RepositoryHelper.Reporting_GetWebApplicationSummaryGraph(webAppID, uTCStartDate, uTCEndDate);
                    }
                    catch (Exception ex)
                    {
                        string error = Statics.GetCombinedExceptionText(ex);
                        logX.Error("Query Failed: " + error);
                        throw new Exception(error);
                    }
                }
            }
            return ds;
        }

        /// <summary>
        /// Same inputs as the web application graph, but it calls the site-collection summary graph
        /// query.
        /// </summary>
        public DataSet Report_SiteSummarySummaryGraph(string webAppID, DateTime uTCStartDate, DateTime uTCEndDate)
        {
            DataSet ds = null;
            using( Logger.CallEnder chx = logX.DebugCall() )
            {
                this.CheckServerStateAndUserAccess();
                using (Impersonate imp = new Impersonate(ServiceEngine.Instance.serviceIdentity))
                {
                    try
                    {
                        ds = RepositoryHelper.Reporting_GetSiteCollectionSummaryGraph(webAppID, uTCStartDate, uTCEndDate);
                    }
                    catch (Exception ex)
                    {
                        string error = Statics.GetCombinedExceptionText(ex);
                        logX.Error("Query Failed: " + error);
                        throw new Exception(error);
                    }
                }
            }
            return ds;
        }

        /// <summary>
        /// Site collection summary rows for one web application at the given UTC date.
        /// </summary>
        public DataSet Report_WebAppSiteCollectionSummary(string webAppID, DateTime currentUTCDate)
        {
            DataSet ds = null;
            using( Logger.CallEnder chx = logX.DebugCall() )
            {
                this.CheckServerStateAndUserAccess();
                using (Impersonate imp = new Impersonate(ServiceEngine.Instance.serviceIdentity))
                {
                    try
                    {
                        ds = RepositoryHelper.Reporting_GetWebAppSiteCollectionSummary(webAppID, currentUTCDate);
                    }
                    catch (Exception ex)
                    {
                        string error = Statics.GetCombinedExceptionText(ex);
                        logX.Error("Query Failed: " + error);
                        throw new Exception(error);
                    }
                }
            }
            return ds;
        }
        /// <summary>
        /// Content database summary for one web application. It takes no date, so the result does
        /// not depend on a point in time supplied by the caller.
        /// </summary>
        public DataSet Report_WebAppCDBSummary(string webAppID)
        {
            DataSet ds = null;
            using( Logger.CallEnder chx = logX.DebugCall() )
            {
                this.CheckServerStateAndUserAccess();
                using (Impersonate imp = new Impersonate(ServiceEngine.Instance.serviceIdentity))
                {
                    try
                    {
                        ds = RepositoryHelper.Reporting_GetWebAppCDBSummary(webAppID);
                    }
                    catch (Exception ex)
                    {
                        string error = Statics.GetCombinedExceptionText(ex);
                        logX.Error("Query Failed: " + error);
                        throw new Exception(error);
                    }
                }
            }
            return ds;
        }

        /// <summary>
        /// Lists the web applications recorded for one farm, using the same error wrapping as the
        /// other reports.
        /// </summary>
        public DataSet Report_WebApplications(int farmID)
        {
            DataSet ds = null;
            using( Logger.CallEnder chx = logX.DebugCall() )
            {
                this.CheckServerStateAndUserAccess();
                using (Impersonate imp = new Impersonate(ServiceEngine.Instance.serviceIdentity))
                {
                    try
                    {
                        ds = RepositoryHelper.Reporting_GetWebApplications(farmID);
                    }
                    catch (Exception ex)
                    {
                        string error = Statics.GetCombinedExceptionText(ex);
                        logX.Error("Query Failed: " + error);
                        throw new Exception(error);
                    }
                }
            }
            return ds;
        }
    }
}
