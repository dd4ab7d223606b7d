/*
 * Fetches monitoring configuration, monitored servers, SQL instances and SQL instance databases by
 * running named stored procedures and turning each result row into an object. Every method follows
 * one pattern: it creates an empty result list, builds a parameter-mapping lambda over its
 * arguments (or passes null when there are no arguments), and hands the command name, the mapper
 * and a row callback to GetSPDataObjectList. That helper drives the call: it invokes the mapper to
 * fill the SqlParameter array and then calls the row callback once for each row, which appends the
 * object built by the matching ReadDataReader method. The methods share no state with each other
 * beyond the logX logger and the command-name fields, so they can be called in any order.
 */
namespace Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers
{
    public static partial class RepositoryHelper
    {

        #region Config

        /// <summary>
        /// Returns the configuration rows for one job in one farm. The list is empty when the
        /// procedure yields no rows, and it is never null.
        /// </summary>
        public static System.Collections.Generic.List<Melretro.SharePoint.DiagnosticManager.CoreServices.Objects.SPMonitorConfig> GetSPMonitorConfig_byJobName(int SPFarmID, string jobName)
        {
            // The mapper is a local delegate of type InputParamsMapper. It is created for this
            // call only, so it is not reused or cached across calls.
            Melretro.SharePoint.DiagnosticManager.CoreServices.Objects.InputParamsMapper inputParamsMapper = null;
            // The using block scopes a TracerX debug-call trace. Its end is recorded when the
            // block is left, whether by return or by exception.
            using (BBS.TracerX.Logger.CallEnder _enter = logX.DebugCall ())
            {
                // The result list is filled by the row callback below. It must exist before
                // GetSPDataObjectList runs, because the callback closes over it.
                System.Collections.Generic.List<Melretro.SharePoint.DiagnosticManager.CoreServices.Objects.SPMonitorConfig> ret = new System.Collections.Generic.List<Melretro.SharePoint.DiagnosticManager.CoreServices.Objects.SPMonitorConfig>();
                // The procedure name comes from a static field of the partial class and is not a
                // literal. Changing that field redirects this method to a different procedure.
                string strCmd = GetSPMonitorConfig_byJobName_StoredProcedure;
                if (inputParamsMapper == null) {
                    // The lambda captures SPFarmID and jobName and runs only when
                    // GetSPDataObjectList invokes it. The debug lines therefore appear at
                    // parameter-binding time, not when the lambda is created.
                    inputParamsMapper = (System.Data.SqlClient.SqlParameter[] parameters, BBS.TracerX.Logger log) =>
                        {
                            // Logging goes through the shared logX logger. The log argument handed
                            // to the lambda is not used.
                            logX.DebugFormat("SPFarmID = {0}", SPFarmID);
                            logX.DebugFormat("JobName = {0}", jobName);
                            // Values are set by position, starting at index 1. Index 0 is not
                            // assigned here, so the order of the array that GetSPDataObjectList
                            // supplies must match this layout. Swapping the indexes would bind the
                            // farm ID to the job-name parameter.
                            parameters[1].Value = SPFarmID;
                            parameters[2].Value = jobName;
                            return;
                        }
                    ;
                }
                // The callback runs once per result row, so the list keeps the rows in the order
                // the reader returns them. For example, three rows give three SPMonitorConfig
                // entries.
                GetSPDataObjectList(
                    strCmd,
                    inputParamsMapper, 
                    dataReader => { ret.Add(Melretro.SharePoint.DiagnosticManager.CoreServices.Objects.SPMonitorConfig.ReadDataReader(dataReader)); });
                // The same list instance that the callback filled is returned.
                return ret;
            }
        }
        #endregion

        #region Servers

