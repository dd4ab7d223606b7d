using Melretro.SharePoint.DiagnosticManager.CoreServices.Objects;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers;

namespace Melretro.SharePoint.DiagnosticManager.CoreServices.DbInit
{
    public partial class MetricInit
    {
        /// <summary>
        /// Registers metric 31206, the count of web applications across the farm. It follows the
        /// four steps every method in this file repeats: info record, group tie, message templates,
        /// then metadata with range and thresholds.
        /// </summary>
        protected void Init_Metric_ContentSummary_Farm_TotalWebApps()
        {
            SPMetricInfo obj;

            obj = new SPMetricInfo();
            // The metric number is the key for every record this method adds. The tie, message and
            // metadata below all read it back from obj.Metric, so changing it here carries through
            // the whole method. Numbers in this file run from 31206 to 31220 without repeats, and
            // a new metric must not reuse one of them.
            obj.Metric = 31206;
            obj.Name = "Total Web Applications in a Farm (Count)";
            obj.Url = "http://www.vendor.example/";
            obj.Category = "Content Summary - Farm";
            obj.Rank = 50;
            obj.Description = "The number of web applications in a farm.";
            obj.NeverTurnOff = true;
            obj.SupportsWaitingPeriod = false;
            // Zero decimal places is set only on the five count metrics (31206, 31211, 31212,
            // 31217, 31218). The size metrics leave DisplayDecimalPlaces at whatever SPMetricInfo
            // starts with.
            obj.DisplayDecimalPlaces = 0;
            RepositoryHelper.AddSPMetricInfo(obj);

            // Every metric in this file is tied to the same group, 32, and uses Rank 50.
            RepositoryHelper.AddSPMetricGroupTie(obj.Metric, 32);

            SPMetricMetaDataMessage msg;

            msg = new SPMetricMetaDataMessage();
            msg.Metric = obj.Metric;
            // MessageID 0 matches DefaultMessageID in the metadata below; keep the two values in
            // step if either changes.
            msg.MessageID = 0;
            msg.EventID = 0;
            // The templates use positional placeholders. In the body {0} sits where the farm is
            // named and {1} where the measured value goes, so a count of 12 gives the header "12
            // web applications in the farm".
            msg.HeaderTemplate = "{1} web applications in the farm";
            msg.BodyTemplate = "SharePoint Farm {0} - There are {1} Web Applications in the farm.";
            msg.TodoTemplate = msg.BodyTemplate;

            RepositoryHelper.AddSPMetricMetaDataMessage(msg);

            // The range runs from 0 to 1,000,000, with warning at 1,000 and critical at 2,500.
            // Alerts default to off here, as for counts 31211 and 31212. Every other metric in the
            // file defaults them to on.
            RepositoryHelper.AddSPMetricMetaData_NoUpdate(new SPMetricMetaData()
                {
                    Metric = obj.Metric,
                    MinValue = 0,
                    MaxValue = 1000000,
                    DefaultWarningValue = 1000,
                    DefaultCriticalValue = 2500,
                    DoNotifications = true,
                    DefaultMessageID = 0,
                    AlertEnabledDefault = false
                });
        }

