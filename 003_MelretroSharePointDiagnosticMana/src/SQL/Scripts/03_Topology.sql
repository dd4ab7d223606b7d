-- Procedures: farms, servers, services, connection settings, job schedules, repository settings,
-- messages, the grooming log, licence keys and the repository's own version and upkeep.
-- Procedures that the C# fills from an object take that object's @names (LogLoadInsertParms);
-- the others take their values in the order the C# mappers fill parameters[1..n].

CREATE PROCEDURE dbo.p_AddSPMonitoredFarm
    @SPFarmID int = 0, @FarmName nvarchar(256), @FarmNameFriendly nvarchar(256) = NULL, @TopoServerName nvarchar(256) = NULL,
    @RegisteredDate datetime = NULL, @LastChecked datetime = NULL, @Active bit = 1, @SPProduct nvarchar(256) = NULL,
    @SPVersion nvarchar(64) = NULL, @SPBuild nvarchar(64) = NULL, @FarmCreationDate datetime = NULL, @wmiciid int = NULL,
    @dbciid int = NULL, @webciid int = NULL, @CentralAdminURL nvarchar(1024) = NULL, @ConfigDBName nvarchar(256) = NULL,
    @ConfigDBIsClustered bit = 0, @ConfigDBPhysicalMachine nvarchar(256) = NULL, @ConfigDBClusterName nvarchar(256) = NULL
AS
-- A farm is known by its ID or, when it is new to the caller, by its name.
IF NOT EXISTS (SELECT 1 FROM dbo.SPMonitoredFarm WHERE SPFarmID = @SPFarmID)
    SELECT @SPFarmID = SPFarmID FROM dbo.SPMonitoredFarm WHERE FarmName = @FarmName
IF EXISTS (SELECT 1 FROM dbo.SPMonitoredFarm WHERE SPFarmID = @SPFarmID)
    EXEC dbo.p_UpdateSPMonitoredFarm @SPFarmID, @FarmName, @FarmNameFriendly, @TopoServerName, @RegisteredDate, @LastChecked,
        @Active, @SPProduct, @SPVersion, @SPBuild, @FarmCreationDate, @wmiciid, @dbciid, @webciid, @CentralAdminURL,
        @ConfigDBName, @ConfigDBIsClustered, @ConfigDBPhysicalMachine, @ConfigDBClusterName
ELSE
BEGIN
    INSERT INTO dbo.SPMonitoredFarm (FarmName, FarmNameFriendly, TopoServerName, RegisteredDate, LastChecked, Active, SPProduct,
        SPVersion, SPBuild, FarmCreationDate, wmiciid, dbciid, webciid, CentralAdminURL, ConfigDBName, ConfigDBIsClustered,
        ConfigDBPhysicalMachine, ConfigDBClusterName)
    VALUES (@FarmName, ISNULL(@FarmNameFriendly, @FarmName), ISNULL(@TopoServerName, N''), ISNULL(@RegisteredDate, getutcdate()),
        ISNULL(@LastChecked, getutcdate()), ISNULL(@Active, 1), @SPProduct, @SPVersion, @SPBuild, @FarmCreationDate, @wmiciid,
        @dbciid, @webciid, @CentralAdminURL, @ConfigDBName, ISNULL(@ConfigDBIsClustered, 0), @ConfigDBPhysicalMachine, @ConfigDBClusterName)
    SET @SPFarmID = SCOPE_IDENTITY()
END
SELECT * FROM dbo.SPMonitoredFarm WHERE SPFarmID = @SPFarmID
GO

CREATE PROCEDURE dbo.p_UpdateSPMonitoredFarm
    @SPFarmID int, @FarmName nvarchar(256) = NULL, @FarmNameFriendly nvarchar(256) = NULL, @TopoServerName nvarchar(256) = NULL,
    @RegisteredDate datetime = NULL, @LastChecked datetime = NULL, @Active bit = NULL, @SPProduct nvarchar(256) = NULL,
    @SPVersion nvarchar(64) = NULL, @SPBuild nvarchar(64) = NULL, @FarmCreationDate datetime = NULL, @wmiciid int = NULL,
    @dbciid int = NULL, @webciid int = NULL, @CentralAdminURL nvarchar(1024) = NULL, @ConfigDBName nvarchar(256) = NULL,
    @ConfigDBIsClustered bit = NULL, @ConfigDBPhysicalMachine nvarchar(256) = NULL, @ConfigDBClusterName nvarchar(256) = NULL
