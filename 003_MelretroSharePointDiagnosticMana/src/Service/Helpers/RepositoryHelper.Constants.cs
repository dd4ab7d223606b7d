using Melretro.SharePoint.DiagnosticManager.CoreServices.Objects;

namespace Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers
{
    public static partial class RepositoryHelper
    {
        /// <summary>
        /// The built-in metric groups under the names of the older metric definitions
        /// (MetricInit.OSServices, .RedirectorSessions, .DiskUsageAndLatency); each is the
        /// CoreGlobals group of that role.
        /// </summary>
        public enum BUILTIN_METRIC_GROUPS : int
        {
            All = CoreGlobals.Metric_Group_Server,
            WinOS = CoreGlobals.Metric_Group_ServerDisk,
            OS_Network = CoreGlobals.Metric_Group_ServerNetwork,
            HC_All = CoreGlobals.Metric_Group_UIArea_Resources,
            SvcAlertOnlyWFE = CoreGlobals.Metric_Group_UIArea_Web,
            SvcAlertOnlySQL = CoreGlobals.Metric_Group_UIArea_SQL,
            AllSPSvers = CoreGlobals.Metric_Group_UIArea_SharePoint,
            HardwareAlert = CoreGlobals.Metric_Group_UIButton_Resources,
            HC_SvcAlerts_SQLOnly = CoreGlobals.Metric_Group_UIButton_SQL,
            HC_SvcAlerts = CoreGlobals.Metric_Group_UIButton_SharePoint,
            System = CoreGlobals.Metric_Group_UIButton_Network,
            HC_SvcAlertOnlyIIS = CoreGlobals.Metric_Group_UIButton_IIS,
            AllStdSPMetrics = CoreGlobals.Metric_Group_SPServices,
            SQL_All_Servers = CoreGlobals.Metric_Group_SQLServices,
            IIS_Svr = CoreGlobals.Metric_Group_IISServices
        }

        /// <summary>The calculations of the older definitions, as SPMetricInfo.CALCULATION_* codes.</summary>
        public enum METRIC_CALCULATION_TYPE : int
        {
            Complement = SPMetricInfo.CALCULATION_INVERSE_PERCENT,
            DifferenceDividedByDivisor = SPMetricInfo.CALCULATION_USED_FROM_PERCENT,
            Seconds_To_Milliseconds = SPMetricInfo.CALCULATION_MUL1000
        }

        /// <summary>The disk metrics the older definitions calculate from.</summary>
        public enum STANDARD_METRIC : int
        {
            OSDiskSize = CoreGlobals.Metric_OSDiskSize,
            OSDiskPercentFree = CoreGlobals.Metric_OSDiskPercentFree,
            OSDiskPercentUsed = CoreGlobals.Metric_OSDiskPercentUsed
        }
    }
}
