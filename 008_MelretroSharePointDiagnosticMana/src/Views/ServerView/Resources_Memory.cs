/*
 * Fills the memory tab of a server view with six graph panels for physical and virtual memory,
 * page faults, page file size, private bytes and pool non-paged bytes, and registers the graph
 * types each panel offers. Construction follows the same order as the disk tab: controls, parent
 * link, table, InitialGraphContainers, then graph types.
 */
using DevComponents.DotNetBar;

using Melretro.SharePoint.DiagnosticManager.ManagementConsole.Views.Graphs;

using System.Drawing;
using System.IO;
using System.Data.SqlTypes;
using System.Windows.Forms;
using Size=System.Drawing.Size;

namespace Melretro.SharePoint.DiagnosticManager.ManagementConsole.Views.ServerView
{
    public partial class Resources_Memory : TabAreaViewClass
    {
        #region Constructor
        public Resources_Memory(ServerView parentView)
        {
            InitializeComponent();
            pSrvView = parentView;

            // Set only after InitializeComponent has created tableLayoutPanelMemory, and before
            // InitialGraphContainers runs.
            containerTable = tableLayoutPanelMemory;
            InitialGraphContainers();

            InitializeGraphs();
        }
        #endregion

        private void InitializeGraphs()
        {
            // Physical and virtual memory each get a single graph type, added without a label.
            graphPhysicalMemory.AddGraphType(BuiltinGraphs.OS_MEMORY_PHYSICAL);

            graphVirtualMemory.AddGraphType(BuiltinGraphs.OS_MEMORY_VIRTUAL);

            graphPageFaults.AddGraphType(BuiltinGraphs.OS_MEMORY_PAGEFAULTS_TOTAL, "Total");
            graphPageFaults.AddGraphType(BuiltinGraphs.OS_MEMORY_PAGEFAULTS_PER_PROCESS, "Per Process");

            // The page file panel is the only one here with three variants: total, per page file
            // and per process.
            graphPageFile.AddGraphType(BuiltinGraphs.OS_MEMORY_PAGEFILEBYTES_TOTAL, "Total");
            graphPageFile.AddGraphType(BuiltinGraphs.OS_MEMORY_PAGEFILEBYTES_PER_FILE, "Per Page File");
            graphPageFile.AddGraphType(BuiltinGraphs.OS_MEMORY_PAGEFILEBYTES_PER_PROCESS, "Per Process");

            graphPrivateBytes.AddGraphType(BuiltinGraphs.OS_MEMORY_PRIVATEBYTES_TOTAL, "Total");
            graphPrivateBytes.AddGraphType(BuiltinGraphs.OS_MEMORY_PRIVATEBYTES_PER_PROCESS, "Per Process");

            graphNonPagedBytes.AddGraphType(BuiltinGraphs.OS_MEMORY_NONPAGEDBYTES_TOTAL, "Total");
            graphNonPagedBytes.AddGraphType(BuiltinGraphs.OS_MEMORY_NONPAGEDBYTES_PER_PROCESS, "Per Process");
        }
    }
}
