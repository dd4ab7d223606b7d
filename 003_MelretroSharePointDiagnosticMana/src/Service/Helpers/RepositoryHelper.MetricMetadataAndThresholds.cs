/*
 * Reads metric metadata, metadata messages, thresholds, metric info, groups and templates from the
 * repository, each through one named stored procedure. Every method follows the same pattern: it
 * creates an empty result list and calls GetSPDataObjectList with three things: the procedure
 * name, an optional callback that fills the procedure's parameters, and a row callback. The row
 * callback turns each data-reader row into an object through that type's ReadDataReader and
 * appends it to the list. Methods without filters pass null instead of a parameter callback.
 * Single-object lookups use the same list path and then return the first row or null, so they
 * behave exactly like the list readers up to that last step.
 */
using System.Collections.Generic;
using System.Data.SqlClient;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Objects;

namespace Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers
{
    /// <summary>
    /// Repository helper functions
    /// </summary>
    public static partial class RepositoryHelper
    {
        #region GetSPMetricMetaData
        
        /// <summary>
        /// Retrieves SPMetricMetaData from the repository
        /// </summary>
        /// <returns>The SPMetricMetaData found</returns>
        public static List<SPMetricMetaData> GetSPMetricMetaData()
        {
            // The logging scope is disposed on every way out of the using block, including the
            // return inside it. Each method's call is therefore bracketed whether it ends normally
            // or by an exception.
            using (logX.DebugCall())
            {
                // The list starts empty, so a procedure that yields no rows gives the caller an
                // empty list rather than null.
                List<SPMetricMetaData> ret = new List<SPMetricMetaData>();

                // Null as the second argument means there is no parameter callback, so this
                // procedure runs with no filter values. The row callback closes over ret, so rows
                // land in the same list that is returned below.
                GetSPDataObjectList(GetSPMetricMetaData_StoredProcedure, null, 
                                    delegate(SqlDataReader dataReader)
                                    {
                                        // Runs once per row. ReadDataReader maps the reader's
                                        // current row, so the columns this procedure returns must
                                        // match what SPMetricMetaData.ReadDataReader expects.
                                        ret.Add(SPMetricMetaData.ReadDataReader(dataReader));
                                    });

                // Returned after GetSPDataObjectList has finished, holding whatever the row
                // callback appended during that call, in the order the rows arrived.
                return ret;

            }
        }
        #endregion


        #region GetSPMetricMetaData_byMetric

        /// <summary>
        /// Retrieves SPMetricMetaData from the repository
        /// </summary>
        /// <returns>The single SPMetricMetaData object found or null if one is not found</returns>
        public static SPMetricMetaData GetSPMetricMetaData_byMetric(int Metric)
        {
            using (logX.DebugCall())
            {
                // A list is built even though one object is wanted, so the shared list-based
                // reader can be reused; at most its first element leaves this method.
                List<SPMetricMetaData> ret = new List<SPMetricMetaData>();

                // The parameter callback receives the procedure's parameter array and fills filter
                // values by position. These methods never write index 0; they start at index 1.
                GetSPDataObjectList(GetSPMetricMetaData_byMetric_StoredProcedure,
                                    delegate(SqlParameter[] parameters, BBS.TracerX.Logger log)
                                    {
                                        // The filter value is logged before it is assigned, so the
                                        // debug log records what was asked for even if the call
                                        // fails afterward.
                                        logX.DebugFormat("Metric = {0}", Metric);
                                        // Index 1 must be the procedure's metric parameter. Values
                                        // are matched by position, not by name, so reordering the
                                        // procedure's parameters would bind the metric to the
                                        // wrong one.
                                        parameters[1].Value = Metric;
                                    },
                                    delegate(SqlDataReader dataReader)
                                    {
                                        ret.Add(SPMetricMetaData.ReadDataReader(dataReader));
                                    });

                // If more than one row comes back for the metric, only the first one read is
                // returned and the rest are dropped.
                if (ret.Count > 0)
                    return ret[0];

                // No matching row yields null rather than an exception, so callers must check for
                // null before using the result.
                return null;

            }

        }
        #endregion

