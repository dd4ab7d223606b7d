/*
 * Declares, inside the partial main form class, a delegate type for showing alert details and
 * returning an exit action, plus an enumeration of tree icon kinds grouped by node type and
 * status.
 */
using Melretro.SharePoint.DiagnosticManager.ManagementConsole.Controls;

namespace Melretro.SharePoint.DiagnosticManager.ManagementConsole
{
    public partial class Form_Main : System.Windows.Forms.Form
    {
        /// <summary>
        /// Any method that takes the alerts list view and the bool and returns a
        /// Form_AlertDetails.ExitAction can be held by this delegate type and then invoked through
        /// a delegate instance.
        /// </summary>
        private delegate Form_AlertDetails.ExitAction ShowAlertDetailsDelegate(OwnerDrawListView listAlerts, bool callerWillHandleViewServer);

        /// <summary>
        /// Members carry implicit values counting up from zero in declaration order (HomePage 0,
        /// Farm 1, Farm_OK 2), so inserting or moving a member changes the number of every member
        /// after it.
        /// </summary>
        private enum TreeIcons
        {
            HomePage,
            Farm,
            Farm_OK,
            Farm_Warning,
            Farm_Critical,
            Farm_Paused,
            Server,
            Server_OK,
            Server_Warning,
            Server_Critical,
            Server_Paused,
            Server_NotLicensed,
            Page,
            Page_OK,
            Page_Warning,
            Page_Critical,
            Page_Paused,
            PagesNode,
            ServersNode,
            AlertsNode,
            Report,
            ReportsNode,
            Resource,
            Resources_OK,
            Resources_Warning,
            Resources_Critical,
            Resources_Unknown,
            Web,
            Web_OK,
            Web_Warning,
            Web_Critical,
            Web_Unknown,
            SQL,
            SQL_OK,
            SQL_Warning,
            SQL_Critical,
            SQL_Unknown,
            SharePoint,
            SharePoint_OK,
            SharePoint_Warning,
            SharePoint_Critical,
            SharePoint_Unknown,
            Pages,
            Pages_OK,
            Pages_Warning,
            Pages_Critical,
            Pages_Unknown,
            Overview,
            Overview_OK,
            Overview_Warning,
            Overview_Critical,
            Overview_Unknown,
            WebApps,
            WebApp,
            SiteCollection,
            Server_New,
            Server_New_OK,
            Server_New_Warning,
            Server_New_Critical,
            Server_New_Paused,
            Server_New_NotLicensed,
            CustomReportsNode,
            CustomReportNode,
            Cluster,
            FarmReportNode,
            ServerReportNode,
            PageReportNode,
            /// <summary>
            /// This is the last member, so its implicit value, 67, is the highest in the
            /// enumeration.
            /// </summary>
            ContentSummaryReportNode
        }
    }
}
