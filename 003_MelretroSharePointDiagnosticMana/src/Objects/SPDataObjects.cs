/*
 * Turns SQL data-reader rows into serializable monitoring records for web applications, server
 * services, monitored farms and monitored servers, and writes those records back out as
 * stored-procedure parameters. Each type derives from SPDataObject. The static ReadDataReader
 * factories fill an instance column by column, using the inherited getNullable helpers to give
 * nullable columns a default. LogLoadInsertParms fills a caller-supplied parameter array by
 * matching each parameter's name and logs every value. The web application and farm types also
 * build alert text from MetricCache metadata and ask the scheduler whether a GatherSiteData job is
 * running. The server type works out licensing from its flags and age, refreshes its hardware
 * details through the gatherer, disables alerts when inactive and registers metric groups by role
 * through RepositoryHelper.
 */
using System;
using System.Collections.Generic;


using System.Data;
using System.Data.SqlClient;

using BBS.TracerX ;

using Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers;

namespace Melretro.SharePoint.DiagnosticManager.CoreServices.Objects
{
	/// <summary>
	/// Web application record holding identity, size sums and deletion state. The cs* fields are
	/// never filled by any reader; only CheckContentSummaryStats sets them.
	/// </summary>
	[Serializable]
	public class SPWebApplication : SPDataObject
	{
		public string WebAppID = "" ;
		public int SPFarmID = 0 ;
		public string WebAppName = "" ;
		public string RootURL = "" ;
		public int Port = 80 ;
		public int ManagedPathCount = 0 ;
		/// <summary>
		/// Created and DeletedWhen start at the inherited MinDateTime() value, which is the same
		/// fallback ReadDataReader uses when their columns are null.
		/// </summary>
		public DateTime Created = MinDateTime() ;
		public int CDBCount = 0 ;
		public Int64 CDBSizeSum = 0 ;
		public Int64 DocumentSizeSum = 0 ;
		public Int64 VersionSizeSum = 0 ;
		public bool IsDeleted = false ;
		public DateTime DeletedWhen = MinDateTime() ;
		/// <summary>
		/// None of this class's readers fill ContentDatabases, so it stays null unless a caller
		/// assigns it; check for null before using it.
		/// </summary>
		public List<SPWebAppContentDB> ContentDatabases = null;

		// Stuff added for version 4:
		public Int64 Size30DaysAgo = 0 ;
		/// <summary>
		/// Only ReadDataReader2 sets Size30DaysAgo and SizeGrowth; after the other readers both
		/// stay 0.
		/// </summary>
		public double SizeGrowth = 0.0 ;

		// Stuff added for version 6:
		//
		public Int32 SiteCollections = 0;
		/// <summary>
		/// The counts from here through VersionCount are filled only by ReadDataReader3, and a null
		/// column becomes 0.
		/// </summary>
		public Int32 SiteCount = 0;
		public Int32 ListCount = 0;
		public Int32 ListItemCount = 0;
		public Int32 LibraryCount = 0;
		public Int32 FolderCount = 0;
		public Int32 DocumentCount = 0;
		public Int32 VersionCount = 0;
		/// <summary>
		/// These flags keep their defaults until CheckContentSummaryStats runs, and that method
		/// changes them only for the cases it finds.
		/// </summary>
		public bool csHasRun = false;
		public bool csIsRunningNow = false;
		public bool csServerQuerySucceeded = false;
		public string csErrorMessage = "";
		public bool csIncomplete = false;
		/// <summary>
		/// This field starts at DateTime.MinValue rather than the class's MinDateTime() helper, so
		/// compare it only against values read into this same field.
		/// </summary>
		public DateTime csUTCCollectionDateTime = DateTime.MinValue;

		/// <summary>
		/// SPFarmID, WebAppID and IsDeleted are cast directly, so a DBNull in any of them throws
		/// InvalidCastException. The other columns fall back to the given defaults, for example
		/// Port 80 and empty strings for the name and URL.
		/// </summary>
		public static SPWebApplication ReadDataReader( SqlDataReader dataReader )
		{
			return new SPWebApplication()
			{
				SPFarmID = (int) dataReader["SPFarmID"] ,
				WebAppID = (string) dataReader["WebAppID"] ,
				WebAppName = getNullableString( dataReader , "WebAppName" , "" ) ,
				RootURL = getNullableString( dataReader , "RootURL" , "" ) ,
				Port = getNullableInt( dataReader , "Port" , 80 ) ,
				ManagedPathCount= getNullableInt( dataReader , "ManagedPathCount" , 0 ) ,
				Created = getNullableDateTime( dataReader , "Created" , MinDateTime() ) ,
				CDBCount = getNullableInt( dataReader , "CDBCount" , 0 ) ,
				CDBSizeSum = getNullableInt64( dataReader , "CDBSizeSum" , 0 ) ,
				DocumentSizeSum = getNullableInt64( dataReader , "DocumentSizeSum" , 0 ) ,
				VersionSizeSum = getNullableInt64( dataReader , "VersionSizeSum" , 0 ) ,
				IsDeleted = (bool) dataReader["IsDeleted"] ,
				DeletedWhen = getNullableDateTime( dataReader , "DeletedWhen" , MinDateTime() )
			} ;
		}

