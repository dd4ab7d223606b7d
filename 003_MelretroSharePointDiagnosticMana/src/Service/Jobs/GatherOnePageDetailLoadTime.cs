using System;
using System.Collections.Generic;
using BBS.TracerX;
using Melretro.SharePoint.DiagnosticManager.CoreServices.SharePoint;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Objects;
using System.Xml;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers;

namespace Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Jobs
{
	/// <summary>
	/// Job that loads one monitored page on each eligible server, reads the per-control timing
	/// document the page returns, saves it and raises or clears alerts per server.
	/// </summary>
	public class GatherOnePageDetailLoadTime
		: JobParent
	{
		static Logger logX = Logger.GetLogger("Melretro.SharePoint.DiagnosticManager.CoreServices");

		List<SPMonitoredServer> _servers;
		SPMonitoredPage _page;

		public GatherOnePageDetailLoadTime(int SPFarmID, List<SPMonitoredServer> servers, SPMonitoredPage page)
			: base(SPFarmID)
		{
			_JobName = JobName();
			_servers = servers;
			_page = page;
		}

		public static string JobName()
		{
			return "Gather One Page Detail Load Time";
		}

		public override void SubJobPerform()
		{
			// We have servers, and the monitored page, so lets ping this bird!
			using (logX.InfoCall())
			{
				try
				{
					// When only the URL server is used, or not every WFE is monitored, the list
					// passed to the constructor is replaced by the servers the repository marks
					// active for this page.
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
						if (server.Active && server.HasActiveLicense)
						{
							if (server.UsedAsWFEHost || server.UsedAsURL)
							{
								// So, an aggregate version would simply use the Farm's URL (maybe with load balancer)
								// where a quad-server (or more) farm that (perhaps) hides behind a slow VPN would want to monitor
								// its history locally to help pinpoint problems between the farm and its remote host.
								if (_page.OnlyUseURLServer || !_page.MonitorAllWFEs || !server.UsedAsURL)
								{
									UriBuilder serverURI = new UriBuilder(_page.PageURL);
									// With OnlyUseURLServer the request goes to the page URL as
									// written, for example through a load balancer; otherwise the
									// host is swapped so each WFE is hit directly.
									if (!_page.OnlyUseURLServer)
									{
										serverURI.Host = server.ServerName;
									}

									SPPageDetailStats input = new SPPageDetailStats();
									input.SPMonitoredPageID = _page.SPMonitoredPageID;
									input.SPServerID = server.SPServerID;
									input.ServerName = server.ServerName;
									input.UTCCollectionDateTime = UTCCollectionDateTime;
									try
									{
										XmlDocument doc = WebsiteHelper.GetDetailedPageLoadAnalysis(serverURI.Uri.ToString(),
											_webAuthentication);
										// Abort checks sit between each slow step, so a stop
										// request leaves the loop without saving a partial result.
										if (ServiceEngine.Instance.aborting) { break; }
										this.readDetailXML(input, doc);
									}
									catch (XmlException)
									{
										// Parameter {0} is passed but never used by the format
										// string, so the page ID never appears in the text.
										input.errorMessage = String.Format("Error parsing results from the web page at {1} from server {2}. This can indicate that the WebPart is not installed, or that your SharePoint page does not use a master page. We can only monitor pages that use a SharePoint master page.",
										                                   _page.SPMonitoredPageID, _page.PageURL, server.ServerName);
										logX.Warn(input.errorMessage);
										// A parse failure counts as a successful load with the web
										// part missing, so responsiveness stays OK while the
										// missing-part alert fires.
										input.PageExecutionTime = 0;
										input.WebPartMissing = true;
										input.PageLoadSucceeded = true;
										input.AssemblyVersion = "";
									}
									catch (Exception ex)
									{
										input.errorMessage = String.Format("Error loading web page at {1} from server {2}\n\nError: {3}",
										                                   _page.SPMonitoredPageID, _page.PageURL, server.ServerName, ex.Message);
										logX.Warn(input.errorMessage);
										input.PageExecutionTime = 0;
										// Only a failed request marks the load as failed, which
										// then drives the responsiveness alert.
										input.PageLoadSucceeded = false;
										input.AssemblyVersion = "";
									}
									if (ServiceEngine.Instance.aborting) { break; }

									// The alert target starts as the server polled, and is
									// replaced below only when the returned document names a
									// different known server.
									SPMonitoredServer eventServer = server;	// By default, the alarm-enabled server is the one we collected from.

									// CurrentServer is empty when the document had no such node
									// and null when parsing never got that far, so both cases skip
									// the re-target and the stats stay on the polled server.
									if (_page.OnlyUseURLServer && !String.IsNullOrEmpty(input.CurrentServer))
									{
										// We need to move this to the right server (the actual target, not the URL iself)
										// since this means we're monitoring the farm behind the URL (which could be a load balanced server)

										List<SPMonitoredServer> realTargetServer = RepositoryHelper.GetSPMonitoredServer_byName(_SPFarmID, input.CurrentServer);
										// No error is raised when the name is unknown; the stats
										// keep the polled server's ID.
										if (realTargetServer.Count > 0)
										{
											input.SPServerID = realTargetServer[0].SPServerID;
											eventServer = realTargetServer[0];	// In this circumstance, the server name was pulled from the performance document and needs to be used instead.
										} // I don't want to throw an error here, because the overall performance stat has been captured & we know what server its from.
									}
									
									try
									{
										RepositoryHelper.InsertPageDetailStats_Recursive(input);
									}
									catch (Exception ex)
									{
										logX.ErrorFormat("Error saving page {0} load time on server {1} to database\n\nError: {2}\n\nStack Trace: {3}",
										                 _page.PageURL, server.ServerName, ex.Message, ex.StackTrace);
									}
									if (ServiceEngine.Instance.aborting) { break; }
									// Analysis doesn't depend on the transaction that inserted the stats.
									try
									{
										// server belongs to the caller's list, so its name is
										// borrowed only for the alert call and restored
										// afterwards; if AnalyzeForAlerts throws, the restore is
										// skipped and the borrowed name stays on the object.
										string aor_servername = server.ServerName; // AnalyzeForAlerts might change server.  Remember so we can change it back.
										if (eventServer != server)
										{
											// The stats are recorded for the correct server.  Now we want any alerts to reference the correct server also.
											server.ServerName = eventServer.ServerName;
										}
										AnalyzeForAlerts(server, _page, input);
										if (eventServer != server)
										{
											// Change it back, so we don't mess with objects we don't own.
											server.ServerName = aor_servername;
										}
									}
									catch (Exception ex)
									{
										logX.ErrorFormat("Error caught Analyzing for Alerts: {0}", ex.Message);
									}
								}
							}
						}
					}
				}
				catch (Exception ex)
				{
					// Catches anything outside the per-server blocks, so one bad page never stops
					// the service; any remaining servers are skipped.
					logX.ErrorFormat("Error caught analyzing page: "+ex.Message);
				}
			}
		}