        /// <summary>
        /// Lists every monitored server the procedure returns. It takes no filter arguments.
        /// </summary>
        public static System.Collections.Generic.List<Melretro.SharePoint.DiagnosticManager.CoreServices.Objects.SPMonitoredServer> GetSPMonitoredServers()
        {
            using (BBS.TracerX.Logger.CallEnder _enter = logX.DebugCall ())
            {
                System.Collections.Generic.List<Melretro.SharePoint.DiagnosticManager.CoreServices.Objects.SPMonitoredServer> ret = new System.Collections.Generic.List<Melretro.SharePoint.DiagnosticManager.CoreServices.Objects.SPMonitoredServer>();
                // Null is passed as the mapper, so this method sets no parameter values. The
                // procedure name again comes from a class-level field.
                GetSPDataObjectList(
                    GetSPMonitoredServers_StoredProcedure, 
                    null, 
                    dataReader => { ret.Add(Melretro.SharePoint.DiagnosticManager.CoreServices.Objects.SPMonitoredServer.ReadDataReader(dataReader)); });
                return ret;
            }
        }

        /// <summary>
        /// Same shape as GetSPMonitoredServers, but it calls a different procedure. Both methods
        /// map rows with SPMonitoredServer.ReadDataReader, so both procedures must return columns
        /// that this reader accepts.
        /// </summary>
        public static System.Collections.Generic.List<Melretro.SharePoint.DiagnosticManager.CoreServices.Objects.SPMonitoredServer> GetSPMonitoredServers2()
        {
            using (BBS.TracerX.Logger.CallEnder _enter = logX.DebugCall ())
            {
                System.Collections.Generic.List<Melretro.SharePoint.DiagnosticManager.CoreServices.Objects.SPMonitoredServer> ret = new System.Collections.Generic.List<Melretro.SharePoint.DiagnosticManager.CoreServices.Objects.SPMonitoredServer>();
                // The command name is a literal here rather than a field. Renaming the procedure
                // means editing this string.
                GetSPDataObjectList(
                    "p_GetSPMonitoredServers2", 
                    null, 
                    dataReader => { ret.Add(Melretro.SharePoint.DiagnosticManager.CoreServices.Objects.SPMonitoredServer.ReadDataReader(dataReader)); });
                return ret;
            }
        }

        /// <summary>
        /// Looks up servers by farm and server name. It returns a list, so a name that matches
        /// several rows yields several entries and a name with no match yields an empty list.
        /// </summary>
        public static System.Collections.Generic.List<Melretro.SharePoint.DiagnosticManager.CoreServices.Objects.SPMonitoredServer> GetSPMonitoredServer_byName(int SPFarmID, string ServerName)
        {
            Melretro.SharePoint.DiagnosticManager.CoreServices.Objects.InputParamsMapper inputParamsMapper = null;
            using (BBS.TracerX.Logger.CallEnder _enter = logX.DebugCall ())
            {
                System.Collections.Generic.List<Melretro.SharePoint.DiagnosticManager.CoreServices.Objects.SPMonitoredServer> ret = new System.Collections.Generic.List<Melretro.SharePoint.DiagnosticManager.CoreServices.Objects.SPMonitoredServer>();
                string strCmd = GetSPMonitoredServer_byName_StoredProcedure;
                if (inputParamsMapper == null) {
                    // Binds the farm ID to index 1 and the server name to index 2. A null
                    // ServerName is assigned as is, and in ADO.NET a null Value, unlike
                    // DBNull.Value, does not send SQL NULL.
                    inputParamsMapper = (System.Data.SqlClient.SqlParameter[] parameters, BBS.TracerX.Logger log) =>
                        {
                            logX.DebugFormat("SPFarmID = {0}", SPFarmID);
                            logX.DebugFormat("ServerName = {0}", ServerName);
                            // The index order mirrors the log order above, which makes the debug
                            // output easy to match against the bound values.
                            parameters[1].Value = SPFarmID;
                            parameters[2].Value = ServerName;
                            return;
                        }
                    ;
                }
                GetSPDataObjectList(
                    strCmd,
                    inputParamsMapper, 
                    dataReader => { ret.Add(Melretro.SharePoint.DiagnosticManager.CoreServices.Objects.SPMonitoredServer.ReadDataReader(dataReader)); });
                return ret;
            }
        }

