/*
 * Draws a text annotation shaped like a speech balloon: a rounded rectangle with either a
 * triangular tail at one corner, or, when UseArrow is set, a separate line with an arrow cap. The
 * balloon's geometry lives in the base class's RawBounds. m_Arrow holds the arrow's tip in X and
 * Y, and CommitArrow recomputes its Width and Height so the far end lands inside a corner of
 * RawBounds. Moves, resizes, rotations, flips, SetRectangle and loading each call CommitArrow
 * afterwards so the arrow keeps following the balloon. TextRect and SizeToFit undo each other's
 * border, shadow, corner and tail amounts, so text sized by one fits the area reported by the
 * other.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Drawing.Drawing2D;
using DravoTec.WinForms;
using DravoTec.WinForms.Annotation;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms.Annotation
{
    /// <summary>
    /// An annotation that displays a balloon
    /// </summary>	
    public sealed class AnnotationBalloon : AnnotationText
    {
        /// <summary>
        /// Tail size divisor: the tail takes width / m_facotr and height / m_facotr. TextRect and
        /// ArrowGetPoints divide by it and SizeToFit divides by it minus one, so it must be greater
        /// than 1.
        /// </summary>
        private int m_facotr;
        private int m_corner;
        private int m_shadow;
        /// <summary>
        /// m_oldCorner, m_oldShadow and m_oldArrow are snapshots taken by ResizeTo and put back by
        /// RestoreSavedBounds.
        /// </summary>
        private int m_oldCorner;
        private int m_oldShadow;
        private SerializableArrowCap m_arrowCap;
        /// <summary>
        /// X and Y are the arrow's tip, where the cap is drawn. Width and Height are derived by
        /// CommitArrow, may be negative and are never serialized.
        /// </summary>
        private Rectangle m_Arrow;
        private Rectangle m_oldArrow;
        private BalloonTailCorner m_tailCorner;
        private bool m_useArrow;

        /// <summary>
        /// Creates a new or empty balloon object
        /// </summary>
        public AnnotationBalloon()
        {
            m_facotr = 12;
            m_corner = 5;
            m_shadow = 3;
            m_Arrow.X = 0;
            m_Arrow.Y = 0;
            m_tailCorner = BalloonTailCorner.TopLeft;
            // Default cap is 5 by 5 and filled; the wrapper is what gets serialized.
            m_arrowCap = new SerializableArrowCap(new AdjustableArrowCap(5f, 5f, true));
            CommitArrow();
            m_useArrow = false;
        }

        /// <summary>
        /// Gets or sets the tail factor: the tail takes one part in TailFactor
        /// of the balloon's width and height. The default is 12.
        /// </summary>
        public int TailFactor
        {
            get
            {
                return m_facotr;
            }
            set
            {
                m_facotr = value;
            }
        }

        /// <summary>
        /// Gets or sets the amount by which the corners of the balloon should be rounded, in pixels.
        /// </summary>
        public int CornerRadius
        {
            get
            {
                return m_corner;
            }
            set
            {
                m_corner = value;
            }
        }

        /// <summary>
        /// Gets or sets the shadow offset in pixels
        /// </summary>
        public int Shadow
        {
            get
            {
                return m_shadow;
            }
            set
            {
                m_shadow = value;
            }
        }

        /// <summary>
        /// Gets or sets the arrow x-coordinate
        /// </summary>
        public int ArrowX
        {
            get
            {
                return m_Arrow.X;
            }
            // Changing the tip does not refresh Width and Height; they stay stale until the next
            // CommitArrow.
            set
            {
                m_Arrow.X = value;
            }
        }

        /// <summary>
        /// Gets or sets the arrow y-coordinate
        /// </summary>
        public int ArrowY
        {
            get
            {
                return m_Arrow.Y;
            }
            set
            {
                m_Arrow.Y = value;
            }
        }

        /// <summary>
        /// Gets or sets the BalloonTailCorner
        /// enumerated type which specifies where the tail is located.
        /// </summary>
        public BalloonTailCorner TailCorner
        {
            get
            {
                return m_tailCorner;
            }
            set
            {
                m_tailCorner = value;
            }
        }

        /// <summary>
        /// Gets or sets the AdjustableArrowCap
        /// </summary>
        public AdjustableArrowCap ArrowCap
        {
            get
            {
                return m_arrowCap.arrowCap;
            }
            set
            {
                // The cap is wrapped anew on each set; the getter returns the wrapped cap's
                // arrowCap.
                m_arrowCap = new SerializableArrowCap(value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether
        /// to use the arrow
        /// </summary>
        public bool UseArrow
        {
            get
            {
                return m_useArrow;
            }
            set
            {
                m_useArrow = value;
            }
        }

        /// <summary>
        /// Area where text is laid out: the bounds minus border and shadow, minus the tail strip
        /// when no arrow is used, then minus the corner rounding.
        /// </summary>
        override protected Rectangle TextRect
        {
            get
            {
                Rectangle rr;
                rr = RawBounds;
                GeometryHelpers.InflateByDirection(ref rr, -BorderLine.Width, -BorderLine.Width);
                GeometryHelpers.InflateByDirection(ref rr, -m_shadow, -m_shadow);
                rr = NormalizeRect(rr);

                if (!m_useArrow)
                {
                    // Example: a normalized width of 120 with factor 12 gives conw = 10. Width
                    // becomes 110, and for a left-side tail X moves right by 10, so text keeps
                    // clear of the tail strip.
                    int conw = rr.Width / m_facotr;
                    int conh = rr.Height / m_facotr;
                    rr.Width -= conw;
                    rr.Height -= conh;
                    switch(m_tailCorner)
                    {
                        case BalloonTailCorner.TopLeft:    rr.X+=conw; rr.Y+=conh; break;
                        case BalloonTailCorner.TopRight:   rr.Y+=conh;             break;
                        case BalloonTailCorner.BottomRight:                        break;
                        case BalloonTailCorner.BottomLeft: rr.X+=conw;             break;
                    }
                }

                // Shrinking by corner - 1 keeps text off the rounded corners.
                GeometryHelpers.InflateByDirection(ref rr, -(m_corner-1), -(m_corner-1));
                return rr;
            }
        }

        override protected void CommitBounds(bool fromAttach)
        {
            base.CommitBounds(fromAttach);
            CommitArrow();
        }

        /// <summary>
        /// Paints the arrow first, then the shadow, then the body, so the body covers the shadow.
        /// In hit testing the shadow and text are skipped.
        /// </summary>
        override protected void IntPaint(IGraphicsEx gx, bool hitTest, Rectangle r)
        {
            if (this.m_useArrow)
            {
                if (m_arrowCap != null)
                    BorderPen.CustomEndCap = m_arrowCap.arrowCap;

                // Drawing from Right/Bottom to Left/Top puts the end cap, the arrowhead, at
                // m_Arrow.X, m_Arrow.Y.
                gx.DrawLine(BorderPen, this.m_Arrow.Right, this.m_Arrow.Bottom, this.m_Arrow.Left, this.m_Arrow.Top);
                // BorderPen is also used for the balloon outline below, so its end cap is cleared
                // here to keep an arrowhead off the outline.
                BorderPen.EndCap = LineCap.NoAnchor;
            }

            // r is shrunk by the shadow offset so the shadow copy, shifted down-right by m_shadow,
            // stays inside the original rectangle.
            GeometryHelpers.InflateByDirection(ref r, -m_shadow, -m_shadow);
            r = NormalizeRect(r);

            if (!hitTest && m_shadow > 0 && BackColor != Color.Transparent)
            {
                // Half-transparent black; skipped for transparent backgrounds, where a shadow
                // would show through.
                Color shadowColor = Color.FromArgb(128, 0, 0, 0);
                Brush shadow_brush = new SolidBrush(shadowColor);
                DrawPath(gx, shadow_brush, null, new Rectangle(r.X + m_shadow, r.Y + m_shadow, r.Width, r.Height), m_corner, m_corner);
                shadow_brush.Dispose();
            }

            DrawPath(gx, FillBrush, BorderPen, r, m_corner, m_corner);

            if (!hitTest && textContent != null)
                DrawTextContent(gx);
        }

        /// <summary>
        /// Sizes the element to fit the text
        /// </summary>
        override protected void SizeToFit(Graphics g)
        {
            // The base sizes the bounds to the text; this adds back what TextRect takes away.
            base.SizeToFit(g);

            Rectangle r = RawBounds;
            GeometryHelpers.InflateByDirection(ref r, m_corner, m_corner);
            GeometryHelpers.InflateByDirection(ref r, m_shadow, m_shadow);

            if (!m_useArrow)
            {
                // Scaling by f / (f - 1) reverses TextRect's loss of 1/f. Example: 110 * 12 / 11 =
                // 120, and TextRect then gives 120 - 120 / 12 = 110.
                r.Width = (int)Math.Ceiling(r.Width * ((double)m_facotr / (double)(m_facotr - 1)));
                r.Height = (int)Math.Ceiling(r.Height * ((double)m_facotr / (double)(m_facotr - 1)));
            }

            RawBounds = r;

            // The bounds changed, so dependent state, including the arrow, is recomputed.
            CommitBounds(false);
        }

        override internal void InvalidateArea()
        {
            base.InvalidateArea();

            // The arrow extends beyond the balloon's own area, so its rectangle is repainted too.
            if (this.m_useArrow)
            {
                if (this.Container != null)
                    this.Container.Invalidate(m_Arrow);
            }
        }

        override protected void Serialize(bool saving, IPersistBase pers)
        {
            // Rectangle.X and Y are properties and cannot be passed by ref, so the tip goes
            // through locals.
            int x, y;
            if (saving)
            {
                x = m_Arrow.X;
                y = m_Arrow.Y;
            }
            else
            {
                x = y = 0;
            }

            base.Serialize(saving, pers);
            // Defaults match the constructor's values.
            pers.Serialize("TailFactor", ref m_facotr, 12);
            pers.Serialize("CornerRadius", ref m_corner, 5);
            pers.Serialize("Shadow", ref m_shadow, 3);
            pers.Serialize("UseArrow", ref m_useArrow, false);
            m_tailCorner = (BalloonTailCorner)pers.Serialize("TailCorner", (Enum)m_tailCorner, BalloonTailCorner.TopLeft);
            pers.Serialize("ArrowX", ref x, 0);
            pers.Serialize("ArrowY", ref y, 0);
            // On load the tip is applied and the arrow's Width and Height are rebuilt from the
            // loaded bounds, corner and tail corner, since they are not stored.
            if (!saving)
            {
                m_Arrow.X = x;
                m_Arrow.Y = y;
                CommitArrow();
            }
            // The cap is read or written last; its default is null.
            m_arrowCap = (SerializableArrowCap)pers.Serialize("ArrowCap", m_arrowCap, (string)null, default(ObjFlags));
        }

        /// <summary>
        /// Enlarges the base bounds to include the arrow line, then inflates by the cap's size so
        /// the arrowhead is covered too.
        /// </summary>
        override internal Rectangle Bounds
        {
            get
            {
                Rectangle r = base.Bounds;

                if (m_useArrow)
                {
                    Rectangle arrowBounds = NormalizeRect(m_Arrow);
                    r = Rectangle.Union(r, arrowBounds);

                    if (m_arrowCap != null)
                        r.Inflate((int)m_arrowCap.arrowCap.Width, (int)m_arrowCap.arrowCap.Height);
                }

                return r;
            }
        }

        /// <summary>
        /// Scales with the ratio ptNew / ptOld. Corner and shadow use only the Y ratio, so ptOld.X
        /// and ptOld.Y must be nonzero.
        /// </summary>
        override internal bool ResizeTo(Point ptNew, Point ptOld)
        {
            // Saved before the base call so RestoreSavedBounds can undo this resize.
            m_oldCorner = m_corner;
            m_oldShadow = m_shadow;
            m_oldArrow = m_Arrow;

            if (base.ResizeTo(ptNew, ptOld))
            {
                m_corner = m_corner * ptNew.Y / ptOld.Y;
                m_shadow = m_shadow * ptNew.Y / ptOld.Y;

                // The tip is scaled while Width shrinks by the same shift, so the far end stays
                // put. Example: X = 100, Width = 50, ratio 150/100 gives X = 150, dx = 50, Width =
                // 0, and Right stays 150.
                int newArrowX = (m_Arrow.X * ptNew.X) / ptOld.X;
                int dx = newArrowX - m_Arrow.X;
                m_Arrow.X = newArrowX;
                m_Arrow.Width -= dx;

                int newArrowY = (m_Arrow.Y * ptNew.Y) / ptOld.Y;
                int dy = newArrowY - m_Arrow.Y;
                m_Arrow.Y = newArrowY;
                m_Arrow.Height -= dy;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Puts back what ResizeTo saved, then lets the base restore its own bounds.
        /// </summary>
        override internal void RestoreSavedBounds()
        {
            m_corner = m_oldCorner;
            m_shadow = m_oldShadow;
            m_Arrow = m_oldArrow;

            base.RestoreSavedBounds();
        }

        override internal void MoveBy(int offsX, int offsY, bool flt, bool copy)
        {
            base.MoveBy(offsX, offsY, flt, copy);
            // When not floating, the tip stays fixed and the arrow is re-aimed at the moved
            // balloon.
            if (!flt)
            {
                CommitArrow();
            }
        }

        override internal void MoveBy(int dX, int dY)
        {
            base.MoveBy(dX, dY);
            // This overload shifts the whole arrow, tip included, with the balloon.
            m_Arrow.Offset(dX, dY);
        }

        override internal void ResizeBy(int pX, int pY, bool bSquare, HitFlag flag, bool bMove)
        {
            base.ResizeBy(pX, pY, bSquare, flag, bMove);

            // A non-square resize, or a resize in arrow mode, only re-aims the arrow.
            if (!bSquare)
            {
                CommitArrow();
                return;
            }

            if (this.m_useArrow)
            {
                CommitArrow();
                return;
            }

            // In tail mode the tail corner follows the sign of the bounds. Example: a negative
            // width with a non-negative height selects TopRight.
            if (RawBounds.Width >= 0)
            {
                if (RawBounds.Height >= 0)
                {
                    m_tailCorner = BalloonTailCorner.TopLeft;
                }
                else
                {
                    m_tailCorner = BalloonTailCorner.BottomLeft;
                }
            }
            else
            {
                if (RawBounds.Height >= 0)
                {
                    m_tailCorner = BalloonTailCorner.TopRight;
                }
                else
                {
                    m_tailCorner = BalloonTailCorner.BottomRight;
                }
            }
        }

        override internal void RotateAboutPoint(bool bClockWise, Point pCenter)
        {
            base.RotateAboutPoint(bClockWise, pCenter);

            // Each rotation steps the tail corner one place around the four values; adding 3
            // instead of subtracting 1 keeps the modulo non-negative.
            if (bClockWise)
            {
                m_tailCorner = (BalloonTailCorner)(((int)m_tailCorner + 1) % 4);
            }
            else
            {
                m_tailCorner = (BalloonTailCorner)(((int)m_tailCorner + 3) % 4);
            }

            CommitArrow();
        }

        override internal void FlipAboutAxis(bool bVert, int axis)
        {
            base.FlipAboutAxis(bVert, axis);

            // A vertical flip swaps top and bottom; any other flip swaps left and right.
            switch (m_tailCorner)
            {
                case BalloonTailCorner.TopLeft:
                    m_tailCorner = (bVert ? BalloonTailCorner.BottomLeft : BalloonTailCorner.TopRight); break;
                case BalloonTailCorner.TopRight:
                    m_tailCorner = (bVert ? BalloonTailCorner.BottomRight : BalloonTailCorner.TopLeft); break;
                case BalloonTailCorner.BottomRight:
                    m_tailCorner = (bVert ? BalloonTailCorner.TopRight : BalloonTailCorner.BottomLeft); break;
                case BalloonTailCorner.BottomLeft:
                    m_tailCorner = (bVert ? BalloonTailCorner.TopLeft : BalloonTailCorner.BottomRight); break;
            }

            CommitArrow();
        }

        override internal void SetRectangle(Rectangle r, bool flagSize)
        {
            base.SetRectangle(r, flagSize);
            // Only a placement without the size flag re-aims the arrow.
            if (!flagSize)
            {
                CommitArrow();
            }
        }

        /// <summary>
        /// Recomputes m_Arrow's Width and Height so its far end lies inside a corner of RawBounds,
        /// with the tip left unchanged. It does nothing in tail mode.
        /// </summary>
        private void CommitArrow()
        {
            int cornerX = 0;
            int cornerY = 0;
            BalloonTailCorner tailcorner;

            if (!this.m_useArrow)
                return;

            Rectangle a = RawBounds;

            // The corner inset takes the sign of the bounds, so it points inward even when the
            // width or height is negative.
            cornerX = m_corner * ((a.Width < 0) ? -1 : 1);
            cornerY = m_corner * ((a.Height < 0) ? -1 : 1);
            tailcorner = m_tailCorner;

            switch (tailcorner)
            {
                case BalloonTailCorner.TopLeft:
                    // Example: bounds (10,20,100,50), corner 5, tip (0,0) give Width = 110 - 0 - 5
                    // = 105 and Height = 20 - 0 + 5 = 25, so the far end is (105,25).
                    this.m_Arrow.Width = a.Right - this.m_Arrow.X - cornerX;
                    this.m_Arrow.Height = a.Y - this.m_Arrow.Y + cornerY;
                    break;
                case BalloonTailCorner.TopRight:
                    this.m_Arrow.Width = a.X - this.m_Arrow.X + cornerX;
                    this.m_Arrow.Height = a.Y - this.m_Arrow.Y + cornerY;
                    break;
                case BalloonTailCorner.BottomRight:
                    this.m_Arrow.Width = a.X - this.m_Arrow.X + cornerX;
                    this.m_Arrow.Height = a.Bottom - this.m_Arrow.Y - cornerY;
                    break;
                case BalloonTailCorner.BottomLeft:
                default:
                    this.m_Arrow.Width = a.Right - this.m_Arrow.X - cornerX;
                    this.m_Arrow.Height = a.Bottom - this.m_Arrow.Y - cornerY;
                    break;
            }
        }

        /// <summary>
        /// Builds the closed outline. In tail mode it adds the tail's two edges first, and
        /// ArrowGetPoints shrinks r by ref so the arcs surround the smaller body.
        /// </summary>
        private GraphicsPath BuildPath(ref Rectangle r, int cornerCutX, int cornerCutY)
        {
            GraphicsPath path = new GraphicsPath();
            path.StartFigure();

            if (!m_useArrow)
            {
                Point[] pointsArrow = ArrowGetPoints(ref r);
                for (int i = 1; i < pointsArrow.Length; i++)
                {
                    path.AddLine(pointsArrow[i - 1], pointsArrow[i]);
                }
            }

            // Arcs in order top-left, top-right, bottom-right, bottom-left, each 2 * corner
            // across.
            BalloonArc[] arcs = new BalloonArc[4];
            arcs[0] = new BalloonArc(r.Left, r.Top, cornerCutX * 2, cornerCutY * 2, 180, 90);
            arcs[1] = new BalloonArc(r.Right - 2 * cornerCutX, r.Top, cornerCutX * 2, cornerCutY * 2, 270, 90);
            arcs[2] = new BalloonArc(r.Right - cornerCutX * 2, r.Bottom - cornerCutY * 2, cornerCutX * 2, cornerCutY * 2, 0, 90);
            arcs[3] = new BalloonArc(r.Left, r.Bottom - cornerCutY * 2, cornerCutX * 2, cornerCutY * 2, 90, 90);

            // In tail mode the arc whose index equals the tail corner's value is left out, and the
            // next three are added in order, wrapping. In arrow mode all four are added, starting
            // at index 1. CloseFigure then joins the last point back to the start.
            int noFigures = m_useArrow ? 4 : 3;
            int b = m_useArrow ? 0 : (int)m_tailCorner;
            for (int c = 0; c < noFigures; c++)
            {
                b = (b + 1) % 4;
                arcs[b].AddArcSegment(path);
            }
            path.CloseFigure();
            return path;
        }

        /// <summary>
        /// Fills, then outlines, and disposes the path. A null brush or pen skips that step, as the
        /// shadow call does for the pen.
        /// </summary>
        private void DrawPath(IGraphicsEx gx, Brush br, Pen pen, Rectangle r, int cornerCutX, int cornerCutY)
        {
            GraphicsPath path = BuildPath(ref r, cornerCutX, cornerCutY);

            if (br != null)
            {
                gx.FillPath(br, path);
            }
            if (pen != null)
            {
                gx.DrawPath(pen, path);
            }

            path.Dispose();
        }

        private struct BalloonArc
        {
            private Rectangle arc;
            private float startAngle;
            private float sweepAngle;

            public BalloonArc(int x, int y, int width, int height, int startAng, int sweepAngle)
            {
                arc = new Rectangle(x, y, width, height);
                this.startAngle = startAng;
                this.sweepAngle = sweepAngle;
            }

            public void AddArcSegment(GraphicsPath path)
            {
                // With a zero corner radius, a zero-length line still gives the path a point at
                // that corner in place of an arc.
                if (arc.Width == 0 || arc.Height == 0)
                    path.AddLine(arc.Location, arc.Location);
                else
                    path.AddArc(arc, startAngle, sweepAngle);
            }
        }

        /// <summary>
        /// Returns the three tail points and cuts the tail strip off rect. polygon[1] is the
        /// original corner, the tail's tip; the other two lie at the shrunken rect's corner, one
        /// offset vertically and one horizontally by the signed corner radius.
        /// </summary>
        private Point[] ArrowGetPoints(ref Rectangle rect)
        {
            int corner;
            int tiltHor;
            int size = ((rect.Right - rect.Left) / m_facotr);
            int size2 = ((rect.Bottom - rect.Top) / m_facotr);
            Point[] polygon = new Point[3];
            switch (m_tailCorner)
            {
                case BalloonTailCorner.TopRight:
                    corner = m_corner * ((rect.Height < 0) ? -1 : 1);
                    tiltHor = m_corner * ((rect.Width < 0) ? -1 : 1);
                    polygon[1].X = rect.Right;
                    polygon[1].Y = rect.Top;
                    rect.Width -= size;
                    rect.Y += size2;
                    rect.Height -= size2;
                    polygon[2].X = rect.Right;
                    polygon[2].Y = rect.Top + corner;
                    polygon[0].X = rect.Right - tiltHor;
                    polygon[0].Y = rect.Top;
                    break;
                case BalloonTailCorner.BottomLeft:
                    corner = m_corner * ((rect.Height < 0) ? -1 : 1);
                    tiltHor = m_corner * ((rect.Width < 0) ? -1 : 1);
                    polygon[1].X = rect.Left;
                    polygon[1].Y = rect.Bottom;
                    rect.X += size;
                    rect.Width -= size;
                    rect.Height -= size2;
                    polygon[2].X = rect.Left;
                    polygon[2].Y = rect.Bottom - corner;
                    polygon[0].X = rect.Left + tiltHor;
                    polygon[0].Y = rect.Bottom;
                    break;
                // Example: rect (0,0,120,60), factor 12, corner 5 give size 10 and size2 5. The
                // tip is (0,0), rect becomes (10,5,110,55), polygon[0] is (10,10) and polygon[2]
                // is (15,5).
                case BalloonTailCorner.TopLeft:
                    corner = m_corner * ((rect.Height < 0) ? -1 : 1);
                    tiltHor = m_corner * ((rect.Width < 0) ? -1 : 1);
                    polygon[1].X = rect.Left;
                    polygon[1].Y = rect.Top;
                    rect.X += size;
                    rect.Width -= size;
                    rect.Y += size2;
                    rect.Height -= size2;
                    polygon[0].X = rect.Left;
                    polygon[0].Y = rect.Top + corner;
                    polygon[2].X = rect.Left + tiltHor;
                    polygon[2].Y = rect.Top;
                    break;
                case BalloonTailCorner.BottomRight:
                default:
                    corner = m_corner * ((rect.Height < 0) ? -1 : 1);
                    tiltHor = m_corner * ((rect.Width < 0) ? -1 : 1);

                    polygon[1].X = rect.Right;
                    polygon[1].Y = rect.Bottom;
                    rect.Width -= size;
                    rect.Height -= size2;
                    polygon[0].X = rect.Right;
                    polygon[0].Y = rect.Bottom - corner;
                    polygon[2].X = rect.Right - tiltHor;
                    polygon[2].Y = rect.Bottom;
                    break;
            }
            return polygon;
        }
    }
}
