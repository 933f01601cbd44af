/*
 * Declares what a track listener exposes: a track name, a lead time in seconds, and callbacks for
 * notes and for time updates.
 */
namespace MidiFakeSequencer.Player
{
    public interface ITrackListener
    {
        string trackName
        {
            get;
        }

        float secondsBeforeNote
        {
            get;
        }

        void OnNote(float currentTime, int note);

        void OnUpdate(float currentTime);
    }
}
