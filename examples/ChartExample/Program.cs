// The chart library's example: builds a Chart fed by each data provider (XML, list, crosstab),
// adds annotations, hit-tests and moves one, saves the chart's settings through the designer's
// binary round trip and through the designer's XML persistors, loads them back into new charts,
// and writes the chart to a PNG. Run it under a display (xvfb-run); the first argument is the
// output folder.
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.IO;
using DravoTec.Designer;
using DravoTec.WinForms;
using DravoTec.WinForms.Adornments;
using DravoTec.WinForms.Annotation;
using DravoTec.WinForms.DataProviders;
using DravoTec.WinForms.Internal;

namespace ChartExample
{
	/// <summary>
	/// One item for the list provider: a page with its load time and size, three of which are put
	/// in a list below.
	/// </summary>
	public class PageSample
	{
		public string Page { get; set; }
		public double LoadTime { get; set; }
		public double Size { get; set; }
	}

	static class Program
	{
		[STAThread]
		static int Main(string[] args)
		{
			// With no argument the charts go to a ChartExample folder under the temp path;
			// CreateDirectory does nothing when the folder already exists.
			string folder = args.Length > 0 ? args[0] : Path.Combine(Path.GetTempPath(), "ChartExample");
			Directory.CreateDirectory(folder);

			XmlDataProvider xml = new XmlDataProvider();
			// The COLUMNS block declares Day as a string and Home and Search as doubles, and the
			// three ROW elements give their values for Mon, Tue and Wed.
			xml.LoadXml("<DATA><COLUMNS><COLUMN NAME=\"Day\" TYPE=\"string\"/><COLUMN NAME=\"Home\" TYPE=\"double\"/>" +
				"<COLUMN NAME=\"Search\" TYPE=\"double\"/></COLUMNS><ROW Day=\"Mon\" Home=\"1.2\" Search=\"2.4\"/>" +
				"<ROW Day=\"Tue\" Home=\"1.5\" Search=\"2.1\"/><ROW Day=\"Wed\" Home=\"0.9\" Search=\"3.0\"/></DATA>");
			Chart xmlChart = NewChart("Load time by day (XML provider)", xml);

			List<PageSample> samples = new List<PageSample>();
			samples.Add(new PageSample { Page = "/default.aspx", LoadTime = 0.8, Size = 120 });
			samples.Add(new PageSample { Page = "/news.aspx", LoadTime = 1.9, Size = 340 });
			samples.Add(new PageSample { Page = "/search.aspx", LoadTime = 1.1, Size = 210 });
			Chart listChart = NewChart("Pages (list provider)", new ListProvider(samples));

			DataTable table = new DataTable();
			table.Columns.Add("Server", typeof(string));
			table.Columns.Add("Hour", typeof(string));
			table.Columns.Add("Availability", typeof(double));
			// Two servers times hours 8 to 11 give eight rows; WFE1 gets 99.0 + hour / 10.0 (99.8
			// at 8, 100.1 at 11) and WFE2 gets 97.5 - hour / 20.0 (97.1 at 8, 96.95 at 11), both
			// in double division.
			foreach (string server in new[] { "WFE1", "WFE2" })
				for (int hour = 8; hour < 12; hour++)
					table.Rows.Add(server, hour + ":00", server == "WFE1" ? 99.0 + hour / 10.0 : 97.5 - hour / 20.0);
			// Built by hand rather than through NewChart because its three FieldMaps, which take
			// row headings from Hour, column headings from Server and values from Availability,
			// are added before the data source is assigned.
			Chart crosstabChart = new Chart();
			crosstabChart.Titles.Add(new TitleDockable("Availability by server (crosstab provider)"));
			crosstabChart.DataSourceSettings.Fields.Add(new FieldMap("Hour", FieldUsage.RowHeading));
			crosstabChart.DataSourceSettings.Fields.Add(new FieldMap("Server", FieldUsage.ColumnHeading));
			crosstabChart.DataSourceSettings.Fields.Add(new FieldMap("Availability", FieldUsage.Value));
			crosstabChart.DataSource = new CrosstabDataProvider(table);
			Report(crosstabChart);

			GradientBackground background = new GradientBackground();
			background.ColorFrom = Color.White;
			background.ColorTo = Color.FromArgb(215, 225, 243);
			background.EffectArea = 90;
			xmlChart.Background = background;
			// The annotations below lie inside this 500 by 320 area: the note at (300, 60) and the
			// box spanning x 380 to 440 and y 150 to 190.
			xmlChart.Size = new Size(500, 320);
			Annotations annotations = new Annotations();
			annotations.Chart = xmlChart;
			annotations.EnableUI = true;
			AnnotationText note = new AnnotationText("Search is slow on Wednesday");
			note.Left = 300;
			note.Top = 60;
			annotations.List.Add(note);
			AnnotationRectangle box = new AnnotationRectangle();
			box.Left = 380;
			box.Top = 150;
			box.Width = 60;
			box.Height = 40;
			box.Color = Color.FromArgb(80, Color.Orange);
			annotations.List.Add(box);
			// The point (410, 170) is the box's middle, so the comparison prints whether the hit
			// test returned that same box object.
			AnnotationObject hit = annotations.HitTest(box.Left + 30, box.Top + 20);
			Console.WriteLine("Hit test at the box's middle finds the box: {0}", hit == box);
			// After the move the box spans x 340 to 400; the test point 340 + 90 = 430 lies where
			// the box was but not where it is, so the output shows whether hit testing follows the
			// new position.
			box.Left -= 40;
			Console.WriteLine("The box moved to ({0}, {1}); hit test at its old right edge finds: {2}", box.Left, box.Top,
				annotations.HitTest(box.Left + 90, box.Top + 20) == null ? "nothing" : "something");

			// Binary: the designer's round trip (the chart's Export and Import), as its wizard uses it.
			IDesignHost designer = new ChartDesigner();
			string binaryFile = Path.Combine(folder, "chart-settings.bin");
			// The two-argument SerializeObject returns the chart's settings, written out as bytes;
			// the three-argument call below reads such a stream back into a new chart.
			File.WriteAllBytes(binaryFile, designer.SerializeObject(xmlChart, typeof(Chart)).ToArray());
			Chart binaryCopy = new Chart();
			designer.SerializeObject(binaryCopy, typeof(Chart), new MemoryStream(File.ReadAllBytes(binaryFile)));
			// The cast relies on the first extension of the loaded chart being the Annotations
			// object attached to xmlChart.
			Annotations loaded = (Annotations)binaryCopy.Extensions[0];
			Console.WriteLine("Binary settings loaded: title \"{0}\", {1} annotations, background {2}", binaryCopy.Titles[0].Text,
				loaded.List.Count, binaryCopy.Background.GetType().Name);

			// XML: the designer's XML writer and reader, on the chart's settings.
			string xmlFile = Path.Combine(folder, "chart-settings.xml");
			// writer.Dispose is called inside the using block, so whatever it writes on disposal
			// reaches the file before the stream is closed.
			using (FileStream stream = File.Create(xmlFile))
			{
				XmlWriterPersistor writer = new XmlWriterPersistor(stream, CultureInfo.InvariantCulture, PersFlags.None);
				writer.Start(xmlChart, "CHART", PersFlags.None);
				// The same ChartSettings.Serialize does both directions: true with the writer
				// here, false with the reader below, both using InvariantCulture.
				new ChartSettings(xmlChart).Serialize(true, writer);
				writer.Dispose();
			}
			// This chart starts with no title; loading gives it one.
			Chart xmlCopy = new Chart();
			using (FileStream stream = File.OpenRead(xmlFile))
			{
				XmlDocumentPersistor reader = new XmlDocumentPersistor(stream, xmlCopy, CultureInfo.InvariantCulture);
				reader.Start(xmlCopy, null, PersFlags.None);
				new ChartSettings(xmlCopy).Serialize(false, reader);
				reader.Dispose();
			}
			Console.WriteLine("XML settings loaded: title \"{0}\", legend {1}, staggered {2}", xmlCopy.Titles[0].Text,
				xmlCopy.LegendBox.Visible, xmlCopy.AxisX.Staggered);

			string png = Path.Combine(folder, "chart.png");
			xmlChart.ExportImage(png);
			listChart.ExportImage(Path.Combine(folder, "list.png"));
			crosstabChart.ExportImage(Path.Combine(folder, "crosstab.png"));
			// Only the first image's size is printed; the list and crosstab charts are written
			// beside it.
			Console.WriteLine("Wrote {0} ({1} bytes)", png, new FileInfo(png).Length);
			return 0;
		}

