/*
 * Drives the PageUtil command-line tool, mostly as a separate process whose standard output is
 * checked. Commands that talk to the collection service share a CollectionService fixture, which
 * puts a service with a working repository on the fixed remoting port. Commands that only read
 * pages share a PageServer fixture. The scan test instead calls PageUtil's Main inside this
 * process, so that it sees a SharePoint farm built here through SPFarm.Local.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Xml;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using Tests.WebPart;
using Xunit;

namespace Tests.PageUtil
{
    /// <summary>
    /// The collection service of this machine on the SQL Server stand-in, started in console mode
    /// with its own settings, and remoting on tcp://localhost:5292 where PageUtil calls it.
    /// </summary>
    public sealed class CollectionService : Tests.Service.ServiceOnRepository
    {
        /// <summary>
        /// Passes the fixed port to the protected ServiceOnRepository constructor in place of the
        /// free port its default constructor would pick.
        /// </summary>
        public CollectionService() : base(5292)
        {
        }
    }

    internal static class PageUtilProgram
    {
        /// <summary>Runs PageUtil.exe with the arguments and returns what it prints.</summary>
        public static string Run(params string[] args)
        {
            // PageUtil.exe is expected in the test output folder and is run under mono. Each
            // argument is wrapped in double quotes, but quotes inside an argument are not escaped.
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PageUtil.exe");
            ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + exe + "\" \"" + string.Join("\" \"", args) + "\"");
            start.UseShellExecute = false;
            start.RedirectStandardOutput = true;
            using (Process run = Process.Start(start))
            {
                // Output is read to its end before WaitForExit. Waiting first could block for good
                // once the child fills the output pipe. Standard error is not redirected and is
                // left out of the result.
                string output = run.StandardOutput.ReadToEnd();
                run.WaitForExit();
                return output;
            }
        }

        /// <summary>
        /// GetTempFileName creates an empty file. Deleting it leaves a unique path that does not
        /// exist yet, so a test can tell whether PageUtil wrote it.
        /// </summary>
        public static string TempFile()
        {
            string path = Path.GetTempFileName();
            File.Delete(path);
            return path;
        }
    }

    /// <summary>PageUtil's commands that call the collection service.</summary>
    public class PageUtilServiceTests : IClassFixture<CollectionService>
    {
        private readonly CollectionService service;

        public PageUtilServiceTests(CollectionService service)
        {
            this.service = service;
        }

        [Fact]
        public void ImportAddsTheFilesPagesToTheFarmReportsThoseItCannotAddAndExportWritesThemBack()
        {
            int farm = service.AddFarm("PageUtil farm");
            string[] urls = { "http://localhost/default.aspx", "http://localhost/news/default.aspx", "http://localhost/team/default.aspx" };
            string input = PageUtilProgram.TempFile(), output = PageUtilProgram.TempFile();
            // Four pages, the last with an address that is not a URI, so three should be added and
            // one reported.
            File.WriteAllText(input, "<PageUtil><Page title=\"Home\" url=\"" + urls[0] + "\"/><Page title=\"News\" url=\"" + urls[1] + "\"/>" +
                "<Page title=\"Team\" url=\"" + urls[2] + "\"/><Page title=\"Broken\" url=\"no address\"/></PageUtil>");

            string imported = PageUtilProgram.Run("-i", input, "-f", farm.ToString());
            string exported = PageUtilProgram.Run("-e", "-o", output, "-f", farm.ToString());

            Assert.Contains("Error adding page (no address): Invalid URI", imported);
            Assert.Contains("Imported 3 pages into server.", imported);
            Assert.Contains("Saved results to file: " + output, exported);
            XmlDocument doc = new XmlDocument();
            doc.Load(output);
            List<string> saved = new List<string>();
            foreach (XmlElement page in doc.DocumentElement.SelectNodes("Page"))
                saved.Add(page.GetAttribute("url"));
            // Export must give back the three good addresses in the order they were imported.
            Assert.Equal(urls, saved);
        }

        [Fact]
        public void MetricReferenceIsReadFromTheRepository()
        {
            // -m takes no farm. The metric names it prints come from the repository that the
            // collection service created.
            string printed = PageUtilProgram.Run("-m");

            Assert.StartsWith("Melretro SharePoint diagnostic manager", printed);
            Assert.Contains("Win32_PerfRawData_PerfOS_Processor.InterruptsPersec", printed);
        }
    }

    /// <summary>PageUtil's commands that need no collection service.</summary>
    public class PageUtilTests : IClassFixture<PageServer>
    {
        private readonly PageServer _pages;

        public PageUtilTests(PageServer pages)
        {
            _pages = pages;
        }

        [Fact]
        public void ScanSavesEverySiteAndTheListsOfAllItsWebs()
        {
            string output = PageUtilProgram.TempFile();
            WebPartHost.Program.SetUpFarm("http://localhost");
            new SPSite("http://localhost").RootWeb.Lists.Add(new SPList("Wiki", "http://wiki/Home.aspx"));
            // A site collection under a managed path, whose lists' URLs are relative to the server.
            SPWeb projects = new SPWeb("http://localhost/sites/projects", "Projects");
            projects.Lists.Add(new SPList("Plans", "/sites/projects/Lists/Plans/AllItems.aspx"));
            // Casts the first service instance of the first server, and its first database, to the
            // types that hold the web application. If SetUpFarm builds the farm any other way,
            // these casts throw.
            SPDatabaseServiceInstance databases = (SPDatabaseServiceInstance)SPFarm.Local.Servers[0].ServiceInstances[0];
            ((SPContentDatabase)databases.Databases[0]).WebApplication.Sites.Add(new SPSite(projects.Url, projects));
            try
            {
                // Main is non-public and static, and is called through reflection. A PageUtil
                // process of its own would not see the farm held in SPFarm.Local.
                Type program = Assembly.Load("PageUtil").GetType("PageUtil.PageUtil");
                program.GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { new[] { "-s", "-o", output } });
            }
            finally
            {
                // Clears the farm even if Main throws, so later tests in this process start with
                // no farm.
                SPFarm.Local = null;
            }

            XmlDocument saved = new XmlDocument();
            saved.Load(output);
            List<string> pages = new List<string>();
            foreach (XmlElement page in saved.DocumentElement.ChildNodes)
                pages.Add(page.GetAttribute("title") + " " + page.GetAttribute("url"));
            // Each site comes first, then the lists of each of its webs. The absolute Wiki address
            // is kept as given, and the server-relative Plans address is prefixed with the site's
            // server.
            Assert.Equal(new[]
            {
                "http://localhost http://localhost",
                "Shared Documents http://localhost/Shared Documents/Forms/AllItems.aspx",
                "Wiki http://wiki/Home.aspx",
                "Tasks http://localhost/team/Lists/Tasks/AllItems.aspx",
                "http://localhost/sites/projects http://localhost/sites/projects",
                "Plans http://localhost/sites/projects/Lists/Plans/AllItems.aspx"
            }, pages);
        }

        [Fact]
        public void ScanOnAServerOutsideAFarmSaysSoAndWritesNoFile()
        {
            string output = PageUtilProgram.TempFile();

            // PageUtil runs as a process of its own here, where no farm has been set up, so it
            // should stop with this message before writing any output.
            Assert.Equal("Error: Local server is not joined to the SharePoint farm.", PageUtilProgram.Run("-s", "-o", output).Trim());
            Assert.False(File.Exists(output));
        }

        [Fact]
        public void LoadDiagnosticsPrintsThePage()
        {
            string printed = PageUtilProgram.Run("-d", "-l", _pages.PageUrl);

            Assert.Contains("============= Response Content ===================", printed);
            Assert.Contains("<form", printed);
        }

        [Fact]
        public void ComponentAnalysisPrintsTheWebPartsPageDetail()
        {
            string printed = PageUtilProgram.Run("-d", "-c", _pages.PageUrl);

            // Only the text after the XML marker is checked. If the marker is missing, IndexOf
            // returns -1 and Substring throws, which fails the test.
            string xml = printed.Substring(printed.IndexOf("============= Response XML Content"));
            Assert.Contains("<PerformanceData>", xml);
            Assert.Contains("<PageName>Home</PageName>", xml);
        }

        [Fact]
        public void OptionValueThatStartsWithADashIsRefused()
        {
            // The -f after -o would be taken as the file name; any value that starts with a dash
            // is refused.
            Assert.Equal("Error: Invalid option for -o argument", PageUtilProgram.Run("-e", "-o", "-f", "1").Trim());
        }

        [Fact]
        public void ImportRefusesADocumentWhoseRootIsNotPageUtil()
        {
            string input = PageUtilProgram.TempFile();
            File.WriteAllText(input, "<Pages><Page title=\"Home\" url=\"http://localhost/default.aspx\"/></Pages>");

            Assert.Contains("Error: Invalid input document.  Root element should be PageUtil", PageUtilProgram.Run("-i", input, "-f", "1"));
        }
    }
}
