/*
 * Builds a fixed catalogue of graph definitions and hands them out by the integer IDs in
 * BuiltinGraphs. The GraphTypeCollection constructor calls Add once per ID. Add turns a title, a
 * y-axis title, a maximum, a per-instance flag and one or more GraphSeries into a GraphType and
 * stores it in a dictionary. Total graphs give their series the "_Total" instance and a label.
 * Per-instance graphs give a null instance and are flagged to load their instances. After
 * construction the dictionary is only read, through GetGraphType.
 */
using System.Collections.Generic;

namespace Melretro.SharePoint.DiagnosticManager.ManagementConsole.Views.Graphs
{
    /// <summary>The IDs of the graphs the server views offer.</summary>
    public static class BuiltinGraphs
    {
        /// <summary>
        /// The IDs run from 1 to 53 with no gaps or repeats. Each one is used as a dictionary key
        /// in the GraphTypeCollection constructor, so two constants with the same value would make
        /// that constructor throw.
        /// </summary>
        public const int OS_CPU_USAGE_TOTAL = 1;
        public const int OS_CPU_USAGE_PER_PROCESS = 2;
        public const int OS_CPU_PROCESSOR_QUEUE = 3;
        public const int OS_CPU_INTERRUPTS = 4;
        public const int OS_CPU_USERvsPRIV = 5;
        public const int OS_DISK_TIME_TOTAL = 6;
        public const int OS_DISK_TIME_PER_DRIVE = 7;
        public const int OS_DISK_QUEUELENGTH_TOTAL = 8;
        public const int OS_DISK_QUEUELENGTH_PER_DRIVE = 9;
        public const int OS_DISK_READSandWRITES_TOTAL = 10;
        public const int OS_DISK_READSandWRITES_PER_DRIVE = 11;
        public const int OS_DISK_IDLETIME_TOTAL = 12;
        public const int OS_DISK_IDLETIME_PER_DRIVE = 13;
        public const int OS_DISK_FREEPCT_TOTAL = 14;
        public const int OS_DISK_FREEPCT_PER_DRIVE = 15;
        public const int OS_DISK_SIZEvsUSED_TOTAL = 16;
        public const int OS_DISK_SIZEvsUSED_PER_DRIVE = 17;
        public const int OS_DISK_AVESECSPEROP_TOTAL = 18;
        public const int OS_DISK_AVESECSPEROP_PER_DRIVE = 19;
        public const int OS_MEMORY_PHYSICAL = 20;
        public const int OS_MEMORY_VIRTUAL = 21;
        public const int OS_MEMORY_PAGEFAULTS_TOTAL = 22;
        public const int OS_MEMORY_PAGEFAULTS_PER_PROCESS = 23;
        public const int OS_MEMORY_NONPAGEDBYTES_TOTAL = 24;
        public const int OS_MEMORY_NONPAGEDBYTES_PER_PROCESS = 25;
        public const int OS_MEMORY_PRIVATEBYTES_TOTAL = 26;
        public const int OS_MEMORY_PRIVATEBYTES_PER_PROCESS = 27;
        public const int OS_MEMORY_PAGEFILEBYTES_TOTAL = 28;
        public const int OS_MEMORY_PAGEFILEBYTES_PER_PROCESS = 29;
        public const int OS_MEMORY_PAGEFILEBYTES_PER_FILE = 30;
        public const int OS_NETWORK_BYTESENT_PER_NIC = 31;
        public const int OS_NETWORK_BYTESRECEIVED_PER_NIC = 32;
        public const int OS_NETWORK_TOTALBYTES_PER_NIC = 33;
        public const int OS_NETWORK_PACKETS_PER_NIC = 34;
        public const int OS_NETWORK_SESSIONS = 35;
        public const int OS_NETWORK_SESSIONSHUNG = 36;
        public const int OS_PAGEFILE_PCTUSED_PER_FILE = 37;
        public const int OS_PAGEFILE_PCTUSEDPEAK_PER_FILE = 38;
        /// <summary>
        /// IDs 39 to 53 cover the Excel calculation, Excel web front end, index and search graphs.
        /// The OS_ constants above them cover CPU, disk, memory, network and paging file.
        /// </summary>
        public const int SP_EXCEL_CALC_ACTIVE_REQUESTS = 39;
        public const int SP_EXCEL_CALC_REQUEST_PROCESSING_TIME = 40;
        public const int SP_EXCEL_CALC_REQUESTS_PER_SECOND = 41;
        public const int SP_EXCEL_WFE_ACTIVE_REQUESTS = 42;
        public const int SP_EXCEL_WFE_REQUEST_PROCESSING_TIME = 43;
        public const int SP_EXCEL_WFE_REQUESTS_PER_SECOND = 44;
        public const int SP_INDEX_ACTIVE_CONNECTIONS = 45;
        public const int SP_INDEX_DOCUMENTS_FILTERED = 46;
        public const int SP_INDEX_INDEX_SIZE = 47;
        public const int SP_INDEX_QUERIES_SUCCEEDED_AND_FAILED = 48;
        public const int SP_SEARCH_BLOCKED_DOCUMENTS = 49;
        public const int SP_SEARCH_IDLE_THREADS = 50;
        public const int SP_SEARCH_PROCESSED_DOCUMENT_RATE = 51;
        public const int SP_SEARCH_RETRIES_PER_SECOND = 52;
        public const int SP_SEARCH_WAITING_DOCUMENTS = 53;
    }

