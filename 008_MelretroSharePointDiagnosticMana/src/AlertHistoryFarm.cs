/*
 * Shows an alert history report for one selected farm over a chosen period. InitReport prepares
 * the viewer and, in drillthrough mode, takes ServerID and FarmID from the passed parameters,
 * selects the farm and any matching server, and runs the report at once when a server matches.
 * CanRunReport refuses a run while the first farm entry is selected. SetReportParameters copies
 * the farm selection into _farmID and _farmName, and bgWorker_DoWork passes _farmID to the remote
 * alert query on a worker thread. bgWorker_RunWorkerCompleted then binds the newest-first view,
 * sets the report parameters and renders.
 */
using Melretro.SharePoint.DiagnosticManager.ManagementConsole.ServerAPI;
using Microsoft.Reporting.WinForms;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace Melretro.SharePoint.DiagnosticManager.ManagementConsole
{
    public class AlertHistoryFarm : ReportControl
    {
        public AlertHistoryFarm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Outside drillthrough, this only sets up the viewer and the report type. In drillthrough
        /// mode, ServerID and FarmID are each read from the first value of their entry. If ServerID
        /// is absent or fails to parse, the empty catch leaves iParametersServerId at -1.
        /// </summary>
        public override void InitReport()
        {
            string sParametersId;
            int iParametersServerId = -1;

            bool bRunOnLoad = false;

            base.InitReport();
            InitializeReportViewer();
            this.ReportType = ReportTypes.AlertHistoryFarm;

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
                    iParametersServerId = Convert.ToInt32(sParametersId);
                }
                catch { }


            }

            if (this.drillthroughParams.ContainsKey("FarmID"))
            {
                try
                {
                    sParametersId = Convert.ToString(this.drillthroughParams["FarmID"][0]);
                    // SelectFarm runs before the server search below, so the search sees the
                    // server combo as it stands after the farm is chosen.
                    SelectFarm(Convert.ToInt32(sParametersId));
                }
                catch { }
            }

            // Skips the select-one placeholder and matches on Value. For example, ServerID 12
            // selects the entry whose Value is 12, sets bRunOnLoad and stops the search. With no
            // match, the selection is left as it was and no automatic run happens.
            foreach (ValueListItem<int> oServerItem in this.serverCombo.Items)
            {
                if (oServerItem != this.serverSelectOne && oServerItem.Value == iParametersServerId)
                {
                    this.serverCombo.SelectedItem = oServerItem;
                    bRunOnLoad = true;   // need this b/c these controls raise events that turn it off!
                    break;
                }
            }

            if (iParametersServerId == -1)
            {
                this.serverCombo.SelectedItem = 0;
            }


            // Runs immediately only when the drillthrough found a server. Otherwise the user sets
            // the filters and runs the report manually.
            if (bRunOnLoad)
            {
                RunReport(true);
            }
        }

        /// <summary>
        /// Index 0 of the farm combo is the all-farms entry, which SetReportParameters would map to
        /// ID 0, and this report refuses it. message is assigned on every path and stays empty when
        /// the run may proceed.
        /// </summary>
        public override bool CanRunReport(out string message)
        {
            message = string.Empty;

            if (this.farmsComboBox.SelectedIndex == 0)
            {
                message = "A farm must be selected to generate this report.";

                return false;
            }

            return true;
        }

        /// <summary>
        /// Set by SetReportParameters and read by the worker and the completion handler. The value
        /// -1 holds only until the first SetReportParameters call.
        /// </summary>
        private int _farmID = -1;
        private string _farmName = "";
      
        DateTime _startDate = DateTime.Now;
        DateTime _endDate = DateTime.Now;
        /// <summary>
        /// Clears before refilling because Add throws on duplicate keys. It then drops UTCOffset,
        /// so the returned dictionary keeps FarmID, FarmName, Period, rsStart, rsEnd and whatever
        /// the base class adds.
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
        /// No selection, or index 0 of the farm combo, gives ID 0 and "&lt;All Farms&gt;", although
        /// CanRunReport normally stops a run in that case. Any other entry supplies its Value and
        /// DisplayString. The first date range is converted to local time and formatted with a
        /// 24-hour clock, so 9:05 PM becomes "21:05:00" after the date part. Because Add is used,
        /// the caller must clear the dictionary first.
        /// </summary>
        protected override void SetReportParameters()
        {
            base.SetReportParameters();

            ValueListItem<int> oFarmsItem = (ValueListItem<int>)farmsComboBox.SelectedItem;
            ValueListItem<int> oServersItem = (ValueListItem<int>)serverCombo.SelectedItem;

            if (oFarmsItem == null || farmsComboBox.SelectedIndex == 0)
            {
                this._farmID = 0;
               
                
                this._farmName = "<All Farms>";
            }
            else
            {
                this._farmID = oFarmsItem.Value;
               
                this._farmName = oFarmsItem.DisplayString;
            }
            reportParameters.Add("FarmID", _farmID);
            reportParameters.Add("FarmName", _farmName);
            // Period is the numeric value of the period enum, converted to a string.
            reportParameters.Add("Period", ((int)this.reportData.periodType).ToString());
            this.reportParameters.Add("UTCOffset", this.reportData.dateRanges[0].UtcOffset.ToString());
            this.reportParameters.Add("rsStart", this.reportData.dateRanges[0].UtcStart.ToLocalTime().ToString("yyyy'-'MM'-'dd HH':'mm':'ss"));
            this.reportParameters.Add("rsEnd", this.reportData.dateRanges[0].UtcEnd.ToLocalTime().ToString("yyyy'-'MM'-'dd HH':'mm':'ss"));
            
        }

        /// <summary>
        /// Runs on the worker's thread and only fetches data. A thread's name can be set only once,
        /// so it is set only while still null. Report_AlertHistory receives _farmID, two zeros,
        /// false and the UTC bounds of the first date range. The first table's default view is then
        /// sorted newest first for binding.
        /// </summary>
        protected override void bgWorker_DoWork(Object sender, DoWorkEventArgs e)
        {
            
            if (System.Threading.Thread.CurrentThread.Name == null)
            {
                System.Threading.Thread.CurrentThread.Name = "ReportControlWorker";
            }
            using (Log.DebugCall())
            {
                 _alertsDataSet = API.RemoteControl.Report_AlertHistory(this._farmID, 0, 0, false, this.reportData.dateRanges[0].UtcStart, this.reportData.dateRanges[0].UtcEnd);
                   _alertsDataSet.Tables[0].DefaultView.Sort = "UTCOccurrenceDateTime desc";
            }
        }

        /// <summary>
        /// Hands the fetched data from the worker thread to the completion handler.
        /// </summary>
        DataSet _alertsDataSet;
        /// <summary>
        /// Reused for every render and cleared before each fill.
        /// </summary>
        List<ReportParameter> passthroughParameters = new List<ReportParameter>(1);


        /// <summary>
        /// Acts only on the result of the most recently started worker and stops if that run was
        /// cancelled. A fetch error shows a message and sets State to NoDataAcquired. A
        /// SqlException mentioning msxmlsql.dll gets a longer message. A failure while building the
        /// report sets State to ParmsNeeded.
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
                            // Reset replaces the LocalReport, so hyperlinks have to be enabled
                            // again even though the designer set them.
                            reportViewer.Reset();
                            reportViewer.LocalReport.EnableHyperlinks = true;

                            // GetManifestResourceStream returns null for an unknown name, so this
                            // string must match the embedded definition exactly.
                            using (Stream report = this.GetType().Assembly.GetManifestResourceStream("Melretro.SharePoint.DiagnosticManager.ManagementConsole.Reports.ReportDefinitions.AlertHistoryFarm.rdl"))
                            {
                                reportViewer.LocalReport.LoadReportDefinition(report);     
                            }

                            ReportDataSource reportDataSource = new ReportDataSource();
                            // The name must match the dataset in the definition. Binding
                            // DefaultView keeps the newest-first order set in DoWork.
                            reportDataSource.Name = "SPActiveAlerts";
               
                            reportDataSource.Value = this._alertsDataSet.Tables[0].DefaultView;

                            reportViewer.LocalReport.DataSources.Clear();
                            reportViewer.LocalReport.DataSources.Add(reportDataSource);

                            // passthrough parameters
                            this.passthroughParameters.Clear();
                            // The page, server and content summary metric flags are all passed as
                            // true, while the server, page and metric IDs stay at 0. That leaves
                            // the farm and the period as the only inputs taken from the filter
                            // panel.
                            this.passthroughParameters.Add(new ReportParameter("FarmName", _farmName));
                            this.passthroughParameters.Add(new ReportParameter("SPFarmID", this._farmID.ToString()));
                            this.passthroughParameters.Add(new ReportParameter("SPServerID", "0"));
                            this.passthroughParameters.Add(new ReportParameter("SPMonitoredPageID", "0"));
                            this.passthroughParameters.Add(new ReportParameter("Metric", "0"));
                            this.passthroughParameters.Add(new ReportParameter("AllPageMetrics", "true"));
                            this.passthroughParameters.Add(new ReportParameter("AllServerMetrics", "true"));
                            this.passthroughParameters.Add(new ReportParameter("AllContentSummaryMetrics", "true"));
                            this.passthroughParameters.Add(new ReportParameter("Severity", "255"));
                            this.passthroughParameters.Add(new ReportParameter("ShowOnlyActive", "false"));
                            this.passthroughParameters.Add(new ReportParameter("Last24Hours", "true"));
                            // Both values come from the local clock at render time, not from the
                            // selected range. Rendering at 10:00 gives a TwentyFourHoursAgo of
                            // 10:00 one day earlier.
                            this.passthroughParameters.Add(new ReportParameter("TwentyFourHoursAgo", DateTime.Now.AddDays(-1).ToString()));
                            this.passthroughParameters.Add(new ReportParameter("executionStart", DateTime.Now.ToString()));
                           
                            this.passthroughParameters.Add(new ReportParameter("UseCustomDateRange", "true"));
                            // The first date range in local time gives DateRange as two short
                            // dates joined by " - ", and gives CustomDateBegin and CustomDateEnd
                            // in the default local format.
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

                            // Must follow LoadReportDefinition, because the parameters are matched
                            // against the loaded definition.
                            reportViewer.LocalReport.SetParameters(this.passthroughParameters);
                            
                            // Creates the control when it has neither a handle nor a created
                            // state, before RefreshReport is called.
                            if (!reportViewer.IsHandleCreated && !reportViewer.Created)
                            {
                                reportViewer.CreateControl();
                            }

                            reportViewer.RefreshReport();
                            reportViewer.LocalReport.DisplayName = "Alert History (Farm)";
                            State = UIState.Rendered;
                        }
                        catch (System.Exception ex) 
                        {
                            // The message uses the combined text from the exception, not only its
                            // top-level Message.
                            Messaging.ShowError(this.ParentForm, "An error occurred while refreshing the report.\r\nError: " + Melretro.SharePoint.DiagnosticManager.CoreServices.Statics.GetCombinedExceptionText(ex));
                            State = UIState.ParmsNeeded;
                        }

                    }
                }
            }
        }

        /// <summary>
        /// Cancels the viewer's built-in drillthrough so the target report is not opened in this
        /// viewer. It raises the root logger's console trace level to Verbose for all later logging
        /// and logs the target path.
        /// </summary>
        protected override void reportViewer_Drillthrough(object sender, DrillthroughEventArgs e)
        {
            using (Log.DebugCall())
            {
                e.Cancel = true;
                BBS.TracerX.Logger.Root.ConsoleTraceLevel = BBS.TracerX.TraceLevel.Verbose;
                Log.Debug("e.ReportPath = ", e.ReportPath);

                if (e.ReportPath == ReportsHelpers.GetReportTitle(ReportTypes.AlertHistoryFarm))
                {
                 
                }
            
            }
        }

        #region Component and Variable Declarations

        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Static, so every instance writes under this logger name.
        /// </summary>
        static readonly BBS.TracerX.Logger Log = BBS.TracerX.Logger.GetLogger("AlertHistoryFarm");

        #endregion

        #region Custom Methods

        /// <summary>
        /// Disposes designer components only on an explicit Dispose and not from a finalizer, then
        /// defers to the base class.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null)) { components.Dispose(); }
            base.Dispose(disposing);
        }

        #endregion

        #region Component Designer generated code

        /// <summary>
        /// Positions the farm and period combos and the range labels, and hides the server, sample,
        /// instance and page controls. It sets ReportType to FarmSummary, and InitReport later
        /// replaces that with AlertHistoryFarm. Layout is suspended during these changes and
        /// resumed at the end.
        /// </summary>
        private void InitializeComponent()
        {
            this.panel1.SuspendLayout();
            this.filterPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Size = new System.Drawing.Size(752, 122);
            // 
            // reportViewer
            // 
            this.reportViewer.LocalReport.EnableExternalImages = true;
            this.reportViewer.LocalReport.EnableHyperlinks = true;
            this.reportViewer.Size = new System.Drawing.Size(752, 482);
            // 
            // filterPanel
            // 
            this.filterPanel.Size = new System.Drawing.Size(752, 122);
            // 
            // farmsLabel
            // 
            this.farmsLabel.Location = new System.Drawing.Point(10, 10);
            // 
            // periodLabel
            // 
            this.periodLabel.Location = new System.Drawing.Point(10, 37);
            // 
            // sampleLabel
            // 
            this.sampleLabel.Visible = false;
            // 
            // instanceLabel
            // 
            this.instanceLabel.Visible = false;
            // 
            // periodCombo
            // 
            this.periodCombo.Location = new System.Drawing.Point(66, 34);
            this.periodCombo.Size = new System.Drawing.Size(300, 21);
            // 
            // sampleSizeCombo
            // 
            this.sampleSizeCombo.Visible = false;
            // 
            // serverCombo
            // 
            this.serverCombo.Visible = false;
            // 
            // farmsComboBox
            // 
            this.farmsComboBox.Location = new System.Drawing.Point(66, 7);
            this.farmsComboBox.Size = new System.Drawing.Size(300, 21);
            this.farmsComboBox.TabIndex = 1;
            // 
            // reportInstructionsControl
            // 
            this.reportInstructionsControl.ReportDescription = "The Alert History report lets you review the alerts that Melretro SharePoint diagnostic manager has raised for the selected SharePoint farm.";
            this.reportInstructionsControl.ReportInstructions = "1. Select a SharePoint farm for which you would like to report.\r\n2. Select a Period that represents the time range over which you would like to report.\r\n3. Click Run Report.";
            this.reportInstructionsControl.ReportTitle = "Alert History (Farms)";
            this.reportInstructionsControl.Size = new System.Drawing.Size(752, 482);
            // 
            // rangeLabel
            // 
            this.rangeLabel.Location = new System.Drawing.Point(66, 62);
            this.rangeLabel.Size = new System.Drawing.Size(300, 21);
            // 
            // rangeInfoLabel
            // 
            this.rangeInfoLabel.Location = new System.Drawing.Point(10, 66);
            // 
            // pageCombo
            // 
            this.pageCombo.Visible = false;
            // 
            // pageLabel
            // 
            this.pageLabel.Visible = false;
            // 
            // AlertHistoryFarm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.Name = "AlertHistoryFarm";
            this.ReportType = ReportTypes.FarmSummary;
            this.panel1.ResumeLayout(false);
            this.filterPanel.ResumeLayout(false);
            this.filterPanel.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
