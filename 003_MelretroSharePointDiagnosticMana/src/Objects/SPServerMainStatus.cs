using System;
using System.Collections.Generic;

namespace Melretro.SharePoint.DiagnosticManager.CoreServices.Objects
{
    /// <summary>
    /// A server's status blocks: one SPMetricRollup per diagnostic area (resources, web, SQL,
    /// SharePoint) and per resource button (CPU, memory, disk, IIS), each over the metrics of its
    /// group, and Overall, the worst state among them.
    /// </summary>
    [Serializable]
    public class SPServerMainStatus
    {
        // The order of the int indexer.
        private static readonly int[] groupNumbers = new int[]
        {
            (int)CoreGlobals.DiagnosticAreaId.OSCounters,
            (int)CoreGlobals.DiagnosticAreaId.UsageAnalysis,
            (int)CoreGlobals.DiagnosticAreaId.DatabaseInformation,
            (int)CoreGlobals.DiagnosticAreaId.SharePointDiagnostics,
            CoreGlobals.Metric_Group_ServerCPU,
            CoreGlobals.Metric_Group_ServerMemory,
            CoreGlobals.Metric_Group_ServerDisk,
            CoreGlobals.Metric_Group_ServerIIS
        };

        public List<SPMetricRollup> Groups = new List<SPMetricRollup>();
        public CoreGlobals.MonitoredStateFlags Overall = CoreGlobals.MonitoredStateFlags.OK;

        public SPMetricRollup CPUGroup { get { return FindGroup(CoreGlobals.Metric_Group_ServerCPU); } }
        public SPMetricRollup MemoryGroup { get { return FindGroup(CoreGlobals.Metric_Group_ServerMemory); } }
        public SPMetricRollup DiskGroup { get { return FindGroup(CoreGlobals.Metric_Group_ServerDisk); } }
        public SPMetricRollup IISGroup { get { return FindGroup(CoreGlobals.Metric_Group_ServerIIS); } }

        public SPMetricRollup this[int index] { get { return Groups[index]; } }
        public SPMetricRollup this[CoreGlobals.DiagnosticAreaId area] { get { return FindGroup((int)area); } }

        private SPMetricRollup FindGroup(int metricGroup)
        {
            return Groups.Find(g => g.MetricGroup == metricGroup);
        }

        /// <summary>
        /// Summarizes the server's current alerts into every block, the blocks built from the
        /// metric groups in MetricCache, and sets Overall to the worst block state.
        /// </summary>
        public void SetStatusFromAlerts(List<SPAlert> alerts)
        {
            Groups = new List<SPMetricRollup>();
            Overall = CoreGlobals.MonitoredStateFlags.OK;
            foreach (int number in groupNumbers)
            {
                SPMetricRollup rollup = new SPMetricRollup(MetricCache.Instance.FindMetricGroupName(number), number);
                rollup.Add(MetricCache.Instance.FindMetricsInGroup(number));
                rollup.SummarizeAlerts(alerts);
                Overall = SPMetricRollup.SetNewState(Overall, rollup.State);
                Groups.Add(rollup);
            }
        }
    }

    /// <summary>
    /// The page status blocks: all page metrics (PageOverall), the page load metrics (PageLoad)
    /// and the component analysis metrics (PageDetailLoad), each an SPMetricRollup.
    /// </summary>
    [Serializable]
    public class SPPageStatusRollup
    {
        public SPMetricRollup PageOverall;
        public SPMetricRollup PageLoad;
        public SPMetricRollup PageDetailLoad;

        private static SPMetricRollup Summarize(int metricGroup, List<SPAlert> alerts)
        {
            SPMetricRollup rollup = new SPMetricRollup(MetricCache.Instance.FindMetricGroupName(metricGroup), metricGroup);
            rollup.Add(MetricCache.Instance.FindMetricsInGroup(metricGroup));
            rollup.SummarizeAlerts(alerts);
            return rollup;
        }

        /// <summary>Rolls up the current alerts of one page.</summary>
        public void DoRollupFromPageCurrentAlerts(List<SPAlert> alerts)
        {
            PageOverall = Summarize(CoreGlobals.Metric_Group_Page, alerts);
            PageLoad = Summarize(CoreGlobals.Metric_Group_PageLoad, alerts);
            PageDetailLoad = Summarize(CoreGlobals.Metric_Group_PageDetails, alerts);
        }

        /// <summary>
        /// Rolls up the page alerts among a server's current alerts, as of a time: alerts of no
        /// page, of another server or raised after asOfUTC are left out.
        /// </summary>
        public void SetStatusFromServer(SPMonitoredServer server, List<SPAlert> alerts, DateTime asOfUTC)
        {
            DoRollupFromPageCurrentAlerts(alerts.FindAll(a => a.SPMonitoredPageID != 0
                && a.SPServerID == server.SPServerID && a.UTCOccurrenceDateTime <= asOfUTC));
        }
    }
}
