/*
 * Three attach modes; None is 0 and so the default.
 */
namespace DravoTec.WinForms.Annotation
{
    public enum AttachMode
    {
        None,
        Point,
        Elastic
    }
}
