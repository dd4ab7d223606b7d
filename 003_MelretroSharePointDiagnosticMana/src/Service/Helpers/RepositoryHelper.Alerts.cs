/*
 * Reads alert records and related outlier rows from the database through stored procedures, with
 * one static method per query. Each method follows the same path. It opens a debug-logging scope
 * and builds an empty result list. It then hands GetSPDataObjectList a procedure name, an optional
 * callback that logs and fills the positional parameters, and a row callback that turns the
 * current reader row into an object and appends it to that list. The list lives only in the
 * closures of a single call, so no state carries over between calls. The single-alert lookups
 * reduce the list to its first element, or to null when it is empty.
 */
using Melretro.SharePoint.DiagnosticManager.CoreServices.Objects;
using System;
using System.Data.SqlClient;
using System.Collections.Generic;

namespace Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers
{
    public static partial class RepositoryHelper
    {
        /// <summary>
        /// Passes null as the parameter callback because this query sets no inputs. The result
        /// holds one SPAlert for each row handed to the row callback, and it is an empty list, not
        /// null, when there are none.
        /// </summary>
        public static List<SPAlert> GetSPAlerts()
        {
            // The using block closes the debug-call scope when the method returns. It also closes
            // it when GetSPDataObjectList throws, and since nothing here catches, the exception
            // still reaches the caller.
            using (logX.DebugCall())
            {
                List<SPAlert> ret = new List<SPAlert>();
                GetSPDataObjectList(GetSPAlerts_StoredProcedure, null, (dataReader) =>
                {
                    // ReadDataReader builds one SPAlert from the reader's current row, and Add
                    // keeps the alerts in the order the callback is invoked.
                    ret.Add(SPAlert.ReadDataReader(dataReader));
                });

                return ret;
            }
        }

        /// <summary>
        /// Collects every returned row just like the list queries, then keeps only the first. With
        /// 0 rows it returns null and with 1 row it returns that alert. If the procedure returned 3
        /// rows, the last 2 would be read and then dropped.
        /// </summary>
        public static SPAlert GetSPAlert_byID(int SPAlertID)
        {
            using (logX.DebugCall())
            {
                List<SPAlert> ret = new List<SPAlert>();
                GetSPDataObjectList("p_GetSPAlert_byID",
                                (parameters, log) =>
                                {
                                    logX.DebugFormat("SPAlertID = {0}", SPAlertID);
                                    // Parameter values are assigned by position starting at index
                                    // 1, and this callback never touches index 0. The index, not
                                    // the variable name, decides which procedure input receives
                                    // SPAlertID.
                                    parameters[1].Value = SPAlertID;
                                }, (dataReader) =>
                {
                    ret.Add(SPAlert.ReadDataReader(dataReader));
                });

                // Count is checked first, so an empty result gives null instead of throwing on
                // ret[0].
                return (ret.Count == 0) ? null : ret[0];
            }
        }
        /// <summary>
        /// Same shape as GetSPAlerts, but narrowed to one server ID, which is assigned at position
        /// 1.
        /// </summary>
        public static List<SPAlert> GetSPAlerts_byServer(int SPServerID)
        {
            using (logX.DebugCall())
            {
                List<SPAlert> ret = new List<SPAlert>();
                GetSPDataObjectList(GetSPAlerts_byServer_StoredProcedure,
                                (parameters, log) =>
                                {
                                    logX.DebugFormat("SPServerID = {0}", SPServerID);
                                    parameters[1].Value = SPServerID;
                                }, (dataReader) =>
                {
                    ret.Add(SPAlert.ReadDataReader(dataReader));
                });

                return ret;
            }
        }
        /// <summary>
        /// Filters by farm and names its procedure inline rather than through a constant. An empty
        /// list, not null, means no alerts matched.
        /// </summary>
        public static List<SPAlert> GetSPAlerts_byFarm(int SPFarmID)
        {
            using (logX.DebugCall())
            {
                List<SPAlert> ret = new List<SPAlert>();
                GetSPDataObjectList("p_GetSPAlerts_byFarm",
                                (parameters, log) =>
                                {
                                    logX.DebugFormat("SPFarmID = {0}", SPFarmID);
                                    parameters[1].Value = SPFarmID;
                                }, (dataReader) =>
                {
                    ret.Add(SPAlert.ReadDataReader(dataReader));
                });

                return ret;
            }
        }

