/*
 * Gathers the latest collected counters for one server and, through the alert-aware constructors,
 * marks each counter with its current alert severity and its metric's min, max, average and
 * standard deviation. The four constructors differ only in where the counter list comes from: the
 * repository, the most recent rows, rows as of a UTC date, or a caller's list. Only the two taking
 * alerts run initInternals. The indexers and TryGetCooked then search that one list linearly.
 */
using System;
using System.Collections.Generic;

using BBS.TracerX;

using Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers;

namespace Melretro.SharePoint.DiagnosticManager.CoreServices.Objects
{
    // This class is initialized with a list of all the DynamicCounter records
    // for a given SPServer.  That information is supplemented with MetricState
    // and MetricMin/Max/Avg/Stdev information from any current alerts for the
    // SPServer.
    [Serializable]
    public class SPStatCollection
    {

        public int SPServerID;
        /// <summary>
        /// Shared by all lookups. The counters are annotated in place by initInternals.
        /// </summary>
        protected List<DynamicCounter> _dynamicCounters;
        /// <summary>
        /// Left at DateTime.MinValue unless the as-of constructor sets it. initInternals uses it to
        /// choose which statistics query to run, so it must be assigned before initInternals is
        /// called.
        /// </summary>
        protected DateTime _asOfDate = DateTime.MinValue;

        public SPStatCollection(int SPServerID)
        {
            _dynamicCounters = RepositoryHelper.GetSPOSWMIStats_bySPServerID_MostRecent(SPServerID);
        }

        /// <summary>
        /// Stores the caller's list itself rather than a copy, so later changes to that list are
        /// visible here. No alert states or statistics are applied.
        /// </summary>
        public SPStatCollection(List<DynamicCounter> counters)
        {
            _dynamicCounters = counters;
        }

        public SPStatCollection(int SPServerID, List<SPAlert> currentAlerts)
        {
            _dynamicCounters = RepositoryHelper.GetSPOSWMIStats_wide_bySPServerID_MostRecent(SPServerID);
            initInternals(SPServerID, currentAlerts);
        }

        public SPStatCollection(int SPServerID, List<SPAlert> currentAlerts, DateTime AsOfUTC)
        {
            _dynamicCounters = RepositoryHelper.GetSPOSWMIStats_wide_bySPServerID_MostRecentAsOf(SPServerID, AsOfUTC);
            _asOfDate = AsOfUTC;
            initInternals(SPServerID, currentAlerts);
        }

        /// <summary>
        /// Sorts the caller's alert list in place, because FindAlert's BinarySearch only works on a
        /// list ordered by the same comparer.
        /// </summary>
        protected void initInternals(int SPServerID, List<SPAlert> currentAlerts)
        {
            currentAlerts.Sort(new AlertMetricInstanceComparer());

            List<SPMetricStats> metricStats;
            if (_asOfDate == DateTime.MinValue)
            {
                metricStats = RepositoryHelper.GetSPOSWMIStats_AvgMinMaxStdev_bySPServerID(SPServerID);
            }
            else
            {
                metricStats = RepositoryHelper.GetSPOSWMIStats_AvgMinMaxStdev_bySPServerID_AsOfDate(SPServerID, _asOfDate);
            }
            
            // Add throws ArgumentException if the statistics query returns two rows for one
            // metric.
            Dictionary<int, SPMetricStats> statsDict = new Dictionary<int, SPMetricStats>();

            foreach (SPMetricStats stats in metricStats)
            {
                statsDict.Add(stats.Metric, stats);
            }

            foreach (DynamicCounter dc in _dynamicCounters)
            {
                // The state is set before the statistics check, so a counter with no statistics
                // row still gets OK or its alert's severity.
                SPAlert alert = FindAlert((int)dc.Metric, dc.Instance, currentAlerts);
                SPMetricStats stats;
                bool foundStats = statsDict.TryGetValue((int)dc.Metric, out stats);
                if (alert == null)
                {
                    dc.MetricState = CoreGlobals.MonitoredStateFlags.OK;
                }
                else
                {
                    dc.MetricState = alert.Severity;
                }

                // A missing statistics row leaves the counter's Min, Max, Avg and Stdev untouched
                // and moves on to the next counter.
                if (!foundStats)
                {
                    logX.WarnFormat("Metric {0} '{1}' has no MetricStats record available!",
                                    (int)dc.Metric, dc.MetricName);
                    continue;
                }

                dc.MetricMin = stats.Minimum;
                dc.MetricMax = stats.Maximum;
                dc.MetricAvg = stats.Average;
                dc.MetricStdev = stats.Stdev;
            }
        }

