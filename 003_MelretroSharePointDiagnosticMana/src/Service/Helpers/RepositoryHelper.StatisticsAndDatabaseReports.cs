/*
 * Runs the reporting stored procedures for servers, pages, farms, web applications and their
 * databases, and returns each result as a DataSet. Every public method follows the same path: it
 * picks a procedure name, either a constant or one chosen from a CoreGlobals.ReportingStatType
 * value, and builds a mapper lambda. The lambda logs the captured arguments through logX and
 * writes them into the parameter collection by position, starting at index 1. It then passes the
 * name and the mapper to GetSPDataObjectDataSet and returns the DataSet that call hands back
 * through its out parameter. The methods keep no state between calls; the static logX logger is
 * the only thing they share.
 */
using System;
using System.Data;
using System.Text;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Objects;

namespace Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers
{
    public static partial class RepositoryHelper
    {
        /// <summary>
        /// Returns the content-database summary for one web application. It runs
        /// p_GetSPWebAppCDBSummary with the web application ID as its only input. The ID stays a
        /// string and is not checked here, so a null or empty value is written to the parameter as
        /// given.
        /// </summary>
        public static DataSet Reporting_GetWebAppCDBSummary(string webAppID)
        {
            // The using block disposes the object from DebugCall when the method leaves the block,
            // on a normal return and when GetSPDataObjectDataSet throws, so the debug call scope
            // closes on both paths.
            using( logX.DebugCall() )
            {
                // The null start only satisfies definite assignment for the local. The value
                // returned is whatever GetSPDataObjectDataSet assigns through its out parameter,
                // which C# requires it to assign before it returns normally.
                DataSet oResults = null;

                const string procedureName = "p_GetSPWebAppCDBSummary";
                // The lambda captures webAppID and runs only when GetSPDataObjectDataSet invokes
                // it, so its logging happens only then. Parameters are addressed by position:
                // index 1 must match the procedure's first input, and index 0 is never written by
                // this code.
                InputParamsMapper mapper = new InputParamsMapper( ( parameters, log ) =>
                                                                     {
                                                                         logX.DebugFormat( "WebAppID = {0}", webAppID );
                                                                         parameters[1].Value = webAppID;
                                                                     } );
                // The helper receives the procedure name and the mapper together; it produces the
                // DataSet that fills oResults.
                GetSPDataObjectDataSet( procedureName, mapper, out oResults );
                return oResults;
            }
        }