        /// <summary>
        /// The two inputs go to positions 1 and 2 in argument order. Both are int, so swapping the
        /// two assignments would send the metric where the server ID belongs without any compile
        /// error.
        /// </summary>
        public static List<SPAlert> GetSPAlerts_byServerMetric(int SPServerID, int Metric)
        {
            using (logX.DebugCall())
            {
                List<SPAlert> ret = new List<SPAlert>();
                GetSPDataObjectList(GetSPAlerts_byServerMetric_StoredProcedure,
                                (parameters, log) =>
                                {
                                    logX.DebugFormat("SPServerID = {0}", SPServerID);
                                    logX.DebugFormat("Metric = {0}", Metric);
                                    parameters[1].Value = SPServerID;
                                    parameters[2].Value = Metric;
                                }, (dataReader) =>
                {
                    ret.Add(SPAlert.ReadDataReader(dataReader));
                });

                return ret;
            }
        }
        /// <summary>
        /// Returns DynamicCounter rows rather than alerts. Six inputs fill positions 1 to 6 in the
        /// same order as the method's arguments, with Threshold passed as a float and
        /// ThresholdIsUpperLimit as a bool, both unchanged.
        /// </summary>
        public static List<DynamicCounter> GetSPAlerts_WaitingPeriod_Outliers_SPOSWMIStats(
                    int SPServerID,
                    int Metric,
                    string Instance,
                    int DelayMinutes,
                    float Threshold,
                    bool ThresholdIsUpperLimit)
        {
            using (logX.DebugCall())
            {
                // The row callback below captures this list and fills it while GetSPDataObjectList
                // runs, so the list is complete only after that call returns.
                List<DynamicCounter> ret = new List<DynamicCounter>();
                GetSPDataObjectList("p_GetSPAlerts_WaitingPeriod_Outliers_SPOSWMIStats",
                                (parameters, log) =>
                                {
                                    logX.DebugFormat("SPServerID = {0}", SPServerID);
                                    logX.DebugFormat("Metric = {0}", Metric);
                                    // Instance is a string that is logged and then assigned as-is.
                                    // A null argument becomes a plain null Value, not
                                    // DBNull.Value.
                                    logX.DebugFormat("Instance = {0}", Instance);
                                    logX.DebugFormat("DelayMinutes = {0}", DelayMinutes);
                                    logX.DebugFormat("Threshold = {0}", Threshold);
                                    logX.DebugFormat("ThresholdIsUpperLimit = {0}", ThresholdIsUpperLimit);
                                    parameters[1].Value = SPServerID;
                                    parameters[2].Value = Metric;
                                    parameters[3].Value = Instance;
                                    parameters[4].Value = DelayMinutes;
                                    parameters[5].Value = Threshold;
                                    parameters[6].Value = ThresholdIsUpperLimit;
                                }, (dataReader) =>
                                {
                                    // Unlike the other queries, each row is read through an
                                    // instance method, ReadDataReader2, on a newly created object.
                                    // Every row therefore gets its own DynamicCounter before being
                                    // appended.
                                    DynamicCounter SPOSWMIStat = new DynamicCounter();
                                    SPOSWMIStat.ReadDataReader2(dataReader);
                                    ret.Add(SPOSWMIStat);
                                });

                return ret;
            }
        }
        /// <summary>
        /// Like the WMI stats query but with no threshold inputs: four values fill positions 1 to 4
        /// in argument order.
        /// </summary>
        public static List<SPOSWMIService> GetSPAlerts_WaitingPeriod_Outliers_SPOSWMIService(
                    int SPServerID,
                    int Metric,
                    string Instance,
                    int DelayMinutes)
        {
            using (logX.DebugCall())
            {
                List<SPOSWMIService> ret = new List<SPOSWMIService>();
                GetSPDataObjectList("p_GetSPAlerts_WaitingPeriod_Outliers_SPOSWMIService",
                                (parameters, log) =>
                                {
                                    logX.DebugFormat("SPServerID = {0}", SPServerID);
                                    logX.DebugFormat("Metric = {0}", Metric);
                                    logX.DebugFormat("Instance = {0}", Instance);
                                    logX.DebugFormat("DelayMinutes = {0}", DelayMinutes);
                                    parameters[1].Value = SPServerID;
                                    parameters[2].Value = Metric;
                                    parameters[3].Value = Instance;
                                    parameters[4].Value = DelayMinutes;
                                }, (dataReader) =>
                                {
                                    ret.Add(SPOSWMIService.ReadDataReader(dataReader));
                                });

                return ret;
            }
        }
        /// <summary>
        /// The argument order differs from GetSPAlerts_WaitingPeriod_Outliers_SPOSWMIStats because
        /// Metric comes last here. The positions follow this method's own order, so position 2
        /// carries DelayMinutes rather than Metric.
        /// </summary>
        public static List<SPOSStatistics> GetSPAlerts_WaitingPeriod_Outliers_SPOSStatistics(
                    int SPServerID,
                    int DelayMinutes,
                    float Threshold,
                    int Metric)
        {
            using (logX.DebugCall())
            {
                List<SPOSStatistics> ret = new List<SPOSStatistics>();
                GetSPDataObjectList("p_GetSPAlerts_WaitingPeriod_Outliers_SPOSStatistics",
                                (parameters, log) =>
                                {
                                    logX.DebugFormat("SPServerID = {0}", SPServerID);
                                    logX.DebugFormat("DelayMinutes = {0}", DelayMinutes);
                                    logX.DebugFormat("Threshold = {0}", Threshold);
                                    logX.DebugFormat("Metric = {0}", Metric);
                                    parameters[1].Value = SPServerID;
                                    parameters[2].Value = DelayMinutes;
                                    parameters[3].Value = Threshold;
                                    parameters[4].Value = Metric;
                                }, (dataReader) =>
                                {
                                    ret.Add(SPOSStatistics.ReadDataReader(dataReader));
                                });

                return ret;
            }
        }
        /// <summary>
        /// Two strings name the SQL instance and the database at positions 2 and 3, and Metric
        /// moves to position 6. Each position matches the argument's place in this method's
        /// signature.
        /// </summary>
        public static List<SPSQLInstanceDB> GetSPAlerts_WaitingPeriod_Outliers_SPSQLInstanceDB(
                    int SPServerID,
                    string SqlInstance,
                    string DBName,
                    int DelayMinutes,
                    float Threshold,
                    int Metric)
        {
            using (logX.DebugCall())
            {
                List<SPSQLInstanceDB> ret = new List<SPSQLInstanceDB>();
                GetSPDataObjectList("p_GetSPAlerts_WaitingPeriod_Outliers_SPSQLInstanceDB",
                                (parameters, log) =>
                                {
                                    logX.DebugFormat("SPServerID = {0}", SPServerID);
                                    logX.DebugFormat("SqlInstance = {0}", SqlInstance);
                                    logX.DebugFormat("DBName = {0}", DBName);
                                    logX.DebugFormat("DelayMinutes = {0}", DelayMinutes);
                                    logX.DebugFormat("Threshold = {0}", Threshold);
                                    logX.DebugFormat("Metric = {0}", Metric);
                                    parameters[1].Value = SPServerID;
                                    parameters[2].Value = SqlInstance;
                                    parameters[3].Value = DBName;
                                    parameters[4].Value = DelayMinutes;
                                    parameters[5].Value = Threshold;
                                    parameters[6].Value = Metric;
                                }, (dataReader) =>
                                {
                                    ret.Add(SPSQLInstanceDB.ReadDataReader(dataReader));
                                });

                return ret;
            }
        }
        /// <summary>
        /// Puts the monitored page ID at position 2, which shifts DelayMinutes, Threshold and
        /// Metric to positions 3, 4 and 5.
        /// </summary>
        public static List<SPPageStatistic> GetSPAlerts_WaitingPeriod_Outliers_SPPageStatistics(
                    int SPServerID,
                    int SPMonitoredPageID,
                    int DelayMinutes,
                    float Threshold,
                    int Metric)
        {
            using (logX.DebugCall())
            {
                List<SPPageStatistic> ret = new List<SPPageStatistic>();
                GetSPDataObjectList("p_GetSPAlerts_WaitingPeriod_Outliers_SPPageStatistics",
                                (parameters, log) =>
                                {
                                    logX.DebugFormat("SPServerID = {0}", SPServerID);
                                    logX.DebugFormat("SPMonitoredPageID = {0}", SPMonitoredPageID);
                                    logX.DebugFormat("DelayMinutes = {0}", DelayMinutes);
                                    logX.DebugFormat("Threshold = {0}", Threshold);
                                    logX.DebugFormat("Metric = {0}", Metric);
                                    parameters[1].Value = SPServerID;
                                    parameters[2].Value = SPMonitoredPageID;
                                    parameters[3].Value = DelayMinutes;
                                    parameters[4].Value = Threshold;
                                    parameters[5].Value = Metric;
                                }, (dataReader) =>
                                {
                                    ret.Add(SPPageStatistic.ReadDataReader(dataReader));
                                });

                return ret;
            }
        }
        /// <summary>
        /// Assigns its parameters exactly like the page statistics query; only the procedure name
        /// and the row type SPPageDetailStats differ. A change to the input layout of one query
        /// therefore has a matching spot here to check.
        /// </summary>
        public static List<SPPageDetailStats> GetSPAlerts_WaitingPeriod_Outliers_SPPageDetailStats(
                    int SPServerID,
                    int SPMonitoredPageID,
                    int DelayMinutes,
                    float Threshold,
                    int Metric)
        {
            using (logX.DebugCall())
            {
                List<SPPageDetailStats> ret = new List<SPPageDetailStats>();
                GetSPDataObjectList("p_GetSPAlerts_WaitingPeriod_Outliers_SPPageDetailStats",
                                (parameters, log) =>
                                {
                                    logX.DebugFormat("SPServerID = {0}", SPServerID);
                                    logX.DebugFormat("SPMonitoredPageID = {0}", SPMonitoredPageID);
                                    logX.DebugFormat("DelayMinutes = {0}", DelayMinutes);
                                    logX.DebugFormat("Threshold = {0}", Threshold);
                                    logX.DebugFormat("Metric = {0}", Metric);
                                    parameters[1].Value = SPServerID;
                                    parameters[2].Value = SPMonitoredPageID;
                                    parameters[3].Value = DelayMinutes;
                                    parameters[4].Value = Threshold;
                                    parameters[5].Value = Metric;
                                }, (dataReader) =>
                                {
                                    ret.Add(SPPageDetailStats.ReadDataReader(dataReader));
                                });

                return ret;
            }
        }

