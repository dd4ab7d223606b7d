-- The repository's tables. DatabaseSchema runs each batch: a missing table is created; on an
-- existing one every column line that the table lacks is added with ALTER TABLE ... ADD, so each
-- column stands on a line of its own and is either NULL or has a DEFAULT. Key constraints follow
-- the columns on lines that start with CONSTRAINT; indexes come after the tables.

-- Topology: farms, servers, services, connection settings and job schedules
CREATE TABLE dbo.SPMonitoredFarm (
    SPFarmID int IDENTITY(1,1) NOT NULL,
    FarmName nvarchar(256) NOT NULL DEFAULT (N''),
    FarmNameFriendly nvarchar(256) NOT NULL DEFAULT (N''),
    TopoServerName nvarchar(256) NOT NULL DEFAULT (N''),
    RegisteredDate datetime NOT NULL DEFAULT (getutcdate()),
    LastChecked datetime NOT NULL DEFAULT (getutcdate()),
    Active bit NOT NULL DEFAULT (1),
    SPProduct nvarchar(256) NULL,
    SPVersion nvarchar(64) NULL,
    SPBuild nvarchar(64) NULL,
    FarmCreationDate datetime NULL,
    wmiciid int NULL,
    dbciid int NULL,
    webciid int NULL,
    CentralAdminURL nvarchar(1024) NULL,
    ConfigDBName nvarchar(256) NULL,
    ConfigDBIsClustered bit NOT NULL DEFAULT (0),
    ConfigDBPhysicalMachine nvarchar(256) NULL,
    ConfigDBClusterName nvarchar(256) NULL,
    CONSTRAINT PK_SPMonitoredFarm PRIMARY KEY (SPFarmID)
)
GO
CREATE TABLE dbo.SPMonitoredServer (
    SPServerID int IDENTITY(1,1) NOT NULL,
    SPFarmID int NOT NULL DEFAULT (0),
    ServerName nvarchar(256) NOT NULL DEFAULT (N''),
    RegisteredDate datetime NOT NULL DEFAULT (getutcdate()),
    OperatingSystem nvarchar(256) NOT NULL DEFAULT (N''),
    Manufacturer nvarchar(256) NOT NULL DEFAULT (N''),
    PhysicalCPUs int NOT NULL DEFAULT (0),
    LogicalCPUs int NOT NULL DEFAULT (0),
    UsedAsSQLHost bit NOT NULL DEFAULT (0),
    SQLServerID int NOT NULL DEFAULT (0),
    UsedAsWFEHost bit NOT NULL DEFAULT (0),
    OSVersion nvarchar(64) NOT NULL DEFAULT (N''),
    ServicePackMajorVersion nvarchar(16) NOT NULL DEFAULT (N''),
    ServicePackMinorVersion nvarchar(16) NOT NULL DEFAULT (N''),
    Active bit NOT NULL DEFAULT (1),
    UsedAsURL bit NOT NULL DEFAULT (0),
    LicenseAllocated bit NOT NULL DEFAULT (0),
    DontAutoLicense bit NOT NULL DEFAULT (0),
    UsedAsDedicatedMailServer bit NOT NULL DEFAULT (0),
    UsedAsMailServer bit NOT NULL DEFAULT (0),
    UsedAsSPServer bit NOT NULL DEFAULT (0),
    ManuallyAdded bit NOT NULL DEFAULT (0),
    IsSQLClusterMain bit NOT NULL DEFAULT (0),
    IsSQLClusterNode bit NOT NULL DEFAULT (0),
    SQLClusterName nvarchar(256) NULL,
    CONSTRAINT PK_SPMonitoredServer PRIMARY KEY (SPServerID)
)
GO
CREATE TABLE dbo.SPServerService (
    SPServerID int NOT NULL,
    ServiceTypeName nvarchar(256) NOT NULL,
    CONSTRAINT PK_SPServerService PRIMARY KEY (SPServerID, ServiceTypeName)
)
GO
CREATE TABLE dbo.SPConnectionInfo (
    ciid int IDENTITY(1,1) NOT NULL,
    option1 nvarchar(512) NOT NULL DEFAULT (N''),
    option2 nvarchar(2048) NOT NULL DEFAULT (N''),
    CONSTRAINT PK_SPConnectionInfo PRIMARY KEY (ciid)
)
GO
CREATE TABLE dbo.SPMonitorConfig (
    SPConfigID int IDENTITY(1,1) NOT NULL,
    SPFarmID int NOT NULL DEFAULT (0),
    JobName nvarchar(128) NOT NULL DEFAULT (N''),
    Active bit NOT NULL DEFAULT (1),
    RunEvery int NOT NULL DEFAULT (0),
    UseInterval bit NOT NULL DEFAULT (1),
    LastRun datetime NOT NULL DEFAULT ('17530101'),
    LastRunScheduled datetime NOT NULL DEFAULT ('17530101'),
    RunAtTime datetime NOT NULL DEFAULT ('17530101'),
    DowSunday bit NOT NULL DEFAULT (1),
    DowMonday bit NOT NULL DEFAULT (1),
    DowTuesday bit NOT NULL DEFAULT (1),
    DowWednesday bit NOT NULL DEFAULT (1),
    DowThursday bit NOT NULL DEFAULT (1),
    DowFriday bit NOT NULL DEFAULT (1),
    DowSaturday bit NOT NULL DEFAULT (1),
    CONSTRAINT PK_SPMonitorConfig PRIMARY KEY (SPConfigID)
)
GO
CREATE TABLE dbo.SPRepositoryInfo (
    Name nvarchar(128) NOT NULL,
    Value nvarchar(2048) NULL,
    CONSTRAINT PK_SPRepositoryInfo PRIMARY KEY (Name)
)
GO
CREATE TABLE dbo.SPLicenseKey (
    LicenseKey nvarchar(256) NOT NULL,
    Comment nvarchar(256) NULL,
    CreatedDateTime datetime NOT NULL DEFAULT (getutcdate()),
    CONSTRAINT PK_SPLicenseKey PRIMARY KEY (LicenseKey)
)
GO
CREATE TABLE dbo.SPGroomingLog (
    LogID int IDENTITY(1,1) NOT NULL,
    RunID uniqueidentifier NOT NULL DEFAULT (newid()),
    UTCRunDateTime datetime NOT NULL DEFAULT (getutcdate()),
    TableName nvarchar(256) NOT NULL DEFAULT (N''),
    UTCCutoffDateTime datetime NULL,
    RowsDeleted int NOT NULL DEFAULT (0),
    Succeeded bit NOT NULL DEFAULT (1),
    ErrorMessage nvarchar(4000) NULL,
    CONSTRAINT PK_SPGroomingLog PRIMARY KEY (LogID)
)
GO
CREATE TABLE dbo.SPMessageText (
    SPMessageTextID int NOT NULL,
    Title nvarchar(256) NULL,
    MessageText nvarchar(max) NOT NULL DEFAULT (N''),
    CONSTRAINT PK_SPMessageText PRIMARY KEY (SPMessageTextID)
)
GO

