-- Procedures: metric definitions, their groups and default settings, alert messages, thresholds
-- (default rows have server, page and farm 0) and threshold templates.

CREATE PROCEDURE dbo.p_AddSPMetricInfo
    @Metric int, @UTCLastChangeDateTime datetime = NULL, @Rank int = 0, @Category nvarchar(256) = NULL, @Name nvarchar(256) = NULL,
    @Description nvarchar(max) = NULL, @Comments nvarchar(max) = NULL, @Type int = 0, @IsWMICounter bit = 0, @CounterType int = 0,
    @WMIObjectName nvarchar(256) = NULL, @WMIObjectCounter nvarchar(256) = NULL, @WMIGatherAllInstances bit = 0,
    @WMIObjectInstance nvarchar(256) = NULL, @WMIObjectInstanceExclude nvarchar(256) = NULL, @WMIInstanceNameOverride nvarchar(256) = NULL,
    @WMIInstanceNameRegEx nvarchar(256) = NULL, @WMIInstanceNameRegExReplaceWith nvarchar(256) = NULL, @IsRegistryValue bit = 0,
    @RegistryKey nvarchar(512) = NULL, @RegistryField nvarchar(256) = NULL, @IsCalculatedValue bit = 0, @CalculationType int = 0,
    @CalculationMetric1 int = 0, @CalculationMetric2 int = 0, @CalculationMetric3 int = 0, @ApplyFilter bit = 0, @FilterType int = 0,
    @FilterValue int = 0, @IsWindowsService bit = 0, @NeverTurnOff bit = 0, @IsDynamicWMI bit = 0, @DynamicWMIFunction nvarchar(256) = NULL,
    @IsDynamicSQL bit = 0, @DynamicSQLFunction nvarchar(max) = NULL, @DynamicSQLColumn nvarchar(256) = NULL,
    @DynamicSQLRowColumn nvarchar(256) = NULL, @DynamicSQLRowValue nvarchar(256) = NULL, @DynamicSQLLevel int = 0,
    @SupportsWaitingPeriod bit = 0, @DisplayDecimalPlaces int = 0, @Url nvarchar(1024) = NULL
AS
SET @UTCLastChangeDateTime = ISNULL(@UTCLastChangeDateTime, getutcdate())
IF NOT EXISTS (SELECT 1 FROM dbo.SPMetricInfo WHERE Metric = @Metric)
    INSERT INTO dbo.SPMetricInfo (Metric) VALUES (@Metric)
UPDATE dbo.SPMetricInfo SET UTCLastChangeDateTime = @UTCLastChangeDateTime, Rank = ISNULL(@Rank, 0), Category = ISNULL(@Category, N''),
    Name = ISNULL(@Name, N''), Description = ISNULL(@Description, N''), Comments = @Comments, Type = ISNULL(@Type, 0), IsWMICounter = ISNULL(@IsWMICounter, 0),
    CounterType = ISNULL(@CounterType, 0), WMIObjectName = @WMIObjectName, WMIObjectCounter = @WMIObjectCounter,
    WMIGatherAllInstances = ISNULL(@WMIGatherAllInstances, 0), WMIObjectInstance = @WMIObjectInstance,
    WMIObjectInstanceExclude = @WMIObjectInstanceExclude, WMIInstanceNameOverride = @WMIInstanceNameOverride,
    WMIInstanceNameRegEx = @WMIInstanceNameRegEx, WMIInstanceNameRegExReplaceWith = @WMIInstanceNameRegExReplaceWith,
    IsRegistryValue = ISNULL(@IsRegistryValue, 0), RegistryKey = @RegistryKey, RegistryField = @RegistryField,
    IsCalculatedValue = ISNULL(@IsCalculatedValue, 0), CalculationType = ISNULL(@CalculationType, 0),
    CalculationMetric1 = ISNULL(@CalculationMetric1, 0), CalculationMetric2 = ISNULL(@CalculationMetric2, 0),
    CalculationMetric3 = ISNULL(@CalculationMetric3, 0), ApplyFilter = ISNULL(@ApplyFilter, 0), FilterType = ISNULL(@FilterType, 0),
    FilterValue = ISNULL(@FilterValue, 0), IsWindowsService = ISNULL(@IsWindowsService, 0), NeverTurnOff = ISNULL(@NeverTurnOff, 0),
    IsDynamicWMI = ISNULL(@IsDynamicWMI, 0), DynamicWMIFunction = @DynamicWMIFunction, IsDynamicSQL = ISNULL(@IsDynamicSQL, 0),
    DynamicSQLFunction = @DynamicSQLFunction, DynamicSQLColumn = @DynamicSQLColumn, DynamicSQLRowColumn = @DynamicSQLRowColumn,
    DynamicSQLRowValue = @DynamicSQLRowValue, DynamicSQLLevel = ISNULL(@DynamicSQLLevel, 0),
    SupportsWaitingPeriod = ISNULL(@SupportsWaitingPeriod, 0), DisplayDecimalPlaces = ISNULL(@DisplayDecimalPlaces, 0), Url = ISNULL(@Url, N'')
