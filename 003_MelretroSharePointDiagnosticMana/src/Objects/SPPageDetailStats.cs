/*
 * Carries one detailed page-load sample for a monitored page on a server, with timing, size,
 * counts and failure flags. ReadDataReader fills the sixteen stored columns from the reader's
 * current row. LogLoadInsertParms writes the same sixteen into a parameter set and logs each one.
 * ServerName, errorMessage and the three control lists are not touched by either method, so they
 * hold only what other code puts in them.
 */
using System.Collections.Generic;
using System.Data.SqlClient;
using System;
using BBS.TracerX;

namespace Melretro.SharePoint.DiagnosticManager.CoreServices.Objects
{
    [Serializable]
    public class SPPageDetailStats : SPDataObject
    {
        public int SPDetailStatsID;
        public int SPMonitoredPageID;
        public int SPServerID;
        public DateTime UTCCollectionDateTime = MinDateTime();
        public float PageExecutionTime;
        public int NumberOfControls;
        public float AvgControlExecTime;
        public float PageSize;
        public String AssemblyVersion;
        public int NumberOfWebParts;
        public float AvgWebPartExecTime;
        public bool PageLoadSucceeded = true;
        public String CurrentServer = "";
        public bool WebPartMissing;
        public bool WebPartError;
        public bool AAMissing;

        public String ServerName;
        public String errorMessage = "";

        /// <summary>
        /// The three lists start empty rather than null, so code can iterate over them or add to
        /// them without a null check.
        /// </summary>
        public List<SPPageDetailWebControl> webControls = new List<SPPageDetailWebControl>();
        public List<SPPageDetailWebPart> webParts = new List<SPPageDetailWebPart>();
        public List<SPPageDetailHTMLControl> htmlControls = new List<SPPageDetailHTMLControl>();

        /// <summary>
        /// Reads the reader's current row without advancing it. Every column except CurrentServer
        /// uses a direct cast, so a null in any of them throws InvalidCastException. Only
        /// CurrentServer falls back to an empty string.
        /// </summary>
        public static SPPageDetailStats ReadDataReader(SqlDataReader dataReader)
        {

            SPPageDetailStats pgDetailStats = new SPPageDetailStats();

            pgDetailStats.SPDetailStatsID = (int)dataReader["SPDetailStatsID"];
            pgDetailStats.SPMonitoredPageID = (int)dataReader["SPMonitoredPageID"];
            pgDetailStats.SPServerID = (int)dataReader["SPServerID"];
            pgDetailStats.UTCCollectionDateTime = (DateTime)dataReader["UTCCollectionDateTime"];
            // The boxed value is unboxed as Double and then narrowed. The column must therefore
            // come back as a double (SQL float); a real column would throw. Values keep only about
            // seven significant digits, so 1234.56789 becomes roughly 1234.568.
            pgDetailStats.PageExecutionTime = (float)(Double)dataReader["PageExecutionTime"];
            pgDetailStats.NumberOfControls = (int)dataReader["NumberOfControls"];
            pgDetailStats.AvgControlExecTime = (float)(Double)dataReader["AvgControlExecTime"];
            pgDetailStats.PageSize = (float)(Double)dataReader["PageSize"];
            // A null AssemblyVersion column throws here, even though the field starts as null on a
            // new object.
            pgDetailStats.AssemblyVersion = (String)dataReader["AssemblyVersion"];
            pgDetailStats.NumberOfWebParts = (int)dataReader["NumberOfWebParts"];
            pgDetailStats.AvgWebPartExecTime = (float)(Double)dataReader["AvgWebPartExecTime"];
            pgDetailStats.PageLoadSucceeded = (bool)dataReader["PageLoadSucceeded"];
            pgDetailStats.CurrentServer = getNullableString(dataReader, "CurrentServer", "");
            pgDetailStats.WebPartMissing = (bool)dataReader["WebPartMissing"];
            pgDetailStats.WebPartError = (bool)dataReader["WebPartError"];
            pgDetailStats.AAMissing = (bool)dataReader["AAMissing"];

            return pgDetailStats;
        }
        public override void LogLoadInsertParms(SqlParameter[] parameters, Logger logX)
        {
            foreach (SqlParameter sqlParm in parameters)
            {
                switch (sqlParm.ParameterName)
                {
                    case "@RETURN_VALUE":
                        break;
                    case "@SPDetailStatsID":
                        // SPDetailStatsID is sent whenever the parameter set contains it, so on a
                        // freshly created object it goes out as 0.
                        sqlParm.Value = this.SPDetailStatsID;
                        break;
                    case "@SPMonitoredPageID":
                        sqlParm.Value = this.SPMonitoredPageID;
                        break;
                    case "@SPServerID":
                        sqlParm.Value = this.SPServerID;
                        break;
                    case "@UTCCollectionDateTime":
                        sqlParm.Value = this.UTCCollectionDateTime;
                        break;
                    case "@PageExecutionTime":
                        sqlParm.Value = this.PageExecutionTime;
                        break;
                    case "@NumberOfControls":
                        sqlParm.Value = this.NumberOfControls;
                        break;
                    case "@AvgControlExecTime":
                        sqlParm.Value = this.AvgControlExecTime;
                        break;
                    case "@PageSize":
                        sqlParm.Value = this.PageSize;
                        break;
                    case "@AssemblyVersion":
                        sqlParm.Value = this.AssemblyVersion;
                        break;
                    case "@NumberOfWebParts":
                        sqlParm.Value = this.NumberOfWebParts;
                        break;
                    case "@AvgWebPartExecTime":
                        sqlParm.Value = this.AvgWebPartExecTime;
                        break;
                    case "@PageLoadSucceeded":
                        sqlParm.Value = this.PageLoadSucceeded;
                        break;
                    case "@CurrentServer":
                        sqlParm.Value = this.CurrentServer;
                        break;
                    case "@WebPartMissing":
                        sqlParm.Value = this.WebPartMissing;
                        break;
                    case "@WebPartError":
                        sqlParm.Value = this.WebPartError;
                        break;
                    case "@AAMissing":
                        sqlParm.Value = this.AAMissing;
                        break;
                    default:
                        // Unmatched names are logged at Info, then set to null or an empty string
                        // depending on IsNullable.
                        logX.Info("Unknown SQLInput Parameter Name: " + sqlParm.ParameterName);
                        if (sqlParm.IsNullable)
                        {
                            sqlParm.Value = null;
                        }
                        else
                        {
                            sqlParm.Value = "";
                        }
                        break;
                }
                // Logs every parameter, including @RETURN_VALUE, at Debug after its value is set.
                logX.DebugFormat("{0} = {1}", sqlParm.ParameterName, sqlParm.Value);
            }
        }
    }
}
