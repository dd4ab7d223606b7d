/*
 * Runs the reading code against the web part's answers, which a PageServer fixture serves over
 * HTTP on loopback. Page detail goes through a subclass of the page-detail job, topology goes
 * through a reflection call to the topology job's query, and the page scan calls WebsiteHelper
 * directly. Each test class gets one fixture, which all its tests share. The unjoined fixture
 * clears the farm in the pages' domain after the listener has started, so its tests read error
 * logs where the joined tests read data.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Xml;
using Melretro.SharePoint.DiagnosticManager.CoreServices;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Objects;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Jobs;
using Melretro.SharePoint.DiagnosticManager.CoreServices.SharePoint;
using Xunit;

namespace Tests.WebPart
{
    /// <summary>
    /// The web part's answers, fetched over HTTP from the example's page and read back by the 003
    /// code that reads them: the page-detail job, the topology job and WebsiteHelper's page scan.
    /// </summary>
    public class WebPartAnswerTests : IClassFixture<PageServer>
    {
        private readonly PageServer _server;

        /// <summary>
        /// xUnit builds the PageServer once for this class and passes that same instance to every
        /// test, so all these tests hit one listener on one port.
        /// </summary>
        public WebPartAnswerTests(PageServer server)
        {
            _server = server;
        }

        [Fact]
        public void PageDetailIsReadByThePageDetailJob()
        {
            SPPageDetailStats stats = DetailReader.Read(_server.PageUrl);

            Assert.Equal("", stats.errorMessage);
            Assert.Equal(System.Net.Dns.GetHostName(), stats.CurrentServer);
            Assert.True(stats.PageSize > 0);
            Assert.Equal(1, stats.NumberOfWebParts);
            Assert.Equal("Announcements", Assert.Single(stats.webParts).ControlName);
            Assert.NotEmpty(stats.webControls);
            Assert.Equal("logo.gif", Assert.Single(stats.htmlControls).ControlName);
        }

        [Fact]
        public void TopologyIsReadByTheTopologyJob()
        {
            // Assert.Single fails unless exactly one server comes back, and it returns that server
            // for the checks below.
            SPMonitoredServer server = Assert.Single(QueryServerList(_server.SiteUrl));

            Assert.Equal(Environment.MachineName, server.ServerName);
            Assert.True(server.UsedAsSQLHost);
            Assert.True(server.UsedAsWFEHost);
        }

        [Fact]
        public void PageScanListsTheSitesAndTheListsOfAllTheirWebs()
        {
            XmlDocument scan = WebsiteHelper.GetSharePointSiteHomePages(_server.SiteUrl);

            Assert.Equal("SPFarm", scan.DocumentElement.Name);
            // Each Single here also checks the shape of the scan: one web application holding one
            // site.
            XmlElement webApp = Assert.Single(XmlHelpers.FindChildrenWithName(scan.DocumentElement, "SPWebApplication"));
            XmlElement site = Assert.Single(XmlHelpers.FindChildrenWithName(webApp, "SPSite"));
            Assert.Equal(_server.SiteUrl, site.GetAttribute("SiteURL"));
            List<string> lists = XmlHelpers.FindChildrenWithName(site, "ListURL").ConvertAll(e => e.GetAttribute("url"));
            // The order matters, since Assert.Equal compares the sequences element by element.
            Assert.Equal(new[] { _server.SiteUrl + "/Shared Documents/Forms/AllItems.aspx", _server.SiteUrl + "/team/Lists/Tasks/AllItems.aspx" }, lists);
        }

        internal static List<SPMonitoredServer> QueryServerList(string adminUrl)
        {
            // QueryServerListURL is non-public and static, so it is reached through reflection
            // with a null target.
            MethodInfo query = typeof(GatherTopologyViaWebPart).GetMethod("QueryServerListURL", BindingFlags.NonPublic | BindingFlags.Static);
            try
            {
                return (List<SPMonitoredServer>)query.Invoke(null, new object[] { adminUrl });
            }
            catch (TargetInvocationException ex)
            {
                // Invoke wraps whatever the method throws in a TargetInvocationException.
                // Rethrowing the inner exception lets callers assert on the job's own exception
                // and its InnerException, as the unjoined topology test does.
                throw ex.InnerException;
            }
        }

        /// <summary>The page-detail job, for the page at a URL, reading what the web part answers.</summary>
        internal class DetailReader : GatherOnePageDetailLoadTime
        {
            /// <summary>
            /// The constructor is private, so instances exist only inside Read. The base gets a
            /// zero and an empty server list, and the page is the one value Read fills in.
            /// </summary>
            private DetailReader(SPMonitoredPage page)
                : base(0, new List<SPMonitoredServer>(), page)
            {
            }

            public static SPPageDetailStats Read(string pageUrl)
            {
                SPMonitoredPage page = new SPMonitoredPage();
                page.PageURL = pageUrl;
                SPPageDetailStats stats = new SPPageDetailStats();
                // Fetches the page's detailed analysis over HTTP and hands it to the inherited
                // readDetailXML from inside the subclass. That call fills the fresh stats object
                // in place.
                new DetailReader(page).readDetailXML(stats, WebsiteHelper.GetDetailedPageLoadAnalysis(pageUrl));
                return stats;
            }
        }
    }

    /// <summary>The pages of a web server that is not joined to a farm.</summary>
    public class UnjoinedPageServer : PageServer
    {
        public UnjoinedPageServer()
        {
            // This runs after the base constructor has set up the farm and started listening. Site
            // is a proxy, so the farm is cleared in the pages' domain, where the pages are served.
            Site.LeaveFarm();
        }
    }

    /// <summary>What the web part answers on a server that is not joined to a farm, as the 003 code reads it.</summary>
    public class UnjoinedWebPartAnswerTests : IClassFixture<UnjoinedPageServer>
    {
        private readonly PageServer _server;

        public UnjoinedWebPartAnswerTests(UnjoinedPageServer server)
        {
            _server = server;
        }

        [Fact]
        public void PageDetailIsALogThatThePageDetailJobReadsAsAWebPartError()
        {
            SPPageDetailStats stats = WebPartAnswerTests.DetailReader.Read(_server.PageUrl);

            // The page detail comes back as a log, which the job flags as a web part error rather
            // than as missing alternate access mappings.
            Assert.True(stats.WebPartError);
            Assert.False(stats.AAMissing);
        }

        [Fact]
        public void TopologyIsALogThatTheTopologyJobRejects()
        {
            // ThrowsAny also accepts derived exception types, so only the messages below pin down
            // the failure.
            Exception ex = Assert.ThrowsAny<Exception>(() => WebPartAnswerTests.QueryServerList(_server.SiteUrl));

            Assert.Equal("Unable To Retrieve Sharepoint Server List", ex.Message);
            Assert.Equal("Invalid Topology document.", ex.InnerException.Message);
        }

        [Fact]
        public void PageScanIsALogOfTheFarmError()
        {
            XmlDocument scan = WebsiteHelper.GetSharePointSiteHomePages(_server.SiteUrl);

            // With no farm, the scan's root is a logging element rather than SPFarm.
            Assert.Equal("ISPdmLogging", scan.DocumentElement.Name);
            Assert.Contains("not joined to the SharePoint farm", scan.DocumentElement.OuterXml);
        }
    }
}