        /// <summary>
        /// Summarises any caller-chosen list of metric IDs for one server over a date range. The
        /// IDs are joined into one comma-separated string and sent with the range, the UTC offset
        /// and the interval to p_GetMetricSummary. Reporting_GetOSStatistics calls the same
        /// procedure with fixed metric lists.
        /// </summary>
        public static DataSet Reporting_GetSPOSWMIStatistics( int serverID, DateTime startDate, DateTime endDate, int UtcOffset, int interval, params int[] Metrics )
        {
            using( logX.DebugCall() )
            {
                DataSet oResults = null;
                // Builds the metric list. For example, Metrics {7, 9, 12} gives "7,9,12" and an
                // empty array gives "". If a caller passes null explicitly instead of using the
                // params form, Metrics.Length throws NullReferenceException before the procedure
                // is called.
                StringBuilder MetricCSV = new StringBuilder();
                for( int i = 0; i < Metrics.Length; i++ )
                {
                    // Only the first element is appended without a leading comma, so the string
                    // never starts or ends with a separator. Duplicate IDs are kept in the order
                    // given.
                    if( i == 0 )
                        MetricCSV.Append( Metrics[i] );
                    else
                        MetricCSV.Append( "," ).Append( Metrics[i] );
                }
                // Here the lambda goes straight to GetSPDataObjectDataSet instead of through a
                // named mapper variable; the effect is the same as the named InputParamsMapper
                // pattern used elsewhere.
                GetSPDataObjectDataSet( "p_GetMetricSummary", ( parameters, log ) =>
                                                                  {
                                                                      logX.DebugFormat( "serverID = {0}", serverID );
                                                                      // MetricCSV is not modified after the loop, so this
                                                                      // ToString call and the one that sets the parameter
                                                                      // produce the same text.
                                                                      logX.DebugFormat( "MetricList = {0}", MetricCSV.ToString() );
                                                                      logX.DebugFormat( "startDate = {0}", startDate );
                                                                      logX.DebugFormat( "endDate = {0}", endDate );
                                                                      logX.DebugFormat( "UtcOffset = {0}", UtcOffset );
                                                                      logX.DebugFormat( "interval = {0}", interval );

                                                                      // Positions 1 to 6 are serverID, metric list, start,
                                                                      // end, UTC offset and interval.
                                                                      // Reporting_GetOSStatistics fills p_GetMetricSummary
                                                                      // in the same order, so a change to the procedure's
                                                                      // parameter order affects both methods.
                                                                      parameters[1].Value = serverID;
                                                                      parameters[2].Value = MetricCSV.ToString();
                                                                      parameters[3].Value = startDate;
                                                                      parameters[4].Value = endDate;
                                                                      parameters[5].Value = UtcOffset;
                                                                      parameters[6].Value = interval;
                                                                  }, out oResults );
                return oResults;
            }
        }
        /// <summary>
        /// Summarises a single metric for one named instance on a server. It uses
        /// p_GetMetricSummary_byInstance, which takes the metric as one integer instead of a
        /// comma-separated list, plus an instance string.
        /// </summary>
        public static DataSet Reporting_GetSPOSWMIStatistics_byInstance( int serverID, DateTime startDate, DateTime endDate, int UtcOffset, int interval, int Metric, string Instance )
        {
            using( logX.DebugCall() )
            {
                DataSet oResults = null;

                // Uses a separate procedure from the list-based summary, with one more parameter,
                // so the two layouts are not interchangeable.
                const string procedureName = "p_GetMetricSummary_byInstance";
                InputParamsMapper mapper = new InputParamsMapper( ( parameters, log ) =>
                                                                     {
                                                                         logX.DebugFormat( "serverID = {0}", serverID );
                                                                         logX.DebugFormat( "Metric = {0}", Metric );
                                                                         logX.DebugFormat( "Instance = {0}", Instance );
                                                                         logX.DebugFormat( "startDate = {0}", startDate );
                                                                         logX.DebugFormat( "endDate = {0}", endDate );
                                                                         logX.DebugFormat( "UtcOffset = {0}", UtcOffset );
                                                                         logX.DebugFormat( "interval = {0}", interval );

                                                                         // Positions 1 to 7 are serverID, Metric, Instance,
                                                                         // start, end, UTC offset and interval. Instance sits
                                                                         // before the dates, which shifts every later index
                                                                         // by one compared with p_GetMetricSummary.
                                                                         parameters[1].Value = serverID;
                                                                         parameters[2].Value = Metric;
                                                                         // Instance is not validated. A null or empty string
                                                                         // is assigned to the parameter value as given.
                                                                         parameters[3].Value = Instance;
                                                                         parameters[4].Value = startDate;
                                                                         parameters[5].Value = endDate;
                                                                         parameters[6].Value = UtcOffset;
                                                                         parameters[7].Value = interval;
                                                                     } );
                GetSPDataObjectDataSet( procedureName, mapper, out oResults );
                return oResults;
            }
        }

