/*
 * Registers nine monitoring metrics with ids 31098 to 31106, each in its own protected method of
 * the partial MetricInit class. Six read SharePoint search and indexer counters and three read
 * Excel Calculation Services counters. Every method follows the same sequence. It fills an
 * SPMetricInfo with a WMI class and counter and stores it through RepositoryHelper. It then ties
 * the metric to four groups and adds three version-keyed extension rows through
 * AddSPMetricInfoExtension. Last, it stores a message template record and a threshold metadata
 * record. Each record after the first carries the same Metric id, which is the only value the
 * steps share, and none of the methods returns a result.
 */
using System;
using System.Management;
using System.Text.RegularExpressions;
using System.Security.Principal;

using Melretro.SharePoint.DiagnosticManager.CoreServices.Objects;

using Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers;

namespace Melretro.SharePoint.DiagnosticManager.CoreServices.DbInit
{
	/// <summary>
	/// Class to manage the Metric Initialization Duties
	/// </summary>
    public partial class MetricInit
    {

		#region Add Metrics

        //
        // Metric - Search Service - WaitingDocs
        //
        protected void Init_Metric_SPSearch_WaitingDocs()
        {
            // Builds the search waiting-documents metric, id 31098. That id is copied into every
            // later record in this method, so another method using 31098 would attach its ties,
            // extension rows, messages and metadata to this same metric.
            SPMetricInfo iSPMetricInfo = new SPMetricInfo();

            iSPMetricInfo.Metric = 31098;
            iSPMetricInfo.Name = "Waiting Documents (Count)";
            iSPMetricInfo.Url = "http://www.vendor.example/";
            // The category groups this metric on its own as SharePoint Search. The five indexer
            // metrics below share SharePoint Search Indexer, and the Excel metrics share their own
            // category.
            iSPMetricInfo.Category = "SharePoint Search";
            iSPMetricInfo.Rank = 50;

            iSPMetricInfo.Description = "Documents Waiting in the Search process on the SharePoint Server.";

            // The flag marks the value as coming from a WMI performance class and counter, which
            // are named a few lines below.
            iSPMetricInfo.IsWMICounter = true;

            // Counter type 4260864 is shared by all six search and indexer metrics in this class.
            // The Excel metrics use 65536 or 805438464 instead, and the number is stored exactly
            // as given.
            iSPMetricInfo.CounterType = 4260864u;
            
            // This default class and counter are the same as the 2007 extension row added below.
            // The 2010 and 2010F rows name other classes and read TransactionsWaiting instead of
            // WaitingDocuments.
            iSPMetricInfo.WMIObjectName = "Win32_PerfFormattedData_WSSGatherer_SharePointSearchGathererProjects";
            iSPMetricInfo.WMIObjectCounter = "WaitingDocuments";
            // All instances are gathered for every search and indexer metric here. The Excel
            // metrics switch this off and supply an instance name instead.
            iSPMetricInfo.WMIGatherAllInstances = true;

            // The dynamic lookup is named by a plain string, so the compiler cannot check that
            // UseSPSearchVersionToDetermineWMI matches anything. A rename elsewhere has to keep
            // this text in step by hand.
            iSPMetricInfo.IsDynamicWMI = true;
            iSPMetricInfo.DynamicWMIFunction = "UseSPSearchVersionToDetermineWMI";

            // The value is a document count, so zero decimal places are requested.
            iSPMetricInfo.DisplayDecimalPlaces = 0;

            // The metric row is stored first, before the group ties, extension rows, message and
            // metadata that all refer to its id.
            RepositoryHelper.AddSPMetricInfo(iSPMetricInfo);

            //
            // Group Ties
            //
            RepositoryHelper.AddSPMetricGroupTie(iSPMetricInfo.Metric, 1);
            // Group 13 is tied only to this metric in this class. Groups 1, 20 and 23 are tied to
            // all nine metrics, so every metric gets exactly four ties.
            RepositoryHelper.AddSPMetricGroupTie(iSPMetricInfo.Metric, 13);
            RepositoryHelper.AddSPMetricGroupTie(iSPMetricInfo.Metric, 20);
            RepositoryHelper.AddSPMetricGroupTie(iSPMetricInfo.Metric, 23);

            // 2007 - Win32_PerfFormattedData_WSSGatherer_SharePointSearchGathererProjects - WaitingDocuments
            // 2010 - Win32_PerfFormattedData_MicrosoftWindowsSharePointSharePointServer_OSSSearchGathererProjects - TransactionsWaiting
            // 2010 - Win32_PerfFormattedData_MicrosoftWindowsSharePointMicrosoftSharePointFoundation4_SharePointFoundationSearchGathererProjects - TransactionsWaiting

            AddSPMetricInfoExtension(iSPMetricInfo.Metric
                                        , "2007"
                                        , "Win32_PerfFormattedData_WSSGatherer_SharePointSearchGathererProjects"
                                        , "WaitingDocuments"
                                        );

            // Each extension row pairs a version key with the WMI class and counter to read for
            // that key. For this metric the two 2010 keys name different classes but the same
            // TransactionsWaiting counter.
            AddSPMetricInfoExtension(iSPMetricInfo.Metric
                                        , "2010"
                                        , "Win32_PerfFormattedData_MicrosoftWindowsSharePointSharePointServer_OSSSearchGathererProjects"
                                        , "TransactionsWaiting"
                                        );

            // The 2010F key is passed exactly as written. Whatever matches extension rows by key
            // must use the same string, including its trailing letter.
            AddSPMetricInfoExtension(iSPMetricInfo.Metric
                                        , "2010F"
                                        , "Win32_PerfFormattedData_MicrosoftWindowsSharePointMicrosoftSharePointFoundation4_SharePointFoundationSearchGathererProjects"
                                        , "TransactionsWaiting"
                                        );

            //
            // Metric Messages
            //

            SPMetricMetaDataMessage iSPMetricMetaDataMessage = new SPMetricMetaDataMessage();

            // The message record reuses the metric id, which links it to the metric row stored
            // above.
            iSPMetricMetaDataMessage.Metric = iSPMetricInfo.Metric;

            // MessageID 0 is the value that DefaultMessageID in the metadata below points back to.
            // EventID is also left at 0.
            iSPMetricMetaDataMessage.MessageID = 0;
            iSPMetricMetaDataMessage.EventID = 0;

			// In these templates {0} takes the server and {1} the reading, in composite format
			// style, and the header leaves out the server. Filled with server SP01 and a reading
			// of 300, the body would read: SharePoint Server SP01 - Search waiting documents is
			// 300.
			iSPMetricMetaDataMessage.HeaderTemplate = "Search Waiting Documents is {1}";
            iSPMetricMetaDataMessage.BodyTemplate = "SharePoint Server {0} - Search waiting documents is {1}.";
            iSPMetricMetaDataMessage.TodoTemplate = "SharePoint Search Waiting Documents is {1} on Server {0}";

			// The message record is stored before the metadata record, whose DefaultMessageID
			// refers to it.
			RepositoryHelper.AddSPMetricMetaDataMessage(iSPMetricMetaDataMessage);

            //
            // Metric Metadata
            //

            SPMetricMetaData iSPMetricMetaData = new SPMetricMetaData();

            iSPMetricMetaData.Metric = iSPMetricInfo.Metric;

			// The range 0 to 10,000,000 is the same for all nine metrics here, and every default
			// threshold in this class lies inside it.
			iSPMetricMetaData.MinValue = 0;
			iSPMetricMetaData.MaxValue = 10000000;

            // Critical 500 is twice the warning value of 250, so a reading of 300 lies between the
            // two defaults.
            iSPMetricMetaData.DefaultWarningValue = 250;
            iSPMetricMetaData.DefaultCriticalValue = 500;

            // Notifications are turned on while AlertEnabledDefault stays false. Every metric in
            // this class uses this same pairing.
            iSPMetricMetaData.DoNotifications = true;
            // Matches MessageID 0 on the message record stored just above.
            iSPMetricMetaData.DefaultMessageID = 0;

            iSPMetricMetaData.AlertEnabledDefault = false;

            // Metadata is saved last, through the _NoUpdate call, after the message record it
            // refers to.
            RepositoryHelper.AddSPMetricMetaData_NoUpdate(iSPMetricMetaData);

        }


