using System;

namespace Melretro.SharePoint.DiagnosticManager.CoreServices.SharePoint
{
    /// <summary>
    /// What Gatherer.GetSiteData finds on a site's host: the computer's data plus its IIS, ASP.NET
    /// and SharePoint installation, with the time each step took.
    /// Written by the data helper so that Gatherer (and SPMonitoredServer.DiscoverServerConfiguration)
    /// compile; the service helper owns SharePoint/.
    /// </summary>
    public class SiteData : ComputerData
    {
        public string siteName;
        public string serverName;

        public bool IIS_hasValues;
        public bool IIS_gatherFailed;
        public bool IIS_installed;
        public string IIS_serviceState = "";
        public string IIS_version = "";
        public string IIS_errorMessage = "";
        public bool ASP_installed;
        public string ASP_version = "";

        public bool site_hasValues;
        public bool site_gatherFailed;
        public bool site_installed;
        public string site_product = "";
        public string site_version = "";
        public string site_build = "";

        public long ticksConnect;
        public long ticksGetIIS;

        public SiteData(string siteName, string serverName) : base(serverName)
        {
            this.siteName = siteName;
            this.serverName = serverName;
        }
    }
}
