/*
 * Practice mode is driven end to end here. Open walks the song list, downloads a song and inserts
 * it into the practice panel, and RunTo advances frames until the music clip reaches a time. The
 * play tests then drive the buttons and read labels, the Line position, AudioSource state and the
 * result panel. The last two tests skip playback: they set the StaticData counts and hit arrays by
 * hand and call ShowResult or GetScore directly.
 */
using UnityEngine;
using Xunit;

public class PracticeTests
{
    /// <summary>
    /// The download must be clicked before the insert. The panel size is fixed at 1920 by 1080
    /// before the song is inserted, so the Line coordinates checked later come from a known area.
    /// </summary>
    internal static PracticeMode Open(string song)
    {
        LibraryTests.OpenSongs();
        Scene.Click(song + "/DownLoadBtn");
        Host.Run(0.5f);
        PracticeMode practice = UIManage.Single.PracticePanel.practicePanel;
        practice.GetComponent<RectTransform>().sizeDelta = new Vector2(1920, 1080);
        Scene.Click(song + "/InsertBtn");
        Host.Run(0.5f);
        return practice;
    }

    internal static void RunTo(float seconds)
    {
        // The 1200-frame cap ends the loop if the clip never reaches the time; RunTo then returns
        // quietly and the caller's asserts decide.
        for (int i = 0; i < 1200 && MusicManage.bgm.time < seconds; i++)
        {
            Host.Frame();
        }
    }

    // Y (E14 pad 9) hits the kick at 1.5 s. The score divides by the song's 32 notes, not by zero;
    // a score of 3 of 100 earns no star.
    [Fact]
    public void PlayCountsDownFollowsTheSongAndShowsTheResult()
    {
        Open("RockBeat");
        Scene.Click("practicePanel/btnPlay");
        // Play starts the countdown at once, so 3 shows after the single frame that the click
        // runs.
        Assert.Equal("3", Scene.Text("CountBackwards(Clone)/textNum"));
        Host.Run(2.9f);
        // At 2.9 s the countdown has not finished, so the song has not started yet.
        Assert.False(MusicManage.bgm.isPlaying);
        RunTo(1.5f);
        Host.Press(KeyCode.Y);
        Host.Run(5);
        Assert.Equal(32, StaticData.MusicJSONMidiCount);
        Assert.Equal("RockBeat", Scene.Text("resultPanel/textname"));
        // One hit out of 32 notes is about 3.1 %, shown as 3; the other 31 notes count as wrong,
        // and the combo is 1.
        Assert.Equal("3", Scene.Text("resultPanel/textScore"));
        Assert.Equal("31", Scene.Text("resultPanel/textWrong"));
        Assert.Equal("1", Scene.Text("resultPanel/textCombo"));
        Assert.True(Scene.Find("resultPanel/Stars/Star(Clone)/Child1").activeSelf);
        Assert.NotNull(Host.Find("resultPanel/Cup0"));
        Assert.Empty(Scene.Errors);
    }

    // Song 1: 1 s bars from 0.5 s; song 2 (BeatConfig): 1 s, 1 s, then 1.5 s bars; two bars a page.
    [Theory]
    [InlineData("RockBeat", 590)]
    [InlineData("TempoChange", 447)]
    public void LineFollowsTheBeatsAndTurnsPages(string song, float xOnPage2)
    {
        PracticeMode practice = Open(song);
        Scene.Click("practicePanel/btnPlay");
        RunTo(1);
        // RockBeat is halfway through its first bar (0.5 s to 1.5 s) at 1 s, and y -250 is the
        // first page's row.
        Assert.InRange(practice.Line.anchoredPosition.x, 580, 605);
        Assert.Equal(-250, practice.Line.anchoredPosition.y);
        RunTo(3);
        // At 3 s RockBeat is halfway through the bar that opens page two (2.5 s to 3.5 s), so its
        // x again sits near 590 while y moves to -750.
        Assert.InRange(practice.Line.anchoredPosition.x, xOnPage2 - 10, xOnPage2 + 15);
        Assert.Equal(-750, practice.Line.anchoredPosition.y);
        Assert.Null(Host.Find("resultPanel"));
        // Three more seconds run past the song's end, which opens the result panel.
        Host.Run(3);
        Assert.NotNull(Host.Find("resultPanel"));
    }

