/*
 * Maps one connection-info row between a SqlDataReader, stored-procedure parameters and an object
 * whose option2 value is kept encrypted in the database. Reading decrypts option2 and strips its
 * salt. LogLoadInsertParms salts and encrypts it again. As a result, the in-memory field holds
 * plain text after ReadDataReader and cipher text only in parameters.
 */
using System;
using BBS.TracerX;

namespace Melretro.SharePoint.DiagnosticManager.CoreServices.Objects
{
    [Serializable]
    public class SPConnectionInfo : SPDataObject
    {
        public int ciid;
        public string option1 = "";
        public string option2 = "";

        public static SPConnectionInfo ReadDataReader(System.Data.SqlClient.SqlDataReader dataReader)
        {
            SPConnectionInfo ci = new SPConnectionInfo();
            ci.ciid = (int)dataReader["ciid"];
            ci.option1 = (string)dataReader["option1"];
            ci.option2 = (string)dataReader["option2"];
            // option2 is decrypted in place. A stored value whose decrypted text has no '}' makes
            // DecryptWithSalt throw, so the whole read fails.
            ci.option2 = DecryptWithSalt(ci.option2);
            return ci;
        }

        public override void LogLoadInsertParms(System.Data.SqlClient.SqlParameter[] parameters, Logger logX)
        {
            foreach (System.Data.SqlClient.SqlParameter sqlParm in parameters)
            {
                switch (sqlParm.ParameterName)
                {                    
                    case "@RETURN_VALUE":
                        break;
                    case "@ciid":
                        sqlParm.Value = ciid;
                        break;
                    case "@option1":
                        sqlParm.Value = option1;
                        break;
                    case "@option2":
                        // The same option2 gives different cipher text on every call, because
                        // EncryptWithSalt prefixes a fresh GUID each time.
                        sqlParm.Value = EncryptWithSalt(option2);
                        break;
                    default:
                        // Unmatched parameters are logged and blanked: null when the parameter is
                        // nullable, otherwise an empty string.
                        logX.Info("Unknown SQLInput Parameter Name: " + sqlParm.ParameterName);
                        if (sqlParm.IsNullable)
                            sqlParm.Value = null;
                        else
                            sqlParm.Value = "";
                        break;
                }
                logX.DebugFormat("{0} = {1}", sqlParm.ParameterName, sqlParm.Value);
            }
        }

        public static string EncryptWithSalt(string plainText)
        {
            // generate a new guid for each encrypt and salt it
            string saltId = System.Guid.NewGuid().ToString();
            string saltedPlainText = "{" + saltId + "}" + plainText;

            // return the encrypted text
            return EncryptionHelper.EncryptWindowsPassword(saltedPlainText);
        }

        public static string DecryptWithSalt(string cypherText)
        {
            string decipheredSaltedText = EncryptionHelper.DecryptWindowsPassword(cypherText);
            // A GUID string in the default format has no braces, so the first '}' closes the salt.
            // For example, "pw}1" salted as "{guid}pw}1" comes back as "pw}1", and an empty secret
            // comes back empty.
            int saltEndIndex = decipheredSaltedText.IndexOf('}');
            if (saltEndIndex == -1)
            {
                throw new Exception("Unsalted encryption used.  Not able to decrypt.");
            }
            return decipheredSaltedText.Substring(saltEndIndex + 1);            
        }
    }
}
