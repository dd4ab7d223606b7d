/*
 * Subclasses add their rows in their constructors through AddText, AddPort and AddCheck, before
 * Load fires, so the controls exist when LoadOptions fills the shared dictionary and calls
 * ShowOptions. OK turns the controls back into entries through ReadOptions and sends them to the
 * service, and only a successful send closes the dialog. Test sends the same entries through
 * SendTest without saving them. Each subclass maps its controls to its own CoreGlobals keys, both
 * when reading and when writing.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Melretro.SharePoint.DiagnosticManager.CoreServices;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Objects;
using Melretro.SharePoint.DiagnosticManager.ManagementConsole.ServerAPI;

namespace Melretro.SharePoint.DiagnosticManager.ManagementConsole
{
    /// <summary>
    /// A dialog of repository options the collection service notifies with: they are read from the
    /// service when it opens and sent back on OK; Test has the service send a test notification
    /// with the values shown. A refusal is shown and leaves the dialog open.
    /// </summary>
    public abstract class Form_NotificationOptions : Form
    {
        /// <summary>
        /// Holds the dictionary LoadOptions fills; subclasses read values from it in ShowOptions
        /// and build the entries to send with it in ReadOptions.
        /// </summary>
        protected readonly RepositoryHelpers options = new RepositoryHelpers();
        /// <summary>
        /// Two columns, so each label and control pair added by AddRow becomes one row, in the
        /// order of the calls; the first column is 150 pixels and the second takes the rest.
        /// </summary>
        private readonly TableLayoutPanel table = new TableLayoutPanel { Dock = DockStyle.Top, AutoSize = true, ColumnCount = 2, Padding = new Padding(8) };

        protected Form_NotificationOptions(string title)
        {
            Text = title;
            ClientSize = new Size(480, 330);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimizeBox = MaximizeBox = ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            table.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 150));
            table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));

            // Right-to-left flow puts the first control added at the right edge, so the buttons
            // read Test, OK, Cancel from left to right.
            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 36, FlowDirection = FlowDirection.RightToLeft };
            // Only Cancel closes the dialog by itself; OK has no DialogResult and closes only when
            // Save sets one.
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            Button ok = new Button { Text = "OK" };
            Button test = new Button { Text = "Test", AutoSize = true };
            ok.Click += (s, e) => Save();
            test.Click += (s, e) => Test();
            buttons.Controls.AddRange(new Control[] { cancel, ok, test });
            Controls.Add(table);
            Controls.Add(buttons);
            CancelButton = cancel;
            // Runs after the subclass constructor has added its rows, so ShowOptions can fill
            // controls that already exist.
            Load += (s, e) => LoadOptions();
        }

        /// <summary>Shows the options read into the dictionary.</summary>
        protected abstract void ShowOptions();

        /// <summary>The options as shown, in the form the service stores them.</summary>
        protected abstract List<SPRepositoryInfo> ReadOptions();

        /// <summary>Has the service send a test notification with the options given.</summary>
        protected abstract void SendTest(List<SPRepositoryInfo> shown);

        protected TextBox AddText(string label)
        {
            TextBox text = new TextBox { Dock = DockStyle.Fill };
            AddRow(label, text);
            return text;
        }

        protected NumericUpDown AddPort(string label)
        {
            // Setting Value outside 1 to 65535 throws, which is why each ShowOptions replaces an
            // out-of-range stored port with a default before assigning it.
            NumericUpDown port = new NumericUpDown { Minimum = 1, Maximum = 65535, Width = 80 };
            AddRow(label, port);
            return port;
        }

        protected CheckBox AddCheck(string text)
        {
            CheckBox check = new CheckBox { Text = text, AutoSize = true };
            // The empty label keeps the check box in the second column with the other inputs.
            AddRow("", check);
            return check;
        }

        private void AddRow(string label, Control control)
        {
            table.Controls.Add(new Label { Text = label, AutoSize = true, Anchor = AnchorStyles.Left });
            table.Controls.Add(control);
        }

        private void LoadOptions()
        {
            try
            {
                // If reading fails, the error is shown and the controls keep their initial values;
                // the dialog stays open.
                options.LoadDictionary(API.RemoteControl.GetSPRepositoryInfo());
                ShowOptions();
            }
            catch (Exception ex)
            {
                Messaging.ShowError(this, "Unable to read the settings from the collection service.\r\n\r\nError: " + ex.Message);
            }
        }

        private void Save()
        {
            try
            {
                // ReadOptions runs inside the try, so an error while building the entries is
                // reported the same way as a refusal from the service.
                API.RemoteControl.UpdateSPRepositoryInfo(ReadOptions());
                // Assigning DialogResult closes the modal dialog, and it happens only after the
                // service accepted the update; on an exception the dialog stays open with the
                // values as typed.
                DialogResult = DialogResult.OK;
            }
            catch (Exception ex)
            {
                Messaging.ShowError(this, "Unable to save the settings.\r\n\r\nError: " + ex.Message);
            }
        }

        private void Test()
        {
            try
            {
                // The service call blocks the UI thread; the finally block puts the cursor back
                // even when the test fails.
                Cursor = Cursors.WaitCursor;
                // Sends the values as currently shown, which may not be saved yet; nothing is
                // stored by a test.
                SendTest(ReadOptions());
                MessageBox.Show(this, "The collection service sent the test notification.", Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (Exception ex)
            {
                Messaging.ShowError(this, "Unable to send the test notification.\r\n\r\nError: " + ex.Message);
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }
    }

    /// <summary>The mail server and addresses the service sends alert e-mails with; the password is stored encrypted.</summary>
    public class Form_EMailOptions : Form_NotificationOptions
    {
        private readonly TextBox textServer, textUser, textPassword, textFrom, textReplyTo, textTo, textCC, textFooter;
        private readonly NumericUpDown numPort;
        private readonly CheckBox checkSSL;

        public Form_EMailOptions() : base("E-mail Settings")
        {
            textServer = AddText("SMTP server:");
            numPort = AddPort("Port:");
            checkSSL = AddCheck("Use SSL");
            textUser = AddText("User name:");
            textPassword = AddText("Password:");
            // Masks the password, which ShowOptions fills with the decrypted stored value.
            textPassword.UseSystemPasswordChar = true;
            textFrom = AddText("From address:");
            textReplyTo = AddText("Reply-to address:");
            textTo = AddText("To (test e-mail):");
            textCC = AddText("CC:");
            textFooter = AddText("Footer:");
        }

        protected override void ShowOptions()
        {
            textServer.Text = options.GetStringFromDictionary(CoreGlobals.EMail_SMTPServerName);
            int port = options.GetIntFromDictionary(CoreGlobals.EMail_SMTPPortNumber);
            // A missing or invalid stored port falls back to 25: a stored 0 shows 25, while 587
            // shows 587.
            numPort.Value = port > 0 && port <= 65535 ? port : 25;
            checkSSL.Checked = options.GetBoolFromDictionary(CoreGlobals.EMail_UseSSL);
            textUser.Text = options.GetStringFromDictionary(CoreGlobals.EMail_UserName);
            textPassword.Text = options.GetDecryptedPasswordFromDictionary(CoreGlobals.EMail_Password);
            textFrom.Text = options.GetStringFromDictionary(CoreGlobals.EMail_FromAddr);
            textReplyTo.Text = options.GetStringFromDictionary(CoreGlobals.EMail_ReplyToAddr);
            textTo.Text = options.GetStringFromDictionary(CoreGlobals.EMail_ToList);
            textCC.Text = options.GetStringFromDictionary(CoreGlobals.EMail_CCList);
            textFooter.Text = options.GetStringFromDictionary(CoreGlobals.EMail_Footer);
        }

        protected override List<SPRepositoryInfo> ReadOptions()
        {
            // Text values are trimmed, except the password and the footer, which are sent exactly
            // as typed so their spaces are kept.
            return new List<SPRepositoryInfo>
            {
                options.CreateRepositoryInfo(CoreGlobals.EMail_SMTPServerName, textServer.Text.Trim()),
                options.CreateRepositoryInfo(CoreGlobals.EMail_SMTPPortNumber, (int)numPort.Value),
                options.CreateRepositoryInfo(CoreGlobals.EMail_UseSSL, checkSSL.Checked),
                options.CreateRepositoryInfo(CoreGlobals.EMail_UserName, textUser.Text.Trim()),
                options.CreateRepositoryInfo_Password(CoreGlobals.EMail_Password, textPassword.Text),
                options.CreateRepositoryInfo(CoreGlobals.EMail_FromAddr, textFrom.Text.Trim()),
                options.CreateRepositoryInfo(CoreGlobals.EMail_ReplyToAddr, textReplyTo.Text.Trim()),
                options.CreateRepositoryInfo(CoreGlobals.EMail_ToList, textTo.Text.Trim()),
                options.CreateRepositoryInfo(CoreGlobals.EMail_CCList, textCC.Text.Trim()),
                options.CreateRepositoryInfo(CoreGlobals.EMail_Footer, textFooter.Text)
            };
        }

        protected override void SendTest(List<SPRepositoryInfo> shown)
        {
            API.RemoteControl.SendTestEMail(shown);
        }
    }

    /// <summary>The receiver the service sends alerts to as SNMP traps.</summary>
    public class Form_SnmpOptions : Form_NotificationOptions
    {
        private readonly TextBox textServer, textCommunity;
        private readonly NumericUpDown numPort;

        public Form_SnmpOptions() : base("SNMP Settings")
        {
            // Overrides the base size of 480 by 330, because this dialog has only three rows.
            ClientSize = new Size(480, 140);
            textServer = AddText("Trap receiver:");
            numPort = AddPort("Port:");
            textCommunity = AddText("Community:");
        }

        protected override void ShowOptions()
        {
            textServer.Text = options.GetStringFromDictionary(CoreGlobals.SNMP_ServerName);
            int port = options.GetIntFromDictionary(CoreGlobals.SNMP_PortNumber);
            // Same fallback as the e-mail port, with 162 as the default: a stored 0 or 70000 shows
            // 162.
            numPort.Value = port > 0 && port <= 65535 ? port : 162;
            textCommunity.Text = options.GetStringFromDictionary(CoreGlobals.SNMP_Community);
        }

        protected override List<SPRepositoryInfo> ReadOptions()
        {
            return new List<SPRepositoryInfo>
            {
                options.CreateRepositoryInfo(CoreGlobals.SNMP_ServerName, textServer.Text.Trim()),
                options.CreateRepositoryInfo(CoreGlobals.SNMP_PortNumber, (int)numPort.Value),
                options.CreateRepositoryInfo(CoreGlobals.SNMP_Community, textCommunity.Text.Trim())
            };
        }

        protected override void SendTest(List<SPRepositoryInfo> shown)
        {
            API.RemoteControl.SendTestSNMP(shown);
        }
    }
}
