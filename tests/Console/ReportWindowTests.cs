using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Melretro.SharePoint.DiagnosticManager.CoreServices;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Objects;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Service;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers;
using Melretro.SharePoint.DiagnosticManager.ManagementConsole;
using Tests.Service;
using Xunit;
using static Tests.Console.ConsoleWindow;

namespace Tests.Console
{
    /// <summary>
    /// The farm of ServiceWithFarm with what the jobs store about it, stored as they store it
    /// (RepositoryHelper, in this process, on the service's repository), since they cannot gather
    /// it here: the content job's statistics of the farm, web application, content database, site
    /// collection and site, a month ago and now, and its alert on the web application; the web
    /// application's content database as the topology job finds it; a SQL Server with its
    /// instance and the processor and free memory samples of WFE1, as the server job stores them.
    /// </summary>
    public class ServiceWithContent : ServiceWithFarm
    {
        public ServiceWithContent()
        {
            Repository.AsRepository(() =>
            {
                DateTime now = DateTime.UtcNow;
                string db = Guid.NewGuid().ToString();
                RepositoryHelper.InsertSPWebAppContentDB(new SPWebAppContentDB { WebAppID = "wa1", DBGuid = db, DBName = "WSS_Content", Server = "SQL1", Size = 4096, LogSize = 1024, WarningSiteCount = 9000, MaxSiteCount = 15000, CurrentSiteCount = 1, StartDate = now.AddDays(-60) });
                Run("p_AddSPMonitoredServer", "@SPFarmID", Farm, "@ServerName", "SQL1", "@UsedAsSQLHost", true);
                RepositoryHelper.AddSPSQLInstance(new SPSQLInstance { SPServerID = Server + 1, UTCCollectionDateTime = now, SqlInstance = "SQL1", SqlVersion = "10.50.1600" });
                SPSiteCollection sc = RepositoryHelper.GetSPSiteCollections("wa1")[0];
                sc.DBGuid = db;
                sc.DBName = "WSS_Content";
                sc.Created = now.AddDays(-60);
                SPSite site = new SPSite();
                foreach (DateTime when in new[] { now.AddDays(-31), now })
                {
                    long size = when == now ? 3000 : 1000;
                    RepositoryHelper.InsertSPSiteCollectionStats(new SPSiteCollectionStats { SCID = sc.SCID, SiteCollectionGUID = sc.SiteCollectionGUID, UTCCollectionDateTime = when, SiteCount = 1, ListCount = 4, ListItemCount = 20, LibraryCount = 2, DocumentCount = 10, DocumentSize = size, VersionCount = 3, VersionSize = 500 });
                    sc.SiteCount = 1; sc.ListCount = 4; sc.ListItemCount = 20; sc.LibraryCount = 2; sc.DocumentCount = 10; sc.DocumentSize = size; sc.VersionCount = 3; sc.VersionSize = 500;
                    RepositoryHelper.AddSPSiteCollection(sc);
                    site = RepositoryHelper.AddSPSite(new SPSite { SPSiteID = site.SPSiteID, WebAppID = "wa1", SiteURL = "http://localhost/sites/a", SCID = sc.SCID, Name = "Team A", Title = "Team A", SharePointSiteID = "s1", CreatedUTC = sc.Created, ListCount = 4, ListItemCount = 20, LibraryCount = 2, TotalFileCount = 10, TotalDocumentCount = 10, TotalDocumentSize = size, TotalVersionCount = 3, TotalVersionSize = 500 });
                    RepositoryHelper.InsertSiteStatistic(new SPSiteStatistic { SPSiteID = site.SPSiteID, UTCCollectionDateTime = when, ListCount = 4, ListItemCount = 20, LibraryCount = 2, TotalFileCount = 10, TotalDocumentCount = 10, TotalDocumentSize = size, TotalVersionCount = 3, TotalVersionSize = 500 });
                    RepositoryHelper.InsertSPWebAppCDBStats(new SPWebAppCDBStats { WebAppID = "wa1", UTCCollectionDateTime = when, DBGuid = db, Size = 4096, LogSize = 1024, WarningSiteCount = 9000, MaxSiteCount = 15000 });
                    RepositoryHelper.InsertSPWebAppStats(new SPWebAppStats { WebAppID = "wa1", UTCCollectionDateTime = when, SiteCollectionCount = 1, ManagedPathCount = 2, CDBCount = 1, CDBSizeSum = 5120, DocumentSizeSum = size, VersionSizeSum = 500 });
                    SPWebApplication webApp = RepositoryHelper.GetSPWebApplications(Farm)[0];
                    webApp.Created = sc.Created; webApp.CDBCount = 1; webApp.CDBSizeSum = 5120; webApp.DocumentSizeSum = size; webApp.VersionSizeSum = 500;
                    RepositoryHelper.AddSPWebApplication(webApp);
                    RepositoryHelper.InsertSPFarmStats(new SPFarmStats { SPFarmID = Farm, UTCCollectionDateTime = when, ContentDBCount = 1, ConfigDBName = "SharePoint_Config", ConfigDBServer = "SQL1", WebApplicationCount = 1, WebApplicationsTotalSize = 5120, WebApplicationsTotalDocSize = size, WebApplicationsTotalVersionSize = 500, WebAppsTotalManagedPaths = 2 });
                    RepositoryHelper.InsertSPOSWMIStats(new DynamicCounter { SPServerID = Server, UTCCollectionDateTime = when, Metric = 31003, Instance = "_Total", Cooked = 40, AlreadyCooked = true, DoInsert = true });
                    RepositoryHelper.InsertSPOSWMIStats(new DynamicCounter { SPServerID = Server, UTCCollectionDateTime = when, Metric = 31023, Cooked = 2048, AlreadyCooked = true, DoInsert = true });
                }
                RepositoryHelper.AddSPAlert(new SPAlert { SPFarmID = Farm, WebAppID = "wa1", Metric = (int)AlertCatalog.AlertIDs.idWebAppContentProblem, UTCOccurrenceDateTime = now, Severity = CoreGlobals.MonitoredStateFlags.Warning, StateEvent = CoreGlobals.StateEvent.OK_WARNING, Value = 1, Heading = "Web application content", Message = "The sites of Intranet could not be read." });
            });
        }
    }

