/*
 * Loads a Standard MIDI File from a stream through NAudio's MidiFile and keeps its name, format,
 * ticks per quarter note and each track's events (absolute times in ticks).
 */
using System.Collections.Generic;
using System.IO;
using MidiLoader.Parser;
using MidiUtils;
using NAudio.Midi;

namespace MidiLoader
{
    public class Loader
    {
        public string Name { get; private set; }
        public HeaderFormat HeaderFormat { get; private set; }
        public int DeltaTicksPerQuarterNote { get; private set; }
        public IList<MidiEvent>[] Tracks { get; private set; }

        public Loader(Stream stream, string name)
        {
            Name = name;
            TimeSpanLogger.Begin();
            try
            {
                MidiFile file = new MidiFile(stream, false);
                HeaderFormat = (HeaderFormat)file.FileFormat;
                DeltaTicksPerQuarterNote = file.DeltaTicksPerQuarterNote;
                Tracks = new IList<MidiEvent>[file.Tracks];
                for (int i = 0; i < file.Tracks; i++)
                    Tracks[i] = file.Events[i];
            }
            finally
            {
                TimeSpanLogger.EndAndLog("Loaded MIDI file " + name);
            }
        }
    }
}
