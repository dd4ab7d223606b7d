/*
 * Edits the alert thresholds stored for one farm. LoadData reads every metric's description, the
 * farm's stored thresholds and the metrics of group 32 from the remote API, then builds the
 * inherited metric tree from the metrics found in all three. Each stored threshold is first copied
 * onto its metric's description, so the tree shows the farm's current values as the editable
 * defaults. SaveChanges copies those values back for every dirty node and sends all changed
 * thresholds in one UpdateSPMetricThreshold call. SelectMetric and SaveChanges walk the two-level
 * tree of category nodes holding metric nodes that LoadData fills.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

using DevComponents.AdvTree;
using DevComponents.DotNetBar;

using Melretro.SharePoint.DiagnosticManager.CoreServices;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Objects;
using Melretro.SharePoint.DiagnosticManager.ManagementConsole;
using Melretro.SharePoint.DiagnosticManager.ManagementConsole.ServerAPI;

namespace Melretro.SharePoint.DiagnosticManager.ManagementConsole
{
    /// <summary>
    /// Farm-scoped threshold editor; it differs from the server-level form only in the id it holds,
    /// the threshold query it makes and the metric group it lists.
    /// </summary>
    public class AlertThresholdsFarmLevel : AlertThresholds
    {
        private System.ComponentModel.IContainer components;

        #region GUI components

        private ElementStyle elementStyle1;

        #endregion

        /// <summary>
        /// Farm whose thresholds are edited; it stays -1 until LoadData sets it, and only LoadData
        /// reads it.
        /// </summary>
        private int _farmID = -1;

        public AlertThresholdsFarmLevel()
        {          
            InitializeComponent();

            // The comment tab of the inherited layout is hidden, as nothing in this form reads or
            // writes a comment.
            this.tabComment.Visible = false;
        }

        /// <summary>
        /// Rebuilds the tree for farmID. An exception from any remote call, or a duplicate metric
        /// id reaching Dictionary.Add, ends the load early and is only written to the trace log, so
        /// the user may be left with a partly filled or empty tree.
        /// </summary>
        public void LoadData(int farmID)
        {
            this._farmID = farmID;
            // The dirty state is cleared before the tree is rebuilt from the server's values.
            this._isDirty = false;

            try
            {
                // Raised for the whole build and lowered in the finally block, so it is cleared
                // even when the load fails part way.
                this._loading = true;

                List<SPMetricThreshold> metricThresholds = null;
                Dictionary<int, SPMetricThreshold> metricThresholdDictionary = null;

                List<SPMetricMetaData> allFarmMetaData = null;
                Dictionary<int, SPMetricMetaData> allFarmMetaDataDictionary = null;

                allFarmMetaDataDictionary = new Dictionary<int, SPMetricMetaData>();
                allFarmMetaData = API.RemoteControl.GetSPMetricMetaData();  // Get a description of all SharePoint metrics
                foreach (SPMetricMetaData metaData in allFarmMetaData)
                {
                    // Keyed by metric id; a second description with the same id makes Add throw
                    // and aborts the load.
                    allFarmMetaDataDictionary.Add(metaData.Metric, metaData);
                }

                metricThresholdDictionary = new Dictionary<int, SPMetricThreshold>();
                metricThresholds = API.RemoteControl.GetSPMetricThresholdForFarm(this._farmID);
                foreach (SPMetricThreshold metricThreshold in metricThresholds)
                {
                    // Same rule for thresholds: at most one per metric id for this farm.
                    metricThresholdDictionary.Add(metricThreshold.Metric, metricThreshold);
                }

                // Get a list of metrics that are collected at the farm level
                this.serverMetricInfoList = API.RemoteControl.GetSPMetricInfo_byGroup(32);

                SPMetricThreshold metricThreshold2 = null;
                SPMetricMetaData metaData2 = null;
                foreach (SPMetricInfo metric in this.serverMetricInfoList)
                {
                    // A metric is shown only when it has both a description and a stored farm
                    // threshold; a metric missing either is skipped without notice.
                    if (allFarmMetaDataDictionary.TryGetValue(metric.Metric, out metaData2) && metricThresholdDictionary.TryGetValue(metric.Metric, out metricThreshold2))
                    {
                        // The description object is overwritten with the stored values, so its
                        // default fields carry this farm's settings; SaveChanges later reads the
                        // edited values back from these same fields.
                        metaData2.CriticalEnabled = metricThreshold2.CriticalEnabled;
                        metaData2.DefaultCriticalValue = metricThreshold2.CriticalThreshold;
                        metaData2.WarningEnabled = metricThreshold2.WarningEnabled;
                        metaData2.DefaultWarningValue = metricThreshold2.WarningThreshold;
                        metaData2.ThresholdIsUpperLimit = metricThreshold2.ThresholdIsUpperLimit;
                        metaData2.AlertEnabledDefault = metricThreshold2.Enabled;
                        metaData2.DelayMinutes = metricThreshold2.DelayMinutes;

                        // The threshold object travels with the node so that SaveChanges can
                        // update and resend it.
                        AddMetricNode(metric, metaData2, metricThreshold2);
                    }
                }
                // With no matching metrics the tree stays empty and no selection is made.
                if (this.treeMetrics.Nodes.Count > 0)
                {
                    this.treeMetrics.Nodes.Sort();
                    this.treeMetrics.ExpandAll();
                    // After sorting, the first metric under the first category becomes the
                    // selected node.
                    this.treeMetrics.SelectedNode = this.treeMetrics.Nodes[0].Nodes[0];
                }
            }
            catch (Exception ex)
            {
                Globals.TraceLog.Error("Load Metrics " + ex.Message);
            }
            finally
            {
                this._loading = false;
            }
        }

        /// <summary>
        /// Selects and scrolls to the metric node whose MetricInfo.Metric equals metricId. Every
        /// node is scanned without stopping, so if several match the last one stays selected; an
        /// unknown id leaves the selection unchanged.
        /// </summary>
        public void SelectMetric(int metricId)
        {
            foreach (Node catNode in this.treeMetrics.Nodes)
            {
                foreach (Node metricNode in catNode.Nodes)
                {
                    // Nodes whose Tag is not a DefaultThresholdList are passed over.
                    if (metricNode.Tag != null && metricNode.Tag is DefaultThresholdList && ((DefaultThresholdList)metricNode.Tag).MetricInfo.Metric == metricId)
                    {
                        this.treeMetrics.Focus();
                        this.treeMetrics.SelectedNode = metricNode;
                        metricNode.EnsureVisible();
                    }
                }
            }
        }

        #region Save

        #region Save

        /// <summary>
        /// Returns true when nothing is dirty or the update call succeeds, and false after showing
        /// an error.
        /// </summary>
        public override bool SaveChanges()
        {
            bool ok = true;
            if (!IsDirty())
            {
                return true;
            }

            try
            {
                bool metricsDirty = false;
                List<SPMetricThreshold> metricList = new List<SPMetricThreshold>();
                foreach (Node catNode in this.treeMetrics.Nodes)
                {
                    foreach (Node metricNode in catNode.Nodes)
                    {
                        // Each metric node's Tag is cast directly to DefaultThresholdList.
                        DefaultThresholdList thresholdInfo = (DefaultThresholdList)metricNode.Tag;
                        if (thresholdInfo.IsDirty)
                        {
                            // Reverses the copy made in LoadData: for example, a warning value
                            // edited to 80 in the description becomes WarningThreshold 80 on the
                            // threshold that is sent.
                            SPMetricThreshold metricThreshold = thresholdInfo.Threshold;
                            metricThreshold.WarningEnabled = thresholdInfo.MetricMetaData.WarningEnabled;
                            metricThreshold.WarningThreshold = thresholdInfo.MetricMetaData.DefaultWarningValue;

                            metricThreshold.CriticalEnabled = thresholdInfo.MetricMetaData.CriticalEnabled;
                            metricThreshold.CriticalThreshold = thresholdInfo.MetricMetaData.DefaultCriticalValue;

                            metricThreshold.ThresholdIsUpperLimit = thresholdInfo.MetricMetaData.ThresholdIsUpperLimit;

                            metricThreshold.Enabled = thresholdInfo.MetricMetaData.AlertEnabledDefault;

                            metricThreshold.DelayMinutes = thresholdInfo.MetricMetaData.DelayMinutes;

                            metricsDirty = true;
                            metricList.Add(metricThreshold);
                        }
                    }
                }

                // Only nodes flagged dirty are collected; if none is, no remote call is made even
                // though IsDirty reported a change.
                if (metricsDirty)
                {
                    API.RemoteControl.UpdateSPMetricThreshold(metricList);
                }

                ok = true;
            }
            catch (Exception ex)
            {
                // The error is shown to the user, and false tells the caller the save did not
                // complete.
                ok = false;
                Messaging.ShowError("Error saving metric configuration - " + ex.Message);
            }

            return ok;
        }

        #endregion

        #endregion

        #region Dispose & Initialize

        /// <summary>
        /// Releases the designer components when disposing, then lets the base class dispose the
        /// rest.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing && components != null )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        /// <summary>
        /// Creates elementStyle1 and installs it as the tree's selected-cell style between
        /// BeginInit and EndInit on the tree.
        /// </summary>
        private void InitializeComponent()
        {
            this.elementStyle1 = new DevComponents.DotNetBar.ElementStyle();
            ((System.ComponentModel.ISupportInitialize)(this.treeMetrics)).BeginInit();
            this.SuspendLayout();

            this.treeMetrics.BackgroundStyle.Class = "TreeBorderKey";
            this.treeMetrics.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.treeMetrics.CellStyleSelected = this.elementStyle1;
            this.treeMetrics.Styles.Add(this.elementStyle1);
            // 
            // elementStyle1
            // 
            this.elementStyle1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(221)))), ((int)(((byte)(230)))), ((int)(((byte)(247)))));
            this.elementStyle1.BackColor2 = System.Drawing.Color.FromArgb(((int)(((byte)(138)))), ((int)(((byte)(168)))), ((int)(((byte)(228)))));
            this.elementStyle1.BackColorGradientAngle = 90;
            this.elementStyle1.BorderBottom = DevComponents.DotNetBar.eStyleBorderType.Solid;
            this.elementStyle1.BorderBottomWidth = 1;
            this.elementStyle1.BorderColor = System.Drawing.Color.DarkGray;
            this.elementStyle1.BorderLeft = DevComponents.DotNetBar.eStyleBorderType.Solid;
            this.elementStyle1.BorderLeftWidth = 1;
            this.elementStyle1.BorderRight = DevComponents.DotNetBar.eStyleBorderType.Solid;
            this.elementStyle1.BorderRightWidth = 1;
            this.elementStyle1.BorderTop = DevComponents.DotNetBar.eStyleBorderType.Solid;
            this.elementStyle1.BorderTopWidth = 1;
            this.elementStyle1.Class = "";
            this.elementStyle1.CornerDiameter = 4;
            this.elementStyle1.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.elementStyle1.Description = "Blue";
            this.elementStyle1.Name = "elementStyle1";
            this.elementStyle1.PaddingBottom = 1;
            this.elementStyle1.PaddingLeft = 1;
            this.elementStyle1.PaddingRight = 1;
            this.elementStyle1.PaddingTop = 1;
            this.elementStyle1.TextColor = System.Drawing.Color.Black;
            
            this.AutoScaleDimensions = new System.Drawing.SizeF( 6F, 14F );
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "AlertThresholdsFarmLevel";
            
            ((System.ComponentModel.ISupportInitialize)(this.treeMetrics)).EndInit();
            this.ResumeLayout( false );
        }

        #endregion
    }
}
