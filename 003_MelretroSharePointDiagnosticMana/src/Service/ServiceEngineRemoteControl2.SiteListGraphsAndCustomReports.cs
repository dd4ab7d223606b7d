/*
 * Serves remote requests for site and list growth graphs, per-list document profiles, summed
 * document silos, and the stored definitions, metrics and XML documents of custom and built-in
 * reports. Every method follows the same path: it opens a debug call scope, checks server state
 * and user access, impersonates the service identity for the repository work, and returns what
 * RepositoryHelper yields. On failure each method logs the exception and rethrows it, except
 * AddCustomReport, which throws a new exception in its place. The graph methods choose one scope
 * per call: site collection first, then web application, then farm. Custom report metrics are
 * replaced as a whole by deleting them all and adding the new set.
 */
using System;
using System.Collections.Generic;
using System.Web.Services;
using System.Security.Principal;
using System.Runtime.Remoting.Lifetime;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Objects;

using BBS.TracerX;
using System.Security.Cryptography.X509Certificates;
using Melretro.SharePoint.DiagnosticManager.CoreServices;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Service;

namespace Melretro.SharePoint.DiagnosticManager.CoreServices.Service
{
    public partial class ServiceEngineRemoteControl2 : MarshalByRefObject {
        /// <summary>
        /// Builds the site graphs for one scope. The branches are checked in order, so a nonzero
        /// SCID wins even when WebAppID is also given. Only a null WebAppID falls through to the
        /// farm, so an empty string still takes the web application branch; GetSPListsGraphs treats
        /// empty differently. For example, SCID 0 and WebAppID "" query by web application, and
        /// SPFarmID is ignored.
        /// </summary>
        public SPSitesGraphs GetSPSitesGraphs(int SPFarmID, string WebAppID, int SCID)
        {
            // The debug call scope encloses the access check as well as the repository work, so a
            // rejected caller is still traced.
            using (Logger.CallEnder jc = logX.DebugCall())
            {
                // This runs before the Impersonate object is created, so it is evaluated under the
                // caller's thread identity, not the service identity. An exception thrown here is
                // outside the try below and is not logged by its catch.
                CheckServerStateAndUserAccess();

                // Repository calls run as the service identity. Disposal at the end of this using
                // block ends the impersonation whether the try returns or rethrows.
                using (Helpers.Impersonate imp = new Impersonate(ServiceEngine.Instance.serviceIdentity)) {
                try
                {
                    SPSitesGraphs graphs = new SPSitesGraphs();

                    // Zero marks "no site collection chosen", so a real site collection must have
                    // a nonzero ID to take this branch.
                    if (SCID != 0)
                    {
                        // All three branches pass the same 60 and 50 arguments, so the graphs have
                        // the same shape whatever the scope.
                        graphs.siteCollectionStats = RepositoryHelper.GetSPSiteCollectionStats_bySCID_wMax(SCID, 60);
                        // The age and size summary calls take graphs as an argument and return no
                        // value, so graphs must exist before them and is filled through that
                        // reference.
                        RepositoryHelper.GetSPSites_AgeSummary_bySiteCollection(SCID, graphs);
                        RepositoryHelper.GetSPSites_SizeSummary_bySiteCollection(SCID, graphs);
                        graphs.largestList = RepositoryHelper.GetSPSites_Largest_bySiteCollection(SCID, 50);
                        graphs.fastestGrowingList = RepositoryHelper.GetSPSites_FastestGrowing_bySiteCollection(SCID, 50);
                    }
                    else if (WebAppID != null)
                    {
                        graphs.siteCollectionStats = RepositoryHelper.GetSPSiteCollectionStats_byWebAppID_wMax(WebAppID, 60);
                        RepositoryHelper.GetSPSites_AgeSummary_byWebApp(WebAppID, graphs);
                        RepositoryHelper.GetSPSites_SizeSummary_byWebApp(WebAppID, graphs);
                        graphs.largestList = RepositoryHelper.GetSPSites_Largest_byWebApp(WebAppID, 50);
                        graphs.fastestGrowingList = RepositoryHelper.GetSPSites_FastestGrowing_byWebApp(WebAppID, 50);
                    }
                    else
                    {
                        graphs.siteCollectionStats = RepositoryHelper.GetSPSiteCollectionStats_bySPFarmID_wMax(SPFarmID, 60);
                        RepositoryHelper.GetSPSites_AgeSummary_byFarm(SPFarmID, graphs);
                        RepositoryHelper.GetSPSites_SizeSummary_byFarm(SPFarmID, graphs);
                        graphs.largestList = RepositoryHelper.GetSPSites_Largest_byFarm(SPFarmID, 50);
                        graphs.fastestGrowingList = RepositoryHelper.GetSPSites_FastestGrowing_byFarm(SPFarmID, 50);
                    }

                    return graphs;
                }
                catch (Exception ex)
                {
                    logX.Error("Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl.GetSPSitesGraphs", ex);
                    // A bare throw rethrows the original exception with its stack trace, after it
                    // has been logged here.
                    throw;
                }
                }
            }
        }
        
