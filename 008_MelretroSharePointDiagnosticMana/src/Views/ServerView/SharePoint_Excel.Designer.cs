namespace Melretro.SharePoint.DiagnosticManager.ManagementConsole.Views.ServerView
{
    partial class SharePoint_Excel
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel;
        private Melretro.SharePoint.DiagnosticManager.ManagementConsole.Views.Graphs.GraphContainer graphCalcActiveRequests;
        private Melretro.SharePoint.DiagnosticManager.ManagementConsole.Views.Graphs.GraphContainer graphWFEActiveRequests;
        private Melretro.SharePoint.DiagnosticManager.ManagementConsole.Views.Graphs.GraphContainer graphCalcRequestProcessingTime;
        private Melretro.SharePoint.DiagnosticManager.ManagementConsole.Views.Graphs.GraphContainer graphWFERequestProcessingTime;
        private Melretro.SharePoint.DiagnosticManager.ManagementConsole.Views.Graphs.GraphContainer graphCalcRequestsPerSecond;
        private Melretro.SharePoint.DiagnosticManager.ManagementConsole.Views.Graphs.GraphContainer graphWFERequestsPerSecond;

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
            this.tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.graphCalcActiveRequests = new Melretro.SharePoint.DiagnosticManager.ManagementConsole.Views.Graphs.GraphContainer();
            this.graphWFEActiveRequests = new Melretro.SharePoint.DiagnosticManager.ManagementConsole.Views.Graphs.GraphContainer();
            this.graphCalcRequestProcessingTime = new Melretro.SharePoint.DiagnosticManager.ManagementConsole.Views.Graphs.GraphContainer();
            this.graphWFERequestProcessingTime = new Melretro.SharePoint.DiagnosticManager.ManagementConsole.Views.Graphs.GraphContainer();
            this.graphCalcRequestsPerSecond = new Melretro.SharePoint.DiagnosticManager.ManagementConsole.Views.Graphs.GraphContainer();
            this.graphWFERequestsPerSecond = new Melretro.SharePoint.DiagnosticManager.ManagementConsole.Views.Graphs.GraphContainer();
            this.tableLayoutPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanelMemory
            // 
            this.tableLayoutPanel.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(215)))), ((int)(((byte)(225)))), ((int)(((byte)(243)))));
            this.tableLayoutPanel.ColumnCount = 2;
            this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel.Controls.Add(this.graphCalcActiveRequests, 0, 0);
            this.tableLayoutPanel.Controls.Add(this.graphWFEActiveRequests, 1, 0);
            this.tableLayoutPanel.Controls.Add(this.graphCalcRequestProcessingTime, 0, 1);
            this.tableLayoutPanel.Controls.Add(this.graphWFERequestProcessingTime, 1, 1);
            this.tableLayoutPanel.Controls.Add(this.graphCalcRequestsPerSecond, 0, 2);
            this.tableLayoutPanel.Controls.Add(this.graphWFERequestsPerSecond, 1, 2);
            this.tableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel.Name = "tableLayoutPanelMemory";
            this.tableLayoutPanel.RowCount = 3;
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 33.33333F));
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 33.33333F));
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 33.33333F));
            this.tableLayoutPanel.Size = new System.Drawing.Size(749, 628);
            this.tableLayoutPanel.TabIndex = 3;
            // 
            // graphCalcActiveRequests
            // 
            this.graphCalcActiveRequests.BackColor = System.Drawing.Color.White;
            this.graphCalcActiveRequests.Dock = System.Windows.Forms.DockStyle.Fill;
            this.graphCalcActiveRequests.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.graphCalcActiveRequests.ForeColor = System.Drawing.Color.Black;
            this.graphCalcActiveRequests.GraphTitle = "Excel Calc: Active Requests";
            this.graphCalcActiveRequests.Location = new System.Drawing.Point(3, 3);
            this.graphCalcActiveRequests.Name = "graphCalcActiveRequests";
            this.graphCalcActiveRequests.Size = new System.Drawing.Size(368, 203);
            this.graphCalcActiveRequests.TabIndex = 66;
            // 
            // graphWFEActiveRequests
            // 
            this.graphWFEActiveRequests.BackColor = System.Drawing.Color.White;
            this.graphWFEActiveRequests.Dock = System.Windows.Forms.DockStyle.Fill;
            this.graphWFEActiveRequests.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.graphWFEActiveRequests.ForeColor = System.Drawing.Color.Black;
            this.graphWFEActiveRequests.GraphTitle = "Excel WFE: Active Requests";
            this.graphWFEActiveRequests.Location = new System.Drawing.Point(377, 3);
            this.graphWFEActiveRequests.Name = "graphWFEActiveRequests";
            this.graphWFEActiveRequests.Size = new System.Drawing.Size(369, 203);
            this.graphWFEActiveRequests.TabIndex = 66;
            // 
            // graphCalcRequestProcessingTime
            // 
            this.graphCalcRequestProcessingTime.BackColor = System.Drawing.Color.White;
            this.graphCalcRequestProcessingTime.Dock = System.Windows.Forms.DockStyle.Fill;
            this.graphCalcRequestProcessingTime.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.graphCalcRequestProcessingTime.ForeColor = System.Drawing.Color.Black;
            this.graphCalcRequestProcessingTime.GraphTitle = "Excel Calc: Request Processing Time && Session Time";
            this.graphCalcRequestProcessingTime.Location = new System.Drawing.Point(3, 212);
            this.graphCalcRequestProcessingTime.Name = "graphCalcRequestProcessingTime";
            this.graphCalcRequestProcessingTime.Size = new System.Drawing.Size(368, 203);
            this.graphCalcRequestProcessingTime.TabIndex = 66;
            // 
            // graphWFERequestProcessingTime
            // 
            this.graphWFERequestProcessingTime.BackColor = System.Drawing.Color.White;
            this.graphWFERequestProcessingTime.Dock = System.Windows.Forms.DockStyle.Fill;
            this.graphWFERequestProcessingTime.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.graphWFERequestProcessingTime.ForeColor = System.Drawing.Color.Black;
            this.graphWFERequestProcessingTime.GraphTitle = "Excel WFE: Request Processing Time";
            this.graphWFERequestProcessingTime.Location = new System.Drawing.Point(377, 212);
            this.graphWFERequestProcessingTime.Name = "graphWFERequestProcessingTime";
            this.graphWFERequestProcessingTime.Size = new System.Drawing.Size(369, 203);
            this.graphWFERequestProcessingTime.TabIndex = 66;
            // 
            // graphCalcRequestsPerSecond
            // 
            this.graphCalcRequestsPerSecond.BackColor = System.Drawing.Color.White;
            this.graphCalcRequestsPerSecond.Dock = System.Windows.Forms.DockStyle.Fill;
            this.graphCalcRequestsPerSecond.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.graphCalcRequestsPerSecond.ForeColor = System.Drawing.Color.Black;
            this.graphCalcRequestsPerSecond.GraphTitle = "Excel Calc: Requests && Sessions Per Second";
            this.graphCalcRequestsPerSecond.Location = new System.Drawing.Point(3, 421);
            this.graphCalcRequestsPerSecond.Name = "graphCalcRequestsPerSecond";
            this.graphCalcRequestsPerSecond.Size = new System.Drawing.Size(368, 204);
            this.graphCalcRequestsPerSecond.TabIndex = 67;
            // 
            // graphWFERequestsPerSecond
            // 
            this.graphWFERequestsPerSecond.BackColor = System.Drawing.Color.White;
            this.graphWFERequestsPerSecond.Dock = System.Windows.Forms.DockStyle.Fill;
            this.graphWFERequestsPerSecond.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.graphWFERequestsPerSecond.ForeColor = System.Drawing.Color.Black;
            this.graphWFERequestsPerSecond.GraphTitle = "Excel WFE: Requests Per Second";
            this.graphWFERequestsPerSecond.Location = new System.Drawing.Point(377, 421);
            this.graphWFERequestsPerSecond.Name = "graphWFERequestsPerSecond";
            this.graphWFERequestsPerSecond.Size = new System.Drawing.Size(369, 204);
            this.graphWFERequestsPerSecond.TabIndex = 68;
            //
            // SharePoint_Excel
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.tableLayoutPanel);
            this.Name = "SharePoint_Excel";
            this.Size = new System.Drawing.Size(749, 628);
            this.tableLayoutPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
