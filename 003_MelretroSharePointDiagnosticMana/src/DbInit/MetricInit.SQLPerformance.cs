/*
 * Registers metadata for a set of SQL Server performance metrics in the repository, one protected
 * method per metric. Each method fills a fresh SPMetricInfo that describes which WMI object,
 * counter and instance to read, and stores it. It then ties the metric to four groups, stores one
 * set of message templates and stores default threshold metadata, all keyed by the same metric
 * number. Per-database metrics gather every instance except "_Total", while the remaining metrics
 * read one instance. The methods share no fields, so nothing in this code fixes the order in which
 * they run.
 */
namespace Melretro.SharePoint.DiagnosticManager.CoreServices.DbInit
{
	public partial class MetricInit
	{
		/// <summary>
		/// Adds Metric metadata.
		/// The Metric number (which is the publicly accessible key for metric)
		/// should be unique.
		/// </summary>
		protected void Init_Metric_SQL_LogFilesSize()
		{
			// A new SPMetricInfo is built on each call, so no settings carry over from one metric
			// method to the next.
			Objects.SPMetricInfo aMetricInfo = new Objects.SPMetricInfo();
			// Every later call in this method keys its rows by aMetricInfo.Metric, so this single
			// number links the metric info, its group ties, its message templates and its
			// threshold metadata; changing it here moves all four together.
			aMetricInfo.Metric = 31083;
			aMetricInfo.Name = "Log Files Size (KB)";
			aMetricInfo.Url = "http://www.product.example/"; 
			// Per-database metrics use the "SQL Server Database" category, while the
			// instance-level metrics further down use "SQL Server".
			aMetricInfo.Category = "SQL Server Database";
			aMetricInfo.Rank = 50;
			aMetricInfo.Description = "Size of the log files for a SQL Server database on the SharePoint Server.";
			aMetricInfo.IsWMICounter = true;			
			aMetricInfo.CounterType = 4260864; // (from stats help - COUNTER & DISPLAY_NOSHOW)
			aMetricInfo.WMIObjectName = "Win32_PerfFormattedData_?Databases";
			aMetricInfo.WMIObjectCounter = "LogFilesSizeKB";
			// Gathering all instances while excluding "_Total" collects one value per database and
			// leaves out the aggregate row; the "_Total" methods below read only that excluded
			// row.
			aMetricInfo.WMIGatherAllInstances = true;
			aMetricInfo.WMIObjectInstanceExclude = "_Total";
			aMetricInfo.IsDynamicWMI = true;
			// The function is referred to only by this string, so renaming it elsewhere would not
			// be caught by the compiler.
			aMetricInfo.DynamicWMIFunction = "GetSQLServerInstances";
			// The pattern "^" matches at the start of any string, including an empty one, so it
			// accepts every instance name.
			aMetricInfo.WMIInstanceNameRegEx = "^";
			// Zero decimal places suits a counter reported in whole kilobytes.
			aMetricInfo.DisplayDecimalPlaces = 0;
			// The metric info is stored first; the group ties, message and metadata rows that
			// follow all refer to its Metric value.
			Service.Helpers.RepositoryHelper.AddSPMetricInfo(aMetricInfo);

			// Every method in this file ties its metric to these same four group numbers, in the
			// same order.
			Service.Helpers.RepositoryHelper.AddSPMetricGroupTie(aMetricInfo.Metric, 1);
			Service.Helpers.RepositoryHelper.AddSPMetricGroupTie(aMetricInfo.Metric, 12);
			Service.Helpers.RepositoryHelper.AddSPMetricGroupTie(aMetricInfo.Metric, 19);
			Service.Helpers.RepositoryHelper.AddSPMetricGroupTie(aMetricInfo.Metric, 22);

			// From the template text, {0} is the server, {1} the reading and {2} the database;
			// with server "SP01", reading 1500 and database "Content", the header reads "SQL Log
			// Files Size is 1500 KB for Database Content". MessageID 0 matches DefaultMessageID 0
			// in the metadata below, a pairing every method here keeps.
			Service.Helpers.RepositoryHelper.AddSPMetricMetaDataMessage(new Objects.SPMetricMetaDataMessage() { Metric = aMetricInfo.Metric, MessageID = 0, EventID = 0, 
				HeaderTemplate = "SQL Log Files Size is {1} KB for Database {2}",
				BodyTemplate = "SharePoint Server {0} - Database {2} Log Files Size is {1} KB.",
				TodoTemplate = "SQL Server Log Files Size is {1} for Database {2} on Server {0}" });

			// Thresholds are in the counter's unit: a warning default of 1000000 KB is about 976.6
			// MB, a critical default of 5000000 KB is about 4.77 GB, and the allowed range tops
			// out at 10000000 KB, about 9.54 GB.
			Service.Helpers.RepositoryHelper.AddSPMetricMetaData_NoUpdate(new Objects.SPMetricMetaData() { Metric = aMetricInfo.Metric, MinValue = 0, MaxValue = 10000000,
				DefaultWarningValue = 1000000, DefaultCriticalValue = 5000000, DoNotifications = true, DefaultMessageID = 0, AlertEnabledDefault = true });
		}

