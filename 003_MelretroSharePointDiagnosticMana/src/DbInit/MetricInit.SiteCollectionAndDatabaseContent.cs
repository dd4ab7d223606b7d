using System;
using System.Data.SqlClient;
using System.Collections.Generic;

using BlackHen.Threading;


using Melretro.SharePoint.DiagnosticManager.CoreServices.Objects;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Service;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers;

namespace Melretro.SharePoint.DiagnosticManager.CoreServices.DbInit
{
	public partial class MetricInit
	{

		#region Content Summary

		/// <summary>
		/// Defines the content-database growth metric for a site collection. It writes the metric
		/// info, ties the metric to group 32, then adds its message templates and its default
		/// thresholds. Every later record is keyed by info.Metric, so the id must be set before any
		/// of them is added.
		/// </summary>
		protected void Init_Metric_ContentSummary_SC_TotalDBSize_Growth()
		{
			SPMetricInfo info = new SPMetricInfo();
			// Metric ids in this region run from 31221 to 31234, one per method. Reusing an id
			// would attach a second set of messages and thresholds to the same metric.
			info.Metric = 31221;
			info.Name = "Total Database Size Growth for a Site Collection (KB)";
			info.Url = "http://www.vendor.example/";
			info.Category = "Content Summary - Site Collection";
			info.Rank = 50;
			info.Description = "The change in total size of the content database for a site collection.";
			// NeverTurnOff is set on every metric in this file, and waiting periods are not
			// supported. The content summary group therefore keeps collecting each of them.
			info.NeverTurnOff = true;
			info.SupportsWaitingPeriod = false;
			RepositoryHelper.AddSPMetricInfo(info);
			// Every content summary metric in this file is tied to group 32. A new metric here
			// needs the same tie to appear with the rest of the content summary set.
			RepositoryHelper.AddSPMetricGroupTie(info.Metric, 32);

			SPMetricMetaDataMessage message = new SPMetricMetaDataMessage();
			message.Metric = info.Metric;
			message.MessageID = 0;	// Not used for any of the old architecture stuff - default the new ones to 0.
			message.EventID = 0;
			// In each template, {0} is the site collection or content database name and {1} is the
			// collected value. The header uses only {1}, so a header can be read without the name.
			message.HeaderTemplate = "Growth in size of site collection database is {1} KB since the last collection";
			message.BodyTemplate = "SharePoint Site Collection {0} - The size of the content database grew by {1} KB since the last collection.";
			message.TodoTemplate = message.BodyTemplate;
			RepositoryHelper.AddSPMetricMetaDataMessage(message);

			// Values are in KB and treated as decimal: 1000000 KB is shown as 1 GB and 10000000 KB
			// as 10 GB. Both sit well inside the 0 to 1000000000 KB range.
			RepositoryHelper.AddSPMetricMetaData_NoUpdate(new SPMetricMetaData()
			{
				Metric = info.Metric,
				MinValue = 0,
				MaxValue = 1000000000,
				DefaultWarningValue = 1000000,		// 1 GB
				DefaultCriticalValue = 10000000,	// 10 GB
				DoNotifications = true,
				DefaultMessageID = 0,	// Not used for any of the old architecture stuff - default the new ones to 0.
				AlertEnabledDefault = true
			});

		}

