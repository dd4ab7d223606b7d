/*
 * Reads diagnostic statistics from the repository database by running named stored procedures. It
 * turns the result rows into lists of content database stats, content database records, site
 * collection stats or metric info, or into single object-count and site-count values. Every method
 * follows the same sequence: open a TracerX debug call scope, name the procedure, build a delegate
 * that logs the caller's arguments and writes them into parameter slots starting at index 1, and
 * hand both to GetSPDataObjectList with a second delegate that reads the reader. Results gather in
 * a local variable captured by that row delegate, so the methods share no state with each other.
 */
using BBS.TracerX;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Objects;

namespace Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers
{
    public static partial class RepositoryHelper
    {
        #region Methods
        /// <summary>
        /// Returns the content database stats for one farm. The list starts empty and grows by one
        /// SPWebAppCDBStats per row-delegate call, so a query whose delegate never runs gives an
        /// empty list rather than null.
        /// </summary>
        public static List<SPWebAppCDBStats> GetSPWebAppCDBStats_bySPFarmID(int SPFarmID)
        {
            // The using block keeps the TracerX call scope open for the whole query, so the
            // parameter logging done inside the mapper falls within this method's scope when
            // GetSPDataObjectList invokes it.
            using (logX.DebugCall())
            {
                List<SPWebAppCDBStats> ret = new List<SPWebAppCDBStats>();
                string sp = "p_GetSPWebAppCDBStats_bySPFarmID";
                // The mapper is a closure over SPFarmID and writes nothing until
                // GetSPDataObjectList calls it with the parameter array.
                InputParamsMapper inputParamsMapper = delegate(SqlParameter[] parameters, Logger log)
                {
                    logX.DebugFormat("SPFarmID = {0}", SPFarmID);
                    // Slots are filled by position starting at 1, and this code leaves index 0
                    // untouched. The index must line up with the procedure's input, and moving it
                    // would send the farm ID to a different parameter.
                    parameters[1].Value = SPFarmID;
                };
                // The list and the row delegate are both captured by the anonymous methods, so
                // results reach ret without GetSPDataObjectList returning anything.
                GetSPDataObjectList(sp,
                    inputParamsMapper,
                    delegate(SqlDataReader dataReader)
                    {
                        // Each call of this delegate appends exactly one object built from the
                        // reader's current position.
                        ret.Add(SPWebAppCDBStats.ReadDataReader(dataReader));
                    });
                // The list holds objects in the order the delegate received them, because Add only
                // appends.
                return ret;
            }
        }
        
        /// <summary>
        /// Same as the farm query but adds statCount as a second input, filling slots 1 and 2. For
        /// example, SPFarmID 4 and statCount 10 give parameters[1] = 4 and parameters[2] = 10. Any
        /// limit on the number of rows comes from the procedure, because this method keeps every
        /// object the delegate builds.
        /// </summary>
        public static List<SPWebAppCDBStats> GetSPWebAppCDBStats_bySPFarmID_wMax(int SPFarmID, int statCount)
        {
            using (logX.DebugCall())
            {
                List<SPWebAppCDBStats> ret = new List<SPWebAppCDBStats>();
                string sp = "p_GetSPWebAppCDBStats_bySPFarmID_wMax";
                InputParamsMapper inputParamsMapper = delegate(SqlParameter[] parameters, Logger log)
                {
                    logX.DebugFormat("SPFarmID = {0}", SPFarmID);
                    logX.DebugFormat("statCount = {0}", statCount);
                    // The order of the slot assignments mirrors the procedure's parameter order.
                    // Swapping the two indexes would send the count as the farm ID.
                    parameters[1].Value = SPFarmID;
                    parameters[2].Value = statCount;
                };
                GetSPDataObjectList(sp,
                    inputParamsMapper,
                    delegate(SqlDataReader dataReader)
                    {
                        ret.Add(SPWebAppCDBStats.ReadDataReader(dataReader));
                    });
                return ret;
            }
        }
        
