// The metronome and the number keypad: clamps, tick interval, accents, save and restore.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class MetronomeTests
{
    /// <summary>
    /// Boots and opens the metronome from Home, returning its panel.
    /// </summary>
    static Metronome Open()
    {
        Scene.Boot();
        Scene.Click("btnMetronome");
        return UIManage.Single.metronomePanel;
    }

    /// <summary>
    /// The MeterCell of each ChartPlane child, in order; their number follows the top number of the
    /// meter.
    /// </summary>
    static MeterCell[] Cells(Metronome m)
    {
        Transform plane = m.ChartPlane.transform;
        return Enumerable.Range(0, plane.childCount).Select(i => plane.GetChild(i).GetComponent<MeterCell>()).ToArray();
    }

    [Fact]
    public void Metronome_EditsThenBackSavesAndTheNextVisitRestores()
    {
        Metronome m = Open();
        Assert.Equal("4/4", Scene.Text("textMeter"));
        // btnNotePlus raises the top number and btnMeterPlus doubles the bottom one: 4/4 becomes
        // 5/8.
        Scene.Click("btnNotePlus");
        Scene.Click("btnMeterPlus");
        Assert.Equal("5/8", Scene.Text("textMeter"));
        // One click moves a cell from its starting state 2 to 1, as the saved meter below shows.
        Host.Click(Cells(m)[0].gameObject);
        Assert.Equal(1, Cells(m)[0].nowState);
        // btnSpeedMinus raises the tempo by one, to 101.
        Scene.Click("btnSpeedMinus");
        Assert.Equal("101", Scene.Text("speedtext"));
        // The knob as the start builds it: a drag down from its centre speeds up, a drag right slows it again.
        Host.Drag(m.btnRotation.gameObject, 0, -100);
        int turned = int.Parse(Scene.Text("speedtext"));
        Assert.True(turned > 101, "knob gave " + turned);
        Host.Drag(m.btnRotation.gameObject, 200, 0);
        Assert.True(int.Parse(Scene.Text("speedtext")) < turned);

        // btnBreak returns Home and writes metronome.json with speed, note and each cell's state
        // as strings.
        Scene.Click("Metronome(Clone)/btnBreak");
        Assert.True(UIManage.Single.homePanel.gameObject.activeSelf);
        Assert.False(m.gameObject.activeSelf);
        string file = Path.Combine(Scene.Persistent, "metronome.json");
        var saved = (Dictionary<string, object>)JsonMini.Json.Deserialize(File.ReadAllText(file));
        Assert.Equal(m.Speed.ToString(), saved["speed"]);
        Assert.Equal("8", saved["note"]);
        Assert.Equal(new object[] { "1", "2", "2", "2", "2" }, (List<object>)saved["meter"]);

        // The file's speed is changed to 123, so the next visit must read the file rather than
        // keep the value in memory.
        saved["speed"] = "123";
        File.WriteAllText(file, JsonMini.Json.Serialize(saved));
        Scene.Click("btnMetronome");
        Host.Frame();
        Assert.Equal("123", Scene.Text("speedtext"));
        Assert.Equal("5/8", Scene.Text("textMeter"));
        Assert.Equal(new[] { 1, 2, 2, 2, 2 }, Cells(m).Select(c => c.nowState));
        // Restoring the saved settings shows no hint.
        Assert.False(UIManage.Single.hintPanel.gameObject.activeSelf);

        Host.Press(KeyCode.Escape);
        Host.Run(0.1f);
        Assert.True(UIManage.Single.homePanel.gameObject.activeSelf);
        Assert.False(m.gameObject.activeSelf);
        Assert.Empty(Scene.Errors);
    }

    [Fact]
    public void Metronome_ClampsTempoNoteValueAndCells()
    {
        Metronome m = Open();
        // Two slow-downs from 11 stop at the floor of 10, and two speed-ups from 499 stop at 500.
        m.Speed = 11;
        Scene.Click("btnSpeedPlus"); // wired to SlowDown; the knob halves its angle
        Scene.Click("btnSpeedPlus");
        Assert.Equal("10", Scene.Text("speedtext"));
        m.Speed = 499;
        Scene.Click("btnSpeedMinus");
        Scene.Click("btnSpeedMinus");
        Assert.Equal("500", Scene.Text("speedtext"));
        m.Speed = 495;
        // The knob keeps the same range: +20 from 495 gives 500 and -20 from 15 gives 10, while
        // turns of 400 and 0.5 both leave 100 as it is.
        m.btnRotation.OnChangeButton(20);
        Assert.Equal(500, m.Speed);
        m.Speed = 15;
        m.btnRotation.OnChangeButton(-20);
        Assert.Equal(10, m.Speed);
        m.Speed = 100;
        m.btnRotation.OnChangeButton(400);
        m.btnRotation.OnChangeButton(0.5f);
        Assert.Equal(100, m.Speed);

        // Three presses double 4 to 32; the fourth finds the cap.
        for (int i = 0; i < 4; i++)
        {
            Scene.Click("btnMeterPlus");
        }
        Assert.Equal("4/32", Scene.Text("textMeter"));
        // Six presses halve 32 down to 1 and stop there.
        for (int i = 0; i < 6; i++)
        {
            Scene.Click("btnMeterMins");
        }
        Assert.Equal("4/1", Scene.Text("textMeter"));
        // 13 presses from 4 stop at 16; 16 presses back stop at 1, leaving one cell.
        for (int i = 0; i < 13; i++)
        {
            Scene.Click("btnNotePlus");
        }
        Assert.Equal("16/1", Scene.Text("textMeter"));
        for (int i = 0; i < 16; i++)
        {
            Scene.Click("btnNoteMinus");
        }
        Assert.Equal("1/1", Scene.Text("textMeter"));
        Assert.Single(Cells(m));
    }

    [Fact]
    public void Metronome_PlayTicksEvery60OverTempoOverNoteTimes4WithTheAccents()
    {
        Metronome m = Open();
        m.Speed = 120;
        Scene.Click("btnMeterPlus"); // 60 / 120 / 8 * 4 = 0.25 s; accents 2, 1, 0 (silent), 2
        MeterCell[] cells = Cells(m);
        // Cell 1 goes to state 1 and cell 2, clicked twice, to 0, the silent state.
        Host.Click(cells[1].gameObject);
        Host.Click(cells[2].gameObject);
        Host.Click(cells[2].gameObject);
        // The second AudioSource on MusicManage plays the ticks; its clip name shows which sound
        // each tick used.
        AudioSource click = MusicManage.Single.GetComponents<AudioSource>()[1];
        Scene.Click("btnPlay");
        var ticks = new List<(float time, int cell, string clip)>();
        int last = -1;
        // Each frame logs the lit cell with a state above 0 when it differs from the last frame's,
        // with the time and clip.
        for (int f = 0; f < 120; f++)
        {
            Host.Frame();
            int lit = System.Array.FindIndex(cells, c => c.nowState > 0 && c.PlayPlane.activeSelf);
            if (lit >= 0 && lit != last)
            {
                ticks.Add((Time.realtimeSinceStartup, lit, click.clip.name));
            }
            last = lit;
        }
        // Silent cell 2 never lights, so the order is 0, 1, 3 and the gap from 1 to 3 is two
        // ticks, 0.5 s; cells at state 2 use Metronome1 and the cell at 1 Metronome0.
        Assert.Equal(new[] { 0, 1, 3, 0, 1, 3 }, ticks.Take(6).Select(t => t.cell));
        Assert.Equal(new[] { "Sound/Metronome1", "Sound/Metronome0", "Sound/Metronome1" }, ticks.Take(3).Select(t => t.clip));
        float[] gaps = { 0.25f, 0.5f, 0.25f, 0.25f };
        for (int i = 0; i < gaps.Length; i++)
        {
            Assert.InRange(ticks[i + 1].time - ticks[i].time, gaps[i] - 0.02f, gaps[i] + 0.02f);
        }
        // The second btnPlay stops the ticking; a second later no cell is lit.
        Scene.Click("btnPlay");
        Host.Run(1);
        Assert.DoesNotContain(cells, c => c.nowState > 0 && c.PlayPlane.activeSelf);
    }

    [Fact]
    public void Keypad_TypesClearsSetsAndGoesBack()
    {
        Open();
        // btnSpeedtext opens the keypad; after btnClear shows 0, digits replace it, so 4 and 5
        // give 45.
        Scene.Click("btnSpeedtext");
        Scene.Click("btnClear");
        Assert.Equal("0", Scene.Text("speedtext"));
        Scene.Click("btnNums4");
        Scene.Click("btnNums5");
        Assert.Equal("45", Scene.Text("speedtext"));
        // btnSet closes the keypad and keeps the number; btnBreak below closes it and drops the 9
        // typed.
        Scene.Click("btnSet");
        Assert.Null(Host.Find("ButtonInputNumber"));
        Assert.Equal("45", Scene.Text("speedtext"));
        Scene.Click("btnSpeedtext");
        Scene.Click("btnClear");
        Scene.Click("btnNums9");
        Scene.Click("ButtonInputNumber/btnBreak");
        Assert.Null(Host.Find("ButtonInputNumber"));
        Assert.Equal("45", Scene.Text("speedtext"));
    }

    /// <summary>
    /// 600 is set as 500, and a lone 5 as 10.
    /// </summary>
    [Theory]
    [InlineData(new[] { 6, 0, 0 }, "500")]
    [InlineData(new[] { 5 }, "10")]
    public void Keypad_CapsAt500AndSetsAtLeast10(int[] digits, string tempo)
    {
        Open();
        Scene.Click("btnSpeedtext");
        Scene.Click("btnClear");
        foreach (int d in digits)
        {
            Scene.Click("btnNums" + d);
        }
        Scene.Click("btnSet");
        Assert.Equal(tempo, Scene.Text("speedtext"));
    }
}