AS
UPDATE dbo.SPMonitoredFarm SET
    FarmName = ISNULL(@FarmName, FarmName), FarmNameFriendly = ISNULL(@FarmNameFriendly, FarmNameFriendly),
    TopoServerName = ISNULL(@TopoServerName, TopoServerName), LastChecked = ISNULL(@LastChecked, getutcdate()),
    Active = ISNULL(@Active, Active), SPProduct = @SPProduct, SPVersion = @SPVersion, SPBuild = @SPBuild,
    FarmCreationDate = @FarmCreationDate, wmiciid = @wmiciid, dbciid = @dbciid, webciid = @webciid,
    CentralAdminURL = @CentralAdminURL, ConfigDBName = @ConfigDBName, ConfigDBIsClustered = ISNULL(@ConfigDBIsClustered, 0),
    ConfigDBPhysicalMachine = @ConfigDBPhysicalMachine, ConfigDBClusterName = @ConfigDBClusterName
WHERE SPFarmID = @SPFarmID
GO

-- Removes a farm with its servers, schedules, thresholds and page activations.
CREATE PROCEDURE dbo.p_DeleteSPMonitoredFarm
    @SPFarmID int
AS
DELETE FROM dbo.SPServerPageActivation WHERE SPServerID IN (SELECT SPServerID FROM dbo.SPMonitoredServer WHERE SPFarmID = @SPFarmID)
DELETE FROM dbo.SPServerService WHERE SPServerID IN (SELECT SPServerID FROM dbo.SPMonitoredServer WHERE SPFarmID = @SPFarmID)
DELETE FROM dbo.SPMetricGroupServer WHERE SPServerID IN (SELECT SPServerID FROM dbo.SPMonitoredServer WHERE SPFarmID = @SPFarmID)
DELETE FROM dbo.SPMetricThreshold WHERE SPFarmID = @SPFarmID
    OR SPServerID IN (SELECT SPServerID FROM dbo.SPMonitoredServer WHERE SPFarmID = @SPFarmID)
DELETE FROM dbo.SPAlertResponseFarms WHERE SPFarmID = @SPFarmID
DELETE FROM dbo.SPMonitoredServer WHERE SPFarmID = @SPFarmID
DELETE FROM dbo.SPMonitorConfig WHERE SPFarmID = @SPFarmID
UPDATE dbo.SPWebApplication SET IsDeleted = 1, DeletedWhen = getutcdate() WHERE SPFarmID = @SPFarmID AND IsDeleted = 0
DELETE FROM dbo.SPMonitoredFarm WHERE SPFarmID = @SPFarmID
GO

CREATE PROCEDURE dbo.p_GetSPMonitoredFarms
AS
SELECT * FROM dbo.SPMonitoredFarm ORDER BY FarmName
GO

CREATE PROCEDURE dbo.p_GetSPMonitoredFarm_byID
    @SPFarmID int
AS
SELECT * FROM dbo.SPMonitoredFarm WHERE SPFarmID = @SPFarmID
GO

CREATE PROCEDURE dbo.p_GetSPMonitoredFarm_byName
    @FarmName nvarchar(256)
AS
SELECT * FROM dbo.SPMonitoredFarm WHERE FarmName = @FarmName
GO

CREATE PROCEDURE dbo.p_GetSPMonitoredFarm_byPageID
    @SPMonitoredPageID int
AS
SELECT f.* FROM dbo.SPMonitoredFarm f
WHERE f.SPFarmID IN (SELECT w.SPFarmID FROM dbo.SPMonitoredPage p
                     JOIN dbo.SPSite s ON s.SPSiteID = p.SPSiteID
                     JOIN dbo.SPWebApplication w ON w.WebAppID = s.WebAppID
                     WHERE p.SPMonitoredPageID = @SPMonitoredPageID)
GO

-- The number of active web front ends of a farm, in the first column.
CREATE PROCEDURE dbo.p_GetSPMonitoredFarms_WFECount
    @SPFarmID int
