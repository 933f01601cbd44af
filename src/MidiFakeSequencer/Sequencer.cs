/*
 * Holds each track's note-ons as note numbers with their times in seconds, either given directly
 * or worked out from a loaded MIDI file through its tempo map.
 */
using System.Collections.Generic;
using System.Linq;
using MidiLoader;
using NAudio.Midi;

namespace MidiFakeSequencer
{
    public class Sequencer
    {
        public class FakeTrack
        {
            public NoteOn[] noteOns;
        }

        public struct NoteOn
        {
            public ushort note;
            public float realtime;
        }

        public FakeTrack[] fakeTracks;

        public Sequencer()
        {
        }

        /// <summary>
        /// Each track's note-ons with a velocity above 0 become NoteOns; tempo events of any track
        /// apply to all, and the tempo is 120 BPM until the first one.
        /// </summary>
        public Sequencer(Loader loader)
        {
            List<TempoEvent> tempos = loader.Tracks.SelectMany(track => track.OfType<TempoEvent>())
                .OrderBy(tempo => tempo.AbsoluteTime).ToList();
            fakeTracks = new FakeTrack[loader.Tracks.Length];
            for (int i = 0; i < fakeTracks.Length; i++)
            {
                List<NoteOn> notes = new List<NoteOn>();
                foreach (MidiEvent e in loader.Tracks[i])
                {
                    NoteEvent noteEvent = e as NoteEvent;
                    if (e.CommandCode == MidiCommandCode.NoteOn && noteEvent.Velocity > 0)
                    {
                        NoteOn noteOn;
                        noteOn.note = (ushort)noteEvent.NoteNumber;
                        noteOn.realtime = ToSeconds(e.AbsoluteTime, tempos, loader.DeltaTicksPerQuarterNote);
                        notes.Add(noteOn);
                    }
                }
                fakeTracks[i] = new FakeTrack();
                fakeTracks[i].noteOns = notes.ToArray();
            }
        }

        private static float ToSeconds(long tick, List<TempoEvent> tempos, int ticksPerQuarter)
        {
            double seconds = 0;
            double microsPerQuarter = 500000;
            long from = 0;
            foreach (TempoEvent tempo in tempos)
            {
                if (tempo.AbsoluteTime >= tick)
                    break;
                seconds += (tempo.AbsoluteTime - from) * microsPerQuarter / ticksPerQuarter / 1e6;
                from = tempo.AbsoluteTime;
                microsPerQuarter = tempo.MicrosecondsPerQuarterNote;
            }
            return (float)(seconds + (tick - from) * microsPerQuarter / ticksPerQuarter / 1e6);
        }
    }
}
