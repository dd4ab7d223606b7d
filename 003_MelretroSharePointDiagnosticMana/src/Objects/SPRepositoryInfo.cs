/*
 * Moves one name and value setting between the repository and the code, reading it from a query
 * row and passing both as named insert parameters.
 */
using System;
using System.Data.SqlClient;
using BBS.TracerX;

namespace Melretro.SharePoint.DiagnosticManager.CoreServices.Objects
{
    /// <summary>
    /// One repository setting: a name such as "ISPDM.Grooming.AlertsMaxDays" and its value as text.
    /// </summary>
    [Serializable]
    public class SPRepositoryInfo : SPDataObject
    {
        public String Name = "";
        public String Value = "";

        public static SPRepositoryInfo ReadDataReader(SqlDataReader dataReader)
        {
            // Name is cast directly, so a null Name throws; Value falls back to empty text.
            return new SPRepositoryInfo()
            {
                Name = (String)dataReader["Name"],
                Value = getNullableString(dataReader, "Value", "")
            };
        }

        public override void LogLoadInsertParms(SqlParameter[] parameters, Logger logX)
        {
            LoadNamedParms(parameters, logX, "@Name", Name, "@Value", Value);
        }
    }
}
