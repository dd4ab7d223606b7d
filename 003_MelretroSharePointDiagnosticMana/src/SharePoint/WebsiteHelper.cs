/*
 * Static HTTP helpers that fetch SharePoint pages and endpoints and return raw bytes, a timing
 * figure, parsed XML or parsed HTML. Each method builds its own HttpWebRequest, attaches either
 * the process's default network credentials or a credential cache built from an AuthToken, and
 * reads the response inside a using block. The extra-query-parameter methods append a fixed action
 * parameter to the caller's URL before sending it. GetUrlResponseTime also sets the process-wide
 * certificate validation callback from a repository setting, so it changes how HTTPS requests made
 * later in the process are validated.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Net;
using System.Diagnostics;
using System.Xml;
using BBS.TracerX;
using HtmlAgilityPack;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Jobs;

namespace Melretro.SharePoint.DiagnosticManager.CoreServices.SharePoint
{
    /// <summary>
    /// Stateless: every member is static and no request object is shared between calls.
    /// </summary>
    public class WebsiteHelper
    {
        /// <summary>
        /// Single logger shared by all methods, used for certificate warnings and for parse and
        /// request errors.
        /// </summary>
        private static readonly Logger logX = Logger.GetLogger("Melretro.SharePoint.DiagnosticManager.CoreServices.Scheduler");
        /// <summary>
        /// Returns null for any failure, because every exception from DownloadData is caught and
        /// discarded, so callers cannot tell a network error from an unreachable URL.
        /// </summary>
        public static Byte[] DownloadImageFile(string url)
        {
            Byte[] image = null;

            WebClient client = new WebClient();
            try
            {
                image = client.DownloadData(url);
            }
            catch (Exception)
            {
                
            }
            return image;
        }

        // Accepts certificates whose only problem is an untrusted chain
        public static bool RemoteCertificateValidation_Ignore(object sender,
            System.Security.Cryptography.X509Certificates.X509Certificate certificate,
            System.Security.Cryptography.X509Certificates.X509Chain chain,
            System.Net.Security.SslPolicyErrors sslPolicyErrors)
        {
            // A chain error alone is tolerated
            if (sslPolicyErrors == System.Net.Security.SslPolicyErrors.RemoteCertificateChainErrors)
            {
                logX.Warn("Remote certificate did not have a good trust chain.  Accepting anyway.");
                return true;
            }

            if (sslPolicyErrors == System.Net.Security.SslPolicyErrors.RemoteCertificateNameMismatch)
            {
                logX.Warn("Remote certificate did not have a good name match.  Denying connection.");
                return false;
            }

            if (sslPolicyErrors == System.Net.Security.SslPolicyErrors.RemoteCertificateNotAvailable)
            {
                logX.Warn("Remote certificate did not exist.  Denying connection.");
                return false;
            }

            // SslPolicyErrors is a flags value and the checks above use exact equality, so a
            // combination such as chain errors plus a name mismatch matches none of them and is
            // rejected here, since it is not None.
            return sslPolicyErrors == System.Net.Security.SslPolicyErrors.None;
        }

        /// <summary>
        /// Uses the process's default network credentials, because the delegated overload treats a
        /// null token that way.
        /// </summary>
        public static long GetUrlResponseTime(string url, out bool isSharePointSite)
        {
            return GetUrlResponseTime(url, null, out isSharePointSite);
        }

        /// <summary>
        /// Returns elapsed milliseconds from just before the request is sent until the whole body
        /// has been read, and reports through isSharePointSite whether the first chunk of the body
        /// carries the SharePoint generator marker; request and network exceptions are not caught.
        /// </summary>
        public static long GetUrlResponseTime(string url, AuthToken credentials, out bool isSharePointSite)
        {
            isSharePointSite = false;
            long iServerResponseTime;

            HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(url);
            if (credentials == null)
            {
                httpWebRequest.Credentials = CredentialCache.DefaultNetworkCredentials;
            }
            else
            {
                NetworkCredential nCache;

                if (credentials.Username.Contains("\\"))
                {
                    string[] cred;
                    cred = credentials.Username.Split('\\');
                    nCache = new NetworkCredential(cred[1], credentials.Password, cred[0]);
                }
                else
                {
                    nCache = new NetworkCredential(credentials.Username, credentials.Password);
                }

                // The same credential is registered for NTLM, Negotiate, Kerberos and Basic so
                // that whichever scheme the server offers can be answered.
                CredentialCache cCache = new CredentialCache();
                Uri uri = new Uri(url);
                cCache.Add(uri, "NTLM", nCache);
                cCache.Add(uri, "Negotiate", nCache);
                cCache.Add(uri, "Kerberos", nCache);
                cCache.Add(uri, "Basic", nCache);
                httpWebRequest.Credentials = cCache;
            }
            // With PreAuthenticate set, later requests to the same URI can send the authorization
            // header without waiting for a 401 challenge first.
            httpWebRequest.PreAuthenticate = true;

            //if we support those not fully valid certificates, we have to ignore the default SSL chain check
            bool ignoreChainCheck = GroomDatabase.GetSPRepositoryInfo_boolValWithDefault("ISPDM.SSL.IgnoreCertChain", false);
            // ServicePointManager.ServerCertificateValidationCallback is process-wide, so this
            // assignment also applies to every other HTTPS request the process makes afterwards,
            // not only to this one.
            if (ignoreChainCheck)
            {
                ServicePointManager.ServerCertificateValidationCallback = new System.Net.Security.RemoteCertificateValidationCallback(RemoteCertificateValidation_Ignore); 
            }
            else
            {
                ServicePointManager.ServerCertificateValidationCallback = null;
            }

            // The stopwatch starts before GetResponse, so the figure includes connection,
            // authentication and the full body download, not just time to first byte.
            Stopwatch stopWatch = new Stopwatch();
            stopWatch.Start();

            // This call will force the request to be issued.
            using (HttpWebResponse httpWebResponse = (HttpWebResponse)httpWebRequest.GetResponse())
            {
                // The body is drained in 8192-byte reads until Read returns 0; the count is
                // accumulated but only the elapsed time is returned.
                byte[] responseText = new byte[8192];
                Stream str = httpWebResponse.GetResponseStream();
                long iResponseByteCount = 0;
                int iResponseSize = 0;

                bool firstPass = true;
                do
                {
                    iResponseSize = str.Read(responseText, 0, responseText.Length);

                    if (iResponseSize != 0)
                    {
                        iResponseByteCount += iResponseSize;

                        // Only the first non-empty read is inspected, decoded as ASCII, so a
                        // marker lying beyond the first chunk (at most 8192 bytes) leaves
                        // isSharePointSite false.
                        if (firstPass)
                        {
                            firstPass = false;
                            string sFirstBytes = System.Text.Encoding.ASCII.GetString(responseText, 0, iResponseSize);
                            isSharePointSite = sFirstBytes.Contains("content=\"Microsoft SharePoint\"");
                        }
                    }
                } while (iResponseSize > 0);

                stopWatch.Stop();
                iServerResponseTime = stopWatch.ElapsedMilliseconds;
                httpWebResponse.Close();
            }
            return iServerResponseTime;
        }

        /// <summary>
        /// Passes a null token, which makes the request use the default network credentials.
        /// </summary>
        public static XmlDocument GetDetailedPageLoadAnalysis(string url)
        {
            return GetDetailedPageLoadAnalysis(url, null);
        }

        public static XmlDocument GetDetailedPageLoadAnalysis(string url, AuthToken credentials)
        {
            string originalURL = url;
            if (url.Contains("?"))
            {
                url += "&ideraspdmact=true";
            }
            else
            {
                url += "?ideraspdmact=true";
            }

            HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(url);
            if (credentials == null)
            {
                httpWebRequest.Credentials = CredentialCache.DefaultNetworkCredentials;
            }
            else
            {
                NetworkCredential nCache;

                if (credentials.Username.Contains("\\"))
                {
                    string[] cred;
                    cred = credentials.Username.Split('\\');
                    nCache = new NetworkCredential(cred[1], credentials.Password, cred[0]);
                }
                else
                {
                    nCache = new NetworkCredential(credentials.Username, credentials.Password);
                }

                CredentialCache cCache = new CredentialCache();
                Uri uri = new Uri(originalURL);
                cCache.Add(uri, "NTLM", nCache);
                cCache.Add(uri, "Negotiate", nCache);
                cCache.Add(uri, "Kerberos", nCache);
                cCache.Add(uri, "Basic", nCache);
                httpWebRequest.Credentials = cCache;
            }
            httpWebRequest.PreAuthenticate = true;

            using (HttpWebResponse httpWebResponse = (HttpWebResponse)httpWebRequest.GetResponse())
            {
                XmlDocument xmlDoc = new XmlDocument();
                // Clearing the resolver stops the parser from fetching any DTD or external entity
                // referenced by the response; a body that is not well-formed XML makes Load throw.
                xmlDoc.XmlResolver = null;
                xmlDoc.Load(httpWebResponse.GetResponseStream());
                httpWebResponse.Close();
                return xmlDoc;
            }
        }

        /// <summary>
        /// Returns null when the server reports a zero-length body or the body is not valid XML;
        /// exceptions from the request itself propagate to the caller.
        /// </summary>
        public static XmlDocument GetSharePointUrl(string url)
        {
            // Initialize the WebRequest.
            HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(url);

            NetworkCredential networkCredential = CredentialCache.DefaultNetworkCredentials;
            httpWebRequest.Credentials = networkCredential;

            // Return the response.
            using (HttpWebResponse httpWebResponse = (HttpWebResponse)httpWebRequest.GetResponse())
            {
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.XmlResolver = null;
                // ContentLength is -1 when the server sends no length header (for example a
                // chunked response), so such responses still go on to be parsed.
                if (httpWebResponse.ContentLength == 0)
                {
                    xmlDoc = null;
                }
                else
                {
                    try
                    {
                        xmlDoc.Load(httpWebResponse.GetResponseStream());
                    }
                    catch (System.Xml.XmlException ex)
                    {
                        logX.ErrorFormat("Error parsing return from URL ({0}) as XML: {1}", url, ex.Message);
                        xmlDoc = null;
                    }
                }
                httpWebResponse.Close();
                return xmlDoc;
            }
        }

        /// <summary>
        /// Unlike GetSharePointUrl, request failures (WebException) are caught here too, so every
        /// failure path logs and returns null instead of throwing.
        /// </summary>
        public static HtmlDocument GetSharePointHtml(string url)
        {
            // Initialize the WebRequest.
            HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(url);

            NetworkCredential networkCredential = CredentialCache.DefaultNetworkCredentials;
            httpWebRequest.Credentials = networkCredential;

            // Return the response.
            try
            {
                using (HttpWebResponse httpWebResponse = (HttpWebResponse)httpWebRequest.GetResponse())
                {
                    var htmlDoc = new HtmlDocument();
                    if (httpWebResponse.ContentLength == 0)
                    {
                        htmlDoc = null;
                    }
                    else
                    {
                        try
                        {
                            htmlDoc.Load(httpWebResponse.GetResponseStream());
                        }
                        catch (Exception ex)
                        {
                            logX.ErrorFormat("Error parsing return from URL ({0}) as HTML: {1}", url, ex.Message);
                            htmlDoc = null;
                        }
                    }
                    httpWebResponse.Close();
                    return htmlDoc;
                }
            }
            catch (WebException ex)
            {
                logX.ErrorFormat("Error requesting URL ({0}): {1}", url, ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Sends the input as a UTF-8 text/xml POST body using default credentials and parses the
        /// reply as XML; a null input makes GetBytes throw before any request is made.
        /// </summary>
        public static XmlDocument PostSharePointUrl(string url, string input)
        {
            // Encode the input
            byte[] bytes = System.Text.Encoding.UTF8.GetBytes(input);

            // Initialize the WebRequest.
            HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(url);

            // Set the http method type
            httpWebRequest.Method = "POST";
            // Set from the encoded byte count, not the string length, because multi-byte UTF-8
            // characters make the two differ and the written body must match the declared length.
            httpWebRequest.ContentLength = bytes.Length;
            httpWebRequest.ContentType = "text/xml";

            NetworkCredential networkCredential = CredentialCache.DefaultNetworkCredentials;
            httpWebRequest.Credentials = networkCredential;

            httpWebRequest.AllowAutoRedirect = true;
            httpWebRequest.PreAuthenticate = true;

            // Write data to the requestStream.
            httpWebRequest.GetRequestStream().Write(bytes, 0, bytes.Length);
            httpWebRequest.GetRequestStream().Close();

            // Return the response.
            using (HttpWebResponse httpWebResponse = (HttpWebResponse)httpWebRequest.GetResponse())
            {
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.XmlResolver = null;
                xmlDoc.Load(httpWebResponse.GetResponseStream());
                httpWebResponse.Close();
                return xmlDoc;
            }
        }


        /// <summary>
        /// Same request pattern as GetSharePointUrl, but with the "topo" action parameter appended
        /// and with no empty-body or parse-error handling, so a bad reply throws.
        /// </summary>
        public static XmlDocument GetSharePointTopology(string url)
        {
            if (url.Contains("?"))
            {
                url += "&ideraspdmact=topo";
            }
            else
            {
                url += "?ideraspdmact=topo";
            }

            // Initialize the WebRequest.
            HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(url);

            NetworkCredential networkCredential = CredentialCache.DefaultNetworkCredentials;
            httpWebRequest.Credentials = networkCredential;

            // Return the response.
            using (HttpWebResponse httpWebResponse = (HttpWebResponse)httpWebRequest.GetResponse())
            {
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.XmlResolver = null;
                xmlDoc.Load(httpWebResponse.GetResponseStream());
                httpWebResponse.Close();
                return xmlDoc;
            }
        }

        /// <summary>
        /// Identical to GetSharePointTopology except for the "pagescan" action value sent in the
        /// query.
        /// </summary>
        public static XmlDocument GetSharePointSiteHomePages(string url)
        {
            if (url.Contains("?"))
            {
                url += "&ideraspdmact=pagescan";
            }
            else
            {
                url += "?ideraspdmact=pagescan";
            }

            // Initialize the WebRequest.
            HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(url);

            NetworkCredential networkCredential = CredentialCache.DefaultNetworkCredentials;
            httpWebRequest.Credentials = networkCredential;

            // Return the response.
            using (HttpWebResponse httpWebResponse = (HttpWebResponse)httpWebRequest.GetResponse())
            {
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.XmlResolver = null;
                xmlDoc.Load(httpWebResponse.GetResponseStream());
                httpWebResponse.Close();
                return xmlDoc;
            }
        }


    }
}
