/*
 * Fetches WMI statistic rows, WMI service records and report data sets by calling stored
 * procedures through the shared RepositoryHelper helpers. Every method names a procedure and
 * passes a delegate that logs its arguments and writes them into the SqlParameter array, starting
 * at index 1. List methods also pass a row delegate that turns each SqlDataReader row into a new
 * object and adds it to a local list, which is returned once GetSPDataObjectList has finished.
 * Reporting methods instead receive a DataSet through GetSPDataObjectDataSet's out parameter. The
 * metric-list variants join their integers into one comma-separated string that goes into a single
 * parameter. Calls share no state beyond the logX logger and the helpers, so they can be made in
 * any order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Objects;
using System.Data.SqlClient;
using System.Data;
using BBS.TracerX;
using System.Web;

namespace Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers
{
    public static partial class RepositoryHelper
    {
        /// <summary>
        /// Returns the newest counter rows for one farm, metric and instance, one DynamicCounter
        /// per row in the order the reader yields them. An empty result gives an empty list, not
        /// null.
        /// </summary>
        public static List<DynamicCounter> GetSPOSWMIStats_bySPFarmID_Metric_Instance_MostRecent(int SPFarmID, int Metric, string Instance)
        {
            // The using block wraps the whole body in TracerX call logging, so the entry and exit
            // records bracket both the parameter logging and the database call.
            using (logX.DebugCall())
            {
                List<DynamicCounter> ret = new List<DynamicCounter>();
                // ret is captured by both delegates. It only holds rows if GetSPDataObjectList
                // runs the row delegate before it returns, because ret is returned directly
                // afterwards.
                GetSPDataObjectList("p_GetSPOSWMIStats_bySPFarmID_Metric_Instance_MostRecent",
                                 delegate(SqlParameter[] parameters, Logger log)
                                 {
                                     logX.DebugFormat("SPFarmID = {0}", SPFarmID);
                                     logX.DebugFormat("Metric = {0}", Metric);
                                     logX.DebugFormat("Instance = %{0}", Instance);
                                     // Values start at index 1 and follow the procedure's
                                     // parameter order. None of the delegates in this file assign
                                     // index 0.
                                     parameters[1].Value = SPFarmID;
                                     parameters[2].Value = Metric;
                                     // A "%" is put in front of Instance before it is sent, so
                                     // "C:" goes out as "%C:". A null Instance goes out as just
                                     // "%", because concatenation treats null as empty. The log
                                     // line above prints the same prefixed form.
                                     parameters[3].Value = "%" + Instance;
                                 },
                                 delegate(SqlDataReader dataReader)
                                 {
                                     DynamicCounter counter = new DynamicCounter() ;
                                     // Each row gets a fresh DynamicCounter that fills itself from
                                     // the reader's current row, so no object is shared between
                                     // rows.
                                     counter.ReadDataReader2(dataReader);
                                     ret.Add(counter);
                                 });
                // The list is in reader order and may be empty.
                return ret;
            }
        }

        /// <summary>
        /// Returns every stored row of one metric for a single server, with no date limit. Compare
        /// the FromDate variant below, which adds a start date.
        /// </summary>
        public static List<DynamicCounter> GetSPOSWMIStats_bySPServerID_Metric_All(int SPServerID, int Metric)
        {
            using (logX.DebugCall())
            {
                List<DynamicCounter> ret = new List<DynamicCounter>();
                GetSPDataObjectList("p_GetSPOSWMIStats_bySPServerID_Metric_All",
                                 delegate(SqlParameter[] parameters, Logger log)
                                 {
                                     logX.DebugFormat("SPServerID = {0}", SPServerID);
                                     logX.DebugFormat("Metric = {0}", Metric);
                                    
                                     // Only two values are assigned here, so this procedure takes
                                     // SPServerID at index 1 and Metric at index 2.
                                     parameters[1].Value = SPServerID;
                                     parameters[2].Value = Metric;
                                     
                                 },
                                 delegate(SqlDataReader dataReader)
                                 {
                                     DynamicCounter counter = new DynamicCounter();
                                     counter.ReadDataReader2(dataReader);
                                     ret.Add(counter);
                                 });
                return ret;
            }
        }

        /// <summary>
        /// Like the _All variant, but limited by StartDateUTC. The method takes the date before the
        /// metric, yet places it after the metric in the parameter array.
        /// </summary>
        public static List<DynamicCounter> GetSPOSWMIStats_bySPServerID_Metric_FromDate(int SPServerID, DateTime StartDateUTC, int Metric)
        {
            using (logX.DebugCall())
            {
                List<DynamicCounter> ret = new List<DynamicCounter>();
                GetSPDataObjectList("p_GetSPOSWMIStats_bySPServerID_Metric_FromDate",
                                 delegate(SqlParameter[] parameters, Logger log)
                                 {
                                     logX.DebugFormat("SPServerID = {0}", SPServerID);
                                     logX.DebugFormat("Metric = {0}", Metric);
                                     logX.DebugFormat("StartDateUTC = {0}", StartDateUTC);
                                     parameters[1].Value = SPServerID;
                                     parameters[2].Value = Metric;
                                     // The DateTime is sent as given, with no conversion. Callers
                                     // must already pass a UTC value, as the name requires.
                                     parameters[3].Value = StartDateUTC;
                                 },
                                 delegate(SqlDataReader dataReader)
                                 {
                                     DynamicCounter counter = new DynamicCounter();
                                     counter.ReadDataReader2(dataReader);
                                     ret.Add(counter);
                                 });
                return ret;
            }
        }

        #region Server Properties and History


        /// <summary>
        /// Accepts any number of metric IDs and sends them as one text parameter, so the procedure
        /// receives a list rather than one call per metric.
        /// </summary>
        public static List<DynamicCounter> GetSPOSWMIStats_bySPServerID_MetricList_MostRecent(int SPServerID, params int[] Metrics)
        {
            using (logX.DebugCall())
            {
                List<DynamicCounter> ret = new List<DynamicCounter>();
                // The CSV is built once, outside the delegate. The log line and the parameter both
                // read the same finished string.
                StringBuilder MetricCSV = new StringBuilder();
                // The first element is appended alone and each later one gets a comma first, so
                // there is no leading or trailing comma. For example, {3, 7, 12} becomes "3,7,12"
                // and {5} becomes "5". With no metrics the string stays empty. If the array is
                // passed explicitly as null, Metrics.Length throws before any database call.
                for (int i = 0; i < Metrics.Length; i++)
                {
                    if (i == 0)
                    {
                        MetricCSV.Append(Metrics[i]);
                    }
                    else
                    {
                        MetricCSV.Append(",").Append(Metrics[i]);
                    }
                }
                GetSPDataObjectList("p_GetSPOSWMIStats_bySPServerID_MetricList_MostRecent",
                                 delegate(SqlParameter[] parameters, Logger log)
                                 {
                                     logX.DebugFormat("SPServerID = {0}", SPServerID);
                                     logX.DebugFormat("Metrics = {0}", MetricCSV.ToString());
                                     parameters[1].Value = SPServerID;
                                     // The whole list fits in one parameter, so the procedure's
                                     // parameter count stays the same however many metrics are
                                     // given.
                                     parameters[2].Value = MetricCSV.ToString();
                                 },
                                 delegate(SqlDataReader dataReader)
                                 {
                                     DynamicCounter counter = new DynamicCounter();
                                     counter.ReadDataReader2(dataReader);
                                     ret.Add(counter);
                                 });
                return ret;
            }
        }

        /// <summary>
        /// Same CSV building as the MostRecent variant, but it asks for all stored rows of the
        /// listed metrics instead of only the newest.
        /// </summary>
        public static List<DynamicCounter> GetSPOSWMIStats_bySPServerID_MetricList_All(int SPServerID, params int[] Metrics)
        {
            using (logX.DebugCall())
            {
                List<DynamicCounter> ret = new List<DynamicCounter>();
                StringBuilder MetricCSV = new StringBuilder();
                // The same loop as above: {3, 7} gives "3,7". The order of the metrics is kept
                // exactly as the caller passed them.
                for (int i = 0; i < Metrics.Length; i++)
                {
                    if (i == 0)
                    {
                        MetricCSV.Append(Metrics[i]);
                    }
                    else
                    {
                        MetricCSV.Append(",").Append(Metrics[i]);
                    }
                }
                GetSPDataObjectList("p_GetSPOSWMIStats_bySPServerID_MetricList_All",
                                 delegate(SqlParameter[] parameters, Logger log)
                                 {
                                     logX.DebugFormat("SPServerID = {0}", SPServerID);
                                     logX.DebugFormat("Metrics = {0}", MetricCSV.ToString());
                                     parameters[1].Value = SPServerID;
                                     parameters[2].Value = MetricCSV.ToString();
                                 },
                                 delegate(SqlDataReader dataReader)
                                 {
                                     DynamicCounter counter = new DynamicCounter();
                                     counter.ReadDataReader2(dataReader);
                                     ret.Add(counter);
                                 });
                return ret;
            }
        }

        /// <summary>
        /// Combines the metric CSV with a start date. StartDateUTC comes before the params array,
        /// because params must be the last parameter.
        /// </summary>
        public static List<DynamicCounter> GetSPOSWMIStats_bySPServerID_MetricList_FromDate(int SPServerID, DateTime StartDateUTC, params int[] Metrics)
        {
            using (logX.DebugCall())
            {
                List<DynamicCounter> ret = new List<DynamicCounter>();
                StringBuilder MetricCSV = new StringBuilder();
                for (int i = 0; i < Metrics.Length; i++)
                {
                    if (i == 0)
                    {
                        MetricCSV.Append(Metrics[i]);
                    }
                    else
                    {
                        MetricCSV.Append(",").Append(Metrics[i]);
                    }
                }
                GetSPDataObjectList("p_GetSPOSWMIStats_bySPServerID_MetricList_FromDate",
                                 delegate(SqlParameter[] parameters, Logger log)
                                 {
                                     logX.DebugFormat("SPServerID = {0}", SPServerID);
                                     logX.DebugFormat("Metrics = {0}", MetricCSV.ToString());
                                     logX.DebugFormat("StartDateUTC = {0}", StartDateUTC);
                                     parameters[1].Value = SPServerID;
                                     parameters[2].Value = MetricCSV.ToString();
                                     // The date goes in last, at index 3, after the CSV at index
                                     // 2. This order differs from the method's argument order.
                                     parameters[3].Value = StartDateUTC;
                                 },
                                 delegate(SqlDataReader dataReader)
                                 {
                                     DynamicCounter counter = new DynamicCounter();
                                     counter.ReadDataReader2(dataReader);
                                     ret.Add(counter);
                                 });
                return ret;
            }
        }
        #endregion

        /// <summary>
        /// Lists WMI service records without filtering by server or time.
        /// </summary>
        public static List<SPOSWMIService> GetSPOSWMIServices()
        {
            using (logX.DebugCall())
            {
                List<SPOSWMIService> ret = new List<SPOSWMIService>();
                // The empty parameter delegate assigns nothing, so the procedure runs on whatever
                // defaults the parameter array already holds.
                GetSPDataObjectList("p_GetSPOSWMIServices",
                                 delegate(SqlParameter[] parameters, Logger log)
                                 {
                                 },
                                 delegate(SqlDataReader dataReader)
                                 {
                                     // Unlike DynamicCounter, SPOSWMIService is built by a static
                                     // ReadDataReader factory that returns one object per row.
                                     ret.Add(SPOSWMIService.ReadDataReader(dataReader));
                                 });
                return ret;
            }
        }

        /// <summary>
        /// Returns the latest WMI service records for one server. No rows gives an empty list.
        /// </summary>
        public static List<SPOSWMIService> GetSPOSWMIServices_bySPServerID_MostRecent(int SPServerID)
        {
            using (logX.DebugCall())
            {
                List<SPOSWMIService> ret = new List<SPOSWMIService>();
                GetSPDataObjectList("p_GetSPOSWMIServices_bySPServerID_MostRecent",
                                 delegate(SqlParameter[] parameters, Logger log)
                                 {
                                     logX.DebugFormat("SPServerID = {0}", SPServerID);

                                     parameters[1].Value = SPServerID;
                                 },
                                 delegate(SqlDataReader dataReader)
                                 {
                                     ret.Add(SPOSWMIService.ReadDataReader(dataReader));
                                 });
                return ret;
            }
        }

        /// <summary>
        /// Like MostRecent, but the snapshot is taken as of a given UTC time rather than now.
        /// AsOfUTC is sent unconverted at index 2.
        /// </summary>
        public static List<SPOSWMIService> GetSPOSWMIServices_bySPServerID_MostRecentAsOf(int SPServerID, DateTime AsOfUTC)
        {
            using (logX.DebugCall())
            {
                List<SPOSWMIService> ret = new List<SPOSWMIService>();
                GetSPDataObjectList("p_GetSPOSWMIServices_bySPServerID_MostRecentAsOf",
                                 delegate(SqlParameter[] parameters, Logger log)
                                 {
                                     logX.DebugFormat("SPServerID = {0}", SPServerID);
                                     logX.DebugFormat("AsOfUTC = {0}", AsOfUTC);

                                     parameters[1].Value = SPServerID;
                                     parameters[2].Value = AsOfUTC;
                                 },
                                 delegate(SqlDataReader dataReader)
                                 {
                                     ret.Add(SPOSWMIService.ReadDataReader(dataReader));
                                 });
                return ret;
            }
        }

        /// <summary>
        /// Runs the upgrade procedure for its effect alone. The method returns nothing, and nothing
        /// from the database reaches the caller.
        /// </summary>
        public static void RunUpgradeProcesses()
        {
            using (logX.DebugCall())
            {
                // Both delegates are null, so no parameters are assigned here and no row handler
                // is given. This only works if GetSPDataObjectList accepts null for both
                // delegates.
                GetSPDataObjectList("p_RunUpgradeProcesses", null, null);
            }
        }

        #region Reporting

        #region Alert

        /// <summary>
        /// Picks one of two alert procedures from the filter and returns the DataSet that
        /// GetSPDataObjectDataSet produces. A null filter throws at the ShowCurrentAlerts check,
        /// before any database work.
        /// </summary>
        public static DataSet Reporting_GetSPAlerts_byFilter(SPAlertFilter filter)
        {
            using (logX.DebugCall())
            {
                DataSet ds = null;
                string sprocName;
                // Only a value equal to true selects the current-alerts procedure. Any other value
                // selects the full alert history procedure.
                if (filter.ShowCurrentAlerts == true)
                    sprocName = "p_GetCurrentSPAlerts_byFilter";
                else
                    sprocName = "p_GetSPAlerts_byFilter";

                GetSPDataObjectDataSet(sprocName,
                                        delegate(SqlParameter[] parameters, Logger log)
                                        {
                                            // The filter logs and fills the parameters itself, so
                                            // both procedures must accept the same parameter
                                            // layout that LogLoadInsertParms writes. It receives
                                            // the helper's Logger rather than logX.
                                            filter.LogLoadInsertParms(parameters, log);
                                        }, out ds);
                return ds;
            }
        }

        /// <summary>
        /// Reuses the same filter object and parameter filling for a per-farm procedure. Changing
        /// LogLoadInsertParms therefore affects this call as well as both procedures in the method
        /// above.
        /// </summary>
        public static DataSet Reporting_GetSPAlerts_byFarm(SPAlertFilter filter)
        {
            using (logX.DebugCall())
            {
                DataSet ds = null;

                GetSPDataObjectDataSet("p_GetSPAlerts_byFarm",
                                        delegate(SqlParameter[] parameters, Logger log)
                                        {
                                            // The parameter layout is again set entirely by the
                                            // filter, never here.
                                            filter.LogLoadInsertParms(parameters, log);
                                        }, out ds);
                return ds;
            }
        }
        #endregion

        #region Farm

        /// <summary>
        /// Returns the content summary DataSet for one farm at a given UTC point in time. The
        /// procedure name is fixed, unlike the alert method that chooses between two.
        /// </summary>
        public static DataSet Reporting_GetFarmContentSummary(int farmId, DateTime currentUTCDate)
        {
            using (logX.DebugCall())
            {
                DataSet ds = null;
                string sprocName;

                sprocName = "p_GetSPMonitoredFarmContentSummary";

                GetSPDataObjectDataSet(sprocName,
                                        delegate(SqlParameter[] parameters, Logger log)
                                        {
                                            logX.DebugFormat("SPFarmID = {0}", farmId);
                                            logX.DebugFormat("CurrentUTCTime = {0}", currentUTCDate);
                                            parameters[1].Value = farmId;
                                            // currentUTCDate is sent at index 2 as given. The
                                            // caller decides what "current" means, because the
                                            // method never reads the clock.
                                            parameters[2].Value = currentUTCDate;
                                        }, out ds);
                return ds;
            }

        }
        #endregion

        #region Web Application
        /// <summary>
        /// Returns the farm's web applications as a DataSet. The farm ID, at index 1, is the only
        /// input.
        /// </summary>
        public static DataSet Reporting_GetWebApplications(int farmId)
        {
            using (logX.DebugCall())
            {
                DataSet ds = null;
                string sprocName;

                sprocName = "p_GetSPWebApplications";

                GetSPDataObjectDataSet(sprocName,
                                        delegate(SqlParameter[] parameters, Logger log)
                                        {
                                            logX.DebugFormat("SPFarmID = {0}", farmId);
                                            parameters[1].Value = farmId;
                                        }, out ds);
                return ds;
            }

        }
        
        #endregion

        #region Graph

        /// <summary>
        /// Returns farm content graph data for a UTC range. The start goes to index 2 and the end
        /// to index 3, and the range is not checked, so a start later than the end is passed
        /// through unchanged.
        /// </summary>
        public static DataSet Reporting_GetFarmContentGraph(int farmId, DateTime uTCStartDate, DateTime uTCEndDate)
        {
            using (logX.DebugCall())
            {
                DataSet ds = null;
                string sprocName;

                sprocName = "p_GetSPMonitoredFarmContentGraph";

                GetSPDataObjectDataSet(sprocName,
                                        delegate(SqlParameter[] parameters, Logger log)
                                        {
                                            logX.DebugFormat("SPFarmID = {0}", farmId);
                                            logX.DebugFormat("UTCStartDate = {0}", uTCStartDate);
                                            logX.DebugFormat("UTCEndDate = {0}", uTCEndDate);
                                            parameters[1].Value = farmId;
                                            parameters[2].Value = uTCStartDate;
                                            // The end date takes the last slot. The three values
                                            // must stay in this order to match the procedure.
                                            parameters[3].Value = uTCEndDate; 
                                        }, out ds);
                return ds;
            }
        }

        /// <summary>
        /// Web application graph data for a UTC range. The web application is identified by a
        /// string ID, not by the integer IDs used for farms.
        /// </summary>
        public static DataSet Reporting_GetWebApplicationSummaryGraph(string webAppID, DateTime uTCStartDate, DateTime uTCEndDate)
        {
            using (logX.DebugCall())
            {
                DataSet ds = null;
                string sprocName;

                sprocName = "p_GetSPWebApplicationSummaryGraph";

                GetSPDataObjectDataSet(sprocName,
                                        delegate(SqlParameter[] parameters, Logger log)
                                        {
                                            logX.DebugFormat("WebAppID = {0}", webAppID);
                                            logX.DebugFormat("StartDate = {0}", uTCStartDate);
                                            logX.DebugFormat("EndDate = {0}", uTCEndDate);
                                            parameters[1].Value = webAppID;
                                            parameters[2].Value = uTCStartDate;
                                            parameters[3].Value = uTCEndDate;
                                        }, out ds);
                return ds;
            }
        }

        /// <summary>
        /// The parameters are the same as the web application graph above, with the same string ID
        /// and the same date range, but a site collection graph procedure is called.
        /// </summary>
        public static DataSet Reporting_GetSiteCollectionSummaryGraph(string webAppID, DateTime uTCStartDate, DateTime uTCEndDate)
        {
            using (logX.DebugCall())
            {
                DataSet ds = null;
                string sprocName;

                sprocName = "p_GetSiteCollectionSummaryGraph";

                GetSPDataObjectDataSet(sprocName,
                                        delegate(SqlParameter[] parameters, Logger log)
                                        {
                                            logX.DebugFormat("WebAppID = {0}", webAppID);
                                            logX.DebugFormat("StartDate = {0}", uTCStartDate);
                                            logX.DebugFormat("EndDate = {0}", uTCEndDate);
                                            parameters[1].Value = webAppID;
                                            parameters[2].Value = uTCStartDate;
                                            parameters[3].Value = uTCEndDate;
                                        }, out ds);
                return ds;
            }
        }
        #endregion

        #region Web Application

        /// <summary>
        /// The only summary here that takes both a farm ID and a web application ID. The order is
        /// farm, then web application, then date, at indexes 1 to 3.
        /// </summary>
        public static DataSet Reporting_GetWebApplicationSummary(int sPFarmID, string webAppID, DateTime uTCCurrentDate)
        {
            using (logX.DebugCall())
            {
                DataSet ds = null;
                string sprocName;

                sprocName = "p_GetSPWebApplicationSummary";

                GetSPDataObjectDataSet(sprocName,
                                        delegate(SqlParameter[] parameters, Logger log)
                                        {
                                            logX.DebugFormat("SPFarmID = {0}", sPFarmID);
                                            logX.DebugFormat("WebAppID = {0}", webAppID);
                                            logX.DebugFormat("CurrentDate = {0}", uTCCurrentDate);
                                            parameters[1].Value = sPFarmID;
                                            parameters[2].Value = webAppID;
                                            // The date is the third value. If the farm or web
                                            // application ID is moved, this index must move too.
                                            parameters[3].Value = uTCCurrentDate;
                                        }, out ds);
                return ds;
            }
        }

        /// <summary>
        /// The content summary for a single web application at a UTC date. It needs only the string
        /// ID and the date, with no farm ID.
        /// </summary>
        public static DataSet Reporting_GetWebApplicationContentSummary(string webAppID, DateTime uTCCurrentDate)
        {
            using (logX.DebugCall())
            {
                DataSet ds = null;
                string sprocName;

                sprocName = "p_GetSPWebApplicationContentSummary";

                GetSPDataObjectDataSet(sprocName,
                                        delegate(SqlParameter[] parameters, Logger log)
                                        {
                                            logX.DebugFormat("WebAppID = {0}", webAppID);
                                            logX.DebugFormat("CurrentDate = {0}", uTCCurrentDate);
                                            parameters[1].Value = webAppID;
                                            parameters[2].Value = uTCCurrentDate;
                                        }, out ds);
                return ds;
            }
        }
        #endregion

        #region Site Collection
        /// <summary>
        /// The content summary for one site collection, identified by an integer ID and sent at
        /// index 1 with the date at index 2.
        /// </summary>
        public static DataSet Reporting_GetSiteCollectionContentSummary(int scID, DateTime uTCCurrentDate)
        {
            using (logX.DebugCall())
            {
                DataSet ds = null;
                string sprocName;

                sprocName = "p_GetSPSiteCollectionContentSummary";

                GetSPDataObjectDataSet(sprocName,
                                        delegate(SqlParameter[] parameters, Logger log)
                                        {
                                            logX.DebugFormat("scID = {0}", scID);
                                            logX.DebugFormat("CurrentDate = {0}", uTCCurrentDate);
                                            parameters[1].Value = scID;
                                            parameters[2].Value = uTCCurrentDate;
                                        }, out ds);
                return ds;
            }
        }

        /// <summary>
        /// Summarises the site collections of one web application at a UTC date. It uses the same
        /// two-value layout as the web application content summary, but calls a different
        /// procedure.
        /// </summary>
        public static DataSet Reporting_GetWebAppSiteCollectionSummary(string webAppID, DateTime uTCCurrentDate)
        {
            using (logX.DebugCall())
            {
                DataSet ds = null;
                string sprocName;

                sprocName = "p_GetSPWebAppSiteCollectionSummary";

                GetSPDataObjectDataSet(sprocName,
                                        delegate(SqlParameter[] parameters, Logger log)
                                        {
                                            logX.DebugFormat("WebAppID = {0}", webAppID);
                                            logX.DebugFormat("CurrentDate = {0}", uTCCurrentDate);
                                            parameters[1].Value = webAppID;
                                            parameters[2].Value = uTCCurrentDate;
                                        }, out ds);
                return ds;
            }
        }
        #endregion

        #endregion
    }
}
