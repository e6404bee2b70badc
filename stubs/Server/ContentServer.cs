// Stand-in for the game's content and error-log server: GET serves files of a folder, POST /logerror.php logs crash reports.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Server
{
    /// <summary>One HttpListener on 127.0.0.1, on a free port that Start picks.</summary>
    public class ContentServer : IDisposable
    {
        readonly string root, logFile;
        readonly object logLock = new object();
        HttpListener listener;
        Thread thread;
        int reports;

        public ContentServer(string contentDir, string logFile)
        {
            root = Path.GetFullPath(contentDir).TrimEnd(Path.DirectorySeparatorChar);
            this.logFile = Path.GetFullPath(logFile);
        }

        public int Port { get; private set; }

        public void Start()
        {
            if (listener != null) return;
            for (int attempt = 0; listener == null; attempt++)
            {
                int port = FreePort();
                var l = new HttpListener();
                l.Prefixes.Add("http://127.0.0.1:" + port + "/");
                try { l.Start(); listener = l; Port = port; }
                catch (HttpListenerException) when (attempt < 5) { l.Close(); } // port taken meanwhile
            }
            var current = listener;
            thread = new Thread(() =>
            {
                try { while (true) { var ctx = current.GetContext(); ThreadPool.QueueUserWorkItem(_ => Handle(ctx)); } }
                catch (Exception) { } // stopped
            }) { IsBackground = true, Name = "ContentServer" };
            thread.Start();
        }

        static int FreePort()
        {
            var t = new TcpListener(IPAddress.Loopback, 0); t.Start();
            try { return ((IPEndPoint)t.LocalEndpoint).Port; } finally { t.Stop(); }
        }

        void Handle(HttpListenerContext ctx)
        {
            var res = ctx.Response;
            try
            {
                string path = Uri.UnescapeDataString(ctx.Request.Url.AbsolutePath), method = ctx.Request.HttpMethod;
                if (method == "POST" && string.Equals(path, "/logerror.php", StringComparison.OrdinalIgnoreCase))
                {
                    using (var reader = new StreamReader(ctx.Request.InputStream, Encoding.UTF8))
                        Text(res, 200, LogReport(reader.ReadToEnd()).ToString());
                }
                else if (method == "GET")
                {
                    string file = Resolve(path);
                    if (file == null) Text(res, 404, "404 Not Found: " + path);
                    else Reply(res, 200, ContentType(file), File.ReadAllBytes(file));
                }
                else Text(res, 405, "405 Method Not Allowed");
            }
            catch (Exception e) { try { Text(res, 500, e.Message); } catch (Exception) { } }
            finally { try { res.Close(); } catch (Exception) { } }
        }

        /// <summary>The file under the content folder for a URL path, or null (missing, a folder, or outside).</summary>
        string Resolve(string urlPath)
        {
            string full = Path.GetFullPath(Path.Combine(root, urlPath.TrimStart('/')));
            bool inside = full.StartsWith(root + Path.DirectorySeparatorChar, StringComparison.Ordinal);
            return inside && File.Exists(full) ? full : null;
        }

        /// <summary>Appends the form as one line (line breaks inside values written as \n) and returns its number.</summary>
        int LogReport(string body)
        {
            var fields = new List<string>();
            string error = "", product = "";
            foreach (string pair in body.Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = pair.IndexOf('=');
                string name = WebUtility.UrlDecode(eq < 0 ? pair : pair.Substring(0, eq));
                string value = eq < 0 ? "" : WebUtility.UrlDecode(pair.Substring(eq + 1));
                value = value.Replace("\r\n", "\n").Replace('\r', '\n').Replace("\n", "\\n");
                if (name == "Error") error = value; else if (name == "Product") product = value;
                fields.Add(name + "=" + value);
            }
            lock (logLock)
            {
                int n = ++reports;
                File.AppendAllText(logFile, string.Join(" | ", fields) + "\n");
                Console.Out.WriteLine("[errorlog] #" + n + " Error=" + error + " Product=" + product);
                return n;
            }
        }

        static string ContentType(string file)
        {
            string ext = Path.GetExtension(file).ToLowerInvariant();
            return ext == ".txt" || ext == ".md" ? "text/plain; charset=utf-8" : ext == ".jpg" || ext == ".jpeg" ? "image/jpeg"
                : ext == ".png" ? "image/png" : "application/octet-stream";
        }

        static void Text(HttpListenerResponse res, int status, string text) =>
            Reply(res, status, "text/plain; charset=utf-8", Encoding.UTF8.GetBytes(text));

        static void Reply(HttpListenerResponse res, int status, string type, byte[] data)
        {
            res.StatusCode = status;
            res.ContentType = type;
            res.ContentLength64 = data.Length;
            res.OutputStream.Write(data, 0, data.Length);
        }

        public void Dispose()
        {
            var l = Interlocked.Exchange(ref listener, null);
            if (l == null) return;
            try { l.Stop(); l.Close(); } catch (Exception) { }
            thread?.Join(2000);
        }
    }
}