        /// <summary>
        /// Returns a single server or null. Callers must check for null before using the result.
        /// </summary>
        public static Melretro.SharePoint.DiagnosticManager.CoreServices.Objects.SPMonitoredServer GetSPMonitoredServer_byID(int SPServerID)
        {
            Melretro.SharePoint.DiagnosticManager.CoreServices.Objects.InputParamsMapper inputParamsMapper = null;
            using (BBS.TracerX.Logger.CallEnder _enter = logX.DebugCall ())
            {
                // The rows are still collected into a list, because GetSPDataObjectList only
                // offers a per-row callback.
                System.Collections.Generic.List<Melretro.SharePoint.DiagnosticManager.CoreServices.Objects.SPMonitoredServer> ret = new System.Collections.Generic.List<Melretro.SharePoint.DiagnosticManager.CoreServices.Objects.SPMonitoredServer>();
                string strCmd = GetSPMonitoredServer_byID_StoredProcedure;
                if (inputParamsMapper == null) {
                    inputParamsMapper = (System.Data.SqlClient.SqlParameter[] parameters, BBS.TracerX.Logger log) =>
                        {
                            logX.DebugFormat("SPServerID = {0}", SPServerID);
                            parameters[1].Value = SPServerID;
                            return;
                        }
                    ;
                }
                // Every row the procedure returns is materialised, even though only the first is
                // kept.
                GetSPDataObjectList(
                    strCmd,
                    inputParamsMapper, 
                    dataReader => { ret.Add(Melretro.SharePoint.DiagnosticManager.CoreServices.Objects.SPMonitoredServer.ReadDataReader(dataReader)); });
                // Picks the first row when there is at least one. For example, if two rows come
                // back for ID 7, the first one read is returned and the second is dropped.
                if (ret.Count > 0)
                {
                    return ret[0];
                }
                else
                {
                    // No rows for the ID gives null rather than an exception.
                    return null;
                }
            }
        }

        /// <summary>
        /// Returns all servers that belong to one farm. An unknown farm ID yields an empty list.
        /// </summary>
        public static System.Collections.Generic.List<Melretro.SharePoint.DiagnosticManager.CoreServices.Objects.SPMonitoredServer> GetSPMonitoredServer_bySPFarmID(int SPFarmID)
        {
            Melretro.SharePoint.DiagnosticManager.CoreServices.Objects.InputParamsMapper inputParamsMapper = null;
            using (BBS.TracerX.Logger.CallEnder _enter = logX.DebugCall ())
            {
                System.Collections.Generic.List<Melretro.SharePoint.DiagnosticManager.CoreServices.Objects.SPMonitoredServer> ret = new System.Collections.Generic.List<Melretro.SharePoint.DiagnosticManager.CoreServices.Objects.SPMonitoredServer>();
                // The field name is plural (GetSPMonitoredServers_bySPFarmID_StoredProcedure)
                // while the method name is singular. Search for the field by its own spelling.
                string strCmd = GetSPMonitoredServers_bySPFarmID_StoredProcedure;
                if (inputParamsMapper == null) {
                    inputParamsMapper = (System.Data.SqlClient.SqlParameter[] parameters, BBS.TracerX.Logger log) =>
                        {
                            logX.DebugFormat("SPFarmID = {0}", SPFarmID);
                            parameters[1].Value = SPFarmID;
                            return;
                        }
                    ;
                }
                GetSPDataObjectList(
                    strCmd,
                    inputParamsMapper, 
                    dataReader => { ret.Add(Melretro.SharePoint.DiagnosticManager.CoreServices.Objects.SPMonitoredServer.ReadDataReader(dataReader)); });
                return ret;
            }
        }

