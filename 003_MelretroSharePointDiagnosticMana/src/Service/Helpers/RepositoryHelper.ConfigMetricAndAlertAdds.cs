using System;
using BBS.TracerX;
using System.Data.SqlClient;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Objects;
using System.Runtime.Remoting.Lifetime;

namespace Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers
{
	public static partial class RepositoryHelper
	{
		/// <summary>
		/// Enters a SPMonitoredPage into the repository
		/// </summary>
		/// <param name="configuration">The SPMonitoredPage</param>
		/// <returns>The updated SPMonitoredPage</returns>
		public static SPMonitoredPage AddSPMonitoredPage(SPMonitoredPage configuration)
		{
			using (logX.DebugCall())
			{
				AddSPDataObject(configuration, AddMonitoredPage_StoredProcedure, null, delegate(SqlDataReader dataReader, SPDataObject obj)
					{
						// The callback writes through the captured configuration rather than the
						// obj argument, so the caller's own instance receives the new key; the
						// cast throws if the column is missing or DBNull.
						configuration.SPMonitoredPageID = (int)dataReader["SPMonitoredPageID"];
						logX.DebugFormat("After Insert: SPMonitoredPageID = {0}", configuration.SPMonitoredPageID);
					});
				return configuration;
			}
		}

		/// <summary>
		/// Enters a SPServerService into the repository
		/// </summary>
		/// <param name="configuration">The SPServerService</param>
		/// <returns>The updated SPServerService</returns>
		public static SPServerService AddSPServerService(SPServerService configuration)
		{
			using (logX.DebugCall())
			{
				AddSPDataObject(configuration, AddSPServerService_StoredProcedure, null, delegate(SqlDataReader dataReader, SPDataObject obj)
				{
					// The service type name comes back from the database, so the value on the
					// object after the call is the stored one, not necessarily what was passed in.
					configuration.ServiceTypeName = (string)dataReader["ServiceTypeName"];
					logX.DebugFormat("After Insert: ServiceTypeName = {0}", configuration.ServiceTypeName);
				});
				return configuration;
			}
		}
		
		/// <summary>
		/// Enters a SPMonitorConfig into the repository
		/// </summary>
		/// <param name="configuration">The SPMonitorConfig</param>
		/// <returns>The updated SPMonitorConfig</returns>
		public static SPMonitorConfig AddSPMonitorConfig(SPMonitorConfig configuration)
		{
			using (logX.DebugCall())
			{
				AddSPDataObject(configuration, AddMonitorConfig_StoredProcedure, null, delegate(SqlDataReader dataReader, SPDataObject obj)
					{
						configuration.SPConfigID = (int)dataReader["SPConfigID"];
						logX.DebugFormat("After Insert: SPConfigID = {0}", configuration.SPConfigID);
					});
				return configuration;
			}
		}

		/// <summary>
		/// Updates the SPMonitorConfig.LastRun field
		/// </summary>
		/// <param name="SPFarmID">ID of the SPFarm</param>
		/// <param name="jobName">Name of job</param>
		/// <param name="lastRun">Date to set LastRun to</param>
		public static void UpdateConfigLastRun_byJobName(int SPFarmID, string jobName, DateTime lastRun)
		{
			using (logX.DebugCall())
			{
				// A null object means no properties are mapped automatically; every value comes
				// from the parameter callback, and no result callback is given because nothing is
				// read back.
				AddSPDataObject(null, "p_UpdateConfigLastRun_byJobNameFarmID", 
					delegate(SqlParameter[] parameters, Logger log)
					{
						log.DebugFormat("JobName = {0}", jobName);
						log.DebugFormat("SPFarmID = {0}", SPFarmID);
						log.DebugFormat("LastRun = {0}", lastRun);
						// Parameter slots are filled from index 1; slot 0 is never set here, and
						// the order must match the procedure's parameter list: job name, farm ID,
						// then the run time.
						parameters[1].Value = jobName;
						parameters[2].Value = SPFarmID;
						parameters[3].Value = lastRun;
					},
					null);
			}
		}