		/// <summary>
		/// Follows the per-database log size method step for step but reads TransactionsPersec, and
		/// it leaves DisplayDecimalPlaces at whatever SPMetricInfo holds by default.
		/// </summary>
		protected void Init_Metric_SQL_TransactionsPerSec()
		{
			Objects.SPMetricInfo aMetricInfo = new Objects.SPMetricInfo();
			aMetricInfo.Metric = 31084;
			aMetricInfo.Name = "Transactions Per Second (Count)";
			aMetricInfo.Url = "http://www.product.example/"; 
			aMetricInfo.Category = "SQL Server Database";
			aMetricInfo.Rank = 50;
			aMetricInfo.Description = "Transactions per second for a SQL Server database on the SharePoint Server.";
			aMetricInfo.IsWMICounter = true;			
			aMetricInfo.CounterType = 4260864; // (from stats help - COUNTER & DISPLAY_NOSHOW)
			// Uses the same object name as the log size metric; only the counter name differs, so
			// both metrics yield one value per database.
			aMetricInfo.WMIObjectName = "Win32_PerfFormattedData_?Databases";
			aMetricInfo.WMIObjectCounter = "TransactionsPersec";
			aMetricInfo.WMIGatherAllInstances = true;
			aMetricInfo.WMIObjectInstanceExclude = "_Total";
			aMetricInfo.IsDynamicWMI = true;
			aMetricInfo.DynamicWMIFunction = "GetSQLServerInstances";
			aMetricInfo.WMIInstanceNameRegEx = "^";
			// No DisplayDecimalPlaces is set before storing, unlike the size and count metrics in
			// this file.
			Service.Helpers.RepositoryHelper.AddSPMetricInfo(aMetricInfo);

			Service.Helpers.RepositoryHelper.AddSPMetricGroupTie(aMetricInfo.Metric, 1);
			Service.Helpers.RepositoryHelper.AddSPMetricGroupTie(aMetricInfo.Metric, 12);
			Service.Helpers.RepositoryHelper.AddSPMetricGroupTie(aMetricInfo.Metric, 19);
			Service.Helpers.RepositoryHelper.AddSPMetricGroupTie(aMetricInfo.Metric, 22);

			Service.Helpers.RepositoryHelper.AddSPMetricMetaDataMessage(new Objects.SPMetricMetaDataMessage() { Metric = aMetricInfo.Metric, MessageID = 0, EventID = 0, 
				HeaderTemplate = "SQL Transactions per second is {1} for Database {2}",
				BodyTemplate = "SharePoint Server {0} - Database {2} transactions is {1}/s.",
				TodoTemplate = "SQL Server Transactions per second is {1} for Database {2} on Server {0}" });

			// Defaults of 1000 and 5000 transactions per second give a critical level five times
			// the warning level.
			Service.Helpers.RepositoryHelper.AddSPMetricMetaData_NoUpdate(new Objects.SPMetricMetaData() { Metric = aMetricInfo.Metric, MinValue = 0, MaxValue = 10000000,
				DefaultWarningValue = 1000, DefaultCriticalValue = 5000, DoNotifications = true, DefaultMessageID = 0, AlertEnabledDefault = true });
		}

