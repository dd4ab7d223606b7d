using System;
using System.Data.SqlClient;

namespace Melretro.SharePoint.DiagnosticManager.CoreServices.Objects
{
    /// <summary>
    /// A licence key as stored in the repository; LicenseHelper reads the same column.
    /// </summary>
    [Serializable]
    public class SPLicenseKey : SPDataObject
    {
        public String LicenseKey = "";

        public static SPLicenseKey ReadDataReader(SqlDataReader dataReader)
        {
            return new SPLicenseKey() { LicenseKey = (String)dataReader["LicenseKey"] };
        }
    }

    /// <summary>
    /// How many servers and farms the repository monitors, and the repository's SQL instance
    /// name that the licence keys are bound to.
    /// </summary>
    [Serializable]
    public class SPLicenseCounts : SPDataObject
    {
        public int ServerCount;
        public int FarmCount;
        public String InstanceName = "";

        public static SPLicenseCounts ReadDataReader(SqlDataReader dataReader)
        {
            return new SPLicenseCounts()
            {
                ServerCount = getNullableInt(dataReader, "ServerCount", 0),
                FarmCount = getNullableInt(dataReader, "FarmCount", 0),
                InstanceName = getNullableString(dataReader, "InstanceName", "")
            };
        }
    }
}
