/*
 * Maps one repository row of console text to an object and back: ReadDataReader builds it from a
 * query row, and LogLoadInsertParms hands its three values to the insert parameters under matching
 * names.
 */
using System;
using System.Data.SqlClient;
using BBS.TracerX;

namespace Melretro.SharePoint.DiagnosticManager.CoreServices.Objects
{
    /// <summary>
    /// A text the console shows, kept in the repository under a fixed ID (seeded by MessageInit).
    /// </summary>
    [Serializable]
    public class SPMessageText : SPDataObject
    {
        public int SPMessageTextID;
        public String Title = "";
        public String MessageText = "";

        public static SPMessageText ReadDataReader(SqlDataReader dataReader)
        {
            // The ID is cast directly, so a null or non-int SPMessageTextID column throws; Title
            // and MessageText fall back to empty strings.
            return new SPMessageText()
            {
                SPMessageTextID = (int)dataReader["SPMessageTextID"],
                Title = getNullableString(dataReader, "Title", ""),
                MessageText = getNullableString(dataReader, "MessageText", "")
            };
        }

        public override void LogLoadInsertParms(SqlParameter[] parameters, Logger logX)
        {
            LoadNamedParms(parameters, logX, "@SPMessageTextID", SPMessageTextID, "@Title", Title, "@MessageText", MessageText);
        }
    }
}
