/*
 * Reads a web-control detail row by creating an SPPageDetailWebControl and letting the inherited
 * two-argument ReadDataReader fill it; new hides the parent's one-argument reader.
 */
using System.Data.SqlClient;
using System;
using BBS.TracerX;

namespace Melretro.SharePoint.DiagnosticManager.CoreServices.Objects
{
    [Serializable]
    public class SPPageDetailWebControl : SPPageDetailControl
    {
        public new static SPPageDetailWebControl ReadDataReader(SqlDataReader dataReader)
        {
            SPPageDetailWebControl pgDetWebControl = new SPPageDetailWebControl();
            ReadDataReader(dataReader, pgDetWebControl);
            return pgDetWebControl;
        }

    }
}