        /// <summary>
        /// Builds the list graphs for one scope, in the same order as GetSPSitesGraphs. Here the
        /// web application branch needs a non-empty WebAppID, so SCID 0 with WebAppID "" falls to
        /// the farm and queries by SPFarmID. Callers that pass an empty string get different scopes
        /// from the two graph methods.
        /// </summary>
        public SPListsGraphs GetSPListsGraphs(int SPFarmID, string WebAppID, int SCID)
        {
            using (Logger.CallEnder jc = logX.DebugCall())
            {
                CheckServerStateAndUserAccess();

                using (Helpers.Impersonate imp = new Impersonate(ServiceEngine.Instance.serviceIdentity)) {
                try
                {
                    SPListsGraphs graphs = new SPListsGraphs();

                    // A nonzero SCID takes priority over both WebAppID and SPFarmID.
                    if (SCID != 0)
                    {
                        graphs.siteCollectionStats = RepositoryHelper.GetSPSiteCollectionStats_bySCID_wMax(SCID, 60);
                        // As with the site summaries, the size summary writes into graphs through
                        // its parameter and returns no value.
                        RepositoryHelper.GetSPLists_SizeSummary_bySiteCollection(SCID, graphs);
                        graphs.largestList = RepositoryHelper.GetSPLists_Largest_bySiteCollection(SCID, 50);
                        graphs.largestDocCountList = RepositoryHelper.GetSPLists_LargestDocCount_bySiteCollection(SCID, 50);
                    }
                    else if (!string.IsNullOrEmpty(WebAppID))
                    {
                        graphs.siteCollectionStats = RepositoryHelper.GetSPSiteCollectionStats_byWebAppID_wMax(WebAppID, 60);
                        RepositoryHelper.GetSPLists_SizeSummary_byWebApp(WebAppID, graphs);
                        graphs.largestList = RepositoryHelper.GetSPLists_Largest_byWebApp(WebAppID, 50);
                        graphs.largestDocCountList = RepositoryHelper.GetSPLists_LargestDocCount_byWebApp(WebAppID, 50);
                    }
                    else
                    {
                        graphs.siteCollectionStats = RepositoryHelper.GetSPSiteCollectionStats_bySPFarmID_wMax(SPFarmID, 60);
                        RepositoryHelper.GetSPLists_SizeSummary_byFarm(SPFarmID, graphs);
                        graphs.largestList = RepositoryHelper.GetSPLists_Largest_byFarm(SPFarmID, 50);
                        graphs.largestDocCountList = RepositoryHelper.GetSPLists_LargestDocCount_byFarm(SPFarmID, 50);
                    }

                    return graphs;
                }
                catch (Exception ex)
                {
                    logX.Error("Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl.GetSPListsGraphs", ex);
                    throw;
                }
                }
            }
        }
        
        /// <summary>
        /// Passes the farm ID straight to the repository and returns its list unchanged. Together
        /// with the web application and site collection overloads below, it offers the same profile
        /// query at three scopes.
        /// </summary>
        public List<SPListDocumentProfile> GetSPListDocumentProfile_byFarm(int SPFarmID)
        {
            using (Logger.CallEnder jc = logX.DebugCall())
            {
                CheckServerStateAndUserAccess();

                using (Helpers.Impersonate imp = new Impersonate(ServiceEngine.Instance.serviceIdentity)) {
                try
                {
                    return RepositoryHelper.GetSPListDocumentProfiles_byFarm(SPFarmID);
                }
                catch (Exception ex)
                {
                    logX.Error("Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl.GetSPListDocumentProfiles_byFarm", ex);
                    throw;
                }
                }
            }
        }

