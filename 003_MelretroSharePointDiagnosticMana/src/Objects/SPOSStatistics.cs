/*
 * Holds one operating-system statistics sample for a server and turns threshold breaches on it
 * into alerts. ReadDataReader fills only the four stored columns, and LogLoadInsertParms writes
 * the same four back. DynamicCounters, Services and AlertServer are filled elsewhere and are not
 * stored by this class. CreateAlert needs AlertServer set and builds the heading and message from
 * the metric's templates. FindAlertOutliers passes the server, mt.DelayMinutes, the threshold and
 * the metric to a repository query and reports whether it returned any rows.
 */
using System.Collections.Generic;

using System.Data.SqlClient;
using System;
using BBS.TracerX;

using Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers;

using System.Management;

namespace Melretro.SharePoint.DiagnosticManager.CoreServices.Objects
{
    [Serializable]
    public class SPOSStatistics : SPDataObject
    {
        public int SPServerID;
        public DateTime UTCCollectionDateTime = MinDateTime();
        public bool ServerQuerySucceeded = true;
        public String ErrorMessage = "";
        /// <summary>
        /// Server the alert is raised for. CreateAlert reads its SPServerID and ServerName, so it
        /// must be set before CreateAlert runs, or a NullReferenceException follows.
        /// </summary>
        public SPMonitoredServer AlertServer;

        /// <summary>
        /// The list allows repeated Metric values: GetDynamicCounter returns only the earliest
        /// match, while GetDynamicCounters returns all of them.
        /// </summary>
        public List<DynamicCounter> DynamicCounters = new List<DynamicCounter>();
        /// <summary>
        /// return the first object matching the input metric id
        /// </summary>
        /// <param name="Metric"></param>
        /// <returns></returns>
        public DynamicCounter GetDynamicCounter(int Metric)
        {
            // Linear scan in list order, so with two counters for Metric 5 the one added first
            // wins; returns null when none match.
            foreach (DynamicCounter item in DynamicCounters)
            {
                if (item.Metric == Metric)
                {
                    return item;
                }
            }
            return null;
        }
        /// <summary>
        /// return all objects matching the input metric id
        /// </summary>
        /// <param name="Metric"></param>
        /// <returns></returns>
        public List<DynamicCounter> GetDynamicCounters(int Metric)
        {
            // Builds a new list on each call, empty when nothing matches. Callers can add or
            // remove entries without changing DynamicCounters, though the counter objects
            // themselves are shared.
            List<DynamicCounter> returnable = new List<DynamicCounter>();
            foreach (DynamicCounter item in DynamicCounters)
            {
                if (item.Metric == Metric)
                {
                    returnable.Add(item);
                }
            }
            return returnable;
        }
        public List<SPOSWMIService> Services = new List<SPOSWMIService>();

        public static SPOSStatistics ReadDataReader(SqlDataReader dataReader)
        {
            SPOSStatistics sdOsStat = new SPOSStatistics();
            return ReadDataReader(dataReader, sdOsStat);
        }

        /// <summary>
        /// Fills an object the caller supplies and returns that same instance, so the column
        /// mapping can be applied to an object created elsewhere; the one-argument overload passes
        /// a fresh one. A null ErrorMessage reads as an empty string, while a null in any of the
        /// other three columns makes the cast throw.
        /// </summary>
        public static SPOSStatistics ReadDataReader(SqlDataReader dataReader, SPOSStatistics obj)
        {
            obj.SPServerID = (int)dataReader["SPServerID"];
            obj.UTCCollectionDateTime = (DateTime)dataReader["UTCCollectionDateTime"];
            obj.ServerQuerySucceeded = (bool)dataReader["ServerQuerySucceeded"];
            obj.ErrorMessage = getNullableString(dataReader, "ErrorMessage", "");
            return obj;
        }

