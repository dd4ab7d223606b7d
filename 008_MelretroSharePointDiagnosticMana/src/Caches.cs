using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Microsoft.Win32;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Objects;
using Melretro.SharePoint.DiagnosticManager.ManagementConsole.ServerAPI;

namespace Melretro.SharePoint.DiagnosticManager.ManagementConsole
{
    /// <summary>The metric groups an alert response can name as a whole.</summary>
    public enum SPMetricCategories
    {
        SERVER = 1,
        PAGE = 4,
        SUMMARY = 32
    }

    /// <summary>The views the main window has made, by the key of what they show, so it can show them again.</summary>
    public class UIObjectCache : Dictionary<string, ViewClass> { }

    /// <summary>Items of a metric list read from the service, by metric ID.</summary>
    public class MetricDictionary<T>
    {
        private readonly Dictionary<int, T> items = new Dictionary<int, T>();
        private readonly Func<T, int> metricOf;

        protected MetricDictionary(Func<T, int> metricOf)
        {
            this.metricOf = metricOf;
        }

        public void Load(List<T> list)
        {
            items.Clear();
            foreach (T item in list)
                items[metricOf(item)] = item;
        }

        public bool ContainsKey(int metric)
        {
            return items.ContainsKey(metric);
        }

        public T GetValue(int metric)
        {
            return items[metric];
        }
    }

    /// <summary>The metrics the service collects, by metric ID.</summary>
    public class MetricInfoDictionary : MetricDictionary<SPMetricInfo>
    {
        public MetricInfoDictionary() : base(m => m.Metric) { }
    }

    /// <summary>The default thresholds of the metrics, by metric ID.</summary>
    public class MetricMetaDataDictionary : MetricDictionary<SPMetricMetaData>
    {
        public MetricMetaDataDictionary() : base(m => m.Metric) { }
    }

    /// <summary>The console's rules about metrics, over the metric lists read from the service.</summary>
    public static class MetricHelper
    {
        private static readonly Regex Unit = new Regex(@"\s*\([^()]*\)\s*$");

        /// <summary>
        /// Reads the metrics, their default thresholds and the server, page and content summary
        /// metric lists from the service into Globals.
        /// </summary>
        public static void LoadMetrics()
        {
            Globals.metricInfoDictionary.Load(API.RemoteControl.GetSPMetricInfo());
            Globals.metaDataDictionary.Load(API.RemoteControl.GetSPMetricMetaData());
            Globals.serverMetricInfoList = MetricIds(API.RemoteControl.GetSPMetricInfo_byGroup((int)SPMetricCategories.SERVER));
            Globals.pageMetricInfoList = MetricIds(API.RemoteControl.GetSPMetricInfo_byGroup((int)SPMetricCategories.PAGE));
            Globals.farmMetricInfoList = MetricIds(API.RemoteControl.GetSPMetricInfo_byGroup((int)SPMetricCategories.SUMMARY));
        }

        private static List<int> MetricIds(List<SPMetricInfo> metrics)
        {
            return metrics.ConvertAll(m => m.Metric);
        }

        /// <summary>The metric's name without its unit: "Page Load Time (ms)" gives "Page Load Time".</summary>
        public static string NormalizeMetricName(string name)
        {
            return name == null ? "" : Unit.Replace(name, "");
        }

        public static bool IsServerMetric(int metric)
        {
            return Globals.serverMetricInfoList.Contains(metric);
        }

        /// <summary>
        /// The troubleshooting steps the service's alert messages give for the metric, or an empty
        /// string when it has none.
        /// </summary>
        public static string GetMetricBuiltinHelp(int metric)
        {
            foreach (SPMetricMetaDataMessage message in API.RemoteControl.GetSPMetricMetaDataMessages(metric))
                if (!string.IsNullOrEmpty(message.TodoTemplate))
                    return message.TodoTemplate;
            return string.Empty;
        }

        /// <summary>The comments kept with the metric, the user's own knowledge about it.</summary>
        public static string GetCustomArticle(int metric)
        {
            return Globals.metricInfoDictionary.ContainsKey(metric) ? Globals.metricInfoDictionary.GetValue(metric).Comments : null;
        }
    }

    /// <summary>
    /// The farms, servers and pages, by ID. An ID not yet known makes it read them all from the
    /// service again; an ID the service does not know gives null.
    /// </summary>
    public static class ObjectDictionary
    {
        private static readonly Dictionary<int, SPMonitoredFarm> farms = new Dictionary<int, SPMonitoredFarm>();
        private static readonly Dictionary<int, SPMonitoredServer> servers = new Dictionary<int, SPMonitoredServer>();
        private static readonly Dictionary<int, SPMonitoredPage> pages = new Dictionary<int, SPMonitoredPage>();

        public static SPMonitoredFarm GetFarm(int id)
        {
            return Get(farms, id);
        }

        public static SPMonitoredServer GetServer(int id)
        {
            return Get(servers, id);
        }

        public static SPMonitoredPage GetPage(int id)
        {
            return Get(pages, id);
        }

        private static T Get<T>(Dictionary<int, T> objects, int id) where T : class
        {
            T found;
            if (!objects.TryGetValue(id, out found))
            {
                Load();
                objects.TryGetValue(id, out found);
            }
            return found;
        }

        public static void Load()
        {
            farms.Clear();
            servers.Clear();
            pages.Clear();
            foreach (SPMonitoredFarm farm in API.RemoteControl.GetFarms())
            {
                farms[farm.SPFarmID] = farm;
                foreach (SPMonitoredServer server in API.RemoteControl.GetServers(farm.SPFarmID))
                    servers[server.SPServerID] = server;
                foreach (SPMonitoredPage page in API.RemoteControl.GetPagesForFarm(farm.SPFarmID))
                    pages[page.SPMonitoredPageID] = page;
            }
        }
    }

    /// <summary>
    /// The pages opened last, newest first, at most the capacity; kept in the user's registry
    /// under the console's options key.
    /// </summary>
    public class PageMru
    {
        private const string ValueName = "PageMru";
        private readonly int capacity;
        private readonly List<int> pageIds = new List<int>();

        public PageMru(int capacity)
        {
            this.capacity = capacity;
        }

        public List<int> PageIds
        {
            get { return pageIds; }
        }

        /// <summary>Puts the page first, dropping its older place and the oldest past the capacity.</summary>
        public void Add(int pageId)
        {
            pageIds.Remove(pageId);
            pageIds.Insert(0, pageId);
            if (pageIds.Count > capacity)
                pageIds.RemoveRange(capacity, pageIds.Count - capacity);
        }

        /// <summary>Reads the list saved by Write; a missing or unreadable value leaves it empty.</summary>
        public void Read()
        {
            pageIds.Clear();
            using (RegistryKey key = Globals.OptionsRootKey.OpenSubKey(Globals.OptionsRegistryKey))
            {
                string saved = key == null ? null : key.GetValue(ValueName) as string;
                if (saved == null)
                    return;
                foreach (string id in saved.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    int pageId;
                    if (int.TryParse(id, out pageId) && pageIds.Count < capacity)
                        pageIds.Add(pageId);
                }
            }
        }

        public void Write()
        {
            using (RegistryKey key = Globals.OptionsRootKey.CreateSubKey(Globals.OptionsRegistryKey))
                key.SetValue(ValueName, string.Join(",", pageIds.ConvertAll(id => id.ToString()).ToArray()));
        }
    }
}
