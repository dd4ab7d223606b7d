/*
 * Draws a text annotation as a filled, bordered box whose text can be turned in quarter turns,
 * sizes the box to its measured text, and shows a borderless WinForms TextBox over the text area
 * for in-place editing. Editing follows selection: OnSelectedChanged creates the TextBox,
 * UpdateEditBox moves it to TextRect whenever bounds are committed, and leaving edit mode copies
 * the typed text back and removes the box. Measuring needs the owner's graphics, so SizeToFit
 * without an owner only sets sizeStale and SetOwner finishes the fit later. ResizeTo can swap in a
 * pixel-unit font that RestoreSavedBounds disposes and reverts.
 */
using System;
using System.Drawing;
using DravoTec.WinForms;
using DravoTec.WinForms.Internal;
using System.Windows.Forms;

namespace DravoTec.WinForms.Annotation
{
	/// <include file='Doc/AnnotationText.xml' path='AnnotationObject/AnnotationText/Class/*' />
	public class AnnotationText : AnnotationObject
	{
        /// <include file='Doc/AnnotationText.xml' path='AnnotationObject/AnnotationText/Constructor/*' />
        public AnnotationText()
		{
			editBox = null;
            myTextStyle = DrawTextStyles.WordWrap;
			orientation = 0;
			align = System.Drawing.StringAlignment.Near;
			lineAlign = System.Drawing.StringAlignment.Near;
			textContent = "Text";
			textColor = System.Drawing.Color.Black;
			sizeStale = false;
		}
    	
    	/// <include file='Doc/AnnotationText.xml' path='AnnotationObject/AnnotationText/Constructor1/*' />
        public AnnotationText(string text) : this()
		{
			textContent = text;
			// With no owner yet this only marks the size stale; the measuring happens once
			// SetOwner runs.
			SizeToFit();
		}

		/// <summary>
		/// Get the rectangle where text will be displayed.
		/// </summary>
		protected virtual Rectangle TextRect
		{
			get
			{
				// The display bounds shrink by the border width on every side, so a 100x40 box
				// with a 2-pixel border gives a 96x36 text area.
				Rectangle ret = DisplayBounds;
				ret.Inflate(-BorderLine.Width, -BorderLine.Width);
				return ret;
			}
		}
    	
        /// <include file='Doc/AnnotationObject.xml' path='AnnotationObject/AnnotationObject/CommitBounds1/*' />
        protected override void CommitBounds(bool reAttach)
        {
            base.CommitBounds(reAttach);
            // Runs on every bounds commit, including the one at the end of SizeToFit, so an open
            // edit box stays over the text.
            UpdateEditBox();
        }

        /// <include file='Doc/AnnotationObject.xml' path='AnnotationObject/AnnotationObject/IntPaint2/*' />
        protected override void IntPaint(IGraphicsEx gx, bool hitTest, Rectangle r)
        {
            Rectangle rect = NormalizeRect(r);
			
            // fill and draw the rectangle
            gx.FillRectangle(FillBrush, rect.X, rect.Y, rect.Width, rect.Height);
            gx.DrawRectangle(BorderPen, rect.X, rect.Y, rect.Width, rect.Height);

            // Draw the text
            object oldo = gx.CurrentObject;
            if (oldo != null)
                gx.CurrentObject = null;
            DrawTextContent(gx);
            if (oldo != null)
                gx.CurrentObject = oldo;
        }

		/// <include file='Doc/AnnotationText.xml' path='AnnotationObject/AnnotationText/SizeToFit1/*' />
		protected virtual void SizeToFit(Graphics g)
		{
            SizeF sz = g.MeasureString(textContent, MyFont);
            Size sze = sz.ToSize();
			// Odd orientations (1 and 3) run the text vertically, so the measured 80x14 becomes
			// 14x80 before the border is added.
			if ((orientation & 1) == 1) // if we're vertical, flip the edges
			{
				int tmp = sze.Width;
				sze.Width = sze.Height;
				sze.Height = tmp;
			}

			Rectangle r = RawBounds;
			// Adds the border on both sides plus one pixel: text 80 wide with a 2-pixel border
			// gives a width of 85.
			r.Width = sze.Width + BorderLine.Width * 2 + 1;
			r.Height = sze.Height + BorderLine.Width * 2 + 1;
			RawBounds = r;

			// An explicit fit is done, so SetOwner will not measure again; the commit does not
			// re-attach.
			sizeStale = false;

            CommitBounds(false);
		}