        /// <summary>
        /// Takes three inputs in slots 1 to 3, with WebAppID and DBGuid passed as strings
        /// unchanged. For ("A", "B", 10) the mapper sets parameters[1] = "A", parameters[2] = "B"
        /// and parameters[3] = 10. No format check is made on either string before it reaches the
        /// procedure.
        /// </summary>
        public static List<SPWebAppCDBStats> GetSPWebAppCDBStats_byWebAppDBGuid_wMax(string WebAppID, string DBGuid, int statCount)
        {
            using (logX.DebugCall())
            {
                List<SPWebAppCDBStats> ret = new List<SPWebAppCDBStats>();
                string sp = "p_GetSPWebAppCDBStats_byWebAppDBGuid_wMax";
                InputParamsMapper inputParamsMapper = delegate(SqlParameter[] parameters, Logger log)
                {
                    logX.DebugFormat("WebAppID = {0}", WebAppID);
                    logX.DebugFormat("DBGuid = {0}", DBGuid);
                    logX.DebugFormat("statCount = {0}", statCount);
                    parameters[1].Value = WebAppID;
                    parameters[2].Value = DBGuid;
                    parameters[3].Value = statCount;
                };
                GetSPDataObjectList(sp,
                    inputParamsMapper,
                    delegate(SqlDataReader dataReader)
                    {
                        ret.Add(SPWebAppCDBStats.ReadDataReader(dataReader));
                    });
                return ret;
            }
        }
        
        /// <summary>
        /// Returns content database records with no arguments, so nothing narrows the rows from
        /// this side.
        /// </summary>
        public static List<SPWebAppContentDB> GetSPWebAppContentDB()
        {
            using (logX.DebugCall())
            {
                List<SPWebAppContentDB> ret = new List<SPWebAppContentDB>();
                string sp = "p_GetSPWebAppContentDB";
                // Null is handed over as the mapper because this method supplies no parameter
                // values. A procedure that needs inputs would require a delegate like those in the
                // other methods.
                InputParamsMapper inputParamsMapper = null;
                GetSPDataObjectList(sp,
                    inputParamsMapper,
                    delegate(SqlDataReader dataReader)
                    {
                        ret.Add(SPWebAppContentDB.ReadDataReader(dataReader));
                    });
                return ret;
            }
        }
        
        /// <summary>
        /// Farm-scoped version of the content database query, with the farm ID in slot 1 and one
        /// SPWebAppContentDB appended per delegate call.
        /// </summary>
        public static List<SPWebAppContentDB> GetSPWebAppContentDB_bySPFarmID(int SPFarmID)
        {
            using (logX.DebugCall())
            {
                List<SPWebAppContentDB> ret = new List<SPWebAppContentDB>();
                string sp = "p_GetSPWebAppContentDB_bySPFarmID";
                InputParamsMapper inputParamsMapper = delegate(SqlParameter[] parameters, Logger log)
                {
                    logX.DebugFormat("SPFarmID = {0}", SPFarmID);
                    parameters[1].Value = SPFarmID;
                };
                GetSPDataObjectList(sp,
                    inputParamsMapper,
                    delegate(SqlDataReader dataReader)
                    {
                        ret.Add(SPWebAppContentDB.ReadDataReader(dataReader));
                    });
                return ret;
            }
        }
        
        /// <summary>
        /// Web application scoped content database query, with the WebAppID string passed unchanged
        /// in slot 1.
        /// </summary>
        public static List<SPWebAppContentDB> GetSPWebAppContentDB_byWebAppID(string WebAppID)
        {
            using (logX.DebugCall())
            {
                List<SPWebAppContentDB> ret = new List<SPWebAppContentDB>();
                string sp = "p_GetSPWebAppContentDB_byWebAppID";
                InputParamsMapper inputParamsMapper = delegate(SqlParameter[] parameters, Logger log)
                {
                    logX.DebugFormat("WebAppID = {0}", WebAppID);
                    parameters[1].Value = WebAppID;
                };
                GetSPDataObjectList(sp,
                    inputParamsMapper,
                    delegate(SqlDataReader dataReader)
                    {
                        ret.Add(SPWebAppContentDB.ReadDataReader(dataReader));
                    });
                return ret;
            }
        }
        
