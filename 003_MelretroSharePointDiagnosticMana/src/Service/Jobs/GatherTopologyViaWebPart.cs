/*
 * Discovers the servers of a monitored SharePoint farm and saves them. SubJobPerform loads the
 * farm record and reads the Central Administration URL from the registry of the farm's topology
 * server. It then fetches a topology XML document from that URL and turns each SPServer element
 * into a server record, filled with hardware and OS data gathered from that machine. Each server
 * is saved to the repository and given initial threshold records, and the license check runs after
 * the loop. Both registry lookups try the 14.0 key first and fall back to the 12.0 key only when
 * the first read returns null.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Xml;
using System.Web.Services;

using Melretro.SharePoint.DiagnosticManager.CoreServices.Objects;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers;
using Melretro.SharePoint.DiagnosticManager.CoreServices.SharePoint;

namespace Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Jobs
{
    public class GatherTopologyViaWebPart : JobParent
    {
        #region Private constants

        /// <summary>
        /// Key paths that hold the CentralAdministrationURL value; GetSharePointAdminURL reads the
        /// 2010 path before the 2007 path.
        /// </summary>
        private const string REG_SP2007ADMINURL =
            @"SOFTWARE\Microsoft\Shared Tools\Web Server Extensions\12.0\WSS";
        private const string REG_SP2010ADMINURL =
            @"SOFTWARE\Microsoft\Shared Tools\Web Server Extensions\14.0\WSS";
        /// <summary>
        /// Key paths that hold the "Id" value read by GetSharePointGUID, searched in the same order
        /// as the URL keys.
        /// </summary>
        private const string REG_SP2007GUID =
            @"SOFTWARE\Microsoft\Shared Tools\Web Server Extensions\12.0\Secure\ConfigDB";
        private const string REG_SP2010GUID =
            @"SOFTWARE\Microsoft\Shared Tools\Web Server Extensions\14.0\Secure\ConfigDB";

        private static BBS.TracerX.Logger logX = BBS.TracerX.Logger.GetLogger("Melretro.SharePoint.DiagnosticManager.CoreServices");

        #endregion

        #region Constructor
        public GatherTopologyViaWebPart(int SPFarmID)
            : base(SPFarmID)
        {
            // Uses the same name string as DefaultJobSchedule, so a schedule record and a running
            // job can be matched by name.
            _JobName = GatherTopologyViaWebPart.JobName();
        }
        #endregion


        #region Public methods

        public static string JobName()
        {
            return "Gather Topology Via WebPart";
        }

        public static SPMonitorConfig DefaultJobSchedule()
        {
            SPMonitorConfig config = new SPMonitorConfig();
            config.JobName = GatherTopologyViaWebPart.JobName();
            // The schedule is created disabled, so topology gathering runs only after it is
            // switched on.
            config.Active = false;
            //default is gather topology once 24 hours
            config.RunEvery = 1440; //Default to 24 Hours
            return config;
        }

        /// <summary>
        /// If anything throws, the catch below logs it and the job returns normally. A failure
        /// while saving one server therefore stops the loop for the remaining servers and skips the
        /// license check.
        /// </summary>
        public override void SubJobPerform()
        {
            using (logX.InfoCall())
            {
                try
                {
                    timestampConfigDatabase();
                    SPMonitoredFarm mf = RepositoryHelper.GetSPMonitoredFarm_byID(_SPFarmID);
                    // An inactive farm returns before any registry or web request is made, and the
                    // license check is not run either.
                    if (!mf.Active)
                    {
                        logX.DebugFormat("Farm ID {0} Name {1} is not active.  Skipping collection.", mf.SPFarmID, mf.FarmName);
                        return;
                    }
                    // Null is passed as the credentials, so the registry read is made without an
                    // impersonation token whatever host is named.
                    List<SPMonitoredServer> spMonitoredServerList = GetServersFromWebPart(mf.TopoServerName, null);

                    logX.InfoFormat("Looping through {0} servers in the local SPFarm.", spMonitoredServerList.Count);
                    foreach (SPMonitoredServer localMonitoredSPServer in spMonitoredServerList)
                        {
                            logX.InfoFormat("Getting info about server: {0}", localMonitoredSPServer.ServerName);

                            // The farm ID is assigned here because QueryServerListURL leaves it
                            // unset on the records it builds.
                            localMonitoredSPServer.SPFarmID = mf.SPFarmID;
                            RepositoryHelper.AddSPMonitoredServer(localMonitoredSPServer);

                            //Since we might have new servers, create thresholds records for them so
                            //the user can update the values from the factory defaults
                            Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Jobs.GatherTopology.CreateInitialThresholdRecords(localMonitoredSPServer.SPServerID);
                        }

                    License.LicenseHelper.CheckLicense(true);
                }
                catch (Exception x)
                {
                    // Only the exception message is logged, and the exception does not propagate
                    // to the caller.
                    logX.ErrorFormat("Error caught gathering topology: " + x.Message);
                }
            }
        }

        /// <summary>
        /// If either step fails, its exception carries that step's own wrapping message.
        /// </summary>
        public static List<SPMonitoredServer> GetServersFromWebPart(string hostname, AuthToken registryReadCredentials)
        {
            string adminURL = GetSharePointAdminURL(hostname, registryReadCredentials);
            return QueryServerListURL(adminURL);
        }

        /// <summary>
        /// If both registry reads return null, null is returned, and GetServersFromWebPart passes
        /// that null URL on to QueryServerListURL.
        /// </summary>
        public static string GetSharePointAdminURL(string hostname, AuthToken impersonationCredentials)
        {
            try
            {
                string adminurl;

                // The comparison ignores case, so "LOCALHOST", "localhost" and "." all count as
                // the local machine, and their credentials are replaced by null.
                bool localMachine =
                    hostname.Equals(System.Environment.MachineName, StringComparison.OrdinalIgnoreCase) ||
                    hostname.Equals("localhost", StringComparison.OrdinalIgnoreCase) ||
                    hostname.Equals(".", StringComparison.OrdinalIgnoreCase);
                if (localMachine)
                    impersonationCredentials = null;

                adminurl = WmiHelpers.GetRegistryStringValue(hostname, Microsoft.Win32.RegistryHive.LocalMachine,
                    REG_SP2010ADMINURL, "CentralAdministrationURL", impersonationCredentials);
                // The 12.0 key is read only when the 14.0 read yields null. An exception from the
                // first read goes straight to the catch and skips this fallback.
                if (adminurl == null)
                    adminurl = WmiHelpers.GetRegistryStringValue(hostname, Microsoft.Win32.RegistryHive.LocalMachine,
                        REG_SP2007ADMINURL, "CentralAdministrationURL", impersonationCredentials);

                return adminurl;
            }
            catch (Exception ex)
            {
                // Every failure, including ones from the fallback read, is rethrown with this
                // generic message, and the original is kept as the inner exception.
                throw new Exception("Unable to retrieve the URL." +
                    "  The SharePoint server may be unavailable or the credentials supplied may be incorrect or may not have access to the SharePoint server." +
                    "  This problem can also happen if a firewall is enabled on the SharePoint server.", ex);
            }
        }

        /// <summary>
        /// Follows the same local-host and key-fallback steps as GetSharePointAdminURL, but reads
        /// the "Id" value under the Secure\ConfigDB keys.
        /// </summary>
        public static string GetSharePointGUID(string hostname, AuthToken impersonationCredentials)
        {
            try
            {
                string guid;

                bool localMachine =
                    hostname.Equals(System.Environment.MachineName, StringComparison.OrdinalIgnoreCase) ||
                    hostname.Equals("localhost", StringComparison.OrdinalIgnoreCase) ||
                    hostname.Equals(".", StringComparison.OrdinalIgnoreCase);
                if (localMachine)
                    impersonationCredentials = null;

                guid = WmiHelpers.GetRegistryStringValue(hostname, Microsoft.Win32.RegistryHive.LocalMachine,
                    REG_SP2010GUID, "Id", impersonationCredentials);
                if (guid == null)
                    guid = WmiHelpers.GetRegistryStringValue(hostname, Microsoft.Win32.RegistryHive.LocalMachine,
                        REG_SP2007GUID, "Id", impersonationCredentials);

                return guid;
            }
            catch (Exception ex)
            {
                throw new Exception("Unable to retrieve the GUID." +
                    "  The SharePoint server may be unavailable or the credentials supplied may be incorrect or may not have access to the SharePoint server." +
                    "  This problem can also happen if a firewall is enabled on the SharePoint server.", ex);
            }
        }
        #endregion


        #region Private methods

        /// <summary>
        /// A per-server gather failure is only logged, so that server is still returned with its
        /// name and role flags but no hardware fields. A bad or missing topology document instead
        /// fails the whole call.
        /// </summary>
        private static List<SPMonitoredServer> QueryServerListURL(string adminURL)
        {
            try
            {
                List<SPMonitoredServer> ret = new List<SPMonitoredServer>();
                XmlDocument topoMessage = WebsiteHelper.GetSharePointTopology(adminURL);
                XmlElement documentElement = topoMessage.DocumentElement;
                // CompareTo is case-sensitive, so a root element named, for example, "spfarm" is
                // rejected.
                if (documentElement.Name.CompareTo("SPFarm") != 0)
                    throw new Exception("Invalid Topology document.");
                List<XmlElement> xmlElementList = XmlHelpers.FindChildrenWithName(documentElement, "SPServer");
                foreach (XmlElement node in xmlElementList)
                {
                    SPMonitoredServer monServer = new SPMonitoredServer();
                    monServer.ServerName = node.GetAttribute("Address");
                    monServer.UsedAsSQLHost = XmlHelpers.getBoolAttr(node, "UsedAsSQLHost");
                    monServer.UsedAsWFEHost = XmlHelpers.getBoolAttr(node, "UsedAsWFEHost");
                    // The SQL server link is not resolved here and always starts as zero.
                    monServer.SQLServerID = 0;

                    try
                        {
                            ComputerData ret_computerData =
                               Gatherer.GetComputerData(
                               monServer.ServerName
                               , false
                               , null);

                            // A reported failure is turned into an exception, so the catch below
                            // handles it the same way as a thrown error. No hardware fields have
                            // been copied at that point.
                            if (ret_computerData.gatherFailed == true)
                                throw new Exception("Gather failed for server " + monServer.ServerName + ": " + ret_computerData.errorMessage);

                            monServer.PhysicalCPUs = ret_computerData.numberOfPhysicalProcessors;
                            monServer.LogicalCPUs = ret_computerData.numberOfLogicalProcessors;
                            monServer.OperatingSystem = ret_computerData.operatingSystem;
                            monServer.Manufacturer = ret_computerData.manufacturer;
                            monServer.OSVersion = ret_computerData.version;
                            monServer.ServicePackMajorVersion = ret_computerData.servicePackMajorVersion;
                            monServer.ServicePackMinorVersion = ret_computerData.servicePackMinorVersion;
                        }
                        catch (Exception ex)
                        {
                            // This is logged only as a warning, and the record is still added to
                            // the list below.
                            logX.WarnFormat("Error gathering initial server information.\nError: {0}", ex.Message);
                        }

                    ret.Add(monServer);
                }
                return ret;
            }
            catch (Exception ex)
            {
                // Any failure is wrapped in this exception, including a null URL, a fetch error or
                // a missing root element.
                throw new Exception("Unable To Retrieve Sharepoint Server List", ex);
            }
        }
        #endregion
    }
}
