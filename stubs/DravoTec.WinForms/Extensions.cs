// Stand-in for the DravoTec chart core: the interfaces through which extensions (such as the
// annotations) join the chart, and the small helper types they use (Line, Link, DrawText, GraphicsEx).
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;

namespace DravoTec.WinForms.Internal
{
	public enum UIValue { None = 0, Link = 2, Collection = 5 }
	public enum UIString { None = 0, DisplayName = 1 }
	public enum AttachOperation { ToLogical = 0, ToDevice = 1 }
	public enum ElementColor { Background = 0, Foreground = 3 }

	public interface IHitTestElement
	{
		HitType HitType { get; }
		object ContextData { get; }
	}

	/// <summary>An element of the chart that has values, strings, a menu and commands of its own.</summary>
	public interface IUIObject : IHitTestElement
	{
		object GetValue(UIValue id);
		int GetCommandMenu();
		string GetString(UIString id);
		bool MouseTrack(int x, int y);
		void OnCommandEvent(object sender, CommandsEventArgs e, ref bool callNext);
	}

	/// <summary>What the chart offers its extensions.</summary>
	public interface IContainerX
	{
		object Window { get; }
		CommandCollection Commands { get; }
		/// <summary>ToLogical turns pixels x, y into axis values; ToDevice the other way. False when the chart has no axes to solve with.</summary>
		bool SolveAttach(AttachOperation operation, ref int x, ref int y, ref double valueX, ref double valueY);
		Graphics CreateGraphics();
		void Invalidate(Rectangle rect);
		Color[] GetPaletteColors();
		Font DefaultFont();
		void NavigateToHyperlink(ILink link, bool browserTarget);
		Rectangle PlotArea { get; }
		void AddBar(IDockableBar bar, bool visible);
		void RemoveBar(IDockableBar bar);
		IPersistBase CreateBinaryReader(Stream stream);
		IPersistBase CreateBinaryWriter(Stream stream);
	}

	/// <summary>Painting hooks; the last two arguments are the target's DPI, 0 for the screen. True means done.</summary>
	public interface IPaintX
	{
		bool PaintBackground(IGraphicsEx g, Rectangle rect, bool exporting, int targetDpiX, int targetDpiY);
		bool PaintBefore(IGraphicsEx g, Rectangle rect, bool exporting, int targetDpiX, int targetDpiY);
		bool PaintAfter(IGraphicsEx g, Rectangle rect, bool exporting, int targetDpiX, int targetDpiY);
		bool PaintRecalc(IGraphicsEx g, Rectangle rect, bool exporting);
	}

	/// <summary>Mouse hooks; true means the extension took the event.</summary>
	public interface IMouseX
	{
		bool MouseDown(MouseEventArgs e);
		bool MouseUp(MouseEventArgs e);
		bool MouseMove(MouseEventArgs e);
	}

	public interface IKeyboardX
	{
		bool KeyDown(KeyEventArgs e);
		bool KeyUp(KeyEventArgs e);
		bool SetFocus(bool state);
	}

	public interface IExtensionX
	{
		bool Attach(IContainerX container);
		ExtensionInfo ExtensionInfo { get; }
		bool InitializeCommands(CommandCollection commands);
		IUIObject GetUIObjectFromString(string[] reference);
	}

	public interface ILinkedExtension
	{
		Chart Chart { get; set; }
	}

	public interface ILink
	{
		bool IsEmpty { get; }
	}

	public interface ILinkHost
	{
	}

	public interface IGraphicsEx : IDisposable
	{
		object CurrentObject { get; set; }
		Graphics Graphics { get; }
		Region Clip { get; set; }
		Matrix Transform { get; set; }
		void TranslateTransform(float dx, float dy, MatrixOrder order);
		void ScaleTransform(float sx, float sy, MatrixOrder order);
		void FillRectangle(Brush brush, Rectangle rect);
		void FillRectangle(Brush brush, int x, int y, int width, int height);
		void DrawRectangle(Pen pen, Rectangle rect);
		void DrawRectangle(Pen pen, int x, int y, int width, int height);
		void DrawLine(Pen pen, int x1, int y1, int x2, int y2);
		void FillPath(Brush brush, GraphicsPath path);
		void DrawPath(Pen pen, GraphicsPath path);
		void FillPolygon(Brush brush, Point[] points);
		void DrawPolygon(Pen pen, Point[] points);
		void FillPie(Brush brush, Rectangle rect, double startAngle, double sweepAngle);
		void DrawArc(Pen pen, int x, int y, int width, int height, double startAngle, double sweepAngle);
		void FillEllipse(Brush brush, int x, int y, int width, int height);
		void DrawEllipse(Pen pen, int x, int y, int width, int height);
		void DrawImage(Image image, Rectangle dest, int srcX, int srcY, int srcWidth, int srcHeight, GraphicsUnit unit, ImageAttributes attributes);
	}

	/// <summary>Draws on a System.Drawing.Graphics; CurrentObject is the element being drawn.</summary>
	public class GraphicsEx : IGraphicsEx
	{
		readonly Graphics g;

		public GraphicsEx(Graphics graphics) { g = graphics; }

