/*
 * Carries one metric group between the repository and the code: ReadDataReader builds it from a
 * query row and LogLoadInsertParms passes all five fields as named insert parameters.
 */
using System;
using System.Data.SqlClient;
using BBS.TracerX;

namespace Melretro.SharePoint.DiagnosticManager.CoreServices.Objects
{
    /// <summary>
    /// A named group of metrics; metrics are tied to groups by number (AddSPMetricGroupTie).
    /// </summary>
    [Serializable]
    public class SPMetricGroup : SPDataObject
    {
        /// <summary>
        /// The group number that metrics are tied to; unlike the other columns it is cast without a
        /// fallback, so a null value throws.
        /// </summary>
        public int MetricGroup;
        /// <summary>
        /// Read with 0 as the fallback.
        /// </summary>
        public int Priority;
        public String Name = "";
        public String Description = "";
        public String Help = "";

        public static SPMetricGroup ReadDataReader(SqlDataReader dataReader)
        {
            return new SPMetricGroup()
            {
                MetricGroup = (int)dataReader["MetricGroup"],
                Priority = getNullableInt(dataReader, "Priority", 0),
                Name = getNullableString(dataReader, "Name", ""),
                Description = getNullableString(dataReader, "Description", ""),
                Help = getNullableString(dataReader, "Help", "")
            };
        }

        public override void LogLoadInsertParms(SqlParameter[] parameters, Logger logX)
        {
            LoadNamedParms(parameters, logX, "@MetricGroup", MetricGroup, "@Priority", Priority,
                "@Name", Name, "@Description", Description, "@Help", Help);
        }
    }
}
