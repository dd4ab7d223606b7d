/*
 * Draws a quarter ellipse inside the annotation's rectangle, using the signs of the original width
 * and height to choose the quadrant, and fills the matching pie slice unless the back color is
 * transparent.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using DravoTec.WinForms;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms.Annotation
{
    public sealed class AnnotationArc : AnnotationObject
    {
        protected override void IntPaint(IGraphicsEx gx, bool hitTest, Rectangle r)
        {
            double angle = 90d;
            if (GeometryHelpers.HasZeroArea(r))
                return;

            Rectangle rc = this.NormalizeRect(r);
            int width = rc.Width;
            int height = rc.Height;
            // Doubling the size and shifting the origin puts one quadrant of the ellipse exactly
            // on the normalized area; e.g. width -40, height 30 shifts X by 40 and Y by 30 and
            // sweeps from 0 degrees.
            rc.Width = 2 * width;
            rc.Height = 2 * height;

            if (r.Width < 0)
            {
                rc.X -= width;
                if (r.Height < 0)
                    angle = 270d;
                else
                {
                    rc.Y -= height;
                    angle = 0d;
                }
            }
            else
            {
                if (r.Height < 0)
                    angle = 180d;
                else
                    rc.Y -= height;
            }

            if (BackColor != Color.Transparent)
                gx.FillPie(FillBrush, rc, angle, 90d);

            gx.DrawArc(BorderPen, rc.X, rc.Y, rc.Width, rc.Height, angle, 90d);			
        }
    }
}
