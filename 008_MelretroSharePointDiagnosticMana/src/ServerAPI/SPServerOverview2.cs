/*
 * Wraps a server overview and fills its rollup, snapshot, service and alert data only when first
 * read. A getter that finds its field null replaces the whole wrapped object with a fresh one
 * fetched by server ID. Diet drops the heavy fields so that a later read fetches them again. The
 * implicit conversion returns whichever object is wrapped at that moment. Three history-style
 * properties throw on any read.
 */
using System;
using System.Collections.Generic;

using Melretro.SharePoint.DiagnosticManager.CoreServices.Objects;

namespace Melretro.SharePoint.DiagnosticManager.ManagementConsole.ServerAPI
{
	[Serializable]
	public class SPServerOverview2
    {
        /// <summary>
        /// A refetch replaces this reference rather than editing the old object. An overview taken
        /// earlier through the implicit conversion keeps the old data.
        /// </summary>
        private SPServerOverview _internalOverview;
        public SPServerOverview2(SPServerOverview overview)
        {
            _internalOverview = overview;
        }

        public static implicit operator SPServerOverview(SPServerOverview2 arg1)
        {
            // A null wrapper throws here instead of converting to null.
            return arg1._internalOverview;
        }

        public SPMonitoredServer server
        {
            get { return _internalOverview.server; }
        }

        public SPServerMainStatus statusRollup
        {
            get
            {
                // The remote call runs only while the field is null. If a fetch still returns null
                // for it, every later read repeats the call. The fetch uses the server ID, so
                // server itself must never be null.
                if (_internalOverview.statusRollup == null)
                {
                    // grab em
                    _internalOverview = API.RemoteControl.GetServerOverview(_internalOverview.server.SPServerID, 0);
                }
                return _internalOverview.statusRollup;
            }
        }

        public SPPageStatusRollup pageStatusRollup
        {
            get
            {
                if (_internalOverview.pageStatusRollup == null)
                {
                    // grab em
                    _internalOverview = API.RemoteControl.GetServerOverview(_internalOverview.server.SPServerID, 0);
                }
                return _internalOverview.pageStatusRollup;
            }
        }

        public SPStatCollection osSnapshot
        {
            get
            {
                if (_internalOverview.osSnapshot == null)
                {
                    // grab em
                    _internalOverview = API.RemoteControl.GetServerOverview(_internalOverview.server.SPServerID, 0);
                }
                return _internalOverview.osSnapshot;
            }
        }

        public List<SPOSWMIService> osServices
        {
            get
            {
                if (_internalOverview.osServices == null)
                {
                    // grab em
                    _internalOverview = API.RemoteControl.GetServerOverview(_internalOverview.server.SPServerID, 0);
                }
                return _internalOverview.osServices;
            }
        }

        public List<SPAlert> currentAlerts
        {
            get
            {
                if (_internalOverview.currentAlerts == null)
                {
                    // grab em
                    _internalOverview = API.RemoteControl.GetServerOverview(_internalOverview.server.SPServerID, 0);
                }
                return _internalOverview.currentAlerts;
            }
        }

        /// <summary>
        /// Clears every heavy field except server and osServices, so reading osServices after Diet
        /// needs no fetch. The next read of any cleared property swaps in a whole new object. The
        /// other cleared fields then hold whatever that one fetch returned.
        /// </summary>
        public void Diet()
        {
            _internalOverview.statusRollup = null;
            _internalOverview.pageStatusRollup = null;
            _internalOverview.liveStatusRollup = null;
            _internalOverview.osSnapshot = null;
            _internalOverview.statHistory = null;
            _internalOverview.iisHistory = null;
            _internalOverview.currentAlerts = null;
        }


        /// <summary>
        /// Reading any of these three throws, yet Diet still clears their backing fields on the
        /// wrapped object.
        /// </summary>
        public SPServerMainStatus liveStatusRollup { get { throw new Exception("Don't us this method!"); } }
        public List<SPOSStatistics> statHistory { get { throw new Exception("Don't us this method!"); } }
        public List<SPIISStatistics> iisHistory { get { throw new Exception("Don't us this method!"); } }
    }
}
