/*
 * Holds four object-count readings for one farm, web application or site collection, taken from
 * the repository at UTC times now and 24 hours, 7 days and 30 days back. Each GetSnapshot method
 * overwrites all four fields. The most recent call therefore decides which scope the snapshot
 * describes, and nothing records which scope that was.
 */
using System;

namespace Melretro.SharePoint.DiagnosticManager.CoreServices.Objects
{
    [Serializable]
    public class SPObjectCountsSnapshot
    {
        /// <summary>
        /// Counts as of the moment a GetSnapshot method runs. The other three fields come from the
        /// same query shifted back in time.
        /// </summary>
        public SPObjectCounts ocounts_current;
        public SPObjectCounts ocounts_24hrs;
        public SPObjectCounts ocounts_7days;
        public SPObjectCounts ocounts_30days;

        // Must be called before data from the server is bound or changed.
        public void GetSnapshotByFarm(int SPFarmID)
        {
            // initialize the object counts snapshot
            ocounts_current = Service.Helpers.RepositoryHelper.GetSPObjectCount_byFarm(SPFarmID, DateTime.UtcNow);
            // Each lookup reads DateTime.UtcNow afresh, so the four points are measured from
            // slightly different instants rather than one captured time.
            ocounts_24hrs = Service.Helpers.RepositoryHelper.GetSPObjectCount_byFarm(SPFarmID, DateTime.UtcNow.AddHours(-24));
            ocounts_7days = Service.Helpers.RepositoryHelper.GetSPObjectCount_byFarm(SPFarmID, DateTime.UtcNow.AddDays(-7));
            ocounts_30days = Service.Helpers.RepositoryHelper.GetSPObjectCount_byFarm(SPFarmID, DateTime.UtcNow.AddDays(-30));
        }

        // Must be called before data from the server is bound or changed.
        public void GetSnapshotByWebApp(string WebAppID)
        {
            // Uses the same four offsets as the farm version, keyed by a string web application id
            // instead of an int.
            ocounts_current = Service.Helpers.RepositoryHelper.GetSPObjectCount_byWebApp(WebAppID, DateTime.UtcNow);
            ocounts_24hrs = Service.Helpers.RepositoryHelper.GetSPObjectCount_byWebApp(WebAppID, DateTime.UtcNow.AddHours(-24));
            ocounts_7days = Service.Helpers.RepositoryHelper.GetSPObjectCount_byWebApp(WebAppID, DateTime.UtcNow.AddDays(-7));
            ocounts_30days = Service.Helpers.RepositoryHelper.GetSPObjectCount_byWebApp(WebAppID, DateTime.UtcNow.AddDays(-30));
        }
    
        // Must be called before data from the server is bound or changed.
        public void GetSnapshotBySiteCollection(int SCID)
        {
            // Uses the same four offsets again, keyed by the site collection id.
            ocounts_current = Service.Helpers.RepositoryHelper.GetSPObjectCount_bySiteCollection(SCID, DateTime.UtcNow);
            ocounts_24hrs = Service.Helpers.RepositoryHelper.GetSPObjectCount_bySiteCollection(SCID, DateTime.UtcNow.AddHours(-24));
            ocounts_7days = Service.Helpers.RepositoryHelper.GetSPObjectCount_bySiteCollection(SCID, DateTime.UtcNow.AddDays(-7));
            ocounts_30days = Service.Helpers.RepositoryHelper.GetSPObjectCount_bySiteCollection(SCID, DateTime.UtcNow.AddDays(-30));
        }
    }
}
