/*
 * Exposes the service's monitoring configuration and metric settings to remote callers: monitor
 * configs, metric metadata and messages, thresholds, metric groups and info, metric statistics,
 * and an on-demand database grooming job. Most public methods follow one pattern: check server
 * state and caller access, impersonate the service identity, make the repository call, and log and
 * rethrow any exception. Writes to metric metadata, messages and thresholds can also change alert
 * state: when a metric or threshold goes from disabled to enabled, GenerateOKAlerts returns its
 * matching non-OK alerts to OK. After those writes, MetricCache.Instance.Reload runs once so the
 * cached settings match the stored ones.
 */
using System;
using System.Collections.Generic;
using Melretro.SharePoint.DiagnosticManager.CoreServices;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Objects;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Jobs;
using BBS.TracerX;

namespace Melretro.SharePoint.DiagnosticManager.CoreServices.Service {
	public partial class ServiceEngineRemoteControl2 : MarshalByRefObject { 

		/// <summary>
		/// Runs the grooming job on the calling thread by calling Perform directly, so the remote
		/// call returns only when Perform returns or throws.
		/// </summary>
		public void RunJob_GroomDatabase() {
			using (logX.DebugCall()) {
				// Runs before impersonation starts, so the state and access checks apply to the
				// caller's own context.
				CheckServerStateAndUserAccess();
				// The using block ends impersonation on every exit path. The catch below is inside
				// it, so the error is logged while the service identity is still in effect.
				using (Helpers.Impersonate implStub = new Helpers.Impersonate(ServiceEngine.Instance.serviceIdentity)) {
					try {
						Jobs.GroomDatabase job = new Jobs.GroomDatabase(0);
						job.Perform();
					}
					catch (System.Exception error) {
						logX.Error(@"Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl.RunJob_GroomDatabase", error);
						// A bare throw rethrows the original exception with its stack trace, so
						// the remote caller sees the same failure that was logged.
						throw;
					}
				}
			}
		}

		/// <summary>
		/// Returns the repository's monitor configuration list for the given farm ID unchanged.
		/// </summary>
		public List<Objects.SPMonitorConfig> GetSPMonitorConfig(int SPFarmID) {
			using (logX.DebugCall()) {
				CheckServerStateAndUserAccess();
				using (Helpers.Impersonate implStub = new Helpers.Impersonate(ServiceEngine.Instance.serviceIdentity)) {
					try {
						return Helpers.RepositoryHelper.GetSPMonitorConfig(SPFarmID);
					}
					catch (System.Exception error) {
						logX.Error(@"Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl.GetSPMonitorConfig", error);
						throw;
					}
				}
			}
		}

		/// <summary>
		/// Saves one monitor configuration record through the repository's add call, after checking
		/// that it carries a farm ID.
		/// </summary>
		public void UpdateSPMonitorConfig(SPMonitorConfig config) {
			using (logX.DebugCall()) {
				CheckServerStateAndUserAccess();
				using (Helpers.Impersonate implStub = new Helpers.Impersonate(ServiceEngine.Instance.serviceIdentity)) {
					try {
						// A farm ID of 0 is rejected before anything is written. For example, a
						// record for job "Groom" with SPFarmID 0 throws "Configuration record for
						// job Groom is missing Farm ID.", which the catch below logs and rethrows.
						if (config.SPFarmID == 0) {
							throw new Exception("Configuration record for job " + config.JobName + " is missing Farm ID.");
						}
						
						Helpers.RepositoryHelper.AddSPMonitorConfig(config);
					}
					catch (System.Exception error) {
						logX.Error(@"Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl.UpdateSPMonitorConfig", error);
						throw;
					}
				}
			}
		}

