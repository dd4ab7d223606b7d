-- Procedures: custom and built-in reports, report periods and intervals, and the data sets of the
-- console's reports. Those group samples by report interval in the reader's local time
-- (dbo.fn_ReportBucket: @UtcOffset in minutes, @Interval 0 minutes to 4 years).

-- A new report may not take the name of another (the service answers that the name is in use).
CREATE PROCEDURE dbo.p_AddSPCustomReport
    @ReportID int = 0, @CreatedDateTime datetime = NULL, @ReportName nvarchar(256)
AS
IF EXISTS (SELECT 1 FROM dbo.SPCustomReport WHERE ReportName = @ReportName AND ReportID <> ISNULL(@ReportID, 0))
BEGIN
    RAISERROR (N'A custom report is already named %s.', 16, 1, @ReportName)
    RETURN
END
IF EXISTS (SELECT 1 FROM dbo.SPCustomReport WHERE ReportID = @ReportID)
    UPDATE dbo.SPCustomReport SET ReportName = @ReportName WHERE ReportID = @ReportID
ELSE
BEGIN
    INSERT INTO dbo.SPCustomReport (CreatedDateTime, ReportName)
    VALUES (CASE WHEN @CreatedDateTime > '17530102' THEN @CreatedDateTime ELSE getutcdate() END, @ReportName)
    SET @ReportID = SCOPE_IDENTITY()
END
SELECT ReportID, CreatedDateTime, ReportName FROM dbo.SPCustomReport WHERE ReportID = @ReportID
GO

CREATE PROCEDURE dbo.p_AddSPCustomReportMetric
    @ReportID int, @Metric int, @Order int = 0
AS
IF EXISTS (SELECT 1 FROM dbo.SPCustomReportMetric WHERE ReportID = @ReportID AND Metric = @Metric)
    UPDATE dbo.SPCustomReportMetric SET [Order] = ISNULL(@Order, 0) WHERE ReportID = @ReportID AND Metric = @Metric
ELSE
    INSERT INTO dbo.SPCustomReportMetric (ReportID, Metric, [Order]) VALUES (@ReportID, @Metric, ISNULL(@Order, 0))
GO

CREATE PROCEDURE dbo.p_DeleteSPCustomReportMetrics_byReportID
    @ReportID int
AS
DELETE FROM dbo.SPCustomReportMetric WHERE ReportID = @ReportID
GO

CREATE PROCEDURE dbo.p_DeleteSPCustomReport_byReportID
    @ReportID int
AS
DELETE FROM dbo.SPCustomReportMetric WHERE ReportID = @ReportID
DELETE FROM dbo.SPCustomReport WHERE ReportID = @ReportID
GO

CREATE PROCEDURE dbo.p_GetSPCustomReports
AS
SELECT ReportID, CreatedDateTime, ReportName FROM dbo.SPCustomReport ORDER BY ReportName
GO

CREATE PROCEDURE dbo.p_GetSPCustomReport_byReportID
    @ReportID int
AS
SELECT ReportID, CreatedDateTime, ReportName FROM dbo.SPCustomReport WHERE ReportID = @ReportID
GO

CREATE PROCEDURE dbo.p_GetSPCustomReport_byReportName
    @ReportName nvarchar(256)
AS
SELECT ReportID, CreatedDateTime, ReportName FROM dbo.SPCustomReport WHERE ReportName = @ReportName
GO

CREATE PROCEDURE dbo.p_GetSPCustomReportMetrics_byReportID
    @ReportID int
AS
SELECT r.ReportID, r.Metric, r.[Order], ISNULL(m.Name, N'') AS Name, ISNULL(m.Category, N'') AS Category
FROM dbo.SPCustomReportMetric r LEFT JOIN dbo.SPMetricInfo m ON m.Metric = r.Metric
WHERE r.ReportID = @ReportID
ORDER BY r.[Order]
GO

-- Built-in reports, kept apart from the user's
CREATE PROCEDURE dbo.p_AddSPBuiltinReport
    @ReportID int = 0, @CreatedDateTime datetime = NULL, @ReportName nvarchar(256)
AS
IF NOT EXISTS (SELECT 1 FROM dbo.SPBuiltinReport WHERE ReportID = @ReportID)
    SELECT @ReportID = ReportID FROM dbo.SPBuiltinReport WHERE ReportName = @ReportName
IF EXISTS (SELECT 1 FROM dbo.SPBuiltinReport WHERE ReportID = @ReportID)
    UPDATE dbo.SPBuiltinReport SET ReportName = @ReportName WHERE ReportID = @ReportID
ELSE
BEGIN
    INSERT INTO dbo.SPBuiltinReport (CreatedDateTime, ReportName)
    VALUES (CASE WHEN @CreatedDateTime > '17530102' THEN @CreatedDateTime ELSE getutcdate() END, @ReportName)
    SET @ReportID = SCOPE_IDENTITY()
END
SELECT ReportID, CreatedDateTime, ReportName FROM dbo.SPBuiltinReport WHERE ReportID = @ReportID
GO

CREATE PROCEDURE dbo.p_AddSPBuiltinReportMetric
    @ReportID int, @Metric int, @Order int = 0
AS
IF EXISTS (SELECT 1 FROM dbo.SPBuiltinReportMetric WHERE ReportID = @ReportID AND Metric = @Metric)
    UPDATE dbo.SPBuiltinReportMetric SET [Order] = ISNULL(@Order, 0) WHERE ReportID = @ReportID AND Metric = @Metric
ELSE
    INSERT INTO dbo.SPBuiltinReportMetric (ReportID, Metric, [Order]) VALUES (@ReportID, @Metric, ISNULL(@Order, 0))
