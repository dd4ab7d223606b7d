// Stand-in for the FENSAREX.License key library, the maker's own, which no package registry serves.
// It writes the trial key that LicenseHelper.CreateTrial asks for and reads back only such keys:
// a trial key whose expiry lies at most TrialDays after the day it was written, never a day that
// is still to come. Every other key (a paid key, a longer trial, a damaged or foreign string) is a
// bad key. The maker's key format and signing are not reproduced; there is no key generator here.
using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;

namespace FENSAREX.License
{
    public class FENSAREXLic
    {
        /// <summary>The server limit that stands for "no limit".</summary>
        public const int Unlimited = int.MaxValue;
        /// <summary>The longest trial this stand-in writes or reads back.</summary>
        public const int TrialDays = 14;
        private const string Prefix = "FXL-";

        private DateTime issued = DateTime.Now;
        private string scopeHash = "";

        public DateTime ExpirationDate { get; set; }
        public bool IsTrial { get; set; }
        public int Limit1 { get; set; }
        public int ProductID { get; set; }
        public Version ProductVersion { get; set; }

        /// <summary>Binds the key to one scope, such as the repository's instance name.</summary>
        public void SetScopeHash(string scope)
        {
            scopeHash = Hash(scope == null ? "" : scope.ToUpperInvariant());
        }

        public bool IsInScope(string scope)
        {
            return scopeHash == Hash(scope == null ? "" : scope.ToUpperInvariant());
        }

        /// <summary>
        /// Writes the key. Only a trial of at most TrialDays can be written; the password salts the
        /// key's check value, which finds damaged or mistyped keys.
        /// </summary>
        public string GetKeyString(byte[] password)
        {
            CheckTrial(IsTrial, issued, ExpirationDate);
            string salt = password == null ? "" : Hash(Encoding.Unicode.GetString(password)).Substring(0, 8);
            string fields = string.Join(";", ProductID.ToString(CultureInfo.InvariantCulture),
                ProductVersion == null ? "0.0" : ProductVersion.ToString(), IsTrial ? "T" : "P",
                Limit1.ToString(CultureInfo.InvariantCulture), ExpirationDate.Ticks.ToString(CultureInfo.InvariantCulture),
                issued.Ticks.ToString(CultureInfo.InvariantCulture), scopeHash, salt);
            fields += ";" + Hash(fields).Substring(0, 8);
            return Prefix + Convert.ToBase64String(Encoding.UTF8.GetBytes(fields));
        }

        /// <summary>Reads a key written by GetKeyString; throws FormatException for any other key.</summary>
        public static FENSAREXLic FromKeyString(string key)
        {
            string[] f;
            try
            {
                f = Encoding.UTF8.GetString(Convert.FromBase64String(key.Trim().Substring(Prefix.Length))).Split(';');
                if (!key.Trim().StartsWith(Prefix) || f.Length != 9)
                    throw new FormatException();
            }
            catch (Exception)
            {
                throw new FormatException("The text is not a license key.");
            }
            if (Hash(string.Join(";", f, 0, 8)).Substring(0, 8) != f[8])
                throw new FormatException("The license key is damaged.");
            FENSAREXLic lic = new FENSAREXLic();
            try
            {
                lic.ProductID = int.Parse(f[0], CultureInfo.InvariantCulture);
                lic.ProductVersion = new Version(f[1]);
                lic.IsTrial = f[2] == "T";
                lic.Limit1 = int.Parse(f[3], CultureInfo.InvariantCulture);
                lic.ExpirationDate = new DateTime(long.Parse(f[4], CultureInfo.InvariantCulture));
                lic.issued = new DateTime(long.Parse(f[5], CultureInfo.InvariantCulture));
                lic.scopeHash = f[6];
            }
            catch (Exception)
            {
                throw new FormatException("The license key is damaged.");
            }
            CheckTrial(lic.IsTrial, lic.issued, lic.ExpirationDate);
            if (lic.issued > DateTime.Now)
                throw new FormatException("The license key was written in the future.");
            return lic;
        }

        private static void CheckTrial(bool isTrial, DateTime issued, DateTime expiration)
        {
            if (!isTrial)
                throw new FormatException("The license key library accepts trial keys only.");
            if (expiration > issued.AddDays(TrialDays))
                throw new FormatException(string.Format("A trial key lasts {0} days at most.", TrialDays));
        }

        private static string Hash(string text)
        {
            using (SHA1 sha1 = SHA1.Create())
            {
                return BitConverter.ToString(sha1.ComputeHash(Encoding.UTF8.GetBytes(text))).Replace("-", "");
            }
        }
    }
}
