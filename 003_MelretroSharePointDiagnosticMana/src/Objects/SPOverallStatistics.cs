/*
 * Holds the home page counts: ReadDataReader takes the repository totals, and every other field
 * keeps its initial value until other code sets it.
 */
using System;
using System.Data.SqlClient;

namespace Melretro.SharePoint.DiagnosticManager.CoreServices.Objects
{
    /// <summary>
    /// The home page summary. The repository supplies the totals (p_GetOverviewCounts); the remote
    /// control fills the state counts from the current alerts and the licence fields from the
    /// licence summary.
    /// </summary>
    [Serializable]
    public class SPOverallStatistics : SPDataObject
    {
        public int totalFarms;
        /// <summary>
        /// The per-state farm, server and page counts are never read from the row, so they stay at
        /// zero after ReadDataReader.
        /// </summary>
        public int okFarms;
        public int warningFarms;
        public int criticalFarms;
        public int totalServers;
        public int okServers;
        public int warningServers;
        public int criticalServers;
        public int disabledServers;
        public int totalPages;
        public int okPages;
        public int warningPages;
        public int criticalPages;
        public int disabledPages;
        /// <summary>Active, licensed web front ends, against licensedWfeTotal.</summary>
        public int wfes;
        public int licensedWfeTotal;

        /// <summary>
        /// The licence fields below also stay at false, zero or empty after ReadDataReader; none of
        /// them come from the row.
        /// </summary>
        public bool isExpired;
        public bool isTrial;
        public int daysUntilExpires;
        public int licensedFarms;
        public int licensedServers;
        public string licenseScope = "";
        public int totalLicenses;
        public int trialLicenses;
        public int licensesAboutToExpire;
        public int licensesExpired;
        public bool hideWfeWarning;
        /// <summary>
        /// Starts at OK and is not touched by ReadDataReader.
        /// </summary>
        public CoreGlobals.MonitoredStateFlags overallState = CoreGlobals.MonitoredStateFlags.OK;

        public static SPOverallStatistics ReadDataReader(SqlDataReader dataReader)
        {
            // Column names differ in case from the fields, and LicensedWFEs lands in
            // licensedWfeTotal. Example: a row with TotalServers 5 and DisabledServers 1 gives
            // totalServers 5, disabledServers 1 and okServers 0.
            return new SPOverallStatistics()
            {
                totalFarms = getNullableInt(dataReader, "TotalFarms", 0),
                totalServers = getNullableInt(dataReader, "TotalServers", 0),
                disabledServers = getNullableInt(dataReader, "DisabledServers", 0),
                totalPages = getNullableInt(dataReader, "TotalPages", 0),
                disabledPages = getNullableInt(dataReader, "DisabledPages", 0),
                wfes = getNullableInt(dataReader, "WFEs", 0),
                licensedWfeTotal = getNullableInt(dataReader, "LicensedWFEs", 0)
            };
        }
    }
}
