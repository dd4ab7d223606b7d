/*
 * Reads SharePoint Central Administration pages by scraping their HTML into lists of farm servers
 * and web applications. Each public method joins a fixed _admin page to the given root URL and
 * fetches it as parsed HTML through WebsiteHelper.GetSharePointHtml. It then finds a container div
 * by its id and the table inside it, and turns each table row after the header into an object. A
 * missing page, div or table is logged and gives back an empty list instead of an exception. The
 * site-collections method only fetches its page and prints it.
 */
using System;
using System.Collections.Generic;

using BBS.TracerX;

using HtmlAgilityPack;


namespace Melretro.SharePoint.DiagnosticManager.CoreServices.SharePoint.WebAccess
{
    /// <summary>
    /// This class will provide basic access to a SharePoint central administration site, and
    /// allow exploration of the site.  This currently will require an anonymous access to 
    /// read the data.
    /// </summary>
    public class SPWebSite
    {
        private static Logger logX = Logger.GetLogger("ISPdm.SPWebSite");


        // Takes the SharePoint Central Administration root (http://server)
        // and returns the servers listed on the FarmServers.aspx page
        public static List<Objects.SPMonitoredServer> GetSharePointServers(string centralAdminRoot)
        {
            using (logX.DebugCall())
            {
                List<Objects.SPMonitoredServer> servers = new List<Objects.SPMonitoredServer>();

                string webpage;
                if (centralAdminRoot.EndsWith("/"))
                    webpage = centralAdminRoot + "_admin/FarmServers.aspx";
                else
                    webpage = centralAdminRoot + "/_admin/FarmServers.aspx";
                
                HtmlDocument topologyPage = WebsiteHelper.GetSharePointHtml(webpage);
                if (topologyPage == null)
                {
                    logX.ErrorFormat("Error accessing sharepoint topology at URL: "+webpage);
                    return servers;
                }

                // Rows are read only from the table inside the div found here. If the div or its
                // table is absent, the method logs the problem and returns the still-empty list.
                HtmlNode topologyDiv = XmlHelpers.findHtmlTagWithAttributeContaining(
                        topologyPage.DocumentNode, "div", "id", "TopologyViewer");
                if (topologyDiv == null)
                {
                    logX.ErrorFormat("Error scanning FarmServers web page for topology information.  Missing TopologyViewer div.");
                    return servers;
                }

                HtmlNode topologyTable = XmlHelpers.findHtmlTag(topologyDiv, "table");
                if (topologyTable == null)
                {
                    logX.ErrorFormat("Error scanning FarmServers web page for topology information.  Missing TopologyViewer div/table.");
                    return servers;
                }

                List<HtmlNode> tableRows = XmlHelpers.findHtmlChildrenWithName(topologyTable, "tr");
                for (int t = 1; t < tableRows.Count; t++)   // Skip row 0 - it contains headers.
                {
                    // Each data row is taken to have at least three td cells and a link in the
                    // first. The link text becomes the server name, and the third cell's text is
                    // stored as ServicePackMajorVersion. A row without those cells would throw out
                    // of the method, because nothing here catches it.
                    HtmlNode[] columns = XmlHelpers.findHtmlChildrenWithName(tableRows[t],"td").ToArray();
                    HtmlNode nameLink = XmlHelpers.findHtmlTag(columns[0], "a");

                    Objects.SPMonitoredServer server = new Objects.SPMonitoredServer();
                    server.ServerName = nameLink.InnerText.Trim();
                    server.ServicePackMajorVersion = columns[2].InnerText.Trim();

                    // The second cell may hold a nested table with one row per service on that
                    // server. Its rows are what set the host flags below.
                    HtmlNode detailsTable = XmlHelpers.findHtmlTag(columns[1], "table");
                    if (detailsTable != null)
                    {
                        List<HtmlNode> rows = XmlHelpers.findHtmlChildrenWithName(detailsTable, "tr");
                        foreach (HtmlNode r in rows)
                        {
                            HtmlNode data = XmlHelpers.findHtmlTag(r, "td");
                            string content = data.InnerText.Trim();

                            // The tests run in order and the first match wins. Rows with text such
                            // as Excel Calculation Services are ignored. Text containing both
                            // Search and Database hits the Search branch first, so it does not set
                            // UsedAsSQLHost. The flags are only ever set to true, so several
                            // matching rows give the same result as one.
                            if (content.Contains("Central Administration"))
                            {
                                // Skip this guy since it is a special case.
                            }
                            else if (content.Contains("Document Conversions"))
                            {
                                // Skip this guy since it is a special case.
                            }
                            else if (content.Contains("Excel"))
                            {
                                // Skip this guy since it is a special case.
                            }
                            else if (content.Contains("Search"))
                            {
                                // Skip this guy since it is a special case.
                            }
                            else if (content.Contains("Database"))
                            {
                                server.UsedAsSQLHost = true;
                            }
                            else if (content.Contains("E-Mail"))
                            {
                                // Skip this guy since it is a special case.
                            }
                            else if (content.Contains("Web Application"))
                            {
                                server.UsedAsWFEHost = true;
                            }
                        }
                    }

                    // A server is added even when it has no details table; its host flags then
                    // keep their initial values.
                    servers.Add(server);
                }

                return servers;
            }
        }