WHERE Metric = @Metric
SELECT Metric, UTCLastChangeDateTime FROM dbo.SPMetricInfo WHERE Metric = @Metric
GO

CREATE PROCEDURE dbo.p_UpdateSPMetricInfoComment
    @Metric int, @Comments nvarchar(max) = NULL
AS
UPDATE dbo.SPMetricInfo SET Comments = @Comments, UTCLastChangeDateTime = getutcdate() WHERE Metric = @Metric
SELECT Metric, UTCLastChangeDateTime FROM dbo.SPMetricInfo WHERE Metric = @Metric
GO

CREATE PROCEDURE dbo.p_GetSPMetricInfo
AS
SELECT * FROM dbo.SPMetricInfo ORDER BY Category, Rank, Name
GO

CREATE PROCEDURE dbo.p_GetSPMetricInfo_byGroup
    @MetricGroup int
AS
SELECT m.* FROM dbo.SPMetricInfo m
WHERE m.Metric IN (SELECT Metric FROM dbo.SPMetricGroupTie WHERE MetricGroup = @MetricGroup)
ORDER BY m.Category, m.Rank, m.Name
GO

-- The metrics of the groups a server is in.
CREATE PROCEDURE dbo.p_GetSPMetricInfo_byServer
    @SPServerID int
AS
SELECT m.* FROM dbo.SPMetricInfo m
WHERE m.Metric IN (SELECT t.Metric FROM dbo.SPMetricGroupTie t JOIN dbo.SPMetricGroupServer g ON g.MetricGroup = t.MetricGroup
                   WHERE g.SPServerID = @SPServerID)
ORDER BY m.Category, m.Rank, m.Name
GO

CREATE PROCEDURE dbo.p_AddSPMetricInfoExtension
    @Metric int, @UsedFor nvarchar(256), @WMIObjectName nvarchar(256) = NULL, @WMIObjectCounter nvarchar(256) = NULL
AS
IF EXISTS (SELECT 1 FROM dbo.SPMetricInfoExtension WHERE Metric = @Metric AND UsedFor = @UsedFor)
    UPDATE dbo.SPMetricInfoExtension SET WMIObjectName = ISNULL(@WMIObjectName, N''), WMIObjectCounter = ISNULL(@WMIObjectCounter, N'')
    WHERE Metric = @Metric AND UsedFor = @UsedFor
ELSE
    INSERT INTO dbo.SPMetricInfoExtension (Metric, UsedFor, WMIObjectName, WMIObjectCounter)
    VALUES (@Metric, @UsedFor, ISNULL(@WMIObjectName, N''), ISNULL(@WMIObjectCounter, N''))
GO

CREATE PROCEDURE dbo.p_GetSPMetricInfoExtension
    @Metric int
AS
SELECT Metric, UsedFor, WMIObjectName, WMIObjectCounter FROM dbo.SPMetricInfoExtension WHERE Metric = @Metric ORDER BY UsedFor
GO

