/*
 * Builds SNMP v1 trap messages from alerts and sends them, and provides the base class for
 * scheduled monitoring jobs. SnmpNotificationProvider takes its server, port and community either
 * from repository settings or from its caller. Send turns each alert field into a printable-only
 * octet string and binds it under an OID built from the Platform, Products and dmVars values, then
 * sends one trap whose specific code is the metric id. JobParent decides from its repository
 * configuration whether a job is due, runs the job's SubJobPerform under a timeout, and loads
 * per-farm credentials used by ExecuteAuthenticatedSQL.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net;
using System.Net.Sockets;

using Melretro.SharePoint.DiagnosticManager.CoreServices.Objects;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Jobs;


#region SnmpNotificationProvider.cs
namespace Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers
{
    /// <summary>
    /// The product lines of the trap variable OIDs (enterprise 24117).
    /// </summary>
    public enum Platform
    {
        Sharepoint = 1
    }

    /// <summary>
    /// The products under the enterprise OID, and the two product families (ForSharepoint,
    /// ForSQLServer) that formatEnterpriseOID puts in front of a product.
    /// </summary>
    public enum Products
    {
        /// <summary>
        /// ForSharepoint and ForSQLServer share the values 1 and 2 with SPdm and SEMm, so an int
        /// taken from one of these members cannot tell them apart; formatEnterpriseOID switches on
        /// ints and treats 1 and 2 as products.
        /// </summary>
        ForSharepoint = 1,
        ForSQLServer = 2,
        SPdm = 1,
        SEMm = 2,
        SharePointGatewayE = 3,
        SharePointGatewayI = 4,
        SQLdm = 5
    }

    /// <summary>
    /// The variables of an alert trap, in the order Send binds them.
    /// </summary>
    public enum dmVars
    {
        /// <summary>
        /// Each value becomes the last arc of a binding OID, e.g. Severity gives
        /// 1.3.6.1.4.1.24117.1.1.3 for Sharepoint and SPdm.
        /// </summary>
        AlertSummary = 1,
        AlertText = 2,
        Severity = 3,
        Instance = 4,
        Metric = 5,
        Description = 6,
        Value = 7,
        Timestamp = 8,
        Comments = 9
    }

    /// <summary>
    /// Provides methods to format and send SNMP Trap messages.
    /// </summary>
    public class SnmpNotificationProvider
    {
        /// <summary>
        /// Root prefix of every enterprise and binding OID built by the formatting methods below.
        /// </summary>
        private const string MelretroOID = "1.3.6.1.4.1.24117";
        private static BBS.TracerX.Logger LOG = BBS.TracerX.Logger.GetLogger("SnmpNotificationProvider");

        /// <summary>
        /// Constructor
        /// Uses default port and server where available.
        /// </summary>
        public SnmpNotificationProvider()
        {
            // Reads the target from repository settings; an unset value comes back as "none",
            // which is rejected below.
            _snmpServerName = GroomDatabase.GetSPRepositoryInfo_stringValWithDefault("ISPDM.SNMP.ServerName", "none");
            if (string.IsNullOrEmpty(_snmpServerName) || _snmpServerName.CompareTo("none") == 0)
            {
                // A missing or "none" server name stops construction, so no instance exists to
                // send traps with.
                throw new Exception("SNMP Server Name is not configured.  Sending SNMP Traps is disabled.");
            }
            // Port falls back to 162 and community to "public" when those settings are absent.
            _snmpPort = GroomDatabase.GetSPRepositoryInfo_intValWithDefault("ISPDM.SNMP.PortNumber", 162);
            _snmpCommunity = GroomDatabase.GetSPRepositoryInfo_stringValWithDefault("ISPDM.SNMP.Community", "public");
        }
        
        /// <summary>
        /// Constructor 
        /// </summary>
        /// <param name="server"></param>
        /// <param name="port"></param>
        public SnmpNotificationProvider(string server, int port, string community)
        {
            // Values are stored as given, with no check on server, port or community.
            _snmpServerName = server;
            _snmpPort = port;
            _snmpCommunity = community;
        }

        /// <summary>
        /// Constructor 
        /// </summary>
        /// <param name="server"></param>
        /// <param name="port"></param>
        public SnmpNotificationProvider(string server, string port, string community)
        {
            _snmpServerName = server;
            // Int32.Parse throws on a null or non-numeric port, so the instance is not created.
            _snmpPort = Int32.Parse(port);
            _snmpCommunity = community;
        }

        /// <summary>
        /// The SNMP server where the Trap mesages will be sent.
        /// </summary>
        string _snmpServerName;
        /// <summary>
        /// The SNMP port used to send Trap messages on.
        /// </summary>
        int _snmpPort;
        /// <summary>
        /// The SNMP community used to send Trap messages on.
        /// </summary>
        string _snmpCommunity;

        private object sync = new object();

        /// <summary>
        /// Sends an alert as an SNMP Trap message.
        /// </summary>
        /// <param name="alert">An SPAlert to send.</param>
        /// <returns>True if successfully sent.</returns>
        public bool Send(SPAlert alert)
        {
            // Becomes the enterprise-specific trap code: the alert's metric id, or 99 for the test
            // trap.
            int metricID;

            // Variable Bindings (See SPdm management information base.)
            SnmpSharpNet.VbCollection TrapVariableBindings = new SnmpSharpNet.VbCollection();
            // Any failure while reading the alert or building bindings is logged here and rethrown
            // to the caller.
            try
            {

                // Convert .NET string to Net-SNMP octet string, to make the
                // string compatible with variable bindings value.
                // Apply same function for all octet string values.
                string temp = "";

                // One Oid instance is set, bound and reset for each variable, in dmVars order.
                SnmpSharpNet.Oid tempOID = new SnmpSharpNet.Oid();
                if (alert != null)
                {
                    // The metric record supplies the help link, Metric, Description and Comments
                    // bindings below.
                    SPMetricInfo metricInfo = MetricCache.Instance.FindMetricInfo(alert.Metric);
                    // "Heading"
                    temp = alert.Heading;
                    // Every bound string goes through replaceNonPrintableChars, so only printable
                    // ASCII plus CR and LF reach the trap.
                    temp = replaceNonPrintableChars(temp);
                    tempOID.Set(formatBindingsOID(Platform.Sharepoint, Products.SPdm, dmVars.AlertSummary));
                    TrapVariableBindings.Add(tempOID, new SnmpSharpNet.OctetString(temp));
                    LOG.DebugFormat("SNMP Notification - AlertSummary: [{0}]", temp);
                    temp = "";
                    tempOID.Reset();

                    // "Message"
                    temp = alert.Message + "\n\n" + alert.SummaryString() + "\n\nMelretro Knowledge Base Article:\n" + MetricHelp.GetMetricHelpUrl(metricInfo.Metric);

                    // The text is the alert message, a blank line, the alert summary, a blank
                    // line, then the knowledge base heading and the metric's help URL.
                    temp = replaceNonPrintableChars(temp);
                    tempOID.Set(formatBindingsOID(Platform.Sharepoint, Products.SPdm, dmVars.AlertText));
                    TrapVariableBindings.Add(tempOID, new SnmpSharpNet.OctetString(temp));
                    LOG.DebugFormat("SNMP Notification - AlertText: [{0}]", temp);
                    temp = "";
                    tempOID.Reset();

                    // "Severity"
                    switch (alert.Severity)
                    {
                        // Only these four states get their own label; any other severity value
                        // falls to default and is reported as "OK".
                        case Melretro.SharePoint.DiagnosticManager.CoreServices.CoreGlobals.MonitoredStateFlags.Critical:
                            temp = "Critical";
                            break;
                        case Melretro.SharePoint.DiagnosticManager.CoreServices.CoreGlobals.MonitoredStateFlags.Warning:
                            temp = "Warning";
                            break;
                        case Melretro.SharePoint.DiagnosticManager.CoreServices.CoreGlobals.MonitoredStateFlags.OK:
                            temp = "OK";
                            break;
                        case Melretro.SharePoint.DiagnosticManager.CoreServices.CoreGlobals.MonitoredStateFlags.Disabled:
                            temp = "Disabled";
                            break;
                        default:
                            temp = "OK";
                            break;
                    }
                    // The labels are already plain ASCII, so this call leaves them unchanged.
                    temp = replaceNonPrintableChars(temp);
                    tempOID.Set(formatBindingsOID(Platform.Sharepoint, Products.SPdm, dmVars.Severity));
                    TrapVariableBindings.Add(tempOID, new SnmpSharpNet.OctetString(temp));
                    LOG.DebugFormat("SNMP Notification - Severity: [{0}]", temp);
                    temp = "";
                    tempOID.Reset();


                    // "Instance"
                    temp = alert.Instance;
                    temp = replaceNonPrintableChars(temp);
                    tempOID.Set(formatBindingsOID(Platform.Sharepoint, Products.SPdm, dmVars.Instance));
                    TrapVariableBindings.Add(tempOID, new SnmpSharpNet.OctetString(temp));
                    LOG.DebugFormat("SNMP Notification - Instance: [{0}]", temp);
                    temp = "";
                    tempOID.Reset();

                    // "Metric";
                    temp = metricInfo.Name;
                    temp = replaceNonPrintableChars(temp);
                    tempOID.Set(formatBindingsOID(Platform.Sharepoint, Products.SPdm, dmVars.Metric));
                    TrapVariableBindings.Add(tempOID, new SnmpSharpNet.OctetString(temp));
                    LOG.DebugFormat("SNMP Notification - Metric: [{0}]", temp);
                    temp = "";
                    tempOID.Reset();


                    // "Description";
                    temp = metricInfo.Description;
                    temp = replaceNonPrintableChars(temp);
                    tempOID.Set(formatBindingsOID(Platform.Sharepoint, Products.SPdm, dmVars.Description));
                    TrapVariableBindings.Add(tempOID, new SnmpSharpNet.OctetString(temp));
                    LOG.DebugFormat("SNMP Notification - Description: [{0}]", temp);
                    temp = "";
                    tempOID.Reset();

                    // "Value";
                    temp = "" + alert.Value;
                    // Concatenating with "" turns the value into text; a null value becomes an
                    // empty string.
                    temp = replaceNonPrintableChars(temp);
                    tempOID.Set(formatBindingsOID(Platform.Sharepoint, Products.SPdm, dmVars.Value));
                    TrapVariableBindings.Add(tempOID, new SnmpSharpNet.OctetString(temp));
                    LOG.DebugFormat("SNMP Notification - Value: [{0}]", temp);
                    temp = "";
                    tempOID.Reset();

                    // "Timestamp"
                    temp = alert.UTCOccurrenceDateTime.ToString("yyyy-MM-dd HH:mm:ss");

                    // The UTC time is written as "yyyy-MM-dd HH:mm:ss" with no zone marker, e.g.
                    // "2001-02-03 04:05:06".
                    temp = replaceNonPrintableChars(temp);
                    tempOID.Set(formatBindingsOID(Platform.Sharepoint, Products.SPdm, dmVars.Timestamp));
                    TrapVariableBindings.Add(tempOID, new SnmpSharpNet.OctetString(temp));
                    LOG.DebugFormat("SNMP Notification - Timestamp: [{0}]", temp);
                    temp = "";
                    tempOID.Reset();

                    // "Comments"
                    temp = metricInfo.Comments;

                    temp = replaceNonPrintableChars(temp);
                    tempOID.Set(formatBindingsOID(Platform.Sharepoint, Products.SPdm, dmVars.Comments));
                    TrapVariableBindings.Add(tempOID, new SnmpSharpNet.OctetString(temp));
                    LOG.DebugFormat("SNMP Notification - Comments: [{0}]", temp);
                    temp = "";
                    tempOID.Reset();

                    // Set only after every binding has been added, so a failure above leaves the
                    // trap unsent.
                    metricID = alert.Metric;
                }
                else
                {
                    // Create a default message for testing.

                    // "Heading"
                    temp = "This is a test SNMP Trap from the SPdm product.";
                    // A null alert sends a single AlertSummary binding; the literal needs no
                    // sanitizing.
                    tempOID.Set(formatBindingsOID(Platform.Sharepoint, Products.SPdm, dmVars.AlertSummary));
                    TrapVariableBindings.Add(tempOID, new SnmpSharpNet.OctetString(temp));
                    temp = "";
                    tempOID = null;

                    // Used as the specific trap code in place of a metric id.
                    metricID = 99; // general sharepoint alert for testing.

                }
            }
            catch (Exception e1)
            {
                // Rethrown after logging, so Send never reaches the send step with a partial
                // binding list.
                LOG.Error("SNMP Notification - Failed contructing/sending SNMP Trap message", e1);
                throw;
            }

            // Send Trap.
            try
            {
                // Set Agent Address
                SnmpSharpNet.IpAddress agent = new SnmpSharpNet.IpAddress(Dns.GetHostName());
                // Construct a Trap Agent
                SnmpSharpNet.TrapAgent trap = new SnmpSharpNet.TrapAgent();


                // Send without Timestamp
                LOG.DebugFormat("Sending SNMP Trap message to {0}:{1} from  ip {2}", _snmpServerName, _snmpPort, agent.ToString());
                // Sends a v1 trap with generic type EnterpriseSpecific, specific code metricID and
                // a zero timestamp; for SPdm the enterprise OID is 1.3.6.1.4.1.24117.1.1.
                trap.SendV1Trap(new SnmpSharpNet.IpAddress(_snmpServerName), _snmpPort,
                                        _snmpCommunity,             // Community
                                        new SnmpSharpNet.Oid(formatEnterpriseOID(Products.SPdm)),     // Enterprise
                                        agent, SnmpSharpNet.SnmpV1TrapGenericErrorCode.EnterpriseSpecific, metricID,       // Enterprise-specific
                                        0,                          // Time stamp
                                        TrapVariableBindings);      // Variable Bindings
                LOG.Debug("SNMP Trap sent");


            }
            catch (Exception trapEx)
            {
                LOG.Error("SNMP Notification - Failed sending the Trap Message", trapEx);
                throw;
            }

            // Send returns true or throws; it has no path that returns false.
            return true;
        }



        /// <summary>
        /// Casts the product to its int value and builds the enterprise OID from that.
        /// </summary>
        private static string formatEnterpriseOID(Products product)
        {
            return formatEnterpriseOID((int)product);
        }

        /// <summary>
        /// Builds root, product family, product; e.g. SQLdm (5) gives 1.3.6.1.4.1.24117.2.5.
        /// </summary>
        private static string formatEnterpriseOID(int product)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(MelretroOID);

            // Values 1 through 4 take the ForSharepoint family arc, 5 takes ForSQLServer; any
            // other value gets no family arc.
            switch(product)
            {
                case (int) Products.SPdm:
                case (int) Products.SEMm:
                case (int) Products.SharePointGatewayE:
                case (int) Products.SharePointGatewayI:
                    sb.Append("." + ((int)Products.ForSharepoint).ToString());
                    break;
                case (int)Products.SQLdm:
                    sb.Append("." + ((int)Products.ForSQLServer).ToString());
                    break;
                default:
                    break;
            }

            // The product arc is appended in every case, so an unknown value 9 gives
            // 1.3.6.1.4.1.24117.9.
            sb.Append("." + product.ToString());

            return sb.ToString();
        }

        private static string formatBindingsOID(Platform prodLine, Products product, dmVars var)
        {
            return formatBindingsOID((int)prodLine, (int)product, (int)var);
        }


        /// <summary>
        /// Joins root, product line, product and variable; e.g. (1, 1, 7) gives
        /// 1.3.6.1.4.1.24117.1.1.7 for Value.
        /// </summary>
        private static string formatBindingsOID(int prodLine, int product, int var)
        {
            return MelretroOID + "." + prodLine.ToString() + "." + product.ToString() + "." + var.ToString();

        }

        /// <summary>
        /// Keeps characters 32 through 126 plus '\n' and '\r' and replaces each other character
        /// with '?', so a tab or "é" becomes '?'; output length equals input length.
        /// </summary>
        private static string replaceNonPrintableChars(string varText)
        {
            StringBuilder newText = new StringBuilder();
            char replacementChar = '?';

            // Enumerating a null string throws, which Send's catch logs and rethrows.
            foreach (char letter in varText)
            {
                newText.Append(((letter > 31 && letter < 127) || letter == '\n' || letter == '\r') ? letter : replacementChar);
            }

            return newText.ToString();
        }
    }
}
#endregion SnmpNotificationProvider.cs

namespace Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Jobs
{
    /// <summary>
    /// Parent class for all Jobs run by the Scheduler.
    /// </summary>
    public partial class JobParent : BlackHen.Threading.WorkItem
    {
        /// <summary>
        /// Shared by every job instance for scheduling, timeout and SQL logging.
        /// </summary>
        private static BBS.TracerX.Logger logX = BBS.TracerX.Logger.GetLogger("Melretro.SharePoint.DiagnosticManager.CoreServices.Scheduler");

        /// <summary>
        /// Used as the key for this job's configuration row, together with the farm id.
        /// </summary>
        protected string _JobName = "Does Not Exist"; 
        public string Name
        {
            get { return _JobName; }
        }
        protected int _SPFarmID;
        public int SPFarmID
        {
            get { return _SPFarmID; }
        }
        /// <summary>
        /// Starts true; nothing in this class sets it false.
        /// </summary>
        protected bool _jobSucceeded = true;
        public bool JobSucceeded
        {
            get { return _jobSucceeded; }
        }
        /// <summary>
        /// Built by loadAuthCredentials; each stays null when the farm has no matching connection
        /// info.
        /// </summary>
        protected AuthToken _wmiAuthentication;
        protected AuthToken _dbAuthentication;
        protected AuthToken _webAuthentication;
        protected Exception _failedWith;
        public Exception FailedWith
        {
            get { return _failedWith; }
        }

        /// <summary>
        /// Constructor for the parent class.
        /// </summary>
        /// <param name="SPFarmID">The Farm identifier.</param>
        public JobParent(int SPFarmID)
        {
            // The farm id must be set before loadAuthCredentials, which reads it.
            _SPFarmID = SPFarmID;
            loadAuthCredentials();
        }

        /// <summary>
        /// returns if it is time to run a job.
        /// </summary>
        /// <param name="utcNow">The current DateTime in UTC.</param>
        /// <returns>True if it the job needs to run.</returns>
        public bool isTimeToRun(DateTime utcNow)
        {
            using (logX.DebugCall())
            {
                // Only the first returned row is used when several match the farm and job name.
                List<SPMonitorConfig> configs = Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers.RepositoryHelper.GetSPMonitorConfig_byJobName(_SPFarmID, _JobName);
                // A missing row is created inactive with RunEvery 300, so this call and later ones
                // return false until the row is activated.
                if (configs.Count == 0)
                {
                    logX.InfoFormat("Configuration entry for '{0}' in farm {1} was not found in the database.  {2} - creating default!", _JobName, _SPFarmID, _JobName);
                    SPMonitorConfig sm = new SPMonitorConfig();
                    sm.SPFarmID = _SPFarmID;
                    sm.JobName = _JobName;
                    sm.Active = false;
                    sm.RunEvery = 300;
                    Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers.RepositoryHelper.AddSPMonitorConfig(sm);
                    configs.Add(sm);
                }
                SPMonitorConfig conf = configs[0];

                if (!conf.Active)
                {
                    logX.DebugFormat("{0}: Last Run = {1}, Run Every = {2}, Last Run + Run Every = {3}, Current Time = {4}, Run Now = {5}\nBut none of that matters because Active = False for this schedule.", _JobName, conf.LastRun, conf.RunEvery, conf.LastRun.AddMinutes((double)conf.RunEvery), utcNow, false);
                    return false;
                }

                // The day-of-week and time-of-day checks use local time; interval checks and
                // stored timestamps use UTC.
                DateTime local = utcNow.ToLocalTime();
                bool runNow = false;
                // Compared against the repository's minimum-date value, which marks a job never
                // started by the scheduler.
                bool neverRanScheduled = conf.LastRunScheduled == SPDataObject.MinDateTime();

                if (conf.UseInterval)
                {
                    // Due when LastRunScheduled plus RunEvery minutes has passed; e.g. 10:00 plus
                    // 15 is due at 10:15. The log line reports LastRun, not LastRunScheduled.
                    if (neverRanScheduled || (conf.LastRunScheduled.AddMinutes((double)conf.RunEvery) <= utcNow))
                    {
                        runNow = true;
                        logX.DebugFormat("{0}: Last Run = {1}, Run Every = {2}, Last Run + Run Every = {3}, Current Time = {4}, Run Now = {5}", _JobName, conf.LastRun, conf.RunEvery, conf.LastRun.AddMinutes((double)conf.RunEvery), utcNow, runNow);
                    }
                    else
                    {
                        logX.DebugFormat("{0}: Last Run = {1}, Run Every = {2}, Last Run + Run Every = {3}, Current Time = {4}, Run Now = {5}", _JobName, conf.LastRun, conf.RunEvery, conf.LastRun.AddMinutes((double)conf.RunEvery), utcNow, runNow);
                    }
                }
                else
                {
                    if (DowActive(local, conf))
                    {
                        // RunAtTime and the local clock are reduced to minutes of the day; 02:30
                        // gives 150.
                        int schedMinutes = (conf.RunAtTime.Hour * 60 + conf.RunAtTime.Minute);
                        int currentMinutes = (local.Hour * 60 + local.Minute);

                        // Fires from the scheduled minute through two minutes later; e.g. 150
                        // matches 150, 151 and 152. The window does not wrap past midnight, so
                        // 23:59 never matches 00:00.
                        if ((currentMinutes >= schedMinutes) && (currentMinutes - schedMinutes <= 2))
                        {
                            // A run already started in this window, e.g. one minute ago, gives 1,
                            // which is not over 2 and blocks a second run.
                            int minutesSinceLastRun = (neverRanScheduled ? 0 : (int)utcNow.Subtract(conf.LastRunScheduled).TotalMinutes);

                            if (neverRanScheduled || (minutesSinceLastRun > 2))
                            {
                                runNow = true;
                            }
                            logX.DebugFormat("Using RunAtTime comparison for job '{0}' on farm '{1}'.  Now = {2}:{3}:{4} Target = {5}:{6}:{7} Run Now = {8}", _JobName, _SPFarmID, local.Hour, local.Minute, local.Second, conf.RunAtTime.Hour, conf.RunAtTime.Minute, 0, runNow);
                        }
                    }
                }
                if (runNow)
                {
                    // Recording the scheduled time here means each call that returns true also
                    // marks the job as started, which the interval and window checks rely on.
                    Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers.RepositoryHelper.UpdateConfigLastRunScheduled_byJobName(_SPFarmID, _JobName, utcNow);
                }
                return runNow;
            }
        }

        /// <summary>
        /// Returns true if the day of week schedule for this job is active.
        /// </summary>
        /// <param name="now">The time to determine the day of week to check.</param>
        /// <param name="conf">The job configuration data.</param>
        /// <returns>True if active.</returns>
        public bool DowActive(DateTime now, SPMonitorConfig conf)
        {
            // Chooses the day flag from the given time, which isTimeToRun passes as local time.
            switch (now.DayOfWeek)
            {
                case System.DayOfWeek.Sunday:
                    return conf.DowSunday;
                case System.DayOfWeek.Monday:
                    return conf.DowMonday;
                case System.DayOfWeek.Tuesday:
                    return conf.DowTuesday;
                case System.DayOfWeek.Wednesday:
                    return conf.DowWednesday;
                case System.DayOfWeek.Thursday:
                    return conf.DowThursday;
                case System.DayOfWeek.Friday:
                    return conf.DowFriday;
                case System.DayOfWeek.Saturday:
                    return conf.DowSaturday;
                default:
                    // Reached only for a value outside the seven named days, which counts as
                    // active.
                    return true;
            }
        }

        /// <summary>
        /// returns the last time a job ran.
        /// </summary>
        /// <returns>DateTime</returns>
        public DateTime lastTimeRun()
        {
            using (logX.DebugCall())
            {
                // Unlike isTimeToRun, a missing row is not created here.
                List<SPMonitorConfig> configs = Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers.RepositoryHelper.GetSPMonitorConfig_byJobName(_SPFarmID, _JobName);
                if (configs.Count == 0)
                {
                    logX.ErrorFormat("Configuration entry for '{0}' in farm {1} was not found in the database.  {2} can't run!", _JobName, _SPFarmID, _JobName);
                    // DateTime.MinValue signals a missing configuration row to the caller.
                    return DateTime.MinValue;
                }
                SPMonitorConfig conf = configs[0];

                // LastRun is the time written by timestampConfigDatabase, not the scheduled start
                // time.
                return conf.LastRun;
            }
        }

        /// <summary>
        /// Performs a job.
        /// </summary>
        public override void Perform()  // called by the threading engine
        {
            using (logX.DebugCall())
            {
                try
                {
                    // The setting is read as seconds; e.g. 600 gives a ten-minute limit.
                    TimeSpan timeout = new TimeSpan(0, 0, CoreGlobals.CollectionService_JobTimeout);
                    // Adding a job timeout.
                    Scheduler.RunWithTimeout(_JobName + ", Farm: " + _SPFarmID, timeout, SubJobPerform);
                }
                catch (Exception e)
                {
                    // Only the message is logged and the exception is not rethrown, so the
                    // threading engine never sees a job failure.
                    logX.ErrorFormat("Exception caught in JobParent: {0}", e.Message);
                }
            }
        }


        /// <summary>
        /// The job's work, run by Perform under the job timeout; each job overrides it.
        /// </summary>
        public virtual void SubJobPerform()
        {
        }

        /// <summary>
        /// Updates the LastRun DateTime in the database.
        /// </summary>
        protected void timestampConfigDatabase()
        {
            using (logX.DebugCall())
            {
                // Writes the current UTC time as LastRun, which lastTimeRun returns.
                Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers.RepositoryHelper.UpdateConfigLastRun_byJobName(_SPFarmID, _JobName, DateTime.UtcNow);
            }
        }

        
        /// <summary>
        /// Loads the authentication credentials from the database
        /// </summary>
        protected void loadAuthCredentials()
        {
            using (logX.DebugCall())
            {
                // With farm id 0 no lookup is made and all three tokens keep their current values.
                if (_SPFarmID == 0)
                {
                    logX.Warn("FarmID is Zero when calling loadAuthCredentials");
                    return;
                }

                SPMonitoredFarm monFarm = RepositoryHelper.GetSPMonitoredFarm_byID(_SPFarmID);

                if (null == monFarm)
                    return;

                // Each of the three connection ids is looked up on its own, so a farm may have any
                // mix of WMI, database and web credentials.
                SPConnectionInfo connInfo = RepositoryHelper.GetSPConnectionInfo(monFarm.wmiciid);

                if (connInfo != null)
                {
                    // The token takes option1 and option2 of the connection record.
                    _wmiAuthentication = new AuthToken(connInfo.option1, connInfo.option2);
                }
                else
                {
                    _wmiAuthentication = null;
                }

                connInfo = RepositoryHelper.GetSPConnectionInfo(monFarm.dbciid);
                if (connInfo != null)
                {
                    _dbAuthentication = new AuthToken(connInfo.option1, connInfo.option2);
                }
                else
                {
                    _dbAuthentication = null;
                }

                connInfo = RepositoryHelper.GetSPConnectionInfo(monFarm.webciid);
                if (connInfo != null)
                {
                    _webAuthentication = new AuthToken(connInfo.option1, connInfo.option2);
                }
                else
                {
                    _webAuthentication = null;
                }
            }
        }

        /// <summary>
        /// Executes a SQL query.
        /// </summary>
        /// <param name="connString">Connection string to database.</param>
        /// <param name="appName">The application name reported to the server.</param>
        /// <param name="query">The queary to run.</param>
        /// <param name="dbCredentials">The authentication credentials to connect with.</param>
        /// <param name="commandTimeoutInSeconds">How long the job is to time out.</param>
        /// <param name="pre">The query to run before running the query passed in.</param>
        /// <param name="rdr">The processing of the SqlDataReader.</param>
        /// <param name="post">The queary to run after the query passed in.</param>
        public static void ExecuteAuthenticatedSQL(string connString, string appName, string query, AuthToken dbCredentials, int commandTimeoutInSeconds, RunPreSql pre, ReadDataReader rdr, RunPostSql post = null)
        {
            using (logX.DebugCall())
            {
                // Starts from the caller's connection string; the settings below override its
                // authentication, pooling and application name.
                System.Data.SqlClient.SqlConnectionStringBuilder csb = new System.Data.SqlClient.SqlConnectionStringBuilder(connString);
                logX.DebugFormat("Connection Data Source: {0}, Initial Catalog: {1}", csb.DataSource, csb.InitialCatalog);
                System.Security.Principal.WindowsImpersonationContext impersonationContext = null;
                System.Security.Principal.WindowsIdentity currIdent = null;

                // With null credentials the connection string's own authentication is used
                // unchanged.
                if (null != dbCredentials)
                {
                    if (dbCredentials.Username.Contains("\\"))
                    {
                        logX.DebugFormat("Connecting using Windows Authentication with user: {0}", dbCredentials.Username);

                        currIdent = AuthenticationHelper.GetCurrentIdentity(dbCredentials.Username, dbCredentials.Password);
                        impersonationContext = currIdent.Impersonate();

                        // Integrated security uses the impersonated identity, so the connection
                        // must be opened while impersonation is active.
                        csb.IntegratedSecurity = true;
                    }
                    else
                    {
                        logX.DebugFormat("Connecting using SQL Authentication with user: {0}", dbCredentials.Username);

                        // SQL authentication puts the user name and password into the connection
                        // string.
                        csb.IntegratedSecurity = false;
                        csb.UserID = dbCredentials.Username;
                        csb.Password = dbCredentials.Password;
                    }
                }

                // With pooling off each call opens a new physical connection rather than reusing
                // one.
                csb.Pooling = false;
                csb.ApplicationName = appName;

                try
                {
                    using (System.Data.SqlClient.SqlConnection dbconn = new System.Data.SqlClient.SqlConnection(csb.ConnectionString))
                    {
                        dbconn.Open();

                        // Runs in order: pre, then the query with its reader, then post, all on
                        // the same open connection.
                        if (null != pre)
                        {
                            pre(dbconn);
                        }

                        if (null != query)
                        {
                            using (System.Data.SqlClient.SqlCommand cmd = new System.Data.SqlClient.SqlCommand(query, dbconn))
                            {
                                // adding the attribute to the call to increase the client-sql server timeout 
                                if (commandTimeoutInSeconds != 0)
                                {
                                    // A zero leaves the SqlCommand default timeout in place.
                                    cmd.CommandTimeout = commandTimeoutInSeconds;
                                }
                                // The reader is open only for the duration of rdr, which must not
                                // be null when a query is given.
                                using (System.Data.SqlClient.SqlDataReader reader = cmd.ExecuteReader())
                                {
                                    rdr(reader);
                                }
                            }
                        }

                        // post runs only after the reader is disposed, so it can issue new
                        // commands on the connection.
                        if (null != post)
                        {
                            post(dbconn);
                        }

                        dbconn.Close();
                    }
                }
                finally
                {
                    // Impersonation is undone in finally, so the thread returns to its own
                    // identity even when the query or a callback throws.
                    if (impersonationContext != null)
                    {
                        impersonationContext.Undo();
                        impersonationContext.Dispose();
                    }
                    if (currIdent != null)
                    {
                        currIdent.Dispose();
                    }
                }
            }
        }
    }
}
