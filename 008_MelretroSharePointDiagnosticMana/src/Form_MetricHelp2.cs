/*
 * Shows help for monitored metrics in an embedded browser, either for one metric with the metric
 * list collapsed, or for a list of alerted or rollup metrics where the selected row chooses the
 * help shown. Each constructor sets loading, builds the controls, resets sorting, fills the list
 * from the global metric dictionary or a server overview, and clears loading last. OnLoad then
 * sizes the column and buttons and selects the first row, and SelectedIndexChanged renders the
 * HTML that GetMetricHelp assembles from the description, built-in help and custom article. The
 * buttons and double-click set ViewDetails or EditThreshold and DialogResult OK, leaving
 * SelectedMetricInfo for whoever opened the dialog.
 */
namespace Melretro.SharePoint.DiagnosticManager.ManagementConsole
{
  using System;
  using System.Collections;
  using System.ComponentModel;
  using System.Drawing;
  using System.Windows.Forms;
  using System.Text;

  using Melretro.SharePoint.DiagnosticManager.CoreServices;
  using Melretro.SharePoint.DiagnosticManager.CoreServices.Objects;

  using Melretro.SharePoint.DiagnosticManager.ManagementConsole.Controls;

  using DevComponents.DotNetBar;
  using DevComponents.DotNetBar.Controls;

