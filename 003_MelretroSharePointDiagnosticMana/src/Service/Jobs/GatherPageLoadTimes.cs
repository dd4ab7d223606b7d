/*
 * Schedules page load time collection for one farm and one of three frequency groups. The group
 * number picks the job name, and DefaultJobSchedule maps those names back to run intervals. Each
 * run creates one GatherOnePageLoadTime job per eligible page in the group. When a WorkQueue is
 * supplied, the page jobs go onto it; otherwise each job is handed to ServiceEngine to run outside
 * any queue.
 */
namespace Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Jobs
{
    using System;
    using System.Collections.Generic;
    using Melretro.SharePoint.DiagnosticManager.CoreServices.Service;
    using Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers;
    using Melretro.SharePoint.DiagnosticManager.CoreServices.Objects;

    using BlackHen.Threading;

    using BBS.TracerX;
    
    
    
    public class GatherPageLoadTimes : JobParent
    {
        private static Logger logX = Logger.GetLogger("Melretro.SharePoint.DiagnosticManager.CoreServices");

        /// <summary>
        /// Optional queue shared with the caller. It is null after the two-argument constructor,
        /// which makes SubJobPerform run each page job through ServiceEngine instead.
        /// </summary>
        protected WorkQueue _jobPool;
        protected int _schedulingGroup = 0;

        public GatherPageLoadTimes(int SPFarmID, int priorityGroup):base(SPFarmID)
        {
            // Must be set before DetermineJobName, which reads it to choose the name.
            _schedulingGroup = priorityGroup;
            DetermineJobName();
        }
        public GatherPageLoadTimes(int SPFarmID, WorkQueue jobPool, int priorityGroup):base(SPFarmID)
        {
            _schedulingGroup = priorityGroup;
            DetermineJobName();

            _jobPool = jobPool;
        }

        public void DetermineJobName()
        {
            // Group 3 is high, 2 is medium and 1 is low frequency. Any other value throws, so a
            // constructor given such a group fails and no instance is created.
            switch (_schedulingGroup)
            {
                case 3: _JobName = JobName_High(); break;
                case 2: _JobName = JobName_Medium(); break;
                case 1: _JobName = JobName_Low(); break;
                default: throw (new Exception("Unknown Scheduling Group: " + _schedulingGroup));
            }
        }

        public static string JobName_High()
        {
            return "Gather Page Load Times - High Frequency Group";
        }

        public static string JobName_Medium()
        {
            return "Gather Page Load Times - Medium Frequency Group";
        }


        public static string JobName_Low()
        {
            return "Gather Page Load Times - Low Frequency Group";
        }

        /// <summary>
        /// Maps a job name to its default interval: high gives 1, medium 15 and low 60. For
        /// example, passing JobName_Medium() yields RunEvery 15. Names must match exactly by
        /// CompareTo; any other name throws.
        /// </summary>
        public static SPMonitorConfig DefaultJobSchedule(string JobName)
        {
            SPMonitorConfig config = new SPMonitorConfig();
            config.JobName = JobName;
            config.Active = true;
            if (JobName.CompareTo(JobName_High()) == 0)
            {
                config.RunEvery = 1;
            }
            else
            {
                if (JobName.CompareTo(JobName_Medium()) == 0)
                {
                    config.RunEvery = 15;
                }
                else
                {
                    if (JobName.CompareTo(JobName_Low()) == 0)
                    {
                        config.RunEvery = 60;
                    }
                    else
                    {
                        throw (new Exception("Unknown Page Load Time Job Name: " + JobName));
                    }
                }
            }
            return config;
        }
        public override void SubJobPerform()
        {
            using (logX.DebugCall())
            {
                try
                {
                    // Stamped before the farm check, so a run on an inactive farm is still
                    // recorded.
                    timestampConfigDatabase();

                    SPMonitoredFarm spFarm = RepositoryHelper.GetSPMonitoredFarm_byID(_SPFarmID);

                    if (!spFarm.Active)
                    {
                        logX.DebugFormat("Farm ID {0} Name {1} is not active.  Skipping collection.", spFarm.SPFarmID, spFarm.FarmName);
                        return;
                    }

                    List<SPMonitoredServer> monitoredServers = RepositoryHelper.GetSPMonitoredServer_bySPFarmID(spFarm.SPFarmID);
                    // Only pages assigned to this job's scheduling group are loaded, so the three
                    // frequency jobs split a farm's pages between them.
                    List<SPMonitoredPage> pages = RepositoryHelper.GetSPMonitoredPages_byFarmIDSchedulingGroup(spFarm.SPFarmID, _schedulingGroup);

                    foreach (SPMonitoredPage page in pages)
                    {
                        if ((page.Active) && (page.DoLoadTime))
                        {
                            // Every page job receives the same monitoredServers list.
                            GatherOnePageLoadTime job = new GatherOnePageLoadTime(_SPFarmID, monitoredServers, page);
                            if (_jobPool == null)
                            {
                                ServiceEngine.Instance.RunJobOutOfBounds(job);
                            }
                            else
                            {
                                // Queued jobs are not waited on here; this run ends as soon as all
                                // pages are scheduled.
                                _jobPool.Add(job);
                            }

                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any exception is logged and swallowed, and pages after the failing point are
                    // not scheduled in this run.
                    logX.ErrorFormat("Error caught scheduling page loads: " + ex.Message);
                }
            }
        }

    }
}
