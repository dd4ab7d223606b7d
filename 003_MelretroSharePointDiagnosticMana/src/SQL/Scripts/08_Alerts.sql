-- Procedures: alerts and the responses that notify about them. An alerting object is a server,
-- page, farm, web application, site collection, site or list with a metric and instance; its
-- latest alert tells its state, and only warnings and criticals stay Active. Severity and
-- StateEvent follow CoreGlobals.MonitoredStateFlags and StateEvent (dbo.fn_StateEvent).

CREATE PROCEDURE dbo.p_AddSPAlert
    @AlertID int = 0, @UTCOccurrenceDateTime datetime = NULL, @SPServerID int = 0, @Metric int = 0, @Instance nvarchar(256) = N'',
    @SPMonitoredPageID int = 0, @Active bit = 1, @Severity int = 1, @StateEvent int = 0, @Value float = 0, @Heading nvarchar(1024) = NULL,
    @Message nvarchar(4000) = NULL, @SPFarmID int = 0, @WebAppID nvarchar(64) = N'', @SCID int = 0, @SPSiteID int = 0, @SPListID int = 0,
    @ScriptRequested bit = 0, @ScriptFound bit = 0, @ScriptName nvarchar(512) = NULL, @ScriptLaunchError nvarchar(4000) = NULL,
    @EventLogWritten bit = 0, @EMailSent bit = 0, @EMailSentTo nvarchar(2048) = NULL
AS
INSERT INTO dbo.SPAlert (UTCOccurrenceDateTime, SPServerID, Metric, Instance, SPMonitoredPageID, Active, Severity, StateEvent, Value,
    Heading, Message, SPFarmID, WebAppID, SCID, SPSiteID, SPListID, ScriptRequested, ScriptFound, ScriptName, ScriptLaunchError,
    EventLogWritten, EMailSent, EMailSentTo)
VALUES (ISNULL(@UTCOccurrenceDateTime, getutcdate()), ISNULL(@SPServerID, 0), ISNULL(@Metric, 0), ISNULL(@Instance, N''),
    ISNULL(@SPMonitoredPageID, 0), ISNULL(@Active, 1), ISNULL(@Severity, 1), ISNULL(@StateEvent, 0), ISNULL(@Value, 0), ISNULL(@Heading, N''),
    ISNULL(LEFT(@Message, 4000), N''), ISNULL(@SPFarmID, 0), ISNULL(@WebAppID, N''), ISNULL(@SCID, 0), ISNULL(@SPSiteID, 0), ISNULL(@SPListID, 0),
    ISNULL(@ScriptRequested, 0), ISNULL(@ScriptFound, 0), @ScriptName, @ScriptLaunchError, ISNULL(@EventLogWritten, 0),
    ISNULL(@EMailSent, 0), @EMailSentTo)
SELECT CAST(SCOPE_IDENTITY() AS int) AS AlertID
GO

-- Records a new state of an alerting object: the state event comes from its previous alert,
-- whose activity ends; the new alert is active when it is a warning or critical.
CREATE PROCEDURE dbo.p_AddSPAlert_autoCalcStateEvent
    @AlertID int = 0, @UTCOccurrenceDateTime datetime = NULL, @SPServerID int = 0, @Metric int = 0, @Instance nvarchar(256) = N'',
    @SPMonitoredPageID int = 0, @Active bit = 1, @Severity int = 1, @StateEvent int = 0, @Value float = 0, @Heading nvarchar(1024) = NULL,
    @Message nvarchar(4000) = NULL, @SPFarmID int = 0, @WebAppID nvarchar(64) = N'', @SCID int = 0, @SPSiteID int = 0, @SPListID int = 0,
    @ScriptRequested bit = 0, @ScriptFound bit = 0, @ScriptName nvarchar(512) = NULL, @ScriptLaunchError nvarchar(4000) = NULL,
    @EventLogWritten bit = 0, @EMailSent bit = 0, @EMailSentTo nvarchar(2048) = NULL
AS
DECLARE @Previous int
DECLARE @New TABLE (AlertID int)
SELECT @SPServerID = ISNULL(@SPServerID, 0), @Metric = ISNULL(@Metric, 0), @Instance = ISNULL(@Instance, N''),
       @SPMonitoredPageID = ISNULL(@SPMonitoredPageID, 0), @SPFarmID = ISNULL(@SPFarmID, 0), @WebAppID = ISNULL(@WebAppID, N''),
       @SCID = ISNULL(@SCID, 0), @SPSiteID = ISNULL(@SPSiteID, 0), @SPListID = ISNULL(@SPListID, 0), @Severity = ISNULL(@Severity, 1)