GO

CREATE PROCEDURE dbo.p_GetSPBuiltinReport_byReportName
    @ReportName nvarchar(256)
AS
SELECT ReportID, CreatedDateTime, ReportName FROM dbo.SPBuiltinReport WHERE ReportName = @ReportName
GO

CREATE PROCEDURE dbo.p_GetSPBuiltinReportMetrics_byReportID
    @ReportID int
AS
SELECT r.ReportID, r.Metric, r.[Order], ISNULL(m.Name, N'') AS Name, ISNULL(m.Category, N'') AS Category
FROM dbo.SPBuiltinReportMetric r LEFT JOIN dbo.SPMetricInfo m ON m.Metric = r.Metric
WHERE r.ReportID = @ReportID
ORDER BY r.[Order]
GO

-- Report periods, intervals and which intervals a report offers for a period
CREATE PROCEDURE dbo.p_AddSPReportInterval
    @Value int, @Label nvarchar(128)
AS
IF EXISTS (SELECT 1 FROM dbo.SPReportInterval WHERE Value = @Value)
    UPDATE dbo.SPReportInterval SET Label = @Label WHERE Value = @Value
ELSE
    INSERT INTO dbo.SPReportInterval (Value, Label) VALUES (@Value, @Label)
SELECT Value, Label FROM dbo.SPReportInterval WHERE Value = @Value
GO

CREATE PROCEDURE dbo.p_AddSPReportPeriod
    @Value int, @Label nvarchar(128)
AS
IF EXISTS (SELECT 1 FROM dbo.SPReportPeriod WHERE Value = @Value)
    UPDATE dbo.SPReportPeriod SET Label = @Label WHERE Value = @Value
ELSE
    INSERT INTO dbo.SPReportPeriod (Value, Label) VALUES (@Value, @Label)
SELECT Value, Label FROM dbo.SPReportPeriod WHERE Value = @Value
GO

CREATE PROCEDURE dbo.p_AddSPReportPeriodInterval
    @ReportNumber int, @PeriodValue int, @IntervalValue int
AS
IF NOT EXISTS (SELECT 1 FROM dbo.SPReportPeriodInterval
               WHERE ReportNumber = @ReportNumber AND PeriodValue = @PeriodValue AND IntervalValue = @IntervalValue)
    INSERT INTO dbo.SPReportPeriodInterval (ReportNumber, PeriodValue, IntervalValue) VALUES (@ReportNumber, @PeriodValue, @IntervalValue)
SELECT ReportNumber, PeriodValue, IntervalValue FROM dbo.SPReportPeriodInterval
WHERE ReportNumber = @ReportNumber AND PeriodValue = @PeriodValue AND IntervalValue = @IntervalValue
GO

-- The home page's totals; the service adds the counts by state from the current alerts.
CREATE PROCEDURE dbo.p_GetOverviewCounts
AS
SELECT (SELECT COUNT(*) FROM dbo.SPMonitoredFarm WHERE Active = 1) AS TotalFarms,
       (SELECT COUNT(*) FROM dbo.SPMonitoredServer WHERE UsedAsURL = 0 AND IsSQLClusterMain = 0) AS TotalServers,
       (SELECT COUNT(*) FROM dbo.SPMonitoredServer WHERE Active = 0 AND UsedAsURL = 0 AND IsSQLClusterMain = 0) AS DisabledServers,
       (SELECT COUNT(*) FROM dbo.SPMonitoredPage) AS TotalPages,
       (SELECT COUNT(*) FROM dbo.SPMonitoredPage WHERE Active = 0) AS DisabledPages,
       (SELECT COUNT(*) FROM dbo.SPMonitoredServer WHERE Active = 1 AND UsedAsWFEHost = 1) AS WFEs,
       (SELECT COUNT(*) FROM dbo.SPMonitoredServer WHERE Active = 1 AND UsedAsWFEHost = 1 AND LicenseAllocated = 1) AS LicensedWFEs
GO

-- Metric samples of a server per interval (minimum, average, maximum), for a list of metrics or
-- for one metric and instance.
-- The metric reports (CannedCustomReport, MetricSummaryCustomReport) chart and scale CookedValue, the average.
CREATE PROCEDURE dbo.p_GetMetricSummary
    @SPServerID int, @MetricList nvarchar(max), @StartDate datetime, @EndDate datetime, @UtcOffset int, @Interval int
AS
SELECT s.Metric, ISNULL(m.Name, N'') AS MetricName, s.Instance, dbo.fn_ReportBucket(s.UTCCollectionDateTime, @UtcOffset, @Interval) AS LocalDateTime,
       MIN(s.CookedValue) AS MinimumValue, AVG(s.CookedValue) AS AverageValue, MAX(s.CookedValue) AS MaximumValue, COUNT(*) AS SampleCount,
       AVG(s.CookedValue) AS CookedValue
FROM dbo.SPOSWMIStats s LEFT JOIN dbo.SPMetricInfo m ON m.Metric = s.Metric
WHERE s.SPServerID = @SPServerID AND s.Metric IN (SELECT Value FROM dbo.fn_SplitIntList(@MetricList)) AND s.ServerQuerySucceeded = 1
  AND s.UTCCollectionDateTime BETWEEN @StartDate AND @EndDate
GROUP BY s.Metric, m.Name, s.Instance, dbo.fn_ReportBucket(s.UTCCollectionDateTime, @UtcOffset, @Interval)
ORDER BY s.Metric, s.Instance, LocalDateTime
GO

CREATE PROCEDURE dbo.p_GetMetricSummary_byInstance
    @SPServerID int, @Metric int, @Instance nvarchar(256), @StartDate datetime, @EndDate datetime, @UtcOffset int, @Interval int
