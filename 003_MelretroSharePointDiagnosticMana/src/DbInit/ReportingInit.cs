using System;
using BBS.TracerX;
using Melretro.SharePoint.DiagnosticManager.CoreServices;

using Melretro.SharePoint.DiagnosticManager.CoreServices.Objects;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Service;


namespace Melretro.SharePoint.DiagnosticManager.CoreServices.DbInit
{
    /// <summary>
    /// Contains methods to initialize the data in the DiagnosticManager database. 
    /// This class gets called after we create tables by running scripts.
    /// </summary>
    /// 
    public class ReportingInit
    {
        private static Logger logX = Logger.GetLogger("Melretro.SharePoint.DiagnosticManager.CoreServices.DbInit");
        public ReportingInit()
        {
        }

        #region main methods
        /// <summary>
        /// Called when we need to do database init (most likely after a new schema).
        /// </summary>
        public void InitDBInfo()
        {
            using (logX.InfoCall())
            {    
                // Intervals are seeded before the period-interval pairs, and the pairs refer to
                // interval values 0 to 4.
                Init_ReportIntervals();             
                Init_ReportPeriodIntervals(); 
                Init_ReportPeriods();
                // Built-in reports are always attempted. The copies in the custom report table are
                // added only when that table was just created.
                Init_CannedCustomReports();
            }
        }
        #endregion main methods

        #region reportinit

        /// <summary>
        /// Inits reports interval tables
        /// </summary>
        protected void Init_ReportIntervals() 
        {            
            // One instance is reused for every row. This relies on AddSPReportInterval storing the
            // current values before the next assignment changes them.
            SPReportInterval arItem = new SPReportInterval();
            arItem.Value = 0;
            arItem.Label = "Minutes";
            RepositoryHelper.AddSPReportInterval(arItem);

            arItem.Value = 1;
            arItem.Label = "Hours";
            RepositoryHelper.AddSPReportInterval(arItem);

            arItem.Value = 2;
            arItem.Label = "Days";
            RepositoryHelper.AddSPReportInterval(arItem);

            arItem.Value = 3;
            arItem.Label = "Months";
            RepositoryHelper.AddSPReportInterval(arItem);

            arItem.Value = 4;
            arItem.Label = "Years";
            RepositoryHelper.AddSPReportInterval(arItem);
        }

        /// <summary>
        /// Inits available report periods tables
        /// </summary>
        protected void Init_ReportPeriods() 
        {
            // As with intervals, one object is reused for each row. Values 0 to 4 are the period
            // values that the period-interval pairs refer to.
            SPReportPeriod arItem = new SPReportPeriod();
            arItem.Value = 0;
            arItem.Label = "Today";
            RepositoryHelper.AddSPReportPeriod(arItem);

            arItem.Value = 1;
            arItem.Label = "Last 7 Days";
            RepositoryHelper.AddSPReportPeriod(arItem);

            arItem.Value = 2;
            arItem.Label = "Last 30 Days";
            RepositoryHelper.AddSPReportPeriod(arItem);

            arItem.Value = 3;
            arItem.Label = "Last 365 Days";
            RepositoryHelper.AddSPReportPeriod(arItem);

            arItem.Value = 4;
            arItem.Label = "Custom";
            RepositoryHelper.AddSPReportPeriod(arItem);
        }

        /// <summary>
        /// Inits period report-interval correspondences for investigator report options
        /// </summary>
        protected void Init_ReportPeriodIntervals() 
        {
            // Each row is {ReportNumber, PeriodValue, IntervalValue}. -1 appears to apply to every
            // report, and 16 adds pairs for that one report. For example, {16,3,3} pairs "Last 365
            // Days" with "Months".
            int[,] prItems=
            {{-1,0,0},
             {-1,0,1},
             {-1,1,1},
             {-1,1,2},
             {-1,2,2},
             {-1,3,2},
             {-1,3,3},
             {-1,4,0},
             {-1,4,1},
             {-1,4,2},
             {-1,4,3},
             {-1,4,4},
             {16,1,2},
             {16,2,2},
             {16,3,2},
             {16,3,3},
             {16,4,1},
             {16,4,2},
             {16,4,3},
             {16,4,4}
            };
            // Length counts every element, so Length/3 gives the row count: 60/3 = 20 rows.
            for (int i=0;i<prItems.Length/3;i++)
            {
                RepositoryHelper.AddSPReportPeriodInterval( new SPReportPeriodInterval(){ReportNumber=prItems[i,0],PeriodValue=prItems[i,1],IntervalValue=prItems[i,2]});
            }
        }