SELECT TOP 1 @Previous = Severity FROM dbo.SPAlert
WHERE SPServerID = @SPServerID AND Metric = @Metric AND Instance = @Instance AND SPMonitoredPageID = @SPMonitoredPageID
  AND SPFarmID = @SPFarmID AND WebAppID = @WebAppID AND SCID = @SCID AND SPSiteID = @SPSiteID AND SPListID = @SPListID
ORDER BY UTCOccurrenceDateTime DESC, AlertID DESC
UPDATE dbo.SPAlert SET Active = 0
WHERE Active = 1 AND SPServerID = @SPServerID AND Metric = @Metric AND Instance = @Instance AND SPMonitoredPageID = @SPMonitoredPageID
  AND SPFarmID = @SPFarmID AND WebAppID = @WebAppID AND SCID = @SCID AND SPSiteID = @SPSiteID AND SPListID = @SPListID
SET @StateEvent = dbo.fn_StateEvent(@Previous, @Severity)
SET @Active = CASE WHEN @Severity IN (2, 4) THEN 1 ELSE 0 END
INSERT INTO dbo.SPAlert (UTCOccurrenceDateTime, SPServerID, Metric, Instance, SPMonitoredPageID, Active, Severity, StateEvent, Value,
    Heading, Message, SPFarmID, WebAppID, SCID, SPSiteID, SPListID, ScriptRequested, ScriptFound, ScriptName, ScriptLaunchError,
    EventLogWritten, EMailSent, EMailSentTo)
OUTPUT inserted.AlertID INTO @New
VALUES (ISNULL(@UTCOccurrenceDateTime, getutcdate()), @SPServerID, @Metric, @Instance, @SPMonitoredPageID, @Active, @Severity,
    @StateEvent, ISNULL(@Value, 0), ISNULL(@Heading, N''), ISNULL(LEFT(@Message, 4000), N''), @SPFarmID, @WebAppID, @SCID, @SPSiteID, @SPListID,
    ISNULL(@ScriptRequested, 0), ISNULL(@ScriptFound, 0), @ScriptName, @ScriptLaunchError, ISNULL(@EventLogWritten, 0),
    ISNULL(@EMailSent, 0), @EMailSentTo)
SELECT a.AlertID, a.StateEvent, a.Active FROM dbo.SPAlert a JOIN @New n ON n.AlertID = a.AlertID
GO

-- The object is OK again: recorded (and returned) only when its latest alert was not OK; else
-- the row returned tells that nothing was recorded (StateEvent NOT_APPLICABLE, 255).
CREATE PROCEDURE dbo.p_AddSPAlert_returnToOK
    @AlertID int = 0, @UTCOccurrenceDateTime datetime = NULL, @SPServerID int = 0, @Metric int = 0, @Instance nvarchar(256) = N'',
    @SPMonitoredPageID int = 0, @Active bit = 0, @Severity int = 1, @StateEvent int = 0, @Value float = 0, @Heading nvarchar(1024) = NULL,
    @Message nvarchar(4000) = NULL, @SPFarmID int = 0, @WebAppID nvarchar(64) = N'', @SCID int = 0, @SPSiteID int = 0, @SPListID int = 0,
    @ScriptRequested bit = 0, @ScriptFound bit = 0, @ScriptName nvarchar(512) = NULL, @ScriptLaunchError nvarchar(4000) = NULL,
    @EventLogWritten bit = 0, @EMailSent bit = 0, @EMailSentTo nvarchar(2048) = NULL
AS
IF EXISTS (SELECT 1 FROM (SELECT TOP 1 Severity FROM dbo.SPAlert
                          WHERE SPServerID = ISNULL(@SPServerID, 0) AND Metric = ISNULL(@Metric, 0) AND Instance = ISNULL(@Instance, N'')
                            AND SPMonitoredPageID = ISNULL(@SPMonitoredPageID, 0) AND SPFarmID = ISNULL(@SPFarmID, 0)
                            AND WebAppID = ISNULL(@WebAppID, N'') AND SCID = ISNULL(@SCID, 0) AND SPSiteID = ISNULL(@SPSiteID, 0)
                            AND SPListID = ISNULL(@SPListID, 0)
                          ORDER BY UTCOccurrenceDateTime DESC, AlertID DESC) latest
           WHERE latest.Severity <> 1)
    EXEC dbo.p_AddSPAlert_autoCalcStateEvent @AlertID, @UTCOccurrenceDateTime, @SPServerID, @Metric, @Instance, @SPMonitoredPageID, 0, 1,
        @StateEvent, @Value, @Heading, @Message, @SPFarmID, @WebAppID, @SCID, @SPSiteID, @SPListID, @ScriptRequested, @ScriptFound,
        @ScriptName, @ScriptLaunchError, @EventLogWritten, @EMailSent, @EMailSentTo
ELSE
    SELECT 0 AS AlertID, 255 AS StateEvent, CAST(0 AS bit) AS Active
GO