		/// <summary>
		/// Updates the SPMonitorConfig.LastRunScheduled field
		/// </summary>
		/// <param name="SPFarmID">ID of the SPFarm</param>
		/// <param name="jobName">Name of job</param>
		/// <param name="lastRunScheduled">Date to set LastRunScheduled to</param>
		public static void UpdateConfigLastRunScheduled_byJobName(int SPFarmID, string jobName, DateTime lastRunScheduled)
		{
			using (logX.DebugCall())
			{
				AddSPDataObject(null, "p_UpdateConfigLastRunScheduled_byJobNameFarmID", 
					delegate(SqlParameter[] parameters, Logger log)
					{
						log.DebugFormat("JobName = {0}", jobName);
						log.DebugFormat("SPFarmID = {0}", SPFarmID);
						log.DebugFormat("LastRunScheduled = {0}", lastRunScheduled);
						// Same slot order as the LastRun update: job name at 1, farm ID at 2,
						// timestamp at 3; swapping the name and ID would put a string into an int
						// parameter.
						parameters[1].Value = jobName;
						parameters[2].Value = SPFarmID;
						parameters[3].Value = lastRunScheduled;
					},
					null);
			}
		}

		/// <summary>
		/// Enters a SPMetricInfo into the repository
		/// </summary>
		/// <param name="configuration">The SPMetricInfo</param>
		/// <returns>The updated SPMetricInfo</returns>
		public static SPMetricInfo AddSPMetricInfo(SPMetricInfo configuration)
		{
			using (logX.DebugCall())
			{
				AddSPDataObject(configuration, AddSPMetricInfo_StoredProcedure, null, delegate(SqlDataReader dataReader, SPDataObject obj)
				{
					// Metric and UTCLastChangeDateTime are both taken from the returned row, so
					// the change time reflects the database clock rather than the caller's.
					configuration.Metric = (int)dataReader["Metric"];
					configuration.UTCLastChangeDateTime = (DateTime)dataReader["UTCLastChangeDateTime"];
					logX.DebugFormat("After Insert: Metric = {0}", configuration.Metric);
					logX.DebugFormat("After Insert: UTCLastChangeDateTime = {0}", configuration.UTCLastChangeDateTime);
				});
				return configuration;
			}
		}
        
		/// <summary>
		/// Enters a SPMetricInfoExtension into the repository
		/// </summary>
		/// <param name="configuration">The SPMetricInfoExtension</param>
		public static void AddSPMetricInfoExtension(SPMetricInfoExtension configuration)
		{
			using (logX.DebugCall())
			{
				// No result callback, so nothing is copied back onto the object and the method
				// returns void.
				AddSPDataObject(configuration, "p_AddSPMetricInfoExtension", null, null);
			}
		}

		/// <summary>
		/// Enters a SPConnectionInfo into the repository
		/// </summary>
		/// <param name="configuration">The SPConnectionInfo</param>
		/// <returns>The updated SPConnectionInfo</returns>
		public static SPConnectionInfo AddSPConnectionInfo(SPConnectionInfo configuration)
		{
			using (logX.DebugCall())
			{
				AddSPDataObject(configuration, "p_AddSPConnectionInfo", null, delegate(SqlDataReader dataReader, SPDataObject obj)
				{
					// Copies the database-assigned ciid onto the object; the cast requires an int
					// column, so a bigint or null key would throw here.
					configuration.ciid = (int)dataReader["ciid"];
					logX.DebugFormat("After Insert: ciid = {0}", configuration.ciid);
				});
				return configuration;
			}
		}

		/// <summary>
		/// Enters a SPMetricGroup into the repository
		/// </summary>
		/// <param name="configuration">The SPMetricGroup</param>
		/// <returns>The updated SPMetricGroup</returns>
		public static SPMetricGroup AddSPMetricGroup(SPMetricGroup configuration)
		{
			using (logX.DebugCall())
			{
				AddSPDataObject(configuration, "p_AddSPMetricGroup", null, delegate(SqlDataReader dataReader, SPDataObject obj)
				{
					// Replaces the local with a new object read from the result row, so the
					// returned instance is not the caller's argument; fields the reader does not
					// set are not carried over from the input.
					configuration = SPMetricGroup.ReadDataReader(dataReader);
				});
				return configuration;
			}
		}
        
		/// <summary>
		/// Creates a tie between a metric and a metric group
		/// </summary>
		/// <param name="Metric">The metric ID</param>
		/// <param name="MetricGroup">The metric group ID</param>
		public static void AddSPMetricGroupTie(int Metric, int MetricGroup)
		{
			using (logX.DebugCall())
			{
				// The tie is identified only by the two IDs, filled positionally as metric at 1
				// and group at 2.
				AddSPDataObject(null, "p_AddSPMetricGroupTie", 
					delegate(SqlParameter[] parameters, Logger log)
					{
						log.DebugFormat("Metric = {0}", Metric);
						log.DebugFormat("MetricGroup = {0}", MetricGroup);
						parameters[1].Value = Metric;
						parameters[2].Value = MetricGroup;
					},
					null);
			}
		}

