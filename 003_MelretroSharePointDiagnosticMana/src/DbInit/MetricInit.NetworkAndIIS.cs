/*
 * Seeds definitions for network and IIS performance metrics. Each protected method builds one
 * SPMetricInfo that names a WMI performance class and counter, then hands it and its related
 * records to RepositoryHelper. Every method follows the same order: fill the SPMetricInfo, pass it
 * to AddSPMetricInfo, tie its Metric id to group ids, add extensions where needed, then add a
 * message template record and a threshold record. The only value these calls share is
 * newMetric.Metric, so the id assigned at the top of a method is what links every record that
 * method creates. The network metrics gather every interface instance of a raw-data class. The IIS
 * metrics read one total instance, and the three ASP.NET ones also list alternative class names
 * under labels.
 */
using System.Data.SqlClient;

using Melretro.SharePoint.DiagnosticManager.CoreServices.Objects;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers;

namespace Melretro.SharePoint.DiagnosticManager.CoreServices.DbInit
{
    public partial class MetricInit
    {
        /// <summary>
        /// Seeds the hung redirector sessions metric with id 31051. It reads a single instance of
        /// the Redirector raw-data class instead of gathering every instance, so its templates have
        /// no interface placeholder.
        /// </summary>
        protected void Init_Metric_NetRedirector_ServerSessionsHung()
        {
            SPMetricInfo newMetric = new SPMetricInfo();
            newMetric.Metric = 31051;
            newMetric.Name = "Redirector Sessions Hung (Count)";
            newMetric.Url = "http://www.vendor.example/";
            newMetric.Category = "Network";
            newMetric.Rank = 50;
            newMetric.Description = @"Network Redirector Sessions Hung on the SharePoint server.";
            newMetric.IsWMICounter = true;
            // Requests Queued and Requests Rejected use this same counter type. The byte and
            // packet rate metrics share a different value, the connection metrics a third, and
            // Requests Per Second a fourth. A new metric should take its type from an existing
            // metric that reads the same kind of counter.
            newMetric.CounterType = 65536;
            newMetric.WMIObjectName = "Win32_PerfRawData_PerfNet_Redirector";
            newMetric.WMIObjectCounter = "ServerSessionsHung";
            newMetric.WMIGatherAllInstances = false;
            // The instance to read is left empty, and only WMIInstanceNameOverride carries _Total.
            // The connection metrics instead put _Total into WMIObjectInstance itself, and
            // Requests Per Second puts __Total__ there. Keep to whichever pattern matches the
            // metric being copied.
            newMetric.WMIObjectInstance = "";
            newMetric.WMIInstanceNameOverride = "_Total";

            // Set to zero for the whole-number counts in this file. The network rate metrics and
            // Requests Per Second do not set DisplayDecimalPlaces at all.
            newMetric.DisplayDecimalPlaces = 0;

            // Passed before anything else. Every later call refers to this metric only through
            // newMetric.Metric, never a literal, so changing the id above moves all of this
            // method's records together.
            RepositoryHelper.AddSPMetricInfo(newMetric);

            //
            // Tie the new SPMetric to the various Groups
            // 
            // All Default (Recommended) Settings
            RepositoryHelper.AddSPMetricGroupTie(newMetric.Metric, 1);
            // All Risk Based Security Settings
            RepositoryHelper.AddSPMetricGroupTie(newMetric.Metric, 10);
            // All Server Stress Settings
            RepositoryHelper.AddSPMetricGroupTie(newMetric.Metric, 17);
            // All SharePoint Web Server Settings
            RepositoryHelper.AddSPMetricGroupTie(newMetric.Metric, 24);
            
            // Going by the wording of the templates, {0} stands where the server name reads and
            // {1} where the measured value reads. This metric has no {2} because it is not
            // gathered per instance.
            RepositoryHelper.AddSPMetricMetaDataMessage(
                new SPMetricMetaDataMessage()
                {
                    Metric = newMetric.Metric,
                    MessageID = 0,
                    EventID = 0,
                    HeaderTemplate = "Redirector Sessions Hung is {1}",
                    BodyTemplate = "SharePoint Server {0} - The number of redirector sessions hung is {1}.",
                    TodoTemplate = "Redirector Sessions Hung is {1} on {0}"   
                });

            // The range is 0 to 100, with a warning value of 1 and a critical value of 5. A single
            // hung session already reaches the warning value, and five reach the critical one.
            // Alerting is on by default.
            RepositoryHelper.AddSPMetricMetaData_NoUpdate(
                new SPMetricMetaData
                {
                    Metric = newMetric.Metric,
                    MinValue = 0,
                    MaxValue = 100,
                    DefaultWarningValue = 1,
                    DefaultCriticalValue = 5,
                    DoNotifications = true,
                    DefaultMessageID = 0,
                    AlertEnabledDefault = true
                });

        }
        /// <summary>
        /// Seeds the received byte rate with id 31052. WMIGatherAllInstances is true and no
        /// instance is named, so every network interface instance of the class is gathered. That is
        /// why each of its templates carries an interface placeholder, {2}.
        /// </summary>
        protected void Init_Metric_Network_BytesReceivedPersec()
        {
            SPMetricInfo newMetric = new SPMetricInfo();
            newMetric.Metric = 31052;
            newMetric.Name = "Network Bytes Received Per Second (Count)";
            newMetric.Url = "http://www.vendor.example/";
            newMetric.Category = "Network";
            newMetric.Rank = 50;
            newMetric.Description = @"Network Bytes Received per second on the SharePoint server.";
            newMetric.IsWMICounter = true;
            // The sent, total and packets metrics below share this counter type because they read
            // the same NetworkInterface raw-data class.
            newMetric.CounterType = 272696576;
            newMetric.WMIObjectName = "Win32_PerfRawData_Tcpip_NetworkInterface";
            newMetric.WMIObjectCounter = "BytesReceivedPersec";
            newMetric.WMIGatherAllInstances = true;

            // As in every method here, the metric is passed before its group ties so that all
            // later calls can key on newMetric.Metric.
            RepositoryHelper.AddSPMetricInfo(newMetric);

            //
            // Tie the new SPMetric to the various Groups
            // 
            // All Default (Recommended) Settings
            RepositoryHelper.AddSPMetricGroupTie(newMetric.Metric, 1);
            // All Risk Based Security Settings
            RepositoryHelper.AddSPMetricGroupTie(newMetric.Metric, 10);
            // All Server Stress Settings
            RepositoryHelper.AddSPMetricGroupTie(newMetric.Metric, 17);
            // All SharePoint Web Server Settings
            RepositoryHelper.AddSPMetricGroupTie(newMetric.Metric, 24);

            
            // {1} is followed by /s in every template, so the value is presented as a rate. {2}
            // names the interface whose instance produced that value.
            RepositoryHelper.AddSPMetricMetaDataMessage(
                new SPMetricMetaDataMessage()
                {
                    Metric = newMetric.Metric,
                    MessageID = 0,
                    EventID = 0,
                    HeaderTemplate = "Bytes Received is {1}/s for Interface {2}",
                    BodyTemplate = "SharePoint Server {0} - The number of bytes received is {1}/s for interface {2}.",
                    TodoTemplate = "Bytes Received is {1}/s on {0} for Interface {2}"
                });

            // The values step up by a factor of 100, then 10: warning 1,000,000, critical
            // 100,000,000, ceiling 1,000,000,000 per second. The sent, total and packets methods
            // repeat these same three numbers, so a change of scale has to be made in each of
            // them.
            RepositoryHelper.AddSPMetricMetaData_NoUpdate(
                new SPMetricMetaData
                {
                    Metric = newMetric.Metric,
                    MinValue = 0,
                    MaxValue = 1000000000,
                    DefaultWarningValue = 1000000,   // 1 MB a second
                    DefaultCriticalValue = 100000000, //Anybody remember those six megabyte Modems.  100 MB a second
                    DoNotifications = true,
                    DefaultMessageID = 0,
                    AlertEnabledDefault = true
                });

        }
        /// <summary>
        /// Seeds the sent byte rate with id 31053. It differs from the received metric only in its
        /// id, name, description, counter name and template wording.
        /// </summary>
        protected void Init_Metric_Network_BytesSentPersec()
        {
            SPMetricInfo newMetric = new SPMetricInfo();
            newMetric.Metric = 31053;
            newMetric.Name = "Network Bytes Sent Per Second (Count)";
            newMetric.Url = "http://www.vendor.example/";
            newMetric.Category = "Network";
            newMetric.Rank = 50;
            newMetric.Description = @"Network Bytes Sent per second on the SharePoint server.";
            newMetric.IsWMICounter = true;
            newMetric.CounterType = 272696576;
            newMetric.WMIObjectName = "Win32_PerfRawData_Tcpip_NetworkInterface";
            newMetric.WMIObjectCounter = "BytesSentPersec";
            // All instances are gathered, exactly as for received bytes, so each interface yields
            // its own value.
            newMetric.WMIGatherAllInstances = true;

            RepositoryHelper.AddSPMetricInfo(newMetric);

            //
            // Tie the new SPMetric to the various Groups
            // 
            // All Default (Recommended) Settings
            RepositoryHelper.AddSPMetricGroupTie(newMetric.Metric, 1);
            // All Risk Based Security Settings
            RepositoryHelper.AddSPMetricGroupTie(newMetric.Metric, 10);
            // All Server Stress Settings
            RepositoryHelper.AddSPMetricGroupTie(newMetric.Metric, 17);
            // All SharePoint Web Server Settings
            RepositoryHelper.AddSPMetricGroupTie(newMetric.Metric, 24);


            // The templates use "via" where the received metric uses "for". {2} still carries the
            // interface name.
            RepositoryHelper.AddSPMetricMetaDataMessage(
                new SPMetricMetaDataMessage()
                {
                    Metric = newMetric.Metric,
                    MessageID = 0,
                    EventID = 0,
                    HeaderTemplate = "Bytes Sent is {1}/s via Interface {2}",
                    BodyTemplate = "SharePoint Server {0} - The number of bytes sent is {1}/s via interface {2}.",
                    TodoTemplate = "Bytes Sent is {1}/s on {0} via Interface {2}"
                });

            // These thresholds are identical to the received metric's, so sending and receiving
            // trip warning and critical at the same byte rates.
            RepositoryHelper.AddSPMetricMetaData_NoUpdate(
                new SPMetricMetaData
                {
                    Metric = newMetric.Metric,
                    MinValue = 0,
                    MaxValue = 1000000000,
                    DefaultWarningValue = 1000000,   // 1 MB a second
                    DefaultCriticalValue = 100000000, //Anybody remember those six megabyte Modems.  100 MB a second
                    DoNotifications = true,
                    DefaultMessageID = 0,
                    AlertEnabledDefault = true
                });

        }
        /// <summary>
        /// Seeds the total byte rate with id 31054. The Windows counter it reads is the sum of the
        /// bytes sent and received on each interface.
        /// </summary>
        protected void Init_Metric_Network_BytesTotalPersec()
        {
            SPMetricInfo newMetric = new SPMetricInfo();
            newMetric.Metric = 31054;
            newMetric.Name = "Network Bytes Total Per Second (Count)";
            newMetric.Url = "http://www.vendor.example/";
            newMetric.Category = "Network";
            newMetric.Rank = 50;
            newMetric.Description = @"Network Bytes Total per second on the SharePoint server.";
            newMetric.IsWMICounter = true;
            newMetric.CounterType = 272696576;
            newMetric.WMIObjectName = "Win32_PerfRawData_Tcpip_NetworkInterface";
            // Because this counter sums both directions, it can cross a threshold that neither
            // direction crosses on its own.
            newMetric.WMIObjectCounter = "BytesTotalPersec";
            newMetric.WMIGatherAllInstances = true;

            RepositoryHelper.AddSPMetricInfo(newMetric);

            //
            // Tie the new SPMetric to the various Groups
            // 
            // All Default (Recommended) Settings
            RepositoryHelper.AddSPMetricGroupTie(newMetric.Metric, 1);
            // All Risk Based Security Settings
            RepositoryHelper.AddSPMetricGroupTie(newMetric.Metric, 10);
            // All Server Stress Settings
            RepositoryHelper.AddSPMetricGroupTie(newMetric.Metric, 17);
            // All SharePoint Web Server Settings
            RepositoryHelper.AddSPMetricGroupTie(newMetric.Metric, 24);


            // Apart from its verb and preposition wording, this template set has the same layout
            // as the received and sent templates.
            RepositoryHelper.AddSPMetricMetaDataMessage(
                new SPMetricMetaDataMessage()
                {
                    Metric = newMetric.Metric,
                    MessageID = 0,
                    EventID = 0,
                    HeaderTemplate = "Bytes Total is {1}/s on Interface {2}",
                    BodyTemplate = "SharePoint Server {0} - The number of bytes total is {1}/s on interface {2}.",
                    TodoTemplate = "Bytes Total is {1}/s on {0} on Interface {2}"
                });

            // Worked example: 600,000 bytes received plus 500,000 sent gives a total of 1,100,000
            // per second. That total is above the 1,000,000 warning value, while each direction
            // alone stays below it.
            RepositoryHelper.AddSPMetricMetaData_NoUpdate(
                new SPMetricMetaData
                {
                    Metric = newMetric.Metric,
                    MinValue = 0,
                    MaxValue = 1000000000,
                    DefaultWarningValue = 1000000,   // 1 MB a second
                    DefaultCriticalValue = 100000000, //Anybody remember those six megabyte Modems.  100 MB a second
                    DoNotifications = true,
                    DefaultMessageID = 0,
                    AlertEnabledDefault = true
                });

        }