-- Metric groups
CREATE PROCEDURE dbo.p_AddSPMetricGroup
    @MetricGroup int, @Priority int = 0, @Name nvarchar(256) = NULL, @Description nvarchar(1024) = NULL, @Help nvarchar(max) = NULL
AS
IF EXISTS (SELECT 1 FROM dbo.SPMetricGroup WHERE MetricGroup = @MetricGroup)
    UPDATE dbo.SPMetricGroup SET Priority = ISNULL(@Priority, 0), Name = ISNULL(@Name, N''), Description = ISNULL(@Description, N''), Help = @Help
    WHERE MetricGroup = @MetricGroup
ELSE
    INSERT INTO dbo.SPMetricGroup (MetricGroup, Priority, Name, Description, Help)
    VALUES (@MetricGroup, ISNULL(@Priority, 0), ISNULL(@Name, N''), @Description, @Help)
SELECT * FROM dbo.SPMetricGroup WHERE MetricGroup = @MetricGroup
GO

CREATE PROCEDURE dbo.p_GetSPMetricGroup
AS
SELECT * FROM dbo.SPMetricGroup ORDER BY Priority, Name
GO

CREATE PROCEDURE dbo.p_AddSPMetricGroupTie
    @Metric int, @MetricGroup int
AS
IF NOT EXISTS (SELECT 1 FROM dbo.SPMetricGroupTie WHERE Metric = @Metric AND MetricGroup = @MetricGroup)
    INSERT INTO dbo.SPMetricGroupTie (Metric, MetricGroup) VALUES (@Metric, @MetricGroup)
GO

CREATE PROCEDURE dbo.p_AddSPMetricGroupServer
    @SPServerID int, @MetricGroup int
AS
IF NOT EXISTS (SELECT 1 FROM dbo.SPMetricGroupServer WHERE SPServerID = @SPServerID AND MetricGroup = @MetricGroup)
    INSERT INTO dbo.SPMetricGroupServer (SPServerID, MetricGroup) VALUES (@SPServerID, @MetricGroup)
GO

-- Default alerting settings per metric; _NoUpdate keeps what is there.
CREATE PROCEDURE dbo.p_AddSPMetricMetaData
    @Metric int, @UTCLastChangeDateTime datetime = NULL, @MinValue int = 0, @MaxValue int = 0, @DefaultWarningValue int = 0,
    @DefaultCriticalValue int = 0, @DoNotifications bit = 0, @DefaultMessageID int = 0, @AlertEnabledDefault bit = 0,
    @WarningEnabled bit = 0, @CriticalEnabled bit = 0, @ThresholdIsUpperLimit bit = 1, @DelayMinutes int = 0
AS
IF NOT EXISTS (SELECT 1 FROM dbo.SPMetricMetaData WHERE Metric = @Metric)
    INSERT INTO dbo.SPMetricMetaData (Metric) VALUES (@Metric)
UPDATE dbo.SPMetricMetaData SET UTCLastChangeDateTime = ISNULL(@UTCLastChangeDateTime, getutcdate()), MinValue = ISNULL(@MinValue, 0),
    MaxValue = ISNULL(@MaxValue, 0), DefaultWarningValue = ISNULL(@DefaultWarningValue, 0), DefaultCriticalValue = ISNULL(@DefaultCriticalValue, 0),
    DoNotifications = ISNULL(@DoNotifications, 0), DefaultMessageID = ISNULL(@DefaultMessageID, 0),
    AlertEnabledDefault = ISNULL(@AlertEnabledDefault, 0), WarningEnabled = ISNULL(@WarningEnabled, 0),
    CriticalEnabled = ISNULL(@CriticalEnabled, 0), ThresholdIsUpperLimit = ISNULL(@ThresholdIsUpperLimit, 1), DelayMinutes = ISNULL(@DelayMinutes, 0)
WHERE Metric = @Metric
SELECT Metric, UTCLastChangeDateTime FROM dbo.SPMetricMetaData WHERE Metric = @Metric
GO

