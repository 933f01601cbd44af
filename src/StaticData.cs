/*
 * The game's shared state: server data, the back stack that Esc and the back buttons unwind, the
 * chosen song and MIDI kit, and the running score.
 */
using System.Collections;
using System.Collections.Generic;

public static class StaticData
{
    /// <summary>
    /// Server data: "menu", "isActivate", "brands".
    /// </summary>
    public static Hashtable hashtable = new Hashtable();
    public static Stack<VoidDelegate> BackStack = new Stack<VoidDelegate>();

    public static string onelevelIndex = "0";
    public static string twolevelIndex = "0";
    public static string threelevelIndex = "0";
    public static string ThreelevelName;
    public static int MusicID;

    public static int noteNum;
    public static int MusicJSONMidiCount;
    public static int Maxcombo;
    public static int correct;
    public static int miss;
    public static int grade = 100;
    public static int typeDifficulty;
    public static bool MusicIsPlayToOver;
    public static bool readMusic;
    public static string selectMusic = "";

    public static int MidiConfigListIndex;
    public static int MidiSelectIndex;
    public static int MidiConfigListCount;

    public static void PushBackStack(VoidDelegate action)
    {
        BackStack.Push(action);
    }

    /// <summary>
    /// Takes the top action off the stack; an empty stack gives one that does nothing.
    /// </summary>
    public static VoidDelegate PopBackStack()
    {
        if (BackStack.Count == 0)
        {
            return delegate { };
        }
        return BackStack.Pop();
    }
}