		/// <summary>
		/// stores the alerts generated
		/// </summary>
		/// <param name="server">Server for which we compile the data of the performance run</param>
		/// <param name="page">Page to monitor</param>
		/// <param name="pageDetailStats">Statistics of the performance collection for that page</param>
		public void AnalyzeForAlerts(SPMonitoredServer server, SPMonitoredPage page, SPPageDetailStats pageDetailStats)
		{
			using (logX.DebugCall())
			{
				// The page carries the server being alerted on; CheckPageMetric is handed the page
				// as well as the server.
				page.alertServer = server;
				SPAlert webControlSummary, webPartSummary, HTMLControlSummary;

				// Note: This object from backend V1 contains the error-analysis information.
				if (!pageDetailStats.PageLoadSucceeded || pageDetailStats.WebPartMissing ||
				    pageDetailStats.WebPartError || pageDetailStats.AAMissing)
				{
					// We don't want to raise "additional" alerts for OK - only Warning or Critical, so if any of these are already critical,
					// we force the alerts on to make sure we don't show up as OK on the dashboard.
					page.Active = true;
					page.DoComponentLoadTime = false;
					page.DoLoadTime = true; // (Not that these will get checked down below due to the error)
					page.CreateDisabledAlerts(pageDetailStats.errorMessage, false);
				}
				SPAlert.CheckPageMetric((int)CoreGlobals.PerformanceMetricNames.PageDetailResponsiveness, !pageDetailStats.PageLoadSucceeded,
				                        pageDetailStats.errorMessage, server, page, true);
				SPAlert.CheckPageMetric((int)CoreGlobals.PerformanceMetricNames.WebPartMissing, pageDetailStats.WebPartMissing,
				                        pageDetailStats.errorMessage, server, page, true);
				SPAlert.CheckPageMetric((int)CoreGlobals.PerformanceMetricNames.WebPartError, pageDetailStats.WebPartError,
				                        pageDetailStats.errorMessage, server, page, true);
				SPAlert.CheckPageMetric((int)CoreGlobals.PerformanceMetricNames.AlternateAccessMissing, pageDetailStats.AAMissing,
				                        pageDetailStats.errorMessage, server, page, true);

				// PageExecutionTime is in seconds and thresholds are in ms, so 1.25 s is checked
				// as 1250.
				SPAlert.CheckPageMetric((int)CoreGlobals.PerformanceMetricNames.PageDetailLoadTime, pageDetailStats.PageExecutionTime * 1000,
				                        server, page, true);

				// Each control group is folded into one summary alert per metric; when a group is
				// empty the summary stays null and InsertSummary does nothing.
				webControlSummary = null;
				foreach (SPPageDetailWebControl control in pageDetailStats.webControls)
				{
					// Returning here skips the summary inserts for this and any later groups.
					if (ServiceEngine.Instance.aborting) { return; }
					webControlSummary = SummarizeControls(control, (int) CoreGlobals.PerformanceMetricNames.PageDetailWebControlLoadTime,
					                                      "PageDetailWebControlLoadTime", server, page, webControlSummary);
				}
				InsertSummary(webControlSummary, (int) CoreGlobals.PerformanceMetricNames.PageDetailWebControlLoadTime, server.SPServerID,
				              page.SPMonitoredPageID);

				webPartSummary = null;
				foreach (SPPageDetailWebPart control in pageDetailStats.webParts)
				{
					if (ServiceEngine.Instance.aborting) { return; }
					webPartSummary = SummarizeControls(control, (int) CoreGlobals.PerformanceMetricNames.PageDetailWebPartLoadTime,
					                                   "PageDetailWebPartLoadTime", server, page, webPartSummary);
				}
				InsertSummary(webPartSummary, (int) CoreGlobals.PerformanceMetricNames.PageDetailWebPartLoadTime, server.SPServerID,
				              page.SPMonitoredPageID);

				HTMLControlSummary = null;
				foreach (SPPageDetailHTMLControl control in pageDetailStats.htmlControls)
				{
					if (ServiceEngine.Instance.aborting) { return; }
					HTMLControlSummary = SummarizeControls(control, (int) CoreGlobals.PerformanceMetricNames.PageDetailHTMLControlLoadTime,
					                                       "PageDetailHTMLControlLoadTime", server, page, HTMLControlSummary);
				}
				InsertSummary(HTMLControlSummary, (int) CoreGlobals.PerformanceMetricNames.PageDetailHTMLControlLoadTime, server.SPServerID,
				              page.SPMonitoredPageID);
			}
		}

