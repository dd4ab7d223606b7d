-- Procedures: what is collected on the servers: OS samples with their WMI counters and Windows
-- services, IIS samples, and the SQL Server instances, databases and files.

CREATE PROCEDURE dbo.p_InsertSPOSStatistics
    @SPServerID int, @UTCCollectionDateTime datetime, @ServerQuerySucceeded bit = 1, @ErrorMessage nvarchar(4000) = NULL
AS
INSERT INTO dbo.SPOSStatistics (SPServerID, UTCCollectionDateTime, ServerQuerySucceeded, ErrorMessage)
VALUES (@SPServerID, @UTCCollectionDateTime, ISNULL(@ServerQuerySucceeded, 1), @ErrorMessage)
SELECT * FROM dbo.SPOSStatistics WHERE SPServerID = @SPServerID AND UTCCollectionDateTime = @UTCCollectionDateTime
GO

-- Stores one counter sample. A raw performance counter (AlreadyCooked 0) is cooked here against
-- the previous sample of the same server, metric and instance, by the rules of
-- DynamicCounter.CalculateCooked; the stored row comes back.
CREATE PROCEDURE dbo.p_InsertSPOSWMIStats
    @SPServerID int, @UTCCollectionDateTime datetime, @Metric int, @Instance nvarchar(256) = N'', @CounterType int = 0,
    @ServerQuerySucceeded bit = 1, @ErrorMessage nvarchar(4000) = NULL, @AlreadyCooked bit = 1, @RawValue bigint = 0,
    @TimeStamp bigint = 0, @Frequency bigint = 0, @CookedValue float = 0
AS
SET @Instance = ISNULL(@Instance, N'')
IF ISNULL(@AlreadyCooked, 1) = 0
BEGIN
    DECLARE @PrevRaw bigint, @PrevTime bigint, @Raw float, @Time float
    SELECT TOP 1 @PrevRaw = RawValue, @PrevTime = [TimeStamp] FROM dbo.SPOSWMIStats
    WHERE SPServerID = @SPServerID AND Metric = @Metric AND Instance = @Instance AND UTCCollectionDateTime < @UTCCollectionDateTime
      AND ServerQuerySucceeded = 1
    ORDER BY UTCCollectionDateTime DESC
    SET @Raw = @RawValue - @PrevRaw
    SET @Time = NULLIF(@TimeStamp - @PrevTime, 0)
    SET @CookedValue = CASE
        WHEN @CounterType IN (0, 256, 65536, 65792, 1073939457, 1073939458, 1073939459, 1073939715) THEN @RawValue
        WHEN @CounterType = 537003008 THEN 100.0 * @RawValue / NULLIF(@TimeStamp, 0)
        WHEN @PrevRaw IS NULL OR @PrevRaw > @RawValue THEN 0
        WHEN @CounterType IN (4195328, 4195584) THEN @Raw
        WHEN @CounterType IN (272696320, 272696576, 4260864) THEN @Raw / (@Time / NULLIF(@Frequency, 0))
        WHEN @CounterType IN (4523008, 4523264, 5571840, 6620416, 1073874176) THEN @Raw / @Time
        WHEN @CounterType IN (541132032, 541525248, 542180608, 542573824, 543229184, 543622400, 549585920) THEN 100.0 * @Raw / @Time
        WHEN @CounterType = 557909248 THEN 100.0 * (1.0 - @Raw / @Time)
        WHEN @CounterType = 558957824 THEN CASE WHEN 100.0 * (1.0 - @Raw / @Time) < 0 THEN 0 ELSE 100.0 * (1.0 - @Raw / @Time) END
        ELSE 0 END
    SET @CookedValue = ISNULL(@CookedValue, 0)
END
INSERT INTO dbo.SPOSWMIStats (SPServerID, UTCCollectionDateTime, Metric, Instance, CounterType, RawValue, [TimeStamp], Frequency,
    CookedValue, ServerQuerySucceeded, ErrorMessage)
VALUES (@SPServerID, @UTCCollectionDateTime, @Metric, @Instance, ISNULL(@CounterType, 0), ISNULL(@RawValue, 0), ISNULL(@TimeStamp, 0),
    ISNULL(@Frequency, 0), ISNULL(@CookedValue, 0), ISNULL(@ServerQuerySucceeded, 1), @ErrorMessage)
SELECT * FROM dbo.SPOSWMIStats
WHERE SPServerID = @SPServerID AND Metric = @Metric AND Instance = @Instance AND UTCCollectionDateTime = @UTCCollectionDateTime
GO

CREATE PROCEDURE dbo.p_InsertSPOSWMIService
    @SPServerID int, @UTCCollectionDateTime datetime, @Metric int, @Instance nvarchar(256) = N'', @ServerQuerySucceeded bit = 1,
    @ErrorMessage nvarchar(4000) = NULL, @ServiceName nvarchar(256) = NULL, @ServiceDisplayName nvarchar(256) = NULL,
    @ServiceStarted bit = 0, @ServiceStartMode nvarchar(64) = NULL, @ServiceStartName nvarchar(256) = NULL,
    @ServiceState nvarchar(64) = NULL, @ServiceStatus nvarchar(64) = NULL
AS
INSERT INTO dbo.SPOSWMIService (SPServerID, UTCCollectionDateTime, Metric, Instance, ServerQuerySucceeded, ErrorMessage, ServiceName,
    ServiceDisplayName, ServiceStarted, ServiceStartMode, ServiceStartName, ServiceState, ServiceStatus)
VALUES (@SPServerID, @UTCCollectionDateTime, @Metric, ISNULL(@Instance, N''), ISNULL(@ServerQuerySucceeded, 1), @ErrorMessage, @ServiceName,
    @ServiceDisplayName, ISNULL(@ServiceStarted, 0), @ServiceStartMode, @ServiceStartName, @ServiceState, @ServiceStatus)
