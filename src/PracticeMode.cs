/*
 * Runs a practice screen that plays a song's audio under a scrolling score image, moves a cursor
 * line across the current note's horizontal span, ticks an optional metronome and can loop between
 * two marked points. The audio, the score image and the JSON chart load through separate
 * callbacks. Each callback sets its own flag, and LoadComplete acts only once all three are set.
 * During play, Update dispatches each frame to a new-format or old-format timing routine, chosen
 * by whether the chart had a BeatConfig. Both routines derive the current note (knob, now.page,
 * now.knob) from aSource.time, jump back through GoToPointA when looping and report a result at
 * the end. The counters they share are rebuilt by Initialized and ResetPlayProgress, and must stay
 * consistent with the clip's playback position.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using JsonMini;
using UnityEngine.UI;
using UnityEngine.Rendering;

public class PracticeMode : MonoBehaviour {
    /// <summary>
    /// Invoked with the value 1 by LoadComplete once the audio, score image and chart are all
    /// loaded.
    /// </summary>
    public IntArrayDelegate OnEvent;

    public Button btnbreak;
    public Button btnChangeMode;
    public Toggle togChageModeCopy;

    public Text labspeed,labPlaySpeed;

    public Button btnSpeedAdd,btnPlayAdd;
    public Button btnSpeedMinus,btnPlayMinus;

    public Button btnStop,btnBackMusicStart;

    public Button btn1,btn2,btn3,btn4,btn25,btn50,btn100,btn200;

    public Toggle togmusic,togBgm,togMetron,togMute,togPointA,togPointB,togPool;

    public Button btnPlay;

    public Button btnAllSceen;

    public Button btnAVolume;

    public Transform pointA,pointB;

    public RectTransform Line;

    /// <summary>
    /// The label is written before the backing field is set. Values set by the speed buttons and
    /// presets stay within 1 to 4, so they show as "x1" to "x4".
    /// </summary>
    public float Speed{
        get{
            return speedState;
        }
        set{
            labspeed.text = "x"+value.ToString("##");
            speedState = value;
        }
    }
    /// <summary>
    /// Assigning the AudioSource pitch changes the playback rate. The timing routines read
    /// aSource.time, the position inside the clip, so a slower pitch also slows the cursor and the
    /// metronome. Example: 0.9 shows "90%".
    /// </summary>
    public float PlaySpeed{
        get{
            return playSpeed;
        }
        set{
            playSpeed = value;
            labPlaySpeed.text = (playSpeed*100).ToString()+"%";
            aSource.pitch = playSpeed;
        }
    }
    private Transform Speedset;
    private float playSpeed;
    /// <summary>
    /// Ratio of the displayed image width to 1920, set when the score image loads. Chart
    /// coordinates are authored on a 1920-wide image, and SetAnchoredPos multiplies them by this
    /// ratio.
    /// </summary>
    private float imageScale;
    private float imageNowScale;
    /// <summary>
    /// One parsed chart. config lists the rows of the score image and, per row, each note's
    /// horizontal span. Old-format charts use only the scalar pai/note/meter/delaytime. New-format
    /// charts also fill the list_ fields in parallel, one entry per flattened BeatConfig item.
    /// </summary>
    [Serializable]
    public struct MusicScore{
        /// <summary>
        /// pai数
        /// </summary>
        public float pai;
        /// <summary>
        /// 音符
        /// </summary>
        public int note;
        /// <summary>
        /// 小节
        /// </summary>
        public int meter;
        /// <summary>
        /// 延时播放
        /// </summary>
        public float delaytime;
        /// <summary>
        /// 乐谱
        /// </summary>
        public string imageUrl;
        /// <summary>
        /// 步伐集合
        /// </summary>
        public List<NoteSet> config;
        /// <summary>
        /// 小节集合
        /// </summary>
        public object notes;
        /// <summary>
        /// 频段集合（新版）
        /// </summary>
        public List<List<Dictionary<string, string>>> BeatConfig;// 谱面数据

        /// <summary>
        /// 每个音符所需时间
        /// </summary>
        public List<float> list_everyNoteTime;// 谱面数据
        /// <summary>
        /// 频段集合（排序后）
        /// </summary>
        public List<float> list_Pai;
        /// <summary>
        /// 小节集合（排序后）
        /// </summary>
        public List<int> list_note;
        /// <summary>
        /// 小节集合（排序后）
        /// </summary>
        public List<int> list_meter;
        /// <summary>
        /// 延时播放（排序后）
        /// </summary>
        public List<float> list_delaytime;
    }
    /// <summary>
    /// One row of the score image: posy is its vertical coordinate, and each posx entry is a note's
    /// [startX, endX] pair in 1920-wide image coordinates.
    /// </summary>
    [Serializable]
    public struct NoteSet{
        public float posy;
        public List<float[]> posx;
    }
    private MusicScore nowScore;
    /// <summary>
    /// A position in the chart. page indexes nowScore.config, knob indexes that page's posx, and
    /// timeknob is the global note index used for time lookups.
    /// </summary>
    public struct pointinfo{
        /// <summary>
        /// 第几张图
        /// </summary>
        public int page;
        /// <summary>
        /// 第几个点
        /// </summary>
        public int knob;
        /// <summary>
        /// A或B对应的节点
        /// </summary>
        public int timeknob; // A点或B点定位到第几个音（距离最近的一个音）
        public int meterKnob;// A点或B点定位到第几个小节（距离最近的一个小节）
        public bool isOn;
    }

    public MusicVO nowMusic;
    /// <summary>
    /// startTime is taken from Time.time each time playback starts or resumes, and
    /// PracticeResultPut turns it into whole elapsed seconds.
    /// </summary>
    public float time;
    public float startTime;

    public AudioSource aSource;
    /// <summary>
    /// imageHight is the displayed score height and showHight is the viewport height read in Start.
    /// Their difference is the scrollable range that every normalized scroll value is computed
    /// against.
    /// </summary>
    public float imageHight,showHight;

    public RawImage imgScore;
    public ScoreView scrollView;
    public LineAndPoint lAPoint;

    public float MaxPosY;
    /// <summary>
    /// Backing value for Speed. The +/- buttons step it by whole units between 1 and 4, and the
    /// current value is handed to MusicGame in fun_ChangeMode.
    /// </summary>
    public float speedState;
    /// <summary>
    /// Set to true whenever point A is toggled, even when A is switched off. PracticeResultPut then
    /// forces the score to 0.
    /// </summary>
    public bool isUseA2B;
    /// <summary>
    /// Gate for GetNoteResult. It is cleared when switching to the note game and set again by
    /// ResetPlayProgress and Initialized.
    /// </summary>
    public bool IsShowComber;

    int score;
    /// <summary>
    /// The page and note the cursor is on now. It is zeroed on reset and at the end of the chart.
    /// </summary>
    pointinfo now;
    /// <summary>
    /// Loop endpoints. dotA is filled when point A is switched on. dotB's page and knob are filled
    /// only by the timing routine, when a note finishes while B is on and the loop is not engaged
    /// yet.
    /// </summary>
    pointinfo dotA,dotB;
    /// <summary>
    /// Update does nothing unless isStart is true. A2B becomes true once point B has been recorded
    /// and the A–B loop is engaged.
    /// </summary>
    public bool isStart,A2B;
    /// <summary>
    /// isDelay marks frames spent before the lead-in time, so the first frame after it can reset
    /// the counters once. isEnd makes the next OnClickPlay do a full restart instead of a resume.
    /// </summary>
    bool isDelay,isEnd;
    /// <summary>
    /// Clip time of the last metronome tick.
    /// </summary>
    float lastMeter;
    /// <summary>
    /// Global index of the current note across all pages. It indexes the list_ fields in new-format
    /// charts and counts whole intervals in old-format ones.
    /// </summary>
    int knob;
    /// <summary>
    /// Lead-in in seconds before the first note. The timing routines subtract it when placing notes
    /// and the line.
    /// </summary>
    float lastTime;

    /// <summary>
    /// Seconds per note in old-format charts: 60 / pai * note. Example: pai 120 and note 4 give 2
    /// s, split into four metronome beats of 0.5 s.
    /// </summary>
    private float interval;

    private bool bool_IsNewMusic;// 当前播放的歌曲是否是Json做的新版的谱子

    public Text Name;
    public Transform stars;

    public GameObject star;
    List<GameObject> starList;

    public DrumButton drum;
    public comboNumber comber;
    public int maxComber;

    int nowMode =1;//1标准，0自由，视频

    public bool IsPool;
    /// <summary>
    /// OnClickPlay only acts when this is 0. The copy toggle sets it to 1 when on and back to 0
    /// when off.
    /// </summary>
    public int NowState;//0评分,1评价
    private void OnEnable(){
        drum.isShow = true;
    }

    /// <summary>
    /// Registers every UI listener once and clears the three load flags. Listeners added here are
    /// never removed, so this must not run twice on the same instance.
    /// </summary>
    public void Awake() {
        IsPool =false;
        NowState = 0;
        nowMode =1;

        // Pops the back-stack entry first, because Initialized pushed Break onto it. Then Break
        // runs directly.
        btnbreak.onClick.AddListener (() => {
            StaticData.PopBackStack();
            Break ();
        });
        btnChangeMode.onClick.AddListener(fun_ChangeMode);
        togChageModeCopy.onValueChanged.AddListener (delegate(bool bo) {
            if(bo){
                //动态
                NowState = 1;
            }else{
                NowState = 0;
            }
        });
        // speedState is stepped and then assigned through Speed, so the label refreshes. The cap
        // of 4 matches the presets. Flipping child 0's x scale to -1 mirrors the first child of
        // the button group as a direction cue, and the minus buttons restore it.
        btnSpeedAdd.onClick.AddListener (()=>{
            if(speedState < 4){
                speedState ++;
                Speed = speedState;
            }

            btnSpeedAdd.transform.parent.GetChild(0).localScale = new Vector3(-1,1,1);
        });

        // Steps the rate by 0.05 while it is below 1. Minus stops once the rate is at or below
        // 0.85, so stepping covers about 0.85–1, while the presets below can go down to 0.5.
        btnPlayAdd.onClick.AddListener (()=>{
            if(PlaySpeed < 1){
                PlaySpeed = PlaySpeed + 0.05f;
            }
            btnPlayAdd.transform.parent.GetChild(0).localScale = new Vector3(-1,1,1);
        });

        btnSpeedMinus.onClick.AddListener (()=>{
            if(speedState > 1){
                speedState --;
                Speed = speedState;
            }
            btnSpeedAdd.transform.parent.GetChild(0).localScale = new Vector3(1,1,1);
        });

        btnPlayMinus.onClick.AddListener (()=>{
            if(PlaySpeed > 0.85f){
                PlaySpeed = PlaySpeed - 0.05f;
            }
            btnPlayAdd.transform.parent.GetChild(0).localScale = new Vector3(1,1,1);
        });

        btn1.onClick.AddListener (()=>{
            Speed = 1f;
        });
        btn2.onClick.AddListener (()=>{
            Speed = 2f;
        });
        btn3.onClick.AddListener (()=>{
            Speed = 3f;
        });
        btn4.onClick.AddListener (()=>{
            Speed = 4f;
        });

        // Preset playback rates of 0.5, 0.7, 0.9 and 1.0.
        btn25.onClick.AddListener (()=>{
            PlaySpeed = 0.5f;
        });
        btn50.onClick.AddListener (()=>{
            PlaySpeed = 0.7f;
        });
        btn100.onClick.AddListener (()=>{
            PlaySpeed = 0.9f;
        });
        btn200.onClick.AddListener (()=>{
            PlaySpeed = 1f;
        });

        // Mutes or unmutes the song. The volume button shows child 1 (off icon) only when both
        // this toggle and togBgm are off, and child 0 otherwise.
        togmusic.onValueChanged.AddListener(delegate(bool bo) {
            if(bo){
                aSource.mute = false;
            }else{
                aSource.mute = true;
            }
            if(!bo&&!togBgm.isOn){
                btnAVolume.transform.GetChild(0).gameObject.SetActive(false);
                btnAVolume.transform.GetChild(1).gameObject.SetActive(true);
            }
            else{
                btnAVolume.transform.GetChild(0).gameObject.SetActive(true);
                btnAVolume.transform.GetChild(1).gameObject.SetActive(false);
            }
        });
        // Opens or closes the drum and passes the same flag to the note panel. The icon rule is
        // the same as for togmusic.
        togBgm.onValueChanged.AddListener(delegate(bool bo) {
            drum.IsOpen = bo;
            UIManage.Single.MusicGame.notePanel.isDurm = bo;
            if(!bo&&!togmusic.isOn){
                btnAVolume.transform.GetChild(0).gameObject.SetActive(false);
                btnAVolume.transform.GetChild(1).gameObject.SetActive(true);
            }
            else{
                btnAVolume.transform.GetChild(0).gameObject.SetActive(true);
                btnAVolume.transform.GetChild(1).gameObject.SetActive(false);
            }
        });
        // Captures the cursor's current page, note, global note index and measure as point A. The
        // marker is placed at the start x of the current note. Switching A off while B is on also
        // switches B off through its own listener, which disengages the loop.
        togPointA.onValueChanged.AddListener(delegate(bool bo) {
            isUseA2B = true;
            pointA.gameObject.SetActive (bo);
            dotA.isOn = bo;
            if (bo) {
                dotA.knob = now.knob;
                dotA.page = now.page;
                dotA.timeknob = knob;
                dotA.meterKnob = meterKnob;
                SetAnchoredPos (pointA.GetComponent<RectTransform> (), nowScore.config [now.page].posx [now.knob] [0], nowScore.config [now.page].posy);
                UIManage.Single.MusicGame.notePanel.isDestory = false;
            }
            if (dotB.isOn && bo == false) {
                togPointB.isOn = false;
                UIManage.Single.MusicGame.notePanel.isDestory = true;
            }
        });
        // B cannot be on without A, so the toggle is forced back off. When allowed, the marker is
        // placed at the end x of the current note. The note actually used as B is recorded later,
        // when that note finishes.
        togPointB.onValueChanged.AddListener(delegate(bool bo) {
            if(!dotA.isOn){
                togPointB.isOn = false;
                dotB.isOn = false;
                pointB.gameObject.SetActive (false);
            }else{
                pointB.gameObject.SetActive (bo);
                dotB.isOn = bo;
                if (bo) {
                    SetAnchoredPos (pointB.GetComponent<RectTransform> (), nowScore.config [now.page].posx [now.knob] [1], nowScore.config [now.page].posy);
                }
            }

            // Switching B off disengages the loop, so the timing routines go on past the old B
            // note.
            if(!dotB.isOn){
                A2B = false;
            }

        });
        togPool.onValueChanged.AddListener (delegate(bool bo) {
            IsPool = bo;
        });
        btnPlay.onClick.AddListener(() => {
            StaticData.MusicIsPlayToOver = true;
            OnClickPlay();
        });
        // Rewinds everything and then reports a result with success 0.
        btnStop.onClick.AddListener (() => {
            StaticData.MusicIsPlayToOver = false;
            ResetPlayProgress();
            //result
            PracticeResultPut(0);
        });
        btnBackMusicStart.onClick.AddListener(()=>{
            ResetPlayProgress();
        });

        isloadConfig=isloadFile=isloadPng=false;

        // Switches the score view between a tall 750 and a short 300 height. The 310 threshold
        // gives a little room above the short size.
        btnAllSceen.onClick.AddListener(()=>{
            RectTransform rt = scrollView.GetComponent<RectTransform>();

            if(rt.rect.height<310){
                rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 750);
            }else{
                rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 300);
            }
        });
        // Child 0 is the active icon while sound is on, so the first click turns both toggles off
        // and the next turns them back on. The toggle listeners then swap the icon.
        btnAVolume.onClick.AddListener(()=>{
            if(btnAVolume.transform.GetChild(0).gameObject.activeSelf){
                togBgm.isOn = false;
                togmusic.isOn = false;
            }else{
                togBgm.isOn = true;
                togmusic.isOn = true;
            }
        });
    }

    /// <summary>
    /// Leaves the practice view for the note game. ResetPlayProgress runs first because it sets
    /// notePanel.isDestory and hides MusicGame's children. Both are then overwritten here, so this
    /// order matters. The game starts only after the countdown calls StartPlayMusicGame, and the
    /// back stack now returns through MusicGame.OnClickBreak.
    /// </summary>
    public void fun_ChangeMode()
    {
        StaticData.MusicIsPlayToOver = true;
        UIManage.Single.MusicGame.CloseShowMGP();
        MidiInputNum.type = EMidiType.E10;
        ResetPlayProgress();
        UIManage.Single.MusicGame.notePanel.isDestory = true;
        UIManage.Single.MusicGame.result.gameObject.SetActive(false);
        IsShowComber = false;
        AndroidApp.single.OnEvent = null;

        StaticData.PushBackStack(UIManage.Single.MusicGame.OnClickBreak);
        btnPlay.transform.GetChild(0).gameObject.SetActive(false);
        this.gameObject.SetActive(false);
        UIManage.Single.MusicGame.SetChildActive(true);
        UIManage.Single.MusicGame.SetNoteTrigger(null);
        UIManage.Single.MusicGame.Init();
        UIManage.Single.MusicGame.SetSpeed(speedState);
        UIManage.Single.countBackwardsPanel.StartCountBackwards(StartPlayMusicGame);
        UIManage.Single.MusicGame.notePanel.ResetBtnState();
        MusicManage.Single.SetMute(true);
    }

    /// <summary>
    /// Returns the session to the top of the song: audio at 0 and paused, line on the first note,
    /// scroll at the top, all counters zeroed. isEnd is set so the next Play does a full restart.
    /// nowScore.config must already be loaded, because it indexes config[0].
    /// </summary>
    public void ResetPlayProgress(){
        IsShowComber = true;
        aSource.time = 0;
        aSource.Pause();
        UIManage.Single.MusicGame.nowState = 1;
        UIManage.Single.MusicGame.SetChildActive(false);
        SetAnchoredPos(Line.GetComponent<RectTransform>(), nowScore.config[0].posx[0][0], nowScore.config[0].posy);
        SetScrollViewVerticalValue(0);
        now = new pointinfo();
        btnPlay.transform.GetChild(0).gameObject.SetActive(false);
        isStart = false;
        isEnd = true;
        drum.SetShowResult(-1);
        knob = 0;
        lastMeter = 0;
        comber.Number = 0;
        maxComber = 0;
        meterKnob = 0;
        meterNum = 1;
        score = 0;
        isUseA2B = false;
        // Reassigning the current pitch through PlaySpeed refreshes the rate label without
        // changing the rate.
        PlaySpeed = aSource.pitch;
        UIManage.Single.MusicGame.SetNoteTrigger(PlayMute);
        btn1.transform.parent.parent.gameObject.SetActive(nowMode==0);
        btn25.transform.parent.parent.gameObject.SetActive(nowMode==0);
        // Reads togPointA before clearing it. Clearing it fires the A listener, which hides the
        // marker and also drops B if it was on.
        UIManage.Single.MusicGame.notePanel.isDestory = !togPointA.isOn;
        togPointA.isOn = false;
        for(int i =0 ;i<UIManage.Single.PracticePanel.L_BtnBox.Length;i++){
            UIManage.Single.PracticePanel.L_BtnBox [i].SetActive (true);
        }
    }

    /// <summary>
    /// showHight is read here rather than in Awake, so the viewport's size comes from Start time.
    /// Ending a drag snaps the view to the nearest row.
    /// </summary>
    public void Start() {
        showHight = scrollView.GetComponent<RectTransform>().rect.height;
        scrollView.OnDragEnd = OnScrollViewValueChange;
        lAPoint = Line.gameObject.GetComponent<LineAndPoint>();
    }

    public void BtnChangeOnclick() {

    }

    /// <summary>
    /// Three paths, all only when NowState is 0. After an end or reset, it restarts from zero with
    /// a countdown and also calls MusicGame.StartGame. When stopped mid-song, it resumes after a
    /// countdown without StartGame. While playing, it pauses at once. startTime is reset on every
    /// resume, so the elapsed time in results counts from the last resume.
    /// </summary>
    public void OnClickPlay() {
        if(NowState==0){
            if(isEnd){
                //重新播放
                ResetPlayProgress();
                isEnd= false;
                UIManage.Single.countBackwardsPanel.StartCountBackwards(()=>{
                    btnPlay.transform.GetChild(0).gameObject.SetActive(true);
                    aSource.Play();
                    UIManage.Single.MusicGame.StartGame();
                    UIManage.Single.MusicGame.Play();
                    isStart = true;
                    btn1.transform.parent.parent.gameObject.SetActive(false);
                    btn25.transform.parent.parent.gameObject.SetActive(false);
                    startTime = Time.time;
                });
            }else if(!isStart){
                //重新开始
                UIManage.Single.countBackwardsPanel.StartCountBackwards(()=>{

                    btnPlay.transform.GetChild(0).gameObject.SetActive(true);
                    UIManage.Single.MusicGame.Play();
                    aSource.Play();
                    isStart = true;
                    btn1.transform.parent.parent.gameObject.SetActive(false);
                    btn25.transform.parent.parent.gameObject.SetActive(false);
                    startTime = Time.time;
                });
            }else{
                //暂停中
                isStart = false;
                aSource.Pause();
                btnPlay.transform.GetChild(0).gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Prepares the screen for a new song before its files load. aSource is taken from
    /// MusicManage.bgm, and the load callbacks assign the clip to it. The back stack gets Break,
    /// mode picks the default speed, and difficulty sets the star count.
    /// </summary>
    public void Initialized(MusicVO music, int mode,int difficulty) {
        if (starList == null) {
            starList = new List<GameObject> ();
        }
        nowMode =mode;
        StaticData.typeDifficulty = mode;
        StaticData.PushBackStack(Break);
        nowMusic = music;
        aSource = MusicManage.bgm;
        now = new pointinfo();
        dotA = new pointinfo();
        togPointA.isOn = false;
        togPointB.isOn = false;
        A2B = false;
        pointA.gameObject.SetActive(false);
        pointB.gameObject.SetActive(false);
        isEnd = false;
        Name.text = music.name;
        AddStar(difficulty);
        togmusic.isOn = true;
        // togBgm is switched on and later off again, and drum.IsOpen and isDurm are set explicitly
        // as well. The net effect is drum closed and its toggle off, whether or not the listener
        // fired.
        togBgm.isOn = true;

        btnPlay.transform.GetChild(0).gameObject.SetActive(false);
        drum.startListen();
        UIManage.Single.MusicGame.OnNoteHit = GetNoteResult;
        UIManage.Single.MusicGame.nowState = 1;
        UIManage.Single.MusicGame.SetNoteTrigger(PlayMute);
        aSource.pitch = 1f;
        PlaySpeed = 1;
        knob = 0;
        isStart = false;
        drum.isShow = true;
        drum.SetShowResult(-1);

        drum.IsOpen = true;
        togBgm.isOn = false;
        drum.IsOpen = false;
        UIManage.Single.MusicGame.notePanel.isDurm = false;
        lastMeter = 0;
        comber.Number = 0;
        meterKnob=0;
        meterNum=1;

        Debug.Log("mode"+mode);
        //练习模式设置默认速度
        switch (mode) {
        case 0:
            Speed = 1f;
            break;
        case 1:
            Speed = 1f;
            speedState = 1f;
            break;
        case 2:
            Speed = 2f;
            break;
        case 3:
            Speed = 3f;
            break;
        case 4:
            Speed = 4f;
            break;
        case 5:
            break;
        }
        Debug.Log("Speed"+Speed);
        btn1.transform.parent.parent.gameObject.SetActive(nowMode==0);
        btn25.transform.parent.parent.gameObject.SetActive(nowMode==0);
        IsShowComber = true;
        UIManage.Single.MusicGame.notePanel.isDurm = togBgm.isOn;
    }
    /// <summary>
    /// i[0] above 0 counts as a hit: the combo grows and the highest combo is kept. Anything else
    /// breaks the combo and takes one point from score, stopping at 0. Example: three hits then a
    /// miss leave maxComber 3 and the combo at 0.
    /// </summary>
    public void GetNoteResult(params int[] i){
        //如果操作不接受则停止计算连击总数
        if (!IsShowComber)
            return;
        drum.SetShowResult(i);
        if (i[0] > 0)
        {
            comber.Number++;
            maxComber = comber.Number > maxComber ? comber.Number : maxComber;
        }
        else
        {
            if (score > 0) score--;
            comber.Number = 0;
        }
    }
    
    /// <summary>
    /// With the mute toggle on, this shows drum hits for notes that play automatically. Under E14
    /// each incoming index 0–9 maps to one or two drum pads, for example 2 to pads 0 and 3, and 8
    /// to pads 12 and 13. Other indices show nothing. Under E10 the index is passed through
    /// unchanged, and under E17 nothing is shown.
    /// </summary>
    private void PlayMute(params int[] i){
        if (togMute.isOn) {
            int j = i [0];

            switch (MidiInputNum.type) {

            case EMidiType.E17:
                break;
            case EMidiType.E14:
                Debug.Log ("E14状态自动播放:" + j);
                if (j == 0) {
                    j = 2;
                    drum.ShowDrumHit (j);
                } else if (j == 1) {
                    j = 0;
                    drum.ShowDrumHit (j);
                } else if (j == 2) {
                    j = 0;
                    drum.ShowDrumHit (j);
                    j = 3;
                    drum.ShowDrumHit (j);
                } else if (j == 3) {
                    j = 5;
                    drum.ShowDrumHit (j);
                    j = 4;
                    drum.ShowDrumHit (j);
                } else if (j == 4) {
                    j = 6;
                    drum.ShowDrumHit (j);
                } else if (j == 5) {
                    j = 7;
                    drum.ShowDrumHit (j);
                } else if (j == 6) {
                    j = 8;
                    drum.ShowDrumHit (j);
                } else if (j == 7) {
                    j = 9;
                    drum.ShowDrumHit (j);
                } else if (j == 8) {
                    j = 12;
                    drum.ShowDrumHit (j);
                    j = 13;
                    drum.ShowDrumHit (j);
                } else if (j == 9) {
                    j = 11;
                    drum.ShowDrumHit (j);
                } else {
                    j = -1;
                }
                break;
            case EMidiType.E10:
                Debug.Log ("E10状态自动播放:" + j);
                drum.ShowDrumHit (j);
                break;
            }
        }
    }

    /// <summary>
    /// Reads a local file synchronously. Anything whose text after the last '.' is not exactly
    /// "wav" is decoded as MP3 with NAudio, and written to temp.wav under persistentDataPath. That
    /// file is then loaded in its place.
    /// </summary>
    public void LocalLoadMusic(string url){
        string path = "file:///"+url;
        string[] urlParts = url.Split('.');
        if(!urlParts[urlParts.Length-1].Equals("wav"))//判断是否是wavu文件不是则转换格式
        {
            using (WWW www = new WWW(path)) {
                // The empty loop waits in place until the request finishes, so the method returns
                // only after the clip is assigned.
                while (!www.isDone) { }
                MemoryStream m = new MemoryStream(www.bytes);
                NAudio.Wave.WaveStream waveStream = new NAudio.Wave.Mp3FileReader(m);
                NAudio.Wave.WaveFileWriter.CreateWaveFile(Application.persistentDataPath +"/temp.wav", waveStream);
                path = "file:///"+Application.persistentDataPath +"/temp.wav";//找到音频文件目录
            }
        }
        using (WWW wwwMusic = new WWW(path)) {
            while (!wwwMusic.isDone) { }
            AudioClip musicClip = wwwMusic.audioClip;
            aSource.clip = musicClip;
            isloadFile = true;
            LoadComplete();
            LoadingScript.inst.Hide();
        }
    }

    /// <summary>
    /// Picks one of four callbacks by two tests: whether the extension is "wav", and whether the
    /// song is only being downloaded to disk or loaded for play.
    /// </summary>
    public void LoadMusic(string url, int type = 2,bool IsDownLoad=false){
        string[] urlParts = url.Split('.');
        if (!urlParts [urlParts.Length - 1].Equals ("wav"))  // 非wav格式
        {
            if (!IsDownLoad)
                UIManage.Single.WWWLoadFile (url, PCloadMusic, type);  // 非下载歌曲
            else 
                UIManage.Single.WWWLoadFile (url, DownLoadPCloadMusic, type);  // 下载歌曲(mp3转成wav流存储到本地)
            
        } else {
            if (!IsDownLoad)
                UIManage.Single.WWWLoadFile (url, LoadBgm, type); // 非下载歌曲
            else
                UIManage.Single.WWWLoadFile (url, DownLoadBgm, type); // 下载歌曲(wav格式文件直接下载到本地)
        }
    }
    
    public void LoadConfig(string url, int type = 2,bool IsDownLoad=false){
        if(IsDownLoad==false)
            UIManage.Single.WWWLoadFile(url, LoadJsonConfig,type); // 非下载歌曲
        else
            UIManage.Single.WWWLoadFile(url, DownLoadJsonConfig,type); // 下载歌曲
    }

    //下载歌曲 (mp3转成wav流存储到本地)
    void DownLoadPCloadMusic(object o){
        using (WWW wwwMusic = o as WWW) {
            MemoryStream m = new MemoryStream(wwwMusic.bytes);
            NAudio.Wave.WaveStream waveStream = new NAudio.Wave.Mp3FileReader(m);
            NAudio.Wave.WaveFileWriter.CreateWaveFile(Application.persistentDataPath +"/temp.wav", waveStream);// 歌曲文件存储到本地
            UIManage.Single.WWWLoadFile(Application.persistentDataPath +"/temp.wav", DownLoadBgm,1);
            LoadingScript.inst.Hide();
        }
    }

    //非下载歌曲 (mp3转成wav后加载)
    void PCloadMusic(object o){
        using (WWW wwwMusic = o as WWW) {
            MemoryStream m = new MemoryStream(wwwMusic.bytes);
            NAudio.Wave.WaveStream waveStream = new NAudio.Wave.Mp3FileReader(m);
            NAudio.Wave.WaveFileWriter.CreateWaveFile(Application.persistentDataPath +"/temp.wav", waveStream);// 歌曲文件存储到本地
            UIManage.Single.WWWLoadFile(Application.persistentDataPath +"/temp.wav", LoadBgm,1);
            LoadingScript.inst.Hide();
        }
    }

    // 下载歌曲(wav格式文件直接下载到本地)
    void DownLoadBgm(object o){
        using (WWW wwwMusic = o as WWW) {
            string[] urlParts = wwwMusic.url.Split('.');
            string musicPath = Application.persistentDataPath + "/" + StaticData.onelevelIndex + "/" + StaticData.twolevelIndex;
            if (!GlobalTool.FileIsExist(musicPath, 1)) // 如果不存在该文件夹，创建该文件夹
                GlobalTool.CreateFolder(musicPath);
            musicPath = musicPath + "/" + StaticData.MusicID + '.' + urlParts[urlParts.Length - 1];
            bool bIsOK = GlobalTool.WriteJsonFile(musicPath, wwwMusic.bytes);// 歌曲文件存储到本地
            Debug.Log("DownLoadBgmIsOK:" + musicPath + "|" + bIsOK);
            LoadingScript.inst.Hide();
            UIManage.Single.basePracticePanel.ThreeLevelDirBox.transform.GetChild(UIManage.Single.basePracticePanel.DownLoaditem+1).GetComponent<ItemThreeLevel>().DownLoadBtn.enabled=false;
            UIManage.Single.basePracticePanel.ThreeLevelDirBox.transform.GetChild(UIManage.Single.basePracticePanel.DownLoaditem+1).GetComponent<ItemThreeLevel>().DownLoadBtn.GetComponent<Image>().color = new Color(0.25f,0.25f,0.25f,1);
            UIManage.Single.basePracticePanel.ThreeLevelDirBox.transform.GetChild(UIManage.Single.basePracticePanel.DownLoaditem+1).GetComponent<ItemThreeLevel>().InsertBtn.gameObject.SetActive(true);
        }
    }


    //loadMusic
    public void LoadBgm(object o){
        using (WWW wwwMusic = o as WWW) {
            AudioClip got = wwwMusic.audioClip;
            aSource.clip = got;
            isloadFile = true;
            LoadComplete();
            LoadingScript.inst.Hide();
        }
    }

    /// <summary>
    /// 视图滚动停止监听
    /// </summary>
    public void OnScrollViewValueChange(){
        for(int i=0;i<nowScore.config.Count-1;i++){
            if(1f-Mathf.Abs(nowScore.config[i+1].posy*imageScale)/(imageHight-showHight)<scrollView.verticalNormalizedPosition){
                if(1f-Mathf.Abs(nowScore.config[i].posy*imageScale)/(imageHight-showHight)>scrollView.verticalNormalizedPosition){
                    float f = (1f-Mathf.Abs(nowScore.config[i+1].posy*imageScale)/(imageHight-showHight))+(1f-Mathf.Abs(nowScore.config[i].posy*imageScale)/(imageHight-showHight));
                    if(f/2>scrollView.verticalNormalizedPosition){
                        scrollView.verticalNormalizedPosition = (1f-Mathf.Abs(nowScore.config[i+1].posy*imageScale)/(imageHight-showHight));
                    }else{
                        scrollView.verticalNormalizedPosition = (1f-Mathf.Abs(nowScore.config[i].posy*imageScale)/(imageHight-showHight));
                    }
                }
            }
        }

    }

    // 下载json文件
    void DownLoadJsonConfig(object o){
        using (WWW wwwConfig = (o as WWW)) {
            string configPath = Application.persistentDataPath + "/" + StaticData.onelevelIndex + "/" + StaticData.twolevelIndex;
            if (!GlobalTool.FileIsExist(configPath, 1)) // 如果不存在该文件夹，创建该文件夹
                GlobalTool.CreateFolder(configPath);
            configPath = configPath + "/" + StaticData.MusicID + ".json";
            bool bIsOK = GlobalTool.WriteJsonFile(configPath, wwwConfig.bytes);// 存储到本地
            Debug.Log("DownLoadJsonConfigIsOK:" + configPath + "|" + bIsOK);
        }
    }
     
    //loadConfig
    void LoadJsonConfig(object o){
        using (WWW wwwConfig = o as WWW) {

            Dictionary<string,System.Object> data = Json.Deserialize(wwwConfig.text) as Dictionary<string,System.Object>;// 读到的谱面数据
            List<System.Object> config = data["config"] as List<System.Object>;

            nowScore = new MusicScore();
            nowScore.pai = float.Parse(data["pai"] as string, CultureInfo.InvariantCulture);
            nowScore.note = int.Parse(data["note"] as string);
            nowScore.meter = int.Parse(data["meter"] as string);
            nowScore.delaytime = float.Parse(data["delaytime"] as string, CultureInfo.InvariantCulture);
            nowScore.config = new List<NoteSet>();

            for (int i = 0; i < config.Count; i++) // 统一谱面步伐数据
            {
                Dictionary<string,System.Object> noteConfig = config[i] as Dictionary<string,System.Object>;
                NoteSet noteSet ;
                noteSet = new NoteSet ();
                noteSet.posy = float.Parse(noteConfig ["posy"] as string, CultureInfo.InvariantCulture);
                noteSet.posx = new List<float[]> ();
                // posx holds "start|end" pairs separated by commas. Example: "100|220,220|340"
                // gives two notes, spanning 100–220 and 220–340.
                string[] strx = (noteConfig ["posx"] as string).Split (new char[]{ ',' });
                for(int j = 0 ;j<strx.Length;j++){
                    float[] x = new float[2];
                    string[] xyi = strx[j].Split(new char[]{'|'});
                    x[0] = float.Parse(xyi[0], CultureInfo.InvariantCulture);
                    x[1] = float.Parse(xyi[1], CultureInfo.InvariantCulture);
                    noteSet.posx.Add(x);
                }
                nowScore.config.Add(noteSet);
            }
            nowScore.notes = data ["notes"];
            interval = 60f/nowScore.pai*nowScore.note;
            lastTime = nowScore.delaytime;

            // A chart with BeatConfig is treated as new-format. Its nested entries are flattened
            // in order into the parallel list_ fields. The timing routine indexes them by knob, so
            // flattened entries line up one-to-one with cursor steps across all pages. Example
            // entry: pai 90 and note 3 give 60 / 90 * 3 = 2 s.
            if(data.ContainsKey("BeatConfig")){
                bool_IsNewMusic=true;
                List<System.Object> BeatConfig = data["BeatConfig"] as List<System.Object>;
                nowScore.BeatConfig = fun_AnalysisBeatConfig(BeatConfig);
                nowScore.list_Pai = new List<float>();
                nowScore.list_note = new List<int>();
                nowScore.list_meter = new List<int>();
                nowScore.list_delaytime = new List<float>();
                nowScore.list_everyNoteTime = new List<float>();
                for (int i = 0; i < nowScore.BeatConfig.Count; i++)
                {
                    List<Dictionary<string, string>> list_dic = nowScore.BeatConfig[i];
                    for (int j = 0; j < list_dic.Count; j++)
                    {
                        Dictionary<string, string> dic_drumSet = list_dic[j];
                        float tempPai = float.Parse(dic_drumSet["pai"], CultureInfo.InvariantCulture);
                        int tempNote = int.Parse(dic_drumSet["note"]);
                        int tempMeter = int.Parse(dic_drumSet["meter"]);
                        float tempDelaytime = float.Parse(dic_drumSet["delaytime"].ToString(), CultureInfo.InvariantCulture);
                        float tempEveryNoteTime = 60 / tempPai * tempNote;
                        //添加到集合，方便使用
                        nowScore.list_Pai.Add(tempPai);
                        nowScore.list_note.Add(tempNote);
                        nowScore.list_meter.Add(tempMeter);
                        nowScore.list_delaytime.Add(tempDelaytime);
                        nowScore.list_everyNoteTime.Add(tempEveryNoteTime);
                    }
                }
                // In new-format charts, the lead-in comes from the first flattened entry instead
                // of the top-level delaytime.
                lastTime = nowScore.list_delaytime[0];
            }
            else{
                bool_IsNewMusic=false;
            }
        }
        // The note game gets the chart's notes and lead-in, and only then is the config flag set.
        UIManage.Single.MusicGame.SelectMusic(nowMusic,Speed, nowScore.notes,lastTime);
        isloadConfig = true;
        LoadComplete();
    }

    /// <summary>
    /// Converts 1920-based chart coordinates to UI units. Example: a 960-wide display gives
    /// imageScale 0.5, so x 400 becomes 200.
    /// </summary>
    public void SetAnchoredPos(RectTransform tran, float x, float y)
    {
        tran.anchoredPosition = new Vector2(x * imageScale, y * imageScale);
    }

    /// <summary>
    /// Loads the score image synchronously and sizes it to the root UI width. The height keeps the
    /// texture's aspect ratio and is truncated to an int. Example: width 1280 and a 1920×5760
    /// texture give a height of 3840 and an imageScale of 0.667.
    /// </summary>
    public void LocalLoadNowScore(string url = "Local"){
        using (WWW www = new WWW ("file:///"+url)) {
            while (!www.isDone) { }
            string[] urlParts = www.url.Split('.');

            float width = UIManage.Single.GetComponent<RectTransform>().rect.width;
            imageScale = width / 1920;
            imageHight = (int)(width / www.texture.width * www.texture.height);
            imgScore.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width);
            imgScore.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, imageHight);
            imgScore.texture = www.texture;
            isloadPng = true;
            LoadComplete();
        }
    }

    /// <summary>
    /// Play path: sizes the image to its parent's width, using the same aspect rule as
    /// LocalLoadNowScore, then sets the image flag. Download path: only writes the image file next
    /// to the audio and chart, and no flag is set.
    /// </summary>
    public void LoadNowScore(string url, int type = 2,bool IsDownLoad=false)
    {
        if (IsDownLoad==false)// 非下载歌曲
        UIManage.Single.WWWLoadFile (url, (o) => {
            using (WWW www = o as WWW){
                float width = imgScore.transform.parent.GetComponent<RectTransform>().rect.width;
                imageScale = width / 1920;
                imageHight = (int)(width / www.texture.width * www.texture.height);
                imgScore.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width);
                imgScore.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, imageHight);
                imgScore.texture = www.texture;
                isloadPng = true;
                LoadComplete();
            }
        }, type);
        else{// 下载歌曲，只下载谱面图片到本地
            UIManage.Single.WWWLoadFile(url, (o) => {
                using (WWW www = o as WWW)
                {
                    string[] urlParts = www.url.Split('.');
                    string imgPath = Application.persistentDataPath + "/" + StaticData.onelevelIndex + "/" + StaticData.twolevelIndex;
                    if (!GlobalTool.FileIsExist(imgPath, 1))// 如果不存在该文件夹，创建该文件夹
                        GlobalTool.CreateFolder(imgPath);
                    // 图片文件存储到本地
                    imgPath = imgPath + "/" + StaticData.MusicID + '.' + urlParts[urlParts.Length - 1];
                    bool bIsOK = GlobalTool.WriteJsonFile(imgPath, www.bytes);
                    Debug.Log("LoadNowScoreIsOK:" + imgPath + "|" + bIsOK);

                }
            }, type);
            return;
        }
    }

    void resetInfo(){
    }

    /// <summary>
    /// Returns isStart, which is true while playback is running.
    /// </summary>
    public bool GetNowMusicIsOver(){
        return isStart;
    }

    /// <summary>
    /// Does nothing while stopped or paused, so the counters freeze until OnClickPlay sets isStart
    /// again.
    /// </summary>
    private void Update()
    {
        if (!isStart)
            return;

        if (bool_IsNewMusic)
            fun_NewMusicDataCount();
        else
            fun_OldMusicDataCount();

    }
    /// <summary>
    /// meterNum is the beat within the current measure and wraps modulo note. meterKnob counts
    /// whole measures. PlayFirst lets GoToPointA skip the single metronome click that would fall
    /// right after a jump.
    /// </summary>
    private int meterNum,meterKnob;
    private bool isloadFile,isloadPng,isloadConfig;
    private bool PlayFirst;
    /// <summary>
    /// 开始计算谱面数据（新版）
    /// </summary>
    void fun_NewMusicDataCount()
    {
        //判断音乐是否结束
        if (!aSource.isPlaying) {
            btnPlay.transform.GetChild (0).gameObject.SetActive (false);
            isStart=false;
            isEnd = true;
        }

        //移动线
        if (!float.IsNaN(aSource.time)) {
            // One beat is the note's duration divided by its note count. The point animation gets
            // half a beat and the time since the last beat. Example: 2 s and note 4 give 0.5 s
            // beats and a 0.25 s move time.
            float lineMoveTime = nowScore.list_everyNoteTime[knob]/2/nowScore.list_note[knob];// 线运动时间（总时间的一半因为两帧算一个音）
            float lineMovedTime = 0;// 已经运动了的时间
            for (int i = 0; i < knob; i++)
                lineMovedTime += nowScore.list_everyNoteTime[i];
            float timeAdd = (aSource.time - lineMovedTime) % (nowScore.list_everyNoteTime[knob]/nowScore.list_note[knob]);
            lAPoint.RefreshPoint(lineMoveTime, timeAdd, aSource.pitch);
        }
        //节拍器
        if (aSource.time - lastMeter - nowScore.list_delaytime[knob]  >= nowScore.list_everyNoteTime[knob]/nowScore.list_note[knob])// 节拍器
        {
            if (togMetron.isOn)
            {
                if (PlayFirst == true) {//避免前端档下checkBox播放节拍器的问题
                    PlayFirst = false;
                } else {
                    MusicManage.Single.PlayMusic (1);
                }
            }

            lastMeter += nowScore.list_everyNoteTime[knob] / nowScore.list_note[knob];
            meterNum++;
            meterNum = meterNum % nowScore.list_note[knob];
            if (meterNum == 0)
                meterKnob++;
        }

        //音乐播放判断
        if (lastTime > 0)// 播放前等待
        {
            if (aSource.time < lastTime)
            {
                isDelay = true;
                return;
            }
            else
            {
                if (isDelay)// 重置
                {
                    isDelay = false;
                    knob = 0;
                    dotA.knob = now.knob;
                    dotA.page = now.page;
                    dotA.timeknob = knob;
                    meterNum = 1;
                }
            }
        }
        // f is the time at which the current note starts, relative to the lead-in. When knob has
        // run past the list, the last duration is reused.
        float f = 0;
        for (int i = 0; i < knob; i++)
        {
            f += nowScore.list_everyNoteTime[i];
        }

        float every_time;
        if (knob < nowScore.list_everyNoteTime.Count)
        {
            every_time = nowScore.list_everyNoteTime[knob];
        }
        else
        {
            every_time = nowScore.list_everyNoteTime[knob - 1];
        }
        if (aSource.time - f - nowScore.list_delaytime[knob] >= every_time)
        {
            // At the recorded B note with the loop engaged: if looping is on, jump back to A and
            // skip the rest of this frame. Otherwise both points are switched off, and play
            // carries on past B.
            if (A2B && dotB.isOn && now.page == dotB.page && now.knob == dotB.knob)// 判断是循环播放还是播放到结尾
            {
                if (IsPool)
                {
                    GoToPointA();
                    return;
                }
                else
                {
                    togPointA.isOn = false;
                    togPointB.isOn = false;
                    A2B = false;
                }
            }
            // B is on but not yet recorded, so the note that just finished becomes B and playback
            // jumps back to A at once. This engages the loop.
            if (dotB.isOn && !A2B)
            {
                dotB.knob = now.knob;
                dotB.page = now.page;
                dotB.timeknob = knob;
                GoToPointA();
                A2B = true;
            }
            else
            {
                // Moves to the next note, wrapping to the next page after the last note of a row.
                // Past the last page, play stops and rewinds. With looping on it restarts at once
                // through OnClickPlay; otherwise it reports a result.
                now.knob++;
                if (now.knob >= nowScore.config[now.page].posx.Count)
                {

                    now.page++;
                    now.knob = 0;


                    if (now.page >= nowScore.config.Count)
                    {
                        btnPlay.transform.GetChild(0).gameObject.SetActive(false);
                        isEnd = true;
                        isStart = false;
                        now = new pointinfo();
                        aSource.time = 0;
                        aSource.Pause();
                        base.StopAllCoroutines();

                        btn1.transform.parent.parent.gameObject.SetActive(nowMode==0);

                        if(IsPool)
                        {
                            OnClickPlay();
                            return;
                        }
                        PracticeResultPut(1);
                        return;
                    }
                    SetScrollViewVerticalValue(now.page);
                }
                knob++;
            }
            Debug.Log(this.IsPool + ":" + (now.page == dotB.page) + ":" + (now.knob - 1 == dotB.knob));
        }

        //移动线
        if (!float.IsNaN(aSource.time)&&knob<nowScore.list_everyNoteTime.Count)
        {
            float before_time = 0;
            for (int i = 0; i < knob; i++)
            {
                before_time += nowScore.list_everyNoteTime[i];
            }

            float progress = (aSource.time - before_time - lastTime) / nowScore.list_everyNoteTime[knob];

            float knobWidth = nowScore.config[now.page].posx[now.knob][1] - nowScore.config[now.page].posx[now.knob][0];
            float knobStart = nowScore.config[now.page].posx[now.knob][0];

            float lineX = progress * knobWidth + knobStart;
            SetAnchoredPos(Line, lineX, nowScore.config[now.page].posy);
        }
        // The first block of this routine has already cleared isStart when the clip stopped, so
        // Update stops calling here after this frame. The result is reported once.
        if (!aSource.isPlaying)
        {
            PracticeResultPut(1);
        }
    }

    /// <summary>
    /// 开始计算谱面数据（旧版）
    /// </summary>
    void fun_OldMusicDataCount()
    {
        if (!aSource.isPlaying) {
            btnPlay.transform.GetChild (0).gameObject.SetActive (false);
            isStart=false;
            isEnd = true;
        }

        if (!float.IsNaN(aSource.time)) {
                    
            float lineMoveTime = interval/2/nowScore.note;// 线运动时间
            float timeAdd = aSource.time%(interval/nowScore.note);
            lAPoint.RefreshPoint(lineMoveTime,timeAdd,aSource.pitch);
        }
        // After a backward seek, the clip time can be earlier than the last tick. Measures are
        // stepped back until lastMeter is no later than the clip time again.
        while (aSource.time-lastMeter<0) {
            meterKnob--;
            lastMeter = meterKnob*interval + interval*meterNum/nowScore.note;
        }
        if (aSource.time - lastMeter >= interval/nowScore.note) {
            if (togMetron.isOn) {
                if (PlayFirst == true) {
                    PlayFirst = false;
                } else {
                    MusicManage.Single.PlayMusic (1);
                }
            }

            // Rebuilds lastMeter from the measure and beat counters instead of adding a beat.
            // Example: interval 2, note 4, meterKnob 1 and meterNum 2 give 2 + 1 = 3 s.
            lastMeter = meterKnob*interval + interval*meterNum/nowScore.note;
            meterNum++;
            meterNum = meterNum%nowScore.note;
            if (meterNum == 0) {
                meterKnob += 1;
            }

        }

        if (lastTime > 0) {
            if (aSource.time<lastTime) {
                isDelay = true;
                return;
            } else {
                if (isDelay) {
                    isDelay = false;
                    knob = 0;
                    dotA.knob = now.knob;
                    dotA.page = now.page;
                    dotA.timeknob = knob;
                    meterNum = 1;
                    // Unlike the new-format routine, this one also ticks at the moment the lead-in
                    // ends.
                    if (togMetron.isOn) {
                        MusicManage.Single.PlayMusic (1);
                    }
                }
            }
        }


        // Note advance and A–B handling work the same way as in the new-format routine, with a
        // fixed duration of one interval per note.
        if (aSource.time - knob * interval - lastTime >= interval) {
            if(A2B&&dotB.isOn&&now.page == dotB.page&&now.knob == dotB.knob){
                if (IsPool) {
                    GoToPointA ();
                    return;
                } else {
                    togPointA.isOn = false;
                    togPointB.isOn = false;
                    A2B=false;
                }
            }
            if(dotB.isOn&&!A2B){
                dotB.knob = now.knob;
                dotB.page = now.page;
                dotB.timeknob = knob;
                GoToPointA ();
                A2B = true;
            }else {
                now.knob++;
                if (now.knob >= nowScore.config [now.page].posx.Count) {
                    now.page++;
                    now.knob = 0;
                    if (now.page >= nowScore.config.Count) {
                        btnPlay.transform.GetChild (0).gameObject.SetActive (false);
                        isEnd = true;
                        isStart = false;
                        now = new pointinfo ();
                        aSource.time = 0;
                        aSource.Pause ();
                        base.StopAllCoroutines ();

                        btn1.transform.parent.parent.gameObject.SetActive (nowMode == 0);

                        if (IsPool)
                            OnClickPlay ();
                        else
                            PracticeResultPut (1);
                        return;
                    }
                    SetScrollViewVerticalValue (now.page);
                }
                knob++;
            }
            Debug.Log (this.IsPool + ":" + (now.page == dotB.page) + ":" + (now.knob - 1 == dotB.knob));
        }
        // Same line formula with fixed notes. Example: interval 2, knob 3, lead-in 1 and time 7.5
        // give progress 0.25 of the current span.
        if (!float.IsNaN (aSource.time))
            SetAnchoredPos (Line, (aSource.time - knob * interval - lastTime) / interval * (nowScore.config [now.page].posx [now.knob] [1] - nowScore.config [now.page].posx [now.knob] [0]) + nowScore.config [now.page].posx [now.knob] [0], nowScore.config [now.page].posy);
        if (aSource.isPlaying == false) {
            PracticeResultPut (1);
        }
    }
    // 跳转到A点
    public void GoToPointA(){
        if(bool_IsNewMusic==true)
        {
            now.knob = dotA.knob;
            PlayFirst=true;
            float lastTime = 0;
            for (int i = 0; i < dotA.timeknob; i++)
            {
                lastTime += nowScore.list_everyNoteTime[i];
            }
            aSource.time = lastTime+ this.lastTime + 0.1f;
            meterKnob = dotA.meterKnob;
            meterNum = 0;
            float lastMeter = 0;
            // The measure count is used as an index into the per-note durations to rebuild the
            // time of the last tick.
            for (int j = 0; j < meterKnob; j++)
            {
                lastMeter += nowScore.list_everyNoteTime[j];
            }
            this.lastMeter = lastMeter;
            knob = dotA.timeknob;
            if (now.page != dotA.page)
            {
                now.page = dotA.page;
                SetScrollViewVerticalValue(now.page);
            }
            UIManage.Single.MusicGame.notePanel.ResetNote(lastTime + this.lastTime);
            UIManage.Single.MusicGame.notePanel.SetAllNoteCanPlay();
        }
        else{
            now.knob = dotA.knob;
            PlayFirst=true;
            // Old format: A's note starts at timeknob · interval after the lead-in, and the last
            // tick goes to the start of A's measure.
            aSource.time = this.dotA.timeknob*interval+lastTime+0.1f;
            meterKnob = dotA.meterKnob;
            meterNum = 0;
            lastMeter = meterKnob*interval;
            knob = dotA.timeknob;
            if(now.page != dotA.page){
                now.page = dotA.page;
                SetScrollViewVerticalValue(now.page);
            }
            UIManage.Single.MusicGame.notePanel.ResetNote(this.dotA.timeknob*interval+lastTime);
            UIManage.Single.MusicGame.notePanel.SetAllNoteCanPlay();
        }
    }

    /// <summary>
    /// The score is the truncated share of correct notes. Example: 45 correct out of 60 gives 75.
    /// It becomes 0 when fewer notes were judged than the chart holds, or when A–B was used. score
    /// &gt; 0 is passed as the pass flag to the result panel.
    /// </summary>
    public void PracticeResultPut(int success,string str=null){

        if (isUseA2B) {
            maxComber = 0;
            score = 0;
        }

        Debug.Log("correct=" + StaticData.correct + "noteNum=" + StaticData.noteNum + "miss=" + StaticData.miss);
        score = (int)((float)StaticData.correct / StaticData.noteNum * 100);
        if (StaticData.miss + StaticData.correct < StaticData.noteNum)
            score = 0;


        if(score<0 || isUseA2B)score = 0;


        if(str == null){
            if(StaticData.typeDifficulty.Equals(0)){
                if (bool_IsNewMusic)
                {
                    str = StaticData.Maxcombo.ToString() + "|" + ((int)(Time.time - startTime)).ToString() + "|" + nowScore.list_Pai[0].ToString("0.##") + "|" + score;
                }
                else
                {
                    str = StaticData.Maxcombo.ToString() + "|" + ((int)(Time.time - startTime)).ToString() + "|" + nowScore.pai.ToString("0.##") + "|" + score;
                }
            }else{
                str = StaticData.Maxcombo.ToString() +"|"+ StaticData.miss +"|"+ StaticData.correct+"|" +score;
            }
        }
        Debug.Log(StaticData.typeDifficulty);
        Debug.Log("=================GameOver");
        UIManage.Single.PracticePanel.ShowResult(nowMusic, StaticData.miss, StaticData.Maxcombo, score, score>0);
        Debug.Log(score);
    }

    /// <summary>
    /// Weighted score: result[2] earns 5, result[1] earns 2 and result[0] earns nothing, against 5
    /// per note. Example: 10 notes with counts [1, 3, 6] give (30 + 6) / 50, which is 72. The same
    /// zeroing rules apply, and the value is stored in StaticData.grade.
    /// </summary>
    public void PracticeResultPut(int success,int[] result, string str=null){

       if (isUseA2B)
            {
                maxComber = 0;
                score = 0;
            }

        int noteAll = StaticData.noteNum;

        score = (int)(100 * ((result[2] * 5f + result[1] * 2f) / (noteAll * 5f)));
        if (result[0] + result[1] + result[2] < StaticData.noteNum)
            score = 0;
        if (score < 0 || isUseA2B)
            score = 0;
        StaticData.grade = score;
        if (str == null)
        {
            if (StaticData.typeDifficulty.Equals(0))
            {
                if (bool_IsNewMusic)
                {
                    str = StaticData.Maxcombo.ToString() + "|" + ((int)(Time.time - startTime)).ToString() + "|"
                                                      + nowScore.list_Pai[0].ToString("0.##") + "|" + StaticData.grade.ToString();
                }
                else
                {
                    str = StaticData.Maxcombo.ToString() + "|" + ((int)(Time.time - startTime)).ToString() + "|"
                                                      + nowScore.pai.ToString("0.##") + "|" + StaticData.grade.ToString();
                }
            }
            else
            {
                str = StaticData.Maxcombo.ToString() + "|" + StaticData.miss + "|" + StaticData.correct + "|" + StaticData.grade.ToString();
            }
        }

        Debug.Log(StaticData.grade);
        Debug.Log(score);
    }

    /// <summary>
    /// Replaces the star row. Earlier copies are destroyed, then i copies of the template are
    /// parented under stars. An i of 0 or less leaves it empty.
    /// </summary>
    public void AddStar(int i){

        foreach (var v in starList) {
            Destroy (v);
        }
        starList.Clear ();
        for(int j = 0;j<i;j++){
            GameObject g = Instantiate(star);
            g.transform.SetParent(stars, false);
            g.SetActive(true);
            starList.Add(g);
        }
    }

    public void SetScrollViewVerticalValue(int i){
        StartCoroutine (IEScrollValueTo (i));
    }

    /// <summary>
    /// Eases toward the target row over about 0.5 s. Each step covers (end − current) · 2t of the
    /// remaining gap, so the steps grow as t rises. Example: at t = 0.25 the step covers half the
    /// gap. The final line lands exactly on the target.
    /// </summary>
    IEnumerator IEScrollValueTo(int i){
        float nowNum = scrollView.verticalNormalizedPosition;
        float endNum = (1f-Mathf.Abs(nowScore.config[i].posy*imageScale)/(imageHight-showHight));
        float t = 0;
        while(t<=0.5f){
            yield return new WaitForSeconds (Time.deltaTime);
            nowNum = scrollView.verticalNormalizedPosition;
            t+=Time.deltaTime;
            scrollView.verticalNormalizedPosition += (endNum - nowNum)*t*2;
        }
        scrollView.verticalNormalizedPosition = endNum;
    }

    /// <summary>
    /// Stopping all coroutines ends any running scroll animations. The drum stops listening, and it
    /// is hidden only when AndroidApp.single exists.
    /// </summary>
    private void OnDisable(){
        //把循环关了
        base.StopAllCoroutines();
        drum.EndListen();
        if(AndroidApp.single)drum.isShow = false;
    }

    /// <summary>
    /// Countdown callback from fun_ChangeMode that starts the note game in play state.
    /// </summary>
    private void StartPlayMusicGame(){
        UIManage.Single.MusicGame.nowState = MusicState.play;
        UIManage.Single.MusicGame.StartGame();
        UIManage.Single.MusicGame.ShowEvaluate(-1);
    }

    /// <summary>
    /// Leaves practice. The load flags are cleared so the next song must load all three resources
    /// again, and the shared bgm is rewound and paused.
    /// </summary>
    public void Break(){
        UIManage.Single.PracticePanel.Break();
        isloadConfig=isloadFile=isloadPng=false;
        MusicManage.bgm.time = 0;
        MusicManage.bgm.Pause();
        UIManage.Single.MusicGame.StopGame();
        UIManage.Single.MusicGame.OnNoteHit = null;
        UIManage.Single.MusicGame.gameObject.SetActive(false);
    }

    /// <summary>
    /// The three loads can finish in any order, and only the call that completes the set acts.
    /// Example: audio, then config, then image, where only the image call fires.
    /// </summary>
    void LoadComplete(){
        if(isloadFile && isloadPng && isloadConfig){
            OnEvent.Invoke(1);
            SetAnchoredPos(Line.GetComponent<RectTransform>(), nowScore.config[0].posx[0][0], nowScore.config[0].posy);
            SetScrollViewVerticalValue (0);
        }
    }

    /// <summary>
    /// Turns BeatConfig, a list of arrays of objects, into typed lists of string dictionaries. Each
    /// element is round-tripped: serialized with JsonMini, then deserialized with JsonFx.
    /// </summary>
    List<List<Dictionary<string, string>>> fun_AnalysisBeatConfig(List<object> data)
    {
        List<List<Dictionary<string, string>>> list_beatConfig = new List<List<Dictionary<string, string>>>();
        for (int i = 0; i < data.Count; i++)
        {
            String serJson = JsonMini.Json.Serialize(data[i]);
            object[] arr_openNote = JsonFx.Json.JsonReader.Deserialize<object[]>(serJson);
            list_beatConfig.Add(new List<Dictionary<string, string>>());
            for (int j = 0; j < arr_openNote.Length; j++)
            {
                string strJson = JsonMini.Json.Serialize(arr_openNote[j]);
                Dictionary<string, string> data_openNote = JsonFx.Json.JsonReader.Deserialize<Dictionary<string, string>>(strJson);
                list_beatConfig[i].Add(data_openNote);
            }
        }
        return list_beatConfig;
    }

    /// <summary>
    /// Hides the background object of every bottom drum button.
    /// </summary>
    public void SetBtnBGIsFalse()
    {
        for(int i =0 ;i<drum.btnBottom.Length;i++)
        {
            drum.btnBottom[i].bg.SetActive(false);
        }
    }
}
