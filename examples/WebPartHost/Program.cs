// The example for the web part (007). SharePoint and IIS can't be had here, so this does their part
// for a page request and no more: it sets up a farm on the SharePoint stand-in, creates a page
// holding the PerformanceAnalyzer control, an image and a web part, runs a request for the page
// that carries the control's query flag, and prints the XML the control writes in place of the page.
//   mono WebPartHost.exe [pageUrl [flag ...]]    (flags: true, topo, pagescan; all three by default)
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Web;
using System.Web.Hosting;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using Melretro.SharePoint.DiagnosticManager.WebPart;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;

namespace WebPartHost
{
    public static class Program
    {
        public const string Flag = "ideraspdmact";

        private static readonly string WebPartID = "g_" + Guid.NewGuid().ToString().Replace('-', '_');

        public static void Main(string[] args)
        {
            string pageUrl = args.Length > 0 ? args[0] : "http://localhost/default.aspx";
            string[] flags = args.Length > 1 ? args : new string[] { pageUrl, "true", "topo", "pagescan" };
            SetUpFarm(pageUrl.Substring(0, pageUrl.LastIndexOf('/')));
            for (int i = 1; i < flags.Length; i++)
            {
                string contentType;
                Console.WriteLine("== " + pageUrl + "?" + Flag + "=" + flags[i]);
                Console.WriteLine(Serve(new Uri(pageUrl + "?" + Flag + "=" + flags[i]), out contentType));
            }
        }

        /// <summary>
        /// Joins this machine to a farm of one server (web front end and database host) with one web
        /// application, whose site collection at siteUrl has a list, a child web with a list of its
        /// own, and the page default.aspx storing one web part.
        /// </summary>
        public static void SetUpFarm(string siteUrl)
        {
            SPFarm farm = new SPFarm("SharePoint_Config", "Example farm");
            SPServer server = new SPServer(Environment.MachineName, SPServerRole.SingleServer);
            SPDatabaseServiceInstance databases = new SPDatabaseServiceInstance(server);
            SPWebApplication webApp = new SPWebApplication("SharePoint - 80");
            databases.Databases.Add(new SPContentDatabase("WSS_Content", webApp));
            server.ServiceInstances.Add(databases);
            server.ServiceInstances.Add(new SPWebServiceInstance(server));
            farm.Servers.Add(server);
            farm.Services.Add(new SPWebService("", databases));

            SPWeb root = new SPWeb(siteUrl, "Home");
            root.Lists.Add(new SPList("Shared Documents", "/Shared Documents/Forms/AllItems.aspx"));
            SPWeb team = new SPWeb(siteUrl + "/team", "Team");
            team.Lists.Add(new SPList("Tasks", "/team/Lists/Tasks/AllItems.aspx"));
            root.Webs.Add(team);
            root.PageWebParts[siteUrl + "/default.aspx"] = new System.Collections.Generic.List<System.Web.UI.WebControls.WebParts.WebPart> { CreateWebPart() };
            webApp.Sites.Add(new SPSite(siteUrl, root));
            SPFarm.Local = farm;
        }

        /// <summary>Runs a request for the page at url and returns what the page answers.</summary>
        public static string Serve(Uri url, out string contentType)
        {
            HostPages();
            StringWriter output = new StringWriter();
            HttpContext context = new HttpContext(new PageRequest(url, output));
            HttpContext.Current = context;
            try
            {
                Page page = new Page();
                HtmlForm form = new HtmlForm();
                page.Controls.Add(form);
                form.Controls.Add(new HtmlImage { Src = "/_layouts/images/logo.gif" });
                form.Controls.Add(CreateWebPart());
                form.Controls.Add(new PerformanceAnalyzer());
                page.ProcessRequest(context);
                context.Response.Flush();
            }
            finally
            {
                HttpContext.Current = null;
            }
            contentType = context.Response.ContentType;
            return output.ToString();
        }

        private static Microsoft.SharePoint.WebPartPages.WebPart CreateWebPart()
        {
            Microsoft.SharePoint.WebPartPages.WebPart part = new Microsoft.SharePoint.WebPartPages.WebPart();
            part.ID = WebPartID;
            part.Title = "Announcements";
            part.Controls.Add(new LiteralControl("<p>No announcements.</p>"));
            return part;
        }

        /// <summary>Makes this application domain the web application at "/", as IIS does for its pages.</summary>
        private static void HostPages()
        {
            AppDomain domain = AppDomain.CurrentDomain;
            if (domain.GetData(".appVPath") != null)
                return;
            domain.SetData(".appPath", domain.BaseDirectory);
            domain.SetData(".appVPath", "/");
            domain.SetData(".appId", "WebPartHost");
            domain.SetData(".hostingVirtualPath", "/");
            domain.SetData(".hostingInstallDir", RuntimeEnvironment.GetRuntimeDirectory());
        }

        /// <summary>A request for url whose answer is written to output.</summary>
        private class PageRequest : SimpleWorkerRequest
        {
            private readonly Uri _url;

            public PageRequest(Uri url, TextWriter output)
                : base(url.AbsolutePath.TrimStart('/'), url.Query.TrimStart('?'), output)
            {
                _url = url;
            }

            public override string GetServerName()
            {
                return _url.Host;
            }

            public override int GetLocalPort()
            {
                return _url.Port;
            }
        }
    }
}
