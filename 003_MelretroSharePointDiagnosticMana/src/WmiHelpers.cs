/*
 * Reads typed values out of WMI ManagementObject properties and reads Windows registry data on
 * local or remote machines through the WMI StdRegProv class. The typed getters substitute a zero,
 * false or empty default when a property is null. The registry readers either take a caller-built
 * ManagementScope or build one on \\host\root\default with optional credentials from an AuthToken.
 * They call StdRegProv methods by name and check the ReturnValue exit code. Failures are handled
 * in two ways: most readers swallow every exception and return a default or null, while
 * GetRegistryValue wraps COM errors in an InvalidOperationException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BBS.TracerX;
using Microsoft.Win32;
using System.Management;
using System.Net.NetworkInformation;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Jobs;

namespace Melretro.SharePoint.DiagnosticManager.CoreServices
{
    public class WmiHelpers
    {
        // ###################################
        #region public

        // ---------------------------------------------
        #region reg read
        // ---------------------------------------------

        public const UInt32 HKEY_CLASSES_ROOT = 0x80000000;
        /// <summary>
        /// Predefined hive handles in the numeric form StdRegProv expects for its hDefKey
        /// parameter.
        /// </summary>
        public const UInt32 HKEY_CURRENT_USER = 0x80000001;
        public const UInt32 HKEY_LOCAL_MACHINE = 0x80000002;
        public const UInt32 HKEY_USERS = 0x80000003;
        public const UInt32 HKEY_CURRENT_CONFIG = 0x80000005;
        public const UInt32 HKEY_DYN_DATA = 0x80000006;
        /// <summary>
        /// Registry value type codes, matching the integers that EnumRegistryValues returns in
        /// returnTypes.
        /// </summary>
        public const UInt32 REG_SZ = 1;
        public const UInt32 REG_EXPAND_SZ = 2;
        public const UInt32 REG_BINARY = 3;
        public const UInt32 REG_DWORD = 4;
        public const UInt32 REG_MULTI_SZ = 7;
        
        // Get Managementobject values
        public static int GetInt(ManagementObject managementObject, String column)
        {
            // Only a null property yields the default; the cast is an unboxing conversion, so a
            // property stored as another numeric type (for example UInt32) throws
            // InvalidCastException instead of converting.
            int iValue = 0;
            if (managementObject[column] != null)
            {
                iValue = (int)managementObject[column];
            }

            return iValue;
        }
        
        public static bool GetBool(ManagementObject managementObject, String column)
        {
            bool bValue = false;
            if (managementObject[column] != null)
            {
                bValue = (bool)managementObject[column];
            }
            return bValue;
        }

        public static UInt64 GetUInt64(ManagementObject managementObject, String column)
        {
            UInt64 lValue = 0;
            if (managementObject[column] != null)
            {
                lValue = (UInt64)managementObject[column];
            }

            return lValue;
        }

        public static UInt32 GetUInt32(ManagementObject managementObject, String column)
        {
            UInt32 lValue = 0;
            if (managementObject[column] != null)
            {
                lValue = (UInt32)managementObject[column];
            }

            return lValue;
        }

        /// <summary>
        /// Behaves exactly like GetUInt64; both unbox the property as UInt64.
        /// </summary>
        public static UInt64 GetUlong(ManagementObject managementObject, String column)
        {
            UInt64 lValue = 0;
            if (managementObject[column] != null)
            {
                lValue = (UInt64)managementObject[column];
            }
            return lValue;
        }

        public static string GetString(ManagementObject managementObject, String column)
        {
            // Null properties become an empty string rather than null, and non-string properties
            // are rendered through ToString.
            string sValue = "";
            if (managementObject[column] != null)
            {
                sValue = managementObject[column].ToString();
            }
            return sValue;
        }

        /// <summary>
        /// Read a registry DWORD value from a remote computer.
        /// </summary>
        public static uint GetRegistryDword(
            ManagementScope scope,
            uint defaultKey,
            string keyName,
            string valueName,
            uint defaultValue)
        {
            // The scope must already point at a namespace that contains StdRegProv, because the
            // class path is resolved relative to it.
            uint returnValue = defaultValue;
            var registryPath = new ManagementPath("StdRegProv");

            try
            {
                using (var registryProvider = new ManagementClass(scope, registryPath, null))
                using (var methodParameters = registryProvider.GetMethodParameters("GetDWORDValue"))
                {
                    methodParameters["hDefKey"] = defaultKey;
                    methodParameters["sSubKeyName"] = keyName;
                    methodParameters["sValueName"] = valueName;

                    using (var result = registryProvider.InvokeMethod("GetDWORDValue", methodParameters, null))
                    {
                        // StdRegProv reports failure through a ReturnValue code rather than an
                        // exception; any non-zero code, such as a missing key or value, falls back
                        // to the default.
                        var exitCode = (uint)result.Properties["ReturnValue"].Value;
                        if (exitCode == 0) //success
                        {
                            returnValue = (uint)result.Properties["uValue"].Value;
                        }
                        else
                        {
                            returnValue = defaultValue;
                        }
                    }
                }
            }
            catch
            {
                // Any exception, whether from connecting, a missing method or a failed cast, also
                // yields defaultValue, so callers cannot distinguish failure from a stored value
                // equal to the default.
                returnValue = defaultValue;
            }

            return returnValue;
        }

        /// <summary>
        /// Gets a registry string value for the specified host and path.
        /// </summary>
        /// <param name="keyName">Registry key name reference for assigned value. Cannot be null.</param>
        /// <param name="valueName">Registry value name being queried. Cannot be null.</param>
        /// <param name="defaultValue">Default value to be returned. Can be null.</param>
        /// <returns>Registry value or default value if not found</returns>
        public static string GetRegistryString(
            ManagementScope scope,
            uint defaultKey,
            string keyName,
            string valueName,
            string defaultValue)
        {
            // Follows the same flow as GetRegistryDword but calls GetStringValue and reads the
            // sValue output.
            string returnValue;
            var registryPath = new ManagementPath("StdRegProv");
            try
            {
                using (var registryProvider = new ManagementClass(scope, registryPath, null))
                using (var methodParameters = registryProvider.GetMethodParameters("GetStringValue"))
                {
                    methodParameters["hDefKey"] = defaultKey;
                    methodParameters["sSubKeyName"] = keyName;
                    methodParameters["sValueName"] = valueName;

                    using (var result = registryProvider.InvokeMethod("GetStringValue", methodParameters, null))
                    {
                        var exitCode = (uint)result.Properties["ReturnValue"].Value;
                        if (exitCode == 0) //success
                        {
                            returnValue = (string)result.Properties["sValue"].Value;
                        }
                        else
                        {
                            returnValue = defaultValue;
                        }
                    }
                }
            }
            catch
            {
                returnValue = defaultValue;
            }

            return returnValue;
        }

        /// <summary>
        /// Get an array of registry subkeys from the provided key, same as using RegEdit to browse.
        /// </summary>
        /// <param name="scope">Management scope to be querying</param>
        /// <param name="defaultKey">Default registry key to be opening</param>
        /// <param name="keyName">Specific subkey to be looking at</param>
        /// <returns>List of sub keys</returns>
        public static string[] EnumRegistryKeys(ManagementScope scope, uint defaultKey, string keyName)
        {
            // Returns null both for a non-zero exit code and for any exception.
            string[] returnValue;
            var registryPath = new ManagementPath("StdRegProv");
            try
            {
                using (var registryProvider = new ManagementClass(scope, registryPath, null))
                using (var methodParameters = registryProvider.GetMethodParameters("EnumKey"))
                {
                    methodParameters["hDefKey"] = defaultKey;
                    methodParameters["sSubKeyName"] = keyName;

                    using (var result = registryProvider.InvokeMethod("EnumKey", methodParameters, null))
                    {
                        var exitCode = (uint)result.Properties["ReturnValue"].Value;
                        if (exitCode == 0) //success
                        {
                            returnValue = (string[])result.Properties["sNames"].Value;
                        }
                        else
                        {
                            returnValue = null;
                        }
                    }
                }
            }
            catch
            {
                // unable to do anything profitable here.
                returnValue = null;
            }
            return returnValue;
        }
        #endregion

        // --------------------------------------------
        #region EnumRegistryValues
        // --------------------------------------------
        /// <summary>
        /// Enumerate the value names for a registry key.
        /// </summary>
        /// <param name="hostname">Computer to be querying</param>
        /// <param name="scopeAuthToken">Credentials for the connection, or null</param>
        /// <param name="defaultKey">Default registry key to be opening</param>
        /// <param name="keyName">Specific subkey to be looking at</param>
        /// <param name="returnValues">Value names, or null on failure</param>
        /// <param name="returnTypes">Value types, or null on failure</param>
        public static void EnumRegistryValues(string hostname, AuthToken scopeAuthToken, uint defaultKey, string keyName, out string[] returnValues, out int[] returnTypes)
        {
            // The outputs are cleared first so every path, including an exception thrown while
            // building the scope, leaves them null.
            returnValues = null;
            returnTypes = null;

            var registryPath = new ManagementPath("StdRegProv");
            try
            {
                // The connection is built here from the host name on the root\default namespace,
                // instead of being supplied by the caller.
                var scope = new ManagementScope(string.Format(@"\\{0}\root\default", hostname));
                AddScopeAuthentication(scope, scopeAuthToken);

                using (var registryProvider = new ManagementClass(scope, registryPath, null))
                using (var methodParameters = registryProvider.GetMethodParameters("EnumValues"))
                {
                    methodParameters["hDefKey"] = defaultKey;
                    methodParameters["sSubKeyName"] = keyName;
                    using (var result = registryProvider.InvokeMethod("EnumValues", methodParameters, null))
                    {
                        var exitCode = (uint)result.Properties["ReturnValue"].Value;
                        if (exitCode == 0) //success
                        {
                            // On success the two arrays are parallel: returnTypes[i] is the type
                            // code of returnValues[i].
                            returnValues = (string[])result.Properties["sNames"].Value;
                            // array of REG_SZ=1 ,REG_EXPAND_SZ=2 , REG_BINARY=3, REG_DWORD=4, REG_MULTI_SZ=7 
                            returnTypes = (int[])result.Properties["Types"].Value;
                        }
                        else
                        {
                            returnValues = null;
                            returnTypes = null;
                        }
                    }
                }
            }
            catch
            {
                returnValues = null;
                returnTypes = null;
            }
        }
        #endregion

        /// <summary>
        /// Reads a string through the generic reader; unlike GetRegistryString, connection COM
        /// errors surface as InvalidOperationException instead of a default.
        /// </summary>
        public static string GetRegistryStringValue(
            string hostname,
            RegistryHive hive,
            string keyPath,
            string valueName,
            AuthToken scopeAuthToken)
        {
            return GetRegistryValue<string>(
                hostname,
                hive,
                keyPath,
                valueName,
                "GetStringValue",
                scopeAuthToken);
        }

        /// <summary>
        /// Uses the array form of InvokeMethod, in which WMI copies output parameters back into the
        /// argument array; the method's ReturnValue is not inspected, so a missing value leaves the
        /// slot null and returns null for a reference type T.
        /// </summary>
        private static T GetRegistryValue<T>(
            string hostname,
            RegistryHive hive,
            string keyPath,
            string valueName,
            string readMethod,
            AuthToken scopeAuthToken)
        {
            try
            {
                var scope = new ManagementScope(string.Format(@"\\{0}\root\default", hostname));
                AddScopeAuthentication(scope, scopeAuthToken);

                using (var registryProvider = new ManagementClass("StdRegProv"))
                {
                    registryProvider.Scope = scope;

                    // Casting the RegistryHive enum gives the same handle values as the HKEY
                    // constants above; for example, LocalMachine becomes 0x80000002. The trailing
                    // null is the output slot.
                    object[] methodArgs = { (UInt32)hive, keyPath, valueName, null };
                    registryProvider.InvokeMethod(readMethod, methodArgs);

                    // The output parameter is the last element of the array; T must be the exact
                    // type WMI places there, or the cast throws an InvalidCastException that is
                    // not caught below.
                    var value = (T)methodArgs[methodArgs.Length - 1];
                    return value;
                }
            }
            catch (System.Runtime.InteropServices.COMException e)
            {
                // Only COMException is translated; ManagementException and other failures pass
                // through unchanged.
                throw new InvalidOperationException(string.Format("Could not connect to {0}.", hostname), e);
            }
        }

        /// <summary>
        /// A null token leaves the scope options untouched, so the connection keeps its default
        /// credentials.
        /// </summary>
        private static void AddScopeAuthentication(ManagementScope scope, AuthToken token)
        {
            if (scope == null)
            {
                throw new ArgumentNullException("scope");
            }

            if (token != null)
            {
                scope.Options.Username = token.Username;
                scope.Options.Password = token.Password;
            }
        }

        #endregion

    }
}