		/// <summary>
		/// Creates a link between a server and a metric group
		/// </summary>
		/// <param name="SPServerID">The server ID</param>
		/// <param name="MetricGroup">The metric group ID</param>
		public static void AddSPMetricGroupServer(int SPServerID, int MetricGroup)
		{
			using (logX.DebugCall())
			{
				AddSPDataObject(null, "p_AddSPMetricGroupServer", 
					delegate(SqlParameter[] parameters, Logger log)
					{
						log.DebugFormat("SPServerID = {0}", SPServerID);
						log.DebugFormat("MetricGroup = {0}", MetricGroup);
						// Server ID goes in slot 1 and group in slot 2; both are plain ints, so
						// swapping them would not fail and would link the wrong rows.
						parameters[1].Value = SPServerID;
						parameters[2].Value = MetricGroup;
					},
					null);
			}
		}
		
		/// <summary>
		/// Updates the SPMetricThreshold in the repository for all pages for the given metric
		/// </summary>
		/// <param name="configuration">The SPMetricThreshold to match for update</param>
		public static void UpdateSPMetricThreshold_AllPagesForMetric(SPMetricThreshold configuration)
		{
			using (logX.DebugCall())
			{
				// The threshold object supplies the values to match and apply; nothing is read
				// back, so the object is not refreshed with the stored state.
				AddSPDataObject(configuration, "p_UpdateSPMetricThreshold_AllPagesForMetric", null, null);
			}
		}

		/// <summary>
		/// Updates the SPMetricThreshold in the repository for all servers for the given metric
		/// </summary>
		/// <param name="configuration">The SPMetricThreshold to match for update</param>
		public static void UpdateSPMetricThreshold_AllServersForMetric(SPMetricThreshold configuration)
		{
			using (logX.DebugCall())
			{
				AddSPDataObject(configuration, "p_UpdateSPMetricThreshold_AllServersForMetric", null, null);
			}
		}

		/// <summary>
		/// Updates the SPMetricThreshold in the repository for all farms for the given metric
		/// </summary>
		/// <param name="configuration">The SPMetricThreshold to match for update</param>
		public static void UpdateSPMetricThreshold_AllFarmsForMetric(SPMetricThreshold configuration)
		{
			using (logX.DebugCall())
			{
				AddSPDataObject(configuration, "p_UpdateSPMetricThreshold_AllFarmsForMetric", null, null);
			}
		}

		/// <summary>
		/// Updates the comment in the repository
		/// </summary>
		/// <param name="configuration">The SPMetricInfo</param>
		/// <returns>The updated SPMetricInfo</returns>
		public static SPMetricInfo UpdateSPMetricInfoComment(SPMetricInfo configuration)
		{
			using (logX.DebugCall())
			{
				AddSPDataObject(configuration, UpdateSPMetricInfoComment_StoredProcedure, null, delegate(SqlDataReader dataReader, SPDataObject obj)
				{
					// Although this is an update, the row is read back the same way as in
					// AddSPMetricInfo, and the log text still says After Insert.
					configuration.Metric = (int)dataReader["Metric"];
					configuration.UTCLastChangeDateTime = (DateTime)dataReader["UTCLastChangeDateTime"];
					logX.DebugFormat("After Insert: Metric = {0}", configuration.Metric);
					logX.DebugFormat("After Insert: UTCLastChangeDateTime = {0}", configuration.UTCLastChangeDateTime);
				});
				return configuration;
			}
		}

