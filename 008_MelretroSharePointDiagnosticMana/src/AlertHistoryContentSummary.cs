/*
 * Shows a report of content-summary alerts for one farm or for all farms over a chosen period.
 * InitReport prepares the viewer and, when the control is opened by drillthrough, reads FarmID
 * from the passed parameters and selects that farm. SetReportParameters copies the farm selection
 * into _farmID and _farmName, and bgWorker_DoWork reads _farmID on a worker thread, so the
 * parameters have to be set before the worker starts. bgWorker_RunWorkerCompleted then loads the
 * embedded report definition, binds the newest-first alert view and sets fixed and derived report
 * parameters before rendering.
 */
using Melretro.SharePoint.DiagnosticManager.ManagementConsole.ServerAPI;
using Microsoft.Reporting.WinForms;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Windows.Forms;

namespace Melretro.SharePoint.DiagnosticManager.ManagementConsole
{
    public class AlertHistoryContentSummary : ReportControl
    {
        /// <summary>
        /// Sets flags read by the base class: farms, servers and URL servers on, pages off.
        /// InitializeComponent then hides the server and page combos itself.
        /// </summary>
        public AlertHistoryContentSummary()
        {
            showAllFarms = true;
            showAllServers = true;
            showAllPages = false;
            showUrlServers = true;

            InitializeComponent();

         
        }

        /// <summary>
        /// Outside drillthrough, this only sets up the viewer and the report type. In drillthrough
        /// mode, each parameter is read from the first value of its entry. A value that is not
        /// numeric makes Convert.ToInt32 throw, and the empty catch leaves that parameter ignored.
        /// </summary>
        public override void InitReport()
        {
            string sParametersId;
            bool bRunOnLoad = false;
            
            base.InitReport();
            InitializeReportViewer();
            this.ReportType = ReportTypes.AlertHistoryContentSummary;

            // if we're not running in drillthrough mode, stop right here
            if (this.drillThroughArguments == null)
            {
                // continue as:  not drillthrough
                return;
                
            }

            if (this.drillthroughParams.ContainsKey("ServerID"))
            {
                try
                {
                    sParametersId = Convert.ToString(this.drillthroughParams["ServerID"][0]);
                    Convert.ToInt32(sParametersId);
                }
                catch { }
            }

            // For example, a FarmID of "7" becomes SelectFarm(7), while "abc" throws before
            // SelectFarm is reached and keeps the current farm selection.
            if (this.drillthroughParams.ContainsKey("FarmID"))
            {
                try
                {
                    sParametersId = Convert.ToString(this.drillthroughParams["FarmID"][0]);
                    SelectFarm(Convert.ToInt32(sParametersId));
                }
                catch { }
            }

        
            if (bRunOnLoad)
            {
                RunReport(true);
            }
        }

        /// <summary>
        /// Written by SetReportParameters and read later by the worker and the completion handler.
        /// The value -1 holds only until the first SetReportParameters call.
        /// </summary>
        private int _farmID = -1;
        private string _farmName = "";

          DateTime _startDate = DateTime.Now;
        DateTime _endDate = DateTime.Now;

        /// <summary>
        /// Clears the dictionary first because Add throws on a duplicate key, so a second call
        /// would fail otherwise. It then removes UTCOffset, so the returned set keeps rsStart and
        /// rsEnd but omits the offset.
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

        /// <summary>
        /// No selection, or index 0 of the farm combo, means all farms and maps to ID 0 with the
        /// name "&lt;All Farms&gt;". Any other entry supplies its Value and DisplayString. The
        /// start and end of the first date range are converted to local time and formatted with a
        /// 24-hour clock, so 9:05 PM becomes "21:05:00" after the date part.
        /// </summary>
        protected override void SetReportParameters()
        {
            base.SetReportParameters();

            ValueListItem<int> oFarmsItem = (ValueListItem<int>)farmsComboBox.SelectedItem;
            ValueListItem<int> oServersItem = (ValueListItem<int>)serverCombo.SelectedItem;

            if (oFarmsItem == null || farmsComboBox.SelectedIndex == 0)
            {
                _farmID = 0;
                
                _farmName = "<All Farms>";
            }
            else
            {
                this._farmID = oFarmsItem.Value;
               
                
                this._farmName = oFarmsItem.DisplayString;
            }
            
           reportParameters.Add("FarmID", _farmID);
            reportParameters.Add("FarmName", _farmName);
            
            // Period is passed as the numeric value of the period enum, converted to a string.
            reportParameters.Add("Period", ((int)this.reportData.periodType).ToString());

            this.reportParameters.Add("UTCOffset", this.reportData.dateRanges[0].UtcOffset.ToString());
            this.reportParameters.Add("rsStart", this.reportData.dateRanges[0].UtcStart.ToLocalTime().ToString("yyyy'-'MM'-'dd HH':'mm':'ss"));
            this.reportParameters.Add("rsEnd", this.reportData.dateRanges[0].UtcEnd.ToLocalTime().ToString("yyyy'-'MM'-'dd HH':'mm':'ss"));

        }