        /// <summary>
        /// Returns server OS statistics for one category. It turns statType into a fixed,
        /// comma-separated list of metric IDs, then calls p_GetMetricSummary with the same
        /// parameter layout as Reporting_GetSPOSWMIStatistics.
        /// </summary>
        public static DataSet Reporting_GetOSStatistics( CoreGlobals.ReportingStatType statType, int serverID, DateTime startDate, DateTime endDate, int UtcOffset, int interval )
        {
            using( logX.DebugCall() )
            {
                DataSet oResults = null;
                // Starts empty. Any statType other than the four checked below leaves metric as
                // "", and that empty list is still sent to the procedure; no exception is raised
                // here.
                String metric = "";
                // The checks are separate ifs, not else-if. Because statType can equal only one
                // value, at most one assignment runs, and adding a category means adding one more
                // block like these.
                if( statType == CoreGlobals.ReportingStatType.CPUStatistic )
                {
                    // The lists are literal strings in the same comma-separated form that
                    // Reporting_GetSPOSWMIStatistics builds from its params array, so both methods
                    // give the procedure input of the same shape.
                    metric = "31003,31005,31004,31006";
                }
                if( statType == CoreGlobals.ReportingStatType.MemoryStatistic )
                {
                    metric = "31026,31025,31023,31024,31002";
                }
                if( statType == CoreGlobals.ReportingStatType.DiskStatistic )
                {
                    metric = "31007,31008,31009,31010";
                }
                if( statType == CoreGlobals.ReportingStatType.IISStatistic )
                {
                    metric = "31011,31011,31028,31029,31072,31012,31080";
                }

                // The lambda captures metric after the if chain has run, so it sends the list
                // chosen above, or "" when no category matched.
                GetSPDataObjectDataSet( "p_GetMetricSummary", ( parameters, log ) => 
                    {
                        logX.DebugFormat( "serverID = {0}", serverID );
                        logX.DebugFormat( "MetricList = {0}", metric );
                        logX.DebugFormat( "startDate = {0}", startDate);
                        logX.DebugFormat( "endDate = {0}", endDate);
                        logX.DebugFormat( "UtcOffset = {0}", UtcOffset );
                        logX.DebugFormat( "interval = {0}", interval );

                        // Same positions as the other p_GetMetricSummary caller: 1 serverID, 2
                        // metric list, 3 start, 4 end, 5 UTC offset, 6 interval.
                        parameters[1].Value = serverID;
                        parameters[2].Value = metric;
                        parameters[3].Value = startDate;
                        parameters[4].Value = endDate;
                        parameters[5].Value = UtcOffset;
                        parameters[6].Value = interval;
                    }, out oResults);
                return oResults;
            }
        }

        /// <summary>
        /// Returns the top servers in one farm for the chosen measure: alerts, CPU, disk, memory or
        /// IIS. Each measure has its own procedure, and all five receive the same four inputs in
        /// the same positions.
        /// </summary>
        public static DataSet Reporting_GetTopServerStats( CoreGlobals.ReportingStatType statType, int farmID, DateTime startDate, DateTime endDate, int numServers )
        {
            using( logX.DebugCall() )
            {
                DataSet oResults = null;
                // Starts empty. A statType that matches none of the five checks leaves
                // ProcedureName as "", and that empty name is still passed to
                // GetSPDataObjectDataSet, so the outcome depends on how that helper handles it.
                String ProcedureName = "";

                // The checks are independent ifs; at most one can match, since each compares
                // against a different value of statType.
                if( statType == CoreGlobals.ReportingStatType.TopServerAlerts )
                {
                    ProcedureName = "p_GetTopServersAlerts";
                }
                if( statType == CoreGlobals.ReportingStatType.TopServerCPU )
                {
                    ProcedureName = "p_GetTopServersCpu";
                }
                if( statType == CoreGlobals.ReportingStatType.TopServerDisk )
                {
                    ProcedureName = "p_GetTopServersDisk";
                }
                if( statType == CoreGlobals.ReportingStatType.TopServerMemory )
                {
                    ProcedureName = "p_GetTopServersMemory";
                }
                if( statType == CoreGlobals.ReportingStatType.TopServerIIS )
                {
                    ProcedureName = "p_GetTopServersIIS";
                }
                // Copies the chosen name into the local that is passed to the helper; both refer
                // to the same string.
                string procedureName = ProcedureName;
                InputParamsMapper mapper = new InputParamsMapper( ( parameters, log ) =>
                                                                     {
                                                                         logX.DebugFormat( "statType = {0}", statType );
                                                                         logX.DebugFormat( "farmID = {0}", farmID );
                                                                         logX.DebugFormat( "startDate = {0}", startDate );
                                                                         logX.DebugFormat( "endDate = {0}", endDate );
                                                                         // The parameter order differs from the method's
                                                                         // argument order. The count numServers is at index
                                                                         // 1, the dates at 2 and 3, and farmID last at 4.
                                                                         // Every one of the five procedures must accept this
                                                                         // layout.
                                                                         parameters[1].Value = numServers;
                                                                         parameters[2].Value = startDate;
                                                                         parameters[3].Value = endDate;
                                                                         parameters[4].Value = farmID;
                                                                     } );
                GetSPDataObjectDataSet( procedureName, mapper, out oResults );
                return oResults;
            }
        }

