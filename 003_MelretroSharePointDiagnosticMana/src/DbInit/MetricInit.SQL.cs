/*
 * Registers six per-database SQL Server metrics with the same sequence as the search metrics. Each
 * builds an SPMetricInfo, stores it, ties it to groups 1, 12, 19 and 22, then adds a
 * message-template set and a threshold record keyed by the same metric.Metric id. None of these is
 * a WMI counter or dynamic SQL, and no version extensions are added. Four are Boolean, one is
 * typed Failure and one is a percentage. Their templates add a {2} slot that reads as the database
 * name, beside {0} for the server and {1} for the value.
 */
using System;

using Melretro.SharePoint.DiagnosticManager.CoreServices.Objects;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers;

namespace Melretro.SharePoint.DiagnosticManager.CoreServices.DbInit
{
    public partial class MetricInit
    {
        /// <summary>
        /// AutoUpdateStatistics is a Boolean metric that raises only the warning level and starts
        /// with alerting disabled.
        /// </summary>
        protected void Init_Metric_SQL_IsAutoUpdateStatistics()
        {
            SPMetricInfo metric = new SPMetricInfo();
            
            metric.Metric = 31130;
            metric.Name = "AutoUpdateStatistics (Boolean)";
            metric.Url = "http://www.melretro.example/";
            metric.Category = "SQL Server Database";
            metric.Rank = 50;
            // Boolean metrics use a 0 to 1 range. Both default thresholds sit at 1, so the
            // WarningEnabled and CriticalEnabled flags below choose which level the true value
            // reaches.
            metric.Type = SPMetricInfo.MetricType.Boolean;
            metric.Description = "Indicates whether this SQL Server Database will automatically update statistics.";
            metric.IsWMICounter = false;
            metric.IsDynamicSQL = false;
            
            RepositoryHelper.AddSPMetricInfo(metric);

            // Group 1 is shared with the search metrics, while 12, 19 and 22 take the place of the
            // search groups 13, 20 and 23.
            RepositoryHelper.AddSPMetricGroupTie(metric.Metric, 1);

            RepositoryHelper.AddSPMetricGroupTie(metric.Metric, 12);
            RepositoryHelper.AddSPMetricGroupTie(metric.Metric, 19);
            RepositoryHelper.AddSPMetricGroupTie(metric.Metric, 22);

            // With server SP01, value True and database Content1, composite formatting of the
            // header gives "AutoUpdateStatistics is True for Server SP01 Database Content1".
            RepositoryHelper.AddSPMetricMetaDataMessage(new SPMetricMetaDataMessage
            {
                Metric = metric.Metric,
                MessageID = 0,
                EventID = 0,
                HeaderTemplate = "AutoUpdateStatistics is {1} for Server {0} Database {2}",
                BodyTemplate = "SharePoint Server {0} - AutoUpdateStatistics is {1} for database {2}.",
                TodoTemplate = "SharePoint Server {0} - AutoUpdateStatistics is {1} for database {2}.",
            });

            // Warning is enabled and critical disabled, the reverse of the standby and offline
            // metrics. AlertEnabledDefault is also false, so this metric starts without alerts.
            RepositoryHelper.AddSPMetricMetaData_NoUpdate(new SPMetricMetaData
            {
                Metric = metric.Metric,
                MinValue = 0,
                MaxValue = 1,
                DefaultWarningValue = 1,
                DefaultCriticalValue = 1,
                WarningEnabled = true,
                CriticalEnabled = false,
                DoNotifications = true,
                DefaultMessageID = 0,
                AlertEnabledDefault = false
            });
        }

        /// <summary>
        /// The standby-mode Boolean goes straight to the critical level: warning is disabled,
        /// critical is enabled and alerting starts on.
        /// </summary>
        protected void Init_Metric_SQL_IsInStandby()
        {
            SPMetricInfo metric = new SPMetricInfo();
            
            metric.Metric = 31131;
            metric.Name = "In Standby Mode (Boolean)";
            metric.Url = "http://www.melretro.example/";
            metric.Category = "SQL Server Database";
            metric.Rank = 50;
            metric.Type = SPMetricInfo.MetricType.Boolean;
            metric.Description = "Indicates whether this database is in standby mode.";
            metric.IsWMICounter = false;
            metric.IsDynamicSQL = false;
            
            RepositoryHelper.AddSPMetricInfo(metric);
            
            RepositoryHelper.AddSPMetricGroupTie(metric.Metric, 1);

            RepositoryHelper.AddSPMetricGroupTie(metric.Metric, 12);
            RepositoryHelper.AddSPMetricGroupTie(metric.Metric, 19);
            RepositoryHelper.AddSPMetricGroupTie(metric.Metric, 22);


            // These templates leave out {1} and state the condition outright, so they read
            // correctly only for the true case, which is the case that crosses the threshold of 1.
            RepositoryHelper.AddSPMetricMetaDataMessage(new SPMetricMetaDataMessage
            {
                Metric = metric.Metric,
                MessageID = 0,
                EventID = 0,
                HeaderTemplate = "Database in Standby for Server {0} Database {2}",
                BodyTemplate = "Database {2} on server {0} is in standby mode.",
                TodoTemplate = "Database {2} on server {0} is in standby mode.",
            });

            RepositoryHelper.AddSPMetricMetaData_NoUpdate(new SPMetricMetaData
            {
                Metric = metric.Metric,
                MinValue = 0,
                MaxValue = 1,
                DefaultWarningValue = 1,
                DefaultCriticalValue = 1,
                WarningEnabled = false,
                CriticalEnabled = true,
                DoNotifications = true,
                DefaultMessageID = 0,
                AlertEnabledDefault = true
            });
        }