        public override void LogLoadInsertParms(SqlParameter[] parameters, Logger logX)
        {
            foreach (SqlParameter sqlParm in parameters)
            {
                switch (sqlParm.ParameterName)
                {
                    case "@RETURN_VALUE":
                        break;
                    case "@SPServerID":
                        sqlParm.Value = this.SPServerID;
                        break;
                    case "@UTCCollectionDateTime":
                        sqlParm.Value = this.UTCCollectionDateTime;
                        break;
                    case "@ServerQuerySucceeded":
                        sqlParm.Value = this.ServerQuerySucceeded;
                        break;
                    case "@ErrorMessage":
                        sqlParm.Value = this.ErrorMessage;
                        break;
                    default:
                        logX.Info("Unknown SQLInput Parameter Name: " + sqlParm.ParameterName);
                        if (sqlParm.IsNullable)
                        {
                            sqlParm.Value = null;
                        }
                        else
                        {
                            sqlParm.Value = "";
                        }
                        break;
                }

                logX.DebugFormat("{0} = {1}", sqlParm.ParameterName, sqlParm.Value);
            }
        }

        public override SPAlert CreateAlert(int SPFarmID, SPMetricThreshold mt, CoreGlobals.MonitoredStateFlags Severity, float value)
        {
            // The base call builds the alert; this override then adds the server ID, the metric
            // name and the formatted heading and message.
            SPAlert returnable = base.CreateAlert(SPFarmID, mt, Severity, value);
            returnable.SPServerID = AlertServer.SPServerID;

            SPMetricMetaDataMessage meta = MetricCache.Instance.FindMetricMessage(mt.Metric, 0);
            SPMetricInfo metric = MetricCache.Instance.FindMetricInfo(mt.Metric);
            returnable.MetricName = metric.Name;

            String heading;
            String message;
            // UpdateMessageTemplate returns, through its out parameters, the heading and message
            // templates for this severity and metric type.
            meta.UpdateMessageTemplate(Severity, metric.Type, out heading, out message);

            // Both templates get {0} as the server name, {1} as the alert's Value formatted to the
            // metric's DisplayDecimalPlaces, and {2} as an empty string, so anything a template
            // puts at {2} comes out blank.
            returnable.Heading = String.Format(heading, AlertServer.ServerName, SPMetricInfo.GetFormattedValue(returnable.Value, metric.DisplayDecimalPlaces), "");
            returnable.Message = String.Format(message, AlertServer.ServerName, SPMetricInfo.GetFormattedValue(returnable.Value, metric.DisplayDecimalPlaces), "");
            // Extra text goes after a blank line: a message "High CPU" with ErrorMessage "timeout"
            // becomes "High CPU\n\ntimeout". Metric comments are then appended the same way.
            if (!String.IsNullOrEmpty(ErrorMessage))
            {
                returnable.Message += "\n\n" + ErrorMessage;
            }

            if (!String.IsNullOrEmpty(metric.Comments))
            {
                returnable.Message += "\n\n" + metric.Comments;
            }

            return returnable;
        }

        /// <summary>
        /// Returns true when the repository query finds at least one row and false when the list is
        /// empty.
        /// </summary>
        public override bool FindAlertOutliers(SPMetricThreshold mt, float threshold)
        {

            List<SPOSStatistics> allThresholdBreaches = RepositoryHelper.GetSPAlerts_WaitingPeriod_Outliers_SPOSStatistics(SPServerID, mt.DelayMinutes, threshold, mt.Metric);
            if (allThresholdBreaches.Count == 0)
            {
                return false;
            }
            // The log treats the last element as the earliest and the first as the most recent, so
            // it assumes the query returns rows newest first; with one row, both name the same
            // sample.
            logX.VerboseFormat("Found outliers for our metric, instance, and threshold within our DelayMinutes ({0}) waiting period.  The earliest is ({1}) and the most recent is ({2}).", mt.DelayMinutes, allThresholdBreaches[allThresholdBreaches.Count - 1].UTCCollectionDateTime, allThresholdBreaches[0].UTCCollectionDateTime);
            return true;
        }
    }
}
