/*
 * Moves one grooming step between the repository and memory: ReadDataReader builds an object from
 * the reader's current row, and LogLoadInsertParms hands its fields, by parameter name, to the
 * insert procedure.
 */
using System;
using System.Data.SqlClient;
using BBS.TracerX;

namespace Melretro.SharePoint.DiagnosticManager.CoreServices.Objects
{
    /// <summary>
    /// One step of a grooming run: which data was groomed, the cutoff used and how many rows went.
    /// All steps of one run share RunID.
    /// </summary>
    [Serializable]
    public class SPGroomingLog : SPDataObject
    {
        public Guid RunID;
        public DateTime UTCRunDateTime = MinDateTime();
        public String TableName = "";
        public DateTime UTCCutoffDateTime = MinDateTime();
        public int RowsDeleted;
        /// <summary>
        /// A step counts as succeeded unless set otherwise, and a null Succeeded column also reads
        /// back as true.
        /// </summary>
        public bool Succeeded = true;
        public String ErrorMessage = "";

        /// <summary>
        /// RunID and UTCRunDateTime are cast directly, so those columns must hold values. The other
        /// columns fall back to the field defaults when null: "" for text, MinDateTime for the
        /// cutoff, 0 rows and success.
        /// </summary>
        public static SPGroomingLog ReadDataReader(SqlDataReader dataReader)
        {
            return new SPGroomingLog()
            {
                RunID = (Guid)dataReader["RunID"],
                UTCRunDateTime = (DateTime)dataReader["UTCRunDateTime"],
                TableName = getNullableString(dataReader, "TableName", ""),
                UTCCutoffDateTime = getNullableDateTime(dataReader, "UTCCutoffDateTime", MinDateTime()),
                RowsDeleted = getNullableInt(dataReader, "RowsDeleted", 0),
                Succeeded = getNullableBool(dataReader, "Succeeded", true),
                ErrorMessage = getNullableString(dataReader, "ErrorMessage", "")
            };
        }

        public override void LogLoadInsertParms(SqlParameter[] parameters, Logger logX)
        {
            LoadNamedParms(parameters, logX, "@RunID", RunID, "@UTCRunDateTime", UTCRunDateTime, "@TableName", TableName,
                "@UTCCutoffDateTime", UTCCutoffDateTime, "@RowsDeleted", RowsDeleted, "@Succeeded", Succeeded,
                "@ErrorMessage", ErrorMessage);
        }
    }
}
