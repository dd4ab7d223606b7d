/*
 * Exposes reporting queries, WMI lookups and a metric reference generator to remote callers of the
 * service engine. Most report methods follow one path: open a debug call scope on logX, call
 * CheckServerStateAndUserAccess, impersonate ServiceEngine.Instance.serviceIdentity, call a
 * Helpers.RepositoryHelper query, then set every DateTime column of the result to
 * DataSetDateTime.Unspecified before returning it. The two content summary methods and
 * Report_TopWebApplications skip that DateTime step, and the WMI and metric reference methods skip
 * the access check. Errors are logged inside the impersonated section and then either rethrown
 * as-is or replaced by a plain Exception carrying the combined exception text.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Security.Principal;
using BBS.TracerX;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Objects;
using Logger = BBS.TracerX.Logger;

namespace Melretro.SharePoint.DiagnosticManager.CoreServices.Service
{
    /// <summary>
    /// This is the part of ServiceEngineRemoteControl that will run on its own domain. 
    /// Because of this, we can't just set static variables in here.
    /// </summary>
    public partial class ServiceEngineRemoteControl2 : MarshalByRefObject
    {
        /// <summary>
        /// Returns farm statistics for the given date range.
        /// </summary>
        /// <param name="sPFarmID"></param>
        /// <param name="utcStartTime"></param>
        /// <param name="utcEndTime"></param>
        /// <returns></returns>
        public DataSet Reporting_GetSPFarmStats_byDateRange(int sPFarmID, DateTime utcStartTime, DateTime utcEndTime)
        {
            // The catch always rethrows, and SetAllDataSetDateTime dereferences the result, so
            // this method returns a DataSet or throws; if the repository returned null, the
            // resulting NullReferenceException is logged and rethrown like any other failure.
            DataSet dsResult = null;
            // Disposing logFuncEnter closes the debug call entry opened by DebugCall, so the exit
            // is recorded even when an exception leaves the block.
            using (Logger.CallEnder logFuncEnter = logX.DebugCall())
            {
                // Runs before the impersonation scope is entered, so the check executes under the
                // thread's original identity rather than the service identity.
                CheckServerStateAndUserAccess();
                // The repository query, the DateTime adjustment and the error logging all run
                // inside this scope under the service identity; leaving the using block disposes
                // the impersonation object.
                using (Helpers.Impersonate imp = new Helpers.Impersonate(ServiceEngine.Instance.serviceIdentity))
                {
                    try
                    {
                        // The farm ID and both bounds are passed through unchanged; no time zone
                        // conversion is done here despite the utc naming.
                        dsResult = Helpers.RepositoryHelper.Reporting_GetSPFarmStats_byDateRange(sPFarmID, utcStartTime, utcEndTime);
                        // DateTime columns default to UnspecifiedLocal, which serialises values
                        // with the local offset and shifts them when read in another time zone;
                        // Unspecified sends them without an offset, so a stored 10:00 still reads
                        // 10:00 on a client in a different zone.
                        SetAllDataSetDateTime(dsResult, DataSetDateTime.Unspecified);
                    }
                    catch (Exception ex)
                    {
                        dsResult = null;
                        // Concatenating the exception calls its ToString, so the log gets the
                        // type, message, stack trace and inner exceptions.
                        logX.Error("Query Failed: " + ex);
                        // A bare throw keeps the original exception type and stack trace for the
                        // caller.
                        throw;
                    }
                }
            }
            return dsResult;
        }

        /// <summary>
        /// Returns the instances of one farm using the same check, impersonate, query and DateTime
        /// adjustment sequence as the date-range farm statistics call.
        /// </summary>
        public DataSet Report_GetFarmInstances(int sPFarmID)
        {
            DataSet dsResult = null;
            using (Logger.CallEnder logFuncEnter = logX.DebugCall())
            {
                CheckServerStateAndUserAccess();
                using (Helpers.Impersonate imp = new Helpers.Impersonate(ServiceEngine.Instance.serviceIdentity))
                {
                    try
                    {
                        dsResult = Helpers.RepositoryHelper.Reporting_GetFarmInstances(sPFarmID);
                        SetAllDataSetDateTime(dsResult, DataSetDateTime.Unspecified);
                    }
                    catch (Exception ex)
                    {
                        dsResult = null;
                        logX.Error("Query Failed: " + ex);
                        throw;
                    }
                }
            }
            return dsResult;
        }

        /// <summary>
        /// Lists the databases of one farm; the ID is forwarded unchanged and failures are logged
        /// and rethrown with their original type.
        /// </summary>
        public DataSet Report_GetFarmDatabases(int sPFarmID)
        {
            DataSet dsResult = null;
            using (Logger.CallEnder logFuncEnter = logX.DebugCall())
            {
                CheckServerStateAndUserAccess();
                using (Helpers.Impersonate imp = new Helpers.Impersonate(ServiceEngine.Instance.serviceIdentity))
                {
                    try
                    {
                        dsResult = Helpers.RepositoryHelper.Reporting_GetFarmDatabases(sPFarmID);
                        SetAllDataSetDateTime(dsResult, DataSetDateTime.Unspecified);
                    }
                    catch (Exception ex)
                    {
                        dsResult = null;
                        logX.Error("Query Failed: " + ex);
                        throw;
                    }
                }
            }
            return dsResult;
        }

        /// <summary>
        /// Lists the content databases of one farm, with the same access check, impersonation and
        /// Unspecified DateTime handling as the other farm reports.
        /// </summary>
        public DataSet Report_GetFarmContentDatabases(int sPFarmID)
        {
            DataSet dsResult = null;
            using (Logger.CallEnder logFuncEnter = logX.DebugCall())
            {
                CheckServerStateAndUserAccess();
                using (Helpers.Impersonate imp = new Helpers.Impersonate(ServiceEngine.Instance.serviceIdentity))
                {
                    try
                    {
                        dsResult = Helpers.RepositoryHelper.Reporting_GetFarmContentDatabases(sPFarmID);
                        SetAllDataSetDateTime(dsResult, DataSetDateTime.Unspecified);
                    }
                    catch (Exception ex)
                    {
                        dsResult = null;
                        logX.Error("Query Failed: " + ex);
                        throw;
                    }
                }
            }
            return dsResult;
        }

        /// <summary>
        /// Returns the farm's content databases as ordered or grouped by size by the repository
        /// query; this method adds no sorting of its own.
        /// </summary>
        public DataSet Report_GetFarmContentDatabasesBySize(int sPFarmID)
        {
            DataSet dsResult = null;
            using (Logger.CallEnder logFuncEnter = logX.DebugCall())
            {
                CheckServerStateAndUserAccess();
                using (Helpers.Impersonate imp = new Helpers.Impersonate(ServiceEngine.Instance.serviceIdentity))
                {
                    try
                    {
                        dsResult = Helpers.RepositoryHelper.Reporting_GetFarmContentDatabasesBySize(sPFarmID);
                        SetAllDataSetDateTime(dsResult, DataSetDateTime.Unspecified);
                    }
                    catch (Exception ex)
                    {
                        dsResult = null;
                        logX.Error("Query Failed: " + ex);
                        throw;
                    }
                }
            }
            return dsResult;
        }

        /// <summary>
        /// Graph data for farm content databases between two times; both bounds go to the
        /// repository unchanged, and no check is made that the start precedes the end.
        /// </summary>
        public DataSet Reporting_GetFarmContentDatabaseGraph(int sPFarmID, DateTime utcStartTime, DateTime utcEndTime)
        {
            DataSet dsResult = null;
            using (Logger.CallEnder logFuncEnter = logX.DebugCall())
            {
                CheckServerStateAndUserAccess();
                using (Helpers.Impersonate imp = new Helpers.Impersonate(ServiceEngine.Instance.serviceIdentity))
                {
                    try
                    {
                        dsResult = Helpers.RepositoryHelper.Reporting_GetFarmContentDatabaseGraph(sPFarmID, utcStartTime, utcEndTime);
                        SetAllDataSetDateTime(dsResult, DataSetDateTime.Unspecified);
                    }
                    catch (Exception ex)
                    {
                        dsResult = null;
                        logX.Error("Query Failed: " + ex);
                        throw;
                    }
                }
            }
            return dsResult;
        }

        /// <summary>
        /// Web application statistics keyed by a string ID, which is passed through without parsing
        /// or validation.
        /// </summary>
        public DataSet Report_GetWebAppStatistics(string spWebAppID)
        {
            DataSet dsResult = null;
            using (Logger.CallEnder logFuncEnter = logX.DebugCall())
            {
                CheckServerStateAndUserAccess();
                using (Helpers.Impersonate imp = new Helpers.Impersonate(ServiceEngine.Instance.serviceIdentity))
                {
                    try
                    {
                        dsResult = Helpers.RepositoryHelper.Reporting_GetWebAppStatistics(spWebAppID);
                        SetAllDataSetDateTime(dsResult, DataSetDateTime.Unspecified);
                    }
                    catch (Exception ex)
                    {
                        dsResult = null;
                        logX.Error("Query Failed: " + ex);
                        throw;
                    }
                }
            }
            return dsResult;
        }

        /// <summary>
        /// Unlike most report methods, the result is returned without changing DateTime column
        /// modes, so its columns keep whatever DateTimeMode the repository produced.
        /// </summary>
        public DataSet Report_WebApplicationContentSummary(string webAppID, DateTime currentUTCDate)
        {
            DataSet dsResult = null;
            using (Logger.CallEnder logFuncEnter = logX.DebugCall())
            {
                CheckServerStateAndUserAccess();
                using (Helpers.Impersonate imp = new Helpers.Impersonate(ServiceEngine.Instance.serviceIdentity))
                {
                    try
                    {
                        // A null result from the repository is returned as-is here, since nothing
                        // dereferences dsResult before the return.
                        dsResult = Helpers.RepositoryHelper.Reporting_GetWebApplicationContentSummary(webAppID, currentUTCDate);
                    }
                    catch (Exception ex)
                    {
                        // Statics.GetCombinedExceptionText flattens the exception into one string,
                        // which is used both for the log entry and the new exception.
                        string exceptionText = Statics.GetCombinedExceptionText(ex);
                        logX.Error("Query Failed: " + exceptionText);
                        // The caller receives a plain Exception whose message is the combined
                        // text; the original exception type and stack trace are not passed on.
                        throw new Exception(exceptionText);
                    }
                }
            }
            return dsResult;
        }

        /// <summary>
        /// Takes both the web application ID and its URL, and forwards both to the repository
        /// query.
        /// </summary>
        public DataSet Report_GetWebAppContentDatabasesByUsage(string webAppID, string webAppURL)
        {
            DataSet dsResult = null;
            using (Logger.CallEnder logFuncEnter = logX.DebugCall())
            {
                CheckServerStateAndUserAccess();
                using (Helpers.Impersonate imp = new Helpers.Impersonate(ServiceEngine.Instance.serviceIdentity))
                {
                    try
                    {
                        // Both string arguments go to the repository untouched; neither is checked
                        // for null or empty here.
                        dsResult = Helpers.RepositoryHelper.Reporting_GetWebAppContentDatabasesByUsage(webAppID, webAppURL);
                        SetAllDataSetDateTime(dsResult, DataSetDateTime.Unspecified);
                    }
                    catch (Exception ex)
                    {
                        dsResult = null;
                        logX.Error("Query Failed: " + ex);
                        throw;
                    }
                }
            }
            return dsResult;
        }

        /// <summary>
        /// Content DBs by file size bar graph
        /// </summary>
        /// <param name="webAppID"></param>
        /// <returns></returns>
        public DataSet Report_GetWebAppContentDatabasesByFileSize(string webAppID)
        {
            // The returned set feeds the file size bar graph named in the summary and gets the
            // same Unspecified DateTime handling as the other reports.
            DataSet dsResult = null;
            using (Logger.CallEnder logFuncEnter = logX.DebugCall())
            {
                CheckServerStateAndUserAccess();
                using (Helpers.Impersonate imp = new Helpers.Impersonate(ServiceEngine.Instance.serviceIdentity))
                {
                    try
                    {
                        dsResult = Helpers.RepositoryHelper.Reporting_GetWebAppContentDatabasesByFileSize(webAppID);
                        SetAllDataSetDateTime(dsResult, DataSetDateTime.Unspecified);
                    }
                    catch (Exception ex)
                    {
                        dsResult = null;
                        logX.Error("Query Failed: " + ex);
                        throw;
                    }
                }
            }
            return dsResult;
        }

        /// <summary>
        /// Content DBs file size graph over a date range
        /// </summary>
        /// <param name="webAppID"></param>
        /// <param name="utcStartTime"></param>
        /// <param name="utcEndTime"></param>
        /// <returns></returns>
        public DataSet Report_GetWebAppContentDatabasesFileSizeGraph(string webAppID, DateTime utcStartTime, DateTime utcEndTime)
        {
            DataSet dsResult = null;
            using (Logger.CallEnder logFuncEnter = logX.DebugCall())
            {
                CheckServerStateAndUserAccess();
                using (Helpers.Impersonate imp = new Helpers.Impersonate(ServiceEngine.Instance.serviceIdentity))
                {
                    try
                    {
                        // The date bounds are forwarded unchanged; callers must supply UTC values,
                        // since this method performs no conversion.
                        dsResult = Helpers.RepositoryHelper.Reporting_GetWebAppContentDatabasesFileSizeGraph(webAppID, utcStartTime, utcEndTime);
                        SetAllDataSetDateTime(dsResult, DataSetDateTime.Unspecified);
                    }
                    catch (Exception ex)
                    {
                        dsResult = null;
                        logX.Error("Query Failed: " + ex);
                        throw;
                    }
                }
            }
            return dsResult;
        }

        /// <summary>
        /// Content graph for one web application over a date range; the Date-named parameters are
        /// DateTime values passed straight to the repository.
        /// </summary>
        public DataSet Report_GetWebAppContentGraph(string webAppID, DateTime uTCStartDate, DateTime uTCEndDate)
        {
            DataSet dsResult = null;
            using (Logger.CallEnder logFuncEnter = logX.DebugCall())
            {
                CheckServerStateAndUserAccess();
                using (Helpers.Impersonate imp = new Helpers.Impersonate(ServiceEngine.Instance.serviceIdentity))
                {
                    try
                    {
                        dsResult = Helpers.RepositoryHelper.Reporting_GetWebAppContentGraph(webAppID, uTCStartDate, uTCEndDate);
                        SetAllDataSetDateTime(dsResult, DataSetDateTime.Unspecified);
                    }
                    catch (Exception ex)
                    {
                        dsResult = null;
                        logX.Error("Query Failed: " + ex);
                        throw;
                    }
                }
            }
            return dsResult;
        }

        /// <summary>
        /// Like Report_WebApplicationContentSummary, this skips the DateTime mode adjustment and
        /// wraps failures in a new Exception built from the combined exception text.
        /// </summary>
        public DataSet Report_SiteCollectionContentSummary(int scID, DateTime currentUTCDate)
        {
            DataSet dsResult = null;
            using (Logger.CallEnder logFuncEnter = logX.DebugCall())
            {
                CheckServerStateAndUserAccess();
                using (Helpers.Impersonate imp = new Helpers.Impersonate(ServiceEngine.Instance.serviceIdentity))
                {
                    try
                    {
                        // Returns whatever the repository gives, including null, since no further
                        // processing touches the result.
                        dsResult = Helpers.RepositoryHelper.Reporting_GetSiteCollectionContentSummary(scID, currentUTCDate);
                    }
                    catch (Exception ex)
                    {
                        string exceptionText = Statics.GetCombinedExceptionText(ex);
                        logX.Error("Query Failed: " + exceptionText);
                        throw new Exception(exceptionText);
                    }
                }
            }
            return dsResult;
        }

        /// <summary>
        /// Lists the content database files behind one site collection, identified by an integer
        /// ID.
        /// </summary>
        public DataSet Report_GetSiteCollectionContentDatabaseFiles(int scID)
        {
            DataSet dsResult = null;
            using (Logger.CallEnder logFuncEnter = logX.DebugCall())
            {
                CheckServerStateAndUserAccess();
                using (Helpers.Impersonate imp = new Helpers.Impersonate(ServiceEngine.Instance.serviceIdentity))
                {
                    try
                    {
                        dsResult = Helpers.RepositoryHelper.Reporting_GetSiteCollectionContentDatabaseFiles(scID);
                        SetAllDataSetDateTime(dsResult, DataSetDateTime.Unspecified);
                    }
                    catch (Exception ex)
                    {
                        dsResult = null;
                        logX.Error("Query Failed: " + ex);
                        throw;
                    }
                }
            }
            return dsResult;

        }

        /// <summary>
        /// The currentTime argument is passed as given, so its Kind and value are interpreted by
        /// the repository query, not here.
        /// </summary>
        public DataSet Report_GetSiteCollectionSummary(int scID, DateTime currentTime)
        {
            DataSet dsResult = null;


            using (Logger.CallEnder logFuncEnter = logX.DebugCall())
            {
                CheckServerStateAndUserAccess();
                using (Helpers.Impersonate imp = new Helpers.Impersonate(ServiceEngine.Instance.serviceIdentity))
                {
                    try
                    {
                        dsResult = Helpers.RepositoryHelper.Reporting_GetSiteCollectionSummary(scID, currentTime);
                        SetAllDataSetDateTime(dsResult, DataSetDateTime.Unspecified);
                    }
                    catch (Exception ex)
                    {
                        dsResult = null;
                        logX.Error("Query Failed: " + ex);
                        throw;
                    }
                }
            }
            return dsResult;
        }

        /// <summary>
        /// Graph data for one site collection between two UTC times, processed like the other
        /// date-range reports.
        /// </summary>
        public DataSet Report_GetSiteCollectionSummaryGraph(int scID, DateTime utcStartTime, DateTime utcEndTime)
        {
            DataSet dsResult = null;


            using (Logger.CallEnder logFuncEnter = logX.DebugCall())
            {
                CheckServerStateAndUserAccess();
                using (Helpers.Impersonate imp = new Helpers.Impersonate(ServiceEngine.Instance.serviceIdentity))
                {
                    try
                    {
                        dsResult = Helpers.RepositoryHelper.Reporting_GetSiteCollectionSummaryGraph(scID, utcStartTime, utcEndTime);
                        SetAllDataSetDateTime(dsResult, DataSetDateTime.Unspecified);
                    }
                    catch (Exception ex)
                    {
                        dsResult = null;
                        logX.Error("Query Failed: " + ex);
                        throw;
                    }
                }
            }
            return dsResult;
        }


        /// <summary>
        /// Takes a farm ID and delegates to Reporting_GetWebAppDatabaseContent, so the result
        /// covers the web application databases of that farm.
        /// </summary>
        public DataSet Report_GetWebAppContentDatabaseByFarmID(int sPFarmID)
        {
            DataSet dsResult = null;


            using (Logger.CallEnder logFuncEnter = logX.DebugCall())
            {
                CheckServerStateAndUserAccess();
                using (Helpers.Impersonate imp = new Helpers.Impersonate(ServiceEngine.Instance.serviceIdentity))
                {
                    try
                    {
                        dsResult = Helpers.RepositoryHelper.Reporting_GetWebAppDatabaseContent(sPFarmID);
                        SetAllDataSetDateTime(dsResult, DataSetDateTime.Unspecified);
                    }
                    catch (Exception ex)
                    {
                        dsResult = null;
                        logX.Error("Query Failed: " + ex);
                        throw;
                    }
                }
            }
            return dsResult;
        }


        /// <summary>
        /// Returns the data files of the farm's databases; the result gets the same Unspecified
        /// DateTime handling as the other farm reports.
        /// </summary>
        public DataSet Report_GetFarmDatabaseDataFiles(int sPFarmID)
        {
            DataSet dsResult = null;

            using (Logger.CallEnder logFuncEnter = logX.DebugCall())
            {
                CheckServerStateAndUserAccess();
                using (Helpers.Impersonate imp = new Helpers.Impersonate(ServiceEngine.Instance.serviceIdentity))
                {
                    try
                    {
                        dsResult = Helpers.RepositoryHelper.Reporting_GetFarmDatabaseDataFiles(sPFarmID);
                        SetAllDataSetDateTime(dsResult, DataSetDateTime.Unspecified);
                    }
                    catch (Exception ex)
                    {
                        dsResult = null;
                        logX.Error("Query Failed: " + ex);
                        throw;
                    }
                }
            }
            return dsResult;
        }


        /// <summary>
        /// Takes a farm ID and delegates to Reporting_GetFarmStatistics, returning that query's
        /// result with DateTime modes set to Unspecified.
        /// </summary>
        public DataSet Report_GetWebAppStats(int sPFarmID)
        {
            DataSet dsResult = null;


            using (Logger.CallEnder logFuncEnter = logX.DebugCall())
            {
                CheckServerStateAndUserAccess();
                using (Helpers.Impersonate imp = new Helpers.Impersonate(ServiceEngine.Instance.serviceIdentity))
                {
                    try
                    {
                        dsResult = Helpers.RepositoryHelper.Reporting_GetFarmStatistics(sPFarmID);
                        SetAllDataSetDateTime(dsResult, DataSetDateTime.Unspecified);
                    }
                    catch (Exception ex)
                    {
                        dsResult = null;
                        logX.Error("Query Failed: " + ex);
                        throw;
                    }
                }
            }
            return dsResult;
        }


        // Page Performance
        public DataSet Report_GetPageHealthData(int spMonitoredPageID, int sPFarmID, DateTime utcStartTime, DateTime utcEndTime)
        {
            DataSet dsResult = null;

            using (Logger.CallEnder logFuncEnter = logX.DebugCall())
            {
                CheckServerStateAndUserAccess();
                using (Helpers.Impersonate imp = new Helpers.Impersonate(ServiceEngine.Instance.serviceIdentity))
                {
                    try
                    {
                        // All four arguments, including the monitored page ID, go to the
                        // repository unchanged.
                        dsResult = Helpers.RepositoryHelper.Reporting_GetPageHealthData(spMonitoredPageID, sPFarmID, utcStartTime, utcEndTime);
                        SetAllDataSetDateTime(dsResult, DataSetDateTime.Unspecified);
                    }
                    catch (Exception ex)
                    {
                        dsResult = null;
                        // Logs the combined exception text but rethrows the original exception, so
                        // the caller still sees its type and stack trace, unlike the summary
                        // methods that build a new Exception.
                        logX.Error("Query Failed: " + Statics.GetCombinedExceptionText(ex));
                        throw;
                    }
                }
            }
            return dsResult;
        }


        /// <summary>
        /// Lists the WMI objects on the named server; there is no CheckServerStateAndUserAccess
        /// call, so only the impersonation applies.
        /// </summary>
        public List<SPWMIObject> WMIGetObjectList(string serverName)
        {
            List<SPWMIObject> objectList;
            using (Logger.CallEnder logFuncEnter = logX.DebugCall())
            {
                // The WMI query runs under the service identity, so that account's rights on the
                // target server decide what can be read.
                using (Helpers.Impersonate imp = new Helpers.Impersonate(ServiceEngine.Instance.serviceIdentity))
                {
                    try
                    {
                        // objectList is assigned only here; the compiler accepts the return
                        // because every catch path throws.
                        objectList = SPWMIObject.GetWmiObjectsByMachine(serverName);
                    }
                    catch (Exception ex)
                    {
                        // The failure text is flattened once and reused for both the log entry and
                        // the replacement exception.
                        string exceptionText = Statics.GetCombinedExceptionText(ex);
                        logX.Error("WMI Object Query Failed: " + exceptionText);
                        throw new Exception(exceptionText);
                    }
                }
            }
            return objectList;
        }


        /// <summary>
        /// Lists the counters of one WMI object on a server; the object name is passed through as
        /// given.
        /// </summary>
        public List<SPWMICounter> WMIGetCounterList(string serverName, string objectName)
        {
            List<SPWMICounter> counterList;
            using (Logger.CallEnder logFuncEnter = logX.DebugCall())
            {
                using (Helpers.Impersonate imp = new Helpers.Impersonate(ServiceEngine.Instance.serviceIdentity))
                {
                    try
                    {
                        // Any failure, such as an unreachable server or unknown object, reaches
                        // the caller as a plain Exception carrying the combined text.
                        counterList = SPWMICounter.GetWmiCountersByMachineObject(serverName, objectName);
                    }
                    catch (Exception ex)
                    {
                        string exceptionText = Statics.GetCombinedExceptionText(ex);
                        logX.Error("WMI Counter Query Failed: " + exceptionText);
                        throw new Exception(exceptionText);
                    }
                }
            }
            return counterList;
        }


        /// <summary>
        /// Lists the instances of one WMI object on a server, using the same impersonated,
        /// unchecked path as the other two WMI lookups.
        /// </summary>
        public List<SPWMIObjectInstance> WMIGetInstanceList(string serverName, string objectName)
        {
            List<SPWMIObjectInstance> instanceList;
            using (Logger.CallEnder logFuncEnter = logX.DebugCall())
            {
                using (Helpers.Impersonate imp = new Helpers.Impersonate(ServiceEngine.Instance.serviceIdentity))
                {
                    try
                    {
                        // instanceList is assigned only on success; every catch path throws, so
                        // the return never sees an unassigned value.
                        instanceList = SPWMIObjectInstance.GetWmiObjectInstances(serverName, objectName);
                    }
                    catch (Exception ex)
                    {
                        string exceptionText = Statics.GetCombinedExceptionText(ex);
                        logX.Error("WMI Instance Query Failed: " + exceptionText);
                        throw new Exception(exceptionText);
                    }
                }
            }
            return instanceList;
        }

        /// <summary>
        /// Builds the metric reference text through a new GenerateMetricReference job; asHtml is
        /// passed straight to GenerateScript and selects the output format.
        /// </summary>
        public string GenerateMetricReference(bool asHtml)
        {
            string ret;
            using (Logger.CallEnder logFuncEnter = logX.DebugCall())
            {
                using (Helpers.Impersonate imp = new Helpers.Impersonate(ServiceEngine.Instance.serviceIdentity))
                {
                    try
                    {
                        // A fresh job object is created on every call, so no job state is shared
                        // between calls.
                        Jobs.GenerateMetricReference jGeneratreMetricReference = new Jobs.GenerateMetricReference();
                        ret = jGeneratreMetricReference.GenerateScript(asHtml);
                    }
                    catch (Exception ex)
                    {
                        // Logs a fixed method label together with the exception object, then
                        // rethrows the original exception unchanged.
                        logX.Error("Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl.GenerateMetricReference", ex);
                        throw;
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Applies the given DateTimeMode to every DateTime column in every table of the set; a
        /// null set throws NullReferenceException when Tables is read.
        /// </summary>
        public static void SetAllDataSetDateTime(DataSet ds, DataSetDateTime dataSetDateTime)
        {
            // Tables are visited in collection order; an empty Tables collection leaves the set
            // untouched.
            foreach (DataTable t in ds.Tables)
            {
                SetAllDataSetDateTime(t, dataSetDateTime);
            }
        }
        /// <summary>
        /// Per-table worker for the DataSet overload; only columns whose DataType is exactly
        /// DateTime are changed.
        /// </summary>
        protected static void SetAllDataSetDateTime(DataTable dt, DataSetDateTime dataSetDateTime)
        {
            foreach (DataColumn c in dt.Columns)
            {
                // Columns of any other type, including DateTimeOffset and string columns holding
                // dates, are skipped.
                if (c.DataType == typeof(DateTime))
                {
                    // When the table already holds rows, DataColumn accepts only a switch between
                    // UnspecifiedLocal and Unspecified; a Utc or Local column with rows makes this
                    // setter throw InvalidOperationException.
                    c.DateTimeMode = dataSetDateTime;
                }
            }
        }


        /// <summary>
        /// This method is used to populate the Largest and Fastest growing web apps
        /// </summary>
        /// <param name="SPFarmID"></param>
        public void Report_TopWebApplications(int SPFarmID, int recordCount, out DataSet LargestWebApps, out DataSet FastestGrowingWebApps)
        {
            // Fills both out parameters from two repository queries under one access check and one
            // impersonation scope; neither result has its DateTime modes changed.
            using (Logger.CallEnder logFuncEnter = logX.DebugCall())
            {
                // Runs once for both queries, before impersonation, so the same check result
                // covers both outputs.
                CheckServerStateAndUserAccess();
                using (Helpers.Impersonate imp = new Helpers.Impersonate(ServiceEngine.Instance.serviceIdentity))
                {
                    try
                    {
                        // Assigning the out parameters before the queries satisfies definite
                        // assignment; because the catch rethrows, the caller never sees these
                        // nulls after a failure.
                        LargestWebApps = null;
                        FastestGrowingWebApps = null;
                        // The same farm ID and recordCount limit both queries, so the two lists
                        // are sized alike.
                        LargestWebApps = Helpers.RepositoryHelper.Reporting_LargestWebApplications(SPFarmID, recordCount);
                        // Runs only after the largest-web-apps query succeeds; if this second
                        // query fails, the exception propagates and the first result is discarded.
                        FastestGrowingWebApps = Helpers.RepositoryHelper.Reporting_FastestGrowingWebApplications(SPFarmID, recordCount);

                    }
                    catch (Exception ex)
                    {
                        // Logs a fixed method label with the exception object, then rethrows the
                        // original exception so its type and stack trace reach the caller.
                        logX.Error("Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl.Report_TopWebApplications", ex);
                        throw;
                    }
                }
            }
        }
    }
}
