namespace Melretro.SharePoint.DiagnosticManager.CoreServices.DbInit
{
    // The names MetricInit.ProcessorAndProcesses, written for an older data model, uses for
    // groups, counter types, calculations and filters, given the values of this version.

    /// <summary>The metric groups of the older model, as CoreGlobals.Metric_Group_* numbers.</summary>
    internal enum SPMetricGroupType : int
    {
        OSDetailed = CoreGlobals.Metric_Group_Server,
        CPU = CoreGlobals.Metric_Group_ServerCPU,
        OSGlobal = CoreGlobals.Metric_Group_ServerMemory,
        OSPerf = CoreGlobals.Metric_Group_ServerProcess,
        OSObservedValues = CoreGlobals.Metric_Group_UIArea_Resources,
        OSServerHealth = CoreGlobals.Metric_Group_UIButton_Resources
    }

    /// <summary>The WMI counter types, as DynamicCounter's PERF_* codes.</summary>
    internal enum WMICounterType : uint
    {
        PerfCounterRawCountHex = Objects.DynamicCounter.PERF_COUNTER_RAWCOUNT_HEX,
        PerfCounterCounter = Objects.DynamicCounter.PERF_COUNTER_COUNTER,
        PerfCounterRawCount = Objects.DynamicCounter.PERF_COUNTER_RAWCOUNT,
        PerfSampleCounter = Objects.DynamicCounter.PERF_SAMPLE_COUNTER,
        PerfCounterRawFractionRebased = Objects.DynamicCounter.PERF_100NSEC_TIMER,
        Perf100NSecTimerInverse = 558957824
    }

    /// <summary>Calculations of the older model; a sum of the metric with itself leaves the value as it is.</summary>
    internal static class SPCalculationType
    {
        public const int ArithmeticSum = 0;
    }

    internal static class Enums
    {
        /// <summary>Filters of the older model; a process name filter keeps the named processes at or above the value.</summary>
        internal enum PerfmonFilterType : int
        {
            Process_Name = Objects.SPMetricInfo.FILTER_VALUES_GREATER_THAN
        }
    }
}
