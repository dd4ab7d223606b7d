/*
 * Records per server and page whether the page is active, read from a query row and written back
 * as three named insert parameters.
 */
using System;
using System.Data.SqlClient;
using BBS.TracerX;

namespace Melretro.SharePoint.DiagnosticManager.CoreServices.Objects
{
    /// <summary>
    /// Whether a monitored page is loaded through one server of its farm.
    /// </summary>
    [Serializable]
    public class SPServerPageActivation : SPDataObject
    {
        public int SPServerID;
        public int SPMonitoredPageID;
        /// <summary>
        /// Both constructors leave Active true, so a new activation counts as active until set
        /// otherwise.
        /// </summary>
        public bool Active = true;

        public SPServerPageActivation()
        {
        }

        public SPServerPageActivation(int serverID, int pageID)
        {
            SPServerID = serverID;
            SPMonitoredPageID = pageID;
        }

        public static SPServerPageActivation ReadDataReader(SqlDataReader dataReader)
        {
            // The two IDs are cast directly and throw on null; Active falls back to true, in step
            // with the field's default.
            return new SPServerPageActivation((int)dataReader["SPServerID"], (int)dataReader["SPMonitoredPageID"])
            {
                Active = getNullableBool(dataReader, "Active", true)
            };
        }

        public override void LogLoadInsertParms(SqlParameter[] parameters, Logger logX)
        {
            LoadNamedParms(parameters, logX, "@SPServerID", SPServerID, "@SPMonitoredPageID", SPMonitoredPageID, "@Active", Active);
        }
    }
}
