using System;
using System.Collections.Generic;
using System.Data.SqlClient;

using logX = BBS.TracerX.Logger;

namespace Melretro.SharePoint.DiagnosticManager.CoreServices.SQL
{
    /// <summary>
    /// Installs and upgrades the repository. VerifyInstallSchema creates the database when it is
    /// missing, then runs every batch of the install scripts: a missing table is created, an
    /// existing one gets the columns it lacks, a missing index is created, and each procedure and
    /// function is created or, when an older version exists, altered to the shipped one.
    /// </summary>
    public partial class DatabaseSchema
    {
        private static logX log = logX.GetLogger("DatabaseSchema");

        /// <summary>
        /// Returns, per table of the scripts, whether this run created it or added columns to it.
        /// </summary>
        public Dictionary<string, TableActions> VerifyInstallSchema()
        {
            Dictionary<string, TableActions> actions = new Dictionary<string, TableActions>();

            CreateDatabaseIfMissing();

            using (SqlConnection conn = new SqlConnection(CoreGlobals.RepositoryConnectionString))
            {
                conn.Open();
                foreach (string script in InstallScripts())
                {
                    log.InfoFormat("Running {0}", script);
                    foreach (string batch in SplitBatches(ReadResource(script)))
                        InstallBatch(conn, batch, actions);
                }
            }
            return actions;
        }

        private static void CreateDatabaseIfMissing()
        {
            using (SqlConnection conn = new SqlConnection(SQLHelpers.CreateRepositoryConnectionString(CoreGlobals.RepositoryHost, "")))
            {
                conn.Open();
                using (SqlCommand cmd = new SqlCommand(
                    "IF DB_ID(@name) IS NULL BEGIN DECLARE @sql nvarchar(600); SET @sql = N'CREATE DATABASE ' + QUOTENAME(@name); EXEC (@sql) END", conn))
                {
                    cmd.Parameters.AddWithValue("@name", CoreGlobals.RepositoryDatabase);
                    cmd.ExecuteNonQuery();
                }
            }
        }

        private static void InstallBatch(SqlConnection conn, string batch, Dictionary<string, TableActions> actions)
        {
            string[] target = Describe(batch);
            if (target == null)
            {
                Execute(conn, batch);
                return;
            }

            string kind = target[0], name = target[1];
            if (kind == "TABLE")
            {
                TableActions action = new TableActions(name);
                actions[name] = action;
                if (IsMissing(conn, "SELECT OBJECT_ID(@p0, 'U')", "dbo." + name))
                {
                    Execute(conn, batch);
                    action.Created = true;
                    log.InfoFormat("Created table {0}", name);
                    return;
                }
                foreach (KeyValuePair<string, string> column in TableColumns(batch))
                {
                    if (IsMissing(conn, "SELECT COL_LENGTH(@p0, @p1)", "dbo." + name, column.Key))
                    {
                        Execute(conn, "ALTER TABLE dbo." + name + " ADD " + column.Value);
                        action.Updated = true;
                        log.InfoFormat("Added column {0}.{1}", name, column.Key);
                    }
                }
            }
            else if (kind == "INDEX")
            {
                if (IsMissing(conn, "SELECT 1 FROM sys.indexes WHERE name = @p0 AND object_id = OBJECT_ID(@p1)", name, "dbo." + target[2]))
                    Execute(conn, batch);
            }
            else
            {
                Execute(conn, IsMissing(conn, "SELECT OBJECT_ID(@p0)", "dbo." + name) ? batch : ToAlter(batch));
            }
        }

        /// <summary>
        /// Runs a lookup whose values go in as @p0, @p1 ...; true when it finds nothing.
        /// </summary>
        private static bool IsMissing(SqlConnection conn, string query, params string[] values)
        {
            using (SqlCommand cmd = new SqlCommand(query, conn))
            {
                for (int i = 0; i < values.Length; i++)
                    cmd.Parameters.AddWithValue("@p" + i, values[i]);
                object result = cmd.ExecuteScalar();
                return result == null || result == DBNull.Value;
            }
        }

        private static void Execute(SqlConnection conn, string batch)
        {
            using (SqlCommand cmd = new SqlCommand(batch, conn))
            {
                cmd.CommandTimeout = 0;
                cmd.ExecuteNonQuery();
            }
        }
    }
}