AS
SELECT s.Metric, ISNULL(m.Name, N'') AS MetricName, s.Instance, dbo.fn_ReportBucket(s.UTCCollectionDateTime, @UtcOffset, @Interval) AS LocalDateTime,
       MIN(s.CookedValue) AS MinimumValue, AVG(s.CookedValue) AS AverageValue, MAX(s.CookedValue) AS MaximumValue, COUNT(*) AS SampleCount
FROM dbo.SPOSWMIStats s LEFT JOIN dbo.SPMetricInfo m ON m.Metric = s.Metric
WHERE s.SPServerID = @SPServerID AND s.Metric = @Metric AND s.Instance = ISNULL(@Instance, N'') AND s.ServerQuerySucceeded = 1
  AND s.UTCCollectionDateTime BETWEEN @StartDate AND @EndDate
GROUP BY s.Metric, m.Name, s.Instance, dbo.fn_ReportBucket(s.UTCCollectionDateTime, @UtcOffset, @Interval)
ORDER BY LocalDateTime
GO

-- A server's processor, memory and disk use per day of the period (CoreGlobals: 31003 processor
-- time, 31001 memory usage, 31007 disk time, 31046 disk used in percent).
CREATE PROCEDURE dbo.p_GetServerSummaryReport
    @SPServerID int, @UTCOffset int, @StartDate datetime, @EndDate datetime
AS
SELECT s.Metric, ISNULL(m.Name, N'') AS MetricName, dbo.fn_ReportBucket(s.UTCCollectionDateTime, @UTCOffset, 2) AS LocalDate,
       MIN(s.CookedValue) AS MinimumValue, AVG(s.CookedValue) AS AverageValue, MAX(s.CookedValue) AS MaximumValue
FROM dbo.SPOSWMIStats s LEFT JOIN dbo.SPMetricInfo m ON m.Metric = s.Metric
WHERE s.SPServerID = @SPServerID AND s.Metric IN (31001, 31003, 31007, 31046) AND s.ServerQuerySucceeded = 1
  AND s.UTCCollectionDateTime BETWEEN @StartDate AND @EndDate
GROUP BY s.Metric, m.Name, dbo.fn_ReportBucket(s.UTCCollectionDateTime, @UTCOffset, 2)
ORDER BY s.Metric, LocalDate
GO

-- The servers of a farm that rank highest in a period: by alerts, or by the average of their
-- processor (31003), disk (31007), memory (31001) or IIS (metric group 8) samples.
CREATE PROCEDURE dbo.p_GetTopServersAlerts
    @NumServers int, @StartDate datetime, @EndDate datetime, @SPFarmID int
AS
SELECT TOP (@NumServers) srv.SPServerID, srv.ServerName, COUNT(*) AS AlertCount,
       SUM(CASE WHEN a.Severity = 2 THEN 1 ELSE 0 END) AS WarningCount, SUM(CASE WHEN a.Severity = 4 THEN 1 ELSE 0 END) AS CriticalCount
FROM dbo.SPAlert a JOIN dbo.SPMonitoredServer srv ON srv.SPServerID = a.SPServerID
WHERE srv.SPFarmID = @SPFarmID AND a.Severity IN (2, 4) AND a.UTCOccurrenceDateTime BETWEEN @StartDate AND @EndDate
GROUP BY srv.SPServerID, srv.ServerName
ORDER BY COUNT(*) DESC
GO

CREATE PROCEDURE dbo.p_GetTopServersCpu
    @NumServers int, @StartDate datetime, @EndDate datetime, @SPFarmID int
AS
SELECT TOP (@NumServers) srv.SPServerID, srv.ServerName, AVG(s.CookedValue) AS AverageValue, MAX(s.CookedValue) AS MaximumValue
FROM dbo.SPOSWMIStats s JOIN dbo.SPMonitoredServer srv ON srv.SPServerID = s.SPServerID
WHERE srv.SPFarmID = @SPFarmID AND s.Metric = 31003 AND s.ServerQuerySucceeded = 1 AND s.UTCCollectionDateTime BETWEEN @StartDate AND @EndDate
GROUP BY srv.SPServerID, srv.ServerName
ORDER BY AVG(s.CookedValue) DESC
GO

CREATE PROCEDURE dbo.p_GetTopServersDisk
    @NumServers int, @StartDate datetime, @EndDate datetime, @SPFarmID int
AS
SELECT TOP (@NumServers) srv.SPServerID, srv.ServerName, AVG(s.CookedValue) AS AverageValue, MAX(s.CookedValue) AS MaximumValue
FROM dbo.SPOSWMIStats s JOIN dbo.SPMonitoredServer srv ON srv.SPServerID = s.SPServerID
WHERE srv.SPFarmID = @SPFarmID AND s.Metric = 31007 AND s.ServerQuerySucceeded = 1 AND s.UTCCollectionDateTime BETWEEN @StartDate AND @EndDate
GROUP BY srv.SPServerID, srv.ServerName
ORDER BY AVG(s.CookedValue) DESC
GO

CREATE PROCEDURE dbo.p_GetTopServersMemory
    @NumServers int, @StartDate datetime, @EndDate datetime, @SPFarmID int
AS
SELECT TOP (@NumServers) srv.SPServerID, srv.ServerName, AVG(s.CookedValue) AS AverageValue, MAX(s.CookedValue) AS MaximumValue
FROM dbo.SPOSWMIStats s JOIN dbo.SPMonitoredServer srv ON srv.SPServerID = s.SPServerID
WHERE srv.SPFarmID = @SPFarmID AND s.Metric = 31001 AND s.ServerQuerySucceeded = 1 AND s.UTCCollectionDateTime BETWEEN @StartDate AND @EndDate
GROUP BY srv.SPServerID, srv.ServerName
ORDER BY AVG(s.CookedValue) DESC
GO

