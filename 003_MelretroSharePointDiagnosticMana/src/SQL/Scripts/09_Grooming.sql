-- Procedures: grooming. Each deletes what is older than the time it is given and, with NOCOUNT
-- off, reports the rows it deleted (RunStandardInsert returns that count to the grooming job).

CREATE PROCEDURE dbo.p_GroomSPOSStatistics
    @UTCCollectionDateTime datetime
AS
DELETE FROM dbo.SPOSWMIStats WHERE UTCCollectionDateTime < @UTCCollectionDateTime
DELETE FROM dbo.SPOSWMIService WHERE UTCCollectionDateTime < @UTCCollectionDateTime
DELETE FROM dbo.SPOSStatistics WHERE UTCCollectionDateTime < @UTCCollectionDateTime
GO

CREATE PROCEDURE dbo.p_GroomSPIISStatistics
    @UTCCollectionDateTime datetime
AS
DELETE FROM dbo.SPIISStatistics WHERE UTCCollectionDateTime < @UTCCollectionDateTime
GO

CREATE PROCEDURE dbo.p_GroomSPPageStatistics
    @UTCCollectionDateTime datetime
AS
DELETE FROM dbo.SPPageStatistics WHERE UTCCollectionDateTime < @UTCCollectionDateTime
GO

CREATE PROCEDURE dbo.p_GroomSPPageDetailStats
    @UTCCollectionDateTime datetime
AS
DELETE FROM dbo.SPPageDetailWebControl
WHERE SPDetailStatsID IN (SELECT SPDetailStatsID FROM dbo.SPPageDetailStats WHERE UTCCollectionDateTime < @UTCCollectionDateTime)
DELETE FROM dbo.SPPageDetailWebPart
WHERE SPDetailStatsID IN (SELECT SPDetailStatsID FROM dbo.SPPageDetailStats WHERE UTCCollectionDateTime < @UTCCollectionDateTime)
DELETE FROM dbo.SPPageDetailHTMLControl
WHERE SPDetailStatsID IN (SELECT SPDetailStatsID FROM dbo.SPPageDetailStats WHERE UTCCollectionDateTime < @UTCCollectionDateTime)
DELETE FROM dbo.SPPageDetailStats WHERE UTCCollectionDateTime < @UTCCollectionDateTime
GO

-- Alerts that are no longer active.
CREATE PROCEDURE dbo.p_GroomSPAlerts
    @UTCOccurrenceDateTime datetime
AS
DELETE FROM dbo.SPAlert WHERE UTCOccurrenceDateTime < @UTCOccurrenceDateTime AND Active = 0
GO

CREATE PROCEDURE dbo.p_GroomSPFarmStats
    @UTCCollectionDateTime datetime
AS
DELETE FROM dbo.SPFarmStats WHERE UTCCollectionDateTime < @UTCCollectionDateTime
GO

CREATE PROCEDURE dbo.p_GroomSPWebAppStats
    @UTCCollectionDateTime datetime
AS
DELETE FROM dbo.SPWebAppStats WHERE UTCCollectionDateTime < @UTCCollectionDateTime
GO

-- Content databases: their statistics, and the rows of those no longer in use.
CREATE PROCEDURE dbo.p_GroomSPWebAppCDBStats
    @UTCCollectionDateTime datetime
AS
DELETE FROM dbo.SPWebAppCDBStats WHERE UTCCollectionDateTime < @UTCCollectionDateTime
DELETE FROM dbo.SPWebAppContentDB WHERE EndDate < @UTCCollectionDateTime
GO

CREATE PROCEDURE dbo.p_GroomSPSiteCollectionStats
    @UTCCollectionDateTime datetime
AS
DELETE FROM dbo.SPSiteCollectionStats WHERE UTCCollectionDateTime < @UTCCollectionDateTime
GO

CREATE PROCEDURE dbo.p_GroomSPSiteStats
    @UTCCollectionDateTime datetime
AS
DELETE FROM dbo.SPSiteStatistics WHERE UTCCollectionDateTime < @UTCCollectionDateTime
GO

CREATE PROCEDURE dbo.p_GroomSPSQLInstance
    @UTCCollectionDateTime datetime
AS
DELETE FROM dbo.SPSQLDatabaseFile WHERE UTCCollectionDateTime < @UTCCollectionDateTime
DELETE FROM dbo.SPSQLInstanceDB WHERE UTCCollectionDateTime < @UTCCollectionDateTime
DELETE FROM dbo.SPSQLInstance WHERE UTCCollectionDateTime < @UTCCollectionDateTime
GO

-- Content deleted in SharePoint before the given time, with what hangs on it.
CREATE PROCEDURE dbo.p_GroomSPWebApplications
    @DeletedWhen datetime
AS
DELETE FROM dbo.SPWebAppStats WHERE WebAppID IN (SELECT WebAppID FROM dbo.SPWebApplication WHERE IsDeleted = 1 AND DeletedWhen < @DeletedWhen)
DELETE FROM dbo.SPWebAppCDBStats WHERE WebAppID IN (SELECT WebAppID FROM dbo.SPWebApplication WHERE IsDeleted = 1 AND DeletedWhen < @DeletedWhen)
DELETE FROM dbo.SPWebAppContentDB WHERE WebAppID IN (SELECT WebAppID FROM dbo.SPWebApplication WHERE IsDeleted = 1 AND DeletedWhen < @DeletedWhen)
DELETE FROM dbo.SPWebApplication WHERE IsDeleted = 1 AND DeletedWhen < @DeletedWhen
GO

CREATE PROCEDURE dbo.p_GroomSPSiteCollection
    @DeletedWhen datetime
AS
DELETE FROM dbo.SPSiteCollectionStats WHERE SCID IN (SELECT SCID FROM dbo.SPSiteCollection WHERE IsDeleted = 1 AND DeletedWhen < @DeletedWhen)
DELETE FROM dbo.SPSiteCollection WHERE IsDeleted = 1 AND DeletedWhen < @DeletedWhen
GO

CREATE PROCEDURE dbo.p_GroomSPSites
    @DeletedWhen datetime
AS
DELETE FROM dbo.SPSiteStatistics WHERE SPSiteID IN (SELECT SPSiteID FROM dbo.SPSite WHERE IsDeleted = 1 AND DeletedWhen < @DeletedWhen)
DELETE FROM dbo.SPSite WHERE IsDeleted = 1 AND DeletedWhen < @DeletedWhen
GO

CREATE PROCEDURE dbo.p_GroomSPList
    @DeletedWhen datetime
AS
DELETE FROM dbo.SPListDocumentProfile WHERE SPListID IN (SELECT SPListID FROM dbo.SPList WHERE IsDeleted = 1 AND DeletedWhen < @DeletedWhen)
DELETE FROM dbo.SPList WHERE IsDeleted = 1 AND DeletedWhen < @DeletedWhen
GO