        /// <summary>
        /// Returns the summary report for one server over a date range. It uses the fixed procedure
        /// p_GetServerSummaryReport, with the UTC offset adjusting how the procedure reports times.
        /// </summary>
        public static DataSet Reporting_GetServerSummary( int serverID, int UTCOffset, DateTime startDate, DateTime endDate )
        {
            using( logX.DebugCall() )
            {
                DataSet oResults = null;
                // The name is fixed here, unlike the stat-type methods, so the two name variables
                // always hold "p_GetServerSummaryReport".
                String ProcedureName = "p_GetServerSummaryReport";
                string procedureName = ProcedureName;
                InputParamsMapper mapper = new InputParamsMapper( ( parameters, log ) =>
                                                                     {
                                                                         logX.DebugFormat( "serverID = {0}", serverID );
                                                                         logX.DebugFormat( "UTCOffset = {0}", UTCOffset );
                                                                         logX.DebugFormat( "startDate = {0}", startDate );
                                                                         logX.DebugFormat( "endDate = {0}", endDate );
                                                                         // The UTC offset is at index 2, before the dates at
                                                                         // 3 and 4. This is unlike p_GetMetricSummary, where
                                                                         // the offset follows the dates.
                                                                         parameters[1].Value = serverID;
                                                                         parameters[2].Value = UTCOffset;
                                                                         parameters[3].Value = startDate;
                                                                         parameters[4].Value = endDate;
                                                                     } );
                GetSPDataObjectDataSet( procedureName, mapper, out oResults );
                return oResults;
            }
        }

        /// <summary>
        /// Returns the top pages in one farm by alerts, load or downtime. It follows the same
        /// pattern as Reporting_GetTopServerStats, with numPages taking the place of numServers.
        /// </summary>
        public static DataSet Reporting_GetTopPagesStats( CoreGlobals.ReportingStatType statType, int farmID, DateTime startDate, DateTime endDate, int numPages )
        {
            using( logX.DebugCall() )
            {
                DataSet oResults = null;
                // Starts empty. Any other statType, including the server-ranking values, leaves
                // ProcedureName as "", and that empty name is still passed on.
                String ProcedureName = "";

                if( statType == CoreGlobals.ReportingStatType.TopPagesAlerts )
                {
                    ProcedureName = "p_GetTopPagesAlerts";
                }
                if( statType == CoreGlobals.ReportingStatType.TopPagesLoad )
                {
                    ProcedureName = "p_GetTopPagesLoad";
                }
                if( statType == CoreGlobals.ReportingStatType.TopPagesDownTime )
                {
                    ProcedureName = "p_GetTopPagesDownTime";
                }
                string procedureName = ProcedureName;
                InputParamsMapper mapper = new InputParamsMapper( ( parameters, log ) =>
                                                                     {
                                                                         logX.DebugFormat( "statType = {0}", statType );
                                                                         logX.DebugFormat( "farmID = {0}", farmID );
                                                                         logX.DebugFormat( "startDate = {0}", startDate );
                                                                         logX.DebugFormat( "endDate = {0}", endDate );

                                                                         // Same layout as the top-server procedures: count at
                                                                         // index 1, start and end at 2 and 3, farmID at 4.
                                                                         parameters[1].Value = numPages;
                                                                         parameters[2].Value = startDate;
                                                                         parameters[3].Value = endDate;
                                                                         parameters[4].Value = farmID;
                                                                     } );
                GetSPDataObjectDataSet( procedureName, mapper, out oResults );
                return oResults;
            }
        }

