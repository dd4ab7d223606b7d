using System;
using System.Diagnostics;

namespace Melretro.SharePoint.DiagnosticManager.CoreServices
{
    /// <summary>
    /// Writes the collection service's own messages (start, stop, start-up failures) to the
    /// Windows Application event log under EventLogSource.
    /// </summary>
    public class EventLogger
    {
        public enum Severity
        {
            Info,
            Warning,
            Error
        }

        private static readonly EventLogger instance = new EventLogger();
        private static BBS.TracerX.Logger logX = BBS.TracerX.Logger.GetLogger("Melretro.SharePoint.DiagnosticManager.CoreServices.EventLogger");
        private string eventLogSource = CoreGlobals.ProductName;
        private bool logToEventLog = true;

        public static EventLogger Instance
        {
            get { return instance; }
        }

        public bool LogToEventLog
        {
            get { return logToEventLog; }
            set { logToEventLog = value; }
        }

        public string EventLogSource
        {
            get { return eventLogSource; }
            set { eventLogSource = value; }
        }

        public void Write(string message)
        {
            Write(message, Severity.Info);
        }

        /// <summary>
        /// A failure to write the event log is only logged, so it never stops the caller.
        /// </summary>
        public void Write(string message, Severity severity)
        {
            if (!logToEventLog)
                return;
            try
            {
                if (!EventLog.SourceExists(eventLogSource))
                    EventLog.CreateEventSource(eventLogSource, "Application");
                EventLog.WriteEntry(eventLogSource, message, severity == Severity.Error ? EventLogEntryType.Error
                    : severity == Severity.Warning ? EventLogEntryType.Warning : EventLogEntryType.Information);
            }
            catch (Exception e)
            {
                logX.WarnFormat("Could not write to the event log ({0}): {1}", e.Message, message);
            }
        }
    }
}
