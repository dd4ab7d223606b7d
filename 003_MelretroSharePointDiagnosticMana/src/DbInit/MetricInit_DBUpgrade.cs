/*
 * Registers a set of SQL Server metric definitions with the repository, one protected method per
 * metric in this part of the partial MetricInit class. Each method runs the same steps in the same
 * order: it fills an SPMetricInfo that says how the value is collected, stores it with
 * AddSPMetricInfo, ties its id to groups 1, 12, 19 and 22, and then stores one message template
 * set and one threshold record under that same id. Values come from one of three kinds of source.
 * Two metrics read a WMI performance counter resolved through a named instance function. Seven run
 * a named dynamic SQL function and pick a result column, sometimes also a row. The two database
 * Boolean metrics set neither the WMI nor the dynamic SQL flag. The methods share no fields; each
 * builds its own objects and hands them to RepositoryHelper, which is the only shared target.
 */
using System;

namespace Melretro.SharePoint.DiagnosticManager.CoreServices.DbInit
{
    public partial class MetricInit
    {
        /// <summary>
        /// Init SQL Metric 31092 - Number Of Deadlocks Per Second
        /// </summary>
        protected void Init_Metric_SQL_NumberDeadlocksPerSec()
        {
            // The id 31092 is cast to ushort, so it must stay at or below 65535. Every later call
            // in this method reads it back through info.Metric, so this one assignment links the
            // group ties, the message and the threshold record to the definition.
            Objects.SPMetricInfo info = new Objects.SPMetricInfo();
            info.Metric = (ushort)31092;
            info.Name = "Number of Deadlocks Per Second (Count)";
            info.Url = "http://www.diagtool.example/";
            info.Category = "SQL Server";
            info.Rank = (ushort)50;
            info.Description = "Deadlocks per second in SQL Server on the SharePoint Server.";
            // This metric is read from WMI. WMIObjectName and WMIObjectCounter name the raw
            // performance data class and the property to read from it. CounterType is stored
            // exactly as given, and the latch-waits method below uses the same value.
            info.IsWMICounter = true;
            info.CounterType = 4260864u;
            info.WMIObjectName = "Win32_PerfRawData_?Locks";
            info.WMIObjectCounter = "NumberofDeadlocksPersec";
            // WMIGatherAllInstances is false here, and the instance is named through
            // WMIObjectInstance as "_Total". The latch-waits method fills different fields for the
            // same name: it leaves WMIObjectInstance empty and puts "_Total" in
            // WMIInstanceNameOverride, so keep each method's pair as it is when editing either
            // one.
            info.WMIGatherAllInstances = false;
            info.WMIObjectInstance = "_Total";
            // The dynamic instance function is named by the string "GetSQLServerInstances" rather
            // than by reference, so the compiler cannot catch a misspelling. The regex "^.*$"
            // matches any instance name, including an empty one, so as written it filters no
            // instance out.
            info.IsDynamicWMI = true;
            info.DynamicWMIFunction = "GetSQLServerInstances";
            info.WMIInstanceNameRegEx = "^.*$";

            // The definition is stored before the ties, the message and the threshold record, and
            // all three refer back to info.Metric. Going by the templates' wording, {0} is the
            // server, {1} the value and {2} the instance. MessageID 0 in the message matches
            // DefaultMessageID 0 in the threshold record. The thresholds give a range of 0 to
            // 10000000, with warning 1 and critical 5. ThresholdIsUpperLimit is not set, so it
            // keeps whatever SPMetricMetaData defaults to.
            CoreServices.Service.Helpers.RepositoryHelper.AddSPMetricInfo(info);

            // Apply the metric to common metric groups.
            // 1, All
            // 12, SQL Server
            // 19, SP Health
            // 22, SQL Server Overview
            CoreServices.Service.Helpers.RepositoryHelper.AddSPMetricGroupTie(info.Metric, 1);   // All
            CoreServices.Service.Helpers.RepositoryHelper.AddSPMetricGroupTie(info.Metric, 12); // SQL Server
            CoreServices.Service.Helpers.RepositoryHelper.AddSPMetricGroupTie(info.Metric, 19); // SP Health
            CoreServices.Service.Helpers.RepositoryHelper.AddSPMetricGroupTie(info.Metric, 22); // SQL Server Overview

            // Init the messages
            CoreServices.Service.Helpers.RepositoryHelper.AddSPMetricMetaDataMessage(
                new Objects.SPMetricMetaDataMessage()
                {
                    Metric = info.Metric,
                    MessageID = 0,
                    EventID = 0,
                    HeaderTemplate = "SQL Deadlocks Per Second is {1} for Instance {2}",
                    BodyTemplate = "SharePoint Server {0} - SQL Server deadlocks per second is {1}.",
                    TodoTemplate = "SQL Server Deadlocks Per Second is {1} on Server {0}"
                }
            );

            // Init metric meta data
            CoreServices.Service.Helpers.RepositoryHelper.AddSPMetricMetaData_NoUpdate(

                new Objects.SPMetricMetaData()
                {
                    Metric = info.Metric,   // Metric
                    MinValue = 0,           // MinValue
                    MaxValue = 10000000,       // MaxValue
                    DefaultWarningValue = 1,  // Default Warning
                    DefaultCriticalValue = 5, // Default Critical
                    DoNotifications = true,     // DoNotifications,
                    DefaultMessageID = 0,       // Default MessageID,
                    AlertEnabledDefault = true, // AlertEnabledDefault,
                }
            );

        }