        /// <summary>
        /// Registers metric 31207, the combined size in KB of the farm's configuration and content
        /// databases.
        /// </summary>
        protected void Init_Metric_ContentSummary_Farm_TotalDBSize()
        {
            SPMetricInfo obj;

            obj = new SPMetricInfo();
            obj.Metric = 31207;
            obj.Name = "Total Database Size for a Farm (KB)";
            obj.Url = "http://www.vendor.example/";
            obj.Category = "Content Summary - Farm";
            obj.Rank = 50;
            obj.Description = "The total size of all configuration and content databases in a farm.";
            obj.NeverTurnOff = true;
            obj.SupportsWaitingPeriod = false;
            // DisplayDecimalPlaces is not set on this size metric, unlike the counts.
            RepositoryHelper.AddSPMetricInfo(obj);

            RepositoryHelper.AddSPMetricGroupTie(obj.Metric, 32);

            SPMetricMetaDataMessage msg;

            msg = new SPMetricMetaDataMessage();
            msg.Metric = obj.Metric;
            msg.MessageID = 0;
            msg.EventID = 0;
            msg.HeaderTemplate = "Size of farm databases is {1} KB";
            // {0} again names the farm and {1} carries the KB total.
            msg.BodyTemplate = "SharePoint Farm {0} - The sum of content and configuration databases has reached {1} KB.";
            msg.TodoTemplate = msg.BodyTemplate;

            RepositoryHelper.AddSPMetricMetaDataMessage(msg);

            // The thresholds scale with the 1,000,000,000 KB maximum: warning at 100,000,000 (one
            // tenth) and critical at 900,000,000 (nine tenths). These three numbers recur
            // unchanged on every total-size metric: 31207, 31208, 31213, 31214, 31219 and 31220.
            RepositoryHelper.AddSPMetricMetaData_NoUpdate(new SPMetricMetaData()
                {
                    Metric = obj.Metric,
                    MinValue = 0,
                    MaxValue = 1000000000,
                    DefaultWarningValue = 100000000,
                    DefaultCriticalValue = 900000000,
                    DoNotifications = true,
                    DefaultMessageID = 0,
                    AlertEnabledDefault = true
                });
        }

        /// <summary>
        /// Registers metric 31208, the document counterpart of 31207. Only the number, the wording
        /// and the templates differ; the range and thresholds are identical.
        /// </summary>
        protected void Init_Metric_ContentSummary_Farm_TotalDocSize()
        {
            SPMetricInfo obj;

            obj = new SPMetricInfo();
            obj.Metric = 31208;
            obj.Name = "Total Document Size for a Farm (KB)";
            obj.Url = "http://www.vendor.example/";
            obj.Category = "Content Summary - Farm";
            obj.Rank = 50;
            obj.Description = "The total size of all documents stored in a farm.";
            obj.NeverTurnOff = true;
            obj.SupportsWaitingPeriod = false;
            RepositoryHelper.AddSPMetricInfo(obj);

            RepositoryHelper.AddSPMetricGroupTie(obj.Metric, 32);

            SPMetricMetaDataMessage msg;

            msg = new SPMetricMetaDataMessage();
            msg.Metric = obj.Metric;
            msg.MessageID = 0;
            msg.EventID = 0;
            msg.HeaderTemplate = "Size of farm documents is {1} KB";
            // The same {0}/{1} layout as the database body, with documents in place of databases.
            msg.BodyTemplate = "SharePoint Farm {0} - The sum of documents stored in the farm has reached {1} KB.";
            msg.TodoTemplate = msg.BodyTemplate;

            RepositoryHelper.AddSPMetricMetaDataMessage(msg);

            // The same 1,000,000,000 KB range with warning at 100,000,000 and critical at
            // 900,000,000, and alerts enabled by default.
            RepositoryHelper.AddSPMetricMetaData_NoUpdate(new SPMetricMetaData()
            {
                Metric = obj.Metric,
                MinValue = 0,
                MaxValue = 1000000000,
                DefaultWarningValue = 100000000,
                DefaultCriticalValue = 900000000,
                DoNotifications = true,
                DefaultMessageID = 0,
                AlertEnabledDefault = true
            });
        }

