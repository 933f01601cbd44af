/*
 * Drives the song library through the scene. OpenSongs clicks from Home to the Beats list served
 * by the stub server, for download and play. The other tests show PracticeSong directly with
 * SongList and feed its LoadConfig calls rows built by H. Cells waits for the list to build and
 * collects its MusicListCell components, and Key presses a key and lets it be handled. The checks
 * cover the list shape per data kind, selection and scrolling, the start button's info panel and
 * opening a bundled sample.
 */
using System.Collections;
using System.IO;
using UnityEngine;
using Xunit;

public class LibraryTests
{
    internal static void OpenSongs()
    {
        Scene.Boot();
        Scene.Click("btnBasePractice");
        Scene.Click("Basics");
        Scene.Click("Beats/m_Btn");
    }

    [Fact]
    public void DownloadSavesTheSongAndPlayOpensIt()
    {
        OpenSongs();
        Assert.Equal("TempoChange", Scene.Text("TempoChange/MusicNameTxt"));
        // The download runs against the stub server; half a second passes before the files are
        // compared.
        Scene.Click("RockBeat/DownLoadBtn");
        Host.Run(0.5f);
        foreach (string ext in new[] { "png", "wav", "json" })
        {
            // Each of the song's png, wav and json must be saved byte for byte under 0/0 in the
            // persistent folder.
            Assert.Equal(File.ReadAllBytes(Path.Combine(Scene.Root, "stubs/GameServer/data/songs/1." + ext)),
                File.ReadAllBytes(Path.Combine(Scene.Persistent, "0/0/1." + ext)));
        }
        Scene.Click("RockBeat/InsertBtn");
        Host.Run(0.5f);
        Assert.Equal("RockBeat", Scene.Text("practicePanel/Name"));
        // The played song has its 6.5 s audio and 32 notes, and the library panel clone is gone.
        Assert.Equal(6.5f, MusicManage.bgm.clip.length, 2);
        Assert.Equal(32, StaticData.noteNum);
        Assert.Null(Host.Find("BasePractice(Clone)"));
        Assert.Empty(Scene.Errors);
    }

    [Fact]
    public void PlayOfASongWithAMissingFileShowsTheMessage()
    {
        OpenSongs();
        Scene.Click("RockBeat/DownLoadBtn");
        Host.Run(0.5f);
        // Removing the saved wav after the download makes Play show the local-file message in the
        // common popup, and the practice panel stays hidden.
        File.Delete(Path.Combine(Scene.Persistent, "0/0/1.wav"));
        Scene.Click("RockBeat/InsertBtn");
        Host.Run(0.5f);
        Assert.Contains("本地文件丢失", UIManage.Single.popupCommonality.TextHelp.text);
        Assert.True(UIManage.Single.popupCommonality.gameObject.activeSelf);
        Assert.False(UIManage.Single.PracticePanel.gameObject.activeSelf);
    }

    /// <summary>
    /// Presses a key and runs 0.05 s so the press is handled before the next one.
    /// </summary>
    static void Key(KeyCode key)
    {
        Host.Press(key);
        Host.Run(0.05f);
    }

    /// <summary>
    /// Builds a Hashtable from alternating key and value strings, one list row as LoadConfig takes
    /// it.
    /// </summary>
    static Hashtable H(params string[] kv)
    {
        var h = new Hashtable();
        for (int i = 0; i < kv.Length; i += 2)
        {
            h[kv[i]] = kv[i + 1];
        }
        return h;
    }

    /// <summary>
    /// Boots and shows the song list panel directly, with one frame for it to start.
    /// </summary>
    static PracticeSong SongList()
    {
        Scene.Boot();
        PracticeSong list = UIManage.Single.PracticePanel;
        list.gameObject.SetActive(true);
        Host.Frame();
        return list;
    }

    /// <summary>
    /// Waits 0.1 s for the list to build, then takes the MusicListCell of each content child in
    /// order.
    /// </summary>
    static MusicListCell[] Cells(PracticeSong list)
    {
        Host.Run(0.1f);
        var cells = new MusicListCell[list.content.transform.childCount];
        for (int i = 0; i < cells.Length; i++)
        {
            cells[i] = list.content.transform.GetChild(i).GetComponent<MusicListCell>();
        }
        return cells;
    }

    [Fact]
    public void ListsOfEachShapeEndWithABackEntry()
    {
        PracticeSong list = SongList();
        // At the top level a music catalog gives one cell and no back entry.
        list.LoadConfig(new ArrayList { H("catalogId", "7", "catalogName", "Rock", "catalogIsMusic", "1") });
        Assert.Single(Cells(list));
        // With selectMusic set to 0|7 the list is below the top, so a catalog list ends with the
        // back entry.
        StaticData.selectMusic = "0|7";
        list.LoadConfig(new ArrayList { H("catalogId", "8", "catalogName", "Funk", "catalogIsMusic", "0") });
        MusicListCell[] cells = Cells(list);
        Assert.Equal(new[] { "Funk", "返回上一级" }, new[] { cells[0].musicName.text, cells[1].musicName.text });
        Assert.True(cells[1].isReturn);
        // LoadConfig2 reads nid and nname rows and LoadConfig3 song rows; both lists also end with
        // a back entry.
        list.LoadConfig2(new ArrayList { H("nid", "3", "nname", "Level 1"), H("nid", "4", "nname", "Level 2") });
        cells = Cells(list);
        Assert.Equal(3, cells.Length);
        Assert.Equal("Level 2", cells[1].musicName.text);
        Assert.True(cells[2].isReturn);
        list.LoadConfig3(new ArrayList { H("id", "5", "name", "Song", "result", "2", "isPublic", "1") });
        cells = Cells(list);
        Assert.Equal(2, cells.Length);
        Assert.Equal("Song", cells[0].musicName.text);
        Assert.True(cells[1].isReturn);
    }

