-- Run against a monitored SQL Server instance: how many databases it holds.
SELECT COUNT(*) AS DBCount
FROM sys.databases
