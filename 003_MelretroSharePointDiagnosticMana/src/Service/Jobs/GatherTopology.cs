/*
 * Defines the topology job, whose run only timestamps the configuration database and whose default
 * schedule is inactive, plus static setup helpers for newly monitored objects. Three helpers seed
 * alert thresholds from the metric metadata: server-level metrics for a new server, page metrics
 * for a new page, and content summary metrics for a new farm. Each scopes its rows by setting one
 * of SPServerID, SPMonitoredPageID or SPFarmID and zeroing the other two, then reloads
 * MetricCache. CreateInitialScheduleRecords gives a new farm its job schedule rows, and
 * RollOutScheduleRecords adds any missing rows for every farm; both use each job class's
 * DefaultJobSchedule.
 */
namespace Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Jobs
{
    using System;
    using System.Collections.Generic;

    using Melretro.SharePoint.DiagnosticManager.CoreServices.Objects;
    using Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers;

    using BBS.TracerX;

    public class GatherTopology : JobParent
    {
        private static Logger logX = Logger.GetLogger("Melretro.SharePoint.DiagnosticManager.CoreServices");

        public GatherTopology(int SPFarmID):base(SPFarmID)
        {
            // This name is also the key that RollOutScheduleRecords matches against stored
            // schedule rows.
            _JobName = JobName();
        }
        public static string JobName()
        {
            return "Gather Topology";
        }

        public static SPMonitorConfig DefaultJobSchedule()
        {
            SPMonitorConfig job = new SPMonitorConfig();
            job.JobName = JobName();
            job.Active = false;  // this job is unused
            job.RunEvery = 1440; // 24 hours
            return job;

        }

        public override void SubJobPerform()
        {
            using(logX.InfoCall())
            {
                // The run does nothing beyond stamping the configuration database.
                timestampConfigDatabase();
            }
        }
        
        ///<summary>
        /// this method creates a Metric Threshold definition for the server level metrics.  If there exist a farm level record, it will
        /// use this farm's setting is establishing the default value for the new threshold record.
        /// </summary>
        public static void CreateInitialThresholdRecords(int SPServerID)
        {
            // Only DoEmail and DoEventLog are taken from the threshold cached for 31000. When none
            // is found, a new SPMetricThreshold supplies its own values for those two flags.
            SPMetricThreshold template = MetricCache.Instance.FindMetricThreshold(31000);
            if (template == null)
            {
                template = new SPMetricThreshold();
            }

            // The full metadata list is read on each call and filtered per metric.
            List<SPMetricMetaData> metaData = RepositoryHelper.GetSPMetricMetaData();
            foreach (SPMetricMetaData md in metaData)
            {
                // Server-level metrics are those that are neither page nor content summary
                // metrics.
                if ((!MetricCache.IsPageMetric(md.Metric)) && (!MetricCache.IsContentSummaryMetric(md.Metric)))
                {
                    // Each qualifying metric gets one new row per call. The metadata supplies the
                    // thresholds, enable flags, limit direction and delay.
                    RepositoryHelper.AddSPMetricThreshold(new SPMetricThreshold()
                    {
                        Metric = md.Metric
                        ,
                        SPServerID = SPServerID
                        ,
                        SPMonitoredPageID = 0
                        ,
                        SPFarmID = 0
                        ,
                        Enabled = md.AlertEnabledDefault
                        ,
                        CriticalThreshold = md.DefaultCriticalValue
                        ,
                        WarningThreshold = md.DefaultWarningValue
                        ,
                        WarningEnabled = md.WarningEnabled
                        ,
                        CriticalEnabled = md.CriticalEnabled
                        ,
                        ThresholdIsUpperLimit = md.ThresholdIsUpperLimit
                        ,
                        DelayMinutes = md.DelayMinutes
                        ,
                        DoEmail = template.DoEmail
                        ,
                        DoEventLog = template.DoEventLog
                    });
                }
            }

           // Reloaded once after all inserts rather than after each row.
           MetricCache.Instance.Reload();
        }

