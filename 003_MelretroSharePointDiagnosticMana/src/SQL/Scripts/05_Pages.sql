-- Procedures: monitored pages, the servers they are loaded from, and their load-time and
-- component (web part, web control, HTML control) statistics.

CREATE PROCEDURE dbo.p_AddSPMonitoredPage
    @SPMonitoredPageID int = 0, @SPSiteID int, @PageURL nvarchar(1024), @PageTitle nvarchar(512) = NULL, @DoLoadTime bit = 1,
    @DoComponentLoadTime bit = 0, @Active bit = 1, @MonitorAllWFEs bit = 0, @PageLoadSchedulingGroup int = 0,
    @ComponentAnalysisSchedulingGroup int = 0, @OnlyUseURLServer bit = 0
AS
IF NOT EXISTS (SELECT 1 FROM dbo.SPMonitoredPage WHERE SPMonitoredPageID = @SPMonitoredPageID)
    SELECT @SPMonitoredPageID = SPMonitoredPageID FROM dbo.SPMonitoredPage WHERE SPSiteID = @SPSiteID AND PageURL = @PageURL
IF EXISTS (SELECT 1 FROM dbo.SPMonitoredPage WHERE SPMonitoredPageID = @SPMonitoredPageID)
    UPDATE dbo.SPMonitoredPage SET SPSiteID = @SPSiteID, PageURL = @PageURL, PageTitle = @PageTitle, DoLoadTime = ISNULL(@DoLoadTime, 1),
        DoComponentLoadTime = ISNULL(@DoComponentLoadTime, 0), Active = ISNULL(@Active, 1), MonitorAllWFEs = ISNULL(@MonitorAllWFEs, 0),
        PageLoadSchedulingGroup = ISNULL(@PageLoadSchedulingGroup, 0), ComponentAnalysisSchedulingGroup = ISNULL(@ComponentAnalysisSchedulingGroup, 0),
        OnlyUseURLServer = ISNULL(@OnlyUseURLServer, 0)
    WHERE SPMonitoredPageID = @SPMonitoredPageID
ELSE
BEGIN
    INSERT INTO dbo.SPMonitoredPage (SPSiteID, PageURL, PageTitle, DoLoadTime, DoComponentLoadTime, Active, MonitorAllWFEs,
        PageLoadSchedulingGroup, ComponentAnalysisSchedulingGroup, OnlyUseURLServer)
    VALUES (@SPSiteID, @PageURL, @PageTitle, ISNULL(@DoLoadTime, 1), ISNULL(@DoComponentLoadTime, 0), ISNULL(@Active, 1),
        ISNULL(@MonitorAllWFEs, 0), ISNULL(@PageLoadSchedulingGroup, 0), ISNULL(@ComponentAnalysisSchedulingGroup, 0), ISNULL(@OnlyUseURLServer, 0))
    SET @SPMonitoredPageID = SCOPE_IDENTITY()
END
SELECT SPMonitoredPageID FROM dbo.SPMonitoredPage WHERE SPMonitoredPageID = @SPMonitoredPageID
GO

-- Removes a page with its activations, thresholds and alert-response entries; its statistics are
-- left to grooming and its alerts are closed.
CREATE PROCEDURE dbo.p_DeleteSPMonitoredPage_byID
    @SPMonitoredPageID int
AS
DELETE FROM dbo.SPServerPageActivation WHERE SPMonitoredPageID = @SPMonitoredPageID
DELETE FROM dbo.SPMetricThreshold WHERE SPMonitoredPageID = @SPMonitoredPageID
DELETE FROM dbo.SPAlertResponsePages WHERE SPPageID = @SPMonitoredPageID
UPDATE dbo.SPAlert SET Active = 0 WHERE SPMonitoredPageID = @SPMonitoredPageID AND Active = 1
DELETE FROM dbo.SPMonitoredPage WHERE SPMonitoredPageID = @SPMonitoredPageID
GO

CREATE PROCEDURE dbo.p_GetSPMonitoredPages
AS
SELECT * FROM dbo.SPMonitoredPage ORDER BY PageURL
GO

CREATE PROCEDURE dbo.p_GetSPMonitoredPage_byID
    @SPMonitoredPageID int
