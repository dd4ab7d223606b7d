using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Melretro.SharePoint.DiagnosticManager.ManagementConsole.Controls
{
    /// <summary>
    /// Панель с градиёнтной заливкой фона.
    /// </summary>
    public class GradientPanel : Panel
    {
        /// <summary>
        /// Получает, устанавливает направление градиента в градусах
        /// </summary>
        /// <value>Направление градиёнта</value>
        [
        DesignerSerializationVisibility(DesignerSerializationVisibility.Visible),
        Browsable(true),
        Category("Appearance"),
        DefaultValue(0)
        ]
        public float GradientAngle
        {
            get
            {
                return this.gradientAngle;
            }
            set
            {
                // Any angle is accepted; it is passed to the brush as-is, scaled to the client
                // rectangle.
                this.gradientAngle = value;
                this.CreateBrush();
            }
        }

        /// <summary>
        /// Get/set a value determining whether to show the border around the
        /// panel.
        /// </summary>
        [
        Category("Appearance"),
        Browsable(true),
        DefaultValue(false),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)
        ]
        public bool ShowBorder
        {
            get
            {
                return this.showBorder;
            }
            set
            {
                this.showBorder = value;
                this.CreateBrush();
            }
        }

        /// <summary>
        /// Get/set the foreground color of the control
        /// </summary>
        public override Color ForeColor
        {
            get { return base.ForeColor; }
            set
            {
                base.ForeColor = value;
                this.CreateBrush();
            }
        }

        /// <summary>
        /// Set the background color of the control. Also causes the
        /// brush to be re-created.
        /// </summary>
        public override Color BackColor
        {
            get { return base.BackColor; }
            set
            {
                // The brush is rebuilt here and again in OnBackColorChanged, so a single change
                // creates it twice.
                base.BackColor = value;
                this.CreateBrush();
            }
        }

        /// <summary>
        /// Get/set the border color of the panel
        /// </summary>
        [DefaultValue(0),
        Category("Appearance"),
        Browsable(true),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public Color BorderColor
        {
            get { return borderColor; }
            set
            {
                borderColor = value;
                // Re-create the brush with the new border color
                this.CreateBrush();
            }
        }

        public GradientPanel()
        {
            this.InitializeComponent();

            // Set some control styles to make this control draw itself
            // correctly.
            this.SetStyle(ControlStyles.UserPaint, true);
            // UserPaint, AllPaintingInWmPaint and double buffering together stop flicker between
            // the base fill and the gradient.
            this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            this.SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
            // ResizeRedraw repaints the whole panel on resize, since a gradient sized for the old
            // bounds would be wrong everywhere.
            this.SetStyle(ControlStyles.ResizeRedraw, true);
            this.SetStyle(ControlStyles.SupportsTransparentBackColor, true);
        }

        /// <summary>
        /// Overridden to create the initial brush
        /// </summary>
        protected override void OnCreateControl()
        {
            // The brush is built here because the client size is known once the control exists;
            // building it earlier could produce a null brush for a zero-sized panel.
            this.CreateBrush();
            base.OnCreateControl();
        }

        /// <summary>
        /// Called when the current brush needs to be created. This is
        /// called when the control changes size, the border color
        /// changes, etc.
        /// </summary>
        private void CreateBrush()
        {
            // Destroy current brush
            if (this.brush != null)
                this.brush.Dispose();

            // The old pen is disposed before being replaced, so every property change releases its
            // GDI+ handle.
            if (this.borderPen != null)
                this.borderPen.Dispose();

            // Does the control have non-zero width/height?
            this.brush = (this.ClientRectangle.Width > 0 && this.ClientRectangle.Height > 0) ? new LinearGradientBrush(this.ClientRectangle, this.ForeColor, this.BackColor, this.gradientAngle, true) : (LinearGradientBrush)null;

            // With ShowBorder off the pen is null, and painting then skips the border entirely.
            this.borderPen = this.showBorder ? new Pen(this.borderColor) : (Pen)null;

            // Invalidate the drawing rectangle
            this.Invalidate(true);
        }

        /// <summary>
        /// Override the default background painting. After the base
        /// background, a linear gradient is drawn using the control's
        /// colors and the current client rectangle.
        /// </summary>
        /// <param name="pevent"></param>
        protected override void OnPaintBackground(PaintEventArgs pevent)
        {
            // Painting the base background first keeps transparent back colors working; the
            // gradient then covers the whole client area.
            base.OnPaintBackground(pevent);

            // Paint client area with gradient if brush is allocated
            if (this.brush != null)
            {
                pevent.Graphics.FillRectangle(this.brush, this.ClientRectangle);
            }

            // Call borderpen to draw border if showBorder is true
            if (this.borderPen != null)
            {
                // The border starts at y = 1 and is as tall as the client area, so the bottom edge
                // falls one pixel past the client area. The width is reduced by one so the right
                // edge stays visible; for example, a 100 by 40 panel draws from (0,1) to (99,41).
                pevent.Graphics.DrawRectangle(borderPen, 0, 1, ClientRectangle.Width - 1, ClientRectangle.Height);
            }
        }

        /// <summary>
        /// Overridden to additionally re-create the brush
        /// </summary>
        /// <param name="e"></param>
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);

            // Re-create the brush for the new size
            this.CreateBrush();
        }

        /// <summary>
        /// Overridden to also include re-creation of the brush
        /// </summary>
        /// <param name="e"></param>
        protected override void OnBackColorChanged(EventArgs e)
        {
            base.OnBackColorChanged(e);

            // Re-create the brush if the background color changes
            this.CreateBrush();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();

            // The brush and pen are released after the base disposal; both are disposed even when
            // finalizing.
            base.Dispose(disposing);

            // Clean up the brush allocation
            if (this.brush != null)
                this.brush.Dispose();

            // Clean up the border pen allocation
            if (this.borderPen != null)
                this.borderPen.Dispose();
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }

        private Color borderColor;
        private bool showBorder;
        private float gradientAngle;
        private LinearGradientBrush brush;
        private Pen borderPen;
        private System.ComponentModel.IContainer components;
    }
}