		/// <summary>
		/// Same layout as the database growth metric, but it measures the summed size of the
		/// documents rather than the database. The two metrics can differ, because the database
		/// also holds non-document data.
		/// </summary>
		protected void Init_Metric_ContentSummary_SC_TotalDocSize_Growth()
		{
			SPMetricInfo info = new SPMetricInfo();
			info.Metric = 31222;
			info.Name = "Total Document Size Growth for a Site Collection (KB)";
			info.Url = "http://www.vendor.example/";
			info.Category = "Content Summary - Site Collection";
			info.Rank = 50;
			info.Description = "The change in total size of all documents stored in a site collection.";
			info.NeverTurnOff = true;
			info.SupportsWaitingPeriod = false;
			RepositoryHelper.AddSPMetricInfo(info);
			RepositoryHelper.AddSPMetricGroupTie(info.Metric, 32);

			SPMetricMetaDataMessage message = new SPMetricMetaDataMessage();
			message.Metric = info.Metric;
			message.MessageID = 0;	// Not used for any of the old architecture stuff - default the new ones to 0.
			message.EventID = 0;
			message.HeaderTemplate = "Growth in size of site collection documents is {1} KB since the last collection";
			message.BodyTemplate = "SharePoint Site Collection {0} - The sum of all documents grew by {1} KB since the last collection.";
			message.TodoTemplate = message.BodyTemplate;
			RepositoryHelper.AddSPMetricMetaDataMessage(message);

			// Same 1 GB warning and 10 GB critical growth thresholds in KB as the database growth
			// metric, so the two are comparable.
			RepositoryHelper.AddSPMetricMetaData_NoUpdate(new SPMetricMetaData()
			{
				Metric = info.Metric,
				MinValue = 0,
				MaxValue = 1000000000,
				DefaultWarningValue = 1000000,		// 1 GB
				DefaultCriticalValue = 10000000,	// 10 GB 
				DoNotifications = true,
				DefaultMessageID = 0,	// Not used for any of the old architecture stuff - default the new ones to 0.
				AlertEnabledDefault = true
			});

		}

		/// <summary>
		/// The "New" metrics count what was added since the previous content summary collection. A
		/// first collection has nothing to compare with, so its result depends on how the collector
		/// treats the first run.
		/// </summary>
		protected void Init_Metric_ContentSummary_SC_NewLists()
		{
			SPMetricInfo info = new SPMetricInfo();
			info.Metric = 31223;
			info.Name = "New Lists in a Site Collection (Count)";
			info.Url = "http://www.vendor.example/";
			info.Category = "Content Summary - Site Collection";
			info.Rank = 50;
			info.Description = "The number of new lists in a site collection since the last content summary collection.";
			info.NeverTurnOff = true;
			info.SupportsWaitingPeriod = false;
			// Counts are whole numbers, so no decimals are shown. The size metrics leave this at
			// its default.
			info.DisplayDecimalPlaces = 0;
			RepositoryHelper.AddSPMetricInfo(info);
			RepositoryHelper.AddSPMetricGroupTie(info.Metric, 32);

			SPMetricMetaDataMessage message = new SPMetricMetaDataMessage();
			message.Metric = info.Metric;
			message.MessageID = 0;	// Not used for any of the old architecture stuff - default the new ones to 0.
			message.EventID = 0;
			message.HeaderTemplate = "{1} new lists added to the site collection since the last collection";
			message.BodyTemplate = "SharePoint Site Collection {0} - There are {1} new lists since the last time we checked the farm.";
			message.TodoTemplate = message.BodyTemplate;
			RepositoryHelper.AddSPMetricMetaDataMessage(message);

			// Warning at 1000 new lists and critical at 2000 per collection interval, within a 0
			// to 1000000 range.
			RepositoryHelper.AddSPMetricMetaData_NoUpdate(new SPMetricMetaData()
			{
				Metric = info.Metric,
				MinValue = 0,
				MaxValue = 1000000,
				DefaultWarningValue = 1000,			// 1 thousand
				DefaultCriticalValue = 2000,		// 2 thousand
				DoNotifications = true,
				DefaultMessageID = 0,	// Not used for any of the old architecture stuff - default the new ones to 0.
				AlertEnabledDefault = true
			});

		}

