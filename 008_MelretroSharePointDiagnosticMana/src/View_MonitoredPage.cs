/*
 * Fills the server list of one monitored page's view with a row per server, and rolls the load
 * time, component and diagnostic-area states into a status column and a row icon. It also drives
 * the page summary, details and graph panels from the chosen row or WFE. LoadWfeList clears and
 * rebuilds the list, comboWfes and the WFEIds list together, so combo index i keeps mapping to
 * WFEIds[i]. Choosing the details tab or a combo entry sets SelectedWfeId.
 * LoadSelectedPageDetailOverview then fetches data only when that ID differs from LoadedWfeId, and
 * keeps the charts, performanceData and ServerPageOverview for later calls. The inComboChange flag
 * stops combo changes made in code from reloading views, and sortColumn with listServers.Sorting
 * records the sort so a second click on a column flips its direction.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DevComponents.DotNetBar;
using Melretro.SharePoint.DiagnosticManager.CoreServices;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Objects;
using Melretro.SharePoint.DiagnosticManager.ManagementConsole.Controls;
using Melretro.SharePoint.DiagnosticManager.ManagementConsole.ServerAPI;

namespace Melretro.SharePoint.DiagnosticManager.ManagementConsole
{
    public partial class View_MonitoredPage : ViewClass
    {
        /// <summary>
        /// Rebuilds the server rows and returns the number of servers added to comboWfes, which are
        /// the servers not used as the URL host; returns 0 for an inactive page. Every branch gives
        /// each row twelve cells: the item text plus eleven subitems. This keeps the fixed indexes
        /// used below lined up: 1 name, 2 status, 3 load time, 4 to 6 components, 7 to 10
        /// diagnostic areas, 11 last analysis time.
        /// </summary>
        private int LoadWfeList()
        {
            int wfeCount = 0;

            // The combo and WFEIds are cleared side by side because later code reads WFEIds by
            // combo index.
            listServers.Items.Clear();
            comboWfes.Items.Clear();
            WFEIds.Clear();
            
            //clearing sorting one new data
            ResetSort();
            
            // This early exit leaves the list and combo empty and shows the disabled message, so
            // the empty-list branch at the end is never reached for an inactive page.
            if (!_pageOverview.page.Active)
            {
                panelLoadError.ForeColor = Color.Black;
                panelLoadError.Text = "Page Monitoring Disabled";
                panelLoadError.Text2 = "Monitoring of this page has been disabled. " +
                    "To restart monitoring, select Enable Page from the Monitored Pages view.";
                panelLoadError.Visible = true;
                panelLoadError.BringToFront();
                return 0;
            }

            if (_pageOverview.serversForPage != null)
            { 
                foreach (SPServerPageOverview serverOverview in _pageOverview.serversForPage)
                {
                    // The item text stays empty so column 0 carries only the row image; the server
                    // name goes into subitem 1.
                    OwnerDrawListViewItem item = new OwnerDrawListViewItem("");

                    // When the page is limited to a chosen set of WFEs, rows for servers outside
                    // that set are dropped unless checkShowAllWfes is ticked. Dropped servers also
                    // never enter comboWfes or WFEIds.
                    if (!_pageOverview.page.OnlyUseURLServer && !_pageOverview.page.MonitorAllWFEs)
                    {
                        checkShowAllWfes.Visible = false;
                        if (!checkShowAllWfes.Checked && !IsPageMonitoredOnWfe(serverOverview.server.SPServerID))
                            continue;
                    }
                    else
                    {
                        checkShowAllWfes.Visible = false;
                    }

                    String serverName = serverOverview.server.ServerName;
                    // The suffix changes only the displayed name; comboWfes gets the plain
                    // ServerName. This matters when the details tab matches row text against combo
                    // entries.
                    if (serverOverview.server.UsedAsURL)
                    {
                        serverName = serverName + " (URL Host)";
                    }

                    item.SubItems.Add(serverName);

                    // The URL host row is shown but not counted as a WFE, so it can't be chosen in
                    // the combo and gets no page details.
                    if (!serverOverview.server.UsedAsURL)
                    {
                        wfeCount++;
                        comboWfes.Items.Add(serverOverview.server.ServerName);
                        WFEIds.Add(serverOverview.server.SPServerID);
                    }

                    // A server shows as unlicensed when its own licence is inactive or when the
                    // overall statistics report expiry. The URL host is exempt from both this
                    // check and the disabled check below. The nine blank cells fill columns 3 to
                    // 11.
                    if ((!serverOverview.server.HasActiveLicense || Globals.overallStatistics.isExpired) && !serverOverview.server.UsedAsURL)
                    {
                        item.SubItems.Add("Not Licensed");
                        item.ImageIndex = (int)IconList.Server_NotLicensed;
                        // no other detail since we are not licensed for this server (or the entire farm, which we learn from the main form button)
                        item.SubItems.Add("");
                        item.SubItems.Add("");
                        item.SubItems.Add("");
                        item.SubItems.Add("");
                        item.SubItems.Add("");
                        item.SubItems.Add("");
                        item.SubItems.Add("");
                        item.SubItems.Add("");
                        item.SubItems.Add("");
                    }
                    else if (!serverOverview.server.Active && !serverOverview.server.UsedAsURL)
                    {
                        // Disabled servers get the same nine blank cells as unlicensed ones,
                        // keeping the row width.
                        item.SubItems.Add("Disabled");
                        item.ImageIndex = (int)IconList.Server_Disabled;
                        item.SubItems.Add("");
                        item.SubItems.Add("");
                        item.SubItems.Add("");
                        item.SubItems.Add("");
                        item.SubItems.Add("");
                        item.SubItems.Add("");
                        item.SubItems.Add("");
                        item.SubItems.Add("");
                        item.SubItems.Add("");
                    }
                    else
                    {
                        // Placeholder for the status column; its text and the row icon are
                        // overwritten once the other cells exist.
                        item.SubItems.Add("");
                        item.ImageIndex = (int)IconList.Page;

                        // DateTime.MinValue marks "no analysis time". It is replaced only when
                        // component data is in the Warning, Critical or Ok state, and otherwise
                        // leaves column 11 blank.
                        DateTime lastComponentAnalysisTime = DateTime.MinValue;

                        // if this WFE is not part of the WFEs for this page, don't show any of the other
                        // status columns
                        if (!_pageOverview.page.Active || !IsPageMonitoredOnWfe(serverOverview.server.SPServerID))
                        {
                            item.SubItems.Add("");
                            item.SubItems.Add("");
                            item.SubItems.Add("");
                            item.SubItems.Add("");
                        }
                        else
                        {
                            // The load time image starts as OK and stays so when loadTimeState is
                            // neither Critical nor Warning.
                            int imageIndex = (int)IconList.AlertOK;
                            // The load time cases in order are: "Off" when load timing is
                            // disabled, blank when the state is Unknown, "N/A" without a capture,
                            // "Failed" when the load failed, and otherwise the time in
                            // milliseconds. Only the last two build an image subitem, which the
                            // status roll-up below depends on.
                            if (!_pageOverview.page.DoLoadTime)
                                item.SubItems.Add("Off");
                            else if (serverOverview.loadTimeState == CoreGlobals.MonitoredStateFlags.Unknown || !_pageOverview.page.DoLoadTime)
                            {
                                item.SubItems.Add("");
                            }
                            else if (serverOverview.capture == null)
                            {
                                item.SubItems.Add("N/A");
                            }
                            else if (!serverOverview.capture.PageLoadSucceeded)
                            {
                                serverOverview.capture.UTCCollectionDateTime.ToLocalTime();
                                string str = "Failed";
                                // A failed load shows the warning image only when the availability
                                // state is Warning; every other availability state shows critical.
                                if (serverOverview.loadAvailabilityState == CoreGlobals.MonitoredStateFlags.Warning)
                                {
                                    imageIndex = (int)IconList.AlertWarning;
                                }
                                else
                                {
                                    imageIndex = (int)IconList.AlertCritical;
                                }
                                item.SubItems.Add(new OwnerDrawImageAndTextListViewSubItem(imageIndex, str));
                            }
                            else
                            {
                                serverOverview.capture.UTCCollectionDateTime.ToLocalTime();
                                // For example, a LoadTime of 850 with loadTimeState Warning gives
                                // "850 ms" with the warning image.
                                string str = serverOverview.capture.LoadTime.ToString() + " ms";
                                if (serverOverview.loadTimeState == CoreGlobals.MonitoredStateFlags.Critical)
                                {
                                    imageIndex = (int)IconList.AlertCritical;
                                }
                                else if (serverOverview.loadTimeState == CoreGlobals.MonitoredStateFlags.Warning)
                                {
                                    imageIndex = (int)IconList.AlertWarning;
                                }
                                item.SubItems.Add(new OwnerDrawImageAndTextListViewSubItem(imageIndex, str));
                            }

                            // Columns 4, 5 and 6 hold HTML controls, Web Parts and web controls.
                            // Each branch gives all three the same kind of cell, so the roll-up
                            // can test column 4 alone to decide whether they carry images.
                            if (!_pageOverview.page.DoComponentLoadTime)
                            {
                                item.SubItems.Add("Off");
                                item.SubItems.Add("Off");
                                item.SubItems.Add("Off");
                            }
                            else if (serverOverview.loadDetailsAvailabilityState == CoreGlobals.MonitoredStateFlags.Unknown)
                            {
                                item.SubItems.Add("N/A");
                                item.SubItems.Add("N/A");
                                item.SubItems.Add("N/A");
                            }
                            else if (serverOverview.loadDetailsAvailabilityState != CoreGlobals.MonitoredStateFlags.Ok)
                            {
                                // The analysis time is recorded for Warning, Critical and Ok
                                // component states, but not for Unknown or Off.
                                lastComponentAnalysisTime = serverOverview.lastComponentAnalysisTime;

                                // critical or warning
                                int availImage = serverOverview.loadDetailsAvailabilityState ==
                                    CoreGlobals.MonitoredStateFlags.Warning ? 17 : 18;

                                OwnerDrawImageAndTextListViewSubItem warnItem2 = new OwnerDrawImageAndTextListViewSubItem(availImage, "N/A");
                                item.SubItems.Add(warnItem2);
                                warnItem2 = new OwnerDrawImageAndTextListViewSubItem(availImage, "N/A");
                                item.SubItems.Add(warnItem2);
                                warnItem2 = new OwnerDrawImageAndTextListViewSubItem(availImage, "N/A");
                                item.SubItems.Add(warnItem2);
                            }
                            else
                            {
                                lastComponentAnalysisTime = serverOverview.lastComponentAnalysisTime;
                                // Each count cell shows the critical plus warning total, with the
                                // image of the worse of the two; see GetControlsSubItem.
                                OwnerDrawImageAndTextListViewSubItem subItem2 = GetControlsSubItem(serverOverview.criticalHtmlControls,
                                    serverOverview.warningHtmlControls);
                                item.SubItems.Add(subItem2);
                                subItem2 = GetControlsSubItem(serverOverview.criticalWebParts, serverOverview.warningWebParts);
                                item.SubItems.Add(subItem2);
                                subItem2 = GetControlsSubItem(serverOverview.criticalWebControls, serverOverview.warningWebControls);
                                item.SubItems.Add(subItem2);
                            }
                            
                        }
                        // Area columns 7 to 10 stay blank without a rollup or for the URL host.
                        // Otherwise statusRollup is indexed by DiagnosticAreaId for each area.
                        if (serverOverview.statusRollup == null || serverOverview.server.UsedAsURL)
                        {
                            item.SubItems.Add("");
                            item.SubItems.Add("");
                            item.SubItems.Add("");
                            item.SubItems.Add("");
                        }
                        else
                        {
                            OwnerDrawImageListViewSubItem subItem = GetAreaSubItem(serverOverview.statusRollup[
                                CoreGlobals.DiagnosticAreaId.SharePointDiagnostics].State);
                            item.SubItems.Add(subItem);
                            
                            subItem = GetAreaSubItem(serverOverview.statusRollup[CoreGlobals.DiagnosticAreaId.OSCounters].State);
                            item.SubItems.Add(subItem);
                            
                            if (serverOverview.server.UsedAsSQLHost)
                            {
                                subItem = GetAreaSubItem(serverOverview.statusRollup[CoreGlobals.DiagnosticAreaId.DatabaseInformation].State);
                                item.SubItems.Add(subItem);
                            }
                            else
                            {
                                // The database column is marked not applicable on servers that are
                                // not SQL hosts.
                                OwnerDrawImageListViewSubItem notApplicableSubItem = new OwnerDrawImageListViewSubItem((int)IconList.NotAvailable);
                                item.SubItems.Add(notApplicableSubItem);
                            }
                            
                            subItem = GetAreaSubItem(serverOverview.statusRollup[CoreGlobals.DiagnosticAreaId.UsageAnalysis].State);
                            item.SubItems.Add(subItem);
                        }
                        if (lastComponentAnalysisTime != DateTime.MinValue)
                        {
                            // Shown in local time, formatted by DateTime's default ToString.
                            item.SubItems.Add(lastComponentAnalysisTime.ToLocalTime().ToString());
                        }
                        else
                        {
                            item.SubItems.Add("");
                        }

                        // The status text and row icon are worked out from the cells just built,
                        // not from serverOverview, so they follow what the row displays. "Not
                        // gathered" means the column shows "Off". A blank or "N/A" text leaves the
                        // state Unknown without marking it not gathered.
                        bool pageDetailLoadNotGathered = false;
                        bool pageDetailComponentLoadNotGathered = false;

                        CoreGlobals.MonitoredStateFlags pageDetailState = CoreGlobals.MonitoredStateFlags.Unknown;
                        // Only an image cell carries a state: the critical and warning images map
                        // to those states, and any other image, including OK, maps to Ok.
                        if (item.SubItems[3] as OwnerDrawImageAndTextListViewSubItem!=null) 
                        {
                            OwnerDrawImageAndTextListViewSubItem tmp = (OwnerDrawImageAndTextListViewSubItem)item.SubItems[3];
                            if (tmp.ImageIndex == (int)IconList.AlertCritical)
                                pageDetailState = CoreGlobals.MonitoredStateFlags.Critical;
                            else if (tmp.ImageIndex == (int)IconList.AlertWarning)
                                pageDetailState = CoreGlobals.MonitoredStateFlags.Warning;
                            else
                                pageDetailState = CoreGlobals.MonitoredStateFlags.Ok;
                        }
                        else if (item.SubItems[3].Text == "Off")
                            pageDetailLoadNotGathered = true;
                        
                        CoreGlobals.MonitoredStateFlags pageDetailComponentState = CoreGlobals.MonitoredStateFlags.Unknown;
                        // The component state starts at Ok and scans columns 4 to 6. A critical
                        // image ends the scan, and a warning image is kept unless a later column
                        // is critical. For example, images OK, Warning, OK give Warning, and
                        // Warning, Critical give Critical.
                        if (item.SubItems[4] as OwnerDrawImageAndTextListViewSubItem != null)
                        {
                            pageDetailComponentState = CoreGlobals.MonitoredStateFlags.Ok;
                            for ( int subItemIndex = 4; subItemIndex <= 6; ++subItemIndex )
                            {
                                OwnerDrawImageAndTextListViewSubItem tmp = (OwnerDrawImageAndTextListViewSubItem)item.SubItems[subItemIndex];
                                if (tmp.ImageIndex == (int)IconList.AlertCritical)
                                {
                                    pageDetailComponentState = CoreGlobals.MonitoredStateFlags.Critical;
                                    break;
                                }
                                else if (tmp.ImageIndex == (int)IconList.AlertWarning)
                                    pageDetailComponentState = CoreGlobals.MonitoredStateFlags.Warning;
                            }
                        }
                        else if (item.SubItems[4].Text == "Off")
                            pageDetailComponentLoadNotGathered = true;

                        // When both column groups are off, the row shows "Off" with the plain page
                        // icon.
                        if (pageDetailLoadNotGathered && pageDetailComponentLoadNotGathered)
                        {
                            item.SubItems[2].Text = "Off";
                            item.ImageIndex = (int)IconList.Page;
                        }
                        else
                        {
                            // The load time state is taken first, and the component state can then
                            // raise it: Critical beats everything, and Warning beats Ok or
                            // Unknown. When the component columns are gathered but are text
                            // ("N/A"), their state is Unknown, and the last branch turns an
                            // Unknown cell state into Ok. For example, load "N/A" with components
                            // "N/A" shows OK, while a blank load with components "Off" stays
                            // Unknown and shows "N/A".
                            CoreGlobals.MonitoredStateFlags cellState = CoreGlobals.MonitoredStateFlags.Unknown;
                            if (!pageDetailLoadNotGathered)
                            {
                                if (pageDetailState == CoreGlobals.MonitoredStateFlags.Warning)
                                    cellState = CoreGlobals.MonitoredStateFlags.Warning;
                                else if (pageDetailState == CoreGlobals.MonitoredStateFlags.Critical)
                                    cellState = CoreGlobals.MonitoredStateFlags.Critical;
                                else if (pageDetailState == CoreGlobals.MonitoredStateFlags.Ok)
                                    cellState = CoreGlobals.MonitoredStateFlags.Ok;
                            }
                            if (!pageDetailComponentLoadNotGathered)
                            {
                                if (pageDetailComponentState == CoreGlobals.MonitoredStateFlags.Critical)
                                    cellState = CoreGlobals.MonitoredStateFlags.Critical;
                                else if (pageDetailComponentState == CoreGlobals.MonitoredStateFlags.Warning && cellState != CoreGlobals.MonitoredStateFlags.Critical )
                                    cellState = CoreGlobals.MonitoredStateFlags.Warning;
                                else if (cellState == CoreGlobals.MonitoredStateFlags.Unknown )
                                {
                                    // since we knows all of these are off set to key to Ok
                                    cellState = CoreGlobals.MonitoredStateFlags.Ok;
                                }
                            }
                            
                            if (cellState == CoreGlobals.MonitoredStateFlags.Unknown)
                            {
                                item.SubItems[2].Text = "N/A";
                                item.ImageIndex = (int)IconList.Page;
                            }
                            else  if (cellState == CoreGlobals.MonitoredStateFlags.Warning)
                            {
                                item.SubItems[2].Text = "Warning";
                                item.ImageIndex = (int)IconList.PageWarning;
                            }
                            else if (cellState == CoreGlobals.MonitoredStateFlags.Critical)
                            {
                                item.SubItems[2].Text = "Critical";
                                item.ImageIndex = (int)IconList.PageCritical;
                            }
                            else
                            {
                                item.SubItems[2].Text = "OK";
                                item.ImageIndex = (int)IconList.PageOK;
                            }
                        }
                    }
    
                    // The Tag lets selection, double-click, menus and page detail loading get back
                    // to the server record behind the row.
                    item.Tag = serverOverview;
                    listServers.Items.Add(item);
                }
            }
            // With rows present: hide the message, show the details tab only when there is at
            // least one WFE, sort by server name, and select the first row. ResetSort set
            // sortColumn to -1, so this sort is always ascending.
            if (listServers.Items.Count > 0)
            {
                panelLoadError.Visible = false;
                panelLoadError.SendToBack();
                tabPageDetails.Visible = (wfeCount > 0);
                tabGraphs.Visible = true;
                SortOnColumn(1);
                listServers.Items[0].Selected = true;
            }
            else
            {

                // This branch is also reached when the page has servers but the monitored-WFE
                // filter dropped every one of them.
                panelLoadError.ForeColor = Color.Red;
                panelLoadError.Text = "No data available for load time and availability graphs";
                panelLoadError.Text2 = "Performance data has not yet been collected for this page.";
                panelLoadError.Visible = true;
                panelLoadError.BringToFront();
                tabPageDetails.Visible = tabGraphs.Visible = false;
                menuViewPageDetails.Enabled = menuViewServerPerformanceDetails.Enabled = false;
            }
            return wfeCount;
        }

        // returns true if the WFE is used for the page being displayed
        private bool IsPageMonitoredOnWfe(int serverId)
        {
            bool monitored = false;

            // Pages tied to the URL server or set to monitor every WFE treat each server as
            // monitored, whatever monitoredServers holds.
            if (_pageOverview.page.OnlyUseURLServer || _pageOverview.page.MonitorAllWFEs) 
            { 
                // all servers are monitored 
                monitored = true;
            }
            else
            {
                // A linear scan of the page's activation list that stops at the first matching ID;
                // an empty list leaves the result false.
                foreach ( SPServerPageActivation activation in _pageOverview.page.monitoredServers )
                {
                    if (activation.SPServerID == serverId)
                    {
                        monitored = true;
                        break;
                    }
                }
            }

            return monitored;
        }

        private OwnerDrawImageAndTextListViewSubItem GetControlsSubItem(int critical, int warning)
        {
            // The text counts both kinds. For example, critical 2 and warning 1 give "3 slow" with
            // the critical image, and 0 and 0 give "0 slow" with the OK image.
            string  str = string.Format("{0} slow",  (critical + warning));

            OwnerDrawImageAndTextListViewSubItem subItem;
            if ( critical > 0 )
            {
                subItem = new OwnerDrawImageAndTextListViewSubItem((int)IconList.AlertCritical, str);
            }
            else if ( warning > 0 )
            {
                subItem = new OwnerDrawImageAndTextListViewSubItem((int)IconList.AlertWarning, str);
            }
            else
            {
                subItem = new OwnerDrawImageAndTextListViewSubItem((int)IconList.AlertOK, str);
            }
            return subItem;
        }

        /// <summary>
        /// Any state other than critical or warning, including Unknown, is drawn with the OK image.
        /// </summary>
        private OwnerDrawImageListViewSubItem GetAreaSubItem( CoreGlobals.MonitoredStateFlags state)
        {
            OwnerDrawImageListViewSubItem subItem;
            if ( state == CoreGlobals.MonitoredStateFlags.Critical )
            {
                subItem = new OwnerDrawImageListViewSubItem((int)IconList.AlertCritical);
            }
            else if ( state == CoreGlobals.MonitoredStateFlags.Warning )
            {
                subItem = new OwnerDrawImageListViewSubItem((int)IconList.AlertWarning);
            }
            else
            {
                subItem = new OwnerDrawImageListViewSubItem((int)IconList.AlertOK);
            }
            return subItem;
        }

        public void UpdatePageOverview(SPPageOverview overview)
        {
            // Reloads the whole view through RefreshView.
            RefreshView();
        }
        private void buttonPageSummary_Click(object sender, EventArgs e)
        {
            ShowPageSummary();
        }

        private void buttonPageDetails_Click(object sender, EventArgs e)
        {
            ShowPageDetails();
        }

        private void buttonPageGraphs_Click(object sender, EventArgs e)
        {
            ShowPageGraphs();
        }

        /// <summary>
        /// Each Show method puts one hosted control alone into panelPageDetails, sets which of the
        /// summary and details buttons is checked, and loads that control. The filter ribbon
        /// appears only with the details control.
        /// </summary>
        private void ShowPageSummary()
        {
            panelPageDetails.Controls.Clear();
            panelPageDetails.Controls.Add(pageSummary);
            ribbonBarDetailsFilter.Visible = false;

            buttonPageSummary.Checked = true;
            buttonPageDetails.Checked = false;
            pageSummary.LoadView();
        }

        private void ShowPageDetails()
        {
            panelPageDetails.Controls.Clear();
            panelPageDetails.Controls.Add(pageDetails);
            ribbonBarDetailsFilter.Visible = true;

            buttonPageSummary.Checked = false;
            buttonPageDetails.Checked = true;
            pageDetails.LoadView();
        }

        /// <summary>
        /// Both buttons stay unchecked here, so a later combo change in
        /// comboWfes_SelectedIndexChanged reloads neither summary nor details while graphs are
        /// shown.
        /// </summary>
        private void ShowPageGraphs()
        {
            panelPageDetails.Controls.Clear();
            panelPageDetails.Controls.Add(pageGraphs);
            ribbonBarDetailsFilter.Visible = false;

            buttonPageSummary.Checked = false;
            buttonPageDetails.Checked = false;
            pageGraphs.LoadView();
        }

        /// <summary>
        /// Opens the details tab at the summary for a WFE row; empty selections and URL host rows
        /// do nothing.
        /// </summary>
        private void listServers_DoubleClick(object sender, EventArgs e)
        {
            if (listServers.SelectedItems.Count == 0)
                return;

            if (listServers.SelectedItems[0].Tag is SPServerPageOverview)
            {
                SPServerPageOverview overview = (SPServerPageOverview)listServers.SelectedItems[0].Tag;

                if (!overview.server.UsedAsURL)
                {
                    tabControl.SelectedTab = tabPageDetails;
                    ShowPageSummary();
                }
            }
        }

        void LoadGraphs()
        {
        }

        /// <summary>
        /// The menus are enabled only for a selected row whose Tag is a server overview not used as
        /// the URL host. Page details also needs the details tab to be visible, which LoadWfeList
        /// allows only when WFEs exist.
        /// </summary>
        private void listServers_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (listServers.SelectedItems.Count == 0 ||
                ! ( listServers.SelectedItems[0].Tag is SPServerPageOverview ) ||
                ((SPServerPageOverview)listServers.SelectedItems[0].Tag).server.UsedAsURL)
            {
                menuViewPageDetails.Enabled = false;
                menuViewServerPerformanceDetails.Enabled = false;
                return;
            }
            
            menuViewPageDetails.Enabled = tabPageDetails.Visible;
            menuViewServerPerformanceDetails.Enabled = true;
        }

        /// <summary>
        /// Returns true when data for SelectedWfeId is loaded. Negative IDs fail at once: -1 comes
        /// from an empty combo selection and -2 from a combo with no WFEs. An ID equal to
        /// LoadedWfeId reuses the earlier data without calling the server.
        /// </summary>
        public bool LoadSelectedPageDetailOverview()
        {
            bool success = false;

            if ( SelectedWfeId < 0)
            {
                success = false;
            }
            else if (SelectedWfeId == LoadedWfeId)
            {
                success = true;
            }
            else if (!_pageOverview.page.Active)
            {
                // For an inactive page, both charts are cleared and the flags are set, but the
                // method returns false and LoadedWfeId is left as it was, so a later call tries
                // again.
                _chartManagerPageDetailLoad.ClearChartData();
                _chartManagerPageDetailAvail.ClearChartData();
                DoComponentAnalysis = _pageOverview.page.DoComponentLoadTime;
                PagexServerActive = false;
            }
            else
            {
                try
                {
                    // The wait cursor is restored in the finally block whether the remote calls
                    // succeed or throw.
                    Cursor = Cursors.WaitCursor;
                    DoComponentAnalysis = _pageOverview.page.DoComponentLoadTime;
                    PagexServerActive = IsPageMonitoredOnWfe(SelectedWfeId);

                    // Fetches the detail overview for this WFE and page pair; the value 20 is
                    // passed as given.
                    PageDetailsOverview = API.RemoteControl.GetPageDetailOverviewForServer(SelectedWfeId, _pageOverview.page.SPMonitoredPageID, 20);

                    if (_pageOverview.page.DoLoadTime)
                    {
                        // Fetches load time statistics for the last seven days in UTC. The
                        // availability chart shares the same Stats object, so both charts show one
                        // data set.
                        _chartManagerPageDetailLoad.Stats = API.RemoteControl.GetPageStatsOverTime(_pageOverview.page.SPMonitoredPageID,
                                                                                    SelectedWfeId, DateTime.UtcNow.AddDays(-7), DateTime.UtcNow);
                        _chartManagerPageDetailAvail.Stats = _chartManagerPageDetailLoad.Stats;
                    }
                    else
                    {
                        _chartManagerPageDetailLoad.ClearChartData();
                        _chartManagerPageDetailAvail.ClearChartData();
                    }

                    // performanceData is replaced on each load and filled only when component
                    // analysis is on; otherwise it stays empty.
                    performanceData = new PerformanceData();
                    if (DoComponentAnalysis)
                    {
                        performanceData.LoadData(PageDetailsOverview);
                    }
                    
                    // LoadedWfeId is set only after the remote calls return, so a failure keeps
                    // the old ID and the next call retries.
                    LoadedWfeId = SelectedWfeId;
                    success = true;

                    // ServerPageOverview points at the row for this WFE, or stays null when that
                    // server has no row, for example when the monitored-WFE filter dropped it.
                    ServerPageOverview = null;
                    foreach (ListViewItem item in listServers.Items)
                    {
                        if (item.Tag is SPServerPageOverview &&
                            ((SPServerPageOverview)item.Tag).server.SPServerID == SelectedWfeId)
                        {
                            ServerPageOverview = (SPServerPageOverview)item.Tag;
                            break;
                        }
                    }
                }
                catch (Exception eUpdate)
                {
                    // Any failure is logged and shown to the user, and success stays false.
                    string msg = "An error occurred loading the component analysis details for the selected WFE/Page combination:\r\n\r\nError: " +
                                  eUpdate.Message;
                    Globals.TraceLog.Error(msg);
                    Messaging.ShowError(msg);
                }
                finally
                {
                    Cursor = Cursors.Default;
                }
            }
            return success;
        }

        private void View_MonitoredPage_Resize(object sender, EventArgs e)
        {

        }

        private void tabControl_SelectedTabChanged(object sender, TabStripTabChangedEventArgs e)
        {
            if (tabControl.SelectedTab == tabPageDetails)
            {
                // On entering the details tab, the combo is matched by name to the selected row
                // before the summary loads.
                helpTopic = "SharePoint Diagnostic Manager Help\\Page Details.htm";
                
                if (listServers.SelectedItems.Count != 0)
                {
                    // This is the row's column 1 text. For the URL host it carries the " (URL
                    // Host)" suffix, so no combo entry matches and the fallback below picks the
                    // first WFE.
                    SelectedWfe = listServers.SelectedItems[0].SubItems[1].Text;
                    try
                    {
                        // While this flag is set, comboWfes_SelectedIndexChanged returns early, so
                        // setting SelectedIndex here loads nothing, and ShowPageSummary below does
                        // the single load. The finally block clears the flag even if the code here
                        // throws.
                        inComboChange = true;
                        if (comboWfes.Items.Count > 0)
                        {
                            bool found = false;
                            for (int i = 0; i < comboWfes.Items.Count; ++i)
                            {
                                if (comboWfes.Items[i].ToString() == SelectedWfe)
                                {
                                    comboWfes.SelectedIndex = i;
                                    SelectedWfeId = WFEIds[i];
                                    found = true;
                                    break;
                                }
                            }
                            if (!found)
                            {
                                comboWfes.SelectedIndex = 0;
                                // WFEIds[0] exists because the combo has at least one entry and
                                // WFEIds was filled alongside it.
                                SelectedWfeId = WFEIds[0];
                            }
                        }
                        else
                        {
                            // -2 marks that there is no WFE at all; LoadSelectedPageDetailOverview
                            // treats any negative ID as nothing to load.
                            SelectedWfeId = -2;
                        }
                    }
                    finally
                    {
                        inComboChange = false;
                    }
                }
                // The summary loads even with no selected row; SelectedWfeId then keeps its
                // previous value.
                ShowPageSummary();
            }
            else
                helpTopic = "SharePoint Diagnostic Manager Help\\Single page view.htm";
        }

        private void comboWfes_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Combo changes made while tabControl_SelectedTabChanged syncs the combo are ignored
            // here.
            if (inComboChange)
                return;

            // -1 means nothing is selected. Otherwise the index maps through WFEIds, which relies
            // on WFEIds matching the combo's order.
            if (comboWfes.SelectedIndex == -1)
                SelectedWfeId = -1;
            else
            {
                SelectedWfeId = WFEIds[comboWfes.SelectedIndex];
                SelectedWfe = comboWfes.SelectedItem.ToString();
            }
            
            // Only the panel on show is reloaded; the graphs panel leaves both buttons unchecked
            // and so is not reloaded.
            if ( buttonPageDetails.Checked)
            {
                pageDetails.LoadView();
            }
            else if (buttonPageSummary.Checked)
            {
                pageSummary.LoadView();
            }
        }

        private void menuViewPageDetails_Click(object sender, EventArgs e)
        {
            tabControl.SelectedTab = tabPageDetails;
            ShowPageSummary();
        }

        private void menuViewServerPerformanceDetails_Click(object sender, EventArgs e)
        {
            if (listServers.SelectedItems.Count == 0)
                return;

            // The cast relies on the Tag being a server overview; listServers_SelectedIndexChanged
            // enables this menu only for such rows.
            SPServerPageOverview overview = (SPServerPageOverview)listServers.SelectedItems[0].Tag;
            Globals.mainform.ShowServerNode(overview.server.SPServerID);
        }

        private void menuRefresh_Click(object sender, EventArgs e)
        {
            RefreshView();
        }

        private void listServers_ColumnClick(object sender, ColumnClickEventArgs e)
        {
            // Each header click goes through SortOnColumn, so clicking the same header twice
            // reverses the order.
            SortOnColumn(e.Column);
        }

        void ResetSort()
        {
            // -1 matches no column, so the next SortOnColumn call always starts ascending.
            sortColumn = -1;
            listServers.Sorting = SortOrder.Ascending;
            listServers.ResetSortIndicators(); // remove the little arrow in the column headers that show sort direction
        }

        /// <summary>
        /// For example, after sorting by column 1, clicking column 3 sorts it ascending, the next
        /// click on 3 sorts descending, and the one after that ascending again. A new comparer is
        /// built from the column and direction each time, then the list is sorted and the header
        /// arrow updated.
        /// </summary>
        void SortOnColumn(int column)
        {
            // if we are switch sort columns start in ascending order
            // if same column switch directions
            if (column != sortColumn)
            {
                sortColumn = column;
                listServers.Sorting = SortOrder.Ascending;
            }
            else
            {
                if (listServers.Sorting == SortOrder.Ascending)
                {
                    listServers.Sorting = SortOrder.Descending;
                }
                else
                {
                    listServers.Sorting = SortOrder.Ascending;
                }
            }
            listServers.ListViewItemSorter = new ListViewItemComparer(column, listServers.Sorting);
            listServers.Sort();
            listServers.UpdateSortIndicators(column, ( listServers.Sorting == SortOrder.Ascending ));
        }

        private void linkViewAlerts_LinkClicked_1(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // With a farm node selected, the alerts view is narrowed to that farm and this page,
            // with -1 for the other two arguments; without one, the plain alerts view opens.
            SPMonitoredFarm selectedFarmNode = Globals.mainform.GetFarmForSelectedNode();
            if ( selectedFarmNode != null)
            {
                Globals.mainform.ShowAlertsView(selectedFarmNode.SPFarmID, -1, _pageOverview.page.SPMonitoredPageID, -1);
            }
            else
            {
                Globals.mainform.ShowAlertsView();
            }
        }

        private void checkDetailsFilter_Click(object sender, EventArgs e)
        {
            // The flags are copied before pageDetails is told, so FiltersUpdated sees the new
            // values.
            SetPageDetailFilter();
            pageDetails.FiltersUpdated();
        }

        /// <summary>
        /// Resets each filter flag and its matching check box to "show", keeping the flags and
        /// boxes in step.
        /// </summary>
        private void ClearPageDetailFilter()
        {
            filterShowHtmlControls = true;
            filterShowWebParts = true;
            filterShowWebControls = true;
            filterShowOKControls = true;
            filterShowFairControls = true;
            filterShowPoorControls = true;
            checkFilterFair.Checked = true;
            checkFilterGood.Checked = true;
            checkFilterPoor.Checked = true;
            checkFilterHtmlControls.Checked = true;
            checkFilterWebControls.Checked = true;
            checkFilterWebParts.Checked = true;
        }

        private void SetPageDetailFilter()
        {
            // The Good box drives filterShowOKControls; the other boxes map by name.
            filterShowHtmlControls = checkFilterHtmlControls.Checked;
            filterShowWebParts = checkFilterWebParts.Checked;
            filterShowWebControls = checkFilterWebControls.Checked;
            filterShowOKControls = checkFilterGood.Checked;
            filterShowFairControls = checkFilterFair.Checked;
            filterShowPoorControls = checkFilterPoor.Checked;
        }

        private void picturePageAvailability_Click(object sender, EventArgs e)
        {
            // Clicking the availability picture and double-clicking its chart pass the same
            // arguments, so both gestures act alike.
            FlipGraphSize(tableLayoutPanelPageGraphs, 0, 0, picturePageLoadTime);
        }

        private void chartPageAvailability_MouseDoubleClick(object sender, DravoTec.WinForms.HitTestEventArgs e)
        {
            FlipGraphSize(tableLayoutPanelPageGraphs, 0, 0, picturePageLoadTime);
        }

        private void picturePageLoadTime_Click(object sender, EventArgs e)
        {
            // The load time picture and chart pass row 1 and the availability picture, mirroring
            // the availability handlers.
            FlipGraphSize(tableLayoutPanelPageGraphs, 1, 0, picturePageAvailability);
        }

        private void chartPageLoadTime_MouseDoubleClick(object sender, DravoTec.WinForms.HitTestEventArgs e)
        {
            FlipGraphSize(tableLayoutPanelPageGraphs, 1, 0, picturePageAvailability);
        }
    }
}
