/*
 * Represents one monitoring alert as a database row, together with the static logic that turns a
 * measured metric value into an alert and sends its notifications. The Check*Metric methods first
 * get an enabled threshold through LookupMT and test the value with a PassesThreshold overload.
 * They then build a Critical, Warning or OK alert through the measured object's CreateAlert and,
 * when doInsert is set, store it through RepositoryHelper and pass it to HandleNotifications.
 * HandleNotifications sends to the event log, to e-mail (sent at once or appended to a caller's
 * StringBuilder) and to SNMP, while HandleGroupedEMails merges alerts with matching recipient
 * lists into shared mails. Shared lookups go through the MetricCache and AlertResponseCache
 * singletons, and the transition helpers turn pairs of severities into StateEvent values and
 * summary text.
 */
using System.Collections.Generic;
using System.Diagnostics;
using BBS.TracerX;

namespace Melretro.SharePoint.DiagnosticManager.CoreServices.Objects
{
    using System;
    using System.Data.SqlClient;
    using System.Text;
using Service.Helpers;

    //-------------------------------
    // class SPAlert
    //-------------------------------
    [Serializable]
    public class SPAlert : SPDataObject
    {
        //-------------------------------
        // Constant Values.  These are values that can be placed into variables, like an enum.

        public const string RAISED_TO_CRITICAL   = "Raised";
        /// <summary>
        /// The transition texts overlap in groups: both raises give "Raised", both lowers give
        /// "Lowered" and all four unchanged states give "No change". A string from
        /// GetTransitionStateString therefore tells the direction of a change but not the severity
        /// reached, and HandleNotifications tests LOWERED_TO_OK only as a prefix.
        /// </summary>
        public const string RAISED_TO_WARNING    = "Raised";
        public const string LOWERED_TO_WARNING   = "Lowered";
        public const string LOWERED_TO_OK        = "Lowered";
        public const string REMAINED_CRITICAL    = "No change";
        public const string REMAINED_WARNING     = "No change";
        public const string REMAINED_OK          = "No change";
        public const string REMAINED_NONE        = "No change";
        public const string DISABLED             = "Disabled";

        //-------------------------------
        // Properties

        public int    AlertID;
        public int    SPServerID;
        public int    Metric;
        public int    SPMonitoredPageID;
        /// <summary>
        /// StateEvent is set by the constructor, by ReadDataReader from an int column, or otherwise
        /// left at the enum's default value; GetTransitionStateString turns it into the Raised,
        /// Lowered, No change or Disabled text used in summaries.
        /// </summary>
        public CoreGlobals.StateEvent StateEvent;
        public float  Value;
        public string Heading;
        public string Message;
        public int SPFarmID;
        public int SCID;
        public int SPSiteID;
        public int SPListID;
        /// <summary>
        /// ScriptRequested through EMailSent fall back to false when their column is null in
        /// ReadDataReader; HandleGroupedEMails also sets EMailSent and EMailSentTo in memory on
        /// alerts it folds into another alert's mail.
        /// </summary>
        public bool ScriptRequested;
        public bool ScriptFound;
        public bool EventLogWritten;
        public bool EMailSent;
        /// <summary>
        /// The four Requires* flags and RequiresEMailAddrs are neither filled by ReadDataReader nor
        /// written by LogLoadInsertParms. HandleNotifications reads them only after calling
        /// AlertResponseCache.RequiresNotification, and RequiresEMailAddrs is a semicolon-separated
        /// list compared by EMailAddrsMatch.
        /// </summary>
        public bool RequiresNotification;
        public bool RequiresEMail;
        public bool RequiresELog;
        public bool RequiresSNMP;
        public string RequiresEMailAddrs;

        /// <summary>
        /// The occurrence time starts at whatever MinDateTime returns and the strings below start
        /// empty rather than null, so an alert built with the parameterless constructor gives these
        /// parameters non-null values in LogLoadInsertParms.
        /// </summary>
        public System.DateTime UTCOccurrenceDateTime = MinDateTime();
        public string         Instance = "";
        /// <summary>
        /// Active defaults to true; every OK branch of the Check*Metric methods sets it to false on
        /// the alert it returns.
        /// </summary>
        public bool           Active = true;
        public CoreGlobals.MonitoredStateFlags Severity = CoreGlobals.MonitoredStateFlags.OK;
        public string         WebAppID = "";
        public string         ScriptName = "";
        public string         ScriptLaunchError = "";
        public string         EMailSentTo = "";
        /// <summary>
        /// FarmName, ServerName, PageTitle, PageURL and MetricName are only ever loaded in
        /// ReadDataReader and are not written back; AddEventLog puts MetricName into its event
        /// text.
        /// </summary>
        public string         FarmName = "";
        public string         ServerName = "";
        public string         PageTitle = "";
        public string         PageURL = "";
        public string         MetricName = "";

        /// <summary>
        /// ReadDataReader uses this through its object initializer, so every field keeps its
        /// declared default until the initializer sets it.
        /// </summary>
        public SPAlert()
        {
            
        }

        /// <summary>
        /// Sets the core columns only; the farm, site, list, script and notification fields keep
        /// their defaults, so an alert built here has SPFarmID 0 and an empty FarmName until a
        /// caller sets them.
        /// </summary>
        public SPAlert(int ID,
                       System.DateTime Occurrence,
                       int SPServerID,
                       int Metric,
                       string Instance,
                       int SPMonitoredPageID,
                       bool Active,
                       CoreGlobals.MonitoredStateFlags Severity,
                       CoreGlobals.StateEvent StateEvent,
                       float Value,
                       string Heading,
                       string Message)
        {
            AlertID = ID;
            UTCOccurrenceDateTime = Occurrence;
            this.SPServerID = SPServerID;
            this.Metric = Metric;
            this.Instance = Instance;
            this.SPMonitoredPageID = SPMonitoredPageID;
            this.Active = Active;
            this.Severity = Severity;
            this.StateEvent = StateEvent;
            this.Value = Value;
            this.Heading = Heading;
            this.Message = Message;
        }

