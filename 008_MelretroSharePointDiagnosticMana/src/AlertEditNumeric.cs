/*
 * A user control for editing one metric's numeric alert settings: an alerting switch, warning and
 * critical thresholds that each have their own checkbox, and a waiting period in minutes. The
 * constructor fills the public fields from the metric metadata and copies them into the inputs
 * while _loading keeps the change handlers quiet. After that, each user edit runs IsValid to check
 * the order of the two thresholds and then raises DataChangedEvent. IsDirty compares the inputs
 * with the public fields, and SaveValues copies the inputs back into those fields, so the fields
 * always hold the last saved state.
 */
using System;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;

using System.Windows.Forms;

using Melretro.SharePoint.DiagnosticManager.CoreServices.Objects;


namespace Melretro.SharePoint.DiagnosticManager.ManagementConsole
{
    public partial class AlertEditNumeric : UserControl
    {
        public bool AlertingEnabled = false;
        public bool WarningEnabled = false;
        public bool CriticalEnabled = false;
        public double WarningThreshold = 0;
        public double CriticalThreshold = 0;
        /// <summary>
        /// When true, an alert fires above a threshold, so critical must be higher than warning;
        /// when false, the label wording and the order checked in IsValid are reversed.
        /// </summary>
        public bool ThresholdIsUpperLimit = true;
        public int WaitingPeriod = 1;
        public bool SupportsWaitingPeriod = false;

        private AlertThresholds _parentAlertThresholds = null;
        /// <summary>
        /// True during construction and during SetEnabled, so the handlers skip validation, events
        /// and the parent callback while the code itself is setting control values.
        /// </summary>
        private bool _loading = true;

        public delegate void DataChangedHandler(object sender, EventArgs e);
        /// <summary>
        /// Backing delegate for DataChangedEvent; add and remove lock on the instance so
        /// subscribers can change from any thread.
        /// </summary>
        private event DataChangedHandler h;
        public event DataChangedHandler DataChangedEvent
        {
            add {
                lock(this) {
                    h += value;
                }
            }
            remove {
                lock(this) {
                    h -= value;
                }
            }
        }

        /// <summary>
        /// Returns -1 when the warning checkbox is off. Otherwise it returns the value rounded to
        /// decimalPlaces, which the constructor sets to 0, so 12.6 comes back as 13.
        /// </summary>
        public double warningLevel
        {
            get
            {
                if (checkWarning.Checked)
                    return (Math.Round(numWarningStart.Value, decimalPlaces));
                return -1;
            }
        }

        public double criticalLevel
        {
            get
            {
                if (checkCritical.Checked)
                    return(Math.Round(numCriticalStart.Value, decimalPlaces));
                return -1;
            }
        }

        /// <summary>
        /// Set by IsValid when a check fails, so callers can show the reason.
        /// </summary>
        public string errorMessage = "";

        private int decimalPlaces = 2;

