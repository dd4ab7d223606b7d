/*
 * Holds one sample of a WMI performance counter for a monitored server, metric and instance, and
 * turns raw samples into a usable cooked number. A sample is filled from a WMI ManagementObject
 * through ReadManagementObjectCounter and the WMI constructors, from SQL rows through the
 * ReadDataReader variants, or from another sample through copy. CalculateCooked then combines it
 * with the previous sample of the same counter according to the counter type, unless the value was
 * already cooked during the read. The timestamp setter, the raw-value constructor, copy,
 * ReadDataReader and the WMI read all pass the timestamp through ModTimestamp. The
 * LogLoadInsertParms overloads push the fields into SQL parameters, and CreateAlert and
 * FindAlertOutliers turn a stored sample plus a threshold into alert text and a check for recent
 * outliers.
 */
using System;
using System.Collections.Generic;
using System.Management;
using System.Xml.Serialization;
using System.Data.SqlClient;
using BBS.TracerX;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Service;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers;
using Melretro.SharePoint.DiagnosticManager.CoreServices.SharePoint;
using Melretro.SharePoint.DiagnosticManager.CoreServices;

namespace Melretro.SharePoint.DiagnosticManager.CoreServices.Objects
{
    /// <summary>
    /// Counter stats for a Dynamic metric
    /// </summary>
    [System.Serializable]
    public class DynamicCounter : SPDataObject
    {
        /// <summary>
        /// Metric ID; 31000 is only the initial value, kept until a row reader, copy or the Metric
        /// setter assigns another.
        /// </summary>
        protected int _metric = 31000;  //default

        // required for alerts w/ failed metrics (no collection datetime).
        protected DateTime _collectionDateTime = DateTime.MinValue;

        /// <summary>
        /// Server ID, used in CalculateCooked's warning and by FindAlertOutliers to scope the
        /// outlier query; CreateAlert takes the alert's server ID from AlertServer instead.
        /// </summary>
        protected int _serverID;

        public int SPServerID
        {
            get { return _serverID; }
            set { _serverID = value; }
        }
        /// <summary>
        /// Must be set before CreateAlert, which reads its SPServerID and ServerName; the backing
        /// field is declared further down, starts as null, and copy does not carry it over.
        /// </summary>
        public SPMonitoredServer AlertServer
        {
            get { return _alertServer; }
            set { _alertServer = value; }
        }
        /// <summary>
        /// FindAlertOutliers reads this from the returned outlier samples to log the first and last
        /// times in the waiting period.
        /// </summary>
        public DateTime UTCCollectionDateTime
        {
            get { return _collectionDateTime; }
            set { _collectionDateTime = value; }
        }
        public int Metric
        {
            get { return _metric; }
            set { _metric = value; }
        }

        /// <summary>
        /// WMI instance
        /// </summary>
        protected String _instance = "<<Instance_0>>";  //surrogate for the null instance that the DB expects

        /// <summary>
        /// Cooked value
        /// </summary>
        public double Cooked
        {
            // Holds the result of CalculateCooked, or the raw value itself when the WMI read finds
            // the counter already cooked; the backing field is declared after the constants.
            get { return _cooked; }
            set { _cooked = value; }
        }

        /// <summary>
        /// Counter type - Specifies the type of counter 
        /// </summary>
        /// <remarks>Applicable values are listed in the public const values defined in the DynamicCounter class.</remarks>
        protected UInt32 _type = DynamicCounter.PERF_SAMPLE_COUNTER;

        /// <summary>
        /// Type of counter
        /// </summary>
        public UInt32 CounterType
        {
            // Selects the formula branch in CalculateCooked; a value with no case there makes
            // CalculateCooked throw.
            get { return _type; }
            set { _type = value; }
        }

        // Perfmon counter value - Differs by type of counter. First sample value for rate of change or rate of change/sec.
        // Current value otherwise.
        protected UInt64 _raw = 0;

        /// <summary>
        /// Perfmon counter value
        /// </summary>
        public UInt64 Raw
        {
            // For already-cooked WMI classes this is the displayed value itself; for raw classes
            // it is the sample that CalculateCooked subtracts the previous sample's Raw from.
            get { return _raw; }
            set { _raw = value; }
        }

        /// <summary>
        /// Counter base value
        /// </summary>
        /// <remarks>Used for Average and Percent counter value calculations</remarks>
        protected UInt64 _base = 0;

        /// <summary>
        /// Counter base value
        /// </summary>
        /// <remarks>Used for Average and Percent counter value calculations</remarks>
        public UInt64 Base
        {
            // Only the WMI read fills this, and only for PERF_AVERAGE_BULK2; copy and the SQL
            // readers leave it as it is.
            get { return _base; }
            set { _base = value; }
        }


        // Timestamp of counter value - Timestamp of first sample for rate of change or rate of change/sec. Timestamp
        // of current sample otherwise.
        protected UInt64 _timestamp = 0;

        /// <summary>
        /// Counter value timestamp
        /// </summary>
        public UInt64 Timestamp
        {
            get { return _timestamp; }
            // Assignments through the property are reduced to their low 16 decimal digits by
            // ModTimestamp, so the value read back can be smaller than the one written.
            set { _timestamp = value; ModTimestamp(); }
        }


        // Performance Frequency - Frequency at which counter data is sampled (KHz)
        protected UInt64 _frequency = 0;

        /// <summary>
        /// Counter value timestamp frequency
        /// </summary>
        public UInt64 Frequency
        {
            // CalculateCooked divides by this in the rate, average-timer and elapsed-time
            // formulas; the WMI read takes it from the frequency property chosen alongside the
            // timestamp, while the SQL row readers don't set it.
            get { return _frequency; }
            set { _frequency = value; }
        }

