using System;
using System.Data.SqlClient;
using System.Data;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Objects;
using BBS.TracerX;
using Microsoft.ApplicationBlocks.Data;

namespace Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers
{
	public static partial class RepositoryHelper
	{

		#region Grooming Methods

		// Purge stale SPAlert records.
		public static int GroomSPAlerts( DateTime UTCOccurrenceDateTime )
		{
		
			using ( logX.DebugCall() )
			{
				// The SPAlert object only carries the cutoff date into the stored procedure's
				// parameters. Nothing is inserted.
				SPAlert configuration = new SPAlert();
				configuration.UTCOccurrenceDateTime = UTCOccurrenceDateTime;
				return RunStandardInsert( "p_GroomSPAlerts", configuration );
			}
			
		}   // GroomSPAlerts()
		
		// Reorganize execute the online reorganize Index on SharePoint Repository tables.
		public static void ReOrgSPIndexes()
		{

			using ( logX.DebugCall() )
			{
				// The reorganize uses half of the fragmentation timeout as its command timeout.
				// For example, a timeout of 3600 seconds gives 1800 seconds here. The result set
				// is discarded.
				GetSPDataObjectList( "p_ReOrgSPIndexes", null, null, CoreGlobals.CollectionService_DBFragmentationTimeout / 2 );
			}

		}   // ReOrgSPIndexes()


		// Purge stale SPFarmStats records.
		public static int GroomSPFarmStats( DateTime UTCCollectionDateTime )
		{
		
			using ( logX.DebugCall() )
			{                            
				// The object only carries the cutoff date into the stored procedure's parameters,
				// and the procedure decides which rows count as stale.
				SPFarmStats configuration = new SPFarmStats();
				configuration.UTCCollectionDateTime = UTCCollectionDateTime;
				return RunStandardInsert( "p_GroomSPFarmStats", configuration );
			}
			
		}   // GroomSPFarmStats()
		
		// Purge stale SPWebAppStats records.
		public static int GroomSPWebAppStats( DateTime UTCCollectionDateTime )
		{

			using ( logX.DebugCall() )
			{                            
				SPWebAppStats configuration = new SPWebAppStats();
				configuration.UTCCollectionDateTime = UTCCollectionDateTime;
				return RunStandardInsert( "p_GroomSPWebAppStats", configuration );
			}
			
		}   // GroomSPWebAppStats()
		
		// Purge stale SPWebApplication records.
		public static int GroomSPWebApplications( DateTime DeletedWhen )
		{
		    
			using ( logX.DebugCall() )
			{                            
				// Deleted items are purged by their DeletedWhen value and not by a collection
				// time.
				SPWebApplication configuration = new SPWebApplication();
				configuration.DeletedWhen = DeletedWhen;
				return RunStandardInsert( "p_GroomSPWebApplications", configuration );
			}
			
		}   // GroomSPWebApplications()
		
		// Purge stale SPWebAppCDBStats records.
		public static int GroomSPWebAppCDBStats( DateTime UTCCollectionDateTime )
		{

			using ( logX.DebugCall() )
			{                            
				SPWebAppCDBStats configuration = new SPWebAppCDBStats();
				configuration.UTCCollectionDateTime = UTCCollectionDateTime;
				return RunStandardInsert( "p_GroomSPWebAppCDBStats", configuration );
			}
			
		}   // GroomSPWebAppCDBStats()
		
		// Purge stale SPSiteCollectionStats records.
		public static int GroomSPSiteCollectionStats( DateTime UTCCollectionDateTime )
		{

			using ( logX.DebugCall() )
			{                            
				SPSiteCollectionStats configuration = new SPSiteCollectionStats();
				configuration.UTCCollectionDateTime = UTCCollectionDateTime;
				return RunStandardInsert( "p_GroomSPSiteCollectionStats", configuration );
			}
			
		}   // GroomSPSiteCollectionStats()
		
		// Purge stale SPSiteCollection records.
		public static int GroomSPSiteCollection( DateTime DeletedWhen )
		{
		    
			using ( logX.DebugCall() )
			{                            
				SPSiteCollection configuration = new SPSiteCollection();
				configuration.DeletedWhen = DeletedWhen;
				return RunStandardInsert( "p_GroomSPSiteCollection", configuration );
			}
			
		}   // GroomSPSiteCollection()
		