        public AlertEditNumeric(SPMetricInfo thresholdMetricInfo, SPMetricMetaData thresholdMetaData, AlertThresholds parentAlertThresholds)
        {
            _loading = true;
            InitializeComponent();
            // Whole-number mode: rounding in warningLevel and criticalLevel uses 0 places, and the
            // "0" format shows no decimals.
            decimalPlaces = 0;
            string numericFormat = "0";
            numWarningStart.DisplayFormat = numericFormat;
            numCriticalStart.DisplayFormat = numericFormat;
            _parentAlertThresholds = parentAlertThresholds;
            WarningEnabled = thresholdMetaData.WarningEnabled;
            CriticalEnabled = thresholdMetaData.CriticalEnabled;
            WarningThreshold = thresholdMetaData.DefaultWarningValue; 
            CriticalThreshold = thresholdMetaData.DefaultCriticalValue; 
            ThresholdIsUpperLimit = thresholdMetaData.ThresholdIsUpperLimit;
            AlertingEnabled = thresholdMetaData.AlertEnabledDefault;

            // checkAlertEnabled starts unchecked, so setting it to false raises no CheckedChanged.
            // The explicit EnableThresholdControls call makes sure the inputs match the switch
            // either way.
            checkAlertEnabled.Checked = AlertingEnabled;
            EnableThresholdControls(checkAlertEnabled.Checked);


            checkWarning.Checked = WarningEnabled;
            numWarningStart.Value = WarningThreshold;


            checkCritical.Checked = CriticalEnabled;
            numCriticalStart.Value = CriticalThreshold;
            numWarningStart.MaxValue = thresholdMetaData.MaxValue;
            numWarningStart.MinValue = thresholdMetaData.MinValue;
            numCriticalStart.MaxValue = thresholdMetaData.MaxValue;
            numCriticalStart.MinValue = thresholdMetaData.MinValue;
            // For lower-limit metrics the labels read "less than", which is shorter than "greater
            // than". The inputs, unit labels and info icons shift 15 px left to follow the text.
            if (!ThresholdIsUpperLimit)
            {
                labelWarning.Text = "Warning - raise when value is less than";
                labelCritical.Text = "Critical - raise when value is less than";
                
                numCriticalStart.Left -= 15;
                labelCriticalPrefix.Left -= 15;
                pictureCriticalInfo.Left -= 15;
                
                numWarningStart.Left -= 15;
                labelWarningPrefix.Left -= 15;
                pictureWarningInfo.Left -= 15;

            }

            // Both unit labels show the same unit, taken from the metric name.
            labelWarningPrefix.Text = labelCriticalPrefix.Text = GetMetricPrefix(thresholdMetricInfo.Name);
            
            SupportsWaitingPeriod = thresholdMetricInfo.SupportsWaitingPeriod;
            WaitingPeriod = thresholdMetaData.DelayMinutes;
            numWaitingPeriod.Value = thresholdMetaData.DelayMinutes;

            // The waiting-period row appears only for metrics that support it.
            labelWaitingPeriod.Visible = labelWaitingPeriod2.Visible = numWaitingPeriod.Visible = thresholdMetricInfo.SupportsWaitingPeriod;
            _loading = false;
        }
        /// <summary>
        /// Upper-cases the name and looks for a bracketed unit token, checked in a fixed order
        /// where the first match wins. For example, "Memory Used (mb)" gives "MB" and "Response
        /// Time (Seconds)" gives "sec". No match gives an empty prefix.
        /// </summary>
        private string GetMetricPrefix(string metric)
        {
            string prefix = "";

            if (metric.ToUpper().Contains("(KB)"))
                prefix = "KB";
            else
                if (metric.ToUpper().Contains("(MB)"))
                    prefix = "MB";
                else
                    if (metric.ToUpper().Contains("(GB)"))
                        prefix = "GB";
                    else
                        if (metric.ToUpper().Contains("(%)"))
                            prefix = "%";
                        else
                            if (metric.ToUpper().Contains("(PERCENT)"))
                                prefix = "%";
                            else
                                if (metric.ToUpper().Contains("(SECONDS)"))
                                    prefix = "sec";
                                else
                                    if (metric.ToUpper().Contains("(SEC)"))
                                        prefix = "sec";
                                    else
                                        if (metric.ToUpper().Contains("(MS)"))
                                            prefix = "ms";
                                        else
                                            if (metric.ToUpper().Contains("(BYTES)"))
                                                prefix = "bytes";

            return prefix;
        }

        /// <summary>
        /// A threshold value counts only when its saved enable flag is on. If warning was saved as
        /// disabled, changing its value from 10 to 20 is not dirty unless the checkbox also
        /// changes. The waiting period is always compared, even for metrics without one.
        /// </summary>
        public bool IsDirty()
        {
            bool dirty = false;

            if (AlertingEnabled != checkAlertEnabled.Checked)
                dirty = true;

            if(checkWarning.Checked != WarningEnabled || checkCritical.Checked != CriticalEnabled)
                dirty = true;
            if(WarningEnabled && WarningThreshold != numWarningStart.Value)
                dirty = true;
            if(CriticalEnabled && CriticalThreshold != numCriticalStart.Value)
                dirty = true;

            if (numWaitingPeriod.Value != WaitingPeriod)
                dirty = true;
            return dirty;
        }

        /// <summary>
        /// The thresholds are cast to int, so the fraction is cut off: 12.7 is stored as 12. The
        /// waiting period is stored only for metrics that support it.
        /// </summary>
        public void SaveValues()
        {
            AlertingEnabled = checkAlertEnabled.Checked;
            WarningEnabled = checkWarning.Checked;
            WarningThreshold = (int)numWarningStart.Value;
            CriticalEnabled = checkCritical.Checked;
            CriticalThreshold = (int)numCriticalStart.Value;

            if (SupportsWaitingPeriod)
                WaitingPeriod = numWaitingPeriod.Value;
        }

        /// <summary>
        /// The text label and the icon label both call this, so clicking either toggles the
        /// checkbox.
        /// </summary>
        private void labelWarning_Click(object sender, EventArgs e)
        {
            checkWarning.Checked = !checkWarning.Checked;
        }

        private void labelCritical_Click(object sender, EventArgs e)
        {
            checkCritical.Checked = !checkCritical.Checked;
        }

        /// <summary>
        /// Validates first, then enables the warning input to match its checkbox, then notifies
        /// subscribers.
        /// </summary>
        private void checkWarning_CheckedChanged(object sender, EventArgs e)
        {
            if (_loading)
                return;
            IsValid();
            numWarningStart.Enabled = checkWarning.Checked;
            FireDataChangedEvent();
        }