        // Takes the SharePoint Central Administration root (http://server)
        // and returns the web applications listed on the WebApplications.aspx page
        public static List<Objects.SPWebApplication> GetSharePointWebApps(string centralAdminRoot)
        {
            using (logX.DebugCall())
            {
                List<Objects.SPWebApplication> webApps = new List<Objects.SPWebApplication>();

                string webpage;
                if (centralAdminRoot.EndsWith("/"))
                    webpage = centralAdminRoot + "_admin/WebApplications.aspx";
                else
                    webpage = centralAdminRoot + "/_admin/WebApplications.aspx";

                HtmlDocument topologyPage = WebsiteHelper.GetSharePointHtml(webpage);
                if (topologyPage == null)
                {
                    logX.ErrorFormat("Error accessing sharepoint topology at URL: " + webpage);
                    return webApps;
                }

                // Same pattern as the server scan, but here the container div is GvItems and each
                // row yields one web application.
                HtmlNode topologyViewerDiv = XmlHelpers.findHtmlTagWithAttributeContaining(
                        topologyPage.DocumentNode, "div", "id", "GvItems");
                if (topologyViewerDiv == null)
                {
                    logX.ErrorFormat("Error scanning WebApplications web page for web applications information.  Missing GvItems div.");
                    return webApps;
                }

                HtmlNode topologyTable = XmlHelpers.findHtmlTag(topologyViewerDiv, "table");
                if (topologyTable == null)
                {
                    logX.ErrorFormat("Error scanning WebApplications web page for web applications information.  Missing GvItems div/table.");
                    return webApps;
                }

                List<HtmlNode> tableRows = XmlHelpers.findHtmlChildrenWithName(topologyTable, "tr");
                for (int t = 1; t < tableRows.Count; t++)   // Skip row 0 - it contains headers.
                {
                    HtmlNode[] columns = XmlHelpers.findHtmlChildrenWithName(tableRows[t], "td").ToArray();
                    // In each data row, the first cell's link text is the application name and the
                    // second cell's text is its root URL. As above, a row with fewer than two
                    // cells or no link in the first would throw.
                    HtmlNode nameLink = XmlHelpers.findHtmlTag(columns[0], "a");

                    Objects.SPWebApplication webApp = new Objects.SPWebApplication();
                    webApp.WebAppName = nameLink.InnerText.Trim();
                    webApp.RootURL = columns[1].InnerText.Trim();

                    webApps.Add(webApp);
                }
                return webApps;
            }
        }


        // Takes the SharePoint Central Administration root (http://server)
        // and fetches the SiteCollections.aspx page.  Parsing of the site
        // collections is not implemented, so the returned list is empty.
        public static List<Objects.SPWebApplication> GetSharePointSiteCollections(string centralAdminRoot, string webAppRoot)
        {
            using (logX.DebugCall())
            {
                List<Objects.SPWebApplication> siteCollections = new List<Objects.SPWebApplication>();

                string webpage;
                if (centralAdminRoot.EndsWith("/"))
                    webpage = centralAdminRoot + "_admin/SiteCollections.aspx";
                else
                    webpage = centralAdminRoot + "/_admin/SiteCollections.aspx";

                HtmlDocument siteCollectionsPage = WebsiteHelper.GetSharePointHtml(webpage);
                if (siteCollectionsPage == null)
                {
                    logX.ErrorFormat("Error accessing sharepoint topology at URL: " + webpage);
                    return siteCollections;
                }

                // The whole fetched markup is written to standard output, and the list returned is
                // the one created above.
                Console.WriteLine(siteCollectionsPage.DocumentNode.OuterHtml);

                return siteCollections;
            }
        }
    }
}