        //
        // Metric - Search Service - ActiveConnections
        //
        protected void Init_Metric_SPSearchIndexer_ActiveConnections()
        {

            // Builds the indexer active-connections metric, id 31099. It is the first of five
            // indexer metrics that share a category, a default WMI class, a dynamic function and
            // group 14, and differ in id, counter, templates and thresholds.
            SPMetricInfo iSPMetricInfo = new SPMetricInfo();

            iSPMetricInfo.Metric = 31099;
            iSPMetricInfo.Name = "Active Connections (Count)";
            iSPMetricInfo.Url = "http://www.vendor.example/";
            iSPMetricInfo.Category = "SharePoint Search Indexer";
            iSPMetricInfo.Rank = 50;

            iSPMetricInfo.Description = "Active Connections in the Search Indexer process on the SharePoint Server.";

            iSPMetricInfo.IsWMICounter = true;

            // The counter type is the same value used by the search waiting-documents metric.
            iSPMetricInfo.CounterType = 4260864u;

            // The WSSIndex class is also the 2007 extension row. The 2010 and 2010F rows switch to
            // indexer-plugin classes but keep the ActiveConnections counter name.
            iSPMetricInfo.WMIObjectName = "Win32_PerfFormattedData_WSSIndex_SharePointSearchIndexerCatalogs";
            iSPMetricInfo.WMIObjectCounter = "ActiveConnections";
            iSPMetricInfo.WMIGatherAllInstances = true;

            iSPMetricInfo.IsDynamicWMI = true;
            // UseSPIndexVersionToDetermineWMI is shared by all five indexer metrics and differs
            // from the search and Excel function names. Like the others, it is only a string, so
            // no compile-time check applies.
            iSPMetricInfo.DynamicWMIFunction = "UseSPIndexVersionToDetermineWMI";

            iSPMetricInfo.DisplayDecimalPlaces = 0;

            // The metric row is stored before the rows that reference its id.
            RepositoryHelper.AddSPMetricInfo(iSPMetricInfo);

            //
            // Group Ties
            //
            RepositoryHelper.AddSPMetricGroupTie(iSPMetricInfo.Metric, 1);
            // Group 14 puts this metric in the same group as the other four indexer metrics.
            RepositoryHelper.AddSPMetricGroupTie(iSPMetricInfo.Metric, 14);
            RepositoryHelper.AddSPMetricGroupTie(iSPMetricInfo.Metric, 20);
            RepositoryHelper.AddSPMetricGroupTie(iSPMetricInfo.Metric, 23);

            // 2007 - Win32_PerfFormattedData_WSSIndex_SharePointSearchIndexerCatalogs - ActiveConnections
            // 2010 - Win32_PerfFormattedData_MicrosoftWindowsSharePointSharePointServer_OSSSearchIndexerPlugin - ActiveConnections
            // 2010F - Win32_PerfFormattedData_MicrosoftWindowsSharePointMicrosoftSharePointFoundation4_SharePointFoundationSearchIndexerPlugin - ActiveConnections

            AddSPMetricInfoExtension(iSPMetricInfo.Metric
                                        , "2007"
                                        , "Win32_PerfFormattedData_WSSIndex_SharePointSearchIndexerCatalogs"
                                        , "ActiveConnections"
                                        );

            // Unlike the waiting-documents metric, the counter name stays the same in all three
            // version rows; only the class changes.
            AddSPMetricInfoExtension(iSPMetricInfo.Metric
                                        , "2010"
                                        , "Win32_PerfFormattedData_MicrosoftWindowsSharePointSharePointServer_OSSSearchIndexerPlugin"
                                        , "ActiveConnections"
                                        );

            // The 2010F row names a Foundation indexer-plugin class, separate from the 2010 row's
            // class.
            AddSPMetricInfoExtension(iSPMetricInfo.Metric
                                        , "2010F"
                                        , "Win32_PerfFormattedData_MicrosoftWindowsSharePointMicrosoftSharePointFoundation4_SharePointFoundationSearchIndexerPlugin"
                                        , "ActiveConnections"
                                        );

            //
            // Metric Messages
            //

            SPMetricMetaDataMessage iSPMetricMetaDataMessage = new SPMetricMetaDataMessage();

            // Links the message record to metric 31099.
            iSPMetricMetaDataMessage.Metric = iSPMetricInfo.Metric;

            iSPMetricMetaDataMessage.MessageID = 0;
            iSPMetricMetaDataMessage.EventID = 0;

            iSPMetricMetaDataMessage.HeaderTemplate = "Indexer Active Connections is {1}";
            iSPMetricMetaDataMessage.BodyTemplate = "SharePoint Server {0} - Search Indexer active connections is {1}.";
            iSPMetricMetaDataMessage.TodoTemplate = "SharePoint Search Indexer Active Connections is {1} on Server {0}";

			RepositoryHelper.AddSPMetricMetaDataMessage(iSPMetricMetaDataMessage);

            //
            // Metric Metadata
            //

            SPMetricMetaData iSPMetricMetaData = new SPMetricMetaData();

            iSPMetricMetaData.Metric = iSPMetricInfo.Metric;

            iSPMetricMetaData.MinValue = 0;
            iSPMetricMetaData.MaxValue = 10000000;

            // These are the lowest defaults among the indexer metrics: warning 100 and critical
            // 200, where critical is twice warning.
            iSPMetricMetaData.DefaultWarningValue = 100;
            iSPMetricMetaData.DefaultCriticalValue = 200;

            iSPMetricMetaData.DoNotifications = true;
            // Refers to MessageID 0 on the message record above.
            iSPMetricMetaData.DefaultMessageID = 0;

            iSPMetricMetaData.AlertEnabledDefault = false;

            // Saved last, after the message record it refers to.
            RepositoryHelper.AddSPMetricMetaData_NoUpdate(iSPMetricMetaData);

        }