AS
SELECT COUNT(*) AS WFECount FROM dbo.SPMonitoredServer WHERE SPFarmID = @SPFarmID AND Active = 1 AND UsedAsWFEHost = 1
GO

-- Servers
CREATE PROCEDURE dbo.p_AddSPMonitoredServer
    @SPFarmID int, @SPServerID int = 0, @ServerName nvarchar(256), @RegisteredDate datetime = NULL, @OperatingSystem nvarchar(256) = NULL,
    @Manufacturer nvarchar(256) = NULL, @PhysicalCPUs int = 0, @LogicalCPUs int = 0, @UsedAsSQLHost bit = 0, @SQLServerID int = 0,
    @UsedAsWFEHost bit = 0, @OSVersion nvarchar(64) = NULL, @ServicePackMajorVersion nvarchar(16) = NULL,
    @ServicePackMinorVersion nvarchar(16) = NULL, @Active bit = 1, @UsedAsURL bit = 0, @LicenseAllocated bit = 0,
    @DontAutoLicense bit = 0, @UsedAsDedicatedMailServer bit = 0, @UsedAsMailServer bit = 0, @UsedAsSPServer bit = 0,
    @ManuallyAdded bit = 0, @IsSQLClusterMain bit = 0, @IsSQLClusterNode bit = 0, @SQLClusterName nvarchar(256) = NULL
AS
-- A server is known by its ID or, when it is new to the caller, by its farm and name; an existing
-- one keeps its registration date.
IF NOT EXISTS (SELECT 1 FROM dbo.SPMonitoredServer WHERE SPServerID = @SPServerID)
    SELECT @SPServerID = SPServerID FROM dbo.SPMonitoredServer WHERE SPFarmID = @SPFarmID AND ServerName = @ServerName
IF EXISTS (SELECT 1 FROM dbo.SPMonitoredServer WHERE SPServerID = @SPServerID)
    UPDATE dbo.SPMonitoredServer SET SPFarmID = @SPFarmID, ServerName = @ServerName,
        OperatingSystem = ISNULL(@OperatingSystem, N''), Manufacturer = ISNULL(@Manufacturer, N''),
        PhysicalCPUs = ISNULL(@PhysicalCPUs, 0), LogicalCPUs = ISNULL(@LogicalCPUs, 0), UsedAsSQLHost = ISNULL(@UsedAsSQLHost, 0),
        SQLServerID = ISNULL(@SQLServerID, 0), UsedAsWFEHost = ISNULL(@UsedAsWFEHost, 0), OSVersion = ISNULL(@OSVersion, N''),
        ServicePackMajorVersion = ISNULL(@ServicePackMajorVersion, N''), ServicePackMinorVersion = ISNULL(@ServicePackMinorVersion, N''),
        Active = ISNULL(@Active, 1), UsedAsURL = ISNULL(@UsedAsURL, 0), LicenseAllocated = ISNULL(@LicenseAllocated, 0),
        DontAutoLicense = ISNULL(@DontAutoLicense, 0), UsedAsDedicatedMailServer = ISNULL(@UsedAsDedicatedMailServer, 0),
        UsedAsMailServer = ISNULL(@UsedAsMailServer, 0), UsedAsSPServer = ISNULL(@UsedAsSPServer, 0),
        ManuallyAdded = ISNULL(@ManuallyAdded, 0), IsSQLClusterMain = ISNULL(@IsSQLClusterMain, 0),
        IsSQLClusterNode = ISNULL(@IsSQLClusterNode, 0), SQLClusterName = @SQLClusterName
    WHERE SPServerID = @SPServerID