        #region GetSPMetricMetaDataMessages
        
        /// <summary>
        /// Retrieves SPMetricMetaDataMessages from the repository
        /// </summary>
        /// <returns>The SPMetricMetaDataMessages found</returns>
        public static List<SPMetricMetaDataMessage> GetSPMetricMetaDataMessages()
        {
            using (logX.DebugCall())
            {
                List<SPMetricMetaDataMessage> ret = new List<SPMetricMetaDataMessage>();

                // Same unfiltered pattern as GetSPMetricMetaData, but each row is mapped by
                // SPMetricMetaDataMessage.ReadDataReader instead.
                GetSPDataObjectList(GetSPMetricMetaDataMessages_StoredProcedure, null,
                                    delegate(SqlDataReader dataReader)
                                    {
                                        ret.Add(SPMetricMetaDataMessage.ReadDataReader(dataReader));
                                    });

                return ret;

            }
        }
        #endregion


        #region GetSPMetricMetaDataMessages_byMetric

        /// <summary>
        /// Retrieves SPMetricMetaDataMessages from the repository
        /// </summary>
        /// <returns>The SPMetricMetaDataMessages found</returns>
        public static List<SPMetricMetaDataMessage> GetSPMetricMetaDataMessages_byMetric(int Metric)
        {
            using (logX.DebugCall())
            {
                List<SPMetricMetaDataMessage> ret = new List<SPMetricMetaDataMessage>();

                // Unlike the metadata lookup by metric, every row is kept, so one metric can
                // return several messages.
                GetSPDataObjectList(GetSPMetricMetaDataMessages_byMetric_StoredProcedure,
                                    delegate(SqlParameter[] parameters, BBS.TracerX.Logger log)
                                    {
                                        logX.DebugFormat("Metric = {0}", Metric);
                                        // The metric goes into position 1 of the array, the same
                                        // slot used by the metadata lookup by metric.
                                        parameters[1].Value = Metric;
                                    },
                                    delegate(SqlDataReader dataReader)
                                    {
                                        ret.Add(SPMetricMetaDataMessage.ReadDataReader(dataReader));
                                    });

                // An empty list comes back when the metric has no messages.
                return ret;

            }

        }
        #endregion

        #region GetSPMetricThreshold
        
        /// <summary>
        /// Retrieves SPMetricThreshold from the repository
        /// </summary>
        /// <returns>The SPMetricThreshold found</returns>
        public static List<SPMetricThreshold> GetSPMetricThreshold()
        {
            using (logX.DebugCall())
            {
                List<SPMetricThreshold> ret = new List<SPMetricThreshold>();

                // Unfiltered read of every threshold row the procedure returns.
                GetSPDataObjectList(GetSPMetricThreshold_StoredProcedure, null, 
                                    delegate(SqlDataReader dataReader)
                                    {
                                        ret.Add(SPMetricThreshold.ReadDataReader(dataReader));
                                    });

                return ret;

            }
        }
        #endregion

        #region GetSPMetricThreshold_RepresentativeSample
        
        /// <summary>
        /// Retrieves SPMetricThreshold from the repository
        /// </summary>
        /// <returns>The SPMetricThreshold found</returns>
        public static List<SPMetricThreshold> GetSPMetricThreshold_RepresentativeSample()
        {
            using (logX.DebugCall())
            {
                List<SPMetricThreshold> ret = new List<SPMetricThreshold>();

                // The procedure name here is a quoted literal rather than a named constant, so it
                // must match the stored procedure's name exactly. The same holds for every later
                // method that passes a quoted name.
                GetSPDataObjectList("p_GetSPMetricThreshold_RepresentativeSample", null, 
                                    delegate(SqlDataReader dataReader)
                                    {
                                        ret.Add(SPMetricThreshold.ReadDataReader(dataReader));
                                    });

                return ret;

            }
        }
        #endregion