        /// <summary>
        /// Registers metric 31209, a growth value. The templates describe the change in KB since
        /// the previous collection, not a running total.
        /// </summary>
        protected void Init_Metric_ContentSummary_Farm_TotalDBSize_Growth()
        {
            SPMetricInfo obj;

            obj = new SPMetricInfo();
            obj.Metric = 31209;
            obj.Name = "Total Database Size Growth for a Farm (KB)";
            obj.Url = "http://www.vendor.example/";
            obj.Category = "Content Summary - Farm";
            obj.Rank = 50;
            obj.Description = "The change in total size of all configuration and content databases in a farm.";
            obj.NeverTurnOff = true;
            obj.SupportsWaitingPeriod = false;
            RepositoryHelper.AddSPMetricInfo(obj);

            RepositoryHelper.AddSPMetricGroupTie(obj.Metric, 32);

            SPMetricMetaDataMessage msg;

            msg = new SPMetricMetaDataMessage();
            msg.Metric = obj.Metric;
            msg.MessageID = 0;
            msg.EventID = 0;
            msg.HeaderTemplate = "Growth of size of farm databases is {1} KB since the last collection";
            // {1} here is the growth amount in KB, not the total size. A total that moved from
            // 2,000,000 to 2,300,000 KB reads "grew by 300000 KB".
            msg.BodyTemplate = "SharePoint Farm {0} - The sum of content and configuration databases grew by {1} KB since the last collection.";
            msg.TodoTemplate = msg.BodyTemplate;

            RepositoryHelper.AddSPMetricMetaDataMessage(msg);

            // The range again starts at 0. Warning at 5,000,000 KB and critical at 10,000,000 KB
            // sit far below the 1,000,000,000 maximum, so critical is twice the warning value for
            // farm growth.
            RepositoryHelper.AddSPMetricMetaData_NoUpdate(new SPMetricMetaData()
            {
                Metric = obj.Metric,
                MinValue = 0,
                MaxValue = 1000000000,
                DefaultWarningValue = 5000000,
                DefaultCriticalValue = 10000000,
                DoNotifications = true,
                DefaultMessageID = 0,
                AlertEnabledDefault = true
            });
        }

        /// <summary>
        /// Registers metric 31210, farm document growth. It is built exactly like database growth
        /// 31209.
        /// </summary>
        protected void Init_Metric_ContentSummary_Farm_TotalDocSize_Growth()
        {
            SPMetricInfo obj;

            obj = new SPMetricInfo();
            obj.Metric = 31210;
            obj.Name = "Total Document Size Growth for a Farm (KB)";
            obj.Url = "http://www.vendor.example/";
            obj.Category = "Content Summary - Farm";
            obj.Rank = 50;
            obj.Description = "The change in total size of all documents stored in a farm.";
            obj.NeverTurnOff = true;
            obj.SupportsWaitingPeriod = false;
            RepositoryHelper.AddSPMetricInfo(obj);

            RepositoryHelper.AddSPMetricGroupTie(obj.Metric, 32);

            SPMetricMetaDataMessage msg;

            msg = new SPMetricMetaDataMessage();
            msg.Metric = obj.Metric;
            msg.MessageID = 0;
            msg.EventID = 0;
            msg.HeaderTemplate = "Growth of size of farm documents is {1} KB since the last collection";
            // Same growth wording as 31209, counting documents instead of databases.
            msg.BodyTemplate = "SharePoint Farm {0} - The sum of all documents grew by {1} KB since the last collection.";
            msg.TodoTemplate = msg.BodyTemplate;

            RepositoryHelper.AddSPMetricMetaDataMessage(msg);

            // The thresholds match 31209: warning at 5,000,000 KB and critical at 10,000,000 KB.
            RepositoryHelper.AddSPMetricMetaData_NoUpdate(new SPMetricMetaData()
            {
                Metric = obj.Metric,
                MinValue = 0,
                MaxValue = 1000000000,
                DefaultWarningValue = 5000000,
                DefaultCriticalValue = 10000000,
                DoNotifications = true,
                DefaultMessageID = 0,
                AlertEnabledDefault = true
            });
        }