        /// <summary>
        /// The offline Boolean uses id 31132 and the same critical-only threshold setup as the
        /// standby metric.
        /// </summary>
        protected void Init_Metric_SQL_Status()
        {
            SPMetricInfo metric = new SPMetricInfo();
            
            metric.Metric = 31132;
            metric.Name = "Database Offline (Boolean)";
            metric.Url = "http://www.melretro.example/";
            metric.Category = "SQL Server Database";
            metric.Rank = 50;
            metric.Type = SPMetricInfo.MetricType.Boolean;
            metric.Description = "Indicates whether this SQL Server Database is offline.";
            metric.IsWMICounter = false;
            metric.IsDynamicSQL = false;

            RepositoryHelper.AddSPMetricInfo(metric);

            RepositoryHelper.AddSPMetricGroupTie(metric.Metric, 1);

            RepositoryHelper.AddSPMetricGroupTie(metric.Metric, 12);
            RepositoryHelper.AddSPMetricGroupTie(metric.Metric, 19);
            RepositoryHelper.AddSPMetricGroupTie(metric.Metric, 22);

            RepositoryHelper.AddSPMetricMetaDataMessage(new SPMetricMetaDataMessage
            {
                Metric = metric.Metric,
                MessageID = 0,
                EventID = 0,
                HeaderTemplate = "Database is offline. Server {0} Database {2}",
                BodyTemplate = "Database {2} on server {0} is offline.",
                TodoTemplate = "Database {2} on server {0} is offline.",
            });

            // Like standby, only the critical level is enabled, and both defaults are 1 within the
            // 0 to 1 range.
            RepositoryHelper.AddSPMetricMetaData_NoUpdate(new SPMetricMetaData
            {
                Metric = metric.Metric,
                MinValue = 0,
                MaxValue = 1,
                DefaultWarningValue = 1,
                DefaultCriticalValue = 1,
                WarningEnabled = false,
                CriticalEnabled = true,
                DoNotifications = true,
                DefaultMessageID = 0,
                AlertEnabledDefault = true
            });
        }

        /// <summary>
        /// Fragmentation is a percentage with one display decimal and no waiting period. The
        /// defaults put warning at 50 and critical at 75 within a range of 0 to 100.
        /// </summary>
        protected void Init_Metric_SQL_Fragmentation()
        {
            SPMetricInfo metric = new SPMetricInfo();
            
            metric.Metric = 31134;
            metric.Name = "SQL Server Database Fragmentation (Percent)";
            metric.Url = "http://www.melretro.example/";
            metric.Category = "SQL Server Database";
            metric.Rank = 50;
            metric.Description = "The level of fragmentation in this database";
            metric.SupportsWaitingPeriod = false;
            metric.IsWMICounter = false;
            metric.IsDynamicSQL = false;
            // This matches the F1 format in the header and body templates below.
            // DisplayDecimalPlaces is the one setting here that differs from zero among the
            // metrics in both files.
            metric.DisplayDecimalPlaces = 1;

            RepositoryHelper.AddSPMetricInfo(metric);

            RepositoryHelper.AddSPMetricGroupTie(metric.Metric, 1);

            RepositoryHelper.AddSPMetricGroupTie(metric.Metric, 12);
            RepositoryHelper.AddSPMetricGroupTie(metric.Metric, 19);
            RepositoryHelper.AddSPMetricGroupTie(metric.Metric, 22);

            RepositoryHelper.AddSPMetricMetaDataMessage(new SPMetricMetaDataMessage
            {
                Metric = metric.Metric,
                MessageID = 0,
                EventID = 0,
                HeaderTemplate = "Fragmentation is {1:F1}% for Server {0} Database {2} ",
                BodyTemplate = "SharePoint Server {0} - Fragmentation is {1:F1}% for database {2}.",
                TodoTemplate = "SharePoint Server {0} - Fragmentation is {1}% for database {2}.",
            });
            
            // WarningEnabled and CriticalEnabled are left unset here, so both levels take whatever
            // SPMetricMetaData holds by default.
            RepositoryHelper.AddSPMetricMetaData_NoUpdate(new SPMetricMetaData
            {
                Metric = metric.Metric,
                MinValue = 0,
                MaxValue = 100,
                DefaultWarningValue = 50,
                DefaultCriticalValue = 75,
                DoNotifications = true,
                DefaultMessageID = 0,
                AlertEnabledDefault = true
            });
        }