        /// <summary>
        /// Seeds the packet rate with id 31055. It reads the same NetworkInterface class as the
        /// byte metrics, with the same counter type and all-instance gathering.
        /// </summary>
        protected void Init_Metric_Network_PacketsPersec()
        {
            SPMetricInfo newMetric = new SPMetricInfo();
            newMetric.Metric = 31055;
            newMetric.Name = "Network Packets Per Second (Count)";
            newMetric.Url = "http://www.vendor.example/";
            newMetric.Category = "Network";
            newMetric.Rank = 50;
            newMetric.Description = @"Network Packets per second on the SharePoint server.";
            newMetric.IsWMICounter = true;
            newMetric.CounterType = 272696576;
            newMetric.WMIObjectName = "Win32_PerfRawData_Tcpip_NetworkInterface";
            newMetric.WMIObjectCounter = "PacketsPersec";
            newMetric.WMIGatherAllInstances = true;

            // Everything after this call keys on 31055 through newMetric.Metric. The group ties
            // match the other four network metrics: 1, 10, 17 and 24.
            RepositoryHelper.AddSPMetricInfo(newMetric);

            //
            // Tie the new SPMetric to the various Groups
            // 
            // All Default (Recommended) Settings
            RepositoryHelper.AddSPMetricGroupTie(newMetric.Metric, 1);
            // All Risk Based Security Settings
            RepositoryHelper.AddSPMetricGroupTie(newMetric.Metric, 10);
            // All Server Stress Settings
            RepositoryHelper.AddSPMetricGroupTie(newMetric.Metric, 17);
            // All SharePoint Web Server Settings
            RepositoryHelper.AddSPMetricGroupTie(newMetric.Metric, 24);


            RepositoryHelper.AddSPMetricMetaDataMessage(
                new SPMetricMetaDataMessage()
                {
                    Metric = newMetric.Metric,
                    MessageID = 0,
                    EventID = 0,
                    HeaderTemplate = "Network Packets is {1}/s on Interface {2}",
                    BodyTemplate = "SharePoint Server {0} - The number of network packets is {1}/s on interface {2}.",
                    TodoTemplate = "Network Packets is {1}/s on {0} on Interface {2}"
                });

            // The numeric thresholds are the byte metrics' values, here applied to a packet count.
            // AlertEnabledDefault is false, which no other metric in this file does, so thresholds
            // exist but alerting starts off.
            RepositoryHelper.AddSPMetricMetaData_NoUpdate(
                new SPMetricMetaData
                {
                    Metric = newMetric.Metric,
                    MinValue = 0,
                    MaxValue = 1000000000,
                    DefaultWarningValue = 1000000,
                    DefaultCriticalValue = 100000000,
                    DoNotifications = true,
                    DefaultMessageID = 0,
                    AlertEnabledDefault = false
                });

        }


