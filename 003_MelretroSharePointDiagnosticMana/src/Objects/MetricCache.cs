using System;
using System.Collections.Generic;
using BBS.TracerX;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers;

namespace Melretro.SharePoint.DiagnosticManager.CoreServices.Objects
{
    /// <summary>
    /// In-memory copy of the repository's metric tables: metric definitions, their messages, every
    /// threshold record and the metric groups. The alert checks read it on every collected value,
    /// so it is loaded once and reloaded after the tables change. Objects handed out are the
    /// cached ones; callers that change them clone first.
    /// </summary>
    public class MetricCache
    {
        private static Logger logX = Logger.GetLogger("Melretro.SharePoint.DiagnosticManager.CoreServices.MetricCache");
        private static readonly object sync = new object();
        private static MetricCache instance;

        private class Tables
        {
            public Dictionary<int, SPMetricInfo> metrics = new Dictionary<int, SPMetricInfo>();
            public Dictionary<long, SPMetricMetaDataMessage> messages = new Dictionary<long, SPMetricMetaDataMessage>();
            public Dictionary<string, SPMetricThreshold> thresholds = new Dictionary<string, SPMetricThreshold>();
            public Dictionary<int, SPMetricThreshold> firstThreshold = new Dictionary<int, SPMetricThreshold>();
            public Dictionary<int, SPMetricGroup> groups = new Dictionary<int, SPMetricGroup>();
            public Dictionary<int, List<SPMetricInfo>> members = new Dictionary<int, List<SPMetricInfo>>();
        }

        // Replaced whole on each load, so a reader never sees a half-loaded cache.
        private Tables tables = new Tables();
        private bool loaded;

        private MetricCache()
        {
        }

        /// <summary>
        /// The cache, loaded from the repository on first use. A load that fails is logged and
        /// tried again on the next use; until then the cache is empty and finds nothing.
        /// </summary>
        public static MetricCache Instance
        {
            get
            {
                lock (sync)
                {
                    if (instance == null)
                        instance = new MetricCache();
                    if (!instance.loaded)
                    {
                        try
                        {
                            instance.Reload();
                        }
                        catch (Exception e)
                        {
                            logX.Error("Loading the metric cache from the repository failed: " + e.Message);
                        }
                    }
                    return instance;
                }
            }
        }

        /// <summary>
        /// Reads the metric tables from the repository again. On failure the old contents stay and
        /// the exception is passed on.
        /// </summary>
        public void Reload()
        {
            using (logX.DebugCall())
            {
                Load(RepositoryHelper.GetSPMetricInfo(), RepositoryHelper.GetSPMetricMetaDataMessages(),
                     RepositoryHelper.GetSPMetricThreshold(), RepositoryHelper.GetSPMetricGroup(),
                     RepositoryHelper.GetSPMetricInfo_byGroup);
            }
        }

        /// <summary>
        /// Replaces the contents with the given rows; membersOfGroup gives the metrics tied to a
        /// group number.
        /// </summary>
        public void Load(List<SPMetricInfo> metrics, List<SPMetricMetaDataMessage> messages, List<SPMetricThreshold> thresholds,
                         List<SPMetricGroup> groups, Converter<int, List<SPMetricInfo>> membersOfGroup)
        {
            Tables t = new Tables();
            foreach (SPMetricInfo mi in metrics)
                t.metrics[mi.Metric] = mi;
            foreach (SPMetricMetaDataMessage mm in messages)
                t.messages[MessageKey(mm.Metric, mm.MessageID)] = mm;
            foreach (SPMetricThreshold mt in thresholds)
            {
                t.thresholds[ThresholdKey(mt.SPServerID, mt.Metric, mt.SPMonitoredPageID, mt.SPFarmID)] = mt;
                if (!t.firstThreshold.ContainsKey(mt.Metric))
                    t.firstThreshold[mt.Metric] = mt;
            }
            foreach (SPMetricGroup g in groups)
            {
                t.groups[g.MetricGroup] = g;
                t.members[g.MetricGroup] = membersOfGroup(g.MetricGroup) ?? new List<SPMetricInfo>();
            }
            lock (sync)
            {
                tables = t;
                loaded = true;
            }
            logX.DebugFormat("Metric cache holds {0} metrics, {1} messages, {2} thresholds, {3} groups.",
                             t.metrics.Count, t.messages.Count, t.thresholds.Count, t.groups.Count);
        }

