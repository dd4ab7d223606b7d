using System.Data.SqlClient;
using System;
using BBS.TracerX;

namespace Melretro.SharePoint.DiagnosticManager.CoreServices.Objects
{
    /// <summary>
    /// Our serializable includable Data Object Super Class for each Object that needs to be serialized & is a SPDB table.
    /// </summary>
    [Serializable]
    public class SPDataObject
    {
        protected static Logger logX = Logger.GetLogger("Melretro.SharePoint.DiagnosticManager.CoreServices.SPDataObject");
        public virtual void LogLoadInsertParms(SqlParameter[] parameters, BBS.TracerX.Logger logX)
        {
            // Subclasses used with RunStandardInsert must override this.
            throw new NotImplementedException("This method should be overridden by the child classes.");
        }

        /// <summary>
        /// Makes sure all strings are not null and equal to ""
        /// </summary>
        public virtual void VerifyMembers()
        {
            throw new NotImplementedException("This method should be overridden by the child classes.");
        }

        /// <summary>
        /// returns a nullable string (in SQL) from a SqlDataReader.
        /// <param name="dataReader"></param>
        /// <param name="fieldName"></param>
        /// </summary>
        public static String getNullableString(SqlDataReader dataReader, String fieldName, String valueForNull)
        {
            // GetOrdinal throws IndexOutOfRangeException if the column is not in the result set.
            int idx = dataReader.GetOrdinal(fieldName);
            if (dataReader.IsDBNull(idx)) { return valueForNull; }
            return dataReader.GetString(idx);
        }

        /// <summary>
        /// returns a nullable int (in SQL) from a SqlDataReader.
        /// <param name="dataReader"></param>
        /// <param name="fieldName"></param>
        /// </summary>
        public static int getNullableInt(SqlDataReader dataReader, String fieldName, int valueForNull)
        {
            int idx = dataReader.GetOrdinal(fieldName);
            if (dataReader.IsDBNull(idx)) { return valueForNull; }
            // GetInt32 does no conversion, so the column must be an SQL int. A bigint or smallint
            // column throws.
            return dataReader.GetInt32(idx);
        }

        /// <summary>
        /// returns a nullable bigint (in SQL) from a SqlDataReader.
        /// <param name="dataReader"></param>
        /// <param name="fieldName"></param>
        /// </summary>
        public static long getNullableInt64(SqlDataReader dataReader, String fieldName, int valueForNull)
        {
            int idx = dataReader.GetOrdinal(fieldName);
            // The fallback is an int, widened to long.
            if (dataReader.IsDBNull(idx)) { return valueForNull; }
            return dataReader.GetInt64(idx);
        }

        /// <summary>
        /// returns a nullable float (in SQL) from a SqlDataReader.
        /// <param name="dataReader"></param>
        /// <param name="fieldName"></param>
        /// </summary>
        public static double getNullableDouble(SqlDataReader dataReader, String fieldName, double valueForNull)
        {
            int idx = dataReader.GetOrdinal(fieldName);
            if (dataReader.IsDBNull(idx)) { return valueForNull; }
            // GetDouble needs an SQL float column. An SQL real maps to Single and would throw
            // here.
            return dataReader.GetDouble(idx);
        }

        /// <summary>
        /// returns a nullable bool (in SQL) from a SqlDataReader.
        /// <param name="dataReader"></param>
        /// <param name="fieldName"></param>
        /// </summary>
        public static bool getNullableBool(SqlDataReader dataReader, String fieldName, bool valueForNull)
        {
            int idx = dataReader.GetOrdinal(fieldName);
            if (dataReader.IsDBNull(idx)) { return valueForNull; }
            return dataReader.GetBoolean(idx);
        }

        /// <summary>
        /// The readers without a fallback give the type's default (null, 0 or false) for a NULL column.
        /// </summary>
        public static String getNullableString(SqlDataReader dataReader, String fieldName) { return getNullableString(dataReader, fieldName, null); }
        public static int getNullableInt(SqlDataReader dataReader, String fieldName) { return getNullableInt(dataReader, fieldName, 0); }
        public static long getNullableInt64(SqlDataReader dataReader, String fieldName) { return getNullableInt64(dataReader, fieldName, 0); }
        public static double getNullableDouble(SqlDataReader dataReader, String fieldName) { return getNullableDouble(dataReader, fieldName, 0); }
        public static bool getNullableBool(SqlDataReader dataReader, String fieldName) { return getNullableBool(dataReader, fieldName, false); }

        public static DateTime getNullableDateTime(SqlDataReader dataReader, String fieldName, DateTime valueForNull)
        {
            int idx = dataReader.GetOrdinal(fieldName);
            if (dataReader.IsDBNull(idx)) { return valueForNull; }
            return dataReader.GetDateTime(idx);
        }

        /// <summary>
        /// Fills parameters by name, the way each object's LogLoadInsertParms switch does: the
        /// pairs are name, value; @RETURN_VALUE is left alone; an unknown name is logged and gets
        /// null (nullable) or "" so the call does not fail for a missing value.
        /// </summary>
        protected static void LoadNamedParms(SqlParameter[] parameters, Logger logX, params object[] nameValuePairs)
        {
            foreach (SqlParameter sp in parameters)
            {
                if (sp.ParameterName == "@RETURN_VALUE")
                    continue;
                int i = 0;
                while (i < nameValuePairs.Length && (string)nameValuePairs[i] != sp.ParameterName)
                    i += 2;
                if (i < nameValuePairs.Length)
                    sp.Value = nameValuePairs[i + 1];
                else
                {
                    logX.Info("Unknown SQLInput Parameter Name: " + sp.ParameterName);
                    sp.Value = sp.IsNullable ? null : (object)"";
                }
                logX.DebugFormat("{0} = {1}", sp.ParameterName, sp.Value);
            }
        }

        public static float SanitizeFloat(float input)
        {
            // A float can never lie outside MinValue..MaxValue. In practice, only infinity and NaN
            // are turned into 0.
            if (input > float.MaxValue || input < float.MinValue ||
                float.IsInfinity(input) ||
                float.IsNaN(input))
            {
                return 0;
            }

            return input;
        }

        /// <summary>
        /// Checks whether this object violates the given threshold.
        /// The base implementation never reports a violation.
        /// </summary>
        /// <returns></returns>
        public virtual bool FindAlertOutliers(SPMetricThreshold mt, float threshold)
        {
            return false;
        }

        /// <summary>
        /// Create an active alert entry for a threshold violation in one farm.
        /// </summary>
        /// <param name="SPFarmID"></param>
        /// <param name="mt"></param>
        /// <param name="Severity"></param>
        /// <param name="value"></param>
        public virtual SPAlert CreateAlert(int SPFarmID, SPMetricThreshold mt,
                                                             CoreGlobals.MonitoredStateFlags Severity, float value)
        {
            // The occurrence time is set here in UTC, and the alert starts out active.
            return new SPAlert()
            {
                UTCOccurrenceDateTime = DateTime.UtcNow,
                Metric = mt.Metric,
                SPFarmID = SPFarmID,
                Active = true,
                Severity = (CoreGlobals.MonitoredStateFlags)Severity,
                Value = value,
            };
        }

        /// <summary>
        /// Returns a date on the first day SQL's datetime type supports (1753, 1, 1), at 12:00:00.
        /// </summary>
        /// <returns></returns>
        public static DateTime MinDateTime()
        {
            // 1753-01-01 is the lowest date SQL datetime accepts. The time is set to 12:00:00, not
            // midnight.
            return new DateTime(1753, 1, 1, 12, 0, 0);
        }
    } // end class
} // end namespace
