/*
 * Holds the settings for one graph series: a metric number, optional instance and display names,
 * and two flags. Every constructor chains, directly or through another, to the single-metric
 * constructor, which sets the strings to null and the flags to false. The longer constructors then
 * overwrite only the fields they take. Clone builds a new object through the five-argument
 * constructor.
 */
using System;

namespace Melretro.SharePoint.DiagnosticManager.ManagementConsole.Views.Graphs
{
    public class GraphSeries
    {
        public bool queryMetricUseOnly;
        public Int32 metric;
        public String instance;
        public String instanceDisplayName;
        public String displayName;
        public Boolean showThickLine;

        /// <summary>
        /// Base of the constructor chain. Its body runs before the body of any constructor that
        /// chains to it, so those bodies can overwrite these defaults.
        /// </summary>
        public GraphSeries(Int32 inMetric)
        {
            this.metric = inMetric;
            this.instance = null;
            this.instanceDisplayName = null;
            this.displayName = null;
            this.queryMetricUseOnly = false;
            this.showThickLine = false;
        }
        
        public GraphSeries(Int32 inMetric, Boolean inQueryMetricUseOnly)
            : this(inMetric) 
        {
            this.queryMetricUseOnly = inQueryMetricUseOnly;
        }

        public GraphSeries(Int32 inMetric, String inDisplayName, Boolean inQueryMetricUseOnly):this(inMetric)
        {
            this.displayName = inDisplayName;
            this.queryMetricUseOnly = inQueryMetricUseOnly;
        }

        public GraphSeries(Int32 inMetric, String inDisplayName)
            : this(inMetric)
        {
            this.displayName = inDisplayName;
        }

        /// <summary>
        /// The instance comes before the display name here. A caller passing (metric, name,
        /// instance) would swap the two fields.
        /// </summary>
        public GraphSeries(Int32 inMetric, String inInstance, String inDisplayName)
            : this(inMetric)
        {
            this.instance = inInstance;
            this.displayName = inDisplayName;
        }

        /// <summary>
        /// The display name comes before the instance display name. So for (5, "a", "b", "c"),
        /// instance is "a", displayName is "b" and instanceDisplayName is "c".
        /// </summary>
        public GraphSeries(Int32 inMetric, String inInstance, String inDisplayName, String inInstanceDisplayName)
            : this(inMetric)
        {
            this.instance = inInstance;
            this.instanceDisplayName = inInstanceDisplayName;
            this.displayName = inDisplayName;
        }

        public GraphSeries(Int32 inMetric, String inInstance, String inDisplayName, String inInstanceDisplayName, Boolean inQueryMetricUseOnly)
            : this(inMetric, inInstance, inDisplayName, inInstanceDisplayName)
        {
            this.queryMetricUseOnly = inQueryMetricUseOnly;
        }

        /// <summary>
        /// Bodies run innermost first, so showThickLine is assigned last, after the strings and
        /// queryMetricUseOnly.
        /// </summary>
        public GraphSeries(Int32 inMetric, String inInstance, String inDisplayName, String inInstanceDisplayName, bool inQueryMetricUseOnly, Boolean inShowThickLine)
            : this(inMetric, inInstance, inDisplayName, inInstanceDisplayName, inQueryMetricUseOnly)
        {
            this.showThickLine = inShowThickLine;
        }

        /// <summary>
        /// Creates a new object that is a copy of the current instance.
        /// </summary>
        /// <returns>A new object that is a copy of this instance.</returns>
        public GraphSeries Clone()
        {
            // The copy holds the same string references. Strings are immutable, so reassigning a
            // field on either object leaves the other unchanged.
            return new GraphSeries(this.metric, this.instance, this.displayName, 
                this.instanceDisplayName, this.queryMetricUseOnly);
        }
    }
}
