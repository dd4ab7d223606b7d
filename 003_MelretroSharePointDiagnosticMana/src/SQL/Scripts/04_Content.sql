-- Procedures: SharePoint content (web applications, content databases, site collections, sites
-- and lists) and the statistics collected about it. "Largest" ranks by document size;
-- "FastestGrowing" by the growth in percent over the last 30 days, from the latest statistics
-- row of 30 or more days ago (Size30DaysAgo, 0 when there is none) to today's size. Farm 0 in
-- their _byFarm forms stands for every farm, as the console's reports send "<All Farms>".

-- Web applications
CREATE PROCEDURE dbo.p_AddSPWebApplication
    @SPFarmID int, @WebAppID nvarchar(64), @WebAppName nvarchar(256) = NULL, @RootURL nvarchar(1024) = NULL, @Port int = NULL,
    @ManagedPathCount int = NULL, @Created datetime = NULL, @CDBCount int = NULL, @CDBSizeSum bigint = NULL,
    @DocumentSizeSum bigint = NULL, @VersionSizeSum bigint = NULL, @IsDeleted bit = 0, @DeletedWhen datetime = NULL
AS
IF EXISTS (SELECT 1 FROM dbo.SPWebApplication WHERE WebAppID = @WebAppID)
    UPDATE dbo.SPWebApplication SET SPFarmID = @SPFarmID, WebAppName = @WebAppName, RootURL = @RootURL, Port = @Port,
        ManagedPathCount = @ManagedPathCount, Created = @Created, CDBCount = @CDBCount, CDBSizeSum = @CDBSizeSum,
        DocumentSizeSum = @DocumentSizeSum, VersionSizeSum = @VersionSizeSum, IsDeleted = ISNULL(@IsDeleted, 0),
        DeletedWhen = CASE WHEN ISNULL(@IsDeleted, 0) = 0 THEN NULL ELSE ISNULL(DeletedWhen, ISNULL(@DeletedWhen, getutcdate())) END
    WHERE WebAppID = @WebAppID
-- The new one is added, and its row returned, as p_AddSPWebApplication_NoUpdate does it.
EXEC dbo.p_AddSPWebApplication_NoUpdate @SPFarmID, @WebAppID, @WebAppName, @RootURL, @Port, @ManagedPathCount, @Created,
    @CDBCount, @CDBSizeSum, @DocumentSizeSum, @VersionSizeSum, @IsDeleted, @DeletedWhen
GO

-- Adds a web application that is not there yet; an existing one stays as it is.
CREATE PROCEDURE dbo.p_AddSPWebApplication_NoUpdate
    @SPFarmID int, @WebAppID nvarchar(64), @WebAppName nvarchar(256) = NULL, @RootURL nvarchar(1024) = NULL, @Port int = NULL,
    @ManagedPathCount int = NULL, @Created datetime = NULL, @CDBCount int = NULL, @CDBSizeSum bigint = NULL,
    @DocumentSizeSum bigint = NULL, @VersionSizeSum bigint = NULL, @IsDeleted bit = 0, @DeletedWhen datetime = NULL
AS
IF NOT EXISTS (SELECT 1 FROM dbo.SPWebApplication WHERE WebAppID = @WebAppID)
    INSERT INTO dbo.SPWebApplication (WebAppID, SPFarmID, WebAppName, RootURL, Port, ManagedPathCount, Created, CDBCount,
        CDBSizeSum, DocumentSizeSum, VersionSizeSum, IsDeleted, DeletedWhen)
    VALUES (@WebAppID, @SPFarmID, @WebAppName, @RootURL, @Port, @ManagedPathCount, @Created, @CDBCount, @CDBSizeSum,
        @DocumentSizeSum, @VersionSizeSum, ISNULL(@IsDeleted, 0), CASE WHEN ISNULL(@IsDeleted, 0) = 1 THEN ISNULL(@DeletedWhen, getutcdate()) END)
SELECT WebAppID, SPFarmID FROM dbo.SPWebApplication WHERE WebAppID = @WebAppID
GO

-- The same, for a farm known by name.
CREATE PROCEDURE dbo.p_AddSPWebApplication_byFarmName
    @FarmName nvarchar(256), @WebAppID nvarchar(64), @WebAppName nvarchar(256), @RootURL nvarchar(1024) = NULL, @Port int = NULL,
    @ManagedPathCount int = NULL, @Created datetime = NULL, @CDBCount int = NULL, @CDBSizeSum bigint = NULL,
    @DocumentSizeSum bigint = NULL, @VersionSizeSum bigint = NULL, @IsDeleted bit = 0
AS
DECLARE @SPFarmID int
SELECT @SPFarmID = SPFarmID FROM dbo.SPMonitoredFarm WHERE FarmName = @FarmName
IF @SPFarmID IS NULL
BEGIN
    RAISERROR (N'No monitored farm is named %s.', 16, 1, @FarmName)
    RETURN 1
END
EXEC dbo.p_AddSPWebApplication_NoUpdate @SPFarmID, @WebAppID, @WebAppName, @RootURL, @Port, @ManagedPathCount, @Created,
    @CDBCount, @CDBSizeSum, @DocumentSizeSum, @VersionSizeSum, @IsDeleted
GO

-- The web applications of a farm with the totals of their site collections.
CREATE PROCEDURE dbo.p_GetSPWebApplications
    @SPFarmID int
AS
SELECT w.*, ISNULL(sc.SiteCollections, 0) AS SiteCollections, ISNULL(sc.SiteCount, 0) AS SiteCount, ISNULL(sc.ListCount, 0) AS ListCount,
       ISNULL(sc.ListItemCount, 0) AS ListItemCount, ISNULL(sc.LibraryCount, 0) AS LibraryCount, ISNULL(sc.FolderCount, 0) AS FolderCount,
       ISNULL(sc.DocumentCount, 0) AS DocumentCount, ISNULL(sc.VersionCount, 0) AS VersionCount
FROM dbo.SPWebApplication w
LEFT JOIN (SELECT WebAppID, COUNT(*) AS SiteCollections, SUM(SiteCount) AS SiteCount, SUM(ListCount) AS ListCount,
                  SUM(ListItemCount) AS ListItemCount, SUM(LibraryCount) AS LibraryCount, SUM(FolderCount) AS FolderCount,
                  SUM(DocumentCount) AS DocumentCount, SUM(VersionCount) AS VersionCount
           FROM dbo.SPSiteCollection WHERE IsDeleted = 0 GROUP BY WebAppID) sc ON sc.WebAppID = w.WebAppID
WHERE w.SPFarmID = @SPFarmID AND w.IsDeleted = 0
ORDER BY w.WebAppName
GO

-- The same for the web applications that existed at a time.
CREATE PROCEDURE dbo.p_GetSPWebApplications_AsOfUTC
    @SPFarmID int, @AsOfUTC datetime
AS
SELECT w.*, ISNULL(sc.SiteCollections, 0) AS SiteCollections, ISNULL(sc.SiteCount, 0) AS SiteCount, ISNULL(sc.ListCount, 0) AS ListCount,
       ISNULL(sc.ListItemCount, 0) AS ListItemCount, ISNULL(sc.LibraryCount, 0) AS LibraryCount, ISNULL(sc.FolderCount, 0) AS FolderCount,
       ISNULL(sc.DocumentCount, 0) AS DocumentCount, ISNULL(sc.VersionCount, 0) AS VersionCount
FROM dbo.SPWebApplication w
LEFT JOIN (SELECT WebAppID, COUNT(*) AS SiteCollections, SUM(SiteCount) AS SiteCount, SUM(ListCount) AS ListCount,
                  SUM(ListItemCount) AS ListItemCount, SUM(LibraryCount) AS LibraryCount, SUM(FolderCount) AS FolderCount,
                  SUM(DocumentCount) AS DocumentCount, SUM(VersionCount) AS VersionCount
           FROM dbo.SPSiteCollection
           WHERE (Created IS NULL OR Created <= @AsOfUTC) AND (IsDeleted = 0 OR DeletedWhen > @AsOfUTC)
           GROUP BY WebAppID) sc ON sc.WebAppID = w.WebAppID
WHERE w.SPFarmID = @SPFarmID AND (w.Created IS NULL OR w.Created <= @AsOfUTC) AND (w.IsDeleted = 0 OR w.DeletedWhen > @AsOfUTC)
ORDER BY w.WebAppName
GO

CREATE PROCEDURE dbo.p_GetSPWebApplication
    @WebAppID nvarchar(64)
AS
SELECT w.*, ISNULL(sc.SiteCollections, 0) AS SiteCollections, ISNULL(sc.SiteCount, 0) AS SiteCount, ISNULL(sc.ListCount, 0) AS ListCount,
       ISNULL(sc.ListItemCount, 0) AS ListItemCount, ISNULL(sc.LibraryCount, 0) AS LibraryCount, ISNULL(sc.FolderCount, 0) AS FolderCount,
       ISNULL(sc.DocumentCount, 0) AS DocumentCount, ISNULL(sc.VersionCount, 0) AS VersionCount
FROM dbo.SPWebApplication w
LEFT JOIN (SELECT WebAppID, COUNT(*) AS SiteCollections, SUM(SiteCount) AS SiteCount, SUM(ListCount) AS ListCount,
                  SUM(ListItemCount) AS ListItemCount, SUM(LibraryCount) AS LibraryCount, SUM(FolderCount) AS FolderCount,
                  SUM(DocumentCount) AS DocumentCount, SUM(VersionCount) AS VersionCount
           FROM dbo.SPSiteCollection WHERE IsDeleted = 0 GROUP BY WebAppID) sc ON sc.WebAppID = w.WebAppID
WHERE w.WebAppID = @WebAppID
GO

CREATE PROCEDURE dbo.p_GetSPWebApplications_Largest_byFarm
    @SPFarmID int, @RecordCount int
AS
SELECT TOP (@RecordCount) * FROM dbo.SPWebApplication
WHERE (@SPFarmID = 0 OR SPFarmID = @SPFarmID) AND IsDeleted = 0
ORDER BY ISNULL(DocumentSizeSum, 0) DESC
GO

CREATE PROCEDURE dbo.p_GetSPWebApplications_FastestGrowing_byFarm
    @SPFarmID int, @RecordCount int
AS
SELECT TOP (@RecordCount) g.* FROM (
    SELECT w.*, ISNULL(ago.DocumentSizeSum, 0) AS Size30DaysAgo,
           CAST((ISNULL(w.DocumentSizeSum, 0) - ago.DocumentSizeSum) * 100.0 / NULLIF(ago.DocumentSizeSum, 0) AS decimal(18, 2)) AS SizeGrowth
    FROM dbo.SPWebApplication w
    OUTER APPLY (SELECT TOP 1 s.DocumentSizeSum FROM dbo.SPWebAppStats s
                 WHERE s.WebAppID = w.WebAppID AND s.UTCCollectionDateTime <= DATEADD(day, -30, getutcdate())
                 ORDER BY s.UTCCollectionDateTime DESC) ago
    WHERE (@SPFarmID = 0 OR w.SPFarmID = @SPFarmID) AND w.IsDeleted = 0) g