AS
SELECT * FROM dbo.SPMonitoredPage WHERE SPMonitoredPageID = @SPMonitoredPageID
GO

CREATE PROCEDURE dbo.p_GetSPMonitoredPage_bySiteURL
    @SPSiteID int, @PageURL nvarchar(1024)
AS
SELECT * FROM dbo.SPMonitoredPage WHERE SPSiteID = @SPSiteID AND PageURL = @PageURL
GO

CREATE PROCEDURE dbo.p_GetSPMonitoredPages_byFarmID
    @SPFarmID int
AS
SELECT p.* FROM dbo.SPMonitoredPage p JOIN dbo.SPSite s ON s.SPSiteID = p.SPSiteID JOIN dbo.SPWebApplication w ON w.WebAppID = s.WebAppID
WHERE w.SPFarmID = @SPFarmID
ORDER BY p.PageURL
GO

CREATE PROCEDURE dbo.p_GetSPMonitoredPages_byWebApp
    @WebAppID nvarchar(64)
AS
SELECT p.* FROM dbo.SPMonitoredPage p JOIN dbo.SPSite s ON s.SPSiteID = p.SPSiteID
WHERE s.WebAppID = @WebAppID
ORDER BY p.PageURL
GO

CREATE PROCEDURE dbo.p_GetSPMonitoredPages_bySiteCollection
    @SCID int
AS
SELECT p.* FROM dbo.SPMonitoredPage p JOIN dbo.SPSite s ON s.SPSiteID = p.SPSiteID
WHERE s.SCID = @SCID
ORDER BY p.PageURL
GO

-- The active pages of a farm whose load times are taken in a scheduling group.
CREATE PROCEDURE dbo.p_GetSPMonitoredPages_byFarmIDSchedulingGroup
    @SPFarmID int, @SchedulingGroup int
AS
SELECT p.* FROM dbo.SPMonitoredPage p JOIN dbo.SPSite s ON s.SPSiteID = p.SPSiteID JOIN dbo.SPWebApplication w ON w.WebAppID = s.WebAppID
WHERE w.SPFarmID = @SPFarmID AND p.Active = 1 AND p.DoLoadTime = 1 AND p.PageLoadSchedulingGroup = @SchedulingGroup
ORDER BY p.PageURL
GO

-- The active pages of a farm whose components are analysed in a scheduling group.
CREATE PROCEDURE dbo.p_GetSPMonitoredPages_byFarmIDLoadTimeSchedulingGroup
    @SPFarmID int, @LoadTimeSchedulingGroup int
AS
SELECT p.* FROM dbo.SPMonitoredPage p JOIN dbo.SPSite s ON s.SPSiteID = p.SPSiteID JOIN dbo.SPWebApplication w ON w.WebAppID = s.WebAppID
WHERE w.SPFarmID = @SPFarmID AND p.Active = 1 AND p.DoComponentLoadTime = 1 AND p.ComponentAnalysisSchedulingGroup = @LoadTimeSchedulingGroup
ORDER BY p.PageURL
GO

-- The pages loaded from a server, each with the alerts in force for it at a time (one row per
-- alert; alert columns NULL when there is none). PageActive tells whether the page is on for the
-- server; Active is the alert's.
CREATE PROCEDURE dbo.p_GetSPMonitoredPage_byServer_withAlerts
    @SPServerID int, @AsOfUTC datetime
AS
SELECT p.SPMonitoredPageID, p.SPSiteID, p.PageURL, p.PageTitle, p.DoLoadTime, p.DoComponentLoadTime, p.MonitorAllWFEs,
       p.PageLoadSchedulingGroup, p.ComponentAnalysisSchedulingGroup, p.OnlyUseURLServer,
       CAST(CASE WHEN p.Active = 1 AND act.Active = 1 THEN 1 ELSE 0 END AS bit) AS PageActive,
       ISNULL(a.Active, p.Active) AS Active, a.AlertID, a.UTCOccurrenceDateTime, a.SPServerID, a.Metric, a.Instance, a.Severity,
       a.StateEvent, a.Value, a.Heading, a.Message, a.SPFarmID, a.WebAppID, a.SCID, a.SPListID, a.ScriptRequested, a.ScriptFound,
       a.ScriptName, a.ScriptLaunchError, a.EventLogWritten, a.EMailSent, a.EMailSentTo, a.FarmName, a.ServerName, a.MetricName