ELSE
BEGIN
    INSERT INTO dbo.SPMonitoredServer (SPFarmID, ServerName, RegisteredDate, OperatingSystem, Manufacturer, PhysicalCPUs, LogicalCPUs,
        UsedAsSQLHost, SQLServerID, UsedAsWFEHost, OSVersion, ServicePackMajorVersion, ServicePackMinorVersion, Active, UsedAsURL,
        LicenseAllocated, DontAutoLicense, UsedAsDedicatedMailServer, UsedAsMailServer, UsedAsSPServer, ManuallyAdded,
        IsSQLClusterMain, IsSQLClusterNode, SQLClusterName)
    VALUES (@SPFarmID, @ServerName, getutcdate(), ISNULL(@OperatingSystem, N''), ISNULL(@Manufacturer, N''), ISNULL(@PhysicalCPUs, 0),
        ISNULL(@LogicalCPUs, 0), ISNULL(@UsedAsSQLHost, 0), ISNULL(@SQLServerID, 0), ISNULL(@UsedAsWFEHost, 0), ISNULL(@OSVersion, N''),
        ISNULL(@ServicePackMajorVersion, N''), ISNULL(@ServicePackMinorVersion, N''), ISNULL(@Active, 1), ISNULL(@UsedAsURL, 0),
        ISNULL(@LicenseAllocated, 0), ISNULL(@DontAutoLicense, 0), ISNULL(@UsedAsDedicatedMailServer, 0), ISNULL(@UsedAsMailServer, 0),
        ISNULL(@UsedAsSPServer, 0), ISNULL(@ManuallyAdded, 0), ISNULL(@IsSQLClusterMain, 0), ISNULL(@IsSQLClusterNode, 0), @SQLClusterName)
    SET @SPServerID = SCOPE_IDENTITY()
END
SELECT SPServerID, RegisteredDate FROM dbo.SPMonitoredServer WHERE SPServerID = @SPServerID
GO

-- Removes a server with what hangs on it; its statistics are left to grooming.
CREATE PROCEDURE dbo.p_DeleteSPMonitoredServer
    @SPServerID int
AS
DELETE FROM dbo.SPServerPageActivation WHERE SPServerID = @SPServerID
DELETE FROM dbo.SPServerService WHERE SPServerID = @SPServerID
DELETE FROM dbo.SPMetricGroupServer WHERE SPServerID = @SPServerID
DELETE FROM dbo.SPMetricThreshold WHERE SPServerID = @SPServerID
DELETE FROM dbo.SPAlertResponseServers WHERE SPServerID = @SPServerID
UPDATE dbo.SPAlert SET Active = 0 WHERE SPServerID = @SPServerID AND Active = 1
DELETE FROM dbo.SPMonitoredServer WHERE SPServerID = @SPServerID
GO

CREATE PROCEDURE dbo.p_GetSPMonitoredServers
AS
SELECT * FROM dbo.SPMonitoredServer ORDER BY SPFarmID, ServerName
GO

-- The servers that count for monitoring: active ones, without the URL-only and cluster entries.
CREATE PROCEDURE dbo.p_GetSPMonitoredServers2
AS
SELECT * FROM dbo.SPMonitoredServer
WHERE Active = 1 AND UsedAsURL = 0 AND IsSQLClusterMain = 0
ORDER BY SPFarmID, ServerName
GO

CREATE PROCEDURE dbo.p_GetSPMonitoredServer_byID
    @SPServerID int
AS
SELECT * FROM dbo.SPMonitoredServer WHERE SPServerID = @SPServerID
GO

CREATE PROCEDURE dbo.p_GetSPMonitoredServer_byName
    @SPFarmID int, @ServerName nvarchar(256)
AS
SELECT * FROM dbo.SPMonitoredServer WHERE SPFarmID = @SPFarmID AND ServerName = @ServerName
GO

CREATE PROCEDURE dbo.p_GetSPMonitoredServers_bySPFarmID
    @SPFarmID int
AS
SELECT * FROM dbo.SPMonitoredServer WHERE SPFarmID = @SPFarmID ORDER BY ServerName
GO

-- All servers of the page's farm.
CREATE PROCEDURE dbo.p_GetSPMonitoredServers_byPageID
    @SPMonitoredPageID int
AS
SELECT srv.* FROM dbo.SPMonitoredServer srv
WHERE srv.SPFarmID IN (SELECT w.SPFarmID FROM dbo.SPMonitoredPage p
                       JOIN dbo.SPSite s ON s.SPSiteID = p.SPSiteID
                       JOIN dbo.SPWebApplication w ON w.WebAppID = s.WebAppID
                       WHERE p.SPMonitoredPageID = @SPMonitoredPageID)
ORDER BY srv.ServerName
GO

-- The active web front ends of the page's farm.
CREATE PROCEDURE dbo.p_GetSPMonitoredServers_WFEbyPageID
    @SPMonitoredPageID int
