namespace Melretro.SharePoint.DiagnosticManager.CoreServices
{
    /// <summary>Server metric ids by the names the jobs use; the values are CoreGlobals' Metric_* ids.</summary>
    public static class MetricID
    {
        public const int DatabaseFragmentationPercent = CoreGlobals.Metric_SQL_Fragmentation;
        public const int DatabaseFragmentationGatheringError = CoreGlobals.Metric_SQL_FragmentationFailed;
    }
}
