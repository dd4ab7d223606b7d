/*
 * Loads site collection, list and list document profile records by calling named stored procedures
 * and turning each result row into an object. Every method follows the same steps. It opens a
 * TracerX debug call scope, then builds an InputParamsMapper delegate that logs its inputs and
 * writes them into the SqlParameter array by position. It then passes the procedure name, that
 * mapper and a row callback to GetSPDataObjectList, which fills a local list through the callback.
 * List methods return that list as it stands, and the single-item lookups return its first element
 * or null.
 */
using System.Collections.Generic;
using System.Data.SqlClient;

using BBS.TracerX;

namespace Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers
{
    public static partial class RepositoryHelper
    {
        /// <summary>
        /// Returns the site collections that p_GetSPSiteCollections yields for the given WebAppID
        /// string. The result list comes back possibly empty but never null, because it is created
        /// before the call and only filled by the row callback.
        /// </summary>
        public static List<Objects.SPSiteCollection> GetSPSiteCollections(string WebAppID)
        {
            // The DebugCall scope is disposed on every way out of the block, including the return
            // statements and any exception from the data call, so entry and exit tracing stays
            // paired.
            using (logX.DebugCall())
            {
                // This list is captured by the row callback below, which is how rows read inside
                // GetSPDataObjectList reach this method's return value.
                List<Objects.SPSiteCollection> ret = new List<Objects.SPSiteCollection>();
                string StoreProcedure = "p_GetSPSiteCollections";
                // The mapper delegate runs only when GetSPDataObjectList invokes it, so the
                // captured WebAppID is logged and bound at that time rather than here.
                Objects.InputParamsMapper Params = new Objects.InputParamsMapper(
                    delegate(SqlParameter[] parameters, Logger log)
                    {
                        logX.DebugFormat("WebAppID = {0}", WebAppID);
                        // Only index 1 is written and index 0 is left as this delegate receives
                        // it. Values are bound by position, not by name, so the index has to match
                        // the parameter order prepared for p_GetSPSiteCollections.
                        parameters[1].Value = WebAppID;
                    });
                // Each time GetSPDataObjectList invokes this callback, one SPSiteCollection is
                // built from the reader's current row and appended, so the list keeps the order in
                // which rows are delivered.
                GetSPDataObjectList(StoreProcedure, Params,
                    delegate(SqlDataReader dataReader)
                    {
                        ret.Add(Objects.SPSiteCollection.ReadDataReader(dataReader));
                    });
                // The list is returned after GetSPDataObjectList has returned, so it holds only
                // the rows added during that call.
                return (ret);
            }
        }

        /// <summary>
        /// Looks up one site collection by SCID and returns null when the procedure yields no row.
        /// </summary>
        public static Objects.SPSiteCollection GetSPSiteCollection(int SCID)
        {
            using (logX.DebugCall())
            {
                // A list collects the rows even though one result is expected, because the shared
                // row callback can only append. The single value is picked out afterwards.
                List<Objects.SPSiteCollection> ret = new List<Objects.SPSiteCollection>();
                string StoreProcedure = "p_GetSPSiteCollection";
                Objects.InputParamsMapper Params = new Objects.InputParamsMapper(
                    delegate(SqlParameter[] parameters, Logger log)
                    {
                        logX.DebugFormat("SCID = {0}", SCID);
                        parameters[1].Value = SCID;
                    });
                GetSPDataObjectList(StoreProcedure, Params,
                    delegate(SqlDataReader dataReader)
                    {
                        ret.Add(Objects.SPSiteCollection.ReadDataReader(dataReader));
                    });
                // With zero rows delivered, the method returns null rather than throwing, so
                // callers must check for null.
                if (ret.Count == 0)
                    return(null);
                // If several rows arrive, only the first one delivered is returned and the rest
                // are dropped. For example, with three rows, ret[0] is returned and ret[1] and
                // ret[2] are discarded.
                return (ret[0]);
            }
        }

