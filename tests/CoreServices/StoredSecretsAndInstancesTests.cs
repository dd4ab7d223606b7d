/*
 * Tests three helpers of the core services. The first test checks that the salted password
 * encryption gives a different ciphertext on each call and still decrypts, and that the quick
 * encryption round-trips. The second checks that SQL alias registry values and instance names
 * split into host, instance and port. The third checks that repository connection strings switch
 * between Windows and SQL logins according to the repository settings held in CoreGlobals.
 */
using Melretro.SharePoint.DiagnosticManager.CoreServices;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Objects;
using Melretro.SharePoint.DiagnosticManager.CoreServices.SQL;
using Xunit;

namespace Tests.CoreServices
{
    public class StoredSecretsAndInstancesTests
    {
        [Fact]
        public void ConnectionPasswordsAreSaltedAndReadBack()
        {
            string first = SPConnectionInfo.EncryptWithSalt("p@ss}word");
            string second = SPConnectionInfo.EncryptWithSalt("p@ss}word");

            // Encrypting the same text twice gives two different strings, so a salt must be mixed
            // in on each call; the decrypt side still recovers the text from either.
            Assert.NotEqual(first, second);
            Assert.DoesNotContain("p@ss", first);
            Assert.Equal("p@ss}word", SPConnectionInfo.DecryptWithSalt(first));
            Assert.Equal("smtp secret", EncryptionHelper.QuickDecrypt(EncryptionHelper.QuickEncrypt("smtp secret")));
            // An empty string decrypts to an empty string rather than throwing.
            Assert.Equal("", EncryptionHelper.QuickDecrypt(""));
        }

        [Fact]
        public void AliasAndInstanceNamesResolveToHostInstanceAndPort()
        {
            string protocol, host, portOrPipe;
            // The value splits at its commas: the protocol, then the server with its instance,
            // then the port or pipe.
            SQLHelpers.ParseAliasRegistryValue("DBMSSOCN,sqlhost\\SHAREPOINT,1433", out protocol, out host, out portOrPipe);
            Assert.Equal("DBMSSOCN", protocol);
            Assert.Equal("sqlhost\\SHAREPOINT", host);
            Assert.Equal("1433", portOrPipe);

            // For a named-pipe alias, the host from the pipe path and the name after MSSQL$ are
            // joined into host\instance, giving sqlhost\SP.
            Assert.Equal("sqlhost\\SP", SQLHelpers.GetInstanceFromAliasRegistryValue("DBNMPNTW,\\\\sqlhost\\pipe\\MSSQL$SP\\sql\\query"));
            Assert.Equal("sqlhost", SQLHelpers.GetInstanceHost("sqlhost\\SP,1500"));
            // A server name with no backslash has no instance, so the result is empty rather than
            // null.
            Assert.Equal("", SQLHelpers.GetInstance("sqlhost"));

            // The default instance name MSSQLSERVER adds nothing, so only the node name remains;
            // when clustered, the virtual name given replaces the node name.
            Assert.Equal("node1", SQLHelpers.CreateServerInstanceString("node1", "MSSQLSERVER", false, null));
            Assert.Equal("sqlcluster\\SP", SQLHelpers.CreateServerInstanceString("node1", "SP", true, "sqlcluster"));
        }

        [Fact]
        public void RepositoryConnectionUsesTheSqlLoginWhenOneIsSetAndElseTheWindowsLogin()
        {
            // RepositoryUser and RepositoryPassword are static, so the finally clears them again
            // for every test that runs later in this process.
            try
            {
                // Built before any login is set: with an empty user the string uses integrated
                // security, and an empty database name leaves InitialCatalog empty.
                System.Data.SqlClient.SqlConnectionStringBuilder windows = new System.Data.SqlClient.SqlConnectionStringBuilder(SQLHelpers.CreateRepositoryConnectionString("sqlhost", ""));
                CoreGlobals.RepositoryUser = "ispdm";
                CoreGlobals.RepositoryPassword = "secret";
                System.Data.SqlClient.SqlConnectionStringBuilder login = new System.Data.SqlClient.SqlConnectionStringBuilder(SQLHelpers.CreateRepositoryConnectionString("sqlhost,1500", "ISPDMRepository"));

                Assert.True(windows.IntegratedSecurity);
                Assert.Equal("", windows.InitialCatalog);
                Assert.False(login.IntegratedSecurity);
                Assert.Equal("ispdm", login.UserID);
                Assert.Equal("secret", login.Password);
                Assert.True(login.PersistSecurityInfo);
                Assert.Equal("ISPDMRepository", login.InitialCatalog);
            }
            finally
            {
                CoreGlobals.RepositoryUser = CoreGlobals.RepositoryPassword = "";
            }
        }
    }
}