        /// <summary>
        /// Seeds the IIS requests per second metric with id 31011. It is tied to groups 1, 8, 18
        /// and 25, whereas the network metrics use 1, 10, 17 and 24.
        /// </summary>
        protected void Init_Metric_IISRequestsPerSecond()
        {
            SPMetricInfo newMetric = new SPMetricInfo();
            newMetric.Metric = 31011;
            newMetric.Name = "IIS Requests Per Second (Count)";
            newMetric.Url = "http://www.vendor.example/";
            newMetric.Category = "IIS";
            newMetric.Rank = 50;
            newMetric.Description = @"Number of IIS web requests per second on the SharePoint web front end.";
            newMetric.IsWMICounter = true;
            // This counter type value is used by no other metric in this file.
            newMetric.CounterType = 272696320;
            newMetric.WMIObjectName = "Win32_PerfRawData_ASPNET_ASPNETApplications";
            newMetric.WMIObjectCounter = "RequestsPerSec";
            newMetric.WMIGatherAllInstances = false;
            // ASP.NET Applications classes name their aggregate instance __Total__, with double
            // underscores. This differs from the _Total used by the Redirector and W3SVC classes
            // elsewhere in this file.
            newMetric.WMIObjectInstance = "__Total__";

            // The metric is flagged as dynamic, and the function is named by a string.
            // WMIObjectName above is the same class listed under the IISPlain label below, so the
            // plain class doubles as the base definition.
            newMetric.IsDynamicWMI = true;
            newMetric.DynamicWMIFunction = "UseIISVersionToDetermineWMI";

            RepositoryHelper.AddSPMetricInfo(newMetric);

            //
            // Tie the new SPMetric to the various Groups
            // 
            // All Default (Recommended) Settings
            RepositoryHelper.AddSPMetricGroupTie(newMetric.Metric, 1);
            // All IIS Settings
            RepositoryHelper.AddSPMetricGroupTie(newMetric.Metric, 8);
            // All SharePoint Web Server Settings
            RepositoryHelper.AddSPMetricGroupTie(newMetric.Metric, 18);
            // All Front (End) End Web Server Settings
            RepositoryHelper.AddSPMetricGroupTie(newMetric.Metric, 25);
            

            //
            // Now add the WMI Extensions
            //
            AddSPMetricInfoExtension(newMetric.Metric, "IISPlain", "Win32_PerfRawData_ASPNET_ASPNETApplications", "RequestsPerSec");
            // Each label pairs a variant, Plain, 2.0 or 4.0, with an optional " 64" suffix. All
            // six entries pass the same counter name and change only the class name.
            AddSPMetricInfoExtension(newMetric.Metric, "IIS2.0", "Win32_PerfRawData_ASPNET2050727_ASPNETAppsv2050727", "RequestsPerSec");
            AddSPMetricInfoExtension(newMetric.Metric, "IIS4.0", "Win32_PerfRawData_ASPNET4030319_ASPNETAppsv4030319", "RequestsPerSec");
            // The 64 entries differ from their 32-bit counterparts only by the _64 segment in the
            // class name. A new variant needs both forms to keep the list paired.
            AddSPMetricInfoExtension(newMetric.Metric, "IISPlain 64", "Win32_PerfRawData_ASPNET_64_ASPNETApplications", "RequestsPerSec");
            AddSPMetricInfoExtension(newMetric.Metric, "IIS2.0 64", "Win32_PerfRawData_ASPNET_64_2050727_ASPNETAppsv2050727", "RequestsPerSec");
            AddSPMetricInfoExtension(newMetric.Metric, "IIS4.0 64", "Win32_PerfRawData_ASPNET_64_4030319_ASPNETAppsv4030319", "RequestsPerSec");

            RepositoryHelper.AddSPMetricMetaDataMessage(
                new SPMetricMetaDataMessage()
                {
                    Metric = newMetric.Metric,
                    MessageID = 0,
                    EventID = 0,
                    HeaderTemplate = "IIS Requests Per Second is {1}",
                    BodyTemplate = "SharePoint Server {0} - The IIS Server Requests per second is {1} for {2}.",
                    TodoTemplate = "IIS Requests Per Second is {1} on {0}"
                });

            // The range is 0 to 10,000 requests per second, with a warning value of 100 and a
            // critical value of 1,000. That is a tenfold step, and the critical value sits at one
            // tenth of the ceiling.
            RepositoryHelper.AddSPMetricMetaData_NoUpdate(
                new SPMetricMetaData
                {
                    Metric = newMetric.Metric,
                    MinValue = 0,
                    MaxValue = 10000,
                    DefaultWarningValue = 100,
                    DefaultCriticalValue = 1000,
                    DoNotifications = true,
                    DefaultMessageID = 0,
                    AlertEnabledDefault = true
                });

        }