		// Purge stale SPSiteStats records.
		public static int GroomSPSiteStats( DateTime UTCCollectionDateTime )
		{

			using ( logX.DebugCall() )
			{                            
				SPSiteStatistic configuration = new SPSiteStatistic();
				configuration.UTCCollectionDateTime = UTCCollectionDateTime;
				return RunStandardInsert( "p_GroomSPSiteStats", configuration );
			}
			
		}   // GroomSPSiteStats()
		
		// Purge stale SPSite records.
		public static int GroomSPSites( DateTime DeletedWhen )
		{

			using ( logX.DebugCall() )
			{                            
				SPSite configuration = new SPSite();
				configuration.DeletedWhen = DeletedWhen;
				return RunStandardInsert( "p_GroomSPSites", configuration );
			}
			
		}   // GroomSPSites()
		
		// Purge stale SPList records.
		public static int GroomSPList( DateTime DeletedWhen )
		{

			using ( logX.DebugCall() )
			{                            
				SPList configuration = new SPList();
				configuration.DeletedWhen = DeletedWhen;
				return RunStandardInsert( "p_GroomSPList", configuration );
			}
			
		}   // GroomSPList()
		
		// Purge stale SPSQLInstanceStats records.
		public static int GroomSPSQLInstance( DateTime UTCCollectionDateTime )
		{

			using ( logX.DebugCall() )
			{                            
				SPSQLInstance configuration = new SPSQLInstance();
				configuration.UTCCollectionDateTime = UTCCollectionDateTime;
				return RunStandardInsert( "p_GroomSPSQLInstance", configuration );
			}
			
		} // GroomSPSQLInstance()

		#endregion

		#region UPDATE Methods

		// The SPMonitoredFarm update method requires at least the SPFarmID field.
		public static void UpdateSPMonitoredFarm( SPMonitoredFarm configuration )
		{

			using ( logX.DebugCall() )
			{                            
				// The update goes through the same parameter-loading path as the inserts, so every
				// field of configuration is sent to the procedure, not only SPFarmID.
				RunStandardInsert( "p_UpdateSPMonitoredFarm", configuration );
			}
			
		}   // UpdateSPMonitoredFarm()


		// Update the GatherFragmentation value in SPSQLInstanceDBs.
		public static void UpdateSPSQLInstanceDB_setGatherFragmentation( SPSQLInstanceDB configuration )
		{
			using ( logX.DebugCall() )
			{
				RunStandardInsert( "p_UpdateSPSQLInstanceDB_setGatherFragmentation", configuration );
			}
		}

		#endregion

		#region Add Methods

