using System;
using System.Data.SqlClient;
using BBS.TracerX;
using Melretro.SharePoint.DiagnosticManager.CoreServices;

namespace Melretro.SharePoint.DiagnosticManager.CoreServices.Objects
{
    /// <summary>
    /// One alert message template row, keyed by metric and message id, that is read from a database
    /// row and written back through stored-procedure parameters.
    /// </summary>
    [Serializable]
    public class SPMetricMetaDataMessage : SPDataObject
    {
        // items normally changed:
        //  Metric = the metric number
        //  MessageID = Id for the different messages that can go for a certain type of issue (counter threshold exceeded, but not sustained, sql timeout exception, things like that)
        public Int32 Metric;
        public Int32 MessageID;
        public Int32 EventID;
        public String HeaderTemplate;
        public String BodyTemplate;
        public String TodoTemplate;

        /// <summary>
        /// Every column is cast directly, so a DBNull in any of them, the template columns
        /// included, throws InvalidCastException instead of yielding null.
        /// </summary>
        public static SPMetricMetaDataMessage ReadDataReader(SqlDataReader dataReader)
        {
            SPMetricMetaDataMessage rec =
                new SPMetricMetaDataMessage()
                {
                    Metric = (Int32)dataReader["Metric"],
                    MessageID = (Int32)dataReader["MessageID"],
                    EventID = (Int32)dataReader["EventID"],
                    HeaderTemplate = (String)dataReader["HeaderTemplate"],
                    BodyTemplate = (String)dataReader["BodyTemplate"],
                    TodoTemplate = (String)dataReader["TodoTemplate"]
                };

            return rec;
        }

        /// <summary>
        /// Fills only the parameters that are present, matching them by name, so a procedure may
        /// ask for any subset of these fields. Parameters with unknown names get a null or empty
        /// value instead of an error.
        /// </summary>
        public override void LogLoadInsertParms(SqlParameter[] parameters, Logger logX)
        {
            foreach (SqlParameter sp in parameters)
            {
                switch (sp.ParameterName)
                {
                    case "@Metric":
                        sp.Value = this.Metric;
                        break;

                    case "@MessageID":
                        sp.Value = this.MessageID;
                        break;

                    case "@EventID":
                        sp.Value = this.EventID;
                        break;

                    case "@HeaderTemplate":
                        sp.Value = this.HeaderTemplate;
                        break;

                    case "@BodyTemplate":
                        sp.Value = this.BodyTemplate;
                        break;

                    case "@TodoTemplate":
                        sp.Value = this.TodoTemplate;
                        break;

                    case "@RETURN_VALUE":
                        // don't need to load this, but don't want to count as an error either.
                        break;

                    // An unrecognised parameter is logged and still given a value, because a
                    // parameter left without a value would make the procedure call fail.
                    default:
                        logX.Info("Unknown SQLInput Parameter Name: " + sp.ParameterName);
                        if (sp.IsNullable)
                        {
                            sp.Value = null;
                        }
                        else
                        {
                            sp.Value = "";     // other values, not-nullable, must generate a string error without this
                        }
                        break;
                }

                // Every parameter is logged, the unknown ones included, so the debug log shows
                // exactly what was sent.
                logX.DebugFormat("{0} = {1}", sp.ParameterName, sp.Value);
            }       // end foreach loop through parameters
        }


        // Subtle changes to the message to make them a bit more intuitive/understandable for the typical admin
        // We could do a DB insert for every combination or we can do this.  This is a bit easier.
        public void UpdateMessageTemplate(CoreGlobals.MonitoredStateFlags severity, SPMetricInfo.MetricType metricInfoType, out String headerTemplate, out String bodyTemplate)
        {
            // The stored templates are only read and never changed here. Callers get the adjusted
            // text through the out parameters.
            headerTemplate = this.HeaderTemplate;
            bodyTemplate = this.BodyTemplate;
            if (severity == CoreGlobals.MonitoredStateFlags.OK)
            {
                // The clearing wording applies only when the state goes back to OK, and only for
                // Failure metrics or for headers that already start with the collection-failure
                // text.
                if (metricInfoType == SPMetricInfo.MetricType.Failure || headerTemplate.StartsWith("Failed to collect"))
                {
                    // Both prefixes are checked first so that a template which already carries
                    // them is not prefixed a second time.
                    if (!headerTemplate.StartsWith("Error cleared:"))
                    {
                        headerTemplate = "Error cleared: " + this.HeaderTemplate;
                    }
                    if (!bodyTemplate.StartsWith("The following error"))
                    {
                        bodyTemplate = "The following error condition has cleared:\r\n\r\n" + this.BodyTemplate;
                    }
                }
            }
        }

    }       // end class SPMetricMetaDataMessage
}
