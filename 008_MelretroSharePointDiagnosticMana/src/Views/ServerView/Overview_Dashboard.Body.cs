/*
 * Shows the parent ServerView's server overview as tables: the server, its state rollup and its
 * current alerts.
 */
using System.Windows.Forms;
using Melretro.SharePoint.DiagnosticManager.ManagementConsole.Controls;

namespace Melretro.SharePoint.DiagnosticManager.ManagementConsole.Views.ServerView
{
    /// <summary>The server's dashboard: the server, its state and its current alerts.</summary>
    public partial class Overview_Dashboard
    {
        private readonly ObjectTablesPanel tables = new ObjectTablesPanel();

        /// <summary>
        /// The dashboard holds no data of its own. DrawView reads the overview that the parent
        /// ServerView's DisplayView stores in _serverOverview.
        /// </summary>
        public Overview_Dashboard(ServerView parentView)
        {
            pSrvView = parentView;
            Controls.Add(tables);
        }

        public override void ClearView()
        {
            base.ClearView();
            tables.Controls.Clear();
        }

        protected override void DrawView()
        {
            // A null overview gives the no-data message, and a non-null one gives null. The lambda
            // passed below dereferences _serverOverview.
            string message = pSrvView._serverOverview == null ? "No data available for this server." : null;
            tables.Fill(message, () =>
            {
                tables.AddValues("Server " + pSrvView._serverOverview.server.ServerName, pSrvView._serverOverview.server);
                tables.AddValues("State", pSrvView._serverOverview.statusRollup);
                tables.AddTable("Current alerts", pSrvView._serverOverview.currentAlerts);
            }, "Overview_Dashboard.DrawView");
        }
    }
}