        /// <summary>
        /// Returns the servers tied to one monitored page, as selected by the WFE-by-page
        /// procedure. Only the page ID is bound.
        /// </summary>
        public static System.Collections.Generic.List<Melretro.SharePoint.DiagnosticManager.CoreServices.Objects.SPMonitoredServer> GetSPMonitoredServers_WFEbyPageID(int SPMonitoredPageID)
        {
            Melretro.SharePoint.DiagnosticManager.CoreServices.Objects.InputParamsMapper inputParamsMapper = null;
            using (BBS.TracerX.Logger.CallEnder _enter = logX.DebugCall ())
            {
                System.Collections.Generic.List<Melretro.SharePoint.DiagnosticManager.CoreServices.Objects.SPMonitoredServer> ret = new System.Collections.Generic.List<Melretro.SharePoint.DiagnosticManager.CoreServices.Objects.SPMonitoredServer>();
                // This literal procedure name must match the procedure in the database exactly.
                string strCmd = "p_GetSPMonitoredServers_WFEbyPageID";
                if (inputParamsMapper == null) {
                    inputParamsMapper = (System.Data.SqlClient.SqlParameter[] parameters, BBS.TracerX.Logger log) =>
                        {
                            logX.DebugFormat("SPMonitoredPageID = {0}", SPMonitoredPageID);
                            parameters[1].Value = SPMonitoredPageID;
                            return;
                        }
                    ;
                }
                GetSPDataObjectList(
                    strCmd,
                    inputParamsMapper, 
                    dataReader => { ret.Add(Melretro.SharePoint.DiagnosticManager.CoreServices.Objects.SPMonitoredServer.ReadDataReader(dataReader)); });
                return ret;
            }
        }

        /// <summary>
        /// Same binding as GetSPMonitoredServers_WFEbyPageID, but it calls a different procedure.
        /// Any difference in which servers are returned lies in that procedure, not in this code.
        /// </summary>
        public static System.Collections.Generic.List<Melretro.SharePoint.DiagnosticManager.CoreServices.Objects.SPMonitoredServer> GetSPMonitoredServers_WFEorURLbyPageID(int SPMonitoredPageID)
        {
            Melretro.SharePoint.DiagnosticManager.CoreServices.Objects.InputParamsMapper inputParamsMapper = null;
            using (BBS.TracerX.Logger.CallEnder _enter = logX.DebugCall ())
            {
                System.Collections.Generic.List<Melretro.SharePoint.DiagnosticManager.CoreServices.Objects.SPMonitoredServer> ret = new System.Collections.Generic.List<Melretro.SharePoint.DiagnosticManager.CoreServices.Objects.SPMonitoredServer>();
                // The procedure receives the page ID at index 1 and nothing else.
                string strCmd = "p_GetSPMonitoredServers_WFEorURLbyPageID";
                if (inputParamsMapper == null) {
                    inputParamsMapper = (System.Data.SqlClient.SqlParameter[] parameters, BBS.TracerX.Logger log) =>
                        {
                            logX.DebugFormat("SPMonitoredPageID = {0}", SPMonitoredPageID);
                            parameters[1].Value = SPMonitoredPageID;
                            return;
                        }
                    ;
                }
                GetSPDataObjectList(
                    strCmd,
                    inputParamsMapper, 
                    dataReader => { ret.Add(Melretro.SharePoint.DiagnosticManager.CoreServices.Objects.SPMonitoredServer.ReadDataReader(dataReader)); });
                return ret;
            }
        }

        /// <summary>
        /// The third page-ID lookup. It differs from the two above only in the procedure it names.
        /// </summary>
        public static System.Collections.Generic.List<Melretro.SharePoint.DiagnosticManager.CoreServices.Objects.SPMonitoredServer> GetSPMonitoredServers_byPageID(int SPMonitoredPageID)
        {
            Melretro.SharePoint.DiagnosticManager.CoreServices.Objects.InputParamsMapper inputParamsMapper = null;
            using (BBS.TracerX.Logger.CallEnder _enter = logX.DebugCall ())
            {
                System.Collections.Generic.List<Melretro.SharePoint.DiagnosticManager.CoreServices.Objects.SPMonitoredServer> ret = new System.Collections.Generic.List<Melretro.SharePoint.DiagnosticManager.CoreServices.Objects.SPMonitoredServer>();
                // All three page-ID methods share SPMonitoredServer.ReadDataReader, so their
                // procedures must return compatible columns.
                string strCmd = "p_GetSPMonitoredServers_byPageID";
                if (inputParamsMapper == null) {
                    inputParamsMapper = (System.Data.SqlClient.SqlParameter[] parameters, BBS.TracerX.Logger log) =>
                        {
                            logX.DebugFormat("SPMonitoredPageID = {0}", SPMonitoredPageID);
                            parameters[1].Value = SPMonitoredPageID;
                            return;
                        }
                    ;
                }
                GetSPDataObjectList(
                    strCmd,
                    inputParamsMapper, 
                    dataReader => { ret.Add(Melretro.SharePoint.DiagnosticManager.CoreServices.Objects.SPMonitoredServer.ReadDataReader(dataReader)); });
                return ret;
            }
        }