CREATE PROCEDURE dbo.p_AddSPMetricMetaData_NoUpdate
    @Metric int, @UTCLastChangeDateTime datetime = NULL, @MinValue int = 0, @MaxValue int = 0, @DefaultWarningValue int = 0,
    @DefaultCriticalValue int = 0, @DoNotifications bit = 0, @DefaultMessageID int = 0, @AlertEnabledDefault bit = 0,
    @WarningEnabled bit = 0, @CriticalEnabled bit = 0, @ThresholdIsUpperLimit bit = 1, @DelayMinutes int = 0
AS
IF NOT EXISTS (SELECT 1 FROM dbo.SPMetricMetaData WHERE Metric = @Metric)
    EXEC dbo.p_AddSPMetricMetaData @Metric, @UTCLastChangeDateTime, @MinValue, @MaxValue, @DefaultWarningValue, @DefaultCriticalValue,
        @DoNotifications, @DefaultMessageID, @AlertEnabledDefault, @WarningEnabled, @CriticalEnabled, @ThresholdIsUpperLimit, @DelayMinutes
ELSE
    SELECT Metric, UTCLastChangeDateTime FROM dbo.SPMetricMetaData WHERE Metric = @Metric
GO

CREATE PROCEDURE dbo.p_GetSPMetricMetaData
AS
SELECT * FROM dbo.SPMetricMetaData ORDER BY Metric
GO

CREATE PROCEDURE dbo.p_GetSPMetricMetaData_byMetric
    @Metric int
AS
SELECT * FROM dbo.SPMetricMetaData WHERE Metric = @Metric
GO

-- Alert message templates per metric
CREATE PROCEDURE dbo.p_AddSPMetricMetaDataMessage
    @Metric int, @MessageID int, @EventID int = 0, @HeaderTemplate nvarchar(max) = NULL, @BodyTemplate nvarchar(max) = NULL,
    @TodoTemplate nvarchar(max) = NULL
AS
IF EXISTS (SELECT 1 FROM dbo.SPMetricMetaDataMessage WHERE Metric = @Metric AND MessageID = @MessageID)
    UPDATE dbo.SPMetricMetaDataMessage SET EventID = ISNULL(@EventID, 0), HeaderTemplate = ISNULL(@HeaderTemplate, N''),
        BodyTemplate = ISNULL(@BodyTemplate, N''), TodoTemplate = ISNULL(@TodoTemplate, N'')
    WHERE Metric = @Metric AND MessageID = @MessageID
ELSE
    INSERT INTO dbo.SPMetricMetaDataMessage (Metric, MessageID, EventID, HeaderTemplate, BodyTemplate, TodoTemplate)
    VALUES (@Metric, @MessageID, ISNULL(@EventID, 0), ISNULL(@HeaderTemplate, N''), ISNULL(@BodyTemplate, N''), ISNULL(@TodoTemplate, N''))
SELECT Metric, MessageID FROM dbo.SPMetricMetaDataMessage WHERE Metric = @Metric AND MessageID = @MessageID
GO

CREATE PROCEDURE dbo.p_GetSPMetricMetaDataMessages
AS
SELECT * FROM dbo.SPMetricMetaDataMessage ORDER BY Metric, MessageID
GO

CREATE PROCEDURE dbo.p_GetSPMetricMetaDataMessages_byMetric
    @Metric int
AS
SELECT * FROM dbo.SPMetricMetaDataMessage WHERE Metric = @Metric ORDER BY MessageID
GO

-- Thresholds; _NoUpdate keeps what is there.
CREATE PROCEDURE dbo.p_AddSPMetricThreshold
    @Metric int, @SPServerID int = 0, @SPMonitoredPageID int = 0, @SPFarmID int = 0, @Enabled bit = 0, @WarningThreshold int = 0,
    @CriticalThreshold int = 0, @DoEventLog bit = 0, @DoEmail bit = 0, @WarningDoEventLog bit = 0, @WarningDoEmail bit = 0,
    @WarningEnabled bit = 0, @CriticalEnabled bit = 0, @DoNotCollect bit = 0, @ThresholdIsUpperLimit bit = 1, @DelayMinutes int = 0