        private void checkCritical_CheckedChanged(object sender, EventArgs e)
        {
            if (_loading)
                return;
            IsValid();
            numCriticalStart.Enabled = checkCritical.Checked;
            FireDataChangedEvent();
        }

        /// <summary>
        /// Raises the event with this control as sender and does nothing when there are no
        /// subscribers.
        /// </summary>
        private void FireDataChangedEvent()
        {
            if(h != null)
            {
                EventArgs e = new EventArgs();
                h(this, e);
            }
        }

        /// <summary>
        /// Checks that the warning and critical thresholds are in the right order
        /// and shows the invalid-value indicators if they are not.
        /// </summary>
        public bool IsValid()
        {
            bool isValid = true;
            // Thresholds are compared only when alerting and both levels are on, so any other
            // state counts as valid.
            if (checkAlertEnabled.Checked && checkCritical.Checked && checkWarning.Checked)
            {
                if (ThresholdIsUpperLimit)
                {
                    // Equal values fail. Upper limit: warning 80 with critical 80 is invalid,
                    // while warning 80 with critical 90 is valid. Lower limit: warning 20 with
                    // critical 10 is valid.
                    if (numCriticalStart.Value <= numWarningStart.Value)
                    {
                        labelInvalidValues.Text = "Warning value is more than critical value";
                        errorMessage = "Enter valid values for the warning and critical thresholds. The critical threshold must be greater than the warning threshold.";
                        isValid = false;
                    }
                }
                else if(numCriticalStart.Value >= numWarningStart.Value)
                {
                        labelInvalidValues.Text = "Warning value is less than critical value";
                        errorMessage = "Enter valid values for the warning and critical thresholds. The critical threshold must be less than the warning threshold.";
                        isValid = false;
                        labelInvalidValues.Visible = false;
                }

            }
            // This one line sets the visibility of the message label and both info icons from the
            // result, so they hide again once the values are valid or the check no longer applies.
            labelInvalidValues.Visible = pictureWarningInfo.Visible = pictureCriticalInfo.Visible = !isValid;
            return isValid;

        }

        /// <summary>
        /// Shared by the warning, critical and waiting-period inputs.
        /// </summary>
        private void num_ValueChanged(object sender, EventArgs e)
        {
           if (_loading)
                return;
            IsValid();
            FireDataChangedEvent();
        }

        /// <summary>
        /// EnableThresholdControls runs before the _loading check, so the inputs follow the switch
        /// even during load or SetEnabled. Only user changes validate, raise the event and tell the
        /// parent AlertThresholds.
        /// </summary>
        private void radioAlertEnabled_CheckedChanged(object sender, EventArgs e)
        {
            EnableThresholdControls(checkAlertEnabled.Checked);

            if (_loading)
                return;

            IsValid();
            FireDataChangedEvent();
            _parentAlertThresholds.SetEnabled(checkAlertEnabled.Checked);
        }

        /// <summary>
        /// Changes the switch under _loading, so the handler only enables or disables the controls.
        /// It does not notify the parent or subscribers.
        /// </summary>
        public void SetEnabled(bool enabled)
        {
            _loading = true;
            checkAlertEnabled.Checked = enabled;
            EnableThresholdControls(enabled);
            _loading = false;
        }

        /// <summary>
        /// Enables or disables the threshold and waiting-period controls together, whatever the
        /// state of each level's checkbox.
        /// </summary>
        private void EnableThresholdControls(bool enable)
        {
            checkCritical.Enabled = labelCritical.Enabled = labelCriticalPrefix.Enabled = numCriticalStart.Enabled = enable;
            checkWarning.Enabled = labelWarning.Enabled = labelWarningPrefix.Enabled = numWarningStart.Enabled = enable;
            labelWaitingPeriod.Enabled = labelWaitingPeriod2.Enabled = numWaitingPeriod. Enabled = enable;
        }

        /// <summary>
        /// Selects all text in the editor's first child control when focus arrives. This depends on
        /// that child being a TextBoxBase, and the cast throws if it is not.
        /// </summary>
        private void numWarningStart_Enter(object sender, EventArgs e)
        {
            ((TextBoxBase)numWarningStart.Controls[0]).SelectionStart = 0;
            ((TextBoxBase)numWarningStart.Controls[0]).SelectionLength = numWarningStart.Controls[0].Text.Length;
        }

        private void numCriticalStart_Enter(object sender, EventArgs e)
        {
            ((TextBoxBase)numCriticalStart.Controls[0]).SelectionStart = 0;
            ((TextBoxBase)numCriticalStart.Controls[0]).SelectionLength = numCriticalStart.Controls[0].Text.Length;
        }
    }
}
