/*
 * Reads monitoring data from SQL Server stored procedures and turns each result row into a domain
 * object: monitored pages, server services, OS statistics, farm statistics and web application
 * statistics. Each method builds an empty local list and calls GetSPDataObjectList with three
 * things: a procedure name, a callback that writes its arguments into positional command
 * parameters (or null), and a row callback that maps the current SqlDataReader row and appends it
 * to that list. The three page methods also fetch each page's current alerts and summarize them
 * into two rollup groups before adding the page.
 */
using System;
using BBS.TracerX;
using System.Data.SqlClient;
using System.Collections.Generic;

namespace Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers
{
    public static partial class RepositoryHelper
    {
        /// <summary>
        /// Get monitored page list by SPFarmID with current Alert counts
        /// </summary>
        /// <param name="SPFarmID"></param>
        /// <returns></returns>
        public static List<Melretro.SharePoint.DiagnosticManager.CoreServices.Objects.SPMonitoredPage> GetSPMonitoredPages_byFarmID_withAlerts(int SPFarmID)
        {
            // The TracerX DebugCall scope wraps the whole body. Dispose closes the call trace
            // opened here on the normal return and also when an exception leaves the method.
            using (logX.DebugCall())
            {
                // The row callback below captures this local by closure, so GetSPDataObjectList
                // never receives the list itself. The method returns whatever the callback
                // appended: an empty list, not null, when no rows come back.
                List<Melretro.SharePoint.DiagnosticManager.CoreServices.Objects.SPMonitoredPage> ret = new List<Melretro.SharePoint.DiagnosticManager.CoreServices.Objects.SPMonitoredPage>();
                // The procedure name comes from a member constant here, while several sibling
                // methods pass string literals. Either way, the procedure's parameters must line
                // up with the indexes set in the first callback.
                GetSPDataObjectList(GetSPMonitoredPages_byFarmID_StoredProcedure,
                                     (parameters, log) =>
                                     {
                                         // The argument is logged before it is bound, so the debug
                                         // trace records which farm was requested even if the
                                         // query that follows fails.
                                         logX.DebugFormat("SPFarmID = {0}", SPFarmID);
                                         // Parameters are addressed by position, not name. Index 1
                                         // receives the farm id and index 0 is not touched by this
                                         // callback, so the procedure's parameter order must match
                                         // these indexes or the id binds to the wrong parameter.
                                         parameters[1].Value = SPFarmID;
                                     },
                                    (SqlDataReader dataReader) =>
                                    {
                                        // Mapping the row comes first because the alert lookup on
                                        // the next line needs this page's SPMonitoredPageID, which
                                        // only exists once the row has been read into an object.
                                        Objects.SPMonitoredPage s = Objects.SPMonitoredPage.ReadDataReader(dataReader);
                                        // This is one extra alert query per page row, made from
                                        // inside the row callback. A farm with 40 monitored pages
                                        // costs the page query plus 40 GetCurrentSPAlerts_byPage
                                        // calls.
                                        List<Objects.SPAlert> currentAlerts = GetCurrentSPAlerts_byPage(s.SPMonitoredPageID);
                                        // A fresh page-level rollup group is created for each
                                        // page, so counts from one page never carry into the next.
                                        // It has to be assigned before SummarizeAlerts is called
                                        // on it.
                                        s.pageStatus = Objects.SPMetricRollup.PageMetricGroup();
                                        s.pageStatus.SummarizeAlerts(currentAlerts);
                                        // The detail group is a second, separate rollup fed the
                                        // same alert list. One fetched list yields both the
                                        // summary status and the detailed status without querying
                                        // alerts twice.
                                        s.pageDetailStatus = Objects.SPMetricRollup.PageDetailsMetricGroup();
                                        s.pageDetailStatus.SummarizeAlerts(currentAlerts);
                                        // The page is appended only after both statuses are
                                        // filled, so every page in the returned list carries both
                                        // alert summaries.
                                        ret.Add(s);
                                    });
                return ret;
            }
        }