        /// <summary>
        /// Builds an alert from the current row of a reader that the caller has already advanced
        /// with Read. Core columns are cast directly, so a DBNull or a differently typed value in
        /// any of them throws InvalidCastException, while the getNullable* helpers supply "", 0 or
        /// false for the optional columns.
        /// </summary>
        public static SPAlert ReadDataReader(SqlDataReader dataReader)
        {
            // Value is unboxed as double before narrowing, so the column must come back as a SQL
            // float; a real column comes back as Single and fails that unbox. StateEvent is
            // unboxed as int and then converted, while Severity is unboxed straight to the enum,
            // which works only when the boxed value has the enum's underlying type.
            return new SPAlert()
                       {
                           AlertID = (int) dataReader["AlertID"],
                           UTCOccurrenceDateTime = (DateTime) dataReader["UTCOccurrenceDateTime"],
                           SPServerID = (int) dataReader["SPServerID"],
                           Metric = (int) dataReader["Metric"],
                           Instance = (string) dataReader["Instance"],
                           SPMonitoredPageID = (int) dataReader["SPMonitoredPageID"],
                           Active = (bool) dataReader["Active"],
                           Severity = (CoreGlobals.MonitoredStateFlags) dataReader["Severity"],
                           StateEvent = (CoreGlobals.StateEvent) (int) dataReader["StateEvent"],
                           Value = (float) (double) dataReader["Value"],
                           Heading = (string) dataReader["Heading"],
                           Message = (string) dataReader["Message"],

                           FarmName = (string) dataReader["FarmName"],
                           ServerName = getNullableString(dataReader, "ServerName", ""),
                           PageTitle = getNullableString(dataReader, "PageTitle", ""),
                           PageURL = getNullableString(dataReader, "PageURL", ""),
                           MetricName = getNullableString(dataReader, "MetricName", ""),
                           SPFarmID = getNullableInt(dataReader, "SPFarmID", 0),
                           WebAppID = getNullableString(dataReader, "WebAppID", ""),
                           SCID = getNullableInt(dataReader, "SCID", 0),
                           SPSiteID = getNullableInt(dataReader, "SPSiteID", 0),
                           SPListID = getNullableInt(dataReader, "SPListID", 0),
                           ScriptRequested = getNullableBool(dataReader, "ScriptRequested", false),
                           ScriptFound = getNullableBool(dataReader, "ScriptFound", false),
                           ScriptName = getNullableString(dataReader, "ScriptName", ""),
                           ScriptLaunchError = getNullableString(dataReader, "ScriptLaunchError", ""),
                           EventLogWritten = getNullableBool(dataReader, "EventLogWritten", false),
                           EMailSent = getNullableBool(dataReader, "EMailSent", false),
                           EMailSentTo = getNullableString(dataReader, "EMailSentTo", ""),
                       };
        }

        /// <summary>
        /// Fills a stored procedure's parameter array by matching each parameter's name to a field,
        /// so the procedure's own parameter list decides which fields are saved and the order of
        /// the array does not matter.
        /// </summary>
        public override void LogLoadInsertParms(SqlParameter[] parameters, Logger logX)
        {
            foreach (SqlParameter parm in parameters)
            {
                switch (parm.ParameterName)
                {
                    case "@AlertID":
                        parm.Value = AlertID;
                        break;
                    case "@UTCOccurrenceDateTime":
                        parm.Value = UTCOccurrenceDateTime;
                        break;
                    case "@SPServerID":
                        parm.Value = SPServerID;
                        break;
                    case "@Metric":
                        parm.Value = Metric;
                        break;
                    case "@Instance":
                        parm.Value = Instance;
                        break;
                    case "@SPMonitoredPageID":
                        parm.Value = SPMonitoredPageID;
                        break;
                    case "@Active":
                        parm.Value = Active;
                        break;
                    // Severity and StateEvent are handed to the parameter as enum values, not
                    // converted to numbers here.
                    case "@Severity":
                        parm.Value = Severity;
                        break;
                    case "@StateEvent":
                        parm.Value = StateEvent;
                        break;
                    case "@Value":
                        parm.Value = Value;
                        break;
                    case "@Heading":
                        parm.Value = Heading;
                        break;
                    case "@Message":
                        parm.Value = Message;
                        break;
                    case "@SPFarmID":
                        parm.Value = SPFarmID;
                        break;
                    case "@WebAppID":
                        parm.Value = WebAppID;
                        break;
                    case "@SCID":
                        parm.Value = SCID;
                        break;
                    case "@SPSiteID":
                        parm.Value = SPSiteID;
                        break;
                    case "@SPListID":
                        parm.Value = SPListID;
                        break;
                    case "@ScriptRequested":
                        parm.Value = ScriptRequested;
                        break;
                    case "@ScriptFound":
                        parm.Value = ScriptFound;
                        break;
                    case "@ScriptName":
                        parm.Value = ScriptName;
                        break;
                    case "@ScriptLaunchError":
                        parm.Value = ScriptLaunchError;
                        break;
                    case "@EventLogWritten":
                        parm.Value = EventLogWritten;
                        break;
                    case "@EMailSent":
                        parm.Value = EMailSent;
                        break;
                    case "@EMailSentTo":
                        parm.Value = EMailSentTo;
                        break;
                    // The return-value parameter is left untouched so the procedure's result slot
                    // is not overwritten.
                    case "@RETURN_VALUE":
                        break;

                    // FarmName, ServerName, PageTitle, PageURL, and MetricName are never saved to the database.

                    // Unknown parameters do not map to any object properties.  These are just set to empty.
                    //  Normal value = "" if not nullable
                    //  Normal value = null if nullable.
                    default:
                        // For example, a parameter named @Notes that matches no field is logged
                        // here, then set to null if IsNullable is true and to an empty string
                        // otherwise.
                        logX.Info("Unknown SQLInput Parameter Name: " + parm.ParameterName);
                        if (parm.IsNullable)
                        {
                            parm.Value = null;
                        } else
                        {
                            parm.Value = "";
                        }
                        break;
                }
                // Logging after the switch records the value actually sent, including the values
                // the default branch assigned, for example "@Severity = Critical".
                logX.DebugFormat("{0} = {1}", parm.ParameterName, parm.Value);
            }
        }


        //-------------
        // Methods