		/// <summary>
		/// Reads the aggregate "_Total" row of the Databases object instead of one row per
		/// database, so it yields a single value.
		/// </summary>
		protected void Init_Metric_SQL_ActiveTransactions_Total()
		{
			Objects.SPMetricInfo aMetricInfo = new Objects.SPMetricInfo();
			aMetricInfo.Metric = 31114;
			aMetricInfo.Name = "Active Transactions/Total (Count)";
			aMetricInfo.Url = "http://www.product.example/"; 
			// The category is "SQL Server" because the value covers the whole instance rather than
			// one database.
			aMetricInfo.Category = "SQL Server";
			aMetricInfo.Rank = 50;
			aMetricInfo.Description = "Total number of active transactions for a SQL Server instance on the SharePoint Server.";
			aMetricInfo.IsWMICounter = true;			
			aMetricInfo.CounterType = 4260864; // (from stats help - COUNTER & DISPLAY_NOSHOW)
			aMetricInfo.WMIObjectName = "Win32_PerfFormattedData_?Databases";
			aMetricInfo.WMIObjectCounter = "ActiveTransactions";
			// Turning off gather-all makes the single named instance below the only one read; this
			// is the same "_Total" row that the per-database metrics exclude.
			aMetricInfo.WMIGatherAllInstances = false;
            aMetricInfo.WMIObjectInstance = "_Total";
            aMetricInfo.IsDynamicWMI = true;
			aMetricInfo.DynamicWMIFunction = "GetSQLServerInstances";
			aMetricInfo.WMIInstanceNameRegEx = "^";
			aMetricInfo.DisplayDecimalPlaces = 0;
			Service.Helpers.RepositoryHelper.AddSPMetricInfo(aMetricInfo);

			Service.Helpers.RepositoryHelper.AddSPMetricGroupTie(aMetricInfo.Metric, 1);
			Service.Helpers.RepositoryHelper.AddSPMetricGroupTie(aMetricInfo.Metric, 12);
			Service.Helpers.RepositoryHelper.AddSPMetricGroupTie(aMetricInfo.Metric, 19);
			Service.Helpers.RepositoryHelper.AddSPMetricGroupTie(aMetricInfo.Metric, 22);

			Service.Helpers.RepositoryHelper.AddSPMetricMetaDataMessage(new Objects.SPMetricMetaDataMessage() { Metric = aMetricInfo.Metric, MessageID = 0, EventID = 0, 
				HeaderTemplate = "SQL Active Transactions is {1} for Instance {2}",
				BodyTemplate = "SharePoint Server {0} - SQL Server instance {2} Active Transactions count is {1}.",
				TodoTemplate = "SQL Server Active Transactions is {1} in SQL Server instance {2} on server {0}" });

			// Notifications and alerts are both off by default here, though warning and critical
			// values are still stored; all three "_Total" metrics that follow use the same off
			// settings.
			Service.Helpers.RepositoryHelper.AddSPMetricMetaData_NoUpdate(new Objects.SPMetricMetaData() { Metric = aMetricInfo.Metric, MinValue = 0, MaxValue = 10000000,
				DefaultWarningValue = 10000, DefaultCriticalValue = 50000, DoNotifications = false, DefaultMessageID = 0, AlertEnabledDefault = false });
		}

		/// <summary>
		/// Instance-wide counterpart for data file size, reading DataFilesSizeKB from the aggregate
		/// "_Total" row.
		/// </summary>
		protected void Init_Metric_SQL_DataFilesSize_Total()
		{
			Objects.SPMetricInfo aMetricInfo = new Objects.SPMetricInfo();
			aMetricInfo.Metric = 31115;
			aMetricInfo.Name = "Data Files Size/Total (KB)";
			aMetricInfo.Url = "http://www.product.example/"; 
			aMetricInfo.Category = "SQL Server";
			aMetricInfo.Rank = 50;
			aMetricInfo.Description = "Total Size of the data files for a SQL Server instance on the SharePoint Server.";
			aMetricInfo.IsWMICounter = true;			
			aMetricInfo.CounterType = 4260864; // (from stats help - COUNTER & DISPLAY_NOSHOW)
			aMetricInfo.WMIObjectName = "Win32_PerfFormattedData_?Databases";
			aMetricInfo.WMIObjectCounter = "DataFilesSizeKB";
			aMetricInfo.WMIGatherAllInstances = false;
            aMetricInfo.WMIObjectInstance = "_Total";
			aMetricInfo.IsDynamicWMI = true;
			aMetricInfo.DynamicWMIFunction = "GetSQLServerInstances";
			aMetricInfo.WMIInstanceNameRegEx = "^";
			aMetricInfo.DisplayDecimalPlaces = 0;

			Service.Helpers.RepositoryHelper.AddSPMetricInfo(aMetricInfo);

			Service.Helpers.RepositoryHelper.AddSPMetricGroupTie(aMetricInfo.Metric, 1);
			Service.Helpers.RepositoryHelper.AddSPMetricGroupTie(aMetricInfo.Metric, 12);
			Service.Helpers.RepositoryHelper.AddSPMetricGroupTie(aMetricInfo.Metric, 19);
			Service.Helpers.RepositoryHelper.AddSPMetricGroupTie(aMetricInfo.Metric, 22);

			Service.Helpers.RepositoryHelper.AddSPMetricMetaDataMessage(new Objects.SPMetricMetaDataMessage() { Metric = aMetricInfo.Metric, MessageID = 0, EventID = 0, 
				HeaderTemplate = "SQL Data Files Size is {1} KB for Instance {2}",
				BodyTemplate = "SharePoint Server {0} - SQL Server instance {2} Data Files Size is {1} KB.",
				TodoTemplate = "SQL Server Data Files Size is {1} for SQL Server instance {2} on Server {0}" });

			// The KB thresholds match those of the log size metrics, so warning starts near 976.6
			// MB and critical near 4.77 GB.
			Service.Helpers.RepositoryHelper.AddSPMetricMetaData_NoUpdate(new Objects.SPMetricMetaData() { Metric = aMetricInfo.Metric, MinValue = 0, MaxValue = 10000000,
				DefaultWarningValue = 1000000, DefaultCriticalValue = 5000000, DoNotifications = false, DefaultMessageID = 0, AlertEnabledDefault = false });
		}