        /// <summary>
        /// Seeds the IIS current connections metric with id 31012. It reads the _Total instance of
        /// the W3SVC WebService class directly, with no dynamic class choice and no extensions.
        /// </summary>
        protected void Init_Metric_IISCurrentConnections()
        {
            SPMetricInfo newMetric = new SPMetricInfo();
            newMetric.Metric = 31012;
            newMetric.Name = "IIS Current Connections (Count)";
            newMetric.Url = "http://www.vendor.example/";
            newMetric.Category = "IIS";
            newMetric.Rank = 50;
            newMetric.Description = @"Number of IIS Current Connections on the SharePoint web front end computer.";
            newMetric.IsWMICounter = true;
            newMetric.CounterType = 4260864;
            // This is a PerfFormattedData class, which WMI returns as calculated values. Every
            // other metric in this file reads a PerfRawData class.
            newMetric.WMIObjectName = "Win32_PerfFormattedData_W3SVC_WebService";
            newMetric.WMIObjectCounter = "CurrentConnections";
            newMetric.WMIGatherAllInstances = false;
            newMetric.WMIObjectInstance = "_Total";

            // NeverTurnOff is set only on this metric and on IIS Maximum Connections.
            newMetric.NeverTurnOff = true;

            newMetric.DisplayDecimalPlaces = 0;

            RepositoryHelper.AddSPMetricInfo(newMetric);

            //
            // Tie the new SPMetric to the various Groups
            // 
            // All Default (Recommended) Settings
            RepositoryHelper.AddSPMetricGroupTie(newMetric.Metric, 1);
            // All IIS Settings
            RepositoryHelper.AddSPMetricGroupTie(newMetric.Metric, 8);
            // All SharePoint Web Server Settings
            RepositoryHelper.AddSPMetricGroupTie(newMetric.Metric, 18);
            // All Front (End) End Web Server Settings
            RepositoryHelper.AddSPMetricGroupTie(newMetric.Metric, 25);

            // These templates have no {2}, since only the single _Total instance is read.
            RepositoryHelper.AddSPMetricMetaDataMessage(
                new SPMetricMetaDataMessage()
                {
                    Metric = newMetric.Metric,
                    MessageID = 0,
                    EventID = 0,
                    HeaderTemplate = "IIS Current Connections is {1}",
                    BodyTemplate = "SharePoint Server {0} - The IIS Server has {1} current connections active.",
                    TodoTemplate = "IIS Current Connections is {1} on {0}"
                });

            // The range is 0 to 10,000, with warning at 1,500 and critical at 5,000. Warning is
            // therefore reached well before half the critical count.
            RepositoryHelper.AddSPMetricMetaData_NoUpdate(
                new SPMetricMetaData
                {
                    Metric = newMetric.Metric,
                    MinValue = 0,
                    MaxValue = 10000,
                    DefaultWarningValue = 1500,
                    DefaultCriticalValue = 5000,
                    DoNotifications = true,
                    DefaultMessageID = 0,
                    AlertEnabledDefault = true
                });

        }

