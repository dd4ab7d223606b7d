/*
 * Checks how the console's repository helper stores options and reads them back. Options built
 * with CreateRepositoryInfo or its password variant are loaded into a fresh helper through Load,
 * then read as an int, a bool, a string or a decrypted password. Further cases pin how stored text
 * is parsed and what missing names return. The last test shows that the SMTP and SNMP checks
 * report invalid when the collection service cannot be reached. It changes the global service host
 * and port and restores them in a finally block.
 */
using System.Collections.Generic;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Objects;
using Melretro.SharePoint.DiagnosticManager.ManagementConsole;
using Melretro.SharePoint.DiagnosticManager.ManagementConsole.ServerAPI;
using Xunit;

namespace Tests.Console
{
    /// <summary>The repository options as the console writes them and reads them back (e-mail and SNMP settings).</summary>
    [Collection("Console windows")]
    public class RepositoryOptionsTests
    {
        /// <summary>
        /// Builds a helper whose dictionary holds exactly the options given. With none it is empty,
        /// which the missing-option test relies on.
        /// </summary>
        private static RepositoryHelpers Load(params SPRepositoryInfo[] options)
        {
            RepositoryHelpers repository = new RepositoryHelpers();
            repository.LoadDictionary(new List<SPRepositoryInfo>(options));
            return repository;
        }

        [Fact]
        public void OptionsWrittenByTheConsoleReadBackTyped()
        {
            // A separate helper creates the entries, so values reach the reading helper only
            // through the SPRepositoryInfo list, as after a save and a reload.
            RepositoryHelpers writer = new RepositoryHelpers();
            RepositoryHelpers repository = Load(
                writer.CreateRepositoryInfo("ISPDM.SNMP.PortNumber", 162),
                writer.CreateRepositoryInfo("ISPDM.EMail.UseSSL", true),
                writer.CreateRepositoryInfo("ISPDM.EMail.UseAuth", false),
                writer.CreateRepositoryInfo_Password("ISPDM.EMail.UserOther", "s3cret"),
                writer.CreateRepositoryInfo_Password("ISPDM.EMail.Empty", ""));

            Assert.Equal(162, repository.GetIntFromDictionary("ISPDM.SNMP.PortNumber"));
            Assert.True(repository.GetBoolFromDictionary("ISPDM.EMail.UseSSL"));
            Assert.False(repository.GetBoolFromDictionary("ISPDM.EMail.UseAuth"));
            // A password's stored string is not its plain text; only
            // GetDecryptedPasswordFromDictionary gives back "s3cret".
            Assert.NotEqual("s3cret", repository.GetStringFromDictionary("ISPDM.EMail.UserOther"));
            Assert.Equal("s3cret", repository.GetDecryptedPasswordFromDictionary("ISPDM.EMail.UserOther"));
            // An empty password is stored so that it reads back as an empty string.
            Assert.Equal("", repository.GetStringFromDictionary("ISPDM.EMail.Empty"));
        }

        [Theory]
        [InlineData(" 25 ", 25)]
        [InlineData("abc", 0)]
        [InlineData("3000000000", 0)]
        public void IntOptionsThatAreNotNumbersReadAsZero(string stored, int expected)
        {
            // Surrounding spaces are allowed, so " 25 " reads as 25. Text, and a number past
            // Int32.MaxValue (3000000000 > 2147483647), both read as 0 instead of throwing.
            Assert.Equal(expected, Load(new SPRepositoryInfo { Name = "n", Value = stored }).GetIntFromDictionary("n"));
        }

        [Theory]
        [InlineData("YES", true)]
        [InlineData(" 1 ", true)]
        [InlineData("True", true)]
        [InlineData("no", false)]
        [InlineData("2", false)]
        public void BoolOptionsAcceptTrueYesAndOne(string stored, bool expected)
        {
            // Case and spaces are ignored for YES, 1 and True. Any other value, even the number 2,
            // reads as false.
            Assert.Equal(expected, Load(new SPRepositoryInfo { Name = "b", Value = stored }).GetBoolFromDictionary("b"));
        }

        [Fact]
        public void MissingOptionsReadAsEmptyZeroAndFalse()
        {
            RepositoryHelpers repository = Load();

            // A name not in the dictionary returns the type's empty value instead of throwing.
            Assert.Equal("", repository.GetStringFromDictionary("x"));
            Assert.Equal("", repository.GetDecryptedPasswordFromDictionary("x"));
            Assert.Equal(0, repository.GetIntFromDictionary("x"));
            Assert.False(repository.GetBoolFromDictionary("x"));
        }

        [Fact]
        public void SmtpAndSnmpOptionsAreInvalidWhenTheServiceCannotBeReached()
        {
            // The global host and port are saved first so the finally block can restore them for
            // the other console tests.
            string host = Globals.collectionServiceHost;
            int port = Globals.collectionServicePort;
            try
            {
                Globals.collectionServiceHost = "localhost";
                // Pointing the console at localhost port 1 leaves it without a service to reach.
                // Both checks then return false rather than throwing.
                Globals.collectionServicePort = 1;
                Assert.False(ServerHelpers.AreSmtpOptionsValid());
                Assert.False(ServerHelpers.AreSnmpOptionsValid());
            }
            finally
            {
                Globals.collectionServiceHost = host;
                Globals.collectionServicePort = port;
            }
        }
    }
}