        #region GetSPMetricThreshold_byServer
        
        /// <summary>
        /// Retrieves SPMetricThreshold from the repository
        /// </summary>
        /// <returns>The SPMetricThreshold found</returns>
        public static List<SPMetricThreshold> GetSPMetricThreshold_byServer(int SPServerID)
        {
            using (logX.DebugCall())
            {
                List<SPMetricThreshold> ret = new List<SPMetricThreshold>();

                // Filters by server only, and every matching threshold row is returned.
                GetSPDataObjectList(GetSPMetricThreshold_byServer_StoredProcedure,
                                    delegate(SqlParameter[] parameters, BBS.TracerX.Logger log)
                                    {
                                        logX.DebugFormat("SPServerID = {0}", SPServerID);
                                        parameters[1].Value = SPServerID;
                                    },
                                    delegate(SqlDataReader dataReader)
                                    {
                                        ret.Add(SPMetricThreshold.ReadDataReader(dataReader));
                                    });

                return ret;

            }

        }
        #endregion


        #region GetSPMetricThreshold_byServerMetric
        
        /// <summary>
        /// Retrieves SPMetricThreshold from the repository
        /// </summary>
        /// <returns>The SPMetricThreshold found</returns>
        public static List<SPMetricThreshold> GetSPMetricThreshold_byServerMetric(int SPServerID, int Metric)
        {
            using (logX.DebugCall())
            {
                List<SPMetricThreshold> ret = new List<SPMetricThreshold>();

                // Two filters are passed, server and metric, but the result is still a list, so
                // any number of matching threshold rows is returned.
                GetSPDataObjectList(GetSPMetricThreshold_byServerMetric_StoredProcedure,
                                    delegate(SqlParameter[] parameters, BBS.TracerX.Logger log)
                                    {
                                        // Both values are logged before either is assigned, so the
                                        // log shows the full filter pair for this call.
                                        logX.DebugFormat("SPServerID = {0}", SPServerID);
                                        logX.DebugFormat("Metric = {0}", Metric);
                                        // Positions follow the procedure's parameter order. For
                                        // GetSPMetricThreshold_byServerMetric(7, 3), parameters[1]
                                        // gets 7 and parameters[2] gets 3. Swapping these two
                                        // lines would quietly query server 3 and metric 7 instead.
                                        parameters[1].Value = SPServerID;
                                        parameters[2].Value = Metric;
                                    },
                                    delegate(SqlDataReader dataReader)
                                    {
                                        ret.Add(SPMetricThreshold.ReadDataReader(dataReader));
                                    });

                return ret;

            }

        }
        #endregion



        #region GetSPMetricThreshold_byPage
        
        /// <summary>
        /// Retrieves SPMetricThreshold from the repository
        /// </summary>
        /// <returns>The SPMetricThreshold found</returns>
        public static List<SPMetricThreshold> GetSPMetricThreshold_byPage(int SPMonitoredPageID)
        {
            using (logX.DebugCall())
            {
                List<SPMetricThreshold> ret = new List<SPMetricThreshold>();

                // Same single-filter shape as the server version, but keyed by the monitored page
                // ID.
                GetSPDataObjectList("p_GetSPMetricThreshold_byPage",
                                    delegate(SqlParameter[] parameters, BBS.TracerX.Logger log)
                                    {
                                        logX.DebugFormat("SPMonitoredPageID = {0}", SPMonitoredPageID);
                                        parameters[1].Value = SPMonitoredPageID;
                                    },
                                    delegate(SqlDataReader dataReader)
                                    {
                                        ret.Add(SPMetricThreshold.ReadDataReader(dataReader));
                                    });

                return ret;

            }

        }
        #endregion

