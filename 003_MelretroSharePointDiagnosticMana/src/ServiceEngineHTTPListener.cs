/*
 * Serves files from fixed disk folders over HTTP on port 5293, on a dedicated thread.
 * StartOnThread runs Start on a new thread. Start opens an HttpListener and loops, accepting one
 * request at a time and handing it to processRequest. Stop ends that loop: it sets the shared
 * _stopped flag, interrupts the thread and aborts the listener. processRequest sends /API/ paths
 * to handleAPICall and maps every other URL path to a file under a base folder. A file that
 * resolves outside its base folder, or does not exist, gets a 404; otherwise it is streamed back
 * with a content type read from the registry.
 */
using System;
using System.Runtime.Remoting.Channels;
using System.Threading;
using System.Data;
using System.IO;
using System.Xml.Serialization;
using System.Net;

using BBS.TracerX;
using Melretro.SharePoint.DiagnosticManager.CoreServices;

namespace Melretro.SharePoint.DiagnosticManager.CoreServices
{
    public class ServiceEngineHTTPListener
    {
        // NB: Setting a default logname in this will cause the
        //      actual service class to not be found correctly.
        //      We can set/change this during the logging setup.
        private static Logger logX = Logger.GetLogger("ServiceEngineHTTPListener");

        /// <summary>
        /// Read by the accept loop in Start and set by Stop. It is checked only between requests,
        /// so setting it alone does not wake a GetContext call that is already waiting.
        /// </summary>
        private bool _stopped;

        private Thread _thread;

        public Thread Thread
        {
            get { return _thread; }
        }

        /// <summary>
        /// Created inside Start, so it stays null until the listener thread has got that far; Stop
        /// checks for null before aborting it.
        /// </summary>
        private HttpListener _listener;

        public ServiceEngineHTTPListener()
        {
            _stopped = false;
        }

        /// <summary>
        /// Start blocks in its accept loop until stopped, so this runs it on a new named thread and
        /// returns that thread. Stop relies on _thread, which is only assigned here.
        /// </summary>
        public Thread StartOnThread()
        {
            using (logX.InfoCall())
            {
                ThreadStart starter = new ThreadStart(Start);
                _thread = new Thread(starter);
                _thread.Name = "ISPDM HTTP Listener Thread";
                _thread.Start();
                return _thread;
            }
        }

        public void Start()
        {
            using (logX.InfoCall())
            {
                try
                {
                    _listener = new HttpListener();
                    // The wildcard prefix accepts requests for any host name on port 5293. If
                    // adding the prefix or starting the listener fails, the outer catch logs it
                    // and the method returns, which ends the thread.
                    _listener.Prefixes.Add("http://*:5293/");
                    _listener.Start();

                    while (!_stopped)
                    {
                        try
                        {
                            // GetContext blocks until a request arrives, and the next request is
                            // not accepted until processRequest returns, so one large file delays
                            // every other client. A failure for a single request is logged and the
                            // loop goes on.
                            HttpListenerContext context = _listener.GetContext();
                            processRequest(context);
                        }
                        catch (Exception exc)
                        {
                            logX.ErrorFormat("Error processing request: {0}\n{1}", exc.ToString(), exc.Message);
                        }
                    }
                }
                catch (Exception e)
                {
                    logX.ErrorFormat("Exception caught during HTTP Listener startup:\n{0}", 
                        e.Message);
                }
            }
        }

        public void Stop()
        { 
            using (logX.InfoCall())
            {
                try
                {
                    // The flag is set before Abort so that when the waiting GetContext call fails,
                    // the loop sees _stopped and exits instead of waiting again.
                    _stopped = true;
                    _thread.Interrupt();
                    if (_listener != null)
                        _listener.Abort();
                }
                catch (Exception e)
                {
                    logX.ErrorFormat("Exception caught during HTTP Listener shutdown:\n{0}",
                        e.Message);
                }
            }
        }