        /// <summary>
        /// Returns a single count instead of a list, so the row delegate overwrites ret rather than
        /// adding to it.
        /// </summary>
        public static int GetSPWebAppContentDB_SiteCount(string WebAppID, string DBGuid)
        {
            using (logX.DebugCall())
            {
                // Starting at 0 means a call in which the row delegate never runs returns 0. A
                // caller cannot tell that result apart from a real count of zero.
                int ret = 0;
                string sp = "p_GetSPWebAppContentDB_SiteCount";
                InputParamsMapper inputParamsMapper = delegate(SqlParameter[] parameters, Logger log)
                {
                    logX.DebugFormat("WebAppID = {0}", WebAppID);
                    logX.DebugFormat("DBGuid = {0}", DBGuid);
                    parameters[1].Value = WebAppID;
                    parameters[2].Value = DBGuid;
                };
                GetSPDataObjectList(sp,
                    inputParamsMapper,
                    delegate(SqlDataReader dataReader)
                    {
                        // Reads the CurrentSiteCount column with 0 passed as the fallback
                        // argument. If the delegate runs several times, each call overwrites the
                        // last, and only the final value is returned.
                        ret = SPDataObject.getNullableInt(dataReader, "CurrentSiteCount", 0);
                    });
                return ret;
            }
        }
        
        /// <summary>
        /// Returns all site collection stats with no inputs set, each delegate call appending one
        /// SPSiteCollectionStats in arrival order.
        /// </summary>
        public static List<SPSiteCollectionStats> GetSPSiteCollectionStats()
        {
            using (logX.DebugCall())
            {
                List<SPSiteCollectionStats> ret = new List<SPSiteCollectionStats>();
                string sp = "p_GetSPSiteCollectionStats";
                InputParamsMapper inputParamsMapper = null;
                GetSPDataObjectList(sp,
                    inputParamsMapper,
                    delegate(SqlDataReader dataReader)
                    {
                        ret.Add(SPSiteCollectionStats.ReadDataReader(dataReader));
                    });
                return ret;
            }
        }
        
        /// <summary>
        /// Returns site collection stats for one site collection, with SCID in slot 1.
        /// </summary>
        public static List<SPSiteCollectionStats> GetSPSiteCollectionStats_bySCID(int SCID)
        {
            using (logX.DebugCall())
            {
                List<SPSiteCollectionStats> ret = new List<SPSiteCollectionStats>();
                string sp = "p_GetSPSiteCollectionStats_bySCID";
                InputParamsMapper inputParamsMapper = delegate(SqlParameter[] parameters, Logger log)
                {
                    logX.DebugFormat("SCID = {0}", SCID);
                    parameters[1].Value = SCID;
                };
                GetSPDataObjectList(sp,
                    inputParamsMapper,
                    delegate(SqlDataReader dataReader)
                    {
                        ret.Add(SPSiteCollectionStats.ReadDataReader(dataReader));
                    });
                return ret;
            }
        }
 
        /// <summary>
        /// Returns farm-scoped site collection stats. Any time window is applied inside the
        /// procedure, because the only value this method sends is the farm ID in slot 1.
        /// </summary>
        public static List<SPSiteCollectionStats> GetSPSiteCollectionStats_bySPFarmID_30daysago(int SPFarmID)
        {
            using (logX.DebugCall())
            {
                List<SPSiteCollectionStats> ret = new List<SPSiteCollectionStats>();
                string sp = "p_GetSPSiteCollectionStats_bySPFarmID_30daysago";
                InputParamsMapper inputParamsMapper = delegate(SqlParameter[] parameters, Logger log)
                {
                    logX.DebugFormat("SPFarmID = {0}", SPFarmID);
                    parameters[1].Value = SPFarmID;
                };
                GetSPDataObjectList(sp,
                    inputParamsMapper,
                    delegate(SqlDataReader dataReader)
                    {
                        ret.Add(SPSiteCollectionStats.ReadDataReader(dataReader));
                    });
                return ret;
            }
        }
        
