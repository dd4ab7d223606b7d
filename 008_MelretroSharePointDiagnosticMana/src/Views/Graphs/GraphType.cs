/*
 * Holds the settings for one chart and its ordered list of series, along with views derived from
 * those series. Series are appended after construction. SetDefaultSeriesCount records the current
 * count as a baseline, and ClearAddedSeries later trims back to that baseline by removing from the
 * end. Series flagged queryMetricUseOnly stay in the list but are skipped by VisibleSeriesCount
 * and GetMetricSeries, so positions from GetMetricSeries count visible series only. Clone copies
 * every setting and fills a new list with a clone of each series.
 */
using System.Collections.Generic;
using System;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Objects;

namespace Melretro.SharePoint.DiagnosticManager.ManagementConsole.Views.Graphs
{
    public class GraphType
    {
        public int ID;

        public string Title;

        public double ForcedMax;

        public bool ShowLegend;

        public DravoTec.WinForms.DockArea LegendDockingStyle;

        public bool DivideByScaling;
        public double Scaling;
        /// <summary>
        /// Returns null rather than an empty array when there are no series; otherwise returns one
        /// metric per series in list order, including query-only series.
        /// </summary>
        public int[] Metrics
        {
            get
            {
                if (Series.Count == 0)
                {
                    return null;
                }

                int[] ret = new int[Series.Count];
                for (int i = 0; i < Series.Count; i++)
                {
                    ret[i] = Series[i].metric;
                }

                return ret;
            }
        }

        /// <summary>
        /// Builds a new DynamicCounter from each series' metric and instance, in list order,
        /// including query-only series; returns null when the list is empty.
        /// </summary>
        public DynamicCounter[] Counters
        {
            get
            {
                if (Series.Count == 0)
                {
                    return null;
                }

                DynamicCounter[] ret = new DynamicCounter[Series.Count];
                for (int i = 0; i < Series.Count; i++)
                {
                    DynamicCounter dc = new DynamicCounter();
                    dc.Metric = Series[i].metric;
                    dc.Instance = Series[i].instance;
                    ret[i] = dc;
                }

                return ret;
            }
        }

        public string YAxisTitle;

        public bool YAXisInterlaced;

        public DravoTec.WinForms.AxisFormat XAxisFormat;

        public bool XAxisStaggered;

        public string ToolTipFormat;

        public DravoTec.WinForms.Gallery Gallery;

        public int Decimals;

        public DravoTec.WinForms.Stacked Stacked;

        public List<GraphSeries> Series;

        public string DropDownName;

        public int DefaultSeriesCount;

        /// <summary>
        /// Counts only series whose queryMetricUseOnly is false, while SeriesCount counts all of
        /// them, so the two differ by the number of query-only series.
        /// </summary>
        public int VisibleSeriesCount
        {
            get
            {
                int count = 0;
                for (int i = 0; i < Series.Count; i++)
                {
                    if (!Series[i].queryMetricUseOnly)
                    {
                        count++;
                    }
                }

                return count;
            }
        }

        public int SeriesCount
        {
            get
            {
                return Series.Count;
            }
        }

        public bool LoadDynamicInstances;
        public bool ForceInstanceLabel;

        public bool HideTotalIfInstances;

        /// <summary>
        /// Starts with an empty series list, so Metrics and Counters return null until series are
        /// added; DefaultSeriesCount starts at 0, which lets ClearAddedSeries empty the list until
        /// a baseline is set.
        /// </summary>
        public GraphType()
        {
            ID = -1;
            Title = "";
            ShowLegend = false;
            LegendDockingStyle = DravoTec.WinForms.DockArea.Right;
            DivideByScaling = true;
            Scaling = 0;
            YAxisTitle = "";
            Decimals = 0;
            ToolTipFormat = "%s was %v {timedate}";
            Gallery = DravoTec.WinForms.Gallery.Lines;
            ForcedMax = 1;
            Stacked = DravoTec.WinForms.Stacked.No;
            XAxisFormat = DravoTec.WinForms.AxisFormat.DateTime;
            XAxisStaggered = false;
            Series = new List<GraphSeries>();
            DefaultSeriesCount = 0;
            LoadDynamicInstances = false;
            ForceInstanceLabel = false;
            this.HideTotalIfInstances = false;
            YAXisInterlaced = true;
            DropDownName = "";
        }