		/// <summary>
		/// Instance-wide counterpart to metric 31083: the same LogFilesSizeKB counter, read from
		/// the single "_Total" row instead of from each database.
		/// </summary>
		protected void Init_Metric_SQL_LogFilesSize_Total()
		{
			Objects.SPMetricInfo aMetricInfo = new Objects.SPMetricInfo();
			aMetricInfo.Metric = 31116;
			aMetricInfo.Name = "Log Files Size/Total (KB)";
			aMetricInfo.Url = "http://www.product.example/"; 
			aMetricInfo.Category = "SQL Server";
			aMetricInfo.Rank = 50;
			aMetricInfo.Description = "Total Size of the log files for a SQL Server instance on the SharePoint Server.";
			aMetricInfo.IsWMICounter = true;			
			aMetricInfo.CounterType = 4260864; // (from stats help - COUNTER & DISPLAY_NOSHOW)
			aMetricInfo.WMIObjectName = "Win32_PerfFormattedData_?Databases";
			aMetricInfo.WMIObjectCounter = "LogFilesSizeKB";
			aMetricInfo.WMIGatherAllInstances = false;
            aMetricInfo.WMIObjectInstance = "_Total";
			aMetricInfo.IsDynamicWMI = true;
			aMetricInfo.DynamicWMIFunction = "GetSQLServerInstances";
			aMetricInfo.WMIInstanceNameRegEx = "^";
			aMetricInfo.DisplayDecimalPlaces = 0;
			Service.Helpers.RepositoryHelper.AddSPMetricInfo(aMetricInfo);

			Service.Helpers.RepositoryHelper.AddSPMetricGroupTie(aMetricInfo.Metric, 1);
			Service.Helpers.RepositoryHelper.AddSPMetricGroupTie(aMetricInfo.Metric, 12);
			Service.Helpers.RepositoryHelper.AddSPMetricGroupTie(aMetricInfo.Metric, 19);
			Service.Helpers.RepositoryHelper.AddSPMetricGroupTie(aMetricInfo.Metric, 22);

			Service.Helpers.RepositoryHelper.AddSPMetricMetaDataMessage(new Objects.SPMetricMetaDataMessage() { Metric = aMetricInfo.Metric, MessageID = 0, EventID = 0, 
				HeaderTemplate = "SQL Log Files Size is {1} KB for Instance {2}",
				BodyTemplate = "SharePoint Server {0} - SQL Server instance {2} Log Files Size is {1} KB.",
				TodoTemplate = "SQL Server Log Files Size is {1} for SQL Server instance {2} on Server {0}" });

			// Same thresholds as metric 31083, but with notifications and alerting off by default.
			Service.Helpers.RepositoryHelper.AddSPMetricMetaData_NoUpdate(new Objects.SPMetricMetaData() { Metric = aMetricInfo.Metric, MinValue = 0, MaxValue = 10000000,
				DefaultWarningValue = 1000000, DefaultCriticalValue = 5000000, DoNotifications = false, DefaultMessageID = 0, AlertEnabledDefault = false });
		}

