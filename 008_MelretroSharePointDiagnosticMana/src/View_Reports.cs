/*
 * Shows a reports banner over a stretched picture until ShowReport puts a report control in the
 * picture's place. RefreshView redraws at once while the view is visible; otherwise it sets
 * needsRedraw, so that ShowView redraws later.
 */
using System.Windows.Forms;

namespace Melretro.SharePoint.DiagnosticManager.ManagementConsole
{
    public partial class View_Reports :ViewClass
    {
        public View_Reports()
        {
            InitializeComponent();
            helpTopic = @"SharePoint Diagnostic Manager Help\Reports.htm";
        }
        /// <summary>Shows the report under the banner, in place of the picture, with its filters read from the service.</summary>
        public void ShowReport(string title, ReportControl report)
        {
            // The leading spaces keep the title text clear of the banner icon, which sits at the
            // label's top-left.
            labelBannerTitle.Text = "     " + title;
            pictureBox1.Visible = false;
            report.Dock = DockStyle.Fill;
            View_Reports_Fill_Panel.Controls.Add(report);
            // Docking follows z-order, so bringing the report to the front makes it fill only the
            // space below the banner.
            report.BringToFront();
            report.InitReport();
        }
        public override void RefreshView()
        {
            if (viewVisible)
            {
                DisplayView();
            }
            else
            {
                // While the view is hidden, only mark it stale; ShowView repeats the draw when the
                // view is shown again.
                needsRedraw = true;
                ClearView();
            }
        }
        public override void ShowView()
        {
            viewVisible = true;
            if (needsRedraw)
            {
                DisplayView();
            }
        }
        public override void ClearView()
        {
        }
        protected override void DisplayView()
        {

        }


    }
}