        /// <summary>
        /// Puts the farm ID in slot 1 and statCount in slot 2, and keeps every object the delegate
        /// builds.
        /// </summary>
        public static List<SPSiteCollectionStats> GetSPSiteCollectionStats_bySPFarmID_wMax(int SPFarmID, int statCount)
        {
            using (logX.DebugCall())
            {
                List<SPSiteCollectionStats> ret = new List<SPSiteCollectionStats>();
                string sp = "p_GetSPSiteCollectionStats_bySPFarmID_wMax";
                InputParamsMapper inputParamsMapper = delegate(SqlParameter[] parameters, Logger log)
                {
                    logX.DebugFormat("SPFarmID = {0}", SPFarmID);
                    logX.DebugFormat("statCount = {0}", statCount);
                    parameters[1].Value = SPFarmID;
                    parameters[2].Value = statCount;
                };
                GetSPDataObjectList(sp,
                    inputParamsMapper,
                    delegate(SqlDataReader dataReader)
                    {
                        ret.Add(SPSiteCollectionStats.ReadDataReader(dataReader));
                    });
                return ret;
            }
        }
        
        /// <summary>
        /// Puts the site collection ID in slot 1 and statCount in slot 2, following the same slot
        /// order as the farm-based variant above.
        /// </summary>
        public static List<SPSiteCollectionStats> GetSPSiteCollectionStats_bySCID_wMax(int SCID, int statCount)
        {
            using (logX.DebugCall())
            {
                List<SPSiteCollectionStats> ret = new List<SPSiteCollectionStats>();
                string sp = "p_GetSPSiteCollectionStats_bySCID_wMax";
                InputParamsMapper inputParamsMapper = delegate(SqlParameter[] parameters, Logger log)
                {
                    logX.DebugFormat("SCID = {0}", SCID);
                    logX.DebugFormat("statCount = {0}", statCount);
                    parameters[1].Value = SCID;
                    parameters[2].Value = statCount;
                };
                GetSPDataObjectList(sp,
                    inputParamsMapper,
                    delegate(SqlDataReader dataReader)
                    {
                        ret.Add(SPSiteCollectionStats.ReadDataReader(dataReader));
                    });
                return ret;
            }
        }
        
        /// <summary>
        /// Puts the web application ID string in slot 1 and statCount in slot 2. The string goes
        /// unchanged, as in the other WebAppID queries.
        /// </summary>
        public static List<SPSiteCollectionStats> GetSPSiteCollectionStats_byWebAppID_wMax(string WebAppID, int statCount)
        {
            using (logX.DebugCall())
            {
                List<SPSiteCollectionStats> ret = new List<SPSiteCollectionStats>();
                string sp = "p_GetSPSiteCollectionStats_byWebAppID_wMax";
                InputParamsMapper inputParamsMapper = delegate(SqlParameter[] parameters, Logger log)
                {
                    logX.DebugFormat("WebAppID = {0}", WebAppID);
                    logX.DebugFormat("statCount = {0}", statCount);
                    parameters[1].Value = WebAppID;
                    parameters[2].Value = statCount;
                };
                GetSPDataObjectList(sp,
                    inputParamsMapper,
                    delegate(SqlDataReader dataReader)
                    {
                        ret.Add(SPSiteCollectionStats.ReadDataReader(dataReader));
                    });
                return ret;
            }
        }
        
        /// <summary>
        /// Returns one SPObjectCounts for a farm at a point in time, or null if the row delegate
        /// never runs.
        /// </summary>
        public static SPObjectCounts GetSPObjectCount_byFarm(int SPFarmID, DateTime AsOfUTC)
        {
            using (logX.DebugCall())
            {
                // Null stays the result when no row is read, so callers must check for it before
                // using the counts.
                SPObjectCounts ret = null;
                string sp = "p_GetSPObjectCount_byFarm";
                InputParamsMapper inputParamsMapper = delegate(SqlParameter[] parameters, Logger log)
                {
                    logX.DebugFormat("SPFarmID = {0}", SPFarmID);
                    logX.DebugFormat("AsOfUTC = {0}", AsOfUTC);
                    parameters[1].Value = SPFarmID;
                    // AsOfUTC is sent as the DateTime it arrives as, with no conversion or Kind
                    // check. The caller must supply it in the time basis the procedure compares
                    // against.
                    parameters[2].Value = AsOfUTC;
                };
                GetSPDataObjectList(sp,
                    inputParamsMapper,
                    delegate(SqlDataReader dataReader)
                    {
                        // Each delegate call replaces ret with a newly read object, so if it runs
                        // more than once, only the last object is returned.
                        ret = SPObjectCounts.ReadDataReader(dataReader);
                    });
                return ret;
            }
        }
       
