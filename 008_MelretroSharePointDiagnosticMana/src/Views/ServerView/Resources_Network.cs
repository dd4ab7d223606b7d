/*
 * Shows six network graphs for one server in a grid of equal cells, three rows by two columns. The
 * constructor builds the controls and keeps the parent server view in pSrvView. It then gives the
 * grid to the base class through containerTable and runs InitialGraphContainers. Only after that
 * does it attach one built-in graph type to each container.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Melretro.SharePoint.DiagnosticManager.ManagementConsole.Views.Graphs;

namespace Melretro.SharePoint.DiagnosticManager.ManagementConsole.Views.ServerView
{
	public class Resources_Network : TabAreaViewClass
	{
		private System.ComponentModel.IContainer components;

		private TableLayoutPanel tableLayoutPanelNetwork;
		private GraphContainer graphTotalBytes;
		private GraphContainer graphPackets;
		private GraphContainer graphReads;
		private GraphContainer graphWrites;
		private GraphContainer graphRedirectorSessions;
		private GraphContainer graphRedirectorSessionsHung;

		public Resources_Network(ServerView parentView)
		{
			InitializeComponent();

			pSrvView = parentView;

			// InitialGraphContainers takes no argument, so the grid reaches it only through this
			// field, which must be set first and only after InitializeComponent has created the
			// grid.
			containerTable = tableLayoutPanelNetwork;
			InitialGraphContainers();

			InitializeGraphs();
		}

		private void InitializeGraphs()
		{
			// Each container here gets exactly one graph type and no label.
			graphTotalBytes.AddGraphType(BuiltinGraphs.OS_NETWORK_TOTALBYTES_PER_NIC);
			graphPackets.AddGraphType(BuiltinGraphs.OS_NETWORK_PACKETS_PER_NIC);
			graphReads.AddGraphType(BuiltinGraphs.OS_NETWORK_BYTESRECEIVED_PER_NIC);
			graphWrites.AddGraphType(BuiltinGraphs.OS_NETWORK_BYTESENT_PER_NIC);
			graphRedirectorSessions.AddGraphType(BuiltinGraphs.OS_NETWORK_SESSIONS);
			graphRedirectorSessionsHung.AddGraphType(BuiltinGraphs.OS_NETWORK_SESSIONSHUNG);
		}

		/// <summary>
		/// Only the designer's component container is disposed here; the grid and graphs are child
		/// controls, and base.Dispose releases them.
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
			this.tableLayoutPanelNetwork = new TableLayoutPanel();
			this.graphTotalBytes = new GraphContainer();
			this.graphPackets = new GraphContainer();
			this.graphReads = new GraphContainer();
			this.graphWrites = new GraphContainer();
			this.graphRedirectorSessions = new GraphContainer();
			this.graphRedirectorSessionsHung = new GraphContainer();
			this.tableLayoutPanelNetwork.SuspendLayout();
			this.SuspendLayout();
			// 
			// tableLayoutPanelNetwork
			// 
			this.tableLayoutPanelNetwork.BackColor = Color.FromArgb(215, 225, 243);
			this.tableLayoutPanelNetwork.ColumnCount = 2;
			this.tableLayoutPanelNetwork.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
			this.tableLayoutPanelNetwork.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
			this.tableLayoutPanelNetwork.Controls.Add(this.graphTotalBytes, 0, 0);
			this.tableLayoutPanelNetwork.Controls.Add(this.graphPackets, 1, 0);
			this.tableLayoutPanelNetwork.Controls.Add(this.graphReads, 0, 1);
			this.tableLayoutPanelNetwork.Controls.Add(this.graphWrites, 1, 1);
			this.tableLayoutPanelNetwork.Controls.Add(this.graphRedirectorSessions, 0, 2);
			this.tableLayoutPanelNetwork.Controls.Add(this.graphRedirectorSessionsHung, 1, 2);
			this.tableLayoutPanelNetwork.Dock = DockStyle.Fill;
			this.tableLayoutPanelNetwork.Location = new Point(0, 0);
			this.tableLayoutPanelNetwork.Name = "tableLayoutPanelNetwork";
			this.tableLayoutPanelNetwork.RowCount = 3;
			this.tableLayoutPanelNetwork.RowStyles.Add(new RowStyle(SizeType.Percent, 33.33333F));
			this.tableLayoutPanelNetwork.RowStyles.Add(new RowStyle(SizeType.Percent, 33.33333F));
			this.tableLayoutPanelNetwork.RowStyles.Add(new RowStyle(SizeType.Percent, 33.33333F));
			this.tableLayoutPanelNetwork.Size = new Size(749, 628);
			this.tableLayoutPanelNetwork.TabIndex = 4;
			// 
			// graphTotalBytes
			// 
			this.graphTotalBytes.BackColor = Color.White;
			this.graphTotalBytes.Dock = DockStyle.Fill;
			this.graphTotalBytes.Font = new Font("Arial", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
			this.graphTotalBytes.ForeColor = Color.Black;
			this.graphTotalBytes.GraphTitle = "Total KBytes per Second";
			this.graphTotalBytes.Location = new Point(3, 3);
			this.graphTotalBytes.Name = "graphTotalBytes";
			this.graphTotalBytes.Size = new Size(368, 203);
			this.graphTotalBytes.TabIndex = 66;
			// 
			// graphPackets
			// 
			this.graphPackets.BackColor = Color.White;
			this.graphPackets.Dock = DockStyle.Fill;
			this.graphPackets.Font = new Font("Arial", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
			this.graphPackets.ForeColor = Color.Black;
			this.graphPackets.GraphTitle = "Packets Per Second";
			this.graphPackets.Location = new Point(377, 3);
			this.graphPackets.Name = "graphPackets";
			this.graphPackets.Size = new Size(369, 203);
			this.graphPackets.TabIndex = 66;
			// 
			// graphReads
			// 
			this.graphReads.BackColor = Color.White;
			this.graphReads.Dock = DockStyle.Fill;
			this.graphReads.Font = new Font("Arial", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
			this.graphReads.ForeColor = Color.Black;
			this.graphReads.GraphTitle = "KBytes Received Per Second";
			this.graphReads.Location = new Point(3, 212);
			this.graphReads.Name = "graphReads";
			this.graphReads.Size = new Size(368, 203);
			this.graphReads.TabIndex = 66;
			// 
			// graphWrites
			// 
			this.graphWrites.BackColor = Color.White;
			this.graphWrites.Dock = DockStyle.Fill;
			this.graphWrites.Font = new Font("Arial", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
			this.graphWrites.ForeColor = Color.Black;
			this.graphWrites.GraphTitle = "KBytes Sent Per Second";
			this.graphWrites.Location = new Point(377, 212);
			this.graphWrites.Name = "graphWrites";
			this.graphWrites.Size = new Size(369, 203);
			this.graphWrites.TabIndex = 66;
			// 
			// graphRedirectorSessions
			// 
			this.graphRedirectorSessions.BackColor = Color.White;
			this.graphRedirectorSessions.Dock = DockStyle.Fill;
			this.graphRedirectorSessions.Font = new Font("Arial", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
			this.graphRedirectorSessions.ForeColor = Color.Black;
			this.graphRedirectorSessions.GraphTitle = "Redirector Sessions";
			this.graphRedirectorSessions.Location = new Point(3, 421);
			this.graphRedirectorSessions.Name = "graphRedirectorSessions";
			this.graphRedirectorSessions.Size = new Size(368, 204);
			this.graphRedirectorSessions.TabIndex = 67;
			// 
			// graphRedirectorSessionsHung
			// 
			this.graphRedirectorSessionsHung.BackColor = Color.White;
			this.graphRedirectorSessionsHung.Dock = DockStyle.Fill;
			this.graphRedirectorSessionsHung.Font = new Font("Arial", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
			this.graphRedirectorSessionsHung.ForeColor = Color.Black;
			this.graphRedirectorSessionsHung.GraphTitle = "Redirector Sessions Hung";
			this.graphRedirectorSessionsHung.Location = new Point(377, 421);
			this.graphRedirectorSessionsHung.Name = "graphRedirectorSessionsHung";
			this.graphRedirectorSessionsHung.Size = new Size(369, 204);
			this.graphRedirectorSessionsHung.TabIndex = 68;
			// 
			// Resources_Network
			// 
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.BackColor = Color.White;
			this.Controls.Add(this.tableLayoutPanelNetwork);
			this.Name = "Resources_Network";
			this.Size = new Size(749, 628);
			this.tableLayoutPanelNetwork.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		#endregion
	}
}
