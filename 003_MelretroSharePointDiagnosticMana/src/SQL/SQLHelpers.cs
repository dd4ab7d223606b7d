using System;
using System.Data.SqlClient;

namespace Melretro.SharePoint.DiagnosticManager.CoreServices.SQL
{
    /// <summary>
    /// Connection strings and SQL Server instance names. An instance name is "host" for the
    /// default instance or "host\instance", optionally followed by ",port". A client alias is
    /// kept in the registry as "protocol,server[,port]": DBMSSOCN is TCP/IP with the server as an
    /// instance name and an optional port; DBNMPNTW is named pipes with the server given as the
    /// pipe "\\host\pipe\MSSQL$instance\sql\query" ("\\host\pipe\sql\query" for the default).
    /// </summary>
    public static class SQLHelpers
    {
        public const string DefaultInstance = "MSSQLSERVER";

        /// <summary>
        /// The repository connection, made with the SQL login of CoreGlobals.RepositoryUser when one
        /// is set, else with the service account's Windows login; with an empty database the
        /// server's default database is used.
        /// </summary>
        public static string CreateRepositoryConnectionString(string host, string database)
        {
            SqlConnectionStringBuilder csb = new SqlConnectionStringBuilder();
            csb.DataSource = host;
            if (!String.IsNullOrEmpty(database))
                csb.InitialCatalog = database;
            if (String.IsNullOrEmpty(CoreGlobals.RepositoryUser))
                csb.IntegratedSecurity = true;
            else
            {
                csb.UserID = CoreGlobals.RepositoryUser;
                csb.Password = CoreGlobals.RepositoryPassword;
                // Parameter discovery opens a second connection from an open one's string.
                csb.PersistSecurityInfo = true;
            }
            csb.ApplicationName = "SharePoint Diagnostic Manager Collection Service";
            return csb.ConnectionString;
        }

        /// <summary>The version the open connection's server reports, such as "10.50.1600".</summary>
        public static string GetSqlVersionString(SqlConnection connection)
        {
            return connection.ServerVersion;
        }

        /// <summary>
        /// The name to connect to an instance by: the cluster's virtual name for a clustered
        /// instance, else the server, followed by "\instance" unless it is the default instance.
        /// </summary>
        public static string CreateServerInstanceString(string server, string instance, bool isCluster, string clusterName)
        {
            string host = (isCluster && !String.IsNullOrEmpty(clusterName)) ? clusterName : server;
            if (String.IsNullOrEmpty(instance) || String.Compare(instance, DefaultInstance, StringComparison.OrdinalIgnoreCase) == 0)
                return host;
            return host + "\\" + instance;
        }

        /// <summary>
        /// Splits an alias value into its protocol, its server as an instance name and, for TCP/IP,
        /// its port ("" when none) or, for named pipes, the pipe.
        /// </summary>
        public static void ParseAliasRegistryValue(string value, out string protocol, out string host, out string portOrPipe)
        {
            string[] parts = value.Split(',');
            protocol = parts[0].Trim();
            host = parts.Length > 1 ? parts[1].Trim() : "";
            portOrPipe = parts.Length > 2 ? parts[2].Trim() : "";
            if (host.StartsWith("\\\\"))
            {
                // \\host\pipe\[MSSQL$instance\]sql\query
                portOrPipe = host;
                string[] pipe = host.Substring(2).Split('\\');
                host = pipe[0];
                if (pipe.Length > 2 && pipe[2].StartsWith("MSSQL$", StringComparison.OrdinalIgnoreCase))
                    host += "\\" + pipe[2].Substring(6);
            }
        }

        /// <summary>The server an alias value points at, as an instance name.</summary>
        public static string GetInstanceFromAliasRegistryValue(string value)
        {
            string protocol, host, portOrPipe;
            ParseAliasRegistryValue(value, out protocol, out host, out portOrPipe);
            return host;
        }

        /// <summary>The host part of an instance name.</summary>
        public static string GetInstanceHost(string instanceName)
        {
            string machine, instance;
            ParseInstanceName(instanceName, out machine, out instance);
            return machine;
        }

        /// <summary>The instance part of an instance name; "" for the default instance.</summary>
        public static string GetInstance(string instanceName)
        {
            string machine, instance;
            ParseInstanceName(instanceName, out machine, out instance);
            return instance;
        }

        /// <summary>Splits "host[\instance][,port]" into host and instance ("" when none).</summary>
        public static void ParseInstanceName(string instanceName, out string machine, out string instance)
        {
            string name = instanceName.Trim();
            int comma = name.IndexOf(',');
            if (comma >= 0)
                name = name.Substring(0, comma);
            int slash = name.IndexOf('\\');
            machine = slash < 0 ? name : name.Substring(0, slash);
            instance = slash < 0 ? "" : name.Substring(slash + 1);
        }
    }
}
