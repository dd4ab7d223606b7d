/*
 * Reads an HTML-control detail row by creating an SPPageDetailHTMLControl and letting the
 * inherited two-argument ReadDataReader fill it; new hides the parent's one-argument reader.
 */
using System.Data.SqlClient;
using System;
using BBS.TracerX;

namespace Melretro.SharePoint.DiagnosticManager.CoreServices.Objects
{
    [Serializable]
    public class SPPageDetailHTMLControl : SPPageDetailControl
    {

        public new static SPPageDetailHTMLControl ReadDataReader(SqlDataReader dataReader)
        {
            SPPageDetailHTMLControl pgDetailHTMLCtl = new SPPageDetailHTMLControl();
            ReadDataReader(dataReader, pgDetailHTMLCtl);
            return pgDetailHTMLCtl;
        }

    }
}
