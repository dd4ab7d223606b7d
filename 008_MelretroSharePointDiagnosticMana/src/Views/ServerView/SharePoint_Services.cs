/*
 * Fills two list views on a server tab: one with the SharePoint services recorded for the server,
 * and one with Windows services from the OS service query. Both lists keep their selection and
 * sort order across redraws. DrawView calls both draw methods. Each one remembers the selected
 * row's text, rebuilds its list from parent._serverOverview, then either reselects that row or
 * sorts by the first column. When there are no rows, or the server is inactive or missing, a
 * status panel with a message is brought in front of the list. Column clicks go through
 * SortOnColumn, which shares the two-slot sortColumn array with ResetSort.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Windows.Forms;
using Melretro.SharePoint.DiagnosticManager.ManagementConsole.Controls;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Objects;

namespace Melretro.SharePoint.DiagnosticManager.ManagementConsole.Views.ServerView
{
	public partial class SharePoint_Services : TabAreaViewClass
	{
    /// <summary>
    /// The owning view; its _serverOverview supplies the data for both lists and may be null.
    /// </summary>
    private ServerView parent;

    /// <summary>
    /// Last sorted column for each list: slot 0 is listSharePointServices and slot 1 is
    /// listWindowsServices. A value of -1 means no column is remembered, so the next sort on any
    /// column starts ascending.
    /// </summary>
    int[] sortColumn = new int[] { -1, -1 };

    #region Constructor, Clear(), DrawView()
    public SharePoint_Services(ServerView parentView)
		{
      InitializeComponent();

      parent = parentView;
      // The status panels stay hidden behind the lists until a draw finds nothing to show.
      statusPanelNoSharePointServices.Visible = false;
      statusPanelNoSharePointServices.SendToBack();

      statusPanelNoWindowsServices.Visible = false;
      statusPanelNoWindowsServices.SendToBack();
    }

    /// <summary>
    /// clear all its member data and view data (used instead of constructor)
    /// </summary>
    public override void ClearView()
    {
      needsRedraw = true;
      listSharePointServices.Items.Clear();
      listWindowsServices.Items.Clear();
    }

    #endregion

    /// <summary>
    /// called when the view is shown - lazy view updating is used so we don't update too
    /// often and slow things down.
    /// </summary>
    protected override void DrawView()
    {
      DrawSharePointServices();
      DrawWindowsServices();
    }

    private void DrawSharePointServices()
    {
      // The selected text is captured before the list is cleared, because clearing loses the
      // selection. With no selection, the sort state is reset so the list is sorted afresh further
      // down.
      string selected = "";
      if (listSharePointServices.SelectedItems.Count != 0)
      {
        selected = listSharePointServices.SelectedItems[0].Text;
      }
      else
      {
        ResetSort(0);
      }

      try
      {
        // Lets pending window messages run before the list is rebuilt.
        Application.DoEvents();

        // Inactive or missing servers skip the rebuild, so the old items stay in the list, hidden
        // behind the status panel.
        if (parent._serverOverview != null && parent._serverOverview.server.Active)
        {
          listSharePointServices.Items.Clear();

          foreach (SPServerService svc in parent._serverOverview.server.services)
          {
            // This list has a single column holding the service type name; the service object
            // rides along in Tag.
            ListViewItem li = new ListViewItem(svc.ServiceTypeName);
            li.Tag = svc;
            listSharePointServices.Items.Add(li);
          }

          if (listSharePointServices.Items.Count != 0)
          {
            statusPanelNoSharePointServices.Visible = false;
            statusPanelNoSharePointServices.SendToBack();

            // restore the previous selection, or sort by the first column
            int sel = 0;
            // Rows are matched by text, so with duplicate names the first match wins. If the
            // remembered name is gone, sel stays 0 and the first row is selected.
            if (selected != "")
            {
              for (int i = 0; i < listSharePointServices.Items.Count; i++)
              {
                if (listSharePointServices.Items[i].Text == selected)
                {
                  sel = i;
                  break;
                }
              }
            }
            else
            {
              // ResetSort(0) has just set slot 0 to -1, so SortOnColumn treats column 0 as new and
              // sorts ascending rather than toggling.
              SortOnColumn(0, 0);
            }

            listSharePointServices.Items[sel].Selected = true;
            listSharePointServices.Items[sel].EnsureVisible();
          }
          else  // no services
          {
            // The empty-list message depends on whether current data is being shown.
            if (Globals.showCurrentData)
            {
              statusPanelNoSharePointServices.Text = "No SharePoint services on this server.";
            }
            else
            {
              statusPanelNoSharePointServices.Text = "SharePoint services are only available when showing the current server data.";
            }

            statusPanelNoSharePointServices.Visible = true;
            statusPanelNoSharePointServices.BringToFront();
          }

        }
        else
        {
          // Separates an inactive server from a missing overview.
          if (parent._serverOverview != null && !parent._serverOverview.server.Active)
          {
            statusPanelNoSharePointServices.Text = "No service information available for disabled servers.";
          }
          else
          {
            statusPanelNoSharePointServices.Text = "No service information available for this server.";
          }

          statusPanelNoSharePointServices.Visible = true;
          statusPanelNoSharePointServices.BringToFront();
        }
      }
      catch (Exception ex)
      {
        // Failures are only logged, so the list may be left partly filled.
        Globals.TraceLog.Error("DrawSharePointServices failed: " + ex.Message);
      }
    }

    private void DrawWindowsServices()
    {
      try
      {
        Application.DoEvents();

        string selected = "";
        if (listWindowsServices.SelectedItems.Count != 0)
        {
          selected = listWindowsServices.SelectedItems[0].Text;
        }
        else
        {
          ResetSort(1);
        }

        if (parent._serverOverview != null && parent._serverOverview.server.Active)
        {
          listWindowsServices.Items.Clear();

          foreach (SPOSWMIService oss in parent._serverOverview.osServices)
          {
            // Rows whose query failed are skipped. The display name falls back to the service
            // name, and a row is dropped when both are empty.
            if (oss.ServerQuerySucceeded)
            {
              string serviceDisplayName = oss.ServiceDisplayName;
              if (string.IsNullOrEmpty(serviceDisplayName)) { serviceDisplayName = oss.ServiceName; }

              if (!string.IsNullOrEmpty(serviceDisplayName))
              {
                ListViewItem li = new ListViewItem(serviceDisplayName);
                // Subitems follow the column order Status, Start Mode, Process Name; the Instance
                // value fills the Process Name column.
                li.SubItems.Add(oss.ServiceState);
                li.SubItems.Add(oss.ServiceStartMode);
                li.SubItems.Add(oss.Instance);
                li.Tag = oss;

                listWindowsServices.Items.Add(li);
              }
            }
          }

          if (listWindowsServices.Items.Count != 0)
          {
            statusPanelNoWindowsServices.Visible = false;
            statusPanelNoWindowsServices.SendToBack();

            // restore the previous selection, or sort by the first column
            int sel = 0;
            if (selected != "")
            {
              for (int i = 0; i < listWindowsServices.Items.Count; i++)
              {
                if (listWindowsServices.Items[i].Text == selected)
                {
                  sel = i;
                  break;
                }
              }
            }
            else
            {
              // Same reasoning as the SharePoint list: slot 1 was just reset, so column 0 sorts
              // ascending.
              SortOnColumn(1, 0);
            }

            listWindowsServices.Items[sel].Selected = true;
            listWindowsServices.Items[sel].EnsureVisible();
          }
          else // no services
          {
            if (Globals.showCurrentData )
            {
              statusPanelNoWindowsServices.Text = "No SharePoint services on this server.";
            }
            else
            {
              statusPanelNoWindowsServices.Text = "Service information is only available when showing current data.";
            }

            statusPanelNoWindowsServices.Visible = true;
            statusPanelNoWindowsServices.BringToFront();
          }
        
        }
        else
        {
          if (parent._serverOverview != null && !parent._serverOverview.server.Active)
          {
            statusPanelNoWindowsServices.Text = "No service information available for disabled servers.";
          }
          else
          {
            statusPanelNoWindowsServices.Text = "No service information available for this server.";
          }

          statusPanelNoWindowsServices.Visible = true;
          statusPanelNoWindowsServices.BringToFront();
        }
      }
      catch (Exception ex)
      {
        Globals.TraceLog.Error("DrawWindowsServices failed: " + ex.Message);
      }
    }

    private void listSharePointServices_ColumnClick(object sender, System.Windows.Forms.ColumnClickEventArgs e)
    {
      SortOnColumn(0, e.Column);
    }

    private void listWindowsServices_ColumnClick(object sender, System.Windows.Forms.ColumnClickEventArgs e)
    {
      SortOnColumn(1, e.Column);
    }

    /// <summary>
    /// Changes only the remembered column and the Sorting order; the current ListViewItemSorter is
    /// left in place.
    /// </summary>
    private void ResetSort(int listIndex)
    {
      // forget the last sorted column
      sortColumn[listIndex] = -1;
      
      // set the order back to ascending
      ListViewEx2 listview = listIndex == 0 ? listSharePointServices : listWindowsServices;
      listview.Sorting = SortOrder.Ascending;
    }

    /// <summary>
    /// Toggles the order for a repeated column. For example, clicking column 2 after column 0 sorts
    /// ascending, a second click on column 2 sorts descending, and a third sorts ascending again.
    /// </summary>
    private void SortOnColumn(int listIndex, int column)
    {
      ListViewEx2 listview = listIndex == 0 ? listSharePointServices : listWindowsServices;

      // if we're sorting on a new column, always make default ascending
      if (column != sortColumn[listIndex])
      {
        sortColumn[listIndex] = column;
        listview.Sorting = SortOrder.Ascending;
      }
      else if (listview.Sorting == SortOrder.Ascending)
      {
        listview.Sorting = SortOrder.Descending;
      }
      else
      {
        listview.Sorting = SortOrder.Ascending;
      }

      // A fresh comparer carries the just-chosen order, and Sort then reorders the existing items
      // with it.
      listview.ListViewItemSorter = new ListViewItemComparer(column, listview.Sorting);
      listview.Sort();
    }

    private class ListViewItemComparer : System.Collections.IComparer
    {
      private readonly int col;
      private readonly SortOrder order;

      public ListViewItemComparer(int column, SortOrder order)
      {
        col = column;
        this.order = order;
      }

      /// <summary>
      /// Compares the texts of subitem col with String.Compare and negates the result for
      /// descending order. Any exception, such as a row with fewer subitems than col, makes the
      /// pair compare as equal instead of aborting the sort.
      /// </summary>
      public int Compare(object x, object y)
      {
        int result;

        try
        {
          result = String.Compare(((ListViewItem)x).SubItems[col].Text, ((ListViewItem)y).SubItems[col].Text);

          if (order == SortOrder.Descending) { result *= -1; }
        }
        catch
        {
          result = 0;
        }

        return result;
      }
    }


	}
}
