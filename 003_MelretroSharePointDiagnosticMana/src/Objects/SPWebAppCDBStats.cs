/*
 * Captures one collected sample for a content database of a web application: its data and log
 * sizes, the warning and maximum site counts, and whether the query behind it succeeded.
 * ReadDataReader creates or refills an instance from a row and casts every column except
 * ErrorMessage directly. LogLoadInsertParms writes the fields into stored-procedure parameters by
 * name.
 */
using System;
using System.Data.SqlClient;

using BBS.TracerX;

namespace Melretro.SharePoint.DiagnosticManager.CoreServices.Objects
{
    [Serializable]
    public class SPWebAppCDBStats : SPDataObject
    {
        public string WebAppID = "";
        public DateTime UTCCollectionDateTime = MinDateTime();
        public double TimeDeltaInSeconds = 0.0;        
        public string DBGuid = "";
        /// <summary>
        /// Size and LogSize are long, so their columns must arrive as bigint for the direct casts
        /// in ReadDataReader.
        /// </summary>
        public long Size = 0;
        public long LogSize = 0;
        /// <summary>
        /// Both site counts are copied as stored; nothing here checks that the warning level is
        /// below the maximum.
        /// </summary>
        public int WarningSiteCount = 0;
        public int MaxSiteCount = 0;
        public bool ServerQuerySucceeded = true;
        public string ErrorMessage = "";

        // Loads SPWebAppCDBStats from SQL ResultSet for Webservice
        public static SPWebAppCDBStats ReadDataReader(SqlDataReader dataReader)
        {            
            SPWebAppCDBStats obj = new SPWebAppCDBStats();
            return ReadDataReader(dataReader, obj);
        }

        /// <summary>
        /// Unlike the sibling stats classes, this reader casts ServerQuerySucceeded directly, so a
        /// DBNull there throws instead of passing through a helper. Only ErrorMessage may be null.
        /// </summary>
        public static SPWebAppCDBStats ReadDataReader(SqlDataReader dataReader, SPWebAppCDBStats obj)
        {
            // WebAppID and DBGuid are cast to string, so these columns must hold text; a
            // uniqueidentifier value would fail the cast.
            obj.WebAppID = (string)dataReader["WebAppID"];
            obj.UTCCollectionDateTime = (DateTime)dataReader["UTCCollectionDateTime"];
            obj.TimeDeltaInSeconds = (double)dataReader["TimeDeltaInSeconds"];
            obj.DBGuid = (string)dataReader["DBGuid"];
            obj.Size = (long)dataReader["Size"];
            obj.LogSize = (long)dataReader["LogSize"];
            obj.WarningSiteCount = (int)dataReader["WarningSiteCount"];
            obj.MaxSiteCount = (int)dataReader["MaxSiteCount"];
            obj.ServerQuerySucceeded = (bool)dataReader["ServerQuerySucceeded"];
            obj.ErrorMessage = getNullableString(dataReader, "ErrorMessage");
            return obj;
        }

        // Sets SQL params for StoredProc:usp_SQLCallSPWebAppCDBStatsInsert
        public override void LogLoadInsertParms(SqlParameter[] parameters, Logger logX)
        {
            // Nullable fields:
            // "@WebAppGuid", "@DBGuid"
            foreach (SqlParameter param in parameters)
            {
                // Each recognised name gets the field of the same name. Names are matched
                // case-sensitively and need the @ prefix.
                switch (param.ParameterName)
                {
                    case "@WebAppID":
                        param.Value = WebAppID;
                        break;
                    case "@UTCCollectionDateTime":
                        param.Value = UTCCollectionDateTime;
                        break;
                    case "@TimeDeltaInSeconds":
                        param.Value = TimeDeltaInSeconds;
                        break;
                    case "@DBGuid":
                        param.Value = DBGuid;
                        break;
                    case "@Size":
                        param.Value = Size;
                        break;
                    case "@LogSize":
                        param.Value = LogSize;
                        break;
                    case "@WarningSiteCount":
                        param.Value = WarningSiteCount;
                        break;
                    case "@MaxSiteCount":
                        param.Value = MaxSiteCount;
                        break;
                    case "@ServerQuerySucceeded":
                        param.Value = ServerQuerySucceeded;
                        break;
                    case "@ErrorMessage":
                        param.Value = ErrorMessage;
                        break;

                    // Anything else is logged and cleared, including a parameter named
                    // "@WebAppGuid". It is set to null when IsNullable is true and to an empty
                    // string otherwise.
                    default:
                        logX.Info("Unknown SQLInput Parameter Name: " + param.ParameterName);
                        if (param.IsNullable)
                        {
                            param.Value = null;
                        }
                        else
                        {
                            param.Value = "";
                        }
                        break;
                    // Store Output Params
                    case "@RETURN_VALUE":
                        // No logging
                        break;
                }
                // Every parameter is written to the Debug log after the switch, with its final
                // value.
                logX.DebugFormat("{0} = {1}", param.ParameterName, param.Value);
            }
        }
    }
}