AS
SELECT srv.* FROM dbo.SPMonitoredServer srv
WHERE srv.Active = 1 AND srv.UsedAsWFEHost = 1
  AND srv.SPFarmID IN (SELECT w.SPFarmID FROM dbo.SPMonitoredPage p
                       JOIN dbo.SPSite s ON s.SPSiteID = p.SPSiteID
                       JOIN dbo.SPWebApplication w ON w.WebAppID = s.WebAppID
                       WHERE p.SPMonitoredPageID = @SPMonitoredPageID)
ORDER BY srv.ServerName
GO

-- The active web front ends and URL hosts of the page's farm.
CREATE PROCEDURE dbo.p_GetSPMonitoredServers_WFEorURLbyPageID
    @SPMonitoredPageID int
AS
SELECT srv.* FROM dbo.SPMonitoredServer srv
WHERE srv.Active = 1 AND (srv.UsedAsWFEHost = 1 OR srv.UsedAsURL = 1)
  AND srv.SPFarmID IN (SELECT w.SPFarmID FROM dbo.SPMonitoredPage p
                       JOIN dbo.SPSite s ON s.SPSiteID = p.SPSiteID
                       JOIN dbo.SPWebApplication w ON w.WebAppID = s.WebAppID
                       WHERE p.SPMonitoredPageID = @SPMonitoredPageID)
ORDER BY srv.ServerName
GO

-- The servers a page is loaded from: those whose activation for it is on.
CREATE PROCEDURE dbo.p_GetSPMonitoredServers_activeForPage
    @SPMonitoredPageID int
AS
SELECT srv.* FROM dbo.SPMonitoredServer srv
JOIN dbo.SPServerPageActivation a ON a.SPServerID = srv.SPServerID
WHERE a.SPMonitoredPageID = @SPMonitoredPageID AND a.Active = 1 AND srv.Active = 1
ORDER BY srv.ServerName
GO

CREATE PROCEDURE dbo.p_GetSPMonitoredServers_byMetricGroup
    @MetricGroup int
AS
SELECT srv.* FROM dbo.SPMonitoredServer srv
WHERE srv.SPServerID IN (SELECT SPServerID FROM dbo.SPMetricGroupServer WHERE MetricGroup = @MetricGroup)
ORDER BY srv.SPFarmID, srv.ServerName
GO

CREATE PROCEDURE dbo.p_AddSPServerService
    @SPServerID int, @ServiceTypeName nvarchar(256)
AS
IF NOT EXISTS (SELECT 1 FROM dbo.SPServerService WHERE SPServerID = @SPServerID AND ServiceTypeName = @ServiceTypeName)
    INSERT INTO dbo.SPServerService (SPServerID, ServiceTypeName) VALUES (@SPServerID, @ServiceTypeName)
SELECT SPServerID, ServiceTypeName FROM dbo.SPServerService WHERE SPServerID = @SPServerID AND ServiceTypeName = @ServiceTypeName
GO

CREATE PROCEDURE dbo.p_GetSPServerServices_bySPServerID
    @SPServerID int
AS
SELECT SPServerID, ServiceTypeName FROM dbo.SPServerService WHERE SPServerID = @SPServerID ORDER BY ServiceTypeName
GO

-- Connection settings (ciid 0 or unknown adds a new one)
CREATE PROCEDURE dbo.p_AddSPConnectionInfo
    @ciid int = 0, @option1 nvarchar(512) = NULL, @option2 nvarchar(2048) = NULL
AS
IF EXISTS (SELECT 1 FROM dbo.SPConnectionInfo WHERE ciid = @ciid)
    UPDATE dbo.SPConnectionInfo SET option1 = ISNULL(@option1, N''), option2 = ISNULL(@option2, N'') WHERE ciid = @ciid
ELSE
BEGIN
    INSERT INTO dbo.SPConnectionInfo (option1, option2) VALUES (ISNULL(@option1, N''), ISNULL(@option2, N''))
    SET @ciid = SCOPE_IDENTITY()
END
SELECT ciid, option1, option2 FROM dbo.SPConnectionInfo WHERE ciid = @ciid
GO

CREATE PROCEDURE dbo.p_GetSPConnectionInfo
    @ciid int
AS
SELECT ciid, option1, option2 FROM dbo.SPConnectionInfo WHERE ciid = @ciid
GO