AS
SELECT @SPServerID = ISNULL(@SPServerID, 0), @SPMonitoredPageID = ISNULL(@SPMonitoredPageID, 0), @SPFarmID = ISNULL(@SPFarmID, 0)
IF NOT EXISTS (SELECT 1 FROM dbo.SPMetricThreshold
               WHERE Metric = @Metric AND SPServerID = @SPServerID AND SPMonitoredPageID = @SPMonitoredPageID AND SPFarmID = @SPFarmID)
    INSERT INTO dbo.SPMetricThreshold (Metric, SPServerID, SPMonitoredPageID, SPFarmID) VALUES (@Metric, @SPServerID, @SPMonitoredPageID, @SPFarmID)
UPDATE dbo.SPMetricThreshold SET Enabled = ISNULL(@Enabled, 0), WarningThreshold = ISNULL(@WarningThreshold, 0),
    CriticalThreshold = ISNULL(@CriticalThreshold, 0), DoEventLog = ISNULL(@DoEventLog, 0), DoEmail = ISNULL(@DoEmail, 0),
    WarningDoEventLog = ISNULL(@WarningDoEventLog, 0), WarningDoEmail = ISNULL(@WarningDoEmail, 0), WarningEnabled = ISNULL(@WarningEnabled, 0),
    CriticalEnabled = ISNULL(@CriticalEnabled, 0), DoNotCollect = ISNULL(@DoNotCollect, 0),
    ThresholdIsUpperLimit = ISNULL(@ThresholdIsUpperLimit, 1), DelayMinutes = ISNULL(@DelayMinutes, 0)
WHERE Metric = @Metric AND SPServerID = @SPServerID AND SPMonitoredPageID = @SPMonitoredPageID AND SPFarmID = @SPFarmID
SELECT Metric, SPServerID, SPMonitoredPageID, SPFarmID FROM dbo.SPMetricThreshold
WHERE Metric = @Metric AND SPServerID = @SPServerID AND SPMonitoredPageID = @SPMonitoredPageID AND SPFarmID = @SPFarmID
GO

CREATE PROCEDURE dbo.p_AddSPMetricThreshold_NoUpdate
    @Metric int, @SPServerID int = 0, @SPMonitoredPageID int = 0, @SPFarmID int = 0, @Enabled bit = 0, @WarningThreshold int = 0,
    @CriticalThreshold int = 0, @DoEventLog bit = 0, @DoEmail bit = 0, @WarningDoEventLog bit = 0, @WarningDoEmail bit = 0,
    @WarningEnabled bit = 0, @CriticalEnabled bit = 0, @DoNotCollect bit = 0, @ThresholdIsUpperLimit bit = 1, @DelayMinutes int = 0
AS
IF NOT EXISTS (SELECT 1 FROM dbo.SPMetricThreshold WHERE Metric = @Metric AND SPServerID = ISNULL(@SPServerID, 0)
               AND SPMonitoredPageID = ISNULL(@SPMonitoredPageID, 0) AND SPFarmID = ISNULL(@SPFarmID, 0))
    EXEC dbo.p_AddSPMetricThreshold @Metric, @SPServerID, @SPMonitoredPageID, @SPFarmID, @Enabled, @WarningThreshold, @CriticalThreshold,
        @DoEventLog, @DoEmail, @WarningDoEventLog, @WarningDoEmail, @WarningEnabled, @CriticalEnabled, @DoNotCollect,
        @ThresholdIsUpperLimit, @DelayMinutes
ELSE
    SELECT Metric, SPServerID, SPMonitoredPageID, SPFarmID FROM dbo.SPMetricThreshold
    WHERE Metric = @Metric AND SPServerID = ISNULL(@SPServerID, 0) AND SPMonitoredPageID = ISNULL(@SPMonitoredPageID, 0)
      AND SPFarmID = ISNULL(@SPFarmID, 0)
GO