        /// <summary>
        /// Seeds the IIS maximum connections metric with id 31080. It uses the same class,
        /// instance, counter type, flags and groups as current connections, and reads the
        /// MaximumConnections counter instead.
        /// </summary>
        protected void Init_Metric_IISMaxConnections()
        {
            SPMetricInfo newMetric = new SPMetricInfo();
            newMetric.Metric = 31080;
            newMetric.Name = "IIS Maximum Connections (Count)";
            newMetric.Url = "http://www.vendor.example/";
            newMetric.Category = "IIS";
            newMetric.Rank = 50;
            newMetric.Description = @"Maximum Number of IIS Connections on the SharePoint web front end computer.";
            newMetric.IsWMICounter = true;
            newMetric.CounterType = 4260864;
            newMetric.WMIObjectName = "Win32_PerfFormattedData_W3SVC_WebService";
            newMetric.WMIObjectCounter = "MaximumConnections";
            newMetric.WMIGatherAllInstances = false;
            newMetric.WMIObjectInstance = "_Total";

            newMetric.NeverTurnOff = true;

            // Zero decimal places, matching current connections, since both read the same
            // formatted class.
            newMetric.DisplayDecimalPlaces = 0;

            RepositoryHelper.AddSPMetricInfo(newMetric);

            //
            // Tie the new SPMetric to the various Groups
            // 
            // All Default (Recommended) Settings
            RepositoryHelper.AddSPMetricGroupTie(newMetric.Metric, 1);
            // All IIS Settings
            RepositoryHelper.AddSPMetricGroupTie(newMetric.Metric, 8);
            // All SharePoint Web Server Settings
            RepositoryHelper.AddSPMetricGroupTie(newMetric.Metric, 18);
            // All Front (End) End Web Server Settings
            RepositoryHelper.AddSPMetricGroupTie(newMetric.Metric, 25);


            RepositoryHelper.AddSPMetricMetaDataMessage(
                new SPMetricMetaDataMessage()
                {
                    Metric = newMetric.Metric,
                    MessageID = 0,
                    EventID = 0,
                    HeaderTemplate = "IIS Maximum Connections is {1}",
                    BodyTemplate = "SharePoint Server {0} - The IIS Server has {1} maximum connections.",
                    TodoTemplate = "IIS Maximum Connections is {1} on {0}"
                });

            // The critical value of 5,000 is shared with current connections. The warning value is
            // higher here, at 2,500 against 1,500.
            RepositoryHelper.AddSPMetricMetaData_NoUpdate(
                new SPMetricMetaData
                {
                    Metric = newMetric.Metric,
                    MinValue = 0,
                    MaxValue = 10000,
                    DefaultWarningValue = 2500,
                    DefaultCriticalValue = 5000,
                    DoNotifications = true,
                    DefaultMessageID = 0,
                    AlertEnabledDefault = true
                });

        }