		/// <summary>
		/// Use this reader for result sets that also carry 30-day growth columns. The base fields
		/// are read first, then the extras. Size30DaysAgo is cast straight to Int64, so that column
		/// must be a non-null bigint.
		/// </summary>
		public static SPWebApplication ReadDataReader2( SqlDataReader dataReader )
		{
			SPWebApplication spWebApp = ReadDataReader( dataReader ) ;

			spWebApp.Size30DaysAgo = (Int64) dataReader["Size30DaysAgo"] ;
			// SizeGrowth arrives boxed as a SQL decimal, so it is unboxed to decimal before
			// converting to double; unboxing it straight to double would throw. A null value
			// becomes 0.0.
			if ( dataReader.IsDBNull( dataReader.GetOrdinal( "SizeGrowth" ) ) )
			{
				spWebApp.SizeGrowth = 0.0 ;
			}
			else
				spWebApp.SizeGrowth = (double) (decimal) dataReader["SizeGrowth"] ;

			// Growth should never be negative.
			//
			if ( spWebApp.SizeGrowth < 0.0 )
				spWebApp.SizeGrowth = 0.0 ;

			return spWebApp ;
		}

		/// <summary>
		/// Adds the content counts on top of the base fields. It does not read the growth columns,
		/// so SizeGrowth stays 0 on objects built this way.
		/// </summary>
		public static SPWebApplication ReadDataReader3( SqlDataReader dataReader )
		{
			SPWebApplication spWebApp = ReadDataReader( dataReader ) ;

			spWebApp.SiteCollections = getNullableInt( dataReader , "SiteCollections" , 0 ) ;
			spWebApp.SiteCount = getNullableInt( dataReader , "SiteCount" , 0 ) ;
			spWebApp.ListCount = getNullableInt( dataReader , "ListCount" , 0 ) ;
			spWebApp.ListItemCount = getNullableInt( dataReader , "ListItemCount" , 0 ) ;
			spWebApp.LibraryCount = getNullableInt( dataReader , "LibraryCount" , 0 ) ;
			spWebApp.FolderCount = getNullableInt( dataReader , "FolderCount" , 0 ) ;
			spWebApp.DocumentCount = getNullableInt( dataReader , "DocumentCount" , 0 ) ;
			spWebApp.VersionCount = getNullableInt( dataReader , "VersionCount" , 0 ) ;

			return spWebApp ;
		}

		//
		// LogLoadInsertParms:
		//
		public override void LogLoadInsertParms( SqlParameter[] parameters , Logger logX )
		{
			// Each parameter in the array is matched by name and takes the matching field value.
			// The fields added for later result sets (growth, counts and cs* state) are not
			// mapped, so such names fall to the default branch.
			foreach ( SqlParameter prm in parameters ) 
			{
				switch ( prm.ParameterName )
				{
					// The return-value parameter is left as it is; only its current value is
					// logged below.
					case "@RETURN_VALUE" :
						break ;

					case "@SPFarmID" :          
						prm.Value = SPFarmID ;          
						break ;

					case "@WebAppID" : 
						prm.Value = WebAppID ;
						break ;

					case "@WebAppName" : 
						prm.Value = WebAppName ;
						break ;

					case "@RootURL" : 
						prm.Value = RootURL ;
						break ;

					case "@Port" : 
						prm.Value = Port ;
						break ;

					case "@ManagedPathCount" : 
						prm.Value = ManagedPathCount ;
						break ;

					case "@Created" : 
						prm.Value = Created ;
						break ;

					case "@CDBCount" : 
						prm.Value = CDBCount ;
						break ;

					case "@CDBSizeSum" : 
						prm.Value = CDBSizeSum ;
						break ;

					case "@DocumentSizeSum" : 
						prm.Value = DocumentSizeSum ;
						break ;

					case "@VersionSizeSum" : 
						prm.Value = VersionSizeSum ;
						break ;

					case "@IsDeleted" : 
						prm.Value = IsDeleted ;
						break ;

					case "@DeletedWhen" : 
						prm.Value = DeletedWhen ;
						break ;

					// An unrecognised name is logged at Info level and gets null if the parameter
					// is nullable, otherwise an empty string.
					default : 
						logX.Info( "Unknown SQLInput Parameter Name: " + prm.ParameterName ) ;
						if ( prm.IsNullable )
							prm.Value = null ;
						else
							prm.Value = "" ;
						break;
				} ;
				// Logging happens after the switch, so the debug line shows the value actually
				// assigned, including defaults from the unknown-name branch.
				logX.DebugFormat( "{0} = {1}" , prm.ParameterName , prm.Value ) ;
			}
		}

