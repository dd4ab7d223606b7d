/*
 * Maps a named metric template row to and from the database: ReadDataReader builds one from a
 * query row, and LogLoadInsertParms fills stored-procedure parameters by name.
 */
using System;
using System.Data.SqlClient;

using Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers;

namespace Melretro.SharePoint.DiagnosticManager.CoreServices.Objects
{
	[Serializable]
	public class SPMetricTemplate : SPDataObject
	{
		// primary keys
		public int    TemplateID;

		// fields
		public string Name = "";

		public static SPMetricTemplate ReadDataReader(SqlDataReader dataReader)
		{
			// Both columns are cast directly, so a NULL Name throws instead of falling back to the
			// empty-string default.
			return new SPMetricTemplate { TemplateID = (int)dataReader["TemplateID"], Name = (string)dataReader["Name"] };
		}

		public override void LogLoadInsertParms(SqlParameter[] parameters, BBS.TracerX.Logger logX)
		{
			// Unknown parameters are logged and set to null or an empty string, depending on
			// IsNullable.
			foreach (SqlParameter param in parameters)
			{
				switch (param.ParameterName)
				{
					case "@RETURN_VALUE": break;
					case "@TemplateID": param.Value = TemplateID; break;
					case "@Name": param.Value = Name; break;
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
