/*
 * Declares the handler delegate for annotation command events, the numeric command identifiers,
 * and the ways a picture can be laid out. The identifiers occupy one block beginning at 0x6500.
 */
namespace DravoTec.WinForms.Annotation
{
    using System;

    /// <summary>
    /// Handlers receive the raising object and an AnnotationCommandEventArgs.
    /// </summary>
    public delegate void AnnotationCommandEventHandler(object sender, AnnotationCommandEventArgs e);

    /// <summary>
    /// Commands run consecutively from 0x6500 to 0x6520. Reserved and LastCommand stand apart, so
    /// 0x6521 to 0x65fe have no name.
    /// </summary>
    public enum AnnCommandID
    {
        /// <summary>
        /// FirstCommand and Selector share 0x6500, so one value carries two names, and ToString on
        /// it may give either.
        /// </summary>
        FirstCommand = 0x6500,
        Selector = 0x6500,
        NewRectangle = 0x6501,
        NewCircle = 0x6502,
        NewArrow = 0x6503,
        NewArc = 0x6504,
        NewPicture = 0x6505,
        NewText = 0x6506,
        NewBalloon = 0x6507,
        NewPolygon = 0x6508,
        FillColor = 0x6509,
        BorderColor = 0x650a,
        Cut = 0x650b,
        Copy = 0x650c,
        Paste = 0x650d,
        BringToFront = 0x650e,
        SendToBack = 0x650f,
        Group = 0x6510,
        Ungroup = 0x6511,
        FlipVertical = 0x6512,
        FlipHorizontal = 0x6513,
        RotateRight = 0x6514,
        RotateLeft = 0x6515,
        Attach = 0x6516,
        Detach = 0x6517,
        AttachCenter = 0x6518,
        AttachElastic = 0x6519,
        Lock = 0x651a,
        Delete = 0x651b,
        Object = 0x651c,
        BorderWidth = 0x651d,
        BorderStyle = 0x651e,
        ChangeFont = 0x651f,
        LoadPicture = 0x6520,
        Reserved = 0x65ff,
        LastCommand = 0x6600
    }

    /// <summary>
    /// Original is 0, so a default AnnImageMode means Original.
    /// </summary>
    public enum AnnImageMode
    {
        Original,
        Stretch,
        Tile
    }
}
