/*
 * Defines the farm item count job: its name, a default schedule, and a run that only timestamps
 * the configuration database. Unlike the interval-based defaults elsewhere, its schedule sets
 * RunEvery to zero and UseInterval to false, with RunAtTime set instead.
 */
namespace Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Jobs
{
    using System;

    using Melretro.SharePoint.DiagnosticManager.CoreServices.Objects;

    using BBS.TracerX;

    public class GatherSPItemCounts : JobParent
    {
        private static Logger logX = Logger.GetLogger("Melretro.SharePoint.DiagnosticManager.CoreServices");

        public GatherSPItemCounts(int SPFarmID):base(SPFarmID)
        {
            _JobName = JobName();
        }

        public static string JobName()
        {
            return "Gather Farm Item Counts";
        }

        public static SPMonitorConfig DefaultJobSchedule()
        {
            SPMonitorConfig job = new SPMonitorConfig();
            job.JobName = JobName();
            job.Active = true;
            job.RunEvery = 0;
            job.UseInterval = false;
            job.RunAtTime = new DateTime(1970, 1, 1, 1, 0, 0);
            return job;

        }

        public override void SubJobPerform()
        {
            using (logX.InfoCall())
            {
                timestampConfigDatabase();
            }
        }
    }
}
