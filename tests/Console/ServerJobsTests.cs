/*
 * Drives the management console against a running collection service with one farm. Through the
 * threshold dialog, the tests edit server and farm thresholds and read the saved warning values
 * back with SQL, and they check that an invalid warning is refused. Other tests manage licence
 * keys through the text prompt, show stored CPU and SQL samples in the server view and in two
 * reports, try Add Server, and wait for the grooming job to delete old samples. Dialogs are
 * answered by callbacks registered on a Dialogs object. An answer that throws stores its exception
 * in failure and closes its form, and the test then asserts that failure is null. Helpers pump
 * window messages until a condition holds or time runs out, because dialogs and report workers
 * finish asynchronously.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using DevComponents.AdvTree;
using Melretro.SharePoint.DiagnosticManager.CoreServices;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Objects;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Service;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers;
using Melretro.SharePoint.DiagnosticManager.ManagementConsole;
using Melretro.SharePoint.DiagnosticManager.ManagementConsole.Views.Graphs;
using Melretro.SharePoint.DiagnosticManager.ManagementConsole.Views.ServerView;
using Xunit;
using static Tests.Console.ConsoleWindow;

namespace Tests.Console
{
    /// <summary>
    /// The service with a farm, started again once the farm is in the repository, so that its
    /// start makes the thresholds of the farm's server and content as it does for every farm and
    /// server it finds. Server statistics are stored as the per-server collector stores them
    /// (RepositoryHelper's calls of GatherOneServerPerfMetrics), since Mono has no WMI to
    /// gather them.
    /// </summary>
    public class ServiceWithServerStatistics : ServiceWithFarm
    {
        public ServiceWithServerStatistics()
        {
            // Waiting for the started state makes each test see the thresholds that the restart
            // creates.
            Restart();
            WaitForState(Scheduler.STATUS_STARTED);
        }

        /// <summary>A sample of server 1 at the time given: its CPU use and one SharePoint database with its file.</summary>
        public void StoreStatistics(DateTime utc, double cpu)
        {
            // Every write runs inside AsRepository so that RepositoryHelper writes to the
            // service's repository.
            Repository.AsRepository(() =>
            {
                SPOSStatistics stats = new SPOSStatistics { SPServerID = Server, UTCCollectionDateTime = utc };
                // Four counters with the instance _Total. Only 31003 carries the cpu value given;
                // the other three carry 1. The CPU chart below reads the 31003 values.
                foreach (int metric in new[] { 31003, 31004, 31005, 31006 })
                    stats.DynamicCounters.Add(new DynamicCounter(0) { Metric = metric, Instance = "_Total", AlreadyCooked = true, Cooked = metric == 31003 ? cpu : 1 });
                RepositoryHelper.InsertSPOSStatistics(stats);
                // The instance, database and file rows all share the time utc, so the inventory
                // report and the grooming queries find them by that time.
                RepositoryHelper.AddSPSQLInstance(new SPSQLInstance { SPServerID = Server, UTCCollectionDateTime = utc, SqlInstance = "WFE1", SqlConnArgs = "WFE1", SqlVersion = "10.50.1600.1" });
                // DataPlusLogFileSize is the sum of data and log sizes, 2048 + 512 = 2560, and
                // each used percent matches its sizes: 1024/2048 = 50 and 128/512 = 25.
                RepositoryHelper.AddSPSQLInstanceDB(new SPSQLInstanceDB
                {
                    SPServerID = Server, UTCCollectionDateTime = utc, SqlInstance = "WFE1", SqlConnArgs = "WFE1", DBName = "WSS_Content", isSharePoint = true,
                    CreateDate = utc.AddDays(-100), CollationName = "Latin1_General_CI_AS_KS_WS", RecoveryModel = "FULL", Status = "ONLINE", UserAccess = "MULTI_USER",
                    DataFileSize = 2048, DataFileUsed = 1024, DataFileUsedPercent = 50, LogFileSize = 512, LogUsed = 128, LogUsedPercent = 25, DataPlusLogFileSize = 2560
                });
                // The file row points back to its database by instance and database name.
                RepositoryHelper.AddSPSQLInstanceDBFile(new SPSQLInstanceDBFile
                {
                    SPServerID = Server, UTCCollectionDateTime = utc, SqlInstance = "WFE1", DBName = "WSS_Content", FileName = "WSS_Content", FilePath = @"D:\Data\WSS_Content.mdf",
                    UsedAsData = true, FileGroup = "PRIMARY", Size = 2048, SizeUsed = 1024, PercentUsed = 50, Growth = 1024, MaxSize = -1, isSharePoint = true
                });
            });
        }
    }

    /// <summary>
    /// The console's server screens and threshold, licence and Add Server commands, and the
    /// grooming job, against the collection service on the SQL Server stand-in with a farm.
    /// </summary>
    [Collection("Console windows")]
    public class ServerJobsTests : IClassFixture<ServiceWithServerStatistics>
    {
        private readonly ServiceWithServerStatistics service;

        /// <summary>
        /// Holds an exception thrown inside an answer wrapped by Closing. Without it, that
        /// exception would be lost when the dialog closes. xUnit creates a new instance for each
        /// test, so it starts null every time.
        /// </summary>
        private Exception failure;

        public ServerJobsTests(ServiceWithServerStatistics service)
        {
            this.service = service;
        }

        /// <summary>
        /// Server 1 and farm 1 as the edit commands take them; only the ids and names are set.
        /// </summary>
        private static readonly List<SPMonitoredServer> Servers = new List<SPMonitoredServer> { new SPMonitoredServer { SPServerID = 1, ServerName = "WFE1" } };
        private static readonly List<SPMonitoredFarm> Farms = new List<SPMonitoredFarm> { new SPMonitoredFarm { SPFarmID = 1, FarmNameFriendly = "Farm" } };

        [Fact]
        public void ServerAndFarmThresholdsAreReadFromTheRepositoryAndTheChangedOnesSavedAndShownAgain()
        {
            using (Dialogs dialogs = new Dialogs())
            using (Form_Main main = ConsoleWindow.Open(service))
            {
                // Stored is evaluated before EditTwice runs, so it holds the warning from before
                // the edit. The first opening shows that value with the critical value 90. After
                // it saves 60, the second opening shows "60/90", which proves the save is read
                // back.
                Assert.Equal(new[] { Stored(1, 0, 31003) + "/90", "60/90" },
                             EditTwice(dialogs, () => main.EditServerThresholds(Servers, -1), "CPU Usage Total (Percent)", 60));
                // A farm threshold row has server 0 and farm 1, the reverse of the server row
                // above.
                Assert.Equal(new[] { Stored(0, 1, 31224) + "/2500", "1200/2500" },
                             EditTwice(dialogs, () => main.EditFarmThresholds(Farms, -1), "Total Lists in a Site Collection (Count)", 1200));
            }
            // After the window closes, the repository still holds the new warning values.
            Assert.Equal(60, Stored(1, 0, 31003));
            Assert.Equal(1200, Stored(0, 1, 31224));
        }

        [Fact]
        public void AWarningAboveTheCriticalValueIsRefusedOnOkAndWhenAnotherMetricIsChosen()
        {
            // Every error box's text is collected, and the answer closes the box so the threshold
            // dialog can go on.
            List<string> errors = new List<string>();
            using (new Dialogs()
                .Answer("MessageBoxForm", box => { errors.Add(MessageText(box)); box.Close(); })
                .Answer("Form_AlertThresholds", Closing(form =>
                {
                    // A warning of 1000 is rejected at OK (first error). Choosing another metric
                    // raises it again (second error), and OK a third time. The form is then closed
                    // unsaved, so EditServerThresholds returns Cancel.
                    Type(Input(Select(form, "Processor Queue Length (Count)"), "numWarningStart"), 1000);
                    Click(form, "OK");
                    // Each Pump waits up to ten seconds for the error count to reach the next step
                    // before the answer goes on.
                    Pump(() => errors.Count == 1);
                    Select(form, "CPU Usage Total (Percent)");
                    Pump(() => errors.Count == 2);
                    Click(form, "OK");
                    Pump(() => errors.Count == 3);
                    form.Close();
                })))
            using (Form_Main main = ConsoleWindow.Open(service))
            {
                // The stored warning of metric 31006 is read before the edit, so the test can show
                // the refused value was not saved.
                int stored = Stored(1, 0, 31006);
                Assert.Equal(DialogResult.Cancel, main.EditServerThresholds(Servers, -1));
                Assert.Null(failure);
                Assert.Equal(stored, Stored(1, 0, 31006));
            }
            Assert.Equal(3, errors.Count);
            // All three refusals carry the same message.
            Assert.All(errors, e => Assert.StartsWith("Enter valid values for the warning and critical thresholds.", e));
        }

        [Fact]
        public void TheLicenceDialogShowsTheServicesTrialAndRefusesAKeyThatIsNotValid()
        {
            int servers, farms;
            string instance;
            // Single asserts that the service holds exactly one key at start, and that key is what
            // the prompt must show.
            string trial = service.Remote<ServiceEngineRemoteControl2>().GetLicenseKeys(out servers, out farms, out instance).Single().LicenseKey;
            List<string> shown = new List<string>(), messages = new List<string>();
            using (new Dialogs()
                .Answer("MessageBoxForm", box => { messages.Add(MessageText(box)); box.Close(); })
                .Answer("Form_TextPrompt", prompt =>
                {
                    TextBox keys = Descendants(prompt).OfType<TextBox>().Single();
                    shown.Add(keys.Text);
                    // Only the second opening appends an invalid line, so the first OK succeeds
                    // and the second is refused.
                    if (shown.Count == 2)
                        keys.Text += "\r\nNOT-A-KEY";
                    Click(prompt, "OK");
                }))
            using (Form_Main main = ConsoleWindow.Open(service))
            {
                // The first call returns OK with the keys unchanged. The second returns Cancel
                // after the service refuses NOT-A-KEY.
                Assert.Equal(DialogResult.OK, main.ManageLicenses());
                Assert.Equal(DialogResult.Cancel, main.ManageLicenses());
            }
            Assert.Equal(new[] { trial, trial }, shown);
            Assert.StartsWith("OK, trial expires", messages[0]);
            Assert.StartsWith("Unable to manage the license keys.\r\n\r\nError: Can't add key 'NOT-A-KEY'.", messages[1]);
            // The refused key leaves the service's keys as they were.
            Assert.Equal(trial, service.Remote<ServiceEngineRemoteControl2>().GetLicenseKeys(out servers, out farms, out instance).Single().LicenseKey);
        }

        [Fact]
        public void StoredServerStatisticsShowInTheServerViewAndTheServerReports()
        {
            // Two samples taken 30 and 5 minutes ago, CPU 35 and 42, which the chart and the CPU
            // report must show.
            service.StoreStatistics(DateTime.UtcNow.AddMinutes(-30), 35);
            service.StoreStatistics(DateTime.UtcNow.AddMinutes(-5), 42);
            using (new Dialogs())
            using (Form_Main main = ConsoleWindow.Open(service))
            {
                main.SelectNode("server:1/resources");
                ((ServerView)main.CurrentView).CurrentTab.ShowAreaView(1);
                // The CPU Usage chart's first series must hold exactly these two samples, in time
                // order.
                DravoTec.WinForms.Chart cpu = Descendants(main.CurrentView).OfType<GraphContainer>().Single(g => g.GraphTitle == "CPU Usage")
                    .Controls.OfType<DravoTec.WinForms.Chart>().Single();
                Assert.Equal(new[] { 35.0, 42.0 }, Enumerable.Range(0, cpu.Data.Points).Select(i => cpu.Data[0, i]));

                // "Farm" is chosen in every filter list that offers it.
                ReportControl inventory = RunReport(main, ReportTypes.SQLServerInventoryReport, "Farm");
                Assert.Equal(ReportControl.UIState.Rendered, inventory.State);
                string[] rows = Descendants(inventory).OfType<DataGridView>().SelectMany(g => g.Rows.Cast<DataGridViewRow>())
                    .Select(r => string.Join(",", r.Cells.Cast<DataGridViewCell>().Select(c => Convert.ToString(c.Value)))).ToArray();
                Assert.Contains(rows, r => r.Contains("10.50.1600.1"));
                // One row must join the database name and instance in that column order and also
                // show the recovery model.
                Assert.Contains(rows, r => r.Contains("WSS_Content,WFE1") && r.Contains("FULL"));
                Assert.Contains(rows, r => r.Contains(@"D:\Data\WSS_Content.mdf"));

                // The CPU statistics of WFE1 as the report fetched them: the lowest and highest of the last hours are the samples'.
                ReportControl cpuReport = RunReport(main, ReportTypes.CPUSummary, "Farm", "WFE1");
                // The CPU report keeps the data sets it fetched in a private list. Its first table
                // has MinimumValue, MaximumValue and LocalDateTime columns.
                FieldInfo fetched = typeof(CannedCustomReport).GetField("_reportDataSets", BindingFlags.Instance | BindingFlags.NonPublic);
                // Only rows of the last two hours are kept, which leaves out the samples the
                // grooming test stores days back in this shared fixture. Within that window, the
                // lowest minimum and highest maximum must be 35 and 42.
                DataRow[] cpuRows = ((List<DataSet>)fetched.GetValue(cpuReport))[0].Tables[0].Rows.Cast<DataRow>()
                    .Where(r => (DateTime)r["LocalDateTime"] > DateTime.Now.AddHours(-2)).ToArray();
                Assert.Equal(35, cpuRows.Min(r => Convert.ToDouble(r["MinimumValue"])));
                Assert.Equal(42, cpuRows.Max(r => Convert.ToDouble(r["MaximumValue"])));
            }
        }

        [Fact]
        public void AddServerReportsThatTheServerCannotBeAskedForItsConfigurationWithoutWmi()
        {
            List<string> messages = new List<string>();
            using (new Dialogs()
                .Answer("MessageBoxForm", box => { messages.Add(MessageText(box)); box.Close(); })
                .Answer("Form_TextPrompt", prompt =>
                {
                    // WFE2 is a server name that is not yet in the farm.
                    Descendants(prompt).OfType<TextBox>().Single().Text = "WFE2";
                    Click(prompt, "OK");
                }))
            using (Form_Main main = ConsoleWindow.Open(service))
            {
                // Selecting farm 1 first gives Add Server its farm.
                main.SelectNode("farm:1");
                main.AddServer();
            }
            // Mono's WMI is not implemented, so the service cannot ask the server for its configuration and adds nothing.
            Assert.StartsWith("Unable to add the server.\r\n\r\nError: Failed to connect to server WFE2 to gather configuration: ", Assert.Single(messages));
            // The farm still has only WFE1.
            Assert.Equal("WFE1", service.Remote<ServiceEngineRemoteControl2>().GetServers(1).Single().ServerName);
        }

        [Fact]
        public void GroomingRemovesTheStatisticsOlderThanTheDaysOfItsSettingsAndKeepsTheNewer()
        {
            DateTime now = DateTime.UtcNow;
            // Samples taken 40, 20 and 1 days ago, each with a CPU value equal to its age.
            foreach (int days in new[] { 40, 20, 1 })
                service.StoreStatistics(now.AddDays(-days), days);
            ServiceEngineRemoteControl2 api = service.Remote<ServiceEngineRemoteControl2>();
            // OS statistics are kept 30 days and SQL statistics 10 days. A 40-day sample is past
            // both limits, a 20-day sample only past the SQL limit, and a 1-day sample within
            // both.
            api.AddSPRepositoryInfo("ISPDM.Grooming.OSStatsMaxDays", "30");
            api.AddSPRepositoryInfo("ISPDM.Grooming.SqlStatsMaxDays", "10");
            // The job's last run is read before its schedule changes, so the loop below can detect
            // a new run.
            DateTime lastRun = Scalar<DateTime>("SELECT LastRun FROM dbo.SPMonitorConfig WHERE SPFarmID = 1 AND JobName = N'Groom Database'");

            // Grooming runs at its time of day: this minute.
            service.Run("p_AddSPMonitorConfig", "@SPFarmID", 1, "@JobName", "Groom Database", "@UseInterval", false, "@RunAtTime", DateTime.Now);
            // The loop checks LastRun once a second and fails after 150 seconds without a change.
            DateTime until = DateTime.UtcNow.AddSeconds(150);
            while (Scalar<DateTime>("SELECT LastRun FROM dbo.SPMonitorConfig WHERE SPFarmID = 1 AND JobName = N'Groom Database'") == lastRun)
            {
                Assert.True(DateTime.UtcNow < until, "Grooming did not run.");
                Thread.Sleep(1000);
            }

            // @recent leaves out the last hour, where other tests add samples. Among OS statistics
            // only the 20-day and 1-day samples remain, because the 40-day one was groomed.
            Assert.Equal(new[] { 1, 20 }, Days("SELECT DISTINCT UTCCollectionDateTime FROM dbo.SPOSStatistics WHERE UTCCollectionDateTime < @recent", now));
            Assert.Equal(new[] { 1, 20 }, Days("SELECT DISTINCT UTCCollectionDateTime FROM dbo.SPOSWMIStats WHERE UTCCollectionDateTime < @recent", now));
            // The SQL tables keep only the 1-day sample, since 20 days is past their 10-day limit.
            Assert.Equal(new[] { 1 }, Days("SELECT DISTINCT UTCCollectionDateTime FROM dbo.SPSQLInstance WHERE UTCCollectionDateTime < @recent", now));
            Assert.Equal(new[] { 1 }, Days("SELECT DISTINCT UTCCollectionDateTime FROM dbo.SPSQLDatabaseFile WHERE UTCCollectionDateTime < @recent", now));
        }

        /// <summary>
        /// Runs a query for a single value and casts it to T. The query must return a row, since a
        /// null cannot be cast to DateTime.
        /// </summary>
        private T Scalar<T>(string query)
        {
            using (System.Data.SqlClient.SqlConnection connection = service.Repository.Connect())
            using (System.Data.SqlClient.SqlCommand command = new System.Data.SqlClient.SqlCommand(query, connection))
                return (T)command.ExecuteScalar();
        }

        /// <summary>How many days before the time given the samples a query finds (those of the last hour left out) were taken, in order.</summary>
        private int[] Days(string query, DateTime now)
        {
            List<int> days = new List<int>();
            using (System.Data.SqlClient.SqlConnection connection = service.Repository.Connect())
            using (System.Data.SqlClient.SqlCommand command = new System.Data.SqlClient.SqlCommand(query, connection))
            {
                // Samples newer than one hour before now are excluded, so each query returns only
                // the old samples.
                command.Parameters.AddWithValue("@recent", now.AddHours(-1));
                using (System.Data.SqlClient.SqlDataReader reader = command.ExecuteReader())
                    while (reader.Read())
                        days.Add((int)Math.Round((now - reader.GetDateTime(0)).TotalDays));
            }
            // Rounding turns a sample stored 20 days before now into 20 despite small time
            // differences. DISTINCT in the queries and this sort fix the result's order.
            days.Sort();
            return days.ToArray();
        }

        /// <summary>Opens a report's node, chooses the filters offered under the names given, runs it and waits for its data.</summary>
        private static ReportControl RunReport(Form_Main main, ReportTypes type, params string[] choices)
        {
            // The node key is "report:" followed by the enum member's name.
            main.SelectNode("report:" + type);
            ReportControl report = main.CurrentView.Controls[0].Controls.OfType<ReportControl>().Single();
            // Each choice is tried in every visible filter. A filter without that text keeps its
            // selection, and within one list the last matching item wins.
            foreach (string choice in choices)
                foreach (ComboBox filter in Descendants(report).OfType<ComboBox>().Where(c => c.Visible))
                    for (int i = 0; i < filter.Items.Count; i++)
                        if (filter.Items[i].ToString() == choice)
                            filter.SelectedIndex = i;
            report.RunReport(true);
            FieldInfo data = typeof(ReportControl).GetField("reportData", BindingFlags.Instance | BindingFlags.NonPublic);
            BackgroundWorker worker = ((ReportData)data.GetValue(report)).bgWorker;
            // The worker is read after RunReport, so it is the one the run started. The helper
            // returns once the worker is no longer busy or 20 seconds have passed, and the caller
            // then checks the state.
            Pump(() => !worker.IsBusy, 20);
            return report;
        }

        private static string MessageText(Form box)
        {
            // Reads the message box form's private msgbox_text field to get the text it shows.
            return (string)box.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(box);
        }

        /// <summary>Lets the window's messages run until the condition holds (at most ten seconds).</summary>
        private static void Pump(Func<bool> done, int seconds = 10)
        {
            DateTime until = DateTime.UtcNow.AddSeconds(seconds);
            // The condition is tested before each pass, so a condition that already holds returns
            // at once. On timeout the helper returns quietly, and the caller's assertions fail
            // instead.
            while (!done() && DateTime.UtcNow < until)
            {
                // DoEvents runs queued window messages on this thread, which lets dialogs, timers
                // and the answers registered for them proceed.
                Application.DoEvents();
                Thread.Sleep(20);
            }
        }

        /// <summary>Opens the thresholds twice, each time showing the metric's warning and critical values; the first time sets its warning value and saves.</summary>
        private List<string> EditTwice(Dialogs dialogs, Action open, string metric, int warning)
        {
            List<string> shown = new List<string>();
            dialogs.Answer("Form_AlertThresholds", Closing(form =>
            {
                // The same answer serves both openings, and the count of shown tells them apart.
                AlertEditNumeric editor = Select(form, metric);
                // Records the values as warning/critical, for example "60/90".
                shown.Add(Input(editor, "numWarningStart").Value + "/" + Input(editor, "numCriticalStart").Value);
                if (shown.Count == 1)
                    Type(Input(editor, "numWarningStart"), warning);
                Click(form, "OK");
            }));
            // Each open returns only after the answered dialog has closed, so the second opening
            // sees the first one's save.
            open();
            open();
            // An exception from either answer is asserted only here, after both openings.
            Assert.Null(failure);
            return shown;
        }

        /// <summary>The warning threshold the repository holds for a server's or a farm's metric.</summary>
        private int Stored(int server, int farm, int metric)
        {
            // Threshold rows are keyed by server, farm and page, with page 0 here. A server row
            // has farm 0 and a farm row has server 0, as the callers pass.
            using (System.Data.SqlClient.SqlConnection connection = service.Repository.Connect())
            using (System.Data.SqlClient.SqlCommand command = new System.Data.SqlClient.SqlCommand(
                "SELECT WarningThreshold FROM dbo.SPMetricThreshold WHERE SPServerID = @server AND SPFarmID = @farm AND SPMonitoredPageID = 0 AND Metric = @metric", connection))
            {
                command.Parameters.AddWithValue("@server", server);
                command.Parameters.AddWithValue("@farm", farm);
                command.Parameters.AddWithValue("@metric", metric);
                // A missing row returns null, and the int cast then throws, failing the test.
                return (int)command.ExecuteScalar();
            }
        }

        private static AlertEditNumeric Select(Form form, string metric)
        {
            AdvTree tree = Descendants(form).OfType<AdvTree>().Single();
            // Metrics are second-level nodes under the tree's top nodes, and Single requires
            // exactly one with the given name.
            tree.SelectedNode = tree.Nodes.Cast<Node>().SelectMany(n => n.Nodes.Cast<Node>()).Single(n => n.Text == metric);
            // The numeric editor is looked up after the selection, so it belongs to the chosen
            // metric.
            return Descendants(form).OfType<AlertEditNumeric>().Single();
        }

        private static DevComponents.Editors.DoubleInput Input(Control editor, string name)
        {
            // Finds the input by control name, such as numWarningStart or numCriticalStart.
            return Descendants(editor).OfType<DevComponents.Editors.DoubleInput>().Single(c => c.Name == name);
        }

        /// <summary>An answer to a dialog that closes the dialog when it fails, and fails the test at its end.</summary>
        private Action<Form> Closing(Action<Form> answer)
        {
            // If the answer throws, the exception is stored and the form is closed, so the modal
            // call that opened the dialog returns instead of waiting forever.
            return form =>
            {
                try
                {
                    answer(form);
                }
                catch (Exception e)
                {
                    failure = e;
                    form.Close();
                }
            };
        }

        /// <summary>Enters a value as its user does: the field takes the focus, then the value.</summary>
        private static void Type(DevComponents.Editors.DoubleInput input, double value)
        {
            input.Focus();
            input.Value = value;
        }

        private static void Click(Control form, string button)
        {
            // Buttons are matched by their text, which must be unique on the form.
            Descendants(form).OfType<Button>().Single(b => b.Text == button).PerformClick();
        }
    }
}