        protected void processRequest(HttpListenerContext context)
        {
            using (logX.DebugCall())
            {
                try
                {
                    // Paths under /API/ go to handleAPICall and skip all of the file mapping
                    // below.
                    if (context.Request.Url.AbsolutePath.StartsWith("/API/"))
                    {
                        handleAPICall(context);
                        return;
                    }
                    else
                    {
                        string webRootRoot = "Z:/perforce/sharepoint/DiagnosticManager/main/Development/WebConsole/SPdmWeb/";
                        string webRoot = webRootRoot + "source/";

                        string fullFilename = "";
                        string baseFolder = webRoot;

                        // Translate filenames
                        if (context.Request.Url.AbsolutePath.CompareTo("/") == 0 ||
                            context.Request.Url.AbsolutePath.CompareTo("/index.htm") == 0)
                        {
                            // Mapping examples: / and /index.htm serve index.html from webRoot.
                            // Paths under /Software/ are taken from the drive root and confined to
                            // Z:/Software/. /source/... is resolved against webRootRoot. Anything
                            // else, such as /css/a.css, becomes webRoot plus that path, with
                            // webRoot as the base folder.
                            fullFilename = webRoot + "index.html";
                        }
                        else if ( context.Request.Url.AbsolutePath.StartsWith("/Software/qooxdoo") )
                        {
                            fullFilename = "Z:" + context.Request.Url.AbsolutePath;
                            baseFolder = "Z:/Software/";
                        }
                        else if (context.Request.Url.AbsolutePath.StartsWith("/source"))
                        {
                            fullFilename = webRootRoot + context.Request.Url.AbsolutePath;
                            baseFolder = webRootRoot;
                        }
                        else
                        {
                            fullFilename = webRoot + context.Request.Url.AbsolutePath;
                        }

                        // IsWithinFolder is tested before File.Exists. A path that climbs out of
                        // its base folder through .. segments therefore gets the same 404 as a
                        // missing file and is never opened.
                        if (!IsWithinFolder(fullFilename, baseFolder) || !File.Exists(fullFilename))
                        {
                            logX.WarnFormat("File not found: {0}", fullFilename);
                            context.Response.StatusCode = 404;
                            context.Response.Close();
                            return;
                        }

                        logX.DebugFormat("Serving file: {0}", fullFilename);

                        // Write out a source buffer to a stream.   templating may need a StreamWriter
                        // manipulating strings and then dumping out
                        // For now, I'll keep it simple and just read a file in and dump it.   I want to pre-compile
                        //  the templates once, anyhow.
                        //
                        context.Response.ContentType = MimeType(fullFilename);
                        // Content type and length are set before the first write to OutputStream.
                        // HttpListener sends the headers once the body starts, and they cannot be
                        // changed after that.
                        context.Response.ContentLength64 = new FileInfo(fullFilename).Length;

                        byte[] buffer = new byte[4096000]; // 4M Buffer
                        using (FileStream input = File.OpenRead(fullFilename))
                        {
                            int nbytes;
                            // The file is copied in chunks of up to 4,096,000 bytes until Read
                            // returns 0. For example, a 10,000,000-byte file takes reads of
                            // 4,096,000, 4,096,000 and 1,808,000 bytes.
                            while ((nbytes = input.Read(buffer, 0, 4096000)) != 0)
                                context.Response.OutputStream.Write(buffer, 0, nbytes);
                            input.Close();
                        }
                        context.Response.Close();
                    }
                }
                catch (Exception e)
                {
                    logX.ErrorFormat("Exception caught serving file ({0}):\n{1}", context.Request.Url, e.Message);
                    // Any failure while mapping or sending the file is logged with the request URL
                    // and answered with status 500.
                    context.Response.StatusCode = 500;
                    context.Response.Close();
                }
            }
        }

        protected void handleAPICall(HttpListenerContext context)
        {
        }

        private static bool IsWithinFolder(string path, string baseFolder)
        {
            // Both paths go through GetFullPath, which resolves . and .. segments and mixed
            // slashes. The base also gets a trailing separator, so a sibling such as .../source2/x
            // is not taken as inside .../source. Example: Z:/Software/../Windows/a.txt becomes
            // Z:\Windows\a.txt, which does not start with Z:\Software\, so the result is false.
            // The prefix test is ordinal and ignores case.
            string fullBase = Path.GetFullPath(baseFolder);
            if (!fullBase.EndsWith(Path.DirectorySeparatorChar.ToString()))
                fullBase += Path.DirectorySeparatorChar;
            string fullPath = Path.GetFullPath(path);
            return fullPath.StartsWith(fullBase, StringComparison.OrdinalIgnoreCase);
        }

        private string MimeType(string Filename)
        {
            // The lowercased extension is looked up as a key under HKEY_CLASSES_ROOT, and that
            // key's Content Type value is used, so the result depends on the machine's registry.
            // If the key or the value is missing, the default string set here is returned.
            string mime = "application/octetstream";
            string ext = Path.GetExtension(Filename).ToLower();
            Microsoft.Win32.RegistryKey rk = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(ext);
            if (rk != null && rk.GetValue("Content Type") != null)
                mime = rk.GetValue("Content Type").ToString();
            return mime;
        }

    }
}