		public object CurrentObject { get; set; }
		public Graphics Graphics { get { return g; } }
		public Region Clip { get { return g.Clip; } set { g.Clip = value; } }
		public Matrix Transform { get { return g.Transform; } set { g.Transform = value; } }
		public void TranslateTransform(float dx, float dy, MatrixOrder order) { g.TranslateTransform(dx, dy, order); }
		public void ScaleTransform(float sx, float sy, MatrixOrder order) { g.ScaleTransform(sx, sy, order); }
		public void FillRectangle(Brush brush, Rectangle rect) { g.FillRectangle(brush, rect); }
		public void FillRectangle(Brush brush, int x, int y, int width, int height) { g.FillRectangle(brush, x, y, width, height); }
		public void DrawRectangle(Pen pen, Rectangle rect) { g.DrawRectangle(pen, rect); }
		public void DrawRectangle(Pen pen, int x, int y, int width, int height) { g.DrawRectangle(pen, x, y, width, height); }
		public void DrawLine(Pen pen, int x1, int y1, int x2, int y2) { g.DrawLine(pen, x1, y1, x2, y2); }
		public void FillPath(Brush brush, GraphicsPath path) { g.FillPath(brush, path); }
		public void DrawPath(Pen pen, GraphicsPath path) { g.DrawPath(pen, path); }
		public void FillPolygon(Brush brush, Point[] points) { g.FillPolygon(brush, points); }
		public void DrawPolygon(Pen pen, Point[] points) { g.DrawPolygon(pen, points); }
		public void FillPie(Brush brush, Rectangle rect, double startAngle, double sweepAngle) { g.FillPie(brush, rect, (float)startAngle, (float)sweepAngle); }
		public void DrawArc(Pen pen, int x, int y, int width, int height, double startAngle, double sweepAngle) { g.DrawArc(pen, x, y, width, height, (float)startAngle, (float)sweepAngle); }
		public void FillEllipse(Brush brush, int x, int y, int width, int height) { g.FillEllipse(brush, x, y, width, height); }
		public void DrawEllipse(Pen pen, int x, int y, int width, int height) { g.DrawEllipse(pen, x, y, width, height); }
		public void DrawImage(Image image, Rectangle dest, int srcX, int srcY, int srcWidth, int srcHeight, GraphicsUnit unit, ImageAttributes attributes) { g.DrawImage(image, dest, srcX, srcY, srcWidth, srcHeight, unit, attributes); }
		public void Dispose() { g.Dispose(); }
	}

	[Flags]
	public enum DrawTextStyles { None = 0, WordWrap = 1, NoClip = 2 }

	/// <summary>Draws text aligned in a rectangle, turned by angle (tenths of a degree).</summary>
	public class DrawText : IDisposable
	{
		readonly SolidBrush brush;
		readonly StringFormat format;
		readonly int angle;

		public DrawText(Color color, StringAlignment alignment, StringAlignment lineAlignment, DrawTextStyles style, int angle, bool antialias)
		{
			brush = new SolidBrush(color);
			format = new StringFormat();
			format.Alignment = alignment;
			format.LineAlignment = lineAlignment;
			if ((style & DrawTextStyles.WordWrap) == 0)
				format.FormatFlags |= StringFormatFlags.NoWrap;
			if ((style & DrawTextStyles.NoClip) != 0)
				format.FormatFlags |= StringFormatFlags.NoClip;
			this.angle = angle;
		}

		public void DrawString(IGraphicsEx g, Font font, string text, ref Rectangle rect)
		{
			Graphics graphics = g.Graphics;
			if (angle % 3600 == 0)
			{
				graphics.DrawString(text, font, brush, rect, format);
				return;
			}
			GraphicsState state = graphics.Save();
			graphics.TranslateTransform(rect.X + rect.Width / 2f, rect.Y + rect.Height / 2f);
			graphics.RotateTransform(-angle / 10f);
			graphics.DrawString(text, font, brush, new RectangleF(-rect.Width / 2f, -rect.Height / 2f, rect.Width, rect.Height), format);
			graphics.Restore(state);
		}

		public void Dispose()
		{
			brush.Dispose();
			format.Dispose();
		}
	}
}

namespace DravoTec.WinForms
{
	using DravoTec.WinForms.Internal;

	/// <summary>A border line: its colour, width and dash style.</summary>
	public class Line : IPersistable
	{
		public Line() : this(ElementColor.Foreground)
		{
		}

		public Line(ElementColor element)
		{
			Color = element == ElementColor.Foreground ? Color.Black : Color.White;
			Width = 1;
		}

		public Color Color { get; set; }
		public int Width { get; set; }
		public DashStyle Style { get; set; }

		public Pen CreatePen(Color color)
		{
			Pen pen = new Pen(color, Width);
			pen.DashStyle = Style;
			return pen;
		}
		void IPersistable.Serialize(bool saving, IPersistBase p)
		{
			Color color = Color;
			int width = Width;
			p.Serialize("Color", ref color);
			p.Serialize("Width", ref width, 1);
			Color = color;
			Width = width;
			Style = (DashStyle)p.Serialize("Style", Style, DashStyle.Solid);
		}
	}

	/// <summary>A hyperlink of a chart element; a PostBack link only raises the element's click.</summary>
	public class Link : ILink, IPersistable
	{
		public string Url { get; set; }
		public bool PostBack { get; set; }
		public IUIObject Owner { get; private set; }

		public void Init(IUIObject owner, ILinkHost host)
		{
			Owner = owner;
		}

		bool ILink.IsEmpty { get { return string.IsNullOrEmpty(Url) && !PostBack; } }

		void IPersistable.Serialize(bool saving, IPersistBase p)
		{
			string url = Url;
			bool postBack = PostBack;
			p.Serialize("Url", ref url);
			p.Serialize("PostBack", ref postBack, false);
			Url = url;
			PostBack = postBack;
		}
	}
}
