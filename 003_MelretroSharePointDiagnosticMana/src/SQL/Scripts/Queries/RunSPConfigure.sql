-- Run against a monitored SQL Server instance: its server options, one row each; the dynamic SQL
-- metrics pick theirs by configuration_id and read value_in_use.
SELECT configuration_id, name, CAST(value AS bigint) AS value, CAST(value_in_use AS bigint) AS value_in_use
FROM sys.configurations
