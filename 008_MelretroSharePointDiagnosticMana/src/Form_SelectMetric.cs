/*
 * Shows a dialog with a checkable tree of metrics for an alert response rule and reports back
 * which whole groups or single metrics were chosen. The constructor takes the rule's current
 * groups and metrics; the Load handler turns them into the All flags, and LoadMetrics builds the
 * tree. The tree has four levels: an All Metrics root, three group nodes, category nodes, and
 * metric nodes whose Tag holds the metric number. Check changes are pushed down to descendants and
 * summed up to ancestors. The OK handler reads the tree back into the public flags and
 * SelectedMetrics, where the caller finds the result.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevComponents.AdvTree;
using DevComponents.DotNetBar;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Objects;

namespace Melretro.SharePoint.DiagnosticManager.ManagementConsole
{
    public class Form_SelectMetric : Form
    {
        /// <summary>
        /// True while the tree is being filled or changed in code, so treeMetrics_AfterCheck
        /// ignores check events it did not start from the user.
        /// </summary>
        private bool _loading;
        /// <summary>
        /// Set on load when no groups or metrics were passed, and set by OK when the top node is
        /// checked; when true, the other flags and SelectedMetrics are not filled by OK.
        /// </summary>
        public bool AllMetrics;
        public bool AllServerMetrics;
        public bool AllPageMetrics;
        public bool AllContentSummaryMetrics;
        /// <summary>
        /// Built only in buttonOK_Click and null before it runs. It holds metrics from groups that
        /// were not fully checked.
        /// </summary>
        public List<SPAlertResponseMetrics> SelectedMetrics;
        /// <summary>
        /// Never null after the constructor, which swaps a null argument for an empty list so the
        /// Load handler can read Count safely.
        /// </summary>
        private List<SPAlertResponseMetricGroups> _currentGroups;
        private List<SPAlertResponseMetrics> _currentMetrics;

        /// <summary>
        /// Builds the designer controls first, then the bold style that GetParentNode gives to
        /// category nodes, so the style must exist before LoadMetrics runs.
        /// </summary>
        public Form_SelectMetric(List<SPAlertResponseMetricGroups> currentGroups, List<SPAlertResponseMetrics> currentMetrics)
        {
            InitializeComponent();

            _styleCategory = new ElementStyle();
            _styleCategory.Font = new Font("Arial", 8.25F, System.Drawing.FontStyle.Bold, GraphicsUnit.Point, 0);

            _currentMetrics = currentMetrics;
            _currentGroups = currentGroups;

            if (_currentMetrics == null)
                _currentMetrics = new List<SPAlertResponseMetrics>();

            if (_currentGroups == null)
                _currentGroups = new List<SPAlertResponseMetricGroups>();

        }


        #region Form Events

        /// <summary>
        /// Turns the incoming lists into flags before building the tree; LoadMetrics reads those
        /// flags to decide which group nodes start checked.
        /// </summary>
        private void Form_SelectMetric_Load(object sender, EventArgs e)
        {
            _loading = true;

            #region Look at the currentGroups and currentMetrics lists to determine what should be selected already

            // With nothing selected before, the rule is treated as covering every metric, so the
            // whole tree starts checked.
            if (_currentGroups.Count == 0 && _currentMetrics.Count == 0)
            {
                AllMetrics = true;
            }
            else
            {
                foreach (SPAlertResponseMetricGroups grp in _currentGroups)
                {
                    // Only the group codes 1, 4 and 32 set a flag; any other group value is passed
                    // over. Single metrics are handled later through ContainsMetric.
                    switch (grp.MetricGroup)
                    {
                        case 1:
                            AllServerMetrics = true;
                            break;

                        case 4:
                            AllPageMetrics = true;
                            break;
                        case 32:
                            AllContentSummaryMetrics = true;
                            break;
                    }
                }          
            }

            #endregion

            LoadMetrics();

            _loading = false;
        }

        #endregion

        #region Populate Tree

        /// <summary>
        /// Rebuilds the whole tree. The Nodes.Clear call also removes the designer's placeholder
        /// node. Each group takes its metric list from Globals and looks up every entry in
        /// metricInfoDictionary. A metric starts checked if its group node is checked or if its
        /// number is in _currentMetrics.
        /// </summary>
        public void LoadMetrics()
        {
            try
            {
                treeMetrics.Nodes.Clear();
                Node allMetrics = null;
                Node rootNode = null;
                
                allMetrics = AddRootNode(treeMetrics.Nodes, "All Metrics", AllMetrics);

                allMetrics.Expand();

                // A group starts checked when every metric was chosen or when its own group flag
                // is set.
                rootNode = AddRootNode(allMetrics.Nodes, "All Content Summary Metrics", AllMetrics || AllContentSummaryMetrics);

                // don't expand the All Content Summary Metrics node if it's checked
                if (!AllContentSummaryMetrics)
                    rootNode.Expand();
                
                foreach (int index in Globals.farmMetricInfoList)
                {
                    // AddMetricNode puts the node under its category and marks unchecked ancestors
                    // as partly checked.
                    AddMetricNode(rootNode, Globals.metricInfoDictionary.GetValue(index), (rootNode.Checked || ContainsMetric(_currentMetrics, index)));
                }

                // update check indicators
                foreach (Node node in rootNode.Nodes)
                {
                    // Category nodes are created unchecked by GetParentNode, so their state is
                    // worked out again from their metrics. For example, two of three metrics
                    // checked gives Indeterminate.
                    node.CheckState = GetChildState(node);
                }

                rootNode = AddRootNode(allMetrics.Nodes, "All Page Metrics", AllMetrics || AllPageMetrics);

                // don't expand the All Page Metrics node if it's checked
                if (!AllPageMetrics)
                    rootNode.Expand();

                foreach (int index in Globals.pageMetricInfoList)
                {
                    AddMetricNode(rootNode, Globals.metricInfoDictionary.GetValue(index), (rootNode.Checked || ContainsMetric(_currentMetrics, index)));
                }

                // update check indicators
                foreach (Node node in rootNode.Nodes)
                {
                    node.CheckState = GetChildState(node);
                }

                rootNode = AddRootNode(allMetrics.Nodes, "All Server Metrics", AllMetrics || AllServerMetrics);

                if (!AllServerMetrics)
                    rootNode.Expand();

                foreach (int index in Globals.serverMetricInfoList)
                {
                    AddMetricNode(rootNode, Globals.metricInfoDictionary.GetValue(index), (rootNode.Checked || ContainsMetric(_currentMetrics, index)));
                }

                // update check indicators
                foreach (Node node in rootNode.Nodes)
                {
                    node.CheckState = GetChildState(node);
                }

                if (treeMetrics.Nodes.Count != 0)
                {
                    treeMetrics.Nodes.Sort();

                    // select the All Metrics node
                    treeMetrics.SelectedNode = treeMetrics.Nodes[0];

                    // sort the folder list
                    SortTree();
                }

            }
            catch (Exception ex)
            {
                // Errors are logged and not rethrown, so the dialog still opens with whatever part
                // of the tree was built.
                Globals.TraceLog.Error("Load Metrics " + ex.Message);
            }
            finally
            {
                _loading = false;
            }
        }

        /// <summary>
        /// Linear scan that compares each entry's Metric with the number and stops at the first
        /// match. An empty list gives false.
        /// </summary>
        private bool ContainsMetric(List<SPAlertResponseMetrics> metrics, int metric)
        {
            bool rv = false;

            foreach (SPAlertResponseMetrics m in metrics)
            {
                if (m.Metric == metric)
                {
                    rv = true;
                    break;
                }
            }

            return rv;
        }

        /// <summary>
        /// Tag is left null so group nodes differ from metric nodes, whose Tag carries the metric
        /// number.
        /// </summary>
        protected Node AddRootNode(NodeCollection nodes, string name, bool nodeChecked)
        {
            Node node = new Node();
            node.Text = name;
            node.CheckBoxVisible = true;
            node.Tag = null;
            node.Checked = nodeChecked;
            nodes.Add(node);
            return node;
        }

        /// <summary>
        /// Stores the metric number in Tag; AddMetricsToList later reads it back as an int.
        /// </summary>
        protected Node AddMetricNode(Node rootNode, SPMetricInfo metricInfo, bool nodeChecked)
        {
            Node node = new Node();
            node.Text = metricInfo.Name;
            node.CheckBoxVisible = true;
            node.Tag = metricInfo.Metric;
            node.Checked = nodeChecked;
            Node parentNode = GetParentNode(rootNode, metricInfo);
            parentNode.Nodes.Add(node);

            // Walks up from the category and sets each unchecked ancestor to Indeterminate. It
            // stops at the first node already checked or indeterminate, so a checked group node
            // stays checked.
            if (nodeChecked)
            {
                Node currentNode = parentNode;
                while (currentNode != null && currentNode.CheckState == CheckState.Unchecked)
                {
                    currentNode.CheckState = CheckState.Indeterminate;
                    currentNode = currentNode.Parent;
                }
            }
            
            return node;
        }

        /// <summary>
        /// Categories are matched by exact text, so all metrics with the same Category share one
        /// node. The first metric of a new category creates it, unchecked and styled bold.
        /// </summary>
        private Node GetParentNode(Node rootNode, SPMetricInfo metricInfo)
        {
            Node parentNode = null;

            foreach (Node node in rootNode.Nodes)
            {
                if (node.Text  == metricInfo.Category)
                {
                    parentNode = node;
                    break;
                }
            }

            if (parentNode == null)
            {
                parentNode = new Node();
                parentNode.Text = metricInfo.Category;
                parentNode.Style = _styleCategory;
                parentNode.CheckBoxVisible = true;
                parentNode.Tag = null;
                rootNode.Nodes.Add(parentNode);
            }

            return parentNode;
        }

        private Node GetMetricNode(Node rootNode, string metricCategory, string metricName)
        {
            foreach (Node group in rootNode.Nodes)
            {
                if (group.Text == metricCategory)
                {
                    foreach (Node metric in group.Nodes)
                    {
                        if (metric.Text == metricName)
                        {
                            return metric;
                        }
                    }
                }
            }

            return null;
        }

        #endregion

        #region Sort Folders

        private void SortTree()
        {
            treeMetrics.Nodes.Sort();

            foreach (Node node in treeMetrics.Nodes)
            {
                SortNode(node);
            }
        }

        /// <summary>
        /// Depth first: each child's subtree is sorted before this node's own children are sorted.
        /// Leaves return at once.
        /// </summary>
        private void SortNode(Node node)
        {
            if (node.Nodes.Count == 0)
                return;

            // sort child nodes
            foreach (Node childNode in node.Nodes)
            {
                SortNode(childNode);
            }

            // sort this node
            node.Nodes.Sort();
        }

        #endregion

        #region Node Check Events

        /// <summary>
        /// After a user check it pushes the clicked node's new state down to every descendant. It
        /// then recomputes each ancestor from the bottom up. The flag makes any nested AfterCheck
        /// calls caused by these changes return at once.
        /// </summary>
        private void treeMetrics_AfterCheck(object sender, AdvTreeCellEventArgs e)
        {
            if (_loading)
                return;

            _loading = true;
            SetChildrenCheckState(e.Cell.Parent, e.Cell.Parent.CheckState);

            // Starts at the parent, because the clicked node's own state is already the one the
            // user chose.
            Node node = e.Cell.Parent.Parent;

            while (node != null)
            {
                node.CheckState = GetChildState(node);
                node = node.Parent;
            }

            _loading = false;
        }

        private void SetChildrenCheckState(Node node, CheckState checkState)
        {
            foreach (Node childNode in node.Nodes)
            {
                childNode.CheckState = checkState;
                SetChildrenCheckState(childNode, checkState);
            }
        }

        private bool AllChildrenChecked(Node node)
        {
            CheckState checkState = GetChildState(node);

            return checkState == CheckState.Checked;
        }

        /// <summary>
        /// A leaf reports its own Checked value. Otherwise any Indeterminate child makes the result
        /// Indeterminate at once; no checked children gives Unchecked; all checked gives Checked; a
        /// mix gives Indeterminate. Example: three children with two checked gives count 3 and
        /// checkedCount 2, so Indeterminate.
        /// </summary>
        private CheckState GetChildState(Node node)
        {
            if (node.Nodes.Count == 0)
            {
                if (node.Checked)
                    return CheckState.Checked;
                else
                    return CheckState.Unchecked;
            }

            int count = 0;
            int checkedCount = 0;

            foreach (Node childNode in node.Nodes)
            {
                if (childNode.CheckState == CheckState.Indeterminate)
                    return CheckState.Indeterminate;
                count++;
                if (childNode.CheckState == CheckState.Checked)
                    checkedCount++;
            }

            if (count != 0 && checkedCount == 0)
                return CheckState.Unchecked;

            if (checkedCount == count)
                return CheckState.Checked;
            else
                return CheckState.Indeterminate;
        }

        #endregion

        #region Expand / Collapse

        private void buttonExpandAll_Click(object sender, EventArgs e)
        {
            treeMetrics.ExpandAll();
        }

        private void buttonCollapseAll_Click(object sender, EventArgs e)
        {
            treeMetrics.CollapseAll();
        }

        private void menuExpandAll_Click(object sender, EventArgs e)
        {
            treeMetrics.ExpandAll();
        }

        private void menuCollapseAll_Click(object sender, EventArgs e)
        {
            treeMetrics.CollapseAll();
        }

        #endregion
       
        #region OK

        /// <summary>
        /// Clears all flags and rebuilds SelectedMetrics from the tree. The button's DialogResult
        /// closes the dialog after this runs.
        /// </summary>
        private void buttonOK_Click(object sender, EventArgs e)
        {
            AllMetrics = false;
            AllServerMetrics = false;
            AllPageMetrics = false;
            AllContentSummaryMetrics = false;

            SelectedMetrics = new List<SPAlertResponseMetrics>();

            // A checked top node means every metric, so no single metrics are collected.
            if (treeMetrics.Nodes[0].Checked)
            {
                AllMetrics = true;
            }
            else
            {
                // Group nodes are read by position: 0 content summary, 1 page, 2 server, the order
                // LoadMetrics adds them in. Any change to group names or count must keep that
                // order. A fully checked group sets its flag; otherwise its checked metrics are
                // listed one by one.
                if (treeMetrics.Nodes[0].Nodes[0].Checked)
                {
                    AllContentSummaryMetrics = true;
                }
                else
                {
                    AddMetricsToList(treeMetrics.Nodes[0].Nodes[0]);
                }

                if (treeMetrics.Nodes[0].Nodes[1].Checked)
                {
                    AllPageMetrics = true;
                }
                else
                {
                    AddMetricsToList(treeMetrics.Nodes[0].Nodes[1]);
                }

                if (treeMetrics.Nodes[0].Nodes[2].Checked)
                {
                    AllServerMetrics = true;
                }
                else
                {
                    AddMetricsToList(treeMetrics.Nodes[0].Nodes[2]);
                }
            }
        }

        /// <summary>
        /// Goes down exactly two levels, categories and then metrics, and adds only checked metric
        /// nodes. The int stored in Tag is converted to SPAlertResponseMetrics.
        /// </summary>
        private void AddMetricsToList(Node rootNode)
        {
            foreach (Node node in rootNode.Nodes)
            {
                foreach (Node metricNode in node.Nodes)
                {
                    if (metricNode.Checked)
                    {
                        SelectedMetrics.Add((SPAlertResponseMetrics)(int) metricNode.Tag);
                    }
                }
            }
        }

        #endregion



        #region Context Menu

        /// <summary>
        /// Expand and Collapse are shown only for a node that has children. Only the one that would
        /// change the node is enabled.
        /// </summary>
        private void treeMetrics_SelectionChanged(object sender, EventArgs e)
        {
            if (treeMetrics.SelectedNode == null)
                return;

            menuCollapse.Visible = menuExpand.Visible = sepCollapseExpand.Visible = (treeMetrics.SelectedNode.Nodes.Count > 0);
            menuCollapse.Enabled = treeMetrics.SelectedNode.Expanded;
            menuExpand.Enabled = !treeMetrics.SelectedNode.Expanded;
        }

        #endregion

        #region Help

        private void Form_HelpButtonClicked(object sender, CancelEventArgs e)
        {
            ShowHelp();

            // Don't display help window as a popup
            e.Cancel = true;
        }

        /// <summary>
        /// F1 help goes to the same page as the title bar help button.
        /// </summary>
        private void Form_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            ShowHelp();
        }

        private void ShowHelp()
        {
            var whichHelpFile = @"SharePoint Diagnostic Manager Help\AR Browse Metrics.htm";
            DocumentationHelper.ShowHelp(this, whichHelpFile);
        }
        #endregion

        /// <summary>
        /// Expands the first selected node and flips the two menu items to match its new state.
        /// </summary>
        private void menuExpand_Click(object sender, EventArgs e)
        {
            if (treeMetrics.SelectedNodes.Count > 0)
            {
                treeMetrics.SelectedNodes[0].Expand();
                menuCollapse.Enabled = true;
                menuExpand.Enabled = false;
            }
        }

        /// <summary>
        /// Collapses the first selected node if it has children, then flips the menu items back.
        /// </summary>
        private void menuCollapse_Click(object sender, EventArgs e)
        {
            if (treeMetrics.SelectedNode.Nodes.Count > 0)
            {
                treeMetrics.SelectedNodes[0].Collapse();
                menuCollapse.Enabled = false;
                menuExpand.Enabled = true;
            }
        }

        # region Designer Code

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The node1 added to the tree here is a designer placeholder; LoadMetrics clears it before
        /// building the real nodes.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form_SelectMetric));
            this.panelBackground = new DevComponents.DotNetBar.PanelEx();
            this.buttonExpandAll = new DevComponents.DotNetBar.ButtonX();
            this.buttonX2 = new DevComponents.DotNetBar.ButtonX();
            this.treeMetrics = new DevComponents.AdvTree.AdvTree();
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
            ((System.ComponentModel.ISupportInitialize)(this.treeMetrics)).BeginInit();
            this.contextMenu.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelBackground
            // 
            this.panelBackground.CanvasColor = System.Drawing.SystemColors.Control;
            this.panelBackground.ColorSchemeStyle = DevComponents.DotNetBar.eDotNetBarStyle.Office2007;
            this.panelBackground.Controls.Add(this.buttonExpandAll);
            this.panelBackground.Controls.Add(this.buttonX2);
            this.panelBackground.Controls.Add(this.treeMetrics);
            this.panelBackground.Controls.Add(this.labelMessage);
            this.panelBackground.Controls.Add(this.buttonOK);
            this.panelBackground.Controls.Add(this.buttonCancel);
            this.panelBackground.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelBackground.Location = new System.Drawing.Point(0, 0);
            this.panelBackground.Name = "panelBackground";
            this.panelBackground.Size = new System.Drawing.Size(554, 533);
            this.panelBackground.Style.Alignment = System.Drawing.StringAlignment.Center;
            this.panelBackground.Style.BackColor1.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBackground;
            this.panelBackground.Style.BackColor2.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBackground2;
            this.panelBackground.Style.Border = DevComponents.DotNetBar.eBorderType.SingleLine;
            this.panelBackground.Style.BorderColor.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBorder;
            this.panelBackground.Style.ForeColor.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelText;
            this.panelBackground.Style.GradientAngle = 90;
            this.panelBackground.TabIndex = 0;
            // 
            // buttonExpandAll
            // 
            this.buttonExpandAll.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
            this.buttonExpandAll.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonExpandAll.ColorTable = DevComponents.DotNetBar.eButtonColor.Office2007WithBackground;
            this.buttonExpandAll.ForeColor = System.Drawing.SystemColors.ControlText;
            this.buttonExpandAll.Location = new System.Drawing.Point(12, 498);
            this.buttonExpandAll.Name = "buttonExpandAll";
            this.buttonExpandAll.Size = new System.Drawing.Size(71, 27);
            this.buttonExpandAll.TabIndex = 5;
            this.buttonExpandAll.Text = "&Expand All";
            this.buttonExpandAll.Click += new System.EventHandler(this.buttonExpandAll_Click);
            // 
            // buttonX2
            // 
            this.buttonX2.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
            this.buttonX2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonX2.ColorTable = DevComponents.DotNetBar.eButtonColor.Office2007WithBackground;
            this.buttonX2.ForeColor = System.Drawing.SystemColors.ControlText;
            this.buttonX2.Location = new System.Drawing.Point(89, 498);
            this.buttonX2.Name = "buttonX2";
            this.buttonX2.Size = new System.Drawing.Size(71, 27);
            this.buttonX2.TabIndex = 6;
            this.buttonX2.Text = "&Collapse All";
            this.buttonX2.Click += new System.EventHandler(this.buttonCollapseAll_Click);
            // 
            // treeMetrics
            // 
            this.treeMetrics.AccessibleRole = System.Windows.Forms.AccessibleRole.Outline;
            this.treeMetrics.AllowUserToResizeColumns = false;
            this.treeMetrics.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.treeMetrics.BackColor = System.Drawing.SystemColors.Window;
            // 
            // 
            // 
            this.treeMetrics.BackgroundStyle.Class = "TreeBorderKey";
            this.treeMetrics.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.treeMetrics.ContextMenuStrip = this.contextMenu;
            this.treeMetrics.DragDropEnabled = false;
            this.treeMetrics.DragDropNodeCopyEnabled = false;
            this.treeMetrics.Font = new System.Drawing.Font("Arial", 8.25F);
            this.treeMetrics.ImageList = this.imagesTree;
            this.treeMetrics.LicenseKey = "F962CEC7-CD8F-4911-A9E9-CAB39962FC1F";
            this.treeMetrics.Location = new System.Drawing.Point(12, 32);
            this.treeMetrics.Name = "treeMetrics";
            this.treeMetrics.Nodes.AddRange(new DevComponents.AdvTree.Node[] {
            this.node1});
            this.treeMetrics.NodesConnector = this.nodeConnector1;
            this.treeMetrics.NodeStyle = this.elementStyle1;
            this.treeMetrics.PathSeparator = ";";
            this.treeMetrics.Size = new System.Drawing.Size(526, 460);
            this.treeMetrics.Styles.Add(this.elementStyle1);
            this.treeMetrics.TabIndex = 4;
            this.treeMetrics.Text = "advTree1";
            this.treeMetrics.SelectionChanged += new System.EventHandler(this.treeMetrics_SelectionChanged);
            this.treeMetrics.AfterCheck += new DevComponents.AdvTree.AdvTreeCellEventHandler(this.treeMetrics_AfterCheck);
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
            this.contextMenu.Size = new System.Drawing.Size(153, 120);
            // 
            // menuExpand
            // 
            this.menuExpand.Enabled = false;
            this.menuExpand.Name = "menuExpand";
            this.menuExpand.Size = new System.Drawing.Size(152, 22);
            this.menuExpand.Text = "Expand";
            this.menuExpand.Click += new EventHandler(menuExpand_Click);
            // 
            // menuCollapse
            // 
            this.menuCollapse.Enabled = false;
            this.menuCollapse.Name = "menuCollapse";
            this.menuCollapse.Size = new System.Drawing.Size(152, 22);
            this.menuCollapse.Text = "Collapse";
            this.menuCollapse.Click += new EventHandler(menuCollapse_Click);
            // 
            // sepCollapseExpand
            // 
            this.sepCollapseExpand.Name = "sepCollapseExpand";
            this.sepCollapseExpand.Size = new System.Drawing.Size(149, 6);
            // 
            // menuExpandAll
            // 
            this.menuExpandAll.Name = "menuExpandAll";
            this.menuExpandAll.Size = new System.Drawing.Size(152, 22);
            this.menuExpandAll.Text = "Expand All";
            this.menuExpandAll.Click += new System.EventHandler(this.menuExpandAll_Click);
            // 
            // menuCollapseAll
            // 
            this.menuCollapseAll.Name = "menuCollapseAll";
            this.menuCollapseAll.Size = new System.Drawing.Size(152, 22);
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
            // 
            // 
            // 
            this.labelMessage.BackgroundStyle.Class = "";
            this.labelMessage.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.labelMessage.Font = new System.Drawing.Font("Arial", 8.25F);
            this.labelMessage.Location = new System.Drawing.Point(12, 12);
            this.labelMessage.Name = "labelMessage";
            this.labelMessage.Size = new System.Drawing.Size(285, 18);
            this.labelMessage.TabIndex = 0;
            this.labelMessage.Text = "Select metrics to include in the alert response rule:";
            // 
            // buttonOK
            // 
            this.buttonOK.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
            this.buttonOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonOK.ColorTable = DevComponents.DotNetBar.eButtonColor.Office2007WithBackground;
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.ForeColor = System.Drawing.SystemColors.ControlText;
            this.buttonOK.Location = new System.Drawing.Point(390, 498);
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
            this.buttonCancel.ColorTable = DevComponents.DotNetBar.eButtonColor.Office2007WithBackground;
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.ForeColor = System.Drawing.SystemColors.ControlText;
            this.buttonCancel.Location = new System.Drawing.Point(467, 498);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(71, 27);
            this.buttonCancel.TabIndex = 3;
            this.buttonCancel.Text = "&Cancel";
            // 
            // Form_SelectMetric
            // 
            this.AcceptButton = this.buttonOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(554, 533);
            this.Controls.Add(this.panelBackground);
            this.HelpButton = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Form_SelectMetrict";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Select Metrics";
            this.Load += new System.EventHandler(this.Form_SelectMetric_Load);
            this.HelpButtonClicked += new System.ComponentModel.CancelEventHandler(this.Form_HelpButtonClicked);
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.Form_HelpRequested);
            this.panelBackground.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.treeMetrics)).EndInit();
            this.contextMenu.ResumeLayout(false);
            this.ResumeLayout(false);

        }


        // STYLES //////////////////////////////////////////////////////////////

        protected ElementStyle _styleCategory = new ElementStyle();

#endregion

        private PanelEx panelBackground;
        private LabelX labelMessage;
        private ButtonX buttonOK;
        private ButtonX buttonCancel;
        private ImageList imagesTree;
        /// <summary>
        /// Holds the metric tree, with the All Metrics root as its only top-level node after
        /// LoadMetrics has run.
        /// </summary>
        private AdvTree treeMetrics;
        private Node node1;
        private NodeConnector nodeConnector1;
        private ElementStyle elementStyle1;
        private ButtonX buttonExpandAll;
        private ButtonX buttonX2;
        private ContextMenuStrip contextMenu;
        private ToolStripMenuItem menuExpandAll;
        private ToolStripMenuItem menuCollapseAll;
        private ToolStripMenuItem menuExpand;
        private ToolStripMenuItem menuCollapse;
        private ToolStripSeparator sepCollapseExpand;
        private IContainer components;
    }
}
