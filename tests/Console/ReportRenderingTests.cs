/*
 * Renders each canned report control without running its background worker. A form hosts the
 * control. Each private DataSet field is filled with a one-row table whose columns are the
 * DataField names read from the control's embedded report definition. The worker's completion
 * handler is then invoked by reflection. The test expects the Rendered state and one DataGridView
 * in the viewer for each data set. A timer closes any modal box a failing report opens, so the
 * state assertion reports the failure instead of the test hanging on a dialog.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using Melretro.SharePoint.DiagnosticManager.ManagementConsole;
using Xunit;
using static Tests.Console.ConsoleWindow;

namespace Tests.Console
{
    /// <summary>
    /// Each report control renders the data sets its worker fetched through its embedded report
    /// definition: the definition loads, declares every parameter the control sets, and the viewer
    /// shows a table for each data set.
    /// </summary>
    [Collection("Console windows")]
    public class ReportRenderingTests
    {
        /// <summary>
        /// Private instance members: the data set fields, reportData, reportViewer and the
        /// completion handler are all reached with these flags.
        /// </summary>
        private const BindingFlags Members = BindingFlags.Instance | BindingFlags.NonPublic;

        [Theory]
        [InlineData(typeof(ActiveAlerts), 1)]
        [InlineData(typeof(AlertHistory), 1)]
        [InlineData(typeof(AlertHistoryContentSummary), 1)]
        [InlineData(typeof(AlertHistoryFarm), 1)]
        [InlineData(typeof(AlertHistoryPages), 1)]
        [InlineData(typeof(ContentDatabaseSummary), 1)]
        [InlineData(typeof(FarmSummary), 2)]
        [InlineData(typeof(SQLServerInventory), 4)]
        [InlineData(typeof(TopPages), 1)]
        [InlineData(typeof(TopSites), 2)]
        [InlineData(typeof(TopSiteCollections), 2)]
        [InlineData(typeof(TopWebApplications), 2)]
        [InlineData(typeof(WebApplicationSummary), 4)]
        public void TheReportRendersATableForEachDataSet(Type reportType, int dataSets)
        {
            // A logger is created only when none is set, so a log set by an earlier test in the
            // collection is kept.
            if (Globals.TraceLog == null)
                Globals.TraceLog = BBS.TracerX.Logger.GetLogger("Tests.Console");
            var report = (ReportControl)Activator.CreateInstance(reportType);
            using (var form = new Form { Width = 900, Height = 700 })
            using (var closeErrorBoxes = new Timer { Interval = 200 })
            {
                report.Dock = DockStyle.Fill;
                form.Controls.Add(report);
                // The form is shown before rendering so the control has its windows, as it would
                // on screen.
                form.Show();
                // A report that fails shows a message box; closing it lets the state tell.
                closeErrorBoxes.Tick += (s, e) =>
                {
                    // ToArray takes a snapshot of the open forms, because closing one changes
                    // Application.OpenForms while the loop runs.
                    foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToArray())
                        box.Close();
                };
                closeErrorBoxes.Start();

                // What the worker left: a row in each data set, with the columns the definition reads.
                string[] columns = FieldsOfDefinition(reportType).Concat(new[] { "SPMonitoredPageID" }).Distinct().ToArray();
                // Each private DataSet field gets its own new data set, so no two fields share a
                // table.
                foreach (FieldInfo field in reportType.GetFields(Members).Where(f => f.FieldType == typeof(DataSet)))
                {
                    var data = new DataSet();
                    DataTable table = data.Tables.Add();
                    foreach (string column in columns)
                        table.Columns.Add(column, typeof(object));
                    // One row with the value 1 in every column, so no table the report binds is
                    // empty.
                    table.Rows.Add(columns.Select(c => (object)1).ToArray());
                    field.SetValue(report, data);
                }
                var reportData = (ReportData)typeof(ReportControl).GetField("reportData", Members).GetValue(report);
                // A new worker that never runs is passed to the handler as its sender.
                reportData.bgWorker = new BackgroundWorker();
                // One range of the last seven days gives the report a period to render with.
                reportData.dateRanges.Add(new DateRange { UtcStart = DateTime.UtcNow.AddDays(-7), UtcEnd = DateTime.UtcNow });

                // Passing no error and no cancellation makes the handler take its success path, as
                // if the worker had finished normally.
                reportType.GetMethod("bgWorker_RunWorkerCompleted", Members)
                    .Invoke(report, new object[] { reportData.bgWorker, new RunWorkerCompletedEventArgs(null, null, false) });

                Assert.Equal(ReportControl.UIState.Rendered, report.State);
                var viewer = (Control)typeof(ReportControl).GetField("reportViewer", Members).GetValue(report);
                // Tables are counted among all descendants of the viewer, nested ones included.
                Assert.Equal(dataSets, Descendants(viewer).OfType<DataGridView>().Count());
            }
        }

        /// <summary>
        /// Loads the definition embedded under the report type's name and returns the text of every
        /// DataField element in document order, duplicates kept.
        /// </summary>
        private static string[] FieldsOfDefinition(Type reportType)
        {
            var definition = new XmlDocument();
            definition.Load(reportType.Assembly.GetManifestResourceStream(
                "Melretro.SharePoint.DiagnosticManager.ManagementConsole.Reports.ReportDefinitions." + reportType.Name + ".rdl"));
            return definition.GetElementsByTagName("DataField").Cast<XmlElement>().Select(e => e.InnerText).ToArray();
        }
    }
}
