/*
 * Opens help for the console. ShowHelp and ShowWebMetrics first try web help through
 * WebHelpLauncher and bring its window to the front on success; if that fails, they open a
 * compiled .chm file from the application base directory. The .chm paths catch any exception and
 * report it through Messaging.ShowError instead of throwing. Search, index and contents go
 * straight to the main .chm file.
 */
using System;
using System.Windows.Forms;
using Melretro.WebHelp;

namespace Melretro.SharePoint.DiagnosticManager.ManagementConsole
{
    public static class DocumentationHelper
    {
        public static void ShowHelp(Control control, string topic)
        {
            // A null topic becomes empty so that the launcher and the .chm fallback both get a
            // non-null string.
            if (string.IsNullOrEmpty(topic))
            {
                topic = string.Empty;
            }
            IntPtr hWnd;
            bool success = false;
            // The finally block restores the cursor even if the launcher throws; there is no
            // catch, so such an exception still propagates and the .chm fallback is not reached.
            try
            {
                if (control != null)
                {
                    control.Cursor = Cursors.WaitCursor;
                }
                success = WebHelpLauncher.TryShowWebHelp(topic, out hWnd);
            }
            finally
            {
                if (control != null)
                {
                    control.Cursor = Cursors.Default;
                }
            }
            if (success)
            {
                // hWnd is used only when the launcher reported success.
                NativeMethods.SetForegroundWindow(hWnd);
            }
            else
            { // fallback to old chm
                ShowHelpChm(control, topic);
            }
        }

        public static void ShowHelpChm(Control control, string topic)
        {
            string helpFile = AppDomain.CurrentDomain.BaseDirectory + "Melretro SharePoint diagnostic manager Help.chm";
            try
            {
                Help.ShowHelp(control, helpFile, HelpNavigator.Topic, topic);
            }
            catch (Exception ex)
            {
                // The message includes the full path that was tried.
                Messaging.ShowError("Unable to show the help file " + helpFile + ".  Reason: " + ex.Message, "Error Finding Help");
            }
        }

        public static void ShowWebMetrics(Control control, string topic)
        {
            if (string.IsNullOrEmpty(topic))
            {
                topic = string.Empty;
            }
            IntPtr hWnd;
            bool success = false;
            try
            {
                if (control != null)
                {
                    control.Cursor = Cursors.WaitCursor;
                }

                // The launcher overload used here takes the path of this ini file in addition to
                // the topic.
                string iniFile = AppDomain.CurrentDomain.BaseDirectory + "WebMetrics.ini";

                // Reads WebMetrics.ini from the application directory. On failure this falls back
                // to the metrics help file with the same topic.
                success = WebHelpLauncher.TryShowWebHelp(iniFile, topic, out hWnd);
            }
            finally
            {
                if (control != null)
                {
                    control.Cursor = Cursors.Default;
                }
            }
            if (success)
            {
                NativeMethods.SetForegroundWindow(hWnd);
            }
            else
            { // fallback to old chm
                // The metrics fallback opens SPDMMetrics.chm, not the main help file.
                ShowMetricsChm(control, topic);
            }
        }

        public static void ShowMetricsChm(Control control, string topic)
        {
            string helpFile = AppDomain.CurrentDomain.BaseDirectory + "SPDMMetrics.chm";
            try
            {
                Help.ShowHelp(control, helpFile, HelpNavigator.Topic, topic);
            }
            catch (Exception ex)
            {
                Messaging.ShowError("Unable to show the help file " + helpFile + ".  Reason: " + ex.Message, "Error Finding Help");
            }
        }

        public static void ShowHelpSearch(Control control)
        {
            ShowHelp(control, HelpNavigator.Find);
        }

        public static void ShowHelpIndex(Control control)
        {
            ShowHelp(control, HelpNavigator.Index);
        }

        public static void ShowHelpContents(Control control)
        {
            ShowHelp(control, HelpNavigator.TableOfContents);
        }

        /// <summary>
        /// Shared by search, index and contents; the navigator picks the page, so the topic
        /// parameter is empty.
        /// </summary>
        private static void ShowHelp(Control control, HelpNavigator helpNavigator)
        {
            string helpFile = AppDomain.CurrentDomain.BaseDirectory + "Melretro SharePoint diagnostic manager Help.chm";
            try
            {
                Help.ShowHelp(control, helpFile, helpNavigator, "");
            }
            catch (Exception ex)
            {
                Messaging.ShowError("Unable to show the help search.  Reason: " + ex.Message, "Error Finding Help");
            }
        }
    }
}
