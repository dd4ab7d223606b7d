namespace Melretro.SharePoint.DiagnosticManager.ManagementConsole
{
    partial class AlertEditBadState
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AlertEditBadState));
            this.radioWarning = new DevComponents.DotNetBar.Controls.CheckBoxX();
            this.radioCritical = new DevComponents.DotNetBar.Controls.CheckBoxX();
            this.labelCriticalImage = new DevComponents.DotNetBar.LabelX();
            this.labelWarningImage = new DevComponents.DotNetBar.LabelX();
            this.labelAlertLevel = new DevComponents.DotNetBar.LabelX();
            this.labelWaitingPeriod2 = new DevComponents.DotNetBar.LabelX();
            this.numWaitingPeriod = new DevComponents.Editors.IntegerInput();
            this.labelWaitingPeriod = new DevComponents.DotNetBar.LabelX();
            this.radioAlertEnabled = new DevComponents.DotNetBar.Controls.CheckBoxX();
            this.labelCritical = new DevComponents.DotNetBar.LabelX();
            this.labelWarning = new DevComponents.DotNetBar.LabelX();
            ((System.ComponentModel.ISupportInitialize)(this.numWaitingPeriod)).BeginInit();
            this.SuspendLayout();
            // 
            // radioWarning
            // 
            this.radioWarning.BackgroundStyle.Class = "";
            this.radioWarning.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.radioWarning.CheckBoxStyle = DevComponents.DotNetBar.eCheckBoxStyle.RadioButton;
            this.radioWarning.Location = new System.Drawing.Point(17, 45);
            this.radioWarning.Name = "radioWarning";
            this.radioWarning.Size = new System.Drawing.Size(20, 20);
            this.radioWarning.TabIndex = 2;
            this.radioWarning.CheckedChanged += new System.EventHandler(this.radio_CheckedChanged);
            // 
            // radioCritical
            // 
            this.radioCritical.BackgroundStyle.Class = "";
            this.radioCritical.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.radioCritical.CheckBoxStyle = DevComponents.DotNetBar.eCheckBoxStyle.RadioButton;
            this.radioCritical.Location = new System.Drawing.Point(17, 69);
            this.radioCritical.Name = "radioCritical";
            this.radioCritical.Size = new System.Drawing.Size(20, 20);
            this.radioCritical.TabIndex = 7;
            this.radioCritical.CheckedChanged += new System.EventHandler(this.radio_CheckedChanged);
            // 
            // labelCriticalImage
            // 
            this.labelCriticalImage.BackgroundStyle.Class = "";
            this.labelCriticalImage.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.labelCriticalImage.Font = new System.Drawing.Font("Arial", 8.25F);
            this.labelCriticalImage.Image = ((System.Drawing.Image)(resources.GetObject("labelCriticalImage.Image")));
            this.labelCriticalImage.Location = new System.Drawing.Point(35, 70);
            this.labelCriticalImage.Name = "labelCriticalImage";
            this.labelCriticalImage.Size = new System.Drawing.Size(18, 19);
            this.labelCriticalImage.TabIndex = 9;
            this.labelCriticalImage.Click += new System.EventHandler(this.labelCritical_Click);
            // 
            // labelWarningImage
            // 
            this.labelWarningImage.BackgroundStyle.Class = "";
            this.labelWarningImage.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.labelWarningImage.Font = new System.Drawing.Font("Arial", 8.25F);
            this.labelWarningImage.Image = ((System.Drawing.Image)(resources.GetObject("labelWarningImage.Image")));
            this.labelWarningImage.Location = new System.Drawing.Point(35, 47);
            this.labelWarningImage.Name = "labelWarningImage";
            this.labelWarningImage.Size = new System.Drawing.Size(18, 19);
            this.labelWarningImage.TabIndex = 8;
            this.labelWarningImage.Click += new System.EventHandler(this.labelWarning_Click);
            // 
            // labelAlertLevel
            // 
            this.labelAlertLevel.BackgroundStyle.Class = "";
            this.labelAlertLevel.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.labelAlertLevel.Font = new System.Drawing.Font("Arial", 8.25F);
            this.labelAlertLevel.Location = new System.Drawing.Point(2, 26);
            this.labelAlertLevel.Name = "labelAlertLevel";
            this.labelAlertLevel.Size = new System.Drawing.Size(210, 19);
            this.labelAlertLevel.TabIndex = 27;
            this.labelAlertLevel.Text = "Select level of alert to raise for this state:";
            // 
            // labelWaitingPeriod2
            // 
            this.labelWaitingPeriod2.AutoSize = true;
            this.labelWaitingPeriod2.BackgroundStyle.Class = "";
            this.labelWaitingPeriod2.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.labelWaitingPeriod2.Font = new System.Drawing.Font("Arial", 8.25F);
            this.labelWaitingPeriod2.Location = new System.Drawing.Point(261, 101);
            this.labelWaitingPeriod2.Name = "labelWaitingPeriod2";
            this.labelWaitingPeriod2.Size = new System.Drawing.Size(20, 15);
            this.labelWaitingPeriod2.TabIndex = 32;
            this.labelWaitingPeriod2.Text = "min";
            // 
            // numWaitingPeriod
            // 
            this.numWaitingPeriod.BackgroundStyle.Class = "DateTimeInputBackground";
            this.numWaitingPeriod.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.numWaitingPeriod.Location = new System.Drawing.Point(205, 98);
            this.numWaitingPeriod.MinValue = 0;
            this.numWaitingPeriod.Name = "numWaitingPeriod";
            this.numWaitingPeriod.ShowUpDown = true;
            this.numWaitingPeriod.Size = new System.Drawing.Size(52, 20);
            this.numWaitingPeriod.TabIndex = 31;
            this.numWaitingPeriod.ValueChanged += new System.EventHandler(this.numWaitingPeriod_ValueChanged);
            // 
            // labelWaitingPeriod
            // 
            this.labelWaitingPeriod.AutoSize = true;
            this.labelWaitingPeriod.BackgroundStyle.Class = "";
            this.labelWaitingPeriod.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.labelWaitingPeriod.Font = new System.Drawing.Font("Arial", 8.25F);
            this.labelWaitingPeriod.Location = new System.Drawing.Point(2, 100);
            this.labelWaitingPeriod.Name = "labelWaitingPeriod";
            this.labelWaitingPeriod.Size = new System.Drawing.Size(199, 15);
            this.labelWaitingPeriod.TabIndex = 30;
            this.labelWaitingPeriod.Text = "Raise alert after metric is in this state for";
            // 
            // radioAlertEnabled
            // 
            this.radioAlertEnabled.BackgroundStyle.Class = "";
            this.radioAlertEnabled.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.radioAlertEnabled.Font = new System.Drawing.Font("Arial", 8.25F);
            this.radioAlertEnabled.Location = new System.Drawing.Point(0, 0);
            this.radioAlertEnabled.Name = "radioAlertEnabled";
            this.radioAlertEnabled.Size = new System.Drawing.Size(169, 20);
            this.radioAlertEnabled.TabIndex = 33;
            this.radioAlertEnabled.Text = "Enable alerting on this metric";
            this.radioAlertEnabled.CheckedChanged += new System.EventHandler(this.radioAlertEnabled_CheckedChanged);
            // 
            // labelCritical
            // 
            this.labelCritical.BackgroundStyle.Class = "";
            this.labelCritical.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.labelCritical.Font = new System.Drawing.Font("Arial", 8.25F);
            this.labelCritical.Location = new System.Drawing.Point(56, 70);
            this.labelCritical.Name = "labelCritical";
            this.labelCritical.Size = new System.Drawing.Size(69, 17);
            this.labelCritical.TabIndex = 34;
            this.labelCritical.Text = "Critical";
            this.labelCritical.Click += new System.EventHandler(this.labelCritical_Click);
            // 
            // labelWarning
            // 
            this.labelWarning.BackgroundStyle.Class = "";
            this.labelWarning.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.labelWarning.Font = new System.Drawing.Font("Arial", 8.25F);
            this.labelWarning.Location = new System.Drawing.Point(56, 47);
            this.labelWarning.Name = "labelWarning";
            this.labelWarning.Size = new System.Drawing.Size(69, 17);
            this.labelWarning.TabIndex = 33;
            this.labelWarning.Text = "Warning";
            this.labelWarning.Click += new System.EventHandler(this.labelWarning_Click);
            // 
            // AlertEditBadState
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.labelCritical);
            this.Controls.Add(this.radioAlertEnabled);
            this.Controls.Add(this.labelWarning);
            this.Controls.Add(this.labelAlertLevel);
            this.Controls.Add(this.radioWarning);
            this.Controls.Add(this.labelWarningImage);
            this.Controls.Add(this.labelWaitingPeriod);
            this.Controls.Add(this.numWaitingPeriod);
            this.Controls.Add(this.radioCritical);
            this.Controls.Add(this.labelWaitingPeriod2);
            this.Controls.Add(this.labelCriticalImage);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.Name = "AlertEditBadState";
            this.Size = new System.Drawing.Size(433, 127);
            ((System.ComponentModel.ISupportInitialize)(this.numWaitingPeriod)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private DevComponents.DotNetBar.Controls.CheckBoxX radioWarning;
        private DevComponents.DotNetBar.Controls.CheckBoxX radioCritical;
        private DevComponents.DotNetBar.LabelX labelWarningImage;
        private DevComponents.DotNetBar.LabelX labelCriticalImage;
        private DevComponents.DotNetBar.LabelX labelAlertLevel;
        private DevComponents.DotNetBar.LabelX labelWaitingPeriod2;
        private DevComponents.Editors.IntegerInput numWaitingPeriod;
        private DevComponents.DotNetBar.LabelX labelWaitingPeriod;
        private DevComponents.DotNetBar.Controls.CheckBoxX radioAlertEnabled;
        private DevComponents.DotNetBar.LabelX labelWarning;
        private DevComponents.DotNetBar.LabelX labelCritical;
    }
}
