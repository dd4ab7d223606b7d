namespace Melretro.SharePoint.DiagnosticManager.ManagementConsole
{
    partial class AlertEditNumeric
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AlertEditNumeric));
            this.checkCritical = new DevComponents.DotNetBar.Controls.CheckBoxX();
            this.checkWarning = new DevComponents.DotNetBar.Controls.CheckBoxX();
            this.labelCritical = new DevComponents.DotNetBar.LabelX();
            this.labelWarning = new DevComponents.DotNetBar.LabelX();
            this.pictureWarningInfo = new System.Windows.Forms.PictureBox();
            this.pictureCriticalInfo = new System.Windows.Forms.PictureBox();
            this.labelWarningPrefix = new DevComponents.DotNetBar.LabelX();
            this.labelCriticalPrefix = new DevComponents.DotNetBar.LabelX();
            this.labelWaitingPeriod2 = new DevComponents.DotNetBar.LabelX();
            this.numWaitingPeriod = new DevComponents.Editors.IntegerInput();
            this.labelWaitingPeriod = new DevComponents.DotNetBar.LabelX();
            this.checkAlertEnabled = new DevComponents.DotNetBar.Controls.CheckBoxX();
            this.labelCriticalImage = new DevComponents.DotNetBar.LabelX();
            this.labelWarningImage = new DevComponents.DotNetBar.LabelX();
            this.labelInvalidValues = new DevComponents.DotNetBar.LabelX();
            this.labelFlag = new DevComponents.DotNetBar.LabelX();
            this.numWarningStart = new DevComponents.Editors.DoubleInput();
            this.numCriticalStart = new DevComponents.Editors.DoubleInput();
            ((System.ComponentModel.ISupportInitialize)(this.pictureWarningInfo)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureCriticalInfo)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numWaitingPeriod)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numWarningStart)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numCriticalStart)).BeginInit();
            this.SuspendLayout();
            // 
            // checkCritical
            // 
            this.checkCritical.BackgroundStyle.Class = "";
            this.checkCritical.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.checkCritical.Checked = true;
            this.checkCritical.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkCritical.CheckValue = "Y";
            this.checkCritical.Location = new System.Drawing.Point(17, 74);
            this.checkCritical.Name = "checkCritical";
            this.checkCritical.Size = new System.Drawing.Size(20, 22);
            this.checkCritical.TabIndex = 13;
            this.checkCritical.CheckedChanged += new System.EventHandler(this.checkCritical_CheckedChanged);
            // 
            // checkWarning
            // 
            this.checkWarning.BackgroundStyle.Class = "";
            this.checkWarning.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.checkWarning.Checked = true;
            this.checkWarning.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkWarning.CheckValue = "Y";
            this.checkWarning.Location = new System.Drawing.Point(17, 49);
            this.checkWarning.Name = "checkWarning";
            this.checkWarning.Size = new System.Drawing.Size(20, 22);
            this.checkWarning.TabIndex = 11;
            this.checkWarning.CheckedChanged += new System.EventHandler(this.checkWarning_CheckedChanged);
            // 
            // labelCritical
            // 
            this.labelCritical.AutoSize = true;
            this.labelCritical.BackgroundStyle.Class = "";
            this.labelCritical.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.labelCritical.Font = new System.Drawing.Font("Arial", 8.25F);
            this.labelCritical.Location = new System.Drawing.Point(56, 77);
            this.labelCritical.Name = "labelCritical";
            this.labelCritical.Size = new System.Drawing.Size(202, 15);
            this.labelCritical.TabIndex = 15;
            this.labelCritical.Text = "Critical - raise when value is greater than";
            this.labelCritical.Click += new System.EventHandler(this.labelCritical_Click);
            // 
            // labelWarning
            // 
            this.labelWarning.AutoSize = true;
            this.labelWarning.BackgroundStyle.Class = "";
            this.labelWarning.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.labelWarning.Font = new System.Drawing.Font("Arial", 8.25F);
            this.labelWarning.Location = new System.Drawing.Point(56, 53);
            this.labelWarning.Name = "labelWarning";
            this.labelWarning.Size = new System.Drawing.Size(209, 15);
            this.labelWarning.TabIndex = 14;
            this.labelWarning.Text = "Warning - raise when value is greater than";
            this.labelWarning.Click += new System.EventHandler(this.labelWarning_Click);
            // 
            // pictureWarningInfo
            // 
            this.pictureWarningInfo.Image = ((System.Drawing.Image)(resources.GetObject("pictureWarningInfo.Image")));
            this.pictureWarningInfo.Location = new System.Drawing.Point(384, 53);
            this.pictureWarningInfo.Name = "pictureWarningInfo";
            this.pictureWarningInfo.Size = new System.Drawing.Size(16, 16);
            this.pictureWarningInfo.TabIndex = 18;
            this.pictureWarningInfo.TabStop = false;
            this.pictureWarningInfo.Visible = false;
            // 
            // pictureCriticalInfo
            // 
            this.pictureCriticalInfo.Image = ((System.Drawing.Image)(resources.GetObject("pictureCriticalInfo.Image")));
            this.pictureCriticalInfo.Location = new System.Drawing.Point(384, 79);
            this.pictureCriticalInfo.Name = "pictureCriticalInfo";
            this.pictureCriticalInfo.Size = new System.Drawing.Size(16, 16);
            this.pictureCriticalInfo.TabIndex = 19;
            this.pictureCriticalInfo.TabStop = false;
            this.pictureCriticalInfo.Visible = false;
            // 
            // labelWarningPrefix
            // 
            this.labelWarningPrefix.AutoSize = true;
            this.labelWarningPrefix.BackgroundStyle.Class = "";
            this.labelWarningPrefix.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.labelWarningPrefix.Font = new System.Drawing.Font("Arial", 8.25F);
            this.labelWarningPrefix.Location = new System.Drawing.Point(362, 54);
            this.labelWarningPrefix.Name = "labelWarningPrefix";
            this.labelWarningPrefix.Size = new System.Drawing.Size(20, 15);
            this.labelWarningPrefix.TabIndex = 20;
            this.labelWarningPrefix.Text = "sec";
            // 
            // labelCriticalPrefix
            // 
            this.labelCriticalPrefix.AutoSize = true;
            this.labelCriticalPrefix.BackgroundStyle.Class = "";
            this.labelCriticalPrefix.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.labelCriticalPrefix.Font = new System.Drawing.Font("Arial", 8.25F);
            this.labelCriticalPrefix.Location = new System.Drawing.Point(362, 81);
            this.labelCriticalPrefix.Name = "labelCriticalPrefix";
            this.labelCriticalPrefix.Size = new System.Drawing.Size(20, 15);
            this.labelCriticalPrefix.TabIndex = 21;
            this.labelCriticalPrefix.Text = "sec";
            // 
            // labelWaitingPeriod2
            // 
            this.labelWaitingPeriod2.AutoSize = true;
            this.labelWaitingPeriod2.BackgroundStyle.Class = "";
            this.labelWaitingPeriod2.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.labelWaitingPeriod2.Font = new System.Drawing.Font("Arial", 8.25F);
            this.labelWaitingPeriod2.Location = new System.Drawing.Point(285, 109);
            this.labelWaitingPeriod2.Name = "labelWaitingPeriod2";
            this.labelWaitingPeriod2.Size = new System.Drawing.Size(20, 15);
            this.labelWaitingPeriod2.TabIndex = 35;
            this.labelWaitingPeriod2.Text = "min";
            // 
            // numWaitingPeriod
            // 
            this.numWaitingPeriod.BackgroundStyle.Class = "DateTimeInputBackground";
            this.numWaitingPeriod.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.numWaitingPeriod.Location = new System.Drawing.Point(229, 106);
            this.numWaitingPeriod.MinValue = 0;
            this.numWaitingPeriod.Name = "numWaitingPeriod";
            this.numWaitingPeriod.ShowUpDown = true;
            this.numWaitingPeriod.Size = new System.Drawing.Size(52, 20);
            this.numWaitingPeriod.TabIndex = 34;
            this.numWaitingPeriod.ValueChanged += new System.EventHandler(this.num_ValueChanged);
            // 
            // labelWaitingPeriod
            // 
            this.labelWaitingPeriod.AutoSize = true;
            this.labelWaitingPeriod.BackgroundStyle.Class = "";
            this.labelWaitingPeriod.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.labelWaitingPeriod.Font = new System.Drawing.Font("Arial", 8.25F);
            this.labelWaitingPeriod.Location = new System.Drawing.Point(2, 108);
            this.labelWaitingPeriod.Name = "labelWaitingPeriod";
            this.labelWaitingPeriod.Size = new System.Drawing.Size(221, 15);
            this.labelWaitingPeriod.TabIndex = 33;
            this.labelWaitingPeriod.Text = "Raise alert after metric exceeds threshold for";
            // 
            // checkAlertEnabled
            // 
            this.checkAlertEnabled.BackgroundStyle.Class = "";
            this.checkAlertEnabled.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.checkAlertEnabled.Font = new System.Drawing.Font("Arial", 8.25F);
            this.checkAlertEnabled.Location = new System.Drawing.Point(0, 0);
            this.checkAlertEnabled.Name = "checkAlertEnabled";
            this.checkAlertEnabled.Size = new System.Drawing.Size(169, 22);
            this.checkAlertEnabled.TabIndex = 37;
            this.checkAlertEnabled.Text = "Enable alerting on this metric";
            this.checkAlertEnabled.CheckedChanged += new System.EventHandler(this.radioAlertEnabled_CheckedChanged);
            // 
            // labelCriticalImage
            // 
            this.labelCriticalImage.BackgroundStyle.Class = "";
            this.labelCriticalImage.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.labelCriticalImage.Font = new System.Drawing.Font("Arial", 8.25F);
            this.labelCriticalImage.Image = ((System.Drawing.Image)(resources.GetObject("labelCriticalImage.Image")));
            this.labelCriticalImage.Location = new System.Drawing.Point(35, 75);
            this.labelCriticalImage.Name = "labelCriticalImage";
            this.labelCriticalImage.Size = new System.Drawing.Size(18, 20);
            this.labelCriticalImage.TabIndex = 9;
            this.labelCriticalImage.Click += new System.EventHandler(this.labelCritical_Click);
            // 
            // labelWarningImage
            // 
            this.labelWarningImage.BackgroundStyle.Class = "";
            this.labelWarningImage.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.labelWarningImage.Font = new System.Drawing.Font("Arial", 8.25F);
            this.labelWarningImage.Image = ((System.Drawing.Image)(resources.GetObject("labelWarningImage.Image")));
            this.labelWarningImage.Location = new System.Drawing.Point(35, 51);
            this.labelWarningImage.Name = "labelWarningImage";
            this.labelWarningImage.Size = new System.Drawing.Size(18, 20);
            this.labelWarningImage.TabIndex = 8;
            this.labelWarningImage.Click += new System.EventHandler(this.labelWarning_Click);
            // 
            // labelInvalidValues
            // 
            this.labelInvalidValues.AutoSize = true;
            this.labelInvalidValues.BackgroundStyle.Class = "";
            this.labelInvalidValues.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.labelInvalidValues.Font = new System.Drawing.Font("Arial", 8.25F);
            this.labelInvalidValues.ForeColor = System.Drawing.Color.Red;
            this.labelInvalidValues.Image = ((System.Drawing.Image)(resources.GetObject("labelInvalidValues.Image")));
            this.labelInvalidValues.Location = new System.Drawing.Point(180, 3);
            this.labelInvalidValues.Name = "labelInvalidValues";
            this.labelInvalidValues.Size = new System.Drawing.Size(220, 20);
            this.labelInvalidValues.TabIndex = 40;
            this.labelInvalidValues.Text = "Warning value is more than critical value";
            this.labelInvalidValues.Visible = false;
            // 
            // labelFlag
            // 
            this.labelFlag.BackgroundStyle.Class = "";
            this.labelFlag.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.labelFlag.Font = new System.Drawing.Font("Arial", 8.25F);
            this.labelFlag.Location = new System.Drawing.Point(2, 28);
            this.labelFlag.Name = "labelFlag";
            this.labelFlag.Size = new System.Drawing.Size(207, 20);
            this.labelFlag.TabIndex = 41;
            this.labelFlag.Text = "Select threshold levels for this metric:";
            // 
            // numWarningStart
            // 
            this.numWarningStart.BackgroundStyle.Class = "DateTimeInputBackground";
            this.numWarningStart.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.numWarningStart.ButtonFreeText.Checked = true;
            this.numWarningStart.ButtonFreeText.Shortcut = DevComponents.DotNetBar.eShortcut.F2;
            this.numWarningStart.FreeTextEntryMode = true;
            this.numWarningStart.Increment = 1D;
            this.numWarningStart.Location = new System.Drawing.Point(275, 51);
            this.numWarningStart.Name = "numWarningStart";
            this.numWarningStart.ShowUpDown = true;
            this.numWarningStart.Size = new System.Drawing.Size(85, 20);
            this.numWarningStart.TabIndex = 42;
            this.numWarningStart.ValueChanged += new System.EventHandler(this.num_ValueChanged);
            this.numWarningStart.Enter += new System.EventHandler(this.numWarningStart_Enter);
            // 
            // numCriticalStart
            // 
            this.numCriticalStart.BackgroundStyle.Class = "DateTimeInputBackground";
            this.numCriticalStart.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.numCriticalStart.ButtonFreeText.Checked = true;
            this.numCriticalStart.ButtonFreeText.Shortcut = DevComponents.DotNetBar.eShortcut.F2;
            this.numCriticalStart.FreeTextEntryMode = true;
            this.numCriticalStart.Increment = 1D;
            this.numCriticalStart.Location = new System.Drawing.Point(275, 77);
            this.numCriticalStart.Name = "numCriticalStart";
            this.numCriticalStart.ShowUpDown = true;
            this.numCriticalStart.Size = new System.Drawing.Size(85, 20);
            this.numCriticalStart.TabIndex = 43;
            this.numCriticalStart.ValueChanged += new System.EventHandler(this.num_ValueChanged);
            this.numCriticalStart.Enter += new System.EventHandler(this.numCriticalStart_Enter);
            // 
            // AlertEditNumeric
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.numCriticalStart);
            this.Controls.Add(this.numWarningStart);
            this.Controls.Add(this.labelFlag);
            this.Controls.Add(this.labelCriticalImage);
            this.Controls.Add(this.labelInvalidValues);
            this.Controls.Add(this.checkWarning);
            this.Controls.Add(this.checkCritical);
            this.Controls.Add(this.checkAlertEnabled);
            this.Controls.Add(this.labelWarningImage);
            this.Controls.Add(this.labelWarning);
            this.Controls.Add(this.labelWarningPrefix);
            this.Controls.Add(this.labelCritical);
            this.Controls.Add(this.labelCriticalPrefix);
            this.Controls.Add(this.pictureCriticalInfo);
            this.Controls.Add(this.labelWaitingPeriod2);
            this.Controls.Add(this.labelWaitingPeriod);
            this.Controls.Add(this.pictureWarningInfo);
            this.Controls.Add(this.numWaitingPeriod);
            this.Name = "AlertEditNumeric";
            this.Size = new System.Drawing.Size(594, 134);
            ((System.ComponentModel.ISupportInitialize)(this.pictureWarningInfo)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureCriticalInfo)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numWaitingPeriod)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numWarningStart)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numCriticalStart)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private DevComponents.DotNetBar.LabelX labelCritical;
        private DevComponents.DotNetBar.LabelX labelWarning;
        private DevComponents.DotNetBar.Controls.CheckBoxX checkCritical;
        private DevComponents.DotNetBar.Controls.CheckBoxX checkWarning;
        private System.Windows.Forms.PictureBox pictureWarningInfo;
        private System.Windows.Forms.PictureBox pictureCriticalInfo;
        private DevComponents.DotNetBar.LabelX labelWarningPrefix;
        private DevComponents.DotNetBar.LabelX labelCriticalPrefix;
        private DevComponents.DotNetBar.LabelX labelWaitingPeriod2;
        private DevComponents.Editors.IntegerInput numWaitingPeriod;
        private DevComponents.DotNetBar.LabelX labelWaitingPeriod;
        private DevComponents.DotNetBar.Controls.CheckBoxX checkAlertEnabled;
        private DevComponents.DotNetBar.LabelX labelCriticalImage;
        private DevComponents.DotNetBar.LabelX labelWarningImage;
        private DevComponents.DotNetBar.LabelX labelInvalidValues;
        private DevComponents.DotNetBar.LabelX labelFlag;
        private DevComponents.Editors.DoubleInput numWarningStart;
        private DevComponents.Editors.DoubleInput numCriticalStart;
    }
}