  public partial class Form_MetricHelp2
    : Form
  {
    /// <summary>
    /// Set by the details button or a double-click on a row; together with DialogResult OK this
    /// ends a ShowDialog call.
    /// </summary>
    public bool ViewDetails;
    public bool EditThreshold;
    /// <summary>
    /// Assigned by ShowOneMetric or from the selected row's Tag, and set to null when the selection
    /// becomes empty; GetMetricHelp reads it and needs it non-null.
    /// </summary>
    public SPMetricHelpInfo SelectedMetricInfo;
    /// <summary>
    /// While true, the Panel2 resize handler returns early, so layout is not recalculated from
    /// half-built controls; each constructor sets it false as its last step.
    /// </summary>
    private bool loading = true;
    /// <summary>
    /// Minus one means no column is sorted yet, so the first SortOnColumn call for any column
    /// always picks ascending order.
    /// </summary>
    private int sortColumn = -1;
    /// <summary>
    /// Kept so ResizeLists can decide between the two-button and centred single-button layouts
    /// after the constructor has run.
    /// </summary>
    private bool _showDetailsButton = false;
    private bool _showThresholdButton = false;

    /// <summary>
    /// Indexes into image24, whose images are keyed check, warning, error and help2 in that order.
    /// </summary>
    private const int BigIconOK = 0;
    private const int BigIconWarning = 1;
    private const int BigIconCritical = 2;
    private const int BigIconHelp = 3;

    /// <summary>
    /// Indexes into image16, the 16 pixel list images, in the same check, warning, error order.
    /// </summary>
    private const int IconOK = 0;
    private const int IconWarning = 1; 
    private const int IconCritical = 2;
    private const int IconUnknown = 3;

    public Form_MetricHelp2(int metric, string instance,
      bool showDetails, bool showThresholds)
    {
      this.loading = true;
      this.InitializeComponent();
      this.ResetSort();

      panelHeader.Visible = false;

      this.ShowOneMetric(CoreGlobals.MonitoredStateFlags.MONITORED__OK, metric, instance, showDetails, showThresholds);
    }

    /// <summary>
    /// Renders help for one metric id with no list: known ids go through GetMetricHelp, unknown ids
    /// get a short fallback page built with headStuff.
    /// </summary>
    private void ShowOneMetric(CoreGlobals.MonitoredStateFlags metricState, int metric, string instance,
      bool showDetails, bool showThresholds)
    {
      _showDetailsButton = showDetails;
      _showThresholdButton = showThresholds;
      this.buttonViewDetails.Visible = showDetails;
      this.buttonEditThreshold.Visible = showThresholds;
      
      string headStuff = "<style type='text/css'> body { overflow: auto; } </style> ";
      string html = "";
      
      if(Globals.metricInfoDictionary.ContainsKey(metric))
      {
        SPMetricInfo metricInfo = Globals.metricInfoDictionary.GetValue(metric);
        
        // SelectedMetricInfo has to be set before GetMetricHelp, which reads the metric from it.
        this.SelectedMetricInfo = new SPMetricHelpInfo(metricInfo, metricState, instance);

        html = this.GetMetricHelp();
        labelHeader.Text = SelectedMetricInfo.metricInfo.Name;
      }
      else
      {
        html = string.Format("{0}<h3>Missing help for metric ID {1}</h3>Contact Melretro", headStuff, metric);
        labelHeader.Text = "Unknown Metric";
      }

      labelHeader.Image = image24.Images[BigIconHelp];

      // Use OpenNew to prevent "Access is Denied" Script Errors.
      if (webBrowser1.Document != null)
      {
        webBrowser1.Document.OpenNew(true);
        webBrowser1.Document.Write(html);
      }
      else
        webBrowser1.DocumentText = html;

      // The width is read before the collapse, so the form shrinks to about the browser pane's
      // designed width; with the designer's 830 wide container and 375 splitter distance that is
      // roughly 450 pixels.
      int w = splitContainer1.Panel2.Width;
      this.splitContainer1.Panel1Collapsed = true;
      this.Width = w;

      this.loading = false;
    }

    /// <summary>
    /// Shows one metric on one server, with the header icon taken from the severity of that
    /// metric's current alerts; a non-null instance limits matching to alerts for that instance.
    /// </summary>
    public Form_MetricHelp2(SPServerOverview serverOverview, 
                              int metricGroupIndex,
                              int metricId, 
                              string instance,
                              bool showDetails,
                              bool showThreshold)
    {
      this.loading = true;

      this.InitializeComponent();
      this.ResetSort();

      panelHeader.Visible = true;

      _showDetailsButton = showDetails;
      _showThresholdButton = showThreshold;
      this.buttonViewDetails.Visible = showDetails;
      this.buttonEditThreshold.Visible = showThreshold;

      listMetrics.Items.Clear();

      // The loop stops at the first critical match; otherwise the last matching alert wins, so
      // matches of Warning then OK leave state at OK.
      CoreGlobals.MonitoredStateFlags state = CoreGlobals.MonitoredStateFlags.MONITORED__OK;
      foreach (SPAlert alert in serverOverview.currentAlerts)
      {
        // need this because of the way drives are reported
        if (instance != null && instance != alert.Instance)
          continue;
        if (alert.Metric == metricId)
        {
          state = alert.Severity;
          if (state == CoreGlobals.MonitoredStateFlags.MONITORED__CRITICAL)
            break;
        }
      }

      if (state == CoreGlobals.MonitoredStateFlags.MONITORED__CRITICAL)
        labelHeader.Image = image24.Images[BigIconCritical];
      else if (state == CoreGlobals.MonitoredStateFlags.MONITORED__WARNING)
        labelHeader.Image = image24.Images[BigIconWarning];
      else
        labelHeader.Image = image24.Images[BigIconOK];

      if (Globals.metricInfoDictionary.ContainsKey(metricId))
      {
        // Cloned so blanking Category below does not change the shared dictionary entry; the blank
        // category keeps CreateListViewItem from adding a category prefix.
        SPMetricInfo metricInfo = Globals.metricInfoDictionary.GetValue(metricId).Clone();

        metricInfo.Category = "";
        labelHeader.Text = metricInfo.Name;
        
        // An OK metric gets one row for the requested instance; otherwise there is one row per
        // matching warning or critical alert, so several instances can appear.
        if (state == CoreGlobals.MonitoredStateFlags.MONITORED__OK)
        {
          ListViewItem item = CreateListViewItem(metricInfo, CoreGlobals.MonitoredStateFlags.MONITORED__OK, instance == null ? "" : instance);
          listMetrics.Items.Add(item);
        }
        else
        {
          foreach (SPAlert alert in serverOverview.currentAlerts)
          {
            // need this because of the way drives are reported
            if (instance != null && instance != alert.Instance)
              continue;

            if (alert.Metric == metricId)
            {
              if (alert.Severity == CoreGlobals.MonitoredStateFlags.MONITORED__WARNING || alert.Severity == CoreGlobals.MonitoredStateFlags.MONITORED__CRITICAL)
              {
                ListViewItem item = CreateListViewItem(metricInfo, alert.Severity, alert.Instance);
                listMetrics.Items.Add(item);
              }
            }
          }
        }
      }
      else
      {
        // For an id missing from the dictionary the list stays empty and the header shows the
        // critical icon whatever the alert state was.
        labelHeader.Image = image24.Images[BigIconCritical];
        labelHeader.Text = "Unknown Metric";
      }
      // SortOnColumn(1) sorts by the metric text ascending, since ResetSort left sortColumn at
      // minus one.
      this.splitContainer1.Panel1Collapsed = false;
      SortOnColumn(1);
      this.loading = false;
    }

    /// <summary>
    /// Shows a whole metric group from statusRollup, so metricGroupIndex must be a valid index into
    /// that collection.
    /// </summary>
    public Form_MetricHelp2(SPServerOverview serverOverview, 
                              int metricGroupIndex,
                              bool showDetails,
                              bool showThreshold)
    {
      this.loading = true;

      this.InitializeComponent();
      this.ResetSort();

      panelHeader.Visible = true;

      SPMetricRollup metricRollup = serverOverview.statusRollup[metricGroupIndex];

      // For example 2 critical and 1 warning alerts give 3, so only alerted metrics are listed;
      // with 0, every metric in the group is listed as OK.
      int numAlerted = metricRollup.CriticalAlerts + metricRollup.WarningAlerts;
      if (numAlerted==0)
        labelHeader.Text = metricRollup.RollupName + " (All Metrics)";
      else
        labelHeader.Text = metricRollup.RollupName + " (Alerted Metrics Only)";

      if (metricRollup.State == CoreGlobals.MonitoredStateFlags.MONITORED__CRITICAL)
        labelHeader.Image = image24.Images[BigIconCritical];
      else if (metricRollup.State == CoreGlobals.MonitoredStateFlags.MONITORED__WARNING)
        labelHeader.Image = image24.Images[BigIconWarning];
      else
        labelHeader.Image = image24.Images[BigIconOK];

      _showDetailsButton = showDetails;
      _showThresholdButton = showThreshold;
      this.buttonViewDetails.Visible = showDetails;
      this.buttonEditThreshold.Visible = showThreshold;


      listMetrics.Items.Clear();

      foreach (SPMetricInfo metricInfo in metricRollup.Metrics)
      {
        if (numAlerted == 0)
        {
          ListViewItem item = CreateListViewItem(metricInfo, CoreGlobals.MonitoredStateFlags.MONITORED__OK, "");
          listMetrics.Items.Add(item);
        }
        else
        {
          // we only handle alerted metrics in here and skip all others
          if (!metricInfo.Alerted)
            continue;

          // Unlike the single-metric constructor there is no instance filter, so each warning or
          // critical alert of an alerted metric gets its own row, and an alerted metric with no
          // such alert gets none.
          foreach (SPAlert alert in serverOverview.currentAlerts)
          {
            if (alert.Metric == metricInfo.Metric)
            {
              if (alert.Severity == CoreGlobals.MonitoredStateFlags.MONITORED__WARNING || alert.Severity == CoreGlobals.MonitoredStateFlags.MONITORED__CRITICAL)
              {
                ListViewItem item = CreateListViewItem(metricInfo, alert.Severity, alert.Instance);
                listMetrics.Items.Add(item);
              }
            }
          }
        }
      }

      SortOnColumn(1);

      this.splitContainer1.Panel1Collapsed = false;
      this.loading = false;
    }

    /// <summary>
    /// Builds a row whose own text stays empty for the icon column and whose second subitem, the
    /// sortable Metric column, holds the label; the row's Tag carries the metric, state and
    /// instance for the help pane.
    /// </summary>
    private ListViewItem CreateListViewItem(SPMetricInfo metricInfo, CoreGlobals.MonitoredStateFlags state, string instance)
    {
      ListViewItem result = new ListViewItem();

      // Instance text is dropped for metrics that are not instance based, so they never show a
      // bracketed suffix.
      if (!metricInfo.IsInstanceBased() || string.IsNullOrEmpty(instance))
        instance = "";

      string str = metricInfo.Name;
      if (str == "")
        str = "Unknown";

      int p = str.IndexOf(" (");
      if (p != -1)
        str = str.Substring(0, p);

      // The category prefix is skipped when its first word matches the name's first word: category
      // Disk with name Disk Free Space (MB) and instance C: gives Disk Free Space (C:), while
      // category Memory with name Page Faults gives Memory: Page Faults.
      string prefix = metricInfo.Category;
      if (prefix != "")
      {
        string[] strArray1 = str.Split(' ');
        string[] strArray2 = prefix.Split(' ');
        if (strArray1[0] == strArray2[0])
          prefix = "";
      }
      if (prefix != "")
        prefix = prefix + ": ";

      string msg = string.Format("{0}{1}", prefix, str);
      if (instance != "")
        msg += string.Format(" ({0})", instance);
      
      result.SubItems.Add(msg);

      if (state == CoreGlobals.MonitoredStateFlags.MONITORED__WARNING) result.ImageIndex = IconWarning;
      else if (state == CoreGlobals.MonitoredStateFlags.MONITORED__CRITICAL) result.ImageIndex = IconCritical;
      else result.ImageIndex = IconOK;

      result.Tag = new SPMetricHelpInfo(metricInfo, state, instance);

      return result;
    }

    /// <summary>
    /// Layout runs here because the resize handlers were suppressed during construction; selecting
    /// row 0 fires SelectedIndexChanged, which renders that row's help.
    /// </summary>
    protected override void OnLoad(EventArgs e)
    {
      base.OnLoad(e);

      ResizeLists();
      if (listMetrics.Items.Count > 0)
      {
        listMetrics.Items[0].Selected = true;
      }
    }

    void buttonClose_Click(object sender, EventArgs e)
    {
      Close();
    }

    void splitContainer1_Panel1_Resize(object sender, EventArgs e)
    {
      if (loading)
        return;
      ResizeLists();
    }

    void splitContainer1_Panel2_Resize(object sender, EventArgs e)
    {
      if (loading)
        return;
      ResizeLists();
    }

    /// <summary>
    /// The Metric column fills Panel1 minus the icon column and 6 pixels, so a 375 wide panel gives
    /// 375 - 20 - 6 = 349.
    /// </summary>
    private void ResizeLists()
    {
      if (!splitContainer1.Panel1Collapsed)
      {
        listMetrics.Columns[1].Width = splitContainer1.Panel1.Width - listMetrics.Columns[0].Width - 6;
      }
      if (!splitContainer1.Panel2Collapsed)
      {
        int w = splitContainer1.Panel2.Width;
        // Two buttons need more than twice the button width; with a 451 wide pane and 161 wide
        // buttons the 129 left over gives gaps of 43, placing the buttons at 43 and 247.
        if (_showThresholdButton && w > 2 * buttonViewDetails.Width)
        {
          w -= 2 * buttonViewDetails.Width;
          int bleft = w / 3;
          this.buttonEditThreshold.Visible = _showThresholdButton;
          this.buttonViewDetails.Left = bleft;
          this.buttonEditThreshold.Left = 2 * bleft + buttonViewDetails.Width;
        }
        else
        {
          // center "View Details" button
          w -= buttonViewDetails.Width;
          // A pane narrower than one button clamps the offset to zero, and the threshold button is
          // hidden whenever the two-button layout does not fit.
          if (w < 0)
            w = 0;
          int bleft = w / 2;
          this.buttonViewDetails.Left = bleft;
          this.buttonEditThreshold.Visible = false;
        }
        // Both buttons sit 14 pixels above the bottom of the browser pane.
        this.buttonViewDetails.Top = splitContainer1.Panel2.Height - buttonViewDetails.Height - 14;
        this.buttonEditThreshold.Top = splitContainer1.Panel2.Height - buttonEditThreshold.Height - 14;
      }
    }

    /// <summary>
    /// Joins a bold heading from the normalized name, with " Alert" added for alerted metrics, the
    /// description, the knowledge base section and the custom section into one HTML page.
    /// </summary>
    private string GetMetricHelp()
    {
      string s1 = string.Format("{0}{1}", MetricHelper.NormalizeMetricName(SelectedMetricInfo.metricInfo.Name),
        SelectedMetricInfo.metricInfo.Alerted ? " Alert" : "");
      string s2 = GetTroubleshootingText(SelectedMetricInfo.metricInfo.Metric);
      
      string s3 = GetCommentText(SelectedMetricInfo.metricInfo.Metric);
      string s = string.Format("<span class='heading'>{0}</span><br/><br/>{1}{2}{3}", s1, SelectedMetricInfo.metricInfo.Description, s2, s3);
      string output = "<html>" +
      "<style type='text/css'> " +
        "body {overflow: auto;font:12px arial;} " +
        "p {font:8.25px arial;}" +
        ".heading { font:16px arial;font-weight:bold} " +
      "</style>" + "<body>" + s + "</body></html>";

      return output;
    }

    /// <summary>
    /// An empty selection clears the browser and disables both buttons, since no metric is
    /// available for them to act on.
    /// </summary>
    void listMetrics_SelectedIndexChanged(object sender, EventArgs e)
    {
      string html = "";
      if (listMetrics.SelectedItems.Count == 0)
      {
        SelectedMetricInfo = null;
        html = "";
        buttonEditThreshold.Enabled = false;
        buttonViewDetails.Enabled = false;
      }
      else
      {
        SelectedMetricInfo = (SPMetricHelpInfo)listMetrics.SelectedItems[0].Tag;

        html = this.GetMetricHelp();
        buttonEditThreshold.Enabled = true;
        buttonViewDetails.Enabled = true;
      }
      // Use OpenNew to prevent "Access is Denied" Script Errors.
      if (webBrowser1.Document != null)
      {
        webBrowser1.Document.OpenNew(true);
        webBrowser1.Document.Write(html);
      }
      else
        webBrowser1.DocumentText = html;
    }

    void buttonViewDetails_Click(object sender, EventArgs e)
    {
      ViewDetails = true;
      DialogResult = DialogResult.OK;
    }

    void listMetrics_DoubleClick(object sender, EventArgs e)
    {
      ViewDetails = true;
      DialogResult = DialogResult.OK;
    }

    void buttonEditThreshold_Click(object sender, EventArgs e)
    {
      EditThreshold = true;
      DialogResult = DialogResult.OK;
    }

    /// <summary>
    /// The built-in help is looked up for SelectedMetricInfo's metric; empty help yields a
    /// placeholder line instead of nothing.
    /// </summary>
    private string GetTroubleshootingText(int metricId)
    {
      string output = "<br/><br/><i>Knowledge Base Article</i><br/>";
      string helpText = MetricHelper.GetMetricBuiltinHelp(SelectedMetricInfo.metricInfo.Metric);
      if (string.IsNullOrEmpty(helpText))
        output += "TODO: Insert metric specific troubleshooting steps here.";
      else
        output += this.HelpPreprocessor(helpText);

      return output;
    }

    /// <summary>
    /// Turns plain help text into HTML: a blank line collapses to one break, each line becomes text
    /// plus a break, and lines starting with " * " become list items; text using only line feeds
    /// stays a single line.
    /// </summary>
    private string HelpPreprocessor(string helpText)
    {
      // Replace carriage return+new line with no formatting encoding.
      StringBuilder sb = new StringBuilder(2048);
      bool inList = false;
      const string ReplaceThis = "\r\n\r\n";
      const string WithThis = "\r\n";
      var RemoveEncodedFormatting = helpText.Replace(ReplaceThis, WithThis);
      RemoveEncodedFormatting = RemoveEncodedFormatting.Replace("\r\n", "\r");
      string[] lines = RemoveEncodedFormatting.Split('\r');
      // For Intro, " * a", " * b", End the output is
      // Intro<ul><li>a</li><br/><li>b</li></ul>End<br/>.
      foreach (string line in lines)
      {
        if (inList)
        {
          if (line.StartsWith(" * "))
          {
            sb.AppendFormat("<li>{0}</li>", line.Substring(3));
          }
          else
          {
            sb.AppendFormat("</ul>{0}<br/>", line);
            inList = false;
          }
        }
        else
        {
          if (line.StartsWith(" * "))
          {
            // Special case to get rid of extra <br/>
            if (sb.Length > 0)
              sb.Length -= "<br/>".Length;
            sb.AppendFormat("<ul><li>{0}</li><br/>", line.Substring(3));
            inList = true;
          }
          else
          {
            sb.AppendFormat("{0}<br/>", line);
          }
        }
      }
      return sb.ToString();
    }

    /// <summary>
    /// Empty or null custom text is returned as is, and string.Format in GetMetricHelp renders a
    /// null as nothing.
    /// </summary>
    private string GetCommentText(int metricId)
    {
      var output = MetricHelper.GetCustomArticle(metricId);
      if (!string.IsNullOrEmpty(output))
      {
        output = "<br/><br/><i>Custom Knowledge:</i><br/>" + this.HelpPreprocessor(output);
      }
      return output;
    }

    void listMetrics_ColumnClick(object sender, ColumnClickEventArgs e)
    {
      this.SortOnColumn(e.Column);
    }

    private void ResetSort()
    {
      this.sortColumn = -1;
      this.listMetrics.Sorting = SortOrder.Ascending;
      this.listMetrics.ResetSortIndicators();
    }

    /// <summary>
    /// A new column starts ascending and clicking the same column again toggles the order; the
    /// comparer is rebuilt each time so it carries the current order.
    /// </summary>
    private void SortOnColumn(int column)
    {
      if (column != this.sortColumn)
      {
        this.sortColumn = column;

        this.listMetrics.Sorting = SortOrder.Ascending;
      }
      else
      {
        if (this.listMetrics.Sorting == SortOrder.Ascending)
        {
          this.listMetrics.Sorting = SortOrder.Descending;
        }
        else
        {
          this.listMetrics.Sorting = SortOrder.Ascending;
        }
      }

      listMetrics.ListViewItemSorter = new ListViewItemComparer(column, listMetrics.Sorting);
      this.listMetrics.Sort();
      this.listMetrics.UpdateSortIndicators(column, this.listMetrics.Sorting == SortOrder.Ascending);
    }


    
    /// <summary>
    /// Compares the text of one subitem with String.Compare and negates the result for descending
    /// order; column 0 text is empty on rows built by CreateListViewItem, so those rows compare
    /// equal there.
    /// </summary>
    class ListViewItemComparer : IComparer
    {
      readonly int col;
      readonly SortOrder order;
      public ListViewItemComparer(int column, SortOrder order)
      {
        this.col = column;
        this.order = order;
      }
      public int Compare(object x, object y)
      {
        int returnVal = String.Compare(((ListViewItem)x).SubItems[col].Text, ((ListViewItem)y).SubItems[col].Text);
        if (order == SortOrder.Descending)
          returnVal *= -1;
        return returnVal;
      }
    }
  }
}
