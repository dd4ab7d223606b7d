using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Melretro.SharePoint.DiagnosticManager.CoreServices
{
    /// <summary>
    /// Symmetric encryption of the passwords kept in the repository, so that the service and the
    /// console, which share these keys, can both read them back. AES-256 in CBC mode, the text in
    /// UTF-8, the result in Base64. The keys are derived from this class's own passphrases.
    /// </summary>
    public static class EncryptionHelper
    {
        private static readonly byte[] salt = Encoding.ASCII.GetBytes("ISPDM.Repository.Salt");
        private static readonly byte[] windowsKey = DeriveKey("ISPDM connection credentials");
        private static readonly byte[] quickKey = DeriveKey("ISPDM repository options");

        private static byte[] DeriveKey(string passphrase)
        {
            using (Rfc2898DeriveBytes kdf = new Rfc2898DeriveBytes(passphrase, salt, 1000))
                return kdf.GetBytes(32);
        }

        /// <summary>
        /// Encrypts a connection password with a random IV, which is stored in front of the
        /// cipher text, so the same password gives a different text each time.
        /// </summary>
        public static string EncryptWindowsPassword(string plainText)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Key = windowsKey;
                aes.GenerateIV();
                byte[] cipher = Transform(aes.CreateEncryptor(), Encoding.UTF8.GetBytes(plainText));
                byte[] all = new byte[aes.IV.Length + cipher.Length];
                aes.IV.CopyTo(all, 0);
                cipher.CopyTo(all, aes.IV.Length);
                return Convert.ToBase64String(all);
            }
        }

        /// <summary>Reverses EncryptWindowsPassword; a damaged text throws.</summary>
        public static string DecryptWindowsPassword(string cipherText)
        {
            byte[] all = Convert.FromBase64String(cipherText);
            using (Aes aes = Aes.Create())
            {
                byte[] iv = new byte[aes.BlockSize / 8];
                if (all.Length <= iv.Length)
                    throw new CryptographicException("The encrypted password is too short.");
                Array.Copy(all, iv, iv.Length);
                aes.Key = windowsKey;
                aes.IV = iv;
                byte[] plain = Transform(aes.CreateDecryptor(), all, iv.Length);
                return Encoding.UTF8.GetString(plain);
            }
        }

        /// <summary>
        /// Encrypts a repository option (the SMTP password); the same text always gives the same
        /// result. The empty text stays empty, as an unset option.
        /// </summary>
        public static string QuickEncrypt(string plainText)
        {
            if (String.IsNullOrEmpty(plainText))
                return "";
            using (Aes aes = Aes.Create())
            {
                aes.Key = quickKey;
                aes.IV = new byte[aes.BlockSize / 8];
                return Convert.ToBase64String(Transform(aes.CreateEncryptor(), Encoding.UTF8.GetBytes(plainText)));
            }
        }

        /// <summary>Reverses QuickEncrypt; a damaged text throws.</summary>
        public static string QuickDecrypt(string cipherText)
        {
            if (String.IsNullOrEmpty(cipherText))
                return "";
            using (Aes aes = Aes.Create())
            {
                aes.Key = quickKey;
                aes.IV = new byte[aes.BlockSize / 8];
                return Encoding.UTF8.GetString(Transform(aes.CreateDecryptor(), Convert.FromBase64String(cipherText)));
            }
        }

        private static byte[] Transform(ICryptoTransform transform, byte[] input, int offset = 0)
        {
            using (transform)
            using (MemoryStream output = new MemoryStream())
            {
                using (CryptoStream stream = new CryptoStream(output, transform, CryptoStreamMode.Write))
                    stream.Write(input, offset, input.Length - offset);
                return output.ToArray();
            }
        }
    }
}
