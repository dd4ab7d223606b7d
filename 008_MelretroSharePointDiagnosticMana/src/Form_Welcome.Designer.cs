namespace Melretro.SharePoint.DiagnosticManager.ManagementConsole
{
    partial class Form_Welcome
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
            System.GC.SuppressFinalize(this);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form_Welcome));
            this.labelTitle = new DevComponents.DotNetBar.LabelX();
            this.labelIntroduction = new DevComponents.DotNetBar.LabelX();
            this.labelVersion = new DevComponents.DotNetBar.LabelX();
            this.buttonClose = new DevComponents.DotNetBar.ButtonX();
            this.groupProductBanner = new DevComponents.DotNetBar.Controls.GroupPanel();
            this.pictureBox2 = new System.Windows.Forms.PictureBox();
            this.linkNewLicenseKey = new System.Windows.Forms.LinkLabel();
            this.linkBuyNow = new System.Windows.Forms.LinkLabel();
            this.labelExpiration = new DevComponents.DotNetBar.LabelX();
            this.groupProductBanner.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
            this.SuspendLayout();
            // 
            // labelTitle
            // 
            this.labelTitle.BackgroundStyle.Class = "";
            this.labelTitle.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.labelTitle.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelTitle.ForeColor = System.Drawing.Color.Black;
            this.labelTitle.Location = new System.Drawing.Point(33, 69);
            this.labelTitle.Margin = new System.Windows.Forms.Padding(2);
            this.labelTitle.Name = "labelTitle";
            this.labelTitle.Size = new System.Drawing.Size(412, 20);
            this.labelTitle.TabIndex = 19;
            this.labelTitle.Text = "Welcome to Melretro SharePoint diagnostic manager";
            this.labelTitle.TextAlignment = System.Drawing.StringAlignment.Far;
            // 
            // labelIntroduction
            // 
            this.labelIntroduction.BackgroundStyle.Class = "";
            this.labelIntroduction.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.labelIntroduction.Location = new System.Drawing.Point(33, 124);
            this.labelIntroduction.Margin = new System.Windows.Forms.Padding(2);
            this.labelIntroduction.Name = "labelIntroduction";
            this.labelIntroduction.Size = new System.Drawing.Size(472, 52);
            this.labelIntroduction.TabIndex = 21;
            this.labelIntroduction.Text = resources.GetString("labelIntroduction.Text");
            this.labelIntroduction.TextAlignment = System.Drawing.StringAlignment.Center;
            this.labelIntroduction.TextLineAlignment = System.Drawing.StringAlignment.Near;
            this.labelIntroduction.WordWrap = true;
            // 
            // labelVersion
            // 
            this.labelVersion.BackgroundStyle.Class = "";
            this.labelVersion.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.labelVersion.Location = new System.Drawing.Point(89, 93);
            this.labelVersion.Margin = new System.Windows.Forms.Padding(2);
            this.labelVersion.Name = "labelVersion";
            this.labelVersion.Size = new System.Drawing.Size(356, 14);
            this.labelVersion.TabIndex = 22;
            this.labelVersion.Text = "Version 1.2.0.0";
            this.labelVersion.TextAlignment = System.Drawing.StringAlignment.Far;
            // 
            // buttonClose
            // 
            this.buttonClose.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
            this.buttonClose.ColorTable = DevComponents.DotNetBar.eButtonColor.OrangeWithBackground;
            this.buttonClose.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonClose.Location = new System.Drawing.Point(437, 231);
            this.buttonClose.Margin = new System.Windows.Forms.Padding(2);
            this.buttonClose.Name = "buttonClose";
            this.buttonClose.Size = new System.Drawing.Size(68, 18);
            this.buttonClose.TabIndex = 5;
            this.buttonClose.Text = "&OK";
            this.buttonClose.Click += new System.EventHandler(this.buttonClose_Click);
            // 
            // groupProductBanner
            // 
            this.groupProductBanner.CanvasColor = System.Drawing.SystemColors.Control;
            this.groupProductBanner.ColorSchemeStyle = DevComponents.DotNetBar.eDotNetBarStyle.Office2007;
            this.groupProductBanner.Controls.Add(this.pictureBox2);
            this.groupProductBanner.Dock = System.Windows.Forms.DockStyle.Top;
            this.groupProductBanner.Location = new System.Drawing.Point(0, 0);
            this.groupProductBanner.Name = "groupProductBanner";
            this.groupProductBanner.Size = new System.Drawing.Size(535, 57);
            this.groupProductBanner.Style.BackColor2SchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBackground2;
            this.groupProductBanner.Style.BackColorGradientAngle = 180;
            this.groupProductBanner.Style.BackColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBackground;
            this.groupProductBanner.Style.BorderBottom = DevComponents.DotNetBar.eStyleBorderType.Solid;
            this.groupProductBanner.Style.BorderBottomWidth = 1;
            this.groupProductBanner.Style.BorderColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBackground;
            this.groupProductBanner.Style.BorderLeft = DevComponents.DotNetBar.eStyleBorderType.Solid;
            this.groupProductBanner.Style.BorderLeftWidth = 1;
            this.groupProductBanner.Style.BorderRight = DevComponents.DotNetBar.eStyleBorderType.Solid;
            this.groupProductBanner.Style.BorderRightWidth = 1;
            this.groupProductBanner.Style.BorderTop = DevComponents.DotNetBar.eStyleBorderType.Solid;
            this.groupProductBanner.Style.BorderTopWidth = 1;
            this.groupProductBanner.Style.Class = "";
            this.groupProductBanner.Style.CornerDiameter = 4;
            this.groupProductBanner.Style.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.groupProductBanner.Style.TextAlignment = DevComponents.DotNetBar.eStyleTextAlignment.Center;
            this.groupProductBanner.Style.TextColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBackground2;
            this.groupProductBanner.Style.TextLineAlignment = DevComponents.DotNetBar.eStyleTextAlignment.Near;
            this.groupProductBanner.StyleMouseDown.Class = "";
            this.groupProductBanner.StyleMouseDown.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.groupProductBanner.StyleMouseOver.Class = "";
            this.groupProductBanner.StyleMouseOver.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.groupProductBanner.TabIndex = 115;
            // 
            // pictureBox2
            // 
            this.pictureBox2.BackColor = System.Drawing.Color.Transparent;
            this.pictureBox2.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.pictureBox2.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox2.Image")));
            this.pictureBox2.Location = new System.Drawing.Point(3, -1);
            this.pictureBox2.Name = "pictureBox2";
            this.pictureBox2.Size = new System.Drawing.Size(531, 57);
            this.pictureBox2.TabIndex = 15;
            this.pictureBox2.TabStop = false;
            // 
            // linkNewLicenseKey
            // 
            this.linkNewLicenseKey.Image = ((System.Drawing.Image)(resources.GetObject("linkNewLicenseKey.Image")));
            this.linkNewLicenseKey.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.linkNewLicenseKey.Location = new System.Drawing.Point(30, 232);
            this.linkNewLicenseKey.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.linkNewLicenseKey.Name = "linkNewLicenseKey";
            this.linkNewLicenseKey.Size = new System.Drawing.Size(132, 15);
            this.linkNewLicenseKey.TabIndex = 17;
            this.linkNewLicenseKey.TabStop = true;
            this.linkNewLicenseKey.Text = "Manage License Keys";
            this.linkNewLicenseKey.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.linkNewLicenseKey.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkNewLicenseKey_LinkClicked);
            // 
            // linkBuyNow
            // 
            this.linkBuyNow.Image = ((System.Drawing.Image)(resources.GetObject("linkBuyNow.Image")));
            this.linkBuyNow.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.linkBuyNow.Location = new System.Drawing.Point(234, 232);
            this.linkBuyNow.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.linkBuyNow.Name = "linkBuyNow";
            this.linkBuyNow.Size = new System.Drawing.Size(129, 15);
            this.linkBuyNow.TabIndex = 116;
            this.linkBuyNow.TabStop = true;
            this.linkBuyNow.Text = "Buy Product Licenses";
            this.linkBuyNow.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.linkBuyNow.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkBuyNow_LinkClicked);
            // 
            // labelExpiration
            // 
            this.labelExpiration.BackgroundStyle.Class = "";
            this.labelExpiration.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.labelExpiration.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Bold);
            this.labelExpiration.ForeColor = System.Drawing.Color.Black;
            this.labelExpiration.Location = new System.Drawing.Point(33, 178);
            this.labelExpiration.Margin = new System.Windows.Forms.Padding(2);
            this.labelExpiration.Name = "labelExpiration";
            this.labelExpiration.Size = new System.Drawing.Size(472, 41);
            this.labelExpiration.TabIndex = 117;
            this.labelExpiration.Text = "<div align='center'>Some Web Front Ends are not licensed for monitoring.<br/>One or more license will be expiring soon.</div>";
            this.labelExpiration.TextAlignment = System.Drawing.StringAlignment.Center;
            this.labelExpiration.TextLineAlignment = System.Drawing.StringAlignment.Near;
            this.labelExpiration.WordWrap = true;
            // 
            // Form_Welcome
            // 
            this.AcceptButton = this.buttonClose;
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = System.Drawing.Color.White;
            this.CancelButton = this.buttonClose;
            this.CausesValidation = false;
            this.ClientSize = new System.Drawing.Size(535, 257);
            this.Controls.Add(this.labelExpiration);
            this.Controls.Add(this.linkBuyNow);
            this.Controls.Add(this.groupProductBanner);
            this.Controls.Add(this.buttonClose);
            this.Controls.Add(this.labelVersion);
            this.Controls.Add(this.labelIntroduction);
            this.Controls.Add(this.labelTitle);
            this.Controls.Add(this.linkNewLicenseKey);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(2);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Form_Welcome";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Welcome to the Melretro SharePoint diagnostic manager";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Form_Welcome_FormClosing);
            this.groupProductBanner.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.LinkLabel linkNewLicenseKey;
        private DevComponents.DotNetBar.LabelX labelTitle;
        private DevComponents.DotNetBar.LabelX labelIntroduction;
        private DevComponents.DotNetBar.LabelX labelVersion;
        private DevComponents.DotNetBar.ButtonX buttonClose;
        private DevComponents.DotNetBar.Controls.GroupPanel groupProductBanner;
        private System.Windows.Forms.PictureBox pictureBox2;
        private System.Windows.Forms.LinkLabel linkBuyNow;
        private DevComponents.DotNetBar.LabelX labelExpiration;
    }
}
