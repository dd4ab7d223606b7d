/*
 * Holds one page-load timing sample for a page on a server. ReadDataReader fills five columns from
 * the current row, and LogLoadInsertParms sends the same five back by parameter name.
 */
using System;
using System.Data.SqlClient;
using BBS.TracerX;

namespace Melretro.SharePoint.DiagnosticManager.CoreServices.Objects
{
	/// <summary>
	/// Summary description for SPPageStatistic.
	/// </summary>
	[Serializable]
	public class SPPageStatistic : SPDataObject
	{
		public int    SPMonitoredPageID;
		public int    SPServerID;
		public DateTime UTCCollectionDateTime = MinDateTime();
		public int    LoadTime;
		public bool   PageLoadSucceeded = true;
		/// <summary>
		/// Neither method here reads or writes ServerName or errorMessage; both start as empty
		/// strings.
		/// </summary>
		public string ServerName = "";

		public string errorMessage = "";
	
		public static SPPageStatistic ReadDataReader(SqlDataReader dataReader)
		{

			SPPageStatistic pgStat = new SPPageStatistic();
		            
			// Direct casts throw if any of these five columns is null, and LoadTime must come back
			// as an int.
			pgStat.SPMonitoredPageID = (int)dataReader["SPMonitoredPageID"];
			pgStat.SPServerID = (int)dataReader["SPServerID"];
			pgStat.UTCCollectionDateTime = (DateTime)dataReader["UTCCollectionDateTime"];
			pgStat.LoadTime = (int)dataReader["LoadTime"];
			pgStat.PageLoadSucceeded = (bool)dataReader["PageLoadSucceeded"];
            
			return pgStat;
		}

		public override void LogLoadInsertParms(SqlParameter[] parameters, Logger logX)
		{
			foreach (SqlParameter sqlParm in parameters)
			{

				switch (sqlParm.ParameterName)
				{
					case "@RETURN_VALUE":
						break;
					case "@SPMonitoredPageID":
						sqlParm.Value = this.SPMonitoredPageID;
						break;
					case "@SPServerID":
						sqlParm.Value = this.SPServerID;
						break;
					case "@UTCCollectionDateTime":
						sqlParm.Value = this.UTCCollectionDateTime;
						break;
					case "@LoadTime":
						sqlParm.Value = this.LoadTime;
						break;
					case "@PageLoadSucceeded":
						sqlParm.Value = this.PageLoadSucceeded;
						break;
					// Unknown parameters are logged at Info and set to null or an empty string
					// according to IsNullable; every parameter is then logged at Debug.
					default:
						logX.Info("Unknown SQLInput Parameter Name: " + sqlParm.ParameterName);
						if (sqlParm.IsNullable)
						{
							sqlParm.Value = null;
						}
						else
						{
							sqlParm.Value = "";
						}
						break;
				}
				logX.DebugFormat("{0} = {1}", sqlParm.ParameterName, sqlParm.Value);
			}
		}
	}
}
