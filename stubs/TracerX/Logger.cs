// Stand-in for the TracerX logging library, which no package registry serves. It holds only the
// members the programs call: named loggers in a dotted hierarchy whose trace levels are inherited
// from their parents, a text log file, the console and the Windows event log as destinations,
// method-call scopes, and the logger settings read from the program's configuration file.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using System.Xml;

namespace BBS.TracerX
{
    /// <summary>How much a logger sends to a destination; each level includes those above it.</summary>
    public enum TraceLevel
    {
        Inherited = 0,
        Off,
        Fatal,
        Error,
        Warn,
        Info,
        Debug,
        Verbose
    }

    public class Logger
    {
        private static readonly Dictionary<string, Logger> loggers = new Dictionary<string, Logger>(StringComparer.Ordinal);
        private static readonly object writeLock = new object();

        [ThreadStatic]
        private static Stack<string> callStack;

        private readonly string name;
        private TraceLevel fileLevel, consoleLevel, eventLogLevel;

        private Logger(string name)
        {
            this.name = name;
        }

        static Logger()
        {
            Logger root = GetLogger("Root");
            root.fileLevel = TraceLevel.Info;
            root.consoleLevel = TraceLevel.Off;
            root.eventLogLevel = TraceLevel.Off;
        }

        public string Name { get { return name; } }

        public static Logger Root { get { return GetLogger("Root"); } }

        /// <summary>Returns the logger of that name, creating it on first use.</summary>
        public static Logger GetLogger(string name)
        {
            lock (loggers)
            {
                Logger logger;
                if (!loggers.TryGetValue(name, out logger))
                {
                    logger = new Logger(name);
                    loggers.Add(name, logger);
                }
                return logger;
            }
        }

        public TraceLevel FileTraceLevel { get { return fileLevel; } set { fileLevel = value; } }
        public TraceLevel ConsoleTraceLevel { get { return consoleLevel; } set { consoleLevel = value; } }
        public TraceLevel EventLogTraceLevel { get { return eventLogLevel; } set { eventLogLevel = value; } }

        // The nearest level set on this logger or on a dotted-name ancestor, ending at Root.
        private TraceLevel Effective(Func<Logger, TraceLevel> level)
        {
            string current = name;
            while (true)
            {
                Logger logger;
                lock (loggers) loggers.TryGetValue(current, out logger);
                if (logger != null && level(logger) != TraceLevel.Inherited) return level(logger);
                if (current == "Root") return TraceLevel.Off;
                int dot = current.LastIndexOf('.');
                current = dot > 0 ? current.Substring(0, dot) : "Root";
            }
        }

        private bool IsOn(TraceLevel level)
        {
            return (FileLogging.IsOpen && Effective(l => l.fileLevel) >= level)
                || Effective(l => l.consoleLevel) >= level
                || (EventLogging.EventLog != null && Effective(l => l.eventLogLevel) >= level);
        }

        private void Write(TraceLevel level, string msg)
        {
            string method = callStack != null && callStack.Count > 0 ? callStack.Peek() : "";
            string line = String.Format("{0:yyyy/MM/dd HH:mm:ss.fff} {1,-3} {2,-7} {3} {4}: {5}",
                DateTime.Now, Thread.CurrentThread.ManagedThreadId, level, name, method, msg);
            lock (writeLock)
            {
                if (FileLogging.IsOpen && Effective(l => l.fileLevel) >= level) FileLogging.WriteLine(line);
                if (Effective(l => l.consoleLevel) >= level) Console.WriteLine(line);
            }
            if (EventLogging.EventLog != null && Effective(l => l.eventLogLevel) >= level)
            {
                EventLogEntryType type = level <= TraceLevel.Error ? EventLogEntryType.Error
                    : level == TraceLevel.Warn ? EventLogEntryType.Warning : EventLogEntryType.Information;
                string text = EventLogging.FormatString.Replace("{msg}", msg).Replace("{level}", level.ToString())
                    .Replace("{logger}", name).Replace("{method}", method).Replace("{time}", DateTime.Now.ToString());
                try { EventLogging.EventLog.WriteEntry(text, type); }
                catch (Exception) { }
            }
        }

