// The host's part of the Unity player: builds the scene objects the scripts look up, then runs frames at
// 60 a second while it reads typed commands from standard input (one frame follows each command).
// Usage: Start [--server URL] [editor]
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    /// <summary>
    /// Measures real time for Tick's frame pacing; next is the clock reading, in milliseconds, at
    /// which the following frame is due.
    /// </summary>
    static readonly Stopwatch clock = Stopwatch.StartNew();
    static double next;

    public static void Main(string[] args)
    {
        // --server takes the next word as the server URL; a --server with nothing after it is
        // ignored, and HttpMngr.url keeps the value BuildScene then uses.
        int at = Array.IndexOf(args, "--server");
        if (at >= 0 && at + 1 < args.Length)
        {
            HttpMngr.url = args[at + 1];
        }
        if (args.Contains("editor"))
        {
            BuildEditor();
        }
        else
        {
            BuildScene(HttpMngr.url);
        }
        var lines = new ConcurrentQueue<string>();
        // Console.ReadLine blocks, so a background thread reads the input and hands it over
        // through the queue. The null it queues at end of input stops the main loop, and
        // IsBackground lets the process exit while the reader still waits.
        var reader = new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                lines.Enqueue(line);
            }
            lines.Enqueue(null);
        });
        reader.IsBackground = true;
        reader.Start();
        while (!Host.QuitRequested)
        {
            string line;
            // Each pass runs at most one queued command and then one frame; with no command
            // waiting it only ticks, so the scene keeps running between commands.
            if (lines.TryDequeue(out line) && (line == null || !Command(line.Trim())))
            {
                break;
            }
            Tick();
        }
    }

    public static ScoreEdit BuildEditor()
    {
        return Placeholder("ScoreEdit").AddComponent<ScoreEdit>();
    }

    public static void BuildScene(string server)
    {
        new GameObject("MusicManage").AddComponent<MusicManage>();
        var android = new GameObject("AndroidApp");
        android.AddComponent<keyboardlisten>();
        android.AddComponent<AndroidApp>();
        Placeholder("LoadingScript").AddComponent<LoadingScript>().Hide();
        new GameObject("EventSystem");

        var canvas = new GameObject("Canvas");
        // The canvas stays inactive while its children and components are added, so their scripts
        // first wake when it is switched on below, with UIManage's fields already set.
        canvas.SetActive(false);
        canvas.AddComponent<Canvas>();
        foreach (string name in new[] { "Image", "mask1", "floor1", "mask2", "floor2", "mask3", "floor3" })
        {
            new GameObject(name).transform.SetParent(canvas.transform, false);
        }
        var ui = canvas.AddComponent<UIManage>();
        var http = canvas.AddComponent<HttpService>();
        http.url = server;
        http.pushUrl = server + "push";
        ui.canvas = canvas.transform;
        ui.hintPanel = Panel<HintPanel>("HintPanel", canvas.transform);
        ui.inputPanel = Panel<ButtonInputNumber>("ButtonInputNumber", canvas.transform);
        // This panel gets no parent, so it stays a root object outside the canvas.
        ui.MusicGame = Panel<MusicGameManage>("BaseCanvasGame", null,
            game => game.notePanel.NoteStartPoint.localPosition = new Vector3(0, 60, 0));
        canvas.SetActive(true);
        // The metronome knob's hit area, as its prefab would hold it: a polygon about the knob.
        ui.metronomePanel.btnRotation.GetComponent<PolygonCollider2D>().points =
            new[] { new Vector2(-50, -50), new Vector2(50, -50), new Vector2(50, 50), new Vector2(-50, 50) };
    }

    // A stand-in for a prefab instance of the scene: its fields get blank children while it is inactive, the
    // layout places what the prefab would (the spawn line above the hit line), Awake runs, then it hides.
    static T Panel<T>(string name, Transform parent, Action<T> layout = null) where T : Component
    {
        GameObject go = Placeholder(name);
        // Deactivated before AddComponent so that the panel's Awake waits until its fields are
        // filled and the layout has run.
        go.SetActive(false);
        T panel = go.AddComponent<T>();
        if (layout != null)
        {
            layout(panel);
        }
        go.SetActive(true);
        go.SetActive(false);
        go.transform.SetParent(parent, false);
        return panel;
    }

    static GameObject Placeholder(string name)
    {
        // Instantiate appends (Clone) to the name; the name is set back so lookups by the plain
        // name, such as the click command's, still match.
        GameObject go = UnityEngine.Object.Instantiate(Resources.Load<GameObject>(name));
        go.name = name;
        return go;
    }

    static void Tick()
    {
        Host.Frame();
        next += Host.FrameTime * 1000;
        // With a FrameTime of 1/60 s, next grows by about 16.7 ms a call. If a frame ends 5 ms
        // late, ahead is -5 and next is moved up to now, so later frames are paced from there
        // instead of rushing to catch up.
        double ahead = next - clock.Elapsed.TotalMilliseconds;
        if (ahead > 0)
        {
            Thread.Sleep((int)ahead);
        }
        else
        {
            next -= ahead;
        }
    }

    // Runs one typed command; false ends the program.
    static bool Command(string line)
    {
        // RemoveEmptyEntries makes runs of spaces act as one, and a blank line does nothing.
        string[] words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
        {
            return true;
        }
        // Any failure inside a command, such as a missing word, a bad number or an unknown key
        // name, is printed and the program goes on.
        try
        {
            switch (words[0])
            {
                case "quit":
                    return false;
                case "click":
                    WithObject(string.Join(" ", words.Skip(1)), Host.Click);
                    break;
                case "drag":
                    // The last two words are the numbers for Host.Drag, and the words between them
                    // and the command form the name: for drag Panel Btn 10 -5, Length is 5 and
                    // Take(2) gives Panel Btn.
                    WithObject(string.Join(" ", words.Skip(1).Take(words.Length - 3)),
                        go => Host.Drag(go, Number(words[words.Length - 2]), Number(words[words.Length - 1])));
                    break;
                case "key":
                    Host.Press((KeyCode)Enum.Parse(typeof(KeyCode), words[1]));
                    break;
                case "midi":
                    // Sent as the text 144|note|velocity; 144 is the MIDI note-on status for
                    // channel 1.
                    AndroidApp.single.OnMidiMessage("144|" + int.Parse(words[1]) + "|" + int.Parse(words[2]));
                    break;
                case "wait":
                    // Runs the given seconds as whole frames, paced in real time by Tick: wait 0.5
                    // at 1/60 s a frame runs 30 frames, and a time under half a frame runs none.
                    for (int i = (int)Math.Round(Number(words[1]) / Host.FrameTime); i > 0; i--)
                    {
                        Tick();
                    }
                    break;
                case "show":
                    Show();
                    break;
                default:
                    Console.WriteLine("unknown command: " + words[0]);
                    break;
            }
        }
        catch (Exception e)
        {
            Console.WriteLine("error: " + line + ": " + e.Message);
        }
        return true;
    }

    static float Number(string word)
    {
        return float.Parse(word, CultureInfo.InvariantCulture);
    }

    static void WithObject(string name, Action<GameObject> action)
    {
        GameObject go = Host.Find(name);
        if (go == null)
        {
            Console.WriteLine("not found: " + name);
            return;
        }
        action(go);
    }

    static void Show()
    {
        foreach (GameObject go in Host.ActiveObjects())
        {
            // Newlines in texts are written as \n so that each object stays on one line, and a
            // null text shows as empty.
            var values = go.GetComponents<Text>().Select(t => "text=\"" + (t.text ?? "").Replace("\n", "\\n") + "\"")
                .Concat(go.GetComponents<Toggle>().Select(t => "isOn=" + t.isOn))
                .Concat(go.GetComponents<Slider>().Select(s => "value=" + s.value.ToString(CultureInfo.InvariantCulture)))
                .ToArray();
            if (values.Length > 0)
            {
                string path = go.name;
                // Builds the full path by prefixing each parent's name, for example
                // Canvas/HintPanel/Title.
                for (Transform t = go.transform.parent; t != null; t = t.parent)
                {
                    path = t.name + "/" + path;
                }
                Console.WriteLine(path + " " + string.Join(" ", values));
            }
        }
    }
}
