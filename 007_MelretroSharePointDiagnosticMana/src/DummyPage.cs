using System.Web.UI;

namespace Melretro.SharePoint.DiagnosticManager.WebPart
{
    /// <summary>
    /// An empty page that PerformanceAnalyzer.HTMLSize hangs a control on, inside a form, when the
    /// control cannot be rendered by itself.
    /// </summary>
    public class DummyPage : Page
    {
    }
}