		/// <summary>
		/// Takes the first stats row returned for this WebAppID (requested with a limit argument of
		/// 1) and copies its status into the cs* fields. With no rows, those fields keep their
		/// previous values and only csIsRunningNow is recomputed.
		/// </summary>
		public void CheckContentSummaryStats()
		{
			var webAppStats = RepositoryHelper.GetSPWebAppStats_byWebAppID_wMax( WebAppID , 1 ) ;
			if ( webAppStats.Count > 0 )
			{
				csHasRun = true;
				csServerQuerySucceeded = webAppStats[0].ServerQuerySucceeded;
				csErrorMessage = webAppStats[0].ErrorMessage;
				csIncomplete = webAppStats[0].Incomplete;
				csUTCCollectionDateTime = webAppStats[0].UTCCollectionDateTime;
			}

			// A GatherSiteData instance for this farm is built only so the scheduler can be asked
			// whether that job is running.
			var sgd = new Service.Jobs.GatherSiteData( SPFarmID );
			// The check below parses as (running & hasRows) && newer, so webAppStats[0] is read
			// only when a row exists. For example, stats collected at 10:05 with the job's last
			// run at 10:00 clears csIsRunningNow.
			csIsRunningNow = Service.ServiceEngine.Instance.Scheduler.IsJobRunning( sgd );

			// It will still be set if we just started GatherSiteData.  To distinguish
			// between a current run and an old one, check to see if the last time it ran
			// was before the webAppStats UTCCollectionDateTime... if so, then we're not actually
			// running anymore.
			if ( csIsRunningNow & (webAppStats.Count > 0) && (webAppStats[0].UTCCollectionDateTime >= sgd.lastTimeRun()) )
				csIsRunningNow = false ;
		}	// end: CheckContentSummaryStats()

		/// <summary>
		/// Deletes every site collection first, then inserts a zeroed stats snapshot so the latest
		/// stats read as empty, then clears this web app's alerts. Finally it re-saves this record
		/// through AddSPWebApplication with IsDeleted set, instead of removing the row.
		/// </summary>
		public void DeleteThisWebApp()
		{
			List<SPSiteCollection> siteColls;
			siteColls = RepositoryHelper.GetSPSiteCollections( WebAppID );
			foreach ( SPSiteCollection siteColl in siteColls )
			{
				siteColl.DeleteThisSiteCollection();
			}

			// The snapshot is stamped with the current UTC time. Fields not listed here keep
			// SPWebAppStats' own defaults.
			var webAppStats = new SPWebAppStats()
			{
				WebAppID = this.WebAppID ,
				UTCCollectionDateTime = DateTime.UtcNow ,
				SiteCollectionCount = 0 ,
				ManagedPathCount = 0 ,
				DocumentSizeSum = 0 ,
				CDBSizeSum = 0 ,
				CDBCount = 0
			} ;
			RepositoryHelper.InsertSPWebAppStats( webAppStats );

			RepositoryHelper.ClearSPWebAppAlerts( this.WebAppID );

			// DeletedWhen is recorded in UTC, matching the snapshot timestamp above.
			IsDeleted = true ;
			DeletedWhen = DateTime.UtcNow ;
			RepositoryHelper.AddSPWebApplication( this ) ;
		}	// end: DeleteThisWebApp()

		//
		// createAlert():
		//
		//		Create an SPAlert object based on information in the metric object
		//		and additional metric meta databse infix.
		//
		public override SPAlert CreateAlert( int SPFarmID , SPMetricThreshold mt , CoreGlobals.MonitoredStateFlags Severity , float value )
		{
			// The base class builds the common alert fields. This override names the web app as
			// the alert instance and links the alert by WebAppID.
			SPAlert newAlert = base.CreateAlert( SPFarmID , mt , Severity , value ) ;

			newAlert.Instance = WebAppName;
			newAlert.WebAppID = WebAppID;


			// Set the MetricName, Message, and Heading
			SPMetricMetaDataMessage infix = MetricCache.Instance.FindMetricMessage( mt.Metric , 0 ) ;
			// The heading/message template (fetched with a second argument of 0) and the metric
			// info are both looked up in MetricCache by the threshold's metric id.
			SPMetricInfo metricInfo = MetricCache.Instance.FindMetricInfo( mt.Metric ) ;
			newAlert.MetricName = metricInfo.Name ;

			string heading_threshold ;
			string message_threshold ;
			// Picks the heading and message format strings that suit this severity and metric
			// type, returning them through out parameters.
			infix.UpdateMessageTemplate( Severity, metricInfo.Type , out heading_threshold , out message_threshold );

			// the order of paramenters shown below need to match those in SPMetricMetaDataMessages.cs for each metric
			newAlert.Heading = string.Format( heading_threshold , WebAppName , SPMetricInfo.GetFormattedValue( newAlert.Value , metricInfo.DisplayDecimalPlaces ) , RootURL ) ;
			// Both templates receive the same arguments: {0} the web app name, {1} the value
			// formatted to the metric's display decimal places, and {2} the root URL.
			newAlert.Message = string.Format( message_threshold , WebAppName , SPMetricInfo.GetFormattedValue( newAlert.Value , metricInfo.DisplayDecimalPlaces ) , RootURL ) ;
			// Metric comments, when present, are appended to the message after a blank line; the
			// heading stays unchanged.
			if (!string.IsNullOrEmpty(metricInfo.Comments) )
				newAlert.Message	+= "\n\n" + metricInfo.Comments;

			return newAlert;
		}	//	end: CreateAlert()

