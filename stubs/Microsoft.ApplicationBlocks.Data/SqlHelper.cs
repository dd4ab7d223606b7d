// Stand-in for the Data Access Application Block, which no package registry serves. It holds only
// the members the collection service calls, over System.Data.SqlClient: commands run on a
// connection or in a transaction with one process-wide CommandTimeout, and stored-procedure
// parameter sets discovered from the server and cached.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace Microsoft.ApplicationBlocks.Data
{
    public sealed class SqlHelper
    {
        private SqlHelper() { }

        /// <summary>The timeout in seconds of every command this class runs.</summary>
        public static int CommandTimeout { get; set; } = 30;

        private static SqlCommand PrepareCommand(SqlConnection connection, SqlTransaction transaction, CommandType commandType, string commandText, SqlParameter[] commandParameters)
        {
            if (connection == null) throw new ArgumentNullException("connection");
            if (connection.State != ConnectionState.Open) connection.Open();
            SqlCommand cmd = new SqlCommand(commandText, connection, transaction);
            cmd.CommandType = commandType;
            cmd.CommandTimeout = CommandTimeout;
            if (commandParameters != null)
            {
                foreach (SqlParameter p in commandParameters)
                {
                    if (p == null) continue;
                    // Unset inputs go to the server as NULL rather than being left out.
                    if ((p.Direction == ParameterDirection.Input || p.Direction == ParameterDirection.InputOutput) && p.Value == null)
                        p.Value = DBNull.Value;
                    cmd.Parameters.Add(p);
                }
            }
            return cmd;
        }

        public static SqlDataReader ExecuteReader(SqlConnection connection, CommandType commandType, string commandText, params SqlParameter[] commandParameters)
        {
            SqlCommand cmd = PrepareCommand(connection, null, commandType, commandText, commandParameters);
            SqlDataReader reader = cmd.ExecuteReader();
            // The parameters stay usable by another command once the reader is done with them.
            cmd.Parameters.Clear();
            return reader;
        }

        public static SqlDataReader ExecuteReader(SqlTransaction transaction, CommandType commandType, string commandText, params SqlParameter[] commandParameters)
        {
            if (transaction == null) throw new ArgumentNullException("transaction");
            SqlCommand cmd = PrepareCommand(transaction.Connection, transaction, commandType, commandText, commandParameters);
            SqlDataReader reader = cmd.ExecuteReader();
            cmd.Parameters.Clear();
            return reader;
        }

        public static int ExecuteNonQuery(SqlTransaction transaction, CommandType commandType, string commandText, params SqlParameter[] commandParameters)
        {
            if (transaction == null) throw new ArgumentNullException("transaction");
            using (SqlCommand cmd = PrepareCommand(transaction.Connection, transaction, commandType, commandText, commandParameters))
            {
                int rows = cmd.ExecuteNonQuery();
                cmd.Parameters.Clear();
                return rows;
            }
        }

        /// <summary>Runs a stored procedure, giving its discovered parameters the values in order.</summary>
        public static int ExecuteNonQuery(SqlTransaction transaction, string spName, params object[] parameterValues)
        {
            if (transaction == null) throw new ArgumentNullException("transaction");
            SqlParameter[] parameters = SqlHelperParameterCache.GetSpParameterSet(transaction.Connection, spName, false);
            AssignParameterValues(parameters, parameterValues);
            return ExecuteNonQuery(transaction, CommandType.StoredProcedure, spName, parameters);
        }

        public static object ExecuteScalar(SqlTransaction transaction, CommandType commandType, string commandText)
        {
            if (transaction == null) throw new ArgumentNullException("transaction");
            using (SqlCommand cmd = PrepareCommand(transaction.Connection, transaction, commandType, commandText, null))
                return cmd.ExecuteScalar();
        }

        public static object ExecuteScalar(SqlConnection connection, CommandType commandType, string commandText)
        {
            using (SqlCommand cmd = PrepareCommand(connection, null, commandType, commandText, null))
                return cmd.ExecuteScalar();
        }

        /// <summary>A stored-procedure command holding the procedure's parameters, without the return value.</summary>
        public static SqlCommand CreateCommand(SqlConnection connection, string spName)
        {
            if (spName == null || spName.Length == 0) throw new ArgumentNullException("spName");
            return PrepareCommand(connection, null, CommandType.StoredProcedure, spName,
                SqlHelperParameterCache.GetSpParameterSet(connection, spName, false));
        }

        /// <summary>Gives the values, in order, to the parameters that are not the return value.</summary>
        public static void AssignParameterValues(SqlParameterCollection commandParameters, object[] parameterValues)
        {
            SqlParameter[] parameters = new SqlParameter[commandParameters.Count];
            commandParameters.CopyTo(parameters, 0);
            AssignParameterValues(parameters, parameterValues);
        }

        private static void AssignParameterValues(SqlParameter[] commandParameters, object[] parameterValues)
        {
            if (commandParameters == null || parameterValues == null) return;
            int i = 0;
            foreach (SqlParameter p in commandParameters)
            {
                if (p.Direction == ParameterDirection.ReturnValue) continue;
                if (i == parameterValues.Length) break;
                p.Value = parameterValues[i++] ?? DBNull.Value;
            }
            if (i != parameterValues.Length) throw new ArgumentException("Parameter count does not match Parameter Value count.");
        }
    }

    /// <summary>Stored-procedure parameter sets discovered from the server, cached per connection and procedure.</summary>
    public sealed class SqlHelperParameterCache
    {
        private static readonly Dictionary<string, SqlParameter[]> cache = new Dictionary<string, SqlParameter[]>();

        private SqlHelperParameterCache() { }

        /// <summary>
        /// Copies of the procedure's parameters; with includeReturnValueParameter the return value is at index 0.
        /// </summary>
        public static SqlParameter[] GetSpParameterSet(string connectionString, string spName, bool includeReturnValueParameter)
        {
            if (connectionString == null || connectionString.Length == 0) throw new ArgumentNullException("connectionString");
            using (SqlConnection connection = new SqlConnection(connectionString))
                return GetSpParameterSet(connection, spName, includeReturnValueParameter);
        }

        internal static SqlParameter[] GetSpParameterSet(SqlConnection connection, string spName, bool includeReturnValueParameter)
        {
            if (spName == null || spName.Length == 0) throw new ArgumentNullException("spName");
            string key = connection.ConnectionString + ":" + spName + (includeReturnValueParameter ? ":include ReturnValue Parameter" : "");
            SqlParameter[] cached;
            lock (cache) cache.TryGetValue(key, out cached);
            if (cached == null)
            {
                cached = DiscoverSpParameterSet(connection, spName, includeReturnValueParameter);
                lock (cache) cache[key] = cached;
            }
            SqlParameter[] copy = new SqlParameter[cached.Length];
            for (int i = 0; i < cached.Length; i++) copy[i] = (SqlParameter)((ICloneable)cached[i]).Clone();
            return copy;
        }

        // Discovery runs on a connection of its own, so a transaction pending on the caller's
        // connection does not stand in its way.
        private static SqlParameter[] DiscoverSpParameterSet(SqlConnection connection, string spName, bool includeReturnValueParameter)
        {
            using (SqlConnection own = new SqlConnection(connection.ConnectionString))
            using (SqlCommand cmd = new SqlCommand(spName, own))
            {
                own.Open();
                cmd.CommandType = CommandType.StoredProcedure;
                SqlCommandBuilder.DeriveParameters(cmd);
                List<SqlParameter> found = new List<SqlParameter>();
                foreach (SqlParameter p in cmd.Parameters)
                {
                    if (!includeReturnValueParameter && p.Direction == ParameterDirection.ReturnValue) continue;
                    p.Value = DBNull.Value;
                    found.Add(p);
                }
                cmd.Parameters.Clear();
                return found.ToArray();
            }
        }
    }
}
