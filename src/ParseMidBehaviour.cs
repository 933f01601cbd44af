/* This script is designed to execute the analysis of .mid  */
/* .mid files are loaded into memory, parsed, then from the */
/* TrackListener, and song information and music theory are */
/* extracted.                                               */
/* The corresponding beat is on the music.                  */

using System;
using System.Globalization;
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using MidiFakeSequencer;
using MidiFakeSequencer.Player;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// manager a music game,will handle midiListener send's misc
/// reset, start, over
/// </summary>
public class ParseMidBehaviour : MonoBehaviour
{
    /// <summary>
    /// Invoked with the code 2 by LateUpdate when playback was running and the audio has stopped
    /// back at time zero.
    /// </summary>
    public IntArrayDelegate sendMessage;
    private Sequencer sequencer;
    public AudioSource audioSource;
    private SequencePlay sequencePlayer;
    /// <summary>
    /// Must be set before loading finishes, because both Initialized paths register this reference
    /// with the sequence player once for each track.
    /// </summary>
    public ITrackListener listener;
    /// <summary>
    /// Becomes true once the note data is parsed; together with audioLoad it lets callers poll
    /// whether loading has finished.
    /// </summary>
    public bool midiPrase;
    public bool audioLoad;
    public Text textTime;
    public bool isOnPlay;
    private float ratio;
    /// <summary>
    /// Only the note-list overload of Initialized sets this; SendParent calls it after each load
    /// step that completes.
    /// </summary>
    private VoidDelegate onComplete;

    private void Start()
    {
        isOnPlay = false;
    }

    /// <summary>
    /// load bgm parsing file note
    /// </summary>
    /// <param name="music"></param>
    public void Initialized(MusicVO music)
    {
        midiPrase = false;
        audioLoad = false;
        audioSource = MusicManage.bgm;
        CreatePlayerAndListeners(music.Url); // load midi
        // Background music is loaded only when music.bg has more than nine characters; otherwise
        // audioLoad stays false.
        if (music.bg.Length > 9)
            LoadClip(music.bg);             // load bgm
    }

    /// <summary>
    /// Each track in notes is a List&lt;object&gt; of strings shaped as note|time, so "60|1.5"
    /// becomes note 60 at 1.5 seconds; this overload finishes at once and loads no audio.
    /// </summary>
    public void Initialized(object notes, MusicVO music,VoidDelegate OnComplete)
    {
        onComplete = OnComplete;
        audioSource = MusicManage.bgm;
        sequencer = new Sequencer();
        List<object> trackList = notes as List<object>;
        Sequencer.FakeTrack[] tracks = new Sequencer.FakeTrack[trackList.Count];
        // noteNum is reset here and then adds up the note count of every track.
        StaticData.noteNum = 0;
        for (int i = 0; i < trackList.Count; i++)
        {
            tracks[i] = new Sequencer.FakeTrack();
            List<object> noteList = trackList[i] as List<object>;
            Sequencer.NoteOn[] noteOns = new Sequencer.NoteOn[noteList.Count];
            for (int j = 0; j < noteList.Count; j++)
            {
                string[] str = (noteList[j] as string).Split(new char[] { '|' });
                noteOns[j].note = ushort.Parse(str[0]);
                noteOns[j].realtime = float.Parse(str[1], CultureInfo.InvariantCulture);
            }
            StaticData.noteNum += noteList.Count;
            tracks[i].noteOns = noteOns;
        }
        StaticData.MusicJSONMidiCount = StaticData.noteNum;
        sequencer.fakeTracks = tracks;
        sequencePlayer = new SequencePlay(sequencer);
        midiPrase = true;
        // The same listener is added once per track, as in the MIDI path.
        for (int k = 0; k < sequencer.fakeTracks.Length; k++)
            sequencePlayer.AddListener(listener);
        SendParent();
    }

    /// <summary>
    /// load Midi file
    /// </summary>
    private void CreatePlayerAndListeners(string path)
    {
        UIManage.Single.WWWLoadFile(path, o =>
        {
            using (WWW www = o as WWW)
            {
                string url = www.url;
                string[] urls = url.Split('/');
                // Keeps the file name up to its first dot as the loader's name, so a url ending in
                // "/demo.mid" gives "demo".
                url = urls[urls.Length - 1].Split('.')[0];
                MidiLoader.Loader loader = new MidiLoader.Loader(new MemoryStream(www.bytes), url);
                sequencer = new Sequencer(loader);
                sequencePlayer = new SequencePlay(sequencer);
                for (int i = 0; i < sequencer.fakeTracks.Length; i++)
                {
                    sequencePlayer.AddListener(listener); // transmission data ontrackListener class object
                }
            }
            // The flag is raised only after the sequencer and its listeners exist, then SendParent
            // reports progress.
            midiPrase = true;
            SendParent();
        }, 0);
    }

    /// <summary>
    /// load Midi clip
    /// </summary>
    private void LoadClip(string path)
    {
        UIManage.Single.WWWLoadFile(path, o =>
        {
            using (WWW www = o as WWW)
            {
                AudioClip ac = www.GetAudioClip(true, true);
                audioSource.clip = ac;
            }
            audioLoad = true;
            SendParent();
        }, 0);
    }

    public void SendParent()
    {
        if (onComplete != null)
            onComplete();
    }

    /// <summary>
    /// Starts only the note sequence, not the audio source; sequencePlayer must already have been
    /// built by Initialized.
    /// </summary>
    public void Play()
    {
        sequencePlayer.Start();
        isOnPlay = true;
    }

    /// <summary>
    /// Toggles only the audio; while it is paused LateUpdate stops feeding the sequencer, so the
    /// notes halt with it.
    /// </summary>
    public void PausePlay()
    {
        if (audioSource.isPlaying)
            audioSource.Pause();
        else
            audioSource.Play();
    }

    public void Stop()
    {
        sequencePlayer.Stop();
        isOnPlay = false;
    }

    private void LateUpdate()
    {
        if (!isOnPlay) return;
        if (!audioSource.isPlaying)
        {
            // Stopped audio whose time is back at zero counts as the end of the song; a paused
            // clip keeps its position, so pausing does not trigger this.
            if (isOnPlay && audioSource.time == 0)
            {
                isOnPlay = false;
                if (sendMessage != null)
                    sendMessage(2);
            }
            return;
        }
        // Notes follow the audio clock rather than frame time, so they stay in step with the
        // music.
        sequencePlayer.Update(audioSource.time);        // transmission note pos
        // Shows the remaining seconds with two decimals, e.g. 120 - 36.544 gives "83.46".
        textTime.text = (audioSource.clip.length - audioSource.time).ToString("#0.00");
        // The int cast truncates, so the game stops once less than one second remains: 120 - 119.3
        // = 0.7 becomes 0.
        if ((int)(audioSource.clip.length - audioSource.time) <= 0)
            UIManage.Single.MusicGame.StopGame();
    }
}