		/// <summary>
		/// Returns every metric metadata record from the repository, with no filtering.
		/// </summary>
		public List<SPMetricMetaData> GetSPMetricMetaData() {
			using (logX.DebugCall()) {
				CheckServerStateAndUserAccess();
				using (Helpers.Impersonate implStub = new Helpers.Impersonate(ServiceEngine.Instance.serviceIdentity)) {
					try {
						return Helpers.RepositoryHelper.GetSPMetricMetaData();
					}
					catch (System.Exception error) {
						logX.Error(@"Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl.GetSPMetricMetaData", error);
						throw;
					}
				}
			}
		}

		/// <summary>
		/// Saves one metadata record and touches no thresholds or alerts.
		/// </summary>
		public void UpdateSPMetricMetaData(SPMetricMetaData mmd) {
			using (logX.DebugCall()) {
				CheckServerStateAndUserAccess();
				using (Helpers.Impersonate implStub = new Helpers.Impersonate(ServiceEngine.Instance.serviceIdentity)) {
					try {
						Helpers.RepositoryHelper.AddSPMetricMetaData(mmd);
					}
					catch (System.Exception error) {
						logX.Error(@"Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl.UpdateSPMetricMetaData", error);
						throw;
					}
				}
			}
		}

		/// <summary>
		/// Saves each record with its own repository call, in list order. An exception stops the
		/// loop at that record and is logged and rethrown.
		/// </summary>
		public void UpdateSPMetricMetaData(List<SPMetricMetaData> records) {
			using (logX.DebugCall()) {
				CheckServerStateAndUserAccess();
				using (Helpers.Impersonate implStub = new Helpers.Impersonate(ServiceEngine.Instance.serviceIdentity)) {
					try {
						foreach (var record in records) {
							Helpers.RepositoryHelper.AddSPMetricMetaData(record);
						}
					}
					catch (System.Exception error) {
						logX.Error(@"Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl.UpdateSPMetricMetaData", error);
						throw;
					}
				}
			}
		}