        // counter query success
        protected bool _serverQuerySucceeded = true;

        /// <summary>
        /// Instance counter query success flag
        /// </summary>
        public bool ServerQuerySucceeded
        {
            // Starts as true; it is written to @ServerQuerySucceeded and read back by
            // ReadDataReader2 and ReadDataReader3.
            get { return _serverQuerySucceeded; }
            set { _serverQuerySucceeded = value; }
        }

        // counter query error message
        protected string _errorMessage = "";

        /// <summary>
        /// Instance counter query error message (if query did not succeed)
        /// </summary>
        public string ErrorMessage
        {
            // CreateAlert switches to the failed-collection heading and message whenever this is
            // non-empty, regardless of ServerQuerySucceeded.
            get { return _errorMessage; }
            set { _errorMessage = value; }
        }

        /// <summary>
        /// WMI counter instance name
        /// </summary>
        public String Instance
        {
            // A WMI read replaces it with the object's Name property, or with an empty string when
            // Name is null; it keeps its initial surrogate only when the object has no property
            // called Name.
            get { return _instance; }
            set { _instance = value; }
        }

        /// <summary>
        /// WMI counter metric name - populated only when the counter definition (metric name) is read with a join on the Metrics and MetricNames tables.
        /// </summary>
        protected String _metricName;

        /// <summary>
        /// WMI counter metric name - populated only when the counter definition (metric name) is read with a join on the Metrics and MetricNames tables.
        /// </summary>
        public String MetricName
        {
            get { return _metricName; }
            set { _metricName = value; }
        }

        /// <summary>
        /// WMI counter metric category - populated only when the counter definition (metric name) is read with a join on the Metrics, MetricCategories, and MetricNames tables.
        /// </summary>
        protected String _metricCategory;

        /// <summary>
        /// WMI counter metric category - populated only when the counter definition (metric name) is read with a join on the Metrics, MetricCategories, and MetricNames tables.
        /// </summary>
        public String MetricCategory
        {
            // Only ReadDataReader3 fills this, and copy does not carry it.
            get { return _metricCategory; }
            set { _metricCategory = value; }
        }

        /// <summary>
        /// Server instance counter warning/critical thresholds
        /// </summary>
        protected bool _metricThresholds_Enabled;
        /// <summary>
        /// The five threshold fields are filled only by ReadDataReader3 and by copy; nothing in
        /// this class compares them against Cooked.
        /// </summary>
        public bool MetricThresholds_Enabled
        {
            get { return _metricThresholds_Enabled; }
            set { _metricThresholds_Enabled = value; }
        }
        protected bool _metricThresholds_CriticalEnabled;
        public bool MetricThresholds_CriticalEnabled
        {
            get { return _metricThresholds_CriticalEnabled; }
            set { _metricThresholds_CriticalEnabled = value; }
        }
        protected int _metricThresholds_CriticalThreshold;
        public int MetricThresholds_CriticalThreshold
        {
            get { return _metricThresholds_CriticalThreshold; }
            set { _metricThresholds_CriticalThreshold = value; }
        }
        protected bool _metricThresholds_WarningEnabled;
        public bool MetricThresholds_WarningEnabled
        {
            get { return _metricThresholds_WarningEnabled; }
            set { _metricThresholds_WarningEnabled = value; }
        }
        protected int _metricThresholds_WarningThreshold;
        public int MetricThresholds_WarningThreshold
        {
            get { return _metricThresholds_WarningThreshold; }
            set { _metricThresholds_WarningThreshold = value; }
        }

        /// <summary>
        /// Server instance counter monitored state (populated when counter summary data is read)
        /// </summary>
        protected CoreGlobals.MonitoredStateFlags _metricState;
        /// <summary>
        /// Set only through this property and by copy; no reader in this class fills it.
        /// </summary>
        public CoreGlobals.MonitoredStateFlags MetricState
        {
            get { return _metricState; }
            set { _metricState = value; }
        }

        /// <summary>
        /// Server instance counter value statistics
        /// </summary>
        protected double _metricMin;
        /// <summary>
        /// The four statistics are set only through their properties and by copy; no reader in this
        /// class fills them.
        /// </summary>
        public double MetricMin
        {
            get { return _metricMin; }
            set { _metricMin = value; }
        }
        protected double _metricMax;
        public double MetricMax
        {
            get { return _metricMax; }
            set { _metricMax = value; }
        }
        protected double _metricAvg;
        public double MetricAvg
        {
            get { return _metricAvg; }
            set { _metricAvg = value; }
        }
        protected double _metricStdev;
        public double MetricStdev
        {
            get { return _metricStdev; }
            set { _metricStdev = value; }
        }

        protected bool _doInsert = true;
        public bool DoInsert
        {
            get { return _doInsert; }
            set { _doInsert = value; }
        }

        //just use the already cooked value
        protected bool _alreadyCooked = false;
        public bool AlreadyCooked
        {
            get { return _alreadyCooked; }
            set { _alreadyCooked = value; }
        }

        /// <summary>
        /// WMI object name (useful for non-dynamic WMI counters)
        /// </summary>
        protected String _wmiObjectName = "";
        /// <summary>
        /// Set from the WMI __CLASS system property at the start of each WMI read.
        /// </summary>
        public String WMIObjectName
        {
            get { return _wmiObjectName; }
            set { _wmiObjectName = value; }
        }

        public bool _isInstanceClustered;
        public bool _isInstancePassive;