    [Fact]
    public void MetronomeClicksWhenOn()
    {
        Open("RockBeat");
        // The second AudioSource on MusicManage plays the metronome clicks, and its clip stays
        // null while the metronome is off.
        AudioSource click = MusicManage.Single.GetComponents<AudioSource>()[1];
        Scene.Click("practicePanel/btnPlay");
        RunTo(1);
        Assert.Null(click.clip);
        Scene.Click("togMetron");
        Host.Run(0.5f);
        Assert.Equal("Sound/Metronome1", click.clip.name);
    }

    // B ends its bar at 1.5 s and the song jumps back to A (0.6 s); repeat keeps looping, else A/B clear.
    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void PointsAAndBLoop(bool repeat)
    {
        PracticeMode practice = Open("RockBeat");
        if (repeat)
        {
            // The repeat toggle has to be set before play starts.
            Scene.Click("togPool");
        }
        Scene.Click("practicePanel/btnPlay");
        RunTo(1);
        Scene.Click("togPointA");
        RunTo(1.2f);
        Scene.Click("togPointB");
        Host.Run(1);
        // One second after B is set, the time lies between A and the end of B's bar, which shows
        // the jump back has happened.
        Assert.InRange(MusicManage.bgm.time, 0.6f, 1.5f);
        Host.Run(1);
        // With repeat on, the time is still before 1.5 s and A stays on; with it off, play has
        // passed 1.5 s and A is cleared.
        Assert.Equal(repeat, MusicManage.bgm.time < 1.5f);
        Assert.Equal(repeat, practice.togPointA.isOn);
    }

    [Fact]
    public void SpeedButtonsSetNoteAndPlaybackSpeeds()
    {
        Open("RockBeat");
        // Four presses show x4 and four presses back show x1, so each press moves the note speed
        // by one step.
        for (int i = 0; i < 4; i++)
        {
            Scene.Click("btnSpeedAdd");
        }
        Assert.Equal("x4", Scene.Text("labspeed"));
        for (int i = 0; i < 4; i++)
        {
            Scene.Click("btnSpeedMinus");
        }
        Assert.Equal("x1", Scene.Text("labspeed"));
        // btn3 sets x3 directly, without stepping.
        Scene.Click("btn3");
        Assert.Equal("x3", Scene.Text("labspeed"));
        for (int i = 0; i < 5; i++)
        {
            Scene.Click("btnPlayMinus");
        }
        // Five presses end at 85 % and one press back gives 90 %, so a play-speed step is 5 points
        // and the pitch equals the percentage over 100.
        Assert.Equal("85%", Scene.Text("labPlaySpeed"));
        Assert.Equal(0.85f, MusicManage.bgm.pitch, 3);
        Scene.Click("btnPlayAdd");
        Assert.Equal("90%", Scene.Text("labPlaySpeed"));
        // The expected values are pitch 0.7 after btn50 and a label of 100 % after btn200, not 50
        // % and 200 %.
        Scene.Click("btn50");
        Assert.Equal(0.7f, MusicManage.bgm.pitch, 3);
        Scene.Click("btn200");
        Assert.Equal("100%", Scene.Text("labPlaySpeed"));
    }

    [Fact]
    public void MuteTogglesSilenceSongAndDrums()
    {
        PracticeMode practice = Open("RockBeat");
        // togmusic flips the song's mute each click.
        Scene.Click("togmusic");
        Assert.True(MusicManage.bgm.mute);
        Scene.Click("togmusic");
        Assert.False(MusicManage.bgm.mute);
        Scene.Click("togBgm");
        // togBgm turns the drum sound on in both the practice panel and the note panel.
        Assert.True(practice.drum.IsOpen && UIManage.Single.MusicGame.notePanel.isDurm);
        // btnAVolume mutes the song and closes the drum at the same time.
        Scene.Click("btnAVolume");
        Assert.True(MusicManage.bgm.mute);
        Assert.False(practice.drum.IsOpen);
    }

