/*
 * Plots one server's statistics as lines over time. Each AddGraphType call pairs a graph type id
 * with a drop-down entry, and any change of selection, including the first entry being selected,
 * runs DrawGraph. DrawGraph finds the server through the parent area's server view, requests a
 * DataSet from the service and hands it to Plot, which lays the rows out as lines against time
 * columns. ShowMessage switches between the chart and a message label that fill the same space, so
 * only one is visible.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using DravoTec.WinForms;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Objects;
using Melretro.SharePoint.DiagnosticManager.ManagementConsole.ServerAPI;

namespace Melretro.SharePoint.DiagnosticManager.ManagementConsole.Views.Graphs
{
    /// <summary>
    /// A titled chart of one server's metrics. It offers the graph types added to it in a
    /// drop-down, and plots the chosen one from the statistics the service returns for the
    /// server of its view: over the last Globals.graphPeriod hours, up to now or to
    /// Globals.historicalAsOf. When there is nothing to plot it shows its message instead.
    /// </summary>
    public class GraphContainer : BaseContainer
    {
        private readonly Label labelTitle = new Label { Dock = DockStyle.Left, AutoSize = true, Font = new Font("Arial", 9F, FontStyle.Bold), TextAlign = ContentAlignment.MiddleLeft };
        private readonly ComboBox comboGraphType = new ComboBox { Dock = DockStyle.Right, Width = 120, DropDownStyle = ComboBoxStyle.DropDownList, Visible = false };
        private readonly Chart chart = new Chart { Dock = DockStyle.Fill };
        private readonly Label labelMessage = new Label { Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter, Visible = false };
        /// <summary>
        /// Parallel to the drop-down's items: entry i maps to graphTypeIds[i].
        /// </summary>
        private readonly List<int> graphTypeIds = new List<int>();
        /// <summary>
        /// The text shown when there is nothing to plot is chosen by Globals.showCurrentData: this
        /// one for current data, the next for historical data.
        /// </summary>
        private string currentMessage = "No data available for this server.";
        private string historicalMessage = "No data available for this server at the selected time.";

        public GraphContainer()
        {
            Panel header = new Panel { Dock = DockStyle.Top, Height = 24 };
            header.Controls.Add(labelTitle);
            header.Controls.Add(comboGraphType);
            // WinForms docks the last-added control first, so the header is added last to claim
            // the top strip. The chart and the message label then both fill what is left and
            // overlap.
            Controls.Add(chart);
            Controls.Add(labelMessage);
            Controls.Add(header);
            chart.LegendBox.Visible = false;
            comboGraphType.SelectedIndexChanged += (s, e) => DrawGraph();
        }

        public string GraphTitle
        {
            get { return labelTitle.Text; }
            set { labelTitle.Text = value; }
        }

        public void AddGraphType(int id)
        {
            AddGraphType(id, Globals.GraphTypeCollection.GetGraphType(id).Title);
        }

        /// <summary>Offers a graph type under the label; with more than one the drop-down shows.</summary>
        public void AddGraphType(int id, string dropDownLabel)
        {
            graphTypeIds.Add(id);
            comboGraphType.Items.Add(dropDownLabel);
            comboGraphType.Visible = graphTypeIds.Count > 1;
            // Selecting the first entry raises SelectedIndexChanged, so adding the first graph
            // type already draws the graph. Later additions keep the current selection.
            if (comboGraphType.SelectedIndex < 0)
                comboGraphType.SelectedIndex = 0;
        }

        /// <summary>The texts shown when there is nothing to plot, for current and for historical data.</summary>
        public void SetMessageText(string current, string historical)
        {
            currentMessage = current;
            historicalMessage = historical;
        }

        public GraphType CurrentGraphType
        {
            get
            {
                int index = comboGraphType.SelectedIndex;
                // Returns null before any graph type has been added.
                return index < 0 ? null : Globals.GraphTypeCollection.GetGraphType(graphTypeIds[index]);
            }
        }

        public void ClearGraph()
        {
            // Clears data, series and axis labels so that lines and labels from the previous graph
            // do not remain.
            chart.Data.Clear();
            chart.Series.Clear();
            chart.AxisX.Labels.Clear();
            chart.Invalidate();
        }

        /// <summary>Reads the chosen graph's statistics for the view's server and plots them.</summary>
        public void DrawGraph()
        {
            ClearGraph();
            GraphType graphType = CurrentGraphType;
            SPMonitoredServer server = _parentTabAreaView == null || _parentTabAreaView.pSrvView == null || _parentTabAreaView.pSrvView._serverOverview == null
                ? null : _parentTabAreaView.pSrvView._serverOverview.server;
            if (graphType == null || server == null)
            {
                // With no graph type or no server overview, nothing is requested from the service.
                ShowMessage(Globals.showCurrentData ? currentMessage : historicalMessage);
                return;
            }
            try
            {
                // Example: with Globals.graphPeriod at 24 and end at 14:00 local time, start is
                // 14:00 on the day before. Both times are sent in UTC together with the local
                // offset in minutes at end, for example 120 for UTC+2.
                DateTime end = Globals.showCurrentData ? DateTime.Now : Globals.historicalAsOf;
                DateTime start = end.AddHours(-Globals.graphPeriod);
                int utcOffset = (int)TimeZone.CurrentTimeZone.GetUtcOffset(end).TotalMinutes;
                // Per-instance graph types request their Metrics. Other graph types request by
                // instance, using their Counters.
                DataSet statistics = graphType.LoadDynamicInstances
                    ? API.RemoteControl.Report_SPOSWMIStatistics(server.SPServerID, start.ToUniversalTime(), end.ToUniversalTime(), utcOffset, Globals.graphInterval, graphType.Metrics)
                    : API.RemoteControl.Report_SPOSWMIStatistics_byInstance(server.SPServerID, start.ToUniversalTime(), end.ToUniversalTime(), utcOffset, Globals.graphInterval, graphType.Counters);
                // Plot returns 0 when the table is missing or every row was skipped, so an empty
                // result shows the message rather than a blank chart.
                if (Plot(graphType, statistics) == 0)
                    ShowMessage(Globals.showCurrentData ? currentMessage : historicalMessage);
                else
                    ShowMessage(null);
            }
            catch (Exception ex)
            {
                ShowMessage("Unable to read the graph's data from the collection service: " + ex.Message);
            }
        }

        private void ShowMessage(string message)
        {
            labelMessage.Text = message ?? "";
            labelMessage.Visible = message != null;
            // A null message shows the chart. Any other message, including an empty one, hides the
            // chart.
            chart.Visible = message == null;
        }

        /// <summary>
        /// Plots the rows of the metric summary (Metric, Instance, LocalDateTime, AverageValue): one
        /// point for each interval, one line for each series of the graph type, or for a per-instance graph
        /// one line for each metric and instance (without _Total when there are others). Returns the
        /// number of lines.
        /// </summary>
        private int Plot(GraphType graphType, DataSet statistics)
        {
            if (statistics == null || statistics.Tables.Count == 0)
                return 0;
            List<string> lines = new List<string>();
            List<DateTime> times = new List<DateTime>();
            List<KeyValuePair<int, int>> cells = new List<KeyValuePair<int, int>>();
            List<double> values = new List<double>();
            bool hasInstances = false;
            // A DBNull instance converts to an empty string, so rows without an instance do not
            // count as instances.
            foreach (DataRow row in statistics.Tables[0].Rows)
                if (Convert.ToString(row["Instance"]) != "_Total" && Convert.ToString(row["Instance"]) != "")
                    hasInstances = true;
            foreach (DataRow row in statistics.Tables[0].Rows)
            {
                int metric = Convert.ToInt32(row["Metric"]);
                string instance = row["Instance"] == DBNull.Value ? null : Convert.ToString(row["Instance"]);
                string line;
                if (graphType.LoadDynamicInstances)
                {
                    if (graphType.HideTotalIfInstances && hasInstances && instance == "_Total")
                        continue;
                    GraphSeries series = graphType.Series.Find(s => s.metric == metric);
                    // Example: series display name "Processor" and instance "0" give the line
                    // "Processor 0". With no matching series, or an empty display name, the
                    // instance alone names the line.
                    line = series == null || string.IsNullOrEmpty(series.displayName) ? instance : series.displayName + " " + instance;
                }
                else
                {
                    // The index counts only series that are not marked queryMetricUseOnly, which
                    // is why the same filter is applied on the next line.
                    int index = graphType.GetMetricSeries(metric, instance);
                    if (index < 0)
                        continue;
                    line = graphType.Series.FindAll(s => !s.queryMetricUseOnly)[index].displayName;
                }
                // Lines and times are numbered in the order they are first seen. Each cell keeps
                // those numbers until the times are sorted.
                if (!lines.Contains(line))
                    lines.Add(line);
                DateTime time = Convert.ToDateTime(row["LocalDateTime"]);
                if (!times.Contains(time))
                    times.Add(time);
                double value = Convert.ToDouble(row["AverageValue"]);
                // Example: an average of 2048 with a scaling of 1024 is plotted as 2. A scaling of
                // zero leaves the value as it is.
                if (graphType.DivideByScaling && graphType.Scaling != 0)
                    value /= graphType.Scaling;
                cells.Add(new KeyValuePair<int, int>(lines.IndexOf(line), times.IndexOf(time)));
                values.Add(value);
            }
            List<DateTime> sorted = new List<DateTime>(times);
            sorted.Sort();
            for (int i = 0; i < cells.Count; i++)
                chart.Data[cells[i].Key, sorted.IndexOf(times[cells[i].Value])] = values[i];
            for (int i = 0; i < lines.Count; i++)
                chart.Series[i].Text = lines[i];
            for (int i = 0; i < sorted.Count; i++)
                chart.AxisX.Labels[i] = sorted[i].ToString("g");
            chart.AxisY.Title = graphType.YAxisTitle;
            chart.LegendBox.Visible = graphType.ShowLegend;
            chart.Invalidate();
            return lines.Count;
        }
    }
}
