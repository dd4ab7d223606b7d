/*
 * Rates each control of a page's latest component analysis as poor, fair or good. The render time
 * is compared with the page's per-metric thresholds, fetched from the collection service.
 * PerformanceData holds the rated list, which is read through owner.performanceData by the summary
 * view (counts and averages) and the details view (rows filtered by the owner's flags). The shared
 * base's LoadView asks the owning page view to load the selected WFE's analysis, picks a message
 * when none can be shown, and calls Show with whether the views may display data. PageChartManager
 * turns a list of load statistics into one chart point for each UTC hour.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DravoTec.WinForms;
using Melretro.SharePoint.DiagnosticManager.CoreServices;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Objects;
using Melretro.SharePoint.DiagnosticManager.ManagementConsole.Controls;
using Melretro.SharePoint.DiagnosticManager.ManagementConsole.ServerAPI;

namespace Melretro.SharePoint.DiagnosticManager.ManagementConsole
{
    /// <summary>
    /// The controls of a page's latest component analysis on one WFE, each rated against the
    /// page's render time thresholds: poor past the critical one, fair past the warning one. The
    /// analysis gives render times in seconds and sizes in KB; the thresholds are in milliseconds.
    /// </summary>
    public class PerformanceData
    {
        public readonly List<ControlData> Controls = new List<ControlData>();

        public void LoadData(SPPageDetailsOverview overview)
        {
            // The list is cleared before the null check, so a missing overview or analysis leaves
            // it empty rather than holding the previous page's controls.
            Controls.Clear();
            if (overview == null || overview.latest == null)
                return;
            Dictionary<int, SPMetricThreshold> thresholds = new Dictionary<int, SPMetricThreshold>();
            // Keyed by metric, so if the service returns two thresholds for the same metric, the
            // later one wins.
            foreach (SPMetricThreshold threshold in API.RemoteControl.GetSPMetricThresholdForPage(overview.page.SPMonitoredPageID))
                thresholds[threshold.Metric] = threshold;
            // Each kind of control is rated against its own metric's threshold.
            Add(overview.latest.htmlControls.Cast<SPPageDetailControl>(), ControlData.ControlType.HtmlControl, thresholds, CoreGlobals.Metric_PageDetailHTMLControlLoadTime);
            Add(overview.latest.webParts.Cast<SPPageDetailControl>(), ControlData.ControlType.WebPart, thresholds, CoreGlobals.Metric_PageDetailWebPartLoadTime);
            Add(overview.latest.webControls.Cast<SPPageDetailControl>(), ControlData.ControlType.WebControl, thresholds, CoreGlobals.Metric_PageDetailWebControlLoadTime);
            // The sort uses ControlData's own comparison, and the details view lists controls in
            // that order.
            Controls.Sort();
        }

        private void Add(IEnumerable<SPPageDetailControl> controls, ControlData.ControlType type, Dictionary<int, SPMetricThreshold> thresholds, int metric)
        {
            SPMetricThreshold threshold;
            // If the page has no threshold for this metric, threshold stays null, and Rate then
            // rates every control of this kind Good.
            thresholds.TryGetValue(metric, out threshold);
            foreach (SPPageDetailControl control in controls)
                Controls.Add(new ControlData
                {
                    name = control.ControlName,
                    id = control.ControlID,
                    controlType = type,
                    startTime = control.StartTime,
                    endTime = control.EndTime,
                    renderTimeInSec = control.RenderTime,
                    renderQuality = Rate(control.RenderTime * 1000, threshold),
                    objectSizeInBytes = control.ObjectSize * 1024,
                    renderTimeWeight = control.ExecWeight,
                    objectSizeWeight = control.ObjectWeight
                });
        }

        /// <summary>Poor past an enabled critical threshold, fair past an enabled warning one, else good.</summary>
        public static CoreGlobals.RenderQuality Rate(float renderTimeMs, SPMetricThreshold threshold)
        {
            // With warning 250 and critical 500, a render time of 0.3 s (300 ms) is Fair, and 600
            // ms is Poor. The tests are strict, so exactly 500 ms is still only Fair.
            if (threshold != null && threshold.Enabled)
            {
                if (threshold.CriticalEnabled && renderTimeMs > threshold.CriticalThreshold)
                    return CoreGlobals.RenderQuality.Poor;
                if (threshold.WarningEnabled && renderTimeMs > threshold.WarningThreshold)
                    return CoreGlobals.RenderQuality.Fair;
            }
            return CoreGlobals.RenderQuality.Good;
        }

        public int Count(ControlData.ControlType type, CoreGlobals.RenderQuality quality)
        {
            return Controls.Count(c => c.controlType == type && c.renderQuality == quality);
        }

        public float AverageRenderTimeInSec(ControlData.ControlType type)
        {
            List<ControlData> ofType = Controls.FindAll(c => c.controlType == type);
            // Average throws on an empty sequence, so a kind with no controls reports 0.
            return ofType.Count == 0 ? 0 : ofType.Average(c => c.renderTimeInSec);
        }
    }

    /// <summary>
    /// Plots a page's load statistics on a chart, one point an hour: the average load time of the
    /// loads that succeeded, or the percentage of loads that succeeded.
    /// </summary>
    public class PageChartManager
    {
        private readonly Chart chart;
        /// <summary>
        /// Chooses the statistic plotted: the success percentage when true, otherwise the average
        /// load time.
        /// </summary>
        private readonly bool availability;
        private List<SPPageStatistic> stats;

        public PageChartManager(Chart chart, bool availability)
        {
            this.chart = chart;
            this.availability = availability;
        }

        public List<SPPageStatistic> Stats
        {
            get { return stats; }
            set
            {
                stats = value;
                // The chart is cleared before the null check, so assigning null leaves an empty
                // chart.
                ClearChartData();
                if (value == null)
                    return;
                int point = 0;
                // Each statistic is grouped by its UTC collection time with minutes and seconds
                // dropped, so 14:05 and 14:50 fall in the same 14:00 point. The groups are ordered
                // so that points run forward in time.
                foreach (IGrouping<DateTime, SPPageStatistic> hour in value.GroupBy(s => new DateTime(s.UTCCollectionDateTime.Year, s.UTCCollectionDateTime.Month, s.UTCCollectionDateTime.Day, s.UTCCollectionDateTime.Hour, 0, 0)).OrderBy(g => g.Key))
                {
                    List<SPPageStatistic> succeeded = hour.Where(s => s.PageLoadSucceeded).ToList();
                    // A group is never empty, so the division is safe; 3 successes out of 4 loads
                    // plot 75. For load time, only successful loads are averaged, and an hour with
                    // none gets ChartData.Hidden instead of a zero.
                    double value2 = availability
                        ? 100.0 * succeeded.Count / hour.Count()
                        : succeeded.Count == 0 ? ChartData.Hidden : succeeded.Average(s => (double)s.LoadTime);
                    chart.Data[0, point] = value2;
                    // The hour key is built from UTC fields, so it is marked UTC before being
                    // converted to local time for the label.
                    chart.AxisX.Labels[point] = DateTime.SpecifyKind(hour.Key, DateTimeKind.Utc).ToLocalTime().ToString("g");
                    point++;
                }
                chart.Series[0].Text = availability ? "Availability (%)" : "Load time (ms)";
                chart.Invalidate();
            }
        }

        public void ClearChartData()
        {
            chart.Data.Clear();
            chart.Series.Clear();
            chart.AxisX.Labels.Clear();
            chart.Invalidate();
        }
    }

    /// <summary>Base of the component analysis views of a page: they show the WFE chosen in the page view.</summary>
    public abstract class PageAnalysisView : UserControl
    {
        protected readonly View_MonitoredPage owner;
        /// <summary>
        /// Hidden and empty until LoadView has a reason to show.
        /// </summary>
        protected readonly Label labelMessage = new Label { Dock = DockStyle.Top, AutoSize = true, Visible = false, Padding = new Padding(6) };

        protected PageAnalysisView(View_MonitoredPage owner)
        {
            this.owner = owner;
            BackColor = Color.White;
            Controls.Add(labelMessage);
        }

        /// <summary>Loads the WFE's analysis when needed, then shows it; a WFE without one shows why.</summary>
        public void LoadView()
        {
            // The owning page view does the loading; this call returns false when the selected WFE
            // has nothing to show.
            bool loaded = owner.LoadSelectedPageDetailOverview();
            string message = null;
            // A negative SelectedWebFrontEndId means no WFE is chosen, which gives a different
            // message from a WFE that has no analysis.
            if (!loaded)
                message = owner.SelectedWebFrontEndId < 0 ? "No web front end is selected." : "No component analysis is available for this web front end.";
            else if (!owner.DoComponentAnalysis)
                message = "Component analysis is turned off for this page.";
            labelMessage.Text = message ?? "";
            labelMessage.Visible = message != null;
            // Data is passed as available only when it loaded and no message is shown, so an
            // analysis loaded while analysis is turned off for the page is still hidden.
            Show(loaded && message == null);
        }

        protected abstract void Show(bool analysisAvailable);
    }

    /// <summary>Poor, fair and good counts and the average render time of each kind of control.</summary>
    public class PageSummaryView : PageAnalysisView
    {
        private readonly ControlStatus htmlControls = new ControlStatus { Title = "HTML controls", Dock = DockStyle.Top };
        private readonly ControlStatus webParts = new ControlStatus { Title = "Web parts", Dock = DockStyle.Top };
        private readonly ControlStatus webControls = new ControlStatus { Title = "Web controls", Dock = DockStyle.Top };

        public PageSummaryView(View_MonitoredPage owner) : base(owner)
        {
            Controls.Add(webControls);
            Controls.Add(webParts);
            Controls.Add(htmlControls);
            labelMessage.BringToFront();
        }

        protected override void Show(bool analysisAvailable)
        {
            Populate(htmlControls, ControlData.ControlType.HtmlControl, analysisAvailable);
            Populate(webParts, ControlData.ControlType.WebPart, analysisAvailable);
            Populate(webControls, ControlData.ControlType.WebControl, analysisAvailable);
        }

        private void Populate(ControlStatus status, ControlData.ControlType type, bool analysisAvailable)
        {
            // The numbers come from the owner's shared PerformanceData, which LoadView has just
            // loaded.
            PerformanceData data = owner.performanceData;
            if (analysisAvailable)
                status.PopulateValues(data.Count(type, CoreGlobals.RenderQuality.Poor), data.Count(type, CoreGlobals.RenderQuality.Fair),
                                      data.Count(type, CoreGlobals.RenderQuality.Good), data.AverageRenderTimeInSec(type));
            else
                status.ClearValues();
        }
    }

    /// <summary>Every control of the analysis, slowest first, as the page view's filters allow.</summary>
    public class PageDetailsView : PageAnalysisView
    {
        private readonly ListView listControls = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true };

        public PageDetailsView(View_MonitoredPage owner) : base(owner)
        {
            foreach (string column in new[] { "Control", "ID", "Type", "Render time", "Quality", "Size (bytes)" })
                listControls.Columns.Add(column, 110);
            Controls.Add(listControls);
            labelMessage.BringToFront();
        }

        protected override void Show(bool analysisAvailable)
        {
            // Clearing here leaves the list empty when no analysis is available; FiltersUpdated
            // clears again before filling.
            listControls.Items.Clear();
            if (analysisAvailable)
                FiltersUpdated();
        }

        /// <summary>Lists the controls again under the page view's filters.</summary>
        public void FiltersUpdated()
        {
            // Suspends redrawing while the whole list is rebuilt, and EndUpdate at the end redraws
            // it once.
            listControls.BeginUpdate();
            listControls.Items.Clear();
            foreach (ControlData control in owner.performanceData.Controls)
            {
                // Any type that is neither HtmlControl nor WebPart follows the web controls
                // filter. Likewise, any quality other than Poor or Fair follows the OK filter.
                bool typeShown = control.controlType == ControlData.ControlType.HtmlControl ? owner.filterShowHtmlControls
                    : control.controlType == ControlData.ControlType.WebPart ? owner.filterShowWebParts : owner.filterShowWebControls;
                bool qualityShown = control.renderQuality == CoreGlobals.RenderQuality.Poor ? owner.filterShowPoorControls
                    : control.renderQuality == CoreGlobals.RenderQuality.Fair ? owner.filterShowFairControls : owner.filterShowOKControls;
                if (typeShown && qualityShown)
                    listControls.Items.Add(new ListViewItem(new[] { control.name, control.id, control.controlType.ToString(),
                        Helpers.GetRenderTimeString(control.renderTimeInSec), control.renderQuality.ToString(), control.objectSizeInBytes.ToString("0") }));
            }
            listControls.EndUpdate();
        }
    }

    /// <summary>The page's availability and load time on the WFE over the last 7 days.</summary>
    public class PageGraphsView : PageAnalysisView
    {
        public readonly Chart chartAvailability = new Chart { Dock = DockStyle.Fill };
        public readonly Chart chartLoadTime = new Chart { Dock = DockStyle.Fill };

        public PageGraphsView(View_MonitoredPage owner) : base(owner)
        {
            TableLayoutPanel table = new TableLayoutPanel { Dock = DockStyle.Fill, RowCount = 2, ColumnCount = 1 };
            table.RowStyles.Add(new RowStyle(SizeType.Percent, 50));
            table.RowStyles.Add(new RowStyle(SizeType.Percent, 50));
            chartAvailability.Titles.Add(new TitleDockable("Availability (last 7 days)"));
            chartLoadTime.Titles.Add(new TitleDockable("Load time (last 7 days)"));
            table.Controls.Add(chartAvailability, 0, 0);
            table.Controls.Add(chartLoadTime, 0, 1);
            Controls.Add(table);
            labelMessage.BringToFront();
        }

        /// <summary>
        /// Does nothing, so the charts keep whatever data they already hold; LoadView still shows
        /// or hides the message above them.
        /// </summary>
        protected override void Show(bool analysisAvailable) { }
    }
}