		/// <summary>
		/// Checks one control for its status and adds its status to the summary
		/// </summary>
		/// <param name="control">control to evaluate</param>
		/// <param name="metric">metric to use</param>
		/// <param name="metricName">name of the metric, pagename</param>
		/// <param name="server">server the result was found on</param>
		/// <param name="page">page the result was found on</param>
		/// <param name="summary">summary to be updated</param>
		/// <returns>the updated summary</returns>
		public SPAlert SummarizeControls(SPPageDetailControl control, int metric, string metricName, SPMonitoredServer server, SPMonitoredPage page, SPAlert summary)
		{
			// This changes the control object itself, so a second call on the same control would
			// scale it again, for example 0.5 s becomes 500 ms and then 500000.
			control.RenderTime *= 1000;	// convert to ms
			SPAlert individual = SPAlert.CheckPageMetric(metric, control.RenderTime, server, page, false);
			if (summary == null)
			{
				// The first control's alert becomes the summary, whether it is active or not, and
				// later controls are merged into it.
				summary = individual;
			}
			else if (individual.Active)
			{
				// if the individual is active we want to add it to the summary
				summary.Active = individual.Active;
				// The summary keeps the worst value and the combined severity of all active
				// controls.
				summary.Value = Math.Max(summary.Value, individual.Value);
				summary.Severity = SPMetricRollup.SetNewState(summary.Severity, individual.Severity);
			}
			if (individual.Active)
			{
				// we do we need to update the message of the summary with the names of the controls

				const int maxMsgLength = 3900;	// fudge factor, the insert stored procedure only takes 4000 characters
				// Once the message passes 3900 characters, names stop being added and the marker
				// is appended only once, keeping the text under the 4000-character stored
				// procedure limit.
				if (summary.Message.Length > maxMsgLength)
				{
					if (!summary.Message.EndsWith("and others."))
					{
						summary.Message += "\n\tand others.";
					}
				}
				else
				{
					// The label prefers "Name (ID)", falling back to whichever of the two is not
					// empty.
					string controlName = "";
					if (String.IsNullOrEmpty(control.ControlName))
					{
						controlName = control.ControlID;
					}
					else
					{
						if (String.IsNullOrEmpty(control.ControlID))
						{
							controlName = control.ControlName;
						}
						else
						{
							controlName = String.Format("{0} ({1})", control.ControlName, control.ControlID);
						}
					}
					summary.Message += "\n\t" + controlName + ": render time = " + control.RenderTime + "ms (Alert state: ";
					switch (individual.Severity)
					{
						case CoreGlobals.MonitoredStateFlags.OK:
							summary.Message += "OK)";
							break;
						case CoreGlobals.MonitoredStateFlags.Warning:
							summary.Message += "Warning)";
							break;
						case CoreGlobals.MonitoredStateFlags.Critical:
							summary.Message += "Critical)";
							break;
					}
				}
			}
			return summary;
		}

