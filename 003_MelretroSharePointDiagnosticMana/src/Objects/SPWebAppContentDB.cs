/*
 * Describes one content database of a web application: its identity, server, sizes, site limits,
 * and start and end dates. Besides the ReadDataReader and LogLoadInsertParms pair, it overrides
 * alert creation so that alerts name the database and the web application. DeleteThisContentDB
 * closes the record: it clears the alerts and writes the record back with an end date. Lookups go
 * through RepositoryHelper and MetricCache.
 */
using System;
using System.Data.SqlClient;

using BBS.TracerX;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers;

namespace Melretro.SharePoint.DiagnosticManager.CoreServices.Objects
{
    [Serializable]
    public class SPWebAppContentDB : SPDataObject
    {
        public string WebAppID = "";
        public string DBGuid = "";
        public string DBName = "";
        public string Server = "";
        public long Size = 0;
        public long LogSize = 0;
        public int WarningSiteCount = 0;
        public int MaxSiteCount = 0;
        /// <summary>
        /// StartDate has no initializer, so it stays DateTime.MinValue unless ReadDataReader
        /// reaches that column.
        /// </summary>
        public DateTime StartDate;
        public DateTime? EndDate = null;
        public int CurrentSiteCount = 0;
        public bool isConfigDB = false;

        // Loads SPWebAppContentDB from SQL ResultSet for Webservice
        public static SPWebAppContentDB ReadDataReader(SqlDataReader dataReader)
        {            
            SPWebAppContentDB obj = new SPWebAppContentDB();
            return ReadDataReader(dataReader, obj);
        }

        public static SPWebAppContentDB ReadDataReader(SqlDataReader dataReader, SPWebAppContentDB obj)
        {
            obj.WebAppID = (string)dataReader["WebAppID"];
            obj.DBGuid = (string)dataReader["DBGuid"];
            obj.DBName = (string)dataReader["DBName"];
            obj.Server = (string)dataReader["Server"];
            obj.Size = (long)dataReader["Size"];
            // These five columns are read in order inside a try whose catch swallows every
            // exception. The first column that is missing, null or of the wrong type stops the
            // block; fields already set keep their values and the rest keep their defaults. For
            // example, a row with a StartDate but a null EndDate gets every field except EndDate,
            // which stays null.
            try
            {
                obj.LogSize = (long)dataReader["LogSize"];
                obj.WarningSiteCount = (int)dataReader["WarningSiteCount"];
                obj.MaxSiteCount = (int)dataReader["MaxSiteCount"];
                obj.StartDate = (DateTime)dataReader["StartDate"];
                obj.EndDate = (DateTime)dataReader["EndDate"];
            }
            catch
            {
            }
            return obj;
        }

        // Sets SQL params for StoredProc:usp_SQLCallSPWebAppContentDBUpdateMaxConfig
        public override void LogLoadInsertParms(SqlParameter[] parameters, Logger logX)
        {
            // Nullable fields:
            // "@WebAppGuid", "@DBGuid"
            foreach (SqlParameter param in parameters)
            {
                // Only the names listed here get field values. StartDate, CurrentSiteCount and
                // isConfigDB have no case, so parameters with those names would take the default
                // branch.
                switch (param.ParameterName)
                {
                    case "@WebAppID":
                        param.Value = WebAppID;
                        break;
                    case "@DBGuid":
                        param.Value = DBGuid;
                        break;
                    case "@DBName":
                        param.Value = DBName;
                        break;
                    case "@Server":
                        param.Value = Server;
                        break;
                    case "@Size":
                        param.Value = Size;
                        break;
                    case "@LogSize":
                        param.Value = LogSize;
                        break;
                    case "@WarningSiteCount":
                        param.Value = WarningSiteCount;
                        break;
                    case "@MaxSiteCount":
                        param.Value = MaxSiteCount;
                        break;
                    // EndDate is nullable, so this can assign null instead of a date.
                    case "@EndDate":
                        param.Value = EndDate;
                        break;

                    default:
                        logX.Info("Unknown SQLInput Parameter Name: " + param.ParameterName);
                        if (param.IsNullable)
                        {
                            param.Value = null;
                        }
                        else
                        {
                            param.Value = "";
                        }
                        break;
                    // Store Output Params
                    case "@RETURN_VALUE":
                        break;
                }
                logX.DebugFormat("{0} = {1}", param.ParameterName, param.Value);
            }
        }

        /// <summary>
        /// Starts from the base alert, sets Instance and WebAppID, then builds the heading and
        /// message from metric templates chosen by severity and metric type. The heading arguments
        /// are {0} database name, {1} formatted value and {2} database name again. The message
        /// arguments are {0} database, {1} value, {2} farm name, {3} web application name and {4}
        /// database.
        /// </summary>
        public override SPAlert CreateAlert(int SPFarmID, SPMetricThreshold mt, CoreGlobals.MonitoredStateFlags Severity, float value)
        {
            SPAlert alert = base.CreateAlert(SPFarmID, mt, Severity, value);
            alert.Instance = this.DBName;
            alert.WebAppID = this.WebAppID;

            SPMonitoredFarm farm = RepositoryHelper.GetSPMonitoredFarm_byID(SPFarmID);
            // WebAppID must already be set on the alert at this point, because it is the key for
            // the web application lookup.
            String webAppName = RepositoryHelper.GetSPWebApplication(alert.WebAppID).WebAppName;

            SPMetricMetaDataMessage idm = MetricCache.Instance.FindMetricMessage(mt.Metric, 0);
            SPMetricInfo itm = MetricCache.Instance.FindMetricInfo(mt.Metric);
            alert.MetricName = itm.Name;            
            string messageTemplate;
            string textTemplate;
            idm.UpdateMessageTemplate(Severity, itm.Type, out messageTemplate, out textTemplate);
            alert.Heading = string.Format(messageTemplate, this.DBName, SPMetricInfo.GetFormattedValue(alert.Value, itm.DisplayDecimalPlaces), this.DBName);
            alert.Message = string.Format(textTemplate, this.DBName, SPMetricInfo.GetFormattedValue(alert.Value, itm.DisplayDecimalPlaces), alert.FarmName, webAppName, this.DBName);
            // Metric comments, when present, follow after a blank line, and the farm and web
            // application names always close the message.
            if (!string.IsNullOrEmpty(itm.Comments))
            {
                alert.Message += "\n\n" + itm.Comments;
            }
            alert.Message += String.Format("\n\nFarm: {0}\nWeb Application: {1}", farm.FarmNameFriendly, webAppName);
            return alert;
        }

        /// <summary>
        /// Always returns false for content databases, whatever the threshold.
        /// </summary>
        public override bool FindAlertOutliers(SPMetricThreshold mt, float threshold)
        {
            return false;
        }

        /// <summary>
        /// Clears the alerts for this database first. It then stamps EndDate with the current UTC
        /// time and writes the record back through InsertSPWebAppContentDB, so the database is
        /// closed by an end date.
        /// </summary>
        public void DeleteThisContentDB()
        {
            RepositoryHelper.ClearContentDBAlerts(this);
            this.EndDate = DateTime.UtcNow;
            RepositoryHelper.InsertSPWebAppContentDB(this);
        }
    }
}