        /// <summary>
        /// Registers metric 31211 and opens the web application section. Category switches to
        /// "Content Summary - Web Application", and {0} in the body now sits where the web
        /// application is named.
        /// </summary>
        protected void Init_Metric_ContentSummary_WebApp_NewSC()
        {
            SPMetricInfo obj;

            obj = new SPMetricInfo();
            obj.Metric = 31211;
            obj.Name = "New Site Collections in a Web Application (Count)";
            obj.Url = "http://www.vendor.example/";
            obj.Category = "Content Summary - Web Application";
            obj.Rank = 50;
            obj.Description = "The number of new site collections in web application since the last content summary collection.";
            obj.NeverTurnOff = true;
            obj.SupportsWaitingPeriod = false;
            // Another count, so it is shown with zero decimals.
            obj.DisplayDecimalPlaces = 0;
            RepositoryHelper.AddSPMetricInfo(obj);

            RepositoryHelper.AddSPMetricGroupTie(obj.Metric, 32);

            SPMetricMetaDataMessage msg;

            msg = new SPMetricMetaDataMessage();
            msg.Metric = obj.Metric;
            msg.MessageID = 0;
            msg.EventID = 0;
            msg.HeaderTemplate = "{1} new site collections in farm since the last collection";
            // {1} is the number of site collections added since the previous check.
            msg.BodyTemplate = "SharePoint Web Application {0} - There are {1} new site collections since the last time we checked the farm.";
            msg.TodoTemplate = msg.BodyTemplate;

            RepositoryHelper.AddSPMetricMetaDataMessage(msg);

            // Warning at 5,000 and critical at 10,000 new site collections, within a 1,000,000
            // maximum. Alerts default to off.
            RepositoryHelper.AddSPMetricMetaData_NoUpdate(new SPMetricMetaData()
                {
                    Metric = obj.Metric,
                    MinValue = 0,
                    MaxValue = 1000000,
                    DefaultWarningValue = 5000,
                    DefaultCriticalValue = 10000,
                    DoNotifications = true,
                    DefaultMessageID = 0,
                    AlertEnabledDefault = false
                });
        }

        /// <summary>
        /// Registers metric 31212, the full count of site collections in a web application rather
        /// than only the new ones.
        /// </summary>
        protected void Init_Metric_ContentSummary_WebApp_TotalSC()
        {
            SPMetricInfo obj;

            obj = new SPMetricInfo();
            obj.Metric = 31212;
            obj.Name = "Total Site Collections in a Web Application (Count)";
            obj.Url = "http://www.vendor.example/";
            obj.Category = "Content Summary - Web Application";
            obj.Rank = 50;
            obj.Description = "The number of site collections in a web application.";
            obj.NeverTurnOff = true;
            obj.SupportsWaitingPeriod = false;
            obj.DisplayDecimalPlaces = 0;
            RepositoryHelper.AddSPMetricInfo(obj);

            RepositoryHelper.AddSPMetricGroupTie(obj.Metric, 32);

            SPMetricMetaDataMessage msg;

            msg = new SPMetricMetaDataMessage();
            msg.Metric = obj.Metric;
            msg.MessageID = 0;
            msg.EventID = 0;
            msg.HeaderTemplate = "{1} site collections in web application";
            msg.BodyTemplate = "SharePoint Web Application {0} - There are {1} site collections in the web application.";
            msg.TodoTemplate = msg.BodyTemplate;

            RepositoryHelper.AddSPMetricMetaDataMessage(msg);

            // Warning at 20,000 and critical at 40,000, so critical is double the warning. Alerts
            // default to off, as for the other two non-site-collection counts.
            RepositoryHelper.AddSPMetricMetaData_NoUpdate(new SPMetricMetaData()
                {
                    Metric = obj.Metric,
                    MinValue = 0,
                    MaxValue = 1000000,
                    DefaultWarningValue = 20000,
                    DefaultCriticalValue = 40000,
                    DoNotifications = true,
                    DefaultMessageID = 0,
                    AlertEnabledDefault = false
                });
        }