        ///<summary>
        /// this method creates a Metric Threshold definition for the PAGE LEVEL or CONTENT SUMMARY metrics.  If there exist a farm level record, it will
        /// use this farm's setting is establishing the default value for the new threshold record.
        /// </summary>
        public static void CreateInitialPageThresholdRecords(int SPMonitoredPageID)
        {
            // Two notification templates are used. Page load metrics copy DoEmail and DoEventLog
            // from the threshold found for 31013, and other page metrics copy them from the one
            // found for 31015. Each falls back to a new SPMetricThreshold when nothing is found.
            SPMetricThreshold tpl_pg = MetricCache.Instance.FindMetricThreshold(31013);
            if (tpl_pg == null)
            {
                tpl_pg = new SPMetricThreshold();
            }

            SPMetricThreshold tpl_co = MetricCache.Instance.FindMetricThreshold(31015);
            if (tpl_co == null)
            {
                tpl_co = new SPMetricThreshold();
            }

            List<SPMetricMetaData> metaData = RepositoryHelper.GetSPMetricMetaData();
            // The variable is reused, but a new instance is built for each metric before it is
            // added.
            SPMetricThreshold th;
            foreach (SPMetricMetaData md in metaData)
            {
                // Metrics that are not page metrics are skipped here, including content summary
                // ones, which CreateInitialFarmThresholdRecords creates per farm.
                if (MetricCache.IsPageMetric(md.Metric))
                {
                    th = new SPMetricThreshold();
                    th.Metric = md.Metric;
                    th.SPServerID = 0;
                    th.SPFarmID = 0;
                    // Server and farm are zeroed so the row is scoped to this page alone.
                    th.SPMonitoredPageID = SPMonitoredPageID;
                    th.Enabled = md.AlertEnabledDefault;
                    th.CriticalThreshold = md.DefaultCriticalValue;
                    th.WarningThreshold = md.DefaultWarningValue;
                    th.WarningEnabled = md.WarningEnabled;
                    th.CriticalEnabled = md.CriticalEnabled;
                    th.ThresholdIsUpperLimit = md.ThresholdIsUpperLimit;
                    th.DelayMinutes = md.DelayMinutes;
                    if (MetricCache.IsPageLoadMetric(th.Metric))
                    {
                        th.DoEmail = tpl_pg.DoEmail;
                        th.DoEventLog = tpl_pg.DoEventLog;
                    }
                    else
                    {
                        th.DoEmail = tpl_co.DoEmail;
                        th.DoEventLog = tpl_co.DoEventLog;
                    }
                    RepositoryHelper.AddSPMetricThreshold(th);
                }
            }

           // Reloaded once after every page row has been added.
           MetricCache.Instance.Reload();
        }

        ///<summary>
        /// this method creates a Metric Threshold definition for the Content Summary level metrics.  The repository's content
        /// alert settings establish the default notification values for the new threshold records.
        /// </summary>
        public static void CreateInitialFarmThresholdRecords(int SPFarmID)
        {
            // The local defaults are event log on and e-mail off. Each is passed as the fallback
            // to the repository lookup, and the resulting values apply to every content summary
            // threshold created below.
            bool doEventLog = true;
            bool doEMail = false;
            doEventLog = GroomDatabase.GetSPRepositoryInfo_boolValWithDefault("ISPDM.Global.ContentEventLog", doEventLog);
            doEMail = GroomDatabase.GetSPRepositoryInfo_boolValWithDefault("ISPDM.Global.ContentEMail", doEMail);

            List<SPMetricMetaData> metaData = RepositoryHelper.GetSPMetricMetaData();
            foreach (SPMetricMetaData md in metaData)
            {
                // Only content summary metrics are created here, scoped to the farm.
                if (MetricCache.IsContentSummaryMetric(md.Metric))
                {
                    // Notification flags come from the repository values read above, not from a
                    // cached template as in the server and page creators.
                    RepositoryHelper.AddSPMetricThreshold(new SPMetricThreshold()
                    {
                        Metric = md.Metric
                        ,
                        SPServerID = 0
                        ,
                        SPMonitoredPageID = 0
                        ,
                        SPFarmID = SPFarmID
                        ,
                        Enabled = md.AlertEnabledDefault
                        ,
                        CriticalThreshold = md.DefaultCriticalValue
                        ,
                        WarningThreshold = md.DefaultWarningValue
                        ,
                        WarningEnabled = md.WarningEnabled
                        ,
                        CriticalEnabled = md.CriticalEnabled
                        ,
                        ThresholdIsUpperLimit = md.ThresholdIsUpperLimit
                        ,
                        DelayMinutes = md.DelayMinutes
                        ,
                        DoEmail = doEMail
                        ,
                        DoEventLog = doEventLog
                    });
                }
            }

            // Reloaded after all farm rows are added.
            MetricCache.Instance.Reload();
        }

