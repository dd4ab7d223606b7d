/*
 * Tests the alert rules and their helpers against a MetricCache that each test's constructor
 * reloads. The cache holds three metrics, message templates, per-server and per-page thresholds
 * and two metric groups. Server checks go through SPAlert.CheckServerMetric, which takes server
 * 7's threshold and formats the heading from the cached template. LookupMT is tested for which
 * record wins and for when none is found. Alert responses are matched by metric group and by state
 * change, and SnmpNotificationProvider is checked by capturing its UDP trap on loopback.
 * DynamicCounter's rate calculation is tested on its own.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Melretro.SharePoint.DiagnosticManager.CoreServices;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Objects;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers;
using Xunit;

namespace Tests.CoreServices
{
    /// <summary>
    /// The alert rules that read the metric tables, with MetricCache filled as the service fills it
    /// after reading the repository. One collection, since the cache is process-wide.
    /// </summary>
    [Collection("MetricCache")]
    public class MetricRulesTests
    {
        /// <summary>
        /// Aliases of the metric IDs whose cache entries, thresholds and groups the constructor
        /// sets up.
        /// </summary>
        const int Cpu = CoreGlobals.Metric_OSProcessorTime;
        const int FreeDisk = CoreGlobals.Metric_OSDiskPercentFree;
        const int PageLoad = CoreGlobals.Metric_PageLoadTime;
        /// <summary>
        /// Server 7 in farm 3 matches the thresholds keyed by SPServerID 7, and its name fills {0}
        /// in the heading template.
        /// </summary>
        static readonly SPMonitoredServer server = new SPMonitoredServer() { SPServerID = 7, SPFarmID = 3, ServerName = "wfe1" };

        /// <summary>
        /// xUnit builds a new instance for each test, so the cache is reloaded before every test in
        /// this class.
        /// </summary>
        public MetricRulesTests()
        {
            SPMetricInfo cpu = new SPMetricInfo() { Metric = Cpu, Name = "CPU Usage Total (Percent)", Description = "CPU time used", Comments = "", SupportsWaitingPeriod = false };
            SPMetricInfo disk = new SPMetricInfo() { Metric = FreeDisk, Name = "Free Disk (Percent)", SupportsWaitingPeriod = false };
            SPMetricInfo page = new SPMetricInfo() { Metric = PageLoad, Name = "Page Load Time (ms)", SupportsWaitingPeriod = false };
            List<SPMetricMetaDataMessage> messages = new List<SPMetricMetaDataMessage>();
            // Every metric gets the same templates, where {0} receives the server name and {1} the
            // value, as the heading assertion shows.
            foreach (int m in new[] { Cpu, FreeDisk, PageLoad })
                messages.Add(new SPMetricMetaDataMessage() { Metric = m, HeaderTemplate = "Value is {1} on {0}", BodyTemplate = "Server {0}: {1}", TodoTemplate = "" });
            // For server 7, CPU warns at 75 and is critical at 90, and free disk is a lower limit
            // that warns at 20 and is critical at 10. Server 8's free-disk record is disabled, and
            // it has no CPU record. Page load has a page-5 record at 4000/8000 and a server-7
            // record at 1/2, so a lookup has to pick between them.
            List<SPMetricThreshold> thresholds = new List<SPMetricThreshold>()
            {
                new SPMetricThreshold() { Metric = Cpu, SPServerID = 7, WarningThreshold = 75, CriticalThreshold = 90 },
                new SPMetricThreshold() { Metric = FreeDisk, SPServerID = 7, WarningThreshold = 20, CriticalThreshold = 10, ThresholdIsUpperLimit = false },
                new SPMetricThreshold() { Metric = FreeDisk, SPServerID = 8, Enabled = false },
                new SPMetricThreshold() { Metric = PageLoad, SPMonitoredPageID = 5, WarningThreshold = 4000, CriticalThreshold = 8000 },
                new SPMetricThreshold() { Metric = PageLoad, SPServerID = 7, WarningThreshold = 1, CriticalThreshold = 2 }
            };
            List<SPMetricGroup> groups = new List<SPMetricGroup>()
            {
                new SPMetricGroup() { MetricGroup = CoreGlobals.Metric_Group_Server },
                new SPMetricGroup() { MetricGroup = CoreGlobals.Metric_Group_Page }
            };
            // The last argument maps a metric group to its metrics: the page group yields page
            // load, and any other group yields CPU and free disk.
            MetricCache.Instance.Load(new List<SPMetricInfo>() { cpu, disk, page }, messages, thresholds, groups,
                g => g == CoreGlobals.Metric_Group_Page ? new List<SPMetricInfo>() { page } : new List<SPMetricInfo>() { cpu, disk });
        }

        [Fact]
        public void ACounterCookedFromTwoSamplesKeepsItsRateWhenCookedAgain()
        {
            DynamicCounter previous = new DynamicCounter(1000, 0, 1000000, 0);
            DynamicCounter counter = new DynamicCounter(1600, 2000000, 1000000, 0);

            // The second call cooks against the same previous sample again. The assertion expects
            // the same 300 as after one call, so repeating the call must not compound the rate.
            counter.CalculateCooked(previous);
            counter.CalculateCooked(previous);

            Assert.Equal(300.0, counter.Cooked);
        }

        [Fact]
        public void ServerMetricRaisesCriticalWarningOrOkAgainstItsServersThreshold()
        {
            SPOSStatistics stats = new SPOSStatistics() { SPServerID = 7, AlertServer = server };

            // With thresholds 75 and 90, 95 is critical, 80 is a warning and 50 is OK. The OK
            // result still comes back as an alert, but an inactive one.
            SPAlert critical = SPAlert.CheckServerMetric(Cpu, 95, server, stats, false, null);
            SPAlert warning = SPAlert.CheckServerMetric(Cpu, 80, server, stats, false, null);
            SPAlert ok = SPAlert.CheckServerMetric(Cpu, 50, server, stats, false, null);

            Assert.Equal(CoreGlobals.MonitoredStateFlags.Critical, critical.Severity);
            Assert.True(critical.Active);
            Assert.Equal(7, critical.SPServerID);
            // The value may be formatted with a fraction and either decimal separator depending on
            // culture, so the pattern allows 95 followed by any run of dots, commas and zeros.
            Assert.Matches("^Value is 95[.,0]* on wfe1$", critical.Heading);
            Assert.Equal(CoreGlobals.MonitoredStateFlags.Warning, warning.Severity);
            Assert.Equal(CoreGlobals.MonitoredStateFlags.OK, ok.Severity);
            Assert.False(ok.Active);
        }

        [Fact]
        public void LowerLimitThresholdAlertsOnValuesBelowIt()
        {
            SPOSStatistics stats = new SPOSStatistics() { SPServerID = 7, AlertServer = server };

            // With ThresholdIsUpperLimit false the comparison is reversed: 5 is below the critical
            // 10, 15 is below the warning 20, and 50 is above both.
            Assert.Equal(CoreGlobals.MonitoredStateFlags.Critical, SPAlert.CheckServerMetric(FreeDisk, 5, server, stats, false, null).Severity);
            Assert.Equal(CoreGlobals.MonitoredStateFlags.Warning, SPAlert.CheckServerMetric(FreeDisk, 15, server, stats, false, null).Severity);
            Assert.Equal(CoreGlobals.MonitoredStateFlags.OK, SPAlert.CheckServerMetric(FreeDisk, 50, server, stats, false, null).Severity);
        }

        [Fact]
        public void ThresholdLookupTakesThePageRecordAndSkipsDisabledOrMissingOnes()
        {
            SPMonitoredPage page = new SPMonitoredPage() { SPMonitoredPageID = 5 };
            SPMonitoredServer other = new SPMonitoredServer() { SPServerID = 8, SPFarmID = 3 };

            // Page load has both a page-5 record and a server-7 record; passing the page yields
            // the page record with warning 4000, not the server's 1.
            SPMetricThreshold pageThreshold = SPAlert.LookupMT(3, server, page, PageLoad);

            Assert.Equal(5, pageThreshold.SPMonitoredPageID);
            Assert.Equal(4000, pageThreshold.WarningThreshold);
            // Server 8's disabled free-disk record counts as none, and it has no CPU record, so
            // both lookups return null. A metric unknown to the cache throws a plain Exception.
            Assert.Null(SPAlert.LookupMT(3, other, null, FreeDisk));
            Assert.Null(SPAlert.LookupMT(3, other, null, Cpu));
            Assert.Throws<Exception>(() => SPAlert.LookupMT(3, server, null, 99999));
        }

        [Fact]
        public void AlertResponseMatchesRaisedAlertsOfItsMetricGroupAndJoinsRecipients()
        {
            SPAlertResponse response = new SPAlertResponse() { DoEMail = true, EMailRecipients = "ops@example.test", DoSnmp = true };
            response.MetricGroups.Add(SPAlertResponseMetricGroups.ServerPerformanceMetrics);
            SPAlert raised = new SPAlert() { Metric = Cpu, Active = true, Severity = CoreGlobals.MonitoredStateFlags.Warning, StateEvent = CoreGlobals.StateEvent.OK_WARNING, RequiresEMailAddrs = "dba@example.test" };
            SPAlert pageAlert = new SPAlert() { Metric = PageLoad, Active = true, Severity = CoreGlobals.MonitoredStateFlags.Critical, StateEvent = CoreGlobals.StateEvent.OK_CRITICAL };
            SPAlert unchanged = new SPAlert() { Metric = Cpu, Active = true, Severity = CoreGlobals.MonitoredStateFlags.Warning, StateEvent = CoreGlobals.StateEvent.WARNING_WARNING };

            // A match also marks the alert with the response's actions, e-mail and SNMP but no
            // event log. It appends the response's recipients to the alert's own, separated by a
            // semicolon.
            Assert.True(response.MatchesAlert(raised));
            Assert.True(raised.RequiresEMail && raised.RequiresSNMP && !raised.RequiresELog);
            Assert.Equal("dba@example.test;ops@example.test", raised.RequiresEMailAddrs);
            // The page-load alert lies outside the response's group, and the WARNING_WARNING alert
            // is no change of state, so neither matches.
            Assert.False(response.MatchesAlert(pageAlert));
            Assert.False(response.MatchesAlert(unchanged));
        }

        [Fact]
        public void SnmpTrapCarriesTheAlertToTheConfiguredReceiver()
        {
            // Binding to port 0 lets the operating system pick a free loopback port. The
            // ten-second receive timeout makes Receive throw rather than hang if no trap arrives.
            using (UdpClient receiver = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                receiver.Client.ReceiveTimeout = 10000;
                int port = ((IPEndPoint)receiver.Client.LocalEndPoint).Port;
                SPAlert alert = new SPAlert() { Metric = Cpu, Heading = "CPU usage is 95%", Message = "too busy", Instance = "_Total", Severity = CoreGlobals.MonitoredStateFlags.Critical, Value = 95 };

                Assert.True(new SnmpNotificationProvider("127.0.0.1", port, "monitoring").Send(alert));

                IPEndPoint from = null;
                byte[] packet = receiver.Receive(ref from);
                // Text fields sit as raw bytes inside the BER encoding, so decoding the whole
                // packet as UTF-8 finds the community string, heading and severity name. The first
                // byte 0x30 is the outer SEQUENCE tag.
                string text = Encoding.UTF8.GetString(packet);
                Assert.Equal(0x30, packet[0]);
                Assert.Contains("monitoring", text);
                Assert.Contains("CPU usage is 95%", text);
                Assert.Contains("Critical", text);
                // SNMPv1 Trap-PDU, enterprise-specific (6) with the metric as the specific code.
                Assert.Contains((byte)0xA4, packet);
                // In BER this is an INTEGER of length 1 holding generic-trap 6, followed by a
                // two-byte INTEGER holding the metric high byte first. A position above 0 rules
                // out a match at the packet's start.
                int generic = IndexOf(packet, new byte[] { 0x02, 0x01, 0x06, 0x02, 0x02, (byte)(Cpu >> 8), (byte)(Cpu & 0xFF) });
                Assert.True(generic > 0);
            }
        }

        /// <summary>
        /// Returns the first index at which part occurs in data, or -1. The bound on i keeps data[i
        /// + j] in range, and an empty part matches at 0.
        /// </summary>
        private static int IndexOf(byte[] data, byte[] part)
        {
            for (int i = 0; i + part.Length <= data.Length; i++)
            {
                int j = 0;
                while (j < part.Length && data[i + j] == part[j]) j++;
                if (j == part.Length) return i;
            }
            return -1;
        }
    }
}