        //
        // Metric - Search Service - DocumentsFiltered
        //
        protected void Init_Metric_SPSearchIndexer_DocumentsFiltered()
        {

            // Builds the documents-filtered metric, id 31100. Apart from its id, counter,
            // templates and thresholds, it repeats the active-connections setup, including group
            // 14 and the indexer function.
            SPMetricInfo iSPMetricInfo = new SPMetricInfo();

            iSPMetricInfo.Metric = 31100;
            iSPMetricInfo.Name = "Documents Filtered (Count)";
            iSPMetricInfo.Url = "http://www.vendor.example/";
            iSPMetricInfo.Category = "SharePoint Search Indexer";
            iSPMetricInfo.Rank = 50;

            iSPMetricInfo.Description = "Documents filtered in the Search Indexer process on the SharePoint Server.";

            iSPMetricInfo.IsWMICounter = true;

            iSPMetricInfo.CounterType = 4260864u;

            // The default class is the WSSIndex catalogs class, the same one used by the 2007 row
            // below.
            iSPMetricInfo.WMIObjectName = "Win32_PerfFormattedData_WSSIndex_SharePointSearchIndexerCatalogs";
            // DocumentsFiltered is the counter name for the default setting and for all three
            // version rows.
            iSPMetricInfo.WMIObjectCounter = "DocumentsFiltered";
            iSPMetricInfo.WMIGatherAllInstances = true;

            iSPMetricInfo.IsDynamicWMI = true;
            iSPMetricInfo.DynamicWMIFunction = "UseSPIndexVersionToDetermineWMI";

            iSPMetricInfo.DisplayDecimalPlaces = 0;

            // The metric row is stored first, because every later record carries its id.
            RepositoryHelper.AddSPMetricInfo(iSPMetricInfo);

            //
            // Group Ties
            //
            RepositoryHelper.AddSPMetricGroupTie(iSPMetricInfo.Metric, 1);
            // Group 14 again marks this as an indexer metric; groups 1, 20 and 23 are shared with
            // all the others.
            RepositoryHelper.AddSPMetricGroupTie(iSPMetricInfo.Metric, 14);
            RepositoryHelper.AddSPMetricGroupTie(iSPMetricInfo.Metric, 20);
            RepositoryHelper.AddSPMetricGroupTie(iSPMetricInfo.Metric, 23);

            // 2007 - Win32_PerfFormattedData_WSSIndex_SharePointSearchIndexerCatalogs - DocumentsFiltered
            // 2010 - Win32_PerfFormattedData_MicrosoftWindowsSharePointSharePointServer_OSSSearchIndexerPlugin - DocumentsFiltered
            // 2010F - Win32_PerfFormattedData_MicrosoftWindowsSharePointMicrosoftSharePointFoundation4_SharePointFoundationSearchIndexerPlugin - DocumentsFiltered

            AddSPMetricInfoExtension(iSPMetricInfo.Metric
                                        , "2007"
                                        , "Win32_PerfFormattedData_WSSIndex_SharePointSearchIndexerCatalogs"
                                        , "DocumentsFiltered"
                                        );

            // The 2010 row points at the SharePoint Server indexer-plugin class with the same
            // counter name.
            AddSPMetricInfoExtension(iSPMetricInfo.Metric
                                        , "2010"
                                        , "Win32_PerfFormattedData_MicrosoftWindowsSharePointSharePointServer_OSSSearchIndexerPlugin"
                                        , "DocumentsFiltered"
                                        );

            // The 2010F row differs from the 2010 row only in its key and class.
            AddSPMetricInfoExtension(iSPMetricInfo.Metric
                                        , "2010F"
                                        , "Win32_PerfFormattedData_MicrosoftWindowsSharePointMicrosoftSharePointFoundation4_SharePointFoundationSearchIndexerPlugin"
                                        , "DocumentsFiltered"
                                        );

            //
            // Metric Messages
            //

            SPMetricMetaDataMessage iSPMetricMetaDataMessage = new SPMetricMetaDataMessage();

            // The message record is tied to metric 31100.
            iSPMetricMetaDataMessage.Metric = iSPMetricInfo.Metric;

            iSPMetricMetaDataMessage.MessageID = 0;
            iSPMetricMetaDataMessage.EventID = 0;

            // With server SP01 and a reading of 1200, the header reads: Indexer Documents Filtered
            // is 1200.
            iSPMetricMetaDataMessage.HeaderTemplate = "Indexer Documents Filtered is {1}";
            iSPMetricMetaDataMessage.BodyTemplate = "SharePoint Server {0} - Search Indexer documents filtered is {1}.";
            iSPMetricMetaDataMessage.TodoTemplate = "SharePoint Search Indexer Documents Filtered is {1} on Server {0}";

			RepositoryHelper.AddSPMetricMetaDataMessage(iSPMetricMetaDataMessage);

            //
            // Metric Metadata
            //

            SPMetricMetaData iSPMetricMetaData = new SPMetricMetaData();

            iSPMetricMetaData.Metric = iSPMetricInfo.Metric;

            iSPMetricMetaData.MinValue = 0;
            iSPMetricMetaData.MaxValue = 10000000;

            // Uses the same 250 and 500 pair as waiting documents, where critical is twice
            // warning.
            iSPMetricMetaData.DefaultWarningValue = 250;
            iSPMetricMetaData.DefaultCriticalValue = 500;

            iSPMetricMetaData.DoNotifications = true;
            // Matches MessageID 0 set on this metric's message record.
            iSPMetricMetaData.DefaultMessageID = 0;

            iSPMetricMetaData.AlertEnabledDefault = false;

            // The metadata record is stored last.
            RepositoryHelper.AddSPMetricMetaData_NoUpdate(iSPMetricMetaData);

        }


