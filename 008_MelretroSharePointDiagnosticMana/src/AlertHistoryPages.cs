/*
 * Shows a page-level alert history report in the ReportViewer, built from the farm and page combo
 * boxes and the first selected date range. SetReportParameters writes _farmID, _pageID and their
 * display names, and the background worker reads those fields to fetch the alert rows into
 * _alertsDataSet. RunWorkerCompleted then loads the embedded RDL definition, binds the rows and
 * passes the same values back in as report parameters. InitReport can preselect the farm and page
 * from drillthrough arguments and runs the report at once when the page is found. A completion
 * from a stale or cancelled worker is dropped.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Melretro.SharePoint.DiagnosticManager.ManagementConsole.ServerAPI;
using BBS.TracerX;
using System.Data;
using System.Threading;
using Microsoft.Reporting.WinForms;
using System.IO;
using Melretro.SharePoint.DiagnosticManager.ManagementConsole.Views;

namespace Melretro.SharePoint.DiagnosticManager.ManagementConsole
{
	/// <summary>
	/// Report control for alert history filtered by farm and page, reusing the ReportControl base
	/// filter panel with server selection hidden.
	/// </summary>
	public class AlertHistoryPages: ReportControl
	{
		/// <summary>
		/// Cleared and refilled on every completed run, so parameters never pile up across
		/// refreshes; the capacity of 1 is only a starting size.
		/// </summary>
		private List<ReportParameter> passthroughParameters = new List<ReportParameter>(1);
		/// <summary>
		/// Written by bgWorker_DoWork on the worker thread and read by bgWorker_RunWorkerCompleted
		/// afterwards on the UI side.
		/// </summary>
		private DataSet _alertsDataSet;

        private static readonly Logger Log = Logger.GetLogger("Alert History Pages");

		/// <summary>
		/// -1 until SetReportParameters runs; after that, 0 stands for all farms and any other
		/// value is the chosen farm's Value.
		/// </summary>
		private int _farmID = -1;
	    private string _farmName = "";
        private int _pageID = -1;
        private string _pageName = "";
		private DateTime _startDate = DateTime.Now;
		private DateTime _endDate = DateTime.Now;

		#region Windows.Forms  stuff

		private System.ComponentModel.IContainer components = null;

		#endregion

		/// <summary>
		/// Sets the base filter flags before the designer layout is applied.
		/// </summary>
		public AlertHistoryPages()
		{
		    showAllFarms = true;
            showAllServers = false;
		    showAllPages = true;
            showUrlServers = true;
			InitializeComponent();
		}

		public override void InitReport() 
		{
			base.InitReport();

			InitializeReportViewer();
			ReportType = ReportTypes.AlertHistoryPages;

			// Without drillthrough arguments the filters are left for the user; the rest only
			// handles opening from another report.
			if (drillThroughArguments == null) return;


			//  PAGE
			int pageid = -1;
			bool found = false;
			// Only the first value of the PageID argument is used; a missing key or a non-integer
			// such as "abc" leaves pageid at -1.
			if (drillthroughParams.ContainsKey("PageID")) 
			{
				try 
				{
					string pageidstr = System.Convert.ToString(drillthroughParams["PageID"][0]);
					pageid = System.Convert.ToInt32(pageidstr);
				} 
				catch 
				{
					// ignore non-integer page id
				}
			}

			//  FARM
			if (drillthroughParams.ContainsKey("FarmID")) 
			{
				try 
				{
					string farmidstr = System.Convert.ToString(drillthroughParams["FarmID"][0]);
					// The farm is selected before pageCombo is scanned, so the scan sees whatever
					// items the combo holds after SelectFarm.
					SelectFarm(System.Convert.ToInt32(farmidstr));
				} 
				catch 
				{
					// ignore non-integer farm id
				}
			}
			// Skips the pageSelectOne placeholder and picks the first item whose Value equals
			// pageid; with pageid -1 nothing matches unless an item has that value.
			foreach (ValueListItem<int> it in pageCombo.Items) 
			{
				if (it != pageSelectOne) 
				{
					if (pageid == it.Value) 
					{
						pageCombo.SelectedItem = it;
						found = true;
						break;
					}
				}
			}
			if (pageid == -1) 
			{
				pageCombo.SelectedItem = 0;
			}

			// Only a matched page starts the report; otherwise the user must complete the filters
			// and run it.
			if (found) 
			{
				RunReport(true);
			}

		}

		/// <summary>
		/// Rebuilds the dictionary from the current filters, then drops UTCOffset, which
		/// SetReportParameters always adds, so callers never receive it.
		/// </summary>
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

        protected override void SetReportParameters()
        {
            base.SetReportParameters();

            ValueListItem<int> farm = (ValueListItem<int>)farmsComboBox.SelectedItem;
            ValueListItem<int> page = (ValueListItem<int>)pageCombo.SelectedItem;

			// Index 0 is the all-farms choice: it maps to FarmID 0 and the name "<All Farms>". The
			// page block below follows the same rule.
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

			if (page == null || pageCombo.SelectedIndex == 0) 
			{
                _pageID = 0;
                _pageName = "<All Pages>";
			} 
			else 
			{
                _pageID = page.Value;
                _pageName = page.DisplayString;
			}
            reportParameters.Add("PageID", _pageID);
            reportParameters.Add("PageName", _pageName);
			// The period is sent as the numeric value of the enum, written as a string.
			reportParameters.Add("Period",  ((int)(reportData.periodType)).ToString());
			// Use a default.  Not needed for this.
			reportParameters.Add("UTCOffset",  reportData.dateRanges[0].UtcOffset.ToString());
			// The quoted separators keep '-' and ':' literal, so the text stays in the form
			// yyyy-MM-dd HH:mm:ss whatever the culture's date separators are.
			reportParameters.Add("rsStart", 
				reportData.dateRanges[0].UtcStart.ToLocalTime().ToString("yyyy'-'MM'-'dd HH':'mm':'ss"));
			reportParameters.Add("rsEnd", 
				reportData.dateRanges[0].UtcEnd.ToLocalTime().ToString("yyyy'-'MM'-'dd HH':'mm':'ss"));
		
        }

		#region BG Worker Methods

		protected override void bgWorker_DoWork(object sender, DoWorkEventArgs e)
		{
			// A thread's name can be set only once, so only an unnamed thread is named here.
			if (Thread.CurrentThread.Name == null)
				Thread.CurrentThread.Name = "ReportControlWorker";
			using (Log.DebugCall()) 
			{
                // The server argument is fixed at 0. Farm and page come from the last
                // SetReportParameters call, and the range comes from the first date range only.
                _alertsDataSet = API.RemoteControl.Report_AlertHistory(_farmID, 0, _pageID,
                    true, reportData.dateRanges[0].UtcStart, reportData.dateRanges[0].UtcEnd);
                // The sort is set on DefaultView, and that view is what gets bound to the report,
                // so rows arrive newest first.
                _alertsDataSet.Tables[0].DefaultView.Sort = "UTCOccurrenceDateTime desc";
			}
		}

		protected override void bgWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
            using(Log.DebugCall())
            {
		        Log.Debug("(reportData.bgWorker == sender) = ", reportData.bgWorker == sender);
				// Results from a worker that is no longer reportData.bgWorker are ignored, so a
				// stale run cannot overwrite a newer one.
				if (reportData.bgWorker == sender) 
				{
					if (reportData.cancelled) 
					{
						Log.Debug("reportData.cancelled = true.");
						return;
					}

					if (e.Error != null) 
					{
                        // A SqlException whose message mentions msxmlsql.dll gets a longer message
                        // with the error text; every other error gets the generic message.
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
							// Reset discards the previous definition and data, so hyperlinks are
							// enabled again after it.
							reportViewer.Reset();
							reportViewer.LocalReport.EnableHyperlinks = true;


                            // The resource name must match the embedded RDL's full manifest name;
                            // on a mismatch the stream is null, which the finally block allows
                            // for.
                            Stream embeddedRdlStream = GetType().Assembly.GetManifestResourceStream("Melretro.SharePoint.DiagnosticManager.ManagementConsole.Reports.ReportDefinitions.AlertHistoryPages.rdl");
                            try
                            {
                                reportViewer.LocalReport.LoadReportDefinition(embeddedRdlStream);
                            }
                            finally
                            {
                                if (embeddedRdlStream != null)
                                    embeddedRdlStream.Dispose();
                            }

							ReportDataSource rds = new ReportDataSource();
                            // This name has to match the dataset name inside the RDL, or rendering
                            // fails.
                            rds.Name = "SPActiveAlerts";
                            rds.Value = _alertsDataSet.Tables[0].DefaultView;

                            reportViewer.LocalReport.DataSources.Clear();
                            reportViewer.LocalReport.DataSources.Add(rds);
                            passthroughParameters.Clear();
                            passthroughParameters.Add(new ReportParameter("executionStart", DateTime.Now.ToString()));
                            passthroughParameters.Add(new ReportParameter("PageName", _pageName));
                            passthroughParameters.Add(new ReportParameter("FarmID", _farmID.ToString()));
                            passthroughParameters.Add(new ReportParameter("FarmName", _farmName));
                            passthroughParameters.Add(new ReportParameter("PageID", _pageID.ToString()));

							//  Date stuff.
							DateTime dtStart = reportData.dateRanges[0].UtcStart.ToLocalTime();
							DateTime dtEnd = reportData.dateRanges[0].UtcEnd.ToLocalTime();
							passthroughParameters.Add(new ReportParameter("DateRange", string.Format("{0} - {1}", 
													dtStart.ToShortDateString(), dtEnd.ToShortDateString())));

                            // AlertCount is the row count of the first table, or 0 when no DataSet
                            // exists.
                            int rowCount = 0;
                            if (_alertsDataSet != null)
                                rowCount = _alertsDataSet.Tables[0].Rows.Count;
                            passthroughParameters.Add(new ReportParameter("AlertCount", rowCount.ToString()));


							// Every name passed here must be declared as a parameter in the RDL,
							// or SetParameters throws and the catch below handles it.
							reportViewer.LocalReport.SetParameters(passthroughParameters);
							// Forces handle creation before RefreshReport when the viewer has not
							// been shown yet.
							if (!(reportViewer.IsHandleCreated || reportViewer.Created))
							{
								reportViewer.CreateControl();
							}
							reportViewer.RefreshReport();

							reportViewer.LocalReport.DisplayName = "Alert History (Pages)";

							State = UIState.Rendered;
						}
						catch(Exception ex)
						{
							// A render failure puts the control back into ParmsNeeded so the user
							// can adjust the filters and retry.
							Messaging.ShowError(this.ParentForm, "An error occurred while refreshing the report.\r\nError: " + ex.Message);
							State = UIState.ParmsNeeded;
						}
					}
				}
				
			}
		}

		#endregion

		#region Control Event Methods

		protected override void reportViewer_Drillthrough(object sender, DrillthroughEventArgs e)
		{
			using (Log.DebugCall()) 
			{
				// Drillthrough is cancelled and only logged. Note that this also raises the root
				// logger's console level to Verbose for the whole process.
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

		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AlertHistoryPages));
            this.panel1.SuspendLayout();
            this.filterPanel.SuspendLayout();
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
            this.filterPanel.Size = new System.Drawing.Size(752, 148);
            // 
            // farmsLabel
            // 
            this.farmsLabel.Location = new System.Drawing.Point(10, 10);
            // 
            // periodLabel
            // 
            this.periodLabel.Location = new System.Drawing.Point(10, 64);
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
            this.periodCombo.Location = new System.Drawing.Point(58, 61);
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
            this.farmsComboBox.TabIndex = 0;
            // 
            // reportInstructionsControl
            // 
            this.reportInstructionsControl.ReportDescription = resources.GetString("reportInstructionsControl.ReportDescription");
            this.reportInstructionsControl.ReportInstructions = resources.GetString("reportInstructionsControl.ReportInstructions");
            this.reportInstructionsControl.ReportTitle = "Alert History (Pages)";
            this.reportInstructionsControl.Size = new System.Drawing.Size(752, 456);
            // 
            // rangeLabel
            // 
            this.rangeLabel.Location = new System.Drawing.Point(58, 87);
            this.rangeLabel.Size = new System.Drawing.Size(300, 21);
            // 
            // rangeInfoLabel
            // 
            this.rangeInfoLabel.Location = new System.Drawing.Point(10, 91);
            // 
            // pageCombo
            // 
            this.pageCombo.Location = new System.Drawing.Point(57, 34);
            this.pageCombo.Size = new System.Drawing.Size(300, 21);
            this.pageCombo.TabIndex = 1;
            // 
            // pageLabel
            // 
            this.pageLabel.Location = new System.Drawing.Point(10, 37);
            // 
            // AlertHistoryPages
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.Name = "AlertHistoryPages";
            this.ReportType = ReportTypes.AlertHistoryPages;
            this.panel1.ResumeLayout(false);
            this.filterPanel.ResumeLayout(false);
            this.filterPanel.PerformLayout();
            this.ResumeLayout(false);

		}
		#endregion
	}
}