FROM dbo.SPMonitoredPage p
JOIN dbo.SPServerPageActivation act ON act.SPMonitoredPageID = p.SPMonitoredPageID AND act.SPServerID = @SPServerID
LEFT JOIN dbo.fn_SPAlertsAsOf(@AsOfUTC) a ON a.SPMonitoredPageID = p.SPMonitoredPageID AND a.SPServerID = @SPServerID
ORDER BY p.PageURL, a.UTCOccurrenceDateTime DESC
GO

-- Which servers a page is loaded from
CREATE PROCEDURE dbo.p_AddSPServerPageActivation
    @SPServerID int, @SPMonitoredPageID int, @Active bit = 1
AS
IF EXISTS (SELECT 1 FROM dbo.SPServerPageActivation WHERE SPServerID = @SPServerID AND SPMonitoredPageID = @SPMonitoredPageID)
    UPDATE dbo.SPServerPageActivation SET Active = ISNULL(@Active, 1) WHERE SPServerID = @SPServerID AND SPMonitoredPageID = @SPMonitoredPageID
ELSE
    INSERT INTO dbo.SPServerPageActivation (SPServerID, SPMonitoredPageID, Active) VALUES (@SPServerID, @SPMonitoredPageID, ISNULL(@Active, 1))
GO

CREATE PROCEDURE dbo.p_DeleteServerPageActivation
    @SPServerID int, @SPMonitoredPageID int
AS
DELETE FROM dbo.SPServerPageActivation WHERE SPServerID = @SPServerID AND SPMonitoredPageID = @SPMonitoredPageID
GO

CREATE PROCEDURE dbo.p_DeleteServerPageActivation_forPage
    @SPMonitoredPageID int
AS
DELETE FROM dbo.SPServerPageActivation WHERE SPMonitoredPageID = @SPMonitoredPageID
GO

CREATE PROCEDURE dbo.p_GetSPMonitoredServers_forPage
    @SPMonitoredPageID int
AS
SELECT SPServerID, SPMonitoredPageID, Active FROM dbo.SPServerPageActivation WHERE SPMonitoredPageID = @SPMonitoredPageID
GO

-- Load times
CREATE PROCEDURE dbo.p_InsertPageStats01
    @SPMonitoredPageID int, @SPServerID int, @UTCCollectionDateTime datetime, @LoadTime int = 0, @PageLoadSucceeded bit = 1
AS
INSERT INTO dbo.SPPageStatistics (SPMonitoredPageID, SPServerID, UTCCollectionDateTime, LoadTime, PageLoadSucceeded)
VALUES (@SPMonitoredPageID, @SPServerID, @UTCCollectionDateTime, ISNULL(@LoadTime, 0), ISNULL(@PageLoadSucceeded, 1))
GO

CREATE PROCEDURE dbo.p_GetSPPageStatistics
AS
SELECT * FROM dbo.SPPageStatistics ORDER BY SPMonitoredPageID, SPServerID, UTCCollectionDateTime
GO

CREATE PROCEDURE dbo.p_GetSPPageStatistics_bySPServerID
    @SPServerID int
AS
SELECT * FROM dbo.SPPageStatistics WHERE SPServerID = @SPServerID ORDER BY SPMonitoredPageID, UTCCollectionDateTime
GO

CREATE PROCEDURE dbo.p_GetSPPageStatistics_bySPServerIDPageID
    @SPServerID int, @SPMonitoredPageID int
AS
SELECT * FROM dbo.SPPageStatistics WHERE SPServerID = @SPServerID AND SPMonitoredPageID = @SPMonitoredPageID ORDER BY UTCCollectionDateTime
GO

CREATE PROCEDURE dbo.p_GetSPPageStatistics_bySPServerIDPageID_wMax
    @SPServerID int, @SPMonitoredPageID int, @StatCount int
AS
SELECT TOP (@StatCount) * FROM dbo.SPPageStatistics WHERE SPServerID = @SPServerID AND SPMonitoredPageID = @SPMonitoredPageID
ORDER BY UTCCollectionDateTime DESC
GO

CREATE PROCEDURE dbo.p_GetSPPageStatistics_bySPServerIDPageID_OverRange
    @SPServerID int, @SPMonitoredPageID int, @StartDate datetime, @EndDate datetime
