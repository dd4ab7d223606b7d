/*
 * Sends SMTP mail whose settings come either from repository values read through GroomDatabase or
 * from strings passed to the second constructor; both constructors fill the same private fields.
 * Both constructors throw when the server name is empty or "none" or the From address is empty, so
 * a constructed instance always has these two. Each send method checks the To list, gets a client
 * from createClient and a message from createMessage, and sends synchronously. The HTML variants
 * only set IsBodyHtml, and the attachment overloads add a file's text as a plain UTF-8 attachment.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Mail;
using BBS.TracerX;
using System.Net.Mime;
using System.IO;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Jobs;

namespace Melretro.SharePoint.DiagnosticManager.CoreServices
{
    public class EMailHelper
    {
        private static Logger logX = Logger.GetLogger("Melretro.SharePoint.DiagnosticManager.CoreServices");

        private string _smtpServerName;
        /// <summary>
        /// Zero selects the SmtpClient constructor without a port; see createClient.
        /// </summary>
        private int _smtpServerPort;
        private bool _useSSL;
        private string _userName;
        /// <summary>
        /// After construction this holds the decrypted password, or the raw input if decryption
        /// threw.
        /// </summary>
        private string _password;
        private string _fromAddr;
        private string _replyToAddr;
        private string _toList;
        private string _ccList;
        private string _footer;

        /// <summary>
        /// Lets callers replace the configured recipients after construction; every send method
        /// throws if this is null or empty when called.
        /// </summary>
        public string ToList
        {
            get { return _toList; }
            set { _toList = value; }
        }

        public EMailHelper()
        {
            // The default "none" is treated the same as a missing value by the check below.
            _smtpServerName = GroomDatabase.GetSPRepositoryInfo_stringValWithDefault("ISPDM.EMail.SMTPServerName", "none");
            if (string.IsNullOrEmpty(_smtpServerName) || _smtpServerName.CompareTo("none") == 0)
                throw new Exception("SMTP Server Name is not configured.  EMail is disabled.");

            _smtpServerPort = GroomDatabase.GetSPRepositoryInfo_intValWithDefault("ISPDM.EMail.SMTPPortNumber", 25);
            _useSSL = GroomDatabase.GetSPRepositoryInfo_boolValWithDefault("ISPDM.EMail.UseSSL", false);
            _userName = GroomDatabase.GetSPRepositoryInfo_stringValWithDefault("ISPDM.EMail.UserName", "");
            // The password is read from the "UserOther" key and may be stored encrypted.
            _password = GroomDatabase.GetSPRepositoryInfo_stringValWithDefault("ISPDM.EMail.UserOther", "");
            try
            {
                // Only a non-empty value is decrypted; if decryption throws, the warning is logged
                // and _password keeps the stored text unchanged.
                if (_password.Length > 0)
                {
                    _password = EncryptionHelper.QuickDecrypt(_password);
                }
            }
            catch (Exception ex)
            {
                logX.WarnFormat("Decrypting string failed.  Most likely because it was empty.  Error = {0}", ex.Message);
            }

            _fromAddr = GroomDatabase.GetSPRepositoryInfo_stringValWithDefault("ISPDM.EMail.FromAddr", "");
            if (string.IsNullOrEmpty(_fromAddr))
                throw new Exception("SMTP From Address is not configured.  EMail is disabled.");

            _replyToAddr = GroomDatabase.GetSPRepositoryInfo_stringValWithDefault("ISPDM.EMail.ReplyToAddr", "");
            _toList = GroomDatabase.GetSPRepositoryInfo_stringValWithDefault("ISPDM.EMail.ToList", "");
            _ccList = GroomDatabase.GetSPRepositoryInfo_stringValWithDefault("ISPDM.EMail.CCList", "");
            _footer = GroomDatabase.GetSPRepositoryInfo_stringValWithDefault("ISPDM.EMail.Footer", "");
        }

        public EMailHelper(string smtpServerName, string smtpServerPort, string useSSL, 
            string userName, string password, string fromAddr, string replyToAddr, string toList, 
            string ccList, string footer)
        {
            _smtpServerName = smtpServerName;
            if (string.IsNullOrEmpty(_smtpServerName) || _smtpServerName.CompareTo("none") == 0)
                throw new Exception("SMTP Server Name is not configured.  EMail is disabled.");

            // Unlike the repository path there is no default here: a non-numeric port makes
            // int.Parse throw, and a null or empty password leaves _password null.
            _smtpServerPort = int.Parse(smtpServerPort);
            _useSSL = ReadBool(useSSL);
            _userName = userName;
            if (!string.IsNullOrEmpty(password))
            {
                try
                {                    
                    _password = EncryptionHelper.QuickDecrypt(password);
                }
                catch (Exception)
                {
                    // Falls back to treating the argument as an already-plain password.
                    _password = password;
                }
            }
            _fromAddr = fromAddr;
            if (string.IsNullOrEmpty(_fromAddr))
                throw new Exception("SMTP From Address is not configured.  EMail is disabled.");

            _replyToAddr = replyToAddr;
            _toList = toList;
            _ccList = ccList;
            _footer = footer;
        }

        /// <summary>
        /// Case-insensitive "true" or "yes", or exactly "1", give true; anything else, e.g. "Y" or
        /// " true", gives false. value must not be null, since ToLower is called on it.
        /// </summary>
        public static bool ReadBool(string value)
        {
            if (value.ToLower().CompareTo("true") == 0 ||
                value.CompareTo("1") == 0 ||
                value.ToLower().CompareTo("yes") == 0)
                return true;
            else
                return false;
        }
        /// <summary>
        /// Applies the same two checks as the repository constructor without throwing, so callers
        /// can test before constructing.
        /// </summary>
        public static bool IsEMailConfigured()
        {
            string smtpServerName = GroomDatabase.GetSPRepositoryInfo_stringValWithDefault("ISPDM.EMail.SMTPServerName", "none");
            if (string.IsNullOrEmpty(smtpServerName) || smtpServerName.CompareTo("none") == 0)
                return false;

            // The variable is reused here to hold the From address.
            smtpServerName = GroomDatabase.GetSPRepositoryInfo_stringValWithDefault("ISPDM.EMail.FromAddr", "");
            if (string.IsNullOrEmpty(smtpServerName))
                return false;
            
            return true;
        }

        public void SendEMail(string subject, string body)
        {
            using (logX.InfoCall())
            {
                // Checked before any client or message is built, so nothing is sent without
                // recipients.
                if (string.IsNullOrEmpty(_toList))
                    throw new Exception("SMTP To Address List is not configured.  EMail is disabled.");

                SmtpClient client = createClient();
                MailMessage message = createMessage(subject, body);

                client.Send(message);
            }
        }

        public void SendEMail(string subject, string body, string attachmentFileName)
        {
            using (logX.InfoCall())
            {
                if (string.IsNullOrEmpty(_toList))
                    throw new Exception("SMTP To Address List is not configured.  EMail is disabled.");

                SmtpClient client = createClient();
                MailMessage message = createMessage(subject, body, attachmentFileName);

                client.Send(message);
            }
        }

        public void SendHTMLEMail(string subject, string body)
        {
            using (logX.InfoCall())
            {
                if (string.IsNullOrEmpty(_toList))
                    throw new Exception("SMTP To Address List is not configured.  EMail is disabled.");

                SmtpClient client = createClient();
                MailMessage message = createMessage(subject, body);
                // Set after createMessage, so the footer and machine-name text appended there also
                // become part of the HTML body.
                message.IsBodyHtml = true;

                client.Send(message);
            }
        }

        public void SendHTMLEMail(string subject, string body, string attachmentFileName)
        {
            using (logX.InfoCall())
            {
                if (string.IsNullOrEmpty(_toList))
                    throw new Exception("SMTP To Address List is not configured.  EMail is disabled.");

                SmtpClient client = createClient();
                MailMessage message = createMessage(subject, body, attachmentFileName);
                message.IsBodyHtml = true;

                client.Send(message);
            }
        }

        protected MailMessage createMessage(string subject, string body)
        {
            MailMessage message = new MailMessage();
            message.From = new MailAddress(_fromAddr);
            if (!string.IsNullOrEmpty(_replyToAddr))
                message.ReplyTo = new MailAddress(_replyToAddr);
            // Sender is always the same address as From.
            message.Sender = message.From;
            message.Subject = subject;
            // E.g. body "Done", footer "F" on host SRV1 gives "Done\n\n\nF\n\nSent from SRV1"; an
            // empty footer still leaves the separators and the "Sent from" line.
            message.Body = body + "\n\n\n" + string.Format("{0}\n\nSent from {1}", _footer, System.Environment.MachineName);

            string toList = _toList.Replace(';', ',');  // Let's be tolerant of syntax mistakes
            message.To.Add(toList);

            if (!string.IsNullOrEmpty(_ccList))
            {
                string ccList = _ccList.Replace(';', ',');  // Let's be tolerant of syntax mistakes
                message.CC.Add(ccList);
            }
            return message;
        }
        protected MailMessage createMessage(string subject, string body, string attachmentFileName)
        {
            MailMessage message = createMessage(subject, body);
            // Reads the whole file into memory as text; a missing file throws before anything is
            // sent.
            string text = File.ReadAllText(attachmentFileName);
            // The text is attached as a plain UTF-8 string, so binary file content is not
            // preserved.
            message.Attachments.Add(Attachment.CreateAttachmentFromString(text, new ContentType("text/plain; charset=UTF-8")));

            return message;
        }
        protected SmtpClient createClient()
        {
            SmtpClient client;
            
            // A port of 0 uses the host-only constructor, leaving the port to the library's
            // default.
            if(_smtpServerPort == 0)
                client = new SmtpClient(_smtpServerName);
            else
                client = new SmtpClient(_smtpServerName, _smtpServerPort);
            client.DeliveryMethod = SmtpDeliveryMethod.Network;
            // EnableSsl is only ever set to true here; otherwise it keeps the client's default.
            if(_useSSL)
                client.EnableSsl = true;
            // Keeps the process identity from being sent; only the credentials set below, if any,
            // are used.
            client.UseDefaultCredentials = false;
            // An empty user name or "none" means no credentials, so the connection is made without
            // authentication.
            if (!string.IsNullOrEmpty(_userName) && _userName.CompareTo("none")!=0)
            {
                string[] user = _userName.Split('\\');
                if (user.Length > 1)
                    client.Credentials = new NetworkCredential(user[1], _password, user[0]);
                else
                    client.Credentials = new NetworkCredential(_userName, _password);
            }
            else
            {
                client.Credentials = null;
            }

            return client;
        }
    }
}