    [Fact]
    public void StopShowsTheResultWithNoCupOrStar()
    {
        Open("RockBeat");
        Scene.Click("practicePanel/btnPlay");
        RunTo(1);
        // Stop partway through still opens the result with the song's name, and the music stops.
        Scene.Click("btnStop");
        Assert.Equal("RockBeat", Scene.Text("resultPanel/textname"));
        Assert.NotNull(Host.Find("resultPanel/Cup0"));
        Assert.NotNull(Host.Find("resultPanel/Stars/Star(Clone)/Child1"));
        Assert.False(MusicManage.bgm.isPlaying);
    }

    // Cups: 1 from 90, 2 from 80, 3 from 60, else 0; a song not played to its end gets 0.
    [Theory]
    [InlineData(90, true, 1)]
    [InlineData(89, true, 2)]
    [InlineData(80, true, 2)]
    [InlineData(79, true, 3)]
    [InlineData(60, true, 3)]
    [InlineData(59, true, 0)]
    [InlineData(100, false, 0)]
    public void CupFollowsTheScore(int hits, bool playedToEnd, int cup)
    {
        Scene.Boot();
        // The game object is activated and the counts are set by hand, so ShowResult reads them
        // without a song being played.
        UIManage.Single.MusicGame.gameObject.SetActive(true);
        StaticData.MusicJSONMidiCount = 100;
        StaticData.MusicIsPlayToOver = playedToEnd;
        // With 100 notes, Result[2] becomes the score itself. For example, 89 hits score 89, which
        // is below 90 and at least 80, so cup 2 lights.
        UIManage.Single.MusicGame.Result[2] = hits;
        UIManage.Single.PracticePanel.ShowResult(new MusicVO { name = "x" }, 0, 0, 0, false);
        PracticeResult result = UIManage.Single.PracticePanel.resultPanel;
        Assert.Equal(hits.ToString(), result.textScore.text);
        for (int i = 0; i < 4; i++)
        {
            // Of the four cups, only the one at index `cup` is active.
            Assert.Equal(i == cup, result.Cup[i].activeSelf);
        }
    }

    [Theory]
    [InlineData(0, 0, 10, 1f)]
    [InlineData(0, 5, 5, 0.7f)]
    [InlineData(4, 0, 6, 0.6f)]
    [InlineData(0, 0, 9, 0f)]
    public void GameScoreAndStarsCountNotesNotYetPlayedAsZero(int miss, int great, int perfect, float score)
    {
        Scene.Boot();
        MusicGameManage game = UIManage.Single.MusicGame;
        game.gameObject.SetActive(true);
        // Scores are counted against 10 notes. From the first two rows a perfect is worth 1 and a
        // great 0.4: 5 greats and 5 perfects give 5 + 2 = 7 of 10, which is 0.7.
        StaticData.noteNum = 10;
        int[] result = { miss, great, perfect, 0 };
        // In the last row the counts add up to 9 of the 10 notes, and the expected score is 0
        // rather than 0.9.
        Assert.Equal(score, game.result.GetScore(result), 3);
        game.result.ShowResult(new MusicVO { name = "x" }, result, true);
        // The first star lights only above 0.6, so the row scoring exactly 0.6 leaves it off.
        Assert.Equal(score > 0.6f, game.result.Stars.transform.GetChild(0).GetChild(0).gameObject.activeSelf);
        Transform digits = game.result.numberPanel;
        string grade = "";
        for (int i = 0; i < digits.childCount; i++)
        {
            // Each digit's value is the index of its active colour object. Joined together they
            // give the grade, for example 70 for 0.7 and 100 for 1.
            grade += System.Array.FindIndex(digits.GetChild(i).GetComponent<imageNumber>().colorNumber, d => d.activeSelf);
        }
        Assert.Equal(((int)(score * 100)).ToString(), grade);
        Assert.Equal(score > 0.6f, digits.GetChild(0).GetComponent<imageNumber>().colorParent.activeSelf);
    }
}
