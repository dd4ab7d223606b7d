using System;
using System.Runtime.InteropServices;

namespace Melretro.SharePoint.DiagnosticManager.ManagementConsole
{
    /// <summary>The Windows API functions the console calls.</summary>
    internal static class NativeMethods
    {
        [DllImport("user32.dll")]
        internal static extern IntPtr GetSystemMenu(IntPtr hWnd, bool bRevert);

        [DllImport("user32.dll")]
        internal static extern bool EnableMenuItem(IntPtr hMenu, uint uIDEnableItem, uint uEnable);

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool SetForegroundWindow(IntPtr hWnd);
    }

    /// <summary>The Windows API constants the console passes.</summary>
    internal static class NativeConstants
    {
        internal const uint SC_CLOSE = 0xF060;
        internal const uint MF_BYCOMMAND = 0x0000;
        internal const uint MF_ENABLED = 0x0000;
        internal const uint MF_GRAYED = 0x0001;
    }

    /// <summary>The window messages and notification codes the list views handle.</summary>
    internal static class SystemEnums
    {
        internal enum Message
        {
            WM_NOTIFY = 0x004E,
            WM_PAINT = 0x000F,
            WM_REFLECT = 0x2000
        }

        internal enum NMCode
        {
            NM_CUSTOMDRAW = -12
        }
    }

    /// <summary>Formatting shared by the console's views.</summary>
    public static class Helpers
    {
        /// <summary>A render time given in seconds: "250 ms" below a second, else "1.25 sec".</summary>
        public static string GetRenderTimeString(float seconds)
        {
            if (seconds < 1)
                return string.Format("{0:0} ms", seconds * 1000);
            return string.Format("{0:0.00} sec", seconds);
        }
    }
}