		/// <summary>
		/// For each record, builds a threshold from the record's defaults and writes it to the
		/// scope that fits the metric. Server metrics use the server flag and list, page metrics
		/// use the page flag and list, and content-summary metrics use the farm flag and list. In
		/// each scope the "all" flag takes precedence over its ID list. If the flag is false and
		/// the list is null, no thresholds are written for that scope, but the metadata is still
		/// saved.
		/// </summary>
		public void UpdateSPMetricMetaData(List<SPMetricMetaData> records, bool updateAllServers, List<int> serverIDsToUpdate, bool updateAllPages, List<int> pageIDsToUpdate, bool updateAllFarms, List<int> farmIDsToUpdate) {
			using (logX.DebugCall()) {
				CheckServerStateAndUserAccess();
				using (Helpers.Impersonate implStub = new Helpers.Impersonate(ServiceEngine.Instance.serviceIdentity)) {
					try {
                                            foreach (var record in records) {
                                                // The stored record is read before this iteration
                                                // saves the new one at the end of the loop body.
                                                // That ordering lets the enabled-default comparison
                                                // below see the previous value instead of the value
                                                // being written.
                                                SPMetricMetaData oldRecord = RepositoryHelper.GetSPMetricMetaData_byMetric(record.Metric);

                                                // One template threshold is reused for every target
                                                // of this record: server and page IDs start at 0,
                                                // and the loops below overwrite only the ID for
                                                // their own scope.
                                                SPMetricThreshold m = new SPMetricThreshold();
                                                m.Metric = record.Metric;
                                                m.SPServerID = 0;
                                                m.SPMonitoredPageID = 0;
                                                m.Enabled = record.AlertEnabledDefault;
                                                m.CriticalThreshold = record.DefaultCriticalValue;
                                                m.WarningThreshold = record.DefaultWarningValue;
                                                m.WarningEnabled = record.WarningEnabled;
                                                m.CriticalEnabled = record.CriticalEnabled;
                                                m.ThresholdIsUpperLimit = record.ThresholdIsUpperLimit;
                                                m.DelayMinutes = record.DelayMinutes;
                                                SPAlertFilter filter = null;

                                                // A filter is built only when the default alert
                                                // switch turns on. Old false and new true creates
                                                // it; true to true, or any change to false, leaves
                                                // it null, and then no alerts are touched.
                                                if (oldRecord.AlertEnabledDefault == false && record.AlertEnabledDefault == true) {
                                                    filter = new SPAlertFilter();
                                                    filter.Metric = record.Metric;
                                                }
                                                // Page metrics are tested before content-summary
                                                // metrics. A metric that is neither goes to the
                                                // server branch, and a metric that is both is
                                                // handled as a page metric.
                                                if (!MetricCache.IsPageMetric(record.Metric) && !MetricCache.IsContentSummaryMetric(record.Metric)) {
                                                    if (updateAllServers) {
                                                        // On the all-servers path the filter carries only
                                                        // the metric, so the alert reset is not narrowed to
                                                        // a server.
                                                        RepositoryHelper.UpdateSPMetricThreshold_AllServersForMetric(m);

                                                        if (filter != null) {
                                                            GenerateOKAlerts(filter);
                                                        }
                                                    }
                                                    else if (serverIDsToUpdate != null) {
                                                        // The same threshold object is written once per
                                                        // server with only SPServerID changed. For IDs {3,
                                                        // 7}, two thresholds are saved for servers 3 and 7,
                                                        // both with page ID 0. The filter is narrowed to the
                                                        // same server before each alert reset.
                                                        foreach (int serverID in serverIDsToUpdate) {
                                                            m.SPServerID = serverID;
                                                            RepositoryHelper.AddSPMetricThreshold(m);

                                                            if (filter != null) {
                                                                filter.SPServerID = serverID;
                                                                GenerateOKAlerts(filter);
                                                            }
                                                        }
                                                    }
                                                }
                                                else if (MetricCache.IsPageMetric(record.Metric)) {
                                                    if (updateAllPages) {
                                                        RepositoryHelper.UpdateSPMetricThreshold_AllPagesForMetric(m);

                                                        if (filter != null) {
                                                            GenerateOKAlerts(filter);
                                                        }
                                                    }
                                                    else if (pageIDsToUpdate != null) {
                                                        // Page IDs are applied the same way; SPServerID
                                                        // stays 0 on every page threshold written here.
                                                        foreach (int pageID in pageIDsToUpdate) {
                                                            m.SPMonitoredPageID = pageID;
                                                            RepositoryHelper.AddSPMetricThreshold(m);

                                                            if (filter != null) {
                                                                filter.SPMonitoredPageID = pageID;
                                                                GenerateOKAlerts(filter);
                                                            }
                                                        }
                                                    }
                                                }
                                                else if (MetricCache.IsContentSummaryMetric(record.Metric)) {
                                                    if (updateAllFarms) {
                                                        RepositoryHelper.UpdateSPMetricThreshold_AllFarmsForMetric(m);

                                                        if (filter != null) {
                                                            GenerateOKAlerts(filter);
                                                        }
                                                    }
                                                    else if (farmIDsToUpdate != null) {
                                                        foreach (int farmID in farmIDsToUpdate) {
                                                            // Only SPFarmID is set per farm. Server and page IDs
                                                            // keep their initial 0.
                                                            m.SPFarmID = farmID;
                                                            RepositoryHelper.AddSPMetricThreshold(m);

                                                            if (filter != null) {
                                                                filter.SPFarmID = farmID;
                                                                GenerateOKAlerts(filter);
                                                            }
                                                        }
                                                    }
                                                }


                                                // The metadata is saved only after its thresholds
                                                // and alert resets. An exception earlier in this
                                                // iteration therefore leaves this record's metadata
                                                // unsaved.
                                                RepositoryHelper.AddSPMetricMetaData(record);
                                            }

                                            // Reloaded once after the whole list, not after each
                                            // record, and only when no exception was thrown.
                                            MetricCache.Instance.Reload();
					}
					catch (System.Exception error) {
						logX.Error(@"Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl.UpdateSPMetricMetaData", error);
						throw;
					}
				}
			}
		}