		/// <summary>
		/// Instance-wide counterpart to metric 31084, reading TransactionsPersec from the "_Total"
		/// row, with DisplayDecimalPlaces left unset as in 31084.
		/// </summary>
		protected void Init_Metric_SQL_TransactionsPerSec_Total()
		{
			Objects.SPMetricInfo aMetricInfo = new Objects.SPMetricInfo();
			aMetricInfo.Metric = 31117;
			aMetricInfo.Name = "Transactions Per Second/Total (Count)";
			aMetricInfo.Url = "http://www.product.example/"; 
			aMetricInfo.Category = "SQL Server";
			aMetricInfo.Rank = 50;
			aMetricInfo.Description = "Total Transactions per second for a SQL Server instance on the SharePoint Server.";
			aMetricInfo.IsWMICounter = true;			
			aMetricInfo.CounterType = 4260864; // (from stats help - COUNTER & DISPLAY_NOSHOW)
			aMetricInfo.WMIObjectName = "Win32_PerfFormattedData_?Databases";
			aMetricInfo.WMIObjectCounter = "TransactionsPersec";
			aMetricInfo.WMIGatherAllInstances = false;
            aMetricInfo.WMIObjectInstance = "_Total";
			aMetricInfo.IsDynamicWMI = true;
			aMetricInfo.DynamicWMIFunction = "GetSQLServerInstances";
			aMetricInfo.WMIInstanceNameRegEx = "^";
			Service.Helpers.RepositoryHelper.AddSPMetricInfo(aMetricInfo);

			Service.Helpers.RepositoryHelper.AddSPMetricGroupTie(aMetricInfo.Metric, 1);
			Service.Helpers.RepositoryHelper.AddSPMetricGroupTie(aMetricInfo.Metric, 12);
			Service.Helpers.RepositoryHelper.AddSPMetricGroupTie(aMetricInfo.Metric, 19);
			Service.Helpers.RepositoryHelper.AddSPMetricGroupTie(aMetricInfo.Metric, 22);

			Service.Helpers.RepositoryHelper.AddSPMetricMetaDataMessage(new Objects.SPMetricMetaDataMessage() { Metric = aMetricInfo.Metric, MessageID = 0, EventID = 0, 
				HeaderTemplate = "SQL Transactions per second is {1} for Instance {2}",
				BodyTemplate = "SharePoint Server {0} - SQL Server instance {2} transactions is {1}/s.",
				TodoTemplate = "SQL Server Transactions per second is {1} for SQL Server instance {2} on Server {0}" });

			// Thresholds of 1000 and 5000 per second mirror metric 31084, with notifications and
			// alerts off by default.
			Service.Helpers.RepositoryHelper.AddSPMetricMetaData_NoUpdate(new Objects.SPMetricMetaData() { Metric = aMetricInfo.Metric, MinValue = 0, MaxValue = 10000000,
				DefaultWarningValue = 1000, DefaultCriticalValue = 5000, DoNotifications = false, DefaultMessageID = 0, AlertEnabledDefault = false });
		}

		/// <summary>
		/// Reads from the GeneralStatistics object instead of Databases.
		/// </summary>
		protected void Init_Metric_SQL_UserConnections()
		{
			Objects.SPMetricInfo aMetricInfo = new Objects.SPMetricInfo();
			aMetricInfo.Metric = 31087;
			aMetricInfo.Name = "User Connections (Count)";
			aMetricInfo.Url = "http://www.product.example/"; 
			aMetricInfo.Category = "SQL Server";
			aMetricInfo.Rank = 50;
			aMetricInfo.Description = "User Connections in SQL Server on the SharePoint Server.";
			aMetricInfo.IsWMICounter = true;			
			aMetricInfo.CounterType = 4260864; // (from stats help - COUNTER & DISPLAY_NOSHOW)
			aMetricInfo.WMIObjectName = "Win32_PerfFormattedData_?GeneralStatistics";
			aMetricInfo.WMIObjectCounter = "UserConnections";
			aMetricInfo.WMIGatherAllInstances = false;
			// Here the instance name is left empty and WMIInstanceNameOverride supplies "_Total",
			// whereas the Databases totals put "_Total" directly in WMIObjectInstance.
			aMetricInfo.WMIObjectInstance = "";
			aMetricInfo.WMIInstanceNameOverride = "_Total";
			aMetricInfo.IsDynamicWMI = true;
			aMetricInfo.DynamicWMIFunction = "GetSQLServerInstances";
			// "^.*$" matches any instance name that has no line break, so like "^" it accepts
			// every name.
			aMetricInfo.WMIInstanceNameRegEx = "^.*$";
			aMetricInfo.DisplayDecimalPlaces = 0;
			Service.Helpers.RepositoryHelper.AddSPMetricInfo(aMetricInfo);

			Service.Helpers.RepositoryHelper.AddSPMetricGroupTie(aMetricInfo.Metric, 1);
			Service.Helpers.RepositoryHelper.AddSPMetricGroupTie(aMetricInfo.Metric, 12);
			Service.Helpers.RepositoryHelper.AddSPMetricGroupTie(aMetricInfo.Metric, 19);
			Service.Helpers.RepositoryHelper.AddSPMetricGroupTie(aMetricInfo.Metric, 22);

			Service.Helpers.RepositoryHelper.AddSPMetricMetaDataMessage(new Objects.SPMetricMetaDataMessage() { Metric = aMetricInfo.Metric, MessageID = 0, EventID = 0, 
				HeaderTemplate = "SQL User Connections is {1} for Instance {2}",
				BodyTemplate = "SharePoint Server {0} - Instance {2} user connections is {1}.",
				TodoTemplate = "SQL Server User Connections is {1} for Instance {2} on Server {0}" });

			// Unlike the instance-wide Databases totals, this metric has notifications and
			// alerting on by default, with warning at 1000 and critical at 5000 connections.
			Service.Helpers.RepositoryHelper.AddSPMetricMetaData_NoUpdate(new Objects.SPMetricMetaData() { Metric = aMetricInfo.Metric, MinValue = 0, MaxValue = 10000000,
				DefaultWarningValue = 1000, DefaultCriticalValue = 5000, DoNotifications = true, DefaultMessageID = 0, AlertEnabledDefault = true });
		}

