/*
 * Models SQL Server collection data as two record types: one per database (SPSQLInstanceDB) and
 * one per instance (SPSQLInstance). Each is read from a SqlDataReader row and written back through
 * stored-procedure parameters matched by name. The database record also drives alerting. Its
 * status helpers flag unhealthy states, and CreateAlert formats a heading and message from cached
 * metric metadata and the AlertServer. FindAlertOutliers asks the repository whether earlier rows
 * crossed the threshold during the metric's delay window. A comparer orders database records by
 * name.
 */
using System;
using System.Collections.Generic;
using BBS.TracerX;

namespace Melretro.SharePoint.DiagnosticManager.CoreServices.Objects
{
    /// <summary>
    /// Represents a single SQL database along with many of its details.
    /// </summary>
	[Serializable]
    public class SPSQLInstanceDB : SPDataObject
    {
        /// <summary>
        /// UTC time of the collection pass that produced this row. FindAlertOutliers logs it for
        /// the earliest and latest outlier.
        /// </summary>
        public DateTime UTCCollectionDateTime = SPDataObject.MinDateTime();
        public int SPServerID = 0;        
        /// <summary>
        /// SqlInstance and DBName together identify the database within a server. CreateAlert and
        /// FindAlertOutliers both key on them.
        /// </summary>
        public string SqlInstance = "";
        public string SqlConnArgs = "";

        public string DBName = "";
        public int TimeDeltaInSeconds = 0;
        public bool isSharePoint = false;
        public DateTime CreateDate = SPDataObject.MinDateTime();
        public string CollationName = "";
        public string RecoveryModel = "";
        public bool IsAutoCreateStatistics = false;
        public bool IsAutoShrink = false;
        public bool IsAutoUpdateStatistics = false;
        public bool IsInStandby = false;
        public string Status = "";
        public string UserAccess = "";
        
        public string SPGuid = "";
        public string SPType = "";

        /// <summary>
        /// Size figures arrive from SQL as double and are narrowed to float, so very large or
        /// fine-grained values lose precision.
        /// </summary>
        public float LogFileSize = 0;
        public float LogUsed = 0;
        public float LogUsedPercent = 0;
        public float DataFileSize = 0;
        public float DataFileUsed = 0;
        public float DataFileUsedPercent = 0;
        public float DataSize = 0;
        public float IndexSize = 0;
        public float UnusedSize = 0;

        /// <summary>
        /// Stays at -1 until a row supplies a fragmentation value.
        /// </summary>
        public float Fragmentation = -1;
        public bool GatherFragmentation = true;
        public DateTime FragCollectionDateTime = SPDataObject.MinDateTime();
        public bool FragCollectionInProcess = false;
        public bool FragCollectionSucceeded = true;
        /// <summary>
        /// Null unless the row has text. CreateAlert quotes it in the FragCollectionSucceeded
        /// failure message.
        /// </summary>
        public string FragCollectionError;

        /// <summary>
        /// Neither field is written by LogLoadInsertParms. DataPlusLogFileSize is computed in
        /// ReadDataReader, and ServerName is not set anywhere in this file.
        /// </summary>
        public string ServerName;
        public float DataPlusLogFileSize;

        /// <summary>
        /// Must be assigned before CreateAlert runs, since that method reads its SPServerID and
        /// ServerName. ReadDataReader does not set it.
        /// </summary>
        public SPMonitoredServer AlertServer;
        
        public bool isClustered;	// does the server that collected the data think this box is clustered?
        public bool isPassiveNode;	// is the server that collected the data the active node?

