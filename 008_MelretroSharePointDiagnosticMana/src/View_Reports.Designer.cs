namespace Melretro.SharePoint.DiagnosticManager.ManagementConsole
{
    partial class View_Reports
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
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(View_Reports));
            this.View_Reports_Fill_Panel = new System.Windows.Forms.Panel();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.groupProductBanner = new DevComponents.DotNetBar.Controls.GroupPanel();
            this.labelBannerTitle = new System.Windows.Forms.Label();
            this.View_Reports_Fill_Panel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.groupProductBanner.SuspendLayout();
            this.SuspendLayout();
            // 
            // View_Reports_Fill_Panel
            // 
            this.View_Reports_Fill_Panel.Controls.Add(this.pictureBox1);
            this.View_Reports_Fill_Panel.Controls.Add(this.groupProductBanner);
            this.View_Reports_Fill_Panel.Cursor = System.Windows.Forms.Cursors.Default;
            this.View_Reports_Fill_Panel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.View_Reports_Fill_Panel.Location = new System.Drawing.Point(0, 0);
            this.View_Reports_Fill_Panel.Name = "View_Reports_Fill_Panel";
            this.View_Reports_Fill_Panel.Size = new System.Drawing.Size(773, 498);
            this.View_Reports_Fill_Panel.TabIndex = 0;
            // 
            // pictureBox1
            // 
            this.pictureBox1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
            this.pictureBox1.Location = new System.Drawing.Point(0, 0);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(773, 498);
            this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pictureBox1.TabIndex = 0;
            this.pictureBox1.TabStop = false;
            // 
            // groupProductBanner
            // 
            this.groupProductBanner.CanvasColor = System.Drawing.SystemColors.Control;
            this.groupProductBanner.ColorSchemeStyle = DevComponents.DotNetBar.eDotNetBarStyle.Office2007;
            this.groupProductBanner.Controls.Add(this.labelBannerTitle);
            this.groupProductBanner.Dock = System.Windows.Forms.DockStyle.Top;
            this.groupProductBanner.Location = new System.Drawing.Point(0, 0);
            this.groupProductBanner.Name = "groupProductBanner";
            this.groupProductBanner.Size = new System.Drawing.Size(773, 28);
            // 
            // 
            // 
            this.groupProductBanner.Style.BackColor2SchemePart = DevComponents.DotNetBar.eColorSchemePart.ItemPressedBackground2;
            this.groupProductBanner.Style.BackColorGradientAngle = 180;
            this.groupProductBanner.Style.BackColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.ItemPressedBackground;
            this.groupProductBanner.Style.BorderBottom = DevComponents.DotNetBar.eStyleBorderType.Solid;
            this.groupProductBanner.Style.BorderBottomWidth = 1;
            this.groupProductBanner.Style.BorderColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.ItemPressedBackground;
            this.groupProductBanner.Style.BorderLeft = DevComponents.DotNetBar.eStyleBorderType.Solid;
            this.groupProductBanner.Style.BorderLeftWidth = 1;
            this.groupProductBanner.Style.BorderRight = DevComponents.DotNetBar.eStyleBorderType.Solid;
            this.groupProductBanner.Style.BorderRightWidth = 1;
            this.groupProductBanner.Style.BorderTop = DevComponents.DotNetBar.eStyleBorderType.Solid;
            this.groupProductBanner.Style.BorderTopWidth = 1;
            this.groupProductBanner.Style.CornerDiameter = 4;
            this.groupProductBanner.Style.TextAlignment = DevComponents.DotNetBar.eStyleTextAlignment.Center;
            this.groupProductBanner.Style.TextColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.ItemPressedBackground2;
            this.groupProductBanner.Style.TextLineAlignment = DevComponents.DotNetBar.eStyleTextAlignment.Near;
            this.groupProductBanner.TabIndex = 164;
            // 
            // labelBannerTitle
            // 
            this.labelBannerTitle.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.labelBannerTitle.BackColor = System.Drawing.Color.Transparent;
            this.labelBannerTitle.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelBannerTitle.ForeColor = System.Drawing.Color.White;
            this.labelBannerTitle.Image = ((System.Drawing.Image)(resources.GetObject("labelBannerTitle.Image")));
            this.labelBannerTitle.ImageAlign = System.Drawing.ContentAlignment.TopLeft;
            this.labelBannerTitle.Location = new System.Drawing.Point(1, 5);
            this.labelBannerTitle.Name = "labelBannerTitle";
            this.labelBannerTitle.Size = new System.Drawing.Size(498, 16);
            this.labelBannerTitle.TabIndex = 17;
            this.labelBannerTitle.Text = "     Reports";
            // 
            // View_Reports
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.View_Reports_Fill_Panel);
            this.Name = "View_Reports";
            this.Size = new System.Drawing.Size(773, 498);
            this.View_Reports_Fill_Panel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.groupProductBanner.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Panel View_Reports_Fill_Panel;
        private System.Windows.Forms.PictureBox pictureBox1;
        private DevComponents.DotNetBar.Controls.GroupPanel groupProductBanner;
        private System.Windows.Forms.Label labelBannerTitle;

    }
}