        /// <summary>
        /// Passes WebAppID unchanged. There is no null or empty check here, unlike
        /// GetSPListsGraphs, so what such an ID returns depends on the repository.
        /// </summary>
        public List<SPListDocumentProfile> GetSPListDocumentProfile_byWebApplication(string WebAppID)
        {
            using (Logger.CallEnder jc = logX.DebugCall())
            {
                CheckServerStateAndUserAccess();

                using (Helpers.Impersonate imp = new Impersonate(ServiceEngine.Instance.serviceIdentity)) {
                try
                {
                    return RepositoryHelper.GetSPListDocumentProfiles_byWebApplication(WebAppID);
                }
                catch (Exception ex)
                {
                    logX.Error("Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl.GetSPListDocumentProfiles_byFarm", ex);
                    throw;
                }
                }
            }
        }

        /// <summary>
        /// Passes SCID unchanged. Zero gets no special meaning here, unlike in the graph methods.
        /// </summary>
        public List<SPListDocumentProfile> GetSPListDocumentProfile_bySiteCollection(int SCID)
        {
            using (Logger.CallEnder jc = logX.DebugCall())
            {
                CheckServerStateAndUserAccess();

                using (Helpers.Impersonate imp = new Impersonate(ServiceEngine.Instance.serviceIdentity)) {
                try
                {
                    return RepositoryHelper.GetSPListDocumentProfiles_bySiteCollection(SCID);
                }
                catch (Exception ex)
                {
                    logX.Error("Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl.GetSPListDocumentProfiles_byFarm", ex);
                    throw;
                }
                }
            }
        }

        /// <summary>
        /// Returns one SPList holding the repository's summed document silo figures for the farm,
        /// not a list of lists.
        /// </summary>
        public SPList GetSPList_SumDocSilos_byFarm(int SPFarmID)
        {
            using (Logger.CallEnder jc = logX.DebugCall())
            {
                CheckServerStateAndUserAccess();

                using (Helpers.Impersonate imp = new Impersonate(ServiceEngine.Instance.serviceIdentity)) {
                try
                {
                    return RepositoryHelper.GetSPLists_SumDocSilos_byFarm(SPFarmID);
                }
                catch (Exception ex)
                {
                    logX.Error("Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl.GetSPList_SumDocSilos_byFarm", ex);
                    throw;
                }
                }
            }
        }

        /// <summary>
        /// Same aggregate as the farm version, limited to one web application ID passed as given.
        /// </summary>
        public SPList GetSPList_SumDocSilos_byWebApp(string WebAppID)
        {
            using (Logger.CallEnder jc = logX.DebugCall())
            {
                CheckServerStateAndUserAccess();

                using (Helpers.Impersonate imp = new Impersonate(ServiceEngine.Instance.serviceIdentity)) {
                try
                {
                    return RepositoryHelper.GetSPLists_SumDocSilos_byWebApp(WebAppID);
                }
                catch (Exception ex)
                {
                    logX.Error("Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl.GetSPList_SumDocSilos_byFarm", ex);
                    throw;
                }
                }
            }
        }

        /// <summary>
        /// Same aggregate again, limited to one site collection.
        /// </summary>
        public SPList GetSPList_SumDocSilos_bySiteCollection(int SCID)
        {
            using (Logger.CallEnder jc = logX.DebugCall())
            {
                CheckServerStateAndUserAccess();

                using (Helpers.Impersonate imp = new Impersonate(ServiceEngine.Instance.serviceIdentity)) {
                try
                {
                    return RepositoryHelper.GetSPLists_SumDocSilos_bySiteCollection(SCID);
                }
                catch (Exception ex)
                {
                    logX.Error("Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl.GetSPList_SumDocSilos_bySiteCollection", ex);
                    throw;
                }
                }
            }
        }

        /// <summary>
        /// Loads every custom report and then attaches its metrics. This makes one metrics query
        /// per report after the first query, so the cost grows with the report count. An empty
        /// report list returns at once with no metric queries.
        /// </summary>
        public List<SPCustomReport> GetCustomReports()
        {
            using (Logger.CallEnder jc = logX.DebugCall())
            {
                CheckServerStateAndUserAccess();

                using (Helpers.Impersonate imp = new Impersonate(ServiceEngine.Instance.serviceIdentity)) {
                try
                {
                    List<SPCustomReport> reports = RepositoryHelper.GetSPCustomReports();
                    foreach (SPCustomReport report in reports)
                    {
                        // The metrics go into the _metricList field directly, so each returned
                        // report carries its metrics to the caller already filled in.
                        report._metricList = RepositoryHelper.GetSPCustomReportMetrics_byReportID(report.ReportID);
                    }
                    return reports;
                }
                catch (Exception ex)
                {
                    logX.Error("Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl.GetCustomReports", ex);
                    throw;
                }
                }
            }
        }