        public List<DynamicCounter> DynamicCounters
        {
            get { return _dynamicCounters; }
        }

        /// <summary>
        /// The first counter's timestamp stands for the whole set. An empty or null list throws
        /// rather than returning a default.
        /// </summary>
        public DateTime UTCCollectionDateTime
        {
            get
            {
                if (_dynamicCounters == null || _dynamicCounters.Count == 0)
                {
                    throw new Exception("No dynamic counters to pull the UTCCollectionDateTime from.");
                }
                return _dynamicCounters[0].UTCCollectionDateTime;
            }
        }

        /// <summary>
        /// Returns a new list that is empty when no counter has the metric.
        /// </summary>
        public List<DynamicCounter> this[int Metric]
        {
            get
            {
                List<DynamicCounter> rc = new List<DynamicCounter>();
                foreach (DynamicCounter dc in _dynamicCounters)
                {
                    if (dc.Metric == Metric)
                        rc.Add(dc);
                }
                return rc;
            }
        }

        public DynamicCounter this[int Metric, string MetricInstance]
        {
            get
            {
                foreach (DynamicCounter dc in _dynamicCounters)
                {
                    // Returns the first match. A counter whose Instance is null would throw
                    // NullReferenceException here.
                    if ((dc.Metric == Metric) && (dc.Instance.CompareTo(MetricInstance) == 0)) return dc;
                }
                return null;
            }
        }

        /// <summary>
        /// A static logger shared by every instance and used for the missing-statistics warning and
        /// by DumpToLog.
        /// </summary>
        protected static BBS.TracerX.Logger logX = BBS.TracerX.Logger.GetLogger("SPStatCollection");

        /// <summary>
        /// Writes each counter at Warn level, so the dump appears even when lower levels are
        /// filtered out.
        /// </summary>
        public void DumpToLog()
        {
            foreach (DynamicCounter dc in _dynamicCounters)
            {
                logX.WarnFormat("Metric ({0}) Instance ({1}) Cooked ({2})", dc.Metric, dc.Instance, dc.Cooked);
            }
        }

        /// <summary>
        /// cooked is 0.0 whenever false is returned.
        /// </summary>
        public bool TryGetCooked(int Metric, string MetricInstance, out double cooked)
        {
            cooked = 0.0;
            foreach (DynamicCounter dc in _dynamicCounters)
            {
                if (dc.Metric == Metric)
                {
                    // A null or empty instance matches any instance. For metric 5 stored with
                    // instances "A" then "B", TryGetCooked(5, "", out c) returns A's value.
                    if (String.IsNullOrEmpty(MetricInstance) || dc.Instance == MetricInstance)
                    {
                        cooked = dc.Cooked;
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Builds a probe alert holding only Metric and Instance, because the comparer looks at
        /// nothing else.
        /// </summary>
        public SPAlert FindAlert(int Metric, string Instance, List<SPAlert> currentAlerts)
        {
            SPAlert alert = new SPAlert();
            alert.Metric = Metric;
            alert.Instance = Instance;

            // A negative result means no match. With duplicate metric and instance pairs,
            // BinarySearch may return any of them.
            int index = currentAlerts.BinarySearch(alert, new AlertMetricInstanceComparer());

            if (index < 0)
            {
                return null;
            }

            return currentAlerts[index];
        }
    }

    /// <summary>
    /// Orders alerts by Metric and then by Instance. (2,"z") sorts before (3,"a"), and (3,"a")
    /// before (3,"b").
    /// </summary>
    internal class AlertMetricInstanceComparer : Comparer<SPAlert>
    {
        public override int Compare(SPAlert x, SPAlert y)
        {
            if (x.Metric < y.Metric)
            {
                return -1;
            }
            if (x.Metric > y.Metric)
            {
                return 1;
            }
            // The instance comparison uses the current culture and throws NullReferenceException
            // if x.Instance is null.
            return (x.Instance.CompareTo(y.Instance));
        }
    }
}