        public static SPSQLInstanceDB ReadDataReader(System.Data.SqlClient.SqlDataReader dataReader)
        {
            SPSQLInstanceDB spi = new SPSQLInstanceDB();
            spi.SPServerID = (int)dataReader["SPServerID"];
            spi.UTCCollectionDateTime = (DateTime)dataReader["UTCCollectionDateTime"];
            spi.SqlInstance = (string)dataReader["SqlInstance"];
            // SqlConnArgs and FragCollectionError are read as nullable with a null default. The
            // other columns are cast directly and throw InvalidCastException on DBNull.
            spi.SqlConnArgs = SPDataObject.getNullableString(dataReader, "SqlConnArgs", null);
            spi.DBName = (string)dataReader["DBName"];            
            spi.TimeDeltaInSeconds = (int)dataReader["TimeDeltaInSeconds"];
            spi.isSharePoint = (bool)dataReader["isSharePoint"];
            spi.CreateDate = (DateTime)dataReader["CreateDate"];
            spi.CollationName = (string)dataReader["CollationName"];
            spi.RecoveryModel = (string)dataReader["RecoveryModel"];
            spi.IsAutoCreateStatistics = (bool)dataReader["IsAutoCreateStatistics"];
            spi.IsAutoShrink = (bool)dataReader["IsAutoShrink"];
            spi.IsAutoUpdateStatistics = (bool)dataReader["IsAutoUpdateStatistics"];
            spi.IsInStandby = (bool)dataReader["IsInStandby"];
            spi.Status = (string)dataReader["Status"];
            spi.UserAccess = (string)dataReader["UserAccess"];            
            spi.SPGuid = (string)dataReader["SPGuid"];
            spi.SPType = (string)dataReader["SPType"];
            // The double unbox matches a SQL float column. Casting the boxed value straight to
            // float would throw InvalidCastException.
            spi.LogFileSize = (float)(double)dataReader["LogFileSize"];
            spi.LogUsed = (float)(double)dataReader["LogUsed"];
            spi.LogUsedPercent = (float)(double)dataReader["LogUsedPercent"];
            spi.DataFileSize = (float)(double)dataReader["DataFileSize"];
            spi.DataFileUsed = (float)(double)dataReader["DataFileUsed"];
            spi.DataFileUsedPercent = (float)(double)dataReader["DataFileUsedPercent"];
            spi.DataSize = (float)(double)dataReader["DataSize"];
            spi.IndexSize = (float)(double)dataReader["IndexSize"];
            spi.UnusedSize = (float)(double)dataReader["UnusedSize"];
            spi.Fragmentation = (float)(double)dataReader["Fragmentation"];
            spi.GatherFragmentation = (bool)dataReader["GatherFragmentation"];
            spi.FragCollectionDateTime = (DateTime)dataReader["FragCollectionDateTime"];
            spi.FragCollectionInProcess = (bool)dataReader["FragCollectionInProcess"];
            spi.FragCollectionSucceeded = (bool)dataReader["FragCollectionSucceeded"];
            spi.FragCollectionError = SPDataObject.getNullableString(dataReader, "FragCollectionError", null);
            // Derived rather than read: a data file size of 100 and a log file size of 20 give
            // 120.
            spi.DataPlusLogFileSize = spi.DataFileSize + spi.LogFileSize;
            return spi;
        }
        /// <summary>
        /// Used for result sets that also carry cluster columns. Rows read through ReadDataReader
        /// alone leave isClustered and isPassiveNode false.
        /// </summary>
        public static SPSQLInstanceDB ReadDataReader2(System.Data.SqlClient.SqlDataReader dataReader)
        {
            SPSQLInstanceDB spi = SPSQLInstanceDB.ReadDataReader(dataReader);

            // These two columns must be present, or the reader throws. They fill the flags that
            // ReadDataReader leaves at false.
            spi.isClustered = (bool)dataReader["isClustered"];
            spi.isPassiveNode = (bool)dataReader["isPassiveNode"];
            
            return spi;
        }

