-- Run against a monitored SQL Server instance: the share of page reads its buffer cache served,
-- in percent.
SELECT CAST(r.cntr_value AS float) * 100.0 / NULLIF(b.cntr_value, 0) AS BufferCacheHitRatio
FROM sys.dm_os_performance_counters r
JOIN sys.dm_os_performance_counters b ON b.object_name = r.object_name AND b.counter_name = 'Buffer cache hit ratio base'
WHERE r.object_name LIKE '%Buffer Manager%' AND r.counter_name = 'Buffer cache hit ratio'
