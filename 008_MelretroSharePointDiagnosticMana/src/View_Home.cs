/*
 * Builds the home page from two reads of the collection service inside one fill callback of an
 * ObjectTablesPanel. The callback first adds a text line with the service URL and the scheduler's
 * status and any error, and then adds a table of the overview counts. It also stores those counts
 * in Globals.overallStatistics. The status line is captured in a local outside the callback so
 * that it can be put back at the top afterwards.
 */
using Melretro.SharePoint.DiagnosticManager.ManagementConsole.Controls;
using Melretro.SharePoint.DiagnosticManager.ManagementConsole.ServerAPI;

namespace Melretro.SharePoint.DiagnosticManager.ManagementConsole
{
    /// <summary>
    /// The home page: the collection service the console is connected to with its scheduler's
    /// state, then the farms, servers, pages and licences it counts (or the error it returns).
    /// </summary>
    public class View_Home : ViewClass
    {
        private readonly ObjectTablesPanel tables = new ObjectTablesPanel();

        public View_Home()
        {
            helpTopic = SPDMHelp.View_HomePage;
            Controls.Add(tables);
        }

        public override void ShowView()
        {
            viewVisible = true;
            DisplayView();
        }

        public override void RefreshView()
        {
            if (viewVisible)
                DisplayView();
        }

        public override void ClearView()
        {
            tables.Controls.Clear();
        }

        protected override void DisplayView()
        {
            // The URL is built from the same host and port that API.RemoteControl uses, so the
            // line names the service actually called.
            string url = API.GetUrl(Globals.collectionServiceHost, Globals.collectionServicePort);
            string state = null;
            tables.Fill(null, () =>
            {
                string status, error;
                API.RemoteControl.GetSchedulerState(out status, out error);
                state = "Collection service at " + url + ": " + status + (string.IsNullOrEmpty(error) ? "" : "\r\n" + error);
                // The scheduler error, when there is one, goes on a second line of the same text.
                tables.AddText(state);
                Globals.overallStatistics = API.RemoteControl.GetHomePageOverview();
                tables.AddValues("Farms, servers, pages and licences", Globals.overallStatistics);
            }, "View_Home.DisplayView");
            // Suppose the callback built the status line but the panel holds exactly one control
            // afterwards. The line is then added again and moved to index 0, so the status shows
            // before that other control.
            if (state != null && tables.Controls.Count == 1)
            {
                tables.AddText(state);
                tables.Controls.SetChildIndex(tables.Controls[1], 0);
            }
        }
    }
}
