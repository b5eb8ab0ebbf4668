// Test helper: a local HTTP server on 127.0.0.1 at a free port. It answers GETs from its files (404
// otherwise), keeps the paths asked for and the bodies POSTed to it. The analytics host is mapped to
// it while it runs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Leguar.TotalJSON;

sealed class LocalServer : IDisposable
{
    readonly HttpListener listener = new HttpListener();
    public readonly Dictionary<string, string> Files = new Dictionary<string, string>();
    public readonly List<string> Requested = new List<string>();
    readonly List<JSON> posts = new List<JSON>();
    public readonly string Url;

    public LocalServer()
    {
        int port = FreePort();
        Url = "http://127.0.0.1:" + port + "/";
        Environment.SetEnvironmentVariable("UNITY_HOST_MAP", "analytics.example=127.0.0.1:" + port);
        // The Url ends in "/", as HttpListener prefixes need, so this one prefix takes every path
        // on the port.
        listener.Prefixes.Add(Url);
        listener.Start();
        // Serve is not awaited; it runs on the thread pool until Dispose closes the listener.
        Task.Run(Serve);
    }

    // A port that nothing listens on.
    public static int FreePort()
    {
        // Port 0 lets the system choose an unused port; LocalEndpoint gives its number, and Stop
        // frees it for the listener.
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return port;
    }

    /// <summary>
    /// A copy is taken under the lock, so callers can enumerate it while Serve keeps adding posts.
    /// </summary>
    public List<JSON> Posts { get { lock (posts) return new List<JSON>(posts); } }

    async Task Serve()
    {
        while (true)
        {
            HttpListenerContext context;
            // Closing the listener makes GetContextAsync throw, and that return is the loop's only
            // exit.
            try { context = await listener.GetContextAsync(); }
            catch (Exception) { return; }
            string text = null;
            if (context.Request.HttpMethod == "POST")
            {
                using (StreamReader reader = new StreamReader(context.Request.InputStream))
                {
                    JSON posted = JSON.ParseString(reader.ReadToEnd());
                    lock (posts) posts.Add(posted);
                }
                // Only a POST to "/v1/log" gets 200 with "{}"; every other POST is still kept but
                // answered 404.
                text = context.Request.Url.AbsolutePath == "/v1/log" ? "{}" : null;
            }
            else
            {
                // Trimming the slash makes a GET of "/a/b.json" look up the key "a/b.json" in
                // Files.
                string path = context.Request.Url.AbsolutePath.TrimStart('/');
                lock (Files)
                {
                    Requested.Add(path);
                    Files.TryGetValue(path, out text);
                }
            }
            // No match leaves text null: the body is "not found", the status 404, and the content
            // type still JSON.
            byte[] body = Encoding.UTF8.GetBytes(text ?? "not found");
            context.Response.StatusCode = text == null ? 404 : 200;
            context.Response.ContentType = "application/json";
            await context.Response.OutputStream.WriteAsync(body, 0, body.Length);
            context.Response.Close();
        }
    }

    public void Dispose()
    {
        listener.Close();
        Environment.SetEnvironmentVariable("UNITY_HOST_MAP", null);
    }
}