        /// <summary>
        /// Returns time-series statistics for one page. PageStats runs p_GetPageSummary, and
        /// PageByWfeStats runs p_GetPageSummaryByWfe. Both receive the page ID, the date range, the
        /// UTC offset and the interval.
        /// </summary>
        public static DataSet Reporting_GetPageStatistics( CoreGlobals.ReportingStatType statType, int pageID, DateTime startDate, DateTime endDate, int UtcOffset, int interval )
        {
            using( logX.DebugCall() )
            {
                DataSet oResults = null;
                // Starts empty. Any other statType leaves ProcedureName as "", and that empty name
                // still goes to GetSPDataObjectDataSet.
                String ProcedureName = "";

                if( statType == CoreGlobals.ReportingStatType.PageStats )
                {
                    ProcedureName = "p_GetPageSummary";
                }

                if( statType == CoreGlobals.ReportingStatType.PageByWfeStats )
                {
                    ProcedureName = "p_GetPageSummaryByWfe";
                }
                string procedureName = ProcedureName;
                InputParamsMapper mapper = new InputParamsMapper( ( parameters, log ) =>
                                                                     {
                                                                         logX.DebugFormat( "statType = {0}", statType );
                                                                         logX.DebugFormat( "pageID = {0}", pageID );
                                                                         logX.DebugFormat( "startDate = {0}", startDate );
                                                                         logX.DebugFormat( "endDate = {0}", endDate );
                                                                         logX.DebugFormat( "UtcOffset = {0}", UtcOffset );
                                                                         logX.DebugFormat( "interval = {0}", interval );

                                                                         // Positions 1 to 5 are pageID, start, end, UTC
                                                                         // offset and interval. Both page procedures are
                                                                         // filled identically, so they must share this
                                                                         // parameter order.
                                                                         parameters[1].Value = pageID;
                                                                         parameters[2].Value = startDate;
                                                                         parameters[3].Value = endDate;
                                                                         parameters[4].Value = UtcOffset;
                                                                         parameters[5].Value = interval;
                                                                     } );
                GetSPDataObjectDataSet( procedureName, mapper, out oResults );
                return oResults;
            }
        }

        /// <summary>
        /// Returns document profiles for lists across a whole farm, chosen by integer farm ID. This
        /// is one of three document-composition queries that differ only in scope and in the type
        /// of their single key.
        /// </summary>
        public static DataSet Reporting_GetDocumentCompositionFarm( int SPFarmID )
        {
            using( logX.DebugCall() )
            {
                DataSet oResults = null;

                const string procedureName = "p_GetSPListDocumentProfiles_byFarm";
                InputParamsMapper mapper = new InputParamsMapper( ( parameters, log ) =>
                                                                     {
                                                                         logX.DebugFormat( "SPFarmID = {0}", SPFarmID );
                                                                         parameters[1].Value = SPFarmID;
                                                                     } );
                GetSPDataObjectDataSet( procedureName, mapper, out oResults );
                return oResults;
            }
        }

        /// <summary>
        /// Returns document profiles scoped to one web application. Unlike the farm and site
        /// collection variants, the key here is a string ID.
        /// </summary>
        public static DataSet Reporting_GetDocumentCompositionWebApplication( string WebAppID )
        {
            using( logX.DebugCall() )
            {
                DataSet oResults = null;

                const string procedureName = "p_GetSPListDocumentProfiles_byWebApplication";
                InputParamsMapper mapper = new InputParamsMapper( ( parameters, log ) =>
                                                                     {
                                                                         logX.DebugFormat( "WebAppID = {0}", WebAppID );
                                                                         parameters[1].Value = WebAppID;
                                                                     } );
                GetSPDataObjectDataSet( procedureName, mapper, out oResults );
                return oResults;
            }
        }