CREATE PROCEDURE dbo.p_GetTopServersIIS
    @NumServers int, @StartDate datetime, @EndDate datetime, @SPFarmID int
AS
SELECT TOP (@NumServers) srv.SPServerID, srv.ServerName, AVG(s.CookedValue) AS AverageValue, MAX(s.CookedValue) AS MaximumValue
FROM dbo.SPOSWMIStats s JOIN dbo.SPMonitoredServer srv ON srv.SPServerID = s.SPServerID
WHERE srv.SPFarmID = @SPFarmID AND s.ServerQuerySucceeded = 1 AND s.UTCCollectionDateTime BETWEEN @StartDate AND @EndDate
  AND s.Metric IN (SELECT Metric FROM dbo.SPMetricGroupTie WHERE MetricGroup = 8)
GROUP BY srv.SPServerID, srv.ServerName
ORDER BY AVG(s.CookedValue) DESC
GO

-- The pages of a farm (farm 0: of every farm) that rank highest in a period: by alerts, by average
-- load time, or by the share of their loads that failed.
CREATE PROCEDURE dbo.p_GetTopPagesAlerts
    @NumPages int, @StartDate datetime, @EndDate datetime, @SPFarmID int
AS
SELECT TOP (@NumPages) p.SPMonitoredPageID, ISNULL(p.PageTitle, N'') AS PageTitle, p.PageURL, COUNT(*) AS AlertCount,
       SUM(CASE WHEN a.Severity = 2 THEN 1 ELSE 0 END) AS WarningCount, SUM(CASE WHEN a.Severity = 4 THEN 1 ELSE 0 END) AS CriticalCount
FROM dbo.SPAlert a
JOIN dbo.SPMonitoredPage p ON p.SPMonitoredPageID = a.SPMonitoredPageID
JOIN dbo.SPSite s ON s.SPSiteID = p.SPSiteID JOIN dbo.SPWebApplication w ON w.WebAppID = s.WebAppID
WHERE (@SPFarmID = 0 OR w.SPFarmID = @SPFarmID) AND a.Severity IN (2, 4) AND a.UTCOccurrenceDateTime BETWEEN @StartDate AND @EndDate
GROUP BY p.SPMonitoredPageID, p.PageTitle, p.PageURL
ORDER BY COUNT(*) DESC
GO

CREATE PROCEDURE dbo.p_GetTopPagesLoad
    @NumPages int, @StartDate datetime, @EndDate datetime, @SPFarmID int
AS
SELECT TOP (@NumPages) p.SPMonitoredPageID, ISNULL(p.PageTitle, N'') AS PageTitle, p.PageURL, AVG(CAST(st.LoadTime AS float)) AS LoadTime
FROM dbo.SPPageStatistics st
JOIN dbo.SPMonitoredPage p ON p.SPMonitoredPageID = st.SPMonitoredPageID
JOIN dbo.SPSite s ON s.SPSiteID = p.SPSiteID JOIN dbo.SPWebApplication w ON w.WebAppID = s.WebAppID
WHERE (@SPFarmID = 0 OR w.SPFarmID = @SPFarmID) AND st.PageLoadSucceeded = 1 AND st.UTCCollectionDateTime BETWEEN @StartDate AND @EndDate
GROUP BY p.SPMonitoredPageID, p.PageTitle, p.PageURL
ORDER BY AVG(CAST(st.LoadTime AS float)) DESC
GO

CREATE PROCEDURE dbo.p_GetTopPagesDownTime
    @NumPages int, @StartDate datetime, @EndDate datetime, @SPFarmID int
AS
SELECT TOP (@NumPages) p.SPMonitoredPageID, ISNULL(p.PageTitle, N'') AS PageTitle, p.PageURL,
       CAST(SUM(CASE WHEN st.PageLoadSucceeded = 0 THEN 1 ELSE 0 END) AS float) AS DownTime,
       100.0 * SUM(CASE WHEN st.PageLoadSucceeded = 0 THEN 1 ELSE 0 END) / COUNT(*) AS DownTimePercent
FROM dbo.SPPageStatistics st
JOIN dbo.SPMonitoredPage p ON p.SPMonitoredPageID = st.SPMonitoredPageID
JOIN dbo.SPSite s ON s.SPSiteID = p.SPSiteID JOIN dbo.SPWebApplication w ON w.WebAppID = s.WebAppID
WHERE (@SPFarmID = 0 OR w.SPFarmID = @SPFarmID) AND st.UTCCollectionDateTime BETWEEN @StartDate AND @EndDate
GROUP BY p.SPMonitoredPageID, p.PageTitle, p.PageURL
HAVING SUM(CASE WHEN st.PageLoadSucceeded = 0 THEN 1 ELSE 0 END) > 0
ORDER BY 100.0 * SUM(CASE WHEN st.PageLoadSucceeded = 0 THEN 1 ELSE 0 END) / COUNT(*) DESC
GO

-- A page's load times per interval, over all its servers or per server.
CREATE PROCEDURE dbo.p_GetPageSummary
    @SPMonitoredPageID int, @StartDate datetime, @EndDate datetime, @UtcOffset int, @Interval int
AS
SELECT dbo.fn_ReportBucket(UTCCollectionDateTime, @UtcOffset, @Interval) AS LocalDateTime,
       MIN(CASE WHEN PageLoadSucceeded = 1 THEN LoadTime END) AS MinimumLoadTime, AVG(CASE WHEN PageLoadSucceeded = 1 THEN LoadTime END) AS AverageLoadTime,
       MAX(CASE WHEN PageLoadSucceeded = 1 THEN LoadTime END) AS MaximumLoadTime, COUNT(*) AS LoadCount,
       SUM(CASE WHEN PageLoadSucceeded = 0 THEN 1 ELSE 0 END) AS FailedCount
