/*
 * Holds compile-time string constants for the console's compiled help: the help folder and file
 * names, a default topic, and the relative paths of individual help pages. Every page path is
 * built by prefixing ContentFolder to an .htm page name, so the paths are constants too. The pages
 * are grouped under comments by view, window, server options, farm options, content summary,
 * settings and reports.
 */
using System;

namespace Melretro.SharePoint.DiagnosticManager.ManagementConsole 
{
    /// <summary>
    /// Contains Help Strings
    /// </summary>
    public static class SPDMHelp
    {
        /// <summary>
        /// Help folder
        /// </summary>
        public const string HELPFOLDER = "Documentation";

        /// <summary>
        /// Help file
        /// </summary>
        public const string HELPFILE = "Melretro SharePoint diagnostic manager Help.chm";

        /// <summary>
        /// Unlike the page constants below, this topic has no ContentFolder prefix and no .htm
        /// extension.
        /// </summary>
        public const string Help_DefaultTopic = "Melretro SharePoint diagnostic manager";
        /// <summary>
        /// The trailing backslash, written as \\ in the literal, is the separator between folder
        /// and page. For example, View_MultipleServers becomes "SharePoint Diagnostic Manager
        /// Help\Multiple server view.htm". Removing it would run the folder and page names together
        /// in every path below.
        /// </summary>
        public const string ContentFolder = "SharePoint Diagnostic Manager Help\\";

        // view topics
        public const string View_HomePage = ContentFolder + "Diagnostic manager home.htm";
        /// <summary>
        /// Because these are const, other assemblies that use them keep the old values until they
        /// are recompiled, so a changed page name only takes effect after a rebuild.
        /// </summary>
        public const string View_MultipleServers = ContentFolder + "Multiple server view.htm";
        public const string View_MultiplePages = ContentFolder + "Multiple pages view.htm";
        public const string View_Page = ContentFolder + "Single page view.htm";
        public const string View_PageDetails = ContentFolder + "Page Details.htm";
        public const string View_Alerts = ContentFolder + "Alerts.htm";
        public const string View_Reports = ContentFolder + "Reports.htm";

        // action topics
        public const string Window_AddFarm = ContentFolder + "Add farm.htm";
        /// <summary>
        /// Window topics pair with the dialogs named after them, such as add or edit a farm,
        /// server, license or page.
        /// </summary>
        public const string Window_EditFarm = ContentFolder + "Edit farm.htm";
        public const string Window_AddServer = ContentFolder + "Add server.htm";
        public const string Window_AddLicense = ContentFolder + "Add license.htm";
        public const string Window_AddPage = ContentFolder + "Add page.htm";
        public const string Window_EditPage = ContentFolder + "Edit page.htm";
        public const string Window_AlertDetails = ContentFolder + "Alert details.htm";
        public const string Window_Alerting = ContentFolder + "Alert thresholds.htm";
        public const string Window_AlertingPage = ContentFolder + "Page alert thresholds.htm";
        public const string Window_AlertingServer = ContentFolder + "Server alert thresholds.htm";
        public const string Window_ConnectToServer = ContentFolder + "Connect to server.htm";
        public const string Window_ConsoleOptions = ContentFolder + "Console options.htm";
        public const string Window_ManageLicenses = ContentFolder + "Manage licenses.htm";
        public const string Window_PageSelector = ContentFolder + "Select page.htm";
        public const string Window_PageBrowser = ContentFolder + "Page browser.htm";
        public const string Window_ServerOptions = ContentFolder + "Server options.htm";
        public const string Window_EmailOptions = ContentFolder + "Configure email.htm";
        /// <summary>
        /// This entry is listed with the window topics but does not carry the Window_ prefix.
        /// </summary>
        public const string AccountTestResults = ContentFolder + "Account Results.htm";


        //Server Options
        public const string Window_Server_Overview = ContentFolder + "Server Overview.htm";
        /// <summary>
        /// These are the server option page topics, one for each area: resources, web, SQL,
        /// SharePoint and pages.
        /// </summary>
        public const string Window_Server_Resource = ContentFolder + "Server Resources.htm";
        public const string Window_Server_Web = ContentFolder + "Server Web.htm";
        public const string Window_Server_SQL = ContentFolder + "Server SQL.htm";
        public const string Window_Server_SharePoint = ContentFolder + "Server SharePoint.htm";
        public const string Window_Server_Pages = ContentFolder + "Server Pages.htm";

        //Farm Options
        public const string Farm_Overview = ContentFolder + "Farm Overview.htm";
        /// <summary>
        /// This is the farm-level pages topic, listed next to the farm overview.
        /// </summary>
        public const string Farm_Pages = ContentFolder + "Farm Pages.htm";

        //Content Summary
        public const string ContentSummary = ContentFolder + "Content Summary.htm"; 
        /// <summary>
        /// These content summary topics are split by scope: web application and site collection,
        /// each with a contents page and a pages page.
        /// </summary>
        public const string WebApp_Contents = ContentFolder + "WebApp Contents.htm";
        public const string WebApp_Pages = ContentFolder + "WebApp Pages.htm";
        public const string SiteCollection_Contents = ContentFolder + "Site Collection Contents.htm";
        public const string SiteCollection_Pages = ContentFolder + "Site Collection Pages.htm";
        /// <summary>
        /// This is the alerts topic for content summary, separate from View_Alerts and
        /// FarmOverrideAlerts.
        /// </summary>
        public const string ContentSummaryAlerts = ContentFolder + "Content Summary Alerts.htm";

        //Settings
        public const string FarmOverrideAlerts = ContentFolder + "Farm Override Alerts.htm";

        //Reports
        public const string CustomReports = ContentFolder + "Reports Custom.htm";
    }
}