-- Monitoring of the object was turned off: recorded when its latest alert is not Disabled yet.
CREATE PROCEDURE dbo.p_AddSPAlert_setDisabled
    @AlertID int = 0, @UTCOccurrenceDateTime datetime = NULL, @SPServerID int = 0, @Metric int = 0, @Instance nvarchar(256) = N'',
    @SPMonitoredPageID int = 0, @Active bit = 0, @Severity int = 8, @StateEvent int = 0, @Value float = 0, @Heading nvarchar(1024) = NULL,
    @Message nvarchar(4000) = NULL, @SPFarmID int = 0, @WebAppID nvarchar(64) = N'', @SCID int = 0, @SPSiteID int = 0, @SPListID int = 0,
    @ScriptRequested bit = 0, @ScriptFound bit = 0, @ScriptName nvarchar(512) = NULL, @ScriptLaunchError nvarchar(4000) = NULL,
    @EventLogWritten bit = 0, @EMailSent bit = 0, @EMailSentTo nvarchar(2048) = NULL
AS
IF NOT EXISTS (SELECT 1 FROM (SELECT TOP 1 Severity FROM dbo.SPAlert
                              WHERE SPServerID = ISNULL(@SPServerID, 0) AND Metric = ISNULL(@Metric, 0) AND Instance = ISNULL(@Instance, N'')
                                AND SPMonitoredPageID = ISNULL(@SPMonitoredPageID, 0) AND SPFarmID = ISNULL(@SPFarmID, 0)
                                AND WebAppID = ISNULL(@WebAppID, N'') AND SCID = ISNULL(@SCID, 0) AND SPSiteID = ISNULL(@SPSiteID, 0)
                                AND SPListID = ISNULL(@SPListID, 0)
                              ORDER BY UTCOccurrenceDateTime DESC, AlertID DESC) latest
               WHERE latest.Severity = 8)
    EXEC dbo.p_AddSPAlert_autoCalcStateEvent @AlertID, @UTCOccurrenceDateTime, @SPServerID, @Metric, @Instance, @SPMonitoredPageID, 0, 8,
        @StateEvent, @Value, @Heading, @Message, @SPFarmID, @WebAppID, @SCID, @SPSiteID, @SPListID, @ScriptRequested, @ScriptFound,
        @ScriptName, @ScriptLaunchError, @EventLogWritten, @EMailSent, @EMailSentTo
GO

-- Clearing ends the activity of alerts; disabling also records, per alerting object in scope
-- that is not disabled yet, that its monitoring was turned off at a time.
CREATE PROCEDURE dbo.p_ClearAlert
    @AlertID int
AS
UPDATE dbo.SPAlert SET Active = 0 WHERE AlertID = @AlertID
GO

CREATE PROCEDURE dbo.p_ClearSPMonitoredFarmAlerts
    @SPFarmID int
AS
UPDATE dbo.SPAlert SET Active = 0
WHERE Active = 1 AND (SPFarmID = @SPFarmID OR SPServerID IN (SELECT SPServerID FROM dbo.SPMonitoredServer WHERE SPFarmID = @SPFarmID))
GO

CREATE PROCEDURE dbo.p_ClearSPWebAppAlerts
    @WebAppID nvarchar(64)
AS
UPDATE dbo.SPAlert SET Active = 0 WHERE Active = 1 AND WebAppID = @WebAppID
GO

CREATE PROCEDURE dbo.p_ClearSPContentDBAlerts
    @DBName nvarchar(256), @WebAppID nvarchar(64)
AS
UPDATE dbo.SPAlert SET Active = 0 WHERE Active = 1 AND WebAppID = @WebAppID AND Instance = @DBName
GO

CREATE PROCEDURE dbo.p_ClearSPSiteCollectionAlerts
    @SCID int
AS
UPDATE dbo.SPAlert SET Active = 0 WHERE Active = 1 AND SCID = @SCID
GO

CREATE PROCEDURE dbo.p_ClearSPSiteAlerts
    @SPSiteID int
AS
UPDATE dbo.SPAlert SET Active = 0 WHERE Active = 1 AND SPSiteID = @SPSiteID
GO

CREATE PROCEDURE dbo.p_ClearSPListAlerts
    @SPListID int
AS
UPDATE dbo.SPAlert SET Active = 0 WHERE Active = 1 AND SPListID = @SPListID
GO

CREATE PROCEDURE dbo.p_DisableSPMonitoredFarmAlerts
    @SPFarmID int, @UTCOccurrenceDateTime datetime
AS
INSERT INTO dbo.SPAlert (UTCOccurrenceDateTime, SPServerID, Metric, Instance, SPMonitoredPageID, Active, Severity, StateEvent, Value,
    Heading, Message, SPFarmID, WebAppID, SCID, SPSiteID, SPListID)
