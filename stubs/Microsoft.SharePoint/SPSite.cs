// Stand-in for the site part of the SharePoint object model (see SPFarm.cs): site collections,
// their webs and lists, and the context of the page request being served. A site or web is found
// by URL among those the caller set up in SPFarm.Local.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Web;
using System.Web.UI.WebControls.WebParts;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.WebControls;
using Microsoft.SharePoint.WebPartPages;

namespace Microsoft.SharePoint
{
    public class SPSite : IDisposable
    {
        private readonly string _requestUrl;

        /// <summary>Opens the site collection of the local farm that holds the given URL.</summary>
        public SPSite(string requestUrl)
        {
            SPSite found = null;
            if (SPFarm.Local != null)
                foreach (SPWebApplication webApp in SPFarm.Local.WebApplications())
                    foreach (SPSite site in webApp.Sites)
                        if (SPWeb.Holds(site.Url, requestUrl) && (found == null || site.Url.Length > found.Url.Length))
                            found = site;
            if (found == null)
                throw new FileNotFoundException("No site collection of the local farm holds " + requestUrl);
            Url = found.Url;
            RootWeb = found.RootWeb;
            _requestUrl = requestUrl;
        }

        /// <summary>A new site collection at url, for the caller that sets up the farm.</summary>
        public SPSite(string url, SPWeb rootWeb)
        {
            Url = url.TrimEnd('/');
            RootWeb = rootWeb;
            _requestUrl = Url;
        }

        public string Url { get; private set; }

        public SPWeb RootWeb { get; private set; }

        /// <summary>The deepest web of the site collection that holds the URL the site was opened with.</summary>
        public SPWeb OpenWeb()
        {
            SPWeb web = RootWeb;
            for (bool deeper = true; deeper; )
            {
                deeper = false;
                foreach (SPWeb sub in web.Webs)
                    if (SPWeb.Holds(sub.Url, _requestUrl))
                    {
                        web = sub;
                        deeper = true;
                        break;
                    }
            }
            return web;
        }

        public void Close()
        {
        }

        public void Dispose()
        {
        }
    }

    public class SPWeb : IDisposable
    {
        public SPWeb(string url, string title)
        {
            ID = Guid.NewGuid();
            Url = url.TrimEnd('/');
            Title = title;
            Lists = new List<SPList>();
            Webs = new List<SPWeb>();
            AllProperties = new Hashtable();
            PageWebParts = new Dictionary<string, List<System.Web.UI.WebControls.WebParts.WebPart>>(StringComparer.OrdinalIgnoreCase);
        }

        public Guid ID { get; private set; }

        public string Url { get; private set; }

        public string Title { get; private set; }

        public List<SPList> Lists { get; private set; }

        /// <summary>The child webs.</summary>
        public List<SPWeb> Webs { get; private set; }

        public Hashtable AllProperties { get; private set; }

        /// <summary>The web parts stored for each page of this web, by the page's URL.</summary>
        public Dictionary<string, List<System.Web.UI.WebControls.WebParts.WebPart>> PageWebParts { get; private set; }

        /// <summary>The web parts stored for the page at pageUrl (its query aside).</summary>
        public SPLimitedWebPartManager GetLimitedWebPartManager(string pageUrl, PersonalizationScope scope)
        {
            List<System.Web.UI.WebControls.WebParts.WebPart> parts;
            if (!PageWebParts.TryGetValue(StripQuery(pageUrl), out parts))
                parts = new List<System.Web.UI.WebControls.WebParts.WebPart>();
            return new SPLimitedWebPartManager(parts);
        }

        public void Close()
        {
        }

        public void Dispose()
        {
        }

        internal static string StripQuery(string url)
        {
            int end = url.IndexOfAny(new char[] { '?', '#' });
            return end < 0 ? url : url.Substring(0, end);
        }

        /// <summary>Whether url lies at or below baseUrl.</summary>
        internal static bool Holds(string baseUrl, string url)
        {
            string path = StripQuery(url);
            string root = baseUrl.TrimEnd('/');
            return path.Equals(root, StringComparison.OrdinalIgnoreCase) ||
                path.StartsWith(root + "/", StringComparison.OrdinalIgnoreCase);
        }
    }

    public class SPList
    {
        public SPList(string title, string defaultViewUrl)
        {
            Title = title;
            DefaultViewUrl = defaultViewUrl;
        }

        public string Title { get; private set; }

        /// <summary>The list's default view, as a server-relative or an absolute URL.</summary>
        public string DefaultViewUrl { get; private set; }
    }

    public enum SPControlMode
    {
        Invalid,
        Display,
        Edit,
        New
    }

    /// <summary>The SharePoint context of the page request being served.</summary>
    public class SPContext
    {
        private SPContext(SPWeb web)
        {
            Web = web;
            FormContext = new SPFormContext();
        }

        /// <summary>The context of the current request, or null outside a request for a page of the local farm.</summary>
        public static SPContext Current
        {
            get
            {
                HttpContext http = HttpContext.Current;
                if (http == null)
                    return null;
                try
                {
                    return new SPContext(new SPSite(http.Request.Url.ToString()).OpenWeb());
                }
                catch (FileNotFoundException)
                {
                    return null;
                }
            }
        }

        public SPWeb Web { get; private set; }

        public SPFormContext FormContext { get; private set; }
    }
}
