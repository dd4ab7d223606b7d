using System;
using System.Collections.Generic;
using System.Security.Principal;
using System.Threading;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Jobs;

namespace Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers
{
    /// <summary>
    /// One entry of the access list: a Windows account or group by its SID, its kind, and what
    /// its members may do in the console. Stored as "SID,TokenType,AccessType".
    /// </summary>
    [Serializable]
    public class SecurityToken
    {
        public enum TokenTypes { Local, Domain, Group }
        public enum AccessTypes { Read, Write }

        public string Sid { get; set; }
        public TokenTypes TokenType { get; set; }
        public AccessTypes AccessType { get; set; }

        public static SecurityToken Parse(string entry)
        {
            string[] parts = entry.Split(',');
            return new SecurityToken
            {
                Sid = parts[0].Trim(),
                TokenType = parts.Length > 1 ? (TokenTypes)Enum.Parse(typeof(TokenTypes), parts[1], true) : TokenTypes.Domain,
                AccessType = parts.Length > 2 ? (AccessTypes)Enum.Parse(typeof(AccessTypes), parts[2], true) : AccessTypes.Read
            };
        }
    }

    /// <summary>
    /// Who may use the remote API. The access list is kept in the repository: the number of entries
    /// under CoreGlobals.Global_SecurityCount and the entries, separated by ';', under
    /// CoreGlobals.Global_SecuritySettings. An empty list lets every caller in.
    /// </summary>
    public static class Security
    {
        private static readonly object sync = new object();

        public static void LoadSecuritySettings(bool reload)
        {
            lock (sync)
            {
                if (CoreGlobals.securityInitialized && !reload)
                    return;
                int count = GroomDatabase.GetSPRepositoryInfo_intValWithDefault(CoreGlobals.Global_SecurityCount, 0);
                string settings = GroomDatabase.GetSPRepositoryInfo_stringValWithDefault(CoreGlobals.Global_SecuritySettings, "");
                List<SecurityToken> list = new List<SecurityToken>();
                foreach (string entry in settings.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    if (list.Count < count)
                        list.Add(SecurityToken.Parse(entry));
                }
                CoreGlobals.securityList = list;
                CoreGlobals.securityEnabled = list.Count > 0;
                CoreGlobals.securityInitialized = true;
            }
        }

        /// <summary>
        /// True when the access list is empty, or when the caller (the Windows identity the secure
        /// channel authenticated) or one of its groups is on it.
        /// </summary>
        public static bool DoesUserHaveAccess()
        {
            LoadSecuritySettings(false);
            if (!CoreGlobals.securityEnabled)
                return true;
            WindowsIdentity caller = Thread.CurrentPrincipal.Identity as WindowsIdentity;
            if (caller == null || !caller.IsAuthenticated || caller.User == null)
                return false;
            foreach (SecurityToken token in CoreGlobals.securityList)
            {
                if (string.Equals(token.Sid, caller.User.Value, StringComparison.OrdinalIgnoreCase))
                    return true;
                if (caller.Groups != null)
                {
                    foreach (IdentityReference group in caller.Groups)
                    {
                        if (string.Equals(token.Sid, group.Value, StringComparison.OrdinalIgnoreCase))
                            return true;
                    }
                }
            }
            return false;
        }
    }
}
