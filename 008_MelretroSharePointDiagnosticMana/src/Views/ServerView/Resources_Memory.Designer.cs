using Melretro.SharePoint.DiagnosticManager.ManagementConsole.Views.Graphs;

namespace Melretro.SharePoint.DiagnosticManager.ManagementConsole.Views.ServerView
{
    partial class Resources_Memory
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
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
            this.tableLayoutPanelMemory = new System.Windows.Forms.TableLayoutPanel();
            this.graphPhysicalMemory = new GraphContainer();
            this.graphVirtualMemory = new GraphContainer();
            this.graphPageFaults = new GraphContainer();
            this.graphPageFile = new GraphContainer();
            this.graphPrivateBytes = new GraphContainer();
            this.graphNonPagedBytes = new GraphContainer();
            this.tableLayoutPanelMemory.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanelMemory
            // 
            this.tableLayoutPanelMemory.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(215)))), ((int)(((byte)(225)))), ((int)(((byte)(243)))));
            this.tableLayoutPanelMemory.ColumnCount = 2;
            this.tableLayoutPanelMemory.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanelMemory.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanelMemory.Controls.Add(this.graphPhysicalMemory, 0, 0);
            this.tableLayoutPanelMemory.Controls.Add(this.graphVirtualMemory, 1, 0);
            this.tableLayoutPanelMemory.Controls.Add(this.graphPageFaults, 0, 1);
            this.tableLayoutPanelMemory.Controls.Add(this.graphPageFile, 1, 1);
            this.tableLayoutPanelMemory.Controls.Add(this.graphPrivateBytes, 0, 2);
            this.tableLayoutPanelMemory.Controls.Add(this.graphNonPagedBytes, 1, 2);
            this.tableLayoutPanelMemory.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanelMemory.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanelMemory.Name = "tableLayoutPanelMemory";
            this.tableLayoutPanelMemory.RowCount = 3;
            this.tableLayoutPanelMemory.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 33.33333F));
            this.tableLayoutPanelMemory.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 33.33333F));
            this.tableLayoutPanelMemory.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 33.33333F));
            this.tableLayoutPanelMemory.Size = new System.Drawing.Size(749, 628);
            this.tableLayoutPanelMemory.TabIndex = 3;
            // 
            // graphPhysicalMemory
            // 
            this.graphPhysicalMemory.BackColor = System.Drawing.Color.White;
            this.graphPhysicalMemory.Dock = System.Windows.Forms.DockStyle.Fill;
            this.graphPhysicalMemory.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.graphPhysicalMemory.ForeColor = System.Drawing.Color.Black;
            this.graphPhysicalMemory.GraphTitle = "Physical Memory (MB)";
            this.graphPhysicalMemory.Location = new System.Drawing.Point(3, 3);
            this.graphPhysicalMemory.Name = "graphPhysicalMemory";
            this.graphPhysicalMemory.Size = new System.Drawing.Size(368, 203);
            this.graphPhysicalMemory.TabIndex = 66;
            // 
            // graphVirtualMemory
            // 
            this.graphVirtualMemory.BackColor = System.Drawing.Color.White;
            this.graphVirtualMemory.Dock = System.Windows.Forms.DockStyle.Fill;
            this.graphVirtualMemory.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.graphVirtualMemory.ForeColor = System.Drawing.Color.Black;
            this.graphVirtualMemory.GraphTitle = "Virtual Memory (MB)";
            this.graphVirtualMemory.Location = new System.Drawing.Point(377, 3);
            this.graphVirtualMemory.Name = "graphVirtualMemory";
            this.graphVirtualMemory.Size = new System.Drawing.Size(369, 203);
            this.graphVirtualMemory.TabIndex = 66;
            // 
            // graphPageFaults
            // 
            this.graphPageFaults.BackColor = System.Drawing.Color.White;
            this.graphPageFaults.Dock = System.Windows.Forms.DockStyle.Fill;
            this.graphPageFaults.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.graphPageFaults.ForeColor = System.Drawing.Color.Black;
            this.graphPageFaults.GraphTitle = "Page Faults Per Second";
            this.graphPageFaults.Location = new System.Drawing.Point(3, 212);
            this.graphPageFaults.Name = "graphPageFaults";
            this.graphPageFaults.Size = new System.Drawing.Size(368, 203);
            this.graphPageFaults.TabIndex = 66;
            // 
            // graphPageFile
            // 
            this.graphPageFile.BackColor = System.Drawing.Color.White;
            this.graphPageFile.Dock = System.Windows.Forms.DockStyle.Fill;
            this.graphPageFile.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.graphPageFile.ForeColor = System.Drawing.Color.Black;
            this.graphPageFile.GraphTitle = "Page File Size (MB)";
            this.graphPageFile.Location = new System.Drawing.Point(377, 212);
            this.graphPageFile.Name = "graphPageFile";
            this.graphPageFile.Size = new System.Drawing.Size(369, 203);
            this.graphPageFile.TabIndex = 66;
            // 
            // graphPrivateBytes
            // 
            this.graphPrivateBytes.BackColor = System.Drawing.Color.White;
            this.graphPrivateBytes.Dock = System.Windows.Forms.DockStyle.Fill;
            this.graphPrivateBytes.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.graphPrivateBytes.ForeColor = System.Drawing.Color.Black;
            this.graphPrivateBytes.GraphTitle = "Private Bytes (MB)";
            this.graphPrivateBytes.Location = new System.Drawing.Point(3, 421);
            this.graphPrivateBytes.Name = "graphPrivateBytes";
            this.graphPrivateBytes.Size = new System.Drawing.Size(368, 204);
            this.graphPrivateBytes.TabIndex = 67;
            // 
            // graphNonPagedBytes
            // 
            this.graphNonPagedBytes.BackColor = System.Drawing.Color.White;
            this.graphNonPagedBytes.Dock = System.Windows.Forms.DockStyle.Fill;
            this.graphNonPagedBytes.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.graphNonPagedBytes.ForeColor = System.Drawing.Color.Black;
            this.graphNonPagedBytes.GraphTitle = "Pool Non-Paged Bytes (MB)";
            this.graphNonPagedBytes.Location = new System.Drawing.Point(377, 421);
            this.graphNonPagedBytes.Name = "graphNonPagedBytes";
            this.graphNonPagedBytes.Size = new System.Drawing.Size(369, 204);
            this.graphNonPagedBytes.TabIndex = 68;
            // 
            // Resources_Memory
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.tableLayoutPanelMemory);
            this.Name = "Resources_Memory";
            this.Size = new System.Drawing.Size(749, 628);
            this.tableLayoutPanelMemory.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.TableLayoutPanel tableLayoutPanelMemory;
        private GraphContainer graphPhysicalMemory;
        private GraphContainer graphVirtualMemory;
        private GraphContainer graphPageFaults;
        private GraphContainer graphPageFile;
        private GraphContainer graphPrivateBytes;
        private GraphContainer graphNonPagedBytes;
    }
}
