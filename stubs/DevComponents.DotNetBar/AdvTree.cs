// Stand-in for the DevComponents AdvTree control, which no package registry serves: a Windows Forms
// TreeView whose nodes carry the AdvTree members the console uses (three-state checks, node
// styles, typed node collections) and which raises AfterCheck and SelectionChanged as AdvTree does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevComponents.DotNetBar;

namespace DevComponents.AdvTree
{
    public delegate void AdvTreeCellEventHandler(object sender, AdvTreeCellEventArgs e);

    /// <summary>The cell of a node whose check changed; its Parent is the node.</summary>
    public class Cell
    {
        public Cell(Node parent)
        {
            Parent = parent;
        }
        public Node Parent { get; private set; }
    }

    public class AdvTreeCellEventArgs : EventArgs
    {
        public AdvTreeCellEventArgs(Cell cell)
        {
            Cell = cell;
        }
        public Cell Cell { get; private set; }
    }

    /// <summary>The lines drawn between nodes.</summary>
    public class NodeConnector
    {
        public Color LineColor { get; set; }
    }

    /// <summary>A tree node with a three-state check and a style.</summary>
    public class Node : TreeNode
    {
        private CheckState checkState;
        private bool checkBoxVisible;
        private ElementStyle style;

        public Node() { }

        public Node(string text) : base(text) { }

        public new Node Parent
        {
            get { return base.Parent as Node; }
        }

        public new NodeCollection Nodes
        {
            get { return new NodeCollection(base.Nodes, this); }
        }

        public new bool Checked
        {
            get { return base.Checked; }
            set
            {
                checkState = value ? CheckState.Checked : CheckState.Unchecked;
                base.Checked = value;
            }
        }

        /// <summary>Indeterminate shows as an empty box and is kept until the check changes.</summary>
        public CheckState CheckState
        {
            get { return base.Checked ? CheckState.Checked : checkState == CheckState.Indeterminate ? checkState : CheckState.Unchecked; }
            set
            {
                base.Checked = value == CheckState.Checked;
                checkState = value;
            }
        }

        public bool CheckBoxVisible
        {
            get { return checkBoxVisible; }
            set
            {
                checkBoxVisible = value;
                if (value && TreeView != null)
                    TreeView.CheckBoxes = true;
            }
        }

        public bool Expanded
        {
            get { return IsExpanded; }
            set
            {
                if (value)
                    Expand();
                else
                    Collapse();
            }
        }

        public ElementStyle Style
        {
            get { return style; }
            set
            {
                style = value;
                // Only the style's font reaches the node; its colours, borders and padding are
                // ignored, unlike AdvTree, which draws the node with the whole style.
                NodeFont = value == null ? null : value.Font;
            }
        }

        /// <summary>A user's click changed the box: the kept state follows it.</summary>
        internal void CheckChanged()
        {
            if (base.Checked)
                checkState = CheckState.Checked;
            else if (checkState == CheckState.Checked)
                checkState = CheckState.Unchecked;
        }

        /// <summary>Turns on the tree's check boxes when this node or a descendant shows one.</summary>
        internal static void ShowCheckBoxes(TreeView tree, Node node)
        {
            if (tree == null || tree.CheckBoxes)
                return;
            if (node.checkBoxVisible)
                tree.CheckBoxes = true;
            else
                foreach (Node child in node.Nodes)
                    ShowCheckBoxes(tree, child);
        }
    }

    /// <summary>The child nodes of a tree or a node.</summary>
    public class NodeCollection : IEnumerable<Node>
    {
        private readonly TreeNodeCollection nodes;
        private readonly Node ownerNode;
        private readonly TreeView ownerTree;

        internal NodeCollection(TreeNodeCollection nodes, Node ownerNode)
        {
            this.nodes = nodes;
            this.ownerNode = ownerNode;
        }

        internal NodeCollection(TreeNodeCollection nodes, TreeView ownerTree)
        {
            this.nodes = nodes;
            this.ownerTree = ownerTree;
        }

        private TreeView Tree
        {
            get { return ownerTree ?? (ownerNode == null ? null : ownerNode.TreeView); }
        }

        public int Count
        {
            get { return nodes.Count; }
        }

        public Node this[int index]
        {
            get { return (Node)nodes[index]; }
        }

        public int Add(Node node)
        {
            int index = nodes.Add(node);
            Node.ShowCheckBoxes(Tree, node);
            return index;
        }

        public void AddRange(Node[] range)
        {
            foreach (Node node in range)
                Add(node);
        }

        public void Clear()
        {
            nodes.Clear();
        }

        /// <summary>Orders the nodes by their text.</summary>
        public void Sort()
        {
            var list = new List<Node>(this);
            list.Sort((a, b) => string.Compare(a.Text, b.Text, StringComparison.CurrentCulture));
            nodes.Clear();
            foreach (Node node in list)
                nodes.Add(node);
        }

        public IEnumerator<Node> GetEnumerator()
        {
            foreach (TreeNode node in nodes)
                yield return (Node)node;
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class AdvTree : TreeView, ISupportInitialize
    {
        public AdvTree()
        {
            Styles = new List<ElementStyle>();
            BackgroundStyle = new ElementStyle();
            HideSelection = false;
        }

        public new event AdvTreeCellEventHandler AfterCheck;
        public event EventHandler SelectionChanged;

        public new NodeCollection Nodes
        {
            get { return new NodeCollection(base.Nodes, this); }
        }

        public new Node SelectedNode
        {
            get { return base.SelectedNode as Node; }
            set { base.SelectedNode = value; }
        }

        /// <summary>
        /// Holds at most the one selected node, unlike AdvTree, which can keep several selected
        /// nodes here when multiple selection is on.
        /// </summary>
        public List<Node> SelectedNodes
        {
            get
            {
                var selected = new List<Node>();
                if (SelectedNode != null)
                    selected.Add(SelectedNode);
                return selected;
            }
        }

        public List<ElementStyle> Styles { get; private set; }
        public ElementStyle BackgroundStyle { get; private set; }
        /// <summary>
        /// NodeStyle, CellStyleSelected and NodesConnector are stored only; nodes draw as in a
        /// plain TreeView, unlike AdvTree, which paints with these values.
        /// </summary>
        public ElementStyle NodeStyle { get; set; }
        public ElementStyle CellStyleSelected { get; set; }
        public NodeConnector NodesConnector { get; set; }
        public string LicenseKey { get; set; }
        public bool AllowUserToResizeColumns { get; set; }
        /// <summary>
        /// The drag-and-drop flags are stored but not acted on, unlike AdvTree, which lets the user
        /// drag nodes when DragDropEnabled is set.
        /// </summary>
        public bool DragDropEnabled { get; set; }
        public bool DragDropNodeCopyEnabled { get; set; }
        public bool MultiNodeDragCountVisible { get; set; }
        public bool MultiNodeDragDropAllowed { get; set; }

        protected override void OnAfterCheck(TreeViewEventArgs e)
        {
            var node = e.Node as Node;
            if (node != null)
                node.CheckChanged();
            base.OnAfterCheck(e);
            if (AfterCheck != null && node != null)
                AfterCheck(this, new AdvTreeCellEventArgs(new Cell(node)));
        }

        protected override void OnAfterSelect(TreeViewEventArgs e)
        {
            base.OnAfterSelect(e);
            if (SelectionChanged != null)
                SelectionChanged(this, EventArgs.Empty);
        }

        public void BeginInit() { }

        public void EndInit() { }
    }
}