        //
        // Metric - Search Service - IndexSize
        //
        protected void Init_Metric_SPSearchIndexer_IndexSize()
        {

            // Builds the index-size metric, id 31101. Its Name labels the value as a count, and it
            // takes the same class, function and groups as the other indexer metrics.
            SPMetricInfo iSPMetricInfo = new SPMetricInfo();

            iSPMetricInfo.Metric = 31101;
            iSPMetricInfo.Name = "Index Size (Count)";
            iSPMetricInfo.Url = "http://www.vendor.example/";
            iSPMetricInfo.Category = "SharePoint Search Indexer";
            iSPMetricInfo.Rank = 50;

            iSPMetricInfo.Description = "Index Size in the Search Indexer process on the SharePoint Server.";

            iSPMetricInfo.IsWMICounter = true;

            iSPMetricInfo.CounterType = 4260864u;

            iSPMetricInfo.WMIObjectName = "Win32_PerfFormattedData_WSSIndex_SharePointSearchIndexerCatalogs";
            // IndexSize is read from the same catalogs class as the other indexer counters in the
            // default and 2007 settings.
            iSPMetricInfo.WMIObjectCounter = "IndexSize";
            iSPMetricInfo.WMIGatherAllInstances = true;

            iSPMetricInfo.IsDynamicWMI = true;
            iSPMetricInfo.DynamicWMIFunction = "UseSPIndexVersionToDetermineWMI";

            iSPMetricInfo.DisplayDecimalPlaces = 0;

            // The metric row is stored before its ties and extension rows.
            RepositoryHelper.AddSPMetricInfo(iSPMetricInfo);

            //
            // Group Ties
            //
            RepositoryHelper.AddSPMetricGroupTie(iSPMetricInfo.Metric, 1);
            // Group 14 is shared by the five indexer metrics.
            RepositoryHelper.AddSPMetricGroupTie(iSPMetricInfo.Metric, 14);
            RepositoryHelper.AddSPMetricGroupTie(iSPMetricInfo.Metric, 20);
            RepositoryHelper.AddSPMetricGroupTie(iSPMetricInfo.Metric, 23);

            // 2007 - Win32_PerfFormattedData_WSSIndex_SharePointSearchIndexerCatalogs - IndexSize
            // 2010 - Win32_PerfFormattedData_MicrosoftWindowsSharePointSharePointServer_OSSSearchIndexerPlugin - IndexSize
            // 2010F - Win32_PerfFormattedData_MicrosoftWindowsSharePointMicrosoftSharePointFoundation4_SharePointFoundationSearchIndexerPlugin - IndexSize

            AddSPMetricInfoExtension(iSPMetricInfo.Metric
                                        , "2007"
                                        , "Win32_PerfFormattedData_WSSIndex_SharePointSearchIndexerCatalogs"
                                        , "IndexSize"
                                        );

            // The counter name IndexSize stays the same in the 2010 plugin class.
            AddSPMetricInfoExtension(iSPMetricInfo.Metric
                                        , "2010"
                                        , "Win32_PerfFormattedData_MicrosoftWindowsSharePointSharePointServer_OSSSearchIndexerPlugin"
                                        , "IndexSize"
                                        );

            // The 2010F row uses the Foundation plugin class with the same counter.
            AddSPMetricInfoExtension(iSPMetricInfo.Metric
                                        , "2010F"
                                        , "Win32_PerfFormattedData_MicrosoftWindowsSharePointMicrosoftSharePointFoundation4_SharePointFoundationSearchIndexerPlugin"
                                        , "IndexSize"
                                        );

            //
            // Metric Messages
            //

            SPMetricMetaDataMessage iSPMetricMetaDataMessage = new SPMetricMetaDataMessage();

            // Links the message record to metric 31101.
            iSPMetricMetaDataMessage.Metric = iSPMetricInfo.Metric;

            iSPMetricMetaDataMessage.MessageID = 0;
            iSPMetricMetaDataMessage.EventID = 0;

            // With a reading of 250000, the header reads: Indexer Index Size is 250000. The body
            // also names the server through {0}.
            iSPMetricMetaDataMessage.HeaderTemplate = "Indexer Index Size is {1}";
            iSPMetricMetaDataMessage.BodyTemplate = "SharePoint Server {0} - Search Indexer index size is {1}.";
            iSPMetricMetaDataMessage.TodoTemplate = "SharePoint Search Indexer Index Size is {1} on Server {0}";

			RepositoryHelper.AddSPMetricMetaDataMessage(iSPMetricMetaDataMessage);

            //
            // Metric Metadata
            //

            SPMetricMetaData iSPMetricMetaData = new SPMetricMetaData();

            iSPMetricMetaData.Metric = iSPMetricInfo.Metric;

            iSPMetricMetaData.MinValue = 0;
            iSPMetricMetaData.MaxValue = 10000000;

            // Index size has the widest default gap in this class: critical 500,000 is five times
            // warning 100,000, and both are far below the 10,000,000 maximum.
            iSPMetricMetaData.DefaultWarningValue = 100000;
            iSPMetricMetaData.DefaultCriticalValue = 500000;

            iSPMetricMetaData.DoNotifications = true;
            // Points to MessageID 0 on the record above.
            iSPMetricMetaData.DefaultMessageID = 0;

            iSPMetricMetaData.AlertEnabledDefault = false;

            // Saved after the message record it refers to.
            RepositoryHelper.AddSPMetricMetaData_NoUpdate(iSPMetricMetaData);

        }


