using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Melretro.SharePoint.DiagnosticManager.ManagementConsole.Views.Graphs;

namespace Melretro.SharePoint.DiagnosticManager.ManagementConsole
{
    /// <summary>
    /// An area of a server or farm tab. Views are drawn lazily: ClearView marks the view stale and
    /// ShowView draws it only when it is stale. An area made of graphs names its TableLayoutPanel
    /// in containerTable; the base class then places, clears and draws those graphs.
    /// </summary>
    public class TabAreaViewClass : UserControl
    {
        public Views.ServerView.ServerView pSrvView;
        public Views.FarmView.FarmView pFarmView;
        protected TableLayoutPanel containerTable;
        public bool needsRedraw = true;

        /// <summary>The graph containers of containerTable.</summary>
        protected IEnumerable<GraphContainer> GraphContainers
        {
            get
            {
                return containerTable == null ? Enumerable.Empty<GraphContainer>() : containerTable.Controls.OfType<GraphContainer>();
            }
        }

        /// <summary>Tells each graph container its cell and that this view owns it.</summary>
        protected void InitialGraphContainers()
        {
            foreach (GraphContainer graph in GraphContainers)
            {
                TableLayoutPanelCellPosition cell = containerTable.GetPositionFromControl(graph);
                graph.SetGraphLocation(cell.Row, cell.Column, this);
            }
        }

        /// <summary>Draws the view if it is stale. The tab passes no argument.</summary>
        public virtual void ShowView(object argument)
        {
            if (needsRedraw)
            {
                needsRedraw = false;
                DrawView();
            }
        }

        /// <summary>Empties the view and marks it stale, so the next ShowView draws it again.</summary>
        public virtual void ClearView()
        {
            needsRedraw = true;
            foreach (GraphContainer graph in GraphContainers)
                graph.ClearGraph();
        }

        /// <summary>Fills the view from the service; the base class draws its graphs.</summary>
        protected virtual void DrawView()
        {
            foreach (GraphContainer graph in GraphContainers)
                graph.DrawGraph();
        }
    }

    /// <summary>
    /// A tab of a server or farm view: a ribbon whose view buttons pick the area shown in
    /// tabGroupPanel. loading is set while code changes the ribbon, so its handlers do not act.
    /// </summary>
    public class TabViewClass : UserControl
    {
        protected DevComponents.DotNetBar.Controls.GroupPanel tabGroupPanel;
        protected TabAreaViewClass[] tabAreaViews;
        protected DevComponents.DotNetBar.ButtonItem[] tabAreaButtons;
        protected bool loading = true;
        private int currentArea = -1;

        /// <summary>The index of the area shown, -1 before one is shown.</summary>
        public int CurrentArea
        {
            get { return currentArea; }
        }

        public TabAreaViewClass[] AreaViews
        {
            get { return tabAreaViews; }
        }

        public TabAreaViewClass CurrentAreaView
        {
            get { return currentArea < 0 ? null : tabAreaViews[currentArea]; }
        }

        public virtual void InitializeAreaViews() { }

        public virtual void UpdateDateFields() { }

        protected virtual void UpdateRibbonButtons() { }

        /// <summary>
        /// Shows one area: its view fills the bottom panel and its button, on a tab that has area
        /// buttons, is checked.
        /// </summary>
        public void ShowAreaView(int area)
        {
            if (area != currentArea)
            {
                tabGroupPanel.Controls.Clear();
                tabGroupPanel.Controls.Add(tabAreaViews[area]);
                // A tab may hold more slots than buttons (the farm's pages tab: two slots, one button).
                if (tabAreaButtons != null)
                    for (int i = 0; i < tabAreaButtons.Length; i++)
                        if (tabAreaButtons[i] != null)
                            tabAreaButtons[i].Checked = i == area;
                currentArea = area;
            }
            UpdateRibbonButtons();
            tabAreaViews[area].ShowView(null);
        }

        /// <summary>Marks every area stale and draws the one shown again.</summary>
        public void RefreshAreaViews()
        {
            foreach (TabAreaViewClass view in tabAreaViews)
                view.ClearView();
            UpdateDateFields();
            if (currentArea >= 0)
                ShowAreaView(currentArea);
        }
    }

    public class FarmTabViewClass : TabViewClass
    {
        public Views.FarmView.FarmView parentView;
    }

    public class ServerTabViewClass : TabViewClass
    {
        public Views.ServerView.ServerView parentView;

        /// <summary>The label that shows the date of the historical data, where the ribbon has one.</summary>
        protected DevComponents.DotNetBar.LabelItem historicalDate;
    }
}
