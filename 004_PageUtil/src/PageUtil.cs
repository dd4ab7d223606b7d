/*
 * Command-line tool that moves lists of page URLs between a SharePoint farm, XML files and a local
 * collection service, and fetches single pages over HTTP to show what comes back. Main picks a
 * mode from the first argument and passes the whole argument array to one do* method. The scan
 * mode walks the web applications found through the farm's content databases, then their site
 * collections, sub-webs and lists. The import, export and metric modes call a remoting proxy on
 * localhost. Page lists are held in an XmlDocument whose PageUtil root has one Page element per
 * entry, built by startDocument and then addPage, and any exception that escapes a mode is printed
 * by Main as a single error line.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using System.IO;

using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;

using System.Xml;
using Melretro.SharePoint.DiagnosticManager.CoreServices;
using CoreServices = Melretro.SharePoint.DiagnosticManager.CoreServices;

namespace PageUtil
{
   /// <summary>
   /// Holds only static members, so the process keeps no state between modes; each mode builds its
   /// own document or proxy.
   /// </summary>
   class PageUtil
   {
       /// <summary>
       /// Main entry point.
       /// </summary>
      static void Main(string[] args)
      {
          // Running with no arguments prints usage instead of failing on args[0].
          if (args.Length == 0)
          {
              showUsing();
              return;
          }
          // The help switches are checked before the try block because showUsing cannot throw a
          // mode-specific error. The same "-h" is read as the HTML switch only when it comes
          // second, after -m.
          if (args[0].CompareTo("-h") == 0 ||
              args[0].CompareTo("-?") == 0 ||
              args[0].CompareTo("/h") == 0 ||
              args[0].CompareTo("/?") == 0)
          {
              showUsing();
              return;
          }
          try
          { 
	          // Only args[0] selects the mode; each handler re-reads the full array, so the mode
	          // flag itself stays visible to parseArgs.
	          if (args[0].CompareTo("-s") == 0)
		      {
		          doScanPages(args);
		      }
		      else if (args[0].CompareTo("-i") == 0)
		      {
		          doImportPages(args);
		      }
		      else if (args[0].CompareTo("-e") == 0)
		      {
		          doExportPages(args);
		      }
              else if (args[0].CompareTo("-d") == 0)
              {
                  doDiagnostics(args);
              }
              else if (args[0].CompareTo("-m") == 0)
              {
                  doGenerateMetricReference(args);
              } 
		      else
		      {
		          showUsing();
		          return;
		      }
          
          } 
          catch (Exception ex)
          {
              // Only the exception message is printed, with no stack trace. Bad numbers, a missing
              // farm, unreadable files and remoting errors all end here.
              Console.WriteLine("Error: " + ex.Message);
          }
   
      }
      
      /// <summary>
      /// Show use information to the user for the load test tool
      /// </summary>
      private static void showUsing()
      {
          StringBuilder buff = new StringBuilder();

          // The -o format shown here is the one startDocument and addPage write and doImportPages
          // reads back.
          buff.Append(
              "Usage: PageUtil [options]\n\n" +
              "Where options include:\n" +
              "\t-h, -? print this usage information.\n\n" +
              "\t-s Scan the current local farm for pages and save the pages found to\n" +
              "\t\tthe file indicated by the -o parameter.\n\n" +
              "\t-i <inputFile> Pull the list of pages from inputFile and add them to the\n" +
              "\t\tsystem using the farm ID specified by the -f parameter.\n" +              
              "\t\tThe format of the file must follow that specified in the -o parameter.\n\n" +
              "\t-e Export the current list of pages found in the farm given by -f.\n" +
              "\t\tResults are saved in the file specified by the -o parameter.\n\n" +
              "\t-d Diagnostics mode.  Some times it can be helpful to use this program\n" +
              "\t\tto diagnose certain issues with page loading that the collection service\n" + 
              "\t\truns into.  Support will instruct you as to how to use this mode.  General\n" +
              "\t\toptions are either -l for page load, or -c for compnent analysis, followed\n" +
              "\t\tby the page URL that you are trying to work with.\n\n" +
              "\t-m Generate Metric Reference.  This will call the collection server and\n" +
              "\t\task it to produce a formatted list of all of the WMI counters that we use\n" +
              "\t\twhen we gather performance information for SharePoint servers.\n" +
              "\t\t\tInclude the -h option if you want the output formatted as HTML.\n\n" +
              "\t-o <outputFile> This is the file name where any output from either -s or\n" +
              "\t\t-e actions will be saved.  The format will look like this:\n" +
              "\t\t\t<PageUtil>\n" +
              "\t\t\t\t<Page title=\"Page Title\" url=\"http://yourmachine/page.html\"/>\n" +
              "\t\t\t\t<Page title=\"Page Title\" url=\"http://yourmachine/page.html\"/>\n" +
              "\t\t\t\t<Page title=\"Page Title\" url=\"http://yourmachine/page.html\"/>\n" +
              "\t\t\t</PageUtil>\n\n" +
              "\t-f <ID> This is the farm ID that is used during -i, -e operations.\n\n" +
              "Only one of -s, -i, -e, -d, -m must be the first argument specified, followed by\n" +
              "the supporting options that it requires.\n");

          Console.WriteLine(buff.ToString());
      }

      /// <summary>
      /// Creates a new XML document that is the start of a pageutil file to be ready for
      /// appending additional XML nodes to add content.
      /// </summary>
      /// <returns>new XMLDocument Object representing a pageutil XML document</returns>
      private static XmlDocument startDocument()
      {
          // The root element must be named PageUtil, because doImportPages rejects any other root
          // name.
          XmlDocument ret = new XmlDocument();
          XmlElement root = ret.CreateElement("PageUtil");
          ret.AppendChild(root);

          return ret;
      }

      /// <summary>
      /// Adds a new Page element to the XML document with the associated title and URL attributes
      /// </summary>
      /// <param name="doc">the XmlDocument object representing the pageutil xml file</param>
      /// <param name="title">the title of the page</param>
      /// <param name="url">the url of the page</param>
      private static void addPage(XmlDocument doc, String title, String url)
      {
          // Appends to DocumentElement, so the document must come from startDocument or already
          // have a root. Entries keep the order in which they are added, and duplicates are not
          // merged.
          XmlElement page = doc.CreateElement("Page");
          doc.DocumentElement.AppendChild(page);
          page.SetAttribute("title", title);
          page.SetAttribute("url", url);
      }

      /// <summary>
      /// Perform a -s mode to scan the local farm for pages and save them to the
      /// specified -o outputFile option.
      /// </summary>
      /// <param name="args">The commandline arguments</param>
      private static void doScanPages(String[] args)
      {
          // Scan mode accepts exactly "-s -o file". It reads positions directly rather than
          // through parseArgs, so "-s -o" alone or any extra argument is rejected here.
          if (args.Length != 3)
          {
              showUsing();
              Console.WriteLine("Missing -o argument to ScanPages");
              return;
          }

          if (args[1].CompareTo("-o") != 0)
          {
              showUsing();
              Console.WriteLine("Missing -o argument to ScanPages");
              return;
          }

          XmlDocument doc = startDocument();

          // Throws if the server is not joined to a farm; Main reports the message.
          List<SPWebApplication> webapps = GetWebApplications();
          foreach (SPWebApplication webapp in webapps)
          {
              foreach (SPSite site in webapp.Sites)
              {
                  // A site collection has no separate title here, so its URL is written as both
                  // title and url.
                  addPage(doc, site.Url, site.Url);
                  SPWeb web = site.RootWeb;
                  // The root web is disposed in finally, so it is released even when recurseWebs
                  // throws.
                  try
                  { 
                      recurseWebs(web, site.Url, doc);
                  }
                  finally
                  {
                      if (web != null)
                          web.Dispose();
                  }
                  // Closed and disposed only after its root web has been fully walked, because
                  // recurseWebs reads from that web.
                  site.Close();
                  site.Dispose();
              }
          }

          // Nothing is written until every web application has been scanned. A failure that
          // escapes part-way leaves no output file.
          doc.Save(args[2]);
          Console.WriteLine("Saved results to file: " + args[2]);
      }

      /// <summary>
      /// Scan through the given SPWeb object and add the lists, child webs, and so on to the
      /// XML document of pages.
      /// </summary>
      /// <param name="parent">The parent web to recurse through</param>
      /// <param name="siteURL">The URL to the parent site collection</param>
      /// <param name="doc">The document that represents the pages found so far</param>
      private static void recurseWebs(SPWeb parent, String siteURL, XmlDocument doc)
      {
          // Lists and child webs are wrapped in separate try blocks, so a web whose lists cannot
          // be read is still searched for sub-webs.
          try
          {
              foreach (SPList list in parent.Lists)
              {
                  // Absolute default view URLs are stored as they are. Others are resolved against
                  // the site collection URL.
                  if (list.DefaultViewUrl.StartsWith("http://"))
                  {
                      addPage(doc, list.Title, list.DefaultViewUrl);
                  }
                  else
                  {
                      addPage(doc, list.Title, new Uri(new Uri(siteURL), list.DefaultViewUrl).ToString());
                  }
              }
          }
          catch (Exception ex)
          {
              Console.WriteLine("Error accessing lists of web {0}:\n\t{1}", parent.Url, ex.Message);
          }

          try
          {
              // All sub-webs pass down the site collection URL, not their own, because list view
              // URLs are resolved from the collection's base.
              foreach (SPWeb sub in parent.Webs)
              {
                  // Recursion runs before the child is closed and disposed, so the child's lists
                  // and sub-webs are read while it is still open. An exception here stops the
                  // remaining siblings of this web, but the error is reported and the parent's
                  // caller continues.
                  recurseWebs(sub, siteURL, doc);
                  sub.Close();
                  sub.Dispose();
              }
          }
          catch (Exception ex)
          {
              Console.WriteLine("Error accessing children of web {0}:\n\t{1}", parent.Url, ex.Message);
          }

      }

      /// <summary>
      /// Compile a list of the Web Application IDs for each web apllication installed
      /// on this farm.  This method only supports SharePoint Service 3.0 due to some
      /// architectural changes between SharePoint farms v2 and v3.
      /// </summary>
      /// <returns>A list of SPWebApplication objects.</returns>
      private static List<SPWebApplication> GetWebApplications()
      {
          /**
           * Code in this method was reverse engineered from looking at WSS SDK documents.
           * See the following page: http://msdn.microsoft.com/en-us/library/ms469453.aspx
           */

          List<SPWebApplication> ret = new List<SPWebApplication>();

          // Checked before SPFarm.Local is used, so a server outside any farm gets a clear
          // message.
          if( ! SPFarm.Joined )
          {
              throw new Exception("Local server is not joined to the SharePoint farm.");
          }

          SPFarm farm = SPFarm.Local;
          if( farm == null )
          {
              throw new Exception("Could not access the local SharePoint farm.  SPFarm.Local is null");
          }

          // Web applications are reached through servers, their database service instances and the
          // content databases those hold. A web application that appears on several servers or
          // databases is met more than once.
          foreach (SPServer srv in farm.Servers)
          {
              foreach (SPServiceInstance inst in srv.ServiceInstances)
              {
                  if (inst is SPDatabaseServiceInstance)
                  {
                      SPDatabaseServiceInstance ds = (SPDatabaseServiceInstance)inst;
                      foreach (SPDatabase db in ds.Databases)
                      {
                          if (db is SPContentDatabase)
                          {
                              // Each content database names its owning web application.
                              SPWebApplication curApp = ((SPContentDatabase)db).WebApplication;
                              bool found = false;
                              // Deduplication compares Id values with a linear scan over the
                              // results so far. Three content databases of one application, for
                              // example, add it once and skip it twice.
                              foreach (SPWebApplication app in ret)
                              {
                                  if (app.Id.CompareTo(curApp.Id) == 0)
                                      found = true;
                              }
                              if (!found)
                                  ret.Add(curApp);
                          }
                      }
                  }
              }
          }

          return ret;
     }
    
     /// <summary>
     /// Get a remote control object for running remote method invocations with
     /// license checking.  This object will have the remoting port hard coded into it.
     /// </summary>
     /// <returns></returns>
     private static CoreServices.Service.ServiceEngineRemoteControl2 getRemoteControl()
     {
         string url = string.Format("tcp://{0}:{1}/{2}", "localhost", 5292, typeof(CoreServices.Service.ServiceEngineRemoteControl2).Name);
         // Activator.GetObject only creates a remoting proxy, so an unreachable service shows up
         // on the first method call, not here.
         return (CoreServices.Service.ServiceEngineRemoteControl2)Activator.GetObject(typeof(CoreServices.Service.ServiceEngineRemoteControl2), url);
     }

     /// <summary>
     /// Perform an import from the input file to the destination farm.
     /// </summary>
     /// <param name="args"></param>
     private static void doImportPages(String[] args)
     {
         // Because args[0] is "-i", parseArgs reads it as the input option: "-i pages.xml -f 3"
         // yields input=pages.xml and farm=3.
         Dictionary<string, string> options = parseArgs(args);
         if (!options.ContainsKey("input"))
         {
             showUsing();
             Console.WriteLine("Missing -i inputFile to ImportPages");
             return;
         }
         if (!options.ContainsKey("farm"))
         {
             showUsing();
             // The message names ExportPages although this is the import path.
             Console.WriteLine("Missing -f ID to ExportPages");
             return;
         }

         // int.Parse throws on a non-numeric ID such as "abc"; Main prints the message.
         int farmID = int.Parse(options["farm"]);

         XmlDocument doc = new XmlDocument();
         // With no resolver, external DTDs and entities named in the input file are not fetched.
         doc.XmlResolver = null;
         Console.WriteLine("Loading document from file: " + options["input"]);
         doc.Load(options["input"]);
         XmlElement root = doc.DocumentElement;
         if (root.Name.CompareTo("PageUtil") != 0)
             throw new Exception("Invalid input document.  Root element should be PageUtil");

         CoreServices.Service.ServiceEngineRemoteControl2 remoteControl = getRemoteControl();

         // Only Page elements returned for the root are imported. Their other children and
         // attributes are ignored.
         List<XmlElement> pageElements = XmlHelpers.FindChildrenWithName(root, "Page");
         int count = 0;
         foreach( XmlElement pg in pageElements )
         {
             // Each page has its own try block, so one rejected page or a failed call is reported
             // and the loop goes on. If the service cannot be reached, every page reports its own
             // error.
             try
             {
                 // A missing url or title attribute is sent as an empty string, because
                 // GetAttribute returns an empty string when the attribute is absent.
                 remoteControl.AddPage(farmID, pg.GetAttribute("url"),
                     pg.GetAttribute("title"), true, true, true, false,
                     2,
                     2, null);
                 // Counts only calls that returned, so the final total excludes failed pages.
                 ++count;
             }
             catch (Exception ex)
             {
                 Console.WriteLine("Error adding page ({0}): {1}", pg.GetAttribute("url"), ex.Message);
             }
         }

         Console.WriteLine("Imported {0} pages into server.", count);
     }

     /// <summary>
     /// Export the current list of pages in the specified -f ID of a farm to a
     /// file.
     /// </summary>
     /// <param name="args">The commandline arguments.</param>
     private static void doExportPages(String[] args)
     {
         // args[0] is "-e", which parseArgs ignores; "-e -f 3 -o out.xml" yields farm=3 and
         // output=out.xml in either order.
         Dictionary<string, string> options = parseArgs(args);
         if (!options.ContainsKey("output"))
         {
             showUsing();
             Console.WriteLine("Missing -o outputFile to ExportPages");
             return;
         }
         if (!options.ContainsKey("farm"))
         {
             showUsing();
             Console.WriteLine("Missing -f ID to ExportPages");
             return;
         }

         int farmID = int.Parse(options["farm"]);
         XmlDocument doc = startDocument();

         CoreServices.Service.ServiceEngineRemoteControl2 remoteControl = getRemoteControl();
         // The remote call happens here. Its failure escapes to Main before any file is written.
         List<CoreServices.Objects.SPMonitoredPage> pages = remoteControl.GetPagesForFarm(farmID);

         foreach (CoreServices.Objects.SPMonitoredPage pg in pages)
         {
             // Uses the same title and url attributes as the scan output, so an exported file can
             // be passed back to -i.
             addPage(doc, pg.PageTitle, pg.PageURL);
         }
         doc.Save(options["output"]);
         Console.WriteLine("Saved results to file: " + options["output"]);
     }

    /// <summary>
    /// Use the collection server to generate a metric reference
    /// </summary>
    /// <param name="args">The commandline arguments.</param>
    private static void doGenerateMetricReference(String[] args)
    {
        bool html = false;
        // HTML output is chosen only for exactly "-m -h". Any other second argument, or more
        // arguments, gives the plain format.
        if (args.Length == 2)
        {
            if (args[1].CompareTo("-h") == 0)
            {
                html = true;
            }
        }
 
        CoreServices.Service.ServiceEngineRemoteControl2 remoteControl = getRemoteControl();
        string results = remoteControl.GenerateMetricReference(html);
        // The service builds the whole reference; this tool only prints the returned string.
        Console.WriteLine(results);
    }

     /// <summary>
     /// Show diagnostics with either -c or -l method
     /// </summary>
     /// <param name="args"></param>
     private static void doDiagnostics(String[] args)
     {
         // args[0] "-d" matches no case in parseArgs, so only -l and -c values are picked up. If
         // both are given, -l wins.
         Dictionary<string, string> options = parseArgs(args);
         if (options.ContainsKey("load"))
         {
             doLoadDiagnostics(options["load"]);
         }
         else if (options.ContainsKey("component"))
         {
             doComponentDiagnostics(options["component"]);
         }
         else
         {
             showUsing();
             Console.WriteLine("Missing -l or -c option to -d diagnostics.");
         }
         
     }

     /// <summary>
     /// Test a URL with PageLoad collector
     /// </summary>
     /// <param name="pageURL"></param>
     private static void doLoadDiagnostics(string pageURL)
     {
         Console.WriteLine("Running Page Load Diagnostics for URL: " + pageURL);
         LoadURL(pageURL);
     }


     /// <summary>
     /// Test a URL with Component Analysis collector
     /// </summary>
     /// <param name="pageURL"></param>
     private static void doComponentDiagnostics(string pageURL)
     {
         Console.WriteLine("Running Component Analysis Diagnostics for URL: " + pageURL);
         LoadURLComponentAnalysis(pageURL);
     }


     /// <summary>
     /// Load a URL and dump the headers and content
     /// </summary>
     /// <param name="url">The URL to load.</param>
     public static void LoadURL(string url)
     {
         // Sends a plain GET using the current process user's Windows credentials.
         HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
         NetworkCredential creds = CredentialCache.DefaultNetworkCredentials;
         request.Credentials = creds;

         Console.WriteLine("============= Request Headers ======================");
         // Printed before GetResponse, so this shows only what is already set on the request
         // object.
         foreach (String key in request.Headers.Keys)
         {
             Console.WriteLine(key + " = " + request.Headers.Get(key));
         }

         // GetResponse throws a WebException for error status codes. That exception leaves this
         // method, so no headers or body are printed.
         using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
         {
             Console.WriteLine("============= Response Headers ======================");
             foreach (String key in response.Headers.Keys)
             {
                 Console.WriteLine(key + " = " + response.Headers.Get(key));
             }
                     

             // The body is read in 8192-byte chunks until Read returns 0. A 20000-byte body, for
             // example, arrives as 8192, 8192 and 3616 bytes, all kept in memory.
             byte[] buff = new byte[8192];
             Stream stream = response.GetResponseStream();
             List<byte> content = new List<byte>();
             int read = 0;
             while ((read = stream.Read(buff, 0, buff.Length)) != 0)
             {
                 for (int i = 0; i < read; i++)
                 {
                     content.Add(buff[i]);
                 }
             }
             response.Close();

             Console.WriteLine("============= Response Read ======================");
             Console.WriteLine("Bytes Received: " + content.Count);
             Console.WriteLine("============= Response Content ===================");
             // Always decoded as UTF-8, whatever charset the response headers declare.
             Console.WriteLine(Encoding.UTF8.GetString(content.ToArray()));
         }
     }

     /// <summary>
     /// Load a URL and dump the headers and content
     /// </summary>
     /// <param name="url">The URL to load.</param>
     public static void LoadURLComponentAnalysis(string url)
     {
         if (url.Contains("?"))
         {
             url += "&ideraspdmact=true";
         }
         else
         {
             url += "?ideraspdmact=true";
         }
     
         // From here to the raw content dump this follows the same steps as LoadURL, using the
         // changed URL.
         HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
         NetworkCredential creds = CredentialCache.DefaultNetworkCredentials;
         request.Credentials = creds;

         Console.WriteLine("============= Request Headers ======================");
         foreach (String key in request.Headers.Keys)
         {
             Console.WriteLine(key + " = " + request.Headers.Get(key));
         }

         using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
         {
             Console.WriteLine("============= Response Headers ======================");
             foreach (String key in response.Headers.Keys)
             {
                 Console.WriteLine(key + " = " + response.Headers.Get(key));
             }


             byte[] buff = new byte[8192];
             Stream stream = response.GetResponseStream();
             List<byte> content = new List<byte>();
             int read = 0;
             while ((read = stream.Read(buff, 0, buff.Length)) != 0)
             {
                 for (int i = 0; i < read; i++)
                 {
                     content.Add(buff[i]);
                 }
             }
             response.Close();

             Console.WriteLine("============= Response Read ======================");
             Console.WriteLine("Bytes Received: " + content.Count);
             Console.WriteLine("============= Response Raw Content ===================");
             Console.WriteLine(Encoding.UTF8.GetString(content.ToArray()));
             Console.WriteLine("============= Response XML Content ===================");

             // The body is also parsed as XML. If it is not well-formed, such as an ordinary HTML
             // page, only the parse error message is printed after the raw dump.
             try
             {
                 XmlDocument doc = new XmlDocument();
                 doc.XmlResolver = null;
                 // Parses the stored bytes, so the response stream is not read a second time.
                 MemoryStream mem = new MemoryStream(content.ToArray());
                 doc.Load(mem);

                 StringBuilder sb = new StringBuilder();
                 XmlWriterSettings settings = new XmlWriterSettings();
                 settings.Indent = true;
                 // Indent makes nested elements print on separate, indented lines. Flush is needed
                 // before sb is read, or buffered output may be missing.
                 XmlWriter writer = XmlWriter.Create(sb, settings);
                 doc.WriteTo(writer);
                 writer.Flush();
                 Console.WriteLine(sb.ToString());

             }
             catch (Exception ex)
             {
                 Console.WriteLine("Error parsing XML:\n" + ex.Message);
             }
         }
     }

     /// <summary>
     /// Parse the command line arguments into a map of keys and values.
     /// </summary>
     /// <param name="args">The commandline arguments</param>
     /// <returns></returns>
     private static Dictionary<String, String> parseArgs(String[] args)
     {
         Dictionary<String, String> parsed = new Dictionary<string, string>();

         // Scans every argument, including the mode flag, and skips anything that is not a known
         // option. Each known flag takes the next argument as its value.
         for (int n = 0; n < args.Length; ++n )
         {
             switch (args[n])
             {
                 case "-o":
                     {
                         // A value that starts with "-" is refused, so "-o -f" is not read as an
                         // output file named "-f".
                         if (args[n + 1].StartsWith("-"))
                             throw new Exception("Invalid option for -o argument");

                         // Dictionary.Add throws on a repeated key, so giving the same option
                         // twice fails and Main prints the error.
                         parsed.Add("output", args[n + 1]);
                         // Skips the value just used, so it is not itself read as an option.
                         ++n;
                         break;
                     }
                 case "-i":
                     {
                         if (args[n + 1].StartsWith("-"))
                             throw new Exception("Invalid option for -i argument");
                         
                         parsed.Add("input", args[n + 1]);
                         ++n;
                         break;
                     }
                 case "-f":
                     {
                         if (args[n + 1].StartsWith("-"))
                             throw new Exception("Invalid option for -f argument");
                         
                         parsed.Add("farm", args[n + 1]);
                         ++n;
                         break;
                     }
                 case "-l":
                     {
                         if (args[n + 1].StartsWith("-"))
                             throw new Exception("Invalid option for -l argument");
                         
                         parsed.Add("load", args[n + 1]);
                         ++n;
                         break;
                     }

                 case "-c":
                     {
                         if (args[n + 1].StartsWith("-"))
                             throw new Exception("Invalid option for -c argument");
                         
                         parsed.Add("component", args[n + 1]);
                         ++n;
                         break;
                     }
             }
         }

         // Keys are output, input, farm, load and component. Options that were not given are
         // simply absent, and callers check for them with ContainsKey.
         return parsed;
     }
   }
}