		/// <summary>
		/// Inserts the summary object for the measurement
		/// </summary>
		/// <param name="summary">summary object to add</param>
		/// <param name="metric">metric used</param>
		/// <param name="SPServerID">server to add it to</param>
		/// <param name="SPMonitoredPageID">page to add it to</param>
		public void InsertSummary(SPAlert summary, int metric, int SPServerID, int SPMonitoredPageID)
		{
			if (summary == null)
			{
				return;
			}

			// An active summary goes through the threshold email path; an inactive one is written
			// as a return to OK and then goes through notifications.
			if (summary.Active)
			{
				SPAlert.HandleInsertEventEmail(MetricCache.Instance.FindMetricThreshold(SPServerID, metric, SPMonitoredPageID, 0), summary);
			}
			else
			{
				summary = RepositoryHelper.AddSPAlert_returnToOK2(summary);
				SPAlert.HandleNotifications(summary, null);
			}
		}

		#region Read XML

		protected void readDetailXML(SPPageDetailStats input, XmlDocument doc)
		{
			// Convert XmlDocument to object - this one is so complex that we must read it manually.
			XmlElement xmlDocument = doc.DocumentElement;
			// result must be in the format PerformanceData
			if (xmlDocument.Name.CompareTo("PerformanceData") != 0)
			{
				// If this is a Logging file (ISPdmLogging) then the Detail Analysis was previously present (but isn't any longer)
				if (xmlDocument.Name.CompareTo("ISPdmLogging") == 0)
				{
					this.readLogXML(input, doc);
				}
                else if (xmlDocument.Name.ToLower().CompareTo("html") == 0)
                {
                    input.errorMessage = String.Format("Result from web page at {1} from server {2} is an HTML document instead of the expected XML. This can indicate that the Web Part is not installed, or that your SharePoint page does not use a master page. We can only monitor pages that use a SharePoint master page.",
                                                       _page.SPMonitoredPageID, _page.PageURL, input.ServerName);
                    logX.Error(input.errorMessage);
					logX.WarnFormat("Here's a dump of the returned HTML:\n{0}", doc.OuterXml.ToString());
                    input.PageExecutionTime = 0;
                    input.WebPartMissing = true;
                    input.PageLoadSucceeded = true;
                    input.AssemblyVersion = "";
                }
                else
                {
                    input.errorMessage = String.Format("Results from web page at {1} from server ({2}) are not in the proper format. This usually indicates that the Web Part encountered an unexpected error.",
                                                       _page.SPMonitoredPageID, _page.PageURL, input.ServerName);
                    logX.Error(input.errorMessage);
					logX.WarnFormat("Here's a dump of the returned XML:\n{0}", doc.OuterXml.ToString());
                    input.PageExecutionTime = 0;
                    input.WebPartError = true;
                    input.PageLoadSucceeded = true;
                    input.AssemblyVersion = "";
                }
                return;
			}
			// level 1
			XmlElement pageSummaryNode = XmlHelpers.FindChild(xmlDocument, "PageSummary");
			// Missing mandatory nodes throw a plain Exception, which the caller records as a
			// failed page load rather than a missing web part.
			if (pageSummaryNode == null)
			{
				throw new Exception("Missing PageSummary node in document.");
			}
			// level 1
			XmlElement pageDetailsNode = XmlHelpers.FindChild(xmlDocument, "PageDetails");
			if (pageDetailsNode == null)
			{
				throw new Exception("Missing PageDetails node in document.");
			}
			// level 2 - pageSummary
			input.PageExecutionTime = XmlHelpers.getChildNodeFloatValue(pageSummaryNode, "PageExecutionTime");
			input.NumberOfControls = XmlHelpers.getChildNodeIntValue(pageSummaryNode, "NumberOfControls");
			input.AvgControlExecTime = XmlHelpers.getChildNodeFloatValue(pageSummaryNode, "AvgControlExecTime");
			input.PageSize = XmlHelpers.getChildNodeFloatValue(pageSummaryNode, "PageSize");
			input.AssemblyVersion = XmlHelpers.getChildNodeText(pageSummaryNode, "AssemblyVersion");
			input.NumberOfWebParts = XmlHelpers.getChildNodeIntValue(pageSummaryNode, "NumberOfWebParts");
			input.AvgWebPartExecTime = XmlHelpers.getChildNodeFloatValue(pageSummaryNode, "AvgWebPartExecTime");
			input.CurrentServer = XmlHelpers.getChildNodeText(pageSummaryNode, "CurrentServer");
			if (input.CurrentServer == null)
			{
				// A non-null CurrentServer marks a parsed document; an empty value still skips the
				// server re-target in SubJobPerform.
				input.CurrentServer = System.String.Empty; // Make sure it's non-null since that indicates "successful" page load
			}
			// level 2 - pageDetails
			input.webControls = this.readWebControls(pageDetailsNode);
			input.webParts = this.readWebParts(pageDetailsNode);
			input.htmlControls = this.readHTMLControls(pageDetailsNode);
		}

