namespace Melretro.SharePoint.DiagnosticManager.ManagementConsole
{
    partial class Form_SelectResponseScope
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form_SelectResponseScope));
            this.panelBackground = new DevComponents.DotNetBar.PanelEx();
            this.treeObjects = new DevComponents.AdvTree.AdvTree();
            this.contextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.menuExpand = new System.Windows.Forms.ToolStripMenuItem();
            this.menuCollapse = new System.Windows.Forms.ToolStripMenuItem();
            this.sepCollapseExpand = new System.Windows.Forms.ToolStripSeparator();
            this.menuExpandAll = new System.Windows.Forms.ToolStripMenuItem();
            this.menuCollapseAll = new System.Windows.Forms.ToolStripMenuItem();
            this.imagesTree = new System.Windows.Forms.ImageList(this.components);
            this.node1 = new DevComponents.AdvTree.Node();
            this.nodeConnector1 = new DevComponents.AdvTree.NodeConnector();
            this.elementStyle1 = new DevComponents.DotNetBar.ElementStyle();
            this.labelMessage = new DevComponents.DotNetBar.LabelX();
            this.buttonOK = new DevComponents.DotNetBar.ButtonX();
            this.buttonCancel = new DevComponents.DotNetBar.ButtonX();
            this.panelBackground.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.treeObjects)).BeginInit();
            this.contextMenu.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelBackground
            // 
            this.panelBackground.CanvasColor = System.Drawing.SystemColors.Control;
            this.panelBackground.ColorSchemeStyle = DevComponents.DotNetBar.eDotNetBarStyle.Office2007;
            this.panelBackground.Controls.Add(this.treeObjects);
            this.panelBackground.Controls.Add(this.labelMessage);
            this.panelBackground.Controls.Add(this.buttonOK);
            this.panelBackground.Controls.Add(this.buttonCancel);
            this.panelBackground.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelBackground.Location = new System.Drawing.Point(0, 0);
            this.panelBackground.Name = "panelBackground";
            this.panelBackground.Size = new System.Drawing.Size(554, 530);
            this.panelBackground.Style.Alignment = System.Drawing.StringAlignment.Center;
            this.panelBackground.Style.BackColor1.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBackground;
            this.panelBackground.Style.BackColor2.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBackground2;
            this.panelBackground.Style.Border = DevComponents.DotNetBar.eBorderType.SingleLine;
            this.panelBackground.Style.BorderColor.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBorder;
            this.panelBackground.Style.ForeColor.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelText;
            this.panelBackground.Style.GradientAngle = 90;
            this.panelBackground.TabIndex = 0;
            // 
            // treeObjects
            // 
            this.treeObjects.AccessibleRole = System.Windows.Forms.AccessibleRole.Outline;
            this.treeObjects.AllowDrop = true;
            this.treeObjects.AllowUserToResizeColumns = false;
            this.treeObjects.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.treeObjects.BackColor = System.Drawing.SystemColors.Window;
            this.treeObjects.BackgroundStyle.Class = "TreeBorderKey";
            this.treeObjects.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.treeObjects.ContextMenuStrip = this.contextMenu;
            this.treeObjects.DragDropEnabled = false;
            this.treeObjects.DragDropNodeCopyEnabled = false;
            this.treeObjects.ImageList = this.imagesTree;
            this.treeObjects.LicenseKey = "00000000-0000-0000-0000-000000000000";
            this.treeObjects.Location = new System.Drawing.Point(12, 32);
            this.treeObjects.MultiNodeDragCountVisible = false;
            this.treeObjects.MultiNodeDragDropAllowed = false;
            this.treeObjects.Name = "treeObjects";
            this.treeObjects.Nodes.AddRange(new DevComponents.AdvTree.Node[] {
            this.node1});
            this.treeObjects.NodesConnector = this.nodeConnector1;
            this.treeObjects.NodeStyle = this.elementStyle1;
            this.treeObjects.PathSeparator = ";";
            this.treeObjects.Size = new System.Drawing.Size(526, 454);
            this.treeObjects.Styles.Add(this.elementStyle1);
            this.treeObjects.TabIndex = 4;
            this.treeObjects.Text = "advTree1";
            this.treeObjects.SelectionChanged += new System.EventHandler(this.treeObjects_SelectionChanged);
            this.treeObjects.AfterCheck += new DevComponents.AdvTree.AdvTreeCellEventHandler(this.treeObjects_AfterCheck);
            // 
            // contextMenu
            // 
            this.contextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuExpand,
            this.menuCollapse,
            this.sepCollapseExpand,
            this.menuExpandAll,
            this.menuCollapseAll});
            this.contextMenu.Name = "contextMenuStrip1";
            this.contextMenu.Size = new System.Drawing.Size(129, 98);
            // 
            // menuExpand
            // 
            this.menuExpand.Enabled = false;
            this.menuExpand.Name = "menuExpand";
            this.menuExpand.Size = new System.Drawing.Size(128, 22);
            this.menuExpand.Text = "Expand";
            this.menuExpand.Click += new System.EventHandler(this.menuExpand_Click);
            // 
            // menuCollapse
            // 
            this.menuCollapse.Enabled = false;
            this.menuCollapse.Name = "menuCollapse";
            this.menuCollapse.Size = new System.Drawing.Size(128, 22);
            this.menuCollapse.Text = "Collapse";
            this.menuCollapse.Click += new System.EventHandler(this.menuCollapse_Click);
            // 
            // sepCollapseExpand
            // 
            this.sepCollapseExpand.Name = "sepCollapseExpand";
            this.sepCollapseExpand.Size = new System.Drawing.Size(125, 6);
            // 
            // menuExpandAll
            // 
            this.menuExpandAll.Name = "menuExpandAll";
            this.menuExpandAll.Size = new System.Drawing.Size(128, 22);
            this.menuExpandAll.Text = "Expand All";
            this.menuExpandAll.Click += new System.EventHandler(this.menuExpandAll_Click);
            // 
            // menuCollapseAll
            // 
            this.menuCollapseAll.Name = "menuCollapseAll";
            this.menuCollapseAll.Size = new System.Drawing.Size(128, 22);
            this.menuCollapseAll.Text = "Collapse All";
            this.menuCollapseAll.Click += new System.EventHandler(this.menuCollapseAll_Click);
            // 
            // imagesTree
            // 
            this.imagesTree.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imagesTree.ImageStream")));
            this.imagesTree.TransparentColor = System.Drawing.Color.Transparent;
            this.imagesTree.Images.SetKeyName(0, "farm_16x16.png");
            this.imagesTree.Images.SetKeyName(1, "server.png");
            this.imagesTree.Images.SetKeyName(2, "page_16x16.png");
            this.imagesTree.Images.SetKeyName(3, "server_multiple_16x16.png");
            this.imagesTree.Images.SetKeyName(4, "documents.png");
            this.imagesTree.Images.SetKeyName(5, "alarmclock.png");
            this.imagesTree.Images.SetKeyName(6, "earth_network.png");
            // 
            // node1
            // 
            this.node1.Expanded = true;
            this.node1.Name = "node1";
            this.node1.Text = "node1";
            // 
            // nodeConnector1
            // 
            this.nodeConnector1.LineColor = System.Drawing.SystemColors.ControlText;
            // 
            // elementStyle1
            // 
            this.elementStyle1.Class = "";
            this.elementStyle1.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.elementStyle1.Name = "elementStyle1";
            this.elementStyle1.TextColor = System.Drawing.SystemColors.ControlText;
            // 
            // labelMessage
            // 
            this.labelMessage.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.labelMessage.BackgroundStyle.Class = "";
            this.labelMessage.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.labelMessage.Location = new System.Drawing.Point(12, 12);
            this.labelMessage.Name = "labelMessage";
            this.labelMessage.Size = new System.Drawing.Size(526, 18);
            this.labelMessage.TabIndex = 0;
            this.labelMessage.Text = "Select farms, servers and pages to include in the alert response:";
            // 
            // buttonOK
            // 
            this.buttonOK.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
            this.buttonOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonOK.ColorTable = DevComponents.DotNetBar.eButtonColor.OrangeWithBackground;
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.Enabled = false;
            this.buttonOK.ForeColor = System.Drawing.SystemColors.ControlText;
            this.buttonOK.Location = new System.Drawing.Point(390, 494);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(71, 27);
            this.buttonOK.TabIndex = 2;
            this.buttonOK.Text = "&OK";
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
            this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonCancel.ColorTable = DevComponents.DotNetBar.eButtonColor.OrangeWithBackground;
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.ForeColor = System.Drawing.SystemColors.ControlText;
            this.buttonCancel.Location = new System.Drawing.Point(467, 494);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(71, 27);
            this.buttonCancel.TabIndex = 3;
            this.buttonCancel.Text = "&Cancel";
            // 
            // Form_SelectResponseScope
            // 
            this.AcceptButton = this.buttonOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(554, 530);
            this.Controls.Add(this.panelBackground);
            this.HelpButton = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Form_SelectResponseScope";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Add alert response scope";
            this.Load += new System.EventHandler(this.Form_SelectResponseScope_Load);
            this.HelpButtonClicked += new System.ComponentModel.CancelEventHandler(this.Form_HelpButtonClicked);
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.Form_HelpRequested);
            this.panelBackground.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.treeObjects)).EndInit();
            this.contextMenu.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private DevComponents.DotNetBar.PanelEx panelBackground;
        private DevComponents.DotNetBar.LabelX labelMessage;
        private DevComponents.DotNetBar.ButtonX buttonOK;
        private DevComponents.DotNetBar.ButtonX buttonCancel;
        private System.Windows.Forms.ImageList imagesTree;
        private DevComponents.AdvTree.AdvTree treeObjects;
        private DevComponents.AdvTree.Node node1;
        private DevComponents.AdvTree.NodeConnector nodeConnector1;
        private DevComponents.DotNetBar.ElementStyle elementStyle1;
        private System.Windows.Forms.ContextMenuStrip contextMenu;
        private System.Windows.Forms.ToolStripMenuItem menuExpand;
        private System.Windows.Forms.ToolStripMenuItem menuCollapse;
        private System.Windows.Forms.ToolStripSeparator sepCollapseExpand;
        private System.Windows.Forms.ToolStripMenuItem menuExpandAll;
        private System.Windows.Forms.ToolStripMenuItem menuCollapseAll;
    }
}
