/*
 * Spawns, moves and judges the falling notes for each lane and reports the results. Notes arrive
 * through OnNote or AddNote into one list per pad, and OnUpdate slides each note down by its
 * elapsed time. A hit through OnButtonClick compares a lane note with EndPosition and reports 2
 * for perfect or 1 for great through ClickButton, and a note that falls past the miss band reports
 * 0. Every removed note is logged in lastNote, and ResetNote replays that log to loop a section.
 * noteHave marks where the replayed notes begin in each lane, and MIDI hits reach ListMidiFunction
 * once Play hooks it into AndroidApp.single.
 */
using System;
using MidiFakeSequencer;
using UnityEngine;
using System.Collections.Generic;
using LitJson;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class NotePanel : MonoBehaviour, MidiFakeSequencer.Player.ITrackListener
{

    /// <summary>
    /// Raised with the lane index when a note reaches the line while moving, whether or not it is
    /// hit.
    /// </summary>
    public IntArrayDelegate OnNoteTrigger;
    /// <summary>
    /// Receives the judgement code: 2 for perfect, 1 for great, 0 for miss.
    /// </summary>
    public IntArrayDelegate ClickButton;

    /// <summary>
    /// One list per pad, kept in spawn order.
    /// </summary>
    private List<List<Note>> NoteList;
    public NoteBottomBtn[] btnBottom;//打击台的按钮  主要用于乐谱的判定
    public Transform NoteParent;
    public Transform ShowParent;

    public GameObject NotePrafeb;
    public Transform NoteStartPoint;
    public Transform EndPosition;
    /// <summary>
    /// Vertical distance from the spawn point to the hit line, set in Awake; a note covers it in
    /// secondsBeforeNote seconds.
    /// </summary>
    public float dic;

    /// <summary>
    /// The hit windows are in local y units measured from EndPosition, and a note more than
    /// missjusdge below the line is a miss.
    /// </summary>
    public float prefectJusdge = 1;
    public float greatjusdge = 2;
    public float missjusdge = 3;
    /// <summary>
    /// Lane mapped to how many notes it held when ResetNote ran; the replayed notes sit at that
    /// position and after it.
    /// </summary>
    private Dictionary<int, int> noteHave = new Dictionary<int, int>();
    /// <summary>
    /// 音符下落时间
    /// </summary>
    public float secondsBeforeNote
    {
        get;
        set;
    }

    public string trackName
    {
        get { return this.name; }
    }

    void Awake()
    {
        lastNote = new List<float[]>();
        isDestory = true;

        NoteList = new List<List<Note>>();
        for (int i = 0; i < btnBottom.Length; i++)
        {
            NoteList.Add(new List<Note>());
            btnBottom[i].buttonIndex = i;
            btnBottom[i].OnDown = OnButtonClick;
        }

        dic = Mathf.Abs(EndPosition.transform.localPosition.y - NoteStartPoint.localPosition.y);
        secondsBeforeNote = 3;
    }
    //按钮状态复原
    public void ResetBtnState()
    {
        for (int i = 0; i < btnBottom.Length; i++)
        {
            // Each pad needs a child named Image for this lookup to find it.
            btnBottom[i].transform.Find("Image").gameObject.SetActive(false);
        }
    }


    public void AddNote(int index, float startTime)
    {
        Debug.Log(index);
        if (index < 0)
        {
            return;
        }
        // Drops notes whose fall would already be over before time zero, for example startTime -4
        // with 3 seconds of fall.
        if (startTime+ secondsBeforeNote < 0) {
            return;
        }
        GameObject go = Instantiate(NotePrafeb);

        go.SetActive(true);
        go.transform.SetParent(NoteParent, false);
        go.transform.localRotation = Quaternion.identity;

        // Spawns above the pad's x on the start line, and delaytime is added to the stored start
        // so each note arrives that much later.
        go.GetComponent<Note>().SetStart(new Vector3(btnBottom[index].transform.localPosition.x, NoteStartPoint.localPosition.y, 0), startTime + delaytime, index);
        NoteList[index].Add(go.GetComponent<Note>());
    }
    public float timer;
    public int i;
    public float delaytime;

    private List<int> noteIndexList;
    private List<int> noteTimeList;

    private List<RealNote> RealNoteList;
    /// <summary>
    /// 删除的轨道+时间
    /// </summary>
    private List<float[]> lastNote;
    public bool isDestory;
    private float speed;


    public bool isDurm;
    public float startTime;
    //打击点击

    public void OnButtonClick(object o)
    {
        NoteBottomBtn btn = o as NoteBottomBtn;
        OnButtonClick(btn.buttonIndex, isDurm);
    }

    /// <summary>
    /// 点击按钮
    /// </summary>
    /// <param name="index">按钮序号</param>
    public void OnButtonClick(int index, bool isPlay = true, int g = 64)
    {
        if (MidiInputNum.type == EMidiType.E17)
        {
            
        }
        else if (MidiInputNum.type == EMidiType.E14)
        {
            if(index == 2)
            {
                index = 0;
            }else if (index == 1)
            {
                index = 1;
            }else if (index == 0)
            {
                index = 2;
            }else if (index == 3)
            {
                index = 2;
            }else if (index == 5)
            {
                index = 3;
            }else if (index == 4)
            {
                index = 3;
            }else if (index == 6)
            {
                index = 4;
            }else if (index == 7)
            {
                index = 5;
            }else if (index == 8)
            {
                index = 6;
            }else if (index == 9)
            {
                index = 7;
            }else if (index == 12)
            {
                index = 8;
            }else if (index == 13)
            {
                index = 8;
            }else if (index == 11)
            {
                index = 9;
            } else
            {
                index = -1;
            }
            Debug.Log("E14状态按键转E10后的index:" + index);
        }
        else if (MidiInputNum.type == EMidiType.E10)
        {
            
        }

        if (index == -1)
        {
            return;
        }


        // The pad animates and shows the velocity g even when no note is judged.
        btnBottom[index].PlayClickAnim();//调用点击函数
        btnBottom[index].SetPower(g);
        for (int i = 0; i < NoteList[index].Count; i++)
        {
            // judgeY is the lead note's height above the line. In A-B practice with replayed
            // notes, the note at noteHave[index] is judged instead, so leftover notes before it
            // are passed over. With the default windows, a note 1.5 units above the line is under
            // greatjusdge 2 but not under prefectJusdge 1, so it scores great.
            float judgeY = 1000;
            if (noteHave.ContainsKey(index))
            {
                if (NoteList[index].Count > noteHave[index] && UIManage.Single.PracticePanel.practicePanel.A2B)
                {
                    judgeY = NoteList[index][noteHave[index]].transform.localPosition.y - EndPosition.localPosition.y;
                }
                else
                {
                    judgeY = NoteList[index][0].transform.localPosition.y - EndPosition.localPosition.y;
                }
            }
            else
            {
                judgeY = NoteList[index][0].transform.localPosition.y - EndPosition.localPosition.y;
            }

            if (Mathf.Abs(judgeY) < prefectJusdge)
            {
                btnBottom[index].ShowHitAnim();
                if (ClickButton != null)
                {
                    ClickButton(2);
                    Debug.Log("ClickButton打中2");
                    StartCoroutine(UIManage.Single.MusicGame.ShowClickEvaluateDelta(index, 2));
                }
            }
            else if (Mathf.Abs(judgeY) < greatjusdge)
            {
                btnBottom[index].ShowHitAnim();
                if (ClickButton != null)
                {
                    ClickButton(1);
                    Debug.Log("ClickButton打中1");
                    StartCoroutine(UIManage.Single.MusicGame.ShowClickEvaluateDelta(index, 1));
                }
            }
            else if (judgeY < -missjusdge)
            {
                continue;
            }
            else
            {
                // The note is outside every window but not yet past the miss band, so the hit is
                // early: it ends the scan with no score and the note stays.
                break;
            }
            Debug.Log(UIManage.Single.MusicGame.nowState);
            // Scoring has already run; notes are removed only while the song plays or practice has
            // started.
            if (UIManage.Single.MusicGame.nowState != MusicState.play && UIManage.Single.PracticePanel.practicePanel.isStart == false)
                return;
            // In A-B practice with a replay note waiting in the lane, the judged replay note is
            // removed. Otherwise the note at position i is logged in lastNote and removed.
            // Destroying it after half a second keeps its hit image visible.
            if (UIManage.Single.PracticePanel.practicePanel.A2B && noteHave.ContainsKey(index) && NoteList[index].Count > noteHave[index])//如果有AB点
            {
                if (NoteList[index] != null && NoteList[index][noteHave[index]] != null)
                {
                    NoteList[index][noteHave[index]].DestroyGameObj(0.5f);
                    NoteList[index].RemoveAt(noteHave[index]);
                }
                break;
            }
            else
            {
                if (NoteList[index] != null)
                {
                    if (NoteList[index] != null && NoteList[index][0] != null)
                    {
                        AddLastNote(NoteList[index][i].StartTime, index);
                        NoteList[index][i].DestroyGameObj(0.5f);
                    }
                    NoteList[index].RemoveAt(i);
                }
                break;
            }

        }
    }

    /// <summary>
    /// y grows linearly with elapsed time. With dic 600 and secondsBeforeNote 3, a note 1.5 seconds
    /// after its start sits 300 units below its origin and reaches the line at 3 seconds.
    /// </summary>
    public void RefreshNote(float time)
    {
        for (int j = 0; j < NoteList.Count; j++)
        {
            for (int i = 0; i < NoteList[j].Count; i++)
            {

                float now = (time - NoteList[j][i].StartTime);
                float y = dic / secondsBeforeNote * now;

                NoteList[j][i].SetPosition(y);

                // Fires once per note within 0.1 seconds of reaching the line, and isPlay stops it
                // from firing again on later frames.
                if (OnNoteTrigger != null &&
                    Math.Abs(now - this.secondsBeforeNote) < 0.1f && !NoteList[j][i].isPlay)
                {
                    NoteList[j][i].isPlay = true;
                    OnNoteTrigger(j);
                    Debug.Log("打中1");
                }



                // A note more than missjusdge below the line is logged for replay, destroyed at
                // once and reported as a miss.
                if (NoteList[j][i].transform.localPosition.y - EndPosition.localPosition.y < -missjusdge)
                {
                    AddLastNote(NoteList[j][i].StartTime, j);
                    NoteList[j][i].DestroyGameObj(0);
                    NoteList[j].RemoveAt(i);
                    i--;
                    if (ClickButton != null)
                    {
                        ClickButton(0);
                        Debug.Log("ClickButton打中0");
                        StartCoroutine(UIManage.Single.MusicGame.ShowClickEvaluateDelta(j, 0));
                    }

                }
            }
        }
    }
    /// <summary>
    /// Records each lane's current note count in noteHave. It then re-spawns every logged note
    /// whose start is later than time minus delaytime and the fall time, so looping back to time
    /// brings those notes back. delaytime is subtracted before AddNote adds it again, so each note
    /// keeps its logged start.
    /// </summary>
    public void ResetNote(float time)
    {
        Debug.Log(lastNote.Count);
        noteHave = new Dictionary<int, int>();
        for (int i = 0; i < NoteList.Count; i++)
        {
            noteHave.Add(i, NoteList[i].Count);
            Debug.Log(noteHave[i]);
        }
        int t = 0;
        for (int i = 0; i < lastNote.Count; i++)
        {
            if (lastNote[i][0] > (time - delaytime - secondsBeforeNote))
            {               
                AddNote((int)lastNote[i][1], lastNote[i][0] - delaytime);
                Debug.Log((int)lastNote[i][1]);
                if ((int)lastNote[i][1] + secondsBeforeNote < 0 && lastNote[i][0] - delaytime < 0)
                {
                    continue;
                }
                t++;

            }
        }
        Debug.Log(t);
    }
    /// <summary>
    /// An exact repeat of the same start time and lane is not added again, so a note logged twice
    /// is replayed once.
    /// </summary>
    public void AddLastNote(float startTime, int index)
    {
        bool isHave = false;
        for (int i = 0; i < lastNote.Count; i++)
        {
            if (lastNote[i][0] == startTime && (int)lastNote[i][1] == index)
            {
                isHave = true;
            }
        }


        if (!isHave)
        {
            lastNote.Add(new float[] { startTime, index });
        }
    }



    /// <summary>
    /// 点击重播需要清空
    /// </summary>
    public void ClearAllNote()
    {
        
        for (int j = 0; j < NoteList.Count; j++)
        {
            for (int i = 0; i < NoteList[j].Count; i++)
            {
                NoteList[j][i].DestroyGameObj(0);
            }
            NoteList[j].Clear();
        }
        lastNote = new List<float[]>();
    }
    /// <summary>
    /// AB复位重播设置音符可再次播放
    /// </summary>
    public void SetAllNoteCanPlay()
    {
        for (int j = 0; j < NoteList.Count; j++)
        {
            for (int i = 0; i < NoteList[j].Count; i++)
            {
                NoteList[j][i].isPlay = false;
            }
        }
    }



    /// <summary>
    /// 逐帧刷新位置信息
    /// </summary>
    /// <param name="currentTime"></param>
    public void OnUpdate(float currentTime)
    {
        RefreshNote(currentTime);
    }
    /// <summary>
    /// 监听个个轨道
    /// </summary>
    /// <param name="currentTime"></param>
    /// <param name="note"></param>
    public void OnNote(float currentTime, int note)
    {

        // The note number is mapped to a lane by JsonNoteIsDrum, and a negative lane makes AddNote
        // skip it.
        AddNote(GlobalTool.JsonNoteIsDrum(note), currentTime);
    }

    /// <summary>
    /// Key numbers from 0 up to the last pad are flashed and judged with the velocity in array[2].
    /// -1, numbers past the last pad, and pedal events are ignored.
    /// </summary>
    public void ListMidiFunction(params int[] array)
    {
        Debug.Log("ListMidiFunction" + (array[0] == 0) + "isDurm:" + isDurm + "|" + array[1] + "|" + array[2]);
        if (array[0] == 0)//0为按键1为踏板
        {
            
            if (array[1] == -1 || array [1] >= btnBottom.Length)//-1 or past the last pad is ignored
            {
                Debug.Log("多余的按键剔除");
                return;
            }
            btnBottom[array[1]].ShowHit();
            OnButtonClick(array[1], isDurm, array[2]);
        }
        else
        {
            if (array[1] == -1 || array [1] >= 14)
            {
                return;
            }
            //踏板动
        }
    }
    
    /// <summary>
    /// Replaces whatever handler AndroidApp.single held, so after this call only this panel
    /// receives MIDI events.
    /// </summary>
    public void Play()
    {
        AndroidApp.single.OnEvent = ListMidiFunction;
        Debug.Log("NotePlay");
    }

}