        /// <summary>
        /// Get monitored page list by WebAppID with current Alert counts
        /// </summary>
        /// <param name="WebAppID"></param>
        /// <returns></returns>
        public static List<Melretro.SharePoint.DiagnosticManager.CoreServices.Objects.SPMonitoredPage> GetSPMonitoredPages_byWebApp_withAlerts(string WebAppID)
        {
            using (logX.DebugCall())
            {
                List<Melretro.SharePoint.DiagnosticManager.CoreServices.Objects.SPMonitoredPage> ret = new List<Melretro.SharePoint.DiagnosticManager.CoreServices.Objects.SPMonitoredPage>();
                // Same flow as the farm lookup, keyed by web application instead; the procedure
                // name is a literal here rather than a member constant.
                GetSPDataObjectList("p_GetSPMonitoredPages_byWebApp",
                                     (parameters, log) =>
                                     {
                                         logX.DebugFormat("WebAppID = {0}", WebAppID);
                                         // WebAppID is a string and goes in unchanged. A null
                                         // argument sets Value to null rather than DBNull.Value,
                                         // which ADO.NET treats as a parameter with no value
                                         // supplied.
                                         parameters[1].Value = WebAppID;
                                     },
                                    (SqlDataReader dataReader) =>
                                    {
                                        Objects.SPMonitoredPage s = Objects.SPMonitoredPage.ReadDataReader(dataReader);
                                        // Same per-page alert fetch as the farm variant, so cost
                                        // grows by one query for every page row returned.
                                        List<Objects.SPAlert> currentAlerts = GetCurrentSPAlerts_byPage(s.SPMonitoredPageID);
                                        s.pageStatus = Objects.SPMetricRollup.PageMetricGroup();
                                        s.pageStatus.SummarizeAlerts(currentAlerts);
                                        s.pageDetailStatus = Objects.SPMetricRollup.PageDetailsMetricGroup();
                                        s.pageDetailStatus.SummarizeAlerts(currentAlerts);
                                        ret.Add(s);
                                    });
                return ret;
            }
        }
        
        /// <summary>
        /// Get monitored page list by SCID with current Alert counts
        /// </summary>
        /// <param name="SCID"></param>
        /// <returns></returns>
        public static List<Melretro.SharePoint.DiagnosticManager.CoreServices.Objects.SPMonitoredPage> GetSPMonitoredPages_bySiteCollection_withAlerts(int SCID)
        {
            using (logX.DebugCall())
            {
                List<Melretro.SharePoint.DiagnosticManager.CoreServices.Objects.SPMonitoredPage> ret = new List<Melretro.SharePoint.DiagnosticManager.CoreServices.Objects.SPMonitoredPage>();
                // Site-collection variant of the page lookup. Only the procedure name and the
                // bound key differ from the farm and web application versions.
                GetSPDataObjectList("p_GetSPMonitoredPages_bySiteCollection",
                                    (parameters, log) =>
                                    {
                                        logX.DebugFormat("SCID = {0}", SCID);
                                        // SCID is bound to index 1 with no range check, so zero or
                                        // a negative id reaches the procedure unchanged.
                                        parameters[1].Value = SCID;
                                    },
                                    (SqlDataReader dataReader) =>
                                    {
                                        Objects.SPMonitoredPage s = Objects.SPMonitoredPage.ReadDataReader(dataReader);
                                        List<Objects.SPAlert> currentAlerts = GetCurrentSPAlerts_byPage(s.SPMonitoredPageID);
                                        // The three page methods repeat this enrichment block line
                                        // for line. A change to how alerts are summarized has to
                                        // be made in all three to keep their results consistent.
                                        s.pageStatus = Objects.SPMetricRollup.PageMetricGroup();
                                        s.pageStatus.SummarizeAlerts(currentAlerts);
                                        s.pageDetailStatus = Objects.SPMetricRollup.PageDetailsMetricGroup();
                                        s.pageDetailStatus.SummarizeAlerts(currentAlerts);
                                        ret.Add(s);
                                    });
                return ret;
            }
        }