SELECT @UTCOccurrenceDateTime, a.SPServerID, a.Metric, a.Instance, a.SPMonitoredPageID, 0, 8, dbo.fn_StateEvent(a.Severity, 8), 0,
       a.Heading, N'Monitoring was disabled.', a.SPFarmID, a.WebAppID, a.SCID, a.SPSiteID, a.SPListID
FROM dbo.fn_SPAlertsAsOf(@UTCOccurrenceDateTime) a
WHERE a.AlertFarmID = @SPFarmID OR a.SPFarmID = @SPFarmID
EXEC dbo.p_ClearSPMonitoredFarmAlerts @SPFarmID
GO

CREATE PROCEDURE dbo.p_DisableSPWebAppAlerts
    @WebAppID nvarchar(64), @UTCOccurrenceDateTime datetime
AS
INSERT INTO dbo.SPAlert (UTCOccurrenceDateTime, SPServerID, Metric, Instance, SPMonitoredPageID, Active, Severity, StateEvent, Value,
    Heading, Message, SPFarmID, WebAppID, SCID, SPSiteID, SPListID)
SELECT @UTCOccurrenceDateTime, a.SPServerID, a.Metric, a.Instance, a.SPMonitoredPageID, 0, 8, dbo.fn_StateEvent(a.Severity, 8), 0,
       a.Heading, N'Monitoring was disabled.', a.SPFarmID, a.WebAppID, a.SCID, a.SPSiteID, a.SPListID
FROM dbo.fn_SPAlertsAsOf(@UTCOccurrenceDateTime) a
WHERE a.WebAppID = @WebAppID
EXEC dbo.p_ClearSPWebAppAlerts @WebAppID
GO

CREATE PROCEDURE dbo.p_DisableSPSiteCollectionAlerts
    @SCID int, @UTCOccurrenceDateTime datetime
AS
INSERT INTO dbo.SPAlert (UTCOccurrenceDateTime, SPServerID, Metric, Instance, SPMonitoredPageID, Active, Severity, StateEvent, Value,
    Heading, Message, SPFarmID, WebAppID, SCID, SPSiteID, SPListID)
SELECT @UTCOccurrenceDateTime, a.SPServerID, a.Metric, a.Instance, a.SPMonitoredPageID, 0, 8, dbo.fn_StateEvent(a.Severity, 8), 0,
       a.Heading, N'Monitoring was disabled.', a.SPFarmID, a.WebAppID, a.SCID, a.SPSiteID, a.SPListID
FROM dbo.fn_SPAlertsAsOf(@UTCOccurrenceDateTime) a
WHERE a.SCID = @SCID
EXEC dbo.p_ClearSPSiteCollectionAlerts @SCID
GO

-- Reading alerts
CREATE PROCEDURE dbo.p_GetSPAlerts
AS
SELECT * FROM dbo.fn_SPAlertDetails() ORDER BY UTCOccurrenceDateTime DESC
GO

CREATE PROCEDURE dbo.p_GetSPAlert_byID
    @AlertID int
AS
SELECT * FROM dbo.fn_SPAlertDetails() WHERE AlertID = @AlertID
GO

CREATE PROCEDURE dbo.p_GetSPAlerts_byServer
    @SPServerID int
AS
SELECT * FROM dbo.fn_SPAlertDetails() WHERE SPServerID = @SPServerID ORDER BY UTCOccurrenceDateTime DESC
GO

CREATE PROCEDURE dbo.p_GetSPAlerts_byServerMetric
    @SPServerID int, @Metric int
AS
SELECT * FROM dbo.fn_SPAlertDetails() WHERE SPServerID = @SPServerID AND Metric = @Metric ORDER BY UTCOccurrenceDateTime DESC
GO

CREATE PROCEDURE dbo.p_GetSPAlerts_byFarm
    @SPFarmID int
AS
SELECT * FROM dbo.fn_SPAlertDetails() WHERE AlertFarmID = @SPFarmID ORDER BY UTCOccurrenceDateTime DESC
GO

CREATE PROCEDURE dbo.p_GetCurrentSPAlerts
AS
SELECT * FROM dbo.fn_SPAlertDetails() WHERE Active = 1 ORDER BY UTCOccurrenceDateTime DESC
GO

CREATE PROCEDURE dbo.p_GetCurrentSPAlerts_byFarm
    @SPFarmID int
AS
SELECT * FROM dbo.fn_SPAlertDetails() WHERE Active = 1 AND AlertFarmID = @SPFarmID ORDER BY UTCOccurrenceDateTime DESC
GO

CREATE PROCEDURE dbo.p_GetCurrentSPAlerts_byServer
    @SPServerID int
AS
SELECT * FROM dbo.fn_SPAlertDetails() WHERE Active = 1 AND SPServerID = @SPServerID ORDER BY UTCOccurrenceDateTime DESC
GO

CREATE PROCEDURE dbo.p_GetCurrentSPAlerts_byPage
    @SPMonitoredPageID int