        // For EMail notifications and maybe other uses.
        public string SummaryString()
        {
            // Builds a one-line summary from StateEvent and Severity. For example, StateEvent
            // OK_CRITICAL maps to "Raised", and with Severity Critical the result is "Alert
            // Summary: Severity Raised to Critical"; a disabling transition gives the "Disabled
            // ... severity alert" form instead.
            String strTransition = GetTransitionStateString(this.StateEvent);
            if (strTransition == DISABLED)
            {
                return string.Format("Alert Summary: Disabled {0} severity alert", Severity);
            } else
            if (strTransition.StartsWith("Remained"))
            {
                return string.Format("Alert Summary: Severity remained at {0}", Severity);
            } else
            {
                return string.Format("Alert Summary: Severity {0} to {1}", strTransition, Severity);
            }
        }

        /// <summary>
        /// Compares the semicolon-separated recipient lists of two alerts, ignoring case and order.
        /// Null matches only null and an empty string matches only an empty string, and a
        /// case-insensitive exact match returns true before any splitting.
        /// </summary>
        public bool EMailAddrsMatch(SPAlert otherAlert)
        {
            if (this.RequiresEMailAddrs == null && otherAlert.RequiresEMailAddrs == null)
                return true;

            if ((this.RequiresEMailAddrs == null && otherAlert.RequiresEMailAddrs != null)
                || (this.RequiresEMailAddrs != null && otherAlert.RequiresEMailAddrs == null))
                return false;

            if ((this.RequiresEMailAddrs.Length == 0 && otherAlert.RequiresEMailAddrs.Length != 0)
                || (this.RequiresEMailAddrs.Length != 0 && otherAlert.RequiresEMailAddrs.Length == 0))
                return false;

            if (String.Compare(this.RequiresEMailAddrs, otherAlert.RequiresEMailAddrs, true) == 0)
                return true;

            // Each list is split on ';' and loaded into a SortedList keyed by address, so a
            // repeated address within one list makes Add throw ArgumentException, and the empty
            // piece left by a trailing or doubled ';' counts as an entry. For example, "a@x;b@x"
            // and "b@x;a@x" both hold two keys and match, while "a@x;b@x;" holds three and does
            // not match "a@x;b@x".
            SortedList<string, string> thisList = new SortedList<string, string>();
            string[] addrCouplets = RequiresEMailAddrs.Split(new char[] { ';' });
            foreach (string str in addrCouplets)
            {
                thisList.Add(str, str);
            }

            SortedList<string, string> otherList = new SortedList<string, string>();
            addrCouplets = otherAlert.RequiresEMailAddrs.Split(new char[] { ';' });
            foreach (string str in addrCouplets)
            {
                otherList.Add(str, str);
            }

            if (thisList.Count != otherList.Count)
                return false;

            // Keys are compared position by position ignoring case, which depends on both lists
            // being sorted by the same comparer; the count check above guarantees both have the
            // same length.
            for(int i = 0;i < thisList.Keys.Count;i++)
            {
                if (String.Compare(thisList.Keys[i], otherList.Keys[i], true) != 0)
                    return false;
            }

            return true;
        }

        // These methods look up the metric threshold to use.
        public static SPMetricThreshold LookupMT(int SPFarmID, SPMonitoredServer server, SPMonitoredPage page, int Metric)
        {
            // Get the metric info to display its name in the logx messages.
            SPMetricInfo metricInfo = MetricCache.Instance.FindMetricInfo(Metric);
            // An unknown metric id throws, so every Check*Metric call fails loudly instead of
            // returning null. A missing server or page is passed to the cache as id 0, which is
            // how content checks look up a farm-level threshold.
            if (metricInfo == null)
            {
                // If we don't know this metric, we have a problem.
                throw new Exception("Unknown metric requested: " + Metric);
            }

            // Use the metric cache to find the threshold.
            SPMetricThreshold mt = MetricCache.Instance.FindMetricThreshold(
                server == null ? 0 : server.SPServerID,
                Metric,
                page == null ? 0 : page.SPMonitoredPageID,
                SPFarmID);

            // A missing threshold and a disabled one both return null, and every Check*Metric
            // caller then returns null without creating an alert.
            if (mt == null)
            {
                logX.DebugFormat("No {0} Threshold record found!", metricInfo.Name);
                return null;
            }
            
            if (!mt.Enabled)
            {
                logX.DebugFormat("{0} Threshold is disabled.", metricInfo.Name);
                return null;
            }

            return mt;
        }

        //==================================
        // Boolean Methods

        public static SPAlert CheckServerMetric(int Metric, float Value, SPMonitoredServer server, SPDataObject obj, bool doInsert, StringBuilder emailAggregator)
        {
            // Tries Critical before Warning, so a value past both thresholds yields a single
            // Critical alert. For example, with an upper-limit threshold of warning 80 and
            // critical 90, a value of 95 gives Critical, 85 gives Warning and 70 gives an inactive
            // OK alert.
            using (logX.DebugCall())
            {
                // server must not be null here, because its SPFarmID is read before any check.
                SPMetricThreshold mt = LookupMT(server.SPFarmID, server, null, Metric);
                if (mt == null)
                {
                    return null;
                }

                if (PassesThreshold(true, mt, Value, obj))
                {
                    SPAlert alert = obj.CreateAlert(server.SPFarmID, mt, CoreGlobals.MonitoredStateFlags.Critical, Value);
                    if (doInsert)
                    {
                        HandleInsertEventEmail(mt, alert, emailAggregator);
                    }
                    return alert;
                }
                else if (PassesThreshold(false, mt, Value, obj))
                {
                    SPAlert alert = obj.CreateAlert(server.SPFarmID, mt, CoreGlobals.MonitoredStateFlags.Warning, Value);
                    if (doInsert)
                    {
                        HandleInsertEventEmail(mt, alert, emailAggregator);
                    }
                    return alert;
                }
                else
                {
                    // The OK alert is marked inactive and, when inserted, is replaced by the
                    // object that RepositoryHelper.AddSPAlert_returnToOK2 returns, so the caller
                    // gets that object back. Its notifications never reach emailAggregator because
                    // null is passed.
                    SPAlert alert = obj.CreateAlert(server.SPFarmID, mt, CoreGlobals.MonitoredStateFlags.OK, Value);
                    alert.Active = false;
                    if (doInsert)
                    {
                        alert = RepositoryHelper.AddSPAlert_returnToOK2(alert);
                        HandleNotifications(alert, null);
                    }
                    return alert;
                }
            }
        }

