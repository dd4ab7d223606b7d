/*
 * Turns a SharePoint page request into an XML diagnostics report when the request carries an
 * ideraspdmact value, and otherwise leaves the page alone. OnInit creates the log root and hooks
 * Page_Init and Page_Load. Page_Load reads the value into a mode in _doingWhat and, for page
 * timing, re-fetches the page and each resource it references over HTTP, then hooks Load and
 * Unload on controls and web parts. Those handlers fill parallel lists that share one index: alSS,
 * alST, alTimeStart and alTimeEnd. Page_Unload stamps the end time, builds the XML for the chosen
 * mode and replaces the response with it. Errors along the way go into _logDoc, which is copied
 * into each report.
 */
using System;
using System.Net;
using System.IO;
using System.IO.Compression;
using System.Xml;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;  
using System.Globalization;
using System.Reflection;
using System.Xml.Serialization;
using HtmlAgilityPack;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;

using System.Web;           
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

using Microsoft.SharePoint.WebControls;
using Microsoft.SharePoint.WebPartPages;

namespace Melretro.SharePoint.DiagnosticManager.WebPart
{
    /// <summary>
    /// The control reads this.Parent.Page in OnInit and Page_Load, so it must sit inside a parent
    /// control on a page. It renders nothing of its own.
    /// </summary>
    [ToolboxData("<{0}:PerformanceAnalyzer runat=server></{0}:PerformanceAnalyzer>")]
    [DefaultProperty("Text")] 
    public class PerformanceAnalyzer : WebControl
    {
        /// <summary>
        /// Mode codes for _doingWhat. Page_Load assigns them and Page_Unload switches on them.
        /// </summary>
        private const int DoingNothing = 0;
        private const int DoingPageLoad = 1;
        private const int DoingGatherTopology = 2;
        private const int DoingGatherAppsSites = 3;
        private const int DoingAlternateAccessMapping = 4;
        private const int DoingGatherHomePages = 5;
        /// <summary>
        /// With DoingNothing, Page_Unload's switch matches no case, so sOutput stays empty and the
        /// log document is written instead.
        /// </summary>
        private int _doingWhat = DoingNothing;
        
        /// <summary>
        /// OnInit gives this document its ISPdmLogging root. AddLogMessage and AddLogException
        /// append under that root, so they need OnInit to have run first.
        /// </summary>
        private XmlDocument _logDoc = new XmlDocument();
        private ArrayList _ErrList = new ArrayList();
        /// <summary>
        /// Keys for the timing entries: a ClientID from c_Load or a web part title from
        /// part_PreRender. Unload handlers search this list to find which alST entry to close.
        /// </summary>
        private ArrayList alSS = new ArrayList();
        /// <summary>
        /// Timing text at the same index as alSS. It starts as "name;start", and an unload handler
        /// extends it to "name;start;end;Type;id;". SaveData splits it on ';' and reads fields 0 to
        /// 4.
        /// </summary>
        private ArrayList alST = new ArrayList();
        /// <summary>
        /// Filled in showLoadingTime, one element per resource URL. Only alHtmlST is read when the
        /// report is built.
        /// </summary>
        private ArrayList alHtmlTimeStart = new ArrayList();
        private ArrayList alHtmlTimeEnd = new ArrayList();
        private ArrayList alHtmlSS = new ArrayList();
        /// <summary>
        /// Holds "url;milliseconds;kilobytes" strings, which InsertHtmlData turns into HTMLControls
        /// nodes.
        /// </summary>
        private ArrayList alHtmlST = new ArrayList();
        /// <summary>
        /// Resource URLs taken from src attributes by ParseLink, with the query string removed and
        /// duplicates skipped. showLoadingTime requests each of them.
        /// </summary>
        private ArrayList alMstCtlList = new ArrayList();
        private ArrayList alTimeStart = new ArrayList();
        private ArrayList alTimeEnd = new ArrayList();
        /// <summary>
        /// "name;Type" strings returned by FindAllControls. SaveData uses only its Count, as
        /// NumberOfControls.
        /// </summary>
        private ArrayList alCtlList = new ArrayList();
        
        /// <summary>
        /// The full request URL with its query string, set by GetMossPerf and trimmed for PageURL
        /// in SaveData.
        /// </summary>
        private string _Url = "";
        /// <summary>
        /// The request URL without its query string, set in OnInit and fetched again by
        /// GetCurrentPage.
        /// </summary>
        private string PageUrl = "";
        /// <summary>
        /// The page URL up to its last '/', set by GetCurrentPage. showLoadingTime puts it in front
        /// of resource paths that do not contain "http".
        /// </summary>
        private string _BaseURL = "";
        private string sOutput = "";
        private string htmloutput = "";
        private string PageContents = "";
        /// <summary>
        /// ParseLink puts this in front of src values that do not contain "http".
        /// </summary>
        private string sRootUrl = "";
        private string sLicenseStatus = "";

        /// <summary>
        /// Filled by ValidateLicense and copied into the PageSummary section by SaveData.
        /// </summary>
        private string sFarmId = "";
        private string sConfigDatabase = "";
        private string sConfigDatabaseServer = "";
        private string sLicenseKey = "";

        /// <summary>
        /// _PageStart is set in Page_Init and _PageEnd in Page_Unload. Their difference is the page
        /// execution time that SaveData and InsertHtmlData report.
        /// </summary>
        private System.DateTime _PageStart;
        private System.DateTime _PageEnd;
        private string _htmlFileSize = "";

        private Guid gCurrentRecordInstance = Guid.NewGuid();

        /// <summary>
        /// Maps each resource URL to "Start" and then to "End" in showLoadingTime. Hashtable.Add
        /// throws on a repeated URL.
        /// </summary>
        Hashtable htControls = new Hashtable();
        /// <summary>
        /// Rendered size in kilobytes, as a string, keyed by control ClientID or by a web part id
        /// in GUID form. SaveData looks sizes up by the ControlID it writes. Add throws on a
        /// duplicate key.
        /// </summary>
        Hashtable htSizes = new Hashtable();
       
