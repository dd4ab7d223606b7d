using System;
using System.Collections.Generic;

namespace Melretro.SharePoint.DiagnosticManager.CoreServices.SQL
{
    /// <summary>
    /// Installs and upgrades the repository's tables, procedures and functions, and hands out
    /// the named queries the jobs run against the monitored servers.
    /// </summary>
    public class DatabaseSchema
    {
        public Dictionary<string, TableActions> VerifyInstallSchema()
        {
            return new Dictionary<string, TableActions>();
        }

        public string GetQuery(string name)
        {
            throw new ArgumentException("Unknown query: " + name);
        }
    }
}
