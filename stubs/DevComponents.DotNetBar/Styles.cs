// Stand-in for the DevComponents DotNetBar style objects and enums, which no package registry
// serves: the style objects hold the values the console sets; the controls read the few they draw.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;

namespace DevComponents.DotNetBar
{
    public enum eCornerType { Inherit, Square, Rounded, Diagonal }
    public enum eStyleBorderType { None, Solid, Dash, Dot, Double, Etched }
    public enum eDotNetBarStyle { OfficeXP, Office2003, VS2005, Office2007, StyleManagerControlled }
    public enum eImagePosition { Left, Right, Top, Bottom }
    public enum eColorSchemePart
    {
        None, PanelBackground, PanelBackground2, PanelBorder, PanelText, BarBackground, BarBackground2,
        BarDockedBorder, ItemPressedBackground, ItemPressedBackground2
    }
    public enum eButtonStyle { Default, TextOnlyAlways, ImageAndText }
    public enum eStyleTextAlignment { Near, Center, Far }
    public enum eOrientation { Horizontal, Vertical }
    public enum eVerticalItemsAlignment { Top, Middle, Bottom }
    public enum eBorderType { None, SingleLine, DoubleLine, Raised, Sunken, Etched }
    public enum eGradientType { Linear, Radial }
    public enum eCheckBoxStyle { CheckBox, RadioButton }
    public enum eButtonColor { Office2007WithBackground, OrangeWithBackground, BlueOrb, Orange, Blue }
    [Flags]
    public enum eBorderSide { None = 0, Left = 1, Right = 2, Top = 4, Bottom = 8, All = 15 }
    /// <summary>
    /// Only four shortcuts exist here, while DotNetBar's eShortcut lists many more key
    /// combinations.
    /// </summary>
    public enum eShortcut { None, F1, F2, F3 }
    public enum eTabStripStyle { Flat, Office2003, Office2007Document, Office2007Dock }
    public enum eTabLayoutType { FitContainer, FixedWithNavigationBox, MultilineNoNavigationBox, MultilineWithNavigationBox }

    /// <summary>The look of a DotNetBar element: colours, borders, corners, text alignment.</summary>
    public class ElementStyle : Component
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public string Class { get; set; }
        public Color BackColor { get; set; }
        public Color BackColor2 { get; set; }
        public eColorSchemePart BackColorSchemePart { get; set; }
        public eColorSchemePart BackColor2SchemePart { get; set; }
        public int BackColorGradientAngle { get; set; }
        public eGradientType BackColorGradientType { get; set; }
        public eStyleBorderType BorderTop { get; set; }
        public eStyleBorderType BorderLeft { get; set; }
        public eStyleBorderType BorderRight { get; set; }
        public eStyleBorderType BorderBottom { get; set; }
        public int BorderTopWidth { get; set; }
        public int BorderLeftWidth { get; set; }
        public int BorderRightWidth { get; set; }
        public int BorderBottomWidth { get; set; }
        public Color BorderColor { get; set; }
        public eColorSchemePart BorderColorSchemePart { get; set; }
        public int CornerDiameter { get; set; }
        public eCornerType CornerType { get; set; }
        public eStyleTextAlignment TextAlignment { get; set; }
        public eStyleTextAlignment TextLineAlignment { get; set; }
        public Color TextColor { get; set; }
        public eColorSchemePart TextColorSchemePart { get; set; }
        public int PaddingTop { get; set; }
        public int PaddingLeft { get; set; }
        public int PaddingRight { get; set; }
        public int PaddingBottom { get; set; }
        public Font Font { get; set; }
    }

    /// <summary>A colour given either directly or as a part of the colour scheme.</summary>
    public class ColorEx
    {
        public Color Color { get; set; }
        public eColorSchemePart ColorSchemePart { get; set; }
    }

    /// <summary>The style of a PanelEx or TabControlPanel.</summary>
    public class ItemStyle
    {
        public ItemStyle()
        {
            BackColor1 = new ColorEx();
            BackColor2 = new ColorEx();
            BorderColor = new ColorEx();
            ForeColor = new ColorEx();
        }
        public ColorEx BackColor1 { get; private set; }
        public ColorEx BackColor2 { get; private set; }
        public ColorEx BorderColor { get; private set; }
        public ColorEx ForeColor { get; private set; }
        public StringAlignment Alignment { get; set; }
        public eBorderType Border { get; set; }
        public eBorderSide BorderSide { get; set; }
        public int GradientAngle { get; set; }

        /// <summary>Paints the gradient and border this style names over a control's client area.</summary>
        internal void Paint(Graphics g, Rectangle r, Color fallback)
        {
            // Colour scheme parts are ignored and only a direct colour is used, unlike DotNetBar,
            // which takes the colour from the scheme when a part is set.
            Color c1 = BackColor1.Color.IsEmpty ? fallback : BackColor1.Color;
            Color c2 = BackColor2.Color.IsEmpty ? c1 : BackColor2.Color;
            if (r.Width > 0 && r.Height > 0)
                using (var b = new System.Drawing.Drawing2D.LinearGradientBrush(r, c1, c2, GradientAngle))
                    g.FillRectangle(b, r);
            // Every border type other than None draws one single line on all four sides and
            // BorderSide is ignored, unlike DotNetBar, which draws raised, sunken or double
            // borders on the chosen sides.
            if (Border != eBorderType.None && !BorderColor.Color.IsEmpty)
                using (var p = new Pen(BorderColor.Color))
                    g.DrawRectangle(p, r.X, r.Y, r.Width - 1, r.Height - 1);
        }
    }

    /// <summary>One stop of a background gradient.</summary>
    public class BackgroundColorBlend
    {
        public BackgroundColorBlend() { }
        public BackgroundColorBlend(Color color, float position)
        {
            Color = color;
            Position = position;
        }
        public Color Color { get; set; }
        public float Position { get; set; }
    }

    public class BackgroundColorBlendCollection : List<BackgroundColorBlend> { }

    /// <summary>The colours of a TabControl's strip, tabs and panels.</summary>
    public class TabColorScheme
    {
        public TabColorScheme()
        {
            TabItemBackgroundColorBlend = new BackgroundColorBlendCollection();
            TabItemHotBackgroundColorBlend = new BackgroundColorBlendCollection();
            TabItemSelectedBackgroundColorBlend = new BackgroundColorBlendCollection();
        }
        public Color TabBackground { get; set; }
        public Color TabItemBackground { get; set; }
        public Color TabPanelBackground { get; set; }
        public BackgroundColorBlendCollection TabItemBackgroundColorBlend { get; private set; }
        public BackgroundColorBlendCollection TabItemHotBackgroundColorBlend { get; private set; }
        public BackgroundColorBlendCollection TabItemSelectedBackgroundColorBlend { get; private set; }
    }
}
