using System;
using System.Collections.Generic;
using BBS.TracerX;

namespace Melretro.SharePoint.DiagnosticManager.CoreServices.Objects
{
    /// <summary>
    /// The alert response rules, loaded once from the repository, that decide which notifications
    /// (e-mail, event log, SNMP) an alert gets.
    /// </summary>
    public class AlertResponseCache
    {
        private static Logger logX = Logger.GetLogger("Melretro.SharePoint.DiagnosticManager.CoreServices.AlertResponseCache");
        private static readonly object sync = new object();
        private static AlertResponseCache instance;

        private List<SPAlertResponse> responses = new List<SPAlertResponse>();
        private bool loaded;

        private AlertResponseCache()
        {
        }

        /// <summary>
        /// The cache, loaded on first use; a failed load is logged and tried again on the next use.
        /// </summary>
        public static AlertResponseCache Instance
        {
            get
            {
                lock (sync)
                {
                    if (instance == null)
                        instance = new AlertResponseCache();
                    if (!instance.loaded)
                    {
                        try
                        {
                            instance.Reload();
                        }
                        catch (Exception e)
                        {
                            logX.Error("Loading the alert responses from the repository failed: " + e.Message);
                        }
                    }
                    return instance;
                }
            }
        }

        /// <summary>Reads the rules and their children from the repository again.</summary>
        public void Reload()
        {
            List<SPAlertResponse> list = SPAlertResponse.GetSPAlertResponse();
            lock (sync)
            {
                responses = list;
                loaded = true;
            }
        }

        /// <summary>
        /// Clears the alert's notification flags and lets every matching rule set them again;
        /// the recipients of all matching e-mail rules are joined. True if any rule matched.
        /// </summary>
        public bool RequiresNotification(SPAlert alert)
        {
            alert.RequiresNotification = false;
            alert.RequiresEMail = false;
            alert.RequiresELog = false;
            alert.RequiresSNMP = false;
            alert.RequiresEMailAddrs = null;

            bool matched = false;
            foreach (SPAlertResponse response in responses)
            {
                if (response.MatchesAlert(alert))
                    matched = true;
            }
            return matched;
        }
    }
}