        #region GetSPMetricThreshold_byPageMetric
        
        /// <summary>
        /// Retrieves SPMetricThreshold from the repository
        /// </summary>
        /// <returns>The SPMetricThreshold found</returns>
        public static List<SPMetricThreshold> GetSPMetricThreshold_byPageMetric(int SPMonitoredPageID, int Metric)
        {
            using (logX.DebugCall())
            {
                List<SPMetricThreshold> ret = new List<SPMetricThreshold>();

                // Page and metric are two positional filters. The page ID must stay at index 1 and
                // the metric at index 2.
                GetSPDataObjectList("p_GetSPMetricThreshold_byPageMetric",
                                    delegate(SqlParameter[] parameters, BBS.TracerX.Logger log)
                                    {
                                        logX.DebugFormat("SPMonitoredPageID = {0}", SPMonitoredPageID);
                                        logX.DebugFormat("Metric = {0}", Metric);
                                        parameters[1].Value = SPMonitoredPageID;
                                        parameters[2].Value = Metric;
                                    },
                                    delegate(SqlDataReader dataReader)
                                    {
                                        ret.Add(SPMetricThreshold.ReadDataReader(dataReader));
                                    });

                return ret;

            }

        }
        #endregion


        #region GetSPMetricThreshold_byFarm
        
        /// <summary>
        /// Retrieves SPMetricThreshold from the repository
        /// </summary>
        /// <returns>The SPMetricThreshold found</returns>
        public static List<SPMetricThreshold> GetSPMetricThreshold_byFarm(int SPFarmID)
        {
            using (logX.DebugCall())
            {
                List<SPMetricThreshold> ret = new List<SPMetricThreshold>();

                // Farm-level thresholds, filtered by farm ID alone.
                GetSPDataObjectList("p_GetSPMetricThreshold_byFarm",
                                    delegate(SqlParameter[] parameters, BBS.TracerX.Logger log)
                                    {
                                        logX.DebugFormat("SPFarmID = {0}", SPFarmID);
                                        parameters[1].Value = SPFarmID;
                                    },
                                    delegate(SqlDataReader dataReader)
                                    {
                                        ret.Add(SPMetricThreshold.ReadDataReader(dataReader));
                                    });

                return ret;

            }

        }
        #endregion

        #region GetSPMetricThreshold_byFarmMetric
        
        /// <summary>
        /// Retrieves SPMetricThreshold from the repository
        /// </summary>
        /// <returns>The SPMetricThreshold found</returns>
        public static List<SPMetricThreshold> GetSPMetricThreshold_byFarmMetric(int SPFarmID, int Metric)
        {
            using (logX.DebugCall())
            {
                List<SPMetricThreshold> ret = new List<SPMetricThreshold>();

                // The farm ID goes to index 1 and the metric to index 2, mirroring the server and
                // page variants.
                GetSPDataObjectList("p_GetSPMetricThreshold_byFarmMetric",
                                    delegate(SqlParameter[] parameters, BBS.TracerX.Logger log)
                                    {
                                        logX.DebugFormat("SPFarmID = {0}", SPFarmID);
                                        logX.DebugFormat("Metric = {0}", Metric);
                                        parameters[1].Value = SPFarmID;
                                        parameters[2].Value = Metric;
                                    },
                                    delegate(SqlDataReader dataReader)
                                    {
                                        ret.Add(SPMetricThreshold.ReadDataReader(dataReader));
                                    });

                return ret;

            }

        }
        #endregion

        #region GetSPMetricThreshold_byPK
        
