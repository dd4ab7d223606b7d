// Stand-in for the DravoTec chart core's Chart control: layout, painting as plain lines, hit
// testing, input handed to extensions, what the chart offers extensions (IContainerX), and the
// export and import of its settings.
using System;
using System.Collections;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;
using DravoTec.WinForms.Adornments;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms
{
	public partial class Chart
	{
		/// <summary>Extensions added to the chart are attached to it and add their commands; removed ones are detached.</summary>
		sealed class ExtensionCollection : CollectionBase
		{
			readonly Chart chart;

			public ExtensionCollection(Chart chart) { this.chart = chart; }

			protected override void OnValidate(object value)
			{
				if (!(value is IExtensionX))
					throw new ArgumentException("An extension implements IExtensionX", "value");
			}

			protected override void OnInsertComplete(int index, object value)
			{
				IExtensionX extension = (IExtensionX)value;
				extension.Attach(chart);
				extension.InitializeCommands(chart.commands);
				chart.Invalidate();
			}

			protected override void OnRemoveComplete(int index, object value)
			{
				((IExtensionX)value).Attach(null);
				chart.Invalidate();
			}

			protected override void OnClear()
			{
				foreach (IExtensionX extension in InnerList)
					extension.Attach(null);
			}
		}

		public Rectangle PlotArea { get { return plotArea; } }

		protected override void OnPaint(PaintEventArgs e)
		{
			PaintChart(e.Graphics, ClientRectangle, false, 0, 0);
		}

		/// <summary>Writes the chart as an image (PNG, or the format the extension names) of the control's size.</summary>
		public void ExportImage(string fileName)
		{
			using (Bitmap bitmap = new Bitmap(Math.Max(1, Width), Math.Max(1, Height)))
			{
				using (Graphics g = Graphics.FromImage(bitmap))
					PaintChart(g, new Rectangle(Point.Empty, bitmap.Size), true, (int)g.DpiX, (int)g.DpiY);
				string extension = Path.GetExtension(fileName).ToLowerInvariant();
				bitmap.Save(fileName, extension == ".bmp" ? ImageFormat.Bmp : extension == ".jpg" ? ImageFormat.Jpeg : ImageFormat.Png);
			}
		}

		void Layout(Graphics g, Rectangle bounds)
		{
			int top = bounds.Top + 4;
			foreach (TitleDockable title in titles)
				top += (int)g.MeasureString(title.Text ?? "", title.Font).Height + 2;
			int right = bounds.Right - 10 - (legendBox.Visible && data.Series > 0 ? 110 : 0);
			int bottom = bounds.Bottom - (axisX.Staggered ? 40 : 26);
			plotArea = Rectangle.FromLTRB(bounds.Left + 50, top + 6, Math.Max(bounds.Left + 51, right), Math.Max(top + 7, bottom));
			minY = 0;
			maxY = 0;
			bool any = false;
			for (int s = 0; s < data.Series; s++)
				for (int p = 0; p < data.Points; p++)
				{
					double v = data[s, p];
					if (double.IsNaN(v))
						continue;
					minY = any ? Math.Min(minY, v) : Math.Min(0, v);
					maxY = any ? Math.Max(maxY, v) : Math.Max(0, v);
					any = true;
				}
			if (maxY <= minY)
				maxY = minY + 1;
		}

		int ToX(double point)
		{
			return data.Points <= 1 ? plotArea.Left + plotArea.Width / 2 : plotArea.Left + (int)Math.Round(point * plotArea.Width / (data.Points - 1));
		}

		int ToY(double value)
		{
			return plotArea.Bottom - (int)Math.Round((value - minY) * plotArea.Height / (maxY - minY));
		}

		/// <summary>Background, titles, axes and one line per series; extensions paint before and after the data.</summary>
		void PaintChart(Graphics g, Rectangle bounds, bool exporting, int dpiX, int dpiY)
		{
			Layout(g, bounds);
			GraphicsEx gx = new GraphicsEx(g);
			background.Paint(g, bounds);
			foreach (object extension in extensions)
				if (extension is IPaintX)
					((IPaintX)extension).PaintBackground(gx, bounds, exporting, dpiX, dpiY);
			int y = bounds.Top + 4;
			foreach (TitleDockable title in titles)
			{
				SizeF size = g.MeasureString(title.Text ?? "", title.Font);
				g.DrawString(title.Text, title.Font, Brushes.Black, bounds.Left + (bounds.Width - size.Width) / 2, y);
				y += (int)size.Height + 2;
			}
			foreach (object extension in extensions)
				if (extension is IPaintX)
					((IPaintX)extension).PaintBefore(gx, bounds, exporting, dpiX, dpiY);
			g.DrawLine(Pens.Black, plotArea.Left, plotArea.Top, plotArea.Left, plotArea.Bottom);
			g.DrawLine(Pens.Black, plotArea.Left, plotArea.Bottom, plotArea.Right, plotArea.Bottom);
			g.DrawString(maxY.ToString("G4"), Font, Brushes.Black, bounds.Left + 2, plotArea.Top - 6);
			g.DrawString(minY.ToString("G4"), Font, Brushes.Black, bounds.Left + 2, plotArea.Bottom - 6);
			for (int p = 0; p < axisX.Labels.Count && p < data.Points; p++)
				if (axisX.Labels[p] != null)
					g.DrawString(axisX.Labels[p], Font, Brushes.Black, ToX(p) - 10, plotArea.Bottom + 4 + (axisX.Staggered && p % 2 == 1 ? 14 : 0));
			for (int s = 0; s < data.Series; s++)
				using (Pen pen = new Pen(series[s].Color, 2))
				{
					Point? last = null;
					for (int p = 0; p < data.Points; p++)
					{
						double v = data[s, p];
						if (double.IsNaN(v))
						{
							last = null;
							continue;
						}
						Point current = new Point(ToX(p), ToY(v));
						if (last.HasValue)
							g.DrawLine(pen, last.Value, current);
						else
							g.DrawRectangle(pen, current.X - 1, current.Y - 1, 2, 2);
						last = current;
					}
				}
			if (legendBox.Visible && data.Series > 0)
				for (int s = 0; s < data.Series; s++)
				{
					int ly = plotArea.Top + s * 16;
					using (Brush brush = new SolidBrush(series[s].Color))
						g.FillRectangle(brush, plotArea.Right + 10, ly + 3, 10, 10);
					g.DrawString(series[s].Text ?? ("Series " + (s + 1)), Font, Brushes.Black, plotArea.Right + 24, ly);
				}
			foreach (object extension in extensions)
				if (extension is IPaintX)
					((IPaintX)extension).PaintAfter(gx, bounds, exporting, dpiX, dpiY);
		}

		/// <summary>The data point within a few pixels of x, y; else the plot area, a title or the background.</summary>
		public HitTestEventArgs HitTest(int x, int y)
		{
			for (int s = data.Series - 1; s >= 0; s--)
				for (int p = 0; p < data.Points; p++)
				{
					double v = data[s, p];
					if (!double.IsNaN(v) && Math.Abs(ToX(p) - x) <= PointHitRadius && Math.Abs(ToY(v) - y) <= PointHitRadius)
						return new HitTestEventArgs(HitType.Point, x, y, s, p, v);
				}
			if (plotArea.Contains(x, y))
				return new HitTestEventArgs(HitType.PlotArea, x, y, -1, -1, null);
			return new HitTestEventArgs(y < plotArea.Top && titles.Count > 0 ? HitType.Title : HitType.Background, x, y, -1, -1, null);
		}

		protected override void OnMouseDoubleClick(MouseEventArgs e)
		{
			base.OnMouseDoubleClick(e);
			if (MouseDoubleClick != null)
				MouseDoubleClick(this, HitTest(e.X, e.Y));
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			Focus();
			foreach (object extension in extensions)
				if (extension is IMouseX && ((IMouseX)extension).MouseDown(e))
					return;
			base.OnMouseDown(e);
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			foreach (object extension in extensions)
				if (extension is IMouseX && ((IMouseX)extension).MouseUp(e))
					return;
			base.OnMouseUp(e);
		}

		/// <summary>Unless an extension takes the move, the tip of the point under the mouse is shown (GetTip may change it).</summary>
		protected override void OnMouseMove(MouseEventArgs e)
		{
			foreach (object extension in extensions)
				if (extension is IMouseX && ((IMouseX)extension).MouseMove(e))
					return;
			Cursor = Cursors.Default;
			base.OnMouseMove(e);
			HitTestEventArgs hit = HitTest(e.X, e.Y);
			string tip = null;
			if (hit.HitType == HitType.Point)
			{
				GetTipEventArgs args = new GetTipEventArgs(hit, (series[hit.Series].Text ?? "") + " " + axisX.Labels[hit.Point] + ": " + ((double)hit.Object).ToString("G6"));
				if (GetTip != null)
					GetTip(this, args);
				tip = args.Text;
			}
			if (tip != lastTip)
				toolTip.SetToolTip(this, lastTip = tip);
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			foreach (object extension in extensions)
				if (extension is IKeyboardX && ((IKeyboardX)extension).KeyDown(e))
				{
					e.Handled = true;
					return;
				}
			base.OnKeyDown(e);
		}

		protected override void OnKeyUp(KeyEventArgs e)
		{
			foreach (object extension in extensions)
				if (extension is IKeyboardX && ((IKeyboardX)extension).KeyUp(e))
				{
					e.Handled = true;
					return;
				}
			base.OnKeyUp(e);
		}

		protected override void OnGotFocus(EventArgs e)
		{
			base.OnGotFocus(e);
			foreach (object extension in extensions)
				if (extension is IKeyboardX)
					((IKeyboardX)extension).SetFocus(true);
		}

		protected override void OnLostFocus(EventArgs e)
		{
			base.OnLostFocus(e);
			foreach (object extension in extensions)
				if (extension is IKeyboardX)
					((IKeyboardX)extension).SetFocus(false);
		}

		/// <summary>Escape reaches the extensions (it cancels an annotation drag) instead of the form.</summary>
		protected override bool IsInputKey(Keys keyData)
		{
			return (keyData & Keys.KeyCode) == Keys.Escape || base.IsInputKey(keyData);
		}

		object IContainerX.Window { get { return this; } }

		/// <summary>X values are point indexes, Y values are data values; false until the chart has a plot area.</summary>
		bool IContainerX.SolveAttach(AttachOperation operation, ref int x, ref int y, ref double valueX, ref double valueY)
		{
			if (plotArea.Width <= 0 || plotArea.Height <= 0)
				return false;
			int spanPoints = Math.Max(1, data.Points - 1);
			if (operation == AttachOperation.ToLogical)
			{
				valueX = (x - plotArea.Left) * (double)spanPoints / plotArea.Width;
				valueY = minY + (plotArea.Bottom - y) * (maxY - minY) / plotArea.Height;
			}
			else
			{
				x = plotArea.Left + (int)Math.Round(valueX * plotArea.Width / spanPoints);
				y = ToY(valueY);
			}
			return true;
		}

		Color[] IContainerX.GetPaletteColors() { return (Color[])Palette.Clone(); }

		Font IContainerX.DefaultFont() { return Font; }

		/// <summary>A post-back link raises its element's click; another opens its URL.</summary>
		void IContainerX.NavigateToHyperlink(ILink link, bool browserTarget)
		{
			Link target = link as Link;
			if (target == null)
				return;
			if (target.PostBack && target.Owner != null)
			{
				bool callNext = false;
				target.Owner.OnCommandEvent(this, new CommandsEventArgs(-1, 0, CommandEventNotify.Execute), ref callNext);
			}
			else if (!string.IsNullOrEmpty(target.Url))
				Process.Start(target.Url);
		}

		void IContainerX.AddBar(IDockableBar bar, bool visible)
		{
			if (!bars.Contains(bar))
				bars.Add(bar);
		}

		void IContainerX.RemoveBar(IDockableBar bar) { bars.Remove(bar); }

		public IPersistBase CreateBinaryReader(Stream stream) { return new BinaryPersist(stream, false); }

		public IPersistBase CreateBinaryWriter(Stream stream) { return new BinaryPersist(stream, true); }

		/// <summary>Writes the chart's settings and its extensions (with what they hold) in the binary format.</summary>
		public void Export(Stream stream)
		{
			IPersistBase writer = CreateBinaryWriter(stream);
			writer.FileContents = (int)FileContents.Temporary;
			writer.Start(this, Signature);
			((IPersistable)this).Serialize(true, writer);
			writer.Dispose();
		}

		public void Import(Stream stream)
		{
			Import(CreateBinaryReader(stream));
		}

		/// <summary>Reads settings written by Export; false when the stream is not a chart's.</summary>
		public bool Import(IPersistBase reader)
		{
			if (!reader.Start(this, Signature))
				return false;
			((IPersistable)this).Serialize(false, reader);
			reader.Dispose();
			Invalidate();
			return true;
		}

		void IPersistable.Serialize(bool saving, IPersistBase p)
		{
			Gallery = (Gallery)p.Serialize("Gallery", Gallery, Gallery.Lines);
			bool value = axisX.Staggered;
			p.Serialize("Staggered", ref value, false);
			axisX.Staggered = value;
			value = legendBox.Visible;
			p.Serialize("Legend", ref value, true);
			legendBox.Visible = value;
			background = (Background)p.Serialize("Background", background, null, ObjFlags.CanCreate);
			int count = titles.Count;
			p.Serialize("Titles", ref count, 0);
			for (int i = 0; i < count; i++)
			{
				if (!saving && i >= titles.Count)
					titles.Add(new TitleDockable());
				string text = titles[i].Text;
				Font font = titles[i].Font;
				p.Serialize("Title", ref text);
				p.Serialize("Font", ref font);
				titles[i].Text = text;
				titles[i].Font = font;
			}
			count = series.Count;
			p.Serialize("Series", ref count, 0);
			for (int i = 0; i < count; i++)
			{
				string text = series[i].Text;
				Color color = series[i].Color;
				p.Serialize("Text", ref text);
				p.Serialize("Color", ref color);
				series[i].Text = text;
				series[i].Color = color;
			}
			count = extensions.Count;
			p.Serialize("Extensions", ref count, 0);
			for (int i = 0; i < count; i++)
			{
				object existing = i < Extensions.Count ? Extensions[i] : null;
				object extension = p.Serialize("Extension", existing, null, ObjFlags.CanCreate);
				if (extension != existing)
					Extensions.Add(extension);
			}
		}
	}
}
