/*
 * Maps one metric's default threshold and notification settings between a SqlDataReader row, named
 * SqlParameters and an in-memory copy, carrying the same Metric number as SPMetricInfo.
 * ReadDataReader, LogLoadInsertParms and Clone each list all thirteen fields, so a field added to
 * one has to be added to the other two.
 */
using System;
using System.Data.SqlClient;
using BBS.TracerX;

namespace Melretro.SharePoint.DiagnosticManager.CoreServices.Objects
{
    /// <summary>
    /// The true defaults on WarningEnabled, CriticalEnabled and ThresholdIsUpperLimit apply only to
    /// objects built in code, because ReadDataReader overwrites every field.
    /// </summary>
    [Serializable]
    public class SPMetricMetaData : SPDataObject
    {
        // items normally changed:
        //  Metric = the metric number
        // (from SPMetricInfo / tblSPMetric),
        public Int32 Metric;
        public DateTime UTCLastChangeDateTime = SPDataObject.MinDateTime();
        /// <summary>
        /// MinValue and MaxValue are plain Int32 values; nothing here checks that MinValue is at
        /// most MaxValue or that the default levels fall between them.
        /// </summary>
        public Int32 MinValue;
        public Int32 MaxValue;
        public Int32 DefaultWarningValue;
        public Int32 DefaultCriticalValue;
        public Boolean DoNotifications;
        public Int32 DefaultMessageID;
        public Boolean AlertEnabledDefault;
        public Boolean WarningEnabled = true;
        public Boolean CriticalEnabled = true;
        public Boolean ThresholdIsUpperLimit = true;
        public Int32 DelayMinutes;

        /// <summary>
        /// Every column is read by direct cast, with no nullable helper, so each must be non-null
        /// and of the cast type or the cast throws InvalidCastException. The reader must already be
        /// positioned on a row.
        /// </summary>
        public static SPMetricMetaData ReadDataReader(SqlDataReader dataReader)
        {
            SPMetricMetaData rec =
                new SPMetricMetaData()
                {
                    Metric = (Int32)dataReader["Metric"],
                    UTCLastChangeDateTime = (DateTime)dataReader["UTCLastChangeDateTime"],
                    MinValue = (Int32)dataReader["MinValue"],
                    MaxValue = (Int32)dataReader["MaxValue"],
                    DefaultWarningValue = (Int32)dataReader["DefaultWarningValue"],
                    DefaultCriticalValue = (Int32)dataReader["DefaultCriticalValue"],
                    DoNotifications = (Boolean)dataReader["DoNotifications"],
                    DefaultMessageID = (Int32)dataReader["DefaultMessageID"],
                    AlertEnabledDefault = (Boolean)dataReader["AlertEnabledDefault"],
                    WarningEnabled = (Boolean)dataReader["WarningEnabled"],
                    CriticalEnabled = (Boolean)dataReader["CriticalEnabled"],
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

                    case "@UTCLastChangeDateTime":
                        sp.Value = this.UTCLastChangeDateTime;
                        break;

                    case "@MinValue":
                        sp.Value = this.MinValue;
                        break;

                    case "@MaxValue":
                        sp.Value = this.MaxValue;
                        break;

                    case "@DefaultWarningValue":
                        sp.Value = this.DefaultWarningValue;
                        break;

                    case "@DefaultCriticalValue":
                        sp.Value = this.DefaultCriticalValue;
                        break;

                    case "@DoNotifications":
                        sp.Value = this.DoNotifications;
                        break;

                    case "@DefaultMessageID":
                        sp.Value = this.DefaultMessageID;
                        break;

                    case "@AlertEnabledDefault":
                        sp.Value = this.AlertEnabledDefault;
                        break;

                    case "@WarningEnabled":
                        sp.Value = this.WarningEnabled;
                        break;

                    case "@CriticalEnabled":
                        sp.Value = this.CriticalEnabled;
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

                    // Unknown names are logged at Info and set to null when IsNullable is true,
                    // otherwise to an empty string, so one extra parameter does not stop the
                    // others from being set.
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

                // Logs every parameter after handling, including unknown ones and @RETURN_VALUE.
                logX.DebugFormat("{0} = {1}", sp.ParameterName, sp.Value);
            }       // end foreach loop through parameters
        }       // end method logloadinsertparms

        /// <summary>
        /// Copies all thirteen fields. Each is a value type, so the copy shares no state with the
        /// source.
        /// </summary>
        public SPMetricMetaData Clone()
        {
            return new SPMetricMetaData()
            {
                Metric = this.Metric,
                UTCLastChangeDateTime = this.UTCLastChangeDateTime,
                MinValue = this.MinValue,
                MaxValue = this.MaxValue,
                DefaultWarningValue = this.DefaultWarningValue,
                DefaultCriticalValue = this.DefaultCriticalValue,
                DoNotifications = this.DoNotifications,
                DefaultMessageID = this.DefaultMessageID,
                AlertEnabledDefault = this.AlertEnabledDefault,
                WarningEnabled = this.WarningEnabled,
                CriticalEnabled = this.CriticalEnabled,
                ThresholdIsUpperLimit = this.ThresholdIsUpperLimit,
                DelayMinutes = this.DelayMinutes
            };
        }

    }       // end class SPMetricMetaData
}