        /// <summary>
        /// Init SQL Metric 31093 - Latch Waits Per Second
        /// </summary>
        protected void Init_Metric_SQL_LatchWaitsPerSec()
        {
            // This method follows the deadlock method step for step under id 31093. It differs
            // only in the WMI class and counter, in how "_Total" is supplied, in the template
            // wording, and in the default thresholds.
            Objects.SPMetricInfo info = new Objects.SPMetricInfo();
            info.Metric = (ushort)31093;
            info.Name = "Latch Waits Per Second (Count)";
            info.Url = "http://www.diagtool.example/";
            info.Category = "SQL Server";
            info.Rank = (ushort)50;
            info.Description = "Latch Waits per second in SQL Server on the SharePoint Server.";
            info.IsWMICounter = true;
            // CounterType is the same value the deadlock metric uses, and both metrics are counts
            // per second. Change it only together with the counter it describes.
            info.CounterType = 4260864u;
            info.WMIObjectName = "Win32_PerfRawData_?Latches";
            info.WMIObjectCounter = "LatchWaitsPersec";
            info.WMIGatherAllInstances = false;
            // WMIObjectInstance is set to an empty string while WMIInstanceNameOverride carries
            // "_Total". Whatever reads these fields sees both, so clearing either one changes
            // which instance name this metric ends up with.
            info.WMIObjectInstance = "";
            info.WMIInstanceNameOverride = "_Total";
            info.IsDynamicWMI = true;
            info.DynamicWMIFunction = "GetSQLServerInstances";
            info.WMIInstanceNameRegEx = "^.*$";
            // The thresholds below set warning 100 and critical 500 within a range of 0 to
            // 10000000. That puts both defaults far above the deadlock metric's 1 and 5, while the
            // group ties and message layout stay the same. As in the deadlock method,
            // ThresholdIsUpperLimit is left unset.
            CoreServices.Service.Helpers.RepositoryHelper.AddSPMetricInfo(info);

            // Apply the metric to common metric groups.
            // 1, All
            // 12, SQL Server
            // 19, SP Health
            // 22, SQL Server Overview
            CoreServices.Service.Helpers.RepositoryHelper.AddSPMetricGroupTie(info.Metric, 1);   // All
            CoreServices.Service.Helpers.RepositoryHelper.AddSPMetricGroupTie(info.Metric, 12); // SQL Server
            CoreServices.Service.Helpers.RepositoryHelper.AddSPMetricGroupTie(info.Metric, 19); // SP Health
            CoreServices.Service.Helpers.RepositoryHelper.AddSPMetricGroupTie(info.Metric, 22); // SQL Server Overview

            // Init the messages
            CoreServices.Service.Helpers.RepositoryHelper.AddSPMetricMetaDataMessage(
                new Objects.SPMetricMetaDataMessage()
                {
                    Metric = info.Metric,
                    MessageID = 0,
                    EventID = 0,
                    HeaderTemplate = "SQL Latch Waits Per Second is {1} for Instance {2}",
                    BodyTemplate = "SharePoint Server {0} - SQL Server latch waits per second is {1}.",
                    TodoTemplate = "SQL Server Latch Waits Per Second is {1} on Server {0}"
                }
            );

            // Init metric meta data
            CoreServices.Service.Helpers.RepositoryHelper.AddSPMetricMetaData_NoUpdate(

                new Objects.SPMetricMetaData()
                {
                    Metric = info.Metric,   // Metric
                    MinValue = 0,           // MinValue
                    MaxValue = 10000000,       // MaxValue
                    DefaultWarningValue = 100, // Default Warning
                    DefaultCriticalValue = 500, // Default Critical
                    DoNotifications = true,     // DoNotifications,
                    DefaultMessageID = 0,       // Default MessageID,
                    AlertEnabledDefault = true, // AlertEnabledDefault,
                }
            );
        }

