/*
 * Gives readable names to the content-summary alert ids by taking each enum value straight from a
 * CoreGlobals metric constant. An alert id and the matching metric id are therefore the same
 * number, and casting between int and AlertIDs needs no lookup. Nothing here runs any logic: the
 * enum only names values that are defined elsewhere, so a change to a CoreGlobals constant changes
 * the alert id with it.
 */
namespace Melretro.SharePoint.DiagnosticManager.CoreServices
{
    /// <summary>The content-summary alerts of GatherSiteData; the values are CoreGlobals' Metric_ContentSummary_* ids.</summary>
    public static class AlertCatalog
    {
        /// <summary>
        /// Members are ordered by content level, from farm down to single documents; code that
        /// stores or compares these ids goes by number, not by position.
        /// </summary>
        public enum AlertIDs
        {
            /// <summary>
            /// The three Failed constants and the SiteCollection_Incomplete constant come first;
            /// these are the problem alerts, while the rest are totals and growth values.
            /// </summary>
            idFarmContentProblem = CoreGlobals.Metric_ContentSummary_Farm_Failed,
            idWebAppContentProblem = CoreGlobals.Metric_ContentSummary_WebApp_Failed,
            idSiteCollectionContentProblem = CoreGlobals.Metric_ContentSummary_SiteCollection_Failed,
            idSiteCollectionIncomplete = CoreGlobals.Metric_ContentSummary_SiteCollection_Incomplete,
            /// <summary>
            /// Farm-level counts, database size and document size, each as a total and as growth.
            /// </summary>
            idWebAppCountGrowth = CoreGlobals.Metric_ContentSummary_Farm_NewWebApps,
            idTotalWebAppCount = CoreGlobals.Metric_ContentSummary_Farm_TotalWebApps,
            idTotalSizeOfCDBs = CoreGlobals.Metric_ContentSummary_Farm_TotalDBSize,
            idTotalDocSizeInMB = CoreGlobals.Metric_ContentSummary_Farm_TotalDocSize,
            idTotalCDBGrowthInMB = CoreGlobals.Metric_ContentSummary_Farm_TotalDBSize_Growth,
            idTotalDocSizeGrowthInMB = CoreGlobals.Metric_ContentSummary_Farm_TotalDocSize_Growth,
            /// <summary>
            /// Web application level: new and total site collections, and database and document
            /// size as a total and as growth.
            /// </summary>
            idSiteCollectionCountGrowth = CoreGlobals.Metric_ContentSummary_WebApp_NewSC,
            idSiteCollectionCount = CoreGlobals.Metric_ContentSummary_WebApp_TotalSC,
            idCDBSizeInMB = CoreGlobals.Metric_ContentSummary_WebApp_TotalDBSize,
            idDocSizeInMB = CoreGlobals.Metric_ContentSummary_WebApp_TotalDocSize,
            idCDBGrowthInMB = CoreGlobals.Metric_ContentSummary_WebApp_TotalDBSize_Growth,
            idDocSizeGrowthInMB = CoreGlobals.Metric_ContentSummary_WebApp_TotalDocSize_Growth,
            /// <summary>
            /// Site collection level: sites, sizes, lists, list items, libraries, folders and
            /// documents, each paired as growth and total.
            /// </summary>
            idSiteCountGrowth = CoreGlobals.Metric_ContentSummary_SC_NewSites,
            idSiteCount = CoreGlobals.Metric_ContentSummary_SC_TotalSites,
            idSiteCollectionSizeInMB = CoreGlobals.Metric_ContentSummary_SC_TotalDBSize,
            idSiteCollectionDocumentSizeInMB = CoreGlobals.Metric_ContentSummary_SC_TotalDocSize,
            idSiteCollectionSizeGrowthInMB = CoreGlobals.Metric_ContentSummary_SC_TotalDBSize_Growth,
            idSiteCollectionDocumentSizeGrowthInMB = CoreGlobals.Metric_ContentSummary_SC_TotalDocSize_Growth,
            idListCountGrowth = CoreGlobals.Metric_ContentSummary_SC_NewLists,
            idListCount = CoreGlobals.Metric_ContentSummary_SC_TotalLists,
            idListItemCountGrowth = CoreGlobals.Metric_ContentSummary_SC_NewListItems,
            idListItemCount = CoreGlobals.Metric_ContentSummary_SC_TotalListItems,
            idLibraryCountGrowth = CoreGlobals.Metric_ContentSummary_SC_NewLibraries,
            idLibraryCount = CoreGlobals.Metric_ContentSummary_SC_TotalLibraries,
            idFolderCountGrowth = CoreGlobals.Metric_ContentSummary_SC_NewFolders,
            idFolderCount = CoreGlobals.Metric_ContentSummary_SC_TotalFolders,
            idDocumentCountGrowth = CoreGlobals.Metric_ContentSummary_SC_NewDocuments,
            idDocumentCount = CoreGlobals.Metric_ContentSummary_SC_TotalDocuments,
            /// <summary>
            /// The content database members keep their names as they stand while mapping to the
            /// SiteCountIsWarning, SiteCountIsCritical and SiteCountCloseToCritical constants in
            /// that order.
            /// </summary>
            idCDBSizeCurrent = CoreGlobals.Metric_ContentSummary_CDB_TotalDBSize,
            idCDBSiteCollectionWarningCount = CoreGlobals.Metric_ContentSummary_CDB_SiteCountIsWarning,
            idCDBSiteCollectionMaxCount = CoreGlobals.Metric_ContentSummary_CDB_SiteCountIsCritical,
            idCDBSiteCollectionPercentage = CoreGlobals.Metric_ContentSummary_CDB_SiteCountCloseToCritical,
            /// <summary>
            /// Site, list and document levels follow, with fewer measures each than the levels
            /// above.
            /// </summary>
            idSiteLibraryCount = CoreGlobals.Metric_ContentSummary_Site_TotalLibraries,
            idSiteDocumentCount = CoreGlobals.Metric_ContentSummary_Site_TotalDocuments,
            idSiteDocumentSizeInMB = CoreGlobals.Metric_ContentSummary_Site_TotalDocSize,
            idListDocumentCount = CoreGlobals.Metric_ContentSummary_List_TotalDocuments,
            idListDocumentSizeInCB = CoreGlobals.Metric_ContentSummary_List_TotalDocSize,
            idDocumentSizeInCBBiggerThanNKB = CoreGlobals.Metric_ContentSummary_Doc_NewWithSize
        }
    }
}
