using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DevComponents.AdvTree;
using DevComponents.DotNetBar;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Objects;

namespace Melretro.SharePoint.DiagnosticManager.ManagementConsole
{
    /// <summary>What a metric node of a threshold tree holds: the metric, its edited values and its stored threshold.</summary>
    public class DefaultThresholdList
    {
        public SPMetricInfo MetricInfo;
        public SPMetricMetaData MetricMetaData;
        public SPMetricThreshold Threshold;
        public bool IsDirty;

        public DefaultThresholdList(SPMetricInfo metricInfo, SPMetricMetaData metricMetaData, SPMetricThreshold threshold)
        {
            MetricInfo = metricInfo;
            MetricMetaData = metricMetaData;
            Threshold = threshold;
        }
    }

    /// <summary>
    /// Base of the threshold editors: a tree of metric categories and metrics, and beside it the
    /// editor of the selected metric (AlertEditNumeric for value metrics, AlertEditBadState for the
    /// others). An editor's changes are copied into the node's MetricMetaData and mark it dirty;
    /// subclasses load the tree and save the dirty metrics.
    /// </summary>
    public class AlertThresholds : UserControl
    {
        protected AdvTree treeMetrics;
        protected Panel tabComment;
        protected bool _isDirty;
        protected bool _loading;
        protected List<SPMetricInfo> serverMetricInfoList;
        private readonly Panel panelEditor = new Panel { Dock = DockStyle.Fill };
        private readonly TextBox textComment = new TextBox { Dock = DockStyle.Fill, Multiline = true, ReadOnly = true };
        private Control editor;
        private Node editorNode;

        public AlertThresholds()
        {
            treeMetrics = new AdvTree { Dock = DockStyle.Fill, HideSelection = false };
            tabComment = new Panel { Dock = DockStyle.Bottom, Height = 90 };
            tabComment.Controls.Add(textComment);
            tabComment.Controls.Add(new Label { Text = "Comment", Dock = DockStyle.Top, Height = 18 });
            SplitContainer split = new SplitContainer { Size = new Size(700, 460), FixedPanel = FixedPanel.Panel1, SplitterDistance = 260, Dock = DockStyle.Fill };
            split.Panel1.Controls.Add(treeMetrics);
            split.Panel2.Controls.Add(panelEditor);
            split.Panel2.Controls.Add(tabComment);
            Controls.Add(split);
            Size = new Size(700, 460);
            treeMetrics.SelectionChanged += (s, e) => LeaveEditor(treeMetrics.SelectedNode);
        }

        /// <summary>Adds a metric's node under the node of its category, made when it is the first.</summary>
        protected void AddMetricNode(SPMetricInfo metricInfo, SPMetricMetaData metaData, SPMetricThreshold threshold)
        {
            Node category = null;
            foreach (Node node in treeMetrics.Nodes)
                if (node.Text == metricInfo.Category)
                    category = node;
            if (category == null)
            {
                category = new Node(metricInfo.Category);
                category.NodeFont = new Font(Font, FontStyle.Bold);
                treeMetrics.Nodes.Add(category);
            }
            Node metricNode = new Node(metricInfo.Name) { Tag = new DefaultThresholdList(metricInfo, metaData, threshold) };
            category.Nodes.Add(metricNode);
            ShowEnabled(metricNode, metaData.AlertEnabledDefault);
        }

        /// <summary>True when a metric was changed; the open editor's changes count.</summary>
        public bool IsDirty()
        {
            CommitEditor();
            return _isDirty;
        }

        /// <summary>False, with the editor's message, when the open editor holds thresholds out of order.</summary>
        public bool ValidateEditor(out string message)
        {
            message = "";
            AlertEditNumeric numeric = editor as AlertEditNumeric;
            if (numeric == null || numeric.IsValid())
                return true;
            message = numeric.errorMessage;
            return false;
        }

        /// <summary>The editor turned alerting on or off: the metric's node shows it.</summary>
        public void SetEnabled(bool enabled)
        {
            if (editorNode != null)
                ShowEnabled(editorNode, enabled);
        }

        /// <summary>Saves the dirty metrics; the editors of a farm and of a server save them to the service.</summary>
        public virtual bool SaveChanges()
        {
            return true;
        }

        private static void ShowEnabled(Node node, bool enabled)
        {
            node.ForeColor = enabled ? SystemColors.WindowText : SystemColors.GrayText;
        }

        /// <summary>Shows the editor of the node chosen; an open editor holding thresholds out of order keeps its node, with its message.</summary>
        private void LeaveEditor(Node node)
        {
            string message;
            if (node == editorNode)
                return;
            if (!ValidateEditor(out message))
            {
                Messaging.ShowError(this, message);
                treeMetrics.SelectedNode = editorNode;
                return;
            }
            ShowEditor(node);
        }

        private void ShowEditor(Node node)
        {
            CommitEditor();
            panelEditor.Controls.Clear();
            editor = null;
            editorNode = null;
            textComment.Text = "";
            DefaultThresholdList metric = node == null ? null : node.Tag as DefaultThresholdList;
            if (metric == null)
                return;
            SPMetricMetaData metaData = metric.MetricMetaData;
            if (metric.MetricInfo.Type == SPMetricInfo.MetricType.Value)
            {
                AlertEditNumeric numeric = new AlertEditNumeric(metric.MetricInfo, metaData, this);
                numeric.DataChangedEvent += (s, e) => CommitEditor();
                editor = numeric;
            }
            else
            {
                AlertEditBadState badState = new AlertEditBadState(metaData.AlertEnabledDefault, metaData.CriticalEnabled,
                    metric.MetricInfo.SupportsWaitingPeriod, metaData.DelayMinutes, this);
                badState.DataChangedEvent += (s, e) => CommitEditor();
                editor = badState;
            }
            editorNode = node;
            textComment.Text = metric.MetricInfo.Comments;
            editor.Dock = DockStyle.Fill;
            panelEditor.Controls.Add(editor);
        }

        /// <summary>Copies a changed editor's values into its metric and marks the metric dirty.</summary>
        private void CommitEditor()
        {
            if (editor == null || _loading)
                return;
            DefaultThresholdList metric = (DefaultThresholdList)editorNode.Tag;
            SPMetricMetaData metaData = metric.MetricMetaData;
            AlertEditNumeric numeric = editor as AlertEditNumeric;
            if (numeric != null)
            {
                if (!numeric.IsDirty())
                    return;
                numeric.SaveValues();
                metaData.AlertEnabledDefault = numeric.AlertingEnabled;
                metaData.WarningEnabled = numeric.WarningEnabled;
                metaData.DefaultWarningValue = (int)numeric.WarningThreshold;
                metaData.CriticalEnabled = numeric.CriticalEnabled;
                metaData.DefaultCriticalValue = (int)numeric.CriticalThreshold;
                metaData.DelayMinutes = numeric.WaitingPeriod;
            }
            else
            {
                AlertEditBadState badState = (AlertEditBadState)editor;
                if (!badState.IsDirty())
                    return;
                badState.SaveValues();
                metaData.AlertEnabledDefault = badState.AlertingEnabled;
                metaData.WarningEnabled = badState.WarningEnabled;
                metaData.CriticalEnabled = badState.CriticalEnabled;
                metaData.DelayMinutes = badState.WaitingPeriod;
            }
            metric.IsDirty = true;
            _isDirty = true;
        }
    }
}
