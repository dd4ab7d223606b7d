/*
 * Represents one sample of a monitored service on a server. It is filled either from a WMI
 * ManagementObject, whose properties are matched by name, or from a repository row.
 * LogLoadInsertParms pushes the same fields into insert parameters. On the alert side, CreateAlert
 * extends the base alert with the instance, the server taken from AlertServer, and heading and
 * message text built from templates in MetricCache. FindAlertOutliers asks RepositoryHelper
 * whether this server, metric and instance already have out-of-threshold rows inside the
 * threshold's delay window.
 */
using System;
using System.Collections.Generic;

using BBS.TracerX;

using System.Data.SqlClient;

using System.Management;

using Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers;

namespace Melretro.SharePoint.DiagnosticManager.CoreServices.Objects
{
    [Serializable]
    public class SPOSWMIService : SPDataObject
    {
        public int SPServerID;
        public DateTime UTCCollectionDateTime = SPDataObject.MinDateTime();
        public int Metric;
        /// <summary>
        /// Filled from the WMI "Name" property, not from ServiceName, and used as the metric
        /// instance when alerts are looked up or built.
        /// </summary>
        public string Instance = "";
        public bool ServerQuerySucceeded = true;
        public string ErrorMessage = "";
        public string ServiceName = "";
        public string ServiceDisplayName = "";
        public bool ServiceStarted = false;
        public string ServiceStartMode = "";
        public string ServiceStartName = "";
        public string ServiceState = "";
        public string ServiceStatus = "";

        /// <summary>
        /// CreateAlert reads SPServerID and ServerName from this server, so it must be assigned
        /// before CreateAlert is called; a null here throws NullReferenceException.
        /// </summary>
        public SPMonitoredServer AlertServer;

        public SPOSWMIService() { }

        /// <summary>
        /// Fields that the WMI object doesn't supply, or supplies as null, keep their initializer
        /// defaults, such as "" for strings and false for ServiceStarted.
        /// </summary>
        public SPOSWMIService(ManagementObject obj)
        {
            ReadManagementObjectCounter(obj);
        }

        /// <summary>
        /// SPServerID, UTCCollectionDateTime, Metric, Instance and ServerQuerySucceeded are cast
        /// directly, so a DBNull in any of them throws InvalidCastException. The service columns
        /// fall back to "" or false.
        /// </summary>
        public static SPOSWMIService ReadDataReader(SqlDataReader dataReader)
        {
            SPOSWMIService counter = new SPOSWMIService()
            {
                SPServerID = (int)dataReader["SPServerID"],
                UTCCollectionDateTime = (DateTime)dataReader["UTCCollectionDateTime"],
                Metric = (int)dataReader["Metric"],
                Instance = (string)dataReader["Instance"],
                ServerQuerySucceeded = (bool)dataReader["ServerQuerySucceeded"],
                ErrorMessage = SPDataObject.getNullableString(dataReader, "ErrorMessage", ""),
                ServiceName = SPDataObject.getNullableString(dataReader, "ServiceName", ""),
                ServiceDisplayName = SPDataObject.getNullableString(dataReader, "ServiceDisplayName", ""),
                ServiceStarted = SPDataObject.getNullableBool(dataReader, "ServiceStarted", false),
                ServiceStartMode = SPDataObject.getNullableString(dataReader, "ServiceStartMode", ""),
                ServiceStartName = SPDataObject.getNullableString(dataReader, "ServiceStartName", ""),
                ServiceState = SPDataObject.getNullableString(dataReader, "ServiceState", ""),
                ServiceStatus = SPDataObject.getNullableString(dataReader, "ServiceStatus", "")
            };

            return counter;
        }

        /// <summary>
        /// Uses the same exact-name switch as the other data objects. Each known parameter receives
        /// the matching field.
        /// </summary>
        public override void LogLoadInsertParms(SqlParameter[] parameters, BBS.TracerX.Logger logX)
        {
            foreach (SqlParameter parm in parameters)
            {
                switch (parm.ParameterName)
                {
                    case "@SPServerID":
                        parm.Value = SPServerID;
                        break;
                    case "@UTCCollectionDateTime":
                        parm.Value = UTCCollectionDateTime;
                        break;
                    case "@Metric":
                        parm.Value = Metric;
                        break;
                    case "@Instance":
                        parm.Value = Instance;
                        break;
                    case "@ServerQuerySucceeded":
                        parm.Value = ServerQuerySucceeded;
                        break;
                    case "@ErrorMessage":
                        parm.Value = ErrorMessage;
                        break;
                    case "@ServiceName":
                        parm.Value = ServiceName;
                        break;
                    case "@ServiceDisplayName":
                        parm.Value = ServiceDisplayName;
                        break;
                    case "@ServiceStarted":
                        parm.Value = ServiceStarted;
                        break;
                    case "@ServiceStartMode":
                        parm.Value = ServiceStartMode;
                        break;
                    case "@ServiceStartName":
                        parm.Value = ServiceStartName;
                        break;
                    case "@ServiceState":
                        parm.Value = ServiceState;
                        break;
                    case "@ServiceStatus":
                        parm.Value = ServiceStatus;
                        break;
                    case "@RETURN_VALUE":
                        break;
                    // An unmatched parameter is logged at Info and set to null when the parameter
                    // is nullable, or to an empty string when it isn't.
                    default:
                        logX.Info("Unknown SQLInput Parameter Name: " + parm.ParameterName);
                        if (parm.IsNullable)
                            parm.Value = null;
                        else
                            parm.Value = "";
                        break;
                }
                // Logs every parameter after assignment, including those the switch left
                // unchanged.
                logX.DebugFormat("{0} = {1}", parm.ParameterName, parm.Value);
            }
        }

