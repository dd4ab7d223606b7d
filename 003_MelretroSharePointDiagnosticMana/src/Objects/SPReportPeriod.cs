using System;
using System.Data.SqlClient;
using BBS.TracerX;

namespace Melretro.SharePoint.DiagnosticManager.CoreServices.Objects
{
    /// <summary>
    /// A report's sampling interval: Value (minutes) and the Label shown for it.
    /// </summary>
    [Serializable]
    public class SPReportInterval : SPDataObject
    {
        public int Value;
        public String Label = "";


        public override void LogLoadInsertParms(SqlParameter[] parameters, Logger logX)
        {
            LoadNamedParms(parameters, logX, "@Value", Value, "@Label", Label);
        }
    }

    /// <summary>
    /// A report's time span: Value (days) and the Label shown for it.
    /// </summary>
    [Serializable]
    public class SPReportPeriod : SPDataObject
    {
        public int Value;
        public String Label = "";


        public override void LogLoadInsertParms(SqlParameter[] parameters, Logger logX)
        {
            LoadNamedParms(parameters, logX, "@Value", Value, "@Label", Label);
        }
    }

    /// <summary>
    /// Which interval a report offers for a period.
    /// </summary>
    [Serializable]
    public class SPReportPeriodInterval : SPDataObject
    {
        public int ReportNumber;
        public int PeriodValue;
        public int IntervalValue;


        public override void LogLoadInsertParms(SqlParameter[] parameters, Logger logX)
        {
            LoadNamedParms(parameters, logX, "@ReportNumber", ReportNumber, "@PeriodValue", PeriodValue, "@IntervalValue", IntervalValue);
        }
    }
}
