using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using Microsoft.Reporting.WinForms;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Objects;
using Melretro.SharePoint.DiagnosticManager.ManagementConsole.ServerAPI;

namespace Melretro.SharePoint.DiagnosticManager.ManagementConsole
{
    /// <summary>The report periods, as the repository numbers them.</summary>
    public enum PeriodType
    {
        Today = 0,
        Last7Days = 1,
        Last30Days = 2,
        Last365Days = 3
    }

    /// <summary>The sample sizes (the interval of a report's data points), as the repository numbers them.</summary>
    public enum SampleSize
    {
        Minutes = 0,
        Hours = 1,
        Days = 2,
        Months = 3,
        Years = 4
    }

    /// <summary>A span of a report, in UTC, with the local offset from UTC in minutes.</summary>
    public class DateRange
    {
        public DateTime UtcStart;
        public DateTime UtcEnd;
        public int UtcOffset;

        /// <summary>The span of the period ending at the given local time: today from midnight, else the last 7, 30 or 365 days.</summary>
        public static DateRange ForPeriod(PeriodType period, DateTime localNow)
        {
            DateTime start;
            switch (period)
            {
                case PeriodType.Today: start = localNow.Date; break;
                case PeriodType.Last7Days: start = localNow.AddDays(-7); break;
                case PeriodType.Last30Days: start = localNow.AddDays(-30); break;
                default: start = localNow.AddDays(-365); break;
            }
            return new DateRange
            {
                UtcStart = start.ToUniversalTime(),
                UtcEnd = localNow.ToUniversalTime(),
                UtcOffset = (int)TimeZone.CurrentTimeZone.GetUtcOffset(localNow).TotalMinutes
            };
        }
    }

    /// <summary>The state of one run of a report: its worker, its span and its choices.</summary>
    public class ReportData
    {
        public BackgroundWorker bgWorker;
        public bool cancelled;
        public List<DateRange> dateRanges = new List<DateRange>();
        public PeriodType periodType = PeriodType.Last7Days;
        public SampleSize sampleSize = SampleSize.Hours;
    }

    /// <summary>
    /// Base of the report views: a filter panel (farm, server, page, web application, site
    /// collection, period and sample size), and below it the report's instructions until it runs,
    /// then the report. A run reads the filters (SetReportParameters), fetches the data on a
    /// background worker (bgWorker_DoWork) and renders it when the worker completes.
    /// </summary>
    public class ReportControl : UserControl
    {
        public enum UIState
        {
            ParmsNeeded,
            NoDataAcquired,
            Rendered
        }

        /// <summary>
        /// The sample sizes each period offers, as the repository pairs them for every report.
        /// </summary>
        public static readonly Dictionary<PeriodType, SampleSize[]> PeriodSampleSizes = new Dictionary<PeriodType, SampleSize[]>
        {
            { PeriodType.Today, new[] { SampleSize.Minutes, SampleSize.Hours } },
            { PeriodType.Last7Days, new[] { SampleSize.Hours, SampleSize.Days } },
            { PeriodType.Last30Days, new[] { SampleSize.Days } },
            { PeriodType.Last365Days, new[] { SampleSize.Days, SampleSize.Months } }
        };

        protected Panel panel1;
        protected Panel filterPanel;
        protected ReportViewer reportViewer;
        protected ReportInstructionsControl reportInstructionsControl;
        protected Label farmsLabel, instanceLabel, pageLabel, periodLabel, sampleLabel, webApplicationLabel, siteCollectionLabel, rangeInfoLabel, rangeLabel;
        protected ComboBox farmsComboBox, serverCombo, pageCombo, periodCombo, hourlyPeriodCombo, sampleSizeCombo, webApplicationCombo, siteCollectionCombo;
        protected Button runReportButton;

        protected bool showAllFarms = true;
        protected bool showAllServers = true;
        protected bool showAllPages = true;
        protected bool showUrlServers = true;
        protected bool showAllWebApplications = false;
        protected bool showAllSiteCollections = false;