GO

CREATE PROCEDURE dbo.p_InsertSPIISStatistics
    @SPServerID int, @UTCCollectionDateTime datetime, @IISVersion nvarchar(64) = NULL, @IISServiceState nvarchar(64) = NULL,
    @ASPNetVersion nvarchar(64) = NULL
AS
INSERT INTO dbo.SPIISStatistics (SPServerID, UTCCollectionDateTime, IISVersion, IISServiceState, ASPNetVersion)
VALUES (@SPServerID, @UTCCollectionDateTime, @IISVersion, @IISServiceState, @ASPNetVersion)
GO

-- OS and IIS samples
CREATE PROCEDURE dbo.p_GetSPOSStatistics
AS
SELECT * FROM dbo.SPOSStatistics ORDER BY SPServerID, UTCCollectionDateTime
GO

CREATE PROCEDURE dbo.p_GetSPOSStatistics_bySPServerID
    @SPServerID int
AS
SELECT * FROM dbo.SPOSStatistics WHERE SPServerID = @SPServerID ORDER BY UTCCollectionDateTime
GO

CREATE PROCEDURE dbo.p_GetSPOSStatistics_bySPServerID_wMax
    @SPServerID int, @StatCount int
AS
SELECT TOP (@StatCount) * FROM dbo.SPOSStatistics WHERE SPServerID = @SPServerID ORDER BY UTCCollectionDateTime DESC
GO

CREATE PROCEDURE dbo.p_GetSPOSStatistics_bySPServerID_AsOf_wMax
    @SPServerID int, @AsOfUTC datetime, @StatCount int
AS
SELECT TOP (@StatCount) * FROM dbo.SPOSStatistics WHERE SPServerID = @SPServerID AND UTCCollectionDateTime <= @AsOfUTC
ORDER BY UTCCollectionDateTime DESC
GO

CREATE PROCEDURE dbo.p_GetSPIISStatistics_bySPServerID
    @SPServerID int
AS
SELECT * FROM dbo.SPIISStatistics WHERE SPServerID = @SPServerID ORDER BY UTCCollectionDateTime
GO

CREATE PROCEDURE dbo.p_GetSPIISStatistics_bySPServerID_wMax
    @SPServerID int, @StatCount int
AS
SELECT TOP (@StatCount) * FROM dbo.SPIISStatistics WHERE SPServerID = @SPServerID ORDER BY UTCCollectionDateTime DESC
GO

-- WMI counter samples
CREATE PROCEDURE dbo.p_GetSPOSWMIStats
AS
SELECT * FROM dbo.SPOSWMIStats ORDER BY SPServerID, Metric, Instance, UTCCollectionDateTime
GO

-- Per metric and instance of a server, its latest sample (up to a time, when given).
CREATE PROCEDURE dbo.p_GetSPOSWMIStats_bySPServerID_MostRecent
    @SPServerID int
AS
SELECT s.* FROM dbo.SPOSWMIStats s
JOIN (SELECT Metric, Instance, MAX(UTCCollectionDateTime) AS Latest FROM dbo.SPOSWMIStats WHERE SPServerID = @SPServerID
      GROUP BY Metric, Instance) l ON l.Metric = s.Metric AND l.Instance = s.Instance AND l.Latest = s.UTCCollectionDateTime
WHERE s.SPServerID = @SPServerID
ORDER BY s.Metric, s.Instance
GO

CREATE PROCEDURE dbo.p_GetSPOSWMIStats_bySPServerID_Metric_MostRecent
    @SPServerID int, @Metric int
AS
SELECT s.* FROM dbo.SPOSWMIStats s
JOIN (SELECT Instance, MAX(UTCCollectionDateTime) AS Latest FROM dbo.SPOSWMIStats WHERE SPServerID = @SPServerID AND Metric = @Metric
      GROUP BY Instance) l ON l.Instance = s.Instance AND l.Latest = s.UTCCollectionDateTime
WHERE s.SPServerID = @SPServerID AND s.Metric = @Metric
ORDER BY s.Instance
GO

CREATE PROCEDURE dbo.p_GetSPOSWMIStats_bySPServerID_Metric_Instance_MostRecent
    @SPServerID int, @Metric int, @Instance nvarchar(256)
AS
SELECT TOP 1 * FROM dbo.SPOSWMIStats WHERE SPServerID = @SPServerID AND Metric = @Metric AND Instance = ISNULL(@Instance, N'')
ORDER BY UTCCollectionDateTime DESC
GO

CREATE PROCEDURE dbo.p_GetSPOSWMIStats_bySPServerID_Metric_Instance_AsOfUTC
    @SPServerID int, @Metric int, @Instance nvarchar(256), @AsOfUTC datetime
AS
SELECT TOP 1 * FROM dbo.SPOSWMIStats
WHERE SPServerID = @SPServerID AND Metric = @Metric AND Instance = ISNULL(@Instance, N'') AND UTCCollectionDateTime <= @AsOfUTC
ORDER BY UTCCollectionDateTime DESC
GO

-- Per server of a farm, the latest sample of a metric for the instances that match a pattern.
CREATE PROCEDURE dbo.p_GetSPOSWMIStats_bySPFarmID_Metric_Instance_MostRecent
    @SPFarmID int, @Metric int, @Instance nvarchar(256)
AS
SELECT s.* FROM dbo.SPOSWMIStats s
JOIN dbo.SPMonitoredServer srv ON srv.SPServerID = s.SPServerID
JOIN (SELECT SPServerID, Instance, MAX(UTCCollectionDateTime) AS Latest FROM dbo.SPOSWMIStats
      WHERE Metric = @Metric AND Instance LIKE @Instance GROUP BY SPServerID, Instance) l
  ON l.SPServerID = s.SPServerID AND l.Instance = s.Instance AND l.Latest = s.UTCCollectionDateTime
