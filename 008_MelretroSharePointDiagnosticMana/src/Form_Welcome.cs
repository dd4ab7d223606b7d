/*
 * Shows a welcome dialog that reports the product's license state and decides how the console goes
 * on. A caller first calls ShouldWeShowWelcomeScreen, which fills the title, version and message
 * labels from Globals.overallStatistics and returns whether the dialog is worth showing. The
 * outcome is reported through DialogResult. Closing by the button or by any other route passes
 * through CloseWelcomeScreen, which turns the allLicensesExpired flag set during that check into
 * Abort or OK. Managing license keys from the dialog can clear that flag and close it with OK.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

using Melretro.SharePoint.DiagnosticManager.CoreServices;


namespace Melretro.SharePoint.DiagnosticManager.ManagementConsole
{
    public partial class Form_Welcome : System.Windows.Forms.Form
    {
        /// <summary>
        /// Read by CloseWelcomeScreen alongside allLicensesExpired; ShouldWeShowWelcomeScreen
        /// resets it to false on every call.
        /// </summary>
        private bool pastBetaDropDeadDate = false;
        /// <summary>
        /// Set to true by both expired branches of ShouldWeShowWelcomeScreen and cleared when
        /// license management succeeds; CloseWelcomeScreen maps true to Abort.
        /// </summary>
        private bool allLicensesExpired = false;
        private string allLicensesExpiredText = "Exit";
        /// <summary>
        /// The caller supplies the caption the button takes in place of OK when every license has
        /// expired, replacing the default of Exit.
        /// </summary>
        public Form_Welcome(string allLicensesExpiredButton)
        {
            InitializeComponent();
            this.allLicensesExpiredText = allLicensesExpiredButton;
        }
        #region Form level methods
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            this.BringToFront();
        }

        /// <summary>
        /// Indicates whether we should show the welcome screen or not.
        /// </summary>
        /// <returns>true => show welcome screen; false => skip show welcome screen</returns>
        public bool ShouldWeShowWelcomeScreen()
        {
            // Indicates whether we should show the welcome screen or not
            bool returnValue = true;

            pastBetaDropDeadDate = false;

            this.Text = string.Format("Welcome to {0} ({1})", CoreGlobals.ProductName, Globals.collectionServiceHost);
            this.labelTitle.Text = string.Format("Welcome to {0}", CoreGlobals.ProductName);
            this.labelVersion.Text = "Version " + System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();

            if (CoreGlobals.beta)
            {
                this.labelVersion.Text += string.Format(" ({0})", CoreGlobals.betaName);
            }

            // Label text, colour, button caption and flag are reset before the branches so a
            // repeated call keeps nothing from the previous one.
            bool redLabel = false;
            this.labelExpiration.Text = "";
            this.labelExpiration.ForeColor = System.Drawing.Color.Black;
            this.buttonClose.Text = "OK";
            allLicensesExpired = false;

            // Branches are tested in order and only the first match applies. With totalLicenses of
            // 0 and licensesExpired of 0 this first branch is taken, since 0 >= 0.
            if (Globals.overallStatistics.licensesExpired >= Globals.overallStatistics.totalLicenses)
            {
                // expired licensed
                this.labelIntroduction.Text = string.Format("All installed product licenses have expired. Collection of performance metrics has been stopped until a non-expired license is installed. Contact Melretro to purchase additional licenses. ");
                this.labelExpiration.Text = "All installed licenses are expired.";
                this.labelExpiration.ForeColor = System.Drawing.Color.Red;
                redLabel = true;
                allLicensesExpired = true;
                this.buttonClose.Text = allLicensesExpiredText;
            }
            else if (Globals.overallStatistics.trialLicenses >= Globals.overallStatistics.totalLicenses &&
                Globals.overallStatistics.isExpired == true)
            {
                // expired trial
                this.labelIntroduction.Text = string.Format("Thank you for your interest in {0}.  The trial period for the installation of this product has expired.  To continue running this product, contact Melretro for a new license key. ", CoreGlobals.ProductName);
                this.labelExpiration.Text = "The trial period has expired.";
                this.labelExpiration.ForeColor = System.Drawing.Color.Red;
                redLabel = true;
                allLicensesExpired = true;
                this.buttonClose.Text = allLicensesExpiredText;
            }
            else if (!Globals.overallStatistics.hideWfeWarning && Globals.overallStatistics.wfes > Globals.overallStatistics.licensedWfeTotal)
            {
                // too many wfe's
                this.labelIntroduction.Text = string.Format("Some Web Front Ends (WFEs) in your monitored farms do not have a license. {0} requires each WFE to be licensed. Contact Melretro to purchase licenses or reallocate current licenses to cover all WFEs.", CoreGlobals.ProductName);
                // The WFE warning turns the label red but leaves redLabel false, so an all-trial
                // install still gets the day count appended below it.
                this.labelExpiration.Text = "Some Web Front End servers are not licensed for monitoring.";
                this.labelExpiration.ForeColor = System.Drawing.Color.Red;
            }
            else if (Globals.overallStatistics.trialLicenses >= Globals.overallStatistics.totalLicenses)
            {
                // good trial, or soon expiring license
                this.labelIntroduction.Text = string.Format(@"Thank you for your interest in {0}.  This trial version of the software allows you to test all features of the product for a limited amount of time. Please contact Melretro to purchase permanent licenses for this product.", CoreGlobals.ProductName);
                this.labelExpiration.Text = "";
            }
            else
            {
                // Non-trial, non-expired licenses with every WFE covered, or with the WFE warning
                // hidden, need no welcome screen.
                returnValue = false;
            }

            if (returnValue)
            {
                // The trial countdown is added only when no expiry branch ran and every license is
                // a trial. Example: daysUntilExpires of 5 gives "There are 5 days remaining in the
                // trial period."; 0 and 1 each get their own wording.
                if (!redLabel &&
                    Globals.overallStatistics.trialLicenses >= Globals.overallStatistics.totalLicenses)
                {
                    if (this.labelExpiration.Text != "")
                    {
                        // A markup break separates the WFE warning from the countdown when both
                        // are present.
                        this.labelExpiration.Text += "<font size='-2'><br/><br/></font>";
                    }

                    if (Globals.overallStatistics.daysUntilExpires == 0)
                    {
                        this.labelExpiration.Text += "The trial period will expire today.";
                    }
                    else if (Globals.overallStatistics.daysUntilExpires == 1)
                    {
                        this.labelExpiration.Text += "The trial period expires in 1 day.";
                    }
                    else
                    {
                        this.labelExpiration.Text += string.Format("There are {0} days remaining in the trial period.", Globals.overallStatistics.daysUntilExpires);
                    }
                }
                // The whole label is wrapped in a centring div, and the other parts of this label
                // also use markup tags.
                this.labelExpiration.Text = "<div align='center'>" + this.labelExpiration.Text + "</div>";

            }

            return returnValue;
        }
        #endregion
        #region some control event handlers
        private void buttonClose_Click(object sender, EventArgs e)
        {
            CloseWelcomeScreen();
        }
        private void Form_Welcome_FormClosing(object sender, FormClosingEventArgs e)
        {
            CloseWelcomeScreen();
        }
        /// <summary>
        /// Both the button click and FormClosing route here, so closing from the title bar gives
        /// the same result as the button. The OK DialogResult that the designer gives the button is
        /// overwritten with Abort when all licenses have expired.
        /// </summary>
        private void CloseWelcomeScreen()
        {
            if (this.allLicensesExpired)
            {
                this.DialogResult = System.Windows.Forms.DialogResult.Abort;
            }
            else if (pastBetaDropDeadDate)
            {
                this.DialogResult = System.Windows.Forms.DialogResult.Abort;
            }
            else
            {
                this.DialogResult = System.Windows.Forms.DialogResult.OK;
            }
        }
        #endregion

        private void linkNewLicenseKey_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // ManageLicenses runs on the main form, and only an OK result counts as a change.
            DialogResult result = Globals.mainform.ManageLicenses();
            if (result == System.Windows.Forms.DialogResult.OK)
            {
                // The flag is cleared before DialogResult is set, because setting it closes a
                // modal dialog and FormClosing then calls CloseWelcomeScreen, where a true flag
                // would force Abort.
                allLicensesExpired = false;
                this.DialogResult = System.Windows.Forms.DialogResult.OK;
            }
        }

        private void linkBuyNow_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Process.Start opens Globals.urlBuyNow through the shell. Any failure is swallowed by
            // the empty catch, and the finally block restores the cursor either way.
            try
            {
                Application.DoEvents();
                this.Cursor = Cursors.WaitCursor;

                Process.Start(Globals.urlBuyNow);
            }
            catch
            {
            }
            finally
            {
                this.Cursor = Cursors.Default;
            }
        }
    }
}
