/*
 * Describes one named instance of a WMI class with its display name, and moves it between SQL
 * rows, SQL insert parameters and a live WMI enumeration. ReadDataReader builds one from a row,
 * LogLoadInsertParms fills @Name and @DisplayName for an insert, and GetWmiObjectInstances lists
 * the instances of a class in a remote server's root\cimv2 namespace.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BBS.TracerX;
using Melretro.SharePoint.DiagnosticManager.CoreServices;
using System.Data.SqlClient;
using System.Management;

namespace Melretro.SharePoint.DiagnosticManager.CoreServices.Objects
{
    /// <summary>
    /// SharePoint WMI Object Instance - information from the SPWMIObjectInstances table 
    /// </summary>
    /// <remarks>Defintion of WMI Object Instance items</remarks>
    [System.Serializable]
    public class SPWMIObjectInstance : SPDataObject
    {
        /// <summary>
        /// WMI object instance name
        /// </summary>
        public String Name;

        /// <summary>
        /// WMI object instance display name
        /// </summary>
        public String DisplayName;

        public static SPWMIObjectInstance ReadDataReader(SqlDataReader dataReader)
        {
            SPWMIObjectInstance spw = new SPWMIObjectInstance();

            // Both columns are cast directly, so a NULL value makes the cast throw
            // InvalidCastException.
            spw.Name = (String)dataReader["Name"];
            spw.DisplayName = (String)dataReader["DisplayName"];

            return spw;
        } // ReadDataReader


        public override void LogLoadInsertParms(SqlParameter[] parameters, Logger logX)
        {
            foreach (SqlParameter parameter in parameters)
            {
                // Same pattern as DynamicCounter: known names receive their field, @RETURN_VALUE
                // is left untouched, unknown names are logged and set to null or an empty string
                // depending on IsNullable, and each value is logged at Debug.
                switch (parameter.ParameterName)
                {
                    case "@RETURN_VALUE":
                        break;

                    case "@Name":
                        parameter.Value = Name;
                        break;
                    case "@DisplayName":
                        parameter.Value = DisplayName;
                        break;
                    default:
                        logX.Info("Unknown SQLInput Parameter Name: " + parameter.ParameterName);
                        if (parameter.IsNullable)
                        {
                            parameter.Value = null;
                        }
                        else
                        {
                            parameter.Value = "";
                        }
                        break;
                }
                logX.DebugFormat("{0} = {1}", parameter.ParameterName, parameter.Value);
            }
        } // LogLoadInsertParms


        /// <summary>
        /// Retrieve available WMI object instances from the target server
        /// </summary>
        /// <param name="serverName">Server name</param>
        /// <param name="objectName">WMI Object name</param>
        /// <returns>A list of our WMI objects</returns>
        public static List<SPWMIObjectInstance> GetWmiObjectInstances(string serverName, string objectName)
        {
            List<SPWMIObjectInstance> spWMIObjectInstances;

            using (logX.DebugCall())
            {
                spWMIObjectInstances = new List<SPWMIObjectInstance>();
                try
                {
                    string sPath = string.Format(@"\\{0}\root\cimv2", serverName);

                    ManagementScope mScope = new ManagementScope(sPath);
                    // Both the connection and the enumeration use CoreGlobals.wmiConnectionTimeout
                    // as a number of seconds, while the class get below has no limit.
                    mScope.Options.Timeout = new TimeSpan(0, 0, CoreGlobals.wmiConnectionTimeout);

                    ManagementPath mPath = new ManagementPath(objectName);

                    // Amended qualifiers are requested here and in the enumeration options so they
                    // come back with each instance, where DisplayName is looked up below.
                    ObjectGetOptions mOpts = new ObjectGetOptions(null, TimeSpan.MaxValue, true);

                    EnumerationOptions mEEnum = new EnumerationOptions();
                    mEEnum.Timeout = new TimeSpan(0, 0, CoreGlobals.wmiConnectionTimeout);
                    // ReturnImmediately makes GetInstances return at once, with instances arriving
                    // as the foreach enumerates them.
                    mEEnum.ReturnImmediately = true;
                    mEEnum.UseAmendedQualifiers = true;

                    // This next line takes a long time if there are a lot of instances...
                    using (ManagementClass mClass = new ManagementClass(mScope, mPath, mOpts))
                    {
                        using (ManagementObjectCollection mMOC = mClass.GetInstances(mEEnum))
                        {
                            foreach (ManagementObject mMO in mMOC)
                            {
                                SPWMIObjectInstance singleObj = new SPWMIObjectInstance();

                                // this is just a "." for WMI objects not created by SP.
                                // DisplayNames: Microsoft.Office.Server->Name (DBName), SearchServerApp->SearchServerAppName, etc.
                                singleObj.Name = mMO["Name"].ToString();

                                // DisplayName is matched case-insensitively; with no such
                                // qualifier it stays null, and with several matches the last wins.
                                foreach (QualifierData qd in mMO.Qualifiers)
                                {
                                    if (qd.Name.ToLower().CompareTo("displayname") == 0)
                                        singleObj.DisplayName = qd.Value.ToString();

                                }
                                spWMIObjectInstances.Add(singleObj);

                            }
                        } // using mMOC
                    } // using mClass
                }
                catch (ManagementException e)
                {
                    // Only ManagementException is caught: it is logged, a timeout status adds a
                    // second line, and it is rethrown, so callers never get a partial list; other
                    // exceptions pass through unlogged.
                    logX.ErrorFormat("Error retrieving WMI object instance list for {0}: {1}", serverName, e.Message);
                    if (e.ErrorCode == ManagementStatus.Timedout)
                    {
                        logX.ErrorFormat("WMI Object instanct list call timed out.");
                    }
                    throw;
                }
            }
            return spWMIObjectInstances;
        } // GetWmiObjectInstances

    } // SPWMIObjectInstance
} // namespace Melretro.SharePoint.DiagnosticManager.CoreServices