WHERE srv.SPFarmID = @SPFarmID AND s.Metric = @Metric
ORDER BY srv.ServerName, s.Instance
GO

CREATE PROCEDURE dbo.p_GetSPOSWMIStats_bySPServerID_Metric_All
    @SPServerID int, @Metric int
AS
SELECT * FROM dbo.SPOSWMIStats WHERE SPServerID = @SPServerID AND Metric = @Metric ORDER BY UTCCollectionDateTime, Instance
GO

CREATE PROCEDURE dbo.p_GetSPOSWMIStats_bySPServerID_Metric_FromDate
    @SPServerID int, @Metric int, @StartDateUTC datetime
AS
SELECT * FROM dbo.SPOSWMIStats WHERE SPServerID = @SPServerID AND Metric = @Metric AND UTCCollectionDateTime >= @StartDateUTC
ORDER BY UTCCollectionDateTime, Instance
GO

-- The same for a comma separated list of metrics.
CREATE PROCEDURE dbo.p_GetSPOSWMIStats_bySPServerID_MetricList_MostRecent
    @SPServerID int, @MetricList nvarchar(max)
AS
SELECT s.* FROM dbo.SPOSWMIStats s
JOIN (SELECT Metric, Instance, MAX(UTCCollectionDateTime) AS Latest FROM dbo.SPOSWMIStats
      WHERE SPServerID = @SPServerID AND Metric IN (SELECT Value FROM dbo.fn_SplitIntList(@MetricList))
      GROUP BY Metric, Instance) l ON l.Metric = s.Metric AND l.Instance = s.Instance AND l.Latest = s.UTCCollectionDateTime
WHERE s.SPServerID = @SPServerID
ORDER BY s.Metric, s.Instance
GO

CREATE PROCEDURE dbo.p_GetSPOSWMIStats_bySPServerID_MetricList_All
    @SPServerID int, @MetricList nvarchar(max)
AS
SELECT * FROM dbo.SPOSWMIStats
WHERE SPServerID = @SPServerID AND Metric IN (SELECT Value FROM dbo.fn_SplitIntList(@MetricList))
ORDER BY UTCCollectionDateTime, Metric, Instance
GO

CREATE PROCEDURE dbo.p_GetSPOSWMIStats_bySPServerID_MetricList_FromDate
    @SPServerID int, @MetricList nvarchar(max), @StartDateUTC datetime
AS
SELECT * FROM dbo.SPOSWMIStats
WHERE SPServerID = @SPServerID AND Metric IN (SELECT Value FROM dbo.fn_SplitIntList(@MetricList)) AND UTCCollectionDateTime >= @StartDateUTC
ORDER BY UTCCollectionDateTime, Metric, Instance
GO

-- The latest samples with their metric's name and category and the thresholds that apply to the
-- server (its own, else the default).
CREATE PROCEDURE dbo.p_GetSPOSWMIStats_wide_bySPServerID_MostRecent
    @SPServerID int
AS
EXEC dbo.p_GetSPOSWMIStats_wide_bySPServerID_MostRecentAsOf @SPServerID, NULL
GO

CREATE PROCEDURE dbo.p_GetSPOSWMIStats_wide_bySPServerID_MostRecentAsOf
    @SPServerID int, @AsOfUTC datetime
AS
SELECT s.*, ISNULL(m.Name, N'') AS Name, ISNULL(m.Category, N'') AS Category, ISNULL(t.Enabled, 0) AS Enabled,
       ISNULL(t.CriticalEnabled, 0) AS CriticalEnabled, ISNULL(t.CriticalThreshold, 0) AS CriticalThreshold,
       ISNULL(t.WarningEnabled, 0) AS WarningEnabled, ISNULL(t.WarningThreshold, 0) AS WarningThreshold
FROM dbo.SPOSWMIStats s
JOIN (SELECT Metric, Instance, MAX(UTCCollectionDateTime) AS Latest FROM dbo.SPOSWMIStats
      WHERE SPServerID = @SPServerID AND (@AsOfUTC IS NULL OR UTCCollectionDateTime <= @AsOfUTC)
      GROUP BY Metric, Instance) l ON l.Metric = s.Metric AND l.Instance = s.Instance AND l.Latest = s.UTCCollectionDateTime
LEFT JOIN dbo.SPMetricInfo m ON m.Metric = s.Metric
OUTER APPLY (SELECT TOP 1 th.* FROM dbo.SPMetricThreshold th
             WHERE th.Metric = s.Metric AND th.SPServerID IN (@SPServerID, 0) AND th.SPMonitoredPageID = 0 AND th.SPFarmID = 0
             ORDER BY th.SPServerID DESC) t
WHERE s.SPServerID = @SPServerID
ORDER BY m.Category, m.Name, s.Instance
GO

-- Minimum, average, maximum and standard deviation of the cooked samples, per metric of a server
-- (up to a date).
CREATE PROCEDURE dbo.p_GetSPOSWMIStats_AvgMinMaxStdev_bySPServerID
    @SPServerID int
AS
SELECT SPServerID, Metric, MIN(CookedValue) AS minimum, AVG(CookedValue) AS average, MAX(CookedValue) AS maximum,
       ISNULL(STDEVP(CookedValue), 0) AS sdevp
FROM dbo.SPOSWMIStats WHERE SPServerID = @SPServerID AND ServerQuerySucceeded = 1
GROUP BY SPServerID, Metric
GO

CREATE PROCEDURE dbo.p_GetSPOSWMIStats_AvgMinMaxStdev_bySPServerID_AsOfDate
    @SPServerID int, @AsOfDate datetime
AS
SELECT SPServerID, Metric, MIN(CookedValue) AS minimum, AVG(CookedValue) AS average, MAX(CookedValue) AS maximum,
       ISNULL(STDEVP(CookedValue), 0) AS sdevp
