/*
 * Draws a custom non-client frame for a form: a one-pixel border and an optional caption strip
 * showing Text, with a horizontal gradient filling the client area. WndProc handles three
 * non-client messages and lets all others fall through to the base form. Size calculation shrinks
 * the client area to make room for the frame, hit testing makes the caption band draggable only
 * when Moveable is set, and non-client painting draws the caption and outline. All three use
 * CaptionHeight, which comes from the subclass's CaptionFont, so the layout, hit testing and
 * drawing stay in step.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace DravoTec.Designer
{
	public abstract class ShadowedForm : Form
	{
		const int		WM_NCCALCSIZE	= 0x0083;
		const int		WM_NCHITTEST	= 0x0084;
		const int		WM_NCPAINT	= 0x0085;
		const int		WMNCHT_CAPT	= 2;
		const int		WMNCHT_BORDER	= 18;
	
		/// <summary>
		/// At -1 the draggable band equals CaptionHeight, and any non-negative value sets a
		/// different band height for hit testing only.
		/// </summary>
		int		_movingHandleHeight = -1;
		bool		_moveable;
		bool		_captionVisible = true;
	
		protected bool Moveable { get { return _moveable; } set { _moveable = value; } }
		protected bool CaptionVisible { get { return _captionVisible; } set { _captionVisible = value; } }
		protected int MovingHandleHeight { get { return _movingHandleHeight; } set { _movingHandleHeight = value; } }

		protected abstract Font CaptionFont { get; }

		public ShadowedForm()
		{
			SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
		}

		Color ColorCaption { get { return AssemblyLoader.Hide(SystemColors.Highlight, 64); } }
		/// <summary>
		/// For example, a 13-pixel font gives a 17-pixel band, and a hidden caption gives 0.
		/// </summary>
		int CaptionHeight { get { return (CaptionVisible)? CaptionFont.Height + 4 : 0; } }

		public static Brush CreateBackgroundBrush(Rectangle clientArea)
		{
			Color faceColor = SystemColors.ButtonFace;
			// Each channel moves three quarters of the way toward 255 using integer division, so
			// R=240 becomes 240+15*3/4=251.
			Color lighterColor = Color.FromArgb(faceColor.R + (255 - faceColor.R) * 3 / 4, faceColor.G + (255 - faceColor.G) * 3 / 4, faceColor.B + (255 - faceColor.B) * 3 / 4);

			return new LinearGradientBrush(clientArea, lighterColor, faceColor, LinearGradientMode.Horizontal);
		}
		
		protected override void OnPaint(PaintEventArgs e)
		{
			Brush backgroundBrush = CreateBackgroundBrush(ClientRectangle);
			// The brush spans the whole client rectangle but fills only the clip, so partial
			// repaints line up with the full gradient.
			e.Graphics.FillRectangle(backgroundBrush, e.ClipRectangle);
			backgroundBrush.Dispose();
		}

		protected override void WndProc(ref Message m)
		{
			switch(m.Msg)
			{
				case WM_NCCALCSIZE:
				
					// A nonzero WParam means the first rectangle is the proposed client area.
					// Insetting it reserves the caption, its dividing line and the border, which
					// is why the top grows by 2 with a caption and by 1 without.
					if(m.WParam != (IntPtr)0)
					{
						NcCalcSizeData param = (NcCalcSizeData)Marshal.PtrToStructure(m.LParam, typeof(NcCalcSizeData));
						param.Rect0.Top += CaptionHeight + (CaptionVisible ? 2 : 1);
						param.Rect0.Bottom -= 1;
						param.Rect0.Left += 1;
						param.Rect0.Right -= 1;
						Marshal.StructureToPtr(param, m.LParam, false);
					}
					// Returning here skips the base handler, so no standard frame is added.
					m.Result = (IntPtr)0;
					return;

				case WM_NCHITTEST:

					int captionHeight;
					if(MovingHandleHeight < 0)
						captionHeight = CaptionHeight;
					else
						captionHeight = MovingHandleHeight;

					uint lparam = (uint)m.LParam.ToInt32();   
					int x = (int)(lparam & 0xFFFF );
					int y = (int)((lparam >> 16) & 0xFFFF );
				        
					Point point = PointToClient(new Point(x, y));
					// Points above the band report caption, so the system drags the window, and
					// every other point reports border.
					if(Moveable && point.Y < captionHeight)
						m.Result = (IntPtr)WMNCHT_CAPT;
					else
						m.Result = (IntPtr)WMNCHT_BORDER;
					return;

				case WM_NCPAINT:

					IntPtr hDC = AssemblyLoader.GetWindowDC(m.HWnd);
					System.Drawing.Graphics gr = System.Drawing.Graphics.FromHdc(hDC);
					Pen pen = new Pen(SystemColors.ControlDark, 1);
					pen.Alignment = PenAlignment.Inset;
					Brush captionBrush = new SolidBrush(ColorCaption);
					// Subtracting 1 keeps the outline on the window's last pixel row and column.
					Rectangle bounds = new Rectangle(0, 0, Width - 1, Height - 1);

					if(CaptionVisible)
					{
						Image image = new Bitmap(bounds.Width, CaptionHeight + 1, gr);
						Graphics imageGraphics = Graphics.FromImage(image);
						Rectangle captionRect = new Rectangle(1, 1, Width - 1, CaptionHeight + 1);
						imageGraphics.FillRectangle(captionBrush, captionRect);
						
						imageGraphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.SystemDefault;
						StringFormat stringFormat = new StringFormat();
						stringFormat.LineAlignment = StringAlignment.Center;
						imageGraphics.DrawString(Text, CaptionFont, Brushes.Black, captionRect, stringFormat);

						gr.DrawImageUnscaled(image, 0, 0);
						imageGraphics.Dispose();
						image.Dispose();

						captionBrush.Dispose();

						// The divider sits at CaptionHeight+1, matching the extra pixel reserved
						// in the size calculation.
						gr.DrawRectangle(pen, 0, 0, bounds.Width, CaptionHeight + 1);
					}

					gr.DrawRectangle(pen, 0, 0, bounds.Width, bounds.Height);
					pen.Dispose();
					gr.Dispose();

					AssemblyLoader.ReleaseDC(m.HWnd, hDC);
					m.Result = (IntPtr)0;
					return;
			}
			
			base.WndProc (ref m);
		}
	}
}