        /// <summary>
        /// Registers metric 31213. Its description covers content databases only, whereas farm
        /// metric 31207 also includes configuration databases.
        /// </summary>
        protected void Init_Metric_ContentSummary_WebApp_TotalDBSize()
        {
            SPMetricInfo obj;

            obj = new SPMetricInfo();
            obj.Metric = 31213;
            obj.Name = "Total Database Size for a Web Application (KB)";
            obj.Url = "http://www.vendor.example/";
            obj.Category = "Content Summary - Web Application";
            obj.Rank = 50;
            obj.Description = "The total size of all content databases in a web application.";
            obj.NeverTurnOff = true;
            obj.SupportsWaitingPeriod = false;
            RepositoryHelper.AddSPMetricInfo(obj);

            RepositoryHelper.AddSPMetricGroupTie(obj.Metric, 32);

            SPMetricMetaDataMessage msg;

            msg = new SPMetricMetaDataMessage();
            msg.Metric = obj.Metric;
            msg.MessageID = 0;
            msg.EventID = 0;
            msg.HeaderTemplate = "Size of web app databases is {1} KB";
            // {0} names the web application; {1} is the KB sum of its content databases.
            msg.BodyTemplate = "SharePoint Web Application {0} - The sum of content databases has reached {1} KB.";
            msg.TodoTemplate = msg.BodyTemplate;

            RepositoryHelper.AddSPMetricMetaDataMessage(msg);

            // These are the same 100,000,000 and 900,000,000 KB thresholds used for the farm
            // totals. A single web application therefore reaches warning at the same size that the
            // whole farm's total does.
            RepositoryHelper.AddSPMetricMetaData_NoUpdate(new SPMetricMetaData()
                {
                    Metric = obj.Metric,
                    MinValue = 0,
                    MaxValue = 1000000000,
                    DefaultWarningValue = 100000000,
                    DefaultCriticalValue = 900000000,
                    DoNotifications = true,
                    DefaultMessageID = 0,
                    AlertEnabledDefault = true
                });
        }

        /// <summary>
        /// Registers metric 31214, total document size for one web application, using the same
        /// shape as 31213.
        /// </summary>
        protected void Init_Metric_ContentSummary_WebApp_TotalDocSize()
        {
            SPMetricInfo obj;

            obj = new SPMetricInfo();
            obj.Metric = 31214;
            obj.Name = "Total Document Size for a Web Application (KB)";
            obj.Url = "http://www.vendor.example/";
            obj.Category = "Content Summary - Web Application";
            obj.Rank = 50;
            obj.Description = "The total size of all documents stored in a Web Application.";
            obj.NeverTurnOff = true;
            obj.SupportsWaitingPeriod = false;
            RepositoryHelper.AddSPMetricInfo(obj);

            RepositoryHelper.AddSPMetricGroupTie(obj.Metric, 32);

            SPMetricMetaDataMessage msg;

            msg = new SPMetricMetaDataMessage();
            msg.Metric = obj.Metric;
            msg.MessageID = 0;
            msg.EventID = 0;
            msg.HeaderTemplate = "Size of web app documents is {1} KB";
            msg.BodyTemplate = "SharePoint Web Application {0} - The sum of documents stored in the web application has reached {1} KB.";
            msg.TodoTemplate = msg.BodyTemplate;

            RepositoryHelper.AddSPMetricMetaDataMessage(msg);

            // Same total-size range and thresholds as 31213, with alerts enabled by default.
            RepositoryHelper.AddSPMetricMetaData_NoUpdate(new SPMetricMetaData()
                {
                    Metric = obj.Metric,
                    MinValue = 0,
                    MaxValue = 1000000000,
                    DefaultWarningValue = 100000000,
                    DefaultCriticalValue = 900000000,
                    DoNotifications = true,
                    DefaultMessageID = 0,
                    AlertEnabledDefault = true
                });
        }

