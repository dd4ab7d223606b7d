/*
 * Holds the data for the site graphs: a site collection trend series, two pie charts bucketed by
 * age and by size, and lists of the largest and fastest-growing sites. Each static reader fills
 * the fields of one chart on an object supplied by the caller, from the current row. One instance
 * can therefore take both charts, each read from a row that carries its own columns.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;


namespace Melretro.SharePoint.DiagnosticManager.CoreServices.Objects
{
    [Serializable]
    public class SPSitesGraphs
    {
        // Trend
        public List<SPSiteCollectionStats> siteCollectionStats;

        // Pie Charts
        public int byAge1;
        public int byAge7;
        public int byAge30;
        public int byAge60;
        public int byAge90;
        public int byAge180;
        public int byAge365;
        public int byAge720;
        public int byAgeOld;
        public int byAgeNA;
        public int bySizeA;
        public int bySizeB;
        public int bySizeC;
        public int bySizeD;
        public int bySizeE;
        public int bySizeF;
        public int bySizeG;

        // Insight Lists
        public List<SPSite> largestList;
        public List<SPSite> fastestGrowingList;

        /// <summary>
        /// Sets only the ten byAge fields and returns the same object. The size fields are left as
        /// they were.
        /// </summary>
        public static SPSitesGraphs ReadDataReader_ByAge(SqlDataReader dataReader, SPSitesGraphs obj)
        {
            obj.byAge1 = SPDataObject.getNullableInt(dataReader, "byAge1");
            obj.byAge7 = SPDataObject.getNullableInt(dataReader, "byAge7");
            obj.byAge30 = SPDataObject.getNullableInt(dataReader, "byAge30");
            obj.byAge60 = SPDataObject.getNullableInt(dataReader, "byAge60");
            obj.byAge90 = SPDataObject.getNullableInt(dataReader, "byAge90");
            obj.byAge180 = SPDataObject.getNullableInt(dataReader, "byAge180");
            obj.byAge365 = SPDataObject.getNullableInt(dataReader, "byAge365");
            obj.byAge720 = SPDataObject.getNullableInt(dataReader, "byAge720");
            obj.byAgeOld = SPDataObject.getNullableInt(dataReader, "byAgeOld");
            obj.byAgeNA = SPDataObject.getNullableInt(dataReader, "byAgeNA");
            return obj;
        }

        /// <summary>
        /// Sets only the seven bySize fields and leaves the age fields untouched, so calling both
        /// readers on one object in either order gives the same result.
        /// </summary>
        public static SPSitesGraphs ReadDataReader_BySize(SqlDataReader dataReader, SPSitesGraphs obj)
        {
            obj.bySizeA = SPDataObject.getNullableInt(dataReader, "bySizeA");
            obj.bySizeB = SPDataObject.getNullableInt(dataReader, "bySizeB");
            obj.bySizeC = SPDataObject.getNullableInt(dataReader, "bySizeC");
            obj.bySizeD = SPDataObject.getNullableInt(dataReader, "bySizeD");
            obj.bySizeE = SPDataObject.getNullableInt(dataReader, "bySizeE");
            obj.bySizeF = SPDataObject.getNullableInt(dataReader, "bySizeF");
            obj.bySizeG = SPDataObject.getNullableInt(dataReader, "bySizeG");
            return obj;
        }

    }
}
