// Stand-in for the DravoTec chart core: the chart's parts (data, series, axes, titles, legend), its
// enums and event types, as the console and the chart add-ons use them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;

namespace DravoTec.WinForms
{
	public enum DockArea { Top, Right }
	public enum Gallery { Lines }
	public enum Stacked { No }
	public enum AxisFormat { None, DateTime }
	public enum HitType { None, Background, Title, PlotArea, Point, Annotation }

	/// <summary>The chart's values: Series x Points; a missing value is Hidden.</summary>
	public class ChartData
	{
		public static readonly double Hidden = double.NaN;
		readonly List<List<double>> values = new List<List<double>>();
		int points;
		internal event EventHandler Changed;

		public int Series
		{
			get { return values.Count; }
			set
			{
				while (values.Count > value)
					values.RemoveAt(values.Count - 1);
				while (values.Count < value)
					values.Add(new List<double>());
				OnChanged();
			}
		}

		public int Points
		{
			get { return points; }
			set { points = value; OnChanged(); }
		}

		/// <summary>Setting a value past the current size grows the chart to hold it.</summary>
		public double this[int series, int point]
		{
			get
			{
				List<double> row = values[series];
				return point < row.Count ? row[point] : Hidden;
			}
			set
			{
				if (series >= values.Count)
					Series = series + 1;
				List<double> row = values[series];
				while (row.Count <= point)
					row.Add(Hidden);
				row[point] = value;
				if (point >= points)
					points = point + 1;
				OnChanged();
			}
		}

		public void Clear()
		{
			values.Clear();
			points = 0;
			OnChanged();
		}

		void OnChanged()
		{
			if (Changed != null)
				Changed(this, EventArgs.Empty);
		}
	}

	public class SeriesAttributes
	{
		public string Text { get; set; }
		public Color Color { get; set; }
	}

	/// <summary>Per-series attributes; asking for a series past the end creates it.</summary>
	public class SeriesAttributesCollection
	{
		readonly List<SeriesAttributes> items = new List<SeriesAttributes>();

		public int Count { get { return items.Count; } }

		public SeriesAttributes this[int index]
		{
			get
			{
				while (items.Count <= index)
					items.Add(new SeriesAttributes { Color = Chart.Palette[items.Count % Chart.Palette.Length] });
				return items[index];
			}
		}

		public void Clear() { items.Clear(); }
	}

	/// <summary>Axis labels by point index; setting one past the end grows the list.</summary>
	public class LabelCollection
	{
		readonly List<string> items = new List<string>();

		public int Count { get { return items.Count; } }

		public string this[int index]
		{
			get { return index < items.Count ? items[index] : null; }
			set
			{
				while (items.Count <= index)
					items.Add(null);
				items[index] = value;
			}
		}

		public void Clear() { items.Clear(); }
	}

	public class Axis
	{
		readonly LabelCollection labels = new LabelCollection();
		public bool Staggered { get; set; }
		public string Title { get; set; }
		public LabelCollection Labels { get { return labels; } }
	}

	public class LegendBox
	{
		public LegendBox() { Visible = true; }
		public bool Visible { get; set; }
	}

	public class TitleDockable
	{
		public TitleDockable() { Font = new Font("Arial", 10f, FontStyle.Bold); }
		public TitleDockable(string text) : this() { Text = text; }
		public Font Font { get; set; }
		public string Text { get; set; }
	}

	public class TitleCollection : CollectionBase
	{
		public int Add(TitleDockable title) { return List.Add(title); }
		public void AddRange(TitleDockable[] titles) { foreach (TitleDockable t in titles) List.Add(t); }
		public TitleDockable this[int index] { get { return (TitleDockable)List[index]; } }
	}

	/// <summary>What lies under a point of the chart.</summary>
	public class HitTestEventArgs : EventArgs
	{
		public HitTestEventArgs(HitType hitType, int x, int y, int series, int point, object obj)
		{
			HitType = hitType; X = x; Y = y; Series = series; Point = point; Object = obj;
		}
		public HitType HitType { get; private set; }
		public int X { get; private set; }
		public int Y { get; private set; }
		public int Series { get; private set; }
		public int Point { get; private set; }
		public object Object { get; private set; }
	}

	public delegate void HitTestEventHandler(object sender, HitTestEventArgs e);

	/// <summary>Asks for the tooltip of what is under the mouse; a handler may change Text (empty hides it).</summary>
	public class GetTipEventArgs : HitTestEventArgs
	{
		public GetTipEventArgs(HitTestEventArgs hit, string text)
			: base(hit.HitType, hit.X, hit.Y, hit.Series, hit.Point, hit.Object)
		{
			Text = text;
		}
		public string Text { get; set; }
	}

	public delegate void GetTipEventHandler(object sender, GetTipEventArgs e);

	/// <summary>What an extension reports about itself.</summary>
	public class ExtensionInfo
	{
		public string Name { get; set; }
		public short Version { get; set; }
		public string ActionText { get; set; }
		public string WizardPages { get; set; }
		public StringDictionary ActionMap { get; set; }
		public string SelectChartGallery { get; set; }
	}
}

namespace DravoTec.WinForms.Adornments
{
	/// <summary>Paints the chart's background.</summary>
	public abstract class Background : DravoTec.WinForms.Internal.IPersistable
	{
		public abstract void Paint(Graphics g, Rectangle bounds);
		public abstract void Serialize(bool saving, DravoTec.WinForms.Internal.IPersistBase p);
	}

	public class SolidBackground : Background
	{
		public SolidBackground() { Color = Color.White; }
		public Color Color { get; set; }
		public override void Paint(Graphics g, Rectangle bounds)
		{
			using (Brush b = new SolidBrush(Color))
				g.FillRectangle(b, bounds);
		}
		public override void Serialize(bool saving, DravoTec.WinForms.Internal.IPersistBase p)
		{
			Color color = Color;
			p.Serialize("Color", ref color);
			Color = color;
		}
	}

	/// <summary>A linear gradient from ColorFrom to ColorTo; EffectArea is its angle in degrees.</summary>
	public class GradientBackground : Background
	{
		public GradientBackground() { ColorFrom = Color.White; ColorTo = Color.LightSteelBlue; }
		public Color ColorFrom { get; set; }
		public Color ColorTo { get; set; }
		public int EffectArea { get; set; }
		public override void Paint(Graphics g, Rectangle bounds)
		{
			if (bounds.Width <= 0 || bounds.Height <= 0)
				return;
			using (Brush b = new System.Drawing.Drawing2D.LinearGradientBrush(bounds, ColorFrom, ColorTo, EffectArea))
				g.FillRectangle(b, bounds);
		}
		public override void Serialize(bool saving, DravoTec.WinForms.Internal.IPersistBase p)
		{
			Color from = ColorFrom, to = ColorTo;
			int effectArea = EffectArea;
			p.Serialize("ColorFrom", ref from);
			p.Serialize("ColorTo", ref to);
			p.Serialize("EffectArea", ref effectArea, 0);
			ColorFrom = from;
			ColorTo = to;
			EffectArea = effectArea;
		}
	}
}
