/*
 * Builds the farm summary report for one chosen farm. The base report control runs a background
 * worker: DoWork fetches a farm overview and a server data set for the selected farm and date
 * range, plus the farm's instances. The completion handler then loads an embedded report
 * definition, binds the two tables and passes overview values in as report parameters.
 * SetReportParameters has to run before the worker starts, because it fills _farmID and _farmName,
 * which both DoWork and the completion handler read. InitReport can preselect a farm and server
 * from drillthrough parameters and start the report straight away.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;

using Microsoft.Reporting.WinForms;

using BBS.TracerX;

using Melretro.SharePoint.DiagnosticManager.CoreServices;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Objects;
using Melretro.SharePoint.DiagnosticManager.ManagementConsole.ServerAPI;

namespace Melretro.SharePoint.DiagnosticManager.ManagementConsole
{
    /// <summary>
    /// Report control for a single farm; the designer code below hides most inherited filter
    /// controls and keeps the farm selector.
    /// </summary>
    public class FarmSummary : ReportControl
    {
        private static readonly Logger Log = Logger.GetLogger("FarmSummary");

        /// <summary>
        /// Filled by DoWork on the worker thread and read by the completion handler on the UI
        /// thread, so they hold the results of the latest run only.
        /// </summary>
        DataSet _serverDataSet;
        DataSet _farmInstances;
        SPFarmOverview _farmOverview;
        /// <summary>
        /// Stays -1 until SetReportParameters first runs; after that 0 means no farm was chosen.
        /// </summary>
        private int _farmID = -1;
        private string _farmName = "";
        private DateTime _startDate = DateTime.Now;
        private DateTime _endDate = DateTime.Now;
        
        /// <summary>
        /// Cleared and rebuilt on each successful completion; the capacity of 1 is only the
        /// starting size.
        /// </summary>
        List<ReportParameter> passthroughParameters = new List<ReportParameter>(1);
        
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;


        public FarmSummary()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();
        }
                
        public override void InitReport()
        {
            // Remains -1 when there is no ServerID parameter or it fails to convert, so no server
            // is matched below.
            int intServerID = -1;
            string message;
            bool refreshReport = false;
            base.InitReport();
            InitializeReportViewer();
            this.ReportType = ReportTypes.FarmSummary;

            // Without drillthrough arguments only the base setup runs and the combos keep their
            // defaults.
            if (drillThroughArguments == null)
                return;

            if (drillthroughParams.ContainsKey("ServerID"))
            {
                try
                {
                    // Only the first value of the ServerID parameter is used; conversion errors
                    // are swallowed and leave -1 in place.
                    string sectionID = Convert.ToString(drillthroughParams["ServerID"][0]);
                    intServerID = Convert.ToInt32(sectionID);
                }
                catch
                {
                }
            }

            if (drillthroughParams.ContainsKey("FarmID"))
            {
                string farmID;
                try
                {
                    farmID = Convert.ToString(drillthroughParams["FarmID"][0]);
                    // The farm is selected before the server search below runs; a bad FarmID is
                    // ignored silently.
                    SelectFarm(Convert.ToInt32(farmID));
                }
                catch
                {
                }
            }

            // Skips the serverSelectOne placeholder; for example, a ServerID of "7" selects the
            // item whose Value is 7 and marks the report to run.
            foreach (ValueListItem<int> item in serverCombo.Items)
            {
                if (item != serverSelectOne && item.Value == intServerID)
                {
                    this.serverCombo.SelectedItem = item;
                    refreshReport = true;
                    break;
                }
            }

            if (intServerID == -1)
            {
                this.serverCombo.SelectedItem = 0;
            }

            if (refreshReport)
            {
                // Runs only when a drillthrough server was matched, so a farm-only drillthrough
                // waits for the user to click Run Report.
                RunReport(true);
            }
        }


        public override bool CanRunReport(out string message)
        {
            message = string.Empty;
            // Index 0 is the placeholder entry of the farm combo, so a run is refused and the
            // message is shown instead.
            if (farmsComboBox.SelectedIndex == 0)
            {
                message = "A farm must be selected to generate this report.";
                return false;
            }

            return true;
        }

        public override Dictionary<string, object> GetReportParmeters()
        {
            // Cleared first because Dictionary.Add throws on a duplicate key, so repeated calls
            // would fail otherwise; UTCOffset is then dropped from whatever the base method added.
            reportParameters.Clear();
            SetReportParameters();

            if (reportParameters.ContainsKey("UTCOffset"))
            {
                reportParameters.Remove("UTCOffset");
            }

            return reportParameters;

        }

        protected override void SetReportParameters()
        {
            base.SetReportParameters();

            ValueListItem<int> selectedFarm = (ValueListItem<int>)farmsComboBox.SelectedItem;
            ValueListItem<int> selectedServerValue = (ValueListItem<int>)serverCombo.SelectedItem;

            // A null selection or the placeholder gives farm 0 and the "<All Farms>" label, though
            // CanRunReport already blocks index 0.
            if (selectedFarm == null || farmsComboBox.SelectedIndex == 0)
            {
                _farmID = 0;
                _farmName = "<All Farms>";
            }
            else
            {
                _farmID = selectedFarm.Value;
                _farmName = selectedFarm.DisplayString;
            }

            reportParameters.Add("FarmID", _farmID);
            reportParameters.Add("FarmName", _farmName);

            // Only the first date range is used; the quoted separators make the dashes and colons
            // literal, so the text stays year-month-day hour:minute:second whatever the culture.
            reportParameters.Add("rsStart", reportData.dateRanges[0].UtcStart.ToLocalTime().ToString("yyyy'-'MM'-'dd HH':'mm':'ss"));
            reportParameters.Add("rsEnd", reportData.dateRanges[0].UtcEnd.ToLocalTime().ToString("yyyy'-'MM'-'dd HH':'mm':'ss"));

        }

        protected override void bgWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // The name is set only when unset, because a thread's name can be assigned just once.
            if (System.Threading.Thread.CurrentThread.Name == null)
            {
                System.Threading.Thread.CurrentThread.Name = "ReportControlWorker";
            }

            using (Log.DebugCall())
            {
                // Passes the first range's UTC bounds and offset; the out arguments fill the
                // overview and server data set that the completion handler reads.
                API.RemoteControl.Report_FarmSummary(_farmID, reportData.dateRanges[0].UtcStart, reportData.dateRanges[0].UtcEnd, reportData.dateRanges[0].UtcOffset,
                    out _farmOverview, out _serverDataSet);

                _startDate = DateTime.Now.ToUniversalTime();
                _farmInstances = API.RemoteControl.Report_GetFarmInstances(_farmID);
            }
        }

        protected override void bgWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            using (Log.DebugCall())
            {
                Log.Debug("(reportData.bgWorker == sender) = ", reportData.bgWorker == sender);
                // Completions from a worker other than the current one are ignored, so a
                // superseded run cannot overwrite the viewer.
                if (reportData.bgWorker == sender)
                {
                    if (reportData.cancelled)
                    {
                        Log.Debug("reportData.cancelled = true.");
                        return;
                    }
                    if (e.Error != null)
                    {
                        // A SqlException mentioning msxmlsql.dll gets a message naming that known
                        // problem; every other error gets a generic message.
                        if (e.Error.GetType() == typeof(System.Data.SqlClient.SqlException) && e.Error.Message.ToLower().Contains("msxmlsql.dll"))
                        {
                            string message = "An error occurred while retrieving data for the report.  It may be due to the problem described by the article available at http://support.microsoft.com/Default.aspx?kbid=918767\r\n\r\nError: " + e.Error.Message;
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
                            // Reset clears the previous definition before the embedded one is
                            // loaded, and hyperlinks are enabled again afterwards.
                            reportViewer.Reset();
                            reportViewer.LocalReport.EnableHyperlinks = true;

                            // The resource name must match the embedded report definition exactly,
                            // or no definition is loaded and the catch below reports the failure.
                            using (System.IO.Stream customReportDefinition = GetType().Assembly.GetManifestResourceStream("Melretro.SharePoint.DiagnosticManager.ManagementConsole.Reports.ReportDefinitions.FarmSummary.rdl"))
                            {
                                reportViewer.LocalReport.LoadReportDefinition(customReportDefinition);
                            }
                            ReportDataSource rds1 = new ReportDataSource();
                            // The data source names must match the data set names used in the
                            // report definition.
                            rds1.Name = "spGetFarmSummary";
                            rds1.Value = _serverDataSet.Tables[0].DefaultView;

                            ReportDataSource rds2 = new ReportDataSource();
                            rds2.Name = "FarmInstances";
                            rds2.Value = _farmInstances.Tables[0].DefaultView;

                            reportViewer.LocalReport.DataSources.Clear();
                            reportViewer.LocalReport.DataSources.Add(rds1);
                            reportViewer.LocalReport.DataSources.Add(rds2);

                            passthroughParameters.Clear();
                            passthroughParameters.Add(new ReportParameter("FarmName", _farmName));
                            passthroughParameters.Add(new ReportParameter("FarmID", _farmID.ToString()));
                            // The start time is local time, formatted with the current culture's
                            // default format.
                            passthroughParameters.Add(new ReportParameter("executionStart", DateTime.Now.ToString()));
                            passthroughParameters.Add(new ReportParameter("InstAndServerNameMatch", Globals.csInstAndServerNameMatch));
                            if (_farmOverview == null)
                            {
                                // With no overview, placeholders are passed so the report still
                                // renders with status 0 and N/A for version and build. The WFE
                                // count goes in as "TotalWfes", as in the other branch.
                                passthroughParameters.Add(new ReportParameter("Status", "0"));
                                passthroughParameters.Add(new ReportParameter("SharePointVersion", "N/A"));
                                passthroughParameters.Add(new ReportParameter("SharePointBuild", "N/A"));
                                passthroughParameters.Add(new ReportParameter("TotalServers", "0"));
                                passthroughParameters.Add(new ReportParameter("TotalWfes", "0"));
                            }
                            else
                            {
                                // The farm state enum is passed as its integer value; the version
                                // text joins the product and the version with a space.
                                passthroughParameters.Add(new ReportParameter("Status", ((int)_farmOverview.farmState).ToString()));
                                passthroughParameters.Add(new ReportParameter("SharePointVersion", _farmOverview.sharePointProduct + " " + _farmOverview.sharePointVersion));
                                passthroughParameters.Add(new ReportParameter("SharePointBuild", _farmOverview.sharePointBuild));
                                passthroughParameters.Add(new ReportParameter("TotalServers", _farmOverview.servers_Total.ToString()));
                                passthroughParameters.Add(new ReportParameter("TotalWfes", _farmOverview.servers_WFE.ToString()));
                            }

                            reportViewer.LocalReport.SetParameters(passthroughParameters);

                            // Creates the viewer's handle when the control has not yet been shown,
                            // so RefreshReport can render.
                            if (!reportViewer.IsHandleCreated && !reportViewer.Created)
                            {
                                reportViewer.CreateControl();
                            }

                            reportViewer.RefreshReport();

                            reportViewer.LocalReport.DisplayName = "Farm Summary";

                            State = UIState.Rendered;
                        }
                        catch (Exception exc)
                        {
                            // Any error while binding or rendering returns the control to
                            // ParmsNeeded, so the user can change the selection and run the report
                            // again.
                            Messaging.ShowError(this.ParentForm, "An error occurred while refreshing the report.\r\nError: " + Statics.GetCombinedExceptionText(exc));
                            State = UIState.ParmsNeeded;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Cancels every drillthrough, so the viewer never navigates; it only raises the root
        /// console trace level to verbose and logs the requested report path.
        /// </summary>
        protected override void reportViewer_Drillthrough(object sender, DrillthroughEventArgs e)
        {
            using (Log.DebugCall())
            {
                e.Cancel = true;
                Logger.Root.ConsoleTraceLevel = TraceLevel.Verbose;
                Log.Debug("e.ReportPath = ", e.ReportPath);
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Disposes the designer container only when called from Dispose rather than a
            // finalizer, then lets the base class release the rest.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer setup that hides the period, sample, instance, server, range and page controls
        /// and places the farm combo at the top left of the filter panel.
        /// </summary>
        private void InitializeComponent()
        {
            this.panel1.SuspendLayout();
            this.filterPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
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
            this.filterPanel.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.filterPanel.Size = new System.Drawing.Size(752, 73);
            // 
            // farmsLabel
            // 
            this.farmsLabel.Location = new System.Drawing.Point(10, 10);
            // 
            // periodLabel
            // 
            this.periodLabel.Location = new System.Drawing.Point(27, 68);
            this.periodLabel.Visible = false;
            // 
            // sampleLabel
            // 
            this.sampleLabel.Location = new System.Drawing.Point(292, 68);
            this.sampleLabel.Visible = false;
            // 
            // instanceLabel
            // 
            this.instanceLabel.Location = new System.Drawing.Point(161, 133);
            this.instanceLabel.Visible = false;
            // 
            // periodCombo
            // 
            this.periodCombo.Location = new System.Drawing.Point(583, 106);
            this.periodCombo.Visible = false;
            // 
            // sampleSizeCombo
            // 
            this.sampleSizeCombo.Location = new System.Drawing.Point(343, 65);
            this.sampleSizeCombo.Visible = false;
            // 
            // serverCombo
            // 
            this.serverCombo.Location = new System.Drawing.Point(506, 57);
            this.serverCombo.Visible = false;
            // 
            // farmsComboBox
            // 
            this.farmsComboBox.Location = new System.Drawing.Point(52, 7);
            this.farmsComboBox.Size = new System.Drawing.Size(300, 21);
            this.farmsComboBox.TabIndex = 1;
            // 
            // reportInstructionsControl
            // 
            this.reportInstructionsControl.ReportDescription = "The Farm Summary report provides an overview of the configuration and health for a" +
                " specific SharePoint farm, including its configuration, status, servers and SQL" +
                " Server instances.";
            this.reportInstructionsControl.ReportInstructions = "1. Select a SharePoint farm for which you would like to report.\r\n2. Click Run Report" +
                ".";
            this.reportInstructionsControl.ReportTitle = "Farm Summary";
            this.reportInstructionsControl.Size = new System.Drawing.Size(752, 531);
            // 
            // rangeLabel
            // 
            this.rangeLabel.Location = new System.Drawing.Point(75, 93);
            this.rangeLabel.Visible = false;
            // 
            // rangeInfoLabel
            // 
            this.rangeInfoLabel.Location = new System.Drawing.Point(27, 97);
            this.rangeInfoLabel.Visible = false;
            // 
            // pageCombo
            // 
            this.pageCombo.Location = new System.Drawing.Point(343, 90);
            this.pageCombo.Visible = false;
            // 
            // pageLabel
            // 
            this.pageLabel.Location = new System.Drawing.Point(297, 93);
            this.pageLabel.Visible = false;
            // 
            // webApplicationLabel
            // 
            this.webApplicationLabel.Location = new System.Drawing.Point(244, 114);
            // 
            // webApplicationCombo
            // 
            this.webApplicationCombo.Location = new System.Drawing.Point(343, 111);
            // 
            // siteCollectionLabel
            // 
            this.siteCollectionLabel.Location = new System.Drawing.Point(376, 136);
            // 
            // siteCollectionCombo
            // 
            this.siteCollectionCombo.Location = new System.Drawing.Point(475, 133);
            // 
            // hourlyPeriodCombo
            // 
            this.hourlyPeriodCombo.Location = new System.Drawing.Point(75, 65);
            // 
            // FarmSummary
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.Name = "FarmSummary";
            this.ReportType = Melretro.SharePoint.DiagnosticManager.ManagementConsole.ReportTypes.FarmSummary;
            this.panel1.ResumeLayout(false);
            this.filterPanel.ResumeLayout(false);
            this.filterPanel.PerformLayout();
            this.ResumeLayout(false);

        }
    }
}