        /// <summary>
        /// Defines metric 31126 from a dynamic SQL source instead of WMI. The templates add a "%"
        /// after {1}, and the range of 0 to 100 matches a percentage.
        /// </summary>
        protected void Init_Metric_SQL_BufferCacheHitRatio()
        {
            Objects.SPMetricInfo info = new Objects.SPMetricInfo();
            info.Metric = (ushort)31126;
            info.Name = "Buffer Cache Hit Ratio (Percent)";
            info.Url = "http://www.diagtool.example/";
            info.Category = "SQL Server";
            info.Rank = (ushort)50;
            info.Description = "Percentage of pages that were found in the buffer pool without having to incur a read from disk.";
            // IsWMICounter is false and IsDynamicSQL is true, so none of the WMI fields are
            // filled. The value is taken from the column named by DynamicSQLColumn in the result
            // of the function named by DynamicSQLFunction. Both are plain strings that the
            // compiler cannot check.
            info.IsWMICounter = false;
            info.IsDynamicSQL = true;
            info.DynamicSQLFunction = "GetBufferCacheHitRatio";
            info.DynamicSQLColumn = "BufferCacheHitRatio";
            // Every dynamic SQL metric in this file uses DynamicSQLLevel 1. DisplayDecimalPlaces
            // is not set here, unlike the count and configuration metrics, so the ratio keeps
            // whatever default SPMetricInfo gives it.
            info.DynamicSQLLevel = 1;
            // The thresholds set ThresholdIsUpperLimit to false, and the critical default of 25
            // lies below the warning default of 75. The levels step downward as the ratio falls. A
            // value of 60, for example, is under 75 but still over 25.
            CoreServices.Service.Helpers.RepositoryHelper.AddSPMetricInfo(info);

            // Apply the metric to common metric groups.
            // 1, All
            // 12, SQL Server
            // 19, SP Health
            // 22, SQL Server Overview
            CoreServices.Service.Helpers.RepositoryHelper.AddSPMetricGroupTie(info.Metric, 1);   // All
            CoreServices.Service.Helpers.RepositoryHelper.AddSPMetricGroupTie(info.Metric, 12); // SQL Server
            CoreServices.Service.Helpers.RepositoryHelper.AddSPMetricGroupTie(info.Metric, 19); // SP Health
            CoreServices.Service.Helpers.RepositoryHelper.AddSPMetricGroupTie(info.Metric, 22); // SQL Server Overview

            // Init the messages
            CoreServices.Service.Helpers.RepositoryHelper.AddSPMetricMetaDataMessage(
                new Objects.SPMetricMetaDataMessage()
                {
                    Metric = info.Metric,
                    MessageID = 0,
                    EventID = 0,
                    HeaderTemplate = "SQL Buffer Cache Hit Ratio is {1}% for Instance {2}",
                    BodyTemplate = "SharePoint Server {0} - SQL Server buffer cache hit ratio is {1}%.",
                    TodoTemplate = "SQL Server Buffer Cache Hit Ratio is {1}% on Server {0}"
                }
            );

            // Init metric meta data
            CoreServices.Service.Helpers.RepositoryHelper.AddSPMetricMetaData_NoUpdate(

                new Objects.SPMetricMetaData()
                {
                    Metric = info.Metric,   // Metric
                    MinValue = 0,           // MinValue
                    MaxValue = 100,       // MaxValue
                    DefaultWarningValue = 75, // Default Warning
                    DefaultCriticalValue = 25, // Default Critical
                    DoNotifications = true,     // DoNotifications,
                    DefaultMessageID = 0,       // Default MessageID,
                    AlertEnabledDefault = true, // AlertEnabledDefault,
                    ThresholdIsUpperLimit = false,  // Inverted
                }
            );

        }

        /// <summary>
        /// Defines metric 31127, which is laid out like the buffer cache metric. Only the id, the
        /// text, the SQL function "GetPlanCacheHitRatio" and its column "PlanCacheHitRatio" differ,
        /// and the thresholds are again 75 and 25 with ThresholdIsUpperLimit false.
        /// </summary>
        protected void Init_Metric_SQL_CacheHitRatio()
        {
            Objects.SPMetricInfo info = new Objects.SPMetricInfo();
            info.Metric = (ushort)31127;
            info.Name = "Cache Hit Ratio (Percent)";
            info.Url = "http://www.diagtool.example/";
            info.Category = "SQL Server";
            info.Rank = (ushort)50;
            info.Description = "Ratio between cache hits and lookups.";
            info.IsWMICounter = false;
            info.IsDynamicSQL = true;
            info.DynamicSQLFunction = "GetPlanCacheHitRatio";
            // The column name must be exactly "PlanCacheHitRatio" as returned by the function
            // named above. A mismatch in either string is not visible until the values are read.
            info.DynamicSQLColumn = "PlanCacheHitRatio";
            info.DynamicSQLLevel = 1;
            // The range is 0 to 100, with warning 75, critical 25 and ThresholdIsUpperLimit false,
            // identical to metric 31126. If one ratio's thresholds are tuned, the other keeps its
            // own copy and does not follow.
            CoreServices.Service.Helpers.RepositoryHelper.AddSPMetricInfo(info);

            // Apply the metric to common metric groups.
            // 1, All
            // 12, SQL Server
            // 19, SP Health
            // 22, SQL Server Overview
            CoreServices.Service.Helpers.RepositoryHelper.AddSPMetricGroupTie(info.Metric, 1);   // All
            CoreServices.Service.Helpers.RepositoryHelper.AddSPMetricGroupTie(info.Metric, 12); // SQL Server
            CoreServices.Service.Helpers.RepositoryHelper.AddSPMetricGroupTie(info.Metric, 19); // SP Health
            CoreServices.Service.Helpers.RepositoryHelper.AddSPMetricGroupTie(info.Metric, 22); // SQL Server Overview

            // Init the messages
            CoreServices.Service.Helpers.RepositoryHelper.AddSPMetricMetaDataMessage(
                new Objects.SPMetricMetaDataMessage()
                {
                    Metric = info.Metric,
                    MessageID = 0,
                    EventID = 0,
                    HeaderTemplate = "SQL Cache Hit Ratio is {1}% for {2} for Instance {2}",
                    BodyTemplate = "SharePoint Server {0} - SQL Server cache hit ratio is {1}%.",
                    TodoTemplate = "SQL Server Cache Hit Ratio is {1}% on Server {0}"
                }
            );

            // Init metric meta data
            CoreServices.Service.Helpers.RepositoryHelper.AddSPMetricMetaData_NoUpdate(

                new Objects.SPMetricMetaData()
                {
                    Metric = info.Metric,   // Metric
                    MinValue = 0,           // MinValue
                    MaxValue = 100,       // MaxValue
                    DefaultWarningValue = 75, // Default Warning
                    DefaultCriticalValue = 25, // Default Critical
                    DoNotifications = true,     // DoNotifications,
                    DefaultMessageID = 0,       // Default MessageID,
                    AlertEnabledDefault = true, // AlertEnabledDefault,
                    ThresholdIsUpperLimit = false,  // Inverted
                }
            );
        }

