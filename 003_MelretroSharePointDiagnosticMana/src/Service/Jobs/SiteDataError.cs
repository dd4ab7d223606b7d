/*
 * Pairs a URL with optional error text and formats them into one message string on request.
 */
using System;
namespace Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Jobs
{
    public class SiteDataError
    {

        private String Url;
        private String Error;
        public SiteDataError(String url, String error)
        {
            this.Url = url;
            this.Error = error;
        }
        public String ErrorMessage
        {
            get
            {
                // A null or empty error yields only the URL, with no separator; otherwise url
                // "site/a" and error "Denied" give "site/a - Denied".
                if (String.IsNullOrEmpty(this.Error))
                {
                    return this.Url;
                }
                return this.Url + " - " + this.Error;
            }
        }
    }
}
