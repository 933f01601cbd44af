/*
 * HttpService and HttpMngr are tested here, along with single UI components. The network tests
 * boot the scene and talk to GameServer instances or to a local HttpListener on ports found by
 * FreePort. The component tests only reset the engine, build bare GameObjects or prefab copies
 * from Placeholder, feed them data, drags or meshes, and read what they show. No test depends on
 * another, since each one begins with Scene.Boot or Scene.Reset.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ServerAndPiecesTests
{
    /// <summary>
    /// Binding to port 0 lets the OS choose a free port, which is read and released. Another
    /// process could still take it before the caller binds it.
    /// </summary>
    static int FreePort()
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return port;
    }

    /// <summary>
    /// Instantiates the Resources prefab named after the component type, then adds a T to the copy.
    /// </summary>
    static T Placeholder<T>() where T : Component
    {
        return UnityEngine.Object.Instantiate(Resources.Load<GameObject>(typeof(T).Name)).AddComponent<T>();
    }

    [Fact]
    public void PostsAMessageAndSendsThePush()
    {
        Scene.Boot();
        var http = Scene.Find("Canvas").GetComponent<HttpService>();
        Dictionary<string, object> answer = null;
        http.SendMsg("user/echo", "{\"a\":\"1\"}", obj => answer = obj);
        Host.Frame();
        // The echo path returns the posted JSON under data, so the callback sees a equal to 1.
        Assert.Equal("1", ((Dictionary<string, object>)answer["data"])["a"]);
        Assert.Equal(Scene.Server + "push", http.pushUrl);
        var ear = new HttpListener();
        // HttpListener prefixes must end with a slash, hence the slash added when registering
        // pushUrl.
        http.pushUrl = "http://127.0.0.1:" + FreePort() + "/push";
        ear.Prefixes.Add(http.pushUrl + "/");
        ear.Start();
        string heard = null;
        // This background task answers exactly one request: it url-decodes the posted body into
        // `heard` and replies with success 1.
        Task.Run(() =>
        {
            var context = ear.GetContext();
            heard = WebUtility.UrlDecode(new StreamReader(context.Request.InputStream).ReadToEnd());
            context.Response.Close(System.Text.Encoding.UTF8.GetBytes("{\"success\":\"1\"}"), false);
        });
        // PushMessage reads the pushId preference and sends it as the aliases value.
        PlayerPrefs.SetString("pushId", "p7");
        HttpService.PushMessage();
        Host.Frame();
        Assert.Contains("\"aliases\":\"p7\"", heard);
        Assert.Empty(Scene.Errors);
        ear.Stop();
    }

    [Fact]
    public void ServiceAnswersZeroStopAndTwoClearsTheLogin()
    {
        Scene.Boot();
        // The second server serves the JSON files written into this folder from the test's own
        // data folder, one file per request path.
        string data = Path.Combine(Scene.Persistent, "server");
        Directory.CreateDirectory(data);
        File.WriteAllText(Path.Combine(data, "zero.json"), "{\"success\":\"0\"}");
        File.WriteAllText(Path.Combine(data, "two.json"), "{\"success\":\"2\"}");
        int port = FreePort();
        var server = GameServer.Start(port, data);
        var http = Scene.Find("Canvas").GetComponent<HttpService>();
        http.url = "http://127.0.0.1:" + port + "/drum/";
        PlayerPrefs.SetString("userId", "7");
        PlayerPrefs.SetString("pwd", "x");
        int calls = 0;
        http.SendMsg("zero", "{}", obj => calls++);
        Host.Frame();
        // An answer with success 0 leaves the saved login alone.
        Assert.Equal("7", PlayerPrefs.GetString("userId"));
        http.SendMsg("two", "{}", obj => calls++);
        Host.Frame();
        // An answer with success 2 deletes both userId and pwd.
        Assert.False(PlayerPrefs.HasKey("userId") || PlayerPrefs.HasKey("pwd"));
        http.SendMsg("other", "{}", obj => calls++);
        Host.Frame();
        // The three requests (success 0, success 2 and a path with no file) produce only one
        // callback between them.
        Assert.Equal(1, calls);
        server.Stop();
    }

    [Fact]
    public void FailedRequestsShowTheHint()
    {
        Scene.Boot();
        // Nothing answers on loopback port 1, so the request fails and HttpMngr shows the hint
        // with its error text.
        HttpMngr.url = "http://127.0.0.1:1/drum/";
        HttpMngr.GetSingleton().Get("base/getMenu", new Hashtable(), ht => { });
        Host.Run(0.5f);
        var hint = UIManage.Single.hintPanel;
        Assert.True(hint.gameObject.activeSelf);
        Assert.Equal("获取数据失败", hint.transform.GetChild(0).GetComponent<Text>().text);
        Scene.Find("Canvas").GetComponent<HttpService>().url = HttpMngr.url;
        // HttpService fails on the same address with a different hint text, which replaces the
        // first one in the same panel.
        Scene.Find("Canvas").GetComponent<HttpService>().SendMsg("x", "{}", null);
        Host.Run(0.5f);
        Assert.Equal("请求失败", hint.transform.GetChild(0).GetComponent<Text>().text);
    }

    [Fact]
    public void MonthInfoBecomesWeeklySeries()
    {
        Scene.Reset();
        var group = new GameObject("group").AddComponent<SeriesGroup>();
        group.wmg_axis_graph = group.gameObject.AddComponent<WMG_Axis_Graph>();
        group.series = Enumerable.Range(0, 7).Select(i => new GameObject("series" + i)).ToArray();
        group.seriesWMG = group.series.Select(g => g.AddComponent<WMG_Series>()).ToArray();
        // Each monthInfo string becomes one series, with each value in seconds divided by 3600:
        // 3600 and 7200 become 1 and 2 hours, and 5399 becomes about 1.4997, which rounds to 1.5.
        group.StartCoroutine(group.ShowInfo(new Hashtable { { "monthInfo", new ArrayList { "3600|7200", "0|5399|10800" } } }));
        Host.Frame();
        Assert.Equal(new float[] { 1, 2 }, group.seriesWMG[0].pointValues.Select(p => p.y));
        Assert.Equal(new[] { 0, 1.5, 3 }, group.seriesWMG[1].pointValues.Select(p => System.Math.Round(p.y, 2)));
        Assert.Equal(new[] { "第一周", "第二周" }, group.seriesWMG.Take(2).Select(s => s.seriesName));
        // Only as many of the seven series as there are strings are kept active.
        Assert.Equal(new[] { true, true, false, false, false, false, false }, group.series.Select(g => g.activeSelf));
        Assert.Empty(Scene.Errors);
    }

    static SeriesParent Chart(int records)
    {
        var parent = new GameObject("chart").AddComponent<SeriesParent>();
        parent.series = parent.gameObject.AddComponent<WMG_Series>();
        parent.seriesResert = parent.gameObject.AddComponent<WMG_Axis_Graph>();
        // Column 0 holds a date-like text, then a space and d followed by the index, and the label
        // shown is the part after the space; column 2 holds the plotted value.
        var rows = new string[records, 3];
        for (int i = 0; i < records; i++)
        {
            rows[i, 0] = "2017-05-0" + i + " d" + i;
            rows[i, 2] = i.ToString();
        }
        parent.StartCoroutine(parent.InitValue(rows));
        Host.Frame();
        return parent;
    }

    static string Shown(SeriesParent chart)
    {
        return string.Join(",", chart.series.pointValues.Select(p => p.y)) + " " + string.Join(",", chart.seriesResert.xAxis.axisLabels);
    }

    [Fact]
    public void RecordsFillAChartThatScrollsByDrag()
    {
        Scene.Reset();
        SeriesParent chart = Chart(8);
        // Five of the eight records fit in the window, and a 60-unit drag moves it by one record.
        // The -300 drag would move five records from start 1 but stops at start 3, the last start
        // for 8 records (8 - 5 = 3).
        Assert.Equal("0,1,2,3,4 d0,d1,d2,d3,d4", Shown(chart));
        Host.Drag(chart.gameObject, -60, 0);
        Assert.Equal("1,2,3,4,5 d1,d2,d3,d4,d5", Shown(chart));
        Host.Drag(chart.gameObject, -300, 0);
        Assert.Equal("3,4,5,6,7 d3,d4,d5,d6,d7", Shown(chart));
        Host.Drag(chart.gameObject, 60, 0);
        Assert.Equal("2,3,4,5,6 d2,d3,d4,d5,d6", Shown(chart));
    }

    // A chart shorter than its window shows every record and does not scroll.
    [Fact]
    public void ShortChartShowsEveryRecordAndStays()
    {
        Scene.Reset();
        SeriesParent chart = Chart(3);
        Host.Drag(chart.gameObject, -300, 0);
        // Three records are fewer than the five-record window, so the drag leaves every point in
        // place.
        Assert.Equal("0,1,2 d0,d1,d2", Shown(chart));
    }

    [Fact]
    public void GradientColoursVerticesTopToBottom()
    {
        Scene.Reset();
        var gradient = new GameObject("g").AddComponent<Gradient>();
        gradient.topColor = new Color32(255, 0, 0, 255);
        gradient.bottomColor = new Color32(0, 0, 255, 255);
        var mesh = new VertexHelper();
        foreach (float y in new[] { -10f, 10f, 0f })
            mesh.AddVert(new Vector3(0, y), new Color32(9, 9, 9, 9), Vector2.zero);
        mesh.AddTriangle(0, 1, 2);
        gradient.ModifyMesh(mesh);
        var vertices = new List<UIVertex>();
        mesh.GetUIVertexStream(vertices);
        // The lowest vertex (y -10) gets the bottom colour and the highest (y 10) the top colour.
        // The one at y 0 gets half of each, where 255 × 0.5 truncates to 127; the vertices' own
        // colour 9 is overwritten.
        Assert.Equal(new[] { "0,0,255", "255,0,0", "127,0,127" }, vertices.Select(v => v.color.r + "," + v.color.g + "," + v.color.b));
    }

    [Fact]
    public void PolygonHitsOnlyInside()
    {
        Scene.Reset();
        var polygon = new GameObject("p").AddComponent<UIPolygon>();
        polygon.GetComponent<PolygonCollider2D>().points = new[] { new Vector2(0, 0), new Vector2(100, 0), new Vector2(0, 100) };
        int presses = 0;
        polygon.OnPress = () => presses++;
        // The collider is the triangle below x + y = 100. (20,20) lies inside it, (80,80) lies
        // past the long edge and (-5,10) lies left of it.
        Assert.True(polygon.IsRaycastLocationValid(new Vector2(20, 20), null));
        Assert.False(polygon.IsRaycastLocationValid(new Vector2(80, 80), null));
        Assert.False(polygon.IsRaycastLocationValid(new Vector2(-5, 10), null));
        // Only the hit inside the triangle raised OnPress.
        Assert.Equal(1, presses);
    }

    [Fact]
    public void RotationButtonTurnsByDrag()
    {
        Scene.Reset();
        var button = Placeholder<RotationButton>();
        button.point.position = new Vector3(-100, 0, 0);
        button.GetComponent<PolygonCollider2D>().points = new[] { new Vector2(-100, -100), new Vector2(100, -100), new Vector2(0, 100) };
        var angles = new List<float>();
        button.OnChangeButton = a => angles.Add(a);
        // A 100-unit downward drag reports a turn totalling 45 degrees, while Bg ends at 315,
        // which is -45 degrees.
        Host.Drag(button.gameObject, 0, -100);
        Assert.Equal(45, angles.Sum(), 2);
        Assert.Equal(315, button.Bg.eulerAngles.z, 2);
    }

    [Fact]
    public void BaseImageReportsItsSpriteSize()
    {
        Scene.Reset();
        var canvas = new GameObject("canvas").AddComponent<Canvas>();
        canvas.referencePixelsPerUnit = 50;
        var image = new GameObject("image").AddComponent<BaseImage>();
        image.transform.SetParent(canvas.transform, false);
        Assert.Equal(0, image.preferredWidth);
        image.sprite = Resources.Load<Sprite>("UI/s");
        // With no sprite the preferred width is 0; once a sprite is set, its size on a canvas with
        // 50 reference pixels per unit reports 4 by 4.
        Assert.Equal(4, image.preferredWidth);
        Assert.Equal(4, image.preferredHeight);
    }

    [Fact]
    public void LightTurnsEachFrame()
    {
        Scene.Reset();
        new GameObject("light").AddComponent<LightRotation>().rotateSpeed = 2;
        Host.Frame();
        Host.Frame();
        Host.Frame();
        // Three frames at rotateSpeed 2 leave z at 354, which is six degrees back from 0.
        Assert.Equal(354, Scene.Find("light").transform.eulerAngles.z, 2);
    }

    [Fact]
    public void NumbersShowTheirDigits()
    {
        Scene.Reset();
        var combo = Placeholder<comboNumber>();
        combo.Number = 120;
        Host.Frame();
        // The sprites are listed lowest digit first, so 120 shows as 0, 2, 1.
        Assert.Equal(new[] { "UI/Number/0", "UI/Number/2", "UI/Number/1" }, combo.imgNum.Select(i => i.sprite.name));
        combo.Number = 7;
        Host.Frame();
        Assert.Equal(new[] { "UI/Number/7" }, combo.imgNum.Select(i => i.sprite.name));
        // Going from three digits to one also removes the extra digit objects under numParent.
        Assert.Equal(1, combo.numParent.childCount);
        combo.Number = 0;
        // Setting the number to 0 hides the whole combo, with no frame needed.
        Assert.False(combo.gameObject.activeSelf);
        var digit = Placeholder<imageNumber>();
        digit.SetNumberAndColor(3, false);
        digit.SetNumber(12);
        Assert.False(digit.colorParent.activeSelf);
        Assert.True(digit.blackParent.activeSelf);
        // After SetNumber(12) the colour set is off and the black set is on, and 3 is still the
        // only index whose colour and black objects are both active.
        Assert.Equal(new[] { 3 }, Enumerable.Range(0, 10).Where(i => digit.colorNumber[i].activeSelf && digit.blackNumber[i].activeSelf));
    }
}
