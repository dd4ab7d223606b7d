/*
 * Builds a custom metric report for one chosen server and shows it in the embedded report viewer.
 * SetReportParameters reads the farm combo, the server combo and the date range into fields and
 * into the parameter dictionary. The background worker then uses the stored server ID, interval
 * and report ID to fetch one DataSet per metric, plus a summary DataSet. The completion handler
 * loads the report definition, binds those sets as data sources and sets the passthrough
 * parameters before it refreshes the viewer. DoWork reads _serverID and _interval, so
 * SetReportParameters has to run before the worker starts.
 */
using System;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Objects;
using static Melretro.SharePoint.DiagnosticManager.ManagementConsole.ServerAPI.API;
using Melretro.SharePoint.DiagnosticManager.ManagementConsole.Views.Graphs;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Microsoft.Reporting.WinForms;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using BBS.TracerX;
using Melretro.SharePoint.DiagnosticManager.CoreServices;

namespace Melretro.SharePoint.DiagnosticManager.ManagementConsole
{
    public class MetricSummaryCustomReport : ReportControl
    {
        /// <summary>
        /// Holds the sets returned by the background fetch. Entries 0 to metrics.Count-1 hold the
        /// per-metric data, and the entry at index metrics.Count holds the summary.
        /// </summary>
        private List<DataSet> _reportDataSets;
        /// <summary>
        /// Passed as the first argument to Report_CustomStats on every fetch.
        /// </summary>
        public bool _builtinReport = false;
        #region Static fields and methods

        static readonly Logger Log = Logger.GetLogger("MetricSummaryCustomReport");

        #endregion

        #region Private fields 
        /// <summary>
        /// Cleared and refilled on each successful render, so repeated runs do not stack duplicate
        /// parameters.
        /// </summary>
        private List<ReportParameter> passthroughParameters = new List<ReportParameter>(1);

        /// <summary>
        /// Starts at -1 but is set to 0 or to the selected item's value whenever
        /// SetReportParameters runs.
        /// </summary>
        private int _farmID = -1;
        private string _farmName = "";
        private int _serverID = -1;
        private string _serverName = "";
        private int _interval = 1;
        private DateTime _startDate = DateTime.Now;
        private DateTime _endDate = DateTime.Now;
        #endregion

        #region Public fields

        public string _builtinReportName = "";
        /// <summary>
        /// Selects both the data query in DoWork and the report definition and metric list loaded
        /// when the fetch completes.
        /// </summary>
        public int CustomReportID = 7;

        #endregion

        public MetricSummaryCustomReport()
            : base()
        {
            InitializeComponent();
            showAllServers = false;
        }

        /// <summary>
        /// Runs the base setup first and then sets the report type to Custom, which replaces the
        /// CPUSummary type set by InitializeComponent in the constructor.
        /// </summary>
        public override void InitReport()
        {
            int serverID = -1;
            bool fireRunReport = false;

            base.InitReport();
            InitializeReportViewer();
            ReportType = ReportTypes.Custom;

            // Without drill-through arguments the report just waits for the user to pick filters.
            if (drillThroughArguments == null) return;
            //get the arguments from the arguments dictionaries...
            if (drillthroughParams.ContainsKey("ServerID"))
            {
                // If the value cannot be parsed, the empty catch leaves serverID at -1, so no
                // server is matched and no report runs.
                try
                {
                    var serverIDInString = Convert.ToString(drillthroughParams["ServerID"][0]);
                    serverID = Convert.ToInt32(serverIDInString);
                }
                catch { }
            }

            if (drillthroughParams.ContainsKey("FarmID"))
            {
                // A farm ID that cannot be parsed leaves the current farm selection unchanged.
                try
                {
                    var farmIDInString = Convert.ToString(drillthroughParams["FarmID"][0]);
                    SelectFarm(Convert.ToInt32(farmIDInString));
                }
                catch { }
            }

            // Runs after SelectFarm so the match is made against the server list for the chosen
            // farm. The serverSelectOne placeholder is skipped even if its value happens to equal
            // serverID.
            foreach (ValueListItem<int> item in serverCombo.Items)
            {
                if ((item != serverSelectOne) && (item.Value == serverID))
                {
                    serverCombo.SelectedItem = item;
                    fireRunReport = true;
                    break;
                }
            }

            if (serverID == -1)
            {
                serverCombo.SelectedItem = 0;
            }

            // The report starts only when a real server item matched. A FarmID alone never starts
            // it.
            if (fireRunReport)
            {
                RunReport(true);
            }
        }