        /// <summary>
        /// Defines metric 31121, a count of databases per instance, read from the "DBCount" column
        /// of the "CountDatabases" dynamic SQL function.
        /// </summary>
        protected void Init_Metric_SQL_TotalDatabases()
        {
            Objects.SPMetricInfo info = new Objects.SPMetricInfo();
            info.Metric = (ushort)31121;
            info.Name = "Total Databases (Count)";
            info.Url = "http://www.diagtool.example/";
            info.Category = "SQL Server";
            info.Rank = (ushort)50;
            info.Description = "Count of databases in this SQL Server Instance.";
            info.IsWMICounter = false;
            info.IsDynamicSQL = true;
            info.DynamicSQLFunction = "CountDatabases";
            info.DynamicSQLColumn = "DBCount";
            info.DynamicSQLLevel = 1;
            // DisplayDecimalPlaces 0 is set on this count and on the four configuration metrics
            // that follow. Neither ratio metric nor either WMI metric sets it.
            info.DisplayDecimalPlaces = 0;
            // The thresholds give a range of 0 to 1000, with warning 500 and critical 900, and
            // leave ThresholdIsUpperLimit unset. Here the critical default sits above the warning
            // default, the opposite of the two ratio metrics.
            CoreServices.Service.Helpers.RepositoryHelper.AddSPMetricInfo(info);

            // Apply the metric to common metric groups.
            // 1, All
            // 12, SQL Server
            // 19, SP Health
            // 22, SQL Server Overview
            CoreServices.Service.Helpers.RepositoryHelper.AddSPMetricGroupTie(info.Metric, 1);   // All
            CoreServices.Service.Helpers.RepositoryHelper.AddSPMetricGroupTie(info.Metric, 12); // SQL Server
            CoreServices.Service.Helpers.RepositoryHelper.AddSPMetricGroupTie(info.Metric, 19); // SP Health
            CoreServices.Service.Helpers.RepositoryHelper.AddSPMetricGroupTie(info.Metric, 22); // SQL Server Overview

            // Init the messages
            CoreServices.Service.Helpers.RepositoryHelper.AddSPMetricMetaDataMessage(
                new Objects.SPMetricMetaDataMessage()
                {
                    Metric = info.Metric,
                    MessageID = 0,
                    EventID = 0,
                    HeaderTemplate = "Database Count is {1} for Instance {2}",
                    BodyTemplate = "SharePoint Server {0} - SQL Server has {1} databases.",
                    TodoTemplate = "SQL Server has {1} databases on Server {0}"
                }
            );

            // Init metric meta data
            CoreServices.Service.Helpers.RepositoryHelper.AddSPMetricMetaData_NoUpdate(

                new Objects.SPMetricMetaData()
                {
                    Metric = info.Metric,   // Metric
                    MinValue = 0,           // MinValue
                    MaxValue = 1000,       // MaxValue
                    DefaultWarningValue = 500, // Default Warning
                    DefaultCriticalValue = 900, // Default Critical
                    DoNotifications = true,     // DoNotifications,
                    DefaultMessageID = 0,       // Default MessageID,
                    AlertEnabledDefault = true, // AlertEnabledDefault,
                }
            );
        }