-- Copies a threshold's settings to the metric's thresholds of every page, server or farm.
CREATE PROCEDURE dbo.p_UpdateSPMetricThreshold_AllPagesForMetric
    @Metric int, @Enabled bit, @WarningThreshold int, @CriticalThreshold int, @DoEventLog bit, @DoEmail bit, @WarningDoEventLog bit,
    @WarningDoEmail bit, @WarningEnabled bit, @CriticalEnabled bit, @DoNotCollect bit, @ThresholdIsUpperLimit bit, @DelayMinutes int
AS
UPDATE dbo.SPMetricThreshold SET Enabled = @Enabled, WarningThreshold = @WarningThreshold, CriticalThreshold = @CriticalThreshold,
    DoEventLog = @DoEventLog, DoEmail = @DoEmail, WarningDoEventLog = @WarningDoEventLog, WarningDoEmail = @WarningDoEmail,
    WarningEnabled = @WarningEnabled, CriticalEnabled = @CriticalEnabled, DoNotCollect = @DoNotCollect,
    ThresholdIsUpperLimit = @ThresholdIsUpperLimit, DelayMinutes = @DelayMinutes
WHERE Metric = @Metric AND SPMonitoredPageID > 0
GO

CREATE PROCEDURE dbo.p_UpdateSPMetricThreshold_AllServersForMetric
    @Metric int, @Enabled bit, @WarningThreshold int, @CriticalThreshold int, @DoEventLog bit, @DoEmail bit, @WarningDoEventLog bit,
    @WarningDoEmail bit, @WarningEnabled bit, @CriticalEnabled bit, @DoNotCollect bit, @ThresholdIsUpperLimit bit, @DelayMinutes int
AS
UPDATE dbo.SPMetricThreshold SET Enabled = @Enabled, WarningThreshold = @WarningThreshold, CriticalThreshold = @CriticalThreshold,
    DoEventLog = @DoEventLog, DoEmail = @DoEmail, WarningDoEventLog = @WarningDoEventLog, WarningDoEmail = @WarningDoEmail,
    WarningEnabled = @WarningEnabled, CriticalEnabled = @CriticalEnabled, DoNotCollect = @DoNotCollect,
    ThresholdIsUpperLimit = @ThresholdIsUpperLimit, DelayMinutes = @DelayMinutes
WHERE Metric = @Metric AND SPServerID > 0
GO

CREATE PROCEDURE dbo.p_UpdateSPMetricThreshold_AllFarmsForMetric
    @Metric int, @Enabled bit, @WarningThreshold int, @CriticalThreshold int, @DoEventLog bit, @DoEmail bit, @WarningDoEventLog bit,
    @WarningDoEmail bit, @WarningEnabled bit, @CriticalEnabled bit, @DoNotCollect bit, @ThresholdIsUpperLimit bit, @DelayMinutes int
AS
UPDATE dbo.SPMetricThreshold SET Enabled = @Enabled, WarningThreshold = @WarningThreshold, CriticalThreshold = @CriticalThreshold,
    DoEventLog = @DoEventLog, DoEmail = @DoEmail, WarningDoEventLog = @WarningDoEventLog, WarningDoEmail = @WarningDoEmail,
    WarningEnabled = @WarningEnabled, CriticalEnabled = @CriticalEnabled, DoNotCollect = @DoNotCollect,
    ThresholdIsUpperLimit = @ThresholdIsUpperLimit, DelayMinutes = @DelayMinutes
WHERE Metric = @Metric AND SPFarmID > 0
GO

-- Sets the event-log and e-mail flags (warning and critical alike) of every threshold: of the
-- component metrics (group 3, CoreGlobals.Metric_Group_PageDetails), of the other page metrics
-- (groups 2 and 4) and of all the others, the servers' and farms'.
CREATE PROCEDURE dbo.p_UpdateSPMetricThreshold_EmailFlags
    @ServerDoEventLog bit, @ServerDoEMail bit, @PageDoEventLog bit, @PageDoEMail bit, @ComponentDoEventLog bit, @ComponentDoEMail bit