        /// <summary>The first entries of the server and page lists when a report needs one chosen.</summary>
        protected readonly ValueListItem<int> serverSelectOne = new ValueListItem<int>(-1, "<Select a server>");
        protected readonly ValueListItem<int> pageSelectOne = new ValueListItem<int>(-1, "<Select a page>");
        protected readonly ValueListItem<int> period30 = new ValueListItem<int>((int)PeriodType.Last30Days, "Last 30 Days");

        protected Dictionary<string, object> reportParameters = new Dictionary<string, object>();
        protected IList<ReportParameter> drillThroughArguments;
        protected Dictionary<string, List<string>> drillthroughParams = new Dictionary<string, List<string>>();
        protected ReportData reportData = new ReportData();
        protected string _customReportName = "";

        private ReportTypes reportType;
        private UIState state = UIState.ParmsNeeded;

        public ReportControl()
        {
            panel1 = new Panel { Dock = DockStyle.Top, Height = 73 };
            filterPanel = new Panel { Dock = DockStyle.Fill };
            runReportButton = new Button { Text = "Run Report", Dock = DockStyle.Right, Width = 90 };
            runReportButton.Click += (s, e) => RunReport(true);
            panel1.Controls.Add(filterPanel);
            panel1.Controls.Add(runReportButton);

            farmsLabel = AddLabel("Farm:", 10, 10, true);
            farmsComboBox = AddCombo(57, 7, true);
            instanceLabel = AddLabel("Server:", 10, 37, true);
            serverCombo = AddCombo(57, 34, true);
            pageLabel = AddLabel("Page:", 10, 64, true);
            pageCombo = AddCombo(57, 61, true);
            periodLabel = AddLabel("Period:", 405, 13, true);
            periodCombo = AddCombo(452, 10, true);
            hourlyPeriodCombo = AddCombo(452, 61, false);
            sampleLabel = AddLabel("Sample:", 401, 37, true);
            sampleSizeCombo = AddCombo(452, 34, true);
            webApplicationLabel = AddLabel("Web application:", 10, 37, false);
            webApplicationCombo = AddCombo(109, 34, false);
            siteCollectionLabel = AddLabel("Site collection:", 10, 64, false);
            siteCollectionCombo = AddCombo(109, 61, false);
            rangeInfoLabel = AddLabel("Range:", 10, 91, true);
            rangeLabel = AddLabel("", 58, 91, true);
            rangeLabel.AutoSize = true;

            reportViewer = new ReportViewer { Dock = DockStyle.Fill, Visible = false };
            reportInstructionsControl = new ReportInstructionsControl { Dock = DockStyle.Fill };
            Controls.Add(reportViewer);
            Controls.Add(reportInstructionsControl);
            Controls.Add(panel1);
            Size = new Size(752, 604);

            foreach (PeriodType period in PeriodSampleSizes.Keys)
                periodCombo.Items.Add(period == PeriodType.Last30Days ? period30 : new ValueListItem<int>((int)period, PeriodText(period)));
            farmsComboBox.SelectedIndexChanged += (s, e) => FarmChanged();
            webApplicationCombo.SelectedIndexChanged += (s, e) => FillSiteCollections();
            periodCombo.SelectedIndexChanged += (s, e) => PeriodChanged();
            periodCombo.SelectedIndex = (int)PeriodType.Last7Days;
        }

        private Label AddLabel(string text, int x, int y, bool visible)
        {
            Label label = new Label { Text = text, Location = new Point(x, y), AutoSize = true, Visible = visible };
            filterPanel.Controls.Add(label);
            return label;
        }

        private ComboBox AddCombo(int x, int y, bool visible)
        {
            ComboBox combo = new ComboBox { Location = new Point(x, y), Width = 200, DropDownStyle = ComboBoxStyle.DropDownList, Visible = visible };
            filterPanel.Controls.Add(combo);
            return combo;
        }