-- Content: web applications, content databases, site collections, sites (webs) and lists
CREATE TABLE dbo.SPWebApplication (
    WebAppID nvarchar(64) NOT NULL,
    SPFarmID int NOT NULL DEFAULT (0),
    WebAppName nvarchar(256) NULL,
    RootURL nvarchar(1024) NULL,
    Port int NULL,
    ManagedPathCount int NULL,
    Created datetime NULL,
    CDBCount int NULL,
    CDBSizeSum bigint NULL,
    DocumentSizeSum bigint NULL,
    VersionSizeSum bigint NULL,
    IsDeleted bit NOT NULL DEFAULT (0),
    DeletedWhen datetime NULL,
    CONSTRAINT PK_SPWebApplication PRIMARY KEY (WebAppID)
)
GO
CREATE TABLE dbo.SPWebAppStats (
    WebAppID nvarchar(64) NOT NULL,
    UTCCollectionDateTime datetime NOT NULL,
    TimeDeltaInSeconds float NOT NULL DEFAULT (0),
    SiteCollectionCount int NOT NULL DEFAULT (0),
    ManagedPathCount int NOT NULL DEFAULT (0),
    CDBCount int NOT NULL DEFAULT (0),
    CDBSizeSum bigint NOT NULL DEFAULT (0),
    DocumentSizeSum bigint NOT NULL DEFAULT (0),
    VersionSizeSum bigint NOT NULL DEFAULT (0),
    ServerQuerySucceeded bit NOT NULL DEFAULT (1),
    ErrorMessage nvarchar(4000) NULL,
    Incomplete bit NOT NULL DEFAULT (0),
    CONSTRAINT PK_SPWebAppStats PRIMARY KEY (WebAppID, UTCCollectionDateTime)
)
GO
CREATE TABLE dbo.SPWebAppContentDB (
    WebAppID nvarchar(64) NOT NULL,
    DBGuid nvarchar(64) NOT NULL,
    DBName nvarchar(256) NOT NULL DEFAULT (N''),
    Server nvarchar(256) NOT NULL DEFAULT (N''),
    Size bigint NOT NULL DEFAULT (0),
    LogSize bigint NOT NULL DEFAULT (0),
    WarningSiteCount int NOT NULL DEFAULT (0),
    MaxSiteCount int NOT NULL DEFAULT (0),
    StartDate datetime NOT NULL DEFAULT (getutcdate()),
    EndDate datetime NULL,
    CONSTRAINT PK_SPWebAppContentDB PRIMARY KEY (WebAppID, DBGuid, StartDate)
)
GO
CREATE TABLE dbo.SPWebAppCDBStats (
    WebAppID nvarchar(64) NOT NULL,
    DBGuid nvarchar(64) NOT NULL,
    UTCCollectionDateTime datetime NOT NULL,
    TimeDeltaInSeconds float NOT NULL DEFAULT (0),
    Size bigint NOT NULL DEFAULT (0),
    LogSize bigint NOT NULL DEFAULT (0),
    WarningSiteCount int NOT NULL DEFAULT (0),
    MaxSiteCount int NOT NULL DEFAULT (0),
    ServerQuerySucceeded bit NOT NULL DEFAULT (1),
    ErrorMessage nvarchar(4000) NULL,
    CONSTRAINT PK_SPWebAppCDBStats PRIMARY KEY (WebAppID, DBGuid, UTCCollectionDateTime)
)
GO
CREATE TABLE dbo.SPFarmStats (
    SPFarmID int NOT NULL,
    UTCCollectionDateTime datetime NOT NULL,
    TimeDeltaInSeconds float NOT NULL DEFAULT (0),
    ConfigDBName nvarchar(256) NOT NULL DEFAULT (N''),
    ConfigDBServer nvarchar(256) NOT NULL DEFAULT (N''),
    ContentDBCount int NOT NULL DEFAULT (0),
    ConfigDBSizeInKB bigint NOT NULL DEFAULT (0),
    WebApplicationCount int NOT NULL DEFAULT (0),
    WebApplicationsTotalSize bigint NOT NULL DEFAULT (0),
    WebApplicationsTotalDocSize bigint NOT NULL DEFAULT (0),
    WebApplicationsTotalVersionSize bigint NOT NULL DEFAULT (0),
    WebAppsTotalManagedPaths int NOT NULL DEFAULT (0),
    ServerQuerySucceeded bit NOT NULL DEFAULT (1),
    ErrorMessage nvarchar(4000) NULL,
    Incomplete bit NOT NULL DEFAULT (0),
    CONSTRAINT PK_SPFarmStats PRIMARY KEY (SPFarmID, UTCCollectionDateTime)
)
GO
CREATE TABLE dbo.SPSiteCollection (
    SCID int IDENTITY(1,1) NOT NULL,
    SiteCollectionGUID nvarchar(64) NOT NULL DEFAULT (N''),
    WebAppID nvarchar(64) NOT NULL DEFAULT (N''),
    URL nvarchar(1024) NOT NULL DEFAULT (N''),
    DBName nvarchar(256) NULL,
    DBGuid nvarchar(64) NULL,
    Created datetime NULL,
    SiteCount int NOT NULL DEFAULT (0),
    ListCount int NOT NULL DEFAULT (0),
    ListItemCount int NOT NULL DEFAULT (0),
    LibraryCount int NOT NULL DEFAULT (0),
    FolderCount int NOT NULL DEFAULT (0),
    DocumentCount int NOT NULL DEFAULT (0),
    DocumentSize bigint NOT NULL DEFAULT (0),
    VersionCount int NOT NULL DEFAULT (0),
    VersionSize bigint NOT NULL DEFAULT (0),
    IsDeleted bit NOT NULL DEFAULT (0),
    DeletedWhen datetime NULL,
    CONSTRAINT PK_SPSiteCollection PRIMARY KEY (SCID)
)
GO
CREATE TABLE dbo.SPSiteCollectionStats (
    SCID int NOT NULL,
    UTCCollectionDateTime datetime NOT NULL,
    SiteCollectionGUID nvarchar(64) NOT NULL DEFAULT (N''),
    TimeDeltaInSeconds float NOT NULL DEFAULT (0),
    SiteCount int NOT NULL DEFAULT (0),
    ListCount int NOT NULL DEFAULT (0),
    ListItemCount int NOT NULL DEFAULT (0),
    LibraryCount int NOT NULL DEFAULT (0),
    FolderCount int NOT NULL DEFAULT (0),
    DocumentCount int NOT NULL DEFAULT (0),
    DocumentSize bigint NOT NULL DEFAULT (0),
    VersionCount int NOT NULL DEFAULT (0),
    VersionSize bigint NOT NULL DEFAULT (0),
    ServerQuerySucceeded bit NOT NULL DEFAULT (1),
    ErrorMessage nvarchar(4000) NULL,
    Incomplete bit NOT NULL DEFAULT (0),
    CONSTRAINT PK_SPSiteCollectionStats PRIMARY KEY (SCID, UTCCollectionDateTime)
)
GO
CREATE TABLE dbo.SPSite (
    SPSiteID int IDENTITY(1,1) NOT NULL,
    WebAppID nvarchar(64) NOT NULL DEFAULT (N''),
    SiteURL nvarchar(1024) NOT NULL DEFAULT (N''),
    SCID int NOT NULL DEFAULT (0),
    ParentSPSiteID int NOT NULL DEFAULT (0),
    Name nvarchar(256) NULL,
    Title nvarchar(256) NULL,
    SharePointSiteID nvarchar(64) NULL,
    CreatedUTC datetime NULL,
    ListCount int NOT NULL DEFAULT (0),
    ListItemCount int NOT NULL DEFAULT (0),
    LibraryCount int NOT NULL DEFAULT (0),
    TotalFileCount int NOT NULL DEFAULT (0),
    TotalFolderCount int NOT NULL DEFAULT (0),
    TotalDocumentCount int NOT NULL DEFAULT (0),
    TotalDocumentSize bigint NOT NULL DEFAULT (0),
    TotalVersionCount int NOT NULL DEFAULT (0),
    TotalVersionSize bigint NOT NULL DEFAULT (0),
    IsDeleted bit NOT NULL DEFAULT (0),
    DeletedWhen datetime NULL,
    GatherSiteDataErrorCount int NOT NULL DEFAULT (0),
    CONSTRAINT PK_SPSite PRIMARY KEY (SPSiteID)
)
GO
CREATE TABLE dbo.SPSiteStatistics (
    SPSiteID int NOT NULL,
    UTCCollectionDateTime datetime NOT NULL,
    ListCount int NOT NULL DEFAULT (0),
    ListItemCount int NOT NULL DEFAULT (0),
    LibraryCount int NOT NULL DEFAULT (0),
    TotalFileCount int NOT NULL DEFAULT (0),
    TotalFolderCount int NOT NULL DEFAULT (0),
    TotalDocumentCount int NOT NULL DEFAULT (0),
    TotalDocumentSize bigint NOT NULL DEFAULT (0),
    TotalVersionCount int NOT NULL DEFAULT (0),
    TotalVersionSize bigint NOT NULL DEFAULT (0),
    GatherSiteDataErrorCount int NOT NULL DEFAULT (0),
    CONSTRAINT PK_SPSiteStatistics PRIMARY KEY (SPSiteID, UTCCollectionDateTime)
)
GO
CREATE TABLE dbo.SPList (
    SPListID int IDENTITY(1,1) NOT NULL,
    SPSiteID int NOT NULL DEFAULT (0),
    SharePointListID nvarchar(64) NOT NULL DEFAULT (N''),
    Title nvarchar(256) NULL,
    LastModified datetime NOT NULL DEFAULT ('17530101'),
    DefaultViewURL nvarchar(1024) NULL,
    ItemCount int NOT NULL DEFAULT (0),
    BaseType int NOT NULL DEFAULT (0),
    ListTemplate int NOT NULL DEFAULT (0),
    ListTemplateName nvarchar(256) NULL,
    ListTemplateDisplayName nvarchar(256) NULL,
    FolderCount int NOT NULL DEFAULT (0),
    DocumentCount int NOT NULL DEFAULT (0),
    SumDocumentSize bigint NOT NULL DEFAULT (0),
    VersionCount int NOT NULL DEFAULT (0),
    SumVersionSize bigint NOT NULL DEFAULT (0),
    DocCountBySize5M int NOT NULL DEFAULT (0),
    DocCountBySize1M int NOT NULL DEFAULT (0),
    DocCountBySize500K int NOT NULL DEFAULT (0),
    DocCountBySize250K int NOT NULL DEFAULT (0),
    DocCountBySize100K int NOT NULL DEFAULT (0),
    DocCountBySize50K int NOT NULL DEFAULT (0),
    DocCountBySize0K int NOT NULL DEFAULT (0),
    DocCountByAge730 int NOT NULL DEFAULT (0),
    DocCountByAge365 int NOT NULL DEFAULT (0),
    DocCountByAge180 int NOT NULL DEFAULT (0),
    DocCountByAge90 int NOT NULL DEFAULT (0),
    DocCountByAge60 int NOT NULL DEFAULT (0),
    DocCountByAge30 int NOT NULL DEFAULT (0),
    DocCountByAge0 int NOT NULL DEFAULT (0),
    IsDeleted bit NOT NULL DEFAULT (0),
    DeletedWhen datetime NULL,
    GatherSiteDataErrorCount int NOT NULL DEFAULT (0),
    CONSTRAINT PK_SPList PRIMARY KEY (SPListID)
)
GO
CREATE TABLE dbo.SPListDocumentProfile (
    SPListID int NOT NULL,
    DocExtension nvarchar(64) NOT NULL,
    Count int NOT NULL DEFAULT (0),
    TotalSize bigint NOT NULL DEFAULT (0),
    VersionCount int NOT NULL DEFAULT (0),
    VersionTotalSize bigint NOT NULL DEFAULT (0),
    CONSTRAINT PK_SPListDocumentProfile PRIMARY KEY (SPListID, DocExtension)
)
GO

