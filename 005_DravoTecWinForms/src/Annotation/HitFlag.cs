namespace DravoTec.WinForms.Annotation
{
    /// <summary>
    /// Values combine as bit flags. Each side of a resize carries the Size bit 0x40, so 320 = 0x140
    /// = 0x100|0x40.
    /// </summary>
    public enum HitFlag
    {
        NoHit = 0,
        Move = 0x10,
        Select = 0x20,
        Size = 0x40,
        SizeUp = 320,
        SizeDown = 0x240,
        SizeLeft = 0x440,
        SizeRight = 0x840,
        Multi = 0x1000,
        Activate = 0x2000,
        Modify = 0x4000,
        Capture = 0x8000,
        /// <summary>
        /// Cursor masks the low four bits 0x0F, which no other named flag uses.
        /// </summary>
        Cursor = 15,
        // The low four bits index AnnotationList's cursors: 4 is the diagonal sizer, 6 the cross,
        // 7 the text beam.
        // A new object is drawn out from its corner, so its bottom and right edges follow the mouse.
        BoundsAll = SizeDown | SizeRight | 4,
        // The two ends of a line: its start moves the top-left corner, its end the bottom-right.
        StartHitSizingPoint = SizeUp | SizeLeft | 6,
        EndHitSizingPoint = SizeDown | SizeRight | 6,
        // A click in a text annotation's text opens it for editing.
        EditText = Activate | 7
    }
}
