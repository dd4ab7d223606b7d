/*
 * Four tail corners in clockwise order, valued 0 to 3.
 */
namespace DravoTec.WinForms.Annotation
{
    public enum BalloonTailCorner
    {
        TopLeft,
        TopRight,
        BottomRight,
        BottomLeft
    }
}
