using System;
using System.Collections.Generic;
using FENSAREX.License;

namespace Melretro.SharePoint.DiagnosticManager.CoreServices.Service.License
{
    public enum LicenseStatus
    {
        OK,
        CountExceeded,
        Expired,
        NoValidKeys
    }

    public enum LicenseKeyOperation
    {
        Add,
        Remove,
        Replace
    }

    /// <summary>
    /// The licence of one repository, summed up from its keys. It crosses remoting, so it is
    /// serializable.
    /// </summary>
    [Serializable]
    public class LicenseSummary
    {
        /// <summary>The product and major version the keys must be issued for (see LicenseHelper.CreateTrial).</summary>
        private const int ProductID = 3000;
        private const int ProductMajorVersion = 2;

        /// <summary>A key that could not be used, and why.</summary>
        [Serializable]
        public class KeyProblem
        {
            public string KeyString { get; set; }
            public string Comment { get; set; }
        }

        public LicenseStatus Status { get; private set; }
        public DateTime Expiration { get; private set; }
        public bool IsTrial { get; private set; }
        public int LicensedServers { get; private set; }
        public int MonitoredServers { get; private set; }
        public string Repository { get; private set; }
        /// <summary>The first key that could not be used, or null.</summary>
        public KeyProblem BadKey { get; private set; }
        public int TotalLicenses { get; private set; }
        public int TrialLicenses { get; private set; }
        public int LicensesExpired { get; private set; }
        public int LicensesAboutToExpire { get; private set; }

        public int DaysToExpire
        {
            get { return Math.Max(0, (Expiration - DateTime.Now).Days); }
        }

        /// <summary>
        /// Reads each key of the repository. Keys that can't be read, or that were issued for
        /// another product or repository, are bad keys and count for nothing. The licence runs to
        /// the latest expiry of the keys not yet expired; their server limits add up, and an
        /// unlimited key makes the sum unlimited.
        /// </summary>
        public static LicenseSummary SummarizeKeys(int monitoredServers, string repository, List<string> keys)
        {
            LicenseSummary summary = new LicenseSummary { MonitoredServers = monitoredServers, Repository = repository };
            DateTime now = DateTime.Now;
            DateTime latestExpired = DateTime.MinValue;
            bool paidInForce = false;
            long servers = 0;

            foreach (string key in keys)
            {
                FENSAREXLic lic;
                string problem = null;
                try
                {
                    lic = FENSAREXLic.FromKeyString(key);
                    if (lic.ProductID != ProductID || lic.ProductVersion.Major != ProductMajorVersion)
                        problem = "The key is for another product or version.";
                    else if (!lic.IsInScope(repository))
                        problem = "The key is for another repository.";
                }
                catch (FormatException exc)
                {
                    lic = null;
                    problem = exc.Message;
                }
                if (problem != null)
                {
                    if (summary.BadKey == null)
                        summary.BadKey = new KeyProblem { KeyString = key, Comment = problem };
                    continue;
                }

                summary.TotalLicenses++;
                if (lic.IsTrial)
                    summary.TrialLicenses++;

                if (lic.ExpirationDate < now)
                {
                    summary.LicensesExpired++;
                    if (lic.ExpirationDate > latestExpired)
                        latestExpired = lic.ExpirationDate;
                    continue;
                }

                if (lic.ExpirationDate - now < TimeSpan.FromDays(lic.IsTrial ? 7 : 14))
                    summary.LicensesAboutToExpire++;
                if (lic.ExpirationDate > summary.Expiration)
                    summary.Expiration = lic.ExpirationDate;
                paidInForce |= !lic.IsTrial;
                servers = lic.Limit1 == FENSAREXLic.Unlimited ? FENSAREXLic.Unlimited : Math.Min(FENSAREXLic.Unlimited, servers + lic.Limit1);
            }

            summary.LicensedServers = (int)servers;
            summary.IsTrial = summary.TrialLicenses > 0 && !paidInForce;
            if (summary.TotalLicenses == 0)
            {
                summary.Status = LicenseStatus.NoValidKeys;
            }
            else if (summary.LicensesExpired == summary.TotalLicenses)
            {
                summary.Status = LicenseStatus.Expired;
                summary.Expiration = latestExpired;
            }
            else if (summary.LicensedServers != FENSAREXLic.Unlimited && monitoredServers > summary.LicensedServers)
            {
                summary.Status = LicenseStatus.CountExceeded;
            }
            else
            {
                summary.Status = LicenseStatus.OK;
            }
            return summary;
        }

        public override string ToString()
        {
            return string.Format("{0}, {1} expires {2:d}, servers {3} of {4}, repository {5}, keys {6} ({7} expired){8}",
                Status, IsTrial ? "trial" : "licence", Expiration, MonitoredServers,
                LicensedServers == FENSAREXLic.Unlimited ? "unlimited" : LicensedServers.ToString(), Repository,
                TotalLicenses, LicensesExpired, BadKey == null ? "" : ", bad key: " + BadKey.Comment);
        }
    }
}