FROM dbo.SPOSWMIStats WHERE SPServerID = @SPServerID AND ServerQuerySucceeded = 1 AND UTCCollectionDateTime <= @AsOfDate
GROUP BY SPServerID, Metric
GO

-- The same for one metric (and instance) up to a time, over all its data and over the last 7
-- days, 24 hours and 4 hours.
CREATE PROCEDURE dbo.p_GetSPOSWMIStats_AvgMinMaxStdev_bySPServerID_Metric
    @SPServerID int, @Metric int, @UTCOccurrenceDateTime datetime
AS
EXEC dbo.p_GetSPOSWMIStats_AvgMinMaxStdev_bySPServerID_Metric_Instance @SPServerID, @Metric, NULL, @UTCOccurrenceDateTime
GO

CREATE PROCEDURE dbo.p_GetSPOSWMIStats_AvgMinMaxStdev_bySPServerID_Metric_Instance
    @SPServerID int, @Metric int, @Instance nvarchar(256), @UTCOccurrenceDateTime datetime
AS
SELECT @SPServerID AS SPServerID, @Metric AS Metric,
       ISNULL(MIN(v), 0) AS minimum, ISNULL(AVG(v), 0) AS average, ISNULL(MAX(v), 0) AS maximum, ISNULL(STDEVP(v), 0) AS sdevp,
       MIN(CASE WHEN t > DATEADD(day, -7, @UTCOccurrenceDateTime) THEN v END) AS min7, MAX(CASE WHEN t > DATEADD(day, -7, @UTCOccurrenceDateTime) THEN v END) AS max7,
       AVG(CASE WHEN t > DATEADD(day, -7, @UTCOccurrenceDateTime) THEN v END) AS avg7, STDEVP(CASE WHEN t > DATEADD(day, -7, @UTCOccurrenceDateTime) THEN v END) AS std7,
       MIN(CASE WHEN t > DATEADD(hour, -4, @UTCOccurrenceDateTime) THEN v END) AS min4, MAX(CASE WHEN t > DATEADD(hour, -4, @UTCOccurrenceDateTime) THEN v END) AS max4,
       AVG(CASE WHEN t > DATEADD(hour, -4, @UTCOccurrenceDateTime) THEN v END) AS avg4, STDEVP(CASE WHEN t > DATEADD(hour, -4, @UTCOccurrenceDateTime) THEN v END) AS std4,
       MIN(CASE WHEN t > DATEADD(hour, -24, @UTCOccurrenceDateTime) THEN v END) AS min24, MAX(CASE WHEN t > DATEADD(hour, -24, @UTCOccurrenceDateTime) THEN v END) AS max24,
       AVG(CASE WHEN t > DATEADD(hour, -24, @UTCOccurrenceDateTime) THEN v END) AS avg24, STDEVP(CASE WHEN t > DATEADD(hour, -24, @UTCOccurrenceDateTime) THEN v END) AS std24
FROM (SELECT CookedValue AS v, UTCCollectionDateTime AS t FROM dbo.SPOSWMIStats
      WHERE SPServerID = @SPServerID AND Metric = @Metric AND (@Instance IS NULL OR Instance = @Instance)
        AND ServerQuerySucceeded = 1 AND UTCCollectionDateTime <= @UTCOccurrenceDateTime) d
GO

-- Windows services
CREATE PROCEDURE dbo.p_GetSPOSWMIServices
AS
SELECT * FROM dbo.SPOSWMIService ORDER BY SPServerID, UTCCollectionDateTime, ServiceName
GO

CREATE PROCEDURE dbo.p_GetSPOSWMIServices_bySPServerID_MostRecent
    @SPServerID int
AS
EXEC dbo.p_GetSPOSWMIServices_bySPServerID_MostRecentAsOf @SPServerID, NULL
GO

CREATE PROCEDURE dbo.p_GetSPOSWMIServices_bySPServerID_MostRecentAsOf
    @SPServerID int, @AsOfUTC datetime
AS
SELECT s.* FROM dbo.SPOSWMIService s
JOIN (SELECT Metric, Instance, MAX(UTCCollectionDateTime) AS Latest FROM dbo.SPOSWMIService
      WHERE SPServerID = @SPServerID AND (@AsOfUTC IS NULL OR UTCCollectionDateTime <= @AsOfUTC)
      GROUP BY Metric, Instance) l ON l.Metric = s.Metric AND l.Instance = s.Instance AND l.Latest = s.UTCCollectionDateTime
WHERE s.SPServerID = @SPServerID
ORDER BY s.ServiceDisplayName
GO

-- SQL Server instances, databases and files, one row each per collection
CREATE PROCEDURE dbo.p_AddSPSQLInstance
    @SPServerID int, @UTCCollectionDateTime datetime, @SqlInstance nvarchar(256), @SqlConnArgs nvarchar(1024) = NULL,
    @SqlVersion nvarchar(256) = NULL, @isClustered bit = 0, @isPassiveNode bit = 0
AS
SET @SqlInstance = ISNULL(@SqlInstance, N'')
IF EXISTS (SELECT 1 FROM dbo.SPSQLInstance WHERE SPServerID = @SPServerID AND SqlInstance = @SqlInstance AND UTCCollectionDateTime = @UTCCollectionDateTime)
    UPDATE dbo.SPSQLInstance SET SqlConnArgs = @SqlConnArgs, SqlVersion = ISNULL(@SqlVersion, N''), isClustered = ISNULL(@isClustered, 0),
        isPassiveNode = ISNULL(@isPassiveNode, 0)
    WHERE SPServerID = @SPServerID AND SqlInstance = @SqlInstance AND UTCCollectionDateTime = @UTCCollectionDateTime