        #region Public methods

        public override void ResetFilterCriteria()
        {
            base.ResetFilterCriteria();

            showTablesCheckbox.Checked = false;
        }

        /// <summary>
        /// Index 0 of serverCombo is the placeholder entry, so leaving it selected blocks the run
        /// and returns the message for display.
        /// </summary>
        public override bool CanRunReport(out string message)
        {
            bool results = true;

            message = string.Empty;

            if (serverCombo.SelectedIndex == 0) //Select One
            {
                message = "A server must be selected to generate this report.";
                results = false;
            }

            return results;
        }

        /// <summary>
        /// Rebuilds the dictionary from the current controls. The Clear is needed because
        /// SetReportParameters uses Add, which throws on a key that already exists. UTCOffset is
        /// then taken out, so callers get every parameter except the offset.
        /// </summary>
        public override Dictionary<string, object> GetReportParmeters()
        {
            reportParameters.Clear();
            SetReportParameters();

            if (reportParameters.ContainsKey("UTCOffset"))
            {
                reportParameters.Remove("UTCOffset");
            }
            return reportParameters;

        }
        #endregion

        #region Overrides

        /// <summary>
        /// Stores the IDs and names in fields as well as in the dictionary, because the worker and
        /// the render step read the fields later. A null selection or index 0 maps to ID 0 with an
        /// "&lt;All ...&gt;" name.
        /// </summary>
        protected override void SetReportParameters()
        {
            base.SetReportParameters();
            ValueListItem<int> vItem = (ValueListItem<int>)farmsComboBox.SelectedItem;
            ValueListItem<int> sitem = (ValueListItem<int>)serverCombo.SelectedItem;

            if (vItem == null || farmsComboBox.SelectedIndex == 0)
            {
                _farmID = 0;
                _farmName = "<All Farms>";
            }
            else
            {
                _farmID = vItem.Value;
                _farmName = vItem.DisplayString;
            }

            reportParameters.Add("FarmID", _farmID);
            reportParameters.Add("FarmName", _farmName);

            if (sitem == null || serverCombo.SelectedIndex == 0)
            {
                _serverID = 0;
                _serverName = "<All Servers>";
            }
            else
            {
                _serverID = sitem.Value;
                _serverName = sitem.DisplayString;
            }

            reportParameters.Add("ServerID", _serverID);
            reportParameters.Add("ServerName", _serverName);

            // Stored here because DoWork passes _interval to the data query.
            _interval = (int)reportData.sampleSize;

            reportParameters.Add("Interval", _interval.ToString());
            reportParameters.Add("Period", (((int)(reportData.periodType)).ToString()));
            reportParameters.Add("UTCOffset", reportData.dateRanges[0].UtcOffset.ToString());
            // Only the first date range is used. Start and end are converted from UTC to local
            // time and written with zero-padded month, day and 24-hour time, for example
            // yyyy-MM-dd 09:05:00.
            reportParameters.Add("rsStart", reportData.dateRanges[0].UtcStart.ToLocalTime().ToString("yyyy'-'MM'-'dd HH':'mm':'ss"));
            reportParameters.Add("rsEnd", reportData.dateRanges[0].UtcEnd.ToLocalTime().ToString("yyyy'-'MM'-'dd HH':'mm':'ss"));

        }

        /// <summary>
        /// Runs on a worker thread, so it reads only the fields and reportData and touches no
        /// controls. The thread is named only once, because a thread's Name can be set just one
        /// time.
        /// </summary>
        protected override void bgWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            if (Thread.CurrentThread.Name == null)
            {
                Thread.CurrentThread.Name = "ReportControlWorker";
            }

