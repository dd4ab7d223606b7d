/*
 * Builds trial keys for one fixed repository name and runs them through
 * LicenseSummary.SummarizeKeys, checking the status, expiry, counts and bad-key report that come
 * back. Each test passes a monitored-server count and a list of key strings. SetScopeHash ties a
 * key to a repository name, so a key made for another name is reported as a bad key and counts for
 * nothing.
 */
using System;
using System.Collections.Generic;
using FENSAREX.License;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Service.License;
using Xunit;

namespace Tests.Service
{
    /// <summary>The licence summary of the keys the repository holds, as LicenseHelper reads it.</summary>
    public class LicenseSummaryTests
    {
        /// <summary>
        /// Every summary is scoped to this name, so a key built with any other repository name must
        /// be rejected.
        /// </summary>
        private const string Repository = "SQLHOST\\ISPDM";

        /// <summary>The key LicenseHelper.CreateTrial stores for a repository created on that day.</summary>
        private static string TrialKey(string repository, DateTime created, int servers = FENSAREXLic.Unlimited)
        {
            // The trial ends fourteen days after creation. Servers defaults to Unlimited, so only
            // the count test sets a limit.
            FENSAREXLic trial = new FENSAREXLic
            {
                ExpirationDate = created.AddDays(14), IsTrial = true, Limit1 = servers, ProductID = 3000, ProductVersion = new Version(2, 0)
            };
            // Binds the key to the given repository name; KeyOfAnotherRepositoryCountsForNothing
            // depends on this.
            trial.SetScopeHash(repository);
            return trial.GetKeyString(new byte[] { 1, 2, 3 });
        }

        private static LicenseSummary Summarize(int servers, params string[] keys)
        {
            return LicenseSummary.SummarizeKeys(servers, Repository, new List<string>(keys));
        }

        [Fact]
        public void TrialWithinItsFourteenDaysIsInForce()
        {
            // The trial was created three days ago, so it ends in eleven days; 10 or 11 is
            // accepted, depending on how the remaining part-day is rounded. Twelve servers pass
            // because the key allows Unlimited.
            LicenseSummary summary = Summarize(12, TrialKey(Repository, DateTime.Now.AddDays(-3)));

            Assert.Equal(LicenseStatus.OK, summary.Status);
            Assert.True(summary.IsTrial);
            Assert.InRange(summary.DaysToExpire, 10, 11);
            Assert.Equal(FENSAREXLic.Unlimited, summary.LicensedServers);
            Assert.Equal(1, summary.TrialLicenses);
            Assert.Equal(0, summary.LicensesExpired);
            Assert.Null(summary.BadKey);
        }

        [Fact]
        public void TrialPastItsFourteenDaysHasExpired()
        {
            // The trial was created twenty days ago, so it ended six days ago; DaysToExpire stays
            // at zero rather than going negative.
            LicenseSummary summary = Summarize(1, TrialKey(Repository, DateTime.Now.AddDays(-20)));

            Assert.Equal(LicenseStatus.Expired, summary.Status);
            Assert.True(summary.IsTrial);
            Assert.Equal(0, summary.DaysToExpire);
            Assert.Equal(1, summary.LicensesExpired);
            Assert.Equal(summary.TotalLicenses, summary.LicensesExpired);
        }

        [Fact]
        public void AnyOtherKeyIsABadKey()
        {
            // A string that GetKeyString did not produce comes back as BadKey with a non-empty
            // comment, and it adds nothing to TotalLicenses.
            LicenseSummary summary = Summarize(1, "ABCD-1234-EFGH-5678");

            Assert.Equal(LicenseStatus.NoValidKeys, summary.Status);
            Assert.Equal("ABCD-1234-EFGH-5678", summary.BadKey.KeyString);
            Assert.False(string.IsNullOrEmpty(summary.BadKey.Comment));
            Assert.Equal(0, summary.TotalLicenses);
        }

        [Fact]
        public void KeyOfAnotherRepositoryCountsForNothing()
        {
            LicenseSummary summary = Summarize(1, TrialKey("OTHERHOST\\ISPDM", DateTime.Now));

            Assert.Equal(LicenseStatus.NoValidKeys, summary.Status);
            Assert.NotNull(summary.BadKey);
        }

        [Fact]
        public void ExpiredKeyBesideOneInForceLeavesTheLicenceInForce()
        {
            DateTime created = DateTime.Now.AddDays(-1);
            // One key ended sixteen days ago and the other ends in thirteen days. The reported
            // Expiration is the one from the key still in force.
            LicenseSummary summary = Summarize(1, TrialKey(Repository, DateTime.Now.AddDays(-30)), TrialKey(Repository, created));

            Assert.Equal(LicenseStatus.OK, summary.Status);
            Assert.Equal(2, summary.TotalLicenses);
            Assert.Equal(1, summary.LicensesExpired);
            Assert.Equal(created.AddDays(14), summary.Expiration);
        }

        [Fact]
        public void MoreMonitoredServersThanTheKeysAllowExceedTheCount()
        {
            // The key allows two servers, so two monitored servers is OK and three exceeds the
            // count.
            string key = TrialKey(Repository, DateTime.Now, 2);

            Assert.Equal(LicenseStatus.OK, Summarize(2, key).Status);
            Assert.Equal(LicenseStatus.CountExceeded, Summarize(3, key).Status);
        }
    }
}
