/*
 * Base report control whose RDL document and metric list come from the server API rather than an
 * embedded resource. Subclasses supply GetReportType and may fill CustomReportID, _builtinReport
 * and _builtinReportName in LoadCustomReport. _builtinReport chooses between the built-in and
 * custom document calls. SetReportParameters captures the server and sample interval, and
 * bgWorker_DoWork fetches a list of DataSets: one per metric, in metric-list order, followed by a
 * summary set. On completion the code loads the RDL text, binds the summary set and one data
 * source per metric, and adds per-metric y-axis parameters. CanRunReport requires a specific
 * server.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Melretro.SharePoint.DiagnosticManager.ManagementConsole.ServerAPI;
using Melretro.SharePoint.DiagnosticManager.CoreServices;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Objects;
using BBS.TracerX;
using System.Data;
using System.Threading;
using Microsoft.Reporting.WinForms;
using System.IO;
using Melretro.SharePoint.DiagnosticManager.ManagementConsole.Views;

namespace Melretro.SharePoint.DiagnosticManager.ManagementConsole
{
	/// <summary>
	/// Server-scoped report with the farm and page filters hidden and an extra checkbox that
	/// toggles tabular data in the rendered report.
	/// </summary>
	public class CannedCustomReport: ReportControl
    {
        /// <summary>
        /// When true, the document is fetched by _builtinReportName through the built-in calls;
        /// metrics are fetched by CustomReportID in both cases.
        /// </summary>
        public bool _builtinReport = false;
        public string _builtinReportName = "";
        private DateTime _startDate = DateTime.Now;
        private DateTime _endDate = DateTime.Now;
        private int _farmID = -1;
        private string _farmName = "";
        /// <summary>
        /// Sample size cast to int, set in SetReportParameters and passed to Report_CustomStats.
        /// </summary>
        private int _interval;
        /// <summary>
        /// Index i holds the data for metric i of the metric list; the index equal to the metric
        /// count holds the summary set.
        /// </summary>
        private List<DataSet> _reportDataSets;
        private int _serverID = -1;
        private string _serverName = "";
        public int CustomReportID = -1;
		private List<ReportParameter> passthroughParameters = new List<ReportParameter>(1);

        private static readonly Logger Log = Logger.GetLogger("CannedCustomReport");

        /// <summary>
        /// Its Checked value is sent as the DisplayTables parameter, as "True" or "False".
        /// </summary>
        protected System.Windows.Forms.CheckBox showTablesCheckbox;
		#region Windows.Forms  stuff

		private System.ComponentModel.IContainer components = null;

		#endregion

        /// <summary>
        /// LoadCustomReport runs after InitializeComponent, so an override can use the
        /// designer-created controls.
        /// </summary>
        public CannedCustomReport()
		{
			InitializeComponent();
            LoadCustomReport();
            showAllServers = false;
		}

        /// <summary>
        /// Empty hook; subclasses override it to set up which report and metrics to load.
        /// </summary>
        protected virtual void LoadCustomReport()
        {
        }

        /// <summary>
        /// Throws unless overridden, and InitReport calls it, so every concrete report must supply
        /// its report type.
        /// </summary>
        protected virtual ReportTypes GetReportType()
        {
            throw new Exception("GetReportType() should be implemented by our children.");
        }

		public override void InitReport() 
		{
			base.InitReport();

			InitializeReportViewer();
			ReportType = GetReportType();

			// Without drillthrough arguments the user picks filters; the rest only preselects from
			// another report's link.
			if (drillThroughArguments == null) return;


			//  SERVER
			int serverid = -1;
			bool found = false;
			if (drillthroughParams.ContainsKey("ServerID")) 
			{
				try 
				{
					// Only the first ServerID value is used; a missing or non-integer value leaves
					// serverid at -1.
					string serveridstr = System.Convert.ToString(drillthroughParams["ServerID"][0]);
					serverid = System.Convert.ToInt32(serveridstr);
				} 
				catch 
				{
					// ignore non-integer server id
				}
			}

			//  FARM
			if (drillthroughParams.ContainsKey("FarmID")) 
			{
				try 
				{
					string farmidstr = System.Convert.ToString(drillthroughParams["FarmID"][0]);
					// The farm is selected first, so the server scan below sees the combo contents
					// after SelectFarm.
					SelectFarm(System.Convert.ToInt32(farmidstr));
				} 
				catch 
				{
					// ignore non-integer farm id
				}
			}
			// Skips the serverSelectOne placeholder and selects the first server whose Value
			// equals serverid.
			foreach (ValueListItem<int> it in serverCombo.Items) 
			{
				if (it != serverSelectOne) 
				{
					if (serverid == it.Value) 
					{
						serverCombo.SelectedItem = it;
						found = true;
						break;
					}
				}
			}
			if (serverid == -1) 
			{
				serverCombo.SelectedItem = 0;
			}

			// The report runs immediately only when the drilled-in server exists in the list.
			if (found) 
			{
				RunReport(true);
			}
		}

        /// <summary>
        /// Besides the base reset, the tabular-data checkbox is cleared.
        /// </summary>
        public override void ResetFilterCriteria()
        {
            base.ResetFilterCriteria();
            showTablesCheckbox.Checked = false;
        }
     
        public override bool CanRunReport(out string message)
        {

            message = string.Empty;
            // Index 0 is the all-servers entry. This report needs one server, so running is
            // refused with a message.
            if (serverCombo.SelectedIndex == 0)
            {
                message = "A server must be selected to generate this report.";
                return false;
            }
            else
                return true;

        }

		public override Dictionary<string,object> GetReportParmeters() 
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
        /// Same farm mapping as the other reports; the server block maps index 0 to ID 0 and
        /// "&lt;All Servers&gt;".
        /// </summary>
        protected override void SetReportParameters()
        {
            base.SetReportParameters();

            ValueListItem<int> farm = (ValueListItem<int>)farmsComboBox.SelectedItem;
            ValueListItem<int> server = (ValueListItem<int>)serverCombo.SelectedItem;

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
			reportParameters.Add("FarmID",  _farmID);
			reportParameters.Add("FarmName",  _farmName);

			if (server == null || serverCombo.SelectedIndex == 0) 
			{
                _serverID = 0;
                _serverName = "<All Servers>";
			} 
			else 
			{
                _serverID = server.Value;
                _serverName = server.DisplayString;
			}
			reportParameters.Add("ServerID",  _serverID);
			reportParameters.Add("ServerName",  _serverName);
			// Stored in a field because bgWorker_DoWork reads it later on the worker thread.
			_interval = (int)reportData.sampleSize;
			reportParameters.Add("Interval",  _interval.ToString());
			reportParameters.Add("Period",  ((int)(reportData.periodType)).ToString());
			// Use a default.  Not needed for this.
			reportParameters.Add("UTCOffset",  reportData.dateRanges[0].UtcOffset.ToString());
			// Quoted separators keep the output in the form yyyy-MM-dd HH:mm:ss whatever the
			// culture.
			reportParameters.Add("rsStart", 
				reportData.dateRanges[0].UtcStart.ToLocalTime().ToString("yyyy'-'MM'-'dd HH':'mm':'ss"));
			reportParameters.Add("rsEnd", 
				reportData.dateRanges[0].UtcEnd.ToLocalTime().ToString("yyyy'-'MM'-'dd HH':'mm':'ss"));
        }

        #region BG Worker Methods

		protected override void bgWorker_DoWork(object sender, DoWorkEventArgs e)
		{
			if (Thread.CurrentThread.Name == null)
				Thread.CurrentThread.Name = "ReportControlWorker";
			using (Log.DebugCall()) 
			{
                // Fetches every metric's data plus the summary in one call, for the chosen server,
                // the first date range and its UTC offset, and the interval.
                _reportDataSets = API.RemoteControl.Report_CustomStats(_builtinReport, CustomReportID, _serverID,
				       reportData.dateRanges[0].UtcStart, 
				       reportData.dateRanges[0].UtcEnd, 
				       reportData.dateRanges[0].UtcOffset, 
					   _interval);
			}
		}

		protected override void bgWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
            using(Log.DebugCall())
            {
		        Log.Debug("(reportData.bgWorker == sender) = ", reportData.bgWorker == sender);
				if (reportData.bgWorker == sender) 
				{
					if (reportData.cancelled) 
					{
						Log.Debug("reportData.cancelled = true.");
						return;
					}

					if (e.Error != null) 
					{
                        if (e.Error.GetType() == typeof(System.Data.SqlClient.SqlException) && e.Error.Message.ToLower().Contains("msxmlsql.dll"))
                        {
                            string msg = "An error occurred while retrieving data for the report.  It may be due to the problem described by the article available at http://support.microsoft.com/Default.aspx?kbid=918767\r\n\r\nError: " + e.Error.Message;
                            Log.Error("Showing message box: ", msg);
                            Messaging.ShowError(msg);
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
							reportViewer.Reset();
							reportViewer.LocalReport.EnableHyperlinks = true;

							string rdlFileContent = null;
							List<SPCustomReportMetric> liMetrics = null;
							// Built-in reports look up the document by name but the metrics by
							// CustomReportID; custom reports use CustomReportID for both.
							if (_builtinReport) 
							{
								rdlFileContent = API.RemoteControl.GetBuiltinReportDocument(_builtinReportName);
								liMetrics = API.RemoteControl.GetBuiltinReportMetrics(CustomReportID);
							}

							else 
							{
								rdlFileContent = API.RemoteControl.GetCustomReportDocument(CustomReportID);
								liMetrics = API.RemoteControl.GetCustomReportMetrics(CustomReportID);
							}
                            // The RDL arrives as text, so a StringReader feeds it to
                            // LoadReportDefinition.
                            reportViewer.LocalReport.LoadReportDefinition(new StringReader(rdlFileContent));

							ReportDataSource rds = new ReportDataSource();
							rds.Name = "spCPUSummary";
                            // With 3 metrics, sets 0 to 2 are metric data and set 3 is the summary
                            // bound as spCPUSummary; fewer sets than count + 1 throws here.
                            rds.Value = _reportDataSets[liMetrics.Count].Tables[0].DefaultView; // Summary Dataset must be last result.

							reportViewer.LocalReport.DataSources.Clear();
							reportViewer.LocalReport.DataSources.Add(rds);

                            // Now add the rest
                            for (Int32 i = 0; i < liMetrics.Count; i++)
                            {
                                ReportDataSource rds2 = new ReportDataSource();
                                // The data source name is built from the metric ID, e.g. metric 12
                                // gives "metric12DataSource", and it must match a dataset in the
                                // RDL.
                                rds2.Name = "metric" + liMetrics[i].Metric + "DataSource";
                                rds2.Value = _reportDataSets[i].Tables[0].DefaultView;
                                reportViewer.LocalReport.DataSources.Add(rds2);
                            }

                            passthroughParameters.Clear();
                            passthroughParameters.Add(new ReportParameter("ServerName", _serverName));
                            passthroughParameters.Add(new ReportParameter("ServerID", _serverID.ToString()));
                            passthroughParameters.Add(new ReportParameter("DisplayTables", showTablesCheckbox.Checked.ToString()));
							passthroughParameters.Add(new ReportParameter("executionStart", DateTime.Now.ToString()));

							//  Date stuff.
							DateTime dtStart = reportData.dateRanges[0].UtcStart.ToLocalTime();
							DateTime dtEnd = reportData.dateRanges[0].UtcEnd.ToLocalTime();
							passthroughParameters.Add(new ReportParameter("DateRange", string.Format("{0} - {1}", 
													dtStart.ToShortDateString(), dtEnd.ToShortDateString())));
							// Hardcoding these dates as they're being passed along on the RunReport Link.
							passthroughParameters.Add(new ReportParameter("UTCStart", "2010/01/01 09:00:00"));
							passthroughParameters.Add(new ReportParameter("UTCEnd", "2011/01/01 09:00:00"));
							passthroughParameters.Add(new ReportParameter("UTCOffset", "0"));
							passthroughParameters.Add(new ReportParameter("Interval", "1"));
							passthroughParameters.Add(new ReportParameter("MetricList", ""));

                            // Fixed defaults for the template axis maximum and number format,
                            // "200" and "N2".
                            passthroughParameters.Add(new ReportParameter("maxTemplate", "200"));
                            passthroughParameters.Add(new ReportParameter("fmtTemplate", "N2"));

                            // Now add the rest
                            for (Int32 i = 0; i < liMetrics.Count; i++)
                            {
                                // The same index pairs each metric with its DataSet, so the
                                // per-metric axis parameters describe the right data.
                                AddYAxisParamForCustomReport(passthroughParameters, _reportDataSets[i], liMetrics[i].Metric);
                            }

							reportViewer.LocalReport.SetParameters(passthroughParameters);
							if (!(reportViewer.IsHandleCreated || reportViewer.Created))
							{
								reportViewer.CreateControl();
							}
							reportViewer.RefreshReport();

							reportViewer.LocalReport.DisplayName = _customReportName;

							State = UIState.Rendered;
						}
						catch(Exception ex)
						{
							// The user sees the combined exception text and the control returns to
							// ParmsNeeded.
							Messaging.ShowError(this.ParentForm, "An error occurred while refreshing the report.\r\nError: " + Statics.GetCombinedExceptionText(ex));
							State = UIState.ParmsNeeded;
						}
					}
				}
            }
		}

        /// <summary>
        /// Builds parameter names from the metric ID, e.g. metric 12 gives "max12" and "fmt12", and
        /// passes the CookedValue column and a forced maximum. forcedMax stays 0 when no graph type
        /// is registered for the metric.
        /// </summary>
        protected void AddYAxisParamForCustomReport(List<ReportParameter> parameters, DataSet dataSet, Int32 metric)
        {
            double forcedMax = 0;
            Views.Graphs.GraphType graphType = Globals.GraphTypeCollection.GetGraphType(metric);
            if (graphType != null)
                forcedMax = graphType.ForcedMax;

            AddYAxisParam(parameters
                , string.Format("max{0}", metric)
                , string.Format("fmt{0}", metric)
                , dataSet
                , forcedMax
                , new string[] {"CookedValue"} );
        }

		#endregion

		#region Control Event Methods

		protected override void reportViewer_Drillthrough(object sender, DrillthroughEventArgs e)
		{
			using (Log.DebugCall()) 
			{
				// Drillthrough is cancelled and only logged, and the root console trace level is
				// raised to Verbose process-wide.
				e.Cancel = true;
				Logger.Root.ConsoleTraceLevel = TraceLevel.Verbose;

				Log.Debug("e.ReportPath = ", e.ReportPath);
			}
		}
		#endregion

		#region Windows.Forms Designer Code

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// ReportType is set to CPUSummary here, but InitReport replaces it with GetReportType().
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CannedCustomReport));
            this.showTablesCheckbox = new System.Windows.Forms.CheckBox();
            this.panel1.SuspendLayout();
            this.filterPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Size = new System.Drawing.Size(752, 175);
            // 
            // reportViewer
            // 
            this.reportViewer.Size = new System.Drawing.Size(752, 456);
            // 
            // filterPanel
            // 
            this.filterPanel.Controls.Add(this.showTablesCheckbox);
            this.filterPanel.Size = new System.Drawing.Size(752, 148);
            this.filterPanel.Controls.SetChildIndex(this.showTablesCheckbox, 0);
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
            this.farmsLabel.Visible = false;
            // 
            // instanceLabel
            // 
            this.instanceLabel.Location = new System.Drawing.Point(10, 10);
            // 
            // periodLabel
            // 
            this.periodLabel.Location = new System.Drawing.Point(10, 37);
            // 
            // sampleLabel
            // 
            this.sampleLabel.Location = new System.Drawing.Point(10, 91);
            // 
            // periodCombo
            // 
            this.periodCombo.Location = new System.Drawing.Point(58, 34);
            this.periodCombo.Size = new System.Drawing.Size(300, 21);
            // 
            // sampleSizeCombo
            // 
            this.sampleSizeCombo.Location = new System.Drawing.Point(58, 88);
            // 
            // serverCombo
            // 
            this.serverCombo.Location = new System.Drawing.Point(58, 7);
            this.serverCombo.Size = new System.Drawing.Size(300, 21);
            this.serverCombo.TabIndex = 1;
            // 
            // farmsComboBox
            // 
            this.farmsComboBox.Visible = false;
            // 
            // reportInstructionsControl
            // 
            this.reportInstructionsControl.ReportDescription = "The Something Green report lets you view trends for CPU usage on a monitored Share" +
                "Point server over a specified period of time.";
            this.reportInstructionsControl.ReportInstructions = resources.GetString("reportInstructionsControl.ReportInstructions");
            this.reportInstructionsControl.ReportTitle = "Something Green";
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
            // showTablesCheckbox
            // 
            this.showTablesCheckbox.AutoSize = true;
            this.showTablesCheckbox.Location = new System.Drawing.Point(58, 118);
            this.showTablesCheckbox.Name = "showTablesCheckbox";
            this.showTablesCheckbox.Size = new System.Drawing.Size(118, 17);
            this.showTablesCheckbox.TabIndex = 3;
            this.showTablesCheckbox.Text = "Show Tabular Data";
            this.showTablesCheckbox.UseVisualStyleBackColor = true;
            // 
            // CannedCustomReport
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.Name = "CPUStatistics";
            this.ReportType = ReportTypes.CPUSummary;
            this.panel1.ResumeLayout(false);
            this.filterPanel.ResumeLayout(false);
            this.filterPanel.PerformLayout();
            this.ResumeLayout(false);

		}
		#endregion
	}
}