        /// <summary>
        /// Finds one site collection by a pair of strings, a WebAppID and a site collection GUID
        /// passed as text, and returns null when nothing matches.
        /// </summary>
        public static Objects.SPSiteCollection GetSPSiteCollection_byWebAppSCGUID(string WebAppID, string SiteCollectionGUID)
        {
            using (logX.DebugCall())
            {
                List<Objects.SPSiteCollection> ret = new List<Objects.SPSiteCollection>();
                string StoreProcedure = "p_GetSPSiteCollection_byWebAppSCGUID";
                Objects.InputParamsMapper Params = new Objects.InputParamsMapper(
                    delegate(SqlParameter[] parameters, Logger log)
                    {
                        logX.DebugFormat("WebAppID = {0}", WebAppID);
                        logX.DebugFormat("SiteCollectionGUID = {0}", SiteCollectionGUID);
                        parameters[1].Value = WebAppID;
                        // The second key goes to index 2, after WebAppID at index 1. Swapping the
                        // two assignments would send each value to the other procedure parameter.
                        parameters[2].Value = SiteCollectionGUID;
                    });
                GetSPDataObjectList(StoreProcedure, Params,
                    delegate(SqlDataReader dataReader)
                    {
                        ret.Add(Objects.SPSiteCollection.ReadDataReader(dataReader));
                    });
                if (ret.Count == 0)
                    return (null);
                // As in GetSPSiteCollection, the first delivered row wins when more than one comes
                // back.
                return (ret[0]);
            }
        }
        
        /// <summary>
        /// Returns every site collection p_GetSPSiteCollections_byFarm yields for an integer farm
        /// id, using the same row mapping as the web application query.
        /// </summary>
        public static List<Objects.SPSiteCollection> GetSPSiteCollections_byFarm(int SPFarmID)
        {
            using (logX.DebugCall())
            {
                List<Objects.SPSiteCollection> ret = new List<Objects.SPSiteCollection>();
                string StoreProcedure = "p_GetSPSiteCollections_byFarm";
                Objects.InputParamsMapper Params = new Objects.InputParamsMapper(
                    delegate(SqlParameter[] parameters, Logger log)
                    {
                        logX.DebugFormat("SPFarmID = {0}", SPFarmID);
                        parameters[1].Value = SPFarmID;
                    });
                GetSPDataObjectList(StoreProcedure, Params,
                    delegate(SqlDataReader dataReader)
                    {
                        ret.Add(Objects.SPSiteCollection.ReadDataReader(dataReader));
                    });
                return (ret);
            }
        }

        /// <summary>
        /// Returns the site collections from p_GetSPSiteCollections_Largest_byFarm. RecordCount is
        /// passed through to the procedure unchanged and is not checked or applied here.
        /// </summary>
        public static List<Objects.SPSiteCollection> GetSPSiteCollections_Largest_byFarm(int SPFarmID, int RecordCount)
        {
            using (logX.DebugCall())
            {
                List<Objects.SPSiteCollection> ret = new List<Objects.SPSiteCollection>();
                string StoreProcedure = "p_GetSPSiteCollections_Largest_byFarm";
                Objects.InputParamsMapper Params = new Objects.InputParamsMapper(
                    delegate(SqlParameter[] parameters, Logger log)
                    {
                        logX.DebugFormat("SPFarmID = {0}", SPFarmID);
                        logX.DebugFormat("RecordCount = {0}", RecordCount);
                        parameters[1].Value = SPFarmID;
                        // RecordCount goes to index 2. No limit is enforced on the C# side, so the
                        // list length depends entirely on what the procedure returns.
                        parameters[2].Value = RecordCount;
                    });
                GetSPDataObjectList(StoreProcedure, Params,
                    delegate(SqlDataReader dataReader)
                    {
                        // The largest-by-size queries use ReadDataReader, the same mapper as the
                        // plain queries, whereas the fastest-growing queries below use
                        // ReadDataReader2.
                        ret.Add(Objects.SPSiteCollection.ReadDataReader(dataReader));
                    });
                return (ret);
            }
        }
        /// <summary>
        /// This is the web application version of the largest site collection query. It takes a
        /// string WebAppID where the farm version takes an int, and binds RecordCount at index 2 in
        /// the same way.
        /// </summary>
        public static List<Objects.SPSiteCollection> GetSPSiteCollections_Largest_byWebApp(string WebAppID, int RecordCount)
        {
            using (logX.DebugCall())
            {
                List<Objects.SPSiteCollection> ret = new List<Objects.SPSiteCollection>();
                string StoreProcedure = "p_GetSPSiteCollections_Largest_byWebApp";
                Objects.InputParamsMapper Params = new Objects.InputParamsMapper(
                    delegate(SqlParameter[] parameters, Logger log)
                    {
                        logX.DebugFormat("WebAppID = {0}", WebAppID);
                        logX.DebugFormat("RecordCount = {0}", RecordCount);
                        parameters[1].Value = WebAppID;
                        parameters[2].Value = RecordCount;
                    });
                GetSPDataObjectList(StoreProcedure, Params,
                    delegate(SqlDataReader dataReader)
                    {
                        ret.Add(Objects.SPSiteCollection.ReadDataReader(dataReader));
                    });
                return (ret);
            }
        }