        private static string PeriodText(PeriodType period)
        {
            switch (period)
            {
                case PeriodType.Today: return "Today";
                case PeriodType.Last7Days: return "Last 7 Days";
                case PeriodType.Last30Days: return "Last 30 Days";
                default: return "Last 365 Days";
            }
        }

        #region Properties

        /// <summary>The report shown; its title names the viewer's report.</summary>
        public ReportTypes ReportType
        {
            get { return reportType; }
            set
            {
                reportType = value;
                reportViewer.LocalReport.DisplayName = ReportsHelpers.GetReportTitle(value);
            }
        }

        /// <summary>The instructions show until a report is rendered; then the report shows.</summary>
        public UIState State
        {
            get { return state; }
            set
            {
                state = value;
                reportViewer.Visible = value == UIState.Rendered;
                reportInstructionsControl.Visible = value != UIState.Rendered;
            }
        }

        /// <summary>The parameters of the report a link opened this one from; the report is then run for them.</summary>
        public IList<ReportParameter> DrillThroughArguments
        {
            get { return drillThroughArguments; }
            set
            {
                drillThroughArguments = value;
                drillthroughParams.Clear();
                if (value != null)
                    foreach (ReportParameter parameter in value)
                        drillthroughParams[parameter.Name] = parameter.Values;
            }
        }

        #endregion

        #region Virtuals

        /// <summary>Fills the farm list from the service; a failed read is shown and leaves it empty.</summary>
        public virtual void InitReport()
        {
            farmsComboBox.Items.Clear();
            if (showAllFarms)
                farmsComboBox.Items.Add(new ValueListItem<int>(0, "<All Farms>"));
            try
            {
                foreach (SPMonitoredFarm farm in API.RemoteControl.GetFarms())
                    farmsComboBox.Items.Add(new ValueListItem<int>(farm.SPFarmID, farm.FarmNameFriendly));
            }
            catch (Exception ex)
            {
                Messaging.ShowError(this, "Unable to read the farms from the collection service.\r\n\r\nError: " + ex.Message);
            }
            if (farmsComboBox.Items.Count > 0)
                farmsComboBox.SelectedIndex = 0;
        }

        public virtual Dictionary<string, object> GetReportParmeters()
        {
            reportParameters.Clear();
            SetReportParameters();
            return reportParameters;
        }

        /// <summary>Reads the period and sample size into reportData; reports add their own filters.</summary>
        protected virtual void SetReportParameters()
        {
            ValueListItem<int> period = periodCombo.SelectedItem as ValueListItem<int>;
            ValueListItem<int> sample = sampleSizeCombo.SelectedItem as ValueListItem<int>;
            reportData.periodType = period == null ? PeriodType.Last7Days : (PeriodType)period.Value;
            reportData.sampleSize = sample == null ? PeriodSampleSizes[reportData.periodType][0] : (SampleSize)sample.Value;
            reportData.dateRanges.Clear();
            reportData.dateRanges.Add(DateRange.ForPeriod(reportData.periodType, DateTime.Now));
        }

        /// <summary>False, with the reason, when a filter the report needs is not chosen; reports add their checks.</summary>
        public virtual bool CanRunReport(out string message)
        {
            message = string.Empty;
            return true;
        }

        /// <summary>Sets every filter back to its first entry.</summary>
        public virtual void ResetFilterCriteria()
        {
            foreach (ComboBox combo in new[] { farmsComboBox, serverCombo, pageCombo, webApplicationCombo, siteCollectionCombo })
                if (combo.Items.Count > 0)
                    combo.SelectedIndex = 0;
            periodCombo.SelectedIndex = (int)PeriodType.Last7Days;
            State = UIState.ParmsNeeded;
        }

        protected virtual void bgWorker_DoWork(object sender, DoWorkEventArgs e) { }