ELSE
    INSERT INTO dbo.SPSQLInstance (SPServerID, UTCCollectionDateTime, SqlInstance, SqlConnArgs, SqlVersion, isClustered, isPassiveNode)
    VALUES (@SPServerID, @UTCCollectionDateTime, @SqlInstance, @SqlConnArgs, ISNULL(@SqlVersion, N''), ISNULL(@isClustered, 0), ISNULL(@isPassiveNode, 0))
SELECT * FROM dbo.SPSQLInstance WHERE SPServerID = @SPServerID AND SqlInstance = @SqlInstance AND UTCCollectionDateTime = @UTCCollectionDateTime
GO

CREATE PROCEDURE dbo.p_AddSPSQLInstanceDB
    @SPServerID int, @UTCCollectionDateTime datetime, @SqlInstance nvarchar(256), @SqlConnArgs nvarchar(1024) = NULL, @DBName nvarchar(256),
    @TimeDeltaInSeconds int = 0, @isSharePoint bit = 0, @CreateDate datetime = NULL, @CollationName nvarchar(256) = NULL,
    @RecoveryModel nvarchar(64) = NULL, @IsAutoCreateStatistics bit = 0, @IsAutoShrink bit = 0, @IsAutoUpdateStatistics bit = 0,
    @IsInStandby bit = 0, @Status nvarchar(64) = NULL, @UserAccess nvarchar(64) = NULL, @SPGuid nvarchar(64) = NULL,
    @SPType nvarchar(128) = NULL, @LogFileSize float = 0, @LogUsed float = 0, @LogUsedPercent float = 0, @DataFileSize float = 0,
    @DataFileUsed float = 0, @DataFileUsedPercent float = 0, @DataSize float = 0, @IndexSize float = 0, @UnusedSize float = 0,
    @Fragmentation float = 0, @GatherFragmentation bit = 0, @FragCollectionDateTime datetime = NULL, @FragCollectionInProcess bit = 0,
    @FragCollectionSucceeded bit = 0, @FragCollectionError nvarchar(4000) = NULL
AS
SET @SqlInstance = ISNULL(@SqlInstance, N'')
DELETE FROM dbo.SPSQLInstanceDB
WHERE SPServerID = @SPServerID AND SqlInstance = @SqlInstance AND DBName = @DBName AND UTCCollectionDateTime = @UTCCollectionDateTime
INSERT INTO dbo.SPSQLInstanceDB (SPServerID, UTCCollectionDateTime, SqlInstance, DBName, SqlConnArgs, TimeDeltaInSeconds, isSharePoint,
    CreateDate, CollationName, RecoveryModel, IsAutoCreateStatistics, IsAutoShrink, IsAutoUpdateStatistics, IsInStandby, Status,
    UserAccess, SPGuid, SPType, LogFileSize, LogUsed, LogUsedPercent, DataFileSize, DataFileUsed, DataFileUsedPercent, DataSize,
    IndexSize, UnusedSize, Fragmentation, GatherFragmentation, FragCollectionDateTime, FragCollectionInProcess,
    FragCollectionSucceeded, FragCollectionError)
VALUES (@SPServerID, @UTCCollectionDateTime, @SqlInstance, @DBName, @SqlConnArgs, ISNULL(@TimeDeltaInSeconds, 0), ISNULL(@isSharePoint, 0),
    ISNULL(@CreateDate, '17530101'), ISNULL(@CollationName, N''), ISNULL(@RecoveryModel, N''), ISNULL(@IsAutoCreateStatistics, 0),
    ISNULL(@IsAutoShrink, 0), ISNULL(@IsAutoUpdateStatistics, 0), ISNULL(@IsInStandby, 0), ISNULL(@Status, N''), ISNULL(@UserAccess, N''),
    ISNULL(@SPGuid, N''), ISNULL(@SPType, N''), ISNULL(@LogFileSize, 0),
    ISNULL(@LogUsed, 0), ISNULL(@LogUsedPercent, 0), ISNULL(@DataFileSize, 0), ISNULL(@DataFileUsed, 0), ISNULL(@DataFileUsedPercent, 0),
    ISNULL(@DataSize, 0), ISNULL(@IndexSize, 0), ISNULL(@UnusedSize, 0), ISNULL(@Fragmentation, 0), ISNULL(@GatherFragmentation, 0),
    ISNULL(@FragCollectionDateTime, '17530101'), ISNULL(@FragCollectionInProcess, 0), ISNULL(@FragCollectionSucceeded, 0), @FragCollectionError)
SELECT * FROM dbo.SPSQLInstanceDB
WHERE SPServerID = @SPServerID AND SqlInstance = @SqlInstance AND DBName = @DBName AND UTCCollectionDateTime = @UTCCollectionDateTime
GO

-- Turns the gathering of index fragmentation for a database on or off, in its latest row.
CREATE PROCEDURE dbo.p_UpdateSPSQLInstanceDB_setGatherFragmentation
    @SPServerID int, @SqlInstance nvarchar(256), @DBName nvarchar(256), @GatherFragmentation bit
AS
UPDATE d SET GatherFragmentation = @GatherFragmentation
FROM dbo.SPSQLInstanceDB d
WHERE d.SPServerID = @SPServerID AND d.SqlInstance = ISNULL(@SqlInstance, N'') AND d.DBName = @DBName
  AND d.UTCCollectionDateTime = (SELECT MAX(UTCCollectionDateTime) FROM dbo.SPSQLInstanceDB
                                 WHERE SPServerID = @SPServerID AND SqlInstance = ISNULL(@SqlInstance, N'') AND DBName = @DBName)
GO

