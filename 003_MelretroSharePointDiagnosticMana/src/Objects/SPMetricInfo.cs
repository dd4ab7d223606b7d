/*
 * Maps one metric definition between a SqlDataReader row, named SqlParameters and a copyable
 * in-memory object, and supplies the arithmetic and formatting applied to collected values.
 * ReadDataReader builds an instance from a row, LogLoadInsertParms pushes the fields into named
 * SQL parameters, and Clone copies them field by field, so a new column has to be added to all
 * three to round-trip. The static DoCalculation overloads rewrite or combine DynamicCounter.Cooked
 * values according to the CALCULATION_ codes. IsInstanceBased decides from the source flags and a
 * short list of metric numbers whether a metric is instance-based, and GetFormattedValue renders a
 * double with grouping and a variable number of optional decimals. A separate comparer orders
 * metrics by Name.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using BBS.TracerX;

namespace Melretro.SharePoint.DiagnosticManager.CoreServices.Objects
{
    /// <summary>
    /// Every field is public and there are no properties, so ReadDataReader, LogLoadInsertParms and
    /// Clone each list the fields by hand and must be kept in step when a field is added.
    /// </summary>
    [Serializable]
    public class SPMetricInfo : SPDataObject
    {
        /// <summary>
        /// Codes stored in CalculationType. The one-counter DoCalculation overload handles 2, 3, 6,
        /// 8 and 9 by rewriting a single Cooked value, while the two-counter overload handles 1, 4,
        /// 5 and 7 and throws for anything else. The numbers are not in declaration order, so check
        /// for clashes before adding a code.
        /// </summary>
        public const Int32 CALCULATION_PERCENT = 1;     // compares 2 things
        public const Int32 CALCULATION_DIV1024 = 2;
        public const Int32 CALCULATION_DIV1048576 = 3;
        public const Int32 CALCULATION_MUL1000 = 8;
        public const Int32 CALCULATION_MUL1000000 = 9;
        public const Int32 CALCULATION_TOTAL_FROM_PERCENT = 4;      // uses 2 things
        public const Int32 CALCULATION_USED_FROM_PERCENT = 5;       // uses 2 things
        public const Int32 CALCULATION_INVERSE_PERCENT = 6;

        public const Int32 CALCULATION_PERCENT2 = 7;

        /// <summary>
        /// Filter codes. Nothing in this file reads them, and ApplyFilter, FilterType and
        /// FilterValue are only loaded, sent and copied here.
        /// </summary>
        public const Int32 FILTER_VALUES_GREATER_THAN = 1;
        public const Int32 FILTER_VALUES_LESS_THAN = 2;
        public const Int32 FILTER_TOP_X = 3;
        public const Int32 FILTER_BOTTOM_X = 4;

        /// <summary>
        /// Level codes. DynamicSQLLevel defaults to 0, the value of SQL_LEVEL_NONE, and
        /// ReadDataReader passes 0 as the fallback when reading that column.
        /// </summary>
        public const Int32 SQL_LEVEL_NONE = 0;
        public const Int32 SQL_LEVEL_INSTANCE = 1;
        public const Int32 SQL_LEVEL_DB = 2;

        // items normally changed:
        //  Metric = the metric number
        //  Rank = columns to show in database metric in Metric Thresholds list
        //  Category = these items will be grouped together in the view
        //  Name, Description, Url  (no Url for databases)
        //  Type = Value or Boolean - determines which thresholds show in SPMetricThresholdView (no Failure type metrics in DB)
        //  IsWMICounter - set to true; group on SharePointWMI
        //  CounterType - ok if this is the same between different WMIs - all are PERF_100NSEC_TIMER or PERF_100NSEC_TIMER_INV; if WMI
        //  WMIObjectName - usually "Web Service" or "System"
        //  WMIObjectCounter - WMI counter name
        //  WMIGatherAllInstances - if WMI - default true; a couple are false: "total requests failed", "total requests each sec"
        //  WMIObjectInstance - if WMI and not WMIGatherAllInstances
        //  CalculationType and CalculationMetric* - rarely needed?  Look at existing metrics
        //  SupportsWaitingPeriod - just for SmartAlerts table
        //  DisplayDecimalPlaces - used for calculated metrics in charts
        //  Url - used for client drill-down on metrics
        public Int32 Metric;
        /// <summary>
        /// Starts at the base class's minimum date so that a newly built object has a defined value
        /// before a row or a caller sets it.
        /// </summary>
        public DateTime UTCLastChangeDateTime = SPDataObject.MinDateTime();
        public Int32 Rank;
        public String Category;
        public String Name;
        public String Description;
        public String Comments;
        /// <summary>
        /// Defaults to Value. ReadDataReader casts the stored integer straight to the enum, so an
        /// out-of-range number is kept as an unnamed MetricType rather than rejected.
        /// </summary>
        public MetricType Type = MetricType.Value;
        public Boolean IsWMICounter;
        /// <summary>
        /// This default applies only to objects built in code. ReadDataReader replaces it with the
        /// row's value, read as Int32 and reinterpreted as UInt32, so in the default unchecked
        /// context a negative stored number becomes a large unsigned one.
        /// </summary>
        public UInt32 CounterType = 0x00410400;     // our standard counter type
        public String WMIObjectName = "";
        public String WMIObjectCounter = "";
        /// <summary>
        /// Together with WMIObjectInstance, this decides IsInstanceBased for WMI counters:
        /// gathering all instances, or naming several comma-separated instances, both count as
        /// instance-based.
        /// </summary>
        public Boolean WMIGatherAllInstances;
        public String WMIObjectInstance = "";
        public String WMIObjectInstanceExclude = "";
        public String WMIInstanceNameOverride = "";
        public String WMIInstanceNameRegEx = "";
        public String WMIInstanceNameRegExReplaceWith = "";
        public Boolean IsRegistryValue;
        public String RegistryKey = "";
        public String RegistryField = "";
        public Boolean IsCalculatedValue;
        public Int32 CalculationType;
        public Int32 CalculationMetric1;
        public Int32 CalculationMetric2;
        public Int32 CalculationMetric3;
        public Boolean ApplyFilter;
        public Int32 FilterType;
        public Int32 FilterValue;
        public Boolean IsWindowsService;
        public Boolean NeverTurnOff;
        public Boolean IsDynamicWMI;
        public String DynamicWMIFunction = "";
        public Boolean IsDynamicSQL;
        public String DynamicSQLFunction = "";
        public String DynamicSQLColumn = "";
        public String DynamicSQLRowColumn = "";
        public String DynamicSQLRowValue = "";
        public Int32 DynamicSQLLevel;
        public Boolean SupportsWaitingPeriod = true;
        public Int32 DisplayDecimalPlaces = 2;
        public String Url = "";
        /// <summary>
        /// Clone copies Alerted, but ReadDataReader does not read it and LogLoadInsertParms does
        /// not send it. It therefore lives only in memory, and a freshly loaded metric starts with
        /// false.
        /// </summary>
        public Boolean Alerted;

        // ranked for display, value group is all calced in the front end own way
        // new types need new matching new SPT_SPMetricList

        public enum MetricType : int
        {
            Value = 1,      // this has thresholds: *eg*, Total requests
            Boolean = 2,    // no thresholds, SPMetricMetaData alert enabled/disabled (newly addeed or ?), SPMetricThreshold does email instead: *eg*, 'app pool running'
            Failure = 3,    // no thresholds, no SPMetricMetaData, SPMetricThreshold does email: *eg*, 'failed login'
        };


        /// <summary>
        /// Builds a metric from the reader's current row. Every directly cast column must be
        /// non-null and of exactly the cast type, or the cast throws InvalidCastException; this
        /// includes Url, even though the field itself defaults to an empty string. Columns read
        /// through getNullableString and getNullableInt get an empty string or 0 as their fallback
        /// argument.
        /// </summary>
        public static SPMetricInfo ReadDataReader(SqlDataReader dataReader)
        {
            SPMetricInfo rec =
                new SPMetricInfo()
                {
                    Metric = (Int32)dataReader["Metric"],
                    UTCLastChangeDateTime = (DateTime)dataReader["UTCLastChangeDateTime"],
                    Rank = (Int32)dataReader["Rank"],
                    Category = (String)dataReader["Category"],
                    Name = (String)dataReader["Name"],
                    Description = (String)dataReader["Description"],
                    Comments = getNullableString(dataReader, "Comments", ""),
                    Type = (MetricType)((Int32)dataReader["Type"]),
                    IsWMICounter = (Boolean)dataReader["IsWMICounter"],
                    CounterType = (UInt32)((Int32)dataReader["CounterType"]),
                    WMIObjectName = getNullableString(dataReader, "WMIObjectName", ""),
                    WMIObjectCounter = getNullableString(dataReader, "WMIObjectCounter", ""),
                    WMIGatherAllInstances = (Boolean)dataReader["WMIGatherAllInstances"],
                    WMIObjectInstance = getNullableString(dataReader, "WMIObjectInstance", ""),
                    WMIObjectInstanceExclude = getNullableString(dataReader, "WMIObjectInstanceExclude", ""),
                    WMIInstanceNameOverride = getNullableString(dataReader, "WMIInstanceNameOverride", ""),
                    WMIInstanceNameRegEx = getNullableString(dataReader, "WMIInstanceNameRegEx", ""),
                    WMIInstanceNameRegExReplaceWith = getNullableString(dataReader, "WMIInstanceNameRegExReplaceWith", ""),
                    IsRegistryValue = (Boolean)dataReader["IsRegistryValue"],
                    RegistryKey = getNullableString(dataReader, "RegistryKey", ""),
                    RegistryField = getNullableString(dataReader, "RegistryField", ""),
                    IsCalculatedValue = (Boolean)dataReader["IsCalculatedValue"],
                    CalculationType = (Int32)dataReader["CalculationType"],
                    CalculationMetric1 = (Int32)dataReader["CalculationMetric1"],
                    CalculationMetric2 = (Int32)dataReader["CalculationMetric2"],
                    CalculationMetric3 = (Int32)dataReader["CalculationMetric3"],
                    ApplyFilter = (Boolean)dataReader["ApplyFilter"],
                    FilterType = (Int32)dataReader["FilterType"],
                    FilterValue = (Int32)dataReader["FilterValue"],
                    IsWindowsService = (Boolean)dataReader["IsWindowsService"],
                    NeverTurnOff = (Boolean)dataReader["NeverTurnOff"],
                    IsDynamicWMI = (Boolean)dataReader["IsDynamicWMI"],
                    DynamicWMIFunction = getNullableString(dataReader, "DynamicWMIFunction", ""),
                    IsDynamicSQL = (Boolean)dataReader["IsDynamicSQL"],
                    DynamicSQLFunction = getNullableString(dataReader, "DynamicSQLFunction", ""),
                    DynamicSQLColumn = getNullableString(dataReader, "DynamicSQLColumn", ""),
                    DynamicSQLRowColumn = getNullableString(dataReader, "DynamicSQLRowColumn", ""),
                    DynamicSQLRowValue = getNullableString(dataReader, "DynamicSQLRowValue", ""),
                    DynamicSQLLevel = getNullableInt(dataReader, "DynamicSQLLevel", 0),     // new 9/22/11
                    SupportsWaitingPeriod = (Boolean)dataReader["SupportsWaitingPeriod"],
                    DisplayDecimalPlaces = (Int32)dataReader["DisplayDecimalPlaces"],
                    Url = (String)dataReader["Url"]                   
                };

            return rec;
        }

        /// <summary>
        /// Copies fields into the SqlParameter array by matching each parameter name to a field
        /// name with an @ prefix, then logs each name and value. Matching is by name, so array
        /// order does not matter, and a field with no matching parameter is simply not sent;
        /// Alerted has no case at all.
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

                    case "@UTCLastChangeDateTime":
                        sp.Value = this.UTCLastChangeDateTime;
                        break;

                    case "@Rank":
                        sp.Value = this.Rank;
                        break;
                    case "@Category":
                        sp.Value = this.Category;
                        break;
                    case "@Name":
                        sp.Value = this.Name;
                        break;
                    case "@Description":
                        sp.Value = this.Description;
                        break;

                    case "@Comments":
                        sp.Value = this.Comments;
                        break;
                    case "@Type":
                        sp.Value = this.Type;
                        break;
                    case "@IsWMICounter":
                        sp.Value = this.IsWMICounter;
                        break;
                    case "@CounterType":
                        sp.Value = this.CounterType;
                        break;
                    case "@WMIObjectName":
                        sp.Value = this.WMIObjectName;
                        break;
                    case "@WMIObjectCounter":
                        sp.Value = this.WMIObjectCounter;
                        break;
                    case "@WMIGatherAllInstances":
                        sp.Value = this.WMIGatherAllInstances;
                        break;
                    case "@WMIObjectInstance":
                        sp.Value = this.WMIObjectInstance;
                        break;
                    case "@WMIObjectInstanceExclude":
                        sp.Value = this.WMIObjectInstanceExclude;
                        break;
                    case "@WMIInstanceNameOverride":
                        sp.Value = this.WMIInstanceNameOverride;
                        break;
                    case "@WMIInstanceNameRegEx":
                        sp.Value = this.WMIInstanceNameRegEx;
                        break;
                    case "@WMIInstanceNameRegExReplaceWith":
                        sp.Value = this.WMIInstanceNameRegExReplaceWith;
                        break;
                    case "@IsRegistryValue":
                        sp.Value = this.IsRegistryValue;
                        break;
                    case "@RegistryKey":
                        sp.Value = this.RegistryKey;
                        break;
                    case "@RegistryField":
                        sp.Value = this.RegistryField;
                        break;
                    case "@IsCalculatedValue":
                        sp.Value = this.IsCalculatedValue;
                        break;
                    case "@CalculationType":
                        sp.Value = this.CalculationType;
                        break;
                    case "@CalculationMetric1":
                        sp.Value = this.CalculationMetric1;
                        break;
                    case "@CalculationMetric2":
                        sp.Value = this.CalculationMetric2;
                        break;
                    case "@CalculationMetric3":
                        sp.Value = this.CalculationMetric3;
                        break;

                    case "@ApplyFilter":
                        sp.Value = this.ApplyFilter;
                        break;
                    case "@FilterType":
                        sp.Value = this.FilterType;
                        break;
                    case "@FilterValue":
                        sp.Value = this.FilterValue;
                        break;
                    case "@IsWindowsService":
                        sp.Value = this.IsWindowsService;
                        break;
                    case "@NeverTurnOff":
                        sp.Value = this.NeverTurnOff;
                        break;
                    case "@IsDynamicWMI":
                        sp.Value = this.IsDynamicWMI;
                        break;
                    case "@DynamicWMIFunction":
                        sp.Value = this.DynamicWMIFunction;
                        break;
                    case "@IsDynamicSQL":
                        sp.Value = this.IsDynamicSQL;
                        break;
                    case "@DynamicSQLFunction":
                        sp.Value = this.DynamicSQLFunction;
                        break;
                    case "@DynamicSQLColumn":
                        sp.Value = this.DynamicSQLColumn;
                        break;
                    case "@DynamicSQLRowColumn":
                        sp.Value = this.DynamicSQLRowColumn;
                        break;
                    case "@DynamicSQLRowValue":
                        sp.Value = this.DynamicSQLRowValue;
                        break;
                    case "@DynamicSQLLevel":
                        // new 9/22/11
                        sp.Value = this.DynamicSQLLevel;
                        break;

                    case "@SupportsWaitingPeriod":
                        sp.Value = this.SupportsWaitingPeriod;
                        break;
                    case "@DisplayDecimalPlaces":
                        sp.Value = this.DisplayDecimalPlaces;
                        break;
                    case "@Url":
                        sp.Value = this.Url;
                        break;


                    case "@RETURN_VALUE":
                        // don't need to load this, but don't want to count as an error either.
                        break;

                    // Any other name is logged at Info and still given a value: null when
                    // IsNullable is true, otherwise an empty string. An extra parameter therefore
                    // does not stop the remaining ones from being filled.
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

                // Runs for every parameter, including @RETURN_VALUE and unknown names, so the
                // debug log shows the complete parameter set after loading.
                logX.DebugFormat("{0} = {1}", sp.ParameterName, sp.Value);
            }       // end foreach loop through parameters
        }       // end method logloadinsertparms

        /// <summary>
        /// Copies each field declared in this class, Alerted included; any fields declared in
        /// SPDataObject are not part of this copy. String fields share references with the source,
        /// but strings are immutable, so a later assignment on either object does not affect the
        /// other.
        /// </summary>
        public SPMetricInfo Clone()
        {
            return new SPMetricInfo()
            {
                Metric = this.Metric,
                UTCLastChangeDateTime = this.UTCLastChangeDateTime,
                Rank = this.Rank,
                Category = this.Category,
                Name = this.Name,
                Description = this.Description,
                Comments = this.Comments,
                Type = this.Type,
                Alerted = this.Alerted,
                IsWMICounter = this.IsWMICounter,
                CounterType = this.CounterType,
                WMIObjectName = this.WMIObjectName,
                WMIObjectCounter = this.WMIObjectCounter,
                WMIGatherAllInstances = this.WMIGatherAllInstances,
                WMIObjectInstance = this.WMIObjectInstance,
                WMIObjectInstanceExclude = this.WMIObjectInstanceExclude,
                WMIInstanceNameOverride = this.WMIInstanceNameOverride,
                WMIInstanceNameRegEx = this.WMIInstanceNameRegEx,
                WMIInstanceNameRegExReplaceWith = this.WMIInstanceNameRegExReplaceWith,
                IsRegistryValue = this.IsRegistryValue,
                RegistryKey = this.RegistryKey,
                RegistryField = this.RegistryField,
                IsCalculatedValue = this.IsCalculatedValue,
                CalculationType = this.CalculationType,
                CalculationMetric1 = this.CalculationMetric1,
                CalculationMetric2 = this.CalculationMetric2,
                CalculationMetric3 = this.CalculationMetric3,
                ApplyFilter = this.ApplyFilter,
                FilterType = this.FilterType,
                FilterValue = this.FilterValue,
                IsWindowsService = this.IsWindowsService,
                NeverTurnOff = this.NeverTurnOff,
                IsDynamicWMI = this.IsDynamicWMI,
                DynamicWMIFunction = this.DynamicWMIFunction,
                IsDynamicSQL = this.IsDynamicSQL,
                DynamicSQLFunction = this.DynamicSQLFunction,
                DynamicSQLColumn = this.DynamicSQLColumn,
                DynamicSQLRowColumn = this.DynamicSQLRowColumn,
                DynamicSQLRowValue = this.DynamicSQLRowValue,
                DynamicSQLLevel = this.DynamicSQLLevel,     // new 9/22/11
                SupportsWaitingPeriod = this.SupportsWaitingPeriod,
                DisplayDecimalPlaces = this.DisplayDecimalPlaces,
                Url = this.Url
            };
        }

        /// <summary>
        /// Applies a one-counter calculation in place on dc.Cooked. Codes it does not know,
        /// including the two-counter codes 1, 4, 5 and 7, leave the value unchanged rather than
        /// throw. Call it once per sample, because repeating it scales the value again.
        /// </summary>
        public static void DoCalculation(Int32 CalculationType, DynamicCounter dc)
        {
            // some calculations are time-sensitive, do them within the collector call -- we don't want to keep the previous sample from the wmi class 7/16/10
            switch (CalculationType)
            {
                case SPMetricInfo.CALCULATION_DIV1024:
                    // Example: a Cooked value of 2048 becomes 2.
                    dc.Cooked = dc.Cooked / 1024;
                    break;

                case SPMetricInfo.CALCULATION_DIV1048576:
                    // 1048576 is 1024 × 1024, so 5242880 becomes 5 in one step.
                    dc.Cooked = dc.Cooked / 1048576;
                    break;

                case CALCULATION_INVERSE_PERCENT:
                    // Replaces a percentage with its complement: 30 becomes 70, and a value above
                    // 100 turns negative.
                    dc.Cooked = 100 - dc.Cooked;
                    break;

                case SPMetricInfo.CALCULATION_MUL1000:
                    // Example: 3 becomes 3000. MUL1000000 below scales by a further thousand, so 3
                    // becomes 3000000.
                    dc.Cooked = dc.Cooked * 1000;
                    break;

                case SPMetricInfo.CALCULATION_MUL1000000:
                    dc.Cooked = dc.Cooked * 1000000;
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Combines two counters into a new Double without changing either Cooked value. It throws
        /// for codes it does not handle, so one-counter codes must go to the other overload. Each
        /// case returns 0.0 instead of dividing when its divisor is zero.
        /// </summary>
        public static Double DoCalculation(Int32 CalculationType, DynamicCounter dc1, DynamicCounter dc2)
        {
            switch (CalculationType)
            {
                case SPMetricInfo.CALCULATION_PERCENT:
                    if (dc2.Cooked == 0)
                    {
                        return 0.0;
                    }
                    else
                    {
                        // Gives the part of dc2 not taken up by dc1, as a percentage of dc2:
                        // subtract, then divide by dc2, then multiply by 100. With dc1 at 0 and
                        // dc2 at 50, the result is 100.
                        return (dc2.Cooked - dc1.Cooked) / dc2.Cooked * 100;
                    }

                case SPMetricInfo.CALCULATION_TOTAL_FROM_PERCENT:
                    if (dc2.Cooked == 0)
                    {
                        return 0.0;
                    }
                    else
                    {
                        // Gives the whole of which dc1 is dc2 percent: dc1 30 with dc2 60 gives 30
                        // × 100 / 60 = 50, since 30 is 60 percent of 50.
                        return dc1.Cooked * 100 / dc2.Cooked;
                    }

                case SPMetricInfo.CALCULATION_USED_FROM_PERCENT:
                    if (dc2.Cooked == 0)
                    {
                        return 0.0;
                    }
                    else
                    {
                        // Gives the remaining part when dc1 is dc2 percent of a whole: dc1 50 with
                        // dc2 25 gives 50 × 75 / 25 = 150, which is the other 75 percent of 200.
                        return dc1.Cooked * (100 - dc2.Cooked) / dc2.Cooked;
                    }

                case SPMetricInfo.CALCULATION_PERCENT2:
                    // Returns 0.0 when both counters are zero. Otherwise the result is dc2 divided
                    // by the sum of both, times 100.
                    if (dc1.Cooked == 0 && dc2.Cooked == 0)
                    {
                        return 0.0;
                    }
                    else
                    {
                        return dc2.Cooked / (dc1.Cooked + dc2.Cooked) * 100;
                    }

                default:
                    // The one-counter codes 2, 3, 6, 8 and 9 also land here, so callers must pick
                    // the overload by code.
                    throw new Exception("Unknown calculation type for 2 metrics: " + CalculationType);
            }       // end switch
        }

        /// <summary>
        /// Returns true for WMI counters that gather all instances or list several comma-separated
        /// instance names, for every dynamic SQL metric, and for six explicitly listed metric
        /// numbers. WMIObjectInstance is only inspected when IsWMICounter is set and
        /// WMIGatherAllInstances is not, so its content matters only in that case.
        /// </summary>
        public Boolean IsInstanceBased()
        {
            Boolean instanceBased = (this.IsWMICounter && (this.WMIGatherAllInstances || this.WMIObjectInstance.Contains(",")));
            if (instanceBased)
            {
                return true;
            }

            if (this.IsDynamicSQL)
            {
                return true;
            }

            // These six metric numbers return true whatever their source flags say; the check
            // compares Metric only.
            if (Metric == 31128 || Metric == 31129 ||
                Metric == 31130 || Metric == 31131 ||
                Metric == 31132 || Metric == 31133)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Formats a value with thousands grouping and up to decimalPlaces optional decimals, using
        /// the current culture's separators. NaN becomes "?", and zero or negative decimalPlaces
        /// give a whole number. With 2 places under a culture using commas and periods, 1234.567
        /// gives 1,234.57, 2.5 gives 2.5 and 3 gives 3, because each # drops trailing zeros.
        /// </summary>
        public static String GetFormattedValue(Double value, Int32 decimalPlaces)
        {
            if (Double.IsNaN(value))
            {
                return "?";
            }

            String format = "{0:#,0";

            // num # is variable
            if (decimalPlaces > 0)
            {
                for (int i = 0; i < decimalPlaces; i++)
                {
                    // The decimal point is added once, before the first #, so decimalPlaces 3
                    // yields {0:#,0.###} after the loop.
                    if (i == 0)
                    {
                        format += ".";
                    }
                    format += "#";      // 0 fixed, # optional
                }
            }

            // closing
            format += "}";      // now we have something like {0:#,0.##}, possibly {0:#,0}

            return String.Format(format, value);
        }
    }       // end class SPMetricInfo


    /// <summary>
    /// Orders metrics by Name with String.Compare, which is culture-sensitive and places a null
    /// Name before any string. A null SPMetricInfo argument throws NullReferenceException when its
    /// Name is read.
    /// </summary>
    public class SPMetricInfoComparerByName : System.Collections.Generic.Comparer<SPMetricInfo>
    {
        public override int Compare(SPMetricInfo x, SPMetricInfo y)
        {
            int compareVal = String.Compare(x.Name, y.Name);
            return compareVal;
        }
    }
}