		/// <summary>
		/// The "Total" metrics report the current count, not the change, so their thresholds are
		/// set higher than those of the matching "New" metrics.
		/// </summary>
		protected void Init_Metric_ContentSummary_SC_TotalLists()
		{
			SPMetricInfo info = new SPMetricInfo();
			info.Metric = 31224;
			info.Name = "Total Lists in a Site Collection (Count)";
			info.Url = "http://www.vendor.example/";
			info.Category = "Content Summary - Site Collection";
			info.Rank = 50;
			info.Description = "The number of lists in a site collections.";
			info.NeverTurnOff = true;
			info.SupportsWaitingPeriod = false;
			info.DisplayDecimalPlaces = 0;
			RepositoryHelper.AddSPMetricInfo(info);
			RepositoryHelper.AddSPMetricGroupTie(info.Metric, 32);

			SPMetricMetaDataMessage message = new SPMetricMetaDataMessage();
			message.Metric = info.Metric;
			message.MessageID = 0;	// Not used for any of the old architecture stuff - default the new ones to 0.
			message.EventID = 0;
			message.HeaderTemplate = "{1} lists in site collection";
			message.BodyTemplate = "SharePoint Site Collection {0} - There are {1} lists in the site collection.";
			message.TodoTemplate = message.BodyTemplate;
			RepositoryHelper.AddSPMetricMetaDataMessage(message);

			// A total of 1500 lists warns and 2500 is critical. These sit above the 1000 and 2000
			// used for new lists per interval.
			RepositoryHelper.AddSPMetricMetaData_NoUpdate(new SPMetricMetaData()
			{
				Metric = info.Metric,
				MinValue = 0,
				MaxValue = 1000000,
				DefaultWarningValue = 1500,		// 1.5 thousand
				DefaultCriticalValue = 2500,	// 2.5 thousand
				DoNotifications = true,
				DefaultMessageID = 0,	// Not used for any of the old architecture stuff - default the new ones to 0.
				AlertEnabledDefault = true
			});

		}

		protected void Init_Metric_ContentSummary_SC_NewListItems()
		{
			SPMetricInfo info = new SPMetricInfo();
			info.Metric = 31225;
			info.Name = "New List Items in a Site Collection (Count)";
			info.Url = "http://www.vendor.example/";
			info.Category = "Content Summary - Site Collection";
			info.Rank = 50;
			info.Description = "The number of new list items in a site collection since the last content summary collection.";
			info.NeverTurnOff = true;
			info.SupportsWaitingPeriod = false;
			info.DisplayDecimalPlaces = 0;
			RepositoryHelper.AddSPMetricInfo(info);
			RepositoryHelper.AddSPMetricGroupTie(info.Metric, 32);

			SPMetricMetaDataMessage message = new SPMetricMetaDataMessage();
			message.Metric = info.Metric;
			message.MessageID = 0;	// Not used for any of the old architecture stuff - default the new ones to 0.
			message.EventID = 0;
			message.HeaderTemplate = "{1} list items added to a site collection since the last collection";
			message.BodyTemplate = "SharePoint Site Collection {0} - There are {1} new list items since the last time we checked the farm.";
			message.TodoTemplate = message.BodyTemplate;
			RepositoryHelper.AddSPMetricMetaDataMessage(message);

			// Up to 10000000 new items are accepted per interval. Warning is at 10000 and critical
			// at 100000.
			RepositoryHelper.AddSPMetricMetaData_NoUpdate(new SPMetricMetaData()
			{
				Metric = info.Metric,
				MinValue = 0,
				MaxValue = 10000000,
				DefaultWarningValue = 10000,		// 10 thousand
				DefaultCriticalValue = 100000,		// 100 thousand
				DoNotifications = true,
				DefaultMessageID = 0,	// Not used for any of the old architecture stuff - default the new ones to 0.
				AlertEnabledDefault = true
			});

		}

		protected void Init_Metric_ContentSummary_SC_TotalListItems()
		{
			SPMetricInfo info = new SPMetricInfo();
			info.Metric = 31226;
			info.Name = "Total List Items in a Site Collection (Count)";
			info.Url = "http://www.vendor.example/";
			info.Category = "Content Summary - Site Collection";
			info.Rank = 50;
			info.Description = "The number of list items in a site collections.";
			info.NeverTurnOff = true;
			info.SupportsWaitingPeriod = false;
			info.DisplayDecimalPlaces = 0;
			RepositoryHelper.AddSPMetricInfo(info);
			RepositoryHelper.AddSPMetricGroupTie(info.Metric, 32);

			SPMetricMetaDataMessage message = new SPMetricMetaDataMessage();
			message.Metric = info.Metric;
			message.MessageID = 0;	// Not used for any of the old architecture stuff - default the new ones to 0.
			message.EventID = 0;
			message.HeaderTemplate = "{1} list items in site collection";
			message.BodyTemplate = "SharePoint Site Collection {0} - There are {1} list items in the site collection.";
			message.TodoTemplate = message.BodyTemplate;
			RepositoryHelper.AddSPMetricMetaDataMessage(message);

			// Warning is at 100000 items and critical at 250000. Each total threshold is kept
			// above the matching new-item threshold.
			RepositoryHelper.AddSPMetricMetaData_NoUpdate(new SPMetricMetaData()
			{
				Metric = info.Metric,
				MinValue = 0,
				MaxValue = 10000000,
				DefaultWarningValue = 100000,		// 100 thousand
				DefaultCriticalValue = 250000,		// 250 thousand
				DoNotifications = true,
				DefaultMessageID = 0,	// Not used for any of the old architecture stuff - default the new ones to 0.
				AlertEnabledDefault = true
			});

		}

