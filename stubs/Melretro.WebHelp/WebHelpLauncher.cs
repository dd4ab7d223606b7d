// Stand-in for the Melretro web help launcher, which no package registry serves. It opens a help
// topic in the web browser: the address comes from an ini file beside the program whose ONLINE key
// is a URL template with {version} and {topic} placeholders, filled from its VERSION key and the topic.
using System;
using System.Diagnostics;
using System.IO;

namespace Melretro.WebHelp
{
    public static class WebHelpLauncher
    {
        /// <summary>The ini file read when the caller names none.</summary>
        public const string DefaultIniFile = "WebHelp.ini";

        public static bool TryShowWebHelp(string topic, out IntPtr hWnd)
        {
            return TryShowWebHelp(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, DefaultIniFile), topic, out hWnd);
        }

        /// <summary>
        /// Opens the topic's page; false when the ini file is missing or lacks ONLINE, or the
        /// browser cannot be started. hWnd is the browser's main window when it has one.
        /// </summary>
        public static bool TryShowWebHelp(string iniFile, string topic, out IntPtr hWnd)
        {
            hWnd = IntPtr.Zero;
            string url = GetTopicUrl(iniFile, topic);
            if (url == null)
                return false;
            try
            {
                using (Process browser = Process.Start(new ProcessStartInfo(url) { UseShellExecute = true }))
                {
                    if (browser != null)
                        hWnd = browser.MainWindowHandle;
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>The topic's address from the ini file's template, or null without one.</summary>
        public static string GetTopicUrl(string iniFile, string topic)
        {
            if (!File.Exists(iniFile))
                return null;
            string online = null, version = "";
            foreach (string line in File.ReadAllLines(iniFile))
            {
                int equals = line.IndexOf('=');
                if (equals < 0)
                    continue;
                string key = line.Substring(0, equals).Trim();
                string value = line.Substring(equals + 1).Trim();
                if (key.Equals("ONLINE", StringComparison.OrdinalIgnoreCase))
                    online = value.Split('|')[0];
                else if (key.Equals("VERSION", StringComparison.OrdinalIgnoreCase))
                    version = value;
            }
            if (string.IsNullOrEmpty(online))
                return null;
            string path = (topic ?? "").Replace('\\', '/');
            return online.Replace("{version}", version).Replace("{topic}", Uri.EscapeUriString(path));
        }
    }
}
