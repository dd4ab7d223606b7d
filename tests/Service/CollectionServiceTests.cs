using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Threading;
using Melretro.SharePoint.DiagnosticManager.CollectionService;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Service;
using Xunit;

namespace Tests.Service
{
    /// <summary>
    /// The collection service as its users start it ("CollectionService.exe true", console mode),
    /// with its own settings file on free ports, called over .NET remoting on loopback. There is
    /// no SQL Server here, so the service stays in front of the repository and licence checks.
    /// </summary>
    public sealed class RunningService : IDisposable
    {
        private readonly Process process;
        private readonly string directory;
        public readonly int Port;

        public RunningService()
        {
            string bin = Path.GetDirectoryName(typeof(CoreService).Assembly.Location);
            string exe = Path.GetFileName(typeof(CoreService).Assembly.Location);
            directory = Path.Combine(Path.GetTempPath(), "CollectionServiceTest-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(directory);
            File.Copy(Path.Combine(bin, exe), Path.Combine(directory, exe));
            Port = FreePort();
            File.WriteAllText(Path.Combine(directory, exe + ".config"), File.ReadAllText(Path.Combine(bin, exe + ".config"))
                .Replace("<value>5292</value>", "<value>" + Port + "</value>")
                .Replace("<value>5294</value>", "<value>" + FreePort() + "</value>"));

            ProcessStartInfo start = new ProcessStartInfo(Process.GetCurrentProcess().MainModule.FileName, "\"" + Path.Combine(directory, exe) + "\" true")
            {
                UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true, WorkingDirectory = directory
            };
            start.EnvironmentVariables["MONO_PATH"] = bin;
            ManualResetEvent started = new ManualResetEvent(false);
            process = new Process { StartInfo = start };
            process.OutputDataReceived += (sender, e) => { if (e.Data != null && e.Data.StartsWith("CoreService started")) started.Set(); };
            process.Start();
            process.BeginOutputReadLine();
            Assert.True(started.WaitOne(TimeSpan.FromSeconds(60)), "The collection service did not start.");

            lock (typeof(RunningService))
            {
                if (ChannelServices.GetChannel("tcp") == null)
                    ChannelServices.RegisterChannel(new TcpClientChannel(), false);
            }
        }

        public T Remote<T>()
        {
            return (T)Activator.GetObject(typeof(T), string.Format("tcp://localhost:{0}/{1}", Port, typeof(T).Name));
        }

        private static int FreePort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>Ends console mode the way its user does, by ending the input.</summary>
        public void Dispose()
        {
            process.StandardInput.Close();
            if (!process.WaitForExit(30000))
                process.Kill();
            Directory.Delete(directory, true);
        }
    }

    public class CollectionServiceTests : IClassFixture<RunningService>
    {
        private readonly RunningService service;

        public CollectionServiceTests(RunningService service)
        {
            this.service = service;
        }

        [Fact]
        public void StartedServiceAnswersRemoteCalls()
        {
            ServiceEngineRemoteControl2 api = service.Remote<ServiceEngineRemoteControl2>();
            string assemblyVersion, databaseVersion;

            string pong = api.Ping();
            api.GetManagementServiceInfo(out assemblyVersion, out databaseVersion);

            Assert.Equal("Dev - 2012-05-15 02:06", pong);
            Assert.Equal(pong, databaseVersion);
            Assert.False(string.IsNullOrEmpty(assemblyVersion));
            string status, error;
            int state = service.Remote<ServiceEngineRemoteControl>().GetSchedulerState(out status, out error);
            Assert.Contains(state, new[] { Scheduler.STATUS_CHECKING_PREREQS, Scheduler.STATUS_CHECKING_DBCONNECTION, Scheduler.STATUS_STARTUPERROR_BADInstanceConnection });
        }

        [Fact]
        public void WithoutTheRepositoryTheSchedulerReportsItAndDataCallsAreRefused()
        {
            ServiceEngineRemoteControl2 api = service.Remote<ServiceEngineRemoteControl2>();
            string status = null, error = null;
            DateTime until = DateTime.UtcNow.AddSeconds(60);
            while (api.GetSchedulerState(out status, out error) != Scheduler.STATUS_STARTUPERROR_BADInstanceConnection && DateTime.UtcNow < until)
                Thread.Sleep(500);

            Assert.Equal("Startup error - SQL Server connection failed", status);
            Assert.StartsWith("SQL Server Connection Failed during scheduler startup", error);
            Exception refused = Assert.ThrowsAny<Exception>(() => api.GetFarms());
            Assert.Contains("encountered an error during startup", refused.Message);
        }
    }
}
