using System;
using System.Windows.Forms;

namespace Melretro.SharePoint.DiagnosticManager.ManagementConsole
{
    /// <summary>
    /// base object class for initial console views
    /// </summary>
    public abstract class ViewClass : UserControl
    {
        /// <summary>
        /// Defaults to true. This base class never reads or resets it, so derived views decide what
        /// it means.
        /// </summary>
        public bool needsRedraw = true;

        public DateTime viewIdentifier = DateTime.MinValue;

        /// <summary>
        /// has this view been loaded yet (not loaded  state)
        /// </summary>
        public bool viewVisible = false;

        public string helpTopic = "Melretro SharePoint diagnostic manager";

        #region Constructors

        protected ViewClass()
        {
        }

        #endregion

        #region Methods
        /// <summary>
        /// all initial intialization
        /// leave loading logic out of this routine (goes in displayview)
        /// </summary>
        public abstract void ShowView();


        /// <summary>
        /// Only clears the visibility flag. Overrides should call the base so viewVisible stays in
        /// step with the view.
        /// </summary>
        public virtual void HideView()
        {
            viewVisible = false;
        }

        /// <summary>
        /// reload the data for this view
        /// </summary>
        public abstract void RefreshView();

        /// <summary>
        /// clear out the view of data (not un-initialize)
        /// </summary>
        public abstract void ClearView();


        /// <summary>
        /// load all data (currently the VIEW is tied to the data 
        /// IF these should be seperated in the future it should go in here
        /// </summary>
        protected abstract void DisplayView();
        #endregion
    }
}