        /// <summary>
        /// Defines metric 31123, the first of four metrics that run the same function,
        /// "RunSPConfigure". They differ only in which row of its result they read and in their
        /// thresholds.
        /// </summary>
        protected void Init_Metric_SQL_MaxServerMem()
        {
            Objects.SPMetricInfo info = new Objects.SPMetricInfo();
            info.Metric = (ushort)31123;
            info.Name = "Max Server Memory (MB)";
            info.Url = "http://www.diagtool.example/";
            info.Category = "SQL Server";
            info.Rank = (ushort)50;
            info.Description = "The maximum amount of memory this SQL Server Instance will use if needed.";
            info.IsWMICounter = false;
            info.IsDynamicSQL = true;
            info.DynamicSQLFunction = "RunSPConfigure";
            // All four RunSPConfigure metrics read the "value_in_use" column. DynamicSQLRowColumn
            // and DynamicSQLRowValue pick the result row whose "configuration_id" equals the given
            // text. The row value is stored as the string "1544", not as a number.
            info.DynamicSQLColumn = "value_in_use";
            info.DynamicSQLRowColumn = "configuration_id";
            info.DynamicSQLRowValue = "1544";
            info.DynamicSQLLevel = 1;
            info.DisplayDecimalPlaces = 0;
            // MaxValue is Int32.MaxValue, so the range has no practical ceiling. The defaults are
            // in megabytes, following the metric name: 16384 MB (16 × 1024, that is 16 GB) for
            // warning and 32768 MB (32 GB) for critical, with ThresholdIsUpperLimit true.
            CoreServices.Service.Helpers.RepositoryHelper.AddSPMetricInfo(info);

            // Apply the metric to common metric groups.
            // 1, All
            // 12, SQL Server
            // 19, SP Health
            // 22, SQL Server Overview
            CoreServices.Service.Helpers.RepositoryHelper.AddSPMetricGroupTie(info.Metric, 1);   // All
            CoreServices.Service.Helpers.RepositoryHelper.AddSPMetricGroupTie(info.Metric, 12); // SQL Server
            CoreServices.Service.Helpers.RepositoryHelper.AddSPMetricGroupTie(info.Metric, 19); // SP Health
            CoreServices.Service.Helpers.RepositoryHelper.AddSPMetricGroupTie(info.Metric, 22); // SQL Server Overview

            // Init the messages
            CoreServices.Service.Helpers.RepositoryHelper.AddSPMetricMetaDataMessage(
                new Objects.SPMetricMetaDataMessage()
                {
                    Metric = info.Metric,
                    MessageID = 0,
                    EventID = 0,
                    HeaderTemplate = "SQL Max Memory is {1} MB for Instance {2}",
                    BodyTemplate = "SharePoint Server {0} - SQL Server max memory is {1} MB for Instance {2}.",
                    TodoTemplate = "SharePoint Server {0} - SQL Server max memory is {1} MB."
                }
            );

            // Init metric meta data
            CoreServices.Service.Helpers.RepositoryHelper.AddSPMetricMetaData_NoUpdate(

                new Objects.SPMetricMetaData()
                {
                    Metric = info.Metric,   // Metric
                    MinValue = 0,           // MinValue
                    MaxValue = Int32.MaxValue,       // MaxValue
                    DefaultWarningValue = 16384, // Default Warning
                    DefaultCriticalValue = 32768, // Default Critical
                    DoNotifications = true,     // DoNotifications,
                    DefaultMessageID = 0,       // Default MessageID,
                    AlertEnabledDefault = true, // AlertEnabledDefault,
                    ThresholdIsUpperLimit = true,
                }
            );

        }

        /// <summary>
        /// Defines metric 31124, built from the same RunSPConfigure pattern as the max-memory
        /// metric but reading the row whose configuration_id is "1543".
        /// </summary>
        protected void Init_Metric_SQL_MinServerMem()
        {
            Objects.SPMetricInfo info = new Objects.SPMetricInfo();
            info.Metric = (ushort)31124;
            info.Name = "Min Server Memory (MB)";
            info.Url = "http://www.diagtool.example/";
            info.Category = "SQL Server";
            info.Rank = (ushort)50;
            info.Description = "Minimum amount of memory that SQL Server will keep allocated at all times.";
            info.IsWMICounter = false;
            info.IsDynamicSQL = true;
            info.DynamicSQLFunction = "RunSPConfigure";
            info.DynamicSQLColumn = "value_in_use";
            info.DynamicSQLRowColumn = "configuration_id";
            // Only this row value separates the metric from max memory. Reusing "1544" here would
            // make both metrics read the same row.
            info.DynamicSQLRowValue = "1543";
            info.DynamicSQLLevel = 1;
            info.DisplayDecimalPlaces = 0;
            // Both threshold defaults are 1, but only WarningEnabled is true and CriticalEnabled
            // is false. AlertEnabledDefault is false and ThresholdIsUpperLimit is false, so by
            // default this metric does not alert. When it is enabled, only a warning level
            // applies.
            CoreServices.Service.Helpers.RepositoryHelper.AddSPMetricInfo(info);

            // Apply the metric to common metric groups.
            // 1, All
            // 12, SQL Server
            // 19, SP Health
            // 22, SQL Server Overview
            CoreServices.Service.Helpers.RepositoryHelper.AddSPMetricGroupTie(info.Metric, 1);   // All
            CoreServices.Service.Helpers.RepositoryHelper.AddSPMetricGroupTie(info.Metric, 12); // SQL Server
            CoreServices.Service.Helpers.RepositoryHelper.AddSPMetricGroupTie(info.Metric, 19); // SP Health
            CoreServices.Service.Helpers.RepositoryHelper.AddSPMetricGroupTie(info.Metric, 22); // SQL Server Overview

            // Init the messages
            CoreServices.Service.Helpers.RepositoryHelper.AddSPMetricMetaDataMessage(
                new Objects.SPMetricMetaDataMessage()
                {
                    Metric = info.Metric,
                    MessageID = 0,
                    EventID = 0,
                    HeaderTemplate = "SQL Min Memory is {1} MB for Instance {2} MB",
                    BodyTemplate = "SharePoint Server {0} - SQL Server min memory is {1} MB for Instance {2}.",
                    TodoTemplate = "SharePoint Server {0} - SQL Server min memory is {1} MB."
                }
            );

            // Init metric meta data
            CoreServices.Service.Helpers.RepositoryHelper.AddSPMetricMetaData_NoUpdate(

                new Objects.SPMetricMetaData()
                {
                    Metric = info.Metric,   // Metric
                    MinValue = 0,           // MinValue
                    MaxValue = Int32.MaxValue,       // MaxValue
                    DefaultWarningValue = 1, // Default Warning
                    DefaultCriticalValue = 1, // Default Critical
                    WarningEnabled = true,  // Warning Enabled
                    CriticalEnabled = false, // Critical Enabled
                    DoNotifications = true,     // DoNotifications,
                    DefaultMessageID = 0,       // Default MessageID,
                    AlertEnabledDefault = false, // AlertEnabledDefault,
                    ThresholdIsUpperLimit = false, // Inverted
                }
            );

        }

