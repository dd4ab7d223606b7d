/*
 * Starts the collection service on the SQL Server from a shared class fixture and calls it over
 * remoting. The tests check that the repository and its single trial key survive a restart without
 * recreating tables, that a grooming job scheduled for the current time runs and is logged, and
 * that a wrong password appears as a connection-failure state. All tests share one fixture, so
 * farms added by one test remain for the others. Each test therefore adds its own farm and reads
 * back only by that farm's id.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Threading;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Objects;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Service;
using Xunit;

namespace Tests.Service
{
    /// <summary>A service whose settings name the stand-in's login with another password.</summary>
    public sealed class ServiceWithWrongPassword : RunningService
    {
        /// <summary>
        /// Takes a fresh free port so this second service can run beside the shared one. The
        /// password it sends does not match the server's login.
        /// </summary>
        public ServiceWithWrongPassword() : base(new StandInSqlServer(), FreePort(), "not the password")
        {
        }
    }

    /// <summary>The collection service started on the SQL Server stand-in (README.md's commands), called over remoting.</summary>
    public class RepositoryTests : IClassFixture<ServiceOnRepository>
    {
        /// <summary>
        /// IClassFixture supplies one instance to every test in the class, so its service and
        /// repository persist across tests.
        /// </summary>
        private readonly ServiceOnRepository service;

        public RepositoryTests(ServiceOnRepository service)
        {
            this.service = service;
        }

        [Fact]
        public void ServiceCreatesTheRepositoryAndItsTrialAndFindsThemAgainAfterARestart()
        {
            ServiceEngineRemoteControl2 api = service.Remote<ServiceEngineRemoteControl2>();
            int servers, farms;
            string instance;
            // The first start created the repository together with exactly one trial key.
            List<SPLicenseKey> keys = api.GetLicenseKeys(out servers, out farms, out instance);
            Assert.Single(keys);
            int farm = service.AddFarm("Kept farm");

            // After the restart the service must reuse the existing repository. The reports script
            // runs again but no table is created, and the same key and the same farm come back.
            service.Restart();
            service.WaitForState(Scheduler.STATUS_STARTED);
            api = service.Remote<ServiceEngineRemoteControl2>();

            // Printed checks the service's output for the given text.
            Assert.True(service.Printed("Running SQL.Scripts.10_Reports.sql"));
            Assert.False(service.Printed("Created table"));
            Assert.Equal(keys[0].LicenseKey, Assert.Single(api.GetLicenseKeys(out servers, out farms, out instance)).LicenseKey);
            Assert.Contains(api.GetFarms(), f => f.SPFarmID == farm && f.FarmName == "Kept farm");
        }

        [Fact]
        public void ScheduledGroomingRunsForAFarmAndItsRunIsRecorded()
        {
            int farm = service.AddFarm("Groomed farm");
            // Grooming runs at its time of day: this minute.
            service.Run("p_AddSPMonitorConfig", "@SPFarmID", farm, "@JobName", "Groom Database", "@UseInterval", false, "@RunAtTime", DateTime.Now);
            // Polls once a second for up to 150 seconds. A LastRun older than five minutes means
            // the job has not yet run for this farm.
            DateTime until = DateTime.UtcNow.AddSeconds(150);
            while (LastRun(farm) < DateTime.UtcNow.AddMinutes(-5))
            {
                Assert.True(DateTime.UtcNow < until, "Grooming did not run.");
                Thread.Sleep(1000);
            }

            Assert.Contains(service.Remote<ServiceEngineRemoteControl2>().GetSPGroomingLog(), log => log.TableName == "SPOSStatistics" && log.Succeeded);
        }

        private DateTime LastRun(int farm)
        {
            // The row for this farm and job exists because the test added it through
            // p_AddSPMonitorConfig before polling.
            using (SqlConnection connection = service.Repository.Connect())
            using (SqlCommand command = new SqlCommand("SELECT LastRun FROM dbo.SPMonitorConfig WHERE SPFarmID = @farm AND JobName = N'Groom Database'", connection))
            {
                command.Parameters.AddWithValue("@farm", farm);
                return (DateTime)command.ExecuteScalar();
            }
        }

        [Fact]
        public void AWrongPasswordIsReportedAsAFailedConnection()
        {
            using (ServiceWithWrongPassword other = new ServiceWithWrongPassword())
            {
                // WaitForState returns the state's headline in element 0 and its detail in element
                // 1.
                string[] state = other.WaitForState(Scheduler.STATUS_STARTUPERROR_BADInstanceConnection);

                Assert.Equal("Startup error - SQL Server connection failed", state[0]);
                Assert.Contains("Login failed for user 'ispdm'.", state[1]);
                // The reported error detail must not reveal the configured password.
                Assert.DoesNotContain(StandInSqlServer.Password, state[1]);
            }
        }
    }
}