AS
SELECT * FROM dbo.fn_SPAlertDetails() WHERE Active = 1 AND SPMonitoredPageID = @SPMonitoredPageID ORDER BY UTCOccurrenceDateTime DESC
GO

CREATE PROCEDURE dbo.p_GetCurrentSPAlerts_byServerPage
    @SPServerID int, @SPMonitoredPageID int
AS
SELECT * FROM dbo.fn_SPAlertDetails() WHERE Active = 1 AND SPServerID = @SPServerID AND SPMonitoredPageID = @SPMonitoredPageID
ORDER BY UTCOccurrenceDateTime DESC
GO

CREATE PROCEDURE dbo.p_GetCurrentSPAlert_byServerMetric
    @SPServerID int, @Metric int
AS
SELECT * FROM dbo.fn_SPAlertDetails() WHERE Active = 1 AND SPServerID = @SPServerID AND Metric = @Metric ORDER BY UTCOccurrenceDateTime DESC
GO

CREATE PROCEDURE dbo.p_GetCurrentAsOfSPAlerts_byServer
    @SPServerID int, @AsOfUTC datetime
AS
SELECT * FROM dbo.fn_SPAlertsAsOf(@AsOfUTC) WHERE SPServerID = @SPServerID ORDER BY UTCOccurrenceDateTime DESC
GO

CREATE PROCEDURE dbo.p_GetCurrentAsOfSPAlerts_byPage
    @SPMonitoredPageID int, @AsOfUTC datetime
AS
SELECT * FROM dbo.fn_SPAlertsAsOf(@AsOfUTC) WHERE SPMonitoredPageID = @SPMonitoredPageID ORDER BY UTCOccurrenceDateTime DESC
GO

CREATE PROCEDURE dbo.p_GetCurrentAsOfSPAlerts_byServerPage
    @SPServerID int, @SPMonitoredPageID int, @AsOfUTC datetime
AS
SELECT * FROM dbo.fn_SPAlertsAsOf(@AsOfUTC) WHERE SPServerID = @SPServerID AND SPMonitoredPageID = @SPMonitoredPageID
ORDER BY UTCOccurrenceDateTime DESC
GO

-- Alerts by an alert filter (SPAlertFilter): a farm, server, page or metric of 0 means any; the
-- metric kinds asked for (page, server, content summary) are taken together, none means all;
-- optionally only active ones and only those in a date range. The current alerts are the active
-- ones.
CREATE PROCEDURE dbo.p_GetSPAlerts_byFilter
    @SPFarmID int = 0, @SPServerID int = 0, @SPMonitoredPageID int = 0, @Metric int = 0, @ShowOnlyActive bit = 0,
    @AllPageMetrics bit = 0, @AllServerMetrics bit = 0, @AllContentSummaryMetrics bit = 0, @UseCustomDateRange bit = 0,
    @CustomDateBegin datetime = NULL, @CustomDateEnd datetime = NULL
AS
SELECT * FROM dbo.fn_SPAlertDetails() a
WHERE (ISNULL(@SPFarmID, 0) = 0 OR a.AlertFarmID = @SPFarmID)
  AND (ISNULL(@SPServerID, 0) = 0 OR a.SPServerID = @SPServerID)
  AND (ISNULL(@SPMonitoredPageID, 0) = 0 OR a.SPMonitoredPageID = @SPMonitoredPageID)
  AND (ISNULL(@Metric, 0) = 0 OR a.Metric = @Metric)
  AND (ISNULL(@ShowOnlyActive, 0) = 0 OR a.Active = 1)
  AND ((ISNULL(@AllPageMetrics, 0) = 0 AND ISNULL(@AllServerMetrics, 0) = 0 AND ISNULL(@AllContentSummaryMetrics, 0) = 0)
       OR (@AllPageMetrics = 1 AND a.SPMonitoredPageID > 0)
       OR (@AllServerMetrics = 1 AND a.SPMonitoredPageID = 0 AND a.SPServerID > 0)
       OR (@AllContentSummaryMetrics = 1 AND a.SPMonitoredPageID = 0 AND a.SPServerID = 0))
  AND (ISNULL(@UseCustomDateRange, 0) = 0 OR a.UTCOccurrenceDateTime BETWEEN @CustomDateBegin AND @CustomDateEnd)
ORDER BY a.UTCOccurrenceDateTime DESC
GO

CREATE PROCEDURE dbo.p_GetCurrentSPAlerts_byFilter
    @SPFarmID int = 0, @SPServerID int = 0, @SPMonitoredPageID int = 0, @Metric int = 0, @ShowOnlyActive bit = 1,
    @AllPageMetrics bit = 0, @AllServerMetrics bit = 0, @AllContentSummaryMetrics bit = 0, @UseCustomDateRange bit = 0,
    @CustomDateBegin datetime = NULL, @CustomDateEnd datetime = NULL
