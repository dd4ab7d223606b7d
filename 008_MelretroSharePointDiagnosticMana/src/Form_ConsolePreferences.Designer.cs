namespace Melretro.SharePoint.DiagnosticManager.ManagementConsole
{
    public partial class Form_ConsolePreferences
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

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.panelBackground = new DevComponents.DotNetBar.PanelEx();
            this.checkKeepServerState = new DevComponents.DotNetBar.Controls.CheckBoxX();
            this.numLiveRefresh = new DevComponents.Editors.IntegerInput();
            this.dividerLabel1 = new DividerLabel();
            this.labelGroomMetricDays = new DevComponents.DotNetBar.LabelX();
            this.integerInput1 = new DevComponents.Editors.IntegerInput();
            this.radioLiveRefresh = new DevComponents.DotNetBar.Controls.CheckBoxX();
            this.radioDontLiveRefresh = new DevComponents.DotNetBar.Controls.CheckBoxX();
            this.labelCollectionServicePort = new DevComponents.DotNetBar.LabelX();
            this.dividerAlerting = new DividerLabel();
            this.dividerLabelPerfGrooming = new DividerLabel();
            this.comboLoggingLevel = new DevComponents.DotNetBar.Controls.ComboBoxEx();
            this.comboItem1 = new DevComponents.Editors.ComboItem();
            this.comboItem2 = new DevComponents.Editors.ComboItem();
            this.comboItem3 = new DevComponents.Editors.ComboItem();
            this.labelLoggingLevel = new DevComponents.DotNetBar.LabelX();
            this.labelX1 = new DevComponents.DotNetBar.LabelX();
            this.numAlertLimit = new DevComponents.Editors.IntegerInput();
            this.labelAlertLimit = new DevComponents.DotNetBar.LabelX();
            this.buttonOK = new DevComponents.DotNetBar.ButtonX();
            this.buttonCancel = new DevComponents.DotNetBar.ButtonX();
            this.panelBackground.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numLiveRefresh)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.integerInput1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numAlertLimit)).BeginInit();
            this.SuspendLayout();
            // 
            // panelBackground
            // 
            this.panelBackground.CanvasColor = System.Drawing.SystemColors.Control;
            this.panelBackground.ColorSchemeStyle = DevComponents.DotNetBar.eDotNetBarStyle.Office2007;
            this.panelBackground.Controls.Add(this.checkKeepServerState);
            this.panelBackground.Controls.Add(this.numLiveRefresh);
            this.panelBackground.Controls.Add(this.dividerLabel1);
            this.panelBackground.Controls.Add(this.labelGroomMetricDays);
            this.panelBackground.Controls.Add(this.integerInput1);
            this.panelBackground.Controls.Add(this.radioLiveRefresh);
            this.panelBackground.Controls.Add(this.radioDontLiveRefresh);
            this.panelBackground.Controls.Add(this.labelCollectionServicePort);
            this.panelBackground.Controls.Add(this.dividerAlerting);
            this.panelBackground.Controls.Add(this.dividerLabelPerfGrooming);
            this.panelBackground.Controls.Add(this.comboLoggingLevel);
            this.panelBackground.Controls.Add(this.labelLoggingLevel);
            this.panelBackground.Controls.Add(this.labelX1);
            this.panelBackground.Controls.Add(this.numAlertLimit);
            this.panelBackground.Controls.Add(this.labelAlertLimit);
            this.panelBackground.Controls.Add(this.buttonOK);
            this.panelBackground.Controls.Add(this.buttonCancel);
            this.panelBackground.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelBackground.Location = new System.Drawing.Point(0, 0);
            this.panelBackground.Name = "panelBackground";
            this.panelBackground.Size = new System.Drawing.Size(505, 285);
            this.panelBackground.Style.Alignment = System.Drawing.StringAlignment.Center;
            this.panelBackground.Style.BackColor1.Color = System.Drawing.Color.White;
            this.panelBackground.Style.BackColor2.Color = System.Drawing.Color.White;
            this.panelBackground.Style.Border = DevComponents.DotNetBar.eBorderType.SingleLine;
            this.panelBackground.Style.BorderColor.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBorder;
            this.panelBackground.Style.ForeColor.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelText;
            this.panelBackground.Style.GradientAngle = 90;
            this.panelBackground.TabIndex = 0;
            // 
            // checkKeepServerState
            // 
            // 
            // 
            // 
            this.checkKeepServerState.BackgroundStyle.Class = "";
            this.checkKeepServerState.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.checkKeepServerState.Location = new System.Drawing.Point(14, 92);
            this.checkKeepServerState.Name = "checkKeepServerState";
            this.checkKeepServerState.Size = new System.Drawing.Size(335, 22);
            this.checkKeepServerState.Style = DevComponents.DotNetBar.eDotNetBarStyle.StyleManagerControlled;
            this.checkKeepServerState.TabIndex = 5;
            this.checkKeepServerState.Text = "Maintain selected tab and area when switching between servers";
            // 
            // numLiveRefresh
            // 
            // 
            // 
            // 
            this.numLiveRefresh.BackgroundStyle.Class = "DateTimeInputBackground";
            this.numLiveRefresh.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.numLiveRefresh.Location = new System.Drawing.Point(183, 37);
            this.numLiveRefresh.Name = "numLiveRefresh";
            this.numLiveRefresh.Size = new System.Drawing.Size(30, 20);
            this.numLiveRefresh.TabIndex = 2;
            this.numLiveRefresh.Value = 90;
            // 
            // dividerLabel1
            // 
            this.dividerLabel1.BackColor = System.Drawing.Color.Transparent;
            this.dividerLabel1.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.dividerLabel1.LabelBold = true;
            this.dividerLabel1.LabelFont = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold);
            this.dividerLabel1.LabelLeft = 13;
            this.dividerLabel1.LabelText = "Advanced Options";
            this.dividerLabel1.LineColor = System.Drawing.Color.Gray;
            this.dividerLabel1.LineHeight = 2;
            this.dividerLabel1.Location = new System.Drawing.Point(11, 180);
            this.dividerLabel1.Name = "dividerLabel1";
            this.dividerLabel1.Size = new System.Drawing.Size(484, 20);
            this.dividerLabel1.TabIndex = 10;
            this.dividerLabel1.TabStop = false;
            this.dividerLabel1.Visible = false;
            // 
            // labelGroomMetricDays
            // 
            this.labelGroomMetricDays.AutoSize = true;
            // 
            // 
            // 
            this.labelGroomMetricDays.BackgroundStyle.Class = "";
            this.labelGroomMetricDays.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.labelGroomMetricDays.Location = new System.Drawing.Point(218, 39);
            this.labelGroomMetricDays.Name = "labelGroomMetricDays";
            this.labelGroomMetricDays.Size = new System.Drawing.Size(47, 15);
            this.labelGroomMetricDays.TabIndex = 3;
            this.labelGroomMetricDays.Text = "seconds.";
            // 
            // integerInput1
            // 
            // 
            // 
            // 
            this.integerInput1.BackgroundStyle.Class = "DateTimeInputBackground";
            this.integerInput1.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.integerInput1.Location = new System.Drawing.Point(138, 227);
            this.integerInput1.Name = "integerInput1";
            this.integerInput1.Size = new System.Drawing.Size(34, 20);
            this.integerInput1.TabIndex = 14;
            this.integerInput1.Value = 1500;
            this.integerInput1.Visible = false;
            // 
            // radioLiveRefresh
            // 
            this.radioLiveRefresh.AutoSize = true;
            // 
            // 
            // 
            this.radioLiveRefresh.BackgroundStyle.Class = "";
            this.radioLiveRefresh.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.radioLiveRefresh.CheckBoxStyle = DevComponents.DotNetBar.eCheckBoxStyle.RadioButton;
            this.radioLiveRefresh.Checked = true;
            this.radioLiveRefresh.CheckState = System.Windows.Forms.CheckState.Checked;
            this.radioLiveRefresh.CheckValue = "Y";
            this.radioLiveRefresh.Location = new System.Drawing.Point(13, 38);
            this.radioLiveRefresh.Name = "radioLiveRefresh";
            this.radioLiveRefresh.Size = new System.Drawing.Size(168, 15);
            this.radioLiveRefresh.TabIndex = 1;
            this.radioLiveRefresh.Text = "Refresh live server data every";
            this.radioLiveRefresh.CheckedChanged += new System.EventHandler(this.radioLiveRefresh_CheckedChanged);
            // 
            // radioDontLiveRefresh
            // 
            this.radioDontLiveRefresh.AutoSize = true;
            // 
            // 
            // 
            this.radioDontLiveRefresh.BackgroundStyle.Class = "";
            this.radioDontLiveRefresh.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.radioDontLiveRefresh.CheckBoxStyle = DevComponents.DotNetBar.eCheckBoxStyle.RadioButton;
            this.radioDontLiveRefresh.Location = new System.Drawing.Point(13, 62);
            this.radioDontLiveRefresh.Name = "radioDontLiveRefresh";
            this.radioDontLiveRefresh.Size = new System.Drawing.Size(150, 15);
            this.radioDontLiveRefresh.TabIndex = 4;
            this.radioDontLiveRefresh.Text = "Disable live server refresh";
            // 
            // labelCollectionServicePort
            // 
            this.labelCollectionServicePort.AutoSize = true;
            // 
            // 
            // 
            this.labelCollectionServicePort.BackgroundStyle.Class = "";
            this.labelCollectionServicePort.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.labelCollectionServicePort.Location = new System.Drawing.Point(18, 229);
            this.labelCollectionServicePort.Name = "labelCollectionServicePort";
            this.labelCollectionServicePort.Size = new System.Drawing.Size(114, 15);
            this.labelCollectionServicePort.TabIndex = 13;
            this.labelCollectionServicePort.Text = "Collection service port:";
            this.labelCollectionServicePort.Visible = false;
            // 
            // dividerAlerting
            // 
            this.dividerAlerting.BackColor = System.Drawing.Color.Transparent;
            this.dividerAlerting.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.dividerAlerting.LabelBold = true;
            this.dividerAlerting.LabelFont = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold);
            this.dividerAlerting.LabelLeft = 13;
            this.dividerAlerting.LabelText = "Alert View";
            this.dividerAlerting.LineColor = System.Drawing.Color.Gray;
            this.dividerAlerting.LineHeight = 2;
            this.dividerAlerting.Location = new System.Drawing.Point(11, 124);
            this.dividerAlerting.Name = "dividerAlerting";
            this.dividerAlerting.Size = new System.Drawing.Size(484, 20);
            this.dividerAlerting.TabIndex = 6;
            this.dividerAlerting.TabStop = false;
            // 
            // dividerLabelPerfGrooming
            // 
            this.dividerLabelPerfGrooming.BackColor = System.Drawing.Color.Transparent;
            this.dividerLabelPerfGrooming.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.dividerLabelPerfGrooming.LabelBold = true;
            this.dividerLabelPerfGrooming.LabelFont = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold);
            this.dividerLabelPerfGrooming.LabelLeft = 13;
            this.dividerLabelPerfGrooming.LabelText = "Server View";
            this.dividerLabelPerfGrooming.LineColor = System.Drawing.Color.Gray;
            this.dividerLabelPerfGrooming.LineHeight = 2;
            this.dividerLabelPerfGrooming.Location = new System.Drawing.Point(12, 12);
            this.dividerLabelPerfGrooming.Name = "dividerLabelPerfGrooming";
            this.dividerLabelPerfGrooming.Size = new System.Drawing.Size(484, 20);
            this.dividerLabelPerfGrooming.TabIndex = 0;
            this.dividerLabelPerfGrooming.TabStop = false;
            // 
            // comboLoggingLevel
            // 
            this.comboLoggingLevel.DisplayMember = "Text";
            this.comboLoggingLevel.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.comboLoggingLevel.FormattingEnabled = true;
            this.comboLoggingLevel.ItemHeight = 14;
            this.comboLoggingLevel.Items.AddRange(new object[] {
            this.comboItem1,
            this.comboItem2,
            this.comboItem3});
            this.comboLoggingLevel.Location = new System.Drawing.Point(148, 201);
            this.comboLoggingLevel.Name = "comboLoggingLevel";
            this.comboLoggingLevel.Size = new System.Drawing.Size(75, 20);
            this.comboLoggingLevel.TabIndex = 12;
            this.comboLoggingLevel.Text = "Information";
            this.comboLoggingLevel.Visible = false;
            // 
            // comboItem1
            // 
            this.comboItem1.Text = "Information";
            // 
            // comboItem2
            // 
            this.comboItem2.Text = "Debug";
            // 
            // comboItem3
            // 
            this.comboItem3.Text = "Verbose";
            // 
            // labelLoggingLevel
            // 
            this.labelLoggingLevel.AutoSize = true;
            // 
            // 
            // 
            this.labelLoggingLevel.BackgroundStyle.Class = "";
            this.labelLoggingLevel.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.labelLoggingLevel.Location = new System.Drawing.Point(18, 204);
            this.labelLoggingLevel.Name = "labelLoggingLevel";
            this.labelLoggingLevel.Size = new System.Drawing.Size(125, 15);
            this.labelLoggingLevel.TabIndex = 11;
            this.labelLoggingLevel.Text = "Diagnostic Logging Level";
            this.labelLoggingLevel.Visible = false;
            // 
            // labelX1
            // 
            this.labelX1.AutoSize = true;
            // 
            // 
            // 
            this.labelX1.BackgroundStyle.Class = "";
            this.labelX1.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.labelX1.Location = new System.Drawing.Point(193, 148);
            this.labelX1.Name = "labelX1";
            this.labelX1.Size = new System.Drawing.Size(292, 15);
            this.labelX1.TabIndex = 9;
            this.labelX1.Text = "matching alerts in any list of alerts to increase performance.";
            // 
            // numAlertLimit
            // 
            // 
            // 
            // 
            this.numAlertLimit.BackgroundStyle.Class = "DateTimeInputBackground";
            this.numAlertLimit.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.numAlertLimit.Location = new System.Drawing.Point(124, 145);
            this.numAlertLimit.Name = "numAlertLimit";
            this.numAlertLimit.ShowUpDown = true;
            this.numAlertLimit.Size = new System.Drawing.Size(64, 20);
            this.numAlertLimit.TabIndex = 8;
            this.numAlertLimit.Value = 1500;
            // 
            // labelAlertLimit
            // 
            this.labelAlertLimit.AutoSize = true;
            // 
            // 
            // 
            this.labelAlertLimit.BackgroundStyle.Class = "";
            this.labelAlertLimit.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.labelAlertLimit.Location = new System.Drawing.Point(19, 148);
            this.labelAlertLimit.Name = "labelAlertLimit";
            this.labelAlertLimit.Size = new System.Drawing.Size(108, 15);
            this.labelAlertLimit.TabIndex = 7;
            this.labelAlertLimit.Text = "Show a maximum of ";
            // 
            // buttonOK
            // 
            this.buttonOK.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
            this.buttonOK.ColorTable = DevComponents.DotNetBar.eButtonColor.BlueOrb;
            this.buttonOK.ForeColor = System.Drawing.SystemColors.ControlText;
            this.buttonOK.Location = new System.Drawing.Point(348, 247);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(71, 27);
            this.buttonOK.TabIndex = 15;
            this.buttonOK.Text = "&OK";
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
            this.buttonCancel.ColorTable = DevComponents.DotNetBar.eButtonColor.BlueOrb;
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.ForeColor = System.Drawing.SystemColors.ControlText;
            this.buttonCancel.Location = new System.Drawing.Point(425, 247);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(71, 27);
            this.buttonCancel.TabIndex = 16;
            this.buttonCancel.Text = "&Cancel";
            // 
            // Form_ConsolePreferences
            // 
            this.AcceptButton = this.buttonOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(505, 285);
            this.Controls.Add(this.panelBackground);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.HelpButton = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Form_ConsolePreferences";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Management Console Preferences";
            this.HelpButtonClicked += new System.ComponentModel.CancelEventHandler(this.Form_HelpButtonClicked);
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.Form_HelpRequested);
            this.panelBackground.ResumeLayout(false);
            this.panelBackground.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numLiveRefresh)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.integerInput1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numAlertLimit)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        private DevComponents.DotNetBar.PanelEx panelBackground;
        private DevComponents.DotNetBar.ButtonX buttonOK;
        private DevComponents.DotNetBar.ButtonX buttonCancel;
        private DevComponents.DotNetBar.Controls.ComboBoxEx comboLoggingLevel;
        private DevComponents.DotNetBar.LabelX labelLoggingLevel;
        private DevComponents.DotNetBar.LabelX labelX1;
        private DevComponents.Editors.IntegerInput numAlertLimit;
        private DevComponents.DotNetBar.LabelX labelAlertLimit;
        private DividerLabel dividerAlerting;
        private DividerLabel dividerLabelPerfGrooming;
        private DevComponents.Editors.IntegerInput numLiveRefresh;
        private DevComponents.DotNetBar.LabelX labelGroomMetricDays;
        private DevComponents.DotNetBar.Controls.CheckBoxX radioLiveRefresh;
        private DevComponents.DotNetBar.Controls.CheckBoxX radioDontLiveRefresh;
        private DevComponents.Editors.ComboItem comboItem1;
        private DevComponents.Editors.ComboItem comboItem2;
        private DevComponents.Editors.ComboItem comboItem3;
        private DevComponents.Editors.IntegerInput integerInput1;
        private DevComponents.DotNetBar.LabelX labelCollectionServicePort;
        private DividerLabel dividerLabel1;
        private DevComponents.DotNetBar.Controls.CheckBoxX checkKeepServerState;
    }
}
