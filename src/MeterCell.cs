/*
 * One beat cell of the metronome bar. Its state, 0 to 3, picks which pair of high, mid or low show
 * and play objects is visible, and SetTone redraws them. A click steps the state down and wraps
 * from 0 to 3. Metronome reads nowState to choose the sound and calls ISShowPlaying to highlight
 * the cell on its beat.
 */
using UnityEngine;
using System.Collections;

public class MeterCell : MonoBehaviour
{
    //状态 0：无声音 1：重的声音 2：中的声音 3：轻的声音
    int state;
    public GameObject ShowPlane;
    public GameObject PlayPlane;

    public GameObject showhigh;
    public GameObject showmid ;
    public GameObject showlow ;
    public GameObject playhigh;
    public GameObject playmid ;
    public GameObject playlow;
    public int nowState
    {
        get
        {
            return state;
        }
        set
        {
            SetTone(value);
            state = value;
        }
    }

    private void Awake()
    {
        // New cells start at state 3; Metronome then overwrites this with the state it wants.
        nowState = 3;

        SetTone(3);
        GetComponent<UnityEngine.UI.Button>().onClick.AddListener(OnClickCell);
    }

    void OnClickCell()
    {
        // Click order is 3, 2, 1, 0, then back to 3.
        nowState--;

        if (nowState < 0) { nowState = 3; }
        if (nowState > 3) { nowState = 0; }
        SetTone(nowState);
    }

    public void SetTone(int nowState)
    {
        showhigh.SetActive(false);
        showmid.SetActive(false);
        showlow.SetActive(false);

        playhigh.SetActive(false);
        playmid.SetActive(false);
        playlow.SetActive(false);

        ShowPlane.SetActive(true);
        PlayPlane.SetActive(false);
        switch (nowState)
        {
            case 3:
                showhigh.SetActive(true);
                playhigh.SetActive(true);
                break;
            case 2:
                showmid.SetActive(true);
                playmid.SetActive(true);
                break;
            case 1:
                showlow.SetActive(true);
                playlow.SetActive(true);
                break;
            case 0:
                // State 0 hides the show plane and leaves the play plane visible with the low
                // marker.
                ShowPlane.SetActive(false);
                playlow.SetActive(true);
                PlayPlane.SetActive(true);
                break;
        }
    }

    /// <summary>
    /// 弃用的控制节拍器函数
    /// </summary>
    public void SetPlaying()
    {
        StartCoroutine(ShowPlaying());
    }

    public void ISShowPlaying(bool isShow)
    {
        // A state-0 cell keeps the play plane that SetTone turned on, so its highlight is not
        // toggled.
        if (nowState != 0)
           PlayPlane.SetActive(isShow);
    }

    IEnumerator ShowPlaying()
    {
        if (nowState != 0)
        {
            PlayPlane.SetActive(true);
            // Flashes the play plane for 0.2 seconds.
            yield return new WaitForSeconds(0.2f);
            PlayPlane.SetActive(false);
        }
    }

    void OnDisable()
    {
        StopAllCoroutines();
    }
}