        /// <summary>
        /// Boolean variant: the flag is tested by the boolean PassesThreshold, and a hit is
        /// reported as Critical when the threshold has critical enabled and as Warning otherwise.
        /// The alert value is stored as 1 for true and 0 for false.
        /// </summary>
        public static SPAlert CheckServerMetric(int Metric, bool Value, SPMonitoredServer server, SPDataObject obj, bool doInsert, StringBuilder emailAggregator)
        {
            using (logX.DebugCall())
            {
                SPMetricThreshold mt = LookupMT(server.SPFarmID, server, null, Metric);
                if (mt == null)
                {
                    return null;
                }

                logX.DebugFormat("Checking Value ({0}) to see if it is true.", Value);
                if (PassesThreshold(mt, Value))
                {
                    SPAlert alert = obj.CreateAlert(server.SPFarmID, mt, (mt.CriticalEnabled ? CoreGlobals.MonitoredStateFlags.Critical : CoreGlobals.MonitoredStateFlags.Warning), Value ? 1 : 0);
                    if (doInsert)
                    {
                        HandleInsertEventEmail(mt, alert, emailAggregator);
                    }
                    return alert;
                }
                else
                {
                    // The OK branch stores the flag as given; for a threshold number of 0 the OK
                    // case is Value true, stored as 1.
                    SPAlert alert = obj.CreateAlert(server.SPFarmID, mt, CoreGlobals.MonitoredStateFlags.OK, Value ? 1 : 0);
                    alert.Active = false;
                    if (doInsert)
                    {
                        alert = RepositoryHelper.AddSPAlert_returnToOK2(alert);
                        HandleNotifications(alert, null);
                    }
                    return alert;
                }
            }
        }


        /// <summary>
        /// Same flow as the float server check, but the threshold lookup includes the page's id,
        /// and the page both creates the alert and is the object whose FindAlertOutliers
        /// PassesThreshold consults. emailAggregator defaults to null, which makes mails go out one
        /// by one.
        /// </summary>
        public static SPAlert CheckPageMetric(int Metric, float Value, SPMonitoredServer server, SPMonitoredPage page, bool doInsert, StringBuilder emailAggregator = null)
        {
            using (logX.DebugCall())
            {
                SPMetricThreshold mt = LookupMT(server.SPFarmID, server, page, Metric);
                if (mt == null)
                {
                    return null;
                }

                if (PassesThreshold(true, mt, Value, page))
                {
                    SPAlert alert = page.CreateAlert(server.SPFarmID, mt, CoreGlobals.MonitoredStateFlags.Critical, Value);
                    if (doInsert)
                    {
                        HandleInsertEventEmail(mt, alert, emailAggregator);
                    }
                    return alert;
                }
                else if (PassesThreshold(false, mt, Value, page))
                {
                    SPAlert alert = page.CreateAlert(server.SPFarmID, mt, CoreGlobals.MonitoredStateFlags.Warning, Value);
                    if (doInsert)
                    {
                        HandleInsertEventEmail(mt, alert, emailAggregator);
                    }
                    return alert;
                }
                else
                {
                    SPAlert alert = page.CreateAlert(server.SPFarmID, mt, CoreGlobals.MonitoredStateFlags.OK, Value);
                    alert.Active = false;
                    if (doInsert)
                    {
                        alert = RepositoryHelper.AddSPAlert_returnToOK2(alert);
                        HandleNotifications(alert, null);
                    }
                    return alert;
                }
            }
        }

        /// <summary>
        /// errorMessage is passed to CreateAlert only on the triggering branch; the OK alert is
        /// created without it.
        /// </summary>
        public static SPAlert CheckPageMetric(int Metric, bool Value, string errorMessage, SPMonitoredServer server, SPMonitoredPage page, bool doInsert, StringBuilder emailAggregator = null)
        {
            using (logX.DebugCall())
            {
                SPMetricThreshold mt = LookupMT(server.SPFarmID, server, page, Metric);
                if (mt == null)
                {
                    return null;
                }

                logX.DebugFormat("Checking Value ({0}) to see if it is true.", Value);
                if (PassesThreshold(mt, Value))
                {
                    SPAlert alert = page.CreateAlert(server.SPFarmID, mt, (mt.CriticalEnabled ? CoreGlobals.MonitoredStateFlags.Critical : CoreGlobals.MonitoredStateFlags.Warning), Value ? 1 : 0, errorMessage);
                    if (doInsert)
                    {
                        HandleInsertEventEmail(mt, alert, emailAggregator);
                    }
                    return alert;
                }
                else
                {
                    SPAlert alert = page.CreateAlert(server.SPFarmID, mt, CoreGlobals.MonitoredStateFlags.OK, Value ? 1 : 0);
                    alert.Active = false;
                    if (doInsert)
                    {
                        alert = RepositoryHelper.AddSPAlert_returnToOK2(alert);
                        HandleNotifications(alert, null);
                    }
                    return alert;
                }
            }
        }

        /// <summary>
        /// Content checks have no server or page, so the threshold is looked up by farm and metric
        /// alone with ids 0, and doInsert defaults to true.
        /// </summary>
        public static SPAlert CheckContentMetric(int Metric, float Value, int SPFarmID, SPDataObject obj, bool doInsert = true, StringBuilder emailAggregator = null)
        {
            using (logX.DebugCall())
            {
                SPMetricThreshold mt = LookupMT(SPFarmID, null, null, Metric);
                if (mt == null)
                {
                    return null;
                }

                if (PassesThreshold(true, mt, Value, obj))
                {
                    SPAlert alert = obj.CreateAlert(SPFarmID, mt, CoreGlobals.MonitoredStateFlags.Critical, Value);
                    if (doInsert)
                    {
                        HandleInsertEventEmail(mt, alert, emailAggregator);
                    }
                    return alert;
                }
                else if (PassesThreshold(false, mt, Value, obj))
                {
                    SPAlert alert = obj.CreateAlert(SPFarmID, mt, CoreGlobals.MonitoredStateFlags.Warning, Value);
                    if (doInsert)
                    {
                        HandleInsertEventEmail(mt, alert, emailAggregator);
                    }
                    return alert;
                }
                else
                {
                    SPAlert alert = obj.CreateAlert(SPFarmID, mt, CoreGlobals.MonitoredStateFlags.OK, Value);
                    alert.Active = false;
                    if (doInsert)
                    {
                        alert = RepositoryHelper.AddSPAlert_returnToOK2(alert);
                        HandleNotifications(alert, null);
                    }
                    return alert;
                }
            }
        }

