/*
 * Schedules page component load-time collection for one farm and one scheduling group (high,
 * medium or low). The constructor's group picks the job name, and that name is what
 * DefaultJobSchedule maps to a default RunEvery value. When SubJobPerform runs, it stamps the
 * config database and loads the farm, stopping early if the farm is inactive. It then loads the
 * farm's servers and the pages in this group, and creates a GatherOnePageDetailLoadTime job for
 * each page that is active and flagged for component load timing. Each job is either run straight
 * away by the service engine or queued on the supplied work queue.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;

using BBS.TracerX;

using Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Objects;

using BlackHen.Threading;

namespace Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Jobs
{
    public class GatherPageDetailLoadTimes : JobParent 
    {
        /// <summary>
        /// One logger is shared by every instance of this job.
        /// </summary>
        static Logger logX = Logger.GetLogger("Melretro.SharePoint.DiagnosticManager.CoreServices");

        /// <summary>
        /// This is null when the two-argument constructor is used, and SubJobPerform then hands
        /// each per-page job to the service engine instead of queuing it.
        /// </summary>
        protected WorkQueue _jobPool;
        protected int _schedulingGroup;            // This gets set at the construcotr.  No accessor.

        #region Constructors

        /// <summary>
        /// An unknown priorityGroup makes DetermineJobName throw, so the constructor fails and no
        /// job object is produced.
        /// </summary>
        public GatherPageDetailLoadTimes(int SPFarmID, int priorityGroup )
            : base(SPFarmID)
        {
            _schedulingGroup = priorityGroup;
            DetermineJobName();
        }

        /// <summary>
        /// The job name is set before the pool is stored, so an invalid group throws before the
        /// pool is ever kept.
        /// </summary>
        public GatherPageDetailLoadTimes(int SPFarmID, WorkQueue jobPool, int priorityGroup)
            : base(SPFarmID)
        {
            _schedulingGroup = priorityGroup;
            DetermineJobName();
            _jobPool = jobPool;
        }
        #endregion

        #region Instance Methods

        public void DetermineJobName()
        {
            // The name must come from the group, because DefaultJobSchedule accepts only the three
            // names returned by the JobName_ methods.
            switch (_schedulingGroup)
            {
                case ((int)SchedulingGroup.High):
                    _JobName = JobName_High();
                    break;

                case ((int)SchedulingGroup.Medium):
                    _JobName = JobName_Medium();
                    break;

                case ((int)SchedulingGroup.Low):
                    _JobName = JobName_Low();
                    break;

                default:
                    throw new Exception("Unknown Scheduling Group: " + _schedulingGroup);

            }
        }

        #endregion

        #region Job Name and Defaults

        public static String JobName_High()
        {
            return "Gather Page Detail Load Times - High Frequency Group";
        }

        public static String JobName_Medium()
        {
            return "Gather Page Detail Load Times - Medium Frequency Group";
        }

        public static String JobName_Low()
        {
            return "Gather Page Detail Load Times - Low Frequency Group";
        }


        /// <summary>
        /// This is the inverse of DetermineJobName. For example,
        /// DefaultJobSchedule(JobName_Medium()) returns an active config with RunEvery 60, and any
        /// name other than the three group names throws.
        /// </summary>
        public static SPMonitorConfig DefaultJobSchedule(string JobName)
        {
            SPMonitorConfig newConfig = new SPMonitorConfig();

            newConfig.JobName = JobName;
            newConfig.Active = true;

            if (JobName.CompareTo(JobName_High()) == 0)
            {
                newConfig.RunEvery = 15;
            }
            else if (JobName.CompareTo(JobName_Medium()) == 0)
            {
                newConfig.RunEvery = 60;
            }
            else if (JobName.CompareTo(JobName_Low()) == 0)
            {
                newConfig.RunEvery = 240;
            }
            else
            {
                throw new Exception("Unknown Page Detail Job Name: " + JobName);
            }

            return newConfig;

        }

        #endregion

        public override void SubJobPerform()
        {
            using (logX.DebugCall())
            {
                SPMonitoredFarm _MonitoredFarm;
                List<SPMonitoredServer> _MonitoredServers;
                List<SPMonitoredPage> _Pages;

                try
                {
                    // The config database is stamped before the farm is loaded, so the run is
                    // recorded even when the farm turns out to be inactive.
                    timestampConfigDatabase();

                    _MonitoredFarm = CoreServices.Service.Helpers.RepositoryHelper.GetSPMonitoredFarm_byID(_SPFarmID);

                    if (!_MonitoredFarm.Active)
                    {
                        logX.DebugFormat("Farm ID {0} Name {1} is not active.  Skipping collection.", _MonitoredFarm.SPFarmID, _MonitoredFarm.FarmName);
                        return;
                    }

                    _MonitoredServers = CoreServices.Service.Helpers.RepositoryHelper.GetSPMonitoredServer_bySPFarmID(_MonitoredFarm.SPFarmID);

                    // Only pages in this job's scheduling group are fetched, so the three group
                    // jobs split the farm's pages between them.
                    _Pages = CoreServices.Service.Helpers.RepositoryHelper.GetSPMonitoredPages_byFarmIDComponentAnalysisSchedulingGroup(_MonitoredFarm.SPFarmID, _schedulingGroup);

                    foreach (CoreServices.Objects.SPMonitoredPage _Page in _Pages)
                    {
                        // The group query alone is not enough; pages that are inactive or not
                        // flagged for component load time are skipped here.
                        if ((_Page.Active) && (_Page.DoComponentLoadTime))
                        {
                            // Every per-page job gets the same server list, loaded once per run.
                            GatherOnePageDetailLoadTime detailLoadJob
                                     = new GatherOnePageDetailLoadTime(_SPFarmID, _MonitoredServers, _Page);
                            if (_jobPool == null)
                            {
                                ServiceEngine.Instance.RunJobOutOfBounds(detailLoadJob);
                            }
                            else
                            {
                                _jobPool.Add(detailLoadJob);
                            }
                        }
                    }
                }
                catch (Exception E)
                {
                    // Any failure, including one partway through the loop, is logged and
                    // swallowed. Jobs already started or queued stay as they are, and later pages
                    // are not scheduled.
                    logX.ErrorFormat("Error Caught scheduling component analysis: " + E.Message);
                }

            }

        }

    }
}