        protected virtual void bgWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e) { }

        protected virtual void reportViewer_Drillthrough(object sender, DrillthroughEventArgs e) { }

        #endregion

        #region Running

        /// <summary>Hands the viewer's links to reportViewer_Drillthrough.</summary>
        protected void InitializeReportViewer()
        {
            reportViewer.Drillthrough -= reportViewer_Drillthrough;
            reportViewer.Drillthrough += reportViewer_Drillthrough;
        }

        /// <summary>
        /// Reads the filters and fetches the report's data on a new worker. A run started before
        /// is dropped: its worker is no longer reportData.bgWorker, so its result is ignored.
        /// With checkFilters, a run the filters cannot make is refused with the reason.
        /// </summary>
        public void RunReport(bool checkFilters)
        {
            string message;
            if (checkFilters && !CanRunReport(out message))
            {
                Messaging.ShowWarning(message);
                return;
            }
            GetReportParmeters();
            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += bgWorker_DoWork;
            worker.RunWorkerCompleted += bgWorker_RunWorkerCompleted;
            reportData.cancelled = false;
            reportData.bgWorker = worker;
            worker.RunWorkerAsync();
        }

        /// <summary>
        /// Sets the axis parameters of a chart: the largest value of the columns, raised to a round
        /// number, or the forced maximum when no value passes it; and a number format with
        /// decimals for values below 10.
        /// </summary>
        protected void AddYAxisParam(List<ReportParameter> parameters, string maxParameter, string formatParameter, DataSet dataSet, double forcedMax, params string[] columns)
        {
            double max = 0;
            if (dataSet != null && dataSet.Tables.Count > 0)
                foreach (DataRow row in dataSet.Tables[0].Rows)
                    foreach (string column in columns)
                        if (row.Table.Columns.Contains(column) && row[column] != DBNull.Value)
                            max = Math.Max(max, Convert.ToDouble(row[column], CultureInfo.InvariantCulture));
            double axisMax;
            if (max <= forcedMax)
                axisMax = forcedMax > 0 ? forcedMax : 1;
            else
            {
                double step = Math.Pow(10, Math.Floor(Math.Log10(max)));
                axisMax = Math.Ceiling(max / step) * step;
            }
            parameters.Add(new ReportParameter(maxParameter, axisMax.ToString(CultureInfo.InvariantCulture)));
            parameters.Add(new ReportParameter(formatParameter, axisMax >= 10 ? "N0" : "N2"));
        }

        #endregion

        #region Filters

        private ValueListItem<int> SelectedFarm
        {
            get { return farmsComboBox.SelectedItem as ValueListItem<int>; }
        }

        /// <summary>Selects the farm of a drill-through; false when the farm list does not hold it.</summary>
        protected bool SelectFarm(int farmID)
        {
            foreach (ValueListItem<int> farm in farmsComboBox.Items)
            {
                if (farm.Value == farmID)
                {
                    farmsComboBox.SelectedItem = farm;
                    return true;
                }
            }
            return false;
        }