        /// <summary>
        /// Returns document profiles scoped to one site collection, chosen by integer ID and
        /// written to index 1.
        /// </summary>
        public static DataSet Reporting_GetDocumentCompositionSiteCollection( int siteCollectionID )
        {
            using( logX.DebugCall() )
            {
                DataSet oResults = null;

                const string procedureName = "p_GetSPListDocumentProfiles_bySiteCollection";
                InputParamsMapper mapper = new InputParamsMapper( ( parameters, log ) =>
                                                                     {
                                                                         logX.DebugFormat( "siteCollectionID = {0}", siteCollectionID );
                                                                         parameters[1].Value = siteCollectionID;
                                                                     } );
                GetSPDataObjectDataSet( procedureName, mapper, out oResults );
                return oResults;
            }
        }
        /// <summary>
        /// Returns statistics for one farm with no date range. The time-bounded variant is
        /// Reporting_GetSPFarmStats_byDateRange.
        /// </summary>
        public static DataSet Reporting_GetFarmStatistics( int sPFarmID )
        {
            using( logX.DebugCall() )
            {
                DataSet oResults = null;

                const string procedureName = "p_GetFarmStatistics";
                InputParamsMapper mapper = new InputParamsMapper( ( parameters, log ) =>
                                                                     {
                                                                         logX.DebugFormat( "SPFarmID = {0}", sPFarmID );
                                                                         parameters[1].Value = sPFarmID;
                                                                     } );
                GetSPDataObjectDataSet( procedureName, mapper, out oResults );
                return oResults;
            }
        }

        /// <summary>
        /// Returns farm statistics between two times. The times are passed as given; their
        /// DateTime.Kind is neither checked nor converted here, so callers must already supply
        /// values in the form the procedure expects.
        /// </summary>
        public static DataSet Reporting_GetSPFarmStats_byDateRange( int sPFarmID, DateTime utcStartTime, DateTime utcEndTime )
        {
            using( logX.DebugCall() )
            {
                DataSet oResults = null;

                const string procedureName = "p_GetSPFarmStats_byDateRange";
                InputParamsMapper mapper = new InputParamsMapper( ( parameters, log ) =>
                                                                     {
                                                                         logX.DebugFormat( "SPFarmID = {0}", sPFarmID );
                                                                         logX.DebugFormat( "UTCStartTime = {0}", utcStartTime );
                                                                         logX.DebugFormat( "UTCEndTime = {0}", utcEndTime );
                                                                         // Farm ID at index 1, start at 2, end at 3. No check
                                                                         // is made that the start comes before the end.
                                                                         parameters[1].Value = sPFarmID;
                                                                         parameters[2].Value = utcStartTime;
                                                                         parameters[3].Value = utcEndTime;
                                                                     } );
                GetSPDataObjectDataSet( procedureName, mapper, out oResults );
                return oResults;
            }
        }
        /// <summary>
        /// Returns the SQL instances linked to one farm, chosen by farm ID.
        /// </summary>
        public static DataSet Reporting_GetFarmInstances( int sPFarmID )
        {
            using( logX.DebugCall() )
            {
                DataSet oResults = null;

                // The square brackets are SQL Server identifier delimiters. This name reaches
                // GetSPDataObjectDataSet with the brackets included, unlike the other procedure
                // names in this class.
                const string procedureName = "[p_GetSPSQLInstance_bySPFarmID]";
                InputParamsMapper mapper = new InputParamsMapper( ( parameters, log ) =>
                                                                     {
                                                                         logX.DebugFormat( "SPFarmID = {0}", sPFarmID );
                                                                         parameters[1].Value = sPFarmID;
                                                                     } );
                GetSPDataObjectDataSet( procedureName, mapper, out oResults );
                return oResults;
            }
        }
        /// <summary>
        /// Returns the databases on the SQL instances of one farm, keyed by farm ID alone.
        /// </summary>
        public static DataSet Reporting_GetFarmDatabases( int sPFarmID )
        {
            using( logX.DebugCall() )
            {
                DataSet oResults = null;

                const string procedureName = "p_GetSPSQLInstanceDB_bySPFarmID";
                InputParamsMapper mapper = new InputParamsMapper( ( parameters, log ) =>
                                                                     {
                                                                         logX.DebugFormat( "SPFarmID = {0}", sPFarmID );
                                                                         parameters[1].Value = sPFarmID;
                                                                     } );
                GetSPDataObjectDataSet( procedureName, mapper, out oResults );
                return oResults;
            }
        }