        //
        // Metric - Search Service - QueriesFailed
        //
        protected void Init_Metric_SPSearchIndexer_QueriesFailed()
        {

            SPMetricInfo iSPMetricInfo = new SPMetricInfo();

            // Builds the failed-queries metric, id 31102, one of two query counters that share
            // thresholds and setup with the succeeded-queries metric below.
            iSPMetricInfo.Metric = 31102;
            iSPMetricInfo.Name = "Queries Failed (Count)";
            iSPMetricInfo.Url = "http://www.vendor.example/";
            iSPMetricInfo.Category = "SharePoint Search Indexer";
            iSPMetricInfo.Rank = 50;

            iSPMetricInfo.Description = "Failed Queries in the Search Indexer process on the SharePoint Server.";

            iSPMetricInfo.IsWMICounter = true;

            iSPMetricInfo.CounterType = 4260864u;

            iSPMetricInfo.WMIObjectName = "Win32_PerfFormattedData_WSSIndex_SharePointSearchIndexerCatalogs";
            // QueriesFailed is read from the same catalogs class as the other indexer counters.
            iSPMetricInfo.WMIObjectCounter = "QueriesFailed";
            iSPMetricInfo.WMIGatherAllInstances = true;

            iSPMetricInfo.IsDynamicWMI = true;
            iSPMetricInfo.DynamicWMIFunction = "UseSPIndexVersionToDetermineWMI";

            iSPMetricInfo.DisplayDecimalPlaces = 0;

            // The metric row is stored before any row keyed by its id.
            RepositoryHelper.AddSPMetricInfo(iSPMetricInfo);

            //
            // Group Ties
            //
            RepositoryHelper.AddSPMetricGroupTie(iSPMetricInfo.Metric, 1);
            // The indexer group tie, the same as for the other four indexer metrics.
            RepositoryHelper.AddSPMetricGroupTie(iSPMetricInfo.Metric, 14);
            RepositoryHelper.AddSPMetricGroupTie(iSPMetricInfo.Metric, 20);
            RepositoryHelper.AddSPMetricGroupTie(iSPMetricInfo.Metric, 23);

            // 2007 - Win32_PerfFormattedData_WSSIndex_SharePointSearchIndexerCatalogs - QueriesFailed
            // 2010 - Win32_PerfFormattedData_MicrosoftWindowsSharePointSharePointServer_OSSSearchIndexerPlugin - QueriesFailed
            // 2010F - Win32_PerfFormattedData_MicrosoftWindowsSharePointMicrosoftSharePointFoundation4_SharePointFoundationSearchIndexerPlugin - QueriesFailed

            AddSPMetricInfoExtension(iSPMetricInfo.Metric
                                        , "2007"
                                        , "Win32_PerfFormattedData_WSSIndex_SharePointSearchIndexerCatalogs"
                                        , "QueriesFailed"
                                        );

            // The 2010 row keeps the QueriesFailed counter name under the plugin class.
            AddSPMetricInfoExtension(iSPMetricInfo.Metric
                                        , "2010"
                                        , "Win32_PerfFormattedData_MicrosoftWindowsSharePointSharePointServer_OSSSearchIndexerPlugin"
                                        , "QueriesFailed"
                                        );

            // The 2010F row differs from the 2010 row only in its key and class.
            AddSPMetricInfoExtension(iSPMetricInfo.Metric
                                        , "2010F"
                                        , "Win32_PerfFormattedData_MicrosoftWindowsSharePointMicrosoftSharePointFoundation4_SharePointFoundationSearchIndexerPlugin"
                                        , "QueriesFailed"
                                        );

            //
            // Metric Messages
            //

            SPMetricMetaDataMessage iSPMetricMetaDataMessage = new SPMetricMetaDataMessage();

            // The message record is tied to metric 31102.
            iSPMetricMetaDataMessage.Metric = iSPMetricInfo.Metric;

            iSPMetricMetaDataMessage.MessageID = 0;
            iSPMetricMetaDataMessage.EventID = 0;

            // {1} is the failed-query reading and {0} the server. With server SP02 and a reading
            // of 7, the body reads: SharePoint Server SP02 - Search Indexer queries failed is 7.
            iSPMetricMetaDataMessage.HeaderTemplate = "Indexer Queries Failed is {1}";
            iSPMetricMetaDataMessage.BodyTemplate = "SharePoint Server {0} - Search Indexer queries failed is {1}.";
            iSPMetricMetaDataMessage.TodoTemplate = "SharePoint Search Indexer Queries Failed is {1} on Server {0}";

			RepositoryHelper.AddSPMetricMetaDataMessage(iSPMetricMetaDataMessage);

            //
            // Metric Metadata
            //

            SPMetricMetaData iSPMetricMetaData = new SPMetricMetaData();

            iSPMetricMetaData.Metric = iSPMetricInfo.Metric;

            iSPMetricMetaData.MinValue = 0;
            iSPMetricMetaData.MaxValue = 10000000;

            // Warning 1000 and critical 5000 are also the defaults for succeeded queries and Excel
            // active requests. Critical is five times warning.
            iSPMetricMetaData.DefaultWarningValue = 1000;
            iSPMetricMetaData.DefaultCriticalValue = 5000;

            iSPMetricMetaData.DoNotifications = true;
            iSPMetricMetaData.DefaultMessageID = 0;

            iSPMetricMetaData.AlertEnabledDefault = false;

            // The metadata record is stored last.
            RepositoryHelper.AddSPMetricMetaData_NoUpdate(iSPMetricMetaData);

        }


        //
        // Metric - Search Service - QueriesSucceeded
        //
        protected void Init_Metric_SPSearchIndexer_QueriesSucceeded()
        {

            SPMetricInfo iSPMetricInfo = new SPMetricInfo();

            // Builds the succeeded-queries metric, id 31103. It matches the failed-queries setup
            // in class, function, groups and thresholds and differs only in counter and wording.
            iSPMetricInfo.Metric = 31103;
            iSPMetricInfo.Name = "Queries Succeeded (Count)";
            iSPMetricInfo.Url = "http://www.vendor.example/";
            iSPMetricInfo.Category = "SharePoint Search Indexer";
            iSPMetricInfo.Rank = 50;

            iSPMetricInfo.Description = "Successful Queries in the Search Indexer process on the SharePoint Server.";

            iSPMetricInfo.IsWMICounter = true;

            iSPMetricInfo.CounterType = 4260864u;

            iSPMetricInfo.WMIObjectName = "Win32_PerfFormattedData_WSSIndex_SharePointSearchIndexerCatalogs";
            // QueriesSucceeded is the counter name in the default setting and in all three version
            // rows below.
            iSPMetricInfo.WMIObjectCounter = "QueriesSucceeded";
            iSPMetricInfo.WMIGatherAllInstances = true;

            iSPMetricInfo.IsDynamicWMI = true;
            iSPMetricInfo.DynamicWMIFunction = "UseSPIndexVersionToDetermineWMI";

            iSPMetricInfo.DisplayDecimalPlaces = 0;

            // The metric row is stored ahead of the records keyed by its id.
            RepositoryHelper.AddSPMetricInfo(iSPMetricInfo);

            //
            // Group Ties
            //
            RepositoryHelper.AddSPMetricGroupTie(iSPMetricInfo.Metric, 1);
            // The indexer group, shared with the other indexer metrics.
            RepositoryHelper.AddSPMetricGroupTie(iSPMetricInfo.Metric, 14);
            RepositoryHelper.AddSPMetricGroupTie(iSPMetricInfo.Metric, 20);
            RepositoryHelper.AddSPMetricGroupTie(iSPMetricInfo.Metric, 23);

            // 2007 - Win32_PerfFormattedData_WSSIndex_SharePointSearchIndexerCatalogs - QueriesSucceeded
            // 2010 - Win32_PerfFormattedData_MicrosoftWindowsSharePointSharePointServer_OSSSearchIndexerPlugin - QueriesSucceeded
            // 2010F - Win32_PerfFormattedData_MicrosoftWindowsSharePointMicrosoftSharePointFoundation4_SharePointFoundationSearchIndexerPlugin - QueriesSucceeded

            AddSPMetricInfoExtension(iSPMetricInfo.Metric
                                        , "2007"
                                        , "Win32_PerfFormattedData_WSSIndex_SharePointSearchIndexerCatalogs"
                                        , "QueriesSucceeded"
                                        );

            // The 2010 plugin class, with the counter name unchanged.
            AddSPMetricInfoExtension(iSPMetricInfo.Metric
                                        , "2010"
                                        , "Win32_PerfFormattedData_MicrosoftWindowsSharePointSharePointServer_OSSSearchIndexerPlugin"
                                        , "QueriesSucceeded"
                                        );

            // The 2010F row, with the counter name unchanged.
            AddSPMetricInfoExtension(iSPMetricInfo.Metric
                                        , "2010F"
                                        , "Win32_PerfFormattedData_MicrosoftWindowsSharePointMicrosoftSharePointFoundation4_SharePointFoundationSearchIndexerPlugin"
                                        , "QueriesSucceeded"
                                        );

            //
            // Metric Messages
            //

            SPMetricMetaDataMessage iSPMetricMetaDataMessage = new SPMetricMetaDataMessage();

            // Links the message record to metric 31103.
            iSPMetricMetaDataMessage.Metric = iSPMetricInfo.Metric;

            iSPMetricMetaDataMessage.MessageID = 0;
            iSPMetricMetaDataMessage.EventID = 0;

            // The templates mirror the failed-queries wording with succeeded in its place.
            iSPMetricMetaDataMessage.HeaderTemplate = "Indexer Queries Succeeded is {1}";
            iSPMetricMetaDataMessage.BodyTemplate = "SharePoint Server {0} - Search Indexer queries succeeded is {1}.";
            iSPMetricMetaDataMessage.TodoTemplate = "SharePoint Search Indexer Queries Succeeded is {1} on Server {0}";

			RepositoryHelper.AddSPMetricMetaDataMessage(iSPMetricMetaDataMessage);

            //
            // Metric Metadata
            //

            SPMetricMetaData iSPMetricMetaData = new SPMetricMetaData();

            iSPMetricMetaData.Metric = iSPMetricInfo.Metric;

            iSPMetricMetaData.MinValue = 0;
            iSPMetricMetaData.MaxValue = 10000000;

            // Same 1000 and 5000 pair as failed queries.
            iSPMetricMetaData.DefaultWarningValue = 1000;
            iSPMetricMetaData.DefaultCriticalValue = 5000;

            iSPMetricMetaData.DoNotifications = true;
            iSPMetricMetaData.DefaultMessageID = 0;

            iSPMetricMetaData.AlertEnabledDefault = false;

            // Saved last, after the message record named by DefaultMessageID.
            RepositoryHelper.AddSPMetricMetaData_NoUpdate(iSPMetricMetaData);

        }