        public static SPAlert CheckContentMetric(int Metric, bool Value, string errorMessage, int SPFarmID, SPDataObject obj, bool doInsert = true, StringBuilder emailAggregator = null)
        {
            using (logX.DebugCall())
            {
                SPMetricThreshold mt = LookupMT(SPFarmID, null, null, Metric);
                if (mt == null)
                {
                    return null;
                }

                logX.DebugFormat("Checking Value ({0}) to see if it is true.", Value);
                if (PassesThreshold(mt, Value))
                {
                    SPAlert alert = obj.CreateAlert(SPFarmID, mt, (mt.CriticalEnabled ? CoreGlobals.MonitoredStateFlags.Critical : CoreGlobals.MonitoredStateFlags.Warning), Value ? 1 : 0);
                    // Unlike the page variant, errorMessage is appended to the alert's Message
                    // after a blank line instead of being passed to CreateAlert, and only when it
                    // is not null or empty.
                    if (!String.IsNullOrEmpty(errorMessage))
                    {
                        alert.Message += "\n\n" + errorMessage;
                    }
                    if (doInsert)
                    {
                        HandleInsertEventEmail(mt, alert, emailAggregator);
                    }
                    return alert;
                }
                else
                {
                    SPAlert alert = obj.CreateAlert(SPFarmID, mt, CoreGlobals.MonitoredStateFlags.OK, Value ? 1 : 0);
                    alert.Active = false;
                    if (doInsert)
                    {
                        alert = RepositoryHelper.AddSPAlert_returnToOK2(alert);
                        HandleNotifications(alert, null);
                    }
                    return alert;
                }
            }
        }

        // Returns true if the Value triggers the threshold.
        public static bool PassesThreshold(bool useCritical, SPMetricThreshold mt, float Value, SPDataObject obj)
        {
            // Decides one level per call: the callers ask for critical first and then for warning.
            // A disabled threshold or a disabled level returns false before any value is compared.
            logX.VerboseFormat("SPAlert.PassesThreshold: useCritical({0}) Metric ({1}) Value ({2})",
                               useCritical,
                               mt.Metric,
                               Value);

            if (!mt.Enabled)
            {
                logX.VerboseFormat("Metric is disabled.  Return false.");
                return false;
            }

            // A disabled level returns false so the caller moves on; for example, with only
            // warning enabled, the critical call returns false and the warning call decides.
            if (useCritical && !mt.CriticalEnabled)
            {
                logX.Verbose("useCritical = true and CriticalEnabled = false.  Return false.");
                return false;
            }
            if (!useCritical && !mt.WarningEnabled)
            {
                logX.Verbose("useCritical = false and WarningEnabled = false.  Return false.");
                return false;
            }

            // The comparison is strict in both directions. For an upper limit of 90, a value of 90
            // does not trigger and 90.5 does; for a lower limit of 10, 9 triggers and 10 does not.
            float  threshold = (useCritical ? mt.CriticalThreshold : mt.WarningThreshold);
            string thrName   = (useCritical ? "CriticalThreshold" : "WarningThreshold");
            string greaterThanString = mt.ThresholdIsUpperLimit ? ">" : "<";
            if ((mt.ThresholdIsUpperLimit && Value > threshold)
                || (!mt.ThresholdIsUpperLimit && Value < threshold))
            {
                logX.VerboseFormat("Value ({0}) {1} {2} ({3}) Right Now.",
                                Value,
                                greaterThanString,
                                thrName,
                                threshold);
            } else
            {
                logX.VerboseFormat("Value ({0}) {1} {2} ({3}) Is False.  Return false.",
                                Value,
                                greaterThanString,
                                thrName,
                                threshold);
                return false;
            }
            
            // If the metric is not a metric that supports a waiting period, or there is
            // no delay time, then we raise the state event right away.
            SPMetricInfo mi = MetricCache.Instance.FindMetricInfo(mt.Metric);
            // Without a waiting period the current reading alone decides; for example, with
            // DelayMinutes 0 the method returns true as soon as the value crosses the threshold.
            if (!mi.SupportsWaitingPeriod || mt.DelayMinutes == 0)
            {
                logX.VerboseFormat("SPAlert.PassesThreshold: DelayMinutes = 0.  Return true");
                return true;
            }

            // If the metric supports a waiting period AND the current value says the
            // state was breached, then we only notify if the metric 
            // has been in an alert state during the entire waiting period. 
            // It doesn't matter if the alert is critical or warning, we only need to
            // look for outliers that are on the ok side of the threshold.
            if (obj.FindAlertOutliers(mt, threshold))
            {
                // Any outlier on the OK side of this level's threshold during the delay suppresses
                // this level for now, so the caller falls through to the warning check or to an OK
                // alert.
                return false;
            }
            logX.Verbose("SPAlert.PassesThreshold: Return true");
            return true;
        }

        /// <summary>
        /// Boolean thresholds use the threshold number as the state that triggers: 0 means the
        /// alert fires when Value is false, and any other number means it fires when Value is true.
        /// Enabled is not checked again here, because LookupMT already returns null for disabled
        /// thresholds.
        /// </summary>
        public static bool PassesThreshold(SPMetricThreshold mt, bool Value)
        {
            logX.VerboseFormat("SPAlert.PassesThreshold - Boolean Version: Metric ({0}) Value ({1})",
                               mt.Metric,
                               Value);

            // determinae which threshold to use.
            int thresholdValue = 0;
            // The critical threshold wins whenever critical is enabled. For example, with
            // CriticalThreshold 1 a true Value returns true, and with CriticalThreshold 0 the same
            // Value returns false.
            if (mt.CriticalEnabled)
            {
                thresholdValue = mt.CriticalThreshold;
            } else
            {
                thresholdValue = mt.WarningThreshold;
            }

            // Check false value first for efficiency. Perhaps it is more likely the metric will be ok and we won't have to try the true value.
            if (thresholdValue == 0)
            {
                if (!Value) return true;
            }
            else
            {
                if (Value) return true;
            }

            return false;
        }


