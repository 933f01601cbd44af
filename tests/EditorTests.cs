/*
 * Tests that drive the editor scene from Program.BuildEditor as a user would. They click buttons,
 * drag panels, hold buttons down and run frames through the Scene and Host helpers. They then
 * check labels, component state, Scene.Log and Scene.Errors. Each test starts with Scene.Reset,
 * BuildEditor and one Host.Frame before any input. Imports go through a real Windows Forms file
 * dialog, which Choose answers from a timer.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using WF = System.Windows.Forms;

public class EditorTests
{
    // Answers the file dialog that the click opens: the name on the first tick, Open on the second.
    static void Choose(string button, string path)
    {
        // Stays null until a tick has filled in the dialog, so the next tick presses Open instead
        // of searching again.
        WF.Button open = null;
        var timer = new WF.Timer { Interval = 200 };
        // A Windows Forms timer ticks only while a message loop is pumping, such as the loop of a
        // modal dialog opened by the click below.
        timer.Tick += (s, e) =>
        {
            if (open != null)
            {
                timer.Stop();
                open.PerformClick();
                return;
            }
            if (WF.Application.OpenForms.Count == 0)
                return;
            // The newest open form is taken as the dialog, and its controls are listed
            // depth-first, parents before children.
            var all = All(WF.Application.OpenForms[WF.Application.OpenForms.Count - 1]).ToList();
            all.Last(c => c.GetType() == typeof(WF.ComboBox)).Text = path;
            // The "&" is removed because it marks a keyboard mnemonic in a button's text, as in
            // "&Open".
            open = all.OfType<WF.Button>().First(b => b.Text.Replace("&", "") == "Open");
        };
        timer.Start();
        Scene.Click(button);
        Host.Frame();
    }

    /// <summary>
    /// Recursively lists every nested control under c, each parent ahead of its own children.
    /// </summary>
    static IEnumerable<WF.Control> All(WF.Control c)
    {
        return c.Controls.Cast<WF.Control>().SelectMany(x => new[] { x }.Concat(All(x)));
    }

    // Play makes Update move the slider and time label, Stop leaves them. The MIDI import logs its 3 note-ons.
    // Play before any audio is imported leaves Update quiet.
    [Fact]
    public void ImportsThroughTheDialogThenPlaysStopsAndSeeks()
    {
        Scene.Reset();
        ScoreEdit edit = Program.BuildEditor();
        Host.Frame();
        Scene.Click("btnPlay");
        string songs = Path.Combine(Scene.Root, "stubs", "GameServer", "data", "songs");
        Choose("btnMusicImprot", Path.Combine(songs, "1.wav"));
        Choose("btnPhotoImprot", Path.Combine(songs, "1.png"));
        Directory.CreateDirectory(Scene.Persistent);
        string midi = Path.Combine(Scene.Persistent, "a.midi");
        // Writes three note events, which is where the "3" asserted in the log comes from.
        LibraryCodeTests.WriteMidi(midi, new[] { new[] { 0, 500000 } },
            new[] { new[] { 1, 0, 36, 100 }, new[] { 1, 480, 38, 100 }, new[] { 2, 240, 42, 100 } });
        Choose("btnMidiImprot", midi);
        Assert.Equal("3", Scene.Log.Last());
        Assert.Equal(6.5f, edit.GetComponent<AudioSource>().clip.length, 3);
        var image = Scene.Find("imgScore").GetComponent<RawImage>();
        Assert.Equal(1920, image.texture.width);
        Assert.Equal(new Vector2(1920, 1080), image.rectTransform.sizeDelta);
        Assert.Contains(Scene.Log, l => l == "file://" + midi);
        var slider = Scene.Find("sdMusictime").GetComponent<Slider>();
        Scene.Click("btnPlay");
        Host.Run(1);
        Assert.Equal("1.02", Scene.Text("labMusicTime"));
        // The slider holds playback time over clip length, about 1.0167 / 6.5 ≈ 0.156 here.
        Assert.Equal(1.0167f / 6.5f, slider.value, 3);
        Scene.Click("btnStop");
        Host.Run(1);
        Assert.Equal("1.02", Scene.Text("labMusicTime"));
        // Setting the slider while stopped moves the playback point to half of the 6.5 s clip, and
        // Play starts from there.
        slider.value = 0.5f;
        Scene.Click("btnPlay");
        Assert.Equal("3.27", Scene.Text("labMusicTime"));
        Assert.Empty(Scene.Errors);
    }

    static void Hold(string button, float seconds)
    {
        // The listener's handlers are called directly with null event data, so whatever the button
        // does while held runs for the given seconds of frames.
        var listener = EventTriggerListener.Get(Scene.Find(button));
        listener.OnPointerDown(null);
        Host.Run(seconds);
        listener.OnPointerUp(null);
    }

    [Fact]
    public void LaysOutLinesAndSavesTheLayout()
    {
        Scene.Reset();
        Program.BuildEditor();
        Host.Frame();
        // This 50-unit upward drag is what appears as posy "-50" for the first row in the saved
        // JSON.
        Host.Drag(Scene.Find("setPanel"), 0, -50);
        Scene.Click("Pos/btnOK");
        Scene.Click("btnAdd");
        Scene.Click("btnAdd");
        Scene.Click("btnAdd");
        Scene.Click("btnMinus");
        Scene.Click("btnAdd");
        Hold("btnright", 0.45f);
        Host.Drag(Scene.Find("setPanel"), 20, 0);
        Scene.Click("Pos/btnOK");
        Assert.Equal(-270, ((RectTransform)Scene.Find("Pos").transform).anchoredPosition.y);
        Scene.Click("Pos/btnOK");
        Scene.Click("btnAdd");
        Scene.Click("btnAdd");
        Scene.Click("btnMinus");
        Scene.Click("btnAdd");
        Scene.Click("Pos/btnOK");
        Scene.Click("btnSave");
        // Each row is saved with its posy and a posx string, with "|" inside a line's values and
        // "," between lines.
        Assert.Contains("{\"config\":[{\"posy\":\"-50\",\"posx\":\"10|20,20|55\"},{\"posy\":\"-270\",\"posx\":\"10|20\"}]}", Scene.Log);
        Assert.Empty(Scene.Errors);
    }

    // Break reopens the last row, so saving after it is done again gives that row once; a second Break
    // goes back to placing the row, whose lines then follow a vertical drag of the panel.
    [Fact]
    public void StepsBackIntoTheLastRow()
    {
        Scene.Reset();
        Program.BuildEditor();
        Host.Frame();
        Scene.Click("Pos/btnOK");
        Scene.Click("btnAdd");
        Scene.Click("btnAdd");
        Scene.Click("Pos/btnOK");
        Scene.Click("btnBreak");
        Assert.Equal(0, ((RectTransform)Scene.Find("Pos").transform).anchoredPosition.y);
        Scene.Click("btnBreak");
        Host.Drag(Scene.Find("setPanel"), 0, -30);
        Assert.Equal(new[] { -30f, -30f }, Host.ActiveObjects().Where(g => g.name == "lineX(Clone)")
            .Select(g => ((RectTransform)g.transform).anchoredPosition.y));
        Scene.Click("Pos/btnOK");
        Hold("btnleft", 0.25f);
        Scene.Click("Pos/btnOK");
        Scene.Click("btnSave");
        Assert.Contains("{\"config\":[{\"posy\":\"-30\",\"posx\":\"10|17\"}]}", Scene.Log);
        Assert.Empty(Scene.Errors);
    }
}
