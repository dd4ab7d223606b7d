namespace Melretro.SharePoint.DiagnosticManager.CoreServices.Service
{
    /// <summary>How often a monitored page is measured; the values are CoreGlobals' PageSchedulingGroup_* constants.</summary>
    public enum SchedulingGroup
    {
        High = CoreGlobals.PageSchedulingGroup_High,
        Medium = CoreGlobals.PageSchedulingGroup_Medium,
        Low = CoreGlobals.PageSchedulingGroup_Low
    }

    /// <summary>The page groups under the names the Scheduler starts their jobs by; each is one SchedulingGroup.</summary>
    public enum PageLoadTestTypes
    {
        PortalRootSite = SchedulingGroup.High,
        DefaultZone = SchedulingGroup.Medium,
        CentralAdmin = SchedulingGroup.Low
    }
}
