/*
 * Plays game mode end to end on the RockBeat song, then checks the judging pieces one at a time.
 * The song tests open the practice screen through PracticeTests, switch with btnChangeMode and
 * step the clock with PracticeTests.RunTo, then press keys, pads or MIDI messages at note times.
 * The bare tests use Judge to get a NotePanel in play state with no song loaded. They add notes by
 * lane, move them with RefreshNote and press with OnButtonClick. Then they read
 * MusicGameManage.Result, where index 2 counts the closest hits, 1 the less close ones and 0 the
 * misses.
 */
using System.Globalization;
using UnityEngine;
using Xunit;

public class GameTests
{
    // K at 1.3 s is early and scores nothing; K hits the kick note that reaches the line at 1.5 s; the other 31
    // notes are missed.
    [Fact]
    public void GameModeCountsDownDropsNotesJudgesHitsAndShowsTheResult()
    {
        PracticeTests.Open("RockBeat");
        NotePanel lanes = UIManage.Single.MusicGame.notePanel;
        MusicGameManage game = UIManage.Single.MusicGame;
        Scene.Click("btnChangeMode");
        // The countdown prefab shows 3 straight after the switch, before any time passes.
        Assert.Equal("3", Scene.Text("CountBackwards(Clone)/textNum"));
        PracticeTests.RunTo(1.2f);
        // The last child of NoteParent is the newest note spawned; one more frame must move it
        // down by at least 0.1 while it stays at or above 0.
        Transform note = lanes.NoteParent.GetChild(lanes.NoteParent.childCount - 1);
        float y = note.localPosition.y;
        Host.Frame();
        Assert.InRange(note.localPosition.y, 0, y - 0.1f);
        PracticeTests.RunTo(1.3f);
        Host.Press(KeyCode.K);
        Host.Frame();
        // Neither hit counter may rise from the early press.
        Assert.Equal(0, game.Result[1] + game.Result[2]);
        PracticeTests.RunTo(1.5f);
        Host.Press(KeyCode.K);
        Host.Frame();
        Host.Frame();
        Assert.Equal(1, game.Result[2]);
        Assert.Equal(1, game.combo.Number);
        // Notes before 1.5 s, the first at 0.5 s, have already passed the line unpressed, so
        // misses are above zero, and each costs 5 HP from 100.
        Assert.True(game.Result[0] > 0);
        Assert.Equal(100 - 5 * game.Result[0], game.HpBar.value);
        // Five more seconds carry the song past its end so the result panel fills in: 31 wrong of
        // the 32 notes.
        Host.Run(5);
        Assert.Equal("RockBeat", Scene.Text("BaseCanvasGame/result/textname"));
        Assert.Equal("31", Scene.Text("BaseCanvasGame/result/textWrong"));
        Assert.Equal("3", Scene.Text("BaseCanvasGame/result/textScore"));
        Assert.Empty(Scene.Errors);
    }