		/// <summary>
		/// Uses the same GeneralStatistics instance settings as the user connections metric but
		/// reads LoginsPersec, and it leaves DisplayDecimalPlaces unset.
		/// </summary>
		protected void Init_Metric_SQL_LoginsPerSec()
		{
			Objects.SPMetricInfo aMetricInfo = new Objects.SPMetricInfo();
			aMetricInfo.Metric = 31088;
			aMetricInfo.Name = "Logins Per Second (Count)";
			aMetricInfo.Url = "http://www.product.example/"; 
			aMetricInfo.Category = "SQL Server";
			aMetricInfo.Rank = 50;
			aMetricInfo.Description = "Logins per second in SQL Server on the SharePoint Server.";
			aMetricInfo.IsWMICounter = true;			
			aMetricInfo.CounterType = 4260864; // (from stats help - COUNTER & DISPLAY_NOSHOW)
			// This object name is a PerfRawData name, while the user connections metric uses a
			// PerfFormattedData name for the same GeneralStatistics object.
			aMetricInfo.WMIObjectName = "Win32_PerfRawData_?GeneralStatistics";
			aMetricInfo.WMIObjectCounter = "LoginsPersec";
			aMetricInfo.WMIGatherAllInstances = false;
			aMetricInfo.WMIObjectInstance = "";
			aMetricInfo.WMIInstanceNameOverride = "_Total";
			aMetricInfo.IsDynamicWMI = true;
			aMetricInfo.DynamicWMIFunction = "GetSQLServerInstances";
			aMetricInfo.WMIInstanceNameRegEx = "^.*$";
			Service.Helpers.RepositoryHelper.AddSPMetricInfo(aMetricInfo);

			Service.Helpers.RepositoryHelper.AddSPMetricGroupTie(aMetricInfo.Metric, 1);
			Service.Helpers.RepositoryHelper.AddSPMetricGroupTie(aMetricInfo.Metric, 12);
			Service.Helpers.RepositoryHelper.AddSPMetricGroupTie(aMetricInfo.Metric, 19);
			Service.Helpers.RepositoryHelper.AddSPMetricGroupTie(aMetricInfo.Metric, 22);

			Service.Helpers.RepositoryHelper.AddSPMetricMetaDataMessage(new Objects.SPMetricMetaDataMessage() { Metric = aMetricInfo.Metric, MessageID = 0, EventID = 0, 
				HeaderTemplate = "SQL Logins Per Second is {1} for Instance {2}",
				BodyTemplate = "SharePoint Server {0} - Instance {2} logins per second is {1}.",
				TodoTemplate = "SQL Server Logins Per Second is {1} for Instance {2} on Server {0}" });

			// Warning at 250 and critical at 500 per second, so critical is twice the warning
			// level, a narrower gap than the fivefold spread of the transaction metrics.
			Service.Helpers.RepositoryHelper.AddSPMetricMetaData_NoUpdate(new Objects.SPMetricMetaData() { Metric = aMetricInfo.Metric, MinValue = 0, MaxValue = 10000000,
				DefaultWarningValue = 250, DefaultCriticalValue = 500, DoNotifications = true, DefaultMessageID = 0, AlertEnabledDefault = true });
		}

