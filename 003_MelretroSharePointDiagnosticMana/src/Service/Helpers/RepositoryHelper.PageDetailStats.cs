/*
 * Runs stored procedures that return page statistics, per-control detail rows, control counts,
 * monitored pages, message texts and server lists, and maps each result set into model objects.
 * Every method follows one path: it wraps its parameter assignments in an InputParamsMapper and
 * its row mapping in a ReadDataReader, then hands both to GetSPDataObjectList together with a
 * procedure name. The callbacks write into a local list, a local int or a caller's object, so the
 * results are complete only once GetSPDataObjectList returns. Each method runs inside a
 * logX.DebugCall scope, and the mappers log their inputs before assigning them.
 */
using System;
using System.Collections.Generic;

using Melretro.SharePoint.DiagnosticManager.CoreServices.Objects;
using System.Data.SqlClient;
using BBS.TracerX;

namespace Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers
{
    public static partial class RepositoryHelper
    {
        /// <summary>
        /// Returns the page's statistics rows for the given date range, tagging each row with the
        /// server it came from.
        /// </summary>
        public static List<SPPageStatistic> GetSPPageStatistics_byPageID_overRange(int SPMonitoredPageID, DateTime startDate, DateTime endDate)
        {
            using (logX.DebugCall())
            {
                List<SPPageStatistic> ret = new List<SPPageStatistic>();
                var SPDOStoredProcedureName = "p_GetSPPageStatistics_byPageID_overRange";
                // Values start at parameters[1], and the mapper leaves index 0 alone, so these
                // indexes must follow the procedure's parameter order as the collection presents
                // it. The logging sits inside the lambda, so it runs only when GetSPDataObjectList
                // invokes the mapper.
                var SPDOInputParamsMapper = new InputParamsMapper((parameters, log) =>
                {
                    logX.DebugFormat("SPMonitoredPageID = {0}", SPMonitoredPageID);
                    logX.DebugFormat("startDate = {0}", startDate);
                    logX.DebugFormat("endDate = {0}", endDate);

                    parameters[1].Value = SPMonitoredPageID;
                    parameters[2].Value = startDate;
                    parameters[3].Value = endDate;

                });
                // Runs once per result row. ServerName is assigned after
                // SPPageStatistic.ReadDataReader builds the row, so the procedure must return a
                // ServerName column. A NULL there reaches the string cast as DBNull and throws,
                // which ends the read part way through.
                var SPDOReadDataReader = new ReadDataReader((dataReader) =>
                {
                    var row = SPPageStatistic.ReadDataReader(dataReader);
                    row.ServerName = (string)dataReader["ServerName"];
                    ret.Add(row);
                });
                GetSPDataObjectList(SPDOStoredProcedureName, SPDOInputParamsMapper, SPDOReadDataReader);
                return ret;
            }
        }

        #region Objects_SPPageDetailStats
        /// <summary>
        /// Passes null instead of a mapper because no inputs are sent. The procedure name comes
        /// from the GetSPPageDetailStats_StoredProcedure member rather than a literal, unlike the
        /// methods that name their procedures inline.
        /// </summary>
        public static List<SPPageDetailStats> GetSPPageDetailStats()
        {
            using (logX.DebugCall())
            {
                List<SPPageDetailStats> ret = new List<SPPageDetailStats>();
                GetSPDataObjectList(GetSPPageDetailStats_StoredProcedure, null,
                                    dataReader => ret.Add(SPPageDetailStats.ReadDataReader(dataReader)));
                return ret;
            }
        }
        /// <summary>
        /// Returns the detail-stats rows for one server. SPServerID is the only input and goes into
        /// slot 1.
        /// </summary>
        public static List<SPPageDetailStats> GetSPPageDetailStats_bySPServerID(int SPServerID)
        {
            using (logX.DebugCall())
            {
                List<SPPageDetailStats> ret = new List<SPPageDetailStats>();
                var SPDOStoredProcedureName = GetSPPageDetailStats_bySPServerID_StoredProcedure;
                var SPDOInputParamsMapper = new InputParamsMapper((parameters, log) =>
                {
                    logX.DebugFormat("SPServerID = {0}", SPServerID);

                    parameters[1].Value = SPServerID;
                });
                var SPDOReadDataReader = new ReadDataReader((dataReader) =>
                {
                    ret.Add(SPPageDetailStats.ReadDataReader(dataReader));
                });
                GetSPDataObjectList(SPDOStoredProcedureName, SPDOInputParamsMapper, SPDOReadDataReader);
                return ret;
            }
        }
        /// <summary>
        /// Narrows the detail-stats query to one server and one monitored page. Slot 1 takes the
        /// server and slot 2 takes the page, so swapping the two arguments would silently query a
        /// different server and page pair rather than fail.
        /// </summary>
        public static List<SPPageDetailStats> GetSPPageDetailStats_bySPServerIDPageID(int SPServerID, int SPMonitoredPageID)
        {
            using (logX.DebugCall())
            {
                List<SPPageDetailStats> ret = new List<SPPageDetailStats>();
                var SPDOStoredProcedureName = GetSPPageDetailStats_bySPServerIDPageID_StoredProcedure;
                var SPDOInputParamsMapper = new InputParamsMapper((parameters, log) =>
                {
                    logX.DebugFormat("SPServerID = {0}", SPServerID);
                    logX.DebugFormat("SPMonitoredPageID = {0}", SPMonitoredPageID);

                    parameters[1].Value = SPServerID;
                    parameters[2].Value = SPMonitoredPageID;
                });
                var SPDOReadDataReader = new ReadDataReader((dataReader) =>
                {
                    ret.Add(SPPageDetailStats.ReadDataReader(dataReader));
                });
                GetSPDataObjectList(SPDOStoredProcedureName, SPDOInputParamsMapper, SPDOReadDataReader);

                return ret;
            }
        }