ORDER BY ISNULL(g.SizeGrowth, 0) DESC, ISNULL(g.DocumentSizeSum, 0) DESC
GO

-- Web application statistics
CREATE PROCEDURE dbo.p_InsertSPWebAppStats
    @WebAppID nvarchar(64), @UTCCollectionDateTime datetime, @TimeDeltaInSeconds float = 0, @SiteCollectionCount int = 0,
    @ManagedPathCount int = 0, @CDBCount int = 0, @CDBSizeSum bigint = 0, @DocumentSizeSum bigint = 0, @VersionSizeSum bigint = 0,
    @ServerQuerySucceeded bit = 1, @ErrorMessage nvarchar(4000) = NULL, @Incomplete bit = 0
AS
INSERT INTO dbo.SPWebAppStats (WebAppID, UTCCollectionDateTime, TimeDeltaInSeconds, SiteCollectionCount, ManagedPathCount, CDBCount,
    CDBSizeSum, DocumentSizeSum, VersionSizeSum, ServerQuerySucceeded, ErrorMessage, Incomplete)
VALUES (@WebAppID, @UTCCollectionDateTime, ISNULL(@TimeDeltaInSeconds, 0), ISNULL(@SiteCollectionCount, 0), ISNULL(@ManagedPathCount, 0),
    ISNULL(@CDBCount, 0), ISNULL(@CDBSizeSum, 0), ISNULL(@DocumentSizeSum, 0), ISNULL(@VersionSizeSum, 0), ISNULL(@ServerQuerySucceeded, 1),
    @ErrorMessage, ISNULL(@Incomplete, 0))
SELECT * FROM dbo.SPWebAppStats WHERE WebAppID = @WebAppID AND UTCCollectionDateTime = @UTCCollectionDateTime
GO

CREATE PROCEDURE dbo.p_GetSPWebAppStats
AS
SELECT * FROM dbo.SPWebAppStats ORDER BY WebAppID, UTCCollectionDateTime
GO

CREATE PROCEDURE dbo.p_GetSPWebAppStats_bySPFarmID
    @SPFarmID int
AS
SELECT s.* FROM dbo.SPWebAppStats s JOIN dbo.SPWebApplication w ON w.WebAppID = s.WebAppID
WHERE w.SPFarmID = @SPFarmID
ORDER BY s.WebAppID, s.UTCCollectionDateTime
GO

CREATE PROCEDURE dbo.p_GetSPWebAppStats_bySPFarmID_wMax
    @SPFarmID int, @StatCount int
AS
SELECT TOP (@StatCount) s.* FROM dbo.SPWebAppStats s JOIN dbo.SPWebApplication w ON w.WebAppID = s.WebAppID
WHERE w.SPFarmID = @SPFarmID
ORDER BY s.UTCCollectionDateTime DESC
GO

CREATE PROCEDURE dbo.p_GetSPWebAppStats_byWebAppID_wMax
    @WebAppID nvarchar(64), @StatCount int
AS
SELECT TOP (@StatCount) * FROM dbo.SPWebAppStats WHERE WebAppID = @WebAppID ORDER BY UTCCollectionDateTime DESC
GO

-- Per web application of the farm, its latest statistics of 30 or more days ago.
CREATE PROCEDURE dbo.p_GetSPWebAppStats_bySPFarmID_30daysago
    @SPFarmID int
AS
SELECT ago.* FROM dbo.SPWebApplication w
CROSS APPLY (SELECT TOP 1 s.* FROM dbo.SPWebAppStats s
             WHERE s.WebAppID = w.WebAppID AND s.UTCCollectionDateTime <= DATEADD(day, -30, getutcdate())
             ORDER BY s.UTCCollectionDateTime DESC) ago
WHERE w.SPFarmID = @SPFarmID
GO

-- Content databases. A database in use has no EndDate; an EndDate closes its current row, and a
-- database that comes back starts a new one.
CREATE PROCEDURE dbo.p_InsertSPWebAppContentDB
    @WebAppID nvarchar(64), @DBGuid nvarchar(64), @DBName nvarchar(256) = NULL, @Server nvarchar(256) = NULL, @Size bigint = 0,
    @LogSize bigint = 0, @WarningSiteCount int = 0, @MaxSiteCount int = 0, @EndDate datetime = NULL
AS
IF EXISTS (SELECT 1 FROM dbo.SPWebAppContentDB WHERE WebAppID = @WebAppID AND DBGuid = @DBGuid AND EndDate IS NULL)
    UPDATE dbo.SPWebAppContentDB SET DBName = ISNULL(@DBName, DBName), Server = ISNULL(@Server, Server), Size = ISNULL(@Size, 0),
        LogSize = ISNULL(@LogSize, 0), WarningSiteCount = ISNULL(@WarningSiteCount, 0), MaxSiteCount = ISNULL(@MaxSiteCount, 0),
        EndDate = @EndDate
    WHERE WebAppID = @WebAppID AND DBGuid = @DBGuid AND EndDate IS NULL
ELSE IF @EndDate IS NULL
    INSERT INTO dbo.SPWebAppContentDB (WebAppID, DBGuid, DBName, Server, Size, LogSize, WarningSiteCount, MaxSiteCount, StartDate)
    VALUES (@WebAppID, @DBGuid, ISNULL(@DBName, N''), ISNULL(@Server, N''), ISNULL(@Size, 0), ISNULL(@LogSize, 0),
        ISNULL(@WarningSiteCount, 0), ISNULL(@MaxSiteCount, 0), getutcdate())
SELECT TOP 1 * FROM dbo.SPWebAppContentDB WHERE WebAppID = @WebAppID AND DBGuid = @DBGuid ORDER BY StartDate DESC
GO

CREATE PROCEDURE dbo.p_GetSPWebAppContentDB
AS
SELECT * FROM dbo.SPWebAppContentDB WHERE EndDate IS NULL ORDER BY WebAppID, DBName
GO

CREATE PROCEDURE dbo.p_GetSPWebAppContentDB_bySPFarmID
    @SPFarmID int
AS
SELECT c.* FROM dbo.SPWebAppContentDB c JOIN dbo.SPWebApplication w ON w.WebAppID = c.WebAppID
WHERE w.SPFarmID = @SPFarmID AND c.EndDate IS NULL
ORDER BY c.WebAppID, c.DBName
GO

CREATE PROCEDURE dbo.p_GetSPWebAppContentDB_byWebAppID
    @WebAppID nvarchar(64)
AS
SELECT * FROM dbo.SPWebAppContentDB WHERE WebAppID = @WebAppID AND EndDate IS NULL ORDER BY DBName
GO

-- The site collections a content database holds now.
CREATE PROCEDURE dbo.p_GetSPWebAppContentDB_SiteCount
    @WebAppID nvarchar(64), @DBGuid nvarchar(64)
AS
SELECT COUNT(*) AS CurrentSiteCount FROM dbo.SPSiteCollection WHERE WebAppID = @WebAppID AND DBGuid = @DBGuid AND IsDeleted = 0
GO

-- Content database statistics
CREATE PROCEDURE dbo.p_InsertSPWebAppCDBStats
    @WebAppID nvarchar(64), @UTCCollectionDateTime datetime, @TimeDeltaInSeconds float = 0, @DBGuid nvarchar(64), @Size bigint = 0,
    @LogSize bigint = 0, @WarningSiteCount int = 0, @MaxSiteCount int = 0, @ServerQuerySucceeded bit = 1, @ErrorMessage nvarchar(4000) = NULL
AS
INSERT INTO dbo.SPWebAppCDBStats (WebAppID, DBGuid, UTCCollectionDateTime, TimeDeltaInSeconds, Size, LogSize, WarningSiteCount,
    MaxSiteCount, ServerQuerySucceeded, ErrorMessage)
VALUES (@WebAppID, @DBGuid, @UTCCollectionDateTime, ISNULL(@TimeDeltaInSeconds, 0), ISNULL(@Size, 0), ISNULL(@LogSize, 0),
    ISNULL(@WarningSiteCount, 0), ISNULL(@MaxSiteCount, 0), ISNULL(@ServerQuerySucceeded, 1), @ErrorMessage)
SELECT * FROM dbo.SPWebAppCDBStats WHERE WebAppID = @WebAppID AND DBGuid = @DBGuid AND UTCCollectionDateTime = @UTCCollectionDateTime
GO

CREATE PROCEDURE dbo.p_GetSPWebAppCDBStats
AS
SELECT * FROM dbo.SPWebAppCDBStats ORDER BY WebAppID, DBGuid, UTCCollectionDateTime
GO

CREATE PROCEDURE dbo.p_GetSPWebAppCDBStats_bySPFarmID
    @SPFarmID int
AS
SELECT s.* FROM dbo.SPWebAppCDBStats s JOIN dbo.SPWebApplication w ON w.WebAppID = s.WebAppID
WHERE w.SPFarmID = @SPFarmID
ORDER BY s.WebAppID, s.DBGuid, s.UTCCollectionDateTime
GO

CREATE PROCEDURE dbo.p_GetSPWebAppCDBStats_bySPFarmID_wMax
    @SPFarmID int, @StatCount int
AS
SELECT TOP (@StatCount) s.* FROM dbo.SPWebAppCDBStats s JOIN dbo.SPWebApplication w ON w.WebAppID = s.WebAppID
WHERE w.SPFarmID = @SPFarmID
ORDER BY s.UTCCollectionDateTime DESC
GO

CREATE PROCEDURE dbo.p_GetSPWebAppCDBStats_byWebAppDBGuid_wMax
    @WebAppID nvarchar(64), @DBGuid nvarchar(64), @StatCount int
AS
SELECT TOP (@StatCount) * FROM dbo.SPWebAppCDBStats WHERE WebAppID = @WebAppID AND DBGuid = @DBGuid ORDER BY UTCCollectionDateTime DESC
GO

-- Farm statistics
CREATE PROCEDURE dbo.p_InsertSPFarmStats
    @SPFarmID int, @UTCCollectionDateTime datetime, @TimeDeltaInSeconds float = 0, @ContentDBCount int = 0, @ConfigDBName nvarchar(256) = NULL,
    @ConfigDBServer nvarchar(256) = NULL, @ConfigDBSizeInKB bigint = 0, @WebApplicationCount int = 0, @WebApplicationsTotalSize bigint = 0,
    @WebApplicationsTotalDocSize bigint = 0, @WebApplicationsTotalVersionSize bigint = 0, @WebAppsTotalManagedPaths int = 0,
    @ServerQuerySucceeded bit = 1, @ErrorMessage nvarchar(4000) = NULL, @Incomplete bit = 0