        /// <summary>
        /// Returns the servers tied to one metric group, passed as an integer.
        /// </summary>
        public static System.Collections.Generic.List<Melretro.SharePoint.DiagnosticManager.CoreServices.Objects.SPMonitoredServer> GetSPMonitoredServers_byMetricGroup(int MetricGroup)
        {
            Melretro.SharePoint.DiagnosticManager.CoreServices.Objects.InputParamsMapper inputParamsMapper = null;
            using (BBS.TracerX.Logger.CallEnder _enter = logX.DebugCall ())
            {
                System.Collections.Generic.List<Melretro.SharePoint.DiagnosticManager.CoreServices.Objects.SPMonitoredServer> ret = new System.Collections.Generic.List<Melretro.SharePoint.DiagnosticManager.CoreServices.Objects.SPMonitoredServer>();
                string strCmd = "p_GetSPMonitoredServers_byMetricGroup";
                if (inputParamsMapper == null) {
                    inputParamsMapper = (System.Data.SqlClient.SqlParameter[] parameters, BBS.TracerX.Logger log) =>
                        {
                            logX.DebugFormat("MetricGroup = {0}", MetricGroup);
                            // The metric group is bound as an int at index 1. No range check
                            // happens here, so zero or negative values reach the procedure
                            // unchanged.
                            parameters[1].Value = MetricGroup;
                            return;
                        }
                    ;
                }
                GetSPDataObjectList(
                    strCmd,
                    inputParamsMapper, 
                    dataReader => { ret.Add(Melretro.SharePoint.DiagnosticManager.CoreServices.Objects.SPMonitoredServer.ReadDataReader(dataReader)); });
                return ret;
            }
        }

        #endregion

        #region SQLInstance and DB

        /// <summary>
        /// Returns SQL instances for a server as of a given moment. AsOfUTC is passed through
        /// exactly as given: no Kind check or conversion to UTC happens here, so callers must
        /// supply a UTC value.
        /// </summary>
        public static System.Collections.Generic.List<Melretro.SharePoint.DiagnosticManager.CoreServices.Objects.SPSQLInstance> GetSPSQLInstance_bySPServerID(int SPServerID, System.DateTime AsOfUTC)
        {
            Melretro.SharePoint.DiagnosticManager.CoreServices.Objects.InputParamsMapper inputParamsMapper = null;
            using (BBS.TracerX.Logger.CallEnder _enter = logX.DebugCall ())
            {
                System.Collections.Generic.List<Melretro.SharePoint.DiagnosticManager.CoreServices.Objects.SPSQLInstance> ret = new System.Collections.Generic.List<Melretro.SharePoint.DiagnosticManager.CoreServices.Objects.SPSQLInstance>();
                string strCmd = "p_GetSPSQLInstance_bySPServerID";
                if (inputParamsMapper == null) {
                    inputParamsMapper = (System.Data.SqlClient.SqlParameter[] parameters, BBS.TracerX.Logger log) =>
                        {
                            logX.DebugFormat("SPServerID = {0}", SPServerID);
                            // The timestamp is logged with default DateTime formatting, which does
                            // not show its Kind.
                            logX.DebugFormat("AsOfUTC = {0}", AsOfUTC);
                            parameters[1].Value = SPServerID;
                            // The DateTime goes to index 2 as a CLR value. Its precision on the
                            // server side depends on the SQL type of the procedure parameter.
                            parameters[2].Value = AsOfUTC;
                            return;
                        }
                    ;
                }
                GetSPDataObjectList(
                    strCmd,
                    inputParamsMapper, 
                    dataReader => { ret.Add(Melretro.SharePoint.DiagnosticManager.CoreServices.Objects.SPSQLInstance.ReadDataReader(dataReader)); });
                return ret;
            }
        }