        /// <summary>
        /// Registers metric 31215, growth of a web application's content database total since the
        /// previous collection.
        /// </summary>
        protected void Init_Metric_ContentSummary_WebApp_TotalDBSize_Growth()
        {
            SPMetricInfo obj;

            obj = new SPMetricInfo();
            obj.Metric = 31215;
            obj.Name = "Total Database Size Growth for a Web Application (KB)";
            obj.Url = "http://www.vendor.example/";
            obj.Category = "Content Summary - Web Application";
            obj.Rank = 50;
            obj.Description = "The change in total size of all content databases in a web application.";
            obj.NeverTurnOff = true;
            obj.SupportsWaitingPeriod = false;
            RepositoryHelper.AddSPMetricInfo(obj);

            RepositoryHelper.AddSPMetricGroupTie(obj.Metric, 32);

            SPMetricMetaDataMessage msg;

            msg = new SPMetricMetaDataMessage();
            msg.Metric = obj.Metric;
            msg.MessageID = 0;
            msg.EventID = 0;
            msg.HeaderTemplate = "Growth of size of web app databases is {1} KB since the last collection";
            // Unlike every other template in the file, this body has a third placeholder, {2},
            // right after the web application name. Filling it takes three positional values,
            // where the others take two.
            msg.BodyTemplate = "SharePoint Web Application {0} ({2}) - The sum of content databases grew by {1} KB since the last collection.";
            msg.TodoTemplate = msg.BodyTemplate;

            RepositoryHelper.AddSPMetricMetaDataMessage(msg);

            // Warning at 1,000,000 KB is one fifth of the farm growth warning of 5,000,000, while
            // critical stays at 10,000,000 in both. For this metric critical is therefore ten
            // times the warning, against twice at farm scope.
            RepositoryHelper.AddSPMetricMetaData_NoUpdate(new SPMetricMetaData()
            {
                Metric = obj.Metric,
                MinValue = 0,
                MaxValue = 1000000000,
                DefaultWarningValue = 1000000,
                DefaultCriticalValue = 10000000,
                DoNotifications = true,
                DefaultMessageID = 0,
                AlertEnabledDefault = true
            });
        }

        /// <summary>
        /// Registers metric 31216, web application document growth. Its thresholds are the same as
        /// database growth 31215.
        /// </summary>
        protected void Init_Metric_ContentSummary_WebApp_TotalDocSize_Growth()
        {
            SPMetricInfo obj;

            obj = new SPMetricInfo();
            obj.Metric = 31216;
            obj.Name = "Total Document Size Growth for a Web Application (KB)";
            obj.Url = "http://www.vendor.example/";
            obj.Category = "Content Summary - Web Application";
            obj.Rank = 50;
            obj.Description = "The change in total size of all documents stored in a web application.";
            obj.NeverTurnOff = true;
            obj.SupportsWaitingPeriod = false;
            RepositoryHelper.AddSPMetricInfo(obj);

            RepositoryHelper.AddSPMetricGroupTie(obj.Metric, 32);

            SPMetricMetaDataMessage msg;

            msg = new SPMetricMetaDataMessage();
            msg.Metric = obj.Metric;
            msg.MessageID = 0;
            msg.EventID = 0;
            msg.HeaderTemplate = "Growth of size of web app documents is {1} KB since the last collection";
            // Two placeholders only, {0} for the web application and {1} for the growth in KB.
            msg.BodyTemplate = "SharePoint Web Application {0} - The sum of all documents grew by {1} KB since the last collection.";
            msg.TodoTemplate = msg.BodyTemplate;

            RepositoryHelper.AddSPMetricMetaDataMessage(msg);

            // Warning at 1,000,000 KB and critical at 10,000,000 KB, matching 31215.
            RepositoryHelper.AddSPMetricMetaData_NoUpdate(new SPMetricMetaData()
            {
                Metric = obj.Metric,
                MinValue = 0,
                MaxValue = 1000000000,
                DefaultWarningValue = 1000000,
                DefaultCriticalValue = 10000000,
                DoNotifications = true,
                DefaultMessageID = 0,
                AlertEnabledDefault = true
            });
        }