        /// <summary>
        /// Adds statCount as a third input and passes it through unchanged. Zero or negative values
        /// are not checked here, so what they produce depends only on the procedure.
        /// </summary>
        public static List<SPPageDetailStats> GetSPPageDetailStats_bySPServerIDPageID_wMax(int SPServerID, int SPMonitoredPageID, int statCount)
        {
            using (logX.DebugCall())
            {
                List<SPPageDetailStats> ret = new List<SPPageDetailStats>();
                var SPDOStoredProcedureName = "p_GetSPPageDetailStats_bySPServerIDPageID_wMax";
                var SPDOInputParamsMapper = new InputParamsMapper((parameters, log) =>
                {
                    logX.DebugFormat("SPServerID = {0}", SPServerID);
                    logX.DebugFormat("SPMonitoredPageID = {0}", SPMonitoredPageID);
                    logX.DebugFormat("statCount = {0}", statCount);

                    parameters[1].Value = SPServerID;
                    parameters[2].Value = SPMonitoredPageID;
                    parameters[3].Value = statCount;

                });
                var SPDOReadDataReader = new ReadDataReader((dataReader) =>
                {
                    ret.Add(SPPageDetailStats.ReadDataReader(dataReader));
                });
                GetSPDataObjectList(SPDOStoredProcedureName, SPDOInputParamsMapper, SPDOReadDataReader);
                return ret;
            }
        }

        /// <summary>
        /// Identical to the _wMax query plus an AsOfUTC cut-off in slot 4. The DateTime is passed
        /// as given with no conversion, so a local-time value reaches the procedure unchanged.
        /// </summary>
        public static List<SPPageDetailStats> GetSPPageDetailStatsAsOf_bySPServerIDPageID_wMax(int SPServerID, int SPMonitoredPageID, int statCount, DateTime AsOfUTC)
        {
            using (logX.DebugCall())
            {
                List<SPPageDetailStats> ret = new List<SPPageDetailStats>();
                var SPDOStoredProcedureName = "p_GetSPPageDetailStatsAsOf_bySPServerIDPageID_wMax";
                var SPDOInputParamsMapper = new InputParamsMapper((parameters, log) =>
                {
                    logX.DebugFormat("SPServerID = {0}", SPServerID);
                    logX.DebugFormat("SPMonitoredPageID = {0}", SPMonitoredPageID);
                    logX.DebugFormat("statCount = {0}", statCount);
                    logX.DebugFormat("AsOfUTC = {0}", AsOfUTC);

                    parameters[1].Value = SPServerID;
                    parameters[2].Value = SPMonitoredPageID;
                    parameters[3].Value = statCount;
                    parameters[4].Value = AsOfUTC;

                });
                var SPDOReadDataReader = new ReadDataReader((dataReader) =>
                {
                    ret.Add(SPPageDetailStats.ReadDataReader(dataReader));
                });
                GetSPDataObjectList(SPDOStoredProcedureName, SPDOInputParamsMapper, SPDOReadDataReader);
                return ret;
            }
        }
        