		internal void DrawTextContent(IGraphicsEx gx)
		{
			Rectangle r = TextRect;
			// Rounds the midpoint up: left 10 and right 30 give (10+30+1)/2 = 20.
			Point center = new Point((r.Left + r.Right + 1) / 2, (r.Top + r.Bottom + 1) / 2);
			// Moves the rectangle to the origin, turns it a quarter turn per orientation step and
			// moves it back. With LTRB (-10,-5,10,5) one turn gives (5,-10,-5,10), a width of -10
			// and height of 20, so a 20x10 area becomes 10x20 for vertical text.
			r.Offset(-center.X, -center.Y);
			for (int i = 0; i < orientation; ++i)
				r = Rectangle.FromLTRB(-r.Top, r.Left, -r.Bottom, r.Right);
			r.Offset(center.X, center.Y);

            // One rotation step can leave a negative width, as in the trace above, so the
            // rectangle is normalized before drawing.
            r = NormalizeRect(r);

            // The angle passed is the orientation times 900, so orientation 1 passes 900 and
            // orientation 3 passes 2700.
            using (DrawText text = new DrawText(textColor, align, lineAlign, myTextStyle, orientation * 900, true))
            {
                text.DrawString(gx, MyFont, textContent, ref r);
            }
		}

		internal override void ResizeBy(int newX, int newY, bool reAttach, HitFlag mvHit, bool moveAll)
		{
			base.ResizeBy(newX, newY, reAttach, mvHit, moveAll);

			// A manual resize is an explicit size, so any pending fit is dropped.
			sizeStale = false;
		}

		internal void UpdateEditBox()
		{
			if (editBox != null)
			{
				Rectangle r = TextRect;
				editBox.Location = new Point(r.X, r.Y);
				editBox.Width = r.Width;
				editBox.Height = r.Height;
				editBox.Refresh();
			}
		}

		internal void FocusEditBox()
		{
            try
            {
                if (editBox != null)
                {
                    editBox.Focus();
                    editBox.SelectAll();
                }
            }
            catch (System.Security.SecurityException) // To play well in partial trust environments.
            {
            }
        }

		internal override void SetOwner(Annotations chart)
		{
			base.SetOwner(chart);
			// Completes a SizeToFit that was deferred while there was no owner.
			if (sizeStale)
				SizeToFit();
			// Without a container the annotation leaves edit mode.
			if (Container == null)
				OnSelectedChanged(false);
		}

		/// <include file='Doc/AnnotationText.xml' path='AnnotationObject/AnnotationText/MyFont1/*' />
		protected Font MyFont
		{
			get
			{
				// Font precedence is the custom font, then the container default; with neither it
				// is null.
				if (customFont != null)
					return customFont;
				if (Container != null)
					return Container.DefaultFont();
				return null;
			}
		}

		internal override HitFlag HitTestPixel(Point p)
		{
            if (!IsVisible)
                return HitFlag.NoHit;

            Rectangle r = Rectangle.Empty;
            HitFlag ret;
            // A positive hit from the base test, such as a handle, takes priority over the text
            // area.
            if ((ret = base.HitTest(p)) > 0)
                return ret;

            // Outside edit mode, a point inside the text area of an object with Rank2 permission
            // starts text editing.
            if (editBox == null && (Permissions & Rank.Rank2) == Rank.Rank2)
            {
                r = TextRect;
                if (r.Contains(p))
                    return HitFlag.EditText;
            }

            r = DisplayBounds;
            // Allows a 3-pixel margin around the box for selection.
            r.Inflate(3, 3);
            if (!r.Contains(p))
                return HitFlag.NoHit;

            ret = HitFlag.Select;

            if ((Permissions & Rank.Rank1) == Rank.Rank1)
                ret |= HitFlag.Move;

            if ((Permissions & Rank.Rank2) == Rank.Rank2)
                ret |= HitFlag.Modify;

            return ret;
		}

