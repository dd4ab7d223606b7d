/*
 * Reads diagnostic data from the repository database through stored procedures. It covers alert
 * lists, overview and license counts, a monitored page looked up by site and URL, the SQL Server
 * version string and stored performance-counter statistics. Almost every method follows one
 * pattern: create a result holder, build a parameter delegate that logs its inputs and writes them
 * into the SqlParameter array by position, build a row delegate that turns a data reader row into
 * an object, and pass the procedure name and both delegates to GetSPDataObjectList. List methods
 * append one object per row-delegate call. Single-object methods either keep the first collected
 * row or let each later row overwrite the result. GetRepositoryHostVersion is the exception: it
 * opens its own connection and falls back to a default string on failure.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.Management;

using BBS.TracerX;
using Melretro.SharePoint.DiagnosticManager.CoreServices.SQL;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Objects;

namespace Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers
{
    public static partial class RepositoryHelper
    {
        /// <summary>
        /// Returns the alerts matching the filter. The filter fills the procedure parameters
        /// itself, so SPAlertFilter owns the parameter positions for this call. The returned list
        /// is empty, not null, when no row is read.
        /// </summary>
        public static List<SPAlert> GetCurrentSPAlerts_byFilter(SPAlertFilter filter)
        {
            using (logX.DebugCall())
            {
                List<SPAlert> ret = new List<SPAlert>();

                string sp = "p_GetCurrentSPAlerts_byFilter";

                // The delegate captures filter and dereferences it only when GetSPDataObjectList
                // invokes it, so a null filter fails at that point, not on entry.
                InputParamsMapper paramsBlock = new InputParamsMapper(delegate(SqlParameter[] parameters, Logger log)
                {
                    filter.LogLoadInsertParms(parameters, log);
                });

                ReadDataReader readBlock = new ReadDataReader(delegate(SqlDataReader dataReader)
                {
                    // Each row-delegate call adds one alert, so the list order follows the order
                    // in which rows are handed to the delegate.
                    SPAlert si = SPAlert.ReadDataReader(dataReader);
                    ret.Add(si);
                });

                GetSPDataObjectList(sp, paramsBlock, readBlock);

                return ret;
            }
        }

        /// <summary>
        /// Returns the overall statistics, or null when the procedure yields no row. The parameter
        /// block is passed as null because this procedure takes no inputs.
        /// </summary>
        public static SPOverallStatistics GetSPOverviewCounts()
        {
            using(logX.DebugCall())
            {
                SPOverallStatistics ret = null;

                GetSPDataObjectList("p_GetOverviewCounts", null, delegate(SqlDataReader dataReader)
                {
                    // Each call overwrites ret, so if several rows are read, the last one is
                    // returned. GetSPLicenseCounts behaves the opposite way and keeps the first.
                    ret = SPOverallStatistics.ReadDataReader(dataReader);
                });

                return ret;
            }
        }

        /// <summary>
        /// Looks up one monitored page for a site and page URL. All matching rows are collected,
        /// but only the first is returned. For example, two rows give the first, and zero rows give
        /// null.
        /// </summary>
        public static SPMonitoredPage GetSPMonitoredPage_bySiteURL(int SPSiteID, string PageURL)
        {
            using (logX.DebugCall())
            {
                List<SPMonitoredPage> ret = new List<SPMonitoredPage>();

                string sp = "p_GetSPMonitoredPage_bySiteURL";

                InputParamsMapper paramsBlock = new InputParamsMapper(delegate(SqlParameter[] parameters, Logger log)
                {
                    logX.DebugFormat("SPSiteID = {0}",SPSiteID);
                    logX.DebugFormat("PageURL = {0}",PageURL);

                    // Parameters are set by index, so index 1 must correspond to the site ID and
                    // index 2 to the page URL in the procedure's parameter list. Index 0 is not
                    // touched by this delegate.
                    parameters[1].Value = SPSiteID;
                    parameters[2].Value = PageURL;
                });

                ReadDataReader readBlock = new ReadDataReader(delegate(SqlDataReader dataReader)
                {
                    SPMonitoredPage si = SPMonitoredPage.ReadDataReader(dataReader);
                    ret.Add(si);
                });

                GetSPDataObjectList(sp, paramsBlock, readBlock);

                if (ret.Count > 0)
                    return ret[0];
                else
                    return null;
            }
        }

        /// <summary>
        /// Returns all license keys as a list, which is empty when the procedure yields no rows.
        /// </summary>
        public static List<SPLicenseKey> GetSPLicenseKeys()
        {
            using (logX.DebugCall())
            {
                List<SPLicenseKey> ret = new List<SPLicenseKey>();

                string sp = "p_GetSPLicenseKeys";

                // The empty delegate sets no values, because this procedure needs no inputs. It is
                // passed as a real delegate here, where some other calls in this file pass null.
                InputParamsMapper paramsBlock = new InputParamsMapper(delegate(SqlParameter[] parameters, Logger log)
                {
                });

                ReadDataReader readBlock = new ReadDataReader(delegate(SqlDataReader dataReader)
                {
                    SPLicenseKey si = SPLicenseKey.ReadDataReader(dataReader);
                    ret.Add(si);
                });

                GetSPDataObjectList(sp, paramsBlock, readBlock);

                return ret;
            }
        }

        /// <summary>
        /// Collects every row but returns only the first, or null when there is none. This differs
        /// from GetSPOverviewCounts, where the last row wins.
        /// </summary>
        public static SPLicenseCounts GetSPLicenseCounts()
        {
            using(logX.DebugCall())
            {
                List<SPLicenseCounts> ret = new List<SPLicenseCounts>();

                GetSPDataObjectList("p_GetSPLicenseCounts", null, delegate(SqlDataReader dataReader)
                {
                    SPLicenseCounts si = SPLicenseCounts.ReadDataReader(dataReader);
                    ret.Add(si);
                });

                if (ret.Count > 0)
                    return ret[0];
                else
                    return null;
            }
        }

        /// <summary>
        /// ret starts as "N/A" before the try block. A failure while building the connection
        /// string, opening the connection or reading the version therefore returns that default
        /// instead of throwing.
        /// </summary>
        public static string GetRepositoryHostVersion()
        {
            string ret = "N/A";

            using (logX.DebugCall())
            {
                try
                {
                    string connStr = SQLHelpers.CreateRepositoryConnectionString(CoreGlobals.RepositoryHost, "");

                    // The using block closes and disposes the connection even when the version
                    // query throws, before the catch block runs.
                    using (SqlConnection dataConn = new SqlConnection(connStr))
                    {
                        dataConn.Open();
                        ret = SQLHelpers.GetSqlVersionString(dataConn);
                    }
                }
                catch (Exception e)
                {
                    // Only the exception message is logged, as a warning. The exception is
                    // swallowed, so callers cannot tell a failure from a server that reports its
                    // version.
                    logX.Warn("Error retrieving SQL Server version information. " + e.Message);
                }
            }
            return ret;
        }

        #region Dynamic Counters

        /// <summary>
        /// Returns stored counter rows from a procedure that takes no inputs. Each row is mapped by
        /// creating a DynamicCounter and filling it through its instance method ReadDataReader2,
        /// unlike the static factory readers used by the other types.
        /// </summary>
        public static List<DynamicCounter> GetSPOSWMIStats()
        {
            using(logX.DebugCall())
            {
                List<DynamicCounter> ret = new List<DynamicCounter>();

                GetSPDataObjectList("p_GetSPOSWMIStats", delegate(SqlParameter[] parameters, Logger log)
                {
                }, delegate(SqlDataReader dataReader)
                {
                    DynamicCounter si = new DynamicCounter();
                    si.ReadDataReader2(dataReader);
                    ret.Add(si);
                });

                return ret;
            }
        }

        /// <summary>
        /// Returns per-server metric statistics as a list, one SPMetricStats per row, using the
        /// static ReadDataReader mapping. Index 1 carries the server ID.
        /// </summary>
        public static List<SPMetricStats> GetSPOSWMIStats_AvgMinMaxStdev_bySPServerID(int SPServerID)
        {
            using(logX.DebugCall())
            {
                List<SPMetricStats> ret = new List<SPMetricStats>();

                string sp = "p_GetSPOSWMIStats_AvgMinMaxStdev_bySPServerID";

                InputParamsMapper paramsBlock = new InputParamsMapper(delegate(SqlParameter[] parameters, Logger log)
                {
                    logX.DebugFormat("SPServerID = {0}",SPServerID);

                    parameters[1].Value = SPServerID;
                });

                ReadDataReader readBlock = new ReadDataReader(delegate(SqlDataReader dataReader)
                {
                    SPMetricStats si = SPMetricStats.ReadDataReader(dataReader);
                    ret.Add(si);
                });

                GetSPDataObjectList(sp, paramsBlock, readBlock);

                return ret;
            }
        }

        /// <summary>
        /// Returns the statistics for one server and metric at a given UTC time, or null when no
        /// row is read. Parameters go in as server ID at index 1, metric at 2 and time at 3.
        /// </summary>
        public static SPMetricStats GetSPOSWMIStats_AvgMinMaxStdev_bySPServerID_Metric(int SPServerID, int Metric, DateTime UTCOccurrenceDateTime)
        {
            using(logX.DebugCall())
            {
                SPMetricStats ret = null;

                string sp = "p_GetSPOSWMIStats_AvgMinMaxStdev_bySPServerID_Metric";

                InputParamsMapper paramsBlock = new InputParamsMapper(delegate(SqlParameter[] parameters, Logger log)
                {
                    logX.DebugFormat("SPServerID = {0}",SPServerID);
                    logX.DebugFormat("Metric = {0}",Metric);
                    logX.DebugFormat("UTCOccurrenceDateTime = {0}",UTCOccurrenceDateTime);

                    parameters[1].Value = SPServerID;
                    parameters[2].Value = Metric;
                    parameters[3].Value = UTCOccurrenceDateTime;
                });

                ReadDataReader readBlock = new ReadDataReader(delegate(SqlDataReader dataReader)
                {
                    // This uses ReadDataReader2, not ReadDataReader, so the row layout read here
                    // is the one that method expects. Each row overwrites ret, which means the
                    // last row wins.
                    ret = SPMetricStats.ReadDataReader2(dataReader);
                });

                GetSPDataObjectList(sp, paramsBlock, readBlock);

                return ret;
            }
        }
        /// <summary>
        /// Does the same as the metric-level lookup, narrowed by an instance string. Inserting
        /// Instance at index 3 pushes the time to index 4, so the positions must follow the
        /// procedure's parameter order.
        /// </summary>
        public static SPMetricStats GetSPOSWMIStats_AvgMinMaxStdev_bySPServerID_Metric_Instance(int SPServerID, int Metric, string Instance, DateTime UTCOccurrenceDateTime)
        {
            using(logX.DebugCall())
            {
                SPMetricStats ret = null;

                string sp = "p_GetSPOSWMIStats_AvgMinMaxStdev_bySPServerID_Metric_Instance";

                InputParamsMapper paramsBlock = new InputParamsMapper(delegate(SqlParameter[] parameters, Logger log)
                {
                    logX.DebugFormat("SPServerID = {0}",SPServerID);
                    logX.DebugFormat("Metric = {0}",Metric);
                    logX.DebugFormat("Instance = {0}",Instance);
                    logX.DebugFormat("UTCOccurrenceDateTime = {0}",UTCOccurrenceDateTime);

                    parameters[1].Value = SPServerID;
                    parameters[2].Value = Metric;
                    parameters[3].Value = Instance;
                    parameters[4].Value = UTCOccurrenceDateTime;
                });

                ReadDataReader readBlock = new ReadDataReader(delegate(SqlDataReader dataReader)
                {
                    ret = SPMetricStats.ReadDataReader2(dataReader);
                });

                GetSPDataObjectList(sp, paramsBlock, readBlock);

                return ret;
            }
        }
        /// <summary>
        /// Returns a list of per-server statistics as of a date, with the server ID at index 1 and
        /// the date at index 2. Rows are mapped with the static ReadDataReader, as in the undated
        /// per-server list.
        /// </summary>
        public static List<SPMetricStats> GetSPOSWMIStats_AvgMinMaxStdev_bySPServerID_AsOfDate(int SPServerID, DateTime AsOfDate)
        {
            using(logX.DebugCall())
            {
                List<SPMetricStats> ret = new List<SPMetricStats>();

                string sp = "p_GetSPOSWMIStats_AvgMinMaxStdev_bySPServerID_AsOfDate";

                InputParamsMapper paramsBlock = new InputParamsMapper(delegate(SqlParameter[] parameters, Logger log)
                {
                    logX.DebugFormat("SPServerID = {0}",SPServerID);
                    logX.DebugFormat("AsOfDate = {0}",AsOfDate);

                    parameters[1].Value = SPServerID;
                    parameters[2].Value = AsOfDate;
                });

                ReadDataReader readBlock = new ReadDataReader(delegate(SqlDataReader dataReader)
                {
                    SPMetricStats si = SPMetricStats.ReadDataReader(dataReader);
                    ret.Add(si);
                });

                GetSPDataObjectList(sp, paramsBlock, readBlock);

                return ret;
            }
        }

        /// <summary>
        /// Returns metric statistics for a monitored page instead of a server. The page ID goes in
        /// index 1, the metric in 2 and the time in 3. The result is null when no row is read, and
        /// the last row wins otherwise.
        /// </summary>
        public static SPMetricStats GetSPPageStatistics_AvgMinMaxStdev_byPageID_Metric(int SPMonitoredPageID, int Metric, DateTime UTCOccurrenceDateTime)
        {
            using (logX.DebugCall())
            {
                SPMetricStats ret = null;

                string sp = "p_GetSPPageStatistics_AvgMinMaxStdev_byPageID_Metric";

                InputParamsMapper paramsBlock = new InputParamsMapper(delegate(SqlParameter[] parameters, Logger log)
                {
                    logX.DebugFormat("SPMonitoredPageID = {0}", SPMonitoredPageID);
                    logX.DebugFormat("Metric = {0}", Metric);
                    logX.DebugFormat("MUTCOccurrenceDateTimeetric = {0}", UTCOccurrenceDateTime);

                    parameters[1].Value = SPMonitoredPageID;
                    parameters[2].Value = Metric;
                    parameters[3].Value = UTCOccurrenceDateTime;
                });

                ReadDataReader readBlock = new ReadDataReader(delegate(SqlDataReader dataReader)
                {
                    ret = SPMetricStats.ReadDataReader2(dataReader);
                });

                GetSPDataObjectList(sp, paramsBlock, readBlock);

                return ret;
            }
        }
        /// <summary>
        /// Returns the most recent counter rows for one server, using the same ReadDataReader2 row
        /// mapping as GetSPOSWMIStats.
        /// </summary>
        public static List<DynamicCounter> GetSPOSWMIStats_bySPServerID_MostRecent(int SPServerID)
        {
            using(logX.DebugCall())
            {
                List<DynamicCounter> ret = new List<DynamicCounter>();

                string sp = "p_GetSPOSWMIStats_bySPServerID_MostRecent";

                InputParamsMapper paramsBlock = new InputParamsMapper(delegate(SqlParameter[] parameters, Logger log)
                {
                    logX.DebugFormat("SPServerID = {0}",SPServerID);

                    parameters[1].Value = SPServerID;
                });

                ReadDataReader readBlock = new ReadDataReader(delegate(SqlDataReader dataReader)
                {
                    DynamicCounter si = new DynamicCounter();
                    si.ReadDataReader2(dataReader);
                    ret.Add(si);
                });

                GetSPDataObjectList(sp, paramsBlock, readBlock);

                return ret;
            }
        }
        /// <summary>
        /// This is the wide variant of the most-recent query. Rows are mapped with ReadDataReader3,
        /// so that mapping must match the columns this procedure returns, unlike the narrow
        /// procedures that are read with ReadDataReader2.
        /// </summary>
        public static List<DynamicCounter> GetSPOSWMIStats_wide_bySPServerID_MostRecent(int SPServerID)
        {
            using (logX.DebugCall())
            {
                List<DynamicCounter> ret = new List<DynamicCounter>();

                string sp = "p_GetSPOSWMIStats_wide_bySPServerID_MostRecent";

                InputParamsMapper paramsBlock = new InputParamsMapper(delegate(SqlParameter[] parameters, Logger log)
                {
                    logX.DebugFormat("SPServerID = {0}", SPServerID);

                    parameters[1].Value = SPServerID;
                });

                ReadDataReader readBlock = new ReadDataReader(delegate(SqlDataReader dataReader)
                {
                    DynamicCounter si = new DynamicCounter();
                    // Using ReadDataReader2 here instead would read the columns with the narrow
                    // mapping.
                    si.ReadDataReader3(dataReader);
                    ret.Add(si);
                });

                GetSPDataObjectList(sp, paramsBlock, readBlock);

                return ret;
            }
        }
        /// <summary>
        /// This is the wide most-recent query bounded by a UTC time. The server ID goes in index 1
        /// and the time in index 2, and rows are mapped with ReadDataReader3.
        /// </summary>
        public static List<DynamicCounter> GetSPOSWMIStats_wide_bySPServerID_MostRecentAsOf(int SPServerID, DateTime AsOfUTC)
        {
            using (logX.DebugCall())
            {
                List<DynamicCounter> ret = new List<DynamicCounter>();

                string sp = "p_GetSPOSWMIStats_wide_bySPServerID_MostRecentAsOf";

                InputParamsMapper paramsBlock = new InputParamsMapper(delegate(SqlParameter[] parameters, Logger log)
                {
                    logX.DebugFormat("SPServerID = {0}", SPServerID);
                    logX.DebugFormat("AsOfUTC = {0}", AsOfUTC);

                    parameters[1].Value = SPServerID;
                    parameters[2].Value = AsOfUTC;
                });

                ReadDataReader readBlock = new ReadDataReader(delegate(SqlDataReader dataReader)
                {
                    DynamicCounter si = new DynamicCounter();
                    si.ReadDataReader3(dataReader);
                    ret.Add(si);
                });

                GetSPDataObjectList(sp, paramsBlock, readBlock);

                return ret;
            }
        }
        /// <summary>
        /// Returns the most recent counter rows for one server and one metric, with the server at
        /// index 1 and the metric at index 2. The list is empty when nothing matches.
        /// </summary>
        public static List<DynamicCounter> GetSPOSWMIStats_bySPServerID_Metric_MostRecent(int SPServerID, int Metric)
        {
            using(logX.DebugCall())
            {
                List<DynamicCounter> ret = new List<DynamicCounter>();

                string sp = "p_GetSPOSWMIStats_bySPServerID_Metric_MostRecent";

                InputParamsMapper paramsBlock = new InputParamsMapper(delegate(SqlParameter[] parameters, Logger log)
                {
                    logX.DebugFormat("SPServerID = {0}",SPServerID);
                    logX.DebugFormat("Metric = {0}",Metric);

                    parameters[1].Value = SPServerID;
                    parameters[2].Value = Metric;
                });

                ReadDataReader readBlock = new ReadDataReader(delegate(SqlDataReader dataReader)
                {
                    DynamicCounter si = new DynamicCounter();
                    si.ReadDataReader2(dataReader);
                    ret.Add(si);
                });

                GetSPDataObjectList(sp, paramsBlock, readBlock);

                return ret;
            }
        }
        /// <summary>
        /// Narrows the per-metric most-recent query to one instance string, passed at index 3. Rows
        /// use the narrow ReadDataReader2 mapping.
        /// </summary>
        public static List<DynamicCounter> GetSPOSWMIStats_bySPServerID_Metric_Instance_MostRecent(int SPServerID, int Metric, string Instance)
        {
            using(logX.DebugCall())
            {
                List<DynamicCounter> ret = new List<DynamicCounter>();

                string sp = "p_GetSPOSWMIStats_bySPServerID_Metric_Instance_MostRecent";

                InputParamsMapper paramsBlock = new InputParamsMapper(delegate(SqlParameter[] parameters, Logger log)
                {
                    logX.DebugFormat("SPServerID = {0}",SPServerID);
                    logX.DebugFormat("Metric = {0}",Metric);
                    logX.DebugFormat("Instance = {0}",Instance);

                    parameters[1].Value = SPServerID;
                    parameters[2].Value = Metric;
                    parameters[3].Value = Instance;
                });

                ReadDataReader readBlock = new ReadDataReader(delegate(SqlDataReader dataReader)
                {
                    DynamicCounter si = new DynamicCounter();
                    si.ReadDataReader2(dataReader);
                    ret.Add(si);
                });

                GetSPDataObjectList(sp, paramsBlock, readBlock);

                return ret;
            }
        }
        /// <summary>
        /// Returns counter rows for a server, metric and instance as of a UTC time. The four inputs
        /// fill indexes 1 through 4 in that order, and each row becomes one DynamicCounter in the
        /// list.
        /// </summary>
        public static List<DynamicCounter> GetSPOSWMIStats_bySPServerID_Metric_Instance_AsOfUTC(int SPServerID, int Metric, string Instance, DateTime AsOfUTC)
        {
            using(logX.DebugCall())
            {
                List<DynamicCounter> ret = new List<DynamicCounter>();

                string sp = "p_GetSPOSWMIStats_bySPServerID_Metric_Instance_AsOfUTC";

                InputParamsMapper paramsBlock = new InputParamsMapper(delegate(SqlParameter[] parameters, Logger log)
                {
                    logX.DebugFormat("SPServerID = {0}",SPServerID);
                    logX.DebugFormat("Metric = {0}",Metric);
                    logX.DebugFormat("Instance = {0}",Instance);
                    logX.DebugFormat("AsOfUTC = {0}",AsOfUTC);

                    parameters[1].Value = SPServerID;
                    parameters[2].Value = Metric;
                    parameters[3].Value = Instance;
                    parameters[4].Value = AsOfUTC;
                });

                ReadDataReader readBlock = new ReadDataReader(delegate(SqlDataReader dataReader)
                {
                    DynamicCounter si = new DynamicCounter();
                    si.ReadDataReader2(dataReader);
                    ret.Add(si);
                });

                GetSPDataObjectList(sp, paramsBlock, readBlock);

                return ret;
            }
        }

        #endregion
    }
}