		/// <summary>
		/// Mirrors the logins method: the same raw GeneralStatistics object, instance settings and
		/// thresholds, differing only in the counter name and message text.
		/// </summary>
		protected void Init_Metric_SQL_LogoutsPerSec()
		{
			Objects.SPMetricInfo aMetricInfo = new Objects.SPMetricInfo();
			aMetricInfo.Metric = 31089;
			aMetricInfo.Name = "Logouts Per Second (Count)";
			aMetricInfo.Url = "http://www.product.example/"; 
			aMetricInfo.Category = "SQL Server";
			aMetricInfo.Rank = 50;
			aMetricInfo.Description = "Logouts per second in SQL Server on the SharePoint Server.";
			aMetricInfo.IsWMICounter = true;			
			aMetricInfo.CounterType = 4260864; // (from stats help - COUNTER & DISPLAY_NOSHOW)
			aMetricInfo.WMIObjectName = "Win32_PerfRawData_?GeneralStatistics";
			aMetricInfo.WMIObjectCounter = "LogoutsPersec";
			aMetricInfo.WMIGatherAllInstances = false;
			aMetricInfo.WMIObjectInstance = "";
			aMetricInfo.WMIInstanceNameOverride = "_Total";
			aMetricInfo.IsDynamicWMI = true;
			aMetricInfo.DynamicWMIFunction = "GetSQLServerInstances";
			aMetricInfo.WMIInstanceNameRegEx = "^.*$";
			Service.Helpers.RepositoryHelper.AddSPMetricInfo(aMetricInfo);

			Service.Helpers.RepositoryHelper.AddSPMetricGroupTie(aMetricInfo.Metric, 1);
			Service.Helpers.RepositoryHelper.AddSPMetricGroupTie(aMetricInfo.Metric, 12);
			Service.Helpers.RepositoryHelper.AddSPMetricGroupTie(aMetricInfo.Metric, 19);
			Service.Helpers.RepositoryHelper.AddSPMetricGroupTie(aMetricInfo.Metric, 22);

			Service.Helpers.RepositoryHelper.AddSPMetricMetaDataMessage(new Objects.SPMetricMetaDataMessage() { Metric = aMetricInfo.Metric, MessageID = 0, EventID = 0, 
				HeaderTemplate = "SQL Logouts Per Second is {1} for Instance {2}",
				BodyTemplate = "SharePoint Server {0} - Instance {2} logouts per second is {1}.",
				TodoTemplate = "SQL Server Logouts Per Second is {1} for Instance {2} on Server {0}" });

			// Thresholds and alert defaults are identical to the logins metric, 250 and 500.
			Service.Helpers.RepositoryHelper.AddSPMetricMetaData_NoUpdate(new Objects.SPMetricMetaData() { Metric = aMetricInfo.Metric, MinValue = 0, MaxValue = 10000000,
				DefaultWarningValue = 250, DefaultCriticalValue = 500, DoNotifications = true, DefaultMessageID = 0, AlertEnabledDefault = true });
		}

		/// <summary>
		/// Reads the "_Total" row of the Locks object, combining the direct WMIObjectInstance form
		/// of the Databases totals with the "^.*$" pattern of the GeneralStatistics metrics.
		/// </summary>
		protected void Init_Metric_SQL_LockRequestsPerSec()
		{
			Objects.SPMetricInfo aMetricInfo = new Objects.SPMetricInfo();
			aMetricInfo.Metric = 31090;
			aMetricInfo.Name = "Lock Requests Per Second (Count)";
			aMetricInfo.Url = "http://www.product.example/"; 
			aMetricInfo.Category = "SQL Server";
			aMetricInfo.Rank = 50;
			aMetricInfo.Description = "Lock Requests per second in SQL Server on the SharePoint Server.";
			aMetricInfo.IsWMICounter = true;			
			aMetricInfo.CounterType = 4260864; // (from stats help - COUNTER & DISPLAY_NOSHOW)
			// Like the login metrics, this uses a PerfRawData object name.
			aMetricInfo.WMIObjectName = "Win32_PerfRawData_?Locks";
			aMetricInfo.WMIObjectCounter = "LockRequestsPersec";
			aMetricInfo.WMIGatherAllInstances = false;
			aMetricInfo.WMIObjectInstance = "_Total";
			aMetricInfo.IsDynamicWMI = true;
			aMetricInfo.DynamicWMIFunction = "GetSQLServerInstances";
			aMetricInfo.WMIInstanceNameRegEx = "^.*$";
			Service.Helpers.RepositoryHelper.AddSPMetricInfo(aMetricInfo);

			Service.Helpers.RepositoryHelper.AddSPMetricGroupTie(aMetricInfo.Metric, 1);
			Service.Helpers.RepositoryHelper.AddSPMetricGroupTie(aMetricInfo.Metric, 12);
			Service.Helpers.RepositoryHelper.AddSPMetricGroupTie(aMetricInfo.Metric, 19);
			Service.Helpers.RepositoryHelper.AddSPMetricGroupTie(aMetricInfo.Metric, 22);

			Service.Helpers.RepositoryHelper.AddSPMetricMetaDataMessage(new Objects.SPMetricMetaDataMessage() { Metric = aMetricInfo.Metric, MessageID = 0, EventID = 0, 
				HeaderTemplate = "SQL Lock Requests Per Second is {1} for Instance {2}",
				BodyTemplate = "SharePoint Server {0} - SQL Server lock requests per second is {1}.",
				TodoTemplate = "SQL Server Lock Requests Per Second is {1} on Server {0}" });

			// Notifications are on while alerting is off by default, a mix found only in the two
			// lock metrics; the warning default is 100 and the critical default is 500 per second.
			Service.Helpers.RepositoryHelper.AddSPMetricMetaData_NoUpdate(new Objects.SPMetricMetaData() { Metric = aMetricInfo.Metric, MinValue = 0, MaxValue = 10000000,
				DefaultWarningValue = 100, DefaultCriticalValue = 500, DoNotifications = true, DefaultMessageID = 0, AlertEnabledDefault = false });
		}

