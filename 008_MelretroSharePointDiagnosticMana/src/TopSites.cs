/*
 * Builds the Top Sites report from a farm, web application and site collection chosen in the
 * inherited filter combos. SetReportParameters copies those choices into fields and the parameter
 * dictionary. The background worker reads the same fields and fetches two data sets through the
 * remote API, so the parameters must be set before the worker starts. On completion, the handler
 * loads the embedded report definition, binds the largest-sites and fastest-growing-sites tables,
 * and passes the names and IDs as report parameters. The worker can replace the all-farms ID and
 * name with a resolved farm, and the handler then shows that farm; drill-through clicks inside the
 * rendered report are cancelled.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Windows.Forms;
using Microsoft.Reporting.WinForms;

using BBS.TracerX;


using Melretro.SharePoint.DiagnosticManager.ManagementConsole.ServerAPI;
using Melretro.SharePoint.DiagnosticManager.CoreServices;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Objects;
using System;

namespace Melretro.SharePoint.DiagnosticManager.ManagementConsole
{
    /// <summary>
    /// Report control whose filter panel shows the farm, web application and site collection
    /// selectors and hides the server, period, page, sample and range controls inherited from
    /// ReportControl.
    /// </summary>
    public class TopSites : ReportControl
    {
        private static readonly Logger Log = Logger.GetLogger("TopSites");

        /// <summary>
        /// Written by the worker through the out parameters of Report_TopSites and read by the
        /// completed handler; each must hold at least one table, since only Tables[0] is bound.
        /// </summary>
        private DataSet _largestData;
        private DataSet _fastestData;

        /// <summary>
        /// Cleared and refilled on every render; the capacity of 1 only sizes the list at first,
        /// and it grows to the seven parameters added there.
        /// </summary>
        private List<ReportParameter> passthroughParameters
            = new List<ReportParameter>(1);

        #region Constructor

        private ReportTypes _reportType = ReportTypes.TopSites;
        /// <summary>
        /// Must match the embedded resource name exactly, otherwise GetManifestResourceStream
        /// returns null and no definition can be loaded.
        /// </summary>
        private string _rdlResource = "Melretro.SharePoint.DiagnosticManager.ManagementConsole.Reports.ReportDefinitions.TopSites.rdl";
        private string _saveAsName = "Top Sites";

        /// <summary>
        /// Holds -1 until SetReportParameters runs, then 0 for all farms or the selected farm's ID;
        /// the worker may overwrite it again.
        /// </summary>
        private int _farmID            = -1;
        private string _farmName     = "";
        private string _webAppID    = "";
        private string _webAppName  = "";
        private int _SCID           = -1;
        private string _scName      = "";

        /// <summary>
        /// Fixed count sent with every Report_TopSites request; nothing in this control changes it.
        /// </summary>
        private int _recordCount = 50;

        private System.DateTime _startDate = System.DateTime.Now;
        private System.DateTime _endDate   = System.DateTime.Now;

        /// <summary>
        /// Turns on the all-farms, all-web-applications and all-site-collections entries and turns
        /// off the server, page and URL-server filters before the designer layout is applied.
        /// </summary>
        public TopSites()
        {
            this.showAllFarms = true;
            this.showAllServers = false;
            this.showAllPages = false;
            this.showUrlServers = false;
            this.showAllWebApplications = true;
            this.showAllSiteCollections = true;

            InitializeComponent();
        }

        #endregion

        #region Report Functions

        /// <summary>
        /// The viewer must exist before ReportType is set. An automatic run starts only when a
        /// drill-through argument matches a farm entry.
        /// </summary>
        public override void InitReport()
        {
            base.InitReport();

            InitializeReportViewer();

            ReportType = _reportType;

            if (this.drillThroughArguments != null)
            {
                // For example, an argument of "12" selects farm 12, while a missing FarmID entry
                // leaves -1; SelectFarm is called in either case.
                int farmID = -1;

                if (this.drillthroughParams.ContainsKey("FarmID"))
                {
                    string tempFarm = null;

                    try
                    {
                        // A non-numeric argument is silently ignored.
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
        /// No precondition is checked, so every filter combination, including all farms, is
        /// accepted with an empty message.
        /// </summary>
        public override bool CanRunReport(out string message)
        {
            message = string.Empty;

            return true;
        }

        /// <summary>
        /// Clearing first keeps entries from a previous run out of this one; UTCOffset is dropped
        /// afterwards if the base step added it, because this report does not take it.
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
        /// Index 0 in each combo is the "all" entry, so index 0 and a null selection both map to
        /// the all value, with farm and site collection IDs of 0. For example, picking the third
        /// farm entry stores that item's Value and DisplayString. Only the farm and web application
        /// go into the dictionary, while _SCID is kept for the worker.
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

            if (webApp == null || this.webApplicationCombo.SelectedIndex == 0)
            {
                this._webAppID = "";
                this._webAppName = "<All Web Applications>";
            }
            else
            {
                this._webAppID = webApp.Value;
                this._webAppName = webApp.DisplayString;
            }

            if (siteCollection == null || this.siteCollectionCombo.SelectedIndex == 0)
            {
                this._SCID = 0;
                this._scName = "<All Site Collections>";
            }
            else
            {
                this._SCID = siteCollection.Value;
                this._scName = siteCollection.DisplayString;
            }

            reportParameters.Add("FarmID", _farmID);
            reportParameters.Add("FarmName", _farmName);
            reportParameters.Add("WebAppID", _webAppID);
            reportParameters.Add("WebApplicationName", _webAppName);
        }

        /// <summary>
        /// This runs on the worker thread. Errors are logged with the full exception text. Errors
        /// from the report call are rethrown so the completed handler sees them; errors while
        /// resolving the farm are swallowed.
        /// </summary>
        protected override void bgWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Thread.Name can be assigned only once, so an already-named pool thread keeps its
            // name.
            if (System.Threading.Thread.CurrentThread.Name == null)
                System.Threading.Thread.CurrentThread.Name = "ReportControlWorker";
            using (Log.DebugCall())
            {
                // Becomes true only after both data sets have arrived, so a later failure still
                // leaves data that the completed handler renders.
                bool dataFetched = false;
                try
                {
                    API.RemoteControl.Report_TopSites(
                        _farmID, _webAppID, _SCID, _recordCount,
                        out _largestData,
                        out _fastestData);
                    dataFetched = true;

                    // For example, a web application in farm 3 turns _farmID 0 into 3, so the
                    // report shows that farm's name and AllFarms is later passed as 0.
                    if(_farmID == 0)
                    {
                        // top sites isn't supported for all farms
                        SPWebApplication webApp = API.RemoteControl.GetSPWebApplication(_webAppID);
                        SPMonitoredFarm subFarm = API.RemoteControl.GetFarm(webApp.SPFarmID);
                        _farmID = subFarm.SPFarmID;
                        _farmName = subFarm.FarmNameFriendly;
                    }
                }
                catch (System.Exception exc)
                {
                    Globals.TraceLog.ErrorFormat("TopSites: Error calling Report_TopSites: farm:{0} - wa:{1} - sc:{2} - Error: {3}", this._farmID, this._webAppID, this._SCID, Statics.GetCombinedExceptionText( exc));
                    if (!dataFetched)
                        throw;
                }
            }
        }
        /// <summary>
        /// Ignores completions from any worker other than the current one in reportData, as well as
        /// cancelled runs, so a superseded run cannot replace a newer report.
        /// </summary>
        protected override void bgWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            using (Log.DebugCall())
            {
                Log.Debug("(reportData.bgWorker == sender) = ",
                    (reportData.bgWorker == sender));

                if (reportData.bgWorker == sender)
                {
                    if (reportData.cancelled)
                    {
                        Log.Debug("reportData.cancelled = true.");
                        return;
                    }

                    if (e.Error != null)
                    {
                        // Only a SqlException whose message mentions that DLL gets the detailed
                        // text including the error message; every other error gets the generic
                        // message.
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

                        // Either error message leaves the control in NoDataAcquired rather than
                        // Rendered.
                        this.State = UIState.NoDataAcquired;
                    }
                    else
                    {
                        try
                        {
                            // Reset discards the previous definition, so hyperlinks are enabled
                            // again and the definition is reloaded before data sources and
                            // parameters are set, since their names are resolved against the
                            // loaded definition.
                            this.reportViewer.Reset();
                            reportViewer.LocalReport.EnableHyperlinks = true;

                            using (Stream RDLStream = this.GetType().Assembly.GetManifestResourceStream(_rdlResource))
                                this.reportViewer.LocalReport.LoadReportDefinition(RDLStream);



                            // The data source names must match the dataset names in the
                            // definition, and each is bound through the default view of the first
                            // table.
                            ReportDataSource rdsLargestSites = new ReportDataSource();
                            rdsLargestSites.Name = "LargestSites";
                            rdsLargestSites.Value = this._largestData.Tables[0].DefaultView;

                            ReportDataSource rdsFastestGrowingSites = new ReportDataSource();
                            rdsFastestGrowingSites.Name = "FastestGrowingSites";
                            rdsFastestGrowingSites.Value = this._fastestData.Tables[0].DefaultView;

                            this.reportViewer.LocalReport.DataSources.Clear();
                            this.reportViewer.LocalReport.DataSources.Add(rdsLargestSites);
                            this.reportViewer.LocalReport.DataSources.Add(rdsFastestGrowingSites);

                            passthroughParameters.Clear();
                            passthroughParameters.Add(new ReportParameter("FarmName", this._farmName));
                            passthroughParameters.Add(new ReportParameter("FarmID", this._farmID.ToString()));
                            passthroughParameters.Add(new ReportParameter("WebAppID", this._webAppID.ToString()));
                            passthroughParameters.Add(new ReportParameter("WebAppName", this._webAppName.ToString()));
                            passthroughParameters.Add(new ReportParameter("SiteCollection", this._scName.ToString()));
                            passthroughParameters.Add(new ReportParameter("executionStart", System.DateTime.Now.ToString()));

                            // A farm ID below 1 (0 for all farms, or -1 if never set) gives
                            // AllFarms 1, and a real farm ID gives 0.
                            int allFarms = (this._farmID < 1) ? 1 : 0;
                            passthroughParameters.Add(new ReportParameter("AllFarms", allFarms.ToString()));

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
                            // Any failure while loading, binding or rendering returns the control
                            // to ParmsNeeded instead of NoDataAcquired.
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
        /// Every drill-through is cancelled, so a link inside the report never opens another
        /// report. The handler also raises the root logger's console trace level to Verbose and
        /// logs the target path.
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
            // components is never assigned in this class, so this check skips it and base.Dispose
            // does the remaining cleanup.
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TopSites));
            this.panel1.SuspendLayout();
            this.filterPanel.SuspendLayout();
            this.SuspendLayout();

            this.panel1.Size = new System.Drawing.Size(752, 120);
            this.reportViewer.LocalReport.EnableExternalImages = true;
            this.reportViewer.LocalReport.EnableHyperlinks = true;
            this.reportViewer.Size = new System.Drawing.Size(752, 484);
            this.filterPanel.Size = new System.Drawing.Size(752, 120);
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
                "The Sites report provides a summary of the largest and fastest growing sites.";
            this.reportInstructionsControl.ReportInstructions = resources.GetString("reportInstructionsControl.ReportInstructions");
            this.reportInstructionsControl.ReportTitle = "Top Sites";
            this.reportInstructionsControl.Size = new System.Drawing.Size(752, 484);
            this.rangeLabel.Location = new System.Drawing.Point(81, 99);
            this.rangeLabel.Visible = false;
            this.rangeInfoLabel.Location = new System.Drawing.Point(33, 103);
            this.rangeInfoLabel.Visible = false;
            this.pageCombo.Location = new System.Drawing.Point(349, 96);
            this.pageCombo.Visible = false;
            this.pageLabel.Location = new System.Drawing.Point(303, 99);
            this.pageLabel.Visible = false;
            this.webApplicationLabel.Location = new System.Drawing.Point(10, 37);
            this.webApplicationLabel.Visible = true;
            this.webApplicationCombo.Location = new System.Drawing.Point(109, 34);
            this.webApplicationCombo.Size = new System.Drawing.Size(450, 21);
            this.webApplicationCombo.Visible = true;
            this.siteCollectionLabel.Location = new System.Drawing.Point(10, 64);
            this.siteCollectionLabel.Visible = true;
            this.siteCollectionCombo.Location = new System.Drawing.Point(109, 61);
            this.siteCollectionCombo.Size = new System.Drawing.Size(450, 21);
            this.siteCollectionCombo.Visible = true;

            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.Name = "TopSites";
            this.ReportType = ReportTypes.TopSites;
            this.panel1.ResumeLayout(false);
            this.filterPanel.ResumeLayout(false);
            this.filterPanel.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion
        #endregion
    }
}
