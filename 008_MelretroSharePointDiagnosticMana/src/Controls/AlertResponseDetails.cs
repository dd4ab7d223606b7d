/*
 * Shows one alert response as an HTML summary in an embedded browser, or shows a placeholder panel
 * when nothing is loaded. LoadDetails builds a two-column table. The left column holds name,
 * description, severity, actions and scope, and the right column holds the metrics; each part
 * comes from a private helper that returns an HTML fragment. Names, descriptions, recipients and
 * looked-up titles are HTML-encoded before insertion. ClearDetails and LoadDetails switch which of
 * the two stacked, fill-docked children is in front.
 */
using System.ComponentModel;
using System.Drawing.Drawing2D;
using System.Text;
using System.Windows.Forms;
using DevComponents.DotNetBar;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Objects;

namespace Melretro.SharePoint.DiagnosticManager.ManagementConsole.Controls
{
    public partial class AlertResponseDetails : UserControl
    {
        /// <summary>
        /// Holds the last response passed to LoadDetails; ClearDetails resets it to null.
        /// </summary>
        private SPAlertResponse _alertResponse;

        public AlertResponseDetails()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The browser's last document stays behind the placeholder and is not cleared.
        /// </summary>
        public void ClearDetails()
        {
            _alertResponse = null;

            statusPanelNoDetails.Visible = true;
            statusPanelNoDetails.BringToFront();
        }

        /// <summary>
        /// The response's members are read directly, so alertResponse must not be null.
        /// </summary>
        public void LoadDetails(SPAlertResponse alertResponse)
        {
            _alertResponse = alertResponse;

            statusPanelNoDetails.Visible = false;
            statusPanelNoDetails.SendToBack();

            // The head opens the table and its first cell, and the appends below close them. The
            // head and foot strings balance only together with those appends.
            string detailshead =
                "<html><style type='text/css'> body {overflow: auto;font:11px arial;margin: 2px 2px 4px 4px;} table {width=100%;font:11px arial;} td {vertical-align:top;} </style><body><table><tr align=top><td width=50%>";
            string detailsfoot = "</body></html>";

            StringBuilder details = new StringBuilder(2048);
            details.Append(detailshead);
            details.AppendFormat("<b>Name:</b>        {0}<br/>", System.Net.WebUtility.HtmlEncode(_alertResponse.Name));
            details.AppendFormat("<b>Description:</b> {0}<br/>", System.Net.WebUtility.HtmlEncode(_alertResponse.Description));
            details.AppendFormat("<b>Alert Severity:</b>      {0}<br/>", GetReason(_alertResponse));
            details.AppendFormat("<b>Actions:</b>     {0}<br/><br/>", GetAction(_alertResponse));
            details.AppendFormat("<b>Scope:</b><br/>{0}", GetScope(_alertResponse));
            details.Append("</td><td>");
            details.AppendFormat("<b>Metrics:</b><br/>{0}", GetMetrics(_alertResponse));
            details.Append("</td></tr></table>");
            details.Append(detailsfoot);

            // Document is null until the browser has loaded a first page, so the first call
            // assigns DocumentText. Later calls reopen the current document and write into it,
            // which replaces the content without navigating, since the designer turns
            // AllowNavigation off.
            if (webDetails.Document != null)
            {
                webDetails.Document.OpenNew(true);
                webDetails.Document.Write(details.ToString());
            }
            else
            {
                webDetails.DocumentText = details.ToString();
            }
        }