AS
SELECT * FROM dbo.SPPageStatistics
WHERE SPServerID = @SPServerID AND SPMonitoredPageID = @SPMonitoredPageID AND UTCCollectionDateTime BETWEEN @StartDate AND @EndDate
ORDER BY UTCCollectionDateTime
GO

CREATE PROCEDURE dbo.p_GetSPPageStatistics_byPageID_overRange
    @SPMonitoredPageID int, @StartDate datetime, @EndDate datetime
AS
SELECT s.*, srv.ServerName FROM dbo.SPPageStatistics s JOIN dbo.SPMonitoredServer srv ON srv.SPServerID = s.SPServerID
WHERE s.SPMonitoredPageID = @SPMonitoredPageID AND s.UTCCollectionDateTime BETWEEN @StartDate AND @EndDate
ORDER BY s.UTCCollectionDateTime, srv.ServerName
GO

-- Per server the page is loaded from, the server and its latest load time (up to a time).
CREATE PROCEDURE dbo.p_GetSPPageStatistics_CurrentbyPageID
    @SPMonitoredPageID int
AS
EXEC dbo.p_GetSPPageStatistics_CurrentAsOfbyPageID @SPMonitoredPageID, NULL
GO

CREATE PROCEDURE dbo.p_GetSPPageStatistics_CurrentAsOfbyPageID
    @SPMonitoredPageID int, @AsOfUTC datetime
AS
SELECT srv.*, st.SPMonitoredPageID, st.UTCCollectionDateTime, st.LoadTime, st.PageLoadSucceeded
FROM dbo.SPMonitoredServer srv
CROSS APPLY (SELECT TOP 1 s.* FROM dbo.SPPageStatistics s
             WHERE s.SPServerID = srv.SPServerID AND s.SPMonitoredPageID = @SPMonitoredPageID
               AND (@AsOfUTC IS NULL OR s.UTCCollectionDateTime <= @AsOfUTC)
             ORDER BY s.UTCCollectionDateTime DESC) st
ORDER BY srv.ServerName
GO

-- The servers that have component statistics for a page (up to a time).
CREATE PROCEDURE dbo.p_GetSPPageDetailStats_CurrentbyPageID
    @SPMonitoredPageID int
AS
EXEC dbo.p_GetSPPageDetailStats_CurrentAsOfbyPageID @SPMonitoredPageID, NULL
GO

CREATE PROCEDURE dbo.p_GetSPPageDetailStats_CurrentAsOfbyPageID
    @SPMonitoredPageID int, @AsOfUTC datetime
AS
SELECT srv.* FROM dbo.SPMonitoredServer srv
WHERE EXISTS (SELECT 1 FROM dbo.SPPageDetailStats d
              WHERE d.SPServerID = srv.SPServerID AND d.SPMonitoredPageID = @SPMonitoredPageID
                AND (@AsOfUTC IS NULL OR d.UTCCollectionDateTime <= @AsOfUTC))
ORDER BY srv.ServerName
GO

-- Load-time figures of a page for a metric, up to a time: over all its data, and over the last
-- 7 days, 24 hours and 4 hours.
CREATE PROCEDURE dbo.p_GetSPPageStatistics_AvgMinMaxStdev_byPageID_Metric
    @SPMonitoredPageID int, @Metric int, @UTCOccurrenceDateTime datetime