        /// <summary>
        /// Returns a server's detail stats for one page between startDate and endDate. As with the
        /// page-statistics range query, each row gets ServerName from its own column after mapping,
        /// so that column must be present and non-null.
        /// </summary>
        public static List<SPPageDetailStats> GetSPPageDetailStats_bySPServerIDPageID_overRange(int SPServerID, int SPMonitoredPageID, DateTime startDate, DateTime endDate)
        {
            using (logX.DebugCall())
            {
                List<SPPageDetailStats> ret = new List<SPPageDetailStats>();
                var SPDOStoredProcedureName = "p_GetSPPageDetailStats_bySPServerIDPageID_overRange";
                var SPDOInputParamsMapper = new InputParamsMapper((parameters, log) =>
                {
                    logX.DebugFormat("SPServerID = {0}", SPServerID);
                    logX.DebugFormat("SPMonitoredPageID = {0}", SPMonitoredPageID);
                    logX.DebugFormat("startDate = {0}", startDate);
                    logX.DebugFormat("endDate = {0}", endDate);

                    parameters[1].Value = SPServerID;
                    parameters[2].Value = SPMonitoredPageID;
                    parameters[3].Value = startDate;
                    parameters[4].Value = endDate;

                });
                var SPDOReadDataReader = new ReadDataReader((dataReader) =>
                {
                    var row = SPPageDetailStats.ReadDataReader(dataReader);
                    row.ServerName = (string)dataReader["ServerName"];
                    ret.Add(row);
                });
                GetSPDataObjectList(SPDOStoredProcedureName, SPDOInputParamsMapper, SPDOReadDataReader);
                return ret;
            }
        }
        
        /// <summary>
        /// Writes its results into the caller's overview instead of returning them. Each row
        /// overwrites all six counters, so with two rows the second row's values remain. With no
        /// rows the overview keeps whatever values it already had. A null overview throws only once
        /// a row is read.
        /// </summary>
        public static void GetControlCounts_bySPServerIDPageID(int SPServerID, int SPMonitoredPageID, DateTime AsOfUTC, SPServerPageOverview overview)
        {
            using (logX.DebugCall())
            {
                var SPDOStoredProcedureName = "p_GetControlCounts_bySPServerIDPageID";
                var SPDOInputParamsMapper = new InputParamsMapper((parameters, log) =>
                {
                    logX.DebugFormat("SPServerID = {0}", SPServerID);
                    logX.DebugFormat("SPMonitoredPageID = {0}", SPMonitoredPageID);
                    logX.DebugFormat("AsOfUTC = {0}", AsOfUTC);

                    parameters[1].Value = SPServerID;
                    parameters[2].Value = SPMonitoredPageID;
                    parameters[3].Value = AsOfUTC;
                });
                // Each (int) cast unboxes the column value directly, so a NULL count or a non-int
                // column type such as bigint throws InvalidCastException instead of being
                // converted.
                var SPDOReadDataReader = new ReadDataReader((dataReader) =>
                {
                    overview.warningHtmlControls = (int)dataReader["HTMLControlWarningCount"];
                    overview.criticalHtmlControls = (int)dataReader["HTMLControlCriticalCount"];
                    overview.warningWebParts = (int)dataReader["WebPartWarningCount"];
                    overview.criticalWebParts = (int)dataReader["WebPartCriticalCount"];
                    overview.warningWebControls = (int)dataReader["WebControlWarningCount"];
                    overview.criticalWebControls = (int)dataReader["WebControlCriticalCount"];
                });
                GetSPDataObjectList(SPDOStoredProcedureName, SPDOInputParamsMapper, SPDOReadDataReader);
            }
        }
        #endregion

        #region Objects_SPPageDetailWebControl
        /// <summary>
        /// Loads the web-control rows that belong to one detail-stats record, keyed by
        /// SPDetailStatsID.
        /// </summary>
        public static List<SPPageDetailWebControl> GetSPPageDetailWebControl(int SPDetailStatsID)
        {
            using (logX.DebugCall())
            {
                List<SPPageDetailWebControl> ret = new List<SPPageDetailWebControl>();
                var SPDOStoredProcedureName = GetSPPageDetailWebControl_StoredProcedure;
                var SPDOInputParamsMapper = new InputParamsMapper((parameters, log) =>
                {
                    logX.DebugFormat("SPDetailStatsID = {0}", SPDetailStatsID);

                    parameters[1].Value = SPDetailStatsID;
                });
                var SPDOReadDataReader = new ReadDataReader((dataReader) => { ret.Add(SPPageDetailWebControl.ReadDataReader(dataReader)); });
                GetSPDataObjectList(SPDOStoredProcedureName, SPDOInputParamsMapper, SPDOReadDataReader);
                return ret;
            }
        }
        #endregion