        public static void HandleInsertEventEmail(SPMetricThreshold metric, SPAlert input, StringBuilder emailAggregator = null)
        {
            // The repository call runs before notifying, so whatever it records on the alert is in
            // place when HandleNotifications reads it.
            RepositoryHelper.AddSPAlert_autoCalcStateEvent(input);
            // Now notify if the metric state recently changed.
            HandleNotifications(input, emailAggregator);
        }

        public static void HandleNotifications(SPAlert input, StringBuilder emailAggregator)
        {
            // The Requires* flags tested below are read only after this call, so it must come
            // first. Each channel after it runs even when an earlier one failed, because the
            // e-mail and SNMP sends catch their own exceptions and AddEventLog catches its own.
            AlertResponseCache.Instance.RequiresNotification(input);
            if (input.RequiresELog)
            {
                AddEventLog(input);
            }
            // E-mail is skipped without any log entry when EMailHelper reports that it is not
            // configured.
            if (input.RequiresEMail && EMailHelper.IsEMailConfigured())
            {
                try
                {
                    {
                        // With an aggregator, only the message text is appended on a new line and
                        // no mail is sent here; without one, a mail goes out at once to
                        // RequiresEMailAddrs.
                        if (emailAggregator != null)
                        {
                            emailAggregator.AppendFormat("\n{0}", new object[] { input.Message });
                        }
                        else
                        {
                            SPMetricInfo metricInfo = MetricCache.Instance.FindMetricInfo(input.Metric);
                            EMailHelper emailnotifier = new EMailHelper();
                            emailnotifier.ToList = input.RequiresEMailAddrs;
                            // For an OK alert whose transition text starts with "Lowered", the
                            // heading is changed in place, so the alert object keeps the longer
                            // heading after this call returns.
                            if (input.Severity == CoreGlobals.MonitoredStateFlags.OK)
                            {
                                string transition = GetTransitionStateString(input.StateEvent);
                                if (transition.StartsWith(LOWERED_TO_OK))
                                {
                                    input.Heading += " and has returned to OK";
                                }
                            }
                            // The body holds the message, a blank line, the summary, another blank
                            // line, then the knowledge base label and the help URL for the metric
                            // found above.
                            emailnotifier.SendEMail(input.Heading,
                                input.Message + "\n\n" + input.SummaryString() + "\n\nMelretro Knowledge Base Article:\n" +
                                MetricHelp.GetMetricHelpUrl(metricInfo.Metric));
                        }
                    }
                }
                catch (Exception doh)
                {
                    logX.WarnFormat("Error sending e-mail for alert.\nAlert Heading = {0}\nError Message = {1}",
                                    input.Heading, doh.Message);
                }
            }
            // SNMP is attempted whether or not e-mail was configured or succeeded.
            if (input.RequiresSNMP)
            {
                try
                {
                    SnmpNotificationProvider snmpProvider = new SnmpNotificationProvider();
                    snmpProvider.Send(input);
                }
                catch (Exception exc)
                {
                    // Give a shorter warning if the server name is not configured because this is not an error - 08/26/13
                    if (!exc.Message.StartsWith("SNMP Server Name is not configured."))
                    {
                        // An exception whose message starts with the not-configured text leaves no
                        // log entry at all; any other failure is logged as a warning.
                        logX.WarnFormat("Error sending snmp trap for alert.\nAlert Heading = {0}\nError Message = {1}", input.Heading, exc.Message);
                    }
                }
            }
        }

        /// <summary>
        /// Writes one event-log entry whose type follows Severity: OK becomes Information, Warning
        /// becomes Warning, and every other severity, Disabled included, becomes an Error entry
        /// with the critical text. The metric id is used as the event id with category 1, the same
        /// text goes to logX, and any failure is caught and logged instead of thrown.
        /// </summary>
        public static void AddEventLog(SPAlert alert)
        {
            try
            {
                SPMetricInfo metricInfo = MetricCache.Instance.FindMetricInfo(alert.Metric);
                if (alert.Severity == CoreGlobals.MonitoredStateFlags.OK)
                {
                    // Unlike HandleNotifications, this leaves alert.Heading unchanged and puts the
                    // returned-to-OK wording only into the formatted text.
                    string EmailSubject = string.Format("Metric '{0}' severity has returned to OK - {1}\n{2}\n\n{3}\n\nMelretro Knowledge Base Article:\n{4}",
                                                        alert.MetricName,
                                                        alert.Heading,
                                                        alert.Message,
                                                        alert.SummaryString(),
                                                        MetricHelp.GetMetricHelpUrl(metricInfo.Metric));
                    logX.Warn(EmailSubject);
                    Logger.EventLogging.EventLog.WriteEntry(EmailSubject, 
                                        EventLogEntryType.Information,
                                        alert.Metric, 1);
                }
                else
                if (alert.Severity == CoreGlobals.MonitoredStateFlags.Warning)
                {
                    string EmailSubject = string.Format("Warning Alert Generated for Metric '{0}' - {1}\n{2}\n\n{3}\n\nMelretro Knowledge Base Article:\n{4}",
                                                        alert.MetricName,
                                                        alert.Heading,
                                                        alert.Message,
                                                        alert.SummaryString(),
                                                        MetricHelp.GetMetricHelpUrl(metricInfo.Metric));
                    logX.Warn(EmailSubject);
                    Logger.EventLogging.EventLog.WriteEntry(EmailSubject, 
                                        EventLogEntryType.Warning,
                                        alert.Metric, 1);
                }
                else
                {
                    string EmailSubject = string.Format("Critical Alert Generated for Metric '{0}' - {1}\n{2}\n\n{3}\n\nMelretro Knowledge Base Article:\n{4}",
                                                        alert.MetricName,
                                                        alert.Heading,
                                                        alert.Message,
                                                        alert.SummaryString(),
                                                        MetricHelp.GetMetricHelpUrl(metricInfo.Metric));
                    logX.Error(EmailSubject);
                    Logger.EventLogging.EventLog.WriteEntry(EmailSubject, 
                                        EventLogEntryType.Error,
                                        alert.Metric, 1);
                }
            }
            catch (Exception doh)
            {
                logX.Error("Error adding to the event log for alert.\nAlert Heading = {0}\nError Message = {1}",
                           alert.Heading, doh.Message);
            }
        }