        // Some constants for computing Anything
        public const uint PERF_COUNTER_RAWCOUNT_HEX = 0;
        /// <summary>
        /// These are the counter type values CalculateCooked switches on and the WMI read parses
        /// from the CounterType qualifier; PERF_COUNTER_TEXT, PERF_DOUBLE_RAW, PERF_AVERAGE_BULK2,
        /// PERF_COUNTER_NODATA, PERF_PRECISION_TIMESTAMP, PERF_COUNTER_MULTI_BASE and
        /// PERF_COUNTER_HISTOGRAM_TYPE have no case there, and reach its exception unless already
        /// cooked (PERF_AVERAGE_BULK2 is cooked during the WMI read).
        /// </summary>
        public const uint PERF_COUNTER_LARGE_RAWCOUNT_HEX = 256;
        public const uint PERF_COUNTER_TEXT = 2816;
        public const uint PERF_COUNTER_RAWCOUNT = 65536;
        public const uint PERF_COUNTER_LARGE_RAWCOUNT = 65792;
        public const uint PERF_DOUBLE_RAW = 73728;
        public const uint PERF_COUNTER_DELTA = 4195328;
        public const uint PERF_COUNTER_LARGE_DELTA = 4195584;
        public const uint PERF_SAMPLE_COUNTER = 4260864;
        public const uint PERF_COUNTER_QUEUELEN_TYPE = 4523008;
        public const uint PERF_COUNTER_LARGE_QUEUELEN_TYPE = 4523264;
        public const uint PERF_COUNTER_100NS_QUEUELEN_TYPE = 5571840;
        public const uint PERF_COUNTER_OBJ_TIME_QUEUELEN_TYPE = 6620416;
        public const uint PERF_COUNTER_COUNTER = 272696320;
        public const uint PERF_COUNTER_BULK_COUNT = 272696576;
        public const uint PERF_RAW_FRACTION = 537003008;
        public const uint PERF_AVERAGE_BULK2 = 537003264;
        public const uint PERF_COUNTER_TIMER = 541132032;
        public const uint PERF_PRECISION_SYSTEM_TIMER = 541525248;
        public const uint PERF_100NSEC_TIMER = 542180608;
        public const uint PERF_PRECISION_100NS_TIMER = 542573824;
        public const uint PERF_OBJ_TIME_TIMER = 543229184;
        public const uint PERF_PRECISION_OBJECT_TIMER = 543622400;
        public const uint PERF_SAMPLE_FRACTION = 549585920;
        public const uint PERF_COUNTER_TIMER_INV = 557909248;
        public const uint PERF_100NSEC_TIMER_INV = 558957824;
        public const uint PERF_COUNTER_MULTI_TIMER = 574686464;
        public const uint PERF_100NSEC_MULTI_TIMER = 575735040;
        public const uint PERF_COUNTER_MULTI_TIMER_INV = 591463680;
        public const uint PERF_100NSEC_MULTI_TIMER_INV = 592512256;
        public const uint PERF_AVERAGE_TIMER = 805438464;
        public const uint PERF_ELAPSED_TIME = 807666944;
        public const uint PERF_COUNTER_NODATA = 1073742336;
        public const uint PERF_AVERAGE_BULK = 1073874176;
        public const uint PERF_SAMPLE_BASE = 1073939457;
        public const uint PERF_AVERAGE_BASE = 1073939458;
        public const uint PERF_RAW_BASE = 1073939459;
        public const uint PERF_PRECISION_TIMESTAMP = 1073939712;
        public const uint PERF_LARGE_RAW_BASE = 1073939715;
        public const uint PERF_COUNTER_MULTI_BASE = 1107494144;
        public const uint PERF_COUNTER_HISTOGRAM_TYPE = 2147483648;

        //Status values for querying servers
        public const bool STATUS_OK = true;
        public const bool STATUS_ERROR = false;

        //Our cooked value
        protected double _cooked;

        // Server alert object
        protected SPMonitoredServer _alertServer = null;

        /// <summary>
        /// Our default constructor
        /// </summary>
        public DynamicCounter()
        {
            // Repeats the field-initializer defaults, so a new counter is a zero sample of type
            // PERF_SAMPLE_COUNTER that still needs CalculateCooked.
            _type = PERF_SAMPLE_COUNTER;
            _raw = 0;
            _timestamp = 0;
            _frequency = 0;
            _cooked = 0.0;
            _alreadyCooked = false;
        }

        /// <summary>
        /// Another constructor
        /// </summary>
        /// <param name="type">Counter type</param>
        public DynamicCounter(UInt32 type)
        {
            // Only the type is chosen; the sample stays zero until Raw, Timestamp and Frequency
            // are set.
            _type = type;
            _raw = 0;
            _timestamp = 0;
            _frequency = 0;
            _cooked = 0.0;
            _alreadyCooked = false;
        }

        /// <summary>
        /// Another constructor
        /// </summary>
        /// <param name="raw">Raw counter value</param>
        /// <param name="timestamp">Counter timestamp</param>
        /// <param name="frequency">Counter frequency</param>
        /// <param name="cooked">Counter cooked value</param>
        public DynamicCounter(UInt64 raw, UInt64 timestamp, UInt64 frequency, double cooked)
        {
            _type = PERF_SAMPLE_COUNTER;
            _raw = raw;
            _timestamp = timestamp;
            // The passed timestamp is reduced to its low 16 decimal digits, as one set through the
            // property would be.
            ModTimestamp();
            _frequency = frequency;
            _cooked = cooked;
            // The given cooked value is kept but not marked final, so a later CalculateCooked call
            // recomputes and replaces it.
            _alreadyCooked = false;
        }

