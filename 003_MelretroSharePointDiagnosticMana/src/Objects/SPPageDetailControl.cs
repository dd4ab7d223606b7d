using System;
using System.Data.SqlClient;
using BBS.TracerX;

namespace Melretro.SharePoint.DiagnosticManager.CoreServices.Objects
{
    /// <summary>
    /// One control timed during a page's component analysis; the web control, web part and HTML
    /// control rows share these columns and differ only in their tables.
    /// </summary>
    [Serializable]
    public class SPPageDetailControl : SPDataObject
    {
        public int SPDetailStatsID;
        public String ControlName = "";
        public String ControlID = "";
        public DateTime StartTime = MinDateTime();
        public DateTime EndTime = MinDateTime();
        public float RenderTime;
        public float ExecWeight;
        public float ObjectSize;
        public float ObjectWeight;

        public static SPPageDetailControl ReadDataReader(SqlDataReader dataReader)
        {
            SPPageDetailControl control = new SPPageDetailControl();
            ReadDataReader(dataReader, control);
            return control;
        }

        /// <summary>
        /// Fills an object the caller made, so each subclass reads into its own type. The float
        /// columns are SQL real.
        /// </summary>
        public static void ReadDataReader(SqlDataReader dataReader, SPPageDetailControl control)
        {
            control.SPDetailStatsID = (int)dataReader["SPDetailStatsID"];
            control.ControlName = getNullableString(dataReader, "ControlName", "");
            control.ControlID = getNullableString(dataReader, "ControlID", "");
            control.StartTime = getNullableDateTime(dataReader, "StartTime", MinDateTime());
            control.EndTime = getNullableDateTime(dataReader, "EndTime", MinDateTime());
            control.RenderTime = Convert.ToSingle(dataReader["RenderTime"]);
            control.ExecWeight = Convert.ToSingle(dataReader["ExecWeight"]);
            control.ObjectSize = Convert.ToSingle(dataReader["ObjectSize"]);
            control.ObjectWeight = Convert.ToSingle(dataReader["ObjectWeight"]);
        }

        public override void LogLoadInsertParms(SqlParameter[] parameters, Logger logX)
        {
            LoadNamedParms(parameters, logX,
                "@SPDetailStatsID", SPDetailStatsID,
                "@ControlName", ControlName,
                "@ControlID", ControlID,
                "@StartTime", StartTime < MinDateTime() ? MinDateTime() : StartTime,
                "@EndTime", EndTime < MinDateTime() ? MinDateTime() : EndTime,
                "@RenderTime", SanitizeFloat(RenderTime),
                "@ExecWeight", SanitizeFloat(ExecWeight),
                "@ObjectSize", SanitizeFloat(ObjectSize),
                "@ObjectWeight", SanitizeFloat(ObjectWeight));
        }
    }
}