		internal override void OnSelectedChanged(bool enable)
		{
			if (editBox == null && enable)
			{
				// The box is multiline, takes Enter and has no border so it overlays the drawn
				// text area.
				editBox = new TextBox();
				editBox.Font = MyFont;
				editBox.Location = new Point(0, 0);
				editBox.Text = textContent;
				editBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
				editBox.AcceptsReturn = true;
				editBox.Multiline = true;

				// Setting the edit colours
				editBox.BackColor = BackColor == Color.Transparent ? Color.White : Color.FromArgb(255, BackColor);
				// Wrapping matches the draw style; without wrapping, scroll bars let long lines be
				// reached.
				if ((myTextStyle & DrawTextStyles.WordWrap) != 0)
					editBox.WordWrap = true;
				else
					editBox.ScrollBars = ScrollBars.Both;

				UpdateEditBox();

				// The box is positioned by UpdateEditBox before it is parented to the container's
				// window and shown.
				editBox.Parent = (Control)Container.Window;
				editBox.Show();

                FocusEditBox();
                InvalidateArea();
            }
            else if (editBox != null && !enable)
			{
				// The full edited text is read back through the selection before the box is
				// removed.
				editBox.SelectAll();
				textContent = editBox.SelectedText;
				try
				{
					editBox.Hide();
					editBox.Parent.Controls.Remove((Control)editBox);
				}
				catch (System.Security.SecurityException) // To play well in partial trust environments.
				{
				}
				// Cleared even if removal was refused, so Active reports false from here on.
				editBox = null;
				try
				{
					((Control)Container.Window).Parent.Focus();
				}
				catch (System.Security.SecurityException) // To play well in partial trust environments.
				{
				}
				InvalidateArea();
			}
		}

		internal override void RotateAboutPoint(bool counterClockwise, Point center)
		{
			// Keeps the value in 0 to 3: counterclockwise adds 3, so 0 becomes 3; clockwise adds
			// 1, so 3 becomes 0.
			orientation = (orientation + (counterClockwise ? 3 : 1)) % 4;
			base.RotateAboutPoint(counterClockwise, center);
		}

		internal override bool ResizeTo(Point previousDpiFactor, Point newDpiFactor)
		{
			bool ret = base.ResizeTo(previousDpiFactor, newDpiFactor);
			// Scaling only happens when the new Y factor is larger and the base resize succeeded.
			if (ret && previousDpiFactor.Y < newDpiFactor.Y)
			{
				Font fo = MyFont;
				if (fo.Unit != GraphicsUnit.Pixel)
				{
					// Converts points to 96-dpi pixels, then scales by the factor ratio: 12 pt
					// with factors 1 to 2 gives 12*96/72 = 16, then 8 pixels.
					Font newf = new Font(fo.FontFamily, fo.SizeInPoints * 96f / 72f * previousDpiFactor.Y / newDpiFactor.Y, fo.Style, GraphicsUnit.Pixel, fo.GdiCharSet, fo.GdiVerticalFont);
					// The font being replaced is kept so RestoreSavedBounds can put it back.
					previousFont = customFont;
					customFont = newf;
					fontScaled = true;
				}
			}
			return ret;
		}

		internal override void RestoreSavedBounds()
		{
			base.RestoreSavedBounds();
			// Only a font made by ResizeTo is disposed here; the saved font becomes current again.
			if (fontScaled)
			{
				customFont.Dispose();
				customFont = previousFont;
				previousFont = null;
				fontScaled = false;
			}
		}

		/// <include file='Doc/AnnotationText.xml' path='AnnotationObject/AnnotationText/Serialize1/*' />
        protected override void Serialize(bool saving, IPersistBase pers)
        {
            base.Serialize(saving, pers);

            // Each value is read or written under its key, with the constructor defaults as
            // fallback values.
            pers.Serialize("Orientation", ref orientation, 0);
            myTextStyle = (DrawTextStyles)pers.Serialize("TextStyle", myTextStyle, DrawTextStyles.WordWrap);
            pers.Serialize("Text", ref textContent);
            pers.Serialize("TextColor", ref textColor);
            pers.Serialize("Font", ref customFont);
            align = (StringAlignment)pers.Serialize("Align", align, StringAlignment.Near);
            lineAlign = (StringAlignment)pers.Serialize("LineAlignment", lineAlign, StringAlignment.Near);
        }