        /// <summary>
        /// Get SPServerService list by SPServerID
        /// </summary>
        /// <param name="SPServerID"></param>
        /// <returns></returns>
        public static List<Melretro.SharePoint.DiagnosticManager.CoreServices.Objects.SPServerService> GetSPServerServices_bySPServerID(int SPServerID)
        {
            using (logX.DebugCall())
            {
                List<Melretro.SharePoint.DiagnosticManager.CoreServices.Objects.SPServerService> ret = new List<Melretro.SharePoint.DiagnosticManager.CoreServices.Objects.SPServerService>();
                // No alert enrichment here: each row maps straight to one SPServerService, with no
                // extra query per row.
                GetSPDataObjectList(GetSPServerServices_bySPServerID_StoredProcedure,
                                     (parameters, log) =>
                                     {
                                         logX.DebugFormat("SPServerID = {0}", SPServerID);
                                         parameters[1].Value = SPServerID;
                                     },
                                    (SqlDataReader dataReader) =>
                                    {
                                        // Objects are appended in the order rows are delivered, so
                                        // any ordering in the result comes from the procedure, not
                                        // from this code.
                                        ret.Add(Objects.SPServerService.ReadDataReader(dataReader));
                                    });
                return ret;
            }
        }

        /// <summary>
        /// Get SPOSStat list
        /// </summary>
        /// <returns></returns>
        public static List<Melretro.SharePoint.DiagnosticManager.CoreServices.Objects.SPOSStatistics> GetSPOSStatistics()
        {
            using (logX.DebugCall())
            {
                List<Melretro.SharePoint.DiagnosticManager.CoreServices.Objects.SPOSStatistics> ret = new List<Melretro.SharePoint.DiagnosticManager.CoreServices.Objects.SPOSStatistics>();
                // Null takes the place of the parameter callback because this procedure is called
                // without arguments; no parameter values are set here.
                GetSPDataObjectList(GetSPOSStatistics_StoredProcedure,
                                     null,
                                    (SqlDataReader dataReader) =>
                                    {
                                        // Every OS statistics row the procedure returns is kept;
                                        // no filtering or de-duplication happens on this side.
                                        ret.Add(Objects.SPOSStatistics.ReadDataReader(dataReader));
                                    });
                return ret;
            }
        }

        /// <summary>
        /// Get SPOSStat list by SPServerID
        /// </summary>
        /// <param name="SPServerID"></param>
        /// <returns></returns>
        public static List<Melretro.SharePoint.DiagnosticManager.CoreServices.Objects.SPOSStatistics> GetSPOSStatistics_bySPServerID(int SPServerID)
        {
            using (logX.DebugCall())
            {
                List<Melretro.SharePoint.DiagnosticManager.CoreServices.Objects.SPOSStatistics> ret = new List<Melretro.SharePoint.DiagnosticManager.CoreServices.Objects.SPOSStatistics>();
                GetSPDataObjectList(GetSPOSStatistics_bySPServerID_StoredProcedure,
                                     (parameters, log) =>
                                     {
                                         logX.DebugFormat("SPServerID = {0}", SPServerID);
                                         // The server id is the only input, bound at index 1 like
                                         // the other single-key lookups in this class.
                                         parameters[1].Value = SPServerID;
                                     },
                                    (SqlDataReader dataReader) =>
                                    {
                                        ret.Add(Objects.SPOSStatistics.ReadDataReader(dataReader));
                                    });
                return ret;
            }
        }

        /// <summary>
        /// Get SPOSStat list by SPServerID with statCount parmater
        /// </summary>
        /// <param name="SPServerID"></param>
        /// <returns></returns>
        public static List<Melretro.SharePoint.DiagnosticManager.CoreServices.Objects.SPOSStatistics> GetSPOSStatistics_bySPServerID_wMax(int SPServerID, int statCount)
        {
            using (logX.DebugCall())
            {
                List<Melretro.SharePoint.DiagnosticManager.CoreServices.Objects.SPOSStatistics> ret = new List<Melretro.SharePoint.DiagnosticManager.CoreServices.Objects.SPOSStatistics>();
                // The capped query binds two values: the server id at index 1 and the count at
                // index 2.
                GetSPDataObjectList(GetSPOSStatistics_bySPServerID_wMax_StoredProcedure,
                                     (parameters, log) =>
                                     {
                                         logX.DebugFormat("SPServerID = {0}", SPServerID);
                                         logX.DebugFormat("statCount = {0}", statCount);
                                         parameters[1].Value = SPServerID;
                                         // statCount is passed through without validation. Any cap
                                         // it implies is enforced by the procedure, not here, and
                                         // zero or negative values are sent as is.
                                         parameters[2].Value = statCount;
                                     },
                                    (SqlDataReader dataReader) =>
                                    {
                                        ret.Add(Objects.SPOSStatistics.ReadDataReader(dataReader));
                                    });
                return ret;
            }
        }