    /// <summary>
    /// The report nodes of the console's tree, and a custom report made through the service, against
    /// the collection service on the stand-in with a farm and its content in the repository.
    /// </summary>
    [Collection("Console windows")]
    public class ReportWindowTests : IClassFixture<ServiceWithContent>
    {
        /// <summary>What a filter list offers from the repository (farm, server, page, web application, site collection) or a period.</summary>
        private static readonly string[] Offered = { "Farm", "WFE1", "Home page", "Intranet", "/sites/a", "Last 30 Days" };
        private readonly ServiceWithContent service;

        public ReportWindowTests(ServiceWithContent service)
        {
            this.service = service;
        }

        [Fact]
        public void EachReportOpensWithItsFiltersFromTheRepositoryAndRendersItsDataSets()
        {
            using (new Dialogs())
            using (Form_Main main = ConsoleWindow.Open(service))
            {
                foreach (ReportTypes type in new[] { ReportTypes.ActiveAlerts, ReportTypes.AlertHistoryFarm, ReportTypes.FarmSummary, ReportTypes.AlertHistory,
                    ReportTypes.AlertHistoryPages, ReportTypes.AlertHistoryContentSummary, ReportTypes.WebApplicationSummary, ReportTypes.ContentDatabaseSummary,
                    ReportTypes.TopWebApplications, ReportTypes.TopSiteCollections, ReportTypes.TopSites })
                {
                    main.SelectNode("report:" + type);
                    ReportControl report = ((View_Reports)main.CurrentView).Controls[0].Controls.OfType<ReportControl>().Single();
                    Choose(report, "Intranet");
                    List<ComboBox> filters = Descendants(report).OfType<ComboBox>().Where(c => c.Visible).ToList();
                    Assert.All(filters, f => Assert.Contains(f.Items.Cast<object>(), i => Offered.Contains(i.ToString())));
                    Assert.Contains(filters, f => f.Items.Cast<object>().Any(i => i.ToString() == "Farm"));

                    // "<All Farms>" is chosen as the report opens; a report of one farm needs it chosen.
                    string message;
                    if (!report.CanRunReport(out message))
                        Choose(report, "Farm");
                    Assert.Equal(ReportControl.UIState.Rendered, Run(report));
                    List<DataGridView> dataSets = Descendants(report).OfType<DataGridView>().ToList();
                    Assert.NotEmpty(dataSets);
                    Assert.All(dataSets, d => Assert.NotEqual(0, d.Rows.Count));
                }
            }
        }

