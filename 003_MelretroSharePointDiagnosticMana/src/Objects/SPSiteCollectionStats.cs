/*
 * Records one snapshot of a site collection's contents: counts of sites, lists, items, libraries,
 * folders, documents and versions, their sizes, and the outcome of the query that gathered them.
 * The one-argument ReadDataReader makes a new object and hands it to the two-argument form, which
 * fills a given one. LogLoadInsertParms goes the other way: it writes each field into the
 * stored-procedure parameter of the same name and logs it. Instances also make up the trend lists
 * of SPListsGraphs and SPSitesGraphs.
 */
using System;
using System.Data.SqlClient;

using BBS.TracerX;

namespace Melretro.SharePoint.DiagnosticManager.CoreServices.Objects
{
    [Serializable]
    public class SPSiteCollectionStats : SPDataObject
    {
        /// <summary>
        /// SCID has no initializer, so a new instance holds 0 until a row is read.
        /// </summary>
        public int SCID;
        public string SiteCollectionGUID = "";
        /// <summary>
        /// Starts at the value returned by SPDataObject.MinDateTime(), the same starting point the
        /// other stats classes use.
        /// </summary>
        public DateTime UTCCollectionDateTime = MinDateTime();
        /// <summary>
        /// ReadDataReader unboxes this directly as double, so the column must come back as SQL
        /// float.
        /// </summary>
        public double TimeDeltaInSeconds = 0.0;
        public int SiteCount = 0;
        public int ListCount = 0;
        public int ListItemCount = 0;
        public int LibraryCount = 0;
        public int FolderCount = 0;
        public int DocumentCount = 0;
        public Int64 DocumentSize = 0;               
        public int VersionCount = 0;
        public Int64 VersionSize = 0;
        /// <summary>
        /// Defaults to true, so an instance built in code counts as a successful query until it is
        /// set otherwise.
        /// </summary>
        public bool ServerQuerySucceeded = true;
        public string ErrorMessage = "";
        public bool Incomplete = false;

        // Loads SPSiteCollectionStats from SQL ResultSet for Webservice
        public static SPSiteCollectionStats ReadDataReader(SqlDataReader dataReader)
        {            
            SPSiteCollectionStats obj = new SPSiteCollectionStats();
            return ReadDataReader(dataReader, obj);
        }

        public static SPSiteCollectionStats ReadDataReader(SqlDataReader dataReader, SPSiteCollectionStats obj)
        {
            // Every column up to DocumentSize is required. A DBNull or a type mismatch in any of
            // them makes its cast throw, and the call returns no object.
            obj.SCID = (int)dataReader["SCID"];
            obj.SiteCollectionGUID = (string)dataReader["SiteCollectionGUID"];
            obj.UTCCollectionDateTime = (DateTime)dataReader["UTCCollectionDateTime"];
            obj.TimeDeltaInSeconds = (double)dataReader["TimeDeltaInSeconds"];
            obj.SiteCount = (int)dataReader["SiteCount"];
            obj.ListCount = (int)dataReader["ListCount"];
            obj.ListItemCount = (int)dataReader["ListItemCount"];
            obj.LibraryCount = (int)dataReader["LibraryCount"];
            obj.FolderCount = (int)dataReader["FolderCount"];
            obj.DocumentCount = (int)dataReader["DocumentCount"];            
            obj.DocumentSize = (long)dataReader["DocumentSize"];
            // From VersionCount on, columns go through the SPDataObject nullable helpers instead
            // of direct casts.
            obj.VersionCount = getNullableInt(dataReader, "VersionCount");
            obj.VersionSize = getNullableInt64(dataReader, "VersionSize");
            obj.ServerQuerySucceeded = getNullableBool(dataReader, "ServerQuerySucceeded"); 
            obj.ErrorMessage = getNullableString(dataReader, "ErrorMessage");
            obj.Incomplete = getNullableBool(dataReader, "Incomplete");
            return obj;
        }

        // Sets SQL params for StoredProc:usp_SQLCallSPSiteCollectionStatsInsert
        public override void LogLoadInsertParms(SqlParameter[] parameters, Logger logX)
        {
            // Each parameter is handled on its own, so the array may hold any subset of these
            // names, in any order.
            foreach (SqlParameter param in parameters)
            {
                // Names must match exactly, including the @ prefix and case. For example,
                // "@SiteCount" gets SiteCount, but "SiteCount" falls to the default branch.
                switch (param.ParameterName)
                {
                    case "@SCID":
                        param.Value = SCID;
                        break;
                    case "@SiteCollectionGUID":
                        param.Value = SiteCollectionGUID;
                        break;
                    case "@UTCCollectionDateTime":
                        param.Value = UTCCollectionDateTime;
                        break;
                    case "@TimeDeltaInSeconds":
                        param.Value = TimeDeltaInSeconds;
                        break;
                    case "@SiteCount":
                        param.Value = SiteCount;
                        break;
                    case "@ListCount":
                        param.Value = ListCount;
                        break;
                    case "@ListItemCount":
                        param.Value = ListItemCount;
                        break;
                    case "@LibraryCount":
                        param.Value = LibraryCount;
                        break;
                    case "@FolderCount":
                        param.Value = FolderCount;
                        break;
                    case "@DocumentCount":
                        param.Value = DocumentCount;
                        break;                    
                    case "@DocumentSize":
                        param.Value = DocumentSize;
                        break;
                    case "@VersionCount":
                        param.Value = VersionCount;
                        break;
                    case "@VersionSize":
                        param.Value = VersionSize;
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

                    // Unknown names are logged at Info level and blanked: null if IsNullable is
                    // set, otherwise an empty string.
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
                // Writes every name and value to the Debug log, after the switch has set or
                // skipped it.
                logX.DebugFormat("{0} = {1}", param.ParameterName, param.Value);
            }
        }
    }
}