AS
UPDATE t SET
    DoEventLog = CASE k.Kind WHEN 3 THEN @ComponentDoEventLog WHEN 2 THEN @PageDoEventLog ELSE @ServerDoEventLog END,
    WarningDoEventLog = CASE k.Kind WHEN 3 THEN @ComponentDoEventLog WHEN 2 THEN @PageDoEventLog ELSE @ServerDoEventLog END,
    DoEmail = CASE k.Kind WHEN 3 THEN @ComponentDoEMail WHEN 2 THEN @PageDoEMail ELSE @ServerDoEMail END,
    WarningDoEmail = CASE k.Kind WHEN 3 THEN @ComponentDoEMail WHEN 2 THEN @PageDoEMail ELSE @ServerDoEMail END
FROM dbo.SPMetricThreshold t
CROSS APPLY (SELECT CASE WHEN EXISTS (SELECT 1 FROM dbo.SPMetricGroupTie g WHERE g.Metric = t.Metric AND g.MetricGroup = 3) THEN 3
                         WHEN EXISTS (SELECT 1 FROM dbo.SPMetricGroupTie g WHERE g.Metric = t.Metric AND g.MetricGroup IN (2, 4)) THEN 2
                         ELSE 1 END AS Kind) k
GO

CREATE PROCEDURE dbo.p_GetSPMetricThresholds
AS
SELECT * FROM dbo.SPMetricThreshold ORDER BY Metric, SPFarmID, SPServerID, SPMonitoredPageID
GO

-- One threshold per metric: its default where there is one, else its first.
CREATE PROCEDURE dbo.p_GetSPMetricThreshold_RepresentativeSample
AS
SELECT t.* FROM (SELECT *, ROW_NUMBER() OVER (PARTITION BY Metric ORDER BY SPServerID + SPMonitoredPageID + SPFarmID, SPFarmID,
                                                                      SPServerID, SPMonitoredPageID) AS Pick
                 FROM dbo.SPMetricThreshold) t
WHERE t.Pick = 1
ORDER BY t.Metric
GO

CREATE PROCEDURE dbo.p_GetSPMetricThreshold_byServer
    @SPServerID int
AS
SELECT * FROM dbo.SPMetricThreshold WHERE SPServerID = @SPServerID ORDER BY Metric
GO

CREATE PROCEDURE dbo.p_GetSPMetricThreshold_byServerMetric
    @SPServerID int, @Metric int
AS
SELECT * FROM dbo.SPMetricThreshold WHERE SPServerID = @SPServerID AND Metric = @Metric
GO

CREATE PROCEDURE dbo.p_GetSPMetricThreshold_byPage
    @SPMonitoredPageID int
AS
SELECT * FROM dbo.SPMetricThreshold WHERE SPMonitoredPageID = @SPMonitoredPageID ORDER BY Metric
GO

CREATE PROCEDURE dbo.p_GetSPMetricThreshold_byPageMetric
    @SPMonitoredPageID int, @Metric int
AS
SELECT * FROM dbo.SPMetricThreshold WHERE SPMonitoredPageID = @SPMonitoredPageID AND Metric = @Metric
GO

CREATE PROCEDURE dbo.p_GetSPMetricThreshold_byFarm
    @SPFarmID int
AS
SELECT * FROM dbo.SPMetricThreshold WHERE SPFarmID = @SPFarmID ORDER BY Metric
GO

CREATE PROCEDURE dbo.p_GetSPMetricThreshold_byFarmMetric
    @SPFarmID int, @Metric int
AS
SELECT * FROM dbo.SPMetricThreshold WHERE SPFarmID = @SPFarmID AND Metric = @Metric
GO

CREATE PROCEDURE dbo.p_GetSPMetricThreshold_byPK
    @SPServerID int, @Metric int, @SPMonitoredPageID int, @SPFarmID int
AS
SELECT * FROM dbo.SPMetricThreshold
WHERE SPServerID = @SPServerID AND Metric = @Metric AND SPMonitoredPageID = @SPMonitoredPageID AND SPFarmID = @SPFarmID
GO