        /// <summary>
        /// Returns the monitored content databases of one farm.
        /// </summary>
        public static DataSet Reporting_GetFarmContentDatabases( int sPFarmID )
        {
            using( logX.DebugCall() )
            {
                DataSet oResults = null;

                const string procedureName = "p_GetSPMonitoredFarmContentDatabases";
                InputParamsMapper mapper = new InputParamsMapper( ( parameters, log ) =>
                                                                     {
                                                                         logX.DebugFormat( "SPFarmID = {0}", sPFarmID );
                                                                         parameters[1].Value = sPFarmID;
                                                                     } );
                GetSPDataObjectDataSet( procedureName, mapper, out oResults );
                return oResults;
            }
        }
        /// <summary>
        /// Returns the same farm content databases through a separate procedure,
        /// p_GetSPMonitoredFarmContentDatabasesBySize; the input is identical to
        /// Reporting_GetFarmContentDatabases.
        /// </summary>
        public static DataSet Reporting_GetFarmContentDatabasesBySize( int sPFarmID )
        {
            using( logX.DebugCall() )
            {
                DataSet oResults = null;

                const string procedureName = "p_GetSPMonitoredFarmContentDatabasesBySize";
                InputParamsMapper mapper = new InputParamsMapper( ( parameters, log ) =>
                                                                     {
                                                                         logX.DebugFormat( "SPFarmID = {0}", sPFarmID );
                                                                         parameters[1].Value = sPFarmID;
                                                                     } );
                GetSPDataObjectDataSet( procedureName, mapper, out oResults );
                return oResults;
            }
        }

        /// <summary>
        /// Returns content-database data for a farm over a time window for graphing. It uses the
        /// same three-parameter layout as Reporting_GetSPFarmStats_byDateRange.
        /// </summary>
        public static DataSet Reporting_GetFarmContentDatabaseGraph( int sPFarmID, DateTime utcStartTime, DateTime utcEndTime )
        {
            using( logX.DebugCall() )
            {
                DataSet oResults = null;

                const string procedureName = "p_GetSPMonitoredFarmCDBGraph";
                InputParamsMapper mapper = new InputParamsMapper( ( parameters, log ) =>
                                                                     {
                                                                         logX.DebugFormat( "SPFarmID = {0}", sPFarmID );
                                                                         logX.DebugFormat( "UTCStartTime = {0}", utcStartTime );
                                                                         logX.DebugFormat( "UTCEndTime = {0}", utcEndTime );
                                                                         // Farm ID at index 1, then the window start and end
                                                                         // at 2 and 3, passed without conversion.
                                                                         parameters[1].Value = sPFarmID;
                                                                         parameters[2].Value = utcStartTime;
                                                                         parameters[3].Value = utcEndTime;
                                                                     } );
                GetSPDataObjectDataSet( procedureName, mapper, out oResults );
                return oResults;
            }
        }
        /// <summary>
        /// Returns the farm's database report grouped by web application. The input is the farm ID,
        /// not a web application ID, so it covers every web application in the farm.
        /// </summary>
        public static DataSet Reporting_GetWebAppDatabaseContent( int sPFarmID )
        {
            using( logX.DebugCall() )
            {
                DataSet oResults = null;

                const string procedureName = "p_GetSPMonitoredFarmDatabaseReportByWebApp";
                InputParamsMapper mapper = new InputParamsMapper( ( parameters, log ) =>
                                                                     {
                                                                         logX.DebugFormat( "SPFarmID = {0}", sPFarmID );
                                                                         parameters[1].Value = sPFarmID;
                                                                     } );
                GetSPDataObjectDataSet( procedureName, mapper, out oResults );
                return oResults;
            }
        }

        /// <summary>
        /// Returns data-file statistics for the databases of one farm, keyed by farm ID.
        /// </summary>
        public static DataSet Reporting_GetFarmDatabaseDataFiles( int sPFarmID )
        {
            using( logX.DebugCall() )
            {
                DataSet oResults = null;

                const string procedureName = "p_GetSPSQLDatabaseFileStats_byFarmID";
                InputParamsMapper mapper = new InputParamsMapper( ( parameters, log ) =>
                                                                     {
                                                                         logX.DebugFormat( "SPFarmID = {0}", sPFarmID );
                                                                         parameters[1].Value = sPFarmID;
                                                                     } );
                GetSPDataObjectDataSet( procedureName, mapper, out oResults );
                return oResults;
            }
        }

