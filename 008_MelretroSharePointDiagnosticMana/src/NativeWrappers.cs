/*
 * Grays or re-enables the Close command in a window's system menu, which controls the title-bar
 * close button, through a single stateless helper.
 */
using System;

namespace Melretro.SharePoint.DiagnosticManager.ManagementConsole
{
    internal static class NativeWrappers
    {
        internal static void UpdateWindowCloseMenu(IntPtr hWnd, bool enabled)
        {
            // Passing false to GetSystemMenu returns the window's current menu instead of
            // resetting it, and MF_BYCOMMAND makes SC_CLOSE identify the item by command ID.
            IntPtr hmenu = NativeMethods.GetSystemMenu(hWnd, false);
            if (enabled == false)
            {
                NativeMethods.EnableMenuItem(hmenu, NativeConstants.SC_CLOSE, NativeConstants.MF_BYCOMMAND | NativeConstants.MF_GRAYED);
            }
            else
            {
                NativeMethods.EnableMenuItem(hmenu, NativeConstants.SC_CLOSE, NativeConstants.MF_BYCOMMAND | NativeConstants.MF_ENABLED);
            }
        }
    }
}
