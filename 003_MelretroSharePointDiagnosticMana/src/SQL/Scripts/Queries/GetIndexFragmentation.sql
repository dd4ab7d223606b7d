-- Run in a monitored database: the fragmentation of its indexes in percent, averaged over their
-- pages, as one float in the first column (NULL when the database has no index worth counting).
SELECT CAST(SUM(avg_fragmentation_in_percent * page_count) / NULLIF(SUM(page_count), 0) AS float) AS Fragmentation
FROM sys.dm_db_index_physical_stats(DB_ID(), NULL, NULL, NULL, 'LIMITED')
WHERE index_id > 0 AND alloc_unit_type_desc = 'IN_ROW_DATA' AND page_count >= 8
