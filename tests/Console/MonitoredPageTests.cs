/*
 * Adds pages through the console's Tools menu to a farm whose web front end is localhost, serves
 * them on loopback from a PageServer fixture, and waits for the service's page jobs to process
 * them. ServiceWithLocalFarm stores the farm, its server and six page job schedules whose last
 * runs are stamped now. Each test opens the main window, answers the Add Page prompts from a queue
 * of addresses, and polls with Until, which pumps messages for about half a second between checks
 * and fails after a timeout. The tests check a measured and a failed load time, re-measurement in
 * the High group, the Top Pages report, the component analysis of the page holding the web part,
 * an empty address that adds nothing, and the units a stored analysis is read in.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using Melretro.SharePoint.DiagnosticManager.CoreServices;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Objects;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Service;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Jobs;
using Melretro.SharePoint.DiagnosticManager.ManagementConsole;
using Melretro.SharePoint.DiagnosticManager.ManagementConsole.Controls;
using Tests.Service;
using Tests.WebPart;
using Xunit;
using static Tests.Console.ConsoleWindow;

namespace Tests.Console
{
    /// <summary>
    /// The collection service on the SQL Server stand-in with a farm whose web front end is this
    /// machine (localhost), and the page-job schedules the console's Add Farm gives a farm, each
    /// group's first run done: the next comes in the group's period.
    /// </summary>
    public class ServiceWithLocalFarm : ServiceOnRepository
    {
        /// <summary>
        /// Ids the tests expect. Only the farm's id is asserted here.
        /// </summary>
        public const int Farm = 1, Server = 1;

        public ServiceWithLocalFarm()
        {
            Assert.Equal(Farm, AddFarm("Local farm"));
            // The server is named localhost and registered as both a web front end host and a
            // SharePoint server.
            Run("p_AddSPMonitoredServer", "@SPFarmID", Farm, "@ServerName", "localhost", "@UsedAsWFEHost", true, "@UsedAsSPServer", true);
            ServiceEngineRemoteControl2 api = Remote<ServiceEngineRemoteControl2>();
            // The default schedules of both page jobs, one for each of the High, Medium and Low
            // groups.
            foreach (SPMonitorConfig schedule in new[]
            {
                GatherPageLoadTimes.DefaultJobSchedule(GatherPageLoadTimes.JobName_High()), GatherPageLoadTimes.DefaultJobSchedule(GatherPageLoadTimes.JobName_Medium()),
                GatherPageLoadTimes.DefaultJobSchedule(GatherPageLoadTimes.JobName_Low()), GatherPageDetailLoadTimes.DefaultJobSchedule(GatherPageDetailLoadTimes.JobName_High()),
                GatherPageDetailLoadTimes.DefaultJobSchedule(GatherPageDetailLoadTimes.JobName_Medium()), GatherPageDetailLoadTimes.DefaultJobSchedule(GatherPageDetailLoadTimes.JobName_Low())
            })
            {
                schedule.SPFarmID = Farm;
                // LastRun and LastRunScheduled get the same current time. Each schedule belongs to
                // farm 1 before it is stored.
                schedule.LastRun = schedule.LastRunScheduled = DateTime.UtcNow;
                api.UpdateSPMonitorConfig(schedule);
            }
        }
    }

    /// <summary>
    /// Pages added from the console's Tools menu to a farm whose web front end is this machine,
    /// served on loopback (the web part's example page, tests/WebPart/PageServer.cs), and what the
    /// service's page jobs make of them.
    /// </summary>
    [Collection("Console windows")]
    public class MonitoredPageTests : IClassFixture<ServiceWithLocalFarm>, IClassFixture<PageServer>
    {
        /// <summary>
        /// Shared by all tests of this class, so pages added by one test remain for the next.
        /// </summary>
        private readonly ServiceWithLocalFarm service;
        private readonly PageServer pages;

        public MonitoredPageTests(ServiceWithLocalFarm service, PageServer pages)
        {
            this.service = service;
            this.pages = pages;
        }

        /// <summary>Answers each Add Page prompt with the next address.</summary>
        private static Dialogs Addresses(params string[] addresses)
        {
            // Each Form_TextPrompt takes the next address in order. A prompt beyond the given
            // addresses makes Dequeue throw inside the answer.
            Queue<string> next = new Queue<string>(addresses);
            return new Dialogs().Answer("Form_TextPrompt", prompt =>
            {
                // The prompt must hold exactly one text box and one button labelled OK.
                Descendants(prompt).OfType<TextBox>().Single().Text = next.Dequeue();
                Descendants(prompt).OfType<Button>().Single(b => b.Text == "OK").PerformClick();
            });
        }

        /// <summary>Adds a page to the farm as its user does: the farm's node, then Tools, Add Page.</summary>
        private static View_MonitoredPage AddPage(Form_Main main)
        {
            // The farm's node must exist, since Add Page acts on the selected farm.
            Assert.True(main.SelectNode("farm:" + ServiceWithLocalFarm.Farm));
            main.AddPage(true);
            // After a page is added, the window shows that page's view.
            return Assert.IsType<View_MonitoredPage>(main.CurrentView);
        }

        /// <summary>The page's load time on the web front end as the view shows it, once the job has measured it.</summary>
        private static string LoadTime(View_MonitoredPage view)
        {
            string shown = null;
            Until(() =>
            {
                view.RefreshView();
                // Exactly one row is expected, for the farm's one server. Column 1 holds the
                // server name and column 3 the load time.
                ListViewItem row = Descendants(view).OfType<OwnerDrawListView>().Single().Items.Cast<ListViewItem>().Single();
                Assert.Equal("localhost", row.SubItems[1].Text);
                shown = row.SubItems[3].Text;
                // Done once the time reads like "123 ms" or the load has failed, checked for up to
                // 60 seconds.
                return shown.EndsWith(" ms") || shown == "Failed";
            }, 60);
            return shown;
        }

        private static void Until(Func<bool> done, int seconds)
        {
            // The timeout is checked only after a failed check, so a check that succeeds late
            // still passes.
            DateTime until = DateTime.UtcNow.AddSeconds(seconds);
            while (!done())
            {
                Assert.True(DateTime.UtcNow < until, "Timed out");
                // 25 rounds of 20 ms, about half a second of pumping between checks.
                for (int i = 0; i < 25; i++)
                {
                    Application.DoEvents();
                    System.Threading.Thread.Sleep(20);
                }
            }
        }

        [Fact]
        public void APageAddedFromTheToolsMenuIsMeasuredInItsGroupsPeriodAndListedInTopPages()
        {
            // The site's root address, with a trailing slash. The report row is matched against
            // this exact string.
            string url = pages.SiteUrl + "/";
            ServiceEngineRemoteControl2 api = service.Remote<ServiceEngineRemoteControl2>();
            using (Addresses(url))
            using (Form_Main main = ConsoleWindow.Open(service))
            {
                View_MonitoredPage view = AddPage(main);

                // The new page's node exists and selecting it keeps the same view.
                Assert.True(main.SelectNode("page:" + view.PageId));
                Assert.Same(view, main.CurrentView);
                // The first load time is whole milliseconds, such as "84 ms".
                Assert.Matches(@"^\d+ ms$", LoadTime(view));

                // In the High frequency group its load time is taken again within the minute.
                SPMonitoredPage page = api.GetPageOverview(view.PageId).page;
                // The page is moved to the High group through the service's API, not through the
                // window.
                page.PageLoadSchedulingGroup = (int)SchedulingGroup.High;
                api.EditPage(page);
                DateTime edited = DateTime.UtcNow;
                // Waits up to 150 seconds for a successful load recorded after the edit. The query
                // window ends one minute ahead to allow for clock edges.
                Until(() => api.GetPageStatsOverTime(view.PageId, edited, DateTime.UtcNow.AddMinutes(1)).Any(s => s.PageLoadSucceeded), 150);

                Assert.True(main.SelectNode("report:" + ReportTypes.TopPages));
                TopPages report = Descendants(main.CurrentView).OfType<TopPages>().Single();
                // RunReport(true) starts the report; the wait of up to 30 seconds allows for it to
                // reach the Rendered state.
                report.RunReport(true);
                Until(() => report.State == ReportControl.UIState.Rendered, 30);
                DataView ranked = (DataView)Descendants(report).OfType<DataGridView>().Single().DataSource;
                // The report's grid is bound to a DataView. A matching row has this address,
                // ListID 2 and a positive load time.
                Assert.Contains(ranked.Cast<DataRowView>(), row => (string)row["PageURL"] == url && (int)row["ListID"] == 2 && (float)row["LoadTime"] > 0);
            }
        }

        [Fact]
        public void APageHoldingTheWebPartShowsItsControlsAndWebPartsAfterEachAnalysis()
        {
            using (Addresses(pages.PageUrl))
            using (Form_Main main = ConsoleWindow.Open(service))
            {
                View_MonitoredPage view = AddPage(main);
                ListView controls = null;
                // Each check refreshes the view, clicks Component Analysis and then Details, and
                // re-reads the details list into controls. It is done once the list has rows.
                Func<bool> analysed = () =>
                {
                    view.RefreshView();
                    Descendants(view).OfType<Button>().Single(b => b.Text == "Component Analysis").PerformClick();
                    Descendants(view).OfType<Button>().Single(b => b.Text == "Details").PerformClick();
                    controls = Descendants(view).OfType<PageDetailsView>().Single().Controls.OfType<ListView>().Single();
                    return controls.Items.Count > 0;
                };
                Until(analysed, 60);

                // Each row becomes the texts of its subitems, with column 0 the name, 2 the kind,
                // 4 the quality and 5 a number.
                string[][] rows = controls.Items.Cast<ListViewItem>().Select(i => i.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text).ToArray()).ToArray();
                Assert.Contains(rows, r => r[0] == "Announcements" && r[2] == "WebPart" && r[4] == "Good" && int.Parse(r[5]) > 0);
                Assert.Contains(rows, r => r[0] == "logo.gif" && r[2] == "HtmlControl");
                Assert.Contains(rows, r => r[2] == "WebControl");

                // The page is analysed again when its user asks for it.
                int analyses = service.Remote<ServiceEngineRemoteControl2>().GetPageDetailStatsForServer(ServiceWithLocalFarm.Server, view.PageId, 100).Count;
                main.CollectPageDetailsNow(ServiceWithLocalFarm.Farm);
                // Waits until the service has stored at least one more analysis.
                Until(() => service.Remote<ServiceEngineRemoteControl2>().GetPageDetailStatsForServer(ServiceWithLocalFarm.Server, view.PageId, 100).Count > analyses, 60);
                // The view is then re-read until its list has rows again.
                Until(analysed, 10);
                Assert.Contains(controls.Items.Cast<ListViewItem>(), i => i.Text == "Announcements");
            }
        }

        [Fact]
        public void AnUnreachablePageShowsItsFailedLoadsAndAnEmptyAddressAddsNoPage()
        {
            // Port 0 lets the system pick a free loopback port. Stopping the listener leaves
            // nothing listening there, so loads of the address fail.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            string url = string.Format("http://localhost:{0}/down.aspx", ((IPEndPoint)probe.LocalEndpoint).Port);
            probe.Stop();
            ServiceEngineRemoteControl2 api = service.Remote<ServiceEngineRemoteControl2>();
            // The first prompt gets the unreachable address and the second an empty one.
            using (Dialogs dialogs = Addresses(url, ""))
            using (Form_Main main = ConsoleWindow.Open(service))
            {
                View_MonitoredPage view = AddPage(main);
                Assert.Equal("Failed", LoadTime(view));
                // A failed load raises a Critical alert on the page-responsiveness metric.
                Assert.Contains(api.GetPageOverview(view.PageId).currentAlerts,
                                a => a.Metric == (int)CoreGlobals.PerformanceMetricNames.PageResponsiveness && a.Severity == CoreGlobals.MonitoredStateFlags.Critical);

                int count = api.GetPagesForFarm(ServiceWithLocalFarm.Farm).Count;
                // An empty address adds no page, and the window keeps showing the page view from
                // before.
                main.AddPage(true);
                Assert.Equal(count, api.GetPagesForFarm(ServiceWithLocalFarm.Farm).Count);
                Assert.Same(view, main.CurrentView);
                // Both Add Page calls prompted once each.
                Assert.Equal(new[] { "Form_TextPrompt", "Form_TextPrompt" }, dialogs.Opened.Where(n => n != "Form_Welcome"));
            }
        }

        [Fact]
        public void AComponentsRenderTimeAndSizeAreReadInTheUnitsTheJobStoresThem()
        {
            // A page the jobs leave alone, with an analysis as the job stores one: seconds and KB.
            ServiceEngineRemoteControl2 api = service.Remote<ServiceEngineRemoteControl2>();
            // The page is added through the API, and its new id is kept.
            int page = api.AddPage(ServiceWithLocalFarm.Farm, "http://localhost/stored.aspx", "Stored", false, false, true, false, 2, 2, null).SPMonitoredPageID;
            using (SqlConnection connection = service.Repository.Connect())
            {
                // The procedure returns the new analysis's id, which each component row below
                // refers to.
                SqlCommand stats = new SqlCommand("p_InsertPageDetailStats", connection) { CommandType = CommandType.StoredProcedure };
                stats.Parameters.AddWithValue("@SPMonitoredPageID", page);
                stats.Parameters.AddWithValue("@SPServerID", ServiceWithLocalFarm.Server);
                stats.Parameters.AddWithValue("@UTCCollectionDateTime", DateTime.UtcNow.AddMinutes(-1));
                int id = (int)stats.ExecuteScalar();
                // "fair" renders in 0.7 s with 2.0 KB, and "poor" renders in 1.5 s with 1.0 KB.
                foreach (object[] part in new[] { new object[] { "fair", 0.7, 2.0 }, new object[] { "poor", 1.5, 1.0 } })
                {
                    SqlCommand webPart = new SqlCommand("p_InsertPageDetailWebPart", connection) { CommandType = CommandType.StoredProcedure };
                    webPart.Parameters.AddWithValue("@SPDetailStatsID", id);
                    webPart.Parameters.AddWithValue("@ControlName", part[0]);
                    webPart.Parameters.AddWithValue("@RenderTime", part[1]);
                    webPart.Parameters.AddWithValue("@ObjectSize", part[2]);
                    webPart.ExecuteNonQuery();
                }
            }

            // The page's web front end counts them as slow and very slow (500 and 1000 ms) ...
            SPServerPageOverview server = api.GetPageOverview(page).serversForPage.Single();
            // 0.7 s is 700 ms, between the two thresholds, so it counts as a warning. 1.5 s is
            // 1500 ms, over 1000 ms, so it counts as critical.
            Assert.Equal(1, server.warningWebParts);
            Assert.Equal(1, server.criticalWebParts);

            // ... and its component analysis lists them so.
            Globals.collectionServiceHost = "localhost";
            Globals.collectionServicePort = service.Port;
            PerformanceData data = new PerformanceData();
            // The 20 is passed as the last argument of the overview request.
            data.LoadData(api.GetPageDetailOverviewForServer(ServiceWithLocalFarm.Server, page, 20));
            ControlData fair = data.Controls.Single(c => c.name == "fair");
            Assert.Equal(0.7f, fair.renderTimeInSec);
            Assert.Equal(CoreGlobals.RenderQuality.Fair, fair.renderQuality);
            // 2.0 KB is read as 2.0 × 1024 = 2048 bytes.
            Assert.Equal(2048f, fair.objectSizeInBytes);
            Assert.Equal(CoreGlobals.RenderQuality.Poor, data.Controls.Single(c => c.name == "poor").renderQuality);
        }
    }
}
