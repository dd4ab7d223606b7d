/*
 * Shows four paging-file graphs in a two-by-two grid of equal cells. It builds in the same order
 * as the other resource tabs. The controls come first, then the parent view is stored. The grid
 * goes to the base class through containerTable before InitialGraphContainers runs, and graph
 * types are attached last.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;


using Melretro.SharePoint.DiagnosticManager.ManagementConsole.Views.Graphs;

namespace Melretro.SharePoint.DiagnosticManager.ManagementConsole.Views.ServerView
{
	public class Resources_PagingFile : TabAreaViewClass
	{
		private System.ComponentModel.IContainer components;

		private TableLayoutPanel tableLayoutPanelPagingFile;
		private GraphContainer graphPercentUsed;
		private GraphContainer graphPercentUsedPeak;
		private GraphContainer graphBytes;
		private GraphContainer graphFaults;

		public Resources_PagingFile(ServerView parentView)
		{
			InitializeComponent();

			pSrvView = parentView;

			// InitialGraphContainers takes no argument and gets the grid only through this field,
			// so this assignment must come first.
			containerTable = tableLayoutPanelPagingFile;
			InitialGraphContainers();

			InitializeGraphs();
		}

		private void InitializeGraphs()
		{
			// The size and fault containers get two labelled types each, while both percent-used
			// containers get a single type that still carries a label.
			graphBytes.AddGraphType(BuiltinGraphs.OS_MEMORY_PAGEFILEBYTES_PER_FILE, "Per Page File");
			graphBytes.AddGraphType(BuiltinGraphs.OS_MEMORY_PAGEFILEBYTES_PER_PROCESS, "Per Process");

			// This total page-fault type is the same one the overview tab shows alone, under the
			// same title.
			graphFaults.AddGraphType(BuiltinGraphs.OS_MEMORY_PAGEFAULTS_TOTAL,"Total");
			graphFaults.AddGraphType(BuiltinGraphs.OS_MEMORY_PAGEFAULTS_PER_PROCESS,"Per Process");
			
			graphPercentUsed.AddGraphType(BuiltinGraphs.OS_PAGEFILE_PCTUSED_PER_FILE, "Per Page File");

			graphPercentUsedPeak.AddGraphType(BuiltinGraphs.OS_PAGEFILE_PCTUSEDPEAK_PER_FILE, "Per Page File");
		}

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
			this.tableLayoutPanelPagingFile = new System.Windows.Forms.TableLayoutPanel();
			this.graphBytes = new Melretro.SharePoint.DiagnosticManager.ManagementConsole.Views.Graphs.GraphContainer();
			this.graphFaults = new Melretro.SharePoint.DiagnosticManager.ManagementConsole.Views.Graphs.GraphContainer();
			this.graphPercentUsed = new Melretro.SharePoint.DiagnosticManager.ManagementConsole.Views.Graphs.GraphContainer();
			this.graphPercentUsedPeak = new Melretro.SharePoint.DiagnosticManager.ManagementConsole.Views.Graphs.GraphContainer();
			this.tableLayoutPanelPagingFile.SuspendLayout();
			this.SuspendLayout();
			// 
			// tableLayoutPanelPagingFile
			// 
			this.tableLayoutPanelPagingFile.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(215)))), ((int)(((byte)(225)))), ((int)(((byte)(243)))));
			this.tableLayoutPanelPagingFile.ColumnCount = 2;
			this.tableLayoutPanelPagingFile.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
			this.tableLayoutPanelPagingFile.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
			this.tableLayoutPanelPagingFile.Controls.Add(this.graphBytes, 0, 0);
			this.tableLayoutPanelPagingFile.Controls.Add(this.graphFaults, 1, 0);
			this.tableLayoutPanelPagingFile.Controls.Add(this.graphPercentUsed, 0, 1);
			this.tableLayoutPanelPagingFile.Controls.Add(this.graphPercentUsedPeak, 1, 1);
			this.tableLayoutPanelPagingFile.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tableLayoutPanelPagingFile.Location = new System.Drawing.Point(0, 0);
			this.tableLayoutPanelPagingFile.Name = "tableLayoutPanelPagingFile";
			this.tableLayoutPanelPagingFile.RowCount = 2;
			this.tableLayoutPanelPagingFile.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
			this.tableLayoutPanelPagingFile.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
			this.tableLayoutPanelPagingFile.Size = new System.Drawing.Size(749, 628);
			this.tableLayoutPanelPagingFile.TabIndex = 3;
			// 
			// graphBytes
			// 
			this.graphBytes.BackColor = System.Drawing.Color.White;
			this.graphBytes.Dock = System.Windows.Forms.DockStyle.Fill;
			this.graphBytes.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.graphBytes.ForeColor = System.Drawing.Color.Black;
			this.graphBytes.GraphTitle = "Page File Size (MB)";
			this.graphBytes.Location = new System.Drawing.Point(3, 3);
			this.graphBytes.Name = "graphBytes";
			this.graphBytes.Size = new System.Drawing.Size(368, 308);
			this.graphBytes.TabIndex = 66;
			// 
			// graphFaults
			// 
			this.graphFaults.BackColor = System.Drawing.Color.White;
			this.graphFaults.Dock = System.Windows.Forms.DockStyle.Fill;
			this.graphFaults.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.graphFaults.ForeColor = System.Drawing.Color.Black;
			this.graphFaults.GraphTitle = "Page Faults Per Second";
			this.graphFaults.Location = new System.Drawing.Point(377, 3);
			this.graphFaults.Name = "graphFaults";
			this.graphFaults.Size = new System.Drawing.Size(369, 308);
			this.graphFaults.TabIndex = 66;
			// 
			// graphPercentUsed
			// 
			this.graphPercentUsed.BackColor = System.Drawing.Color.White;
			this.graphPercentUsed.Dock = System.Windows.Forms.DockStyle.Fill;
			this.graphPercentUsed.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.graphPercentUsed.ForeColor = System.Drawing.Color.Black;
			this.graphPercentUsed.GraphTitle = "Page File Percent Used";
			this.graphPercentUsed.Location = new System.Drawing.Point(3, 317);
			this.graphPercentUsed.Name = "graphPercentUsed";
			this.graphPercentUsed.Size = new System.Drawing.Size(368, 308);
			this.graphPercentUsed.TabIndex = 66;
			// 
			// graphPercentUsedPeak
			// 
			this.graphPercentUsedPeak.BackColor = System.Drawing.Color.White;
			this.graphPercentUsedPeak.Dock = System.Windows.Forms.DockStyle.Fill;
			this.graphPercentUsedPeak.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.graphPercentUsedPeak.ForeColor = System.Drawing.Color.Black;
			this.graphPercentUsedPeak.GraphTitle = "Page File Percent Used Peak";
			this.graphPercentUsedPeak.Location = new System.Drawing.Point(377, 317);
			this.graphPercentUsedPeak.Name = "graphPercentUsedPeak";
			this.graphPercentUsedPeak.Size = new System.Drawing.Size(369, 308);
			this.graphPercentUsedPeak.TabIndex = 66;
			// 
			// Resources_PagingFile
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.White;
			this.Controls.Add(this.tableLayoutPanelPagingFile);
			this.Name = "Resources_PagingFile";
			this.Size = new System.Drawing.Size(749, 628);
			this.tableLayoutPanelPagingFile.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		#endregion
	}
}
