// Stand-in for the DevComponents DotNetBar tab control, which no package registry serves: a strip
// of tab buttons above the panels attached to the tabs; selecting a tab shows its panel.
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DevComponents.DotNetBar
{
    public class TabStrip
    {
        public delegate void SelectedTabChangedEventHandler(object sender, TabStripTabChangedEventArgs e);
    }

    public class TabStripTabChangedEventArgs : EventArgs
    {
        public TabStripTabChangedEventArgs(TabItem oldTab, TabItem newTab)
        {
            OldTab = oldTab;
            NewTab = newTab;
        }
        public TabItem OldTab { get; private set; }
        public TabItem NewTab { get; private set; }
    }

    /// <summary>A tab: its caption and the panel it shows.</summary>
    public class TabItem : Component
    {
        private string text = "";
        private bool visible = true;

        public TabItem() { }

        public TabItem(IContainer container)
        {
            if (container != null)
                container.Add(this);
        }

        public string Name { get; set; }
        private Control attachedControl;

        public Control AttachedControl
        {
            get { return attachedControl; }
            set
            {
                attachedControl = value;
                if (Parent != null)
                    Parent.ShowSelected();
            }
        }
        internal TabControl Parent { get; set; }
        internal Button Button { get; set; }

        public string Text
        {
            get { return text; }
            set
            {
                text = value ?? "";
                if (Button != null)
                    Button.Text = text;
            }
        }

        public bool Visible
        {
            get { return visible; }
            set
            {
                visible = value;
                if (Button != null)
                    Button.Visible = value;
            }
        }
    }

    public class TabControlPanel : Panel
    {
        public TabControlPanel()
        {
            Style = new ItemStyle();
        }
        public TabItem TabItem { get; set; }
        public ItemStyle Style { get; private set; }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            Style.Paint(e.Graphics, ClientRectangle, BackColor);
        }
    }

    public class TabsCollection : Collection<TabItem>
    {
        private readonly TabControl owner;

        internal TabsCollection(TabControl owner)
        {
            this.owner = owner;
        }

        protected override void InsertItem(int index, TabItem item)
        {
            base.InsertItem(index, item);
            owner.TabAdded(item, index);
        }
    }

    public class TabControl : Control, ISupportInitialize
    {
        private readonly FlowLayoutPanel strip = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 26, WrapContents = false };
        private TabItem selectedTab;
        private int initialIndex;
        private bool initializing;

        public event TabStrip.SelectedTabChangedEventHandler SelectedTabChanged;

        public TabControl()
        {
            Controls.Add(strip);
            Tabs = new TabsCollection(this);
            ColorScheme = new TabColorScheme();
        }

        public TabsCollection Tabs { get; private set; }
        public TabColorScheme ColorScheme { get; private set; }
        public Font SelectedTabFont { get; set; }
        public eTabStripStyle Style { get; set; }
        public eTabLayoutType TabLayoutType { get; set; }
        public bool CanReorderTabs { get; set; }
        public bool CloseButtonOnTabsAlwaysDisplayed { get; set; }
        public Size FixedTabSize { get; set; }

        public TabItem SelectedTab
        {
            get { return selectedTab; }
            set
            {
                if (value == selectedTab)
                    return;
                TabItem old = selectedTab;
                selectedTab = value;
                ShowSelected();
                if (SelectedTabChanged != null)
                    SelectedTabChanged(this, new TabStripTabChangedEventArgs(old, value));
            }
        }

        public int SelectedTabIndex
        {
            get { return selectedTab == null ? initialIndex : Tabs.IndexOf(selectedTab); }
            set
            {
                initialIndex = value;
                if (value >= 0 && value < Tabs.Count)
                    SelectedTab = Tabs[value];
            }
        }

        /// <summary>Shows the selected tab's panel and hides the others.</summary>
        internal void ShowSelected()
        {
            foreach (TabItem tab in Tabs)
            {
                if (tab.AttachedControl != null)
                {
                    tab.AttachedControl.Visible = tab == selectedTab;
                    if (tab == selectedTab)
                        tab.AttachedControl.BringToFront();
                }
                if (tab.Button != null)
                    tab.Button.Font = tab == selectedTab && SelectedTabFont != null ? SelectedTabFont : Font;
            }
        }

        internal void TabAdded(TabItem tab, int index)
        {
            tab.Parent = this;
            tab.Button = new Button { Text = tab.Text, AutoSize = true, Visible = tab.Visible, FlatStyle = FlatStyle.Flat };
            tab.Button.Click += (s, e) => SelectedTab = tab;
            strip.Controls.Add(tab.Button);
            strip.Controls.SetChildIndex(tab.Button, index);
            if (!initializing && selectedTab == null && index == initialIndex)
                SelectedTab = tab;
            else
                ShowSelected();
        }

        public void BeginInit()
        {
            initializing = true;
        }

        public void EndInit()
        {
            initializing = false;
            if (selectedTab == null && initialIndex >= 0 && initialIndex < Tabs.Count)
                SelectedTab = Tabs[initialIndex];
            else
                ShowSelected();
        }
    }
}