        //
        // Metric - Excel Calculation - ActiveRequests
        //
        protected void Init_Metric_SPExcelCalc_ActiveRequests()
        {

            // Builds the Excel Calculation Services active-requests metric, id 31104. It is the
            // first of three Excel metrics that share group 15, the function
            // UseSPExcelVersionToDetermineWMI and a single-instance read.
            SPMetricInfo iSPMetricInfo = new SPMetricInfo();

            iSPMetricInfo.Metric = 31104;
            iSPMetricInfo.Name = "Active Requests (Count)";
            iSPMetricInfo.Url = "http://www.vendor.example/";
            iSPMetricInfo.Category = "SharePoint Excel Calculation Services";
            iSPMetricInfo.Rank = 50;

            iSPMetricInfo.Description = "Active Requests in the Excel Calculation service on the SharePoint Server.";

            iSPMetricInfo.IsWMICounter = true;

            // Counter type 65536 is used only by this metric in this class. The two Excel time
            // metrics use 805438464, and the search and indexer metrics use 4260864.
            iSPMetricInfo.CounterType = 65536u;

            // The default is a Win32_PerfFormattedData class, while the version rows added below
            // name Win32_PerfRawData classes.
            iSPMetricInfo.WMIObjectName = "Win32_PerfFormattedData_OfficeServerPerformanceMonitoring_ExcelCalculationServices";
            iSPMetricInfo.WMIObjectCounter = "ActiveRequests";
            // All-instance gathering is turned off here, unlike every search and indexer metric.
            iSPMetricInfo.WMIGatherAllInstances = false;
            iSPMetricInfo.WMIObjectInstance = "";
            // _Total is the usual name of the aggregate instance in Windows performance counters,
            // and it is supplied through the override.
            iSPMetricInfo.WMIInstanceNameOverride = "_Total";

            iSPMetricInfo.IsDynamicWMI = true;
            // The function is named by string, so the compiler cannot check it. It is shared by
            // the three Excel metrics only.
            iSPMetricInfo.DynamicWMIFunction = "UseSPExcelVersionToDetermineWMI";

            iSPMetricInfo.DisplayDecimalPlaces = 0;

            // The metric row is stored before its ties and extension rows.
            RepositoryHelper.AddSPMetricInfo(iSPMetricInfo);

			//
			// Group Ties
			//
			RepositoryHelper.AddSPMetricGroupTie(iSPMetricInfo.Metric, 1);
			// Group 15 is tied to the three Excel metrics and to no other metric in this class.
			RepositoryHelper.AddSPMetricGroupTie(iSPMetricInfo.Metric, 15);
			RepositoryHelper.AddSPMetricGroupTie(iSPMetricInfo.Metric, 20);
			RepositoryHelper.AddSPMetricGroupTie(iSPMetricInfo.Metric, 23);

            // 2007 - Win32_PerfRawData_OfficeServerPerformanceMonitoring_ExcelCalculationServices - ActiveRequests
            // 2010 - Win32_PerfRawData_MicrosoftWindowsSharePointSharePointServer_ExcelCalculationServices - ActiveRequests
            // 2010F - Win32_PerfRawData_MicrosoftWindowsSharePointSharePointServer_ExcelCalculationServices - ActiveRequests

            AddSPMetricInfoExtension(iSPMetricInfo.Metric
                                        , "2007"
                                        , "Win32_PerfRawData_OfficeServerPerformanceMonitoring_ExcelCalculationServices"
                                        , "ActiveRequests"
                                        );

            // The 2010 and 2010F rows name the same raw-data class and counter, so they differ
            // only in their key.
            AddSPMetricInfoExtension(iSPMetricInfo.Metric
                                        , "2010"
                                        , "Win32_PerfRawData_MicrosoftWindowsSharePointSharePointServer_ExcelCalculationServices"
                                        , "ActiveRequests"
                                        );

            // The 2010F row repeats the 2010 class exactly, unlike the search and indexer metrics,
            // where 2010F names its own Foundation class.
            AddSPMetricInfoExtension(iSPMetricInfo.Metric
                                        , "2010F"
                                        , "Win32_PerfRawData_MicrosoftWindowsSharePointSharePointServer_ExcelCalculationServices"
                                        , "ActiveRequests"
                                        );

            //
            // Metric Messages
            //

            SPMetricMetaDataMessage iSPMetricMetaDataMessage = new SPMetricMetaDataMessage();

            // The message record is tied to metric 31104.
            iSPMetricMetaDataMessage.Metric = iSPMetricInfo.Metric;

            iSPMetricMetaDataMessage.MessageID = 0;
            iSPMetricMetaDataMessage.EventID = 0;

            // The header shortens the service name to Excel Calc Services, while the body spells
            // it out. With a reading of 12, the header reads: Excel Calc Services Active Requests
            // is 12.
            iSPMetricMetaDataMessage.HeaderTemplate = "Excel Calc Services Active Requests is {1}";
            iSPMetricMetaDataMessage.BodyTemplate = "SharePoint Server {0} - Excel Calculation Services active requests is {1}.";
            iSPMetricMetaDataMessage.TodoTemplate = "SharePoint Excel Calculation Services Active Requests is {1} on Server {0}";

			RepositoryHelper.AddSPMetricMetaDataMessage(iSPMetricMetaDataMessage);

            //
            // Metric Metadata
            //

            SPMetricMetaData iSPMetricMetaData = new SPMetricMetaData();

            iSPMetricMetaData.Metric = iSPMetricInfo.Metric;

            iSPMetricMetaData.MinValue = 0;
            iSPMetricMetaData.MaxValue = 10000000;

            // Warning 1000 and critical 5000, the same pair used for the two query metrics.
            iSPMetricMetaData.DefaultWarningValue = 1000;
            iSPMetricMetaData.DefaultCriticalValue = 5000;

            iSPMetricMetaData.DoNotifications = true;
            iSPMetricMetaData.DefaultMessageID = 0;

            iSPMetricMetaData.AlertEnabledDefault = false;

            // The metadata record is stored last.
            RepositoryHelper.AddSPMetricMetaData_NoUpdate(iSPMetricMetaData);

        }