-- Pages and their load-time and component statistics
CREATE TABLE dbo.SPMonitoredPage (
    SPMonitoredPageID int IDENTITY(1,1) NOT NULL,
    SPSiteID int NOT NULL DEFAULT (0),
    PageURL nvarchar(1024) NOT NULL DEFAULT (N''),
    PageTitle nvarchar(512) NULL,
    DoLoadTime bit NOT NULL DEFAULT (1),
    DoComponentLoadTime bit NOT NULL DEFAULT (0),
    Active bit NOT NULL DEFAULT (1),
    MonitorAllWFEs bit NOT NULL DEFAULT (0),
    PageLoadSchedulingGroup int NOT NULL DEFAULT (0),
    ComponentAnalysisSchedulingGroup int NOT NULL DEFAULT (0),
    OnlyUseURLServer bit NOT NULL DEFAULT (0),
    CONSTRAINT PK_SPMonitoredPage PRIMARY KEY (SPMonitoredPageID)
)
GO
CREATE TABLE dbo.SPServerPageActivation (
    SPServerID int NOT NULL,
    SPMonitoredPageID int NOT NULL,
    Active bit NOT NULL DEFAULT (1),
    CONSTRAINT PK_SPServerPageActivation PRIMARY KEY (SPServerID, SPMonitoredPageID)
)
GO
CREATE TABLE dbo.SPPageStatistics (
    SPMonitoredPageID int NOT NULL,
    SPServerID int NOT NULL,
    UTCCollectionDateTime datetime NOT NULL,
    LoadTime int NOT NULL DEFAULT (0),
    PageLoadSucceeded bit NOT NULL DEFAULT (1),
    CONSTRAINT PK_SPPageStatistics PRIMARY KEY (SPMonitoredPageID, SPServerID, UTCCollectionDateTime)
)
GO
CREATE TABLE dbo.SPPageDetailStats (
    SPDetailStatsID int IDENTITY(1,1) NOT NULL,
    SPMonitoredPageID int NOT NULL DEFAULT (0),
    SPServerID int NOT NULL DEFAULT (0),
    UTCCollectionDateTime datetime NOT NULL DEFAULT (getutcdate()),
    PageExecutionTime float NOT NULL DEFAULT (0),
    NumberOfControls int NOT NULL DEFAULT (0),
    AvgControlExecTime float NOT NULL DEFAULT (0),
    PageSize float NOT NULL DEFAULT (0),
    AssemblyVersion nvarchar(64) NOT NULL DEFAULT (N''),
    NumberOfWebParts int NOT NULL DEFAULT (0),
    AvgWebPartExecTime float NOT NULL DEFAULT (0),
    PageLoadSucceeded bit NOT NULL DEFAULT (1),
    CurrentServer nvarchar(256) NULL,
    WebPartMissing bit NOT NULL DEFAULT (0),
    WebPartError bit NOT NULL DEFAULT (0),
    AAMissing bit NOT NULL DEFAULT (0),
    CONSTRAINT PK_SPPageDetailStats PRIMARY KEY (SPDetailStatsID)
)
GO
CREATE TABLE dbo.SPPageDetailWebControl (
    SPDetailStatsID int NOT NULL DEFAULT (0),
    ControlID nvarchar(512) NOT NULL DEFAULT (N''),
    ControlName nvarchar(512) NOT NULL DEFAULT (N''),
    StartTime datetime NULL,
    EndTime datetime NULL,
    RenderTime float NOT NULL DEFAULT (0),
    ExecWeight float NOT NULL DEFAULT (0),
    ObjectSize float NOT NULL DEFAULT (0),
    ObjectWeight float NOT NULL DEFAULT (0)
)
GO
CREATE TABLE dbo.SPPageDetailWebPart (
    SPDetailStatsID int NOT NULL DEFAULT (0),
    ControlID nvarchar(512) NOT NULL DEFAULT (N''),
    ControlName nvarchar(512) NOT NULL DEFAULT (N''),
    StartTime datetime NULL,
    EndTime datetime NULL,
    RenderTime float NOT NULL DEFAULT (0),
    ExecWeight float NOT NULL DEFAULT (0),
    ObjectSize float NOT NULL DEFAULT (0),
    ObjectWeight float NOT NULL DEFAULT (0)
)
GO
CREATE TABLE dbo.SPPageDetailHTMLControl (
    SPDetailStatsID int NOT NULL DEFAULT (0),
    ControlID nvarchar(512) NOT NULL DEFAULT (N''),
    ControlName nvarchar(512) NOT NULL DEFAULT (N''),
    StartTime datetime NULL,
    EndTime datetime NULL,
    RenderTime float NOT NULL DEFAULT (0),
    ExecWeight float NOT NULL DEFAULT (0),
    ObjectSize float NOT NULL DEFAULT (0),
    ObjectWeight float NOT NULL DEFAULT (0)
)
GO

