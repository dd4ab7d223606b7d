using System;

using System.Data.SqlClient;

using Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers;

namespace Melretro.SharePoint.DiagnosticManager.CoreServices.Objects
{
    //
    //CREATE TABLE SPMetricStats(
    //  [SPFarmID] [int] NOT NULL,
    //  [SPServerID] [int] NOT NULL,
    //  [Metric] [int] NOT NULL,
    //  [minimum] float NOT NULL,
    //  [average] float NOT NULL,
    //  [maximum] float NOT NULL,
    //  [sdevp] float NULL,
    //  PRIMARY KEY CLUSTERED 
    //  ([SPServerID],[Metric])
    //) ON [PRIMARY]

    /// <summary>
    /// A representation of the row in the SPMetricStats table.
    /// </summary>
    [Serializable]
    public class SPMetricStats : SPDataObject
    {
        /// <summary>
        /// Minimum, Average, Maximum and Stdev hold one set of figures. The 4 and 24 suffixes mark
        /// two more sets, which only ReadDataReader2 fills.
        /// </summary>
        public int SPServerID;
        public int Metric;
        public double Minimum;
        public double Average;
        public double Maximum;
        public double Stdev;

        public double Minimum4;
        public double Average4;
        public double Maximum4;
        public double Stdev4;

        public double Minimum24;
        public double Average24;
        public double Maximum24;
        public double Stdev24;

        public bool Alerted = false;

        /// <summary>
        /// Reads a row shaped like the SPMetricStats table. A NULL sdevp becomes 0.
        /// </summary>
        public static SPMetricStats ReadDataReader(SqlDataReader dataReader)
        {
            SPMetricStats obj = new SPMetricStats()
            {
                SPServerID = (int)dataReader["SPServerID"],
                Metric = (int)dataReader["Metric"],
                Minimum = (double)dataReader["minimum"],
                Average = (double)dataReader["average"],
                Maximum = (double)dataReader["maximum"],
                Stdev = getNullableDouble(dataReader, "sdevp", 0)
            };

            return obj;
        }

        /// <summary>
        /// Reads the min7/max7/avg7/std7, 4 and 24 column groups into the three sets of figures.
        /// Any NULL becomes 0, and SPServerID and Metric stay 0.
        /// </summary>
        public static SPMetricStats ReadDataReader2(SqlDataReader dataReader)
        {
            SPMetricStats obj = new SPMetricStats()
            {
                Minimum = getNullableDouble(dataReader, "min7", 0),
                Maximum = getNullableDouble(dataReader, "max7", 0),
                Average = getNullableDouble(dataReader, "avg7", 0),
                Stdev = getNullableDouble(dataReader, "std7", 0),
                Minimum4 = getNullableDouble(dataReader, "min4", 0),
                Maximum4 = getNullableDouble(dataReader, "max4", 0),
                Average4 = getNullableDouble(dataReader, "avg4", 0),
                Stdev4 = getNullableDouble(dataReader, "std4", 0),
                Minimum24 = getNullableDouble(dataReader, "min24", 0),
                Maximum24 = getNullableDouble(dataReader, "max24", 0),
                Average24 = getNullableDouble(dataReader, "avg24", 0),
                Stdev24 = getNullableDouble(dataReader, "std24", 0)
            };

            return obj;
        }
    }
}