		/// <summary>
		/// Fetches the current alerts that match the filter. Every alert whose severity is not OK
		/// is marked inactive, set to OK, and saved through the return-to-OK call; alerts already
		/// at OK are left alone. It does no access check or impersonation of its own, and both
		/// callers invoke it inside their impersonation block.
		/// </summary>
		protected void GenerateOKAlerts(SPAlertFilter filter) {
			List<SPAlert> alerts = RepositoryHelper.GetCurrentSPAlerts_byFilter(filter); 
			foreach (SPAlert a in alerts) {
				if ((a.Severity != CoreGlobals.MonitoredStateFlags.OK)) {
					a.Active = false;
					a.Severity = CoreGlobals.MonitoredStateFlags.OK;
					RepositoryHelper.AddSPAlert_returnToOK(a);
				}
			}
		}

		/// <summary>
		/// Returns the message records stored for one metric ID.
		/// </summary>
		public List<SPMetricMetaDataMessage> GetSPMetricMetaDataMessages(int Metric) {
			using (logX.DebugCall()) {
				CheckServerStateAndUserAccess();
				using (Helpers.Impersonate implStub = new Helpers.Impersonate(ServiceEngine.Instance.serviceIdentity)) {
					try {
						return Helpers.RepositoryHelper.GetSPMetricMetaDataMessages_byMetric(Metric);
					}
					catch (System.Exception error) {
						logX.Error(@"Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl.GetSPMetricMetaDataMessages", error);
						throw;
					}
				}
			}
		}

		/// <summary>
		/// Saves the message and then reloads the metric cache, so cached messages include the
		/// change. A failed save skips the reload.
		/// </summary>
		public void UpdateSPMetricMetaDataMessage(SPMetricMetaDataMessage mmdm) {
			using (logX.DebugCall()) {
				CheckServerStateAndUserAccess();
				using (Helpers.Impersonate implStub = new Helpers.Impersonate(ServiceEngine.Instance.serviceIdentity)) {
					try {
						Helpers.RepositoryHelper.AddSPMetricMetaDataMessage(mmdm);
                                            MetricCache.Instance.Reload();
					}
					catch (System.Exception error) {
						logX.Error(@"Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl.UpdateSPMetricMetaDataMessage", error);
						throw;
					}
				}
			}
		}

		/// <summary>
		/// Uses the same repository call and cache reload as UpdateSPMetricMetaDataMessage.
		/// </summary>
		public void AddSPMetricMetaDataMessage(SPMetricMetaDataMessage mmdm) {
			using (logX.DebugCall()) {
				CheckServerStateAndUserAccess();
				using (Helpers.Impersonate implStub = new Helpers.Impersonate(ServiceEngine.Instance.serviceIdentity)) {
					try {
						Helpers.RepositoryHelper.AddSPMetricMetaDataMessage(mmdm);
						MetricCache.Instance.Reload();
					}
					catch (System.Exception error) {
						logX.Error(@"Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl.AddSPMetricMetaDataMessage", error);
						throw;
					}
				}
			}
		}

		/// <summary>
		/// Returns the thresholds stored for one server ID.
		/// </summary>
		public List<SPMetricThreshold> GetSPMetricThreshold(int SPServerID) {
			using (logX.DebugCall()) {
				CheckServerStateAndUserAccess();
				using (Helpers.Impersonate implStub = new Helpers.Impersonate(ServiceEngine.Instance.serviceIdentity)) {
					try {
						return Helpers.RepositoryHelper.GetSPMetricThreshold_byServer(SPServerID);
					}
					catch (System.Exception error) {
						logX.Error(@"Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl.GetSPMetricThreshold", error);
						throw;
					}
				}
			}
		}