-- Server statistics: OS, WMI counters, Windows services, IIS and SQL Server
CREATE TABLE dbo.SPOSStatistics (
    SPServerID int NOT NULL,
    UTCCollectionDateTime datetime NOT NULL,
    ServerQuerySucceeded bit NOT NULL DEFAULT (1),
    ErrorMessage nvarchar(4000) NULL,
    CONSTRAINT PK_SPOSStatistics PRIMARY KEY (SPServerID, UTCCollectionDateTime)
)
GO
CREATE TABLE dbo.SPOSWMIStats (
    SPServerID int NOT NULL,
    UTCCollectionDateTime datetime NOT NULL,
    Metric int NOT NULL,
    Instance nvarchar(256) NOT NULL DEFAULT (N''),
    CounterType int NOT NULL DEFAULT (0),
    RawValue bigint NOT NULL DEFAULT (0),
    [TimeStamp] bigint NOT NULL DEFAULT (0),
    Frequency bigint NOT NULL DEFAULT (0),
    CookedValue float NOT NULL DEFAULT (0),
    ServerQuerySucceeded bit NOT NULL DEFAULT (1),
    ErrorMessage nvarchar(4000) NULL,
    CONSTRAINT PK_SPOSWMIStats PRIMARY KEY (SPServerID, Metric, Instance, UTCCollectionDateTime)
)
GO
CREATE TABLE dbo.SPOSWMIService (
    SPServerID int NOT NULL,
    UTCCollectionDateTime datetime NOT NULL,
    Metric int NOT NULL,
    Instance nvarchar(256) NOT NULL DEFAULT (N''),
    ServerQuerySucceeded bit NOT NULL DEFAULT (1),
    ErrorMessage nvarchar(4000) NULL,
    ServiceName nvarchar(256) NULL,
    ServiceDisplayName nvarchar(256) NULL,
    ServiceStarted bit NOT NULL DEFAULT (0),
    ServiceStartMode nvarchar(64) NULL,
    ServiceStartName nvarchar(256) NULL,
    ServiceState nvarchar(64) NULL,
    ServiceStatus nvarchar(64) NULL,
    CONSTRAINT PK_SPOSWMIService PRIMARY KEY (SPServerID, Metric, Instance, UTCCollectionDateTime)
)
GO
CREATE TABLE dbo.SPIISStatistics (
    SPServerID int NOT NULL,
    UTCCollectionDateTime datetime NOT NULL,
    IISVersion nvarchar(64) NULL,
    IISServiceState nvarchar(64) NULL,
    ASPNetVersion nvarchar(64) NULL,
    CONSTRAINT PK_SPIISStatistics PRIMARY KEY (SPServerID, UTCCollectionDateTime)
)
GO
CREATE TABLE dbo.SPSQLInstance (
    SPServerID int NOT NULL,
    UTCCollectionDateTime datetime NOT NULL,
    SqlInstance nvarchar(256) NOT NULL,
    SqlConnArgs nvarchar(1024) NULL,
    SqlVersion nvarchar(256) NOT NULL DEFAULT (N''),
    isClustered bit NOT NULL DEFAULT (0),
    isPassiveNode bit NOT NULL DEFAULT (0),
    CONSTRAINT PK_SPSQLInstance PRIMARY KEY (SPServerID, SqlInstance, UTCCollectionDateTime)
)
GO
CREATE TABLE dbo.SPSQLInstanceDB (
    SPServerID int NOT NULL,
    UTCCollectionDateTime datetime NOT NULL,
    SqlInstance nvarchar(256) NOT NULL,
    DBName nvarchar(256) NOT NULL,
    SqlConnArgs nvarchar(1024) NULL,
    TimeDeltaInSeconds int NOT NULL DEFAULT (0),
    isSharePoint bit NOT NULL DEFAULT (0),
    CreateDate datetime NOT NULL DEFAULT ('17530101'),
    CollationName nvarchar(256) NOT NULL DEFAULT (N''),
    RecoveryModel nvarchar(64) NOT NULL DEFAULT (N''),
    IsAutoCreateStatistics bit NOT NULL DEFAULT (0),
    IsAutoShrink bit NOT NULL DEFAULT (0),
    IsAutoUpdateStatistics bit NOT NULL DEFAULT (0),
    IsInStandby bit NOT NULL DEFAULT (0),
    Status nvarchar(64) NOT NULL DEFAULT (N''),
    UserAccess nvarchar(64) NOT NULL DEFAULT (N''),
    SPGuid nvarchar(64) NOT NULL DEFAULT (N''),
    SPType nvarchar(128) NOT NULL DEFAULT (N''),
    LogFileSize float NOT NULL DEFAULT (0),
    LogUsed float NOT NULL DEFAULT (0),
    LogUsedPercent float NOT NULL DEFAULT (0),
    DataFileSize float NOT NULL DEFAULT (0),
    DataFileUsed float NOT NULL DEFAULT (0),
    DataFileUsedPercent float NOT NULL DEFAULT (0),
    DataSize float NOT NULL DEFAULT (0),
    IndexSize float NOT NULL DEFAULT (0),
    UnusedSize float NOT NULL DEFAULT (0),
    Fragmentation float NOT NULL DEFAULT (0),
    GatherFragmentation bit NOT NULL DEFAULT (0),
    FragCollectionDateTime datetime NOT NULL DEFAULT ('17530101'),
    FragCollectionInProcess bit NOT NULL DEFAULT (0),
    FragCollectionSucceeded bit NOT NULL DEFAULT (0),
    FragCollectionError nvarchar(4000) NULL,
    CONSTRAINT PK_SPSQLInstanceDB PRIMARY KEY (SPServerID, SqlInstance, DBName, UTCCollectionDateTime)
)
GO
CREATE TABLE dbo.SPSQLDatabaseFile (
    SPServerID int NOT NULL,
    UTCCollectionDateTime datetime NOT NULL,
    SqlInstance nvarchar(256) NOT NULL,
    DBName nvarchar(256) NOT NULL,
    FileName nvarchar(256) NOT NULL,
    FilePath nvarchar(1024) NOT NULL DEFAULT (N''),
    TimeDeltaInSeconds int NOT NULL DEFAULT (0),
    UsedAsLog bit NOT NULL DEFAULT (0),
    UsedAsData bit NOT NULL DEFAULT (0),
    FileGroup nvarchar(256) NOT NULL DEFAULT (N''),
    Size float NOT NULL DEFAULT (0),
    SizeUsed float NOT NULL DEFAULT (0),
    PercentUsed float NOT NULL DEFAULT (0),
    Growth float NOT NULL DEFAULT (0),
    GrowthIsPercent bit NOT NULL DEFAULT (0),
    MaxSize float NOT NULL DEFAULT (0),
    TotalExtents int NOT NULL DEFAULT (0),
    UsedExtents int NOT NULL DEFAULT (0),
    CONSTRAINT PK_SPSQLDatabaseFile PRIMARY KEY (SPServerID, SqlInstance, DBName, FileName, UTCCollectionDateTime)
)
GO

