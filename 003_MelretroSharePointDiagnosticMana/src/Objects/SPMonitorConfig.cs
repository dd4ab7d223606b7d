/*
 * Maps one monitoring-job row between the database and this object. ReadDataReader builds an
 * SPMonitorConfig from the reader's current row, and LogLoadInsertParms copies the fields back
 * into the named parameters of an insert or update call, logging each value. The two methods share
 * only the public fields, so a new column needs a field, a read line and a case in the switch. The
 * ten nullable columns (the three times and the seven day flags) fall back to the same defaults as
 * the field initialisers, so those fields hold the same value whether unset or read from a null
 * column.
 */
using System.Data.SqlClient;
using System;
using BBS.TracerX;

namespace Melretro.SharePoint.DiagnosticManager.CoreServices.Objects
{
    [Serializable]
    public class SPMonitorConfig : SPDataObject
    {
        public int SPConfigID;
        public int SPFarmID;
        public String JobName = "";
        public bool Active;
        public bool UseInterval = true;
        public int RunEvery;
        /// <summary>
        /// The three times start at MinDateTime(), as the reader gives them for a null column.
        /// </summary>
        public DateTime RunAtTime = MinDateTime();
        public DateTime LastRun = MinDateTime();
        public DateTime LastRunScheduled = MinDateTime();

        /// <summary>
        /// Day flags default to true, and a null column also reads as true, so a row with no day
        /// settings comes back with all seven flags set.
        /// </summary>
        public bool DowSunday = true;
        public bool DowMonday = true;
        public bool DowTuesday = true;
        public bool DowWednesday = true;
        public bool DowThursday = true;
        public bool DowFriday = true;
        public bool DowSaturday = true;


        /// <summary>
        /// Reads the row the reader is already on and never calls Read, so the caller must advance
        /// the reader first. The plain casts on SPConfigID, SPFarmID, JobName, Active, RunEvery and
        /// UseInterval throw InvalidCastException if the column is null. The other ten columns go
        /// through the nullable helpers with a default.
        /// </summary>
        public static SPMonitorConfig ReadDataReader(SqlDataReader dataReader)
        {

            SPMonitorConfig spmonconfig = new SPMonitorConfig();

            spmonconfig.SPConfigID = (int)dataReader["SPConfigID"];
            spmonconfig.SPFarmID = (int)dataReader["SPFarmID"];
            spmonconfig.JobName = (string)dataReader["JobName"];
            spmonconfig.Active = (bool)dataReader["Active"];
            spmonconfig.RunEvery = (int)dataReader["RunEvery"];
            spmonconfig.LastRun = getNullableDateTime(dataReader, "LastRun", MinDateTime());
            spmonconfig.LastRunScheduled = getNullableDateTime(dataReader, "LastRunScheduled", MinDateTime());
            spmonconfig.UseInterval = (bool)dataReader["UseInterval"];
            spmonconfig.RunAtTime = getNullableDateTime(dataReader, "RunAtTime", MinDateTime());
            spmonconfig.DowSunday = getNullableBool(dataReader, "DowSunday", true);
            spmonconfig.DowMonday = getNullableBool(dataReader, "DowMonday", true);
            spmonconfig.DowTuesday = getNullableBool(dataReader, "DowTuesday", true);
            spmonconfig.DowWednesday = getNullableBool(dataReader, "DowWednesday", true);
            spmonconfig.DowThursday = getNullableBool(dataReader, "DowThursday", true);
            spmonconfig.DowFriday = getNullableBool(dataReader, "DowFriday", true);
            spmonconfig.DowSaturday = getNullableBool(dataReader, "DowSaturday", true);
            return spmonconfig;
        }

        public override void LogLoadInsertParms(SqlParameter[] parameters, Logger logX)
        {
            foreach (SqlParameter sqlParm in parameters)
            {

                switch (sqlParm.ParameterName)
                {
                    case "@RETURN_VALUE":
                        break;
                    case "@SPConfigID":
                        sqlParm.Value = this.SPConfigID;
                        break;
                    case "@SPFarmID":
                        sqlParm.Value = this.SPFarmID;
                        break;
                    case "@JobName":
                        sqlParm.Value = this.JobName;
                        break;
                    case "@Active":
                        sqlParm.Value = this.Active;
                        break;
                    case "@RunEvery":
                        sqlParm.Value = this.RunEvery;
                        break;

                    case "@LastRun":
                        sqlParm.Value = this.LastRun;
                        break;
                    case "@LastRunScheduled":
                        sqlParm.Value = this.LastRunScheduled;
                        break;
                    case "@UseInterval":
                        sqlParm.Value = this.UseInterval;
                        break;
                    case "@RunAtTime":
                        sqlParm.Value = this.RunAtTime;
                        break;
                    case "@DowSunday":
                        sqlParm.Value = this.DowSunday;
                        break;
                    case "@DowMonday":
                        sqlParm.Value = this.DowMonday;
                        break;
                    case "@DowTuesday":
                        sqlParm.Value = this.DowTuesday;
                        break;
                    case "@DowWednesday":
                        sqlParm.Value = this.DowWednesday;
                        break;
                    case "@DowThursday":
                        sqlParm.Value = this.DowThursday;
                        break;
                    case "@DowFriday":
                        sqlParm.Value = this.DowFriday;
                        break;
                    case "@DowSaturday":
                        sqlParm.Value = this.DowSaturday;
                        break;
                    // A parameter with no matching field is logged at Info, then given null when
                    // IsNullable is set and an empty string otherwise, so it still carries a
                    // value.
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
                // Runs for every parameter, including @RETURN_VALUE, so the debug log shows the
                // whole set as sent, with @RETURN_VALUE showing whatever it held before.
                logX.DebugFormat("{0} = {1}", sqlParm.ParameterName, sqlParm.Value);
            }
        }
    }
}
