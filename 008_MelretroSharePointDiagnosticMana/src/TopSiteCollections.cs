/*
 * A report control that shows the largest and fastest-growing site collections, filtered by farm
 * and web application and rendered from an embedded report definition. The user's filter choices
 * are copied into fields and a parameter dictionary by SetReportParameters. A background worker
 * then fetches two data sets through the remote API. Its completion handler binds both sets and a
 * list of display parameters to the local report viewer. The fields written on the worker thread
 * are read later on the completion thread, so the fetch must finish before rendering.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using DevComponents.DotNetBar;
using System.Reflection;
using System.Threading;
using System.Drawing;
using System.Text;
using Microsoft.Reporting.WinForms;
using System.IO;
using System.Data;
using System.Collections.Generic;

using Melretro.SharePoint.DiagnosticManager.CoreServices;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Objects;
using Melretro.SharePoint.DiagnosticManager.ManagementConsole.ServerAPI;

using BBS.TracerX;

namespace Melretro.SharePoint.DiagnosticManager.ManagementConsole
{
	/// <summary>
	/// Report control that overrides the base report flow: parameter collection, background data
	/// retrieval, rendering and drillthrough handling.
	/// </summary>
	public class TopSiteCollections : ReportControl
	{
		#region Private Data
		
        // This report doesn't look at historical data, so we don't need a period selector.
    
        private List<ReportParameter> passthroughParameters = new List<ReportParameter>(1);

        /// <summary>
        /// Filled by the remote call in bgWorker_DoWork; table 0 feeds the "LargestSiteCollections"
        /// report data source.
        /// </summary>
        private DataSet _largestData;
        /// <summary>
        /// Filled together with _largestData; table 0 feeds the "FastestGrowingSiteCollections"
        /// data source.
        /// </summary>
        private DataSet _fastestData;

        private static readonly Logger Log = Logger.GetLogger("TopSiteCollections");

        private ReportTypes _reportType = ReportTypes.TopSiteCollections;
        /// <summary>
        /// Manifest resource name of the report definition loaded on each render; it must match the
        /// embedded resource exactly or the stream is null.
        /// </summary>
        private string _rdlResource = "Melretro.SharePoint.DiagnosticManager.ManagementConsole.Reports.ReportDefinitions.TopSiteCollections.rdl";
        private string _saveAsName = "Top Site Collections";
        private int _farmID;
        private string _farmName;
        private string _webAppID;
        private string _webAppName;
        /// <summary>
        /// Row limit passed to the remote report call; it is not exposed in the filter panel.
        /// </summary>
        private int _recordCount = 50;

        private System.DateTime _startDate = DateTime.Now;
        private System.DateTime _endDate = DateTime.Now;


		#endregion
		#region Public/Protected Methods

		/// <summary>
		/// Sets the farm and web application to "none selected" and tells the base control to offer
		/// an all-farms choice but not all-servers, all-pages or URL servers.
		/// </summary>
		public TopSiteCollections()
		{
            _farmID = -1;
            _farmName = "";
            _webAppID = "";
            _webAppName = "";

            showAllFarms = true;
            showAllServers = false;
            showAllPages = false;
            showUrlServers = false;

            InitializeComponent();
		}

		public override void InitReport()
		{
			base.InitReport();

           

			// The viewer is set up before the drillthrough check, so a plain open without
			// drillthrough arguments still gets a ready viewer.
			InitializeReportViewer();
            ReportType = _reportType;

            if (drillThroughArguments == null)
                return;

           
            
            bool runTheReport = false;

			if (drillthroughParams.ContainsKey("FarmID"))
			{
				try
				{
					string value = Convert.ToString(drillthroughParams["FarmID"][0]);
					int farmID = Convert.ToInt32(value);
				}
				catch 
				{
				}
			}

            int instanceID = -1;

			// Looks for the server entry whose value equals instanceID, skipping the "select one"
			// placeholder; only a match sets runTheReport.
			foreach (ValueListItem<int> item in serverCombo.Items)
			{
				if (item == serverSelectOne) continue;

				if (item.Value == instanceID)
				{
					// Found the one we want.
					serverCombo.SelectedItem = item;
					runTheReport = true;
					break;
				}
			}

			if (-1 == instanceID)
				serverCombo.SelectedItem = 0;

            // The report starts on its own only when a server entry was matched above; otherwise
            // the user must run it from the filter panel.
            if (runTheReport)
            {
                RunReport(true);
            }

		}

        #endregion
		#region Protected Methods

        /// <summary>
        /// No filter is mandatory, since index 0 of each combo means "all", so the report can
        /// always run.
        /// </summary>
        public override bool CanRunReport(out string message)
        {
            message = string.Empty;
            return true;
        }

        public override Dictionary<string, object> GetReportParmeters()
        {
            // Clearing first keeps repeated calls from failing on duplicate keys, because
            // SetReportParameters uses Add.
            reportParameters.Clear();

            SetReportParameters();

            // Drops any UTCOffset entry, because this report uses no time range.
            if (reportParameters.ContainsKey("UTCOffset"))
                reportParameters.Remove("UTCOffset");

            return reportParameters;
        }
        protected override void SetReportParameters() 
        {
            base.SetReportParameters();

            ValueListItem<int> farmItem = (ValueListItem<int>)farmsComboBox.SelectedItem;
            ValueListItem<string> webAppItem = (ValueListItem<string>)webApplicationCombo.SelectedItem;

            // Index 0 of the farm combo is the all-farms entry, sent as farm ID 0; for example,
            // choosing the second entry sends that item's Value and DisplayString instead.
            if (farmItem == null || farmsComboBox.SelectedIndex == 0)
            {
                _farmID = 0;
                _farmName = "<All Farms>";
            } 
            else 
            {
                _farmID = farmItem.Value;
                _farmName = farmItem.DisplayString;
            }

            // Index 0 of the web application combo means all web applications, sent as an empty
            // ID.
            if (webAppItem == null || webApplicationCombo.SelectedIndex == 0)
            {
                _webAppID = "";
                _webAppName = "<All Web Applications>";
            } 
            else 
            {
                _webAppID = webAppItem.Value;
                _webAppName = webAppItem.DisplayString;
            }

            reportParameters.Add("FarmID", _farmID);
            reportParameters.Add("FarmName", _farmName);
            reportParameters.Add("WebAppID", _webAppID);
            reportParameters.Add("WebApplicationName", _webAppName);

        }
        /// <summary>
        /// Runs on the worker thread and uses the _farmID and _webAppID captured by
        /// SetReportParameters, so those must be set before the worker starts.
        /// </summary>
        protected override void bgWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            if (System.Threading.Thread.CurrentThread.Name == null)
                System.Threading.Thread.CurrentThread.Name = "ReportControlWorker";

            using (Logger.CallEnder log = Log.DebugCall())
            {
                try
                {

                        API.RemoteControl.Report_TopSiteCollections(_farmID, _webAppID, _recordCount, out _largestData, out _fastestData);

                        // When all farms were chosen but one web application was picked, the
                        // owning farm is looked up so the rendered farm name and ID match the
                        // data. For example, farm 0 with web application "x" becomes that farm's
                        // SPFarmID, which later sets AllFarms to 0.
                        if (_farmID == 0 && _webAppID != "")
                        {
                            SPWebApplication sPWebApplication = API.RemoteControl.GetSPWebApplication(_webAppID);
                            SPMonitoredFarm farm = API.RemoteControl.GetFarm(sPWebApplication.SPFarmID);
                            _farmID = farm.SPFarmID;
                            _farmName = farm.FarmNameFriendly;
                        }

                }
                catch (Exception ex)
                {
                    Globals.TraceLog.ErrorFormat("TopSiteCollections: Error calling Report_TopSiteCollections: farm:{0} - wa:{1} - Error: {2}",
                                                 _farmID, _webAppID, Statics.GetCombinedExceptionText(ex));
                    // The rethrow puts the exception into e.Error, so the completion handler shows
                    // the error instead of rendering.
                    throw;
                }
            }
        }
        protected override void bgWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            using (Log.DebugCall())
            {
                Log.Debug("(reportData.bgWorker == sender) = ", reportData.bgWorker == sender);
                // Completions from a worker other than the current one are ignored, so a
                // superseded run cannot overwrite the display.
                if (reportData.bgWorker == sender)
                {
                    if (reportData.cancelled == true)
                    {
                        Log.Debug("reportData.cancelled = true.");
                        return;
                    }

                    if (e.Error != null)
                    {
                        // A SqlException that mentions this DLL gets a longer message with a
                        // reference article; any other error gets a generic message.
                        if (e.Error.GetType() == typeof(System.Data.SqlClient.SqlException)
                            && e.Error.Message.ToLower().Contains("msxmlsql.dll"))
                        {
                            string message = "An error occurred while retrieving data for the report.  "
                                                + "It may be due to the problem described by the article available at "
                                                + "http://support.microsoft.com/Default.aspx?kbid=918767\r\n\r\n"
                                                + "Error: " + e.Error.Message;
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
                            // Reset clears the previous definition, data sources and parameters
                            // before the definition is reloaded from the assembly.
                            reportViewer.Reset();
                            reportViewer.LocalReport.EnableHyperlinks = true;
                            using (Stream reportstream = GetType().Assembly.GetManifestResourceStream(_rdlResource))
                            {
                                reportViewer.LocalReport.LoadReportDefinition(reportstream);
                            }

                            ReportDataSource rds = new ReportDataSource();
                            // The data source names must match the dataset names declared in the
                            // report definition or rendering fails.
                            rds.Name = "LargestSiteCollections";
                            rds.Value = _largestData.Tables[0].DefaultView;

                            ReportDataSource rds2 = new ReportDataSource();
                            rds2.Name = "FastestGrowingSiteCollections";
                            rds2.Value = _fastestData.Tables[0].DefaultView;

                            reportViewer.LocalReport.DataSources.Clear();
                            reportViewer.LocalReport.DataSources.Add(rds);
                            reportViewer.LocalReport.DataSources.Add(rds2);

                            // Rebuilt on each render so parameters from an earlier run are not
                            // kept.
                            passthroughParameters.Clear();
                            passthroughParameters.Add(new ReportParameter("FarmName", _farmName));
                            passthroughParameters.Add(new ReportParameter("FarmID", _farmID.ToString()));
                            passthroughParameters.Add(new ReportParameter("WebAppID", _webAppID));
                            passthroughParameters.Add(new ReportParameter("WebAppName", _webAppName));
                            passthroughParameters.Add(new ReportParameter("executionStart", DateTime.Now.ToString()));
                            // "1" when the farm ID is below 1, which is the all-farms ID 0. A farm
                            // resolved from a web application in DoWork gives "0".
                            int showAllFarmStat = _farmID < 1 ? 1 : 0;
                            passthroughParameters.Add(new ReportParameter("AllFarms", showAllFarmStat.ToString()));
                            reportViewer.LocalReport.SetParameters(passthroughParameters);


                            // Makes sure the viewer has a window handle before RefreshReport is
                            // called, for example when the control has not been shown yet.
                            if (!reportViewer.IsHandleCreated && !reportViewer.Created)
                                reportViewer.CreateControl();

                            reportViewer.RefreshReport();
                            reportViewer.LocalReport.DisplayName = _saveAsName;

                            State = UIState.Rendered;
                        }
                        catch (Exception err)
                        {
                            string message = "An error occurred while refreshing the report.\r\nError: " + err.Message;
                            Messaging.ShowError(ParentForm, message);
                            Globals.TraceLog.ErrorFormat(message);
                            // A render failure returns the UI to the parameter-entry state rather
                            // than the no-data state used for fetch errors.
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
                // Cancelling stops the viewer from opening the drillthrough target itself; any
                // navigation is left to this handler.
                e.Cancel = true;

                // Raises the root logger's console trace level to Verbose for the whole process,
                // not just this call.
                Logger.Root.ConsoleTraceLevel = TraceLevel.Verbose;
                Log.Debug("e.ReportPath = ", e.ReportPath);

                if (e.ReportPath == ReportsHelpers.GetReportTitle(ReportTypes.WebApplicationDocumentComposition))
                {
                   
                }
            }
        }
        /// <summary>
        /// Disposes the designer components container and then lets the base control release its
        /// own resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #region Component Designer generated code
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TopSiteCollections));
            this.panel1.SuspendLayout();
            this.filterPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Size = new System.Drawing.Size(752, 96);
            // 
            // reportViewer
            // 
            this.reportViewer.LocalReport.EnableExternalImages = true;
            this.reportViewer.LocalReport.EnableHyperlinks = true;
            this.reportViewer.Size = new System.Drawing.Size(752, 508);
            // 
            // filterPanel
            // 
            this.filterPanel.Size = new System.Drawing.Size(752, 96);
            // 
            // farmsLabel
            // 
            this.farmsLabel.Location = new System.Drawing.Point(10, 10);
            // 
            // periodLabel
            // 
            this.periodLabel.Location = new System.Drawing.Point(487, 93);
            this.periodLabel.Visible = false;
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
            this.periodCombo.Location = new System.Drawing.Point(535, 90);
            this.periodCombo.Visible = false;
            // 
            // sampleSizeCombo
            // 
            this.sampleSizeCombo.Visible = false;
            // 
            // serverCombo
            // 
            this.serverCombo.Visible = false;
            this.farmsComboBox.Location = new System.Drawing.Point(109, 7);
            this.farmsComboBox.Size = new System.Drawing.Size(450, 21);
            this.farmsComboBox.TabIndex = 1;
            // 
            // reportInstructionsControl
            // 
            this.reportInstructionsControl.ReportDescription = "The Top Site Collections report provides a summary of the largest and fastest grow" +
    "ing site collections.";
            this.reportInstructionsControl.ReportInstructions = resources.GetString("reportInstructionsControl.ReportInstructions");
            this.reportInstructionsControl.ReportTitle = "Top Site Collections";
            this.reportInstructionsControl.Size = new System.Drawing.Size(752, 508);
            // 
            // rangeLabel
            // 
            this.rangeLabel.Location = new System.Drawing.Point(81, 99);
            this.rangeLabel.Visible = false;
            // 
            // rangeInfoLabel
            // 
            this.rangeInfoLabel.Location = new System.Drawing.Point(33, 103);
            this.rangeInfoLabel.Visible = false;
            // 
            // pageCombo
            // 
            this.pageCombo.Location = new System.Drawing.Point(349, 96);
            this.pageCombo.Visible = false;
            // 
            // pageLabel
            // 
            this.pageLabel.Location = new System.Drawing.Point(303, 99);
            this.pageLabel.Visible = false;
            // 
            // webApplicationLabel
            // 
            this.webApplicationLabel.Location = new System.Drawing.Point(10, 37);
            this.webApplicationLabel.Visible = true;
            // 
            // webApplicationCombo
            // 
            this.webApplicationCombo.Location = new System.Drawing.Point(109, 34);
            this.webApplicationCombo.Size = new System.Drawing.Size(450, 21);
            this.webApplicationCombo.Visible = true;
            // 
            // siteCollectionLabel
            // 
            this.siteCollectionLabel.Location = new System.Drawing.Point(10, 64);
            // 
            // siteCollectionCombo
            // 
            this.siteCollectionCombo.Location = new System.Drawing.Point(109, 61);
            this.siteCollectionCombo.Size = new System.Drawing.Size(450, 21);
            // 
            // TopSiteCollections
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.Name = "TopSiteCollections";
            this.ReportType = Melretro.SharePoint.DiagnosticManager.ManagementConsole.ReportTypes.TopSiteCollections;
            this.panel1.ResumeLayout(false);
            this.filterPanel.ResumeLayout(false);
            this.filterPanel.PerformLayout();
            this.ResumeLayout(false);

       

		}
		#endregion
        #endregion

    }
}
