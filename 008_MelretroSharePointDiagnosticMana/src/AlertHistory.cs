/*
 * Shows a report of past alerts for a farm, a server and a date period, following the same
 * ReportControl flow as the active alerts view with a date range added. SetReportParameters stores
 * the farm and server in fields and adds the period, the UTC offset and local start and end
 * strings taken from reportData.dateRanges[0]. bgWorker_DoWork fetches alerts for that UTC range
 * on a worker thread. bgWorker_RunWorkerCompleted binds the result to the embedded
 * AlertHistory.rdl and renders it. InitReport can preselect the farm and server from drillthrough
 * parameters and run the report at once.
 */
using BBS.TracerX;
using Melretro.SharePoint.DiagnosticManager.ManagementConsole.ServerAPI;
using Microsoft.Reporting.WinForms;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;

namespace Melretro.SharePoint.DiagnosticManager.ManagementConsole
{
    public class AlertHistory : ReportControl 
    {
        static readonly Logger Log = Logger.GetLogger("Alert History");

        /// <summary>
        /// Result of the last fetch. It is written in bgWorker_DoWork on the worker thread and
        /// bound to the viewer in bgWorker_RunWorkerCompleted.
        /// </summary>
        DataSet _alertsDataSet;

        IContainer components;
        
        /// <summary>
        /// Cleared and refilled on each render with the values AlertHistory.rdl expects.
        /// </summary>
        List<ReportParameter> passthroughParameters = new List<ReportParameter>(1);
        /// <summary>
        /// Set by SetReportParameters and read by both worker handlers. A value of 0 with an
        /// "&lt;All ...&gt;" name means no specific farm or server was chosen.
        /// </summary>
        int _farmID = -1;
        string _farmName = "";
        int _serverID = -1;
        string _serverName = "";
        DateTime _startDate = DateTime.Now;
        DateTime _endDate = DateTime.Now;

        #region Constructors

        public AlertHistory() 
        {
            this.showAllFarms = true;
            this.showAllServers = true;
            this.showAllPages = false;
            this.showUrlServers = true;

            InitializeComponent();
        }

        #endregion

        #region ReportControl Overrides

        /// <summary>
        /// Prepares the viewer and, when opened through drillthrough, applies the incoming FarmID
        /// and ServerID.
        /// </summary>
        public override void InitReport()
        {
            base.InitReport();
            this.InitializeReportViewer();
            this.ReportType = ReportTypes.AlertHistory;

            // Drillthrough operation sets up drillThroughArguments
            if (drillThroughArguments == null)
                return;

            // Stays -1 if ServerID is missing or not an integer, since conversion errors are
            // swallowed.
            int setServerId = -1;


            if (drillthroughParams.ContainsKey("ServerID")) {
                try {
                    string svrIdStr = Convert.ToString(drillthroughParams["ServerID"][0]);
                    setServerId = Convert.ToInt32(svrIdStr);
                }
                catch { }
            }

            // Applies the farm before the server search; a bad or absent FarmID means SelectFarm
            // is not called.
            if (drillthroughParams.ContainsKey("FarmID")) {
                try {
                    string farmIdStr = Convert.ToString(drillthroughParams["FarmID"][0]);
                    SelectFarm(Convert.ToInt32(farmIdStr));
                }
                catch { }
            }

            bool drillDown = false;
            // Selects the first non-placeholder server whose Value equals setServerId, and only
            // such a match triggers an automatic run.
            foreach (ValueListItem<int> vli in this.serverCombo.Items) {
                if (vli == serverSelectOne)
                    continue; // "select none"
                if (vli.Value == setServerId) {
                    this.serverCombo.SelectedItem = vli;
                    drillDown = true;
                    break;
                }
            }

            if ( setServerId == -1 )
            {
                // must be from all servers URL 
                this.serverCombo.SelectedItem = (Int32)0;
            }

            // Without a server match, the filters stay set and the user starts the report.
            if (drillDown)
                this.RunReport(true);
        }
        /// <summary>
        /// Rebuilds the parameters, then removes UTCOffset. Callers of this method get farm,
        /// server, period and range, while SetReportParameters itself still adds the offset.
        /// </summary>
        public override Dictionary<string, object> GetReportParmeters()
        {
            this.reportParameters.Clear();
            SetReportParameters();
            if (this.reportParameters.ContainsKey("UTCOffset"))
                this.reportParameters.Remove("UTCOffset");
            
            return this.reportParameters;
         }