        public override void LogLoadInsertParms(System.Data.SqlClient.SqlParameter[] parameters, Logger logX)
        {
            foreach (System.Data.SqlClient.SqlParameter sqlParm in parameters)
            {
                switch (sqlParm.ParameterName)
                {
                    // Each named parameter takes the matching field. Names without a case,
                    // including any for ServerName, DataPlusLogFileSize, isClustered or
                    // isPassiveNode, are logged and blanked by the default branch.
                    case "@SPServerID":
                        sqlParm.Value = this.SPServerID;
                        break;
                    case "@UTCCollectionDateTime":
                        sqlParm.Value = this.UTCCollectionDateTime;
                        break;
                    case "@SqlInstance":
                        sqlParm.Value = this.SqlInstance;
                        break;
                    case "@SqlConnArgs":
                        sqlParm.Value = this.SqlConnArgs;
                        break;
                    case "@DBName":
                        sqlParm.Value = this.DBName;
                        break;
                    case "@TimeDeltaInSeconds":
                        sqlParm.Value = this.TimeDeltaInSeconds;
                        break;
                    case "@isSharePoint":
                        sqlParm.Value = this.isSharePoint;
                        break;
                    case "@CreateDate":
                        sqlParm.Value = this.CreateDate;
                        break;
                    case "@CollationName":
                        sqlParm.Value = this.CollationName;
                        break;
                    case "@RecoveryModel":
                        sqlParm.Value = this.RecoveryModel;
                        break;
                    case "@IsAutoCreateStatistics":
                        sqlParm.Value = this.IsAutoCreateStatistics;
                        break;
                    case "@IsAutoShrink":
                        sqlParm.Value = this.IsAutoShrink;
                        break;
                    case "@IsAutoUpdateStatistics":
                        sqlParm.Value = this.IsAutoUpdateStatistics;
                        break;
                    case "@IsInStandby":
                        sqlParm.Value = this.IsInStandby;
                        break;
                    case "@Status":
                        sqlParm.Value = this.Status;
                        break;
                    case "@UserAccess":
                        sqlParm.Value = this.UserAccess;
                        break;
                    case "@SPGuid":
                        sqlParm.Value = this.SPGuid;
                        break;
                    case "@SPType":
                        sqlParm.Value = this.SPType;
                        break;
                    case "@LogFileSize":
                        sqlParm.Value = this.LogFileSize;
                        break;
                    case "@LogUsed":
                        sqlParm.Value = this.LogUsed;
                        break;
                    case "@LogUsedPercent":
                        sqlParm.Value = this.LogUsedPercent;
                        break;
                    case "@DataFileSize":
                        sqlParm.Value = this.DataFileSize;
                        break;
                    case "@DataFileUsed":
                        sqlParm.Value = this.DataFileUsed;
                        break;
                    case "@DataFileUsedPercent":
                        sqlParm.Value = this.DataFileUsedPercent;
                        break;
                    case "@DataSize":
                        sqlParm.Value = this.DataSize;
                        break;
                    case "@IndexSize":
                        sqlParm.Value = this.IndexSize;
                        break;
                    case "@UnusedSize":
                        sqlParm.Value = this.UnusedSize;
                        break;
                    case "@Fragmentation":
                        sqlParm.Value = this.Fragmentation;
                        break;
                    case "@GatherFragmentation":
                        sqlParm.Value = this.GatherFragmentation;
                        break;
                    case "@FragCollectionDateTime":
                        sqlParm.Value = this.FragCollectionDateTime;
                        break;
                    case "@FragCollectionInProcess":
                        sqlParm.Value = this.FragCollectionInProcess;
                        break;
                    case "@FragCollectionSucceeded":
                        sqlParm.Value = this.FragCollectionSucceeded;
                        break;
                    case "@FragCollectionError":
                        sqlParm.Value = this.FragCollectionError;
                        break;
                    // The return-value parameter is left untouched for the procedure to fill.
                    case "@RETURN_VALUE":
                        break;
                    default:
                        // Unmatched parameters get null when nullable, otherwise an empty string.
                        // Every parameter is then logged at debug level with its final value.
                        logX.Info("Unknown SQLInput Parameter Name: " + sqlParm.ParameterName);
                        if (sqlParm.IsNullable)
                            sqlParm.Value = null;
                        else
                            sqlParm.Value = "";
                        break;
                }
                logX.DebugFormat("{0} = {1}", sqlParm.ParameterName, sqlParm.Value);
            }			
		}