		/// <include file='Doc/AnnotationText.xml' path='AnnotationObject/AnnotationText/Dispose1/*' />
        protected override void Dispose(bool disposing)
        {
            // The custom font is released before the base class disposes.
            if (customFont != null)
            {
                customFont.Dispose();
                customFont = null;
            }
            base.Dispose(disposing);
        }

		// exposed properties
		/// <include file='Doc/AnnotationText.xml' path='AnnotationObject/AnnotationText/Text/*' />
		public string Text
		{
			set
			{
				textContent = value;
				// Setting the text refits the box, or defers the fit when there is no owner yet.
				SizeToFit();
			}
			get{return textContent;}
		}

		/// <include file='Doc/AnnotationText.xml' path='AnnotationObject/AnnotationText/Font/*' />
		public Font Font
		{
			get{return customFont;}
			set
			{
				customFont = value;
				SizeToFit();
			}
		}
		
		/// <include file='Doc/AnnotationText.xml' path='AnnotationObject/AnnotationText/TextColor/*' />
		public Color TextColor
		{
			get{return textColor;}
			set{textColor = value;}
		}
		
		/// <include file='Doc/AnnotationText.xml' path='AnnotationObject/AnnotationText/Align/*' />
		public StringAlignment Align
		{
			get{return align;}
			set{align = value;}
		}

		/// <include file='Doc/AnnotationText.xml' path='AnnotationObject/AnnotationText/LineAlignment/*' />
		public StringAlignment LineAlignment
		{
			get{return lineAlign;}
			set{lineAlign = value;}
		}
		
		/// <include file='Doc/AnnotationText.xml' path='AnnotationObject/AnnotationText/Orientation/*' />
		public int Orientation
		{
			get{return orientation;}
			// DrawTextContent rotates once per unit of this value, and odd values swap width and
			// height in SizeToFit; the setter neither refits nor repaints.
			set{orientation = value;}
		}

		/// <include file='Doc/AnnotationText.xml' path='AnnotationObject/AnnotationText/SizeToFit/*' />
		public void SizeToFit()
		{
			// Measures with the owner's graphics when there is one; otherwise the fit waits for
			// SetOwner.
			if (OwnerAnnotations != null)
				SizeToFit(OwnerAnnotations.MeasureGraphics);
			else
				sizeStale = true;
		}

		/// <include file='Doc/AnnotationText.xml' path='AnnotationObject/AnnotationText/WordWrap/*' />
		public bool WordWrap
		{
			get {return ((myTextStyle & DrawTextStyles.WordWrap) != 0);}
			set
			{
                if (value)
                    myTextStyle |= DrawTextStyles.WordWrap;
                else
                    myTextStyle &= ~DrawTextStyles.WordWrap;
			}
		}
		
		/// <include file='Doc/AnnotationText.xml' path='AnnotationObject/AnnotationText/Clip/*' />
		public bool Clip
		{
			// Clip is the inverse of the NoClip style flag.
			get {return !((myTextStyle & DrawTextStyles.NoClip) != 0);}
			set
			{
                if (!value)
					myTextStyle |= DrawTextStyles.NoClip;
				else
					myTextStyle &= ~DrawTextStyles.NoClip;
			}
		}
		
		/// <include file='Doc/AnnotationObject.xml' path='AnnotationObject/AnnotationObject/Active5/*' />
		public bool Active
		{
			get
			{
				return editBox != null;
			}
			set
			{
				// Setting Active opens or closes the edit box through the same path that selection
				// uses.
				if (value != Active)
					OnSelectedChanged(value);
			}
		}

		internal System.Drawing.Font customFont;
		/// <summary>
		/// Holds the font that ResizeTo replaced, which may be null.
		/// </summary>
		internal System.Drawing.Font previousFont;
		/// <summary>
		/// True only while customFont is a font created by ResizeTo.
		/// </summary>
		private bool fontScaled;
		internal TextBox editBox = null;
		internal string textContent;
		internal int orientation; // quarter turns about the center, 0 is normal
		internal Color textColor;
		internal StringAlignment lineAlign;
		internal StringAlignment align;
		/// <summary>
		/// Set when a fit is requested before there is an owner to measure with.
		/// </summary>
		internal bool sizeStale;
        private DrawTextStyles myTextStyle;
	}
}
