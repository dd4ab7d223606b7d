/*
 * Wraps stored procedure calls for alerts, IIS statistics and SharePoint page statistics in static
 * methods that mostly share one shape. Each method names a procedure and builds an
 * InputParamsMapper whose anonymous method writes the caller's arguments into the SqlParameter
 * array from index 1 upward. It then hands both to GetSPDataObjectList. Read methods also pass a
 * row callback that turns each row it receives into an SPAlert, SPIISStatistics or SPPageStatistic
 * through that type's ReadDataReader, appends it to a local list and returns the list. Clear and
 * disable methods pass null for the callback and return nothing, while ClearAlert goes through
 * RunStandardInsert instead, and every method runs inside a logX.DebugCall scope.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;

using BBS.TracerX;

using Melretro.SharePoint.DiagnosticManager.CoreServices.Objects;

namespace Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers
{
    public static partial class RepositoryHelper
    {
        #region Alerts

        /// <summary>
        /// Returns the alerts that p_GetCurrentSPAlerts_byPage yields for one monitored page. The
        /// list is created up front, so the caller gets an empty list, not null, when no rows reach
        /// the callback.
        /// </summary>
        public static List<SPAlert> GetCurrentSPAlerts_byPage(int SPMonitoredPageID)
        {
            // The using block disposes the TracerX call scope on every exit path, so the trace of
            // the call is closed even when the query throws.
            using (logX.DebugCall())
            {
                List<SPAlert> ret = new List<SPAlert>();

                String strSPName = "p_GetCurrentSPAlerts_byPage";
                // The anonymous method captures SPMonitoredPageID and copies it into slot 1 of the
                // parameter array; slot 0 is never written by these mappers. The slot indices must
                // match the procedure's parameter order, and reordering the procedure's parameters
                // would silently misassign the values.
                InputParamsMapper inputParamsMapper = new InputParamsMapper(delegate(SqlParameter[] parameters, Logger log)
                {
                    logX.DebugFormat("SPMonitoredPageID = {0}", SPMonitoredPageID);
                    parameters[1].Value = SPMonitoredPageID;
                });

                // Each row handed to the callback becomes one SPAlert appended to ret, so the list
                // keeps the order in which the procedure returns its rows.
                GetSPDataObjectList(strSPName, inputParamsMapper, delegate(SqlDataReader dataReader)
                {
                    ret.Add(SPAlert.ReadDataReader(dataReader));
                });

                return ret;

            }
        }

        /// <summary>
        /// Same flow as GetCurrentSPAlerts_byPage, with AsOfUTC passed to a separate procedure as a
        /// second input.
        /// </summary>
        public static List<SPAlert> GetCurrentAsOfSPAlerts_byPage(int SPMonitoredPageID, DateTime AsOfUTC)
        {
            using (logX.DebugCall())
            {
                List<SPAlert> ret = new List<SPAlert>();

                String strSPName = "p_GetCurrentAsOfSPAlerts_byPage";
                InputParamsMapper inputParamsMapper = new InputParamsMapper(delegate(SqlParameter[] parameters, Logger log)
                {
                    logX.DebugFormat("SPMonitoredPageID = {0}", SPMonitoredPageID);
                    logX.DebugFormat("AsOfUTC = {0}", AsOfUTC);
                    parameters[1].Value = SPMonitoredPageID;
                    // AsOfUTC is sent as given, and its DateTimeKind is neither checked nor
                    // converted here, so a local-time value reaches the procedure unchanged.
                    parameters[2].Value = AsOfUTC;
                });

                GetSPDataObjectList(strSPName, inputParamsMapper, delegate(SqlDataReader dataReader)
                {
                    ret.Add(SPAlert.ReadDataReader(dataReader));
                });

                return ret;

            }
        }

        /// <summary>
        /// Narrows the current-alert query to one server and one page, using the same list-building
        /// callback as the page-only variant.
        /// </summary>
        public static List<SPAlert> GetCurrentSPAlerts_byServerPage(int SPServerID, int SPMonitoredPageID)
        {
            using (logX.DebugCall())
            {
                List<SPAlert> ret = new List<SPAlert>();

                String strSPName = "p_GetCurrentSPAlerts_byServerPage";
                InputParamsMapper inputParamsMapper = new InputParamsMapper(delegate(SqlParameter[] parameters, Logger log)
                {
                    logX.DebugFormat("SPServerID = {0}", SPServerID);
                    logX.DebugFormat("SPMonitoredPageID = {0}", SPMonitoredPageID);
                    // Slot order follows argument order: the server goes in slot 1 and the page in
                    // slot 2.
                    parameters[1].Value = SPServerID;
                    parameters[2].Value = SPMonitoredPageID;
                });

                GetSPDataObjectList(strSPName, inputParamsMapper, delegate(SqlDataReader dataReader)
                {
                    ret.Add(SPAlert.ReadDataReader(dataReader));
                });

                return ret;

            }
        }

        /// <summary>
        /// Combines the server and page filter with an as-of time, filling three parameter slots.
        /// </summary>
        public static List<SPAlert> GetCurrentAsOfSPAlerts_byServerPage(int SPServerID, int SPMonitoredPageID, DateTime AsOfUTC)
        {
            using (logX.DebugCall())
            {
                List<SPAlert> ret = new List<SPAlert>();

                String strSPName = "p_GetCurrentAsOfSPAlerts_byServerPage";
                InputParamsMapper inputParamsMapper = new InputParamsMapper(delegate(SqlParameter[] parameters, Logger log)
                {
                    logX.DebugFormat("SPServerID = {0}", SPServerID);
                    logX.DebugFormat("SPMonitoredPageID = {0}", SPMonitoredPageID);
                    logX.DebugFormat("AsOfUTC = {0}", AsOfUTC);
                    // For SPServerID 4, SPMonitoredPageID 12 and an AsOfUTC value, the array
                    // receives 4 at index 1, 12 at index 2 and the timestamp at index 3.
                    parameters[1].Value = SPServerID;
                    parameters[2].Value = SPMonitoredPageID;
                    parameters[3].Value = AsOfUTC;
                });

                GetSPDataObjectList(strSPName, inputParamsMapper, delegate(SqlDataReader dataReader)
                {
                    ret.Add(SPAlert.ReadDataReader(dataReader));
                });

                return ret;

            }
        }

        /// <summary>
        /// Unlike the other clear methods, this one builds an SPAlert that carries only AlertID and
        /// passes it to RunStandardInsert under p_ClearAlert. Which of its properties become
        /// parameters is therefore decided inside RunStandardInsert, not by a mapper here.
        /// </summary>
        public static void ClearAlert(int AlertID)
        {
            using (logX.DebugCall())
            {
                SPAlert spAlert = new SPAlert();
                spAlert.AlertID = AlertID;
                RepositoryHelper.RunStandardInsert("p_ClearAlert", spAlert);
            }
        }

        /// <summary>
        /// Clears the alerts tied to one farm through p_ClearSPMonitoredFarmAlerts, with the farm
        /// ID in slot 1.
        /// </summary>
        public static void ClearSPMonitoredFarmAlerts(int SPFarmID)
        {
            using (logX.DebugCall())
            {
                List<SPAlert> ret = new List<SPAlert>();

                String strSPName = "p_ClearSPMonitoredFarmAlerts";
                InputParamsMapper inputParamsMapper = new InputParamsMapper(delegate(SqlParameter[] parameters, Logger log)
                {
                    logX.DebugFormat("SPFarmID = {0}", SPFarmID);
                    parameters[1].Value = SPFarmID;
                });

                // Null is passed for the row callback because the procedure is run only for its
                // effect, and nothing is read back into objects.
                GetSPDataObjectList(strSPName, inputParamsMapper, null);
            }
        }

        /// <summary>
        /// Takes the same farm ID as the clear variant but adds a timestamp in slot 2, which is
        /// sent to p_DisableSPMonitoredFarmAlerts.
        /// </summary>
        public static void DisableSPMonitoredFarmAlerts(int SPFarmID)
        {
            using (logX.DebugCall())
            {
                List<SPAlert> ret = new List<SPAlert>();

                String strSPName = "p_DisableSPMonitoredFarmAlerts";
                InputParamsMapper inputParamsMapper = new InputParamsMapper(delegate(SqlParameter[] parameters, Logger log)
                {
                    logX.DebugFormat("SPFarmID = {0}", SPFarmID);
                    parameters[1].Value = SPFarmID;
                    // DateTime.UtcNow is read when the mapper runs, so the value sent marks the
                    // moment the parameters are filled, not the moment the method was entered.
                    parameters[2].Value = DateTime.UtcNow;
                });

                GetSPDataObjectList(strSPName, inputParamsMapper, null);
            }
        }

        /// <summary>
        /// WebAppID is a string here, unlike the integer IDs of the farm, site collection, site and
        /// list variants, and it is passed to the procedure unchanged.
        /// </summary>
        public static void ClearSPWebAppAlerts(String WebAppID)
        {
            using (logX.DebugCall())
            {
                List<SPAlert> ret = new List<SPAlert>();

                String strSPName = "p_ClearSPWebAppAlerts";
                InputParamsMapper inputParamsMapper = new InputParamsMapper(delegate(SqlParameter[] parameters, Logger log)
                {
                    logX.DebugFormat("WebAppID = {0}", WebAppID);
                    parameters[1].Value = WebAppID;
                });


                GetSPDataObjectList(strSPName, inputParamsMapper, null);
            }
        }

        /// <summary>
        /// Disables web application alerts by sending the string WebAppID in slot 1 and the current
        /// UTC time in slot 2.
        /// </summary>
        public static void DisableSPWebAppAlerts(String WebAppID)
        {
            using (logX.DebugCall())
            {
                List<SPAlert> ret = new List<SPAlert>();

                String strSPName = "p_DisableSPWebAppAlerts";
                InputParamsMapper inputParamsMapper = new InputParamsMapper(delegate(SqlParameter[] parameters, Logger log)
                {
                    logX.DebugFormat("WebAppID = {0}", WebAppID);
                    parameters[1].Value = WebAppID;
                    parameters[2].Value = DateTime.UtcNow;
                });

                GetSPDataObjectList(strSPName, inputParamsMapper, null);
            }
        }

        /// <summary>
        /// Two values identify the content database: DBName in slot 1 and WebAppID in slot 2.
        /// contentDb is first dereferenced inside the mapper, so a null argument fails only when
        /// the mapper is invoked.
        /// </summary>
        public static void ClearContentDBAlerts(SPWebAppContentDB contentDb)
        {
            using (logX.DebugCall())
            {
                List<SPAlert> ret = new List<SPAlert>();

                String strSPName = "p_ClearSPContentDBAlerts";
                InputParamsMapper inputParamsMapper = new InputParamsMapper(delegate(SqlParameter[] parameters, Logger log)
                {
                    logX.DebugFormat("Instance = {0}", contentDb.DBName);
                    logX.DebugFormat("WebAppID = {0}", contentDb.WebAppID);
                    parameters[1].Value = contentDb.DBName;
                    parameters[2].Value = contentDb.WebAppID;
                });

                GetSPDataObjectList(strSPName, inputParamsMapper, null);
            }
        }

        /// <summary>
        /// Clears site collection alerts for one SCID, with the ID in slot 1 and no timestamp.
        /// </summary>
        public static void ClearSPSiteCollectionAlerts(int SCID)
        {
            using (logX.DebugCall())
            {
                List<SPAlert> ret = new List<SPAlert>();

                String strSPName = "p_ClearSPSiteCollectionAlerts";
                InputParamsMapper inputParamsMapper = new InputParamsMapper(delegate(SqlParameter[] parameters, Logger log)
                {
                    logX.DebugFormat("SCID = {0}", SCID);
                    parameters[1].Value = SCID;
                });

                GetSPDataObjectList(strSPName, inputParamsMapper, null);
            }
        }

        /// <summary>
        /// Disable counterpart of ClearSPSiteCollectionAlerts, which sends the current UTC time in
        /// slot 2.
        /// </summary>
        public static void DisableSPSiteCollectionAlerts(int SCID)
        {
            using (logX.DebugCall())
            {
                List<SPAlert> ret = new List<SPAlert>();

                String strSPName = "p_DisableSPSiteCollectionAlerts";
                InputParamsMapper inputParamsMapper = new InputParamsMapper(delegate(SqlParameter[] parameters, Logger log)
                {
                    logX.DebugFormat("SCID = {0}", SCID);
                    parameters[1].Value = SCID;
                    parameters[2].Value = DateTime.UtcNow;
                });

                GetSPDataObjectList(strSPName, inputParamsMapper, null);
            }
        }

        /// <summary>
        /// Clears alerts for one site by SPSiteID, following the same single-slot, no-callback
        /// pattern.
        /// </summary>
        public static void ClearSPSiteAlerts(int SPSiteID)
        {
            using (logX.DebugCall())
            {
                List<SPAlert> ret = new List<SPAlert>();

                String strSPName = "p_ClearSPSiteAlerts";
                InputParamsMapper inputParamsMapper = new InputParamsMapper(delegate(SqlParameter[] parameters, Logger log)
                {
                    logX.DebugFormat("SPSiteID = {0}", SPSiteID);
                    parameters[1].Value = SPSiteID;
                });

                GetSPDataObjectList(strSPName, inputParamsMapper, null);
            }
        }

        /// <summary>
        /// Clears alerts for one list by SPListID; like the site variant, it has no disable
        /// counterpart alongside it.
        /// </summary>
        public static void ClearSPListAlerts(int SPListID)
        {
            using (logX.DebugCall())
            {
                List<SPAlert> ret = new List<SPAlert>();

                String strSPName = "p_ClearSPListAlerts";
                InputParamsMapper inputParamsMapper = new InputParamsMapper(delegate(SqlParameter[] parameters, Logger log)
                {
                    logX.DebugFormat("SPListID = {0}", SPListID);
                    parameters[1].Value = SPListID;
                });

                GetSPDataObjectList(strSPName, inputParamsMapper, null);
            }
        }
        #endregion

        #region IIS

        /// <summary>
        /// Returns the IIS statistics rows for one server. The procedure name is read from a class
        /// member rather than written as a literal, so renaming the procedure means changing that
        /// member.
        /// </summary>
        public static List<SPIISStatistics> GetSPIISStatistics_bySPServerID(int SPServerID)
        {
            using (logX.DebugCall())
            {
                List<SPIISStatistics> ret = new List<SPIISStatistics>();

                String strSPName = GetSPIISStatistics_bySPServerID_StoredProcedure;
                InputParamsMapper inputParamsMapper = new InputParamsMapper(delegate(SqlParameter[] parameters, Logger log)
                {
                    logX.DebugFormat("SPServerID = {0}", SPServerID);
                    parameters[1].Value = SPServerID;
                });

                GetSPDataObjectList(strSPName, inputParamsMapper, delegate(SqlDataReader dataReader)
                {
                    // Each row becomes one SPIISStatistics through its ReadDataReader, in the
                    // order the procedure returns the rows.
                    ret.Add(SPIISStatistics.ReadDataReader(dataReader));
                });

                return ret;
            }
        }

        /// <summary>
        /// Like GetSPIISStatistics_bySPServerID, but with a row limit passed as a second input.
        /// </summary>
        public static List<SPIISStatistics> GetSPIISStatistics_bySPServerID_wMax(int SPServerID, int statCount)
        {
            using (logX.DebugCall())
            {
                List<SPIISStatistics> ret = new List<SPIISStatistics>();

                String strSPName = GetSPIISStatistics_bySPServerID_wMax_StoredProcedure;
                InputParamsMapper inputParamsMapper = new InputParamsMapper(delegate(SqlParameter[] parameters, Logger log)
                {
                    logX.DebugFormat("SPServerID = {0}", SPServerID);
                    logX.DebugFormat("statCount = {0}", statCount);
                    parameters[1].Value = SPServerID;
                    // statCount is sent unchecked, so zero or a negative count reaches the
                    // procedure as given, and the procedure alone decides how to treat it.
                    parameters[2].Value = statCount;
                });

                GetSPDataObjectList(strSPName, inputParamsMapper, delegate(SqlDataReader dataReader)
                {
                    ret.Add(SPIISStatistics.ReadDataReader(dataReader));
                });

                return ret;
            }
        }

        #endregion

        #region SharePoint Pages
        /// <summary>
        /// Null is passed as the mapper because this procedure takes no caller inputs, and every
        /// row received becomes one SPPageStatistic.
        /// </summary>
        public static List<SPPageStatistic> GetSPPageStatistics()
        {
            using (logX.DebugCall())
            {
                List<SPPageStatistic> ret = new List<SPPageStatistic>();
                GetSPDataObjectList(GetSPPageStatistics_StoredProcedure, null, delegate(SqlDataReader dataReader)
                {
                    ret.Add(SPPageStatistic.ReadDataReader(dataReader));
                });

                return ret;
            }
        }

        /// <summary>
        /// Filters page statistics to one server, with SPServerID in slot 1 and the procedure name
        /// taken from a class member.
        /// </summary>
        public static List<SPPageStatistic> GetSPPageStatistics_bySPServerID(int SPServerID)
        {
            using (logX.DebugCall())
            {
                List<SPPageStatistic> ret = new List<SPPageStatistic>();

                String strSPName = GetSPPageStatistics_bySPServerID_StoredProcedure;
                InputParamsMapper inputParamsMapper = new InputParamsMapper(delegate(SqlParameter[] parameters, Logger log)
                {
                    logX.DebugFormat("SPServerID = {0}", SPServerID);
                    parameters[1].Value = SPServerID;
                });

                GetSPDataObjectList(strSPName, inputParamsMapper, delegate(SqlDataReader dataReader)
                {
                    ret.Add(SPPageStatistic.ReadDataReader(dataReader));
                });

                return ret;
            }
        }

        /// <summary>
        /// Filters by both server and monitored page, sending them in argument order to slots 1 and
        /// 2.
        /// </summary>
        public static List<SPPageStatistic> GetSPPageStatistics_bySPServerIDPageID(int SPServerID, int SPMonitoredPageID)
        {
            using (logX.DebugCall())
            {
                List<SPPageStatistic> ret = new List<SPPageStatistic>();

                String strSPName = GetSPPageStatistics_bySPServerIDPageID_StoredProcedure;
                InputParamsMapper inputParamsMapper = new InputParamsMapper(delegate(SqlParameter[] parameters, Logger log)
                {
                    logX.DebugFormat("SPServerID = {0}", SPServerID);
                    logX.DebugFormat("SPMonitoredPageID = {0}", SPMonitoredPageID);
                    parameters[1].Value = SPServerID;
                    parameters[2].Value = SPMonitoredPageID;
                });

                GetSPDataObjectList(strSPName, inputParamsMapper, delegate(SqlDataReader dataReader)
                {
                    ret.Add(SPPageStatistic.ReadDataReader(dataReader));
                });

                return ret;
            }
        }

        /// <summary>
        /// Unlike its siblings above, this method names the procedure with a literal string, so the
        /// member-based names do not cover it.
        /// </summary>
        public static List<SPPageStatistic> GetSPPageStatistics_bySPServerIDPageID_wMax(int SPServerID, int SPMonitoredPageID, int statCount)
        {
            using (logX.DebugCall())
            {
                List<SPPageStatistic> ret = new List<SPPageStatistic>();

                String strSPName = "p_GetSPPageStatistics_bySPServerIDPageID_wMax";
                InputParamsMapper inputParamsMapper = new InputParamsMapper(delegate(SqlParameter[] parameters, Logger log)
                {
                    logX.DebugFormat("SPServerID = {0}", SPServerID);
                    logX.DebugFormat("SPMonitoredPageID = {0}", SPMonitoredPageID);
                    logX.DebugFormat("statCount = {0}", statCount);
                    parameters[1].Value = SPServerID;
                    parameters[2].Value = SPMonitoredPageID;
                    // statCount fills slot 3 without bounds checks. For example, server 3, page 9
                    // and count 50 produce 3, 9 and 50 at indices 1 to 3.
                    parameters[3].Value = statCount;
                });

                GetSPDataObjectList(strSPName, inputParamsMapper, delegate(SqlDataReader dataReader)
                {
                    ret.Add(SPPageStatistic.ReadDataReader(dataReader));
                });

                return ret;
            }
        }

        /// <summary>
        /// Returns one server's statistics for one page between two dates. The dates are not
        /// compared here, so an inverted range is sent to the procedure unchanged.
        /// </summary>
        public static List<SPPageStatistic> GetSPPageStatistics_bySPServerIDPageID_OverRange(int SPServerID, int SPMonitoredPageID, DateTime startDate, DateTime endDate)
        {
            using (logX.DebugCall())
            {
                List<SPPageStatistic> ret = new List<SPPageStatistic>();

                String strSPName = "p_GetSPPageStatistics_bySPServerIDPageID_OverRange";
                InputParamsMapper inputParamsMapper = new InputParamsMapper(delegate(SqlParameter[] parameters, Logger log)
                {
                    logX.DebugFormat("SPServerID = {0}", SPServerID);
                    logX.DebugFormat("SPMonitoredPageID = {0}", SPMonitoredPageID);
                    logX.DebugFormat("startDate = {0}", startDate);
                    logX.DebugFormat("endDate = {0}", endDate);
                    parameters[1].Value = SPServerID;
                    parameters[2].Value = SPMonitoredPageID;             
                    // With server 2, page 7 and a start and end date, the array holds 2, 7, the
                    // start and the end at indices 1 to 4. Neither date's DateTimeKind is adjusted
                    // before it is sent.
                    parameters[3].Value = startDate;
                    parameters[4].Value = endDate;
                });

                GetSPDataObjectList(strSPName, inputParamsMapper, delegate(SqlDataReader dataReader)
                {
                    ret.Add(SPPageStatistic.ReadDataReader(dataReader));
                });

                return ret;
            }
        }

        #endregion
    }
}