        public GraphType(int inID) : this()
        {
            ID = inID;
        }

        /// <summary>
        /// The copy gets a new list holding each series' Clone() result, so adding or removing
        /// series on the copy leaves this instance's list unchanged.
        /// </summary>
        public GraphType Clone()
        {
            GraphType gt = new GraphType();
            gt.ID = ID;
            gt.Title = Title;
            gt.ForcedMax = ForcedMax;
            gt.ShowLegend = ShowLegend;
            gt.LegendDockingStyle = LegendDockingStyle;
            gt.YAxisTitle = YAxisTitle;
            gt.YAXisInterlaced = YAXisInterlaced;
            gt.ToolTipFormat = ToolTipFormat;
            gt.Gallery = Gallery;
            gt.Decimals = Decimals;
            gt.Stacked = Stacked;
            gt.DivideByScaling = DivideByScaling;
            gt.Scaling = Scaling;
            gt.XAxisFormat = XAxisFormat;
            gt.XAxisStaggered = XAxisStaggered;
            gt.DefaultSeriesCount = DefaultSeriesCount;
            gt.LoadDynamicInstances = LoadDynamicInstances;
            gt.ForceInstanceLabel = ForceInstanceLabel;
            gt.HideTotalIfInstances = HideTotalIfInstances;

            gt.DropDownName = DropDownName;

            gt.Series = new List<GraphSeries>();
            foreach (GraphSeries s in Series)
            {
                gt.Series.Add(s.Clone());
            }

            return gt;
        }

        public void AddSeries(int metric, string instance, string displayName)
        {
            Series.Add(new GraphSeries(metric, instance, displayName));
        }

        public void AddSeries(GraphSeries inSeries)
        {
            Series.Add(inSeries);
        }

        /// <summary>
        /// Removes series from the end until the count equals DefaultSeriesCount, which assumes
        /// added series were appended after the baseline ones; with 5 series and a baseline of 3,
        /// indexes 4 and 3 go, and nothing is removed when the count is already at or below the
        /// baseline.
        /// </summary>
        public void ClearAddedSeries()
        {
            while (Series.Count > DefaultSeriesCount)
            {
                Series.RemoveAt(Series.Count - 1);
            }
        }

        public void ClearSeries()
        {
            Series.Clear();
        }

        /// <summary>
        /// Call this after the base series are in place so that ClearAddedSeries knows how many to
        /// keep.
        /// </summary>
        public void SetDefaultSeriesCount()
        {
            DefaultSeriesCount = Series.Count;
        }

        /// <summary>
        /// Returns the first query-only series with this metric, or null if there is none; visible
        /// series with the same metric are ignored.
        /// </summary>
        public GraphSeries GetMetricUseOnlySeries(int metric)
        {
            GraphSeries rSeries = null;
            foreach (GraphSeries graphSeries in Series)
            {
                if (graphSeries.queryMetricUseOnly && graphSeries.metric == metric)
                {
                    rSeries = graphSeries;
                    break;
                }
            }

            return rSeries;
        }

        /// <summary>
        /// Returns the position among visible series only, or -1 when nothing matches; for series
        /// [visible m1, query-only m2, visible m2], metric 2 gives 1 because the query-only entry
        /// is never counted.
        /// </summary>
        public int GetMetricSeries(int metric, string instance)
        {
            int rInt = -1;
            int actualCount = -1;
            for (int i = 0; i < Series.Count; i++)
            {
                if (!Series[i].queryMetricUseOnly)
                {
                    actualCount++;
                    if (Series[i].metric == metric)
                    {
                        // Treats null and empty instances as the same, so a total series stored
                        // with either form still matches; other instances need exact ordinal
                        // string equality.
                        if (String.IsNullOrEmpty(instance) && String.IsNullOrEmpty(Series[i].instance))
                        {
                            rInt = actualCount;
                            break;
                        }

                        if (instance == Series[i].instance)
                        {
                            rInt = actualCount;
                            break;
                        }
                    }
                }
            }

            return rInt;
        }
    }
}