		// Executes the passed in stored procedure in a transaction and hands the first row of its result set to rsMapper.
		// Calls logX to log the input and output, so the caller should use logX.DebugCall.
		public static void AddSPDataObject( SPDataObject configuration,
											string storedProcedureName,
											InputParamsMapper inputMapper,
											ResultSetMapper rsMapper )
		{

			using ( logX.DebugCall() )
			{
				// An empty name is rejected here as well as null. Both cases raise
				// ArgumentNullException.
				if ( storedProcedureName == null || storedProcedureName.Length == 0 )
				{
					throw new ArgumentNullException( "storedProcedureName" );
				}

				// The true argument asks the cache for the @RETURN_VALUE parameter as well, so it
				// sits at index 0 and the stored procedure's own parameters start at index 1. Any
				// code that sets parameters by position must count from 1.
				System.Data.SqlClient.SqlParameter[] paramArray = Microsoft.ApplicationBlocks.Data.SqlHelperParameterCache.GetSpParameterSet(CoreGlobals.RepositoryConnectionString, storedProcedureName, true);
				// When configuration is null, the object does not load any values into the
				// parameters. Only the inputMapper can set them in that case.
				if (configuration != null)
					configuration.LogLoadInsertParms(paramArray, logIO);

				// The inputMapper runs after the object has loaded its values, so anything it sets
				// overrides what the object put in the same slot.
				if (inputMapper != null)
				{
					inputMapper(paramArray, logX);
				}

				{
					SqlTransaction myTran = null;
					try
					{
						using (SqlConnection myConnection = new SqlConnection(CoreGlobals.RepositoryConnectionString))
						{
							myConnection.Open();
							myTran = myConnection.BeginTransaction();
							// CommandTimeout is a static setting on SqlHelper, so setting it here
							// also changes the timeout for every other SqlHelper call in the
							// process. That is why it is assigned again on each call, just before
							// the command runs.
							Microsoft.ApplicationBlocks.Data.SqlHelper.CommandTimeout = CoreGlobals.CollectionService_SqlCommandTimeout;
							using (SqlDataReader dataReader = Microsoft.ApplicationBlocks.Data.SqlHelper.ExecuteReader(myTran, CommandType.StoredProcedure,
															  storedProcedureName, paramArray))
							{
								// Only the first row of the result set is read, and any further
								// rows are ignored. If the procedure returns no rows, rsMapper is
								// not called and the caller's object keeps the values it had
								// before the insert.
								if (dataReader.Read() && rsMapper != null)
								{
									rsMapper(dataReader, configuration);
								}

							}


							// The commit comes after the using block on purpose. The reader must
							// be closed first, because the connection cannot run the commit while
							// an open reader is still using it.
							myTran.Commit();
						}
					}
					catch (Exception e)
					{
						logX.WarnFormat("Caught Exception.  Rolling back transaction and re-throwing.  Message = {0}\nStack Trace = {1}", e.Message, e.StackTrace);
						if (myTran != null)
						{
							// A failure during rollback is swallowed, so that the exception
							// rethrown below is the one from the insert and not the one from the
							// rollback.
							try
							{
								myTran.Rollback();
							}
							catch (Exception) { }
						}
						// A bare throw keeps the original stack trace intact.
						throw;
					}
					finally
					{
						// Dispose runs on both the success path and the failure path. Its own
						// exceptions are ignored so that they cannot replace an exception that is
						// already propagating.
						if (myTran != null)
						{
							try
							{
								myTran.Dispose();
							}
							catch(Exception ) { }
						}
					}

				}
			}
				
		}   // AddSPDataObject() with InputMapper


		// Inserts a SPPageDetailStats record and stuffs the SPDetailsStatsID in the object.
		public static void InsertPageDetailStats( SPPageDetailStats configuration )
		{
			using ( logX.DebugCall() )
			{
				// SPDetailStatsID is read from the first result row and written into the captured
				// configuration.
				ResultSetMapper rsMapper = delegate( SqlDataReader dataReader, SPDataObject obj )
				{
					configuration.SPDetailStatsID = (int)dataReader["SPDetailStatsID"];
					logX.DebugFormat( "After Insert: SPDetailStatsID = {0}", configuration.SPDetailStatsID );
				};

				AddSPDataObject( configuration, "p_InsertPageDetailStats", null, rsMapper );
			}
		}   // InsertPageDetailStats


		// Inserts a new SPMonitoredFarm and returns the primary key (SPFarmID) in the returned configuration object.
		public static SPMonitoredFarm AddSPMonitoredFarm( SPMonitoredFarm configuration )
		{
			using ( logX.DebugCall() )
			{            
				ResultSetMapper rsMapper = delegate( SqlDataReader dataReader, SPDataObject obj ) 
											{
												// A direct cast is used, so a NULL or a non-int
												// SPFarmID in the result throws inside the
												// transaction and the insert is rolled back.
												configuration.SPFarmID = (int)dataReader["SPFarmID"];
												logX.DebugFormat("After Insert: SPFarmID = {0}", configuration.SPFarmID);
											};
                
				AddSPDataObject( configuration, AddMonitoredFarm_StoredProcedure, null, rsMapper );
                
				return configuration;
			}
		}   // AddSPMonitoredFarm()