        /// <summary>
        /// Same arguments as GetSPSQLInstance_bySPServerID, but it returns database-level rows
        /// built with SPSQLInstanceDB.ReadDataReader.
        /// </summary>
        public static System.Collections.Generic.List<Melretro.SharePoint.DiagnosticManager.CoreServices.Objects.SPSQLInstanceDB> GetSPSQLInstanceDB_bySPServerID(int SPServerID, System.DateTime AsOfUTC)
        {
            Melretro.SharePoint.DiagnosticManager.CoreServices.Objects.InputParamsMapper inputParamsMapper = null;
            using (BBS.TracerX.Logger.CallEnder _enter = logX.DebugCall ())
            {
                System.Collections.Generic.List<Melretro.SharePoint.DiagnosticManager.CoreServices.Objects.SPSQLInstanceDB> ret = new System.Collections.Generic.List<Melretro.SharePoint.DiagnosticManager.CoreServices.Objects.SPSQLInstanceDB>();
                string strCmd = "p_GetSPSQLInstanceDB_bySPServerID";
                if (inputParamsMapper == null) {
                    inputParamsMapper = (System.Data.SqlClient.SqlParameter[] parameters, BBS.TracerX.Logger log) =>
                        {
                            logX.DebugFormat("SPServerID = {0}", SPServerID);
                            logX.DebugFormat("AsOfUTC = {0}", AsOfUTC);
                            parameters[1].Value = SPServerID;
                            parameters[2].Value = AsOfUTC;
                            return;
                        }
                    ;
                }
                GetSPDataObjectList(
                    strCmd,
                    inputParamsMapper, 
                    dataReader => { ret.Add(Melretro.SharePoint.DiagnosticManager.CoreServices.Objects.SPSQLInstanceDB.ReadDataReader(dataReader)); });
                return ret;
            }
        }

        /// <summary>
        /// Same arguments and result type as GetSPSQLInstanceDB_bySPServerID, but it calls a
        /// procedure that also returns cluster information.
        /// </summary>
        public static System.Collections.Generic.List<Melretro.SharePoint.DiagnosticManager.CoreServices.Objects.SPSQLInstanceDB> GetSPSQLInstanceDB_bySPServerID_withClusterInfo(int SPServerID, System.DateTime AsOfUTC)
        {
            Melretro.SharePoint.DiagnosticManager.CoreServices.Objects.InputParamsMapper inputParamsMapper = null;
            using (BBS.TracerX.Logger.CallEnder _enter = logX.DebugCall ())
            {
                System.Collections.Generic.List<Melretro.SharePoint.DiagnosticManager.CoreServices.Objects.SPSQLInstanceDB> ret = new System.Collections.Generic.List<Melretro.SharePoint.DiagnosticManager.CoreServices.Objects.SPSQLInstanceDB>();
                string strCmd = "p_GetSPSQLInstanceDB_bySPServerID_withClusterInfo";
                if (inputParamsMapper == null) {
                    inputParamsMapper = (System.Data.SqlClient.SqlParameter[] parameters, BBS.TracerX.Logger log) =>
                        {
                            logX.DebugFormat("SPServerID = {0}", SPServerID);
                            logX.DebugFormat("AsOfUTC = {0}", AsOfUTC);
                            parameters[1].Value = SPServerID;
                            parameters[2].Value = AsOfUTC;
                            return;
                        }
                    ;
                }
                // Rows are read with SPSQLInstanceDB.ReadDataReader2 instead of ReadDataReader.
                // Switching the reader would require the procedure's columns to match the other
                // reader.
                GetSPDataObjectList(
                    strCmd,
                    inputParamsMapper, 
                    dataReader => { ret.Add(Melretro.SharePoint.DiagnosticManager.CoreServices.Objects.SPSQLInstanceDB.ReadDataReader2(dataReader)); });
                return ret;
            }
        }