CREATE PROCEDURE dbo.p_GetSPConnectionInfo_all
AS
SELECT ciid, option1, option2 FROM dbo.SPConnectionInfo ORDER BY ciid
GO

-- Job schedules, one per job and farm
CREATE PROCEDURE dbo.p_AddSPMonitorConfig
    @SPConfigID int = 0, @SPFarmID int, @JobName nvarchar(128), @Active bit = 1, @RunEvery int = 0, @LastRun datetime = NULL,
    @LastRunScheduled datetime = NULL, @UseInterval bit = 1, @RunAtTime datetime = NULL, @DowSunday bit = 1, @DowMonday bit = 1,
    @DowTuesday bit = 1, @DowWednesday bit = 1, @DowThursday bit = 1, @DowFriday bit = 1, @DowSaturday bit = 1
AS
IF NOT EXISTS (SELECT 1 FROM dbo.SPMonitorConfig WHERE SPConfigID = @SPConfigID)
    SELECT @SPConfigID = SPConfigID FROM dbo.SPMonitorConfig WHERE SPFarmID = @SPFarmID AND JobName = @JobName
IF EXISTS (SELECT 1 FROM dbo.SPMonitorConfig WHERE SPConfigID = @SPConfigID)
    UPDATE dbo.SPMonitorConfig SET SPFarmID = @SPFarmID, JobName = @JobName, Active = ISNULL(@Active, 1), RunEvery = ISNULL(@RunEvery, 0),
        LastRun = ISNULL(@LastRun, LastRun), LastRunScheduled = ISNULL(@LastRunScheduled, LastRunScheduled),
        UseInterval = ISNULL(@UseInterval, 1), RunAtTime = ISNULL(@RunAtTime, RunAtTime), DowSunday = ISNULL(@DowSunday, 1),
        DowMonday = ISNULL(@DowMonday, 1), DowTuesday = ISNULL(@DowTuesday, 1), DowWednesday = ISNULL(@DowWednesday, 1),
        DowThursday = ISNULL(@DowThursday, 1), DowFriday = ISNULL(@DowFriday, 1), DowSaturday = ISNULL(@DowSaturday, 1)
    WHERE SPConfigID = @SPConfigID
ELSE
BEGIN
    INSERT INTO dbo.SPMonitorConfig (SPFarmID, JobName, Active, RunEvery, LastRun, LastRunScheduled, UseInterval, RunAtTime,
        DowSunday, DowMonday, DowTuesday, DowWednesday, DowThursday, DowFriday, DowSaturday)
    VALUES (@SPFarmID, @JobName, ISNULL(@Active, 1), ISNULL(@RunEvery, 0), ISNULL(@LastRun, '17530101'), ISNULL(@LastRunScheduled, '17530101'),
        ISNULL(@UseInterval, 1), ISNULL(@RunAtTime, '17530101'), ISNULL(@DowSunday, 1), ISNULL(@DowMonday, 1), ISNULL(@DowTuesday, 1),
        ISNULL(@DowWednesday, 1), ISNULL(@DowThursday, 1), ISNULL(@DowFriday, 1), ISNULL(@DowSaturday, 1))
    SET @SPConfigID = SCOPE_IDENTITY()
END
SELECT * FROM dbo.SPMonitorConfig WHERE SPConfigID = @SPConfigID
GO

CREATE PROCEDURE dbo.p_GetSPMonitorConfig
    @SPFarmID int
AS
SELECT * FROM dbo.SPMonitorConfig WHERE SPFarmID = @SPFarmID ORDER BY JobName
GO

CREATE PROCEDURE dbo.p_GetSPMonitorConfig_byJobName
    @SPFarmID int, @JobName nvarchar(128)
AS
SELECT * FROM dbo.SPMonitorConfig WHERE SPFarmID = @SPFarmID AND JobName = @JobName
GO

CREATE PROCEDURE dbo.p_UpdateConfigLastRun_byJobNameFarmID
    @JobName nvarchar(128), @SPFarmID int, @LastRun datetime
AS
UPDATE dbo.SPMonitorConfig SET LastRun = @LastRun WHERE JobName = @JobName AND SPFarmID = @SPFarmID
GO

