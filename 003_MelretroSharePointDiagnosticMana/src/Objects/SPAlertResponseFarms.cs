/*
 * Holds one row that links an alert response (ResponseID) to a farm (SPFarmID), and converts to
 * and from a bare farm ID. AddSPAlertResponseFarm passes the object to
 * RepositoryHelper.RunStandardInsert with procedure p_AddSPAlertResponseFarms.
 * GetSPAlertResponseFarms_byResponseID runs p_GetSPAlertResponseFarms_byResponseID through
 * RepositoryHelper.GetSPDataObjectList, setting the ID in one callback and building an object from
 * each row with ReadDataReader in the other.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers;

namespace Melretro.SharePoint.DiagnosticManager.CoreServices.Objects
{
    [Serializable]
    public class SPAlertResponseFarms : SPDataObject
    {
        public int ResponseID;
        public int SPFarmID;

        /*
         * Constructor(s)
         */

        public SPAlertResponseFarms()
        {
        }

        /// <summary>
        /// ResponseID stays 0 until the caller sets it.
        /// </summary>
        public SPAlertResponseFarms(int farm) { SPFarmID = farm; }

        public SPAlertResponseFarms(SPAlertResponseFarms response)
        {
            // Copies both fields; a null response throws NullReferenceException.
            ResponseID = response.ResponseID;
            SPFarmID = response.SPFarmID;
        }

        /*
         * Implicit Conversion
         */
        public static implicit operator SPAlertResponseFarms(int farm)
        {
            // Lets a plain farm ID be used where this type is expected; the result has ResponseID
            // 0.
            return new SPAlertResponseFarms(farm);
        }

        public static implicit operator Int32(SPAlertResponseFarms f)
        {
            // f must not be null, or the conversion throws NullReferenceException.
            return f.SPFarmID;
        }

        /*
         * Read data from DataReader Method
         */
        public static SPAlertResponseFarms ReadDataReader(SqlDataReader dataReader)
        {
            SPAlertResponseFarms item = new SPAlertResponseFarms();

            // Direct casts require both columns to be non-NULL ints; a NULL column throws
            // InvalidCastException.
            item.ResponseID = (int)dataReader["ResponseID"];
            item.SPFarmID = (int)dataReader["SPFarmID"];

            return item;
        }

        /**
             * Fills the insert parameters from this SPAlertResponseFarms and logs each value.
             * @param parameters One SqlParameter for each input parameter.
             */
        public override void LogLoadInsertParms(SqlParameter[] parameters, BBS.TracerX.Logger logX)
        {
            foreach (SqlParameter parameter in parameters)
            {
                switch (parameter.ParameterName)
                {
                    // The return value parameter is left for the procedure to fill, but it is
                    // still logged below.
                    case "@RETURN_VALUE": break;
                    case "@ResponseID":
                        parameter.Value = this.ResponseID;
                        break;
                    case "@SPFarmID":
                        parameter.Value = this.SPFarmID;
                        break;
                    default:
                        logX.Info("Unknown SQLInput Parameter Name: " + parameter.ParameterName);
                        // An unexpected parameter gets null when nullable and "" otherwise, so the
                        // call goes ahead instead of failing on an unset value.
                        if (parameter.IsNullable) { parameter.Value = null; } else { parameter.Value = ""; }
                        break;
                }
                logX.DebugFormat("{0} = {1}", parameter.ParameterName, parameter.Value);
            }
        }

        /// <summary>
        ///The CALLER needs to check the return value
        /// </summary>
        public SPAlertResponseFarms AddSPAlertResponseFarm()
        {
            using (logX.DebugCall())
            {
                RepositoryHelper.RunStandardInsert("p_AddSPAlertResponseFarms", this);
                // Returns the same instance; the shown code changes none of its fields.
                return this;
            }
        }

        /// <summary>
        /// Gets the farms assigned to the given alert response.
        /// </summary>
        /// <param name="ResponseID"></param>
        public static List<SPAlertResponseFarms> GetSPAlertResponseFarms_byResponseID(int ResponseID)
        {
            using (logX.DebugCall())
            {
                List<SPAlertResponseFarms> ret = new List<SPAlertResponseFarms>();
                String writeString = "p_GetSPAlertResponseFarms_byResponseID";

                RepositoryHelper.GetSPDataObjectList(writeString,
                 delegate(System.Data.SqlClient.SqlParameter[] parameters, BBS.TracerX.Logger log)
                 {
                     logX.DebugFormat("ResponseID = {0}", ResponseID);
                     // Assigns by position, not by name, so ResponseID must be the procedure's
                     // parameter at index 1.
                     parameters[1].Value = ResponseID;
                 },
                 delegate(SqlDataReader dataReader)
                 {
                     // Called once per result row, so the list keeps the order the procedure
                     // returns; no rows give an empty list, not null.
                     ret.Add(SPAlertResponseFarms.ReadDataReader(dataReader));
                 });
                return ret;
            }
        }
    } // End of Class
}