        /// <summary>
        /// Narrows the database lookup to one SQL instance name on the server, as of AsOfUTC.
        /// </summary>
        public static System.Collections.Generic.List<Melretro.SharePoint.DiagnosticManager.CoreServices.Objects.SPSQLInstanceDB> GetSPSQLInstanceDB_bySPServerID_Instance(int SPServerID, string SqlInstance, System.DateTime AsOfUTC)
        {
            Melretro.SharePoint.DiagnosticManager.CoreServices.Objects.InputParamsMapper inputParamsMapper = null;
            using (BBS.TracerX.Logger.CallEnder _enter = logX.DebugCall ())
            {
                System.Collections.Generic.List<Melretro.SharePoint.DiagnosticManager.CoreServices.Objects.SPSQLInstanceDB> ret = new System.Collections.Generic.List<Melretro.SharePoint.DiagnosticManager.CoreServices.Objects.SPSQLInstanceDB>();
                string strCmd = "p_GetSPSQLInstanceDB_bySPServerID_Instance";
                if (inputParamsMapper == null) {
                    inputParamsMapper = (System.Data.SqlClient.SqlParameter[] parameters, BBS.TracerX.Logger log) =>
                        {
                            logX.DebugFormat("SPServerID = {0}", SPServerID);
                            logX.DebugFormat("SqlInstance = {0}", SqlInstance);
                            logX.DebugFormat("AsOfUTC = {0}", AsOfUTC);
                            parameters[1].Value = SPServerID;
                            parameters[2].Value = SqlInstance;
                            // With three values, the timestamp moves to index 3. Adding a
                            // parameter in the middle would shift every later index.
                            parameters[3].Value = AsOfUTC;
                            return;
                        }
                    ;
                }
                GetSPDataObjectList(
                    strCmd,
                    inputParamsMapper, 
                    dataReader => { ret.Add(Melretro.SharePoint.DiagnosticManager.CoreServices.Objects.SPSQLInstanceDB.ReadDataReader(dataReader)); });
                return ret;
            }
        }

        /// <summary>
        /// Narrows the lookup further to one database on one instance of the server, as of AsOfUTC.
        /// Four values are bound at indexes 1 to 4.
        /// </summary>
        public static System.Collections.Generic.List<Melretro.SharePoint.DiagnosticManager.CoreServices.Objects.SPSQLInstanceDB> GetSPSQLInstanceDB_bySPServerID_Instance_DB(int SPServerID, string SqlInstance, string DBName, System.DateTime AsOfUTC)
        {
            Melretro.SharePoint.DiagnosticManager.CoreServices.Objects.InputParamsMapper inputParamsMapper = null;
            using (BBS.TracerX.Logger.CallEnder _enter = logX.DebugCall ())
            {
                System.Collections.Generic.List<Melretro.SharePoint.DiagnosticManager.CoreServices.Objects.SPSQLInstanceDB> ret = new System.Collections.Generic.List<Melretro.SharePoint.DiagnosticManager.CoreServices.Objects.SPSQLInstanceDB>();
                string strCmd = "p_GetSPSQLInstanceDB_bySPServerID_Instance_DB";
                if (inputParamsMapper == null) {
                    inputParamsMapper = (System.Data.SqlClient.SqlParameter[] parameters, BBS.TracerX.Logger log) =>
                        {
                            logX.DebugFormat("SPServerID = {0}", SPServerID);
                            logX.DebugFormat("SqlInstance = {0}", SqlInstance);
                            logX.DebugFormat("DBName = {0}", DBName);
                            logX.DebugFormat("AsOfUTC = {0}", AsOfUTC);
                            // The order is server ID, instance name, database name, then
                            // timestamp, matching the log lines above.
                            parameters[1].Value = SPServerID;
                            parameters[2].Value = SqlInstance;
                            parameters[3].Value = DBName;
                            parameters[4].Value = AsOfUTC;
                            return;
                        }
                    ;
                }
                GetSPDataObjectList(
                    strCmd,
                    inputParamsMapper, 
                    dataReader => { ret.Add(Melretro.SharePoint.DiagnosticManager.CoreServices.Objects.SPSQLInstanceDB.ReadDataReader(dataReader)); });
                return ret;
            }
        }