        /// <summary>
        /// Seeds the IIS requests queued metric with id 31028. It reads the ASP.NET class rather
        /// than the ASP.NET Applications class that Requests Per Second uses.
        /// </summary>
        protected void Init_Metric_IISRequestsQueued()
        {
            SPMetricInfo newMetric = new SPMetricInfo();
            newMetric.Metric = 31028;
            newMetric.Name = "IIS Requests Queued (Count)";
            newMetric.Url = "http://www.vendor.example/";
            newMetric.Category = "IIS";
            newMetric.Rank = 50;
            newMetric.Description = @"Number of IIS web requests waiting in the queue on the SharePoint web front end.";
            newMetric.IsWMICounter = true;
            newMetric.CounterType = 65536;
            newMetric.WMIObjectName = "Win32_PerfRawData_ASPNET_ASPNET";
            newMetric.WMIObjectCounter = "RequestsQueued";
            newMetric.WMIGatherAllInstances = false;
            newMetric.WMIObjectInstance = "";
            // As with redirector sessions hung, the instance is left empty and only the override
            // carries _Total. This differs from the __Total__ instance set on Requests Per Second.
            newMetric.WMIInstanceNameOverride = "_Total";

            // The dynamic flag and function string are the same as on Requests Per Second. The
            // candidate classes listed below, though, belong to the ASP.NET class family, not the
            // Applications family.
            newMetric.IsDynamicWMI = true;
            newMetric.DynamicWMIFunction = "UseIISVersionToDetermineWMI";

            newMetric.DisplayDecimalPlaces = 0;

            RepositoryHelper.AddSPMetricInfo(newMetric);

            //
            // Tie the new SPMetric to the various Groups
            // 
            // All Default (Recommended) Settings
            RepositoryHelper.AddSPMetricGroupTie(newMetric.Metric, 1);
            // All IIS Settings
            RepositoryHelper.AddSPMetricGroupTie(newMetric.Metric, 8);
            // All SharePoint Web Server Settings
            RepositoryHelper.AddSPMetricGroupTie(newMetric.Metric, 18);
            // All Front (End) End Web Server Settings
            RepositoryHelper.AddSPMetricGroupTie(newMetric.Metric, 25);


            //
            // Now add the WMI Extensions
            //
            AddSPMetricInfoExtension(newMetric.Metric, "IISPlain", "Win32_PerfRawData_ASPNET_ASPNET", "RequestsQueued");
            // These class names use ASPNETv2050727 and ASPNETv4030319 without "Apps". A list
            // copied from Requests Per Second would therefore name different classes.
            AddSPMetricInfoExtension(newMetric.Metric, "IIS2.0", "Win32_PerfRawData_ASPNET2050727_ASPNETv2050727", "RequestsQueued");
            AddSPMetricInfoExtension(newMetric.Metric, "IIS4.0", "Win32_PerfRawData_ASPNET4030319_ASPNETv4030319", "RequestsQueued");
            AddSPMetricInfoExtension(newMetric.Metric, "IISPlain 64", "Win32_PerfRawData_ASPNET_64_ASPNET", "RequestsQueued");
            AddSPMetricInfoExtension(newMetric.Metric, "IIS2.0 64", "Win32_PerfRawData_ASPNET_64_2050727_ASPNETv2050727", "RequestsQueued");
            AddSPMetricInfoExtension(newMetric.Metric, "IIS4.0 64", "Win32_PerfRawData_ASPNET_64_4030319_ASPNETv4030319", "RequestsQueued");

            // Only the body template uses {2}, matching the Requests Per Second templates.
            RepositoryHelper.AddSPMetricMetaDataMessage(
                new SPMetricMetaDataMessage()
                {
                    Metric = newMetric.Metric,
                    MessageID = 0,
                    EventID = 0,
                    HeaderTemplate = "IIS Requests Queued is {1}",
                    BodyTemplate = "SharePoint Server {0} - The IIS Server Requests queued is {1} for {2}.",
                    TodoTemplate = "IIS Requests Queued is {1} on {0}"
                });

            // The range is 0 to 100 queued requests, with warning at 10 and critical at 90. That
            // leaves a wide band between the two values.
            RepositoryHelper.AddSPMetricMetaData_NoUpdate(
                new SPMetricMetaData
                {
                    Metric = newMetric.Metric,
                    MinValue = 0,
                    MaxValue = 100,
                    DefaultWarningValue = 10,
                    DefaultCriticalValue = 90,
                    DoNotifications = true,
                    DefaultMessageID = 0,
                    AlertEnabledDefault = true
                });

        }