		// Inserts a new SPCustomReport and returns the table data in the returned configuration object.
		public static SPCustomReport AddSPCustomReport( SPCustomReport configuration )
		{

			using ( logX.DebugCall() )
			{            
				ResultSetMapper rsMapper = delegate( SqlDataReader dataReader, SPDataObject obj ) 
											{
												// This replaces the captured local with a new object
												// built from the row. As a result the method returns
												// that new object, not the instance the caller
												// passed in. If no row comes back, the caller's
												// original instance is returned.
												configuration = SPCustomReport.ReadDataReader( dataReader );
												logX.DebugFormat( "After Insert: ReportID = {0}", configuration.ReportID );
												logX.DebugFormat( "After Insert: CreatedDateTime = {0}", configuration.CreatedDateTime );
											};
                
				AddSPDataObject( configuration, "p_AddSPCustomReport", null, rsMapper );
                
				return configuration;
			}
		}   // AddSPCustomReport()
		
		
		// Inserts a new SPCustomReportMetric and returns the configuration object.
		// Not clear why we're returning the configuration object since it doesn't get modified
		// by the stored procedure.
		public static SPCustomReportMetric AddSPCustomReportMetric( SPCustomReportMetric configuration )
		{

			using ( logX.DebugCall() )
			{
				// No result set mapper is given, so any rows the procedure returns are ignored and
				// configuration is returned exactly as it was passed in.
				AddSPDataObject( configuration, "p_AddSPCustomReportMetric", null, null );

				return configuration;
			}
		}   // AddSPCustomReportMetric()	
		

		// Inserts a new SPCustomReport and returns the table data in the returned configuration object.
		public static SPCustomReport AddSPBuiltinReport( SPCustomReport configuration )
		{

			using ( logX.DebugCall() )
			{            
				ResultSetMapper rsMapper = delegate( SqlDataReader dataReader, SPDataObject obj ) 
											{
												// This replaces the captured local with a new object
												// read from the row. The caller receives that object
												// and not its own instance, unless no row is
												// returned.
												configuration = SPCustomReport.ReadDataReader( dataReader );
												logX.DebugFormat( "After Insert: ReportID = {0}", configuration.ReportID );
												logX.DebugFormat( "After Insert: CreatedDateTime = {0}", configuration.CreatedDateTime );
											};
                
				AddSPDataObject( configuration, "p_AddSPBuiltinReport", null, rsMapper );
                
				return configuration;
			}
		}   // AddSPBuiltinReport()
		
		
		// Inserts a new SPCustomReportMetric and returns the configuration object.
		// Not clear why we're returning the configuration object since it doesn't get modified
		// by the stored procedure.
		public static SPCustomReportMetric AddSPBuiltinReportMetric( SPCustomReportMetric configuration )
		{

			using ( logX.DebugCall() )
			{
				AddSPDataObject( configuration, "p_AddSPBuiltinReportMetric", null, null );

				return configuration;
			}
		}   // AddSPBuiltinReportMetric()	
		
		
		// Inserts a new SPMonitoredServer and returns the table data in the returned configuration object.
		public static SPMonitoredServer AddSPMonitoredServer( SPMonitoredServer configuration )
		{

			using ( logX.DebugCall() )
			{            
				ResultSetMapper rsMapper = delegate( SqlDataReader dataReader, SPDataObject obj ) 
											{
												// A direct cast is used, so a NULL or a value of
												// another type in this column throws. The throw
												// happens inside the transaction, which is then
												// rolled back.
												configuration.SPServerID = (int)dataReader["SPServerID"];
												configuration.RegisteredDate = (DateTime)dataReader["RegisteredDate"];
												logX.DebugFormat( "After Insert: SPServerID = {0}", configuration.SPServerID );
												logX.DebugFormat( "After Insert: RegisteredDate = {0}", configuration.RegisteredDate );
											};
                
				AddSPDataObject( configuration, AddMonitoredServer_StoredProcedure, null, rsMapper );

				// This call runs after the insert transaction has already committed, so it is not
				// part of that transaction. If it fails, the server row remains in the repository.
				// It relies on SPServerID having been filled by rsMapper above.
				AddSPMetricGroupServer( configuration.SPServerID, 1 );
                
				return configuration;
			}
		}   // AddSPMonitoredServer()


		// Inserts a new SPSQLInstance and returns the table data in the returned configuration object.
		public static SPSQLInstance AddSPSQLInstance( SPSQLInstance configuration )
		{
		    
			using ( logX.DebugCall() )
			{            
				ResultSetMapper rsMapper = delegate( SqlDataReader dataReader, SPDataObject obj ) 
											{
												// This replaces the captured local with a new object
												// read from the row, so the value returned is the
												// database's copy of the inserted row.
												configuration = (SPSQLInstance) SPSQLInstance.ReadDataReader(dataReader);
											};
                
				AddSPDataObject( configuration, "p_AddSPSQLInstance", null, rsMapper );
                
				return configuration;
			}

		}   // AddSPSQLInstance()