FROM dbo.SPPageStatistics
WHERE SPMonitoredPageID = @SPMonitoredPageID AND UTCCollectionDateTime BETWEEN @StartDate AND @EndDate
GROUP BY dbo.fn_ReportBucket(UTCCollectionDateTime, @UtcOffset, @Interval)
ORDER BY LocalDateTime
GO

CREATE PROCEDURE dbo.p_GetPageSummaryByWfe
    @SPMonitoredPageID int, @StartDate datetime, @EndDate datetime, @UtcOffset int, @Interval int
AS
SELECT srv.SPServerID, srv.ServerName, dbo.fn_ReportBucket(st.UTCCollectionDateTime, @UtcOffset, @Interval) AS LocalDateTime,
       MIN(CASE WHEN st.PageLoadSucceeded = 1 THEN st.LoadTime END) AS MinimumLoadTime,
       AVG(CASE WHEN st.PageLoadSucceeded = 1 THEN st.LoadTime END) AS AverageLoadTime,
       MAX(CASE WHEN st.PageLoadSucceeded = 1 THEN st.LoadTime END) AS MaximumLoadTime, COUNT(*) AS LoadCount,
       SUM(CASE WHEN st.PageLoadSucceeded = 0 THEN 1 ELSE 0 END) AS FailedCount
FROM dbo.SPPageStatistics st JOIN dbo.SPMonitoredServer srv ON srv.SPServerID = st.SPServerID
WHERE st.SPMonitoredPageID = @SPMonitoredPageID AND st.UTCCollectionDateTime BETWEEN @StartDate AND @EndDate
GROUP BY srv.SPServerID, srv.ServerName, dbo.fn_ReportBucket(st.UTCCollectionDateTime, @UtcOffset, @Interval)
ORDER BY srv.ServerName, LocalDateTime
GO

-- A page's health per server of the farm in a period: loads, failures, load time and alerts.
CREATE PROCEDURE dbo.p_GetPageHealthData
    @SPMonitoredPageID int, @SPFarmID int, @StartDate datetime, @EndDate datetime
AS
SELECT srv.SPServerID, srv.ServerName,
       (SELECT COUNT(*) FROM dbo.SPPageStatistics st WHERE st.SPMonitoredPageID = @SPMonitoredPageID AND st.SPServerID = srv.SPServerID
          AND st.UTCCollectionDateTime BETWEEN @StartDate AND @EndDate) AS LoadCount,
       (SELECT COUNT(*) FROM dbo.SPPageStatistics st WHERE st.SPMonitoredPageID = @SPMonitoredPageID AND st.SPServerID = srv.SPServerID
          AND st.PageLoadSucceeded = 0 AND st.UTCCollectionDateTime BETWEEN @StartDate AND @EndDate) AS FailedCount,
       (SELECT AVG(CAST(st.LoadTime AS float)) FROM dbo.SPPageStatistics st WHERE st.SPMonitoredPageID = @SPMonitoredPageID
          AND st.SPServerID = srv.SPServerID AND st.PageLoadSucceeded = 1 AND st.UTCCollectionDateTime BETWEEN @StartDate AND @EndDate) AS AverageLoadTime,
       (SELECT COUNT(*) FROM dbo.SPAlert a WHERE a.SPMonitoredPageID = @SPMonitoredPageID AND a.SPServerID = srv.SPServerID
          AND a.Severity IN (2, 4) AND a.UTCOccurrenceDateTime BETWEEN @StartDate AND @EndDate) AS AlertCount
FROM dbo.SPMonitoredServer srv
WHERE srv.SPFarmID = @SPFarmID AND srv.SPServerID IN (SELECT SPServerID FROM dbo.SPServerPageActivation WHERE SPMonitoredPageID = @SPMonitoredPageID)
ORDER BY srv.ServerName
GO

-- Disks: per server and disk (instance) its latest size, free space and use (CoreGlobals 31043
-- size, 31044 free, 31045 percent free, 31046 percent used); for SQL Server, the space its
-- database files take per drive.
CREATE PROCEDURE dbo.p_GetDiskCapacityData_byServerID
    @SPServerID int
AS
SELECT srv.SPServerID, srv.ServerName, s.Instance AS Disk,
       MAX(CASE WHEN s.Metric = 31043 THEN s.CookedValue END) AS Size, MAX(CASE WHEN s.Metric = 31044 THEN s.CookedValue END) AS FreeSpace,
       MAX(CASE WHEN s.Metric = 31045 THEN s.CookedValue END) AS PercentFree, MAX(CASE WHEN s.Metric = 31046 THEN s.CookedValue END) AS PercentUsed
FROM dbo.SPOSWMIStats s
JOIN dbo.SPMonitoredServer srv ON srv.SPServerID = s.SPServerID
JOIN (SELECT SPServerID, Metric, Instance, MAX(UTCCollectionDateTime) AS Latest FROM dbo.SPOSWMIStats
      WHERE Metric IN (31043, 31044, 31045, 31046) GROUP BY SPServerID, Metric, Instance) l
  ON l.SPServerID = s.SPServerID AND l.Metric = s.Metric AND l.Instance = s.Instance AND l.Latest = s.UTCCollectionDateTime
WHERE s.SPServerID = @SPServerID
GROUP BY srv.SPServerID, srv.ServerName, s.Instance
ORDER BY s.Instance
GO

