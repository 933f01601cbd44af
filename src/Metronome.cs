/*
 * Metronome screen. A bar of up to 16 MeterCell beats, a tempo from 10 to 500 and a note division
 * doubled or halved between 1 and 32 set the interval between beats. While playing, FixedUpdate
 * checks real time and Tick lights the next cell and plays its sound. Speed and MeterNum mirror
 * every change into metronomeSet, which LoadSet fills from metronome.json in persistent storage
 * and WriteSet saves on Break. ShowMetronomePanel registers Break on the back stack before loading
 * and showing the panel.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System;

public class Metronome : MonoBehaviour
{
    public const string JSONNAME = "metronome.json";
    public GameObject ChartPlane;
    public MeterCell MeterPrefab;
    public Button btnNotePlus;
    public Button btnNoteMinus;
    public Button btnMeterPlus;
    public Button btnMeterMins;
    public Button btnSpeedtext;

    List<MeterCell> CellList;
    public Text speedtext;
    public RotationButton btnRotation;
    /// <summary>
    /// 速度
    /// </summary>
    int speed;
    public Button btnSpeedPlus;
    public Button btnSpeedMinus;

    public Button btnPlay;
    public Button btnBreak;

    public Text textTime;
    public Text textMeter;

    /// <summary>
    /// 小节拍数
    /// </summary>
    int meterNum;
    /// <summary>
    /// 音阶间隔时间
    /// </summary>
    float blankingTime;
    /// <summary>
    /// 是否播放
    /// </summary>
    public bool isPlay;

    public GameObject imgPause;
    public GameObject LightLine;

    /// <summary>
    /// 当前播放下标
    /// </summary>
    int PlayIndex;

    public Dictionary<string, object> metronomeSet;


    public int Speed
    {
        get { return speed; }
        set
        {
            speedtext.text = value.ToString();
            speed = value;
            // Values are stored as strings, matching what SetValue parses back with int.Parse.
            metronomeSet["speed"] = value.ToString();
        }
    }

    public int MeterNum
    {
        get { return meterNum; }
        set
        {
            meterNum = value;
            // The label reads cells over note value, so 4 cells at MeterNum 8 shows 4/8.
            textMeter.text = CellList.Count + "/" + meterNum;
            metronomeSet["note"] = value.ToString();
        }
    }

    private void Awake()
    {
        // metronomeSet must exist before Speed is set, because the setter writes into it.
        metronomeSet = new Dictionary<string, object>();
        metronomeSet.Add("speed", "100");
        metronomeSet.Add("note", "4");
        metronomeSet.Add("meter", null);

        Speed = 100;
        btnRotation.OnChangeButton = ChangeSpeed;
        CellList = new List<MeterCell>();
        btnNotePlus.onClick.AddListener(() => { AddCellList();});
        btnNoteMinus.onClick.AddListener(DeleteCellList);
        btnSpeedPlus.onClick.AddListener(SlowDown);
        btnSpeedMinus.onClick.AddListener(SpeedUp);
        btnMeterPlus.onClick.AddListener(AddMeter);
        btnMeterMins.onClick.AddListener(MinusMeter);
        btnPlay.onClick.AddListener(PlayMeter);
        // Pops the back-stack entry that ShowMetronomePanel pushed, then leaves through Break.
        btnBreak.onClick.AddListener(()=> {StaticData.PopBackStack(); Break();});

        btnSpeedtext.onClick.AddListener(() =>
        {
            // Keypad edits set Speed on each digit; only confirming also recalculates the beat
            // interval.
            UIManage.Single.inputPanel.ShowNumInput(Speed, speedtext.transform, (int[] a) => { Speed = a[0]; }, (int[] a) => { Speed = a[0]; ChangeTime(); });

        });
        // Assigned last because the setter reads CellList.Count.
        MeterNum = 4;
    }

    private void OnEnable()
    {
        StartCoroutine(RefreshTime());
    }

    private void Start()
    {
        LightLine.SetActive(false);
    }

    /// <summary>
    /// 按照按钮状态增加基础声音上限为16
    /// </summary>
    /// <param name="state"></param>
    void AddCellList(int state = 2)
    {
        if (CellList.Count >= 16) { return; }
        // Layout depends on the count before adding: the first cell is pushed off centre by right
        // padding 650, two cells are spaced 350 apart, and three or more use spacing 20.
        if (CellList.Count == 0)//当添加第一个格子的时候需要调整布局
        {
            //改变布局起始位置
            ChartPlane.GetComponent<HorizontalLayoutGroup>().padding.right = 650;
        }
        else if (CellList.Count == 1)//恢复常规布局
        {
            //改变布局起始位置
            ChartPlane.GetComponent<HorizontalLayoutGroup>().padding.right = 0;
            ChartPlane.GetComponent<HorizontalLayoutGroup>().spacing = 350;
        }
        else//恢复常规间隙
        {
            //改变布局起始位置
            ChartPlane.GetComponent<HorizontalLayoutGroup>().padding.right = 0;
            ChartPlane.GetComponent<HorizontalLayoutGroup>().spacing = 20;
        }
        MeterCell cell = Instantiate(MeterPrefab.gameObject, Vector3.zero, Quaternion.identity).GetComponent<MeterCell>();
        cell.gameObject.SetActive(true);
        cell.transform.localScale = transform.root.localScale;
        cell.transform.SetParent(ChartPlane.transform);

        cell.nowState = state;
        CellList.Add(cell);
        textMeter.text = CellList.Count + "/" + meterNum;
        ChangeTime();

    }

    /// <summary>
    /// 删除一个基础声音
    /// </summary>
    void DeleteCellList()
    {

        // At least one cell always remains; the layout cases mirror AddCellList for the count left
        // after removal.
        if (CellList.Count <= 1) { return; }
        if (CellList.Count == 2)//当两个个格子的时候需要调整布局
        {
            //改变布局起始位置
            ChartPlane.GetComponent<HorizontalLayoutGroup>().padding.right = 650;
        }
        else if (CellList.Count == 3)//3个格子恢复常规布局
        {
            //改变布局起始位置
            ChartPlane.GetComponent<HorizontalLayoutGroup>().padding.right = 0;
            ChartPlane.GetComponent<HorizontalLayoutGroup>().spacing = 350;
        }
        else//恢复常规间隙
        {
            //改变布局起始位置
            ChartPlane.GetComponent<HorizontalLayoutGroup>().padding.right = 0;
            ChartPlane.GetComponent<HorizontalLayoutGroup>().spacing = 20;
        }

        int index = CellList.Count - 1;
        MeterCell cell = CellList[index];

        Destroy(cell.gameObject);
        CellList.RemoveAt(index);
        textMeter.text = CellList.Count + "/" + meterNum;
        ChangeTime();
    }

    /// <summary>
    /// 降低速度
    /// </summary>
    void SlowDown()
    {
        if (Speed > 10) { Speed--; }
        else { Speed = 10; }
        ChangeTime();
    }

    /// <summary>
    /// 增加速度
    /// </summary>
    void SpeedUp()
    {
        if (speed < 500) { Speed++; }
        else { Speed = 500; }
        ChangeTime();
    }

    void AddMeter()
    {
        // Doubling stops at exactly 32 and halving at exactly 1, so from the default 4 the
        // reachable values are 1, 2, 4, 8, 16 and 32.
        if (MeterNum == 32) { return; }
        MeterNum = MeterNum * 2;
        ChangeTime();
    }

    void MinusMeter()
    {
        if (MeterNum == 1) { return; }
        MeterNum = MeterNum / 2;
        ChangeTime();
    }

    void PlayMeter()
    {
        // tickTime 0 tells Tick that the next beat starts a new run and must take a fresh time
        // reference.
        tickTime = 0;
        isPlay = !isPlay;
        imgPause.SetActive(isPlay);

        if (isPlay)
        {
            // StopAllCoroutines also ends the clock coroutine, so RefreshTime is restarted in both
            // branches.
            StopAllCoroutines();
            StartCoroutine(RefreshTime());
            LightLine.SetActive(true);
        }
        else
        {
            if (PlayIndex < CellList.Count)
            { CellList[PlayIndex].ISShowPlaying(false); }
            StopAllCoroutines();
            StartCoroutine(RefreshTime());
            LightLine.SetActive(false);
        }

    }

    /// <summary>
    /// Coroutine-driven beat loop: plays cell states 1 to 3 as sound indexes 0 to 2, skips the
    /// sound for state 0, and waits blankingTime between cells.
    /// </summary>
    IEnumerator Music()
    {
        PlayIndex = 0;

        while (true)
        {
            if (PlayIndex >= CellList.Count) { PlayIndex = 0; }
            if (CellList[PlayIndex].nowState != 0)
            {
                MusicManage.Single.PlayMusic(CellList[PlayIndex].nowState - 1);
            }
            CellList[PlayIndex].ISShowPlaying(true);
            yield return new WaitForSeconds(blankingTime);
            if (PlayIndex < CellList.Count)
            { CellList[PlayIndex].ISShowPlaying(false); }
            PlayIndex++;
        }
    }

    /// <summary>
    /// 改变声音的播放间隔
    /// </summary>
    void ChangeTime()
    {
        // Interval in seconds is 60 / speed / meterNum * 4: at speed 100 and MeterNum 4 that is
        // 0.6 s, and at MeterNum 8 it halves to 0.3 s.
        blankingTime = 60f / speed / meterNum*4;
    }

    void ChangeSpeed(float delta)
    {
        // Drag deltas under 1 or over 300 degrees are ignored; the rest move Speed by half the
        // truncated delta, so 7.8 adds 3 and -5.2 subtracts 2, then clamp to 10..500.
        if (Mathf.Abs(delta) > 300 || Mathf.Abs(delta) < 1) { return; }
        if (delta > 0)
        {
            Speed += (int)delta / 2;
            if (Speed > 500) { Speed = 500; }
        }
        else if (delta < 0)
        {
            Speed += (int)delta / 2;
            if (speed < 10) { Speed = 10; }
        }
        ChangeTime();
    }

    void OnDisable()
    {
        // Hiding the panel always stops playback, so showing it again starts paused.
        imgPause.SetActive(false);
        LightLine.SetActive(false);
        isPlay = false;
        StopAllCoroutines();
    }

    public void DeleteAllMeter()
    {
        for (int i = 0; i < CellList.Count; i++)
        {
            Destroy(CellList[i].gameObject);
        }
        CellList.Clear();
    }

    IEnumerator RefreshTime()
    {
        while (true)
        {
            // Refreshes every 10 seconds in 12-hour hh:mm form, so the shown minute can lag by up
            // to 10 seconds.
            textTime.text = DateTime.Now.ToString("hh:mm");
            yield return new WaitForSeconds(10f);
        }
    }

    public void LoadSet()
    {
        string path = Application.persistentDataPath + "/" + JSONNAME;
        using (WWW www = new WWW(path))
        {
            // With a saved file, cells are rebuilt in the SetValue callback; without one, four
            // cells at state 2 are created and saved at once.
            if (GlobalTool.FileIsExist(path))
            {
                UIManage.Single.WWWLoadFile(path, SetValue, 1);
            }
            else
            {
                AddCellList();
                AddCellList();
                AddCellList();
                AddCellList();
                WriteSet();
            }
        }
    }
    void SetValue(object o)
    {
        using (WWW www = o as WWW)
        {
            Debug.Log(www.text);
            DeleteAllMeter();
            // Replaces metronomeSet entirely; its values are strings and meter is a list of state
            // strings, as WriteSet wrote them.
            this.metronomeSet = JsonMini.Json.Deserialize(www.text) as Dictionary<string, object>;

            // The Speed and MeterNum setters write back into the new dictionary, and each saved
            // state re-adds one cell through AddCellList.
            Speed = int.Parse(metronomeSet["speed"] as string);
            MeterNum = int.Parse(metronomeSet["note"] as string);
            List<object> meter = metronomeSet["meter"] as List<object>;
            for (int i = 0; i < meter.Count; i++)
            { AddCellList(int.Parse(meter[i] as string)); }
        }

    }

    public object CellListToObjectList()
    {
        // Cells at states 2, 2, 3, 0 give the list "2", "2", "3", "0".
        List<string> list = new List<string>();
        for (int i = 0; i < CellList.Count; i++)
        {
            list.Add(CellList[i].nowState.ToString());
        }
        return list;
    }


    public void Break()
    {
        UIManage.Single.homePanel.gameObject.SetActive(true);
        this.gameObject.SetActive(false);
        WriteSet();
    }


    public void ShowMetronomePanel()
    {
        StaticData.PushBackStack(Break);
        LoadSet();
        this.gameObject.SetActive(true);
    }

    public void WriteSet()
    {
        // Refreshes meter from the current cells before serialising, so the file holds the bar on
        // screen.
        metronomeSet["meter"] = CellListToObjectList();
        string path = Application.persistentDataPath + "/" + JSONNAME;
        GlobalTool.WriteJsonFile(path, JsonMini.Json.Serialize(metronomeSet));
    }

    void FixedUpdate()
    {

        float timeMoment = Time.realtimeSinceStartup;
        // FixedUpdate runs at the physics step, so a beat fires on the first step after its
        // interval has elapsed.
        if (isPlay && CellList.Count > 0)
        {
            if (timeMoment - tickTime > blankingTime)
                Tick();
        }
    }

    void Tick()
    {
       
        if (tickTime > 0)
        {
            // Later beats advance tickTime by exactly one interval instead of reading the clock,
            // so a late step does not push every following beat later.
            tickTime += blankingTime;
            PlayIndex = PlayIndex >= CellList.Count ? 0 : PlayIndex;
            CellList[PlayIndex].ISShowPlaying(false);
            // Turns off the previous cell and moves to the next, wrapping to 0 after the last; an
            // index left past the end by deleted cells is wrapped first.
            PlayIndex = ((PlayIndex + 1 >= CellList.Count) ? 0 : PlayIndex + 1);
        }
        else
        {
            // The first beat after PlayMeter anchors tickTime to the current real time and sounds
            // the current cell without advancing.
            tickTime = Time.realtimeSinceStartup;
        }
        CellList[PlayIndex].ISShowPlaying(true);
        // Sound index is the state minus 1, so states 3, 2 and 1 map to 2, 1 and 0.
        MusicManage.Single.PlayMusic(CellList[PlayIndex].nowState - 1);
        Debug.Log("标准间隔：" + blankingTime + "           参照间隔："
            + tickTime + "          当前系统时间：" + DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss fff") + "          当前游戏时间：" + Time.realtimeSinceStartup + "         上一次游戏时间：" + lastRealTickTime + "           实际间隔" + (Time.realtimeSinceStartup - lastRealTickTime));
        lastRealTickTime = Time.realtimeSinceStartup;
    }
    float tickTime = -1f;
    float lastRealTickTime = -1f;
}