        /// <summary>
        /// Get SPOSStat list by SPServerID with statCount parmater and AsOfUTC 
        /// </summary>
        /// <param name="SPServerID"></param>
        /// <returns></returns>
        public static List<Melretro.SharePoint.DiagnosticManager.CoreServices.Objects.SPOSStatistics> GetSPOSStatistics_bySPServerID_AsOf_wMax(int SPServerID, DateTime AsOfUTC, int statCount)
        {
            using (logX.DebugCall())
            {
                List<Melretro.SharePoint.DiagnosticManager.CoreServices.Objects.SPOSStatistics> ret = new List<Melretro.SharePoint.DiagnosticManager.CoreServices.Objects.SPOSStatistics>();
                // Three inputs are bound by position. For
                // GetSPOSStatistics_bySPServerID_AsOf_wMax(7, asOf, 50), the callback sets
                // parameters[1] = 7, parameters[2] = asOf and parameters[3] = 50.
                GetSPDataObjectList("p_GetSPOSStatistics_bySPServerID_AsOf_wMax",
                                     (parameters, log) =>
                                     {
                                         logX.DebugFormat("SPServerID = {0}", SPServerID);
                                         // Logging the timestamp next to the server id and count
                                         // lets the debug trace show exactly which window and cap
                                         // were requested.
                                         logX.DebugFormat("AsOfUTC = {0}", AsOfUTC);
                                         logX.DebugFormat("statCount = {0}", statCount);
                                         parameters[1].Value = SPServerID;
                                         // AsOfUTC is assigned as given; nothing here converts its
                                         // Kind, so the caller decides which clock the value is
                                         // on.
                                         parameters[2].Value = AsOfUTC;
                                         parameters[3].Value = statCount;
                                     },
                                    (SqlDataReader dataReader) =>
                                    {
                                        ret.Add(Objects.SPOSStatistics.ReadDataReader(dataReader));
                                    });
                return ret;
            }
        }

        /// <summary>
        /// Get farm statistics list
        /// </summary>
        /// <returns></returns>
        public static List<Melretro.SharePoint.DiagnosticManager.CoreServices.Objects.SPFarmStats> GetSPFarmStats()
        {
            using (logX.DebugCall())
            {
                List<Melretro.SharePoint.DiagnosticManager.CoreServices.Objects.SPFarmStats> ret = new List<Melretro.SharePoint.DiagnosticManager.CoreServices.Objects.SPFarmStats>();
                // Unfiltered farm statistics: no arguments are bound, and each row becomes one
                // SPFarmStats.
                GetSPDataObjectList("p_GetSPFarmStats",
                                     null,
                                    (SqlDataReader dataReader) =>
                                    {
                                        ret.Add(Objects.SPFarmStats.ReadDataReader(dataReader));
                                    });
                return ret;
            }
        }

        /// <summary>
        /// Get farm statistics list by farm id
        /// </summary>
        /// <param name="SPFarmID"></param>
        /// <returns></returns>
        public static List<Melretro.SharePoint.DiagnosticManager.CoreServices.Objects.SPFarmStats> GetSPFarmStats_bySPFarmID(int SPFarmID)
        {
            using (logX.DebugCall())
            {
                List<Melretro.SharePoint.DiagnosticManager.CoreServices.Objects.SPFarmStats> ret = new List<Melretro.SharePoint.DiagnosticManager.CoreServices.Objects.SPFarmStats>();
                GetSPDataObjectList("p_GetSPFarmStats_bySPFarmID",
                                     (parameters, log) =>
                                     {
                                         logX.DebugFormat("SPFarmID = {0}", SPFarmID);
                                         // The farm id goes to index 1, matching the layout used
                                         // by the other farm-keyed procedures in this class.
                                         parameters[1].Value = SPFarmID;
                                     },
                                    (SqlDataReader dataReader) =>
                                    {
                                        ret.Add(Objects.SPFarmStats.ReadDataReader(dataReader));
                                    });
                return ret;
            }
        }

