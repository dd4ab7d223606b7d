using System.Drawing;
using System.Drawing.Drawing2D;

namespace DravoTec.WinForms.Annotation
{
    /// <summary>
    /// The class encapsulates an annotation cirlce object.
    /// </summary>
    public sealed class AnnotationCircle : AnnotationObject
    {
        /// <summary>
        /// Renders a circle object.
        /// </summary>
        /// <param name="gx"></param>
        /// <param name="hitTest"></param>
        /// <param name="r"></param>
        protected override void IntPaint(DravoTec.WinForms.Internal.IGraphicsEx gx, bool hitTest, Rectangle r)
        {
            // The rectangle is normalised so that one dragged or flipped to negative width or
            // height still draws as an ellipse.
            Rectangle rect = this.NormalizeRect(r);
            // Fill is drawn before the outline so the outline isn't painted over.
            gx.FillEllipse(FillBrush, rect.X, rect.Y,rect.Width,rect.Height);
            gx.DrawEllipse(BorderPen, rect.X, rect.Y, rect.Width, rect.Height);
        }

        public AnnotationCircle(){}
    }
}
