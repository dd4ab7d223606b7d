/*
 * Drives the console's main window inside the test process against a running collection service,
 * and checks what the window shows and which dialogs it opens. A Dialogs timer polls the process's
 * open forms every 50 ms. It records each modal form's type name the first time it sees it, then
 * either runs the answer registered for that name once or closes the form, so that calls which
 * show modal dialogs can return. ConsoleWindow.Open sets the console's trace log, host and port
 * globals and shows a Form_Main. The tests then select tree nodes by key, navigate, refresh and
 * call commands, and assert on CurrentView, ServiceError and the texts of the view's controls.
 * Tests that change other globals put them back in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Objects;
using Melretro.SharePoint.DiagnosticManager.ManagementConsole;
using Melretro.SharePoint.DiagnosticManager.ManagementConsole.Controls;
using Melretro.SharePoint.DiagnosticManager.ManagementConsole.Views.FarmView;
using Melretro.SharePoint.DiagnosticManager.ManagementConsole.Views.ServerView;
using Tests.Service;
using Xunit;
using static Tests.Console.ConsoleWindow;

namespace Tests.Console
{
    /// <summary>
    /// Answers the dialogs a window opens, as its user would: each modal form is recorded by its
    /// type name and handed once to the answer given for its type; any other is closed, again
    /// until it has gone (a dialog still loading lets a close pass).
    /// </summary>
    internal sealed class Dialogs : IDisposable
    {
        /// <summary>
        /// A Windows Forms timer raises Tick on the thread that created it, and only while that
        /// thread pumps messages. A modal dialog's own message loop counts, so ticks keep firing
        /// while a ShowDialog call is blocked.
        /// </summary>
        private readonly Timer timer = new Timer { Interval = 50 };
        /// <summary>
        /// Forms are added here and never removed. A dialog that stays open across many ticks is
        /// therefore listed and answered once.
        /// </summary>
        private readonly HashSet<Form> seen = new HashSet<Form>();
        /// <summary>
        /// The key is the runtime type name without its namespace. A later Answer for the same name
        /// replaces the earlier one.
        /// </summary>
        private readonly Dictionary<string, Action<Form>> answers = new Dictionary<string, Action<Form>>();
        /// <summary>
        /// Type names in the order first seen. A name repeats when separate instances of one form
        /// type open, as with the welcome at each start.
        /// </summary>
        public readonly List<string> Opened = new List<string>();

        public Dialogs()
        {
            timer.Tick += (s, e) =>
            {
                // Only the last matching form in Application.OpenForms is handled on each tick.
                // InvokeRequired excludes forms whose handles belong to another thread.
                Form form = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal && f.Visible && !f.InvokeRequired);
                if (form == null)
                    return;
                string name = form.GetType().Name;
                Action<Form> answer;
                // HashSet.Add returns true only for a form not seen before.
                bool first = seen.Add(form);
                if (first)
                    Opened.Add(name);
                // A form with an answer is left entirely to that answer, so an answer that does
                // not close its form leaves it open. Any other form gets a close posted on every
                // tick until it is no longer open.
                if (answers.TryGetValue(name, out answer))
                {
                    if (first)
                        form.BeginInvoke(answer, form);
                }
                else
                    form.BeginInvoke(new MethodInvoker(form.Close));
            };
            // Polling starts at construction, so a Dialogs must exist before the call that shows a
            // dialog.
            timer.Start();
        }

        /// <summary>
        /// Returns the same instance, so answers can be chained onto the constructor inside a using
        /// statement.
        /// </summary>
        public Dialogs Answer(string formType, Action<Form> answer)
        {
            answers[formType] = answer;
            return this;
        }

        public void Dispose()
        {
            // After disposal no dialog is recorded, answered or closed.
            timer.Dispose();
        }
    }

    /// <summary>
    /// The tests that open console windows and dialogs or change the console's globals: one at a
    /// time and with no other test running, since dialogs are found among the process's open forms.
    /// </summary>
    [CollectionDefinition("Console windows", DisableParallelization = true)]
    public class ConsoleWindows
    {
    }

    /// <summary>
    /// The collection service on the SQL Server stand-in, with a farm in its repository: its server
    /// WFE1, its web application wa1 with a site collection, and a page. The farm goes in through
    /// its procedure (adding it from the console first asks its server over WMI, which Mono lacks);
    /// the rest as the service's jobs and commands store it.
    /// </summary>
    public class ServiceWithFarm : ServiceOnRepository
    {
        /// <summary>
        /// The ids the tests use in node keys such as "farm:1", "server:1" and "page:1". Only the
        /// farm's id is checked here, on a fresh repository.
        /// </summary>
        public const int Farm = 1, Server = 1, Page = 1, SiteCollection = 1;

        public ServiceWithFarm()
        {
            // AddFarm returns the new farm's id. If it is not 1, every node key built from these
            // constants would miss.
            Assert.Equal(Farm, AddFarm("Farm"));
            // The server is registered as both a web front end host and a SharePoint server of
            // farm 1.
            Run("p_AddSPMonitoredServer", "@SPFarmID", Farm, "@ServerName", "WFE1", "@UsedAsWFEHost", true, "@UsedAsSPServer", true);
            Run("p_AddSPWebApplication", "@SPFarmID", Farm, "@WebAppID", "wa1", "@WebAppName", "Intranet", "@RootURL", "http://localhost/");
            // A new GUID on each construction, so the site collection's key differs from run to
            // run.
            Run("p_AddSPSiteCollection", "@SiteCollectionGUID", Guid.NewGuid().ToString(), "@WebAppID", "wa1", "@URL", "/sites/a");
            // The page is added through the service's remote control interface, which is the same
            // interface a console uses.
            Remote<Melretro.SharePoint.DiagnosticManager.CoreServices.Service.ServiceEngineRemoteControl2>()
                .AddPage(Farm, "http://localhost/", "Home page", true, false, true, false, 2, 2, null);
        }
    }

    /// <summary>
    /// Imported with using static by the test classes, so Descendants can be called without a
    /// prefix.
    /// </summary>
    internal static class ConsoleWindow
    {
        /// <summary>The main window as its user opens it, on the service given.</summary>
        public static Form_Main Open(RunningService service)
        {
            // The logger is created only on the first call and kept for every later window in the
            // process.
            if (Globals.TraceLog == null)
                Globals.TraceLog = BBS.TracerX.Logger.GetLogger("Tests.Console");
            Form_Main main = new Form_Main();
            // Host and port are process-wide globals, set after the window is built but before it
            // is shown. Showing the window therefore connects to this service, and the last call
            // to Open sets the address for every open window.
            Globals.collectionServiceHost = "localhost";
            Globals.collectionServicePort = service.Port;
            // Show returns at once, unlike ShowDialog. The caller owns the window and disposes it.
            main.Show();
            return main;
        }

        /// <summary>The controls a control holds, at every depth.</summary>
        public static IEnumerable<Control> Descendants(Control control)
        {
            // Depth first: each child comes before its own descendants, then its next sibling.
            foreach (Control child in control.Controls)
            {
                yield return child;
                foreach (Control descendant in Descendants(child))
                    yield return descendant;
            }
        }

        /// <summary>
        /// The control's own Text comes first, then every descendant's in the same depth-first
        /// order. One test still guards against a null text.
        /// </summary>
        public static IEnumerable<string> Texts(Control control)
        {
            yield return control.Text;
            foreach (Control child in control.Controls)
                foreach (string text in Texts(child))
                    yield return text;
        }
    }

    /// <summary>The main window against the collection service with no SQL Server: it shows the error the service returns.</summary>
    [Collection("Console windows")]
    public class MainWindowWithoutRepositoryTests : IClassFixture<RunningService>
    {
        /// <summary>
        /// One RunningService is shared by every test in this class.
        /// </summary>
        private readonly RunningService service;

        public MainWindowWithoutRepositoryTests(RunningService service)
        {
            this.service = service;
        }

        [Fact]
        public void TheWindowConnectsAndItsHomeViewShowsTheErrorTheServiceReturns()
        {
            // The Dialogs is created before the window, so a dialog shown while the window opens
            // is still recorded.
            using (Dialogs dialogs = new Dialogs())
            using (Form_Main main = ConsoleWindow.Open(service))
            {
                Assert.IsType<View_Home>(main.CurrentView);
                // With no repository the service's error is passed through as ServiceError. Its
                // text also appears in the home view.
                Assert.StartsWith("Service Engine Scheduler", main.ServiceError);
                Assert.Contains(ConsoleWindow.Texts(main.CurrentView), t => t != null && t.Contains("Service Engine Scheduler"));
                Assert.Contains(ConsoleWindow.Texts(main.CurrentView), t => t.StartsWith("Collection service at tcp://localhost:" + service.Port));
                // Not even the welcome opens here, unlike every start against a repository.
                Assert.Empty(dialogs.Opened);
            }
        }
    }

    /// <summary>
    /// The main window as its user has it, against the collection service started on loopback on
    /// the SQL Server stand-in, with a farm in its repository.
    /// </summary>
    [Collection("Console windows")]
    public class MainWindowTests : IClassFixture<ServiceWithFarm>
    {
        /// <summary>
        /// One ServiceWithFarm, and so one repository with its farm, is shared by all tests of this
        /// class.
        /// </summary>
        private readonly ServiceWithFarm service;

        public MainWindowTests(ServiceWithFarm service)
        {
            this.service = service;
        }

        private Form_Main OpenMainWindow()
        {
            return ConsoleWindow.Open(service);
        }

        /// <summary>
        /// Shorthand for ConsoleWindow.Texts within this class.
        /// </summary>
        private static IEnumerable<string> Texts(Control control)
        {
            return ConsoleWindow.Texts(control);
        }

        /// <summary>The dialogs opened, but for the welcome to the trial at each start.</summary>
        private static List<string> Dialogs(Dialogs dialogs)
        {
            // Removes every Form_Welcome entry and keeps the rest in order.
            return dialogs.Opened.Where(n => n != "Form_Welcome").ToList();
        }

        [Fact]
        public void TheTreeShowsTheFarmOfTheRepositoryAfterARefreshAndARestartOfTheConsole()
        {
            // One Dialogs spans both windows, so Opened records the dialogs of both starts.
            using (Dialogs dialogs = new Dialogs())
            {
                using (Form_Main main = OpenMainWindow())
                {
                    Assert.Null(main.ServiceError);
                    // Each assertion checks that SelectNode found and selected the node for that
                    // key.
                    Assert.True(main.SelectNode("farm:1"));
                    Assert.True(main.SelectNode("farm:1/pages"));
                    Assert.True(main.SelectNode("content:1"));
                    // RefreshAll rebuilds what the window shows. The keys selected afterwards must
                    // still resolve.
                    main.RefreshAll();
                    Assert.True(main.SelectNode("farm:1/pages"));
                    Assert.True(main.SelectNode("page:1"));
                }
                // A second Form_Main stands for a restart. Its tree is loaded afresh from the
                // repository.
                using (Form_Main main = OpenMainWindow())
                {
                    Assert.True(main.SelectNode("farm:1"));
                    Assert.True(main.SelectNode("server:1"));
                    Assert.True(main.SelectNode("webapp:wa1"));
                }
                // The repository's licence is the trial the service made: each start welcomes to it.
                Assert.Equal(new[] { "Form_Welcome", "Form_Welcome" }, dialogs.Opened);
            }
        }

        [Fact]
        public void WithoutTheServiceTheWindowStaysUsableAndRefreshConnectsOnceItAnswers()
        {
            using (new Dialogs())
            using (Form_Main main = OpenMainWindow())
            {
                // Port 1 is a port where this service does not listen. Only the next RefreshAll
                // uses the new value.
                Globals.collectionServicePort = 1;
                main.RefreshAll();
                Assert.NotNull(main.ServiceError);
                Assert.Contains(Texts(main.CurrentView), t => t.StartsWith("Unable to read the data from the collection service"));
                // A node that needs no service data can still be selected, but the farm's node is
                // gone from the tree.
                Assert.True(main.SelectNode("alerts"));
                Assert.False(main.SelectNode("farm:1"));

                // Putting the port back and refreshing reconnects the same window, with no restart
                // needed.
                Globals.collectionServicePort = service.Port;
                main.RefreshAll();
                Assert.Null(main.ServiceError);
                Assert.True(main.SelectNode("farm:1"));
                // The result is ignored. Only the home view's text is checked.
                main.SelectNode("home");
                Assert.Contains(Texts(main.CurrentView), t => t.StartsWith("Collection service at tcp://localhost:" + service.Port));
            }
        }

        [Fact]
        public void FarmNodesShowTheFarmViewWithTheTabsOfWhatTheyHold()
        {
            using (Dialogs dialogs = new Dialogs())
            using (Form_Main main = OpenMainWindow())
            {
                // The farm view is created when farm:1 is selected and opens on its overview tab.
                main.SelectNode("farm:1");
                FarmView farm = Assert.IsType<FarmView>(main.CurrentView);
                Assert.IsType<FarmTab_Overview>(farm.CurrentTab);
                main.SelectNode("farm:1/pages");
                // The pages node switches the tab of the same FarmView instance rather than
                // creating a new view.
                Assert.Same(farm, main.CurrentView);
                Assert.IsType<FarmTab_Pages>(farm.CurrentTab);
                // The tab opens on area 0.
                Assert.Equal(0, farm.CurrentTab.CurrentArea);
                main.SelectNode("content:1");
                // The view is cast again rather than reusing farm, since these assertions do not
                // require the same instance.
                Assert.True(((FarmView)main.CurrentView).isFarmContentView);
                Assert.IsType<FarmTab_Content>(((FarmView)main.CurrentView).CurrentTab);
                main.SelectNode("webapp:wa1");
                Assert.IsType<WebAppTab_Content>(((FarmView)main.CurrentView).CurrentTab);
                main.SelectNode("sc:1");
                Assert.IsType<SiteCollectionTab_Content>(((FarmView)main.CurrentView).CurrentTab);
                Assert.Empty(Dialogs(dialogs));
            }
        }

        [Fact]
        public void ServerNodesShowTheServerViewAndEachOfItsAreas()
        {
            using (Dialogs dialogs = new Dialogs())
            using (Form_Main main = OpenMainWindow())
            {
                main.SelectNode("server:1");
                ServerView server = Assert.IsType<ServerView>(main.CurrentView);
                // Every value of ServerView.Tab is visited. The node key is "server:1/" followed
                // by the lower-cased enum name, so each name must match a node key.
                foreach (ServerView.Tab tab in Enum.GetValues(typeof(ServerView.Tab)))
                {
                    main.SelectNode("server:1/" + tab.ToString().ToLower());
                    Assert.Same(server, main.CurrentView);
                    // Shows each area index from 0 to AreaViews.Length - 1 and checks that
                    // CurrentArea follows.
                    for (int area = 0; area < server.CurrentTab.AreaViews.Length; area++)
                    {
                        server.CurrentTab.ShowAreaView(area);
                        Assert.Equal(area, server.CurrentTab.CurrentArea);
                    }
                }
                // The tab left selected is the one for the enum's last value, which is expected to
                // be the Pages tab.
                Assert.IsType<ServerTab_Pages>(server.CurrentTab);
                Assert.Empty(Dialogs(dialogs));
            }
        }

        [Fact]
        public void APageNodeShowsTheMonitoredPageAndRemembersIt()
        {
            using (Dialogs dialogs = new Dialogs())
            using (Form_Main main = OpenMainWindow())
            {
                // The page is shown by its id directly, not through tree selection.
                main.ShowPageNode(1);

                View_MonitoredPage page = Assert.IsType<View_MonitoredPage>(main.CurrentView);
                Assert.Equal(1, page.PageId);
                // The page just shown is first in the recently used pages list.
                Assert.Equal(1, Globals.PageMruList.PageIds[0]);
                Assert.Empty(Dialogs(dialogs));
            }
        }

        /// <summary>
        /// Each case pairs a report type with the control class expected for it. CPUSummary is
        /// shown by CannedCustomReport.
        /// </summary>
        [Theory]
        [InlineData(ReportTypes.ActiveAlerts, typeof(ActiveAlerts))]
        [InlineData(ReportTypes.AlertHistory, typeof(AlertHistory))]
        [InlineData(ReportTypes.AlertHistoryFarm, typeof(AlertHistoryFarm))]
        [InlineData(ReportTypes.AlertHistoryPages, typeof(AlertHistoryPages))]
        [InlineData(ReportTypes.AlertHistoryContentSummary, typeof(AlertHistoryContentSummary))]
        [InlineData(ReportTypes.FarmSummary, typeof(FarmSummary))]
        [InlineData(ReportTypes.WebApplicationSummary, typeof(WebApplicationSummary))]
        [InlineData(ReportTypes.ContentDatabaseSummary, typeof(ContentDatabaseSummary))]
        [InlineData(ReportTypes.SQLServerInventoryReport, typeof(SQLServerInventory))]
        [InlineData(ReportTypes.TopPages, typeof(TopPages))]
        [InlineData(ReportTypes.TopSites, typeof(TopSites))]
        [InlineData(ReportTypes.TopSiteCollections, typeof(TopSiteCollections))]
        [InlineData(ReportTypes.TopWebApplications, typeof(TopWebApplications))]
        [InlineData(ReportTypes.CPUSummary, typeof(CannedCustomReport))]
        public void AReportNodeShowsTheReportsViewWithItsReport(ReportTypes type, Type control)
        {
            using (Dialogs dialogs = new Dialogs())
            using (Form_Main main = OpenMainWindow())
            {
                // The report node's key is "report:" followed by the enum value's name.
                Assert.True(main.SelectNode("report:" + type));

                View_Reports view = Assert.IsType<View_Reports>(main.CurrentView);
                // The report control is a direct child of the view's first control. Single fails
                // if there is none or more than one.
                ReportControl report = view.Controls[0].Controls.OfType<ReportControl>().Single();
                // IsAssignableFrom also accepts a subclass of the expected control type.
                Assert.IsAssignableFrom(control, report);
                Assert.Equal(type, report.ReportType);
            }
        }

        [Fact]
        public void ACustomReportNodeShowsTheMetricSummaryReportOfThatReport()
        {
            using (new Dialogs())
            using (Form_Main main = OpenMainWindow())
            {
                // The node is added to the window directly with id 9, which gives it the key
                // "custom:9".
                main.AddCustomReportNode(new SPCustomReport { ReportID = 9, ReportName = "Mine" });

                main.SelectNode("custom:9");

                View_Reports view = Assert.IsType<View_Reports>(main.CurrentView);
                MetricSummaryCustomReport report = view.Controls[0].Controls.OfType<MetricSummaryCustomReport>().Single();
                Assert.Equal(9, report.CustomReportID);
                // The report's name appears somewhere in the view's texts.
                Assert.Contains(Texts(view), t => t.Contains("Mine"));
            }
        }

        [Fact]
        public void TheCommandsOpenTheirDialogs()
        {
            using (Dialogs dialogs = new Dialogs())
            using (Form_Main main = OpenMainWindow())
            {
                // The farm's node is selected first, as a user would before using the Tools menu.
                main.SelectNode("farm:1");

                // Each of these calls shows a modal dialog. Dialogs has no answer registered for
                // them, so it closes each one and the call returns.
                main.AddPage(true);
                main.AddServer();
                main.EditPreferences();
                main.EditThresholds(Globals.ThresholdScopeType.Server);
                main.EditServerThresholds(new List<SPMonitoredServer> { new SPMonitoredServer { SPServerID = 1, ServerName = "WFE1" } }, -1);
                main.EditFarmThresholds(new List<SPMonitoredFarm> { new SPMonitoredFarm { SPFarmID = 1, FarmNameFriendly = "Farm" } }, -1);
                main.EditAlertResponses();
                main.ManageLicenses();

                // In call order: Add Page and Add Server prompt for text, and Server scope first
                // asks for a target. The two direct threshold edits open the thresholds form, and
                // license management ends with a text prompt. Names without the "Form_" prefix are
                // dropped before comparing.
                Assert.Equal(new[] { "Form_TextPrompt", "Form_TextPrompt", "Form_ConsolePreferences", "Form_SelectThresholdTarget",
                                     "Form_AlertThresholds", "Form_AlertThresholds", "Form_AlertResponses", "Form_TextPrompt" },
                             Dialogs(dialogs).Where(n => n.StartsWith("Form_")));
            }
        }

        [Fact]
        public void AnAlertResponsesScopeAndMetricsAreChosenInTheirDialogs()
        {
            // The responses form is built but never shown. Its chooser methods are called
            // directly.
            using (Dialogs dialogs = new Dialogs())
            using (Form_Main main = OpenMainWindow())
            using (Form_AlertResponses responses = new Form_AlertResponses())
            {
                SPAlertResponse response = new SPAlertResponse { Name = "Mail the farm admins" };

                // Each call opens its own chooser modally, and Dialogs closes it.
                responses.ChooseScope(response);
                responses.ChooseMetrics(response);

                Assert.Equal(new[] { "Form_SelectResponseScope", "Form_SelectMetric" }, Dialogs(dialogs).Where(n => n.StartsWith("Form_")));
            }
        }

        [Fact]
        public void AnAlertsDetailsOpenTheHelpOfItsMetric()
        {
            // The answer clicks Metric Help, which opens the help dialog. On a later tick Dialogs
            // finds that dialog as the last modal form, has no answer for it and closes it. The
            // click then returns and the details form is closed.
            using (Dialogs dialogs = new Dialogs().Answer("Form_AlertDetails", details =>
            {
                Descendants(details).OfType<Button>().Single(b => b.Text == "Metric Help").PerformClick();
                details.Close();
            }))
            using (Form_Main main = OpenMainWindow())
            using (Form alertsView = new Form())
            {
                // The alerts as an alerts view lists them, one selected.
                OwnerDrawListView alerts = new OwnerDrawListView();
                alertsView.Controls.Add(alerts);
                alertsView.Show();
                // The item's Tag carries the SPAlert whose details are shown.
                alerts.Items.Add(new OwnerDrawListViewItem("alert") { Tag = new SPAlert { Metric = 31003, Instance = "_Total", SPServerID = 1, SPFarmID = 1, Heading = "CPU" } });
                // ShowAlertDetails is given the list with this one item selected.
                alerts.Items[0].Selected = true;

                main.ShowAlertDetails(alerts, false);

                Assert.Equal(new[] { "Form_AlertDetails", "Form_MetricHelp2" }, Dialogs(dialogs));
            }
        }

        [Fact]
        public void WhenEveryLicenceHasExpiredTheWelcomeScreenEndsTheConsole()
        {
            // The statistics global is saved here and restored in finally, because the next test
            // in the collection reads it.
            SPOverallStatistics read = Globals.overallStatistics;
            using (Dialogs dialogs = new Dialogs())
            using (Form_Main main = OpenMainWindow())
            {
                // Clears the welcome from this start, so only the welcomes raised by CheckLicense
                // are counted.
                dialogs.Opened.Clear();
                try
                {
                    // Two of two licences expired: the welcome is shown and CheckLicense returns
                    // false.
                    Globals.overallStatistics = new SPOverallStatistics { totalLicenses = 2, licensesExpired = 2 };
                    Assert.False(main.CheckLicense());
                    // Two trial licences with 5 days left: the welcome is shown again, but
                    // CheckLicense returns true.
                    Globals.overallStatistics = new SPOverallStatistics { totalLicenses = 2, trialLicenses = 2, daysUntilExpires = 5 };
                    Assert.True(main.CheckLicense());
                    Assert.Equal(new[] { "Form_Welcome", "Form_Welcome" }, dialogs.Opened);

                    // Paid licences covering every web front end need no welcome.
                    Globals.overallStatistics = new SPOverallStatistics { totalLicenses = 2, wfes = 1, licensedWfeTotal = 1 };
                    Assert.True(main.CheckLicense());
                    // The count stays at the two welcomes from above.
                    Assert.Equal(2, dialogs.Opened.Count);
                }
                finally
                {
                    Globals.overallStatistics = read;
                }
            }
        }

        [Fact]
        public void BackAndForwardRetraceTheNodesShown()
        {
            using (new Dialogs())
            using (Form_Main main = OpenMainWindow())
            {
                // The history is now home, alerts, reports, positioned at reports.
                main.SelectNode("alerts");
                main.SelectNode("reports");

                // -1 steps back one entry and 1 steps forward.
                main.Navigate(-1);
                Assert.IsType<View_Alerts>(main.CurrentView);
                main.Navigate(-1);
                Assert.IsType<View_Home>(main.CurrentView);
                main.Navigate(1);
                Assert.IsType<View_Alerts>(main.CurrentView);

                // A node chosen after going back drops the nodes ahead.
                main.SelectNode("home");
                main.Navigate(1);
                Assert.IsType<View_Home>(main.CurrentView);
                main.Navigate(-1);
                Assert.IsType<View_Alerts>(main.CurrentView);
            }
        }

        [Fact]
        public void LiveRefreshRedrawsTheViewShownUntilItIsPaused()
        {
            // The interval is saved here and restored in finally.
            int interval = Globals.liveRefreshInterval;
            using (new Dialogs())
            using (Form_Main main = OpenMainWindow())
            {
                try
                {
                    // An interval of 1, so at least one redraw is expected within the pump.
                    Globals.liveRefreshInterval = 1;
                    main.SetLiveRefresh(true);
                    // A redraw replaces this inner control, so comparing references shows whether
                    // one happened.
                    Control drawn = main.CurrentView.Controls[0].Controls[0];
                    Pump(1500);
                    Assert.NotSame(drawn, main.CurrentView.Controls[0].Controls[0]);

                    main.SetLiveRefresh(false);
                    drawn = main.CurrentView.Controls[0].Controls[0];
                    Pump(1500);
                    Assert.Same(drawn, main.CurrentView.Controls[0].Controls[0]);
                }
                finally
                {
                    Globals.liveRefreshInterval = interval;
                    // Live refresh is set back to true rather than to a saved value.
                    Globals.liveRefreshEnabled = true;
                }
            }
        }

        /// <summary>
        /// Processes window messages so that Windows Forms timers can fire. It checks the clock
        /// roughly every 20 ms until the time is up.
        /// </summary>
        private static void Pump(int milliseconds)
        {
            DateTime until = DateTime.UtcNow.AddMilliseconds(milliseconds);
            while (DateTime.UtcNow < until)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(20);
            }
        }
    }
}
