/*
 * The bridge to the device's drum input: the keyboard's events and the native MIDI plug-in's
 * messages both reach OnEvent as (0 = hit, pad, velocity).
 */
using System;
using UnityEngine;

public class AndroidApp : MonoBehaviour
{
    public static AndroidApp single;
    public IntArrayDelegate OnEvent;

    keyboardlisten keyboard;

    void Awake()
    {
        single = this;
        keyboard = GetComponent<keyboardlisten>();
        if (keyboard == null)
        {
            keyboard = gameObject.AddComponent<keyboardlisten>();
        }
        keyboard.OnEvent = a =>
        {
            if (OnEvent != null)
                OnEvent(a);
        };
    }

    public void SetKeyboardIsListenOther(bool isListen)
    {
        keyboard.IsListenOther = isListen;
    }

    /// <summary>
    /// Called by the MIDI plug-in with "status|note|velocity" (decimal). A note-on with velocity
    /// above 0 becomes OnEvent(0, pad, velocity); pad is -1 for a note the chosen kit lacks.
    /// </summary>
    public void OnMidiMessage(string message)
    {
        string[] parts = message.Split('|');
        int status = int.Parse(parts[0]);
        int note = int.Parse(parts[1]);
        int velocity = int.Parse(parts[2]);
        if ((status & 0xF0) != 0x90 || velocity <= 0 || OnEvent == null)
            return;
        OnEvent(0, PadOfNote(note), velocity);
    }

    /// <summary>
    /// The first field of the kit equal to note, numbered as the chosen MIDI type numbers its pads:
    /// E17 by MidiKey's field order, E10 by lane, E14 by its pad of that lane.
    /// </summary>
    int PadOfNote(int note)
    {
        MidiKey k = MidiInputNum.nowMidiConfig;
        if (k == null)
            return -1;
        int[] notes =
        {
            k.jungumian, k.jungubian, k.caichakai, k.caichabi, k.caichataban, k.tonggu1, k.tonggu2,
            k.tonggu3, k.tonggu4, k.gudi, k.zuodiaochamian, k.zuodiaochabian, k.youdiaochamian,
            k.youdiaochabian, k.ddchamian, k.ddchamao, k.ddchabian,
        };
        int field = Array.IndexOf(notes, note);
        if (field < 0 || MidiInputNum.type == EMidiType.E17)
            return field;
        int lane = LaneOfField[field];
        return MidiInputNum.type == EMidiType.E10 ? lane : PadOfLane[lane];
    }

    // The lane of each MidiKey field (snare, hi-hat, toms, kick, crashes, ride), and the E14 pad of each lane.
    static readonly int[] LaneOfField = { 3, 3, 2, 1, 1, 4, 5, 6, 6, 7, 0, 0, 9, 9, 8, 8, 8 };
    static readonly int[] PadOfLane = { 2, 1, 0, 4, 6, 7, 8, 9, 12, 11 };
}
