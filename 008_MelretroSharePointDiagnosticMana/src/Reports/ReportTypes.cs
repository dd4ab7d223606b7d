/*
 * Declares the reports the console offers as one enum and the five field-only attributes that
 * describe them. Each report member carries its own title, short description and long description
 * as attribute arguments, so the text travels with the member rather than sitting in a separate
 * table. Most members also carry DeployableAttribute(true). WebApplicationDocumentComposition has
 * no deployable flag, and Custom has CustomReportAttribute(true) in its place. Whatever reads
 * these attributes must therefore cope with a member on which one of them is absent.
 */
using System;

namespace Melretro.SharePoint.DiagnosticManager.ManagementConsole
{
    /// <summary>The console's reports. Each carries its title, descriptions and kind, read through ReportsHelpers.</summary>
    public enum ReportTypes
    {
        /// <summary>
        /// Members take implicit values in declaration order, from ActiveAlerts = 0 to Custom = 15.
        /// Inserting or reordering a member shifts the number of every member after it, which
        /// matters to anything that stores or compares those numbers.
        /// </summary>
        [Title("Active Alerts (Farms)")]
        [ShortDescription("Alerts that are still active.")]
        [LongDescription("Lists all outstanding, active alerts raised against your SharePoint farm servers, monitored pages and content.")]
        [Deployable(true)]
        ActiveAlerts,

        [Title("Alert History (Servers)")]
        [ShortDescription("Alerts raised for servers over a period.")]
        [LongDescription("Reviews the alerts raised for the servers of a SharePoint farm over a period of time.")]
        [Deployable(true)]
        AlertHistory,

        [Title("Alert History (Farms)")]
        [ShortDescription("Alerts raised for farms over a period.")]
        [LongDescription("Reviews the alerts raised for the selected SharePoint farm over a period of time.")]
        [Deployable(true)]
        AlertHistoryFarm,

        [Title("Alert History (Pages)")]
        [ShortDescription("Alerts raised for monitored pages over a period.")]
        [LongDescription("Reviews the alerts raised for the monitored pages of a SharePoint farm over a period of time.")]
        [Deployable(true)]
        AlertHistoryPages,

        [Title("Alert History (Content Summary)")]
        [ShortDescription("Content summary alerts raised over a period.")]
        [LongDescription("Reviews the content summary alerts raised for the selected SharePoint farm over a period of time.")]
        [Deployable(true)]
        AlertHistoryContentSummary,

        [Title("Farm Summary")]
        [ShortDescription("Configuration and health of a farm.")]
        [LongDescription("An overview of the configuration and health of a SharePoint farm: its servers, SQL Server instances and databases.")]
        [Deployable(true)]
        FarmSummary,

        [Title("Web Application Summary")]
        [ShortDescription("A snapshot of a web application.")]
        [LongDescription("A snapshot of a web application: its site collections, content databases and growth.")]
        [Deployable(true)]
        WebApplicationSummary,

        /// <summary>
        /// This member has no DeployableAttribute at all. A lookup of that attribute on this field
        /// finds nothing rather than a false flag.
        /// </summary>
        [Title("Web Application Document Composition")]
        [ShortDescription("The documents of a web application by type.")]
        [LongDescription("The documents of a web application by file type, with their counts, sizes and versions.")]
        WebApplicationDocumentComposition,

        [Title("Content Database Summary")]
        [ShortDescription("The content databases of a farm.")]
        [LongDescription("The content databases of a SharePoint farm with their sizes and data files.")]
        [Deployable(true)]
        ContentDatabaseSummary,

        [Title("SQL Server Inventory")]
        [ShortDescription("The SQL Server instances and databases of a farm.")]
        [LongDescription("An inventory of the SQL Server instances and databases used in a SharePoint installation.")]
        [Deployable(true)]
        SQLServerInventoryReport,

        [Title("Top Pages")]
        [ShortDescription("The pages with the most alerts, the slowest and the least available.")]
        [LongDescription("The monitored pages with the most alerts, the longest load times and the most downtime over a period.")]
        [Deployable(true)]
        TopPages,

        [Title("Top Sites")]
        [ShortDescription("The largest and fastest growing sites.")]
        [LongDescription("A summary of the largest and fastest growing sites of a farm, web application or site collection.")]
        [Deployable(true)]
        TopSites,

        [Title("Top Site Collections")]
        [ShortDescription("The largest and fastest growing site collections.")]
        [LongDescription("A summary of the largest and fastest growing site collections of a farm or web application.")]
        [Deployable(true)]
        TopSiteCollections,

        [Title("Top Web Applications")]
        [ShortDescription("The largest and fastest growing web applications.")]
        [LongDescription("A summary of the largest and fastest growing web applications of a farm.")]
        [Deployable(true)]
        TopWebApplications,

        [Title("CPU Statistics")]
        [ShortDescription("CPU usage trends of a server.")]
        [LongDescription("Trends of the CPU usage of a monitored SharePoint server over a period.")]
        [Deployable(true)]
        CPUSummary,

        /// <summary>
        /// This is the only member with CustomReportAttribute, and it has no DeployableAttribute.
        /// </summary>
        [Title("Custom Report")]
        [ShortDescription("A report of the metrics you choose.")]
        [LongDescription("Trends of the metrics chosen for this custom report on a monitored server over a period.")]
        [CustomReport(true)]
        Custom
    }

    /// <summary>
    /// AttributeUsage(AttributeTargets.Field) limits each of these attributes to fields, which
    /// includes enum members. Applying one to a class or property fails to compile.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class TitleAttribute : Attribute
    {
        /// <summary>
        /// The value is fixed when the attribute is built from the member's declaration, because
        /// the setter is private. A reader can only get the string given in the enum.
        /// </summary>
        public TitleAttribute(string title) { Title = title; }
        public string Title { get; private set; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class ShortDescriptionAttribute : Attribute
    {
        public ShortDescriptionAttribute(string description) { Description = description; }
        public string Description { get; private set; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class LongDescriptionAttribute : Attribute
    {
        public LongDescriptionAttribute(string description) { Description = description; }
        public string Description { get; private set; }
    }

    /// <summary>Whether the report can be deployed to a report server.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class DeployableAttribute : Attribute
    {
        /// <summary>
        /// The flag is stored as given. A DeployableAttribute(false) and a missing attribute are
        /// two different cases to whoever reads it.
        /// </summary>
        public DeployableAttribute(bool deployable) { Deployable = deployable; }
        public bool Deployable { get; private set; }
    }

    /// <summary>Whether the report shows the metrics a user chose.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class CustomReportAttribute : Attribute
    {
        /// <summary>
        /// The flag is stored as given, so a reader must check both that the attribute is present
        /// and that its value is true.
        /// </summary>
        public CustomReportAttribute(bool customReport) { CustomReport = customReport; }
        public bool CustomReport { get; private set; }
    }
}