CREATE PROCEDURE dbo.p_AddSPSQLDatabaseFile
    @SPServerID int, @UTCCollectionDateTime datetime, @SqlInstance nvarchar(256), @DBName nvarchar(256), @FileName nvarchar(256),
    @FilePath nvarchar(1024) = NULL, @TimeDeltaInSeconds int = 0, @UsedAsLog bit = 0, @UsedAsData bit = 0, @FileGroup nvarchar(256) = NULL,
    @Size float = 0, @SizeUsed float = 0, @PercentUsed float = 0, @Growth float = 0, @GrowthIsPercent bit = 0, @MaxSize float = 0,
    @TotalExtents int = 0, @UsedExtents int = 0
AS
SET @SqlInstance = ISNULL(@SqlInstance, N'')
DELETE FROM dbo.SPSQLDatabaseFile
WHERE SPServerID = @SPServerID AND SqlInstance = @SqlInstance AND DBName = @DBName AND FileName = @FileName
  AND UTCCollectionDateTime = @UTCCollectionDateTime
INSERT INTO dbo.SPSQLDatabaseFile (SPServerID, UTCCollectionDateTime, SqlInstance, DBName, FileName, FilePath, TimeDeltaInSeconds,
    UsedAsLog, UsedAsData, FileGroup, Size, SizeUsed, PercentUsed, Growth, GrowthIsPercent, MaxSize, TotalExtents, UsedExtents)
VALUES (@SPServerID, @UTCCollectionDateTime, @SqlInstance, @DBName, @FileName, ISNULL(@FilePath, N''), ISNULL(@TimeDeltaInSeconds, 0),
    ISNULL(@UsedAsLog, 0), ISNULL(@UsedAsData, 0), ISNULL(@FileGroup, N''), ISNULL(@Size, 0), ISNULL(@SizeUsed, 0), ISNULL(@PercentUsed, 0),
    ISNULL(@Growth, 0), ISNULL(@GrowthIsPercent, 0), ISNULL(@MaxSize, 0), ISNULL(@TotalExtents, 0), ISNULL(@UsedExtents, 0))
GO

-- Per instance of a server, its latest collection up to a time.
CREATE PROCEDURE dbo.p_GetSPSQLInstance_bySPServerID
    @SPServerID int, @AsOfUTC datetime
AS
SELECT i.* FROM dbo.SPSQLInstance i
JOIN (SELECT SqlInstance, MAX(UTCCollectionDateTime) AS Latest FROM dbo.SPSQLInstance
      WHERE SPServerID = @SPServerID AND UTCCollectionDateTime <= @AsOfUTC GROUP BY SqlInstance) l
  ON l.SqlInstance = i.SqlInstance AND l.Latest = i.UTCCollectionDateTime
WHERE i.SPServerID = @SPServerID
ORDER BY i.SqlInstance
GO

-- The SQL Server instances of a farm's servers, as last collected (a report).
CREATE PROCEDURE dbo.p_GetSPSQLInstance_bySPFarmID
    @SPFarmID int
AS
SELECT srv.ServerName, i.*, (SELECT COUNT(DISTINCT d.DBName) FROM dbo.SPSQLInstanceDB d
                             WHERE d.SPServerID = i.SPServerID AND d.SqlInstance = i.SqlInstance AND d.UTCCollectionDateTime = i.UTCCollectionDateTime) AS DatabaseCount
FROM dbo.SPSQLInstance i
JOIN dbo.SPMonitoredServer srv ON srv.SPServerID = i.SPServerID
JOIN (SELECT SPServerID, SqlInstance, MAX(UTCCollectionDateTime) AS Latest FROM dbo.SPSQLInstance GROUP BY SPServerID, SqlInstance) l
  ON l.SPServerID = i.SPServerID AND l.SqlInstance = i.SqlInstance AND l.Latest = i.UTCCollectionDateTime
WHERE srv.SPFarmID = @SPFarmID
ORDER BY srv.ServerName, i.SqlInstance
GO

-- Per database, its latest collection up to a time, for a server (instance, database) or for the
-- databases of a farm with a SharePoint ID or type.
CREATE PROCEDURE dbo.p_GetSPSQLInstanceDB_bySPServerID
    @SPServerID int, @AsOfUTC datetime
AS
SELECT d.* FROM dbo.SPSQLInstanceDB d
JOIN (SELECT SqlInstance, DBName, MAX(UTCCollectionDateTime) AS Latest FROM dbo.SPSQLInstanceDB
      WHERE SPServerID = @SPServerID AND UTCCollectionDateTime <= @AsOfUTC GROUP BY SqlInstance, DBName) l
  ON l.SqlInstance = d.SqlInstance AND l.DBName = d.DBName AND l.Latest = d.UTCCollectionDateTime
WHERE d.SPServerID = @SPServerID
ORDER BY d.SqlInstance, d.DBName
GO

CREATE PROCEDURE dbo.p_GetSPSQLInstanceDB_bySPServerID_withClusterInfo
    @SPServerID int, @AsOfUTC datetime
AS
SELECT d.*, ISNULL(i.isClustered, 0) AS isClustered, ISNULL(i.isPassiveNode, 0) AS isPassiveNode
FROM dbo.SPSQLInstanceDB d
JOIN (SELECT SqlInstance, DBName, MAX(UTCCollectionDateTime) AS Latest FROM dbo.SPSQLInstanceDB
      WHERE SPServerID = @SPServerID AND UTCCollectionDateTime <= @AsOfUTC GROUP BY SqlInstance, DBName) l
  ON l.SqlInstance = d.SqlInstance AND l.DBName = d.DBName AND l.Latest = d.UTCCollectionDateTime
OUTER APPLY (SELECT TOP 1 si.isClustered, si.isPassiveNode FROM dbo.SPSQLInstance si
             WHERE si.SPServerID = d.SPServerID AND si.SqlInstance = d.SqlInstance AND si.UTCCollectionDateTime <= @AsOfUTC
             ORDER BY si.UTCCollectionDateTime DESC) i
WHERE d.SPServerID = @SPServerID
ORDER BY d.SqlInstance, d.DBName
GO