        private void Log(TraceLevel level, object[] parts)
        {
            if (!IsOn(level)) return;
            StringBuilder sb = new StringBuilder();
            if (parts != null) foreach (object o in parts) sb.Append(o);
            Write(level, sb.ToString());
        }

        private void LogFormat(TraceLevel level, string format, object[] args)
        {
            if (!IsOn(level)) return;
            Write(level, args == null || args.Length == 0 ? format : String.Format(format, args));
        }

        public void Fatal(params object[] msg) { Log(TraceLevel.Fatal, msg); }
        public void Error(params object[] msg) { Log(TraceLevel.Error, msg); }
        public void Warn(params object[] msg) { Log(TraceLevel.Warn, msg); }
        public void Info(params object[] msg) { Log(TraceLevel.Info, msg); }
        public void Debug(params object[] msg) { Log(TraceLevel.Debug, msg); }
        public void Verbose(params object[] msg) { Log(TraceLevel.Verbose, msg); }

        public void FatalFormat(string format, params object[] args) { LogFormat(TraceLevel.Fatal, format, args); }
        public void ErrorFormat(string format, params object[] args) { LogFormat(TraceLevel.Error, format, args); }
        public void WarnFormat(string format, params object[] args) { LogFormat(TraceLevel.Warn, format, args); }
        public void InfoFormat(string format, params object[] args) { LogFormat(TraceLevel.Info, format, args); }
        public void DebugFormat(string format, params object[] args) { LogFormat(TraceLevel.Debug, format, args); }
        public void VerboseFormat(string format, params object[] args) { LogFormat(TraceLevel.Verbose, format, args); }

        /// <summary>Logs entry to the calling method; disposing the result logs its exit.</summary>
        public CallEnder DebugCall() { return Call(TraceLevel.Debug, null); }
        public CallEnder InfoCall() { return Call(TraceLevel.Info, null); }
        public CallEnder InfoCall(string methodName) { return Call(TraceLevel.Info, methodName); }

        private CallEnder Call(TraceLevel level, string methodName)
        {
            if (!IsOn(level)) return new CallEnder(null, level, null);
            if (methodName == null)
            {
                System.Reflection.MethodBase m = new StackFrame(2, false).GetMethod();
                methodName = m == null ? "?" : m.DeclaringType.Name + "." + m.Name;
            }
            Write(level, "Entering " + methodName);
            if (callStack == null) callStack = new Stack<string>();
            callStack.Push(methodName);
            return new CallEnder(this, level, methodName);
        }

        /// <summary>The scope of a logged method call.</summary>
        public sealed class CallEnder : IDisposable
        {
            private Logger logger;
            private readonly TraceLevel level;
            private readonly string method;

            internal CallEnder(Logger logger, TraceLevel level, string method)
            {
                this.logger = logger;
                this.level = level;
                this.method = method;
            }

            public void Dispose()
            {
                if (logger == null) return;
                if (callStack != null && callStack.Count > 0) callStack.Pop();
                logger.Write(level, "Leaving " + method);
                logger = null;
            }
        }

        /// <summary>Each logger that was asked for, with the trace levels set on it.</summary>
        public static string GetHierarchy()
        {
            List<string> names;
            lock (loggers) names = new List<string>(loggers.Keys);
            names.Sort(StringComparer.Ordinal);
            StringBuilder sb = new StringBuilder();
            foreach (string n in names)
            {
                Logger l = GetLogger(n);
                sb.AppendFormat("{0}: file {1}, console {2}, event log {3}", n, l.Effective(x => x.fileLevel),
                    l.Effective(x => x.consoleLevel), l.Effective(x => x.eventLogLevel)).AppendLine();
            }
            return sb.ToString();
        }