AS
INSERT INTO dbo.SPFarmStats (SPFarmID, UTCCollectionDateTime, TimeDeltaInSeconds, ConfigDBName, ConfigDBServer, ContentDBCount,
    ConfigDBSizeInKB, WebApplicationCount, WebApplicationsTotalSize, WebApplicationsTotalDocSize, WebApplicationsTotalVersionSize,
    WebAppsTotalManagedPaths, ServerQuerySucceeded, ErrorMessage, Incomplete)
VALUES (@SPFarmID, @UTCCollectionDateTime, ISNULL(@TimeDeltaInSeconds, 0), ISNULL(@ConfigDBName, N''), ISNULL(@ConfigDBServer, N''), ISNULL(@ContentDBCount, 0),
    ISNULL(@ConfigDBSizeInKB, 0), ISNULL(@WebApplicationCount, 0), ISNULL(@WebApplicationsTotalSize, 0), ISNULL(@WebApplicationsTotalDocSize, 0),
    ISNULL(@WebApplicationsTotalVersionSize, 0), ISNULL(@WebAppsTotalManagedPaths, 0), ISNULL(@ServerQuerySucceeded, 1), @ErrorMessage,
    ISNULL(@Incomplete, 0))
SELECT * FROM dbo.SPFarmStats WHERE SPFarmID = @SPFarmID AND UTCCollectionDateTime = @UTCCollectionDateTime
GO

CREATE PROCEDURE dbo.p_GetSPFarmStats
AS
SELECT * FROM dbo.SPFarmStats ORDER BY SPFarmID, UTCCollectionDateTime
GO

CREATE PROCEDURE dbo.p_GetSPFarmStats_bySPFarmID
    @SPFarmID int
AS
SELECT * FROM dbo.SPFarmStats WHERE SPFarmID = @SPFarmID ORDER BY UTCCollectionDateTime
GO

CREATE PROCEDURE dbo.p_GetSPFarmStats_bySPFarmID_wMax
    @SPFarmID int, @StatCount int
AS
SELECT TOP (@StatCount) * FROM dbo.SPFarmStats WHERE SPFarmID = @SPFarmID ORDER BY UTCCollectionDateTime DESC
GO

-- Site collections
CREATE PROCEDURE dbo.p_AddSPSiteCollection
    @SCID int = 0, @SiteCollectionGUID nvarchar(64), @WebAppID nvarchar(64), @URL nvarchar(1024) = NULL, @DBName nvarchar(256) = NULL,
    @DBGuid nvarchar(64) = NULL, @Created datetime = NULL, @SiteCount int = 0, @ListCount int = 0, @ListItemCount int = 0,
    @LibraryCount int = 0, @FolderCount int = 0, @DocumentCount int = 0, @DocumentSize bigint = 0, @VersionCount int = 0,
    @VersionSize bigint = 0, @IsDeleted bit = 0, @DeletedWhen datetime = NULL
AS
IF NOT EXISTS (SELECT 1 FROM dbo.SPSiteCollection WHERE SCID = @SCID)
    SELECT @SCID = SCID FROM dbo.SPSiteCollection WHERE WebAppID = @WebAppID AND SiteCollectionGUID = @SiteCollectionGUID
IF EXISTS (SELECT 1 FROM dbo.SPSiteCollection WHERE SCID = @SCID)
    UPDATE dbo.SPSiteCollection SET SiteCollectionGUID = @SiteCollectionGUID, WebAppID = @WebAppID, URL = ISNULL(@URL, URL),
        DBName = @DBName, DBGuid = @DBGuid, Created = @Created, SiteCount = ISNULL(@SiteCount, 0), ListCount = ISNULL(@ListCount, 0),
        ListItemCount = ISNULL(@ListItemCount, 0), LibraryCount = ISNULL(@LibraryCount, 0), FolderCount = ISNULL(@FolderCount, 0),
        DocumentCount = ISNULL(@DocumentCount, 0), DocumentSize = ISNULL(@DocumentSize, 0), VersionCount = ISNULL(@VersionCount, 0),
        VersionSize = ISNULL(@VersionSize, 0), IsDeleted = ISNULL(@IsDeleted, 0),
        DeletedWhen = CASE WHEN ISNULL(@IsDeleted, 0) = 0 THEN NULL ELSE ISNULL(DeletedWhen, ISNULL(@DeletedWhen, getutcdate())) END
    WHERE SCID = @SCID
-- The new one is added, and its SCID returned, as p_AddSPSiteCollection_NoUpdate does it.
EXEC dbo.p_AddSPSiteCollection_NoUpdate @SCID, @SiteCollectionGUID, @WebAppID, @URL, @DBName, @DBGuid, @Created, @SiteCount,
    @ListCount, @ListItemCount, @LibraryCount, @FolderCount, @DocumentCount, @DocumentSize, @VersionCount, @VersionSize,
    @IsDeleted, @DeletedWhen
GO

-- Adds a site collection that is not there yet; an existing one stays as it is.
CREATE PROCEDURE dbo.p_AddSPSiteCollection_NoUpdate
    @SCID int = 0, @SiteCollectionGUID nvarchar(64), @WebAppID nvarchar(64), @URL nvarchar(1024) = NULL, @DBName nvarchar(256) = NULL,
    @DBGuid nvarchar(64) = NULL, @Created datetime = NULL, @SiteCount int = 0, @ListCount int = 0, @ListItemCount int = 0,
    @LibraryCount int = 0, @FolderCount int = 0, @DocumentCount int = 0, @DocumentSize bigint = 0, @VersionCount int = 0,
    @VersionSize bigint = 0, @IsDeleted bit = 0, @DeletedWhen datetime = NULL
AS
DECLARE @NewSCID int
SELECT @NewSCID = SCID FROM dbo.SPSiteCollection WHERE SCID = @SCID OR (WebAppID = @WebAppID AND SiteCollectionGUID = @SiteCollectionGUID)
IF @NewSCID IS NULL
BEGIN
    INSERT INTO dbo.SPSiteCollection (SiteCollectionGUID, WebAppID, URL, DBName, DBGuid, Created, SiteCount, ListCount, ListItemCount,
        LibraryCount, FolderCount, DocumentCount, DocumentSize, VersionCount, VersionSize, IsDeleted, DeletedWhen)
    VALUES (@SiteCollectionGUID, @WebAppID, ISNULL(@URL, N''), @DBName, @DBGuid, @Created, ISNULL(@SiteCount, 0), ISNULL(@ListCount, 0),
        ISNULL(@ListItemCount, 0), ISNULL(@LibraryCount, 0), ISNULL(@FolderCount, 0), ISNULL(@DocumentCount, 0), ISNULL(@DocumentSize, 0),
        ISNULL(@VersionCount, 0), ISNULL(@VersionSize, 0), ISNULL(@IsDeleted, 0),
        CASE WHEN ISNULL(@IsDeleted, 0) = 1 THEN ISNULL(@DeletedWhen, getutcdate()) END)
    SET @NewSCID = SCOPE_IDENTITY()
END
SELECT SCID FROM dbo.SPSiteCollection WHERE SCID = @NewSCID
GO

CREATE PROCEDURE dbo.p_GetSPSiteCollections
    @WebAppID nvarchar(64)
AS
SELECT * FROM dbo.SPSiteCollection WHERE WebAppID = @WebAppID AND IsDeleted = 0 ORDER BY URL
GO

CREATE PROCEDURE dbo.p_GetSPSiteCollection
    @SCID int
AS
SELECT * FROM dbo.SPSiteCollection WHERE SCID = @SCID
GO

CREATE PROCEDURE dbo.p_GetSPSiteCollection_byWebAppSCGUID
    @WebAppID nvarchar(64), @SiteCollectionGUID nvarchar(64)
AS
SELECT * FROM dbo.SPSiteCollection WHERE WebAppID = @WebAppID AND SiteCollectionGUID = @SiteCollectionGUID
GO

CREATE PROCEDURE dbo.p_GetSPSiteCollections_byFarm
    @SPFarmID int
AS
SELECT sc.* FROM dbo.SPSiteCollection sc JOIN dbo.SPWebApplication w ON w.WebAppID = sc.WebAppID
WHERE w.SPFarmID = @SPFarmID AND sc.IsDeleted = 0
ORDER BY sc.URL
GO

CREATE PROCEDURE dbo.p_GetSPSiteCollections_Largest_byFarm
    @SPFarmID int, @RecordCount int
AS
SELECT TOP (@RecordCount) sc.* FROM dbo.SPSiteCollection sc JOIN dbo.SPWebApplication w ON w.WebAppID = sc.WebAppID
WHERE (@SPFarmID = 0 OR w.SPFarmID = @SPFarmID) AND sc.IsDeleted = 0
ORDER BY sc.DocumentSize DESC
GO

CREATE PROCEDURE dbo.p_GetSPSiteCollections_Largest_byWebApp
    @WebAppID nvarchar(64), @RecordCount int
AS
SELECT TOP (@RecordCount) * FROM dbo.SPSiteCollection WHERE WebAppID = @WebAppID AND IsDeleted = 0 ORDER BY DocumentSize DESC
GO

CREATE PROCEDURE dbo.p_GetSPSiteCollections_FastestGrowing_byFarm
    @SPFarmID int, @RecordCount int
AS
SELECT TOP (@RecordCount) g.* FROM (
    SELECT sc.*, ISNULL(ago.DocumentSize, 0) AS Size30DaysAgo,
           CAST((sc.DocumentSize - ago.DocumentSize) * 100.0 / NULLIF(ago.DocumentSize, 0) AS decimal(18, 2)) AS SizeGrowth
    FROM dbo.SPSiteCollection sc
    JOIN dbo.SPWebApplication w ON w.WebAppID = sc.WebAppID
    OUTER APPLY (SELECT TOP 1 s.DocumentSize FROM dbo.SPSiteCollectionStats s
                 WHERE s.SCID = sc.SCID AND s.UTCCollectionDateTime <= DATEADD(day, -30, getutcdate())
                 ORDER BY s.UTCCollectionDateTime DESC) ago
    WHERE (@SPFarmID = 0 OR w.SPFarmID = @SPFarmID) AND sc.IsDeleted = 0) g
ORDER BY ISNULL(g.SizeGrowth, 0) DESC, g.DocumentSize DESC
GO

CREATE PROCEDURE dbo.p_GetSPSiteCollections_FastestGrowing_byWebApp
    @WebAppID nvarchar(64), @RecordCount int
AS
SELECT TOP (@RecordCount) g.* FROM (
    SELECT sc.*, ISNULL(ago.DocumentSize, 0) AS Size30DaysAgo,
           CAST((sc.DocumentSize - ago.DocumentSize) * 100.0 / NULLIF(ago.DocumentSize, 0) AS decimal(18, 2)) AS SizeGrowth
    FROM dbo.SPSiteCollection sc
    OUTER APPLY (SELECT TOP 1 s.DocumentSize FROM dbo.SPSiteCollectionStats s
                 WHERE s.SCID = sc.SCID AND s.UTCCollectionDateTime <= DATEADD(day, -30, getutcdate())
                 ORDER BY s.UTCCollectionDateTime DESC) ago
    WHERE sc.WebAppID = @WebAppID AND sc.IsDeleted = 0) g
