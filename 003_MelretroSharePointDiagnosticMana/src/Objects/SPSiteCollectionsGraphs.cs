/*
 * Groups the data behind the site collection graphs: a web application trend series, the farm's
 * site collections, and lists of the largest and fastest-growing ones.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;


namespace Melretro.SharePoint.DiagnosticManager.CoreServices.Objects
{
    [Serializable]
    public class SPSiteCollectionsGraphs
    {
        // Trend
        public List<SPWebAppStats> webAppStats;

        // Farm List
        public List<SPSiteCollection> farmSiteCollections;

        // Insight Lists
        public List<SPSiteCollection> largestList;
        public List<SPSiteCollection> fastestGrowingList;
    }
}
