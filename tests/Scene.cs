// Boots the game as the start does, against the game-server stand-in run in-process, with its data
// paths in a fresh temporary folder; and small helpers to drive it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Scene
{
    public static readonly string Root = FindRoot();
    public static string Server;
    public static string Persistent;
    public static readonly List<string> Log = new List<string>();
    public static readonly List<string> Errors = new List<string>();
    static HttpListener listener;

    static string FindRoot()
    {
        string dir = AppDomain.CurrentDomain.BaseDirectory;
        while (!File.Exists(Path.Combine(dir, "DrumGame.sln")))
        {
            dir = Path.GetDirectoryName(dir.TrimEnd('/'));
        }
        return dir;
    }

    /// <summary>
    /// A new empty engine with fresh game statics and data folders; the game's scene is built when asked.
    /// </summary>
    public static void Reset()
    {
        if (listener == null)
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            listener = GameServer.Start(port, Path.Combine(Root, "stubs", "GameServer", "data"));
            Server = "http://127.0.0.1:" + port + "/drum/";
        }
        Persistent = Path.Combine(Path.GetTempPath(), "drumtest-" + Guid.NewGuid().ToString("N"));
        Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", Persistent);
        Environment.SetEnvironmentVariable("STREAMING_ASSETS_PATH", Path.Combine(Root, "StreamingAssets"));
        Host.Reset();
        typeof(StaticData).TypeInitializer.Invoke(null, null);
        Home.UrlHelp = string.Empty;
        MidiInputNum.nowMidiConfig = null;
        MidiInputNum.type = 0;
        HttpMngr.url = Server;
        Log.Clear();
        Errors.Clear();
        Application.logMessageReceived += (text, stack, type) =>
        {
            Log.Add(text);
            if (type == LogType.Exception || type == LogType.Error)
            {
                Errors.Add(text);
            }
        };
    }

    /// <summary>
    /// The app as the start builds it, after its first second (the server's answers are in).
    /// </summary>
    public static void Boot()
    {
        Reset();
        Program.BuildScene(Server);
        Host.Run(1);
    }

    public static GameObject Find(string path)
    {
        GameObject go = Host.Find(path);
        Assert.True(go != null, "not found: " + path);
        return go;
    }

    public static void Click(string path)
    {
        Host.Click(Find(path));
        Host.Frame();
    }

    public static string Text(string path)
    {
        return Find(path).GetComponent<Text>().text;
    }
}