        //
        // Metric - Excel Calculation - AverageRequestProcessingTime
        //
        protected void Init_Metric_SPExcelCalc_AverageRequestProcessingTime()
        {

            SPMetricInfo iSPMetricInfo = new SPMetricInfo();

            // Builds the average request processing time metric, id 31105. Its Name gives seconds
            // as the unit.
            iSPMetricInfo.Metric = 31105;
            iSPMetricInfo.Name = "Average Request Processing Time (Seconds)";
            iSPMetricInfo.Url = "http://www.vendor.example/";
            iSPMetricInfo.Category = "SharePoint Excel Calculation Services";
            iSPMetricInfo.Rank = 50;

            iSPMetricInfo.Description = "Average Request Processing Time in the Excel Calculation service on the SharePoint Server.";

            iSPMetricInfo.IsWMICounter = true;

            // Counter type 805438464 is shared only with the average-session-time metric below.
            iSPMetricInfo.CounterType = 805438464u;

            iSPMetricInfo.WMIObjectName = "Win32_PerfFormattedData_OfficeServerPerformanceMonitoring_ExcelCalculationServices";
            // This counter is read from the same formatted-data class as the other Excel metrics.
            iSPMetricInfo.WMIObjectCounter = "AverageRequestProcessingTime";
            iSPMetricInfo.WMIGatherAllInstances = false;
            iSPMetricInfo.WMIObjectInstance = "";
            // Reads the single _Total instance, as the other Excel metrics do, rather than
            // gathering every instance.
            iSPMetricInfo.WMIInstanceNameOverride = "_Total";

            iSPMetricInfo.IsDynamicWMI = true;
            // This is the same Excel function string used for active requests.
            iSPMetricInfo.DynamicWMIFunction = "UseSPExcelVersionToDetermineWMI";

            // Zero decimal places are requested, so an average of 2.7 would be asked to show
            // without its fraction.
            iSPMetricInfo.DisplayDecimalPlaces = 0;

            // The metric row is stored before the records keyed by its id.
            RepositoryHelper.AddSPMetricInfo(iSPMetricInfo);

			//
			// Group Ties
			//
			RepositoryHelper.AddSPMetricGroupTie(iSPMetricInfo.Metric, 1);
			// Group 15 marks this as an Excel metric.
			RepositoryHelper.AddSPMetricGroupTie(iSPMetricInfo.Metric, 15);
			RepositoryHelper.AddSPMetricGroupTie(iSPMetricInfo.Metric, 20);
            RepositoryHelper.AddSPMetricGroupTie(iSPMetricInfo.Metric, 23);

            // 2007 - Win32_PerfRawData_OfficeServerPerformanceMonitoring_ExcelCalculationServices - AverageRequestProcessingTime
            // 2010 - Win32_PerfRawData_MicrosoftWindowsSharePointSharePointServer_ExcelCalculationServices - AverageRequestProcessingTime
            // 2010F - Win32_PerfRawData_MicrosoftWindowsSharePointSharePointServer_ExcelCalculationServices - AverageRequestProcessingTime

            AddSPMetricInfoExtension(iSPMetricInfo.Metric
                                        , "2007"
                                        , "Win32_PerfRawData_OfficeServerPerformanceMonitoring_ExcelCalculationServices"
                                        , "AverageRequestProcessingTime"
                                        );

            // The 2010 row names the SharePoint Server raw-data class.
            AddSPMetricInfoExtension(iSPMetricInfo.Metric
                                        , "2010"
                                        , "Win32_PerfRawData_MicrosoftWindowsSharePointSharePointServer_ExcelCalculationServices"
                                        , "AverageRequestProcessingTime"
                                        );

            // The 2010F row is identical to the 2010 row apart from its key.
            AddSPMetricInfoExtension(iSPMetricInfo.Metric
                                        , "2010F"
                                        , "Win32_PerfRawData_MicrosoftWindowsSharePointSharePointServer_ExcelCalculationServices"
                                        , "AverageRequestProcessingTime"
                                        );

            //
            // Metric Messages
            //

            SPMetricMetaDataMessage iSPMetricMetaDataMessage = new SPMetricMetaDataMessage();

            // Links the message record to metric 31105.
            iSPMetricMetaDataMessage.Metric = iSPMetricInfo.Metric;

            iSPMetricMetaDataMessage.MessageID = 0;
            iSPMetricMetaDataMessage.EventID = 0;

            // {1} carries the processing-time reading. A reading of 45 gives the header: Excel
            // Calc Services Average Request Processing Time is 45.
            iSPMetricMetaDataMessage.HeaderTemplate = "Excel Calc Services Average Request Processing Time is {1}";
            iSPMetricMetaDataMessage.BodyTemplate = "SharePoint Server {0} - Excel Calculation Services average request processing time is {1}.";
            iSPMetricMetaDataMessage.TodoTemplate = "SharePoint Excel Calculation Services Average Request Processing Time is {1} on Server {0}";

			RepositoryHelper.AddSPMetricMetaDataMessage(iSPMetricMetaDataMessage);

            //
            // Metric Metadata
            //

            SPMetricMetaData iSPMetricMetaData = new SPMetricMetaData();

            iSPMetricMetaData.Metric = iSPMetricInfo.Metric;

            iSPMetricMetaData.MinValue = 0;
            iSPMetricMetaData.MaxValue = 10000000;

            // If readings are in seconds, as the Name states, warning 120 is two minutes and
            // critical 600 is ten minutes; critical is five times warning.
            iSPMetricMetaData.DefaultWarningValue = 120;
            iSPMetricMetaData.DefaultCriticalValue = 600;

            iSPMetricMetaData.DoNotifications = true;
            iSPMetricMetaData.DefaultMessageID = 0;

            iSPMetricMetaData.AlertEnabledDefault = false;

            // Saved last, after the message record it refers to.
            RepositoryHelper.AddSPMetricMetaData_NoUpdate(iSPMetricMetaData);

        }