            using (Log.DebugCall())
            {
                _reportDataSets = RemoteControl.Report_CustomStats
                    (_builtinReport, CustomReportID, _serverID, reportData.dateRanges[0].UtcStart, reportData.dateRanges[0].UtcEnd,
                     reportData.dateRanges[0].UtcOffset, _interval);
            }
        }

        protected override void bgWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            using (Log.DebugCall())
            {
                Log.Debug("(reportData.bgWorker == sender) = ", reportData.bgWorker == sender);

                // Completions from any worker other than the current reportData.bgWorker are
                // ignored, so a superseded run cannot overwrite the viewer.
                if (reportData.bgWorker == sender)
                {
                    if (reportData.cancelled)
                    {
                        Log.Debug("reportData.cancelled = true.");
                        return;
                    }
                    else if (e.Error != null)
                    {
                        // The type must match SqlException exactly, and the message test is
                        // case-insensitive. Only that case adds the article reference and the raw
                        // error text. Every other error gets a generic message.
                        if (e.Error.GetType() == typeof(System.Data.SqlClient.SqlException) && e.Error.Message.ToLower().Contains("msxmlsql.dll"))
                        {
                            string message =
                                "An error occurred while retrieving data for the report.  It may be due to the problem described by the article available at http://support.microsoft.com/Default.aspx?kbid=918767\r\n\r\nError: "
                                + e.Error.Message;

                            Log.Error("Showing message box: ", message);
                            Messaging.ShowError(message);
                        }
                        else
                        {
                            Messaging.ShowError(this, "An error occurred while retrieving data for the report.  ");
                        }
                        // only error we should get is sqlexception
                        State = UIState.NoDataAcquired;
                    }
                    else
                    {
                        try
                        {
                            // The viewer is reset before the definition is loaded, so nothing from
                            // an earlier definition or its data sources stays behind.
                            reportViewer.Reset();
                            reportViewer.LocalReport.EnableHyperlinks = true;

                            TextReader rReader = new StringReader(RemoteControl.GetCustomReportDocument(CustomReportID));
                            reportViewer.LocalReport.LoadReportDefinition(rReader);

                            List<SPCustomReportMetric> metrics = RemoteControl.GetCustomReportMetrics(CustomReportID);

                            ReportDataSource summaryDataSource = new ReportDataSource();
                            summaryDataSource.Name = "spCPUSummary";
                            // The summary sits after the per-metric sets. For example, with three
                            // metrics, indexes 0 to 2 feed the metric sources and index 3 feeds
                            // spCPUSummary.
                            summaryDataSource.Value = _reportDataSets[metrics.Count].Tables[0].DefaultView;
                            reportViewer.LocalReport.DataSources.Clear();
                            reportViewer.LocalReport.DataSources.Add(summaryDataSource);

                            for (int i = 0; i < metrics.Count; i++)
                            {
                                ReportDataSource metricSourceData = new ReportDataSource();
                                // Each name is built from the metric number, so metric 12 binds as
                                // "metric12DataSource". The report definition has to use the same
                                // names.
                                metricSourceData.Name = "metric" + metrics[i].Metric + "DataSource";
                                metricSourceData.Value = _reportDataSets[i].Tables[0].DefaultView;
                                reportViewer.LocalReport.DataSources.Add(metricSourceData);
                            }

                            passthroughParameters.Clear();
                            passthroughParameters.Add(new ReportParameter("ServerName", _serverName));
                            passthroughParameters.Add(new ReportParameter("ServerID", _serverID.ToString()));
                            // Passes the checkbox state as the text "True" or "False".
                            passthroughParameters.Add(new ReportParameter("DisplayTables", showTablesCheckbox.Checked.ToString()));
                            passthroughParameters.Add(new ReportParameter("executionStart", DateTime.Now.ToString()));
                            passthroughParameters.Add(new ReportParameter("maxTemplate", "200"));
                            passthroughParameters.Add(new ReportParameter("fmtTemplate", "N2"));

                            for (int i = 0; i < metrics.Count; i++)
                            {
                                // Adds the axis parameters max{metric} and fmt{metric} for each
                                // metric, worked out from that metric's own DataSet.
                                AddYAxisParamForCustomReport(passthroughParameters, _reportDataSets[i], metrics[i].Metric);
                            }

                            DateTime utcStart = reportData.dateRanges[0].UtcStart.ToLocalTime();
                            DateTime utcEnd = reportData.dateRanges[0].UtcEnd.ToLocalTime();
                            passthroughParameters.Add(new ReportParameter("DateRange", string.Format("{0} - {1}", utcStart.ToShortDateString(), utcEnd.ToShortDateString())));

                            // These fixed values are sent as they are and are not derived from the
                            // selected date range. Only DateRange above reflects the user's
                            // choice.
                            passthroughParameters.Add(new ReportParameter("UTCStart", "2010/01/01 09:00:00"));
                            passthroughParameters.Add(new ReportParameter("UTCEnd", "2011/01/01 09:00:00"));
                            passthroughParameters.Add(new ReportParameter("UTCOffset", "0"));
                            passthroughParameters.Add(new ReportParameter("Interval", "1"));
                            passthroughParameters.Add(new ReportParameter("MetricList", ""));

                            reportViewer.LocalReport.SetParameters(passthroughParameters);

                            // The control is created first when it has no handle yet, so
                            // RefreshReport has a window to render into.
                            if (!reportViewer.IsHandleCreated && !reportViewer.Created)
                            {
                                reportViewer.CreateControl();
                            }

                            reportViewer.RefreshReport();
                            reportViewer.LocalReport.DisplayName = _customReportName;


                            State = UIState.Rendered;
                        }
                        catch (Exception ex)
                        {
                            // Any failure while loading the definition, fetching metrics or
                            // binding sets is shown to the user, and the state goes back to
                            // ParmsNeeded so the report can be run again.
                            Messaging.ShowError(ParentForm,
                                "An error occurred while refreshing the report.\r\nError: " + Statics.GetCombinedExceptionText(ex));
                            State = UIState.ParmsNeeded;
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// When the metric has no registered graph type, 0 is passed as the maximum. Otherwise the
        /// graph type's ForcedMax is used. The values are read from the CookedValue column.
        /// </summary>
        protected void AddYAxisParamForCustomReport(List<ReportParameter> parameters, DataSet dataSet, int metric)
        {
            double maxSpanExclusive = 0;

            GraphType graphType = Globals.GraphTypeCollection.GetGraphType(metric);
            if (graphType != null)
            {
                maxSpanExclusive = graphType.ForcedMax;
                
            }
            AddYAxisParam(parameters, string.Format("max{0}", metric), string.Format("fmt{0}", metric), dataSet, maxSpanExclusive, "CookedValue");
        }

        protected override void reportViewer_Drillthrough(object sender, DrillthroughEventArgs e)
        {
            using (Log.DebugCall())
            {
                // Every drill-through click is cancelled, so the viewer never opens a linked
                // report. The root console trace level is raised to Verbose and the target path is
                // logged.
                e.Cancel = true;
                Logger.Root.ConsoleTraceLevel = BBS.TracerX.TraceLevel.Verbose;
                Log.Debug("e.ReportPath = ", e.ReportPath);
            }
        }

        #endregion  

        #region Component Designer generated code

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.CheckBox showTablesCheckbox;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Frees the designer container only on an explicit dispose. The base class always gets
            // the call.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MetricSummaryCustomReport));
            this.showTablesCheckbox = new System.Windows.Forms.CheckBox();
            this.panel1.SuspendLayout();
            this.filterPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Size = new System.Drawing.Size(752, 175);
            // 
            // reportViewer
            // 
            this.reportViewer.Size = new System.Drawing.Size(752, 456);
            // 
            // filterPanel
            // 
            this.filterPanel.Controls.Add(this.showTablesCheckbox);
            this.filterPanel.Size = new System.Drawing.Size(752, 148);
            this.filterPanel.Controls.SetChildIndex(this.showTablesCheckbox, 0);
            this.filterPanel.Controls.SetChildIndex(this.farmsLabel, 0);
            this.filterPanel.Controls.SetChildIndex(this.periodLabel, 0);
            this.filterPanel.Controls.SetChildIndex(this.sampleLabel, 0);
            this.filterPanel.Controls.SetChildIndex(this.instanceLabel, 0);
            this.filterPanel.Controls.SetChildIndex(this.periodCombo, 0);
            this.filterPanel.Controls.SetChildIndex(this.sampleSizeCombo, 0);
            this.filterPanel.Controls.SetChildIndex(this.serverCombo, 0);
            this.filterPanel.Controls.SetChildIndex(this.farmsComboBox, 0);
            this.filterPanel.Controls.SetChildIndex(this.rangeInfoLabel, 0);
            this.filterPanel.Controls.SetChildIndex(this.rangeLabel, 0);
            this.filterPanel.Controls.SetChildIndex(this.pageLabel, 0);
            this.filterPanel.Controls.SetChildIndex(this.pageCombo, 0);
            // 
            // farmsLabel
            // 
            this.farmsLabel.Visible = false;
            // 
            // instanceLabel
            // 
            this.instanceLabel.Location = new System.Drawing.Point(10, 10);
            // 
            // periodLabel
            // 
            this.periodLabel.Location = new System.Drawing.Point(10, 37);
            // 
            // sampleLabel
            // 
            this.sampleLabel.Location = new System.Drawing.Point(10, 91);
            // 
            // periodCombo
            // 
            this.periodCombo.Location = new System.Drawing.Point(58, 34);
            this.periodCombo.Size = new System.Drawing.Size(300, 21);
            // 
            // sampleSizeCombo
            // 
            this.sampleSizeCombo.Location = new System.Drawing.Point(58, 88);
            // 
            // serverCombo
            // 
            this.serverCombo.Location = new System.Drawing.Point(58, 7);
            this.serverCombo.Size = new System.Drawing.Size(300, 21);
            this.serverCombo.TabIndex = 1;
            // 
            // farmsComboBox
            // 
            this.farmsComboBox.Visible = false;
            // 
            // reportInstructionsControl
            // 
            this.reportInstructionsControl.ReportDescription = "The CPU Statistics report lets you view trends for CPU usage on a monitored Share" +
                "Point server over a specified period of time.";
            this.reportInstructionsControl.ReportInstructions = resources.GetString("reportInstructionsControl.ReportInstructions");
            this.reportInstructionsControl.ReportTitle = "CPU Statistics";
            this.reportInstructionsControl.Size = new System.Drawing.Size(752, 456);
            // 
            // rangeLabel
            // 
            this.rangeLabel.Location = new System.Drawing.Point(58, 61);
            this.rangeLabel.Size = new System.Drawing.Size(300, 21);
            // 
            // rangeInfoLabel
            // 
            this.rangeInfoLabel.Location = new System.Drawing.Point(10, 64);
            // 
            // pageCombo
            // 
            this.pageCombo.Visible = false;
            // 
            // pageLabel
            // 
            this.pageLabel.Visible = false;
            // 
            // showTablesCheckbox
            // 
            this.showTablesCheckbox.AutoSize = true;
            this.showTablesCheckbox.Location = new System.Drawing.Point(58, 118);
            this.showTablesCheckbox.Name = "showTablesCheckbox";
            this.showTablesCheckbox.Size = new System.Drawing.Size(118, 17);
            this.showTablesCheckbox.TabIndex = 3;
            this.showTablesCheckbox.Text = "Show Tabular Data";
            this.showTablesCheckbox.UseVisualStyleBackColor = true;
            // 
            // MetricSummaryCustomReport
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.Name = "CPUStatistics";
            ReportType = ReportTypes.CPUSummary;
            this.panel1.ResumeLayout(false);
            this.filterPanel.ResumeLayout(false);
            this.filterPanel.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
