/*
 * Collects server and site status over WMI. Each public gather method opens its own
 * ManagementScope on \\server\root\cimv2, plus \\server\root\default when registry values are
 * needed, applies credentials through SetWMICredentials, connects and queries. GetComputerData
 * fills a ComputerData from operating-system, computer-system and service queries; GetSiteData
 * fills a SiteData from the W3SVC service state and registry reads for the ASP.NET and SharePoint
 * versions. Both catch failures and report them in the result's flags and messages rather than
 * throwing. Registry build strings become product and release names through
 * TranslateSharePointVersion and GetVersionMatch.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Management;
using BBS.TracerX;
using System.Management.Instrumentation;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Objects;

namespace Melretro.SharePoint.DiagnosticManager.CoreServices.SharePoint
{
    public class Gatherer
    {
        /// <summary>
        /// Shared by every static method here; only GetComputerData writes to it.
        /// </summary>
        private static Logger logX = Logger.GetLogger("Melretro.SharePoint.DiagnosticManager.CoreServices.SharePoint");

        /// <summary>
        /// Sets the scope's username and password only for a remote host with non-null credentials.
        /// The local machine name, "localhost" and "." are compared ignoring case and keep the
        /// process identity, since WMI rejects explicit credentials on local connections. Every
        /// caller here calls it before Connect.
        /// </summary>
        public static void SetWMICredentials(string serverName, ManagementScope scope, AuthToken credentials)
        {
            //if client computer, adjust connection information
            bool isMachine = (serverName.Equals(Environment.MachineName, StringComparison.OrdinalIgnoreCase)
                   || serverName.Equals("localhost", StringComparison.OrdinalIgnoreCase)
                        || serverName.Equals(".", StringComparison.OrdinalIgnoreCase));
            if(!isMachine && credentials != null)
            {
                scope.Options.Username = credentials.Username;
                scope.Options.Password = credentials.Password;
            }
        }

        /// <summary>
        /// Always returns a ComputerData. With gatherStatusOnly it only checks that the cimv2
        /// namespace can be connected; otherwise it also reads OS, hardware and service details.
        /// Any exception in the try block leaves gatherFailed true and puts a readable message in
        /// errorMessage.
        /// </summary>
        public static ComputerData GetComputerData(string serverName,bool gatherStatusOnly, AuthToken credentials)
        {
            
            ComputerData results = new ComputerData(serverName);
            results.collectionTime = DateTime.UtcNow;
            results.statusOnly = gatherStatusOnly;
            
            try
            {
                

                // Environment.TickCount counts milliseconds, so connectTicks is the connect time
                // in milliseconds.
                long cxStart = Environment.TickCount;
                ConnectionOptions connOpts = new ConnectionOptions();
                // wmiConnectionTimeout is read as whole seconds.
                connOpts.Timeout = new TimeSpan(0, 0, CoreGlobals.wmiConnectionTimeout); // default is never
                string pathCimv2 = string.Format(@"\\{0}\root\cimv2", serverName);

                ManagementScope scope = new ManagementScope(pathCimv2, connOpts); // scoped to namespace cimv2
                SetWMICredentials(serverName, scope, credentials);
                // Connect throws when the host cannot be reached or access is refused, which jumps
                // to the catch with computer_up still false.
                scope.Connect();

                results.computer_up = true; // if we haven't connected by now, we never will.

                results.connectTicks = Environment.TickCount - cxStart;

                if (!gatherStatusOnly)
                {
                    string theQuery = string.Empty;


                    // Only the first returned object is read, because of the break below.
                    using (ManagementObjectSearcher theSearcher = new ManagementObjectSearcher(scope, new ObjectQuery("SELECT Caption, Version, ServicePackMajorVersion, ServicePackMinorVersion, BuildNumber,FreePhysicalMemory, TotalVirtualMemorySize, FreeVirtualMemory FROM Win32_OperatingSystem")))
                    {
                        using (ManagementObjectCollection searchResults = theSearcher.Get())
                        {
                            foreach (ManagementObject currentResult in searchResults)
                            {
                                results.operatingSystem = WmiHelpers.GetString(currentResult, "Caption");
                                // Caption can come back null or empty; it is turned into "" so the
                                // Replace below cannot fail on null.
                                if (string.IsNullOrEmpty(results.operatingSystem))
                                {
                                    results.operatingSystem = "";
                                }
                                // Shortens the caption, e.g. "Microsoft Windows 7 Professional"
                                // becomes "Microsoft Windows 7 Pro".
                                results.operatingSystem = results.operatingSystem.Replace("Professional", "Pro");
                                results.version = WmiHelpers.GetString(currentResult, "Version");
                                results.servicePackMajorVersion = WmiHelpers.GetString(currentResult, "ServicePackMajorVersion");
                                results.servicePackMinorVersion = WmiHelpers.GetString(currentResult, "ServicePackMinorVersion");
                                results.buildNumber = WmiHelpers.GetString(currentResult, "BuildNumber");
                                // These Win32_OperatingSystem memory figures are in kilobytes,
                                // while TotalPhysicalMemory below comes from Win32_ComputerSystem
                                // in bytes, the same mix of units MemoryUsage expects.
                                results.availablePhysicalMemory = WmiHelpers.GetUlong(currentResult, "FreePhysicalMemory");
                                results.totalVirtualMemory = WmiHelpers.GetUlong(currentResult, "TotalVirtualMemorySize");
                                results.availableVirtualMemory = WmiHelpers.GetUlong(currentResult, "FreeVirtualMemory");
                                break;
                            }
                        }
                    }


                    theQuery = "SELECT Manufacturer, NumberOfProcessors, TotalPhysicalMemory FROM Win32_ComputerSystem";

                    using (ManagementObjectSearcher theSearcher = new ManagementObjectSearcher(scope, new ObjectQuery(theQuery)))
                    {
                        using (ManagementObjectCollection searchResults = theSearcher.Get())
                        {
                            foreach (ManagementObject currentResult in searchResults)
                            {
                                results.manufacturer = WmiHelpers.GetString(currentResult, "Manufacturer");
                                // Int32.Parse throws if the property is missing or not numeric,
                                // which fails the whole gather through the outer catch.
                                results.numberOfPhysicalProcessors = Int32.Parse(WmiHelpers.GetString(currentResult, "NumberOfProcessors"));
                                results.totalPhysicalMemory = WmiHelpers.GetUlong(currentResult, "TotalPhysicalMemory");
                            }
                        }
                        // Queried on its own so that a failure here only falls back to the
                        // physical count instead of failing the whole gather.
                        try
                        {
                            /// Get number of LOGICAL processores
                            theQuery = "SELECT NumberOfLogicalProcessors FROM Win32_ComputerSystem";
                            using (ManagementObjectSearcher theSearcher2 = new ManagementObjectSearcher(scope, new ObjectQuery(theQuery)))
                            {
                                using (ManagementObjectCollection searchResults = theSearcher2.Get())
                                {
                                    foreach (ManagementObject currentResult in searchResults)
                                    {
                                        results.numberOfLogicalProcessors = Int32.Parse(WmiHelpers.GetString(currentResult, "NumberOfLogicalProcessors"));
                                    }
                                }
                            }
                        }
                        catch
                        {
                            // if we don't get it, it's just one logical processor for each physical
                            results.numberOfLogicalProcessors = results.numberOfPhysicalProcessors;
                        }

                        // don't care if these fail
                        DetermineServerServices(scope, out results.hostsEMailServer, out results.hostsSQLServer, out results.hostsIISServer, out results.hostsSPServer);





                    }

                }
                // Reached only when no exception was thrown, including in status-only mode.
                results.gatherFailed = false;
            }
            catch (Exception ex)
            {
                results.gatherFailed = true;
                results.errorMessage = TranslateExceptionMessage(ex);
                logX.ErrorFormat("Computer data gathering failed: {0}\nOriginal Error: {1}", results.errorMessage, ex.Message);
                // An access-denied error (HRESULT 80070005) during Connect still proves the host
                // answered, so the computer is reported up while the gather stays failed.
                if (!results.computer_up && ex.Message.Contains("80070005")) // access denied
                {
                    results.computer_up = true; // we can at least see that it is there but we don't have an account with the right permissions
                }
            }

            return results;
        }

        /// <summary>
        /// Query the Services registry to see if any SharePoint, SQL, or IIS services are present.
        /// </summary>
        /// <param name="wmiScope"></param>
        /// <param name="EMailFound"></param>
        /// <param name="DBFound"></param>
        /// <param name="IISFound"></param>
        /// <param name="SPFound"></param>
        public static void DetermineServerServices(ManagementScope wmiScope, out bool EMailFound, out bool DBFound,
            out bool IISFound,out bool SPFound)
        {
            // All flags start false, so a failed or empty service query reports none of the roles.
            // Each flag is set when any service name starts with one of its prefixes and is never
            // cleared again; StartsWith here is case-sensitive.
            EMailFound = false;
            DBFound = false;
            IISFound = false;
            SPFound = false;

            try
            {
                string query = "select * from Win32_Service";
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(wmiScope,new ObjectQuery(query)))
                {
                    // The timeout is a tenth of the job timeout in whole seconds, by integer
                    // division: a job timeout of 120 gives 12 seconds.
                    searcher.Options.Timeout = new TimeSpan(0, 0, CoreGlobals.CollectionService_JobTimeout/10);
                    searcher.Options.UseAmendedQualifiers = true;

                    using (ManagementObjectCollection results = searcher.Get())
                    {
                        foreach (ManagementObject service in results)
                        {
                            // If Name is null, ToString throws and the loop ends in the empty
                            // catch, keeping the flags found so far.
                            string name = service["Name"].ToString();

                            // check for SharePoint services
                            if (name.StartsWith("SPAdmin")
                                || name.StartsWith("SPSearch")
                                || name.StartsWith("SPTimer")
                                || name.StartsWith("SPTrace")
                                || name.StartsWith("SPWriter")
                                || name.StartsWith("SPUserCode")
                                || name.StartsWith("OSSearch"))
                            {
                                SPFound = true;
                            }

                            if (name.StartsWith("MSOLAP")
                                || name.StartsWith("MSSQL")
                                || name.StartsWith("ReportServer")
                                || name.StartsWith("SQLBrowser")
                                || name.StartsWith("SQLSERVERAGENT")
                                || name.StartsWith("SQLWriter")
                                || name.StartsWith("SQLAgent"))
                            {
                                DBFound = true;
                            }

                            if (name.StartsWith("IISADMIN")
                                || name.StartsWith("W3SVC"))
                            {
                                IISFound = true;
                            }

                            if (name.StartsWith("MSExchange")
                                || name.StartsWith("IMAP4Svc")
                                || name.StartsWith("POP3Svc"))
                            {
                                EMailFound = true;
                            }
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Returns "" when the lookup succeeds and an error text when any step throws. The product,
        /// release and build come back through the out parameters, which stay "" on failure.
        /// </summary>
        public static string GetSharePointVersionInformation(string serverName,AuthToken credentials, out string spProduct,out string spSiteVersion, out string spSiteBuild)
        {
            string spSiteProduct = "";

            spProduct = "";
            spSiteVersion = "";
            spSiteBuild = "";

            try
            {
                ConnectionOptions connOpts = new ConnectionOptions();
                connOpts.Timeout = new TimeSpan(0, 0, CoreGlobals.wmiConnectionTimeout); // default is never
                string pathCimv2 = string.Format(@"\\{0}\root\cimv2", serverName);
                string pathDefault = string.Format(@"\\{0}\root\default", serverName);

                // Create a ManagementScope object for the specified path
                ManagementScope scopeCimv2 = new ManagementScope(pathCimv2, connOpts);
                SetWMICredentials(serverName, scopeCimv2, credentials);
                scopeCimv2.Connect();	// this will not fail if machine is down, even with a timeout. 

                // Create a ManagementScope object for the specified path
                ManagementScope scopeDefault = new ManagementScope(pathDefault, connOpts);
                // Credentials are applied the same way as for the cimv2 scope above.
                SetWMICredentials(serverName, scopeDefault, credentials);
                scopeDefault.Connect();

                // This starting value is replaced, since GetSharepointVersion always assigns its
                // out parameter.
                string registryVersion = "12.0";

                spSiteBuild = GetSharepointVersion(scopeDefault, serverName,out registryVersion);

                // registryVersion is the Web Server Extensions key the build was found under, or
                // the last one tried, so the product-code lookup searches the same version's key.
                bool isMossInstalled = IsMossInstalled(scopeDefault, serverName, registryVersion);

                string version;
                TranslateSharePointVersion(spSiteBuild, isMossInstalled, out spProduct, out spSiteVersion, out version);
            }
            catch (Exception ex)
            {
                spSiteProduct = "Unable to retrieve SharePoint version data. " + ex.Message;
            }
            return spSiteProduct;
        }

        /// <summary>
        /// Always returns a SiteData. The IIS state is checked even in status-only mode; version
        /// details are read only when W3SVC exists and gatherStatusOnly is false. An exception
        /// marks the IIS part failed and leaves the site fields at their initial values.
        /// </summary>
        public static SiteData GetSiteData(string siteName, string serverName,bool gatherStatusOnly, AuthToken credentials)
        {
            SiteData results = new SiteData(siteName, serverName);
            results.collectionTime = DateTime.UtcNow;
            results.statusOnly = gatherStatusOnly;
            long startTicks = Environment.TickCount;
            try
            {
                ConnectionOptions connOpts = new ConnectionOptions();
                connOpts.Timeout = new TimeSpan(0, 0, CoreGlobals.wmiConnectionTimeout); // default is never
                string pathCimv2 = string.Format(@"\\{0}\root\cimv2", serverName);
                string pathDefault = string.Format(@"\\{0}\root\default", serverName);

                // Create a ManagementScope object for the specified path
                ManagementScope scopeCimv2 = new ManagementScope(pathCimv2, connOpts);
                SetWMICredentials(serverName, scopeCimv2, credentials);
                scopeCimv2.Connect();	// this will not fail if machine is down, even with a timeout. 

                // Create a ManagementScope object for the specified path
                ManagementScope scopeDefault = new ManagementScope(pathDefault, connOpts);
                SetWMICredentials(serverName, scopeDefault, credentials);
                scopeDefault.Connect();

                // ticksConnect covers both Connect calls. ticksGetIIS, set in the finally block
                // from the same start, is the whole elapsed time and is recorded even when an
                // exception is thrown.
                results.ticksConnect = Environment.TickCount - startTicks;

                results.IIS_serviceState = GetIisServiceState(scopeCimv2);
                // GetIisServiceState returns "" when no W3SVC service exists, so an empty state
                // means IIS is not installed.
                results.IIS_installed = (results.IIS_serviceState != "");
                if (!results.IIS_installed)
                {
                    results.IIS_errorMessage = "Internet Information Services is not installed on the host server. IIS is required for SharePoint servers.";
                }                

                if (results.IIS_installed && !gatherStatusOnly)
                {
                    results.IIS_version = WmiHelpers.GetRegistryString(scopeDefault, (uint)0x80000002, "Software\\Microsoft\\InetStp", "VersionString", "");
                    results.ASP_version = GetAspVersion(scopeDefault);
                    // GetAspVersion returns "" when no usable ASP.NET version key is found. The
                    // missing-ASP message replaces any earlier IIS message rather than adding to
                    // it.
                    results.ASP_installed = (results.ASP_version != "");
                    if(!results.ASP_installed)
                    {
                        results.IIS_errorMessage = " Active Server Pages is not installed. This is a requirement for configuring Internet Information Services to host SharePoint.";
                    }
                    // These are set even when ASP.NET is missing; only an exception marks the IIS
                    // gather failed.
                    results.IIS_gatherFailed = false;
                    results.IIS_hasValues = true;

                    // DETECT SHAREPOINT SITE PROPERTIES
                    string registryVersion = "12.0";
                    // site_build is "" when none of the 14.0, 12.0 or 11.0 keys holds a Version
                    // value; TranslateSharePointVersion then cannot parse it and leaves product
                    // and release empty.
                    results.site_build = GetSharepointVersion(scopeDefault,results.serverName,out registryVersion);

                    bool isMossInstalled = IsMossInstalled(scopeDefault, results.serverName, registryVersion);
                    string versionText;
                    TranslateSharePointVersion(results.site_build, isMossInstalled, out results.site_product, out results.site_version, out versionText);
                    results.site_gatherFailed = false;
                    results.site_hasValues = true;
                    results.site_installed = true;
                }
            }
            catch (Exception ex)
            {
                // IIS_installed is set to false here even if the W3SVC lookup succeeded before the
                // failure.
                results.IIS_errorMessage = "Error: Can't retrieve IIS status. " + ex.Message;
                results.IIS_gatherFailed = true;
                results.IIS_installed = false;
                results.IIS_hasValues = false;
            }
            finally
            {
                results.ticksGetIIS = Environment.TickCount - startTicks;
            }

            return results;
        }

        /// <summary>
        /// Returns the State property of the W3SVC service, or "" when the query finds no such
        /// service. Exceptions are not caught here; they reach GetSiteData's catch.
        /// </summary>
        private static string GetIisServiceState(ManagementScope scope)
        {
            string iisState = "";

            const string IISQUERY = "SELECT Name, Started, State FROM Win32_Service WHERE Name='W3SVC'";

                    ObjectQuery oQuery = new ObjectQuery( string.Format(IISQUERY));
                    ManagementObjectSearcher wmiSearcher = new ManagementObjectSearcher(scope, oQuery);
                    ManagementObjectCollection queryResults = wmiSearcher.Get();

                    // results are empty when the service is not installed
                    if (queryResults.Count != 0)
                    {
                foreach (ManagementObject oReturn in queryResults)
                        {
                            iisState = WmiHelpers.GetString(oReturn, "State");

                            break; // should never be more than one object
                        }
                    }
            return iisState;
            
        }

        private static string GetAspVersion(ManagementScope scope)
        {
            string AspVersion = "0.0.0.0";
                string[] ASPVersions = WmiHelpers.EnumRegistryKeys(scope,(uint)0x80000002,"Software\\Microsoft\\ASP.NET");
                foreach (string s in ASPVersions)
                {
                    string[] bits = s.ToString().Split(new Char[] { '.' });
                    if (bits.Length == 4)
                    {
                        try
                        {
                            // Convert.ToInt32 throws on a non-numeric first part, and the empty
                            // catch then skips that key.
                            int n = Convert.ToInt32(bits[0]);
                            if (1 == Helpers.CompareVersionString(s.ToString(), AspVersion))
                            {
                                AspVersion = s.ToString();
                            }

                        }
                        catch
                        {
                        }
                    }
                }

                if (AspVersion == "0.0.0.0")
                {
                    AspVersion = "";
                }

                return AspVersion;
            
        }

        /// <summary>
        /// Tries the Web Server Extensions keys 14.0, 12.0 and then 11.0, and stops at the first
        /// one with a non-empty Version; registryVersion names the key that answered. If none
        /// answers, "" is returned and registryVersion is left at "11.0".
        /// </summary>
        private static string GetSharepointVersion(ManagementScope scope, string computer, out string registryVersion)
        {
            registryVersion = "14.0";
                string spInstallPath = WmiHelpers.GetRegistryString(scope,
                    (uint)0x80000002, "SOFTWARE\\Microsoft\\Shared Tools\\Web Server Extensions\\14.0",
                    "Version", "");

                if (spInstallPath == "")
                {
                    registryVersion = "12.0";
                    spInstallPath = WmiHelpers.GetRegistryString(scope,
                    (uint)0x80000002, "SOFTWARE\\Microsoft\\Shared Tools\\Web Server Extensions\\12.0",
                    "Version","");
                }

                if (spInstallPath == "")
                {
                    registryVersion = "11.0";
                    spInstallPath = WmiHelpers.GetRegistryString(scope,
                        (uint) 0x80000002,"SOFTWARE\\Microsoft\\Shared Tools\\Web Server Extensions\\11.0",
                        "Version","");
                }


                return spInstallPath;
        }

        /// <summary>
        /// Looks for a DisplayName under the given version's InstalledProducts key for one product
        /// code, then tries a second code if the first comes back empty; any non-empty value counts
        /// as installed.
        /// </summary>
        private static bool IsMossInstalled(ManagementScope scope, string computer, string registryVersion)
        {
            // 	MOSS Standard and Enterprise product codes
            string registryPath = string.Format("SOFTWARE\\Microsoft\\Shared Tools\\Web Server Extensions\\{0}\\WSS\\InstalledProducts\\90120000-110D-0000-0000-0000000FF1CE\\DisplayName", registryVersion);
              
            
            
            string mossStatus = WmiHelpers.GetRegistryString(scope, (uint)0x80000002, registryPath, "", "");
            if (string.IsNullOrEmpty(mossStatus))
            {   // alternative path found on servers installed by Windows catalog
                registryPath = string.Format("SOFTWARE\\Microsoft\\Shared Tools\\Web Server Extensions\\{0}\\WSS\\InstalledProducts\\90120000-110D-0000-1000-0000000FF1CE\\DisplayName", registryVersion);
                mossStatus = WmiHelpers.GetRegistryString(scope, (uint)0x80000002, registryPath, "", "");
            }

            return (mossStatus != "");
        }

        /// <summary>
        /// Parses the build into System.Version, picks the table for its major version (6, 11, 12
        /// or 14) and maps the index from GetVersionMatch to a product and release; for major 12
        /// the product comes from isMossInstalled instead of the table. A build that does not parse
        /// yields three empty strings, and any other major yields "Unknown SharePoint version".
        /// When the build is not an exact table entry, "+" is appended to the release.
        /// </summary>
        private static void TranslateSharePointVersion(string build, bool isMossInstalled, out string product, out string release, out string majorVersion)
        {
            // Each version array must stay in ascending order and line up row for row with its
            // products array, since GetVersionMatch returns an index used for both.
            System.Version[] v2_versions = new System.Version[5]
                {new System.Version("6.0.0"),
                new System.Version("6.0.0.5530"),
                new System.Version("6.0.0.6361"),
                new System.Version("6.0.0.6568"),
                new System.Version("6.0.0.8165")};
            string[,] v2_products = {{"Windows SharePoint Services 2.0", "Beta"},
                {"Windows SharePoint Services 2.0", "RTM"},
                {"Windows SharePoint Services 2.0", "SP1"},
                {"Windows SharePoint Services 2.0", "SP2"},
                {"Windows SharePoint Services 3.0", "SP3"}};


            System.Version[] v3_versions = new System.Version[9]{
                new System.Version("11.0.0"),
                new System.Version("11.0.0.5608"),
                new System.Version("11.0.0.5704"),
                new System.Version("11.0.0.6361"),
                new System.Version("11.0.0.6715"),
                new System.Version("11.0.0.7969"),
                new System.Version("11.0.0.8126"),
                new System.Version("11.0.0.8168"),
                new System.Version("11.0.0.8173")};
            string[,] v3_products = {{"Windows SharePoint Services 2.0", "Beta"},
                {"Windows SharePoint Services 2.0", "RTM"},
                {"SharePoint Portal Server 2003", "RTM"},
                {"Windows SharePoint Services 2.0", "SP1"},
                {"SharePoint Portal Server 2003", "SP1"},
                {"Windows SharePoint Services 2.0", "SP2"},
                {"SharePoint Portal Server 2003", "SP2"},
                {"SharePoint Portal Server 2003", "SP3"},
                {"Windows SharePoint Services 2.0", "SP3"}};


            System.Version[] v4_versions = new System.Version[4]{
                new System.Version("12.0.0.0"),
                new System.Version("12.0.0.4518"),
                new System.Version("12.0.0.6219"),
                new System.Version("12.0.0.6421")};
            string[,] v4_products = { { "Windows SharePoint Services 3.0", "Beta" },
                { "Windows SharePoint Services 3.0", "RTM" },
                {"Windows SharePoint Services 3.0", "SP1"},
                {"Windows SharePoint Services 3.0", "SP2"} };
            
            System.Version[] v5_versions = { new System.Version("14.0.0.0")
            };

            string[,] v5_products = {{"Windows SharePoint 2010", "RTM"}
            };


            // Stays false for an unknown major, so no "+" is appended there.
            bool plussome = false;

            System.Version thebuild;
            try
            {
                // Throws on "" or non-numeric text, which the catch turns into empty outputs.
                thebuild = new System.Version(build);
            }
            catch
            {
                product = "";
                release = "";
                majorVersion = "";
                return;
            }

            if (thebuild.Major == 6)
            {
                int g = GetVersionMatch(thebuild, v2_versions, out plussome);
                product = v2_products[g, 0];
                release = v2_products[g, 1];
                majorVersion = "6.0";
            }
            else if (thebuild.Major == 11)
            {
                int h = GetVersionMatch(thebuild, v3_versions, out plussome);
                product = v3_products[h,0];
                release = v3_products[h,1];
                majorVersion = "11.0";
            }
            else if (thebuild.Major == 12)
            {
                // Example, with CompareInt ordering numbers ascending: for build "12.0.0.6300" the
                // first entry that compares greater is 12.0.0.6421 at index 3, so index 2 is
                // chosen and the release becomes "SP1+".
                int i = GetVersionMatch(thebuild, v4_versions, out plussome);
                if (isMossInstalled)
                {
                    product = "MOSS 2007";
                }
                else
                {
                    product = "Windows SharePoint Services 3.0";
                }
                release = v4_products[i,1];
                majorVersion = "12.0";
            }
            else if (thebuild.Major == 14)
            {
                int q = GetVersionMatch(thebuild, v5_versions, out plussome);
                product = v5_products[q, 0];
                release = v5_products[q, 1];
                majorVersion = "14.0";

            }
            else
            {
                product = "Unknown SharePoint version";
                release = "";
                majorVersion = "Unknown";
                
            }
            if (plussome)
            {
                release = release + "+";
            }

        }

        /// <summary>
        /// Walks the list in order. An equal entry returns its index with plusSome false; the first
        /// entry that compares greater returns the previous index with plusSome true. If no entry
        /// is equal or greater, the last index is returned with plusSome true.
        /// </summary>
        private static int GetVersionMatch(System.Version build, System.Version[] versionList, out bool plusSome)
        {

            plusSome = false;

            int chosenOne = -1;
            for (int i = 0; i < versionList.Length; i++)
            {
                int cmp = CompareVersion(versionList[i], build);
                if (cmp == 0)
                {
                    chosenOne = i;
                    break;
                }
                if (cmp > 0)
                {
                    chosenOne = i - 1;
                    plusSome = true;
                    break;
                }
            }

            if (chosenOne == -1)
            {
                chosenOne = versionList.Length - 1;
                plusSome = true;
            }

            return chosenOne;
        }

        private static int CompareVersion(System.Version one, System.Version two)
        {
            int retVal = 0;
            if (one.Major != two.Major)
            {
                retVal = Helpers.CompareInt(one.Major, two.Major);
            }
            else if (one.Minor != two.Minor)
            {
                retVal = Helpers.CompareInt(one.Minor, two.Minor);
            }
            else if (one.Revision != two.Revision)
            {
                retVal = Helpers.CompareInt(one.Revision, two.Revision);
            }
            else
            {
                retVal = 0;
            }
            return retVal;
        }

        public static System.Collections.Generic.List<ComputerData> GetFarmServers()
        {
            List<ComputerData> computers = new List<ComputerData>();


            return computers;
        }

        private static string getHostFromCS(string connection_string)
        {
            string[] bits = connection_string.Split(new Char[] { ';' });
            foreach (string i in bits)
            {
                if (i.StartsWith("Server=") || i.StartsWith("server="))
                {
                    return i.Substring(7);
                }
            }
            return "";
        }

        /// <summary>
        /// For every computer from GetFarmServers that hosts IIS, points the URL at that computer's
        /// name and records WebsiteHelper's response time under that name; Dictionary.Add throws if
        /// two computers share a name.
        /// </summary>
        public static Dictionary<string, long> GetLoadTimeAcrossWFEs(string targetUrl)
        {
            List<ComputerData> computerList = Gatherer.GetFarmServers();
            Dictionary<string, long> returnList = new Dictionary<string, long>();

            UriBuilder ub;
            foreach (ComputerData computer in computerList)  // SPServer iis runners
            {

                if (computer.hostsIISServer)
                {
                    ub = new UriBuilder(targetUrl);
                    // Only the host changes; the scheme, port, path and query of targetUrl are
                    // kept.
                    ub.Host = computer.name;

                    bool isEmpty = true;

                    long responseTime = WebsiteHelper.GetUrlResponseTime(ub.Uri.ToString(), out isEmpty);

                    returnList.Add(computer.name, responseTime);
                }
            }

            return returnList;
        }

        /// <summary>
        /// Matches HRESULT codes in the exception text. 80070005 gives the access-denied text.
        /// 800706BA is checked on the upper-cased message, so lowercase also matches, and gives the
        /// unreachable text. Anything else gets a fixed prefix before the original message.
        /// </summary>
        public static string TranslateExceptionMessage(Exception ex)
        {
            string message;
            if (ex.Message.Contains("80070005")) // access denied
            {
                message = "Insufficient privileges to access the host server. Local administrator access is required to monitor a server and its site.";
            }
            else if (ex.Message.ToUpper().Contains("800706BA")) // RPC unavailable
            {
                message = "Computer is unreachable. Check that the host server is up and that you have correctly entered the name of the server to monitor.  Also check that there are no firewalls preventing access to the machine.";
            }
            else
            {
                message = "Can't connect to host server to monitor its status. " + ex.Message;
            }
            return message;
        }

        private static string WindowsVersion(string versionString)
        {
            if (versionString.Substring(0, 1) == "4")
            {
                return "Windows NT";
            }
            switch (versionString.Substring(0, 3))
            {
                case "5.0":
                    return "Microsoft Windows 2000";
                case "5.1":
                    return "Microsoft Windows XP";
                case "5.2":
                    return "Microsoft Windows Server 2003";
                case "5.3":
                    return "Microsoft Windows 2008";
                default:
                    return "Windows " + versionString;
            }

        }
    }
}
