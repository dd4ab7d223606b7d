/*
 * Stores one collected sample of a web application's totals: site collection and managed path
 * counts, content database count and size, document and version sizes, the query outcome and an
 * Incomplete flag. ReadDataReader creates or refills an instance from a row. LogLoadInsertParms
 * copies each field into the stored-procedure parameter of the same name and logs it. These
 * samples form the trend series of SPSiteCollectionsGraphs.
 */
using System;
using System.Data.SqlClient;

using BBS.TracerX;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Objects;

namespace Melretro.SharePoint.DiagnosticManager.CoreServices.Objects
{
    [Serializable]    
    public class SPWebAppStats : SPDataObject
    {
        public string WebAppID = "";
        public DateTime UTCCollectionDateTime = MinDateTime();        
        public double TimeDeltaInSeconds = 0.0;
        public int SiteCollectionCount = 0;
        public int ManagedPathCount = 0;
        /// <summary>
        /// CDBCount is long but is read with the int helper, so the value read is an int widened to
        /// long.
        /// </summary>
        public long CDBCount = 0;
        public long CDBSizeSum = 0;
        public long DocumentSizeSum = 0;        
        public long VersionSizeSum = 0;
        /// <summary>
        /// Defaults to true, as in the other stats classes, so a sample built in code reads as
        /// successful.
        /// </summary>
        public bool ServerQuerySucceeded = true;
        public string ErrorMessage = "";
        public bool Incomplete = false;

        // Loads SPWebAppStats from SQL ResultSet for Webservice
        public static SPWebAppStats ReadDataReader(SqlDataReader dataReader)
        {            
            SPWebAppStats obj = new SPWebAppStats();
            return ReadDataReader(dataReader, obj);
        }

        /// <summary>
        /// WebAppID, the timestamp, the time delta, the two counts and the two size sums are cast
        /// directly, so a DBNull or a mismatched SQL type in any of them throws. The other five
        /// columns go through the SPDataObject nullable helpers.
        /// </summary>
        public static SPWebAppStats ReadDataReader(SqlDataReader dataReader, SPWebAppStats obj)
        {
            obj.WebAppID = (string)dataReader["WebAppID"];
            obj.UTCCollectionDateTime = (DateTime)dataReader["UTCCollectionDateTime"];
            obj.TimeDeltaInSeconds = (double)dataReader["TimeDeltaInSeconds"];
            obj.SiteCollectionCount = (int)dataReader["SiteCollectionCount"];
            obj.ManagedPathCount = (int)dataReader["ManagedPathCount"];
            obj.CDBCount = getNullableInt(dataReader, "CDBCount");
            // CDBSizeSum and DocumentSizeSum must come back as bigint, because an int column would
            // fail the unbox to long.
            obj.CDBSizeSum = (long)dataReader["CDBSizeSum"];
            obj.DocumentSizeSum = (long)dataReader["DocumentSizeSum"];            
            obj.VersionSizeSum = getNullableInt64(dataReader, "VersionSizeSum");
            obj.ServerQuerySucceeded = getNullableBool(dataReader, "ServerQuerySucceeded");
            obj.ErrorMessage = getNullableString(dataReader, "ErrorMessage");
            obj.Incomplete = getNullableBool(dataReader, "Incomplete");
            return obj;
        }

        // Sets SQL params for StoredProc:usp_SQLCallSPWebAppStatsInsert
        public override void LogLoadInsertParms(SqlParameter[] parameters, Logger logX)
        {
            // Parameters are set one at a time, so the array may hold any subset of the names
            // below, in any order.
            foreach (SqlParameter param in parameters)
            {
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
                    case "@SiteCollectionCount":
                        param.Value = SiteCollectionCount;
                        break;
                    case "@ManagedPathCount":
                        param.Value = ManagedPathCount;
                        break;
                    case "@CDBCount":
                        param.Value = CDBCount;
                        break;
                    case "@CDBSizeSum":
                        param.Value = CDBSizeSum;
                        break;
                    case "@DocumentSizeSum":
                        param.Value = DocumentSizeSum;
                        break;                    
                    case "@VersionSizeSum":
                        param.Value = VersionSizeSum;
                        break;
                    case "@ServerQuerySucceeded":
                        param.Value = ServerQuerySucceeded;
                        break;
                    case "@ErrorMessage":
                        param.Value = ErrorMessage;
                        break;
                    case "@Incomplete":
                        param.Value = Incomplete;
                        break;

                    // Unrecognised names are logged at Info level and set to null when IsNullable
                    // is true, otherwise to an empty string.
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
                // Every parameter, recognised or not, is logged at Debug level with the value it
                // now holds.
                logX.DebugFormat("{0} = {1}", param.ParameterName, param.Value);
            }
        }
    }
}