        /// <summary>
        /// wfeCount comes from ValidateLicense. dPageSize is the page size in KB plus every
        /// resource fetched. dPageTime is set in InsertHtmlData. bLicense decides whether
        /// Page_Unload writes a report or a LicenseError.
        /// </summary>
        int wfeCount;
        double dPageSize, dPageTime;
        bool bLicense = false;

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e); // let base do all its loading.
        }

        /// <summary>
        /// Appends a &lt;Message&gt; element with the given text under the log root.
        /// </summary>
        protected void AddLogMessage(string message)
        {
            XmlElement root = _logDoc.DocumentElement;
            XmlElement el = _logDoc.CreateElement("Message");
            el.InnerText = message;
            root.AppendChild(el);
            
        }
        
        /// <summary>
        /// Appends an &lt;Exception&gt; element that holds the message and source as attributes and
        /// the stack trace as text.
        /// </summary>
        protected void AddLogException(Exception e)
        {
            XmlElement root = _logDoc.DocumentElement;
            XmlElement el = _logDoc.CreateElement("Exception");
            el.SetAttribute("message", e.Message);
            el.SetAttribute("source", e.Source);
            el.AppendChild(_logDoc.CreateTextNode(e.StackTrace));
            root.AppendChild(el);
        }

        /// <summary>
        /// Deep-copies the whole log tree into targetDoc under its root. If targetDoc has no root
        /// element, DocumentElement is null and the call throws; Page_Unload's catch then writes
        /// the log document on its own.
        /// </summary>
        protected void copyLogs(XmlDocument targetDoc)
        {
            XmlElement root = _logDoc.DocumentElement;
            XmlNode impNode = targetDoc.ImportNode(root, true);
            targetDoc.DocumentElement.AppendChild(impNode);
        }

        /// <summary>
        /// The log root has to exist before any AddLog call below. Handlers are attached to
        /// Page.Init and Page.Load. A page raises its own Init after its child controls have run
        /// theirs, so Page_Init still fires in this request.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            XmlElement root = _logDoc.CreateElement("ISPdmLogging");
            _logDoc.AppendChild(root);

            this.Page.Load += new EventHandler(this.Page_Load);
            this.Page.Init += new EventHandler(this.Page_Init);

            Page thisPage = this.Parent.Page;

            try
            {
                PageUrl = thisPage.Request.Url.ToString();
                PageUrl = PageUrl.Substring(0, PageUrl.LastIndexOf("?"));
            }
            catch (Exception ex)
            {
                AddLogException(ex);
            }
            try
            {
                // When the parameter is absent the indexer returns null and ToString throws.
                // Ordinary requests therefore leave an Exception entry in the log and skip
                // ValidateLicense.
                string sOption = this.Page.Request["ideraspdmact"].ToString();
                if (sOption == "true")
                {
                    // validate licence here.
                    ValidateLicense();
                }
            }
            catch (Exception ex)
            {
                AddLogException(ex);
            }
        }

        protected override void CreateChildControls()
        {
            base.CreateChildControls();
        }

        /// <summary>
        /// Makes sure CreateChildControls has run before anyone reads the collection.
        /// </summary>
        public override ControlCollection Controls
        {
            get
            {
                EnsureChildControls();
                return base.Controls;
            }
        }

        /// <summary>
        /// Used for the "aamap" mode. It returns a fixed XML string and does not include the log.
        /// </summary>
        protected string GatherAAMapping()
        {
            return "<ISPdmLogging>not implemented</ISPdmLogging>";
        }
        /// <summary>
        /// Builds a tree of SPFarm, SPWebApplication, SPSite and ListURL elements. Lists from every
        /// subweb of a site collection are flattened under that site's one SPSite node. A failing
        /// site or web application is logged and skipped, so the rest of the farm is still
        /// reported.
        /// </summary>
        protected string GatherHomePages()
        {
            XmlDocument Document;
            Document = new XmlDocument();

            List<SPWebApplication> WebApplications = GetWebApplications();
            XmlElement xeFarm = Document.CreateElement("SPFarm");
            Document.AppendChild(xeFarm);
            xeFarm.SetAttribute("DisplayName", SPFarm.Local.DisplayName);
            
            // webApplication -> content databases
            // SPWebApplication -> SPCollectionSite -> SPWeb -> SPWeb -> SPWeb
            //                                      -> SPWeb -> SPWeb
            //                  -> SPCollectionSite -> SPWeb -> SPWeb -> SPWeb

            // attrs: site url, # lists
            foreach (SPWebApplication webApp in WebApplications)
            {
                XmlElement xeWebApp = Document.CreateElement("SPWebApplication");
                xeFarm.AppendChild(xeWebApp);
                xeWebApp.SetAttribute("WebAppID", webApp.Id.ToString());
                xeWebApp.SetAttribute("WebAppName", webApp.DisplayName);

                try
                {
                    foreach (SPSite spSiteColl in webApp.Sites)
                    {
                        XmlElement xeSPSiteCollection = Document.CreateElement("SPSite");
                        xeWebApp.AppendChild(xeSPSiteCollection);
                        xeSPSiteCollection.SetAttribute("SiteURL", spSiteColl.Url);
                        
                        try
                        {
                            // The using block disposes the root web once recursion through its
                            // subwebs is done.
                            using (SPWeb rootWeb = spSiteColl.RootWeb)
                            {
                                // recurse!
                                recurseWebs(rootWeb, spSiteColl.Url, xeSPSiteCollection);
                            }
                        }
                        catch (Exception ex)
                        {
                            AddLogMessage(string.Format("Error referencing site '{0}': {1}\n{2}", spSiteColl.Url, ex.Message, ex.StackTrace));
                        }
                        // Each SPSite from the enumeration is closed and disposed after use,
                        // whether its webs could be read or not.
                        spSiteColl.Close();
                        spSiteColl.Dispose();
                    }
                }
                catch (Exception ex)
                {
                    AddLogMessage(string.Format("Error referencing web application '{0}': {1}\n{2}", webApp.Id.ToString(), ex.Message, ex.StackTrace));
                }
            }
            copyLogs(Document);
            return Document.OuterXml.ToString();
        }

        /// <summary>
        /// Adds one ListURL element per list of parent and then recurses into each subweb. The list
        /// loop and the subweb loop have separate catch blocks that log nothing. A failure stops
        /// the remaining lists of that web, but its subwebs are still visited.
        /// </summary>
        private static void recurseWebs(Microsoft.SharePoint.SPWeb parent, string siteURL, XmlElement siteNode)
        {
            try
            {
                foreach (SPList list in parent.Lists)
                {
                    XmlElement xeListURL = siteNode.OwnerDocument.CreateElement("ListURL");
                    siteNode.AppendChild(xeListURL);
                    xeListURL.SetAttribute("title", list.Title);

                    if (list.DefaultViewUrl.StartsWith("http://"))
                    {
                        xeListURL.SetAttribute("url", list.DefaultViewUrl);
                    }
                    else
                    {
                        xeListURL.SetAttribute("url", new Uri(new Uri(siteURL), list.DefaultViewUrl).ToString());
                    }
                }
            }
            catch (Exception e) { }

            try
            {
                foreach (SPWeb web in parent.Webs)
                {
                    recurseWebs(web, siteURL, siteNode);
                    // Each subweb is closed and disposed after its own subtree has been walked.
                    web.Close();
                    web.Dispose();
                }
            }
            catch (Exception ex) { }
        }

        /// <summary>
        /// Finds web applications through the content databases on every server's database service
        /// instances, one list entry per web application Id. The duplicate check is a linear scan
        /// over the list. A web application whose content databases are not found this way does not
        /// appear.
        /// </summary>
        protected List<SPWebApplication> GetWebApplications()
        {
            List<SPWebApplication> WebApplications = new List<SPWebApplication>();

            // Throws when the local server is not joined to a farm. GatherHomePages does not catch
            // this, so it reaches Page_Unload's catch and the log is written instead.
            if (!SPFarm.Joined)
                throw new Exception("Local server is not joined to the SharePoint farm.");
            SPFarm farm = SPFarm.Local;

            if (farm == null)
                throw new Exception("Could not access the local SharePoint farm.  SPFarm.Local is null");

            foreach (SPServer server in farm.Servers)
            {
                foreach (SPServiceInstance inst in server.ServiceInstances)
                {
                    if (inst is SPDatabaseServiceInstance)
                    {
                        SPDatabaseServiceInstance dbInst = (SPDatabaseServiceInstance)inst;
                        foreach (SPDatabase db in dbInst.Databases)
                        {
                            if (db is SPContentDatabase)
                            {
                                SPWebApplication webApp = ((SPContentDatabase)db).WebApplication;
                                bool alreadyExists = false;
                                foreach (SPWebApplication sPWebApp in WebApplications)
                                {
                                    if (sPWebApp.Id.CompareTo(webApp.Id) == 0)
                                        alreadyExists = true;
                                }
                                if (!alreadyExists)
                                    WebApplications.Add(webApp);
                            }
                        }
                    }
                }
            }
            return WebApplications;

        }

        /// <summary>
        /// Emits one SPServer element per farm server, with its address. UsedAsSQLHost and
        /// UsedAsWFEHost are added only when a matching service instance exists; otherwise they are
        /// absent, not "false". A null farm throws up to Page_Unload.
        /// </summary>
        protected string GatherTopology()
        {
            XmlDocument Document;
            Document = new XmlDocument();

            if (SPFarm.Local == null)
                throw new Exception("Could not access the local SharePoint farm.  SPContext.Current.Site.WebApplication.Farm is null");

            SPFarm spFarm = SPFarm.Local;
            XmlElement xeFarm = Document.CreateElement("SPFarm");
            Document.AppendChild(xeFarm);
            xeFarm.SetAttribute("DisplayName", spFarm.DisplayName);

            foreach (SPServer spServer in spFarm.Servers)
            {
                XmlElement xeSPServer = Document.CreateElement("SPServer");
                xeFarm.AppendChild(xeSPServer);
                xeSPServer.SetAttribute("Address", spServer.Address);

                foreach (SPServiceInstance spInst in spServer.ServiceInstances)
                {
                    if (spInst is SPDatabaseServiceInstance)
                    {
                        xeSPServer.SetAttribute("UsedAsSQLHost", "true");
                    }
                    if (spInst is SPWebServiceInstance)
                    {
                        xeSPServer.SetAttribute("UsedAsWFEHost", "true");
                    }
                }
            }
            copyLogs(Document);
            return Document.OuterXml.ToString();
        }

        /// <summary>
        /// Builds PerformanceData with a PageSummary, three PageDetails groups and the log. It
        /// relies on the lists filled during the request and on _PageStart and _PageEnd, so it must
        /// run after Page_Unload has stamped the end time.
        /// </summary>
        protected string SaveData()
        {
            XmlDocument Document;
            XmlNode performanceDataNode;
	       
            Document = new XmlDocument();  
            try  
            {
                int i;
                i = 0;

                // The page time is the span between Page_Init and Page_Unload.
                long pStart = _PageStart.Ticks;
                long pEnd = _PageEnd.Ticks;
                long pDiff = pEnd - pStart;
                TimeSpan tSpan;
                tSpan = System.TimeSpan.FromTicks(pDiff);

                // The current web is opened through a new SPSite so its title and ID can be read.
                // Both objects are disposed at the end of the using blocks.
                using (SPSite oSPSite = new SPSite(SPContext.Current.Web.Url.ToString()))
                {
                    using (SPWeb oSPWeb = oSPSite.OpenWeb())
                    {
                        string wh = oSPWeb.ID.ToString();
                        // Seconds here is only the seconds part of the span, and milliseconds are
                        // padded to three digits. 2 s 45 ms gives "2.045", and a span of 1 min 5.2
                        // s gives "5.200".
                        string pageExecTime = tSpan.Seconds.ToString(CultureInfo.InvariantCulture) + "." + tSpan.Milliseconds.ToString("D3", CultureInfo.InvariantCulture);
                        string pageSize = dPageSize.ToString(CultureInfo.InvariantCulture);
                        int kk = tSpan.Seconds;

						//*****MAIN XML NODE******
                        performanceDataNode = Document.CreateNode(XmlNodeType.Element, "PerformanceData", "");
                        Document.AppendChild(performanceDataNode);

                        //*****PAGE SUMMARY SECTION******

                        XmlNode pageSumNode = Document.CreateNode(XmlNodeType.Element, "PageSummary", "");
                        performanceDataNode.AppendChild(pageSumNode);
                        
                        //*****PageName/Title*****
                        XmlNode pageNameNode = Document.CreateNode(XmlNodeType.Element, "PageName", "");
                        pageNameNode.InnerText = oSPWeb.Title;
                        pageSumNode.AppendChild(pageNameNode);

                        //*****PageExecutionTime*****
                        XmlNode pageExecNode = Document.CreateNode(XmlNodeType.Element, "PageExecutionTime", "");
                        pageExecNode.InnerText = pageExecTime;
                        pageSumNode.AppendChild(pageExecNode);

                        //*****NumberOfControls*****
                        XmlNode numServerControlsNode = Document.CreateNode(XmlNodeType.Element, "NumberOfControls", "");
                        // Counts every entry FindAllControls recorded, including web parts found
                        // through the web part manager.
                        numServerControlsNode.InnerText = alCtlList.Count.ToString(CultureInfo.InvariantCulture);
                        pageSumNode.AppendChild(numServerControlsNode);

                        //*****AvgControlExecutionTime*****
                        XmlNode pageAvgControlExecNode = Document.CreateNode(XmlNodeType.Element, "AvgControlExecTime", "");
                        // This element is always written with empty text.
                        pageAvgControlExecNode.InnerText = "";
                        pageSumNode.AppendChild(pageAvgControlExecNode);

                        //*****PageURL*****
                        XmlNode pageURLNode = Document.CreateNode(XmlNodeType.Element, "PageURL", "");
                        try
                        {
                            // Drops the query string. When there is no '?', Substring(0, -1)
                            // throws and the catch writes the full URL.
                            pageURLNode.InnerText = _Url.Substring(0, _Url.LastIndexOf("?"));
                        }
                        catch
                        {
                            pageURLNode.InnerText = _Url;
                        }
                        pageSumNode.AppendChild(pageURLNode);

                        //*****Analysis Date*****
                        XmlNode pageADNode = Document.CreateNode(XmlNodeType.Element, "AnalysisDate", "");
                        // DateTime.Now formatted with the invariant culture, so the value reads
                        // month first, as "MM/dd/yyyy HH:mm:ss".
                        pageADNode.InnerText = DateTime.Now.ToString(CultureInfo.InvariantCulture);
                        pageSumNode.AppendChild(pageADNode);

                        //*****PageSize*****
                        XmlNode pageSizeNode = Document.CreateNode(XmlNodeType.Element, "PageSize", "");
                        pageSizeNode.InnerText = pageSize;
                        pageSumNode.AppendChild(pageSizeNode);

                        //*****FarmID*****
                        XmlNode farmIDNode = Document.CreateNode(XmlNodeType.Element, "FarmID", "");
                        farmIDNode.InnerText = sFarmId;  
                        pageSumNode.AppendChild(farmIDNode);

                        //*****Config DB*****
                        XmlNode configDBNode = Document.CreateNode(XmlNodeType.Element, "ConfigDatabase", "");
                        configDBNode.InnerText = sConfigDatabase;
                        pageSumNode.AppendChild(configDBNode);

                        //*****Config DB Server*****
                        XmlNode configDBServerNode = Document.CreateNode(XmlNodeType.Element, "ConfigDatabaseServer", "");
                        configDBServerNode.InnerText = sConfigDatabaseServer;
                        pageSumNode.AppendChild(configDBServerNode);

                        //*****Host Server*****
                        XmlNode hostServerNode = Document.CreateNode(XmlNodeType.Element, "CurrentServer", "");
                        hostServerNode.InnerText = System.Net.Dns.GetHostName();
                        pageSumNode.AppendChild(hostServerNode);

                        //*****WFE Count*****
                        XmlNode wfecNode = Document.CreateNode(XmlNodeType.Element, "WFECount", "");
                        wfecNode.InnerText = wfeCount.ToString(CultureInfo.InvariantCulture);
                        pageSumNode.AppendChild(wfecNode);

                        //*****AssemblyVersion*****
                        XmlNode verNode = Document.CreateNode(XmlNodeType.Element, "AssemblyVersion", "");
                        verNode.InnerText = Assembly.GetExecutingAssembly().GetName().Version.ToString();
                        pageSumNode.AppendChild(verNode);

                        //*****LicenseKey*****
                        XmlNode lkNode = Document.CreateNode(XmlNodeType.Element, "LicenseKey", "");
                        lkNode.InnerText = sLicenseKey;
                        pageSumNode.AppendChild(lkNode);


                        //*****PAGE DETAIL SECTION******
                        XmlNode pageDetListNode = Document.CreateNode(XmlNodeType.Element, "PageDetails", "");
                        XmlNode pageDetCtlListNode = Document.CreateNode(XmlNodeType.Element, "WebControls", "");
                        pageDetListNode.AppendChild(pageDetCtlListNode);

                        XmlNode pageDetWebPartNode = Document.CreateNode(XmlNodeType.Element, "WebParts", "");
                        pageDetListNode.AppendChild(pageDetWebPartNode);

                        XmlNode pageDetHTMLControlsNode = Document.CreateNode(XmlNodeType.Element, "HTMLControls", "");
                        pageDetListNode.AppendChild(pageDetHTMLControlsNode);

                        performanceDataNode.AppendChild(pageDetListNode);

                        //*****Loop Through the ArrayList*****
                        double dWPRT = 0.0;
                        int numOfParts = 0;
                        // A completed entry splits into [name, start, end, type, id, ""]. An entry
                        // its unload handler never updated has only two fields, so strRaw[3]
                        // throws and the whole entry is logged and skipped.
                        foreach (string strTiming in alST)
                        {
                            try{
                                int ctlType = 0;  //0=Control; 1=WebPart 2=HTML 
                                string objSize = "0.0";

                                //Split the start/stop list.
                                string[] strRaw = strTiming.Split(';');

                                //Create a new node for each item in the list
                                XmlNode xc;
                                xc = Document.CreateNode(XmlNodeType.Element, "Control", "");

                                //Insert the name attribute
                                XmlAttribute xc_attribute;
                                xc_attribute = Document.CreateAttribute("ControlName");

                                // Only "WebControl" and "WebPart" set a ControlName. Any other
                                // type value gets type 2 and is never appended below.
                                if (strRaw[3].ToString() == "WebControl")
                                {
                                    xc_attribute.Value = strRaw[0].ToString();
                                    ctlType = 0;
                                }
                                else if (strRaw[3].ToString() == "WebPart")
                                {
                                    xc_attribute.Value = strRaw[0].ToString();
                                    ctlType = 1;
                                    numOfParts = numOfParts + 1;
                                }
                                else
                                    ctlType = 2;

                                xc.Attributes.Append(xc_attribute);

                                string ctlIDval = strRaw[4].ToString();
                                if (ctlType == 1)
                                {
                                    // Turns a web part id into the GUID form that FindAllControls
                                    // uses as its htSizes key. "x_g_ab12_cd34" keeps the text
                                    // after the first "g_", giving "ab12_cd34", and then
                                    // "ab12-cd34".
                                    ctlIDval = ctlIDval.Substring(ctlIDval.IndexOf("g_") + 2);
                                    ctlIDval = ctlIDval.Replace('_', '-');
                                }

                                XmlAttribute xc_cid;
                                xc_cid = Document.CreateAttribute("ControlID");
                                xc_cid.Value = ctlIDval;

                                xc.Attributes.Append(xc_cid);

                                //Insert the start value
                                XmlNode xc_start;
                                xc_start = Document.CreateNode(XmlNodeType.Element, "StartTime", "");
                                xc_start.InnerText = strRaw[1].ToString(CultureInfo.InvariantCulture);
                                xc.AppendChild(xc_start);

                                //Insert the stop value
                                XmlNode xc_stop;
                                xc_stop = Document.CreateNode(XmlNodeType.Element, "EndTime", "");
                                xc_stop.InnerText = strRaw[2].ToString(CultureInfo.InvariantCulture);
                                xc.AppendChild(xc_stop);

                                XmlNode xc_type;
                                xc_type = Document.CreateNode(XmlNodeType.Element, "ControlType", "");
                                xc_type.InnerText = strRaw[3].ToString();
                                xc.AppendChild(xc_type);

                                //Build the timespan object, converting control start/stop times to rendertime
                                DateTime dtStart, dtStop;
                                // i advances only when an entry finishes without an exception. The
                                // time lists are indexed by the count of entries processed so far,
                                // not by their position in alST.
                                dtStart = (DateTime)alTimeStart[i];
                                dtStop = (DateTime)alTimeEnd[i];
                                // Render time is the unload stamp minus the load stamp. alTimeEnd
                                // starts equal to alTimeStart, so an entry whose end was never
                                // updated gets 0.
                                TimeSpan tspan = dtStop - dtStart;

                                //Insert the calculated render time based on timespan object
                                XmlNode xc_rtime;
                                xc_rtime = Document.CreateNode(XmlNodeType.Element, "RenderTime", "");
                                // Same format as the page time: 1 s 250 ms gives "1.250", and
                                // minutes are not included.
                                xc_rtime.InnerText = tspan.Seconds.ToString(CultureInfo.InvariantCulture) + "." + tspan.Milliseconds.ToString("D3", CultureInfo.InvariantCulture);
                                xc.AppendChild(xc_rtime);

                                decimal secDiff = System.Convert.ToDecimal(tspan.Seconds);
                                decimal msecDiff = System.Convert.ToDecimal(tspan.Milliseconds);
                                decimal secsDiff = secDiff * 1000M;
                                // Total milliseconds of the span, from its seconds and
                                // milliseconds parts: 1 s 250 ms gives 1000 × 1 + 250 = 1250.
                                decimal renderDiffDec = secsDiff + msecDiff;

                                switch (ctlType)
                                {
                                    case 0:
                                        int renderDiff = System.Convert.ToInt32(renderDiffDec);

                                        break;
                                    case 1:
                                        try
                                        {
                                            // Only web part times are added to the total behind
                                            // AvgWebPartExecTime.
                                            dWPRT = dWPRT + System.Convert.ToDouble(renderDiffDec);
                                        }
                                        catch (Exception ex)
                                        {
                                            AddLogMessage("Error converting dWPRT " + renderDiffDec + " to double.");
                                            dWPRT = 0.0;
                                        }
                                        break;
                                }

                                //Control percentage of load weight calculation
                                XmlNode xc_wgt;
                                xc_wgt = Document.CreateNode(XmlNodeType.Element, "ExecWeight", "");

                                double dExecTime = 0.0;
                                try
                                {
                                    // Reads back the RenderTime text just written, as seconds.
                                    dExecTime = System.Convert.ToDouble(xc_rtime.InnerText);
                                }
                                catch (Exception ex)
                                {
                                    AddLogMessage("Error converting rtNode.InnerText " + xc_rtime.InnerText + " to double.");
                                    dExecTime = 0.0;
                                }
                                double cloadWeight = 0.0;

                                try
                                {
                                    // Share of page time as a percentage: 0.250 s in a 2.000 s
                                    // page gives 12.5. A page time of 0 makes the double division
                                    // give Infinity or NaN rather than throw.
                                    cloadWeight = dExecTime / System.Convert.ToDouble(pageExecTime) * 100;
                                }
                                catch (Exception ex)
                                {
                                    AddLogMessage("Error converting petStr " + pageExecTime + " to double.");
                                    cloadWeight = 0.0;
                                }

                                xc_wgt.InnerText = cloadWeight.ToString(CultureInfo.InvariantCulture);
                                xc.AppendChild(xc_wgt);

                                //Control percentage of page size
                                XmlNode xc_ctlSize;
                                xc_ctlSize = Document.CreateNode(XmlNodeType.Element, "ObjectSize", "");
                                try
                                {
                                    // A missing key makes the Hashtable indexer return null,
                                    // ToString throws, and objSize stays "0.0".
                                    objSize = htSizes[ctlIDval].ToString();

                                }
                                catch
                                {
                                    // blank so swallow error
                                }
                                xc_ctlSize.InnerText = objSize;
                                xc.AppendChild(xc_ctlSize);

                                XmlNode xc_ctlSizeWgt;
                                xc_ctlSizeWgt = Document.CreateNode(XmlNodeType.Element, "ObjectWeight", "");

                                double dSizeWgt = 0.0;
                                try
                                {
                                    if (!string.IsNullOrEmpty(objSize))
                                    {
                                        // Share of page size as a percentage: 12.5 KB out of a 250
                                        // KB total gives 5. dPageSize includes every resource
                                        // fetched, not only the page.
                                        dSizeWgt = System.Convert.ToDouble(objSize) / dPageSize * 100;
                                    }
                                    else
                                    {
                                        dSizeWgt = 0.0;
                                    }
                                }
                                catch (Exception ex)
                                {
                                    AddLogMessage("Error converting sSize " + objSize + " to double.");
                                    dSizeWgt = 0.0;
                                }

                                xc_ctlSizeWgt.InnerText = dSizeWgt.ToString(CultureInfo.InvariantCulture);
                                xc.AppendChild(xc_ctlSizeWgt);

                                // Type 2 entries are built but never attached to the document.
                                switch (ctlType)
                                {
                                    case 0:
                                        //*****Append to the page detail section*****
                                        pageDetCtlListNode.AppendChild(xc);
                                        break;
                                    case 1:
                                        pageDetWebPartNode.AppendChild(xc);
                                        break;
                                    case 2:
                                        break;
                                }

                                // Reached only when the entry built without throwing. It keeps the
                                // index into alTimeStart and alTimeEnd moving with the processed
                                // entries.
                                i = i + 1;
                            }
                            catch (Exception ex)
                            {
                                AddLogException(ex);
                            }
                        }
                        XmlNode numWebPartsNode = Document.CreateNode(XmlNodeType.Element, "NumberOfWebParts", "");
                        int k = numOfParts;
                        numWebPartsNode.InnerText = numOfParts.ToString(CultureInfo.InvariantCulture);
                        pageSumNode.AppendChild(numWebPartsNode);

                        XmlNode avgWebPartExecNode = Document.CreateNode(XmlNodeType.Element, "AvgWebPartExecTime", "");
                        // Average web part time in seconds: 3 parts totalling 1500 ms give 1500 /
                        // 1000 / 3 = 0.5. With no web parts k is 0, so 0/0 gives NaN, which is
                        // written as "NaN".
                        double avgWebPartExecTimeSec = dWPRT / 1000 / k;
                        avgWebPartExecNode.InnerText = avgWebPartExecTimeSec.ToString(CultureInfo.InvariantCulture);
                        pageSumNode.AppendChild(avgWebPartExecNode);

                        // performanceDataNode is already the root. AppendChild removes it and adds
                        // it back, so it remains the only root element.
                        Document.AppendChild(performanceDataNode);

                        //Call the function to insert HTML data
                        Document = InsertHtmlData(Document);
                    }
                }
            }
            catch (Exception ex)
            {
                // If the failure came before the root was appended, the document is empty and
                // copyLogs below throws into Page_Unload's catch.
                AddLogException(ex);
            }
            
            copyLogs(Document);
            return Document.OuterXml.ToString();
        }

        /// <summary>
        /// Called from Page_Load in timing mode. It hooks every control through BuildData and then
        /// records the full request URL for SaveData.
        /// </summary>
        protected void GetMossPerf()
        {
            //Global variables increment and the total time it takes it load everything.
            Page thisPage = this.Page;
            int cntrls = thisPage.Controls.Count;

            BuildData(thisPage);

            _Url = thisPage.Request.Url.ToString();
        }

        ///<summary>
        /// Builds the Control ArrayList containing the page's controls, subcontrols and webparts,
        /// and their start/stop arrays
        ///</summary>
        protected void BuildData(Page page)
        {
            // Replaces alCtlList with the entries gathered on this pass.
            alCtlList = FindAllControls(page);
        }

        /// <summary>
        /// Callback type that RecurseControls applies to each control it visits.
        /// </summary>
        protected delegate void FindControlDelegate(Control control);

        ///<summary> Finds all the Contols on the page. </summary>
        protected ArrayList FindAllControls(Page page)
        {
            ArrayList ctls = new ArrayList();
            alTimeStart = new ArrayList();
            alTimeEnd = new ArrayList();

            try
            {
                // PageUrl has no query string, so the fetched copy carries no ideraspdmact value
                // and renders as an ordinary page, not as another report. A failure in the fetch
                // or in resource timing is logged, and control hooking still goes ahead.
                GetCurrentPage(PageUrl);
                showLoadingTime();
            }
            catch (Exception ex)
            {
                AddLogException(ex);
            }

            // anonymous delegate, called recursively for every control on the page
            FindControlDelegate del = delegate(Control control)
            {
                // Skips HTML controls, literals, script managers and any ClientID containing
                // "_Place". RecurseControls still walks the children of skipped controls, because
                // the skip only affects this callback.
                if (control.GetType().ToString().Contains("System.Web.UI.HtmlControls") ||
                    control.ClientID.Contains("_Place") ||
                    control.GetType().ToString().Contains("LiteralControl") ||
                    control.GetType().ToString().Contains("EncodedLiteral") ||
                    control.GetType().ToString().Contains("ScriptManager"))
                {
                    // skip these control types.
                }
                else
                {
                    string curControl = control.ID;
                    
                    // if web part do the below ==================
                    try
                    {
                        // The cast throws for anything that is not a WebPart, so ordinary controls
                        // are recorded by the catch as "ClientID;TypeName". A web part with an
                        // empty title uses its ID from the last '_' on: "ctl00_wp1" gives
                        // "_wp1;WebPart".
                        System.Web.UI.WebControls.WebParts.WebPart webPart = (System.Web.UI.WebControls.WebParts.WebPart)control;
                        if (webPart.Title.Length > 0)
                            ctls.Add(webPart.Title + ";WebPart");
                        else
                            ctls.Add(control.ID.Substring(control.ID.LastIndexOf("_")) + ";WebPart");
                    }
                    catch
                    {
                        ctls.Add(control.ClientID + ";" + control.GetType().ToString());
                    }
                    // Renders the control now to measure its size. A duplicate ClientID makes Add
                    // throw into RecurseControls' catch before the Load and Unload handlers below
                    // are attached.
                    htSizes.Add(control.ClientID, HTMLSize(control));
                    // end if web part do the above =================

                    // Attach Page-handlers to measure the
                    // control's render-time.
                    control.Load += new EventHandler(c_Load);
                    // c_Load and c_Unload write matching start and end stamps into the shared
                    // lists, keyed by ClientID.
                    control.Unload += new EventHandler(c_Unload);
                }
            };

            // Recurse through all controls
            foreach (Control c in page.Controls)
            {
                RecurseControls(c.Controls, del);
            }

            // Get the page's webpart controls
            try
            {
                // The full URL, query string included, opens the site and web, and the limited web
                // part manager reads the shared-scope web parts of that page.
                string fullURL = page.Request.Url.ToString();

                // create a reference to the root site collection
                using (SPSite site = new SPSite(fullURL))
                {
                    using (SPWeb web = site.OpenWeb())
                    {

                        SPLimitedWebPartManager manager = web.GetLimitedWebPartManager(fullURL, System.Web.UI.WebControls.WebParts.PersonalizationScope.Shared);
                        foreach (System.Web.UI.Control wp in manager.WebParts)
                        {

                            // global control and attribs array to record rendering details
                            string appAssembly = wp.GetType().Assembly.FullName.Substring(0, wp.GetType().Assembly.FullName.IndexOf(","));
                            //*****WEB PART CONTROL TO TEST*****
                            System.Web.UI.WebControls.WebParts.WebPart pRTWebPart = (System.Web.UI.WebControls.WebParts.WebPart)wp;
                            ctls.Add(pRTWebPart.Title + ";WebPart");
                            // Same conversion as in SaveData, so the htSizes key matches the
                            // ControlID written there: "g_ab12_cd34" gives "ab12-cd34".
                            string wpID = wp.ID.Substring(wp.ID.IndexOf("g_") + 2);
                            wpID = wpID.Replace('_', '-');
                            htSizes.Add(wpID, HTMLSize(wp));
                            // Web parts found here are timed by title through part_PreRender and
                            // part_Unload, and not by ClientID.
                            wp.Load += new EventHandler(part_PreRender);
                            wp.Unload += new EventHandler(part_Unload);
                        } // end foreach webpart

                    } // end opening subweb
                }
            }
            catch (Exception ex)
            {
                AddLogException(ex);
            }

            return ctls;
        }

        ///<summary> Recursively walks a control collection </summary>
        protected void RecurseControls(ControlCollection controls, FindControlDelegate callback)
        {
            foreach (Control c in controls)
            {
                try
                {
                    callback(c);

                    if (c.Controls.Count > 0)
                    {
                        string ctlTest = c.GetType().ToString();
                        // Exact comparison on the type's full name. Controls of that type are
                        // passed to the callback, but their children are not walked.
                        if (ctlTest == "Melretro.SPPerfMon.Standard.Controls")
                        {
                           // don't record
                        }
                        else
                        {
                            RecurseControls(c.Controls, callback);
                        }

                    }
                }
                catch (Exception ex)
                {
                    AddLogException(ex);
                }
            }
        }

        /// <summary>
        /// Returns the control's rendered markup size in kilobytes as an invariant string. ASCII
        /// encoding gives one byte per character, so 2048 characters give "2".
        /// </summary>
        protected string HTMLSize(Control control)
        {
            // here we need to write out the web controls to a string so we can determine
            // the actual size of each. The following logic accounts for controls that are 
            // contained within an HtmlForm

            StringBuilder controlText = new StringBuilder();
            System.IO.TextWriter tw = new System.IO.StringWriter(controlText);
            HtmlTextWriter ctlWriter = new HtmlTextWriter(tw);

            try
            {
                // If rendering throws partway, whatever text was already written is still counted
                // below.
                control.RenderControl(ctlWriter);

                // dummy page attachment is needed when the control must be
                // physically or logically contained within an HtmlForm tag
            }
            catch
            {
                // This is almost certainly not needed here, as all controls coming in
                // should have already been initialized and rendered at least once.
                if (control.Parent == null)
                {
                    // Used only when rendering threw and the control has no parent. The control is
                    // placed in a new form on a DummyPage and rendered from there.
                    DummyPage dummyPage = new DummyPage();
                    HtmlForm dummyForm = new HtmlForm();
                    dummyForm.Controls.Add(control);
                    dummyPage.Controls.Add(dummyForm);
                    dummyForm.RenderControl(ctlWriter);
                }
            }
            //*****Convert the text to ascii and stream it to
            //***converted version which allows us to monitor the byte count
            string convBody = controlText.ToString();
            byte[] encodedDataAsBytes = System.Text.Encoding.ASCII.GetBytes(convBody);
            System.IO.MemoryStream ms = new System.IO.MemoryStream(encodedDataAsBytes);

            return ((System.Convert.ToDouble(ms.Length) / 1024).ToString(CultureInfo.InvariantCulture));
        }

        // Appends the HTML node data gathered from the page to the main XML output node.
        // Slow, but works for now.
        protected XmlDocument InsertHtmlData(XmlDocument Document)
        {
            XmlDocument xDoc = Document;

            XmlNode pageDetListNode = xDoc.SelectSingleNode("PerformanceData/PageDetails/HTMLControls");
            //*****Append the HTML Control data for WSS and MOSS 2007 DPMs
            long pStart = _PageStart.Ticks;
            long pEnd = _PageEnd.Ticks;
            long pDiff = pEnd - pStart;
            TimeSpan tSpan;
            tSpan = System.TimeSpan.FromTicks(pDiff);

            // Same format as SaveData: only the seconds part and three millisecond digits, so 3 s
            // 7 ms gives "3.007".
            string pageRenderTimeStr = tSpan.Seconds.ToString(CultureInfo.InvariantCulture) + "." + tSpan.Milliseconds.ToString("D3", CultureInfo.InvariantCulture);

            try
            {
                // dPageTime is kept in a field and divides every resource time below.
                dPageTime = System.Convert.ToDouble(pageRenderTimeStr);
            }
            catch (Exception ex)
            {
                AddLogMessage("Error converting PageTime " + pageRenderTimeStr + " to double.");
                dPageTime = 0.0;
            }

            //*****Loop Through the ArrayList*****
            foreach (string strTiming in alHtmlST)
            {
                try
                {
                    //Split the start/stop list
                    string[] strRaw = strTiming.Split(';');

                    //Create a new node for each item in the list
                    XmlNode xc = xDoc.CreateNode(XmlNodeType.Element, "Control", "");

                    //Insert the name attribute
                    XmlAttribute xc_attribute2 = xDoc.CreateAttribute("ControlName");
                    xc_attribute2.Value = strRaw[0].ToString().Substring(strRaw[0].ToString().LastIndexOf("/") + 1);
                    xc.Attributes.Append(xc_attribute2);

                    //Insert the GUID attribute
                    XmlAttribute xc_cid = xDoc.CreateAttribute("ControlID");
                    // Resource entries carry no id or start and end stamps. These fields are
                    // written empty so every Control node has the same shape.
                    xc_cid.Value = "";
                    xc.Attributes.Append(xc_cid);

                    //Insert the start value
                    XmlNode xc_start = xDoc.CreateNode(XmlNodeType.Element, "StartTime", "");
                    xc_start.InnerText = "";
                    xc.AppendChild(xc_start);

                    //Insert the stop value
                    XmlNode xc_stop = xDoc.CreateNode(XmlNodeType.Element, "EndTime", "");
                    xc_stop.InnerText = "";
                    xc.AppendChild(xc_stop);

                    XmlNode xc_type = xDoc.CreateNode(XmlNodeType.Element, "ControlType", "");
                    xc_type.InnerText = "HTMLControl";
                    xc.AppendChild(xc_type);

                    //Insert the render time
                    XmlNode xc_rtime = xDoc.CreateNode(XmlNodeType.Element, "RenderTime", "");

                    double htmlrenderDiffDec = 0.0;
                    try
                    {
                        htmlrenderDiffDec = System.Convert.ToDouble(strRaw[1].ToString());
                    }
                    catch (Exception ex)
                    {
                        AddLogMessage("Error converting ctlAttrib[1].ToString() " + strRaw[1].ToString() + " to double.");
                        htmlrenderDiffDec = 0.0;
                    }

                    // showLoadingTime stored whole milliseconds; dividing by 1000 gives seconds,
                    // so "350" becomes 0.35.
                    htmlrenderDiffDec = htmlrenderDiffDec / 1000;
                    xc_rtime.InnerText = htmlrenderDiffDec.ToString(CultureInfo.InvariantCulture);
                    xc.AppendChild(xc_rtime);

                    //Control percentage of load weight calculation
                    XmlNode xc_wgt = xDoc.CreateNode(XmlNodeType.Element, "ExecWeight", "");

                    // 0.35 s in a 2.0 s page gives 17.5. With dPageTime 0, the result is Infinity
                    // or NaN and no exception is thrown.
                    double cloadWeight = htmlrenderDiffDec / dPageTime * 100;
                    xc_wgt.InnerText = cloadWeight.ToString(CultureInfo.InvariantCulture);
                    xc.AppendChild(xc_wgt);

                    //Control percentage of page size
                    double cSize = 0.0;
                    try
                    {
                        // A size of 0 is stored by showLoadingTime as an empty field, because the
                        // "##.##" format prints nothing for zero. It is read back here as 0.
                        if (!string.IsNullOrEmpty(strRaw[2].ToString()))
                        {
                            cSize = System.Convert.ToDouble(strRaw[2].ToString());
                        }
                        else
                        {
                            cSize = 0.0;
                        }
                    }
                    catch (Exception ex)
                    {
                        AddLogMessage("Error converting ctlAttrib[2].ToString() " + strRaw[2].ToString() + " to double.");
                        cSize = 0.0;
                    }

                    XmlNode xc_ctlSize;
                    xc_ctlSize = xDoc.CreateNode(XmlNodeType.Element, "ObjectSize", "");
                    xc_ctlSize.InnerText = cSize.ToString(CultureInfo.InvariantCulture);
                    xc.AppendChild(xc_ctlSize);

                    XmlNode xc_ctlSizeWgt;
                    xc_ctlSizeWgt = xDoc.CreateNode(XmlNodeType.Element, "ObjectWeight", "");
                    // Share of the total page size, which already includes this resource's own
                    // kilobytes.
                    double dSizeWgt = cSize / dPageSize * 100;

                    xc_ctlSizeWgt.InnerText = dSizeWgt.ToString(CultureInfo.InvariantCulture);
                    xc.AppendChild(xc_ctlSizeWgt);

                    //*****Append to the html node*****
                    pageDetListNode.AppendChild(xc);
                }
                catch (Exception ex)
                {
                    AddLogException(ex);
                }
            }
            return xDoc;
        }

        /// <summary>
        /// Records the page's character count, then collects src URLs from elements that have a
        /// background, lowsrc or src attribute. Only "src" is passed to ParseLink, so elements with
        /// only background or lowsrc add nothing. HtmlAgilityPack's SelectNodes returns null when
        /// nothing matches; the foreach then throws into FindAllControls' catch.
        /// </summary>
        protected void DoStuffWithHtml(string sHtmlFile)
        {
            htmloutput = sHtmlFile;
            _htmlFileSize = sHtmlFile.Length.ToString(CultureInfo.InvariantCulture);

            //*****Load the HTML data into something we can parse:
            HtmlDocument doc = new HtmlDocument();
            doc.LoadHtml(htmloutput);

            //*****Query the DOM for certain nodes:
            HtmlNodeCollection CCollection = doc.DocumentNode.SelectNodes("//*[@background or @lowsrc or @src]");
            foreach (HtmlNode lnk in CCollection)
            {
                //*****parse this link & store in an list:
                ParseLink(lnk, "src");
            }
        }

        /// <summary>
        /// Stores the attribute value without its query string in alMstCtlList. Values that do not
        /// contain "http" get sRootUrl in front. The "href" check only applies when name is "href"
        /// and the node is not a link element.
        /// </summary>
        protected void ParseLink(HtmlNode node, string name)
        {
            HtmlAttribute htmlatt = node.Attributes[name];
            if (null == htmlatt)
                return;

            if ("href" == name && "link" != node.Name)
                return;

            ////*****Make sure are going to look at the HTML of only the first page
            string[] strSplit = htmlatt.Value.Split('?');

            // "/x.js?rev=2" is checked as "/x.js". The check compares that raw value with what was
            // stored, which matches only when no prefix was added.
            if (!alMstCtlList.Contains(strSplit[0]))
            {
                if (!strSplit[0].Contains("http"))
                    alMstCtlList.Add(sRootUrl + strSplit[0]);
                else
                    alMstCtlList.Add(strSplit[0]);
            }
        }

        /// <summary>
        /// Fetches the page with the current process's default credentials and keeps its body for
        /// parsing. The "?" check in showLoadingTime and the prefix for relative paths both depend
        /// on _BaseURL, set here first.
        /// </summary>
        protected void GetCurrentPage(string sURL)
        {
            _BaseURL = sURL.Substring(0, sURL.LastIndexOf("/"));
            StringBuilder mssSp = new StringBuilder();
            Byte[] readBuff = new Byte[8192];

            HttpWebRequest WebReq = (HttpWebRequest)WebRequest.Create(sURL);
            WebReq.Method = "GET";
            WebReq.Credentials = CredentialCache.DefaultCredentials;
            HttpWebResponse resp = null;

            try
            {
                // Any failure triggers exactly one retry. A second failure propagates to
                // FindAllControls, which logs it.
                resp = (HttpWebResponse)WebReq.GetResponse();
            }
            catch
            {
                resp = (HttpWebResponse)WebReq.GetResponse();
            }

            Stream rst = resp.GetResponseStream();
            string strTemp = null;
            int count = 0;

            do
            {
                // Reads 8 KB chunks until Read returns 0 and decodes each chunk as ASCII.
                count = rst.Read(readBuff, 0, readBuff.Length);

                if (count != 0)
                {
                    strTemp = System.Text.Encoding.ASCII.GetString(readBuff, 0, count);
                    mssSp.Append(strTemp);
                    // The page size comes from the Content-Length header, not from the bytes read:
                    // 51200 gives 50 KB. An absent header gives ContentLength -1, so -1/1024. The
                    // value is set only if at least one chunk arrived.
                    dPageSize = System.Convert.ToDouble(resp.ContentLength) / 1024;
                }
            }

            while (count > 0);
            resp.Close();

            PageContents = mssSp.ToString();
            DoStuffWithHtml(PageContents);
        }

        /// <summary>
        /// Times a GET for each collected resource URL and adds its Content-Length to dPageSize.
        /// The response body is never read, so the time covers the request until the response
        /// arrives and is closed. A failed request still gets a time entry, with size 0.
        /// </summary>
        protected void showLoadingTime()
        {
            //********************************
            //Show the loading times of all the CSS / JS / HTML
            //that makes up the page...
            //********************************
            foreach (string strItem in alMstCtlList)
            {
                string strHtmlSS = strItem;
                string strHtmlST = "";
                if (strHtmlSS.Contains("?"))
                {
                    // Drops any query string. Relative paths then get _BaseURL in front.
                    strHtmlSS = strHtmlSS.Substring(0, strHtmlSS.IndexOf("?"));
                }
                if (!strHtmlSS.Contains("http"))
                {
                    strHtmlSS = _BaseURL + strHtmlSS;
                }

                // Add throws if two resources end up at the same URL. That ends the loop, and
                // FindAllControls logs the exception.
                htControls.Add(strHtmlSS, "Start");

                HttpWebRequest WebReq = (HttpWebRequest)WebRequest.Create(strHtmlSS);

                //Get HTML Page 2
                bool sameHost = string.Equals(WebReq.RequestUri.Host, this.Page.Request.Url.Host, StringComparison.OrdinalIgnoreCase);
                // Default credentials are sent only to the host of the current request; resources
                // on other hosts are requested without credentials.
                WebReq.Credentials = sameHost ? CredentialCache.DefaultCredentials : null;
                WebReq.Method = "GET";
                WebReq.PreAuthenticate = sameHost;
                WebReq.ProtocolVersion = HttpVersion.Version10; //1.0

                DateTime StartTime2 = DateTime.Now;
                strHtmlST = strHtmlST + strHtmlSS;
                alHtmlTimeStart.Add(StartTime2);
                // Start and end lists both get the start time here, and the end list is not
                // updated afterwards.
                alHtmlTimeEnd.Add(StartTime2);
                alHtmlSS.Add(strHtmlSS);

                double k = 0.0;
                try
                {
                    HttpWebResponse Resp2 = (HttpWebResponse)WebReq.GetResponse();

                    Stream rst2 = Resp2.GetResponseStream();
                    long x = Resp2.ContentLength;
                    string ffdd = x.ToString(CultureInfo.InvariantCulture);
                    // Content-Length in KB: 12800 gives 12.5. An absent header gives -1/1024, and
                    // that is also added to dPageSize.
                    double f = System.Convert.ToDouble(ffdd) / 1024;
                    dPageSize = dPageSize + f;
                    k = f;
                    Resp2.Close();
                }
                catch(Exception ex)
                {
                    k = 0;
                }

                DateTime EndTime2 = DateTime.Now;
                TimeSpan idleSpanTwo = EndTime2 - StartTime2;
                strHtmlST = strHtmlST + ";" + idleSpanTwo.TotalMilliseconds.ToString("F0") + ";" + k.ToString("##.##");
                alHtmlST.Add(strHtmlST);
                htControls[strHtmlSS] = "End";
            }
        }

        //
        protected bool ValidateLicense()
        {
            bool status = true;

            bLicense = true;
            // This text appears only in Page_Unload's LicenseError branch, which runs when
            // bLicense is false.
            sLicenseStatus = "License is invalid or expired.  Please contact Melretro support now!";

            sFarmId = SPFarm.Local.Id.ToString();
            sConfigDatabase = SPFarm.Local.Farm.Name;
            try
            {
                // Any exception in this chain leaves the server address empty.
                sConfigDatabaseServer = SPFarm.Local.Services.GetValue<SPWebService>("").DefaultDatabaseInstance.Server.Address;
            }
            catch
            {
                // No DB server, leave empty
            }

            // wfeCount
            wfeCount = 0;
            try
            {
                foreach (SPServer server in SPFarm.Local.Servers)
                {
                    // Counts servers whose role is not Invalid and that have at least one
                    // SPWebServiceInstance. The break counts each server at most once. The type
                    // name must match exactly, so derived types are not counted.
                    if (server.Role != SPServerRole.Invalid)
                    {

                        foreach (SPServiceInstance serviceInstance in server.ServiceInstances)
                        {
                            if (serviceInstance.GetType().Name == "SPWebServiceInstance")
                            {
                                wfeCount++;
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                AddLogException(ex);
            }

            sLicenseKey = "";
            try
            {
                // A missing appSettings entry gives null, ToString throws, the exception is logged
                // and the key stays empty.
                sLicenseKey = System.Configuration.ConfigurationSettings.AppSettings["MelretroLicense"].ToString();
            }
            catch (Exception ex)
            {
                AddLogException(ex);
            }

            bLicense = status;
            return status;
        }

        //
        protected void PageOutput(string Output)
        {

            System.Web.HttpContext.Current.Response.Clear();
            System.Web.HttpContext.Current.Response.ContentType = "text/xml";
            System.Web.HttpContext.Current.Response.ContentEncoding = System.Text.Encoding.UTF8;
            System.Web.HttpContext.Current.Response.Write(Output);
        }

        #region Event Handlers

        /// <summary>
        /// Stamps the unload time for a control hooked in FindAllControls. It appends
        /// ";end;Type;ClientID;" to every alST entry whose alSS key equals this ClientID, and
        /// stores the stamp in alTimeEnd at the same index.
        /// </summary>
        private void c_Unload(Object sender, EventArgs e)
        {
            //For execution timing, the .Net framework
            //will call this method many times in succession,
            //for the same control.  We need to record a single,
            //correct result.  

            Control currCtl = (Control)sender;
            // A full collection runs before the time is taken, so its cost does not fall inside
            // any measured span that ends here.
            GC.Collect(2);

            DateTime dateMARKS;
            dateMARKS = new System.DateTime();
            dateMARKS = System.DateTime.Now;

            string cLoadLineName = currCtl.ClientID;
            bool isWebPart = false;
            System.Web.UI.WebControls.WebParts.WebPart currWebPart = null;

            if (sender is System.Web.UI.WebControls.WebParts.WebPart)
            {
                currWebPart = (System.Web.UI.WebControls.WebParts.WebPart)sender;
                isWebPart = true;
            }
            else
            {
                isWebPart = false;
            }

            int s = 0;
            try
            {
                foreach( String st in alSS)
                {
                    if (st == cLoadLineName)
                    {
                        if (isWebPart)
                        {
                            // If the event fires again for the same control, another segment is
                            // appended. SaveData reads only the first five fields, so the first
                            // end stamp is kept in the text, while alTimeEnd holds the latest one.
                            alST[s] = alST[s] + ";" + dateMARKS + ";WebPart;" + currWebPart.ClientID + ";";
                        }
                        else
                        {
                            alST[s] = alST[s] + ";" + dateMARKS + ";WebControl;" + currCtl.ClientID + ";";
                        }
                        alTimeEnd[s] = dateMARKS;
                    }
                    s = s + 1;
                }
            }
            catch (Exception ex)
            {
                AddLogException(ex);
            }
        }

        /// <summary>
        /// Records the load time for a hooked control. It appends together to alTimeStart,
        /// alTimeEnd, alSS and alST so that all four lists keep the same index.
        /// </summary>
        private void c_Load(Object sender, EventArgs e)
        {
            //For execution timing, the .Net framework
            //will call this method many times in succession,
            //for the same control.  We need to record a single,
            //correct result.  
            try
            {
                bool isWebPart = false;
                System.Web.UI.WebControls.WebParts.WebPart currWebPart = null;

                if (sender is System.Web.UI.WebControls.WebParts.WebPart)
                {
                    currWebPart = (System.Web.UI.WebControls.WebParts.WebPart)sender;
                    isWebPart = true;
                }
                else
                {
                    isWebPart = false;
                }

                Control pageControl = (Control)sender;
                // The text before the first comma of the assembly's full name is its simple name.
                // Controls from the named assembly are not timed.
                string appAssembly = pageControl.GetType().Assembly.FullName.Substring(0, pageControl.GetType().Assembly.FullName.IndexOf(","));

                if (appAssembly != "Melretro.SPPerfMon.Standard.Controls")
                {
                    DateTime dateMARKS;
                    dateMARKS = new System.DateTime();
                    dateMARKS = System.DateTime.Now;

                    Control currCtl = (Control)sender;
                    string cLoadLineName = currCtl.ClientID;

                    //PAGE LOAD LINE STUFF
                    alTimeStart.Add(dateMARKS);
                    // The end slot starts equal to the start. An entry its unload never updates
                    // therefore gets a render time of 0.
                    alTimeEnd.Add(dateMARKS);
                                 
                    if (isWebPart)
                    {
                        alSS.Add(cLoadLineName);
                        // Web parts show their Title as the name, while the key is still the
                        // ClientID, so c_Unload can match the entry.
                        alST.Add(currWebPart.Title + ";" + dateMARKS);
                    }
                    else
                    {
                        alSS.Add(cLoadLineName);
                        alST.Add(cLoadLineName + ";" + dateMARKS);
                    }
                }
            }
            catch (Exception ex)
            {
                AddLogException(ex);
            }
        }
        #endregion

        /// <summary>
        /// Runs on a web part's Load, as attached in FindAllControls, and opens a timing entry
        /// keyed by the part's title. All four lists get an element, which keeps their indices
        /// aligned with entries from c_Load.
        /// </summary>
        private void part_PreRender(Object sender, EventArgs e)
        {
            //For execution timing, the .Net framework
            //will call this method many times in succession,
            //for the same control.  We need to record a single,
            //correct result.  
            try
            {
                DateTime dateMARKS;
                dateMARKS = new System.DateTime();
                dateMARKS = System.DateTime.Now;

                System.Web.UI.WebControls.WebParts.WebPart currCtl = (System.Web.UI.WebControls.WebParts.WebPart)sender;
                string cTitleName = currCtl.Title;
                
                //PAGE LOAD LINE STUFF
                alTimeStart.Add(dateMARKS);
                alTimeEnd.Add(dateMARKS);
                alSS.Add(cTitleName);
                // The text stamp comes from a second DateTime.Now call, so it can differ slightly
                // from the alTimeStart value.
                alST.Add(cTitleName + ";" + System.DateTime.Now);
            }
            catch (Exception ex)
            {
                AddLogException(ex);
            }
        }

        /// <summary>
        /// Takes the unload time first, reads the part's Title and ID, disposes the part, and then
        /// closes its timing entry by title. A SharePoint web part is tried first; if that cast
        /// throws, the catch handles it as an ASP.NET web part.
        /// </summary>
        private void part_Unload(Object sender, EventArgs e)
        {
            DateTime dateMARKS = System.DateTime.Now;
            string partID = "";
            string partTitle = "";
            try
            {
                Microsoft.SharePoint.WebPartPages.WebPart currCtl = (Microsoft.SharePoint.WebPartPages.WebPart)sender;

                partTitle = currCtl.Title;
                partID = currCtl.ID;

                currCtl.Dispose();
            }
            catch
            {
                System.Web.UI.WebControls.WebParts.WebPart lctlPart = (System.Web.UI.WebControls.WebParts.WebPart)sender;
                partID = lctlPart.ID;
                partTitle = lctlPart.Title;
                lctlPart.Dispose();
            }

            part_UpdateArray(partTitle, dateMARKS, partID);
        }

        //Perform the actual rending time calculations
        protected void part_UpdateArray(string ControlTitle, DateTime DateDisposed, string PartID)
        {
            string cName = ControlTitle;
            DateTime cDate = DateDisposed;

            //Loop through each arraylist looking for our control begin and end EventItems
            int cCounter = 0;

            try
            {
                if (cName != "")
                {
                    foreach (string sControlName in alSS)
                    {
                        //If a match is found...
                        if (sControlName == cName)
                        {
                            // The appended text uses a fresh DateTime.Now, while alTimeEnd gets
                            // the stamp taken before the part was disposed. SaveData computes
                            // RenderTime from alTimeEnd.
                            alST[cCounter] = alST[cCounter] + ";" + System.DateTime.Now + ";WebPart;" + PartID + ";";
                            alTimeEnd[cCounter] = cDate;
                        }
                        cCounter = cCounter + 1;
                    }
                }
            }
            catch (Exception ex)
            {
                AddLogException(ex);
            }
            // A full collection runs after each web part unload, just as c_Unload does before
            // taking its stamp.
            System.GC.Collect();
        }

        #region Event Handlers

        /// <summary>
        /// Start of the measured span, taken in the page's Init.
        /// </summary>
        private void Page_Init(Object sender, EventArgs e)
        {
            //For execution timing, the .Net framework
            //observes the time taken to complete lifecycles
            //here, we record the initial time start
            _PageStart = DateTime.Now;
        }

        /// <summary>
        /// Picks the mode from the ideraspdmact value: "true" for page timing, and "topo", "aamap"
        /// or "pagescan" for farm reports. Page_Unload is hooked only for these values, so any
        /// other value, or none, leaves the page response untouched.
        /// </summary>
        private void Page_Load(Object sender, EventArgs e)
        {
            Page thisPage = this.Parent.Page;

            try
            {
                // A missing parameter makes ToString throw. The exception is logged and no mode is
                // set.
                string sOption = this.Page.Request["ideraspdmact"].ToString();

                if (sOption == "true")
                {
                    _doingWhat = DoingPageLoad;
                    bLicense = true;

                    this.Page.Unload += new EventHandler(this.Page_Unload);

                    SPControlMode currMode = SPContext.Current.FormContext.FormMode;
                    // In Edit form mode no controls are hooked, so SaveData reports empty lists
                    // and a control count of 0.
                    if (currMode.ToString() != "Edit")
                    {
                        GetMossPerf();
                    }

                    SPWeb currWeb = SPContext.Current.Web;
                    Hashtable propHash = new Hashtable();
                    Hashtable currProps = currWeb.AllProperties;
                }
                else
                {
                    if (sOption == "topo")
                    {
                        _doingWhat = DoingGatherTopology;
                        bLicense = true;
                        this.Page.Unload += new EventHandler(this.Page_Unload);
                    }
                    else
                    {
                        if (sOption == "aamap")
                        {
                            _doingWhat = DoingAlternateAccessMapping;
                            bLicense = true;
                            this.Page.Unload += new EventHandler(this.Page_Unload);
                        }
                        else
                        {
                            if (sOption == "pagescan")
                            {
                                _doingWhat = DoingGatherHomePages;
                                bLicense = true;
                                this.Page.Unload += new EventHandler(this.Page_Unload);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                AddLogException(ex);
            }
        }

        /// <summary>
        /// Stamps the end time, builds the report for the chosen mode and replaces the response
        /// with it. An empty result, or any exception, writes the log document in its place.
        /// </summary>
        private void Page_Unload(Object sender, EventArgs e) 
        {
            if (bLicense)
            {
                //For execution timing, the .Net framework
                //observes the time taken to complete lifecycles
                //here, we record the final time end
                _PageEnd = DateTime.Now;
                try
                {
                    switch (_doingWhat)
                    {
                        case DoingPageLoad:
                            sOutput = SaveData();
                            break;
                        case DoingGatherTopology:
                            sOutput = GatherTopology();
                            break;
                        case DoingAlternateAccessMapping:
                            sOutput = GatherAAMapping();
                            break;
                        case DoingGatherHomePages:
                            sOutput = GatherHomePages();
                            break;
                    }
                    
                    // sOutput starts empty, so modes that produced nothing fall through to the log
                    // document.
                    if (sOutput != "")
                    {
                        PageOutput(sOutput);
                    }
                    else
                    {
                        PageOutput(_logDoc.OuterXml.ToString());
                    }
                }
                catch (Exception ex)
                {
                    AddLogException(ex);
                    PageOutput(_logDoc.OuterXml.ToString());
                }
            }
            else
            {
                // Writes the status text inside a LicenseError element in place of a report.
                string noMoreLicense = "<LicenseError>" + sLicenseStatus + "</LicenseError>";
                PageOutput(noMoreLicense);
            }
        }
        #endregion
    }
}