        /// <summary>
        /// Walks all WMI properties and checks each name against the seven handled ones. Any
        /// property not listed is ignored, and a property whose value is null leaves the field as
        /// it was.
        /// </summary>
        public void ReadManagementObjectCounter(ManagementObject obj)
        {
            foreach (PropertyData prop in obj.Properties)
            {
                if (prop.Name.CompareTo("Name") == 0)
                    if (prop.Value != null)
                        Instance = prop.Value.ToString();
                if (prop.Name.CompareTo("DisplayName") == 0)
                    if (prop.Value != null)
                        ServiceDisplayName = prop.Value.ToString();
                if (prop.Name.CompareTo("Started") == 0)
                    if (prop.Value != null)
                    {
                        // The value is compared with the string "True", the text a boxed true
                        // gives from ToString. Any other non-null value sets ServiceStarted to
                        // false.
                        if (prop.Value.ToString().CompareTo("True") == 0) 
                            ServiceStarted = true; 
                        else
                            ServiceStarted = false;
                    }
                if (prop.Name.CompareTo("StartMode") == 0)
                    if (prop.Value != null)
                        ServiceStartMode = prop.Value.ToString();
                if (prop.Name.CompareTo("StartName") == 0)
                    if (prop.Value != null)
                        ServiceStartName = prop.Value.ToString();
                if (prop.Name.CompareTo("State") == 0)
                    if (prop.Value != null)
                        ServiceState = prop.Value.ToString();
                if (prop.Name.CompareTo("Status") == 0)
                    if (prop.Value != null)
                        ServiceStatus = prop.Value.ToString();
            }
        }

        /// <summary>
        /// The base call builds the alert first. Its Value is then formatted with the metric's
        /// DisplayDecimalPlaces for the heading and message templates.
        /// </summary>
        public override SPAlert CreateAlert(int SPFarmID, SPMetricThreshold mt, CoreGlobals.MonitoredStateFlags Severity, float value)
        {

            SPAlert alert = base.CreateAlert(SPFarmID, mt, Severity, value);
            alert.Instance = this.Instance;

            alert.SPServerID = this.AlertServer.SPServerID;

            // Message templates are looked up in MetricCache by the threshold's metric. A missing
            // entry would leave dm or metric null and throw on the next member access.
            SPMetricMetaDataMessage dm = MetricCache.Instance.FindMetricMessage(mt.Metric, 0);
            SPMetricInfo metric = MetricCache.Instance.FindMetricInfo(mt.Metric);
            alert.MetricName = metric.Name;

            string headingTemplate;
            string messageTemplate;
            // UpdateMessageTemplate picks the heading and message templates from the severity and
            // the metric type.
            dm.UpdateMessageTemplate(Severity, metric.Type, out headingTemplate, out messageTemplate);
            // Placeholder {0} is the server name, {1} the formatted value and {2} the instance.
            // For example, the template "{0}: {1} on {2}" with value 3.456 and two decimal places
            // would give "SRV1: 3.46 on Spooler" if GetFormattedValue rounds.
            alert.Heading = string.Format(headingTemplate, AlertServer.ServerName, SPMetricInfo.GetFormattedValue(alert.Value, metric.DisplayDecimalPlaces), alert.Instance);
            alert.Message = string.Format(messageTemplate, AlertServer.ServerName, SPMetricInfo.GetFormattedValue(alert.Value, metric.DisplayDecimalPlaces), alert.Instance);

            if (!String.IsNullOrEmpty(this.ErrorMessage))
            {
                // The instance is cleared only after the heading and message are formatted, so the
                // text still names it while alert.Instance becomes empty.
                if (this.ErrorMessage.CompareTo("Resetting to OK.") == 0) alert.Instance = "";
                // The error text and the metric comments are each appended after a blank line, so
                // a message "M" with error "E" and comments "C" ends up as "M\n\nE\n\nC".
                alert.Message += "\n\n" + this.ErrorMessage;
            }

            if (!String.IsNullOrEmpty(metric.Comments))
            {
                alert.Message += "\n\n" + metric.Comments;
            }

            return alert;
        }

        // used to return a boolean to indicate the existence of any outliers for a particular instance of the metric being analyzed
        public override bool FindAlertOutliers(SPMetricThreshold mt, float threshold)
        {
            // Any returned row counts as an outlier.
            List<SPOSWMIService> outliers = RepositoryHelper.GetSPAlerts_WaitingPeriod_Outliers_SPOSWMIService(SPServerID, mt.Metric, Instance, mt.DelayMinutes);
            if (outliers.Count != 0)
            {
                // The log treats the last list entry as the earliest and the first entry as the
                // most recent.
                logX.VerboseFormat("Found outliers for our metric, instance, and threshold within our DelayMinutes ({0}) waiting period.  The earliest is ({1}) and the most recent is ({2}).",
                    mt.DelayMinutes, outliers[outliers.Count - 1].UTCCollectionDateTime, outliers[0].UTCCollectionDateTime);
                return true;
            }

            return false;
        }
    }
}