CREATE PROCEDURE dbo.p_UpdateConfigLastRunScheduled_byJobNameFarmID
    @JobName nvarchar(128), @SPFarmID int, @LastRunScheduled datetime
AS
UPDATE dbo.SPMonitorConfig SET LastRunScheduled = @LastRunScheduled WHERE JobName = @JobName AND SPFarmID = @SPFarmID
GO

-- The same for a job in every farm.
CREATE PROCEDURE dbo.p_UpdateConfigLastRun_byJobName
    @JobName nvarchar(128), @LastRun datetime
AS
UPDATE dbo.SPMonitorConfig SET LastRun = @LastRun WHERE JobName = @JobName
GO

-- Repository settings (ISPDM.*), by name
CREATE PROCEDURE dbo.p_AddSPRepositoryInfo
    @Name nvarchar(128), @Value nvarchar(2048) = NULL
AS
IF EXISTS (SELECT 1 FROM dbo.SPRepositoryInfo WHERE Name = @Name)
    UPDATE dbo.SPRepositoryInfo SET Value = @Value WHERE Name = @Name
ELSE
    INSERT INTO dbo.SPRepositoryInfo (Name, Value) VALUES (@Name, @Value)
GO

CREATE PROCEDURE dbo.p_GetSPRepositoryInfo
AS
SELECT Name, Value FROM dbo.SPRepositoryInfo ORDER BY Name
GO

CREATE PROCEDURE dbo.p_GetSPRepositoryInfo_byName
    @Name nvarchar(128)
AS
SELECT Name, Value FROM dbo.SPRepositoryInfo WHERE Name = @Name
GO

-- Message texts
CREATE PROCEDURE dbo.p_AddSPMessageText
    @SPMessageTextID int, @Title nvarchar(256) = NULL, @MessageText nvarchar(max) = NULL
AS
IF EXISTS (SELECT 1 FROM dbo.SPMessageText WHERE SPMessageTextID = @SPMessageTextID)
    UPDATE dbo.SPMessageText SET Title = @Title, MessageText = ISNULL(@MessageText, N'') WHERE SPMessageTextID = @SPMessageTextID
ELSE
    INSERT INTO dbo.SPMessageText (SPMessageTextID, Title, MessageText) VALUES (@SPMessageTextID, @Title, ISNULL(@MessageText, N''))
GO

CREATE PROCEDURE dbo.p_GetSPMessageText
AS
SELECT SPMessageTextID, Title, MessageText FROM dbo.SPMessageText ORDER BY SPMessageTextID
GO

CREATE PROCEDURE dbo.p_GetSPMessageText_byID
    @SPMessageTextID int
AS
SELECT SPMessageTextID, Title, MessageText FROM dbo.SPMessageText WHERE SPMessageTextID = @SPMessageTextID
GO

-- The grooming job's log
CREATE PROCEDURE dbo.p_AddSPGroomingLog
    @RunID uniqueidentifier, @UTCRunDateTime datetime = NULL, @TableName nvarchar(256) = NULL, @UTCCutoffDateTime datetime = NULL,
    @RowsDeleted int = 0, @Succeeded bit = 1, @ErrorMessage nvarchar(4000) = NULL
AS
INSERT INTO dbo.SPGroomingLog (RunID, UTCRunDateTime, TableName, UTCCutoffDateTime, RowsDeleted, Succeeded, ErrorMessage)
VALUES (@RunID, ISNULL(@UTCRunDateTime, getutcdate()), ISNULL(@TableName, N''), @UTCCutoffDateTime, ISNULL(@RowsDeleted, 0),
    ISNULL(@Succeeded, 1), @ErrorMessage)
GO

CREATE PROCEDURE dbo.p_GetSPGroomingLog
AS
SELECT RunID, UTCRunDateTime, TableName, UTCCutoffDateTime, RowsDeleted, Succeeded, ErrorMessage FROM dbo.SPGroomingLog
ORDER BY UTCRunDateTime DESC, LogID
GO

CREATE PROCEDURE dbo.p_GetSPGroomingLog_byRunID
    @RunID uniqueidentifier
AS
SELECT RunID, UTCRunDateTime, TableName, UTCCutoffDateTime, RowsDeleted, Succeeded, ErrorMessage FROM dbo.SPGroomingLog
WHERE RunID = @RunID ORDER BY LogID
GO