        /// <summary>
        /// Another constructor
        /// </summary>
        /// <param name="crc">Another counter</param>
        public DynamicCounter(DynamicCounter crc)
        {
            // Field initializers run first, so the fields copy does not assign keep their defaults
            // in the new counter.
            copy(crc);
        }

        /// <summary>
        /// Another constructor
        /// </summary>
        /// <param name="obj">WMI Management object</param>
        /// <param name="name">WMI object instance</param>
        public DynamicCounter(ManagementObject obj, string name)
        {
            // The read finishes the value itself for already-cooked classes and
            // PERF_AVERAGE_BULK2; otherwise CalculateCooked must still be called with the previous
            // sample.
            ReadManagementObjectCounter(obj, name);
        }

        /// <summary>
        /// Another constructor
        /// </summary>
        /// <param name="obj">WMI Management object</param>
        /// <param name="name">WMI object instance</param>
        /// <param name="type">Count type</param>
        public DynamicCounter(ManagementObject obj, string name, uint type)
        {
            // Only a fallback: for raw classes the read replaces it when the counter property
            // carries a CounterType qualifier, and for already-cooked classes CalculateCooked
            // never looks at it.
            _type = type;
            ReadManagementObjectCounter(obj, name);
        }

        /// <summary>
        /// Another constructor
        /// </summary>
        /// <param name="previous">Previous counter (sample)</param>
        /// <param name="obj">WMI Management object</param>
        /// <param name="name">WMI object instance</param>
        public DynamicCounter(DynamicCounter previous, ManagementObject obj, string name)
        {
            ReadManagementObjectCounter(obj, name);
            // The read must come first, because it sets the raw value, timestamp, frequency, type
            // and cooked flag the calculation uses.
            CalculateCooked(previous);
        }

        /// <summary>
        /// WMI Counter read routine
        /// </summary>
        /// <remarks>Reads a single WMI counter from the designated server</remarks>
        /// <param name="obj">WMI Object</param>
        /// <param name="counterName">Counter name</param>
        protected void ReadManagementObjectCounter(ManagementObject obj, string counterName)
        {
            this._wmiObjectName = obj.SystemProperties["__CLASS"].Value.ToString();

            // Only the first property named exactly Name (case-sensitive) sets the instance, and a
            // null Name becomes an empty string rather than the surrogate.
            foreach (PropertyData propertyData in obj.Properties)
            {
                if (propertyData.Name.CompareTo("Name") == 0)
                {
                    if (propertyData.Value != null)
                    {
                        _instance = propertyData.Value.ToString();
                    }
                    else
                    {
                        _instance = "";
                    }
                    break;
                }
            }
            // Only UInt64, UInt32 and UInt16 values are read; a property that IsSupportedProperty
            // accepts but that holds another type leaves _raw at its previous value, while a
            // rejected one resets it to zero.
            PropertyData counter_pd = obj.Properties[counterName];
            if (SPWMIObject.IsSupportedProperty(counter_pd))
            {
                if(counter_pd.Value is System.UInt64)
                {
                    _raw = (UInt64)counter_pd.Value;
                }
                else if (counter_pd.Value is System.UInt32)
                {
                    _raw = (UInt32)counter_pd.Value;
                }
                else if (counter_pd.Value is System.UInt16)
                {
                    _raw = (UInt16)counter_pd.Value;
                }
            }
            else
            {
                _raw = 0;
            }

            
            //Check for a perfmon raw cooked value
            foreach (QualifierData qualifierData in obj.Qualifiers)
            {
                // A class-level Cooked qualifier with value True means the object already holds
                // display values, so the raw number becomes the cooked one and no previous sample
                // is needed.
                if (qualifierData.Name.CompareTo("Cooked") == 0 && qualifierData.Value.ToString().CompareTo("True") == 0)
                {
                    _alreadyCooked = true;
                    _cooked = _raw;
                    break;
                }
            }

            // An object whose ToString text lacks Win32_PerfRaw is treated the same way, so only
            // raw performance classes go on to the timestamp, frequency and type handling below.
            if (_alreadyCooked == false)
            {
                if (obj.ToString().Contains("Win32_PerfRaw") == false)
                {
                    _alreadyCooked = true;
                    _cooked = (double)_raw;
                }
            }

            if(_alreadyCooked == false)
            {
                // Default property names for the timestamp and frequency; the counter property's
                // PerfTimeStamp and PerfTimeFreq qualifiers replace them, and its CounterType
                // qualifier, in either spelling, replaces _type.
                String tsName = "Timestamp_PerfTime";
                String frName = "Frequency_PerfTime";
                foreach (QualifierData qualifierData in counter_pd.Qualifiers)
                {
                    if (qualifierData.Name.CompareTo("PerfTimeFreq") == 0)
                    {
                        frName = qualifierData.Value.ToString();
                    }
                    else if (qualifierData.Name.CompareTo("PerfTimeStamp") == 0)
                    {
                        tsName = qualifierData.Value.ToString();
                    }
                    else if (qualifierData.Name.CompareTo("CounterType") == 0 || qualifierData.Name.CompareTo("countertype") == 0)
                    {
                         // UInt32.Parse throws FormatException or OverflowException if the
                         // qualifier value is not a decimal number in range.
                         _type = UInt32.Parse(qualifierData.Value.ToString());
                    }
                }

                //If counter type is PERF_AVERAGE_BULK2, time to pull the base
                if (_type == DynamicCounter.PERF_AVERAGE_BULK2)
                {
                    // PERF_AVERAGE_BULK2 is cooked here from the companion property named
                    // counterName plus _Base: raw 30 over base 120 gives 30 × 100 / 120 = 25. A
                    // rejected base property sets the base to 1, so the result becomes raw × 100;
                    // a base of zero is not checked and the double division gives infinity or NaN.
                    String counter_base = counterName + "_Base";
                    PropertyData counter_base_pd = obj.Properties[counter_base];
                    if (SPWMIObject.IsSupportedProperty(counter_base_pd))
                    {
                        if (counter_base_pd.Value is System.UInt64)
                        {
                            _base = (UInt64)counter_base_pd.Value;
                        }
                        else if (counter_base_pd.Value is System.UInt32)
                        {
                            _base = (UInt32)counter_base_pd.Value;
                        }
                        else if (counter_base_pd.Value is System.UInt16)
                        {
                            _base = (UInt16)counter_base_pd.Value;
                        }
                    }
                    else
                    {
                        _base = 1;
                    }
                    _alreadyCooked = true;

                    _cooked = (((double)_raw * 100.0) / (double)_base);
                }

                // The 100-nanosecond counter types always use the Timestamp_Sys100NS and
                // Frequency_Sys100NS properties, overriding any names taken from qualifiers above.
                if (_type == DynamicCounter.PERF_COUNTER_100NS_QUEUELEN_TYPE ||
                    _type == DynamicCounter.PERF_100NSEC_TIMER ||
                    _type == DynamicCounter.PERF_PRECISION_100NS_TIMER ||
                    _type == DynamicCounter.PERF_100NSEC_TIMER_INV ||
                    _type == DynamicCounter.PERF_100NSEC_MULTI_TIMER ||
                    _type == DynamicCounter.PERF_100NSEC_MULTI_TIMER_INV)
                {
                    tsName = "Timestamp_Sys100NS";
                    frName = "Frequency_Sys100NS";
                }

                // WmiHelpers.GetUInt64 reads the named properties, and the timestamp is then
                // reduced like every other timestamp set in this class.
                this._timestamp = WmiHelpers.GetUInt64(obj, tsName);
                this._frequency = WmiHelpers.GetUInt64(obj, frName);

                ModTimestamp();
            }
        }