        /// <summary>
        /// Runs on the background worker's thread and only fetches data. The null check matters
        /// because a thread's name can be set only once, and a reused pool thread keeps the name it
        /// was given earlier. The remote call receives _farmID (0 for all farms), two zeros and the
        /// UTC bounds of the first date range. The first table's default view is then sorted newest
        /// first, and that view is what the completion handler binds.
        /// </summary>
        protected override void bgWorker_DoWork(Object sender, DoWorkEventArgs e)
        {
            
            if (System.Threading.Thread.CurrentThread.Name == null)
            {
                System.Threading.Thread.CurrentThread.Name = "ReportControlWorker";
            }
            using (Log.DebugCall())
            {
                
                 _alertsDataSet = API.RemoteControl.Report_AlertHistoryContentSummary(this._farmID, 0, 0,this.reportData.dateRanges[0].UtcStart, this.reportData.dateRanges[0].UtcEnd);
                  _alertsDataSet.Tables[0].DefaultView.Sort = "UTCOccurrenceDateTime desc";
            }
        }

        /// <summary>
        /// Carries the fetched data from the worker thread to the completion handler.
        /// </summary>
        DataSet _alertsDataSet;
        /// <summary>
        /// Reused for every render and cleared before each fill.
        /// </summary>
        List<ReportParameter> passthroughParameters = new List<ReportParameter>(1);