        #region Objects_SPPageDetailWebPart
        /// <summary>
        /// Loads the web-part rows for one detail-stats record, following the same single-key
        /// pattern as the web-control lookup.
        /// </summary>
        public static List<SPPageDetailWebPart> GetSPPageDetailWebPart(int SPDetailStatsID)
        {
            using (logX.DebugCall())
            {
                List<SPPageDetailWebPart> ret = new List<SPPageDetailWebPart>();
                var SPDOStoredProcedureName = GetSPPageDetailWebPart_StoredProcedure;
                var SPDOInputParamsMapper = new InputParamsMapper((parameters, log) =>
                {
                    logX.DebugFormat("SPDetailStatsID = {0}", SPDetailStatsID);

                    parameters[1].Value = SPDetailStatsID;
                });
                var SPDOReadDataReader = new ReadDataReader((dataReader) => { ret.Add(SPPageDetailWebPart.ReadDataReader(dataReader)); });
                GetSPDataObjectList(SPDOStoredProcedureName, SPDOInputParamsMapper, SPDOReadDataReader);
                return ret;
            }
        }
        #endregion

        #region Objects_SPPageDetailHTMLControl
        /// <summary>
        /// Loads the HTML-control rows for one detail-stats record. It is the third of three
        /// lookups that differ only in procedure name and row type.
        /// </summary>
        public static List<SPPageDetailHTMLControl> GetSPPageDetailHTMLControl(int SPDetailStatsID)
        {
            using (logX.DebugCall())
            {
                List<SPPageDetailHTMLControl> ret = new List<SPPageDetailHTMLControl>();
                var SPDOStoredProcedureName = GetSPPageDetailHTMLControl_StoredProcedure;
                var SPDOInputParamsMapper = new InputParamsMapper((parameters, log) =>
                {
                    logX.DebugFormat("SPDetailStatsID = {0}", SPDetailStatsID);

                    parameters[1].Value = SPDetailStatsID;
                });
                var SPDOReadDataReader = new ReadDataReader((dataReader) => { ret.Add(SPPageDetailHTMLControl.ReadDataReader(dataReader)); });
                GetSPDataObjectList(SPDOStoredProcedureName, SPDOInputParamsMapper, SPDOReadDataReader);
                return ret;
            }
        }
        #endregion

        /// <summary>
        /// Returns a single count from the first column of the result. If the procedure returns no
        /// row, the initial 0 is returned, so "no data" and a real count of zero look the same to
        /// the caller.
        /// </summary>
        public static int GetSPMonitoredFarms_WFECount(int SPFarmID)
        {
            using (logX.DebugCall())
            {
                int wfeCount = 0;
                var SPDOStoredProcedureName = "p_GetSPMonitoredFarms_WFECount";
                var SPDOInputParamsMapper = new InputParamsMapper((parameters, log) =>
                {
                    logX.DebugFormat("SPFarmID = {0}", SPFarmID);

                    parameters[1].Value = SPFarmID;
                });
                // Reads the column by ordinal 0, so the column's name does not matter but its
                // position does. If several rows arrive, the last one's value replaces the earlier
                // ones.
                var SPDOReadDataReader = new ReadDataReader((dataReader) =>
                {
                    wfeCount = dataReader.GetInt32(0);
                });
                GetSPDataObjectList(SPDOStoredProcedureName, SPDOInputParamsMapper, SPDOReadDataReader);
                return wfeCount;
            }
        }