        /// <summary>
        /// Defines metric 31125, which reads the RunSPConfigure row whose configuration_id is
        /// "505". The values are in bytes according to the name.
        /// </summary>
        protected void Init_Metric_SQL_NetworkPacketSize()
        {
            Objects.SPMetricInfo info = new Objects.SPMetricInfo();
            info.Metric = (ushort)31125;
            info.Name = "Network Packet Size (Bytes)";
            info.Url = "http://www.diagtool.example/";
            info.Category = "SQL Server";
            info.Rank = (ushort)50;
            info.Description = "Size of network packets this SQL Server Instance will use.";
            info.IsWMICounter = false;
            info.IsDynamicSQL = true;
            info.DynamicSQLFunction = "RunSPConfigure";
            info.DynamicSQLColumn = "value_in_use";
            info.DynamicSQLRowColumn = "configuration_id";
            // The row value "505" is the only setting that points this metric at a different
            // configuration row from its three siblings.
            info.DynamicSQLRowValue = "505";
            info.DynamicSQLLevel = 1;
            info.DisplayDecimalPlaces = 0;
            // The range is 0 to 100000, with warning 4095 and critical 2048. ThresholdIsUpperLimit
            // is true, and AlertEnabledDefault is false, so alerts are off until enabled.
            CoreServices.Service.Helpers.RepositoryHelper.AddSPMetricInfo(info);

            // Apply the metric to common metric groups.
            // 1, All
            // 12, SQL Server
            // 19, SP Health
            // 22, SQL Server Overview
            CoreServices.Service.Helpers.RepositoryHelper.AddSPMetricGroupTie(info.Metric, 1);   // All
            CoreServices.Service.Helpers.RepositoryHelper.AddSPMetricGroupTie(info.Metric, 12); // SQL Server
            CoreServices.Service.Helpers.RepositoryHelper.AddSPMetricGroupTie(info.Metric, 19); // SP Health
            CoreServices.Service.Helpers.RepositoryHelper.AddSPMetricGroupTie(info.Metric, 22); // SQL Server Overview

            // Init the messages
            CoreServices.Service.Helpers.RepositoryHelper.AddSPMetricMetaDataMessage(
                new Objects.SPMetricMetaDataMessage()
                {
                    Metric = info.Metric,
                    MessageID = 0,
                    EventID = 0,
                    HeaderTemplate = "SQL Network Packet Size is {1} for Instance {2}",
                    BodyTemplate = "SharePoint Server {0} - SQL Server network packet size is {1} for Instance {2}.",
                    TodoTemplate = "SharePoint Server {0} - SQL Server network packet size is {1}."
                }
            );

            // Init metric meta data
            CoreServices.Service.Helpers.RepositoryHelper.AddSPMetricMetaData_NoUpdate(

                new Objects.SPMetricMetaData()
                {
                    Metric = info.Metric,   // Metric
                    MinValue = 0,           // MinValue
                    MaxValue = 100000,       // MaxValue
                    DefaultWarningValue = 4095, // Default Warning
                    DefaultCriticalValue = 2048, // Default Critical
                    DoNotifications = true,     // DoNotifications,
                    DefaultMessageID = 0,       // Default MessageID,
                    AlertEnabledDefault = false, // AlertEnabledDefault,
                    ThresholdIsUpperLimit = true,
                }
            );

        }