        /// <summary>
        /// CompareTo is case-sensitive, so only these exact upper-case words count as bad. A null
        /// Status throws NullReferenceException rather than returning false.
        /// </summary>
        public bool isDBStatusBad()
        {
            // see http://msdn.microsoft.com/en-us/library/ms190156.aspx for details
            if (Status.CompareTo("OFFLINE") == 0 ||
                Status.CompareTo("SUSPECT") == 0 ||
                Status.CompareTo("EMERGENCY") == 0 ||
                Status.CompareTo("RESTORING") == 0 ||
                Status.CompareTo("RECOVERING") == 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns true only for SINGLE_USER. Every other access mode, and any other spelling,
        /// counts as acceptable, while a null UserAccess throws.
        /// </summary>
        public bool isDBUserAccessBad()
        {
            // see http://msdn.microsoft.com/en-us/library/ms190156.aspx for details
            if (UserAccess.CompareTo("SINGLE_USER") == 0)
            {
                return true;
            }
            return false;
        }

        public override SPAlert CreateAlert(int SPFarmID, SPMetricThreshold mt, CoreGlobals.MonitoredStateFlags Severity, float value)
        {

            // The base class builds the alert. This override adds the server id, a combined
            // instance name and database-specific heading and message text.
            SPAlert spAlert = base.CreateAlert(SPFarmID, mt, Severity, value);
            spAlert.SPServerID = AlertServer.SPServerID;
            // The instance name combines server, SQL instance and database through
            // CreateDynamicSqlInstanceName, so alerts for different databases on one server stay
            // distinct.
            spAlert.Instance = Service.Jobs.GatherOneServerPerfMetrics.CreateDynamicSqlInstanceName(AlertServer.ServerName, SqlInstance, DBName);

            // update the Higher/Lower limit portion of the message
            SPMetricMetaDataMessage metaMsg = MetricCache.Instance.FindMetricMessage(mt.Metric, 0);
            SPMetricInfo mi = MetricCache.Instance.FindMetricInfo(mt.Metric);
            spAlert.MetricName = mi.Name;
            string msgHeading, msgBody;
            metaMsg.UpdateMessageTemplate(Severity, mi.Type, out msgHeading, out msgBody);

            // Metric - 31128, 31129, 31130, 31131, 31132, 31133, 31135
            // AlertVal - 0, 1


            if ((mt.Metric == (int)CoreGlobals.SQLDatabase_Perf_Counters.IsAutoCreateStatistics) || 
                (mt.Metric == (int)CoreGlobals.SQLDatabase_Perf_Counters.IsAutoShrink) ||
                (mt.Metric == (int)CoreGlobals.SQLDatabase_Perf_Counters.IsAutoUpdateStatistics) ||
                (mt.Metric == (int)CoreGlobals.SQLDatabase_Perf_Counters.IsInStandby) ||
                (mt.Metric == (int)CoreGlobals.SQLDatabase_Perf_Counters.UserAccess) ||
                (mt.Metric == (int)CoreGlobals.SQLDatabase_Perf_Counters.RecoveryModel) ||
                (mt.Metric == (int)CoreGlobals.SQLDatabase_Perf_Counters.FragCollectionSucceeded))
            {
                // Bool metric
                string onVal = "";
                // For these seven flag-like metrics, the value shows as On when it equals 1 and
                // Off for anything else. For example, IsAutoShrink at 1 reads "On" and at 0 reads
                // "Off".
                if (spAlert.Value == 1)
                {
                    onVal = "On";
                }
                else
                {
                    onVal = "Off";
                }

                spAlert.Heading = string.Format(msgHeading, AlertServer.ServerName, onVal, spAlert.Instance);
                spAlert.Message = string.Format(msgBody, AlertServer.ServerName, onVal, spAlert.Instance);
            }
            else
            {
                // Every other metric shows its number formatted to the metric's
                // DisplayDecimalPlaces.
                spAlert.Heading = string.Format(msgHeading, AlertServer.ServerName, SPMetricInfo.GetFormattedValue(spAlert.Value, mi.DisplayDecimalPlaces), spAlert.Instance);
                spAlert.Message = string.Format(msgBody, AlertServer.ServerName, SPMetricInfo.GetFormattedValue(spAlert.Value, mi.DisplayDecimalPlaces), spAlert.Instance);
            }

            // special message in the case of collection failure
            if (value == 1)
            {
                // Only FragCollectionSucceeded has extra failure text, and it is added only when
                // the passed value is 1. Any other metric leaves collectionFailureEx null, so
                // nothing is appended.
                string collectionFailureEx = null;
                switch (mt.Metric)
                {                    
                    case (int)CoreGlobals.SQLDatabase_Perf_Counters.FragCollectionSucceeded:
                        collectionFailureEx = String.Format("Server {0}, Instance {1}, Database {2} - Fragmentation query failed with: {3}", 
                            AlertServer.ServerName, SqlInstance, DBName, FragCollectionError);
                        break;
                }
                if (!String.IsNullOrEmpty(collectionFailureEx))
                {
                    spAlert.Message += "\n\n" + collectionFailureEx;
                }
            }

            // Metric comments, when present, come last, after a blank line following any failure
            // text.
            if (!String.IsNullOrEmpty(mi.Comments))
            {
                spAlert.Message += "\n\n" + mi.Comments;
            }
            return spAlert;
        }

        public override bool FindAlertOutliers(SPMetricThreshold mt, float threshold)
        {
            // The repository searches for rows of this same server, instance and database that
            // crossed the threshold within DelayMinutes for this metric.
            List<SPSQLInstanceDB> outlierList = Service.Helpers.RepositoryHelper.GetSPAlerts_WaitingPeriod_Outliers_SPSQLInstanceDB(SPServerID,
                SqlInstance, DBName, mt.DelayMinutes, threshold, mt.Metric);

            if (outlierList.Count > 0)
            {
                // The log treats the first element as the most recent and the last as the
                // earliest, so the list is expected newest first.
                SPDataObject.logX.VerboseFormat("Found outliers for our metric, instance, and threshold within our DelayMinutes ({0}) waiting period.  The earliest is ({1}) and the most recent is ({2}).",
                    mt.DelayMinutes, outlierList[outlierList.Count - 1].UTCCollectionDateTime, outlierList[0].UTCCollectionDateTime);
                return true;
            }
            return false;
        }
    }

    public class SPSQLInstanceDBComparerByName : Comparer<SPSQLInstanceDB>
    {
        public override int Compare(SPSQLInstanceDB x, SPSQLInstanceDB y)
        {
            // String.Compare is culture-aware and case-sensitive. A null DBName sorts before any
            // text, but a null record throws NullReferenceException.
            return String.Compare(x.DBName, y.DBName);
        }
    }

    /// <summary>
    /// Represents a single SQL Instance along with many of its details.
    /// </summary>
	[Serializable]
    public class SPSQLInstance : SPDataObject
    {
        /// <summary>
        /// Instance-level counterpart of the database record, with the same key fields plus the SQL
        /// version.
        /// </summary>
        public DateTime UTCCollectionDateTime = SPDataObject.MinDateTime();
        public int SPServerID = 0;
        public string SqlInstance = "";
        public string SqlConnArgs = "";
        public string SqlVersion = "";

        #region Clustering
        public bool isClustered;	// does the server that collected the data think this box is clustered?
        public bool isPassiveNode;	// is the server that collected the data the active node?
        #endregion

        /// <summary>
        /// Unlike SPSQLInstanceDB.ReadDataReader, this reader always expects isClustered and
        /// isPassiveNode columns. It throws if either is missing or NULL.
        /// </summary>
        public static SPSQLInstance ReadDataReader(System.Data.SqlClient.SqlDataReader dataReader)
        {
            SPSQLInstance spi = new SPSQLInstance();
            spi.SPServerID = (int)dataReader["SPServerID"];
            spi.UTCCollectionDateTime = (DateTime)dataReader["UTCCollectionDateTime"];
            spi.SqlInstance = (string)dataReader["SqlInstance"];
            spi.SqlConnArgs = SPDataObject.getNullableString(dataReader, "SqlConnArgs", null);
            spi.SqlVersion = (string)dataReader["SqlVersion"];

            #region Clustering
            spi.isClustered = (bool)dataReader["isClustered"];
            spi.isPassiveNode = (bool)dataReader["isPassiveNode"];
            #endregion
            return spi;
        }

		public override void LogLoadInsertParms(System.Data.SqlClient.SqlParameter[] parameters, Logger logX)
		{
			// All seven fields, including both cluster flags, are written. Any other parameter
			// name is logged and blanked the same way as in the database record.
			foreach (System.Data.SqlClient.SqlParameter sqlParm in parameters)
			{
				switch (sqlParm.ParameterName)
				{
					case "@SPServerID":
						sqlParm.Value = this.SPServerID;
						break;
                    case "@UTCCollectionDateTime":
						sqlParm.Value = this.UTCCollectionDateTime;
						break;
					case "@SqlInstance":
						sqlParm.Value = this.SqlInstance;
						break;
					case "@SqlConnArgs":
						sqlParm.Value = this.SqlConnArgs;
						break;
					case "@SqlVersion":
						sqlParm.Value = this.SqlVersion;
						break;
                    case "@isClustered":
                        sqlParm.Value = this.isClustered;
                        break;
                    case "@isPassiveNode":
                        sqlParm.Value = this.isPassiveNode;
                        break;
					case "@RETURN_VALUE":
						break;
					default:
						logX.Info("Unknown SQLInput Parameter Name: " + sqlParm.ParameterName);
						if (sqlParm.IsNullable)
							sqlParm.Value = null;
						else
							sqlParm.Value = "";
						break;
				}
				logX.DebugFormat("{0} = {1}", sqlParm.ParameterName, sqlParm.Value);
			}			
		}
    }
 }
