namespace Melretro.SharePoint.DiagnosticManager.ManagementConsole.Views.ServerView
{
    partial class Resources_CPU
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary> 
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanelCPU;
        private Melretro.SharePoint.DiagnosticManager.ManagementConsole.Views.Graphs.GraphContainer graphCpuUsage;
        private Melretro.SharePoint.DiagnosticManager.ManagementConsole.Views.Graphs.GraphContainer graphProcessorQueueLength;
        private Melretro.SharePoint.DiagnosticManager.ManagementConsole.Views.Graphs.GraphContainer graphInterrupts;
        private Melretro.SharePoint.DiagnosticManager.ManagementConsole.Views.Graphs.GraphContainer graphUserVsPrivileged;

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

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.tableLayoutPanelCPU = new System.Windows.Forms.TableLayoutPanel();
            this.graphCpuUsage = new Melretro.SharePoint.DiagnosticManager.ManagementConsole.Views.Graphs.GraphContainer();
            this.graphProcessorQueueLength = new Melretro.SharePoint.DiagnosticManager.ManagementConsole.Views.Graphs.GraphContainer();
            this.graphInterrupts = new Melretro.SharePoint.DiagnosticManager.ManagementConsole.Views.Graphs.GraphContainer();
            this.graphUserVsPrivileged = new Melretro.SharePoint.DiagnosticManager.ManagementConsole.Views.Graphs.GraphContainer();
            this.tableLayoutPanelCPU.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanelCPU
            // 
            this.tableLayoutPanelCPU.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(215)))), ((int)(((byte)(225)))), ((int)(((byte)(243)))));
            this.tableLayoutPanelCPU.ColumnCount = 2;
            this.tableLayoutPanelCPU.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanelCPU.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanelCPU.Controls.Add(this.graphCpuUsage, 0, 0);
            this.tableLayoutPanelCPU.Controls.Add(this.graphProcessorQueueLength, 1, 0);
            this.tableLayoutPanelCPU.Controls.Add(this.graphInterrupts, 0, 1);
            this.tableLayoutPanelCPU.Controls.Add(this.graphUserVsPrivileged, 1, 1);
            this.tableLayoutPanelCPU.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanelCPU.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanelCPU.Name = "tableLayoutPanelCPU";
            this.tableLayoutPanelCPU.RowCount = 2;
            this.tableLayoutPanelCPU.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanelCPU.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanelCPU.Size = new System.Drawing.Size(749, 540);
            this.tableLayoutPanelCPU.TabIndex = 2;
            // 
            // graphCpuUsage
            // 
            this.graphCpuUsage.BackColor = System.Drawing.Color.White;
            this.graphCpuUsage.Dock = System.Windows.Forms.DockStyle.Fill;
            this.graphCpuUsage.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.graphCpuUsage.ForeColor = System.Drawing.Color.Black;
            this.graphCpuUsage.GraphTitle = "CPU Usage";
            this.graphCpuUsage.Location = new System.Drawing.Point(3, 3);
            this.graphCpuUsage.Name = "graphCpuUsage";
            this.graphCpuUsage.Size = new System.Drawing.Size(368, 264);
            this.graphCpuUsage.TabIndex = 66;
            // 
            // graphProcessorQueueLength
            // 
            this.graphProcessorQueueLength.BackColor = System.Drawing.Color.White;
            this.graphProcessorQueueLength.Dock = System.Windows.Forms.DockStyle.Fill;
            this.graphProcessorQueueLength.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.graphProcessorQueueLength.ForeColor = System.Drawing.Color.Black;
            this.graphProcessorQueueLength.GraphTitle = "Processor Queue Length";
            this.graphProcessorQueueLength.Location = new System.Drawing.Point(377, 3);
            this.graphProcessorQueueLength.Name = "graphProcessorQueueLength";
            this.graphProcessorQueueLength.Size = new System.Drawing.Size(369, 264);
            this.graphProcessorQueueLength.TabIndex = 66;
            // 
            // graphInterrupts
            // 
            this.graphInterrupts.BackColor = System.Drawing.Color.White;
            this.graphInterrupts.Dock = System.Windows.Forms.DockStyle.Fill;
            this.graphInterrupts.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.graphInterrupts.ForeColor = System.Drawing.Color.Black;
            this.graphInterrupts.GraphTitle = "Interrupts/sec";
            this.graphInterrupts.Location = new System.Drawing.Point(3, 273);
            this.graphInterrupts.Name = "graphInterrupts";
            this.graphInterrupts.Size = new System.Drawing.Size(368, 264);
            this.graphInterrupts.TabIndex = 66;
            // 
            // graphUserVsPrivileged
            // 
            this.graphUserVsPrivileged.BackColor = System.Drawing.Color.White;
            this.graphUserVsPrivileged.Dock = System.Windows.Forms.DockStyle.Fill;
            this.graphUserVsPrivileged.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.graphUserVsPrivileged.ForeColor = System.Drawing.Color.Black;
            this.graphUserVsPrivileged.GraphTitle = "User vs. Privileged CPU Usage (%)";
            this.graphUserVsPrivileged.Location = new System.Drawing.Point(377, 273);
            this.graphUserVsPrivileged.Name = "graphUserVsPrivileged";
            this.graphUserVsPrivileged.Size = new System.Drawing.Size(369, 264);
            this.graphUserVsPrivileged.TabIndex = 66;
            // 
            // Resources_CPU
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.tableLayoutPanelCPU);
            this.Name = "Resources_CPU";
            this.Size = new System.Drawing.Size(749, 540);
            this.tableLayoutPanelCPU.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
