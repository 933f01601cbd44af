/*
 * Connects a row of drum pads to drum sounds and to the note panel's hit judging, for both screen
 * taps and MIDI drum input. Awake treats every child except the last as a pad, and the last child
 * holds the three result markers. MIDI events reach ListMidiFunction only after startListen hooks
 * it into AndroidApp.single, and OnDisable unhooks it.
 */
using UnityEngine;
using System.Collections;

public class DrumButton : MonoBehaviour
{
    public bool IsOpen;

    public NoteBottomBtn[] btnBottom;

    public void Awake()
    {
        // A transform with N children yields N-1 pads, and each pad takes its child position as
        // its buttonIndex.
        btnBottom = new NoteBottomBtn[transform.childCount - 1];
        showResult = new GameObject[3];
        for (int i = 0; i < transform.childCount - 1; i++)
        {
            btnBottom[i] = transform.GetChild(i).GetComponent<NoteBottomBtn>();
            btnBottom[i].buttonIndex = i;
            btnBottom[i].OnDown = OnButtonDown;
        }
        for (int j = 0; j < 3; j++)
        {
            showResult[j] = transform.GetChild(transform.childCount - 1).GetChild(j).gameObject;
        }
        isShow = true;
        // -1 matches no marker, so all three are hidden and no hide timer starts.
        SetShowResult(-1);
    }



    public void OnDisable()
    {
        if (AndroidApp.single)
        {
            AndroidApp.single.OnEvent = null;
        }
    }

    public void startListen()
    {
        AndroidApp.single.OnEvent = ListMidiFunction;
    }

    public void EndListen()
    {
        if (AndroidApp.single)
        {
        }
    }

    /// <summary>
    /// array[0] is 0 for a key and anything else for a pedal, and array[1] is the pad index, where
    /// negative means none. The pad flashes, and sounds when IsOpen is set, even outside play, but
    /// it is judged only while the song plays or practice has started.
    /// </summary>
    public void ListMidiFunction(params int[] array)
    {
        Debug.Log("进入");
        if (array[0] == 0)//0为按键，1为踏板
        {
            Debug.Log(array[0] == 0);
            if (array[1] < 0)
            {
                return;
            }
            btnBottom[array[1]].ShowHit();
            if (IsOpen)
            {
                MusicManage.Single.PlayDrumSound(array[1]);
            }
            Debug.Log(UIManage.Single.MusicGame.nowState != MusicState.play && !UIManage.Single.PracticePanel.practicePanel.isStart);
            if (UIManage.Single.MusicGame.nowState != MusicState.play && !UIManage.Single.PracticePanel.practicePanel.isStart)
            {
                return;
            }
            UIManage.Single.MusicGame.notePanel.OnButtonClick(array[1], false, 64);
        }
        else
        {
            if (array[1] < 0)
            {
                return;
            }
            //踏板操作
        }
    }

    public void OnButtonDown(object o)
    {
        NoteBottomBtn btn = o as NoteBottomBtn;
        if (IsOpen)
        {
            MusicManage.Single.PlayDrumSound(btn.buttonIndex);
        }
        UIManage.Single.MusicGame.notePanel.OnButtonClick(btn.buttonIndex, false, 64);
    }
    public void OnButtonUP(object o)
    {
        NoteBottomBtn btn = o as NoteBottomBtn;
        UIManage.Single.MusicGame.notePanel.OnButtonClick(btn.buttonIndex, false, 64);
    }

    public GameObject[] showResult;

    /// <summary>
    /// Only i[0] is read: 0, 1 or 2 shows exactly that marker. Stopping the coroutines gives each
    /// new result a full second before it is hidden.
    /// </summary>
    public void SetShowResult(params int[] i)
    {
        if (!isShow)
            return;
        if (showResult.Length < 1)
            return;
        showResult[0].SetActive(i[0] == 0);
        showResult[1].SetActive(i[0] == 1);
        showResult[2].SetActive(i[0] == 2);
        StopAllCoroutines();

        if (i[0] < 0)
        {
            return;
        }

        StartCoroutine(HideResult());
    }

    public bool isShow;
    public float showTime = 1;
    public IEnumerator HideResult()
    {
        yield return new WaitForSeconds(1);
        SetShowResult(-1);
    }

    public void ShowDrumHit(int i)
    {
        if(i >= 0 && i < 13)
            btnBottom[i].ShowHit();
    }
}
