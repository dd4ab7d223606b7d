using System.ComponentModel;
using Melretro.SharePoint.DiagnosticManager.ManagementConsole.ServerAPI;

namespace Melretro.SharePoint.DiagnosticManager.ManagementConsole
{
    /// <summary>
    /// The built-in CPU statistics report: CannedCustomReport over the service's built-in report of
    /// that title, whose ID is read from the service when the report first runs.
    /// </summary>
    public class CPUSummaryReport : CannedCustomReport
    {
        protected override void LoadCustomReport()
        {
            _builtinReport = true;
            _builtinReportName = ReportsHelpers.GetReportTitle(ReportTypes.CPUSummary);
            _customReportName = _builtinReportName;
        }

        protected override ReportTypes GetReportType()
        {
            return ReportTypes.CPUSummary;
        }

        protected override void bgWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            if (CustomReportID < 0)
                CustomReportID = API.RemoteControl.GetBuiltinReport(_builtinReportName).ReportID;
            base.bgWorker_DoWork(sender, e);
        }
    }
}