		// Inserts a new SPSQLInstanceDB and returns the table data in the returned configuration object.
		public static SPSQLInstanceDB AddSPSQLInstanceDB( SPSQLInstanceDB configuration )
		{
		    
			using ( logX.DebugCall() )
			{            
				ResultSetMapper rsMapper = delegate( SqlDataReader dataReader, SPDataObject obj ) 
											{
												// This replaces the captured local with a new object
												// read from the row, so the value returned is the
												// database's copy of the inserted row.
												configuration = (SPSQLInstanceDB) SPSQLInstanceDB.ReadDataReader(dataReader);
											};
                
				AddSPDataObject( configuration, "p_AddSPSQLInstanceDB", null, rsMapper );
                
				return configuration;
			}

		}   // AddSPSQLInstanceDB()
		

		// Inserts a new SPSQLInstanceDBFile and returns the configuration object.
		// Not clear why we're returning the configuration object since it doesn't get modified
		// by the stored procedure.
		public static SPSQLInstanceDBFile AddSPSQLInstanceDBFile( SPSQLInstanceDBFile configuration )
		{
		    
			using ( logX.DebugCall() )
			{            
				AddSPDataObject( configuration, "p_AddSPSQLDatabaseFile", null, null );
                
				return configuration;
			}

		}   // AddSPSQLInstanceDBFile()
		
		
		// Inserts a new SPWebApplication and returns the primary key (WebAppID) in the returned configuration object.
		public static SPWebApplication AddSPWebApplication( SPWebApplication configuration )
		{

			using ( logX.DebugCall() )
			{           
				ResultSetMapper rsMapper = delegate( SqlDataReader dataReader, SPDataObject obj ) 
											{
												// WebAppID comes back as a string, not an int key. A
												// NULL in this column throws an exception here.
												configuration.WebAppID = (string)dataReader[ "WebAppID" ];
												logX.DebugFormat( "After Insert: WebAppID = {0}", configuration.WebAppID );
											};
                
				AddSPDataObject( configuration, AddSPWebApplication_StoredProcedure, null, rsMapper );
                
				return configuration;
			}

		}   // AddSPWebApplication()	

		// It inserts a new SP Web App if the app doesn't exist.  It does not update any fields in database.
		public static SPWebApplication AddSPWebApplication_NoUpdate( SPWebApplication configuration )
		{
			using ( logX.DebugCall() )
			{           
				ResultSetMapper rsMapper = delegate( SqlDataReader dataReader, SPDataObject obj ) 
											{
												// The WebAppID is read back even when the row
												// already existed, so the caller always ends up
												// holding the stored key.
												configuration.WebAppID = (string)dataReader[ "WebAppID" ];
												logX.DebugFormat( "After Insert: WebAppID = {0}", configuration.WebAppID );
											};
                
				AddSPDataObject( configuration, "p_AddSPWebApplication_NoUpdate", null, rsMapper );
                
				return configuration;
			}

		}   // AddSPWebApplication_NoUpdate()
		