ORDER BY ISNULL(g.SizeGrowth, 0) DESC, g.DocumentSize DESC
GO

-- Site collection statistics
CREATE PROCEDURE dbo.p_InsertSPSiteCollectionStats
    @SCID int, @SiteCollectionGUID nvarchar(64) = NULL, @UTCCollectionDateTime datetime, @TimeDeltaInSeconds float = 0, @SiteCount int = 0,
    @ListCount int = 0, @ListItemCount int = 0, @LibraryCount int = 0, @FolderCount int = 0, @DocumentCount int = 0,
    @DocumentSize bigint = 0, @VersionCount int = 0, @VersionSize bigint = 0, @ServerQuerySucceeded bit = 1,
    @ErrorMessage nvarchar(4000) = NULL, @Incomplete bit = 0
AS
INSERT INTO dbo.SPSiteCollectionStats (SCID, UTCCollectionDateTime, SiteCollectionGUID, TimeDeltaInSeconds, SiteCount, ListCount,
    ListItemCount, LibraryCount, FolderCount, DocumentCount, DocumentSize, VersionCount, VersionSize, ServerQuerySucceeded,
    ErrorMessage, Incomplete)
VALUES (@SCID, @UTCCollectionDateTime, ISNULL(@SiteCollectionGUID, N''), ISNULL(@TimeDeltaInSeconds, 0), ISNULL(@SiteCount, 0),
    ISNULL(@ListCount, 0), ISNULL(@ListItemCount, 0), ISNULL(@LibraryCount, 0), ISNULL(@FolderCount, 0), ISNULL(@DocumentCount, 0),
    ISNULL(@DocumentSize, 0), ISNULL(@VersionCount, 0), ISNULL(@VersionSize, 0), ISNULL(@ServerQuerySucceeded, 1), @ErrorMessage,
    ISNULL(@Incomplete, 0))
SELECT * FROM dbo.SPSiteCollectionStats WHERE SCID = @SCID AND UTCCollectionDateTime = @UTCCollectionDateTime
GO

CREATE PROCEDURE dbo.p_GetSPSiteCollectionStats
AS
SELECT * FROM dbo.SPSiteCollectionStats ORDER BY SCID, UTCCollectionDateTime
GO

CREATE PROCEDURE dbo.p_GetSPSiteCollectionStats_bySCID
    @SCID int
AS
SELECT * FROM dbo.SPSiteCollectionStats WHERE SCID = @SCID ORDER BY UTCCollectionDateTime
GO

CREATE PROCEDURE dbo.p_GetSPSiteCollectionStats_bySCID_wMax
    @SCID int, @StatCount int
AS
SELECT TOP (@StatCount) * FROM dbo.SPSiteCollectionStats WHERE SCID = @SCID ORDER BY UTCCollectionDateTime DESC
GO

CREATE PROCEDURE dbo.p_GetSPSiteCollectionStats_bySPFarmID_wMax
    @SPFarmID int, @StatCount int
AS
SELECT TOP (@StatCount) s.* FROM dbo.SPSiteCollectionStats s
JOIN dbo.SPSiteCollection sc ON sc.SCID = s.SCID
JOIN dbo.SPWebApplication w ON w.WebAppID = sc.WebAppID
WHERE w.SPFarmID = @SPFarmID
ORDER BY s.UTCCollectionDateTime DESC
GO

CREATE PROCEDURE dbo.p_GetSPSiteCollectionStats_byWebAppID_wMax
    @WebAppID nvarchar(64), @StatCount int
AS
SELECT TOP (@StatCount) s.* FROM dbo.SPSiteCollectionStats s JOIN dbo.SPSiteCollection sc ON sc.SCID = s.SCID
WHERE sc.WebAppID = @WebAppID
ORDER BY s.UTCCollectionDateTime DESC
GO

-- Per site collection of the farm, its latest statistics of 30 or more days ago.
CREATE PROCEDURE dbo.p_GetSPSiteCollectionStats_bySPFarmID_30daysago
    @SPFarmID int
AS
SELECT ago.* FROM dbo.SPSiteCollection sc
JOIN dbo.SPWebApplication w ON w.WebAppID = sc.WebAppID
CROSS APPLY (SELECT TOP 1 s.* FROM dbo.SPSiteCollectionStats s
             WHERE s.SCID = sc.SCID AND s.UTCCollectionDateTime <= DATEADD(day, -30, getutcdate())
             ORDER BY s.UTCCollectionDateTime DESC) ago
WHERE w.SPFarmID = @SPFarmID
GO

-- Sites (webs)
CREATE PROCEDURE dbo.p_AddSPSite
    @SPSiteID int = 0, @WebAppID nvarchar(64), @SiteURL nvarchar(1024), @SCID int = 0, @Name nvarchar(256) = NULL, @Title nvarchar(256) = NULL,
    @ParentSPSiteID int = 0, @SharePointSiteID nvarchar(64) = NULL, @CreatedUTC datetime = NULL, @ListCount int = 0, @ListItemCount int = 0,
    @LibraryCount int = 0, @TotalFileCount int = 0, @TotalFolderCount int = 0, @TotalDocumentCount int = 0, @TotalDocumentSize bigint = 0,
    @TotalVersionCount int = 0, @TotalVersionSize bigint = 0, @IsDeleted bit = 0, @DeletedWhen datetime = NULL,
    @GatherSiteDataErrorCount int = 0
AS
-- A site is known by its ID or, when it is new to the caller, by its SharePoint ID (or else its
-- URL) within the web application.
IF NOT EXISTS (SELECT 1 FROM dbo.SPSite WHERE SPSiteID = @SPSiteID)
    SELECT @SPSiteID = SPSiteID FROM dbo.SPSite
    WHERE WebAppID = @WebAppID AND (SharePointSiteID = @SharePointSiteID OR (ISNULL(@SharePointSiteID, N'') = N'' AND SiteURL = @SiteURL))
IF EXISTS (SELECT 1 FROM dbo.SPSite WHERE SPSiteID = @SPSiteID)
    UPDATE dbo.SPSite SET WebAppID = @WebAppID, SiteURL = @SiteURL, SCID = ISNULL(@SCID, 0), Name = @Name, Title = @Title,
        ParentSPSiteID = ISNULL(@ParentSPSiteID, 0), SharePointSiteID = @SharePointSiteID, CreatedUTC = @CreatedUTC,
        ListCount = ISNULL(@ListCount, 0), ListItemCount = ISNULL(@ListItemCount, 0), LibraryCount = ISNULL(@LibraryCount, 0),
        TotalFileCount = ISNULL(@TotalFileCount, 0), TotalFolderCount = ISNULL(@TotalFolderCount, 0),
        TotalDocumentCount = ISNULL(@TotalDocumentCount, 0), TotalDocumentSize = ISNULL(@TotalDocumentSize, 0),
        TotalVersionCount = ISNULL(@TotalVersionCount, 0), TotalVersionSize = ISNULL(@TotalVersionSize, 0),
        IsDeleted = ISNULL(@IsDeleted, 0),
        DeletedWhen = CASE WHEN ISNULL(@IsDeleted, 0) = 0 THEN NULL ELSE ISNULL(DeletedWhen, ISNULL(@DeletedWhen, getutcdate())) END,
        GatherSiteDataErrorCount = ISNULL(@GatherSiteDataErrorCount, 0)
    WHERE SPSiteID = @SPSiteID
ELSE
BEGIN
    INSERT INTO dbo.SPSite (WebAppID, SiteURL, SCID, ParentSPSiteID, Name, Title, SharePointSiteID, CreatedUTC, ListCount, ListItemCount,
        LibraryCount, TotalFileCount, TotalFolderCount, TotalDocumentCount, TotalDocumentSize, TotalVersionCount, TotalVersionSize,
        IsDeleted, DeletedWhen, GatherSiteDataErrorCount)
    VALUES (@WebAppID, @SiteURL, ISNULL(@SCID, 0), ISNULL(@ParentSPSiteID, 0), @Name, @Title, @SharePointSiteID, @CreatedUTC,
        ISNULL(@ListCount, 0), ISNULL(@ListItemCount, 0), ISNULL(@LibraryCount, 0), ISNULL(@TotalFileCount, 0), ISNULL(@TotalFolderCount, 0),
        ISNULL(@TotalDocumentCount, 0), ISNULL(@TotalDocumentSize, 0), ISNULL(@TotalVersionCount, 0), ISNULL(@TotalVersionSize, 0),
        ISNULL(@IsDeleted, 0), CASE WHEN ISNULL(@IsDeleted, 0) = 1 THEN ISNULL(@DeletedWhen, getutcdate()) END,
        ISNULL(@GatherSiteDataErrorCount, 0))
    SET @SPSiteID = SCOPE_IDENTITY()
END
SELECT SPSiteID FROM dbo.SPSite WHERE SPSiteID = @SPSiteID
GO

CREATE PROCEDURE dbo.p_InsertSiteStatistics
    @SPSiteID int, @UTCCollectionDateTime datetime, @ListCount int = 0, @ListItemCount int = 0, @LibraryCount int = 0,
    @TotalFileCount int = 0, @TotalFolderCount int = 0, @TotalDocumentCount int = 0, @TotalDocumentSize bigint = 0,
    @TotalVersionCount int = 0, @TotalVersionSize bigint = 0, @GatherSiteDataErrorCount int = 0
AS
INSERT INTO dbo.SPSiteStatistics (SPSiteID, UTCCollectionDateTime, ListCount, ListItemCount, LibraryCount, TotalFileCount,
    TotalFolderCount, TotalDocumentCount, TotalDocumentSize, TotalVersionCount, TotalVersionSize, GatherSiteDataErrorCount)
VALUES (@SPSiteID, @UTCCollectionDateTime, ISNULL(@ListCount, 0), ISNULL(@ListItemCount, 0), ISNULL(@LibraryCount, 0),
    ISNULL(@TotalFileCount, 0), ISNULL(@TotalFolderCount, 0), ISNULL(@TotalDocumentCount, 0), ISNULL(@TotalDocumentSize, 0),
    ISNULL(@TotalVersionCount, 0), ISNULL(@TotalVersionSize, 0), ISNULL(@GatherSiteDataErrorCount, 0))
GO

CREATE PROCEDURE dbo.p_GetSPSites
    @SCID int
AS
SELECT * FROM dbo.SPSite WHERE SCID = @SCID AND IsDeleted = 0 ORDER BY SiteURL
GO

CREATE PROCEDURE dbo.p_GetSPSites_byFarm
    @SPFarmID int
AS
SELECT s.* FROM dbo.SPSite s JOIN dbo.SPWebApplication w ON w.WebAppID = s.WebAppID
WHERE w.SPFarmID = @SPFarmID AND s.IsDeleted = 0
ORDER BY s.SiteURL
GO

