/*
 * Defines a set of SharePoint diagnostic metrics, one protected method per metric, and writes each
 * definition out through RepositoryHelper. Each method takes the same path: it fills a new
 * SPMetricInfo with a number, name, category and description and stores it. It then ties that
 * number to one or more group numbers, registers message 0 with header, body and to-do templates,
 * and stores default thresholds in an SPMetricMetaData. No state is shared between methods; inside
 * a method the only link between the records is oMetricInfo.Metric, which every later call reads,
 * so it is assigned first. The first two methods describe millisecond render timings, the next
 * four describe page-analysis failures, and the last seven cover content-summary collection, six
 * of them failures and one a count of new web applications.
 */
using System;

using Melretro.SharePoint.DiagnosticManager.CoreServices.Objects;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Service;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers;

namespace Melretro.SharePoint.DiagnosticManager.CoreServices.DbInit
{
    /// <summary>
    /// DO NOT MODIFY!!!  Metric definitions for each action
    /// </summary>
    public partial class MetricInit
    {
        /// <summary>
        /// Registers the render-time metric for a single web part. The steps run in a fixed order:
        /// assign the number, store the info record, add four group ties, add message 0, then add
        /// the threshold defaults. Every RepositoryHelper call after the first passes
        /// oMetricInfo.Metric, so assigning the number later would leave those calls keyed by
        /// whatever default value the property holds.
        /// </summary>
        protected void Init_Metric_PageDetailWebPartLoadTime()
        {
            // A new SPMetricInfo is built on each call; no object is reused between this method
            // and its neighbours.
            SPMetricInfo oMetricInfo = new SPMetricInfo();

            // This number is the only thing joining the info record, the group ties, the message
            // and the metadata written below, so changing it here moves all four together.
            oMetricInfo.Metric = 31017;
            oMetricInfo.Name = "Web Part Render Time (ms)";
            oMetricInfo.Url = "http://www.vendor.example/";
            oMetricInfo.Category = "Page Component Analysis";
            oMetricInfo.Rank = 50;
            oMetricInfo.Description = "Time that it takes to render a single web part on a page on the SharePoint farm.";
            // Zero decimal places matches a whole-millisecond reading; the failure metrics further
            // down do not set this property at all.
            oMetricInfo.DisplayDecimalPlaces = 0;
            RepositoryHelper.AddSPMetricInfo(oMetricInfo);
            // One tie is added per group number, four in all (4, 3, 30, 31), and the same four are
            // used in the same order by every page-component method in this file.
            RepositoryHelper.AddSPMetricGroupTie(oMetricInfo.Metric, 4);
            RepositoryHelper.AddSPMetricGroupTie(oMetricInfo.Metric, 3);
            RepositoryHelper.AddSPMetricGroupTie(oMetricInfo.Metric, 30);
            RepositoryHelper.AddSPMetricGroupTie(oMetricInfo.Metric, 31);

            //Message 0 - Server message
            RepositoryHelper.AddSPMetricMetaDataMessage(
                new SPMetricMetaDataMessage()
                {
                    Metric = oMetricInfo.Metric,
                    MessageID = 0,
                    EventID = 0,
                    HeaderTemplate = "Web Part Render Time",
                    BodyTemplate = "SharePoint Server {0} - The following Web Parts on page {2} exceeded the Metric Thresholds:",
                    TodoTemplate = "Page {2} Web Part Render Time is {1} ms on {0}"
                }
            );

            // Message 0 above has a plain-text header, and its wording places the server in {0},
            // the measured milliseconds in {1} and the page in {2}. DefaultMessageID 0 here refers
            // to that same message. The defaults allow 0 to 100000 ms, with warning at 500 and
            // critical at 1000. A 750 ms render is past the warning default but short of the
            // critical one, while a 1200 ms render is past both.
            RepositoryHelper.AddSPMetricMetaData_NoUpdate(
                new SPMetricMetaData()
                {
                    Metric = oMetricInfo.Metric,
                    MinValue = 0,
                    MaxValue = 100000,
                    DefaultWarningValue = 500,
                    DefaultCriticalValue = 1000,
                    DoNotifications = true,
                    DefaultMessageID = 0,
                    AlertEnabledDefault = true
                }
                );
        }
        /// <summary>
        /// Registers the render-time metric for a single HTML control. It matches the web part
        /// method above field for field: same category, rank, group ties, message id and
        /// thresholds. Only the number, name, description and template wording differ, so a change
        /// to the shared values has to be made in both methods to keep them alike.
        /// </summary>
        protected void Init_Metric_PageDetailHTMLControlLoadTime()
        {
            SPMetricInfo oMetricInfo = new SPMetricInfo();

            // Number 31018 sits directly after the web part timing metric's 31017; the
            // page-component numbers in this file run consecutively from 31017 to 31022.
            oMetricInfo.Metric = 31018;
            oMetricInfo.Name = "HTML Control Render Time (ms)";
            oMetricInfo.Url = "http://www.vendor.example/";
            oMetricInfo.Category = "Page Component Analysis";
            oMetricInfo.Rank = 50;
            oMetricInfo.Description = "Time that it takes to render a single HTML control on a page on the SharePoint farm.";
            oMetricInfo.DisplayDecimalPlaces = 0;
            RepositoryHelper.AddSPMetricInfo(oMetricInfo);
            RepositoryHelper.AddSPMetricGroupTie(oMetricInfo.Metric, 4);
            RepositoryHelper.AddSPMetricGroupTie(oMetricInfo.Metric, 3);
            RepositoryHelper.AddSPMetricGroupTie(oMetricInfo.Metric, 30);
            RepositoryHelper.AddSPMetricGroupTie(oMetricInfo.Metric, 31);

            //Message 0 - Server message
            RepositoryHelper.AddSPMetricMetaDataMessage(
                new SPMetricMetaDataMessage()
                {
                    Metric = oMetricInfo.Metric,
                    MessageID = 0,
                    EventID = 0,
                    HeaderTemplate = "HTML Control Render Time",
                    BodyTemplate = "SharePoint Server {0} - The following HTML controls on page {2} exceeded the Metric Thresholds:",
                    TodoTemplate = "Page {2} HTML Control Render Time is {1} ms on {0}"
                }
            );

            // The thresholds repeat the web part metric's: a 0 to 100000 ms range, warning from
            // 500 and critical from 1000, with alerting on by default and message 0 as the default
            // message.
            RepositoryHelper.AddSPMetricMetaData_NoUpdate(
                new SPMetricMetaData()
                {
                    Metric = oMetricInfo.Metric,
                    MinValue = 0,
                    MaxValue = 100000,
                    DefaultWarningValue = 500,
                    DefaultCriticalValue = 1000,
                    DoNotifications = true,
                    DefaultMessageID = 0,
                    AlertEnabledDefault = true
                }
                );
        }
        /// <summary>
        /// Registers the first of four page-component failure metrics, for a page whose component
        /// analysis did not come back. Unlike the timing metrics it sets Type to Failure and uses a
        /// 0 to 1 value range. Its message templates use only {0} for the server and {2} for the
        /// page, with no {1}, so no measured value appears in the text.
        /// </summary>
        protected void Init_Metric_PageDetailLoadFailed() {
          SPMetricInfo oMetricInfo = new SPMetricInfo();

          oMetricInfo.Metric = 31019;
          oMetricInfo.Name = "Page Component Load Failed";
          oMetricInfo.Url = "http://www.vendor.example/";
          oMetricInfo.Category = "Page Component Analysis";
          oMetricInfo.Rank = 50;
          // Marking the metric as MetricType.Failure is what separates it from the two timing
          // methods above, which leave Type unset.
          oMetricInfo.Type = SPMetricInfo.MetricType.Failure;
          oMetricInfo.Description = "The requested page did not return the correct component detail analysis when requested from the SharePoint farm.";
          // The info record is stored before the ties, message and metadata, matching the order
          // used by every other method here.
          RepositoryHelper.AddSPMetricInfo(oMetricInfo);
          RepositoryHelper.AddSPMetricGroupTie(oMetricInfo.Metric, 4);
          RepositoryHelper.AddSPMetricGroupTie(oMetricInfo.Metric, 3);
          RepositoryHelper.AddSPMetricGroupTie(oMetricInfo.Metric, 30);
          RepositoryHelper.AddSPMetricGroupTie(oMetricInfo.Metric, 31);

          //Message 0 - Server message
          RepositoryHelper.AddSPMetricMetaDataMessage(
              new SPMetricMetaDataMessage()
              {
                Metric = oMetricInfo.Metric,
                MessageID = 0,
                EventID = 0,
                HeaderTemplate = "Page Component Load Failed",
                BodyTemplate = "SharePoint Server {0} - The page component analysis failed when requested for page {2}",
                TodoTemplate = "Page {2} Component Load Failed on SharePoint server {0}"
              }
          );

          // Both defaults sit at 1, the top of the 0 to 1 range, but only the critical level is
          // enabled. A reading of 1 reaches the critical default, and the equal warning default is
          // skipped because WarningEnabled is false. A reading of 0 reaches neither.
          RepositoryHelper.AddSPMetricMetaData_NoUpdate(
              new SPMetricMetaData()
              {
                Metric = oMetricInfo.Metric,
                MinValue = 0,
                MaxValue = 1,
                DefaultWarningValue = 1,
                DefaultCriticalValue = 1,
                DoNotifications = true,
                DefaultMessageID = 0,
                AlertEnabledDefault = true,
                WarningEnabled = false,
                CriticalEnabled = true
              }
              );
        }
        /// <summary>
        /// Registers the failure metric for a page whose analysis failed because the diagnostic
        /// manager web part is not installed on the farm. It has the same shape as the previous
        /// method: Failure type, four group ties, message 0 and critical-only thresholds, under
        /// number 31020.
        /// </summary>
        protected void Init_Metric_PageDetailWebPartMissing() {
          SPMetricInfo oMetricInfo = new SPMetricInfo();

          oMetricInfo.Metric = 31020;
          oMetricInfo.Name = "Melretro Web Part Not Installed";
          oMetricInfo.Url = "http://www.vendor.example/";
          oMetricInfo.Category = "Page Component Analysis";
          oMetricInfo.Rank = 50;
          oMetricInfo.Type = SPMetricInfo.MetricType.Failure;
          oMetricInfo.Description = "The requested page did not return the correct component detail analysis when requested because the Melretro SharePoint diagnostic manager Web Part is not installed on your SharePoint farm.";
          // The description, header, body and to-do strings each carry their own copy of the
          // explanation; none is built from another, so rewording one leaves the others as they
          // are.
          RepositoryHelper.AddSPMetricInfo(oMetricInfo);
          RepositoryHelper.AddSPMetricGroupTie(oMetricInfo.Metric, 4);
          RepositoryHelper.AddSPMetricGroupTie(oMetricInfo.Metric, 3);
          RepositoryHelper.AddSPMetricGroupTie(oMetricInfo.Metric, 30);
          RepositoryHelper.AddSPMetricGroupTie(oMetricInfo.Metric, 31);

          //Message 0 - Server message
          RepositoryHelper.AddSPMetricMetaDataMessage(
              new SPMetricMetaDataMessage()
              {
                Metric = oMetricInfo.Metric,
                MessageID = 0,
                EventID = 0,
                HeaderTemplate = "Melretro Web Part Not Installed",
                BodyTemplate = "SharePoint Server {0} - The page component analysis failed when requested for page {2} because the Melretro SharePoint diagnostic manager Web Part is not installed on your SharePoint farm.",
                TodoTemplate = "Page {2} Component Load Failed on SharePoint server {0} because the Melretro SharePoint diagnostic manager Web Part is not installed on your SharePoint farm."
              }
          );

          // Same critical-only defaults as the other page-component failures: range 0 to 1,
          // warning and critical both at 1, warning disabled, alerting on.
          RepositoryHelper.AddSPMetricMetaData_NoUpdate(
              new SPMetricMetaData()
              {
                Metric = oMetricInfo.Metric,
                MinValue = 0,
                MaxValue = 1,
                DefaultWarningValue = 1,
                DefaultCriticalValue = 1,
                DoNotifications = true,
                DefaultMessageID = 0,
                AlertEnabledDefault = true,
                WarningEnabled = false,
                CriticalEnabled = true
              }
              );
        }
        /// <summary>
        /// Registers the failure metric for a page whose analysis failed because the diagnostic
        /// manager web part returned an unknown error, under number 31021. Group ties, message id
        /// and thresholds match the other page-component failures.
        /// </summary>
        protected void Init_Metric_PageDetailWebPartError()
        {
          SPMetricInfo oMetricInfo = new SPMetricInfo();

          oMetricInfo.Metric = 31021;
          oMetricInfo.Name = "Melretro Web Part Execution Failed";
          oMetricInfo.Url = "http://www.vendor.example/";
          oMetricInfo.Category = "Page Component Analysis";
          oMetricInfo.Rank = 50;
          oMetricInfo.Type = SPMetricInfo.MetricType.Failure;
          oMetricInfo.Description = "The requested page did not return the correct component detail analysis when requested because the Melretro SharePoint diagnostic manager Web Part returned an unknown error.";
          // The Name set above and the HeaderTemplate below are separate strings; the repository
          // receives each as written, with nothing copying one into the other.
          RepositoryHelper.AddSPMetricInfo(oMetricInfo);
          RepositoryHelper.AddSPMetricGroupTie(oMetricInfo.Metric, 4);
          RepositoryHelper.AddSPMetricGroupTie(oMetricInfo.Metric, 3);
          RepositoryHelper.AddSPMetricGroupTie(oMetricInfo.Metric, 30);
          RepositoryHelper.AddSPMetricGroupTie(oMetricInfo.Metric, 31);

          //Message 0 - Server message
          RepositoryHelper.AddSPMetricMetaDataMessage(
              new SPMetricMetaDataMessage()
              {
                Metric = oMetricInfo.Metric,
                MessageID = 0,
                EventID = 0,
                HeaderTemplate = "Melretro Web Part Execution Error",
                BodyTemplate = "SharePoint Server {0} - The page component analysis failed when requested for page {2} because the Melretro SharePoint diagnostic manager Web Part returned an unknown error.  Please forward the collection service logs to Melretro Support for analysis.",
                TodoTemplate = "Page {2} Component Load Failed on SharePoint server {0} because the Melretro SharePoint diagnostic manager WebPart returned an unknown error."
              }
          );

          // Critical-only defaults again: a reading of 1 reaches the critical level, and warning
          // stays off.
          RepositoryHelper.AddSPMetricMetaData_NoUpdate(
              new SPMetricMetaData()
              {
                Metric = oMetricInfo.Metric,
                MinValue = 0,
                MaxValue = 1,
                DefaultWarningValue = 1,
                DefaultCriticalValue = 1,
                DoNotifications = true,
                DefaultMessageID = 0,
                AlertEnabledDefault = true,
                WarningEnabled = false,
                CriticalEnabled = true
              }
              );
        }
        /// <summary>
        /// Registers the last page-component failure metric, 31022, for a page that could not be
        /// analysed because the Alternate Access Mapping for reaching it from this server is not
        /// set up. Like the other three failures, it differs from them only in number, name,
        /// description and message text.
        /// </summary>
        protected void Init_Metric_PageDetailAAMissing()
        {
          SPMetricInfo oMetricInfo = new SPMetricInfo();

          oMetricInfo.Metric = 31022;
          oMetricInfo.Name = "Alternate Access Mapping Missing";
          oMetricInfo.Url = "http://www.vendor.example/";
          oMetricInfo.Category = "Page Component Analysis";
          oMetricInfo.Rank = 50;
          oMetricInfo.Type = SPMetricInfo.MetricType.Failure;
          oMetricInfo.Description = "The requested page did not return the correct component detail analysis when requested because the Alternate Access Mapping to access the page from this server has not been setup properly.";
          // Stored under the same category, "Page Component Analysis", as the five page-component
          // metrics before it, with the same four group ties.
          RepositoryHelper.AddSPMetricInfo(oMetricInfo);
          RepositoryHelper.AddSPMetricGroupTie(oMetricInfo.Metric, 4);
          RepositoryHelper.AddSPMetricGroupTie(oMetricInfo.Metric, 3);
          RepositoryHelper.AddSPMetricGroupTie(oMetricInfo.Metric, 30);
          RepositoryHelper.AddSPMetricGroupTie(oMetricInfo.Metric, 31);

          //Message 0 - Server message
          RepositoryHelper.AddSPMetricMetaDataMessage(
              new SPMetricMetaDataMessage()
              {
                Metric = oMetricInfo.Metric,
                MessageID = 0,
                EventID = 0,
                HeaderTemplate = "Alternate Access Mapping Missing",
                BodyTemplate = "SharePoint Server {0} - The page component analysis failed when requested for page {2} because the Alternate Access Mapping to access the page from this server has not been setup properly.",
                TodoTemplate = "Page {2} Component Load Failed on SharePoint server {0} because the Alternate Access Mapping to access the page from this server has not been setup properly."
              }
          );

          // Thresholds identical to the other three page-component failures; a change to one of
          // them leaves the rest unchanged.
          RepositoryHelper.AddSPMetricMetaData_NoUpdate(
              new SPMetricMetaData()
              {
                Metric = oMetricInfo.Metric,
                MinValue = 0,
                MaxValue = 1,
                DefaultWarningValue = 1,
                DefaultCriticalValue = 1,
                DoNotifications = true,
                DefaultMessageID = 0,
                AlertEnabledDefault = true,
                WarningEnabled = false,
                CriticalEnabled = true
              }
              );
        }
        /// <summary>
        /// Registers the first content-summary metric, 31200, a failure raised when the farm has
        /// too few server licenses for monitoring. Content-summary methods differ from the
        /// page-component ones in three ways. They set NeverTurnOff and SupportsWaitingPeriod, add
        /// a single group tie (32) rather than four, and build the message object field by field
        /// instead of with an initializer.
        /// </summary>
        protected void Init_Metric_ContentSummary_Failed()
        {
            SPMetricInfo oMetricInfo = new SPMetricInfo();

            oMetricInfo.Metric = 31200;
            oMetricInfo.Name = "Content Summary - Insufficient Licenses";
            oMetricInfo.Url = "http://www.vendor.example/";
            oMetricInfo.Category = "Content Summary - Farm";
            oMetricInfo.Rank = 50;
            oMetricInfo.Type = SPMetricInfo.MetricType.Failure;
            oMetricInfo.Description = "Content summary information collection failed because there are insufficient servers licenses for monitoring in this farm.";
            // NeverTurnOff true and SupportsWaitingPeriod false are set together on every
            // content-summary metric in this file and on none of the page-component metrics.
            oMetricInfo.NeverTurnOff = true;
            oMetricInfo.SupportsWaitingPeriod = false;

            RepositoryHelper.AddSPMetricInfo(oMetricInfo);
            // Only one group tie is added here, to group 32, and the other six content-summary
            // methods use that same single tie.
            RepositoryHelper.AddSPMetricGroupTie(oMetricInfo.Metric, 32);

            SPMetricMetaDataMessage oMetricMessage = new SPMetricMetaDataMessage();
            oMetricMessage.Metric = oMetricInfo.Metric;
            oMetricMessage.MessageID = 0;
            oMetricMessage.EventID = 0;
            // Unlike the page-component headers, which are plain text, the content-summary headers
            // carry a placeholder; here {0} stands in the farm position in both header and body.
            oMetricMessage.HeaderTemplate = "Farm {0} unavailable for content summary - Licensing";
            oMetricMessage.BodyTemplate = "SharePoint Farm {0} - Content summary information collection failed because there are insufficient servers licenses for monitoring in this farm.";
            oMetricMessage.TodoTemplate = oMetricMessage.BodyTemplate;
            RepositoryHelper.AddSPMetricMetaDataMessage(oMetricMessage);

            // Same critical-only defaults as the page-component failures: range 0 to 1, both
            // defaults at 1, warning disabled, critical enabled.
            RepositoryHelper.AddSPMetricMetaData_NoUpdate(
                new SPMetricMetaData()
                {
                    Metric = oMetricInfo.Metric,
                    MinValue = 0,
                    MaxValue = 1,
                    DefaultWarningValue = 1,
                    DefaultCriticalValue = 1,
                    DoNotifications = true,
                    DefaultMessageID = 0,
                    AlertEnabledDefault = true,
                    WarningEnabled = false,
                    CriticalEnabled = true
                }
                );
        }
        /// <summary>
        /// Registers failure metric 31201 for a farm that did not respond to a content-summary
        /// request. Its shape matches the licensing method above: same category, flags, single
        /// group tie and thresholds.
        /// </summary>
        protected void Init_Metric_ContentSummary_Farm_Failed()
        {
            SPMetricInfo oMetricInfo = new SPMetricInfo();

            oMetricInfo.Metric = 31201;
            oMetricInfo.Name = "Content Summary Collection Failed";
            oMetricInfo.Url = "http://www.vendor.example/";
            oMetricInfo.Category = "Content Summary - Farm";
            oMetricInfo.Rank = 50;
            oMetricInfo.Type = SPMetricInfo.MetricType.Failure;
            oMetricInfo.Description = "The SharePoint Farm was not accessible when collecting content summary information.";
            oMetricInfo.NeverTurnOff = true;
            oMetricInfo.SupportsWaitingPeriod = false;

            RepositoryHelper.AddSPMetricInfo(oMetricInfo);
            RepositoryHelper.AddSPMetricGroupTie(oMetricInfo.Metric, 32);

            SPMetricMetaDataMessage oMetricMessage = new SPMetricMetaDataMessage();
            oMetricMessage.Metric = oMetricInfo.Metric;
            oMetricMessage.MessageID = 0;
            oMetricMessage.EventID = 0;
            // Header and body both use only {0}, which the wording places as the farm.
            oMetricMessage.HeaderTemplate = "Farm {0} unavailable for content summary";
            oMetricMessage.BodyTemplate = "SharePoint Farm {0} - did not respond when collection service requested content summary information.";
            // The to-do text is the body text, copied at this point in the same way as in the
            // other content-summary methods.
            oMetricMessage.TodoTemplate = oMetricMessage.BodyTemplate;
            RepositoryHelper.AddSPMetricMetaDataMessage(oMetricMessage);

            RepositoryHelper.AddSPMetricMetaData_NoUpdate(
                new SPMetricMetaData()
                {
                    Metric = oMetricInfo.Metric,
                    MinValue = 0,
                    MaxValue = 1,
                    DefaultWarningValue = 1,
                    DefaultCriticalValue = 1,
                    DoNotifications = true,
                    DefaultMessageID = 0,
                    AlertEnabledDefault = true,
                    WarningEnabled = false,
                    CriticalEnabled = true
                }
                );
        }
        /// <summary>
        /// Registers failure metric 31202 for a web application that did not respond during
        /// content-summary collection, under the "Content Summary - Web Application" category.
        /// </summary>
        protected void Init_Metric_ContentSummary_WebApp_Failed()
        {
            SPMetricInfo oMetricInfo = new SPMetricInfo();

            oMetricInfo.Metric = 31202;
            oMetricInfo.Name = "Content Summary Collection Failed";
            oMetricInfo.Url = "http://www.vendor.example/";
            oMetricInfo.Category = "Content Summary - Web Application";
            oMetricInfo.Rank = 50;
            oMetricInfo.Type = SPMetricInfo.MetricType.Failure;
            oMetricInfo.Description = "The SharePoint Web Application was not accessible when collecting content summary information.";
            oMetricInfo.NeverTurnOff = true;
            oMetricInfo.SupportsWaitingPeriod = false;

            RepositoryHelper.AddSPMetricInfo(oMetricInfo);
            RepositoryHelper.AddSPMetricGroupTie(oMetricInfo.Metric, 32);

            SPMetricMetaDataMessage oMetricMessage = new SPMetricMetaDataMessage();
            oMetricMessage.Metric = oMetricInfo.Metric;
            oMetricMessage.MessageID = 0;
            oMetricMessage.EventID = 0;
            oMetricMessage.HeaderTemplate = "Web App {0} unavailable for content summary";
            // The body places {2} straight after {0}, so both values are shown for the web
            // application, while the header uses {0} alone. The site collection method below uses
            // only {0}, and the web site method uses both again.
            oMetricMessage.BodyTemplate = "SharePoint Web Application {0} {2} - did not respond when collection service requested content summary information.";
            oMetricMessage.TodoTemplate = oMetricMessage.BodyTemplate;
            RepositoryHelper.AddSPMetricMetaDataMessage(oMetricMessage);

            // Critical-only defaults: a reading of 1 is critical, warning never fires by default.
            RepositoryHelper.AddSPMetricMetaData_NoUpdate(
                new SPMetricMetaData()
                {
                    Metric = oMetricInfo.Metric,
                    MinValue = 0,
                    MaxValue = 1,
                    DefaultWarningValue = 1,
                    DefaultCriticalValue = 1,
                    DoNotifications = true,
                    DefaultMessageID = 0,
                    AlertEnabledDefault = true,
                    WarningEnabled = false,
                    CriticalEnabled = true
                }
                );
        }
        /// <summary>
        /// Registers failure metric 31203 for a site collection that did not respond during
        /// content-summary collection, under its own "Content Summary - Site Collection" category.
        /// </summary>
        protected void Init_Metric_ContentSummary_SiteCollection_Failed()
        {
            SPMetricInfo oMetricInfo = new SPMetricInfo();

            oMetricInfo.Metric = 31203;
            oMetricInfo.Name = "Content Summary Collection Failed";
            oMetricInfo.Url = "http://www.vendor.example/";
            oMetricInfo.Category = "Content Summary - Site Collection";
            oMetricInfo.Rank = 50;
            oMetricInfo.Type = SPMetricInfo.MetricType.Failure;
            oMetricInfo.Description = "The SharePoint Site Collection was not accessible when collecting content summary information.";
            oMetricInfo.NeverTurnOff = true;
            oMetricInfo.SupportsWaitingPeriod = false;

            RepositoryHelper.AddSPMetricInfo(oMetricInfo);
            RepositoryHelper.AddSPMetricGroupTie(oMetricInfo.Metric, 32);

            SPMetricMetaDataMessage oMetricMessage = new SPMetricMetaDataMessage();
            oMetricMessage.Metric = oMetricInfo.Metric;
            oMetricMessage.MessageID = 0;
            oMetricMessage.EventID = 0;
            oMetricMessage.HeaderTemplate = "Site Collection {0} unavailable for content summary";
            // Only {0} appears in this body, so the text for a site collection carries a single
            // value, unlike the web application and web site bodies with their extra {2}.
            oMetricMessage.BodyTemplate = "SharePoint Site Collection {0} - did not respond when collection service requested content summary information.";
            oMetricMessage.TodoTemplate = oMetricMessage.BodyTemplate;
            RepositoryHelper.AddSPMetricMetaDataMessage(oMetricMessage);

            RepositoryHelper.AddSPMetricMetaData_NoUpdate(
                new SPMetricMetaData()
                {
                    Metric = oMetricInfo.Metric,
                    MinValue = 0,
                    MaxValue = 1,
                    DefaultWarningValue = 1,
                    DefaultCriticalValue = 1,
                    DoNotifications = true,
                    DefaultMessageID = 0,
                    AlertEnabledDefault = true,
                    WarningEnabled = false,
                    CriticalEnabled = true
                }
                );
        }
        /// <summary>
        /// Registers failure metric 31243 for a site collection whose content-summary data came
        /// back incomplete rather than not at all. It shares the category, flags, group tie and
        /// thresholds of the site collection failure above, and only the wording and number set the
        /// two apart.
        /// </summary>
        protected void Init_Metric_ContentSummary_SiteCollection_Incomplete()
        {
            SPMetricInfo oMetricInfo = new SPMetricInfo();

            // The numbers in this file are written out as literals rather than counted up, and
            // this one is 31243, not the 31204 that follows 31203 by position; the next method
            // uses 31204.
            oMetricInfo.Metric = 31243;
            oMetricInfo.Name = "Content Summary Collection Incomplete";
            oMetricInfo.Url = "http://www.vendor.example/";
            oMetricInfo.Category = "Content Summary - Site Collection";
            oMetricInfo.Rank = 50;
            oMetricInfo.Type = SPMetricInfo.MetricType.Failure;
            oMetricInfo.Description = "The SharePoint Site Collection data was incomplete when collecting content summary information.";
            oMetricInfo.NeverTurnOff = true;
            oMetricInfo.SupportsWaitingPeriod = false;

            RepositoryHelper.AddSPMetricInfo(oMetricInfo);
            RepositoryHelper.AddSPMetricGroupTie(oMetricInfo.Metric, 32);

            SPMetricMetaDataMessage oMetricMessage = new SPMetricMetaDataMessage();
            oMetricMessage.Metric = oMetricInfo.Metric;
            oMetricMessage.MessageID = 0;
            oMetricMessage.EventID = 0;
            oMetricMessage.HeaderTemplate = "Site Collection {0} incomplete content summary";
            oMetricMessage.BodyTemplate = "SharePoint Site Collection {0} - did not get all the data when collection service requested content summary information.";
            oMetricMessage.TodoTemplate = oMetricMessage.BodyTemplate;
            RepositoryHelper.AddSPMetricMetaDataMessage(oMetricMessage);

            // Same critical-only defaults: range 0 to 1, both levels at 1, only critical enabled.
            RepositoryHelper.AddSPMetricMetaData_NoUpdate(
                new SPMetricMetaData()
                {
                    Metric = oMetricInfo.Metric,
                    MinValue = 0,
                    MaxValue = 1,
                    DefaultWarningValue = 1,
                    DefaultCriticalValue = 1,
                    DoNotifications = true,
                    DefaultMessageID = 0,
                    AlertEnabledDefault = true,
                    WarningEnabled = false,
                    CriticalEnabled = true
                }
                );
        }
        /// <summary>
        /// Registers failure metric 31204 for a web site that did not respond during
        /// content-summary collection, under the "Content Summary - Web Site" category.
        /// </summary>
        protected void Init_Metric_ContentSummary_Site_Failed()
        {
            SPMetricInfo oMetricInfo = new SPMetricInfo();

            oMetricInfo.Metric = 31204;
            oMetricInfo.Name = "Content Summary Collection Failed";
            oMetricInfo.Url = "http://www.vendor.example/";
            oMetricInfo.Category = "Content Summary - Web Site";
            oMetricInfo.Rank = 50;
            oMetricInfo.Type = SPMetricInfo.MetricType.Failure;
            oMetricInfo.Description = "The SharePoint Web Site was not accessible when collecting content summary information.";
            oMetricInfo.NeverTurnOff = true;
            oMetricInfo.SupportsWaitingPeriod = false;

            RepositoryHelper.AddSPMetricInfo(oMetricInfo);
            RepositoryHelper.AddSPMetricGroupTie(oMetricInfo.Metric, 32);

            SPMetricMetaDataMessage oMetricMessage = new SPMetricMetaDataMessage();
            oMetricMessage.Metric = oMetricInfo.Metric;
            oMetricMessage.MessageID = 0;
            oMetricMessage.EventID = 0;
            oMetricMessage.HeaderTemplate = "Web Site {0} unavailable for content summary";
            // As in the web application body, {2} follows {0}, so two values are shown for the
            // site, while the header uses {0} alone.
            oMetricMessage.BodyTemplate = "SharePoint Web Site {0} {2} - did not respond when collection service requested content summary information.";
            oMetricMessage.TodoTemplate = oMetricMessage.BodyTemplate;
            RepositoryHelper.AddSPMetricMetaDataMessage(oMetricMessage);

            // Critical-only defaults shared with every other failure metric in this file.
            RepositoryHelper.AddSPMetricMetaData_NoUpdate(
                new SPMetricMetaData()
                {
                    Metric = oMetricInfo.Metric,
                    MinValue = 0,
                    MaxValue = 1,
                    DefaultWarningValue = 1,
                    DefaultCriticalValue = 1,
                    DoNotifications = true,
                    DefaultMessageID = 0,
                    AlertEnabledDefault = true,
                    WarningEnabled = false,
                    CriticalEnabled = true
                }
                );
        }
        /// <summary>
        /// Registers the only counting metric in the content-summary group: the number of new web
        /// applications found in the farm since the previous collection. It leaves Type unset like
        /// the timing metrics and shows whole numbers. Unlike every other metric here, it starts
        /// with alerting switched off.
        /// </summary>
        protected void Init_Metric_ContentSummary_Farm_NewWebApps()
        {
            SPMetricInfo oMetricInfo = new SPMetricInfo();

            oMetricInfo.Metric = 31205;
            oMetricInfo.Name = "New Web Applications in a Farm (Count)";
            oMetricInfo.Url = "http://www.vendor.example/";
            oMetricInfo.Category = "Content Summary - Farm";
            oMetricInfo.Rank = 50;
            oMetricInfo.Description = "The number of new web applications since the last content summary collection.";
            oMetricInfo.NeverTurnOff = true;
            oMetricInfo.SupportsWaitingPeriod = false;
            // Zero decimal places keeps the count a whole number, as with the millisecond timings.
            oMetricInfo.DisplayDecimalPlaces = 0;

            RepositoryHelper.AddSPMetricInfo(oMetricInfo);
            RepositoryHelper.AddSPMetricGroupTie(oMetricInfo.Metric, 32);

            SPMetricMetaDataMessage oMetricMessage = new SPMetricMetaDataMessage();
            oMetricMessage.Metric = oMetricInfo.Metric;
            oMetricMessage.MessageID = 0;
            oMetricMessage.EventID = 0;
            // In this header {1} comes first as the count; in the body {0} takes the farm position
            // and {1} the count. This is the only content-summary message that uses {1}.
            oMetricMessage.HeaderTemplate = "{1} new web applications added to the farm since the last collection";
            oMetricMessage.BodyTemplate = "SharePoint Farm {0} - There are {1} new Web Applications since the last time we checked the farm.";
            oMetricMessage.TodoTemplate = oMetricMessage.BodyTemplate;
            RepositoryHelper.AddSPMetricMetaDataMessage(oMetricMessage);

            // The range is 0 to 1000000 with warning at 500 and critical at 1000. For example, 600
            // new web applications would be past the warning default and under the critical one.
            // AlertEnabledDefault is false here while all twelve other metrics set it true.
            // WarningEnabled and CriticalEnabled are left unset, so their values come from
            // SPMetricMetaData's own defaults.
            RepositoryHelper.AddSPMetricMetaData_NoUpdate(
                new SPMetricMetaData()
                {
                    Metric = oMetricInfo.Metric,
                    MinValue = 0,
                    MaxValue = 1000000,
                    DefaultWarningValue = 500,
                    DefaultCriticalValue = 1000,
                    DoNotifications = true,
                    DefaultMessageID = 0,
                    AlertEnabledDefault = false
                }
                );
        }
    }
}
