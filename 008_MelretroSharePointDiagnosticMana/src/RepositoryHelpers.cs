/*
 * Reads and writes repository options as name/value string pairs. RepositoryHelpers keeps them in
 * a dictionary filled by LoadDictionary and offers typed reads that fall back to empty, zero or
 * false. The CreateRepositoryInfo overloads go the other way, formatting values into
 * SPRepositoryInfo entries, with passwords passed through EncryptionHelper. ServerHelpers fetches
 * the current options from the remote API to check whether e-mail or SNMP settings are filled in.
 * The getters see only the empty dictionary from the constructor until LoadDictionary has run.
 */
using System;
using Melretro.SharePoint.DiagnosticManager.CoreServices;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Objects;
using System.Collections.Generic;
using Melretro.SharePoint.DiagnosticManager.ManagementConsole.ServerAPI;

namespace Melretro.SharePoint.DiagnosticManager.ManagementConsole
{
    public class RepositoryHelpers
    {
        /// <summary>
        /// LoadDictionary replaces this instance, so any reference to the old dictionary held
        /// elsewhere does not see reloaded values.
        /// </summary>
        public Dictionary<string, string> OptionsDictionary;
        public RepositoryHelpers()
        {
            OptionsDictionary = new Dictionary<string, string>();
        }

        public string GetStringFromDictionary(string optionName)
        {
            string valStr = "";
            // TryGetValue sets valStr to null when the name is missing, so it is reset to empty; a
            // value stored as null is still returned as null.
            if (!OptionsDictionary.TryGetValue(optionName, out valStr))
            {
                valStr = "";
            }
            return (valStr);
        }
        /// <summary>
        /// A missing name gives an empty string without calling QuickDecrypt; any stored value,
        /// including an empty one, is decrypted.
        /// </summary>
        public string GetDecryptedPasswordFromDictionary(string optionName)
        {
            string valStr = "";
            if (!OptionsDictionary.TryGetValue(optionName, out valStr))
            {
                valStr = "";
            }
            else
            {
                valStr = EncryptionHelper.QuickDecrypt(valStr);
            }
            return (valStr);
        }

        public int GetIntFromDictionary(string optionName)
        {
            int valInt = 0;
            string valStr;

            if (OptionsDictionary.TryGetValue(optionName, out valStr))
            {
                try
                {
                    // For example " 42 " gives 42, while "abc" or "99999999999" throws and the
                    // catch returns 0; a missing name also gives 0.
                    valInt = Convert.ToInt32(valStr.Trim());
                }
                catch
                {
                    valInt = 0;
                }
            }
            return (valInt);
        }

        public bool GetBoolFromDictionary(string optionName)
        {
            bool valBool = false;
            string valStr;

            if (OptionsDictionary.TryGetValue(optionName, out valStr))
            {
                // "true" and "yes" match in any case and "1" matches exactly; anything else, such
                // as "on", or a missing name gives false.
                if ((valStr.Trim().ToUpper() == "TRUE") || (valStr.Trim().ToUpper() == "YES") || (valStr.Trim() == "1"))
                {
                    valBool = true;
                }
            }
            return valBool;
        }


        public void LoadDictionary(List<SPRepositoryInfo> infoList)
        {
            // The dictionary is replaced before the loop, so a duplicate name makes Add throw
            // partway through and leaves a partly filled dictionary.
            OptionsDictionary = new Dictionary<string, string>();

            foreach (SPRepositoryInfo item in infoList)
            {
                OptionsDictionary.Add(item.Name, item.Value);
            }
        }

        public SPRepositoryInfo CreateRepositoryInfo(string name, string value)
        {
            SPRepositoryInfo info = new SPRepositoryInfo();
            info.Name = name;
            info.Value = value;
            return info;
        }

        public SPRepositoryInfo CreateRepositoryInfo_Password(string name, string value)
        {
            SPRepositoryInfo info = new SPRepositoryInfo();
            info.Name = name;
            // An empty password is stored empty instead of encrypted.
            if (value == "")
            {
                info.Value = value;
            }
            else
            {
                info.Value = EncryptionHelper.QuickEncrypt(value);
            }
            return info;
        }

        public SPRepositoryInfo CreateRepositoryInfo(string name, int value)
        {
            SPRepositoryInfo info = new SPRepositoryInfo();
            info.Name = name;
            info.Value = value.ToString();
            return info;
        }

        public SPRepositoryInfo CreateRepositoryInfo(string name, bool value)
        {
            SPRepositoryInfo info = new SPRepositoryInfo();
            info.Name = name;
            // Writes lowercase "true" or "false", which GetBoolFromDictionary reads back because
            // it compares in upper case.
            if (value == true)
            {
                info.Value = "true";
            }
            else
            {
                info.Value = "false";
            }
            return info;
        }
    }

    public class ServerHelpers
    {
        /// <summary>
        /// Fetches a fresh option list from the remote API on each call; valid only when the from
        /// address, reply-to address and SMTP server name are all non-empty.
        /// </summary>
        public static bool AreSmtpOptionsValid()
        {
            bool valid = false;
            try
            {
                RepositoryHelpers repo = new RepositoryHelpers();
                List<SPRepositoryInfo> list = Melretro.SharePoint.DiagnosticManager.ManagementConsole.ServerAPI.API.RemoteControl.GetSPRepositoryInfo();
                repo.LoadDictionary(list);
                string rpFromAddr = repo.GetStringFromDictionary("ISPDM.EMail.FromAddr");
                string rpReplyToAddr = repo.GetStringFromDictionary("ISPDM.EMail.ReplyToAddr");
                string rpSMTPServerName = repo.GetStringFromDictionary("ISPDM.EMail.SMTPServerName");
                if (String.IsNullOrEmpty(rpFromAddr) || String.IsNullOrEmpty(rpReplyToAddr) || String.IsNullOrEmpty(rpSMTPServerName))
                {
                    valid = false;
                }
                else
                {
                    valid = true;
                }
            }
            catch (Exception)
            {
                // options could not be read; treated as invalid
            }
            return valid;
        }


        /// <summary>
        /// Checks only that the port and server name are present; the port is not parsed, so a
        /// non-numeric port still counts as valid.
        /// </summary>
        public static bool AreSnmpOptionsValid()
        {
            bool valid = false;
            try
            {
                RepositoryHelpers repo = new RepositoryHelpers();
                List<SPRepositoryInfo> list = Melretro.SharePoint.DiagnosticManager.ManagementConsole.ServerAPI.API.RemoteControl.GetSPRepositoryInfo();
                repo.LoadDictionary(list);
                string rpPortNumber = repo.GetStringFromDictionary("ISPDM.SNMP.PortNumber");
                string rpServerName = repo.GetStringFromDictionary("ISPDM.SNMP.ServerName");
                if (String.IsNullOrEmpty(rpPortNumber) || String.IsNullOrEmpty(rpServerName))
                {
                    valid = false;
                }
                else
                {
                    valid = true;
                }
            }
            catch (Exception)
            {
                // options could not be read; treated as invalid
            }
            return valid;
        }
    }
}
