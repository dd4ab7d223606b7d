using Melretro.SharePoint.DiagnosticManager.ManagementConsole.Views.Graphs;

namespace Melretro.SharePoint.DiagnosticManager.ManagementConsole.Views.ServerView
{
    partial class Resources_Disk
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
            this.tableLayoutPanelDisk = new System.Windows.Forms.TableLayoutPanel();
            this.graphDiskSize = new GraphContainer();
            this.graphDiskFree = new GraphContainer();
            this.graphDiskQueueLength = new GraphContainer();
            this.graphDiskIdle = new GraphContainer();
            this.graphReadsWrites = new GraphContainer();
            this.graphDiskTime = new GraphContainer();
            this.tableLayoutPanelDisk.SuspendLayout();
            this.SuspendLayout();

            // 
            // tableLayoutPanelDisk
            // 
            this.tableLayoutPanelDisk.BackColor = System.Drawing.Color.Transparent;
            this.tableLayoutPanelDisk.ColumnCount = 2;
            this.tableLayoutPanelDisk.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanelDisk.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanelDisk.Controls.Add(this.graphDiskSize, 0, 0);
            this.tableLayoutPanelDisk.Controls.Add(this.graphDiskFree, 0, 1);
            this.tableLayoutPanelDisk.Controls.Add(this.graphDiskQueueLength, 0, 2);
            this.tableLayoutPanelDisk.Controls.Add(this.graphDiskIdle, 1, 2);
            this.tableLayoutPanelDisk.Controls.Add(this.graphReadsWrites, 1, 1);
            this.tableLayoutPanelDisk.Controls.Add(this.graphDiskTime, 1, 0);
            this.tableLayoutPanelDisk.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanelDisk.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanelDisk.Name = "tableLayoutPanelDisk";
            this.tableLayoutPanelDisk.RowCount = 3;
            this.tableLayoutPanelDisk.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 33.33333F));
            this.tableLayoutPanelDisk.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 33.33333F));
            this.tableLayoutPanelDisk.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 33.33333F));
            this.tableLayoutPanelDisk.Size = new System.Drawing.Size(749, 628);
            this.tableLayoutPanelDisk.TabIndex = 1;
            // 
            // graphDiskSize
            // 
            this.graphDiskSize.BackColor = System.Drawing.Color.White;
            this.graphDiskSize.Dock = System.Windows.Forms.DockStyle.Fill;
            this.graphDiskSize.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.graphDiskSize.ForeColor = System.Drawing.Color.Black;
            this.graphDiskSize.GraphTitle = "Disk Space (GB)";
            this.graphDiskSize.Location = new System.Drawing.Point(3, 3);
            this.graphDiskSize.Name = "graphDiskSize";
            this.graphDiskSize.Size = new System.Drawing.Size(368, 203);
            this.graphDiskSize.TabIndex = 64;
            // 
            // graphDiskFree
            // 
            this.graphDiskFree.BackColor = System.Drawing.Color.White;
            this.graphDiskFree.Dock = System.Windows.Forms.DockStyle.Fill;
            this.graphDiskFree.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.graphDiskFree.ForeColor = System.Drawing.Color.Black;
            this.graphDiskFree.GraphTitle = "Disk Free (%)";
            this.graphDiskFree.Location = new System.Drawing.Point(3, 212);
            this.graphDiskFree.Name = "graphDiskFree";
            this.graphDiskFree.Size = new System.Drawing.Size(368, 203);
            this.graphDiskFree.TabIndex = 65;
            // 
            // graphDiskQueueLength
            // 
            this.graphDiskQueueLength.BackColor = System.Drawing.Color.White;
            this.graphDiskQueueLength.Dock = System.Windows.Forms.DockStyle.Fill;
            this.graphDiskQueueLength.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.graphDiskQueueLength.ForeColor = System.Drawing.Color.Black;
            this.graphDiskQueueLength.GraphTitle = "Disk Queue Length";
            this.graphDiskQueueLength.Location = new System.Drawing.Point(3, 421);
            this.graphDiskQueueLength.Name = "graphDiskQueueLength";
            this.graphDiskQueueLength.Size = new System.Drawing.Size(368, 204);
            this.graphDiskQueueLength.TabIndex = 4;
            // 
            // graphDiskIdle
            // 
            this.graphDiskIdle.BackColor = System.Drawing.Color.White;
            this.graphDiskIdle.Dock = System.Windows.Forms.DockStyle.Fill;
            this.graphDiskIdle.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.graphDiskIdle.ForeColor = System.Drawing.Color.Black;
            this.graphDiskIdle.GraphTitle = "Disk Time Per Operation (ms)";
            this.graphDiskIdle.Location = new System.Drawing.Point(377, 421);
            this.graphDiskIdle.Name = "graphDiskIdle";
            this.graphDiskIdle.Size = new System.Drawing.Size(369, 204);
            this.graphDiskIdle.TabIndex = 5;
            // 
            // graphReadsWrites
            // 
            this.graphReadsWrites.BackColor = System.Drawing.Color.White;
            this.graphReadsWrites.Dock = System.Windows.Forms.DockStyle.Fill;
            this.graphReadsWrites.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.graphReadsWrites.ForeColor = System.Drawing.Color.Black;
            this.graphReadsWrites.GraphTitle = "Disk Reads && Writes/sec";
            this.graphReadsWrites.Location = new System.Drawing.Point(377, 212);
            this.graphReadsWrites.Name = "graphReadsWrites";
            this.graphReadsWrites.Size = new System.Drawing.Size(369, 203);
            this.graphReadsWrites.TabIndex = 6;
            // 
            // graphDiskTime
            // 
            this.graphDiskTime.BackColor = System.Drawing.Color.White;
            this.graphDiskTime.Dock = System.Windows.Forms.DockStyle.Fill;
            this.graphDiskTime.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.graphDiskTime.ForeColor = System.Drawing.Color.Black;
            this.graphDiskTime.GraphTitle = "";
            this.graphDiskTime.Location = new System.Drawing.Point(377, 3);
            this.graphDiskTime.Name = "graphDiskTime";
            this.graphDiskTime.Size = new System.Drawing.Size(369, 203);
            this.graphDiskTime.TabIndex = 7;

            // 
            // Resources_Disk
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.tableLayoutPanelDisk);
            this.Name = "Resources_Disk";
            this.Size = new System.Drawing.Size(749, 628);
            this.tableLayoutPanelDisk.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.TableLayoutPanel tableLayoutPanelDisk;
        private GraphContainer graphDiskSize;
        private GraphContainer graphDiskFree;
        private GraphContainer graphDiskQueueLength;
        private GraphContainer graphDiskIdle;
        private GraphContainer graphReadsWrites;
        private GraphContainer graphDiskTime;
    }
}
