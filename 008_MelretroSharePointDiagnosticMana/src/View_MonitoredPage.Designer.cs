namespace Melretro.SharePoint.DiagnosticManager.ManagementConsole 
{
    partial class View_MonitoredPage
    {
        #region View Designer generated code
        /// <summary>
        /// Initialize the View
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Windows.Forms.ListViewGroup listViewGroup1 = new System.Windows.Forms.ListViewGroup("ListViewGroup", System.Windows.Forms.HorizontalAlignment.Left);
            System.Windows.Forms.ListViewItem listViewItem1 = new System.Windows.Forms.ListViewItem(new string[] {
            "WFE1",
            "WFE1",
            "Not Licensed",
            "M 1212 ms",
            "M 5555 slow",
            "M 5555 slow",
            "M 5555 slow",
            "Crit",
            "Warn",
            "OK",
            "OK"}, 1);
                        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(View_MonitoredPage));
            DravoTec.WinForms.Adornments.GradientBackground chartPageAvailability_Background = new DravoTec.WinForms.Adornments.GradientBackground();
            DravoTec.WinForms.TitleDockable chartPageAvailability_Titles_Item_1 = new DravoTec.WinForms.TitleDockable();
            DravoTec.WinForms.Adornments.GradientBackground chartPageLoadTime_Background = new DravoTec.WinForms.Adornments.GradientBackground();
            DravoTec.WinForms.TitleDockable chartPageLoadTime_Titles_Item_1 = new DravoTec.WinForms.TitleDockable();
            DravoTec.WinForms.Adornments.GradientBackground chartAvailability_Background = new DravoTec.WinForms.Adornments.GradientBackground();
            DravoTec.WinForms.TitleDockable chartAvailability_Titles_Item_1 = new DravoTec.WinForms.TitleDockable();
            DravoTec.WinForms.Adornments.GradientBackground chartLoadTime_Background = new DravoTec.WinForms.Adornments.GradientBackground();
            DravoTec.WinForms.TitleDockable chartLoadTime_Titles_Item_1 = new DravoTec.WinForms.TitleDockable();
            this.View_MonitoredPage_Fill_Panel = new System.Windows.Forms.Panel();
            this.groupPageViewContainer = new DevComponents.DotNetBar.Controls.GroupPanel();
            this.tabControl = new DevComponents.DotNetBar.TabControl();
            this.tabControlPanelSummary = new DevComponents.DotNetBar.TabControlPanel();
            this.groupPanel1 = new DevComponents.DotNetBar.Controls.GroupPanel();
            this.panelBottom = new System.Windows.Forms.SplitContainer();
            this.panelMiddle = new System.Windows.Forms.Panel();
            this.checkShowAllWfes = new DevComponents.DotNetBar.Controls.CheckBoxX();
            this.listServers = new Melretro.SharePoint.DiagnosticManager.ManagementConsole.Controls.OwnerDrawListView();
            this.colWfeIcon = new System.Windows.Forms.ColumnHeader();
            this.colWfeServer = new System.Windows.Forms.ColumnHeader();
            this.colStatus = new System.Windows.Forms.ColumnHeader();
            this.colWfeLoad = new System.Windows.Forms.ColumnHeader();
            this.colHtmlControls = new System.Windows.Forms.ColumnHeader();
            this.colWebParts = new System.Windows.Forms.ColumnHeader();
            this.colWebControls = new System.Windows.Forms.ColumnHeader();
            this.colWfeResources = new System.Windows.Forms.ColumnHeader();
            this.colWfeWeb = new System.Windows.Forms.ColumnHeader();
            this.colWfeSQL = new System.Windows.Forms.ColumnHeader();
            this.colWfeSharePoint = new System.Windows.Forms.ColumnHeader();
            this.dateComponentAnalysis = new System.Windows.Forms.ColumnHeader();
            this.listContextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.menuViewPageDetails = new System.Windows.Forms.ToolStripMenuItem();
            this.menuViewServerPerformanceDetails = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
            this.menuRefresh = new System.Windows.Forms.ToolStripMenuItem();
            this.image16 = new System.Windows.Forms.ImageList(this.components);
            this.dividerWfes = new DividerLabel();
            this.labelWfesSpacer = new DevComponents.DotNetBar.LabelX();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.panelLeftGraph = new System.Windows.Forms.Panel();
            this.linkViewGraphs1 = new System.Windows.Forms.LinkLabel();
            this.chartAvailability = new DravoTec.WinForms.Chart();
            this.panelRightGraph = new System.Windows.Forms.Panel();
            this.linkViewGraphs2 = new System.Windows.Forms.LinkLabel();
            this.chartLoadTime = new DravoTec.WinForms.Chart();
            this.panelLoadError = new Melretro.SharePoint.DiagnosticManager.ManagementConsole.Controls.StatusPanel();
            this.panelTop = new System.Windows.Forms.Panel();
            this.dividerActiveAlerts = new DividerLabel();
            this.dividerWfeServerStatus = new DividerLabel();
            this.dividerWfePageStatus = new DividerLabel();
            this.labelPageAddress_Value = new System.Windows.Forms.LinkLabel();
            this.labelWarningPage_Value = new System.Windows.Forms.Label();
            this.labelCriticalPage_Value = new System.Windows.Forms.Label();
            this.labelOKPage_Value = new System.Windows.Forms.Label();
            this.labelWarningPage = new System.Windows.Forms.Label();
            this.labelCriticalPage = new System.Windows.Forms.Label();
            this.labelOKPage = new System.Windows.Forms.Label();
            this.linkViewAlerts = new System.Windows.Forms.LinkLabel();
            this.labelWarningAlerts = new System.Windows.Forms.Label();
            this.labelCriticalAlerts = new System.Windows.Forms.Label();
            this.labelWarningAlerts_Value = new System.Windows.Forms.Label();
            this.labelCriticalAlerts_Value = new System.Windows.Forms.Label();
            this.labelOverallStatus = new DevComponents.DotNetBar.LabelX();
            this.pictureOverallStatus = new System.Windows.Forms.PictureBox();
            this.labelSchedule_Value = new DevComponents.DotNetBar.LabelX();
            this.labelSchedule = new DevComponents.DotNetBar.LabelX();
            this.labelPageWFEs_Value = new DevComponents.DotNetBar.LabelX();
            this.labelPageOptions_Value = new DevComponents.DotNetBar.LabelX();
            this.labelPageName_Value = new DevComponents.DotNetBar.LabelX();
            this.labelPageWFEs = new DevComponents.DotNetBar.LabelX();
            this.labelPageOptions = new DevComponents.DotNetBar.LabelX();
            this.labelPageName = new DevComponents.DotNetBar.LabelX();
            this.labelPageAddress = new DevComponents.DotNetBar.LabelX();
            this.labelWarning_Value = new System.Windows.Forms.Label();
            this.labelCritical_Value = new System.Windows.Forms.Label();
            this.labelOK_Value = new System.Windows.Forms.Label();
            this.labelWarning = new System.Windows.Forms.Label();
            this.labelCritical = new System.Windows.Forms.Label();
            this.labelOK = new System.Windows.Forms.Label();
            this.labelViewTitle = new DevComponents.DotNetBar.LabelX();
            this.tabSummary = new DevComponents.DotNetBar.TabItem(this.components);
            this.tabControlPanel1 = new DevComponents.DotNetBar.TabControlPanel();
            this.groupPanelGraphs = new DevComponents.DotNetBar.Controls.GroupPanel();
            this.tableLayoutPanelPageGraphs = new System.Windows.Forms.TableLayoutPanel();
            this.panelAvailability = new System.Windows.Forms.Panel();
            this.picturePageAvailability = new System.Windows.Forms.PictureBox();
            this.chartPageAvailability = new DravoTec.WinForms.Chart();
            this.panelPageLoad = new System.Windows.Forms.Panel();
            this.picturePageLoadTime = new System.Windows.Forms.PictureBox();
            this.chartPageLoadTime = new DravoTec.WinForms.Chart();
            this.tabGraphs = new DevComponents.DotNetBar.TabItem(this.components);
            this.tabControlPanel2 = new DevComponents.DotNetBar.TabControlPanel();
            this.panelPageDetails = new System.Windows.Forms.Panel();
            this.panel3 = new System.Windows.Forms.Panel();
            this.ribbonPanel2 = new DevComponents.DotNetBar.RibbonPanel();
            this.ribbonBarDetailsFilter = new DevComponents.DotNetBar.RibbonBar();
            this.itemContainer5 = new DevComponents.DotNetBar.ItemContainer();
            this.checkFilterHtmlControls = new DevComponents.DotNetBar.CheckBoxItem();
            this.checkFilterWebParts = new DevComponents.DotNetBar.CheckBoxItem();
            this.checkFilterWebControls = new DevComponents.DotNetBar.CheckBoxItem();
            this.itemContainer6 = new DevComponents.DotNetBar.ItemContainer();
            this.checkFilterPoor = new DevComponents.DotNetBar.CheckBoxItem();
            this.checkFilterFair = new DevComponents.DotNetBar.CheckBoxItem();
            this.checkFilterGood = new DevComponents.DotNetBar.CheckBoxItem();
            this.ribbonBar1 = new DevComponents.DotNetBar.RibbonBar();
            this.buttonPageSummary = new DevComponents.DotNetBar.ButtonItem();
            this.buttonPageDetails = new DevComponents.DotNetBar.ButtonItem();
            this.ribbonBar4 = new DevComponents.DotNetBar.RibbonBar();
            this.itemContainerWFE = new DevComponents.DotNetBar.ItemContainer();
            this.itemContainerComboBox = new DevComponents.DotNetBar.ItemContainer();
            this.labelItem3 = new DevComponents.DotNetBar.LabelItem();
            this.comboWfes = new DevComponents.DotNetBar.ComboBoxItem();
            this.comboItem1 = new DevComponents.Editors.ComboItem();
            this.comboItem2 = new DevComponents.Editors.ComboItem();
            this.comboItem3 = new DevComponents.Editors.ComboItem();
            this.tabPageDetails = new DevComponents.DotNetBar.TabItem(this.components);
            this.groupProductBanner = new DevComponents.DotNetBar.Controls.GroupPanel();
            this.labelBannerTitle = new System.Windows.Forms.Label();
            this.labelSnapshot = new Melretro.SharePoint.DiagnosticManager.ManagementConsole.Controls.ShadowLabel();
            this.labelWfes = new DevComponents.DotNetBar.LabelX();
            this.labelX7 = new DevComponents.DotNetBar.LabelX();
            this.label1 = new System.Windows.Forms.Label();
            this.image48 = new System.Windows.Forms.ImageList(this.components);
            this.labelItem4 = new DevComponents.DotNetBar.LabelItem();
            this.View_MonitoredPage_Fill_Panel.SuspendLayout();
            this.groupPageViewContainer.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.tabControl)).BeginInit();
            this.tabControl.SuspendLayout();
            this.tabControlPanelSummary.SuspendLayout();
            this.groupPanel1.SuspendLayout();
            this.panelBottom.Panel1.SuspendLayout();
            this.panelBottom.Panel2.SuspendLayout();
            this.panelBottom.SuspendLayout();
            this.panelMiddle.SuspendLayout();
            this.listContextMenu.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.panelLeftGraph.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.chartAvailability)).BeginInit();
            this.panelRightGraph.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.chartLoadTime)).BeginInit();
            this.panelTop.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureOverallStatus)).BeginInit();
            this.tabControlPanel1.SuspendLayout();
            this.groupPanelGraphs.SuspendLayout();
            this.tableLayoutPanelPageGraphs.SuspendLayout();
            this.panelAvailability.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picturePageAvailability)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chartPageAvailability)).BeginInit();
            this.panelPageLoad.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picturePageLoadTime)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chartPageLoadTime)).BeginInit();
            this.tabControlPanel2.SuspendLayout();
            this.panel3.SuspendLayout();
            this.ribbonPanel2.SuspendLayout();
            this.groupProductBanner.SuspendLayout();
            this.SuspendLayout();
            // View_MonitoredPage_Fill_Panel
            // This panel should be used as a container for all View UI
            this.View_MonitoredPage_Fill_Panel.Controls.Add(this.groupPageViewContainer);
            this.View_MonitoredPage_Fill_Panel.Controls.Add(this.groupProductBanner);
            this.View_MonitoredPage_Fill_Panel.Cursor = System.Windows.Forms.Cursors.Default;
            this.View_MonitoredPage_Fill_Panel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.View_MonitoredPage_Fill_Panel.Location = new System.Drawing.Point(0, 0);
            this.View_MonitoredPage_Fill_Panel.Name = "View_MonitoredPage_Fill_Panel";
            this.View_MonitoredPage_Fill_Panel.Size = new System.Drawing.Size(749, 675);
            this.View_MonitoredPage_Fill_Panel.TabIndex = 0;
            // groupPageViewContainer
            this.groupPageViewContainer.BackColor = System.Drawing.Color.White;
            this.groupPageViewContainer.CanvasColor = System.Drawing.SystemColors.Control;
            this.groupPageViewContainer.ColorSchemeStyle = DevComponents.DotNetBar.eDotNetBarStyle.Office2007;
            this.groupPageViewContainer.Controls.Add(this.tabControl);
            this.groupPageViewContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupPageViewContainer.Location = new System.Drawing.Point(0, 28);
            this.groupPageViewContainer.Name = "groupPageViewContainer";
            this.groupPageViewContainer.Size = new System.Drawing.Size(749, 647);
            this.groupPageViewContainer.Style.BackColor2SchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBackground2;
            this.groupPageViewContainer.Style.BackColorGradientAngle = 90;
            this.groupPageViewContainer.Style.BackColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBackground;
            this.groupPageViewContainer.Style.BorderBottom = DevComponents.DotNetBar.eStyleBorderType.Solid;
            this.groupPageViewContainer.Style.BorderBottomWidth = 1;
            this.groupPageViewContainer.Style.BorderColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBorder;
            this.groupPageViewContainer.Style.BorderLeft = DevComponents.DotNetBar.eStyleBorderType.Solid;
            this.groupPageViewContainer.Style.BorderLeftWidth = 1;
            this.groupPageViewContainer.Style.BorderRight = DevComponents.DotNetBar.eStyleBorderType.Solid;
            this.groupPageViewContainer.Style.BorderRightWidth = 1;
            this.groupPageViewContainer.Style.BorderTop = DevComponents.DotNetBar.eStyleBorderType.Solid;
            this.groupPageViewContainer.Style.BorderTopWidth = 1;
            this.groupPageViewContainer.Style.Class = "";
            this.groupPageViewContainer.Style.CornerDiameter = 16;
            this.groupPageViewContainer.Style.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.groupPageViewContainer.Style.TextAlignment = DevComponents.DotNetBar.eStyleTextAlignment.Center;
            this.groupPageViewContainer.Style.TextColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelText;
            this.groupPageViewContainer.Style.TextLineAlignment = DevComponents.DotNetBar.eStyleTextAlignment.Near;
            this.groupPageViewContainer.StyleMouseDown.Class = "";
            this.groupPageViewContainer.StyleMouseDown.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.groupPageViewContainer.StyleMouseOver.Class = "";
            this.groupPageViewContainer.StyleMouseOver.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.groupPageViewContainer.TabIndex = 14;
            // tabControl
            this.tabControl.BackColor = System.Drawing.Color.White;
            this.tabControl.CanReorderTabs = true;
            this.tabControl.CloseButtonOnTabsAlwaysDisplayed = false;
            this.tabControl.ColorScheme.TabBackground = System.Drawing.Color.LightBlue;
            this.tabControl.ColorScheme.TabItemBackground = System.Drawing.Color.LightBlue;
            this.tabControl.ColorScheme.TabItemBackgroundColorBlend.AddRange(new DevComponents.DotNetBar.BackgroundColorBlend[] {
            new DevComponents.DotNetBar.BackgroundColorBlend(System.Drawing.Color.FromArgb(((int)(((byte)(215)))), ((int)(((byte)(230)))), ((int)(((byte)(249))))), 0F),
            new DevComponents.DotNetBar.BackgroundColorBlend(System.Drawing.Color.FromArgb(((int)(((byte)(199)))), ((int)(((byte)(220)))), ((int)(((byte)(248))))), 0.45F),
            new DevComponents.DotNetBar.BackgroundColorBlend(System.Drawing.Color.FromArgb(((int)(((byte)(179)))), ((int)(((byte)(208)))), ((int)(((byte)(245))))), 0.45F),
            new DevComponents.DotNetBar.BackgroundColorBlend(System.Drawing.Color.FromArgb(((int)(((byte)(215)))), ((int)(((byte)(229)))), ((int)(((byte)(247))))), 1F)});
            this.tabControl.ColorScheme.TabItemHotBackgroundColorBlend.AddRange(new DevComponents.DotNetBar.BackgroundColorBlend[] {
            new DevComponents.DotNetBar.BackgroundColorBlend(System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(253)))), ((int)(((byte)(235))))), 0F),
            new DevComponents.DotNetBar.BackgroundColorBlend(System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(236)))), ((int)(((byte)(168))))), 0.45F),
            new DevComponents.DotNetBar.BackgroundColorBlend(System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(218)))), ((int)(((byte)(89))))), 0.45F),
            new DevComponents.DotNetBar.BackgroundColorBlend(System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(230)))), ((int)(((byte)(141))))), 1F)});
            this.tabControl.ColorScheme.TabItemSelectedBackgroundColorBlend.AddRange(new DevComponents.DotNetBar.BackgroundColorBlend[] {
            new DevComponents.DotNetBar.BackgroundColorBlend(System.Drawing.Color.White, 0F),
            new DevComponents.DotNetBar.BackgroundColorBlend(System.Drawing.Color.FromArgb(((int)(((byte)(253)))), ((int)(((byte)(253)))), ((int)(((byte)(254))))), 0.45F),
            new DevComponents.DotNetBar.BackgroundColorBlend(System.Drawing.Color.FromArgb(((int)(((byte)(253)))), ((int)(((byte)(253)))), ((int)(((byte)(254))))), 0.45F),
            new DevComponents.DotNetBar.BackgroundColorBlend(System.Drawing.Color.FromArgb(((int)(((byte)(253)))), ((int)(((byte)(253)))), ((int)(((byte)(254))))), 1F)});
            this.tabControl.ColorScheme.TabPanelBackground = System.Drawing.Color.LightBlue;
            this.tabControl.Controls.Add(this.tabControlPanelSummary);
            this.tabControl.Controls.Add(this.tabControlPanel1);
            this.tabControl.Controls.Add(this.tabControlPanel2);
            this.tabControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControl.FixedTabSize = new System.Drawing.Size(150, 0);
            this.tabControl.Location = new System.Drawing.Point(0, 0);
            this.tabControl.Margin = new System.Windows.Forms.Padding(0);
            this.tabControl.Name = "tabControl";
            this.tabControl.SelectedTabFont = new System.Drawing.Font("Calibri", 9F, System.Drawing.FontStyle.Bold);
            this.tabControl.SelectedTabIndex = 0;
            this.tabControl.Size = new System.Drawing.Size(747, 645);
            this.tabControl.Style = DevComponents.DotNetBar.eTabStripStyle.Office2007Document;
            this.tabControl.TabIndex = 11;
            this.tabControl.TabLayoutType = DevComponents.DotNetBar.eTabLayoutType.FixedWithNavigationBox;
            this.tabControl.Tabs.Add(this.tabSummary);
            this.tabControl.Tabs.Add(this.tabPageDetails);
            this.tabControl.Tabs.Add(this.tabGraphs);
            this.tabControl.Text = "Page Details by Server";
            this.tabControl.SelectedTabChanged += new DevComponents.DotNetBar.TabStrip.SelectedTabChangedEventHandler(this.tabControl_SelectedTabChanged);
            // tabControlPanelSummary
            this.tabControlPanelSummary.Controls.Add(this.groupPanel1);
            this.tabControlPanelSummary.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControlPanelSummary.Location = new System.Drawing.Point(0, 24);
            this.tabControlPanelSummary.Name = "tabControlPanelSummary";
            this.tabControlPanelSummary.Padding = new System.Windows.Forms.Padding(1);
            this.tabControlPanelSummary.Size = new System.Drawing.Size(747, 621);
            this.tabControlPanelSummary.Style.BackColor1.Color = System.Drawing.Color.LightBlue;
            this.tabControlPanelSummary.Style.BackColor2.Color = System.Drawing.Color.FromArgb(((int)(((byte)(157)))), ((int)(((byte)(188)))), ((int)(((byte)(227)))));
            this.tabControlPanelSummary.Style.Border = DevComponents.DotNetBar.eBorderType.SingleLine;
            this.tabControlPanelSummary.Style.BorderColor.Color = System.Drawing.Color.FromArgb(((int)(((byte)(146)))), ((int)(((byte)(165)))), ((int)(((byte)(199)))));
            this.tabControlPanelSummary.Style.BorderSide = DevComponents.DotNetBar.eBorderSide.Left | DevComponents.DotNetBar.eBorderSide.Right | DevComponents.DotNetBar.eBorderSide.Bottom;
            this.tabControlPanelSummary.Style.GradientAngle = 90;
            this.tabControlPanelSummary.TabIndex = 1;
            this.tabControlPanelSummary.TabItem = this.tabSummary;
            // groupPanel1
            this.groupPanel1.BackColor = System.Drawing.Color.White;
            this.groupPanel1.ColorSchemeStyle = DevComponents.DotNetBar.eDotNetBarStyle.OfficeXP;
            this.groupPanel1.Controls.Add(this.panelBottom);
            this.groupPanel1.Controls.Add(this.panelTop);
            this.groupPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupPanel1.Location = new System.Drawing.Point(1, 1);
            this.groupPanel1.Name = "groupPanel1";
            this.groupPanel1.Size = new System.Drawing.Size(745, 619);
            this.groupPanel1.Style.BackColor = System.Drawing.Color.White;
            this.groupPanel1.Style.BackColor2 = System.Drawing.Color.White;
            this.groupPanel1.Style.BackColorGradientAngle = 90;
            this.groupPanel1.Style.BorderBottom = DevComponents.DotNetBar.eStyleBorderType.Solid;
            this.groupPanel1.Style.BorderBottomWidth = 1;
            this.groupPanel1.Style.BorderColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBorder;
            this.groupPanel1.Style.BorderLeft = DevComponents.DotNetBar.eStyleBorderType.Solid;
            this.groupPanel1.Style.BorderLeftWidth = 1;
            this.groupPanel1.Style.BorderRight = DevComponents.DotNetBar.eStyleBorderType.Solid;
            this.groupPanel1.Style.BorderRightWidth = 1;
            this.groupPanel1.Style.BorderTop = DevComponents.DotNetBar.eStyleBorderType.Solid;
            this.groupPanel1.Style.BorderTopWidth = 1;
            this.groupPanel1.Style.Class = "";
            this.groupPanel1.Style.CornerDiameter = 12;
            this.groupPanel1.Style.CornerType = DevComponents.DotNetBar.eCornerType.Rounded;
            this.groupPanel1.Style.TextAlignment = DevComponents.DotNetBar.eStyleTextAlignment.Center;
            this.groupPanel1.Style.TextColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelText;
            this.groupPanel1.Style.TextLineAlignment = DevComponents.DotNetBar.eStyleTextAlignment.Near;
            this.groupPanel1.StyleMouseDown.Class = "";
            this.groupPanel1.StyleMouseDown.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.groupPanel1.StyleMouseOver.Class = "";
            this.groupPanel1.StyleMouseOver.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.groupPanel1.TabIndex = 2;
            // panelBottom
            this.panelBottom.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelBottom.Location = new System.Drawing.Point(0, 202);
            this.panelBottom.Name = "panelBottom";
            this.panelBottom.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // panelBottom.Panel1
            this.panelBottom.Panel1.Controls.Add(this.panelMiddle);
            // panelBottom.Panel2
            this.panelBottom.Panel2.Controls.Add(this.tableLayoutPanel1);
            this.panelBottom.Panel2.Controls.Add(this.panelLoadError);
            this.panelBottom.Size = new System.Drawing.Size(731, 403);
            this.panelBottom.SplitterDistance = 186;
            this.panelBottom.TabIndex = 119;
            // panelMiddle
            this.panelMiddle.BackColor = System.Drawing.Color.White;
            this.panelMiddle.Controls.Add(this.checkShowAllWfes);
            this.panelMiddle.Controls.Add(this.listServers);
            this.panelMiddle.Controls.Add(this.dividerWfes);
            this.panelMiddle.Controls.Add(this.labelWfesSpacer);
            this.panelMiddle.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelMiddle.Location = new System.Drawing.Point(0, 0);
            this.panelMiddle.Name = "panelMiddle";
            this.panelMiddle.Size = new System.Drawing.Size(731, 186);
            this.panelMiddle.TabIndex = 0;
            // checkShowAllWfes
            this.checkShowAllWfes.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.checkShowAllWfes.AutoSize = true;
            this.checkShowAllWfes.BackColor = System.Drawing.Color.White;
            this.checkShowAllWfes.BackgroundStyle.Class = "";
            this.checkShowAllWfes.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.checkShowAllWfes.Location = new System.Drawing.Point(584, 6);
            this.checkShowAllWfes.Name = "checkShowAllWfes";
            this.checkShowAllWfes.Size = new System.Drawing.Size(139, 15);
            this.checkShowAllWfes.TabIndex = 119;
            this.checkShowAllWfes.Text = "Show all web front ends";
            this.checkShowAllWfes.TextColor = System.Drawing.Color.Black;
            this.checkShowAllWfes.CheckedChanged += new System.EventHandler(this.checkShowAllWfes_CheckedChanged);
            // listServers
            this.listServers.Border.Class = "ListViewBorder";
            this.listServers.Border.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.listServers.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.colWfeIcon,
            this.colWfeServer,
            this.colStatus,
            this.colWfeLoad,
            this.colHtmlControls,
            this.colWebParts,
            this.colWebControls,
            this.colWfeResources,
            this.colWfeWeb,
            this.colWfeSQL,
            this.colWfeSharePoint,
            this.dateComponentAnalysis});
            this.listServers.ContextMenuStrip = this.listContextMenu;
            this.listServers.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listServers.FullRowSelect = true;
            listViewGroup1.Header = "ListViewGroup";
            listViewGroup1.Name = "lvGroupSeverity";
            this.listServers.Groups.AddRange(new System.Windows.Forms.ListViewGroup[] {
            listViewGroup1});
            this.listServers.Items.AddRange(new System.Windows.Forms.ListViewItem[] {
            listViewItem1});
            this.listServers.Location = new System.Drawing.Point(0, 25);
            this.listServers.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.listServers.MultiSelect = false;
            this.listServers.Name = "listServers";
            this.listServers.ShowGroups = false;
            this.listServers.Size = new System.Drawing.Size(731, 161);
            this.listServers.SmallImageList = this.image16;
            this.listServers.TabIndex = 118;
            this.listServers.UseCompatibleStateImageBehavior = false;
            this.listServers.View = System.Windows.Forms.View.Details;
            this.listServers.SelectedIndexChanged += new System.EventHandler(this.listServers_SelectedIndexChanged);
            this.listServers.DoubleClick += new System.EventHandler(this.listServers_DoubleClick);
            this.listServers.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.listServers_ColumnClick);
            // colWfeIcon
            this.colWfeIcon.Text = "";
            this.colWfeIcon.Width = 20;
            // colWfeServer
            this.colWfeServer.Text = "Server";
            this.colWfeServer.Width = 100;
            // colStatus
            this.colStatus.Text = "Page Status";
            this.colStatus.Width = 79;
            // colWfeLoad
            this.colWfeLoad.Text = "Load Time";
            this.colWfeLoad.Width = 70;
            // colHtmlControls
            this.colHtmlControls.Text = "HTML Ctrls";
            this.colHtmlControls.Width = 80;
            // colWebParts
            this.colWebParts.Text = "Web Parts";
            this.colWebParts.Width = 80;
            // colWebControls
            this.colWebControls.Text = "Web Ctrls";
            this.colWebControls.Width = 74;
            // colWfeResources
            this.colWfeResources.Text = "Res";
            this.colWfeResources.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.colWfeResources.Width = 40;
            // colWfeWeb
            this.colWfeWeb.Text = "Web";
            this.colWfeWeb.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.colWfeWeb.Width = 40;
            // colWfeSQL
            this.colWfeSQL.Text = "SQL";
            this.colWfeSQL.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.colWfeSQL.Width = 40;
            // colWfeSharePoint
            this.colWfeSharePoint.Text = "ShrPt";
            this.colWfeSharePoint.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.colWfeSharePoint.Width = 44;
            // dateComponentAnalysis
            this.dateComponentAnalysis.Text = "Comp Analysis Time";
            this.dateComponentAnalysis.Width = 134;
            // listContextMenu
            this.listContextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuViewPageDetails,
            this.menuViewServerPerformanceDetails,
            this.toolStripMenuItem1,
            this.menuRefresh});
            this.listContextMenu.Name = "contextMenuStrip1";
            this.listContextMenu.Size = new System.Drawing.Size(271, 76);
            // menuViewPageDetails
            this.menuViewPageDetails.Enabled = false;
            this.menuViewPageDetails.Name = "menuViewPageDetails";
            this.menuViewPageDetails.Size = new System.Drawing.Size(270, 22);
            this.menuViewPageDetails.Text = "View Page Details for this Web Front End";
            this.menuViewPageDetails.Click += new System.EventHandler(this.menuViewPageDetails_Click);
            // menuViewServerPerformanceDetails
            this.menuViewServerPerformanceDetails.Enabled = false;
            this.menuViewServerPerformanceDetails.Name = "menuViewServerPerformanceDetails";
            this.menuViewServerPerformanceDetails.Size = new System.Drawing.Size(270, 22);
            this.menuViewServerPerformanceDetails.Text = "View Server Details";
            this.menuViewServerPerformanceDetails.Click += new System.EventHandler(this.menuViewServerPerformanceDetails_Click);
            // toolStripMenuItem1
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            this.toolStripMenuItem1.Size = new System.Drawing.Size(267, 6);
            // menuRefresh
            this.menuRefresh.Name = "menuRefresh";
            this.menuRefresh.Size = new System.Drawing.Size(270, 22);
            this.menuRefresh.Text = "Refresh";
            this.menuRefresh.Click += new System.EventHandler(this.menuRefresh_Click);
            // image16
            this.image16.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("image16.ImageStream")));
            this.image16.TransparentColor = System.Drawing.Color.Transparent;
            this.image16.Images.SetKeyName(0, "unknown.png");
            this.image16.Images.SetKeyName(1, "server_ok.png");
            this.image16.Images.SetKeyName(2, "server_warning.png");
            this.image16.Images.SetKeyName(3, "server_error.png");
            this.image16.Images.SetKeyName(4, "server.png");
            this.image16.Images.SetKeyName(5, "server_disabled_16x16.png");
            this.image16.Images.SetKeyName(6, "server_forbidden.png");
            this.image16.Images.SetKeyName(7, "server_earth.png");
            this.image16.Images.SetKeyName(8, "bullet_ball_glass_grey.png");
            this.image16.Images.SetKeyName(9, "RaisedToCritical.png");
            this.image16.Images.SetKeyName(10, "RaisedToWarning.png");
            this.image16.Images.SetKeyName(11, "LoweredToWarning.png");
            this.image16.Images.SetKeyName(12, "LoweredToOK.png");
            this.image16.Images.SetKeyName(13, "RemainedCritical.png");
            this.image16.Images.SetKeyName(14, "RemainedWarning.png");
            this.image16.Images.SetKeyName(15, "bullet_ball_glass_green.png");
            this.image16.Images.SetKeyName(16, "check.png");
            this.image16.Images.SetKeyName(17, "warning.png");
            this.image16.Images.SetKeyName(18, "error.png");
            this.image16.Images.SetKeyName(19, "window.png");
            this.image16.Images.SetKeyName(20, "windows.png");
            this.image16.Images.SetKeyName(21, "document_ok.png");
            this.image16.Images.SetKeyName(22, "document_warning.png");
            this.image16.Images.SetKeyName(23, "document_error.png");
            this.image16.Images.SetKeyName(24, "document.png");
            this.image16.Images.SetKeyName(25, "small_bullet_ball_grey.png");
            // dividerWfes
            this.dividerWfes.BackColor = System.Drawing.Color.Transparent;
            this.dividerWfes.Dock = System.Windows.Forms.DockStyle.Top;
            this.dividerWfes.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.dividerWfes.LabelBold = false;
            this.dividerWfes.LabelFont = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.dividerWfes.LabelLeft = 13;
            this.dividerWfes.LabelText = "Page Performance by Web Front End";
            this.dividerWfes.LineColor = System.Drawing.Color.DarkGray;
            this.dividerWfes.LineHeight = 1;
            this.dividerWfes.Location = new System.Drawing.Point(0, 5);
            this.dividerWfes.Name = "dividerWfes";
            this.dividerWfes.Size = new System.Drawing.Size(731, 20);
            this.dividerWfes.TabIndex = 225;
            // labelWfesSpacer
            this.labelWfesSpacer.BackColor = System.Drawing.Color.White;
            this.labelWfesSpacer.BackgroundStyle.Class = "";
            this.labelWfesSpacer.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.labelWfesSpacer.Dock = System.Windows.Forms.DockStyle.Top;
            this.labelWfesSpacer.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelWfesSpacer.ForeColor = System.Drawing.Color.White;
            this.labelWfesSpacer.Location = new System.Drawing.Point(0, 0);
            this.labelWfesSpacer.Name = "labelWfesSpacer";
            this.labelWfesSpacer.Size = new System.Drawing.Size(731, 5);
            this.labelWfesSpacer.TabIndex = 117;
            // tableLayoutPanel1
            this.tableLayoutPanel1.ColumnCount = 2;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel1.Controls.Add(this.panelLeftGraph, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.panelRightGraph, 1, 0);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 1;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 221F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(731, 213);
            this.tableLayoutPanel1.TabIndex = 127;
            // panelLeftGraph
            this.panelLeftGraph.BackColor = System.Drawing.Color.Transparent;
            this.panelLeftGraph.Controls.Add(this.linkViewGraphs1);
            this.panelLeftGraph.Controls.Add(this.chartAvailability);
            this.panelLeftGraph.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelLeftGraph.Location = new System.Drawing.Point(3, 3);
            this.panelLeftGraph.Name = "panelLeftGraph";
            this.panelLeftGraph.Size = new System.Drawing.Size(359, 207);
            this.panelLeftGraph.TabIndex = 54;
            // linkViewGraphs1
            this.linkViewGraphs1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.linkViewGraphs1.AutoSize = true;
            this.linkViewGraphs1.BackColor = System.Drawing.Color.Transparent;
            this.linkViewGraphs1.ForeColor = System.Drawing.Color.Black;
            this.linkViewGraphs1.LinkColor = System.Drawing.SystemColors.ActiveCaption;
            this.linkViewGraphs1.Location = new System.Drawing.Point(318, 8);
            this.linkViewGraphs1.Name = "linkViewGraphs1";
            this.linkViewGraphs1.Size = new System.Drawing.Size(33, 14);
            this.linkViewGraphs1.TabIndex = 212;
            this.linkViewGraphs1.TabStop = true;
            this.linkViewGraphs1.Text = "View";
            this.linkViewGraphs1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.linkViewGraphs1.Click += new System.EventHandler(this.linkViewGraphs1_Click);
            // chartAvailability
            this.chartAvailability.AxisX.Staggered = true;
            chartAvailability_Background.ColorFrom = System.Drawing.Color.White;
            chartAvailability_Background.ColorTo = System.Drawing.Color.FromArgb(((int)(((byte)(215)))), ((int)(((byte)(225)))), ((int)(((byte)(243)))));
            chartAvailability_Background.EffectArea = 90;
            this.chartAvailability.Background = chartAvailability_Background;
            this.chartAvailability.Dock = System.Windows.Forms.DockStyle.Fill;
            this.chartAvailability.LegendBox.Visible = false;
            this.chartAvailability.Location = new System.Drawing.Point(0, 0);
            this.chartAvailability.Name = "chartAvailability";
            this.chartAvailability.Size = new System.Drawing.Size(359, 207);
            this.chartAvailability.TabIndex = 61;
            chartAvailability_Titles_Item_1.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            chartAvailability_Titles_Item_1.Text = "Page Availability";
            this.chartAvailability.Titles.AddRange(new DravoTec.WinForms.TitleDockable[] {
            chartAvailability_Titles_Item_1});
            this.chartAvailability.ToolBar.Dock = DravoTec.WinForms.DockArea.Top;
            this.chartAvailability.MouseDoubleClick += new DravoTec.WinForms.HitTestEventHandler(this.chartAvailability_MouseDoubleClick);
            this.chartAvailability.GetTip += new DravoTec.WinForms.GetTipEventHandler(this.chart_GetTip);
            // panelRightGraph
            this.panelRightGraph.Controls.Add(this.linkViewGraphs2);
            this.panelRightGraph.Controls.Add(this.chartLoadTime);
            this.panelRightGraph.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelRightGraph.Location = new System.Drawing.Point(368, 3);
            this.panelRightGraph.Name = "panelRightGraph";
            this.panelRightGraph.Size = new System.Drawing.Size(360, 207);
            this.panelRightGraph.TabIndex = 61;
            // linkViewGraphs2
            this.linkViewGraphs2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.linkViewGraphs2.AutoSize = true;
            this.linkViewGraphs2.BackColor = System.Drawing.Color.Transparent;
            this.linkViewGraphs2.ForeColor = System.Drawing.Color.Black;
            this.linkViewGraphs2.LinkColor = System.Drawing.SystemColors.ActiveCaption;
            this.linkViewGraphs2.Location = new System.Drawing.Point(320, 8);
            this.linkViewGraphs2.Name = "linkViewGraphs2";
            this.linkViewGraphs2.Size = new System.Drawing.Size(33, 14);
            this.linkViewGraphs2.TabIndex = 213;
            this.linkViewGraphs2.TabStop = true;
            this.linkViewGraphs2.Text = "View";
            this.linkViewGraphs2.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.linkViewGraphs2.Click += new System.EventHandler(this.linkViewGraphs1_Click);
            // chartLoadTime
            this.chartLoadTime.AxisX.Staggered = true;
            chartLoadTime_Background.ColorFrom = System.Drawing.Color.White;
            chartLoadTime_Background.ColorTo = System.Drawing.Color.FromArgb(((int)(((byte)(215)))), ((int)(((byte)(225)))), ((int)(((byte)(243)))));
            chartLoadTime_Background.EffectArea = 90;
            this.chartLoadTime.Background = chartLoadTime_Background;
            this.chartLoadTime.Dock = System.Windows.Forms.DockStyle.Fill;
            this.chartLoadTime.LegendBox.Visible = false;
            this.chartLoadTime.Location = new System.Drawing.Point(0, 0);
            this.chartLoadTime.Name = "chartLoadTime";
            this.chartLoadTime.Size = new System.Drawing.Size(360, 207);
            this.chartLoadTime.TabIndex = 61;
            chartLoadTime_Titles_Item_1.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            chartLoadTime_Titles_Item_1.Text = "Page Load Time";
            this.chartLoadTime.Titles.AddRange(new DravoTec.WinForms.TitleDockable[] {
            chartLoadTime_Titles_Item_1});
            this.chartLoadTime.ToolBar.Dock = DravoTec.WinForms.DockArea.Top;
            this.chartLoadTime.MouseDoubleClick += new DravoTec.WinForms.HitTestEventHandler(this.chartLoadTime_MouseDoubleClick);
            this.chartLoadTime.GetTip += new DravoTec.WinForms.GetTipEventHandler(this.chart_GetTip);
            // panelLoadError
            this.panelLoadError.BackColor = System.Drawing.Color.Gainsboro;
            this.panelLoadError.BackColor2 = System.Drawing.Color.Gainsboro;
            this.panelLoadError.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panelLoadError.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelLoadError.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.panelLoadError.Font2 = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.panelLoadError.ForeColor = System.Drawing.Color.Red;
            this.panelLoadError.ForeColor2 = System.Drawing.Color.Black;
            this.panelLoadError.GradientAngle = 0F;
            this.panelLoadError.Location = new System.Drawing.Point(0, 0);
            this.panelLoadError.Name = "panelLoadError";
            this.panelLoadError.Size = new System.Drawing.Size(731, 213);
            this.panelLoadError.TabIndex = 213;
            this.panelLoadError.Text2 = "";
            this.panelLoadError.Visible = false;
            // panelTop
            this.panelTop.Controls.Add(this.dividerActiveAlerts);
            this.panelTop.Controls.Add(this.dividerWfeServerStatus);
            this.panelTop.Controls.Add(this.dividerWfePageStatus);
            this.panelTop.Controls.Add(this.labelPageAddress_Value);
            this.panelTop.Controls.Add(this.labelWarningPage_Value);
            this.panelTop.Controls.Add(this.labelCriticalPage_Value);
            this.panelTop.Controls.Add(this.labelOKPage_Value);
            this.panelTop.Controls.Add(this.labelWarningPage);
            this.panelTop.Controls.Add(this.labelCriticalPage);
            this.panelTop.Controls.Add(this.labelOKPage);
            this.panelTop.Controls.Add(this.linkViewAlerts);
            this.panelTop.Controls.Add(this.labelWarningAlerts);
            this.panelTop.Controls.Add(this.labelCriticalAlerts);
            this.panelTop.Controls.Add(this.labelWarningAlerts_Value);
            this.panelTop.Controls.Add(this.labelCriticalAlerts_Value);
            this.panelTop.Controls.Add(this.labelOverallStatus);
            this.panelTop.Controls.Add(this.pictureOverallStatus);
            this.panelTop.Controls.Add(this.labelSchedule_Value);
            this.panelTop.Controls.Add(this.labelSchedule);
            this.panelTop.Controls.Add(this.labelPageWFEs_Value);
            this.panelTop.Controls.Add(this.labelPageOptions_Value);
            this.panelTop.Controls.Add(this.labelPageName_Value);
            this.panelTop.Controls.Add(this.labelPageWFEs);
            this.panelTop.Controls.Add(this.labelPageOptions);
            this.panelTop.Controls.Add(this.labelPageName);
            this.panelTop.Controls.Add(this.labelPageAddress);
            this.panelTop.Controls.Add(this.labelWarning_Value);
            this.panelTop.Controls.Add(this.labelCritical_Value);
            this.panelTop.Controls.Add(this.labelOK_Value);
            this.panelTop.Controls.Add(this.labelWarning);
            this.panelTop.Controls.Add(this.labelCritical);
            this.panelTop.Controls.Add(this.labelOK);
            this.panelTop.Controls.Add(this.labelViewTitle);
            this.panelTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelTop.Location = new System.Drawing.Point(0, 0);
            this.panelTop.Name = "panelTop";
            this.panelTop.Size = new System.Drawing.Size(731, 202);
            this.panelTop.TabIndex = 128;
            // dividerActiveAlerts
            this.dividerActiveAlerts.BackColor = System.Drawing.Color.Transparent;
            this.dividerActiveAlerts.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.dividerActiveAlerts.LabelBold = false;
            this.dividerActiveAlerts.LabelFont = new System.Drawing.Font("Tahoma", 8.25F);
            this.dividerActiveAlerts.LabelLeft = 13;
            this.dividerActiveAlerts.LabelText = "Active Alerts";
            this.dividerActiveAlerts.LineColor = System.Drawing.Color.DarkGray;
            this.dividerActiveAlerts.LineHeight = 1;
            this.dividerActiveAlerts.Location = new System.Drawing.Point(474, 2);
            this.dividerActiveAlerts.Name = "dividerActiveAlerts";
            this.dividerActiveAlerts.Size = new System.Drawing.Size(127, 16);
            this.dividerActiveAlerts.TabIndex = 224;
            // dividerWfeServerStatus
            this.dividerWfeServerStatus.BackColor = System.Drawing.Color.Transparent;
            this.dividerWfeServerStatus.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.dividerWfeServerStatus.LabelBold = false;
            this.dividerWfeServerStatus.LabelFont = new System.Drawing.Font("Tahoma", 8.25F);
            this.dividerWfeServerStatus.LabelLeft = 13;
            this.dividerWfeServerStatus.LabelText = "WFE Server Status";
            this.dividerWfeServerStatus.LineColor = System.Drawing.Color.DarkGray;
            this.dividerWfeServerStatus.LineHeight = 1;
            this.dividerWfeServerStatus.Location = new System.Drawing.Point(330, 2);
            this.dividerWfeServerStatus.Name = "dividerWfeServerStatus";
            this.dividerWfeServerStatus.Size = new System.Drawing.Size(127, 16);
            this.dividerWfeServerStatus.TabIndex = 223;
            // dividerWfePageStatus
            this.dividerWfePageStatus.BackColor = System.Drawing.Color.Transparent;
            this.dividerWfePageStatus.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.dividerWfePageStatus.LabelBold = false;
            this.dividerWfePageStatus.LabelFont = new System.Drawing.Font("Tahoma", 8.25F);
            this.dividerWfePageStatus.LabelLeft = 13;
            this.dividerWfePageStatus.LabelText = "WFE Page Status";
            this.dividerWfePageStatus.LineColor = System.Drawing.Color.DarkGray;
            this.dividerWfePageStatus.LineHeight = 1;
            this.dividerWfePageStatus.Location = new System.Drawing.Point(185, 2);
            this.dividerWfePageStatus.Name = "dividerWfePageStatus";
            this.dividerWfePageStatus.Size = new System.Drawing.Size(127, 16);
            this.dividerWfePageStatus.TabIndex = 222;
            // labelPageAddress_Value
            this.labelPageAddress_Value.AutoEllipsis = true;
            this.labelPageAddress_Value.BackColor = System.Drawing.Color.Transparent;
            this.labelPageAddress_Value.LinkColor = System.Drawing.SystemColors.HotTrack;
            this.labelPageAddress_Value.Location = new System.Drawing.Point(107, 109);
            this.labelPageAddress_Value.Name = "labelPageAddress_Value";
            this.labelPageAddress_Value.Size = new System.Drawing.Size(609, 15);
            this.labelPageAddress_Value.TabIndex = 221;
            this.labelPageAddress_Value.TabStop = true;
            this.labelPageAddress_Value.Text = "linkLabel1";
            this.labelPageAddress_Value.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.labelPageAddress_Value_LinkClicked);
            // labelWarningPage_Value
            this.labelWarningPage_Value.BackColor = System.Drawing.Color.Transparent;
            this.labelWarningPage_Value.ForeColor = System.Drawing.Color.Black;
            this.labelWarningPage_Value.Location = new System.Drawing.Point(276, 43);
            this.labelWarningPage_Value.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.labelWarningPage_Value.Name = "labelWarningPage_Value";
            this.labelWarningPage_Value.Size = new System.Drawing.Size(38, 15);
            this.labelWarningPage_Value.TabIndex = 219;
            this.labelWarningPage_Value.Text = "0";
            this.labelWarningPage_Value.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // labelCriticalPage_Value
            this.labelCriticalPage_Value.BackColor = System.Drawing.Color.Transparent;
            this.labelCriticalPage_Value.ForeColor = System.Drawing.Color.Black;
            this.labelCriticalPage_Value.Location = new System.Drawing.Point(276, 64);
            this.labelCriticalPage_Value.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.labelCriticalPage_Value.Name = "labelCriticalPage_Value";
            this.labelCriticalPage_Value.Size = new System.Drawing.Size(38, 15);
            this.labelCriticalPage_Value.TabIndex = 217;
            this.labelCriticalPage_Value.Text = "0";
            this.labelCriticalPage_Value.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // labelOKPage_Value
            this.labelOKPage_Value.BackColor = System.Drawing.Color.Transparent;
            this.labelOKPage_Value.ForeColor = System.Drawing.Color.Black;
            this.labelOKPage_Value.Location = new System.Drawing.Point(276, 21);
            this.labelOKPage_Value.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.labelOKPage_Value.Name = "labelOKPage_Value";
            this.labelOKPage_Value.Size = new System.Drawing.Size(38, 15);
            this.labelOKPage_Value.TabIndex = 216;
            this.labelOKPage_Value.Text = "54321";
            this.labelOKPage_Value.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // labelWarningPage
            this.labelWarningPage.BackColor = System.Drawing.Color.Transparent;
            this.labelWarningPage.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelWarningPage.ForeColor = System.Drawing.Color.Black;
            this.labelWarningPage.Image = ((System.Drawing.Image)(resources.GetObject("labelWarningPage.Image")));
            this.labelWarningPage.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.labelWarningPage.Location = new System.Drawing.Point(182, 43);
            this.labelWarningPage.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.labelWarningPage.Name = "labelWarningPage";
            this.labelWarningPage.Size = new System.Drawing.Size(90, 17);
            this.labelWarningPage.TabIndex = 218;
            this.labelWarningPage.Text = "       Warning:";
            // labelCriticalPage
            this.labelCriticalPage.BackColor = System.Drawing.Color.Transparent;
            this.labelCriticalPage.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelCriticalPage.ForeColor = System.Drawing.Color.Black;
            this.labelCriticalPage.Image = ((System.Drawing.Image)(resources.GetObject("labelCriticalPage.Image")));
            this.labelCriticalPage.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.labelCriticalPage.Location = new System.Drawing.Point(182, 64);
            this.labelCriticalPage.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.labelCriticalPage.Name = "labelCriticalPage";
            this.labelCriticalPage.Size = new System.Drawing.Size(74, 17);
            this.labelCriticalPage.TabIndex = 215;
            this.labelCriticalPage.Text = "       Critical:";
            // labelOKPage
            this.labelOKPage.BackColor = System.Drawing.Color.Transparent;
            this.labelOKPage.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelOKPage.ForeColor = System.Drawing.Color.Black;
            this.labelOKPage.Image = ((System.Drawing.Image)(resources.GetObject("labelOKPage.Image")));
            this.labelOKPage.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.labelOKPage.Location = new System.Drawing.Point(182, 21);
            this.labelOKPage.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.labelOKPage.Name = "labelOKPage";
            this.labelOKPage.Size = new System.Drawing.Size(53, 17);
            this.labelOKPage.TabIndex = 214;
            this.labelOKPage.Text = "       OK:";
            // linkViewAlerts
            this.linkViewAlerts.AutoSize = true;
            this.linkViewAlerts.BackColor = System.Drawing.Color.Transparent;
            this.linkViewAlerts.ForeColor = System.Drawing.Color.Black;
            this.linkViewAlerts.LinkColor = System.Drawing.SystemColors.HotTrack;
            this.linkViewAlerts.Location = new System.Drawing.Point(493, 63);
            this.linkViewAlerts.Name = "linkViewAlerts";
            this.linkViewAlerts.Size = new System.Drawing.Size(63, 14);
            this.linkViewAlerts.TabIndex = 211;
            this.linkViewAlerts.TabStop = true;
            this.linkViewAlerts.Text = "View alerts";
            this.linkViewAlerts.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.linkViewAlerts.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkViewAlerts_LinkClicked_1);
            // labelWarningAlerts
            this.labelWarningAlerts.BackColor = System.Drawing.Color.Transparent;
            this.labelWarningAlerts.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelWarningAlerts.ForeColor = System.Drawing.Color.Black;
            this.labelWarningAlerts.Image = ((System.Drawing.Image)(resources.GetObject("labelWarningAlerts.Image")));
            this.labelWarningAlerts.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.labelWarningAlerts.Location = new System.Drawing.Point(471, 22);
            this.labelWarningAlerts.Name = "labelWarningAlerts";
            this.labelWarningAlerts.Size = new System.Drawing.Size(81, 17);
            this.labelWarningAlerts.TabIndex = 210;
            this.labelWarningAlerts.Text = "       Warning:";
            // labelCriticalAlerts
            this.labelCriticalAlerts.BackColor = System.Drawing.Color.Transparent;
            this.labelCriticalAlerts.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelCriticalAlerts.ForeColor = System.Drawing.Color.Black;
            this.labelCriticalAlerts.Image = ((System.Drawing.Image)(resources.GetObject("labelCriticalAlerts.Image")));
            this.labelCriticalAlerts.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.labelCriticalAlerts.Location = new System.Drawing.Point(471, 43);
            this.labelCriticalAlerts.Name = "labelCriticalAlerts";
            this.labelCriticalAlerts.Size = new System.Drawing.Size(74, 17);
            this.labelCriticalAlerts.TabIndex = 209;
            this.labelCriticalAlerts.Text = "       Critical:";
            // labelWarningAlerts_Value
            this.labelWarningAlerts_Value.BackColor = System.Drawing.Color.Transparent;
            this.labelWarningAlerts_Value.ForeColor = System.Drawing.Color.Black;
            this.labelWarningAlerts_Value.Location = new System.Drawing.Point(563, 22);
            this.labelWarningAlerts_Value.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.labelWarningAlerts_Value.Name = "labelWarningAlerts_Value";
            this.labelWarningAlerts_Value.Size = new System.Drawing.Size(38, 15);
            this.labelWarningAlerts_Value.TabIndex = 207;
            this.labelWarningAlerts_Value.Text = "0";
            this.labelWarningAlerts_Value.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // labelCriticalAlerts_Value
            this.labelCriticalAlerts_Value.BackColor = System.Drawing.Color.Transparent;
            this.labelCriticalAlerts_Value.ForeColor = System.Drawing.Color.Black;
            this.labelCriticalAlerts_Value.Location = new System.Drawing.Point(563, 43);
            this.labelCriticalAlerts_Value.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.labelCriticalAlerts_Value.Name = "labelCriticalAlerts_Value";
            this.labelCriticalAlerts_Value.Size = new System.Drawing.Size(38, 15);
            this.labelCriticalAlerts_Value.TabIndex = 205;
            this.labelCriticalAlerts_Value.Text = "0";
            this.labelCriticalAlerts_Value.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // labelOverallStatus
            this.labelOverallStatus.BackgroundStyle.Class = "";
            this.labelOverallStatus.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.labelOverallStatus.BackColor = System.Drawing.Color.Transparent;
            this.labelOverallStatus.Font = new System.Drawing.Font("Arial", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelOverallStatus.ForeColor = System.Drawing.Color.Black;
            this.labelOverallStatus.Location = new System.Drawing.Point(59, 31);
            this.labelOverallStatus.Name = "labelOverallStatus";
            this.labelOverallStatus.Size = new System.Drawing.Size(120, 52);
            this.labelOverallStatus.TabIndex = 201;
            this.labelOverallStatus.Text = "Unknown";
            this.labelOverallStatus.WordWrap = true;
            // pictureOverallStatus
            this.pictureOverallStatus.BackColor = System.Drawing.Color.Transparent;
            this.pictureOverallStatus.Image = ((System.Drawing.Image)(resources.GetObject("pictureOverallStatus.Image")));
            this.pictureOverallStatus.Location = new System.Drawing.Point(5, 31);
            this.pictureOverallStatus.Name = "pictureOverallStatus";
            this.pictureOverallStatus.Size = new System.Drawing.Size(48, 52);
            this.pictureOverallStatus.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pictureOverallStatus.TabIndex = 200;
            this.pictureOverallStatus.TabStop = false;
            // labelSchedule_Value
            this.labelSchedule_Value.BackgroundStyle.Class = "";
            this.labelSchedule_Value.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.labelSchedule_Value.BackColor = System.Drawing.Color.Transparent;
            this.labelSchedule_Value.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelSchedule_Value.AutoSize = true;
            this.labelSchedule_Value.Location = new System.Drawing.Point(107, 149);
            this.labelSchedule_Value.Name = "labelSchedule_Value";
            this.labelSchedule_Value.Size = new System.Drawing.Size(158, 15);
            this.labelSchedule_Value.TabIndex = 199;
            this.labelSchedule_Value.Text = "Testing page details once a day";
            // labelSchedule
            this.labelSchedule.BackgroundStyle.Class = "";
            this.labelSchedule.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.labelSchedule.BackColor = System.Drawing.Color.Transparent;
            this.labelSchedule.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelSchedule.AutoSize = true;
            this.labelSchedule.Location = new System.Drawing.Point(7, 149);
            this.labelSchedule.Name = "labelSchedule";
            this.labelSchedule.Size = new System.Drawing.Size(51, 15);
            this.labelSchedule.TabIndex = 198;
            this.labelSchedule.Text = "Schedule:";
            // labelPageWFEs_Value
            this.labelPageWFEs_Value.BackgroundStyle.Class = "";
            this.labelPageWFEs_Value.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.labelPageWFEs_Value.BackColor = System.Drawing.Color.Transparent;
            this.labelPageWFEs_Value.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelPageWFEs_Value.AutoSize = true;
            this.labelPageWFEs_Value.Location = new System.Drawing.Point(107, 170);
            this.labelPageWFEs_Value.Name = "labelPageWFEs_Value";
            this.labelPageWFEs_Value.Size = new System.Drawing.Size(152, 15);
            this.labelPageWFEs_Value.TabIndex = 197;
            this.labelPageWFEs_Value.Text = "Testing page against all WFEs";
            // labelPageOptions_Value
            this.labelPageOptions_Value.BackgroundStyle.Class = "";
            this.labelPageOptions_Value.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.labelPageOptions_Value.BackColor = System.Drawing.Color.Transparent;
            this.labelPageOptions_Value.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelPageOptions_Value.AutoSize = true;
            this.labelPageOptions_Value.Location = new System.Drawing.Point(107, 129);
            this.labelPageOptions_Value.Name = "labelPageOptions_Value";
            this.labelPageOptions_Value.Size = new System.Drawing.Size(170, 15);
            this.labelPageOptions_Value.TabIndex = 196;
            this.labelPageOptions_Value.Text = "Testing load time and page details";
            // labelPageName_Value
            this.labelPageName_Value.BackgroundStyle.Class = "";
            this.labelPageName_Value.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.labelPageName_Value.BackColor = System.Drawing.Color.Transparent;
            this.labelPageName_Value.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelPageName_Value.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.labelPageName_Value.Location = new System.Drawing.Point(107, 89);
            this.labelPageName_Value.Name = "labelPageName_Value";
            this.labelPageName_Value.Size = new System.Drawing.Size(609, 15);
            this.labelPageName_Value.TabIndex = 195;
            this.labelPageName_Value.Text = "Welcome Page";
            // labelPageWFEs
            this.labelPageWFEs.BackgroundStyle.Class = "";
            this.labelPageWFEs.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.labelPageWFEs.BackColor = System.Drawing.Color.Transparent;
            this.labelPageWFEs.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelPageWFEs.AutoSize = true;
            this.labelPageWFEs.Location = new System.Drawing.Point(7, 170);
            this.labelPageWFEs.Name = "labelPageWFEs";
            this.labelPageWFEs.Size = new System.Drawing.Size(35, 15);
            this.labelPageWFEs.TabIndex = 194;
            this.labelPageWFEs.Text = "WFEs:";
            // labelPageOptions
            this.labelPageOptions.BackgroundStyle.Class = "";
            this.labelPageOptions.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.labelPageOptions.BackColor = System.Drawing.Color.Transparent;
            this.labelPageOptions.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelPageOptions.AutoSize = true;
            this.labelPageOptions.Location = new System.Drawing.Point(7, 129);
            this.labelPageOptions.Name = "labelPageOptions";
            this.labelPageOptions.Size = new System.Drawing.Size(43, 15);
            this.labelPageOptions.TabIndex = 193;
            this.labelPageOptions.Text = "Options:";
            // labelPageName
            this.labelPageName.BackgroundStyle.Class = "";
            this.labelPageName.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.labelPageName.BackColor = System.Drawing.Color.Transparent;
            this.labelPageName.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelPageName.AutoSize = true;
            this.labelPageName.Location = new System.Drawing.Point(7, 89);
            this.labelPageName.Name = "labelPageName";
            this.labelPageName.Size = new System.Drawing.Size(39, 16);
            this.labelPageName.TabIndex = 192;
            this.labelPageName.Text = "Name:";
            // labelPageAddress
            this.labelPageAddress.BackgroundStyle.Class = "";
            this.labelPageAddress.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.labelPageAddress.BackColor = System.Drawing.Color.Transparent;
            this.labelPageAddress.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelPageAddress.AutoSize = true;
            this.labelPageAddress.Location = new System.Drawing.Point(7, 109);
            this.labelPageAddress.Name = "labelPageAddress";
            this.labelPageAddress.Size = new System.Drawing.Size(50, 15);
            this.labelPageAddress.TabIndex = 191;
            this.labelPageAddress.Text = "Address:";
            // labelWarning_Value
            this.labelWarning_Value.BackColor = System.Drawing.Color.Transparent;
            this.labelWarning_Value.ForeColor = System.Drawing.Color.Black;
            this.labelWarning_Value.Location = new System.Drawing.Point(421, 43);
            this.labelWarning_Value.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.labelWarning_Value.Name = "labelWarning_Value";
            this.labelWarning_Value.Size = new System.Drawing.Size(38, 15);
            this.labelWarning_Value.TabIndex = 186;
            this.labelWarning_Value.Text = "0";
            this.labelWarning_Value.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // labelCritical_Value
            this.labelCritical_Value.BackColor = System.Drawing.Color.Transparent;
            this.labelCritical_Value.ForeColor = System.Drawing.Color.Black;
            this.labelCritical_Value.Location = new System.Drawing.Point(421, 64);
            this.labelCritical_Value.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.labelCritical_Value.Name = "labelCritical_Value";
            this.labelCritical_Value.Size = new System.Drawing.Size(38, 15);
            this.labelCritical_Value.TabIndex = 184;
            this.labelCritical_Value.Text = "0";
            this.labelCritical_Value.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // labelOK_Value
            this.labelOK_Value.BackColor = System.Drawing.Color.Transparent;
            this.labelOK_Value.ForeColor = System.Drawing.Color.Black;
            this.labelOK_Value.Location = new System.Drawing.Point(421, 21);
            this.labelOK_Value.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.labelOK_Value.Name = "labelOK_Value";
            this.labelOK_Value.Size = new System.Drawing.Size(38, 15);
            this.labelOK_Value.TabIndex = 183;
            this.labelOK_Value.Text = "54321";
            this.labelOK_Value.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // labelWarning
            this.labelWarning.BackColor = System.Drawing.Color.Transparent;
            this.labelWarning.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelWarning.ForeColor = System.Drawing.Color.Black;
            this.labelWarning.Image = ((System.Drawing.Image)(resources.GetObject("labelWarning.Image")));
            this.labelWarning.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.labelWarning.Location = new System.Drawing.Point(327, 43);
            this.labelWarning.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.labelWarning.Name = "labelWarning";
            this.labelWarning.Size = new System.Drawing.Size(90, 17);
            this.labelWarning.TabIndex = 185;
            this.labelWarning.Text = "       Warning:";
            // labelCritical
            this.labelCritical.BackColor = System.Drawing.Color.Transparent;
            this.labelCritical.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelCritical.ForeColor = System.Drawing.Color.Black;
            this.labelCritical.Image = ((System.Drawing.Image)(resources.GetObject("labelCritical.Image")));
            this.labelCritical.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.labelCritical.Location = new System.Drawing.Point(327, 64);
            this.labelCritical.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.labelCritical.Name = "labelCritical";
            this.labelCritical.Size = new System.Drawing.Size(74, 17);
            this.labelCritical.TabIndex = 182;
            this.labelCritical.Text = "       Critical:";
            // labelOK
            this.labelOK.BackColor = System.Drawing.Color.Transparent;
            this.labelOK.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelOK.ForeColor = System.Drawing.Color.Black;
            this.labelOK.Image = ((System.Drawing.Image)(resources.GetObject("labelOK.Image")));
            this.labelOK.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.labelOK.Location = new System.Drawing.Point(327, 21);
            this.labelOK.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.labelOK.Name = "labelOK";
            this.labelOK.Size = new System.Drawing.Size(53, 17);
            this.labelOK.TabIndex = 181;
            this.labelOK.Text = "       OK:";
            // labelViewTitle
            this.labelViewTitle.BackgroundStyle.BorderBottom = DevComponents.DotNetBar.eStyleBorderType.Solid;
            this.labelViewTitle.BackgroundStyle.BorderLeft = DevComponents.DotNetBar.eStyleBorderType.Solid;
            this.labelViewTitle.BackgroundStyle.BorderRight = DevComponents.DotNetBar.eStyleBorderType.Solid;
            this.labelViewTitle.BackgroundStyle.BorderTop = DevComponents.DotNetBar.eStyleBorderType.Solid;
            this.labelViewTitle.BackgroundStyle.Class = "";
            this.labelViewTitle.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.labelViewTitle.BackColor = System.Drawing.Color.Transparent;
            this.labelViewTitle.EnableMarkup = false;
            this.labelViewTitle.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold);
            this.labelViewTitle.ForeColor = System.Drawing.SystemColors.ControlText;
            this.labelViewTitle.Location = new System.Drawing.Point(5, 3);
            this.labelViewTitle.Name = "labelViewTitle";
            this.labelViewTitle.Size = new System.Drawing.Size(100, 24);
            this.labelViewTitle.TabIndex = 107;
            this.labelViewTitle.Text = "Page Status";
            // tabSummary
            this.tabSummary.AttachedControl = this.tabControlPanelSummary;
            this.tabSummary.Name = "tabSummary";
            this.tabSummary.Text = "Summary";
            // tabControlPanel1
            this.tabControlPanel1.Controls.Add(this.groupPanelGraphs);
            this.tabControlPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControlPanel1.Location = new System.Drawing.Point(0, 24);
            this.tabControlPanel1.Name = "tabControlPanel1";
            this.tabControlPanel1.Padding = new System.Windows.Forms.Padding(1);
            this.tabControlPanel1.Size = new System.Drawing.Size(747, 621);
            this.tabControlPanel1.Style.BackColor1.Color = System.Drawing.Color.LightBlue;
            this.tabControlPanel1.Style.BackColor2.Color = System.Drawing.Color.FromArgb(((int)(((byte)(157)))), ((int)(((byte)(188)))), ((int)(((byte)(227)))));
            this.tabControlPanel1.Style.Border = DevComponents.DotNetBar.eBorderType.SingleLine;
            this.tabControlPanel1.Style.BorderColor.Color = System.Drawing.Color.FromArgb(((int)(((byte)(146)))), ((int)(((byte)(165)))), ((int)(((byte)(199)))));
            this.tabControlPanel1.Style.BorderSide = DevComponents.DotNetBar.eBorderSide.Left | DevComponents.DotNetBar.eBorderSide.Right | DevComponents.DotNetBar.eBorderSide.Bottom;
            this.tabControlPanel1.Style.GradientAngle = 90;
            this.tabControlPanel1.TabIndex = 3;
            this.tabControlPanel1.TabItem = this.tabGraphs;
            // groupPanelGraphs
            this.groupPanelGraphs.CanvasColor = System.Drawing.SystemColors.Control;
            this.groupPanelGraphs.ColorSchemeStyle = DevComponents.DotNetBar.eDotNetBarStyle.Office2007;
            this.groupPanelGraphs.Controls.Add(this.tableLayoutPanelPageGraphs);
            this.groupPanelGraphs.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupPanelGraphs.Location = new System.Drawing.Point(1, 1);
            this.groupPanelGraphs.Name = "groupPanelGraphs";
            this.groupPanelGraphs.Size = new System.Drawing.Size(745, 619);
            this.groupPanelGraphs.Style.BackColor2SchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBackground2;
            this.groupPanelGraphs.Style.BackColorGradientAngle = 90;
            this.groupPanelGraphs.Style.BackColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBackground;
            this.groupPanelGraphs.Style.BorderBottom = DevComponents.DotNetBar.eStyleBorderType.Solid;
            this.groupPanelGraphs.Style.BorderBottomWidth = 1;
            this.groupPanelGraphs.Style.BorderColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBorder;
            this.groupPanelGraphs.Style.BorderLeft = DevComponents.DotNetBar.eStyleBorderType.Solid;
            this.groupPanelGraphs.Style.BorderLeftWidth = 1;
            this.groupPanelGraphs.Style.BorderRight = DevComponents.DotNetBar.eStyleBorderType.Solid;
            this.groupPanelGraphs.Style.BorderRightWidth = 1;
            this.groupPanelGraphs.Style.BorderTop = DevComponents.DotNetBar.eStyleBorderType.Solid;
            this.groupPanelGraphs.Style.BorderTopWidth = 1;
            this.groupPanelGraphs.Style.Class = "";
            this.groupPanelGraphs.Style.CornerDiameter = 12;
            this.groupPanelGraphs.Style.CornerType = DevComponents.DotNetBar.eCornerType.Rounded;
            this.groupPanelGraphs.Style.TextAlignment = DevComponents.DotNetBar.eStyleTextAlignment.Center;
            this.groupPanelGraphs.Style.TextColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelText;
            this.groupPanelGraphs.Style.TextLineAlignment = DevComponents.DotNetBar.eStyleTextAlignment.Near;
            this.groupPanelGraphs.StyleMouseDown.Class = "";
            this.groupPanelGraphs.StyleMouseDown.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.groupPanelGraphs.StyleMouseOver.Class = "";
            this.groupPanelGraphs.StyleMouseOver.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.groupPanelGraphs.TabIndex = 117;
            // tableLayoutPanelPageGraphs
            this.tableLayoutPanelPageGraphs.BackColor = System.Drawing.Color.Transparent;
            this.tableLayoutPanelPageGraphs.ColumnCount = 1;
            this.tableLayoutPanelPageGraphs.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanelPageGraphs.Controls.Add(this.panelAvailability, 0, 0);
            this.tableLayoutPanelPageGraphs.Controls.Add(this.panelPageLoad, 0, 1);
            this.tableLayoutPanelPageGraphs.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanelPageGraphs.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanelPageGraphs.Name = "tableLayoutPanelPageGraphs";
            this.tableLayoutPanelPageGraphs.RowCount = 2;
            this.tableLayoutPanelPageGraphs.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanelPageGraphs.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanelPageGraphs.Size = new System.Drawing.Size(731, 605);
            this.tableLayoutPanelPageGraphs.TabIndex = 0;
            // panelAvailability
            this.panelAvailability.BackColor = System.Drawing.Color.Transparent;
            this.panelAvailability.Controls.Add(this.picturePageAvailability);
            this.panelAvailability.Controls.Add(this.chartPageAvailability);
            this.panelAvailability.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelAvailability.Location = new System.Drawing.Point(3, 3);
            this.panelAvailability.Name = "panelAvailability";
            this.panelAvailability.Size = new System.Drawing.Size(725, 296);
            this.panelAvailability.TabIndex = 62;
            // picturePageAvailability
            this.picturePageAvailability.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.picturePageAvailability.BackColor = System.Drawing.Color.Transparent;
            this.picturePageAvailability.Image = global::Melretro.SharePoint.DiagnosticManager.ManagementConsole.Properties.Resources.window_16x16;
            this.picturePageAvailability.Location = new System.Drawing.Point(699, 7);
            this.picturePageAvailability.Name = "picturePageAvailability";
            this.picturePageAvailability.Size = new System.Drawing.Size(16, 17);
            this.picturePageAvailability.TabIndex = 64;
            this.picturePageAvailability.TabStop = false;
            this.picturePageAvailability.Click += new System.EventHandler(this.picturePageAvailability_Click);
            // chartPageAvailability
            chartPageAvailability_Background.ColorFrom = System.Drawing.Color.White;
            chartPageAvailability_Background.ColorTo = System.Drawing.Color.FromArgb(((int)(((byte)(215)))), ((int)(((byte)(225)))), ((int)(((byte)(243)))));
            chartPageAvailability_Background.EffectArea = 90;
            this.chartPageAvailability.Background = chartPageAvailability_Background;
            this.chartPageAvailability.Dock = System.Windows.Forms.DockStyle.Fill;
            this.chartPageAvailability.LegendBox.Visible = false;
            this.chartPageAvailability.Location = new System.Drawing.Point(0, 0);
            this.chartPageAvailability.Name = "chartPageAvailability";
            this.chartPageAvailability.Size = new System.Drawing.Size(725, 296);
            this.chartPageAvailability.TabIndex = 61;
            chartPageAvailability_Titles_Item_1.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            chartPageAvailability_Titles_Item_1.Text = "Page Availability (Hour by Hour over the last 30 days)";
            this.chartPageAvailability.Titles.AddRange(new DravoTec.WinForms.TitleDockable[] {
            chartPageAvailability_Titles_Item_1});
            this.chartPageAvailability.ToolBar.Dock = DravoTec.WinForms.DockArea.Top;
            this.chartPageAvailability.MouseDoubleClick += new DravoTec.WinForms.HitTestEventHandler(this.chartPageAvailability_MouseDoubleClick);
            this.chartPageAvailability.GetTip += new DravoTec.WinForms.GetTipEventHandler(this.chart_GetTip);
            // panelPageLoad
            this.panelPageLoad.Controls.Add(this.picturePageLoadTime);
            this.panelPageLoad.Controls.Add(this.chartPageLoadTime);
            this.panelPageLoad.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelPageLoad.Location = new System.Drawing.Point(3, 305);
            this.panelPageLoad.Name = "panelPageLoad";
            this.panelPageLoad.Size = new System.Drawing.Size(725, 297);
            this.panelPageLoad.TabIndex = 63;
            // picturePageLoadTime
            this.picturePageLoadTime.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.picturePageLoadTime.BackColor = System.Drawing.Color.Transparent;
            this.picturePageLoadTime.Image = global::Melretro.SharePoint.DiagnosticManager.ManagementConsole.Properties.Resources.window_16x16;
            this.picturePageLoadTime.Location = new System.Drawing.Point(699, 7);
            this.picturePageLoadTime.Name = "picturePageLoadTime";
            this.picturePageLoadTime.Size = new System.Drawing.Size(16, 17);
            this.picturePageLoadTime.TabIndex = 64;
            this.picturePageLoadTime.TabStop = false;
            this.picturePageLoadTime.Click += new System.EventHandler(this.picturePageLoadTime_Click);
            // chartPageLoadTime
            chartPageLoadTime_Background.ColorFrom = System.Drawing.Color.White;
            chartPageLoadTime_Background.ColorTo = System.Drawing.Color.FromArgb(((int)(((byte)(215)))), ((int)(((byte)(225)))), ((int)(((byte)(243)))));
            chartPageLoadTime_Background.EffectArea = 90;
            this.chartPageLoadTime.Background = chartPageLoadTime_Background;
            this.chartPageLoadTime.Dock = System.Windows.Forms.DockStyle.Fill;
            this.chartPageLoadTime.LegendBox.Visible = false;
            this.chartPageLoadTime.Location = new System.Drawing.Point(0, 0);
            this.chartPageLoadTime.Name = "chartPageLoadTime";
            this.chartPageLoadTime.Size = new System.Drawing.Size(725, 297);
            this.chartPageLoadTime.TabIndex = 62;
            chartPageLoadTime_Titles_Item_1.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            chartPageLoadTime_Titles_Item_1.Text = "Page Load Time (ms)";
            this.chartPageLoadTime.Titles.AddRange(new DravoTec.WinForms.TitleDockable[] {
            chartPageLoadTime_Titles_Item_1});
            this.chartPageLoadTime.ToolBar.Dock = DravoTec.WinForms.DockArea.Top;
            this.chartPageLoadTime.MouseDoubleClick += new DravoTec.WinForms.HitTestEventHandler(this.chartPageLoadTime_MouseDoubleClick);
            this.chartPageLoadTime.GetTip += new DravoTec.WinForms.GetTipEventHandler(this.chart_GetTip);
            // tabGraphs
            this.tabGraphs.AttachedControl = this.tabControlPanel1;
            this.tabGraphs.Name = "tabGraphs";
            this.tabGraphs.Text = "Graphs";
            this.tabGraphs.Visible = false;
            // tabControlPanel2
            this.tabControlPanel2.Controls.Add(this.panelPageDetails);
            this.tabControlPanel2.Controls.Add(this.panel3);
            this.tabControlPanel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControlPanel2.Location = new System.Drawing.Point(0, 24);
            this.tabControlPanel2.Name = "tabControlPanel2";
            this.tabControlPanel2.Padding = new System.Windows.Forms.Padding(1);
            this.tabControlPanel2.Size = new System.Drawing.Size(747, 621);
            this.tabControlPanel2.Style.BackColor1.Color = System.Drawing.Color.LightBlue;
            this.tabControlPanel2.Style.BackColor2.Color = System.Drawing.Color.FromArgb(((int)(((byte)(157)))), ((int)(((byte)(188)))), ((int)(((byte)(227)))));
            this.tabControlPanel2.Style.Border = DevComponents.DotNetBar.eBorderType.SingleLine;
            this.tabControlPanel2.Style.BorderColor.Color = System.Drawing.Color.FromArgb(((int)(((byte)(146)))), ((int)(((byte)(165)))), ((int)(((byte)(199)))));
            this.tabControlPanel2.Style.BorderSide = DevComponents.DotNetBar.eBorderSide.Left | DevComponents.DotNetBar.eBorderSide.Right | DevComponents.DotNetBar.eBorderSide.Bottom;
            this.tabControlPanel2.Style.GradientAngle = 90;
            this.tabControlPanel2.TabIndex = 4;
            this.tabControlPanel2.TabItem = this.tabPageDetails;
            // panelPageDetails
            this.panelPageDetails.BackColor = System.Drawing.Color.White;
            this.panelPageDetails.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelPageDetails.Location = new System.Drawing.Point(1, 110);
            this.panelPageDetails.Name = "panelPageDetails";
            this.panelPageDetails.Size = new System.Drawing.Size(745, 510);
            this.panelPageDetails.TabIndex = 1;
            // panel3
            this.panel3.BackColor = System.Drawing.Color.White;
            this.panel3.Controls.Add(this.ribbonPanel2);
            this.panel3.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel3.Location = new System.Drawing.Point(1, 1);
            this.panel3.Name = "panel3";
            this.panel3.Size = new System.Drawing.Size(745, 109);
            this.panel3.TabIndex = 0;
            // ribbonPanel2
            this.ribbonPanel2.Style.Class = "";
            this.ribbonPanel2.Style.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.ribbonPanel2.StyleMouseDown.Class = "";
            this.ribbonPanel2.StyleMouseDown.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.ribbonPanel2.StyleMouseOver.Class = "";
            this.ribbonPanel2.StyleMouseOver.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.ribbonPanel2.ColorSchemeStyle = DevComponents.DotNetBar.eDotNetBarStyle.Office2007;
            this.ribbonPanel2.Controls.Add(this.ribbonBarDetailsFilter);
            this.ribbonPanel2.Controls.Add(this.ribbonBar1);
            this.ribbonPanel2.Controls.Add(this.ribbonBar4);
            this.ribbonPanel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ribbonPanel2.Location = new System.Drawing.Point(0, 0);
            this.ribbonPanel2.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.ribbonPanel2.Name = "ribbonPanel2";
            this.ribbonPanel2.Padding = new System.Windows.Forms.Padding(2, 0, 2, 3);
            this.ribbonPanel2.Size = new System.Drawing.Size(745, 109);
            this.ribbonPanel2.TabIndex = 125;
            // ribbonBarDetailsFilter
            this.ribbonBarDetailsFilter.AutoOverflowEnabled = true;
            this.ribbonBarDetailsFilter.BackgroundMouseOverStyle.Class = "";
            this.ribbonBarDetailsFilter.BackgroundMouseOverStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.ribbonBarDetailsFilter.BackgroundStyle.Class = "";
            this.ribbonBarDetailsFilter.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.ribbonBarDetailsFilter.ContainerControlProcessDialogKey = true;
            this.ribbonBarDetailsFilter.Dock = System.Windows.Forms.DockStyle.Left;
            this.ribbonBarDetailsFilter.Items.AddRange(new DevComponents.DotNetBar.BaseItem[] {
            this.itemContainer5,
            this.itemContainer6});
            this.ribbonBarDetailsFilter.LicenseKey = "F962CEC7-CD8F-4911-A9E9-CAB39962FC1F";
            this.ribbonBarDetailsFilter.Location = new System.Drawing.Point(365, 0);
            this.ribbonBarDetailsFilter.Name = "ribbonBarDetailsFilter";
            this.ribbonBarDetailsFilter.Size = new System.Drawing.Size(218, 106);
            this.ribbonBarDetailsFilter.Style = DevComponents.DotNetBar.eDotNetBarStyle.Office2007;
            this.ribbonBarDetailsFilter.TabIndex = 127;
            this.ribbonBarDetailsFilter.Text = "Filters";
            this.ribbonBarDetailsFilter.TitleStyle.Class = "";
            this.ribbonBarDetailsFilter.TitleStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.ribbonBarDetailsFilter.TitleStyleMouseOver.Class = "";
            this.ribbonBarDetailsFilter.TitleStyleMouseOver.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.ribbonBarDetailsFilter.VerticalItemAlignment = DevComponents.DotNetBar.eVerticalItemsAlignment.Middle;
            // itemContainer5
            this.itemContainer5.BackgroundStyle.Class = "";
            this.itemContainer5.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.itemContainer5.LayoutOrientation = DevComponents.DotNetBar.eOrientation.Vertical;
            this.itemContainer5.Name = "itemContainer5";
            this.itemContainer5.SubItems.AddRange(new DevComponents.DotNetBar.BaseItem[] {
            this.checkFilterHtmlControls,
            this.checkFilterWebParts,
            this.checkFilterWebControls});
            // checkFilterHtmlControls
            this.checkFilterHtmlControls.Checked = true;
            this.checkFilterHtmlControls.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkFilterHtmlControls.Name = "checkFilterHtmlControls";
            this.checkFilterHtmlControls.Text = "HTML Controls";
            this.checkFilterHtmlControls.Click += new System.EventHandler(this.checkDetailsFilter_Click);
            // checkFilterWebParts
            this.checkFilterWebParts.Checked = true;
            this.checkFilterWebParts.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkFilterWebParts.Name = "checkFilterWebParts";
            this.checkFilterWebParts.Text = "Web Parts";
            this.checkFilterWebParts.Click += new System.EventHandler(this.checkDetailsFilter_Click);
            // checkFilterWebControls
            this.checkFilterWebControls.Checked = true;
            this.checkFilterWebControls.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkFilterWebControls.Name = "checkFilterWebControls";
            this.checkFilterWebControls.Text = "Web Controls";
            this.checkFilterWebControls.Click += new System.EventHandler(this.checkDetailsFilter_Click);
            // itemContainer6
            this.itemContainer6.BackgroundStyle.Class = "";
            this.itemContainer6.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.itemContainer6.LayoutOrientation = DevComponents.DotNetBar.eOrientation.Vertical;
            this.itemContainer6.Name = "itemContainer6";
            this.itemContainer6.SubItems.AddRange(new DevComponents.DotNetBar.BaseItem[] {
            this.checkFilterPoor,
            this.checkFilterFair,
            this.checkFilterGood});
            // checkFilterPoor
            this.checkFilterPoor.Checked = true;
            this.checkFilterPoor.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkFilterPoor.Name = "checkFilterPoor";
            this.checkFilterPoor.Text = "Poor render times";
            this.checkFilterPoor.Click += new System.EventHandler(this.checkDetailsFilter_Click);
            // checkFilterFair
            this.checkFilterFair.Checked = true;
            this.checkFilterFair.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkFilterFair.Name = "checkFilterFair";
            this.checkFilterFair.Text = "Fair render times";
            this.checkFilterFair.Click += new System.EventHandler(this.checkDetailsFilter_Click);
            // checkFilterGood
            this.checkFilterGood.Checked = true;
            this.checkFilterGood.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkFilterGood.Name = "checkFilterGood";
            this.checkFilterGood.Text = "Good render times";
            this.checkFilterGood.Click += new System.EventHandler(this.checkDetailsFilter_Click);
            // ribbonBar1
            this.ribbonBar1.AutoOverflowEnabled = true;
            this.ribbonBar1.BackgroundMouseOverStyle.Class = "";
            this.ribbonBar1.BackgroundMouseOverStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.ribbonBar1.BackgroundStyle.Class = "";
            this.ribbonBar1.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.ribbonBar1.ContainerControlProcessDialogKey = true;
            this.ribbonBar1.Dock = System.Windows.Forms.DockStyle.Left;
            this.ribbonBar1.Items.AddRange(new DevComponents.DotNetBar.BaseItem[] {
            this.buttonPageSummary,
            this.buttonPageDetails});
            this.ribbonBar1.LicenseKey = "F962CEC7-CD8F-4911-A9E9-CAB39962FC1F";
            this.ribbonBar1.Location = new System.Drawing.Point(251, 0);
            this.ribbonBar1.Name = "ribbonBar1";
            this.ribbonBar1.Size = new System.Drawing.Size(114, 106);
            this.ribbonBar1.Style = DevComponents.DotNetBar.eDotNetBarStyle.Office2007;
            this.ribbonBar1.TabIndex = 126;
            this.ribbonBar1.Text = "View";
            this.ribbonBar1.TitleStyle.Class = "";
            this.ribbonBar1.TitleStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.ribbonBar1.TitleStyleMouseOver.Class = "";
            this.ribbonBar1.TitleStyleMouseOver.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.ribbonBar1.VerticalItemAlignment = DevComponents.DotNetBar.eVerticalItemsAlignment.Middle;
            // buttonPageSummary
            this.buttonPageSummary.Image = ((System.Drawing.Image)(resources.GetObject("buttonPageSummary.Image")));
            this.buttonPageSummary.ImagePosition = DevComponents.DotNetBar.eImagePosition.Top;
            this.buttonPageSummary.Name = "buttonPageSummary";
            this.buttonPageSummary.SubItemsExpandWidth = 14;
            this.buttonPageSummary.Text = "Summary";
            this.buttonPageSummary.Click += new System.EventHandler(this.buttonPageSummary_Click);
            // buttonPageDetails
            this.buttonPageDetails.Image = ((System.Drawing.Image)(resources.GetObject("buttonPageDetails.Image")));
            this.buttonPageDetails.ImagePosition = DevComponents.DotNetBar.eImagePosition.Top;
            this.buttonPageDetails.Name = "buttonPageDetails";
            this.buttonPageDetails.SubItemsExpandWidth = 14;
            this.buttonPageDetails.Text = "Details";
            this.buttonPageDetails.Click += new System.EventHandler(this.buttonPageDetails_Click);
            // ribbonBar4
            this.ribbonBar4.AutoOverflowEnabled = true;
            this.ribbonBar4.BackgroundMouseOverStyle.Class = "";
            this.ribbonBar4.BackgroundMouseOverStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.ribbonBar4.BackgroundStyle.Class = "";
            this.ribbonBar4.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.ribbonBar4.ContainerControlProcessDialogKey = true;
            this.ribbonBar4.Dock = System.Windows.Forms.DockStyle.Left;
            this.ribbonBar4.Items.AddRange(new DevComponents.DotNetBar.BaseItem[] {
            this.itemContainerWFE});
            this.ribbonBar4.LicenseKey = "F962CEC7-CD8F-4911-A9E9-CAB39962FC1F";
            this.ribbonBar4.Location = new System.Drawing.Point(2, 0);
            this.ribbonBar4.Name = "ribbonBar4";
            this.ribbonBar4.Size = new System.Drawing.Size(249, 106);
            this.ribbonBar4.Style = DevComponents.DotNetBar.eDotNetBarStyle.Office2007;
            this.ribbonBar4.TabIndex = 125;
            this.ribbonBar4.Text = "Web Front End";
            this.ribbonBar4.TitleStyle.Class = "";
            this.ribbonBar4.TitleStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.ribbonBar4.TitleStyleMouseOver.Class = "";
            this.ribbonBar4.TitleStyleMouseOver.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.ribbonBar4.VerticalItemAlignment = DevComponents.DotNetBar.eVerticalItemsAlignment.Middle;
            // itemContainerWFE
            this.itemContainerWFE.BackgroundStyle.Class = "";
            this.itemContainerWFE.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.itemContainerWFE.LayoutOrientation = DevComponents.DotNetBar.eOrientation.Vertical;
            this.itemContainerWFE.Name = "itemContainerWFE";
            this.itemContainerWFE.SubItems.AddRange(new DevComponents.DotNetBar.BaseItem[] {
            this.itemContainerComboBox});
            // itemContainerComboBox
            this.itemContainerComboBox.BackgroundStyle.Class = "";
            this.itemContainerComboBox.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.itemContainerComboBox.Name = "itemContainerComboBox";
            this.itemContainerComboBox.SubItems.AddRange(new DevComponents.DotNetBar.BaseItem[] {
            this.labelItem3,
            this.comboWfes});
            // labelItem3
            this.labelItem3.Name = "labelItem3";
            this.labelItem3.Text = "Web Front End:";
            // comboWfes
            this.comboWfes.Caption = "comboBoxItem1";
            this.comboWfes.ComboWidth = 150;
            this.comboWfes.DropDownHeight = 106;
            this.comboWfes.ItemHeight = 14;
            this.comboWfes.Items.AddRange(new object[] {
            this.comboItem1,
            this.comboItem2,
            this.comboItem3});
            this.comboWfes.Name = "comboWfes";
            this.comboWfes.SelectedIndexChanged += new System.EventHandler(this.comboWfes_SelectedIndexChanged);
            // comboItem1
            this.comboItem1.Text = "wfeServer1";
            // comboItem2
            this.comboItem2.Text = "wfeServer2";
            // comboItem3
            this.comboItem3.Text = "wfeServer3";
            // tabPageDetails
            this.tabPageDetails.AttachedControl = this.tabControlPanel2;
            this.tabPageDetails.Name = "tabPageDetails";
            this.tabPageDetails.Text = "Component Analysis";
            this.tabPageDetails.Visible = false;
            // groupProductBanner
            this.groupProductBanner.CanvasColor = System.Drawing.SystemColors.Control;
            this.groupProductBanner.ColorSchemeStyle = DevComponents.DotNetBar.eDotNetBarStyle.Office2007;
            this.groupProductBanner.Controls.Add(this.labelBannerTitle);
            this.groupProductBanner.Controls.Add(this.labelSnapshot);
            this.groupProductBanner.Dock = System.Windows.Forms.DockStyle.Top;
            this.groupProductBanner.Location = new System.Drawing.Point(0, 0);
            this.groupProductBanner.Name = "groupProductBanner";
            this.groupProductBanner.Size = new System.Drawing.Size(749, 28);
            this.groupProductBanner.Style.BackColor2SchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelText;
            this.groupProductBanner.Style.BackColorGradientAngle = 180;
            this.groupProductBanner.Style.BackColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBorder;
            this.groupProductBanner.Style.BorderBottom = DevComponents.DotNetBar.eStyleBorderType.Solid;
            this.groupProductBanner.Style.BorderBottomWidth = 1;
            this.groupProductBanner.Style.BorderColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBorder;
            this.groupProductBanner.Style.BorderLeft = DevComponents.DotNetBar.eStyleBorderType.Solid;
            this.groupProductBanner.Style.BorderLeftWidth = 1;
            this.groupProductBanner.Style.BorderRight = DevComponents.DotNetBar.eStyleBorderType.Solid;
            this.groupProductBanner.Style.BorderRightWidth = 1;
            this.groupProductBanner.Style.BorderTop = DevComponents.DotNetBar.eStyleBorderType.Solid;
            this.groupProductBanner.Style.BorderTopWidth = 1;
            this.groupProductBanner.Style.Class = "";
            this.groupProductBanner.Style.CornerDiameter = 4;
            this.groupProductBanner.Style.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.groupProductBanner.Style.TextAlignment = DevComponents.DotNetBar.eStyleTextAlignment.Center;
            this.groupProductBanner.Style.TextColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelText;
            this.groupProductBanner.Style.TextLineAlignment = DevComponents.DotNetBar.eStyleTextAlignment.Near;
            this.groupProductBanner.StyleMouseDown.Class = "";
            this.groupProductBanner.StyleMouseDown.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.groupProductBanner.StyleMouseOver.Class = "";
            this.groupProductBanner.StyleMouseOver.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.groupProductBanner.TabIndex = 162;
            // labelBannerTitle
            this.labelBannerTitle.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.labelBannerTitle.BackColor = System.Drawing.Color.Transparent;
            this.labelBannerTitle.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelBannerTitle.ForeColor = System.Drawing.Color.White;
            this.labelBannerTitle.Image = ((System.Drawing.Image)(resources.GetObject("labelBannerTitle.Image")));
            this.labelBannerTitle.ImageAlign = System.Drawing.ContentAlignment.TopLeft;
            this.labelBannerTitle.Location = new System.Drawing.Point(1, 5);
            this.labelBannerTitle.Name = "labelBannerTitle";
            this.labelBannerTitle.Size = new System.Drawing.Size(478, 16);
            this.labelBannerTitle.TabIndex = 17;
            this.labelBannerTitle.Text = "     Welcome Page (http://portal.example/list/default.aspx)";
            // labelSnapshot
            this.labelSnapshot.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.labelSnapshot.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            this.labelSnapshot.Location = new System.Drawing.Point(497, 6);
            this.labelSnapshot.Name = "labelSnapshot";
            this.labelSnapshot.Size = new System.Drawing.Size(242, 14);
            this.labelSnapshot.TabIndex = 16;
            this.labelSnapshot.Text = "Load time as of 12/31/20010 04:08:10 AM";
            this.labelSnapshot.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // labelWfes
            this.labelWfes.BackColor = System.Drawing.Color.CornflowerBlue;
            this.labelWfes.BackgroundStyle.Class = "";
            this.labelWfes.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.labelWfes.Dock = System.Windows.Forms.DockStyle.Top;
            this.labelWfes.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelWfes.ForeColor = System.Drawing.Color.White;
            this.labelWfes.Location = new System.Drawing.Point(0, 5);
            this.labelWfes.Name = "labelWfes";
            this.labelWfes.Size = new System.Drawing.Size(731, 20);
            this.labelWfes.TabIndex = 117;
            this.labelWfes.Text = " Page Performance by Web Front End";
            // labelX7
            this.labelX7.BackgroundStyle.Class = "";
            this.labelX7.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.labelX7.AutoSize = true;
            this.labelX7.BackColor = System.Drawing.Color.Transparent;
            this.labelX7.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelX7.ForeColor = System.Drawing.Color.Black;
            this.labelX7.Location = new System.Drawing.Point(588, 6);
            this.labelX7.Name = "labelX7";
            this.labelX7.Size = new System.Drawing.Size(0, 0);
            this.labelX7.TabIndex = 139;
            this.labelX7.Text = "As of 12/31/20010 04:08:10 AM";
            // label1
            this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.label1.BackColor = System.Drawing.Color.Transparent;
            this.label1.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.ForeColor = System.Drawing.Color.MidnightBlue;
            this.label1.Image = ((System.Drawing.Image)(resources.GetObject("label1.Image")));
            this.label1.ImageAlign = System.Drawing.ContentAlignment.TopLeft;
            this.label1.Location = new System.Drawing.Point(4, 6);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(568, 17);
            this.label1.TabIndex = 0;
            this.label1.Text = "     Welcome Page (http://www.yahoo.com/sites/_sites/welcome.asp)";
            // image48
            this.image48.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("image48.ImageStream")));
            this.image48.TransparentColor = System.Drawing.Color.Transparent;
            this.image48.Images.SetKeyName(0, "unknown.png");
            this.image48.Images.SetKeyName(1, "document_ok.png");
            this.image48.Images.SetKeyName(2, "document_warning.png");
            this.image48.Images.SetKeyName(3, "document_error.png");
            this.image48.Images.SetKeyName(4, "document.png");
            this.image48.Images.SetKeyName(5, "page_disabled_48x48.png");
            // labelItem4
            this.labelItem4.Name = "labelItem4";
            this.labelItem4.Text = "labelItem4";
            // View_MonitoredPage
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 14F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.View_MonitoredPage_Fill_Panel);
            this.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Name = "View_MonitoredPage";
            this.Size = new System.Drawing.Size(749, 675);
            this.Resize += new System.EventHandler(this.View_MonitoredPage_Resize);
            this.View_MonitoredPage_Fill_Panel.ResumeLayout(false);
            this.groupPageViewContainer.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.tabControl)).EndInit();
            this.tabControl.ResumeLayout(false);
            this.tabControlPanelSummary.ResumeLayout(false);
            this.groupPanel1.ResumeLayout(false);
            this.panelBottom.Panel1.ResumeLayout(false);
            this.panelBottom.Panel2.ResumeLayout(false);
            this.panelBottom.ResumeLayout(false);
            this.panelMiddle.ResumeLayout(false);
            this.panelMiddle.PerformLayout();
            this.listContextMenu.ResumeLayout(false);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.panelLeftGraph.ResumeLayout(false);
            this.panelLeftGraph.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.chartAvailability)).EndInit();
            this.panelRightGraph.ResumeLayout(false);
            this.panelRightGraph.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.chartLoadTime)).EndInit();
            this.panelTop.ResumeLayout(false);
            this.panelTop.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureOverallStatus)).EndInit();
            this.tabControlPanel1.ResumeLayout(false);
            this.groupPanelGraphs.ResumeLayout(false);
            this.tableLayoutPanelPageGraphs.ResumeLayout(false);
            this.panelAvailability.ResumeLayout(false);
            this.panelAvailability.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picturePageAvailability)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chartPageAvailability)).EndInit();
            this.panelPageLoad.ResumeLayout(false);
            this.panelPageLoad.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picturePageLoadTime)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chartPageLoadTime)).EndInit();
            this.tabControlPanel2.ResumeLayout(false);
            this.panel3.ResumeLayout(false);
            this.ribbonPanel2.ResumeLayout(false);
            this.groupProductBanner.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
