/*
 * Builds the CPU tab of a server view: the designer places four graph containers in a two-by-two
 * table, then the constructor passes the parent view and table to the base class and registers
 * built-in CPU graph types on each container.
 */
using System.Windows.Forms;
using Melretro.SharePoint.DiagnosticManager.ManagementConsole.Views.Graphs;

namespace Melretro.SharePoint.DiagnosticManager.ManagementConsole.Views.ServerView
{
    public partial class Resources_CPU : TabAreaViewClass
    {
        public Resources_CPU(ServerView parentView)
        {
            // Must run first; it creates the table and graphs used below.
            InitializeComponent();

            pSrvView = parentView;

            containerTable = tableLayoutPanelCPU;

            InitialGraphContainers();

            InitializeGraphs();
        }

        private void InitializeGraphs()
        {
            // Only this container gets two graph types, each with a label.
            graphCpuUsage.AddGraphType(BuiltinGraphs.OS_CPU_USAGE_TOTAL, "Total");
            graphCpuUsage.AddGraphType(BuiltinGraphs.OS_CPU_USAGE_PER_PROCESS, "Per Process");

            graphProcessorQueueLength.AddGraphType(BuiltinGraphs.OS_CPU_PROCESSOR_QUEUE);

            graphInterrupts.AddGraphType(BuiltinGraphs.OS_CPU_INTERRUPTS);

            graphUserVsPrivileged.AddGraphType(BuiltinGraphs.OS_CPU_USERvsPRIV);
        }
    }
}
