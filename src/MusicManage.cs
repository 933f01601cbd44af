/*
 * The scene's sounds: the song (bgm), the metronome's three clicks and one sound per drum pad.
 */
using UnityEngine;

public class MusicManage : MonoBehaviour
{
    /// <summary>
    /// One pad per MidiKey note field.
    /// </summary>
    const int PadCount = 17;

    public static MusicManage Single;
    public static AudioSource bgm;

    AudioSource meterSource;
    AudioClip[] meterClips;
    AudioSource[] drumSources;

    void Awake()
    {
        Single = this;
        bgm = gameObject.AddComponent<AudioSource>();
        meterSource = gameObject.AddComponent<AudioSource>();
        meterClips = new AudioClip[3];
        for (int i = 0; i < meterClips.Length; i++)
        {
            meterClips[i] = Resources.Load<AudioClip>("Sound/Metronome" + i);
        }
        drumSources = new AudioSource[PadCount];
        for (int i = 0; i < PadCount; i++)
        {
            drumSources[i] = gameObject.AddComponent<AudioSource>();
            drumSources[i].clip = Resources.Load<AudioClip>("Sound/Drum" + i);
        }
    }

    /// <summary>
    /// Metronome click: 0 heavy, 1 middle, 2 light; below 0 nothing.
    /// </summary>
    public void PlayMusic(int i)
    {
        if (i < 0)
            return;
        meterSource.clip = meterClips[i];
        meterSource.Play();
    }

    public void PlayDrumSound(int pad)
    {
        drumSources[pad].Play();
    }

    /// <summary>
    /// Mutes the metronome and drum sounds; the song keeps playing.
    /// </summary>
    public void SetMute(bool mute)
    {
        meterSource.mute = mute;
        for (int i = 0; i < drumSources.Length; i++)
        {
            drumSources[i].mute = mute;
        }
    }
}