        /// <summary>
        /// Defines metric 31086, which reads the RunSPConfigure row whose configuration_id is
        /// "109". The value is a percentage within a range of 0 to 100.
        /// </summary>
        protected void Init_Metric_SQL_FillFactor()
        {
            Objects.SPMetricInfo info = new Objects.SPMetricInfo();
            info.Metric = (ushort)31086;
            info.Name = "Default fill factor percentage (Percent)";
            info.Url = "http://www.diagtool.example/";
            info.Category = "SQL Server";
            info.Rank = (ushort)50;
            info.Description = "Default fill factor percentage this SQL Server Instance will use.";
            info.IsWMICounter = false;
            info.IsDynamicSQL = true;
            info.DynamicSQLFunction = "RunSPConfigure";
            info.DynamicSQLColumn = "value_in_use";
            info.DynamicSQLRowColumn = "configuration_id";
            // As with the other configuration metrics, the row value is a string. Changing it
            // silently redirects the metric to another row of the same result.
            info.DynamicSQLRowValue = "109";
            info.DynamicSQLLevel = 1;
            info.DisplayDecimalPlaces = 0;
            // ThresholdIsUpperLimit is false, with warning 50 above critical 40, so the levels
            // step downward as the percentage falls. AlertEnabledDefault is false. The header
            // template writes {1:} where the others write {1}.
            CoreServices.Service.Helpers.RepositoryHelper.AddSPMetricInfo(info);

            // Apply the metric to common metric groups.
            // 1, All
            // 12, SQL Server
            // 19, SP Health
            // 22, SQL Server Overview
            CoreServices.Service.Helpers.RepositoryHelper.AddSPMetricGroupTie(info.Metric, 1);   // All
            CoreServices.Service.Helpers.RepositoryHelper.AddSPMetricGroupTie(info.Metric, 12); // SQL Server
            CoreServices.Service.Helpers.RepositoryHelper.AddSPMetricGroupTie(info.Metric, 19); // SP Health
            CoreServices.Service.Helpers.RepositoryHelper.AddSPMetricGroupTie(info.Metric, 22); // SQL Server Overview

            // Init the messages
            CoreServices.Service.Helpers.RepositoryHelper.AddSPMetricMetaDataMessage(
                new Objects.SPMetricMetaDataMessage()
                {
                    Metric = info.Metric,
                    MessageID = 0,
                    EventID = 0,
                    HeaderTemplate = "SQL Fill Factor is {1:}% for Instance {2}",
                    BodyTemplate = "SharePoint Server {0} - SQL Server fill factor is {1}% for Instance {2}.",
                    TodoTemplate = "SharePoint Server {0} - SQL Server fill factor is {1}%."
                }
            );

            // Init metric meta data
            CoreServices.Service.Helpers.RepositoryHelper.AddSPMetricMetaData_NoUpdate(

                new Objects.SPMetricMetaData()
                {
                    Metric = info.Metric,   // Metric
                    MinValue = 0,           // MinValue
                    MaxValue = 100,       // MaxValue
                    DefaultWarningValue = 50, // Default Warning
                    DefaultCriticalValue = 40, // Default Critical
                    DoNotifications = true,     // DoNotifications,
                    DefaultMessageID = 0,       // Default MessageID,
                    AlertEnabledDefault = false, // AlertEnabledDefault,
                    ThresholdIsUpperLimit = false, // Inverted
                }
            );

        }