        /// <summary>
        /// Calculates the cooked value
        /// </summary>
        /// <param name="previous">Previous counter (sample)</param>
        /// <returns>Counter object</returns>
        public DynamicCounter CalculateCooked(DynamicCounter previous)
        {
            //Counters only have to be cooked once.
            if (_alreadyCooked)
            {
                // The value cooked during the read or by an earlier call is kept.
                return this;
            }

            // For every type except the four raw-count types and PERF_RAW_BASE, previous is
            // dereferenced here, so it must not be null for them. A previous raw value larger than
            // the current one, e.g. 500 followed by 400, yields 0.0, a warning and a value marked
            // cooked; this also keeps the unsigned _raw - previous._raw subtractions below from
            // wrapping around.
            if (_type != PERF_COUNTER_RAWCOUNT &&
                _type != PERF_COUNTER_LARGE_RAWCOUNT &&
                _type != PERF_COUNTER_RAWCOUNT_HEX &&
                _type != PERF_COUNTER_LARGE_RAWCOUNT_HEX &&
                _type != PERF_RAW_BASE)
            {
                if (previous._raw > _raw)
                {
                    logX.WarnFormat("Previous sample {0} is larger than our sample {1} - server {2} metric {3} instance {4}",
                       previous._raw, _raw, _serverID, _metric, _instance);
                    _cooked = 0.0;
                    _alreadyCooked = true;
                    return this;
                }
            }

            // Each case sets _cooked from this sample and, where needed, the previous one; the
            // unsigned deltas are converted to double before any division.
            switch (_type)
            {
                case PERF_RAW_FRACTION:
                    {
                        // Uses only this sample: 100 × raw / timestamp, e.g. raw 25 with timestamp
                        // 200 gives 12.5.
                        _cooked = (100.0 * _raw) / _timestamp;
                        break;
                    }
                case PERF_COUNTER_RAWCOUNT_HEX:
                case PERF_COUNTER_RAWCOUNT:
                case PERF_COUNTER_LARGE_RAWCOUNT_HEX:
                case PERF_COUNTER_LARGE_RAWCOUNT:
                    {
                        // The value is the sample itself, and previous is not read.
                        _cooked = _raw;
                        break;
                    }

                case PERF_COUNTER_DELTA:
                case PERF_COUNTER_LARGE_DELTA:
                    {
                        // Difference of raw samples, e.g. 1500 after 1200 gives 300.
                        _cooked = _raw - previous._raw;
                        break;
                    }

                // fractions of a second (rates)
                case PERF_COUNTER_COUNTER:
                case PERF_COUNTER_BULK_COUNT:
                case PERF_SAMPLE_COUNTER:
                    {
                        // Rate per second: raw 1000 then 1600, with timestamps 20,000,000 apart at
                        // frequency 10,000,000, gives 600 / 2 = 300.
                        double d1 = (double)(_raw - previous._raw);
                        double d2 = (double)(_timestamp - previous._timestamp);
                        _cooked = d1 / (d2 / (double)_frequency);
                        break;
                    }

                case PERF_COUNTER_QUEUELEN_TYPE:
                case PERF_COUNTER_LARGE_QUEUELEN_TYPE:
                case PERF_COUNTER_100NS_QUEUELEN_TYPE:
                case PERF_COUNTER_OBJ_TIME_QUEUELEN_TYPE:
                case PERF_AVERAGE_BULK:
                    {
                        // Raw delta per timestamp unit, without the frequency: a raw delta of 40
                        // over a timestamp delta of 8 gives 5.
                        double d1 = (double)(_raw - previous._raw);
                        double d2 = (double)(_timestamp - previous._timestamp);
                        _cooked = d1 / d2;
                        break;
                    }

                case PERF_COUNTER_TIMER:
                case PERF_PRECISION_SYSTEM_TIMER:
                case PERF_100NSEC_TIMER:
                case PERF_PRECISION_100NS_TIMER:
                case PERF_OBJ_TIME_TIMER:
                case PERF_PRECISION_OBJECT_TIMER:
                case PERF_SAMPLE_FRACTION:
                    {
                        // Percentage of the elapsed timestamp span: a raw delta of 50 over 200
                        // gives 25.
                        double d1 = (double)(_raw - previous._raw);
                        double d2 = (double)(_timestamp - previous._timestamp);
                        _cooked = (100.0 * d1) / d2;
                        break;
                    }

                case PERF_COUNTER_TIMER_INV:
                    {
                        double d1 = (double)(_raw - previous._raw);
                        double d2 = (double)(_timestamp - previous._timestamp);
                        // Inverse percentage: the same 50 over 200 gives 100 × (1 − 0.25) = 75.
                        _cooked = 100.0 * (1.0 - d1 / d2);
                        break;
                    }

                case PERF_100NSEC_TIMER_INV:
                    {
                        double d1 = (double)(_raw - previous._raw);
                        double d2 = (double)(_timestamp - previous._timestamp);
                        _cooked = 100.0 * (1.0 - d1 / d2);
                        // Unlike PERF_COUNTER_TIMER_INV, a negative result is clamped, e.g. 250
                        // over 200 would give −25 and becomes 0.
                        if (_cooked < 0)
                            _cooked = 0;
                        break;
                    }

                case PERF_COUNTER_MULTI_TIMER:
                case PERF_100NSEC_MULTI_TIMER:
                case PERF_COUNTER_MULTI_TIMER_INV:
                case PERF_100NSEC_MULTI_TIMER_INV:
                    // Multi-timer types are logged and given 0.0, and they still reach the line
                    // below that marks the value cooked.
                    logX.WarnFormat("We don't support multi-timer values when cooking raw WMI performance counters.");
                    _cooked = 0.0;
                    break;

                case PERF_SAMPLE_BASE:
                case PERF_AVERAGE_BASE:
                case PERF_RAW_BASE:
                case PERF_LARGE_RAW_BASE:
                    {
                        // Base counters report their own raw value.
                        _cooked = _raw;
                        break;
                    }

                case PERF_AVERAGE_TIMER:
                    {
                        double d1 = (double)(_raw - previous._raw);
                        double d2 = (double)(_timestamp - previous._timestamp);
                        // Raw delta divided by the frequency and then by the timestamp delta: 600
                        // / 10,000,000 / 20 = 0.000003.
                        _cooked = d1 / _frequency / d2;
                        break;
                    }

                case PERF_ELAPSED_TIME:
                    {
                        // Uses only this sample: (timestamp − raw) / frequency, e.g. (5,000,000 −
                        // 1,000,000) / 1,000,000 = 4.
                        _cooked = ((double)_timestamp - (double)_raw) / _frequency;
                        break;
                    }

                default:
                    {
                        // Any type without a case ends here and the exception goes to the caller,
                        // with the numeric type in its message.
                        throw new Exception("Unknown WMI CounterType: " + _type);
                    }
            }

            // Set only after a successful case, so a later call keeps the value instead of
            // recomputing.
            _alreadyCooked = true;
            return this;
        }