        /* Reporting SPWebApplication by WebAppID */
        public static DataSet Reporting_GetWebAppStatistics( string webAppID )
        {
            // Opens the same debug call scope as the other methods before running
            // p_GetWebAppStatistics for the string web application ID.
            using( logX.DebugCall() )
            {
                DataSet oResults = null;

                const string procedureName = "p_GetWebAppStatistics";
                InputParamsMapper mapper = new InputParamsMapper( ( parameters, log ) =>
                                                                     {
                                                                         logX.DebugFormat( "spWebAppID = {0}", webAppID );
                                                                         // Only the ID is sent; the procedure has no date
                                                                         // range.
                                                                         parameters[1].Value = webAppID;
                                                                     } );
                GetSPDataObjectDataSet( procedureName, mapper, out oResults );
                return oResults;
            }
        }

        /// <summary>
        /// Returns a web application's content databases ordered or grouped by usage. It is the
        /// only web application query here that also sends the application's URL, written after the
        /// ID.
        /// </summary>
        public static DataSet Reporting_GetWebAppContentDatabasesByUsage( string webAppID, string webAppURL )
        {
            using( logX.DebugCall() )
            {
                DataSet oResults = null;

                const string procedureName = "p_GetWebAppContentDatabasesByUsage";
                InputParamsMapper mapper = new InputParamsMapper( ( parameters, log ) =>
                                                                     {
                                                                         logX.DebugFormat( "webAppID = {0}", webAppID );
                                                                         logX.DebugFormat( "webAppURL = {0}", webAppURL );
                                                                         // ID at index 1 and URL at index 2. Neither is
                                                                         // validated, so null or empty strings are assigned
                                                                         // as given.
                                                                         parameters[1].Value = webAppID;
                                                                         parameters[2].Value = webAppURL;
                                                                     } );
                GetSPDataObjectDataSet( procedureName, mapper, out oResults );
                return oResults;
            }
        }

        /// <summary>
        /// Returns the web application's content databases by file size, keyed only by the string
        /// web application ID.
        /// </summary>
        public static DataSet Reporting_GetWebAppContentDatabasesByFileSize( string webAppID )
        {
            using( logX.DebugCall() )
            {
                DataSet oResults = null;

                const string procedureName = "p_GetWebAppContentDatabasesByFileSize";
                InputParamsMapper mapper = new InputParamsMapper( ( parameters, log ) =>
                                                                     {
                                                                         logX.DebugFormat( "spWebAppID = {0}", webAppID );
                                                                         parameters[1].Value = webAppID;
                                                                     } );
                GetSPDataObjectDataSet( procedureName, mapper, out oResults );
                return oResults;
            }
        }

        /// <summary>
        /// Returns content-database file-size data for one web application over a time window for
        /// graphing. Its layout mirrors Reporting_GetFarmContentDatabaseGraph, with the string web
        /// application ID in place of the farm ID.
        /// </summary>
        public static DataSet Reporting_GetWebAppContentDatabasesFileSizeGraph( string webAppID, DateTime utcStartTime, DateTime utcEndTime )
        {
            using( logX.DebugCall() )
            {
                DataSet oResults = null;

                const string procedureName = "p_GetWebAppContentDatabasesFileSizeGraph";
                InputParamsMapper mapper = new InputParamsMapper( ( parameters, log ) =>
                                                                     {
                                                                         logX.DebugFormat( "spWebAppID = {0}", webAppID );
                                                                         logX.DebugFormat( "UTCStartTime = {0}", utcStartTime );
                                                                         logX.DebugFormat( "UTCEndTime = {0}", utcEndTime );
                                                                         // Web application ID at index 1, window start at 2
                                                                         // and end at 3. The times go through unchanged, so
                                                                         // callers control which time zone they represent.
                                                                         parameters[1].Value = webAppID;
                                                                         parameters[2].Value = utcStartTime;
                                                                         parameters[3].Value = utcEndTime;
                                                                     } );
                GetSPDataObjectDataSet( procedureName, mapper, out oResults );
                return oResults;
            }
        }
    }
}
