/*
 * Shows a summary of a SharePoint farm's content databases, ordered by size, in a WinForms
 * ReportViewer. The farm is picked in a combo box or passed in by drillthrough.
 * SetReportParameters stores the chosen farm in _farmID and _farmName. bgWorker_DoWork then
 * fetches the DataSet for _farmID into _contentDatabases on a worker thread.
 * bgWorker_RunWorkerCompleted loads the embedded report definition, binds the first table and
 * pushes the farm values in as report parameters. Because DoWork reads _farmID, the parameters
 * must be set before the worker starts, or the initial -1 is sent.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Runtime.Serialization.Formatters;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Schema;

using DravoTec.WinForms;

using DevComponents.DotNetBar;

using Melretro.SharePoint.DiagnosticManager.CoreServices;
using Melretro.SharePoint.DiagnosticManager.ManagementConsole.ServerAPI;

using BBS.TracerX;

using Microsoft.Reporting.WinForms;

namespace Melretro.SharePoint.DiagnosticManager.ManagementConsole
{
    public class ContentDatabaseSummary : ReportControl
    {








        /// <summary>
        /// One logger for the whole class, used to trace calls into the worker and completion
        /// handlers.
        /// </summary>
        static readonly Logger Log = Logger.GetLogger("ContentDatabaseSummary");

        /// <summary>
        /// Written by bgWorker_DoWork on the worker thread and read by the completion handler; only
        /// Tables[0] is bound to the report.
        /// </summary>
        private DataSet _contentDatabases;
        private IContainer components;

        /// <summary>
        /// Rebuilt on every render with four entries; the capacity of 1 is only the starting size.
        /// </summary>
        private List
            <ReportParameter> passthroughParameters = new List
            <ReportParameter>(1);

        /// <summary>
        /// Stays -1 until SetReportParameters runs; 0 is stored when no specific farm is chosen.
        /// </summary>
        private int _farmID = -1;
        private string _farmName = "";
        private DateTime _currentDateUTC = DateTime.UtcNow;

        DateTime _startDate = DateTime.Now;
        DateTime _endDate = DateTime.Now;

        public ContentDatabaseSummary()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Sets up the viewer, then handles a drillthrough launch by preselecting the farm and
        /// server it names and running the report when either one matched.
        /// </summary>
        public override void InitReport()
        {
            string lStr;

            int parmServerID = -1;

            bool setReportToRun = false;

            base.InitReport();

            this.InitializeReportViewer();

                this.ReportType = ReportTypes.ContentDatabaseSummary;


            // 1) Called from another report

            if (drillThroughArguments == null)
                return;

            // A ServerID that is missing or fails to convert leaves parmServerID at -1, for
            // example "12" becomes 12 but "abc" is silently ignored.
            if (drillthroughParams.ContainsKey("ServerID"))
            {
                try
                {
                    lStr = System.Convert.ToString(drillthroughParams["ServerID"][0]);
                    parmServerID = System.Convert.ToInt32(lStr);
                }
                catch
                {

                }
            }

            // The report runs only if SelectFarm reports success; a conversion failure leaves
            // setReportToRun false.
            if (drillthroughParams.ContainsKey("FarmID"))
            {
                try
                {
                    lStr = System.Convert.ToString(drillthroughParams["FarmID"][0]);
                    setReportToRun = SelectFarm(System.Convert.ToInt32(lStr));
                }
                catch
                {
                    
                }
            }


            // Skips the serverSelectOne placeholder. A matching server also sets setReportToRun,
            // so a valid ServerID alone is enough to run the report.
            foreach (ValueListItem<int> vli in serverCombo.Items)
            {
                if (vli != serverSelectOne && vli.Value == parmServerID)
                {
                    serverCombo.SelectedItem = vli;
                    setReportToRun = true;
                    break;
                }
            }

            // With no usable ServerID, the server combo is reset instead of keeping an earlier
            // choice.
            if (parmServerID == -1)
            {
                serverCombo.SelectedItem = 0;
            }

            if (setReportToRun)
            {
                this.RunReport(true);
            }
        }

        /// <summary>
        /// Index 0 of the farm list is treated as "nothing chosen", so the report refuses to run
        /// until a real farm is picked.
        /// </summary>
        public override bool CanRunReport(out string message)
        {
            message = string.Empty;

            if (farmsComboBox.SelectedIndex == 0)
              {
                message = "A farm must be selected to generate this report.";
                return false;
              }

            return true;
        }


        /// <summary>
        /// Rebuilds the dictionary from scratch on each call. Without the Clear, the Add calls in
        /// SetReportParameters would throw on keys left over from an earlier call.
        /// </summary>
        public override Dictionary<string, object> GetReportParmeters()
        {


            reportParameters.Clear();
            this.SetReportParameters();

           
            // Any UTCOffset entry is removed so the returned set holds no time offset, since this
            // report has no date range.
            if (reportParameters.ContainsKey("UTCOffset"))
                reportParameters.Remove("UTCOffset");


            return this.reportParameters;
        }


        /// <summary>
        /// The base parameters are added first, then the farm. A null selection or index 0 maps to
        /// ID 0 with the name "&lt;All Farms&gt;".
        /// </summary>
        protected override void SetReportParameters()
        {
            base.SetReportParameters();

            
            ValueListItem<int> farm = (ValueListItem<int>) farmsComboBox.SelectedItem;
            
            ValueListItem<int> lServer =
                (ValueListItem<int>) serverCombo.SelectedItem;

            


            if ((farm == null) || (farmsComboBox.SelectedIndex == 0))
            {
                _farmID = 0;
                _farmName = "<All Farms>";
            }
            else
            {
                _farmID = farm.Value;
                _farmName = farm.DisplayString;
            }


            // Dictionary.Add throws if either key is already present, which is why callers clear
            // reportParameters first.
            reportParameters.Add("FarmID", _farmID);
            reportParameters.Add("FarmName", _farmName);

        }


        /// <summary>
        /// Runs on the BackgroundWorker thread and touches no controls. It only reads _farmID and
        /// fills _contentDatabases.
        /// </summary>
        protected override void bgWorker_DoWork(object sender, DoWorkEventArgs e)
        {

            // Names an unnamed worker thread so its log lines can be told apart.
            if (Thread.CurrentThread.Name == null)
                Thread.CurrentThread.Name = "ReportControlWorker";

            using (Log.InfoCall())
            {
                try
                {
                    this._contentDatabases =
                        API.RemoteControl.Report_GetFarmContentDatabasesBySize(_farmID);
  

                }
                catch (Exception exc)
                {
                    Globals.TraceLog.Error("Error in Report_GetFarmContentDatabasesBySize - " + exc.Message);
                    // Rethrowing lets the BackgroundWorker hand the exception to the completion
                    // handler through e.Error.
                    throw exc;
                }
            }
        }


        /// <summary>
        /// Runs after the fetch. Results from a worker other than the current reportData.bgWorker,
        /// or from a cancelled run, are dropped so a stale result never overwrites a newer report.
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
                        return;
                    }

                    if (e.Error != null)
                    {
                        // A SqlException whose message mentions msxmlsql.dll gets a longer
                        // explanation; every other failure gets a generic message.
                        if ((e.Error.GetType() == typeof(System.Data.SqlClient.SqlException))
                            && e.Error.Message.ToLower().Contains("msxmlsql.dll"))
                        {
                            string msg =
                                "An error occurred while retrieving data for the report.  It may be due to the " +
                                    "problem described by the article available at " + 
                                    "http://support.microsoft.com/Default.aspx?kbid=918767" +"\r\n\r\nError: " + e.Error.Message;

                            Log.Error("Showing message box: ", msg);
                            Messaging.ShowError(msg);
                        }
                        else
                        {
                            Messaging.ShowError(this,
                                                "An error occurred while retrieving data for the report.  ");
                        }

                        // Returning the UI to the no-data state lets the user try again.
                        this.State = ReportControl.UIState.NoDataAcquired;
                        return;
                    }
                    Globals.TraceLog.InfoFormat("Have Data - rendering report");

                    try
                    {
                        // Reset drops the previously loaded definition and data before the
                        // embedded one is loaded again.
                        reportViewer.Reset();
                        reportViewer.LocalReport.EnableHyperlinks = true;

                        Globals.TraceLog.InfoFormat("Loading report stream!");
                        // The resource name must match the embedded file exactly. A null stream
                        // makes the load fail, which the catch below reports.
                        using (System.IO.Stream stream = GetType().Assembly.GetManifestResourceStream("Melretro.SharePoint.DiagnosticManager.ManagementConsole.Reports.ReportDefinitions.ContentDatabaseSummary.rdl"))
                        {
                        reportViewer.LocalReport.LoadReportDefinition(stream);

                        }
                        Globals.TraceLog.InfoFormat("Loaded report stream!");


                        // Bind the data to the report view report source.

                        var dataSource = new ReportDataSource();

                        // This name must match the dataset name declared in the report definition,
                        // or the report has no data to bind.
                        dataSource.Name = "ContentDatabases";

                        dataSource.Value = this._contentDatabases.Tables[0].DefaultView;


                        

                        // Add the report data source

                        reportViewer.LocalReport.DataSources.Clear();

                        reportViewer.LocalReport.DataSources.Add(dataSource);

                        // Cleared so repeated runs do not pile up duplicate parameters.
                        passthroughParameters.Clear();

                        passthroughParameters.Add(new ReportParameter("FarmName", _farmName));
                        passthroughParameters.Add(new ReportParameter("FarmID", _farmID.ToString()));
                        // The execution start is the local time formatted with the current
                        // culture.
                        passthroughParameters.Add(new ReportParameter("executionStart", DateTime.Now.ToString()));

                        passthroughParameters.Add(new ReportParameter("InstAndServerNameMatch", Globals.csInstAndServerNameMatch));
                        
                        // Spit out parameter values for debugging purposes.
                        foreach (var param in passthroughParameters)
                            Globals.TraceLog.InfoFormat("Parameter: Name: {0}  Value: {1}", param.Name, param.Values[0]);

                        // Every name passed here must be declared in the report definition. An
                        // unknown one throws, and the catch returns the UI to ParmsNeeded.
                        reportViewer.LocalReport.SetParameters(passthroughParameters);

                        // Forces the viewer's window handle to exist before RefreshReport, in case
                        // the control has not been shown yet.
                        if (!this.reportViewer.IsHandleCreated && !this.reportViewer.Created)
                            this.reportViewer.CreateControl();
                        reportViewer.RefreshReport();

                        this.reportViewer.LocalReport.DisplayName =
                            "Content Database Summary";


                        State = UIState.Rendered;
                    }
                    catch (Exception ex)
                    {
                        string msg =
                            "An error occurred while refreshing the report.\r\n" +
                            "Error: " + Statics.GetCombinedExceptionText(ex);

                        Messaging.ShowError(this.ParentForm,msg);
                        Globals.TraceLog.ErrorFormat(msg);

                        State = UIState.ParmsNeeded;
                    }

                }
            }
        }

        /// <summary>
        /// Cancels the viewer's own drillthrough navigation so it does not try to open the linked
        /// report locally. It also raises console tracing to Verbose and logs the target path.
        /// </summary>
        protected override void reportViewer_Drillthrough(object sender,
                                                          DrillthroughEventArgs e)
        {
            using (Log.DebugCall())
            {


                // Cancel the drillthrough event in this control.
                System.ComponentModel.CancelEventArgs CancelEventArgs = e;
                CancelEventArgs.Cancel = true;
                Logger.Root.ConsoleTraceLevel = TraceLevel.Verbose;

                Log.Debug("e.ReportPath = ", e.ReportPath);
                if (e.ReportPath == ReportsHelpers.GetReportTitle(ReportTypes.FarmSummary))
                {

                }

            }
        }




        /// <summary>
        /// Disposes designer components, if any, before the base control cleans up.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Layout setup. It hides the period, sample, server, range and page filters so only the
        /// farm picker shows. The hidden serverCombo is still used by InitReport for drillthrough
        /// matching.
        /// </summary>
        private void InitializeComponent()
        {
            panel1.SuspendLayout();
            this.filterPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            panel1.Size = new System.Drawing.Size(752, 94);
            // 
            // reportViewer
            // 
            reportViewer.LocalReport.EnableExternalImages = true;
            reportViewer.LocalReport.EnableHyperlinks = true;
            reportViewer.Size = new System.Drawing.Size(752, 510);
            // 
            // filterPanel
            // 
            this.filterPanel.Size = new System.Drawing.Size(752, 94);
            // 
            // farmsLabel
            // 
            this.farmsLabel.Location = new System.Drawing.Point(10, 10);
            // 
            // periodLabel
            // 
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
            this.periodCombo.Visible = false;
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
            this.farmsComboBox.Size = new System.Drawing.Size(450, 21);
            this.farmsComboBox.TabIndex = 1;
            // 
            // reportInstructionsControl
            // 
            this.reportInstructionsControl.ReportDescription = "This report provides an inventory of the SQL Server instances and databases used i" +
    "n a SharePoint installation.";
            this.reportInstructionsControl.ReportInstructions = "1. Select a SharePoint farm for which you would like to report.\r\n2. Click Run Repor" +
    "t.";
            this.reportInstructionsControl.ReportTitle = "SQL Server Inventory";
            this.reportInstructionsControl.Size = new System.Drawing.Size(752, 510);
            // 
            // rangeLabel
            // 
            this.rangeLabel.Visible = false;
            // 
            // rangeInfoLabel
            // 
            this.rangeInfoLabel.Visible = false;
            // 
            // pageCombo
            // 
            this.pageCombo.Visible = false;
            // 
            // pageLabel
            // 
            this.pageLabel.Visible = false;
            // 
            // ContentDatabaseSummary
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.Name = "ContentDatabaseSummary";
            this.ReportType = ReportTypes.ContentDatabaseSummary;
            panel1.ResumeLayout(false);
            this.filterPanel.ResumeLayout(false);
            this.filterPanel.PerformLayout();
            this.ResumeLayout(false);

        }

    }

}