AS
EXEC dbo.p_GetSPAlerts_byFilter @SPFarmID, @SPServerID, @SPMonitoredPageID, @Metric, 1, @AllPageMetrics, @AllServerMetrics,
    @AllContentSummaryMetrics, @UseCustomDateRange, @CustomDateBegin, @CustomDateEnd
GO

-- Waiting periods: the samples of the last @DelayMinutes that lie on the OK side of a threshold
-- (any one of them means the value has not been beyond it the whole time), newest first. For a
-- yes/no metric a threshold of 0 alerts on 0, any other on 1.
CREATE PROCEDURE dbo.p_GetSPAlerts_WaitingPeriod_Outliers_SPOSWMIStats
    @SPServerID int, @Metric int, @Instance nvarchar(256), @DelayMinutes int, @Threshold float, @ThresholdIsUpperLimit bit
AS
SELECT * FROM dbo.SPOSWMIStats
WHERE SPServerID = @SPServerID AND Metric = @Metric AND Instance = ISNULL(@Instance, N'') AND ServerQuerySucceeded = 1
  AND UTCCollectionDateTime >= DATEADD(minute, -@DelayMinutes, getutcdate())
  AND ((@ThresholdIsUpperLimit = 1 AND CookedValue < @Threshold) OR (@ThresholdIsUpperLimit = 0 AND CookedValue > @Threshold))
ORDER BY UTCCollectionDateTime DESC
GO

CREATE PROCEDURE dbo.p_GetSPAlerts_WaitingPeriod_Outliers_SPOSWMIService
    @SPServerID int, @Metric int, @Instance nvarchar(256), @DelayMinutes int
AS
SELECT * FROM dbo.SPOSWMIService
WHERE SPServerID = @SPServerID AND Metric = @Metric AND Instance = ISNULL(@Instance, N'') AND ServerQuerySucceeded = 1
  AND UTCCollectionDateTime >= DATEADD(minute, -@DelayMinutes, getutcdate()) AND ServiceStarted = 1
ORDER BY UTCCollectionDateTime DESC
GO

-- OS samples whose value of the metric (its counters at the same time) was on the OK side.
CREATE PROCEDURE dbo.p_GetSPAlerts_WaitingPeriod_Outliers_SPOSStatistics
    @SPServerID int, @DelayMinutes int, @Threshold float, @Metric int
AS
DECLARE @Upper bit
SELECT @Upper = ThresholdIsUpperLimit FROM dbo.SPMetricMetaData WHERE Metric = @Metric
SET @Upper = ISNULL(@Upper, 1)
SELECT o.* FROM dbo.SPOSStatistics o
WHERE o.SPServerID = @SPServerID AND o.ServerQuerySucceeded = 1 AND o.UTCCollectionDateTime >= DATEADD(minute, -@DelayMinutes, getutcdate())
  AND EXISTS (SELECT 1 FROM dbo.SPOSWMIStats s
              WHERE s.SPServerID = o.SPServerID AND s.UTCCollectionDateTime = o.UTCCollectionDateTime AND s.Metric = @Metric
                AND ((@Upper = 1 AND s.CookedValue < @Threshold) OR (@Upper = 0 AND s.CookedValue > @Threshold)))
ORDER BY o.UTCCollectionDateTime DESC
GO

CREATE PROCEDURE dbo.p_GetSPAlerts_WaitingPeriod_Outliers_SPPageStatistics
    @SPServerID int, @SPMonitoredPageID int, @DelayMinutes int, @Threshold float, @Metric int
AS
SELECT * FROM dbo.SPPageStatistics
WHERE SPServerID = @SPServerID AND SPMonitoredPageID = @SPMonitoredPageID
  AND UTCCollectionDateTime >= DATEADD(minute, -@DelayMinutes, getutcdate()) AND PageLoadSucceeded = 1 AND LoadTime < @Threshold
ORDER BY UTCCollectionDateTime DESC
GO

-- Component samples, valued by metric (CoreGlobals: 31015 page, 31016 web control, 31017 web part
-- and 31018 HTML control times; 31019 to 31022 load failed, web part missing or in error, and
-- alternate access mapping missing, as 1 or 0).
CREATE PROCEDURE dbo.p_GetSPAlerts_WaitingPeriod_Outliers_SPPageDetailStats
    @SPServerID int, @SPMonitoredPageID int, @DelayMinutes int, @Threshold float, @Metric int
AS
SELECT d.* FROM dbo.SPPageDetailStats d
CROSS APPLY (SELECT CASE @Metric WHEN 31015 THEN d.PageExecutionTime WHEN 31016 THEN d.AvgControlExecTime
                                 WHEN 31017 THEN d.AvgWebPartExecTime WHEN 31018 THEN d.AvgControlExecTime
                                 WHEN 31019 THEN 1 - CAST(d.PageLoadSucceeded AS int) WHEN 31020 THEN CAST(d.WebPartMissing AS int)
                                 WHEN 31021 THEN CAST(d.WebPartError AS int) WHEN 31022 THEN CAST(d.AAMissing AS int) END AS v) x