        /// <summary>
        /// Web application version of the object count query, with the WebAppID string in slot 1
        /// and AsOfUTC in slot 2. It returns null when the delegate never runs.
        /// </summary>
        public static SPObjectCounts GetSPObjectCount_byWebApp(string WebAppID, DateTime AsOfUTC)
        {
            using (logX.DebugCall())
            {
                SPObjectCounts ret = null;
                string sp = "p_GetSPObjectCount_byWebApp";
                InputParamsMapper inputParamsMapper = delegate(SqlParameter[] parameters, Logger log)
                {
                    logX.DebugFormat("WebAppID = {0}", WebAppID);
                    logX.DebugFormat("AsOfUTC = {0}", AsOfUTC);
                    parameters[1].Value = WebAppID;
                    parameters[2].Value = AsOfUTC;
                };
                GetSPDataObjectList(sp,
                    inputParamsMapper,
                    delegate(SqlDataReader dataReader)
                    {
                        ret = SPObjectCounts.ReadDataReader(dataReader);
                    });
                return ret;
            }
        }
        
        /// <summary>
        /// Site collection version of the object count query, with SCID in slot 1 and AsOfUTC in
        /// slot 2. As in the farm version, a later delegate call overwrites an earlier one.
        /// </summary>
        public static SPObjectCounts GetSPObjectCount_bySiteCollection(int SCID, DateTime AsOfUTC)
        {
            using (logX.DebugCall())
            {
                SPObjectCounts ret = null;
                string sp = "p_GetSPObjectCount_bySiteCollection";
                InputParamsMapper inputParamsMapper = delegate(SqlParameter[] parameters, Logger log)
                {
                    logX.DebugFormat("SCID = {0}", SCID);
                    logX.DebugFormat("AsOfUTC = {0}", AsOfUTC);
                    parameters[1].Value = SCID;
                    parameters[2].Value = AsOfUTC;
                };
                GetSPDataObjectList(sp,
                    inputParamsMapper,
                    delegate(SqlDataReader dataReader)
                    {
                        ret = SPObjectCounts.ReadDataReader(dataReader);
                    });
                return ret;
            }
        }
        
        /// <summary>
        /// Returns all metric info with no inputs set, appending one SPMetricInfo per delegate
        /// call.
        /// </summary>
        public static List<SPMetricInfo> GetSPMetricInfo()
        {
            using (logX.DebugCall())
            {
                List<SPMetricInfo> ret = new List<SPMetricInfo>();
                InputParamsMapper inputParamsMapper = null;
                
                // The procedure name comes from GetSPMetricInfo_StoredProcedure rather than a
                // local string, so changing that member changes which procedure this method runs.
                GetSPDataObjectList(GetSPMetricInfo_StoredProcedure,
                    inputParamsMapper,
                    delegate(SqlDataReader dataReader)
                    {
                        ret.Add(SPMetricInfo.ReadDataReader(dataReader));
                    });
                return ret;
            }
        }  
       
        /// <summary>
        /// Returns metric info narrowed to one metric group, passed as an int.
        /// </summary>
        public static List<SPMetricInfo> GetSPMetricInfo_byGroup(int MetricGroup)
        {
            using (logX.DebugCall())
            {
                List<SPMetricInfo> ret = new List<SPMetricInfo>();
                string sp = "p_GetSPMetricInfo_byGroup";
                InputParamsMapper inputParamsMapper = delegate(SqlParameter[] parameters, Logger log)
                {
                    logX.DebugFormat("MetricGroup = {0}", MetricGroup);
                    // The group number goes into slot 1, after being logged so that it appears in
                    // the trace before the query runs.
                    parameters[1].Value = MetricGroup;
                };
                GetSPDataObjectList(sp,
                    inputParamsMapper,
                    delegate(SqlDataReader dataReader)
                    {
                        ret.Add(SPMetricInfo.ReadDataReader(dataReader));
                    });
                return ret;
            }
        }
        #endregion Methods
    }
}
