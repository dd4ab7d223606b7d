using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Tests.WebPart
{
    /// <summary>
    /// Serves the example's page (examples/WebPartHost) over HTTP on loopback, as a SharePoint web
    /// server would, so that the 003 code that fetches the web part's answers reads them. Pages run
    /// in an application domain of their own, which holds the farm and the ASP.NET host settings.
    /// </summary>
    public class PageServer : IDisposable
    {
        private readonly AppDomain _domain;

        public PageServer()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            SiteUrl = "http://localhost:" + port;
            _domain = AppDomain.CreateDomain("pages", null, AppDomain.CurrentDomain.SetupInformation);
            Site = (Listener)_domain.CreateInstanceAndUnwrap(typeof(Listener).Assembly.FullName, typeof(Listener).FullName);
            Site.Start(SiteUrl);
        }

        public string SiteUrl { get; private set; }

        public string PageUrl
        {
            get { return SiteUrl + "/default.aspx"; }
        }

        /// <summary>The listener in the pages' domain.</summary>
        public Listener Site { get; private set; }

        /// <summary>
        /// Closes the listener. The pages' domain is left to end with the process: unloading a domain
        /// aborts its threads, which crashes Mono 6.8's runtime now and then.
        /// </summary>
        public void Dispose()
        {
            Site.Stop();
        }

        public class Listener : MarshalByRefObject
        {
            private readonly HttpListener _listener = new HttpListener();

            public void Start(string siteUrl)
            {
                WebPartHost.Program.SetUpFarm(siteUrl);
                _listener.Prefixes.Add(siteUrl + "/");
                _listener.Start();
                new Thread(() =>
                {
                    while (_listener.IsListening)
                    {
                        try
                        {
                            HttpListenerContext context = _listener.GetContext();
                            ThreadPool.QueueUserWorkItem(state => Answer(context));
                        }
                        catch (Exception)
                        {
                            // the listener was closed
                        }
                    }
                }) { IsBackground = true }.Start();
            }

            /// <summary>Leaves this machine out of any farm, for the answers of a server that is not joined.</summary>
            public void LeaveFarm()
            {
                Microsoft.SharePoint.Administration.SPFarm.Local = null;
            }

            public void Stop()
            {
                _listener.Close();
            }

            private static void Answer(HttpListenerContext context)
            {
                string contentType = "text/plain";
                byte[] body = new byte[0];
                string path = context.Request.Url.AbsolutePath;
                if (path.EndsWith("/") || path.EndsWith(".aspx"))
                    body = Encoding.UTF8.GetBytes(WebPartHost.Program.Serve(context.Request.Url, out contentType));
                else
                    context.Response.StatusCode = 404;
                context.Response.ContentType = contentType;
                context.Response.ContentLength64 = body.Length;
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        }
    }
}
