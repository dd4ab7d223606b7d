using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml;
using Melretro.SharePoint.DiagnosticManager.CoreServices.SharePoint;
using Xunit;

namespace Tests.Service
{
    /// <summary>
    /// The page-detail measurement the page-detail jobs make of a monitored page, against a page
    /// served on loopback: with the web part on it, the page answers the analysis request with
    /// its timings; without it, with its plain HTML.
    /// </summary>
    public class PageLoadTests
    {
        private const string Timings =
            "<PerformanceData><PageSummary><PageExecutionTime>123.5</PageExecutionTime><NumberOfWebParts>2</NumberOfWebParts></PageSummary><PageDetails/></PerformanceData>";

        /// <summary>Serves /page.aspx on loopback, answering each request by its query.</summary>
        private static HttpListener ServePage(Func<string, string> answer, out string url)
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(string.Format("http://127.0.0.1:{0}/", port));
            listener.Start();
            new Thread(() =>
            {
                HttpListenerContext context = listener.GetContext();
                byte[] body = Encoding.UTF8.GetBytes(answer(context.Request.Url.Query));
                context.Response.ContentLength64 = body.Length;
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }) { IsBackground = true }.Start();
            url = string.Format("http://127.0.0.1:{0}/page.aspx", port);
            return listener;
        }

        [Fact]
        public void PageWithTheWebPartAnswersWithItsTimings()
        {
            string url;
            XmlDocument analysis;
            using (ServePage(query => query.Contains("spdmact=true") ? Timings : "<html><body>page</body></html>", out url))
                analysis = WebsiteHelper.GetDetailedPageLoadAnalysis(url);

            Assert.Equal("PerformanceData", analysis.DocumentElement.Name);
            Assert.Equal("123.5", analysis.SelectSingleNode("/PerformanceData/PageSummary/PageExecutionTime").InnerText);
        }

        [Fact]
        public void PageWithoutTheWebPartIsNoAnalysis()
        {
            string url;
            using (ServePage(query => "<html><body><p>no web part<br></body></html>", out url))
                Assert.Throws<XmlException>(() => WebsiteHelper.GetDetailedPageLoadAnalysis(url));
        }
    }
}