        /// <summary>
        /// Unlike its siblings, this method takes no AsOfUTC. It binds only server, instance and
        /// database, so the procedure alone decides which points in time are returned.
        /// </summary>
        public static System.Collections.Generic.List<Melretro.SharePoint.DiagnosticManager.CoreServices.Objects.SPSQLInstanceDB> GetSPSQLInstanceDB_bySPServerID_Instance_DB_OverTime(int SPServerID, string SqlInstance, string DBName)
        {
            Melretro.SharePoint.DiagnosticManager.CoreServices.Objects.InputParamsMapper inputParamsMapper = null;
            using (BBS.TracerX.Logger.CallEnder _enter = logX.DebugCall ())
            {
                System.Collections.Generic.List<Melretro.SharePoint.DiagnosticManager.CoreServices.Objects.SPSQLInstanceDB> ret = new System.Collections.Generic.List<Melretro.SharePoint.DiagnosticManager.CoreServices.Objects.SPSQLInstanceDB>();
                // Only indexes 1 to 3 are set here. The array passed in must not require a fourth
                // value.
                string strCmd = "p_GetSPSQLInstanceDB_bySPServerID_Instance_DB_OverTime";
                if (inputParamsMapper == null) {
                    inputParamsMapper = (System.Data.SqlClient.SqlParameter[] parameters, BBS.TracerX.Logger log) =>
                        {
                            logX.DebugFormat("SPServerID = {0}", SPServerID);
                            logX.DebugFormat("SqlInstance = {0}", SqlInstance);
                            logX.DebugFormat("DBName = {0}", DBName);
                            parameters[1].Value = SPServerID;
                            parameters[2].Value = SqlInstance;
                            parameters[3].Value = DBName;
                            return;
                        }
                    ;
                }
                GetSPDataObjectList(
                    strCmd,
                    inputParamsMapper, 
                    dataReader => { ret.Add(Melretro.SharePoint.DiagnosticManager.CoreServices.Objects.SPSQLInstanceDB.ReadDataReader(dataReader)); });
                return ret;
            }
        }

        /// <summary>
        /// Looks up databases by farm and an SPGuid string, as of AsOfUTC. The GUID is passed as a
        /// string with no parsing or format check, so its format is left to the procedure.
        /// </summary>
        public static System.Collections.Generic.List<Melretro.SharePoint.DiagnosticManager.CoreServices.Objects.SPSQLInstanceDB> GetSPSQLInstanceDB_bySPFarmID_SPGuid(int SPFarmID, string SPGuid, System.DateTime AsOfUTC)
        {
            Melretro.SharePoint.DiagnosticManager.CoreServices.Objects.InputParamsMapper inputParamsMapper = null;
            using (BBS.TracerX.Logger.CallEnder _enter = logX.DebugCall ())
            {
                System.Collections.Generic.List<Melretro.SharePoint.DiagnosticManager.CoreServices.Objects.SPSQLInstanceDB> ret = new System.Collections.Generic.List<Melretro.SharePoint.DiagnosticManager.CoreServices.Objects.SPSQLInstanceDB>();
                string strCmd = "p_GetSPSQLInstanceDB_bySPFarmID_SPGuid";
                if (inputParamsMapper == null) {
                    inputParamsMapper = (System.Data.SqlClient.SqlParameter[] parameters, BBS.TracerX.Logger log) =>
                        {
                            logX.DebugFormat("SPFarmID = {0}", SPFarmID);
                            logX.DebugFormat("SPGuid = {0}", SPGuid);
                            logX.DebugFormat("AsOfUTC = {0}", AsOfUTC);
                            parameters[1].Value = SPFarmID;
                            // The GUID text is bound unchanged at index 2 and the timestamp at
                            // index 3. A null SPGuid is assigned as null, not as DBNull.Value.
                            parameters[2].Value = SPGuid;
                            parameters[3].Value = AsOfUTC;
                            return;
                        }
                    ;
                }
                GetSPDataObjectList(
                    strCmd,
                    inputParamsMapper, 
                    dataReader => { ret.Add(Melretro.SharePoint.DiagnosticManager.CoreServices.Objects.SPSQLInstanceDB.ReadDataReader(dataReader)); });
                return ret;
            }
        }

        #endregion
    }
}