        /// <summary>
        /// Retrieves SPMetricThreshold from the repository
        /// </summary>
        /// <returns>The single SPMetricThreshold found or null if one is not found</returns>
        public static SPMetricThreshold GetSPMetricThreshold_byPK(int SPServerID, int Metric, int SPMonitoredPageID, int SPFarmID)
        {
            using (logX.DebugCall())
            {
                // As with the metadata lookup, a list is filled only so the shared reader can be
                // reused, and at most one element is returned.
                List<SPMetricThreshold> ret = new List<SPMetricThreshold>();

                // All four key values are sent and the caller gets a single object back. The IDs
                // are passed through exactly as given.
                GetSPDataObjectList("p_GetSPMetricThreshold_byPK",
                                    delegate(SqlParameter[] parameters, BBS.TracerX.Logger log)
                                    {
                                        logX.DebugFormat("SPServerID = {0}", SPServerID);
                                        logX.DebugFormat("Metric = {0}", Metric);
                                        logX.DebugFormat("SPMonitoredPageID = {0}", SPMonitoredPageID);
                                        logX.DebugFormat("SPFarmID = {0}", SPFarmID);
                                        // Indexes 1 to 4 take server, metric, page and farm in the
                                        // same order as the method's arguments. For a call with
                                        // (2, 5, 0, 0), the array holds 2, 5, 0 and 0 at indexes 1
                                        // through 4.
                                        parameters[1].Value = SPServerID;
                                        parameters[2].Value = Metric;
                                        parameters[3].Value = SPMonitoredPageID;
                                        parameters[4].Value = SPFarmID;
                                    },
                                    delegate(SqlDataReader dataReader)
                                    {
                                        ret.Add(SPMetricThreshold.ReadDataReader(dataReader));
                                    });

                // If the four values match more than one row, only the first is returned; if they
                // match none, the result is null.
                if (ret.Count > 0)
                    return ret[0];

                return null;

            }

        }
        #endregion

        #region GetSPMetricInfo_byServer
        
        /// <summary>
        /// Retrieves SPMetricInfo from the repository
        /// </summary>
        /// <returns>The SPMetricInfo found</returns>
        public static List<SPMetricInfo> GetSPMetricInfo_byServer(int SPServerID)
        {
            using (logX.DebugCall())
            {
                List<SPMetricInfo> ret = new List<SPMetricInfo>();

                // Uses the same server filter as GetSPMetricThreshold_byServer, but reads a
                // different procedure and maps rows with SPMetricInfo.ReadDataReader.
                GetSPDataObjectList("p_GetSPMetricInfo_byServer",
                                    delegate(SqlParameter[] parameters, BBS.TracerX.Logger log)
                                    {
                                        logX.DebugFormat("SPServerID = {0}", SPServerID);
                                        parameters[1].Value = SPServerID;
                                    },
                                    delegate(SqlDataReader dataReader)
                                    {
                                        ret.Add(SPMetricInfo.ReadDataReader(dataReader));
                                    });

                return ret;

            }

        }
        #endregion


        #region GetSPMetricInfoExtension

        /// <summary>
        /// Retrieves SPMetricInfoExtension from the repository
        /// </summary>
        /// <returns>The SPMetricInfoExtension found</returns>
        public static List<SPMetricInfoExtension> GetSPMetricInfoExtension(int Metric)
        {
            using (logX.DebugCall())
            {
                List<SPMetricInfoExtension> ret = new List<SPMetricInfoExtension>();

                // Keyed by a single metric, yet it returns a list, so a metric may have any number
                // of extension rows.
                GetSPDataObjectList("p_GetSPMetricInfoExtension",
                                    delegate(SqlParameter[] parameters, BBS.TracerX.Logger log)
                                    {
                                        logX.DebugFormat("Metric = {0}", Metric);
                                        parameters[1].Value = Metric;
                                    },
                                    delegate(SqlDataReader dataReader)
                                    {
                                        ret.Add(SPMetricInfoExtension.ReadDataReader(dataReader));
                                    });

                return ret;

            }

        }
        #endregion

