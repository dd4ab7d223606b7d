/*
 * Reads SQL database file statistics and monitored SharePoint page records from the repository by
 * calling named stored procedures. Each method builds an InputParamsMapper closure over its own
 * arguments and passes it, with the procedure name, to GetSPDataObjectList, or to
 * GetSPDataObjectDataSet for the report query. Each mapper writes its arguments into the parameter
 * array by position, starting at index 1, and logs them through logX. List methods supply a
 * per-row callback that converts the current reader row into an object and appends it to a
 * captured list. The monitored-page-with-alerts query also groups joined rows by page ID, builds
 * alert summaries for each page, and sorts the pages by title.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Objects;
using BBS.TracerX;


namespace Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers
{
    static public partial class RepositoryHelper
    {
        #region Return List<SPSQLInstanceDB>

        /// <summary>
        /// Return a List<SPSQLInstanceDB> for a given SPFarmID & SPType.
        /// </summary>
        public static List<SPSQLInstanceDB> GetSPSQLInstanceDB_bySPFarmID_SPType(int SPFarmID, string SPType, DateTime AsOfUTC)
        {
            // Disposing the CallEnder when the using block ends closes the debug call scope, and
            // it does so even when the query throws.
            using (BBS.TracerX.Logger.CallEnder logCaller = logX.DebugCall())
            {
                // The row callback below captures this list and fills it while rows are read, so a
                // result set with no rows returns an empty list, not null.
                List<SPSQLInstanceDB> ret = new List<SPSQLInstanceDB>();

                // The name is passed straight to the data helper, so it has to match the procedure
                // name in the repository database exactly.
                string SPSQLInstanceDB_StoredProcedure = "p_GetSPSQLInstanceDB_bySPFarmID_SPType";
                // The closure captures the method arguments and runs when GetSPDataObjectList
                // prepares the command. Index 0 is never written here, and the values start at
                // index 1.
                InputParamsMapper mapper = delegate(SqlParameter[] parameters, BBS.TracerX.Logger log)
                {
                    //SPFarmID, SPType, AsOfUTC
                    logX.DebugFormat("SPFarmID = {0}", SPFarmID);
                    // logX is the logger these lines write to. The log argument passed to the
                    // delegate is not used.
                    logX.DebugFormat("SPType = {0}", SPType);
                    logX.DebugFormat("AsOfUTC = {0}", AsOfUTC);

                    // The assignments are positional: index 1 is SPFarmID, 2 is SPType and 3 is
                    // AsOfUTC. If the procedure's parameter order changes, these indexes must
                    // change with it, or values reach the wrong parameters.
                    parameters[1].Value = SPFarmID;
                    parameters[2].Value = SPType;
                    parameters[3].Value = AsOfUTC;
                };

                //Get objects
                GetSPDataObjectList(SPSQLInstanceDB_StoredProcedure, mapper, delegate(SqlDataReader dataReader)
                {
                    // This runs once per row, so the list keeps the order in which the procedure
                    // returns rows.
                    ret.Add(SPSQLInstanceDB.ReadDataReader(dataReader));
                });

                // The list is complete by this point, because GetSPDataObjectList has finished
                // reading all rows before control returns here.
                return ret;
            }
        }

        /// <summary>
        /// This reads SQL instance database rows for one web application. It passes no AsOfUTC
        /// cut-off, so rows are not limited to one point in time. WebAppID is a string, unlike the
        /// integer farm and server IDs.
        /// </summary>
        public static List<SPSQLInstanceDB> GetSPSQLInstanceDB_byWebAppID_OverTime(string WebAppID)
        {
            using (BBS.TracerX.Logger.CallEnder logCaller = logX.DebugCall())
            {
                List<SPSQLInstanceDB> ret = new List<SPSQLInstanceDB>();

                string SPSQLInstanceDB_StoredProcedure = "p_GetSPSQLInstanceDB_byWebAppID_OverTime";
                // Only index 1 is set here, so the procedure takes a single input value after slot
                // 0.
                InputParamsMapper mapper = delegate(SqlParameter[] parameters, BBS.TracerX.Logger log)
                {
                    logX.DebugFormat("WebAppID = {0}", WebAppID);

                    parameters[1].Value = WebAppID;
                };

                //Get objects
                GetSPDataObjectList(SPSQLInstanceDB_StoredProcedure, mapper, delegate(SqlDataReader dataReader)
                {
                    ret.Add(SPSQLInstanceDB.ReadDataReader(dataReader));
                });

                return ret;
            }
        }
        #endregion 

        #region Return GetSPSQLInstanceDBFile_bySPServerID
        /// <summary>
        /// Return a List<SPSQLInstanceDBFile> for a given SPServerID.
        /// </summary>
        public static List<SPSQLInstanceDBFile> GetSPSQLInstanceDBFile_bySPServerID(int SPServerID, DateTime AsOfUTC)
        {
            using (BBS.TracerX.Logger.CallEnder logCaller = logX.DebugCall())
            {
                List<SPSQLInstanceDBFile> ret = new List<SPSQLInstanceDBFile>();

                // The local name matches the instance-DB methods, but this procedure returns
                // database file statistics, and its rows are read as SPSQLInstanceDBFile.
                string SPSQLInstanceDB_StoredProcedure = "p_GetSPSQLDatabaseFileStats_bySPServerID";
                InputParamsMapper mapper = delegate(SqlParameter[] parameters, BBS.TracerX.Logger log)
                {
                    logX.DebugFormat("SPServerID = {0}", SPServerID);
                    logX.DebugFormat("AsOfUTC = {0}", AsOfUTC);

                    // Index 1 is SPServerID and index 2 is AsOfUTC. This is the shortest
                    // positional layout among the file-statistic queries.
                    parameters[1].Value = SPServerID;
                    parameters[2].Value = AsOfUTC;
                };

                //Get objects
                GetSPDataObjectList(SPSQLInstanceDB_StoredProcedure, mapper, delegate(SqlDataReader dataReader)
                {
                    ret.Add(SPSQLInstanceDBFile.ReadDataReader(dataReader));
                });

                return ret;
            }
        }

        /// <summary>
        /// Return a List<SPSQLInstanceDBFile> for a given SPServerID and SqlInstance.
        /// </summary>
        public static List<SPSQLInstanceDBFile> GetSPSQLInstanceDBFile_bySPServerID_Instance(int SPServerID, string SqlInstance,  DateTime AsOfUTC)
        {
            using (BBS.TracerX.Logger.CallEnder logCaller = logX.DebugCall())
            {
                List<SPSQLInstanceDBFile> ret = new List<SPSQLInstanceDBFile>();

                // This adds a SqlInstance filter to the by-server query, so AsOfUTC moves from
                // index 2 to index 3.
                string SPSQLInstanceDB_StoredProcedure = "p_GetSPSQLDatabaseFileStats_bySPServerID_Instance";
                InputParamsMapper mapper = delegate(SqlParameter[] parameters, BBS.TracerX.Logger log)
                {
                    logX.DebugFormat("SPServerID = {0}", SPServerID);
                    logX.DebugFormat("SqlInstance = {0}", SqlInstance);
                    logX.DebugFormat("AsOfUTC = {0}", AsOfUTC);

                    parameters[1].Value = SPServerID;
                    parameters[2].Value = SqlInstance;
                    parameters[3].Value = AsOfUTC;
                };

                //Get objects
                GetSPDataObjectList(SPSQLInstanceDB_StoredProcedure, mapper, delegate(SqlDataReader dataReader)
                {
                    ret.Add(SPSQLInstanceDBFile.ReadDataReader(dataReader));
                });

                return ret;
            }
        }

        /// <summary>
        /// Return a List<SPSQLInstanceDBFile> for a given SPServerID and FilePathFilter.
        /// </summary>
        public static List<SPSQLInstanceDBFile> GetSPSQLInstanceDBFile_bySPServerID_FilePathFilter(int SPServerID, string FilePathFilter, DateTime AsOfUTC)
        {
            using (BBS.TracerX.Logger.CallEnder logCaller = logX.DebugCall())
            {
                List<SPSQLInstanceDBFile> ret = new List<SPSQLInstanceDBFile>();

                // This is the one file-statistic procedure whose rows are converted by
                // ReadDataReader2 instead of ReadDataReader. Keep the procedure and the reader
                // method in step when either one changes.
                string SPSQLInstanceDB_StoredProcedure = "p_GetSPSQLDatabaseFileStats_bySPServerID_FilePathFilter";
                InputParamsMapper mapper = delegate(SqlParameter[] parameters, BBS.TracerX.Logger log)
                {
                    logX.DebugFormat("SPServerID = {0}", SPServerID);
                    logX.DebugFormat("FilePathFilter = {0}", FilePathFilter);
                    logX.DebugFormat("AsOfUTC = {0}", AsOfUTC);

                    parameters[1].Value = SPServerID;
                    // FilePathFilter is forwarded unchanged. Any matching rules, such as wildcards
                    // or prefixes, are applied by the procedure, not here.
                    parameters[2].Value = FilePathFilter;
                    parameters[3].Value = AsOfUTC;
                };

                //Get objects
                GetSPDataObjectList(SPSQLInstanceDB_StoredProcedure, mapper, delegate(SqlDataReader dataReader)
                {
                    // ReadDataReader2 must match the column set this procedure returns. Switching
                    // to ReadDataReader would tie it to the other file queries' columns.
                    ret.Add(SPSQLInstanceDBFile.ReadDataReader2(dataReader));
                });

                return ret;
            }
        }

        /// <summary>
        /// Return a List<SPSQLInstanceDBFile> for a given SPServerID and SqlInstance and DB Name.
        /// </summary>
        public static List<SPSQLInstanceDBFile> GetSPSQLInstanceDBFile_bySPServerID_Instance_DB(int SPServerID, string SqlInstance, string DBName, DateTime AsOfUTC)
        {
            using (BBS.TracerX.Logger.CallEnder logCaller = logX.DebugCall())
            {
                List<SPSQLInstanceDBFile> ret = new List<SPSQLInstanceDBFile>();

                // This narrows the query by server, instance and database name together, and it
                // takes the most filters of the as-of file queries.
                string SPSQLInstanceDB_StoredProcedure = "p_GetSPSQLDatabaseFileStats_bySPServerID_Instance_DB";
                InputParamsMapper mapper = delegate(SqlParameter[] parameters, BBS.TracerX.Logger log)
                {
                    logX.DebugFormat("SPServerID = {0}", SPServerID);
                    logX.DebugFormat("SqlInstance = {0}", SqlInstance);
                    logX.DebugFormat("DBName = {0}", DBName);
                    logX.DebugFormat("AsOfUTC = {0}", AsOfUTC);

                    // The four values fill indexes 1 to 4, with AsOfUTC last at index 4, one
                    // position later than in the instance-only query.
                    parameters[1].Value = SPServerID;
                    parameters[2].Value = SqlInstance;
                    parameters[3].Value = DBName;
                    parameters[4].Value = AsOfUTC;
                };

                //Get objects
                GetSPDataObjectList(SPSQLInstanceDB_StoredProcedure, mapper, delegate(SqlDataReader dataReader)
                {
                    ret.Add(SPSQLInstanceDBFile.ReadDataReader(dataReader));
                });

                return ret;
            }
        }
        #endregion
        #region Return GetSPSQLInstanceDBFile_bySPServerID_Instance_DB_OverTime

        /// <summary>
        /// Return a List<SPSQLInstanceDBFile> for a given SPServerID/SqlInstance/DBName/FileName.
        /// This is a query for the detailed database metric page.
        /// </summary>
        public static List<SPSQLInstanceDBFile> GetSPSQLInstanceDBFile_bySPServerID_Instance_DB_File_OverTime(int SPServerID, string SqlInstance, string DBName, string FileName)
        {
            // This is the over-time variant. It has no AsOfUTC, so it returns a file's rows across
            // time for the detailed metric page, identified by server, instance, database and file
            // name.
            using (BBS.TracerX.Logger.CallEnder logCaller = logX.DebugCall())
            {
                List<SPSQLInstanceDBFile> ret = new List<SPSQLInstanceDBFile>();

                string SPSQLInstanceDB_StoredProcedure = "p_GetSPSQLDatabaseFileStats_bySPServerID_Instance_DB_File_OverTime";
                InputParamsMapper mapper = delegate(SqlParameter[] parameters, BBS.TracerX.Logger log)
                {
                    logX.DebugFormat("SPServerID = {0}", SPServerID);
                    logX.DebugFormat("SqlInstance = {0}", SqlInstance);
                    logX.DebugFormat("DBName = {0}", DBName);
                    logX.DebugFormat("FileName = {0}", FileName);

                    // FileName takes index 4, the slot that AsOfUTC uses in the as-of database
                    // query. The two methods are not interchangeable.
                    parameters[1].Value = SPServerID;
                    parameters[2].Value = SqlInstance;
                    parameters[3].Value = DBName;
                    parameters[4].Value = FileName;
                };

                //Get objects
                GetSPDataObjectList(SPSQLInstanceDB_StoredProcedure, mapper, delegate(SqlDataReader dataReader)
                {
                    ret.Add(SPSQLInstanceDBFile.ReadDataReader(dataReader));
                });

                return ret;
            }
        }
        #endregion

        #region Return DataSets

        /// <summary>
        /// Gets the SPSQLInstanceDBFile records in a format ready for reports.
        /// </summary>
        public static DataSet GetSPSQLInstanceDBFile_bySPServerID_Instance_DB_File_ForReports(int SPServerID, string SqlInstance, string DBName, string FileName, DateTime startDate, DateTime endDate, int UTCOffset, int interval)
        {
            using (BBS.TracerX.Logger.CallEnder logCaller = logX.DebugCall())
            {
                // The DataSet helper assigns this through its out parameter, so it is not
                // initialised here.
                DataSet result;

                // The report procedure takes eight inputs, at indexes 1 to 8, which is more than
                // any list query here.
                string SPSQLInstanceDB_StoredProcedure = "p_GetSPSQLDatabaseFileStats_bySPServerID_Instance_DB_File_ForReports";
                InputParamsMapper mapper = delegate(SqlParameter[] parameters, BBS.TracerX.Logger log)
                {
                    logX.DebugFormat("SPServerID = {0}", SPServerID);
                    logX.DebugFormat("SqlInstance = {0}", SqlInstance);
                    logX.DebugFormat("DBName = {0}", DBName);
                    logX.DebugFormat("FileName = {0}", FileName);
                    logX.DebugFormat("startDate = {0}", startDate);
                    logX.DebugFormat("endDate = {0}", endDate);
                    logX.DebugFormat("UTCOffset = {0}", UTCOffset);
                    logX.DebugFormat("interval = {0}", interval);

                    
                    // The identifiers fill indexes 1 to 4 in the same order as the over-time
                    // query, and the report settings follow at 5 to 8.
                    parameters[1].Value = SPServerID;
                    parameters[2].Value = SqlInstance;
                    parameters[3].Value = DBName;
                    parameters[4].Value = FileName;
                    // The date range, UTCOffset and interval are forwarded without checks. A
                    // startDate later than endDate, or an interval of zero, goes to the procedure
                    // as-is.
                    parameters[5].Value = startDate;
                    parameters[6].Value = endDate;
                    parameters[7].Value = UTCOffset;
                    parameters[8].Value = interval;
                };

                //Get dataset
                GetSPDataObjectDataSet(SPSQLInstanceDB_StoredProcedure, mapper, out result);

                // Whatever DataSet the helper assigned through the out parameter is returned
                // as-is.
                return result;
            }
        }
        #endregion

        #region Return List<SPMonitoredPage>

        /// <summary>
        /// Return List<SPMonitoredPage> for all Servers in repository.
        /// </summary>
        public static List<SPMonitoredPage> GetSPMonitoredPages()
        {
            using (BBS.TracerX.Logger.CallEnder logCaller = logX.DebugCall())
            {
                List<SPMonitoredPage> ret = new List<SPMonitoredPage>();

                // The mapper is null, so this method assigns no parameter values and the procedure
                // is called with no filters. The procedure name comes from a class-level member
                // rather than a local string.
                GetSPDataObjectList(GetSPMonitoredPages_StoredProcedure, (InputParamsMapper)null, delegate(SqlDataReader dataReader)
                {
                    // Rows are converted with the same SPMonitoredPage.ReadDataReader used by
                    // every page query in this file, so all of them must return columns it can
                    // read.
                    ret.Add(SPMonitoredPage.ReadDataReader(dataReader));
                });

                return ret;
            }
        }

        /// <summary>
        /// Return List<SPMonitoredPage> for a given SPFarmID.
        /// </summary>
        public static List<SPMonitoredPage> GetSPMonitoredPages_byFarmID(int SPFarmID)
        {
            using (BBS.TracerX.Logger.CallEnder logCaller = logX.DebugCall())
            {
                List<SPMonitoredPage> ret = new List<SPMonitoredPage>();

                // Only index 1 is set, with the farm ID.
                InputParamsMapper mapper = delegate(SqlParameter[] parameters, BBS.TracerX.Logger log)
                {
                    //SPFarmID
                    logX.DebugFormat("SPFarmID = {0}", SPFarmID);

                    parameters[1].Value = SPFarmID;
                };

                //Get objects
                GetSPDataObjectList(GetSPMonitoredPages_byFarmID_StoredProcedure, mapper, delegate(SqlDataReader dataReader)
                {
                    ret.Add(SPMonitoredPage.ReadDataReader(dataReader));
                });

                return ret;
            }
        }

        /// <summary>
        /// Return List<SPMonitoredPage> for a given WebAppID.
        /// </summary>
        public static List<SPMonitoredPage> GetSPMonitoredPages_byWebApp(string WebAppID)
        {
            using (BBS.TracerX.Logger.CallEnder logCaller = logX.DebugCall())
            {
                List<SPMonitoredPage> ret = new List<SPMonitoredPage>();

                string GetSPMonitoredPages_byWebApp_StoredProcedure = "p_GetSPMonitoredPages_byWebApp";
                InputParamsMapper mapper = delegate(SqlParameter[] parameters, BBS.TracerX.Logger log)
                {
                    logX.DebugFormat("WebAppID = {0}", WebAppID);

                    // The string WebAppID goes into index 1 unchanged.
                    parameters[1].Value = WebAppID;
                };

                //Get objects
                GetSPDataObjectList(GetSPMonitoredPages_byWebApp_StoredProcedure, mapper, delegate(SqlDataReader dataReader)
                {
                    ret.Add(SPMonitoredPage.ReadDataReader(dataReader));
                });


                return ret;
            }
        }

        /// <summary>
        /// Return List<SPMonitoredPage> for a given site collection.
        /// </summary>
        public static List<SPMonitoredPage> GetSPMonitoredPages_bySiteCollection(int SCID)
        {
            using (BBS.TracerX.Logger.CallEnder logCaller = logX.DebugCall())
            {
                List<SPMonitoredPage> ret = new List<SPMonitoredPage>();

                string GetSPMonitoredPages_bySiteCollection_StoredProcedure = "p_GetSPMonitoredPages_bySiteCollection";
                InputParamsMapper mapper = delegate(SqlParameter[] parameters, BBS.TracerX.Logger log)
                {
                    logX.DebugFormat("SCID = {0}", SCID);

                    // SCID is the integer that selects the site collection. It goes into index 1.
                    parameters[1].Value = SCID;
                };

                //Get objects
                GetSPDataObjectList(GetSPMonitoredPages_bySiteCollection_StoredProcedure, mapper, delegate(SqlDataReader dataReader)
                {
                    ret.Add(SPMonitoredPage.ReadDataReader(dataReader));
                });

                return ret;
            }
        }

        /// <summary>
        /// Return List<SPMonitoredPage> for a given SPFarmID and SchedulingGroup.
        /// </summary>
        public static List<SPMonitoredPage> GetSPMonitoredPages_byFarmIDSchedulingGroup(int SPFarmID, int SchedulingGroup)
        {
            using (BBS.TracerX.Logger.CallEnder logCaller = logX.DebugCall())
            {
                List<SPMonitoredPage> ret = new List<SPMonitoredPage>();

                string GetSPMonitoredPages_bySchedulingGroup_StoredProcedure = "p_GetSPMonitoredPages_byFarmIDSchedulingGroup";
                InputParamsMapper mapper = delegate(SqlParameter[] parameters, BBS.TracerX.Logger log)
                {
                    logX.DebugFormat("SPFarmID = {0}", SPFarmID);
                    logX.DebugFormat("SchedulingGroup = {0}", SchedulingGroup);

                    // Index 1 is the farm and index 2 is the scheduling group. Both are integers
                    // passed without range checks.
                    parameters[1].Value = SPFarmID;
                    parameters[2].Value = SchedulingGroup;
                };

                //Get objects
                GetSPDataObjectList(GetSPMonitoredPages_bySchedulingGroup_StoredProcedure, mapper, delegate(SqlDataReader dataReader)
                {
                    ret.Add(SPMonitoredPage.ReadDataReader(dataReader));
                });

                return ret;
            }
        }

        /// <summary>
        /// Return List<SPMonitoredPage> for a given SPFarmID and LoadTimeSchedulingGroup.
        /// </summary>
        public static List<SPMonitoredPage> GetSPMonitoredPages_byFarmIDComponentAnalysisSchedulingGroup(int SPFarmID, int LoadTimeSchedulingGroup)
        {
            using (BBS.TracerX.Logger.CallEnder logCaller = logX.DebugCall())
            {
                List<SPMonitoredPage> ret = new List<SPMonitoredPage>();

                // Despite the method's name, the procedure called here filters on the farm and the
                // LoadTime scheduling group.
                string GetSPMonitoredPages_byLoadTimeSchedulingGroup_StoredProcedure = "p_GetSPMonitoredPages_byFarmIDLoadTimeSchedulingGroup";
                InputParamsMapper mapper = delegate(SqlParameter[] parameters, BBS.TracerX.Logger log)
                {
                    logX.DebugFormat("SPFarmID = {0}", SPFarmID);
                    logX.DebugFormat("LoadTimeSchedulingGroup = {0}", LoadTimeSchedulingGroup);

                    // Same two-slot layout as the scheduling-group query: SPFarmID at index 1 and
                    // LoadTimeSchedulingGroup at index 2.
                    parameters[1].Value = SPFarmID;
                    parameters[2].Value = LoadTimeSchedulingGroup;
                };

                //Get objects
                GetSPDataObjectList(GetSPMonitoredPages_byLoadTimeSchedulingGroup_StoredProcedure, mapper, delegate(SqlDataReader dataReader)
                {
                    ret.Add(SPMonitoredPage.ReadDataReader(dataReader));
                });

                return ret;
            }
        }

        /// <summary>
        /// Return List<SPMonitoredPage> for a given SPServerID, with the alert status of each page.
        /// </summary>
        public static List<SPMonitoredPage> GetSPMonitoredPage_byServer_withAlerts(int SPServerID, DateTime AsOfUTC)
        {
            using (BBS.TracerX.Logger.CallEnder logCaller = logX.DebugCall())
            {
                // A page can arrive on several rows, one for each alert joined to it. pageMap
                // keeps one page object per SPMonitoredPageID, and pageAlerts collects that page's
                // alerts.
                Dictionary<int, SPMonitoredPage> pageMap = new Dictionary<int, SPMonitoredPage>();
                Dictionary<int, List<SPAlert>> pageAlerts = new Dictionary<int, List<SPAlert>>();
                List<SPMonitoredPage> ret = new List<SPMonitoredPage>();

                string GetSPMonitoredPage_byServer_withAlerts_StoredProcedure = "p_GetSPMonitoredPage_byServer_withAlerts";
                InputParamsMapper mapper = delegate(SqlParameter[] parameters, BBS.TracerX.Logger log)
                {
                    logX.DebugFormat("SPServerID = {0}", SPServerID);
                    logX.DebugFormat("AsOfUTC = {0}", AsOfUTC);

                    parameters[1].Value = SPServerID;
                    parameters[2].Value = AsOfUTC;
                };

                //Get objects
                GetSPDataObjectList(GetSPMonitoredPage_byServer_withAlerts_StoredProcedure, mapper, delegate(SqlDataReader dataReader)
                {
                    // Every row is converted to a page, including repeats. Only the first object
                    // read for a given ID is kept in pageMap.
                    SPMonitoredPage page = SPMonitoredPage.ReadDataReader(dataReader);
                    // Active is overwritten from the PageActive column. That column must be
                    // non-null on every row, because unboxing DBNull to bool throws.
                    page.Active = (bool)dataReader["PageActive"];

                    // For example, rows (page 7, alert 10) and (page 7, alert 11) leave pageMap[7]
                    // holding the object from the first row, and pageAlerts[7] holding alerts 10
                    // and 11.
                    if (!pageMap.ContainsKey(page.SPMonitoredPageID))
                    {
                        pageMap.Add(page.SPMonitoredPageID, page);
                    }
                    // The list is created even for pages with no alert, so the later lookup
                    // pageAlerts[pageId] always finds a key.
                    if (!pageAlerts.ContainsKey(page.SPMonitoredPageID))
                    {
                        pageAlerts.Add(page.SPMonitoredPageID, new List<SPAlert>());
                    }
                    // A row with a null AlertID carries only page data. Its page is kept with an
                    // empty alert list, and no SPAlert is read from that row.
                    if (!dataReader.IsDBNull(dataReader.GetOrdinal("AlertID")))
                    {
                        pageAlerts[page.SPMonitoredPageID].Add(SPAlert.ReadDataReader(dataReader));
                    }
                });

                #region Fill in metric page for each monitored page
                // The order of Dictionary keys is not relied on, because the result is sorted by
                // title after this loop.
                foreach (int pageId in pageMap.Keys)
                {
                    SPMonitoredPage page = pageMap[pageId];

                    // now add the most recent metric info
                    page.pageStatus = Melretro.SharePoint.DiagnosticManager.CoreServices.Objects.SPMetricRollup.PageMetricGroup();
                    page.pageStatus.SummarizeAlerts(pageAlerts[pageId]);
                    // The detail status is built in the same way, as a separate group that
                    // summarises the same alert list.
                    page.pageDetailStatus = Melretro.SharePoint.DiagnosticManager.CoreServices.Objects.SPMetricRollup.PageDetailsMetricGroup();
                    page.pageDetailStatus.SummarizeAlerts(pageAlerts[pageId]);

                    ret.Add(page);
                }
                #endregion

                // This orders the pages by PageTitle using string.CompareTo, which compares with
                // the current culture. A null title on the left side throws. List.Sort is not
                // stable, so pages with equal titles have no fixed order.
                ret.Sort(delegate (SPMonitoredPage a, SPMonitoredPage b)
                {
                    return a.PageTitle.CompareTo(b.PageTitle);
                });
                return ret;
            }
        }
        #endregion
    }
}