        /// <summary>
        /// Seeds the IIS requests rejected metric with id 31029. Its setup is the same as Requests
        /// Queued apart from the id, name, description, counter name, templates and thresholds.
        /// </summary>
        protected void Init_Metric_IISRequestsRejected()
        {
            SPMetricInfo newMetric = new SPMetricInfo();
            newMetric.Metric = 31029;
            newMetric.Name = "IIS Requests Rejected (Count)";
            newMetric.Url = "http://www.vendor.example/";
            newMetric.Category = "IIS";
            newMetric.Rank = 50;
            newMetric.Description = @"Number of IIS web requests rejected per second on the SharePoint web front end.";
            newMetric.IsWMICounter = true;
            newMetric.CounterType = 65536;
            newMetric.WMIObjectName = "Win32_PerfRawData_ASPNET_ASPNET";
            newMetric.WMIObjectCounter = "RequestsRejected";
            newMetric.WMIGatherAllInstances = false;
            newMetric.WMIObjectInstance = "";
            newMetric.WMIInstanceNameOverride = "_Total";

            newMetric.IsDynamicWMI = true;
            newMetric.DynamicWMIFunction = "UseIISVersionToDetermineWMI";

            newMetric.DisplayDecimalPlaces = 0;

            // From here on the records key on 31029, and the groups are the same four as the other
            // IIS metrics.
            RepositoryHelper.AddSPMetricInfo(newMetric);

            //
            // Tie the new SPMetric to the various Groups
            // 
            // All Default (Recommended) Settings
            RepositoryHelper.AddSPMetricGroupTie(newMetric.Metric, 1);
            // All IIS Settings
            RepositoryHelper.AddSPMetricGroupTie(newMetric.Metric, 8);
            // All SharePoint Web Server Settings
            RepositoryHelper.AddSPMetricGroupTie(newMetric.Metric, 18);
            // All Front (End) End Web Server Settings
            RepositoryHelper.AddSPMetricGroupTie(newMetric.Metric, 25);

          
            //
            // Now add the WMI Extensions
            //
            AddSPMetricInfoExtension(newMetric.Metric, "IISPlain", "Win32_PerfRawData_ASPNET_ASPNET", "RequestsRejected");
            // This list repeats the six classes used by Requests Queued, with RequestsRejected as
            // the counter.
            AddSPMetricInfoExtension(newMetric.Metric, "IIS2.0", "Win32_PerfRawData_ASPNET2050727_ASPNETv2050727", "RequestsRejected");
            AddSPMetricInfoExtension(newMetric.Metric, "IIS4.0", "Win32_PerfRawData_ASPNET4030319_ASPNETv4030319", "RequestsRejected");
            AddSPMetricInfoExtension(newMetric.Metric, "IISPlain 64", "Win32_PerfRawData_ASPNET_64_ASPNET", "RequestsRejected");
            AddSPMetricInfoExtension(newMetric.Metric, "IIS2.0 64", "Win32_PerfRawData_ASPNET_64_2050727_ASPNETv2050727", "RequestsRejected");
            AddSPMetricInfoExtension(newMetric.Metric, "IIS4.0 64", "Win32_PerfRawData_ASPNET_64_4030319_ASPNETv4030319", "RequestsRejected");
          
            // The template layout matches Requests Queued: {2} appears only in the body.
            RepositoryHelper.AddSPMetricMetaDataMessage(
                new SPMetricMetaDataMessage()
                {
                    Metric = newMetric.Metric,
                    MessageID = 0,
                    EventID = 0,
                    HeaderTemplate = "IIS Requests Rejected is {1}",
                    BodyTemplate = "SharePoint Server {0} - The IIS Server Requests rejected is {1} for {2}.",
                    TodoTemplate = "IIS Requests Rejected is {1} on {0}"
                });

            // The range is 0 to 100, with warning at 1 and critical at 2. The first rejected
            // request reaches the warning value, and a second one reaches critical.
            RepositoryHelper.AddSPMetricMetaData_NoUpdate(
                new SPMetricMetaData
                {
                    Metric = newMetric.Metric,
                    MinValue = 0,
                    MaxValue = 100,
                    DefaultWarningValue = 1,
                    DefaultCriticalValue = 2,
                    DoNotifications = true,
                    DefaultMessageID = 0,
                    AlertEnabledDefault = true
                });

        }

    }
}
