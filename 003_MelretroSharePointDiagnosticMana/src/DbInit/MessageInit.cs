/*
 * Writes four fixed message rows through RepositoryHelper, keyed by the public Message_* ids. Each
 * write first looks up its id and adds the row only when that lookup returns null.
 */
using Melretro.SharePoint.DiagnosticManager.CoreServices.Objects;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers;
using BBS.TracerX;

namespace Melretro.SharePoint.DiagnosticManager.CoreServices.DbInit
{
    /// <summary>
    /// Seeds the message texts the console reads by ID. Runs at every start after MetricInit;
    /// a text already stored under an ID is kept, so it can be edited in the repository.
    /// </summary>
    public class MessageInit
    {
        private static Logger logX = Logger.GetLogger("Melretro.SharePoint.DiagnosticManager.CoreServices.DbInit");

        /// <summary>
        /// These ids are the repository keys. Changing one seeds a new row under the new id and
        /// leaves the row stored under the old id in place, because nothing here deletes rows.
        /// </summary>
        public const int Message_NoFarms = 1;
        public const int Message_NoLicense = 2;
        public const int Message_ServiceStarting = 3;
        public const int Message_NoData = 4;

        public void InitDBInfo()
        {
            // Disposing the InfoCall scope at the end of the using block closes the logged call
            // around the four adds.
            using (logX.InfoCall())
            {
                AddWithoutOverwrite(Message_NoFarms, "No farms monitored",
                    "No SharePoint farm is monitored yet. Add a farm to start collecting its servers, pages and content.");
                AddWithoutOverwrite(Message_NoLicense, "No valid license",
                    "The repository holds no valid license key. Add a license key to monitor servers.");
                AddWithoutOverwrite(Message_ServiceStarting, "Collection service starting",
                    "The collection service is preparing the repository. Data appears once its first jobs have run.");
                AddWithoutOverwrite(Message_NoData, "No data collected",
                    "No data has been collected for this item yet.");
            }
        }

        private void AddWithoutOverwrite(int id, string title, string text)
        {
            // A null lookup is taken to mean the row is absent. Any row already stored under the
            // id stops the add, even one with another title, so a second run changes nothing.
            if (RepositoryHelper.GetSPMessageText_byID(id) == null)
                RepositoryHelper.AddSPMessageText(new SPMessageText() { SPMessageTextID = id, Title = title, MessageText = text });
        }
    }
}
