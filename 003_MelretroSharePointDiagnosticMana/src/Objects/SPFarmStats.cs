/*
 * Maps one row of farm-level statistics to and from SQL Server. ReadDataReader copies a
 * SqlDataReader row into the public fields. LogLoadInsertParms copies those fields back into the
 * SqlParameter values of an insert command, matching each parameter by name, and writes every
 * resulting value to the debug log. The public fields are the only state the two directions share,
 * so a new column needs a field, a reader line and a switch case to survive a full round trip.
 */
using System;

using System.Data.SqlClient;

using BBS.TracerX;

namespace Melretro.SharePoint.DiagnosticManager.CoreServices.Objects
{
    [Serializable]
    public class SPFarmStats : SPDataObject
    {

        /// <summary>
        /// These fields hold the row's values and are serialized with the object under
        /// [Serializable]. Each column name in ReadDataReader and each "@"-prefixed parameter name
        /// in LogLoadInsertParms maps to the field of the same name.
        /// </summary>
        public int SPFarmID;
        public DateTime UTCCollectionDateTime = SPDataObject.MinDateTime();
        public double TimeDeltaInSeconds;
        public int ContentDBCount;
        public string ConfigDBName = "";
        public string ConfigDBServer = "";
        public long ConfigDBSizeInKB;
        public int WebApplicationCount;
        public long WebApplicationsTotalSize;
        public long WebApplicationsTotalDocSize;
        public long WebApplicationsTotalVersionSize;
        public int WebAppsTotalManagedPaths;
        /// <summary>
        /// These initial values match the fallbacks ReadDataReader passes for the nullable
        /// ServerQuerySucceeded and Incomplete columns, so a freshly built object and one read from
        /// a row with those columns empty start out the same.
        /// </summary>
        public bool ServerQuerySucceeded = true;
        public string ErrorMessage = "";
        public bool Incomplete = false;

        /// <summary>
        /// Builds a new instance and hands it to the two-argument overload, so both entry points
        /// share one column mapping.
        /// </summary>
        public static SPFarmStats ReadDataReader(SqlDataReader dataReader)
        {
            SPFarmStats stats = new SPFarmStats();
            return ReadDataReader(dataReader, stats);
        }

        /// <summary>
        /// Overwrites the fields of the caller's object and returns that same reference, which lets
        /// a caller refill an existing instance. SPFarmID, UTCCollectionDateTime,
        /// TimeDeltaInSeconds, ConfigDBName and ConfigDBServer are cast directly, so a DBNull in
        /// any of them throws InvalidCastException. The other columns go through the getNullable*
        /// helpers with an explicit fallback as the third argument.
        /// </summary>
        public static SPFarmStats ReadDataReader(SqlDataReader dataReader, SPFarmStats obj)
        {
            obj.SPFarmID = (int)dataReader["SPFarmID"];
            obj.UTCCollectionDateTime = (DateTime)dataReader["UTCCollectionDateTime"];
            obj.TimeDeltaInSeconds = (double)dataReader["TimeDeltaInSeconds"];
            obj.ContentDBCount = getNullableInt(dataReader, "ContentDBCount", 0);
            obj.ConfigDBName = (string)dataReader["ConfigDBName"];
            obj.ConfigDBServer = (string)dataReader["ConfigDBServer"];
            obj.ConfigDBSizeInKB = SPDataObject.getNullableInt64(dataReader, "ConfigDBSizeInKB", 0);
            obj.WebApplicationCount = SPDataObject.getNullableInt(dataReader, "WebApplicationCount", 0);
            obj.WebApplicationsTotalSize = SPDataObject.getNullableInt64(dataReader, "WebApplicationsTotalSize", 0);
            obj.WebApplicationsTotalDocSize = SPDataObject.getNullableInt64(dataReader, "WebApplicationsTotalDocSize", 0);
            obj.WebApplicationsTotalVersionSize = SPDataObject.getNullableInt64(dataReader, "WebApplicationsTotalVersionSize", 0);
            obj.WebAppsTotalManagedPaths = SPDataObject.getNullableInt(dataReader, "WebAppsTotalManagedPaths", 0);
            obj.ServerQuerySucceeded = SPDataObject.getNullableBool(dataReader, "ServerQuerySucceeded", true);
            obj.ErrorMessage = SPDataObject.getNullableString(dataReader, "ErrorMessage", "");
            obj.Incomplete = SPDataObject.getNullableBool(dataReader, "Incomplete", false);

            return obj;
        }

        public override void LogLoadInsertParms(SqlParameter[] parameters, BBS.TracerX.Logger logX)
        {
            foreach (SqlParameter parm in parameters)
            {
                switch (parm.ParameterName)
                {
                    case "@SPFarmID":
                        parm.Value = SPFarmID;
                        break;
                    case "@UTCCollectionDateTime":
                        parm.Value = UTCCollectionDateTime;
                        break;
                    case "@TimeDeltaInSeconds":
                        parm.Value = TimeDeltaInSeconds;
                        break;
                    case "@ContentDBCount":
                        parm.Value = ContentDBCount;
                        break;
                    case "@ConfigDBName":
                        parm.Value = ConfigDBName;
                        break;
                    case "@ConfigDBServer":
                        parm.Value = ConfigDBServer;
                        break;
                    case "@ConfigDBSizeInKB":
                        parm.Value = ConfigDBSizeInKB;
                        break;
                    case "@WebApplicationCount":
                        parm.Value = WebApplicationCount;
                        break;
                    case "@WebApplicationsTotalSize":
                        parm.Value = WebApplicationsTotalSize;
                        break;
                    case "@WebApplicationsTotalDocSize":
                        parm.Value = WebApplicationsTotalDocSize;
                        break;
                    case "@WebApplicationsTotalVersionSize":
                        parm.Value = WebApplicationsTotalVersionSize;
                        break;
                    case "@WebAppsTotalManagedPaths":
                        parm.Value = WebAppsTotalManagedPaths;
                        break;
                    case "@ServerQuerySucceeded":
                        parm.Value = ServerQuerySucceeded;
                        break;
                    case "@ErrorMessage":
                        parm.Value = ErrorMessage;
                        break;
                    case "@Incomplete":
                        parm.Value = Incomplete;
                        break;
                    // The return-value parameter is passed over, so its Value is left as it is and
                    // is only logged.
                    case "@RETURN_VALUE":
                        break;
                    // A name with no matching field is logged at Info. It then gets null if the
                    // parameter is nullable, and an empty string otherwise.
                    default:
                        logX.Info("Unknown SQLInput Parameter Name: " + parm.ParameterName);
                        if (parm.IsNullable)
                            parm.Value = null;
                        else
                            parm.Value = "";
                        break;
                }
                // This runs after the switch for every parameter, the unknown and return-value
                // ones included, so the debug log shows the full set of values as they stand
                // before the command runs.
                logX.DebugFormat("{0} = {1}", parm.ParameterName, parm.Value);
            }
        }

    }
}