		protected List<SPPageDetailWebControl> readWebControls(XmlElement details)
		{
			List<SPPageDetailWebControl> retVal = new List<SPPageDetailWebControl>();
			XmlElement webControlsChild = XmlHelpers.FindChild(details, "WebControls");
			if (webControlsChild == null)
			{
				throw new Exception("Mising WebControls structure in PerformanceData document");
			}
			List<XmlElement> webControlsCollection = XmlHelpers.FindChildrenWithName(webControlsChild, "Control");
			foreach (XmlElement webControl in webControlsCollection)
			{
				SPPageDetailWebControl item = new SPPageDetailWebControl();
				item.ControlName = webControl.GetAttribute("ControlName");
				item.ControlID = webControl.GetAttribute("ControlID");
				item.StartTime = XmlHelpers.getChildNodeDateTimeValue(webControl, "StartTime");
				item.EndTime = XmlHelpers.getChildNodeDateTimeValue(webControl, "EndTime");
				item.RenderTime = XmlHelpers.getChildNodeFloatValue(webControl, "RenderTime");
				item.ExecWeight = XmlHelpers.getChildNodeFloatValue(webControl, "ExecWeight");
				item.ObjectSize = XmlHelpers.getChildNodeFloatValue(webControl, "ObjectSize");
				item.ObjectWeight = XmlHelpers.getChildNodeFloatValue(webControl, "ObjectWeight");
				// Despite its name, addIt is true when a duplicate was found; only the first
				// control with a given ControlName and ControlID is kept, for example two "Menu
				// (m1)" entries give one item.
				bool addIt = false;
				foreach (SPPageDetailWebControl existing in retVal)
				{
					// We must want to recognize the control as unique when the ControlName and ControlID match
					if (existing.ControlID.CompareTo(item.ControlID) == 0 &&
					    existing.ControlName.CompareTo(item.ControlName) == 0)
					{
						addIt = true;
						break;
					}
				}
				if (!addIt)
				{
					retVal.Add(item);
				}
			}
			return retVal;
		}