        /// <summary>Refills the lists that depend on the farm; "all farms" lists those of every farm.</summary>
        private void FarmChanged()
        {
            ValueListItem<int> farm = SelectedFarm;
            if (farm == null)
                return;
            serverCombo.Items.Clear();
            serverCombo.Items.Add(showAllServers ? new ValueListItem<int>(0, "<All Servers>") : serverSelectOne);
            pageCombo.Items.Clear();
            pageCombo.Items.Add(showAllPages ? new ValueListItem<int>(0, "<All Pages>") : pageSelectOne);
            webApplicationCombo.Items.Clear();
            webApplicationCombo.Items.Add(new ValueListItem<string>("", showAllWebApplications ? "<All Web Applications>" : "<Select a web application>"));
            try
            {
                List<SPMonitoredFarm> farms = farm.Value == 0 ? API.RemoteControl.GetFarms() : new List<SPMonitoredFarm> { new SPMonitoredFarm { SPFarmID = farm.Value } };
                foreach (SPMonitoredFarm f in farms)
                {
                    foreach (SPMonitoredServer server in API.RemoteControl.GetServers(f.SPFarmID))
                        if (showUrlServers || !server.UsedAsURL)
                            serverCombo.Items.Add(new ValueListItem<int>(server.SPServerID, server.ServerName));
                    foreach (SPMonitoredPage page in API.RemoteControl.GetPagesForFarm(f.SPFarmID))
                        pageCombo.Items.Add(new ValueListItem<int>(page.SPMonitoredPageID, page.PageTitle));
                    foreach (SPWebApplication webApp in API.RemoteControl.GetWebAppsForFarm(f.SPFarmID))
                            webApplicationCombo.Items.Add(new ValueListItem<string>(webApp.WebAppID, webApp.WebAppName));
                }
            }
            catch (Exception ex)
            {
                Messaging.ShowError(this, "Unable to read the farm's servers and pages from the collection service.\r\n\r\nError: " + ex.Message);
            }
            serverCombo.SelectedIndex = pageCombo.SelectedIndex = webApplicationCombo.SelectedIndex = 0;
        }

        private void FillSiteCollections()
        {
            ValueListItem<string> webApp = webApplicationCombo.SelectedItem as ValueListItem<string>;
            siteCollectionCombo.Items.Clear();
            siteCollectionCombo.Items.Add(new ValueListItem<int>(0, showAllSiteCollections ? "<All Site Collections>" : "<Select a site collection>"));
            if (webApp != null && webApp.Value != "")
            {
                try
                {
                    foreach (SPSiteCollection sc in API.RemoteControl.GetSiteCollectionsForWebApp(webApp.Value))
                        siteCollectionCombo.Items.Add(new ValueListItem<int>(sc.SCID, sc.URL));
                }
                catch (Exception ex)
                {
                    Messaging.ShowError(this, "Unable to read the site collections from the collection service.\r\n\r\nError: " + ex.Message);
                }
            }
            siteCollectionCombo.SelectedIndex = 0;
        }

        /// <summary>Offers the sample sizes of the period and shows its span.</summary>
        private void PeriodChanged()
        {
            ValueListItem<int> period = periodCombo.SelectedItem as ValueListItem<int>;
            if (period == null)
                return;
            sampleSizeCombo.Items.Clear();
            foreach (SampleSize size in PeriodSampleSizes[(PeriodType)period.Value])
                sampleSizeCombo.Items.Add(new ValueListItem<int>((int)size, size.ToString()));
            sampleSizeCombo.SelectedIndex = 0;
            DateRange range = DateRange.ForPeriod((PeriodType)period.Value, DateTime.Now);
            rangeLabel.Text = string.Format("{0} - {1}", range.UtcStart.ToLocalTime(), range.UtcEnd.ToLocalTime());
        }

        #endregion
    }

    /// <summary>The title, description and instructions of a report, shown until it runs.</summary>
    public class ReportInstructionsControl : UserControl
    {
        private readonly Label title = new Label { Dock = DockStyle.Top, Height = 30, Font = new Font("Arial", 14F, FontStyle.Bold) };
        private readonly Label description = new Label { Dock = DockStyle.Top, Height = 60 };
        private readonly Label instructions = new Label { Dock = DockStyle.Fill };

        public ReportInstructionsControl()
        {
            BackColor = Color.White;
            Padding = new Padding(10);
            Controls.Add(instructions);
            Controls.Add(description);
            Controls.Add(title);
        }

        public string ReportTitle
        {
            get { return title.Text; }
            set { title.Text = value; }
        }

        public string ReportDescription
        {
            get { return description.Text; }
            set { description.Text = value; }
        }

        public string ReportInstructions
        {
            get { return instructions.Text; }
            set { instructions.Text = value; }
        }
    }
}