        /// <summary>
        /// Inits canned custom report in this case we are creating specific configuration for some reports
        /// </summary>
        protected void Init_CannedCustomReports()
        {
            AddBuiltinReport("CPU Statistics",
                            31003, //TotalUsage
                            31004, //TotalPrivilegedTimePercent
                            31005, //TotalUserTimePercent
                            31006); //QueueLength
            AddBuiltinReport("Disk Statistics",
                            31007, //diskTime
                            31008, //avgDiskQueueLen
                            31009, //readPerSec
                            31010); //writesPerSec
            AddBuiltinReport("Memory Statistics",
                            31026, //totalPhysicalMemory
                            31025, //totalVirtualMemory
                            31023, //physicalFreeMemory
                            31024, //virtualFreeMemory
                            31002); //pagesPerSec
            // These mirror the built-in reports above, with the same names and metric lists, in
            // the editable custom report table.
            AddCustomReportOneTime("CPU Statistics",
                            31003, //TotalUsage
                            31004, //TotalPrivilegedTimePercent
                            31005, //TotalUserTimePercent
                            31006); //QueueLength
            AddCustomReportOneTime("Disk Statistics",
                            31007, //diskTime
                            31008, //avgDiskQueueLen
                            31009, //readPerSec
                            31010); //writesPerSec
            AddCustomReportOneTime("Memory Statistics",
                            31026, //totalPhysicalMemory
                            31025, //totalVirtualMemory
                            31023, //physicalFreeMemory
                            31024, //virtualFreeMemory
                            31002); //pagesPerSec

        }


        /// <summary>
        /// Add Repository item with current name if no such name exists
        /// </summary>
        /// <param name="name">Repository item name</param>
        /// <param name="value">Repository item value</param>
        private void AddWithoutOverwrite(string name, string value)
        {
            // This makes the add safe to repeat: an existing value with the same name is left
            // untouched.
            SPRepositoryInfo item = RepositoryHelper.GetSPRepositoryInfo_byName(name);
            if(item == null )
            {
                RepositoryHelper.AddSPRepositoryInfo(new SPRepositoryInfo(){ Name = name, Value = value});
            }
        }


        private void AddCustomReport(string ReportName, params int[] metrics)
        {
            SPCustomReport report = RepositoryHelper.GetSPCustomReport_byReportName(ReportName);
            // Matching is by name only. An existing report keeps its current metrics even if the
            // list passed in differs.
            if (report != null) { return; }

            report = new SPCustomReport();
            report.ReportName = ReportName;

            // The returned object is used because it carries the ReportID that the metric rows
            // need.
            report = RepositoryHelper.AddSPCustomReport(report);
            for (int i=0; i < metrics.Length; i++)
            {
                RepositoryHelper.AddSPCustomReportMetric(new SPCustomReportMetric()
                {
                    ReportID = report.ReportID,
                    Metric = metrics[i],
                    Order = (i+1)
                });
            }
        }


        /// <summary>
        /// Add a custom report only if the CustomReport table has been created.
        /// </summary>
        /// <remarks>
        /// We never want to add these to the built-in database, which should contain
        /// only settings that can not be changed.
        /// </remarks>
        /// <param name="metrics"></param>
        private void AddCustomReportOneTime(string ReportName, params int[] metrics)
        {
            // Each link is checked in turn so that a missing engine, scheduler or setup summary
            // quietly skips seeding instead of throwing.
            if (ServiceEngine.Instance == null) return;
            if (ServiceEngine.Instance.Scheduler == null) return;
            if (ServiceEngine.Instance.Scheduler.DBSetupSummary == null) return;

            TableActions ta;
            if (!ServiceEngine.Instance.Scheduler.DBSetupSummary.TryGetValue("SPCustomReport", out ta)) 
                return;
            // Seeding happens only when this run created the table. An existing table keeps the
            // user's edits and deletions.
            if (!ta.Created) return;

            AddCustomReport(ReportName, metrics);
        }

        private void AddBuiltinReport(string ReportName, params int[] metrics)
        {           
            // Built-in reports are looked up and stored through their own helpers, separate from
            // the custom report table, even though they share the SPCustomReport type.
            SPCustomReport report = RepositoryHelper.GetSPBuiltinReport_byReportName(ReportName);
            if (report != null) { return; }

            report = new SPCustomReport();
            report.ReportName = ReportName;

            report = RepositoryHelper.AddSPBuiltinReport(report);
            for (int i=0; i < metrics.Length; i++)
            {
                RepositoryHelper.AddSPBuiltinReportMetric(new SPCustomReportMetric()
                {
                    ReportID = report.ReportID,
                    Metric = metrics[i],
                    Order = (i+1)
                });
            }
        }
      #endregion reportinit
    }
}