        /// <summary>
        /// Assignment operator clone
        /// </summary>
        /// <param name="crc">Our counter</param>
        /// <returns>Our counter</returns>
        public DynamicCounter copy(DynamicCounter crc)
        {
            // Field-by-field copy onto this object, also used by the copy constructor; _base,
            // _metricCategory, _alertServer, _doInsert and the two public instance flags are not
            // assigned and keep this object's own values.
            _metric = crc._metric;
            _type = crc._type;
            _raw = crc._raw;
            _timestamp = crc._timestamp;
            ModTimestamp();
            _frequency = crc._frequency;
            _cooked = crc._cooked;
            _alreadyCooked = crc._alreadyCooked;
            _serverQuerySucceeded = crc._serverQuerySucceeded;
            _serverID = crc._serverID;
            _collectionDateTime = crc._collectionDateTime;
            // Strings go through CloneNullableString so that a null source field stays null
            // instead of throwing.
            _errorMessage = (string)CloneNullableString(crc._errorMessage);
            _metricName = (string)CloneNullableString(crc._metricName);
            _instance = (string)CloneNullableString(crc._instance);
            _wmiObjectName = (string)CloneNullableString(crc._wmiObjectName);
            _metricThresholds_Enabled = crc._metricThresholds_Enabled;
            _metricThresholds_CriticalEnabled = crc._metricThresholds_CriticalEnabled;
            _metricThresholds_CriticalThreshold = crc._metricThresholds_CriticalThreshold;
            _metricThresholds_WarningEnabled = crc._metricThresholds_WarningEnabled;
            _metricThresholds_WarningThreshold = crc._metricThresholds_WarningThreshold;
            _metricState = crc._metricState;
            _metricMin = crc._metricMin;
            _metricMax = crc._metricMax;
            _metricAvg = crc._metricAvg;
            _metricStdev = crc._metricStdev;
            return this;
        }

