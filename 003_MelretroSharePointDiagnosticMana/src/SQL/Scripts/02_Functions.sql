-- Functions: the two the C# calls, and the helpers the procedures share.

-- The version of the schema these scripts install (DBConstants.DatabaseVersion).
CREATE FUNCTION dbo.fn_GetDatabaseVersion()
RETURNS nvarchar(64)
AS
BEGIN
    RETURN N'Dev - 2012-05-15 02:06'
END
GO

-- When the repository database was created; the licence check dates its trial from it.
CREATE FUNCTION dbo.fn_GetSPDatabaseCreationDate()
RETURNS datetime
AS
BEGIN
    DECLARE @created datetime
    SELECT @created = create_date FROM sys.databases WHERE database_id = DB_ID()
    RETURN @created
END
GO

-- The numbers of a comma separated list such as '3,7,12', as a table.
CREATE FUNCTION dbo.fn_SplitIntList(@List nvarchar(max))
RETURNS @Values TABLE (Value int NOT NULL)
AS
BEGIN
    DECLARE @rest nvarchar(max), @comma int, @item nvarchar(50)
    SET @rest = ISNULL(@List, N'') + N','
    WHILE LEN(@rest) > 0
    BEGIN
        SET @comma = CHARINDEX(N',', @rest)
        SET @item = LTRIM(RTRIM(LEFT(@rest, @comma - 1)))
        IF @item <> N'' AND @item NOT LIKE N'%[^0-9-]%'
            INSERT INTO @Values (Value) VALUES (CAST(@item AS int))
        SET @rest = SUBSTRING(@rest, @comma + 1, LEN(@rest))
    END
    RETURN
END
GO

-- The start of the report interval a UTC time falls in, in the reader's local time:
-- @UtcOffset minutes are added first; @Interval is 0 minutes, 1 hours, 2 days, 3 months, 4 years
-- (SPReportInterval).
CREATE FUNCTION dbo.fn_ReportBucket(@UtcTime datetime, @UtcOffset int, @Interval int)
RETURNS datetime
AS
BEGIN
    DECLARE @t datetime
    SET @t = DATEADD(minute, ISNULL(@UtcOffset, 0), @UtcTime)
    RETURN CASE ISNULL(@Interval, 1)
        WHEN 0 THEN DATEADD(minute, DATEDIFF(minute, 0, @t), 0)
        WHEN 1 THEN DATEADD(hour, DATEDIFF(hour, 0, @t), 0)
        WHEN 2 THEN DATEADD(day, DATEDIFF(day, 0, @t), 0)
        WHEN 3 THEN DATEADD(month, DATEDIFF(month, 0, @t), 0)
        ELSE DATEADD(year, DATEDIFF(year, 0, @t), 0)
    END
END
GO

-- The state event an alert records: the previous severity's prefix (none or OK 0x10, Warning
-- 0x20, Critical 0x40, Disabled 0x50) plus the new severity's suffix (OK 1, Warning 2,
-- Critical 4, Disabled 6); OK after OK is 0 (CoreGlobals.StateEvent, MonitoredStateFlags).
CREATE FUNCTION dbo.fn_StateEvent(@PreviousSeverity int, @Severity int)
RETURNS int
AS
BEGIN
    IF ISNULL(@PreviousSeverity, 1) = 1 AND @Severity = 1
        RETURN 0
    RETURN CASE ISNULL(@PreviousSeverity, 1) WHEN 2 THEN 32 WHEN 4 THEN 64 WHEN 8 THEN 80 ELSE 16 END
         + CASE @Severity WHEN 2 THEN 2 WHEN 4 THEN 4 WHEN 8 THEN 6 ELSE 1 END
END
GO

-- Alerts with the names of their farm, server, page and metric, as the alert readers take them.
CREATE FUNCTION dbo.fn_SPAlertDetails()
RETURNS TABLE
AS
RETURN (
    SELECT a.AlertID, a.UTCOccurrenceDateTime, a.SPServerID, a.Metric, a.Instance, a.SPMonitoredPageID, a.Active, a.Severity,
           a.StateEvent, a.Value, a.Heading, a.Message, a.SPFarmID, a.WebAppID, a.SCID, a.SPSiteID, a.SPListID, a.ScriptRequested,
           a.ScriptFound, a.ScriptName, a.ScriptLaunchError, a.EventLogWritten, a.EMailSent, a.EMailSentTo,
           ISNULL(f.FarmName, N'') AS FarmName, srv.ServerName, p.PageTitle, p.PageURL, m.Name AS MetricName,
           ISNULL(f.SPFarmID, a.SPFarmID) AS AlertFarmID
    FROM dbo.SPAlert a
    LEFT JOIN dbo.SPMonitoredServer srv ON srv.SPServerID = a.SPServerID
    LEFT JOIN dbo.SPMonitoredFarm f ON f.SPFarmID = CASE WHEN a.SPFarmID > 0 THEN a.SPFarmID ELSE srv.SPFarmID END
    LEFT JOIN dbo.SPMonitoredPage p ON p.SPMonitoredPageID = a.SPMonitoredPageID
    LEFT JOIN dbo.SPMetricInfo m ON m.Metric = a.Metric)
GO

-- The alerts in force at a time: per alerting object (server, page, farm, content ... with metric
-- and instance) its latest alert up to then, when that one is a warning or critical.
CREATE FUNCTION dbo.fn_SPAlertsAsOf(@AsOfUTC datetime)
RETURNS TABLE
AS
RETURN (
    SELECT d.* FROM (
        SELECT x.*, ROW_NUMBER() OVER (PARTITION BY x.SPServerID, x.Metric, x.Instance, x.SPMonitoredPageID, x.SPFarmID, x.WebAppID,
                                                    x.SCID, x.SPSiteID, x.SPListID
                                       ORDER BY x.UTCOccurrenceDateTime DESC, x.AlertID DESC) AS Latest
        FROM dbo.fn_SPAlertDetails() x WHERE x.UTCOccurrenceDateTime <= @AsOfUTC) d
    WHERE d.Latest = 1 AND d.Severity IN (2, 4))
GO
