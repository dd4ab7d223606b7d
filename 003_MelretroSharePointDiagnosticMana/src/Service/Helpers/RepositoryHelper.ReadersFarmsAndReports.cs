/*
 * Wraps the repository's stored procedures for one group of records: inserts for alerts, message
 * text, page activations, repository info and grooming logs, and reads for farms, custom and
 * built-in reports, report metrics, connection info and monitor configuration. Inserts pass the
 * object to RunStandardInsert or AddSPDataObject. Reads go through GetSPDataObjectList, which
 * fetches the procedure's cached parameter set, lets an input-mapper delegate fill the values,
 * runs a reader, and calls a row delegate once per row. Each getter's row delegate appends to a
 * local list; single-object getters then return the first element or null. Failures are logged and
 * rethrown unchanged.
 */
using System;
using System.Collections.Generic;

using System.Data;
using System.Data.SqlClient;

using BBS.TracerX;

using Microsoft.ApplicationBlocks.Data;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Objects;

namespace Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers
{
    /// <summary>
    /// The callers of this class must catch exceptions.
    /// </summary>
    public static partial class RepositoryHelper
    {
        #region SPAlert - AddSPAlert_returnToOK2

        /// <summary>
        /// Runs p_AddSPAlert_returnToOK through AddSPDataObject with a result mapper, so the values
        /// the procedure returns are copied onto the same SPAlert that was passed in, and that
        /// instance is returned.
        /// </summary>
        public static SPAlert AddSPAlert_returnToOK2(SPAlert configuration)
        {
            using (logX.DebugCall())
            {
                ResultSetMapper rsOutputMapper = null;

                string procName = "p_AddSPAlert_returnToOK";

                if (rsOutputMapper == null)
                {
                    // The mapper ignores its obj argument and writes to the captured configuration
                    // instead, so the caller's object is what gets updated.
                    rsOutputMapper = delegate(SqlDataReader dataReader, SPDataObject obj)
                    {
                        // These are direct unboxing casts, so each column must come back as
                        // exactly int, int and bit; a DBNull or a different numeric type throws
                        // InvalidCastException here.
                        configuration.AlertID = (int)dataReader["AlertID"];
                        configuration.StateEvent = (CoreGlobals.StateEvent)(int)dataReader["StateEvent"];
                        configuration.Active = (bool)dataReader["Active"];
                        logX.DebugFormat("After Insert: AlertID = {0}", configuration.AlertID);
                        logX.DebugFormat("After Insert: StateEvent = {0}", configuration.StateEvent);
                        logX.DebugFormat("After Insert: Active = {0}", configuration.Active);
                    };
                }

                AddSPDataObject(configuration, procName, null, rsOutputMapper);

                return configuration;
            }
        }
        #endregion

        #region SPAlert - AddSPAlert_returnToOK
        /// <summary>
        /// Calls the same procedure as AddSPAlert_returnToOK2, but through RunStandardInsert with
        /// no result mapper, and returns nothing to the caller.
        /// </summary>
        public static void AddSPAlert_returnToOK(SPAlert configuration)
        {
            using (logX.DebugCall())
            {
                RunStandardInsert("p_AddSPAlert_returnToOK", configuration);
            }
        }
        #endregion
        #region SPAlert - AddSPAlert_setDisabled
        /// <summary>
        /// Inserts through p_AddSPAlert_setDisabled, following the same RunStandardInsert pattern
        /// as the returnToOK variant.
        /// </summary>
        public static void AddSPAlert_setDisabled(SPAlert configuration)
        {
            using (logX.DebugCall())
            {
                RunStandardInsert("p_AddSPAlert_setDisabled", configuration);
            }
        }
        #endregion

        #region SPMessageText
        public static void AddSPMessageText(SPMessageText configuration)
        {
            using (logX.DebugCall())
            {
                RunStandardInsert("p_AddSPMessageText", configuration);
            }
        }
        #endregion

        #region SPServerPageActivation
        public static void AddSPServerPageActivation(SPServerPageActivation configuration)
        {
            using (logX.DebugCall())
            {
                // Uses AddSPDataObject with null for both the third argument and the result
                // mapper, so nothing is read back onto the object.
                AddSPDataObject(configuration, "p_AddSPServerPageActivation", null, null);
            }
        }
        #endregion

