using System;
using System.Collections.Generic;
using BBS.TracerX;
using Melretro.SharePoint.DiagnosticManager.CoreServices.SharePoint;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Objects;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers;

namespace Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Jobs
{
	/// <summary>
	/// Job that records the plain response time of one monitored page on each eligible server and
	/// raises or clears the page's responsiveness and load-time alerts.
	/// </summary>
	public class GatherOnePageLoadTime
		: JobParent
	{
		static Logger logX = Logger.GetLogger("Melretro.SharePoint.DiagnosticManager.CoreServices");

		List<SPMonitoredServer> _servers;
		SPMonitoredPage _page;

		public GatherOnePageLoadTime(int SPFarmID, List<SPMonitoredServer> servers, SPMonitoredPage page)
			: base(SPFarmID)
		{
			_JobName = JobName();
			_servers = servers;
			_page = page;
		}

		public static string JobName()
		{
			return "Gather One Page Load Time";
		}

		public override void SubJobPerform()
		{
			// We have servers, and the monitored page, so lets ping this bird!
			using (logX.InfoCall())
			{
				try
				{
					// When only the URL server is used, or not every WFE is monitored, the server
					// list is reloaded from the repository for this page so results match the
					// page's configuration.
					if (_page.OnlyUseURLServer || !_page.MonitorAllWFEs)
					{
						// We will want to reload the server list from the database to make sure the results will be valid for the page we are collecting
						_servers = RepositoryHelper.GetSPMonitoredServers_activeForPage(_page.SPMonitoredPageID);
					}

					// Lets see how long it takes across all servers in the farm (1 ull)
					DateTime UTCCollectionDateTime = DateTime.UtcNow;

					// Do we want to log all page times to each server, or aggregate across the farm??
					foreach (SPMonitoredServer server in _servers)
					{
						if (ServiceEngine.Instance.aborting) { break; }
						if (!server.Active)
						{
							logX.DebugFormat("Server {0} is inactive, skipping page load time", server.ServerName);
							continue;
						}
						if (!server.HasActiveLicense)
						{
							logX.DebugFormat("Server {0} does not have an active license, skipping page load time", server.ServerName);
							continue;
						}
						if (!server.UsedAsWFEHost && !server.UsedAsURL)
						{
							logX.DebugFormat("Server {0} is not WFE or URL-only server, skipping page load time", server.ServerName);
							continue;
						}
						// When all WFEs are monitored directly, the URL-only server is skipped so
						// the farm address is not counted as one more server.
						if (!_page.OnlyUseURLServer && _page.MonitorAllWFEs && server.UsedAsURL)
						{
							logX.DebugFormat("Server {0} is used as URL and only monitor all WFEs is set, skipping page load time", server.ServerName);
							continue;
						}
						{
							// So, an aggregate version would simply use the Farm's URL (maybe with load balancer)
							// where a quad-server (or more) farm that (perhaps) hides behind a slow VPN would want to monitor
							// its history locally to help pinpoint problems between the farm and its remote host.

							UriBuilder serverURI = new UriBuilder(_page.PageURL);
							if (!_page.OnlyUseURLServer)
							{
								serverURI.Host = server.ServerName;
							}

							SPPageStatistic input = new SPPageStatistic();
							input.SPMonitoredPageID = _page.SPMonitoredPageID;
							input.SPServerID = server.SPServerID;
							input.UTCCollectionDateTime = UTCCollectionDateTime;
							try
							{
								bool isSharePointSite;
								// The out flag only tells whether the page is a SharePoint page, so
								// PageLoadSucceeded on input is set only by the catch block.
								input.LoadTime = (int) WebsiteHelper.GetUrlResponseTime(serverURI.Uri.ToString(), _webAuthentication, out isSharePointSite);
							}
							catch (Exception ex)
							{
								input.errorMessage = String.Format("Error loading web page at {1} from server {2}\n\nError: {3}",
								                                   _page.SPMonitoredPageID, _page.PageURL, server.ServerName, ex.Message);
								logX.ErrorFormat(input.errorMessage);
								input.LoadTime = 0;
								input.PageLoadSucceeded = false;
							}
							try
							{
								RepositoryHelper.InsertPageStats01(input);
							}
							catch (Exception ex)
							{
								logX.ErrorFormat("Error saving page ({0}) load time on Server ({1}) to db:\n{2}\n{3}", _page.PageURL, server.ServerName,
								                 ex.Message, ex.StackTrace);
							}
							// Analysis doesn't depend on the transaction that inserted the stats.
							AnalyzeForAlerts(server, _page, input);
						}
					}
				}
				catch (Exception ex)
				{
					logX.ErrorFormat("Error caught analyzing page: " + ex.Message);
				}
			}
		}

		public void AnalyzeForAlerts(SPMonitoredServer server, SPMonitoredPage page, SPPageStatistic pageStats)
		{
			using (logX.DebugCall())
			{
				page.alertServer = server;

				if (!pageStats.PageLoadSucceeded)
				{
					// We don't want to raise "additional" alerts for OK - only Warning or Critical, so if any of these are already critical,
					// we force the alerts on to make sure we don't show up as OK on the dashboard.
					page.Active = true;
					page.DoComponentLoadTime = false;
					// When the page is down, both load-time alert kinds are turned off, because
					// only responsiveness is checked below.
					page.DoLoadTime = false;
					page.CreateDisabledAlerts("the page is not responding at the moment.", false);
				}

				SPAlert.CheckPageMetric((int) CoreGlobals.PerformanceMetricNames.PageResponsiveness, !pageStats.PageLoadSucceeded,
				                        pageStats.errorMessage, server, page, true);
				// The load-time check is skipped after a failure, since LoadTime is 0 then.
				if (!pageStats.PageLoadSucceeded)
				{
					return;
				}

				SPAlert.CheckPageMetric((int) CoreGlobals.PerformanceMetricNames.PageLoadTime, (float) pageStats.LoadTime,
				                        server, page, true);
			}
		}
	}
}