        /// <summary>
        /// Ignores results from any worker other than reportData.bgWorker, which is the most
        /// recently started one, and also ignores cancelled runs. A fetch error shows a message and
        /// sets State to NoDataAcquired. A SqlException whose text mentions msxmlsql.dll gets a
        /// longer message. A failure while building the report shows the exception text and sets
        /// State to ParmsNeeded.
        /// </summary>
        protected override void bgWorker_RunWorkerCompleted(Object sender, RunWorkerCompletedEventArgs e)
        {
            using (Log.DebugCall())
            {
                Log.Debug("(reportData.bgWorker == sender) = ", (reportData.bgWorker == sender));

                //if it's the same one that most recently ran, proceed

                if (reportData.bgWorker == sender)
                {
                    // if the report was cancelled out-of-band, proceed no further
                    if (reportData.cancelled)
                    {
                        Log.Debug("reportData.cancelled = true.");
                        return;
                    }

                    // did we raise any exceptions?
                    if (e.Error != null)
                    {
                        // special handling for missing drivers exception
                        if (e.Error.GetType() == typeof(System.Data.SqlClient.SqlException) && e.Error.Message.ToLower().Contains("msxmlsql.dll"))
                        {
                            string sMessage = "An error occurred while retrieving data for the report.  It may be due to the problem described by the article available at http://support.microsoft.com/Default.aspx?kbid=918767\r\n\r\nError: " + e.Error.Message;
                            Log.Error("Showing message box: ", sMessage);
                            Messaging.ShowError(sMessage);
                        }
                        else
                        {
                            Messaging.ShowError(this, @"An error occurred while retrieving data for the report.  ");
                        }

                        State = UIState.NoDataAcquired;
                    }
                    else
                    {
                        // proceed with the report...
                        try
            {
                // Reset replaces the LocalReport, so the hyperlink setting made in the designer
                // has to be applied again here.
                reportViewer.Reset();
                reportViewer.LocalReport.EnableHyperlinks = true;

                // The resource name must match the embedded definition exactly, because
                // GetManifestResourceStream returns null for an unknown name.
                using (Stream report = this.GetType().Assembly.GetManifestResourceStream("Melretro.SharePoint.DiagnosticManager.ManagementConsole.Reports.ReportDefinitions.AlertHistoryContentSummary.rdl"))
                {
                reportViewer.LocalReport.LoadReportDefinition(report);     
                 } 

                                ReportDataSource reportDataSource = new ReportDataSource();
                // The data source name must match the dataset the definition uses. Binding
                // DefaultView keeps the newest-first sort set by the worker.
                reportDataSource.Name = "SPActiveAlerts";
               
                reportDataSource.Value = this._alertsDataSet.Tables[0].DefaultView;

                reportViewer.LocalReport.DataSources.Clear();
                reportViewer.LocalReport.DataSources.Add(reportDataSource);

                // passthrough parameters
                this.passthroughParameters.Clear();

                // Every value is passed as a string. Server, page, metric, severity and date flags
                // are fixed here, so only the farm and the period come from the filter panel.
                this.passthroughParameters.Add(new ReportParameter("executionStart", DateTime.Now.ToString()));
                
                this.passthroughParameters.Add(new ReportParameter("ServerName", "<All Servers>"));
                this.passthroughParameters.Add(new ReportParameter("SPFarmID", this._farmID.ToString()));
                this.passthroughParameters.Add(new ReportParameter("FarmName", _farmName));
                this.passthroughParameters.Add(new ReportParameter("SPServerID", "0"));
                this.passthroughParameters.Add(new ReportParameter("SPMonitoredPageID", "0"));
                this.passthroughParameters.Add(new ReportParameter("Metric", "0"));
                this.passthroughParameters.Add(new ReportParameter("AllPageMetrics", "false"));
                this.passthroughParameters.Add(new ReportParameter("AllServerMetrics", "false"));
                this.passthroughParameters.Add(new ReportParameter("AllContentSummaryMetrics", "true"));
                this.passthroughParameters.Add(new ReportParameter("Severity", "255"));
                this.passthroughParameters.Add(new ReportParameter("ShowOnlyActive", "false"));
                this.passthroughParameters.Add(new ReportParameter("Last24Hours", "true"));
                this.passthroughParameters.Add(new ReportParameter("TwentyFourHoursAgo", DateTime.Now.AddDays(-1).ToString()));
                this.passthroughParameters.Add(new ReportParameter("UseCustomDateRange", "true"));
                     
                // The first date range in local time gives DateRange as two short dates joined by
                // " - ", and also gives CustomDateBegin and CustomDateEnd in the default local
                // format.
                DateTime startLocal = this.reportData.dateRanges[0].UtcStart.ToLocalTime();
                DateTime endLocal = this.reportData.dateRanges[0].UtcEnd.ToLocalTime();
                this.passthroughParameters.Add(new ReportParameter("DateRange", string.Format("{0} - {1}", startLocal.ToShortDateString(), endLocal.ToShortDateString())));
                     this.passthroughParameters.Add(new ReportParameter("CustomDateBegin", startLocal.ToString()));
                this.passthroughParameters.Add(new ReportParameter("CustomDateEnd", endLocal.ToString()));
               
                // Row count of the first table, which is 0 when no data set exists.
                int alertsCount = 0;
                if (_alertsDataSet != null)
                {
                    alertsCount = this._alertsDataSet.Tables[0].Rows.Count;
                }
               this.passthroughParameters.Add(new ReportParameter("AlertCount", alertsCount.ToString()));
               
                reportViewer.LocalReport.SetParameters(this.passthroughParameters);
               
                
                
                // Forces creation when the viewer has neither a handle nor a created state, before
                // RefreshReport is called.
                if (!reportViewer.IsHandleCreated && !reportViewer.Created)
                {
                  reportViewer.CreateControl();
                }

                reportViewer.RefreshReport();
                reportViewer.LocalReport.DisplayName = "Alert History (Content Summary)";
                State = UIState.Rendered;
            }
            catch (System.Exception ex) 
            {
                Messaging.ShowError(this.ParentForm, "An error occurred while refreshing the report.\r\nError: " + ex.Message);
                State = UIState.ParmsNeeded;
            }

                    }
                }
            }
        }

