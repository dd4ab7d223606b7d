/*
 * Test fixtures that run the collection service and a SQL server as child processes, plus tests of
 * the service without a repository. StandInSqlServer starts the SQL server on a port it picks
 * itself and reads that port from its first line of output. RunningService copies the service
 * executable into a temporary folder, rewrites its config with free ports and, given a repository,
 * that repository's host and login, then starts it in console mode and waits for its startup line.
 * Tests reach the service through .NET remoting proxies on loopback. ServiceOnRepository joins the
 * two, waits until the scheduler has started, and adds helpers that call stored procedures.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Threading;
using Melretro.SharePoint.DiagnosticManager.CollectionService;
using Melretro.SharePoint.DiagnosticManager.CoreServices;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Service;
using Xunit;

namespace Tests.Service
{
    /// <summary>
    /// The SQL Server stand-in (stubs/SqlServer) on a free port of this machine, with a data folder
    /// and login of its own, as README.md starts it.
    /// </summary>
    public sealed class StandInSqlServer : IDisposable
    {
        public const string User = "ispdm";
        public const string Password = "Stand-in 1";
        private readonly Process process;
        /// <summary>
        /// A new GUID for each instance gives every server its own data folder, which Dispose
        /// deletes.
        /// </summary>
        public readonly string DataFolder = Path.Combine(Path.GetTempPath(), "SqlServerStandIn-" + Guid.NewGuid().ToString("N"));
        public readonly int Port;

        public StandInSqlServer()
        {
            string bin = Path.GetDirectoryName(typeof(StandInSqlServer).Assembly.Location);
            // The server's build output is found three folders above the test assembly's folder.
            string dll = Path.GetFullPath(Path.Combine(bin, "../../../stubs/SqlServer/bin/Debug/net10.0/SqlServer.dll"));
            // Port 0 lets the server choose a free port, which it reports on its first output
            // line.
            ProcessStartInfo start = new ProcessStartInfo("dotnet", string.Format("\"{0}\" --data \"{1}\" --login {2} --password \"{3}\" --port 0", dll, DataFolder, User, Password))
            {
                UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true
            };
            process = Process.Start(start);
            // Standard error is read in the background and thrown away, so the child cannot block
            // on a full error pipe.
            process.ErrorDataReceived += (sender, e) => { };
            process.BeginErrorReadLine();
            // If the process ends before printing, ReadLine gives null; the ?? turns that into an
            // assertion failure instead of a null reference.
            string line = process.StandardOutput.ReadLine() ?? "";
            Assert.StartsWith("SQL Server stand-in listening on 127.0.0.1:", line);
            Port = int.Parse(line.Split(':')[1].Split(',')[0]);
        }

        /// <summary>
        /// Uses the comma form that SQL client connection strings use for host and port.
        /// </summary>
        public string Host { get { return "localhost," + Port; } }

        public SqlConnection Connect()
        {
            // Opens the ISPDMRepository database with the SQL login given on the command line; the
            // caller owns and disposes the connection.
            SqlConnection connection = new SqlConnection(string.Format("Data Source={0};Initial Catalog=ISPDMRepository;User ID={1};Password={2}", Host, User, Password));
            connection.Open();
            return connection;
        }

        /// <summary>Makes the repository calls of this process (RepositoryHelper) on this stand-in, with its login, and puts the repository settings back after.</summary>
        public void AsRepository(Action calls)
        {
            // The three static settings are saved first so that the finally restores them even
            // when calls throws.
            string host = CoreGlobals.RepositoryHost, user = CoreGlobals.RepositoryUser, password = CoreGlobals.RepositoryPassword;
            CoreGlobals.RepositoryHost = Host;
            CoreGlobals.RepositoryUser = User;
            CoreGlobals.RepositoryPassword = Password;
            try
            {
                calls();
            }
            finally
            {
                CoreGlobals.RepositoryHost = host;
                CoreGlobals.RepositoryUser = user;
                CoreGlobals.RepositoryPassword = password;
            }
        }

        public void Dispose()
        {
            // The process is waited on after Kill so it has ended before its data folder is
            // deleted.
            process.Kill();
            process.WaitForExit();
            Directory.Delete(DataFolder, true);
        }
    }

    /// <summary>
    /// The collection service as its users start it ("CollectionService.exe true", console mode),
    /// with its own settings file on free ports, called over .NET remoting on loopback. Without a
    /// repository it stays in front of the repository and licence checks; on the SQL Server
    /// stand-in it creates the repository and runs.
    /// </summary>
    public class RunningService : IDisposable
    {
        /// <summary>
        /// Replaced on each Start, so Stop and Dispose act on the latest run.
        /// </summary>
        private Process process;
        private readonly string directory, exe;
        private readonly StandInSqlServer repository;
        public int Port { get; private set; }
        /// <summary>What the service printed (its log in console mode), since it last started.</summary>
        public readonly List<string> Output = new List<string>();

        /// <summary>
        /// No repository and no password: the config keeps its own repository settings and the
        /// service stops at its startup checks.
        /// </summary>
        public RunningService() : this(null, FreePort(), null)
        {
        }

        /// <summary>A service on the repository given (which it disposes), logging in with the password given.</summary>
        protected RunningService(StandInSqlServer repository, int port, string password)
        {
            this.repository = repository;
            // Only the executable is copied; its dependencies are found in bin through MONO_PATH
            // when Start runs it.
            string bin = Path.GetDirectoryName(typeof(CoreService).Assembly.Location);
            exe = Path.GetFileName(typeof(CoreService).Assembly.Location);
            directory = Path.Combine(Path.GetTempPath(), "CollectionServiceTest-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(directory);
            File.Copy(Path.Combine(bin, exe), Path.Combine(directory, exe));
            Port = port;
            // The config is read from the build folder, not the copy. The 5292 value becomes the
            // remoting port, and the 5294 value becomes another free port.
            string config = File.ReadAllText(Path.Combine(bin, exe + ".config"))
                .Replace("<value>5292</value>", "<value>" + Port + "</value>")
                .Replace("<value>5294</value>", "<value>" + FreePort() + "</value>");
            // Each match includes a newline and eight spaces, so the login is filled in only when
            // the config uses exactly that layout; otherwise the text is left as it was.
            if (repository != null)
                config = config.Replace("<value>localhost</value>", "<value>" + repository.Host + "</value>")
                    .Replace("<setting name=\"RepositoryUser\" serializeAs=\"String\">\n        <value></value>", "<setting name=\"RepositoryUser\" serializeAs=\"String\">\n        <value>" + StandInSqlServer.User + "</value>")
                    .Replace("<setting name=\"RepositoryPassword\" serializeAs=\"String\">\n        <value></value>", "<setting name=\"RepositoryPassword\" serializeAs=\"String\">\n        <value>" + password + "</value>");
            File.WriteAllText(Path.Combine(directory, exe + ".config"), config);
            Start();

            // Locking on the type makes concurrent fixtures register the client channel only once;
            // a second channel named tcp would throw.
            lock (typeof(RunningService))
            {
                if (ChannelServices.GetChannel("tcp") == null)
                    ChannelServices.RegisterChannel(new TcpClientChannel(), false);
            }
        }

        private void Start()
        {
            string bin = Path.GetDirectoryName(typeof(CoreService).Assembly.Location);
            // The service runs under the executable running these tests, with the copied exe and
            // the argument true for console mode.
            ProcessStartInfo start = new ProcessStartInfo(Process.GetCurrentProcess().MainModule.FileName, "\"" + Path.Combine(directory, exe) + "\" true")
            {
                UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true, WorkingDirectory = directory
            };
            start.EnvironmentVariables["MONO_PATH"] = bin;
            ManualResetEvent started = new ManualResetEvent(false);
            // Output is cleared before the new process starts, so Printed only sees lines from the
            // current run.
            lock (Output) Output.Clear();
            process = new Process { StartInfo = start };
            process.OutputDataReceived += (sender, e) =>
            {
                // Null data marks the end of the output stream.
                if (e.Data == null) return;
                lock (Output) Output.Add(e.Data);
                // The wait below ends on the first line that starts with this text.
                if (e.Data.StartsWith("CoreService started")) started.Set();
            };
            process.Start();
            process.BeginOutputReadLine();
            // After 60 seconds without that line, the assertion fails and shows everything the
            // service printed.
            bool up = started.WaitOne(TimeSpan.FromSeconds(60));
            lock (Output) Assert.True(up, "The collection service did not start: " + string.Join("\n", Output));
        }

        public T Remote<T>()
        {
            // The object URI is the interface's type name. GetObject only builds a proxy; the
            // service is first contacted when a method is called.
            return (T)Activator.GetObject(typeof(T), string.Format("tcp://localhost:{0}/{1}", Port, typeof(T).Name));
        }

        public StandInSqlServer Repository { get { return repository; } }

        /// <summary>Waits until the scheduler reports the state given, and returns its status and last error.</summary>
        public string[] WaitForState(int state)
        {
            // Each call to GetSchedulerState goes over remoting.
            ServiceEngineRemoteControl2 api = Remote<ServiceEngineRemoteControl2>();
            string status = null, error = null;
            DateTime until = DateTime.UtcNow.AddSeconds(90);
            // Polls every 500 ms and fails with the last status and error once 90 seconds have
            // passed.
            while (api.GetSchedulerState(out status, out error) != state)
            {
                Assert.True(DateTime.UtcNow < until, "The scheduler stayed at: " + status + " " + error);
                Thread.Sleep(500);
            }
            return new[] { status, error };
        }

        public bool Printed(string text)
        {
            lock (Output) return Output.Exists(line => line.Contains(text));
        }

        protected static int FreePort()
        {
            // Binding to port 0 on loopback makes the system assign a port, which is read back and
            // then released.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>Ends console mode the way its user does, by ending the input.</summary>
        private void Stop()
        {
            // Closing standard input ends console mode. A service still running after 30 seconds
            // is killed.
            process.StandardInput.Close();
            if (!process.WaitForExit(30000))
                process.Kill();
        }

        /// <summary>
        /// Stops the service and starts it again with the same settings, but on another remoting
        /// port (Mono lists the closed port as in use while its connections wait out TIME_WAIT).
        /// </summary>
        public void Restart()
        {
            Stop();
            string config = Path.Combine(directory, exe + ".config");
            int port = FreePort();
            // Only the remoting port value is replaced in the copied config; the repository
            // settings written at construction stay.
            File.WriteAllText(config, File.ReadAllText(config).Replace("<value>" + Port + "</value>", "<value>" + port + "</value>"));
            // Port is updated before Start so that Remote and WaitForState use the new port.
            Port = port;
            Start();
        }

        public void Dispose()
        {
            // The service stops first, since the folder holds its running executable; the
            // repository it used is disposed last.
            Stop();
            Directory.Delete(directory, true);
            if (repository != null)
                repository.Dispose();
        }
    }

    /// <summary>The collection service on the SQL Server stand-in, with the stand-in's login, once its scheduler runs.</summary>
    public class ServiceOnRepository : RunningService
    {
        public ServiceOnRepository() : this(FreePort())
        {
        }

        /// <summary>
        /// The new StandInSqlServer is owned by this fixture and disposed through the base Dispose.
        /// The constructor blocks for up to 90 seconds until the scheduler has started.
        /// </summary>
        protected ServiceOnRepository(int port) : base(new StandInSqlServer(), port, StandInSqlServer.Password)
        {
            WaitForState(Scheduler.STATUS_STARTED);
        }

        /// <summary>Puts a farm into the repository as the console's Add Farm would after asking its server (p_AddSPMonitoredFarm).</summary>
        public int AddFarm(string name)
        {
            using (SqlConnection connection = Repository.Connect())
            using (SqlCommand command = new SqlCommand("p_AddSPMonitoredFarm", connection) { CommandType = System.Data.CommandType.StoredProcedure })
            {
                command.Parameters.AddWithValue("@FarmName", name);
                command.Parameters.AddWithValue("@TopoServerName", "localhost");
                using (SqlDataReader reader = command.ExecuteReader())
                {
                    // The procedure must return a row, and its SPFarmID column is read as an int.
                    Assert.True(reader.Read());
                    return (int)reader["SPFarmID"];
                }
            }
        }

        /// <summary>Runs a procedure with parameters given as name, value, name, value ...</summary>
        public void Run(string procedure, params object[] parameters)
        {
            using (SqlConnection connection = Repository.Connect())
            using (SqlCommand command = new SqlCommand(procedure, connection) { CommandType = System.Data.CommandType.StoredProcedure })
            {
                // Names and values alternate. An odd count throws when the last name has no value
                // after it.
                for (int i = 0; i < parameters.Length; i += 2)
                    command.Parameters.AddWithValue((string)parameters[i], parameters[i + 1]);
                command.ExecuteNonQuery();
            }
        }
    }

    /// <summary>
    /// Uses a service with no repository, so only calls that need no database are expected to work.
    /// </summary>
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

            // Ping returns the same version string that GetManagementServiceInfo reports for the
            // database.
            Assert.Equal("Dev - 2012-05-15 02:06", pong);
            Assert.Equal(pong, databaseVersion);
            Assert.False(string.IsNullOrEmpty(assemblyVersion));
            string status, error;
            int state = service.Remote<ServiceEngineRemoteControl>().GetSchedulerState(out status, out error);
            // How far the startup checks have got depends on timing, so any of these three early
            // states is accepted.
            Assert.Contains(state, new[] { Scheduler.STATUS_CHECKING_PREREQS, Scheduler.STATUS_CHECKING_DBCONNECTION, Scheduler.STATUS_STARTUPERROR_BADInstanceConnection });
        }

        [Fact]
        public void WithoutTheRepositoryTheSchedulerReportsItAndDataCallsAreRefused()
        {
            ServiceEngineRemoteControl2 api = service.Remote<ServiceEngineRemoteControl2>();
            string status = null, error = null;
            DateTime until = DateTime.UtcNow.AddSeconds(60);
            // Waits up to 60 seconds for the connection failure without asserting in the loop; if
            // the state never comes, the status assertions below fail instead.
            while (api.GetSchedulerState(out status, out error) != Scheduler.STATUS_STARTUPERROR_BADInstanceConnection && DateTime.UtcNow < until)
                Thread.Sleep(500);

            Assert.Equal("Startup error - SQL Server connection failed", status);
            Assert.StartsWith("SQL Server Connection Failed during scheduler startup", error);
            // Data calls such as GetFarms throw across remoting while the scheduler is in its
            // startup error state.
            Exception refused = Assert.ThrowsAny<Exception>(() => api.GetFarms());
            Assert.Contains("encountered an error during startup", refused.Message);
        }
    }
}
