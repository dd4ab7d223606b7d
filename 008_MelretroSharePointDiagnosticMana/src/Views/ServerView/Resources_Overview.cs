/*
 * Shows a six-graph summary of one server's CPU, network, memory, paging and disk use in a grid of
 * equal cells, three rows by two columns. It builds in the same order as the other resource tabs.
 * The controls come first, then the parent view is stored in pSrvView. The grid goes to the base
 * class through containerTable before InitialGraphContainers runs, and graph types are attached
 * last.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Melretro.SharePoint.DiagnosticManager.ManagementConsole.Views.Graphs;

namespace Melretro.SharePoint.DiagnosticManager.ManagementConsole.Views.ServerView
{
    public class Resources_Overview : TabAreaViewClass
    {
        private System.ComponentModel.IContainer components;

        private TableLayoutPanel tableLayoutPanelCPU;
        private GraphContainer graphCpuUsage;
        private GraphContainer graphNetworkOperations;
        private GraphContainer graphMemoryUsage;
        private GraphContainer graphMemoryPaging;
        private GraphContainer graphDiskFree;
        private GraphContainer graphDiskSecondsPerOperation;

        public Resources_Overview(ServerView parentView)
        {
            InitializeComponent();

            pSrvView = parentView;

            // containerTable is the only way the grid reaches InitialGraphContainers, so it is set
            // just before that call.
            containerTable = tableLayoutPanelCPU;
            InitialGraphContainers();

            InitializeGraphs();
        }

        private void InitializeGraphs()
        {
            // The CPU and disk-space containers each get two labelled types, a total one first and
            // a per-item one second. The other four containers get one unlabelled type each.
            graphCpuUsage.AddGraphType(BuiltinGraphs.OS_CPU_USAGE_TOTAL, "Total");
            graphCpuUsage.AddGraphType(BuiltinGraphs.OS_CPU_USAGE_PER_PROCESS, "Per Process");

            // This is the same per-NIC total-bytes type that fills the first cell of the network
            // tab.
            graphNetworkOperations.AddGraphType(BuiltinGraphs.OS_NETWORK_TOTALBYTES_PER_NIC);

            graphMemoryUsage.AddGraphType(BuiltinGraphs.OS_MEMORY_PHYSICAL);

            graphMemoryPaging.AddGraphType(BuiltinGraphs.OS_MEMORY_PAGEFAULTS_TOTAL);

            graphDiskFree.AddGraphType(BuiltinGraphs.OS_DISK_SIZEvsUSED_TOTAL, "Total");
            graphDiskFree.AddGraphType(BuiltinGraphs.OS_DISK_SIZEvsUSED_PER_DRIVE, "Per Drive");

            graphDiskSecondsPerOperation.AddGraphType(BuiltinGraphs.OS_DISK_AVESECSPEROP_TOTAL);

        }

        /// <summary>
        /// Only the designer's component container is released here; child controls go through
        /// base.Dispose.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.tableLayoutPanelCPU = new TableLayoutPanel();
            this.graphCpuUsage = new GraphContainer();
            this.graphNetworkOperations = new GraphContainer();
            this.graphMemoryUsage = new GraphContainer();
            this.graphMemoryPaging = new GraphContainer();
            this.graphDiskFree = new GraphContainer();
            this.graphDiskSecondsPerOperation = new GraphContainer();
            this.tableLayoutPanelCPU.SuspendLayout();
            this.SuspendLayout();
            //
            // tableLayoutPanelCPU
            //
            this.tableLayoutPanelCPU.BackColor = Color.FromArgb(215, 225, 243);
            this.tableLayoutPanelCPU.ColumnCount = 2;
            this.tableLayoutPanelCPU.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            this.tableLayoutPanelCPU.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            this.tableLayoutPanelCPU.Controls.Add(this.graphCpuUsage, 0, 0);
            this.tableLayoutPanelCPU.Controls.Add(this.graphNetworkOperations, 1, 0);
            this.tableLayoutPanelCPU.Controls.Add(this.graphMemoryUsage, 0, 1);
            this.tableLayoutPanelCPU.Controls.Add(this.graphMemoryPaging, 1, 1);
            this.tableLayoutPanelCPU.Controls.Add(this.graphDiskFree, 0, 2);
            this.tableLayoutPanelCPU.Controls.Add(this.graphDiskSecondsPerOperation, 1, 2);
            this.tableLayoutPanelCPU.Dock = DockStyle.Fill;
            this.tableLayoutPanelCPU.Location = new Point(0, 0);
            this.tableLayoutPanelCPU.Name = "tableLayoutPanelCPU";
            this.tableLayoutPanelCPU.RowCount = 3;
            this.tableLayoutPanelCPU.RowStyles.Add(new RowStyle(SizeType.Percent, 33.33333F));
            this.tableLayoutPanelCPU.RowStyles.Add(new RowStyle(SizeType.Percent, 33.33333F));
            this.tableLayoutPanelCPU.RowStyles.Add(new RowStyle(SizeType.Percent, 33.33333F));
            this.tableLayoutPanelCPU.Size = new Size(749, 628);
            this.tableLayoutPanelCPU.TabIndex = 4;
            // 
            // graphCpuUsage
            // 
            this.graphCpuUsage.BackColor = Color.White;
            this.graphCpuUsage.Dock = DockStyle.Fill;
            this.graphCpuUsage.Font = new Font("Arial", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.graphCpuUsage.ForeColor = Color.Black;
            this.graphCpuUsage.GraphTitle = "CPU Usage (%)";
            this.graphCpuUsage.Location = new Point(3, 3);
            this.graphCpuUsage.Name = "graphCpuUsage";
            this.graphCpuUsage.Size = new Size(368, 203);
            this.graphCpuUsage.TabIndex = 66;
            // 
            // graphNetworkOperations
            // 
            this.graphNetworkOperations.BackColor = Color.White;
            this.graphNetworkOperations.Dock = DockStyle.Fill;
            this.graphNetworkOperations.Font = new Font("Arial", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.graphNetworkOperations.ForeColor = Color.Black;
            this.graphNetworkOperations.GraphTitle = "Network KBytes Per Second";
            this.graphNetworkOperations.Location = new Point(377, 3);
            this.graphNetworkOperations.Name = "graphNetworkOperations";
            this.graphNetworkOperations.Size = new Size(369, 203);
            this.graphNetworkOperations.TabIndex = 66;
            // 
            // graphMemoryUsage
            // 
            this.graphMemoryUsage.BackColor = Color.White;
            this.graphMemoryUsage.Dock = DockStyle.Fill;
            this.graphMemoryUsage.Font = new Font("Arial", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.graphMemoryUsage.ForeColor = Color.Black;
            this.graphMemoryUsage.GraphTitle = "Memory Usage (MB)";
            this.graphMemoryUsage.Location = new Point(3, 212);
            this.graphMemoryUsage.Name = "graphMemoryUsage";
            this.graphMemoryUsage.Size = new Size(368, 203);
            this.graphMemoryUsage.TabIndex = 66;
            // 
            // graphMemoryPaging
            // 
            this.graphMemoryPaging.BackColor = Color.White;
            this.graphMemoryPaging.Dock = DockStyle.Fill;
            this.graphMemoryPaging.Font = new Font("Arial", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.graphMemoryPaging.ForeColor = Color.Black;
            this.graphMemoryPaging.GraphTitle = "Page Faults Per Second";
            this.graphMemoryPaging.Location = new Point(377, 212);
            this.graphMemoryPaging.Name = "graphMemoryPaging";
            this.graphMemoryPaging.Size = new Size(369, 203);
            this.graphMemoryPaging.TabIndex = 66;
            // 
            // graphDiskFree
            // 
            this.graphDiskFree.BackColor = Color.White;
            this.graphDiskFree.Dock = DockStyle.Fill;
            this.graphDiskFree.Font = new Font("Arial", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.graphDiskFree.ForeColor = Color.Black;
            this.graphDiskFree.GraphTitle = "Disk Space (GB)";
            this.graphDiskFree.Location = new Point(3, 421);
            this.graphDiskFree.Name = "graphDiskFree";
            this.graphDiskFree.Size = new Size(368, 204);
            this.graphDiskFree.TabIndex = 67;
            // 
            // graphDiskSecondsPerOperation
            // 
            this.graphDiskSecondsPerOperation.BackColor = Color.White;
            this.graphDiskSecondsPerOperation.Dock = DockStyle.Fill;
            this.graphDiskSecondsPerOperation.Font = new Font("Arial", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.graphDiskSecondsPerOperation.ForeColor = Color.Black;
            this.graphDiskSecondsPerOperation.GraphTitle = "Disk Time Per Operation (ms)";
            this.graphDiskSecondsPerOperation.Location = new Point(377, 421);
            this.graphDiskSecondsPerOperation.Name = "graphDiskSecondsPerOperation";
            this.graphDiskSecondsPerOperation.Size = new Size(369, 204);
            this.graphDiskSecondsPerOperation.TabIndex = 68;
            // 
            // Resources_Overview
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.White;
            this.Controls.Add(this.tableLayoutPanelCPU);
            this.Name = "Resources_Overview";
            this.Size = new Size(749, 628);
            this.tableLayoutPanelCPU.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