CREATE PROCEDURE dbo.p_GetSPSites_Largest_byFarm
    @SPFarmID int, @RecordCount int
AS
SELECT TOP (@RecordCount) s.* FROM dbo.SPSite s JOIN dbo.SPWebApplication w ON w.WebAppID = s.WebAppID
WHERE (@SPFarmID = 0 OR w.SPFarmID = @SPFarmID) AND s.IsDeleted = 0
ORDER BY s.TotalDocumentSize DESC
GO

CREATE PROCEDURE dbo.p_GetSPSites_Largest_byWebApp
    @WebAppID nvarchar(64), @RecordCount int
AS
SELECT TOP (@RecordCount) * FROM dbo.SPSite WHERE WebAppID = @WebAppID AND IsDeleted = 0 ORDER BY TotalDocumentSize DESC
GO

CREATE PROCEDURE dbo.p_GetSPSites_Largest_bySiteCollection
    @SCID int, @RecordCount int
AS
SELECT TOP (@RecordCount) * FROM dbo.SPSite WHERE SCID = @SCID AND IsDeleted = 0 ORDER BY TotalDocumentSize DESC
GO

CREATE PROCEDURE dbo.p_GetSPSites_FastestGrowing_byFarm
    @SPFarmID int, @RecordCount int
AS
SELECT TOP (@RecordCount) g.* FROM (
    SELECT s.*, ISNULL(ago.TotalDocumentSize, 0) AS Size30DaysAgo,
           CAST((s.TotalDocumentSize - ago.TotalDocumentSize) * 100.0 / NULLIF(ago.TotalDocumentSize, 0) AS decimal(18, 2)) AS SizeGrowth
    FROM dbo.SPSite s
    JOIN dbo.SPWebApplication w ON w.WebAppID = s.WebAppID
    OUTER APPLY (SELECT TOP 1 st.TotalDocumentSize FROM dbo.SPSiteStatistics st
                 WHERE st.SPSiteID = s.SPSiteID AND st.UTCCollectionDateTime <= DATEADD(day, -30, getutcdate())
                 ORDER BY st.UTCCollectionDateTime DESC) ago
    WHERE (@SPFarmID = 0 OR w.SPFarmID = @SPFarmID) AND s.IsDeleted = 0) g
ORDER BY ISNULL(g.SizeGrowth, 0) DESC, g.TotalDocumentSize DESC
GO

CREATE PROCEDURE dbo.p_GetSPSites_FastestGrowing_byWebApp
    @WebAppID nvarchar(64), @RecordCount int
AS
SELECT TOP (@RecordCount) g.* FROM (
    SELECT s.*, ISNULL(ago.TotalDocumentSize, 0) AS Size30DaysAgo,
           CAST((s.TotalDocumentSize - ago.TotalDocumentSize) * 100.0 / NULLIF(ago.TotalDocumentSize, 0) AS decimal(18, 2)) AS SizeGrowth
    FROM dbo.SPSite s
    OUTER APPLY (SELECT TOP 1 st.TotalDocumentSize FROM dbo.SPSiteStatistics st
                 WHERE st.SPSiteID = s.SPSiteID AND st.UTCCollectionDateTime <= DATEADD(day, -30, getutcdate())
                 ORDER BY st.UTCCollectionDateTime DESC) ago
    WHERE s.WebAppID = @WebAppID AND s.IsDeleted = 0) g
ORDER BY ISNULL(g.SizeGrowth, 0) DESC, g.TotalDocumentSize DESC
GO

CREATE PROCEDURE dbo.p_GetSPSites_FastestGrowing_bySiteCollection
    @SCID int, @RecordCount int
AS
SELECT TOP (@RecordCount) g.* FROM (
    SELECT s.*, ISNULL(ago.TotalDocumentSize, 0) AS Size30DaysAgo,
           CAST((s.TotalDocumentSize - ago.TotalDocumentSize) * 100.0 / NULLIF(ago.TotalDocumentSize, 0) AS decimal(18, 2)) AS SizeGrowth
    FROM dbo.SPSite s
    OUTER APPLY (SELECT TOP 1 st.TotalDocumentSize FROM dbo.SPSiteStatistics st
                 WHERE st.SPSiteID = s.SPSiteID AND st.UTCCollectionDateTime <= DATEADD(day, -30, getutcdate())
                 ORDER BY st.UTCCollectionDateTime DESC) ago
    WHERE s.SCID = @SCID AND s.IsDeleted = 0) g
ORDER BY ISNULL(g.SizeGrowth, 0) DESC, g.TotalDocumentSize DESC
GO

-- Sites counted by age in days since created (byAgeNA: no creation date) and by document size
-- (A under 1 MB, B 10 MB, C 100 MB, D 500 MB, E 1 GB, F 10 GB, G larger).
CREATE PROCEDURE dbo.p_GetSPSites_AgeSummary_byFarm
    @SPFarmID int
AS
SELECT SUM(CASE WHEN a.Age <= 1 THEN 1 ELSE 0 END) AS byAge1, SUM(CASE WHEN a.Age > 1 AND a.Age <= 7 THEN 1 ELSE 0 END) AS byAge7,
       SUM(CASE WHEN a.Age > 7 AND a.Age <= 30 THEN 1 ELSE 0 END) AS byAge30, SUM(CASE WHEN a.Age > 30 AND a.Age <= 60 THEN 1 ELSE 0 END) AS byAge60,
       SUM(CASE WHEN a.Age > 60 AND a.Age <= 90 THEN 1 ELSE 0 END) AS byAge90, SUM(CASE WHEN a.Age > 90 AND a.Age <= 180 THEN 1 ELSE 0 END) AS byAge180,
       SUM(CASE WHEN a.Age > 180 AND a.Age <= 365 THEN 1 ELSE 0 END) AS byAge365, SUM(CASE WHEN a.Age > 365 AND a.Age <= 720 THEN 1 ELSE 0 END) AS byAge720,
       SUM(CASE WHEN a.Age > 720 THEN 1 ELSE 0 END) AS byAgeOld, SUM(CASE WHEN a.Age IS NULL THEN 1 ELSE 0 END) AS byAgeNA
FROM (SELECT DATEDIFF(day, s.CreatedUTC, getutcdate()) AS Age FROM dbo.SPSite s JOIN dbo.SPWebApplication w ON w.WebAppID = s.WebAppID
      WHERE w.SPFarmID = @SPFarmID AND s.IsDeleted = 0) a
GO

CREATE PROCEDURE dbo.p_GetSPSites_AgeSummary_byWebApp
    @WebAppID nvarchar(64)
AS
SELECT SUM(CASE WHEN a.Age <= 1 THEN 1 ELSE 0 END) AS byAge1, SUM(CASE WHEN a.Age > 1 AND a.Age <= 7 THEN 1 ELSE 0 END) AS byAge7,
       SUM(CASE WHEN a.Age > 7 AND a.Age <= 30 THEN 1 ELSE 0 END) AS byAge30, SUM(CASE WHEN a.Age > 30 AND a.Age <= 60 THEN 1 ELSE 0 END) AS byAge60,
       SUM(CASE WHEN a.Age > 60 AND a.Age <= 90 THEN 1 ELSE 0 END) AS byAge90, SUM(CASE WHEN a.Age > 90 AND a.Age <= 180 THEN 1 ELSE 0 END) AS byAge180,
       SUM(CASE WHEN a.Age > 180 AND a.Age <= 365 THEN 1 ELSE 0 END) AS byAge365, SUM(CASE WHEN a.Age > 365 AND a.Age <= 720 THEN 1 ELSE 0 END) AS byAge720,
       SUM(CASE WHEN a.Age > 720 THEN 1 ELSE 0 END) AS byAgeOld, SUM(CASE WHEN a.Age IS NULL THEN 1 ELSE 0 END) AS byAgeNA
FROM (SELECT DATEDIFF(day, CreatedUTC, getutcdate()) AS Age FROM dbo.SPSite WHERE WebAppID = @WebAppID AND IsDeleted = 0) a
GO

CREATE PROCEDURE dbo.p_GetSPSites_AgeSummary_bySiteCollection
    @SCID int
AS
SELECT SUM(CASE WHEN a.Age <= 1 THEN 1 ELSE 0 END) AS byAge1, SUM(CASE WHEN a.Age > 1 AND a.Age <= 7 THEN 1 ELSE 0 END) AS byAge7,
       SUM(CASE WHEN a.Age > 7 AND a.Age <= 30 THEN 1 ELSE 0 END) AS byAge30, SUM(CASE WHEN a.Age > 30 AND a.Age <= 60 THEN 1 ELSE 0 END) AS byAge60,
       SUM(CASE WHEN a.Age > 60 AND a.Age <= 90 THEN 1 ELSE 0 END) AS byAge90, SUM(CASE WHEN a.Age > 90 AND a.Age <= 180 THEN 1 ELSE 0 END) AS byAge180,
       SUM(CASE WHEN a.Age > 180 AND a.Age <= 365 THEN 1 ELSE 0 END) AS byAge365, SUM(CASE WHEN a.Age > 365 AND a.Age <= 720 THEN 1 ELSE 0 END) AS byAge720,
       SUM(CASE WHEN a.Age > 720 THEN 1 ELSE 0 END) AS byAgeOld, SUM(CASE WHEN a.Age IS NULL THEN 1 ELSE 0 END) AS byAgeNA
FROM (SELECT DATEDIFF(day, CreatedUTC, getutcdate()) AS Age FROM dbo.SPSite WHERE SCID = @SCID AND IsDeleted = 0) a
GO

CREATE PROCEDURE dbo.p_GetSPSites_SizeSummary_byFarm
    @SPFarmID int
AS
SELECT SUM(CASE WHEN z.Size < 1048576 THEN 1 ELSE 0 END) AS bySizeA,
       SUM(CASE WHEN z.Size >= 1048576 AND z.Size < 10485760 THEN 1 ELSE 0 END) AS bySizeB,
       SUM(CASE WHEN z.Size >= 10485760 AND z.Size < 104857600 THEN 1 ELSE 0 END) AS bySizeC,
       SUM(CASE WHEN z.Size >= 104857600 AND z.Size < 524288000 THEN 1 ELSE 0 END) AS bySizeD,
       SUM(CASE WHEN z.Size >= 524288000 AND z.Size < 1073741824 THEN 1 ELSE 0 END) AS bySizeE,
       SUM(CASE WHEN z.Size >= 1073741824 AND z.Size < 10737418240 THEN 1 ELSE 0 END) AS bySizeF,
       SUM(CASE WHEN z.Size >= 10737418240 THEN 1 ELSE 0 END) AS bySizeG
FROM (SELECT s.TotalDocumentSize AS Size FROM dbo.SPSite s JOIN dbo.SPWebApplication w ON w.WebAppID = s.WebAppID
      WHERE w.SPFarmID = @SPFarmID AND s.IsDeleted = 0) z
GO