		/// <summary>
		/// Returns the thresholds stored for one monitored page ID.
		/// </summary>
		public List<SPMetricThreshold> GetSPMetricThresholdForPage(int SPMonitoredPageID) {
			using (logX.DebugCall()) {
				CheckServerStateAndUserAccess();
				using (Helpers.Impersonate implStub = new Helpers.Impersonate(ServiceEngine.Instance.serviceIdentity)) {
					try {
						return Helpers.RepositoryHelper.GetSPMetricThreshold_byPage(SPMonitoredPageID);
					}
					catch (System.Exception error) {
						logX.Error(@"Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl.GetSPMetricThresholdForPage", error);
						throw;
					}
				}
			}
		}

		/// <summary>
		/// Returns the thresholds stored for one farm ID.
		/// </summary>
		public List<SPMetricThreshold> GetSPMetricThresholdForFarm(int SPFarmID) {
			using (logX.DebugCall()) {
				CheckServerStateAndUserAccess();
				using (Helpers.Impersonate implStub = new Helpers.Impersonate(ServiceEngine.Instance.serviceIdentity)) {
					try {
						return Helpers.RepositoryHelper.GetSPMetricThreshold_byFarm(SPFarmID);
					}
					catch (System.Exception error) {
						logX.Error(@"Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl.GetSPMetricThresholdForFarm", error);
						throw;
					}
				}
			}
		}

		/// <summary>
		/// Saves a single threshold without comparing it to the stored one, so no alerts are reset
		/// here. It then reloads the metric cache.
		/// </summary>
		public void UpdateSPMetricThreshold(SPMetricThreshold metric) {
			using (logX.DebugCall()) {
				CheckServerStateAndUserAccess();
				using (Helpers.Impersonate implStub = new Helpers.Impersonate(ServiceEngine.Instance.serviceIdentity)) {
					try {
						Helpers.RepositoryHelper.AddSPMetricThreshold(metric);
						MetricCache.Instance.Reload();
					}
					catch (System.Exception error) {
						logX.Error(@"Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl.UpdateSPMetricThreshold", error);
						throw;
					}
				}
			}
		}

		/// <summary>
		/// Each incoming threshold is matched to its stored version by the four-part key of server,
		/// metric, page and farm. That same key narrows the alert filter, so only alerts for that
		/// exact combination are returned to OK when the threshold goes from disabled to enabled.
		/// </summary>
		public void UpdateSPMetricThreshold(List<SPMetricThreshold> records) {
			using (logX.DebugCall()) {
				CheckServerStateAndUserAccess();
				using (Helpers.Impersonate implStub = new Helpers.Impersonate(ServiceEngine.Instance.serviceIdentity)) {
					try {
						foreach (var record in records) {
							SPMetricThreshold oldRecord = RepositoryHelper.GetSPMetricThreshold_byPK(record.SPServerID, record.Metric, record.SPMonitoredPageID, record.SPFarmID);

                                                    if (oldRecord.Enabled == false && record.Enabled == true) {
                                                        SPAlertFilter filter = new SPAlertFilter();
                                                        filter.Metric = record.Metric;
                                                        filter.SPServerID = record.SPServerID;
                                                        filter.SPFarmID = record.SPFarmID;
                                                        filter.SPMonitoredPageID = record.SPMonitoredPageID;

                                                        GenerateOKAlerts(filter);
                                                    }

                                                    // The threshold is saved after the alert reset. If
                                                    // the reset throws, this record and the ones after
                                                    // it are not saved, and the cache is not reloaded.
                                                    RepositoryHelper.AddSPMetricThreshold(record);
                                                }
                                                MetricCache.Instance.Reload();
					}
					catch (System.Exception error) {
						logX.Error(@"Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl.UpdateSPMetricThreshold", error);
						throw;
					}
				}
			}
		}