        //
        // Metric - Excel Calculation - AverageSessionTime
        //
        protected void Init_Metric_SPExcelCalc_AverageSessionTime()
        {

            SPMetricInfo iSPMetricInfo = new SPMetricInfo();

            // Builds the average session time metric, id 31106, the last id in this class's run
            // from 31098. It mirrors the request-processing-time setup except for its counter and
            // wording.
            iSPMetricInfo.Metric = 31106;
            iSPMetricInfo.Name = "Average Session Time (Seconds)";
            iSPMetricInfo.Url = "http://www.vendor.example/";
            iSPMetricInfo.Category = "SharePoint Excel Calculation Services";
            iSPMetricInfo.Rank = 50;

            iSPMetricInfo.Description = "Average Session Time in the Excel Calculation service on the SharePoint Server.";

            iSPMetricInfo.IsWMICounter = true;

            // The same counter type as the average request processing time metric.
            iSPMetricInfo.CounterType = 805438464u;

            iSPMetricInfo.WMIObjectName = "Win32_PerfFormattedData_OfficeServerPerformanceMonitoring_ExcelCalculationServices";
            // AverageSessionTime is the counter in the default setting and in all three version
            // rows.
            iSPMetricInfo.WMIObjectCounter = "AverageSessionTime";
            iSPMetricInfo.WMIGatherAllInstances = false;
            iSPMetricInfo.WMIObjectInstance = "";
            // Reads the single _Total instance through the override, like the other Excel metrics.
            iSPMetricInfo.WMIInstanceNameOverride = "_Total";

            iSPMetricInfo.IsDynamicWMI = true;
            // The Excel function string is shared by all three Excel metrics.
            iSPMetricInfo.DynamicWMIFunction = "UseSPExcelVersionToDetermineWMI";

            iSPMetricInfo.DisplayDecimalPlaces = 0;

            // The metric row is stored before any row that refers to its id.
            RepositoryHelper.AddSPMetricInfo(iSPMetricInfo);

			//
			// Group Ties
			//
			RepositoryHelper.AddSPMetricGroupTie(iSPMetricInfo.Metric, 1);
			// Group 15 is the Excel group.
			RepositoryHelper.AddSPMetricGroupTie(iSPMetricInfo.Metric, 15);
			RepositoryHelper.AddSPMetricGroupTie(iSPMetricInfo.Metric, 20);
			RepositoryHelper.AddSPMetricGroupTie(iSPMetricInfo.Metric, 23);

            // 2007 - Win32_PerfRawData_OfficeServerPerformanceMonitoring_ExcelCalculationServices - AverageSessionTime
            // 2010 - Win32_PerfRawData_MicrosoftWindowsSharePointSharePointServer_ExcelCalculationServices - AverageSessionTime
            // 2010F - Win32_PerfRawData_MicrosoftWindowsSharePointSharePointServer_ExcelCalculationServices - AverageSessionTime

            AddSPMetricInfoExtension(iSPMetricInfo.Metric
                                        , "2007"
                                        , "Win32_PerfRawData_OfficeServerPerformanceMonitoring_ExcelCalculationServices"
                                        , "AverageSessionTime"
                                        );

            // The 2010 row names the raw-data class also used for 2010F.
            AddSPMetricInfoExtension(iSPMetricInfo.Metric
                                        , "2010"
                                        , "Win32_PerfRawData_MicrosoftWindowsSharePointSharePointServer_ExcelCalculationServices"
                                        , "AverageSessionTime"
                                        );

            // This duplicates the 2010 row except for its key.
            AddSPMetricInfoExtension(iSPMetricInfo.Metric
                                        , "2010F"
                                        , "Win32_PerfRawData_MicrosoftWindowsSharePointSharePointServer_ExcelCalculationServices"
                                        , "AverageSessionTime"
                                        );

            //
            // Metric Messages
            //

            SPMetricMetaDataMessage iSPMetricMetaDataMessage = new SPMetricMetaDataMessage();

            // The message record is tied to metric 31106.
            iSPMetricMetaDataMessage.Metric = iSPMetricInfo.Metric;

            iSPMetricMetaDataMessage.MessageID = 0;
            iSPMetricMetaDataMessage.EventID = 0;

            iSPMetricMetaDataMessage.HeaderTemplate = "Excel Calc Services Average Session Time is {1}";
            iSPMetricMetaDataMessage.BodyTemplate = "SharePoint Server {0} - Excel Calculation Services average session time is {1}.";
            iSPMetricMetaDataMessage.TodoTemplate = "SharePoint Excel Calculation Services Average Session Time is {1} on Server {0}";

			RepositoryHelper.AddSPMetricMetaDataMessage(iSPMetricMetaDataMessage);

            //
            // Metric Metadata
            //

            SPMetricMetaData iSPMetricMetaData = new SPMetricMetaData();

            iSPMetricMetaData.Metric = iSPMetricInfo.Metric;

            iSPMetricMetaData.MinValue = 0;
            iSPMetricMetaData.MaxValue = 10000000;

            // Same 120 and 600 pair as request processing time, which is two and ten minutes if
            // the unit is seconds.
            iSPMetricMetaData.DefaultWarningValue = 120;
            iSPMetricMetaData.DefaultCriticalValue = 600;

            iSPMetricMetaData.DoNotifications = true;
            // Matches MessageID 0 on the message record above.
            iSPMetricMetaData.DefaultMessageID = 0;

            iSPMetricMetaData.AlertEnabledDefault = false;

            // The metadata is stored last, completing the records for this metric.
            RepositoryHelper.AddSPMetricMetaData_NoUpdate(iSPMetricMetaData);

        }


		#endregion Add Metrics

	}
}
