/*
 * Holds farm-wide object totals read from a result set, from web applications down to versions,
 * plus an Incomplete flag. The one-argument ReadDataReader creates a fresh instance and passes it
 * to the two-argument overload, which fills an existing one. Every column is read through the
 * nullable helpers. The type is only read from the database: its LogLoadInsertParms throws.
 */
using System;
using System.Data.SqlClient;

using BBS.TracerX;

namespace Melretro.SharePoint.DiagnosticManager.CoreServices.Objects
{
    [Serializable]
    public class SPObjectCounts : SPDataObject
    {
        // From dbo.usp_mgmtdata_SQLQuerySPObjectCountsStats...
        public int WebApplications = 0;
        public int SiteCollections = 0;
        public int Sites = 0;
        public int ManagedPaths = 0;
        public int ContentDatabases = 0;        
        public int Lists = 0;
        public int ListItems = 0;
        public int Libraries = 0;
        public int Folders = 0;
        public int Documents = 0;                
        public int Versions = 0;
        public bool Incomplete = false;

        // Loads SPObjectCounts from SQL ResultSet for Webservice
        public static SPObjectCounts ReadDataReader(SqlDataReader dataReader)
        {            
            SPObjectCounts obj = new SPObjectCounts();
            return SPObjectCounts.ReadDataReader(dataReader, obj);
        }

        /// <summary>
        /// Overwrites all twelve fields of the given object from the current row and returns the
        /// same reference, so a caller can refill an instance it already holds.
        /// </summary>
        public static SPObjectCounts ReadDataReader(SqlDataReader dataReader, SPObjectCounts obj)
        {
            obj.WebApplications = getNullableInt(dataReader, "WebApplications");
            obj.SiteCollections = getNullableInt(dataReader, "SiteCollections");
            obj.Sites = getNullableInt(dataReader, "Sites");
            obj.ManagedPaths = getNullableInt(dataReader, "ManagedPaths");
            obj.ContentDatabases = getNullableInt(dataReader, "ContentDatabases");
            obj.Lists = getNullableInt(dataReader, "Lists");
            obj.ListItems = getNullableInt(dataReader, "ListItems");
            obj.Libraries = getNullableInt(dataReader, "Libraries");
            obj.Folders = getNullableInt(dataReader, "Folders");
            obj.Documents = getNullableInt(dataReader, "Documents");
            obj.Versions = getNullableInt(dataReader, "Versions");
            obj.Incomplete = getNullableBool(dataReader, "Incomplete");
            return obj;
        }

        /// <summary>
        /// This always throws, so an SPObjectCounts cannot be used by code that fills insert
        /// parameters through this override.
        /// </summary>
        public override void LogLoadInsertParms(SqlParameter[] parameters, Logger logX)
        {
            throw new Exception("Not implemented for SPObjectCounts on purpose!");
        }

    }
}
