/*
 * Fills the disk tab of a server view with six graph panels, laid out in a two-column, three-row
 * table, and gives each panel the graph types a user can pick from. The constructor builds the
 * controls, links the view to its parent and its table, calls InitialGraphContainers, and only
 * then registers each panel's total and per-drive variants.
 */
using DevComponents.DotNetBar;

using Melretro.SharePoint.DiagnosticManager.ManagementConsole.Views.Graphs;

using System.Drawing;
using System.Data.SqlTypes;
using System.Windows.Forms;
using Size=System.Drawing.Size;

namespace Melretro.SharePoint.DiagnosticManager.ManagementConsole.Views.ServerView
{
    public partial class Resources_Disk : TabAreaViewClass
    {
        #region Constructor
        public Resources_Disk(ServerView parentView)
        {
            InitializeComponent();
            pSrvView = parentView;

            // tableLayoutPanelDisk exists only after InitializeComponent has run, so this
            // assignment must stay after that call and before InitialGraphContainers.
            containerTable = tableLayoutPanelDisk;
            InitialGraphContainers();

            InitializeGraphs();
        }
        #endregion

        private void InitializeGraphs()
        {
            graphDiskSize.AddGraphType(BuiltinGraphs.OS_DISK_SIZEvsUSED_TOTAL, "Total");
            graphDiskSize.AddGraphType(BuiltinGraphs.OS_DISK_SIZEvsUSED_PER_DRIVE, "Per Drive");

            // graphDiskTime has an empty title in the designer, so its four entries carry the
            // metric in their labels: disk time and idle time, each as total and per drive.
            graphDiskTime.AddGraphType(BuiltinGraphs.OS_DISK_TIME_TOTAL, "Disk Time (%) - Total");
            graphDiskTime.AddGraphType(BuiltinGraphs.OS_DISK_TIME_PER_DRIVE, "Disk Time (%) - Per Drive");

            graphDiskTime.AddGraphType(BuiltinGraphs.OS_DISK_IDLETIME_TOTAL, "Idle Time (%) - Total");
            graphDiskTime.AddGraphType(BuiltinGraphs.OS_DISK_IDLETIME_PER_DRIVE, "Idle Time (%) - Per Drive");

            graphDiskFree.AddGraphType(BuiltinGraphs.OS_DISK_FREEPCT_TOTAL, "Total");
            graphDiskFree.AddGraphType(BuiltinGraphs.OS_DISK_FREEPCT_PER_DRIVE, "Per Drive");

            graphReadsWrites.AddGraphType(BuiltinGraphs.OS_DISK_READSandWRITES_TOTAL, "Total");
            graphReadsWrites.AddGraphType(BuiltinGraphs.OS_DISK_READSandWRITES_PER_DRIVE, "Per Drive");

            graphDiskQueueLength.AddGraphType(BuiltinGraphs.OS_DISK_QUEUELENGTH_TOTAL, "Total");
            graphDiskQueueLength.AddGraphType(BuiltinGraphs.OS_DISK_QUEUELENGTH_PER_DRIVE, "Per Drive");

            // graphDiskIdle is titled "Disk Time Per Operation (ms)" in the designer and gets the
            // average-seconds-per-operation types, not idle time.
            graphDiskIdle.AddGraphType(BuiltinGraphs.OS_DISK_AVESECSPEROP_TOTAL, "Total");
            graphDiskIdle.AddGraphType(BuiltinGraphs.OS_DISK_AVESECSPEROP_PER_DRIVE, "Per Drive");
        }
    }
}
