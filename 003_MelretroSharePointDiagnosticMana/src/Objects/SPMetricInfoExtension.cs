/*
 * Carries extra settings for one metric: the Metric number and a UsedFor text, with an optional
 * WMI object name and counter. ReadDataReader builds an instance from a result row.
 * LogLoadInsertParms copies the four fields into the matching stored-procedure parameters and logs
 * each one.
 */
using System;
using System.Data.SqlClient;

using BBS.TracerX;

namespace Melretro.SharePoint.DiagnosticManager.CoreServices.Objects
{
    [Serializable]
    public class SPMetricInfoExtension : SPDataObject
    {
        public int Metric = 0;
        public string UsedFor = "";
        public string WMIObjectName = "";
        public string WMIObjectCounter = "";

        // Loads SPMetricInfoExtension from SQL ResultSet for Webservice
        public static SPMetricInfoExtension ReadDataReader(SqlDataReader dataReader)
        {            
            SPMetricInfoExtension obj = new SPMetricInfoExtension();
            // Metric and UsedFor are cast directly, so a DBNull in either column throws. The WMI
            // columns go through the nullable string helper.
            obj.Metric = (int)dataReader["Metric"];
            obj.UsedFor = (string)dataReader["UsedFor"];
            obj.WMIObjectName = getNullableString(dataReader, "WMIObjectName");
            obj.WMIObjectCounter = getNullableString(dataReader, "WMIObjectCounter");
            return obj;
        }

        // Sets SQL params for StoredProc:usp_SQLUpsertSPMetricInfo
        public override void LogLoadInsertParms(SqlParameter[] parameters, Logger logX)
        {
            //"@Metric", "@UsedFor", "@WMIObjectName", "@WMIObjectCounter" 
            foreach (SqlParameter param in parameters)
            {
                // Names are matched case-sensitively. Here @RETURN_VALUE is listed first, but it
                // behaves as it would anywhere in the switch: its value is left untouched.
                switch (param.ParameterName)
                {
                    // Store Output Params
                    case "@RETURN_VALUE":
                        // No logging
                        break;

                    case "@Metric":
                        param.Value = Metric;
                        break;
                    case "@UsedFor":
                        param.Value = UsedFor;
                        break;
                    case "@WMIObjectName":
                        param.Value = WMIObjectName;
                        break;
                    case "@WMIObjectCounter":
                        param.Value = WMIObjectCounter;
                        break;

                    // Unknown names are logged at Info level and cleared, to null if the parameter
                    // is nullable and to an empty string if not.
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
                }
                // Logs every parameter at Debug level after the switch, output parameters
                // included.
                logX.DebugFormat("{0} = {1}", param.ParameterName, param.Value);
            }
        }
    }
}
