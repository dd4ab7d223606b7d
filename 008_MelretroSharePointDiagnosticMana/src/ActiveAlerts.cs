/*
 * Shows a report of the alerts that are currently open, filtered by farm and server, in the report
 * viewer inherited from ReportControl. SetReportParameters turns the two combo box choices into
 * IDs and display names and stores them in fields. bgWorker_DoWork reads those fields on a worker
 * thread to fetch a DataSet, so they need to be set before the work starts.
 * bgWorker_RunWorkerCompleted then binds the DataSet to an embedded RDL definition and renders it.
 * When the view is opened by drillthrough, InitReport can preselect the farm and server and run
 * the report at once.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;
using System.IO;
using Microsoft.Reporting.WinForms;
using BBS.TracerX;

using Melretro.SharePoint.DiagnosticManager.ManagementConsole.ServerAPI;

namespace Melretro.SharePoint.DiagnosticManager.ManagementConsole
{
    public class ActiveAlerts : ReportControl {
        static readonly Logger Log = Logger.GetLogger("Active Alerts");

        /// <summary>
        /// Holds the last fetch result. It is written on the worker thread and read on completion,
        /// and its first table's view is sorted newest occurrence first.
        /// </summary>
        DataSet _alertsDataSet;

        System.ComponentModel.IContainer components;

        /// <summary>
        /// Sets the base class's show flags for farm, server, page and URL-server choices before
        /// the designer layout is applied.
        /// </summary>
        public ActiveAlerts() {
            this.showAllFarms = true;
            this.showAllServers = true;
            this.showAllPages = false;
            this.showUrlServers = true;

            InitializeComponent();
        }

        /// <summary>
        /// Rebuilt on every render: cleared, refilled with the values the RDL expects, then handed
        /// to SetParameters.
        /// </summary>
        List<ReportParameter> passthroughParameters = new List<ReportParameter>(1);
        
        /// <summary>
        /// Farm and server as captured by SetReportParameters. They are -1 and empty until the
        /// first call, then 0 with an "&lt;All ...&gt;" name when no specific entry is chosen.
        /// </summary>
        int _farmID = -1;
        string _farmName = "";
        int _serverID = -1;
        string _serverName = "";

        #region ReportControl Overrides

		public override void InitReport() {
			base.InitReport();
			this.InitializeReportViewer();

            this.ReportType = ReportTypes.ActiveAlerts;

            // Drillthrough operation sets up drillThroughArguments
            if (drillThroughArguments == null)
                return;

            // Stays -1 when ServerID is absent or is not a valid integer, because conversion
            // errors are swallowed.
            int setServerId = -1;


            if (drillthroughParams.ContainsKey("ServerID")) {
                try {
                    string svrIdStr = Convert.ToString(drillthroughParams["ServerID"][0]);
                    setServerId = Convert.ToInt32(svrIdStr);
                }
                catch { }
            }

            // The farm is applied before the server search below. A missing or non-numeric FarmID
            // means SelectFarm is not called.
            if (drillthroughParams.ContainsKey("FarmID")) {
                try {
                    string farmIdStr = Convert.ToString(drillthroughParams["FarmID"][0]);
                    SelectFarm(Convert.ToInt32(farmIdStr));
                }
                catch { }
            }

            bool drillDown = false;
            // Skips the serverSelectOne placeholder and selects the first item whose Value equals
            // setServerId; only a match sets drillDown.
            foreach (ValueListItem<int> vli in this.serverCombo.Items) {
                if (vli == serverSelectOne)
                    continue; // "select none"
                if (vli.Value == setServerId) {
                    this.serverCombo.SelectedItem = vli;
                    drillDown = true;
                    break;
                }
            }

            if (setServerId == -1) {
                // must be from all servers URL 
                this.serverCombo.SelectedItem = (Int32)0;

            }

            // The report runs by itself only when a matching server was found; otherwise the user
            // starts it.
            if (drillDown)
                this.RunReport(true);
		}

        /// <summary>
        /// Clears before rebuilding because Dictionary.Add throws on a key that already exists, so
        /// a second call would fail without the Clear.
        /// </summary>
        public override Dictionary<string, object> GetReportParmeters()
        {
            this.reportParameters.Clear();
            SetReportParameters();
            

            return this.reportParameters;
         }

        /// <summary>
        /// Index 0 in each combo is treated as the "All" entry and maps to ID 0. For example,
        /// picking a farm item with Value 7 gives FarmID 7 and that item's DisplayString as
        /// FarmName.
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
                _farmID = (int)0;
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
                _serverID = (int)0; // All Servers
                _serverName = "<All Servers>";
            }
            else
            {
                _serverID = (int)tserver.Value;
                _serverName = tserver.DisplayString;
            }

            this.reportParameters.Add("ServerID", _serverID);
            this.reportParameters.Add("ServerName", _serverName);
        }

        /// <summary>
        /// Runs on the BackgroundWorker thread and touches no controls. Any exception thrown here
        /// reaches bgWorker_RunWorkerCompleted as e.Error.
        /// </summary>
        protected override void bgWorker_DoWork(object sender, DoWorkEventArgs e) {
            if (Thread.CurrentThread.Name == null)
                Thread.CurrentThread.Name = "ReportControlWorker";

            using (Log.DebugCall()) {
                _alertsDataSet = API.RemoteControl.Report_ActiveAlerts(_farmID, _serverID, 0);
                // The DefaultView, not the table, is what gets bound to the report later, so this
                // sort decides row order there.
                _alertsDataSet.Tables[0].DefaultView.Sort = "UTCOccurrenceDateTime desc";
            }
        }

        /// <summary>
        /// Ignores completions from any worker other than the current reportData.bgWorker, and from
        /// cancelled runs, so a stale run cannot overwrite newer results.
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
						// A SqlException whose message mentions msxmlsql.dll gets a longer message
						// with a support reference, and every other error gets a generic one.
						// Either way, State becomes NoDataAcquired.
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
                            // Reset discards the previous definition and settings, so hyperlinks
                            // are enabled again before the embedded RDL is loaded.
                            reportViewer.LocalReport.EnableHyperlinks = true;
                            Stream reportStream = this.GetType().Assembly.GetManifestResourceStream(
                                "Melretro.SharePoint.DiagnosticManager.ManagementConsole.Reports.ReportDefinitions.ActiveAlerts.rdl");
                            using (reportStream) {
                                reportViewer.LocalReport.LoadReportDefinition( reportStream);
                            }

                            ReportDataSource reportDataSource = new ReportDataSource();
                            // This name has to match the data set name declared in the RDL, or the
                            // viewer finds no data for it.
                            reportDataSource.Name = "SPActiveAlerts";
                            reportDataSource.Value = _alertsDataSet.Tables[0].DefaultView;

                            reportViewer.LocalReport.DataSources.Clear();
                            reportViewer.LocalReport.DataSources.Add(reportDataSource);

                            // Parameter names must match those declared in ActiveAlerts.rdl.
                            // executionStart is the local time at which rendering starts.
                            passthroughParameters.Clear();

                            passthroughParameters.Add(new ReportParameter("executionStart",
                                System.DateTime.Now.ToString()));
                            passthroughParameters.Add(new ReportParameter("FarmID",
                                _farmID.ToString()));
                            passthroughParameters.Add(new ReportParameter("FarmName",
                                _farmName));
                            passthroughParameters.Add(new ReportParameter("ServerID",
                                _serverID.ToString()));
                            passthroughParameters.Add(new ReportParameter("ServerName",
                                _serverName));

                            Int32 count = 0;
                            if (_alertsDataSet != null) count = _alertsDataSet.Tables[0].Rows.Count;
                            
                            passthroughParameters.Add(new ReportParameter("AlertCount", count.ToString()));


                            reportViewer.LocalReport.SetParameters(passthroughParameters);

                            // Makes sure the viewer has been created before RefreshReport is
                            // called.
                            if (!reportViewer.IsHandleCreated && !reportViewer.Created)
                                reportViewer.CreateControl();
                            reportViewer.RefreshReport();
                            reportViewer.LocalReport.DisplayName = "Active Alerts";
                           
                            State = UIState.Rendered;
                        }
                        catch (Exception ex) {
                            // A failure while loading or binding sets State to ParmsNeeded so the
                            // user can run the report again.
                            Messaging.ShowError(this.ParentForm, "An error occurred while refreshing the report.\r\nError: " + ex.Message);
                            State = UIState.ParmsNeeded;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Cancels every drillthrough so the viewer does not navigate by itself. It only raises
        /// console tracing to Verbose and logs the target path.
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
            this.panel1.SuspendLayout();
            this.filterPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Size = new System.Drawing.Size(752, 73);
            // 
            // reportViewer
            // 
            this.reportViewer.LocalReport.EnableExternalImages = true;
            this.reportViewer.LocalReport.EnableHyperlinks = true;
            this.reportViewer.Size = new System.Drawing.Size(752, 531);
            // 
            // filterPanel
            // 
            this.filterPanel.Size = new System.Drawing.Size(752, 73);
            // 
            // farmsLabel
            // 
            this.farmsLabel.Location = new System.Drawing.Point(10, 10);
            // 
            // periodLabel
            // 
            this.periodLabel.Location = new System.Drawing.Point(405, 13);
            this.periodLabel.Visible = false;
            // 
            // sampleLabel
            // 
            this.sampleLabel.Location = new System.Drawing.Point(401, 37);
            this.sampleLabel.Visible = false;
            // 
            // instanceLabel
            // 
            this.instanceLabel.Location = new System.Drawing.Point(10, 37);
            this.instanceLabel.Visible = false;
            // 
            // periodCombo
            // 
            this.periodCombo.Location = new System.Drawing.Point(452, 10);
            this.periodCombo.Visible = false;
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
            this.serverCombo.Visible = false;
            // 
            // farmsComboBox
            // 
            this.farmsComboBox.Location = new System.Drawing.Point(57, 7);
            this.farmsComboBox.Size = new System.Drawing.Size(300, 21);
            this.farmsComboBox.TabIndex = 0;
            // 
            // reportInstructionsControl
            // 
            this.reportInstructionsControl.ReportDescription = "The Active Alerts report lists all outstanding, active alerts that SharePoint di"+
                "agnostic manager has raised against your SharePoint farm servers, monitored page"+
                "s and content.";
            this.reportInstructionsControl.ReportInstructions = "1. Select a SharePoint Farm to filter the alerts returned in the report.\r\n2. Click"+
                " Run Report.\r\n";
            this.reportInstructionsControl.ReportTitle = "Active Alerts (Farms)";
            this.reportInstructionsControl.Size = new System.Drawing.Size(752, 531);
            // 
            // rangeLabel
            // 
            this.rangeLabel.Visible = false;
            // 
            // rangeInfoLabel
            // 
            this.rangeInfoLabel.Visible = false;
            // 
            // pageCombo
            // 
            this.pageCombo.Visible = false;
            // 
            // pageLabel
            // 
            this.pageLabel.Visible = false;
            // 
            // ActiveAlerts
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.Name = "ActiveAlerts";
            this.ReportType = ReportTypes.ActiveAlerts;
            this.panel1.ResumeLayout(false);
            this.filterPanel.ResumeLayout(false);
            this.filterPanel.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion
    }
}
