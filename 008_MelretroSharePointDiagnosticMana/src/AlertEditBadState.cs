/*
 * Edits the alert settings for one bad metric state: whether alerting is on, whether a warning or
 * a critical alert is raised, and how many minutes the state must last before that. The
 * constructor seeds both the public fields and the controls from its arguments. After that, the
 * controls hold pending edits, IsDirty compares them with the fields, and SaveValues copies them
 * back. User edits raise DataChangedEvent, while the _loading flag suppresses it during changes
 * made by the constructor and by SetEnabled. A user toggle of alerting is also passed to the
 * parent AlertThresholds through its SetEnabled.
 */
using System;
using System.Windows.Forms;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Objects;

namespace Melretro.SharePoint.DiagnosticManager.ManagementConsole
{
    public partial class AlertEditBadState : UserControl
    {
        /// <summary>
        /// Receives the alert-enabled state whenever the user toggles radioAlertEnabled.
        /// </summary>
        private AlertThresholds _parentAlertThresholds;

        /// <summary>
        /// While true, the change handlers skip DataChangedEvent and the parent call, so changes
        /// made by code are not reported as user edits.
        /// </summary>
        private bool _loading = true;
        /// <summary>
        /// These public fields hold the last saved values, and the controls hold edits until
        /// SaveValues copies them in.
        /// </summary>
        public bool AlertingEnabled = false;
        public bool CriticalEnabled = false;
        public bool WarningEnabled = false;
        public int WaitingPeriod = 0;
        public bool SupportsWaitingPeriod = false;

        public delegate void DataChangedHandler(object sender, EventArgs e);

        public event DataChangedHandler DataChangedEvent;

        public AlertEditBadState(bool alertEnabled, bool criticalEnabled, bool supportsWaitingPeriod, int waitingPeriod, AlertThresholds parentAlertThresholds)
        {
            _loading = true;
            InitializeComponent();

            _parentAlertThresholds = parentAlertThresholds;

            CriticalEnabled = criticalEnabled;
            // Warning is the inverse of critical: criticalEnabled false gives WarningEnabled true,
            // and radioWarning is checked below.
            WarningEnabled = !criticalEnabled;
            AlertingEnabled = alertEnabled;

            // Any handler this assignment triggers skips its event and its parent call because
            // _loading is still true. The direct EnableThresholdControls call applies the enabled
            // state whether or not a handler runs.
            radioAlertEnabled.Checked = AlertingEnabled;
            EnableThresholdControls(radioAlertEnabled.Checked);

            if (CriticalEnabled)
            {
                radioCritical.Checked = true;
            }
            else
            {
                radioWarning.Checked = true;
            }

            SupportsWaitingPeriod = supportsWaitingPeriod;
            WaitingPeriod = waitingPeriod;
            numWaitingPeriod.Value = waitingPeriod;

            // Without waiting-period support these controls are hidden, not merely disabled.
            labelWaitingPeriod.Visible = labelWaitingPeriod2.Visible = numWaitingPeriod.Visible = supportsWaitingPeriod;

            _loading = false;
        }

        /// <summary>
        /// WarningEnabled is not compared because this control always keeps it as the inverse of
        /// CriticalEnabled.
        /// </summary>
        public bool IsDirty()
        {
            bool isDirty = false;

            if ((radioAlertEnabled.Checked != AlertingEnabled))
            {
                isDirty = true;
            }

            else if ((radioCritical.Checked != CriticalEnabled))
            {
                isDirty = true;
            }

            else if (numWaitingPeriod.Value != WaitingPeriod)
            {
                isDirty = true;
            }

            return isDirty;
        }

        public void SaveValues()
        {
            AlertingEnabled = radioAlertEnabled.Checked;

            if (radioCritical.Checked)
            {
                CriticalEnabled = true;
                WarningEnabled = false;
            }
            else
            {
                CriticalEnabled = false;
                WarningEnabled = true;
            }

            // Without support, the hidden input is ignored and WaitingPeriod keeps its constructor
            // value.
            if (SupportsWaitingPeriod)
            {
                WaitingPeriod = numWaitingPeriod.Value;
            }
        }

        private void FireDataChangedEvent()
        {
            if (DataChangedEvent != null)
            {
                EventArgs dataArgs = new System.EventArgs();
                DataChangedEvent(this, dataArgs);
            }
        }

        /// <summary>
        /// Shared by both level buttons. Label clicks reach it indirectly, by checking a button.
        /// </summary>
        private void radio_CheckedChanged(object sender, System.EventArgs e)
        {
            if (!_loading)
            {
                FireDataChangedEvent();
            }
        }

        /// <summary>
        /// The text label and its icon both check the matching button. The guard avoids reassigning
        /// a button that is already checked.
        /// </summary>
        private void labelWarning_Click(object sender, System.EventArgs e)
        {
            if (!radioWarning.Checked)
            {
                radioWarning.Checked = true;
            }
        }

        private void labelCritical_Click(object sender, System.EventArgs e)
        {
            if (!radioCritical.Checked)
            {
                radioCritical.Checked = true;
            }
        }

        private void numWaitingPeriod_ValueChanged(object sender, EventArgs e)
        {
            if (!_loading)
            {
                FireDataChangedEvent();
            }
        }

        /// <summary>
        /// Re-enables or disables the threshold controls on every change, even while loading. Only
        /// user changes are reported and passed to the parent.
        /// </summary>
        private void radioAlertEnabled_CheckedChanged(object sender, EventArgs e)
        {
            EnableThresholdControls(radioAlertEnabled.Checked);

            if (!_loading)
            {
                FireDataChangedEvent();

                _parentAlertThresholds.SetEnabled(radioAlertEnabled.Checked);
            }
        }

        /// <summary>
        /// _loading stops the handler from raising DataChangedEvent or calling the parent's
        /// SetEnabled in return.
        /// </summary>
        public void SetEnabled(bool enabled)
        {
            _loading = true;

            radioAlertEnabled.Checked = enabled;
            EnableThresholdControls(enabled);

            _loading = false;
        }

        /// <summary>
        /// radioAlertEnabled itself is left enabled, so alerting can be switched back on.
        /// </summary>
        private void EnableThresholdControls(bool enable)
        {
            labelCritical.Enabled = labelWarning.Enabled = labelWaitingPeriod.Enabled = labelAlertLevel.Enabled = radioWarning.Enabled = radioCritical.Enabled = labelWaitingPeriod.Enabled = labelWaitingPeriod2.Enabled = numWaitingPeriod.Enabled = enable;
        }
    }
}