        /// <summary>
        /// Clones a string or returns null
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public string CloneNullableString(string input)
        {
            // Null passes through; string.Clone returns the same instance, so a non-null input
            // comes back as the same string reference.
            if (input == null)
            {
                return null;
            }
            else
            {
                return (string)input.Clone();
            }
        }

        /// <summary>
        /// Utility function that keeps only the low order 16 decimal digits of the timestamp.
        /// </summary>
        public void ModTimestamp()
        {
            // 10^16: integer division followed by multiplication keeps only the high digits, and
            // subtracting them leaves the low 16; e.g. 123,456,789,012,345,678 becomes
            // 3,456,789,012,345,678, and any value below 10^16 is unchanged, so repeated calls
            // change nothing.
            UInt64 base1 = 10000000000000000;

            UInt64 tempts;
            tempts = _timestamp / base1;
            tempts = tempts * base1;
            _timestamp = _timestamp - tempts;

        } // ModTimestamp


        /// <summary>
        /// Reads our counter values from the data reader
        /// </summary> 
        /// <param name="dataReader">SQL data reader</param>
        /// <param name="FieldName">Our field name (base name for the database table fieldnames)</param>
        public void ReadDataReader(SqlDataReader dataReader, string FieldName)
        {
            // Columns are named FieldName plus _raw, _timestamp and _cooked; a boxed value must be
            // unboxed to its exact type, so bigint columns go to Int64 first and then convert, and
            // a DBNull value makes the cast throw InvalidCastException. The frequency, type and
            // cooked flag are left as they were.
            _raw = (UInt64)(Int64)dataReader[FieldName + "_raw"];
            _timestamp = (UInt64)(Int64)dataReader[FieldName + "_timestamp"];
            _cooked = (double)dataReader[FieldName + "_cooked"];
            ModTimestamp();
        }

        /// <summary>
        /// Loads our parameter list with our data
        /// </summary>
        /// <param name="FieldName">Our field name (base name for the database table fieldnames)</param>
        /// <param name="parameters">Insertion parameter array</param>
        public void LogLoadInsertParms(string FieldName, SqlParameter[] parameters)
        {
            // Fills only parameters named FieldName plus _raw, _timestamp, _cooked or _frequency
            // and leaves every other parameter untouched, so several counters with different field
            // names can fill the same array.
            foreach (SqlParameter parameter in parameters)
            {
                if (parameter.ParameterName.CompareTo(FieldName + "_raw") == 0)
                {
                    parameter.Value = _raw;
                    continue;
                }
                if (parameter.ParameterName.CompareTo(FieldName + "_timestamp") == 0)
                {
                    parameter.Value = _timestamp;
                    continue;
                }
                if (parameter.ParameterName.CompareTo(FieldName + "_cooked") == 0)
                {
                    parameter.Value = _cooked;
                    continue;
                }
                if (parameter.ParameterName.CompareTo(FieldName + "_frequency") == 0)
                {
                    parameter.Value = _frequency;
                    continue;
                }
            }
        } // LogLoadInsertParms


        public void ReadDataReader2(SqlDataReader dataReader)
        {
            // Reads one full sample row; every column except ErrorMessage is cast directly, so
            // those must be non-null and of exactly int, datetime, bigint, float or bit as unboxed
            // here. TimeStamp is stored as read, without ModTimestamp, and the frequency and
            // cooked flag are not read.
            _serverID = (int)dataReader["SPServerID"];
            _collectionDateTime = (System.DateTime)dataReader["UTCCollectionDateTime"];
            _metric = (int)dataReader["Metric"];
            _instance = (String)dataReader["Instance"];
            _type = (UInt32)(int)dataReader["CounterType"];
            _raw = (UInt64)(Int64)dataReader["RawValue"];
            _timestamp = (UInt64)(Int64)dataReader["TimeStamp"];
            _cooked = (double)dataReader["CookedValue"];
            _serverQuerySucceeded = (bool)dataReader["ServerQuerySucceeded"];
            _errorMessage = getNullableString(dataReader, "ErrorMessage", "");
        }

        public void ReadDataReader3(SqlDataReader dataReader)
        {
            // Same columns and casts as ReadDataReader2, followed by the metric name, category and
            // threshold columns.
            _serverID = (int)dataReader["SPServerID"];
            _collectionDateTime = (System.DateTime)dataReader["UTCCollectionDateTime"];
            _metric = (int)dataReader["Metric"];
            _instance = (String)dataReader["Instance"];
            _type = (UInt32)(int)dataReader["CounterType"];
            _raw = (UInt64)(Int64)dataReader["RawValue"];
            _timestamp = (UInt64)(Int64)dataReader["TimeStamp"];
            _cooked = (double)dataReader["CookedValue"];
            _serverQuerySucceeded = (bool)dataReader["ServerQuerySucceeded"];
            _errorMessage = getNullableString(dataReader, "ErrorMessage", "");
            // These extra columns are what fill MetricName, MetricCategory and the five threshold
            // fields; they are also cast directly, so none may be null.
            _metricName = (String)dataReader["Name"];
            _metricCategory = (String)dataReader["Category"];
            _metricThresholds_Enabled = (bool)dataReader["Enabled"];
            _metricThresholds_CriticalEnabled = (bool)dataReader["CriticalEnabled"];
            _metricThresholds_CriticalThreshold = (int)dataReader["CriticalThreshold"];
            _metricThresholds_WarningEnabled = (bool)dataReader["WarningEnabled"];
            _metricThresholds_WarningThreshold = (int)dataReader["WarningThreshold"];
        }


