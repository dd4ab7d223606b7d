/*
 * Feeds each kind of data provider to a new chart through its DataSource property and checks the
 * series, values and x-axis labels the chart ends up with. XML rows may be written as attributes
 * or as child elements under a COLUMNS schema. Lists may hold objects or inner lists. The crosstab
 * provider pivots a table by the chart's DataSourceSettings field maps, which must be added before
 * DataSource is set. Missing values are expected as NaN, and a bad schema or a missing row heading
 * as an exception whose message names the problem.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using DravoTec.WinForms;
using DravoTec.WinForms.DataProviders;
using DravoTec.WinForms.Internal;
using Xunit;

namespace Tests.Chart
{
	using Chart = DravoTec.WinForms.Chart;

	public class DataProviderTests
	{
		/// <summary>
		/// Schema shared by the XML tests: the string column becomes the x-axis labels and the
		/// double column the only series, named Load.
		/// </summary>
		const string Columns = "<COLUMNS><COLUMN NAME=\"Day\" TYPE=\"string\"/><COLUMN NAME=\"Load\" TYPE=\"double\"/></COLUMNS>";

		/// <summary>
		/// Row object for the list provider: the string property gives the labels and the int
		/// property the single series, as ListProviderObjectsReachTheChart checks.
		/// </summary>
		public class Sample
		{
			public string Page { get; set; }
			public int Hits { get; set; }
		}

		/// <summary>
		/// Setting DataSource is what makes the chart read the provider, so the returned chart
		/// already holds the data, and any exception the provider throws comes out of this call,
		/// which the failure tests rely on.
		/// </summary>
		static Chart Feed(object dataSource)
		{
			Chart chart = new Chart();
			chart.DataSource = dataSource;
			return chart;
		}

		[Fact]
		public void XmlProviderRowsReachTheChart()
		{
			XmlDataProvider xml = new XmlDataProvider();
			xml.LoadXml("<DATA>" + Columns + "<ROW Day=\"Mon\" Load=\"1.5\"/><ROW Day=\"Tue\" Load=\"2.25\"/></DATA>");

			Chart chart = Feed(xml);

			Assert.Equal(1, chart.Data.Series);
			Assert.Equal("Load", chart.Series[0].Text);
			// Data is indexed series first, then point, so [0, 1] is Load's second row, 2.25.
			Assert.Equal(new[] { 1.5, 2.25 }, new[] { chart.Data[0, 0], chart.Data[0, 1] });
			Assert.Equal("Tue", chart.AxisX.Labels[1]);
		}

		[Fact]
		public void XmlProviderReadsRowsWrittenAsElementsAndMissingFieldsAsHidden()
		{
			XmlDataProvider xml = new XmlDataProvider();
			// The second ROW has no Load element, so its point is expected as NaN rather than zero
			// or an error.
			xml.LoadXml("<DATA>" + Columns + "<ROW><Day>Mon</Day><Load>3</Load></ROW><ROW><Day>Tue</Day></ROW></DATA>");

			Chart chart = Feed(xml);

			Assert.Equal(3.0, chart.Data[0, 0]);
			Assert.True(double.IsNaN(chart.Data[0, 1]));
		}

		[Fact]
		public void XmlProviderRejectsAnUnknownColumnTypeWithItsMessage()
		{
			XmlDataProvider xml = new XmlDataProvider();
			xml.LoadXml("<DATA><COLUMNS><COLUMN NAME=\"Load\" TYPE=\"money\"/></COLUMNS><ROW Load=\"1\"/></DATA>");

			// Assert.Throws matches the exact type, so the provider must throw a plain Exception
			// and not a subclass of it.
			Exception e = Assert.Throws<Exception>(() => Feed(xml));
			Assert.Contains("TYPE", e.Message);
		}

		[Fact]
		public void ListProviderObjectsReachTheChart()
		{
			List<Sample> samples = new List<Sample> { new Sample { Page = "/a", Hits = 4 }, new Sample { Page = "/b", Hits = 7 } };

			Chart chart = Feed(new ListProvider(samples));

			Assert.Equal("Hits", chart.Series[0].Text);
			Assert.Equal(7.0, chart.Data[0, 1]);
			Assert.Equal("/b", chart.AxisX.Labels[1]);
		}

		[Fact]
		public void ListOfListsGivesOneSeriesPerInnerListAndHidesWhatTheShorterOneLacks()
		{
			// Inner lists of 3 and 1 values: the point count follows the longer one, so the second
			// series has its points 1 and 2 as NaN, and series are named by position, the second
			// as Field2.
			IList lists = new ArrayList { new ArrayList { 1.0, 2.0, 3.0 }, new ArrayList { 5.0 } };

			Chart chart = Feed(new ListProvider(lists));

			Assert.Equal(2, chart.Data.Series);
			Assert.Equal(3, chart.Data.Points);
			Assert.Equal("Field2", chart.Series[1].Text);
			Assert.Equal(3.0, chart.Data[0, 2]);
			Assert.True(double.IsNaN(chart.Data[1, 2]));
		}

		/// <summary>
		/// Four rows over two servers and two hours; WFE2's rows come in reverse hour order, so the
		/// pivot must place them by hour and not by arrival.
		/// </summary>
		static DataTable Availability()
		{
			DataTable table = new DataTable();
			table.Columns.Add("Server", typeof(string));
			table.Columns.Add("Hour", typeof(string));
			table.Columns.Add("Up", typeof(double));
			table.Rows.Add("WFE1", "8:00", 99.0);
			table.Rows.Add("WFE1", "9:00", 98.0);
			table.Rows.Add("WFE2", "9:00", 97.0);
			table.Rows.Add("WFE2", "8:00", 96.0);
			return table;
		}

		[Fact]
		public void CrosstabPivotsRowsIntoSeriesAndPoints()
		{
			Chart chart = new Chart();
			// The three maps say which column gives the points (Hour), which the series (Server)
			// and which the values (Up).
			chart.DataSourceSettings.Fields.Add(new FieldMap("Hour", FieldUsage.RowHeading));
			chart.DataSourceSettings.Fields.Add(new FieldMap("Server", FieldUsage.ColumnHeading));
			chart.DataSourceSettings.Fields.Add(new FieldMap("Up", FieldUsage.Value));

			chart.DataSource = new CrosstabDataProvider(Availability());

			Assert.Equal(new[] { "WFE1", "WFE2" }, new[] { chart.Series[0].Text, chart.Series[1].Text });
			Assert.Equal(2, chart.Data.Points);
			// WFE2's rows come in the other order; a row key seen before keeps its point.
			Assert.Equal(96.0, chart.Data[1, 0]);
			Assert.Equal(97.0, chart.Data[1, 1]);
			Assert.Equal("9:00", chart.AxisX.Labels[1]);
		}

		[Fact]
		public void CrosstabWithoutARowHeadingFailsWithItsMessage()
		{
			Chart chart = new Chart();
			chart.DataSourceSettings.Fields.Add(new FieldMap("Server", FieldUsage.ColumnHeading));
			chart.DataSourceSettings.Fields.Add(new FieldMap("Up", FieldUsage.Value));

			// No RowHeading map is added, so setting DataSource is itself expected to throw.
			Exception e = Assert.Throws<Exception>(() => chart.DataSource = new CrosstabDataProvider(Availability()));
			Assert.Contains("row heading", e.Message);
		}

		[Fact]
		public void CrosstabNamesANullColumnHeadingOther()
		{
			DataTable table = Availability();
			// A fifth row with a null Server adds a third series named Other, and its 8:00 value
			// lands on point 0, the point 8:00 got from WFE1's first row.
			table.Rows.Add(null, "8:00", 95.0);
			Chart chart = new Chart();
			chart.DataSourceSettings.Fields.Add(new FieldMap("Hour", FieldUsage.RowHeading));
			chart.DataSourceSettings.Fields.Add(new FieldMap("Server", FieldUsage.ColumnHeading));
			chart.DataSourceSettings.Fields.Add(new FieldMap("Up", FieldUsage.Value));

			chart.DataSource = new CrosstabDataProvider(table);

			Assert.Equal("Other", chart.Series[2].Text);
			Assert.Equal(95.0, chart.Data[2, 0]);
		}
	}
}
