namespace MidiLoader.Parser
{
    /// <summary>
    /// Determines the format of the clip.
    /// </summary>
    public enum HeaderFormat : int
    {
        /// <summary>
        /// Clip is a single track
        /// </summary>
        SINGLE_TRACK = 0,
        /// <summary>
        /// All tracks are played simultaniously
        /// </summary>
        MULTIPLE_TRACKS = 1,
        /// <summary>
        /// Tracks are played in order, one after the other.
        /// </summary>
        MULTIPLE_SONGS = 2
    }
}
