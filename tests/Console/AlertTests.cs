/*
 * Drives the alert features end to end. A class fixture adds a farm whose pages are served on
 * loopback and schedules its page-load job. The tests add pages with zero thresholds so that the
 * next timed load raises an alert, then open the console window to check the alert views, the
 * reports and the alert response dialogs. Dialog handlers are registered by form name before the
 * console action that opens the dialog; each handler retries on a WinForms timer and records what
 * keeps failing in a list that each test asserts empty. A UDP socket on a free loopback port
 * receives the SNMP trap of a raised alert, and one test writes alerts straight into the
 * repository to check how a return to OK is recorded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Melretro.SharePoint.DiagnosticManager.CoreServices;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Objects;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Service;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers;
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
    /// The farm of ServiceWithFarm with its pages served on loopback and its High group of page
    /// loads scheduled every minute, as adding the farm through the service schedules it.
    /// </summary>
    public class ServiceWithServedPages : ServiceWithFarm, IDisposable
    {
        /// <summary>
        /// Serves the pages that AddServedPage registers; its SiteUrl is the base of each page URL,
        /// and it is disposed along with the fixture.
        /// </summary>
        public readonly PageServer Pages = new PageServer();

        public ServiceWithServedPages()
        {
            // Stores the High group's default schedule for this farm, so that the page-load job
            // that raises the alerts runs for the farm's pages.
            SPMonitorConfig high = GatherPageLoadTimes.DefaultJobSchedule(GatherPageLoadTimes.JobName_High());
            high.SPFarmID = Farm;
            Api.UpdateSPMonitorConfig(high);
        }

        public ServiceEngineRemoteControl2 Api
        {
            get { return Remote<ServiceEngineRemoteControl2>(); }
        }

        /// <summary>
        /// A page of the loopback site, timed in the High group on the server of its address, once
        /// the load the service makes when a page is added has been stored.
        /// </summary>
        public SPMonitoredPage AddServedPage(string name)
        {
            // The URL is the loopback site's base plus name.aspx, so the page is one that Pages
            // serves.
            SPMonitoredPage page = Api.AddPage(Farm, Pages.SiteUrl + "/" + name + ".aspx", name, true, false, false, true, 3, 3, null);
            DateTime until = DateTime.UtcNow.AddSeconds(30);
            // Polls the page's stats over a two-hour window around the deadline every 200 ms until
            // the first stored load appears, for at most 30 seconds; the failing Assert ends the
            // wait with its message.
            while (Api.GetPageStatsOverTime(page.SPMonitoredPageID, until.AddHours(-1), until.AddHours(1)).Count == 0)
            {
                Assert.True(DateTime.UtcNow < until, "The page added was not loaded.");
                System.Threading.Thread.Sleep(200);
            }
            return page;
        }

        /// <summary>Sets the page's load time thresholds as the console's threshold editors save a metric's thresholds.</summary>
        public void SetLoadTimeThresholds(int pageId, int warning, int critical)
        {
            // Single throws unless the page has exactly one page-load-time threshold; only that
            // threshold is sent back, so other metrics' thresholds are left as they are.
            SPMetricThreshold threshold = Api.GetSPMetricThresholdForPage(pageId).Single(t => t.Metric == CoreGlobals.Metric_PageLoadTime);
            // The threshold and both of its levels are switched on along with the new values; the
            // tests pass 0 and 0 so that a measured load reaches both levels.
            threshold.Enabled = threshold.WarningEnabled = threshold.CriticalEnabled = true;
            threshold.WarningThreshold = warning;
            threshold.CriticalThreshold = critical;
            Api.UpdateSPMetricThreshold(new List<SPMetricThreshold> { threshold });
        }

        /// <summary>Waits until the page-load job has raised a load time alert for the page.</summary>
        public void WaitForLoadTimeAlert(int pageId)
        {
            // Polls once a second for up to 150 seconds, which spans more than one run of the
            // once-a-minute job after the thresholds change.
            DateTime until = DateTime.UtcNow.AddSeconds(150);
            while (!Api.GetAlertsWithFilter(new SPAlertFilter { SPMonitoredPageID = pageId, Metric = CoreGlobals.Metric_PageLoadTime }).Any())
            {
                Assert.True(DateTime.UtcNow < until, "No load time alert was raised for page " + pageId);
                System.Threading.Thread.Sleep(1000);
            }
        }

        /// <summary>
        /// Because the class lists IDisposable again, the interface call made on the fixture
        /// reaches this method; the page server is closed before the base fixture is disposed.
        /// </summary>
        public new void Dispose()
        {
            Pages.Dispose();
            base.Dispose();
        }
    }

    /// <summary>Which alert responses apply to an alert.</summary>
    public class AlertResponseRuleTests
    {
        [Fact]
        public void EveryResponseThatAppliesToAReturnToOKSeesItAsAReturnToOK()
        {
            // A CRITICAL_OK alert that is no longer active: both the any-change response and the
            // returns-to-OK response must match it, and after both calls the alert must require
            // the event log and SNMP, which the responses' DoEventLog and DoSnmp ask for.
            SPAlert returned = new SPAlert { Severity = CoreGlobals.MonitoredStateFlags.OK, Active = false, StateEvent = CoreGlobals.StateEvent.CRITICAL_OK };
            SPAlertResponse anyChange = new SPAlertResponse { ResponseReason = SPAlertResponse.ResponseReasons.OnAnyChange, DoEventLog = true };
            SPAlertResponse returnsToOK = new SPAlertResponse { ResponseReason = SPAlertResponse.ResponseReasons.ReturnsToOK, DoSnmp = true };

            Assert.True(anyChange.MatchesAlert(returned));
            Assert.True(returnsToOK.MatchesAlert(returned));
            Assert.False(returned.Active);
            Assert.True(returned.RequiresELog && returned.RequiresSNMP);
        }
    }

    /// <summary>
    /// Alerts as their user has them, in the console on the collection service on the SQL Server
    /// stand-in: a page slower than its load time threshold raises an alert that the alert views
    /// list; alert responses with their scope and metrics; the e-mail and SNMP settings, and the
    /// SNMP trap of a raised alert.
    /// </summary>
    [Collection("Console windows")]
    public class AlertTests : IClassFixture<ServiceWithServedPages>
    {
        /// <summary>
        /// Flags for reading a private instance field by reflection, used to reach the report
        /// control's page combo box.
        /// </summary>
        private const BindingFlags Members = BindingFlags.Instance | BindingFlags.NonPublic;
        private readonly ServiceWithServedPages service;
        /// <summary>
        /// Exceptions that dialog handlers gave up on, since the timer callbacks cannot fail the
        /// test themselves; xUnit makes a new instance per test, so each test starts with an empty
        /// list and asserts it empty after its dialogs close.
        /// </summary>
        private readonly List<Exception> failures = new List<Exception>();

        public AlertTests(ServiceWithServedPages service)
        {
            this.service = service;
        }

        [Fact]
        public void APageSlowerThanItsLoadTimeThresholdRaisesAnAlertThatTheAlertsViewAndReportsList()
        {
            SPMonitoredPage page = service.AddServedPage("slow");
            // Zero warning and critical thresholds make the next timed load an alert, expected as
            // Critical in the view.
            service.SetLoadTimeThresholds(page.SPMonitoredPageID, 0, 0);
            service.WaitForLoadTimeAlert(page.SPMonitoredPageID);

            using (new Dialogs())
            using (Form_Main main = ConsoleWindow.Open(service))
            {
                Assert.True(main.SelectNode("alerts"));
                // The alert row is found by the page ID in each item's Tag, so alerts of other
                // pages added to the shared fixture do not get in the way.
                ListViewItem item = Descendants(main.CurrentView).OfType<OwnerDrawListView>().Single().Items.Cast<ListViewItem>()
                    .Single(i => ((SPAlert)i.Tag).SPMonitoredPageID == page.SPMonitoredPageID);
                // Subitems 1 and 3 to 6 are compared by position with the expected texts; subitems
                // 0 and 2 are not checked.
                Assert.Equal(new[] { "Critical", "Farm", "localhost", "slow", "Page Load Time (ms)" },
                             new[] { 1, 3, 4, 5, 6 }.Select(c => item.SubItems[c].Text));

                // ReportRows flattens every cell to text, so Contains finds the URL in any cell of
                // any row.
                Assert.Contains(page.PageURL, ReportRows(main, ReportTypes.ActiveAlerts, null));
                Assert.Contains(page.PageURL, ReportRows(main, ReportTypes.AlertHistoryPages, "slow"));
            }
        }

        [Fact]
        public void AnAlertResponseIsSavedWithItsScopeAndMetricsAndListedAgain()
        {
            SPAlertResponse listed = null;
            // Handlers run by form name when that dialog opens: the responses dialog clicks
            // New..., Scope... and Metrics... in turn, and each opens a dialog answered by its own
            // handler, which names the response, checks the home page as its scope, and swaps All
            // Metrics for page load time alone.
            using (Dialogs dialogs = new Dialogs()
                .Answer("Form_TextPrompt", prompt => Answer(prompt, "OK", () => Descendants(prompt).OfType<TextBox>().Single().Text = "Home page too slow"))
                .Answer("Form_SelectResponseScope", scope => Answer(scope, "buttonOK", () => Node(scope, "Home page").Checked = true))
                .Answer("Form_SelectMetric", metrics => Answer(metrics, "buttonOK", () =>
                {
                    Node(metrics, "All Metrics").Checked = false;
                    Node(metrics, "Page Load Time (ms)").Checked = true;
                }))
                .Answer("Form_AlertResponses", responses => Answer(responses, "Close", () =>
                {
                    // The clicks happen inside the responses dialog's action, before its Close is
                    // clicked, so each nested dialog is answered and closed while the responses
                    // dialog is still open.
                    foreach (string command in new[] { "New...", "Scope...", "Metrics..." })
                        Descendants(responses).OfType<Button>().Single(b => b.Text == command).PerformClick();
                })))
            using (Form_Main main = ConsoleWindow.Open(service))
            {
                main.EditAlertResponses();
                // Registered after the first session so that the second opening of the responses
                // dialog only finds the saved response by its display text and closes.
                dialogs.Answer("Form_AlertResponses", responses => Answer(responses, "Close", () =>
                {
                    ListBox list = Descendants(responses).OfType<ListBox>().Single();
                    listed = list.Items.Cast<SPAlertResponse>().Single(r => list.GetItemText(r) == "Home page too slow");
                }));
                main.EditAlertResponses();
            }

            // Checked first, so a dialog that timed out reports its own exception rather than a
            // null listed value.
            Assert.Empty(failures);
            // The scope chosen was one page, so the farms, servers and metric groups of the
            // response must be empty.
            Assert.Equal(new[] { ServiceWithFarm.Page }, listed.Pages.Select(p => p.SPPageID));
            Assert.Equal(new[] { CoreGlobals.Metric_PageLoadTime }, listed.Metrics.Select(m => m.Metric));
            Assert.Empty(listed.Farms);
            Assert.Empty(listed.Servers);
            Assert.Empty(listed.MetricGroups);
        }

        [Fact]
        public void TheEMailAndSnmpSettingsAreSavedAndReadBackAndARaisedAlertIsSentAsATrap()
        {
            Dictionary<string, object> email = new Dictionary<string, object>
            {
                { "SMTP server:", "localhost" }, { "Port:", 2525 }, { "Use SSL", true }, { "User name:", "spdm" }, { "Password:", "s3cret" },
                { "From address:", "spdm@example.test" }, { "Reply-to address:", "admins@example.test" }, { "To (test e-mail):", "ops@example.test" },
                { "CC:", "" }, { "Footer:", "Sent by the collection service" }
            };
            // Port 0 lets the system pick a free loopback port, which is then typed into the SNMP
            // dialog as the trap receiver's port.
            using (UdpClient receiver = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                Dictionary<string, object> snmp = new Dictionary<string, object>
                {
                    { "Trap receiver:", "127.0.0.1" }, { "Port:", ((IPEndPoint)receiver.Client.LocalEndPoint).Port }, { "Community:", "spdm" }
                };
                Dictionary<string, object> emailRead = null, snmpRead = null;
                // The first session saves both option dialogs and turns on the SNMP trap of the
                // existing response named Page Load Time.
                using (Dialogs dialogs = new Dialogs()
                    .Answer("Form_EMailOptions", options => Answer(options, "OK", () => Fill(options, email)))
                    .Answer("Form_SnmpOptions", options => Answer(options, "OK", () => Fill(options, snmp)))
                    .Answer("Form_AlertResponses", responses => Answer(responses, "Close", () =>
                    {
                        ListBox list = Descendants(responses).OfType<ListBox>().Single();
                        list.SelectedItem = list.Items.Cast<SPAlertResponse>().Single(r => r.Name == "Page Load Time");
                        Descendants(responses).OfType<CheckBox>().Single(c => c.Text == "SNMP trap").Checked = true;
                        Descendants(responses).OfType<Button>().Single(b => b.Text == "Save").PerformClick();
                    })))
                using (Form_Main main = ConsoleWindow.Open(service))
                {
                    main.EditNotificationOptions(new Form_EMailOptions());
                    main.EditNotificationOptions(new Form_SnmpOptions());
                    main.EditAlertResponses();
                    // The handlers registered for the second pair of openings read the fields and
                    // then cancel, so reading back saves nothing over what was stored.
                    dialogs.Answer("Form_EMailOptions", options => Answer(options, "Cancel", () => emailRead = Read(options, email.Keys)))
                        .Answer("Form_SnmpOptions", options => Answer(options, "Cancel", () => snmpRead = Read(options, snmp.Keys)));
                    main.EditNotificationOptions(new Form_EMailOptions());
                    main.EditNotificationOptions(new Form_SnmpOptions());
                }
                Assert.Empty(failures);
                Assert.Equal(email, emailRead);
                Assert.Equal(snmp, snmpRead);
                // The stored value must differ from what was typed, so the password is not kept as
                // the plain text entered.
                Assert.NotEqual("s3cret", service.Api.GetSPRepositoryInfo_byName(CoreGlobals.EMail_Password).Value);

                // A new page is used so that its alert, raised after its zero thresholds are set,
                // sends a trap through the response turned on above.
                SPMonitoredPage page = service.AddServedPage("trapped");
                service.SetLoadTimeThresholds(page.SPMonitoredPageID, 0, 0);
                // 150 seconds, as in WaitForLoadTimeAlert; on timeout Receive throws a
                // SocketException, which fails the test.
                receiver.Client.ReceiveTimeout = 150000;
                IPEndPoint sender = null;
                string trap;
                // Traps for other pages' alerts may arrive first, so datagrams are read as ASCII
                // until one carries this page's URL.
                do
                    trap = Encoding.ASCII.GetString(receiver.Receive(ref sender));
                while (!trap.Contains(page.PageURL));
                // The community string set in the SNMP dialog is expected inside the trap.
                Assert.Contains("spdm", trap);
                Assert.Contains("Page Load Time is", trap);
            }
        }

        [Fact]
        public void AReturnToOKIsRecordedOnlyAfterAWarningOrCriticalAndOnlyThenDoesAResponseToItApply()
        {
            SPAlertResponse returnsToOK = new SPAlertResponse { ResponseReason = SPAlertResponse.ResponseReasons.ReturnsToOK, DoSnmp = true };
            // Runs the block as the repository and adds four alerts for the same server, metric
            // and instance in a row, so each one's state event depends on the one before.
            service.Repository.AsRepository(() =>
            {
                // OK with no earlier Warning or Critical gives NOT_APPLICABLE, as the first assert
                // below expects.
                SPAlert stillOK = RepositoryHelper.AddSPAlert_returnToOK2(Alert(CoreGlobals.MonitoredStateFlags.OK));
                SPAlert critical = RepositoryHelper.AddSPAlert_autoCalcStateEvent(Alert(CoreGlobals.MonitoredStateFlags.Critical));
                SPAlert returned = RepositoryHelper.AddSPAlert_returnToOK2(Alert(CoreGlobals.MonitoredStateFlags.OK));
                // A second OK after the return has no Warning or Critical left to return from, so
                // it is NOT_APPLICABLE again.
                SPAlert okAgain = RepositoryHelper.AddSPAlert_returnToOK2(Alert(CoreGlobals.MonitoredStateFlags.OK));

                Assert.Equal(CoreGlobals.StateEvent.NOT_APPLICABLE, stillOK.StateEvent);
                Assert.Equal(CoreGlobals.StateEvent.OK_CRITICAL, critical.StateEvent);
                Assert.Equal(CoreGlobals.StateEvent.CRITICAL_OK, returned.StateEvent);
                Assert.Equal(CoreGlobals.StateEvent.NOT_APPLICABLE, okAgain.StateEvent);
                Assert.True(critical.Active);
                // Of the three OK alerts, only the one recorded as CRITICAL_OK matches the
                // returns-to-OK response.
                Assert.Equal(new[] { false, true, false }, new[] { stillOK, returned, okAgain }.Select(a => returnsToOK.MatchesAlert(a)));
            });
        }

        /// <summary>A server's disk space alert of an instance no other test alerts on, as a collection job makes it.</summary>
        private static SPAlert Alert(CoreGlobals.MonitoredStateFlags severity)
        {
            // Active is true for any severity but OK, as the return-to-OK test expects of its
            // Critical alert.
            return new SPAlert
            {
                UTCOccurrenceDateTime = DateTime.UtcNow, SPServerID = ServiceWithFarm.Server, SPFarmID = ServiceWithFarm.Farm, Metric = 31003,
                Instance = "Q:", Severity = severity, Active = severity != CoreGlobals.MonitoredStateFlags.OK, Heading = "Free space", Message = "Free space"
            };
        }

        /// <summary>Enters the values given in the dialog's fields, each found by its label.</summary>
        private static void Fill(Form dialog, Dictionary<string, object> values)
        {
            // Each value's type must fit the field found: int for a NumericUpDown, bool for a
            // check box and string otherwise, or the cast throws.
            foreach (KeyValuePair<string, object> value in values)
            {
                Control field = Field(dialog, value.Key);
                if (field is NumericUpDown)
                    ((NumericUpDown)field).Value = (int)value.Value;
                else if (field is CheckBox)
                    ((CheckBox)field).Checked = (bool)value.Value;
                else
                    field.Text = (string)value.Value;
            }
        }

        /// <summary>The values the dialog's fields of the labels given show.</summary>
        private static Dictionary<string, object> Read(Form dialog, IEnumerable<string> labels)
        {
            return labels.ToDictionary(label => label, label =>
            {
                Control field = Field(dialog, label);
                // Reads back with the same types Fill writes, with the int taken from the
                // NumericUpDown's decimal Value, so the result can equal the dictionary that was
                // filled.
                return field is NumericUpDown ? (int)((NumericUpDown)field).Value : field is CheckBox ? ((CheckBox)field).Checked : (object)field.Text;
            });
        }

        /// <summary>The check box of the text given, or the field beside the label given.</summary>
        private static Control Field(Form dialog, string label)
        {
            // Check boxes carry their own label, so they are matched by text first;
            // SingleOrDefault still throws if two share that text.
            CheckBox check = Descendants(dialog).OfType<CheckBox>().SingleOrDefault(c => c.Text == label);
            if (check != null)
                return check;
            Label caption = Descendants(dialog).OfType<Label>().Single(l => l.Text == label);
            // Otherwise the field is the control right after the label in its parent's Controls,
            // so each dialog must add a label just before its field.
            return caption.Parent.Controls[caption.Parent.Controls.IndexOf(caption) + 1];
        }

        /// <summary>
        /// Does what is given in the dialog once it can (a dialog may still be loading), then clicks
        /// its button of the text or name given; what still fails after a while closes the dialog
        /// and is thrown by the test.
        /// </summary>
        private void Answer(Form dialog, string button, Action action)
        {
            // The 20-second limit counts from when the answer is scheduled, not from the first
            // try.
            DateTime until = DateTime.UtcNow.AddSeconds(20);
            // A WinForms timer ticks on the UI thread, so it runs while the dialog's modal loop is
            // pumping messages.
            Timer retry = new Timer { Interval = 100 };
            retry.Tick += (s, e) =>
            {
                // Stopped during each try so that a slow action or a nested modal dialog gets no
                // further tick; a failed try restarts it, which runs the whole action again, not
                // just the click.
                retry.Stop();
                try
                {
                    action();
                    Descendants(dialog).OfType<Button>().Single(b => b.Text == button || b.Name == button).PerformClick();
                }
                catch (Exception ex)
                {
                    // Before the deadline the timer is restarted and the exception dropped, so
                    // only the last failure is kept.
                    if (DateTime.UtcNow < until)
                    {
                        retry.Start();
                        return;
                    }
                    // Past the deadline the exception is kept and the dialog closed, so the modal
                    // call in the test returns and the test can report the failure.
                    failures.Add(ex);
                    dialog.Close();
                }
                // Reached after a click or after giving up; a retry returns before this line and
                // keeps the timer.
                retry.Dispose();
            };
            retry.Start();
        }

        /// <summary>The node of the text given in the dialog's tree.</summary>
        private static TreeNode Node(Form dialog, string text)
        {
            // Searches the whole tree depth first, each parent before its children; Single fails
            // if the text appears twice anywhere in the tree.
            return Nodes(Descendants(dialog).OfType<TreeView>().Single().Nodes).Single(n => n.Text == text);
        }

        private static IEnumerable<TreeNode> Nodes(TreeNodeCollection nodes)
        {
            foreach (TreeNode node in nodes)
            {
                yield return node;
                foreach (TreeNode child in Nodes(node.Nodes))
                    yield return child;
            }
        }

        /// <summary>Runs the report of the node as its user does, for the page given, and returns the rows it shows.</summary>
        private static List<string> ReportRows(Form_Main main, ReportTypes type, string page)
        {
            // The node key is "report:" followed by the enum member's name.
            Assert.True(main.SelectNode("report:" + type));
            ReportControl report = Descendants(main.CurrentView).OfType<ReportControl>().Single();
            if (page != null)
            {
                // The page combo box is a private field of the report control, reached by
                // reflection, and the page is picked by its display text.
                ComboBox pages = (ComboBox)typeof(ReportControl).GetField("pageCombo", Members).GetValue(report);
                pages.SelectedItem = pages.Items.Cast<ValueListItem<int>>().Single(p => p.DisplayString == page);
            }
            Descendants(report).OfType<Button>().Single(b => b.Text == "Run Report").PerformClick();
            DateTime until = DateTime.UtcNow.AddSeconds(30);
            // DoEvents keeps the UI thread handling messages while the report renders, polling
            // every 20 ms for up to 30 seconds; the Assert after the loop fails if it never
            // reached Rendered.
            while (report.State != ReportControl.UIState.Rendered && DateTime.UtcNow < until)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(20);
            }
            Assert.Equal(ReportControl.UIState.Rendered, report.State);
            // Every cell of every row, converted to text in order, so callers search the list with
            // Contains.
            return Descendants(report).OfType<DataGridView>().Single().Rows.Cast<DataGridViewRow>()
                .SelectMany(r => r.Cells.Cast<DataGridViewCell>()).Select(c => Convert.ToString(c.Value)).ToList();
        }
    }
}