		protected void Init_Metric_ContentSummary_SC_NewLibraries()
		{
			SPMetricInfo info = new SPMetricInfo();
			info.Metric = 31227;
			info.Name = "New Libraries in a Site Collection (Count)";
			info.Url = "http://www.vendor.example/";
			info.Category = "Content Summary - Site Collection";
			info.Rank = 50;
			info.Description = "The number of new libraries in a site collection since the last content summary collection.";
			info.NeverTurnOff = true;
			info.SupportsWaitingPeriod = false;
			info.DisplayDecimalPlaces = 0;
			RepositoryHelper.AddSPMetricInfo(info);
			RepositoryHelper.AddSPMetricGroupTie(info.Metric, 32);

			SPMetricMetaDataMessage message = new SPMetricMetaDataMessage();
			message.Metric = info.Metric;
			message.MessageID = 0;	// Not used for any of the old architecture stuff - default the new ones to 0.
			message.EventID = 0;
			message.HeaderTemplate = "{1} new libraries added to site collection since the last collection";
			message.BodyTemplate = "SharePoint Site Collection {0} - There are {1} new libraries since the last time we checked the farm.";
			message.TodoTemplate = message.BodyTemplate;
			RepositoryHelper.AddSPMetricMetaDataMessage(message);

			// Warning is at 500 new libraries and critical at 1500. Here the gap between the two
			// is wider than for lists.
			RepositoryHelper.AddSPMetricMetaData_NoUpdate(new SPMetricMetaData()
			{
				Metric = info.Metric,
				MinValue = 0,
				MaxValue = 1000000,
				DefaultWarningValue = 500,		// 500
				DefaultCriticalValue = 1500,	// 1.5 thousand
				DoNotifications = true,
				DefaultMessageID = 0,	// Not used for any of the old architecture stuff - default the new ones to 0.
				AlertEnabledDefault = true
			});

		}

		protected void Init_Metric_ContentSummary_SC_TotalLibraries()
		{
			SPMetricInfo info = new SPMetricInfo();
			info.Metric = 31228;
			info.Name = "Total Libraries in a Site Collection (Count)";
			info.Url = "http://www.vendor.example/";
			info.Category = "Content Summary - Site Collection";
			info.Rank = 50;
			info.Description = "The number of libraries in a site collections.";
			info.NeverTurnOff = true;
			info.SupportsWaitingPeriod = false;
			info.DisplayDecimalPlaces = 0;
			RepositoryHelper.AddSPMetricInfo(info);
			RepositoryHelper.AddSPMetricGroupTie(info.Metric, 32);

			SPMetricMetaDataMessage message = new SPMetricMetaDataMessage();
			message.Metric = info.Metric;
			message.MessageID = 0;	// Not used for any of the old architecture stuff - default the new ones to 0.
			message.EventID = 0;
			message.HeaderTemplate = "{1} libraries in site collection";
			message.BodyTemplate = "SharePoint Site Collection {0} - There are {1} libraries in the site collection.";
			message.TodoTemplate = message.BodyTemplate;
			RepositoryHelper.AddSPMetricMetaDataMessage(message);

			// Warning is at 1500 libraries and critical at 5000.
			RepositoryHelper.AddSPMetricMetaData_NoUpdate(new SPMetricMetaData()
			{
				Metric = info.Metric,
				MinValue = 0,
				MaxValue = 1000000,
				DefaultWarningValue = 1500,		// 1.5 thousand
				DefaultCriticalValue = 5000,	// 5 thousand
				DoNotifications = true,
				DefaultMessageID = 0,	// Not used for any of the old architecture stuff - default the new ones to 0.
				AlertEnabledDefault = true
			});

		}

