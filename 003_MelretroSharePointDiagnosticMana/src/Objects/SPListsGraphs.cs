/*
 * Bundles the data behind the list graphs: a trend series of site collection stats, seven
 * size-bucket counts for a pie chart, and two lists of SPList entries. Only the size buckets are
 * filled by this class, through ReadDataReader_BySize.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;


namespace Melretro.SharePoint.DiagnosticManager.CoreServices.Objects
{
    [Serializable]
    public class SPListsGraphs
    {
        // Trend
        public List<SPSiteCollectionStats> siteCollectionStats;

        // Pie Charts
        public int bySizeA;
        public int bySizeB;
        public int bySizeC;
        public int bySizeD;
        public int bySizeE;
        public int bySizeF;
        public int bySizeG;

        // Insight Lists
        public List<SPList> largestList;
        public List<SPList> largestDocCountList;

        /// <summary>
        /// Fills the seven bySize fields of the passed object from the current row and returns that
        /// same object. The caller must create the object and position the reader on a row first.
        /// </summary>
        public static SPListsGraphs ReadDataReader_BySize(SqlDataReader dataReader, SPListsGraphs obj)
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