WHERE d.SPServerID = @SPServerID AND d.SPMonitoredPageID = @SPMonitoredPageID
  AND d.UTCCollectionDateTime >= DATEADD(minute, -@DelayMinutes, getutcdate())
  AND ((@Metric BETWEEN 31015 AND 31018 AND x.v < @Threshold)
       OR (@Metric BETWEEN 31019 AND 31022 AND ((@Threshold = 0 AND x.v <> 0) OR (@Threshold <> 0 AND x.v = 0))))
ORDER BY d.UTCCollectionDateTime DESC
GO

-- Database samples, valued by metric (MetricInit.SQL: 31130 auto update statistics, 31131 in
-- standby, 31132 offline, 31133 single user and 31135 fragmentation query failed as 1 or 0;
-- 31134 fragmentation in percent).
CREATE PROCEDURE dbo.p_GetSPAlerts_WaitingPeriod_Outliers_SPSQLInstanceDB
    @SPServerID int, @SqlInstance nvarchar(256), @DBName nvarchar(256), @DelayMinutes int, @Threshold float, @Metric int
AS
SELECT d.* FROM dbo.SPSQLInstanceDB d
CROSS APPLY (SELECT CASE @Metric WHEN 31130 THEN CAST(d.IsAutoUpdateStatistics AS float) WHEN 31131 THEN CAST(d.IsInStandby AS float)
                                 WHEN 31132 THEN CASE WHEN d.Status = N'ONLINE' THEN 0 ELSE 1 END
                                 WHEN 31133 THEN CASE WHEN d.UserAccess = N'SINGLE_USER' THEN 1 ELSE 0 END
                                 WHEN 31134 THEN d.Fragmentation WHEN 31135 THEN 1 - CAST(d.FragCollectionSucceeded AS int) END AS v) x
WHERE d.SPServerID = @SPServerID AND d.SqlInstance = ISNULL(@SqlInstance, N'') AND d.DBName = @DBName
  AND d.UTCCollectionDateTime >= DATEADD(minute, -@DelayMinutes, getutcdate())
  AND ((@Metric = 31134 AND x.v < @Threshold) OR (@Metric <> 31134 AND ((@Threshold = 0 AND x.v <> 0) OR (@Threshold <> 0 AND x.v = 0))))
ORDER BY d.UTCCollectionDateTime DESC
GO

-- Alert responses and the farms, servers, pages, metrics and metric groups they are limited to
CREATE PROCEDURE dbo.p_AddSPAlertResponse
    @ResponseID int = 0, @Active bit = 1, @Name nvarchar(256), @Description nvarchar(1024) = NULL, @ResponseReason int = 1,
    @DoEMail bit = 0, @EMailRecipients nvarchar(2048) = NULL, @DoEventLog bit = 0, @DoSnmp bit = 0
AS
IF NOT EXISTS (SELECT 1 FROM dbo.SPAlertResponse WHERE ResponseID = @ResponseID)
    SELECT @ResponseID = ResponseID FROM dbo.SPAlertResponse WHERE Name = @Name
IF EXISTS (SELECT 1 FROM dbo.SPAlertResponse WHERE ResponseID = @ResponseID)
    UPDATE dbo.SPAlertResponse SET Active = ISNULL(@Active, 1), Name = @Name, Description = @Description,
        ResponseReason = ISNULL(@ResponseReason, 1), DoEmail = ISNULL(@DoEMail, 0), EMailRecipients = @EMailRecipients,
        DoEventLog = ISNULL(@DoEventLog, 0), DoSnmp = ISNULL(@DoSnmp, 0)
    WHERE ResponseID = @ResponseID
ELSE
BEGIN
    INSERT INTO dbo.SPAlertResponse (Active, Name, Description, ResponseReason, DoEmail, EMailRecipients, DoEventLog, DoSnmp)
    VALUES (ISNULL(@Active, 1), @Name, @Description, ISNULL(@ResponseReason, 1), ISNULL(@DoEMail, 0), @EMailRecipients,
        ISNULL(@DoEventLog, 0), ISNULL(@DoSnmp, 0))
    SET @ResponseID = SCOPE_IDENTITY()
END
SELECT ResponseID FROM dbo.SPAlertResponse WHERE ResponseID = @ResponseID
GO

CREATE PROCEDURE dbo.p_DeleteSPAlertResponseChildren_byResponseID
    @ResponseID int
