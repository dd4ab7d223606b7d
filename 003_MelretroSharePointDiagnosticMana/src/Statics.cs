/*
 * Static helpers used across the service. They write process and environment details to a text
 * file, and decide whether two host names point to the same machine. They also build OS version
 * strings, turn off .NET Remoting custom errors, and collapse exception chains into message text.
 * Apart from the logger, the methods share no state and need no particular call order.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using System.Data.SqlClient;
using BBS.TracerX;
using System.Web;
using System.Web.Services;
using System.Xml.Serialization;
using System.IO;
using System.Text;
using System.Security;
using System.Runtime.Remoting;


namespace Melretro.SharePoint.DiagnosticManager.CoreServices
{
    public class Statics
    {
        private static Logger logX = Logger.GetLogger("Melretro.SharePoint.DiagnosticManager.CoreServices");

        // Write out internal environment information.  Used for cases where
        // we are trouble-shooting weird issues with things outside our control
        // (like running on an Azure VM).
        public static void WriteEnvironmentToFile(string fileName)
        {
            // The whole report is built in memory and written with one WriteAllText call, which
            // replaces any existing file. It includes user names and every environment variable,
            // with lines separated by \n.
            System.Text.StringBuilder text = new System.Text.StringBuilder();
            text.Append("Melretro SharePoint Diagnostic Manager\n");
            // This first Version line is the executing assembly's version; the second one below is
            // the runtime's Environment.Version.
            text.AppendFormat("Version = {0}\n",Assembly.GetExecutingAssembly().GetName().Version.ToString());
            text.AppendFormat("DBVersion = {0}\n", DBConstants.DatabaseVersion);
            text.AppendFormat("Command Line = {0}\n", Environment.CommandLine);
            text.AppendFormat("Current Directory = {0}\n", Environment.CurrentDirectory);
            text.AppendFormat("Machine Name = {0}\n", Environment.MachineName);
            text.AppendFormat("OS Version = {0}\n", Environment.OSVersion);
            text.AppendFormat("Processor Count = {0}\n", Environment.ProcessorCount);
            text.AppendFormat("System Directory = {0}\n", Environment.SystemDirectory);
            text.AppendFormat("User Domain Name = {0}\n", Environment.UserDomainName);
            text.AppendFormat("User Name = {0}\n", Environment.UserName);
            text.AppendFormat("User Interactive = {0}\n", Environment.UserInteractive);
            text.AppendFormat("Version = {0}\n", Environment.Version);
            text.AppendFormat("Working Set = {0}\n", Environment.WorkingSet);
            text.Append("\n===================== Current Environment Variables ============\n");
            System.Collections.IDictionary envVars = Environment.GetEnvironmentVariables();
            foreach (System.Collections.DictionaryEntry e in envVars)
            {
                text.AppendFormat("{0} = {1}\n", e.Key, e.Value);
            }
            text.Append("\n===================== Logging Setup ============\n");
            text.Append(Logger.GetHierarchy()).Append("\n");
            System.IO.File.WriteAllText(fileName, text.ToString());
        }

        // Is host1 in host2's DNS entries?
        public static bool HostsMatch(string host1, string host2)
        {
            // If simple compare works, good enough.
            if (host1.ToUpper().CompareTo(host2.ToUpper()) == 0)
                return true;

            // If they both _basically_ match...
            if (host1.ToUpper().StartsWith(host2.ToUpper()) ||
                host2.ToUpper().StartsWith(host1.ToUpper()))
            {
                // See if we can resolve IPs from names and compare them.
                try
                {
                    System.Net.IPHostEntry hostEntry1 = System.Net.Dns.GetHostEntry(host1);
                    System.Net.IPHostEntry hostEntry2 = System.Net.Dns.GetHostEntry(host2);
                    if (hostEntry1.HostName.ToUpper().CompareTo(hostEntry2.HostName.ToUpper()) == 0)
                        return true;

                    foreach (string n1 in hostEntry1.Aliases)
                    {
                        foreach (string n2 in hostEntry2.Aliases)
                        {
                            if (n1.ToUpper().CompareTo(n2.ToUpper()) == 0)
                                return true;
                        }
                    }
                    // Addresses are compared pair by pair, so any single shared IP counts as a
                    // match. A SocketException from either lookup leads to false, while other
                    // exceptions propagate.
                    foreach (System.Net.IPAddress ip1 in hostEntry1.AddressList)
                    {
                        foreach (System.Net.IPAddress ip2 in hostEntry2.AddressList)
                        {
                            if (ip1.Equals(ip2))
                                return true;
                        }
                    }
                }
                catch (System.Net.Sockets.SocketException)
                {
                    // If we got here, one of the hosts didn't resolve.  So, we ignore
                    // and will fall-through to the false.
                }
            }
            return false;
        }

        /// <summary>
        /// Examples: ("6.1","1","0") gives "Version: 6.1 Service Pack 1", and ("6.1","2","3") gives
        /// "Version: 6.1 Service Pack 2.3". The minor number appears only when a non-zero major is
        /// shown. An empty or null version gives "Version: N/A" whatever the service pack values
        /// are.
        /// </summary>
        public static string GetOSVersionString(string version, string spMajorVersion, string spMinorVersion)
        {
            string verStr = "";
            if (!String.IsNullOrEmpty(version))
            {
                verStr = "Version: " + version;
                if (!String.IsNullOrEmpty(spMajorVersion) && spMajorVersion != "0")
                {
                    verStr += " Service Pack " + spMajorVersion;
                    if (!String.IsNullOrEmpty(spMinorVersion) && spMinorVersion != "0")
                    {
                        verStr += "." + spMinorVersion;
                    }
                }
            }
            else
            {
                verStr = "Version: N/A";
            }
            return verStr;
        }

        public static void TurnOffCustomRemotingErrors()
        {
            Assembly assemblyWithInternalMethod = Assembly.GetAssembly(typeof(RemotingConfiguration));
            Type remotingConfigHandler = assemblyWithInternalMethod.GetType("System.Runtime.Remoting.RemotingConfigHandler");
            // Mono has no such internal type; its public setting does the same there.
            if (remotingConfigHandler == null)
            {
                RemotingConfiguration.CustomErrorsMode = CustomErrorsModes.Off;
                return;
            }
            Type customErrorsModes = assemblyWithInternalMethod.GetType("System.Runtime.Remoting.CustomErrorsModes");
            // Reflection writes the enum value Off straight into the internal static _errorMode
            // field. With Off, Remoting sends full exception details to all callers, remote ones
            // included. If either field lookup returns null, SetValue throws.
            FieldInfo errorMode = remotingConfigHandler.GetField("_errorMode", BindingFlags.NonPublic | BindingFlags.Static);
            FieldInfo off = customErrorsModes.GetField("Off");
            errorMode.SetValue(null, off.GetValue(null));
        }

        /// <summary>
        /// Returns the Message of the innermost exception reached through InnerException, or the
        /// outer Message when there is no inner one. A null argument gives an empty string.
        /// Example: A wrapping B wrapping C gives the text of C.
        /// </summary>
        public static string GetInnerExceptionText(System.Exception ex)
        {
            string msg;

            if (ex == null)
            {
                msg = "";
            }
            else 
            {
                msg = ex.Message;
 
                int i = 0;
                for (System.Exception e = ex.InnerException; i < 10 && e != null; e=e.InnerException)
                {
                    msg = e.Message;
                }
            }
            return msg.ToString();
        }

        /// <summary>
        /// Joins the outer message with up to five inner messages, each preceded by a space.
        /// Example: A wrapping B wrapping C gives "A B C". In a chain seven deep, the innermost
        /// message is left out. Null gives "Unknown error", and the 1024 capacity is only the
        /// builder's starting size.
        /// </summary>
        public static string GetCombinedExceptionText(System.Exception ex)
        {
            StringBuilder msg = new StringBuilder(1024);

            if (ex == null)
            {
                msg.Append("Unknown error");
            }
            else
            {
                msg.Append(ex.Message);

                int i = 0;
                for (System.Exception e = ex.InnerException; i < 5 && e != null; e = e.InnerException)
                {
                    i++;
                    msg.Append(" "+e.Message);
                }
            }
            return msg.ToString();
        }
    }
}
