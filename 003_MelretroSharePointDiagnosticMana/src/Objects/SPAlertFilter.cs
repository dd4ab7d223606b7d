using System;
using System.Data.SqlClient;
using BBS.TracerX;

namespace Melretro.SharePoint.DiagnosticManager.CoreServices.Objects
{
    /// <summary>
    /// The conditions of an alert query. An ID of 0 and a Metric of 0 mean "any"; the All*Metrics
    /// flags keep only server, page or content summary metrics; the custom range applies only when
    /// UseCustomDateRange is set. Its only way to the database is LogLoadInsertParms.
    /// </summary>
    [Serializable]
    public class SPAlertFilter : SPDataObject
    {
        public int SPFarmID;
        public int SPServerID;
        public int SPMonitoredPageID;
        public int Metric;
        public bool ShowCurrentAlerts = true;
        public bool ShowOnlyActive = true;
        public bool AllPageMetrics;
        public bool AllServerMetrics;
        public bool AllContentSummaryMetrics;
        public bool UseCustomDateRange;
        public DateTime CustomDateBegin = MinDateTime();
        public DateTime CustomDateEnd = DateTime.UtcNow;

        public override void LogLoadInsertParms(SqlParameter[] parameters, Logger logX)
        {
            LoadNamedParms(parameters, logX,
                "@SPFarmID", SPFarmID,
                "@SPServerID", SPServerID,
                "@SPMonitoredPageID", SPMonitoredPageID,
                "@Metric", Metric,
                "@ShowOnlyActive", ShowOnlyActive,
                "@AllPageMetrics", AllPageMetrics,
                "@AllServerMetrics", AllServerMetrics,
                "@AllContentSummaryMetrics", AllContentSummaryMetrics,
                "@UseCustomDateRange", UseCustomDateRange,
                "@CustomDateBegin", CustomDateBegin,
                "@CustomDateEnd", CustomDateEnd);
        }
    }
}
