// Stands in for the game's web server: answers under /drum/ from the data folder, every JSON value a string.
// Usage: GameServer PORT [DATA_FOLDER]
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

public static class GameServer
{
    public static void Main(string[] args)
    {
        int port = int.Parse(args[0]);
        string dataDir = args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data");
        Start(port, dataDir);
        Console.WriteLine("Game server on http://127.0.0.1:" + port + "/drum/");
        Thread.Sleep(Timeout.Infinite);
    }

    public static HttpListener Start(int port, string dataDir)
    {
        var listener = new HttpListener();
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        listener.Start();
        string server = "http://127.0.0.1:" + port + "/drum/";
        var thread = new Thread(() =>
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(_ => Answer(context, dataDir, server));
            }
        });
        thread.IsBackground = true;
        thread.Start();
        return listener;
    }

    // data/P.json (with {server} filled in), else the file data/P, else the posted "data" field echoed back.
    static void Answer(HttpListenerContext context, string dataDir, string server)
    {
        string path = Uri.UnescapeDataString(context.Request.Url.AbsolutePath);
        byte[] body;
        if (!path.StartsWith("/drum/"))
        {
            context.Response.StatusCode = 404;
            body = new byte[0];
        }
        else
        {
            string file = Path.Combine(dataDir, path.Substring("/drum/".Length));
            if (File.Exists(file + ".json"))
            {
                body = Encoding.UTF8.GetBytes(File.ReadAllText(file + ".json").Replace("{server}", server));
            }
            else if (File.Exists(file))
            {
                body = File.ReadAllBytes(file);
            }
            else
            {
                body = Encoding.UTF8.GetBytes("{\"success\":\"1\",\"data\":" + (FormField(context.Request, "data") ?? "null") + "}");
            }
        }
        context.Response.ContentLength64 = body.Length;
        context.Response.OutputStream.Write(body, 0, body.Length);
        context.Response.Close();
    }

    static string FormField(HttpListenerRequest request, string name)
    {
        if (!request.HasEntityBody)
        {
            return null;
        }
        string form = new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd();
        foreach (string pair in form.Split('&'))
        {
            int eq = pair.IndexOf('=');
            if (eq > 0 && WebUtility.UrlDecode(pair.Substring(0, eq)) == name)
            {
                return WebUtility.UrlDecode(pair.Substring(eq + 1));
            }
        }
        return null;
    }
}