		public override bool FindAlertOutliers(
			SPMetricThreshold mt ,
			float threshold )
		{
			// Web applications report no outliers: this override always returns false whatever the
			// threshold.
			return false ;
		}	//	end: FindAlertOutliers()

	}  // end public class SPWebApplication : SPDataObject

	/// <summary>
	/// Pairs a server id with a service type name; SPMonitoredServer keeps a list of these in its
	/// services field.
	/// </summary>
	[Serializable]
	public class SPServerService : SPDataObject
	{
		public int SPServerID = 0 ;
		public string ServiceTypeName = "" ;

		public static SPServerService ReadDataReader( SqlDataReader dataReader )
		{
			// Both columns are cast directly, so a null in either throws.
			return new SPServerService()
			{
				SPServerID = (int) dataReader["SPServerID"] ,
				ServiceTypeName = (string) dataReader["ServiceTypeName"]
			} ;
		}

		//
		// LogLoadInsertParms:
		//
		public override void LogLoadInsertParms( SqlParameter[] parameters , Logger logX )
		{
			// Maps only the two known parameter names. Any other name is logged and given null or
			// an empty string, depending on IsNullable.
			foreach ( SqlParameter prm in parameters ) 
			{
				switch ( prm.ParameterName )
				{
					case "@RETURN_VALUE" :
						break ;          

					case "@SPServerID" :          
						prm.Value = SPServerID ;          
						break ;

					case "@ServiceTypeName" : 
						prm.Value = ServiceTypeName ;
						break ;

					default : 
						logX.Info( "Unknown SQLInput Parameter Name: " + prm.ParameterName ) ;
						if ( prm.IsNullable )
							prm.Value = null ;
						else
							prm.Value = "" ;
						break ;
				} ;

				logX.DebugFormat( "{0} = {1}" , prm.ParameterName , prm.Value ) ;
			}
		}
	}


	/// <summary>
	/// Registration and configuration record for a monitored farm. WFECount, csHasRun,
	/// csIsRunningNow and ServerState are not read by ReadDataReader or written by
	/// LogLoadInsertParms.
	/// </summary>
	[Serializable]
	public class SPMonitoredFarm : SPDataObject
	{
		public int SPFarmID = 0 ;
		public string FarmName = "" ;
		public string FarmNameFriendly = "" ;
		/// <summary>
		/// "localhost" applies only to objects built in code; ReadDataReader always overwrites it
		/// from the TopoServerName column.
		/// </summary>
		public string TopoServerName = "localhost" ;		// topology server
		public DateTime RegisteredDate = MinDateTime() ;
		public DateTime LastChecked = MinDateTime() ;
		public bool Active = true ;
		public string SPProduct = "" ;
		public string SPVersion = "" ;
		public string SPBuild = "" ;
		public DateTime FarmCreationDate = MinDateTime() ;
		public int wmiciid = 0 ;		// wmi cis id
		public int dbciid = 0 ;		// database cis id
		public int webciid = 0 ;		// web cis id

		public string CentralAdminURL = "" ;
		public string ConfigDBName = "" ;
		public bool ConfigDBIsClustered = false ;
		public string ConfigDBPhysicalMachine = "" ;
		public string ConfigDBClusterName = "" ;

		public int WFECount = 0 ;
		public bool csHasRun = false;
		public bool csIsRunningNow = false;
		/// <summary>
		/// Starts as OK; nothing in this class changes it.
		/// </summary>
		public CoreGlobals.MonitoredStateFlags ServerState = CoreGlobals.MonitoredStateFlags.OK ;

		public static SPMonitoredFarm ReadDataReader( SqlDataReader dataReader )
		{
			// The first seven columns and ConfigDBIsClustered are cast directly and throw on null.
			// ConfigDBPhysicalMachine and ConfigDBClusterName fall back to null rather than the
			// empty string a new instance holds, so code reading a loaded farm must allow for null
			// there.
			return new SPMonitoredFarm()
			{
				SPFarmID = (int) dataReader["SPFarmID"] ,
				FarmName = (string) dataReader["FarmName"] ,
				FarmNameFriendly = (string) dataReader["FarmNameFriendly"] ,
				TopoServerName = (string) dataReader["TopoServerName"] ,
				RegisteredDate = (DateTime) dataReader["RegisteredDate"] ,
				LastChecked = (DateTime) dataReader["LastChecked"] ,
				Active = (bool) dataReader["Active"] ,

				SPProduct = getNullableString( dataReader , "SPProduct" , "" ) ,
				SPVersion = getNullableString( dataReader , "SPVersion" , "" ) ,
				SPBuild = getNullableString( dataReader , "SPBuild" , "" ) ,
				FarmCreationDate = getNullableDateTime( dataReader , "FarmCreationDate" , MinDateTime() ) ,

				wmiciid = getNullableInt( dataReader , "wmiciid" , 0 ) ,
				dbciid = getNullableInt( dataReader , "dbciid" , 0 ) ,
				webciid = getNullableInt( dataReader , "webciid" , 0 ) ,

				CentralAdminURL = getNullableString( dataReader , "CentralAdminURL" , "" ) ,
				ConfigDBName = getNullableString( dataReader , "ConfigDBName" , "" ) ,
				ConfigDBIsClustered = (bool) dataReader["ConfigDBIsClustered"] ,
				ConfigDBPhysicalMachine = getNullableString( dataReader , "ConfigDBPhysicalMachine" , null ) ,
				ConfigDBClusterName = getNullableString( dataReader , "ConfigDBClusterName" , null )
			} ;
		}

