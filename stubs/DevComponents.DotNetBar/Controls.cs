// Stand-in for the DevComponents DotNetBar panels, labels, buttons and list controls, which no
// package registry serves: each derives from the nearest Windows Forms control and keeps the
// styling values the console sets.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace DevComponents.DotNetBar
{
    /// <summary>A panel painted with the gradient and border of its Style.</summary>
    public class PanelEx : Panel
    {
        public PanelEx()
        {
            Style = new ItemStyle();
            SetStyle(ControlStyles.ResizeRedraw, true);
        }
        public Color CanvasColor { get; set; }
        public eDotNetBarStyle ColorSchemeStyle { get; set; }
        public ItemStyle Style { get; private set; }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            Style.Paint(e.Graphics, ClientRectangle, BackColor);
        }
    }

    /// <summary>A ribbon page: a plain panel holding the RibbonBars.</summary>
    public class RibbonPanel : Panel
    {
        public RibbonPanel()
        {
            Style = new ElementStyle();
            StyleMouseDown = new ElementStyle();
            StyleMouseOver = new ElementStyle();
        }
        public eDotNetBarStyle ColorSchemeStyle { get; set; }
        public ElementStyle Style { get; private set; }
        public ElementStyle StyleMouseDown { get; private set; }
        public ElementStyle StyleMouseOver { get; private set; }
    }

    /// <summary>A label that shows DotNetBar's text markup as plain text, aligned as it is told.</summary>
    public class LabelX : Label
    {
        private static readonly Regex LineBreak = new Regex(@"<br\s*/?>", RegexOptions.IgnoreCase);
        private static readonly Regex Tag = new Regex(@"<[^>]*>");

        public LabelX()
        {
            BackgroundStyle = new ElementStyle();
            EnableMarkup = true;
            TextLineAlignment = StringAlignment.Center;
            SetStyle(ControlStyles.ResizeRedraw, true);
        }
        public ElementStyle BackgroundStyle { get; private set; }
        public bool EnableMarkup { get; set; }
        public StringAlignment TextAlignment { get; set; }
        public StringAlignment TextLineAlignment { get; set; }
        public bool WordWrap { get; set; }

        /// <summary>The text as shown: markup line breaks become new lines, other tags are dropped.</summary>
        public string PlainText
        {
            get
            {
                string text = Text ?? string.Empty;
                return EnableMarkup ? System.Net.WebUtility.HtmlDecode(Tag.Replace(LineBreak.Replace(text, "\n"), "")) : text;
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Rectangle r = ClientRectangle;
            if (Image != null)
            {
                e.Graphics.DrawImage(Image, r.X, r.Y + (r.Height - Image.Height) / 2, Image.Width, Image.Height);
                r.X += Image.Width + 2;
                r.Width -= Image.Width + 2;
            }
            using (var format = new StringFormat())
            using (var brush = new SolidBrush(Enabled ? ForeColor : SystemColors.GrayText))
            {
                format.Alignment = TextAlignment;
                format.LineAlignment = TextLineAlignment;
                if (!WordWrap)
                    format.FormatFlags |= StringFormatFlags.NoWrap;
                e.Graphics.DrawString(PlainText, Font, brush, r, format);
            }
        }
    }

    /// <summary>A push button with a DotNetBar colour table.</summary>
    public class ButtonX : Button
    {
        public eButtonColor ColorTable { get; set; }
        public eDotNetBarStyle Style { get; set; }
    }
}

namespace DevComponents.DotNetBar.Controls
{
    /// <summary>A panel with a DotNetBar frame style.</summary>
    public class GroupPanel : Panel
    {
        public GroupPanel()
        {
            Style = new ElementStyle();
            StyleMouseDown = new ElementStyle();
            StyleMouseOver = new ElementStyle();
        }
        public Color CanvasColor { get; set; }
        public eDotNetBarStyle ColorSchemeStyle { get; set; }
        public ElementStyle Style { get; private set; }
        public ElementStyle StyleMouseDown { get; private set; }
        public ElementStyle StyleMouseOver { get; private set; }
    }

    /// <summary>A check box; with the RadioButton style, checking it clears its radio siblings.</summary>
    public class CheckBoxX : CheckBox
    {
        public CheckBoxX()
        {
            BackgroundStyle = new ElementStyle();
        }
        public ElementStyle BackgroundStyle { get; private set; }
        public eCheckBoxStyle CheckBoxStyle { get; set; }
        public object CheckValue { get; set; }
        public eDotNetBarStyle Style { get; set; }
        public Color TextColor
        {
            get { return ForeColor; }
            set { ForeColor = value; }
        }

        protected override void OnCheckedChanged(EventArgs e)
        {
            if (Checked && CheckBoxStyle == eCheckBoxStyle.RadioButton && Parent != null)
                foreach (Control sibling in Parent.Controls)
                {
                    var radio = sibling as CheckBoxX;
                    if (radio != null && radio != this && radio.CheckBoxStyle == eCheckBoxStyle.RadioButton)
                        radio.Checked = false;
                }
            base.OnCheckedChanged(e);
        }
    }

    public class ComboBoxEx : ComboBox
    {
        public eDotNetBarStyle Style { get; set; }
    }

    public class ListViewEx : ListView
    {
        public ListViewEx()
        {
            Border = new ElementStyle();
        }
        public ElementStyle Border { get; private set; }
    }
}
