/*
 * Stores one metric's threshold settings inside a template, keyed by TemplateID and Metric, and
 * moves them between the database and live SPMetricThreshold objects. ReadDataReader and
 * LogLoadInsertParms handle query rows and stored-procedure parameters. CopyFromThreshold captures
 * a live threshold into the template entry, and ApplyToThreshold writes the entry's settings back
 * onto one.
 */
using System;
using System.Data.SqlClient;

using Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers;

namespace Melretro.SharePoint.DiagnosticManager.CoreServices.Objects
{
	[Serializable]
	public class SPMetricTemplateThreshold : SPDataObject
	{
		// parent keys
		public int    TemplateID;
		
		// primary keys
		public int    Metric;

		// fields
		public bool   Enabled = true;
		/// <summary>
		/// Both limits default to 0 with both levels enabled, so an instance not filled from a row
		/// or a threshold carries zero limits.
		/// </summary>
		public int    WarningThreshold = 0;
		public int    CriticalThreshold = 0;
		public bool   WarningEnabled = true;
		public bool   CriticalEnabled = true;
		public int    DelayMinutes = 0;

		public static SPMetricTemplateThreshold ReadDataReader(SqlDataReader dataReader)
		{
			// Every column is cast directly, so any NULL column throws instead of taking the field
			// default.
			return new SPMetricTemplateThreshold 
			{ 
				TemplateID = (int)dataReader["TemplateID"], 
				Metric = (int)dataReader["Metric"],
				Enabled = (bool)dataReader["Enabled"],
				WarningThreshold = (int)dataReader["WarningThreshold"],
				CriticalThreshold = (int)dataReader["CriticalThreshold"],
				WarningEnabled = (bool)dataReader["WarningEnabled"],
				CriticalEnabled = (bool)dataReader["CriticalEnabled"],
				DelayMinutes = (int)dataReader["DelayMinutes"]
			};
		}

		public override void LogLoadInsertParms(SqlParameter[] parameters, BBS.TracerX.Logger logX)
		{
			foreach (SqlParameter param in parameters)
			{
				switch (param.ParameterName)
				{
					case "@RETURN_VALUE": break;
					case "@TemplateID": param.Value = TemplateID; break;
					case "@Metric": param.Value = Metric; break;
					case "@Enabled": param.Value = Enabled; break;
					case "@WarningThreshold": param.Value = WarningThreshold; break;
					case "@CriticalThreshold": param.Value = CriticalThreshold; break;
					case "@WarningEnabled": param.Value = WarningEnabled; break;
					case "@CriticalEnabled": param.Value = CriticalEnabled; break;
					case "@DelayMinutes": param.Value = DelayMinutes; break;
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

		/// <summary>
		/// Copies the metric along with the settings but leaves TemplateID as it is, so the entry
		/// keeps whatever template the caller assigned.
		/// </summary>
		public void CopyFromThreshold(SPMetricThreshold t)
		{
			Metric = t.Metric;
			Enabled = t.Enabled;
			WarningThreshold = t.WarningThreshold;
			CriticalThreshold = t.CriticalThreshold;
			WarningEnabled = t.WarningEnabled;
			CriticalEnabled = t.CriticalEnabled;
			DelayMinutes = t.DelayMinutes;
		}

		/// <summary>
		/// Writes the six settings but neither Metric nor TemplateID, so the target keeps its own
		/// metric; nothing here checks that t.Metric equals this entry's Metric.
		/// </summary>
		public void ApplyToThreshold(SPMetricThreshold t)
		{
			t.Enabled = Enabled;
			t.WarningThreshold = WarningThreshold;
			t.CriticalThreshold = CriticalThreshold;
			t.WarningEnabled = WarningEnabled;
			t.CriticalEnabled = CriticalEnabled;
			t.DelayMinutes = DelayMinutes;
		}
	}
}
