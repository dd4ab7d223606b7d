/*
 * Shows a tab in the farm view that lists monitored pages for the current farm, web application or
 * site collection. DrawView fetches the pages through the remote control API and rebuilds every
 * row, with status icons, and applies the status filter set by SetFilter. When no rows remain, it
 * shows a status panel instead of the list, and otherwise it restores the earlier selection by
 * page ID. Each row's Tag holds its SPMonitoredPage, which ListViewItemComparer, selection restore
 * and ShowSelectedPageDetails all read back. GetPageOverallState is shared by row building and
 * sorting, so the Status column's icon and its sort order always agree.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Melretro.SharePoint.DiagnosticManager.CoreServices;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Objects;
using Melretro.SharePoint.DiagnosticManager.ManagementConsole.Controls;
using Melretro.SharePoint.DiagnosticManager.ManagementConsole.ServerAPI;

namespace Melretro.SharePoint.DiagnosticManager.ManagementConsole.Views.FarmView
{
	/// <summary>
	/// Reads the parent FarmView's scope flags, farmOverview and scope objects on each redraw, so
	/// the parent must set them before DrawView runs.
	/// </summary>
	public class FarmPages_Pages : TabAreaViewClass 
	{
		private System.ComponentModel.IContainer components;
		private GradientPanel gradientPanel1;
		private Label labelMonitoredPages;
		private OwnerDrawListView listViewPages;
		private ColumnHeader colIcon;
		private ColumnHeader colTitle;
		private ColumnHeader colAddress;
		private ColumnHeader colStatus;
		private StatusPanel statusPanelNoPages;
		private ColumnHeader colLoad;
		private ColumnHeader colDetails;
		private ContextMenuStrip contextMenuPageTab;
		private ToolStripMenuItem menuViewPageDetails;
		private ImageList image16;

		/// <summary>
		/// All four filters start true, so the first draw shows every page; DrawView checks them
		/// one row at a time.
		/// </summary>
		private bool includeOK = true;
		private bool includeWarning = true;
		private bool includeCritical = true;
		private bool includeDisabled = true;
		/// <summary>
		/// -1 means no column is sorted yet; SortOnColumn compares against this value to decide
		/// whether to toggle the direction.
		/// </summary>
		private int sortColumn = -1;

		/// <summary>
		/// The values index into image16, so the order of its SetKeyName entries in
		/// InitializeComponent must stay in step with this enum.
		/// </summary>
		private enum Icons16 : int
		{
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
		};



		public FarmPages_Pages(FarmView parentView)
		{
			InitializeComponent();
			pFarmView = parentView;
			statusPanelNoPages.Visible = false;
			// The panel stays hidden behind the list until DrawView finds nothing to show.
			statusPanelNoPages.SendToBack(); 
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
		}

		public override  void ClearView()
		{
			// Only flags a redraw and empties the list; DrawView clears needsRedraw again, and the
			// empty list makes it reset the sort.
			needsRedraw = true;
			this.listViewPages.Items.Clear();
		}

		/// <summary>
		/// With redrawNow false the new flags only take effect at the next DrawView.
		/// </summary>
		public void SetFilter(bool OK, bool warning, bool critical, bool disabled, bool redrawNow)
		{
			includeOK = OK;
			includeWarning = warning;
			includeCritical = critical;
			includeDisabled = disabled;
			if (redrawNow)
				DrawView();
		}


		protected override void DrawView()
		{
			needsRedraw = false;
			// An empty list means a first fill after construction or ClearView; only then is the
			// sort reset and the default title sort applied.
			bool wasEmpty = (listViewPages.Items.Count == 0);
			// Rows are rebuilt from fresh objects, so the selection is remembered by
			// SPMonitoredPageID rather than by item.
			int selectedSPMonitoredPageID = -1;
			if(listViewPages.SelectedItems.Count > 0)
			{
				SPMonitoredPage monitoredPage = (SPMonitoredPage)listViewPages.SelectedItems[0].Tag;
				selectedSPMonitoredPageID = monitoredPage.SPMonitoredPageID;
			}
			listViewPages.Items.Clear();
			if (wasEmpty)
				ResetSort();
			string msg = "";
			// Check if the data we are using to display  is empty
			if (pFarmView.farmOverview == null)
				msg = "No data available.";
			if(msg != "")
			{
				statusPanelNoPages.Text = msg;
				statusPanelNoPages.Visible = true;
				statusPanelNoPages.BringToFront();
				return;
			}

			try
			{
				Cursor = Cursors.WaitCursor;
				List<SPMonitoredPage> spPages = null;
				// Farm and farm-content views both fetch by farm ID; the first matching flag wins.
				if (pFarmView.isFarmContentView || pFarmView.isFarmView)
				{
					spPages = API.RemoteControl.GetPagesForFarm(pFarmView._farm.SPFarmID);
				}
				else if(pFarmView.isWebAppView)
				{
					spPages = API.RemoteControl.GetPagesForWebApp(pFarmView.webApplication.WebAppID);
				}
				else if (pFarmView.isSiteCollectionView)
				{
					spPages = API.RemoteControl.GetPagesForSiteCollection(pFarmView.siteCollection.SCID);
				}
				// Each row has an empty item text for the icon column, then title, address,
				// status, load and component cells. These six cells match the six columns and the
				// indices the comparer uses.
				foreach(SPMonitoredPage page in spPages)
				{
					// init new line
					var lvItem = new ListViewItem();
					// add title and URL to line
					lvItem.SubItems.Add(page.PageTitle);
					lvItem.SubItems.Add(page.PageURL);
					// A disabled page skips state evaluation and shows "Disabled" in all three
					// status cells.
					if (page.Active == false)
					{
						if (!includeDisabled)
							continue;
						lvItem.ImageIndex = (int)Icons16.Page_Paused;
						lvItem.SubItems.Add("Disabled");
						lvItem.SubItems.Add("Disabled");
						lvItem.SubItems.Add("Disabled");
					}
					else 
					{
						// The Status cell combines both statuses. For example, pageStatus Warning
						// with pageDetailStatus OK gives "Warning" and the page-warning icon.
						CoreGlobals.MonitoredStateFlags pageState = GetPageOverallState(page);
						// draw status icon and add status text
						if (pageState == CoreGlobals.MonitoredStateFlags.Error)
						{
							if (!includeCritical)
								continue;
							lvItem.ImageIndex = (int)Icons16.Page_Critical;
							lvItem.SubItems.Add("Critical");
						}
						else if (pageState == CoreGlobals.MonitoredStateFlags.Warning)
						{
							if (!includeWarning)
								continue;
							lvItem.ImageIndex = (int)Icons16.Page_Warning;
							lvItem.SubItems.Add("Warning");
						}
						else
						{
							if (!includeOK)
								continue;
							lvItem.ImageIndex = (int)Icons16.Page;
							lvItem.SubItems.Add("OK");
						}
						// add load time and detail info
						if (page.pageStatus == null)
						{
							// either the page has no status because it is still collecting, we have not updated yet, or the server task is stuck
							lvItem.SubItems.Add("N/A");
							lvItem.SubItems.Add("N/A");
						}
						else
						{
							// The load-time cell reflects pageStatus alone, so in the example
							// above it shows a warning icon while the component cell shows OK.
							if (page.DoLoadTime)
							{
								// add total load time info
								OwnerDrawImageListViewSubItem sub ;
								if (page.pageStatus == null || page.pageStatus.State == CoreGlobals.MonitoredStateFlags.Error)
									sub = new OwnerDrawImageListViewSubItem((int)Icons16.Critical);
								else if (page.pageStatus.State == CoreGlobals.MonitoredStateFlags.Warning)
									sub = new OwnerDrawImageListViewSubItem((int)Icons16.Warning);
								else
									sub = new OwnerDrawImageListViewSubItem((int)Icons16.OK);
								lvItem.SubItems.Add(sub);
							}
							else
							{
								lvItem.SubItems.Add("Off");
							}
							// The component cell reflects pageDetailStatus alone; a missing detail
							// status shows the Critical icon.
							if (page.DoComponentLoadTime)
							{
								// add component load time info
								OwnerDrawImageListViewSubItem sub;
								if (page.pageDetailStatus == null || page.pageDetailStatus.State == CoreGlobals.MonitoredStateFlags.Error)
									sub = new OwnerDrawImageListViewSubItem((int)Icons16.Critical);
								else if (page.pageDetailStatus.State == CoreGlobals.MonitoredStateFlags.Warning)
									sub = new OwnerDrawImageListViewSubItem((int)Icons16.Warning);
								else
									sub = new OwnerDrawImageListViewSubItem((int)Icons16.OK);
								lvItem.SubItems.Add(sub);
							}
							else
							{
								lvItem.SubItems.Add("Off");
							}
						}
					}
					// The Tag is set on every kept row, since every reader of a row casts its Tag
					// to SPMonitoredPage.
					lvItem.Tag = page;
					listViewPages.Items.Add(lvItem);
				}


				// Tells "nothing fetched for this scope" apart from "everything filtered out".
				if (listViewPages.Items.Count == 0)
				{
					if (spPages == null || spPages.Count == 0)
					{
						statusPanelNoPages.Text = "No monitored page data available for this ";
						if (pFarmView.isFarmContentView || pFarmView.isFarmView)
						{
							statusPanelNoPages.Text += "farm.";
						}
						else if (pFarmView.isWebAppView)
						{
							statusPanelNoPages.Text += "web application.";
						}
						else if (pFarmView.isSiteCollectionView)
						{
							statusPanelNoPages.Text += "site collection.";
						}
					}
					else
						statusPanelNoPages.Text = "No monitored pages match the selected filter.";
					statusPanelNoPages.Visible = true;
					statusPanelNoPages.BringToFront();
					return;
				}
				else
				{
					// The default title sort is applied only on a first fill; later redraws keep
					// whatever sorter the user last chose.
					if (wasEmpty)
						SortOnColumn(1); // default sort by title
					statusPanelNoPages.Visible = false;
					statusPanelNoPages.SendToBack();
					// The list is not empty here, so index 0 exists.
					if(selectedSPMonitoredPageID == -1)
						listViewPages.Items[0].Selected = true;
					else
					{
						bool found = false;
						// EnsureVisible scrolls the restored row into view after a redraw.
						for (int i = 0; i < listViewPages.Items.Count; i++)
						{
							SPMonitoredPage rowSPMonitoredPage = (SPMonitoredPage) listViewPages.Items[i].Tag;
							if(rowSPMonitoredPage.SPMonitoredPageID == selectedSPMonitoredPageID)
							{
								found = true;
								listViewPages.Items[i].Selected = true;
								listViewPages.Items[i].EnsureVisible();
								break;
							}
							if (!found)
								listViewPages.Items[0].Selected = true;
						}
					}
				}
			}
			catch (Exception ex)
			{
				// Any failure while fetching or building rows is shown to the user and logged, and
				// the finally block still restores the cursor.
				string error = "Error loading monitored page information. Error: " + ex.Message;
				Messaging.ShowError(error);
				Globals.TraceLog.Error(error);
			}
			finally
			{
				Cursor = Cursors.Default;
			}
		}

		/// <summary>
		/// Orders rows by the SPMonitoredPage in each Tag for the icon columns, and by subitem text
		/// for the others.
		/// </summary>
		private class ListViewItemComparer : IComparer
		{
			private readonly int col;
			private readonly SortOrder order;
			public ListViewItemComparer(int column, System.Windows.Forms.SortOrder order)
			{
				col = column;
				this.order = order;
			}
			public int Compare(object x, object y)
			{
				int returnVal;
				try
				{
					SPMonitoredPage page1 = (SPMonitoredPage)((ListViewItem) x).Tag;
					SPMonitoredPage page2 = (SPMonitoredPage)((ListViewItem) y).Tag;

					// OK etc. status icons
					if (col == 0 || col == 3)
					{
						// Columns 0 and 3 both sort by overall state, using the numeric order of
						// MonitoredStateFlags. Inactive pages sort after active ones when
						// ascending.
						returnVal = 0;
						if (!page1.Active && !page2.Active)
							returnVal = 0;
						else if (!page1.Active)
							returnVal = 1;
						else if (!page2.Active)
							returnVal = -1;
						else
						{
							CoreGlobals.MonitoredStateFlags state1 = GetPageOverallState(page1);
							CoreGlobals.MonitoredStateFlags state2 = GetPageOverallState(page2);

							if (state1 < state2)
								returnVal = -1;
							if (state1 > state2)
								returnVal = 1;
						}
					}
					// Load time icon
					else if (col == 4)
					{
						// Pages without load-time tracking sort last, then pages with no status,
						// then by State value.
						returnVal = 0;
						if (!page1.DoLoadTime && !page2.DoLoadTime)
							returnVal = 0;
						else if (!page1.DoLoadTime)
							returnVal = 1;
						else if (!page2.DoLoadTime)
							returnVal = -1;
						else if (page1.pageStatus == null && page2.pageStatus == null)
							returnVal = 0;
						else if (page1.pageStatus == null)
							returnVal = 1;
						else if (page2.pageStatus == null)
							returnVal = -1;
						else if (page1.pageStatus.State < page2.pageStatus.State)
							returnVal = -1;
						else if(page1.pageStatus.State > page2.pageStatus.State)
							returnVal = 1;
					}
					// Component load time icon
					else if (col == 5)
					{
						// Uses the same ranking as column 4, but based on DoComponentLoadTime and
						// pageDetailStatus.
						returnVal = 0;
						if (!page1.DoComponentLoadTime && !page2.DoComponentLoadTime)
							returnVal = 0;
						else if (!page1.DoComponentLoadTime)
							returnVal = 1;
						else if (!page2.DoComponentLoadTime)
							returnVal = -1;
						else if (page1.pageDetailStatus == null && page2.pageDetailStatus == null)
							returnVal = 0;
						else if (page1.pageDetailStatus == null)
							returnVal = 1;
						else if (page2.pageDetailStatus == null)
							returnVal = -1;
						else if (page1.pageDetailStatus.State < page2.pageDetailStatus.State)
							returnVal = -1;
						else if (page1.pageDetailStatus.State > page2.pageDetailStatus.State)
							returnVal = 1;
					}
						// regular text columns
					else
					{
						// Columns 1 and 2 compare their cell text with the culture-sensitive
						// String.Compare.
						returnVal = String.Compare(((ListViewItem) x).SubItems[col].Text, ((ListViewItem) y).SubItems[col].Text);
					}

					// Negating the result reverses every rule above, so when descending, inactive
					// and untracked pages come first.
					if (order == SortOrder.Descending)
						returnVal *= -1;
				}
				catch (Exception e)
				{
					// A failed cast or index makes the pair count as equal rather than stopping
					// the sort.
					returnVal = 0;
					Globals.TraceLog.Error("MultipleServer Compare failed: " + e.Message);
				}
				return returnVal;

			}
		}

		private void menuViewPageDetails_Click(object sender, EventArgs e)
		{
			ShowSelectedPageDetails();
		}


		private void listViewPages_SelectedIndexChanged(object sender, EventArgs e)
		{
			// The list has MultiSelect off, so this enables the menu whenever a row is selected.
			if (this.listViewPages.SelectedItems.Count == 1)
			{
				menuViewPageDetails.Enabled = true;
			}
			else
			{
				menuViewPageDetails.Enabled = false;
			}
		}

		private void listViewPages_DoubleClick(object sender, EventArgs e)
		{
			ShowSelectedPageDetails();
		}

		public void ShowSelectedPageDetails()
		{
			// Disables the menu as well as warning, so the context menu matches the empty
			// selection.
			if(listViewPages.SelectedItems.Count == 0)
			{
				Messaging.ShowWarning("Select a monitored page and retry the action.");
				menuViewPageDetails.Enabled = false;
				return;
			}
			// Navigation goes through the main form by page ID, not through the row object.
			if (listViewPages.SelectedItems[0].Tag is SPMonitoredPage)
			{
				SPMonitoredPage monitoredPage = (SPMonitoredPage)listViewPages.SelectedItems[0].Tag;
				Globals.mainform.ShowPageNode(monitoredPage.SPMonitoredPageID);
			}
		}

		private void listViewPages_ColumnClick(object sender, ColumnClickEventArgs e)
		{
			SortOnColumn(e.Column);
	
		}

		private void ResetSort()
		{
			sortColumn = -1;
			listViewPages.Sorting = SortOrder.Ascending;
			listViewPages.ResetSortIndicators();
		}


		/// <summary>
		/// Clicking the same column again flips the direction, while a new column starts ascending.
		/// For example, Title, Title, Status gives ascending, descending, ascending.
		/// </summary>
		private void SortOnColumn(int column)
		{
			if (column != sortColumn)
			{
				sortColumn = column;
				listViewPages.Sorting = SortOrder.Ascending;
			}
			else
			{
				if (listViewPages.Sorting == SortOrder.Ascending)
					listViewPages.Sorting = SortOrder.Descending;
				else
					listViewPages.Sorting = SortOrder.Ascending;
			}

			// The comparer keeps the direction it is built with, so it must be rebuilt after every
			// change to Sorting.
			listViewPages.ListViewItemSorter = new ListViewItemComparer(column, listViewPages.Sorting);
			listViewPages.Sort();
			listViewPages.UpdateSortIndicators(column, listViewPages.Sorting == SortOrder.Ascending);
		}

		/// <summary>
		/// Error wins over Warning, which wins over OK, and a missing status of either kind counts
		/// as Error. For example, pageStatus OK with pageDetailStatus null gives Error.
		/// </summary>
		private static CoreGlobals.MonitoredStateFlags GetPageOverallState(SPMonitoredPage page)
		{
			CoreGlobals.MonitoredStateFlags pageState = CoreGlobals.MonitoredStateFlags.OK;
			if (page.pageStatus == null || page.pageDetailStatus == null || page.pageStatus.State == CoreGlobals.MonitoredStateFlags.Error ||page.pageDetailStatus.State == CoreGlobals.MonitoredStateFlags.Error)
				pageState = CoreGlobals.MonitoredStateFlags.Error;
			else if (page.pageStatus.State == CoreGlobals.MonitoredStateFlags.Warning || page.pageDetailStatus.State == CoreGlobals.MonitoredStateFlags.Warning)
				pageState = CoreGlobals.MonitoredStateFlags.Warning;
			return pageState;
		}
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Disposing the container releases the context menu and image list, which were
			// registered with it in InitializeComponent.
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// The status panel is added before the list, which places it in front; the constructor and
		/// DrawView then reorder it with SendToBack and BringToFront.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FarmPages_Pages));
			this.gradientPanel1 = new GradientPanel();
			this.labelMonitoredPages = new System.Windows.Forms.Label();
			this.listViewPages = new OwnerDrawListView();
			this.colIcon = new System.Windows.Forms.ColumnHeader();
			this.colTitle = new System.Windows.Forms.ColumnHeader();
			this.colAddress = new System.Windows.Forms.ColumnHeader();
			this.colStatus = new System.Windows.Forms.ColumnHeader();
			this.colLoad = new System.Windows.Forms.ColumnHeader();
			this.colDetails = new System.Windows.Forms.ColumnHeader();
			this.contextMenuPageTab = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.menuViewPageDetails = new System.Windows.Forms.ToolStripMenuItem();
			this.image16 = new System.Windows.Forms.ImageList(this.components);
			this.statusPanelNoPages = new StatusPanel();
			this.gradientPanel1.SuspendLayout();
			this.contextMenuPageTab.SuspendLayout();
			this.SuspendLayout();
			// 
			// gradientPanel1
			// 
			this.gradientPanel1.BorderColor = System.Drawing.Color.Empty;
			this.gradientPanel1.Controls.Add(this.labelMonitoredPages);
			this.gradientPanel1.Dock = System.Windows.Forms.DockStyle.Top;
			this.gradientPanel1.ForeColor = System.Drawing.Color.LightSteelBlue;
			this.gradientPanel1.GradientAngle = -90F;
			this.gradientPanel1.Location = new System.Drawing.Point(0, 0);
			this.gradientPanel1.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
			this.gradientPanel1.Name = "gradientPanel1";
			this.gradientPanel1.Size = new System.Drawing.Size(749, 26);
			this.gradientPanel1.TabIndex = 114;
			// 
			// labelMonitoredPages
			// 
			this.labelMonitoredPages.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.labelMonitoredPages.BackColor = System.Drawing.Color.Transparent;
			this.labelMonitoredPages.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.labelMonitoredPages.ForeColor = System.Drawing.Color.MidnightBlue;
			this.labelMonitoredPages.ImageAlign = System.Drawing.ContentAlignment.TopLeft;
			this.labelMonitoredPages.Location = new System.Drawing.Point(2, 2);
			this.labelMonitoredPages.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
			this.labelMonitoredPages.Name = "labelMonitoredPages";
			this.labelMonitoredPages.Size = new System.Drawing.Size(449, 22);
			this.labelMonitoredPages.TabIndex = 0;
			this.labelMonitoredPages.Text = "Monitored Pages";
			this.labelMonitoredPages.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// listViewPages
			// 
			this.listViewPages.Border.Class = "ListViewBorder";
			this.listViewPages.Border.CornerType = DevComponents.DotNetBar.eCornerType.Square;
			this.listViewPages.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.colIcon,
            this.colTitle,
            this.colAddress,
            this.colStatus,
            this.colLoad,
            this.colDetails});
			this.listViewPages.ContextMenuStrip = this.contextMenuPageTab;
			this.listViewPages.Dock = System.Windows.Forms.DockStyle.Fill;
			this.listViewPages.FullRowSelect = true;
			this.listViewPages.Location = new System.Drawing.Point(0, 26);
			this.listViewPages.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
			this.listViewPages.MultiSelect = false;
			this.listViewPages.Name = "listViewPages";
			this.listViewPages.Size = new System.Drawing.Size(749, 514);
			this.listViewPages.SmallImageList = this.image16;
			this.listViewPages.TabIndex = 115;
			this.listViewPages.UseCompatibleStateImageBehavior = false;
			this.listViewPages.View = System.Windows.Forms.View.Details;
			this.listViewPages.SelectedIndexChanged += new System.EventHandler(this.listViewPages_SelectedIndexChanged);
			this.listViewPages.DoubleClick += new System.EventHandler(this.listViewPages_DoubleClick);
			this.listViewPages.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.listViewPages_ColumnClick);
			// 
			// colIcon
			// 
			this.colIcon.Text = "";
			this.colIcon.Width = 20;
			// 
			// colTitle
			// 
			this.colTitle.Text = "Page Title";
			this.colTitle.Width = 180;
			// 
			// colAddress
			// 
			this.colAddress.Text = "Page Address";
			this.colAddress.Width = 196;
			// 
			// colStatus
			// 
			this.colStatus.Text = "Status";
			this.colStatus.Width = 75;
			// 
			// colLoad
			// 
			this.colLoad.Text = "Load Time";
			this.colLoad.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			this.colLoad.Width = 68;
			// 
			// colDetails
			// 
			this.colDetails.Text = "Component";
			this.colDetails.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			this.colDetails.Width = 72;
			// 
			// contextMenuPageTab
			// 
			this.contextMenuPageTab.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuViewPageDetails});
			this.contextMenuPageTab.Name = "contextMenuPageTab";
			this.contextMenuPageTab.Size = new System.Drawing.Size(159, 48);
			// 
			// menuViewPageDetails
			// 
			this.menuViewPageDetails.Name = "menuViewPageDetails";
			this.menuViewPageDetails.Size = new System.Drawing.Size(158, 22);
			this.menuViewPageDetails.Text = "View Page Details";
			this.menuViewPageDetails.Click += new System.EventHandler(this.menuViewPageDetails_Click);
			// 
			// image16
			// 
			this.image16.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("image16.ImageStream")));
			this.image16.TransparentColor = System.Drawing.Color.Transparent;
			this.image16.Images.SetKeyName(0, "unknown.png");
			this.image16.Images.SetKeyName(1, "check.png");
			this.image16.Images.SetKeyName(2, "warning.png");
			this.image16.Images.SetKeyName(3, "error.png");
			this.image16.Images.SetKeyName(4, "forbidden.png");
			this.image16.Images.SetKeyName(5, "bullet_ball_grey_32x32.png");
			this.image16.Images.SetKeyName(6, "window.png");
			this.image16.Images.SetKeyName(7, "windows.png");
			this.image16.Images.SetKeyName(8, "document.png");
			this.image16.Images.SetKeyName(9, "document_ok.png");
			this.image16.Images.SetKeyName(10, "document_warning.png");
			this.image16.Images.SetKeyName(11, "document_error.png");
			this.image16.Images.SetKeyName(12, "page_disabled_16x16.png");
			// 
			// statusPanelNoPages
			// 
			this.statusPanelNoPages.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.statusPanelNoPages.BackColor2 = System.Drawing.Color.FromArgb(((int)(((byte)(231)))), ((int)(((byte)(239)))), ((int)(((byte)(255)))));
			this.statusPanelNoPages.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.statusPanelNoPages.Font2 = new System.Drawing.Font("Arial", 8.25F);
			this.statusPanelNoPages.ForeColor2 = System.Drawing.SystemColors.ControlText;
			this.statusPanelNoPages.GradientAngle = 0F;
			this.statusPanelNoPages.Location = new System.Drawing.Point(2, 46);
			this.statusPanelNoPages.Name = "statusPanelNoPages";
			this.statusPanelNoPages.Size = new System.Drawing.Size(744, 491);
			this.statusPanelNoPages.TabIndex = 116;
			this.statusPanelNoPages.Text = "No monitored pages from this server have been selected for monitoring.";
			this.statusPanelNoPages.Text2 = "";
			this.statusPanelNoPages.Visible = false;
			// 
			// FarmPages_Pages
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.White;
			this.Controls.Add(this.statusPanelNoPages);
			this.Controls.Add(this.listViewPages);
			this.Controls.Add(this.gradientPanel1);
			this.Name = "FarmPages_Pages";
			this.Size = new System.Drawing.Size(749, 540);
			this.gradientPanel1.ResumeLayout(false);
			this.contextMenuPageTab.ResumeLayout(false);
			this.ResumeLayout(false);

		}
	}
}