        private static long MessageKey(int metric, int msgId)
        {
            return ((long)metric << 32) | (uint)msgId;
        }

        private static string ThresholdKey(int serverId, int metric, int pageId, int farmId)
        {
            return serverId + "/" + metric + "/" + pageId + "/" + farmId;
        }

        /// <summary>The metric's definition, or null for an unknown metric.</summary>
        public SPMetricInfo FindMetricInfo(int metric)
        {
            SPMetricInfo mi;
            return tables.metrics.TryGetValue(metric, out mi) ? mi : null;
        }

        /// <summary>The metric's message with that ID, or null.</summary>
        public SPMetricMetaDataMessage FindMetricMessage(int metric, int msgId)
        {
            SPMetricMetaDataMessage mm;
            return tables.messages.TryGetValue(MessageKey(metric, msgId), out mm) ? mm : null;
        }

        /// <summary>
        /// One threshold record of the metric, whatever it belongs to (the first one loaded); used
        /// as the template for the notification flags of new records. Null if there is none.
        /// </summary>
        public SPMetricThreshold FindMetricThreshold(int metric)
        {
            SPMetricThreshold mt;
            return tables.firstThreshold.TryGetValue(metric, out mt) ? mt : null;
        }

        /// <summary>
        /// The threshold that applies to a value. Records are keyed by server, metric, page and
        /// farm, but each is stored for one owner with the other IDs 0: server metrics per server,
        /// page metrics per page, content summary metrics per farm. So the exact key is tried
        /// first, then the page's record, the server's record and the farm's record. Null if none.
        /// </summary>
        public SPMetricThreshold FindMetricThreshold(int serverId, int metric, int pageId, int farmId)
        {
            Dictionary<string, SPMetricThreshold> t = tables.thresholds;
            SPMetricThreshold mt;
            if (t.TryGetValue(ThresholdKey(serverId, metric, pageId, farmId), out mt))
                return mt;
            if (pageId != 0 && t.TryGetValue(ThresholdKey(0, metric, pageId, 0), out mt))
                return mt;
            if (serverId != 0 && t.TryGetValue(ThresholdKey(serverId, metric, 0, 0), out mt))
                return mt;
            if (farmId != 0 && t.TryGetValue(ThresholdKey(0, metric, 0, farmId), out mt))
                return mt;
            return null;
        }

        /// <summary>True when the metric is tied to the group.</summary>
        public bool IsMetricInGroup(int metric, int metricGroup)
        {
            List<SPMetricInfo> list;
            return tables.members.TryGetValue(metricGroup, out list) && list.Exists(mi => mi.Metric == metric);
        }

        /// <summary>The metrics tied to the group (empty for an unknown group).</summary>
        public List<SPMetricInfo> FindMetricsInGroup(int metricGroup)
        {
            List<SPMetricInfo> list;
            return tables.members.TryGetValue(metricGroup, out list) ? list : new List<SPMetricInfo>();
        }

        /// <summary>The group's display name, or "" for an unknown group.</summary>
        public string FindMetricGroupName(int metricGroup)
        {
            SPMetricGroup g;
            return tables.groups.TryGetValue(metricGroup, out g) ? g.Name : "";
        }

        /// <summary>Page metrics: thresholds are kept per monitored page.</summary>
        public static bool IsPageMetric(int metric)
        {
            return Instance.IsMetricInGroup(metric, CoreGlobals.Metric_Group_Page);
        }

        /// <summary>Content summary metrics: thresholds are kept per farm.</summary>
        public static bool IsContentSummaryMetric(int metric)
        {
            return Instance.IsMetricInGroup(metric, CoreGlobals.Metric_Group_ContentSummary);
        }

        /// <summary>The page load metrics, as opposed to the component analysis ones.</summary>
        public static bool IsPageLoadMetric(int metric)
        {
            return Instance.IsMetricInGroup(metric, CoreGlobals.Metric_Group_PageLoad);
        }
    }
}