        /// <summary>
        /// Sends the mails for a batch of alerts under one shared header and body. Alerts without
        /// RequiresEMail are dropped first; a single remaining alert gets one mail, and several are
        /// grouped by recipient list.
        /// </summary>
        public static void HandleGroupedEMails(List<SPAlert> alerts, string header, string body)
        {
            // limit to email-based alerts
            List<SPAlert> emailAlerts = new List<SPAlert>();
            alerts.ForEach(delegate(SPAlert a) { if (a.RequiresEMail)emailAlerts.Add(a); });
            if (emailAlerts.Count == 0)
            {
                return;
            } else
            if (emailAlerts.Count == 1)
            {
                // The single-alert mail sends the body, the alert's message, its summary and the
                // help URL to that alert's recipients.
                SPMetricInfo metricInfo = MetricCache.Instance.FindMetricInfo(emailAlerts[0].Metric);
                EMailHelper emailnotifier = new EMailHelper();
                emailnotifier.ToList = emailAlerts[0].RequiresEMailAddrs;
                emailnotifier.SendEMail(header,
                    string.Format("{0}\n{1}\n\n{2}\n\nMelretro Knowledge Base Article:\n{3}",
                                  body,
                                  emailAlerts[0].Message,
                                  emailAlerts[0].SummaryString(),
                                  MetricHelp.GetMetricHelpUrl(metricInfo.Metric)));
            }
            else
            {
                // Each unsent alert leads a mail and pulls in every later alert whose recipient
                // list matches by EMailAddrsMatch; those followers are marked EMailSent so the
                // outer loop skips them. For example, A (to x), B (to y) and C (to x) give two
                // mails, A with C and B alone. The leading alert itself is not marked as sent.
                for (int idx1 = 0; idx1 < emailAlerts.Count; idx1++)
                {
                    if (!emailAlerts[idx1].EMailSent)
                    {
                        SPMetricInfo metricInfo = MetricCache.Instance.FindMetricInfo(emailAlerts[idx1].Metric);
                        StringBuilder sb = new StringBuilder();
                        sb.AppendLine(emailAlerts[idx1].Message);
                        sb.AppendLine(emailAlerts[idx1].SummaryString());
                        sb.AppendLine("Melretro Knowledge Base Article:");
                        sb.AppendLine(MetricHelp.GetMetricHelpUrl(metricInfo.Metric));
                        sb.AppendLine();
                        for (int idx2 = idx1 + 1; idx2 < emailAlerts.Count; idx2++)
                        {
                            if (emailAlerts[idx1].EMailAddrsMatch(emailAlerts[idx2]))
                            {
                                metricInfo = MetricCache.Instance.FindMetricInfo(emailAlerts[idx2].Metric);
                                sb.AppendLine(emailAlerts[idx2].Message);
                                sb.AppendLine(emailAlerts[idx2].SummaryString());
                                sb.AppendLine("Melretro Knowledge Base Article: ");
                                sb.AppendLine(MetricHelp.GetMetricHelpUrl(metricInfo.Metric));
                                sb.AppendLine();
                                emailAlerts[idx2].EMailSent = true;
                                // The follower records the leader's address string, which may
                                // differ from its own in case or order because the match ignores
                                // both.
                                emailAlerts[idx2].EMailSentTo = emailAlerts[idx1].RequiresEMailAddrs;
                            }
                        }
                        EMailHelper emailnotifier = new EMailHelper();
                        emailnotifier.ToList = emailAlerts[idx1].RequiresEMailAddrs;
                        // Each mail body is the shared body line followed by the gathered blocks,
                        // each block ending with a blank line.
                        emailnotifier.SendEMail(header, string.Format("{0}\n{1}", body, sb.ToString()));
                    }
                }
            }
        }

        /// <summary>
        /// Maps an old and a new severity to the matching StateEvent, covering all sixteen pairs of
        /// OK, Disabled, Warning and Critical. For example, Warning then Critical gives
        /// WARNING_CRITICAL; a value outside these four on either side falls out of the switches
        /// and throws.
        /// </summary>
        public static CoreGlobals.StateEvent DetermineStateEvent(CoreGlobals.MonitoredStateFlags oldSeverity, CoreGlobals.MonitoredStateFlags newSeverity)
        {
            switch (oldSeverity)
            {
                case CoreGlobals.MonitoredStateFlags.OK:
                    switch (newSeverity)
                    {
                        case CoreGlobals.MonitoredStateFlags.OK:
                            return CoreGlobals.StateEvent.OK_OK;
                        case CoreGlobals.MonitoredStateFlags.Disabled:
                            return CoreGlobals.StateEvent.OK_DISABLED;
                        case CoreGlobals.MonitoredStateFlags.Warning:
                            return CoreGlobals.StateEvent.OK_WARNING;
                        case CoreGlobals.MonitoredStateFlags.Critical:
                            return CoreGlobals.StateEvent.OK_CRITICAL;
                    }
                    break;
                case CoreGlobals.MonitoredStateFlags.Disabled:
                    switch (newSeverity)
                    {
                        case CoreGlobals.MonitoredStateFlags.OK:
                            return CoreGlobals.StateEvent.DISABLED_OK;
                        case CoreGlobals.MonitoredStateFlags.Disabled:
                            return CoreGlobals.StateEvent.DISABLED_DISABLED;
                        case CoreGlobals.MonitoredStateFlags.Warning:
                            return CoreGlobals.StateEvent.DISABLED_WARNING;
                        case CoreGlobals.MonitoredStateFlags.Critical:
                            return CoreGlobals.StateEvent.DISABLED_CRITICAL;
                    }
                    break;
                case CoreGlobals.MonitoredStateFlags.Warning:
                    switch (newSeverity)
                    {
                        case CoreGlobals.MonitoredStateFlags.OK:
                            return CoreGlobals.StateEvent.WARNING_OK;
                        case CoreGlobals.MonitoredStateFlags.Disabled:
                            return CoreGlobals.StateEvent.WARNING_DISABLED;
                        case CoreGlobals.MonitoredStateFlags.Warning:
                            return CoreGlobals.StateEvent.WARNING_WARNING;
                        case CoreGlobals.MonitoredStateFlags.Critical:
                            return CoreGlobals.StateEvent.WARNING_CRITICAL;
                    }
                    break;
                case CoreGlobals.MonitoredStateFlags.Critical:
                    switch (newSeverity)
                    {
                        case CoreGlobals.MonitoredStateFlags.OK:
                            return CoreGlobals.StateEvent.CRITICAL_OK;
                        case CoreGlobals.MonitoredStateFlags.Disabled:
                            return CoreGlobals.StateEvent.CRITICAL_DISABLED;
                        case CoreGlobals.MonitoredStateFlags.Warning:
                            return CoreGlobals.StateEvent.CRITICAL_WARNING;
                        case CoreGlobals.MonitoredStateFlags.Critical:
                            return CoreGlobals.StateEvent.CRITICAL_CRITICAL;
                    }
                    break;
            }
            throw new Exception(
                string.Format("Unknown Severity transition from {0} to {1}", 
                oldSeverity, newSeverity));
        }