CREATE PROCEDURE dbo.p_GetSPSQLInstanceDB_bySPServerID_Instance
    @SPServerID int, @SqlInstance nvarchar(256), @AsOfUTC datetime
AS
SELECT d.* FROM dbo.SPSQLInstanceDB d
JOIN (SELECT DBName, MAX(UTCCollectionDateTime) AS Latest FROM dbo.SPSQLInstanceDB
      WHERE SPServerID = @SPServerID AND SqlInstance = ISNULL(@SqlInstance, N'') AND UTCCollectionDateTime <= @AsOfUTC GROUP BY DBName) l
  ON l.DBName = d.DBName AND l.Latest = d.UTCCollectionDateTime
WHERE d.SPServerID = @SPServerID AND d.SqlInstance = ISNULL(@SqlInstance, N'')
ORDER BY d.DBName
GO

CREATE PROCEDURE dbo.p_GetSPSQLInstanceDB_bySPServerID_Instance_DB
    @SPServerID int, @SqlInstance nvarchar(256), @DBName nvarchar(256), @AsOfUTC datetime
AS
SELECT TOP 1 * FROM dbo.SPSQLInstanceDB
WHERE SPServerID = @SPServerID AND SqlInstance = ISNULL(@SqlInstance, N'') AND DBName = @DBName AND UTCCollectionDateTime <= @AsOfUTC
ORDER BY UTCCollectionDateTime DESC
GO

CREATE PROCEDURE dbo.p_GetSPSQLInstanceDB_bySPServerID_Instance_DB_OverTime
    @SPServerID int, @SqlInstance nvarchar(256), @DBName nvarchar(256)
AS
SELECT * FROM dbo.SPSQLInstanceDB WHERE SPServerID = @SPServerID AND SqlInstance = ISNULL(@SqlInstance, N'') AND DBName = @DBName
ORDER BY UTCCollectionDateTime
GO

CREATE PROCEDURE dbo.p_GetSPSQLInstanceDB_bySPFarmID_SPGuid
    @SPFarmID int, @SPGuid nvarchar(64), @AsOfUTC datetime
AS
SELECT d.* FROM dbo.SPSQLInstanceDB d
JOIN dbo.SPMonitoredServer srv ON srv.SPServerID = d.SPServerID
JOIN (SELECT SPServerID, SqlInstance, DBName, MAX(UTCCollectionDateTime) AS Latest FROM dbo.SPSQLInstanceDB
      WHERE SPGuid = @SPGuid AND UTCCollectionDateTime <= @AsOfUTC GROUP BY SPServerID, SqlInstance, DBName) l
  ON l.SPServerID = d.SPServerID AND l.SqlInstance = d.SqlInstance AND l.DBName = d.DBName AND l.Latest = d.UTCCollectionDateTime
WHERE srv.SPFarmID = @SPFarmID
GO

CREATE PROCEDURE dbo.p_GetSPSQLInstanceDB_bySPFarmID_SPType
    @SPFarmID int, @SPType nvarchar(128), @AsOfUTC datetime
AS
SELECT d.* FROM dbo.SPSQLInstanceDB d
JOIN dbo.SPMonitoredServer srv ON srv.SPServerID = d.SPServerID
JOIN (SELECT SPServerID, SqlInstance, DBName, MAX(UTCCollectionDateTime) AS Latest FROM dbo.SPSQLInstanceDB
      WHERE SPType = @SPType AND UTCCollectionDateTime <= @AsOfUTC GROUP BY SPServerID, SqlInstance, DBName) l
  ON l.SPServerID = d.SPServerID AND l.SqlInstance = d.SqlInstance AND l.DBName = d.DBName AND l.Latest = d.UTCCollectionDateTime
WHERE srv.SPFarmID = @SPFarmID
ORDER BY d.DBName
GO

-- Every collection of the content databases of a web application.
CREATE PROCEDURE dbo.p_GetSPSQLInstanceDB_byWebAppID_OverTime
    @WebAppID nvarchar(64)
AS
SELECT d.* FROM dbo.SPSQLInstanceDB d
WHERE d.SPGuid IN (SELECT DBGuid FROM dbo.SPWebAppContentDB WHERE WebAppID = @WebAppID)
ORDER BY d.DBName, d.UTCCollectionDateTime
GO

-- The databases of a farm's SQL Server instances, as last collected (a report).
CREATE PROCEDURE dbo.p_GetSPSQLInstanceDB_bySPFarmID
    @SPFarmID int
AS
SELECT srv.ServerName, d.* FROM dbo.SPSQLInstanceDB d
JOIN dbo.SPMonitoredServer srv ON srv.SPServerID = d.SPServerID
JOIN (SELECT SPServerID, SqlInstance, DBName, MAX(UTCCollectionDateTime) AS Latest FROM dbo.SPSQLInstanceDB GROUP BY SPServerID, SqlInstance, DBName) l
  ON l.SPServerID = d.SPServerID AND l.SqlInstance = d.SqlInstance AND l.DBName = d.DBName AND l.Latest = d.UTCCollectionDateTime
WHERE srv.SPFarmID = @SPFarmID
ORDER BY srv.ServerName, d.SqlInstance, d.DBName
GO

-- Database files, per file its latest collection up to a time, with whether its database is a
-- SharePoint one.
CREATE PROCEDURE dbo.p_GetSPSQLDatabaseFileStats_bySPServerID
    @SPServerID int, @AsOfUTC datetime
AS
EXEC dbo.p_GetSPSQLDatabaseFileStats_bySPServerID_Instance_DB @SPServerID, NULL, NULL, @AsOfUTC
GO

CREATE PROCEDURE dbo.p_GetSPSQLDatabaseFileStats_bySPServerID_Instance
    @SPServerID int, @SqlInstance nvarchar(256), @AsOfUTC datetime