        /// <summary>
        /// Null lists count as empty, and when all three are empty the result is one 'Any farm,
        /// server, or page' line. Otherwise each non-empty list gives one line of names joined by
        /// commas, and ids that the ObjectDictionary lookup does not resolve are skipped. For
        /// example, one farm named Prod and servers S1 and S2 give 'Farms: Prod&lt;br/&gt;Servers:
        /// S1, S2'. A list whose ids all fail to resolve still writes its label with no names.
        /// </summary>
        private string GetScope(SPAlertResponse response)
        {
            string ret = "";
            int farms = 0;
            int servers = 0;
            int pages = 0;

            if (response.Farms != null)
            {
                farms = response.Farms.Count;
            }

            if (response.Servers != null)
            {
                servers = response.Servers.Count;
            }

            if (response.Pages != null)
            {
                pages = response.Pages.Count;
            }

            if (farms == 0 && servers == 0 && pages == 0)
            {
                ret += "Any farm, server, or page<br/>";
            }
            else
            {
                if (farms != 0)
                {
                    string farmNames = "";
                    foreach (SPAlertResponseFarms id in response.Farms)
                    {
                        SPMonitoredFarm farm = ObjectDictionary.GetFarm((int)id);
                        if (farm != null)
                        {
                            if (farmNames != "")
                            {
                                farmNames += ", ";
                            }
                            farmNames += System.Net.WebUtility.HtmlEncode(farm.FarmNameFriendly);
                        }
                    }
                    if (ret != "")
                    {
                        ret += "<br/>";
                    }
                    ret += "Farms: " + farmNames;
                }
                if (servers != 0)
                {
                    string serverNames = "";
                    foreach (SPAlertResponseServers id in response.Servers)
                    {
                        SPMonitoredServer server = ObjectDictionary.GetServer((int)id);
                        if (server != null)
                        {
                            if (serverNames != "")
                            {
                                serverNames += ", ";
                            }
                            serverNames += System.Net.WebUtility.HtmlEncode(server.ServerName);
                        }
                    }
                    // ret is non-empty only if an earlier line was written, so breaks separate
                    // lines and never lead.
                    if (ret != "")
                    {
                        ret += "<br/>";
                    }
                    ret += "Servers: " + serverNames;
                }
                if (pages != 0)
                {
                    string pageNames = "";
                    foreach (SPAlertResponsePages id in response.Pages)
                    {
                        SPMonitoredPage page = ObjectDictionary.GetPage((int)id);
                        if (page != null)
                        {
                            if (pageNames != "")
                            {
                                pageNames += ", ";
                            }
                            // Each page shows its title followed by its URL in parentheses, both
                            // encoded.
                            pageNames += string.Format("{0} ({1})", System.Net.WebUtility.HtmlEncode(page.PageTitle), System.Net.WebUtility.HtmlEncode(page.PageURL));
                        }
                    }
                    if (ret != "")
                    {
                        ret += "<br/>";
                    }
                    ret += "Pages: " + pageNames;
                }
            }

            return ret;
        }

        /// <summary>
        /// Null lists count as empty, and with no groups and no metrics the result is 'Any
        /// metrics'. Otherwise the group lines come first, then one line per metric name from
        /// Globals.metricInfoDictionary, each ending in a break.
        /// </summary>
        private string GetMetrics(SPAlertResponse response)
        {
            string ret = "";
            int metrics = 0;
            int groups = 0;

            if (response.Metrics != null)
            {
                metrics = response.Metrics.Count;
            }

            if (response.MetricGroups != null)
            {
                groups = response.MetricGroups.Count;
            }

            if (groups == 0 && metrics == 0)
            {
                ret = "Any metrics";
            }
            else
            {
                if (groups > 0)
                {
                    // Only the server, page and summary categories produce text; any other group
                    // value adds nothing.
                    foreach (SPAlertResponseMetricGroups id in response.MetricGroups)
                    {
                        if (id.MetricGroup == (int) SPMetricCategories.SERVER)
                        {
                            ret += "Any server metric<br/>";
                        }
                        else if (id.MetricGroup == (int)SPMetricCategories.PAGE)
                        {
                            ret += "Any page metric<br/>";
                        }
                        else if (id.MetricGroup == (int)SPMetricCategories.SUMMARY)
                        {
                            ret += "Any content summary metric<br/>";
                        }
                    }
                }

                if (metrics > 0)
                {
                    foreach (SPAlertResponseMetrics id in response.Metrics)
                    {
                        SPMetricInfo info = Globals.metricInfoDictionary.GetValue((int)id);
                        ret += string.Format("{0}<br/>", System.Net.WebUtility.HtmlEncode(info.Name));
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Uses ResponseReason's integer value as an index into ResponseReasonStr. Any exception
        /// from that lookup, such as an index outside the array, is logged and leaves the default
        /// 'None', so the rest of the details still render.
        /// </summary>
        private string GetReason(SPAlertResponse response)
        {
            string ret = "None";

            try
            {
                ret = SPAlertResponse.ResponseReasonStr[(int)response.ResponseReason];
            }
            catch
            {
                // Just in case we get some bad data, we want to return the method and not die because of an exception.
                Globals.TraceLog.ErrorFormat("Invalid Reason Code: " + response.ResponseReason.ToString());
            }

            return ret;
        }

        /// <summary>
        /// Lists the enabled actions in a fixed order: email, event log, SNMP. With DoEMail and
        /// DoSnmp set, the result is 'Send email to: R, Generate SNMP trap', where R is the encoded
        /// recipient list. With none set, the result is empty.
        /// </summary>
        private string GetAction(SPAlertResponse response)
        {
            string ret = "";

            if (response.DoEMail)
            {
                string actionText = "Send email to: " + System.Net.WebUtility.HtmlEncode(response.EMailRecipients);
                ret = AddToken(ret, actionText);
            }

            if (response.DoEventLog)
            {
                ret = AddToken(ret, "Write Event Log");
            }

            if (response.DoSnmp)
            {
                ret = AddToken(ret, "Generate SNMP trap");
            }

            return ret;
        }

        /// <summary>
        /// Adds a comma separator only when curr already has text, so the list never starts with a
        /// comma.
        /// </summary>
        private string AddToken(string curr, string token)
        {
            if (curr != "")
            {
                return curr + ", " + token;
            }
            else
            {
                return token;
            }
        }
    }
}