		//
		// LogLoadInsertParms:
		//
		public override void LogLoadInsertParms( SqlParameter[] parameters , Logger logX )
		{
			// Sends the farm fields by parameter name. The two nullable config fields may carry
			// null straight through from ReadDataReader.
			foreach ( SqlParameter prm in parameters ) 
			{
				switch ( prm.ParameterName )
				{
					case "@RETURN_VALUE" :
						break ;

					case "@SPFarmID" :          
						prm.Value = SPFarmID ;          
						break ;

					case "@FarmName" : 
						prm.Value = FarmName ;
						break ;

					case "@FarmNameFriendly" : 
						prm.Value = FarmNameFriendly ;
						break ;

					case "@TopoServerName" : 
						prm.Value = TopoServerName ;
						break ;

					case "@RegisteredDate" : 
						prm.Value = RegisteredDate ;
						break ;

					case "@LastChecked" : 
						prm.Value = LastChecked ;
						break ;

					case "@Active" : 
						prm.Value = Active ;
						break ;

					case "@SPProduct" : 
						prm.Value = SPProduct ;
						break ;

					case "@SPVersion" : 
						prm.Value = SPVersion ;
						break ;

					case "@SPBuild" : 
						prm.Value = SPBuild ;
						break ;

					case "@FarmCreationDate" : 
						prm.Value = FarmCreationDate ;
						break ;

					case "@wmiciid" : 
						prm.Value = wmiciid ;
						break ;

					case "@dbciid" : 
						prm.Value = dbciid ;
						break ;

					case "@webciid" : 
						prm.Value = webciid ;
						break ;

					case "@CentralAdminURL" : 
						prm.Value = CentralAdminURL ;
						break ;

					case "@ConfigDBName" : 
						prm.Value = ConfigDBName ;
						break ;

					case "@ConfigDBIsClustered" : 
						prm.Value = ConfigDBIsClustered ;
						break ;

					case "@ConfigDBPhysicalMachine" : 
						prm.Value = ConfigDBPhysicalMachine ;
						break ;

					case "@ConfigDBClusterName" : 
						prm.Value = ConfigDBClusterName ;
						break ;

					default : 
						logX.Info( "Unknown SQLInput Parameter Name: " + prm.ParameterName ) ;
						if ( prm.IsNullable )
							prm.Value = null ;
						else
							prm.Value = "" ;
						break;
				} ;
				logX.DebugFormat( "{0} = {1}" , prm.ParameterName , prm.Value ) ;
			}
		}

		public void CheckContentSummaryStats()
		{
			// Only csHasRun depends on the stats query: it becomes true when a row exists and is
			// never reset to false here.
			var farmStats = RepositoryHelper.GetSPFarmStats_bySPFarmID_wMax( this.SPFarmID , 1 ) ;
			if ( farmStats.Count > 0 )
			{
				csHasRun = true ;
			}

			var sgd = new Service.Jobs.GatherSiteData( SPFarmID ) ;
			// Unlike the web application version, the scheduler's answer is taken as is, with no
			// comparison against the last stats collection time.
			csIsRunningNow = Service.ServiceEngine.Instance.Scheduler.IsJobRunning( sgd ) ;
		}	// end: CheckContentSummaryStats()

		//
		// createAlert():
		//
		//		Create an SPAlert object based on information in the metric object
		//		and additional metric meta databse infix.
		//
		public override SPAlert CreateAlert( int SPFarmID , SPMetricThreshold mt , CoreGlobals.MonitoredStateFlags Severity , float value )
		{
			// Names the farm as the alert instance. No WebAppID is set for farm-level alerts.
			SPAlert newAlert = base.CreateAlert( SPFarmID , mt , Severity , value ) ;

			newAlert.Instance = FarmName ;

			// Set the MetricName, Message, and Heading
			SPMetricMetaDataMessage infix = MetricCache.Instance.FindMetricMessage( mt.Metric , 0 ) ;
			SPMetricInfo metricInfo = MetricCache.Instance.FindMetricInfo( mt.Metric ) ;
			newAlert.MetricName = metricInfo.Name ;

			string heading_threshold ;
			string message_threshold ;
			infix.UpdateMessageTemplate( Severity, metricInfo.Type, out heading_threshold , out message_threshold ) ;

			// the order of paramenters shown below need to match those in SPMetricMetaDataMessages.cs for each metric
			newAlert.Heading = string.Format( heading_threshold , FarmName , SPMetricInfo.GetFormattedValue( newAlert.Value , metricInfo.DisplayDecimalPlaces ) , CentralAdminURL ) ;
			// Template arguments are {0} the farm name, {1} the formatted value and {2} the
			// Central Administration URL, in the same positions the web application alerts use.
			newAlert.Message = string.Format( message_threshold , FarmName , SPMetricInfo.GetFormattedValue( newAlert.Value , metricInfo.DisplayDecimalPlaces ) , CentralAdminURL ) ;
			if ( !string.IsNullOrEmpty(metricInfo.Comments) )
			{
				newAlert.Message	+= "\n\n" + metricInfo.Comments;
			}

			return newAlert;
		}	//	end: CreateAlert()

