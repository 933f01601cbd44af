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
    /// The position, in MideiKey's field order, of the first field of the kit equal to note.
    /// </summary>
    int PadOfNote(int note)
    {
        MideiKey k = MidiInputNum.nowMidiConfig;
        if (k == null)
            return -1;
        int[] notes =
        {
            k.jungumian, k.jungubian, k.caichakai, k.caichabi, k.caichataban, k.tonggu1, k.tonggu2,
            k.tonggu3, k.tonggu4, k.gudi, k.zuodiaochamian, k.zuodiaochabian, k.youdiaochamian,
            k.youdiaochabian, k.ddchamian, k.ddchamao, k.ddchabian,
        };
        return Array.IndexOf(notes, note);
    }
}