		protected List<SPPageDetailWebPart> readWebParts(XmlElement details)
		{
			List<SPPageDetailWebPart> retVal = new List<SPPageDetailWebPart>();
			XmlElement webPartsChild = XmlHelpers.FindChild(details, "WebParts");
			if (webPartsChild == null)
			{
				throw new Exception("Mising Web Parts structure in PerformanceData document");
			}
			List<XmlElement> webControlsCollection = XmlHelpers.FindChildrenWithName(webPartsChild, "Control");
			foreach (XmlElement webControl in webControlsCollection)
			{
				SPPageDetailWebPart item = new SPPageDetailWebPart();
				item.ControlName = webControl.GetAttribute("ControlName");
				item.ControlID = webControl.GetAttribute("ControlID");
				item.StartTime = XmlHelpers.getChildNodeDateTimeValue(webControl, "StartTime");
				item.EndTime = XmlHelpers.getChildNodeDateTimeValue(webControl, "EndTime");
				item.RenderTime = XmlHelpers.getChildNodeFloatValue(webControl, "RenderTime");
				item.ExecWeight = XmlHelpers.getChildNodeFloatValue(webControl, "ExecWeight");
				item.ObjectSize = XmlHelpers.getChildNodeFloatValue(webControl, "ObjectSize");
				item.ObjectWeight = XmlHelpers.getChildNodeFloatValue(webControl, "ObjectWeight");
				// Duplicates are dropped by the same ControlName and ControlID rule as for web
				// controls; addIt is true when the item is already present.
				bool addIt = false;
				foreach (SPPageDetailWebPart existing in retVal)
				{
					// We must want to recognize the control as unique when the ControlName and ControlID match
					if (existing.ControlID.CompareTo(item.ControlID) == 0 &&
					    existing.ControlName.CompareTo(item.ControlName) == 0)
					{
						addIt = true;
						break;
					}
				}
				if (!addIt)
				{
					retVal.Add(item);
				}
			}
			return retVal;
		}