        /// <summary>
        /// Uses the same first-row-or-null reduction as GetSPAlert_byID. If several current alerts
        /// exist for one server and metric, only the first row the callback receives is returned.
        /// </summary>
        public static SPAlert GetCurrentSPAlert_byServerMetric(int SPServerID, int Metric)
        {
            using (logX.DebugCall())
            {
                List<SPAlert> ret = new List<SPAlert>();
                GetSPDataObjectList(GetCurrentSPAlert_byServerMetric_StoredProcedure,
                                (parameters, log) =>
                                {
                                    logX.DebugFormat("SPServerID = {0}", SPServerID);
                                    logX.DebugFormat("Metric = {0}", Metric);

                                    parameters[1].Value = SPServerID;

                                    parameters[2].Value = Metric;
                                }, (dataReader) =>
                                {
                                    ret.Add(SPAlert.ReadDataReader(dataReader));
                                });

                return (ret.Count == 0) ? null : ret[0];
            }
        }
        /// <summary>
        /// Unfiltered counterpart of the farm and server variants below, so it passes null for the
        /// parameter callback.
        /// </summary>
        public static List<SPAlert> GetCurrentSPAlerts()
        {
            using (logX.DebugCall())
            {
                List<SPAlert> ret = new List<SPAlert>();
                GetSPDataObjectList("p_GetCurrentSPAlerts", null, (dataReader) =>
                {
                    ret.Add(SPAlert.ReadDataReader(dataReader));
                });

                return ret;
            }
        }
        /// <summary>
        /// Filters current alerts by the farm ID at position 1 and, like GetSPAlerts_byFarm, names
        /// its procedure inline.
        /// </summary>
        public static List<SPAlert> GetCurrentSPAlerts_byFarm(int SPFarmID)
        {
            using (logX.DebugCall())
            {
                List<SPAlert> ret = new List<SPAlert>();
                GetSPDataObjectList("p_GetCurrentSPAlerts_byFarm",
                                (parameters, log) =>
                                {
                                    logX.DebugFormat("SPFarmID = {0}", SPFarmID);
                                    parameters[1].Value = SPFarmID;
                                }, (dataReader) =>
                {
                    ret.Add(SPAlert.ReadDataReader(dataReader));
                });

                return ret;
            }
        }
        /// <summary>
        /// Looks up its procedure name through a constant, like GetSPAlerts_byServer, while the
        /// farm variant names its procedure inline.
        /// </summary>
        public static List<SPAlert> GetCurrentSPAlerts_byServer(int SPServerID)
        {
            using (logX.DebugCall())
            {
                List<SPAlert> ret = new List<SPAlert>();
                GetSPDataObjectList(GetCurrentSPAlerts_byServer_StoredProcedure,
                                (parameters, log) =>
                                {
                                    logX.DebugFormat("SPServerID = {0}", SPServerID);
                                    parameters[1].Value = SPServerID;
                                }, (dataReader) =>
                {
                    ret.Add(SPAlert.ReadDataReader(dataReader));
                });

                return ret;
            }
        }
        /// <summary>
        /// AsOfUTC is logged and assigned at position 2 with no conversion, so the procedure
        /// receives the DateTime value and Kind exactly as the caller supplied them.
        /// </summary>
        public static List<SPAlert> GetCurrentAsOfSPAlerts_byServer(int SPServerID, DateTime AsOfUTC)
        {
            using (logX.DebugCall())
            {
                List<SPAlert> ret = new List<SPAlert>();
                GetSPDataObjectList("p_GetCurrentAsOfSPAlerts_byServer",
                                (parameters, log) =>
                                {
                                    logX.DebugFormat("SPServerID = {0}", SPServerID);
                                    logX.DebugFormat("AsOfUTC = {0}", AsOfUTC);
                                    parameters[1].Value = SPServerID;
                                    parameters[2].Value = AsOfUTC;
                                }, (dataReader) =>
                                {
                                    ret.Add(SPAlert.ReadDataReader(dataReader));
                                });

                // Returns an empty list, not null, when the procedure yields no rows for that
                // server and moment.
                return ret;
            }
        }
    }
}