        /// <summary>
        /// Get farm statistics list by farm id with max number of stats returned
        /// </summary>
        /// <param name="SPFarmID"></param>
        /// <returns></returns>
        public static List<Melretro.SharePoint.DiagnosticManager.CoreServices.Objects.SPFarmStats> GetSPFarmStats_bySPFarmID_wMax(int SPFarmID, int statCount)
        {
            using (logX.DebugCall())
            {
                List<Melretro.SharePoint.DiagnosticManager.CoreServices.Objects.SPFarmStats> ret = new List<Melretro.SharePoint.DiagnosticManager.CoreServices.Objects.SPFarmStats>();
                // Capped farm query. Unlike the OS statistics version, the procedure name is a
                // literal, but the parameter layout is the same: key at index 1, count at index 2.
                GetSPDataObjectList("p_GetSPFarmStats_bySPFarmID_wMax",
                                     (parameters, log) =>
                                     {
                                         logX.DebugFormat("SPFarmID = {0}", SPFarmID);
                                         logX.DebugFormat("statCount = {0}", statCount);
                                         parameters[1].Value = SPFarmID;
                                         // As with the other capped lookups, the count is bound
                                         // without any check, so the procedure alone decides how
                                         // zero or negative values behave.
                                         parameters[2].Value = statCount;
                                     },
                                    (SqlDataReader dataReader) =>
                                    {
                                        ret.Add(Objects.SPFarmStats.ReadDataReader(dataReader));
                                    });
                return ret;
            }
        }

        /// <summary>
        /// Get SPWebAppStat list
        /// </summary>
        /// <returns></returns>
        public static List<Melretro.SharePoint.DiagnosticManager.CoreServices.Objects.SPWebAppStats> GetSPWebAppStats()
        {
            using (logX.DebugCall())
            {
                List<Melretro.SharePoint.DiagnosticManager.CoreServices.Objects.SPWebAppStats> ret = new List<Melretro.SharePoint.DiagnosticManager.CoreServices.Objects.SPWebAppStats>();
                // Unfiltered web application statistics: no parameter callback is passed, so the
                // procedure runs without inputs.
                GetSPDataObjectList("p_GetSPWebAppStats",
                                     null,
                                    (SqlDataReader dataReader) =>
                                    {
                                        ret.Add(Objects.SPWebAppStats.ReadDataReader(dataReader));
                                    });
                return ret;
            }
        }

        /// <summary>
        /// Get SPWebAppStat list by farmID
        /// </summary>
        /// <param name="SPFarmID"></param>
        /// <returns></returns>
        public static List<Melretro.SharePoint.DiagnosticManager.CoreServices.Objects.SPWebAppStats> GetSPWebAppStats_bySPFarmID(int SPFarmID)
        {
            using (logX.DebugCall())
            {
                List<Melretro.SharePoint.DiagnosticManager.CoreServices.Objects.SPWebAppStats> ret = new List<Melretro.SharePoint.DiagnosticManager.CoreServices.Objects.SPWebAppStats>();
                // The farm-keyed web application statistics use a single integer key at index 1.
                GetSPDataObjectList("p_GetSPWebAppStats_bySPFarmID",
                                     (parameters, log) =>
                                     {
                                         logX.DebugFormat("SPFarmID = {0}", SPFarmID);
                                         parameters[1].Value = SPFarmID;
                                     },
                                    (SqlDataReader dataReader) =>
                                    {
                                        ret.Add(Objects.SPWebAppStats.ReadDataReader(dataReader));
                                    });
                return ret;
            }
        }

