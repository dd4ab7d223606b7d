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
    /// The collection service of this machine, started in console mode with its own settings, and
    /// remoting on tcp://localhost:5292. Without SQL Server its scheduler fails to start, so each
    /// call that checks the scheduler answers with that error.
    /// </summary>
    public sealed class CollectionService : IDisposable
    {
        private readonly Process _service;

        public CollectionService()
        {
            string exe = typeof(Melretro.SharePoint.DiagnosticManager.CollectionService.CoreService).Assembly.Location;
            ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + exe + "\" true");
            start.UseShellExecute = false;
            start.RedirectStandardInput = true;
            start.RedirectStandardOutput = true;
            _service = Process.Start(start);
            _service.OutputDataReceived += (sender, e) => { };
            _service.BeginOutputReadLine();
            for (DateTime end = DateTime.Now.AddSeconds(60); ; Thread.Sleep(500))
            {
                try
                {
                    using (new TcpClient("localhost", 5292))
                        break;
                }
                catch (SocketException)
                {
                    if (DateTime.Now > end || _service.HasExited)
                        throw new Exception("The collection service did not open port 5292.");
                }
            }
        }

        public void Dispose()
        {
            // Console mode stops at the first line on its input.
            _service.StandardInput.WriteLine();
            if (!_service.WaitForExit(30000))
                _service.Kill();
        }
    }

    internal static class PageUtilProgram
    {
        /// <summary>Runs PageUtil.exe with the arguments and returns what it prints.</summary>
        public static string Run(params string[] args)
        {
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PageUtil.exe");
            ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + exe + "\" \"" + string.Join("\" \"", args) + "\"");
            start.UseShellExecute = false;
            start.RedirectStandardOutput = true;
            using (Process run = Process.Start(start))
            {
                string output = run.StandardOutput.ReadToEnd();
                run.WaitForExit();
                return output;
            }
        }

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
        public PageUtilServiceTests(CollectionService service)
        {
        }

        [Fact]
        public void ExportReportsTheServiceErrorAndWritesNoFile()
        {
            string output = PageUtilProgram.TempFile();

            string printed = PageUtilProgram.Run("-e", "-o", output, "-f", "1");

            Assert.StartsWith("Error: Service Engine Scheduler", printed);
            Assert.False(File.Exists(output));
        }

        [Fact]
        public void ImportReportsEachPageTheServiceRefusesAndCountsOnlyThoseAdded()
        {
            string input = PageUtilProgram.TempFile();
            File.WriteAllText(input, "<PageUtil><Page title=\"Home\" url=\"http://localhost/default.aspx\"/>" +
                "<Page title=\"Team\" url=\"http://localhost/team/default.aspx\"/></PageUtil>");

            string printed = PageUtilProgram.Run("-i", input, "-f", "1");

            Assert.Contains("Error adding page (http://localhost/default.aspx): Service Engine Scheduler", printed);
            Assert.Contains("Error adding page (http://localhost/team/default.aspx): Service Engine Scheduler", printed);
            Assert.Contains("Imported 0 pages into server.", printed);
        }

        [Fact]
        public void MetricReferenceIsWhatTheServiceAnswersWithoutARepository()
        {
            // The reference is read from the repository; without one the service answers an empty text.
            Assert.Equal("", PageUtilProgram.Run("-m").Trim());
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
            try
            {
                Type program = Assembly.Load("PageUtil").GetType("PageUtil.PageUtil");
                program.GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { new[] { "-s", "-o", output } });
            }
            finally
            {
                SPFarm.Local = null;
            }

            XmlDocument saved = new XmlDocument();
            saved.Load(output);
            List<string> pages = new List<string>();
            foreach (XmlElement page in saved.DocumentElement.ChildNodes)
                pages.Add(page.GetAttribute("title") + " " + page.GetAttribute("url"));
            Assert.Equal(new[]
            {
                "http://localhost http://localhost",
                "Shared Documents http://localhost/Shared Documents/Forms/AllItems.aspx",
                "Wiki http://wiki/Home.aspx",
                "Tasks http://localhost/team/Lists/Tasks/AllItems.aspx"
            }, pages);
        }

        [Fact]
        public void ScanOnAServerOutsideAFarmSaysSoAndWritesNoFile()
        {
            string output = PageUtilProgram.TempFile();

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

            string xml = printed.Substring(printed.IndexOf("============= Response XML Content"));
            Assert.Contains("<PerformanceData>", xml);
            Assert.Contains("<PageName>Home</PageName>", xml);
        }

        [Fact]
        public void OptionValueThatStartsWithADashIsRefused()
        {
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