AS
SELECT 0 AS SPServerID, @Metric AS Metric,
       ISNULL(MIN(v), 0) AS minimum, ISNULL(AVG(v), 0) AS average, ISNULL(MAX(v), 0) AS maximum, ISNULL(STDEVP(v), 0) AS sdevp,
       MIN(CASE WHEN t > DATEADD(day, -7, @UTCOccurrenceDateTime) THEN v END) AS min7, MAX(CASE WHEN t > DATEADD(day, -7, @UTCOccurrenceDateTime) THEN v END) AS max7,
       AVG(CASE WHEN t > DATEADD(day, -7, @UTCOccurrenceDateTime) THEN v END) AS avg7, STDEVP(CASE WHEN t > DATEADD(day, -7, @UTCOccurrenceDateTime) THEN v END) AS std7,
       MIN(CASE WHEN t > DATEADD(hour, -4, @UTCOccurrenceDateTime) THEN v END) AS min4, MAX(CASE WHEN t > DATEADD(hour, -4, @UTCOccurrenceDateTime) THEN v END) AS max4,
       AVG(CASE WHEN t > DATEADD(hour, -4, @UTCOccurrenceDateTime) THEN v END) AS avg4, STDEVP(CASE WHEN t > DATEADD(hour, -4, @UTCOccurrenceDateTime) THEN v END) AS std4,
       MIN(CASE WHEN t > DATEADD(hour, -24, @UTCOccurrenceDateTime) THEN v END) AS min24, MAX(CASE WHEN t > DATEADD(hour, -24, @UTCOccurrenceDateTime) THEN v END) AS max24,
       AVG(CASE WHEN t > DATEADD(hour, -24, @UTCOccurrenceDateTime) THEN v END) AS avg24, STDEVP(CASE WHEN t > DATEADD(hour, -24, @UTCOccurrenceDateTime) THEN v END) AS std24
FROM (SELECT CAST(LoadTime AS float) AS v, UTCCollectionDateTime AS t FROM dbo.SPPageStatistics
      WHERE SPMonitoredPageID = @SPMonitoredPageID AND PageLoadSucceeded = 1 AND UTCCollectionDateTime <= @UTCOccurrenceDateTime) d
GO

-- Component statistics
CREATE PROCEDURE dbo.p_InsertPageDetailStats
    @SPDetailStatsID int = 0, @SPMonitoredPageID int, @SPServerID int, @UTCCollectionDateTime datetime, @PageExecutionTime float = 0,
    @NumberOfControls int = 0, @AvgControlExecTime float = 0, @PageSize float = 0, @AssemblyVersion nvarchar(64) = NULL,
    @NumberOfWebParts int = 0, @AvgWebPartExecTime float = 0, @PageLoadSucceeded bit = 1, @CurrentServer nvarchar(256) = NULL,
    @WebPartMissing bit = 0, @WebPartError bit = 0, @AAMissing bit = 0
AS
INSERT INTO dbo.SPPageDetailStats (SPMonitoredPageID, SPServerID, UTCCollectionDateTime, PageExecutionTime, NumberOfControls,
    AvgControlExecTime, PageSize, AssemblyVersion, NumberOfWebParts, AvgWebPartExecTime, PageLoadSucceeded, CurrentServer,
    WebPartMissing, WebPartError, AAMissing)
VALUES (@SPMonitoredPageID, @SPServerID, @UTCCollectionDateTime, ISNULL(@PageExecutionTime, 0), ISNULL(@NumberOfControls, 0),
    ISNULL(@AvgControlExecTime, 0), ISNULL(@PageSize, 0), ISNULL(@AssemblyVersion, N''), ISNULL(@NumberOfWebParts, 0), ISNULL(@AvgWebPartExecTime, 0),
    ISNULL(@PageLoadSucceeded, 1), @CurrentServer, ISNULL(@WebPartMissing, 0), ISNULL(@WebPartError, 0), ISNULL(@AAMissing, 0))
SELECT CAST(SCOPE_IDENTITY() AS int) AS SPDetailStatsID
GO

CREATE PROCEDURE dbo.p_InsertPageDetailWebControl
    @SPDetailStatsID int, @ControlID nvarchar(512) = NULL, @ControlName nvarchar(512) = NULL, @StartTime datetime = NULL,
    @EndTime datetime = NULL, @RenderTime float = 0, @ExecWeight float = 0, @ObjectSize float = 0, @ObjectWeight float = 0
AS
INSERT INTO dbo.SPPageDetailWebControl (SPDetailStatsID, ControlID, ControlName, StartTime, EndTime, RenderTime, ExecWeight, ObjectSize, ObjectWeight)
VALUES (@SPDetailStatsID, ISNULL(@ControlID, N''), ISNULL(@ControlName, N''), @StartTime, @EndTime, ISNULL(@RenderTime, 0),
    ISNULL(@ExecWeight, 0), ISNULL(@ObjectSize, 0), ISNULL(@ObjectWeight, 0))
GO

