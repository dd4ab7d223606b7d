/*
 * Returns either the process's own identity or a Windows identity built from a logon of a named
 * account. The identity is only created and returned here; impersonating it is up to the caller.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Security.Principal;

namespace Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers
{
    public static class AuthenticationHelper
    {
        private const int LOGON32_LOGON_NEW_CREDENTIALS = 9;
        private const int LOGON32_PROVIDER_WINNT50 = 3;

        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern bool LogonUser(string user, string domain, string password, int logonType, int logonProvider, out IntPtr token);

        [DllImport("kernel32.dll")]
        private static extern bool CloseHandle(IntPtr handle);

        /// <summary>
        /// The identity of the running process when no user is given; otherwise a logon of
        /// DOMAIN\user with the password, whose network access (SQL Server, WMI) uses those
        /// credentials.
        /// </summary>
        public static WindowsIdentity GetCurrentIdentity(string userName, string password)
        {
            // With no user name, the password is ignored.
            if (string.IsNullOrEmpty(userName))
                return WindowsIdentity.GetCurrent();

            // "." makes LogonUser check the local account database when the name has no "DOMAIN\"
            // prefix. For example, "CORP\svc" splits into domain "CORP" and user "svc".
            string domain = ".";
            int slash = userName.IndexOf('\\');
            if (slash >= 0)
            {
                domain = userName.Substring(0, slash);
                userName = userName.Substring(slash + 1);
            }
            IntPtr token;
            // A NEW_CREDENTIALS logon keeps the caller's local identity and uses the given
            // credentials only for outbound network connections. That logon type needs the WINNT50
            // provider.
            if (!LogonUser(userName, domain, password, LOGON32_LOGON_NEW_CREDENTIALS, LOGON32_PROVIDER_WINNT50, out token))
                throw new Win32Exception(Marshal.GetLastWin32Error());
            try
            {
                return new WindowsIdentity(token);
            }
            finally
            {
                // The WindowsIdentity constructor duplicates the token, so the handle from
                // LogonUser is closed here whether or not construction succeeded.
                CloseHandle(token);
            }
        }
    }
}