        /// <summary>
        /// Cancels the viewer's own drillthrough so the target report does not open inside this
        /// viewer. It also raises the root logger's console trace level to Verbose, which affects
        /// all later logging, and logs the target path.
        /// </summary>
        protected override void reportViewer_Drillthrough(object sender, DrillthroughEventArgs e)
        {
            using (Log.DebugCall())
            {
                e.Cancel = true;
                BBS.TracerX.Logger.Root.ConsoleTraceLevel = BBS.TracerX.TraceLevel.Verbose;
                Log.Debug("e.ReportPath = ", e.ReportPath);

                if (e.ReportPath == ReportsHelpers.GetReportTitle(ReportTypes.AlertHistoryContentSummary))
                {
                 
                }
            
            }
        }

        #region Component and Variable Declarations

        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Shared by all instances, and its name tags this report's log entries.
        /// </summary>
        static readonly BBS.TracerX.Logger Log = BBS.TracerX.Logger.GetLogger("Alert History Content Summary");

        #endregion

        #region Custom Methods

        /// <summary>
        /// Disposes designer components only on an explicit Dispose and not from a finalizer, then
        /// lets the base class release the rest.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null)) { components.Dispose(); }
            base.Dispose(disposing);
        }

        #endregion

        #region Component Designer generated code

        /// <summary>
        /// Positions the farm and period combos and the range labels inherited from the base class.
        /// It hides the server, sample, instance and page controls, which leaves farm and period as
        /// the only visible filters. Layout is suspended during these changes and resumed at the
        /// end.
        /// </summary>
        private void InitializeComponent()
        {
            this.panel1.SuspendLayout();
            this.filterPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Size = new System.Drawing.Size(752, 121);
            // 
            // reportViewer
            // 
            this.reportViewer.LocalReport.EnableExternalImages = true;
            this.reportViewer.LocalReport.EnableHyperlinks = true;
            this.reportViewer.Size = new System.Drawing.Size(752, 483);
            // 
            // filterPanel
            // 
            this.filterPanel.Size = new System.Drawing.Size(752, 121);
            // 
            // farmsLabel
            // 
            this.farmsLabel.Location = new System.Drawing.Point(10, 10);
            // 
            // periodLabel
            // 
            this.periodLabel.Location = new System.Drawing.Point(9, 37);
            // 
            // sampleLabel
            // 
            this.sampleLabel.Location = new System.Drawing.Point(425, 91);
            this.sampleLabel.Visible = false;
            // 
            // instanceLabel
            // 
            this.instanceLabel.Location = new System.Drawing.Point(399, 10);
            this.instanceLabel.Visible = false;
            // 
            // periodCombo
            // 
            this.periodCombo.Location = new System.Drawing.Point(57, 34);
            this.periodCombo.Size = new System.Drawing.Size(300, 21);
            // 
            // sampleSizeCombo
            // 
            this.sampleSizeCombo.Location = new System.Drawing.Point(476, 88);
            this.sampleSizeCombo.Visible = false;
            // 
            // serverCombo
            // 
            this.serverCombo.Location = new System.Drawing.Point(446, 7);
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
            this.reportInstructionsControl.ReportDescription = "The Alert History report lets you review the content summary alerts that Melretro SharePoint diagnostic manager has raised for the selected SharePoint farm over a specified period of time.";
            this.reportInstructionsControl.ReportInstructions = "1. Select a SharePoint Farm to filter the alerts returned in the report.\r\n2. Select a Period that represents the time range over which you would like to report.\r\n3. Click Run Report.";
            this.reportInstructionsControl.ReportTitle = "Alert History (Content Summary)";
            this.reportInstructionsControl.Size = new System.Drawing.Size(752, 483);
            // 
            // rangeLabel
            // 
            this.rangeLabel.Location = new System.Drawing.Point(57, 60);
            this.rangeLabel.Size = new System.Drawing.Size(300, 21);
            // 
            // rangeInfoLabel
            // 
            this.rangeInfoLabel.Location = new System.Drawing.Point(9, 64);
            // 
            // pageCombo
            // 
            this.pageCombo.Location = new System.Drawing.Point(418, 34);
            this.pageCombo.Size = new System.Drawing.Size(328, 21);
            this.pageCombo.Visible = false;
            // 
            // pageLabel
            // 
            this.pageLabel.Location = new System.Drawing.Point(372, 37);
            this.pageLabel.Visible = false;
            // 
            // AlertHistoryContentSummary
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.Name = "AlertHistoryContentSummary";
            this.ReportType = ReportTypes.AlertHistoryContentSummary;
            this.panel1.ResumeLayout(false);
            this.filterPanel.ResumeLayout(false);
            this.filterPanel.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
