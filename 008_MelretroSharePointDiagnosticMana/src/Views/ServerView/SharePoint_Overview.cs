/*
 * A placeholder tab that shows only a static label; it draws no graphs, and its ClearView,
 * DrawView and ShowView overrides do nothing.
 */
using System;
using System.Windows.Forms;

namespace Melretro.SharePoint.DiagnosticManager.ManagementConsole.Views.ServerView
{
    public partial class SharePoint_Overview : TabAreaViewClass
    {
        /// <summary>
        /// Held in its own field; pSrvView and containerTable are never set here.
        /// </summary>
        private ServerView parent;

        public SharePoint_Overview(ServerView parentView)
        {
            InitializeComponent();
            parent = parentView;
        }

        #region Abstract methods

        public override void ClearView()
        {
        }

        protected override void DrawView()
        {
        }

        public override void ShowView(Object argument)
        {
        }

        #endregion
    }
}