        /// <summary>
        /// Registers metric 31217 and opens the site collection section. It counts sites added
        /// since the previous collection, and {0} now sits where the site collection is named.
        /// </summary>
        protected void Init_Metric_ContentSummary_SC_NewSites()
        {
            SPMetricInfo obj;

            obj = new SPMetricInfo();
            obj.Metric = 31217;
            obj.Name = "New Sites in a Site Collection (Count)";
            obj.Url = "http://www.vendor.example/";
            obj.Category = "Content Summary - Site Collection";
            obj.Rank = 50;
            obj.Description = "The number of new sites in a site collection since the last content summary collection.";
            obj.NeverTurnOff = true;
            obj.SupportsWaitingPeriod = false;
            // Count metric, shown with zero decimals.
            obj.DisplayDecimalPlaces = 0;
            RepositoryHelper.AddSPMetricInfo(obj);

            RepositoryHelper.AddSPMetricGroupTie(obj.Metric, 32);

            SPMetricMetaDataMessage msg;

            msg = new SPMetricMetaDataMessage();
            msg.Metric = obj.Metric;
            msg.MessageID = 0;
            msg.EventID = 0;
            msg.HeaderTemplate = "{1} new sites added to site collection since the last collection";
            msg.BodyTemplate = "SharePoint Site Collection {0} - There are {1} new sites since the last time we checked the farm.";
            msg.TodoTemplate = msg.BodyTemplate;

            RepositoryHelper.AddSPMetricMetaDataMessage(msg);

            // Warning at 10,000 and critical at 25,000 new sites. Unlike the farm and web
            // application counts, both site collection counts default to alerts enabled.
            RepositoryHelper.AddSPMetricMetaData_NoUpdate(new SPMetricMetaData()
            {
                Metric = obj.Metric,
                MinValue = 0,
                MaxValue = 1000000,
                DefaultWarningValue = 10000,
                DefaultCriticalValue = 25000,
                DoNotifications = true,
                DefaultMessageID = 0,
                AlertEnabledDefault = true
            });
        }

        /// <summary>
        /// Registers metric 31218, the total number of sites in a site collection.
        /// </summary>
        protected void Init_Metric_ContentSummary_SC_TotalSites()
        {
            SPMetricInfo obj;

            obj = new SPMetricInfo();
            obj.Metric = 31218;
            obj.Name = "Total Sites in a Site Collection (Count)";
            obj.Url = "http://www.vendor.example/";
            obj.Category = "Content Summary - Site Collection";
            obj.Rank = 50;
            obj.Description = "The number of sites in a site collections.";
            obj.NeverTurnOff = true;
            obj.SupportsWaitingPeriod = false;
            obj.DisplayDecimalPlaces = 0;
            RepositoryHelper.AddSPMetricInfo(obj);

            RepositoryHelper.AddSPMetricGroupTie(obj.Metric, 32);

            SPMetricMetaDataMessage msg;

            msg = new SPMetricMetaDataMessage();
            msg.Metric = obj.Metric;
            msg.MessageID = 0;
            msg.EventID = 0;
            msg.HeaderTemplate = "{1} sites in site collection";
            msg.BodyTemplate = "SharePoint Site Collection {0} - There are {1} sites in the site collection.";
            msg.TodoTemplate = msg.BodyTemplate;

            RepositoryHelper.AddSPMetricMetaDataMessage(msg);

            // Warning at 100,000 and critical at 200,000 sites, both under the 1,000,000 maximum;
            // critical is twice the warning.
            RepositoryHelper.AddSPMetricMetaData_NoUpdate(new SPMetricMetaData()
            {
                Metric = obj.Metric,
                MinValue = 0,
                MaxValue = 1000000,
                DefaultWarningValue = 100000,
                DefaultCriticalValue = 200000,
                DoNotifications = true,
                DefaultMessageID = 0,
                AlertEnabledDefault = true
            });
        }