        public static void CreateInitialScheduleRecords(int SPFarmID)
        {
            // if there are existing farms being monitored, replicate their settings to the new farm
            // if not, then copy the defaults from the code into the repository
            List<SPMonitoredFarm> monitoredFarms = RepositoryHelper.GetSPMonitoredFarms();
            // Copies only from the first listed farm, and only when that farm is not the new one.
            // For example, farms 5 and 9 with new farm 9 copy farm 5's rows. A list holding only
            // farm 9, or no farms at all, falls back to the code defaults.
            if ((monitoredFarms.Count > 0) && (monitoredFarms[0].SPFarmID != SPFarmID))
            {
                // Every field of the source farm's rows is carried over except the id and farm,
                // which are changed before insertion.
                List<SPMonitorConfig> monitoredJobs = RepositoryHelper.GetSPMonitorConfig(monitoredFarms[0].SPFarmID);
                foreach (SPMonitorConfig exJob in monitoredJobs)
                {
                    exJob.SPConfigID = 0;  // reset so it is added as a new record
                    exJob.SPFarmID = SPFarmID;  // now it belongs to this farm
                    RepositoryHelper.AddSPMonitorConfig(exJob);
                }
            }
            else
            {
                // This branch writes the same fourteen job names that RollOutScheduleRecords
                // checks, each with its class default and this farm's id.
                SPMonitorConfig jobConfig = GatherTopology.DefaultJobSchedule();
                jobConfig.SPFarmID = SPFarmID;
                RepositoryHelper.AddSPMonitorConfig(jobConfig);
                jobConfig = GatherTopologyRemotely.DefaultJobSchedule();
                jobConfig.SPFarmID = SPFarmID;
                RepositoryHelper.AddSPMonitorConfig(jobConfig);
                jobConfig = GatherTopologyViaWebPart.DefaultJobSchedule();
                jobConfig.SPFarmID = SPFarmID;
                RepositoryHelper.AddSPMonitorConfig(jobConfig);
                jobConfig = GatherServerPerfMetrics.DefaultJobSchedule();
                jobConfig.SPFarmID = SPFarmID;
                RepositoryHelper.AddSPMonitorConfig(jobConfig);
                jobConfig = GatherSiteData.DefaultJobSchedule();
                jobConfig.SPFarmID = SPFarmID;
                RepositoryHelper.AddSPMonitorConfig(jobConfig);
                jobConfig = GatherSPItemCounts.DefaultJobSchedule();
                jobConfig.SPFarmID = SPFarmID;
                RepositoryHelper.AddSPMonitorConfig(jobConfig);
                // One call per frequency group, because DefaultJobSchedule picks RunEvery 1, 15 or
                // 60 from the name passed.
                jobConfig = GatherPageLoadTimes.DefaultJobSchedule(GatherPageLoadTimes.JobName_High());
                jobConfig.SPFarmID = SPFarmID;
                RepositoryHelper.AddSPMonitorConfig(jobConfig);
                jobConfig = GatherPageLoadTimes.DefaultJobSchedule(GatherPageLoadTimes.JobName_Medium());
                jobConfig.SPFarmID = SPFarmID;
                RepositoryHelper.AddSPMonitorConfig(jobConfig);
                jobConfig = GatherPageLoadTimes.DefaultJobSchedule(GatherPageLoadTimes.JobName_Low());
                jobConfig.SPFarmID = SPFarmID;
                RepositoryHelper.AddSPMonitorConfig(jobConfig);
                jobConfig = GatherPageDetailLoadTimes.DefaultJobSchedule(GatherPageDetailLoadTimes.JobName_High());
                jobConfig.SPFarmID = SPFarmID;
                RepositoryHelper.AddSPMonitorConfig(jobConfig);
                jobConfig = GatherPageDetailLoadTimes.DefaultJobSchedule(GatherPageDetailLoadTimes.JobName_Medium());
                jobConfig.SPFarmID = SPFarmID;
                RepositoryHelper.AddSPMonitorConfig(jobConfig);
                jobConfig = GatherPageDetailLoadTimes.DefaultJobSchedule(GatherPageDetailLoadTimes.JobName_Low());
                jobConfig.SPFarmID = SPFarmID;
                RepositoryHelper.AddSPMonitorConfig(jobConfig);
                jobConfig = GroomDatabase.DefaultJobSchedule();
                jobConfig.SPFarmID = SPFarmID;
                RepositoryHelper.AddSPMonitorConfig(jobConfig);
                jobConfig = GatherDatabaseFragmentation.DefaultJobSchedule();
                jobConfig.SPFarmID = SPFarmID;
                RepositoryHelper.AddSPMonitorConfig(jobConfig);
            }
        }


