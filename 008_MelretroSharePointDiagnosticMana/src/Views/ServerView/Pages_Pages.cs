/*
 * Fills a server's monitored-pages list with one row per page and keeps the selection and sort
 * order across redraws. DrawView reads the parent server view's cached overview, fetches the page
 * list from the remote API, and drops pages that the four include flags set by SetFilter exclude.
 * When there is nothing to show, a status panel is laid over the list instead. Column clicks go
 * through SortOnColumn, which installs a ListViewItemComparer; both the comparer and DrawView use
 * GetPageOverallState to turn a page's two status records into one state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using Melretro.SharePoint.DiagnosticManager.CoreServices;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Objects;
using Melretro.SharePoint.DiagnosticManager.ManagementConsole.Controls;
using Melretro.SharePoint.DiagnosticManager.ManagementConsole.ServerAPI;

namespace Melretro.SharePoint.DiagnosticManager.ManagementConsole.Views.ServerView {
    public partial class Pages_Pages : TabAreaViewClass {
        /// <summary>
        /// Values are used as image indices into image16, so each number must match the position at
        /// which the designer keys that image (0 unknown, 1 check, and so on up to 12
        /// page_disabled).
        /// </summary>
        private enum Icons16 {
            Unknown = 0,
            OK = 1,
            Warning = 2,
            Critical = 3,
            NotLicensed = 4,
            GreyCircle = 5,
            Window = 6,
            Windows = 7,
            Page = 8,
            Page_OK = 9,
            Page_Warning = 10,
            Page_Critical = 11,
            Page_Paused = 12
        }

        /// <summary>
        /// Filter flags that DrawView checks per row; all start true, so every page is shown until
        /// SetFilter narrows the list.
        /// </summary>
        bool includeOK = true;
        bool includeWarning = true;
        bool includeCritical = true;
        /// <summary>
        /// Applies to pages whose Active flag is false, which are filtered separately from the OK,
        /// warning and critical states.
        /// </summary>
        bool includeDisabled = true;
        /// <summary>
        /// Column currently sorted on, or -1 when no sort is active; SortOnColumn compares against
        /// it to decide whether to flip the direction or start ascending.
        /// </summary>
        int sortColumn = -1;

        public Pages_Pages(ServerView parentView) {
            InitializeComponent();
            // InitializeComponent must run first because it creates statusPanelNoPages, which the
            // next lines hide and send behind the list.
            pSrvView = parentView;

            statusPanelNoPages.Visible = false;
            statusPanelNoPages.SendToBack();
        }

        protected override void OnLoad(EventArgs e) {
            base.OnLoad(e);
        }

        public override void ClearView() {
            // Marks the view as needing a redraw; the list stays empty until DrawView runs again.
            needsRedraw = true;
            listViewPages.Items.Clear();
        }

        /// <summary>
        /// Stores the four include flags; with redrawNow false they only take effect on the next
        /// DrawView call.
        /// </summary>
        public void SetFilter(bool OK, bool warning, bool critical, bool disabled, bool redrawNow) {
            includeOK = OK;
            includeWarning = warning;
            includeCritical = critical;
            includeDisabled = disabled;

            if (redrawNow) {
                DrawView();
            }
        }

        protected override void DrawView() {
            bool needsSort;
            string errorMessage;
            int selectedPageID;

            needsRedraw = false;
            // An empty list means this is a first or cleared draw, which gets a fresh sort on the
            // title column; a list that already has rows keeps the user's chosen column and
            // direction.
            needsSort = (listViewPages.Items.Count > 0);
            selectedPageID  = -1;

            // Remembers the selected page by ID, not by item, because the items are rebuilt below
            // and the old ListViewItem objects are discarded.
            if (listViewPages.SelectedItems.Count > 0) {
                SPMonitoredPage selectedPage = (SPMonitoredPage)listViewPages.SelectedItems[0].Tag;
                selectedPageID = selectedPage.SPMonitoredPageID;
            }

            listViewPages.Items.Clear();
            if (needsSort == false) ResetSort();


            // Check the cached data for what the message below should be.
            errorMessage = "";
            // Checks run in order and the first match wins, so a missing overview is never
            // reported while historical data is being shown.
            if (Globals.showCurrentData == false) {
                errorMessage = "Historical data not available for monitored pages.";
            }
            else if (pSrvView._serverOverview == null) {
                errorMessage = "No data available for this server.";
            }
            else if (pSrvView._serverOverview.server.Active == false) {
                errorMessage = "No monitored page data available for disabled servers.";
            }

            // If there is a status message to display, then there is nothing
            // else left to do.
            if (errorMessage != "") {
                statusPanelNoPages.Text = errorMessage;
                statusPanelNoPages.Visible = true;
                statusPanelNoPages.BringToFront();
                // Returning here skips the fetch and leaves the list empty under the status panel;
                // the wait cursor has not been set yet, so nothing needs restoring.
                return;
            }


            try {
                this.Cursor = Cursors.WaitCursor;

                // Pages are fetched from the remote API on every draw rather than read from the
                // cached server overview.
                List<SPMonitoredPage> pages = API.RemoteControl.GetServerPages(pSrvView._serverOverview.server.SPServerID);

                foreach (SPMonitoredPage page in pages) {
                    // We store the monitored page object in the List View's
                    // Tag property, fully loaded.
                    ListViewItem item = new ListViewItem();
                    item.SubItems.Add(page.PageTitle);
                    item.SubItems.Add(page.PageURL);

                    // A skipped page hits continue before its item is added, so filtered pages
                    // never reach the list or the empty-list check below.
                    if (page.Active == false) {
                        // We treat disabled pages like OK, warning, or critical pages
                        // and filter (include) them separately.
                        if (includeDisabled == false) {
                            continue;
                        }

                        // Disabled rows carry the paused icon and the text "Disabled" in the
                        // status, load time and component columns.
                        item.ImageIndex = (int)Icons16.Page_Paused;
                        item.SubItems.Add("Disabled");
                        item.SubItems.Add("Disabled");
                        item.SubItems.Add("Disabled");
                    }
                    else {
                        // Combines the page's load status and component status into one state; for
                        // example, a load status of Warning with a component status of Success
                        // yields Warning.
                        CoreGlobals.MonitoredStateFlags pageState =
                            GetPageOverallState(page);

                        if (pageState == CoreGlobals.MonitoredStateFlags.Fail) {
                            if (includeCritical == false) {
                                continue;
                            }

                            item.ImageIndex = (int)Icons16.Page_Critical;
                            item.SubItems.Add("Critical");
                        }
                        else if (pageState == CoreGlobals.MonitoredStateFlags.Warning) {
                            if (includeWarning == false) {
                                continue;
                            }

                            item.ImageIndex = (int)Icons16.Page_Warning;
                            item.SubItems.Add("Warning");
                        }
                        else {
                            if (includeOK == false) {
                                continue;
                            }

                            // OK pages use the plain page icon rather than Page_OK.
                            item.ImageIndex = (int)Icons16.Page;
                            item.SubItems.Add("OK");
                        }

                        // With no load status at all, both the load-time and component columns
                        // read "N/A"; the status column above still shows Critical, because
                        // GetPageOverallState treats a missing record as Fail.
                        if (page.pageStatus == null) {
                            item.SubItems.Add("N/A");
                            item.SubItems.Add("N/A");
                        }
                        else {
                            // A page with load-time checking turned off shows "Off"; otherwise an
                            // owner-drawn subitem shows a critical, warning or OK icon taken from
                            // pageStatus.State.
                            if (page.DoLoadTime) {
                                OwnerDrawImageListViewSubItem subItemPageLoad;

                                if (page.pageStatus == null || page.pageStatus.State == CoreGlobals.MonitoredStateFlags.Fail) {
                                    subItemPageLoad = new OwnerDrawImageListViewSubItem((int)Icons16.Critical);
                                }
                                else if (page.pageStatus.State == CoreGlobals.MonitoredStateFlags.Warning) {
                                    subItemPageLoad = new OwnerDrawImageListViewSubItem((int)Icons16.Warning);
                                }
                                else {
                                    subItemPageLoad = new OwnerDrawImageListViewSubItem((int)Icons16.OK);
                                }

                                item.SubItems.Add(subItemPageLoad);
                            }
                            else {
                                item.SubItems.Add("Off");
                            }


                            if (page.DoComponentLoadTime) {
                                OwnerDrawImageListViewSubItem subItemPageDetails;

                                // A missing component status shows as Critical, matching how
                                // GetPageOverallState counts it.
                                if (page.pageDetailStatus == null || page.pageDetailStatus.State == CoreGlobals.MonitoredStateFlags.Fail) {
                                    subItemPageDetails = new OwnerDrawImageListViewSubItem((int)Icons16.Critical);
                                }
                                else if (page.pageDetailStatus.State == CoreGlobals.MonitoredStateFlags.Warning) {
                                    subItemPageDetails = new OwnerDrawImageListViewSubItem((int)Icons16.Warning);
                                }
                                else {
                                    subItemPageDetails = new OwnerDrawImageListViewSubItem((int)Icons16.OK);
                                }

                                item.SubItems.Add(subItemPageDetails);
                            }
                            else {
                                item.SubItems.Add("Off");
                            }
                        }
                    }

                    // The page object is kept in Tag; the comparer, the selection restore and
                    // ShowSelectedPageDetails all read it back from there.
                    item.Tag = page;
                    listViewPages.Items.Add(item);
                }


                // Check for error messages and use them if there are any.
                if (listViewPages.Items.Count == 0) {
                    // Tells apart a server with no monitored pages from one whose pages were all
                    // removed by the filter, so the panel gives the right reason.
                    if ((pages == null) || (pages.Count == 0)) {
                        if (Globals.showCurrentData) {
                            statusPanelNoPages.Text = "No monitored page data available for this server.";
                        }
                        else {
                            statusPanelNoPages.Text = "No monitored page data available for this server in the selected timeframe.";
                        }
                    }
                    else {
                        statusPanelNoPages.Text = "No monitored page match the selected filter.";
                    }

                    statusPanelNoPages.Visible = true;
                    statusPanelNoPages.BringToFront();

                    // The details menu is disabled because no row can be selected while the list
                    // is empty.
                    menuViewPageDetails.Enabled = false;
                }
                else {
                    // On a fresh draw the list is sorted ascending by page title (column 1), since
                    // ResetSort above cleared sortColumn to -1.
                    if (needsSort == false) SortOnColumn(1);

                    statusPanelNoPages.Visible = false;
                    statusPanelNoPages.SendToBack();

                    if (selectedPageID == -1) {
                        // With no earlier selection the first row is picked; setting Selected
                        // fires SelectedIndexChanged, which re-enables the details menu.
                        listViewPages.Items[0].Selected = true;
                    }
                    else {
                        Boolean foundSaveSelection;
                        int i;

                        foundSaveSelection = false;

                        // Looks for the previously selected page by ID in the rebuilt list; if it
                        // has been filtered out or no longer exists, selection falls back to the
                        // first row.
                        for (i = 0; i < listViewPages.Items.Count; i++) {
                            SPMonitoredPage page = (SPMonitoredPage)listViewPages.Items[i].Tag;

                            if (page.SPMonitoredPageID == selectedPageID) {
                                foundSaveSelection = true;

                                listViewPages.Items[i].Selected = true;
                                listViewPages.Items[i].EnsureVisible();
                                break;
                            }
                        }

                        if (!foundSaveSelection) {
                            listViewPages.Items[0].Selected = true;
                        }
                    }
                }
            }
            catch (Exception exception) {
               // Any failure while fetching or building rows is reported to the user and logged,
               // and rows added before the failure stay in the list.
               errorMessage = "Error loading monitored page information for this server. Error: " + exception.Message;
               Messaging.ShowError(errorMessage);
               Globals.TraceLog.Error(errorMessage);
            }
            finally {
                // Runs on success and on failure, so the wait cursor set above never stays on.
                this.Cursor = Cursors.Default;
            }
        }

        private void menuViewPageDetails_Click(object sender, EventArgs e) {
            ShowSelectedPageDetails();
        }

        private void listViewPages_SelectedIndexChanged(object sender, EventArgs e) {
            // The menu item is enabled only with exactly one row selected; the designer sets
            // MultiSelect to false, so in practice this means any selection.
            if (listViewPages.SelectedItems.Count == 1) {
                menuViewPageDetails.Enabled = true;
            }
            else {
                menuViewPageDetails.Enabled = false;
            }
        }

        private void listViewPages_DoubleClick(object sender, EventArgs e) {
            ShowSelectedPageDetails();
        }

        /// <summary>
        /// Opens the main form's node for the selected page, reached from the context menu and from
        /// a double-click; with no selection it warns the user and disables the menu.
        /// </summary>
        public void ShowSelectedPageDetails() {
            if (listViewPages.SelectedItems.Count <= 0) {
                Messaging.ShowWarning("Select a monitored page and retry the action.");
                menuViewPageDetails.Enabled = false;
                return;
            }
            else if (listViewPages.SelectedItems[0].Tag is SPMonitoredPage) {
                SPMonitoredPage page = (SPMonitoredPage) listViewPages.SelectedItems[0].Tag;
                Globals.mainform.ShowPageNode(page.SPMonitoredPageID);
            }
        }

        /// <summary>
        /// Orders rows for the list's sort: the status columns (0 and 3), the load-time column (4)
        /// and the component column (5) compare page state values, and all other columns compare
        /// the subitem text as strings.
        /// </summary>
        private class ListViewItemComparer : IComparer {
            private readonly int col;
            private readonly SortOrder order;

            public ListViewItemComparer(int column, SortOrder order) {
                col = column;
                this.order = order;
            }

            public int Compare(object x, object y) {
                int returnVal;

                try {
                    SPMonitoredPage page1 = (SPMonitoredPage)((ListViewItem)x).Tag;
                    SPMonitoredPage page2 = (SPMonitoredPage)((ListViewItem)y).Tag;

                    // Status column.
                    if (col == 0 || col == 3) {
                        returnVal = 0;
                        // Disabled pages sort after active ones when ascending; between two active
                        // pages the combined states are compared by their numeric enum order.
                        if ((page1.Active == false) && (page2.Active == false)) {
                            returnVal = 0;
                        }
                        else if (page1.Active == false) {
                            returnVal = 1;
                        }
                        else if (page2.Active == false) {
                            returnVal = -1;
                        }
                        else {
                            CoreGlobals.MonitoredStateFlags pState1 = GetPageOverallState(page1);
                            CoreGlobals.MonitoredStateFlags pState2 = GetPageOverallState(page2);

                            if (pState1 < pState2)
                                returnVal = -1;
                            if (pState1 > pState2)
                                returnVal = 1;
                        }
                    }
                    // Load Time column.
                    else if (col == 4) {
                        returnVal = 0;
                        // Pages with load-time checking off sort last, then pages with no status,
                        // then the rest by the numeric order of pageStatus.State; column 5 follows
                        // the same pattern using the component settings and pageDetailStatus.
                        if ((page1.DoLoadTime == false) && (page2.DoLoadTime == false)) {
                            returnVal = 0;
                        }
                        else if ((page1.DoLoadTime == false)) {
                            returnVal = 1;
                        }
                        else if ((page2.DoLoadTime == false)) {
                            returnVal = -1;
                        }
                        else if ((page1.pageStatus == null) && (page2.pageStatus == null)) {
                            returnVal = 0;
                        }
                        else if (page1.pageStatus == null) {
                            returnVal = 1;
                        }
                        else if (page2.pageStatus == null) {
                            returnVal = -1;
                        }
                        else if (page1.pageStatus.State < page2.pageStatus.State) {
                            returnVal = -1;
                        }
                        else if (page1.pageStatus.State > page2.pageStatus.State) {
                            returnVal = 1;
                        }
                    }
                    // Component Time column.
                    else if (col == 5) {
                        returnVal = 0;
                        if ((page1.DoComponentLoadTime == false) && (page2.DoComponentLoadTime == false)) {
                            returnVal = 0;
                        }
                        else if ((page1.DoComponentLoadTime == false)) {
                            returnVal = 1;
                        }
                        else if ((page2.DoComponentLoadTime == false)) {
                            returnVal = -1;
                        }
                        else if ((page1.pageDetailStatus == null) && (page2.pageDetailStatus == null)) {
                            returnVal = 0;
                        }
                        else if (page1.pageDetailStatus == null) {
                            returnVal = 1;
                        }
                        else if (page2.pageDetailStatus == null) {
                            returnVal = -1;
                        }
                        else if (page1.pageDetailStatus.State < page2.pageDetailStatus.State) {
                            returnVal = -1;
                        }
                        else if (page1.pageDetailStatus.State > page2.pageDetailStatus.State) {
                            returnVal = 1;
                        }
                    }
                    else {
                        //Compare string values instead of integers
                        returnVal = string.Compare(((ListViewItem)x).SubItems[col].Text, ((ListViewItem)y).SubItems[col].Text);
                    }

                    // Descending order simply negates the ascending result, so equal rows stay
                    // equal (0 stays 0).
                    if (order == SortOrder.Descending) {
                        returnVal = returnVal * -1;
                    }
                }
                catch (Exception ex) {
                    // A failed comparison is logged and treated as equal, so one bad row does not
                    // stop the whole sort.
                    returnVal = 0;
                    Globals.TraceLog.Error("MultipleServer Compare failed: " + ex.Message);
                }

                return returnVal;
            }
        }

        private void listViewPages_ColumnClick(object sender, ColumnClickEventArgs e) {
            SortOnColumn(e.Column);
        }

        /// <summary>
        /// Returns the sort state to its initial form; with sortColumn at -1, the next SortOnColumn
        /// call starts ascending whatever column it is given.
        /// </summary>
        private void ResetSort() {
            sortColumn = -1;
            listViewPages.Sorting = SortOrder.Ascending;
            listViewPages.ResetSortIndicators();
        }

        /// <summary>
        /// Clicking a new column sorts it ascending; clicking the same column again flips between
        /// ascending and descending. For example, column 2 clicked twice ends in descending order.
        /// </summary>
        private void SortOnColumn(int column) {
            if (column != sortColumn) {
                sortColumn = column;
                listViewPages.Sorting = SortOrder.Ascending;
            }
            else {
                // Determine what the last sort order was and change it.
                if (listViewPages.Sorting == SortOrder.Ascending) {
                    listViewPages.Sorting = SortOrder.Descending;
                }
                else {
                    listViewPages.Sorting = SortOrder.Ascending;
                }
            }

            // Call the sort method to manually sort.
            listViewPages.ListViewItemSorter = new ListViewItemComparer(column, listViewPages.Sorting);
            listViewPages.Sort();
            listViewPages.UpdateSortIndicators(column, listViewPages.Sorting == SortOrder.Ascending);
        }

        /// <summary>
        /// Either status record being null or Fail gives Fail; otherwise either being Warning gives
        /// Warning; only two present, non-warning, non-failing records give Success.
        /// </summary>
        private static CoreGlobals.MonitoredStateFlags GetPageOverallState(SPMonitoredPage page) {
            CoreGlobals.MonitoredStateFlags pOverallState = CoreGlobals.MonitoredStateFlags.Success;

            if ((page.pageStatus == null) || (page.pageDetailStatus == null) ||
                (page.pageStatus.State == CoreGlobals.MonitoredStateFlags.Fail) ||
                (page.pageDetailStatus.State == CoreGlobals.MonitoredStateFlags.Fail)) {
                pOverallState = CoreGlobals.MonitoredStateFlags.Fail;
            }
            else if ((page.pageStatus.State == CoreGlobals.MonitoredStateFlags.Warning) ||
                     (page.pageDetailStatus.State == CoreGlobals.MonitoredStateFlags.Warning)) {
                pOverallState = CoreGlobals.MonitoredStateFlags.Warning;
            }

            return pOverallState;
        }
    }
}
