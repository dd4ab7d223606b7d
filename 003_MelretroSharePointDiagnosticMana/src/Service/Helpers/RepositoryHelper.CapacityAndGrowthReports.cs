/*
 * Builds DataSets for capacity, page-health, summary and growth reports by running named stored
 * procedures. Each public method picks a procedure name and wraps its arguments in an
 * InputParamsMapper lambda that logs them and writes them into SqlParameter slots from index 1
 * upward. It then passes the name and mapper to GetSPDataObjectDataSet and returns whatever
 * DataSet comes back through its out argument. The site-collection and site rankings choose a
 * farm, web-application or site-collection procedure from which scope argument is set, and their
 * mappers repeat the same test so slot 1 matches that procedure. The only state shared across
 * calls is the static loggers.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using BBS.TracerX;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Objects;
using Exception = System.Exception;

namespace Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers
{
    public static partial class RepositoryHelper
    {
        /// <summary>
        /// Every method here logs its call scope and its input values through this logger,
        /// including inside the mapper lambdas.
        /// </summary>
        private static Logger logX = Logger.GetLogger("Melretro.SharePoint.DiagnosticManager.CoreServices.RepositoryHelper");
        /// <summary>
        /// Separate logger under an InputOutput sub-name, so its output can be switched on or
        /// filtered apart from logX through TracerX's per-logger settings.
        /// </summary>
        private static Logger logIO = Logger.GetLogger("Melretro.SharePoint.DiagnosticManager.CoreServices.RepositoryHelper.InputOutput");

        #region Sharepoint Reporting Queries ======================================================

        /// <summary>
        /// Runs p_GetWebAppContentGraph for one web application over a time window; the parameter
        /// names imply the caller passes UTC values, and they are sent as given with no conversion
        /// here.
        /// </summary>
        public static DataSet Reporting_GetWebAppContentGraph(string webAppID, DateTime utcStartTime, DateTime utcEndTime)
        {
            // The using block disposes DebugCall's scope object when the method leaves, on a
            // normal return or on an exception from the data call, so the logged call scope is
            // closed either way.
            using (logX.DebugCall())
            {
                DataSet ds = null;
                // The procedure name is passed as a plain string, so a rename in the database must
                // be matched here by hand.
                string sProc = "p_GetWebAppContentGraph";

                // The lambda captures webAppID and the two times; its logging and assignments run
                // only when GetSPDataObjectDataSet invokes the mapper, not when the mapper is
                // built.
                InputParamsMapper mapper = new InputParamsMapper((SqlParameter[] parameters, Logger log) =>
                {
                    
                    // These values are logged with the logX field, not with the log argument the
                    // lambda receives.
                    logX.DebugFormat("spWebAppID = {0}", webAppID);
                    logX.DebugFormat("UTCStartTime = {0}", utcStartTime);
                    logX.DebugFormat("UTCEndTime = {0}", utcEndTime);

                    // Values are written by position starting at index 1, so the array handed in
                    // must have at least four entries or this throws IndexOutOfRangeException; the
                    // order must match the procedure's parameter order.
                    parameters[1].Value = webAppID;
                    parameters[2].Value = utcStartTime;
                    parameters[3].Value = utcEndTime;

                });
                // ds is definitely assigned by the out parameter, so its null starting value is
                // always replaced by what the helper sets.
                GetSPDataObjectDataSet(sProc, mapper, out ds);

                // The DataSet is returned as received, with no check for null or empty tables.
                return ds;
            }
        }

        /// <summary>
        /// Same pattern for p_GetPageHealthData, with four inputs written to slots 1 through 4.
        /// </summary>
        public static DataSet Reporting_GetPageHealthData(int sPMonitoredPageID, int sPFarmID, DateTime utcStartTime, DateTime utcEndTime)
        {
            using (logX.DebugCall())
            {
                DataSet ds = null;
                string sProc = "p_GetPageHealthData";

                InputParamsMapper mapper = new InputParamsMapper((SqlParameter[] parameters, Logger log) =>
                {

                    logX.DebugFormat("sPMonitoredPageID = {0}", sPMonitoredPageID);
                    logX.DebugFormat("SPFarmID = {0}", sPFarmID);
                    logX.DebugFormat("UTCStartTime = {0}", utcStartTime);
                    logX.DebugFormat("UTCEndTime = {0}", utcEndTime);

                    // Slot 1 takes the monitored page ID and slot 2 the farm ID; swapping them
                    // would still compile because both are ints.
                    parameters[1].Value = sPMonitoredPageID;
                    parameters[2].Value = sPFarmID;
                    parameters[3].Value = utcStartTime;
                    parameters[4].Value = utcEndTime;

                });
                // Any exception from the data call passes straight to the caller, because nothing
                // here catches it.
                GetSPDataObjectDataSet(sProc, mapper, out ds);

                return ds;
            }
        }

        /// <summary>
        /// GetDiskCapacityData_byFarmID
        /// </summary>
        /// <param name="sPFarmID"></param>
        /// <returns></returns>
        public static DataSet Reporting_GetDiskCapacityData_byFarmID(int sPFarmID)
        {
            // Opens the logging scope for the farm-wide disk capacity query.
            using (logX.DebugCall())
            {
                DataSet ds = null;
                string sProc = "p_GetDiskCapacityData_byFarmID";

                InputParamsMapper mapper = new InputParamsMapper((SqlParameter[] parameters, Logger log) =>
                {

                    logX.DebugFormat("SPFarmID = {0}", sPFarmID);

                    // Only slot 1 is filled, so a one-argument procedure needs an array of at
                    // least two entries.
                    parameters[1].Value = sPFarmID;
                    
                });
                GetSPDataObjectDataSet(sProc, mapper, out ds);

                return ds;
            }

        }

        /// <summary>
        /// GetDiskCapacityData_byServerID
        /// </summary>
        /// <param name="sPServerID"></param>
        /// <returns></returns>
        public static DataSet Reporting_GetDiskCapacityData_byServerID(int sPServerID)
        {
            // Opens the logging scope for the disk capacity query of a single server.
            using (logX.DebugCall())
            {
                DataSet ds = null;
                string sProc = "p_GetDiskCapacityData_byServerID";

                InputParamsMapper mapper = new InputParamsMapper((SqlParameter[] parameters, Logger log) =>
                {

                    logX.DebugFormat("SPServerID = {0}", sPServerID);

                    // The server ID is passed through unchecked; zero or a negative value is sent
                    // to the procedure as is.
                    parameters[1].Value = sPServerID;

                });
                GetSPDataObjectDataSet(sProc, mapper, out ds);

                return ds;
            }
        }

        /// <summary>
        /// GetDiskSQLData_byServerID
        /// </summary>
        /// <param name="sPServerID"></param>
        /// <returns></returns>
        public static DataSet Reporting_GetDiskSQLData_byServerID(int sPServerID)
        {
            // Opens the logging scope for the per-server SQL disk query, which takes the same
            // single argument as the capacity query above.
            using (logX.DebugCall())
            {
                DataSet ds = null;
                string sProc = "p_GetDiskSQLData_byServerID";

                InputParamsMapper mapper = new InputParamsMapper((SqlParameter[] parameters, Logger log) =>
                {

                    logX.DebugFormat("SPServerID = {0}", sPServerID);

                    // Slot 1 carries the server ID, the same way as in the capacity query by
                    // server.
                    parameters[1].Value = sPServerID;

                });
                GetSPDataObjectDataSet(sProc, mapper, out ds);

                return ds;
            }
        }
       
        /// <summary>
        /// Gets site collection graph values for Site Collection Summary Report
        /// </summary>
        /// <param name="scID"></param>
        /// <param name="uTCStartDate"></param>
        /// <param name="uTCEndDate"></param>
        public static DataSet Reporting_GetSiteCollectionSummaryGraph(int scID, DateTime uTCStartDate, DateTime uTCEndDate)
        {
            // Opens the logging scope for the graph series of the Site Collection Summary Report.
            using (logX.DebugCall())
            {
                DataSet ds = null;
                string proc = "p_GetSPSiteCollectionSummaryGraph";

                InputParamsMapper mapper = new InputParamsMapper((SqlParameter[] parameters, Logger log) =>
                {
                    logX.DebugFormat("SCID = {0}", scID);
                    logX.DebugFormat("StartDate = {0}", uTCStartDate);
                    logX.DebugFormat("EndDate = {0}", uTCEndDate);

                    // Slot 1 takes the site collection ID, and slots 2 and 3 the start and end of
                    // the range.
                    parameters[1].Value = scID;
                    parameters[2].Value = uTCStartDate;
                    parameters[3].Value = uTCEndDate;

                });
                GetSPDataObjectDataSet(proc, mapper, out ds);

                return ds;
            }
        }
        
        /// <summary>
        /// Gets site collection values for Site Collection Summary Report
        /// </summary>
        /// <param name="scID"></param>
        /// <param name="uTCCurrentDate"></param>
        public static DataSet Reporting_GetSiteCollectionSummary(int scID, DateTime uTCCurrentDate)
        {
            // Opens the logging scope for the point-in-time summary, which takes one date instead
            // of a range.
            using (logX.DebugCall())
            {
                DataSet ds = null;
                string proc = "p_GetSPSiteCollectionSummary";

                InputParamsMapper mapper = new InputParamsMapper((SqlParameter[] parameters, Logger log) =>
                {
                    logX.DebugFormat("scID = {0}", scID);
                    logX.DebugFormat("CurrentDate = {0}", uTCCurrentDate);

                    // The site collection ID goes to slot 1 and the current date to slot 2.
                    parameters[1].Value = scID;
                    parameters[2].Value = uTCCurrentDate;

                });
                GetSPDataObjectDataSet(proc, mapper, out ds);

                return ds;
            }
        }

        /// <summary>
        /// Gets full data on Content Databases for Site Collection Summary Report
        /// </summary>
        /// <param name="SCID"></param>
        public static DataSet Reporting_GetSiteCollectionContentDatabaseFiles(int SCID)
        {
            // Opens the logging scope for the content database file listing of one site
            // collection.
            using (logX.DebugCall())
            {
                DataSet ds = null;
                string proc = "p_GetSiteCollectionContentDatabaseFiles";

                InputParamsMapper mapper = new InputParamsMapper((SqlParameter[] parameters, Logger log) =>
                {
                    logX.DebugFormat("SCID = {0}", SCID);

                    parameters[1].Value = SCID;
                });
                GetSPDataObjectDataSet(proc, mapper, out ds);

                return ds;
            }
        }

        /// <summary>
        /// Gets largest web apps on a farm for Usage Reports
        /// </summary>
        /// <param name="spFarmID"></param>
        /// <param name="recordCount"></param>
        public static DataSet Reporting_LargestWebApplications(int spFarmID, int recordCount)
        {
            // Opens the logging scope for the farm's largest web applications.
            using (logX.DebugCall())
            {
                DataSet ds = null;
                string proc = "p_GetSPWebApplications_Largest_byFarm";

                InputParamsMapper mapper = new InputParamsMapper((SqlParameter[] parameters, Logger log) =>
                {
                    logX.DebugFormat("spFarmID = {0}", spFarmID);
                    logX.DebugFormat("recordCount = {0}", recordCount);

                    // recordCount is passed unchecked; how the procedure treats zero or a negative
                    // count is left to it.
                    parameters[1].Value = spFarmID;
                    parameters[2].Value = recordCount;

                });
                GetSPDataObjectDataSet(proc, mapper, out ds);

                return ds;
            }
        }

        /// <summary>
        /// Gets fastest growing web apps on a farm for Usage Reports
        /// </summary>
        /// <param name="spFarmID"></param>
        /// <param name="recordCount"></param>
        public static DataSet Reporting_FastestGrowingWebApplications(int spFarmID, int recordCount)
        {
            // Opens the logging scope for the farm's fastest-growing web applications; its inputs
            // match the query for the largest ones.
            using (logX.DebugCall())
            {
                DataSet ds = null;
                string proc = "p_GetSPWebApplications_FastestGrowing_byFarm";

                InputParamsMapper mapper = new InputParamsMapper((SqlParameter[] parameters, Logger log) =>
                {
                    logX.DebugFormat("spFarmID = {0}", spFarmID);
                    logX.DebugFormat("recordCount = {0}", recordCount);

                    // Slot layout is the same as in the query for the largest web applications:
                    // farm ID, then count.
                    parameters[1].Value = spFarmID;
                    parameters[2].Value = recordCount;

                });
                GetSPDataObjectDataSet(proc, mapper, out ds);

                return ds;
            }
        }

        /// <summary>
        /// Gets largest site collections on a farm or web app for Usage Reports
        /// </summary>
        /// <param name="spFarmID"></param>
        /// <param name="webAppID"></param>
        /// <param name="recordCount"></param>
        public static DataSet Reporting_LargestSiteCollections(int spFarmID, string webAppID, int recordCount)
        {
            // Opens the logging scope for the largest site collections, scoped to a farm or to one
            // web application.
            using (logX.DebugCall())
            {
                DataSet ds = null;

                // Null and empty webAppID both select the farm procedure; any other string, even
                // whitespace, selects the web-app procedure, and spFarmID is then ignored.
                string proc = string.IsNullOrEmpty(webAppID) ? "p_GetSPSiteCollections_Largest_byFarm" : "p_GetSPSiteCollections_Largest_byWebApp";

                InputParamsMapper mapper = new InputParamsMapper((SqlParameter[] parameters, Logger log) =>
                {
                    logX.DebugFormat("spFarmID = {0}", spFarmID);
                    logX.DebugFormat("webAppID = {0}", webAppID);
                    logX.DebugFormat("recordCount = {0}", recordCount);

                    // This test must stay identical to the one that chose proc, or slot 1 would
                    // get a value of the wrong kind. For example, with webAppID "" and spFarmID 4,
                    // slot 1 gets the int 4 for the farm procedure.
                    if (string.IsNullOrEmpty(webAppID))
                    {
                        parameters[1].Value = spFarmID;
                        parameters[2].Value = recordCount;
                    }
                    else
                    {
                        // Here slot 1 holds a string rather than an int, so the parameter's type
                        // depends on which procedure was picked.
                        parameters[1].Value = webAppID;
                        parameters[2].Value = recordCount;
                    }

                });
                GetSPDataObjectDataSet(proc, mapper, out ds);
                return ds;
            }
        }

        /// <summary>
        /// Gets fastest growing site collections on a farm or web app for Usage Reports
        /// </summary>
        /// <param name="spFarmID"></param>
        /// <param name="webAppID"></param>
        /// <param name="recordCount"></param>
        public static DataSet Reporting_FastestGrowingSiteCollections(int spFarmID, string webAppID, int recordCount)
        {
            using (logX.DebugCall())
            {
                DataSet ds = null;

                // Same choice as for the largest site collections: a null or empty webAppID means
                // farm scope.
                string proc = string.IsNullOrEmpty(webAppID) ? "p_GetSPSiteCollections_FastestGrowing_byFarm" : "p_GetSPSiteCollections_FastestGrowing_byWebApp";

                InputParamsMapper mapper = new InputParamsMapper((SqlParameter[] parameters, Logger log) =>
                {
                    logX.DebugFormat("spFarmID = {0}", spFarmID);
                    logX.DebugFormat("webAppID = {0}", webAppID);
                    logX.DebugFormat("recordCount = {0}", recordCount);

                    // Mirrors the procedure choice above so slot 1 carries the farm ID or the
                    // web-app ID to match.
                    if (string.IsNullOrEmpty(webAppID))
                    {
                        parameters[1].Value = spFarmID;
                        parameters[2].Value = recordCount;
                    }
                    else
                    {
                        parameters[1].Value = webAppID;
                        parameters[2].Value = recordCount;
                    }

                });
                GetSPDataObjectDataSet(proc, mapper, out ds);
                return ds;
            }
        }

        /// <summary>
        /// Gets largest sites on a farm or web app or site collection for Usage Reports
        /// </summary>
        /// <param name="spFarmID"></param>
        /// <param name="webAppID"></param>
        /// <param name="recordCount"></param>
        public static DataSet Reporting_LargestSites(int spFarmID, string webAppID, int SCID, int recordCount)
        {
            // Opens the logging scope for the largest sites, scoped by site collection, web
            // application or farm, with the narrowest scope given taking priority.
            using (logX.DebugCall())
            {
                DataSet ds = null;

                // The order of tests sets the priority: any positive SCID wins even if webAppID is
                // also set, and a zero or negative SCID falls through. For example, SCID 0,
                // webAppID "w1" selects the web-app procedure; SCID 9 with webAppID "w1" selects
                // the site-collection one.
                string proc = 
                    SCID > 0 ? "p_GetSPSites_Largest_bySiteCollection" :
                    !string.IsNullOrEmpty(webAppID) ? "p_GetSPSites_Largest_byWebApp" :
                    "p_GetSPSites_Largest_byFarm";

                InputParamsMapper mapper = new InputParamsMapper((SqlParameter[] parameters, Logger log) =>
                {
                    logX.DebugFormat("spFarmID = {0}", spFarmID);
                    logX.DebugFormat("webAppID = {0}", webAppID);
                    logX.DebugFormat("SCID = {0}", SCID);
                    logX.DebugFormat("recordCount = {0}", recordCount);

                    // The branches must follow the same priority as the proc choice above; only
                    // one scope value is sent, always in slot 1, with the count in slot 2.
                    if (SCID > 0)
                    {
                        parameters[1].Value = SCID;
                        parameters[2].Value = recordCount;
                    }
                    else if (!string.IsNullOrEmpty(webAppID))
                    {
                        parameters[1].Value = webAppID;
                        parameters[2].Value = recordCount;
                    }
                    else
                    {
                        // Farm scope is the fallback, used when SCID is not positive and webAppID
                        // is null or empty.
                        parameters[1].Value = spFarmID;
                        parameters[2].Value = recordCount;
                    }

                });
                GetSPDataObjectDataSet(proc, mapper, out ds);
                return ds;
            }
        }

        /// <summary>
        /// Gets fastest growing sites on a farm or web app or site collection for Usage Reports
        /// </summary>
        /// <param name="spFarmID"></param>
        /// <param name="webAppID"></param>
        /// <param name="recordCount"></param>
        public static DataSet Reporting_FastestGrowingSites(int spFarmID, string webAppID, int SCID, int recordCount)
        {
            using (logX.DebugCall())
            {
                DataSet ds = null;

                // Same three-way priority as for the largest sites: site collection, then web
                // application, then farm.
                string proc = 
                    SCID > 0 ? "p_GetSPSites_FastestGrowing_bySiteCollection" :
                    !string.IsNullOrEmpty(webAppID) ? "p_GetSPSites_FastestGrowing_byWebApp" :
                    "p_GetSPSites_FastestGrowing_byFarm";

                InputParamsMapper mapper = new InputParamsMapper((SqlParameter[] parameters, Logger log) =>
                {
                    logX.DebugFormat("spFarmID = {0}", spFarmID);
                    logX.DebugFormat("webAppID = {0}", webAppID);
                    logX.DebugFormat("SCID = {0}", SCID);
                    logX.DebugFormat("recordCount = {0}", recordCount);

                    // Kept in step with the proc choice above; for example, SCID -1, webAppID null
                    // and spFarmID 2 reach the last branch and send 2 in slot 1.
                    if (SCID > 0)
                    {
                        parameters[1].Value = SCID;
                        parameters[2].Value = recordCount;
                    }
                    else if (!string.IsNullOrEmpty(webAppID))
                    {
                        parameters[1].Value = webAppID;
                        parameters[2].Value = recordCount;
                    }
                    else
                    {
                        // In this branch recordCount still goes to slot 2, as it does in every
                        // branch.
                        parameters[1].Value = spFarmID;
                        parameters[2].Value = recordCount;
                    }

                });
                // The DataSet from the chosen procedure is returned without checking which scope
                // produced it, so callers cannot tell the scope from the result alone.
                GetSPDataObjectDataSet(proc, mapper, out ds);
                return ds;
            }
        }

        #endregion
    }
}
