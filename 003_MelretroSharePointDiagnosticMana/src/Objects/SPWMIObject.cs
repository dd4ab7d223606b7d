using System;
using System.Collections.Generic;
using System.Management;

namespace Melretro.SharePoint.DiagnosticManager.CoreServices.Objects
{
    /// <summary>
    /// A performance counter class (Win32_PerfRawData_*) of a machine, for choosing custom WMI
    /// metrics in the console.
    /// </summary>
    [Serializable]
    public class SPWMIObject
    {
        public const string PerfRawDataClass = "Win32_PerfRawData";

        public String Name = "";
        public String Description = "";

        /// <summary>
        /// Counters the service can collect: a single unsigned integer value, as DynamicCounter
        /// reads them.
        /// </summary>
        public static bool IsSupportedProperty(PropertyData property)
        {
            if (property == null || property.IsArray)
                return false;
            return property.Type == CimType.UInt64 || property.Type == CimType.UInt32 || property.Type == CimType.UInt16;
        }

        internal static string GetDescription(QualifierDataCollection qualifiers)
        {
            foreach (QualifierData q in qualifiers)
            {
                if (q.Name == "Description" && q.Value != null)
                    return q.Value.ToString();
            }
            return "";
        }

        /// <summary>The raw performance classes in root\cimv2 of the machine, sorted by name.</summary>
        public static List<SPWMIObject> GetWmiObjectsByMachine(string machine)
        {
            List<SPWMIObject> ret = new List<SPWMIObject>();
            ManagementScope scope = new ManagementScope("\\\\" + machine + "\\root\\cimv2");
            EnumerationOptions options = new EnumerationOptions() { EnumerateDeep = true, UseAmendedQualifiers = true };
            using (ManagementClass root = new ManagementClass(scope, new ManagementPath(PerfRawDataClass), null))
            {
                foreach (ManagementClass c in root.GetSubclasses(options))
                {
                    ret.Add(new SPWMIObject() { Name = c.ClassPath.ClassName, Description = GetDescription(c.Qualifiers) });
                    c.Dispose();
                }
            }
            ret.Sort((a, b) => String.Compare(a.Name, b.Name, StringComparison.OrdinalIgnoreCase));
            return ret;
        }
    }

    /// <summary>
    /// One counter of a performance class, with its counter type, as a custom metric needs them.
    /// </summary>
    [Serializable]
    public class SPWMICounter
    {
        public String ObjectName = "";
        public String Name = "";
        public String Description = "";
        public UInt32 CounterType;

        /// <summary>The supported counters of the class on the machine, sorted by name.</summary>
        public static List<SPWMICounter> GetWmiCountersByMachineObject(string machine, string objectName)
        {
            List<SPWMICounter> ret = new List<SPWMICounter>();
            ManagementScope scope = new ManagementScope("\\\\" + machine + "\\root\\cimv2");
            using (ManagementClass c = new ManagementClass(scope, new ManagementPath(objectName), new ObjectGetOptions() { UseAmendedQualifiers = true }))
            {
                foreach (PropertyData p in c.Properties)
                {
                    if (!SPWMIObject.IsSupportedProperty(p))
                        continue;
                    SPWMICounter counter = new SPWMICounter() { ObjectName = objectName, Name = p.Name, Description = SPWMIObject.GetDescription(p.Qualifiers) };
                    foreach (QualifierData q in p.Qualifiers)
                    {
                        if (q.Name == "CounterType")
                            counter.CounterType = Convert.ToUInt32(q.Value);
                    }
                    ret.Add(counter);
                }
            }
            ret.Sort((a, b) => String.Compare(a.Name, b.Name, StringComparison.OrdinalIgnoreCase));
            return ret;
        }
    }
}
