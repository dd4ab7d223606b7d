/*
 * Hosts an AlertThresholds editor in a modal dialog. The OK button has no DialogResult of its own,
 * so it closes the dialog only once ValidateEditor passes and SaveChanges returns true. A
 * validation message keeps the dialog open, and so does a failed save. Cancel closes without
 * saving, and Help opens the given help topic.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Melretro.SharePoint.DiagnosticManager.ManagementConsole
{
    /// <summary>
    /// The dialog around a threshold editor: OK saves the editor's changes and closes it only when
    /// they were saved; Cancel drops them.
    /// </summary>
    public class Form_AlertThresholds : Form
    {
        private readonly AlertThresholds thresholds;

        public Form_AlertThresholds(string title, AlertThresholds editor, string helpTopic)
        {
            thresholds = editor;
            Text = title;
            ClientSize = new Size(720, 520);
            MinimizeBox = ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;

            // Right-to-left flow puts Cancel at the right edge, with OK and Help to its left.
            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            Button ok = new Button { Text = "OK" };
            Button help = new Button { Text = "Help" };
            ok.Click += (s, e) =>
            {
                string message;
                if (!thresholds.ValidateEditor(out message))
                    Messaging.ShowError(this, message);
                else if (thresholds.SaveChanges())
                    DialogResult = DialogResult.OK;
            };
            help.Click += (s, e) => DocumentationHelper.ShowHelp(this, helpTopic);
            buttons.Controls.AddRange(new Control[] { cancel, ok, help });
            // The editor is added before the button row, so the row docks to the bottom first and
            // the editor fills the rest.
            editor.Dock = DockStyle.Fill;
            Controls.Add(editor);
            Controls.Add(buttons);
            CancelButton = cancel;
        }

        /// <summary>Shows the editor in the dialog; OK when changes were saved.</summary>
        public static DialogResult Edit(IWin32Window owner, string title, AlertThresholds editor, string helpTopic)
        {
            // Disposing the form also disposes the editor as one of its child controls, so each
            // call needs a fresh editor.
            using (Form_AlertThresholds form = new Form_AlertThresholds(title, editor, helpTopic))
                return form.ShowDialog(owner);
        }
    }
}
