/*
 * Lets the user pick farms, servers and pages as threshold targets from a checkbox tree, and
 * returns them in three public lists. The constructor stores a scope that decides which groups
 * appear under each farm. When the form loads, LoadTargets fetches farms, servers and pages
 * through ServerAPI and builds the tree. The AfterCheck handler carries checks down to children
 * and clears ancestors, and it enables OK only while something is checked. Clicking OK walks the
 * tree and sorts each checked node's Tag into SelectedFarms, SelectedServers or SelectedPages by
 * its type.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Melretro.SharePoint.DiagnosticManager.CoreServices.Objects;
using Melretro.SharePoint.DiagnosticManager.ManagementConsole.ServerAPI;

using DevComponents.AdvTree;
using DevComponents.DotNetBar;

namespace Melretro.SharePoint.DiagnosticManager.ManagementConsole
{
    // shows tree of farm objects, prompts to select.
    public class Form_SelectThresholdTarget : Form
    {
        /// <summary>
        /// Re-entrancy flag, set only while treeObjects_AfterCheck runs, so that checks it sets
        /// itself are not handled again.
        /// </summary>
        bool _loading;
        /// <summary>
        /// Chosen at construction. Defaults shows all three groups under each farm; ContentSummary,
        /// Server and Page each show only their own group.
        /// </summary>
        public Globals.ThresholdScopeType _scopeType;

        public string Title
        {
            get { return Text; }
            set { Text = value; }
        }
        public string Prompt
        {
            get { return labelMessage.Text; }
            set { labelMessage.Text = value; }
        }
        /// <summary>
        /// Read only in LoadTargets, so it must be set before the form loads.
        /// </summary>
        public bool ShowFarmCheckBoxes = true;
        /// <summary>
        /// Results of OK. Each list is reset to null and created only when a node of that kind is
        /// checked, so callers must expect null rather than an empty list.
        /// </summary>
        public List<SPMonitoredFarm> SelectedFarms;
        public List<SPMonitoredServer> SelectedServers;
        public List<SPMonitoredPage> SelectedPages;

        // Constructor
        public Form_SelectThresholdTarget(Globals.ThresholdScopeType scopeType)
        {
            InitializeComponent();
            _scopeType = scopeType;
        }

        private void Form_SelectThresholdTarget_Load(object sender, EventArgs e)
        {
            LoadTargets();
        }

        // Gets list of farms, servers and pages and fills the tree
        public bool LoadTargets()
        {
            bool success = true;
            try
            {
                try
                {
                    Cursor = Cursors.WaitCursor;
                    treeObjects.Nodes.Clear();
                    // Processes pending window messages so the cleared tree can repaint before the
                    // remote calls, which may be slow.
                    Application.DoEvents();
                    treeObjects.SuspendLayout();
                    List<SPMonitoredFarm> farms = ServerAPI.API.RemoteControl.GetFarms();
                    foreach (SPMonitoredFarm farm in farms)
                    {
						// The farm node has a null Tag, so checking it never adds to SelectedFarms
						// directly. It only cascades to its children.
						Node farmNode = CreateTreeNode(farm.FarmNameFriendly, 0, null);
						if (ShowFarmCheckBoxes) farmNode.CheckBoxVisible = true;
						treeObjects.Nodes.Add(farmNode);

						if (_scopeType == Globals.ThresholdScopeType.Defaults || _scopeType == Globals.ThresholdScopeType.ContentSummary)
						{
							// This node, not the farm node, carries the farm as its Tag. Checking
							// it is what puts the farm into SelectedFarms.
							Node contentNode = CreateTreeNode("Content Summary Thresholds", 6, farm);
							contentNode.CheckBoxVisible = true;
							farmNode.Nodes.Add(contentNode);
						}
						
						if (_scopeType == Globals.ThresholdScopeType.Defaults || _scopeType == Globals.ThresholdScopeType.Server)
						{
							// Get all servers and add them
							Node serversFolder = CreateTreeNode("Farm Servers", 3, null);
							farmNode.Nodes.Add(serversFolder);
							List<SPMonitoredServer> servers = ServerAPI.API.RemoteControl.GetServers(farm.SPFarmID);
							foreach (SPMonitoredServer server in servers)
							{
								// Servers whose IsSQLClusterMain is true are left out of the tree.
								if (!server.IsSQLClusterMain)
								{
									Node serverNode = CreateTreeNode(server.ServerName, 1, server);
									serverNode.CheckBoxVisible = true;
									serversFolder.Nodes.Add(serverNode);
								}
							}
						}
						if (_scopeType == Globals.ThresholdScopeType.Defaults || _scopeType == Globals.ThresholdScopeType.Page)
						{
							Node pagesFolder = CreateTreeNode("Monitored Pages", 4, null);
							farmNode.Nodes.Add(pagesFolder);
							List<SPMonitoredPage> spPages = ServerAPI.API.RemoteControl.GetPagesForFarm(farm.SPFarmID);
							foreach (SPMonitoredPage mPage in spPages)
							{
								Node pageNode = CreateTreeNode(mPage.PageTitle, 2, mPage);
								pageNode.CheckBoxVisible = true;
								pagesFolder.Nodes.Add(pageNode);
							}
						}
					}
                    treeObjects.ExpandAll();
                    if (treeObjects.Nodes.Count > 0) treeObjects.Nodes[0].EnsureVisible();
                    treeObjects.Focus();
                }
                catch (Exception ex)
                {
                    success = false;
                    string msg = "Loading servers failed. Error: " + ex.Message;
                    Globals.TraceLog.Error(msg);
                    Messaging.ShowError(msg);
                }
            }
            finally
            {
                // Runs on both success and failure, so layout is always resumed and the wait
                // cursor always cleared.
                treeObjects.ResumeLayout();
                Cursor = Cursors.Default;
            }
            return success;
        }

		/// <summary>
		/// Image indices follow imagesTree: 0 farm, 1 server, 2 page, 3 server folder, 4 page
		/// folder, 6 content summary.
		/// </summary>
		private Node CreateTreeNode(string nodeText, int imageIndex, object tag)
		{
			Node node = new Node(nodeText) { ImageIndex = imageIndex, Tag = tag };
			return node;
		}

        // User pressed OK
        private void buttonOK_Click(object sender, EventArgs e)
        {
            try
            {
                Cursor = Cursors.WaitCursor;
                SelectedFarms = null;
                SelectedServers = null;
                SelectedPages = null;
                ProcessChildNodes(treeObjects.Nodes);
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }
        
        // Fills selected farms, servers and pages recursively on all nodes
        void ProcessChildNodes(NodeCollection nodes)
        {
            if (nodes == null || nodes.Count <= 0)
                return;
            foreach (Node node in nodes)
            {
                if (node.Checked && node.Tag != null)
                {
                    if (node.Tag is SPMonitoredServer)
                    {
                        if (SelectedServers == null) SelectedServers = new List<SPMonitoredServer>();
                        SelectedServers.Add((SPMonitoredServer)node.Tag);
                    }
                    else if (node.Tag is SPMonitoredPage)
                    {
                        if (SelectedPages == null) SelectedPages = new List<SPMonitoredPage>();
                        SelectedPages.Add((SPMonitoredPage)node.Tag);
                    }
                    else if (node.Tag is SPMonitoredFarm)
                    {
                        if (SelectedFarms == null) SelectedFarms = new List<SPMonitoredFarm>();
                        SelectedFarms.Add((SPMonitoredFarm)node.Tag);
                    }
                }
                ProcessChildNodes(node.Nodes);
            }
        }

        private void treeObjects_SelectionChanged(object sender, EventArgs e)
        {
            Node selected = treeObjects.SelectedNode;
            // Expand and Collapse, with their separator, appear only for a node that has children.
            // Their enabled state then follows the node's current expansion.
            sepCollapseExpand.Visible = menuCollapse.Visible = menuExpand.Visible = selected != null && selected.Nodes.Count > 0;
            menuCollapse.Enabled = selected != null && selected.Expanded;
            menuExpand.Enabled = selected != null && !selected.Expanded;
        }

        /// <summary>
        /// Setting Checked inside this handler can raise AfterCheck again. The _loading flag makes
        /// those nested calls return at once.
        /// </summary>
        private void treeObjects_AfterCheck(object sender, AdvTreeCellEventArgs e)
        {
            if (_loading)
                return;
            try
            {
                _loading = true;
                // A node with children checks or unchecks all of its children.
                if (e.Cell.Parent.Nodes != null && e.Cell.Parent.Nodes.Count > 0)
                {
                    CheckChildren(e.Cell.Parent, e.Cell.Parent.Checked);
                }
                else
                {
                    // Unchecking a leaf clears each ancestor that shows a checkbox, such as the
                    // farm, so no farm stays checked while one of its children is not. Checking a
                    // leaf leaves its ancestors unchanged.
                    if (e.Cell.Parent.Checked == false)
                    {
                        // Uncheck all parent nodes.
                        for (Node currentNode = e.Cell.Parent.Parent; currentNode != null; currentNode = currentNode.Parent)
                        {
                            if (currentNode.CheckBoxVisible)
                            {
                                currentNode.Checked = false;
                            }
                        }
                    }
                }
                // Enable ok button only if at least one selection has been made
                bool anySelected = false;
                // Only descendants of top-level nodes are tested. A checked farm therefore counts
                // only through its checked children.
                foreach (Node topLevelNode in treeObjects.Nodes)
                {
                    if (AnyChildrenChecked(topLevelNode))
                    {
                        anySelected = true;
                        break;
                    }
                }
                buttonOK.Enabled = anySelected;
            }
            finally
            {
                _loading = false;
            }
        }

        // Checks to see if any child is selected. Recursive.
        public bool AnyChildrenChecked(Node parent)
        {
            bool anyChecked = false;
            foreach (Node childNode in parent.Nodes)
            {
                if ((childNode.CheckBoxVisible && childNode.Checked) || AnyChildrenChecked(childNode))
                {
                    anyChecked = true;
                    break;
                }
            }
            return anyChecked;
        }

        // Checks all children. Recursive.
        private void CheckChildren(Node parent, bool nodeChecked)
        {
            if (parent.Nodes != null && parent.Nodes.Count > 0)
            {
                foreach (Node child in parent.Nodes)
                {
                    if (child.CheckBoxVisible)
                        child.Checked = nodeChecked;
                    CheckChildren(child, nodeChecked);
                }
            }
        }

        private void menuExpand_Click(object sender, EventArgs e)
        {
            // Acts on the first selected node and sets the menu items to match its new expanded
            // state.
            if (treeObjects.SelectedNodes.Count > 0)
            {
                treeObjects.SelectedNodes[0].Expand();
                menuCollapse.Enabled = true;
                menuExpand.Enabled = false;
            }
        }

        private void menuCollapse_Click(object sender, EventArgs e)
        {
            if (treeObjects.SelectedNode.Nodes.Count > 0)
            {
                treeObjects.SelectedNodes[0].Collapse();
                menuCollapse.Enabled = false;
                menuExpand.Enabled = true;
            }
        }
        private void menuExpandAll_Click(object sender, EventArgs e)
        {
            treeObjects.ExpandAll();
        }
        private void menuCollapseAll_Click(object sender, EventArgs e)
        {
            treeObjects.CollapseAll();
        }

        private void Form_HelpButtonClicked(object sender, System.ComponentModel.CancelEventArgs e)
        {
            ShowHelp();
            // Cancelling keeps the form out of its default help mode after the custom help topic
            // has been shown.
            e.Cancel = true;
        }
        private void Form_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            ShowHelp();
        }
        private void ShowHelp()
        {
            const string topic = @"SharePoint Diagnostic Manager Help\AR Browse Objects.htm";
            DocumentationHelper.ShowHelp(this, topic);
        }

        private IContainer components;
        private PanelEx panelBackground;
        private LabelX labelMessage;
        private ButtonX buttonOK;
        private ButtonX buttonCancel;
        private ImageList imagesTree;
        private AdvTree treeObjects;
        private Node node1;
        private NodeConnector nodeConnector1;
        private ElementStyle elementStyle1;
        private ContextMenuStrip contextMenu;
        private ToolStripMenuItem menuExpand;
        private ToolStripMenuItem menuCollapse;
        private ToolStripSeparator sepCollapseExpand;
        private ToolStripMenuItem menuExpandAll;
        private ToolStripMenuItem menuCollapseAll;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the controls. The tree starts with a placeholder node1, which LoadTargets clears.
        /// OK starts disabled and is enabled by AfterCheck. Load, AfterCheck, SelectionChanged, the
        /// menu clicks and the help events are all wired here.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(Form_SelectThresholdTarget));
            panelBackground = new PanelEx();
            treeObjects = new AdvTree();
            imagesTree = new ImageList(components);
            node1 = new Node();
            nodeConnector1 = new NodeConnector();
            elementStyle1 = new ElementStyle();
            labelMessage = new LabelX();
            buttonOK = new ButtonX();
            buttonCancel = new ButtonX();
            contextMenu = new ContextMenuStrip(components);
            menuExpand = new ToolStripMenuItem();
            menuCollapse = new ToolStripMenuItem();
            sepCollapseExpand = new ToolStripSeparator();
            menuExpandAll = new ToolStripMenuItem();
            menuCollapseAll = new ToolStripMenuItem();
            panelBackground.SuspendLayout();
            ((ISupportInitialize)treeObjects).BeginInit();
            contextMenu.SuspendLayout();
            SuspendLayout();
            // 
            // panelBackground
            // 
            panelBackground.CanvasColor = SystemColors.Control;
            panelBackground.ColorSchemeStyle = eDotNetBarStyle.Office2007;
            panelBackground.Controls.Add(treeObjects);
            panelBackground.Controls.Add(labelMessage);
            panelBackground.Controls.Add(buttonOK);
            panelBackground.Controls.Add(buttonCancel);
            panelBackground.Dock = DockStyle.Fill;
            panelBackground.Location = new Point(0, 0);
            panelBackground.Name = "panelBackground";
            panelBackground.Size = new Size(554, 530);
            panelBackground.Style.Alignment = StringAlignment.Center;
            panelBackground.Style.BackColor1.ColorSchemePart = eColorSchemePart.PanelBackground;
            panelBackground.Style.BackColor2.ColorSchemePart = eColorSchemePart.PanelBackground2;
            panelBackground.Style.Border = eBorderType.SingleLine;
            panelBackground.Style.BorderColor.ColorSchemePart = eColorSchemePart.PanelBorder;
            panelBackground.Style.ForeColor.ColorSchemePart = eColorSchemePart.PanelText;
            panelBackground.Style.GradientAngle = 90;
            panelBackground.TabIndex = 0;
            // 
            // treeObjects
            // 
            treeObjects.AccessibleRole = AccessibleRole.Outline;
            treeObjects.AllowDrop = true;
            treeObjects.AllowUserToResizeColumns = false;
            treeObjects.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            treeObjects.BackColor = SystemColors.Window;
            treeObjects.BackgroundStyle.Class = "TreeBorderKey";
            treeObjects.BackgroundStyle.CornerType = eCornerType.Square;
            treeObjects.ContextMenuStrip = contextMenu;
            treeObjects.DragDropEnabled = false;
            treeObjects.DragDropNodeCopyEnabled = false;
            treeObjects.ImageList = imagesTree;
            treeObjects.LicenseKey = "YOUR-DOTNETBAR-LICENSE-KEY";
            treeObjects.Location = new Point(12, 32);
            treeObjects.MultiNodeDragCountVisible = false;
            treeObjects.MultiNodeDragDropAllowed = false;
            treeObjects.Name = "treeObjects";
            treeObjects.Nodes.AddRange(new Node[] { node1 });
            treeObjects.NodesConnector = nodeConnector1;
            treeObjects.NodeStyle = elementStyle1;
            treeObjects.PathSeparator = ";";
            treeObjects.Size = new Size(526, 454);
            treeObjects.Styles.Add(elementStyle1);
            treeObjects.TabIndex = 4;
            treeObjects.Text = "advTree1";
            treeObjects.SelectionChanged += new EventHandler(treeObjects_SelectionChanged);
            treeObjects.AfterCheck += new AdvTreeCellEventHandler(treeObjects_AfterCheck);
            // 
            // imagesTree
            // 
            imagesTree.ImageStream = (ImageListStreamer)resources.GetObject("imagesTree.ImageStream");
            imagesTree.TransparentColor = Color.Transparent;
            imagesTree.Images.SetKeyName(0, "farm_16x16.png");
            imagesTree.Images.SetKeyName(1, "server.png");
            imagesTree.Images.SetKeyName(2, "page_16x16.png");
            imagesTree.Images.SetKeyName(3, "server_multiple_16x16.png");
            imagesTree.Images.SetKeyName(4, "documents.png");
            imagesTree.Images.SetKeyName(5, "alarmclock.png");
            imagesTree.Images.SetKeyName(6, "earth_network.png");
            // 
            // node1
            // 
            node1.Expanded = true;
            node1.Name = "node1";
            node1.Text = "node1";
            // 
            // nodeConnector1
            // 
            nodeConnector1.LineColor = SystemColors.ControlText;
            // 
            // elementStyle1
            // 
            elementStyle1.Class = "";
            elementStyle1.CornerType = eCornerType.Square;
            elementStyle1.Name = "elementStyle1";
            elementStyle1.TextColor = SystemColors.ControlText;
            // 
            // labelMessage
            // 
            labelMessage.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            labelMessage.BackgroundStyle.Class = "";
            labelMessage.BackgroundStyle.CornerType = eCornerType.Square;
            labelMessage.Location = new Point(12, 12);
            labelMessage.Name = "labelMessage";
            labelMessage.Size = new Size(526, 18);
            labelMessage.TabIndex = 0;
            labelMessage.Text = "Select an object to edit its alert thresholds:";
            // 
            // buttonOK
            // 
            buttonOK.AccessibleRole = AccessibleRole.PushButton;
            buttonOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            buttonOK.ColorTable = eButtonColor.OrangeWithBackground;
            buttonOK.DialogResult = DialogResult.OK;
            buttonOK.Enabled = false;
            buttonOK.ForeColor = SystemColors.ControlText;
            buttonOK.Location = new Point(390, 494);
            buttonOK.Name = "buttonOK";
            buttonOK.Size = new Size(71, 27);
            buttonOK.TabIndex = 2;
            buttonOK.Text = "&OK";
            buttonOK.Click += new EventHandler(buttonOK_Click);
            // 
            // buttonCancel
            // 
            buttonCancel.AccessibleRole = AccessibleRole.PushButton;
            buttonCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            buttonCancel.ColorTable = eButtonColor.OrangeWithBackground;
            buttonCancel.DialogResult = DialogResult.Cancel;
            buttonCancel.ForeColor = SystemColors.ControlText;
            buttonCancel.Location = new Point(467, 494);
            buttonCancel.Name = "buttonCancel";
            buttonCancel.Size = new Size(71, 27);
            buttonCancel.TabIndex = 3;
            buttonCancel.Text = "&Cancel";
            // 
            // contextMenu
            // 
            contextMenu.Items.AddRange(new ToolStripItem[] { menuExpand, menuCollapse, sepCollapseExpand, menuExpandAll, menuCollapseAll });
            contextMenu.Name = "contextMenuStrip1";
            contextMenu.Size = new Size(153, 120);
            // 
            // menuExpand
            // 
            menuExpand.Enabled = false;
            menuExpand.Name = "menuExpand";
            menuExpand.Size = new Size(152, 22);
            menuExpand.Text = "Expand";
            menuExpand.Click += new EventHandler(menuExpand_Click);
            // 
            // menuCollapse
            // 
            menuCollapse.Enabled = false;
            menuCollapse.Name = "menuCollapse";
            menuCollapse.Size = new Size(152, 22);
            menuCollapse.Text = "Collapse";
            menuCollapse.Click += new EventHandler(menuCollapse_Click);
            // 
            // sepCollapseExpand
            // 
            sepCollapseExpand.Name = "sepCollapseExpand";
            sepCollapseExpand.Size = new Size(149, 6);
            // 
            // menuExpandAll
            // 
            menuExpandAll.Name = "menuExpandAll";
            menuExpandAll.Size = new Size(152, 22);
            menuExpandAll.Text = "Expand All";
            menuExpandAll.Click += new EventHandler(menuExpandAll_Click);
            // 
            // menuCollapseAll
            // 
            menuCollapseAll.Name = "menuCollapseAll";
            menuCollapseAll.Size = new Size(152, 22);
            menuCollapseAll.Text = "Collapse All";
            menuCollapseAll.Click += new EventHandler(menuCollapseAll_Click);
            // 
            // Form_SelectThresholdTarget
            // 
            AcceptButton = buttonOK;
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = buttonCancel;
            ClientSize = new Size(554, 530);
            Controls.Add(panelBackground);
            HelpButton = true;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "Form_SelectThresholdTarget";
            ShowIcon = false;
            ShowInTaskbar = false;
            SizeGripStyle = SizeGripStyle.Show;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Select Object";
            Load += new EventHandler(Form_SelectThresholdTarget_Load);
            HelpButtonClicked += new CancelEventHandler(Form_HelpButtonClicked);
            HelpRequested += new HelpEventHandler(Form_HelpRequested);
            panelBackground.ResumeLayout(false);
            ((ISupportInitialize)treeObjects).EndInit();
            contextMenu.ResumeLayout(false);
            ResumeLayout(false);
        }
    }
}
