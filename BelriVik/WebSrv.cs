/*
 * Runs an HTTP server on every network interface at Tracker.httpPort. GET requests whose path
 * contains "live" are served from files under the assembly's folder. Other GET requests return
 * tracker data: the loaded task as GeoJSON or internal JSON, or the live state as JSON or plain
 * text. A POST to a path containing "settask" hands the body to tracker.processSetTask and returns
 * its answer, and OPTIONS answers browser preflight requests. The handlers read the static ws and
 * tracker at request time. Start stops a listening server first and stores the result in
 * tracker.IsWebSrvRunning.
 */
using System;
using System.Net;
using System.IO;
using System.Reflection;
using WebSocketSharp.Server;

namespace BelriVik
{
    public static class WebSrv
    {
        /// <summary>
        /// null until Start; Stop clears it only after stopping a listening server.
        /// </summary>
        static WebSocketSharp.Server.HttpServer ws;

        static Tracker tracker;



        public static void Start(Tracker Tracker)
        {
            // Stopping first frees the port before the new server binds it. A server that exists
            // but is not listening is left as is.
            Stop();
            tracker = Tracker;

            // The false argument makes this plain HTTP, not HTTPS.
            ws = new HttpServer(IPAddress.Any, Tracker.httpPort, false);

            // Path.Combine with one argument returns it unchanged. The root is the assembly's
            // folder with a trailing "/", and TryReadFile resolves URL paths against it.
            ws.DocumentRootPath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "/");


            ws.OnGet += (sender, e) =>
            {
                
                var req = e.Request;
                var res = e.Response;
                // Added before any branch, so every GET response, a 404 included, carries these
                // headers.
                res.Headers.Add("Access-Control-Allow-Origin", "*");
                res.Headers.Add("Access-Control-Allow-Methods", "GET, POST");
                                
                byte[] contents;

                // Lowercased with the query cut off: "/Live/?x=1" becomes "/live/", so files are
                // looked up by lowercase names.
                string url = req.RawUrl.ToLower().Split('?')[0];

                string view="";
                if (req.QueryString!=null)
                {
                    if(req.QueryString.Count>0)
                        {
                        view = req.QueryString["view"];
                    }
                }

                // This is a Contains test, not a prefix test, so a path such as "/a/live/b.js" is
                // also treated as a file.
                if (url.Contains("live"))
                {
                    // Both "/live" and "/live/" map to the index page.
                    if(url.TrimEnd('/').EndsWith("/live"))
                    {
                        url = "/live/index.html";
                    }

                    if (!e.TryReadFile(url, out contents))
                    {
                        res.StatusCode = 404;
                    }
                    else
                    {
                        // Other extensions get no ContentType from this code.
                        if (url.EndsWith(".html"))
                            res.ContentType = "text/html";

                        if (url.EndsWith(".js"))
                            res.ContentType = "text/javascript";

                        if (url.EndsWith(".ico"))
                            res.ContentType = "image/x-icon";

                        if (url.EndsWith(".png"))
                            res.ContentType = "image/png";

                        if (url.EndsWith(".svg"))
                            res.ContentType = "image/svg+xml";

                        res.ContentEncoding = System.Text.Encoding.UTF8;
                        res.ContentLength64 = contents.Length;

                        res.Close(contents, true);
                    }
                }
                else
                {
                    if (url.Contains("activetask"))
                    {
                        // With no task loaded, this branch writes nothing.
                        if (tracker.IsTaskLoaded)
                        {
                            // "activetaskpln" also contains "activetask", so it must be tested
                            // inside this branch to reach its own reply.
                            if (url.Contains("activetaskpln"))
                            {
                                // GeoJson-Format wird an den Webclient gesendet
                                contents = System.Text.Encoding.UTF8.GetBytes(tracker.ActiveTaskItem.TASKDATA);
                                res.ContentType = "application/json";
                                res.ContentEncoding = System.Text.Encoding.UTF8;
                                res.ContentLength64 = contents.Length;
                                res.Close(contents, true);
                            }
                            else
                            {
                                // JSON-Format für Programm-Interen-Taskplan wird an den Webclient gesendet
                                contents = System.Text.Encoding.UTF8.GetBytes(tracker.ActiveTask.ToJson());
                                res.ContentType = "application/json";
                                res.ContentEncoding = System.Text.Encoding.UTF8;
                                res.ContentLength64 = contents.Length;
                                res.Close(contents, true);
                            }
                        }
                    }
                    else
                    {
                        // Paths containing "/json" get the JSON state; every other path, "/"
                        // included, gets the plain-text state.
                        if (url.Contains("/json"))
                        {
                            contents = System.Text.Encoding.UTF8.GetBytes(tracker.ResponseJson);
                            res.ContentType = "application/json";
                            res.ContentEncoding = System.Text.Encoding.UTF8;
                            res.ContentLength64 = contents.Length;
                            res.Close(contents, true);
                        }
                        else
                        {
                            // txt Format wird Verwendet
                            contents = System.Text.Encoding.UTF8.GetBytes(tracker.ResponseWhazzup);
                            res.ContentType = "text/plain";
                            res.ContentEncoding = System.Text.Encoding.UTF8;
                            res.ContentLength64 = contents.Length;
                            res.Close(contents, true);
                        }
                    }
                }
            };
                       

            // The preflight reply allows OPTIONS and the Content-Type header, so a browser may
            // POST JSON to settask.
            ws.OnOptions += (sender, e) =>
            {
                var res = e.Response;
                res.Headers.Add("Access-Control-Allow-Origin", "*");
                res.Headers.Add("Access-Control-Allow-Methods", "GET, POST, OPTIONS");
                res.Headers.Add("Access-Control-Allow-Headers", "Content-Type");
                res.StatusCode = 200;
                res.Close();
            };

            ws.OnPost += (sender, e) =>
            {
               
                var req = e.Request;
                var res = e.Response;
                res.Headers.Add("Access-Control-Allow-Origin", "*");
                res.Headers.Add("Access-Control-Allow-Methods", "GET, POST");
                res.Headers.Add("Access-Control-Allow-Headers", "Content-Type");
                // Unlike GET, the query is kept here, so "settask" also matches inside it.
                string url = req.RawUrl.ToLower();

                if (url.Contains("settask"))
                {
                    // JSON-Daten aus dem Body lesen
                    using (var reader = new StreamReader(req.InputStream, req.ContentEncoding))
                    {
                        // The body is decoded with the request's ContentEncoding.
                        string geoText = reader.ReadToEnd();
                        string responseText = tracker.processSetTask(geoText);

                        // Antwort zurücksenden
                        var responseBytes = System.Text.Encoding.UTF8.GetBytes(responseText);
                        res.ContentType = "application/json";
                        res.ContentEncoding = System.Text.Encoding.UTF8;
                        res.ContentLength64 = responseBytes.Length;
                        // The reply is written to OutputStream and then closed below, unlike the
                        // GET replies, which pass their bytes to Close.
                        res.OutputStream.Write(responseBytes, 0, responseBytes.Length);
                    }
                    res.Close();
                }
                
                
                
            };
                

            try
            {
                // Start throws when the port cannot be bound, for instance when it is in use; the
                // flag is then set to false.
                ws.Start();
                tracker.IsWebSrvRunning = ws.IsListening;
            }
            catch (Exception ex)
            {
                Log.AddError(ex);
                tracker.IsWebSrvRunning = false;
            }
        }
        public static void Stop()
        {
            if (ws != null && ws.IsListening)
            {
                ws.Stop();
                ws = null;
            }
        }
    }
}
