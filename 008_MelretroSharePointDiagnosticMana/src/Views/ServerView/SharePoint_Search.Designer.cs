namespace Melretro.SharePoint.DiagnosticManager.ManagementConsole.Views.ServerView
{
    partial class SharePoint_Search
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanelMemory;
        private Melretro.SharePoint.DiagnosticManager.ManagementConsole.Views.Graphs.GraphContainer graphRetriesPerSecond;
        private Melretro.SharePoint.DiagnosticManager.ManagementConsole.Views.Graphs.GraphContainer graphIdleThreads;
        private Melretro.SharePoint.DiagnosticManager.ManagementConsole.Views.Graphs.GraphContainer graphWaitingDocuments;
        private Melretro.SharePoint.DiagnosticManager.ManagementConsole.Views.Graphs.GraphContainer graphBlockedDocuments;
        private Melretro.SharePoint.DiagnosticManager.ManagementConsole.Views.Graphs.GraphContainer graphProcessedDocumentRate;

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
            this.tableLayoutPanelMemory = new System.Windows.Forms.TableLayoutPanel();
            this.graphRetriesPerSecond = new Melretro.SharePoint.DiagnosticManager.ManagementConsole.Views.Graphs.GraphContainer();
            this.graphIdleThreads = new Melretro.SharePoint.DiagnosticManager.ManagementConsole.Views.Graphs.GraphContainer();
            this.graphWaitingDocuments = new Melretro.SharePoint.DiagnosticManager.ManagementConsole.Views.Graphs.GraphContainer();
            this.graphBlockedDocuments = new Melretro.SharePoint.DiagnosticManager.ManagementConsole.Views.Graphs.GraphContainer();
            this.graphProcessedDocumentRate = new Melretro.SharePoint.DiagnosticManager.ManagementConsole.Views.Graphs.GraphContainer();
            this.tableLayoutPanelMemory.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanelMemory
            // 
            this.tableLayoutPanelMemory.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(215)))), ((int)(((byte)(225)))), ((int)(((byte)(243)))));
            this.tableLayoutPanelMemory.ColumnCount = 2;
            this.tableLayoutPanelMemory.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanelMemory.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanelMemory.Controls.Add(this.graphRetriesPerSecond, 0, 0);
            this.tableLayoutPanelMemory.Controls.Add(this.graphIdleThreads, 1, 0);
            this.tableLayoutPanelMemory.Controls.Add(this.graphWaitingDocuments, 0, 1);
            this.tableLayoutPanelMemory.Controls.Add(this.graphBlockedDocuments, 1, 1);
            this.tableLayoutPanelMemory.Controls.Add(this.graphProcessedDocumentRate, 0, 2);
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
            // graphRetriesPerSecond
            // 
            this.graphRetriesPerSecond.BackColor = System.Drawing.Color.White;
            this.graphRetriesPerSecond.Dock = System.Windows.Forms.DockStyle.Fill;
            this.graphRetriesPerSecond.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.graphRetriesPerSecond.ForeColor = System.Drawing.Color.Black;
            this.graphRetriesPerSecond.GraphTitle = "Search: Retries Per Second";
            this.graphRetriesPerSecond.Location = new System.Drawing.Point(3, 3);
            this.graphRetriesPerSecond.Name = "graphRetriesPerSecond";
            this.graphRetriesPerSecond.Size = new System.Drawing.Size(368, 203);
            this.graphRetriesPerSecond.TabIndex = 66;
            // 
            // graphIdleThreads
            // 
            this.graphIdleThreads.BackColor = System.Drawing.Color.White;
            this.graphIdleThreads.Dock = System.Windows.Forms.DockStyle.Fill;
            this.graphIdleThreads.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.graphIdleThreads.ForeColor = System.Drawing.Color.Black;
            this.graphIdleThreads.GraphTitle = "Search: Idle Threads";
            this.graphIdleThreads.Location = new System.Drawing.Point(377, 3);
            this.graphIdleThreads.Name = "graphIdleThreads";
            this.graphIdleThreads.Size = new System.Drawing.Size(369, 203);
            this.graphIdleThreads.TabIndex = 66;
            // 
            // graphWaitingDocuments
            // 
            this.graphWaitingDocuments.BackColor = System.Drawing.Color.White;
            this.graphWaitingDocuments.Dock = System.Windows.Forms.DockStyle.Fill;
            this.graphWaitingDocuments.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.graphWaitingDocuments.ForeColor = System.Drawing.Color.Black;
            this.graphWaitingDocuments.GraphTitle = "Search: Waiting Documents";
            this.graphWaitingDocuments.Location = new System.Drawing.Point(3, 212);
            this.graphWaitingDocuments.Name = "graphWaitingDocuments";
            this.graphWaitingDocuments.Size = new System.Drawing.Size(368, 203);
            this.graphWaitingDocuments.TabIndex = 66;
            // 
            // graphBlockedDocuments
            // 
            this.graphBlockedDocuments.BackColor = System.Drawing.Color.White;
            this.graphBlockedDocuments.Dock = System.Windows.Forms.DockStyle.Fill;
            this.graphBlockedDocuments.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.graphBlockedDocuments.ForeColor = System.Drawing.Color.Black;
            this.graphBlockedDocuments.GraphTitle = "Search: Blocked Documents";
            this.graphBlockedDocuments.Location = new System.Drawing.Point(377, 212);
            this.graphBlockedDocuments.Name = "graphBlockedDocuments";
            this.graphBlockedDocuments.Size = new System.Drawing.Size(369, 203);
            this.graphBlockedDocuments.TabIndex = 66;
            // 
            // graphProcessedDocumentRate
            // 
            this.graphProcessedDocumentRate.BackColor = System.Drawing.Color.White;
            this.graphProcessedDocumentRate.Dock = System.Windows.Forms.DockStyle.Fill;
            this.graphProcessedDocumentRate.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.graphProcessedDocumentRate.ForeColor = System.Drawing.Color.Black;
            this.graphProcessedDocumentRate.GraphTitle = "Search: Processed Document Rate";
            this.graphProcessedDocumentRate.Location = new System.Drawing.Point(3, 421);
            this.graphProcessedDocumentRate.Name = "graphProcessedDocumentRate";
            this.graphProcessedDocumentRate.Size = new System.Drawing.Size(368, 204);
            this.graphProcessedDocumentRate.TabIndex = 67;
            //
            // SharePoint_Search
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.tableLayoutPanelMemory);
            this.Name = "SharePoint_Search";
            this.Size = new System.Drawing.Size(749, 628);
            this.tableLayoutPanelMemory.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
