/*
 * Holds one site collection's stored row with its aggregate counts and sizes, plus status fields
 * that are filled in on demand rather than from the database. ReadDataReader maps a result row
 * onto the fields, ReadDataReader2 adds the 30-day size and growth columns, and LogLoadInsertParms
 * fills stored-procedure parameters by matching names to the same fields. CheckContentSummaryStats
 * combines the latest stored stats with the scheduler's view of the gathering job for the owning
 * farm. DeleteThisSiteCollection cascades deletion to the sites, leaves a zeroed stats row and
 * marks the collection deleted, and CreateAlert builds alerts named by SCName.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Jobs;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Service;using BBS.TracerX;
namespace Melretro.SharePoint.DiagnosticManager.CoreServices.Objects
{
    [Serializable]
    public class SPSiteCollection : SPDataObject
    {
        #region database fields
        public int SCID;
        public string SiteCollectionGUID = "";
        public string WebAppID = "";
        public string URL = "/";
        public string DBName = "";
        public string DBGuid = "";
        public DateTime Created = MinDateTime();
        public int SiteCount;
        public int ListCount;
        public int ListItemCount;
        public int LibraryCount;
        public int FolderCount;
        public int DocumentCount;
        public long DocumentSize;
        public int VersionCount;
        public long VersionSize;
        public bool IsDeleted;
        public DateTime DeletedWhen = MinDateTime();
        #endregion database fields

        #region extended attributes
        // These are not loaded from the database.  We have to initialize them
        // when we need them.
        public long Size30DaysAgo;
        /// <summary>
        /// Never negative: ReadDataReader2 turns a null or negative stored value into 0.
        /// </summary>
        public double SizeGrowth;
        public bool csHasRun;
        public bool csIsRunningNow;
        public bool csServerQuerySucceeded;
        public string csErrorMessage = "";
        public bool csIncomplete;
        public DateTime csUTCCollectionDateTime;
        /// <summary>
        /// Display name used for every alert built by CreateAlert; must be set before alerts are
        /// created, because it is not read from the database.
        /// </summary>
        public string SCName = "";
        #endregion extended attributes

        #region custom methods

        public static SPSiteCollection ReadDataReader(SqlDataReader dataReader)
        {
            // SCID, SiteCollectionGUID, WebAppID, URL and IsDeleted are cast directly and must be
            // non-null in the row; the rest use helpers with fallbacks.
            SPSiteCollection sc = new SPSiteCollection
                {
                    SCID = (int)dataReader["SCID"],
                    SiteCollectionGUID = (string)dataReader["SiteCollectionGUID"],
                    WebAppID = (string)dataReader["WebAppID"],
                    URL = (string)dataReader["URL"],
                    DBName = getNullableString(dataReader, "DBName", ""),
                    DBGuid = getNullableString(dataReader, "DBGuid", ""),
                    Created = getNullableDateTime(dataReader, "Created", MinDateTime()),
                    SiteCount = getNullableInt(dataReader, "SiteCount", 0),
                    ListCount = getNullableInt(dataReader, "ListCount", 0),
                    ListItemCount = getNullableInt(dataReader, "ListItemCount", 0),
                    LibraryCount = getNullableInt(dataReader, "LibraryCount", 0),
                    FolderCount = getNullableInt(dataReader, "FolderCount", 0),
                    DocumentCount = getNullableInt(dataReader, "DocumentCount", 0),
                    DocumentSize = getNullableInt64(dataReader, "DocumentSize", 0),
                    VersionCount = getNullableInt(dataReader, "VersionCount", 0),
                    VersionSize = getNullableInt64(dataReader, "VersionSize", 0),
                    IsDeleted = (bool)dataReader["IsDeleted"],
                    DeletedWhen = getNullableDateTime(dataReader, "DeletedWhen", MinDateTime())
                };
            return sc;
        }

        public static SPSiteCollection ReadDataReader2(SqlDataReader dataReader)
        {
            SPSiteCollection sc = ReadDataReader(dataReader);
            // Size30DaysAgo is cast straight to long, so the column must be non-null and of a
            // bigint-compatible type.
            sc.Size30DaysAgo = (long)dataReader["Size30DaysAgo"];
            if (dataReader.IsDBNull(dataReader.GetOrdinal("SizeGrowth")))
            {
                sc.SizeGrowth = 0.0;
            }
            else
            {
                // The column arrives as decimal and is converted to double.
                sc.SizeGrowth = (double)(decimal)dataReader["SizeGrowth"];
            }
            // Shrinking collections report zero growth; for example a stored value of -3.5 becomes
            // 0.0.
            if (sc.SizeGrowth < 0.0)
            {
                sc.SizeGrowth = 0.0;
            }
            return sc;
        }

        public override void LogLoadInsertParms(SqlParameter[] parameters, Logger logX)
        {
            foreach (SqlParameter sqlParm in parameters)
            {
                switch (sqlParm.ParameterName)
                {
                    #region standard objects
                    case "@SCID": sqlParm.Value = SCID; break;
                    case "@SiteCollectionGUID": sqlParm.Value = SiteCollectionGUID; break;
                    case "@WebAppID": sqlParm.Value = WebAppID; break;
                    case "@URL": sqlParm.Value = URL; break;
                    case "@DBName": sqlParm.Value = DBName; break;
                    case "@DBGuid": sqlParm.Value = DBGuid; break;
                    case "@Created": sqlParm.Value = Created; break;
                    case "@SiteCount": sqlParm.Value = SiteCount; break;
                    case "@ListCount": sqlParm.Value = ListCount; break;
                    case "@ListItemCount": sqlParm.Value = ListItemCount; break;
                    case "@LibraryCount": sqlParm.Value = LibraryCount; break;
                    case "@FolderCount": sqlParm.Value = FolderCount; break;
                    case "@DocumentCount": sqlParm.Value = DocumentCount; break;
                    case "@DocumentSize": sqlParm.Value = DocumentSize; break;
                    case "@VersionCount": sqlParm.Value = VersionCount; break;
                    case "@VersionSize": sqlParm.Value = VersionSize; break;
                    case "@IsDeleted": sqlParm.Value = IsDeleted; break;
                    case "@DeletedWhen": sqlParm.Value = DeletedWhen; break;
                    #endregion standard objects

                    case "@RETURN_VALUE": break;

                    default:
                        {
                            logX.Info("Unknown SQLInput Parameter Name: " + sqlParm.ParameterName);
                            if (sqlParm.IsNullable == true)
                            {
                                sqlParm.Value = null;
                            }
                            else
                            {
                                sqlParm.Value = "";
                            }
                            break;
                        }
                }
                logX.DebugFormat("{0} = {1}", sqlParm.ParameterName, sqlParm.Value);
            }
        }

        /// <summary>
        /// Fills the cs* status fields. Only the first stats row returned is used; when there is
        /// none, csHasRun and the other stats fields keep their current values.
        /// </summary>
        public void CheckContentSummaryStats()
        {
            List<SPSiteCollectionStats> ssList = RepositoryHelper.GetSPSiteCollectionStats_bySCID_wMax(SCID, 1);
            if (ssList.Count != 0)
            {
                csHasRun = true;
                csServerQuerySucceeded = ssList[0].ServerQuerySucceeded;
                csErrorMessage = ssList[0].ErrorMessage;
                csIncomplete = ssList[0].Incomplete;
                csUTCCollectionDateTime = ssList[0].UTCCollectionDateTime;
            }
            SPWebApplication wa = RepositoryHelper.GetSPWebApplication(WebAppID);
            // A job object for the owning farm is built only to ask the scheduler whether that
            // farm's gather job is running and when it last ran.
            GatherSiteData job = new GatherSiteData(wa.SPFarmID);
            csIsRunningNow = ServiceEngine.Instance.Scheduler.IsJobRunning(job);
            // A running job is reported as not running when the newest stats are no older than the
            // job's last run time, since that run has already produced results for this
            // collection.
            if (csIsRunningNow && ssList.Count != 0 && ssList[0].UTCCollectionDateTime >= job.lastTimeRun())
            {
                csIsRunningNow = false;
            }
        }

        /// <summary>
        /// Each child site is deleted first, then the summary is reset and alerts cleared, and
        /// finally the collection itself is marked deleted and written back.
        /// </summary>
        public void DeleteThisSiteCollection()
        {
            List<SPSite> sites = RepositoryHelper.GetSPSites(SCID);
            foreach (SPSite ss in sites)
            {
                ss.DeleteThisSite();
            }
            // get rid of summary data, but write out an empty one first, so the next gatherer running will
            // have something to start with
            RepositoryHelper.InsertSPSiteCollectionStats(new SPSiteCollectionStats
                {
                    SCID = SCID,
                    SiteCollectionGUID = SiteCollectionGUID,
                    UTCCollectionDateTime = DateTime.UtcNow,
                    DocumentCount = 0,
                    DocumentSize = 0,
                    VersionCount = 0,
                    VersionSize = 0,
                    FolderCount = 0,
                    LibraryCount = 0,
                    ListCount = 0,
                    ListItemCount = 0,
                    SiteCount = 0
                });

            // destroy the alerts too
            RepositoryHelper.ClearSPSiteCollectionAlerts(SCID);

            // Rather than physically delete the site collection, mark it as deleted, and update it
            IsDeleted = true;
            // Marked deleted with a UTC timestamp and saved through AddSPSiteCollection instead of
            // removing the row.
            DeletedWhen = DateTime.UtcNow;
            RepositoryHelper.AddSPSiteCollection(this);
        }
        #endregion custom methods

        #region alert methods

        // Create a new alert for this instance.  Caller provides additional info if needed
        public override SPAlert CreateAlert(int SPFarmID, SPMetricThreshold mt, CoreGlobals.MonitoredStateFlags Severity, float value)
        {
            // Only WebAppID and SCID are set as location keys, since a site collection sits above
            // sites and lists.
            SPAlert alert = base.CreateAlert(SPFarmID, mt, Severity, value);
            alert.Instance = SCName;
            alert.WebAppID = WebAppID;
            alert.SCID = SCID;

            SPMetricMetaDataMessage mmd = MetricCache.Instance.FindMetricMessage(mt.Metric, 0);
            SPMetricInfo mInfo = MetricCache.Instance.FindMetricInfo(mt.Metric);
            alert.MetricName = mInfo.Name;
            string heading,msg;
            mmd.UpdateMessageTemplate(Severity, mInfo.Type, out heading, out msg);

            // SCName fills both {0} and {2}, so templates that expect two different identifiers
            // show the same name twice.
            alert.Heading = String.Format(heading, SCName, SPMetricInfo.GetFormattedValue(alert.Value, mInfo.DisplayDecimalPlaces), SCName);
            alert.Message = String.Format(msg, SCName, SPMetricInfo.GetFormattedValue(alert.Value, mInfo.DisplayDecimalPlaces), SCName);
            if (!String.IsNullOrEmpty(mInfo.Comments))
            {
                alert.Message += "\n\n" + mInfo.Comments;
            }
            return alert;
        }

        /// <summary>
        /// Site collections never report outliers.
        /// </summary>
        public override Boolean FindAlertOutliers(SPMetricThreshold mt, float threshold)
        {
            return false;
        }
        #endregion alert methods
    }
}