CREATE PROCEDURE dbo.p_GetDiskCapacityData_byFarmID
    @SPFarmID int
AS
SELECT srv.SPServerID, srv.ServerName, s.Instance AS Disk,
       MAX(CASE WHEN s.Metric = 31043 THEN s.CookedValue END) AS Size, MAX(CASE WHEN s.Metric = 31044 THEN s.CookedValue END) AS FreeSpace,
       MAX(CASE WHEN s.Metric = 31045 THEN s.CookedValue END) AS PercentFree, MAX(CASE WHEN s.Metric = 31046 THEN s.CookedValue END) AS PercentUsed
FROM dbo.SPOSWMIStats s
JOIN dbo.SPMonitoredServer srv ON srv.SPServerID = s.SPServerID
JOIN (SELECT SPServerID, Metric, Instance, MAX(UTCCollectionDateTime) AS Latest FROM dbo.SPOSWMIStats
      WHERE Metric IN (31043, 31044, 31045, 31046) GROUP BY SPServerID, Metric, Instance) l
  ON l.SPServerID = s.SPServerID AND l.Metric = s.Metric AND l.Instance = s.Instance AND l.Latest = s.UTCCollectionDateTime
WHERE srv.SPFarmID = @SPFarmID
GROUP BY srv.SPServerID, srv.ServerName, s.Instance
ORDER BY srv.ServerName, s.Instance
GO

CREATE PROCEDURE dbo.p_GetDiskSQLData_byServerID
    @SPServerID int
AS
SELECT LEFT(f.FilePath, 2) AS Disk, f.SqlInstance, SUM(f.Size) AS Size, SUM(f.SizeUsed) AS SizeUsed,
       SUM(CASE WHEN f.UsedAsData = 1 THEN f.Size ELSE 0 END) AS DataSize, SUM(CASE WHEN f.UsedAsLog = 1 THEN f.Size ELSE 0 END) AS LogSize
FROM dbo.SPSQLDatabaseFile f
JOIN (SELECT SqlInstance, DBName, FileName, MAX(UTCCollectionDateTime) AS Latest FROM dbo.SPSQLDatabaseFile
      WHERE SPServerID = @SPServerID GROUP BY SqlInstance, DBName, FileName) l
  ON l.SqlInstance = f.SqlInstance AND l.DBName = f.DBName AND l.FileName = f.FileName AND l.Latest = f.UTCCollectionDateTime
WHERE f.SPServerID = @SPServerID
GROUP BY LEFT(f.FilePath, 2), f.SqlInstance
ORDER BY Disk, f.SqlInstance
GO

-- Farm reports
CREATE PROCEDURE dbo.p_GetFarmStatistics
    @SPFarmID int
AS
SELECT TOP 1 f.FarmName, f.FarmNameFriendly, f.SPVersion, f.SPBuild, f.ConfigDBName,
       (SELECT COUNT(*) FROM dbo.SPMonitoredServer WHERE SPFarmID = @SPFarmID AND Active = 1 AND UsedAsURL = 0 AND IsSQLClusterMain = 0) AS ServerCount,
       s.UTCCollectionDateTime, s.ContentDBCount, s.ConfigDBSizeInKB, s.WebApplicationCount, s.WebApplicationsTotalSize,
       s.WebApplicationsTotalDocSize, s.WebApplicationsTotalVersionSize, s.WebAppsTotalManagedPaths
FROM dbo.SPMonitoredFarm f
LEFT JOIN dbo.SPFarmStats s ON s.SPFarmID = f.SPFarmID
WHERE f.SPFarmID = @SPFarmID
ORDER BY s.UTCCollectionDateTime DESC
GO

CREATE PROCEDURE dbo.p_GetSPFarmStats_byDateRange
    @SPFarmID int, @StartDate datetime, @EndDate datetime
AS
SELECT * FROM dbo.SPFarmStats WHERE SPFarmID = @SPFarmID AND UTCCollectionDateTime BETWEEN @StartDate AND @EndDate
ORDER BY UTCCollectionDateTime
GO

CREATE PROCEDURE dbo.p_GetSPMonitoredFarmContentSummary
    @SPFarmID int, @CurrentUTCDate datetime
AS
EXEC dbo.p_GetSPObjectCount_byFarm @SPFarmID, @CurrentUTCDate
GO

CREATE PROCEDURE dbo.p_GetSPMonitoredFarmContentGraph
    @SPFarmID int, @StartDate datetime, @EndDate datetime
AS
SELECT UTCCollectionDateTime, WebApplicationsTotalSize, WebApplicationsTotalDocSize, WebApplicationsTotalVersionSize, ContentDBCount
FROM dbo.SPFarmStats WHERE SPFarmID = @SPFarmID AND UTCCollectionDateTime BETWEEN @StartDate AND @EndDate
ORDER BY UTCCollectionDateTime
GO

CREATE PROCEDURE dbo.p_GetSPMonitoredFarmCDBGraph
    @SPFarmID int, @StartDate datetime, @EndDate datetime
AS
SELECT s.UTCCollectionDateTime, c.DBName, s.WebAppID, w.WebAppName, s.Size, s.LogSize
FROM dbo.SPWebAppCDBStats s
JOIN dbo.SPWebApplication w ON w.WebAppID = s.WebAppID
OUTER APPLY (SELECT TOP 1 DBName FROM dbo.SPWebAppContentDB WHERE WebAppID = s.WebAppID AND DBGuid = s.DBGuid ORDER BY StartDate DESC) c
WHERE w.SPFarmID = @SPFarmID AND s.UTCCollectionDateTime BETWEEN @StartDate AND @EndDate
ORDER BY c.DBName, s.UTCCollectionDateTime
GO

