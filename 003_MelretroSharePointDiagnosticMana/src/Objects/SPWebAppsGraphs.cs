/*
 * Groups the data behind the web application graphs: a farm-level trend series, the farm's web
 * applications, and lists of the largest and fastest-growing ones.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;


namespace Melretro.SharePoint.DiagnosticManager.CoreServices.Objects
{
    [Serializable]
    public class SPWebAppsGraphs
    {
        // Trend
        public List<SPFarmStats> farmStats;

        // Farm List
        public List<SPWebApplication> farmWebApps;

        // Insight Lists
        public List<SPWebApplication> largestList;
        public List<SPWebApplication> fastestGrowingList;
    }
}
