/*
 * Describes one SQL Server database file as collected from a server at a given UTC time, with its
 * size, usage, growth and extent figures, and moves it between query rows and stored-procedure
 * parameters. ReadDataReader maps the common columns; ReadDataReader2 builds on it for result sets
 * that also carry an isSharePoint column. LogLoadInsertParms sends every field except
 * isSharePoint, which is only ever read.
 */
using System;
using System.Data.SqlClient;

using Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers;

namespace Melretro.SharePoint.DiagnosticManager.CoreServices.Objects
{
	[Serializable]
	public class SPSQLInstanceDBFile : SPDataObject
	{
		public int SPServerID;

		/// <summary>
		/// Starts at the base class's MinDateTime value until a collection time is assigned or
		/// read.
		/// </summary>
		public DateTime UTCCollectionDateTime = MinDateTime();

		public string SqlInstance = "";
		public string DBName = "";

		public string FileName = "";
		public string FilePath = "";

		public int    TimeDeltaInSeconds;
		public bool   UsedAsLog;
		public bool   UsedAsData;

		public string FileGroup = "";
		public float  Size;
		public float  SizeUsed;
		public float  PercentUsed;
		public float  Growth;
		public bool   GrowthIsPercent;
		public float  MaxSize;
		public int    TotalExtents;
		public int    UsedExtents;

		/// <summary>
		/// Filled only by ReadDataReader2, and false after ReadDataReader.
		/// </summary>
		public bool   isSharePoint;

		/// <summary>
		/// The float fields arrive from the reader as boxed doubles; each must be unboxed as double
		/// before narrowing, since casting the object straight to float throws
		/// InvalidCastException. Narrowing to float keeps about seven significant digits.
		/// </summary>
		public static SPSQLInstanceDBFile ReadDataReader(SqlDataReader dataReader)
		{
			return new SPSQLInstanceDBFile 
			{ 
				SPServerID = (int)dataReader["SPServerID"], 
				UTCCollectionDateTime = (DateTime)dataReader["UTCCollectionDateTime"],
				SqlInstance = (string)dataReader["SqlInstance"], 
				DBName = (string)dataReader["DBName"],
				FileName = (string)dataReader["FileName"],
				FilePath = (string)dataReader["FilePath"],
				TimeDeltaInSeconds = (int)dataReader["TimeDeltaInSeconds"],
				UsedAsLog = (bool)dataReader["UsedAsLog"],
				UsedAsData = (bool)dataReader["UsedAsData"],
				FileGroup = (string)dataReader["FileGroup"],
				Size = (float)(double)dataReader["Size"],
				SizeUsed = (float)(double)dataReader["SizeUsed"],
				PercentUsed = (float)(double)dataReader["PercentUsed"],
				Growth = (float)(double)dataReader["Growth"],
				GrowthIsPercent = (bool)dataReader["GrowthIsPercent"],
				MaxSize = (float)(double)dataReader["MaxSize"],
				TotalExtents = (int)dataReader["TotalExtents"],
				UsedExtents = (int)dataReader["UsedExtents"]
			};		
		}

		/// <summary>
		/// Use only on result sets that include the isSharePoint column, because the cast on it
		/// throws otherwise.
		/// </summary>
		public static SPSQLInstanceDBFile ReadDataReader2(SqlDataReader dataReader)
		{
			SPSQLInstanceDBFile item = ReadDataReader(dataReader);
			item.isSharePoint = (bool)dataReader["isSharePoint"];
			return item;
		}

		public override void LogLoadInsertParms(SqlParameter[] parameters, BBS.TracerX.Logger logX)
		{
			foreach (SqlParameter param in parameters)
			{
				switch (param.ParameterName)
				{
					case "@RETURN_VALUE": break;
					case "@SPServerID": param.Value = SPServerID; break;
					case "@UTCCollectionDateTime": param.Value = UTCCollectionDateTime; break;
					case "@SqlInstance": param.Value = SqlInstance; break;
					case "@DBName": param.Value = DBName; break;
					case "@FileName": param.Value = FileName; break;
					case "@FilePath": param.Value = FilePath; break;
					case "@TimeDeltaInSeconds": param.Value = TimeDeltaInSeconds; break;
					case "@UsedAsLog": param.Value = UsedAsLog; break;
					case "@UsedAsData": param.Value = UsedAsData; break;
					case "@FileGroup": param.Value = FileGroup; break;
					case "@Size": param.Value = Size; break;
					case "@SizeUsed": param.Value = SizeUsed; break;
					case "@PercentUsed": param.Value = PercentUsed; break;
					case "@Growth": param.Value = Growth; break;
					case "@GrowthIsPercent": param.Value = GrowthIsPercent; break;
					case "@MaxSize": param.Value = MaxSize; break;
					case "@TotalExtents": param.Value = TotalExtents; break;
					case "@UsedExtents": param.Value = UsedExtents; break;

					default: 
						logX.Info("Unknown SQLInput Parameter Name: " + param.ParameterName);
						if (param.IsNullable)
							param.Value = null;
						else
							param.Value = "";
						break;
				}
				logX.DebugFormat("{0} = {1}", param.ParameterName, param.Value);
			}
		}
	}
}