CREATE PROCEDURE dbo.p_GetSPSites_SizeSummary_byWebApp
    @WebAppID nvarchar(64)
AS
SELECT SUM(CASE WHEN z.Size < 1048576 THEN 1 ELSE 0 END) AS bySizeA,
       SUM(CASE WHEN z.Size >= 1048576 AND z.Size < 10485760 THEN 1 ELSE 0 END) AS bySizeB,
       SUM(CASE WHEN z.Size >= 10485760 AND z.Size < 104857600 THEN 1 ELSE 0 END) AS bySizeC,
       SUM(CASE WHEN z.Size >= 104857600 AND z.Size < 524288000 THEN 1 ELSE 0 END) AS bySizeD,
       SUM(CASE WHEN z.Size >= 524288000 AND z.Size < 1073741824 THEN 1 ELSE 0 END) AS bySizeE,
       SUM(CASE WHEN z.Size >= 1073741824 AND z.Size < 10737418240 THEN 1 ELSE 0 END) AS bySizeF,
       SUM(CASE WHEN z.Size >= 10737418240 THEN 1 ELSE 0 END) AS bySizeG
FROM (SELECT TotalDocumentSize AS Size FROM dbo.SPSite WHERE WebAppID = @WebAppID AND IsDeleted = 0) z
GO

CREATE PROCEDURE dbo.p_GetSPSites_SizeSummary_bySiteCollection
    @SCID int
AS
SELECT SUM(CASE WHEN z.Size < 1048576 THEN 1 ELSE 0 END) AS bySizeA,
       SUM(CASE WHEN z.Size >= 1048576 AND z.Size < 10485760 THEN 1 ELSE 0 END) AS bySizeB,
       SUM(CASE WHEN z.Size >= 10485760 AND z.Size < 104857600 THEN 1 ELSE 0 END) AS bySizeC,
       SUM(CASE WHEN z.Size >= 104857600 AND z.Size < 524288000 THEN 1 ELSE 0 END) AS bySizeD,
       SUM(CASE WHEN z.Size >= 524288000 AND z.Size < 1073741824 THEN 1 ELSE 0 END) AS bySizeE,
       SUM(CASE WHEN z.Size >= 1073741824 AND z.Size < 10737418240 THEN 1 ELSE 0 END) AS bySizeF,
       SUM(CASE WHEN z.Size >= 10737418240 THEN 1 ELSE 0 END) AS bySizeG
FROM (SELECT TotalDocumentSize AS Size FROM dbo.SPSite WHERE SCID = @SCID AND IsDeleted = 0) z
GO

-- Lists
CREATE PROCEDURE dbo.p_AddSPList
    @SPListID int = 0, @SPSiteID int, @SharePointListID nvarchar(64), @Title nvarchar(256) = NULL, @LastModified datetime = NULL,
    @DefaultViewURL nvarchar(1024) = NULL, @ItemCount int = 0, @BaseType int = 0, @ListTemplate int = 0, @ListTemplateName nvarchar(256) = NULL,
    @ListTemplateDisplayName nvarchar(256) = NULL, @FolderCount int = 0, @DocumentCount int = 0, @SumDocumentSize bigint = 0,
    @VersionCount int = 0, @SumVersionSize bigint = 0, @DocCountBySize5M int = 0, @DocCountBySize1M int = 0, @DocCountBySize500K int = 0,
    @DocCountBySize250K int = 0, @DocCountBySize100K int = 0, @DocCountBySize50K int = 0, @DocCountBySize0K int = 0,
    @DocCountByAge730 int = 0, @DocCountByAge365 int = 0, @DocCountByAge180 int = 0, @DocCountByAge90 int = 0, @DocCountByAge60 int = 0,
    @DocCountByAge30 int = 0, @DocCountByAge0 int = 0, @IsDeleted bit = 0, @DeletedWhen datetime = NULL, @GatherSiteDataErrorCount int = 0
AS
IF NOT EXISTS (SELECT 1 FROM dbo.SPList WHERE SPListID = @SPListID)
    SELECT @SPListID = SPListID FROM dbo.SPList WHERE SPSiteID = @SPSiteID AND SharePointListID = @SharePointListID
IF EXISTS (SELECT 1 FROM dbo.SPList WHERE SPListID = @SPListID)
    UPDATE dbo.SPList SET SPSiteID = @SPSiteID, SharePointListID = @SharePointListID, Title = @Title,
        LastModified = ISNULL(@LastModified, LastModified), DefaultViewURL = @DefaultViewURL, ItemCount = ISNULL(@ItemCount, 0),
        BaseType = ISNULL(@BaseType, 0), ListTemplate = ISNULL(@ListTemplate, 0), ListTemplateName = @ListTemplateName,
        ListTemplateDisplayName = @ListTemplateDisplayName, FolderCount = ISNULL(@FolderCount, 0), DocumentCount = ISNULL(@DocumentCount, 0),
        SumDocumentSize = ISNULL(@SumDocumentSize, 0), VersionCount = ISNULL(@VersionCount, 0), SumVersionSize = ISNULL(@SumVersionSize, 0),
        DocCountBySize5M = ISNULL(@DocCountBySize5M, 0), DocCountBySize1M = ISNULL(@DocCountBySize1M, 0),
        DocCountBySize500K = ISNULL(@DocCountBySize500K, 0), DocCountBySize250K = ISNULL(@DocCountBySize250K, 0),
        DocCountBySize100K = ISNULL(@DocCountBySize100K, 0), DocCountBySize50K = ISNULL(@DocCountBySize50K, 0),
        DocCountBySize0K = ISNULL(@DocCountBySize0K, 0), DocCountByAge730 = ISNULL(@DocCountByAge730, 0),
        DocCountByAge365 = ISNULL(@DocCountByAge365, 0), DocCountByAge180 = ISNULL(@DocCountByAge180, 0),
        DocCountByAge90 = ISNULL(@DocCountByAge90, 0), DocCountByAge60 = ISNULL(@DocCountByAge60, 0),
        DocCountByAge30 = ISNULL(@DocCountByAge30, 0), DocCountByAge0 = ISNULL(@DocCountByAge0, 0), IsDeleted = ISNULL(@IsDeleted, 0),
        DeletedWhen = CASE WHEN ISNULL(@IsDeleted, 0) = 0 THEN NULL ELSE ISNULL(DeletedWhen, ISNULL(@DeletedWhen, getutcdate())) END,
        GatherSiteDataErrorCount = ISNULL(@GatherSiteDataErrorCount, 0)
    WHERE SPListID = @SPListID
ELSE
BEGIN
    INSERT INTO dbo.SPList (SPSiteID, SharePointListID, Title, LastModified, DefaultViewURL, ItemCount, BaseType, ListTemplate,
        ListTemplateName, ListTemplateDisplayName, FolderCount, DocumentCount, SumDocumentSize, VersionCount, SumVersionSize,
        DocCountBySize5M, DocCountBySize1M, DocCountBySize500K, DocCountBySize250K, DocCountBySize100K, DocCountBySize50K,
        DocCountBySize0K, DocCountByAge730, DocCountByAge365, DocCountByAge180, DocCountByAge90, DocCountByAge60, DocCountByAge30,
        DocCountByAge0, IsDeleted, DeletedWhen, GatherSiteDataErrorCount)
    VALUES (@SPSiteID, @SharePointListID, @Title, ISNULL(@LastModified, '17530101'), @DefaultViewURL, ISNULL(@ItemCount, 0),
        ISNULL(@BaseType, 0), ISNULL(@ListTemplate, 0), @ListTemplateName, @ListTemplateDisplayName, ISNULL(@FolderCount, 0),
        ISNULL(@DocumentCount, 0), ISNULL(@SumDocumentSize, 0), ISNULL(@VersionCount, 0), ISNULL(@SumVersionSize, 0),
        ISNULL(@DocCountBySize5M, 0), ISNULL(@DocCountBySize1M, 0), ISNULL(@DocCountBySize500K, 0), ISNULL(@DocCountBySize250K, 0),
        ISNULL(@DocCountBySize100K, 0), ISNULL(@DocCountBySize50K, 0), ISNULL(@DocCountBySize0K, 0), ISNULL(@DocCountByAge730, 0),
        ISNULL(@DocCountByAge365, 0), ISNULL(@DocCountByAge180, 0), ISNULL(@DocCountByAge90, 0), ISNULL(@DocCountByAge60, 0),
        ISNULL(@DocCountByAge30, 0), ISNULL(@DocCountByAge0, 0), ISNULL(@IsDeleted, 0),
        CASE WHEN ISNULL(@IsDeleted, 0) = 1 THEN ISNULL(@DeletedWhen, getutcdate()) END, ISNULL(@GatherSiteDataErrorCount, 0))
    SET @SPListID = SCOPE_IDENTITY()
END
SELECT SPListID FROM dbo.SPList WHERE SPListID = @SPListID
GO

CREATE PROCEDURE dbo.p_GetSPLists
    @SPSiteID int
AS
SELECT * FROM dbo.SPList WHERE SPSiteID = @SPSiteID AND IsDeleted = 0 ORDER BY Title
GO

CREATE PROCEDURE dbo.p_GetSPLists_Largest_byFarm
    @SPFarmID int, @RecordCount int
AS
SELECT TOP (@RecordCount) l.*, s.SiteURL FROM dbo.SPList l
JOIN dbo.SPSite s ON s.SPSiteID = l.SPSiteID JOIN dbo.SPWebApplication w ON w.WebAppID = s.WebAppID
WHERE w.SPFarmID = @SPFarmID AND l.IsDeleted = 0
ORDER BY l.SumDocumentSize DESC
GO

CREATE PROCEDURE dbo.p_GetSPLists_Largest_byWebApp
    @WebAppID nvarchar(64), @RecordCount int
AS
SELECT TOP (@RecordCount) l.*, s.SiteURL FROM dbo.SPList l JOIN dbo.SPSite s ON s.SPSiteID = l.SPSiteID
WHERE s.WebAppID = @WebAppID AND l.IsDeleted = 0
ORDER BY l.SumDocumentSize DESC
GO

CREATE PROCEDURE dbo.p_GetSPLists_Largest_bySiteCollection
    @SCID int, @RecordCount int
AS
SELECT TOP (@RecordCount) l.*, s.SiteURL FROM dbo.SPList l JOIN dbo.SPSite s ON s.SPSiteID = l.SPSiteID
WHERE s.SCID = @SCID AND l.IsDeleted = 0
ORDER BY l.SumDocumentSize DESC
GO

CREATE PROCEDURE dbo.p_GetSPLists_LargestDocCount_byFarm
    @SPFarmID int, @RecordCount int
AS
SELECT TOP (@RecordCount) l.*, s.SiteURL FROM dbo.SPList l
JOIN dbo.SPSite s ON s.SPSiteID = l.SPSiteID JOIN dbo.SPWebApplication w ON w.WebAppID = s.WebAppID
WHERE w.SPFarmID = @SPFarmID AND l.IsDeleted = 0
ORDER BY l.DocumentCount DESC
GO