        /// <summary>
        /// Replaces $(name) tokens with values from vars. For example, "Server $(Srv) is $(State)"
        /// with Srv=web1 and State=down becomes "Server web1 is down". A name missing from vars
        /// leaves its token in place, and scanning stops at the first "$(" that has no ")" after
        /// it.
        /// </summary>
        public static string replaceVars(string input, Dictionary<string,string> vars)
        {
            string result = input;
            int varIdx = result.IndexOf("$(");
            while (varIdx != -1)
            {
                int endIdx = result.IndexOf(")", varIdx + 2);
                if (endIdx == -1)
                    break;
                string varName = result.Substring(varIdx + 2, endIdx - varIdx - 2);
                string value;
                bool bFound = vars.TryGetValue(varName, out value);
                if (bFound)
                {
                    // Replace swaps every occurrence of the token at once, and the next search
                    // starts past the inserted value, so "$(" text inside a value is not expanded
                    // from its start.
                    result = result.Replace("$(" + varName + ")", value);
                    varIdx = result.IndexOf("$(", varIdx + value.Length);
                }
                else
                {
                    // Searching again from endIdx steps past the unknown token; names are matched
                    // by the dictionary's own comparer.
                    varIdx = result.IndexOf("$(", endIdx);
                }
            }
            return result;
        }

        /// <summary>
        /// Each of the sixteen transitions maps to one of the constants, and any other enum value
        /// gives an empty string. Leaving Disabled for OK counts as Lowered, and leaving it for
        /// Warning or Critical counts as Raised.
        /// </summary>
        public static string GetTransitionStateString(CoreGlobals.StateEvent stateEvent)
        {
            string ret = "";
            switch (stateEvent)
            {
                case CoreGlobals.StateEvent.CRITICAL_CRITICAL:
                    ret = REMAINED_CRITICAL;
                    break;
                case CoreGlobals.StateEvent.WARNING_WARNING:
                    ret = REMAINED_WARNING;
                    break;
                case CoreGlobals.StateEvent.OK_OK:
                    ret = REMAINED_OK;
                    break;
                case CoreGlobals.StateEvent.CRITICAL_WARNING:
                    ret = LOWERED_TO_WARNING;
                    break;
                case CoreGlobals.StateEvent.WARNING_OK:
                case CoreGlobals.StateEvent.CRITICAL_OK:
                case CoreGlobals.StateEvent.DISABLED_OK:
                    ret = LOWERED_TO_OK;
                    break;
                case CoreGlobals.StateEvent.OK_CRITICAL:
                case CoreGlobals.StateEvent.WARNING_CRITICAL:
                case CoreGlobals.StateEvent.DISABLED_CRITICAL:
                    ret = RAISED_TO_CRITICAL;
                    break;
                case CoreGlobals.StateEvent.OK_WARNING:
                case CoreGlobals.StateEvent.DISABLED_WARNING:
                    ret = RAISED_TO_WARNING;
                    break;
                case CoreGlobals.StateEvent.OK_DISABLED:
                case CoreGlobals.StateEvent.WARNING_DISABLED:
                case CoreGlobals.StateEvent.CRITICAL_DISABLED:
                case CoreGlobals.StateEvent.DISABLED_DISABLED:
                    ret = DISABLED;
                    break;
                default:
                    ret = "";
                    break;
            }
                            return ret;
        }

        /// <summary>
        /// Returns the first alert in list order whose metric matches, whose Instance matches
        /// ignoring case, and whose Heading starts with the prefix; the prefix test uses the
        /// culture-sensitive, case-sensitive String.StartsWith overload. Returns null when none
        /// match.
        /// </summary>
        public static SPAlert FindAlert(List<SPAlert> alerts, int Metric, string Instance, string HeadingStartsWith)
        {
            foreach (SPAlert alert in alerts)
            {
                if (alert.Metric == Metric
                    && String.Compare(alert.Instance, Instance, true) == 0
                    && alert.Heading.StartsWith(HeadingStartsWith))
                {
                    return alert;
                }
            }
            return null;
        }

        /// <summary>
        /// Same as above without the Instance test, so when one metric has several instances the
        /// earliest one in the list wins.
        /// </summary>
        public static SPAlert FindAlert(List<SPAlert> alerts, int Metric, string HeadingStartsWith)
        {
            foreach (SPAlert alert in alerts)
            {
                if (alert.Metric == Metric
                    && alert.Heading.StartsWith(HeadingStartsWith))
                {
                    return alert;
                }
            }
            return null;
        }

        /// <summary>
        /// Matches on the metric alone and returns the first such alert, or null.
        /// </summary>
        public static SPAlert FindAlert(List<SPAlert> alerts, int Metric)
        {
            foreach (SPAlert alert in alerts)
            {
                if (alert.Metric == Metric)
                {
                    return alert;
                }
            }
            return null;
        }

        /// <summary>
        /// Matches Instance alone, ignoring case, across every metric; returns the first hit or
        /// null.
        /// </summary>
        public static SPAlert FindAlert(List<SPAlert> alerts, string Instance)
        {
            foreach (SPAlert alert in alerts)
            {
                if (String.Compare(alert.Instance, Instance, true) == 0)
                {
                    return alert;
                }
            }
            return null;
        }

    } // SPAlert
}
