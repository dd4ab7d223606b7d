/*
 * Maps one threshold setting between a SqlDataReader row, named SqlParameters and an in-memory
 * copy, carrying a metric number together with server, monitored page and farm IDs. Beside the
 * warning and critical levels, it holds per-level enable, e-mail and event-log switches, a
 * do-not-collect switch, an upper-limit flag and a delay in minutes. ReadDataReader,
 * LogLoadInsertParms and Clone each list all sixteen fields, so a new field must be added to all
 * three.
 */
using System;
using System.Data.SqlClient;
using BBS.TracerX;
using Melretro.SharePoint.DiagnosticManager.CoreServices;

namespace Melretro.SharePoint.DiagnosticManager.CoreServices.Objects
{
    [Serializable]
    public class SPMetricThreshold : SPDataObject
    {
        public Int32 Metric;
        public Int32 SPServerID;
        public Int32 SPMonitoredPageID;
        public Int32 SPFarmID;
        /// <summary>
        /// Both thresholds are Int32. Nothing here requires WarningThreshold to sit below
        /// CriticalThreshold, and ThresholdIsUpperLimit is only stored alongside them, not applied
        /// in this class.
        /// </summary>
        public Int32 WarningThreshold;
        public Int32 CriticalThreshold;
        /// <summary>
        /// The e-mail switches default to false, while the enable and event-log switches default to
        /// true. These defaults hold only for objects built in code, since ReadDataReader
        /// overwrites every field.
        /// </summary>
        public Boolean DoEmail;
        public Boolean WarningDoEmail;
        public Boolean Enabled = true;
        public Boolean DoEventLog = true;
        public Boolean WarningDoEventLog = true;
        public Boolean WarningEnabled = true;
        public Boolean CriticalEnabled = true;
        /// <summary>
        /// Defaults to false and is only stored, sent and copied here.
        /// </summary>
        public Boolean DoNotCollect;
        public Boolean ThresholdIsUpperLimit = true;
        public Int32 DelayMinutes;

        /// <summary>
        /// Builds a threshold from the reader's current row. Every column is cast directly, so a
        /// NULL in any of the sixteen columns throws InvalidCastException. An Int32 column must
        /// also hold an int, not a wider or narrower integer type, because unboxing needs the exact
        /// type.
        /// </summary>
        public static SPMetricThreshold ReadDataReader(SqlDataReader dataReader)
        {
            SPMetricThreshold rec =
                new SPMetricThreshold()
                {
                    Metric = (Int32)dataReader["Metric"],
                    SPServerID = (Int32)dataReader["SPServerID"],
                    SPMonitoredPageID = (Int32)dataReader["SPMonitoredPageID"],
                    SPFarmID = (Int32)dataReader["SPFarmID"],
                    Enabled = (Boolean)dataReader["Enabled"],
                    WarningThreshold = (Int32)dataReader["WarningThreshold"],
                    CriticalThreshold = (Int32)dataReader["CriticalThreshold"],
                    DoEventLog = (Boolean)dataReader["DoEventLog"],
                    DoEmail = (Boolean)dataReader["DoEmail"],
                    WarningDoEventLog = (Boolean)dataReader["WarningDoEventLog"],
                    WarningDoEmail = (Boolean)dataReader["WarningDoEmail"],
                    WarningEnabled = (Boolean)dataReader["WarningEnabled"],
                    CriticalEnabled = (Boolean)dataReader["CriticalEnabled"],
                    DoNotCollect = (Boolean)dataReader["DoNotCollect"],
                    ThresholdIsUpperLimit = (Boolean)dataReader["ThresholdIsUpperLimit"],
                    DelayMinutes = (Int32)dataReader["DelayMinutes"]
                };

            return rec;
        }

        public override void LogLoadInsertParms(SqlParameter[] parameters, Logger logX)
        {
            foreach (SqlParameter sp in parameters)
            {
                switch (sp.ParameterName)
                {
                    case "@Metric":
                        sp.Value = this.Metric;
                        break;

                    case "@SPServerID":
                        sp.Value = this.SPServerID;
                        break;

                    case "@SPMonitoredPageID":
                        sp.Value = this.SPMonitoredPageID;
                        break;

                    case "@SPFarmID":
                        sp.Value = this.SPFarmID;
                        break;

                    case "@Enabled":
                        sp.Value = this.Enabled;
                        break;

                    case "@WarningThreshold":
                        sp.Value = this.WarningThreshold;
                        break;

                    case "@CriticalThreshold":
                        sp.Value = this.CriticalThreshold;
                        break;

                    case "@DoEventLog":
                        sp.Value = this.DoEventLog;
                        break;

                    case "@DoEmail":
                        sp.Value = this.DoEmail;
                        break;

                    case "@WarningDoEventLog":
                        sp.Value = this.WarningDoEventLog;
                        break;

                    case "@WarningDoEmail":
                        sp.Value = this.WarningDoEmail;
                        break;

                    case "@WarningEnabled":
                        sp.Value = this.WarningEnabled;
                        break;

                    case "@CriticalEnabled":
                        sp.Value = this.CriticalEnabled;
                        break;

                    case "@DoNotCollect":
                        sp.Value = this.DoNotCollect;
                        break;

                    case "@ThresholdIsUpperLimit":
                        sp.Value = this.ThresholdIsUpperLimit;
                        break;

                    case "@DelayMinutes":
                        sp.Value = this.DelayMinutes;
                        break;

                    case "@RETURN_VALUE":
                        // don't need to load this, but don't want to count as an error either.
                        break;

                    // An unrecognized name is logged at Info and given null if the parameter is
                    // nullable, or an empty string if not, so the rest of the set is still filled.
                    default:
                        logX.Info("Unknown SQLInput Parameter Name: " + sp.ParameterName);
                        if (sp.IsNullable)
                        {
                            sp.Value = null;
                        }
                        else
                        {
                            sp.Value = "";     // other values, not-nullable, must generate a string error without this
                        }
                        break;
                }

                // Logged for every parameter after its value has been set, so the debug output
                // shows what is passed on.
                logX.DebugFormat("{0} = {1}", sp.ParameterName, sp.Value);
            }    // end foreach loop through parameters
        }       // end method logloadinsertparms

        /// <summary>
        /// Field-by-field copy of all sixteen value-type fields, so changes to the clone, such as
        /// new threshold levels, never reach the source.
        /// </summary>
        public SPMetricThreshold Clone()
        {
            return new SPMetricThreshold()
            {
                Metric = this.Metric,
                SPServerID = this.SPServerID,
                SPMonitoredPageID = this.SPMonitoredPageID,
                SPFarmID = this.SPFarmID,
                Enabled = this.Enabled,
                WarningThreshold = this.WarningThreshold,
                CriticalThreshold = this.CriticalThreshold,
                DoEventLog = this.DoEventLog,
                DoEmail = this.DoEmail,
                WarningDoEventLog = this.WarningDoEventLog,
                WarningDoEmail = this.WarningDoEmail,
                WarningEnabled = this.WarningEnabled,
                CriticalEnabled = this.CriticalEnabled,
                DoNotCollect = this.DoNotCollect,
                ThresholdIsUpperLimit = this.ThresholdIsUpperLimit,
                DelayMinutes = this.DelayMinutes
            };
        }

    }       // end class SPMetricThreshold
}