		protected List<SPPageDetailHTMLControl> readHTMLControls(XmlElement details)
		{
			List<SPPageDetailHTMLControl> retVal = new List<SPPageDetailHTMLControl>();
			XmlElement HTMLControlsChild = XmlHelpers.FindChild(details, "HTMLControls");
			if (HTMLControlsChild == null)
			{
				throw new Exception("Mising HTMLControls structure in PerformanceData document");
			}
			List<XmlElement> HTMLControlsCollection = XmlHelpers.FindChildrenWithName(HTMLControlsChild, "Control");
			foreach (XmlElement HTMLControl in HTMLControlsCollection)
			{
				SPPageDetailHTMLControl item = new SPPageDetailHTMLControl();
				item.ControlName = HTMLControl.GetAttribute("ControlName");
				item.ControlID = HTMLControl.GetAttribute("ControlID");
				item.StartTime = XmlHelpers.getChildNodeDateTimeValue(HTMLControl, "StartTime");
				item.EndTime = XmlHelpers.getChildNodeDateTimeValue(HTMLControl, "EndTime");
				item.RenderTime = XmlHelpers.getChildNodeFloatValue(HTMLControl, "RenderTime");
				item.ExecWeight = XmlHelpers.getChildNodeFloatValue(HTMLControl, "ExecWeight");
				item.ObjectSize = XmlHelpers.getChildNodeFloatValue(HTMLControl, "ObjectSize");
				item.ObjectWeight = XmlHelpers.getChildNodeFloatValue(HTMLControl, "ObjectWeight");
				// Duplicates are dropped by the same ControlName and ControlID rule; addIt is true
				// when the item is already present.
				bool addIt = false;
				foreach (SPPageDetailHTMLControl existing in retVal)
				{
					// We must want to recognize the control as unique when the ControlName and ControlID match
					if (existing.ControlID.CompareTo(item.ControlID) == 0 &&
					    existing.ControlName.CompareTo(item.ControlName) == 0)
					{
						addIt = true;
						break;
					}
				}
				if (!addIt)
				{
					retVal.Add(item);
				}
			}
			return retVal;
		}

		protected void readLogXML(SPPageDetailStats input, XmlDocument doc)
		{
			logX.WarnFormat("Received a log trace instead of our usual performance document.  This usually means that the Alternate Access mappings are not defined properly.");
			logX.WarnFormat("Here's a dump of the logXML:\n{0}", doc.OuterXml.ToString());
			List<XmlElement> exceptions = XmlHelpers.FindChildrenWithName(doc.DocumentElement, "Exception");
			foreach (XmlElement exceptionElement in exceptions)
			{
                // This follows the Infopath extension:
                // "The Web application at <page url> could not be found.
                // Verify that you have typed the URL correctly.
                // If the URL should be serving results from the Web application, the system administrator may need to add a new request Alternate Access mapping."
                // That structure is good, but the ElectronicForms Extension (and some others) don't do this, so we're adding
                // the more-general exception already observed.
                string message = exceptionElement.GetAttribute("message");
                string source = exceptionElement.GetAttribute("source");
                // Two message patterns count as a missing alternate access mapping; the first
                // exception that matches one of them sets the result and ends the search.
                if ((message.StartsWith("The Web application at") &&
					message.Contains("the system administrator may need to add a new request Alternate Access mapping")) ||
					(message.Contains("?ideraspdmact=true") && source.CompareTo("Microsoft.SharePoint") == 0))
				{
					input.errorMessage = String.Format("Results from web page at {1} from server {2} indicate missing alternate access mapping:\n{3}",
					                                   _page.SPMonitoredPageID, _page.PageURL, input.ServerName, exceptionElement.GetAttribute("message"));
					logX.Error(input.errorMessage);
					input.PageExecutionTime = 0;
					input.AAMissing = true;
					input.PageLoadSucceeded = true;
					input.AssemblyVersion = "";
					// We know the specific problem, so we're not going to go looking for more errors.
					return;
				}
			}

            // Otherwise..
            input.errorMessage = String.Format("Results from web page at {1} from server {2} indicate an error in the Web Part itself.  Please review the logs for details.",
                                               _page.SPMonitoredPageID, _page.PageURL, input.ServerName);
            logX.Error(input.errorMessage);
            input.PageExecutionTime = 0;
            input.WebPartError = true;
            input.PageLoadSucceeded = true;
            input.AssemblyVersion = "";
		}

		#endregion
	}
}
