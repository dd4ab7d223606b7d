/*
 * Plain data holder pairing document-size growth with document-count growth.
 */
namespace Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Jobs
{
    public class GrowthCounts
    {
        public double DocSizeGrowth;
        public double DocCountGrowth;
    }
}
