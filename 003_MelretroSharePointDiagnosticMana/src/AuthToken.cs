using System;
using System.Net;

namespace Melretro.SharePoint.DiagnosticManager.CoreServices
{
    /// <summary>
    /// Authentication information for collection service
    /// </summary>
    [Serializable]
    public class AuthToken
    {
        private readonly string username;
        private readonly string password;

        /// <summary>
        /// Constructs AuthToken with specified username and password
        /// </summary>
        /// <param name="username">Username including domain</param>
        /// <param name="password">Password</param>
        public AuthToken(string username, string password)
        {
            // Both values are required; an empty string is rejected the same way as null, and both
            // cases throw ArgumentNullException.
            if (String.IsNullOrEmpty(username)) throw new ArgumentNullException("username");
            if (String.IsNullOrEmpty(password)) throw new ArgumentNullException("password");
            this.username = username;
            this.password = password;
        }

        /// <summary>
        /// Constructs AuthToken from internal network credential
        /// </summary>
        /// <param name="credential">Private network credential</param>
        public AuthToken(NetworkCredential credential)
        {
            if (credential == null) throw new ArgumentNullException("credential");
            username = String.Format(@"{0}\{1}", credential.Domain, credential.UserName);
            // Unlike the string constructor, this one does not reject an empty or null password.
            password = credential.Password;
        }

        /// <summary>
        /// Gets username including domain
        /// </summary>
        public string Username
        {
            get { return username; }
        }

        /// <summary>
        /// Gets password
        /// </summary>
        public string Password
        {
            get { return password; }
        }
    }
}