		// Inserts a new SPWebApplication and returns the primary key (WebAppID) in the returned configuration object.
		public static SPWebApplication AddSPWebApplication_byFarmName( SPWebApplication configuration, string farmName )
       	{

			using ( logX.DebugCall() )
			{
				InputParamsMapper inputMapper = delegate( SqlParameter[] parameters, BBS.TracerX.Logger log ) 
												{
													logX.DebugFormat("FarmName = {0}", farmName);
													logX.DebugFormat("WebAppID = {0}", configuration.WebAppID);
													logX.DebugFormat("WebAppName = {0}", configuration.WebAppName);
													logX.DebugFormat("IsDeleted = {0}", configuration.IsDeleted);

													// These positions must match the parameter order of
													// the stored procedure, counting @RETURN_VALUE as
													// index 0. For example, farmName goes into the first
													// declared parameter at index 1, and IsDeleted goes
													// into the twelfth declared parameter at index 12.
													parameters[1].Value = farmName;
													parameters[2].Value = configuration.WebAppID;
													parameters[3].Value = configuration.WebAppName; ;
													parameters[12].Value = configuration.IsDeleted;
												};

				ResultSetMapper rsMapper = delegate( SqlDataReader dataReader, SPDataObject obj ) 
											{
												configuration.WebAppID = (string)dataReader[ "WebAppID" ];
												// SPFarmID is resolved from farmName by the
												// procedure and copied back to the caller through
												// the captured configuration.
												configuration.SPFarmID = (int) dataReader[ "SPFarmID" ];
                   						
												logX.DebugFormat("After Insert: WebAppID = {0}", configuration.WebAppID);
												logX.DebugFormat("After Insert: SPFarmID = {0}", configuration.SPFarmID);
											};
                
				// A null configuration is passed so that the object loads nothing into the
				// parameters. Only the four values set by inputMapper are filled, and rsMapper
				// writes into the captured configuration, not into its obj argument.
				AddSPDataObject( null, AddSPWebApplication_byFarmName_StoredProcedure, inputMapper, rsMapper );
                
				return configuration;
			}

        }   // AddSPWebApplication_byFarmName()

        
		// Inserts a new SPSite and returns the primary key (SPSiteID) in the returned configuration object.
		public static SPSite AddSPSite( SPSite configuration )
		{
		    
			using ( logX.DebugCall() )
			{            
				ResultSetMapper rsMapper = delegate( SqlDataReader dataReader, SPDataObject obj ) 
											{
												configuration.SPSiteID = (int)dataReader[ "SPSiteID" ];
												logX.DebugFormat( "After Insert: SPSiteID = {0}", configuration.SPSiteID );
											};
                
				AddSPDataObject( configuration, AddSPSite_StoredProcedure, null, rsMapper );
                
				return configuration;
			}
		}   // AddSPSite()
		
		
		// Inserts a new SPList and returns the primary key (ListID) in the returned configuration object.
		public static SPList AddSPList( SPList configuration )
		{
		    
			using ( logX.DebugCall() )
			{            
				ResultSetMapper rsMapper = delegate( SqlDataReader dataReader, SPDataObject obj ) 
											{
												configuration.SPListID = (int)dataReader[ "SPListID" ];
												logX.DebugFormat( "After Insert: SPListID = {0}", configuration.SPListID );
											};
                
				AddSPDataObject( configuration, "p_AddSPList", null, rsMapper );
                
				return configuration;
			}
		}   // AddSPList()
		
		
		// Inserts a new SPListDocumentProfile.
		public static void AddSPListDocumentProfile( SPListDocumentProfile configuration )
		{

			using ( logX.DebugCall() )
			{
				AddSPDataObject( configuration, "p_AddSPListDocumentProfile", null, null );
			}
		}   // AddSPListDocumentProfile()
		
		
		// Inserts a new SPSiteCollection and returns the primary key (SCID) in the returned configuration object.
		public static SPSiteCollection AddSPSiteCollection( SPSiteCollection configuration )
		{
		    
			using ( logX.DebugCall() )
			{            
				ResultSetMapper rsMapper = delegate( SqlDataReader dataReader, SPDataObject obj ) 
											{
												configuration.SCID = (int)dataReader[ "SCID" ];
												logX.DebugFormat( "After Insert: SCID = {0}", configuration.SCID );
											};
                
				AddSPDataObject( configuration, "p_AddSPSiteCollection", null, rsMapper );
                
				return configuration;
			}
		}   // AddSPSiteCollection()


		// Inserts a new SPSiteCollection and returns the primary key (SCID) in the returned configuration object.
		public static SPSiteCollection AddSPSiteCollection_NoUpdate( SPSiteCollection configuration )
		{

			using ( logX.DebugCall() )
			{            
				ResultSetMapper rsMapper = delegate( SqlDataReader dataReader, SPDataObject obj ) 
				{
					configuration.SCID = (int)dataReader[ "SCID" ];
					logX.DebugFormat( "After Insert: SCID = {0}", configuration.SCID );
				};

				AddSPDataObject( configuration, "p_AddSPSiteCollection_NoUpdate", null, rsMapper );

				return configuration;
			}
		}   // AddSPSiteCollection_NoUpdate()


		#endregion
	}   // end of RepositoryHelper partial class
}