		protected void Init_Metric_ContentSummary_SC_NewFolders()
		{
			SPMetricInfo info = new SPMetricInfo();
			info.Metric = 31229;
			info.Name = "New Folders in a Site Collection (Count)";
			info.Url = "http://www.vendor.example/";
			info.Category = "Content Summary - Site Collection";
			info.Rank = 50;
			info.Description = "The number of new folders in a site collection since the last content summary collection.";
			info.NeverTurnOff = true;
			info.SupportsWaitingPeriod = false;
			info.DisplayDecimalPlaces = 0;
			RepositoryHelper.AddSPMetricInfo(info);
			RepositoryHelper.AddSPMetricGroupTie(info.Metric, 32);

			SPMetricMetaDataMessage message = new SPMetricMetaDataMessage();
			message.Metric = info.Metric;
			message.MessageID = 0;	// Not used for any of the old architecture stuff - default the new ones to 0.
			message.EventID = 0;
			message.HeaderTemplate = "{1} new folders added to site collection since the last collection";
			message.BodyTemplate = "SharePoint Site Collection {0} - There are {1} new folders since the last time we checked the farm.";
			message.TodoTemplate = message.BodyTemplate;
			RepositoryHelper.AddSPMetricMetaDataMessage(message);

			// Warning is at 5000 new folders and critical at 10000, within a 0 to 10000000 range.
			RepositoryHelper.AddSPMetricMetaData_NoUpdate(new SPMetricMetaData()
			{
				Metric = info.Metric,
				MinValue = 0,
				MaxValue = 10000000,
				DefaultWarningValue = 5000,		// 5 thousand
				DefaultCriticalValue = 10000,	// 10 thousand
				DoNotifications = true,
				DefaultMessageID = 0,	// Not used for any of the old architecture stuff - default the new ones to 0.
				AlertEnabledDefault = true
			});

		}

		/// <summary>
		/// This is the only site-collection metric in the file whose alert starts disabled. Its
		/// values are still collected, and only alerting is off.
		/// </summary>
		protected void Init_Metric_ContentSummary_SC_TotalFolders()
		{
			SPMetricInfo info = new SPMetricInfo();
			info.Metric = 31230;
			info.Name = "Total Folders in a Site Collection (Count)";
			info.Url = "http://www.vendor.example/";
			info.Category = "Content Summary - Site Collection";
			info.Rank = 50;
			info.Description = "The number of folders in a site collections.";
			info.NeverTurnOff = true;
			info.SupportsWaitingPeriod = false;
			info.DisplayDecimalPlaces = 0;
			RepositoryHelper.AddSPMetricInfo(info);
			RepositoryHelper.AddSPMetricGroupTie(info.Metric, 32);

			SPMetricMetaDataMessage message = new SPMetricMetaDataMessage();
			message.Metric = info.Metric;
			message.MessageID = 0;	// Not used for any of the old architecture stuff - default the new ones to 0.
			message.EventID = 0;
			message.HeaderTemplate = "{1} folders in site collection";
			message.BodyTemplate = "SharePoint Site Collection {0} - There are {1} folders in the site collection.";
			message.TodoTemplate = message.BodyTemplate;
			RepositoryHelper.AddSPMetricMetaDataMessage(message);

			// AlertEnabledDefault is false here, so the 10000 and 50000 thresholds apply only once
			// the alert is turned on.
			RepositoryHelper.AddSPMetricMetaData_NoUpdate(new SPMetricMetaData()
			{
				Metric = info.Metric,
				MinValue = 0,
				MaxValue = 10000000,
				DefaultWarningValue = 10000,	// 10 thousand
				DefaultCriticalValue = 50000,	// 50 thousand
				DoNotifications = true,
				DefaultMessageID = 0,	// Not used for any of the old architecture stuff - default the new ones to 0.
				AlertEnabledDefault = false
			});

		}

