-- Run against a monitored SQL Server instance: the share of plan lookups its plan cache served,
-- in percent.
SELECT CAST(r.cntr_value AS float) * 100.0 / NULLIF(b.cntr_value, 0) AS PlanCacheHitRatio
FROM sys.dm_os_performance_counters r
JOIN sys.dm_os_performance_counters b ON b.object_name = r.object_name AND b.instance_name = r.instance_name AND b.counter_name = 'Cache Hit Ratio Base'
WHERE r.object_name LIKE '%Plan Cache%' AND r.counter_name = 'Cache Hit Ratio' AND r.instance_name = '_Total'