-- The content databases in use, with their web application and site collections.
CREATE PROCEDURE dbo.p_GetSPMonitoredFarmContentDatabases
    @SPFarmID int
AS
SELECT c.*, w.WebAppName, w.RootURL,
       (SELECT COUNT(*) FROM dbo.SPSiteCollection sc WHERE sc.WebAppID = c.WebAppID AND sc.DBGuid = c.DBGuid AND sc.IsDeleted = 0) AS SiteCount
FROM dbo.SPWebAppContentDB c JOIN dbo.SPWebApplication w ON w.WebAppID = c.WebAppID
WHERE w.SPFarmID = @SPFarmID AND c.EndDate IS NULL
ORDER BY w.WebAppName, c.DBName
GO

CREATE PROCEDURE dbo.p_GetSPMonitoredFarmContentDatabasesBySize
    @SPFarmID int
AS
SELECT c.*, w.WebAppName, w.RootURL,
       (SELECT COUNT(*) FROM dbo.SPSiteCollection sc WHERE sc.WebAppID = c.WebAppID AND sc.DBGuid = c.DBGuid AND sc.IsDeleted = 0) AS SiteCount
FROM dbo.SPWebAppContentDB c JOIN dbo.SPWebApplication w ON w.WebAppID = c.WebAppID
WHERE w.SPFarmID = @SPFarmID AND c.EndDate IS NULL
ORDER BY c.Size DESC
GO

CREATE PROCEDURE dbo.p_GetSPMonitoredFarmDatabaseReportByWebApp
    @SPFarmID int
AS
SELECT w.WebAppID, w.WebAppName, w.RootURL, COUNT(c.DBGuid) AS ContentDBCount, ISNULL(SUM(c.Size), 0) AS Size,
       ISNULL(SUM(c.LogSize), 0) AS LogSize
FROM dbo.SPWebApplication w LEFT JOIN dbo.SPWebAppContentDB c ON c.WebAppID = w.WebAppID AND c.EndDate IS NULL
WHERE w.SPFarmID = @SPFarmID AND w.IsDeleted = 0
GROUP BY w.WebAppID, w.WebAppName, w.RootURL
ORDER BY w.WebAppName
GO

-- Web application reports
CREATE PROCEDURE dbo.p_GetSPWebAppCDBSummary
    @WebAppID nvarchar(64)
AS
SELECT c.*, (SELECT COUNT(*) FROM dbo.SPSiteCollection sc WHERE sc.WebAppID = c.WebAppID AND sc.DBGuid = c.DBGuid AND sc.IsDeleted = 0) AS SiteCount
FROM dbo.SPWebAppContentDB c WHERE c.WebAppID = @WebAppID AND c.EndDate IS NULL
ORDER BY c.DBName
GO

CREATE PROCEDURE dbo.p_GetWebAppStatistics
    @WebAppID nvarchar(64)
AS
SELECT * FROM dbo.SPWebAppStats WHERE WebAppID = @WebAppID ORDER BY UTCCollectionDateTime
GO

CREATE PROCEDURE dbo.p_GetSPWebApplicationContentSummary
    @WebAppID nvarchar(64), @CurrentUTCDate datetime
AS
EXEC dbo.p_GetSPObjectCount_byWebApp @WebAppID, @CurrentUTCDate
GO

-- Farm 0 ("<All Farms>") finds the web application in any farm.
CREATE PROCEDURE dbo.p_GetSPWebApplicationSummary
    @SPFarmID int, @WebAppID nvarchar(64), @CurrentUTCDate datetime
AS
SELECT w.*, f.FarmName, (SELECT COUNT(*) FROM dbo.SPWebAppContentDB c WHERE c.WebAppID = w.WebAppID AND c.EndDate IS NULL) AS ContentDatabases,
       (SELECT COUNT(*) FROM dbo.SPSiteCollection sc WHERE sc.WebAppID = w.WebAppID AND sc.IsDeleted = 0) AS SiteCollections
FROM dbo.SPWebApplication w JOIN dbo.SPMonitoredFarm f ON f.SPFarmID = w.SPFarmID
WHERE (@SPFarmID = 0 OR w.SPFarmID = @SPFarmID) AND w.WebAppID = @WebAppID AND (w.Created IS NULL OR w.Created <= @CurrentUTCDate)
GO

CREATE PROCEDURE dbo.p_GetSPWebApplicationSummaryGraph
    @WebAppID nvarchar(64), @StartDate datetime, @EndDate datetime
AS
SELECT * FROM dbo.SPWebAppStats WHERE WebAppID = @WebAppID AND UTCCollectionDateTime BETWEEN @StartDate AND @EndDate
ORDER BY UTCCollectionDateTime
GO

CREATE PROCEDURE dbo.p_GetWebAppContentGraph
    @WebAppID nvarchar(64), @StartDate datetime, @EndDate datetime
AS
SELECT UTCCollectionDateTime, DocumentSizeSum, VersionSizeSum, CDBSizeSum, SiteCollectionCount
FROM dbo.SPWebAppStats WHERE WebAppID = @WebAppID AND UTCCollectionDateTime BETWEEN @StartDate AND @EndDate
ORDER BY UTCCollectionDateTime
GO

-- The site collections of a web application, their statistics added up per collection time.
CREATE PROCEDURE dbo.p_GetSiteCollectionSummaryGraph
    @WebAppID nvarchar(64), @StartDate datetime, @EndDate datetime
AS
SELECT s.UTCCollectionDateTime, COUNT(*) AS SiteCollections, SUM(s.SiteCount) AS SiteCount, SUM(s.DocumentCount) AS DocumentCount,
       SUM(s.DocumentSize) AS DocumentSize, SUM(s.VersionSize) AS VersionSize
