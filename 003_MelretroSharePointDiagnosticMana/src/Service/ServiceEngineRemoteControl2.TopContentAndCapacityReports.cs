using System;
using BBS.TracerX;
using System.Data;

namespace Melretro.SharePoint.DiagnosticManager.CoreServices.Service
{
    /// <summary>
    /// When a remote client is able to access our local AppDomain, this MarshalByRefObject will be used to represent
    /// that AppDomain and allow the client to "connect" to our service engine and start using it.
    /// All of it's methods MUST be thread-safe.
    /// </summary>
    public partial class ServiceEngineRemoteControl2: MarshalByRefObject
    {
        private static Logger logX = Logger.GetLogger("Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl2");

        #region Reporting
        /// <summary>
        /// Retrieves two datasets containing the largest site collections and the fastest growing site collections that
        /// meet the criteria specified in the paramaters
        /// </summary>
        /// <param name="SPFarmID"></param>
        /// <param name="WebAppID"></param>
        /// <param name="recordCount">Maximum number of records to return (ie: top 10)</param>
        /// <param name="LargestSiteCollections">DataSet containing the site collection that match the criteria specified sorte by size descending</param>
        /// <param name="FastestGrowingSiteCollections">DataSet containing the site collection that match the criteria specified sorted by growth rate descending</param>
        public void Report_TopSiteCollections(int SPFarmID, string WebAppID, int recordCount, out DataSet LargestSiteCollections, out DataSet FastestGrowingSiteCollections)
        {
            // The DebugCall scope is opened first so the access check, the impersonation and any
            // failure are all logged inside this method's trace.
            using (logX.DebugCall())
            {
                // Checked before impersonating, so the state and access test runs as the calling
                // identity and rejected callers never take on the service identity.
                CheckServerStateAndUserAccess();
                // The repository queries run as the service identity; disposing this at the end of
                // the block ends the impersonation before the out values reach the client.
                using (new Helpers.Impersonate(ServiceEngine.Instance.serviceIdentity))
                {
                    try
                    {
                        // Out parameters must be assigned on every path; clearing them first keeps
                        // that rule even if the first query throws.
                        LargestSiteCollections = null;
                        FastestGrowingSiteCollections = null;
                        // Get largest site collections
                        LargestSiteCollections = Helpers.RepositoryHelper.Reporting_LargestSiteCollections(SPFarmID, WebAppID, recordCount);

                        // Get fastest growing site Collections
                        FastestGrowingSiteCollections = Helpers.RepositoryHelper.Reporting_FastestGrowingSiteCollections(SPFarmID, WebAppID, recordCount);
                    }
                    catch (Exception ex)
                    {
                        // The logged name lacks the "2" of this class, so searches for these
                        // errors must use the ServiceEngineRemoteControl prefix.
                        logX.Error("Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl.Report_TopSiteCollections", ex);
                        // Rethrown unchanged after logging so the remote client still receives the
                        // original exception.
                        throw;
                    }
                }
            }
        }
        /// <summary>
        /// Retrieves two datasets containing the largest sites and the fastest growing sites that
        /// meet the criteria specified in the paramaters
        /// </summary>
        /// <param name="SPFarmID"></param>
        /// <param name="WebAppID"></param>
        /// <param name="SCID"></param>
        /// <param name="recordCount">Number of records to return (top x)</param>
        /// <param name="LargestSites">DataSet containing the sites that match the criteria specified sorted by size descending</param>
        /// <param name="FastestGrowingSites">DataSet containing the sites that match the criteria specified sorted by growth rate descending</param>
        public void Report_TopSites(int SPFarmID, string WebAppID, int SCID, int recordCount, out DataSet LargestSites, out DataSet FastestGrowingSites)
        {
            using (logX.DebugCall())
            {
                // Same order as Report_TopSiteCollections: check as the caller, then impersonate
                // for the queries.
                CheckServerStateAndUserAccess();
                using (new Helpers.Impersonate(ServiceEngine.Instance.serviceIdentity))
                {
                    try
                    {
                        // Set before the queries so both out parameters are assigned before
                        // anything can throw.
                        LargestSites = null;
                        FastestGrowingSites = null;
                        // Get largest sites
                        LargestSites = Helpers.RepositoryHelper.Reporting_LargestSites(SPFarmID, WebAppID, SCID, recordCount);

                        // Get fastest growing sites
                        FastestGrowingSites = Helpers.RepositoryHelper.Reporting_FastestGrowingSites(SPFarmID, WebAppID, SCID, recordCount);
                    }
                    catch (Exception ex)
                    {
                        logX.Error("Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl.Report_TopSites", ex);
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Retrieves DataSet containing summary level information about content capacity for every drive for every server
        /// in the farm specified.
        /// </summary>
        /// <param name="SPFarmID"></param>
        /// <returns></returns>
        public DataSet Report_FarmCapacitySummary(int SPFarmID)
        {
            // Declared outside the using blocks; the return inside them still runs the
            // impersonation and trace disposals before the value leaves.
            DataSet ds = null;
            using (logX.DebugCall())
            {
                CheckServerStateAndUserAccess();
                using (new Helpers.Impersonate(ServiceEngine.Instance.serviceIdentity))
                {
                    try
                    {
                        //get disk capacity data from the database
                        ds = Helpers.RepositoryHelper.Reporting_GetDiskCapacityData_byFarmID(SPFarmID);

                        return ds;
                    }
                    catch (Exception ex)
                    {
                        logX.Error("Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl.Report_FarmCapacitySummary", ex);
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Retrieves two datasets containing the disk capacity data and the SQL data for the server specified
        /// </summary>
        /// <param name="SPServerID">server id</param>
        /// <param name="diskCapacityData">returns the disk capacity data</param>
        /// <param name="sqlCapacityData">returns the SQL data</param>
        public void Report_ServerCapacitySummary(int SPServerID, out DataSet diskCapacityData, out DataSet sqlCapacityData)
        {
            using (logX.DebugCall())
            {                
                CheckServerStateAndUserAccess();
                using (new Helpers.Impersonate(ServiceEngine.Instance.serviceIdentity))
                {
                    try
                    {
                        // Both outputs start null so a failure in the disk query leaves the SQL
                        // output assigned as well.
                        diskCapacityData = null;
                        sqlCapacityData = null;
                        
                        diskCapacityData = Helpers.RepositoryHelper.Reporting_GetDiskCapacityData_byServerID(SPServerID);

                        // Runs only if the disk query succeeded; either failure reaches the caller
                        // as an exception, not as a partial result.
                        sqlCapacityData = Helpers.RepositoryHelper.Reporting_GetDiskSQLData_byServerID(SPServerID);
                    }
                    catch (Exception ex)
                    {
                        logX.Error("Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl.Report_ServerCapacitySummary", ex);
                        throw;
                    }
                }
            }
        }
        #endregion
    }
}