AS
DELETE FROM dbo.SPAlertResponseFarms WHERE ResponseID = @ResponseID
DELETE FROM dbo.SPAlertResponseServers WHERE ResponseID = @ResponseID
DELETE FROM dbo.SPAlertResponsePages WHERE ResponseID = @ResponseID
DELETE FROM dbo.SPAlertResponseMetrics WHERE ResponseID = @ResponseID
DELETE FROM dbo.SPAlertResponseMetricGroups WHERE ResponseID = @ResponseID
GO

CREATE PROCEDURE dbo.p_DeleteSPAlertResponse_byResponseID
    @ResponseID int
AS
EXEC dbo.p_DeleteSPAlertResponseChildren_byResponseID @ResponseID
DELETE FROM dbo.SPAlertResponse WHERE ResponseID = @ResponseID
GO

CREATE PROCEDURE dbo.p_GetSPAlertResponse
AS
SELECT * FROM dbo.SPAlertResponse ORDER BY Name
GO

CREATE PROCEDURE dbo.p_GetSPAlertResponse_byResponseID
    @ResponseID int
AS
SELECT * FROM dbo.SPAlertResponse WHERE ResponseID = @ResponseID
GO

CREATE PROCEDURE dbo.p_GetSPAlertResponse_byName
    @Name nvarchar(256)
AS
SELECT * FROM dbo.SPAlertResponse WHERE Name = @Name
GO

CREATE PROCEDURE dbo.p_AddSPAlertResponseFarms
    @ResponseID int, @SPFarmID int
AS
IF NOT EXISTS (SELECT 1 FROM dbo.SPAlertResponseFarms WHERE ResponseID = @ResponseID AND SPFarmID = @SPFarmID)
    INSERT INTO dbo.SPAlertResponseFarms (ResponseID, SPFarmID) VALUES (@ResponseID, @SPFarmID)
GO

CREATE PROCEDURE dbo.p_AddSPAlertResponseServers
    @ResponseID int, @SPServerID int
AS
IF NOT EXISTS (SELECT 1 FROM dbo.SPAlertResponseServers WHERE ResponseID = @ResponseID AND SPServerID = @SPServerID)
    INSERT INTO dbo.SPAlertResponseServers (ResponseID, SPServerID) VALUES (@ResponseID, @SPServerID)
GO

CREATE PROCEDURE dbo.p_AddSPAlertResponsePages
    @ResponseID int, @SPPageID int
AS
IF NOT EXISTS (SELECT 1 FROM dbo.SPAlertResponsePages WHERE ResponseID = @ResponseID AND SPPageID = @SPPageID)
    INSERT INTO dbo.SPAlertResponsePages (ResponseID, SPPageID) VALUES (@ResponseID, @SPPageID)
GO

CREATE PROCEDURE dbo.p_AddSPAlertResponseMetrics
    @ResponseID int, @Metric int
AS
IF NOT EXISTS (SELECT 1 FROM dbo.SPAlertResponseMetrics WHERE ResponseID = @ResponseID AND Metric = @Metric)
    INSERT INTO dbo.SPAlertResponseMetrics (ResponseID, Metric) VALUES (@ResponseID, @Metric)
GO

CREATE PROCEDURE dbo.p_AddSPAlertResponseMetricGroups
    @ResponseID int, @MetricGroup int
AS
IF NOT EXISTS (SELECT 1 FROM dbo.SPAlertResponseMetricGroups WHERE ResponseID = @ResponseID AND MetricGroup = @MetricGroup)
    INSERT INTO dbo.SPAlertResponseMetricGroups (ResponseID, MetricGroup) VALUES (@ResponseID, @MetricGroup)
GO

CREATE PROCEDURE dbo.p_GetSPAlertResponseFarms_byResponseID
    @ResponseID int
AS
SELECT ResponseID, SPFarmID FROM dbo.SPAlertResponseFarms WHERE ResponseID = @ResponseID
GO

CREATE PROCEDURE dbo.p_GetSPAlertResponseServers_byResponseID
    @ResponseID int
AS
SELECT ResponseID, SPServerID FROM dbo.SPAlertResponseServers WHERE ResponseID = @ResponseID
GO

CREATE PROCEDURE dbo.p_GetSPAlertResponsePages_byResponseID
    @ResponseID int
AS
SELECT ResponseID, SPPageID FROM dbo.SPAlertResponsePages WHERE ResponseID = @ResponseID
GO

CREATE PROCEDURE dbo.p_GetSPAlertResponseMetrics_byResponseID
    @ResponseID int
AS
SELECT ResponseID, Metric FROM dbo.SPAlertResponseMetrics WHERE ResponseID = @ResponseID
GO

CREATE PROCEDURE dbo.p_GetSPAlertResponseMetricGroups_byResponseID
    @ResponseID int
AS
SELECT ResponseID, MetricGroup FROM dbo.SPAlertResponseMetricGroups WHERE ResponseID = @ResponseID
GO