		/// <summary>
		/// Enters preferences checkboxes into SPMetricThreshold in the repository
		/// </summary>
		/// <param name="ServerDoEventLog">Server DoEventLog</param>
		/// <param name="ServerDoEMail">Server DoEMail</param>
		/// <param name="PageDoEventLog">Page DoEventLog</param>
		/// <param name="PageDoEMail">Page DoEMail</param>
		/// <param name="ComponentDoEventLog">Component DoEventLog</param>
		/// <param name="ComponentDoEMail">Component DoEMail</param>
		public static void UpdateSPMetricThreshold_EmailFlags(bool ServerDoEventLog, bool ServerDoEMail, bool PageDoEventLog, bool PageDoEMail, bool ComponentDoEventLog, bool ComponentDoEMail)
		{
			using (logX.DebugCall())
			{
				AddSPDataObject(null, "p_UpdateSPMetricThreshold_EmailFlags", 
					delegate(SqlParameter[] parameters, Logger log)
					{
						// This logs through the shared logX rather than the log passed into the
						// delegate, unlike the other parameter callbacks in this file.
						logX.DebugFormat("ServerDoEventLog = {0}", ServerDoEventLog);
						logX.DebugFormat("ServerDoEMail = {0}", ServerDoEMail);
						logX.DebugFormat("PageDoEventLog = {0}", PageDoEventLog);
						logX.DebugFormat("PageDoEMail = {0}", PageDoEMail);
						logX.DebugFormat("ComponentDoEventLog = {0}", ComponentDoEventLog);
						logX.DebugFormat("ComponentDoEMail = {0}", ComponentDoEMail);
						// Six flags fill slots 1 to 6 in server, page, component order, event log
						// before e-mail within each; these are positional, so reordering the
						// arguments silently swaps which alert channel is switched.
						parameters[1].Value = ServerDoEventLog;
						parameters[2].Value = ServerDoEMail;
						parameters[3].Value = PageDoEventLog;
						parameters[4].Value = PageDoEMail;
						parameters[5].Value = ComponentDoEventLog;
						parameters[6].Value = ComponentDoEMail;
					},
					null);
			}
		}
        
		/// <summary>
		/// Enters a SPMetricMetaData into the repository
		/// </summary>
		/// <param name="configuration">The SPMetricMetaData</param>
		/// <returns>The updated SPMetricMetaData</returns>
		public static SPMetricMetaData AddSPMetricMetaData(SPMetricMetaData configuration)
		{
			using (logX.DebugCall())
			{
				AddSPDataObject(configuration, AddSPMetricMetaData_StoredProcedure, null, delegate(SqlDataReader dataReader, SPDataObject obj)
				{
					configuration.Metric = (int)dataReader["Metric"];
					configuration.UTCLastChangeDateTime = (DateTime)dataReader["UTCLastChangeDateTime"];
					logX.DebugFormat("After Insert: Metric = {0}", configuration.Metric);
					logX.DebugFormat("After Insert: UTCLastChangeDateTime = {0}", configuration.UTCLastChangeDateTime);
				});
				return configuration;
			}
		}

		/// <summary>
		/// Enters a SPMetricMetaData into the repository
		/// </summary>
		/// <param name="configuration">The SPMetricMetaData</param>
		/// <returns>The updated SPMetricMetaData</returns>
		public static SPMetricMetaData AddSPMetricMetaData_NoUpdate(SPMetricMetaData configuration)
		{
			using (logX.DebugCall())
			{
				// The _NoUpdate procedure is called with the same readback as the regular add, so
				// the returned Metric and change time are whatever row the procedure returns.
				AddSPDataObject(configuration, "p_AddSPMetricMetaData_NoUpdate", null, delegate(SqlDataReader dataReader, SPDataObject obj)
				{
					configuration.Metric = (int)dataReader["Metric"];
					configuration.UTCLastChangeDateTime = (DateTime)dataReader["UTCLastChangeDateTime"];
					logX.DebugFormat("After Insert: Metric = {0}", configuration.Metric);
					logX.DebugFormat("After Insert: UTCLastChangeDateTime = {0}", configuration.UTCLastChangeDateTime);
				});
				return configuration;
			}
		}

		/// <summary>
		/// Enters a SPMetricMetaDataMessage into the repository
		/// </summary>
		/// <param name="configuration">The SPMetricMetaDataMessage</param>
		/// <returns>The updated SPMetricMetaDataMessage</returns>
		public static SPMetricMetaDataMessage AddSPMetricMetaDataMessage(SPMetricMetaDataMessage configuration)
		{
			using (logX.DebugCall())
			{
				AddSPDataObject(configuration, AddSPMetricMetaDataMessage_StoredProcedure, null, delegate(SqlDataReader dataReader, SPDataObject obj)
				{
					configuration.Metric = (int)dataReader["Metric"];
					// Both Metric and MessageID are copied back, so the pair identifies the stored
					// message after the call.
					configuration.MessageID = (int)dataReader["MessageID"];
					logX.DebugFormat("After Insert: Metric = {0}", configuration.Metric);
					logX.DebugFormat("After Insert: MessageID = {0}", configuration.MessageID);
				});
				return configuration;
			}
		}
        
