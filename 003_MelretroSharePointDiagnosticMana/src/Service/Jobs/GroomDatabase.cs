namespace Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Jobs
{
    using System;
    using System.Collections.Generic;

    using Melretro.SharePoint.DiagnosticManager.CoreServices.Objects;
    using Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers;

    using BBS.TracerX;

    /// <summary>
    /// Deletes collected data older than the repository settings allow. Each kind of data has an
    /// "ISPDM.Grooming.*Enabled" switch (default on) and an "ISPDM.Grooming.*MaxDays" age (default
    /// 31 days); every table groomed is recorded in the grooming log under one RunID. Also holds
    /// the typed accessors of the repository settings that the other parts of the service use.
    /// </summary>
    public class GroomDatabase : JobParent
    {
        private static Logger logX = Logger.GetLogger("Melretro.SharePoint.DiagnosticManager.CoreServices.GroomDatabase");

        public const int DefaultMaxDays = 31;

        private delegate int GroomStep(DateTime cutoff);

        public GroomDatabase(int SPFarmID) : base(SPFarmID)
        {
            _JobName = JobName();
        }

        public static string JobName()
        {
            return CoreGlobals.Jobs_GroomDatabase;
        }

        /// <summary>Once a day at 01:00.</summary>
        public static SPMonitorConfig DefaultJobSchedule()
        {
            return new SPMonitorConfig()
            {
                JobName = JobName(),
                Active = true,
                RunEvery = 0,
                UseInterval = false,
                RunAtTime = new DateTime(1970, 1, 1, 1, 0, 0)
            };
        }

        public override void SubJobPerform()
        {
            using (logX.InfoCall())
            {
                Guid runID = Guid.NewGuid();
                DateTime now = DateTime.UtcNow;

                Groom(runID, now, CoreGlobals.Grooming_OSStatsEnabled, CoreGlobals.Grooming_OSStatsMaxDays,
                      Step("SPOSStatistics", RepositoryHelper.GroomSPOSStatistics));
                Groom(runID, now, CoreGlobals.Grooming_IISStatsEnabled, CoreGlobals.Grooming_IISStatsMaxDays,
                      Step("SPIISStatistics", RepositoryHelper.GroomSPIISStatistics));
                Groom(runID, now, CoreGlobals.Grooming_PageLoadStatsEnabled, CoreGlobals.Grooming_PageLoadStatsMaxDays,
                      Step("SPPageStatistics", RepositoryHelper.GroomSPPageStatistics));
                Groom(runID, now, CoreGlobals.Grooming_DetailLoadStatsEnabled, CoreGlobals.Grooming_DetailLoadStatsMaxDays,
                      Step("SPPageDetailStats", RepositoryHelper.GroomSPPageDetailStats));
                Groom(runID, now, CoreGlobals.Grooming_AlertsEnabled, CoreGlobals.Grooming_AlertsMaxDays,
                      Step("SPAlerts", RepositoryHelper.GroomSPAlerts));
                Groom(runID, now, CoreGlobals.Grooming_SqlStatsEnabled, CoreGlobals.Grooming_SqlStatsMaxDays,
                      Step("SPSQLInstance", RepositoryHelper.GroomSPSQLInstance));
                Groom(runID, now, CoreGlobals.Grooming_ContentSummaryEnabled, CoreGlobals.Grooming_ContentSummaryMaxDays,
                      Step("SPFarmStats", RepositoryHelper.GroomSPFarmStats),
                      Step("SPWebAppStats", RepositoryHelper.GroomSPWebAppStats),
                      Step("SPWebAppCDBStats", RepositoryHelper.GroomSPWebAppCDBStats),
                      Step("SPSiteCollectionStats", RepositoryHelper.GroomSPSiteCollectionStats),
                      Step("SPSiteStats", RepositoryHelper.GroomSPSiteStats),
                      Step("SPList", RepositoryHelper.GroomSPList),
                      Step("SPSites", RepositoryHelper.GroomSPSites),
                      Step("SPSiteCollection", RepositoryHelper.GroomSPSiteCollection),
                      Step("SPWebApplications", RepositoryHelper.GroomSPWebApplications));
                timestampConfigDatabase();
            }
        }

        private static KeyValuePair<string, GroomStep> Step(string table, GroomStep groom)
        {
            return new KeyValuePair<string, GroomStep>(table, groom);
        }

        /// <summary>
        /// Runs the steps (table name and groom call) of one kind of data when it is
        /// enabled. A failing step is logged and the others still run.
        /// </summary>
        private void Groom(Guid runID, DateTime now, string enabledName, string maxDaysName, params KeyValuePair<string, GroomStep>[] steps)
        {
            if (!GetSPRepositoryInfo_boolValWithDefault(enabledName, true))
            {
                logX.InfoFormat("Grooming switched off by {0}.", enabledName);
                return;
            }
            DateTime cutoff = now.AddDays(-GetSPRepositoryInfo_intValWithDefault(maxDaysName, DefaultMaxDays));
            foreach (KeyValuePair<string, GroomStep> step in steps)
            {
                SPGroomingLog entry = new SPGroomingLog()
                {
                    RunID = runID,
                    UTCRunDateTime = now,
                    TableName = step.Key,
                    UTCCutoffDateTime = cutoff
                };
                try
                {
                    entry.RowsDeleted = step.Value(cutoff);
                }
                catch (Exception e)
                {
                    _jobSucceeded = false;
                    _failedWith = e;
                    entry.Succeeded = false;
                    entry.ErrorMessage = e.Message;
                    logX.ErrorFormat("Grooming {0} failed: {1}", entry.TableName, e.Message);
                }
                logX.InfoFormat("Groomed {0} rows from {1} older than {2}.", entry.RowsDeleted, entry.TableName, cutoff);
                try
                {
                    RepositoryHelper.AddSPGroomingLog(entry);
                }
                catch (Exception e)
                {
                    logX.ErrorFormat("Writing the grooming log failed: {0}", e.Message);
                }
            }
        }

        #region Repository settings

        /// <summary>The setting's text, or the default when it is not stored.</summary>
        public static string GetSPRepositoryInfo_stringValWithDefault(string name, string defaultValue)
        {
            SPRepositoryInfo info = RepositoryHelper.GetSPRepositoryInfo_byName(name);
            return info == null ? defaultValue : info.Value;
        }

        /// <summary>The setting as an int, or the default when it is not stored or not a number.</summary>
        public static int GetSPRepositoryInfo_intValWithDefault(string name, int defaultValue)
        {
            int value;
            return int.TryParse(GetSPRepositoryInfo_stringValWithDefault(name, null), out value) ? value : defaultValue;
        }

        /// <summary>The setting as a bool ("true"/"false"), or the default when it is not stored or not a bool.</summary>
        public static bool GetSPRepositoryInfo_boolValWithDefault(string name, bool defaultValue)
        {
            bool value;
            return bool.TryParse(GetSPRepositoryInfo_stringValWithDefault(name, null), out value) ? value : defaultValue;
        }

        public static void SetSPRepositoryInfo_boolVal(string name, bool value)
        {
            RepositoryHelper.AddSPRepositoryInfo(new SPRepositoryInfo() { Name = name, Value = value.ToString().ToLowerInvariant() });
        }

        #endregion
    }
}
