/*
 * Runs one round of the note game. Awake routes note panel clicks into OnHitNote and connects the
 * MIDI parser's listener and message callback. SelectMusic clears notes and hands the song to the
 * parser, which plays itself once initialized; StartGame then starts the parser, and in play state
 * also the panel and the shared music source. OnHitNote tallies each hit result into Result,
 * combo, StaticData totals and HP. StopGame ends a round, whether from the back button or parser
 * message 2, showing the result panel when in play state and setting nowState back to 1.
 */
using NAudio.Midi;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MusicGameManage : MonoBehaviour
{
    /// <summary>
    /// Optional listener that gets each counted hit's result code before it is tallied.
    /// </summary>
    public IntArrayDelegate OnNoteHit;

    public NotePanel notePanel;

    /// <summary>
    /// Per-round tallies: slots 0, 1 and 2 count hits by result code, and slot 3 keeps the highest
    /// combo reached; Init and Awake replace it with a fresh array of four.
    /// </summary>
    public int[] Result;

    public Slider HpBar;

    public Transform Evaluate;

   
    /// <summary>
    /// Guards ShowEvaluateDelta so only one display loop runs; starting it again only pushes
    /// StartShowTime forward.
    /// </summary>
    private bool IsShowEva;

    private float StartShowTime;

    /// <summary>
    /// Last hit result code, which ShowEvaluateDelta shows every frame.
    /// </summary>
    private int nowShowState;

    /// <summary>
    /// Seconds an evaluation image stays before it is hidden or destroyed.
    /// </summary>
    public float ShowTime;

    public Button BtnBack;

    public AudioSource AudioS;

    public ParseMidBehaviour ParseSequenc;

    public Text textSpeed;

    public comboNumber combo;

    private MusicVO music;

    public PracticeResult result;
    public Image SkinGameBG;
    public Image SkinGameBGSplit;
    public Image[] SkinGuImageUIBox;
    public Image[] SkinClickImageUIBox;
    public Image[] SkinBGImageUIBox;
    public Image[] SkinDiaoLuoImageUIBox;
    public Image SkinMissImage;
    public Image SkinGoodImage;
    public Image SkinPerfectImage;

    public Image SkinResultBG;
    public Image SkinResultZhongPingFenImg;
    public Image SkinResultErrorCountImg;
    public Image SkinResultComboCountImg;
    public Image[] SkinResultBtnBGImg;
    public Image[] SkinResultGoodImg;
    public Image[] SkinResultInputImg;
    public Image[] SkinKeHuanGuaJian;

    public Image[] SkinStarImg; // 星星
    public Text SkinResultTopNameTxt;
    public Text[] SkinResultShowTxt;
    public Transform SkinResultReBtn;
    public Transform SkinResultBackBtn;
    public Image SkinGameBtnBack;



    /// <summary>
    /// While this is 1, ShowEvaluate returns early and SetNoteTrigger may replace the panel's
    /// trigger; StopGame always sets it back to 1.
    /// </summary>
    public int nowState;

    public bool IsSure;

    private void Awake()
    {
        nowState = 1;
        notePanel.ClickButton = OnHitNote;
        Result = new int[4];
        GetComponent<Canvas>().worldCamera = Camera.main;
        IsShowEva = false;
        ShowEvaluate(-1);
        HpBar.value = 100;


        BtnBack.onClick.AddListener(delegate ()
        {
            //点击停止
            StaticData.MusicIsPlayToOver = false;
            OnClickBreak();
        });


        // Uses the shared music source from MusicManage, the same one StartGame and StopGame drive
        // directly.
        this.AudioS = MusicManage.bgm;
        ParseSequenc = GetComponent<ParseMidBehaviour>();
        // Parsed notes go to the note panel, and parser status codes come back to
        // messageFromParse.
        ParseSequenc.listener = notePanel;
        ParseSequenc.sendMessage = messageFromParse;
    }

    public void SetSpeed(float speed)
    {
        // Higher speed gives notes less lead time: speed 2 leaves 3 seconds before each note, and
        // speed 5 leaves none.
        notePanel.secondsBeforeNote = 5 - speed;
        textSpeed.text ="x"+ speed.ToString();
    }

    public void SetNoteTrigger(IntArrayDelegate onTrigger)
    {
        if (nowState == 1)
        {
            notePanel.OnNoteTrigger = onTrigger;
        }
    }

    /// <summary>
    /// Prepares a round: clears notes, shows this object, and hands notes and music to the parser,
    /// which calls Play when it finishes initializing; the delay goes on to the note panel.
    /// </summary>
    public void SelectMusic(MusicVO music, float speed,object notes, float delaytime)
    {
        IsSure = false;
        notePanel.ClearAllNote();
        this.gameObject.SetActive(true);
        ParseSequenc.Initialized(notes, music, delegate ()
        {
            ParseSequenc.Play();
        });
        // The "##" format shows no digits for 0 and rounds fractions, so 1.5 shows as 2.
        textSpeed.text = speed.ToString("##");
        this.music = music;
        nowShowState = 1;
        SetChildActive(false);
        Debug.Log(delaytime);
        notePanel.delaytime = delaytime;
    }

    /// <summary>
    /// Resets HP, tallies and combo for a new round; StaticData totals are left as they are.
    /// </summary>
    public void Init()
    {
        HpBar.value = 100;
        Result = new int[4];
        notePanel.ClearAllNote();
        HpBar.value = 100f;
        combo.Number = 0;
    }

    public void StartGame()
    {
        Debug.Log("MidiPlay");
        this.ParseSequenc.Play();
        // The parser plays in any state, but the panel and music start only in play state.
        if (nowState == MusicState.play)
        {
            notePanel.Play();

            MusicManage.bgm.Play();
        }
    }

    public void Play()
    {
        this.ParseSequenc.isOnPlay = true;
    }

    public void PauseGame()
    {
    }

    /// <summary>
    /// The result panel reads Result and HP before HP is reset to 100, and any HP above zero is
    /// passed on as a pass.
    /// </summary>
    public void StopGame()
    {
        notePanel.ClearAllNote();
        this.ParseSequenc.Stop();
        MusicManage.bgm.time = 0;
        MusicManage.bgm.Pause();
        if (nowState == MusicState.play)
        {
            result.ShowResult(music, Result,HpBar.value > 0);
        }
        HpBar.value = 100f;

        ShowEvaluate(-1);
        nowState = 1;
    }

    /// <summary>
    /// The first value is a parser status code; only code 2 acts, and it stops the round only in
    /// play state.
    /// </summary>
    public void messageFromParse(params int[] me)
    {
        switch (me[0])
        {
            case 0:
                break;
            case 1:
                break;
            case 2:
                if (nowState == MusicState.play)
                    StopGame();
                break;
            case 3:
                break;
        }
    }

    public void OnClickBreak()
    {
        // Zero HP makes the result panel report a fail, and forcing play state makes StopGame show
        // that panel at all.
        HpBar.value = 0f;
        nowState = MusicState.play;
        StopGame();
    }

    public void OnHitNote(params int[] result)
    {
        // Hits count only while the game is in play state or practice has started.
        if (UIManage.Single.MusicGame.nowState != MusicState.play && !UIManage.Single.PracticePanel.practicePanel.isStart)
            return;
        if (OnNoteHit != null)
        {
            OnNoteHit(result[0]);
        }
        // Codes 2 and 1 both extend the combo and count as correct; code 0 is a miss that resets
        // the combo and costs 5 HP only in play state, so HP at 100 reaches 0 after 20 misses.
        switch (result[0])
        {
            case 2:
                combo.Number++;
                StaticData.Maxcombo = combo.Number > StaticData.Maxcombo ? combo.Number : StaticData.Maxcombo;
                StaticData.correct++;
                Result[2]++;
                break;
            case 1:
                combo.Number++;
                StaticData.correct++;
                StaticData.Maxcombo = combo.Number > StaticData.Maxcombo ? combo.Number : StaticData.Maxcombo;
                Result[1]++;
                break;
            case 0:
                StaticData.miss++;
                combo.Number = 0;
                Result[0]++;
                if (nowState == MusicState.play)
                   HpBar.value -= 5;
                break;
        }
        this.nowShowState = result[0];
        if (nowState == MusicState.play)
        {
            Debug.Log("Index：" + result[0]);
        }
        // Result[3] keeps this round's best combo, separate from the all-time StaticData.Maxcombo.
        Result[3] = Result[3] < combo.Number ? combo.Number : Result[3];
    }

    /// <summary>
    /// Destroy waits until the end of the frame, so the cached child count and indexes stay valid
    /// throughout the loop.
    /// </summary>
    public void CloseShowMGP()
    {
        int num = UIManage.Single.MusicGame.notePanel.ShowParent.childCount;
        StopAllCoroutines();
        for (int i = 0; i < num; i++)
        {
            Destroy(UIManage.Single.MusicGame.notePanel.ShowParent.GetChild(i).gameObject);
        }
    }

    /// <summary>
    /// Copies evaluation image `type` over bottom button `index`, scales it to 180 wide (a 360-wide
    /// image shrinks by half) and lifts it 30, then floats it up 300 units per second while alpha
    /// drops by one per second until ShowTime has passed.
    /// </summary>
    public IEnumerator ShowClickEvaluateDelta(int index, int type)
    {

        Transform btnT = UIManage.Single.MusicGame.notePanel.btnBottom[index].btn.transform;

        GameObject imgSprite = Instantiate(Evaluate.GetChild(type).gameObject);
        imgSprite.SetActive(true);
        imgSprite.transform.position = btnT.position;
        imgSprite.transform.SetParent(UIManage.Single.MusicGame.notePanel.ShowParent);
        imgSprite.transform.localScale = Vector3.one;
        Vector2 size = imgSprite.GetComponent<RectTransform>().sizeDelta;
        imgSprite.GetComponent<RectTransform>().sizeDelta = size * (180 / size.x);
        imgSprite.transform.localPosition += new Vector3(0, 30f, 0);

        float oldStartShowTime = Time.time;
        float a = 1.0f;
        while (true)
        {
            a -= Time.deltaTime;
            imgSprite.transform.localPosition += new Vector3(0, 300 * Time.deltaTime, 0);
            imgSprite.GetComponent<Image>().color = new Color(1, 1, 1, a);
            yield return 0;
            // Checked after the yield, so the image is drawn for at least one frame.
            if (Time.time - oldStartShowTime > ShowTime)

            {
                break;
            }
        }
        Destroy(imgSprite);
    }

    /// <summary>
    /// Shows the latest nowShowState every frame until ShowTime passes after the most recent start,
    /// then hides all images.
    /// </summary>
    private IEnumerator ShowEvaluateDelta()
    {
        StartShowTime = Time.time;
        if (!IsShowEva)
        {
            IsShowEva = true;
            while (true)
            {
                ShowEvaluate(nowShowState);
                yield return 0;
                if (Time.time - StartShowTime > ShowTime)

                {
                    break;
                }
            }
            ShowEvaluate(-1);
            IsShowEva = false;
        }
    }

    /// <summary>
    /// A negative i hides all three images; 0 to 2 shows exactly that one.
    /// </summary>
    public void ShowEvaluate(int i)
    {
        if (nowState == 1)
        {
            return;
        }
        this.Evaluate.GetChild(0).gameObject.SetActive(false);
        this.Evaluate.GetChild(1).gameObject.SetActive(false);
        this.Evaluate.GetChild(2).gameObject.SetActive(false);

        if (i >= 0)
            this.Evaluate.GetChild(i).gameObject.SetActive(true);
    }

    public void SetChildActive(bool isShow = false)
    {
        ShowEvaluate(-1);
        notePanel.ClearAllNote();
    }

    /// <summary>
    /// Stops popups and the evaluation loop so nothing keeps animating while the object is
    /// inactive.
    /// </summary>
    private void OnDisable()
    {
        StopAllCoroutines();
        ShowEvaluate(-1);
    }
}