		/// <summary>
		/// Same shape as the lock requests method, reading LockWaitsPersec from the same "_Total"
		/// row of the Locks object.
		/// </summary>
		protected void Init_Metric_SQL_LockWaitsPerSec()
		{
			Objects.SPMetricInfo aMetricInfo = new Objects.SPMetricInfo();
			aMetricInfo.Metric = 31091;
			aMetricInfo.Name = "Lock Waits Per Second (Count)";
			aMetricInfo.Url = "http://www.product.example/"; 
			aMetricInfo.Category = "SQL Server";
			aMetricInfo.Rank = 50;
			aMetricInfo.Description = "Lock Waits per second in SQL Server on the SharePoint Server.";
			aMetricInfo.IsWMICounter = true;			
			aMetricInfo.CounterType = 4260864; // (from stats help - COUNTER & DISPLAY_NOSHOW)
			aMetricInfo.WMIObjectName = "Win32_PerfRawData_?Locks";
			aMetricInfo.WMIObjectCounter = "LockWaitsPersec";
			aMetricInfo.WMIGatherAllInstances = false;
			aMetricInfo.WMIObjectInstance = "_Total";
			aMetricInfo.IsDynamicWMI = true;
			aMetricInfo.DynamicWMIFunction = "GetSQLServerInstances";
			aMetricInfo.WMIInstanceNameRegEx = "^.*$";
			Service.Helpers.RepositoryHelper.AddSPMetricInfo(aMetricInfo);

			Service.Helpers.RepositoryHelper.AddSPMetricGroupTie(aMetricInfo.Metric, 1);
			Service.Helpers.RepositoryHelper.AddSPMetricGroupTie(aMetricInfo.Metric, 12);
			Service.Helpers.RepositoryHelper.AddSPMetricGroupTie(aMetricInfo.Metric, 19);
			Service.Helpers.RepositoryHelper.AddSPMetricGroupTie(aMetricInfo.Metric, 22);

			// As in the lock requests messages, the instance placeholder {2} appears only in the
			// header template.
			Service.Helpers.RepositoryHelper.AddSPMetricMetaDataMessage(new Objects.SPMetricMetaDataMessage() { Metric = aMetricInfo.Metric, MessageID = 0, EventID = 0, 
				HeaderTemplate = "SQL Lock Waits Per Second is {1} for Instance {2}",
				BodyTemplate = "SharePoint Server {0} - SQL Server lock waits per second is {1}.",
				TodoTemplate = "SQL Server Lock waits Per Second is {1} on Server {0}" });

			// Uses the same thresholds and the same on-and-off default mix as the lock requests
			// metric.
			Service.Helpers.RepositoryHelper.AddSPMetricMetaData_NoUpdate(new Objects.SPMetricMetaData() { Metric = aMetricInfo.Metric, MinValue = 0, MaxValue = 10000000,
				DefaultWarningValue = 100, DefaultCriticalValue = 500, DoNotifications = true, DefaultMessageID = 0, AlertEnabledDefault = false });
		}

	}
}