        /// <summary>
        /// Returns the site collections from p_GetSPSiteCollections_FastestGrowing_byFarm, bound
        /// with the farm id at index 1 and RecordCount at index 2.
        /// </summary>
        public static List<Objects.SPSiteCollection> GetSPSiteCollections_FastestGrowing_byFarm(int SPFarmID, int RecordCount)
        {
            using (logX.DebugCall())
            {
                List<Objects.SPSiteCollection> ret = new List<Objects.SPSiteCollection>();
                string StoreProcedure = "p_GetSPSiteCollections_FastestGrowing_byFarm";
                Objects.InputParamsMapper Params = new Objects.InputParamsMapper(
                    delegate(SqlParameter[] parameters, Logger log)
                    {
                        logX.DebugFormat("SPFarmID = {0}", SPFarmID);
                        logX.DebugFormat("RecordCount = {0}", RecordCount);
                        parameters[1].Value = SPFarmID;
                        parameters[2].Value = RecordCount;
                    });
                GetSPDataObjectList(StoreProcedure, Params,
                    delegate(SqlDataReader dataReader)
                    {
                        // Rows here are mapped with ReadDataReader2 instead of ReadDataReader.
                        // Whichever mapper is used must read the columns this procedure returns,
                        // so keep the procedure and the mapper paired when changing either.
                        ret.Add(Objects.SPSiteCollection.ReadDataReader2(dataReader));
                    });
                return (ret);
            }
        }
        /// <summary>
        /// This is the web application version of the fastest-growing query. It differs from the
        /// farm version only in its string key and procedure name, and it also maps rows with
        /// ReadDataReader2.
        /// </summary>
        public static List<Objects.SPSiteCollection> GetSPSiteCollections_FastestGrowing_byWebApp(string WebAppID, int RecordCount)
        {
            using (logX.DebugCall())
            {
                List<Objects.SPSiteCollection> ret = new List<Objects.SPSiteCollection>();
                string StoreProcedure = "p_GetSPSiteCollections_FastestGrowing_byWebApp";
                Objects.InputParamsMapper Params = new Objects.InputParamsMapper(
                    delegate(SqlParameter[] parameters, Logger log)
                    {
                        logX.DebugFormat("WebAppID = {0}", WebAppID);
                        logX.DebugFormat("RecordCount = {0}", RecordCount);
                        parameters[1].Value = WebAppID;
                        parameters[2].Value = RecordCount;
                    });
                GetSPDataObjectList(StoreProcedure, Params,
                    delegate(SqlDataReader dataReader)
                    {
                        ret.Add(Objects.SPSiteCollection.ReadDataReader2(dataReader));
                    });
                return (ret);
            }
        }

        /// <summary>
        /// Returns the lists that p_GetSPLists yields for one SPSiteID, each mapped with
        /// SPList.ReadDataReader.
        /// </summary>
        public static List<Objects.SPList> GetSPLists(int SPSiteID)
        {
            using (logX.DebugCall())
            {
                List<Objects.SPList> ret = new List<Objects.SPList>();
                string StoreProcedure = "p_GetSPLists";
                Objects.InputParamsMapper Params = new Objects.InputParamsMapper(
                    delegate(SqlParameter[] parameters, Logger log)
                    {
                        logX.DebugFormat("SPSiteID = {0}", SPSiteID);
                        parameters[1].Value = SPSiteID;
                    });
                GetSPDataObjectList(StoreProcedure, Params,
                    delegate(SqlDataReader dataReader)
                    {
                        // These SPList objects come from ReadDataReader, while the largest-list
                        // queries at the end use ReadDataReader2.
                        ret.Add(Objects.SPList.ReadDataReader(dataReader));
                    });
                return (ret);
            }
        }

