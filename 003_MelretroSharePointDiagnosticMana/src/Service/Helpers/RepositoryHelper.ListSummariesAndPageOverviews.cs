/*
 * Runs named stored procedures against the diagnostic repository and turns their result rows into
 * model objects: SharePoint list statistics at farm, web-application and site-collection scope,
 * per-server page activity, repository and grooming-log records, and alerts. Every method follows
 * the same pattern. It hands GetSPDataObjectList a procedure name, a delegate that writes the
 * method's arguments into the SqlParameter array (or null when the procedure takes none), and a
 * delegate that turns the reader's current row into objects. The row delegate appends to a list
 * local to the method, which the anonymous delegate captures, so no state is shared between calls.
 * Single-object methods keep only the first row and return null when there is none, while the
 * size-summary methods fill an SPListsGraphs supplied by the caller.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;

using BBS.TracerX;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Objects;

namespace Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers
{
    /// <summary>
    /// Helper for MOSS performance and stress data measures.
    /// </summary>
    public static partial class RepositoryHelper
    {
        /// <summary>
        /// Returns the lists with the largest document counts for one farm. RecordCount is passed
        /// through unchanged with no range check, so zero or negative values reach the procedure as
        /// given. Result order is the order in which rows arrive, since nothing here sorts them.
        /// </summary>
        public static List<SPList> GetSPLists_LargestDocCount_byFarm(Int32 SPFarmID, Int32 RecordCount)
        {
            // The DebugCall scope is disposed when the using block exits, whether by return or by
            // exception, which closes this method's entry in the debug trace.
            using (logX.DebugCall())
            {
                // The list is created before the call so that the row delegate below can close
                // over it; it stays empty, never null, when no rows come back.
                List<SPList> ret = new List<SPList>();

                GetSPDataObjectList("p_GetSPLists_LargestDocCount_byFarm",
                    delegate(SqlParameter[] parameters, Logger log)
                    {
                        // Arguments are logged inside the parameter delegate, so they appear in
                        // the trace only when GetSPDataObjectList actually invokes it.
                        logX.DebugFormat("SPFarmID = {0}", SPFarmID);
                        logX.DebugFormat("RecordCount = {0}", RecordCount);

                        /* @SPFarmID }*/      parameters[1].Value = SPFarmID;
                        /* @RecordCount }*/   parameters[2].Value = RecordCount;
                    },
                    delegate(SqlDataReader dataReader)
                    {
                        // Uses ReadDataReader2 rather than the ReadDataReader used by the
                        // SumDocSilos methods, so each reader must stay matched to the column
                        // layout of its own procedure when either one changes.
                        ret.Add(SPList.ReadDataReader2(dataReader));
                    }
                 );

                return ret;
            }
        }

        public static List<SPList> GetSPLists_LargestDocCount_byWebApp(String WebAppID, Int32 RecordCount)
        {
            using (logX.DebugCall())
            {
                List<SPList> ret = new List<SPList>();

                GetSPDataObjectList("p_GetSPLists_LargestDocCount_byWebApp",
                    delegate(SqlParameter[] parameters, Logger log)
                    {
                        logX.DebugFormat("WebAppID = {0}", WebAppID);
                        logX.DebugFormat("RecordCount = {0}", RecordCount);

                        /* @DBInstance }*/    parameters[1].Value = WebAppID;
                        /* @RecordCount }*/   parameters[2].Value = RecordCount;
                    },
                    delegate(SqlDataReader dataReader)
                    {
                        ret.Add(SPList.ReadDataReader2(dataReader));
                    }
                 );

                return ret;
            }
        }

        /// <summary>
        /// Site-collection variant: SCID goes to slot 1 and RecordCount to slot 2, the same layout
        /// as the other two LargestDocCount methods.
        /// </summary>
        public static List<SPList> GetSPLists_LargestDocCount_bySiteCollection(Int32 SCID, Int32 RecordCount)
        {
            using (logX.DebugCall())
            {
                List<SPList> ret = new List<SPList>();

                GetSPDataObjectList("p_GetSPLists_LargestDocCount_bySiteCollection",
                    delegate(SqlParameter[] parameters, Logger log)
                    {
                        logX.DebugFormat("SCID = {0}", SCID);
                        logX.DebugFormat("RecordCount = {0}", RecordCount);

                        /* @SCID }*/          parameters[1].Value = SCID;
                        /* @RecordCount }*/   parameters[2].Value = RecordCount;
                    },
                    delegate(SqlDataReader dataReader)
                    {
                        ret.Add(SPList.ReadDataReader2(dataReader));
                    }
                 );

                return ret;
            }
        }

        /// <summary>
        /// Fill SPListsGraphs instance with data for a given SP Farm
        /// </summary>
        /// <param name="SPFarmID"></param>
        /// <param name="lg"></param>
        public static void GetSPLists_SizeSummary_byFarm(Int32 SPFarmID, SPListsGraphs lg)
        {
            using (logX.DebugCall())
            {
                // Nothing is returned here; every row is folded into the caller's lg through
                // ReadDataReader_BySize. The caller therefore creates lg beforehand and reads the
                // results from it after this method returns.
                GetSPDataObjectList("p_GetSPLists_SizeSummary_byFarm",
                    delegate(SqlParameter[] parameters, Logger log)
                    {
                        logX.DebugFormat("SPFarmID = {0}", SPFarmID);

                        /* @SPFarmID }*/   parameters[1].Value = SPFarmID;
                    },
                    delegate(SqlDataReader dataReader)
                    {
                        // The same lg instance is passed for every row, so all rows of the result
                        // land in one object rather than in a list.
                        SPListsGraphs.ReadDataReader_BySize(dataReader, lg);
                    }
                 );
            }
        }

        /// <summary>
        /// Fill SPListsGraphs instance with data for a given WebApplicaion within SP Farm
        /// </summary>
        /// <param name="WebAppID"></param>
        /// <param name="lg"></param>
        public static void GetSPLists_SizeSummary_byWebApp(String WebAppID, SPListsGraphs lg)
        {
            // Same as GetSPLists_SizeSummary_byFarm, except that the web-application string is
            // sent in the @DBInstance slot.
            using (logX.DebugCall())
            {
                GetSPDataObjectList("p_GetSPLists_SizeSummary_byWebApp",
                    delegate(SqlParameter[] parameters, Logger log)
                    {
                        logX.DebugFormat("WebAppID = {0}", WebAppID);

                        /* @DBInstance }*/   parameters[1].Value = WebAppID;
                    },
                    delegate(SqlDataReader dataReader)
                    {
                        SPListsGraphs.ReadDataReader_BySize(dataReader, lg);
                    }
                 );
            }
        }

        /// <summary>
        /// Fill SPListsGraphs instance with data for a given SiteCollection within SP Farm
        /// </summary>
        /// <param name="SCID"></param>
        /// <param name="lg"></param>
        public static void GetSPLists_SizeSummary_bySiteCollection(Int32 SCID, SPListsGraphs lg)
        {
            // Site-collection counterpart of the two size-summary methods above, filling the same
            // caller-owned lg with SCID in slot 1.
            using (logX.DebugCall())
            {
                GetSPDataObjectList("p_GetSPLists_SizeSummary_bySiteCollection",
                    delegate(SqlParameter[] parameters, Logger log)
                    {
                        logX.DebugFormat("SCID = {0}", SCID);

                        /* @SCID }*/   parameters[1].Value = SCID;
                    },
                    delegate(SqlDataReader dataReader)
                    {
                        SPListsGraphs.ReadDataReader_BySize(dataReader, lg);
                    }
                 );
            }
        }

        /// <summary>
        /// Get SharePoint document silo summary for a SharePoint farm.
        /// </summary>
        /// <param name="SPFarmID">A SPMonitoredFarm.SPMonitoredFarmID value</param>
        /// <returns>SPList summary instance or NULL</returns>
        public static SPList GetSPLists_SumDocSilos_byFarm(Int32 SPFarmID)
        {
            using (logX.DebugCall())
            {
                List<SPList> ret = new List<SPList>();

                GetSPDataObjectList("p_GetSPLists_SumDocSilos_byFarm",
                    delegate(SqlParameter[] parameters, Logger log)
                    {
                        logX.DebugFormat("SPFarmID = {0}", SPFarmID);

                        /* @SPFarmID }*/   parameters[1].Value = SPFarmID;
                    },
                    delegate(SqlDataReader dataReader)
                    {
                        // Uses ReadDataReader, not ReadDataReader2, so this procedure's rows must
                        // match the column layout that reader expects.
                        ret.Add(SPList.ReadDataReader(dataReader));
                    }
                 );

                // Only the first row is kept: any further rows are still read and converted, but
                // they are discarded. An empty result gives null, so callers must check for null.
                if (ret.Count == 0)
                    return null;
                else
                    return ret[0];
            }
        }

        public static SPList GetSPLists_SumDocSilos_byWebApp(String WebAppID)
        {
            using (logX.DebugCall())
            {
                List<SPList> ret = new List<SPList>();

                GetSPDataObjectList("p_GetSPLists_SumDocSilos_byWebApp",
                    delegate(SqlParameter[] parameters, Logger log)
                    {
                        logX.DebugFormat("WebAppID = {0}", WebAppID);

                        /* @DBInstance }*/    parameters[1].Value = WebAppID;
                    },
                    delegate(SqlDataReader dataReader)
                    {
                        ret.Add(SPList.ReadDataReader(dataReader));
                    }
                 );

                if (ret.Count == 0)
                    return null;
                else
                    return ret[0];
            }
        }

        /// <summary>
        /// Site-collection counterpart of the two SumDocSilos methods above, with the same
        /// first-row-or-null rule.
        /// </summary>
        public static SPList GetSPLists_SumDocSilos_bySiteCollection(Int32 SCID)
        {
            using (logX.DebugCall())
            {
                List<SPList> ret = new List<SPList>();

                GetSPDataObjectList("p_GetSPLists_SumDocSilos_bySiteCollection",
                    delegate(SqlParameter[] parameters, Logger log)
                    {
                        logX.DebugFormat("SCID = {0}", SCID);

                        /* @SCID }*/   parameters[1].Value = SCID;
                    },
                    delegate(SqlDataReader dataReader)
                    {
                        ret.Add(SPList.ReadDataReader(dataReader));
                    }
                 );

                if (ret.Count == 0)
                    return null;
                else
                    return ret[0];
            }
        }

        /// <summary>
        /// Return a collection of unique "current" SharePoint page activity objects (per server)
        /// since the last recorded, but before any collector time-out window for a given page.
        /// </summary>
        /// <param name="SPMonitoredPageID"></param>
        /// <returns></returns>
        public static List<SPServerPageOverview> GetSPPageStatistics_CurrentbyPageID(Int32 SPMonitoredPageID)
        {
            // Each returned entry pairs a monitored server with the page statistic that the
            // procedure returns alongside it for the given page.
            using (logX.DebugCall())
            {
                List<SPServerPageOverview> ret = new List<SPServerPageOverview>();

                GetSPDataObjectList("p_GetSPPageStatistics_CurrentbyPageID",
                    delegate(SqlParameter[] parameters, Logger log)
                    {
                        logX.DebugFormat("SPMonitoredPageID = {0}", SPMonitoredPageID);

                        /* @SPMonitoredPageID }*/  parameters[1].Value = SPMonitoredPageID;
                    },
                    delegate(SqlDataReader dataReader)
                    {
                        // A new overview is created for each row, so entries never share their
                        // server or capture objects.
                        SPServerPageOverview pageOverview = new SPServerPageOverview();

                        // The server and the statistic are both read from the same current row,
                        // and the reader is not advanced between the two calls. Each procedure row
                        // must therefore carry the columns for both objects.
                        pageOverview.server = SPMonitoredServer.ReadDataReader(dataReader);
                        pageOverview.capture = SPPageStatistic.ReadDataReader(dataReader);

                        ret.Add(pageOverview);
                    }
                 );

                return ret;
            }
        }

        /// <summary>
        /// Return a collection of unique "current" SharePoint page activity objects (per server)
        /// but "as of" a specific time for a given page.
        /// </summary>
        /// <param name="SPMonitoredPageID"></param>
        /// <returns></returns>
        public static List<SPServerPageOverview> GetSPPageStatistics_CurrentAsOfbyPageID(Int32 SPMonitoredPageID, DateTime AsOfUTC)
        {
            // Row handling matches GetSPPageStatistics_CurrentbyPageID, with AsOfUTC sent in slot
            // 2. No conversion is done here, so a DateTime in local time reaches the procedure
            // unchanged despite the parameter's name.
            using (logX.DebugCall())
            {
                List<SPServerPageOverview> ret = new List<SPServerPageOverview>();

                GetSPDataObjectList("p_GetSPPageStatistics_CurrentAsOfbyPageID",
                    delegate(SqlParameter[] parameters, Logger log)
                    {
                        logX.DebugFormat("SPMonitoredPageID = {0}", SPMonitoredPageID);
                        logX.DebugFormat("AsOfUTC = {0}", AsOfUTC);

                        /* @SPMonitoredPageID }*/  parameters[1].Value = SPMonitoredPageID;
                        /* @AsOfUTC }*/            parameters[2].Value = AsOfUTC;
                    },
                    delegate(SqlDataReader dataReader)
                    {
                        SPServerPageOverview pageOverview = new SPServerPageOverview();

                        pageOverview.server = SPMonitoredServer.ReadDataReader(dataReader);
                        pageOverview.capture = SPPageStatistic.ReadDataReader(dataReader);

                        ret.Add(pageOverview);
                    }
                 );

                return ret;
            }
        }

        /// <summary>
        /// Return a collection of unique "current" SharePoint page activity objects (per server)
        /// as they occurred on the farm since the system was started for a given page.
        /// </summary>
        /// <param name="SPMonitoredPageID"></param>
        /// <returns></returns>
        public static List<SPServerPageOverview> GetSPPageDetailStats_CurrentbyPageID(Int32 SPMonitoredPageID)
        {
            // Unlike the GetSPPageStatistics methods, only the server part is read from each row
            // of this procedure.
            using (logX.DebugCall())
            {
                List<SPServerPageOverview> ret = new List<SPServerPageOverview>();

                GetSPDataObjectList("p_GetSPPageDetailStats_CurrentbyPageID",
                    delegate(SqlParameter[] parameters, Logger log)
                    {
                        logX.DebugFormat("SPMonitoredPageID = {0}", SPMonitoredPageID);

                        /* @SPMonitoredPageID }*/  parameters[1].Value = SPMonitoredPageID;
                    },
                    delegate(SqlDataReader dataReader)
                    {
                        SPServerPageOverview pageOverview = new SPServerPageOverview();

                        pageOverview.server = SPMonitoredServer.ReadDataReader(dataReader);
                        // capture is set to null explicitly, so any code that consumes these
                        // overviews must handle a missing statistic.
                        pageOverview.capture = null;

                        ret.Add(pageOverview);
                    }
                 );

                return ret;
            }
        }

        /// <summary>
        /// Return a collection of unique "current" SharePoint page activity objects (per server)
        /// as they occurred on the farm since the system was started
        /// but "as of" a specific time for a given page.
        /// </summary>
        /// <param name="SPMonitoredPageID"></param>
        /// <returns></returns>
        public static List<SPServerPageOverview> GetSPPageDetailStats_CurrentAsOfbyPageID(Int32 SPMonitoredPageID, DateTime AsOfUTC)
        {
            // As-of counterpart of GetSPPageDetailStats_CurrentbyPageID: it reads the server only,
            // leaves capture null, and passes AsOfUTC unconverted in slot 2.
            using (logX.DebugCall())
            {
                List<SPServerPageOverview> ret = new List<SPServerPageOverview>();

                GetSPDataObjectList("p_GetSPPageDetailStats_CurrentAsOfbyPageID",
                    delegate(SqlParameter[] parameters, Logger log)
                    {
                        logX.DebugFormat("SPMonitoredPageID = {0}", SPMonitoredPageID);
                        logX.DebugFormat("AsOfUTC = {0}", AsOfUTC);

                        /* @SPMonitoredPageID }*/  parameters[1].Value = SPMonitoredPageID;
                        /* @AsOfUTC }*/            parameters[2].Value = AsOfUTC;
                    },
                    delegate(SqlDataReader dataReader)
                    {
                        SPServerPageOverview pageOverview = new SPServerPageOverview();

                        pageOverview.server = SPMonitoredServer.ReadDataReader(dataReader);
                        pageOverview.capture = null;

                        ret.Add(pageOverview);
                    }
                 );

                return ret;
            }
        }

        /// <summary>
        /// Return the Repository information
        /// </summary>
        public static SPRepositoryInfo GetSPRepositoryInfo_byName(String Name)
        {
            // Name is sent exactly as given. The first returned row wins, and a result with no
            // rows gives null.
            using (logX.DebugCall())
            {
                List<SPRepositoryInfo> ret = new List<SPRepositoryInfo>();

                GetSPDataObjectList("p_GetSPRepositoryInfo_byName",
                    delegate(SqlParameter[] parameters, Logger log)
                    {
                        logX.DebugFormat("Name = {0}", Name);

                        /* @Name }*/     parameters[1].Value = Name;
                    },
                    delegate(SqlDataReader dataReader)
                    {
                        ret.Add(SPRepositoryInfo.ReadDataReader(dataReader));
                    }
                 );

                if (ret.Count == 0)
                    return null;
                else
                    return ret[0];
            }
        }

        /// <summary>
        /// Return the Repository information
        /// </summary>
        public static List<SPRepositoryInfo> GetSPRepositoryInfo()
        {
            // Returns every row the procedure yields, as a list that is empty rather than null
            // when there are none.
            using (logX.DebugCall())
            {
                List<SPRepositoryInfo> ret = new List<SPRepositoryInfo>();

                // The procedure takes no arguments, so null is passed in place of the parameter
                // delegate.
                GetSPDataObjectList("p_GetSPRepositoryInfo",
                    null,
                    delegate(SqlDataReader dataReader)
                    {
                        ret.Add(SPRepositoryInfo.ReadDataReader(dataReader));
                    }
                 );

                return ret;
            }
        }

        /// <summary>
        /// Return the Grooming log
        /// </summary>
        public static List<SPGroomingLog> GetSPGroomingLog()
        {
            using (logX.DebugCall())
            {
                List<SPGroomingLog> ret = new List<SPGroomingLog>();

                // Reads the whole log with no filter and is parameterless, like
                // GetSPRepositoryInfo. Rows keep the order in which the procedure returns them.
                GetSPDataObjectList("p_GetSPGroomingLog",
                    null,
                    delegate(SqlDataReader dataReader)
                    {
                        ret.Add(SPGroomingLog.ReadDataReader(dataReader));
                    }
                 );

                return ret;
            }
        }

        /// <summary>
        /// Return the Grooming log for a given run by RunID
        /// </summary>
        public static List<SPGroomingLog> GetSPGroomingLog_byRunID(Guid RunID)
        {
            using (logX.DebugCall())
            {
                List<SPGroomingLog> ret = new List<SPGroomingLog>();

                // RunID is written to slot 1 as a Guid. When the procedure returns no rows for it,
                // the result is an empty list.
                GetSPDataObjectList("p_GetSPGroomingLog_byRunID",
                    delegate(SqlParameter[] parameters, Logger log)
                    {
                        logX.DebugFormat("RunID = {0}", RunID);

                        /* @RunID }*/    parameters[1].Value = RunID;
                    },
                    delegate(SqlDataReader dataReader)
                    {
                        ret.Add(SPGroomingLog.ReadDataReader(dataReader));
                    }
                 );

                return ret;
            }
        }

        /// <summary>
        /// Return a list of alert objects using a SPAlertFilter.
        /// </summary>
        /// <param name="filter">SPAlertFilter object</param>
        /// <returns>List of SPAlert objects (could be empty, but not null)</returns>
        public static List<SPAlert> GetSPAlerts_byFilter(SPAlertFilter filter)
        {
            using (logX.DebugCall())
            {
                List<SPAlert> ret = new List<SPAlert>();

                GetSPDataObjectList("p_GetSPAlerts_byFilter",
                    delegate(SqlParameter[] parameters, Logger log)
                    {
                        // The filter loads the parameters itself and also receives the log passed
                        // in by GetSPDataObjectList. This is the only delegate in the class that
                        // uses that log argument rather than logX. A null filter throws
                        // NullReferenceException when this delegate runs.
                        filter.LogLoadInsertParms(parameters, log);
                    },
                    delegate(SqlDataReader dataReader)
                    {
                        ret.Add(SPAlert.ReadDataReader(dataReader));
                    }
                 );

                // Sorting happens after all rows have been read, so the database's row order does
                // not matter. List.Sort is not stable, so alerts that are equal on both keys may
                // come out in any order.
                ret.Sort(delegate(SPAlert alert1, SPAlert alert2)
                    {
                        // Sorts newest first: a later UTCOccurrenceDateTime returns -1 and so
                        // sorts earlier, and ties on time fall back to ascending Metric. For
                        // example, (10:00, Metric 2), (09:00, Metric 5) and (10:00, Metric 1) sort
                        // to (10:00, 1), (10:00, 2), (09:00, 5).
                        return (alert1.UTCOccurrenceDateTime > alert2.UTCOccurrenceDateTime) ? -1 : (
                            (alert1.UTCOccurrenceDateTime < alert2.UTCOccurrenceDateTime) ? 1 : (
                            (alert1.Metric > alert2.Metric) ? 1 : (
                            (alert1.Metric < alert2.Metric) ? -1 : 0
                        ))); 
                    }
                );

                return ret;
            }
        }
    }
}