-- Licence keys. The counts the licence check compares with the keys: the servers that are
-- monitored (active, without URL-only and cluster entries) and the farms.
CREATE PROCEDURE dbo.p_GetSPLicenseKeys
    @ReturnServerCount int = NULL OUTPUT, @ReturnFarmCount int = NULL OUTPUT, @ReturnInstanceName nvarchar(256) = NULL OUTPUT
AS
SELECT @ReturnServerCount = COUNT(*) FROM dbo.SPMonitoredServer WHERE Active = 1 AND UsedAsURL = 0 AND IsSQLClusterMain = 0
SELECT @ReturnFarmCount = COUNT(*) FROM dbo.SPMonitoredFarm WHERE Active = 1
SET @ReturnInstanceName = CAST(SERVERPROPERTY('ServerName') AS nvarchar(256))
SELECT LicenseKey, Comment, CreatedDateTime FROM dbo.SPLicenseKey ORDER BY CreatedDateTime, LicenseKey
GO

CREATE PROCEDURE dbo.p_GetSPLicenseCounts
AS
SELECT (SELECT COUNT(*) FROM dbo.SPMonitoredServer WHERE Active = 1 AND UsedAsURL = 0 AND IsSQLClusterMain = 0) AS ServerCount,
       (SELECT COUNT(*) FROM dbo.SPMonitoredFarm WHERE Active = 1) AS FarmCount,
       CAST(SERVERPROPERTY('ServerName') AS nvarchar(256)) AS InstanceName
GO

CREATE PROCEDURE dbo.p_AddSPLicenseKey
    @LicenseKey nvarchar(256), @Comment nvarchar(256) = NULL
AS
IF NOT EXISTS (SELECT 1 FROM dbo.SPLicenseKey WHERE LicenseKey = @LicenseKey)
    INSERT INTO dbo.SPLicenseKey (LicenseKey, Comment) VALUES (@LicenseKey, @Comment)
GO

-- A NULL key removes every key.
CREATE PROCEDURE dbo.p_DeleteSPLicenseKey
    @LicenseKey nvarchar(256) = NULL
AS
DELETE FROM dbo.SPLicenseKey WHERE @LicenseKey IS NULL OR LicenseKey = @LicenseKey
GO

-- The repository's version, as an output parameter.
CREATE PROCEDURE dbo.p_GetSPDBVersion
    @Version nvarchar(64) = NULL OUTPUT
AS
SET @Version = dbo.fn_GetDatabaseVersion()
GO

-- Brings the data of an older repository up to date after its schema was; VerifyInstallSchema has
-- already added what this version's tables lack. It records the version it leaves.
CREATE PROCEDURE dbo.p_RunUpgradeProcesses
AS
DECLARE @Version nvarchar(64)
SET @Version = dbo.fn_GetDatabaseVersion()
EXEC dbo.p_AddSPRepositoryInfo N'ISPDM.Global.DatabaseVersion', @Version
GO

-- Reorganizes the fragmented indexes of the repository's own tables, online.
CREATE PROCEDURE dbo.p_ReOrgSPIndexes
AS
SET NOCOUNT ON
DECLARE @sql nvarchar(1000), @index sysname, @table sysname
DECLARE indexes CURSOR LOCAL FAST_FORWARD FOR
    SELECT DISTINCT i.name, OBJECT_NAME(i.object_id)
    FROM sys.dm_db_index_physical_stats(DB_ID(), NULL, NULL, NULL, 'LIMITED') s
    JOIN sys.indexes i ON i.object_id = s.object_id AND i.index_id = s.index_id
    WHERE s.index_id > 0 AND s.page_count >= 8 AND s.avg_fragmentation_in_percent > 10
      AND OBJECTPROPERTY(i.object_id, 'IsUserTable') = 1
OPEN indexes
FETCH NEXT FROM indexes INTO @index, @table
WHILE @@FETCH_STATUS = 0
BEGIN
    SET @sql = N'ALTER INDEX ' + QUOTENAME(@index) + N' ON dbo.' + QUOTENAME(@table) + N' REORGANIZE'
    EXEC sp_executesql @sql
    FETCH NEXT FROM indexes INTO @index, @table
END
CLOSE indexes
DEALLOCATE indexes
GO
