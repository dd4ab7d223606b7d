using System.Drawing;
using System.Drawing.Drawing2D;

namespace DravoTec.WinForms.Annotation
{
    /// <summary>
    /// The class encapsulates an annotation Rectangle object.
    /// </summary>
    public sealed class AnnotationRectangle : AnnotationObject
    {
        /// <summary>
        /// Renders the retangle object.
        /// </summary>
        /// <param name="gx"></param>
        /// <param name="hitTest"></param>
        /// <param name="r"></param>
        protected override void IntPaint(DravoTec.WinForms.Internal.IGraphicsEx gx, bool hitTest, Rectangle r)
        {
            // The rectangle is normalised so that one dragged or flipped to negative width or
            // height still draws.
            Rectangle rect = this.NormalizeRect(r);
            // Fill is drawn before the border so the border stays visible on top.
            gx.FillRectangle(FillBrush, rect.X, rect.Y, rect.Width, rect.Height);
            gx.DrawRectangle(BorderPen, rect.X, rect.Y, rect.Width, rect.Height);
        }

        public AnnotationRectangle(){}
    }
}