    // Under a culture with a decimal comma the song's times are read as written: K still hits the kick at 1.5 s.
    [Fact]
    public void SongTimesReadTheSameUnderACommaCulture()
    {
        CultureInfo culture = CultureInfo.CurrentCulture;
        // de-DE writes decimals with a comma, so times parsed under the current culture would be
        // read differently; the finally puts the old culture back for the other tests.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            PracticeTests.Open("RockBeat");
            Scene.Click("btnChangeMode");
            PracticeTests.RunTo(1.5f);
            Host.Press(KeyCode.K);
            Host.Frame();
            Assert.Equal(1, UIManage.Single.MusicGame.Result[2]);
        }
        finally
        {
            CultureInfo.CurrentCulture = culture;
        }
    }

    /// <summary>
    /// BtnBack mid-song stops the music and shows the result; BtnResult removes it, and 3.1 s later
    /// the song plays again in play state; a second back and BtnClose return to the practice
    /// screen.
    /// </summary>
    [Fact]
    public void BackShowsTheResultRetryRestartsCloseReturnsToPractice()
    {
        PracticeTests.Open("RockBeat");
        MusicGameManage game = UIManage.Single.MusicGame;
        Scene.Click("btnChangeMode");
        PracticeTests.RunTo(1);
        Scene.Click("BtnBack");
        Assert.Equal("RockBeat", Scene.Text("BaseCanvasGame/result/textname"));
        Assert.False(MusicManage.bgm.isPlaying);
        Scene.Click("BaseCanvasGame/result/BtnResult");
        Assert.Null(Host.Find("BaseCanvasGame/result"));
        Host.Run(3.1f);
        Assert.True(MusicManage.bgm.isPlaying);
        Assert.Equal(MusicState.play, game.nowState);
        Scene.Click("BtnBack");
        Scene.Click("BaseCanvasGame/result/BtnClose");
        Assert.Null(Host.Find("BaseCanvasGame/result"));
        Assert.NotNull(Host.Find("practicePanel/btnPlay"));
        // Leaving game mode sets the kit type to E14, the type whose pads the auto-play test
        // lights, while Judge below uses E10.
        Assert.Equal(EMidiType.E14, MidiInputNum.type);
    }

    // In game mode key F is the snare lane (3), pad 7 and the kit's kick note (36) the kick lane (7).
    [Fact]
    public void PadsKeysAndMidiNotesOfTheKitReachTheJudging()
    {
        PracticeTests.Open("RockBeat");
        // Key config 0, 0 gives the layout under which F is the snare lane.
        MidiInputNum.nowMidiConfig = MidiInputNum.GetKeyConfig(0, 0);
        MusicGameManage game = UIManage.Single.MusicGame;
        Scene.Click("btnChangeMode");
        PracticeTests.RunTo(1.75f);
        Host.Press(KeyCode.F);
        Host.Frame();
        Host.Frame();
        PracticeTests.RunTo(2);
        // Pad 7 is clicked as an on-screen button of the note panel, and the count is read at
        // once, with no frame in between.
        Host.Click(Scene.Find("BaseCanvasGame/notePanel/btnBottom7"));
        Assert.Equal(2, game.Result[2]);
        PracticeTests.RunTo(2.5f);
        // 144 is the MIDI note-on status for channel 1, so this is note 36 at velocity 100 as a
        // pipe-separated string; it is judged with no frame in between.
        AndroidApp.single.OnMidiMessage("144|36|100");
        Assert.Equal(3, game.Result[2]);
    }

    // The first notes (crash and kick, at 0.5 s) light E14 pads 2 and 9.
    [Fact]
    public void AutoPlayLightsThePadsOfTheNotesAtTheLine()
    {
        PracticeMode practice = PracticeTests.Open("RockBeat");
        Scene.Click("togMute");
        Scene.Click("practicePanel/btnPlay");
        PracticeTests.RunTo(0.45f);
        // At 0.45 s, 0.05 s before those notes reach the line, both pads are already lit while pad
        // 5 stays dark.
        Assert.True(practice.drum.btnBottom[2].bg.activeSelf && practice.drum.btnBottom[9].bg.activeSelf);
        Assert.False(practice.drum.btnBottom[5].bg.activeSelf);
    }

    /// <summary>
    /// Boots a scene and forces the game panel into play state with no song, so tests add notes by
    /// hand; with type E10 the index given to OnButtonClick is the lane, as the lane-3 tests show.
    /// </summary>
    static NotePanel Judge()
    {
        Scene.Boot();
        UIManage.Single.MusicGame.gameObject.SetActive(true);
        UIManage.Single.MusicGame.nowState = MusicState.play;
        MidiInputNum.type = EMidiType.E10;
        return UIManage.Single.MusicGame.notePanel;
    }

    // A note falls 20 units a second from 60 and reaches the line at 3 s.
    [Theory]
    [InlineData(0.5f, 2)]
    [InlineData(-0.5f, 2)]
    [InlineData(1.5f, 1)]
    [InlineData(-1.5f, 1)]
    public void HitsNearTheLineArePerfectOrGreat(float above, int judged)
    {
        NotePanel lanes = Judge();
        lanes.AddNote(3, 0);
        // For above = 0.5 the time is (60 - 0.5) / 20 = 2.975 s, leaving the note 0.5 units over
        // the line; negative values put it under the line.
        lanes.RefreshNote((60 - above) / 20);
        lanes.OnButtonClick(3, false);
        Assert.Equal(1, UIManage.Single.MusicGame.Result[judged]);
        // Exactly one of the two hit counters rises, so no press counts twice.
        Assert.Equal(1, UIManage.Single.MusicGame.Result[1] + UIManage.Single.MusicGame.Result[2]);
    }

    [Fact]
    public void AnEarlyHitKeepsTheNoteAndANoteBelowTheLineIsAMiss()
    {
        NotePanel lanes = Judge();
        MusicGameManage game = UIManage.Single.MusicGame;
        lanes.AddNote(3, 0);
        // At 2.5 s the note is still 10 units up; the press changes none of the four counters and
        // leaves the note for the press at 3 s.
        lanes.RefreshNote(2.5f);
        lanes.OnButtonClick(3, false);
        Assert.Equal(new[] { 0, 0, 0, 0 }, game.Result);
        lanes.RefreshNote(3);
        lanes.OnButtonClick(3, false);
        Assert.Equal(1, game.Result[2]);
        lanes.AddNote(3, 0);
        // At 3.1 s a fresh note is 2 units below the line and not yet a miss; at 3.2 s it is 4
        // units below and counts as one.
        lanes.RefreshNote(3.1f);
        Assert.Equal(0, game.Result[0]);
        lanes.RefreshNote(3.2f);
        Assert.Equal(1, game.Result[0]);
    }

    // A hit note logged for replay comes back on its own lane, not lane 0.
    [Fact]
    public void ReplayAfterALoopBringsHitNotesBackOnTheirLanes()
    {
        NotePanel lanes = Judge();
        MusicGameManage game = UIManage.Single.MusicGame;
        lanes.AddNote(3, 0);
        lanes.RefreshNote(3);
        lanes.OnButtonClick(3, false);
        // After ResetNote(0) and the same 3 s position, a press on lane 0 adds nothing, while lane
        // 3 scores its note again.
        lanes.ResetNote(0);
        lanes.RefreshNote(3);
        lanes.OnButtonClick(0, false);
        Assert.Equal(1, game.Result[2]);
        lanes.OnButtonClick(3, false);
        Assert.Equal(2, game.Result[2]);
    }

    // In A-B practice, a hit on a lane with no replayed note waiting takes the lane's note, once.
    [Fact]
    public void ALoopHitWithNoReplayWaitingTakesTheLaneNote()
    {
        NotePanel lanes = Judge();
        lanes.AddNote(3, 0);
        // The second press on lane 3 finds the note already taken and scores nothing.
        lanes.ResetNote(10);
        UIManage.Single.PracticePanel.practicePanel.A2B = true;
        lanes.RefreshNote(3);
        lanes.OnButtonClick(3, false);
        lanes.OnButtonClick(3, false);
        Assert.Equal(1, UIManage.Single.MusicGame.Result[2]);
    }

    [Theory]
    [InlineData(0, 2)]
    [InlineData(2, 0)]
    [InlineData(4, 3)]
    [InlineData(7, 5)]
    [InlineData(9, 7)]
    [InlineData(11, 9)]
    [InlineData(13, 8)]
    [InlineData(10, -1)]
    public void E14PadsMapOntoE10Lanes(int pad, int lane)
    {
        NotePanel lanes = Judge();
        MidiInputNum.type = EMidiType.E14;
        // With lane -1 every lane 0 to 9 gets a note, so pad 10 must judge nothing even though any
        // lane would do. Otherwise only the target lane has a note, so a hit proves the pad lands
        // there, e.g. pad 4 on lane 3.
        for (int i = 0; i < 10; i++)
        {
            if (lane < 0 || i == lane)
            {
                lanes.AddNote(i, 0);
            }
        }
        lanes.RefreshNote(3);
        lanes.OnButtonClick(pad, false);
        Assert.Equal(lane < 0 ? 0 : 1, UIManage.Single.MusicGame.Result[2]);
    }

    [Fact]
    public void HitsBuildTheComboAndAMissBreaksItAndCostsHpInGameModeOnly()
    {
        Scene.Boot();
        MusicGameManage game = UIManage.Single.MusicGame;
        game.gameObject.SetActive(true);
        // Before nowState is play, a hit at 2 is not counted.
        game.OnHitNote(2);
        Assert.Equal(0, game.Result[2]);
        game.nowState = MusicState.play;
        foreach (int judged in new[] { 2, 1, 0, 2 })
        {
            game.OnHitNote(judged);
        }
        // The run 2, 1, 0, 2 gives one miss, one hit at 1 and two at 2. Index 3 ends at 2, the
        // same as Maxcombo. The miss resets the combo, so it ends at 1, and costs 5 HP from 100.
        Assert.Equal(new[] { 1, 1, 2, 2 }, game.Result);
        Assert.Equal(1, game.combo.Number);
        Assert.Equal(95, game.HpBar.value);
        Assert.Equal(new[] { 3, 1, 2 }, new[] { StaticData.correct, StaticData.miss, StaticData.Maxcombo });
        // With nowState set to the raw value 1 and the practice panel started, a miss still counts
        // in Result[0] but HP stays at 95.
        game.nowState = 1;
        UIManage.Single.PracticePanel.practicePanel.isStart = true;
        game.OnHitNote(0);
        Assert.Equal(2, game.Result[0]);
        Assert.Equal(95, game.HpBar.value);
    }
}
