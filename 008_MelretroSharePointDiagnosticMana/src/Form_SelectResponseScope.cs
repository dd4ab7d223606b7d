/*
 * Shows farms, their servers and their monitored pages from the remote control API as a checkable
 * tree, and when OK is clicked collects the checked items into three public lists. On Load,
 * LoadTargets rebuilds the tree. Each checkbox change goes through treeObjects_AfterCheck, which
 * pushes a parent's state down to its descendants, clears checked ancestors when a leaf is
 * unchecked, and enables OK only while some checkbox is checked. buttonOK_Click resets the lists
 * to null and walks the tree with ProcessNodes, which does not descend below a checked node, so a
 * checked farm stands for its whole subtree. The _loading flag stops the Checked assignments made
 * inside AfterCheck from re-entering it.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DevComponents.AdvTree;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Objects;

namespace Melretro.SharePoint.DiagnosticManager.ManagementConsole
{
    public partial class Form_SelectResponseScope : Form
    {
        /// <summary>
        /// True while treeObjects_AfterCheck runs, so the AfterCheck events raised by its own
        /// Checked assignments (in CheckChildren and the ancestor loop) return at once.
        /// </summary>
        private bool _loading = false;

        /// <summary>
        /// These three lists are set only by buttonOK_Click and stay null, not empty, when nothing
        /// of that type is checked, so callers must test for null.
        /// </summary>
        public List<SPMonitoredFarm> SelectedFarms;
        public List<SPMonitoredServer> SelectedServers;
        public List<SPMonitoredPage> SelectedPages;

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

        public Form_SelectResponseScope()
        {
            InitializeComponent();
        }

        #region form events

        private void Form_SelectResponseScope_Load(object sender, System.EventArgs e)
        {
            LoadTargets();
        }

        #endregion

        #region private methods

        /// <summary>
        /// Clears and rebuilds the tree, returning false after logging and showing the error if any
        /// API call throws. Each farm node (image 0, checkable, tagged with the farm) gets two
        /// untagged placeholder children without checkboxes, "Farm Servers" (3) and "Monitored
        /// Pages" (4), which hold checkable server (1) and page (2) leaves.
        /// </summary>
        public bool LoadTargets()
        {
            bool bResult = true;

            try
            {
                this.Cursor = Cursors.WaitCursor;

                treeObjects.Nodes.Clear();
                // Lets the emptied tree repaint before the remote calls below hold the UI thread.
                Application.DoEvents();
                treeObjects.SuspendLayout();

                // get all farms
                List<SPMonitoredFarm> farms = ServerAPI.API.RemoteControl.GetFarms();
                foreach(SPMonitoredFarm farm in farms)
                {
                    object tag = null;
                    Node nodeFarm = new Node();

                    tag = farm;
                    nodeFarm = CreateTreeNode(farm.FarmNameFriendly, 0, tag);
                    nodeFarm.CheckBoxVisible = true;
                    treeObjects.Nodes.Add(nodeFarm);

                    // create placeholder node for servers
                    Node nodeServers = CreateTreeNode("Farm Servers", 3, null);
                    nodeFarm.Nodes.Add(nodeServers);

                    // get all servers in this farm
                    List<SPMonitoredServer> servers = ServerAPI.API.RemoteControl.GetServers(farm.SPFarmID);
                    foreach (SPMonitoredServer server in servers)
                    {
                        // Servers flagged IsSQLClusterMain get no node, so they cannot be chosen
                        // as scope.
                        if (!server.IsSQLClusterMain)
                        {
                            Node nodeServer = CreateTreeNode(server.ServerName, 1, server);
                            nodeServer.CheckBoxVisible = true;
                            nodeServers.Nodes.Add(nodeServer);
                        }
                    }

                    // create placeholder node for pages
                    Node nodePages = CreateTreeNode("Monitored Pages", 4, null);
                    nodeFarm.Nodes.Add(nodePages);

                    // get all monitored pages in this farm
                    List<SPMonitoredPage> pages = ServerAPI.API.RemoteControl.GetPagesForFarm(farm.SPFarmID);
                    foreach (SPMonitoredPage page in pages)
                    {
                        Node nodePage = CreateTreeNode(page.PageTitle, 2, page);
                        nodePage.CheckBoxVisible = true;
                        nodePages.Nodes.Add(nodePage);
                    }
                }

                treeObjects.ExpandAll();
                if (treeObjects.Nodes.Count > 0)
                    treeObjects.Nodes[0].EnsureVisible();

                treeObjects.Focus();
            }
            catch (Exception ex)
            {
                // Nodes added before the exception stay in the tree.
                bResult = false;

                string message = "Loading servers failed. Error: " +
                    ex.Message;

                Globals.TraceLog.Error(message);
                Messaging.ShowError(message);
            }
            finally
            {
                // Runs on success and failure alike, so layout is resumed and the wait cursor
                // cleared either way.
                treeObjects.ResumeLayout();
                this.Cursor = Cursors.Default;
            }

            return bResult;
        }

        /// <summary>
        /// A null tag marks a placeholder; ProcessNodes ignores any node whose tag is not a farm,
        /// server or page.
        /// </summary>
        private Node CreateTreeNode(string nodeText, int imageIndex, object tag)
        {
            Node nodeResult = new Node(nodeText);

            nodeResult.ImageIndex = imageIndex;
            nodeResult.Tag = tag;

            return nodeResult;
        }

        #endregion

        #region button events

        private void buttonOK_Click(object sender, System.EventArgs e)
        {
            try
            {
                this.Cursor = Cursors.WaitCursor;

                // Reset first so clicking OK again does not append to an earlier result.
                SelectedFarms = null;
                SelectedServers = null;
                SelectedPages = null;

                ProcessNodes(treeObjects.Nodes);
            }
            finally
            {
                this.Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Adds each checked node's tag to the list for its type and recurses only into unchecked
        /// nodes. Example: farm A checked adds only A, even though the cascade also checked its
        /// servers and pages; farm B unchecked with server S checked descends through the unchecked
        /// "Farm Servers" placeholder and adds S.
        /// </summary>
        private void ProcessNodes(NodeCollection nodes)
        {
            if (nodes == null || nodes.Count <= 0)
                return;
            
            foreach (Node node in nodes)
            {
                if (node.Checked)
                {
                    if (node.Tag is SPMonitoredServer)
                    {
                        if (SelectedServers == null)
                            SelectedServers = new List<SPMonitoredServer>();

                        SelectedServers.Add((SPMonitoredServer)node.Tag);
                    }
                    else if (node.Tag is SPMonitoredPage)
                    {
                        if (SelectedPages == null)
                            SelectedPages = new List<SPMonitoredPage>();

                        SelectedPages.Add((SPMonitoredPage)node.Tag);
                    }
                    else if (node.Tag is SPMonitoredFarm)
                    {
                        if (SelectedFarms == null)
                            SelectedFarms = new List<SPMonitoredFarm>();

                        SelectedFarms.Add((SPMonitoredFarm)node.Tag);
                    }
                }

                if (!node.Checked)
                    ProcessNodes(node.Nodes);
            }
        }

        #endregion

        #region treeview events

        /// <summary>
        /// Expand, Collapse and their separator are shown only for a node that has children, and
        /// only the item that would change its current state is enabled.
        /// </summary>
        private void treeObjects_SelectionChanged(object sender, EventArgs e)
        {
            sepCollapseExpand.Visible =
            menuCollapse.Visible =
            menuExpand.Visible = treeObjects.SelectedNode != null && treeObjects.SelectedNode.Nodes.Count > 0;

            menuCollapse.Enabled = treeObjects.SelectedNode != null && treeObjects.SelectedNode.Expanded;
            menuExpand.Enabled = treeObjects.SelectedNode != null && !treeObjects.SelectedNode.Expanded;
        }

        /// <summary>
        /// A node with children passes its new state to all descendants; an unchecked leaf clears
        /// every checkable ancestor, so a checked farm never keeps an unchecked server or page.
        /// Checking the last unchecked leaf does not check its parent.
        /// </summary>
        private void treeObjects_AfterCheck(object sender, AdvTreeCellEventArgs e)
        {
            if (_loading)
                return;

            try
            {
                _loading = true;

                // e.Cell.Parent is the node that owns the clicked checkbox cell.
                if (e.Cell.Parent.Nodes != null && e.Cell.Parent.Nodes.Count > 0)
                {
                    CheckChildren(e.Cell.Parent, e.Cell.Parent.Checked);
                }
                else
                {
                    if (!e.Cell.Parent.Checked)
                    {
                        for (Node parent = e.Cell.Parent.Parent; parent != null; parent = parent.Parent)
                        {
                            if (parent.CheckBoxVisible)
                                parent.Checked = false;
                        }
                    }
                }

                // OK is enabled if any checkable node at any depth is checked; the scan stops at
                // the first one found.
                bool bAnyNodesChecked = false;
                foreach (Node node in treeObjects.Nodes)
                {
                    if (node.CheckBoxVisible && node.Checked)
                    {
                        bAnyNodesChecked = true;
                        break;
                    }
                    else if (AnyChildrenChecked(node))
                    {
                        bAnyNodesChecked = true;
                        break;
                    }
                }
                buttonOK.Enabled = bAnyNodesChecked;
            }
            finally
            {
                _loading = false;
            }
        }

        /// <summary>
        /// Depth-first search that returns true at the first checked, checkable descendant and
        /// false for a node with no children.
        /// </summary>
        public bool AnyChildrenChecked(Node parent)
        {
            bool bResult = false;

            foreach (Node child in parent.Nodes)
            {
                if ((child.CheckBoxVisible && child.Checked) ||
                    AnyChildrenChecked(child))
                {
                    bResult = true;
                    break;
                }
            }

            return bResult;
        }

        /// <summary>
        /// Recurses into every child whether or not it shows a checkbox, so a farm's state reaches
        /// servers and pages through placeholder nodes that themselves stay unchecked.
        /// </summary>
        private void CheckChildren(Node parent, bool nodeChecked)
        {
            if (null != parent.Nodes && parent.Nodes.Count > 0)
            {
                foreach (Node child in parent.Nodes)
                {
                    if (child.CheckBoxVisible)
                        child.Checked = nodeChecked;

                    CheckChildren(child, nodeChecked);
                }
            }
        }

        #endregion

        #region menu events

        /// <summary>
        /// Switches the enabled states right away, since SelectionChanged does not run when only
        /// the expanded state changes.
        /// </summary>
        private void menuExpand_Click(object sender, EventArgs e)
        {
            if (treeObjects.SelectedNodes.Count > 0)
            {
                treeObjects.SelectedNodes[0].Expand();
                menuCollapse.Enabled = true;
                menuExpand.Enabled = false;
            }
        }

        /// <summary>
        /// Mirrors menuExpand_Click for collapsing the selected node.
        /// </summary>
        private void menuCollapse_Click(object sender, EventArgs e)
        {
            if (treeObjects.SelectedNode.Nodes.Count > 0)
            {
                treeObjects.SelectedNodes[0].Collapse();
                menuCollapse.Enabled = false;
                menuExpand.Enabled = true;
            }
        }

        /// <summary>
        /// Expand All and Collapse All act on the whole tree whatever the selection, which is why
        /// they are never hidden.
        /// </summary>
        private void menuExpandAll_Click(object sender, EventArgs e)
        {
            treeObjects.ExpandAll();
        }

        private void menuCollapseAll_Click(object sender, EventArgs e)
        {
            treeObjects.CollapseAll();
        }

        #endregion

        #region help events

        /// <summary>
        /// Setting Cancel stops the form from entering context-help cursor mode after the topic has
        /// been opened.
        /// </summary>
        private void Form_HelpButtonClicked(object sender, System.ComponentModel.CancelEventArgs e)
        {
            ShowHelp();
            e.Cancel = true;
        }

        private void Form_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            ShowHelp();
        }

        /// <summary>
        /// Both the title-bar help button and F1 open this same topic.
        /// </summary>
        private void ShowHelp()
        {
            string strTopic = @"SharePoint Diagnostic Manager Help\AR Browse Objects.htm";

            DocumentationHelper.ShowHelp(this, strTopic);
        }

        #endregion
    }
}
