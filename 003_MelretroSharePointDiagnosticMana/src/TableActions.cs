/*
 * Holds a table name with two flags, Created and Updated, both false until a caller sets them.
 */
using System.Data.SqlClient;
using BBS.TracerX;

namespace Melretro.SharePoint.DiagnosticManager.CoreServices
{
    public class TableActions
    {
        public bool Created = false;
        public bool Updated = false;
        public string TableName = "";

        public TableActions(string Name)
        {
            TableName = Name;
        }
    }
}
