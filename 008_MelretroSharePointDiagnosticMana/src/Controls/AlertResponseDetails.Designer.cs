namespace Melretro.SharePoint.DiagnosticManager.ManagementConsole.Controls
{
    partial class AlertResponseDetails
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AlertResponseDetails));
            this.panelBackdrop = new DevComponents.DotNetBar.PanelEx();
            this.webDetails = new System.Windows.Forms.WebBrowser();
            this.image48 = new System.Windows.Forms.ImageList(this.components);
            this.statusPanelNoDetails = new StatusPanel();
            this.panelBackdrop.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelBackdrop
            // 
            this.panelBackdrop.CanvasColor = System.Drawing.SystemColors.Control;
            this.panelBackdrop.ColorSchemeStyle = DevComponents.DotNetBar.eDotNetBarStyle.Office2007;
            this.panelBackdrop.Controls.Add(this.webDetails);
            this.panelBackdrop.Controls.Add(this.statusPanelNoDetails);
            this.panelBackdrop.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelBackdrop.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.panelBackdrop.Location = new System.Drawing.Point(0, 0);
            this.panelBackdrop.Margin = new System.Windows.Forms.Padding(0);
            this.panelBackdrop.Name = "panelBackdrop";
            this.panelBackdrop.Size = new System.Drawing.Size(758, 213);
            this.panelBackdrop.Style.Alignment = System.Drawing.StringAlignment.Center;
            this.panelBackdrop.Style.BackColor1.Color = System.Drawing.Color.White;
            this.panelBackdrop.Style.BackColor2.Color = System.Drawing.Color.White;
            this.panelBackdrop.Style.Border = DevComponents.DotNetBar.eBorderType.SingleLine;
            this.panelBackdrop.Style.BorderColor.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBorder;
            this.panelBackdrop.Style.ForeColor.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelText;
            this.panelBackdrop.Style.GradientAngle = 90;
            this.panelBackdrop.TabIndex = 84;
            // 
            // webDetails
            // 
            this.webDetails.AllowNavigation = false;
            this.webDetails.AllowWebBrowserDrop = false;
            this.webDetails.CausesValidation = false;
            this.webDetails.Dock = System.Windows.Forms.DockStyle.Fill;
            this.webDetails.IsWebBrowserContextMenuEnabled = false;
            this.webDetails.Location = new System.Drawing.Point(0, 0);
            this.webDetails.MinimumSize = new System.Drawing.Size(20, 20);
            this.webDetails.Name = "webDetails";
            this.webDetails.ScriptErrorsSuppressed = true;
            this.webDetails.Size = new System.Drawing.Size(758, 213);
            this.webDetails.TabIndex = 2;
            this.webDetails.WebBrowserShortcutsEnabled = false;
            // 
            // image48
            // 
            this.image48.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("image48.ImageStream")));
            this.image48.TransparentColor = System.Drawing.Color.Transparent;
            this.image48.Images.SetKeyName(0, "unknown.png");
            this.image48.Images.SetKeyName(1, "check.png");
            this.image48.Images.SetKeyName(2, "warning.png");
            this.image48.Images.SetKeyName(3, "error.png");
            this.image48.Images.SetKeyName(4, "bullet_ball_glass_grey.png");
            this.image48.Images.SetKeyName(5, "alert_cleared_warning_2_48x48.png");
            this.image48.Images.SetKeyName(6, "alert_cleared_critical_2_48x48.png");
            this.image48.Images.SetKeyName(7, "alert_cleared_warning_48x48.png");
            this.image48.Images.SetKeyName(8, "alert_cleared_critical_48x48.png");
            // 
            // statusPanelNoDetails
            // 
            this.statusPanelNoDetails.BackColor2 = System.Drawing.Color.FromArgb(((int)(((byte)(231)))), ((int)(((byte)(239)))), ((int)(((byte)(255)))));
            this.statusPanelNoDetails.Dock = System.Windows.Forms.DockStyle.Fill;
            this.statusPanelNoDetails.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.statusPanelNoDetails.Font2 = new System.Drawing.Font("Arial", 8.25F);
            this.statusPanelNoDetails.ForeColor2 = System.Drawing.SystemColors.ControlText;
            this.statusPanelNoDetails.GradientAngle = 0F;
            this.statusPanelNoDetails.Location = new System.Drawing.Point(0, 0);
            this.statusPanelNoDetails.Name = "statusPanelNoDetails";
            this.statusPanelNoDetails.Size = new System.Drawing.Size(758, 213);
            this.statusPanelNoDetails.TabIndex = 113;
            this.statusPanelNoDetails.Text2 = "";
            // 
            // AlertResponseDetails
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panelBackdrop);
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "AlertResponseDetails";
            this.Size = new System.Drawing.Size(758, 213);
            this.panelBackdrop.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private DevComponents.DotNetBar.PanelEx panelBackdrop;
        private System.Windows.Forms.ImageList image48;
        private System.Windows.Forms.WebBrowser webDetails;
        private StatusPanel statusPanelNoDetails;
    }
}
