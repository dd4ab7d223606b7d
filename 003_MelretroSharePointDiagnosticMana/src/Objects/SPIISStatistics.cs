/*
 * Moves one server's IIS facts between the repository and memory: ReadDataReader builds an object
 * from the reader's current row, and LogLoadInsertParms passes its fields to the insert procedure
 * by parameter name.
 */
using System;
using System.Data.SqlClient;
using BBS.TracerX;

namespace Melretro.SharePoint.DiagnosticManager.CoreServices.Objects
{
    /// <summary>
    /// The IIS facts of one collection on a server, beside its SPOSStatistics row. The groom
    /// procedure takes only UTCCollectionDateTime, as the cutoff.
    /// </summary>
    [Serializable]
    public class SPIISStatistics : SPDataObject
    {
        public int SPServerID;
        public DateTime UTCCollectionDateTime = MinDateTime();
        public String IISVersion = "";
        public String IISServiceState = "";
        public String ASPNetVersion = "";

        /// <summary>
        /// SPServerID and UTCCollectionDateTime are cast directly, so those columns must hold
        /// values. A null version or service state reads back as "".
        /// </summary>
        public static SPIISStatistics ReadDataReader(SqlDataReader dataReader)
        {
            return new SPIISStatistics()
            {
                SPServerID = (int)dataReader["SPServerID"],
                UTCCollectionDateTime = (DateTime)dataReader["UTCCollectionDateTime"],
                IISVersion = getNullableString(dataReader, "IISVersion", ""),
                IISServiceState = getNullableString(dataReader, "IISServiceState", ""),
                ASPNetVersion = getNullableString(dataReader, "ASPNetVersion", "")
            };
        }

        public override void LogLoadInsertParms(SqlParameter[] parameters, Logger logX)
        {
            // SPServerID and UTCCollectionDateTime together identify the collection this row
            // belongs to.
            LoadNamedParms(parameters, logX, "@SPServerID", SPServerID, "@UTCCollectionDateTime", UTCCollectionDateTime,
                "@IISVersion", IISVersion, "@IISServiceState", IISServiceState, "@ASPNetVersion", ASPNetVersion);
        }
    }
}