    /// <summary>
    /// The catalogue of graph types: the metrics each graph plots, with its titles and scale. A
    /// graph "per" drive, process, file or interface, and a search or index graph (the server
    /// gathers those per project or catalog), plots each instance the service returns; a total
    /// graph plots the _Total instance.
    /// </summary>
    public class GraphTypeCollection
    {
        /// <summary>
        /// Keyed by BuiltinGraphs ID. Only the constructor writes to it, through Add, so later
        /// lookups always see the same 53 entries.
        /// </summary>
        private readonly Dictionary<int, GraphType> graphTypes = new Dictionary<int, GraphType>();

        /// <summary>
        /// Registers one graph for each BuiltinGraphs constant. Where a metric has both a total
        /// graph and a per-instance graph, both pass the same first GraphSeries number and differ
        /// only in the instance and the flag. For example, both disk time graphs pass 31007: one
        /// with "_Total" and false, the other with null and true.
        /// </summary>
        public GraphTypeCollection()
        {
            // Every graph whose y-axis is "Percent" passes 100 as forcedMax, and every other graph
            // passes 1.
            Add(BuiltinGraphs.OS_CPU_USAGE_TOTAL, "CPU Usage", "Percent", 100, false, new GraphSeries(31003, "_Total", "Total"));
            // A per-instance graph passes a null instance, usually an empty label, and true for
            // perInstance, so Add sets LoadDynamicInstances, HideTotalIfInstances and ShowLegend.
            Add(BuiltinGraphs.OS_CPU_USAGE_PER_PROCESS, "CPU Usage per Process", "Percent", 100, true, new GraphSeries(31031, null, ""));
            Add(BuiltinGraphs.OS_CPU_PROCESSOR_QUEUE, "Processor Queue Length", "Count", 1, false, new GraphSeries(31006, "_Total", "Queue length"));
            Add(BuiltinGraphs.OS_CPU_INTERRUPTS, "Interrupts per Second", "Count", 1, false, new GraphSeries(31030, "_Total", "Interrupts"));
            // Both series read the same _Total instance. Because perInstance is false here, it is
            // the second series alone that makes Add turn the legend on.
            Add(BuiltinGraphs.OS_CPU_USERvsPRIV, "User vs. Privileged Time", "Percent", 100, false, new GraphSeries(31005, "_Total", "User"), new GraphSeries(31004, "_Total", "Privileged"));
            Add(BuiltinGraphs.OS_DISK_TIME_TOTAL, "Disk Time", "Percent", 100, false, new GraphSeries(31007, "_Total", "Disk time"));
            Add(BuiltinGraphs.OS_DISK_TIME_PER_DRIVE, "Disk Time per Drive", "Percent", 100, true, new GraphSeries(31007, null, ""));
            Add(BuiltinGraphs.OS_DISK_QUEUELENGTH_TOTAL, "Disk Queue Length", "Count", 1, false, new GraphSeries(31008, "_Total", "Queue length"));
            Add(BuiltinGraphs.OS_DISK_QUEUELENGTH_PER_DRIVE, "Disk Queue Length per Drive", "Count", 1, true, new GraphSeries(31008, null, ""));
            Add(BuiltinGraphs.OS_DISK_READSandWRITES_TOTAL, "Disk Reads and Writes", "Per second", 1, false, new GraphSeries(31009, "_Total", "Reads"), new GraphSeries(31010, "_Total", "Writes"));
            // Unlike the single-series per-instance graphs, per-instance graphs with two series
            // keep non-empty labels, here Reads and Writes.
            Add(BuiltinGraphs.OS_DISK_READSandWRITES_PER_DRIVE, "Disk Reads and Writes per Drive", "Per second", 1, true, new GraphSeries(31009, null, "Reads"), new GraphSeries(31010, null, "Writes"));
            Add(BuiltinGraphs.OS_DISK_IDLETIME_TOTAL, "Disk Idle Time", "Percent", 100, false, new GraphSeries(31048, "_Total", "Idle time"));
            Add(BuiltinGraphs.OS_DISK_IDLETIME_PER_DRIVE, "Disk Idle Time per Drive", "Percent", 100, true, new GraphSeries(31048, null, ""));
            Add(BuiltinGraphs.OS_DISK_FREEPCT_TOTAL, "Disk Free Space", "Percent", 100, false, new GraphSeries(31045, "_Total", "Free"));
            Add(BuiltinGraphs.OS_DISK_FREEPCT_PER_DRIVE, "Disk Free Space per Drive", "Percent", 100, true, new GraphSeries(31045, null, ""));
            Add(BuiltinGraphs.OS_DISK_SIZEvsUSED_TOTAL, "Disk Size vs. Used", "MB", 1, false, new GraphSeries(31043, "_Total", "Size"), new GraphSeries(31047, "_Total", "Used"));
            Add(BuiltinGraphs.OS_DISK_SIZEvsUSED_PER_DRIVE, "Disk Size vs. Used per Drive", "MB", 1, true, new GraphSeries(31043, null, "Size"), new GraphSeries(31047, null, "Used"));
            Add(BuiltinGraphs.OS_DISK_AVESECSPEROP_TOTAL, "Average Disk Time per Operation", "ms", 1, false, new GraphSeries(31077, "_Total", "Read"), new GraphSeries(31078, "_Total", "Write"));
            Add(BuiltinGraphs.OS_DISK_AVESECSPEROP_PER_DRIVE, "Average Disk Time per Operation per Drive", "ms", 1, true, new GraphSeries(31077, null, "Read"), new GraphSeries(31078, null, "Write"));
            Add(BuiltinGraphs.OS_MEMORY_PHYSICAL, "Physical Memory", "MB", 1, false, new GraphSeries(31026, "_Total", "Total"), new GraphSeries(31023, "_Total", "Free"));
            Add(BuiltinGraphs.OS_MEMORY_VIRTUAL, "Virtual Memory", "MB", 1, false, new GraphSeries(31025, "_Total", "Total"), new GraphSeries(31024, "_Total", "Free"));
            Add(BuiltinGraphs.OS_MEMORY_PAGEFAULTS_TOTAL, "Page Faults", "Per second", 1, false, new GraphSeries(31039, "_Total", "Page faults"));
            Add(BuiltinGraphs.OS_MEMORY_PAGEFAULTS_PER_PROCESS, "Page Faults per Process", "Per second", 1, true, new GraphSeries(31039, null, ""));
            Add(BuiltinGraphs.OS_MEMORY_NONPAGEDBYTES_TOTAL, "Pool Non-paged Bytes", "Bytes", 1, false, new GraphSeries(31040, "_Total", "Non-paged bytes"));
            Add(BuiltinGraphs.OS_MEMORY_NONPAGEDBYTES_PER_PROCESS, "Pool Non-paged Bytes per Process", "Bytes", 1, true, new GraphSeries(31040, null, ""));
            Add(BuiltinGraphs.OS_MEMORY_PRIVATEBYTES_TOTAL, "Memory Usage", "MB", 1, false, new GraphSeries(31037, "_Total", "Memory usage"));
            Add(BuiltinGraphs.OS_MEMORY_PRIVATEBYTES_PER_PROCESS, "Memory Usage per Process", "MB", 1, true, new GraphSeries(31037, null, ""));
            Add(BuiltinGraphs.OS_MEMORY_PAGEFILEBYTES_TOTAL, "Page File Bytes", "MB", 1, false, new GraphSeries(31038, "_Total", "Page file bytes"));
            Add(BuiltinGraphs.OS_MEMORY_PAGEFILEBYTES_PER_PROCESS, "Page File Bytes per Process", "MB", 1, true, new GraphSeries(31038, null, ""));
            // Page file size has only a per-file graph; no total graph is registered for it.
            Add(BuiltinGraphs.OS_MEMORY_PAGEFILEBYTES_PER_FILE, "Page File Size per File", "MB", 1, true, new GraphSeries(31042, null, ""));
            // The four per-interface network graphs have no matching total graph; only the two
            // redirector session graphs below read _Total.
            Add(BuiltinGraphs.OS_NETWORK_BYTESENT_PER_NIC, "Bytes Sent per Network Interface", "Per second", 1, true, new GraphSeries(31053, null, ""));
            Add(BuiltinGraphs.OS_NETWORK_BYTESRECEIVED_PER_NIC, "Bytes Received per Network Interface", "Per second", 1, true, new GraphSeries(31052, null, ""));
            Add(BuiltinGraphs.OS_NETWORK_TOTALBYTES_PER_NIC, "Total Bytes per Network Interface", "Per second", 1, true, new GraphSeries(31054, null, ""));
            Add(BuiltinGraphs.OS_NETWORK_PACKETS_PER_NIC, "Packets per Network Interface", "Per second", 1, true, new GraphSeries(31055, null, ""));
            Add(BuiltinGraphs.OS_NETWORK_SESSIONS, "Redirector Sessions", "Count", 1, false, new GraphSeries(31050, "_Total", "Sessions"));
            Add(BuiltinGraphs.OS_NETWORK_SESSIONSHUNG, "Hung Redirector Sessions", "Count", 1, false, new GraphSeries(31051, "_Total", "Hung sessions"));
            Add(BuiltinGraphs.OS_PAGEFILE_PCTUSED_PER_FILE, "Page File Usage per File", "Percent", 100, true, new GraphSeries(31041, null, ""));
            Add(BuiltinGraphs.OS_PAGEFILE_PCTUSEDPEAK_PER_FILE, "Page File Peak Usage per File", "Percent", 100, true, new GraphSeries(31113, null, ""));
            // The Excel graphs are all total graphs on _Total. The requests graph plots two
            // series, so it gets a legend.
            Add(BuiltinGraphs.SP_EXCEL_CALC_ACTIVE_REQUESTS, "Calculation Services Active Requests", "Count", 1, false, new GraphSeries(31104, "_Total", "Active requests"));
            Add(BuiltinGraphs.SP_EXCEL_CALC_REQUEST_PROCESSING_TIME, "Calculation Services Request Processing Time", "ms", 1, false, new GraphSeries(31105, "_Total", "Processing time"));
            Add(BuiltinGraphs.SP_EXCEL_CALC_REQUESTS_PER_SECOND, "Calculation Services Requests", "Per second", 1, false, new GraphSeries(31108, "_Total", "Requests"), new GraphSeries(31107, "_Total", "Errors"));
            Add(BuiltinGraphs.SP_EXCEL_WFE_ACTIVE_REQUESTS, "Web Front End Active Requests", "Count", 1, false, new GraphSeries(31110, "_Total", "Active requests"));
            Add(BuiltinGraphs.SP_EXCEL_WFE_REQUEST_PROCESSING_TIME, "Web Front End Request Processing Time", "ms", 1, false, new GraphSeries(31111, "_Total", "Processing time"));
            Add(BuiltinGraphs.SP_EXCEL_WFE_REQUESTS_PER_SECOND, "Web Front End Requests", "Per second", 1, false, new GraphSeries(31112, "_Total", "Requests"));
            // The index graphs, and every search graph except Idle Threads, are per-instance with
            // a null instance, yet they keep a non-empty label for their single series.
            Add(BuiltinGraphs.SP_INDEX_ACTIVE_CONNECTIONS, "Active Connections", "Count", 1, true, new GraphSeries(31099, null, "Active connections"));
            Add(BuiltinGraphs.SP_INDEX_DOCUMENTS_FILTERED, "Documents Filtered", "Count", 1, true, new GraphSeries(31100, null, "Documents filtered"));
            Add(BuiltinGraphs.SP_INDEX_INDEX_SIZE, "Index Size", "Count", 1, true, new GraphSeries(31101, null, "Index size"));
            Add(BuiltinGraphs.SP_INDEX_QUERIES_SUCCEEDED_AND_FAILED, "Queries Succeeded and Failed", "Count", 1, true, new GraphSeries(31103, null, "Succeeded"), new GraphSeries(31102, null, "Failed"));
            Add(BuiltinGraphs.SP_SEARCH_BLOCKED_DOCUMENTS, "Blocked Documents", "Count", 1, true, new GraphSeries(31094, null, "Blocked documents"));
            // Idle Threads is the one search graph that reads _Total with perInstance false, so it
            // has no legend.
            Add(BuiltinGraphs.SP_SEARCH_IDLE_THREADS, "Idle Threads", "Count", 1, false, new GraphSeries(31095, "_Total", "Idle threads"));
            Add(BuiltinGraphs.SP_SEARCH_PROCESSED_DOCUMENT_RATE, "Processed Documents", "Per second", 1, true, new GraphSeries(31096, null, "Processed documents"));
            Add(BuiltinGraphs.SP_SEARCH_RETRIES_PER_SECOND, "Retries", "Per second", 1, true, new GraphSeries(31097, null, "Retries"));
            Add(BuiltinGraphs.SP_SEARCH_WAITING_DOCUMENTS, "Waiting Documents", "Count", 1, true, new GraphSeries(31098, null, "Waiting documents"));
        }