FROM dbo.SPSiteCollectionStats s JOIN dbo.SPSiteCollection sc ON sc.SCID = s.SCID
WHERE sc.WebAppID = @WebAppID AND s.UTCCollectionDateTime BETWEEN @StartDate AND @EndDate
GROUP BY s.UTCCollectionDateTime
ORDER BY s.UTCCollectionDateTime
GO

CREATE PROCEDURE dbo.p_GetSPWebAppSiteCollectionSummary
    @WebAppID nvarchar(64), @CurrentUTCDate datetime
AS
SELECT * FROM dbo.SPSiteCollection
WHERE WebAppID = @WebAppID AND (Created IS NULL OR Created <= @CurrentUTCDate) AND (IsDeleted = 0 OR DeletedWhen > @CurrentUTCDate)
ORDER BY DocumentSize DESC
GO

-- Content databases of a web application by how full they are (site collections of the maximum)
-- and by the size of their files; and their file sizes over time.
CREATE PROCEDURE dbo.p_GetWebAppContentDatabasesByUsage
    @WebAppID nvarchar(64), @WebAppURL nvarchar(1024)
AS
SELECT u.*, @WebAppURL AS WebAppURL, CASE WHEN u.MaxSiteCount > 0 THEN 100.0 * u.SiteCount / u.MaxSiteCount ELSE 0 END AS PercentUsed
FROM (SELECT c.*, (SELECT COUNT(*) FROM dbo.SPSiteCollection sc WHERE sc.WebAppID = c.WebAppID AND sc.DBGuid = c.DBGuid AND sc.IsDeleted = 0) AS SiteCount
      FROM dbo.SPWebAppContentDB c WHERE c.WebAppID = @WebAppID AND c.EndDate IS NULL) u
ORDER BY PercentUsed DESC
GO

CREATE PROCEDURE dbo.p_GetWebAppContentDatabasesByFileSize
    @WebAppID nvarchar(64)
AS
SELECT d.DBName, d.SqlInstance, d.DataFileSize, d.DataFileUsed, d.LogFileSize, d.LogUsed, d.UTCCollectionDateTime
FROM dbo.SPSQLInstanceDB d
JOIN (SELECT SPServerID, SqlInstance, DBName, MAX(UTCCollectionDateTime) AS Latest FROM dbo.SPSQLInstanceDB GROUP BY SPServerID, SqlInstance, DBName) l
  ON l.SPServerID = d.SPServerID AND l.SqlInstance = d.SqlInstance AND l.DBName = d.DBName AND l.Latest = d.UTCCollectionDateTime
WHERE d.SPGuid IN (SELECT DBGuid FROM dbo.SPWebAppContentDB WHERE WebAppID = @WebAppID AND EndDate IS NULL)
ORDER BY d.DataFileSize DESC
GO

CREATE PROCEDURE dbo.p_GetWebAppContentDatabasesFileSizeGraph
    @WebAppID nvarchar(64), @StartDate datetime, @EndDate datetime
AS
SELECT d.DBName, d.UTCCollectionDateTime, d.DataFileSize, d.LogFileSize FROM dbo.SPSQLInstanceDB d
WHERE d.SPGuid IN (SELECT DBGuid FROM dbo.SPWebAppContentDB WHERE WebAppID = @WebAppID) AND d.UTCCollectionDateTime BETWEEN @StartDate AND @EndDate
ORDER BY d.DBName, d.UTCCollectionDateTime
GO

-- Site collection reports
CREATE PROCEDURE dbo.p_GetSPSiteCollectionContentSummary
    @SCID int, @CurrentUTCDate datetime
AS
EXEC dbo.p_GetSPObjectCount_bySiteCollection @SCID, @CurrentUTCDate
GO

CREATE PROCEDURE dbo.p_GetSPSiteCollectionSummary
    @SCID int, @CurrentUTCDate datetime
AS
SELECT sc.*, w.WebAppName FROM dbo.SPSiteCollection sc JOIN dbo.SPWebApplication w ON w.WebAppID = sc.WebAppID
WHERE sc.SCID = @SCID AND (sc.Created IS NULL OR sc.Created <= @CurrentUTCDate)
GO

CREATE PROCEDURE dbo.p_GetSPSiteCollectionSummaryGraph
    @SCID int, @StartDate datetime, @EndDate datetime
AS
SELECT * FROM dbo.SPSiteCollectionStats WHERE SCID = @SCID AND UTCCollectionDateTime BETWEEN @StartDate AND @EndDate
ORDER BY UTCCollectionDateTime
GO

-- The files of the content database that holds a site collection, as last collected.
CREATE PROCEDURE dbo.p_GetSiteCollectionContentDatabaseFiles
    @SCID int
AS
SELECT f.* FROM dbo.SPSQLDatabaseFile f
JOIN dbo.SPSQLInstanceDB d ON d.SPServerID = f.SPServerID AND d.SqlInstance = f.SqlInstance AND d.DBName = f.DBName
 AND d.UTCCollectionDateTime = f.UTCCollectionDateTime
JOIN (SELECT SPServerID, SqlInstance, DBName, MAX(UTCCollectionDateTime) AS Latest FROM dbo.SPSQLDatabaseFile GROUP BY SPServerID, SqlInstance, DBName) l
  ON l.SPServerID = f.SPServerID AND l.SqlInstance = f.SqlInstance AND l.DBName = f.DBName AND l.Latest = f.UTCCollectionDateTime
WHERE d.SPGuid IN (SELECT DBGuid FROM dbo.SPSiteCollection WHERE SCID = @SCID)
ORDER BY f.FileName
GO
