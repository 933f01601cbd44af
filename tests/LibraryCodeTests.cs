/*
 * Runs the bundled library code directly: MIDI loading and timing through Sequencer, SequencePlay
 * and ParseMidBehaviour, JsonMini and JsonFx parsing, GlobalTool's note-to-lane table and file
 * calls, and TimeSpanLogger. WriteMidi builds the test MIDI files with NAudio. Ears is a listener
 * that records each note it is handed, so the tests can compare note numbers, the times the player
 * gives and the music clock at delivery.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using JsonMini;
using MidiFakeSequencer;
using MidiFakeSequencer.Player;
using NAudio.Midi;
using UnityEngine;
using Xunit;

public class LibraryCodeTests
{
    /// <summary>
    /// Records each OnNote as {note, time given, Clock() at the call}; Lead is returned as
    /// secondsBeforeNote so a listener can ask for notes early, and Clock defaults to 0.
    /// </summary>
    class Ears : ITrackListener
    {
        public float Lead;
        public Func<float> Clock = () => 0;
        public readonly List<float[]> Heard = new List<float[]>();
        public string trackName { get { return ""; } }
        public float secondsBeforeNote { get { return Lead; } }
        public void OnNote(float time, int note) { Heard.Add(new[] { note, time, Clock() }); }
        public void OnUpdate(float time) { }
    }

    // A format-1 file at 480 ticks a quarter: tempos {tick, µs a quarter} on track 0, notes {track, tick, note, velocity}.
    internal static void WriteMidi(string path, int[][] tempos, int[][] notes)
    {
        var events = new MidiEventCollection(1, 480);
        // TempoEvent takes µs per quarter first and the tick second, the reverse of the row order.
        foreach (int[] t in tempos)
            events.AddEvent(new TempoEvent(t[1], t[0]), 0);
        // Note-ons go on MIDI channel 10, the General MIDI percussion channel.
        foreach (int[] n in notes)
            events.AddEvent(new NoteEvent(n[1], 10, MidiCommandCode.NoteOn, n[2], n[3]), n[0]);
        // Every track from the highest note track down to 0, the tempo-only track included, gets
        // an end-of-track marker at tick 2000 before export.
        for (int track = notes.Max(n => n[0]); track >= 0; track--)
            events.AddEvent(new MetaEvent(MetaEventType.EndTrack, 0, 2000), track);
        events.PrepareForExport();
        MidiFile.Export(path, events);
    }

    [Fact]
    public void PlaysAMidiFileWithItsBackgroundAudio()
    {
        Scene.Boot();
        string assets = Path.Combine(Scene.Persistent, "assets");
        Directory.CreateDirectory(assets);
        // STREAMING_ASSETS_PATH is pointed at the folder that holds song.mid and backing.wav,
        // which the MusicVO names relatively.
        Environment.SetEnvironmentVariable("STREAMING_ASSETS_PATH", assets);
        // Until tick 960 the MIDI default of 500000 µs a quarter holds, so ticks 480 and 960 fall
        // at 0.5 s and 1 s; after the 1000000 µs tempo, tick 1440 is one second later, at 2 s.
        WriteMidi(Path.Combine(assets, "song.mid"), new[] { new[] { 960, 1000000 } },
            new[] { new[] { 1, 480, 36, 100 }, new[] { 1, 960, 38, 100 }, new[] { 1, 1440, 42, 100 } });
        File.Copy(Path.Combine(Scene.Root, "stubs", "GameServer", "data", "songs", "1.wav"), Path.Combine(assets, "backing.wav"));
        var parse = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("ParseMid")).AddComponent<ParseMidBehaviour>();
        var ears = new Ears { Clock = () => MusicManage.bgm.time };
        parse.listener = ears;
        parse.Initialized(new MusicVO { Url = "song.mid", bg = "backing.wav" });
        Host.Frame();
        // One frame is enough for both the MIDI parse flag and the audio load flag.
        Assert.True(parse.midiPrase && parse.audioLoad);
        Assert.Equal(6.5f, MusicManage.bgm.clip.length, 3);
        parse.Play();
        MusicManage.bgm.Play();
        Host.Run(2.5f);
        Assert.Equal(new float[] { 36, 38, 42 }, ears.Heard.Select(h => h[0]));
        Assert.Equal(new[] { 0.5f, 1f, 2f }, ears.Heard.Select(h => h[1]));
        // Each note arrives no earlier than its time on the music clock and at most one 60 fps
        // frame later, with a small tolerance.
        Assert.All(ears.Heard, h => Assert.InRange(h[2] - h[1], 0, 1 / 60f + 1e-4f));
        Assert.Empty(Scene.Errors);
    }

    [Fact]
    public void SequencerTimesNotesAcrossTempoChanges()
    {
        string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".mid");
        // At 250000 µs to tick 480, 1000000 to 960 and 500000 after, tick 240 is 0.125 s, 480 is
        // 0.25 s, 720 is 0.25 + 0.5 = 0.75 s and 1440 is 0.25 + 1 + 0.5 = 1.75 s; note 46 has
        // velocity 0 and is left out of the note-ons.
        WriteMidi(path, new[] { new[] { 0, 250000 }, new[] { 480, 1000000 }, new[] { 960, 500000 } },
            new[] { new[] { 1, 240, 36, 90 }, new[] { 1, 480, 38, 90 }, new[] { 2, 720, 42, 90 }, new[] { 2, 720, 46, 0 }, new[] { 2, 1440, 49, 90 } });
        var sequencer = new Sequencer(new MidiLoader.Loader(File.OpenRead(path), "x"));
        // Track 0 holds only tempos, so it has no note-ons.
        Assert.Empty(sequencer.fakeTracks[0].noteOns);
        Assert.Equal(new[] { "36@0.125", "38@0.25" }, sequencer.fakeTracks[1].noteOns.Select(n => FormattableString.Invariant($"{n.note}@{n.realtime}")));
        Assert.Equal(new[] { "42@0.75", "49@1.75" }, sequencer.fakeTracks[2].noteOns.Select(n => FormattableString.Invariant($"{n.note}@{n.realtime}")));
    }

    [Fact]
    public void SequencePlayGivesEachListenerItsTrackAheadOfTime()
    {
        Func<float[], Sequencer.FakeTrack> track = times => new Sequencer.FakeTrack { noteOns = times.Select(t => new Sequencer.NoteOn { note = (ushort)(t * 10), realtime = t }).ToArray() };
        // Track 0's times are given out of order; each note is numbered time times 10, so 5 is a
        // 0.5 s note.
        var play = new SequencePlay(new Sequencer { fakeTracks = new[] { track(new[] { 1f, 0.5f }), track(new[] { 0.5f, 2f }) } });
        var early = new Ears { Lead = 0.5f };
        var late = new Ears();
        // Listeners take tracks in the order they are added: early gets track 0, late track 1.
        play.AddListener(early);
        play.AddListener(late);
        play.Start();
        play.Update(0.5f);
        play.Update(0.5f);
        // Early, with a 0.5 s lead, hears its 0.5 s and 1 s notes stamped 0 and 0.5; after two
        // half-second updates late has only its 0.5 s note, the 2 s note still ahead.
        Assert.Equal(new[] { "5@0", "10@0.5" }, early.Heard.Select(h => FormattableString.Invariant($"{h[0]}@{h[1]}")));
        Assert.Equal(new[] { "5@0.5" }, late.Heard.Select(h => FormattableString.Invariant($"{h[0]}@{h[1]}")));
        play.Stop();
        play.Update(3);
        // Stopped, an update delivers nothing; after Start again late hears two more notes, so its
        // 0.5 s note plays again from the beginning.
        Assert.Single(late.Heard);
        play.Start();
        play.Update(3);
        Assert.Equal(3, late.Heard.Count);
    }

    [Fact]
    public void JsonMiniReadsAndWritesEscapesNumbersAndNesting()
    {
        Assert.Equal("a\"b\\c/d\b\f\n\r\t\u00e9", Json.Deserialize("\"a\\\"b\\\\c\\/d\\b\\f\\n\\r\\t\\u00e9\""));
        Assert.Equal("\"\\u00e9\\\"\\\\\\n\"", Json.Serialize("\u00e9\"\\\n"));
        // Whole numbers come back as long and the rest as double, 1e3 and a 20-digit integer too
        // large for long included; spaces around the array are skipped.
        Assert.Equal(new object[] { 1L, -2L, 3.5, 1000.0, -0.0025, 12345678901234567890.0 }, (List<object>)Json.Deserialize(" [1,-2,3.5,1e3,-0.25E-2,12345678901234567890] "));
        // 0.1f prints as 0.1, not as its wider double value.
        Assert.Equal("[0.1,3,-1.5]", Json.Serialize(new object[] { 0.1f, 3L, -1.5 }));
        string nested = "{\"a\":[{\"b\":[]},{}],\"c\":{\"d\":null,\"e\":true,\"f\":false}}";
        var dict = (Dictionary<string, object>)Json.Deserialize(nested);
        Assert.Empty((List<object>)((Dictionary<string, object>)((List<object>)dict["a"])[0])["b"]);
        Assert.Equal(true, ((Dictionary<string, object>)dict["c"])["e"]);
        // The round trip gives back the same text, keys in their original order.
        Assert.Equal(nested, Json.Serialize(dict));
    }

    [Theory]
    [InlineData(null)]
    [InlineData("")]
    [InlineData("{")]
    [InlineData("[1,]")]
    [InlineData("{\"a\" 1}")]
    [InlineData("{a:1}")]
    [InlineData("\"abc")]
    [InlineData("1 2")]
    [InlineData("tru")]
    [InlineData("-")]
    [InlineData("\"\\uZZZZ\"")]
    public void JsonMiniGivesNullForBadText(string text)
    {
        Assert.Null(Json.Deserialize(text));
    }

    [Fact]
    public void JsonFxReadsArraysAndStringDictionaries()
    {
        object[] beats = JsonFx.Json.JsonReader.Deserialize<object[]>("[{\"pai\":\"4\"},{}]");
        Assert.Equal("4", ((Dictionary<string, object>)beats[0])["pai"]);
        Assert.Empty((Dictionary<string, object>)beats[1]);
        // Into a string dictionary the number 8 becomes the string 8 and null stays null.
        var beat = JsonFx.Json.JsonReader.Deserialize<Dictionary<string, string>>("{\"pai\":\"4\",\"note\":8,\"x\":null}");
        Assert.Equal(new Dictionary<string, string> { { "pai", "4" }, { "note", "8" }, { "x", null } }, beat);
        // A truncated array gives null.
        Assert.Null(JsonFx.Json.JsonReader.Deserialize<object[]>("[1"));
    }

    [Fact]
    public void GlobalToolMapsDrumNotesToLanes()
    {
        // Pairs are note:lane, and -1 marks a note with no lane; e.g. 36 goes to lane 7, the kick
        // lane of the game tests.
        string table = "49:0 55:0 42:1 44:1 46:2 37:3 38:3 40:3 48:4 50:4 45:5 47:5 41:6 43:6 35:7 36:7 51:8 53:8 59:8 52:9 57:9 39:-1 60:-1";
        foreach (string[] pair in table.Split(' ').Select(p => p.Split(':')))
            Assert.Equal(int.Parse(pair[1]), GlobalTool.JsonNoteIsDrum(int.Parse(pair[0])));
    }

    [Fact]
    public void GlobalToolFileCalls()
    {
        Scene.Reset();
        string folder = Path.Combine(Scene.Persistent, "a");
        string file = Path.Combine(folder, "b", "c.json");
        GlobalTool.CreateFolder(Path.Combine(folder, "b"));
        // FileIsExist is true for a folder as well as a file.
        Assert.True(GlobalTool.FileIsExist(Path.Combine(folder, "b")));
        Assert.False(GlobalTool.FileIsExist(file));
        Assert.True(GlobalTool.WriteJsonFile(file, "{}"));
        Assert.True(GlobalTool.FileIsExist(file));
        Assert.True(GlobalTool.WriteJsonFile(file, new byte[] { 1, 2 }));
        Assert.Equal(new byte[] { 1, 2 }, File.ReadAllBytes(file));
        // A write into a folder that does not exist returns false and logs exactly one error.
        Assert.False(GlobalTool.WriteJsonFile(Path.Combine(folder, "none", "d.json"), "{}"));
        Assert.Single(Scene.Errors);
        GlobalTool.DeleteFile(file);
        // Deleting the already-deleted file again must pass without throwing.
        GlobalTool.DeleteFile(file);
        Assert.False(File.Exists(file));
        GlobalTool.WriteJsonFile(file, "{}");
        // DeleteFolder removes the folder even with a file inside.
        GlobalTool.DeleteFolder(folder);
        Assert.False(GlobalTool.FileIsExist(folder));
    }

    // A 62.5 s span logs its whole seconds, inside a nested timing.
    [Fact]
    public void TimeSpanLoggerLogsNestedSpansInWholeSeconds()
    {
        Scene.Reset();
        // Reads the private static stack of start times by reflection, so a start 62.5 s in the
        // past can be pushed under Begin's.
        var befores = (Stack<DateTime>)typeof(MidiUtils.TimeSpanLogger).GetField("befores", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        befores.Push(DateTime.Now - TimeSpan.FromSeconds(62.5));
        MidiUtils.TimeSpanLogger.Begin();
        // Each EndAndLog pops the newest start: inner gets Begin's, 0 seconds, and outer the
        // pushed one, 62 seconds and 500 ms plus the few ms the test takes.
        MidiUtils.TimeSpanLogger.EndAndLog("inner");
        MidiUtils.TimeSpanLogger.EndAndLog("outer");
        Assert.StartsWith("inner in 0 seconds and ", Scene.Log[0]);
        Assert.Matches("^outer in 62 seconds and 50[0-9] miliseconds.$", Scene.Log[1]);
    }
}
