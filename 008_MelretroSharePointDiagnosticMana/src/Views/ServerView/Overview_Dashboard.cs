/*
 * Gives each tree icon kind a fixed integer: TreeIcons16 covers status and page icons, and
 * TreeIcons48 covers server icons.
 */
using System.Windows.Forms;

using DravoTec.WinForms;
using DevComponents.DotNetBar;

using Melretro.SharePoint.DiagnosticManager.ManagementConsole.Views.Graphs;

namespace Melretro.SharePoint.DiagnosticManager.ManagementConsole.Views.ServerView
{
    public partial class Overview_Dashboard : TabAreaViewClass
    {
        #region Variables

        /// <summary>
        /// Every value is written out and they run from 0 to 12 without gaps, so each member casts
        /// to a fixed int.
        /// </summary>
        private enum TreeIcons16
        {
            Unknown = 0,
            OK = 1,
            Warning = 2,
            Critical = 3,
            NotLicensed = 4,
            GreyCircle = 5,
            Window = 6,
            Windows = 7,
            Page = 8,
            Page_OK = 9,
            Page_Warning = 10,
            Page_Critical = 11,
            Page_Paused = 12
        }

        /// <summary>
        /// Values 7 to 13 repeat the states of 0 to 6 in the same order, so each New member is its
        /// plain member plus 7; for example, Server_Warning 2 pairs with Server_New_Warning 9.
        /// </summary>
        private enum TreeIcons48
        {
            Server_Unknown = 0,
            Server_OK = 1,
            Server_Warning = 2,
            Server_Critical = 3,
            Server = 4,
            Server_Paused = 5,
            Server_NotLicensed = 6,
            Server_New_Unknown = 7,
            Server_New_OK = 8,
            Server_New_Warning = 9,
            Server_New_Critical = 10,
            Server_New = 11,
            Server_New_Paused = 12,
            Server_New_NotLicensed = 13
        }
        #endregion
    }
}
