/*
 * Builds the shared ribbon and content area for one server tab and wires the ribbon's buttons to
 * the parent ServerView. A subclass passes its area names to the base constructor, which makes one
 * view button per name. The subclass then calls SetAreaViews with views in the same order, and
 * finally EndSetup. Ribbon state is drawn by ServerView.UpdateRibbonButtons with the loading flag
 * raised, so setting the radio items there does not start another data switch.
 */
using System;
using System.Windows.Forms;
using DevComponents.DotNetBar;
using DevComponents.DotNetBar.Controls;

namespace Melretro.SharePoint.DiagnosticManager.ManagementConsole.Views.ServerView
{
    /// <summary>
    /// A server tab whose ribbon holds a button for each of its areas, the current/historical data
    /// choice with its date, and the live refresh, collect and alerting actions.
    /// </summary>
    public abstract class ServerAreaTab : ServerTabViewClass
    {
        private readonly RibbonPanel ribbon = new RibbonPanel { Dock = DockStyle.Top, Height = 92 };
        private readonly ButtonItem buttonLiveRefresh = new ButtonItem { Text = "Pause Live Refresh" };
        private readonly CheckBoxItem checkShowLive = new CheckBoxItem { Text = "Current", CheckBoxStyle = eCheckBoxStyle.RadioButton };
        private readonly CheckBoxItem checkShowHistorical = new CheckBoxItem { Text = "Historical", CheckBoxStyle = eCheckBoxStyle.RadioButton };
        private readonly ButtonItem buttonHistoricalDate = new ButtonItem();

        /// <summary>Makes the ribbon and one view button for each area name, in area order.</summary>
        protected ServerAreaTab(ServerView parent, string[] areaNames)
        {
            parentView = parent;
            GroupPanel groupBottom = new GroupPanel { Dock = DockStyle.Fill };
            tabGroupPanel = groupBottom;

            // The Views bar grows with the area count at 90 pixels per button. The six resource
            // areas get 540 and the single dashboard gets 90.
            RibbonBar barViews = new RibbonBar { Text = "Views", Dock = DockStyle.Left, Width = 90 * areaNames.Length };
            tabAreaButtons = new ButtonItem[areaNames.Length];
            for (int i = 0; i < areaNames.Length; i++)
            {
                // A copy per iteration is needed. Otherwise the lambda would capture the shared
                // loop variable i, and every button would call ShowAreaView with areaNames.Length
                // once the loop ends.
                int area = i;
                tabAreaButtons[i] = new ButtonItem { Text = areaNames[i], ImagePosition = eImagePosition.Top };
                // Button index i maps to area index i, so the views given to SetAreaViews must
                // follow the order of the area names.
                tabAreaButtons[i].Click += (s, e) => ShowAreaView(area);
            }
            barViews.Items.AddRange(tabAreaButtons);

            ItemContainer timeChoice = new ItemContainer { LayoutOrientation = eOrientation.Vertical };
            timeChoice.SubItems.AddRange(new BaseItem[] { checkShowLive, checkShowHistorical });
            RibbonBar barTime = new RibbonBar { Text = "Time", Dock = DockStyle.Left, Width = 260 };
            barTime.Items.AddRange(new BaseItem[] { timeChoice, buttonHistoricalDate });

            ButtonItem buttonCollectNow = new ButtonItem { Text = "Collect Now" };
            ButtonItem buttonEditAlerting = new ButtonItem { Text = "Edit Alerting" };
            RibbonBar barActions = new RibbonBar { Text = "Actions", Dock = DockStyle.Left, Width = 330 };
            barActions.Items.AddRange(new BaseItem[] { buttonLiveRefresh, buttonCollectNow, buttonEditAlerting });

            // Docked controls are laid out from the last added back to the first. So barViews ends
            // up leftmost, then Time, then Actions, and the ribbon takes the top before
            // groupBottom fills what is left.
            ribbon.Controls.Add(barActions);
            ribbon.Controls.Add(barTime);
            ribbon.Controls.Add(barViews);
            Controls.Add(groupBottom);
            Controls.Add(ribbon);

            // Only the item that becomes checked acts, so moving the radio choice calls the
            // ServerView once. While loading is set, as it is during UpdateRibbonButtons, the
            // change is ignored.
            checkShowLive.CheckedChanged += (s, e) => { if (checkShowLive.Checked && !loading) parentView.SetViewCurrentData(); };
            checkShowHistorical.CheckedChanged += (s, e) => { if (checkShowHistorical.Checked && !loading) parentView.SetViewHistoricalData(); };
            buttonHistoricalDate.Click += buttonHistoricalDate_Click;
            // Pausing only clears the global flag, while resuming also refreshes the view. Either
            // way, the button is relabelled afterwards.
            buttonLiveRefresh.Click += (s, e) =>
            {
                if (parentView.LiveRefreshEnabled)
                    parentView.PauseLiveRefresh();
                else
                    parentView.ResumeLiveRefresh();
                UpdateRibbonButtons();
            };
            buttonCollectNow.Click += (s, e) => parentView.CollectDataNow();
            buttonEditAlerting.Click += (s, e) => parentView.EditAlertThresholds();
        }