        [Fact]
        public void ACustomReportCreatedThroughTheServiceShowsInTheTreeAndRendersItsMetrics()
        {
            ServiceEngineRemoteControl2 api = service.Remote<ServiceEngineRemoteControl2>();
            using (new Dialogs())
            using (Form_Main main = ConsoleWindow.Open(service))
            {
                SPCustomReport created = api.AddCustomReport("Server use");
                api.UpdateCustomReportMetrics(created.ReportID, new List<SPCustomReportMetric>
                {
                    new SPCustomReportMetric { Metric = 31003, Order = 1 }, new SPCustomReportMetric { Metric = 31023, Order = 2 },
                });
                main.RefreshAll();

                Assert.True(main.SelectNode("custom:" + created.ReportID));
                Assert.Equal(DateTime.UtcNow.Date, created.CreatedDateTime.Date);
                Assert.Contains(ConsoleWindow.Texts(main.CurrentView), t => t.Contains("Server use"));
                MetricSummaryCustomReport report = ((View_Reports)main.CurrentView).Controls[0].Controls.OfType<MetricSummaryCustomReport>().Single();
                Choose(report, "WFE1");
                Assert.Equal(ReportControl.UIState.Rendered, Run(report));
                Assert.Equal(new[] { "spCPUSummary", "metric31003DataSource", "metric31023DataSource" }, ViewerLabels(report).Skip(2));
                Assert.Equal(new[] { 2, 1, 1 }, Descendants(report).OfType<DataGridView>().Select(d => d.Rows.Count));
                // The free memory chart's axis reaches past its samples of 2048.
                Assert.Contains("max31023: 3000", ViewerLabels(report).ElementAt(1));

                // A second report of that name is refused, and the first keeps its metrics.
                Assert.ThrowsAny<Exception>(() => api.AddCustomReport("Server use"));
                Assert.Equal(2, api.GetCustomReportMetrics(created.ReportID).Count);
            }
        }

        [Fact]
        public void TheContentReportsOfFarmZeroHoldEveryFarmsContentAndOfAnotherFarmNoneOfIt()
        {
            ServiceEngineRemoteControl2 api = service.Remote<ServiceEngineRemoteControl2>();
            System.Data.DataSet largest, fastest;
            foreach (int farm in new[] { 0, 99 })
            {
                int rows = farm == 0 ? 1 : 0;
                api.Report_TopWebApplications(farm, 10, out largest, out fastest);
                Assert.Equal(new[] { rows, rows }, new[] { largest, fastest }.Select(d => d.Tables[0].Rows.Count));
                api.Report_TopSiteCollections(farm, "", 10, out largest, out fastest);
                Assert.Equal(new[] { rows, rows }, new[] { largest, fastest }.Select(d => d.Tables[0].Rows.Count));
                api.Report_TopSites(farm, "", 0, 10, out largest, out fastest);
                Assert.Equal(farm == 0, largest.Tables[0].Rows.Count > 0 && fastest.Tables[0].Rows.Count > 0);
                Assert.Equal(rows, api.Report_WebApplicationSummary(farm, "wa1", DateTime.UtcNow).Tables[0].Rows.Count);
            }
            // Growth is from the size of a month ago, 1000, to today's 3000.
            api.Report_TopWebApplications(0, 10, out largest, out fastest);
            Assert.Equal(200m, fastest.Tables[0].Rows[0]["SizeGrowth"]);
        }

        /// <summary>Runs the report as its Run Report button does and waits for the worker's result to show.</summary>
        private static ReportControl.UIState Run(ReportControl report)
        {
            report.State = ReportControl.UIState.ParmsNeeded;
            Descendants(report).OfType<Button>().Single(b => b.Text == "Run Report").PerformClick();
            DateTime until = DateTime.UtcNow.AddSeconds(30);
            while (report.State != ReportControl.UIState.Rendered && DateTime.UtcNow < until)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(20);
            }
            return report.State;
        }

        /// <summary>Chooses the entry of the text in each filter list that offers it.</summary>
        private static void Choose(Control report, string text)
        {
            foreach (ComboBox combo in Descendants(report).OfType<ComboBox>().Where(c => c.Visible))
            {
                object item = combo.Items.Cast<object>().FirstOrDefault(i => i.ToString() == text);
                if (item != null)
                    combo.SelectedItem = item;
            }
        }

        /// <summary>The viewer's lines: the report's name, its parameters, then the name of each data set.</summary>
        private static IEnumerable<string> ViewerLabels(Control report)
        {
            return Descendants(report).OfType<Label>().Where(l => l.Parent is FlowLayoutPanel).Select(l => l.Text);
        }
    }
}