		/// <summary>
		/// Enters a SPMetricThreshold into the repository
		/// </summary>
		/// <param name="configuration">The SPMetricThreshold</param>
		/// <returns>The updated SPMetricThreshold</returns>
		public static SPMetricThreshold AddSPMetricThreshold(SPMetricThreshold configuration)
		{
			using (logX.DebugCall())
			{
				AddSPDataObject(configuration, AddSPMetricThreshold_StoredProcedure, null, delegate(SqlDataReader dataReader, SPDataObject obj)
				{
					configuration.Metric = (int)dataReader["Metric"];
					// All three key parts are copied back; each is cast to int, so the procedure
					// must return non-null values for server and page even when the threshold
					// applies to only one of them.
					configuration.SPServerID = (int)dataReader["SPServerID"];
					configuration.SPMonitoredPageID = (int)dataReader["SPMonitoredPageID"];
					logX.DebugFormat("After Insert: Metric = {0}", configuration.Metric);
					logX.DebugFormat("After Insert: SPServerID = {0}", configuration.SPServerID);
					logX.DebugFormat("After Insert: SPMonitoredPageID = {0}", configuration.SPMonitoredPageID);
				});
				return configuration;
			}
		}	

		///	<summary>
		///	Enters a SPMetricThreshold into the repository
		///	</summary>
		/// <param name="configuration">The SPMetricThreshold</param>
		/// <returns>The updated SPMetricThreshold</returns>
		public static SPMetricThreshold AddSPMetricThreshold_NoUpdate(SPMetricThreshold configuration)
		{
			using (logX.DebugCall())
			{
				AddSPDataObject(configuration, "p_AddSPMetricThreshold_NoUpdate", null, delegate(SqlDataReader dataReader, SPDataObject obj)
				{
					configuration.Metric = (int)dataReader["Metric"];
					configuration.SPServerID = (int)dataReader["SPServerID"];
					configuration.SPMonitoredPageID = (int)dataReader["SPMonitoredPageID"];
					logX.DebugFormat("After Insert: Metric = {0}", configuration.Metric);
					logX.DebugFormat("After Insert: SPServerID = {0}", configuration.SPServerID);
					logX.DebugFormat("After Insert: SPMonitoredPageID = {0}", configuration.SPMonitoredPageID);
				});
				return configuration;
			}
		}	

        
		/// <summary>
		/// Enters a SPMetricTemplate into the repository
		/// </summary>
		/// <param name="configuration">The SPMetricTemplate</param>
		/// <returns>The updated SPMetricTemplate</returns>
		public static SPMetricTemplate AddSPMetricTemplate(SPMetricTemplate configuration)
		{
			using (logX.DebugCall())
			{
				AddSPDataObject(configuration, "p_AddSPMetricTemplate", null, delegate(SqlDataReader dataReader, SPDataObject obj)
				{
					// Name is also copied back, so any change the procedure makes to the stored
					// name shows up on the returned object.
					configuration.TemplateID = (int)dataReader["TemplateID"];
					configuration.Name = (string)dataReader["Name"];
					logX.DebugFormat("After Insert: TemplateID = {0}", configuration.TemplateID);
					logX.DebugFormat("After Insert: Name = {0}", configuration.Name);
				});
				return configuration;
			}
		}
        
		/// <summary>
		/// Enters a SPMetricTemplateThreshold into the repository
		/// </summary>
		/// <param name="configuration">The SPMetricTemplateThreshold</param>
		/// <returns>The updated SPMetricTemplateThreshold</returns>
		public static SPMetricTemplateThreshold AddSPMetricTemplateThreshold(SPMetricTemplateThreshold configuration)
		{
			using (logX.DebugCall())
			{
				AddSPDataObject(configuration, "p_AddSPMetricTemplateThreshold", null, delegate(SqlDataReader dataReader, SPDataObject obj)
				{
					configuration.TemplateID = (int)dataReader["TemplateID"];
					configuration.Metric = (int)dataReader["Metric"];
					logX.DebugFormat("After Insert: TemplateID = {0}", configuration.TemplateID);
					logX.DebugFormat("After Insert: Metric = {0}", configuration.Metric);
				});
				return configuration;
			}
		}