		protected void Init_Metric_ContentSummary_SC_NewDocuments()
		{
			SPMetricInfo info = new SPMetricInfo();
			info.Metric = 31231;
			info.Name = "New Documents in a Site Collection (Count)";
			info.Url = "http://www.vendor.example/";
			info.Category = "Content Summary - Site Collection";
			info.Rank = 50;
			info.Description = "The number of new documents in a site collection since the last content summary collection.";
			info.NeverTurnOff = true;
			info.SupportsWaitingPeriod = false;
			info.DisplayDecimalPlaces = 0;
			RepositoryHelper.AddSPMetricInfo(info);
			RepositoryHelper.AddSPMetricGroupTie(info.Metric, 32); 

			SPMetricMetaDataMessage message = new SPMetricMetaDataMessage();
			message.Metric = info.Metric;
			message.MessageID = 0;	// Not used for any of the old architecture stuff - default the new ones to 0.
			message.EventID = 0;
			message.HeaderTemplate = "{1} new documents added to site collection since the last collection";
			message.BodyTemplate = "SharePoint Site Collection {0} - There are {1} new documents since the last time we checked the farm.";
			message.TodoTemplate = message.BodyTemplate;
			RepositoryHelper.AddSPMetricMetaDataMessage(message);

			// This metric has a larger range than the other "New" counts (MaxValue 100000000),
			// while keeping the 10000 and 100000 thresholds used for new list items.
			RepositoryHelper.AddSPMetricMetaData_NoUpdate(new SPMetricMetaData()
			{
				Metric = info.Metric,
				MinValue = 0,
				MaxValue = 100000000,
				DefaultWarningValue = 10000,		// 10 thousand
				DefaultCriticalValue = 100000,		// 100 thousand
				DoNotifications = true,
				DefaultMessageID = 0,	// Not used for any of the old architecture stuff - default the new ones to 0.
				AlertEnabledDefault = true
			});

		}

		protected void Init_Metric_ContentSummary_SC_TotalDocuments()
		{
			SPMetricInfo info = new SPMetricInfo();
			info.Metric = 31232;
			info.Name = "Total Documents in a Site Collection (Count)";
			info.Url = "http://www.vendor.example/";
			info.Category = "Content Summary - Site Collection";
			info.Rank = 50;
			info.Description = "The number of documents in a site collections.";
			info.NeverTurnOff = true;
			info.SupportsWaitingPeriod = false;
			info.DisplayDecimalPlaces = 0;
			RepositoryHelper.AddSPMetricInfo(info);
			RepositoryHelper.AddSPMetricGroupTie(info.Metric, 32);

			SPMetricMetaDataMessage message = new SPMetricMetaDataMessage();
			message.Metric = info.Metric;
			message.MessageID = 0;	// Not used for any of the old architecture stuff - default the new ones to 0.
			message.EventID = 0;
			message.HeaderTemplate = "{1} total documents in site collection";
			message.BodyTemplate = "SharePoint Site Collection {0} - There are {1} documents in the site collection.";
			message.TodoTemplate = message.BodyTemplate;
			RepositoryHelper.AddSPMetricMetaDataMessage(message);

			// Warning is at 1000000 documents and critical at 5000000, both within the 100000000
			// cap.
			RepositoryHelper.AddSPMetricMetaData_NoUpdate(new SPMetricMetaData()
			{
				Metric = info.Metric,
				MinValue = 0,
				MaxValue = 100000000,
				DefaultWarningValue = 1000000,		// 1 million
				DefaultCriticalValue = 5000000,		// 5 million
				DoNotifications = true,
				DefaultMessageID = 0,	// Not used for any of the old architecture stuff - default the new ones to 0.
				AlertEnabledDefault = true
			});

		}

		#endregion Content Summary

		#region Content Database Statistics