        /// <summary>
        /// Returns the document profile rows for a single list id. The _bySite, _bySiteCollection,
        /// _byWebApplication and _byFarm methods that follow run the same steps with wider keys,
        /// and all of them map rows through SPListDocumentProfile.ReadDataReader.
        /// </summary>
        public static List<Objects.SPListDocumentProfile> GetSPListDocumentProfiles(int SPListID)
        {
            using (logX.DebugCall())
            {
                List<Objects.SPListDocumentProfile> ret = new List<Objects.SPListDocumentProfile>();
                string StoreProcedure = "p_GetSPListDocumentProfiles";
                Objects.InputParamsMapper Params = new Objects.InputParamsMapper(
                    delegate(SqlParameter[] parameters, Logger log)
                    {
                        logX.DebugFormat("SPListID = {0}", SPListID);
                        parameters[1].Value = SPListID;
                    });
                GetSPDataObjectList(StoreProcedure, Params,
                    delegate(SqlDataReader dataReader)
                    {
                        ret.Add(Objects.SPListDocumentProfile.ReadDataReader(dataReader));
                    });
                return (ret);
            }
        }

        /// <summary>
        /// The key is an int site id bound at index 1, and the procedure is
        /// p_GetSPListDocumentProfiles_bySite.
        /// </summary>
        public static List<Objects.SPListDocumentProfile> GetSPListDocumentProfiles_bySite(int SPSiteID)
        {
            using (logX.DebugCall())
            {
                List<Objects.SPListDocumentProfile> ret = new List<Objects.SPListDocumentProfile>();
                string StoreProcedure = "p_GetSPListDocumentProfiles_bySite";
                Objects.InputParamsMapper Params = new Objects.InputParamsMapper(
                    delegate(SqlParameter[] parameters, Logger log)
                    {
                        logX.DebugFormat("SPSiteID = {0}", SPSiteID);
                        parameters[1].Value = SPSiteID;
                    });
                GetSPDataObjectList(StoreProcedure, Params,
                    delegate(SqlDataReader dataReader)
                    {
                        ret.Add(Objects.SPListDocumentProfile.ReadDataReader(dataReader));
                    });
                return (ret);
            }
        }
        /// <summary>
        /// Takes the same integer SCID as GetSPSiteCollection, but returns document profiles for
        /// that site collection rather than the site collection itself.
        /// </summary>
        public static List<Objects.SPListDocumentProfile> GetSPListDocumentProfiles_bySiteCollection(int SCID)
        {
            using (logX.DebugCall())
            {
                List<Objects.SPListDocumentProfile> ret = new List<Objects.SPListDocumentProfile>();
                string StoreProcedure = "p_GetSPListDocumentProfiles_bySiteCollection";
                Objects.InputParamsMapper Params = new Objects.InputParamsMapper(
                    delegate(SqlParameter[] parameters, Logger log)
                    {
                        logX.DebugFormat("SCID = {0}", SCID);
                        parameters[1].Value = SCID;
                    });
                GetSPDataObjectList(StoreProcedure, Params,
                    delegate(SqlDataReader dataReader)
                    {
                        ret.Add(Objects.SPListDocumentProfile.ReadDataReader(dataReader));
                    });
                return (ret);
            }
        }
        /// <summary>
        /// This is the only document profile query keyed by a string. WebAppID is bound as text at
        /// index 1.
        /// </summary>
        public static List<Objects.SPListDocumentProfile> GetSPListDocumentProfiles_byWebApplication(string WebAppID)
        {
            using (logX.DebugCall())
            {
                List<Objects.SPListDocumentProfile> ret = new List<Objects.SPListDocumentProfile>();
                string StoreProcedure = "p_GetSPListDocumentProfiles_byWebApplication";
                Objects.InputParamsMapper Params = new Objects.InputParamsMapper(
                    delegate(SqlParameter[] parameters, Logger log)
                    {
                        logX.DebugFormat("WebAppID = {0}", WebAppID);
                        parameters[1].Value = WebAppID;
                    });
                GetSPDataObjectList(StoreProcedure, Params,
                    delegate(SqlDataReader dataReader)
                    {
                        ret.Add(Objects.SPListDocumentProfile.ReadDataReader(dataReader));
                    });
                return (ret);
            }
        }
        /// <summary>
        /// This is the farm-wide document profile query. As with the other list queries, an empty
        /// result gives back an empty list, not null.
        /// </summary>
        public static List<Objects.SPListDocumentProfile> GetSPListDocumentProfiles_byFarm(int SPFarmID)
        {
            using (logX.DebugCall())
            {
                List<Objects.SPListDocumentProfile> ret = new List<Objects.SPListDocumentProfile>();
                string StoreProcedure = "p_GetSPListDocumentProfiles_byFarm";
                Objects.InputParamsMapper Params = new Objects.InputParamsMapper(
                    delegate(SqlParameter[] parameters, Logger log)
                    {
                        logX.DebugFormat("SPFarmID = {0}", SPFarmID);
                        parameters[1].Value = SPFarmID;
                    });
                GetSPDataObjectList(StoreProcedure, Params,
                    delegate(SqlDataReader dataReader)
                    {
                        ret.Add(Objects.SPListDocumentProfile.ReadDataReader(dataReader));
                    });
                return (ret);
            }
        }