        /// <summary>
        /// Defines metric 31128, one of two database-level Boolean metrics. Its category is "SQL
        /// Server Database" rather than "SQL Server", and its templates name a database in {2}
        /// instead of an instance.
        /// </summary>
        protected void Init_Metric_SQL_IsAutoCreateStatistics()
        {
            Objects.SPMetricInfo info = new Objects.SPMetricInfo();
            info.Metric = (ushort)31128;
            info.Name = "AutoCreateStatistics (Boolean)";
            info.Url = "http://www.diagtool.example/";
            info.Category = "SQL Server Database";
            info.Rank = (ushort)50;
            // Type is set to MetricType.Boolean only on this metric and the AutoShrink metric. The
            // other nine leave Type at its default.
            info.Type = Objects.SPMetricInfo.MetricType.Boolean;
            info.Description = "Indicates whether this SQL Server Database will automatically create statistics.";
            info.IsWMICounter = false;
            // Both IsWMICounter and IsDynamicSQL are false, and no WMI or SQL fields are set. This
            // definition therefore carries no source of its own for the value.
            info.IsDynamicSQL = false;
            // The range 0 to 1 fits a Boolean. Both defaults are 1, only the warning level is
            // enabled, and AlertEnabledDefault is false, so this metric starts with alerts off.
            // ThresholdIsUpperLimit is not set.
            CoreServices.Service.Helpers.RepositoryHelper.AddSPMetricInfo(info);

            // Apply the metric to common metric groups.
            // 1, All
            // 12, SQL Server
            // 19, SP Health
            // 22, SQL Server Overview
            CoreServices.Service.Helpers.RepositoryHelper.AddSPMetricGroupTie(info.Metric, 1);   // All
            CoreServices.Service.Helpers.RepositoryHelper.AddSPMetricGroupTie(info.Metric, 12); // SQL Server
            CoreServices.Service.Helpers.RepositoryHelper.AddSPMetricGroupTie(info.Metric, 19); // SP Health
            CoreServices.Service.Helpers.RepositoryHelper.AddSPMetricGroupTie(info.Metric, 22); // SQL Server Overview

            // Init the messages
            CoreServices.Service.Helpers.RepositoryHelper.AddSPMetricMetaDataMessage(
                new Objects.SPMetricMetaDataMessage()
                {
                    Metric = info.Metric,
                    MessageID = 0,
                    EventID = 0,
                    HeaderTemplate = "AutoCreateStatistics is {1} for Server {0} Database {2}",
                    BodyTemplate = "SharePoint Server {0} - AutoCreateStatistics is {1} for database {2}.",
                    TodoTemplate = "SharePoint Server {0} - AutoCreateStatistics is {1} for database {2}."
                }
            );

            // Init metric meta data
            CoreServices.Service.Helpers.RepositoryHelper.AddSPMetricMetaData_NoUpdate(

                new Objects.SPMetricMetaData()
                {
                    Metric = info.Metric,   // Metric
                    MinValue = 0,           // MinValue
                    MaxValue = 1,       // MaxValue
                    DefaultWarningValue = 1, // Default Warning
                    DefaultCriticalValue = 1, // Default Critical
                    WarningEnabled = true,  // Warning Enabled
                    CriticalEnabled = false, // Critical Enabled
                    DoNotifications = true,     // DoNotifications,
                    DefaultMessageID = 0,       // Default MessageID,
                    AlertEnabledDefault = false, // AlertEnabledDefault,
                }
            );

        }

        /// <summary>
        /// Defines metric 31129, which is built like the AutoCreateStatistics metric. It has the
        /// same category, the same Boolean type, and neither source flag set.
        /// </summary>
        protected void Init_Metric_SQL_IsAutoShrink()
        {
            Objects.SPMetricInfo info = new Objects.SPMetricInfo();
            info.Metric = (ushort)31129;
            info.Name = "AutoShrink (Boolean)";
            info.Url = "http://www.diagtool.example/";
            info.Category = "SQL Server Database";
            info.Rank = (ushort)50;
            info.Type = Objects.SPMetricInfo.MetricType.Boolean;
            info.Description = "Indicates whether this SQL Server Database will automatically shrink itself.";
            info.IsWMICounter = false;
            info.IsDynamicSQL = false;
            // The thresholds match metric 31128: a range of 0 to 1, both defaults 1, warning
            // enabled and critical disabled. The one difference is AlertEnabledDefault, which is
            // true here, so this metric starts with alerts on.
            CoreServices.Service.Helpers.RepositoryHelper.AddSPMetricInfo(info);

            // Apply the metric to common metric groups.
            // 1, All
            // 12, SQL Server
            // 19, SP Health
            // 22, SQL Server Overview
            CoreServices.Service.Helpers.RepositoryHelper.AddSPMetricGroupTie(info.Metric, 1);   // All
            CoreServices.Service.Helpers.RepositoryHelper.AddSPMetricGroupTie(info.Metric, 12); // SQL Server
            CoreServices.Service.Helpers.RepositoryHelper.AddSPMetricGroupTie(info.Metric, 19); // SP Health
            CoreServices.Service.Helpers.RepositoryHelper.AddSPMetricGroupTie(info.Metric, 22); // SQL Server Overview

            // Init the messages
            CoreServices.Service.Helpers.RepositoryHelper.AddSPMetricMetaDataMessage(
                new Objects.SPMetricMetaDataMessage()
                {
                    Metric = info.Metric,
                    MessageID = 0,
                    EventID = 0,
                    HeaderTemplate = "AutoShrink is {1} for Server {0} Database {2}",
                    BodyTemplate = "SharePoint Server {0} - AutoShrink is {1} for database {2}.",
                    TodoTemplate = "SharePoint Server {0} - AutoShrink is {1} for database {2}."
                }
            );

            // Init metric meta data
            CoreServices.Service.Helpers.RepositoryHelper.AddSPMetricMetaData_NoUpdate(

                new Objects.SPMetricMetaData()
                {
                    Metric = info.Metric,   // Metric
                    MinValue = 0,           // MinValue
                    MaxValue = 1,       // MaxValue
                    DefaultWarningValue = 1, // Default Warning
                    DefaultCriticalValue = 1, // Default Critical
                    WarningEnabled = true,  // Warning Enabled
                    CriticalEnabled = false, // Critical Enabled
                    DoNotifications = true,     // DoNotifications,
                    DefaultMessageID = 0,       // Default MessageID,
                    AlertEnabledDefault = true, // AlertEnabledDefault,
                }
            );

        }

    }
}