        /// <summary>Fills tabAreaViews, in the order of the area names.</summary>
        protected void SetAreaViews(params TabAreaViewClass[] views)
        {
            // The array is stored as given, so its order must match the area buttons built in the
            // constructor.
            tabAreaViews = views;
            foreach (TabAreaViewClass view in views)
                view.Dock = DockStyle.Fill;
        }

        /// <summary>Call at the end of a subclass constructor, after the area views exist.</summary>
        protected void EndSetup()
        {
            // Draws the ribbon state while loading is still set, then clears it so that later user
            // choices take effect.
            UpdateDateFields();
            loading = false;
        }

        public override void UpdateDateFields()
        {
            UpdateRibbonButtons();
        }

        protected override void UpdateRibbonButtons()
        {
            // Saves and restores loading rather than clearing it, so a call made during setup
            // leaves the tab still loading.
            bool oldLoading = loading;
            loading = true;
            // No separate time label or time button is passed, so ServerView writes the full date
            // and time on buttonHistoricalDate.
            parentView.UpdateRibbonButtons(ribbon, buttonLiveRefresh, checkShowLive, checkShowHistorical,
                                           historicalDate, null, buttonHistoricalDate, null);
            loading = oldLoading;
        }

        private void buttonHistoricalDate_Click(object sender, EventArgs e)
        {
            // The picker starts at the current historical date. Only OK switches to historical
            // data at the picked date; any other result changes nothing.
            Form_HistoricalDatePicker picker = new Form_HistoricalDatePicker(Globals.historicalAsOf);
            picker.StartPosition = FormStartPosition.CenterParent;
            if (picker.ShowDialog(this) == DialogResult.OK)
                parentView.SetViewHistoricalData(picker.SelectedDate);
        }
    }

    /// <summary>The server's overview tab: its dashboard.</summary>
    public class ServerTab_Overview : ServerAreaTab
    {
        /// <summary>
        /// Each subclass builds its area views and then calls EndSetup, in that order, in its own
        /// constructor.
        /// </summary>
        public ServerTab_Overview(ServerView parent) : base(parent, new[] { "Dashboard" })
        {
            InitializeAreaViews();
            EndSetup();
        }

        public override void InitializeAreaViews()
        {
            SetAreaViews(new Overview_Dashboard(parentView));
        }
    }

    /// <summary>The server's resources tab: graphs of CPU, memory, disk, network and paging file.</summary>
    public class ServerTab_Resources : ServerAreaTab
    {
        /// <summary>
        /// Six area names, matched one to one by the six views in InitializeAreaViews.
        /// </summary>
        public ServerTab_Resources(ServerView parent)
            : base(parent, new[] { "Overview", "CPU", "Memory", "Disk", "Network", "Paging File" })
        {
            InitializeAreaViews();
            EndSetup();
        }

        public override void InitializeAreaViews()
        {
            SetAreaViews(new Resources_Overview(parentView), new Resources_CPU(parentView), new Resources_Memory(parentView),
                         new Resources_Disk(parentView), new Resources_Network(parentView), new Resources_PagingFile(parentView));
        }
    }

    /// <summary>The server's SharePoint tab: its services and the search, index and Excel graphs.</summary>
    public class ServerTab_SharePoint : ServerAreaTab
    {
        public ServerTab_SharePoint(ServerView parent)
            : base(parent, new[] { "Overview", "Services", "Search", "Index", "Excel" })
        {
            InitializeAreaViews();
            EndSetup();
        }

        public override void InitializeAreaViews()
        {
            SetAreaViews(new SharePoint_Overview(parentView), new SharePoint_Services(parentView), new SharePoint_Search(parentView),
                         new SharePoint_Index(parentView), new SharePoint_Excel(parentView));
        }
    }
}
