/*
 * Draws a straight-line annotation from its rectangle's top-left corner to its bottom-right
 * corner, with optional adjustable arrow caps at either end. The caps live in serializable
 * wrappers: they are applied to the border pen on each paint, saved and loaded by Serialize, and
 * enlarge the reported bounds. While the arrow is selected, its two endpoints serve as sizing
 * handles for both hit testing and handle painting.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.ComponentModel;
using System.Windows.Forms;
using DravoTec.WinForms;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms.Annotation
{
    public sealed class AnnotationArrow : AnnotationObject
    {
        /// <summary>
        /// One flag value passed with both cap entries in Serialize.
        /// </summary>
        private const ObjFlags CapSerializeFlags = (ObjFlags)64;

        SerializableArrowCap _startCap;
        SerializableArrowCap _endCap;

        public AnnotationArrow()
        {
            _startCap = null;
            // A new arrow has only an end cap, a filled 5 by 5 arrowhead, so it points toward the
            // bottom-right corner of its rectangle.
            _endCap = new SerializableArrowCap(new AdjustableArrowCap(5f, 5f, true));
        }

        public AdjustableArrowCap StartCap 
        {
            get
            {
                return _startCap != null ? _startCap.arrowCap : null;
            }
            set
            {
                // Null removes the cap; the next paint resets the pen to a flat cap at that end.
                if (value != null)
                    _startCap = new SerializableArrowCap(value);
                else
                    _startCap = null;
            }
        }

        public AdjustableArrowCap EndCap 
        {
            get
            {
                return _endCap != null ? _endCap.arrowCap : null;
            }
            set
            {
                if (value != null)
                    _endCap = new SerializableArrowCap(value);
				else
					_endCap = null;
            }
        } 

        protected override void IntPaint(IGraphicsEx gx, bool hitTest, Rectangle r)
        {
            // Both ends are set on every paint, with flat used where there is no cap, so the pen
            // carries exactly this arrow's caps.
            if (_startCap != null)
                BorderPen.CustomStartCap = _startCap.arrowCap;
            else
                BorderPen.StartCap = LineCap.Flat;
            if (_endCap != null)
                BorderPen.CustomEndCap = _endCap.arrowCap;
            else
                BorderPen.EndCap = LineCap.Flat;
            // Right and Bottom serve as the end point, so a negative width or height makes the
            // line run left or up.
            gx.DrawLine(BorderPen, r.Left, r.Top, r.Right, r.Bottom);
        }

        /// <summary>
        /// Works in screen coordinates and draws a reversible line, which a second identical draw
        /// erases. The endpoints are clipped to the control's client area first, and nothing is
        /// drawn when ClipLine returns false.
        /// </summary>
        internal override void DrawDragOutline(IGraphicsEx g)
        {
            Color dc;
			System.Windows.Forms.Control ctrl;
			Color lc;
			Rectangle ctrlbounds;
			Rectangle rc;
			Point tl;
            Point br;

            ctrl = (System.Windows.Forms.Control)Container.Window;
            lc = ctrl.BackColor;
            ctrlbounds = ctrl.RectangleToScreen(ctrl.ClientRectangle);
            rc = RawBounds;

            tl = ctrl.PointToScreen(new Point(rc.Left, rc.Top));
            br = ctrl.PointToScreen(new Point(rc.Right, rc.Bottom));

            if (GeometryHelpers.ClipLine(ref tl, ref br, ref ctrlbounds))
            {
                ControlPaint.DrawReversibleLine(tl, br, lc);
            }
        }

        internal override HitFlag HitTest(System.Drawing.Point pt)
        {
            Rectangle r;
            Rectangle or;
            // Handle hits are reported only for a visible, selected arrow whose permissions
            // include Rank1; the line body never counts as a hit here.
            if (!IsVisible)
                return HitFlag.NoHit;
            if (!IsSelected)
                return HitFlag.NoHit;
            if ((Permissions & Rank.Rank1) != Rank.Rank1)
                return HitFlag.NoHit;

            // Each endpoint owns a 6x6 square centred on it; e.g. a start of (100,50) covers X
            // 97..102 and Y 47..52, because Contains excludes the right and bottom edges. The
            // start is tested first, so it wins where the two squares overlap.
            r = new Rectangle();
            or = RawBounds;
            r.Y = or.Top - 3;
            r.X = or.Left - 3;
            r.Width = 6;
            r.Height = 6;
            if (r.Contains(pt))
                return HitFlag.StartHitSizingPoint;

            r.Y = or.Bottom - 3;
            r.X = or.Right - 3;
            r.Width = 6;
            r.Height = 6;
            if (r.Contains(pt)) return HitFlag.EndHitSizingPoint;

            return HitFlag.NoHit;
        }

        internal override void PaintHandles(IGraphicsEx g)
        {
            // These are the same two squares that HitTest checks, painted black without any
            // visibility or selection test.
            Rectangle rc = new Rectangle();
            Rectangle or = RawBounds;
            rc.Y = or.Top - 3;
            rc.X = or.Left - 3;
            rc.Width = 6;
            rc.Height = 6;
            g.FillRectangle(System.Drawing.Brushes.Black, rc);

            rc.Y = or.Bottom - 3;
            rc.X = or.Right - 3;
            rc.Width = 6;
            rc.Height = 6;
            g.FillRectangle(System.Drawing.Brushes.Black, rc);
        }

        internal override Rectangle Bounds
        {
            get
            {
                // Inflate grows every side by the cap's width and height, and the two caps add
                // together; e.g. two default 5x5 caps widen each side by 10 pixels.
                Rectangle r = base.Bounds;
                if (_startCap != null)
                    r.Inflate((int)_startCap.arrowCap.Width, (int)_startCap.arrowCap.Height);
                if (_endCap != null)
                    r.Inflate((int)_endCap.arrowCap.Width, (int)_endCap.arrowCap.Height);
                return r;
            }
        }            

        protected override void Serialize(bool saving, IPersistBase pers)
        {
            // Base state comes first, then the start and end caps in that order; the results are
            // assigned back, so on loading the fields take whatever pers returns.
            base.Serialize(saving, pers);
            _startCap = (SerializableArrowCap)pers.Serialize("StartCap", _startCap, null, CapSerializeFlags);
            _endCap = (SerializableArrowCap)pers.Serialize("EndCap", _endCap, null, CapSerializeFlags);
        }
    }
}