        public override void LogLoadInsertParms(SqlParameter[] parameters, Logger logX)
        {
            foreach (SqlParameter parameter in parameters)
            {
                switch (parameter.ParameterName)
                {
                    case "@SPServerID":
                        parameter.Value = _serverID;
                        break;
                    case "@UTCCollectionDateTime":
                        parameter.Value = _collectionDateTime; 
                        break;
                    case "@Metric":
                        parameter.Value = _metric;
                        break;
                    case "@Instance":
                        parameter.Value = _instance;
                        break;
                    case "@CounterType":
                        parameter.Value = _type;
                        break;
                    case "@ServerQuerySucceeded":
                        parameter.Value = _serverQuerySucceeded;
                        break;
                    case "@ErrorMessage":
                        parameter.Value = _errorMessage;
                        break;
                    case "@AlreadyCooked":
                        parameter.Value = _alreadyCooked;
                        break;
                    case "@RawValue":
                        parameter.Value = _raw;
                        break;
                    case "@TimeStamp":
                        parameter.Value = _timestamp;
                        break;
                    case "@Frequency":
                        parameter.Value = _frequency;
                        break;
                    case "@CookedValue":
                        parameter.Value = _cooked;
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
                    case "@RETURN_VALUE":
                        break;
                }
                logX.DebugFormat("{0} = {1}", parameter.ParameterName, parameter.Value);
            }
        } // LogLoadInsertParms


        public override SPAlert CreateAlert(Int32 SPFarmID, SPMetricThreshold mt, CoreGlobals.MonitoredStateFlags Severity,
                                            float value)
        {
            // Starts from the base alert, then sets the instance and server; AlertServer must be
            // set here or reading its SPServerID throws NullReferenceException.
            SPAlert spAlert = base.CreateAlert(SPFarmID, mt, Severity, value);
            spAlert.Instance = Instance;
            spAlert.SPServerID = AlertServer.SPServerID;

            // MetricCache supplies the message template for the threshold's metric and the metric
            // info whose name, type, decimal places, instance-name settings and comments are used
            // below.
            SPMetricMetaDataMessage spMetricMessage = MetricCache.Instance.FindMetricMessage(mt.Metric, 0);
            SPMetricInfo spMetricInfo = MetricCache.Instance.FindMetricInfo(mt.Metric);
            spAlert.MetricName = spMetricInfo.Name;

            String Heading;
            String Message;

            // UpdateMessageTemplate picks the heading and message format strings for this severity
            // and metric type; below they are filled with {0} the server name, {1} the formatted
            // value and {2} the instance.
            spMetricMessage.UpdateMessageTemplate(Severity, spMetricInfo.Type, out Heading, out Message);

            // An empty ErrorMessage means the sample was collected, so the value is formatted with
            // the metric's display decimal places; otherwise a fixed failure heading and a message
            // carrying the error replace the template.
            if (String.IsNullOrEmpty(this.ErrorMessage))
            {
                string strValue = SPMetricInfo.GetFormattedValue(spAlert.Value, spMetricInfo.DisplayDecimalPlaces);
                spAlert.Heading = String.Format(Heading, this.AlertServer.ServerName, strValue, this.Instance);
                spAlert.Message = String.Format(Message, this.AlertServer.ServerName, strValue, this.Instance);
            }
            else
            {
                if ((String.IsNullOrEmpty(spMetricInfo.WMIInstanceNameOverride) == false) ||
                    (String.IsNullOrEmpty(spMetricInfo.WMIInstanceNameRegEx) == false) ||
                    (String.IsNullOrEmpty(spMetricInfo.WMIInstanceNameRegExReplaceWith) == false))
                {
                    // don't want this instance name if we know it was bogus
                    spAlert.Instance = "";
                }

                spAlert.Heading = String.Format("Failed to collect metric: {0}", spMetricInfo.Name);
                spAlert.Message = String.Format("SharePoint Server {0} - Metric {1} failed collection:\n\n{2}",
                                                this.AlertServer.ServerName, spMetricInfo.Name, this.ErrorMessage);
            }

            // Add custom comments (if any).
            if (!String.IsNullOrEmpty(spMetricInfo.Comments))
            {
                spAlert.Message += "\n\n" + spMetricInfo.Comments;
            }

            return spAlert;
        }

        /// <summary>
        /// Asks the repository for this server, metric and instance's samples beyond the threshold,
        /// in the direction ThresholdIsUpperLimit gives, within the DelayMinutes waiting period;
        /// any returned sample counts as an outlier.
        /// </summary>
        public override bool FindAlertOutliers(SPMetricThreshold mt, float threshold)
        {
            List<DynamicCounter> outliers = RepositoryHelper.GetSPAlerts_WaitingPeriod_Outliers_SPOSWMIStats(SPServerID, mt.Metric, Instance, mt.DelayMinutes,
                                                                                                             threshold, mt.ThresholdIsUpperLimit);
            if (outliers.Count == 0)
            {
                return false;
            }

            // The log treats the last list element as the earliest and the first as the most
            // recent, so it reads the repository list as newest first; it runs only when the list
            // is non-empty.
            logX.VerboseFormat("Found outliers for our metric, instance, and threshold within our DelayMinutes ({0}) waiting period.  The earliest is ({1}) and the most recent is ({2}).",
                               mt.DelayMinutes, 
                               outliers[(outliers.Count - 1)].UTCCollectionDateTime, 
                               outliers[0].UTCCollectionDateTime);

            return true;
        }

    } // DynamicCounter
} // namespace