		public override bool FindAlertOutliers(
			SPMetricThreshold mt ,
			float threshold )
		{
			// Farms report no outliers: this override always returns false.
			return false ;
		}	//	end: FindAlertOutliers()

	}

	/// <summary>
	/// Monitored server record. It combines stored role and license flags with discovered hardware
	/// details, and its methods drive alert disabling, discovery and metric-group setup.
	/// </summary>
	[Serializable]
	public class SPMonitoredServer : SPDataObject
	{
		public int SPFarmID = 0 ;
		public int SPServerID = 0 ;
		public string ServerName = "" ;
		public DateTime RegisteredDate = MinDateTime() ;
		public string OperatingSystem = "" ;
		public string Manufacturer = "" ;
		public int PhysicalCPUs = 0 ;
		public int LogicalCPUs = 0 ;
		public bool UsedAsSQLHost = false ;
		public int SQLServerID = 0 ;
		public bool UsedAsWFEHost = false ;
		public string OSVersion = "" ;
		public string ServicePackMajorVersion = "";
		public string ServicePackMinorVersion = "";
		public bool Active = true ;
		public bool UsedAsURL = false ;
		public bool LicenseAllocated = false ;
		public bool DontAutoLicense = false ;
		public bool UsedAsDedicatedMailServer = false ;
		public bool UsedAsMailServer = false ;
		public bool UsedAsSPServer = false ;
		public bool ManuallyAdded = false ;
		public bool IsSQLClusterMain = false ;
		public bool IsSQLClusterNode = false ;
		public string SQLClusterName = null ;
		/// <summary>
		/// SharePointGUID is neither read from the data reader nor sent as a parameter in this
		/// class.
		/// </summary>
		public System.Guid SharePointGUID = System.Guid.Empty ;

		/// <summary>
		/// Stays null unless a caller fills it; SetupMetricGroups treats null and empty the same
		/// way.
		/// </summary>
		public List<SPServerService> services = null ;

		/// <summary>
		/// A server counts as new for 360 hours (15 days) after RegisteredDate, measured against
		/// UtcNow, so RegisteredDate is expected in UTC. For example, a server registered 240 hours
		/// ago is new.
		/// </summary>
		public bool IsNewServer
		{
			get
			{
				TimeSpan ts = DateTime.UtcNow.Subtract( RegisteredDate ) ;
				return ( ts.TotalHours < 360 ) ;
			}
		}

		// Some "policy"...should be in a separate class sometime maybe
		// but...eh.

		public bool HasActiveLicense
		{
			// The checks return true at the first match: allocated license, new server, dedicated
			// mail server, then URL use. DontAutoLicense is not consulted. For example, a server
			// registered 480 hours ago with all four flags false has no active license.
			get
			{
				if ( LicenseAllocated )
					return true ;

				// If we're new, give the license for the full 360 hours.

				if ( IsNewServer )
					return true ;

				if ( UsedAsDedicatedMailServer )
					return true ;

				if ( UsedAsURL )
					return true ;

				return false ;
			}
		}

		public static SPMonitoredServer ReadDataReader( SqlDataReader dataReader )
		{
			// Every column except SQLClusterName is cast directly, so a null anywhere else throws;
			// SQLClusterName falls back to null.
			return new SPMonitoredServer()
			{
				SPFarmID = (int) dataReader["SPFarmID"] ,
				SPServerID = (int) dataReader["SPServerID"] ,
				ServerName = (string) dataReader["ServerName"] ,
				RegisteredDate = (DateTime) dataReader["RegisteredDate"] ,
				OperatingSystem = (string) dataReader["OperatingSystem"] ,
				Manufacturer = (string) dataReader["Manufacturer"] ,
				PhysicalCPUs = (int) dataReader["PhysicalCPUs"] ,
				LogicalCPUs = (int) dataReader["LogicalCPUs"] ,
				UsedAsSQLHost = (bool) dataReader["UsedAsSQLHost"] ,
				SQLServerID = (int) dataReader["SQLServerID"] ,
				UsedAsWFEHost = (bool) dataReader["UsedAsWFEHost"] ,
				OSVersion = (string) dataReader["OSVersion"] ,
				ServicePackMajorVersion = (string) dataReader["ServicePackMajorVersion"] ,
				ServicePackMinorVersion = (string) dataReader["ServicePackMinorVersion"] ,
				Active = (bool) dataReader["Active"] ,
				UsedAsURL = (bool) dataReader["UsedAsURL"] ,
				LicenseAllocated = (bool) dataReader["LicenseAllocated"] ,
				DontAutoLicense = (bool) dataReader["DontAutoLicense"] ,
				UsedAsDedicatedMailServer = (bool) dataReader["UsedAsDedicatedMailServer"] ,
				UsedAsMailServer = (bool) dataReader["UsedAsMailServer"] ,
				UsedAsSPServer = (bool) dataReader["UsedAsSPServer"] ,
				ManuallyAdded = (bool) dataReader["ManuallyAdded"] ,
				IsSQLClusterMain = (bool) dataReader["IsSQLClusterMain"] ,
				IsSQLClusterNode = (bool) dataReader["IsSQLClusterNode"] ,
				SQLClusterName = getNullableString( dataReader , "SQLClusterName" , null )
			} ;
		}