        /// <summary>
        /// Get SPWebAppStat list by farmID w/ statCount max
        /// </summary>
        /// <param name="SPFarmID"></param>
        /// <param name="statCount">Maximum number of results</param>
        /// <returns></returns>
        public static List<Melretro.SharePoint.DiagnosticManager.CoreServices.Objects.SPWebAppStats> GetSPWebAppStats_bySPFarmID_wMax(int SPFarmID, int statCount)
        {
            using (logX.DebugCall())
            {
                List<Melretro.SharePoint.DiagnosticManager.CoreServices.Objects.SPWebAppStats> ret = new List<Melretro.SharePoint.DiagnosticManager.CoreServices.Objects.SPWebAppStats>();
                // Farm id at index 1 and result count at index 2. The caller's statCount is
                // forwarded unchanged, so a count of 10 asks the procedure for at most 10 rows.
                GetSPDataObjectList("p_GetSPWebAppStats_bySPFarmID_wMax",
                                     (parameters, log) =>
                                     {
                                         logX.DebugFormat("SPFarmID = {0}", SPFarmID);
                                         logX.DebugFormat("statCount = {0}", statCount);
                                         parameters[1].Value = SPFarmID;
                                         parameters[2].Value = statCount;
                                     },
                                    (SqlDataReader dataReader) =>
                                    {
                                        ret.Add(Objects.SPWebAppStats.ReadDataReader(dataReader));
                                    });
                return ret;
            }
        }	
		/// <summary>
        /// Get SPWebAppStat list by webAppID w/ statCount max
        /// </summary>
        /// <param name="WebAppID"></param>
        /// <param name="statCount">Maximum number of results</param>
        /// <returns></returns>
        public static List<Melretro.SharePoint.DiagnosticManager.CoreServices.Objects.SPWebAppStats> GetSPWebAppStats_byWebAppID_wMax(string WebAppID, int statCount)
        {
            using (logX.DebugCall())
            {
                List<Melretro.SharePoint.DiagnosticManager.CoreServices.Objects.SPWebAppStats> ret = new List<Melretro.SharePoint.DiagnosticManager.CoreServices.Objects.SPWebAppStats>();
                // Web application variant of the capped query: the string id goes to index 1 and
                // the count to index 2, mirroring the farm-keyed version above.
                GetSPDataObjectList("p_GetSPWebAppStats_byWebAppID_wMax",
                                     (parameters, log) =>
                                     {
                                         logX.DebugFormat("WebAppID = {0}", WebAppID);
                                         logX.DebugFormat("statCount = {0}", statCount);
                                         // A null WebAppID leaves Value null here as well, the
                                         // same way as in the page lookup keyed by web
                                         // application.
                                         parameters[1].Value = WebAppID;
                                         parameters[2].Value = statCount;
                                     },
                                    (SqlDataReader dataReader) =>
                                    {
                                        ret.Add(Objects.SPWebAppStats.ReadDataReader(dataReader));
                                    });
                return ret;
            }
        }
        /// <summary>
        /// Get SPWebAppStat list by farmID - 30 days ago
        /// </summary>
        /// <param name="SPFarmID"></param>
        /// <returns></returns>
        public static List<Melretro.SharePoint.DiagnosticManager.CoreServices.Objects.SPWebAppStats> GetSPWebAppStats_bySPFarmID_30daysago(int SPFarmID)
        {
            using (logX.DebugCall())
            {
                List<Melretro.SharePoint.DiagnosticManager.CoreServices.Objects.SPWebAppStats> ret = new List<Melretro.SharePoint.DiagnosticManager.CoreServices.Objects.SPWebAppStats>();
                // The thirty-day window exists only in the procedure's name; no date is computed
                // or passed from here, just the farm id.
                GetSPDataObjectList("p_GetSPWebAppStats_bySPFarmID_30daysago",
                                     (parameters, log) =>
                                     {
                                         logX.DebugFormat("SPFarmID = {0}", SPFarmID);
                                         parameters[1].Value = SPFarmID;
                                     },
                                    (SqlDataReader dataReader) =>
                                    {
                                        ret.Add(Objects.SPWebAppStats.ReadDataReader(dataReader));
                                    });
                return ret;
            }
        }


        /// <summary>
        /// Unlike most of its neighbours, this method takes no key and no count: the procedure runs
        /// with no parameter callback and each row becomes one SPWebAppCDBStats.
        /// </summary>
        public static List<Melretro.SharePoint.DiagnosticManager.CoreServices.Objects.SPWebAppCDBStats> GetSPWebAppCDBStats()
        {
            using (logX.DebugCall())
            {
                List<Melretro.SharePoint.DiagnosticManager.CoreServices.Objects.SPWebAppCDBStats> ret = new List<Melretro.SharePoint.DiagnosticManager.CoreServices.Objects.SPWebAppCDBStats>();
                GetSPDataObjectList("p_GetSPWebAppCDBStats",
                                     null,
                                    (SqlDataReader dataReader) =>
                                    {
                                        // The statistics rows are kept in the order the procedure
                                        // returns them; the method adds nothing beyond mapping
                                        // each row.
                                        ret.Add(Objects.SPWebAppCDBStats.ReadDataReader(dataReader));
                                    });
                return ret;
            }
        }

    }
}
