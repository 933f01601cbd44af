/*
 * Plays a Sequencer against a clock: the n-th listener gets the n-th track's notes, each once and
 * secondsBeforeNote ahead of its time, and every listener gets OnUpdate with the clock.
 */
using System.Collections.Generic;
using System.Linq;

namespace MidiFakeSequencer.Player
{
    public class SequencePlay
    {
        private readonly Sequencer sequencer;
        private readonly List<ITrackListener> listeners = new List<ITrackListener>();
        private Sequencer.NoteOn[][] tracks;
        private int[] next;
        private bool playing;

        public SequencePlay(Sequencer sequencer)
        {
            this.sequencer = sequencer;
        }

        public void AddListener(ITrackListener listener)
        {
            listeners.Add(listener);
        }

        /// <summary>
        /// Rewinds to the first note of every track (notes in time order) and plays.
        /// </summary>
        public void Start()
        {
            tracks = sequencer.fakeTracks.Select(track => track.noteOns.OrderBy(n => n.realtime).ToArray()).ToArray();
            next = new int[tracks.Length];
            playing = true;
        }

        public void Stop()
        {
            playing = false;
        }

        public void Update(float currentTime)
        {
            if (!playing)
                return;
            for (int i = 0; i < listeners.Count && i < tracks.Length; i++)
            {
                ITrackListener listener = listeners[i];
                while (next[i] < tracks[i].Length && tracks[i][next[i]].realtime - listener.secondsBeforeNote <= currentTime)
                {
                    listener.OnNote(tracks[i][next[i]].realtime - listener.secondsBeforeNote, tracks[i][next[i]].note);
                    next[i]++;
                }
            }
            foreach (ITrackListener listener in listeners)
                listener.OnUpdate(currentTime);
        }
    }
}