-- Metric definitions, groups, thresholds and templates
CREATE TABLE dbo.SPMetricInfo (
    Metric int NOT NULL,
    UTCLastChangeDateTime datetime NOT NULL DEFAULT (getutcdate()),
    Rank int NOT NULL DEFAULT (0),
    Category nvarchar(256) NOT NULL DEFAULT (N''),
    Name nvarchar(256) NOT NULL DEFAULT (N''),
    Description nvarchar(max) NOT NULL DEFAULT (N''),
    Comments nvarchar(max) NULL,
    Type int NOT NULL DEFAULT (0),
    IsWMICounter bit NOT NULL DEFAULT (0),
    CounterType int NOT NULL DEFAULT (0),
    WMIObjectName nvarchar(256) NULL,
    WMIObjectCounter nvarchar(256) NULL,
    WMIGatherAllInstances bit NOT NULL DEFAULT (0),
    WMIObjectInstance nvarchar(256) NULL,
    WMIObjectInstanceExclude nvarchar(256) NULL,
    WMIInstanceNameOverride nvarchar(256) NULL,
    WMIInstanceNameRegEx nvarchar(256) NULL,
    WMIInstanceNameRegExReplaceWith nvarchar(256) NULL,
    IsRegistryValue bit NOT NULL DEFAULT (0),
    RegistryKey nvarchar(512) NULL,
    RegistryField nvarchar(256) NULL,
    IsCalculatedValue bit NOT NULL DEFAULT (0),
    CalculationType int NOT NULL DEFAULT (0),
    CalculationMetric1 int NOT NULL DEFAULT (0),
    CalculationMetric2 int NOT NULL DEFAULT (0),
    CalculationMetric3 int NOT NULL DEFAULT (0),
    ApplyFilter bit NOT NULL DEFAULT (0),
    FilterType int NOT NULL DEFAULT (0),
    FilterValue int NOT NULL DEFAULT (0),
    IsWindowsService bit NOT NULL DEFAULT (0),
    NeverTurnOff bit NOT NULL DEFAULT (0),
    IsDynamicWMI bit NOT NULL DEFAULT (0),
    DynamicWMIFunction nvarchar(256) NULL,
    IsDynamicSQL bit NOT NULL DEFAULT (0),
    DynamicSQLFunction nvarchar(max) NULL,
    DynamicSQLColumn nvarchar(256) NULL,
    DynamicSQLRowColumn nvarchar(256) NULL,
    DynamicSQLRowValue nvarchar(256) NULL,
    DynamicSQLLevel int NOT NULL DEFAULT (0),
    SupportsWaitingPeriod bit NOT NULL DEFAULT (0),
    DisplayDecimalPlaces int NOT NULL DEFAULT (0),
    Url nvarchar(1024) NOT NULL DEFAULT (N''),
    CONSTRAINT PK_SPMetricInfo PRIMARY KEY (Metric)
)
GO
CREATE TABLE dbo.SPMetricInfoExtension (
    Metric int NOT NULL,
    UsedFor nvarchar(256) NOT NULL,
    WMIObjectName nvarchar(256) NOT NULL DEFAULT (N''),
    WMIObjectCounter nvarchar(256) NOT NULL DEFAULT (N''),
    CONSTRAINT PK_SPMetricInfoExtension PRIMARY KEY (Metric, UsedFor)
)
GO
CREATE TABLE dbo.SPMetricMetaData (
    Metric int NOT NULL,
    UTCLastChangeDateTime datetime NOT NULL DEFAULT (getutcdate()),
    MinValue int NOT NULL DEFAULT (0),
    MaxValue int NOT NULL DEFAULT (0),
    DefaultWarningValue int NOT NULL DEFAULT (0),
    DefaultCriticalValue int NOT NULL DEFAULT (0),
    DoNotifications bit NOT NULL DEFAULT (0),
    DefaultMessageID int NOT NULL DEFAULT (0),
    AlertEnabledDefault bit NOT NULL DEFAULT (0),
    WarningEnabled bit NOT NULL DEFAULT (0),
    CriticalEnabled bit NOT NULL DEFAULT (0),
    ThresholdIsUpperLimit bit NOT NULL DEFAULT (1),
    DelayMinutes int NOT NULL DEFAULT (0),
    CONSTRAINT PK_SPMetricMetaData PRIMARY KEY (Metric)
)
GO
CREATE TABLE dbo.SPMetricMetaDataMessage (
    Metric int NOT NULL,
    MessageID int NOT NULL,
    EventID int NOT NULL DEFAULT (0),
    HeaderTemplate nvarchar(max) NOT NULL DEFAULT (N''),
    BodyTemplate nvarchar(max) NOT NULL DEFAULT (N''),
    TodoTemplate nvarchar(max) NOT NULL DEFAULT (N''),
    CONSTRAINT PK_SPMetricMetaDataMessage PRIMARY KEY (Metric, MessageID)
)
GO
CREATE TABLE dbo.SPMetricThreshold (
    Metric int NOT NULL,
    SPServerID int NOT NULL DEFAULT (0),
    SPMonitoredPageID int NOT NULL DEFAULT (0),
    SPFarmID int NOT NULL DEFAULT (0),
    Enabled bit NOT NULL DEFAULT (0),
    WarningThreshold int NOT NULL DEFAULT (0),
    CriticalThreshold int NOT NULL DEFAULT (0),
    DoEventLog bit NOT NULL DEFAULT (0),
    DoEmail bit NOT NULL DEFAULT (0),
    WarningDoEventLog bit NOT NULL DEFAULT (0),
    WarningDoEmail bit NOT NULL DEFAULT (0),
    WarningEnabled bit NOT NULL DEFAULT (0),
    CriticalEnabled bit NOT NULL DEFAULT (0),
    DoNotCollect bit NOT NULL DEFAULT (0),
    ThresholdIsUpperLimit bit NOT NULL DEFAULT (1),
    DelayMinutes int NOT NULL DEFAULT (0),
    CONSTRAINT PK_SPMetricThreshold PRIMARY KEY (Metric, SPServerID, SPMonitoredPageID, SPFarmID)
)
GO
CREATE TABLE dbo.SPMetricTemplate (
    TemplateID int IDENTITY(1,1) NOT NULL,
    Name nvarchar(256) NOT NULL DEFAULT (N''),
    CONSTRAINT PK_SPMetricTemplate PRIMARY KEY (TemplateID)
)
GO
CREATE TABLE dbo.SPMetricTemplateThreshold (
    TemplateID int NOT NULL,
    Metric int NOT NULL,
    Enabled bit NOT NULL DEFAULT (0),
    WarningThreshold int NOT NULL DEFAULT (0),
    CriticalThreshold int NOT NULL DEFAULT (0),
    WarningEnabled bit NOT NULL DEFAULT (0),
    CriticalEnabled bit NOT NULL DEFAULT (0),
    DelayMinutes int NOT NULL DEFAULT (0),
    CONSTRAINT PK_SPMetricTemplateThreshold PRIMARY KEY (TemplateID, Metric)
)
GO
CREATE TABLE dbo.SPMetricGroup (
    MetricGroup int NOT NULL,
    Priority int NOT NULL DEFAULT (0),
    Name nvarchar(256) NOT NULL DEFAULT (N''),
    Description nvarchar(1024) NULL,
    Help nvarchar(max) NULL,
    CONSTRAINT PK_SPMetricGroup PRIMARY KEY (MetricGroup)
)
GO
CREATE TABLE dbo.SPMetricGroupTie (
    Metric int NOT NULL,
    MetricGroup int NOT NULL,
    CONSTRAINT PK_SPMetricGroupTie PRIMARY KEY (Metric, MetricGroup)
)
GO
CREATE TABLE dbo.SPMetricGroupServer (
    SPServerID int NOT NULL,
    MetricGroup int NOT NULL,
    CONSTRAINT PK_SPMetricGroupServer PRIMARY KEY (SPServerID, MetricGroup)
)
GO

