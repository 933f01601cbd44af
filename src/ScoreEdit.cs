/*
 * Drives a score-editing screen that imports an audio clip, a score image and a MIDI file from
 * local paths picked in a file dialog, and plays the audio with a seekable progress slider. Each
 * import button passes the chosen path to loadFile, which starts the wwwLoadFile coroutine; that
 * coroutine reads the file through WWW and hands the finished request to the callback for that
 * file type. audioState, set by the play, stop and audio-load handlers, decides whether Update
 * refreshes the slider and time label.
 */
using ImageAndVideoPicker;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;

public class ScoreEdit : MonoBehaviour
{
    /// <summary>
    /// Each filter is a description and a semicolon-separated pattern list joined by '|', the form
    /// passed to GlobalTool.ShowFileForm.
    /// </summary>
    public const string MusicFilter = "音频文件(*.ogg,*.wav,*.mp3)|*.ogg;*.wav;*.mp3";
    public const string MidiFilter = "Midi文件(*.midi)|*.midi";
    public const string PhotoFilter = "图片文件(*.jpg,*.png)|*.jpg;*.png";
    public GameObject Improt;

    #region 需导入的对象 假数据

    public Slider sdMusictime;
    public Text labMusicTime;
    public Input inputName;
    public Button btnPlay;
    public Button btnStop;
    public Button btnChange;
    public Button btnImport;

    #endregion

    #region 谱面对象
    public RawImage imgScore;
    #endregion

    public Button btnMusicImprot;
    public Button btnPhotoImprot;
    public Button btnMidiImprot;
    public Button btnOK;
    /// <summary>
    /// 音乐ASource
    /// </summary>
    AudioSource ASource;
    /// <summary>
    /// 编辑面板
    /// </summary>
    public SetPos Pos;
    //音频播放状态
    bool audioState;
    /// <summary>
    /// 导入的Midi
    /// </summary>
    MidiFakeSequencer.Sequencer midiSequencer;
    private void Awake()
    {
        // The AudioSource must sit on the same GameObject, since every audio handler below uses
        // it.
        ASource = GetComponent<AudioSource>();
        btnImport.onClick.AddListener(delegate ()
        {
            Improt.SetActive(true);
        });
        btnMusicImprot.onClick.AddListener(delegate ()
        {
            loadFile(GlobalTool.ShowFileForm("选择音频文件(不要包含中文路径)", MusicFilter), LoadAudioClipFile);
        });
        btnPhotoImprot.onClick.AddListener(delegate ()
        {
            loadFile(GlobalTool.ShowFileForm("选择图片文件(不要包含中文路径)", PhotoFilter), LoadImagefile);
        });
        btnMidiImprot.onClick.AddListener(delegate ()
        {
            loadFile(GlobalTool.ShowFileForm("选择Midi文件(不要包含中文路径)", MidiFilter), LoadMidiFile);
        });
        btnPlay.onClick.AddListener(delegate ()
        {
            ASource.Play();
            // audioState is only set when a clip exists, so Update never reads the length of a
            // missing clip.
            audioState = ASource.clip != null;
            Debug.Log("Play");
        });
        sdMusictime.onValueChanged.AddListener(delegate (float fl)
        {
            if (ASource.clip != null)
            {
                // The slider's 0..1 value maps onto the clip length; 0.25 on a 200-second clip
                // seeks to 50 seconds.
                ASource.time = ASource.clip.length * fl;
            }
        });
        btnStop.onClick.AddListener(delegate ()
        {
            ASource.Stop();
            audioState = false;
        });
        btnOK.onClick.AddListener(delegate ()
        {
            Improt.SetActive(false);
        });
    }
    /// <summary>
    /// 加载图片回调
    /// </summary>
    /// <param name="o"></param>
    void LoadImagefile(object o)
    {
        using (WWW www = o as WWW)
        {
            // The width is fixed at 1920 and the height keeps the image's aspect ratio; a 1280x960
            // texture gives 1920/1280*960 = 1440.
            int height = (int)(1920f / www.texture.width * www.texture.height);
            imgScore.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 1920);
            imgScore.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, height);
            imgScore.texture = www.texture;
        }
    }
    /// <summary>
    /// 加载音频文件回调
    /// </summary>
    /// <param name="o"></param>
    void LoadAudioClipFile(object o)
    {
        using (WWW www = o as WWW)
        {
            ASource.clip = www.GetAudioClip(true, true);
            // The clip is named after the last backslash-separated part of the request URL.
            string[] url = www.url.Split('\\');
            ASource.clip.name = url[url.Length - 1];
            // A new clip waits at its start, and clearing audioState stops Update from moving the
            // slider until Play is pressed.
            ASource.Pause();
            ASource.time = 0;
            audioState = false;
        }
    }
    /// <summary>
    /// 加载Midi文件回调
    /// </summary>
    /// <param name="o"></param>
    void LoadMidiFile(object o)
    {
        using (WWW www = o as WWW)
        {
            // The sequence name is the last '/'-separated URL segment cut at its first '.', so
            // ".../song.midi" gives "song".
            string[] urls = www.url.Split('/');
            midiSequencer = new MidiFakeSequencer.Sequencer(new MidiLoader.Loader(new MemoryStream(www.bytes), urls[urls.Length - 1].Split('.')[0]));
            // Counts the note-on events across all tracks; the total is only logged.
            int count = 0;
            foreach (MidiFakeSequencer.Sequencer.FakeTrack track in midiSequencer.fakeTracks)
            {
                count += track.noteOns.Length;
            }
            Debug.Log(count);
        }
    }
    /// <summary>
    /// 读取文件
    /// </summary>
    /// <param name="path">路径</param>
    /// <param name="OnComplete">回调方法</param>
    void loadFile(string path, ObjectDelegate OnComplete)
    {
        // A null path ends the import without starting a load.
        if (path == null)
        {
            return;
        }
        StartCoroutine(wwwLoadFile(path, OnComplete));
    }

    IEnumerator wwwLoadFile(string File, ObjectDelegate OnComplete)
    {
        using (WWW www = new WWW("file://" + File))
        {
            // Yielding the request suspends the coroutine until the load has finished or failed.
            yield return www;
            // 显示所取得资源的路径
            Debug.Log(www.url);
            // 若有错误信息，则输出错误信息
            if (www.error != null)
            {
                Debug.Log("error is :" + www.error);
            }
            else if (OnComplete != null)
            {
                OnComplete(www);
            }
        }
    }
    // Update is called once per frame
    void Update()
    {
        //若在播放状态中实时刷新进度条&时间显示
        if (audioState)
        {
            // At 30 seconds into a 120-second clip the slider shows 0.25 and the label "30.00".
            sdMusictime.value = ASource.time / ASource.clip.length;
            labMusicTime.text = ASource.time.ToString("##.00");
        }
    }
}
