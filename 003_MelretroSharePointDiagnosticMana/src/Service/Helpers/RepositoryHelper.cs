/*
 * Writes SharePoint monitoring data to the repository database through stored procedures, using
 * the Microsoft.ApplicationBlocks.Data SqlHelper. Most methods build or receive a data object and
 * pass it with a procedure name to RunStandardInsert. RunStandardInsert fetches that procedure's
 * parameter set, hands it to the object's LogLoadInsertParms, and runs the procedure on its own
 * connection and transaction, committing on success and rolling back and rethrowing on failure.
 * Objects whose procedure returns a result set go through AddSPDataObject with a ResultSetMapper
 * that reads the row back into the same object. Parents are written before their children, which
 * copy keys from the parent once its insert has returned.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Windows.Forms;
using Microsoft.ApplicationBlocks.Data;
using Melretro.SharePoint.DiagnosticManager.CoreServices;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Objects;
using BBS.TracerX;

namespace Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers
{
	public static partial class RepositoryHelper
	{
		private const string GetRepositoryVersionSqlCommand = "select dbo.fn_GetDatabaseVersion()";
		

		/// <summary>
		/// Stored procedure names kept as private constants. Because they are const members of a
		/// partial class, any part of RepositoryHelper can reference them, while the methods below
		/// pass their procedure names as literals.
		/// </summary>
		private const string AddMonitoredFarm_StoredProcedure            = "p_AddSPMonitoredFarm";
		private const string AddMonitorConfig_StoredProcedure            = "p_AddSPMonitorConfig";
		private const string AddMonitoredServer_StoredProcedure          = "p_AddSPMonitoredServer";
		private const string AddMonitoredPage_StoredProcedure            = "p_AddSPMonitoredPage";
		private const string AddSPServerService_StoredProcedure          = "p_AddSPServerService";
		private const string AddSPSite_StoredProcedure                   = "p_AddSPSite";
		private const string AddSPWebApplication_StoredProcedure         = "p_AddSPWebApplication";
		private const string AddSPWebApplication_byFarmName_StoredProcedure = "p_AddSPWebApplication_byFarmName";

		private const string GetSPMonitoredFarms_StoredProcedure = "p_GetSPMonitoredFarms";
		
        private const string GetSPMonitorConfig_StoredProcedure             = "p_GetSPMonitorConfig";
        private const string GetSPMonitorConfig_byJobName_StoredProcedure   = "p_GetSPMonitorConfig_byJobName";
        private const string UpdateConfigLastRun_byJobName_StoredProcedure  = "p_UpdateConfigLastRun_byJobName";

		private const string GetSPMonitoredServers_StoredProcedure		    = "p_GetSPMonitoredServers";
		private const string GetSPMonitoredServers_bySPFarmID_StoredProcedure   = "p_GetSPMonitoredServers_bySPFarmID";
		private const string GetSPMonitoredServer_byName_StoredProcedure        = "p_GetSPMonitoredServer_byName";
		private const string GetSPMonitoredServer_byID_StoredProcedure          = "p_GetSPMonitoredServer_byID";

		private const string GetSPMonitoredPages_StoredProcedure		  = "p_GetSPMonitoredPages";
        private const string GetSPMonitoredPages_byFarmID_StoredProcedure = "p_GetSPMonitoredPages_byFarmID";
 
        private const string GetSPServerServices_bySPServerID_StoredProcedure = "p_GetSPServerServices_bySPServerID";

		private const string GetSPOSStatistics_StoredProcedure            = "p_GetSPOSStatistics";
		private const string GetSPOSStatistics_bySPServerID_StoredProcedure = "p_GetSPOSStatistics_bySPServerID";
		private const string GetSPOSStatistics_bySPServerID_wMax_StoredProcedure = "p_GetSPOSStatistics_bySPServerID_wMax";

		private const string GetSPIISStatistics_bySPServerID_StoredProcedure = "p_GetSPIISStatistics_bySPServerID";
		private const string GetSPIISStatistics_bySPServerID_wMax_StoredProcedure = "p_GetSPIISStatistics_bySPServerID_wMax";

		private const string GetSPPageStatistics_StoredProcedure             = "p_GetSPPageStatistics";
		private const string GetSPPageStatistics_bySPServerID_StoredProcedure = "p_GetSPPageStatistics_bySPServerID";
		private const string GetSPPageStatistics_bySPServerIDPageID_StoredProcedure = "p_GetSPPageStatistics_bySPServerIDPageID";

		private const string GetSPPageDetailStats_StoredProcedure            = "p_GetSPPageDetailStats";
		private const string GetSPPageDetailStats_bySPServerID_StoredProcedure = "p_GetSPPageDetailStats_bySPServerID";
		private const string GetSPPageDetailStats_bySPServerIDPageID_StoredProcedure = "p_GetSPPageDetailStats_bySPServerIDPageID";
		private const string GetSPPageDetailWebControl_StoredProcedure       = "p_GetSPPageDetailWebControl";
		private const string GetSPPageDetailWebPart_StoredProcedure          = "p_GetSPPageDetailWebPart";
		private const string GetSPPageDetailHTMLControl_StoredProcedure      = "p_GetSPPageDetailHTMLControl";


		private const string AddSPMetricInfo_StoredProcedure            = "p_AddSPMetricInfo";               
		private const string UpdateSPMetricInfoComment_StoredProcedure  = "p_UpdateSPMetricInfoComment";   
		private const string GetSPMetricInfo_StoredProcedure            = "p_GetSPMetricInfo";               
		private const string AddSPMetricMetaDataMessage_StoredProcedure = "p_AddSPMetricMetaDataMessage";
		private const string GetSPMetricMetaDataMessages_StoredProcedure= "p_GetSPMetricMetaDataMessages";
		private const string GetSPMetricMetaDataMessages_byMetric_StoredProcedure = "p_GetSPMetricMetaDataMessages_byMetric";
		private const string AddSPMetricMetaData_StoredProcedure        = "p_AddSPMetricMetaData";            
		private const string GetSPMetricMetaData_StoredProcedure        = "p_GetSPMetricMetaData";
		private const string GetSPMetricMetaData_byMetric_StoredProcedure   = "p_GetSPMetricMetaData_byMetric";
		private const string AddSPMetricThreshold_StoredProcedure       = "p_AddSPMetricThreshold";             
		private const string GetSPMetricThreshold_StoredProcedure       = "p_GetSPMetricThresholds";                 
		private const string GetSPMetricThreshold_byServer_StoredProcedure   = "p_GetSPMetricThreshold_byServer";
		private const string GetSPMetricThreshold_byServerMetric_StoredProcedure = "p_GetSPMetricThreshold_byServerMetric";

		private const string AddSPAlert_StoredProcedure        = "p_AddSPAlert";          
		private const string GetSPAlerts_StoredProcedure       = "p_GetSPAlerts";
		private const string GetSPAlerts_byServer_StoredProcedure       = "p_GetSPAlerts_byServer";
		private const string GetSPAlerts_byServerMetric_StoredProcedure = "p_GetSPAlerts_byServerMetric";
		private const string GetCurrentSPAlert_byServerMetric_StoredProcedure = "p_GetCurrentSPAlert_byServerMetric";
		private const string GetCurrentSPAlerts_byServer_StoredProcedure = "p_GetCurrentSPAlerts_byServer";

		private const string AddSPReportInterval_StoredProcedure       = "p_AddSPReportInterval";
		private const string AddSPReportPeriod_StoredProcedure         = "p_AddSPReportPeriod";
		private const string AddSPReportPeriodInterval_StoredProcedure = "p_AddSPReportPeriodInterval";

		#region Non-specific Database Services

		/// <summary>
		/// Reads the repository version from the output of p_GetSPDBVersion. The call runs in a
		/// transaction that is committed only after the value has been read, and any failure rolls
		/// back and rethrows to the caller.
		/// </summary>
		public static string GetDatabaseVersion() {
			string version = null;
			using (Logger.CallEnder logCall = logX.DebugCall()) {

				// The parameter array is read back after execution, so this same array has to be
				// the one handed to ExecuteReader.
				SqlParameter[] parms = SqlHelperParameterCache.GetSpParameterSet(CoreGlobals.RepositoryConnectionString, "p_GetSPDBVersion", true);
				SqlTransaction trans = null;
				try {
					try {
						// Each call opens and closes its own connection, so no connection or
						// transaction is shared between methods in this class.
						using (SqlConnection conn = new SqlConnection(CoreGlobals.RepositoryConnectionString)) {
							conn.Open();
							trans = conn.BeginTransaction();
	
							using (SqlDataReader dataReader = SqlHelper.ExecuteReader(trans, CommandType.StoredProcedure, "p_GetSPDBVersion", parms)) {
								// The parameter set was fetched with the return-value slot
								// included, so index 0 is the return value and index 1 is the
								// procedure's first declared parameter, read here as the version
								// string. An output parameter is filled only once the reader is closed.
								dataReader.Close();
								version = (string)(parms[1].Value);
							}
							trans.Commit();
						}
					} catch (Exception ex) {
						// Rollback errors are swallowed so that the caller receives the original
						// exception, and throw keeps that exception's stack trace.
						logX.WarnFormat("Caught Exception.  Rolling back transaction and re-throwing.  Message = {0}\nStack Trace = {1}"
						              , ex.Message, ex.StackTrace);
						if (trans != null)
							try { trans.Rollback(); } catch (Exception) {}
						throw;
					}
				} finally {
					// Runs on both the success and failure paths, after the connection's using
					// block has already ended, and any Dispose failure is ignored.
					if (trans != null)
						try { trans.Dispose(); } catch (Exception) {}
				}
			}
			return version;
		}

		/// <summary>
		/// Use when clause returns only one row of data set and/or no records set is returned
		/// </summary>
		/// <param name="storedProcedureName"></param>
		/// <param name="configuration"></param>
		/// <returns>SQLServer Return Value of the given Select sp</returns>
		public static int RunStandardInsert(string storedProcedureName, SPDataObject configuration) {
			using (Logger.CallEnder logCall = logX.DebugCall()) {
				// Every wrapper below reaches the database through this overload, so all of them
				// use the collection service's configured command timeout.
				return RunStandardInsert(storedProcedureName, configuration, CoreGlobals.CollectionService_SqlCommandTimeout);
			}
		}

		/// <summary>
		/// Use when clause returns only one row of data set and/or no records set is returned
		/// </summary>
		/// <param name="storedProcedureName"></param>
		/// <param name="configuration"></param>
		/// <param name="commandTimeout"></param>
		/// <returns>SQLServer Return Value of the given Select sp</returns>
		public static int RunStandardInsert(string storedProcedureName, SPDataObject configuration, int commandTimeout) {
			using (Logger.CallEnder logCall = logX.DebugCall()) {
				// Requires both a non-empty procedure name and a data object, and either one
				// missing throws before any database work starts.
				if (storedProcedureName == null || storedProcedureName.Length == 0)
					throw (new ArgumentNullException("configuration"));

				if (configuration == null)
					throw (new ArgumentNullException("configuration"));

				// The set includes the return-value slot, so the first entry is the return value
				// and the declared parameters follow it. The data object receives this array and
				// logs it through logIO, and that is the only step here that can put values into
				// it before execution.
				SqlParameter[] parms = SqlHelperParameterCache.GetSpParameterSet(CoreGlobals.RepositoryConnectionString, storedProcedureName, true);
				configuration.LogLoadInsertParms(parms, logIO);

				SqlTransaction trans = null;
				try {
					try {
						using (SqlConnection conn = new SqlConnection(CoreGlobals.RepositoryConnectionString)) {
							conn.Open();
							trans = conn.BeginTransaction();

							// CommandTimeout is set on SqlHelper itself rather than on a single
							// command, so the value stays in effect for later SqlHelper calls
							// until something changes it.
							SqlHelper.CommandTimeout = commandTimeout;
							// The int returned is whatever SqlHelper.ExecuteNonQuery reports,
							// which is the ADO.NET count of rows affected, not the procedure's
							// return value, which sits in the first parameter slot.
							int addResult = SqlHelper.ExecuteNonQuery(trans, CommandType.StoredProcedure, storedProcedureName, parms);
							trans.Commit();

							return addResult;
						}
					} catch (Exception ex) {
						// Same rollback-and-rethrow path as GetDatabaseVersion, so a failed call
						// leaves nothing committed.
						logX.WarnFormat("Caught Exception.  Rolling back transaction and re-throwing.  Message = {0}\nStack Trace = {1}"
						              , ex.Message, ex.StackTrace);
						if (trans != null)
							try { trans.Rollback(); } catch (Exception) {}
						throw;
					}
				} finally {
					if (trans != null)
						try { trans.Dispose(); } catch (Exception) {}
				}
			}
		}

		/// <summary>
		/// Each wrapper from here on runs its procedure through RunStandardInsert and discards the
		/// returned count, and a database error reaches the caller after the rollback.
		/// </summary>
		public static void InsertPageDetailHTMLControl(SPPageDetailHTMLControl configuration) {
			using (Logger.CallEnder logCall = logX.DebugCall()) {
				RunStandardInsert("p_InsertPageDetailHTMLControl", configuration);
			}
		}

		public static void InsertPageDetailWebControl(SPPageDetailWebControl configuration) {
			using (Logger.CallEnder logCall = logX.DebugCall()) {
				RunStandardInsert("p_InsertPageDetailWebControl", configuration);
			}
		}

		public static void InsertPageDetailWebPart(SPPageDetailWebPart configuration) {
			using (Logger.CallEnder logCall = logX.DebugCall()) {
				RunStandardInsert("p_InsertPageDetailWebPart", configuration);
			}
		}

		public static void InsertSiteStatistic(SPSiteStatistic configuration) {
			using (Logger.CallEnder logCall = logX.DebugCall()) {
				RunStandardInsert("p_InsertSiteStatistics", configuration);
			}
		}

		public static void InsertPageStats01(SPPageStatistic configuration) {
			using (Logger.CallEnder logCall = logX.DebugCall()) {
				RunStandardInsert("p_InsertPageStats01", configuration);
			}
		}
		#endregion


		/// <summary>
		/// Writes one OS statistics sample and then its child rows. The mapper reads the
		/// procedure's result set into the captured configuration and ignores the obj argument it
		/// is given.
		/// </summary>
		public static void InsertSPOSStatistics(SPOSStatistics configuration) {
			using (Logger.CallEnder logCall = logX.DebugCall()) {

				ResultSetMapper outDelegate = null;
				if (outDelegate == null) {
					outDelegate = new ResultSetMapper(delegate(SqlDataReader dataReader, SPDataObject obj) {
						SPOSStatistics.ReadDataReader(dataReader, configuration);
					});
				}
				AddSPDataObject(configuration, "p_InsertSPOSStatistics", null, outDelegate);

				// Children are stamped after the parent call, so they carry the SPServerID and
				// UTCCollectionDateTime that the parent holds once its result set has been read.
				// Counters with DoInsert false are stamped but not stored, while every service is
				// stored.
				foreach (DynamicCounter pwmmd in configuration.DynamicCounters) {
					pwmmd.SPServerID           = configuration.SPServerID;
					pwmmd.UTCCollectionDateTime = configuration.UTCCollectionDateTime;
					if (pwmmd.DoInsert) {
						InsertSPOSWMIStats(pwmmd);
					}
				}
				foreach (SPOSWMIService service in configuration.Services) {
					service.SPServerID             = configuration.SPServerID;
					service.UTCCollectionDateTime = configuration.UTCCollectionDateTime;
					// Each service goes through RunStandardInsert in its own transaction, so a
					// failure on one service leaves the earlier services committed.
					InsertSPOSWMIService(service);
				}
			}
		}

		/// <summary>
		/// Stores one counter sample and returns the same object. Already cooked values are clamped
		/// first: -5.2 becomes 0 through the negative check. NaN fails the less-than comparison, so
		/// it reaches the second check, becomes 0 and is logged. Negative infinity is caught by the
		/// first check and becomes 0 without a warning.
		/// </summary>
		public static DynamicCounter InsertSPOSWMIStats(DynamicCounter configuration) {
           using (Logger.CallEnder logCall = logX.DebugCall()) {
				if (configuration.AlreadyCooked) {
					if (configuration.Cooked < 0.0d)
						configuration.Cooked = 0.0d;
					if (double.IsInfinity(configuration.Cooked) || double.IsNaN(configuration.Cooked)) {
						configuration.Cooked = 0.0d;
						logX.WarnFormat("Cooked was NaN or Infinity for server ({0}) metric ({1}) instance ({2})",
                        configuration.SPServerID, configuration.Metric, configuration.Instance);
					}
				}

				try {
					// ErrorMessage is saved here and restored after the insert. As a result,
					// anything ReadDataReader2 writes into that property is discarded, and the
					// object keeps the message it had on entry.
					string currErrMsg = configuration.ErrorMessage;

					ResultSetMapper outDelegate = null;
					if (outDelegate == null) {
						outDelegate = new ResultSetMapper(delegate(SqlDataReader dataReader, SPDataObject obj) {
							configuration.ReadDataReader2(dataReader);
						});
					}

					AddSPDataObject(configuration, "p_InsertSPOSWMIStats", null, outDelegate);

					configuration.ErrorMessage = currErrMsg;
				} catch (Exception ex) {
					// A duplicate sample is recognised by SQL Server's error text, logged with its
					// key fields and swallowed, while every other exception propagates. When the
					// exception is swallowed, the ErrorMessage restore above has not run.
					if (ex.Message.Contains("Violation of PRIMARY KEY constraint")) {
						logX.ErrorFormat("SPOSWMIStats Primary Key violation:\nServer = {0}\nDate = {1}\nMetric = {2}\nInstance = {3}\nRaw = {4}\nCooked = {5}\nSuccess = {6}\nError = {7}\n",
							configuration.SPServerID, configuration.UTCCollectionDateTime, configuration.Metric, configuration.Instance, configuration.Raw,
                            configuration.Cooked, configuration.ServerQuerySucceeded, configuration.ErrorMessage);
					} else
						throw;
				}
				// Returned even after a swallowed key violation, so the return value alone does
				// not show whether the row was stored.
				return configuration;
			}
		}


		/// <summary>
		/// A plain insert with no rows read back, in a transaction of its own.
		/// </summary>
		public static void InsertSPOSWMIService(SPOSWMIService configuration) {
			using (Logger.CallEnder logCall = logX.DebugCall()) {
				RunStandardInsert("p_InsertSPOSWMIService", configuration);
			}
		}


		public static void InsertSPIISStatistics(SPIISStatistics configuration) {
			using (Logger.CallEnder logCall = logX.DebugCall()) {
				RunStandardInsert("p_InsertSPIISStatistics", configuration);
			}
		}

		/// <summary>
		/// Uses the same mapper pattern as InsertSPOSStatistics, reading the procedure's result set
		/// back into configuration through the type's static ReadDataReader. The four methods that
		/// follow repeat this pattern for their own types.
		/// </summary>
		public static void InsertSPFarmStats(SPFarmStats configuration) {
			using (Logger.CallEnder logCall = logX.DebugCall()) {
				ResultSetMapper outDelegate = null;
				if (outDelegate == null) {
					outDelegate = new ResultSetMapper(delegate(SqlDataReader dataReader, SPDataObject obj) {
						SPFarmStats.ReadDataReader(dataReader, configuration);
					});
				}
				AddSPDataObject(configuration, "p_InsertSPFarmStats", null, outDelegate);
			}
		}

		public static void InsertSPWebAppStats(SPWebAppStats configuration) {
			using (Logger.CallEnder logCall = logX.DebugCall()) {
				ResultSetMapper outDelegate = null;
				if (outDelegate == null) {
					outDelegate = new ResultSetMapper(delegate(SqlDataReader dataReader, SPDataObject obj) {
						SPWebAppStats.ReadDataReader(dataReader, configuration);
					});
				}
				AddSPDataObject(configuration, "p_InsertSPWebAppStats", null, outDelegate);
			}
		}

		public static void InsertSPWebAppCDBStats(SPWebAppCDBStats configuration) {
			using (Logger.CallEnder logCall = logX.DebugCall()) {
				ResultSetMapper outDelegate = null;
				if (outDelegate == null) {
					outDelegate = new ResultSetMapper(delegate(SqlDataReader dataReader, SPDataObject obj) {
						SPWebAppCDBStats.ReadDataReader(dataReader, configuration);
					});
				}
				AddSPDataObject(configuration, "p_InsertSPWebAppCDBStats", null, outDelegate);
			}
		}

		public static void InsertSPWebAppContentDB(SPWebAppContentDB configuration) {
			using (Logger.CallEnder logCall = logX.DebugCall()) {
				ResultSetMapper outDelegate = null;
				if (outDelegate == null) {
					outDelegate = new ResultSetMapper(delegate(SqlDataReader dataReader, SPDataObject obj) {
						SPWebAppContentDB.ReadDataReader(dataReader, configuration);
					});
				}
				AddSPDataObject(configuration, "p_InsertSPWebAppContentDB", null, outDelegate);
			}
		}

		public static void InsertSPSiteCollectionStats(SPSiteCollectionStats configuration) {
			using (Logger.CallEnder logCall = logX.DebugCall()) {
				ResultSetMapper outDelegate = null;
				if (outDelegate == null) {
					outDelegate = new ResultSetMapper(delegate(SqlDataReader dataReader, SPDataObject obj) {
						SPSiteCollectionStats.ReadDataReader(dataReader, configuration);
					});
				}
				AddSPDataObject(configuration, "p_InsertSPSiteCollectionStats", null, outDelegate);
			}
		}

		/// <summary>
		/// Adds the page detail stats and then the list of webControls, webParts, & htmlControls to the DB.
		/// </summary>
		/// <param name="configuration"></param>
		public static void InsertPageDetailStats_Recursive(SPPageDetailStats configuration) {
			// Only a null configuration is checked. The parent goes first, then web controls, web
			// parts and HTML controls, in that order, and each child takes the SPDetailStatsID
			// that configuration holds after InsertPageDetailStats returns.
			using (Logger.CallEnder logCall = logX.DebugCall()) {
				if (configuration == null)
					throw (new ArgumentNullException("configuration"));

				InsertPageDetailStats(configuration);

				// Every child insert is its own RunStandardInsert transaction, so a failure stops
				// the loops with the parent and earlier children already committed.
				foreach (SPPageDetailWebControl webControl in configuration.webControls) {
					webControl.SPDetailStatsID = configuration.SPDetailStatsID;
					InsertPageDetailWebControl(webControl);
				}

				foreach (SPPageDetailWebPart webPart in configuration.webParts) {
					webPart.SPDetailStatsID = configuration.SPDetailStatsID;
					InsertPageDetailWebPart(webPart);
				}

				foreach (SPPageDetailHTMLControl htmlControl in configuration.htmlControls) {
					htmlControl.SPDetailStatsID = configuration.SPDetailStatsID;
					InsertPageDetailHTMLControl(htmlControl);
				}
			}
		}

		/// <summary>
		/// Delete procedures reuse RunStandardInsert, since they also return no rows this code
		/// needs. The passed object supplies the key values through its parameter loading, and the
		/// row count is discarded.
		/// </summary>
		public static void DeleteSPMonitoredFarm(SPMonitoredFarm configuration) {
			using (Logger.CallEnder logCall = logX.DebugCall()) {
				RunStandardInsert("p_DeleteSPMonitoredFarm", configuration);
			}
		}

		public static void DeleteSPMonitoredServer(SPMonitoredServer configuration) {
			using (Logger.CallEnder logCall = logX.DebugCall()) {
				RunStandardInsert("p_DeleteSPMonitoredServer", configuration);
			}
		}

		public static void DeleteSPMetricTemplate(SPMetricTemplate configuration) {
			using (Logger.CallEnder logCall = logX.DebugCall()) {
				RunStandardInsert("p_DeleteSPMetricTemplate", configuration);
			}
		}

		public static void DeleteSPMetricTemplateThreshold(SPMetricTemplateThreshold configuration) {
			using (Logger.CallEnder logCall = logX.DebugCall()) {
				RunStandardInsert("p_DeleteSPMetricTemplateThreshold", configuration);
			}
		}		

		/// <summary>
		/// Removes a report by its ID, and the next method removes that report's metrics through a
		/// separate procedure and transaction, so the caller decides the order.
		/// </summary>
		public static void DeleteSPCustomReport(SPCustomReport configuration) {
			using (Logger.CallEnder logCall = logX.DebugCall()) {
				RunStandardInsert("p_DeleteSPCustomReport_byReportID", configuration);
			}
		}

		public static void DeleteSPCustomReportMetrics(SPCustomReport configuration) {
			using (Logger.CallEnder logCall = logX.DebugCall()) {
				RunStandardInsert("p_DeleteSPCustomReportMetrics_byReportID", configuration);
			}
		}

		public static void DeleteSPServerPageActivation(SPServerPageActivation configuration) {
			using (Logger.CallEnder logCall = logX.DebugCall()) {
				RunStandardInsert("p_DeleteServerPageActivation", configuration);
			}
		}

		/// <summary>
		/// This is a special case for deleting SPServerPageActivations for a given page
		/// (only the page) and corresponding SPServerIDs.
		/// This special case is needed as an element of further cleanup for a given page.
		/// </summary>
		/// <param name="SPMonitoredPageID"></param>
		public static void DeleteSPServerPageActivation_forPage(int SPMonitoredPageID) {
			using (Logger.CallEnder logCall = logX.DebugCall()) {
				// A fresh activation carries only SPMonitoredPageID, and every other property
				// keeps the default the type gives it when its parameters are loaded.
				SPServerPageActivation activation = new SPServerPageActivation();
				activation.SPMonitoredPageID = SPMonitoredPageID;
				RunStandardInsert("p_DeleteServerPageActivation_forPage", activation);
			}
		}

		public static void DeleteSPMonitoredPage(SPMonitoredPage configuration) {
			using (Logger.CallEnder logCall = logX.DebugCall()) {
				RunStandardInsert("p_DeleteSPMonitoredPage_byID", configuration);
			}
		}

		public static void DeleteSPListDocumentProfile_bySPListID (int SPListID) {
			using (Logger.CallEnder logCall = logX.DebugCall()) {
				// Same approach as the page activation delete: a new object holding only SPListID
				// is the whole input to the procedure.
				SPListDocumentProfile configuration = new SPListDocumentProfile();
				configuration.SPListID = SPListID;
				RunStandardInsert("p_DeleteSPListDocumentProfile_bySPListID", configuration);
			}
		}

		/// <summary>
		/// Grooming passes a new object holding only the given UTCCollectionDateTime and returns
		/// RunStandardInsert's row count. The three methods after it do the same for IIS, page and
		/// page detail statistics.
		/// </summary>
		public static int GroomSPOSStatistics(DateTime UTCCollectionDateTime) {
			using (Logger.CallEnder logCall = logX.DebugCall()) {
				SPOSStatistics configuration = new SPOSStatistics();
				configuration.UTCCollectionDateTime = UTCCollectionDateTime;
				return RunStandardInsert("p_GroomSPOSStatistics", configuration);
			}
		}

		public static int GroomSPIISStatistics(DateTime UTCCollectionDateTime) {
			using (Logger.CallEnder logCall = logX.DebugCall()) {
				SPIISStatistics configuration = new SPIISStatistics();
				configuration.UTCCollectionDateTime = UTCCollectionDateTime;
				return RunStandardInsert("p_GroomSPIISStatistics", configuration);
			}
		}

		public static int GroomSPPageStatistics(DateTime UTCCollectionDateTime) {
			using (Logger.CallEnder logCall = logX.DebugCall()) {
				SPPageStatistic configuration = new SPPageStatistic();
				configuration.UTCCollectionDateTime = UTCCollectionDateTime;
				return RunStandardInsert("p_GroomSPPageStatistics", configuration);
			}
		}

		public static int GroomSPPageDetailStats(DateTime UTCCollectionDateTime) {
			using (Logger.CallEnder logCall = logX.DebugCall()) {
				SPPageDetailStats configuration = new SPPageDetailStats();
				configuration.UTCCollectionDateTime = UTCCollectionDateTime;
				return RunStandardInsert("p_GroomSPPageDetailStats", configuration);
			}
		}

	}
}