        /// <summary>
        /// Uses index 0 of each combo as the "All" entry, mapped to ID 0. Then it adds the period
        /// and date range from the first entry of reportData.dateRanges.
        /// </summary>
        protected override void SetReportParameters()
        {
            base.SetReportParameters();

            ValueListItem<int> tfarm = (ValueListItem<int>)this.farmsComboBox.SelectedItem;
            ValueListItem<int> tserver = (ValueListItem<int>)this.serverCombo.SelectedItem;

  
            // SOME Farms selected

            if (tfarm == null || this.farmsComboBox.SelectedIndex == 0)
            {
                // user either did not select or selected the "All Farms" option
                // all farms are always tracked so set farm value to zero
                _farmID = 0;
                _farmName = "<All Farms>";
            }
            else
            {
                _farmID = tfarm.Value;
                _farmName = tfarm.DisplayString;
            }

            this.reportParameters.Add("FarmID", _farmID);
            this.reportParameters.Add("FarmName", _farmName);

            if (tserver == null || this.serverCombo.SelectedIndex == 0)
            {
                _serverID = 0; // All Servers
                _serverName = "<All Servers>";
            }
            else
            {
                _serverID = (int)tserver.Value;
                _serverName = tserver.DisplayString;
            }

            this.reportParameters.Add("ServerID", _serverID);
            this.reportParameters.Add("ServerName", _serverName);

            // Period is passed as the numeric value of reportData.periodType, converted to a
            // string.
            this.reportParameters.Add("Period", ((int)this.reportData.periodType).ToString());
            // Only dateRanges[0] is read here and later, so at least one range must exist or the
            // indexing throws.
            this.reportParameters.Add("UTCOffset", this.reportData.dateRanges[0].UtcOffset.ToString());
            // The UTC bounds are converted to local time and formatted with quoted separators, so
            // the dashes and colons do not depend on culture. For example, a UTC start at 00:00:00
            // on a machine two hours ahead of UTC is written as 02:00:00.
            this.reportParameters.Add("rsStart", reportData.dateRanges[0].UtcStart.ToLocalTime().ToString("yyyy'-'MM'-'dd HH':'mm':'ss"));
            this.reportParameters.Add("rsEnd", reportData.dateRanges[0].UtcEnd.ToLocalTime().ToString("yyyy'-'MM'-'dd HH':'mm':'ss"));
            
        }

        /// <summary>
        /// Runs on the worker thread. It passes the UTC bounds directly rather than the local
        /// strings, and sorts the view newest first.
        /// </summary>
        protected override void bgWorker_DoWork(object sender, DoWorkEventArgs e) {
            if (Thread.CurrentThread.Name == null)
                Thread.CurrentThread.Name = "ReportControlWorker";
        
            using (Log.DebugCall())
            {
                _alertsDataSet = API.RemoteControl.Report_AlertHistory(_farmID, _serverID, 0, 
                    false, reportData.dateRanges[0].UtcStart, reportData.dateRanges[0].UtcEnd);
                _alertsDataSet.Tables[0].DefaultView.Sort = "UTCOccurrenceDateTime desc";
            }
        }