        /// <summary>
        /// Collects rows into a list only to pick the first one. Returns null when nothing matches,
        /// and any extra rows are read and then dropped.
        /// </summary>
        public static SPMonitoredPage GetSPMonitoredPage_byID(int SPMonitoredPageID)
        {
            using (logX.DebugCall())
            {
                var ret = new List<SPMonitoredPage>();
                var SPDOStoredProcedureName = "p_GetSPMonitoredPage_byID";
                var SPDOInputParamsMapper = new InputParamsMapper((parameters, log) =>
                {
                    logX.DebugFormat("SPMonitoredPageID = {0}", SPMonitoredPageID);

                    parameters[1].Value = SPMonitoredPageID;
                });
                var SPDOReadDataReader = new ReadDataReader((dataReader) => { ret.Add(SPMonitoredPage.ReadDataReader(dataReader)); });
                GetSPDataObjectList(SPDOStoredProcedureName, SPDOInputParamsMapper, SPDOReadDataReader);
                if (ret.Count > 0) return ret[0];
                return null;
            }
        }

        #region Objects_SPMessageText
        /// <summary>
        /// Returns every message text. Like the unfiltered detail-stats query, it passes null for
        /// the mapper because the procedure takes no inputs.
        /// </summary>
        public static List<SPMessageText> GetSPMessageText()
        {
            using (logX.DebugCall())
            {
                List<SPMessageText> ret = new List<SPMessageText>();
                GetSPDataObjectList("p_GetSPMessageText", null,
                                    dataReader => ret.Add(SPMessageText.ReadDataReader(dataReader)));
                return ret;
            }
        }
        /// <summary>
        /// Looks up one message text by ID with the same first-row-or-null rule as the
        /// monitored-page lookup. Callers must handle a null result for an unknown ID.
        /// </summary>
        public static SPMessageText GetSPMessageText_byID(int SPMessageTextID)
        {
            using (logX.DebugCall())
            {
                var ret = new List<SPMessageText>();
                var SPDOStoredProcedureName = "p_GetSPMessageText_byID";
                var SPDOInputParamsMapper = new InputParamsMapper((parameters, log) =>
                {
                    logX.DebugFormat("SPMessageTextID = {0}", SPMessageTextID);

                    parameters[1].Value = SPMessageTextID;
                });
                var SPDOReadDataReader = new ReadDataReader((dataReader) => { ret.Add(SPMessageText.ReadDataReader(dataReader)); });
                GetSPDataObjectList(SPDOStoredProcedureName, SPDOInputParamsMapper, SPDOReadDataReader);
                if (ret.Count > 0) return ret[0];
                return null;
            }
        }
        #endregion


        #region Objects_SPMonitoredServer
        /// <summary>
        /// Returns SPServerPageActivation records rather than server objects, one per row the
        /// procedure yields for the page.
        /// </summary>
        public static List<SPServerPageActivation> GetMonitoredServers_forPage(int SPMonitoredPageID)
        {
            using (logX.DebugCall())
            {
                var ret = new List<SPServerPageActivation>();
                var SPDOStoredProcedureName = "p_GetSPMonitoredServers_forPage";
                var SPDOInputParamsMapper = new InputParamsMapper((parameters, log) =>
                {
                    logX.DebugFormat("SPMonitoredPageID = {0}", SPMonitoredPageID);

                    parameters[1].Value = SPMonitoredPageID;
                });
                var SPDOReadDataReader = new ReadDataReader((dataReader) => { ret.Add(SPServerPageActivation.ReadDataReader(dataReader)); });
                GetSPDataObjectList(SPDOStoredProcedureName, SPDOInputParamsMapper, SPDOReadDataReader);
                return ret;
            }
        }

        /// <summary>
        /// Returns SPMonitoredServer objects for the page. It differs from the activation query
        /// only in procedure name and row type; which servers count as active is decided by the
        /// procedure, not here.
        /// </summary>
        public static List<SPMonitoredServer> GetSPMonitoredServers_activeForPage(int SPMonitoredPageID)
        {
            using (logX.DebugCall())
            {
                var ret = new List<SPMonitoredServer>();
                var SPDOStoredProcedureName = "p_GetSPMonitoredServers_activeForPage";
                var SPDOInputParamsMapper = new InputParamsMapper((parameters, log) =>
                {
                    logX.DebugFormat("SPMonitoredPageID = {0}", SPMonitoredPageID);

                    parameters[1].Value = SPMonitoredPageID;
                });
                var SPDOReadDataReader = new ReadDataReader((dataReader) => { ret.Add(SPMonitoredServer.ReadDataReader(dataReader)); });
                GetSPDataObjectList(SPDOStoredProcedureName, SPDOInputParamsMapper, SPDOReadDataReader);
                return ret;
            }
        }
        #endregion
    }
}
