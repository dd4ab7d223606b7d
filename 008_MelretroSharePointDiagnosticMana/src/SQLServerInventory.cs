/*
 * Shows an inventory of SQL Server instances, databases and data files for one chosen SharePoint
 * farm as a local report inside a shared report control. InitReport prepares the viewer. When the
 * control is opened by drill-through, InitReport reads the FarmID and ServerID arguments,
 * preselects them and may start a run straight away. Before a run, CanRunReport insists on a farm,
 * and SetReportParameters copies that farm's ID and display name into fields. bgWorker_DoWork then
 * uses the ID to fetch four DataSets from the remote API, and bgWorker_RunWorkerCompleted binds
 * each one's first table to the embedded report definition. The farm fields and DataSets are the
 * state shared between these steps, so parameters must be set before the worker starts.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

using Melretro.SharePoint.DiagnosticManager.ManagementConsole.ServerAPI;

using Microsoft.Reporting.WinForms;

using BBS.TracerX;

using Melretro.SharePoint.DiagnosticManager.CoreServices;

namespace Melretro.SharePoint.DiagnosticManager.ManagementConsole
{
    public class SQLServerInventory : ReportControl
    {
        private static readonly Logger Log = Logger.GetLogger("SQLServerInventoryReport");
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Rebuilt on every render with four parameters and handed to the viewer. The capacity of 1
        /// is only a starting size.
        /// </summary>
        private List<ReportParameter> passthroughParameters = new List<ReportParameter>(1);
        /// <summary>
        /// Holds -1 until SetReportParameters runs. After that it is 0 when no farm is chosen,
        /// otherwise the selected farm item's value.
        /// </summary>
        private Int32 _farmID = -1;
        private String _farmName = "";
        /// <summary>
        /// Captured once when the control is built and only written to the trace log by the worker.
        /// </summary>
        private DateTime _currentDateUTC = DateTime.UtcNow;
        private DateTime _startDate = DateTime.Now;
        private DateTime _endDate = DateTime.Now;
        /// <summary>
        /// These four DataSets are filled by bgWorker_DoWork and read by the completion handler,
        /// which indexes Tables[0] on each.
        /// </summary>
        private DataSet _farmInstances = null;
        private DataSet _farmDatabases = null;
        private DataSet _webAppContentDatabase = null;
        private DataSet _databaseFiles = null;

        public SQLServerInventory()
        {
            InitializeComponent();
        }

        public override void InitReport()
        {
            base.InitReport();
            InitializeReportViewer();
            ReportType = ReportTypes.SQLServerInventoryReport;
            //Check to see if we were triggered by drilling through
            if (drillThroughArguments == null)
                return;

            //Set the server and farm if we can...
            int ServerID = -1;
            // Becomes true only when a non-placeholder server item matches the ServerID argument.
            bool doProceeed = false;

            if (drillthroughParams.ContainsKey("ServerID"))
            {
                // A missing or unparsable argument is swallowed, so ServerID stays -1.
                try
                {
                    string serverIDString = Convert.ToString(drillthroughParams["ServerID"][0]);
                    ServerID = Convert.ToInt32(serverIDString);
                }
                catch { }
            }
            if (drillthroughParams.ContainsKey("FarmID"))
            {
                try
                {
                    String farmIDString = Convert.ToString(drillthroughParams["FarmID"][0]);
                    // A parse failure here is ignored, leaving the farm selection unchanged.
                    SelectFarm(Convert.ToInt32(farmIDString));
                }
                catch { }
            }

            //Locate server combo item.  If found, mark selected and mark that we're goign to run.
            foreach (ValueListItem<int> c in serverCombo.Items)
            {
                // Skips the placeholder item. For example, ServerID 7 selects the item whose Value
                // is 7, and the loop stops there.
                if (c != serverSelectOne && c.Value == ServerID)
                {
                    serverCombo.SelectedItem = c;
                    doProceeed = true;
                    break;
                }
            }

            //Clear selection if no server was passed in
            if (ServerID == -1)
                serverCombo.SelectedItem = (int)0;

            // A drill-through that carries only FarmID selects the farm but does not run the
            // report, because no server item matched.
            if (doProceeed)
                this.RunReport(true);
        }

        public override bool CanRunReport(out string message)
        {
            message = String.Empty;

            // any checks you want to do before running the report, set message to instances are selected properly
            if (farmsComboBox.SelectedIndex == 0)
            {
                // Index 0 of the farm list is treated as no farm selected.
                message = "A farm must be selected to generate this report.";
                return false;
            }

            return true;
        }

        public override Dictionary<string, object> GetReportParmeters()
        {
            // Clearing first matters because Dictionary.Add throws on a key that already exists,
            // and this method may be called again.
            reportParameters.Clear();
            SetReportParameters();
            // This report does not expect a UTCOffset parameter, so remove it
            if (reportParameters.ContainsKey("UTCOffset"))
            {
                reportParameters.Remove("UTCOffset");
            }
            return reportParameters;
        }

        protected override void SetReportParameters()
        {
            base.SetReportParameters();

            ValueListItem<int> farmItem = (ValueListItem<int>)farmsComboBox.SelectedItem;
            ValueListItem<int> serverItem = (ValueListItem<int>)serverCombo.SelectedItem;

            // With no item selected, or the first entry chosen, the farm falls back to ID 0 and
            // the name "<All Farms>".
            if ((farmItem == null) || (farmsComboBox.SelectedIndex == 0))
            {
                _farmID = 0;
                _farmName = "<All Farms>";
            }
            else
            {
                _farmID = farmItem.Value;
                _farmName = farmItem.DisplayString;
            }

            reportParameters.Add("FarmID", _farmID);
            reportParameters.Add("FarmName", _farmName);
           
        }

        protected override void bgWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Thread.Name can be assigned only once, so the name is set only while the thread is
            // still unnamed.
            if (Thread.CurrentThread.Name == null)
                Thread.CurrentThread.Name = "ReportControlWorker";
            using (Log.InfoCall())
            {
                Globals.TraceLog.InfoFormat("DoWork: FarmID {0} CurrentDateUTC {1}", _farmID, _currentDateUTC);


                // Create DataSets for this report
                _farmInstances = ServerAPI.API.RemoteControl.Report_GetFarmInstances(_farmID);
                // The four remote calls run one after another with the same farm ID. Any exception
                // ends up in e.Error for the completion handler.
                _farmDatabases = ServerAPI.API.RemoteControl.Report_GetFarmDatabases(_farmID);
                _webAppContentDatabase = ServerAPI.API.RemoteControl.Report_GetWebAppContentDatabaseByFarmID(_farmID);
                _databaseFiles = ServerAPI.API.RemoteControl.Report_GetFarmDatabaseDataFiles(_farmID);

                LogTable("Report_GetFarmInstances", _farmInstances);
                LogTable("Report_GetFarmDatabases", _farmDatabases);
                LogTable("Report_GetWebAppContentDatabaseByFarmID", _webAppContentDatabase);
                LogTable("Report_GetFarmDatabaseDataFiles", _databaseFiles);
            }
        }

        private void LogTable(string name, DataSet dataset)
        {
            // Prints "None" for the column and row counts when a DataSet has no tables, instead of
            // indexing Tables[0].
            Globals.TraceLog.InfoFormat("Name: {0} Tables: {1} Table0Columns: {2} Table0Rows: {3}", name, dataset.Tables.Count, dataset.Tables.Count == 0 ? "None" : dataset.Tables[0].Columns.Count.ToString(), dataset.Tables.Count == 0 ? "None" : dataset.Tables[0].Rows.Count.ToString());
        }

        protected override void bgWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            using (Log.DebugCall())
            {
                Log.Debug("(reportData.bgWorker == sender) = ", (reportData.bgWorker == sender));
                // Completions from any other worker are ignored.
                if (reportData.bgWorker == sender)
                { // if this event is coming from our asynchonous DoWork handler...
                    // A cancelled run returns here without showing a message or changing the UI
                    // state.
                    if (reportData.cancelled)
                    { // if we cancelled this task...
                        Log.Debug("reportData.cancelled = true.");
                        return; // don't proceed
                    }

                    if (e.Error != null)
                    {
                        if (e.Error.GetType() == typeof(System.Data.SqlClient.SqlException))
                        {
                            // Lower-casing the message makes this text match case-insensitive.
                            // Only SQL errors that name this library get the longer explanation.
                            if (e.Error.Message.ToLower().Contains("msxmlsql.dll"))
                            {
                                // The Hotfix to install to resolve this error is apparently distributed by phone, so let the user know that
                                string message = @"An error occurred while retrieving data for the report.  It may be due to the problem described by the article available at http://support.microsoft.com/Default.aspx?kbid=918767" +
                                                 "\r\n" + "\r\n" + @"Error: " + e.Error.Message;
                                Log.Error("Showing message box: ", message);
                                Messaging.ShowError(message);
                            }
                            else
                            {
                                Messaging.ShowError(this, @"An error occurred while retrieving data for the report.  ");
                            }
                        }
                        else
                        {
                            Messaging.ShowError(this, @"An error occurred while retrieving data for the report.  ");
                        }
                        // Every data-retrieval error ends with the NoDataAcquired state.
                        this.State = ReportControl.UIState.NoDataAcquired;
                    }
                    else
                    {
                        Globals.TraceLog.InfoFormat("Have Data - rendering report");
                        try
                        {
                            // can clear the reportViewer entirely if it makes things simpler
                            // but then need to make sure the toolbar is reverted back for each report
                            reportViewer.Reset();

                            // Reset discards the LocalReport settings, so hyperlinks must be
                            // enabled again after it even though InitializeComponent sets them.
                            reportViewer.LocalReport.EnableHyperlinks = true;

                            //Load report definition
                            Globals.TraceLog.InfoFormat("Loading report stream!");
                            // The resource name must match the embedded definition's full manifest
                            // name. Any failure while loading is caught below.
                            using (Stream stream = this.GetType().Assembly.GetManifestResourceStream("Melretro.SharePoint.DiagnosticManager.ManagementConsole.Reports.ReportDefinitions.SQLServerInventory.rdl"))
                            {
                                reportViewer.LocalReport.LoadReportDefinition(stream);
                            }
                            Globals.TraceLog.InfoFormat("Loaded report stream!");

                            ReportDataSource rds = new ReportDataSource();
                            // Each data source name must match a dataset name in the report
                            // definition, or the report cannot bind that table.
                            rds.Name = "FarmInstances";
                            rds.Value = _farmInstances.Tables[0].DefaultView;
                            ReportDataSource rds1 = new ReportDataSource();
                            rds1.Name = "FarmDatabases";
                            rds1.Value = _farmDatabases.Tables[0].DefaultView;
                            ReportDataSource rds2 = new ReportDataSource();
                            rds2.Name = "WebAppDatabaseContent";
                            rds2.Value = _webAppContentDatabase.Tables[0].DefaultView;
                            ReportDataSource rds3 = new ReportDataSource();
                            rds3.Name = "DatabaseFiles";
                            rds3.Value = _databaseFiles.Tables[0].DefaultView;

                            // Clearing first stops a re-run from adding a second copy of each data
                            // source.
                            reportViewer.LocalReport.DataSources.Clear();
                            reportViewer.LocalReport.DataSources.Add(rds);
                            reportViewer.LocalReport.DataSources.Add(rds1);
                            reportViewer.LocalReport.DataSources.Add(rds2);
                            reportViewer.LocalReport.DataSources.Add(rds3);

                            passthroughParameters.Clear();
                            // ReportParameter takes string values, so the ID and the start time
                            // are converted to text here. Each name must be declared in the
                            // definition.
                            passthroughParameters.Add(new ReportParameter("FarmName", _farmName));
                            passthroughParameters.Add(new ReportParameter("FarmID", _farmID.ToString()));
                            passthroughParameters.Add(new ReportParameter("executionStart", DateTime.Now.ToString()));
                            passthroughParameters.Add(new ReportParameter("InstAndServerNameMatch", Globals.csInstAndServerNameMatch));
                            foreach (ReportParameter param in passthroughParameters)
                            {
                                // Only the first value of each parameter is logged.
                                Globals.TraceLog.InfoFormat("Parameter: Name: {0}  Value: {1}", param.Name, param.Values[0]);
                            }
                            reportViewer.LocalReport.SetParameters(passthroughParameters);
                            if (!reportViewer.IsHandleCreated && !reportViewer.Created) // hack to make sure RefreshReport doesnt cause an exception
                                reportViewer.CreateControl();
                            reportViewer.RefreshReport();
                            reportViewer.LocalReport.DisplayName = "SQL Server Inventory";

                            this.State = ReportControl.UIState.Rendered;
                        }
                        catch (Exception exception)
                        {
                            string errMsg = @"An error occurred while refreshing the report." + "\r\nError: " + Statics.GetCombinedExceptionText(exception);
                            Messaging.ShowError(this.ParentForm, errMsg);
                            Globals.TraceLog.ErrorFormat(errMsg);
                            // A rendering failure returns the control to ParmsNeeded, unlike a
                            // data failure, which sets NoDataAcquired.
                            this.State = ReportControl.UIState.ParmsNeeded;
                        }
                    }
                }
            }
        }

        protected override void reportViewer_Drillthrough(object sender, DrillthroughEventArgs e)
        {
            Logger log = Log;
            using (log.DebugCall())
            {
                // Cancelling keeps the viewer from navigating to another report. The handler only
                // raises console tracing and logs the requested path.
                e.Cancel = true;
                Logger.Root.ConsoleTraceLevel = BBS.TracerX.TraceLevel.Verbose;

                Log.Debug("e.ReportPath = ", e.ReportPath);
            }
        }


        protected override void Dispose(bool disposing)
        {
            // components is disposed only on an explicit dispose and only when it exists, before
            // the base class releases its own resources.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Required Designer Code
        /// <summary>
        /// Hides the period, sample, instance, server, range and page controls, so only the farm
        /// picker is shown. serverCombo stays hidden but is still set during drill-through.
        /// </summary>
        private void InitializeComponent()
        {
            panel1.SuspendLayout();
            filterPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            panel1.Size = new Size(752, 94);
            // 
            // reportViewer
            // 
            this.reportViewer.LocalReport.EnableExternalImages = true;
            this.reportViewer.LocalReport.EnableHyperlinks = true;
            this.reportViewer.Size = new Size(752, 510);
            // 
            // filterPanel
            // 
            filterPanel.Size = new Size(752, 94);
            // 
            // farmsLabel
            // 
            farmsLabel.Location = new Point(10, 10);
            // 
            // periodLabel
            // 
            periodLabel.Visible = false;
            // 
            // sampleLabel
            // 
            sampleLabel.Visible = false;
            // 
            // instanceLabel
            // 
            instanceLabel.Visible = false;
            // 
            // periodCombo
            // 
            periodCombo.Visible = false;
            // 
            // sampleSizeCombo
            // 
            sampleSizeCombo.Visible = false;
            // 
            // serverCombo
            // 
            serverCombo.Visible = false;
            // 
            // farmsComboBox
            // 
            farmsComboBox.Location = new Point(66, 7);
            farmsComboBox.Size = new Size(450, 21);
            farmsComboBox.TabIndex = 1;
            // 
            // reportInstructionsControl
            // 
            this.reportInstructionsControl.ReportDescription = "This report provides an inventory of the SQL Server instances and databases used in a SharePoint installation.";
            this.reportInstructionsControl.ReportInstructions = "1. Select a SharePoint farm for which you would like to report.\r\n" +
                "2. Click Run Report.";
            this.reportInstructionsControl.ReportTitle = "SQL Server Inventory";
            this.reportInstructionsControl.Size = new Size(752, 510);
            // 
            // rangeLabel
            // 
            rangeLabel.Visible = false;
            // 
            // rangeInfoLabel
            // 
            rangeInfoLabel.Visible = false;
            // 
            // pageCombo
            // 
            pageCombo.Visible = false;
            // 
            // pageLabel
            // 
            pageLabel.Visible = false;
            // 
            // SQLServerInventory
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.Name = "SQLServerInventory";
            this.ReportType = ReportTypes.SQLServerInventoryReport;
            panel1.ResumeLayout(false);
            filterPanel.ResumeLayout(false);
            filterPanel.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