CREATE PROCEDURE dbo.p_GetSPLists_LargestDocCount_byWebApp
    @WebAppID nvarchar(64), @RecordCount int
AS
SELECT TOP (@RecordCount) l.*, s.SiteURL FROM dbo.SPList l JOIN dbo.SPSite s ON s.SPSiteID = l.SPSiteID
WHERE s.WebAppID = @WebAppID AND l.IsDeleted = 0
ORDER BY l.DocumentCount DESC
GO

CREATE PROCEDURE dbo.p_GetSPLists_LargestDocCount_bySiteCollection
    @SCID int, @RecordCount int
AS
SELECT TOP (@RecordCount) l.*, s.SiteURL FROM dbo.SPList l JOIN dbo.SPSite s ON s.SPSiteID = l.SPSiteID
WHERE s.SCID = @SCID AND l.IsDeleted = 0
ORDER BY l.DocumentCount DESC
GO

-- Lists counted by document size, in the buckets of the site summaries.
CREATE PROCEDURE dbo.p_GetSPLists_SizeSummary_byFarm
    @SPFarmID int
AS
SELECT SUM(CASE WHEN z.Size < 1048576 THEN 1 ELSE 0 END) AS bySizeA,
       SUM(CASE WHEN z.Size >= 1048576 AND z.Size < 10485760 THEN 1 ELSE 0 END) AS bySizeB,
       SUM(CASE WHEN z.Size >= 10485760 AND z.Size < 104857600 THEN 1 ELSE 0 END) AS bySizeC,
       SUM(CASE WHEN z.Size >= 104857600 AND z.Size < 524288000 THEN 1 ELSE 0 END) AS bySizeD,
       SUM(CASE WHEN z.Size >= 524288000 AND z.Size < 1073741824 THEN 1 ELSE 0 END) AS bySizeE,
       SUM(CASE WHEN z.Size >= 1073741824 AND z.Size < 10737418240 THEN 1 ELSE 0 END) AS bySizeF,
       SUM(CASE WHEN z.Size >= 10737418240 THEN 1 ELSE 0 END) AS bySizeG
FROM (SELECT l.SumDocumentSize AS Size FROM dbo.SPList l
      JOIN dbo.SPSite s ON s.SPSiteID = l.SPSiteID JOIN dbo.SPWebApplication w ON w.WebAppID = s.WebAppID
      WHERE w.SPFarmID = @SPFarmID AND l.IsDeleted = 0) z
GO

CREATE PROCEDURE dbo.p_GetSPLists_SizeSummary_byWebApp
    @WebAppID nvarchar(64)
AS
SELECT SUM(CASE WHEN z.Size < 1048576 THEN 1 ELSE 0 END) AS bySizeA,
       SUM(CASE WHEN z.Size >= 1048576 AND z.Size < 10485760 THEN 1 ELSE 0 END) AS bySizeB,
       SUM(CASE WHEN z.Size >= 10485760 AND z.Size < 104857600 THEN 1 ELSE 0 END) AS bySizeC,
       SUM(CASE WHEN z.Size >= 104857600 AND z.Size < 524288000 THEN 1 ELSE 0 END) AS bySizeD,
       SUM(CASE WHEN z.Size >= 524288000 AND z.Size < 1073741824 THEN 1 ELSE 0 END) AS bySizeE,
       SUM(CASE WHEN z.Size >= 1073741824 AND z.Size < 10737418240 THEN 1 ELSE 0 END) AS bySizeF,
       SUM(CASE WHEN z.Size >= 10737418240 THEN 1 ELSE 0 END) AS bySizeG
FROM (SELECT l.SumDocumentSize AS Size FROM dbo.SPList l JOIN dbo.SPSite s ON s.SPSiteID = l.SPSiteID
      WHERE s.WebAppID = @WebAppID AND l.IsDeleted = 0) z
GO

CREATE PROCEDURE dbo.p_GetSPLists_SizeSummary_bySiteCollection
    @SCID int
AS
SELECT SUM(CASE WHEN z.Size < 1048576 THEN 1 ELSE 0 END) AS bySizeA,
       SUM(CASE WHEN z.Size >= 1048576 AND z.Size < 10485760 THEN 1 ELSE 0 END) AS bySizeB,
       SUM(CASE WHEN z.Size >= 10485760 AND z.Size < 104857600 THEN 1 ELSE 0 END) AS bySizeC,
       SUM(CASE WHEN z.Size >= 104857600 AND z.Size < 524288000 THEN 1 ELSE 0 END) AS bySizeD,
       SUM(CASE WHEN z.Size >= 524288000 AND z.Size < 1073741824 THEN 1 ELSE 0 END) AS bySizeE,
       SUM(CASE WHEN z.Size >= 1073741824 AND z.Size < 10737418240 THEN 1 ELSE 0 END) AS bySizeF,
       SUM(CASE WHEN z.Size >= 10737418240 THEN 1 ELSE 0 END) AS bySizeG
FROM (SELECT l.SumDocumentSize AS Size FROM dbo.SPList l JOIN dbo.SPSite s ON s.SPSiteID = l.SPSiteID
      WHERE s.SCID = @SCID AND l.IsDeleted = 0) z
GO

-- One list-shaped row that adds up the document silos (counts by size and age) of all lists in
-- scope.
CREATE PROCEDURE dbo.p_GetSPLists_SumDocSilos_byFarm
    @SPFarmID int
AS
SELECT 0 AS SPListID, 0 AS SPSiteID, N'' AS SharePointListID, N'' AS Title, ISNULL(MAX(l.LastModified), '17530101') AS LastModified,
       N'' AS DefaultViewURL, SUM(l.ItemCount) AS ItemCount, 0 AS BaseType, 0 AS ListTemplate, N'' AS ListTemplateName,
       N'' AS ListTemplateDisplayName, SUM(l.FolderCount) AS FolderCount, SUM(l.DocumentCount) AS DocumentCount,
       SUM(l.SumDocumentSize) AS SumDocumentSize, SUM(l.VersionCount) AS VersionCount, SUM(l.SumVersionSize) AS SumVersionSize,
       SUM(l.DocCountBySize5M) AS DocCountBySize5M, SUM(l.DocCountBySize1M) AS DocCountBySize1M, SUM(l.DocCountBySize500K) AS DocCountBySize500K,
       SUM(l.DocCountBySize250K) AS DocCountBySize250K, SUM(l.DocCountBySize100K) AS DocCountBySize100K,
       SUM(l.DocCountBySize50K) AS DocCountBySize50K, SUM(l.DocCountBySize0K) AS DocCountBySize0K, SUM(l.DocCountByAge730) AS DocCountByAge730,
       SUM(l.DocCountByAge365) AS DocCountByAge365, SUM(l.DocCountByAge180) AS DocCountByAge180, SUM(l.DocCountByAge90) AS DocCountByAge90,
       SUM(l.DocCountByAge60) AS DocCountByAge60, SUM(l.DocCountByAge30) AS DocCountByAge30, SUM(l.DocCountByAge0) AS DocCountByAge0,
       CAST(0 AS bit) AS IsDeleted, CAST(NULL AS datetime) AS DeletedWhen, SUM(l.GatherSiteDataErrorCount) AS GatherSiteDataErrorCount
FROM dbo.SPList l JOIN dbo.SPSite s ON s.SPSiteID = l.SPSiteID JOIN dbo.SPWebApplication w ON w.WebAppID = s.WebAppID
WHERE w.SPFarmID = @SPFarmID AND l.IsDeleted = 0
GO

CREATE PROCEDURE dbo.p_GetSPLists_SumDocSilos_byWebApp
    @WebAppID nvarchar(64)
AS
SELECT 0 AS SPListID, 0 AS SPSiteID, N'' AS SharePointListID, N'' AS Title, ISNULL(MAX(l.LastModified), '17530101') AS LastModified,
       N'' AS DefaultViewURL, SUM(l.ItemCount) AS ItemCount, 0 AS BaseType, 0 AS ListTemplate, N'' AS ListTemplateName,
       N'' AS ListTemplateDisplayName, SUM(l.FolderCount) AS FolderCount, SUM(l.DocumentCount) AS DocumentCount,
       SUM(l.SumDocumentSize) AS SumDocumentSize, SUM(l.VersionCount) AS VersionCount, SUM(l.SumVersionSize) AS SumVersionSize,
       SUM(l.DocCountBySize5M) AS DocCountBySize5M, SUM(l.DocCountBySize1M) AS DocCountBySize1M, SUM(l.DocCountBySize500K) AS DocCountBySize500K,
       SUM(l.DocCountBySize250K) AS DocCountBySize250K, SUM(l.DocCountBySize100K) AS DocCountBySize100K,
       SUM(l.DocCountBySize50K) AS DocCountBySize50K, SUM(l.DocCountBySize0K) AS DocCountBySize0K, SUM(l.DocCountByAge730) AS DocCountByAge730,
       SUM(l.DocCountByAge365) AS DocCountByAge365, SUM(l.DocCountByAge180) AS DocCountByAge180, SUM(l.DocCountByAge90) AS DocCountByAge90,
       SUM(l.DocCountByAge60) AS DocCountByAge60, SUM(l.DocCountByAge30) AS DocCountByAge30, SUM(l.DocCountByAge0) AS DocCountByAge0,
       CAST(0 AS bit) AS IsDeleted, CAST(NULL AS datetime) AS DeletedWhen, SUM(l.GatherSiteDataErrorCount) AS GatherSiteDataErrorCount
FROM dbo.SPList l JOIN dbo.SPSite s ON s.SPSiteID = l.SPSiteID
WHERE s.WebAppID = @WebAppID AND l.IsDeleted = 0
GO

CREATE PROCEDURE dbo.p_GetSPLists_SumDocSilos_bySiteCollection
    @SCID int
AS
SELECT 0 AS SPListID, 0 AS SPSiteID, N'' AS SharePointListID, N'' AS Title, ISNULL(MAX(l.LastModified), '17530101') AS LastModified,
       N'' AS DefaultViewURL, SUM(l.ItemCount) AS ItemCount, 0 AS BaseType, 0 AS ListTemplate, N'' AS ListTemplateName,
       N'' AS ListTemplateDisplayName, SUM(l.FolderCount) AS FolderCount, SUM(l.DocumentCount) AS DocumentCount,
       SUM(l.SumDocumentSize) AS SumDocumentSize, SUM(l.VersionCount) AS VersionCount, SUM(l.SumVersionSize) AS SumVersionSize,
       SUM(l.DocCountBySize5M) AS DocCountBySize5M, SUM(l.DocCountBySize1M) AS DocCountBySize1M, SUM(l.DocCountBySize500K) AS DocCountBySize500K,
       SUM(l.DocCountBySize250K) AS DocCountBySize250K, SUM(l.DocCountBySize100K) AS DocCountBySize100K,
       SUM(l.DocCountBySize50K) AS DocCountBySize50K, SUM(l.DocCountBySize0K) AS DocCountBySize0K, SUM(l.DocCountByAge730) AS DocCountByAge730,
       SUM(l.DocCountByAge365) AS DocCountByAge365, SUM(l.DocCountByAge180) AS DocCountByAge180, SUM(l.DocCountByAge90) AS DocCountByAge90,
       SUM(l.DocCountByAge60) AS DocCountByAge60, SUM(l.DocCountByAge30) AS DocCountByAge30, SUM(l.DocCountByAge0) AS DocCountByAge0,
       CAST(0 AS bit) AS IsDeleted, CAST(NULL AS datetime) AS DeletedWhen, SUM(l.GatherSiteDataErrorCount) AS GatherSiteDataErrorCount
