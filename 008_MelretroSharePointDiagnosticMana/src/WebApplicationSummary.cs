/*
 * Builds a web application summary report inside a report control: the farm and web application
 * filters are turned into parameters, a background worker fetches the data, and the completion
 * handler renders it in a local report viewer. SetReportParameters stores the selected farm and
 * web application IDs in private fields. bgWorker_DoWork reads those fields, fills four data sets,
 * and may replace the farm fields with values looked up from the web application.
 * bgWorker_RunWorkerCompleted then binds the data sets and fields to an embedded report
 * definition. The fields carry state from one step to the next, so the selections must be captured
 * before the worker runs, and the worker must finish before rendering.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Threading;
using BBS.TracerX;
using Microsoft.Reporting.WinForms;
using Melretro.SharePoint.DiagnosticManager.ManagementConsole.ServerAPI;
using Melretro.SharePoint.DiagnosticManager.ManagementConsole;
using Melretro.SharePoint.DiagnosticManager.CoreServices;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Objects;

namespace Melretro.SharePoint.DiagnosticManager.ManagementConsole
{
    public class WebApplicationSummary : ReportControl
    {
        /// <summary>
        /// Filled on the worker thread and read by the completion handler; only Tables[0] of each
        /// is bound to the report.
        /// </summary>
        private DataSet _webApplicationSummaryDataSet = null;
        private DataSet _webApplicationSummaryGraphDataSet = null;
        private DataSet _webAppSiteCollectionSummaryDataSet = null;
        private DataSet _webAppCDBSummaryDataSet = null;

        private static readonly Logger Log = Logger.GetLogger("Web Application Summary");
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Stays -1 until SetReportParameters sets it to 0 for "all farms" or to the selected
        /// farm's value; the worker replaces 0 with the web application's own farm.
        /// </summary>
        private int _farmID = -1;
        private string _farmName = "";
        private string _webAppID = "";
        private string _webAppName = "";
        private string _webAppURL = "";
        /// <summary>
        /// MinValue means the creation date has not been fetched yet; the completion handler shows
        /// "N/A" for any year of 1900 or earlier.
        /// </summary>
        private DateTime _webAppCreated = DateTime.MinValue;
        private DateTime _startDate = DateTime.Now;
        private DateTime _endDate = DateTime.Now;
        
        private CheckBox chkContentDatabase;
        private CheckBox chkSiteCollectionSummary;
        private CheckBox chkSiteCollectionData;
        /// <summary>
        /// Rebuilt from empty on every successful completion, so the initial capacity of 1 only
        /// grows as parameters are added.
        /// </summary>
        private List<ReportParameter> passthroughParameters = new List<ReportParameter>(1);

        /// <summary>
        /// Turns off the base control's all-farms, all-servers, all-pages and URL-server options
        /// before the designer code runs, then defaults the period to 30.
        /// </summary>
        public WebApplicationSummary()
        {
            showAllFarms = false;
            showAllServers = false;
            showAllPages = false;
            showUrlServers = false;

            InitializeComponent();

            periodCombo.SelectedItem = period30;
        }
        /// <summary>
        /// Prepares the viewer and report type on each initialization and resets the period to 30;
        /// without drill-through arguments the report waits for the user to run it.
        /// </summary>
        public override void InitReport()
        {
            base.InitReport();

            InitializeReportViewer();

            ReportType = ReportTypes.WebApplicationSummary;

            periodCombo.SelectedItem = period30;

            if (drillThroughArguments == null)
            {
                return;
            }

            bool runReport = false;

            if (drillthroughParams.ContainsKey("FarmID"))
            {
                try
                {
                    // Any conversion failure here is swallowed by the empty catch, so a bad FarmID
                    // value leaves the report unrun.
                    string strFarmID = Convert.ToString(drillthroughParams["FarmID"][0]);
                    int farmID = Convert.ToInt32(strFarmID);
                }
                catch 
                {}
            }

            if (runReport)
            {
                RunReport(true);
            }

        }

        /// <summary>
        /// Index 0 in both combos is the "all" entry, and this report needs one specific web
        /// application. The message depends on which step is missing: if the farm combo is also at
        /// 0, the user is asked for a farm, otherwise for a web application.
        /// </summary>
        public override bool CanRunReport(out string message)
        {
            message = string.Empty;

            if (webApplicationCombo.SelectedIndex == 0)
            {
                if (farmsComboBox.SelectedIndex == 0)
                {
                    message = "A farm must be selected to generate this report.";
                }
                else
                {
                    message = "A web application must be selected to generate this report.";
                }

                return false;
            }

            return true;
        }

        /// <summary>
        /// Clearing first matters because SetReportParameters uses Add, which throws on a key
        /// already present. UTCOffset is added for internal use but stripped from the dictionary
        /// handed to callers.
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
        /// Captures the UI selections into fields so the worker thread can use them without
        /// touching the controls.
        /// </summary>
        protected override void SetReportParameters()
        {
            base.SetReportParameters();

            ValueListItem<int> farm = (ValueListItem<int>)farmsComboBox.SelectedItem;
            ValueListItem<string> webAppSelection = (ValueListItem<string>)webApplicationCombo.SelectedItem;

            // A null item and index 0 are treated alike; farm ID 0 later tells the worker to look
            // up the farm from the web application.
            if (farm == null || farmsComboBox.SelectedIndex == 0)
            {
                _farmID = 0;
                _farmName = "<All Farms>";
            }
            else
            {
                _farmID = farm.Value;
                _farmName = farm.DisplayString;
            }

            if (webAppSelection == null || webApplicationCombo.SelectedIndex == 0)
            {
                _webAppID = "";
                // The empty ID is what the worker passes to the remote calls when no specific web
                // application is selected.
                _webAppName = "<All Web Applications>:";
            }
            else
            {
                _webAppID = webAppSelection.Value;
                _webAppName = webAppSelection.DisplayString;
            }

            reportParameters.Add("FarmID", _farmID);
            reportParameters.Add("FarmName", _farmName);
            reportParameters.Add("WebAppID", _webAppID);
            reportParameters.Add("WebApplicationName", _webAppName);
            reportParameters.Add("WebAppURL", _webAppURL);
            reportParameters.Add("WebAppCreated", _webAppCreated);
            // The period is sent as the numeric value of the enum, written as a string.
            reportParameters.Add("Period", ((int)reportData.periodType).ToString());

            // Only the first date range is used here and throughout the report.
            reportParameters.Add("UTCOffset", reportData.dateRanges[0].UtcOffset.ToString());


            // Quoting the separators keeps ':' from being replaced by the culture's time
            // separator, so the result always reads as yyyy-MM-dd HH:mm:ss.
            reportParameters.Add("rsStart", reportData.dateRanges[0].UtcStart.ToLocalTime().ToString("yyyy'-'MM'-'dd HH':'mm':'ss"));
            reportParameters.Add("rsEnd", reportData.dateRanges[0].UtcEnd.ToLocalTime().ToString("yyyy'-'MM'-'dd HH':'mm':'ss"));
        }

        /// <summary>
        /// Runs off the UI thread. The thread is named once so log entries can be told apart, and
        /// the name is not reassigned when the pool reuses the thread.
        /// </summary>
        protected override void bgWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            if (Thread.CurrentThread.Name == null)
            {
                Thread.CurrentThread.Name = "ReportControlWorker";
            }

            using (Log.DebugCall())
            {
                // Each query gets a different slice of the range: the summary uses the farm and
                // end time, the graph uses start to end, the site collection summary uses the end
                // time, and the content database summary uses only the web application ID.
                _webApplicationSummaryDataSet = API.RemoteControl.Report_WebApplicationSummary(_farmID, _webAppID, reportData.dateRanges[0].UtcEnd);
                _webApplicationSummaryGraphDataSet = API.RemoteControl.Report_WebApplicationSummaryGraph(_webAppID, reportData.dateRanges[0].UtcStart, reportData.dateRanges[0].UtcEnd);
                _webAppSiteCollectionSummaryDataSet = API.RemoteControl.Report_WebAppSiteCollectionSummary(_webAppID, reportData.dateRanges[0].UtcEnd);
                _webAppCDBSummaryDataSet = API.RemoteControl.Report_WebAppCDBSummary(_webAppID);

                SPWebApplication wa = API.RemoteControl.GetSPWebApplication(_webAppID);
                // The creation date is stored in local time, so the year check in the completion
                // handler compares local dates.
                _webAppCreated = wa.Created.ToLocalTime();
                _webAppURL = wa.RootURL;
                // When "all farms" was chosen, the farm ID and friendly name come from the web
                // application's own farm so the report shows a real farm.
                if (_farmID == 0)
                {
                    SPMonitoredFarm farm = API.RemoteControl.GetFarm(wa.SPFarmID);
                    _farmID = farm.SPFarmID;
                    _farmName = farm.FarmNameFriendly;
                }
            }

        }

        /// <summary>
        /// Ignores completions from any worker other than the current one, so results from an
        /// abandoned run can't overwrite a newer report.
        /// </summary>
        protected override void bgWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            using (Log.DebugCall())
            {
                Log.Debug("(reportData.bgWorker == sender) = ", (reportData.bgWorker == sender));

                if (reportData.bgWorker == sender)
                {
                    if (reportData.cancelled)
                    {
                        Log.Debug("reportData.cancelled = true.");
                        // A cancelled run returns without changing State.
                        return;
                    }

                    if (e.Error != null)
                    {
                        // A SqlException whose message mentions msxmlsql.dll gets a longer
                        // explanation that includes the error text; every other error gets a
                        // generic message.
                        if ((e.Error.GetType() == typeof(System.Data.SqlClient.SqlException)) && (e.Error.Message.ToLower().Contains("msxmlsql.dll")))
                        {
                            string message =
                                "An error occurred while retrieving data for the report.  It may be due to the problem described by the article available at http://support.microsoft.com/Default.aspx?kbid=918767" +
                                "\r\n\r\nError: " + e.Error.Message;
                            Log.Error("Showing message box: ", message);
                            Messaging.ShowError(message);
                        }
                        else
                        {
                            Messaging.ShowError(this, "An error occurred while retrieving data for the report.  ");
                        }
                        State = UIState.NoDataAcquired;
                    }
                    else
                    {
                        try
                        {

                            // Reset clears the previous definition and data before the embedded
                            // definition is loaded again.
                            this.reportViewer.Reset();

                            this.reportViewer.LocalReport.EnableHyperlinks = true;

                            // The resource name must match the embedded report definition exactly.
                            using (Stream definition = this.GetType().Assembly.GetManifestResourceStream("Melretro.SharePoint.DiagnosticManager.ManagementConsole.Reports.ReportDefinitions.WebApplicationSummary.rdl"))
                            {
                                this.reportViewer.LocalReport.LoadReportDefinition(definition);
                            }

                            // Each data source name must match a data set name declared in the
                            // report definition.
                            ReportDataSource webAppGraphData = new ReportDataSource();
                            webAppGraphData.Name = "WebApplicationSummaryGraph";
                            webAppGraphData.Value = _webApplicationSummaryGraphDataSet.Tables[0].DefaultView;

                            ReportDataSource webAppSummaryData = new ReportDataSource();
                            webAppSummaryData.Name = "WebApplicationSummary";
                            webAppSummaryData.Value = _webApplicationSummaryDataSet.Tables[0].DefaultView;

                            ReportDataSource siteCollectionSummaryData = new ReportDataSource();
                            siteCollectionSummaryData.Name = "SiteCollectionSummary";
                            siteCollectionSummaryData.Value = _webAppSiteCollectionSummaryDataSet.Tables[0].DefaultView;

                            ReportDataSource cdbSummaryData = new ReportDataSource();
                            cdbSummaryData.Name = "CDBSummary";
                            cdbSummaryData.Value = _webAppCDBSummaryDataSet.Tables[0].DefaultView;

                            this.reportViewer.LocalReport.DataSources.Clear();
                            this.reportViewer.LocalReport.DataSources.Add(webAppSummaryData);
                            this.reportViewer.LocalReport.DataSources.Add(webAppGraphData);
                            this.reportViewer.LocalReport.DataSources.Add(siteCollectionSummaryData);
                            this.reportViewer.LocalReport.DataSources.Add(cdbSummaryData);

                            // The parameter names must match parameters defined in the report
                            // definition.
                            passthroughParameters.Clear();
                            passthroughParameters.Add(new ReportParameter("executionStart", System.DateTime.Now.ToString()));
                            passthroughParameters.Add(new ReportParameter("FarmID", _farmID.ToString()));
                            passthroughParameters.Add(new ReportParameter("FarmName", _farmName));
                            passthroughParameters.Add(new ReportParameter("WebAppID", _webAppID.ToString()));
                            passthroughParameters.Add(new ReportParameter("WebApplicationName", _webAppName));
                            passthroughParameters.Add(new ReportParameter("WebAppURL", _webAppURL));
                            passthroughParameters.Add(new ReportParameter("InstAndServerNameMatch", Globals.csInstAndServerNameMatch));
                            
                            string webAppCreated = "N/A";
                            // The MinValue default has year 1, so an unfetched date falls through
                            // to "N/A".
                            if (_webAppCreated.Year > 1900)
                            {
                                webAppCreated = _webAppCreated.ToLocalTime().ToString();
                            }
                            passthroughParameters.Add(new ReportParameter("WebAppCreated", webAppCreated));

                            // The checkbox states are passed as "True" or "False". The site
                            // collection summary box is hidden in the designer, so the user can't
                            // change it here.
                            passthroughParameters.Add(new ReportParameter("IncludeSiteCollectionData", chkSiteCollectionData.Checked.ToString()));
                            passthroughParameters.Add(new ReportParameter("IncludeSiteCollectionSummary", chkSiteCollectionSummary.Checked.ToString()));
                            passthroughParameters.Add(new ReportParameter("IncludeContentDBData", chkContentDatabase.Checked.ToString()));

                            DateTime reportStartDate = reportData.dateRanges[0].UtcStart.ToLocalTime();
                            DateTime reportEndDate = reportData.dateRanges[0].UtcEnd.ToLocalTime();

                            // Despite the name, this carries the local end date as a short date
                            // string.
                            passthroughParameters.Add(new ReportParameter("CurrentUTCTime", reportEndDate.ToShortDateString()));
                            passthroughParameters.Add(new ReportParameter("DateRange", string.Format("{0} - {1}", reportStartDate.ToShortDateString(), reportEndDate.ToShortDateString())));
                            passthroughParameters.Add(new ReportParameter("UTCStartTime", reportStartDate.ToString()));
                            passthroughParameters.Add(new ReportParameter("UTCEndTime", reportEndDate.ToString()));

                            this.reportViewer.LocalReport.SetParameters(passthroughParameters);


                            // Forces the viewer's handle to exist before RefreshReport when the
                            // control has not been shown yet.
                            if (!this.reportViewer.IsHandleCreated && !this.reportViewer.Created)
                            {
                                this.reportViewer.CreateControl();
                            }

                            this.reportViewer.RefreshReport();
                            this.reportViewer.LocalReport.DisplayName = "Web Application Summary";

                            State = UIState.Rendered;

                        }
                        catch (Exception exception)
                        {
                            Messaging.ShowError(ParentForm, "An error occurred while refreshing the report.\r\nError: " + exception.Message);
                            // After a rendering failure the state returns to ParmsNeeded so the
                            // user can adjust the filters and run the report again.
                            State = UIState.ParmsNeeded;
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Cancels every drill-through, so links in this report never open another report. It also
        /// raises the root logger's console trace level to verbose and logs the requested path.
        /// </summary>
        protected override void reportViewer_Drillthrough (object sender, Microsoft.Reporting.WinForms.DrillthroughEventArgs e)
        {
            using (Log.DebugCall())
            {
                e.Cancel = true;
                BBS.TracerX.Logger.Root.ConsoleTraceLevel = TraceLevel.Verbose;

                Log.Debug("e.ReportPath = ", e.ReportPath);
            }
        }

        /// <summary>
        /// Disposes designer components only on an explicit dispose, then defers to the base
        /// control.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout. It hides the inherited sample size, instance, server and page controls,
        /// shows the web application combo, and adds three option checkboxes. SetChildIndex calls
        /// with 0 reorder the filter panel's z-order, with the last call ending frontmost.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WebApplicationSummary));
            this.chkSiteCollectionData = new System.Windows.Forms.CheckBox();
            this.chkSiteCollectionSummary = new System.Windows.Forms.CheckBox();
            this.chkContentDatabase = new System.Windows.Forms.CheckBox();
            this.panel1.SuspendLayout();
            this.filterPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Size = new System.Drawing.Size(752, 199);
            // 
            // reportViewer
            // 
            this.reportViewer.LocalReport.EnableExternalImages = true;
            this.reportViewer.LocalReport.EnableHyperlinks = true;
            this.reportViewer.Size = new System.Drawing.Size(752, 405);
            // 
            // filterPanel
            // 
            this.filterPanel.Controls.Add(this.chkContentDatabase);
            this.filterPanel.Controls.Add(this.chkSiteCollectionSummary);
            this.filterPanel.Controls.Add(this.chkSiteCollectionData);
            this.filterPanel.Size = new System.Drawing.Size(752, 199);
            this.filterPanel.Controls.SetChildIndex(this.siteCollectionCombo, 0);
            this.filterPanel.Controls.SetChildIndex(this.siteCollectionLabel, 0);
            this.filterPanel.Controls.SetChildIndex(this.webApplicationCombo, 0);
            this.filterPanel.Controls.SetChildIndex(this.webApplicationLabel, 0);
            this.filterPanel.Controls.SetChildIndex(this.chkSiteCollectionData, 0);
            this.filterPanel.Controls.SetChildIndex(this.instanceLabel, 0);
            this.filterPanel.Controls.SetChildIndex(this.serverCombo, 0);
            this.filterPanel.Controls.SetChildIndex(this.farmsLabel, 0);
            this.filterPanel.Controls.SetChildIndex(this.periodLabel, 0);
            this.filterPanel.Controls.SetChildIndex(this.sampleLabel, 0);
            this.filterPanel.Controls.SetChildIndex(this.periodCombo, 0);
            this.filterPanel.Controls.SetChildIndex(this.sampleSizeCombo, 0);
            this.filterPanel.Controls.SetChildIndex(this.farmsComboBox, 0);
            this.filterPanel.Controls.SetChildIndex(this.rangeInfoLabel, 0);
            this.filterPanel.Controls.SetChildIndex(this.rangeLabel, 0);
            this.filterPanel.Controls.SetChildIndex(this.pageLabel, 0);
            this.filterPanel.Controls.SetChildIndex(this.pageCombo, 0);
            this.filterPanel.Controls.SetChildIndex(this.chkSiteCollectionSummary, 0);
            this.filterPanel.Controls.SetChildIndex(this.chkContentDatabase, 0);
            // 
            // farmsLabel
            // 
            this.farmsLabel.Location = new System.Drawing.Point(10, 10);
            // 
            // periodLabel
            // 
            this.periodLabel.Location = new System.Drawing.Point(10, 65);
            // 
            // sampleLabel
            // 
            this.sampleLabel.Location = new System.Drawing.Point(425, 91);
            this.sampleLabel.Visible = false;
            // 
            // instanceLabel
            // 
            this.instanceLabel.Location = new System.Drawing.Point(311, 64);
            this.instanceLabel.Visible = false;
            // 
            // periodCombo
            // 
            this.periodCombo.Location = new System.Drawing.Point(102, 62);
            this.periodCombo.Size = new System.Drawing.Size(343, 21);
            // 
            // sampleSizeCombo
            // 
            this.sampleSizeCombo.Location = new System.Drawing.Point(476, 88);
            this.sampleSizeCombo.Visible = false;
            // 
            // serverCombo
            // 
            this.serverCombo.Location = new System.Drawing.Point(403, 61);
            this.serverCombo.Size = new System.Drawing.Size(343, 21);
            this.serverCombo.TabIndex = 1;
            this.serverCombo.Visible = false;
            // 
            // farmsComboBox
            // 
            this.farmsComboBox.Location = new System.Drawing.Point(102, 7);
            this.farmsComboBox.Size = new System.Drawing.Size(343, 21);
            this.farmsComboBox.TabIndex = 0;
            // 
            // reportInstructionsControl
            // 
            this.reportInstructionsControl.ReportDescription = "The Web Application Summary reports shows a snapshot of a web application includin" +
                "g content and content database information.";
            this.reportInstructionsControl.ReportInstructions = resources.GetString("reportInstructionsControl.ReportInstructions");
            this.reportInstructionsControl.ReportTitle = "Web Application Summary";
            this.reportInstructionsControl.Size = new System.Drawing.Size(752, 405);
            // 
            // rangeLabel
            // 
            this.rangeLabel.Location = new System.Drawing.Point(102, 88);
            this.rangeLabel.Size = new System.Drawing.Size(343, 21);
            // 
            // rangeInfoLabel
            // 
            this.rangeInfoLabel.Location = new System.Drawing.Point(10, 92);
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
            // webApplicationLabel
            // 
            this.webApplicationLabel.Location = new System.Drawing.Point(10, 37);
            this.webApplicationLabel.Visible = true;
            // 
            // webApplicationCombo
            // 
            this.webApplicationCombo.Location = new System.Drawing.Point(102, 34);
            this.webApplicationCombo.Size = new System.Drawing.Size(343, 21);
            this.webApplicationCombo.Visible = true;
            // 
            // chkSiteCollectionData
            // 
            this.chkSiteCollectionData.AutoSize = true;
            this.chkSiteCollectionData.Location = new System.Drawing.Point(102, 113);
            this.chkSiteCollectionData.Name = "chkSiteCollectionData";
            this.chkSiteCollectionData.Size = new System.Drawing.Size(149, 17);
            this.chkSiteCollectionData.TabIndex = 32;
            this.chkSiteCollectionData.Text = "Show Site Collection Data";
            this.chkSiteCollectionData.UseVisualStyleBackColor = true;
            // 
            // chkSiteCollectionSummary
            // 
            this.chkSiteCollectionSummary.AutoSize = true;
            this.chkSiteCollectionSummary.Location = new System.Drawing.Point(276, 114);
            this.chkSiteCollectionSummary.Name = "chkSiteCollectionSummary";
            this.chkSiteCollectionSummary.Size = new System.Drawing.Size(169, 17);
            this.chkSiteCollectionSummary.TabIndex = 33;
            this.chkSiteCollectionSummary.Text = "Show Site Collection Summary";
            this.chkSiteCollectionSummary.UseVisualStyleBackColor = true;
            this.chkSiteCollectionSummary.Visible = false;
            // 
            // chkContentDatabase
            // 
            this.chkContentDatabase.AutoSize = true;
            this.chkContentDatabase.Location = new System.Drawing.Point(102, 136);
            this.chkContentDatabase.Name = "chkContentDatabase";
            this.chkContentDatabase.Size = new System.Drawing.Size(168, 17);
            this.chkContentDatabase.TabIndex = 34;
            this.chkContentDatabase.Text = "Show Content Database Data";
            this.chkContentDatabase.UseVisualStyleBackColor = true;
            // 
            // WebApplicationSummary
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.Name = "WebApplicationSummary";
            this.ReportType = Melretro.SharePoint.DiagnosticManager.ManagementConsole.ReportTypes.WebApplicationSummary;
            this.panel1.ResumeLayout(false);
            this.filterPanel.ResumeLayout(false);
            this.filterPanel.PerformLayout();
            this.ResumeLayout(false);

        }
    }
}
