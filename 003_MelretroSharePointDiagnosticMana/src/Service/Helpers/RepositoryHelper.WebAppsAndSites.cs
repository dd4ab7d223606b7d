/*
 * Reads SharePoint web applications and sites from the database through named stored procedures,
 * and turns each result row into an object or a graph entry. Every method follows the same steps.
 * It opens a TracerX debug call scope and names a procedure. It builds an InputParamsMapper whose
 * lambda logs the arguments and writes them into the parameter array from index 1 onward. It then
 * hands the mapper and a per-row callback to GetSPDataObjectList. List methods collect rows into a
 * fresh list they return. Summary methods instead feed rows into a caller-supplied SPSitesGraphs
 * and return nothing.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Objects;
using BBS.TracerX;

namespace Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers
{
    public static partial class RepositoryHelper
    {
        /// <summary>
        /// Returns the web applications for one farm, in the order GetSPDataObjectList passes rows
        /// to the callback. No matching rows leave the list empty rather than null.
        /// </summary>
        public static List<SPWebApplication> GetSPWebApplications(int SPFarmID)
        {
            // The using block keeps the debug call scope open until the return, so the rows read
            // inside are logged under this call.
            using (logX.DebugCall())
            {
                List<SPWebApplication> ret = new List<SPWebApplication>();

                string sp = "p_GetSPWebApplications";
                // The lambda captures SPFarmID and does its work only when GetSPDataObjectList
                // invokes the mapper, so the argument log line appears at that point. The mapper
                // leaves parameters[0] unassigned.
                var paramMapper = new InputParamsMapper((SqlParameter[] parameters, Logger log) =>
                {
                    logX.DebugFormat("SPFarmID = {0}", SPFarmID);
                    // Index 1 must line up with the first input parameter that
                    // p_GetSPWebApplications takes. Adding or reordering procedure parameters
                    // means changing these indexes to match.
                    parameters[1].Value = SPFarmID;
                });

                // The callback adds one SPWebApplication each time it is invoked. This procedure
                // is paired with ReadDataReader3, so keep that pairing if either side changes.
                GetSPDataObjectList(sp, 
                    paramMapper,
                    dataReader => ret.Add(SPWebApplication.ReadDataReader3(dataReader))
                    );

                return ret;
            }
        }

        /// <summary>
        /// Same as GetSPWebApplications, but also passes AsOfUTC so the procedure can answer for a
        /// point in time. The DateTime goes to the parameter unchanged, and its Kind is neither
        /// checked nor converted here.
        /// </summary>
        public static List<SPWebApplication> GetSPWebApplications_AsOfUTC(int SPFarmID, DateTime AsOfUTC)
        {
            using (logX.DebugCall())
            {
                List<SPWebApplication> ret = new List<SPWebApplication>();

                string sp = "p_GetSPWebApplications_AsOfUTC";
                var paramMapper = new InputParamsMapper((SqlParameter[] parameters, Logger log) =>
                {
                    logX.DebugFormat("SPFarmID = {0}", SPFarmID);
                    logX.DebugFormat("AsOfUTC = {0}", AsOfUTC);

                    parameters[1].Value = SPFarmID;
                    // Index 2 carries the timestamp, following the farm id in index 1. For
                    // example, farm 5 as of a given instant sets parameters[1] to 5 and
                    // parameters[2] to that DateTime.
                    parameters[2].Value = AsOfUTC;
                });

                GetSPDataObjectList(sp,
                    paramMapper,
                    dataReader => ret.Add(SPWebApplication.ReadDataReader3(dataReader))
                    );

                return ret;
            }
        }

        /// <summary>
        /// Looks up a single web application by its string id. It reuses the list-building path and
        /// then reduces the list to one item.
        /// </summary>
        public static SPWebApplication GetSPWebApplication(string WebAppID)
        {
            using (logX.DebugCall())
            {
                List<SPWebApplication> ret = new List<SPWebApplication>();

                string sp = "p_GetSPWebApplication";
                var paramMapper = new InputParamsMapper((SqlParameter[] parameters, Logger log) =>
                {
                    logX.DebugFormat("WebAppID = {0}", WebAppID );
                    parameters[1].Value = WebAppID;
                });

                GetSPDataObjectList(sp,
                    paramMapper,
                    dataReader => ret.Add(SPWebApplication.ReadDataReader3(dataReader))
                    );

                // Null signals no match, so callers must check for it before use.
                if (ret.Count == 0) return null;

                // When several rows come back, only the first one read is returned and the rest
                // are dropped.
                return ret[0];
            }
        }

        /// <summary>
        /// Returns at most the number of web applications the procedure chooses for RecordCount.
        /// RecordCount is passed through as given: zero or a negative value is not checked here and
        /// is left to the procedure.
        /// </summary>
        public static List<SPWebApplication> GetSPWebApplications_Largest_byFarm(int SPFarmID, int RecordCount)
        {
            using (logX.DebugCall())
            {
                List<SPWebApplication> ret = new List<SPWebApplication>();

                string sp = "p_GetSPWebApplications_Largest_byFarm";
                var paramMapper = new InputParamsMapper((SqlParameter[] parameters, Logger log) =>
                {
                    logX.DebugFormat("SPFarmID = {0}", SPFarmID);
                    logX.DebugFormat("RecordCount = {0}", RecordCount);

                    parameters[1].Value = SPFarmID;
                    parameters[2].Value = RecordCount;
                });

                // The Largest procedure is read with ReadDataReader, not ReadDataReader3 as in the
                // plain queries. The reader differs per procedure family.
                GetSPDataObjectList(sp,
                    paramMapper,
                    dataReader => ret.Add(SPWebApplication.ReadDataReader(dataReader))
                    );

                return ret;
            }
        }

        /// <summary>
        /// Same parameter layout as the Largest query, with the farm in index 1 and the count in
        /// index 2, but against the FastestGrowing procedure.
        /// </summary>
        public static List<SPWebApplication> GetSPWebApplications_FastestGrowing_byFarm(int SPFarmID, int RecordCount)
        {
            using (logX.DebugCall())
            {
                List<SPWebApplication> ret = new List<SPWebApplication>();

                string sp = "p_GetSPWebApplications_FastestGrowing_byFarm";
                var paramMapper = new InputParamsMapper((SqlParameter[] parameters, Logger log) =>
                {
                    logX.DebugFormat("SPFarmID = {0}", SPFarmID);
                    logX.DebugFormat("RecordCount = {0}", RecordCount);

                    parameters[1].Value = SPFarmID;
                    parameters[2].Value = RecordCount;
                });

                // FastestGrowing results are read with ReadDataReader2. Each web application query
                // family therefore uses a different reader.
                GetSPDataObjectList(sp,
                    paramMapper,
                    dataReader => ret.Add(SPWebApplication.ReadDataReader2(dataReader))
                    );

                return ret;
            }
        }

        /// <summary>
        /// Returns the sites for one SCID, which is an int here, whereas web application ids are
        /// strings.
        /// </summary>
        public static List<SPSite> GetSPSites(int SCID)
        {
            using (logX.DebugCall())
            {
                List<SPSite> ret = new List<SPSite>();
                string sp = "p_GetSPSites";

                var paramMapper = new InputParamsMapper((SqlParameter[] parameters, Logger log) =>
                {
                    logX.DebugFormat("SCID = {0}", SCID);
                    parameters[1].Value = SCID;
                });


                // All the plain and Largest site queries share SPSite.ReadDataReader. Only the
                // FastestGrowing ones below use ReadDataReader2.
                GetSPDataObjectList(sp,
                    paramMapper,
                    dataReader => ret.Add(SPSite.ReadDataReader(dataReader))
                    );

                return ret;
            }
        }

        /// <summary>
        /// Farm-wide variant of GetSPSites: the same reader, but keyed by SPFarmID.
        /// </summary>
        public static List<SPSite> GetSPSites_byFarm(int SPFarmID)
        {
            using (logX.DebugCall())
            {
                List<SPSite> ret = new List<SPSite>();
                string sp = "p_GetSPSites_byFarm";

                var paramMapper = new InputParamsMapper((SqlParameter[] parameters, Logger log) =>
                {
                    logX.DebugFormat("SPFarmID = {0}", SPFarmID);
                    parameters[1].Value = SPFarmID;
                });


                GetSPDataObjectList(sp,
                    paramMapper,
                    dataReader => ret.Add(SPSite.ReadDataReader(dataReader))
                    );

                return ret;
            }
        }

        /// <summary>
        /// Top sites by farm. For GetSPSites_Largest_byFarm(5, 10), the mapper sets parameters[1]
        /// to 5 and parameters[2] to 10 before the procedure runs.
        /// </summary>
        public static List<SPSite> GetSPSites_Largest_byFarm(int SPFarmID, int RecordCount)
        {
            using (logX.DebugCall())
            {
                List<SPSite> ret = new List<SPSite>();

                string sp = "p_GetSPSites_Largest_byFarm";
                var paramMapper = new InputParamsMapper((SqlParameter[] parameters, Logger log) =>
                {
                    logX.DebugFormat("SPFarmID = {0}", SPFarmID);
                    logX.DebugFormat("RecordCount = {0}", RecordCount);

                    parameters[1].Value = SPFarmID;
                    parameters[2].Value = RecordCount;
                });

                GetSPDataObjectList(sp,
                    paramMapper,
                    dataReader => ret.Add(SPSite.ReadDataReader(dataReader))
                    );

                return ret;
            }
        }

        /// <summary>
        /// Top sites within one web application. WebAppID is passed as is, so a null or empty id
        /// reaches the procedure without being checked here.
        /// </summary>
        public static List<SPSite> GetSPSites_Largest_byWebApp(string WebAppID, int RecordCount)
        {
            using (logX.DebugCall())
            {
                List<SPSite> ret = new List<SPSite>();

                string sp = "p_GetSPSites_Largest_byWebApp";
                var paramMapper = new InputParamsMapper((SqlParameter[] parameters, Logger log) =>
                {
                    logX.DebugFormat("WebAppID = {0}", WebAppID );
                    logX.DebugFormat("RecordCount = {0}", RecordCount);

                    parameters[1].Value = WebAppID;
                    parameters[2].Value = RecordCount;
                });

                GetSPDataObjectList(sp,
                    paramMapper,
                    dataReader => ret.Add(SPSite.ReadDataReader(dataReader))
                    );

                return ret;
            }
        }

        /// <summary>
        /// Top sites within one site collection, identified by the int SCID.
        /// </summary>
        public static List<SPSite> GetSPSites_Largest_bySiteCollection(int SCID, int RecordCount)
        {
            using (logX.DebugCall())
            {
                List<SPSite> ret = new List<SPSite>();

                string sp = "p_GetSPSites_Largest_bySiteCollection";
                var paramMapper = new InputParamsMapper((SqlParameter[] parameters, Logger log) =>
                {
                    logX.DebugFormat("SCID = {0}", SCID);
                    logX.DebugFormat("RecordCount = {0}", RecordCount);

                    parameters[1].Value = SCID;
                    parameters[2].Value = RecordCount;
                });

                GetSPDataObjectList(sp,
                    paramMapper,
                    dataReader => ret.Add(SPSite.ReadDataReader(dataReader))
                    );

                return ret;
            }
        }

        /// <summary>
        /// Fastest-growing sites for a farm. The argument layout matches the Largest variant, but
        /// rows go through ReadDataReader2.
        /// </summary>
        public static List<SPSite> GetSPSites_FastestGrowing_byFarm(int SPFarmID, int RecordCount)
        {
            using (logX.DebugCall())
            {
                List<SPSite> ret = new List<SPSite>();

                string sp = "p_GetSPSites_FastestGrowing_byFarm";
                var paramMapper = new InputParamsMapper((SqlParameter[] parameters, Logger log) =>
                {
                    logX.DebugFormat("SPFarmID = {0}", SPFarmID);
                    logX.DebugFormat("RecordCount = {0}", RecordCount);

                    parameters[1].Value = SPFarmID;
                    parameters[2].Value = RecordCount;
                });

                // ReadDataReader2 is used for every FastestGrowing site query (farm, web app and
                // site collection), while the Largest ones use ReadDataReader.
                GetSPDataObjectList(sp,
                    paramMapper,
                    dataReader => ret.Add(SPSite.ReadDataReader2(dataReader))
                    );

                return ret;
            }
        }

        /// <summary>
        /// Web-app-scoped growth ranking, with the string id in index 1 and the count in index 2.
        /// </summary>
        public static List<SPSite> GetSPSites_FastestGrowing_byWebApp(string WebAppID, int RecordCount)
        {
            using (logX.DebugCall())
            {
                List<SPSite> ret = new List<SPSite>();
                string sp = "p_GetSPSites_FastestGrowing_byWebApp";

                var paramMapper = new InputParamsMapper((SqlParameter[] parameters, Logger log) =>
                {
                    logX.DebugFormat("WebAppID = {0}", WebAppID);
                    logX.DebugFormat("RecordCount = {0}", RecordCount);

                    parameters[1].Value = WebAppID;
                    parameters[2].Value = RecordCount;
                });

                GetSPDataObjectList(sp,
                    paramMapper,
                    dataReader => ret.Add(SPSite.ReadDataReader2(dataReader))
                    );

                return ret;
            }
        }

        /// <summary>
        /// Site-collection-scoped growth ranking, with SCID in index 1 and the count in index 2.
        /// </summary>
        public static List<SPSite> GetSPSites_FastestGrowing_bySiteCollection(int SCID, int RecordCount)
        {
            using (logX.DebugCall())
            {
                List<SPSite> ret = new List<SPSite>();

                string sp = "p_GetSPSites_FastestGrowing_bySiteCollection";
                var paramMapper = new InputParamsMapper((SqlParameter[] parameters, Logger log) =>
                {
                    logX.DebugFormat("SCID = {0}", SCID);
                    logX.DebugFormat("RecordCount = {0}", RecordCount);

                    parameters[1].Value = SCID;
                    parameters[2].Value = RecordCount;
                });

                GetSPDataObjectList(sp,
                    paramMapper,
                    dataReader => ret.Add(SPSite.ReadDataReader2(dataReader))
                    );

                return ret;
            }
        }

        /// <summary>
        /// Fills the caller's SPSitesGraphs with the farm's age breakdown instead of returning a
        /// list. The caller creates and owns sg and reads the results from it after the call.
        /// </summary>
        public static void GetSPSites_AgeSummary_byFarm(int SPFarmID, SPSitesGraphs sg)
        {
            using (logX.DebugCall())
            {
                string sp = "p_GetSPSites_AgeSummary_byFarm";
                var paramMapper = new InputParamsMapper((SqlParameter[] parameters, Logger log) =>
                {
                    logX.DebugFormat("SPFarmID = {0}", SPFarmID);
                    parameters[1].Value = SPFarmID;
                });

                // The callback ignores any return value and lets ReadDataReader_ByAge update sg
                // for each row. Calling this twice on the same sg sends both result sets into the
                // same object.
                GetSPDataObjectList(sp,
                    paramMapper,
                    dataReader => SPSitesGraphs.ReadDataReader_ByAge(dataReader, sg)
                    );

            }
        }

        /// <summary>
        /// Size counterpart of the age summary for a farm. The same sg can be passed to both
        /// methods so that one object gathers age and size data.
        /// </summary>
        public static void GetSPSites_SizeSummary_byFarm(int SPFarmID, SPSitesGraphs sg)
        {
            using (logX.DebugCall())
            {
                string sp = "p_GetSPSites_SizeSummary_byFarm";
                var paramMapper = new InputParamsMapper((SqlParameter[] parameters, Logger log) =>
                {
                    logX.DebugFormat("SPFarmID = {0}", SPFarmID);
                    parameters[1].Value = SPFarmID;
                });

                GetSPDataObjectList(sp,
                    paramMapper,
                    dataReader => SPSitesGraphs.ReadDataReader_BySize(dataReader, sg)
                    );
            }
        }

        /// <summary>
        /// Age summary scoped to one web application, written into sg through ReadDataReader_ByAge.
        /// </summary>
        public static void GetSPSites_AgeSummary_byWebApp(string WebAppID, SPSitesGraphs sg)
        {
            using (logX.DebugCall())
            {
                string sp = "p_GetSPSites_AgeSummary_byWebApp";
                var paramMapper = new InputParamsMapper((SqlParameter[] parameters, Logger log) =>
                {
                    logX.DebugFormat("WebAppID = {0}", WebAppID);
                    parameters[1].Value = WebAppID;
                });

                GetSPDataObjectList(sp,
                    paramMapper,
                    dataReader => SPSitesGraphs.ReadDataReader_ByAge(dataReader, sg)
                    );

            }
        }

        /// <summary>
        /// Size summary scoped to one web application, written into sg through
        /// ReadDataReader_BySize.
        /// </summary>
        public static void GetSPSites_SizeSummary_byWebApp(string WebAppID, SPSitesGraphs sg)
        {
            using (logX.DebugCall())
            {
                string sp = "p_GetSPSites_SizeSummary_byWebApp";
                var paramMapper = new InputParamsMapper((SqlParameter[] parameters, Logger log) =>
                {
                    logX.DebugFormat("WebAppID = {0}", WebAppID);
                    parameters[1].Value = WebAppID;
                });

                GetSPDataObjectList(sp,
                    paramMapper,
                    dataReader => SPSitesGraphs.ReadDataReader_BySize(dataReader, sg)
                    );
            }
        }

        /// <summary>
        /// Age summary scoped to one site collection. The SCID goes into index 1, as in the other
        /// site collection queries.
        /// </summary>
        public static void GetSPSites_AgeSummary_bySiteCollection(int SCID, SPSitesGraphs sg)
        {
            using (logX.DebugCall())
            {
                string sp = "p_GetSPSites_AgeSummary_bySiteCollection";
                var paramMapper = new InputParamsMapper((SqlParameter[] parameters, Logger log) =>
                {
                    logX.DebugFormat("SCID = {0}", SCID);
                    parameters[1].Value = SCID;
                });

                GetSPDataObjectList(sp,
                    paramMapper,
                    dataReader => SPSitesGraphs.ReadDataReader_ByAge(dataReader, sg)
                    );

            }
        }

        /// <summary>
        /// Size summary scoped to one site collection, and the last of the six summary methods that
        /// share this fill-the-caller's-object pattern.
        /// </summary>
        public static void GetSPSites_SizeSummary_bySiteCollection(int SCID, SPSitesGraphs sg)
        {
            using (logX.DebugCall())
            {
                string sp = "p_GetSPSites_SizeSummary_bySiteCollection";
                var paramMapper = new InputParamsMapper((SqlParameter[] parameters, Logger log) =>
                {
                    logX.DebugFormat("SCID = {0}", SCID);
                    parameters[1].Value = SCID;
                });

                // ReadDataReader_BySize receives the same sg on every row, so sg builds up across
                // all rows of this result set.
                GetSPDataObjectList(sp,
                    paramMapper,
                    dataReader => SPSitesGraphs.ReadDataReader_BySize(dataReader, sg)
                    );
            }
        }
    }
}