        /// <summary>
        /// Completions from an older worker, or from a cancelled run, are dropped so they cannot
        /// replace newer results.
        /// </summary>
        protected override void bgWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e) {
            using (Log.DebugCall()) {
                Log.Debug("(reportData.bgWorker == sender) = ", (object)(reportData.bgWorker == sender));
                if (reportData.bgWorker == sender) {
                    if (reportData.cancelled) {
                        Log.Debug("reportData.cancelled = true.");
                        return;
                    }
                    if (e.Error != null) {
						// A SqlException mentioning msxmlsql.dll gets a longer message with a
						// support reference, and any other error gets a generic one. Both paths
						// leave State at NoDataAcquired.
						if ((e.Error.GetType() == typeof(System.Data.SqlClient.SqlException)) && e.Error.Message.ToLower().Contains("msxmlsql.dll")) {
							string msSqlError = "An error occurred while retrieving data for the report.  It may be due to the problem described by the article available at http://support.microsoft.com/Default.aspx?kbid=918767" +
								"\r\n\r\n" + "Error: " + e.Error.Message;
							Log.Error("Showing message box: ", msSqlError);
							Messaging.ShowError(msSqlError);
                    }
                    else {
							Messaging.ShowError(this, "An error occurred while retrieving data for the report.  ");
					}
						State = UIState.NoDataAcquired;  
                    }
                    else {
                        try {
                            //fill the report
                            reportViewer.Reset();
                            // Reset clears prior settings, so hyperlinks are enabled again before
                            // the embedded definition loads.
                            reportViewer.LocalReport.EnableHyperlinks = true;
                            Stream reportStream = this.GetType().Assembly.GetManifestResourceStream(
                                "Melretro.SharePoint.DiagnosticManager.ManagementConsole.Reports.ReportDefinitions.AlertHistory.rdl");
                            using (reportStream) {
                                reportViewer.LocalReport.LoadReportDefinition( reportStream);
                            }

                            ReportDataSource reportDataSource = new ReportDataSource();
                            // This data source name has to match the one declared in
                            // AlertHistory.rdl.
                            reportDataSource.Name = "SPActiveAlerts";
                            reportDataSource.Value = _alertsDataSet.Tables[0].DefaultView;

                            reportViewer.LocalReport.DataSources.Clear();
                            reportViewer.LocalReport.DataSources.Add(reportDataSource);

                            passthroughParameters.Clear();

                            passthroughParameters.Add(new ReportParameter("executionStart",
                                System.DateTime.Now.ToString()));
                            passthroughParameters.Add(new ReportParameter("ServerName",
                                _serverName));
                            passthroughParameters.Add(new ReportParameter("FarmID",
                                _farmID.ToString()));
                            passthroughParameters.Add(new ReportParameter("FarmName",
                                _farmName));
                            passthroughParameters.Add(new ReportParameter("ServerID",
                                _serverID.ToString()));

                            // DateRange is built as "start - end" in local short-date form. The
                            // first placeholder gets the range's UtcStart, held in localEndDate,
                            // and the second gets UtcEnd.
                            DateTime localEndDate = reportData.dateRanges[0].UtcStart.ToLocalTime();
                            DateTime localStartDate = reportData.dateRanges[0].UtcEnd.ToLocalTime();
                            passthroughParameters.Add(new ReportParameter("DateRange", String.Format("{0} - {1}", localEndDate.ToShortDateString(), localStartDate.ToShortDateString())));

                            Int32 count = 0;
                            // Counts rows in the first table for the AlertCount parameter.
                            if (_alertsDataSet != null) count = _alertsDataSet.Tables[0].Rows.Count;
                            
                            passthroughParameters.Add(new ReportParameter("AlertCount", count.ToString()));
    

                            // Parameter names must match those declared in the report definition.
                            reportViewer.LocalReport.SetParameters(passthroughParameters);

                            // Creates the viewer control first if it exists neither as a handle
                            // nor as a created control.
                            if (!reportViewer.IsHandleCreated && !reportViewer.Created)
                                reportViewer.CreateControl();
                            reportViewer.RefreshReport();
                            // DisplayName is the default name the viewer uses when the report is
                            // exported.
                            reportViewer.LocalReport.DisplayName = "AlertHistory";
                            
                            State = UIState.Rendered;
                        }
                        catch (Exception ex) {
                            // Loading or binding failures return State to ParmsNeeded so the
                            // report can be run again.
                            Messaging.ShowError(this.ParentForm, "An error occurred while refreshing the report.\r\nError: " + ex.Message);
                            State = UIState.ParmsNeeded;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Cancels every drillthrough so the viewer does not navigate on its own. It raises console
        /// tracing to Verbose and logs the requested path.
        /// </summary>
        protected override void reportViewer_Drillthrough(object sender, DrillthroughEventArgs e) {
            using (Log.DebugCall()) {
                e.Cancel = true;            // we do not want SQLServer Report Host
                Logger.Root.ConsoleTraceLevel = TraceLevel.Verbose;
                Log.Debug("e.ReportPath = ", e.ReportPath);
            }
        }
        #endregion

        #region Component Designer generated code
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing ) {
            if( disposing && ( components != null ) )
                components.Dispose();
            base.Dispose( disposing );
        }

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AlertHistory));
            this.panel1.SuspendLayout();
            this.filterPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Size = new System.Drawing.Size(752, 148);
            // 
            // reportViewer
            // 
            this.reportViewer.Size = new System.Drawing.Size(752, 456);
            // 
            // filterPanel
            // 
            this.filterPanel.Size = new System.Drawing.Size(752, 148);
            // 
            // farmsLabel
            // 
            this.farmsLabel.Location = new System.Drawing.Point(10, 10);
            // 
            // periodLabel
            // 
            this.periodLabel.Location = new System.Drawing.Point(10, 64);
            // 
            // sampleLabel
            // 
            this.sampleLabel.Location = new System.Drawing.Point(401, 37);
            this.sampleLabel.Visible = false;
            // 
            // instanceLabel
            // 
            this.instanceLabel.Location = new System.Drawing.Point(10, 37);
            // 
            // periodCombo
            // 
            this.periodCombo.Location = new System.Drawing.Point(58, 61);
            this.periodCombo.Size = new System.Drawing.Size(300, 21);
            // 
            // sampleSizeCombo
            // 
            this.sampleSizeCombo.Location = new System.Drawing.Point(452, 34);
            this.sampleSizeCombo.Visible = false;
            // 
            // serverCombo
            // 
            this.serverCombo.Location = new System.Drawing.Point(57, 34);
            this.serverCombo.Size = new System.Drawing.Size(300, 21);
            this.serverCombo.TabIndex = 1;
            // 
            // farmsComboBox
            // 
            this.farmsComboBox.Location = new System.Drawing.Point(57, 7);
            this.farmsComboBox.Size = new System.Drawing.Size(300, 21);
            this.farmsComboBox.TabIndex = 0;
            // 
            // reportInstructionsControl
            // 
            this.reportInstructionsControl.ReportDescription = resources.GetString("reportInstructionsControl.ReportDescription");
            this.reportInstructionsControl.ReportInstructions = resources.GetString("reportInstructionsControl.ReportInstructions");
            this.reportInstructionsControl.ReportTitle = "Alert History (Servers)";
            this.reportInstructionsControl.Size = new System.Drawing.Size(752, 456);
            // 
            // rangeLabel
            // 
            this.rangeLabel.Location = new System.Drawing.Point(58, 87);
            this.rangeLabel.Size = new System.Drawing.Size(300, 21);
            // 
            // rangeInfoLabel
            // 
            this.rangeInfoLabel.Location = new System.Drawing.Point(10, 91);
            // 
            // pageCombo
            // 
            this.pageCombo.Visible = false;
            // 
            // pageLabel
            // 
            this.pageLabel.Visible = false;
            // 
            // AlertHistory
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.Name = "AlertHistory";
            this.ReportType = ReportTypes.AlertHistory;
            this.panel1.ResumeLayout(false);
            this.filterPanel.ResumeLayout(false);
            this.filterPanel.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion
    }
}