		//
		// LogLoadInsertParms:
		//
		public override void LogLoadInsertParms( SqlParameter[] parameters , Logger logX )
		{
			// A null OperatingSystem becomes an empty string before mapping, so that parameter
			// never receives null; the other string fields are passed as they are.
			if ( OperatingSystem == null )
				OperatingSystem = "" ;

			foreach ( SqlParameter prm in parameters ) 
			{
				switch ( prm.ParameterName )
				{
					case "@RETURN_VALUE" :
						break ;

					case "@SPFarmID" :          
						prm.Value = SPFarmID ;          
						break ;

					case "@SPServerID" : 
						prm.Value = SPServerID ;
						break ;

					case "@ServerName" : 
						prm.Value = ServerName ;
						break ;

					case "@RegisteredDate" : 
						prm.Value = RegisteredDate ;
						break ;

					case "@OperatingSystem" : 
						prm.Value = OperatingSystem ;
						break ;

					case "@Manufacturer" : 
						prm.Value = Manufacturer ;
						break ;

					case "@PhysicalCPUs" : 
						prm.Value = PhysicalCPUs ;
						break ;

					case "@LogicalCPUs" : 
						prm.Value = LogicalCPUs ;
						break ;

					case "@UsedAsSQLHost" : 
						prm.Value = UsedAsSQLHost ;
						break ;

					case "@SQLServerID" : 
						prm.Value = SQLServerID ;
						break ;

					case "@UsedAsWFEHost" : 
						prm.Value = UsedAsWFEHost ;
						break ;

					case "@OSVersion" : 
						prm.Value = OSVersion ;
						break ;

					case "@ServicePackMajorVersion" : 
						prm.Value = ServicePackMajorVersion ;
						break;

					case "@ServicePackMinorVersion" : 
						prm.Value = ServicePackMinorVersion ;
						break;

					case "@Active" : 
						prm.Value = Active ;
						break ;

					case "@UsedAsURL" : 
						prm.Value = UsedAsURL ;
						break ;

					// Finding this name aborts the whole mapping with an exception, so no stored
					// procedure may list it. The license state is computed by HasActiveLicense
					// instead.
					case "@HasActiveLicense" :
						throw new Exception( "HasActiveLicense is obsolete and should be removed from stored procedure parameters" ) ;

					case "@LicenseAllocated" : 
						prm.Value = LicenseAllocated ;
						break ;

					case "@DontAutoLicense" : 
						prm.Value = DontAutoLicense ;
						break ;

					case "@UsedAsDedicatedMailServer" : 
						prm.Value = UsedAsDedicatedMailServer ;
						break ;

					case "@UsedAsMailServer" : 
						prm.Value = UsedAsMailServer ;
						break ;

					case "@UsedAsSPServer" : 
						prm.Value = UsedAsSPServer ;
						break ;

					case "@ManuallyAdded" : 
						prm.Value = ManuallyAdded ;
						break ;

					case "@IsSQLClusterMain" : 
						prm.Value = IsSQLClusterMain ;
						break ;

					case "@IsSQLClusterNode" : 
						prm.Value = IsSQLClusterNode ;
						break ;

					case "@SQLClusterName" : 
						prm.Value = SQLClusterName ;
						break ;

					default : 
						logX.Info( "Unknown SQLInput Parameter Name: " + prm.ParameterName ) ;
						if ( prm.IsNullable )
							prm.Value = null ;
						else
							prm.Value = "" ;
						break ;
				} ;

				logX.DebugFormat( "{0} = {1}" , prm.ParameterName , prm.Value ) ;
			}
		}

		public void CreateDisabledAlerts()
		{
			// Convenience overload: the message names this server, and Server Unavailable alerts
			// are disabled too.
			CreateDisabledAlerts( string.Format( "Monitoring of this metric has been disabled because the monitoring of the server {0} has been disabled." , ServerName ) , true ) ;
		}