CREATE PROCEDURE dbo.p_InsertPageDetailWebPart
    @SPDetailStatsID int, @ControlID nvarchar(512) = NULL, @ControlName nvarchar(512) = NULL, @StartTime datetime = NULL,
    @EndTime datetime = NULL, @RenderTime float = 0, @ExecWeight float = 0, @ObjectSize float = 0, @ObjectWeight float = 0
AS
INSERT INTO dbo.SPPageDetailWebPart (SPDetailStatsID, ControlID, ControlName, StartTime, EndTime, RenderTime, ExecWeight, ObjectSize, ObjectWeight)
VALUES (@SPDetailStatsID, ISNULL(@ControlID, N''), ISNULL(@ControlName, N''), @StartTime, @EndTime, ISNULL(@RenderTime, 0),
    ISNULL(@ExecWeight, 0), ISNULL(@ObjectSize, 0), ISNULL(@ObjectWeight, 0))
GO

CREATE PROCEDURE dbo.p_InsertPageDetailHTMLControl
    @SPDetailStatsID int, @ControlID nvarchar(512) = NULL, @ControlName nvarchar(512) = NULL, @StartTime datetime = NULL,
    @EndTime datetime = NULL, @RenderTime float = 0, @ExecWeight float = 0, @ObjectSize float = 0, @ObjectWeight float = 0
AS
INSERT INTO dbo.SPPageDetailHTMLControl (SPDetailStatsID, ControlID, ControlName, StartTime, EndTime, RenderTime, ExecWeight, ObjectSize, ObjectWeight)
VALUES (@SPDetailStatsID, ISNULL(@ControlID, N''), ISNULL(@ControlName, N''), @StartTime, @EndTime, ISNULL(@RenderTime, 0),
    ISNULL(@ExecWeight, 0), ISNULL(@ObjectSize, 0), ISNULL(@ObjectWeight, 0))
GO

CREATE PROCEDURE dbo.p_GetSPPageDetailWebControl
    @SPDetailStatsID int
AS
SELECT * FROM dbo.SPPageDetailWebControl WHERE SPDetailStatsID = @SPDetailStatsID ORDER BY StartTime
GO

CREATE PROCEDURE dbo.p_GetSPPageDetailWebPart
    @SPDetailStatsID int
AS
SELECT * FROM dbo.SPPageDetailWebPart WHERE SPDetailStatsID = @SPDetailStatsID ORDER BY StartTime
GO

CREATE PROCEDURE dbo.p_GetSPPageDetailHTMLControl
    @SPDetailStatsID int
AS
SELECT * FROM dbo.SPPageDetailHTMLControl WHERE SPDetailStatsID = @SPDetailStatsID ORDER BY StartTime
GO

CREATE PROCEDURE dbo.p_GetSPPageDetailStats
AS
SELECT * FROM dbo.SPPageDetailStats ORDER BY SPMonitoredPageID, SPServerID, UTCCollectionDateTime
GO

CREATE PROCEDURE dbo.p_GetSPPageDetailStats_bySPServerID
    @SPServerID int
AS
SELECT * FROM dbo.SPPageDetailStats WHERE SPServerID = @SPServerID ORDER BY SPMonitoredPageID, UTCCollectionDateTime
GO

CREATE PROCEDURE dbo.p_GetSPPageDetailStats_bySPServerIDPageID
    @SPServerID int, @SPMonitoredPageID int
AS
SELECT * FROM dbo.SPPageDetailStats WHERE SPServerID = @SPServerID AND SPMonitoredPageID = @SPMonitoredPageID ORDER BY UTCCollectionDateTime
GO

CREATE PROCEDURE dbo.p_GetSPPageDetailStats_bySPServerIDPageID_wMax
    @SPServerID int, @SPMonitoredPageID int, @StatCount int
AS
SELECT TOP (@StatCount) * FROM dbo.SPPageDetailStats WHERE SPServerID = @SPServerID AND SPMonitoredPageID = @SPMonitoredPageID
ORDER BY UTCCollectionDateTime DESC
GO

CREATE PROCEDURE dbo.p_GetSPPageDetailStatsAsOf_bySPServerIDPageID_wMax
    @SPServerID int, @SPMonitoredPageID int, @StatCount int, @AsOfUTC datetime