        #region GetSPMetricGroup
        /// <summary>
        /// Retrieves SPMetricGroup from the repository
        /// </summary>
        /// <returns>The SPMetricGroup found</returns>
        public static List<SPMetricGroup> GetSPMetricGroup()
        {
            using (logX.DebugCall())
            {
                List<SPMetricGroup> ret = new List<SPMetricGroup>();

                // Unfiltered read of all metric groups.
                GetSPDataObjectList("p_GetSPMetricGroup", null, 
                                    delegate(SqlDataReader dataReader)
                                    {
                                        ret.Add(SPMetricGroup.ReadDataReader(dataReader));
                                    });

                return ret;

            }
        }
        #endregion


        #region GetSPMetricTemplates
        /// <summary>
        /// Retrieves SPMetricTemplate from the repository
        /// </summary>
        /// <returns>The SPMetricTemplate found</returns>
        public static List<SPMetricTemplate> GetSPMetricTemplates()
        {
            using (logX.DebugCall())
            {
                List<SPMetricTemplate> ret = new List<SPMetricTemplate>();

                // Unfiltered read of all metric templates. The two methods below look up one
                // template by name and the thresholds for a template ID.
                GetSPDataObjectList("p_GetSPMetricTemplates", null, 
                                    delegate(SqlDataReader dataReader)
                                    {
                                        ret.Add(SPMetricTemplate.ReadDataReader(dataReader));
                                    });

                return ret;

            }
        }
        #endregion

        #region GetSPMetricTemplate_byName
        /// <summary>
        /// Retrieves SPMetricTemplate from the repository
        /// </summary>
        /// <returns>The single SPMetricTemplate found or null if one is not found</returns>
        public static SPMetricTemplate GetSPMetricTemplate_byName(string Name)
        {
            using (logX.DebugCall())
            {
                // The list only collects rows from the shared reader; the method hands back at
                // most its first element.
                List<SPMetricTemplate> ret = new List<SPMetricTemplate>();

                // This is the only lookup here keyed by a string. The name is passed as given, and
                // the procedure's own matching decides which rows come back.
                GetSPDataObjectList("p_GetSPMetricTemplate_byName",
                                    delegate(SqlParameter[] parameters, BBS.TracerX.Logger log)
                                    {
                                        logX.DebugFormat("Name = {0}", Name);
                                        // The name goes into slot 1 as a parameter value, not into
                                        // the command text.
                                        parameters[1].Value = Name;
                                    },
                                    delegate(SqlDataReader dataReader)
                                    {
                                        ret.Add(SPMetricTemplate.ReadDataReader(dataReader));
                                    });

                // If several templates share the name, the first row wins; if none match, the
                // result is null.
                if (ret.Count > 0)
                    return ret[0];

                return null;

            }
        }
        #endregion

        #region GetSPMetricTemplateThresholds
        /// <summary>
        /// Retrieves SPMetricTemplateThreshold from the repository
        /// </summary>
        /// <returns>The SPMetricTemplateThreshold found</returns>
        public static List<SPMetricTemplateThreshold> GetSPMetricTemplateThresholds(int TemplateID)
        {
            using (logX.DebugCall())
            {
                List<SPMetricTemplateThreshold> ret = new List<SPMetricTemplateThreshold>();

                // Reads the thresholds attached to one template, keyed by its numeric TemplateID.
                GetSPDataObjectList("p_GetSPMetricTemplateThresholds",
                                    delegate(SqlParameter[] parameters, BBS.TracerX.Logger log)
                                    {
                                        logX.DebugFormat("TemplateID = {0}", TemplateID);
                                        // The template ID fills slot 1, like the single filter in
                                        // every other lookup in this class.
                                        parameters[1].Value = TemplateID;
                                    },
                                    delegate(SqlDataReader dataReader)
                                    {
                                        ret.Add(SPMetricTemplateThreshold.ReadDataReader(dataReader));
                                    });

                // An empty list comes back when the template has no thresholds or the ID matches
                // nothing.
                return ret;

            }
        }
        #endregion
    }
}
