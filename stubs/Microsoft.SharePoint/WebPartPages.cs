// Stand-in for the web-part and page-control parts of the SharePoint object model (see SPFarm.cs):
// the web parts stored for a page and the form mode of the page being served.
using System.Collections.Generic;
using System.Web.UI.WebControls;

namespace Microsoft.SharePoint.WebPartPages
{
    /// <summary>A SharePoint web part, as the ASP.NET one.</summary>
    public class WebPart : System.Web.UI.WebControls.WebParts.WebPart
    {
        /// <summary>Mono's web part throws NotImplementedException here, which stops it rendering.</summary>
        public override ContentDirection Direction { get; set; }
    }

    /// <summary>The web parts of one page, outside of any page request.</summary>
    public class SPLimitedWebPartManager
    {
        public SPLimitedWebPartManager(List<System.Web.UI.WebControls.WebParts.WebPart> webParts)
        {
            WebParts = webParts;
        }

        public List<System.Web.UI.WebControls.WebParts.WebPart> WebParts { get; private set; }
    }
}

namespace Microsoft.SharePoint.WebControls
{
    /// <summary>The form state of the page being served; the stand-in serves pages for display only.</summary>
    public class SPFormContext
    {
        public SPControlMode FormMode
        {
            get { return SPControlMode.Display; }
        }
    }
}