-- Alerts and the responses that notify about them
CREATE TABLE dbo.SPAlert (
    AlertID int IDENTITY(1,1) NOT NULL,
    UTCOccurrenceDateTime datetime NOT NULL DEFAULT (getutcdate()),
    SPServerID int NOT NULL DEFAULT (0),
    Metric int NOT NULL DEFAULT (0),
    Instance nvarchar(256) NOT NULL DEFAULT (N''),
    SPMonitoredPageID int NOT NULL DEFAULT (0),
    Active bit NOT NULL DEFAULT (1),
    Severity int NOT NULL DEFAULT (1),
    StateEvent int NOT NULL DEFAULT (0),
    Value float NOT NULL DEFAULT (0),
    Heading nvarchar(1024) NOT NULL DEFAULT (N''),
    Message nvarchar(4000) NOT NULL DEFAULT (N''),
    SPFarmID int NOT NULL DEFAULT (0),
    WebAppID nvarchar(64) NOT NULL DEFAULT (N''),
    SCID int NOT NULL DEFAULT (0),
    SPSiteID int NOT NULL DEFAULT (0),
    SPListID int NOT NULL DEFAULT (0),
    ScriptRequested bit NOT NULL DEFAULT (0),
    ScriptFound bit NOT NULL DEFAULT (0),
    ScriptName nvarchar(512) NULL,
    ScriptLaunchError nvarchar(4000) NULL,
    EventLogWritten bit NOT NULL DEFAULT (0),
    EMailSent bit NOT NULL DEFAULT (0),
    EMailSentTo nvarchar(2048) NULL,
    CONSTRAINT PK_SPAlert PRIMARY KEY (AlertID)
)
GO
CREATE TABLE dbo.SPAlertResponse (
    ResponseID int IDENTITY(1,1) NOT NULL,
    Active bit NOT NULL DEFAULT (1),
    Name nvarchar(256) NOT NULL DEFAULT (N''),
    Description nvarchar(1024) NULL,
    ResponseReason int NOT NULL DEFAULT (1),
    DoEmail bit NOT NULL DEFAULT (0),
    EMailRecipients nvarchar(2048) NULL,
    DoEventLog bit NOT NULL DEFAULT (0),
    DoSnmp bit NOT NULL DEFAULT (0),
    CONSTRAINT PK_SPAlertResponse PRIMARY KEY (ResponseID)
)
GO
CREATE TABLE dbo.SPAlertResponseFarms (
    ResponseID int NOT NULL,
    SPFarmID int NOT NULL,
    CONSTRAINT PK_SPAlertResponseFarms PRIMARY KEY (ResponseID, SPFarmID)
)
GO
CREATE TABLE dbo.SPAlertResponseServers (
    ResponseID int NOT NULL,
    SPServerID int NOT NULL,
    CONSTRAINT PK_SPAlertResponseServers PRIMARY KEY (ResponseID, SPServerID)
)
GO
CREATE TABLE dbo.SPAlertResponsePages (
    ResponseID int NOT NULL,
    SPPageID int NOT NULL,
    CONSTRAINT PK_SPAlertResponsePages PRIMARY KEY (ResponseID, SPPageID)
)
GO
CREATE TABLE dbo.SPAlertResponseMetrics (
    ResponseID int NOT NULL,
    Metric int NOT NULL,
    CONSTRAINT PK_SPAlertResponseMetrics PRIMARY KEY (ResponseID, Metric)
)
GO
CREATE TABLE dbo.SPAlertResponseMetricGroups (
    ResponseID int NOT NULL,
    MetricGroup int NOT NULL,
    CONSTRAINT PK_SPAlertResponseMetricGroups PRIMARY KEY (ResponseID, MetricGroup)
)
GO