        /// <summary>
        /// Looks up one custom report by numeric ID. Unlike GetCustomReports, this method does not
        /// load the report's metrics itself.
        /// </summary>
        public SPCustomReport GetCustomReport(int ReportID)
        {
            using (Logger.CallEnder jc = logX.DebugCall())
            {
                CheckServerStateAndUserAccess();

                using (Helpers.Impersonate imp = new Impersonate(ServiceEngine.Instance.serviceIdentity)) {
                try
                {
                    return RepositoryHelper.GetSPCustomReport_byReportID(ReportID);
                }
                catch (Exception ex)
                {
                    logX.Error("Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl.GetCustomReport", ex);
                    throw;
                }
                }
            }
        }

        /// <summary>
        /// Overload that looks the report up by name. Its log label is the same as the ID overload,
        /// so the log does not tell the two apart.
        /// </summary>
        public SPCustomReport GetCustomReport(string ReportName)
        {
            using (Logger.CallEnder jc = logX.DebugCall())
            {
                CheckServerStateAndUserAccess();

                using (Helpers.Impersonate imp = new Impersonate(ServiceEngine.Instance.serviceIdentity)) {
                    try
                    {
                        return RepositoryHelper.GetSPCustomReport_byReportName(ReportName);
                    }
                    catch (Exception ex)
                    {
                        logX.Error("Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl.GetCustomReport", ex);
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Looks up a built-in report by name through the repository's built-in lookup, which is a
        /// different call from the one used for custom reports.
        /// </summary>
        public SPCustomReport GetBuiltinReport(string ReportName)
        {
            using (Logger.CallEnder jc = logX.DebugCall())
            {
                CheckServerStateAndUserAccess();

                using (Helpers.Impersonate imp = new Impersonate(ServiceEngine.Instance.serviceIdentity)) {
                    try
                    {
                        return RepositoryHelper.GetSPBuiltinReport_byReportName(ReportName);
                    }
                    catch (Exception ex)
                    {
                        logX.Error("Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl.GetBuiltinReport", ex);
                        throw;
                    }
                }
            }
        }

        public string GetBuiltinReportDocument(string reportName)
        {
            using (Logger.CallEnder jc = logX.DebugCall())
            {
                CheckServerStateAndUserAccess();

                using (Helpers.Impersonate imp = new Impersonate(ServiceEngine.Instance.serviceIdentity)) {
                    try
                    {
                        // If the lookup yields null, the dereference on the next line throws, and
                        // that exception is logged and rethrown like any other.
                        SPCustomReport report = RepositoryHelper.GetSPBuiltinReport_byReportName(reportName);
                        // The built-in path passes true to LoadReportDocument and the custom path
                        // in GetCustomReportDocument passes false. In both cases only the XML text
                        // goes back to the caller.
                        return report.LoadReportDocument(true).OuterXml;
                    }
                    catch (Exception ex)
                    {
                        logX.Error("Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl.GetBuiltinReportDocument", ex);
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Returns built-in report metrics through a separate repository call from
        /// GetCustomReportMetrics, even though both take a report ID.
        /// </summary>
        public List<SPCustomReportMetric> GetBuiltinReportMetrics(int ReportID)
        {
            using (Logger.CallEnder jc = logX.DebugCall())
            {
                CheckServerStateAndUserAccess();

                using (Helpers.Impersonate imp = new Impersonate(ServiceEngine.Instance.serviceIdentity)) {
                    try
                    {
                        return RepositoryHelper.GetSPBuiltinReportMetrics_byReportID(ReportID);
                    }
                    catch (Exception ex)
                    {
                        logX.Error("Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl.GetBuiltinReportMetrics", ex);
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Creates a report holding only its name and lets the repository store it. Any failure,
        /// whatever its cause, reaches the caller as the same name-in-use message. The original
        /// exception and its stack trace appear only in the log.
        /// </summary>
        public SPCustomReport AddCustomReport(string ReportName)
        {
            using (Logger.CallEnder jc = logX.DebugCall())
            {
                CheckServerStateAndUserAccess();

                using (Helpers.Impersonate imp = new Impersonate(ServiceEngine.Instance.serviceIdentity)) {
                    try
                    {
                        SPCustomReport _customReport = new SPCustomReport();
                        _customReport.ReportName = ReportName;
                        // The variable is replaced by the repository's return value, so the caller
                        // receives whatever object AddSPCustomReport returns, not the one built
                        // above.
                        _customReport = RepositoryHelper.AddSPCustomReport(_customReport);
                        return _customReport;
                    }
                    catch (Exception ex)
                    {
                        logX.Error("Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl.AddCustomReport", ex);
                        throw new Exception("Custom Report Name already in use.  Please choose another name.");
                    }
                }
            }
        }

        /// <summary>
        /// Deletion needs only the ID, so the stub report carries ReportID and leaves every other
        /// field at its default.
        /// </summary>
        public void DeleteCustomReport(int ReportID)
        {
            using (Logger.CallEnder jc = logX.DebugCall())
            {
                CheckServerStateAndUserAccess();

                using (Helpers.Impersonate imp = new Impersonate(ServiceEngine.Instance.serviceIdentity)) {
                    try
                    {
                        SPCustomReport _customReport = new SPCustomReport();
                        _customReport.ReportID = ReportID;
                        RepositoryHelper.DeleteSPCustomReport(_customReport);
                    }
                    catch (Exception ex)
                    {
                        logX.Error("Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl.DeleteCustomReport", ex);
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the metrics stored for one custom report ID.
        /// </summary>
        public List<SPCustomReportMetric> GetCustomReportMetrics(int ReportID)
        {
            using (Logger.CallEnder jc = logX.DebugCall())
            {
                CheckServerStateAndUserAccess();

                using (Helpers.Impersonate imp = new Impersonate(ServiceEngine.Instance.serviceIdentity)) {
                    try
                    {
                        return RepositoryHelper.GetSPCustomReportMetrics_byReportID(ReportID);
                    }
                    catch (Exception ex)
                    {
                        logX.Error("Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl.GetCustomReportMetrics", ex);
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Replaces a report's metrics in full. All existing metrics are deleted first and then
        /// each supplied metric is added. An empty list therefore leaves the report with no
        /// metrics. If one add fails, the delete and any adds already done stay in place, because
        /// nothing here reverses them.
        /// </summary>
        public void UpdateCustomReportMetrics(int ReportID, List<SPCustomReportMetric> metrics)
        {
            using (Logger.CallEnder jc = logX.DebugCall())
            {
                CheckServerStateAndUserAccess();

                using (Helpers.Impersonate imp = new Impersonate(ServiceEngine.Instance.serviceIdentity)) {
                    try
                    {
                        // As in DeleteCustomReport, a stub holding only the ID is enough to select
                        // which report's metrics to remove.
                        SPCustomReport _customReport = new SPCustomReport();
                        _customReport.ReportID = ReportID;
                        RepositoryHelper.DeleteSPCustomReportMetrics(_customReport);
                        foreach (SPCustomReportMetric metric in metrics)
                        {
                            // Every metric is stamped with the method's ReportID, overwriting
                            // whatever the caller set. These are the caller's own metric objects
                            // being changed.
                            metric.ReportID = ReportID;
                            RepositoryHelper.AddSPCustomReportMetric(metric);
                        }
                    }
                    catch (Exception ex)
                    {
                        logX.Error("Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl.UpdateCustomReportMetrics", ex);
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the custom report's XML as a string. It loads through LoadReportDocument(false),
        /// as opposed to the true passed for built-in reports.
        /// </summary>
        public string GetCustomReportDocument(int ReportID)
        {
            using(Logger.CallEnder jc = logX.DebugCall())
            {
                CheckServerStateAndUserAccess();

                using (Helpers.Impersonate imp = new Impersonate(ServiceEngine.Instance.serviceIdentity)) {
                    try
                    {
                        // A report that cannot be found leads to the same null-dereference path as
                        // in GetBuiltinReportDocument, and the exception is logged and rethrown.
                        SPCustomReport _customReport = RepositoryHelper.GetSPCustomReport_byReportID(ReportID);
                        return _customReport.LoadReportDocument(false).OuterXml;
                    }
                    catch (Exception ex)
                    {
                        logX.Error("Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl.GetCustomReportDocument", ex);
                        throw;
                    }
                }
            }
        }
    }
}