        /// <summary>
        /// Registers metric 31219, the size in KB of the content database behind a site collection.
        /// </summary>
        protected void Init_Metric_ContentSummary_SC_TotalDBSize()
        {
            SPMetricInfo obj;

            obj = new SPMetricInfo();
            obj.Metric = 31219;
            obj.Name = "Total Database Size for a Site Collection (KB)";
            obj.Url = "http://www.vendor.example/";
            obj.Category = "Content Summary - Site Collection";
            obj.Rank = 50;
            obj.Description = "The total size of the content database for a site collection.";
            obj.NeverTurnOff = true;
            obj.SupportsWaitingPeriod = false;
            RepositoryHelper.AddSPMetricInfo(obj);

            RepositoryHelper.AddSPMetricGroupTie(obj.Metric, 32);

            SPMetricMetaDataMessage msg;

            msg = new SPMetricMetaDataMessage();
            msg.Metric = obj.Metric;
            msg.MessageID = 0;
            msg.EventID = 0;
            msg.HeaderTemplate = "Size of site collection database is {1} KB";
            // {0} names the site collection; {1} is the database size in KB.
            msg.BodyTemplate = "SharePoint Site Collection {0} - The size of the content database has reached {1} KB.";
            msg.TodoTemplate = msg.BodyTemplate;

            RepositoryHelper.AddSPMetricMetaDataMessage(msg);

            // The same 1,000,000,000 KB range with warning at one tenth and critical at nine
            // tenths of it, as for the other total-size metrics.
            RepositoryHelper.AddSPMetricMetaData_NoUpdate(new SPMetricMetaData()
            {
                Metric = obj.Metric,
                MinValue = 0,
                MaxValue = 1000000000,
                DefaultWarningValue = 100000000,
                DefaultCriticalValue = 900000000,
                DoNotifications = true,
                DefaultMessageID = 0,
                AlertEnabledDefault = true
            });
        }

        /// <summary>
        /// Registers metric 31220, the highest number in the file: the total document size for one
        /// site collection.
        /// </summary>
        protected void Init_Metric_ContentSummary_SC_TotalDocSize()
        {
            SPMetricInfo obj;

            obj = new SPMetricInfo();
            obj.Metric = 31220;
            obj.Name = "Total Document Size for a Site Collection (KB)";
            obj.Url = "http://www.vendor.example/";
            obj.Category = "Content Summary - Site Collection";
            obj.Rank = 50;
            obj.Description = "The total size of all documents stored in a Site Collection.";
            obj.NeverTurnOff = true;
            obj.SupportsWaitingPeriod = false;
            RepositoryHelper.AddSPMetricInfo(obj);

            RepositoryHelper.AddSPMetricGroupTie(obj.Metric, 32);

            SPMetricMetaDataMessage msg;

            msg = new SPMetricMetaDataMessage();
            msg.Metric = obj.Metric;
            msg.MessageID = 0;
            msg.EventID = 0;
            msg.HeaderTemplate = "Total site collection document size is {1} KB";
            // {1} carries the document total in KB for the site collection named by {0}.
            msg.BodyTemplate = "SharePoint Site Collection {0} - The sum of documents stored in the site collection has reached {1} KB.";
            msg.TodoTemplate = msg.BodyTemplate;

            RepositoryHelper.AddSPMetricMetaDataMessage(msg);

            // The total-size thresholds once more: warning at 100,000,000 KB and critical at
            // 900,000,000 KB, with alerts enabled by default.
            RepositoryHelper.AddSPMetricMetaData_NoUpdate(new SPMetricMetaData()
            {
                Metric = obj.Metric,
                MinValue = 0,
                MaxValue = 1000000000,
                DefaultWarningValue = 100000000,
                DefaultCriticalValue = 900000000,
                DoNotifications = true,
                DefaultMessageID = 0,
                AlertEnabledDefault = true
            });
        }
    }
}
