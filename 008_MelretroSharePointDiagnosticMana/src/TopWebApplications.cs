/*
 * Builds the Top Web Applications report for one farm or for all farms. SetReportParameters reads
 * the farm combo into _farmID and _farmName, and the background worker passes them to
 * Report_TopWebApplications, which fills two data sets. The completed handler then loads the
 * embedded report definition, binds the largest and fastest-growing tables, and passes the farm
 * name, ID, an all-farms flag and the execution time as parameters. The fields are shared between
 * the UI-side methods and the worker, so the parameters must be set before the worker runs. Any
 * fetch error is rethrown to the completed handler, which shows a message instead of rendering.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Windows.Forms;
using Microsoft.Reporting.WinForms;

using BBS.TracerX;

using Melretro.SharePoint.DiagnosticManager.ManagementConsole.ServerAPI;

namespace Melretro.SharePoint.DiagnosticManager.ManagementConsole
{
    /// <summary>
    /// Report control whose only active filter is the farm; the server, period, page, sample and
    /// range controls are hidden in the designer layout.
    /// </summary>
    public class TopWebApplications : ReportControl
    {
        private static readonly Logger Log = Logger.GetLogger("TopWebApplications");

        /// <summary>
        /// Written by the worker's out parameters and bound by the completed handler; each needs a
        /// first table, since only Tables[0] is used.
        /// </summary>
        private DataSet _largestWebApplications;
        private DataSet _fastestGrowingWebApplications;

        /// <summary>
        /// Cleared and refilled with four parameters on each render; the capacity of 1 only sizes
        /// the list at first.
        /// </summary>
        private List<ReportParameter> passthroughParameters
            = new List<ReportParameter>(1);

        #region Constructor

        private ReportTypes _reportType = ReportTypes.TopWebApplications;
        private string _rdlResource = "Melretro.SharePoint.DiagnosticManager.ManagementConsole.Reports.ReportDefinitions.TopWebApplications.rdl";
        private string _saveAsName = "Top Web Applications";

        /// <summary>
        /// Holds -1 until SetReportParameters runs, then 0 for all farms or the selected farm's ID.
        /// </summary>
        private int _farmID            = -1;
        private string _farmName     = "";

        /// <summary>
        /// Fixed count sent with every Report_TopWebApplications request; nothing in this control
        /// changes it.
        /// </summary>
        private int _recordCount = 50;

        private System.DateTime _startDate = System.DateTime.Now;
        private System.DateTime _endDate   = System.DateTime.Now;

        /// <summary>
        /// Enables the all-farms entry and disables the server, page and URL-server filters before
        /// the designer layout is applied.
        /// </summary>
        public TopWebApplications()
        {
            this.showAllFarms       = true;
            this.showAllServers     = false;
            this.showAllPages       = false;
            this.showUrlServers     = false;

            InitializeComponent();
        }

        #endregion

        #region Report Functions

        /// <summary>
        /// The viewer must be initialised before ReportType is set and before any drill-through
        /// selection. A report run is started automatically only when a matching farm entry is
        /// found.
        /// </summary>
        public override void InitReport()
        {
            base.InitReport();

            InitializeReportViewer();

            ReportType = _reportType;

            if (this.drillThroughArguments != null)
            {
                // For example, FarmID "7" selects farm 7, while a missing argument leaves -1, and
                // SelectFarm is still called with it.
                int farmID = -1;

                if (this.drillthroughParams.ContainsKey("FarmID"))
                {
                    string tempFarm = null;

                    try
                    {
                        // The parsed value is kept as the farm to select, and any failure is
                        // swallowed.
                        tempFarm = Convert.ToString(drillthroughParams["FarmID"][0]);
                        farmID = Convert.ToInt32(tempFarm);
                    }
                    catch
                    {
                    }
                }

                bool foundFarm = SelectFarm(farmID);

                if (farmID == -1)
                {
                    this.serverCombo.SelectedItem = 0;
                }

                if(foundFarm)
                {
                    RunReport(true);
                }

            }

        }

        /// <summary>
        /// No precondition is checked, so every selection, including all farms, is accepted with an
        /// empty message.
        /// </summary>
        public override bool CanRunReport(out string message)
        {
            message = string.Empty;

            return true;
        }

        /// <summary>
        /// Clearing first keeps a previous run's entries out of this one; UTCOffset is removed
        /// afterwards if the base step added it.
        /// </summary>
        public override Dictionary<string, object> GetReportParmeters()
        {
            this.reportParameters.Clear();

            //sets appropriate report parameters for the report run
            SetReportParameters();

            //remove any extra parameters that havent already been removed
            if (this.reportParameters.ContainsKey("UTCOffset"))
            {
                this.reportParameters.Remove("UTCOffset");
            }

            return this.reportParameters;
        }

        /// <summary>
        /// Only the farm feeds the dictionary. Index 0 or no selection maps to ID 0 with the name
        /// "&lt;All Farms&gt;"; otherwise the item's Value and DisplayString are used.
        /// </summary>
        protected override void SetReportParameters()
        {
            base.SetReportParameters();

            ValueListItem<int> farm = (ValueListItem<int>)farmsComboBox.SelectedItem;
            ValueListItem<string> webApp = (ValueListItem<string>)webApplicationCombo.SelectedItem;
            ValueListItem<int> siteCollection = (ValueListItem<int>)siteCollectionCombo.SelectedItem;

            if (farm == null || this.farmsComboBox.SelectedIndex == 0)
            {
                this._farmID = 0;
                this._farmName = "<All Farms>";
            }
            else
            {
                this._farmID = farm.Value;
                this._farmName = farm.DisplayString;
            }

            reportParameters.Add("FarmID", _farmID);
            reportParameters.Add("FarmName", _farmName);
        }

        /// <summary>
        /// This runs on the worker thread. Naming the thread once makes trace output identifiable.
        /// Exceptions are logged here and rethrown, so RunWorkerCompleted receives them as its
        /// Error.
        /// </summary>
        protected override void bgWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Thread.Name can be assigned only once, so an already-named pool thread keeps its
            // first name.
            if (System.Threading.Thread.CurrentThread.Name == null)
                System.Threading.Thread.CurrentThread.Name = "ReportControlWorker";

            using (Log.DebugCall())
            {
                try
                {
                    // Both results are written straight into the fields that the completed handler
                    // binds.
                    API.RemoteControl.Report_TopWebApplications(
                        _farmID, _recordCount,
                        out _largestWebApplications,
                        out _fastestGrowingWebApplications);
                }
                catch (System.Exception exc)
                {
                    // Only the exception message is logged here, and the rethrow makes it the
                    // Error of the completed event.
                    Globals.TraceLog.ErrorFormat("Error calling Report_TopWebApplications: farm:{0} - Error: {1}", this._farmID, exc.Message);
                    throw;
                }
            }
        }
        protected override void bgWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            using (Log.DebugCall())
            {
                Log.Debug("(reportData.bgWorker == sender) = ",
                    (reportData.bgWorker == sender));

                // Ignores completions from any worker other than the current one, as well as
                // cancelled runs, so a stale run cannot replace the displayed report.
                if (reportData.bgWorker == sender)
                {
                    if (reportData.cancelled)
                    {
                        Log.Debug("reportData.cancelled = true.");
                        return;
                    }

                    if (e.Error != null)
                    {
                        // Only a SqlException mentioning that DLL gets the detailed text with the
                        // error message; all other errors get the generic message.
                        if (e.Error.GetType() == typeof(System.Data.SqlClient.
                            SqlException) && e.Error.Message.ToLower().Contains(
                            "msxmlsql.dll"))
                        {
                            string msg = "An error occurred while retrieving data for the report.  "
                                + "It may be due to the problem described by the article available at "
                                + "http://support.microsoft.com/Default.aspx?kbid=918767\r\n\r\n"
                                + "Error: " + e.Error.Message;

                            Log.Error("Showing message box: ", msg);
                            Messaging.ShowError(msg);
                        }
                        else
                        {
                            Messaging.ShowError(this, "An error occurred while retrieving data for the report.  ");
                        }

                        // After either message the control is left in NoDataAcquired.
                        this.State = UIState.NoDataAcquired;
                    }
                    else
                    {
                        try
                        {
                            // Reset drops the old definition, so hyperlinks are enabled again and
                            // the definition is reloaded before data sources and parameters, whose
                            // names are resolved against it.
                            this.reportViewer.Reset();
                            reportViewer.LocalReport.EnableHyperlinks = true;

                            using (Stream RDLStream = this.GetType().Assembly.GetManifestResourceStream(_rdlResource))
                                this.reportViewer.LocalReport.LoadReportDefinition(RDLStream);



                            // The names must match the dataset names in the definition, and each
                            // is bound through the default view of the first table.
                            ReportDataSource rdsLargestWebApplications = new ReportDataSource();
                            rdsLargestWebApplications.Name = "LargestWebApplications";
                            rdsLargestWebApplications.Value = this._largestWebApplications.Tables[0].DefaultView;

                            ReportDataSource rdsFastestGrowingWebApplications = new ReportDataSource();
                            rdsFastestGrowingWebApplications.Name = "FastestGrowingWebApplications";
                            rdsFastestGrowingWebApplications.Value = this._fastestGrowingWebApplications.Tables[0].DefaultView;

                            this.reportViewer.LocalReport.DataSources.Clear();
                            this.reportViewer.LocalReport.DataSources.Add(rdsLargestWebApplications);
                            this.reportViewer.LocalReport.DataSources.Add(rdsFastestGrowingWebApplications);

                            passthroughParameters.Clear();
                            passthroughParameters.Add(new ReportParameter("FarmName", this._farmName));
                            passthroughParameters.Add(new ReportParameter("FarmID", this._farmID.ToString()));
                            // For example, _farmID 0 (all farms) gives AllFarms 1, and farm 5
                            // gives 0.
                            int allFarms = (this._farmID < 1) ? 1 : 0;
                            passthroughParameters.Add(new ReportParameter("AllFarms", allFarms.ToString()));
                            passthroughParameters.Add(new ReportParameter("executionStart", System.DateTime.Now.ToString()));

                            this.reportViewer.LocalReport.SetParameters(passthroughParameters);

                            // Creates the viewer's control if it has no handle yet, before
                            // RefreshReport is called.
                            if (!reportViewer.IsHandleCreated && !reportViewer.Created)
                                reportViewer.CreateControl();

                            this.reportViewer.RefreshReport();
                            this.reportViewer.LocalReport.DisplayName = _saveAsName;

                            this.State = UIState.Rendered;

                        }
                        catch (System.Exception exc)
                        {
                            // Any failure while loading, binding or rendering shows the message
                            // and returns the control to ParmsNeeded.
                            string error = "An error occurred while refreshing the report.\r\n"
                                + "Error: " + exc.Message;
                            Messaging.ShowError(this.ParentForm, error);
                            Globals.TraceLog.ErrorFormat(error);
                            this.State = UIState.ParmsNeeded;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Cancels every drill-through, so links in the report never open another report. The
        /// handler also sets the root logger's console trace level to Verbose and logs the
        /// requested path.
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

        #endregion

        #region Designer
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // components is never assigned in this class, so only base.Dispose releases resources
            // here.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.panel1.SuspendLayout();
            this.filterPanel.SuspendLayout();
            this.SuspendLayout();

            this.panel1.Size = new System.Drawing.Size(752, 70);
            this.reportViewer.LocalReport.EnableExternalImages = true;
            this.reportViewer.LocalReport.EnableHyperlinks = true;
            this.reportViewer.Size = new System.Drawing.Size(752, 534);
            this.filterPanel.Size = new System.Drawing.Size(752, 70);
            this.farmsLabel.Location = new System.Drawing.Point(10, 10);
            this.periodLabel.Location = new System.Drawing.Point(487, 93);
            this.periodLabel.Visible = false;
            this.sampleLabel.Visible = false;
            this.instanceLabel.Visible = false;
            this.periodCombo.Location = new System.Drawing.Point(535, 90);
            this.periodCombo.Visible = false;
            this.sampleSizeCombo.Visible = false;
            this.serverCombo.Visible = false;
            this.farmsComboBox.Location = new System.Drawing.Point(109, 7);
            this.farmsComboBox.Size = new System.Drawing.Size(450, 21);
            this.farmsComboBox.TabIndex = 1;
            this.reportInstructionsControl.ReportDescription =
                "The Top Web Applications report provides a summary of the largest and fastest growing web applications.";
            this.reportInstructionsControl.ReportInstructions =
                "1. Select a SharePoint farm to filter the list of web applications analyzed for this report."
                + "\r\n2. Click Run Report.";
            this.reportInstructionsControl.ReportTitle = "Top Web Applications";
            this.reportInstructionsControl.Size = new System.Drawing.Size(752, 534);
            this.rangeLabel.Location = new System.Drawing.Point(81, 99);
            this.rangeLabel.Visible = false;
            this.rangeInfoLabel.Location = new System.Drawing.Point(33, 103);
            this.rangeInfoLabel.Visible = false;
            this.pageCombo.Location = new System.Drawing.Point(349, 96);
            this.pageCombo.Visible = false;
            this.pageLabel.Location = new System.Drawing.Point(303, 99);
            this.pageLabel.Visible = false;
            this.webApplicationLabel.Location = new System.Drawing.Point(10, 37);
            this.webApplicationCombo.Location = new System.Drawing.Point(109, 34);
            this.webApplicationCombo.Size = new System.Drawing.Size(450, 21);
            this.siteCollectionLabel.Location = new System.Drawing.Point(10, 64);
            this.siteCollectionCombo.Location = new System.Drawing.Point(109, 61);
            this.siteCollectionCombo.Size = new System.Drawing.Size(450, 21);

            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.Name = "TopWebApplications";
            this.ReportType = ReportTypes.TopWebApplications;
            this.panel1.ResumeLayout(false);
            this.filterPanel.ResumeLayout(false);
            this.filterPanel.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion
        #endregion
    }
}