-- Reports
CREATE TABLE dbo.SPCustomReport (
    ReportID int IDENTITY(1,1) NOT NULL,
    CreatedDateTime datetime NOT NULL DEFAULT (getutcdate()),
    ReportName nvarchar(256) NOT NULL DEFAULT (N''),
    CONSTRAINT PK_SPCustomReport PRIMARY KEY (ReportID)
)
GO
CREATE TABLE dbo.SPCustomReportMetric (
    ReportID int NOT NULL,
    Metric int NOT NULL,
    [Order] int NOT NULL DEFAULT (0),
    CONSTRAINT PK_SPCustomReportMetric PRIMARY KEY (ReportID, Metric)
)
GO
CREATE TABLE dbo.SPBuiltinReport (
    ReportID int IDENTITY(1,1) NOT NULL,
    CreatedDateTime datetime NOT NULL DEFAULT (getutcdate()),
    ReportName nvarchar(256) NOT NULL DEFAULT (N''),
    CONSTRAINT PK_SPBuiltinReport PRIMARY KEY (ReportID)
)
GO
CREATE TABLE dbo.SPBuiltinReportMetric (
    ReportID int NOT NULL,
    Metric int NOT NULL,
    [Order] int NOT NULL DEFAULT (0),
    CONSTRAINT PK_SPBuiltinReportMetric PRIMARY KEY (ReportID, Metric)
)
GO
CREATE TABLE dbo.SPReportInterval (
    Value int NOT NULL,
    Label nvarchar(128) NOT NULL DEFAULT (N''),
    CONSTRAINT PK_SPReportInterval PRIMARY KEY (Value)
)
GO
CREATE TABLE dbo.SPReportPeriod (
    Value int NOT NULL,
    Label nvarchar(128) NOT NULL DEFAULT (N''),
    CONSTRAINT PK_SPReportPeriod PRIMARY KEY (Value)
)
GO
CREATE TABLE dbo.SPReportPeriodInterval (
    ReportNumber int NOT NULL,
    PeriodValue int NOT NULL,
    IntervalValue int NOT NULL,
    CONSTRAINT PK_SPReportPeriodInterval PRIMARY KEY (ReportNumber, PeriodValue, IntervalValue)
)
GO

