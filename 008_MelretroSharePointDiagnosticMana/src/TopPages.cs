/*
 * Builds the Top Pages report: it turns the filter controls (farm, server, period, date range and
 * page count) into report parameters, fetches three top-page datasets from the remote API on a
 * background worker, and renders them through an embedded report definition in a local
 * ReportViewer. SetReportParameters stores the chosen farm and page count in fields, and the
 * worker reads _farmID from there. The worker then fills the three dataset fields, which the
 * completion handler merges into a single table tagged by source. Completion results from a worker
 * other than the current one, or from a cancelled run, are ignored.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Reflection;
using System.Windows.Forms;
using System.IO;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Runtime.Remoting.Messaging;
using System.Threading;
using Microsoft.Reporting.WinForms;
using BBS.TracerX;
using Melretro.SharePoint.DiagnosticManager.ManagementConsole.ServerAPI;
using Melretro.SharePoint.DiagnosticManager.CoreServices;

#pragma warning disable 1591

namespace Melretro.SharePoint.DiagnosticManager.ManagementConsole
{
    public class TopPages : ReportControl
    {
        /// <summary>
        /// Parameters handed straight to the local report; cleared and rebuilt on every successful
        /// render, so values from an earlier run never linger.
        /// </summary>
        private List<ReportParameter> passthroughParameters = new List<ReportParameter>(1);
        /// <summary>
        /// -1 until SetReportParameters runs; after that 0 stands for all farms and any other value
        /// is the selected farm's Value.
        /// </summary>
        private int _farmID = -1;
        private string _farmName = "";
        private int _serverID = -1;
        private string _serverName = "";
        private int _interval = 1;
        private int _numPages = 5;
        private DateTime _startDate = System.DateTime.Now;
        private DateTime _endDate = System.DateTime.Now;
        /// <summary>
        /// The three dataset fields are assigned on the worker thread by Report_TopPages and read
        /// only in the completion handler.
        /// </summary>
        private DataSet _pagesAlertsDataSet;
        private DataSet _pagesLoadDataSet;
        private DataSet _pagesDownTimeDataSet;
        private static readonly Logger Log = Logger.GetLogger("TopPages");

         
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label label5;
        private DevComponents.Editors.IntegerInput intNumPages;

        public TopPages()
        {
            // Set before InitializeComponent, so the flag is already in place while the designer
            // code builds the filter controls.
            showAllFarms = true;
            InitializeComponent();
            
        }

        // common initialization code
        public override void InitReport()
        {
			
            base.InitReport();

            InitializeReportViewer();
            // ReportType is also set at the end of InitializeComponent; this assignment repeats it
            // after base initialization.
            ReportType = ReportTypes.TopPages;

            // Without drill-through arguments the method stops here, so the page-count default
            // below is applied only on the drill-through path; the designer already sets it to 5.
            if (drillThroughArguments == null) { return; }
            if (drillthroughParams.ContainsKey("FarmID"))
            {
                try
                {
                    string FarmId = Convert.ToString(drillthroughParams["FarmID"][0]);
                    int intFarmId = Convert.ToInt32(FarmId);
                }
                catch { }
            }
            intNumPages.Value = 5;
					
        }

        public override void ResetFilterCriteria()
        {
            base.ResetFilterCriteria();
            // Restores the same default of five pages that the designer gives the control.
            intNumPages.Value = 5;
        }

        public override bool CanRunReport(out string message)
        {
            message = string.Empty;

            // The designer sets MinValue to 1, but this check still rejects zero or negative
            // counts before any data is requested.
            if (intNumPages.Value <= 0)
            {
                message = "The number of pages must be greater than zero to generate this report.";
                return false;
            }

            return true;
        }

        public override Dictionary<string, object> GetReportParmeters()
        {
            // Cleared first because the dictionary is filled with Add, which throws on a duplicate
            // key if this method is called a second time.
            reportParameters.Clear();
            SetReportParameters();

            // hide the UTC offset because we pass it in the current time params
            if (reportParameters.ContainsKey("UTCOffset"))
            {
                reportParameters.Remove("UTCOffset");
            }

            return reportParameters;
        }

        protected override void SetReportParameters()
        {
			base.SetReportParameters();

			ValueListItem<int> farmsBox = (ValueListItem<int>)farmsComboBox.SelectedItem;
            ValueListItem<int> serverBox = (ValueListItem<int>)serverCombo.SelectedItem;
			
			// A null selection or index 0 both mean the "all" entry: for example, picking the
			// first farm entry yields FarmID 0 and FarmName "<All Farms>".
			if(farmsBox == null || farmsComboBox.SelectedIndex == 0)
			{
				_farmID = 0;
				_farmName = "<All Farms>";
            }
			else
			{
				_farmID = farmsBox.Value;
				_farmName = farmsBox.DisplayString;
            }

            reportParameters.Add("FarmID", _farmID);
            reportParameters.Add("FarmName", _farmName);

            // Same rule for servers: no selection or index 0 gives ServerID 0 and "<All Servers>".
            if (serverBox == null || serverCombo.SelectedIndex == 0)
            {
                _serverID = 0;
                _serverName = "<All Servers>";
            }
            else
            {
                _serverID = serverBox.Value;
                _serverName = serverBox.DisplayString;
            }
			
            reportParameters.Add("ServerID", _serverID);
            reportParameters.Add("ServerName", _serverName);

            // sampleSize and periodType are cast to int and sent as strings, not as typed values.
            _interval = (int)reportData.sampleSize;
            reportParameters.Add("Interval", _interval.ToString());
            reportParameters.Add("Period", ((int)reportData.periodType).ToString());

            _numPages = intNumPages.Value;
            reportParameters.Add("NumPages", _numPages.ToString());
                        
            // Only the first date range is used, both here and by the worker and renderer.
            reportParameters.Add("UTCOffset", reportData.dateRanges[0].UtcOffset.ToString());
            // The quoted separators keep '-' and ':' fixed whatever the current culture's date and
            // time separators are, giving a year-month-day, 24-hour local time string.
            reportParameters.Add("rsStart", reportData.dateRanges[0].UtcStart.ToLocalTime().ToString("yyyy'-'MM'-'dd HH':'mm':'ss"));
            reportParameters.Add("rsEnd", reportData.dateRanges[0].UtcEnd.ToLocalTime().ToString("yyyy'-'MM'-'dd HH':'mm':'ss"));
        }

        protected override void bgWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Worker threads can be reused from the pool, so the name is assigned only if none is
            // set yet; a thread's name can be set only once.
            if (Thread.CurrentThread.Name == null) Thread.CurrentThread.Name = "ReportControlWorker";

            using (Log.DebugCall())
            {
                try
                {
                    Globals.TraceLog.DebugFormat("Error getting data- farm {0} start {1} end {2} numPages {3}", this._farmID, reportData.dateRanges[0].UtcStart, reportData.dateRanges[0].UtcEnd, this.intNumPages.Value);
                    // The three out parameters are only assigned if the call returns. If it
                    // throws, the exception is logged and rethrown here, so e.Error is set
                    // and the completion handler reports the error instead of rendering.
                    API.RemoteControl.Report_TopPages(this._farmID, reportData.dateRanges[0].UtcStart, reportData.dateRanges[0].UtcEnd, this.intNumPages.Value, out _pagesAlertsDataSet, out _pagesLoadDataSet, out _pagesDownTimeDataSet);
                }               
                catch (Exception ex)
                {
                    Globals.TraceLog.Error("Error getting data- " + Statics.GetCombinedExceptionText(ex));
                    // A bare throw keeps the original stack trace on the exception that reaches
                    // e.Error.
                    throw;
                }
            }
        }

        protected override void bgWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            using (Log.DebugCall())
            {
                // Logs whether this completion belongs to the current worker before the check
                // below acts on it.
                Log.Debug("(reportData.bgWorker == sender) = ", (reportData.bgWorker == sender));

                // Don't do anything if this isn't the current background worker.
                if (reportData.bgWorker == sender)
                {
                    // A cancelled run returns without touching State or the viewer, leaving
                    // whatever is shown unchanged.
                    if (reportData.cancelled)
                    {
                        Log.Debug("reportData.cancelled = true.");
                        return;
                    }

                    // Anything wrong?
                    if (e.Error != null)
                    {
                        // The type test is an exact match, so subclasses of SqlException fall to
                        // the generic branch; the text check is case-insensitive through ToLower.
                        if (e.Error.GetType() == typeof(SqlException) && e.Error.Message.ToLower().Contains("msxmlsql.dll"))
                        {
                            string msg = "An error occurred while retrieving data for the report.  It may be due to the problem described by the article available at http://support.microsoft.com/Default.aspx?kbid=918767\r\n\r\nError: " + e.Error.Message;
                            Log.Error("Showing message box: ", msg);

                            // Since this will probably be the case for all reports, show a special message box.
                            Messaging.ShowError(msg);
                        }
                        else
                        {
                            Messaging.ShowError(this, "An error occurred while retrieving data for the report.\r\n\r\nError: " + e.Error.Message);
                        }
                        // On any retrieval error nothing is rendered and the control marks that no
                        // data was acquired.
                        State = UIState.NoDataAcquired;
                    }
                    else
                    {
                        // Render the report.
                        try
                        {
                            // Reset drops the previous definition and data sources, so the single
                            // data source added below is not stacked on top of an earlier run's.
                            reportViewer.Reset();
                            reportViewer.LocalReport.EnableHyperlinks = true;
                            // The definition is read from an embedded resource by its full name;
                            // any failure to load it ends in the catch at the bottom, which sets
                            // ParmsNeeded.
                            using (Stream stream = this.GetType().Assembly
                                .GetManifestResourceStream("Melretro.SharePoint.DiagnosticManager.ManagementConsole.Reports.ReportDefinitions.TopPages.rdl"))
                            {
                                reportViewer.LocalReport.LoadReportDefinition(stream);
                            }

                            // One combined table carries all three result sets; each row keeps the
                            // page identity columns and fills only the metric columns of its own
                            // source, leaving the rest at zero.
                            DataTable dt = new DataTable();
                            dt.Columns.Add("SPMonitoredPageID", typeof(int));
                            dt.Columns.Add("PageTitle", typeof(string));
                            dt.Columns.Add("PageURL", typeof(string));
                            dt.Columns.Add("ListID", typeof(int));
                            dt.Columns.Add("AlertCount", typeof(int));
                            dt.Columns.Add("WarningCount", typeof(int));
                            dt.Columns.Add("CriticalCount", typeof(int));
                            dt.Columns.Add("LoadTime", typeof(float));
                            dt.Columns.Add("DownTime", typeof(float));
                            dt.Columns.Add("DownTimePercent", typeof(float));

                            // alert counts
                            int iStep = 1;
                            // The ListID column is used as a source tag: 1 for alert rows, 2 for
                            // load-time rows, 3 for downtime rows. With five pages in each
                            // dataset, the table holds up to 15 rows.
                            foreach (DataRow dr in _pagesAlertsDataSet.Tables[0].Rows)
                            {
                                dt.Rows.Add(new object[]{ dr["SPMonitoredPageID"], dr["PageTitle"], dr["PageURL"], iStep,
                                      dr["AlertCount"], dr["WarningCount"],dr["CriticalCount"],//alerts
                                            0, 0, 0 }); // load times and errors
                            }
                            iStep = 2;
                            foreach (DataRow dr in _pagesLoadDataSet.Tables[0].Rows)
                            {
                                dt.Rows.Add(new object[]{ dr["SPMonitoredPageID"], dr["PageTitle"], dr["PageURL"], iStep,
                                             0, 0, 0, // alerts
                                            dr["LoadTime"], 0f, 0f}); // load times and errors
                            }
                        iStep = 3;
                            foreach (DataRow dr in _pagesDownTimeDataSet.Tables[0].Rows)
                            {
                                dt.Rows.Add(new object[]{ dr["SPMonitoredPageID"], dr["PageTitle"], dr["PageURL"], iStep,
                                             0, 0, 0, // alerts
                                            0f, dr["DownTime"], dr["DownTimePercent"]}); // load times and errors
                            }

                            // The data source below uses the same name, "spGetTopPage", which must
                            // match the dataset name in the report definition for LocalReport to
                            // bind it.
                            DataSet dsSpGetTopPage = new DataSet("spGetTopPage");
                            dsSpGetTopPage.Tables.Add(dt);
                            
                            // add the data to the report
                            ReportDataSource dataSource = new ReportDataSource();
                            dataSource.Name = "spGetTopPage";
                            // The table's DefaultView is bound, so the report reads rows in view
                            // order with no filter or sort applied.
                            dataSource.Value = dsSpGetTopPage.Tables[0].DefaultView;
                            reportViewer.LocalReport.DataSources.Add(dataSource);

                            // reset and prep parms
                            passthroughParameters.Clear();

                            // FarmName and NumPages come from the fields saved by
                            // SetReportParameters, while the worker itself read intNumPages.Value
                            // directly.
                            passthroughParameters.Add(new ReportParameter("FarmName", _farmName));
                            passthroughParameters.Add(new ReportParameter("FarmID", _farmID.ToString()));

                            passthroughParameters.Add(new ReportParameter("NumPages", _numPages.ToString()));

                            // Local time at render, formatted with the current culture.
                            passthroughParameters.Add(new ReportParameter("executionStart", DateTime.Now.ToString()));

                            DateTime startDt = reportData.dateRanges[0].UtcStart.ToLocalTime();
                            DateTime endDt = reportData.dateRanges[0].UtcEnd.ToLocalTime();
                            // The date range label uses short date strings, so its format follows
                            // the current culture.
                            passthroughParameters.Add(new ReportParameter("DateRange", string.Format("{0} - {1}", startDt.ToShortDateString(), endDt.ToShortDateString())));
                            passthroughParameters.Add(new ReportParameter("UTCStart", reportData.dateRanges[0].UtcStart.ToString()));
                            passthroughParameters.Add(new ReportParameter("UTCEnd", reportData.dateRanges[0].UtcEnd.ToString()));
                            // Period is sent to the report as a fixed "1" here, independent of the
                            // Period value added in SetReportParameters.
                            passthroughParameters.Add(new ReportParameter("Period", "1"));

                            // Any exception from loading, binding or setting parameters is caught
                            // below and returns the control to ParmsNeeded.
                            reportViewer.LocalReport.SetParameters(passthroughParameters);

                            // Forces the viewer's control to exist before RefreshReport when it
                            // has neither a handle nor has been created.
                            if (!reportViewer.IsHandleCreated && !this.reportViewer.Created) reportViewer.CreateControl();

                            reportViewer.RefreshReport();

                            // DNM-2801 - It seems that the report display name gets changed when the server summary report is displayed.
                            // This is needed for correct export naming.
                            reportViewer.LocalReport.DisplayName = "Top Pages";

                            // Rendered is set only after the refresh call has returned without an
                            // exception.
                            State = UIState.Rendered;
                        }
                        catch (Exception ex)
                        {
                            Messaging.ShowError(ParentForm, "An error occurred while refreshing the report.\r\nError: " + Statics.GetCombinedExceptionText(ex));
                            State = UIState.ParmsNeeded;
                        }
                    }
                }
            }
        }

        protected override void reportViewer_Drillthrough(object sender, DrillthroughEventArgs e)
        {
            using (Log.DebugCall())
            {
                // Cancelling stops the viewer from opening the drill-through target; the handler
                // only raises console tracing to Debug and logs the requested report path.
                e.Cancel = true;
                Logger.Root.ConsoleTraceLevel = BBS.TracerX.TraceLevel.Debug;

                Log.Debug("e.ReportPath = ", e.ReportPath);
            }
        }

        #region Component Designer generated code
        /// <summary>
        /// Disposes designer-created components only on explicit disposal, then lets the base class
        /// release the rest.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TopPages));
            this.label5 = new System.Windows.Forms.Label();
            this.intNumPages = new DevComponents.Editors.IntegerInput();
            this.panel1.SuspendLayout();
            this.filterPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.intNumPages)).BeginInit();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Size = new System.Drawing.Size(752, 148);
            // 
            // reportViewer
            // 
            this.reportViewer.LocalReport.EnableExternalImages = true;
            this.reportViewer.LocalReport.EnableHyperlinks = true;
            this.reportViewer.Size = new System.Drawing.Size(752, 456);
            // 
            // filterPanel
            // 
            this.filterPanel.Controls.Add(this.label5);
            this.filterPanel.Controls.Add(this.intNumPages);
            this.filterPanel.Size = new System.Drawing.Size(752, 148);
            this.filterPanel.Controls.SetChildIndex(this.webApplicationCombo, 0);
            this.filterPanel.Controls.SetChildIndex(this.webApplicationLabel, 0);
            this.filterPanel.Controls.SetChildIndex(this.siteCollectionCombo, 0);
            this.filterPanel.Controls.SetChildIndex(this.siteCollectionLabel, 0);
            this.filterPanel.Controls.SetChildIndex(this.intNumPages, 0);
            this.filterPanel.Controls.SetChildIndex(this.label5, 0);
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
            this.farmsLabel.Location = new System.Drawing.Point(10, 10);
            // 
            // periodLabel
            // 
            this.periodLabel.Location = new System.Drawing.Point(10, 37);
            // 
            // sampleLabel
            // 
            this.sampleLabel.Location = new System.Drawing.Point(401, 37);
            this.sampleLabel.Visible = false;
            // 
            // instanceLabel
            // 
            this.instanceLabel.Visible = false;
            // 
            // periodCombo
            // 
            this.periodCombo.Location = new System.Drawing.Point(58, 34);
            this.periodCombo.Size = new System.Drawing.Size(300, 21);
            // 
            // sampleSizeCombo
            // 
            this.sampleSizeCombo.Location = new System.Drawing.Point(452, 34);
            this.sampleSizeCombo.Visible = false;
            // 
            // serverCombo
            // 
            this.serverCombo.Visible = false;
            // 
            // farmsComboBox
            // 
            this.farmsComboBox.Location = new System.Drawing.Point(57, 7);
            this.farmsComboBox.Size = new System.Drawing.Size(300, 21);
            this.farmsComboBox.TabIndex = 1;
            // 
            // reportInstructionsControl
            // 
            this.reportInstructionsControl.ReportDescription = resources.GetString("reportInstructionsControl.ReportDescription");
            this.reportInstructionsControl.ReportInstructions = resources.GetString("reportInstructionsControl.ReportInstructions");
            this.reportInstructionsControl.ReportTitle = "Top Pages";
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
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label5.ForeColor = System.Drawing.SystemColors.ControlText;
            this.label5.Location = new System.Drawing.Point(10, 89);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(92, 13);
            this.label5.TabIndex = 13;
            this.label5.Text = "Number of Pages:";
            // 
            // intNumPages
            // 
            // 
            // 
            // 
            this.intNumPages.BackgroundStyle.Class = "DateTimeInputBackground";
            this.intNumPages.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.intNumPages.Location = new System.Drawing.Point(110, 86);
            this.intNumPages.MaxValue = 9999;
            this.intNumPages.MinValue = 1;
            this.intNumPages.Name = "intNumPages";
            this.intNumPages.ShowUpDown = true;
            this.intNumPages.Size = new System.Drawing.Size(46, 20);
            this.intNumPages.TabIndex = 32;
            this.intNumPages.Value = 5;
            // 
            // TopPages
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.Name = "TopPages";
			this.ReportType = ReportTypes.TopPages;
            this.panel1.ResumeLayout(false);
            this.filterPanel.ResumeLayout(false);
            this.filterPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.intNumPages)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
#pragma warning restore 1591