AS
SELECT TOP (@StatCount) * FROM dbo.SPPageDetailStats
WHERE SPServerID = @SPServerID AND SPMonitoredPageID = @SPMonitoredPageID AND UTCCollectionDateTime <= @AsOfUTC
ORDER BY UTCCollectionDateTime DESC
GO

CREATE PROCEDURE dbo.p_GetSPPageDetailStats_bySPServerIDPageID_overRange
    @SPServerID int, @SPMonitoredPageID int, @StartDate datetime, @EndDate datetime
AS
SELECT d.*, srv.ServerName FROM dbo.SPPageDetailStats d JOIN dbo.SPMonitoredServer srv ON srv.SPServerID = d.SPServerID
WHERE d.SPServerID = @SPServerID AND d.SPMonitoredPageID = @SPMonitoredPageID AND d.UTCCollectionDateTime BETWEEN @StartDate AND @EndDate
ORDER BY d.UTCCollectionDateTime
GO

-- How many of the controls in a page's latest component statistics (up to a time) render slowly
-- enough for a warning or a critical state, by the thresholds of the component load-time metrics
-- (CoreGlobals: web control 31016, web part 31017, HTML control 31018), the page's own where it
-- has them. Render times are stored in seconds, the thresholds are in milliseconds.
CREATE PROCEDURE dbo.p_GetControlCounts_bySPServerIDPageID
    @SPServerID int, @SPMonitoredPageID int, @AsOfUTC datetime
AS
DECLARE @DetailID int
SELECT TOP 1 @DetailID = SPDetailStatsID FROM dbo.SPPageDetailStats
WHERE SPServerID = @SPServerID AND SPMonitoredPageID = @SPMonitoredPageID AND UTCCollectionDateTime <= @AsOfUTC
ORDER BY UTCCollectionDateTime DESC;

WITH Limits AS (
    SELECT k.Kind, CASE WHEN t.WarningEnabled = 1 THEN t.WarningThreshold END AS Warning,
           CASE WHEN t.CriticalEnabled = 1 THEN t.CriticalThreshold END AS Critical
    FROM (SELECT 'C' AS Kind, 31016 AS Metric UNION ALL SELECT 'P', 31017 UNION ALL SELECT 'H', 31018) k
    CROSS APPLY (SELECT TOP 1 th.* FROM dbo.SPMetricThreshold th
                 WHERE th.Metric = k.Metric AND th.Enabled = 1 AND th.SPServerID = 0 AND th.SPMonitoredPageID IN (@SPMonitoredPageID, 0)
                 ORDER BY th.SPMonitoredPageID DESC) t),
Controls AS (
    SELECT 'P' AS Kind, RenderTime * 1000 AS RenderTime FROM dbo.SPPageDetailWebPart WHERE SPDetailStatsID = @DetailID
    UNION ALL SELECT 'C', RenderTime * 1000 FROM dbo.SPPageDetailWebControl WHERE SPDetailStatsID = @DetailID
    UNION ALL SELECT 'H', RenderTime * 1000 FROM dbo.SPPageDetailHTMLControl WHERE SPDetailStatsID = @DetailID),
Rated AS (
    SELECT c.Kind, CASE WHEN c.RenderTime >= l.Critical THEN 2 WHEN c.RenderTime >= l.Warning THEN 1 ELSE 0 END AS State
    FROM Controls c JOIN Limits l ON l.Kind = c.Kind)
SELECT ISNULL(SUM(CASE WHEN Kind = 'H' AND State = 1 THEN 1 ELSE 0 END), 0) AS HTMLControlWarningCount,
       ISNULL(SUM(CASE WHEN Kind = 'H' AND State = 2 THEN 1 ELSE 0 END), 0) AS HTMLControlCriticalCount,
       ISNULL(SUM(CASE WHEN Kind = 'P' AND State = 1 THEN 1 ELSE 0 END), 0) AS WebPartWarningCount,
       ISNULL(SUM(CASE WHEN Kind = 'P' AND State = 2 THEN 1 ELSE 0 END), 0) AS WebPartCriticalCount,
       ISNULL(SUM(CASE WHEN Kind = 'C' AND State = 1 THEN 1 ELSE 0 END), 0) AS WebControlWarningCount,
       ISNULL(SUM(CASE WHEN Kind = 'C' AND State = 2 THEN 1 ELSE 0 END), 0) AS WebControlCriticalCount
FROM Rated
GO
