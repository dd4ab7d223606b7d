/*
 * Draws a details-mode list view itself. Column zero shows the item's image and text in a shared
 * Arial font. Other columns get sort-column and selection fills, then either hand drawing to an
 * OwnerDrawListViewSubItemAB or draw the text vertically centred. Mouse handlers record the item
 * and column under a double-click, and scroll left through LVM_SCROLL when a clicked subitem
 * starts left of the view. Scroll and wheel messages take focus before normal handling. Sort state
 * is shown by setting column image keys to "up" or "down".
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;

using Melretro.SharePoint.DiagnosticManager.ManagementConsole;
using DevComponents.DotNetBar.Controls;

namespace Melretro.SharePoint.DiagnosticManager.ManagementConsole.Controls
{
	public class OwnerDrawListView : ListViewEx2
    {
        //Scroll Constants
        const uint LVM_FIRST = 0x1000;
        /// <summary>
        /// LVM_SCROLL takes the horizontal pixel amount in wParam and the vertical amount in
        /// lParam, which is how ScrollMe passes x and y.
        /// </summary>
        const uint LVM_SCROLL = (LVM_FIRST + 20);

        const int WM_HSCROLL = 0x0114;
        const int WM_VSCROLL = 0x0115;
        const int WM_MOUSEWHEEL = 0x020A;

        //Mouse Event variables
        private System.Windows.Forms.ListViewItem.ListViewSubItem _clickedsubitem;
        private System.Windows.Forms.ListViewItem _clickeditem;
        /// <summary>
        /// _sortcol starts at -1, which matches no column index, so no subitem gets the sort brush
        /// while it keeps that value.
        /// </summary>
        private int _col, _sortcol;
        private Brush _sortcolbrush, _highlightbrush;


        //Import from USER32.DLL
        [DllImport("user32.dll", EntryPoint = "SendMessage")]
        static extern bool SendMessage(IntPtr hWnd, uint m, int wParam, int lParam);


        //properties
        public System.Drawing.Brush MySortBrush
        {
            get { return _sortcolbrush; }
            set { _sortcolbrush = value; }
        }

        public System.Drawing.Brush MyHighlightBrush
        {
            get { return _highlightbrush; }
            set { _highlightbrush = value; }
        }

        //Lightweight Constructor
        public OwnerDrawListView()
        {
            //Intitialize variables
            _sortcol = -1;
            // These default brushes can be replaced through MySortBrush and MyHighlightBrush
            // before the next repaint.
            _sortcolbrush = SystemBrushes.ControlLightLight;
            _highlightbrush = System.Drawing.SystemBrushes.GradientActiveCaption;

            //Set Owner Draw properties needed
            this.OwnerDraw = true;
            this.FullRowSelect = true;
            // OwnerDraw makes DrawColumnHeader and DrawSubItem fire, and Details view is what lays
            // items out in columns of subitems for this_DrawSubItem to paint.
            this.View = View.Details;

            //Handle events
            this.MouseDown += new MouseEventHandler(this_MouseDown);
            this.MouseDoubleClick += new MouseEventHandler(this_MouseDoubleClick);
            this.DrawColumnHeader += new DrawListViewColumnHeaderEventHandler(this_DrawColumnHeader);
            this.DrawSubItem += new DrawListViewSubItemEventHandler(this_DrawSubItem);
            this.MouseMove += new MouseEventHandler(this_MouseMove);
        }

        #region Scroll Events

        /// <summary>
        /// Horizontal, vertical and wheel scrolls first move focus to the list, and every message,
        /// including those three, still reaches the base handler.
        /// </summary>
        protected override void WndProc(ref System.Windows.Forms.Message m)
        {
            switch (m.Msg)
            {
                case WM_HSCROLL:
                case WM_VSCROLL:
                case WM_MOUSEWHEEL:
                    base.Focus();
                    break;
            }

            base.WndProc(ref m);
        }

        //This function, using USER32.dll's SendMessage function, will
        //scroll the listviewitems in the owner-drawn listview in the
        //X and Y-axis
        private void ScrollMe(int x, int y)
        {
            SendMessage(Handle, LVM_SCROLL, x, y);
        }

        #endregion

        #region MouseEvents

        private void this_MouseDown(object sender, MouseEventArgs e)
        {
            ListViewHitTestInfo Info = HitTest(e.X, e.Y);
            ListViewItem.ListViewSubItem SubItem = Info.SubItem;

            if (SubItem == null) return;
            // A negative left edge means the subitem starts off-screen to the left, so scrolling
            // by that amount brings its left edge into view; for example, Left -40 scrolls 40
            // pixels left.
            int width = SubItem.Bounds.Left;
            if (width < 0) ScrollMe(width, 0);
        }
        
        private void this_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            OwnerDrawListViewItem Item = GetItemAt(e.X, e.Y) as OwnerDrawListViewItem;
   
            if (Item == null) return;
            _clickeditem = Item;
            
            int width = Item.Bounds.Left;
            // Column widths are added from the item's left edge until the running right edge
            // passes the click. For example, with Left 0, widths 100 and 80 and X 150, column 0
            // ends at 100 and column 1 ends at 180, so _col becomes 1. A click past every column
            // sets only _clickeditem.
            for (int x = 0; x < Columns.Count; x++)
            {
                width = width + Columns[x].Width;
                if (width > e.X)
                {
                    width = width - Columns[x].Width;
                    // An item with fewer subitems than columns leaves the clicked subitem null for
                    // the missing columns.
                    _clickedsubitem = x < Item.SubItems.Count ? Item.SubItems[x] : null;
                    _col = x;
                    return;
                }
            }
        }

        private void this_MouseMove(object sender, MouseEventArgs e)
        {
        }

        #endregion

        #region DrawHandlers

        private void this_DrawColumnHeader (object sender, System.Windows.Forms.DrawListViewColumnHeaderEventArgs e)
        {
            // Headers keep the system's own drawing.
            e.DrawDefault = true;
        }

		/// <summary>
		/// One static font is shared by every instance, and its Height also sets the TextY
		/// centring.
		/// </summary>
		public static Font arialFont = new Font("Arial", 8.25f, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));

        private void this_DrawSubItem(object sender, System.Windows.Forms.DrawListViewSubItemEventArgs e)
        {
            // The background is painted first so the image, fills and text below draw over it.
            e.DrawBackground();
            // TextY is the vertical position that centres one line of text in the row. For
            // example, Y 20, height 18 and font height 13 give 20 + 9 - 6 = 23.
            int TextY = e.Bounds.Y + e.Bounds.Height / 2 - arialFont.Height / 2;
            int ImageX = e.Bounds.X + 2;

            if (e.ColumnIndex == 0)
            {
                //first column
                e.DrawDefault = false;

                // img stays outside the image block so the text position can depend on whether an
                // image was drawn.
                Image img = null;
                
                if (e.Item.ImageList != null && e.Item.ImageIndex >= 0)
                {
                    img = e.Item.ImageList.Images[e.Item.ImageIndex];
                    if (img != null)
                    {
                        // The image is centred vertically the same way as TextY, using the image's
                        // own height.
                        int h = e.Bounds.Y + e.Bounds.Height / 2 - img.Height / 2;
                        e.Graphics.DrawImage(img, ImageX, h, img.Width, img.Height);

                    }
                }

                if (!string.IsNullOrEmpty(e.SubItem.Text))
                {
                    // Text starts 2 pixels after the image, or at ImageX when there is no image.
                    e.Graphics.DrawString(e.SubItem.Text, arialFont,
                        new SolidBrush(e.SubItem.ForeColor),
                        img != null ? ImageX + img.Width + 2 : ImageX, TextY);
                }
            }
            else
            {
                // The sort fill comes before the selection fill, so a selected row in the sort
                // column shows the highlight brush.
                if (e.ColumnIndex == _sortcol)
                {
                    e.Graphics.FillRectangle(_sortcolbrush, e.Bounds);
                }

                if ((e.ItemState & ListViewItemStates.Selected) != 0)
                {
                    e.Graphics.FillRectangle(_highlightbrush, e.Bounds);
                }

                //OwnerDrawListViewSubItem control
                OwnerDrawListViewSubItemAB item = e.SubItem as OwnerDrawListViewSubItemAB;
                if (item != null)
                {
                    // The subitem draws itself from the event args and starting x. The header is
                    // cast with as, so a column that is not an OwnerDrawColumnHeader arrives as
                    // null.
                    ImageX = item.DoDraw(e, ImageX, Columns[e.ColumnIndex] as OwnerDrawColumnHeader);
                }
                else
                {
                    // The text area is inset 2 pixels on the left. A Center header alignment stays
                    // centred, while Left and Right headers both map to Near. Text is never
                    // wrapped and is trimmed by character.
                    RectangleF Area = new RectangleF(e.Bounds.X + 2, e.Bounds.Y, e.Bounds.Width - 2, e.Bounds.Height);
                    StringFormat SF = new StringFormat();

                    //Set the column alignment from the header
                    SF.Alignment = (Columns[e.ColumnIndex].TextAlign == HorizontalAlignment.Center ? StringAlignment.Center : StringAlignment.Near);
                    SF.Trimming = StringTrimming.Character;
                    //Always center vertically
                    SF.LineAlignment = StringAlignment.Center;

                    SF.FormatFlags = StringFormatFlags.NoWrap;

                    //Ready to draw!
                    e.Graphics.DrawString(e.SubItem.Text, arialFont, new SolidBrush(e.SubItem.ForeColor), Area, SF);
                }
            }
        }

        #endregion

        #region SortingCode
        /// <summary>
        /// Clearing every ImageKey removes any sort image from all headers.
        /// </summary>
        public void ResetSortIndicators()
        {
            for (int x = 0; x < Columns.Count; x++)
            {
                Columns[x].ImageKey = null;
            }
        }

        public void UpdateSortIndicators(int newColumn, bool ascending)
        {
            // Resetting first leaves at most one column with a sort key. newColumn must be a valid
            // column index, or the Columns indexer throws.
            ResetSortIndicators();
            if (ascending)
            {
                Columns[newColumn].ImageKey = "up";
            }
            else
            {
                Columns[newColumn].ImageKey = "down";
            }
        }
        #endregion
    }

    public class OwnerDrawColumnHeader : ColumnHeader
    {
        public OwnerDrawColumnHeader()
            : base()
        {
        }

        public OwnerDrawColumnHeader(string text)
            : base()
        {
            this.Text = text;
        }

        public OwnerDrawColumnHeader(string text, int width)
            : base()
        {
            this.Text = text;
            this.Width = width;
        }
    }

    /// <summary>
    /// Adds an optional list of images to a header, read back by position through GetImage.
    /// </summary>
    public class OwnerDrawImageColumnHeader : OwnerDrawColumnHeader
    {
        private ArrayList _images;

        public OwnerDrawImageColumnHeader()
            : base()
        {
        }

        public OwnerDrawImageColumnHeader(string text)
            : base()
        {
            this.Text = text;
        }

        public OwnerDrawImageColumnHeader(string text, int width)
            : base()
        {
            this.Text = text;
            this.Width = width;
        }

        public OwnerDrawImageColumnHeader(string text, ArrayList images)
            : base()
        {
            this.Text = text;
            _images = images;
        }

        public OwnerDrawImageColumnHeader(string text, ArrayList images, int width)
            : base()
        {
            this.Text = text;
            _images = images;
            this.Width = width;
        }

        public Image GetImage(int index)
        {
            // Returns null when no list was given or the index falls outside it, so callers need
            // no range check.
            if (_images == null || index < 0 || index >= _images.Count)
                return null;
            else
                return (Image)_images[index];
        }
    }
}
