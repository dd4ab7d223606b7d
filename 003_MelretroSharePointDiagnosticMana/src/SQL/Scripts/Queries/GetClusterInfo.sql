-- Run against a monitored SQL Server instance: whether it is clustered, the physical node that
-- hosts it now, its (virtual) machine name, and the name of the computer asking.
SELECT CAST(ISNULL(SERVERPROPERTY('IsClustered'), 0) AS int) AS IsClustered,
       CAST(ISNULL(SERVERPROPERTY('ComputerNamePhysicalNetBIOS'), SERVERPROPERTY('MachineName')) AS nvarchar(256)) AS PhysicalName,
       CAST(SERVERPROPERTY('MachineName') AS nvarchar(256)) AS MachineName,
       CAST(HOST_NAME() AS nvarchar(256)) AS ClientComputer
