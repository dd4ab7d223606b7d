/*
 * Collects one monitored server's metrics into a single SPOSStatistics sample per run.
 * SubJobPerform opens the root\cimv2 scope first and gathers each metric as DynamicCounter or
 * service entries. It then runs every calculation, and only after that every filter, so both see
 * all gathered values. Next it reads the SharePoint databases over SQL, stores the sample and
 * checks the alerts. WMI reads are cached per job object in _samples, _installedClasses and
 * _sqlInstances, so metrics sharing a class reuse one read. A failure of the connection, a
 * calculation or a filter marks the whole server query as failed.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Management;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using BBS.TracerX;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Objects;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers;
using Melretro.SharePoint.DiagnosticManager.CoreServices.SQL;

namespace Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Jobs
{
    /// <summary>
    /// Collects the performance metrics of one monitored server: the WMI counters, Windows services
    /// and registry values of the metrics of the server's metric groups, the SQL Server values of
    /// the dynamic SQL metrics, and the settings and file sizes of the SharePoint databases the
    /// server hosts. Stores them as one sample and raises or clears the server's alerts.
    /// </summary>
    public class GatherOneServerPerfMetrics : JobParent
    {
        private static Logger logX = Logger.GetLogger("Melretro.SharePoint.DiagnosticManager.CoreServices.GatherOneServerPerfMetrics");

        /// <summary>The dynamic WMI function whose classes exist once per SQL Server instance ('?' in the class name).</summary>
        private const string SqlInstancesFunction = "GetSQLServerInstances";
        /// <summary>Raw performance classes are read twice, this far apart, to cook their counters.</summary>
        private const int SampleIntervalMs = 1000;

        /// <summary>
        /// Settings, files and space use of the database the connection opens; sizes are in 8 KB
        /// pages. It takes no values, the database is the connection's.
        /// </summary>
        private const string DatabaseQuery =
            "SELECT create_date, collation_name, recovery_model_desc, is_auto_create_stats_on, is_auto_shrink_on, is_auto_update_stats_on, is_in_standby, state_desc, user_access_desc FROM sys.databases WHERE database_id = DB_ID();\n" +
            "SELECT f.name, f.physical_name, f.type, ISNULL(g.name, N'') AS filegroup, f.size, ISNULL(FILEPROPERTY(f.name, 'SpaceUsed'), 0) AS used, f.growth, f.is_percent_growth, f.max_size " +
            "FROM sys.database_files f LEFT JOIN sys.filegroups g ON g.data_space_id = f.data_space_id;\n" +
            "SELECT ISNULL(SUM(a.total_pages), 0) AS reserved, ISNULL(SUM(a.used_pages), 0) AS used, " +
            "ISNULL(SUM(CASE WHEN a.type <> 1 THEN a.used_pages WHEN p.index_id < 2 THEN a.data_pages ELSE 0 END), 0) AS data " +
            "FROM sys.partitions p JOIN sys.allocation_units a ON a.container_id = p.partition_id;";

        /// <summary>
        /// Groups WMI classes for the three missing-counter alerts. KindOf chooses the group of a
        /// metric.
        /// </summary>
        private enum CounterKind { SharePoint, IIS, SQL }

        private readonly SPMonitoredServer _server;
        /// <summary>
        /// Filled by the caller before the job runs. GatherDatabases and the SQL metrics read only
        /// this list.
        /// </summary>
        private List<SPSQLInstanceDB> _sharePointDatabases = new List<SPSQLInstanceDB>();
        /// <summary>
        /// Set by SubJobPerform before any metric is gathered. Every WMI read except the registry
        /// uses it.
        /// </summary>
        private ManagementScope _scope;
        /// <summary>
        /// Opened on first use by GatherRegistryValue, then reused for the rest of the run.
        /// </summary>
        private ManagementScope _registryScope;
        /// <summary>
        /// Null until SqlInstances first runs; after that it is cached for the life of this job
        /// object.
        /// </summary>
        private List<string> _sqlInstances;
        /// <summary>
        /// Keyed by class name, ignoring case. Each value holds one list of instances per read: two
        /// for raw classes, one otherwise. A class is read only once per job object, however many
        /// metrics use it.
        /// </summary>
        private readonly Dictionary<string, List<ManagementObject>[]> _samples = new Dictionary<string, List<ManagementObject>[]>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Maps a requested class name to the name found on the server. A name that was found, or
        /// that had no match, maps to itself.
        /// </summary>
        private readonly Dictionary<string, string> _installedClasses = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        /// <summary>Per kind of counters: true when one of its classes is missing on the server, false when all were found.</summary>
        private readonly Dictionary<CounterKind, bool> _missingCounters = new Dictionary<CounterKind, bool>();

        public GatherOneServerPerfMetrics(int SPFarmID, SPMonitoredServer server)
            : base(SPFarmID)
        {
            _JobName = JobName();
            _server = server;
        }

        public static string JobName()
        {
            return "Gather One Server Perf Metrics";
        }

        /// <summary>The SharePoint databases on this server (GatherServerPerfMetrics.FilterSharePointDatabasesToServer).</summary>
        public List<SPSQLInstanceDB> SharePointDatabases
        {
            get { return _sharePointDatabases; }
            // A null assignment becomes an empty list, so the loops over it never see null.
            set { _sharePointDatabases = value ?? new List<SPSQLInstanceDB>(); }
        }

        /// <summary>
        /// The instance under which a SQL Server value is stored and alerted: the server, or
        /// server\instance for a named instance, then ":database" for a database's value.
        /// </summary>
        public static string CreateDynamicSqlInstanceName(string serverName, string sqlInstance, string dbName)
        {
            // Worked example on server "SP01". sqlInstance "SP01\SHAREPOINT" with db "WSS_Content"
            // gives "SP01\SHAREPOINT:WSS_Content". sqlInstance "", "MSSQLSERVER" or "SP01" gives
            // plain "SP01", or "SP01:db" when a database is given.
            string instance = sqlInstance ?? "";
            int slash = instance.IndexOf('\\');
            if (slash >= 0)
                instance = instance.Substring(slash + 1);
            string name = (instance.Length == 0 || string.Equals(instance, "MSSQLSERVER", StringComparison.OrdinalIgnoreCase)
                || string.Equals(instance, serverName, StringComparison.OrdinalIgnoreCase)) ? serverName : serverName + "\\" + instance;
            return string.IsNullOrEmpty(dbName) ? name : name + ":" + dbName;
        }

        public override void SubJobPerform()
        {
            using (logX.DebugCall())
            {
                // One timestamp is shared by the sample, every counter and every database row of
                // this run.
                DateTime now = DateTime.UtcNow;
                SPOSStatistics stats = new SPOSStatistics { SPServerID = _server.SPServerID, UTCCollectionDateTime = now, AlertServer = _server };
                List<SPMetricInfo> metrics = RepositoryHelper.GetSPMetricInfo_byServer(_server.SPServerID);
                try
                {
                    // An unreachable server throws here. The catch below then marks the sample
                    // failed, and no metric is gathered.
                    _scope = Connect(@"root\cimv2");
                    foreach (SPMetricInfo metric in metrics)
                    {
                        // Stops gathering on shutdown. The values gathered so far are still
                        // calculated, stored and alerted.
                        if (ServiceEngine.Instance.aborting)
                            break;
                        GatherMetric(metric, stats);
                    }
                    // Calculations and filters work on the values gathered above.
                    foreach (SPMetricInfo metric in metrics)
                    {
                        if (metric.IsCalculatedValue)
                            Calculate(metric, stats);
                    }
                    foreach (SPMetricInfo metric in metrics)
                    {
                        if (metric.ApplyFilter)
                            Filter(metric, stats);
                    }
                }
                catch (Exception ex)
                {
                    // This is reached by a failure of the connection, of a calculation or of a
                    // filter. GatherMetric catches the failures of single metrics itself.
                    stats.ServerQuerySucceeded = false;
                    stats.ErrorMessage = string.Format("Unable to query server {0} for performance metrics: {1}", _server.ServerName, Statics.GetCombinedExceptionText(ex));
                    logX.Warn(stats.ErrorMessage);
                }
                // Runs even when WMI failed, because the databases are read over separate SQL
                // connections.
                List<SPSQLInstanceDB> databases = GatherDatabases(now);

                // NewCounter and the WMI path set no server or time, so every counter is stamped
                // here just before the insert.
                foreach (DynamicCounter counter in stats.DynamicCounters)
                {
                    counter.AlertServer = _server;
                    counter.SPServerID = _server.SPServerID;
                    counter.UTCCollectionDateTime = now;
                }
                RepositoryHelper.InsertSPOSStatistics(stats);
                // Runs after the insert, so alerts see the same DoInsert flags that decided what
                // was stored.
                AnalyzeForAlerts(stats, metrics, databases);
            }
        }

        #region WMI

        /// <summary>
        /// Builds a path such as \\SP01\root\cimv2 with a timeout of wmiConnectionTimeout seconds.
        /// Without _wmiAuthentication, WMI connects as the current identity.
        /// </summary>
        private ManagementScope Connect(string path)
        {
            ConnectionOptions options = new ConnectionOptions();
            options.Timeout = new TimeSpan(0, 0, CoreGlobals.wmiConnectionTimeout);
            ManagementScope scope = new ManagementScope(string.Format(@"\\{0}\{1}", _server.ServerName, path), options);
            if (_wmiAuthentication != null)
            {
                scope.Options.Username = _wmiAuthentication.Username;
                scope.Options.Password = _wmiAuthentication.Password;
            }
            scope.Connect();
            return scope;
        }

        /// <summary>
        /// A failure of one metric is stored as a failed value of that metric; a missing WMI class
        /// also counts towards the "missing counters" alert of its kind.
        /// </summary>
        private void GatherMetric(SPMetricInfo metric, SPOSStatistics stats)
        {
            // Only WMI counters that aren't services get a kind. Other metrics never touch
            // _missingCounters.
            CounterKind? kind = metric.IsWMICounter && !metric.IsWindowsService ? KindOf(metric) : null;
            try
            {
                if (metric.IsWindowsService)
                    GatherServices(metric, stats);
                else if (metric.IsDynamicSQL)
                    GatherDynamicSql(metric, stats);
                else if (metric.IsRegistryValue)
                    GatherRegistryValue(metric, stats);
                else if (metric.IsWMICounter)
                    GatherWmiCounter(metric, stats);
                // Only the first result for a kind is recorded here, so once a class of that kind
                // was missing, the kind stays true for the run. Example: a SQL metric succeeds
                // (false), a second hits InvalidClass (true), and a third succeeds but the value
                // stays true.
                if (kind.HasValue && !_missingCounters.ContainsKey(kind.Value))
                    _missingCounters[kind.Value] = false;
            }
            catch (ManagementException ex) when (kind.HasValue && (ex.ErrorCode == ManagementStatus.InvalidClass || ex.ErrorCode == ManagementStatus.NotFound))
            {
                // A missing class stores no failed value for the metric. It raises only the
                // missing-counters alert of its kind.
                logX.InfoFormat("Server {0} has no WMI class {1} for metric {2}.", _server.ServerName, metric.WMIObjectName, metric.Name);
                _missingCounters[kind.Value] = true;
            }
            catch (Exception ex)
            {
                logX.WarnFormat("Metric {0} ({1}) failed on server {2}: {3}", metric.Metric, metric.Name, _server.ServerName, ex.Message);
                // The failed counter has instance "" and Cooked 0. AnalyzeForAlerts turns it into
                // a metric-unavailable alert.
                stats.DynamicCounters.Add(FailedCounter(metric, "", ex.Message));
            }
        }

        private static CounterKind? KindOf(SPMetricInfo metric)
        {
            string name = metric.WMIObjectName ?? "";
            // SQL is tested first, so a class naming both SQL and another product counts as SQL.
            // Example: "Win32_PerfRawData_MSSQLSERVER_SQLServerBufferManager" is SQL. A class
            // matching none of the names, and not dynamic, returns null.
            if (metric.DynamicWMIFunction == SqlInstancesFunction || name.IndexOf("SQL", StringComparison.OrdinalIgnoreCase) >= 0)
                return CounterKind.SQL;
            if (name.IndexOf("W3SVC", StringComparison.OrdinalIgnoreCase) >= 0 || name.IndexOf("ASPNET", StringComparison.OrdinalIgnoreCase) >= 0)
                return CounterKind.IIS;
            if (metric.IsDynamicWMI || name.IndexOf("WSS", StringComparison.OrdinalIgnoreCase) >= 0 || name.IndexOf("OfficeServer", StringComparison.OrdinalIgnoreCase) >= 0)
                return CounterKind.SharePoint;
            return null;
        }

        /// <summary>
        /// Reads the counter from each wanted instance of the metric's class (of each SQL Server
        /// instance, for the classes that exist per instance). A raw class is read twice so that
        /// the counter can be cooked from the two samples.
        /// </summary>
        private void GatherWmiCounter(SPMetricInfo metric, SPOSStatistics stats)
        {
            // The value of each pair is the SQL Server instance, or null for a class that isn't
            // per instance.
            foreach (KeyValuePair<string, string> cls in ResolveClasses(metric))
            {
                List<ManagementObject>[] samples = Sample(cls.Key);
                // The last read is the current one. For a raw class, the first read is the earlier
                // sample.
                foreach (ManagementObject obj in samples[samples.Length - 1])
                {
                    string name = InstanceName(obj);
                    if (!IsWanted(metric, name))
                        continue;
                    DynamicCounter counter = new DynamicCounter(obj, metric.WMIObjectCounter, metric.CounterType);
                    if (!counter.AlreadyCooked)
                    {
                        // An instance absent from the first read, such as a process started
                        // between the two reads, is skipped. A formatted class has only one read,
                        // so a counter it does not deliver cooked is skipped the same way.
                        ManagementObject previous = samples.Length > 1 ? FindInstance(samples[0], name) : null;
                        if (previous == null)
                            continue;
                        counter.CalculateCooked(new DynamicCounter(previous, metric.WMIObjectCounter, metric.CounterType));
                    }
                    counter.Metric = metric.Metric;
                    // Applies the metric's rename rules and, for per-instance SQL classes, the
                    // server\instance prefix.
                    counter.Instance = StoredInstanceName(metric, counter.Instance, cls.Value);
                    stats.DynamicCounters.Add(counter);
                }
            }
        }

        /// <summary>
        /// The classes to read, each with its SQL Server instance (null for other classes). A
        /// class whose name depends on the product version installed is looked up by its object
        /// name among the server's performance classes.
        /// </summary>
        private List<KeyValuePair<string, string>> ResolveClasses(SPMetricInfo metric)
        {
            List<KeyValuePair<string, string>> classes = new List<KeyValuePair<string, string>>();
            if (!metric.IsDynamicWMI)
            {
                // A fixed class is used as named, even if the server lacks it. The read then
                // throws, and GatherMetric handles that.
                classes.Add(new KeyValuePair<string, string>(metric.WMIObjectName, null));
            }
            else if (metric.DynamicWMIFunction == SqlInstancesFunction)
            {
                foreach (string instance in SqlInstances())
                {
                    // Replaces '?' in the class name. For the default instance,
                    // "Win32_PerfRawData_?BufferManager" becomes
                    // "Win32_PerfRawData_MSSQLSERVER_SQLServerBufferManager". For instance "SP",
                    // "?" becomes "MSSQLSP_MSSQLSP".
                    string infix = instance.Length == 0 ? "MSSQLSERVER_SQLServer" : "MSSQL" + instance + "_MSSQL" + instance;
                    classes.Add(new KeyValuePair<string, string>(metric.WMIObjectName.Replace("?", infix), instance));
                }
            }
            else
            {
                // Other dynamic classes are looked up among the server's classes by their first
                // two and last name parts.
                classes.Add(new KeyValuePair<string, string>(InstalledClass(metric.WMIObjectName), null));
            }
            return classes;
        }

        /// <summary>The server's SQL Server instances, from its services: "" for the default instance.</summary>
        private List<string> SqlInstances()
        {
            if (_sqlInstances == null)
            {
                _sqlInstances = new List<string>();
                // Shares the cached Win32_Service read with GatherServices.
                foreach (ManagementObject service in Sample("Win32_Service")[0])
                {
                    string name = InstanceName(service);
                    // "MSSQLSERVER" becomes "", and "MSSQL$SHAREPOINT" becomes "SHAREPOINT" once
                    // Substring(6) drops "MSSQL$".
                    if (string.Equals(name, "MSSQLSERVER", StringComparison.OrdinalIgnoreCase))
                        _sqlInstances.Add("");
                    else if (name.StartsWith("MSSQL$", StringComparison.OrdinalIgnoreCase))
                        _sqlInstances.Add(name.Substring(6));
                }
            }
            return _sqlInstances;
        }

        private string InstalledClass(string className)
        {
            string installed;
            // Misses are cached too, so the class search runs at most once per name.
            if (_installedClasses.TryGetValue(className, out installed))
                return installed;
            installed = className;
            try
            {
                using (ManagementClass cls = new ManagementClass(_scope, new ManagementPath(className), null))
                {
                    // Get throws NotFound or InvalidClass when the server has no class of that
                    // name.
                    cls.Get();
                }
            }
            catch (ManagementException ex) when (ex.ErrorCode == ManagementStatus.NotFound || ex.ErrorCode == ManagementStatus.InvalidClass)
            {
                // Win32_PerfFormattedData_<provider>_<object>: the same object under another provider.
                string[] parts = className.Split('_');
                // Brackets make '_' literal in WQL LIKE, and % spans any provider. Example:
                // "Win32_PerfRawData_ABC_XYZ" gives "Win32_PerfRawData[_]%[_]XYZ", which needs at
                // least two underscore-separated parts in the name.
                string pattern = parts[0] + "_" + parts[1] + "[_]%[_]" + parts[parts.Length - 1];
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(_scope, new ObjectQuery("SELECT * FROM meta_class WHERE __CLASS LIKE '" + pattern + "'")))
                using (ManagementObjectCollection found = searcher.Get())
                {
                    // The first match is taken. With none, the requested name is kept, and the
                    // later read raises the missing-class error.
                    foreach (ManagementBaseObject cls in found)
                    {
                        installed = cls["__CLASS"].ToString();
                        break;
                    }
                }
            }
            _installedClasses[className] = installed;
            return installed;
        }

        private List<ManagementObject>[] Sample(string className)
        {
            List<ManagementObject>[] samples;
            if (_samples.TryGetValue(className, out samples))
                return samples;
            // Win32_PerfRawData classes are read twice, SampleIntervalMs apart; all other classes
            // are read once. The sleep happens only between reads.
            samples = new List<ManagementObject>[className.StartsWith("Win32_PerfRawData", StringComparison.OrdinalIgnoreCase) ? 2 : 1];
            for (int i = 0; i < samples.Length; i++)
            {
                if (i > 0)
                    Thread.Sleep(SampleIntervalMs);
                samples[i] = new List<ManagementObject>();
                using (ManagementClass cls = new ManagementClass(_scope, new ManagementPath(className), null))
                using (ManagementObjectCollection instances = cls.GetInstances())
                {
                    // The objects are kept in the cache because DynamicCounter and SPOSWMIService
                    // read their properties later.
                    foreach (ManagementObject obj in instances)
                        samples[i].Add(obj);
                }
            }
            _samples[className] = samples;
            return samples;
        }

        private static string InstanceName(ManagementObject obj)
        {
            // Searches the properties instead of using the indexer. A class without Name then
            // yields "" rather than throwing.
            foreach (PropertyData property in obj.Properties)
            {
                if (property.Name == "Name")
                    return property.Value == null ? "" : property.Value.ToString();
            }
            return "";
        }

        private static ManagementObject FindInstance(List<ManagementObject> sample, string name)
        {
            foreach (ManagementObject obj in sample)
            {
                // Matches the exact, case-sensitive Name, as the two reads of one class report it.
                if (InstanceName(obj) == name)
                    return obj;
            }
            return null;
        }

        /// <summary>
        /// Instances named in WMIObjectInstanceExclude are left out; unless all instances are
        /// gathered, only those named in WMIObjectInstance are taken.
        /// </summary>
        private static bool IsWanted(SPMetricInfo metric, string name)
        {
            // Exclusion wins. With WMIObjectInstance "w3wp" and exclusion "w3wp#2", "w3wp#1" is
            // taken and "w3wp#2" is left out.
            if (InList(metric.WMIObjectInstanceExclude, name))
                return false;
            return metric.WMIGatherAllInstances || string.IsNullOrEmpty(metric.WMIObjectInstance) || InList(metric.WMIObjectInstance, name);
        }

        /// <summary>
        /// A comma-separated list of name beginnings, matched with case: "w3wp" covers "w3wp#1",
        /// "sqlserv" the process "sqlservr", "SPTimer" the service "SPTimerV4" and "MSSQL" the
        /// instance service "MSSQL$SHAREPOINT".
        /// </summary>
        private static bool InList(string list, string name)
        {
            // An empty list matches nothing. GatherServices with an empty WMIObjectInstance
            // therefore stores no services, while IsWanted treats an empty list as "all".
            if (string.IsNullOrEmpty(list))
                return false;
            foreach (string entry in list.Split(','))
            {
                string item = entry.Trim();
                // Empty entries, such as those from "a,,b" or a trailing comma, are skipped.
                if (item.Length > 0 && name.StartsWith(item, StringComparison.Ordinal))
                    return true;
            }
            return false;
        }

        private string StoredInstanceName(SPMetricInfo metric, string name, string sqlInstance)
        {
            // The override gives every instance the same name, and the regex then runs on that
            // name.
            if (!string.IsNullOrEmpty(metric.WMIInstanceNameOverride))
                name = metric.WMIInstanceNameOverride;
            if (!string.IsNullOrEmpty(metric.WMIInstanceNameRegEx))
                name = Regex.Replace(name, metric.WMIInstanceNameRegEx, metric.WMIInstanceNameRegExReplaceWith ?? "");
            // Per-instance SQL classes become, for example, "SP01\SHAREPOINT:_Total" for instance
            // "SHAREPOINT" and counter instance "_Total".
            return sqlInstance == null ? name : CreateDynamicSqlInstanceName(_server.ServerName, sqlInstance, name);
        }

        private void GatherServices(SPMetricInfo metric, SPOSStatistics stats)
        {
            foreach (ManagementObject obj in Sample("Win32_Service")[0])
            {
                SPOSWMIService service = new SPOSWMIService(obj);
                // Keeps only the services whose name begins with an entry of WMIObjectInstance.
                if (!InList(metric.WMIObjectInstance, service.Instance))
                    continue;
                service.Metric = metric.Metric;
                service.ServiceName = service.Instance;
                service.AlertServer = _server;
                service.SPServerID = _server.SPServerID;
                stats.Services.Add(service);
            }
        }

        /// <summary>A DWORD under HKEY_LOCAL_MACHINE\RegistryKey, value RegistryField.</summary>
        private void GatherRegistryValue(SPMetricInfo metric, SPOSStatistics stats)
        {
            // The registry is read through root\default, where the StdRegProv class lives, so this
            // needs a second scope.
            if (_registryScope == null)
                _registryScope = Connect(@"root\default");
            DynamicCounter counter = NewCounter(metric, metric.RegistryField);
            // 0x80000002 is the HKEY_LOCAL_MACHINE hive.
            counter.Cooked = WmiHelpers.GetRegistryDword(_registryScope, 0x80000002, metric.RegistryKey, metric.RegistryField, 0);
            stats.DynamicCounters.Add(counter);
        }

        #endregion

        #region Calculations

        /// <summary>
        /// A metric calculated from itself converts its own values in place; one calculated from
        /// two others combines their values instance by instance.
        /// </summary>
        private void Calculate(SPMetricInfo metric, SPOSStatistics stats)
        {
            // Covers a metric calculated from itself and one with no second metric. Each source
            // value is converted alone.
            if (metric.CalculationMetric1 == metric.Metric || metric.CalculationMetric2 == 0)
            {
                List<DynamicCounter> sources = stats.GetDynamicCounters(metric.CalculationMetric1);
                foreach (DynamicCounter source in sources)
                {
                    DynamicCounter counter = source;
                    // From another metric, a copy under this metric is added and converted.
                    // Calculated from itself, the source is converted in place.
                    if (metric.CalculationMetric1 != metric.Metric)
                    {
                        counter = NewCounter(metric, source.Instance);
                        counter.Cooked = source.Cooked;
                        stats.DynamicCounters.Add(counter);
                    }
                    // The one-counter DoCalculation is given the counter itself; its return value
                    // is not used here.
                    if (source.ServerQuerySucceeded)
                        SPMetricInfo.DoCalculation(metric.CalculationType, counter);
                    else
                        Fail(counter, source.ErrorMessage);
                }
                return;
            }

            // A two-metric calculation makes one new counter per value of the first metric.
            foreach (DynamicCounter first in stats.GetDynamicCounters(metric.CalculationMetric1))
            {
                DynamicCounter second = null;
                // Takes the last candidate with the same instance, or else the first candidate.
                // Example: for "C:" with candidates "_Total", "C:" and "D:", the pair is "C:"; for
                // "E:" it is "_Total".
                foreach (DynamicCounter candidate in stats.GetDynamicCounters(metric.CalculationMetric2))
                {
                    if (candidate.Instance == first.Instance || second == null)
                        second = candidate;
                }
                DynamicCounter counter = NewCounter(metric, first.Instance);
                try
                {
                    // A missing or failed partner still yields a stored counter, failed, so the
                    // problem reaches the alerts.
                    if (second == null)
                        throw new Exception(string.Format("Metric {0} has no value to calculate with.", metric.CalculationMetric2));
                    if (!first.ServerQuerySucceeded || !second.ServerQuerySucceeded)
                        throw new Exception(first.ServerQuerySucceeded ? second.ErrorMessage : first.ErrorMessage);
                    counter.Cooked = SPMetricInfo.DoCalculation(metric.CalculationType, first, second);
                }
                catch (Exception ex)
                {
                    Fail(counter, ex.Message);
                }
                stats.DynamicCounters.Add(counter);
            }
        }

        /// <summary>
        /// Values the filter leaves out are neither stored nor alerted: those not above (or below)
        /// FilterValue, or those past the top (or bottom) FilterValue values.
        /// </summary>
        private static void Filter(SPMetricInfo metric, SPOSStatistics stats)
        {
            List<DynamicCounter> counters = stats.GetDynamicCounters(metric.Metric);
            // Failed values don't take part in the ranking, and their DoInsert is not set here.
            counters.RemoveAll(c => !c.ServerQuerySucceeded);
            // Sorts in descending order, so index 0 holds the largest value.
            counters.Sort((a, b) => b.Cooked.CompareTo(a.Cooked));
            for (int i = 0; i < counters.Count; i++)
            {
                double value = counters[i].Cooked;
                switch (metric.FilterType)
                {
                    case SPMetricInfo.FILTER_VALUES_GREATER_THAN:
                        // "Greater than" keeps values equal to FilterValue too, and "less than"
                        // likewise.
                        counters[i].DoInsert = value >= metric.FilterValue;
                        break;
                    case SPMetricInfo.FILTER_VALUES_LESS_THAN:
                        counters[i].DoInsert = value <= metric.FilterValue;
                        break;
                    case SPMetricInfo.FILTER_TOP_X:
                        // Example with values 90, 70, 50, 30, 10 and FilterValue 2: top keeps 90
                        // and 70, bottom keeps 30 and 10 (Count - i <= 2 means i >= 3). Any other
                        // FilterType leaves DoInsert as it was.
                        counters[i].DoInsert = i < metric.FilterValue;
                        break;
                    case SPMetricInfo.FILTER_BOTTOM_X:
                        counters[i].DoInsert = counters.Count - i <= metric.FilterValue;
                        break;
                }
            }
        }

        private DynamicCounter NewCounter(SPMetricInfo metric, string instance)
        {
            DynamicCounter counter = new DynamicCounter(metric.CounterType);
            counter.Metric = metric.Metric;
            counter.Instance = instance;
            // Values set directly are already final, so GatherWmiCounter's cooking step never
            // applies to them.
            counter.AlreadyCooked = true;
            return counter;
        }

        private DynamicCounter FailedCounter(SPMetricInfo metric, string instance, string error)
        {
            DynamicCounter counter = NewCounter(metric, instance);
            Fail(counter, error);
            return counter;
        }

        private static void Fail(DynamicCounter counter, string error)
        {
            counter.ServerQuerySucceeded = false;
            counter.ErrorMessage = error;
            // The 0 is what calculations and filters see for a failed value.
            counter.Cooked = 0;
        }

        #endregion

        #region SQL Server

        /// <summary>The SQL Server instances (for instance-level metrics) or the databases (for database-level ones) of this server.</summary>
        private List<SPSQLInstanceDB> SqlTargets(bool perDatabase)
        {
            List<SPSQLInstanceDB> targets = new List<SPSQLInstanceDB>();
            HashSet<string> instances = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (SPSQLInstanceDB db in _sharePointDatabases)
            {
                // At database level every database is a target. Otherwise the first database of
                // each instance stands for the instance; for example, A and B on "" plus C on
                // "SHAREPOINT" give A and C.
                if (perDatabase || instances.Add(db.SqlInstance ?? ""))
                    targets.Add(db);
            }
            return targets;
        }

        private string ConnectionString(SPSQLInstanceDB db, string dbName)
        {
            // Uses the cluster's virtual name when the server is a cluster node.
            string serverString = SQLHelpers.CreateServerInstanceString(_server.ServerName, db.SqlInstance, _server.IsSQLClusterNode, _server.SQLClusterName);
            // SqlConnArgs follows a comma. For example, "1433" gives "SP01\SHAREPOINT,1433".
            if (!string.IsNullOrEmpty(db.SqlConnArgs))
                serverString += "," + db.SqlConnArgs;
            SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder();
            builder.DataSource = serverString;
            builder.IntegratedSecurity = true;
            builder.ConnectTimeout = 30;
            // With no database name, the login's default database is opened.
            if (!string.IsNullOrEmpty(dbName))
                builder.InitialCatalog = dbName;
            return builder.ConnectionString;
        }

        private static string AppName(string task)
        {
            return string.Format("{0} - {1}", CoreGlobals.ProductName, task);
        }

        /// <summary>
        /// Runs the metric's named query on each SQL Server instance (or database) and takes
        /// DynamicSQLColumn of the first row, or of the row whose DynamicSQLRowColumn holds
        /// DynamicSQLRowValue.
        /// </summary>
        private void GatherDynamicSql(SPMetricInfo metric, SPOSStatistics stats)
        {
            // The query text is looked up by the metric's DynamicSQLFunction name.
            string query = new DatabaseSchema().GetQuery(metric.DynamicSQLFunction);
            bool perDatabase = metric.DynamicSQLLevel == SPMetricInfo.SQL_LEVEL_DB;
            foreach (SPSQLInstanceDB db in SqlTargets(perDatabase))
            {
                // Instance-level values get no ":database" suffix.
                DynamicCounter counter = NewCounter(metric, CreateDynamicSqlInstanceName(_server.ServerName, db.SqlInstance, perDatabase ? db.DBName : ""));
                try
                {
                    double? value = null;
                    ExecuteAuthenticatedSQL(ConnectionString(db, perDatabase ? db.DBName : null), AppName(metric.DynamicSQLFunction), query,
                        _dbAuthentication, CoreGlobals.CollectionService_SqlCommandTimeout, null, reader =>
                        {
                            while (value == null && reader.Read())
                            {
                                if (string.IsNullOrEmpty(metric.DynamicSQLRowColumn) || Convert.ToString(reader[metric.DynamicSQLRowColumn]) == metric.DynamicSQLRowValue)
                                    value = Convert.ToDouble(reader[metric.DynamicSQLColumn]);
                            }
                        });
                    // An empty result, or one with no matching row, is stored as a failed value.
                    if (value == null)
                        throw new Exception(string.Format("{0} returned no {1} value.", metric.DynamicSQLFunction, metric.DynamicSQLColumn));
                    counter.Cooked = value.Value;
                }
                catch (Exception ex)
                {
                    Fail(counter, ex.Message);
                }
                // The counter is added whether or not it failed, so every target gets a value.
                stats.DynamicCounters.Add(counter);
            }
        }

        /// <summary>
        /// Reads and stores the settings and files of each SharePoint database on the server, and
        /// its SQL Server instance's version. A database that can't be read is logged and left out.
        /// </summary>
        private List<SPSQLInstanceDB> GatherDatabases(DateTime now)
        {
            List<SPSQLInstanceDB> gathered = new List<SPSQLInstanceDB>();
            // Lets only the first database read on each instance add the instance's version row
            // for this run.
            HashSet<string> instances = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (SPSQLInstanceDB db in _sharePointDatabases)
            {
                if (ServiceEngine.Instance.aborting)
                    break;
                List<SPSQLInstanceDBFile> files = new List<SPSQLInstanceDBFile>();
                db.SPServerID = _server.SPServerID;
                db.UTCCollectionDateTime = now;
                db.AlertServer = _server;
                db.isSharePoint = true;
                try
                {
                    ExecuteAuthenticatedSQL(ConnectionString(db, db.DBName), AppName("Database Sizes"), DatabaseQuery, _dbAuthentication,
                        CoreGlobals.CollectionService_SqlCommandTimeout,
                        connection =>
                        {
                            // The callback receives the open connection, so the version comes from
                            // the server that holds the database.
                            if (instances.Add(db.SqlInstance ?? ""))
                                RepositoryHelper.AddSPSQLInstance(new SPSQLInstance { SPServerID = _server.SPServerID, UTCCollectionDateTime = now,
                                    SqlInstance = db.SqlInstance, SqlConnArgs = db.SqlConnArgs, SqlVersion = SQLHelpers.GetSqlVersionString(connection) });
                        },
                        reader => ReadDatabase(reader, db, files, now));
                    // The database and its files are stored only after the whole read succeeded. A
                    // failure skips them and their settings alerts.
                    RepositoryHelper.AddSPSQLInstanceDB(db);
                    foreach (SPSQLInstanceDBFile file in files)
                        RepositoryHelper.AddSPSQLInstanceDBFile(file);
                    gathered.Add(db);
                }
                catch (Exception ex)
                {
                    // An unreadable database is only logged. It raises no alert and isn't returned
                    // for alert checks.
                    logX.WarnFormat("Unable to read database {0} on {1}: {2}", db.DBName, CreateDynamicSqlInstanceName(_server.ServerName, db.SqlInstance, ""), ex.Message);
                }
            }
            return gathered;
        }

        /// <summary>Fills the database from the three results of DatabaseQuery; sizes are in KB.</summary>
        private void ReadDatabase(SqlDataReader reader, SPSQLInstanceDB db, List<SPSQLInstanceDBFile> files, DateTime now)
        {
            // First result: the single sys.databases row for the connection's database.
            if (reader.Read())
            {
                db.CreateDate = reader.GetDateTime(0);
                // collation_name can be NULL and is then stored as "".
                db.CollationName = reader.IsDBNull(1) ? "" : reader.GetString(1);
                db.RecoveryModel = reader.GetString(2);
                db.IsAutoCreateStatistics = reader.GetBoolean(3);
                db.IsAutoShrink = reader.GetBoolean(4);
                db.IsAutoUpdateStatistics = reader.GetBoolean(5);
                db.IsInStandby = reader.GetBoolean(6);
                db.Status = reader.GetString(7);
                db.UserAccess = reader.GetString(8);
            }
            float dataSize = 0, dataUsed = 0, logSize = 0, logUsed = 0;
            // Second result: one row per file of the database.
            reader.NextResult();
            while (reader.Read())
            {
                SPSQLInstanceDBFile file = new SPSQLInstanceDBFile
                {
                    SPServerID = _server.SPServerID, UTCCollectionDateTime = now, SqlInstance = db.SqlInstance, DBName = db.DBName,
                    FileName = reader.GetString(0), FilePath = reader.GetString(1), UsedAsLog = reader.GetByte(2) == 1, UsedAsData = reader.GetByte(2) == 0,
                    FileGroup = reader.GetString(3), isSharePoint = true
                };
                // Sizes are in 8 KB pages. SpaceUsed is ISNULL'd to 0 and converted, since its
                // type differs from size.
                int pages = reader.GetInt32(4), usedPages = Convert.ToInt32(reader.GetValue(5)), growth = reader.GetInt32(6), maxPages = reader.GetInt32(8);
                // Example: 1280 pages are 10240 KB; with 640 pages used, PercentUsed is 50.
                file.Size = pages * 8f;
                file.SizeUsed = usedPages * 8f;
                file.PercentUsed = pages == 0 ? 0 : 100f * usedPages / pages;
                file.GrowthIsPercent = reader.GetBoolean(7);
                // growth is a percent when is_percent_growth is set, otherwise pages converted to
                // KB.
                file.Growth = file.GrowthIsPercent ? growth : growth * 8f;
                // A max_size of -1 means unlimited growth and is kept as -1.
                file.MaxSize = maxPages < 0 ? -1 : maxPages * 8f;
                // An extent is 8 pages, and integer division drops a partial extent: 1283 pages
                // make 160 extents.
                file.TotalExtents = pages / 8;
                file.UsedExtents = usedPages / 8;
                if (file.UsedAsLog)
                {
                    logSize += file.Size;
                    logUsed += file.SizeUsed;
                }
                else
                {
                    dataSize += file.Size;
                    dataUsed += file.SizeUsed;
                }
                files.Add(file);
            }
            db.DataFileSize = dataSize;
            db.DataFileUsed = dataUsed;
            // The zero guards keep a database without data or log files at 0% instead of dividing
            // by zero.
            db.DataFileUsedPercent = dataSize == 0 ? 0 : 100f * dataUsed / dataSize;
            db.LogFileSize = logSize;
            db.LogUsed = logUsed;
            db.LogUsedPercent = logSize == 0 ? 0 : 100f * logUsed / logSize;
            db.DataPlusLogFileSize = dataSize + logSize;
            // Third result: page totals over all allocation units of the database.
            reader.NextResult();
            if (reader.Read())
            {
                long reserved = Convert.ToInt64(reader.GetValue(0)), used = Convert.ToInt64(reader.GetValue(1)), data = Convert.ToInt64(reader.GetValue(2));
                db.DataSize = data * 8f;
                // Example: 1000 reserved, 800 used and 500 data pages give data 4000 KB, index
                // 2400 KB and unused 1600 KB.
                db.IndexSize = (used - data) * 8f;
                db.UnusedSize = (reserved - used) * 8f;
            }
        }

        #endregion

        #region Alerts

        /// <summary>
        /// Raises or clears the server's alerts: the server not answering, each metric that failed
        /// or crossed its thresholds, services set to start automatically that aren't running,
        /// missing counters, and the settings of its SharePoint databases. The alerts found are
        /// mailed together.
        /// </summary>
        private void AnalyzeForAlerts(SPOSStatistics stats, List<SPMetricInfo> metrics, List<SPSQLInstanceDB> databases)
        {
            using (logX.DebugCall())
            {
                StringBuilder mail = new StringBuilder();
                List<SPAlert> alerts = new List<SPAlert>();
                // Only active alerts are collected for the grouped mail. Each check is also given
                // the mail builder.
                Action<SPAlert> add = alert => { if (alert != null && alert.Active) alerts.Add(alert); };

                // Checked on every run, so the alert is raised on failure and checked again once
                // the server answers.
                add(SPAlert.CheckServerMetric(CoreGlobals.Metric_OSServerUnavailable, !stats.ServerQuerySucceeded, _server, stats, true, mail));
                // When the WMI query failed, none of the metric, service or missing-counter alerts
                // is checked.
                if (stats.ServerQuerySucceeded)
                {
                    // If a metric ID appears twice, the last definition wins.
                    Dictionary<int, SPMetricInfo> byId = new Dictionary<int, SPMetricInfo>();
                    foreach (SPMetricInfo metric in metrics)
                        byId[metric.Metric] = metric;
                    foreach (DynamicCounter counter in stats.DynamicCounters)
                    {
                        SPMetricInfo metric;
                        // Skips values the filter left out and counters of metrics not in this
                        // server's list.
                        if (!counter.DoInsert || !byId.TryGetValue(counter.Metric, out metric))
                            continue;
                        // A failed value raises the metric-unavailable alert instead of a
                        // threshold check.
                        if (!counter.ServerQuerySucceeded)
                            add(SPAlert.CheckServerMetric(CoreGlobals.Metric_MetricUnavailable, true, _server, counter, true, mail));
                        else if (metric.Type == SPMetricInfo.MetricType.Value)
                            add(SPAlert.CheckServerMetric(counter.Metric, (float)counter.Cooked, _server, counter, true, mail));
                        else
                            add(SPAlert.CheckServerMetric(counter.Metric, counter.Cooked != 0, _server, counter, true, mail));
                    }
                    foreach (SPOSWMIService service in stats.Services)
                    {
                        // Only services with start mode "Auto" that are not started count as down.
                        // Manual or disabled services never alert.
                        bool notRunning = string.Equals(service.ServiceStartMode, "Auto", StringComparison.OrdinalIgnoreCase) && !service.ServiceStarted;
                        add(SPAlert.CheckServerMetric(service.Metric, notRunning, _server, service, true, mail));
                    }
                    foreach (KeyValuePair<CounterKind, bool> missing in _missingCounters)
                    {
                        // Only kinds seen in this run are checked. A kind marked false clears its
                        // alert.
                        int metric = missing.Key == CounterKind.SQL ? CoreGlobals.Metric_MissingSQLCounters
                            : missing.Key == CounterKind.IIS ? CoreGlobals.Metric_MissingIISCounters : CoreGlobals.Metric_MissingSPCounters;
                        add(SPAlert.CheckServerMetric(metric, missing.Value, _server, stats, true, mail));
                    }
                }
                // Database settings are checked even when the WMI query failed.
                foreach (SPSQLInstanceDB db in databases)
                {
                    add(SPAlert.CheckServerMetric(CoreGlobals.Metric_SQL_IsAutoCreateStatistics, db.IsAutoCreateStatistics, _server, db, true, mail));
                    add(SPAlert.CheckServerMetric(CoreGlobals.Metric_SQL_IsAutoShrink, db.IsAutoShrink, _server, db, true, mail));
                    add(SPAlert.CheckServerMetric(CoreGlobals.Metric_SQL_IsAutoUpdateStatistics, db.IsAutoUpdateStatistics, _server, db, true, mail));
                    add(SPAlert.CheckServerMetric(CoreGlobals.Metric_SQL_IsInStandby, db.IsInStandby, _server, db, true, mail));
                    add(SPAlert.CheckServerMetric(CoreGlobals.Metric_SQL_Status, db.isDBStatusBad(), _server, db, true, mail));
                    add(SPAlert.CheckServerMetric(CoreGlobals.Metric_SQL_UserAccess, db.isDBUserAccessBad(), _server, db, true, mail));
                }
                // Mail is sent only when a check wrote something to the builder.
                if (mail.Length != 0)
                {
                    SPAlert.HandleGroupedEMails(alerts,
                        string.Format("SharePoint diagnostic manager found alerts for server: {0}", _server.ServerName),
                        string.Format("Collecting the performance metrics of server {0} at {1} found the following alerts.\n\n", _server.ServerName, DateTime.Now));
                }
            }
        }

        #endregion
    }
}