        /// <summary>
        /// For every monitored farm, adds a default row for each of the fourteen job names it lacks
        /// and leaves existing rows untouched. For example, a farm holding only the three page load
        /// rows receives the other eleven.
        /// </summary>
        public static void RollOutScheduleRecords()
        {
            List<SPMonitoredFarm> monitoredFarms = RepositoryHelper.GetSPMonitoredFarms();
            foreach (SPMonitoredFarm farm in monitoredFarms)
            {
                // Rows are read per farm, so the flags below describe only the current farm.
                List<SPMonitorConfig> monitoredJobs = RepositoryHelper.GetSPMonitorConfig(farm.SPFarmID);
                
                // One flag per job name written by the default branch of
                // CreateInitialScheduleRecords. All start false and are set by the scan below.
                bool has_Gather_Topology = false;
                bool has_Gather_Topology_Remotely = false;
                bool has_Gather_Topology_ViaWebPart = false;
                bool has_Gather_ServerPerfMetrics = false;
                bool has_Gather_SiteData = false;
                bool has_Gather_SPItemCounts = false;
                bool has_Gather_PageLoadTimes_High = false;
                bool has_Gather_PageLoadTimes_Medium = false;
                bool has_Gather_PageLoadTimes_Low = false;
                bool has_Gather_PageDetailLoadTimes_High = false;
                bool has_Gather_PageDetailLoadTimes_Medium = false;
                bool has_Gather_PageDetailLoadTimes_Low = false;
                bool has_Groom_Database = false;
                bool has_Gather_DBFragmentation = false;

                foreach (SPMonitorConfig exJob in monitoredJobs)
                {
                    // Names match only when CompareTo returns 0. That comparison is
                    // case-sensitive, so a row whose name differs even in case counts as missing
                    // and a default row is added beside it.
                    if (exJob.JobName.CompareTo(GatherTopology.JobName())==0)
                    {
                        has_Gather_Topology = true;
                    }
                    if (exJob.JobName.CompareTo(GatherTopologyRemotely.JobName())==0)
                    {
                        has_Gather_Topology_Remotely = true;
                    }
                    if (exJob.JobName.CompareTo(GatherTopologyViaWebPart.JobName())==0)
                    {
                        has_Gather_Topology_ViaWebPart = true;
                    }
                    if (exJob.JobName.CompareTo(GatherServerPerfMetrics.JobName())==0)
                    {
                        has_Gather_ServerPerfMetrics = true;
                    }
                    if (exJob.JobName.CompareTo(GatherSiteData.JobName())==0)
                    {
                        has_Gather_SiteData = true;
                    }
                    if (exJob.JobName.CompareTo(GatherSPItemCounts.JobName())==0)
                    {
                        has_Gather_SPItemCounts = true;
                    }
                    if (exJob.JobName.CompareTo(GatherPageLoadTimes.JobName_High())==0)
                    {
                        has_Gather_PageLoadTimes_High = true;
                    }
                    if (exJob.JobName.CompareTo(GatherPageLoadTimes.JobName_Medium())==0)
                    {
                        has_Gather_PageLoadTimes_Medium = true;
                    }
                    if (exJob.JobName.CompareTo(GatherPageLoadTimes.JobName_Low())==0)
                    {
                        has_Gather_PageLoadTimes_Low = true;
                    }
                    if (exJob.JobName.CompareTo(GatherPageDetailLoadTimes.JobName_High())==0)
                    {
                        has_Gather_PageDetailLoadTimes_High = true;
                    }
                    if (exJob.JobName.CompareTo(GatherPageDetailLoadTimes.JobName_Medium())==0)
                    {
                        has_Gather_PageDetailLoadTimes_Medium = true;
                    }
                    if (exJob.JobName.CompareTo(GatherPageDetailLoadTimes.JobName_Low())==0)
                    {
                        has_Gather_PageDetailLoadTimes_Low = true;
                    }
                    if (exJob.JobName.CompareTo(GroomDatabase.JobName())==0)
                    {
                        has_Groom_Database = true;
                    }
                    if (exJob.JobName.CompareTo(GatherDatabaseFragmentation.JobName())==0)
                    {
                        has_Gather_DBFragmentation = true;
                    }
                }

                // add missing records
                if (! has_Gather_Topology)
                {
                    // GatherTopology's default has Active false, so a backfilled row arrives
                    // disabled.
                    SPMonitorConfig jobConfig = GatherTopology.DefaultJobSchedule();
                    jobConfig.SPFarmID = farm.SPFarmID;
                    RepositoryHelper.AddSPMonitorConfig(jobConfig);
                }
                if (! has_Gather_Topology_Remotely)
                {
                    SPMonitorConfig jobConfig = GatherTopologyRemotely.DefaultJobSchedule();
                    jobConfig.SPFarmID = farm.SPFarmID;
                    RepositoryHelper.AddSPMonitorConfig(jobConfig);
                }
                if (! has_Gather_Topology_ViaWebPart)
                {
                    SPMonitorConfig jobConfig = GatherTopologyViaWebPart.DefaultJobSchedule();
                    jobConfig.SPFarmID = farm.SPFarmID;
                    RepositoryHelper.AddSPMonitorConfig(jobConfig);
                }
                if (! has_Gather_ServerPerfMetrics)
                {
                    SPMonitorConfig jobConfig = GatherServerPerfMetrics.DefaultJobSchedule();
                    jobConfig.SPFarmID = farm.SPFarmID;
                    RepositoryHelper.AddSPMonitorConfig(jobConfig);
                }
                if (! has_Gather_SiteData)
                {
                    SPMonitorConfig jobConfig = GatherSiteData.DefaultJobSchedule();
                    jobConfig.SPFarmID = farm.SPFarmID;
                    RepositoryHelper.AddSPMonitorConfig(jobConfig);
                }
                if (! has_Gather_SPItemCounts)
                {
                    SPMonitorConfig jobConfig = GatherSPItemCounts.DefaultJobSchedule();
                    jobConfig.SPFarmID = farm.SPFarmID;
                    RepositoryHelper.AddSPMonitorConfig(jobConfig);
                }
                if (! has_Gather_PageLoadTimes_High)
                {
                    // Each page load group is checked and backfilled separately, so a farm missing
                    // only the low group gets just that row, with RunEvery 60.
                    SPMonitorConfig jobConfig = GatherPageLoadTimes.DefaultJobSchedule(GatherPageLoadTimes.JobName_High());
                    jobConfig.SPFarmID = farm.SPFarmID;
                    RepositoryHelper.AddSPMonitorConfig(jobConfig);
                }
                if (! has_Gather_PageLoadTimes_Medium)
                {
                    SPMonitorConfig jobConfig = GatherPageLoadTimes.DefaultJobSchedule(GatherPageLoadTimes.JobName_Medium());
                    jobConfig.SPFarmID = farm.SPFarmID;
                    RepositoryHelper.AddSPMonitorConfig(jobConfig);
                }
                if (! has_Gather_PageLoadTimes_Low)
                {
                    SPMonitorConfig jobConfig = GatherPageLoadTimes.DefaultJobSchedule(GatherPageLoadTimes.JobName_Low());
                    jobConfig.SPFarmID = farm.SPFarmID;
                    RepositoryHelper.AddSPMonitorConfig(jobConfig);
                }
                if (! has_Gather_PageDetailLoadTimes_High)
                {
                    SPMonitorConfig jobConfig = GatherPageDetailLoadTimes.DefaultJobSchedule(GatherPageDetailLoadTimes.JobName_High());
                    jobConfig.SPFarmID = farm.SPFarmID;
                    RepositoryHelper.AddSPMonitorConfig(jobConfig);
                }
                if (! has_Gather_PageDetailLoadTimes_Medium)
                {
                    SPMonitorConfig jobConfig = GatherPageDetailLoadTimes.DefaultJobSchedule(GatherPageDetailLoadTimes.JobName_Medium());
                    jobConfig.SPFarmID = farm.SPFarmID;
                    RepositoryHelper.AddSPMonitorConfig(jobConfig);
                }
                if (! has_Gather_PageDetailLoadTimes_Low)
                {
                    SPMonitorConfig jobConfig = GatherPageDetailLoadTimes.DefaultJobSchedule(GatherPageDetailLoadTimes.JobName_Low());
                    jobConfig.SPFarmID = farm.SPFarmID;
                    RepositoryHelper.AddSPMonitorConfig(jobConfig);
                }
                if (! has_Groom_Database)
                {
                    SPMonitorConfig jobConfig = GroomDatabase.DefaultJobSchedule();
                    jobConfig.SPFarmID = farm.SPFarmID;
                    RepositoryHelper.AddSPMonitorConfig(jobConfig);
                }
                if (! has_Gather_DBFragmentation)
                {
                    // The last of the fourteen checks; a farm with no schedule rows at all
                    // receives every default here.
                    SPMonitorConfig jobConfig = GatherDatabaseFragmentation.DefaultJobSchedule();
                    jobConfig.SPFarmID = farm.SPFarmID;
                    RepositoryHelper.AddSPMonitorConfig(jobConfig);
                }
            }
        }
    }
}