        /// <summary>
        /// Returns the lists from p_GetSPLists_Largest_byFarm, with the farm id at index 1 and
        /// RecordCount at index 2.
        /// </summary>
        public static List<Objects.SPList> GetSPLists_Largest_byFarm(int SPFarmID, int RecordCount)
        {
            using (logX.DebugCall())
            {
                List<Objects.SPList> ret = new List<Objects.SPList>();
                string StoreProcedure = "p_GetSPLists_Largest_byFarm";
                Objects.InputParamsMapper Params = new Objects.InputParamsMapper(
                    delegate(SqlParameter[] parameters, Logger log)
                    {
                        logX.DebugFormat("SPFarmID = {0}", SPFarmID);
                        logX.DebugFormat("RecordCount = {0}", RecordCount);
                        parameters[1].Value = SPFarmID;
                        parameters[2].Value = RecordCount;
                    });
                GetSPDataObjectList(StoreProcedure, Params,
                    delegate(SqlDataReader dataReader)
                    {
                        // The largest-list queries map rows with SPList.ReadDataReader2, unlike
                        // GetSPLists, so this mapper has to match the columns these procedures
                        // return.
                        ret.Add(Objects.SPList.ReadDataReader2(dataReader));
                    });
                return (ret);
            }
        }
        /// <summary>
        /// This is the web application version of the largest-list query, taking a string WebAppID
        /// and mapping rows with ReadDataReader2.
        /// </summary>
        public static List<Objects.SPList> GetSPLists_Largest_byWebApp(string WebAppID, int RecordCount)
        {
            using (logX.DebugCall())
            {
                List<Objects.SPList> ret = new List<Objects.SPList>();
                string StoreProcedure = "p_GetSPLists_Largest_byWebApp";
                Objects.InputParamsMapper Params = new Objects.InputParamsMapper(
                    delegate(SqlParameter[] parameters, Logger log)
                    {
                        logX.DebugFormat("WebAppID = {0}", WebAppID);
                        logX.DebugFormat("RecordCount = {0}", RecordCount);
                        parameters[1].Value = WebAppID;
                        parameters[2].Value = RecordCount;
                    });
                GetSPDataObjectList(StoreProcedure, Params,
                    delegate(SqlDataReader dataReader)
                    {
                        ret.Add(Objects.SPList.ReadDataReader2(dataReader));
                    });
                return (ret);
            }
        }
        /// <summary>
        /// This is the site collection version of the largest-list query. SCID is bound at index 1
        /// and RecordCount at index 2, and RecordCount is passed on without any check here.
        /// </summary>
        public static List<Objects.SPList> GetSPLists_Largest_bySiteCollection(int SCID, int RecordCount)
        {
            using (logX.DebugCall())
            {
                List<Objects.SPList> ret = new List<Objects.SPList>();
                string StoreProcedure = "p_GetSPLists_Largest_bySiteCollection";
                Objects.InputParamsMapper Params = new Objects.InputParamsMapper(
                    delegate(SqlParameter[] parameters, Logger log)
                    {
                        logX.DebugFormat("SCID = {0}", SCID);
                        logX.DebugFormat("RecordCount = {0}", RecordCount);
                        parameters[1].Value = SCID;
                        parameters[2].Value = RecordCount;
                    });
                GetSPDataObjectList(StoreProcedure, Params,
                    delegate(SqlDataReader dataReader)
                    {
                        // Each row delivered becomes one SPList through ReadDataReader2, in the
                        // order the rows arrive.
                        ret.Add(Objects.SPList.ReadDataReader2(dataReader));
                    });
                return (ret);
            }
        }

    }
}
