/*
 * Holds a note's real time, tempo, offset from the previous note and old absolute time, and
 * ToString prints all of them except Factor.
 */
using UnityEngine;

public class RealNote
{

    public double RealTime;
    public double BPM;
    public double OffsetFromPrevious;
    public long OldAbsoluteTime;
    public float Factor;

    public override string ToString()
    {
        string s = "RealTime: " + RealTime + " BPM: " + BPM + " OffsetFromPrevious: "
            + OffsetFromPrevious + " OldAbsoluteTime: " + OldAbsoluteTime;
        return s;
    }
}