		/// <summary>
		/// Enters a SPReportInterval into the repository
		/// </summary>
		/// <param name="configuration">The SPReportInterval</param>
		/// <returns>The udpated SPReportInterval</returns>
		public static SPReportInterval AddSPReportInterval(SPReportInterval configuration)
		{
			using (logX.DebugCall())
			{
				AddSPDataObject(configuration, AddSPReportInterval_StoredProcedure, null, delegate(SqlDataReader dataReader, SPDataObject obj)
				{
					// Value and Label are both overwritten from the result row, so the caller sees
					// the stored pair.
					configuration.Value = (int)dataReader["Value"];
					configuration.Label = (string)dataReader["Label"];
					logX.DebugFormat("After Insert: Value = {0}", configuration.Value);
					logX.DebugFormat("After Insert: Label = {0}", configuration.Label);
				});
				return configuration;
			}
		}

		/// <summary>
		/// Enters a SPReportPeriodInterval into the repository
		/// </summary>
		/// <param name="configuration">The SPReportPeriodInterval</param>
		/// <returns>The updated SPReportPeriodInterval</returns>
		public static SPReportPeriodInterval AddSPReportPeriodInterval(SPReportPeriodInterval configuration)
		{
			using (logX.DebugCall())
			{
				AddSPDataObject(configuration, AddSPReportPeriodInterval_StoredProcedure, null, delegate(SqlDataReader dataReader, SPDataObject obj)
				{
					// All three columns are copied back; the cast requires each to be a non-null
					// int.
					configuration.ReportNumber = (int)dataReader["ReportNumber"];
					configuration.PeriodValue = (int)dataReader["PeriodValue"];
					configuration.IntervalValue = (int)dataReader["IntervalValue"];
					logX.DebugFormat("After Insert: ReportNumber = {0}", configuration.ReportNumber);
					logX.DebugFormat("After Insert: PeriodValue = {0}", configuration.PeriodValue);
					logX.DebugFormat("After Insert: IntervalValue = {0}", configuration.IntervalValue);
				});
				return configuration;
			}
		}

		/// <summary>
		/// Enters a SPReportPeriod into the repository
		/// </summary>
		/// <param name="configuration">The SPReportPeriod</param>
		/// <returns>The updated SPReportPeriod</returns>
		public static SPReportPeriod AddSPReportPeriod(SPReportPeriod configuration)
		{
			using (logX.DebugCall())
			{
				AddSPDataObject(configuration, AddSPReportPeriod_StoredProcedure, null, delegate(SqlDataReader dataReader, SPDataObject obj)
				{
					configuration.Value = (int)dataReader["Value"];
					configuration.Label = (string)dataReader["Label"];
					logX.DebugFormat("After Insert: Value = {0}", configuration.Value);
					logX.DebugFormat("After Insert: Label = {0}", configuration.Label);
				});
				return configuration;
			}
		}

		/// <summary>
		/// Enters a SPAlert into the repository
		/// </summary>
		/// <param name="configuration">The SPAlert</param>
		public static void AddSPAlert(SPAlert configuration)
		{
			using (logX.DebugCall())
			{
				// This path goes through RunStandardInsert and returns nothing, so no generated
				// values are copied back; use AddSPAlert_autoCalcStateEvent when the AlertID is
				// needed afterwards.
				RunStandardInsert(AddSPAlert_StoredProcedure, configuration);
			}
		}

		/// <summary>
		/// Enters a SPAlert into the repository, with autocalc of StateEvent
		/// </summary>
		/// <param name="configuration">The SPAlert</param>
		/// <returns>The updated SPAlert</returns>
		public static SPAlert AddSPAlert_autoCalcStateEvent(SPAlert configuration)
		{
			using (logX.DebugCall())
			{
				AddSPDataObject(configuration, "p_AddSPAlert_autoCalcStateEvent", null, delegate(SqlDataReader dataReader, SPDataObject obj)
				{
					// The procedure works out StateEvent and Active itself, so all three values
					// are copied back and overwrite whatever the caller put on the object.
					configuration.AlertID = (int)dataReader["AlertID"];
					// The column is read as an int and then cast to the enum, so the procedure
					// must return an integer column; a value outside the enum's defined members is
					// still accepted by the cast.
					configuration.StateEvent = (CoreGlobals.StateEvent)(int)dataReader["StateEvent"];
					configuration.Active = (bool)dataReader["Active"];
					logX.DebugFormat("After Insert: AlertID = {0}", configuration.AlertID);
					logX.DebugFormat("After Insert: StateEvent = {0}", configuration.StateEvent);
					logX.DebugFormat("After Insert: Active = {0}", configuration.Active);
				});
				return configuration;
			}

		}
		
	}
}