-- Threshold templates
CREATE PROCEDURE dbo.p_AddSPMetricTemplate
    @TemplateID int = 0, @Name nvarchar(256)
AS
IF NOT EXISTS (SELECT 1 FROM dbo.SPMetricTemplate WHERE TemplateID = @TemplateID)
    SELECT @TemplateID = TemplateID FROM dbo.SPMetricTemplate WHERE Name = @Name
IF EXISTS (SELECT 1 FROM dbo.SPMetricTemplate WHERE TemplateID = @TemplateID)
    UPDATE dbo.SPMetricTemplate SET Name = @Name WHERE TemplateID = @TemplateID
ELSE
BEGIN
    INSERT INTO dbo.SPMetricTemplate (Name) VALUES (@Name)
    SET @TemplateID = SCOPE_IDENTITY()
END
SELECT TemplateID, Name FROM dbo.SPMetricTemplate WHERE TemplateID = @TemplateID
GO

CREATE PROCEDURE dbo.p_DeleteSPMetricTemplate
    @TemplateID int
AS
DELETE FROM dbo.SPMetricTemplateThreshold WHERE TemplateID = @TemplateID
DELETE FROM dbo.SPMetricTemplate WHERE TemplateID = @TemplateID
GO

CREATE PROCEDURE dbo.p_GetSPMetricTemplates
AS
SELECT TemplateID, Name FROM dbo.SPMetricTemplate ORDER BY Name
GO

CREATE PROCEDURE dbo.p_GetSPMetricTemplate_byName
    @Name nvarchar(256)
AS
SELECT TemplateID, Name FROM dbo.SPMetricTemplate WHERE Name = @Name
GO

CREATE PROCEDURE dbo.p_AddSPMetricTemplateThreshold
    @TemplateID int, @Metric int, @Enabled bit = 0, @WarningThreshold int = 0, @CriticalThreshold int = 0, @WarningEnabled bit = 0,
    @CriticalEnabled bit = 0, @DelayMinutes int = 0
AS
IF EXISTS (SELECT 1 FROM dbo.SPMetricTemplateThreshold WHERE TemplateID = @TemplateID AND Metric = @Metric)
    UPDATE dbo.SPMetricTemplateThreshold SET Enabled = ISNULL(@Enabled, 0), WarningThreshold = ISNULL(@WarningThreshold, 0),
        CriticalThreshold = ISNULL(@CriticalThreshold, 0), WarningEnabled = ISNULL(@WarningEnabled, 0),
        CriticalEnabled = ISNULL(@CriticalEnabled, 0), DelayMinutes = ISNULL(@DelayMinutes, 0)
    WHERE TemplateID = @TemplateID AND Metric = @Metric
ELSE
    INSERT INTO dbo.SPMetricTemplateThreshold (TemplateID, Metric, Enabled, WarningThreshold, CriticalThreshold, WarningEnabled,
        CriticalEnabled, DelayMinutes)
    VALUES (@TemplateID, @Metric, ISNULL(@Enabled, 0), ISNULL(@WarningThreshold, 0), ISNULL(@CriticalThreshold, 0),
        ISNULL(@WarningEnabled, 0), ISNULL(@CriticalEnabled, 0), ISNULL(@DelayMinutes, 0))
SELECT TemplateID, Metric FROM dbo.SPMetricTemplateThreshold WHERE TemplateID = @TemplateID AND Metric = @Metric
GO

CREATE PROCEDURE dbo.p_DeleteSPMetricTemplateThreshold
    @TemplateID int, @Metric int
AS
DELETE FROM dbo.SPMetricTemplateThreshold WHERE TemplateID = @TemplateID AND Metric = @Metric
GO

CREATE PROCEDURE dbo.p_GetSPMetricTemplateThresholds
    @TemplateID int
AS
SELECT * FROM dbo.SPMetricTemplateThreshold WHERE TemplateID = @TemplateID ORDER BY Metric
GO
