namespace Melretro.SharePoint.DiagnosticManager.CoreServices.Service
{
    /// <summary>
    /// The Scheduler.Status values in which the remote API serves: started, and finished with
    /// collection suspended (as after a licence check), so that keys can still be set.
    /// </summary>
    public static class SchedulerStates
    {
        public const int Started = Scheduler.STATUS_STARTED;
        public const int Finished = Scheduler.STATUS_SUSPENDED;
    }
}
