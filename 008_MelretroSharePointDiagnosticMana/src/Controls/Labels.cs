/*
 * Custom WinForms controls: a status panel over a colour gradient, a heading followed by a
 * horizontal rule, a label with a drop shadow, and cells that an owner-drawn list view paints
 * itself. The appearance setters of StatusPanel and DividerLabel store the value and call
 * Invalidate, so the next paint uses it. The cells share one drawing contract: DoDraw starts at a
 * given x and returns the x where the next drawing can begin, so a caller can chain cells along a
 * row. Images come from the list view's SmallImageList, and text cells draw in
 * OwnerDrawListView.arialFont.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Melretro.SharePoint.DiagnosticManager.ManagementConsole.Controls
{
    /// <summary>
    /// A panel that shows a status message over a gradient from BackColor to BackColor2: Text in
    /// Font and ForeColor, centred, and below it Text2 in Font2 and ForeColor2.
    /// </summary>
    public class StatusPanel : Panel
    {
        private string text2 = "";
        private Font font2;
        private Color foreColor2 = SystemColors.ControlText;
        private Color backColor2 = Color.White;
        private float gradientAngle;

        public StatusPanel()
        {
            // ResizeRedraw repaints the whole control on resize, so the gradient and the centred
            // text are recomputed for the new size. Double buffering keeps the background and text
            // passes from flickering.
            SetStyle(ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer, true);
            // BackColor is where the gradient starts; BackColor2 also defaults to white, so the
            // panel looks plain white until one of them changes.
            BackColor = Color.White;
        }

        public override string Text
        {
            get { return base.Text; }
            // Invalidate is needed because OnPaint draws Text itself.
            set { base.Text = value; Invalidate(); }
        }

        /// <summary>
        /// Null is stored as an empty string, so OnPaint can test Length without a null check.
        /// </summary>
        public string Text2 { get { return text2; } set { text2 = value ?? ""; Invalidate(); } }
        /// <summary>
        /// A null font2 falls back to the control's Font, so Text2 follows Font until Font2 is set.
        /// </summary>
        public Font Font2 { get { return font2 ?? Font; } set { font2 = value; Invalidate(); } }
        public Color ForeColor2 { get { return foreColor2; } set { foreColor2 = value; Invalidate(); } }
        public Color BackColor2 { get { return backColor2; } set { backColor2 = value; Invalidate(); } }
        /// <summary>
        /// The angle is in degrees, as LinearGradientBrush takes it; 0 runs left to right from
        /// BackColor to BackColor2.
        /// </summary>
        public float GradientAngle { get { return gradientAngle; } set { gradientAngle = value; Invalidate(); } }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            // LinearGradientBrush rejects an empty rectangle, so a panel with zero width or height
            // paints no background.
            if (ClientRectangle.Width > 0 && ClientRectangle.Height > 0)
                using (var brush = new LinearGradientBrush(ClientRectangle, BackColor, BackColor2, GradientAngle))
                    e.Graphics.FillRectangle(brush, ClientRectangle);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // Both blocks are measured with ClientSize as the wrap bound so they stack. Text2
            // takes no height when it is empty.
            Size size1 = TextRenderer.MeasureText(Text, Font, ClientSize, TextFormatFlags.WordBreak);
            Size size2 = Text2.Length == 0 ? Size.Empty : TextRenderer.MeasureText(Text2, Font2, ClientSize, TextFormatFlags.WordBreak);
            // This centres the combined height. With a height of 100 and blocks of 20 and 16, top
            // is 32. Text taller than the panel clamps top to 0, so the first line stays visible.
            int top = Math.Max(0, (ClientSize.Height - size1.Height - size2.Height) / 2);
            TextFormatFlags flags = TextFormatFlags.WordBreak | TextFormatFlags.HorizontalCenter;
            // The rectangle spans the full width, so HorizontalCenter centres each wrapped line.
            TextRenderer.DrawText(e.Graphics, Text, Font, new Rectangle(0, top, ClientSize.Width, size1.Height), ForeColor, flags);
            if (Text2.Length > 0)
                TextRenderer.DrawText(e.Graphics, Text2, Font2, new Rectangle(0, top + size1.Height, ClientSize.Width, size2.Height), ForeColor2, flags);
        }
    }

    /// <summary>A heading: LabelText at LabelLeft, then a line of LineColor and LineHeight to the right edge.</summary>
    public class DividerLabel : Control
    {
        private string labelText = "";
        private bool labelBold;
        private Font labelFont;
        private int labelLeft;
        private Color lineColor = Color.DarkGray;
        private int lineHeight = 1;

        public DividerLabel()
        {
            // SupportsTransparentBackColor allows BackColor to be Transparent, so the heading can
            // show its parent's background.
            SetStyle(ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor | ControlStyles.OptimizedDoubleBuffer, true);
            // The heading only displays, so keyboard focus passes over it.
            TabStop = false;
        }

        public string LabelText { get { return labelText; } set { labelText = value ?? ""; Invalidate(); } }
        public bool LabelBold { get { return labelBold; } set { labelBold = value; Invalidate(); } }
        public Font LabelFont { get { return labelFont ?? Font; } set { labelFont = value; Invalidate(); } }
        public int LabelLeft { get { return labelLeft; } set { labelLeft = value; Invalidate(); } }
        public Color LineColor { get { return lineColor; } set { lineColor = value; Invalidate(); } }
        public int LineHeight { get { return lineHeight; } set { lineHeight = value; Invalidate(); } }

        protected override void OnPaint(PaintEventArgs e)
        {
            // A new font is built on each paint and disposed afterwards. LabelBold replaces the
            // style with Bold alone; otherwise LabelFont's own style is kept.
            using (Font font = new Font(LabelFont, LabelBold ? FontStyle.Bold : LabelFont.Style))
            {
                Size size = TextRenderer.MeasureText(LabelText, font);
                int y = (ClientSize.Height - size.Height) / 2;
                TextRenderer.DrawText(e.Graphics, LabelText, font, new Point(LabelLeft, y), ForeColor);
                // The rule starts 2 pixels after the measured text. With LabelLeft 0 and a text
                // width of 60, it runs from 62 to the right edge.
                int lineLeft = LabelLeft + size.Width + 2;
                // No rule is drawn when the text reaches the right edge or LineHeight is zero or
                // less.
                if (lineLeft < ClientSize.Width && LineHeight > 0)
                    using (SolidBrush brush = new SolidBrush(LineColor))
                        e.Graphics.FillRectangle(brush, lineLeft, (ClientSize.Height - LineHeight) / 2, ClientSize.Width - lineLeft, LineHeight);
            }
        }
    }

    /// <summary>A label whose text has a light shadow one pixel below and to the right.</summary>
    public class ShadowLabel : Label
    {
        protected override void OnPaint(PaintEventArgs e)
        {
            // Only the three right alignments map to Right; every other TextAlign, including the
            // centre ones, draws left-aligned. Vertical placement is always centred.
            TextFormatFlags flags = TextFormatFlags.VerticalCenter |
                (TextAlign == ContentAlignment.MiddleRight || TextAlign == ContentAlignment.TopRight || TextAlign == ContentAlignment.BottomRight
                    ? TextFormatFlags.Right : TextFormatFlags.Left);
            Rectangle bounds = ClientRectangle;
            // The shadow is drawn first, one pixel down and right in half-transparent gray, so the
            // text drawn next covers all of it except that offset edge.
            bounds.Offset(1, 1);
            TextRenderer.DrawText(e.Graphics, Text, Font, bounds, Color.FromArgb(128, Color.Gray), flags);
            TextRenderer.DrawText(e.Graphics, Text, Font, ClientRectangle, ForeColor, flags);
        }
    }

    /// <summary>A list item the owner-drawn list answers double-clicks on.</summary>
    public class OwnerDrawListViewItem : ListViewItem
    {
        public OwnerDrawListViewItem(string text) : base(text) { }
    }

    /// <summary>A cell an OwnerDrawListView draws itself; DoDraw returns the x where the next drawing starts.</summary>
    public abstract class OwnerDrawListViewSubItemAB : ListViewItem.ListViewSubItem
    {
        protected OwnerDrawListViewSubItemAB(string text)
        {
            Text = text;
        }

        /// <summary>
        /// x is where this cell's drawing starts; header is the column the cell is drawn under.
        /// </summary>
        public abstract int DoDraw(DrawListViewSubItemEventArgs e, int x, OwnerDrawColumnHeader header);

        /// <summary>Draws the list's small image at the index, centred in the row; returns the x after it.</summary>
        protected static int DrawImage(DrawListViewSubItemEventArgs e, int x, int imageIndex)
        {
            ImageList images = e.Item.ListView == null ? null : e.Item.ListView.SmallImageList;
            // With no image list or an index out of range, nothing is drawn and x comes back
            // unchanged, so a chain of cells carries on.
            if (images == null || imageIndex < 0 || imageIndex >= images.Images.Count)
                return x;
            Image image = images.Images[imageIndex];
            // This centres the image in the row: a row of height 20 and an image of 16 place it at
            // Y + 2.
            e.Graphics.DrawImage(image, x, e.Bounds.Y + (e.Bounds.Height - image.Height) / 2, image.Width, image.Height);
            return x + image.Width + 2;
        }
    }

    /// <summary>A cell showing one image of the list's small images.</summary>
    public class OwnerDrawImageListViewSubItem : OwnerDrawListViewSubItemAB
    {
        /// <summary>
        /// DoDraw reads this public field on every paint, so a change shows on the next redraw.
        /// </summary>
        public int ImageIndex;

        public OwnerDrawImageListViewSubItem(int image) : base("")
        {
            ImageIndex = image;
        }

        public override int DoDraw(DrawListViewSubItemEventArgs e, int x, OwnerDrawColumnHeader header)
        {
            return DrawImage(e, x, ImageIndex);
        }
    }

    /// <summary>A cell showing one of the list's small images and then its text.</summary>
    public class OwnerDrawImageAndTextListViewSubItem : OwnerDrawImageListViewSubItem
    {
        public OwnerDrawImageAndTextListViewSubItem(int image, string text) : base(image)
        {
            Text = text;
        }

        public override int DoDraw(DrawListViewSubItemEventArgs e, int x, OwnerDrawColumnHeader header)
        {
            x = DrawImage(e, x, ImageIndex);
            // The text gets whatever width remains after the image, clamped at 0, and EndEllipsis
            // cuts text that does not fit.
            Rectangle bounds = new Rectangle(x, e.Bounds.Y, Math.Max(0, e.Bounds.Right - x), e.Bounds.Height);
            TextRenderer.DrawText(e.Graphics, Text, OwnerDrawListView.arialFont, bounds, ForeColor, TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
            // The returned x uses the full measured width, so it can lie past the cell's right
            // edge when the text was cut.
            return x + TextRenderer.MeasureText(Text, OwnerDrawListView.arialFont).Width;
        }
    }
}

namespace Melretro.SharePoint.DiagnosticManager.ManagementConsole
{
    /// <summary>The divider as the forms of the console's own namespace name it.</summary>
    public class DividerLabel : Controls.DividerLabel { }
}