        /// <summary>
        /// A Failure-typed metric that is separate from the fragmentation value itself, so a failed
        /// query can alert apart from a fragmentation percentage.
        /// </summary>
        protected void Init_Metric_SQL_FragmentationFailed()
        {
            SPMetricInfo metric = new SPMetricInfo();
            
            metric.Metric = 31135;
            metric.Name = "Gathering SQL Server Database Fragmentation Failed";
            metric.Url = "http://www.melretro.example/";
            metric.Category = "SQL Server Database";
            metric.Rank = 50;
            metric.Type = SPMetricInfo.MetricType.Failure;
            metric.Description = "An error occurred while gathering fragmentation data.";
            // Both fragmentation metrics turn off the waiting period, unlike the Boolean metrics,
            // which leave it at its default.
            metric.SupportsWaitingPeriod = false;
            metric.IsWMICounter = false;
            metric.IsDynamicSQL = false;
            
            RepositoryHelper.AddSPMetricInfo(metric);

            RepositoryHelper.AddSPMetricGroupTie(metric.Metric, 1);

            RepositoryHelper.AddSPMetricGroupTie(metric.Metric, 12);
            RepositoryHelper.AddSPMetricGroupTie(metric.Metric, 19);
            RepositoryHelper.AddSPMetricGroupTie(metric.Metric, 22);

            // The templates hold no {1}, so the message text is the same whatever value is stored.
            // Only the server and database slots change.
            RepositoryHelper.AddSPMetricMetaDataMessage(new SPMetricMetaDataMessage
            {
                Metric = metric.Metric,
                MessageID = 0,
                EventID = 0,
                HeaderTemplate = "Fragmentation query failed for Server {0} Database {2} ",
                BodyTemplate = "SharePoint Server {0} - Fragmentation query failed for database {2}.",
                TodoTemplate = "SharePoint Server {0} - Fragmentation query failed for database {2}.",
            });
            
            // The range 0 to 1 and both thresholds at 1 follow the Boolean pattern, but neither
            // level flag is set, so both keep their defaults.
            RepositoryHelper.AddSPMetricMetaData_NoUpdate(new SPMetricMetaData
            {
                Metric = metric.Metric,
                MinValue = 0,
                MaxValue = 1,
                DefaultWarningValue = 1,
                DefaultCriticalValue = 1,
                DoNotifications = true,
                DefaultMessageID = 0,
                AlertEnabledDefault = true
            });
        }

        /// <summary>
        /// The single-user access Boolean is written last but carries id 31133. Because ids are set
        /// explicitly, the order of these methods does not decide the ids.
        /// </summary>
        protected void Init_Metric_SQL_UserAccess()
        {
            SPMetricInfo metric = new SPMetricInfo();
            
            metric.Metric = 31133;
            metric.Name = "User Access is Single User (Boolean)";
            metric.Url = "http://www.melretro.example/";
            metric.Category = "SQL Server Database";
            metric.Type = SPMetricInfo.MetricType.Boolean;
            metric.Rank = 50;
            metric.Description = "Indicates whether this database has user access set to Single User.";
            metric.IsWMICounter = false;
            metric.IsDynamicSQL = false;
            
            RepositoryHelper.AddSPMetricInfo(metric);

            RepositoryHelper.AddSPMetricGroupTie(metric.Metric, 1);

            RepositoryHelper.AddSPMetricGroupTie(metric.Metric, 12);
            RepositoryHelper.AddSPMetricGroupTie(metric.Metric, 19);
            RepositoryHelper.AddSPMetricGroupTie(metric.Metric, 22);

            // The templates assert the single-user state without a {1} slot, matching a Boolean
            // that alerts only on its true value.
            RepositoryHelper.AddSPMetricMetaDataMessage(new SPMetricMetaDataMessage
            {
                Metric = metric.Metric,
                MessageID = 0,
                EventID = 0,
                HeaderTemplate = "User Access is Single User for Server {0} Database {2}",
                BodyTemplate = "SharePoint Server {0} - User access is Single User for database {2}.",
                TodoTemplate = "SharePoint Server {0} - User access is Single User for database {2}.",
            });
            
            // Unlike the other three Booleans, this one sets neither WarningEnabled nor
            // CriticalEnabled, so both levels fall back to the defaults of SPMetricMetaData while
            // alerting starts enabled.
            RepositoryHelper.AddSPMetricMetaData_NoUpdate(new SPMetricMetaData
            {
                Metric = metric.Metric,
                MinValue = 0,
                MaxValue = 1,
                DefaultWarningValue = 1,
                DefaultCriticalValue = 1,
                DoNotifications = true,
                DefaultMessageID = 0,
                AlertEnabledDefault = true
            });
        }
    }
}