        #region SPRepositoryInfo
        public static void AddSPRepositoryInfo(SPRepositoryInfo configuration)
        {
            using (logX.DebugCall())
            {
                // Same AddSPDataObject call shape as the page-activation insert, with no result
                // mapper.
                AddSPDataObject(configuration, "p_AddSPRepositoryInfo", null, null);
            }
        }

        #endregion

        #region SPGroomingLog
        public static void AddSPGroomingLog(SPGroomingLog configuration)
        {
            using (logX.DebugCall())
            {
                RunStandardInsert("p_AddSPGroomingLog", configuration);
            }
        }
        #endregion

        #region GetSPDataObjectList() - Base
        /// <summary>
        /// Call this method to set/get list values.
        /// </summary>
        /// <param name="storedProcedureName"></param>
        /// <param name="inputMapper"></param>
        /// <param name="rsMapper"></param>
        public static void GetSPDataObjectList(string storedProcedureName, InputParamsMapper inputMapper, ReadDataReader rsMapper)
        {
            using (logX.DebugCall())
            {
                // Uses CoreGlobals.CollectionService_SqlCommandTimeout as the command timeout;
                // call the four-argument overload to choose a different one.
                GetSPDataObjectList(storedProcedureName, inputMapper, rsMapper, CoreGlobals.CollectionService_SqlCommandTimeout);
            }
        }
        /// <summary>
        /// Call this method to set/get list values.
        /// </summary>
        /// <param name="storedProcedureName"></param>
        /// <param name="inputMapper"></param>
        /// <param name="rsMapper"></param>
        /// <param name="commandTimeout"></param>
        public static void GetSPDataObjectList(string storedProcedureName, InputParamsMapper inputMapper, ReadDataReader rsMapper, int commandTimeout)
        {
            using (logX.DebugCall())
            {
                // Empty names are rejected as well as null ones, and both raise
                // ArgumentNullException.
                if (storedProcedureName == null || storedProcedureName.Length == 0) throw new System.ArgumentNullException("storedProcedureName");

                // The final true asks for the return-value parameter to be included, which puts it
                // at index 0; that is why every input mapper in this file writes its first real
                // argument to parameters[1].
                SqlParameter[] paramsIn = Microsoft.ApplicationBlocks.Data.SqlHelperParameterCache.GetSpParameterSet(CoreGlobals.RepositoryConnectionString, storedProcedureName, true);
                // The mapper receives the whole parameter array plus the logger; with no mapper
                // the procedure runs with whatever the parameters hold when they leave the cache.
                if (inputMapper != null) inputMapper(paramsIn, logX);

                SqlTransaction trans = null;
                try
                {
                    DateTime timeBeforePull = DateTime.Now;
                    using (SqlConnection myConnection = new SqlConnection(CoreGlobals.RepositoryConnectionString))
                    {
                        myConnection.Open();
                        // The timeout is set on SqlHelper itself, not on a command object, so it
                        // is process-wide state that stays in effect for later SqlHelper calls
                        // until the next assignment.
                        Microsoft.ApplicationBlocks.Data.SqlHelper.CommandTimeout = commandTimeout;
                        // The reader sits inside the connection's using block, so it is disposed
                        // before the connection closes.
                        using (SqlDataReader dr = Microsoft.ApplicationBlocks.Data.SqlHelper.ExecuteReader(myConnection, CommandType.StoredProcedure, storedProcedureName, paramsIn))
                        {
                            DateTime timeAfterPull = DateTime.Now;
                            // Measures only the time until ExecuteReader returns. For example, a
                            // call that takes 12 seconds logs this warning, while one that takes 9
                            // seconds does not.
                            if (timeAfterPull - timeBeforePull > TimeSpan.FromSeconds(10.0))
                            {
                                logX.WarnFormat("Executing query took too long!" +
                                    "\nRunning query {0} took {1}." +
                                    "  Check indexes and query layout.", storedProcedureName, (timeAfterPull - timeBeforePull));
                            }
                            // With no row delegate the procedure still executes, but the rows are
                            // never read and no read timing is logged.
                            if (rsMapper != null)
                            {
                                logX.DebugFormat("Begin reading records from the resultset.");
                                int recordCount = 0;
                                while (dr.Read())
                                {
                                    // The delegate gets the reader already positioned on the
                                    // current row and should only read columns; the loop advances
                                    // it.
                                    rsMapper(dr);
                                    recordCount++;
                                }
                                logX.DebugFormat("Pulled {0} records from the database.", recordCount);
                                DateTime timeAfterReading = DateTime.Now;
                                // The reading loop has its own 20-second threshold, separate from
                                // the 10-second execution check, and that time includes whatever
                                // work the delegates do for each row.
                                if (timeAfterReading - timeAfterPull > TimeSpan.FromSeconds(20.0))
                                {
                                    logX.WarnFormat("Reading data took too long!" +
                                        "\nReading data from query {0} took {1}." +
                                        "  Check memory, cpu on this machine.", storedProcedureName, (timeAfterReading - timeAfterPull));
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // The exception is rethrown with a bare throw, so callers still see the
                    // original stack trace.
                    logX.WarnFormat("Caught Exception.  Rolling back transaction and re-throwing.  Message = {0}\nStack Trace = {1}", ex.Message, ex.StackTrace);
                    if (trans != null)
                    {
                        try { trans.Rollback(); }
                        catch (Exception) { }
                    }
                    throw;
                }
                finally
                {
                    if (trans != null)
                    {
                        try { trans.Dispose(); }
                        catch (Exception) { }
                    }
                }
            }
        }
        #endregion

        #region GetSPDataObjectDataSet() - Base
        /// <summary>
        /// Call this method to get results from multiple different queries.
        /// </summary>
        /// <param name="storedProcedureName"></param>
        /// <param name="inputMapper"></param>
        /// <param name="outputDataSet"></param>
        public static void GetSPDataObjectDataSet(string storedProcedureName, InputParamsMapper inputMapper, out DataSet outputDataSet)
        {
            using (logX.DebugCall())
            {
                // Assigned first so the out parameter has a value on every path, including the
                // ones that throw.
                outputDataSet = null;

                // Same argument rule as GetSPDataObjectList: null and empty names both raise
                // ArgumentNullException.
                if (storedProcedureName == null || storedProcedureName.Length == 0) throw new System.ArgumentNullException("storedProcedureName");

                // The parameter set again includes the return value at index 0, so mappers written
                // for GetSPDataObjectList work here unchanged.
                SqlParameter[] paramsIn = Microsoft.ApplicationBlocks.Data.SqlHelperParameterCache.GetSpParameterSet(CoreGlobals.RepositoryConnectionString, storedProcedureName, true);
                if (inputMapper != null) inputMapper(paramsIn, logX);

                try
                {
                    DateTime timeBeforePull = DateTime.Now;
                    using (SqlConnection myConnection = new SqlConnection(CoreGlobals.RepositoryConnectionString))
                    {
                        myConnection.Open();
                        using (SqlCommand command = new SqlCommand(storedProcedureName, myConnection))
                        {
                            command.CommandType = CommandType.StoredProcedure;
                            // The timeout here is always the collection-service default; there is
                            // no overload that takes one, and SqlHelper's static timeout is not
                            // used.
                            command.CommandTimeout = CoreGlobals.CollectionService_SqlCommandTimeout;
                            command.Parameters.AddRange(paramsIn);

                            SqlDataAdapter adapter = new SqlDataAdapter(command);

                            outputDataSet = new DataSet();
                            // Fill adds one DataTable per result set the procedure returns, named
                            // Table, Table1 and so on, which is how results from several queries
                            // reach the caller.
                            adapter.Fill(outputDataSet);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Only logs and rethrows; outputDataSet may already hold a DataSet assigned
                    // before the failure, but the caller gets the exception instead.
                    logX.WarnFormat("Caught Exception.  Message = {0}\nStack Trace = {1}", ex.Message, ex.StackTrace);
                    throw;
                }
            }
        }
        #endregion

        #region SPCollectionServiceConfiguration - GetSPMonitoredFarms
        /// <summary>
        /// The procedure name comes from GetSPMonitoredFarms_StoredProcedure rather than a literal.
        /// No rows gives an empty list, never null.
        /// </summary>
        public static List<SPMonitoredFarm> GetSPMonitoredFarms()
        {
            using (logX.DebugCall())
            {
                List<SPMonitoredFarm> ret = new List<SPMonitoredFarm>();

                GetSPDataObjectList(GetSPMonitoredFarms_StoredProcedure, null,
                    delegate(SqlDataReader dataReader)
                    {
                        ret.Add(SPMonitoredFarm.ReadDataReader(dataReader));
                    });

                return ret;
            }
        }
        #endregion
        #region SPCollectionServiceConfiguration - GetSPMonitoredFarm_byID
        /// <summary>
        /// Collects every row, but returns only the first; when there are no rows it returns null.
        /// </summary>
        public static SPMonitoredFarm GetSPMonitoredFarm_byID(int SPFarmID)
        {
            using (logX.DebugCall())
            {
                InputParamsMapper inputMapper = null;

                List<SPMonitoredFarm> ret = new List<SPMonitoredFarm>();
                string procName = "p_GetSPMonitoredFarm_byID";
                if (inputMapper == null)
                {
                    inputMapper = delegate(SqlParameter[] parameters, Logger log)
                    {
                        logX.DebugFormat("SPFarmID = {0}", SPFarmID);
                        // Index 1 is the procedure's first declared parameter, because index 0
                        // holds the return value.
                        parameters[1].Value = SPFarmID;
                    };
                }

                GetSPDataObjectList(procName, inputMapper,
                    delegate(SqlDataReader dataReader)
                    {
                        ret.Add(SPMonitoredFarm.ReadDataReader(dataReader));
                    });
                if (ret.Count > 0) return ret[0];
                else return null;
            }
        }
        #endregion
        #region SPCollectionServiceConfiguration - GetSPMonitoredFarm_byPageID
        /// <summary>
        /// Same first-row-or-null pattern as the lookup by farm ID, filtered by monitored page ID
        /// instead.
        /// </summary>
        public static SPMonitoredFarm GetSPMonitoredFarm_byPageID(int SPMonitoredPageID)
        {
            using (logX.DebugCall())
            {
                InputParamsMapper inputMapper = null;

                List<SPMonitoredFarm> ret = new List<SPMonitoredFarm>();
                string procName = "p_GetSPMonitoredFarm_byPageID";
                if (inputMapper == null)
                {
                    inputMapper = delegate(SqlParameter[] parameters, Logger log)
                    {
                        logX.DebugFormat("SPMonitoredPageID = {0}", SPMonitoredPageID);
                        parameters[1].Value = SPMonitoredPageID;
                    };
                }

                GetSPDataObjectList(procName, inputMapper,
                    delegate(SqlDataReader dataReader)
                    {
                        ret.Add(SPMonitoredFarm.ReadDataReader(dataReader));
                    });
                if (ret.Count > 0) return ret[0];
                else return null;
            }
        }
        #endregion

        #region SPCustomReport - GetSPCustomReports
        /// <summary>
        /// Takes no input parameters and returns an empty list when the table has no rows.
        /// </summary>
        public static List<SPCustomReport> GetSPCustomReports()
        {
            using (logX.DebugCall())
            {
                List<SPCustomReport> ret = new List<SPCustomReport>();

                GetSPDataObjectList("p_GetSPCustomReports", null,
                    delegate(SqlDataReader dataReader)
                    {
                        ret.Add(SPCustomReport.ReadDataReader(dataReader));
                    });

                return ret;
            }
        }
        #endregion
        #region SPCustomReport - GetSPCustomReport_byReportID
        /// <summary>
        /// Returns the first matching report, or null when no row comes back.
        /// </summary>
        public static SPCustomReport GetSPCustomReport_byReportID(int ReportID)
        {
            using (logX.DebugCall())
            {
                InputParamsMapper inputMapper = null;

                List<SPCustomReport> ret = new List<SPCustomReport>();
                string procName = "p_GetSPCustomReport_byReportID";
                if (inputMapper == null)
                {
                    inputMapper = delegate(SqlParameter[] parameters, Logger log)
                    {
                        logX.DebugFormat("ReportID = {0}", ReportID);
                        parameters[1].Value = ReportID;
                    };
                }

                GetSPDataObjectList(procName, inputMapper,
                    delegate(SqlDataReader dataReader)
                    {
                        ret.Add(SPCustomReport.ReadDataReader(dataReader));
                    });
                if (ret.Count > 0) return ret[0];
                else return null;
            }
        }
        #endregion
        #region SPCustomReport - GetSPCustomReport_byReportName
        /// <summary>
        /// The name is passed unchanged, so any trimming or case handling is left to the procedure.
        /// </summary>
        public static SPCustomReport GetSPCustomReport_byReportName(string ReportName)
        {
            using (logX.DebugCall())
            {
                InputParamsMapper inputMapper = null;

                List<SPCustomReport> ret = new List<SPCustomReport>();
                string procName = "p_GetSPCustomReport_byReportName";
                if (inputMapper == null)
                {
                    inputMapper = delegate(SqlParameter[] parameters, Logger log)
                    {
                        logX.DebugFormat("ReportName = {0}", ReportName);
                        parameters[1].Value = ReportName;
                    };
                }

                GetSPDataObjectList(procName, inputMapper,
                    delegate(SqlDataReader dataReader)
                    {
                        ret.Add(SPCustomReport.ReadDataReader(dataReader));
                    });
                if (ret.Count > 0) return ret[0];
                else return null;
            }
        }
        #endregion
        #region SPCustomReportMetric - GetSPCustomReportMetrics_byReportID
        /// <summary>
        /// Returns all metric rows for the report, in the order the reader yields them; an empty
        /// list means none matched.
        /// </summary>
        public static List<SPCustomReportMetric> GetSPCustomReportMetrics_byReportID(int ReportID)
        {
            using (logX.DebugCall())
            {
                InputParamsMapper inputMapper = null;

                List<SPCustomReportMetric> ret = new List<SPCustomReportMetric>();
                string procName = "p_GetSPCustomReportMetrics_byReportID";
                if (inputMapper == null)
                {
                    inputMapper = delegate(SqlParameter[] parameters, Logger log)
                    {
                        logX.DebugFormat("ReportID = {0}", ReportID);
                        parameters[1].Value = ReportID;
                    };
                }

                GetSPDataObjectList(procName, inputMapper,
                    delegate(SqlDataReader dataReader)
                    {
                        ret.Add(SPCustomReportMetric.ReadDataReader(dataReader));
                    });

                return ret;
            }
        }
        #endregion

        #region SPBuiltinReport - GetSPBuiltinReport_byReportName
        /// <summary>
        /// Built-in reports are read into SPCustomReport with the same ReadDataReader, so this
        /// procedure must return the same columns as the custom-report procedures.
        /// </summary>
        public static SPCustomReport GetSPBuiltinReport_byReportName(string ReportName)
        {
            using (logX.DebugCall())
            {
                InputParamsMapper inputMapper = null;

                List<SPCustomReport> ret = new List<SPCustomReport>();
                string procName = "p_GetSPBuiltinReport_byReportName";
                if (inputMapper == null)
                {
                    inputMapper = delegate(SqlParameter[] parameters, Logger log)
                    {
                        logX.DebugFormat("ReportName = {0}", ReportName);
                        parameters[1].Value = ReportName;
                    };
                }

                GetSPDataObjectList(procName, inputMapper,
                    delegate(SqlDataReader dataReader)
                    {
                        ret.Add(SPCustomReport.ReadDataReader(dataReader));
                    });
                if (ret.Count > 0) return ret[0];
                else return null;
            }
        }
        #endregion
        #region SPBuiltinReport - GetSPBuiltinReportMetrics_byReportID
        /// <summary>
        /// Uses SPCustomReportMetric.ReadDataReader as well, so the built-in metric rows must have
        /// the same shape as the custom metric rows.
        /// </summary>
        public static List<SPCustomReportMetric> GetSPBuiltinReportMetrics_byReportID(int ReportID)
        {
            using (logX.DebugCall())
            {
                InputParamsMapper inputMapper = null;

                List<SPCustomReportMetric> ret = new List<SPCustomReportMetric>();
                string procName = "p_GetSPBuiltinReportMetrics_byReportID";
                if (inputMapper == null)
                {
                    inputMapper = delegate(SqlParameter[] parameters, Logger log)
                    {
                        logX.DebugFormat("ReportID = {0}", ReportID);
                        parameters[1].Value = ReportID;
                    };
                }

                GetSPDataObjectList(procName, inputMapper,
                    delegate(SqlDataReader dataReader)
                    {
                        ret.Add(SPCustomReportMetric.ReadDataReader(dataReader));
                    });

                return ret;
            }
        }
        #endregion

        #region SPConnectionInfo - GetSPConnectionInfo
        /// <summary>
        /// Looks up one connection-info row by ciid, returning the first row or null when none
        /// comes back.
        /// </summary>
        public static SPConnectionInfo GetSPConnectionInfo(int ciid)
        {
            using (logX.DebugCall())
            {
                InputParamsMapper inputMapper = null;

                List<SPConnectionInfo> ret = new List<SPConnectionInfo>();
                string procName = "p_GetSPConnectionInfo";

                if (inputMapper == null)
                {
                    inputMapper = delegate(SqlParameter[] parameters, Logger log)
                    {
                        logX.DebugFormat("ciid = {0}", ciid);
                        parameters[1].Value = ciid;
                    };
                }

                GetSPDataObjectList(procName, inputMapper,
                    delegate(SqlDataReader dataReader)
                    {
                        ret.Add(SPConnectionInfo.ReadDataReader(dataReader));
                    });

                if (ret.Count > 0) return ret[0];
                else return null;
            }
        }
        /// <summary>
        /// Takes no inputs; callers get an empty list when no connection info rows exist.
        /// </summary>
        public static List<SPConnectionInfo> GetSPConnectionInfo_all()
        {
            using (logX.DebugCall())
            {
                List<SPConnectionInfo> ret = new List<SPConnectionInfo>();
                GetSPDataObjectList("p_GetSPConnectionInfo_all", null,
                    delegate(SqlDataReader dataReader)
                    {
                        ret.Add(SPConnectionInfo.ReadDataReader(dataReader));
                    });

                return ret;
            }
        }

        #endregion

        #region SPMonitoredFarm - GetSPMonitoredFarm_byName
        /// <summary>
        /// Matches on the farm name; if several rows come back, all except the first are discarded.
        /// </summary>
        public static SPMonitoredFarm GetSPMonitoredFarm_byName(string FarmName)
        {
            using (logX.DebugCall())
            {
                InputParamsMapper inputMapper = null;

                List<SPMonitoredFarm> ret = new List<SPMonitoredFarm>();
                string procName = "p_GetSPMonitoredFarm_byName";
                if (inputMapper == null)
                {
                    inputMapper = delegate(SqlParameter[] parameters, Logger log)
                    {
                        logX.DebugFormat("FarmName = {0}", FarmName);
                        parameters[1].Value = FarmName;
                    };
                }

                GetSPDataObjectList(procName, inputMapper,
                    delegate(SqlDataReader dataReader)
                    {
                        ret.Add(SPMonitoredFarm.ReadDataReader(dataReader));
                    });
                if (ret.Count > 0) return ret[0];
                else return null;
            }
        }
        #endregion

        #region SPMonitorConfig - GetSPMonitorConfig
        /// <summary>
        /// The procedure name comes from GetSPMonitorConfig_StoredProcedure. Every row for the farm
        /// is returned, and an empty list means the farm has no configuration rows.
        /// </summary>
        public static List<SPMonitorConfig> GetSPMonitorConfig(int SPFarmID)
        {
            using (logX.DebugCall())
            {
                InputParamsMapper inputMapper = null;

                List<SPMonitorConfig> ret = new List<SPMonitorConfig>();
                string procName = GetSPMonitorConfig_StoredProcedure;
                if (inputMapper == null)
                {
                    inputMapper = delegate(SqlParameter[] parameters, Logger log)
                    {
                        logX.DebugFormat("SPFarmID = {0}", SPFarmID);
                        parameters[1].Value = SPFarmID;
                    };
                }

                GetSPDataObjectList(procName, inputMapper,
                    delegate(SqlDataReader dataReader)
                    {
                        ret.Add(SPMonitorConfig.ReadDataReader(dataReader));
                    });

                return ret;
            }
        }
        #endregion
    }
}