        /// <summary>The text log file.</summary>
        public static class FileLogging
        {
            private static StreamWriter writer;
            private static string directory = Path.Combine(Path.GetTempPath(), "Melretro");
            private static string name = Path.GetFileNameWithoutExtension(AppDomain.CurrentDomain.FriendlyName);

            public static string Directory { get { return directory; } set { directory = value; } }
            public static string Name { get { return name; } set { name = value; } }
            public static string FullPath { get { return Path.Combine(directory, name + ".tx1"); } }
            public static bool IsOpen { get { return writer != null; } }

            /// <summary>Opens the log file, appending to an earlier one of the same name.</summary>
            public static void Open()
            {
                lock (writeLock)
                {
                    if (writer != null) return;
                    System.IO.Directory.CreateDirectory(directory);
                    FileStream fs = new FileStream(FullPath, FileMode.Append, FileAccess.Write, FileShare.ReadWrite | FileShare.Delete);
                    writer = new StreamWriter(fs) { AutoFlush = true };
                }
            }

            public static void Close()
            {
                lock (writeLock)
                {
                    if (writer != null) writer.Dispose();
                    writer = null;
                }
            }

            internal static void WriteLine(string line)
            {
                // Each entry is written as a plain text line, though TracerX writes its .tx1 log
                // in a binary form that is read with its viewer.
                writer.WriteLine(line);
            }
        }

        /// <summary>The Windows event log destination.</summary>
        public static class EventLogging
        {
            private static string formatString = "{msg}";

            public static EventLog EventLog { get; set; }

            /// <summary>The entry text; {msg}, {level}, {logger}, {method} and {time} are replaced.</summary>
            public static string FormatString { get { return formatString; } set { formatString = value; } }
        }

        /// <summary>Reads the logger settings from the TracerX element of the configuration file.</summary>
        public static class Xml
        {
            public static bool Configure()
            {
                return Configure(AppDomain.CurrentDomain.SetupInformation.ConfigurationFile);
            }

            /// <summary>
            /// Applies &lt;TracerX&gt;&lt;LogFile directory="" name=""/&gt;&lt;Logger name="" fileTraceLevel=""
            /// consoleTraceLevel="" eventLogTraceLevel=""/&gt;&lt;/TracerX&gt; found anywhere in the file.
            /// Returns false when the file or the element is missing.
            /// </summary>
            public static bool Configure(string configFile)
            {
                if (configFile == null || !File.Exists(configFile)) return false;
                XmlDocument doc = new XmlDocument();
                doc.Load(configFile);
                XmlElement settings = doc.SelectSingleNode("//TracerX") as XmlElement;
                if (settings == null) return false;
                foreach (XmlElement e in settings.SelectNodes("LogFile"))
                {
                    if (e.HasAttribute("directory"))
                    {
                        string dir = Environment.ExpandEnvironmentVariables(e.GetAttribute("directory"));
                        FileLogging.Directory = Path.IsPathRooted(dir) ? dir : Path.Combine(Path.GetDirectoryName(Path.GetFullPath(configFile)), dir);
                    }
                    if (e.HasAttribute("name")) FileLogging.Name = e.GetAttribute("name");
                }
                foreach (XmlElement e in settings.SelectNodes("Logger"))
                {
                    Logger l = GetLogger(e.GetAttribute("name"));
                    if (e.HasAttribute("fileTraceLevel")) l.fileLevel = Parse(e.GetAttribute("fileTraceLevel"));
                    if (e.HasAttribute("consoleTraceLevel")) l.consoleLevel = Parse(e.GetAttribute("consoleTraceLevel"));
                    if (e.HasAttribute("eventLogTraceLevel")) l.eventLogLevel = Parse(e.GetAttribute("eventLogTraceLevel"));
                }
                return true;
            }

            private static TraceLevel Parse(string value)
            {
                return (TraceLevel)Enum.Parse(typeof(TraceLevel), value, true);
            }
        }
    }
}
