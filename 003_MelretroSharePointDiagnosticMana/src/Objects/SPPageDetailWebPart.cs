/*
 * Reads a web-part detail row by creating an SPPageDetailWebPart and letting the inherited
 * two-argument ReadDataReader fill it; new hides the parent's one-argument reader.
 */
using System.Data.SqlClient;
using System;
using BBS.TracerX;

namespace Melretro.SharePoint.DiagnosticManager.CoreServices.Objects
{
    [Serializable]
    public class SPPageDetailWebPart : SPPageDetailControl
    {

        public new static SPPageDetailWebPart ReadDataReader(SqlDataReader dataReader)
        {
            SPPageDetailWebPart pgDetailWebPart = new SPPageDetailWebPart();
            ReadDataReader(dataReader, pgDetailWebPart);
            return pgDetailWebPart;
        }

    }
}