		/// <summary>
		/// Returns every metric info record from the repository.
		/// </summary>
		public List<SPMetricInfo> GetSPMetricInfo() {
			using (logX.DebugCall()) {
				CheckServerStateAndUserAccess();
				using (Helpers.Impersonate implStub = new Helpers.Impersonate(ServiceEngine.Instance.serviceIdentity)) {
					try {
						return Helpers.RepositoryHelper.GetSPMetricInfo();
					}
					catch (System.Exception error) {
						logX.Error(@"Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl.GetSPMetricInfo", error);
						throw;
					}
				}
			}
		}

		/// <summary>
		/// Returns every metric group from the repository.
		/// </summary>
		public List<SPMetricGroup> GetSPMetricGroup() {
			using (logX.DebugCall()) {
				CheckServerStateAndUserAccess();
				using (Helpers.Impersonate implStub = new Helpers.Impersonate(ServiceEngine.Instance.serviceIdentity)) {
					try {
						return Helpers.RepositoryHelper.GetSPMetricGroup();
					}
					catch (System.Exception error) {
						logX.Error(@"Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl.GetSPMetricGroup", error);
						throw;
					}
				}
			}
		}

		public List<SPMetricInfo> GetSPMetricInfo_byGroup(int MetricGroup) {
			using (logX.DebugCall()) {
				CheckServerStateAndUserAccess();
				using (Helpers.Impersonate implStub = new Helpers.Impersonate(ServiceEngine.Instance.serviceIdentity)) {
					try {
						List<SPMetricInfo> retMetrics =  Helpers.RepositoryHelper.GetSPMetricInfo_byGroup(MetricGroup);
                                            // Sorts the returned list in place with the name
                                            // comparer before handing it to the caller.
                                            retMetrics.Sort(new SPMetricInfoComparerByName());
                                            return retMetrics;
					}
					catch (System.Exception error) {
						logX.Error(@"Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl.GetSPMetricInfo_byGroup", error);
						throw;
					}
				}
			}
		}

		/// <summary>
		/// Convenience overload: uses no instance and the current time in UTC, which selects the
		/// server-wide statistics below.
		/// </summary>
		public SPMetricStats GetSPMetricStats_byServer_Metric(int SPServerID, int Metric) {
			return GetSPMetricStats_byServer_Metric(SPServerID, Metric, null, DateTime.Now.ToUniversalTime());
		}

		public SPMetricStats GetSPMetricStats_byServer_Metric(int SPServerID, int Metric, string Instance, DateTime UTCOccurrenceDateTime) {
			using (logX.DebugCall()) {
				CheckServerStateAndUserAccess();
				using (Helpers.Impersonate implStub = new Helpers.Impersonate(ServiceEngine.Instance.serviceIdentity)) {
					try {
						// A null or empty instance selects statistics for the whole server and
						// metric. Any other value, such as "_Total", selects statistics for that
						// instance only. Both branches pass the occurrence time through unchanged.
						if (string.IsNullOrEmpty(Instance)) {
							return Helpers.RepositoryHelper.GetSPOSWMIStats_AvgMinMaxStdev_bySPServerID_Metric(SPServerID, Metric, UTCOccurrenceDateTime);
						} else {
							return Helpers.RepositoryHelper.GetSPOSWMIStats_AvgMinMaxStdev_bySPServerID_Metric_Instance(SPServerID, Metric, Instance, UTCOccurrenceDateTime);
						}
					}
					catch (System.Exception error) {
						logX.Error(@"Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl.GetSPMetricStats_byServer_Metric", error);
						throw;
					}
				}
			}
		}

		/// <summary>
		/// Convenience overload that passes the current time, converted to UTC, as the occurrence
		/// time for page statistics.
		/// </summary>
		public SPMetricStats GetSPMetricStats_byPage_Metric(int SPMonitoredPageID, int Metric) {
			return GetSPMetricStats_byPage_Metric(SPMonitoredPageID, Metric, DateTime.Now.ToUniversalTime());
		}
	}
}
