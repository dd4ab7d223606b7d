// An older version's declarations of RepositoryHelper, kept out of the build (see README.md).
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
		#region Declarations
		/// <summary>
		/// Orders monitored pages by URL, ignoring case.
		/// </summary>
		private static Comparison<SPMonitoredPage> pageSorterDelegate = delegate(SPMonitoredPage p1, SPMonitoredPage p2){
			return string.Compare(p1.URL, p2.URL, StringComparison.InvariantCultureIgnoreCase);
		};
		/// <summary>
		/// Adds two comparisons: a later UTCEndDateTime sorts first, then SPServerID ascending.
		/// When the two point opposite ways they add up to 0, and the pair counts as equal.
		/// </summary>
		private static Comparison<SPAlert> alertSorterDelegate = delegate(SPAlert p1, SPAlert p2){
			return p2.UTCEndDateTime.CompareTo(p1.UTCEndDateTime) + p1.SPServerID.CompareTo(p2.SPServerID);
		};

		/// <summary>
		/// Fills the parameters of the add-page command from an SPDataObject, which is cast to
		/// SPMonitoredPage.
		/// </summary>
		private static InputParamsMapper addSpPageMapper = new InputParamsMapper(delegate(SPDataObject obj, SqlCommand cmd)
		{
			SPMonitoredPage value = obj as SPMonitoredPage;

			// A null property adds no parameter at all. The command then goes without it rather
			// than passing DBNull.
			if (value.SPFarmID != null)
				cmd.Parameters.AddWithValue("@SPFarmID", value.SPFarmID);

			if (value.SPServerID != null)
				cmd.Parameters.AddWithValue("@SPServerID", value.SPServerID);

			if (value.URL != null)
				cmd.Parameters.AddWithValue("@URL", value.URL);

			if (value.Comment != null)
				cmd.Parameters.AddWithValue("@Comment", value.Comment);

			if (value.Active != null)
				cmd.Parameters.AddWithValue("@Active", value.Active);
		});

		/// <summary>
		/// The same pattern for an alert. Up to eight parameters are added, one for each non-null
		/// property.
		/// </summary>
		private static InputParamsMapper addSpAlertMapper = new InputParamsMapper(delegate(SPDataObject obj, SqlCommand cmd)
		{
			SPAlert value = obj as SPAlert;

			if (value.SPServerID != null)
				cmd.Parameters.AddWithValue("@SPServerID", value.SPServerID);

			if (value.UTCBeginDateTime != null)
				cmd.Parameters.AddWithValue("@UTCBeginDateTime", value.UTCBeginDateTime);

			if (value.UTCEndDateTime != null)
				cmd.Parameters.AddWithValue("@UTCEndDateTime", value.UTCEndDateTime);

			if (value.Metric != null)
				cmd.Parameters.AddWithValue("@Metric", value.Metric);

			if (value.Instance != null)
				cmd.Parameters.AddWithValue("@Instance", value.Instance);

			if (value.Threshold != null)
				cmd.Parameters.AddWithValue("@Threshold", value.Threshold);

			if (value.Duration != null)
				cmd.Parameters.AddWithValue("@Duration", value.Duration);

			if (value.LastValue != null)
				cmd.Parameters.AddWithValue("@LastValue", value.LastValue);
		});

		/// <summary>
		/// Adds up to four parameters for a report period, including its ID. As in the other
		/// mappers, only non-null properties are added.
		/// </summary>
		private static InputParamsMapper addSpReportPeriodMapper = new InputParamsMapper(delegate(SPDataObject obj, SqlCommand cmd)
		{
			SPReportPeriod value = obj as SPReportPeriod;

            if (value.SPReportPeriodID != null)
                cmd.Parameters.AddWithValue("@SPReportPeriodID", value.SPReportPeriodID);

            if (value.ReportPeriodName != null)
                cmd.Parameters.AddWithValue("@ReportPeriodName", value.ReportPeriodName);

			if (value.StartTime != null)
				cmd.Parameters.AddWithValue("@StartTime", value.StartTime);

			if (value.EndTime != null)
				cmd.Parameters.AddWithValue("@EndTime", value.EndTime);
		});

		#endregion
	}
}
