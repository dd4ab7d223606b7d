/*
 * Holds counts of files, folders, lists and list items, plus a list of default view URLs; every
 * count starts at zero.
 */
using System.Collections.Generic;
using System.Runtime.Remoting;
using BBS.TracerX;

namespace Melretro.SharePoint.DiagnosticManager.CoreServices.SharePoint
{
    public class FileFolderListItemCount
    {
        public int fileCount;
        public int folderCount;
        public int listCount;
        public int listItemCount;
        public List<string> listDefaultViewURLs;

        public FileFolderListItemCount()
        {
            // The URL list is created here so callers can add entries without a null check.
            listDefaultViewURLs = new List<string>();      
        }
    }
}