		/// <summary>
		/// The title is added before Report runs because Report reads Titles[0].
		/// </summary>
		static Chart NewChart(string title, object dataSource)
		{
			Chart chart = new Chart();
			chart.Titles.Add(new TitleDockable(title));
			chart.DataSource = dataSource;
			Report(chart);
			return chart;
		}

		static void Report(Chart chart)
		{
			Console.WriteLine("{0}: {1} series x {2} points", chart.Titles[0].Text, chart.Data.Series, chart.Data.Points);
			for (int s = 0; s < chart.Data.Series; s++)
			{
				string values = "";
				for (int p = 0; p < chart.Data.Points; p++)
					values += string.Format(CultureInfo.InvariantCulture, " {0}={1}", chart.AxisX.Labels[p], chart.Data[s, p]);
				Console.WriteLine("  {0}:{1}", chart.Series[s].Text, values);
			}
		}
	}

	/// <summary>
	/// A chart's settings as the designer's persistors see them: title, legend, axis and background.
	/// </summary>
	class ChartSettings : DravoTec.Designer.IPersistable
	{
		readonly Chart chart;

		public ChartSettings(Chart chart)
		{
			this.chart = chart;
		}

		/// <summary>
		/// The chart's current values are read into locals first; each ref call then writes them
		/// when saving or replaces them with the stored values when loading, and only loading
		/// copies them back.
		/// </summary>
		public void Serialize(bool saving, DravoTec.Designer.IPersistBase persist)
		{
			string title = chart.Titles.Count > 0 ? chart.Titles[0].Text : null;
			bool legend = chart.LegendBox.Visible, staggered = chart.AxisX.Staggered;
			// A chart whose background is not a GradientBackground gets a fresh one here, so on
			// loading the gradient assigned at the end replaces any other kind of background.
			GradientBackground gradient = chart.Background as GradientBackground ?? new GradientBackground();
			Color from = gradient.ColorFrom, to = gradient.ColorTo;
			persist.Serialize("Title", ref title);
			persist.Serialize("Legend", ref legend, true);
			persist.Serialize("Staggered", ref staggered, false);
			persist.Serialize("BackgroundFrom", ref from);
			persist.Serialize("BackgroundTo", ref to);
			if (saving)
				return;
			// A chart with no title gets an empty one, so Titles[0] exists before its text is set.
			if (chart.Titles.Count == 0)
				chart.Titles.Add(new TitleDockable());
			chart.Titles[0].Text = title;
			chart.LegendBox.Visible = legend;
			chart.AxisX.Staggered = staggered;
			gradient.ColorFrom = from;
			gradient.ColorTo = to;
			chart.Background = gradient;
		}
	}
}
