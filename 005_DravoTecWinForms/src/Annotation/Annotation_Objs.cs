/*
 * Declares the annotation event handler delegate and three public enums: standard attribute keys,
 * object kinds and a single custom command.
 */
namespace DravoTec.WinForms.Annotation
{
    public delegate void AnnotationEventHandler(object sender, AnnotationEventArgs e);

    public enum StdAttr
    {
        Color,
        Border,
        BorderColor,
        BorderWidth,
        BorderStyle,
        Attach,
        Enable,
        Link,
        Visible,
        Pattern
    }

    public enum ObjType
    {
        /// <summary>
        /// None is 0, so a default ObjType names no object kind.
        /// </summary>
        None,
        Rect,
        Circle,
        Arrow,
        Arc,
        Picture,
        Text,
        Balloon,
        Group,
        Polygon
    }

    public enum AnnObjCustCmd
    {
        RightClick
    }
}
