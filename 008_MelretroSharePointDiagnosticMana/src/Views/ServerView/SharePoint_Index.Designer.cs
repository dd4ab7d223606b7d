namespace Melretro.SharePoint.DiagnosticManager.ManagementConsole.Views.ServerView
{
    partial class SharePoint_Index
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel;
        private Melretro.SharePoint.DiagnosticManager.ManagementConsole.Views.Graphs.GraphContainer graphActiveConnections;
        private Melretro.SharePoint.DiagnosticManager.ManagementConsole.Views.Graphs.GraphContainer graphQueries;
        private Melretro.SharePoint.DiagnosticManager.ManagementConsole.Views.Graphs.GraphContainer graphIndexSize;
        private Melretro.SharePoint.DiagnosticManager.ManagementConsole.Views.Graphs.GraphContainer graphDocumentsFiltered;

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
            this.graphActiveConnections = new Melretro.SharePoint.DiagnosticManager.ManagementConsole.Views.Graphs.GraphContainer();
            this.graphQueries = new Melretro.SharePoint.DiagnosticManager.ManagementConsole.Views.Graphs.GraphContainer();
            this.graphIndexSize = new Melretro.SharePoint.DiagnosticManager.ManagementConsole.Views.Graphs.GraphContainer();
            this.graphDocumentsFiltered = new Melretro.SharePoint.DiagnosticManager.ManagementConsole.Views.Graphs.GraphContainer();
            this.tableLayoutPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel
            // 
            this.tableLayoutPanel.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(215)))), ((int)(((byte)(225)))), ((int)(((byte)(243)))));
            this.tableLayoutPanel.ColumnCount = 2;
            this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel.Controls.Add(this.graphActiveConnections, 0, 0);
            this.tableLayoutPanel.Controls.Add(this.graphQueries, 1, 0);
            this.tableLayoutPanel.Controls.Add(this.graphIndexSize, 0, 1);
            this.tableLayoutPanel.Controls.Add(this.graphDocumentsFiltered, 1, 1);
            this.tableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel.Name = "tableLayoutPanel";
            this.tableLayoutPanel.RowCount = 2;
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 33.33333F));
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 33.33333F));
            this.tableLayoutPanel.Size = new System.Drawing.Size(749, 628);
            this.tableLayoutPanel.TabIndex = 3;
            // 
            // graphActiveConnections
            // 
            this.graphActiveConnections.BackColor = System.Drawing.Color.White;
            this.graphActiveConnections.Dock = System.Windows.Forms.DockStyle.Fill;
            this.graphActiveConnections.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.graphActiveConnections.ForeColor = System.Drawing.Color.Black;
            this.graphActiveConnections.GraphTitle = "Indexer: Active Connections";
            this.graphActiveConnections.Location = new System.Drawing.Point(3, 3);
            this.graphActiveConnections.Name = "graphActiveConnections";
            this.graphActiveConnections.Size = new System.Drawing.Size(368, 308);
            this.graphActiveConnections.TabIndex = 66;
            // 
            // graphQueries
            // 
            this.graphQueries.BackColor = System.Drawing.Color.White;
            this.graphQueries.Dock = System.Windows.Forms.DockStyle.Fill;
            this.graphQueries.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.graphQueries.ForeColor = System.Drawing.Color.Black;
            this.graphQueries.GraphTitle = "Indexer: Succeeded and Failed Queries";
            this.graphQueries.Location = new System.Drawing.Point(377, 3);
            this.graphQueries.Name = "graphQueries";
            this.graphQueries.Size = new System.Drawing.Size(369, 308);
            this.graphQueries.TabIndex = 66;
            // 
            // graphIndexSize
            // 
            this.graphIndexSize.BackColor = System.Drawing.Color.White;
            this.graphIndexSize.Dock = System.Windows.Forms.DockStyle.Fill;
            this.graphIndexSize.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.graphIndexSize.ForeColor = System.Drawing.Color.Black;
            this.graphIndexSize.GraphTitle = "Indexer: Index Size";
            this.graphIndexSize.Location = new System.Drawing.Point(3, 317);
            this.graphIndexSize.Name = "graphIndexSize";
            this.graphIndexSize.Size = new System.Drawing.Size(368, 308);
            this.graphIndexSize.TabIndex = 67;
            // 
            // graphDocumentsFiltered
            // 
            this.graphDocumentsFiltered.BackColor = System.Drawing.Color.White;
            this.graphDocumentsFiltered.Dock = System.Windows.Forms.DockStyle.Fill;
            this.graphDocumentsFiltered.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.graphDocumentsFiltered.ForeColor = System.Drawing.Color.Black;
            this.graphDocumentsFiltered.GraphTitle = "Indexer: Documents Filtered";
            this.graphDocumentsFiltered.Location = new System.Drawing.Point(377, 317);
            this.graphDocumentsFiltered.Name = "graphDocumentsFiltered";
            this.graphDocumentsFiltered.Size = new System.Drawing.Size(369, 308);
            this.graphDocumentsFiltered.TabIndex = 68;
            //
            // SharePoint_Index
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.tableLayoutPanel);
            this.Name = "SharePoint_Index";
            this.Size = new System.Drawing.Size(749, 628);
            this.tableLayoutPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
