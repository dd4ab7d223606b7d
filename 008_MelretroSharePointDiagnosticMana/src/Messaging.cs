/*
 * Shows the console's message boxes, each with an OK button and an error or warning icon, and
 * writes the same text to Globals.TraceLog first when that log is set. Every public error overload
 * passes through the private one, which fills in the default caption or leaves the owner empty.
 * ShowException joins a whole exception chain into one error text.
 */
using System;
using System.Windows.Forms;

namespace Melretro.SharePoint.DiagnosticManager.ManagementConsole
{
    /// <summary>
    /// The console's message boxes. Each message is also written to the trace log.
    /// </summary>
    public static class Messaging
    {
        public const string Caption = "Melretro SharePoint diagnostic manager";

        public static void ShowError(string text)
        {
            ShowError(null, text, Caption);
        }

        public static void ShowError(string text, string caption)
        {
            ShowError(null, text, caption);
        }

        public static void ShowError(IWin32Window owner, string text)
        {
            ShowError(owner, text, Caption);
        }

        private static void ShowError(IWin32Window owner, string text, string caption)
        {
            // When Globals.TraceLog is null, only the box is shown.
            if (Globals.TraceLog != null)
                Globals.TraceLog.Error(text);
            MessageBox.Show(owner, text, caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        public static void ShowWarning(string text)
        {
            if (Globals.TraceLog != null)
                Globals.TraceLog.Warn(text);
            MessageBox.Show(text, Caption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        /// <summary>Shows the text followed by the exception's messages, inner ones included.</summary>
        public static void ShowException(string text, Exception ex)
        {
            string message = text;
            // For the text "Save failed" and an exception with one inner exception, the message is
            // the text, a blank line, the outer message, a blank line, then the inner message. A
            // null ex leaves the text as it is.
            for (Exception e = ex; e != null; e = e.InnerException)
                message += "\r\n\r\n" + e.Message;
            ShowError(null, message, Caption);
        }
    }
}