    [Theory]
    [InlineData("1", true)]
    [InlineData("0", false)]
    public void FirstClickCentresACellSecondOpensItOrShowsTheHint(string isPublic, bool opens)
    {
        PracticeSong list = SongList();
        list.LoadConfig3(new ArrayList { H("id", "5", "name", "A", "result", "0", "isPublic", "1"),
            H("id", "6", "name", "B", "result", "0", "isPublic", isPublic), H("id", "7", "name", "C", "result", "0", "isPublic", "1") });
        // The middle of three songs; with the back entry there are four cells and the position is
        // 1 - index / 3, so 2/3 for index 1.
        MusicListCell cell = Cells(list)[1];
        Host.Click(cell.btnCell.gameObject);
        Host.Run(1);
        Assert.True(cell.isSelect);
        Assert.Null(Host.Find("Practice"));
        Assert.Equal(1 - 1 / 3f, list.scrolView.verticalNormalizedPosition, 2);
        // The second click opens Practice for a public song and shows the hint panel for one that
        // is not.
        Host.Click(cell.btnCell.gameObject);
        Host.Run(0.5f);
        Assert.Equal(opens, Host.Find("Practice") != null);
        Assert.Equal(!opens, UIManage.Single.hintPanel.gameObject.activeSelf);
    }

    // Nothing hands AndroidApp's arrow/Enter events to OnClickKeyAndDrum, so this drives its public call.
    [Fact]
    public void ArrowKeysAndEnterNavigate()
    {
        PracticeSong list = SongList();
        list.LoadConfig3(new ArrayList { H("id", "5", "name", "A", "result", "0", "isPublic", "1"),
            H("id", "6", "name", "B", "result", "0", "isPublic", "1"), H("id", "7", "name", "C", "result", "0", "isPublic", "1") });
        Cells(list);
        // Selection starts at index 0; two downs reach index 2, position 1 - 2/3 = 1/3, and one up
        // returns to index 1, 2/3.
        Key(KeyCode.DownArrow);
        Key(KeyCode.DownArrow);
        Host.Run(1);
        Assert.Equal(1 / 3f, list.scrolView.verticalNormalizedPosition, 2);
        Key(KeyCode.UpArrow);
        Host.Run(1);
        Assert.Equal(2 / 3f, list.scrolView.verticalNormalizedPosition, 2);
        // Return opens the selected song, B.
        Key(KeyCode.Return);
        Host.Run(0.5f);
        Assert.NotNull(Host.Find("Practice"));
    }

    // The start button opens the info panel once on the back stack, with the selected cell's passed marks; the back entry has none.
    [Fact]
    public void StartButtonShowsTheSelectedCellsProgress()
    {
        PracticeSong list = SongList();
        list.LoadConfig3(new ArrayList { H("id", "5", "name", "A", "result", "1", "isPublic", "1"), H("id", "6", "name", "B", "result", "0", "isPublic", "1") });
        MusicListCell[] cells = Cells(list);
        // The passed mark sits under Copper in the list's second child.
        GameObject passed = list.transform.GetChild(1).Find("Copper").GetChild(1).GetChild(1).gameObject;
        int depth = StaticData.BackStack.Count;
        // The first press uses the cell selected from the start, A, whose result is 1.
        Host.Click(list.btnStart.gameObject);
        Assert.Equal(depth + 1, StaticData.BackStack.Count);
        Assert.True(passed.activeSelf);
        Host.Click(cells[1].btnCell.gameObject);
        Host.Click(list.btnStart.gameObject);
        Assert.False(passed.activeSelf);
        // cells[2] is the back entry.
        Host.Click(cells[2].btnCell.gameObject);
        Host.Click(list.btnStart.gameObject);
        Assert.Empty(Scene.Errors);
    }

    // An empty list is dragged and its start button pressed; back on the practice screen with its pads, it
    // closes before AndroidApp is up.
    [Fact]
    public void EmptyListDragsOpensAndClosesBeforeAndroidAppIsUp()
    {
        PracticeSong list = SongList();
        list.scrolView.gameObject.SetActive(true);
        Host.Drag(list.scrolView.gameObject, 0, 100);
        Host.Click(list.btnStart.gameObject);
        list.ShowPracticepagePanel();
        // AndroidApp.single is cleared before the panel is hidden, so the hide runs with no
        // AndroidApp.
        AndroidApp.single = null;
        list.gameObject.SetActive(false);
        Assert.Empty(Scene.Errors);
    }

    // The sample's MP3 cannot be decoded here (no ACM codec); its config and sheet load.
    [Fact]
    public void InfoPanelButtonOpensABundledSampleSong()
    {
        PracticeSong list = SongList();
        list.LoadConfig3(new ArrayList { H("id", "5", "name", "A", "result", "0", "isPublic", "1") });
        Cells(list);
        // SelectMusic opens the info panel for the selected song; its Practice button then loads
        // the bundled sample, named 0.
        list.SelectMusic();
        Host.Run(0.5f);
        Scene.Click("Practice");
        Host.Run(0.5f);
        Assert.Equal("0", list.practicePanel.Name.text);
        Assert.Equal(32, StaticData.noteNum);
        Assert.True(list.practicePanel.imgScore.texture.width > 0);
        // Any error logged must come from the MP3 decoder.
        Assert.All(Scene.Errors, e => Assert.Contains("Msacm32", e));
    }
}