		/// <summary>
		/// Despite the CDB name, this records an absolute size rather than growth, so its
		/// thresholds sit far higher than the site-collection growth metrics. Values are in KB:
		/// 100000000 KB is 100 GB and 900000000 KB is 900 GB, both under the 1000000000 KB (1 TB)
		/// MaxValue.
		/// </summary>
		protected void Init_Metric_ContentSummary_CDB_TotalDBSize()
		{
			SPMetricInfo info = new SPMetricInfo();
			info.Metric = 31233;
			info.Name = "Total Database Size for a Content Database (KB)";
			info.Url = "http://www.vendor.example/";
			info.Category = "Content Summary - Site Collection";
			info.Rank = 50;
			info.Description = "The total size of the content database for a site collection.";
			info.NeverTurnOff = true;
			info.SupportsWaitingPeriod = false;
			RepositoryHelper.AddSPMetricInfo(info);
			RepositoryHelper.AddSPMetricGroupTie(info.Metric, 32);

			SPMetricMetaDataMessage message = new SPMetricMetaDataMessage();
			message.Metric = info.Metric;
			message.MessageID = 0;	// Not used for any of the old architecture stuff - default the new ones to 0.
			message.EventID = 0;
			message.HeaderTemplate = "Content database size is {1} KB";
			message.BodyTemplate = "SharePoint Content Database {0} - The size of the content database has reached {1} KB.";
			message.TodoTemplate = message.BodyTemplate;
			RepositoryHelper.AddSPMetricMetaDataMessage(message);

			RepositoryHelper.AddSPMetricMetaData_NoUpdate(new SPMetricMetaData()
			{
				Metric = info.Metric,
				MinValue = 0,
				MaxValue = 1000000000,
				DefaultWarningValue = 100000000,	// 100 GB
				DefaultCriticalValue = 900000000,	// 900 GB
				DoNotifications = true,
				DefaultMessageID = 0,	// Not used for any of the old architecture stuff - default the new ones to 0.
				AlertEnabledDefault = true
			});

		}

		/// <summary>
		/// This is a yes/no metric rather than a measured amount. It is typed as a failure, its
		/// range is 0 to 1, and a value of 1 means the site-count warning level set within
		/// SharePoint has been reached.
		/// </summary>
		protected void Init_Metric_ContentSummary_CDB_SiteCountIsWarning()
		{
			SPMetricInfo info = new SPMetricInfo();
			info.Metric = 31234;
			info.Name = "Content Database Site Count has reached Warning Level";
			info.Url = "http://www.vendor.example/";
			info.Category = "Content Summary - Content Database";
			// The Failure type separates this flag from the size and count metrics above, which
			// leave Type at its default.
			info.Type = SPMetricInfo.MetricType.Failure;
			info.Rank = 50;
			info.Description = "The SharePoint content database site count has reached the warning level as set within SharePoint for the maximum number of sites per content database.";
			info.NeverTurnOff = true;
			info.SupportsWaitingPeriod = false;
			RepositoryHelper.AddSPMetricInfo(info);
			RepositoryHelper.AddSPMetricGroupTie(info.Metric, 32);

			SPMetricMetaDataMessage message = new SPMetricMetaDataMessage();
			message.Metric = info.Metric;
			message.MessageID = 0;	// Not used for any of the old architecture stuff - default the new ones to 0.
			message.EventID = 0;
			// Unlike the other headers, this one uses {0}, the content database, because a flag
			// value of 1 would tell the reader nothing.
			message.HeaderTemplate = "Content database {0} site count has reached the warning level";
			message.BodyTemplate = "SharePoint Content Database {0} - site count has reached the warning level as set within SharePoint for the maximum number of sites per content database.";
			message.TodoTemplate = message.BodyTemplate;
			RepositoryHelper.AddSPMetricMetaDataMessage(message);

			// Warning and critical both sit at 1, the top of the 0 to 1 range, so the reached
			// state can only trip the warning. Critical is switched off, so a reached flag is
			// never reported as critical.
			RepositoryHelper.AddSPMetricMetaData_NoUpdate(new SPMetricMetaData()
			{
				Metric = info.Metric,
				MinValue = 0,
				MaxValue = 1,
				DefaultWarningValue = 1,
				DefaultCriticalValue = 1,
				DoNotifications = true,
				DefaultMessageID = 0,	// Not used for any of the old architecture stuff - default the new ones to 0.
				AlertEnabledDefault = true,
				WarningEnabled = true,
				CriticalEnabled = false
			});

		}

		#endregion Content Database Statistics
	}
}
