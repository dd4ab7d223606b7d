/*
 * Holds document totals for one list and one file extension. ReadDataReader builds an instance
 * from a SQL result row, and LogLoadInsertParms copies the fields into a stored-procedure
 * parameter array and logs each value. The four required columns are cast directly, so a missing
 * column or a DBNull in any of them throws. The two version columns go through the nullable
 * readers of SPDataObject.
 */
using System;
using System.Data.SqlClient;

using BBS.TracerX;

namespace Melretro.SharePoint.DiagnosticManager.CoreServices.Objects
{
    [Serializable]
    public class SPListDocumentProfile : SPDataObject
    {
        public int SPListID = 0;
        public string DocExtension = "";
        public int Count = 0;
        public Int64 TotalSize = 0;
        public int VersionCount = 0;
        public Int64 VersionTotalSize = 0;

        // Loads SPListDocumentProfile from SQL ResultSet for Webservice
        public static SPListDocumentProfile ReadDataReader(SqlDataReader dataReader)
        {            
            SPListDocumentProfile obj = new SPListDocumentProfile();
            // Direct casts need the SQL types to match exactly. TotalSize must come back as
            // bigint, because unboxing a boxed int as long throws InvalidCastException.
            obj.SPListID = (int)dataReader["SPListID"];
            obj.DocExtension = (string)dataReader["DocExtension"];
            obj.Count = (int)dataReader["Count"];
            obj.TotalSize = (long)dataReader["TotalSize"];
            obj.VersionCount = getNullableInt(dataReader, "VersionCount");
            obj.VersionTotalSize = getNullableInt64(dataReader, "VersionTotalSize");
            return obj;
        }

        // Sets SQL params for StoredProc:usp_SQLUpsertSPListDocumentProfile
        public override void LogLoadInsertParms(SqlParameter[] parameters, Logger logX)
        {
            //"@SPListID", "@DocExtension", "@Count", "@TotalSize" 
            foreach (SqlParameter param in parameters)
            {
                // Names are compared as exact, case-sensitive strings, so a parameter named
                // "@count" falls to the default branch.
                switch (param.ParameterName)
                {
                    case "@SPListID":
                        param.Value = SPListID;
                        break;
                    case "@DocExtension":
                        param.Value = DocExtension;
                        break;
                    case "@Count":
                        param.Value = Count;
                        break;
                    case "@TotalSize":
                        param.Value = TotalSize;
                        break;
                    case "@VersionCount":
                        param.Value = VersionCount;
                        break;
                    case "@VersionTotalSize":
                        param.Value = VersionTotalSize;
                        break;

                    // Any parameter without a case is logged at Info level and blanked: null if it
                    // is nullable, an empty string otherwise. Case order inside a switch has no
                    // effect, so @RETURN_VALUE below still reaches its own case.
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
                // Runs for every parameter, including @RETURN_VALUE, whose value the switch leaves
                // as it was.
                logX.DebugFormat("{0} = {1}", param.ParameterName, param.Value);
            }
        }
    }
}