AS
EXEC dbo.p_GetSPSQLDatabaseFileStats_bySPServerID_Instance_DB @SPServerID, @SqlInstance, NULL, @AsOfUTC
GO

CREATE PROCEDURE dbo.p_GetSPSQLDatabaseFileStats_bySPServerID_Instance_DB
    @SPServerID int, @SqlInstance nvarchar(256), @DBName nvarchar(256), @AsOfUTC datetime
AS
SELECT f.*, ISNULL(d.isSharePoint, 0) AS isSharePoint FROM dbo.SPSQLDatabaseFile f
JOIN (SELECT SqlInstance, DBName, FileName, MAX(UTCCollectionDateTime) AS Latest FROM dbo.SPSQLDatabaseFile
      WHERE SPServerID = @SPServerID AND UTCCollectionDateTime <= @AsOfUTC
        AND (@SqlInstance IS NULL OR SqlInstance = @SqlInstance) AND (@DBName IS NULL OR DBName = @DBName)
      GROUP BY SqlInstance, DBName, FileName) l
  ON l.SqlInstance = f.SqlInstance AND l.DBName = f.DBName AND l.FileName = f.FileName AND l.Latest = f.UTCCollectionDateTime
OUTER APPLY (SELECT TOP 1 db.isSharePoint FROM dbo.SPSQLInstanceDB db
             WHERE db.SPServerID = f.SPServerID AND db.SqlInstance = f.SqlInstance AND db.DBName = f.DBName
             ORDER BY db.UTCCollectionDateTime DESC) d
WHERE f.SPServerID = @SPServerID
ORDER BY f.SqlInstance, f.DBName, f.FileName
GO

-- The same for the files whose path starts with a filter, such as a drive.
CREATE PROCEDURE dbo.p_GetSPSQLDatabaseFileStats_bySPServerID_FilePathFilter
    @SPServerID int, @FilePathFilter nvarchar(1024), @AsOfUTC datetime
AS
SELECT f.*, ISNULL(d.isSharePoint, 0) AS isSharePoint FROM dbo.SPSQLDatabaseFile f
JOIN (SELECT SqlInstance, DBName, FileName, MAX(UTCCollectionDateTime) AS Latest FROM dbo.SPSQLDatabaseFile
      WHERE SPServerID = @SPServerID AND UTCCollectionDateTime <= @AsOfUTC AND FilePath LIKE ISNULL(@FilePathFilter, N'') + N'%'
      GROUP BY SqlInstance, DBName, FileName) l
  ON l.SqlInstance = f.SqlInstance AND l.DBName = f.DBName AND l.FileName = f.FileName AND l.Latest = f.UTCCollectionDateTime
OUTER APPLY (SELECT TOP 1 db.isSharePoint FROM dbo.SPSQLInstanceDB db
             WHERE db.SPServerID = f.SPServerID AND db.SqlInstance = f.SqlInstance AND db.DBName = f.DBName
             ORDER BY db.UTCCollectionDateTime DESC) d
WHERE f.SPServerID = @SPServerID
ORDER BY f.FilePath, f.FileName
GO

CREATE PROCEDURE dbo.p_GetSPSQLDatabaseFileStats_bySPServerID_Instance_DB_File_OverTime
    @SPServerID int, @SqlInstance nvarchar(256), @DBName nvarchar(256), @FileName nvarchar(256)
AS
SELECT * FROM dbo.SPSQLDatabaseFile
WHERE SPServerID = @SPServerID AND SqlInstance = ISNULL(@SqlInstance, N'') AND DBName = @DBName AND FileName = @FileName
ORDER BY UTCCollectionDateTime
GO

-- A file's size and use between two times, averaged per report interval in local time (a report).
CREATE PROCEDURE dbo.p_GetSPSQLDatabaseFileStats_bySPServerID_Instance_DB_File_ForReports
    @SPServerID int, @SqlInstance nvarchar(256), @DBName nvarchar(256), @FileName nvarchar(256), @StartDate datetime,
    @EndDate datetime, @UTCOffset int, @Interval int
AS
SELECT dbo.fn_ReportBucket(UTCCollectionDateTime, @UTCOffset, @Interval) AS LocalDateTime, FileName, AVG(Size) AS Size,
       AVG(SizeUsed) AS SizeUsed, AVG(PercentUsed) AS PercentUsed, MAX(MaxSize) AS MaxSize
FROM dbo.SPSQLDatabaseFile
WHERE SPServerID = @SPServerID AND SqlInstance = ISNULL(@SqlInstance, N'') AND DBName = @DBName AND FileName = @FileName
  AND UTCCollectionDateTime BETWEEN @StartDate AND @EndDate
GROUP BY dbo.fn_ReportBucket(UTCCollectionDateTime, @UTCOffset, @Interval), FileName
ORDER BY LocalDateTime
GO

-- The files of the databases on a farm's servers, as last collected (a report).
CREATE PROCEDURE dbo.p_GetSPSQLDatabaseFileStats_byFarmID
    @SPFarmID int
AS
SELECT srv.ServerName, f.* FROM dbo.SPSQLDatabaseFile f
JOIN dbo.SPMonitoredServer srv ON srv.SPServerID = f.SPServerID
JOIN (SELECT SPServerID, SqlInstance, DBName, FileName, MAX(UTCCollectionDateTime) AS Latest FROM dbo.SPSQLDatabaseFile
      GROUP BY SPServerID, SqlInstance, DBName, FileName) l
  ON l.SPServerID = f.SPServerID AND l.SqlInstance = f.SqlInstance AND l.DBName = f.DBName AND l.FileName = f.FileName
 AND l.Latest = f.UTCCollectionDateTime
WHERE srv.SPFarmID = @SPFarmID
ORDER BY srv.ServerName, f.SqlInstance, f.DBName, f.FileName
GO
