/*
 * Checks console rules that run without a service. Report titles, custom and deployable flags and
 * descriptions are read for a few report types. A multi-select list is filled from comma-separated
 * text and read back. A graph type numbers its visible series, skipping a hidden one, and drops
 * added series while keeping its defaults. Each page scheduling group maps to its schedule text.
 * Each test calls the console's static helpers or a graph type directly and asserts on the result.
 */
using System.Windows.Forms;
using Melretro.SharePoint.DiagnosticManager.ManagementConsole;
using Melretro.SharePoint.DiagnosticManager.ManagementConsole.Views.Graphs;
using Xunit;

namespace Tests.Console
{
    /// <summary>The report attributes the report views match drill-through paths against, and their filter lists.</summary>
    public class ReportRulesTests
    {
        [Theory]
        [InlineData(ReportTypes.FarmSummary, "Farm Summary")]
        [InlineData(ReportTypes.AlertHistoryFarm, "Alert History (Farms)")]
        [InlineData(ReportTypes.CPUSummary, "CPU Statistics")]
        public void ReportTitlesAreTheNamesTheReportsShow(ReportTypes report, string title)
        {
            // The expected titles differ from the member names, for example CPUSummary shows as
            // "CPU Statistics", so a title is not derived from the enum name.
            Assert.Equal(title, ReportsHelpers.GetReportTitle(report));
        }

        [Fact]
        public void OnlyTheCustomReportIsCustomAndAReportWithoutTheAttributeIsNotDeployable()
        {
            Assert.True(ReportsHelpers.IsCustomReport(ReportTypes.Custom));
            Assert.False(ReportsHelpers.IsCustomReport(ReportTypes.TopPages));
            // TopPages is deployable, while WebApplicationDocumentComposition, which by the test
            // name has no attribute, reads as not deployable instead of failing.
            Assert.True(ReportsHelpers.IsReportDeployable(ReportTypes.TopPages));
            Assert.False(ReportsHelpers.IsReportDeployable(ReportTypes.WebApplicationDocumentComposition));
            // Only non-emptiness is asserted for the descriptions, so their wording can change
            // without breaking the test.
            Assert.NotEqual("", ReportsHelpers.GetReportShortDescription(ReportTypes.TopPages));
            Assert.NotEqual("", ReportsHelpers.GetReportLongDescription(ReportTypes.TopPages));
        }

        [Fact]
        public void SelectionsRoundTripThroughTheirCsvList()
        {
            // MultiSimple allows several selected items at once, which this round trip needs for
            // its two selections.
            ListBox list = new ListBox { SelectionMode = SelectionMode.MultiSimple };
            list.Items.AddRange(new object[] { "Errors", "Warnings", "Info" });

            // The input covers the matching rules: " warnings " matches "Warnings" despite its
            // case and spaces, while the empty entry between the commas and "Missing" select
            // nothing.
            ReportsHelpers.SelectItemsInCSVList(list, " warnings ,Errors,,Missing");

            // The output follows list order, not input order, and is joined with a comma and a
            // space, so Errors comes before Warnings.
            Assert.Equal("Errors, Warnings", ReportsHelpers.GetSelectedItemsAsCSVList(list));
        }
    }

    /// <summary>The graph series rules the graph containers plot by.</summary>
    public class GraphTypeRulesTests
    {
        [Fact]
        public void SeriesPositionsCountOnlyTheVisibleSeries()
        {
            // Series 11, built with the flag true, is kept in Metrics but gets no visible
            // position, as the asserts below show.
            GraphType graph = new GraphType(1);
            graph.AddSeries(new GraphSeries(10, "_Total", "Total"));
            graph.AddSeries(new GraphSeries(11, true));
            graph.AddSeries(new GraphSeries(12, null, "Other"));

            // Positions skip series 11, so 10 is at 0 and 12 at 1. Series 12 was added with a null
            // instance and is found with "", so the lookup treats the two alike.
            Assert.Equal(1, graph.GetMetricSeries(12, ""));
            Assert.Equal(0, graph.GetMetricSeries(10, "_Total"));
            // -1 is returned for a series that has no visible position.
            Assert.Equal(-1, graph.GetMetricSeries(11, null));
            Assert.Equal(2, graph.VisibleSeriesCount);
            // Metrics and Counters keep every series in the order it was added, hidden ones
            // included.
            Assert.Equal(new[] { 10, 11, 12 }, graph.Metrics);
            Assert.Equal("_Total", graph.Counters[0].Instance);
        }

        [Fact]
        public void ClearingAddedSeriesKeepsTheDefaults()
        {
            // The built-in graph starts with two series, and ClearAddedSeries removes only the one
            // added afterwards, as the count of 2 shows.
            GraphType graph = Globals.GraphTypeCollection.GetGraphType(BuiltinGraphs.OS_CPU_USERvsPRIV).Clone();
            graph.AddSeries(31003, null, "Added");

            graph.ClearAddedSeries();

            Assert.Equal(2, graph.SeriesCount);
            // Id 0 has no graph type, and the lookup returns null instead of throwing.
            Assert.Null(Globals.GraphTypeCollection.GetGraphType(0));
        }
    }
}

namespace Tests.Console
{
    /// <summary>The schedule text of a monitored page, by its scheduling groups.</summary>
    public class PageScheduleTests
    {
        [Theory]
        [InlineData(3, "page load time every minute", "page component analysis every 15 minutes")]
        [InlineData(2, "page load time every 15 minutes", "page component analysis every 60 minutes")]
        [InlineData(1, "page load time every 60 minutes", "page component analysis every 4 hours")]
        public void EachGroupHasItsPeriod(int group, string load, string details)
        {
            // Higher group numbers run more often. Group 3 loads every minute and analyses
            // components every 15 minutes, while group 1 loads every 60 minutes and analyses every
            // 4 hours.
            Assert.Equal(load, Melretro.SharePoint.DiagnosticManager.ManagementConsole.Globals.GetPageLoadScheduleGroup(group));
            Assert.Equal(details, Melretro.SharePoint.DiagnosticManager.ManagementConsole.Globals.GetPageDetailsScheduleGroup(group));
        }
    }
}
