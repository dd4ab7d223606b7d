using System.Collections.Generic;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Objects;
using Melretro.SharePoint.DiagnosticManager.ManagementConsole.ServerAPI;

namespace Melretro.SharePoint.DiagnosticManager.ManagementConsole.Views.FarmView
{
    /// <summary>
    /// An area of a farm view. Its scope is the farm, or the web application or site collection
    /// the view shows: the service reads a web application's data for a WebAppID (null for the
    /// farm), and a site collection's for a nonzero SCID.
    /// </summary>
    public abstract class FarmAreaView : ListAreaView
    {
        protected FarmAreaView(FarmView farmView)
        {
            pFarmView = farmView;
        }

        protected int FarmID
        {
            get { return pFarmView._farm.SPFarmID; }
        }

        protected string ScopeWebAppID
        {
            get { return pFarmView.isWebAppView ? pFarmView.webApplication.WebAppID : null; }
        }

        protected int ScopeSCID
        {
            get { return pFarmView.isSiteCollectionView ? pFarmView.siteCollection.SCID : 0; }
        }

        protected override string NoDataMessage()
        {
            return pFarmView.farmOverview == null ? "No data available." : null;
        }

        /// <summary>The content object counts of the scope, now and 24 hours, 7 and 30 days ago.</summary>
        protected void AddObjectCounts()
        {
            SPObjectCountsSnapshot snapshot = API.RemoteControl.GetSPObjectCountSnapshot(FarmID, ScopeWebAppID, ScopeSCID);
            AddValues("Content now", snapshot.ocounts_current);
            AddValues("Content 24 hours ago", snapshot.ocounts_24hrs);
            AddValues("Content 7 days ago", snapshot.ocounts_7days);
            AddValues("Content 30 days ago", snapshot.ocounts_30days);
        }
    }

    /// <summary>The farm's state, SharePoint version and servers.</summary>
    public class FarmView_Dashboard : FarmAreaView
    {
        public FarmView_Dashboard(FarmView farmView) : base(farmView) { }

        protected override void Fill()
        {
            AddValues("Farm " + pFarmView._farm.FarmNameFriendly, pFarmView.farmOverview);
            AddTable("Servers", API.RemoteControl.GetServers(FarmID));
        }
    }

    /// <summary>The farm's current alerts.</summary>
    public class FarmView_Alerts : FarmAreaView
    {
        public FarmView_Alerts(FarmView farmView) : base(farmView) { }

        protected override void Fill()
        {
            AddTable("Current alerts", API.RemoteControl.GetCurrentAlertsForFarm(FarmID));
        }
    }

    /// <summary>The farm's content summary.</summary>
    public class Farm_Dashboard : FarmAreaView
    {
        public Farm_Dashboard(FarmView farmView) : base(farmView) { }

        protected override void Fill()
        {
            AddObjectCounts();
        }
    }

    /// <summary>A web application and its content summary.</summary>
    public class WebApp_Dashboard : FarmAreaView
    {
        public WebApp_Dashboard(FarmView farmView) : base(farmView) { }

        protected override void Fill()
        {
            AddValues("Web application", pFarmView.webApplication);
            AddObjectCounts();
        }
    }

    /// <summary>A site collection and its content summary.</summary>
    public class SiteCollection_Dashboard : FarmAreaView
    {
        public SiteCollection_Dashboard(FarmView farmView) : base(farmView) { }

        protected override void Fill()
        {
            AddValues("Site collection", pFarmView.siteCollection);
            AddObjectCounts();
        }
    }

    /// <summary>The farm's web applications, the largest and the fastest growing.</summary>
    public class Content_WebApps : FarmAreaView
    {
        public Content_WebApps(FarmView farmView) : base(farmView) { }

        protected override void Fill()
        {
            SPWebAppsGraphs graphs = API.RemoteControl.GetSPWebAppsGraphs(FarmID);
            AddTable("Web applications", graphs.farmWebApps);
            AddTable("Largest web applications", graphs.largestList);
            AddTable("Fastest growing web applications", graphs.fastestGrowingList);
        }
    }

    /// <summary>The scope's site collections, the largest and the fastest growing.</summary>
    public class Content_SiteCollections : FarmAreaView
    {
        public Content_SiteCollections(FarmView farmView) : base(farmView) { }

        protected override void Fill()
        {
            SPSiteCollectionsGraphs graphs = API.RemoteControl.GetSPSiteCollectionsGraphs(FarmID, ScopeWebAppID);
            AddTable("Site collections", graphs.farmSiteCollections);
            AddTable("Largest site collections", graphs.largestList);
            AddTable("Fastest growing site collections", graphs.fastestGrowingList);
        }
    }

    /// <summary>The scope's sites by age and size, the largest and the fastest growing.</summary>
    public class Content_Sites : FarmAreaView
    {
        public Content_Sites(FarmView farmView) : base(farmView) { }

        protected override void Fill()
        {
            SPSitesGraphs graphs = API.RemoteControl.GetSPSitesGraphs(FarmID, ScopeWebAppID, ScopeSCID);
            AddValues("Sites by age and size", graphs);
            AddTable("Largest sites", graphs.largestList);
            AddTable("Fastest growing sites", graphs.fastestGrowingList);
        }
    }

    /// <summary>The scope's lists and libraries by size, the largest and those with most documents.</summary>
    public class Content_Libraries : FarmAreaView
    {
        public Content_Libraries(FarmView farmView) : base(farmView) { }

        protected override void Fill()
        {
            SPListsGraphs graphs = API.RemoteControl.GetSPListsGraphs(FarmID, ScopeWebAppID, ScopeSCID);
            AddValues("Lists by size", graphs);
            AddTable("Largest lists", graphs.largestList);
            AddTable("Lists with the most documents", graphs.largestDocCountList);
        }
    }

    /// <summary>The scope's documents by file type.</summary>
    public class Content_DocComposition : FarmAreaView
    {
        public Content_DocComposition(FarmView farmView) : base(farmView) { }

        protected override void Fill()
        {
            List<SPListDocumentProfile> profile;
            if (pFarmView.isSiteCollectionView)
                profile = API.RemoteControl.GetSPListDocumentProfile_bySiteCollection(ScopeSCID);
            else if (pFarmView.isWebAppView)
                profile = API.RemoteControl.GetSPListDocumentProfile_byWebApplication(ScopeWebAppID);
            else
                profile = API.RemoteControl.GetSPListDocumentProfile_byFarm(FarmID);
            AddTable("Documents by type", profile);
        }
    }
}