-- Indexes for the lookups the procedures make most
CREATE INDEX IX_SPMonitoredServer_Farm ON dbo.SPMonitoredServer (SPFarmID, ServerName)
GO
CREATE INDEX IX_SPWebApplication_Farm ON dbo.SPWebApplication (SPFarmID)
GO
CREATE INDEX IX_SPSiteCollection_WebApp ON dbo.SPSiteCollection (WebAppID, SiteCollectionGUID)
GO
CREATE INDEX IX_SPSite_SiteCollection ON dbo.SPSite (SCID)
GO
CREATE INDEX IX_SPList_Site ON dbo.SPList (SPSiteID)
GO
CREATE INDEX IX_SPMonitoredPage_Site ON dbo.SPMonitoredPage (SPSiteID)
GO
CREATE INDEX IX_SPPageDetailStats_ServerPage ON dbo.SPPageDetailStats (SPServerID, SPMonitoredPageID, UTCCollectionDateTime)
GO
CREATE INDEX IX_SPPageDetailWebControl_Stats ON dbo.SPPageDetailWebControl (SPDetailStatsID)
GO
CREATE INDEX IX_SPPageDetailWebPart_Stats ON dbo.SPPageDetailWebPart (SPDetailStatsID)
GO
CREATE INDEX IX_SPPageDetailHTMLControl_Stats ON dbo.SPPageDetailHTMLControl (SPDetailStatsID)
GO
CREATE INDEX IX_SPOSWMIStats_Time ON dbo.SPOSWMIStats (UTCCollectionDateTime)
GO
CREATE INDEX IX_SPAlert_Key ON dbo.SPAlert (SPServerID, Metric, SPMonitoredPageID, Active)
GO
CREATE INDEX IX_SPAlert_Time ON dbo.SPAlert (UTCOccurrenceDateTime)
GO
CREATE INDEX IX_SPGroomingLog_Run ON dbo.SPGroomingLog (RunID)
GO
