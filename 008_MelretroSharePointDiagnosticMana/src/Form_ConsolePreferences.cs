/*
 * Edits four console preferences held in Globals: live refresh on or off, refresh interval,
 * maximum alerts shown, and keeping tab state across servers. The constructor copies the Globals
 * values into the controls. OK then checks for changes, validates them, and writes them back to
 * Globals and the persisted application settings. If nothing changed, the dialog closes with
 * Cancel.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using DevComponents.DotNetBar;
using DevComponents.DotNetBar.Controls;
using Microsoft.Win32;

namespace Melretro.SharePoint.DiagnosticManager.ManagementConsole
{
    public partial class Form_ConsolePreferences : Form
    {
        /// <summary>
        /// Set only while LoadValues runs, so radioLiveRefresh_CheckedChanged does nothing;
        /// LoadValues sets numLiveRefresh.Enabled itself.
        /// </summary>
        private bool _loading = false;
        public Form_ConsolePreferences()
        {
            InitializeComponent();
            LoadValues();
        }

        /// <summary>
        /// Callers get OK only when new values were saved; unchanged values return Cancel.
        /// </summary>
        private void buttonOK_Click(object sender, EventArgs e)
        {
            if (!IsDirty())
            {
                // nothing has changed.  just close the dialog with the CANCEL option specified
                this.DialogResult = DialogResult.Cancel;
                return;
            }
            else
            {
                if (!IsValid()) // error messages are displayed in the IsValid method, so not needed here
                {
                    // None keeps the dialog open so the user can correct the value IsValid
                    // reported.
                    this.DialogResult = DialogResult.None;
                    return;
                }
            }
            
            SaveValues();
            this.DialogResult = DialogResult.OK;
        }

        private bool IsValid()
        {
            // Bounds are inclusive, so 1 and 9999 both pass.
            if (numLiveRefresh.Value < 1 || numLiveRefresh.Value > 9999)
            {
                Messaging.ShowError("The live refresh value must be between  1 and 9999 seconds.");
                return false;
            }
            if(numAlertLimit.Value < 1 || numAlertLimit.Value > 999999)
            {
                Messaging.ShowError("The maximum alerts value must be between 1 and 999999.");
                return false;
            }
            return true;
        }
        private bool IsDirty()
        {
            // Any one control that differs from its Globals value makes the dialog dirty.
            if(radioLiveRefresh.Checked != Globals.liveRefreshEnabled)
                return true;

            if(numLiveRefresh.Value != Globals.liveRefreshInterval)
                return true;

            if(numAlertLimit.Value != Globals.maximumAlertsDisplayed)
                return true;

            if(checkKeepServerState.Checked != Globals.keepServerState)
                return true;

            return false;
        }
        private void LoadValues()
        {
            _loading = true;
            // live update
            if(Globals.liveRefreshEnabled)
                this.radioLiveRefresh.Checked = true;
            else
                this.radioDontLiveRefresh.Checked = true;

            // server mode
            this.checkKeepServerState.Checked = Globals.keepServerState;

            // live refresh
            this.numLiveRefresh.Enabled = this.radioLiveRefresh.Checked;
            // A stored interval outside 1 to 9998 (for example 0) shows 15 instead, and an alert
            // limit outside 1 to 999998 shows 1500. IsDirty then sees a difference from Globals,
            // so OK saves the shown value.
            if( Globals.liveRefreshInterval > 0 && Globals.liveRefreshInterval < 9999)
                this.numLiveRefresh.Value = Globals.liveRefreshInterval;
            else
                this.numLiveRefresh.Value = 15;

            // alert view
            if (Globals.maximumAlertsDisplayed > 0 && Globals.maximumAlertsDisplayed < 999999)
                this.numAlertLimit.Value = Globals.maximumAlertsDisplayed;
            else
                this.numAlertLimit.Value = 1500;

            _loading = false;
        }
        private void SaveValues()
        {
            // Globals is updated first so the running console uses the new values, then the same
            // values are copied to the settings.
            Globals.liveRefreshEnabled = this.radioLiveRefresh.Checked;
            Globals.liveRefreshInterval = numLiveRefresh.Value;
            Globals.maximumAlertsDisplayed = numAlertLimit.Value;
            Globals.keepServerState = checkKeepServerState.Checked;

            Properties.Settings.Default.liveRefreshEnabled = Globals.liveRefreshEnabled;
            Properties.Settings.Default.liveRefreshInterval = Globals.liveRefreshInterval;
            Properties.Settings.Default.maximumAlertsDisplayed = Globals.maximumAlertsDisplayed;
            Properties.Settings.Default.keepServerState = Globals.keepServerState;
            // Writes the settings to storage so they load again on the next start.
            Properties.Settings.Default.Save();
        }
        
        private void radioLiveRefresh_CheckedChanged(object sender, EventArgs e)
        {
            // Skips the update while LoadValues is setting the radio buttons.
            if (_loading)
                return;

            numLiveRefresh.Enabled = this.radioLiveRefresh.Checked;
        }

        #region Help
        private void Form_HelpButtonClicked(object sender, CancelEventArgs e)
        {
            ShowHelp();
            // Cancelling the event stops the help button's default behaviour, since help was
            // already shown.
            e.Cancel = true;
        }

        private void Form_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            ShowHelp();
        }

        private void ShowHelp()
        {
            string helpPath = "SharePoint Diagnostic Manager Help\\Console options.htm";
            DocumentationHelper.ShowHelp(this, helpPath);
        }
        #endregion
    }
}