        /// <summary>
        /// Builds a GraphType from the arguments, adds each series in the order given and stores
        /// the result under id. Because series is a params array, a graph can pass one or more
        /// series.
        /// </summary>
        private void Add(int id, string title, string yAxisTitle, double forcedMax, bool perInstance, params GraphSeries[] series)
        {
            GraphType graphType = new GraphType(id);
            graphType.Title = title;
            graphType.YAxisTitle = yAxisTitle;
            graphType.ForcedMax = forcedMax;
            // One flag sets both properties. As a result, no graph here has LoadDynamicInstances
            // set without HideTotalIfInstances, or the reverse.
            graphType.LoadDynamicInstances = perInstance;
            graphType.HideTotalIfInstances = perInstance;
            // The legend shows for per-instance graphs and for graphs with more than one series.
            // For example, Disk Time (false, one series) gets none, User vs. Privileged Time
            // (false, two series) gets one, and CPU Usage per Process (true, one series) gets one.
            graphType.ShowLegend = perInstance || series.Length > 1;
            foreach (GraphSeries oneSeries in series)
                graphType.AddSeries(oneSeries);
            // Runs once, after the loop, when all of this graph's series have been added.
            graphType.SetDefaultSeriesCount();
            // Dictionary.Add throws ArgumentException if id is already present, so each ID can be
            // registered only once.
            graphTypes.Add(id, graphType);
        }

        /// <summary>The graph type with the ID, or null when there is none.</summary>
        public GraphType GetGraphType(int id)
        {
            GraphType graphType;
            // TryGetValue avoids the KeyNotFoundException an indexer would throw. An ID outside 1
            // to 53, such as 0, returns null.
            return graphTypes.TryGetValue(id, out graphType) ? graphType : null;
        }
    }
}