FROM dbo.SPList l JOIN dbo.SPSite s ON s.SPSiteID = l.SPSiteID
WHERE s.SCID = @SCID AND l.IsDeleted = 0
GO

-- Document profiles: per list, counts and sizes by file extension
CREATE PROCEDURE dbo.p_AddSPListDocumentProfile
    @SPListID int, @DocExtension nvarchar(64), @Count int = 0, @TotalSize bigint = 0, @VersionCount int = 0, @VersionTotalSize bigint = 0
AS
IF EXISTS (SELECT 1 FROM dbo.SPListDocumentProfile WHERE SPListID = @SPListID AND DocExtension = @DocExtension)
    UPDATE dbo.SPListDocumentProfile SET Count = ISNULL(@Count, 0), TotalSize = ISNULL(@TotalSize, 0),
        VersionCount = ISNULL(@VersionCount, 0), VersionTotalSize = ISNULL(@VersionTotalSize, 0)
    WHERE SPListID = @SPListID AND DocExtension = @DocExtension
ELSE
    INSERT INTO dbo.SPListDocumentProfile (SPListID, DocExtension, Count, TotalSize, VersionCount, VersionTotalSize)
    VALUES (@SPListID, @DocExtension, ISNULL(@Count, 0), ISNULL(@TotalSize, 0), ISNULL(@VersionCount, 0), ISNULL(@VersionTotalSize, 0))
GO

CREATE PROCEDURE dbo.p_DeleteSPListDocumentProfile_bySPListID
    @SPListID int
AS
DELETE FROM dbo.SPListDocumentProfile WHERE SPListID = @SPListID
GO

CREATE PROCEDURE dbo.p_GetSPListDocumentProfiles
    @SPListID int
AS
SELECT * FROM dbo.SPListDocumentProfile WHERE SPListID = @SPListID ORDER BY TotalSize DESC
GO

-- The profiles of a scope added up per extension (SPListID 0).
CREATE PROCEDURE dbo.p_GetSPListDocumentProfiles_bySite
    @SPSiteID int
AS
SELECT 0 AS SPListID, p.DocExtension, SUM(p.Count) AS Count, SUM(p.TotalSize) AS TotalSize, SUM(p.VersionCount) AS VersionCount,
       SUM(p.VersionTotalSize) AS VersionTotalSize
FROM dbo.SPListDocumentProfile p JOIN dbo.SPList l ON l.SPListID = p.SPListID
WHERE l.SPSiteID = @SPSiteID AND l.IsDeleted = 0
GROUP BY p.DocExtension
ORDER BY SUM(p.TotalSize) DESC
GO

CREATE PROCEDURE dbo.p_GetSPListDocumentProfiles_bySiteCollection
    @SCID int
AS
SELECT 0 AS SPListID, p.DocExtension, SUM(p.Count) AS Count, SUM(p.TotalSize) AS TotalSize, SUM(p.VersionCount) AS VersionCount,
       SUM(p.VersionTotalSize) AS VersionTotalSize
FROM dbo.SPListDocumentProfile p JOIN dbo.SPList l ON l.SPListID = p.SPListID JOIN dbo.SPSite s ON s.SPSiteID = l.SPSiteID
WHERE s.SCID = @SCID AND l.IsDeleted = 0
GROUP BY p.DocExtension
ORDER BY SUM(p.TotalSize) DESC
GO

CREATE PROCEDURE dbo.p_GetSPListDocumentProfiles_byWebApplication
    @WebAppID nvarchar(64)
AS
SELECT 0 AS SPListID, p.DocExtension, SUM(p.Count) AS Count, SUM(p.TotalSize) AS TotalSize, SUM(p.VersionCount) AS VersionCount,
       SUM(p.VersionTotalSize) AS VersionTotalSize
FROM dbo.SPListDocumentProfile p JOIN dbo.SPList l ON l.SPListID = p.SPListID JOIN dbo.SPSite s ON s.SPSiteID = l.SPSiteID
WHERE s.WebAppID = @WebAppID AND l.IsDeleted = 0
GROUP BY p.DocExtension
ORDER BY SUM(p.TotalSize) DESC
GO

CREATE PROCEDURE dbo.p_GetSPListDocumentProfiles_byFarm
    @SPFarmID int
AS
SELECT 0 AS SPListID, p.DocExtension, SUM(p.Count) AS Count, SUM(p.TotalSize) AS TotalSize, SUM(p.VersionCount) AS VersionCount,
       SUM(p.VersionTotalSize) AS VersionTotalSize
FROM dbo.SPListDocumentProfile p JOIN dbo.SPList l ON l.SPListID = p.SPListID JOIN dbo.SPSite s ON s.SPSiteID = l.SPSiteID
JOIN dbo.SPWebApplication w ON w.WebAppID = s.WebAppID
WHERE w.SPFarmID = @SPFarmID AND l.IsDeleted = 0
GROUP BY p.DocExtension
ORDER BY SUM(p.TotalSize) DESC
GO

-- Object counts of a scope as they stood at a time: web applications, site collections and the
-- totals of their latest statistics up to then.
CREATE PROCEDURE dbo.p_GetSPObjectCount_byFarm
    @SPFarmID int, @AsOfUTC datetime
AS
SELECT COUNT(DISTINCT w.WebAppID) AS WebApplications, COUNT(sc.SCID) AS SiteCollections, ISNULL(SUM(st.SiteCount), 0) AS Sites,
       (SELECT ISNULL(SUM(ManagedPathCount), 0) FROM dbo.SPWebApplication WHERE SPFarmID = @SPFarmID AND IsDeleted = 0) AS ManagedPaths,
       (SELECT COUNT(*) FROM dbo.SPWebAppContentDB c JOIN dbo.SPWebApplication cw ON cw.WebAppID = c.WebAppID
        WHERE cw.SPFarmID = @SPFarmID AND c.StartDate <= @AsOfUTC AND (c.EndDate IS NULL OR c.EndDate > @AsOfUTC)) AS ContentDatabases,
       ISNULL(SUM(st.ListCount), 0) AS Lists, ISNULL(SUM(st.ListItemCount), 0) AS ListItems, ISNULL(SUM(st.LibraryCount), 0) AS Libraries,
       ISNULL(SUM(st.FolderCount), 0) AS Folders, ISNULL(SUM(st.DocumentCount), 0) AS Documents, ISNULL(SUM(st.VersionCount), 0) AS Versions,
       CAST(ISNULL(MAX(CAST(st.Incomplete AS int)), 0) AS bit) AS Incomplete
FROM dbo.SPWebApplication w
LEFT JOIN dbo.SPSiteCollection sc ON sc.WebAppID = w.WebAppID AND (sc.IsDeleted = 0 OR sc.DeletedWhen > @AsOfUTC)
OUTER APPLY (SELECT TOP 1 s.* FROM dbo.SPSiteCollectionStats s WHERE s.SCID = sc.SCID AND s.UTCCollectionDateTime <= @AsOfUTC
             ORDER BY s.UTCCollectionDateTime DESC) st
WHERE w.SPFarmID = @SPFarmID AND (w.IsDeleted = 0 OR w.DeletedWhen > @AsOfUTC)
GO

CREATE PROCEDURE dbo.p_GetSPObjectCount_byWebApp
    @WebAppID nvarchar(64), @AsOfUTC datetime
AS
SELECT COUNT(DISTINCT w.WebAppID) AS WebApplications, COUNT(sc.SCID) AS SiteCollections, ISNULL(SUM(st.SiteCount), 0) AS Sites,
       ISNULL(MAX(w.ManagedPathCount), 0) AS ManagedPaths,
       (SELECT COUNT(*) FROM dbo.SPWebAppContentDB c
        WHERE c.WebAppID = @WebAppID AND c.StartDate <= @AsOfUTC AND (c.EndDate IS NULL OR c.EndDate > @AsOfUTC)) AS ContentDatabases,
       ISNULL(SUM(st.ListCount), 0) AS Lists, ISNULL(SUM(st.ListItemCount), 0) AS ListItems, ISNULL(SUM(st.LibraryCount), 0) AS Libraries,
       ISNULL(SUM(st.FolderCount), 0) AS Folders, ISNULL(SUM(st.DocumentCount), 0) AS Documents, ISNULL(SUM(st.VersionCount), 0) AS Versions,
       CAST(ISNULL(MAX(CAST(st.Incomplete AS int)), 0) AS bit) AS Incomplete
FROM dbo.SPWebApplication w
LEFT JOIN dbo.SPSiteCollection sc ON sc.WebAppID = w.WebAppID AND (sc.IsDeleted = 0 OR sc.DeletedWhen > @AsOfUTC)
OUTER APPLY (SELECT TOP 1 s.* FROM dbo.SPSiteCollectionStats s WHERE s.SCID = sc.SCID AND s.UTCCollectionDateTime <= @AsOfUTC
             ORDER BY s.UTCCollectionDateTime DESC) st
WHERE w.WebAppID = @WebAppID
GO

CREATE PROCEDURE dbo.p_GetSPObjectCount_bySiteCollection
    @SCID int, @AsOfUTC datetime
AS
SELECT 0 AS WebApplications, COUNT(sc.SCID) AS SiteCollections, ISNULL(SUM(st.SiteCount), 0) AS Sites, 0 AS ManagedPaths,
       COUNT(DISTINCT sc.DBGuid) AS ContentDatabases,
       ISNULL(SUM(st.ListCount), 0) AS Lists, ISNULL(SUM(st.ListItemCount), 0) AS ListItems, ISNULL(SUM(st.LibraryCount), 0) AS Libraries,
       ISNULL(SUM(st.FolderCount), 0) AS Folders, ISNULL(SUM(st.DocumentCount), 0) AS Documents, ISNULL(SUM(st.VersionCount), 0) AS Versions,
       CAST(ISNULL(MAX(CAST(st.Incomplete AS int)), 0) AS bit) AS Incomplete
FROM dbo.SPSiteCollection sc
OUTER APPLY (SELECT TOP 1 s.* FROM dbo.SPSiteCollectionStats s WHERE s.SCID = sc.SCID AND s.UTCCollectionDateTime <= @AsOfUTC
             ORDER BY s.UTCCollectionDateTime DESC) st
WHERE sc.SCID = @SCID
GO