		/// <summary>
		/// Does nothing while the server is Active. Otherwise it walks the server's current alerts
		/// and, for each one still active, records a disabled copy carrying inputMessage. Metric
		/// 31000 is skipped unless disableServerUnavailable is true.
		/// </summary>
		public void CreateDisabledAlerts( string inputMessage , bool disableServerUnavailable )
		{
			// If we aren't active, clear out all alerts for this server.

			if ( !Active )
			{
				// A single SPAlert is reused for every disabled entry. The time, server, farm and
				// zero value are set once; metric, instance, page and heading are overwritten on
				// each pass before it is saved.
				SPAlert alert = new SPAlert() ;

				alert.UTCOccurrenceDateTime = DateTime.UtcNow ;
				alert.SPServerID = SPServerID ;
				alert.SPFarmID = SPFarmID ;
				alert.Value = 0 ;

				var alertList = RepositoryHelper.GetCurrentSPAlerts_byServer( SPServerID ) ;
				foreach ( SPAlert curAlert in alertList )
				{
					// Only disable alerts that are not disabled.

					if ( curAlert.Active )
					{
						// Only disable Server Unavailable alerts if parameter says to.

						if ( curAlert.Metric != 31000 || disableServerUnavailable )
						{
							alert.Metric = curAlert.Metric ;
							alert.Instance = curAlert.Instance ;
							alert.SPMonitoredPageID = curAlert.SPMonitoredPageID ;

							// The heading is the metric's display name from MetricCache, not the
							// heading text of the original alert.
							alert.Heading = MetricCache.Instance.FindMetricInfo( curAlert.Metric ).Name ;

							alert.Message = inputMessage ;
							RepositoryHelper.AddSPAlert_setDisabled( alert ) ;
						}
					}
				}
			}	// if not active
		}	// end: CreateDisabledAlerts()


		/// <summary>
		/// Queries the server through the gatherer using the given credentials. On failure it
		/// throws before changing any field. On success it copies the hardware, OS and role details
		/// into this object but does not save them.
		/// </summary>
		public void DiscoverServerConfiguration( AuthToken wmiCredentials )
		{
			var sharePointComputer = SharePoint.Gatherer.GetComputerData( ServerName , false , wmiCredentials ) ;

			if ( sharePointComputer.gatherFailed )
			{
				throw new Exception( "Failed to connect to server " + ServerName + " to gather configuration: " + sharePointComputer.errorMessage ) ;
			}

			PhysicalCPUs = sharePointComputer.numberOfPhysicalProcessors ;
			LogicalCPUs = sharePointComputer.numberOfLogicalProcessors ;
			OperatingSystem = sharePointComputer.operatingSystem ;
			Manufacturer = sharePointComputer.manufacturer ;
			OSVersion = sharePointComputer.version ;
			ServicePackMajorVersion = sharePointComputer.servicePackMajorVersion ;
			ServicePackMinorVersion = sharePointComputer.servicePackMinorVersion ;
			UsedAsMailServer = sharePointComputer.hostsEMailServer ;
			UsedAsSPServer = sharePointComputer.hostsSPServer ;

			// The SQL-host flag is refreshed from discovery only for manually added servers;
			// UsedAsWFEHost is never changed here.
			if( ManuallyAdded )
				UsedAsSQLHost = sharePointComputer.hostsSQLServer;
		}	// end: DiscoverServerConfiguration()

		/// <summary>
		/// Registers metric groups for this server. Groups 5, 7, 9 and 10 are always added; the
		/// rest depend on UsedAsSQLHost, UsedAsWFEHost and services. Set those flags and the list
		/// first, for example through DiscoverServerConfiguration. A SQL-only server with no
		/// services gets 5, 7, 9, 10, 12 and 28.
		/// </summary>
		public void SetupMetricGroups()
		{
			// Add group 5, Windows
			RepositoryHelper.AddSPMetricGroupServer( SPServerID , 5 ) ;

			// Add group 7, Memory
			RepositoryHelper.AddSPMetricGroupServer( SPServerID , 7 ) ;

			// Add group 9, Network
			RepositoryHelper.AddSPMetricGroupServer( SPServerID , 9 ) ;

			// Group 10 is added unconditionally, like the three groups above it.
			RepositoryHelper.AddSPMetricGroupServer( SPServerID , 10 ) ;

			// Add SQL only metric groups if necessary
			if( UsedAsSQLHost )
			{
				RepositoryHelper.AddSPMetricGroupServer( SPServerID , 12 ) ; // Group 12, SQL Activity
				RepositoryHelper.AddSPMetricGroupServer( SPServerID , 28 ) ; // Group 28, SQL Data Files
			}

			// Add WFE only metric groups if necessary
			if( UsedAsWFEHost )
			{
				RepositoryHelper.AddSPMetricGroupServer( SPServerID , 8 ) ; // Group 8, IIS Sites
				RepositoryHelper.AddSPMetricGroupServer( SPServerID , 13 ) ; // Group 13, Web Part Operations
				RepositoryHelper.AddSPMetricGroupServer( SPServerID , 14 ) ; // Group 14, Sandbox Requests
				RepositoryHelper.AddSPMetricGroupServer( SPServerID , 15 ) ; // Group 15, App Pools
				RepositoryHelper.AddSPMetricGroupServer( SPServerID , 16 ) ; // Group 16, SPUsage Executable
				RepositoryHelper.AddSPMetricGroupServer( SPServerID , 29 ) ; // Group 29, Search
			}

			// Add service metric groups if necessary
			if( null != services && services.Count > 0 )
			{
				// Added only when the services list is non-null and has at least one entry.
				RepositoryHelper.AddSPMetricGroupServer( SPServerID , 27 ) ; // Group 27, Service Monitoring
			}
		}	// end: SetupMetricGroups()
	}	// end public class SPMonitoredServer : SPDataObject
}
